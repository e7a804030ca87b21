/*
 * Defines a functional test that runs only when the device's Type-C state machine is DRP and its
 * VIF declares Try.SRC as enabled; otherwise it marks the case not applicable or aborted.
 * Configure checks both conditions before handing off to the base configuration. Validate builds
 * an ordered list of expected steps (protocol state transitions with time windows, a VBUS voltage
 * check, Rd/Rp detection windows and a controller tester result) and passes the list to the
 * functional helper, which verifies it and updates the result. Step_13_15 and Step_6_8 append
 * shared groups of steps to that list. Both read the AutonomousModeEnable VIF element to choose
 * which transitions to expect.
 */
using AppFrameWork;
using Flir.Atlas.Image;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TestCaseHelper;
using static USB_PDModule.FunctionalTestCases.FunctionalHelper;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_6_6_Try_SRC_DRP_Connect_SNKAS_Test : FunctionalTests
    {
        #region Private Variables
        /// <summary>
        /// List index of the Step 14 entry added by Step_13_15, or -1 until that method runs.
        /// Validate reads it after verification to turn an aborted Step 14 into a failure. When
        /// Step_13_15 runs twice in one Validate call, only the later index is kept.
        /// </summary>
        private int UnattToPoweredAcc = -1;
        /// <summary>
        /// Set by Validate to the list count right after the Rd detection entry is added. With the
        /// three fixed entries before it, this is 3, which is the index the next appended step
        /// takes.
        /// </summary>
        private int RdDetIndex = 0;
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails">Test Case Detail object</param>
        /// <param name="objCommonConfi">Common Configuartion</param>
        public TD_4_6_6_Try_SRC_DRP_Connect_SNKAS_Test(TestCaseDetails objTestCaseDetails,
                                          PD_TesterCommCfg objCommonConfi,
                                          FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // These flags and the sampling ratio are stored on the base class before Configure or
            // Validate run. Data line validation and data line cease validation are on, the host
            // is not treated as KGD, and enumeration is not automated.
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500u, false);
        }
        #endregion
        #region Public Functions

        /// <summary>
        /// Method to perform configuration
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                // The VIF is read only for a DRP device. Any other state machine value goes
                // straight to the not-applicable branch below without reading the VIF.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Type_C_State_Machine_0_DRP)
                {
                    Status? iSts = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    // The true result of this call is the only way into the Try.SRC check. On
                    // false, Configure returns false and adds no result or description of its own
                    // here.
                    bool bRet = ModuleHelper.TryGetVIFElementStatus_New(iSts, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC, true);
                    if (bRet)
                    {
                        if (iSts == Status.Enable)
                        {
                            // The base Configure runs only when Try.SRC is enabled, and its return
                            // value becomes the result of this Configure.
                            bRetVal = base.Configure();
                        }
                        else
                        {
                            // The outcome depends on whether the VIF is loaded. An unloaded VIF
                            // aborts the test with the helper's VIF error text. A loaded VIF that
                            // does not enable Try.SRC makes the test not applicable.
                            bRetVal = false;
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TestAborted);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                if (iSts != Status.Enable)
                                {
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"{USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC.DeclaredName()} is not set to YES");
                                }
                            }
                        }
                    }
                    else
                    {
                        bRetVal = false;
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.Type_C_State_Machine_0_DRP)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"{USB_PD_Module_C2_Enums.Type_C_State_Machine.DeclaredName()} is not DRP");
                    }
                    bRetVal = false;
                }
                
            }
            catch (Exception ex)
            {
                // Any exception during configuration is logged and reported as a failed
                // configuration. The test result is left as it was.
                bRetVal = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Method to perform verfication
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Controller tester index passed by reference into every Step_6_8 call, so any change
            // the tester validation makes carries into the next call in the same run.
            int iPDCInd = 0;
            try
            {
                List<ValidationParameters> lstValparameters = new List<ValidationParameters>();

                // The first two entries form a chain: PowerSource to PowerSink, then PowerSink to
                // SleepyDevice. Both use -1 for the two time arguments, unlike later steps that
                // give explicit windows.
                ProtocolParameters ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSource,
                                                                            MsgTypeSec.PowerSink, -1, -1, false, MsgTypeSec.DataLineUndefined);
                lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 1"));
                ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSink, MsgTypeSec.SleepyDevice, -1, -1, false, MsgTypeSec.DataLineUndefined);
                lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 1"));

                // The Rd detection window runs from 0 to the product of the maximum DRP duty cycle
                // and the maximum tDRP period. This entry's third ValidationParameters argument is
                // false, while most steps pass true.
                double iDelay = (PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max);
                ProtocolPrmtrs = new ProtocolParameters(MsgType.Rd_Detection_State, MsgTypeSec.DataLineUndefined,
                                                        MsgTypeSec.DataLineUndefined, 0, iDelay, true, MsgTypeSec.No_Result);
                lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(),
                                                                false, "Step - 3"));
                RdDetIndex = lstValparameters.Count;
                // When IsPut_C is enabled, the test goes straight to the Step 14 and 15/16 group.
                // Otherwise it first checks the Step 5 and Step 6 transitions with a VBUS check,
                // then a full Step 6 to 9 group, and repeats the sequence when IsPut_C is Disable.
                if (IsPut_C == Status.Enable)
                {
                    Step_13_15(lstValparameters);
                    Step_6_8(lstValparameters, false, true, ref iPDCInd);
                }
                else
                {
                    // Step 5 continues the chain from SleepyDevice back to PowerSink, expected
                    // within 35 to 100. Step 6 then moves from PowerSink to an established power
                    // contract, expected from tPDDebounce_Min to 1000.
                    ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.SleepyDevice,
                                                           MsgTypeSec.PowerSink, 35, 100, false, MsgTypeSec.DataLineUndefined);
                    lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 5"));
                    ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSink,
                                MsgTypeSec.Power_Contract_Established, PDSpecLimits.tPDDebounce_Min, 1000, false, MsgTypeSec.DataLineUndefined);
                    PDSecTest v1 = new PDSecTest("Step-7A : PUT sources vbus within tVbusON", "", TestResult.VBUS_Functional_Failure);
                    // The VBUS average on the VSense channel must stay between vSafe5V_Min and
                    // vSafe5V_Max. The window is 0 up to (tCCDebounce_Max + tVBUSON_Max) divided
                    // by 1000. A failure is reported as a VBUS functional failure.
                    VoltageParameters VTest_1 = new VoltageParameters(LSADC_Channel.VBUS_VSense, v1, 0,
                                (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max) / 1000, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG,false);
                    lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, VTest_1, true, "Step - 6"));
                    // bStp16 is false here, so Step 7 starts from Power_Contract_Established,
                    // matching where Step 6 just ended.
                    Step_6_8(lstValparameters, false, false, ref iPDCInd);
                    // This test matters because the surrounding else also covers IsPut_C values
                    // other than Enable and Disable. For those values only the first pass is
                    // built, and UnattToPoweredAcc is not updated.
                    if (IsPut_C == Status.Disable)
                    {
                        // When Ra is enabled, error recovery is expected as Step 12 before the
                        // Step 1 pair repeats for the second pass.
                        if (ModuleHelper.Enable_Ra)
                        {
                            ProtocolPrmtrs = new ProtocolParameters(MsgType.ErrorRecovery, MsgTypeSec.DataLineUndefined,
                                                    MsgTypeSec.DataLineUndefined, -1, -1, false, MsgTypeSec.DataLineUndefined);
                            lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(),
                                                          true, "Step - 12"));
                        }
                        ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSource,
                                                               MsgTypeSec.PowerSink, -1, -1, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 1"));
                        ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSink,
                                                                MsgTypeSec.SleepyDevice, -1, -1, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 1"));
                        // The second pass ends with the same calls as the Enable branch, so
                        // Step_13_15 runs again and UnattToPoweredAcc moves to this pass's Step 14
                        // entry.
                        Step_13_15(lstValparameters);
                        Step_6_8(lstValparameters, false, true, ref iPDCInd);
                    }
                }
                ObjFuncHelper.VerifyTestCase(ObjTestResults, lstValparameters);
                // The bounds check skips -1 (Step_13_15 never ran) and any index outside the list.
                // Index 0 is also excluded, although Step 14 never lands there because three
                // entries always come before it. For example, in the Enable branch Step 14 sits at
                // index 3.
                if (UnattToPoweredAcc > 0&& UnattToPoweredAcc< lstValparameters.Count)
                {
                    // Only an aborted Step 14 is rewritten; a pass or a different failure is left
                    // alone. The rewrite happens after VerifyTestCase and before UpdateTestResult,
                    // so the final result reports it as a Rd assertion failure.
                    if (lstValparameters[UnattToPoweredAcc].objTestResult.TestResult == TestResult.TestAborted)
                    {
                        lstValparameters[UnattToPoweredAcc].objTestResult.TestResult = TestResult.Fail;
                        lstValparameters[UnattToPoweredAcc].objTestResult.TestDesc = $"PUT fails to assert Rd";
                    }
                }
                ObjFuncHelper.UpdateTestResult(ObjTestResults, lstValparameters, true);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // Even after an exception, the test case's result object is returned with whatever
            // state it reached.
            return ObjTestCaseDetails.TestResultObject;
        }

        public void Step_13_15(List<ValidationParameters> lstValparameters)
        {
            try
            {
                ProtocolParameters ProtocolPrmtrs;
                // Step 14 expects the move from SNK_DRP to SRC_DRP_CONNECTED. It is added before
                // the VIF read, so it is present even when that read fails and no Step 15/16
                // entries follow.
                ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.SNK_DRP,
                                                         MsgTypeSec.SRC_DRP_CONNECTED, -1, -1, false, MsgTypeSec.DataLineUndefined);
                lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 14"));
                UnattToPoweredAcc = lstValparameters.Count - 1;

                Status? iSts = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.AutonomousModeEnable);
                bool bRet = ModuleHelper.TryGetVIFElementStatus_New(iSts, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.AutonomousModeEnable, true);
                if (bRet)
                {
                    if (iSts == Status.Enable)
                    {
                        // With autonomous mode enabled, the device moves from SRC_DRP_CONNECTED to
                        // PowerSource. Step 15C then expects PowerSource to PowerSink within a
                        // narrow 748 to 752 window.
                        ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.SRC_DRP_CONNECTED,
                                                                                MsgTypeSec.PowerSource, -1, -1, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 15B"));
                        ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSource,
                                                                          MsgTypeSec.PowerSink, 748, 752, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 15C"));
                    }
                    else
                    {
                        // Without autonomous mode, Step 16A expects a detach from
                        // SRC_DRP_CONNECTED within 995 to 1005. Step 16B then checks Rp detection
                        // within tDRPTry_Max plus tPDDebounce_Max, with the same false flag as the
                        // Rd detection step.
                        ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.SRC_DRP_CONNECTED,
                           MsgTypeSec.SRC_DRP_Connected_Detach, 995, 1005, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 16A"));
                            ProtocolPrmtrs = new ProtocolParameters(MsgType.Rp_Detection_State, MsgTypeSec.DataLineUndefined,
                                                                   MsgTypeSec.DataLineUndefined, 0, PDSpecLimits.tDRPTry_Max + PDSpecLimits.tPDDebounce_Max, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), false, "Step - 16B"));
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception here is logged and swallowed. Validate then continues with whatever
                // entries were appended before it occurred.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        public void Step_6_8(List<ValidationParameters> lstValparameters, bool bStp3, bool bStp16, ref int iPDCInd)
        {
            try
            {
                // All callers in this class pass false, so this extra Step 6 with its VBUS check
                // is not added by them.
                if (bStp3)
                {
                    ProtocolParameters ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.PowerSink,
                                                         MsgTypeSec.Power_Contract_Established, -1, -1, false, MsgTypeSec.DataLineUndefined);
                    PDSecTest v1 = new PDSecTest("Step-7A : PUT sources vbus within tVbusON", "", TestResult.VBUS_Functional_Failure);
                    VoltageParameters VTest_1 = new VoltageParameters(LSADC_Channel.VBUS_VSense, v1, 0,
                                (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max) / 1000, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG, false);
                    lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, VTest_1, true, "Step - 6"));
                }
                Status? iSts = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.AutonomousModeEnable);
                bool bRet = ModuleHelper.TryGetVIFElementStatus_New(iSts, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.AutonomousModeEnable, true);
                // If the AutonomousModeEnable read fails, no Step 7 entry is added, but Steps
                // 7B(i), 8 and 9 are still appended below.
                if (bRet)
                {
                    // The start state of Step 7 must match where the previous group ended. With
                    // bStp16 and autonomous mode, that is an established contract. Without
                    // autonomous mode, it is the SRC_DRP_Connected_Detach state that Step 16A ends
                    // in.
                    if (bStp16)
                    {
                        if (iSts == Status.Enable)
                        {
                            ProtocolParameters ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.Power_Contract_Established,
                                                                                       MsgTypeSec.Best_Effort_Validation, -1, -1, false, MsgTypeSec.DataLineUndefined);
                            lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 7"));
                        }
                        else
                        {
                            ProtocolParameters ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.SRC_DRP_Connected_Detach,
                                                                MsgTypeSec.Best_Effort_Validation, -1, -1, false, MsgTypeSec.DataLineUndefined);
                            lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 7"));
                        }
                    }
                    else
                    {
                        ProtocolParameters ProtocolPrmtrs = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.Power_Contract_Established,
                                                                               MsgTypeSec.Best_Effort_Validation, -1, -1, false, MsgTypeSec.DataLineUndefined);
                        lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs, new List<VoltageParameters>(), true, "Step - 7"));
                    }
                }
                PDTestResult objResult;
                // Unlike the other entries, this one holds a result the controller tester has
                // already produced, with no handling configured, rather than an expectation to
                // verify later.
                objResult = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.NoHandling, ref iPDCInd);
                lstValparameters.Add(new ValidationParameters(objResult, "Step - 7B(i)"));
                // Step 8 continues from Best_Effort_Validation back to PowerSource. Step 9 then
                // expects a VBUS state change within 0 to tVBUSOFF_Max.
                ProtocolParameters ProtocolPrmtrs1 = new ProtocolParameters(MsgType.PRL_Tx_Hard_Reset_Complete, MsgTypeSec.Best_Effort_Validation,
                                        MsgTypeSec.PowerSource, -1, -1, false, MsgTypeSec.DataLineUndefined);
                lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs1, new List<VoltageParameters>(), true, "Step - 8"));
                ProtocolParameters ProtocolPrmtrs2 = new ProtocolParameters(MsgType.Vbus_State, MsgTypeSec.DataLineUndefined,
                                         MsgTypeSec.DataLineUndefined, 0, PDSpecLimits.tVBUSOFF_Max, false, MsgTypeSec.DataLineUndefined);
                lstValparameters.Add(new ValidationParameters(ProtocolPrmtrs2, new List<VoltageParameters>(), true, "Step - 9"));
            }
            catch(Exception ex)
            {
                // An exception is logged and swallowed, so the list may end partway through this
                // group.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
