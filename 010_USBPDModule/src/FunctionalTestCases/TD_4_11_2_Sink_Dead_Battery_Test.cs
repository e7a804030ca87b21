/*
 * A USB Type-C functional test that checks how a sink behaves when it is powered from a dead
 * battery. Configure decides whether the test can run. It looks at the VIF battery-type element
 * and the battery-connected flag, and asks the operator to attach a dead battery when both
 * indicate a battery. Validate builds an ordered list of protocol-transition and VBUS-current
 * checks and runs them through the functional helper. It then uses the timestamps of the validated
 * messages to bound the window that CVSChecksVBUS inspects for VBUS. SuppDataForVal pairs a VIF
 * element with an execution flag and a support status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using System.Windows.Forms;


namespace USB_PDModule.FunctionalTestCases
{
    #region SuppDataForVal (Supporting object for testcase)
    /// <summary>
    /// This class holds VIf element, PDO position and status ogf userinput
    /// </summary>
    public class SuppDataForVal
    {
        /// <summary>
        /// ToString reads VIFSpecValue from this element, so it must be set to a non-null element
        /// before the object is formatted.
        /// </summary>
        public VIFElement VIFEle = null;
        public bool PortExec = false;
        /// <summary>
        /// The constructor does not set this, so it starts at 0 unless assigned afterwards.
        /// </summary>
        public int ExecInd = 0;
        /// <summary>
        /// Nullable, so a caller may store null here by passing null as the constructor's status
        /// argument.
        /// </summary>
        public Status? UsbPdSupported = Status.Status2;
        /// <summary>
        /// The status parameter defaults to Status2, the same value as the field initializer.
        /// </summary>
        public SuppDataForVal(VIFElement vIFEle, bool portExec, Status? status = Status.Status2)
        {
            VIFEle = vIFEle;
            PortExec = portExec;
            UsbPdSupported = status;
        }

        /// <summary>
        /// Produces the VIF value followed by the flag, for example "&lt;VIFSpecValue&gt;
        /// Exec:True" when PortExec is true.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Exec:{1}", VIFEle.VIFSpecValue, PortExec);
        }
    }
    #endregion

    class TD_4_11_2_Sink_Dead_Battery_Test : FunctionalTests
    {
        #region Constructor
        public TD_4_11_2_Sink_Dead_Battery_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The sampling ratio is fixed once at construction, before Configure or Validate are
            // called.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns true only when the VIF reports Status1 for the battery type, a battery is
        /// flagged as connected, and the operator answers Yes. Every other path records a result on
        /// the test object and returns false.
        /// </summary>
        public override bool Configure()
        {
            bool blnStatus = true;
            try
            {
                // Mirrors ModuleHelper.P_Func_IsBatteryConnected so the branch conditions below
                // can test both sources together.
                bool isBatteryPresent = false;

                //Dependency is on VIF (Battery socket)
                Status? usbBatterySocketStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.P2F_Optional_USB_Type_C_Battery_Type);

                if (ModuleHelper.P_Func_IsBatteryConnected)
                {
                    isBatteryPresent = true;
                }
                // If neither the VIF nor the flag indicates a battery, the test is recorded as
                // Pass with an empty description and Configure returns false.
                if (usbBatterySocketStatus == Status.StatusNA && isBatteryPresent == false)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("", -1, false);
                    blnStatus = false;
                }
                // C - device supports
                else if (usbBatterySocketStatus == Status.Status1 && isBatteryPresent == true)
                {
                    // Modal Yes/No prompt, so configuration waits here until the operator
                    // responds.
                    var dilgRes = FWAppObj.FWHost.ShowMessage("Step-2: Connect a dead battery to PUT and click Yes to proceed testing.\nClick No if dead battery is not available",
                                "USB Type-C Functional - TD_4_11_2 Sink dead battery test",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                    //Operator has battery available to do the tests
                    if (dilgRes == DialogResult.Yes)
                    {
                        // The test id is assigned before base.Configure runs, so the base
                        // configuration sees it.
                        iTestId = 56;
                        base.Configure();
                    }
                    else
                    {
                        // Answering No means no dead battery is available, which is recorded as a
                        // failure rather than a skip.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Dead battery is not connected", -1, false);
                        blnStatus = false;
                    }
                }
                else
                {
                    // Reached when the two sources disagree or the status is neither NA nor
                    // Status1. Examples are Status1 with no battery flagged, or NA with a battery
                    // flagged.
                    blnStatus = false;
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded", -1, false);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Blocked);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test operator did not provide input for battery presence in the PUT", -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the method name and makes Configure return false.
                blnStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EnableExceptionLogFile, (System.Reflection.MethodBase.GetCurrentMethod().Name) + ex, DebLogIdentifier.DLExecution);
            }
            return blnStatus;
        }
        /// <summary>
        /// Validation method for sink dead batter test (TD.4.11.2 )
        /// Steps :
        /// 	Apply a dead battery on the sink. 
        /// 	Expected Result : The sink shall draw max 500 mA current.
        /// </summary>
        /// <returns>return test case validation status</returns>
        public override PDTestResult Validate()
        {
            // Three branches depend on whether a GoodCRC (or qualifying HardReset) is found on
            // Port A and whether the DUT state machine is SinkDisabled. Each branch appends its
            // own checks, verifies them, then derives timing from the validated messages.
            try
            {
                // Entry order matters: the branches below read entries back by position once
                // verification has run.
                List<ValidationParameters> ValParams = new List<ValidationParameters>();

                // Entry 0 (Step 5) expects the transition from PresentAttachedSnk to
                // PresentImplicitSnkContract, with no voltage checks attached.
                ProtocolParameters ObjPtclCAP = new ProtocolParameters(MsgType.HardReset, MsgTypeSec.PresentAttachedSnk, MsgTypeSec.PresentImplicitSnkContract, -1, -1, false, MsgTypeSec.DefaultHandShake_OR_NA);
                ValParams.Add(new ValidationParameters(ObjPtclCAP, new List<VoltageParameters>(), true, "Step - 5", 1));

                // Used only by the second and third branches to report the Step 4 outcome.
                PDTestResult tstResStep_D_TDRPWait = new PDTestResult(TestValidationPriority.PrTestCase);
                // Filled in by CVSChecksVBUS in the first two branches.
                PDTestResult tstResStep8 = new PDTestResult("CVS presents VBUS", "");
                // Find the first GoodCRC message on Port A
                var GoodCRCPresent = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(p => p.msgType == MsgType.GoodCRC);

                // If Port A captured no GoodCRC, a HardReset that moved the state from
                // PresentUnattached to Present_HardReset is accepted as the reference message
                // instead.
                if (GoodCRCPresent == null)
                {
                    GoodCRCPresent = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(p => p.msgType == MsgType.HardReset && p.fsmState_Present == MsgTypeSec.Present_HardReset && p.fsmState_Previous == MsgTypeSec.PresentUnattached);

                }

                //Verifying  Attach, Implicit_snk_contract states for Port A 
                if ((GoodCRCPresent != null) && (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SinkDisabled))
                {

                    #region Step 7 Validation
                    //Voltage validation of current less than 500 mA in tDRP window
                    ProtocolParameters ObjPtclStepNintMsg =
                    new ProtocolParameters(MsgType.HardReset,
                    MsgTypeSec.PresentImplicitSnkContract,
                    MsgTypeSec.PresentUnattached, -1, -1, false, MsgTypeSec.DefaultHandShake_OR_NA);
                    // The current check averages VBUSI over a window from tDRP_Max/1000 to 0.5
                    // beyond that, with limits 0 to 0.5. A tDRP_Max of 100 gives a window of 0.1
                    // to 0.6.
                    VoltageParameters vMaxStepIFive = new VoltageParameters
                                                       (LSADC_Channel.VBUSI_Port,
                                                       new PDSecTest("Step-10 : PUT draws current up to 500mA", "", TestResult.NA),
                                                       Convert.ToDouble(PDSpecLimits.tDRP_Max / 1000.0),
                                                       Convert.ToDouble(PDSpecLimits.tDRP_Max / 1000.0) + 0.5, 0, 0.5, true,
                                                       Functional_Volt_Validation.AVG, false);
                    // Ties the current check to the HardReset transition from
                    // PresentImplicitSnkContract to PresentUnattached.
                    ValParams.Add(new ValidationParameters(ObjPtclStepNintMsg, vMaxStepIFive, true, "Step - 7", 2));
                    // Captured immediately after Add, so it points at the Step 7 entry even if
                    // entries are added before it later.
                    int index_Step_7 = ValParams.Count - 1;


                    ProtocolParameters ObjPtclSteNintMsg =
                                        new ProtocolParameters(MsgType.HardReset,
                                        MsgTypeSec.Present_HardReset,
                                        MsgTypeSec.PresentAttachedSnk, -1, -1, false, MsgTypeSec.DefaultHandShake_OR_NA);
                    // Step 11 expects a HardReset moving the state from PresentAttachedSnk to
                    // Present_HardReset.
                    ValidationParameters vpSetUnAttStatus = new ValidationParameters(ObjPtclSteNintMsg, new List<VoltageParameters>(), true, "Step - 11", 5);
                    ValParams.Add(vpSetUnAttStatus);


                    int index_Step_11 = ValParams.Count - 1;
                    #endregion

                    // Verification fills validatedMsg on the entries, and the timing below depends
                    // on those values.
                    ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, ValParams);

                    // Get the time taken for tDRP Validation window
                    double dValwinStartTime = ValParams[index_Step_7].validatedMsg.dStartTime;
                    // The VBUS window runs from the Step 7 message to the Step 11 message, so its
                    // length is their start-time difference.
                    double dValwinTime = ValParams[index_Step_11].validatedMsg.dStartTime - dValwinStartTime;
                    // Check CVS checks VBUS in the validation window
                    CVSChecksVBUS(dValwinStartTime, dValwinTime, tstResStep8);
                    // Appended after verification, so VerifyTestCase does not evaluate it, but the
                    // final UpdateTestResult does include it.
                    ValParams.Add(new ValidationParameters(tstResStep8, "Step - 8", 3));
                }
                else if (GoodCRCPresent != null && (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SinkDisabled))
                {
                    // A SinkDisabled state machine marks Step 4 as Blocked, while the current and
                    // Step 11 checks still run.
                    tstResStep_D_TDRPWait.UpdateTestResult(TestResult.Blocked);

                    ValParams.Add(new ValidationParameters(tstResStep_D_TDRPWait,
                    string.Format("Step - 4 : The VIF field Type_C_State_Machine is {0}. the PUT presents Rd termination on through CC pin", ModuleHelper.DUT_Type_C_State_Machine.DeclaredName()),
                    2));


                    #region Step 10 Validation
                    //Voltage validation of current less than 500 mA in tDRP window
                    ProtocolParameters ObjPtclStepNintMsg =
                    new ProtocolParameters(MsgType.HardReset,
                    MsgTypeSec.PresentImplicitSnkContract,
                    MsgTypeSec.PresentUnattached, -1, -1, false, MsgTypeSec.DefaultHandShake_OR_NA);
                    // Same averaged window and 0 to 0.5 limits as the first branch.
                    VoltageParameters vMaxStepIFive = new VoltageParameters
                                                       (LSADC_Channel.VBUSI_Port,
                                                       new PDSecTest("PUT draws current up to 500mA", "", TestResult.NA),
                                                       Convert.ToDouble(PDSpecLimits.tDRP_Max / 1000.0),
                                                       Convert.ToDouble(PDSpecLimits.tDRP_Max / 1000.0) + 0.5, 0, 0.5, true,
                                                       Functional_Volt_Validation.AVG, false);

                    // The Step 4 result already sits at index 1, so this entry lands at index 2.
                    ValParams.Add(new ValidationParameters(ObjPtclStepNintMsg, vMaxStepIFive, true, "Step - 10", 4));


                    ProtocolParameters ObjPtclSteNintMsg =
                                        new ProtocolParameters(MsgType.HardReset,
                                        MsgTypeSec.Present_HardReset,
                                        MsgTypeSec.PresentAttachedSnk, -1, -1, false, MsgTypeSec.DefaultHandShake_OR_NA);
                    ValidationParameters vpSetUnAttStatus = new ValidationParameters(ObjPtclSteNintMsg, new List<VoltageParameters>(), true, "Step - 11", 5);
                    ValParams.Add(vpSetUnAttStatus);

                    // Captured right after Add so it indexes the Step 11 entry used for the window
                    // end.
                    int index_Step_11 = ValParams.Count - 1;
                    #endregion

                    // Must run before the Step 11 entry's validatedMsg is read below.
                    ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, ValParams);

                    // Get the time taken from the GoodCRC message to Step 11
                    double dValwinStartTime = GoodCRCPresent.dStartTime;
                    // Unlike the first branch, the window starts at the GoodCRC (or fallback
                    // HardReset) message itself.
                    double dValwinTime = ValParams[index_Step_11].validatedMsg.dStartTime - dValwinStartTime;
                    // Check CVS checks VBUS in the validation window
                    CVSChecksVBUS(dValwinStartTime, dValwinTime, tstResStep8);
                    ValParams.Add(new ValidationParameters(tstResStep8, "Step - 8", 3));

                }
                else
                {
                    // Reached only when no reference message was found on Port A; Step 4 is then
                    // recorded as Pass.
                    tstResStep_D_TDRPWait.UpdateTestResult(TestResult.Pass);

                    ValParams.Add(new ValidationParameters(tstResStep_D_TDRPWait,
                    string.Format("Step - 4 : The VIF field Type_C_State_Machine {0}",
                    ModuleHelper.DUT_Type_C_State_Machine.DeclaredName()), 3));

                    // Expects the same PresentAttachedSnk to PresentImplicitSnkContract transition
                    // as entry 0.
                    ProtocolParameters ObjPtclStepNintMsg =
                    new ProtocolParameters(MsgType.HardReset,
                    MsgTypeSec.PresentImplicitSnkContract,
                    MsgTypeSec.PresentAttachedSnk, -1, -1, false, MsgTypeSec.DefaultHandShake_OR_NA);
                    // With entry 0 and the Step 4 result before it, this Step 11 entry sits at
                    // index 2.
                    ValParams.Add(new ValidationParameters(ObjPtclStepNintMsg, new List<VoltageParameters>(), true, "Step - 11", 4));


                    // Fills validatedMsg on entries 0 and 2, which the tDRP timing reads next.
                    ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, ValParams);

                    // Get the time taken for tDRP Expiry
                    double tDRPStartTime = ValParams[0].validatedMsg.dStartTime;
                    // Elapsed time between the Step 5 message (index 0) and the Step 11 message
                    // (index 2).
                    double tDRPTime = ValParams[2].validatedMsg.dStartTime - tDRPStartTime;

                    // Records whether the sink waited at least the maximum tDRP.
                    PDTestResult tstResStep6 = new PDTestResult(TestValidationPriority.PrTestCase);
                    // Compared in the same tDRP_Max/1000 units as the current window. With
                    // tDRP_Max of 100, an elapsed 0.12 passes and 0.08 is Blocked.
                    if (tDRPTime >= (PDSpecLimits.tDRP_Max / 1000.0))
                    {
                        tstResStep6.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        tstResStep6.UpdateTestResult(TestResult.Blocked);
                    }
                    // The description embeds the measured elapsed time, not the limit.
                    ValParams.Add(new ValidationParameters(tstResStep6, string.Format("Step - 6 :  Wait for max tDRP timeout is {0} S", tDRPTime), 2));


                }
                // Combines every entry, including the results appended after verification, into
                // the test result object.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, ValParams, true);
            }
            catch (Exception ex)
            {
                // On an exception the result object is returned in whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EnableExceptionLogFile,
                    (System.Reflection.MethodBase.GetCurrentMethod().Name) + ex, DebLogIdentifier.DLExecution);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// The function check CVS checks VBUS at Port A
        /// </summary>
        /// <param name="dStTime"></param>
        /// <param name="dTimeInterval"></param>
        /// <param name="tstResStep8"></param>
        public void CVSChecksVBUS(double dStTime, double dTimeInterval, PDTestResult tstResStep8)
        {
            // Marks tstResStep8 Pass or Fail depending on whether Port A VBUS reached vSafe5V_Min
            // within the window from dStTime to dStTime + dTimeInterval.
            try
            {
                // check if VBUS is present between these two states
                var retVal = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                    (int)LSADC_Channel.VBUS_Port, dStTime, dTimeInterval, PDSpecLimits.vSafe5V_Min, true);

                // A zero return is taken to mean no clock tick in the window met the vSafe5V_Min
                // threshold.
                if (retVal != 0)
                {
                    tstResStep8.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    tstResStep8.UpdateTestResult(TestResult.Fail);
                    // The failure description names Port A through its declared name.
                    tstResStep8.UpdateTestDesc(string.
                        Format("{0} did not provide vbus", OriginType.Port_A.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                // If the lookup throws, tstResStep8 keeps whatever result it already had.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EnableExceptionLogFile,
                    (System.Reflection.MethodBase.GetCurrentMethod().Name) + ex, DebLogIdentifier.DLExecution);
            }
        }
        #endregion

    }
}
