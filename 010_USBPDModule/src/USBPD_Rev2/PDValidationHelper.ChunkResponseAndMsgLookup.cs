/*
 * Checks captured USB Power Delivery message traces for two things: how the UUT answers a
 * tester-initiated chunked extended request, and whether bring-up reached a UUT Request after
 * Source_Capabilities. Each check records Passed, Failed or NoTest and a description on a
 * PDTestResult. The validators find an atomic message sequence through GetDesiredAMS and map its
 * element indexes into the port A streamer's TotalmsgList. GetResp_Chunked_UnChunked then picks
 * the reply. The list searchers walk a List<PDMessage> from a start index, store the found
 * position in the message's MsgInd, and return null on no match or a caught exception.
 * TesterPreChecks chains these lookups: sequence, then Source_Capabilities, then the reply. Most
 * branches depend on ModuleHelper.DUTType, and CableATE switches the search from SOP to SOP1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorveVo;
using Newtonsoft.Json;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using CalibLibrary;
using AppFrameWork;
using System.Runtime.CompilerServices;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Validates the UUT's answer to a chunked extended request found in the AMS list window
        /// iStIndex..iSpIndex, judging it against the VIF chunking setting. The verdict written to
        /// s1_ChunkResponse and the returned bool are set separately. For example, a non-cable UUT
        /// answering Reserved while the VIF says chunking is disabled is recorded Failed, yet the
        /// method returns true. A cable that ignores the chunk with chunking disabled is recorded
        /// Passed, yet the method returns false.
        /// </summary>
        public bool ValidateChunkResponse(PDTestResult s1_ChunkResponse
           , int iStIndex, int iSpIndex)
        {
            bool bRetVal = true;
            try
            {
                PDMessage resMsg = null;
                PDMessage msgAMS_1 = null;
                // CableATE runs search the sequence on SOP1. Every other DUT type uses SOP, and
                // both validators in this file make the same choice.
                SelvaDex.SOP_TYPE sop_Type = SelvaDex.SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.CableATE)
                {
                    sop_Type = SelvaDex.SOP_TYPE.SOP1;
                }
                // bChunkValue holds whether the VIF reports chunking as implemented. Each DUT-type
                // branch below either sets it or returns before the sequence search starts.
                bool bChunkValue = false;
                if (ModuleHelper.DUTType == USBPDDeviceType.CableATE)
                {
                    // For cables the flag comes from the twenty-ninth static port element, read as
                    // a ChunkEnum. Any readable value other than Disabled counts as chunking
                    // implemented.
                    var vIFVariableName = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.STATICPORT_TWENTY_NINTH);
                    ChunkEnum? chunkStat = vIFVariableName;

                    // Unlike the non-cable branch, null and the default enum are passed instead of
                    // the result object and element id. On failure this method therefore records
                    // Failed with the Chunking_Implemented hint itself before returning false.
                    if (ModuleHelper.TryGetVIFElementStatus_New(chunkStat, null,
                            default(USB_PD_Module_C2_Enums)))
                    {
                        if (chunkStat == ChunkEnum.Disabled)
                        {
                            bChunkValue = false;
                        }
                        else
                        {
                            bChunkValue = true;
                        }
                    }
                    else
                    {
                        s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                        s1_ChunkResponse.UpdateTestDesc("Check the VIF field Chunking_Implemented", -1);
                        return false;
                    }
                }

                if (ModuleHelper.DUTType != USBPDDeviceType.CableATE)
                {

                    // For all other DUT types the flag comes from the thirtieth static port
                    // element, read as a Status. Only Enable and Disabled are accepted, and any
                    // other readable value fails the test with the Chunking_Implemented hint.
                    var vIFVariableName = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.STATICPORT_THIRTIETH);
                    Status? chunkStat = vIFVariableName;

                    if (ModuleHelper.TryGetVIFElementStatus_New(chunkStat, s1_ChunkResponse,
                            USB_PD_Module_C2_Enums.STATICPORT_THIRTIETH))
                    {
                        if (chunkStat == Status.Enable)
                            bChunkValue = true;
                        else if (chunkStat == Status.Disabled)
                            bChunkValue = false;
                        else
                        {
                            s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                            s1_ChunkResponse.UpdateTestDesc("Check the VIF field Chunking_Implemented", -1);
                            return false;
                        }
                    }
                    else
                    {
                        // No verdict is written here. The result object and element id were
                        // already handed to TryGetVIFElementStatus_New above.
                        return false;
                    }
                }
                // Looks for a Chunked_Ext_Request_AMS with status OK on the chosen SOP type
                // between the two AMS indexes. The second argument true is the same forcing mode
                // that TesterPreChecks falls back to when an unforced lookup finds nothing.
                AMS_validation.GetDesiredAMS_Param reqMsgAmsSetup = new AMS_validation.GetDesiredAMS_Param(iStIndex, iSpIndex, AMS_validation.AMSName.Chunked_Ext_Request_AMS, sop_Type);
                AMS_validation.AtomicMessageSequence amsCurrent = GetDesiredAMS(reqMsgAmsSetup, true, 0, AMS_validation.AMSStatus.OK);

                if (amsCurrent != null)
                {
                    // The first element of the sequence is the chunked request. Its
                    // ObtainedPDMsgIndex indexes TotalmsgList, and that message is the start point
                    // for every timing check below.
                    int iSrtMsgInd = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    msgAMS_1 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iSrtMsgInd];
                    // The element count decides whether there is anything to judge. One element
                    // means only the request was captured, which the code treats as the UUT
                    // ignoring it; more than one means a response exists.
                    int value = amsCurrent.ExpAMS.AmsElement.Count;

                    if (ModuleHelper.DUTType == USBPDDeviceType.CableATE)
                    {
                        if (value > 1)
                        {
                            // Asks for the UUT-side chunk (IsTesterMsg false) of the first
                            // element. When no such chunk exists, the message recorded for element
                            // 1 is used instead.
                            resMsg = GetResp_Chunked_UnChunked(resMsg, amsCurrent, false);

                            // For a cable plug only the Reserved-type answer is accepted. It
                            // passes only when the VIF also claims chunking, and either way the
                            // request-to-response timing is then checked against the 0..15 bounds.
                            if (resMsg.msgType == MsgType.MSG_RESERVED_21)
                            {
                                if (bChunkValue)
                                {
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Passed);
                                    s1_ChunkResponse.UpdateTestDesc("DUT respond with Reserved and the VIF value for Chunking_Implemented is True", -1);
                                }
                                else
                                {
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                    s1_ChunkResponse.UpdateTestDesc("DUT respond with Reserved but the VIF value for Chunking_Implemented is False", -1);
                                }
                                // ValidateTimeDiff gets the same result object after the verdict
                                // above, along with its fail and pass descriptions. The final text
                                // therefore depends on what it records.
                                ValidateTimeDiff(s1_ChunkResponse, msgAMS_1, resMsg, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block");
                            }
                            else
                            {
                                // Any other reply type from a cable fails. DeclaredName supplies
                                // the received type's name for the description.
                                bRetVal = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with :" + resMsg.msgType.DeclaredName(), -1);
                            }
                        }
                        else
                        {
                            // Only the request was captured, so the cable ignored the chunk. That
                            // passes when the VIF says chunking is not implemented, but the return
                            // value is false in both cases.
                            bRetVal = false;
                            if (bChunkValue)
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with Ignore but the VIF value for Chunking_Implemented is True", -1);
                            }
                            else
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Passed);
                                s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with Ignore and the VIF value for Chunking_Implemented is False", -1);
                            }
                        }
                    }
                    else
                    {
                        // Non-cable DUTs are judged on their reply, and Reserved is the only reply
                        // that keeps the return value true.
                        if (value > 1)
                        {
                            resMsg = GetResp_Chunked_UnChunked(resMsg, amsCurrent, false);

                            // Logs the global index of the chosen reply for debugging. The null
                            // test guards only this log call.
                            if (resMsg != null) FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, "resMsg index : " + resMsg.ActualGlobalIndex.ToString());

                            // Reserved with chunking disabled in the VIF is a failure. With
                            // chunking enabled no verdict is written here, so the outcome is left
                            // to the 0..15 timing check that follows.
                            if (resMsg.msgType == MsgType.MSG_RESERVED_21)
                            {
                                if (!bChunkValue)
                                {
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                    s1_ChunkResponse.UpdateTestDesc("UUT respond with Reserved but the VIF value for Chunking_Implemented is False", -1);
                                }
                                ValidateTimeDiff(s1_ChunkResponse, msgAMS_1, resMsg, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block");
                            }
                            else if (resMsg.msgType == MsgType.MSG_NOT_SUPPORTED_22)
                            {
                                // Not_Supported is consistent only with a VIF that says chunking
                                // is not implemented. Its timing is checked against 40..50 instead
                                // of 0..15, and the method returns false whatever the verdict.
                                if (bChunkValue)
                                {
                                    s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                    s1_ChunkResponse.UpdateTestDesc("UUT respond with Not_Supported but the VIF value for Chunking_Implemented is True", -1);
                                }
                                bRetVal = false;
                                ValidateTimeDiff(s1_ChunkResponse, msgAMS_1, resMsg, 40, 50, true, "[Fail] UUT sent Not_Supported mesage", "[PASS]UUT sent Not_Supported mesage");
                            }
                            else
                            {
                                // Any other reply fails and names the received type in the
                                // description.
                                bRetVal = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                s1_ChunkResponse.UpdateTestDesc("UUT  respond with :" + resMsg.msgType.DeclaredName(), -1);
                            }
                        }

                        else
                        {
                            // A non-cable UUT that sent nothing back always fails, unlike the
                            // cable case above where silence can pass.
                            bRetVal = false;
                            s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                            s1_ChunkResponse.UpdateTestDesc("UUT ignored the chunked message sent by the tester", -1);
                        }
                    }
                }
                else
                {
                    // No matching sequence means the chunked request itself was not found in the
                    // capture. The outcome is therefore NoTest rather than Failed.
                    bRetVal = false;
                    s1_ChunkResponse.UpdateTestDesc("Tester failed to initiate the Chunk", -1);
                    s1_ChunkResponse.UpdateTestResult(TestResult.NoTest);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an index outside TotalmsgList, ends with NoTest. The
                // returned value is whatever bRetVal held at that point, which is true unless a
                // branch had already cleared it.
                LogExceptionIntoDebugLogger(ex);
                s1_ChunkResponse.UpdateTestDesc("Unexpected error occured", -1);
                s1_ChunkResponse.UpdateTestResult(TestResult.NoTest);
            }

            return bRetVal;
        }

        /// <summary>
        /// Chooses the reply message for a sequence. If the first element carries chunk details, it
        /// takes the first entry whose IsTesterMsg equals IsTsterMsg, or the last such entry when
        /// takeLast is set. With no chunk details, or no matching entry, the message recorded for
        /// element 1 is used. The incoming resMsg is returned unchanged only when an exception is
        /// caught, for example when a one-element sequence has no element 1.
        /// </summary>
        public PDMessage GetResp_Chunked_UnChunked(PDMessage resMsg, AMS_validation.AtomicMessageSequence amsCurrent, bool IsTsterMsg, bool takeLast = false)
        {
            try
            {
                // A null ChunkDetails list is treated as empty, which sends the lookup straight to
                // element 1.
                var lstval = amsCurrent.ExpAMS.AmsElement[0].ChunkDetails ?? new List<AMS_validation.ChunkDetails>();

                if (lstval.Count > 0)
                {
                    AMS_validation.ChunkDetails ChunkVal = null;
                    // Find returns the earliest matching chunk and FindLast the latest. Both give
                    // null when no chunk came from the requested side.
                    if (!takeLast)
                        ChunkVal = lstval.Find(x => x.IsTesterMsg == IsTsterMsg);
                    else ChunkVal = lstval.FindLast(x => x.IsTesterMsg == IsTsterMsg);

                    if (ChunkVal != null)
                    {
                        // ObtPDMsgIndex on a chunk entry indexes the same TotalmsgList as the
                        // sequence elements.
                        int iInd = ChunkVal.ObtPDMsgIndex;
                        resMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iInd];
                    }
                    else
                    {
                        int iInd = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        resMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iInd];
                    }
                }
                else
                {
                    int iInd = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    resMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iInd];
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the caller gets back the resMsg it passed in.
                // Every caller in this file passes null.
                LogExceptionIntoDebugLogger(ex);
            }

            return resMsg;
        }

        /// <summary>
        /// Follows the same lookup as ValidateChunkResponse but reads no VIF field, so each reply
        /// is judged on its own. For a cable plug, Reserved or silence passes and any other reply
        /// fails. For other DUTs, Reserved or Not_Supported passes, while other replies or silence
        /// fail. Only a Reserved reply leaves the return value true, whatever verdict is recorded.
        /// </summary>
        public bool ValidateChunkResponse_WithoutVIFCheck(PDTestResult s1_ChunkResponse
         , int iStIndex, int iSpIndex)
        {
            bool bRetVal = true;
            try
            {
                PDMessage resMsg = null;
                PDMessage msgAMS_1 = null;
                SelvaDex.SOP_TYPE sop_Type = SelvaDex.SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.CableATE)
                {
                    sop_Type = SelvaDex.SOP_TYPE.SOP1;
                }
                AMS_validation.GetDesiredAMS_Param reqMsgAmsSetup = new AMS_validation.GetDesiredAMS_Param(iStIndex, iSpIndex, AMS_validation.AMSName.Chunked_Ext_Request_AMS, sop_Type);
                AMS_validation.AtomicMessageSequence amsCurrent = GetDesiredAMS(reqMsgAmsSetup, true, 0, AMS_validation.AMSStatus.OK);

                if (amsCurrent != null)
                {
                    int iSrtMsgInd = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    msgAMS_1 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iSrtMsgInd];
                    // As in ValidateChunkResponse, one element means only the request was captured
                    // and there is no reply to look up.
                    int value = amsCurrent.ExpAMS.AmsElement.Count;

                    if (ModuleHelper.DUTType == USBPDDeviceType.CableATE)
                    {
                        if (value > 1)
                        {
                            resMsg = GetResp_Chunked_UnChunked(resMsg, amsCurrent, false);

                            if (resMsg.msgType == MsgType.MSG_RESERVED_21)
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Passed);
                                s1_ChunkResponse.UpdateTestDesc("DUT respond with Reserved", -1);
                                // Reserved is timed against the 0..15 bounds from the request
                                // message, the same as in the VIF-checked variant.
                                ValidateTimeDiff(s1_ChunkResponse, msgAMS_1, resMsg, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block");
                            }
                            else
                            {
                                bRetVal = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with :" + resMsg.msgType.DeclaredName(), -1);
                            }
                        }
                        else
                        {
                            // A cable that ignores the chunk is recorded Passed here, but the
                            // method still returns false.
                            bRetVal = false;
                            s1_ChunkResponse.UpdateTestResult(TestResult.Passed);
                            s1_ChunkResponse.UpdateTestDesc("UUT is a cable plug and respond with Ignore", -1);

                        }
                    }
                    else
                    {
                        if (value > 1)
                        {
                            resMsg = GetResp_Chunked_UnChunked(resMsg, amsCurrent, false);

                            if (resMsg != null) FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, "resMsg index : " + resMsg.ActualGlobalIndex.ToString());

                            if (resMsg.msgType == MsgType.MSG_RESERVED_21)
                            {
                                s1_ChunkResponse.UpdateTestResult(TestResult.Passed);
                                s1_ChunkResponse.UpdateTestDesc("UUT respond with Reserved for the Tester initiated Chunk extended message", -1);
                                ValidateTimeDiff(s1_ChunkResponse, msgAMS_1, resMsg, 0, 15, true, "[Fail] UUT sent request for Data block", "[PASS]  UUT sent request for Data block");
                            }
                            else if (resMsg.msgType == MsgType.MSG_NOT_SUPPORTED_22)
                            {
                                // Not_Supported passes because no VIF expectation is checked. The
                                // return value is still false, and the 40..50 timing check still
                                // runs.
                                s1_ChunkResponse.UpdateTestResult(TestResult.Passed);
                                s1_ChunkResponse.UpdateTestDesc("UUT respond with Not_Supported for the Tester initiated Chunk extended message ", -1);
                                bRetVal = false;
                                ValidateTimeDiff(s1_ChunkResponse, msgAMS_1, resMsg, 40, 50, true, "[Fail] UUT sent Not_Supported mesage", "[PASS]UUT sent Not_Supported mesage");
                            }
                            else
                            {
                                bRetVal = false;
                                s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                                s1_ChunkResponse.UpdateTestDesc("UUT  respond with :" + resMsg.msgType.DeclaredName(), -1);
                            }
                        }
                        else
                        {
                            bRetVal = false;
                            s1_ChunkResponse.UpdateTestResult(TestResult.Failed);
                            s1_ChunkResponse.UpdateTestDesc("UUT ignored the chunked message sent by the tester", -1);

                        }
                    }
                }
                else
                {
                    // A missing sequence gives NoTest, matching the VIF-checked variant.
                    bRetVal = false;
                    s1_ChunkResponse.UpdateTestDesc("Tester failed to initiate the Chunk", -1);
                    s1_ChunkResponse.UpdateTestResult(TestResult.NoTest);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
                s1_ChunkResponse.UpdateTestDesc("Unexpected error occured", -1);
                s1_ChunkResponse.UpdateTestResult(TestResult.NoTest);
            }

            return bRetVal;
        }

        #region get Message from Packet details
        /// <summary>
        /// Scans msgList from iStInd for the answer to the message described by msgDetail. First a
        /// GoodCRC must appear from the side opposite msgDetail.IstesterMsg. Then the first message
        /// from the side that differs from bPeerTesterMsgFlag is returned. iGcrcInd receives the
        /// index of the last such GoodCRC seen, or -1. Example: tester message at 10, caller starts
        /// at 11, UUT GoodCRC at 11, UUT Request at 12. The result is message 12 with MsgInd 12,
        /// and iGcrcInd is 11.
        /// </summary>
        public PDMessage GetPDMsgResponseFromList(List<PDMessage> msgList, int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd, bool IsPeerResponseExp = true,
            bool bIsGodCRCExp = true, bool bLastRespMsg = false)
        {
            PDMessage msgPkt = null;
            iGcrcInd = -1;
            try
            {
                int re_triedCount = 0;
                bool bIsResponseFound = false, blevel1GodCRCIndFound = false;

                // By default bPeerTesterMsgFlag is the sender's own side, so a message from that
                // side before any GoodCRC is treated as a retry. With IsPeerResponseExp false the
                // roles swap, and the search returns the sender's next message after the opposite
                // side's GoodCRC.
                bool bPeerTesterMsgFlag = msgDetail.IstesterMsg;
                if (!IsPeerResponseExp)
                {
                    bPeerTesterMsgFlag = !msgDetail.IstesterMsg;
                }

                for (int i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage pktMsg = msgList[i];

                    #region Skip UnHandled packets or ResetPkt

                    // The scan ends with no result at this marker, so any reply after it is never
                    // returned.
                    if (pktMsg.msgType == MsgType.MSG_RESERVED_VALUE &&
                        pktMsg.msgTypeSec == MsgTypeSec.MSG_RESERVED_VALUE_SEC)
                    {
                        //ignore further packets after HardReset. It's not supposed to be there, so it's duplicates or rare packet type
                        break;
                    }
                    #endregion

                    #region Skip Spurious
                    if (pktMsg.m_MsgCategory == MsgCatagory.CAT_SPURIOUS_Message)
                    {
                        continue;
                    }
                    #endregion

                    #region validate GoodCRC pkt seq
                    // This test runs before the side test below, so a GoodCRC from the opposite
                    // side never counts as a retry or as the answer. Each one only moves iGcrcInd
                    // forward.
                    if (pktMsg.msgType == MsgType.MSG_GoodCRC && pktMsg.IsTesterMsg != msgDetail.IstesterMsg)
                    {
                        blevel1GodCRCIndFound = true;
                        iGcrcInd = i;
                        continue;
                    }
                    #endregion
                    #region validate peer message
                    else if (pktMsg.IsTesterMsg == bPeerTesterMsgFlag)
                    {
                        //reject re-try message seq as peer tester message is not present
                        if (blevel1GodCRCIndFound)
                            break;

                        // With retries enabled, the first message from the bPeerTesterMsgFlag side
                        // before any GoodCRC is skipped and a second one stops the search. Without
                        // retries the first one stops it. A message from that side after the
                        // GoodCRC always ends the scan with null.
                        if (msgDetail.IsMsgRetryEn)
                        {
                            //if peer tester msg is not there and if re-try is enable then lets take this packet as re-try type
                            bIsResponseFound = true;
                            re_triedCount++;

                            //service level re-try count validation
                            if (re_triedCount >= 2)
                                break;
                            else
                                continue;
                        }
                        else
                            break;
                    }
                    #endregion
                    else
                    {
                        // Soft_Reset or Reject from the answering side is returned at once, even
                        // before any GoodCRC has been seen. Other answering-side messages before
                        // the GoodCRC are passed over.
                        if (pktMsg.msgType == MsgType.MSG_SOFT_RESET_13 || pktMsg.msgType == MsgType.MSG_REJECT_3)
                        {
                            pktMsg.MsgInd = i;
                            msgPkt = pktMsg;
                            break;
                        }
                        #region get Peer message
                        else if (blevel1GodCRCIndFound && !(pktMsg.IsTesterMsg == bPeerTesterMsgFlag))
                        {
                            {
                                pktMsg.MsgInd = i;
                                msgPkt = pktMsg;

                                // With bLastRespMsg the scan continues past the answer to its
                                // latest identical repeat; both paths then end the search.
                                if (bLastRespMsg)
                                {
                                    int iRetryCount = 0;
                                    msgPkt = GetLastResponseMsg(msgList, msgPkt, i, pktMsg, out re_triedCount);
                                    break;
                                }
                                else
                                {
                                    if (!bIsGodCRCExp)
                                    {
                                        msgPkt.MsgInd = i;
                                        msgPkt = pktMsg;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception yields null, and iGcrcInd keeps whatever value it reached.
                msgPkt = null;
                LogExceptionIntoDebugLogger(ex);
            }

            return msgPkt;
        }

        /// <summary>
        /// Starting after index i, skips GoodCRC_0, GoodCRC_1 and spurious entries. Each following
        /// message that Equals msg becomes the result and adds one to iRetryCount. The first
        /// different message, or the end of the list, stops the walk. Example: Request at 12,
        /// GoodCRC_0 at 13, equal Request at 14, GoodCRC_1 at 15, Accept at 16. This returns
        /// message 14 with iRetryCount 1.
        /// </summary>
        private static PDMessage GetLastResponseMsg(List<PDMessage> msgList, PDMessage retValue, int i, PDMessage msg, out int iRetryCount)
        {
            bool lastmsg = true;
            PDMessage nextmsg = null;
            int loop = i;
            iRetryCount = 0;
            while (lastmsg)
            {
                if (loop + 1 < msgList.Count)
                {
                    nextmsg = msgList[loop + 1];
                    if (nextmsg.msgType == MsgType.MSG_GoodCRC_0 || nextmsg.msgType == MsgType.MSG_GoodCRC_1 ||
                        nextmsg.m_MsgCategory == MsgCatagory.CAT_SPURIOUS_Message)
                    {
                        loop++;
                        continue;
                    }
                    else if (msg.Equals(nextmsg))
                    {
                        retValue = nextmsg;
                        loop++;
                        iRetryCount += 1;
                        continue;
                    }
                    else
                    {
                        lastmsg = false;
                        break;
                    }
                }
                else
                {
                    lastmsg = false;
                    break;
                }
            }

            return retValue;
        }
        #endregion

        #region GetPDMessage
        /// <summary>
        /// Finds a message from the side given by msgDetail.IstesterMsg with msgDetail's type and
        /// SOP type. With bIsFirstOccurance the first match is returned. Otherwise a match counts
        /// as an occurrence only when the next packet comes from the other side and has a different
        /// type. The occurrence whose zero-based number equals iOccurnInd is returned. Returns null
        /// when nothing qualifies.
        /// </summary>
        public PDMessage GetPDMsgFromList(List<PDMessage> msgList, ValidateMsgSeq msgDetail, int iStartIndex = 0, bool bIsFirstOccurance = false, int spIndex = 0)
        {
            PDMessage msgPkt = null;

            try
            {
                int iOccur = 0;
                // A Soft_Reset is matched only against messages whose sopType is NA, whatever SOP
                // type the caller set.
                if (msgDetail.MsgTyp == MsgType.MSG_SOFT_RESET_13) msgDetail.soptype = SOP_TYPE.NA;
                int count = msgList.Count;
                if (spIndex != 0)
                {
                    // spIndex is used as an exclusive upper bound only when it lies strictly
                    // between 0 and Count. For Count 50, spIndex 30 scans up to 29, while spIndex
                    // 60 or -5 scans up to 49.
                    if (spIndex > 0 && spIndex < msgList.Count) count = spIndex;
                }

                for (int i = iStartIndex; i < count; i++)
                {
                    PDMessage msg = msgList[i];

                    if (msg.IsTesterMsg == msgDetail.IstesterMsg)
                    {
                        if (msg.msgType == msgDetail.MsgTyp && msg.sopType == msgDetail.soptype)
                        {
                            // With IsVDMmsg_Validating set, a match must also be a Vendor_Defined
                            // message whose vdmCmd equals msgDetail.VdmInt.
                            if (msgDetail.IsVDMmsg_Validating)
                            {
                                if (msg.msgType != MsgType.MSG_VENDOR_DEFINED_18)
                                    continue;

                                if (msgDetail.VdmInt != msg.vdmCmd)
                                    continue;
                            }

                            // The next-packet test looks at msgList.Count rather than the spIndex
                            // bound, so the packet just past spIndex can still decide whether the
                            // last scanned match counts.
                            if (i + 1 < msgList.Count)
                            {
                                PDMessage NextPkt = msgList[i + 1];

                                if (bIsFirstOccurance == false)
                                {
                                    // Example with iOccurnInd 1: a tester Source_Capabilities at 3
                                    // followed by a UUT GoodCRC counts as occurrence 0. One at 6
                                    // followed by another tester message is not counted. One at 8
                                    // followed by a UUT GoodCRC is occurrence 1 and is returned
                                    // with MsgInd 8.
                                    if (NextPkt.IsTesterMsg != msg.IsTesterMsg && NextPkt.msgType != msg.msgType)
                                    {
                                        if (iOccur == msgDetail.iOccurnInd)
                                        {
                                            msg.MsgInd = i;
                                            msgPkt = msg;
                                            break;
                                        }
                                        iOccur++;
                                    }
                                    else if ((msg.msgType == MsgType.MSG_SOFT_RESET_13 || msg.msgType == MsgType.MSG_DATA_BATTERY_CAPABILITIES_9)
                                        && !(NextPkt.IsTesterMsg == msg.IsTesterMsg && NextPkt.msgType == msg.msgType))
                                    {
                                        msg.MsgInd = i;
                                        msgPkt = msg;
                                        break;
                                    }
                                }
                                else
                                {
                                    // First-occurrence mode returns the first match without
                                    // checking the following packet. The final list entry still
                                    // goes through the occurrence check below.
                                    msg.MsgInd = i;
                                    msgPkt = msg;
                                    break;
                                }
                            }
                            else
                            {
                                //if this is last packet / index is last
                                if (iOccur == msgDetail.iOccurnInd)
                                {
                                    msg.MsgInd = i;
                                    msgPkt = msg;
                                    break;
                                }
                                iOccur++;
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as iStartIndex being negative, yields null.
                msgPkt = null;
                LogExceptionIntoDebugLogger(ex);
            }

            return msgPkt;
        }

        #endregion

        #region Get Source_Capabilities for below DUTs
        /// <summary>
        /// Checks that the UUT answered the tester's Source_Capabilities with a Request. For
        /// SrcWaitingSnk or Reboot it finds a SedAMSInit sequence, then searches the iteration's
        /// msgList from that sequence's first message for a tester Source_Capabilities on SOP. For
        /// any other procedure the first message of an HR_Release_power_AMS sequence is taken as
        /// the Source_Capabilities. sourceCapMsg is set once that message is found, reqPdMsg only
        /// on success, and the return is true only for a UUT Request.
        /// </summary>
        public bool TesterPreChecks(CurrentIterationDetails objCurentIterationDetail, TestCaseHelper.PDTestResult valOneTestResult, AMS_validation.BringUpProcedure bringUpProcedure,
              ref PDMessage reqPdMsg, ref PDMessage sourceCapMsg)
        {
            bool passed = false;
            try
            {


                if (bringUpProcedure == AMS_validation.BringUpProcedure.SrcWaitingSnk || bringUpProcedure == AMS_validation.BringUpProcedure.Reboot)
                {
                    AMS_validation.GetDesiredAMS_Param param = new AMS_validation.GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                        AMS_validation.AMSName.SedAMSInit, SOP_TYPE.SOP, false, false, false);

                    // An unforced lookup is tried first, and the forced one only when it finds
                    // nothing. The HR_Release_power_AMS branch below goes straight to the forced
                    // lookup.
                    AMS_validation.AtomicMessageSequence amsdata = GetDesiredAMS(param, false, 0, AMS_validation.AMSStatus.OK);

                    //if not found, then go with force getting of ams sequence
                    if (amsdata == null)
                    {
                        amsdata = GetDesiredAMS(param, true, 0, AMS_validation.AMSStatus.OK);
                    }

                    if (amsdata != null)
                    {
                        int index = amsdata.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Maps the sequence's first element to a streamer message. Its
                        // ActualGlobalIndex is then used as the start index into
                        // objCurentIterationDetail.msgList, with iSpMsgList as the upper bound.
                        var tempmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);

                        // Describes a tester-sent Source_Capabilities on SOP. GetPDMsgFromList is
                        // called with bIsFirstOccurance true, so the first such message from the
                        // start index is taken.
                        ValidateMsgSeq iMsgDetail = new ValidateMsgSeq(MsgType.MSG_SOURCE_CAPABILITIES_1, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);

                        PDMessage resPdmsg = GetPDMsgFromList(objCurentIterationDetail.msgList, iMsgDetail, tempmsg.ActualGlobalIndex, true, objCurentIterationDetail.iSpMsgList);

                        if (resPdmsg != null)
                        {
                            sourceCapMsg = resPdmsg;
                            int iRetryCounter = 0;

                            ValidateMsgSeq iMsgDetail1 = new ValidateMsgSeq(resPdmsg.msgType, resPdmsg.IsTesterMsg, 0, SOP_TYPE.SOP, resPdmsg.ActualGlobalIndex, MsgTypeSec.NA);
                            // The reply search begins one packet after the Source_Capabilities.
                            // The out value is the GoodCRC index from GetPDMsgResponseFromList.
                            PDMessage resPdmsg2 = GetPDMsgResponseFromList(objCurentIterationDetail.msgList, iMsgDetail1.iPktIndex + 1, iMsgDetail1, out iRetryCounter);

                            if (resPdmsg2 != null)
                            {
                                // Only a Request whose IsTesterMsg is false passes. Any other
                                // answer is recorded Failed with the received type named.
                                if (resPdmsg2.msgType == MsgType.MSG_REQUEST_2 && resPdmsg2.IsTesterMsg == false)
                                {
                                    reqPdMsg = resPdmsg2;
                                    passed = true;
                                    valOneTestResult.UpdateTestResult(TestResult.Passed);
                                    valOneTestResult.UpdateTestDesc(string.Format("{0} responded {1} for Source_Cap message.", OriginType.UUT.DeclaredName(), resPdmsg2.msgType.DeclaredName()));
                                }
                                else
                                {
                                    valOneTestResult.UpdateTestResult(TestResult.Failed);
                                    valOneTestResult.UpdateTestDesc(string.Format("{0} responded {1} for Source_Cap message.", OriginType.UUT.DeclaredName(), resPdmsg2.msgType.DeclaredName()));
                                }
                            }
                            else
                            {
                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                valOneTestResult.UpdateTestDesc(string.Format("{0} failed respond to Source_Cap message.", OriginType.UUT.DeclaredName()));
                            }
                        }
                        else
                        {
                            // The sequence exists but no Source_Capabilities followed it. A non-OK
                            // secondary status on the sequence makes this Failed; otherwise it is
                            // NoTest, and both outcomes point at the bring-up procedure.
                            if (amsdata.SecAMSStat != AMS_validation.AMSStatus_Secondary.OK)
                            {
                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                valOneTestResult.UpdateTestDesc("Check the Bring_up_Procedure");
                            }
                            else
                            {
                                valOneTestResult.UpdateTestResult(TestResult.NoTest);
                                valOneTestResult.UpdateTestDesc("Check the Bring_up_Procedure");
                            }
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestDesc("Check the Bring_up_Procedure");
                        valOneTestResult.UpdateTestResult(TestResult.NoTest);
                    }
                }
                else
                {
                    AMS_validation.GetDesiredAMS_Param param = new AMS_validation.GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                      AMS_validation.AMSName.HR_Release_power_AMS, SOP_TYPE.SOP, false, false, false);

                    AMS_validation.AtomicMessageSequence amsdata = GetDesiredAMS(param, true, 0, AMS_validation.AMSStatus.OK);

                    if (amsdata != null)
                    {
                        int index = amsdata.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var tempmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                        if (tempmsg != null)
                        {
                            // In this branch the sequence's first message is used as the
                            // Source_Capabilities without checking its type.
                            sourceCapMsg = tempmsg;
                            int iRetryCounter = 0;

                            ValidateMsgSeq iMsgDetail = new ValidateMsgSeq(tempmsg.msgType, tempmsg.IsTesterMsg, 0, SOP_TYPE.SOP, tempmsg.ActualGlobalIndex, MsgTypeSec.NA);
                            PDMessage resPdmsg2 = GetPDMsgResponseFromList(objCurentIterationDetail.msgList, iMsgDetail.iPktIndex + 1, iMsgDetail, out iRetryCounter);

                            if (resPdmsg2 != null)
                            {
                                if (resPdmsg2.msgType == MsgType.MSG_REQUEST_2 && resPdmsg2.IsTesterMsg == false)
                                {
                                    reqPdMsg = resPdmsg2;
                                    passed = true;
                                    valOneTestResult.UpdateTestResult(TestResult.Passed);
                                    valOneTestResult.UpdateTestDesc(string.Format("{0} responded {1} for Source_Cap message.", OriginType.UUT.DeclaredName(), resPdmsg2.msgType.DeclaredName()));
                                }
                                else
                                {
                                    valOneTestResult.UpdateTestResult(TestResult.Failed);
                                    valOneTestResult.UpdateTestDesc(string.Format("{0} responded {1} for Source_Cap message.", OriginType.UUT.DeclaredName(), resPdmsg2.msgType.DeclaredName()));
                                }

                            }
                            else
                            {
                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                valOneTestResult.UpdateTestDesc(string.Format("{0} failed respond to Source_Cap message.", OriginType.UUT.DeclaredName()));
                            }
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(TestResult.NoTest);
                            valOneTestResult.UpdateTestDesc(string.Format("{0}  didn't initiate Source_Cap message.", OriginType.PowerAnalyzer.DeclaredName()));
                        }
                    }
                    else
                    {
                        // When no HR_Release_power_AMS is found, only NoTest is recorded and no
                        // description is written.
                        valOneTestResult.UpdateTestResult(TestResult.NoTest);
                    }
                }

                return passed;
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged, and the method returns passed as it stood when the
                // throw happened.
                LogExceptionIntoDebugLogger(Ex);
            }

            return passed;
        }
        #endregion

        /// <summary>
        /// Works like GetPDMsgFromList but accepts a match from either side, and it requires an
        /// explicit start index. A match counts as an occurrence when the next packet has a
        /// different type, whoever sent it. There is no early return for Soft_Reset or
        /// Battery_Capabilities, and with bIsFirstOccurance the first match is returned directly.
        /// </summary>
        public PDMessage GetPDMsgFromListWithoutTesterFlag(List<PDMessage> msgList, ValidateMsgSeq msgDetail, int iStartIndex, bool bIsFirstOccurance = false, int spIndex = 0)
        {
            PDMessage msgPkt = null;

            try
            {
                int iOccur = 0;

                // As in GetPDMsgFromList, a Soft_Reset is matched only against messages whose
                // sopType is NA.
                if (msgDetail.MsgTyp == MsgType.MSG_SOFT_RESET_13) msgDetail.soptype = SOP_TYPE.NA;
                int count = msgList.Count;
                if (spIndex != 0)
                {
                    if (spIndex > 0 && spIndex < msgList.Count) count = spIndex;
                }

                for (int i = iStartIndex; i < count; i++)
                {
                    PDMessage msg = msgList[i];

                    if (msg.msgType == msgDetail.MsgTyp && msg.sopType == msgDetail.soptype)
                    {
                        if (msgDetail.IsVDMmsg_Validating)
                        {
                            if (msg.msgType != MsgType.MSG_VENDOR_DEFINED_18)
                                continue;

                            if (msgDetail.VdmInt != msg.vdmCmd)
                                continue;
                        }

                        {
                            if (i + 1 < msgList.Count)
                            {
                                PDMessage NextPkt = msgList[i + 1];

                                if (bIsFirstOccurance == false)
                                {
                                    // A match followed by the same type is skipped, so in a run of
                                    // identical types only the last can count. Example: Soft_Reset
                                    // at 4 and 5, then GoodCRC at 6. Index 4 is skipped and index
                                    // 5 is occurrence 0.
                                    if (NextPkt.msgType != msg.msgType)
                                    {
                                        if (iOccur == msgDetail.iOccurnInd)
                                        {
                                            msg.MsgInd = i;
                                            msgPkt = msg;
                                            break;
                                        }
                                        iOccur++;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    msg.MsgInd = i;
                                    msgPkt = msg;
                                    break;
                                }
                            }
                            else
                            {
                                //if this is last packet / index is last
                                if (iOccur == msgDetail.iOccurnInd)
                                {
                                    msg.MsgInd = i;
                                    msgPkt = msg;
                                    break;
                                }
                                iOccur++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception yields null.
                msgPkt = null;
                LogExceptionIntoDebugLogger(ex);
            }

            return msgPkt;
        }

    }
}
