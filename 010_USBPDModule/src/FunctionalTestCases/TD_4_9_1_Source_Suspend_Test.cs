/*
 * Runs a source-suspend check on a PUT_V whose VIF says it can act as host and supports host
 * suspend. Configure starts the streamer on the CC and Vbus channels and launches the tester
 * sequence. It then asks the operator to suspend and later resume the high-speed link,
 * snapshotting LSADC voltages at each Yes, before letting the tester resume. Validate verifies the
 * attach, optional cable-detect and detach protocol steps, checks that Vbus and Vconn held their
 * levels at the suspend snapshot, and checks Vconn after attach. The snapshots, bEnStep6_7 and
 * lstValParam are fields because Configure fills them and Validate reads them, so Configure must
 * run first.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.FunctionalTestCases;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_9_1_Source_Suspend_Test : FunctionalTests
    {
        /// <summary>
        /// Taken when the operator confirms the suspend; it stays null when the prompts are not
        /// shown or the first answer is not Yes.
        /// </summary>
        List<LSADC_DataRead> lsadcDataRead_SuspendStart = null;
        /// <summary>
        /// Taken after the resume confirmation; Validate only requires that it exists and contains
        /// the channel, and never uses its timestamps.
        /// </summary>
        List<LSADC_DataRead> lsadcDataRead_SuspendStop = null;
        /// <summary>
        /// Created once in the constructor and appended to by Validate, so entries accumulate if
        /// Validate runs more than once on the same instance.
        /// </summary>
        List<ValidationParameters> lstValParam = null;
        /// <summary>
        /// Set by Configure only when the data-line branch ran; while it is false, Validate reports
        /// steps 6 and 7 as INCOMPLETE.
        /// </summary>
        bool bEnStep6_7 = false;

        #region Constructor
        /// <summary>
        /// Adds CC1 and CC2 to the streamed channels and sets the data-line flags that Configure
        /// reads and clears later.
        /// </summary>
        public TD_4_9_1_Source_Suspend_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            ChannelList.Add(AppFrameWork.LSADC_Channel.CC1);
            ChannelList.Add(AppFrameWork.LSADC_Channel.CC2);
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bTestCaseSpecificIp = 1;
            lstValParam = new List<ValidationParameters>();

            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;

            //This test case needs its own sub ratio
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50);

        }
        #endregion

        #region Override Functions
        /// <summary>
        /// Proceeds only when Type_C_Can_Act_As_Host, Host_Suspend_Support and IsPut_V are all Yes.
        /// Otherwise it returns false with INCOMPLETE when no VIF is loaded, or NOT_APPLICABLE with
        /// the first failing reason, checked in the order PUT_V, host, suspend support. Exceptions
        /// set retVal false and are rethrown.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                Status? canActAsHost = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Can_Act_As_Host);
                // The return value is ignored here; a null canActAsHost simply fails the Yes
                // comparison below.
                ModuleHelper.TryGetVIFElementStatus_New(canActAsHost, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Type_C_Can_Act_As_Host);
                Status? hostSuspendSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Host_Suspend_Support);
                // A missing Host_Suspend_Support is stored as NA, so both the eligibility test and
                // the reason text treat it as not Yes.
                if (!hostSuspendSupport.HasValue)
                    hostSuspendSupport = Status.NA;

                if (canActAsHost == Status.Yes && hostSuspendSupport == Status.Yes && IsPut_V == Status.Yes)
                {
                    iTestId = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FunctionalDebug, "#Functional debug - Streamer start : " + DateTime.Now.ToString());
                    ConstructTstInitAPIBuffer();
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = uiSubSamplingRatio;
                    // VBUS2 joins the channel list only for port B runs and has to be added before
                    // the streamer starts.
                    if (bEnPortB)
                    {
                        ChannelList.Add(LSADC_Channel.VBUS2);
                    }

                    // The streamer is started, then given a wait before the tester sequence is
                    // launched, so the capture is running when the test begins.
                    StartStreamer(ChannelList, false, false, bEnPortB);                    
                    ObjCommonConfi.WaitFor(1000);

                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": " + "Start of test execution", 0));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FunctionalDebug, "#Functional debug - Test case execution starts at : " + DateTime.Now.ToString());

                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                    ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");


                    ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();


                    if (bEnDataLinesValidation)
                    {
                        bEnStep6_7 = true;
                        bEnDataLineCease_Validation = false;


                        ValidateHighSpeedLine(false, true, false);

                        MessageBoxButtons btnClick = System.Windows.Forms.MessageBoxButtons.YesNo;
                        string strInstruction = "Open CV tool in DUT\ni)USB3 UUT: Under Current Measurement Test[USB 3 Device] Select -> Enter Suspend(U3) Test case and run the Test";

                        USB_SPEED? hostSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Host_Speed);
                        // The prompts are only shown when Host_Speed can be read from the VIF.
                        // Otherwise bEnStep6_7 is already true but no snapshot is taken, so
                        // Validate reports steps 6 and 7 as FAIL.
                        if(ModuleHelper.TryGetVIFElementStatus_New(hostSpeed, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Host_Speed))
                        {
                            strInstruction += "\nii)USB2 UUT: Under Current Measurement Test[USB 2 Device] Select -> Enumerate device to unconfigured state Test case and run the Test";
                            string strMessage = "Suspend the PUT High speed link. Options,\n" + "1. Enter Sleep mode, to suspend the link\n" + "2. " + strInstruction +
                                "\n3. Suspend the High Speed link using any other available method.\nClick YES if High speed link is suspended, else click NO";
                            // Any result other than DialogResult.Yes skips both snapshots, leaving
                            // them null.
                            DialogResult retVal1 = FWAppObj.FWHost.ShowMessage(strMessage, "USB Type-C Functional\nTD 4.9.1: Step:6 & 7 - Instruction to Suspend Data Link", btnClick, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.PopUp_6_TimeOut, ObjFuncHelper.PopUpMaxTimer_Sec);
                            if (retVal1 == DialogResult.Yes)
                            {
                                // Captures LSADC voltages with timestamps at the moment of
                                // confirmation; Validate later looks up VBUS1 and the Vconn line
                                // in this list.
                                lsadcDataRead_SuspendStart = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);

                                // Holds the suspended state for a fixed wait before the operator
                                // is asked to resume.
                                ObjCommonConfi.WaitFor(5000);

                                strMessage = "Operator instruction - Resume the PUT High speed link.\nClick YES if the High sped link resume is success, else click NO";
                                retVal1 = FWAppObj.FWHost.ShowMessage(strMessage, "USB Type-C Functional\nTD 4.9.1: Step:6 & 7 - Instruction to Suspend Data Link", btnClick, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.PopUp_7_TimeOut, ObjFuncHelper.PopUpMaxTimer_Sec);
                                if (retVal1 == DialogResult.Yes)
                                {
                                    // A No on the resume prompt keeps SuspendStart but leaves
                                    // SuspendStop null, which Validate treats the same as a failed
                                    // suspend.
                                    lsadcDataRead_SuspendStop = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                                }
                                else
                                {
                                    //Operator feedback "NO"
                                }
                            }
                            else
                            {
                                //Operator feedback "NO"
                            }
                        }
                    }
                    bEnDataLinesValidation = false;

                    // Lets the tester continue its functional sequence whether or not the prompts
                    // were shown or answered Yes.
                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);
                }
                else
                {
                    retVal = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        if (IsPut_V == Status.No)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT is not PUT_V");
                        else if(canActAsHost != Status.Yes)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_CAN_ACT_AS_HOST is not set to YES");
                        else if (hostSuspendSupport != Status.Yes)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field HOST_SUSPEND_SUPPORT is not set to YES");

                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// The protocol steps are queued and verified first, because step 4 later reads
        /// validatedMsg from the attach and detach entries. Steps 6-7 and 4 are then added as
        /// result-only entries, and UpdateTestResult merges everything. Exceptions are logged and
        /// swallowed, so the caller gets the result object in whatever state it reached.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                LSADC_Channel lsadcVconnVoltage = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                LSADC_Channel lsadcActiveCCVoltage = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false, true);
                ProtocolParameters attchProtParam = new ProtocolParameters(MsgType.MSG_CONTROL_MSG, MsgTypeSec.GOODCRC, MsgTypeSec.ATCHED_UNATCHED___RDP_CHANGE, -1, -1, false);
                lstValParam.Add(new ValidationParameters(attchProtParam, new List<VoltageParameters>(), true, "Step - 1", 1));
                // The index is stored because the optional step 2 entry shifts later positions;
                // step 4 uses it to fetch the matched attach message.
                int attchMsg_Index = lstValParam.Count - 1;

                // The cable-detect step is expected only for a PUT that is not PUT_C and only when
                // Ra is enabled.
                if (IsPut_C == Status.No && ModuleHelper.Enable_Ra)
                {
                    ProtocolParameters cbldetectProtParam = new ProtocolParameters(MsgType.MSG_CABLE_PLUG_EVENT, MsgTypeSec.NOT_SET2, MsgTypeSec.NOT_SET2, -1, -1, false);
                    lstValParam.Add(new ValidationParameters(cbldetectProtParam, new List<VoltageParameters>(), true, "Step - 2", 2));
                }
                ProtocolParameters mdProtParam = new ProtocolParameters(MsgType.MSG_CONTROL_MSG, MsgTypeSec.ATCHED_UNATCHED___PORT_PARTNER_UNATCHED, MsgTypeSec.ATCHED_UNATCHED___DETACHED, -1, -1, false);
                lstValParam.Add(new ValidationParameters(mdProtParam, new List<VoltageParameters>(), true, "Step - 3", 5));
                int detachMsg_Index = lstValParam.Count - 1;

                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam, false);
                PDTestResult Stp6_7Result = new PDTestResult("PUT's Vbus and Vconn validation", "");
                if (bEnStep6_7)
                {
                    if (lsadcDataRead_SuspendStart != null && lsadcDataRead_SuspendStop != null)
                    {
                        LSADC_DataRead dataRead_VBUSStart = lsadcDataRead_SuspendStart.Find(x => x.m_Channel == AppFrameWork.LSADC_Channel.VBUS1);
                        LSADC_DataRead dataRead_VBUSStop = lsadcDataRead_SuspendStop.Find(x => x.m_Channel == AppFrameWork.LSADC_Channel.VBUS1);
                        // Both snapshots must contain VBUS1; otherwise the combined steps 6 and 7
                        // are INCOMPLETE.
                        if (dataRead_VBUSStart != null && dataRead_VBUSStop != null)
                        {
                            // Only the suspend snapshot's timestamp is used: Vbus is averaged over
                            // 0.1 s from that instant and must stay within vSafe5V.
                            double dStartCapTime = dataRead_VBUSStart.dStTime;
                            double dDuration_Sec = 0.1;
                            PDSecTest vbus_step6_7 = new PDSecTest("Step: 6C - PUT shall maintain its Vbus voltage", "");
                            VoltageParameters vbusParam_Stp6_7 = new VoltageParameters(LSADC_Channel.VBUS1, vbus_step6_7, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, Functional_Volt_Validation.AVG, 0);
                            ObjFuncHelper.ValidateAverageValue(vbusParam_Stp6_7, dStartCapTime, dDuration_Sec, false);
                            Stp6_7Result.AddSecTest(vbus_step6_7);

                            LSADC_DataRead dataRead_VConnStart = lsadcDataRead_SuspendStart.Find(x => x.m_Channel == lsadcVconnVoltage);
                            LSADC_DataRead dataRead_VConnStop = lsadcDataRead_SuspendStop.Find(x => x.m_Channel == lsadcVconnVoltage);
                            if (dataRead_VConnStart != null && dataRead_VConnStop != null)
                            {
                                // The default limits, 0 to VConn_Min_V, expect Vconn to be absent.
                                // For a PUT_V the range becomes VConn_Min_V to VConn_Max_V, and
                                // Configure only proceeds for a PUT_V.
                                double VConnLowLimit = 0;
                                double VConnHighLimit = PDSpecLimits.VConn_Min_V;
                                //In DRP, VCONN shall be present only in SRC mode
                                if (IsPut_V == Status.Yes)
                                {
                                    VConnLowLimit = PDSpecLimits.VConn_Min_V;
                                    VConnHighLimit = PDSpecLimits.VConn_Max_V;
                                }
                                dStartCapTime = dataRead_VConnStart.dStTime;
                                dDuration_Sec = 0.1;
                                PDSecTest vconn_step6_7 = new PDSecTest("Step: 6C - PUT shall maintain its Vconn voltage", "");

                                VoltageParameters VoltageParam_VConnStep6_7 = new VoltageParameters(lsadcVconnVoltage, vconn_step6_7, VConnLowLimit, VConnHighLimit, Functional_Volt_Validation.AVG, 0);
                                ObjFuncHelper.ValidateAverageValue(VoltageParam_VConnStep6_7, dStartCapTime, dDuration_Sec, false);
                                Stp6_7Result.AddSecTest(vconn_step6_7);
                            }
                            else
                            {
                                // A Vconn channel missing from either snapshot marks the combined
                                // step INCOMPLETE.
                                Stp6_7Result.UpdateTestResult(TestResult.INCOMPLETE);
                                Stp6_7Result.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                            }
                        }
                        else
                        {
                            Stp6_7Result.UpdateTestResult(TestResult.INCOMPLETE);
                            Stp6_7Result.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        // A null snapshot means the suspend or resume was not confirmed with Yes,
                        // which counts as FAIL rather than INCOMPLETE.
                        Stp6_7Result.UpdateTestResult(TestResult.FAIL);
                        Stp6_7Result.UpdateTestDesc("Test operator failed to suspend/resume high speed link");
                    }
                }
                else
                {
                    Stp6_7Result.UpdateTestResult(TestResult.INCOMPLETE);
                    Stp6_7Result.UpdateTestDesc("Please enable data validation and execute the test case");
                }
                lstValParam.Add(new ValidationParameters(Stp6_7Result, "Step-6 and 7", 8));

                PDTestResult vconnTest_Step4 = new PDTestResult("PUT sources Vconn within tVconnON", "");
                // Step 4 needs both the attach and detach messages matched by the earlier
                // verification; otherwise it is INCOMPLETE.
                if (lstValParam[attchMsg_Index].validatedMsg != null && lstValParam[detachMsg_Index].validatedMsg != null)
                {
                    PDMessage msgSt = lstValParam[attchMsg_Index].validatedMsg;
                    PDMessage msgSp = lstValParam[detachMsg_Index].validatedMsg;
                    //Determine timing parameters
                    PDMessage msg = null;

                    if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                    {

                        // Takes the last RDP_CHANGE to PORT_PARTNER_UNATCHED control message on
                        // port A that lies strictly between the attach and detach messages; if
                        // none exists, step 4 is FAIL.
                        msg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.msgType == MsgType.MSG_CONTROL_MSG
                            && x.fsmState_Previous == MsgTypeSec.ATCHED_UNATCHED___RDP_CHANGE
                            && x.fsmState_Present == MsgTypeSec.ATCHED_UNATCHED___PORT_PARTNER_UNATCHED && x.dStartTime > msgSt.dStartTime && x.dStartTime < msgSp.dStartTime);
                        if (msg != null)
                        {
                            ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msg, vconnTest_Step4);
                            // The window is the sum of three limits converted to seconds; for
                            // example, limits of 200, 2 and 275 give (200 + 2 + 275) / 1000 =
                            // 0.477 s from the matched message.
                            double dDuration_Sec = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVCONNON_Max + PDSpecLimits.tVBUSON_Max) / 1000;
                            //Step 4 - Vconn validation
                            ObjFuncHelper.ValidateLSADCVoltage(ref vconnTest_Step4, ObjFuncHelper.GetVconn_or_ActiveCC_Line(false), msg.dStartTime,
                                dDuration_Sec, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false);
                        }
                        else
                        {
                            vconnTest_Step4.UpdateTestResult(TestResult.FAIL);
                            vconnTest_Step4.UpdateTestDesc("PUT's is not in Attached State");
                        }
                    }
                    else
                    {
                        // An empty port A message list means nothing was captured, so step 4 is
                        // INCOMPLETE rather than FAIL.
                        vconnTest_Step4.UpdateTestResult(TestResult.INCOMPLETE);
                        vconnTest_Step4.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                }
                else
                {
                    vconnTest_Step4.UpdateTestResult(TestResult.INCOMPLETE);
                    vconnTest_Step4.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(vconnTest_Step4, "Step-4", 4));
                // Final merge of every queued entry, including the result-only steps 6-7 and 4,
                // into TestResultObject.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValParam);

            }
            catch (Exception ex)
            {
                // Exceptions are logged but not rethrown, unlike in Configure, so the caller
                // always receives TestResultObject.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion Override Functions
    }
}
