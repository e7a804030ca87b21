/*
 * Runs a source alternate-mode functional test against the device under test in two phases.
 * Configure checks the VIF fields for PD support and alt-mode controller, starts the LSADC
 * streamer on the capture channels and launches the tester with a prebuilt init buffer. Configure
 * also stores the capture index and checks the high-speed data lines. Validate later reads the
 * host-capability field and, when it is YES, builds an ordered list of expected message pairs and
 * voltage windows for the shared helper to check. It then adds a sub-result from
 * Validate_VDMMessage, which walks the captured CC-line messages through Discover Identity,
 * Discover SVIDs and Enter Mode. Validate passes iTestId, which Configure sets, to the helper that
 * reads the alternate-mode status, so Configure must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    #region PART - I
    /// <summary>
    /// Inherits from FunctionalTests the streamer, channel list and init-buffer helpers, along with
    /// fields such as iTestId, bEnPortB, arrTstInitReq and IsPut_C, which this class uses but does
    /// not declare.
    /// </summary>
    class TD_4_9_5_Source_Alternate_Mode_Test : FunctionalTests
    {
        public TD_4_9_5_Source_Alternate_Mode_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Both data-line flags start enabled so that the first completed Configure call runs
            // ValidateHighSpeedLine; Configure clears them at its end.
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = bEnDataLinesValidation;

            // The ratio stored here is copied into LSADC_FPGA_SUB_SAMPLE in Configure before the
            // streamer starts.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50);
        }

        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                // This early return happens before the two data-line flags are cleared at the end
                // of the method, so they stay enabled for a later call on this instance.
                if (ObjFuncHelper.DUT_PDSupport_Status != Status.STATUS_YES)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TcNotApplicable);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF field USB_PD_Support is set to {0}. This test is not applicable", ObjFuncHelper.DUT_PDSupport_Status?.DeclaredName()), -1);
                    bRetVal = false;
                    return bRetVal;
                }
            
                Status? IsAltCtrlerStat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IS_ALT_MODE_CONTROLLER);

                bool retIsAltCtrl = ModuleHelper.TryGetVIFElementStatus_New(IsAltCtrlerStat, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IS_ALT_MODE_CONTROLLER);

                Status? PDSupStat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_SUPPORT);

                bool retPDSupStat = ModuleHelper.TryGetVIFElementStatus_New(PDSupStat, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.USB_PD_SUPPORT);
                // Both fields are looked up before either is tested; if either lookup reports
                // false, Configure only returns false and leaves the result object as the helper
                // left it.
                if (retIsAltCtrl && retPDSupStat)
                {
                    if (IsAltCtrlerStat == Status.STATUS_YES && PDSupStat == Status.STATUS_YES)
                    {
                        // The test identifier is the enum value offset by 254, so an enum value of
                        // 260 gives iTestId 6.
                        iTestId = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "#Functional debug - Streamer start : " + System.DateTime.Now.ToString());
                        // The init buffer must be built before Exe_Functional_Test sends
                        // arrTstInitReq below.
                        ConstructTstInitAPIBuffer();
                        ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = uiSubSamplingRatio;
                        // With port B enabled, the second CC channel is added to ChannelList
                        // before streaming so that it is captured as well.
                        if (bEnPortB)
                        {
                            ChannelList.Add(LSADC_Channel.PP_CC2);
                        }
                        StartStreamer(ChannelList, bEnablePortB: bEnPortB);

                        // Pauses with WaitFor(1000) between starting the streamer and starting the
                        // test, so the streamer is already running ahead of the test traffic.
                        ObjCommonConfi.WaitFor(1000);
                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                        ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");
                        // Stores the capture index on the shared helper object right after the
                        // test is launched.
                        ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                        if (bEnDataLinesValidation)
                        {
                            ValidateHighSpeedLine(true, true, true);
                        }
                    }
                    else
                    {
                        // Both fields were read, but at least one of them is not YES.
                        bRetVal = false;
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1);
                        }
                        else
                        {

                            // The two checks are independent, so when neither field is YES both
                            // updates run, with the PD support description written last.
                            if (IsAltCtrlerStat != Status.STATUS_YES)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TcNotApplicable);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_ALT_MODE_CONTROLLER is not set to YES", -1);
                            }

                            if (PDSupStat != Status.STATUS_YES)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TcNotApplicable);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field USB_PD_SUPPORT is not set to YES", -1);
                            }
                        }
                    }
                }
                else
                    bRetVal = false;

            }
            catch (Exception)
            {
                bRetVal = false;
                // Rethrowing skips the flag reset below, so an exception leaves the data-line
                // flags as they were.
                throw;
            }

            // Clearing the flags after each completed run means the high-speed line check and
            // cease validation apply only to the first such pass through Configure on this
            // instance.
            bEnDataLinesValidation = false;
            bEnDataLineCease_Validation = false;

            return bRetVal;
        }

        public override PDTestResult Validate()
        {
            try
            {
                Status? canBeHostStat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_CAN_ACT_AS_HOST);
                
                bool retHostStat = ModuleHelper.TryGetVIFElementStatus_New(canBeHostStat, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_CAN_ACT_AS_HOST);

                // When the lookup fails, no result is set here and the result object is returned
                // as the helper left it.
                if (retHostStat)
                {
                    if (canBeHostStat == Status.STATUS_NO)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotTested);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF field TYPE_C_CAN_ACT_AS_HOST is set to NO"), -1);
                    }
                    else if (canBeHostStat == Status.STATUS_YES)
                    {
                        // Relies on the iTestId value set by Configure.
                        ObjFuncHelper.Read_AlternateMode_TestStatus(iTestId);
                        // The order of entries matters, because later code picks entries out of
                        // this list by index.
                        List<ValidationParameters> lstValidatParam = new List<ValidationParameters>();

                        ProtocolParameters protParam = new ProtocolParameters(MsgType.Ctrl_Msg, MsgTypeSec.CTRL_MSG_SEC_GOOD_CRC, MsgTypeSec.CTRL_MSG_SEC_ACCEPT);
                        lstValidatParam.Add(new ValidationParameters(protParam, new List<VoltageParameters>(), true, "Step - 2"));

                        // Step 3 is expected only when Enable_Ra is set, so the list length and
                        // all later indices shift by one depending on that flag.
                        if(ModuleHelper.Enable_Ra == true)
                        {
                            ProtocolParameters protParam_2 = new ProtocolParameters(MsgType.Ext_Msg, MsgTypeSec.UNKNOWN, MsgTypeSec.UNKNOWN);
                            lstValidatParam.Add(new ValidationParameters(protParam_2, new List<VoltageParameters>(), true, "Step - 3"));
                        }

                        //Enter PUT Unattached.Src state
                        ProtocolParameters protocolParam_5 = new ProtocolParameters(MsgType.Ctrl_Msg, MsgTypeSec.CTRL_MSG_SEC_ACCEPT, MsgTypeSec.CTRL_MSG_SEC_PS_RDY);
                        List<VoltageParameters> lstVoltageParam = new List<VoltageParameters>();
                        PDSecTest objTest = new PDSecTest("Step - 4, PUT in Unattached.SRC state for tCCDebounce");
                        LSADC_Channel ActiveCCChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
                        // The active CC line must average between vRd_Default_Min and vRd_3A5V_Max
                        // over a window from 0 to tCCDebounce_Max divided by 1000, the same
                        // scaling used for the other timing limits below.
                        VoltageParameters voltParam = new VoltageParameters(ActiveCCChannel, objTest, 0, (PDSpecLimits.tCCDebounce_Max / 1000f), PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, false, Functional_Volt_Validation.AVG);
                        lstVoltageParam.Add(voltParam);
                        lstValidatParam.Add(new ValidationParameters(protocolParam_5, lstVoltageParam, true, "Step - 4"));

                        ProtocolParameters protocolParam_6 = new ProtocolParameters(MsgType.Ctrl_Msg, MsgTypeSec.CTRL_MSG_SEC_PS_RDY, MsgTypeSec.CTRL_MSG_SEC_REJECT);
                        lstValidatParam.Add(new ValidationParameters(protocolParam_6, new List<VoltageParameters>(), true, "Step - 5"));

                        int iIndex = 0;
                        // Validate_PDC_Tester checks the tester's whole-message request and
                        // returns an index through iIndex; its result becomes the Step 7 entry.
                        PDTestResult objRetPDResult = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Whole_MSG_Request_Sa, ref iIndex);
                        lstValidatParam.Add(new ValidationParameters(objRetPDResult, "Step - 7"));

                        ProtocolParameters protocolParam_10 = new ProtocolParameters(MsgType.Ctrl_Msg, MsgTypeSec.CTRL_MSG_SEC_REJECT, MsgTypeSec.CTRL_MSG_SEC_GOOD_CRC);

                        List<VoltageParameters> lstVoltageParam_2 = new List<VoltageParameters>();
                        PDSecTest objTest2 = new PDSecTest("Step - 10D(iii): PUT stops sourcing Vbus within tVbusOFF");
                        // After the Reject and GoodCRC pair, VBUS on SNK_Plus must average within
                        // the vSafe0V limits over 0 to tVBUSOFF_Max divided by 1000.
                        VoltageParameters voltParam2 = new VoltageParameters(LSADC_Channel.SNK_Plus, objTest2, 0, (PDSpecLimits.tVBUSOFF_Max / 1000f), PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG);
                        lstVoltageParam_2.Add(voltParam2);
                        // The VCONN-off check is added to the same Step 10C entry only when
                        // IsPut_C is NO.
                        if (IsPut_C == Status.STATUS_NO)
                        {
                            LSADC_Channel Vconn_or_ActiveCC_Line = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                            PDSecTest objTest3 = new PDSecTest("Step - 10D(iv): PUT_R stops sourcing Vconn within tVconnOFF");
                            // The window adds tVCONNOFF_Max and tPDDebounce_Max, each divided by
                            // 1000, plus 0.01; for example, limits of 35 and 15 give 0.035 + 0.015
                            // + 0.01 = 0.06. The voltage must average between 0 and VConn_Min_V.
                            VoltageParameters voltParam3 = new VoltageParameters(Vconn_or_ActiveCC_Line, objTest3, 0, (PDSpecLimits.tVCONNOFF_Max / 1000f) + (PDSpecLimits.tPDDebounce_Max / 1000f) + 0.01, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG);
                            lstVoltageParam_2.Add(voltParam3);
                        }
                        lstValidatParam.Add(new ValidationParameters(protocolParam_10, lstVoltageParam_2, true, "Step - 10C"));

                        // Defaults to the Step 10C entry, which is the last one added so far.
                        int iHardreset_Disconnect_CheckIndex = lstValidatParam.Count - 1;
                        int iVCCCheckIndex = -1;
                        bool bAddVCCCheck = false;
                        // An UNKNOWN state machine adds a wildcard entry bounded by tDetach_ms and
                        // records its index for the termination check after verification; a state
                        // machine that is neither UNKNOWN nor SB adds nothing after Step 10C.
                        if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UNKNOWN)
                        {
                            ProtocolParameters protocolParam_7 = new ProtocolParameters(MsgType.Unknown, MsgTypeSec.UNKNOWN, MsgTypeSec.UNKNOWN, 0, PDSpecLimits.tDetach_ms);
                            lstValidatParam.Add(new ValidationParameters(protocolParam_7, new List<VoltageParameters>(), false, "Step - 10D(ii)"));
                            iVCCCheckIndex = lstValidatParam.Count - 1;
                            bAddVCCCheck = true;
                        }
                        else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SB)
                        {
                            // For SB, Step 10D(i) adds a GoodCRC/Accept pair and then an
                            // Accept/GoodCRC pair bounded by tDetach_ms, and the hard-reset index
                            // moves to the first of them; iVCCCheckIndex stays -1, so no
                            // termination check runs.
                            ProtocolParameters protocolParam_9 = new ProtocolParameters(MsgType.Ctrl_Msg, MsgTypeSec.CTRL_MSG_SEC_GOOD_CRC, MsgTypeSec.CTRL_MSG_SEC_ACCEPT);
                            lstValidatParam.Add(new ValidationParameters(protocolParam_9, new List<VoltageParameters>(), true, "Step - 10D(i)"));
                            iHardreset_Disconnect_CheckIndex = lstValidatParam.Count - 1;
                            ProtocolParameters protocolParam_10_B = new ProtocolParameters(MsgType.Ctrl_Msg, MsgTypeSec.CTRL_MSG_SEC_ACCEPT, MsgTypeSec.CTRL_MSG_SEC_GOOD_CRC, 0, PDSpecLimits.tDetach_ms);
                            lstValidatParam.Add(new ValidationParameters(protocolParam_10_B, new List<VoltageParameters>(), true, "Step - 10D(i)"));
                        }
                        // VerifyTestCase runs on the full list before the VDM sub-result is built
                        // and before the termination check reads entries by index.
                        ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidatParam);
                        PDTestResult objVDM = new PDTestResult("Alternate mode validation");
                        // The result of the message walk goes into a separate named sub-test,
                        // which is then added to the result object.
                        Validate_VDMMessage(iIndex, objVDM);
                        ObjTestCaseDetails.TestResultObject.AddTest(objVDM);
                        // Only the UNKNOWN branch sets iVCCCheckIndex, so bAddVCCCheck is true
                        // whenever this call runs; it pairs the Step 10C entry with the Step
                        // 10D(ii) entry over 0 to tDetach_ms.
                        if (iVCCCheckIndex != -1)
                            ObjFuncHelper.ValidateTermination_In_Disabled(lstValidatParam[iHardreset_Disconnect_CheckIndex], lstValidatParam[iVCCCheckIndex], bAddVCCCheck, 0, PDSpecLimits.tDetach_ms, ObjTestCaseDetails.TestId);

                        // Combines the list into the final result after the VDM sub-test and the
                        // termination check have been added.
                        ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValidatParam);
                    }
                    else
                    {
                        // Any status other than YES or NO fails the test.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF field TYPE_C_CAN_ACT_AS_HOST is not updated"), -1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, and the result object is returned in
                // whatever state it had reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Walks the CC-line capture in order and writes the outcome into tstValObj. iCurrMsgInd
        /// carries the search position forward, so each stage looks only past the previous match. A
        /// stage runs only if the one before it received a Responder_ACK.
        /// </summary>
        public void Validate_VDMMessage(int iPrevMsgInd, PDTestResult tstValObj)
        {
            PDTestResult objTest = tstValObj;
            try
            {
                ValidateMsgSeq objValMsgSeq = null;
                PDMessage msg2 = null;
                PDMessage pderr = null;
                List<PDMessage> lstPDMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                int iCurrMsgInd = 0;
                bool bSendDiscoverAck = false;

                objValMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Id, VDM_CMD_Type.REQ, false);
                // The search for the PUT's Discover Identity request on SOP starts at index 0.
                msg2 = ObjCommonConfi.objHelper.Get_VDM_Message(lstPDMsg, objValMsgSeq, SOP_TYPE.SOP, null, iCurrMsgInd);
                //Validate Structure for Discover_ID valid request
                if (msg2 != null)
                {
                    int iTempCtr = 0;
                    iCurrMsgInd = msg2.MsgInd;
                    pderr = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lstPDMsg, iCurrMsgInd + 1, objValMsgSeq, out iTempCtr);
                    // The position becomes the larger of the request index and iTempCtr, so it
                    // never moves backwards, and then jumps to the response's own index if one was
                    // found.
                    iCurrMsgInd = Math.Max(msg2.MsgInd, iTempCtr);
                    if (pderr != null)
                    {
                        iCurrMsgInd = pderr.MsgInd;
                        // Only a Discover Identity Responder_ACK lets the SVID stage run; any
                        // other response fails the sub-test.
                        if (pderr.vdmCmd == VDM_CMD.Discover_Id && pderr.vdmCmdType == VDM_CMD_Type.Responder_ACK)
                        {
                            bSendDiscoverAck = true;
                        }
                        else
                        {
                            objTest.UpdateTestResult(TestResult.Fail);
                            objTest.UpdateTestDesc("Tester failed to send Responder_ACK for discover id", -1);
                        }
                    }
                    else
                    {
                        objTest.UpdateTestResult(TestResult.Fail);
                        objTest.UpdateTestDesc("Tester failed to respond for Discover ID", -1);
                    }
                }
                else
                {
                    // A missing request is recorded as NotTested rather than Fail, and every later
                    // stage is skipped.
                    objTest.UpdateTestResult(TestResult.NotTested);
                    objTest.UpdateTestDesc("DUT didn't initiate Discover ID", -1);
                }
                bool bSendDiscoverSVIDAck = false;
                if (bSendDiscoverAck)
                {
                    // Follows the same pattern as Discover Identity, starting from the position
                    // reached there.
                    objValMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, false);
                    msg2 = ObjCommonConfi.objHelper.Get_VDM_Message(lstPDMsg, objValMsgSeq, SOP_TYPE.SOP, null, iCurrMsgInd);
                    if (msg2 != null)
                    {
                        int iTempCtr = 0;
                        iCurrMsgInd = msg2.MsgInd;
                        pderr = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lstPDMsg, iCurrMsgInd + 1, objValMsgSeq, out iTempCtr);
                        iCurrMsgInd = Math.Max(iCurrMsgInd, iTempCtr);
                        if (pderr != null)
                        {
                            iCurrMsgInd = pderr.MsgInd;
                            if (pderr.vdmCmd == VDM_CMD.Discover_SVIDs && pderr.vdmCmdType == VDM_CMD_Type.Responder_ACK)
                            {
                                bSendDiscoverSVIDAck = true;
                            }
                            else
                            {
                                objTest.UpdateTestResult(TestResult.Fail);
                                objTest.UpdateTestDesc("Tester failed to send Responder_ACK for discover SVID", -1);
                            }
                        }
                        else
                        {
                            objTest.UpdateTestResult(TestResult.Fail);
                            objTest.UpdateTestDesc("No response for Discover SVID", -1);
                        }
                    }
                    else
                    {
                        objTest.UpdateTestResult(TestResult.NotTested);
                        objTest.UpdateTestDesc("PUT failed to initiate Discover SVID", -1);
                    }
                }
                if (bSendDiscoverSVIDAck)
                {
                    // Finds the tester's Discover SVIDs ACK again from the current position,
                    // passing true, so that the SVIDs it advertised can be read.
                    objValMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Responder_ACK, true);
                    PDMessage pDMessage = ObjCommonConfi.objHelper.Get_VDM_Message(lstPDMsg, objValMsgSeq, SOP_TYPE.SOP, null, iCurrMsgInd);
                    List<uint> lstSVIDs = new List<uint>();
                    if (pDMessage != null)
                        lstSVIDs = GetSVIDList(pDMessage);
                    // An empty or missing list is replaced by the single value 0xFF00, so the loop
                    // below still runs once.
                    if (lstSVIDs.Count == 0)
                        lstSVIDs.Add(0xFF00u);
                    // The number of SVIDs sets how many rounds run, and each round searches onward
                    // from iCurrMsgInd.
                    for (int i = 0; i < lstSVIDs.Count; i++)
                    {
                        // Up to six Enter Mode request and response pairs are examined in each
                        // round.
                        int iExpectedDiscrModeReqResCount = 6;
                        for (int iDiscr_Mode_Req_Request_Count = 0; iDiscr_Mode_Req_Request_Count < iExpectedDiscrModeReqResCount; iDiscr_Mode_Req_Request_Count++)
                        {
                            int iTempCtr = 0;
                            // The request search begins at iCurrMsgInd, which moves past each
                            // matched response, so every retried Enter Mode must be a later
                            // message.
                            objValMsgSeq = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.REQ, false, 0, SOP_TYPE.SOP, iCurrMsgInd);
                            msg2 = ObjCommonConfi.objHelper.Get_VDM_Message(lstPDMsg, objValMsgSeq, SOP_TYPE.SOP, null, iCurrMsgInd);
                            if (msg2 != null)
                            {
                                iCurrMsgInd = msg2.MsgInd;
                                pderr = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lstPDMsg, iCurrMsgInd + 1, objValMsgSeq, out iTempCtr);
                                if (pderr != null)
                                {
                                    iCurrMsgInd = pderr.MsgInd;
                                    if (pderr.vdmCmd == VDM_CMD.Enter_Mode && (pderr.vdmCmdType == VDM_CMD_Type.Responder_ACK || pderr.vdmCmdType == VDM_CMD_Type.Responder_NAK))
                                    {
                                        // The first Enter Mode ACK passes the sub-test and returns
                                        // at once, skipping the final NotTested check. A NAK falls
                                        // through to the next attempt, and any other response
                                        // reaches the next attempt through continue.
                                        if (pderr.vdmCmdType == VDM_CMD_Type.Responder_ACK)
                                        {
                                            objTest.UpdateTestResult(TestResult.Pass);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A missing response fails and ends this round; the outer loop
                                    // then starts the next SVID round from the same position.
                                    objTest.UpdateTestResult(TestResult.Fail);
                                    objTest.UpdateTestDesc("Tester failed to respond for Enter mode", -1);
                                    break;
                                }
                            }
                            else
                            {
                                objTest.UpdateTestResult(TestResult.NotTested);
                                objTest.UpdateTestDesc("PUT failed to send Enter mode", -1);
                                break;
                            }
                        }
                    }
                    // Reached only when no round found an ACK; NotTested is set here even if an
                    // earlier step recorded Fail.
                    if (objTest.TestResult != TestResult.Pass)
                    {
                        objTest.UpdateTestResult(TestResult.NotTested);
                        objTest.UpdateTestDesc("PUT failed to respond with ACK for atleast one alternate mode", -1);
                    }
                }
                int iNextMsgInd = lstPDMsg[iCurrMsgInd].ActualGlobalIndex;
            }
            catch (Exception ex)
            {
                // Exceptions, including any from indexing lstPDMsg with iCurrMsgInd, are logged
                // and not rethrown.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Collects every non-zero ParamValue from the elements of the PdoList entries after the
        /// first, in order. For example, entries 1 and 2 holding {5, 0} and {7} yield [5, 7]. A
        /// null message, or a list holding only the first entry, yields an empty list.
        /// </summary>
        public List<uint> GetSVIDList(PDMessage pdmsg)
        {
            List<uint> lstSVIDs = new List<uint>();
            try
            {
                if (pdmsg != null)
                {
                    if (pdmsg.PdoList.Count > 0)
                    {
                        //Since 0th index shouldn't be considered as SVID, we need to start with 1st index
                        for (int i = 1; i < pdmsg.PdoList.Count; i++)
                        {
                            for (int j = 0; j < pdmsg.PdoList[i].ElementList.Count; j++)
                            {
                                uint SVID = pdmsg.PdoList[i].ElementList[j].ParamValue;
                                //SVID as 0 are not considered
                                if (SVID != 0)
                                {
                                    lstSVIDs.Add(SVID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the values collected up to that point are returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->GetSVIDList() " + ex);
                return lstSVIDs;
            }
            return lstSVIDs;
        }

    }

    #endregion

}
