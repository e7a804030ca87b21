/*
 * Checks two USB PD VDM test cases, E16 and E17, against the captured CC-line message list. For
 * each, it looks for the tester's VDM and the messages around it, then records Pass, Fail,
 * Incomplete or NotApplicable with a description. The E16 driver runs the test sequence and
 * validates two commands. Then, for each reported SVID (or one default entry), it transmits
 * mode-discovery and enter/exit groups and calls the shared validator each time. A read index
 * passed by ref makes each check start where the last one stopped. For E17, one method builds and
 * transmits a sequential group chosen by option, and another judges an interruption inside the
 * interframe gap and whether the interrupted VDM was answered. Tester state lives on objTester and
 * objTstrComm, so each controller configuration call must come before its data buffer is copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region TD.PD.VDM.U.E16 - Interruption by PD command
        /// <summary>
        /// Finds the tester's vdmCmd initiator at or after iPrevInd, then judges what follows it: a
        /// tester Get_Sink_Cap sent within the allowed gap, a DUT-initiated message, or nothing. On
        /// success iPrevInd moves to the last matched message, so repeated calls walk forward
        /// through the capture. Results go into testObj through UpdateTestResult and
        /// UpdateTestDesc. Any exception is only logged, and testObj keeps whatever was set before
        /// it.
        /// </summary>
        public void Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command(PDTestResult testObj, ref int iPrevInd, VDM_CMD vdmCmd, SOP_TYPE sopType)
        {
            try
            {
                int iRemoveCmd = 0;
                // Only UFPU passes 1 as the fourth ValidateMsgSeq argument; every other command
                // passes 0.
                if (vdmCmd == VDM_CMD.UFPU) iRemoveCmd = 1;

                ValidateMsgSeq valMsgSeq = null;

                PDMessage msgGetMsg = null;
                PDMessage msgGetSkResp = null;
                PDMessage msgCommInt = null;

                // Every lookup below searches this same captured list, so indices taken from one
                // result (MsgInd, iTesterInd) can be used to index it directly.
                var objPDMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                int iTesterInd = 0;

                // Validate message
                valMsgSeq = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.Initiator, true, iRemoveCmd, sopType);
                // The search starts at iPrevInd, so a call made after an earlier match skips
                // messages that were already judged.
                msgGetMsg = objHelperclass.Get_VDM_Message(objPDMsg, valMsgSeq, sopType, null, iPrevInd);

                if (msgGetMsg != null)
                {
                    testObj.MapPacketDetails(msgGetMsg, testObj);
                    // The index is advanced here before the outcome is known, so even an
                    // Incomplete result below still moves the caller past this VDM.
                    iPrevInd = msgGetMsg.MsgInd;

                    // Get_Sk_Cap msg
                    msgGetSkResp = objHelperclass.GetPDMsgResponseFromList(objPDMsg, msgGetMsg.MsgInd + 1, valMsgSeq, out iTesterInd);

                    // Comm Initiator.
                    msgCommInt = objHelperclass.GetPDMsgResponseFromList(objPDMsg, msgGetMsg.MsgInd + 1, valMsgSeq, out iTesterInd, true);

                    // Both lookups above start just after the VDM. The first takes the next
                    // message as-is; the second passes true to take a DUT-initiated one. Both
                    // write iTesterInd, so the value left is the one from the second lookup, and
                    // the gap calculations below read that entry.
                    if (msgGetSkResp != null)
                    {
                        testObj.MapPacketDetails(msgGetSkResp, testObj);

                        // Any other message in the Get_Sink_Cap slot means the tester sent the
                        // wrong interruption, which is reported as Incomplete rather than as a DUT
                        // fault.
                        if (msgGetSkResp.msgType == MsgType.Get_Sink_Cap)
                        {
                            double dInterframeRangeMax = dInterFrameGap_Delay_Max;

                            // get the message from Reply Buffer
                            PDMessage msgChk = objPDMsg[iTesterInd];
                            // The gap runs from the end of the entry at iTesterInd to the start of
                            // Get_Sink_Cap. The times are in seconds, so a difference of 0.00003 s
                            // becomes 30 us after the scaling below.
                            double dInterframeGap = msgGetSkResp.dStartTime - msgChk.dStopTime;
                            dInterframeGap *= GlobalConstants.ConvSecsToMicroSecs;//to us

                            // Logged for every measurement, whether or not it is in range, so
                            // timing problems can be traced.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "#VDM_U_E16: Interframe gap delay " + dInterframeGap.ToString("#0.###") + "us");

                            // Both limits are inclusive. Only a gap strictly outside
                            // [dInterFrameGap_Delay_Min, dInterframeRangeMax] makes the result
                            // Incomplete, because then the tester did not set up the interruption
                            // correctly.
                            if ((dInterframeGap > dInterframeRangeMax || dInterframeGap < dInterFrameGap_Delay_Min))
                            {
                                testObj.UpdateTestResult(TestResult.Incomplete);
                                testObj.UpdateTestDesc("Interframe gap delay is out of range. Obtained value " + dInterframeGap.ToString("#0.###") + "us");
                            }
                            else
                            {
                                // From here on, later lookups and the next caller start from the
                                // Get_Sink_Cap rather than from the VDM.
                                iPrevInd = msgGetSkResp.MsgInd;
                                // The capture index adds the stream's base offset from objTstrComm
                                // to the list index, which places the packet within the protocol
                                // capture.
                                testObj.ProtCaptureIndex = msgGetSkResp.MsgInd + objTstrComm.GetProtCaptureIndex();

                                // Describes the Get_Sink_Cap itself so the next lookup finds what
                                // comes back for it. Only the non-ACR branch uses msgResp.
                                ValidateMsgSeq valMsgSeq1 = new ValidateMsgSeq(msgGetSkResp.msgType, msgGetSkResp.IsTesterMsg, 0, SOP_TYPE.Sop, 0, MsgTypeSec.Accept);
                                PDMessage msgResp = null;

                                msgResp = objHelperclass.GetPDMsgResponseFromList(objPDMsg, msgGetSkResp.MsgInd + 1, valMsgSeq1, out iTesterInd, true);

                                // ACR UUTs responds with vendor defined response on MDP Active Port
                                if (UUTtype == USBPDDeviceType.ACR)
                                {
                                    // ACR units are judged only on their VDM answer, not on how
                                    // they handle Get_Sink_Cap.
                                    VDM_CMD_Type vdmCmdType = VDM_CMD_Type.Unstructured;
                                    // Enter and Exit must be NAKed; UFPU, DiscoverSvid,
                                    // DiscoverMode and any other command must be ACKed.
                                    if (vdmCmd == VDM_CMD.Enter || vdmCmd == VDM_CMD.Exit)
                                    {
                                        vdmCmdType = VDM_CMD_Type.Responder_NAK;
                                    }
                                    else
                                    {
                                        vdmCmdType = VDM_CMD_Type.Responder_ACK;
                                    }

                                    valMsgSeq = new ValidateMsgSeq(vdmCmd, vdmCmdType, false, 0, sopType);

                                    // This is a forward search from the updated iPrevInd.
                                    // VDM_ResponseCheck then returns null unless the message found
                                    // has the expected response type.
                                    msgGetMsg = objHelperclass.GetPDMsgFromList(objPDMsg, valMsgSeq, iPrevInd, false);
                                    msgGetMsg = objHelperclass.VDM_ResponseCheck(msgGetMsg, vdmCmdType);

                                    // For the two discovery commands, a NAK is a second acceptable
                                    // answer, so one retry searches for NAK before the case is
                                    // failed.
                                    if (msgGetMsg == null && (vdmCmd == VDM_CMD.DiscoverMode || vdmCmd == VDM_CMD.DiscoverSvid))
                                    {
                                        //Allow DUT send NAK also since all combination of dfp capability cannot be verified in UFP test case. 
                                        valMsgSeq = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.Responder_NAK, false, 0, sopType);

                                        msgGetMsg = objHelperclass.GetPDMsgFromList(objPDMsg, valMsgSeq, iPrevInd, false);
                                        // The check runs against NAK here, so the second lookup
                                        // accepts the NAK it searched for.
                                        msgGetMsg = objHelperclass.VDM_ResponseCheck(msgGetMsg, VDM_CMD_Type.Responder_NAK);
                                    }
                                    // The matched response becomes the new iPrevInd, so the next
                                    // call for the following command starts after it.
                                    if (msgGetMsg != null)
                                    {
                                        testObj.MapPacketDetails(msgGetMsg, testObj);
                                        iPrevInd = msgGetMsg.MsgInd;
                                        testObj.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        // The description depends on the command. For commands
                                        // outside the three groups tested below, the Fail verdict
                                        // carries no description.
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestResult(TestResult.Fail);

                                        //Make as Fail instead of indicate Not Applicable
                                        if (vdmCmd == VDM_CMD.Enter || vdmCmd == VDM_CMD.Exit)
                                            testObj.UpdateTestDesc("DUT did not responded with NAK for " + vdmCmd.DeclaredName());
                                        else if (vdmCmd == VDM_CMD.UFPU)
                                            testObj.UpdateTestDesc("DUT did not responded with ACK for " + vdmCmd.DeclaredName());
                                        else if (vdmCmd == VDM_CMD.DiscoverSvid || vdmCmd == VDM_CMD.DiscoverMode)
                                            testObj.UpdateTestDesc("DUT did not responded with ACK or NAK for " + vdmCmd.DeclaredName());
                                    }
                                }
                                else
                                {
                                    // For non-ACR units, msgResp is the DUT-initiated message that
                                    // follows Get_Sink_Cap.
                                    if (msgResp != null)
                                    {
                                        testObj.MapPacketDetails(msgResp, testObj);

                                        // GoodCRC or Request is accepted as the DUT continuing
                                        // normally after the interruption; any other type fails at
                                        // once with its name in the description.
                                        if (msgResp.msgType == MsgType.GoodCRC || msgResp.msgType == MsgType.Request)
                                        {
                                            ValidateMsgSeq valMsgSeq2 = new ValidateMsgSeq(msgResp.msgType, msgResp.IsTesterMsg, 0, SOP_TYPE.Sop, 0, MsgTypeSec.Accept);

                                            // Looks for one more message after the accepted reply
                                            // to see whether the DUT went on with the interrupted
                                            // VDM or with something else.
                                            PDMessage msgResp1 = objHelperclass.GetPDMsgResponseFromList(objPDMsg, msgResp.MsgInd + 1, valMsgSeq2, out iTesterInd);

                                            // No further message still counts as Pass.
                                            if (msgResp1 == null)
                                                testObj.UpdateTestResult(TestResult.Pass);
                                            else
                                            {
                                                testObj.MapPacketDetails(msgResp1, testObj);

                                                // A non-initiator VDM for the same command means the
                                                // DUT answered the interrupted request.
                                                if (msgResp1.msgType == MsgType.Vdm && msgResp1.vdmCmd == vdmCmd && msgResp1.vdmCmdType != VDM_CMD_Type.Initiator)
                                                {
                                                    testObj.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if (msgResp1.msgType == MsgType.Evaluate_Cap || msgResp1.msgType == MsgType.Alert)
                                                {
                                                    // Evaluate_Cap or Alert at this point fails the
                                                    // case; any other message passes.
                                                    testObj.UpdateTestResult(TestResult.Fail);
                                                    testObj.UpdateTestDesc(string.Format("DUT responded with {0}", msgResp1.msgType.DeclaredName()));
                                                }
                                                else
                                                    testObj.UpdateTestResult(TestResult.Pass);
                                            }
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc(string.Format("DUT responded with {0} for {1}", msgResp.msgType.DeclaredName(), vdmCmd.DeclaredName()));
                                        }
                                    }
                                    else
                                    {
                                        // msgResp is null: nothing followed the tester's
                                        // Get_Sink_Cap.
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT didn't responded for get_sink_cap");
                                    }
                                }
                            }// interframegap is right 
                        }
                        else
                        {
                            // The Get_Sink_Cap slot holds another message type, so the tester's
                            // sequence, not the DUT, is at fault.
                            testObj.UpdateTestResult(TestResult.Incomplete);
                            testObj.UpdateTestDesc(string.Format("Tester initiated {0} instead of get_sink_cap", msgGetSkResp.msgType.DeclaredName()));
                        }
                    }
                    else if ((msgCommInt != null))
                    {
                        // No tester Get_Sink_Cap was found, but the DUT started its own message.
                        // The gap is measured from the entry at iTesterInd to that message.
                        PDMessage msgChk = objPDMsg[iTesterInd];
                        double dInterframeGap = msgCommInt.dStartTime - msgChk.dStopTime;
                        dInterframeGap *= GlobalConstants.ConvSecsToMicroSecs;//to us

                        if (msgChk != null)
                        {
                            testObj.MapPacketDetails(msgChk, testObj);
                        }

                        // The threshold is in microseconds, to match the converted gap. For
                        // example, a DUT message 20 us after the tester entry fails, while one 60
                        // us after is Incomplete.
                        double dComminterFrameRange = 50;
                        if (dInterframeGap < dComminterFrameRange)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc(string.Format("DUT initiated {0} within interframe gap", msgCommInt.msgType.DeclaredName()));
                        }
                        else
                        {
                            // A DUT message sent after the threshold does not count against it;
                            // the case is Incomplete because the tester's interruption never
                            // appeared.
                            testObj.UpdateTestResult(TestResult.Incomplete);
                            testObj.UpdateTestDesc("Tester's Get_Sink_Cap packet is not initiated");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Incomplete);
                        testObj.UpdateTestDesc("Tester's Get_Sink_Cap packet is not initiated");
                    }
                }
                else
                {
                    // Without the opening tester VDM nothing can be judged, so iPrevInd is left
                    // unchanged.
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Tester VDM message is not initiated");
                }

            }// Try
            catch (Exception ex)
            {
                // The exception is swallowed, so the caller goes on to the next command with
                // whatever index and verdict were set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "DeterministicTestEngine->Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command() " + ex);
            }
        }

        /// <summary>
        /// Runs the E16 sequence and fills five sub-results: UFPU, DiscoverSvid, DiscoverMode,
        /// Enter and Exit. Returns true only when the whole validation finished and the sub-results
        /// were added to testObj. Every normal exit and every exception path ends by resetting the
        /// tester and stopping the capture service.
        /// </summary>
        public bool TD_PD_VDMU_E16_Interruption_by_PD_Command(TestCaseDetails testObj)
        {
            bool IsTestExecuted = false;
            SOP_TYPE soptype;
            try
            {
                // These five results each build up over many validator calls and are attached to
                // testObj only at the end, so an early return leaves them out.
                PDTestResult Res_DiscovId = new PDTestResult(testObj.DisplayName + " Validate DiscoverId");
                PDTestResult Res_DiscovSVID = new PDTestResult(testObj.DisplayName + " Validate DiscoverSVID");
                PDTestResult Res_DiscovMode = new PDTestResult(testObj.DisplayName + " Validate Discover Mode");
                PDTestResult Res_EnterMode = new PDTestResult(testObj.DisplayName + " Validate Enter Mode");
                PDTestResult Res_ExitMode = new PDTestResult(testObj.DisplayName + " Validate Exit Mode");
                bool bIsTestValid = false;

                // Returns the capture index where validation should start and reports through
                // bIsTestValid whether the sequence can be judged at all. If it can't, nothing is
                // attached and the method returns false.
                int iReadIndex = Exe_TD_VDM_UFP_Test16(testObj, ref bIsTestValid);

                // soptype chooses which SOP the VDM searches below match against.
                if (bIsTestValid)
                {
                    // For ACR Soft switches SOP port when entering MDP active mode so the messages must be captured on SOP' port
                    if(UUTtype == USBPDDeviceType.ACR) soptype = SOP_TYPE.Sop_prime;
                    else soptype = SOP_TYPE.Sop;

                    // Get the messages
                    var objPDMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;

                    ValidateMsgSeq valMsgSeq = null;
                    PDMessage msgGetMsg = null;
                    PDMessage msgGetSkResp = null; // Get_Sink_Cap response to see if command is interrupted.
                    int iMsgIndex = 0;

                    // Searches from the start of the capture, unlike the validator, which starts
                    // at iReadIndex.
                    valMsgSeq = new ValidateMsgSeq(VDM_CMD.UFPU, VDM_CMD_Type.Initiator, true, 0, soptype);
                    msgGetMsg = objHelperclass.Get_VDM_Message(objPDMsg, valMsgSeq, soptype);

                    if(msgGetMsg != null)
                    {
                        // The true flag makes the lookup return a DUT-initiated message. The DUT
                        // starting its own message is taken as proof that it handled the VDM.
                        msgGetSkResp = objHelperclass.GetPDMsgResponseFromList(objPDMsg, msgGetMsg.MsgInd + 1,
                                                valMsgSeq, out iMsgIndex, true); // we are passing comm_initiator = 'true' to read the Get_Sink_Cap msg initated by DUT.

                        if (msgGetSkResp == null)
                        {
                            // An index of -1 means the VDM was not even acknowledged with GoodCRC.
                            // Any other value means it was acknowledged but not acted on, so VDM
                            // support is treated as absent.
                            if (iMsgIndex == -1)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                testObj.TestResultObject.UpdateTestDesc("DUT doesnt supports VDM packets");
                            }
                            // Configure all settings back to default
                            objTester.SetControllerConfiguration(ControllerConfigEnum.SetDefaultConfiguration);
                            // This early exit resets the default configuration and stops the
                            // service, but not the IsTesterCommEn and GoodCRC-delay settings
                            // applied at the end of the method.
                            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj,false);
                            return false; // failure - test case cannot be completed.
                        }
                    }
                    else
                    {
                        // A missing UFPU initiator only marks the overall result Incomplete; the
                        // sub-validations below still run.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Discover ID");
                    }
                    // Both calls share iReadIndex by ref, so the DiscoverSvid check starts after
                    // whatever the UFPU check matched.
                    Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command(Res_DiscovId, ref iReadIndex, VDM_CMD.UFPU, soptype);
                    Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command(Res_DiscovSVID, ref iReadIndex, VDM_CMD.DiscoverSvid, soptype);

                    // Finds the DUT's DiscoverSvid ACK anywhere in the capture so its SVIDs can
                    // drive the mode loop.
                    valMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverSvid, VDM_CMD_Type.Responder_ACK, false, 0, soptype);
                    msgGetMsg = objHelperclass.Get_VDM_Message(objPDMsg, valMsgSeq, soptype);

                    // May contain multiple SVIDs
                    List<uint> lstSVIDList = new List<uint>();
                    if (msgGetMsg != null)
                    {
                        msgGetMsg.OverideDescription = "[VDM] VDM SVID List";
                        testObj.TestResultObject.MapPacketDetails(msgGetMsg, testObj.TestResultObject);
                        // Relabels the packet before mapping it, so the overall result shows it as
                        // the SVID list.
                        lstSVIDList = GetSVIDList(msgGetMsg);
                    }
                    // Avoid Crash when DUT does not report any SVIDs.
                    if (lstSVIDList.Count == 0)
                        lstSVIDList.Add(0xFF00);

                    // Runs once per SVID. Each pass transmits fresh groups and reads new packets,
                    // then validates them with the same shared iReadIndex.
                    for (int svid_index = 0; svid_index < lstSVIDList.Count; svid_index++)
                    {
                        // Discovery Mode for all SVIDs
                        var fwMsgGroup = Configure_Mode(lstSVIDList.GetRange(svid_index, 1), soptype, 1, true, false, true);
                        // The group has to be loaded before the transmission configuration starts
                        // it. WaitFor then blocks for the group's total transmit and receive time
                        // so the capture is complete.
                        objTester.ConfigGroupMsgs(fwMsgGroup);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.ControllerMsgTransmissionWithAllTimings);
                        objTstrComm.WaitFor(fwMsgGroup.GetTotalTime_TxRx());

                        // clear out existing messages
                        Read_All_Packets_Dynamic_Delay(360, 8);

                        // Every SVID adds its DiscoverMode verdict to the same Res_DiscovMode
                        // result.
                        Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command(Res_DiscovMode, ref iReadIndex, VDM_CMD.DiscoverMode, soptype);

                        // Enter Mode for all SVIDs (6.12.2.3.3.3.2(2) and 6.4.4.3.1.4.1(1) )
                        int iMdoCountEnterExit = 6;// UUT mode count

                        // The count given here must match the loop below, which validates one
                        // Enter and one Exit per configured repetition. With 6, that is 12
                        // validator calls per SVID.
                        fwMsgGroup = Configure_Enter_Exit_Mode(iMdoCountEnterExit, lstSVIDList[svid_index], 1, true, true, 0, false, true);
                        objTester.ConfigGroupMsgs(fwMsgGroup);

                        objTester.SetControllerConfiguration(ControllerConfigEnum.ControllerMsgTransmissionWithAllTimings);
                        objTstrComm.WaitFor(fwMsgGroup.GetTotalTime_TxRx());

                        // clear out existing messages
                        Read_All_Packets_Dynamic_Delay(360, 7);

                        // Enter and Exit alternate, and iReadIndex moves forward after each match,
                        // so each pass picks up the next Enter/Exit pair in order.
                        for (int iMdoCount = 0; iMdoCount < iMdoCountEnterExit; iMdoCount++)
                        {
                            Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command(Res_EnterMode, ref iReadIndex, VDM_CMD.Enter, soptype);
                            Validate_TD_PD_VDMU_E16_Interruption_by_PD_Command(Res_ExitMode, ref iReadIndex, VDM_CMD.Exit, soptype);
                        }
                    }

                    // Writing the result to the sheet
                    testObj.TestResultObject.AddTest(Res_DiscovId);
                    // The results are attached in a fixed order after all SVIDs are processed; an
                    // exception before this point attaches none of them.
                    testObj.TestResultObject.AddTest(Res_DiscovSVID);
                    testObj.TestResultObject.AddTest(Res_DiscovMode);
                    testObj.TestResultObject.AddTest(Res_EnterMode);
                    testObj.TestResultObject.AddTest(Res_ExitMode);
                    IsTestExecuted = true;

                }

            }
            catch (Exception ex)
            {
                // Any exception makes the test count as not executed, but the reset below still
                // runs.
                IsTestExecuted = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "DeterministicTestEngine->TD_PD_VDMU_E15_Applicability() " + ex);
            }
            // Configure all settings back to default
            objTester.SetControllerConfiguration(ControllerConfigEnum.SetDefaultConfiguration);
            // Re-enables tester communication and the GoodCRC delay register. These run on every
            // path through the try block except the early NotApplicable/Fail return.
            objTester.IsTesterCommEn = true;
            objTester.GoodCRCDelay_Disable_Register_API(true);
            // Stopping the service last ends the capture after all validation has read from it.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj,false);
            return IsTestExecuted;
        }

        #endregion

        #region TD.PD.VDM.U.E17 - Interframe Gap
        /// <summary>
        /// Builds, loads and transmits a sequential group for E17 and returns it. iOption 1 and 2
        /// add different follow-up messages. Any other value sends only the opening Discover
        /// Identity. Tester communication is turned off while the group is assembled and turned
        /// back on before transmission.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E17(SOP_TYPE soptype, int iOption)
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwMsgGroup = new FwMsgGrp();
            try
            {
                // Sequential means the messages are sent in list order, so the order of the Add
                // calls below is the order on the wire.
                fwMsgGroup.cfgType = FwMsgCfgType.Sequential;

                FwMsgCfg txMsg = new FwMsgCfg(false, false, soptype, true);
                // Each configure call fills objTester.m_databuffer_PDC, and the AddRange that
                // follows copies that buffer into the message. The two must stay paired in this
                // order, because the next configure call overwrites the same buffer.
                objTester.SetControllerConfiguration(ControllerConfigEnum.SetVDMMsgDiscoverIdentity);
                txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGroup.msgList.Add(txMsg);

                // Option 1 adds a raw message, DISCOV_SVID, the interframe-gap interruption
                // packet, DISCOV_ID and a second raw message, making six messages in all.
                if (iOption == 1)
                {
                    // Raw messages are built from UpdateHeader/UpdatePayload with a 200 TxTimer
                    // and pass false as the last constructor argument. Messages filled from the
                    // tester buffer pass true.
                    txMsg = new FwMsgCfg(false, false, soptype, false);
                    txMsg.TxTimer = 200;
                    txMsg.UpdateHeader(4175, 1, 1);
                    txMsg.UpdatePayload(new List<uint>() { 0xFF008001 });
                    fwMsgGroup.msgList.Add(txMsg);

                    // DISCOV_SVID
                    txMsg = new FwMsgCfg(false, false, soptype, true);
                    objTester.ConfigureDpAltModeVDM_DISCOV_SVID_INIT(false);
                    txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(txMsg);

                    txMsg = new FwMsgCfg(false, false, soptype, true);
                    // Passing true here and false in option 2 configures two different forms of
                    // the interruption packet. Each is copied from the buffer right after it is
                    // set.
                    objTester.Config_InterFrameGap_PktInterruption_VDM(true);
                    txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(txMsg);

                    // DISCOV_ID
                    txMsg = new FwMsgCfg(false, false, soptype, true);
                    objTester.ConfigureDpAltModeVDM_DISCOV_ID_INIT(false);
                    txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(txMsg);

                    txMsg = new FwMsgCfg(false, false, soptype, false);
                    txMsg.TxTimer = 200;
                    txMsg.UpdateHeader(4175, 1, 1);
                    txMsg.UpdatePayload(new List<uint>() { 0xFF008001 });
                    fwMsgGroup.msgList.Add(txMsg);
                }
                else if (iOption == 2)
                {
                    // Option 2 sends the interruption packet right after Discover Identity, then
                    // DISCOV_SVID, then one raw message whose payload differs from option 1's.
                    txMsg = new FwMsgCfg(false, false, soptype, true);
                    objTester.Config_InterFrameGap_PktInterruption_VDM(false);
                    txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(txMsg);

                    // DISCOV_SVID
                    txMsg = new FwMsgCfg(false, false, soptype, true);
                    objTester.ConfigureDpAltModeVDM_DISCOV_SVID_INIT(false);
                    txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(txMsg);

                    txMsg = new FwMsgCfg(false, false, soptype, false);
                    txMsg.TxTimer = 200;
                    txMsg.UpdateHeader(4175, 1, 1);
                    txMsg.UpdatePayload(new List<uint>() { 0xFF008002 });
                    fwMsgGroup.msgList.Add(txMsg);
                }

                // Communication is re-enabled before loading and starting the group, so the tester
                // can exchange the configured messages.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fwMsgGroup);
                objTester.SetControllerConfiguration(ControllerConfigEnum.ControllerMsgTransmissionWithAllTimings);
                // Blocks for the group's total transmit and receive time before the message-count
                // check below.
                objTstrComm.WaitFor(fwMsgGroup.GetTotalTime_TxRx());

                // Checks the captured message count afterwards; this method ignores the outcome.
                objTstrComm.VerifyChangeInMsgCount(2, 250, 1);
            }
            catch (Exception ex)
            {
                // On an exception the partly built group is returned. If the failure came before
                // the re-enable above, IsTesterCommEn stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "DeterministicTestEngine->Config_VDM_UFP_E17() " + ex); return fwMsgGroup;
            }
            return fwMsgGroup;
        }
        /// <summary>
        /// Judges one E17 case. It finds the tester's vdmCmd, checks that vdmCmd_Inter interrupted
        /// it within the interframe gap, checks the DUT's answer to vdmCmd_Inter, and finally
        /// checks that the DUT did not ACK the interrupted vdmCmd. iPrevInd is passed by value, so
        /// the caller's index does not move. Exceptions are logged and the result keeps whatever
        /// was set before them.
        /// </summary>
        public void Val_TD_PD_VDMU_E17_Sub(PDTestResult testObj, int iPrevInd, VDM_CMD vdmCmd, VDM_CMD vdmCmd_Inter, SOP_TYPE sopType)
        {
            try
            {
                // Get the messages
                var objPDMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq valMsgSeq = null;
                PDMessage msgGetMsg = null;
                PDMessage msgGetSkResp = null;
                int iTesterIndex = 0;

                // Validate message
                valMsgSeq = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.Initiator, true, 0, sopType);
                // The search starts at the caller's index and looks for the tester's vdmCmd
                // initiator.
                msgGetMsg = objHelperclass.Get_VDM_Message(objPDMsg, valMsgSeq, sopType, null, iPrevInd);

                if (msgGetMsg != null)
                {
                    testObj.MapPacketDetails(msgGetMsg, testObj);
                    // After this, iPrevInd points just past the interrupted VDM. The next lookup
                    // and the final ACK search both start there.
                    iPrevInd = msgGetMsg.MsgInd + 1;

                    // The message right after the VDM should be the tester's interrupting
                    // vdmCmd_Inter.
                    msgGetSkResp = objHelperclass.GetPDMsgResponseFromList(objPDMsg, iPrevInd, valMsgSeq, out iTesterIndex);

                    if (msgGetSkResp != null)
                    {
                        testObj.MapPacketDetails(msgGetMsg, testObj);

                        // Check if the UUT initiated the desired msg
                        if (msgGetSkResp.vdmCmd == vdmCmd_Inter && msgGetSkResp.vdmCmdType == VDM_CMD_Type.Initiator)
                        {
                            bool bTesterMsg = false;
                            int iIndex = 0;
                            // Finds the GoodCRC for the tester's VDM. The gap is measured from the
                            // end of that GoodCRC, not from the VDM itself.
                            PDMessage msgGetRecvd = objHelperclass.VerifyGoodCRCresponse(objPDMsg, MsgType.Vdm, msgGetMsg.MsgInd, true, out iIndex, out bTesterMsg);

                            // The gap runs from GoodCRC stop to the interrupting message's start,
                            // converted to microseconds. Example: 0.00002 s becomes 20 us.
                            double dInterframeGap = msgGetSkResp.dStartTime - msgGetRecvd.dStopTime;
                            dInterframeGap *= GlobalConstants.ConvSecsToMicroSecs;//to us

                            double dInterframeRange = dInterFrameGap_Delay_Max;

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "#VDM_U_E17: Interframe gap delay " + dInterframeGap.ToString("#0.###") + "us");

                            // The lower bound is exclusive and the upper is inclusive. A gap of 0
                            // or less, meaning overlapping or out-of-order timestamps, also counts
                            // as a tester timing problem.
                            if (dInterframeGap > 0 && dInterframeGap <= dInterframeRange)
                            {
                                // Get the reponse to discover id we sent now
                                valMsgSeq = new ValidateMsgSeq(vdmCmd_Inter, VDM_CMD_Type.Initiator, true, 0, sopType);
                                // The true flag makes this return the DUT-initiated answer that
                                // follows the interrupting command.
                                msgGetMsg = objHelperclass.GetPDMsgResponseFromList(objPDMsg, msgGetSkResp.MsgInd + 1, valMsgSeq,
                                                                                                out iTesterIndex, true);

                                if (iTesterIndex != -1)// -1 indicate that no goodCRC is seceived
                                {
                                    if (msgGetMsg != null)
                                    {
                                        testObj.MapPacketDetails(msgGetMsg, testObj);
                                        // Either ACK or NAK for the interrupting command passes;
                                        // an answer for any other command, or another response
                                        // type, fails.
                                        if (msgGetMsg.vdmCmd == vdmCmd_Inter && (msgGetMsg.vdmCmdType == VDM_CMD_Type.Responder_ACK ||
                                            msgGetMsg.vdmCmdType == VDM_CMD_Type.Responder_NAK))
                                            testObj.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("Unexpected response from DUT for " + vdmCmd_Inter.DeclaredName());
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to respond for" + vdmCmd_Inter.DeclaredName() + " .Case:" + vdmCmd.DeclaredName());
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT failed to send goodCRC for interframe gap vendor defined packets");
                                }
                            }
                            else
                            {
                                // The interruption came outside the allowed window, so the case is
                                // Incomplete. Both the expected limit and the measured gap go into
                                // the description.
                                testObj.UpdateTestResult(TestResult.Incomplete);
                                testObj.UpdateTestDesc("Tester's interframe gap delay. Exp: " + dInterframeRange.ToString("#0.###") + "us. Obtained " + dInterframeGap.ToString("#0.###") + "us ");
                            }
                        }
                        else
                        {
                            // The message after the VDM was not the interrupting initiator, so the
                            // tester's sequence is at fault.
                            testObj.UpdateTestResult(TestResult.Incomplete);
                            testObj.UpdateTestDesc("Tester initiated unexpected message");
                        }
                    }
                    else
                    {
                        // No message followed the tester's VDM at all.
                        testObj.UpdateTestResult(TestResult.Incomplete);
                        testObj.UpdateTestDesc("Tester failed to initiate " + vdmCmd_Inter.DeclaredName() + " - within interframe gap delay for " + vdmCmd.DeclaredName());
                    }

                    // This runs whatever the outcome above. It searches from just after the
                    // interrupted VDM for an ACK to it, and the DUT is expected to drop the
                    // interrupted request.
                    valMsgSeq = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.Responder_ACK, true, 0, sopType);
                    msgGetSkResp = objHelperclass.Get_VDM_Message(objPDMsg, valMsgSeq, sopType, null, iPrevInd);
                    if (msgGetSkResp != null)
                    {
                        testObj.MapPacketDetails(msgGetSkResp, testObj);
                        iPrevInd = msgGetSkResp.MsgInd;
                        // An ACK to the interrupted command is a Fail, given in addition to any
                        // verdict already set above.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT responded for " + vdmCmd.DeclaredName());
                    }
                    else
                    {
                        // No ACK to the interrupted command adds a Pass; how it combines with an
                        // earlier verdict is up to UpdateTestResult.
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Tester failed to send " + vdmCmd.DeclaredName());
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the caller goes on even if a lookup above
                // returned null and was then used.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "DeterministicTestEngine->Val_TD_PD_VDMU_E17_Sub() " + ex);
            }
        }

        #endregion
    }
}
