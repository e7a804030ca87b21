/*
 * Checks captured USB PD message lists for request/response pairs and their GoodCRC
 * acknowledgements, walks the Source_Capabilities, Request, Accept, PS_RDY contract sequence, and
 * reads sampled waveform chunks for VBUS level, threshold crossings and min/max values.
 * Validate_PDC_Tester drives the contract check. It calls MessageIdValidation first, then at each
 * stage uses VerifyGoodCRCresponse to find the acknowledgement and skipTiming_msgsinPDC to step
 * past SINK_TX_NG/SINK_TX_OK indications, and hands off to ValidateUnexpectedMessages when an
 * expected message is missing. Results go into the shared PDTestResult: result, description and
 * RetStatus. Several lookups write the matched list position into the PDMessage's MsgInd, so the
 * list entries themselves carry the index. Each method catches exceptions, logs them through the
 * framework debug logger and returns a fallback value.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FlirLive = Flir.Atlas.Live;
using BeltaRex;
using TestCaseHelper;
using System.Windows;
using NorveVo;

namespace USB_PDModule
{
    public partial class Rev3Helper
    {
        #region functions to Validate if Msg GoodCrc has been sent in response to a msg

        /// <summary>
        /// this function to verify the presence of GoodCrc reponse
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="msgtype"></param>
        /// <param name="msgInd"></param>
        /// <param name="Istestermsg"></param>
        /// <param name="GoodCrcmsgInd"></param>
        /// <param name="IsGoodCRCfound"></param>
        /// <returns></returns>
        public PDMessage VerifyGoodCRCresponse(List<PDMessage> msgList, MsgType msgtype, int msgInd, bool Istestermsg, out int GoodCrcmsgInd, out bool IsGoodCRCfound, bool bSeekLastOcc = true)
        {
            // Scans forward from msgInd for a message of msgtype sent by the side given by
            // Istestermsg, and judges it only by the entry right after it. With bSeekLastOcc set,
            // a run of the same type is stepped over, so the last copy is the one checked. A
            // SOFT_RESET, CTRL_REJECT or CTRL_NOT_SUPPORTED there is returned with IsGoodCRCfound
            // false. A GOODCRC there is returned with the flag set. Example: [SOURCE_CAP,
            // SOURCE_CAP, GOODCRC] from index 0 skips i=0, matches at i=1 and returns the GOODCRC
            // with GoodCrcmsgInd = 2.
            PDMessage packmsgDetail = null;
            // The out values are set before the scan, so a caller sees -1 and false whenever no
            // response is matched or an exception occurs.
            GoodCrcmsgInd = -1;
            IsGoodCRCfound = false;

            try
            {
                // Any other successor type leaves the loop running, so a later copy of the message
                // can still match.
                for (int i = msgInd; i < msgList.Count; i++)
                {
                    if ((msgList[i].msgType == msgtype) && (msgList[i].IsTesterMsg == Istestermsg))
                    {
                        // The message's successor is the only candidate response, so a match at
                        // the last position of the list can never produce a result.
                        if ((i + 1) < msgList.Count)
                        {
                            if ((msgList[i + 1].msgType == msgtype) && bSeekLastOcc)
                            {
                                //pd negotiation seq can have repeated request/response msgs, should verify the repeated msg for goodcrc
                                continue;
                            }
                            else if ((msgList[i + 1].msgType == MsgType.SINK_TX_NG) || (msgList[i + 1].msgType == MsgType.SINK_TX_OK))
                            {
                                //collision avoidance indications following the msg are not a response
                                continue;
                            }
                            else if ((msgList[i + 1].msgType == MsgType.SOFT_RESET || msgList[i + 1].msgType == MsgType.CTRL_REJECT) || msgList[i + 1].msgType == MsgType.CTRL_NOT_SUPPORTED)
                            {
                                // found a valid response type
                                packmsgDetail = msgList[i + 1];
                                // MsgInd is written on the list's own PDMessage object, so the
                                // stored index stays on that entry for any later reader.
                                packmsgDetail.MsgInd = i + 1;
                                break;
                            }
                            else if (msgList[i + 1].msgType == MsgType.GOODCRC)
                            {
                                // The GOODCRC's sender is not compared with Istestermsg; any
                                // GOODCRC directly after the message is accepted as its
                                // acknowledgement.
                                IsGoodCRCfound = true;
                                packmsgDetail = msgList[i + 1];
                                packmsgDetail.MsgInd = i + 1;
                                GoodCrcmsgInd = i + 1;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception drops any response found so far; the caller then sees null exactly
                // as if nothing had matched.
                packmsgDetail = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{nameof(Rev3Helper)} :{nameof(VerifyGoodCRCresponse)}()-> ", ex);
            }
            return packmsgDetail;
        }





        /// <summary>
        /// VDM response check is different from normal message vdm response is vdm ack or naks
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="vdmcmd"></param>
        /// <param name="vdmcmdType"></param>
        /// <param name="msgInd"></param>
        /// <param name="Istestermsg"></param>  (if tester sends msg then Istestermsg will be true.
        /// <param name="GoodCrcmsgInd"></param> index of Goodcrc message index in msglist
        /// <param name="IsGoodCRCfound"></param> out variable to indicate if goodcrc msg is found.
        /// <returns></returns>
        public PDMessage VerifyVDMGoodCRCresponse(List<PDMessage> msgList, VDM_CMD vdmcmd, VDM_CMD_Type vdmcmdType, int msgInd, bool Istestermsg, out int GoodCrcmsgInd, out bool IsGoodCRCfound)
        {
            // Uses the same forward scan as VerifyGoodCRCresponse but matches on vdmCmd and
            // vdmCmdType instead of msgType. Repeats are always stepped over because there is no
            // flag, and SINK_TX indications are not skipped. The returned message does not get
            // MsgInd set, so callers locate the acknowledgement through GoodCrcmsgInd. Example: an
            // ACK for the requested command at 10 followed by GOODCRC at 11 returns entry 11 with
            // IsGoodCRCfound true.
            PDMessage packmsgDetail = null;
            GoodCrcmsgInd = -1;
            IsGoodCRCfound = false;
            try
            {
                for (int i = msgInd; i < msgList.Count; i++)
                {
                    // The sender filter applies only to the VDM message itself; the entry after it
                    // is matched by type alone.
                    if ((msgList[i].vdmCmd == vdmcmd) && (msgList[i].vdmCmdType == vdmcmdType) && (msgList[i].IsTesterMsg == Istestermsg))
                    {
                        if ((i + 1) < msgList.Count)
                        {
                            // An identical VDM command and type right after it is taken as a
                            // retry, so the check moves on to that later copy.
                            if ((msgList[i + 1].vdmCmd == vdmcmd) && (msgList[i + 1].vdmCmdType == vdmcmdType))
                            {
                                //pd negotiation seq can have repeated request/response msgs, should verify the repeated msg for goodcrc
                                continue;
                            }
                            else if (msgList[i + 1].msgType == MsgType.SOFT_RESET || msgList[i + 1].msgType == MsgType.CTRL_REJECT || msgList[i + 1].msgType == MsgType.CTRL_NOT_SUPPORTED)
                            {
                                // found a valid response type
                                packmsgDetail = msgList[i + 1];
                                // For a reject or soft reset the GoodCRC outputs stay at -1 and
                                // false, which tells the caller that the peer answered without
                                // acknowledging.
                                break;
                            }
                            else if (msgList[i + 1].msgType == MsgType.GOODCRC)
                            {
                                IsGoodCRCfound = true;
                                packmsgDetail = msgList[i + 1];
                                GoodCrcmsgInd = i + 1;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                packmsgDetail = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{nameof(Rev3Helper)} :{nameof(VerifyVDMGoodCRCresponse)}()-> ", ex);
            }
            return packmsgDetail;
        }
        /// <summary>
        /// Validate any unexpected request for source and sink family
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="msglist">Msg capture list</param>
        /// <param name="Msgindex">Current message list index id which needs to be validated.</param>
        /// <returns></returns>
        public bool ValidateUnexpectedMessages(PDTestResult testObj, List<PDMessage> msglist, int Msgindex)
        {
            // Called by Validate_PDC_Tester at each stage where the next expected contract message
            // is not there. When the entry at Msgindex is a SOFT_RESET, its details are mapped
            // onto testObj and the result and description are overwritten. For any other type the
            // result is left as it was. Whatever the type, RetStatus ends up marked as failed with
            // a rerun requested. The returned bool is false on every path, and the caller does not
            // read it.
            bool Ret = false;
            try
            {
                PDMessage Prevmsg = null;
                PDMessage PrevPrevmsg = null;
                if (((Msgindex - 2) >= 0))
                {
                    if ((msglist.Count - 2) > 0)
                    {
                        Prevmsg = msglist[Msgindex - 1];
                        PrevPrevmsg = msglist[Msgindex - 2]; // for Reject msgs we may receive message earlier then requested msg.
                    }
                }
                else if (((Msgindex - 1) >= 0))
                {
                    if ((msglist.Count - 1) > 0)
                    {
                        Prevmsg = msglist[Msgindex - 1];
                    }
                }
                // A soft reset counts as the peer restarting the exchange rather than as a device
                // failure, so the result is set to Pass while the rerun flags below force the
                // negotiation to be run again.
                if (msglist[Msgindex].msgType == MsgType.SOFT_RESET)
                {
                    //Map msg details to test object
                    testObj.MapPacketDetails(msglist[Msgindex], testObj, null, false, "");
                    testObj.UpdateTestResult(TestResult.Pass);
                    testObj.UpdateTestDesc("Unexpected message encountered in PD-contact sequence", descAppend: false);
                }

                // Set after the type check, so the rerun request applies to every message type,
                // not only the soft reset.
                testObj.RetStatus.Status = false;
                testObj.RetStatus.ReqRerun = true;// should re-run the negotiation
            }
            catch (Exception ex)
            {
                Ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"USBPD :Validate_PDC_TesterSNK()-> ", ex);
            }
            return Ret;
        }
        /// <summary>
        /// this function to validate the generic PDC validation including GodCRC responses from the tester/DUT (as neede)
        /// </summary>
        /// <param name="testObj"></param> onbject of PD
        /// <param name="msglist"></param> protocol capture msg list
        /// <param name="testerMode"></param> tester sink/source mode
        /// <param name="ValidationStartMsgInd"></param> start index to step PDC validation
        /// <param name="ValidationStopMsgInd"></param> Stop index to step PDC validation
        /// <param name="IsPD3Validate">true for UFP/DFP (extended msgs like EPR-Adv/ Ext msgs & port priority role msgs) </param>
        /// <returns></returns>
        public int Validate_PDC_Tester(PDTestResult testObj, List<PDMessage> Msglist, ControllerConfigEnum testerMode, int ValidationStartMsgInd, int ValidationStopMsgInd, bool IsPD3Validate = false)
        {
            // Looks in the range [ValidationStartMsgInd, ValidationStopMsgInd) for a
            // Source_Capabilities from the source side. From there it follows the chain: GoodCRC,
            // Request from the other side, GoodCRC, Accept, GoodCRC, PS_RDY, GoodCRC. Each stage
            // validates the header (the Rev3 or the Rev2 routine, chosen by IsPD3Validate), resets
            // testObj and looks up the acknowledgement. Request and Accept are also timed against
            // the preceding acknowledgement. Only a GoodCRC after PS_RDY sets bIsContactPtfound;
            // without it the method ends in Fail. It returns the index of the Source_Capabilities
            // where the chain last started, or 0 if none started.
            int iIndex = 0;
            bool bIsContactPtfound = false;
            try
            {
                // The defaults are for a tester acting as sink: Source_Capabilities, Accept and
                // PS_RDY come from the DUT (IsTesterMsg false) and the Request comes from the
                // tester. Source mode swaps both flags.
                bool IstestermsgReq = false;
                bool IstestermsgAccep = true;
                int iGcrcInd = 0;
                bool IsGoodCRCfound = false;
                PDSecTest SecTest;

                if (testerMode == ControllerConfigEnum.Source)
                {
                    IstestermsgReq = true;
                    IstestermsgAccep = false;
                }
                // A stop index past the end is clamped to Count so the loop never reads past the
                // capture; a smaller stop index is kept as given.
                if (ValidationStopMsgInd > Msglist.Count) ValidationStopMsgInd = Msglist.Count;

                //Set message id check before processing the negotiation, it will internally increment it.
                MessageIdValidation(testObj, Msglist);

                // if start index is equal to stop index skip check
                bool bPostError = false;
                #region contactt point detection - 
                SecTest = new PDSecTest("Vbus Range check", "", TestResult.Invalid);

                // An empty range never enters the loop, so bPostError stays set and the check
                // after the loop reports Fail.
                if (ValidationStartMsgInd == ValidationStopMsgInd)
                    bPostError = true;

                // Every message in the range is mapped onto testObj before its type is tested, so
                // the last mapped packet is what the result shows if no chain starts.
                for (int i = ValidationStartMsgInd; i < ValidationStopMsgInd; i++)
                {
                    PDMessage msgDetail = Msglist[i];
                    //Map msg details to test object
                    testObj.MapPacketDetails(msgDetail, testObj, null, false, "");
                    if (msgDetail.msgType == MsgType.SOURCE_CAP)
                    {
                        // These success flags are provisional. Failure branches and the final
                        // bIsContactPtfound check overwrite them.
                        testObj.RetStatus.Status = true;
                        testObj.RetStatus.ReqRerun = false;
                        iIndex = i;
                        testObj.ProtCaptureIndex = msgDetail.ActualGlobalIndex;

                        // A Source_Capabilities at the very end of the capture has no room for a
                        // response, so the method fails at once without requesting a rerun.
                        if (!((i + 1) < Msglist.Count))
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.", descAppend: false);
                            testObj.RetStatus.Status = false;
                            testObj.RetStatus.ReqRerun = false;
                            return iIndex;
                        }
                        // The chain starts only at a Source_Capabilities from the expected side
                        // whose next entry is not another Source_Capabilities. In a run of repeats
                        // at 3, 4 and 5, only i=5 starts it.
                        if ((msgDetail.IsTesterMsg == IstestermsgReq) && (Msglist[i + 1].msgType != msgDetail.msgType))
                        {
                            bPostError = false;

                            //Validate msg header
                            if (IsPD3Validate)
                            {
                                // A SPEC_REV header value of 1 is treated as a Rev 2.0 device. PD3
                                // checks then return NotApplicable at once, and that return
                                // bypasses the final Fail check.
                                PDOData headerData = UsbPDHelper.GetHeaderDetails(msgDetail.Header, msgDetail.sopType, msgDetail.msgType);
                                PDOElement specRevElement = null;
                                UsbPDHelper.TryGetHeaderMsgElement(headerData, PDOEnum.SPEC_REV, out specRevElement);
                                if (specRevElement.ParamValue == 1)
                                {
                                    testObj.UpdateTestResult(TestResult.NotApplicable);
                                    testObj.UpdateTestDesc("PD3 test cases Not_Applicable to PD Rev2.0 DUT", descAppend: false);
                                    testObj.RetStatus.Status = false;
                                    testObj.RetStatus.ReqRerun = false;
                                    return iIndex;
                                }
                                Validate_MsgHeader(testObj, msgDetail, Port_Power_Role.Source, PD_PORT_Type.SINK, false, false, false);
                            }
                            else
                                Validate_MsgHeader_Rev2(testObj, msgDetail, msgDetail.PdoList.Count, msgDetail.msgID, Port_Power_Role.Source, PD_PORT_Type.SINK);
                            testObj.Reset();
                            //Check if GoodCrc is sent in response to source cap msg.
                            PDMessage SourcCapPacket = VerifyGoodCRCresponse(Msglist, MsgType.SOURCE_CAP, i, IstestermsgReq, out iGcrcInd, out IsGoodCRCfound);
                            // SourcCapPacket is the GOODCRC entry that VerifyGoodCRCresponse
                            // returns, not the Source_Capabilities itself. Later timing checks
                            // measure from it.
                            if (IsGoodCRCfound)
                            {
                                testObj.MapPacketDetails(SourcCapPacket, testObj, null, false, "");

                                if ((iGcrcInd + 1) < Msglist.Count)
                                {
                                    // The entry after the acknowledgement is taken as the expected
                                    // Request, after stepping past collision-avoidance
                                    // indications. Example: GOODCRC at 6, SINK_TX_OK at 7 and
                                    // REQUEST at 8 give skipTiming_msgsinPDC(7) = 8.
                                    msgDetail = Msglist[skipTiming_msgsinPDC(Msglist, iGcrcInd + 1)];
                                    if (msgDetail.msgType == MsgType.REQUEST)
                                    {
                                        iIndex = i;

                                        if (IsPD3Validate)
                                        {
                                            PDOData reqHeaderData = UsbPDHelper.GetHeaderDetails(msgDetail.Header, msgDetail.sopType, msgDetail.msgType);
                                            PDOElement reqSpecRevElement = null;
                                            UsbPDHelper.TryGetHeaderMsgElement(reqHeaderData, PDOEnum.SPEC_REV, out reqSpecRevElement);
                                            // The Request's own header is checked too, so a Rev
                                            // 2.0 sink answering a Rev 3 source also makes the
                                            // test NotApplicable.
                                            if (reqSpecRevElement.ParamValue == 1)
                                            {
                                                testObj.UpdateTestResult(TestResult.NotApplicable);
                                                testObj.UpdateTestDesc("PD3 test cases Not_Applicable to 2.0 DUT", descAppend: false);
                                                testObj.RetStatus.Status = false;
                                                testObj.RetStatus.ReqRerun = false;
                                                return iIndex;
                                            }
                                        }

                                        // A later entry must exist to test whether the Request is
                                        // repeated; if it does not, the method fails without a
                                        // rerun.
                                        if (!((iGcrcInd + 2) < Msglist.Count))
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.", descAppend: false);
                                            testObj.RetStatus.Status = false;
                                            testObj.RetStatus.ReqRerun = false;
                                            return iIndex;
                                        }
                                        // The Request must come from the side opposite the
                                        // Source_Capabilities sender, and it must not be followed
                                        // by another message of its type.
                                        if ((msgDetail.IsTesterMsg != IstestermsgReq) && (Msglist[iGcrcInd + 2].msgType != msgDetail.msgType))
                                        {
                                            bPostError = false;

                                            //Validate msg header
                                            if (IsPD3Validate)
                                                Validate_MsgHeader(testObj, msgDetail, Port_Power_Role.Sink, PD_PORT_Type.SOURCE, false, false, false);
                                            else
                                                Validate_MsgHeader_Rev2(testObj, msgDetail, msgDetail.PdoList.Count, msgDetail.msgID, Port_Power_Role.Sink, PD_PORT_Type.SOURCE);
                                            testObj.Reset();
                                            //Check if GoodCrc is sent in response to request msg.
                                            PDMessage RequestPacket = VerifyGoodCRCresponse(Msglist, MsgType.REQUEST, i, IstestermsgAccep, out iGcrcInd, out IsGoodCRCfound);

                                            // Measures the Request's response time from the
                                            // Source_Capabilities acknowledgement found above,
                                            // with the remaining arguments passed through
                                            // unchanged.
                                            ValidateResponseTime_Msgpck(testObj, SourcCapPacket, msgDetail, 15, -1);

                                            // The search above starts again at i and overwrites
                                            // iGcrcInd, so from here on iGcrcInd points at the
                                            // Request's acknowledgement.
                                            if (IsGoodCRCfound)
                                            {
                                                //Validate response

                                                testObj.MapPacketDetails(RequestPacket, testObj, null, false, "");

                                                if ((iGcrcInd + 1) < Msglist.Count)
                                                {
                                                    msgDetail = Msglist[skipTiming_msgsinPDC(Msglist, iGcrcInd + 1)];

                                                    // The Accept is located in the same way: the first
                                                    // entry after the Request's GoodCRC that is not a
                                                    // SINK_TX indication.
                                                    if (msgDetail.msgType == MsgType.ACCEPT)
                                                    {
                                                        //Map msg details to test object
                                                        testObj.MapPacketDetails(msgDetail, testObj, null, false, "");
                                                        iIndex = i;

                                                        if (!((iGcrcInd + 2) < Msglist.Count))
                                                        {
                                                            testObj.UpdateTestResult(TestResult.Fail);
                                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.", descAppend: false);
                                                            testObj.RetStatus.Status = false;
                                                            testObj.RetStatus.ReqRerun = false;
                                                            return iIndex;
                                                        }
                                                        // The Accept must come from the same side as the
                                                        // Source_Capabilities, which is the source role.
                                                        if ((msgDetail.IsTesterMsg == IstestermsgReq) && (Msglist[iGcrcInd + 2].msgType != msgDetail.msgType))
                                                        {
                                                            bPostError = false;
                                                            //Validate msg header
                                                            if (IsPD3Validate)
                                                                Validate_MsgHeader(testObj, msgDetail, Port_Power_Role.Source, PD_PORT_Type.SINK, false, true, false);
                                                            else
                                                                Validate_MsgHeader_Rev2(testObj, msgDetail, msgDetail.PdoList.Count, msgDetail.msgID, Port_Power_Role.Source, PD_PORT_Type.SINK);
                                                            // The Accept search starts from the
                                                            // Source_Capabilities index, but the type filter
                                                            // means only Accept messages from the source side
                                                            // can match.
                                                            PDMessage AcceptPacket = VerifyGoodCRCresponse(Msglist, MsgType.ACCEPT, i, IstestermsgReq, out iGcrcInd, out IsGoodCRCfound);

                                                            // The Accept's response time is measured from the
                                                            // Request's acknowledgement packet.
                                                            ValidateResponseTime_Msgpck(testObj, RequestPacket, msgDetail, 15, -1);
                                                            testObj.Reset();
                                                            if (IsGoodCRCfound)
                                                            {
                                                                //Validate Psrdy response
                                                                if ((iGcrcInd + 1) < Msglist.Count)
                                                                {
                                                                    // PS_RDY is taken from the first non-indication
                                                                    // entry after the Accept's GoodCRC. That entry is
                                                                    // mapped before its type is known, so testObj shows
                                                                    // it even when it is unexpected.
                                                                    msgDetail = Msglist[skipTiming_msgsinPDC(Msglist, iGcrcInd + 1)]; // skip timing check
                                                                    testObj.MapPacketDetails(msgDetail, testObj, null, false, "");
                                                                    if (msgDetail.msgType == MsgType.PS_RDY)
                                                                    {
                                                                        iIndex = i;

                                                                        if (!((iGcrcInd + 2) < Msglist.Count))
                                                                        {
                                                                            testObj.UpdateTestResult(TestResult.Fail);
                                                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify protocol capture and re-run, if required.", descAppend: false);
                                                                            testObj.RetStatus.Status = false;
                                                                            testObj.RetStatus.ReqRerun = false;
                                                                            return iIndex;
                                                                        }
                                                                        if ((msgDetail.IsTesterMsg == IstestermsgReq) && (Msglist[iGcrcInd + 2].msgType != msgDetail.msgType))
                                                                        {
                                                                            bPostError = false;
                                                                            //Validate msg header
                                                                            if (IsPD3Validate)
                                                                                Validate_MsgHeader(testObj, msgDetail, Port_Power_Role.Source, PD_PORT_Type.SINK, false, true, true);
                                                                            else
                                                                                Validate_MsgHeader_Rev2(testObj, msgDetail, msgDetail.PdoList.Count, msgDetail.msgID, Port_Power_Role.Source, PD_PORT_Type.SINK, true);
                                                                            // Only a GoodCRC right after PS_RDY confirms the
                                                                            // contract. The loop index jumps to that
                                                                            // acknowledgement and the loop exits, so later
                                                                            // Source_Capabilities in the range are never
                                                                            // examined.
                                                                            PDMessage Psrdy = VerifyGoodCRCresponse(Msglist, MsgType.PS_RDY, i, IstestermsgReq, out iGcrcInd, out IsGoodCRCfound);
                                                                            bIsContactPtfound = IsGoodCRCfound;
                                                                            i = iGcrcInd;
                                                                            break;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // An unexpected message flags a rerun, and the outer
                                                                        // loop moves on to i+1, where a later
                                                                        // Source_Capabilities in the range can start the
                                                                        // chain again.
                                                                        ValidateUnexpectedMessages(testObj, Msglist, i);
                                                                    }
                                                                }
                                                                else
                                                                    bPostError = true;
                                                            }
                                                            else
                                                            {
                                                                ValidateUnexpectedMessages(testObj, Msglist, i);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ValidateUnexpectedMessages(testObj, Msglist, i);
                                                    }
                                                }
                                                else
                                                    bPostError = true;
                                            }
                                            else
                                            {
                                                ValidateUnexpectedMessages(testObj, Msglist, i);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ValidateUnexpectedMessages(testObj, Msglist, i);
                                    }
                                }
                                else
                                    bPostError = true;
                            }
                            else
                            {
                                // A missing Source_Capabilities acknowledgement is handled like an
                                // unexpected message. Scanning continues from the next index.
                                ValidateUnexpectedMessages(testObj, Msglist, i);
                            }
                        }
                    }
                }
                #endregion
                // bPostError is only set by an empty range, or when an acknowledgement is the
                // final entry of the capture and nothing follows it.
                if (bPostError)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("PD contract negotiation failed: Could not find expected messages, verify setup and re-run.", descAppend: false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"USBPD :Validate_PDC_TesterSNK()-> ", ex);
            }
            // This runs after the try/catch, so an exception also ends up here. Every path that
            // did not confirm PS_RDY's GoodCRC ends as Fail with no rerun, overriding the Pass and
            // rerun that ValidateUnexpectedMessages may have set. Only the early returns skip this
            // step.
            if (!bIsContactPtfound)
            {
                testObj.UpdateTestResult(TestResult.Fail);
                testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify protocol capture and confirm the failure", descAppend: false);
                testObj.RetStatus.Status = false;
                testObj.RetStatus.ReqRerun = false;
            }
            return iIndex;
        }

        /// <summary>
        /// not all status messages will be timed based on message external requirements few msgs and statuses has to be ignored 
        /// to continue to check peer capability requirements
        /// </summary>
        /// <param name="msglist"></param>
        /// <param name="startInd"></param>
        /// <returns></returns>
        public int skipTiming_msgsinPDC(List<PDMessage> msglist, int startInd)
        {
            // Returns the first index at or after startInd whose type is neither SINK_TX_NG nor
            // SINK_TX_OK. Example: types SINK_TX_OK, SINK_TX_NG, ACCEPT at 4, 5, 6 and startInd 4
            // give 6. If every remaining entry is an indication, or startInd is at or past Count,
            // startInd itself comes back.
            int nextreqMsgLastGcrcInd = startInd;
            try
            {
                for (int k = startInd; k < msglist.Count; k++)
                {
                    if (msglist[k].msgType == MsgType.SINK_TX_NG || msglist[k].msgType == MsgType.SINK_TX_OK)
                    {
                        // check ignore timing of msgs which has external timing requirements so we can continue to look through msgs to validate the peer's message capabilities
                    }
                    else
                    {
                        return k;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"USBPD :skipTiming_msgsinPDC()-> ", ex);
            }
            return nextreqMsgLastGcrcInd;
        }

        public bool validata_VBUS(DataStreamService protDec, double pdcVolt)
        {
            // Passes only when no sample of the waveform stored under key 3 of
            // dictBrivatraWmfSignalData lies below pdcVolt minus 0.5. Example: pdcVolt 5.0 gives a
            // threshold of 4.5, and one sample at 4.4 fails the check. When that key is absent, no
            // samples are compared and the result is true. The whole buffer is always scanned,
            // even after a failing sample.
            bool ret = false;
            try
            {
                pdcVolt = pdcVolt - 0.5;
                bool IsVbusCheckFail = false;

                BRIVATRAWfm VBUS;
                if (protDec.dictBrivatraWmfSignalData.TryGetValue(3, out VBUS))
                {
                    // ReadWaveform is called before DataChunkBuffer is read, so the samples
                    // compared are the ones that call loaded.
                    VBUS.ReadWaveform();
                    for (int k = 0; k < VBUS.DataChunkBuffer.Length; k++)
                    {
                        if (VBUS.DataChunkBuffer[k] < pdcVolt)
                        {
                            IsVbusCheckFail = true;
                        }
                    }
                }
                if (!IsVbusCheckFail)
                    ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"SourceTestsRev3->validata_VBUS()" + ex);
            }
            return ret;
        }

        //Function to validate the Vbus voltage for SRC power profile
        public bool validata_VBUS()
        {
            bool ret = false;
            try
            {
            }
            catch (Exception ex)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"SourceTestsRev3->validata_VBUS()" + ex);
            }
            return ret;
        }
        public void MessageIdValidation(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {
                // Walks the whole capture with two rolling counters: MsgCountId for tester
                // messages and DFPMsgCountId for the others. A counter advances only when a
                // non-GoodCRC message carries exactly the ID that counter expects and the next
                // entry is of a different type. SOFT_RESET and CTRL_REJECT reset both counters to
                // 0.
                int MsgCountId = 0;

                // if is msg id uncern, it should increament until 7 anf should return to 0 then
                int DFPMsgCountId = 0;
                bool IsGCF = false;
                bool IsTesterMsg = false;

                int chncloseinqry_ind = 0;


                MsgType type = MsgType.NULL;
                for (int index = 0; index < msglist.Count; index++)
                {

                    // Each counter is wrapped from 8 back to 0 before the message is examined, so
                    // expected IDs cycle 0 to 7 like the 3-bit PD MessageID.
                    if (MsgCountId > 7)
                        MsgCountId = 0;

                    if (DFPMsgCountId > 7)
                        DFPMsgCountId = 0;

                    type = msglist[index].msgType;

                    if (type == MsgType.GOODCRC)
                    {
                        IsGCF = true;
                    }

                    if (msglist[index].IsTesterMsg)
                    {
                        IsTesterMsg = true;
                    }

                    #region msg ids- required to increase

                    if (IsGCF)
                    {
                        if (IsTesterMsg)
                        {
                            if (msglist[index].msgID == (DFPMsgCountId - 1))
                            { }
                            else
                            { }
                        }
                        else
                        {
                            if (msglist[index].msgID == (MsgCountId - 1))
                            { }
                            else
                            { }
                        }
                    }
                    #endregion

                    else
                    {
                        // A soft reset or reject restarts ID numbering on both sides; the message
                        // itself is not counted.
                        if (type == MsgType.SOFT_RESET || type == MsgType.CTRL_REJECT)
                        {
                            MsgCountId = 0;
                            DFPMsgCountId = 0;
                            continue;
                        }

                        chncloseinqry_ind = index + 1;
                        if (chncloseinqry_ind < msglist.Count)
                        {

                            // A message followed directly by the same type counts as a retry, so
                            // only the last copy of a run advances a counter. The final entry of
                            // the list never advances one because it has no successor.
                            if (type == msglist[chncloseinqry_ind].msgType)
                                continue;

                            #region msg ids- required to increase
                            if (IsTesterMsg)
                            {
                                // A mismatching ID leaves the counter as it is. Example: with the
                                // counter at 2, a tester message with ID 2 moves it to 3; a
                                // following tester message with ID 5 leaves it at 3.
                                if (msglist[index].msgID == MsgCountId)
                                {
                                    MsgCountId++;
                                }
                            }
                            else
                            {
                                if (msglist[index].msgID == DFPMsgCountId)
                                {
                                    DFPMsgCountId++;
                                }
                            }
                            #endregion
                        }
                    }

                    IsTesterMsg = false;
                    IsGCF = false;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{nameof(Rev3Helper)} :{nameof(MessageIdValidation)}()-> ", ex);
            }
        }

        /// <summary>
        /// Gets the first occurance of the message with the given message type from the given message list.
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="iStInd"></param>
        /// <param name="msgDetail"></param>
        /// <param name="iGcrcInd"></param>
        /// <param name="IsPeerResponseExp"> this bool is used so base on Peer Response direction we will look for response ( if its from Peer )</param>
        /// <param name="bIsGodCRCExp"></param>
        /// <returns></returns>
        public PDMessage GetPDMsgResponseFromList(List<PDMessage> msgList, int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd, bool IsPeerResponseExp = true, bool bIsGodCRCExp = true)
        {
            // Scans from iStInd for the reply to the request described by msgDetail. SINK_TX
            // indications and entries whose category is not ControlMsg are skipped, so only
            // control messages can be returned. A GoodCRC from the side opposite
            // msgDetail.IstesterMsg sets gcrc and records iGcrcInd. A message from the other side
            // is returned at once if it is CTRL_REJECT or SOFT_RESET; otherwise it is returned
            // only after a GoodCRC, or when bIsGodCRCExp is false. Example: GOODCRC from the DUT
            // at 12, then ACCEPT from the DUT at 13, for a tester request, returns the ACCEPT with
            // MsgInd 13 and iGcrcInd 12.
            PDMessage responsePackDetail = null;
            iGcrcInd = -1;
            try
            {
                int retry_count = 0;
                bool retry = false, gcrc = false;
                bool istesterMsgReq = msgDetail.IstesterMsg;
                // With IsPeerResponseExp false, the expected responder becomes the requester's own
                // side, while the GoodCRC test still uses msgDetail.IstesterMsg.
                if (!IsPeerResponseExp)
                {
                    istesterMsgReq = !msgDetail.IstesterMsg;
                }
                for (int i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage respmsgDetail = msgList[i];
                    if ((respmsgDetail.msgType == MsgType.SINK_TX_NG) || (respmsgDetail.msgType == MsgType.SINK_TX_OK))
                    {
                        //skip collision avoidance indications, they are not part of the response
                    }
                    else if (respmsgDetail.m_MsgCategory != MsgCatagory.ControlMsg)
                    {
                        //skip Data Msgs (if surprise PPS protection/GSA kind of msgs)
                    }
                    else if ((respmsgDetail.msgType == MsgType.GOODCRC) && (respmsgDetail.IsTesterMsg != msgDetail.IstesterMsg))
                    {
                        gcrc = true;
                        iGcrcInd = i;
                    }
                    else if (respmsgDetail.IsTesterMsg == istesterMsgReq)
                    {
                        // Once an acknowledgement has been seen, another message from the
                        // requesting side ends the search with no result, because a new exchange
                        // has begun.
                        if (gcrc)
                        {
                            break;
                        }
                        else
                        {
                            // request is sent so we need to look for response within a time window or response is sent to other request and i in midst of request seq.
                            if (msgDetail.IsMsgRetryEn)
                            {
                                // When retries are enabled, each requester-side message seen
                                // before any GoodCRC counts as a retry, and the search gives up
                                // when the count reaches m_TstrMsgRetryCnt.
                                retry = true;
                                retry_count++;
                                if (retry_count >= m_TstrMsgRetryCnt)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // looks like either response is not responded or new request is sent for different Msg seq interrupted in between current seq
                                break;
                            }
                        }
                    }
                    else
                    {
                        // a reject or soft reset ends the response search
                        if ((respmsgDetail.msgType == MsgType.CTRL_REJECT) || (respmsgDetail.msgType == MsgType.SOFT_RESET))
                        {
                            // Reject and soft reset are returned whether or not a GoodCRC came
                            // first, and so iGcrcInd may still be -1.
                            respmsgDetail.MsgInd = i;

                            responsePackDetail = respmsgDetail;
                            break;
                        }
                        else
                        {
                            // just to sync this gcrc indentification only
                            if (gcrc && (respmsgDetail.IsTesterMsg != istesterMsgReq))
                            {
                                respmsgDetail.MsgInd = i;
                                responsePackDetail = respmsgDetail;
                                break;
                            }
                            if (!bIsGodCRCExp)
                            {
                                //this is required in UUT case since Goodcrc might not be sent for vdm acks
                                respmsgDetail.MsgInd = i;
                                responsePackDetail = respmsgDetail;
                                break;
                            }
                            // Any other message from the responding side ends the search with
                            // null, so only the first such message is ever considered.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                responsePackDetail = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"ComplianceTest : {nameof(GetPDMsgResponseFromList)}() -> ", ex);
            }
            return responsePackDetail;
        }

        /// <summary>
        /// in PD Rev3.0 vdm command sequence response checking it mandatory that we look at vdm command 
        /// since we may receive NAK/busy or any command in a timer window
        /// </summary>
        /// <param name="msg_VDM"></param>
        /// <param name="vdmrsp"></param>
        /// <returns></returns>
        public PDMessage VDM_ResponseCheck(PDMessage msg_VDM, VDM_CMD_Type vdmrsp)
        {
            // Returns msg_VDM unchanged when its vdmCmdType equals vdmrsp and null otherwise, so a
            // reply of another type, such as a NAK or BUSY, is treated as no response. A null
            // input stays null.
            try
            {
                if (msg_VDM != null)
                {
                    if (msg_VDM.vdmCmdType != vdmrsp)
                    {
                        msg_VDM = null;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{MethodBase.GetCurrentMethod().Name}" + ex);
            }
            return msg_VDM;
        }

        /// <summary>
        /// Gets the first occurance of the message with the given message type from the given message list.
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="msgDetail"></param>
        /// <param name="iStartIndex"></param>
        /// <param name="bIsFirstOccurance"></param>
        /// <returns></returns>
        public PDMessage GetPDMsgFromList(List<PDMessage> msgList, ValidateMsgSeq msgDetail, int iStartIndex = 0, bool bIsFirstOccurance = false)
        {
            // Finds a message that matches msgDetail on sender, msgType and sopType, and also on
            // the VDM command when IsVDMmsg_Validating is set. By default a match counts as an
            // occurrence only when the next entry differs from it in both sender and type, and
            // occurrence number iOccurnInd (counted from 0) is returned with MsgInd set. Example:
            // with iOccurnInd 1 and qualifying matches at 3 and 7, index 3 is counted as 0 and
            // entry 7 is returned. With bIsFirstOccurance set, the first match that has a
            // successor is returned.
            PDMessage packmsgDetail = null;
            try
            {
                int iOccurrenceCnt = 0;
                // msgDetail.soptype is changed before the search, so a CTRL_REJECT target is only
                // matched on SOPrime.
                if (msgDetail.MsgTyp == MsgType.CTRL_REJECT)
                    msgDetail.soptype = SOP_TYPE.SOPrime;

                for (int i = iStartIndex; i < msgList.Count; i++)
                {
                    PDMessage msg = msgList[i];
                    if (msg.IsTesterMsg == msgDetail.IstesterMsg)
                    {
                        if ((msg.msgType == msgDetail.MsgTyp) && (msg.sopType == msgDetail.soptype))
                        {
                            if (msgDetail.IsVDMmsg_Validating)
                            {
                                // During VDM validation, non-VDM messages and VDM messages with a
                                // different command are skipped even when their type filter
                                // passed.
                                if (msg.msgType == MsgType.VDM_MSG)
                                {
                                    if (msgDetail.VdmInt != msg.vdmCmd)
                                        continue;
                                }
                                else
                                    continue;
                            }

                            if (((i + 1) < msgList.Count))
                            {
                                PDMessage nextMsgDetail = msgList[i + 1];
                                if (!bIsFirstOccurance)
                                {
                                    if ((nextMsgDetail.IsTesterMsg != msg.IsTesterMsg) && (nextMsgDetail.msgType != msg.msgType))
                                    {
                                        if (iOccurrenceCnt == msgDetail.iOccurnInd)
                                        {
                                            //Set index value
                                            msg.MsgInd = i;
                                            packmsgDetail = msg;
                                            break;
                                        }
                                        iOccurrenceCnt++;
                                    }
                                    else if ((msg.msgType == MsgType.CTRL_REJECT) || (msg.msgType == MsgType.CTRL_NOT_SUPPORTED))
                                    {
                                        //if interrupted by a reject msg we have to exit
                                        if ((nextMsgDetail.IsTesterMsg == msg.IsTesterMsg) && (nextMsgDetail.msgType == msg.msgType))
                                        {
                                            //even though we found the reject we may end up receiving the same reject msg if kept holding PID window for long so this has to ignored..!!
                                            continue;
                                        }

                                        //Set index value
                                        msg.MsgInd = i;
                                        packmsgDetail = msg;
                                        break;
                                    }
                                }
                                else
                                {
                                    //first occurance is enough

                                    //Set index value
                                    msg.MsgInd = i;
                                    packmsgDetail = msg;
                                    break;
                                }
                            }
                            else
                            {
                                // The last entry of the list has no successor to compare, so it is
                                // counted as an occurrence without the successor test.
                                if (iOccurrenceCnt == msgDetail.iOccurnInd)
                                {
                                    //Set index value
                                    msg.MsgInd = i;
                                    packmsgDetail = msg;
                                    break;
                                }
                                iOccurrenceCnt++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                packmsgDetail = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"ComplianceTest : {nameof(GetPDMsgFromList)}() -> ", ex);
            }
            return packmsgDetail;
        }

        /// <summary>
        /// get request pkt from CC-LINE
        /// </summary>
        /// <param name="ccLineMsgList"></param> CC_line msg list
        /// <param name="previousRequestIndex"></param> to start looking for request after
        /// <param name="requestedVolt"></param> requested voltage in decimal
        /// <param name="iPdoIndex"></param> decimal, since we are looking for a PPS msg with tester DPM starts at 1;
        /// <param name="requestedCrnt"></param> requested current in decimal simpldy like 2000, NOT 2000
        /// <returns></returns>
        public int GetApdoRequestPacket(List<PDMessage> ccLineMsgList, int previousRequestIndex, uint requestedVolt, int iPdoIndex, uint requestedCrnt)
        {
            // Returns the index of the first tester-sent REQUEST, at or after
            // previousRequestIndex, whose RDO_OBJ_POS equals iPdoIndex, whose RDO_OPERATING_CURR
            // element equals requestedVolt, and whose RDO_MAX_CURR element equals requestedCrnt.
            // It returns -1 when no request matches or an exception occurs.
            int resultIndex = -1;
            try
            {
                for (int i = previousRequestIndex; i < ccLineMsgList.Count; i++)
                {
                    PDMessage msg = ccLineMsgList[i];
                    if (msg.msgType == MsgType.REQUEST && msg.IsTesterMsg)
                    {
                        PDOElement MsgElement_voltage = null, MsgElement_current = null, MsgElement_PDOIndex = null;
                        UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.RDO_OPERATING_CURR, out MsgElement_voltage);
                        UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.RDO_MAX_CURR, out MsgElement_current);
                        UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.RDO_OBJ_POS, out MsgElement_PDOIndex);

                        // The three fields are compared in nested order, and all three must match
                        // exactly; the first request that passes ends the search.
                        if (iPdoIndex == MsgElement_PDOIndex.ParamValue)
                        {
                            if (requestedVolt == MsgElement_voltage.ParamValue)
                            {
                                if (MsgElement_current.ParamValue == requestedCrnt)
                                {
                                    resultIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                resultIndex = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{nameof(Rev3Helper)} :GetRequestPacket()-> ", ex);
            }
            return resultIndex;
        }




        /// <summary>
        /// this fucntion has be debugged and tested for a CTS passed capture , sample sample of the cts does not pass evrything stll remains
        /// to run all captures in cts.
        /// </summary>
        /// <param name="grlwfm"></param>
        /// <param name="getdata"></param> pass the threshold which needs to comapred in sample
        /// <param name="subsampleratio"></param> sample ratio of a wfm is pass or 1 for raw get data ratio between the sinal eg protaps is 5000:1 we will cross 
        /// check nearly 5000 points before exiting to maximize accuuracy.
        /// <param name="samplerate">passed '0.000000001' but should passed raw samplerate</param>
        /// <param name="IsPositiveSlope">support only positive slope for now' </param>
        /// <param name="samplerate">passed '0.000000001' but should passed raw samplerate</param> 'future scope toncde that passes 
        /// as future improvement'
        /// <returns></returns>
        public double GetTimestampfrmChunk(BRIVATRAWfm grlwfm, double getdata, int subsampleratio, double samplerate, bool IsPositiveSlope = true, double dStarttime = -1)
        {
            // Finds the first sample past getdata, either above it when IsPositiveSlope is set or
            // below it otherwise, and converts that sample's position to a time. The scan starts
            // at the index derived from dStarttime and ends at RecordLength. The counter i is
            // incremented before the test, so at a hit i = k + 1, and the time is (k + 1) *
            // subsampleratio * samplerate + SignalStartTime. If no sample crosses, the method
            // returns SignalStartTime; -1 comes only from an exception.
            double timestamp = -1;
            try
            {

                bool timestampfound = false;
                long x = 0;

                // if we get start time we will look only after the start time , the packet list does not strictly submit pdc pdo start point so we need to 
                // handle it as part of measurements 
                
                if (dStarttime > 0)
                {
                    // The start time is turned into an index by removing SignalStartTime, dividing
                    // by grlwfm.SampleRate (used as the time per raw sample) and then by
                    // subsampleratio, truncating each time. Example: start 0.002, SignalStartTime
                    // 0.001, SampleRate 1e-6 and ratio 10 give index 100. A start at or before
                    // SignalStartTime leaves index 0.
                    if (dStarttime > grlwfm.SignalStartTime)
                    {
                        dStarttime = dStarttime - grlwfm.SignalStartTime;
                        x = (long)(dStarttime / grlwfm.SampleRate);
                        x = x / subsampleratio;
                    }
                }



                long i = x;
                for (int k = (int)x; k < grlwfm.RecordLength; k++)
                {
                    double value = grlwfm.GetSafeData(k);
                    
                    i++;

                    if (IsPositiveSlope)
                    {
                        if (value > getdata)
                        {
                            timestampfound = true;
                            break;
                        }
                    }
                    else
                    {
                        if (value < getdata)
                        {
                            timestampfound = true;
                            break;
                        }
                    }
                }

                // The output time uses the samplerate argument, not grlwfm.SampleRate, so the two
                // values must agree for the result to match the start conversion.
                if (timestampfound)
                    timestamp = i * subsampleratio * samplerate;

                // done to make the start time from 0 since it is normal that the signal starts at time > 0 from protocol capture and hence consider no traffic period 
                // as well in calace as timestamp values
                if (timestamp > 0)
                    timestamp += grlwfm.SignalStartTime;
                else
                    timestamp = grlwfm.SignalStartTime;
            }
            catch (Exception ex)
            {
                timestamp = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{nameof(Rev3Helper)} :{nameof(GetTimestampfrmChunk)}()-> ", ex);
            }
            return timestamp;
        }

        //modified copy from above function , should return false if any invalid pts found in starttime/stoptime or signal level issue 
        public bool GetMinandMaxfrmChunk(BRIVATRAWfm grlwfm, double dstarttime,double dstoptime ,int subsampleratio, out double MaxValue, out double MinValue,out double dMaxValuetime, out double dMinvaluetime)
        {
            // Finds the minimum and maximum sample between two times, and the time at which each
            // extreme first occurs. If both times are negative, the whole ChunkData range is
            // scanned. Otherwise each valid time is turned into an index as in
            // GetTimestampfrmChunk, and the scan runs if at least one bound converted within
            // range. Each recorded time is index * subsampleratio * SampleRate + SignalStartTime.
            // The method returns true only when at least one sample was read; an empty chunk
            // returns false with both values at -1.
            bool ret = false;
            MaxValue = -1;
            MinValue = -1;
            dMinvaluetime = -1;
            dMaxValuetime = -1;
            try
            {

                long index_start = 0;
                long index_stop = grlwfm.ChunkData.Count;


                bool IsMeaStartTimeRange = false;
                bool IsMeaStopTimeRange = false;
                bool IsSkip = false;

                if (index_stop > 0)
                {

                    if (dstarttime < 0 && dstoptime < 0)
                        IsSkip = true;

                    if(!IsSkip)
                    {
                        // A start time of exactly 0, or one before SignalStartTime, leaves
                        // index_start at 0. Example: start 0.6, SignalStartTime 0.5, SampleRate
                        // 0.001 and ratio 2 give 0.1 / 0.001 = 100, then 50.
                        if (dstarttime > 0)
                        {
                            if (dstarttime >= grlwfm.SignalStartTime)
                            {
                                dstarttime = dstarttime - grlwfm.SignalStartTime;
                                index_start = (long)(dstarttime / grlwfm.SampleRate);
                                index_start = index_start / subsampleratio;
                                if (index_start >= 0 && index_start <= grlwfm.RecordLength)
                                    IsMeaStartTimeRange = true;
                            }
                        }

                        if (dstoptime > 0)
                        {
                            // The stop time is checked against SignalStopTime but offset from
                            // SignalStartTime, in the same way as the start.
                            if (dstoptime <= grlwfm.SignalStopTime)
                            {
                                dstoptime = dstoptime - grlwfm.SignalStartTime;
                                index_stop = (long)(dstoptime / grlwfm.SampleRate);
                                index_stop = index_stop / subsampleratio;
                                if (index_stop >= 0 && index_stop <= grlwfm.RecordLength)
                                    IsMeaStopTimeRange = true;
                            }
                        }

                    }
                    else
                    {
                        index_start = 0;
                        index_stop = grlwfm.ChunkData.Count;
                    }


                    if (IsSkip | IsMeaStartTimeRange | IsMeaStopTimeRange) 
                        {
                        bool IsFirstTime = true;
                        for (int k = (int)index_start; k < index_stop; k++)
                        {
                            double value = grlwfm.GetSafeData(k);

                            // The first sample seeds both extremes, so later comparisons are
                            // against real data rather than the -1 defaults.
                            if (IsFirstTime)
                            {
                                IsFirstTime = false;
                                MinValue = value;
                                MaxValue = value;
                            }
                            // The comparison is strict, so a repeated extreme keeps the time of
                            // its first occurrence.
                            if (value > MaxValue)
                                dMaxValuetime = k * subsampleratio*(grlwfm.SampleRate);
                            if (value < MinValue)
                                dMinvaluetime = k * subsampleratio * (grlwfm.SampleRate);

                            MinValue = Math.Min(value, MinValue);
                            MaxValue = Math.Max(value, MaxValue);
                        }
                        // IsFirstTime stays true only when the index range was empty, so the
                        // result reports whether any sample was read.
                        ret = !IsFirstTime;
                    }
                }

                // done to make the start time from 0 since it is normal that the signal starts at time > 0 from protocol capture and hence consider no traffic period 
                // as well in calace as timestamp values
                if (dMaxValuetime > 0)
                    dMaxValuetime = dMaxValuetime + grlwfm.SignalStartTime;
                else
                    dMaxValuetime = grlwfm.SignalStartTime;

                // Times are shifted by SignalStartTime so they match the capture's time base. A
                // time left at -1 or 0 becomes SignalStartTime itself.
                if (dMinvaluetime > 0)
                    dMinvaluetime = dMinvaluetime + grlwfm.SignalStartTime;
                else
                    dMinvaluetime = grlwfm.SignalStartTime;
            }
            catch (Exception ex)
            {
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceDebug, $"{nameof(Rev3Helper)} :{nameof(GetMinandMaxfrmChunk)}()-> ", ex);
            }
            return ret;
        }
        #endregion

    }

}
