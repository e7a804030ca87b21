/*
 * Locates replies in a captured USB PD message list and turns them into PDTestResult outcomes,
 * mostly for Vendor Defined Message exchanges such as Discover Identity and Discover SVIDs. Two
 * low-level scanners walk a List<PDMessage> from a start index. ValidateInterruptByPD_MSGList
 * finds the message that answers a request from the opposite side. Get_VDM_Message finds a VDM
 * with a given command, side, SOP type and ACK/NAK type. The AMS-level methods get an
 * AtomicMessageSequence from GetDesiredAMS or FindAMSForCheckID, read its packets by
 * ObtainedPDMsgIndex from the shared m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList, and set
 * Pass, Fail, NotApplicable or Error on the result objects. Every public method catches exceptions
 * and logs them instead of throwing.
 */
using AppFrameWork;
using PelvoTec;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using System.Windows.Forms;
using System.Diagnostics;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Validate the Peer(or Tester) Response Message after the given start index. 
        /// iGcrcInd receives the index of the GoodCRC message.
        /// IsPeerResponseExp true meands get the Peer Response Msg else it get the tester response message
        /// </summary>
        public PDMessage ValidateInterruptByPD_MSGList(List<PDMessage> msgList, int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd,
            bool IsPeerResponseExp= true,bool bIsGodCRCExp=true, bool IsNeedtoBestopped = false, ValidateMsgSeq stopMsg =null)
        {
            // expMsg stays null unless a qualifying reply is found, so every break path that does
            // not assign it reports "no reply".
            PDMessage expMsg = null;
            // iGcrcInd stays -1 until an acknowledgement marker is seen. It is never reset
            // afterwards, so it can hold an index even when the method returns null.
            iGcrcInd = -1;
            // With retry enabled, two further messages from the requesting side are tolerated; the
            // third ends the scan because iRetryCnt reaches 3.
            int iMaxRetry = 3;
            try
            {
                int iRetryCnt = 0;
                bool bGcrcRecvd = false;

                //PD3.0 only updated the below code
                bool IsTesterOppMsg = msgDetail.IstesterMsg;
                // IsTesterOppMsg is the side whose further messages count as repeats of the
                // request. With IsPeerResponseExp false the roles flip, so the tester's reply is
                // searched for. Example: msgDetail.IstesterMsg true and IsPeerResponseExp true
                // means tester messages are repeats and DUT messages are candidate replies.
                if (!IsPeerResponseExp)
                    IsTesterOppMsg = !msgDetail.IstesterMsg;

                for (int i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage pdMsg = msgList[i];

                    // stopMsg must be non-null whenever IsNeedtoBestopped is true, because a null
                    // here throws into the catch and the method returns null. Reaching the stop
                    // message before a reply also yields null.
                    if (IsNeedtoBestopped && stopMsg.MsgTyp == pdMsg.msgType && stopMsg.IstesterMsg == pdMsg.IsTesterMsg)
                    {
                        break;
                    }

                    // Goto_Min is skipped as well, so neither type counts as a reply or as a
                    // repeat.
                    if (pdMsg.msgType== MsgType.Good_CRC || pdMsg.msgType== MsgType.Goto_Min)
                    {
                        //Ignore the Good CRC messages
                        continue;
                    }else if (pdMsg.msgType == MsgType.Reserved && pdMsg.IsTesterMsg != msgDetail.IstesterMsg)
                    {
                        // A Reserved-type message from the side opposite msgDetail marks the
                        // acknowledgement of the request. Its index goes out through iGcrcInd, and
                        // from then on a message from the replying side qualifies as the answer.
                        bGcrcRecvd = true;
                        iGcrcInd = i;
                        continue;
                    }
                    else if (pdMsg.IsTesterMsg == IsTesterOppMsg)
                    {
                        // Another message from the requesting side after the acknowledgement means
                        // no reply came in between, so the scan ends with null.
                        if (bGcrcRecvd)
                        {
                            break;
                        }
                        // Repeats are counted only while no acknowledgement has been seen. Without
                        // retry enabled, the first repeat ends the scan with null.
                        if (msgDetail.IsMsgRetryEn)
                        {
                            iRetryCnt++;
                            if (iRetryCnt >= iMaxRetry)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }
                    else
                    {
                        //if not god crc msg and not expecting Gcrc
                        //support to validate the goroup of messages
                        if (pdMsg.msgType == MsgType.CMT_Ctrl_Msg || pdMsg.msgType == MsgType.Hard_Reset)
                        {
                            // A control message of this type or a Hard_Reset from the replying
                            // side is returned as the result even before any acknowledgement, with
                            // MsgInd set to its list index.
                            pdMsg.MsgInd = i;
                            expMsg = pdMsg;
                            break;
                        }
                        else if (bGcrcRecvd && pdMsg.IsTesterMsg != IsTesterOppMsg)
                        {
                            // The side test repeats the enclosing else condition, so only the
                            // acknowledgement matters here. Example: msgDetail.IstesterMsg true
                            // and the list after iStInd is [Reserved from DUT at 5, DUT message at
                            // 6]. Then iGcrcInd becomes 5 and the message at 6 is returned with
                            // MsgInd 6.
                            pdMsg.MsgInd = i;
                            expMsg = pdMsg;
                            break;
                        }
                        else if (!bIsGodCRCExp)
                        {
                            // When bIsGodCRCExp is false, the first message from the replying side
                            // is accepted without an acknowledgement.
                            pdMsg.MsgInd = i;
                            expMsg = pdMsg;
                            break;
                        }
                        else
                        {
                            // Otherwise a replying-side message arrived before any
                            // acknowledgement, and the scan ends with null.
                            break;
                        }
                    }

                }
               

            }
            catch (Exception e)
            {
                // Any exception during the scan, such as a null stopMsg, makes the result null.
                expMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PDValidationHelper-> Get_PDMessage()" + e, DebLogIdentifier.DEBUG_LOG);
            }

            return expMsg;
        }


        /// <summary>
        /// Returns the VDM in msglist, from iStartIndex on, whose command, sender side and ACK/NAK
        /// type match GetVDMtype (VdmInt, IstesterMsg, VdmResp) and whose SOP type equals soptyp.
        /// MsgInd is set on the returned message; the result is null when nothing matches.
        /// </summary>
        public PDMessage Get_VDM_Message(List<PDMessage> msglist, ValidateMsgSeq GetVDMtype, SOP_TYPE soptyp = 0, ValidateMsgSeq testerinitmsg = null, int iStartIndex = 0, bool IsNeedtoBestopped = false, ValidateMsgSeq stopMsg = null)
        {

            PDMessage VDMmsg = null;
            try
            {
                int maxretry = 0;
                // The flag turns true at the first message sent by the side given in
                // GetVDMtype.IstesterMsg and then stays true.
                bool GodCRC_recvd = false;
                // Counts the qualifying matches skipped so far; it is compared with
                // GetVDMtype.iOccurnInd to pick a later occurrence.
                int iRetryCount = 0;

                for (int i = iStartIndex; i < msglist.Count; i++)
                {
                    // The stop check runs before the match test on each message, so a stop message
                    // ends the search with null. stopMsg must be non-null when IsNeedtoBestopped
                    // is true.
                    if (IsNeedtoBestopped && stopMsg.VdmInt == msglist[i].vdmCmd && stopMsg.IstesterMsg == msglist[i].IsTesterMsg)
                    {
                        break;
                    }

                    //if this is DUT response, search for the matching VDM from the start index which is ending with DUT Discover ID response
                    if (GodCRC_recvd == false)
                    {
                        if (msglist[i].IsTesterMsg == GetVDMtype.IstesterMsg)
                            GodCRC_recvd = true;
                    }
                    if ((GodCRC_recvd) && (msglist[i].vdmCmd == GetVDMtype.VdmInt) && (msglist[i].IsTesterMsg == GetVDMtype.IstesterMsg) && (msglist[i].sopType == soptyp) && (msglist[i].vdmCmdType == GetVDMtype.VdmResp))
                    {
                        // A match followed directly by another message with the same VDM command
                        // is passed over, so the last of a run of such messages is taken. A match
                        // at the final list index has no successor and is accepted. Passed-over
                        // matches do not count toward iOccurnInd.
                        if ((((i + 1) < msglist.Count) && (msglist[i + 1].vdmCmd == GetVDMtype.VdmInt)))
                        { 
                            //The CC Tester sends multiple VDM Messages (even ACK or INIT Message) and DUT(peer) is not required to respond to all the messages
                            ////Its advisable to avoid the only the last message in the list whose index can be verified with nexv VDM message 
                            /////For the internal algorithm testing, the next message of the trequired vdm message may be the corrupted VDM message(Tester initiated) and this means that DUT sents the VDM response for the 
                            ///next corrupted VDM messages. In that case skipthe child vdm reposne
                            //if DUT sends the current + 1  message is VDM then ,skip the current message
                        }
                        else
                        {
                            //Also condition to check of the init message is not null..
                            //If the testcase is already using the init message and then it is used for the confirmation of the 
                            //Vdm response messae.     
                            if (testerinitmsg == null)
                            {
                                // Only when testerinitmsg is null, the first iOccurnInd accepted
                                // matches are skipped. Example: with iOccurnInd 1 and matches at
                                // 10 and 20, the one at 10 is skipped and the one at 20 is
                                // returned. With testerinitmsg non-null, the first match is
                                // returned.
                                if (iRetryCount < GetVDMtype.iOccurnInd)
                                {
                                    iRetryCount++;
                                    continue;
                                }
                            }


                            // MsgInd is written onto the message object held in the list, which
                            // gives the caller the match position.
                            VDMmsg = msglist[i];
                            VDMmsg.MsgInd = i;
                            break;
                        }
                    }

                }

            }
            catch (Exception e)
            {
                // Any exception makes the result null.
                VDMmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PDValidationHelper-> Get_PDMessage()" + e, DebLogIdentifier.DEBUG_LOG);
            }

            return VDMmsg;
        }


        /// <summary>
        /// Compares the data object count from the Sink_Capabilities header with the VIF
        /// Num_Snk_PDO_Cnt value and records the outcome in valTestResult.
        /// </summary>
        private static void SinkCapValdiation(PDTestResult valTestResult , PDMessage respPdMsg)
        {
            int noOfDataObjRecvd = respPdMsg.iDataObjCnt;

            VIFElementClass valObject = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Num_Snk_PDO_Cnt_Value);

            // The comparison runs only when TryGetVIFElementStatus_New returns true; otherwise
            // this method leaves valTestResult as it was.
            bool isMinNumDataObj = ModuleHelper.TryGetVIFElementStatus_New(valObject, valTestResult, USB_PD_Module_C2_Enums.Num_Snk_PDO_Cnt_Value, true);

            if (isMinNumDataObj)
            {
                // Example: with SpecVal 2, a count of 2 gives Pass and a count of 3 gives Fail. A
                // count of 0 gives Fail with the "not updated" text.
                if (respPdMsg.iDataObjCnt >= 1)
                {
                    if (valObject.SpecVal == noOfDataObjRecvd)
                    {
                        //VIF matched
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        valTestResult.UpdateTestDesc("Number of Data objects in SinkCap header value is matched with VIF Num_Snk_PDO count");
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc("Number of Data objects in SinkCap header value is not matched with VIF Num_Snk_PDO count");
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc("Number of Data objects in SinkCap header was not updated");
                }
            }

        }
        /// <summary>
        /// Grades a tester-initiated VDM sequence in one of three cases. A completed AMS is graded
        /// on its reply. An AMS reported False with amsStus also False gets its reply searched
        /// after a Get_Sink_Cap child sequence. Any other status is classified as a failure.
        /// Returns the located reply, null, or the respMsg passed in when nothing replaced it.
        /// </summary>
        public PDMessage VDM_Response_Interrupt_PD(PDTestResult objTestCase, AMSStatus amsStus, PDMessage respMsg, string VDM_Name, VDM_CMD vdmCmd, AtomicMessageSequence amsCurrent, PD_Spec_Revision rev)
        {
            try
            {
                if (amsCurrent.AMSCompletionStatus == AMSStatus.True)
                {
                    // Element 0 of a completed AMS is the tester's request, and its packet details
                    // are mapped into the result.
                    int Ind = (amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    PDMessage msg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Ind];

                    objTestCase.MapPacketDetails(msg);

                    // A second element holds the device reply; a single element means the request
                    // was not answered.
                    if (amsCurrent.ExpAMS.AmsElement.Count > 1)
                    {
                        int respInd = (amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                        respMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[respInd];

                        // A Not_Supported reply makes the case NotApplicable and returns null
                        // instead of the packet.
                        if (respMsg.msgType == MsgType.VDM_NotSupported)
                        {
                            objTestCase.UpdateTestResult(TestResult.NotApplicable);
                            objTestCase.UpdateTestDesc("DUT sent Not_Supported for the Tester Initiated Discover ID message");
                            respMsg = null;
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Pass);
                        }
                    }
                    else
                    {
                        // With no reply, PD2.0 gives NotApplicable and any other revision gives
                        // Fail. Both texts name Discover ID whatever vdmCmd is.
                        if (rev == PD_Spec_Revision.PD2_0)
                        {
                            objTestCase.UpdateTestResult(TestResult.NotApplicable);
                            objTestCase.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message");
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            objTestCase.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message in PD3 Mode");
                        }
                        respMsg = null;
                    }


                }
                else if (amsCurrent.AMSCompletionStatus == AMSStatus.False && amsStus == AMSStatus.False)
                {
                    //failures of Tester is covered with the Discover ID
                    int Ind = (amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    // The request is still mapped and marked Pass here. The reply is then looked
                    // for after the Get_Sink_Cap exchange that interrupted the sequence.
                    PDMessage msg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Ind];

                    objTestCase.MapPacketDetails(msg);
                    objTestCase.UpdateTestResult(TestResult.Pass);
                    objTestCase.UpdateTestDesc("Tester initiated " + vdmCmd.DeclaredName() + " message");

                    //Now check is there any Get_Snk_Cap messages received or not before the peer response message
                    int ind = amsCurrent.AmsIndex;
                    List<AtomicMessageSequence> ObjAMSList = m_StrmServ.GetAMSList_PortA;

                    // Sub-result for the Get_Sink_Cap child sequence; it is attached to
                    // objTestCase only on some of the paths below.
                    PDTestResult validateSrcCaps = new PDTestResult("Get_Sink_Cap sequence", "");
                    bool bSinkCheck = false;
                    if(amsCurrent.ChildAMSLst != null)
                    {
                        // Only the first GetSnkCap_Seq child is examined, because the loop breaks
                        // after it.
                        for(int i = 0; i < amsCurrent.ChildAMSLst.Count; i++)
                        {
                            if(amsCurrent.ChildAMSLst[i].m_AMSName == AMSName.GetSnkCap_Seq)
                            {
                                validateSrcCaps.UpdateTestResult(TestResult.Pass);
                                validateSrcCaps.UpdateTestDesc("Tester initiated Get_Sink_Cap message");

                                // A child that did not complete leaves validateSrcCaps at Pass
                                // without attaching it. No VDM reply is searched in that case, so
                                // objTestCase keeps the Pass set above.
                                if (amsCurrent.ChildAMSLst[i].AMSCompletionStatus == AMSStatus.True)
                                {
                                    //Now check is there any peer response for the SRC caps message
                                    if (amsCurrent.ChildAMSLst[i].ExpAMS.AmsElement.Count < 2)
                                    {
                                        validateSrcCaps.UpdateTestResult(TestResult.Fail);
                                        validateSrcCaps.UpdateTestDesc("[FAIL] DUT failed send the reponse message for the Get_Sink_Cap");
                                    }
                                    else
                                    {

                                        if(amsCurrent.ChildAMSLst[i].ExpAMS.AmsElement[1].ReqMsgType == MsgType.Sink_Capabilities)
                                        {

                                            // The Sink_Capabilities packet index is where the ACK
                                            // search starts in TotalmsgList.
                                            int snkPkt_indx = amsCurrent.ChildAMSLst[i].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            validateSrcCaps.UpdateTestResult(TestResult.Pass);
                                            validateSrcCaps.UpdateTestDesc("DUT sent Sink_Cap message");

                                            SinkCapValdiation(validateSrcCaps, m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[snkPkt_indx]);
                                            //Now validate the CC Tester initiated VDM is there after Src caps or snk cpas or not 

                                            int iStInd = 0;

                                            // vdmRespType is the next command in the chain
                                            // Discover_Identity, Discover_SVIDs, Get_Status,
                                            // Discover_Modes; any other vdmCmd keeps
                                            // Discover_Identity. A message with that command
                                            // bounds the ACK search through stopMsg.
                                            VDM_CMD vdmRespType = VDM_CMD.Discover_Identity;
                                            if (vdmCmd == VDM_CMD.Discover_Identity)
                                                vdmRespType = VDM_CMD.Discover_SVIDs;

                                            if (vdmCmd == VDM_CMD.Discover_SVIDs)
                                                vdmRespType = VDM_CMD.Get_Status;

                                            if (vdmCmd == VDM_CMD.Get_Status)
                                                vdmRespType = VDM_CMD.Discover_Modes;

                                            ValidateMsgSeq stopMsg = new ValidateMsgSeq(vdmRespType, true, 0, SOP_TYPE.SOP);
                                            ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.ACK);
                                            PDMessage pktOBJ = null;
                                            // Discover_Modes is searched without a stop boundary,
                                            // up to the end of the list.
                                            if (vdmCmd == VDM_CMD.Discover_Modes)
                                            {
                                                pktOBJ = Get_VDM_Message(m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList, validateMsgSeq, SOP_TYPE.SOP, null, snkPkt_indx, false);
                                            }
                                            else
                                            {
                                                pktOBJ = Get_VDM_Message(m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList, validateMsgSeq, SOP_TYPE.SOP, null, snkPkt_indx, true, stopMsg);

                                                // For Get_Status only, a NAK is accepted when no ACK
                                                // is found, using the same start index and stop
                                                // boundary.
                                                if(pktOBJ == null && vdmCmd == VDM_CMD.Get_Status )
                                                {
                                                    validateMsgSeq = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.NAK);
                                                    pktOBJ = Get_VDM_Message(m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList, validateMsgSeq, SOP_TYPE.SOP, null, snkPkt_indx, true, stopMsg);
                                                }

                                            }

                                            if (pktOBJ != null)
                                            {
                                                // The found reply replaces respMsg. The description
                                                // takes ACK or NAK from the reply's vdmCmdType.
                                                respMsg = pktOBJ;
                                                objTestCase.UpdateTestResult(TestResult.Pass);
                                                objTestCase.UpdateTestDesc(string.Format("DUT responded with {0} message for the tester initiated {1} message", pktOBJ.vdmCmdType.DeclaredName(), vdmCmd.DeclaredName()));
                                            }
                                            else
                                            {
                                                // With no reply found, the case fails and the method
                                                // returns the respMsg it was given.
                                                objTestCase.UpdateTestResult(TestResult.Fail);
                                                objTestCase.UpdateTestDesc("[FAIL] DUT not responded with ACK message for the tester initiated " + vdmCmd.DeclaredName());
                                            }

                                        }
                                        else
                                        {

                                            // A child reply other than Sink_Capabilities fails the
                                            // sub-result with the received type named, and no VDM
                                            // reply is searched.
                                            validateSrcCaps.UpdateTestResult(TestResult.Fail);
                                            validateSrcCaps.UpdateTestDesc(string.Format("[FAIL] DUT sent {0} message for the Get_Sink_Cap",amsCurrent.ChildAMSLst[i].ExpAMS.AmsElement[1].ReqMsgType.DeclaredName()));
                                        }

                                        // For a found GetSnkCap_Seq child, the sub-result is
                                        // attached only when the child AMS completed with a device
                                        // reply; in the other branches it is built but not added.
                                        objTestCase.AddTest(validateSrcCaps);
                                    }

                                }
                                // bSinkCheck records that a Get_Sink_Cap child existed, even when
                                // it was not graded.
                                bSinkCheck = true;
                                break;

                            }
                        }

                        // No GetSnkCap_Seq child means the tester never sent Get_Sink_Cap, so the
                        // sub-result is Error rather than Fail.
                        if(!bSinkCheck)
                        {
                            validateSrcCaps.UpdateTestResult(TestResult.Error);
                            validateSrcCaps.UpdateTestDesc("Tester failed to send the Get_Sink_Cap message");
                            objTestCase.AddTest(validateSrcCaps);
                        }

                    }
                    else
                    {
                        //Set the validtaion result as a tester failed as the Get_Snk_Cap should be sent before the only VDM_Req message
                        validateSrcCaps.UpdateTestResult(TestResult.Error);
                        validateSrcCaps.UpdateTestDesc("Tester failed to send the Get_Sink_Cap message");
                        objTestCase.AddTest(validateSrcCaps);
                    }
                }
                else
                {
                    // Missing DUT packets give Fail, while missing tester packets or missing
                    // packets from both give Error. Any other status gives the unknown failure,
                    // including False when amsStus is not False.
                    if (amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromDUT || amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromDUT)
                    {
                        objTestCase.UpdateTestDesc("DUT packet missing, verify the AMS/Protocol capture and confirm the failure ");
                        objTestCase.UpdateTestResult(TestResult.Fail);

                    }
                    else if (amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromTester || amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromBoth)
                    {
                        objTestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ");
                        objTestCase.UpdateTestResult(TestResult.Error);

                    }
                    else
                    {
                        objTestCase.UpdateTestResult(TestResult.Fail);
                        objTestCase.UpdateTestDesc("Unknown failure, Verify the AMS/protocol capture and confirm the failure");
                    }
                }
            }
            catch (Exception e)
            {
                // After an exception, respMsg is returned as it stood at that moment.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PDValidationHelper-> VDM_Response_Interrupt_PD()" + e, DebLogIdentifier.DEBUG_LOG);
            }

            return respMsg;
        }

        /// <summary>
        /// Fetches the ioccur-th AMS named amsName between the iStAMS and iSpAMS bounds through
        /// GetDesiredAMS, grades its completion, and returns the packet of its second element.
        /// </summary>
        public PDMessage Get_VDM_Response(int iStAMS, int iSpAMS, PDTestResult objTestCase, AMSName amsName = AMSName.DiscId_Seq, int ioccur = 0)
        {
            PDMessage respMsg = null;
            try
            {
                string AMSNAme = "";
                // The label is used only in the Error text when no AMS is found.
                if (amsName == AMSName.DiscId_Seq)
                    AMSNAme = "Discover ID";
                else if (amsName == AMSName.DiscSVID_Seq)
                    AMSNAme = "Discover SVID";
                else
                    AMSNAme = amsName.DeclaredName();

              
                GetDesiredAMS_Param parms = new GetDesiredAMS_Param(iStAMS, iSpAMS, amsName);
                // A null AMS means the sequence was not located, which is reported as Error.
                AtomicMessageSequence amsCurrent = GetDesiredAMS(parms, true, ioccur);

                if (amsCurrent != null)
                {
                    if (amsCurrent.AMSCompletionStatus == AMSStatus.True)
                    {
                        //Ignore the protocol Validation here
                        int Ind = (amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        PDMessage msg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Ind];

                        objTestCase.MapPacketDetails(msg);
                        // A completed AMS with a single element still gets Pass but returns null,
                        // so a null result can come with a Pass.
                        if (amsCurrent.ExpAMS.AmsElement.Count > 1)
                        {
                            int respInd = (amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                            respMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[respInd];
                        }
                        //The NotSupport response is handled in the caller
                        objTestCase.UpdateTestResult(TestResult.Pass);

                    }
                    else
                    {
                        // This uses the same status mapping as VDM_Response_Interrupt_PD: missing
                        // DUT packets give Fail, missing tester or both give Error, anything else
                        // gives the unknown Fail.
                        if (amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromDUT || amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromDUT)
                        {
                            objTestCase.UpdateTestDesc("DUT packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objTestCase.UpdateTestResult(TestResult.Fail);

                        }
                        else if (amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromTester || amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromBoth)
                        {
                            objTestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objTestCase.UpdateTestResult(TestResult.Error);

                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            objTestCase.UpdateTestDesc("Unknown failure, Verify the AMS/protocol capture and confirm the failure");
                        }
                    }
                }
                else
                {
                    objTestCase.UpdateTestDesc("Check the " + AMSNAme + " AMS and rerun the test case");
                    objTestCase.UpdateTestResult(TestResult.Error);

                }
            }
            catch (Exception e)
            {
                // After an exception the result is null, or the reply packet if it was already
                // read.
                LogExceptionIntoDebugLogger(e);
            }

            return respMsg;
        }
		
        /// <summary>
        /// Works like Get_VDM_Response, but hands the located AMS back through currentAMS and can
        /// find it with FindAMSForCheckID instead of GetDesiredAMS.
        /// </summary>
        public PDMessage Get_VDM_ResponseFWconf(int iStAMS, int iSpAMS, PDTestResult objTestCase,ref AtomicMessageSequence currentAMS, AMSName amsName = AMSName.DiscId_Seq, int ioccur = 0, bool isCheckIDAvailable = false, CurrentIterationDetails objCurentIterationDetail = null)
        {
            PDMessage respMsg = null;
            try
            {
                string AMSNAme = "";
                if (amsName == AMSName.DiscId_Seq)
                    AMSNAme = "Discover ID";
                else if (amsName == AMSName.DiscSVID_Seq)
                    AMSNAme = "Discover SVID";
                else
                    AMSNAme = amsName.DeclaredName();

                AtomicMessageSequence amsCurrent = null;

                // This path needs a non-null objCurentIterationDetail. It searches for
                // MasterList_Seq from index 1 and ignores amsName, iStAMS, iSpAMS and ioccur; the
                // pktPos and OccurrNo outputs are discarded.
                if (isCheckIDAvailable)
                {
                    List<PDMessage> msgList = objCurentIterationDetail.msgList;
                    int istart_index = 1; 
                    int pktPos = 0;
                    int OccurrNo = 0;

                    amsCurrent = FindAMSForCheckID(objTestCase, istart_index, objCurentIterationDetail, out pktPos, out OccurrNo,AMSName.MasterList_Seq);

                }
                else
                {
                    GetDesiredAMS_Param parms = new GetDesiredAMS_Param(iStAMS, iSpAMS, amsName);
                    amsCurrent = GetDesiredAMS(parms, true, ioccur);
                }

                if (amsCurrent != null)
                {
                    // currentAMS is overwritten only when an AMS is found; otherwise the caller's
                    // value is kept.
                    currentAMS = amsCurrent;
                    if (amsCurrent.AMSCompletionStatus == AMSStatus.True)
                    {
                        //Ignore the protocol Validation here
                        int Ind = (amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        PDMessage msg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Ind];

                        objTestCase.MapPacketDetails(msg);
                        // The reply is the packet of element 1. A completed single-element AMS
                        // returns null with Pass.
                        if (amsCurrent.ExpAMS.AmsElement.Count > 1)
                        {
                            int respInd = (amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                            respMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[respInd];
                        }
                        //The NotSupport response is handled in the caller
                        objTestCase.UpdateTestResult(TestResult.Pass);

                    }
                    else
                    {
                        // Same status mapping: missing DUT packets give Fail, missing tester or
                        // both give Error, anything else gives the unknown Fail.
                        if (amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromDUT || amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromDUT)
                        {
                            objTestCase.UpdateTestDesc("DUT packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objTestCase.UpdateTestResult(TestResult.Fail);

                        }
                        else if (amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromTester || amsCurrent.AMSCompletionStatus == AMSStatus.PacketsNotFoundFromBoth)
                        {
                            objTestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objTestCase.UpdateTestResult(TestResult.Error);

                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            objTestCase.UpdateTestDesc("Unknown failure, Verify the AMS/protocol capture and confirm the failure");
                        }
                    }
                }
                else
                {
                    objTestCase.UpdateTestDesc("Check the " + AMSNAme + " AMS and rerun the test case");
                    objTestCase.UpdateTestResult(TestResult.Error);

                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }

            return respMsg;
        }

        /// <summary>
        /// Checks the reply to Discover ID, or to any other amsName through the SVID check, after
        /// the busy-count check. It returns true only when the content check reports success.
        /// </summary>
        public bool  Validate_VDM_Response(CurrentIterationDetails objCurrentIterationDetail, TestCaseHelper.PDTestResult Snk1Check, TestCaseHelper.PDTestResult Snk2Check, PDMessage respMsg, PD_Spec_Revision specRevision, AtomicMessageSequence currentAMS, AMSName amsName = AMSName.DiscId_Seq)
        {
            bool found  = false;
            bool busyCountOK = true;
            try
            {
                string msgName = "";
                // msgName stays empty for any amsName other than these two.
                if (amsName == AMSName.DiscId_Seq)
                    msgName = "Discover ID";
                else if (amsName == AMSName.DiscSVID_Seq)
                    msgName = "Discover SVID";
                    

                //Include the NBUSY check for the DISC_ID
                if (amsName == AMSName.DiscId_Seq)
                {
                    //Retryable
                    respMsg = ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName, currentAMS.SopType, true, false, ref busyCountOK);

                    // The respMsg argument has been replaced by the packet that
                    // ValidateDiscoverID_nBusyCount returns for the iteration's message list and
                    // AMS bounds. busyCountOK decides between the content check and an immediate
                    // failure.
                    if (busyCountOK)
                    {
                        // The content check receives found, which is still false at this point,
                        // and its return value becomes the method result.
                        found = DiscoverIDRespCheck(Snk1Check, Snk2Check, respMsg, specRevision, amsName, found, msgName);
                    }
                    else
                    {
                        // Both results fail, but the text goes only on Snk1Check. It reads
                        // respMsg's type and ActualGlobalIndex, so respMsg must be non-null here,
                        // or the catch takes over.
                        updatePDTestResult_usingParams(TestResult.Fail, Snk1Check, Snk2Check);

                        Snk1Check.UpdateTestDesc(
                            string.Format("{0} responded with {1} Message more than {2} times at protocol index {3}.",
                            OriginType.Device.DeclaredName(), respMsg.msgType.DeclaredName(), PDSpecLimits.nBusyCount, respMsg.ActualGlobalIndex));
                    }
                }
                else
                {
                    // Any amsName other than DiscId_Seq runs the same busy-count check before the
                    // SVID content check.
                    respMsg = ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName, currentAMS.SopType, true, false, ref busyCountOK);
                    if (busyCountOK)
                    {
                        found = DiscoverSVIDRespCheck(Snk1Check, Snk2Check, respMsg, specRevision, amsName, found, msgName);
                    }
                    else
                    {
                        // Same failure handling as the Discover ID path, with the text only on
                        // Snk1Check.
                        updatePDTestResult_usingParams(TestResult.Fail, Snk1Check, Snk2Check);

                        Snk1Check.UpdateTestDesc(
                            string.Format("{0} responded with {1} Message more than {2} times at protocol index {3}.",
                            OriginType.Device.DeclaredName(), respMsg.msgType.DeclaredName(), PDSpecLimits.nBusyCount, respMsg.ActualGlobalIndex));
                    }

                }

            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }

            // false is returned after a busy-count failure or an exception.
            return found;
        }       
    }
}
