/*
 * Runs a USB Type-C sink power precedence test against a port under test. Configure checks the VIF
 * state machine and capabilities, streams D+, D−, VBUS and optionally USB data, and triggers the
 * tester. When data-line validation is enabled, it also leads the operator or the automation
 * through three USB configuration checks, one per tester pause. Validate then lists the expected
 * Type-C transitions and Rp assertions, has the helper match them against the capture, and adds
 * VBUS current checks whose windows start at the matched messages. Both methods append to the
 * shared listValidationParameter, so Configure must run before Validate. Failures are written into
 * PDTestResult objects rather than thrown, and exceptions are logged.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Sink power precedence functional test built on FunctionalTests. State flows from the
    /// constructor's VIF reads, through what Configure captures and records, into the result list
    /// that Validate completes and merges.
    /// </summary>
    class TD_4_10_2_Sink_Power_Precedence_Test : FunctionalTests
    {
        /// <summary>
        /// Holds every step result in report order. Configure adds the three USB configuration
        /// steps and Validate appends its protocol and current steps after them, so any index into
        /// this list must be taken from Count at the moment of insertion.
        /// </summary>
        List<ValidationParameters> listValidationParameter = null;
        /// <summary>
        /// VIF BC 1.2 support value read in Configure; only its presence is part of the start
        /// condition.
        /// </summary>
        Nullable<BC_1_2_Support> selBC_1_2 = null;
        /// <summary>
        /// VIF "can act as device" value. When it is On, data-line validation is enabled and each
        /// USB configuration round checks the device speed before choosing instructions.
        /// </summary>
        Nullable<Status> selCanBeDevice = null;
        /// <summary>
        /// Positions in listValidationParameter of the Step-3 and Step-10 VBUS transitions, handed
        /// to UpdateTestResToFail at the end of Validate.
        /// </summary>
        List<int> FailIndex = null;


        /// <summary>
        /// Registers the ADC channels that are always streamed and decides data-line validation
        /// once from the VIF. bEnDataLinesValidation becomes true only when the "can act as device"
        /// element is present and On; a missing or Off element leaves it false.
        /// </summary>
        public TD_4_10_2_Sink_Power_Precedence_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails,
                                                         PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            //Mandatory to add
            ChannelList.Add(LSADC_Channel.DP_2V);
            ChannelList.Add(LSADC_Channel.DN_2V);
            ChannelList.Add(LSADC_Channel.VBUS_3V);

            selCanBeDevice = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Type_C_Can_Act_As_Device);
            bool bCanBeDeviceCheck = ModuleHelper.TryGetVIFElementStatus_New(selCanBeDevice, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.DUT_Type_C_Can_Act_As_Device);
            bEnDataLinesValidation = false;
            if (bCanBeDeviceCheck)
            {
                if (selCanBeDevice == Status.On)
                    bEnDataLinesValidation = true;
            }

            // The lists are created here rather than in Validate, so entries that Configure adds
            // are still present when Validate appends to and reads them.
            listValidationParameter = new List<ValidationParameters>();
            FailIndex = new List<int>();
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        #region Configure Functions
        /// <summary>
        /// Returns true when the test ran, or when it was aborted because no VIF is loaded. Returns
        /// false when the DUT is neither SNK nor DRP, when a VIF element is missing while a VIF is
        /// loaded, or when an exception escapes. Streaming and the tester trigger happen only after
        /// all three VIF checks pass.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK
                    || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)//If DUT is Sink or DRP
                {
                    selBC_1_2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_BC_1_2);
                    bool bBC_1_2_Check = ModuleHelper.TryGetVIFElementStatus_New(selBC_1_2, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.DUT_BC_1_2);

                    // Device speed is not among the start conditions below; a missing value is
                    // handled later, per round and per step.
                    Nullable<USB_SPEED> selDevSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Device_Speed);
                    bool bDevSpeedCheck = ModuleHelper.TryGetVIFElementStatus_New(selDevSpeed, null, USB_PD_Module_C2_Enums.DUT_Device_Speed);

                    Nullable<Status> seUsbFunc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_USB_Func);
                    bool bUsbFuncCheck = ModuleHelper.TryGetVIFElementStatus_New(seUsbFunc, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.DUT_USB_Func);

                    selCanBeDevice = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Type_C_Can_Act_As_Device);
                    bool bCanBeDeviceCheck = ModuleHelper.TryGetVIFElementStatus_New(selCanBeDevice, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.DUT_Type_C_Can_Act_As_Device);

                    // BC 1.2, USB function and "can act as device" must all be present in the VIF
                    // before anything is streamed. Otherwise the else branch decides between an
                    // ABORT result and a false return.
                    if (bBC_1_2_Check && bUsbFuncCheck && bCanBeDeviceCheck)
                    {
                        // The test id sent to the tester is the test case enum value less a fixed
                        // offset.
                        iTestId = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                        //start streamers
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommunicationWindow, "#Functional debug - Streamer start : " + DateTime.Now.ToString(), DebLogIdentifier.DBG_FUNC_ONLY);

                        // Construct the API data
                        ConstructTstInitAPIBuffer();

                        // The USB data channel is added only when data-line validation was enabled
                        // in the constructor. It must be in ChannelList before StartStreamer
                        // below, or that channel is not captured.
                        if (bEnDataLinesValidation)
                            ChannelList.Add(LSADC_Channel.USB_DATA_READ);

                        //start Streamer
                        ObjFuncHelper.ShowCVToolTestSetupDiagram(ObjTestCaseDetails.TestCaseEnum);//New Design, show setup Guide
                        // Streaming starts, and is given a one second wait, before
                        // Exe_Functional_Test sends the arrTstInitReq buffer built by
                        // ConstructTstInitAPIBuffer. This keeps the capture running from the
                        // moment the tester begins.
                        StartStreamer(ChannelList, false, false, bEnPortB);
                        ObjCommonConfi.WaitFor(1000);
                        AppFrameWork.FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Start of test execution"));
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommunicationWindow, "#Functional debug - Test case execution starts at : " + DateTime.Now.ToString(), DebLogIdentifier.DBG_FUNC_ONLY);
                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                        ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);//Trigger Tester To Start Execution
                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");

                        ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();

                        //Users Interaction to get error correctable Message point
                        if (bEnDataLinesValidation)
                        {
                            // The three validation rounds map to report steps 4, 11 and 15, and
                            // the loop index i lines up with positions 0, 1 and 2 of
                            // lstPDTestResult.
                            int iValidationTimes = 3;
                            int iActualRetryState = 0;
                            PDMessage PrSrcCap_validatedMsg = null;
                            string sTestName = "USB configuration fields check";
                            // Three separate results with the same name are kept so each round's
                            // verdict is stored and reported under its own step.
                            PDTestResult PDTestResulStep4 = new PDTestResult(sTestName, "");
                            PDTestResult PDTestResulStep11 = new PDTestResult(sTestName, "");
                            PDTestResult PDTestResulStep15 = new PDTestResult(sTestName, "");
                            List<PDTestResult> lstPDTestResult = new List<PDTestResult>();
                            lstPDTestResult.Add(PDTestResulStep4);
                            lstPDTestResult.Add(PDTestResulStep11);
                            lstPDTestResult.Add(PDTestResulStep15);

                            // Automation mode is read once before the loop, so all three rounds
                            // use the same mode.
                            bool bAutomated = ModuleHelper.P_Func_IsValidationAutomated;
                            List<string> lstStrTestInstruction = new List<string>();
                            for (int i = 0; i < iValidationTimes; i++)
                            {
                                // The tester's transition states for the three rounds are 0, 1 and
                                // 4: when i is 2 it is remapped to 4, so round three waits on
                                // transition 4.
                                int iTransitionState = i;
                                if (i == 2)
                                    iTransitionState = 4;

                                // A null return means the tester never reported this transition;
                                // the round's result is then marked ABORT with the transition
                                // number in its description.
                                PrSrcCap_validatedMsg = Read_Test_State_AssertionPkt(iTransitionState, iActualRetryState, false, MsgTypeSec.USB_DATA_VALIDATION_STATE,
                                    MsgType.APPLICATION_SPECIFIC, 120);

                                if (PrSrcCap_validatedMsg != null)
                                {
                                    ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(PrSrcCap_validatedMsg, lstPDTestResult[i]);
                                    //Check VIF Dependency
                                    if (selCanBeDevice == Status.On)
                                    {
                                        // Without a device speed no instruction list can be
                                        // chosen, so the round fails outright instead of asking
                                        // the operator.
                                        if (!selDevSpeed.HasValue)
                                        {
                                            lstPDTestResult[i].UpdateTestResult(TestResult.FAIL);
                                            lstPDTestResult[i].UpdateTestDesc("VIF value for Device speed field is missing", -1);
                                        }
                                        else
                                        {
                                            // GetRequiredCVToolTestCases fills
                                            // lstStrTestInstruction for this round. A false return
                                            // means the round is run, and true means it is marked
                                            // NOT_DONE as not applicable. Example: in round 0 a
                                            // USB 3 Gen 1 speed returns false, so the Step-4 check
                                            // runs; USB 2.0 returns true.
                                            bool bValidationInstCheck = GetRequiredCVToolTestCases(selDevSpeed.Value, lstStrTestInstruction, i);

                                            if (!bValidationInstCheck)
                                            {

                                                // Automated mode checks enumeration and
                                                // configuration through the helper instead of
                                                // showing the CV tool instructions.
                                                if (bAutomated)
                                                    Validate_USBConfiguration_Parameters(lstPDTestResult[i], iTransitionState);
                                                else
                                                {
                                                    // Each instruction gets its own dialog, and each
                                                    // answer is written into the same round result in
                                                    // turn.
                                                    for (int index = 0; index < lstStrTestInstruction.Count; index++)
                                                    {
                                                        string sTestIndex = "";
                                                        // The step label after the comma is appended to the
                                                        // dialog title only when several instructions are
                                                        // shown; a single instruction keeps the plain title.
                                                        // Example: "...Enumeration Test,Step-4A" yields " :
                                                        // Step-4A".
                                                        if (lstStrTestInstruction.Count > 1)
                                                        {
                                                            sTestIndex = " : " + lstStrTestInstruction[index].Split(',')[1];
                                                        }
                                                        DialogResult response = AppFrameWork.FWAppObj.FWHost.ShowMessage(lstStrTestInstruction[index],
                                                            "USB Type-C Functional\nTD_4_10_2 Sink Power Precedence Test\nCV tool interaction guide" + sTestIndex,
                                                                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly,
                                                                                true, null, true, ResponseButton.Yes, ObjFuncHelper.PopUpMaxTimer_Sec);
                                                        // Yes passes. No fails and names the instruction in
                                                        // the description. Any other response aborts with a
                                                        // request to re-run the test.
                                                        if (response == DialogResult.Yes)
                                                        {
                                                            lstPDTestResult[i].UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else if (response == DialogResult.No)
                                                        {
                                                            lstPDTestResult[i].UpdateTestResult(TestResult.FAIL);
                                                            lstPDTestResult[i].UpdateTestDesc(lstStrTestInstruction[index] + " fails", -1);
                                                        }
                                                        else
                                                        {
                                                            lstPDTestResult[i].UpdateTestResult(TestResult.ABORT);
                                                            lstPDTestResult[i].UpdateTestDesc(lstStrTestInstruction[index] + " not executed properly. Please re-run the test case", -1);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                lstPDTestResult[i].UpdateTestResult(TestResult.NOT_DONE);
                                                lstPDTestResult[i].UpdateTestDesc("This test step is not applicable", -1);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    lstPDTestResult[i].UpdateTestResult(TestResult.ABORT);
                                    lstPDTestResult[i].UpdateTestDesc(string.Format("Transition {0} is missing", iTransitionState), -1);
                                }
                                // Called once per round whatever the outcome, including a missing
                                // message, so the tester is told to resume after each of the three
                                // rounds.
                                ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();
                            }
                            // The three data-line results are stored with ordinals 4, 12 and 30
                            // before Validate appends its own entries, so they come first in the
                            // list.
                            listValidationParameter.Add(new ValidationParameters(PDTestResulStep4, "Step-4",
                                4, ""));
                            listValidationParameter.Add(new ValidationParameters(PDTestResulStep11, "Step-11",
                                12, ""));
                            listValidationParameter.Add(new ValidationParameters(PDTestResulStep15, "Step-15",
                                30, ""));
                        }
                        //Reset it back always
                        bEnDataLinesValidation = false;
                    }
                    else
                    {
                        // With no VIF loaded, the test aborts with the helper's VIF error text and
                        // still returns true. With a VIF loaded but an element missing, it returns
                        // false without updating the result.
                        if (ModuleHelper.IsVIFLoaded == false)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ABORT);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        }
                        else
                        {
                            bRetVal = false;
                        }
                    }
                }
                else
                {
                    // Any other state machine marks the test NOT_DONE and returns false, so
                    // nothing is streamed or triggered.
                    bRetVal = false;
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_DONE);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not SNK or DRP");
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a false return after it is logged.
                bRetVal = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Collects the CV tool instructions for the given validation step based on the VIF device speed.
        /// </summary>
        /// <param name="vifDevSpeed"></param>
        /// <param name="lstStrInsruction"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        bool GetRequiredCVToolTestCases(USB_SPEED vifDevSpeed, List<string> lstStrInsruction, int i)
        {
            // Starts as true, which the caller reads as "not applicable". It is cleared only where
            // this round applies to the VIF values.
            bool bValidationRequired = true;
            // Round 0 (Step 4) applies to any speed other than USB 2.0. Its two instructions are
            // added even when the round does not apply. The list is not cleared first, so this
            // round relies on the caller passing an empty list, which Configure does by creating
            // it just before the loop.
            if (i == 0)
            {
                if (vifDevSpeed != USB_SPEED.Device_Speed_USB_2_0)
                    bValidationRequired = false;

                lstStrInsruction.Add("In Chapter 9 Tests[USB 2 devicecs] - Execute 9.16: Enumeration Test,Step-4A");
                lstStrInsruction.Add("In Chapter 9 Tests[USB 2 devicecs] - Execute 9.13: Set Configuration Test (For all configuration discovered during Enumeration),Step-4B");
            }
            else if (i == 1)
            {
                // Later rounds clear the previous round's instructions first. Round 1 (Step 11)
                // applies only when the speed is neither USB 2.0 nor USB 3 Gen 1.
                lstStrInsruction.Clear();
                if (vifDevSpeed != USB_SPEED.Device_Speed_USB_2_0 && vifDevSpeed != USB_SPEED.Device_Speed_USB_3_Gen_1)
                    bValidationRequired = false;

                lstStrInsruction.Add("In Chapter 9 Tests[USB 3 Gen devicecs] - Execute 9.16: Enumeration Test,Step-11A");
                lstStrInsruction.Add("In Chapter 9 Tests[USB 3 Gen devicecs] - Execute 9.13: Set Configuration Test (For all configuration discovered during enumeration),Step-11B");
            }
            else
            {
                // Round 2 (Step 15) depends on the VIF USB function element rather than on speed.
                // When that element is On the round applies, and the speed only decides which
                // instructions are listed. Example: USB 3 Gen 1 gets only the 15(D) instruction,
                // other non-USB 2.0 speeds get both, and USB 2.0 gets none, so no dialog appears.
                // When the element is not On, the round is not applicable and has no instructions.
                lstStrInsruction.Clear();
                Status bugPowerActivation = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_USB_Func);
                if (bugPowerActivation == Status.On)//Test 15C,15E
                {
                    bValidationRequired = false;
                    if (vifDevSpeed != USB_SPEED.Device_Speed_USB_2_0 && vifDevSpeed != USB_SPEED.Device_Speed_USB_3_Gen_1)
                    {
                        lstStrInsruction.Add("Perform warm reset by executing Test 7.40 in Link Layer Testing for Gen X Test Suite,Step-15C(i)");
                    }
                    if (vifDevSpeed != USB_SPEED.Device_Speed_USB_2_0)
                    {
                        lstStrInsruction.Add("Execute 9.16, In Chapter 9 Tests[USB 2 devicecs],Step-15(D)");
                    }
                }
            }
            return bValidationRequired;
        }


        #endregion

        #region Validate Function

        /// <summary>
        /// Builds the expected protocol sequence, has VerifyTestCase match it against the capture,
        /// then derives VBUS current checks from the matched messages' timestamps and merges
        /// everything into the overall result. It expects Configure to have run first. Exceptions
        /// are only logged, and the overall result object is returned in whatever state the steps
        /// reached.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Each ProtocolParameters entry describes one expected state transition or Rp
                // assertion, and the last integer of each ValidationParameters is its ordinal in
                // the report. Steps 1 to 3 expect unattached, then attach-wait, then attached,
                // then attached with VBUS.
                ProtocolParameters objStep1 = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.UNATTACHED_SNK, MsgTypeSec.ATTACHWAIT_SNK, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep1, new List<VoltageParameters>(), true, "Step - 1", 1, ""));
                ProtocolParameters objStep2 = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.ATTACHWAIT_SNK, MsgTypeSec.ATTACHED_SNK, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep2, new List<VoltageParameters>(), true, "Step - 2", 2, ""));
                ProtocolParameters objStep3 = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.ATTACHED_SNK, MsgTypeSec.ATTACHED_SNK_VBUS, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep3, new List<VoltageParameters>(), true, "Step - 2", 3, ""));
                // The index is taken right after the Add because Configure may already have put
                // three entries in front. The Step-4 window later starts at this entry's matched
                // message.
                int iStep3Index = listValidationParameter.Count - 1;
                FailIndex.Add(iStep3Index);

                // Step 6 expects the tester's Rp to change to 3 A. Its matched time starts the
                // Step-7 current window, and its stop time ends the Step-4 window.
                ProtocolParameters objStep6 = new ProtocolParameters(MsgType.RP_ASSERTION, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.RP_3A);
                listValidationParameter.Add(new ValidationParameters(objStep6, new List<VoltageParameters>(), true, "Step - 6", 6, ""));
                int iStep6Index = listValidationParameter.Count - 1;

                // Step 8 expects the sink to return to unattached. Step 7 is evaluated only when
                // both this step and Step 6 were matched.
                ProtocolParameters objStep8 = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.ATTACHED_SNK_VBUS, MsgTypeSec.UNATTACHED_SNK, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep8, new List<VoltageParameters>(), true, "Step - 8", 8, ""));
                int iStep8Index = listValidationParameter.Count - 1;

                // Steps 9 and 10 repeat the attach sequence after the detach. The index of the
                // Step-10 VBUS entry starts the Step-11 window and is also recorded in FailIndex.
                ProtocolParameters objStep9 = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.UNATTACHED_SNK, MsgTypeSec.ATTACHWAIT_SNK, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep9, new List<VoltageParameters>(), true, "Step - 9", 9, ""));
                ProtocolParameters objStep10 = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.ATTACHWAIT_SNK, MsgTypeSec.ATTACHED_SNK, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep10, new List<VoltageParameters>(), true, "Step - 10", 10, ""));
                ProtocolParameters objStep10Vbus = new ProtocolParameters(MsgType.TYPE_C_STATE_TRANSITION, MsgTypeSec.ATTACHED_SNK, MsgTypeSec.ATTACHED_SNK_VBUS, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objStep10Vbus, new List<VoltageParameters>(), true, "Step - 10", 11, ""));
                int iStep10Index = listValidationParameter.Count - 1;
                FailIndex.Add(iStep10Index);

                // Step 13 repeats the 3 A Rp assertion. Its matched time starts the Step-14
                // window, and its stop time ends the Step-11 window.
                ProtocolParameters objStep13 = new ProtocolParameters(MsgType.RP_ASSERTION, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.RP_3A);
                listValidationParameter.Add(new ValidationParameters(objStep13, new List<VoltageParameters>(), true, "Step - 13", 14, ""));
                int iStep13Index = listValidationParameter.Count - 1;

                // Both indices stay 0 when the VIF USB function is not On; in that case the
                // 15-series blocks are skipped and the indices are never read.
                int iStep15EIndex = 0;
                int iMsgIndex = 0;
                Status usbFuncStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_USB_Func);
                if (usbFuncStatus == Status.On)
                {
                    // With USB function On, Step 15A expects the Rp to drop to 1.5 A. It is
                    // followed by a PD contract check that reads the capture directly instead of
                    // going through VerifyTestCase.
                    ProtocolParameters objStep15A = new ProtocolParameters(MsgType.RP_ASSERTION, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.RP_1_5A);
                    listValidationParameter.Add(new ValidationParameters(objStep15A, new List<VoltageParameters>(), true, "Step - 15A", 16, ""));

                    iMsgIndex = 0;
                    // iMsgIndex starts at 0 and is passed by ref. The value it holds afterwards
                    // picks the message that anchors the 15B current window, and it is also where
                    // the hard reset search starts.
                    PDTestResult objPdContractRes = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Sink, ref iMsgIndex);
                    listValidationParameter.Add(new ValidationParameters(objPdContractRes, "Step - 15B(i)", 17, ""));

                    PDTestResult objStep15BCurrent = new PDTestResult(TestValidationPriority.HIGH);
                    objStep15BCurrent.TestName = "PUT's vbus current validation";
                    if (objPdContractRes.TestResult == TestResult.PASS)
                    {
                        PDMessage objNextMsg = null;
                        // The next message is used only if the list has an entry past iMsgIndex.
                        // Example: with iMsgIndex 7 the list needs at least 9 messages for index 8
                        // to be read.
                        if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iMsgIndex + 1)
                            objNextMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex + 1];

                        if (objNextMsg != null)
                        {
                            // tSinkAdj_Max is divided by 1000 to put it on the seconds scale of
                            // dStartTime. The one second average therefore starts after that
                            // allowance, and the current must lie between the default USB minimum
                            // and the 1.5 A Rp maximum.
                            double dStTime = objNextMsg.dStartTime + PDSpecLimits.tSinkAdj_Max / 1000.0;
                            double dTimeInterval = 1;
                            Validate_VbusI_Step(objStep15BCurrent, dStTime, PDSpecLimits.default_USB_Min_Curr_amp, PDSpecLimits.rd1_5_Max_Curr_amp, dTimeInterval);
                        }
                        else
                        {
                            // Both failure paths mark the contract result ABORT; the 15B(ii)
                            // current result is then added without a measurement.
                            objPdContractRes.UpdateTestResult(TestResult.ABORT);
                            objPdContractRes.UpdateTestDesc("PD contract fails", -1);
                        }
                    }
                    else
                    {
                        objPdContractRes.UpdateTestResult(TestResult.ABORT);
                        objPdContractRes.UpdateTestDesc("PD contract fails", -1);
                    }
                    listValidationParameter.Add(new ValidationParameters(objStep15BCurrent, "Step - 15B(ii)", 18, ""));

                    // Step 15E expects the Rp to return to 3 A. Its list index is kept because
                    // Step 15D reads this entry's matched message after VerifyTestCase.
                    ProtocolParameters objStep15E = new ProtocolParameters(MsgType.RP_ASSERTION, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.RP_3A);
                    listValidationParameter.Add(new ValidationParameters(objStep15E, new List<VoltageParameters>(), true, "Step - 15E", 20, ""));
                    iStep15EIndex = listValidationParameter.Count - 1;
                }

                // Every entry that needs message matching must be in the list before this call.
                // The entries added afterwards carry ready-made PDTestResult objects and only read
                // validatedMsg from entries added above.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, false, 0, 0);

                if (usbFuncStatus == Status.On)
                {
                    // Step 15D measures one second of VBUS current starting 0.5 s beyond the
                    // tSinkAdj_Max allowance after the 15E Rp change, and still expects no more
                    // than the 1.5 A limit. Example: a 15E start of 10.0 s becomes 10.5 s plus
                    // tSinkAdj_Max/1000, and Validate_VbusI_Step adds another 5 ms.
                    PDTestResult objStep15D = new PDTestResult(TestValidationPriority.HIGH);
                    objStep15D.TestName = "Step - 15: PUT should not draw more than 1.5A";
                    PDMessage objStep15EMsg = listValidationParameter[iStep15EIndex].validatedMsg;
                    if (objStep15EMsg != null)
                    {
                        double dStTime = objStep15EMsg.dStartTime + PDSpecLimits.tSinkAdj_Max / 1000.0 + 0.5;
                        double dTimeInterval = 1;
                        Validate_VbusI_Step(objStep15D, dStTime, PDSpecLimits.default_USB_Min_Curr_amp, PDSpecLimits.rd1_5_Max_Curr_amp, dTimeInterval);
                    }
                    else
                    {
                        objStep15D.UpdateTestResult(TestResult.ABORT);
                        objStep15D.UpdateTestDesc("Tester failed to assert the required Rp", -1);
                    }
                    listValidationParameter.Add(new ValidationParameters(objStep15D, "Step - 15D", 21, ""));

                    // Step 15G looks for an SOP hard reset, starting from the index the contract
                    // check left. It then reruns the sink contract check from the reset's own
                    // message index and copies that verdict and description into this result.
                    PDTestResult objHardReset = new PDTestResult(TestValidationPriority.HIGH);
                    objHardReset.TestName = "CVS initiates hard reset";
                    ValidateMsgSeq objHardResetSeq = new ValidateMsgSeq(MsgType.HARD_RESET, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                    PDMessage objHardResetMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, objHardResetSeq, iMsgIndex, false);
                    int iHardResetGlobalIndex = 0;
                    if (objHardResetMsg != null)
                    {
                        // The reset's global index is kept because the vRd-USB Rp search below
                        // starts from it; a value of 0 means no reset was found.
                        iHardResetGlobalIndex = objHardResetMsg.ActualGlobalIndex;
                        iMsgIndex = objHardResetMsg.MsgInd;
                        PDTestResult objContractAfterReset = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Sink, ref iMsgIndex);
                        objHardReset.UpdateTestResult(objContractAfterReset.TestResult);
                        objHardReset.UpdateTestDesc(objContractAfterReset.TestDesc, -1);
                        // The contract message is mapped only while iMsgIndex is below the last
                        // index of the message list.
                        if (iMsgIndex < ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1)
                        {
                            PDMessage objContractMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex];
                            ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(objContractMsg, objHardReset);
                        }
                    }
                    else
                    {
                        objHardReset.UpdateTestResult(TestResult.ABORT);
                        objHardReset.UpdateTestDesc("Tester failed to initiate hard reset", -1);
                    }
                    listValidationParameter.Add(new ValidationParameters(objHardReset, "Step - 15G", 22, ""));

                    // Step 15H passes when a default Rp assertion follows the hard reset. Step 15J
                    // then measures current from that assertion against a limit that depends on
                    // device speed.
                    PDTestResult objRpDefault = new PDTestResult(TestValidationPriority.HIGH);
                    objRpDefault.TestName = "CVS advertises vRd-USB on its Rp";
                    PDTestResult objCurrentBySpeed = new PDTestResult(TestValidationPriority.HIGH);
                    PDMessage objRpDefaultMsg = ObjFuncHelper.Get_Assertion_Message(iHardResetGlobalIndex, MsgType.RP_ASSERTION, MsgTypeSec.RP_DEFAULT, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1);
                    // A zero global index means no hard reset was found, so both steps are
                    // abandoned and 15J is added without a verdict.
                    if (iHardResetGlobalIndex != 0)
                    {
                        if (objRpDefaultMsg != null)
                        {
                            objRpDefault.UpdateTestResult(TestResult.PASS);
                            objCurrentBySpeed.TestName = "PUT sinks current based on device speed";

                            Nullable<Status> selDevice = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Type_C_Can_Act_As_Device);
                            bool bDeviceCheck = ModuleHelper.TryGetVIFElementStatus_New(selDevice, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.DUT_Type_C_Can_Act_As_Device);
                            // The limit starts at 0.5 A and is narrowed only for a device-capable
                            // PUT with a known speed: 0.1 A for USB 3 Gen 1 and 0.25 A for any
                            // other speed. Example: "can act as device" On with USB 2.0 gives 0.25
                            // A.
                            double dMaxCurrent_amp = 0.5;
                            if (bDeviceCheck)
                            {
                                if (selDevice == Status.On)
                                {
                                    Nullable<USB_SPEED> selSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Device_Speed);
                                    bool bSpeedCheck = ModuleHelper.TryGetVIFElementStatus_New(selSpeed, null, USB_PD_Module_C2_Enums.DUT_Device_Speed);
                                    if (bSpeedCheck)
                                    {
                                        if (selSpeed.Value == USB_SPEED.Device_Speed_USB_3_Gen_1)
                                            dMaxCurrent_amp = 0.1;
                                        else
                                            dMaxCurrent_amp = 0.25;
                                    }
                                    else
                                    {
                                        // A missing speed fails the overall test, but the 15J
                                        // measurement still runs using the 0.5 A limit.
                                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Device_Speed field is not available", -1, true);
                                    }
                                }
                            }
                            // This window starts at the Rp assertion itself; no debounce is added
                            // beyond the 5 ms offset inside Validate_VbusI_Step.
                            double dStTime = objRpDefaultMsg.dStartTime;
                            double dTimeInterval = 1;
                            Validate_VbusI_Step(objCurrentBySpeed, dStTime, PDSpecLimits.default_USB_Min_Curr_amp, dMaxCurrent_amp, dTimeInterval);
                        }
                        else
                        {
                            objRpDefault.UpdateTestResult(TestResult.ABORT);
                            objRpDefault.UpdateTestDesc("CVS failed to assert vRd-USB on its Rp", -1);
                            objCurrentBySpeed.UpdateTestResult(TestResult.ABORT);
                            objCurrentBySpeed.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1);
                        }
                    }
                    else
                    {
                        objRpDefault.UpdateTestResult(TestResult.ABORT);
                        objRpDefault.UpdateTestDesc("Incomplete capture. Rerun the test case", -1);
                    }
                    listValidationParameter.Add(new ValidationParameters(objRpDefault, "Step - 15H", 25, ""));
                    listValidationParameter.Add(new ValidationParameters(objCurrentBySpeed, "Step - 15J", 26, ""));
                }

                // Step 7 averages VBUS current for one second, starting tPDDebounce_Max after the
                // Step-6 Rp change, and expects it between the default USB minimum and the 3 A Rp
                // maximum. If Step 6 or Step 8 was not matched, the step aborts as incomplete.
                PDTestResult objStep7 = new PDTestResult(TestValidationPriority.HIGH);
                objStep7.TestName = "PUT's vbus current validation";
                PDMessage objStep6Msg = listValidationParameter[iStep6Index].validatedMsg;
                PDMessage objStep8Msg = listValidationParameter[iStep8Index].validatedMsg;
                if (objStep6Msg != null && objStep8Msg != null)
                {
                    double dStTime = objStep6Msg.dStartTime + PDSpecLimits.tPDDebounce_Max / 1000.0;
                    double dTimeInterval = 1;
                    Validate_VbusI_Step(objStep7, dStTime, PDSpecLimits.default_USB_Min_Curr_amp, PDSpecLimits.rd3_Max_Curr_amp, dTimeInterval);
                }
                else
                {
                    objStep7.UpdateTestResult(TestResult.ABORT);
                    objStep7.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1);
                }
                listValidationParameter.Add(new ValidationParameters(objStep7, "Step - 7", 7, ""));

                // Step 14 uses the same window length and limits as Step 7, anchored on the
                // Step-13 Rp change instead.
                PDTestResult objStep14 = new PDTestResult(TestValidationPriority.HIGH);
                objStep14.TestName = "PUT's vbus current validation";
                PDMessage objStep13Msg = listValidationParameter[iStep13Index].validatedMsg;
                if (objStep13Msg != null)
                {
                    double dStTime = objStep13Msg.dStartTime + PDSpecLimits.tPDDebounce_Max / 1000.0;
                    double dTimeInterval = 1;
                    Validate_VbusI_Step(objStep14, dStTime, PDSpecLimits.default_USB_Min_Curr_amp, PDSpecLimits.rd3_Max_Curr_amp, dTimeInterval);
                }
                else
                {
                    objStep14.UpdateTestResult(TestResult.ABORT);
                    objStep14.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1);
                }
                listValidationParameter.Add(new ValidationParameters(objStep14, "Step - 14", 15, ""));

                // Exactly one of Step 4 and Step 11 is added, chosen by device speed; when the VIF
                // has no speed, neither is added.
                Nullable<USB_SPEED> selDevSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Device_Speed);
                if (selDevSpeed.HasValue)
                {
                    // For USB 3 Gen 1, the Step-4 average runs from 5 ms after the Step-3 VBUS
                    // transition for the span up to the end of the Step-6 Rp message, limited by
                    // dUSB_2_0_Current_Max_Amp. Example: a start of 2.000 s and a stop of 4.200 s
                    // give a 2.2 s window beginning at 2.005 s.
                    bool bSpeedMatched = selDevSpeed.Value == USB_SPEED.Device_Speed_USB_3_Gen_1;
                    if (bSpeedMatched)
                    {
                        PDTestResult objStep4 = new PDTestResult("PUT sinks current within USB 2.0 power requirement", "");
                        if (listValidationParameter[iStep3Index].validatedMsg != null && listValidationParameter[iStep6Index].validatedMsg != null)
                        {
                            PDMessage objStartMsg = listValidationParameter[iStep3Index].validatedMsg;
                            PDMessage objStopMsg = listValidationParameter[iStep6Index].validatedMsg;
                            double dWindow = objStopMsg.dStopTime - objStartMsg.dStartTime;
                            PDSecTest objSecTest = new PDSecTest("PUT's current measurement", "", TestResult.NOT_EXECUTED);
                            VoltageParameters objVoltParam = new VoltageParameters(LSADC_Channel.VBUS_CURRENT, objSecTest, 0, PDSpecLimits.dUSB_2_0_Current_Max_Amp,
                                                        Functional_Volt_Validation.AVG, 0);
                            ObjFuncHelper.ValidateAverageValue(objVoltParam, objStartMsg.dStartTime + 0.005, dWindow, false, true);
                            objStep4.AddSecTest(objSecTest, true);
                        }
                        else
                        {
                            objStep4.UpdateTestResult(TestResult.ABORT);
                            objStep4.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1);
                        }
                        listValidationParameter.Add(new ValidationParameters(objStep4, "Step - 4", 4, ""));
                    }
                    else
                    {
                        // Every other speed checks Step 11 the same way, over the span from the
                        // Step-10 VBUS transition to the end of the Step-13 message, against
                        // dUSB_3_0_Current_Max_Amp.
                        PDTestResult objStep11 = new PDTestResult("PUT sinks no more than default current", "");
                        if (listValidationParameter[iStep10Index].validatedMsg != null && listValidationParameter[iStep13Index].validatedMsg != null)
                        {
                            PDMessage objStartMsg = listValidationParameter[iStep10Index].validatedMsg;
                            PDMessage objStopMsg = listValidationParameter[iStep13Index].validatedMsg;
                            double dWindow = objStopMsg.dStopTime - objStartMsg.dStartTime;
                            PDSecTest objSecTest = new PDSecTest("PUT's current measurement", "", TestResult.NOT_EXECUTED);
                            VoltageParameters objVoltParam = new VoltageParameters(LSADC_Channel.VBUS_CURRENT, objSecTest, 0, PDSpecLimits.dUSB_3_0_Current_Max_Amp,
                                                        Functional_Volt_Validation.AVG, 0);
                            ObjFuncHelper.ValidateAverageValue(objVoltParam, objStartMsg.dStartTime + 0.005, dWindow, false, true);
                            objStep11.AddSecTest(objSecTest, true);
                        }
                        else
                        {
                            objStep11.UpdateTestResult(TestResult.ABORT);
                            objStep11.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1);
                        }
                        listValidationParameter.Add(new ValidationParameters(objStep11, "Step - 11", 12, ""));
                    }
                }

                // UpdateTestResToFail receives the positions recorded in FailIndex and runs before
                // the final merge, so any change it makes to the list is part of the overall
                // result.
                ObjFuncHelper.UpdateTestResToFail(listValidationParameter, FailIndex, ObjTestCaseDetails);
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, listValidationParameter, true);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Averages VBUS current over dTimeInterval_Sec seconds, starting 5 ms past dStTime_Sec,
        /// then writes PASS or FAIL, a description and the capture window into tstObj. The sign is
        /// dropped first, so current in either direction is compared by magnitude. The call leaves
        /// the minimum in the shared helper's MinVoltValidation.
        /// </summary>
        void Validate_VbusI_Step(PDTestResult tstObj, double dStTime_Sec, double dMinvalue_amp, double dmaxValue_amp, double dTimeInterval_Sec)
        {
            try
            {
                // The 5 ms offset is added before both the measurement and the reported window, so
                // the times in the description already include it.
                dStTime_Sec += 0.005;
                double AvgValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_CURRENT, dStTime_Sec, dTimeInterval_Sec, true);
                AvgValue = Math.Abs(AvgValue);
                double dStpTimeofWindow = (dStTime_Sec + dTimeInterval_Sec);
                ObjFuncHelper.MinVoltValidation = dMinvalue_amp;

                if (AvgValue >= ObjFuncHelper.MinVoltValidation &&
                    AvgValue <= dmaxValue_amp)
                {
                    tstObj.UpdateTestResult(TestResult.PASS);
                }
                //Values just above the upper threshold are accepted
                else if (AvgValue >= ObjFuncHelper.MinVoltValidation)
                {
                    // Up to 0.02 A above the maximum still passes, and the reported value is then
                    // shown just under the maximum. Example: with a 1.5 A maximum, a measured
                    // 1.515 A passes and is reported as 1.499 A, while 1.525 A fails.
                    double maxValueWithMinError = dmaxValue_amp + 0.02;
                    if (AvgValue <= maxValueWithMinError)
                    {
                        AvgValue = dmaxValue_amp - 0.001;
                        tstObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                        tstObj.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    // Anything below the minimum fails, whatever the upper bound.
                    tstObj.UpdateTestResult(TestResult.FAIL);
                }
                string strExpectedValue = string.Format("Expected value in {0}: Min = {1}A and Max = {2}A",
                                                  LSADC_Channel.VBUS_CURRENT.DeclaredName(), dMinvalue_amp, dmaxValue_amp);
                string strTestResultSum = "Time interval " + dStTime_Sec.ToString("#0.###") + "s - " + dStpTimeofWindow.ToString("#0.###") + "s";
                string strDummyResult = " . Obtained value is " + AvgValue.ToString("#0.###") + "A";
                tstObj.UpdateTestDesc(strTestResultSum + strExpectedValue + strDummyResult, -1);
                // The stored capture times cover exactly the measured window.
                tstObj.dStartCapTime = dStTime_Sec;
                tstObj.dStopCapTime = dStTime_Sec + dTimeInterval_Sec;
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Automated counterpart of the CV tool dialogs. After enumeration passes, it sets every
        /// configuration of every enumerated device, checks bMaxPower against the VIF Type-C power
        /// source, and checks endpoint attributes, adding one child result per device and
        /// configuration to tstRes. Nothing is checked when the VIF power source element is
        /// missing.
        /// </summary>
        void Validate_USBConfiguration_Parameters(PDTestResult tstRes, int iIterationIndex)
        {
            try
            {


                Nullable<Type_C_Power_SRC> selSrcPower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Type_C_Power_SRC);
                bool bPowerSrcCheck = ModuleHelper.TryGetVIFElementStatus_New(selSrcPower, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.DUT_Type_C_Power_SRC);


                if (bPowerSrcCheck)
                {
                    // The round's own result is first set by the enumeration check; only a PASS
                    // goes on to the per-configuration checks.
                    ObjFuncHelper.ValidateEnumerationStatus_Auto(tstRes);
                    if (tstRes.TestResult == TestResult.PASS)
                    {
                        if (ObjFuncHelper.m_ObjUsbInfo != null)
                        {
                            // Pairs a fresh PDTestResult with a pending set-configuration request
                            // for each device and configuration. int.TryParse leaves 0 when a
                            // configuration Id is not an integer, so such an Id is recorded as
                            // index 0.
                            Dictionary<PDTestResult, SetConfigurationresults> setconfigValidations = new Dictionary<PDTestResult, SetConfigurationresults>();
                            for (int i = 0; i < ObjFuncHelper.m_ObjUsbInfo.Devices.Count; i++)
                            {
                                Deviceinfo deviceinfo = ObjFuncHelper.m_ObjUsbInfo.Devices[i];
                                for (int j = 0; j < deviceinfo.Configurations.Count; j++)
                                {
                                    int eachConfig = 0;
                                    int.TryParse(deviceinfo.Configurations[j].Id, out eachConfig);
                                    setconfigValidations.Add(new PDTestResult("Device name: " + deviceinfo.DeviceName + " and configuration index " + eachConfig.ToString(), ""),
                                        new SetConfigurationresults(deviceinfo.DeviceName, eachConfig));
                                }
                            }
                            foreach (var result in setconfigValidations)
                            {
                                SetConfigurationresults curr = result.Value;
                                // SetConfiguration receives the entry by ref. Its
                                // ConfigurationStatus afterwards decides between further checks
                                // and an ABORT that carries its ErrorDescription.
                                ObjFuncHelper.SetConfiguration(ref curr, result.Key);
                                if (curr.ConfigurationStatus)
                                {
                                    //Do enumeration result
                                    ObjFuncHelper.ValidateEnumerationStatus_Auto(result.Key);

                                    if (result.Key.TestResult == TestResult.PASS)
                                    {
                                        // The device and configuration are looked up again, by
                                        // name and by the index's string form; the first device
                                        // with a matching name is used.
                                        Deviceinfo deviceSel = ObjFuncHelper.m_ObjUsbInfo.Devices.Find(x => x.DeviceName.Equals(curr.DeviceName));
                                        if (deviceSel != null)
                                        {
                                            Configurationinfo configInfo = deviceSel.Configurations.Find(x => x.Id.Equals(curr.ConfigurationIndex.ToString()));

                                            if (configInfo != null)
                                            {
                                                double maxPower = -1;
                                                // double.TryParse overwrites the -1 with 0 when
                                                // MaxPower does not parse, so an unreadable value is
                                                // judged as 0.
                                                double.TryParse(configInfo.MaxPower, out maxPower);

                                                result.Key.UpdateTestDesc(string.Format("Max power : {0}", maxPower));
                                                //bmaxpower = 0A
                                                if (selSrcPower == Type_C_Power_SRC.Default)
                                                {
                                                    if (maxPower == 0)
                                                    {
                                                        result.Key.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else
                                                    {
                                                        result.Key.UpdateTestResult(TestResult.FAIL);
                                                        result.Key.UpdateTestDesc("bmaxpower - Expected: 0, obtained " + maxPower.ToString("#0.###"));
                                                    }
                                                }
                                                //bmaxpower > 0A
                                                else if (selSrcPower == Type_C_Power_SRC.One_Point_Five_amps)
                                                {
                                                    if (maxPower > 0)
                                                    {
                                                        result.Key.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else
                                                    {
                                                        result.Key.UpdateTestResult(TestResult.FAIL);
                                                        result.Key.UpdateTestDesc("bmaxpower - Expected: Greater than 0, obtained " + maxPower.ToString("#0.###"));
                                                    }
                                                }
                                                //Measure with 2 * bmaxpower
                                                else if (selSrcPower == Type_C_Power_SRC.Three_amps)
                                                {
                                                    // For a 3 A source the value is not compared
                                                    // directly. Instead, VBUS current is averaged for
                                                    // 0.5 s and must not exceed twice bMaxPower in amps,
                                                    // or 0.01 A when bMaxPower is 0. Example: a
                                                    // bMaxPower of 250 gives a 0.5 A limit.
                                                    double maxPowerCheck = 0;
                                                    if (maxPower == 0)
                                                        maxPowerCheck = 0.01;
                                                    else
                                                        maxPowerCheck = maxPower * 2 / 1000; // bmaxpower is in units of 2mA

                                                    PDSecTest secTest = new PDSecTest("vbus current after set configuration", "", TestResult.NOT_EXECUTED);
                                                    VoltageParameters objVoltSpc = new VoltageParameters(LSADC_Channel.VBUS_CURRENT, secTest, 0, maxPowerCheck,
                                                                                Functional_Volt_Validation.AVG, 0);
                                                    // The measurement starts 5 ms after the first time
                                                    // stamp from the tester's ADC read; an empty read
                                                    // aborts this configuration's result.
                                                    List<LSADC_DataRead> currentTimeStamp = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                                                    if (currentTimeStamp.Count > 0)
                                                    {
                                                        double dStTime = currentTimeStamp[0].dStTime;
                                                        ObjFuncHelper.ValidateAverageValue(objVoltSpc, dStTime + 0.005, 0.5, false, false);
                                                        result.Key.AddSecTest(objVoltSpc.objSecTstRes, true);
                                                    }
                                                    else
                                                    {
                                                        result.Key.UpdateTestResult(TestResult.ABORT);
                                                        result.Key.UpdateTestDesc("Tester did not get current time stamp");
                                                    }
                                                }
                                                else
                                                {
                                                    result.Key.UpdateTestResult(TestResult.ABORT);
                                                    result.Key.UpdateTestDesc("Type_c_Power_Source field is not updated");
                                                }
                                            }
                                            else
                                            {
                                                result.Key.UpdateTestResult(TestResult.ABORT);
                                                result.Key.UpdateTestDesc("Could not get details for configuration " + curr.ConfigurationIndex.ToString() + " of " + curr.DeviceName);
                                            }

                                            {
                                                // Endpoint attributes are checked for every
                                                // interface of the device, even when the
                                                // configuration lookup failed, and each interface
                                                // with endpoints writes its own verdict.
                                                double dMaxPcakcetInputBufferSizeUSB2 = 64;

                                                for (int j = 0; j < deviceSel.Interfaces.Count; j++)
                                                {
                                                    if (deviceSel.Interfaces[j].Endpoints.Count > 0)
                                                    {
                                                        // Finds the first endpoint whose Attributes text
                                                        // parses as a number of at least 64; attributes that
                                                        // are not numeric are skipped.
                                                        Endpointinfo endpointInfo = deviceSel.Interfaces[j].Endpoints.Find(x => { double dAttr; return double.TryParse(x.Attributes, out dAttr) && dAttr >= dMaxPcakcetInputBufferSizeUSB2; });

                                                        string attributes = "";
                                                        for (int k = 0; k < deviceSel.Interfaces[j].Endpoints.Count; k++)
                                                            attributes += deviceSel.Interfaces[j].Endpoints[k].Attributes + " ,";
                                                        // A default source passes when such an endpoint
                                                        // exists, and a 1.5 A source passes when none
                                                        // exists. A 3 A source writes no verdict here. Any
                                                        // other outcome fails, listing every endpoint's
                                                        // attributes.
                                                        if ((selSrcPower == Type_C_Power_SRC.Default && endpointInfo != null) ||
                                                             (selSrcPower == Type_C_Power_SRC.One_Point_Five_amps && endpointInfo == null))
                                                        {
                                                            result.Key.UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else if (selSrcPower != Type_C_Power_SRC.Three_amps)
                                                        {
                                                            result.Key.UpdateTestResult(TestResult.FAIL);
                                                            result.Key.UpdateTestDesc(string.Format("Type_C_Power_Source {0} ; device - {1} ; interface - {2} ; bmattributes {3}",
                                                                selSrcPower?.DeclaredName(), deviceSel.DeviceName, deviceSel.Interfaces[j].Handle, attributes));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When no device matches the name, the configuration's
                                            // result aborts and the endpoint checks are skipped.
                                            result.Key.UpdateTestResult(TestResult.ABORT);
                                            result.Key.UpdateTestDesc("Could not get details of " + curr.DeviceName);
                                        }


                                    }
                                }
                                else
                                {
                                    result.Key.UpdateTestResult(TestResult.ABORT);
                                    result.Key.UpdateTestDesc(curr.ErrorDescription, -1);
                                }
                                // Every configuration result is attached to the round's result,
                                // whatever its outcome.
                                tstRes.AddTest(result.Key);
                            }
                        }
                        else
                        {
                            // Enumeration passed, but no USB information object is available to
                            // walk, so the round aborts.
                            tstRes.UpdateTestResult(TestResult.ABORT);
                            tstRes.UpdateTestDesc("----");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Judges a BC 1.2 D+ voltage assertion for one step. It looks for the BC_1_2_STATE and
        /// BC_1_2_SUPPORT application messages for istepIndex and, when both exist, measures D+
        /// shortly after the support message. Both the average and the minimum must lie within 0.5
        /// V to 0.7 V to pass.
        /// </summary>
        void ValidateBC_1_2_Assertion(int istepIndex, PDTestResult tstRes)
        {
            try
            {
                PDMessage DetAssertionAckPrSrcCap_Msg = ObjFuncHelper.Get_Assertion_Message(0, MsgType.APPLICATION_SPECIFIC, MsgTypeSec.BC_1_2_STATE, MsgTypeSec.NA, MsgTypeSec.NA, -1, istepIndex);
                PDMessage DetAssertionDetAssertionAckPPS_Msg = ObjFuncHelper.Get_Assertion_Message(0, MsgType.APPLICATION_SPECIFIC, MsgTypeSec.BC_1_2_SUPPORT, MsgTypeSec.NA, MsgTypeSec.NA, -1, istepIndex);

                double dDPSAssertionTime = 0;
                if (DetAssertionAckPrSrcCap_Msg != null)
                {
                    dDPSAssertionTime = DetAssertionAckPrSrcCap_Msg.dStartTime;
                    if (DetAssertionDetAssertionAckPPS_Msg != null)
                    {
                        dDPSAssertionTime = DetAssertionDetAssertionAckPPS_Msg.dStartTime;
                        double dMinValue = 0;
                        double dMaxValue = 0;
                        // D+ is sampled for 25 ms starting 10 ms after the support message.
                        // Example: a support message at 3.200 s gives a window from 3.210 s to
                        // 3.235 s.
                        double dAvgValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.DP_2V, dDPSAssertionTime + 0.01, 0.025, out dMinValue, out dMaxValue, true);
                        string strVoltageDesc = "D+ voltage: Expected [0.5V - 0.7V]. Obtained value: Min: " + dMinValue.ToString("#0.###") + "V and Avg: " + dAvgValue.ToString("#0.###") + "V";
                        tstRes.UpdateTestDesc(strVoltageDesc, -1);
                        // The "Detected at" time reported is that of the state message, not the
                        // support message used for the measurement.
                        tstRes.UpdateTestDesc("Detected at : " + DetAssertionAckPrSrcCap_Msg.dStartTime.ToString("#0.###") + "S", -1);
                        if (dAvgValue >= 0.5 && dAvgValue <= 0.7 && dMinValue >= 0.5 && dMinValue <= 0.7)
                        {
                            tstRes.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            tstRes.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // Without a support message the step fails. One second of D+ from the
                        // state message is averaged only to put a value in the description; the
                        // verdict does not depend on it.
                        tstRes.UpdateTestResult(TestResult.FAIL);
                        tstRes.UpdateTestDesc("VDP_SRC is not detected within 1sec on D+\nDetection starts at: " + DetAssertionAckPrSrcCap_Msg.dStartTime.ToString("#0.###") + "S for 1 second", -1);
                        double dMinValue = 0;
                        double dMaxValue = 0;
                        double dAvgValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.DP_2V, dDPSAssertionTime, 1, out dMinValue, out dMaxValue, true);
                        tstRes.UpdateTestDesc("D+ voltage: Expected [0.5V - 0.7V]. Obtained voltage : " + dAvgValue.ToString("#0.###") + "V", -1);
                        tstRes.UpdateTestDesc("Please verify the capture once to confirm the failure", -1);
                    }
                }
                else
                {
                    // Without a state message nothing is measured and the step aborts.
                    tstRes.UpdateTestResult(TestResult.ABORT);
                    tstRes.UpdateTestDesc("VDP_SRC detection is not initiated", -1);
                }

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }



        #endregion
    }
}
