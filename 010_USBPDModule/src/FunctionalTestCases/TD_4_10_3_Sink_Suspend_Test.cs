/*
 * Runs a sink suspend functional test in two phases that share the lstSuspendTime list. Configure
 * first checks the VIF port-type and device-speed fields. It then starts the LSADC streamer,
 * launches the tester's functional test and walks four test-state transitions. For each transition
 * it records a suspend timestamp, or −1, while an operator confirms the link suspend through the
 * CV tool form. Validate then checks the expected protocol message sequence and compares the
 * averaged sink current after each recorded suspend against a per-step upper limit. The list is
 * filled in transition order, so index 0 to 3 in Validate pairs with transition 0 to 3 in
 * Configure, and Validate adds no current checks unless Configure has recorded at least one entry.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;


namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// State is kept on the instance between calls: Configure fills the suspend list and Validate
    /// reads it, so both must run on the same object.
    /// </summary>
    class TD_4_10_3_Sink_Suspend_Test : FunctionalTests
    {

        /// <summary>
        /// Holds one suspend start timestamp per transition, in order, taken from the first LSADC
        /// entry's dStTime. A value of −1 marks a transition whose timestamp was not captured, and
        /// validate_Voltage_After_Suspend reports that index as Incomplete.
        /// </summary>
        private List<Double> lstSuspendTime = null;

        public int inHubDFP = 0;
        /// <summary>
        /// Enables data-line validation so the first Configure call runs the four-transition loop.
        /// It also creates the empty suspend list, sets the LSADC sub-sampling through
        /// ModuleHelper.SetSamplingRatio, and adds the sink current channel that the averaged
        /// checks in Validate read back.
        /// </summary>
        public TD_4_10_3_Sink_Suspend_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            lstSuspendTime = new List<double>();
            ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100u, false, 100u);
            ChannelList.Add(LSADC_Channel.FWB_SNK_ACTPWR_I);
        }
        public override bool Configure()
        {
            bool bStatus = true;

            try
            {
                // Both VIF lookups return nullable values that TryGetVIFElementStatus_New turns
                // into success flags. The speed lookup passes null instead of the result object,
                // and a missing speed is reported explicitly in the outer else branch below.
                Status? objVIFSelectStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Type_Status);

                bool bIsVIFSet = ModuleHelper.TryGetVIFElementStatus_New(objVIFSelectStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Port_Type_Status);

                USB_SPEED? eDeviceSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Dev_Sp_PUT_As_DFP);

                bool bIsSpeedDFP = ModuleHelper.TryGetVIFElementStatus_New(eDeviceSpeed, null, USB_PD_Module_C2_Enums.Dev_Sp_PUT_As_DFP);

                if (bIsVIFSet && bIsSpeedDFP)
                {
                    // Runs only for a sink-only or DRP state machine, or a PD hub, and only when
                    // the port-type field is Yes. Any other combination goes to UpdateTestStatus
                    // and makes Configure return false.
                    if (((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Type_C_Sink_Only) || (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Type_C_DRP) || (ModuleHelper.DUTType == USBPDDeviceType.PDHub)) && (objVIFSelectStatus == Status.Yes))
                    {
                        //Start FWB capturing only in Functional mode
                        iTestId = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "#Functional debug - Streamer start : " + DateTime.Now.ToString(), DebLogIdentifier.DLID_01);
                        ConstructTstInitAPIBuffer();
                        ObjFuncHelper.ShowCVToolTestSetupDiagram(ObjTestCaseDetails.TestCaseEnum);
                        // The streamer starts with ChannelList, which includes the sink current
                        // channel added in the constructor, one second before the functional test
                        // is launched.
                        StartStreamer(ChannelList, false, false, true);

                        ObjCommonConfi.WaitFor(1000);

                        FWAppObj.FWHost.UpdateStatusDelegate(new AppFrameWork.StatusObject(DateTime.Now.ToLongTimeString() + ": Start of test execution", 0));

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "#Functional debug - Test case execution starts at : " + DateTime.Now.ToString(), DebLogIdentifier.DLID_01);
                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                        // Starts test execution on the tester; the transition loop below then
                        // reads the test-state packets it produces.
                        ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");

                        // Update capture index after API initiation. Otherwise OBJ_P2 connection request error messages would be polluted in this capture
                        ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();

                        // The flag is cleared right after this block, so the interactive loop runs
                        // only on the first Configure call of this instance. A later call launches
                        // the test again but records no further suspend times.
                        if (bEnDataLinesValidation)
                        {
                            // Four transitions give four suspend times, matching indexes 0 to 3
                            // used by the current checks in Validate.
                            int iNumTransitions = 4;
                            int iVoltStartIndex = 0;

                            PDMessage msgTstSetup = null;

                            List<LSADC_DataRead> lstVoltAndTime = null;

                            // One result object is shared by all four iterations and handed to the
                            // CV tool form each time. Its TestResult after the form decides
                            // whether that iteration goes on to measure and record a suspend time.
                            PDTestResult testRes = new PDTestResult("CVS suspends high speed link", "");

                            for (int iTransCount = 0; iTransCount < iNumTransitions; iTransCount++)
                            {
                                // Stays −1 unless the form passes and the third LSADC read returns
                                // at least one entry. It is appended at the end of every
                                // iteration, even for a missing transition, so list positions
                                // always line up with transition numbers.
                                double dSusTime = -1;
                                // Waits for this transition's test-state assertion packet. A null
                                // return means the transition did not arrive and marks the shared
                                // result Incomplete.
                                msgTstSetup = Read_Test_State_AssertionPkt(iTransCount, iVoltStartIndex, false, MsgTypeSec.TD_4_10_3_TestStateMsg, MsgType.TEST_STATE, 120);
                                if (msgTstSetup != null)
                                {
                                    double dIVB_Current = 0;

                                    // The VBUS channel value read here, before suspend, is only
                                    // logged and feeds no check.
                                    lstVoltAndTime = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);

                                    LSADC_DataRead objChReadData = lstVoltAndTime.Find(x => x.m_Channel == LSADC_Channel.VBUS);

                                    if (objChReadData != null)
                                    {
                                        dIVB_Current = objChReadData.dValue;

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, String.Format("Fun: TD_4_10_3 Iteration {0} : Vbus current before HS link suspend {1}A", iTransCount, dIVB_Current.ToString("#0.###")), DebLogIdentifier.DLID_01);
                                    }
                                    else
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, String.Format("Fun: TD_4_10_3 Iteration {0} : Could not capture Vbus current before HS link suspend", iTransCount), DebLogIdentifier.DLID_01);

                                    // Passes the operator form the shared result and the device
                                    // speed. Only a Pass left on the result leads to the
                                    // after-suspend reads.
                                    ObjFuncHelper.Load_CVToolInteractionForm(testRes, (USB_SPEED)eDeviceSpeed);

                                    if (testRes.TestResult == TestResult.Pass)
                                    {
                                        //Wait 1 sec before reading LSADC data
                                        ObjCommonConfi.WaitFor(1000);

                                        // This read comes after a one-second settle and, like the
                                        // earlier one, is only logged.
                                        lstVoltAndTime = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);

                                        objChReadData = lstVoltAndTime.Find(x => x.m_Channel == LSADC_Channel.VBUS);

                                        if (objChReadData != null)
                                        {
                                            dIVB_Current = objChReadData.dValue;

                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, String.Format("Fun: TD_4_10_3 Iteration {0} : Vbus current after HS link suspend {1}A", iTransCount, dIVB_Current.ToString("#0.###")), DebLogIdentifier.DLID_01);
                                        }
                                        else
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, String.Format("Fun: TD_4_10_3 Iteration {0} : Could not capture Vbus current after HS link suspend", iTransCount), DebLogIdentifier.DLID_01);

                                        // A third read supplies the timestamp: dStTime of the
                                        // first entry, whatever its channel, becomes the suspend
                                        // start. A null or empty list leaves −1.
                                        lstVoltAndTime = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);

                                        if (lstVoltAndTime != null)
                                        {
                                            if (lstVoltAndTime.Count > 0)
                                                dSusTime = lstVoltAndTime[0].dStTime;
                                        }

                                        // Wait for 3s before checksing if data line is suspended state
                                        ObjCommonConfi.WaitFor(3000);

                                        // Only a USB 2.0 device gets the operator confirmation
                                        // box, and any other speed keeps the result the form left.
                                        // Yes marks the shared result Pass, No marks it Fail, and
                                        // any other reply marks it Fail with an unknown-state
                                        // description.
                                        if (eDeviceSpeed == USB_SPEED.USB2_SPEED)
                                        {
                                            string messageBoxTextUSB2 = "USB-C Functional\nTD_4.10.3 Sink Suspend Test\nOperator Instruction";
                                            string sMsg = "Click OK and resume the Test Execution in CV tool.\n\nClick YES after test execution in CV tool.\nClick NO in case of any error in CV tool";

                                            WebUIMessageReply messageBoxReply = AppFrameWork.FWAppObj.FWHost.ShowMessage(sMsg, "", messageBoxTextUSB2, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, true, ResponseButton.No, 400);

                                            if (messageBoxReply.ResponseButton == ResponseButton.Yes)
                                            {
                                                testRes.UpdateTestResult(TestResult.Pass);
                                            }
                                            else if (messageBoxReply.ResponseButton == ResponseButton.No)
                                            {
                                                testRes.UpdateTestResult(TestResult.Fail);
                                                testRes.UpdateTestDesc("Data line is not in the suspend state");
                                            }
                                            else
                                            {
                                                testRes.UpdateTestResult(TestResult.Fail);
                                                testRes.UpdateTestDesc("Data line state is not known");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    testRes.UpdateTestResult(TestResult.Incomplete);
                                    testRes.UpdateTestDesc(String.Format("Transition {0} is missing", iTransCount));
                                }

                                lstSuspendTime.Add(dSusTime);

                                // Lets the tester continue after every iteration, including ones
                                // where the transition was missing or the form did not pass.
                                ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);
                            }
                        }

                        // Use this property only at the start of the test
                        bEnDataLinesValidation = false;
                    }
                    else
                    {
                        // The device type or port-type value rules the test out, so Configure
                        // reports failure after recording the reason.
                        bStatus = false;
                        UpdateTestStatus(objVIFSelectStatus);
                    }
                }
                else
                {
                    // Reached when either VIF lookup failed. UpdateTestStatus records NA or
                    // Incomplete first, and if the port-type field is Yes, a missing speed then
                    // adds a Fail on top.
                    UpdateTestStatus(objVIFSelectStatus);
                    if (objVIFSelectStatus == Status.Yes)
                    {
                        if (!bIsSpeedDFP)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_CAN_ACT_AS_DEVICE is set to yes. But VIF field Device speed is missing");
                        }
                    }

                    bStatus = false;
                }

            }
            catch (Exception ex)
            {
                bStatus = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Records why the test cannot run. With no VIF loaded it sets Incomplete with the helper's
        /// VIF error text. Otherwise it writes a description of the state machine, adds a second
        /// description when the port-type field is not Yes, and sets NA. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        private void UpdateTestStatus(Status? objVIFSelectStatus)
        {
            try
            {
                if (!ModuleHelper.IsVIFLoaded)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                }
                else
                {
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Type_C_Sink_Only || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Type_C_DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is set to SNK or DRP");
                    else
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to SNK or DRP");

                    if (objVIFSelectStatus != Status.Yes)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_CAN_ACT_AS_DEVICE is not set to YES");

                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Builds the validation list in two parts. First come nine protocol message-sequence
        /// entries between TD_4_10_3 message types, checked by VerifyTestCase. Then come up to four
        /// sink current checks, one per recorded suspend time. Both parts go to UpdateTestResult
        /// together, and their trailing numbers interleave: 1, 2, 3, 5, 6, 8, 9, 11, 12 for
        /// protocol entries and 4, 7, 10, 13 for current entries.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                List<ValidationParameters> lstValParam = new List<ValidationParameters>();

                // Step - 1 Sink sends high speed packets Operational State
                ProtocolParameters objProtParam_1 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_BeginOpMsg, MsgTypeSec.TD_4_10_3_OpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                // Each protocol entry carries an empty voltage list, so no voltage limits are
                // attached to the protocol steps; the limits come from the current checks added
                // later.
                lstValParam.Add(new ValidationParameters(objProtParam_1, new List<VoltageParameters>(), true, "Step - 1", 1));

                // Step - 2 VBUS Sourcing High Speed Current
                ProtocolParameters objProtParam_2 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_OpMsg, MsgTypeSec.TD_4_10_3_BeginSuspend, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_2, new List<VoltageParameters>(), true, "Step - 2", 2));

                // Step - 2 HS low power state
                ProtocolParameters objProtParam_3 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_BeginSuspend, MsgTypeSec.TD_4_10_3_SuspendMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_3, new List<VoltageParameters>(), true, "Step - 2", 3));

                // Step - 5 VBUS Sourcing High Speed Current
                ProtocolParameters objProtParam_4 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_SuspendMsg, MsgTypeSec.TD_4_10_3_BeginOpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_4, new List<VoltageParameters>(), true, "Step - 5", 5));

                // Step - 6: HS low power state
                ProtocolParameters objProtParam_5 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_BeginOpMsg, MsgTypeSec.TD_4_10_3_OpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_5, new List<VoltageParameters>(), true, "Step - 6", 6));

                // Step - 9 HS low power state
                ProtocolParameters objProtParam_6 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_SuspendMsg, MsgTypeSec.TD_4_10_3_BeginOpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                // From here on the step label and the trailing number differ: Step - 9 carries 8,
                // Step - 10 carries 9, and so on, leaving 7, 10 and 13 for the current checks.
                lstValParam.Add(new ValidationParameters(objProtParam_6, new List<VoltageParameters>(), true, "Step - 9", 8));

                // Step - 10 HS low power state
                ProtocolParameters objProtParam_7 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_BeginOpMsg, MsgTypeSec.TD_4_10_3_OpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_7, new List<VoltageParameters>(), true, "Step - 10", 9));

                // Step - 13 HS low power state
                ProtocolParameters objProtParam_8 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_SuspendMsg, MsgTypeSec.TD_4_10_3_BeginOpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_8, new List<VoltageParameters>(), true, "Step - 13", 11));

                // Step - 14 HS low power state
                ProtocolParameters objProtParam_9 = new ProtocolParameters(MsgType.OPS, MsgTypeSec.TD_4_10_3_BeginOpMsg, MsgTypeSec.TD_4_10_3_OpMsg, -1, -1, false, MsgTypeSec.TD_4_10_3_LST_WakeTimeout);
                lstValParam.Add(new ValidationParameters(objProtParam_9, new List<VoltageParameters>(), true, "Step - 14", 12));

                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam);

                // The VIF fields are read again because Validate keeps no locals from Configure.
                // This time both lookups receive the result object.
                BC_1_2_Support? objVIFBCSelectStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.BC_Control);

                bool bIsBCSet = ModuleHelper.TryGetVIFElementStatus_New(objVIFBCSelectStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.BC_Control);


                USB_SPEED? eDeviceSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Dev_Sp_PUT_As_DFP);

                bool bIsSpeedDFP = ModuleHelper.TryGetVIFElementStatus_New(eDeviceSpeed, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Dev_Sp_PUT_As_DFP);


                bool bIsUSB2 = false;
                bool bIsBC1_2 = false;

                if (eDeviceSpeed == USB_SPEED.USB2_SPEED)
                    bIsUSB2 = true;

                // Any BC_Control value other than BC_1_1, including a missing one, selects the BC
                // 1.2 current limit for the first suspend.
                if (objVIFBCSelectStatus != BC_1_2_Support.BC_1_1)
                    bIsBC1_2 = true;

                // With no recorded suspend times, no current check entries are added at all.
                if (lstSuspendTime.Count > 0)
                {
                    PDTestResult testRes = new PDTestResult("PUT's USB 3.1/2.0 checks");
                    PDSecTest objSecTest = new PDSecTest("Validate PUT's Vbus current", "", TestResult.NotExecuted);

                    PDTestResult testRes2 = new PDTestResult("PUT's USB 3.1/2.0 checks");

                    PDTestResult testRes3 = new PDTestResult("PUT's USB 3.1/2.0 checks");


                    // testRes4 serves index 2 (Step - 11) and testRes3 serves index 3 (Step - 14),
                    // so the numeric suffixes do not follow step order.
                    PDTestResult testRes4 = new PDTestResult("PUT's USB 3.1/2.0 checks");

                    // If either VIF field is missing, the result objects are still added below but
                    // carry no current sub-test.
                    if (bIsBCSet && bIsSpeedDFP)
                    {
                        double dMaxCurrent = 0;
                        // Example: a BC 1.1 device must average at most 0.0025 A after the first
                        // suspend (index 0), and any other setting uses the BC 1.2 spec limit. The
                        // second and third suspends use fixed 1.5 A and 3 A limits, and the fourth
                        // uses the USB 2.0 or USB 3.0 limit depending on speed.
                        if (bIsBC1_2)
                            dMaxCurrent = PDSpecLimits.dBC_1_2_MaxCurrent;
                        else
                            dMaxCurrent = 0.0025;

                        validate_Voltage_After_Suspend(testRes, objSecTest, 0, dMaxCurrent);

                        double dMaxCurrentStep7 = 1.5;
                        PDSecTest objSecTestStep7 = new PDSecTest("Validate PUT's Vbus current", "", TestResult.NotExecuted);
                        validate_Voltage_After_Suspend(testRes2, objSecTestStep7, 1, dMaxCurrentStep7);

                        double dMaxCurrentStep11 = 3;
                        PDSecTest objSecTestStep11 = new PDSecTest("Validate PUT's Vbus current", "", TestResult.NotExecuted);
                        validate_Voltage_After_Suspend(testRes4, objSecTestStep11, 2, dMaxCurrentStep11);

                        // The fourth check runs, and its entry is added below, only when the unit
                        // supports PD, so a non-PD unit ends with three current entries.
                        if (ObjFuncHelper.bIsUUT_SupportsPD)
                        {
                            double dMaxCurrentStep14 = PDSpecLimits.dUSB_2_0_Current_Max_Amp;
                            if (!bIsUSB2)
                                dMaxCurrentStep14 = PDSpecLimits.dUSB_3_0_Current_Max_Amp;

                            PDSecTest objSecTestStep14 = new PDSecTest("Validate PUT's Vbus current", "", TestResult.NotExecuted);
                            validate_Voltage_After_Suspend(testRes3, objSecTestStep14, 3, dMaxCurrentStep14);
                        }
                    }

                    lstValParam.Add(new ValidationParameters(testRes, "Step - 3", 4, ""));
                    lstValParam.Add(new ValidationParameters(testRes2, "Step - 7", 7, ""));
                    lstValParam.Add(new ValidationParameters(testRes4, "Step - 11", 10, ""));
                    if (ObjFuncHelper.bIsUUT_SupportsPD)
                    {
                        lstValParam.Add(new ValidationParameters(testRes3, "Step - 14", 13, ""));
                    }
                }

                // Merges the protocol entries and current entries into the test result; the
                // protocol entries were already evaluated by VerifyTestCase above.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValParam, true);

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        // Validate within 2s from the suspend start time
        public void validate_Voltage_After_Suspend(PDTestResult testRes, PDSecTest secTstObj, int iMsgId, double dMaxCurrent)
        {
            // Averages the sink current channel over a window that starts 0.005 after the recorded
            // suspend time, then attaches the outcome as a sub-test of testRes. Example: a suspend
            // time of 12.340 gives a start of 12.345, with 2 passed as the end argument. An index
            // past the end of the list, or a −1 time, marks testRes Incomplete and adds no
            // sub-test.
            PDTestResult objTestResultVBUS = testRes;

            try
            {
                if (lstSuspendTime.Count > iMsgId)
                {
                    if (lstSuspendTime[iMsgId] != -1)
                    {
                        double dActStartTime = lstSuspendTime[iMsgId] + 0.005;

                        // Measure within 2s after the transition
                        double dActEndTime = 2;

                        // Zero is the lower bound and dMaxCurrent the upper bound for the averaged
                        // sink current reading, with 0.01 passed as the tolerance argument.
                        VoltageParameters objVoltParam_1 = new VoltageParameters(LSADC_Channel.FWB_SNK_ACTPWR_I, secTstObj, 0, dMaxCurrent, Functional_Volt_Validation.AVG, 0.01);
                        ObjFuncHelper.ValidateAverageValue(objVoltParam_1, dActStartTime, dActEndTime);

                        // The sub-test is attached to the step result only on this path, after
                        // ValidateAverageValue has run on it.
                        objTestResultVBUS.AddSecTest(secTstObj, true);
                    }
                    else
                    {
                        // This message ends with a full stop, unlike the missing-index message
                        // below, which tells a −1 time apart from a list that is too short.
                        objTestResultVBUS.UpdateTestResult(TestResult.Incomplete);
                        objTestResultVBUS.UpdateTestDesc("Couldn't capture Vbus current when PUT is in suspend state.");
                    }
                }
                else
                {
                    // Reached when fewer suspend times were recorded than this index needs, for
                    // example when Configure never ran its transition loop.
                    objTestResultVBUS.UpdateTestResult(TestResult.Incomplete);
                    objTestResultVBUS.UpdateTestDesc("Couldn't capture Vbus current when PUT is in suspend state");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
