/*
 * Runs a USB Type-C functional test on a PD tester: the constructor reads host and device
 * detection for the port under test, and Configure prompts for the cable setup, sends the TstInit
 * request, starts streaming captured channels and starts execution on the tester. Validate must
 * run after Configure, because it checks the captured traffic. It builds an ordered list of
 * expected protocol and voltage steps that depends on whether the DUT state machine is UFP, DFP or
 * DRP, and hands the list to VerifyTestCase. It then reads matched messages back through stored
 * list indexes to check VBus between Step-7 and Step-9, the DRP transition to disabled, and DUT
 * connection. The two private helpers search for assertion messages between two captured messages
 * and record pass or fail on the result object they are given.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Derives from FunctionalTests; members used here but not declared in this class, such as
    /// ChannelList, IsPut_C, bEnPortB, ObjCommonConfi, ObjFuncHelper, ObjTestResults, iTestId and
    /// arrTstInitReq, are inherited.
    /// </summary>
    class TD_4_1_1_Initial_Voltage_Test : FunctionalTests
    {
        PDTestResult ResStep1 = null;
        /// <summary>
        /// Nullable detection statuses for the host and device ports; the constructor replaces null
        /// with InProgress, which is neither Passed nor Failed.
        /// </summary>
        Status? selIsPUTHost;
        Status? selIsPUTDevice;

        /// <summary>
        /// Ordered list of validation steps built in Validate; the step indexes stored there
        /// (iStp4, iStp7, iStp9 and others) are positions in this list, so the order of Add calls
        /// decides what each index points at.
        /// </summary>
        List<ValidationParameters> lstValParam = null;

        public TD_4_1_1_Initial_Voltage_Test(TestCaseDetails objTestCaseDetails,
                                            PD_TesterCommCfg objCommonConfi,
                                            FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Port A TxRx on channel 8 is captured in every mode; Configure may append a Port B
            // channel before the list is handed to the streamer.
            ChannelList.Add(LSADC_Channel.Ch8_PortA_TxRx);

            // Both statuses come from the same VIF component model; PUT2 supplies the host flag
            // and PUT1 supplies the device flag.
            selIsPUTHost = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PUT2_Port_Host_Detected);
            selIsPUTDevice = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PUT1_Port_Device_Detected);

            // Defaulting to InProgress means an unknown detection neither shows the fixture prompt
            // in Configure nor meets the both-Failed condition for NotApplicable in Validate.
            if (selIsPUTHost == null)
                selIsPUTHost = Status.InProgress;
            if (selIsPUTDevice == null)
                selIsPUTDevice = Status.InProgress;

            ResStep1 = new PDTestResult("SBU pins validation", "");
            lstValParam = new List<ValidationParameters>();
            // Update the SubSampling Ratio
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        /// <summary>
        /// All the initial configurations, settings and actions to 
        /// start the test execution has be done here
        /// </summary>
        /// <returns>
        /// TRUE: Unit configuration done properly and start the test
        /// FALSE: Some problem in configuration, do not start the test
        /// </returns>
        public override bool Configure()
        {
            bool retval = true;
            try
            {
                // Picks the prompt image and text: the C2 image by default, the Gen2 image when
                // the application type is C2_GEN_2, and a captive image and shorter message when
                // IsPut_C is Passed, which overrides both earlier choices.
                string strFigureFile = "Functional_non_data_C2.PNG";
                if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.C2_GEN_2)
                {
                    strFigureFile = "Functional_non_data_C2Gen2.png";
                }
                string strMsg = "Please remove BRIVATRA-HS-EXT Fixture and connect DUT directly to C2 Controller using BRIVATRA-SPL cable and continue testing";
                if (this.IsPut_C == Status.Passed)
                {
                    strFigureFile = "Functional_non_data_captive.PNG";
                    strMsg = "Please remove BRIVATRA-HS-EXT Fixture and connect DUT directly to C2 Controller for testing";

                }

                // The prompt is shown only when HS validation is enabled and at least one of the
                // host and device detections is Passed.
                if (ModuleHelper.P_Func_EnableHSValidation)
                {
                    if (selIsPUTHost == Status.Passed || selIsPUTDevice == Status.Passed)
                    {
                        AppFrameWork.FWAppObj.FWHost.ShowMessage(strMsg, strFigureFile,
                                                                 "USB Type-C functional\nTD_4_1_1_Initial_Voltage_Test");
                    }
                }
                // Test id is the test case enum value minus 254; for example, an enum value of 260
                // gives an id of 6.
                iTestId = (Int32)ObjTestCaseDetails.TestCaseEnum - 254;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development,
                                                                  "#Functional debug - Streamer start : " + DateTime.Now.ToString(),
                                                                  DebLogIdentifier.Functional);

                // Construct and sends TSTInit API
                ConstructTstInitAPIBuffer();



                // Port B's captive channel must be added before StartStreamer below, because the
                // channel list is passed to the streamer when it starts.
                if (this.bEnPortB)
                {
                    ChannelList.Add(LSADC_Channel.VBus_Persona_PU_B_Captive);
                }

                // Switch the LSADC_Ch8 Path to Port-A instead Port-B
                ObjCommonConfi.objTester.Switch_LSADC_Ch8_Path_Between_PortA_TxRx_And_DpCurrent(false);
                // The flag is set after channel 8 has been routed to Port A and before the
                // streamer starts, so both changes are in place when capture begins.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.bIsChIndex_8_For_Functional = true;
                // Intiates the streamer
                StartStreamer(ChannelList, false, false, bEnPortB);
                // Waits 1000 before the status update and the start of test execution, giving the
                // streamer time after it is started.
                ObjCommonConfi.WaitFor(1000);

                // Update status to Managed form Protocol Detector
                AppFrameWork.FWAppObj.FWHost.UpdateStatusDelegate.Invoke(new StatusObject(DateTime.Now.ToLongTimeString() + ": Start of test execution"));

                int iMHostBased_1SampleBoardVer = PD_Helper.BoardCaliData.Systemdata.BaseBoard_Revision;

                // Enable HS lines in case of HS validation in Functional
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                // Enables the HS path before execution starts; the catch block does the same, so
                // HS lines are enabled on both the success and exception paths.
                ObjCommonConfi.objTester.Enabling_HS_Lines(USB_SafeState_Path.Enable_HS_Path);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development,
                                                               "#Functional debug - Test case execution starts at : " + DateTime.Now.ToString(),
                                                               DebLogIdentifier.Functional);

                // API: To start the functional test execution
                ObjCommonConfi.WaitFor(500);
                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                // Sends arrTstInitReq, which ConstructTstInitAPIBuffer filled earlier in this
                // method, so that call must stay ahead of this one.
                ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");
                // The protocol capture index is taken only after execution has been started.
                ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
            }
            catch (Exception ex)
            {
                // Any exception returns false so the test does not start; it is logged, and the HS
                // lines are still enabled afterwards.
                retval = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.Enabling_HS_Lines(USB_SafeState_Path.Enable_HS_Path);
            }
            return (retval);
        }

        /// <summary>
        /// This function will validate the received protocol packets
        /// and update the test result with accordingly
        /// </summary>
        /// <returns>
        /// Test result with test status
        /// Updated test result recursively.
        /// </returns>
        /// 
        public override PDTestResult Validate()
        {
            try
            {
                #region Step - 4 & 7

                // -1 marks a step that was not added: iStp4 is set only for UFP or DRP, iStp4_DRP
                // only when IsPut_C is Failed, and connection_stp only for DFP.
                int iStp4 = -1;
                int iStp4_DRP = -1;
                int connection_stp = -1;

                // Returns NotApplicable early for a captive UFP that does not support PD when both
                // host and device detection are Failed; InProgress defaults never meet this
                // condition.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP && IsPut_C == Status.Passed && !ObjFuncHelper.bIsUUT_SupportsPD &&
                    (selIsPUTDevice == Status.Failed) && (selIsPUTHost == Status.Failed))
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("");
                    return (ObjTestCaseDetails.TestResultObject);
                }

                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP ||
                    ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    ProtocolParameters ProtParamListStp4 = null;
                    // DRP first adds an extra "DUT connection status" entry with the same protocol
                    // parameters and no voltage checks; UFP builds the same parameters without
                    // that entry.
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                    {
                        ProtParamListStp4 = new ProtocolParameters(
                                        MsgType.Source_Capabilities,
                                        MsgTypeSec.OriginatedFromDFP,
                                        MsgTypeSec.OriginatedFromSink,
                                        -1, -1, false, MsgTypeSec.DONT_CARE);
                        lstValParam.Add(new ValidationParameters(ProtParamListStp4,
                                        new List<VoltageParameters>(), true, "DUT connection status", 1));
                    }
                    else
                    {
                        ProtParamListStp4 = new ProtocolParameters(
                                        MsgType.Source_Capabilities,
                                        MsgTypeSec.OriginatedFromDFP,
                                        MsgTypeSec.OriginatedFromSink,
                                        -1, -1, false, MsgTypeSec.DONT_CARE);
                    }

                    PDSecTest vbusvalidata1 = new PDSecTest("Step-4C: PUT's Vbus validation", "", TestResult.NotExecuted);
                    List<VoltageParameters> lstVbus = new List<VoltageParameters>();
                    // Step-4A checks the VBus channel's average against the vSafe0V minimum and
                    // maximum limits.
                    VoltageParameters vValStp4_VBus = new VoltageParameters(LSADC_Channel.VBus_Persona, vbusvalidata1, 0, 0.75, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG, false);
                    lstVbus.Add(vValStp4_VBus);
                    lstValParam.Add(new ValidationParameters(ProtParamListStp4,
                                    lstVbus, true, "Step-4A", 1));


                    // Taken after the Step-4A add, so iStp4 points at Step-4A in both the UFP and
                    // DRP branches even though DRP adds one more entry before it.
                    iStp4 = lstValParam.Count - 1;

                    // The Step-4D checks are added only when IsPut_C is Failed, so a captive PUT
                    // has no Step-4D entries.
                    if (IsPut_C == Status.Failed)
                    {
                        if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP)
                        {
                            // UFP only: expects a Source_Capabilities message from the sink to the
                            // DFP, with timing bounds of 748 and 752.
                            lstValParam.Add(new ValidationParameters(new ProtocolParameters(MsgType.Source_Capabilities,
                                                                                                MsgTypeSec.OriginatedFromSink,
                                                                                                MsgTypeSec.OriginatedFromDFP,
                                                                                                748, 752, false),
                                                                            new List<VoltageParameters>(), true, "Step-4D", 2));
                        }

                        // Step-4D(ii) expects a Disabled message with both secondary fields set to
                        // DONT_CARE, and attaches VBus and Vconn average checks to it.
                        ProtocolParameters ProtParamListStp4D = new ProtocolParameters(MsgType.Disabled,
                                                                                       MsgTypeSec.DONT_CARE,
                                                                                       MsgTypeSec.DONT_CARE,
                                                                                       -1, -1, false, MsgTypeSec.DONT_CARE);
                        List<VoltageParameters> lstVbusVconn = new List<VoltageParameters>();
                        PDSecTest tstresStp4D_Vbus = new PDSecTest("Step-4D(iv) PUT's Vbus validation", "", TestResult.NotExecuted);
                        VoltageParameters vValStp4D_VBus = new VoltageParameters(LSADC_Channel.VBus_Persona, tstresStp4D_Vbus, 0, 0.75, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG, false);
                        lstVbusVconn.Add(vValStp4D_VBus);
                        LSADC_Channel vconnChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false, false);
                        PDSecTest tstresStp4D_Vconn = new PDSecTest("Step-4D(v) PUT's Vconn validation", "", TestResult.NotExecuted);
                        // Vconn is read on whichever channel GetVconn_or_ActiveCC_Line returns,
                        // and its average is checked between 0 and VConn_Min_V.
                        VoltageParameters vValStp4D_Vconn = new VoltageParameters(vconnChannel, tstresStp4D_Vconn, 0, 0.75, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG, false);
                        lstVbusVconn.Add(vValStp4D_Vconn);
                        lstValParam.Add(new ValidationParameters(ProtParamListStp4D,
                                                                 lstVbusVconn, true, "Step-4D(ii)", 5));
                        // Used later by the DRP transition-to-disabled check as the end message;
                        // it stays -1 for a captive PUT.
                        iStp4_DRP = lstValParam.Count - 1;
                    }
                }

                // DFP adds four Source_Capabilities steps, Step-5A to Step-5D; Step-5A uses bounds
                // of 748 and 752 and the others 48 and 52, except Step-5C, whose upper bound
                // becomes 52 + 2 = 54.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP)
                {
                    ProtocolParameters ProtParamListDFP = new ProtocolParameters
                                                (MsgType.Source_Capabilities,
                                                 MsgTypeSec.OriginatedFromDFP, MsgTypeSec.OriginatedFromUFP, 748, 752);
                    lstValParam.Add(new ValidationParameters(ProtParamListDFP,
                                                        new List<VoltageParameters>(), true, "Step-5A", -1));
                    // Index of Step-5A, used as the reference message for the DFP connection
                    // check.
                    connection_stp = lstValParam.Count - 1;

                    double dprofileRpTiming = 48;
                    double doprofileRpVTiming = 52;
                    ProtocolParameters ProtParamListConfigSend = new ProtocolParameters(MsgType.Source_Capabilities,
                                                                                       MsgTypeSec.OriginatedFromUFP, MsgTypeSec.GetSourceCap, dprofileRpTiming, doprofileRpVTiming);
                    lstValParam.Add(new ValidationParameters(ProtParamListConfigSend,
                                                               new List<VoltageParameters>(), true, "Step-5B", -1));
                    dprofileRpTiming = 48;
                    doprofileRpVTiming = 52;
                    ProtocolParameters ProtParamListRequstbuild = new ProtocolParameters(MsgType.Source_Capabilities, MsgTypeSec.GetSourceCap, MsgTypeSec.OriginatedFromUFP, dprofileRpTiming, doprofileRpVTiming + 2);
                    lstValParam.Add(new ValidationParameters(ProtParamListRequstbuild,
                                                              new List<VoltageParameters>(), true, "Step-5C", -1));

                    dprofileRpTiming = 48;
                    doprofileRpVTiming = 52;

                    ProtocolParameters ProtParamListNoSendH2tof = new ProtocolParameters(MsgType.Source_Capabilities, MsgTypeSec.OriginatedFromUFP, MsgTypeSec.OriginatedFromDFP, dprofileRpTiming, doprofileRpVTiming);

                    lstValParam.Add(new ValidationParameters(ProtParamListNoSendH2tof,
                                                                new List<VoltageParameters>(), true, "Step-5D", -1));
                }

                // Step-7 timing bounds are 740 and 760 for a non-captive PUT; a captive PUT passes
                // -1 for both bounds instead.
                int iLowerMsgTiming = 740;
                int iGreaterMsgTiming = 760;
                if (IsPut_C == Status.Passed)
                {
                    iLowerMsgTiming = -1;
                    iGreaterMsgTiming = -1;
                }
                // Step-7 and Step-9 are added for every state machine, and Step-8 and the DRP
                // checks below read them through iStp7 and iStp9.
                ProtocolParameters ProtParamListCR = new ProtocolParameters(MsgType.Sink_Capabilities,
                                                                               MsgTypeSec.DONT_CARE,
                                                                               MsgTypeSec.DONT_CARE, iLowerMsgTiming, iGreaterMsgTiming, true, MsgTypeSec.Request);
                lstValParam.Add(new ValidationParameters(ProtParamListCR,
                                                            new List<VoltageParameters>(), true, "Step-7", 7));
                int iStp7 = lstValParam.Count - 1;

                ProtocolParameters protParamListPS_RDY = new ProtocolParameters(MsgType.Sink_Capabilities,
                                                                                      MsgTypeSec.DONT_CARE,
                                                                                      MsgTypeSec.DONT_CARE,
                                                                                      -1, -1, true, MsgTypeSec.PS_RDY);
                lstValParam.Add(new ValidationParameters(protParamListPS_RDY,
                                                            new List<VoltageParameters>(), true, "Step-9", 8));
                int iStp9 = lstValParam.Count - 1;

                // Every entry added so far is verified in one call; the validatedMsg reads below
                // happen only after this call.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam);

                // Created for every state machine, but evaluated and attached only for UFP or DRP.
                PDSecTest tstresStp8 = new PDSecTest("Step-8: DRP shall not source Vbus", "", TestResult.NotExecuted);
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP ||
                            ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    PDMessage msgtStpCR = lstValParam[iStp7].validatedMsg;
                    PDMessage msgtStpPs_RDY = lstValParam[iStp9].validatedMsg;
                    if ((msgtStpCR != null) && (msgtStpPs_RDY != null))
                    {
                        // The VBus window runs from the Step-7 start to the Step-9 stop; if it is
                        // longer than tCCDebounce_Max / 1000, the start moves forward by that
                        // amount and the length shrinks by it. For example, with a difference of
                        // 0.5 and a debounce term of 0.2, checking starts 0.2 later and lasts 0.3.
                        double d32TimeDiff = msgtStpPs_RDY.dStopTime - msgtStpCR.dStartTime;
                        double d32SbusChkStartTime = msgtStpCR.dStartTime;
                        if (d32TimeDiff > PDSpecLimits.tCCDebounce_Max / 1000)
                        {
                            d32SbusChkStartTime += PDSpecLimits.tCCDebounce_Max / 1000;
                            d32TimeDiff -= PDSpecLimits.tCCDebounce_Max / 1000;

                        }
                        VoltageParameters vRange = new VoltageParameters(LSADC_Channel.VBus_Persona, tstresStp8, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, Functional_Volt_Validation.AVG, 0);
                        ObjFuncHelper.ValidateAverageValue(vRange, d32SbusChkStartTime, d32TimeDiff);

                    }
                    else
                    {
                        // If either Step-7 or Step-9 has no validated message, Step-8 fails with
                        // the incomplete-capture description.
                        tstresStp8.UpdateTestResult(TestResult.Failed);
                        tstresStp8.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }

                    // Step-8 is reported as a secondary test under the Step-7 result, not as a
                    // list entry of its own.
                    lstValParam[iStp7].objTestResult.AddSecTest(tstresStp8, true);

                }

                PDTestResult tstResStp5A = new PDTestResult("CVS transition to disabled", "");
                // DRP only: checks for a transition to disabled between a start and an end
                // message.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    PDMessage msgSt = null;
                    PDMessage msgSp = null;
                    // The start message is Step-4A. The end message is Step-4D(ii) when it exists;
                    // otherwise, for a captive PUT, it is Step-7 and the step is named Step-4E.
                    if (iStp4 != -1)
                        msgSt = lstValParam[iStp4].validatedMsg;
                    string strStepName = "Step-4D(1)";
                    if (iStp4_DRP != -1)
                        msgSp = lstValParam[iStp4_DRP].validatedMsg;
                    else if (this.IsPut_C == Status.Passed)
                    {
                        msgSp = lstValParam[iStp7].validatedMsg;
                        strStepName = "Step-4E";
                    }
                    if (msgSt != null && msgSp != null)
                    {
                        PDMessage msgAssertion = null;
                        // First searches between the two messages' global indexes for a
                        // PowerRoleSwap from the DFP. GetTransitionToDisabledPacket records a pass
                        // if this finds a message, and tries its own searches if not.
                        msgAssertion = ObjFuncHelper.Get_Assertion_Message(msgSt.ActualGlobalIndex,
                                                                   MsgType.Source_Capabilities,
                                                                   MsgTypeSec.DONT_CARE,
                                                                   MsgTypeSec.PowerRoleSwap,
                                                                   MsgTypeSec.OriginatedFromDFP,
                                                                   msgSp.ActualGlobalIndex,
                                                                   -1);

                        msgAssertion = this.GetTransitionToDisabledPacket(tstResStp5A, msgSt, msgSp, msgAssertion);
                        // Captive PUT only: the time between the found assertion and the Step-7
                        // message is checked against 740 and 760 and recorded on Step-7's result.
                        if (this.IsPut_C == Status.Passed)
                        {
                            if (msgAssertion != null)
                            {
                                // 4.1.1 Step - 7
                                ObjFuncHelper.ValidateTimeDiff(lstValParam[iStp7].objTestResult, msgAssertion, msgSp, 740, 760);
                            }
                        }
                    }
                    else
                    {
                        tstResStp5A.UpdateTestResult(TestResult.Failed);
                        tstResStp5A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }

                    // Added after VerifyTestCase has already run, as a result-only entry with
                    // order 3, so it joins the list that UpdateTestResult reports below without
                    // being verified again.
                    lstValParam.Add(new ValidationParameters(tstResStp5A, strStepName, 3));
                }

                PDTestResult tstResStp_Connection = new PDTestResult("PUT connection status", "");
                PDTestResult tstResStp_Connection_DRP = new PDTestResult("PUT connection status - DRP", "");
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP)
                {
                    // UFP looks for a Control message with Reject, PR_Swap or Wait, with Step-4A
                    // as the reference message.
                    Validate_DUT_Connection(tstResStp_Connection, iStp4, lstValParam, MsgType.Control,
                                            new List<MsgTypeSec>() { MsgTypeSec.Reject, MsgTypeSec.PR_Swap, MsgTypeSec.Wait });
                }
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP)
                {
                    // DFP looks for Attached_SRC with Step-5A as the reference message.
                    Validate_DUT_Connection(tstResStp_Connection, connection_stp, lstValParam, MsgType.Attached_SRC,
                                            new List<MsgTypeSec>() { MsgTypeSec.DONT_CARE });
                }
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    // DRP needs two results relative to Step-4A: one for Attached_SRC and one for
                    // Attached_SNK.
                    Validate_DUT_Connection(tstResStp_Connection, iStp4, lstValParam, MsgType.Attached_SRC,
                                            new List<MsgTypeSec>() { MsgTypeSec.DONT_CARE });
                    Validate_DUT_Connection(tstResStp_Connection_DRP, iStp4, lstValParam, MsgType.Attached_SNK,
                                            new List<MsgTypeSec>() { MsgTypeSec.DONT_CARE });
                    // Fallback for a failed SRC check when Port A has captured messages: the
                    // result is reset to None and the Rp/Rd disabled state is checked from the
                    // first Sink_Capabilities PS_RDY message. If the helper leaves the result at
                    // None, it is set back to Failed.
                    if (tstResStp_Connection.TestResult == TestResult.Failed)
                    {
                        if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                        {
                            tstResStp_Connection.TestResult = TestResult.None;
                            PDMessage msgAssertion = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (x.msgType == MsgType.Sink_Capabilities) && (x.msgTypeSec == MsgTypeSec.PS_RDY));
                            ObjFuncHelper.ValidateRp_Rd_DisabledState(msgAssertion, 3, false, tstResStp_Connection);
                            if (tstResStp_Connection.TestResult == TestResult.None)
                                tstResStp_Connection.TestResult = TestResult.Failed;
                        }
                    }
                    // Same fallback for the SNK result, with true passed to the helper instead of
                    // false.
                    if (tstResStp_Connection_DRP.TestResult == TestResult.Failed)
                    {
                        if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                        {
                            tstResStp_Connection_DRP.TestResult = TestResult.None;
                            PDMessage msgAssertion = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (x.msgType == MsgType.Sink_Capabilities) && (x.msgTypeSec == MsgTypeSec.PS_RDY));
                            ObjFuncHelper.ValidateRp_Rd_DisabledState(msgAssertion, 3, true, tstResStp_Connection_DRP);
                            if (tstResStp_Connection_DRP.TestResult == TestResult.None)
                                tstResStp_Connection_DRP.TestResult = TestResult.Failed;
                        }
                    }
                }
                else
                {
                    // Reached when the state machine is none of UFP, DFP or DRP. Because
                    // tstResStp_Connection then stays unset, the final else below also adds it.
                    ObjTestResults.UpdateTestResult(TestResult.Failed);
                    ObjTestResults.UpdateTestDesc("Type_C_State machine is not updated properly");
                }

                // All list entries are reported through UpdateTestResult only when the connection
                // check passes, and for DRP only when the SNK check also passes; otherwise just
                // the failing connection result is added and the step results are not reported.
                if (tstResStp_Connection.TestResult == TestResult.Passed)
                {
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                    {
                        if (tstResStp_Connection_DRP.TestResult == TestResult.Passed)
                        {
                            ObjFuncHelper.UpdateTestResult(ObjTestResults, lstValParam, true);
                        }
                        else
                        {
                            ObjTestResults.AddTest(tstResStp_Connection_DRP);
                        }
                    }
                    else
                    {
                        ObjFuncHelper.UpdateTestResult(ObjTestResults, lstValParam, true);
                    }
                }
                else
                    ObjTestResults.AddTest(tstResStp_Connection);
                #endregion
            }
            catch (Exception ex)
            {
                // An exception is only logged, and the result object is returned in whatever state
                // it had reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return (ObjTestCaseDetails.TestResultObject);
        }


        /// <summary>
        /// Decides pass or fail for the transition to disabled between msgSt and msgSp, which the
        /// caller has already checked are non-null, and returns the message it found. If
        /// msgAssertion is null on entry, it searches for a GetSinkCap message and then for a
        /// message originated from the sink; the result is Failed only when all three searches find
        /// nothing. On an exception it logs and returns whatever msgAssertion held at that point.
        /// </summary>
        private PDMessage GetTransitionToDisabledPacket(PDTestResult tstresStp_4D1, SelvaDex.PDMessage msgSt, SelvaDex.PDMessage msgSp, PDMessage msgAssertion)
        {
            try
            {
                if (msgAssertion != null)
                {
                    tstresStp_4D1.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    // Obtain PUT's connection capability
                    msgAssertion = ObjFuncHelper.Get_Assertion_Message(msgSt.ActualGlobalIndex,
                                                  MsgType.Source_Capabilities,
                                                  MsgTypeSec.DONT_CARE,
                                                  MsgTypeSec.GetSinkCap,
                                                  MsgTypeSec.OriginatedFromDFP,
                                                  msgSp.ActualGlobalIndex,
                                                  -1);

                    // A GetSinkCap match passes at once and skips the sink-originated search.
                    if (msgAssertion != null)
                    {
                        tstresStp_4D1.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        msgAssertion = ObjFuncHelper.Get_Assertion_Message(msgSt.ActualGlobalIndex,
                                                      MsgType.Source_Capabilities,
                                                      MsgTypeSec.DONT_CARE,
                                                      MsgTypeSec.OriginatedFromSink,
                                                      MsgTypeSec.OriginatedFromDFP,
                                                      msgSp.ActualGlobalIndex,
                                                      -1);
                    }

                    // Covers both the sink-originated search and the case where the GetSinkCap
                    // match was found, in which case Passed is recorded again.
                    if (msgAssertion == null)
                    {
                        tstresStp_4D1.UpdateTestResult(TestResult.Failed);
                        tstresStp_4D1.UpdateTestDesc("CVS transition to disable fails");
                    }
                    else
                        tstresStp_4D1.UpdateTestResult(TestResult.Passed);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development, "4.1.1 -> GetTransitionToDisabledPacket " + ex.ToString(), DebLogIdentifier.Functional);
            }


            return msgAssertion;

        }

        /// <summary>
        /// Records on tstObj whether a message of reqMsgType with one of reqMsgTypeSec exists,
        /// searching from global index 0 up to the reference message at iLstSpIndex. The index must
        /// point into lstValParam; the callers pass Step-4A or Step-5A, which are always added in
        /// the matching state machine branches.
        /// </summary>
        private void Validate_DUT_Connection(PDTestResult tstObj, int iLstSpIndex, List<ValidationParameters> lstValParam, MsgType reqMsgType, List<MsgTypeSec> reqMsgTypeSec)
        {
            PDMessage msgSp = null;
            PDMessage msgAssertion = null;

            msgSp = lstValParam[iLstSpIndex].validatedMsg;
            // With no reference message, the result fails with the incomplete-capture description
            // instead of searching.
            if (msgSp != null)
            {
                int iUFP_Globalindex_For_ShockProof = msgSp.ActualGlobalIndex;
                msgAssertion = ObjFuncHelper.Get_Assertion_Message(0,
                  reqMsgType,
                  reqMsgTypeSec,
                  MsgTypeSec.DONT_CARE,
                  MsgTypeSec.DONT_CARE,
                  iUFP_Globalindex_For_ShockProof);
                // No matching message means the DUT was not seen connecting, so the description
                // asks the user to connect it and re-run.
                if (msgAssertion == null)
                {
                    tstObj.UpdateTestResult(TestResult.Failed);
                    tstObj.UpdateTestDesc("Please connect DUT and re-run the test case");
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Passed);
                }
            }
            else
            {
                tstObj.UpdateTestResult(TestResult.Failed);
                tstObj.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
            }

        }

    }
}
