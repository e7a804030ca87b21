/*
 * Checks a captured USB Power Delivery message list for a complete contract negotiation: a
 * Src_Cap, then Req, Accept and PS_RDY, each expected to be followed by a GoodCRC.
 * Validate_PDC_Tester walks the list from a start index and calls VerifyGoodCRCresponse to find
 * each acknowledgement. It then reads the message just after it, using IsPDMessage and
 * GetNextPdPkt to step over non-PD, Vdm and Ext entries. Header, response-time and
 * unexpected-message checks go to m_ObjCommonConfi.objHelper, and every outcome is written into
 * the shared PDTestResult. The Port B wrapper runs that validation on the Port B CC line messages
 * and hands the returned index back by ref, a second Port B overload repeats the chain with sender
 * and repeat checks, and GetRpTypeDescription turns a MsgTypeSec value into a report label.
 */
using AppFrameWork;
using SelvaDex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule.FunctionalTestCases;

namespace USB_PDModule.FunctionalTestCases
{
    partial class FunctionalHelper
    {
        #region Validation_functions

         /// <summary>
         /// Returns an index into Msglist. It is 0 if no Src_Cap is reached, the index of the last
         /// Src_Cap handled when the chain stops early, or, after a full match, the index found for
         /// the GoodCRC after PS_RDY (-1 if that lookup finds none). ValidationStopMsgInd is
         /// exclusive. testerMode decides which side, tester or unit, must send each message.
         /// </summary>
         public int Validate_PDC_Tester(PDTestResult testObj, List<PDMessage> Msglist
                                , ControllerConfigEnum testerMode
                                , int ValidationStartMsgInd
                                , int ValidationStopMsgInd)
        {
            int msgInd = 0;
            try
            {
                // isTesterSource is passed to VerifyGoodCRCresponse as the expected IsTesterMsg
                // value. Src_Cap, Accept and PS_RDY are looked up with it as is, and Req with it
                // negated, since the Request comes from the other side.
                bool isTesterSource = false;
                bool isTesterSink = true;
                int GoodCrcmsgInd = 0;

                bool isFailed = false;

                #region Configure 'testMode' to value which the MessageValidation module understand
              
               

                // Any testerMode other than Src leaves the tester treated as the sink.
                if (testerMode == ControllerConfigEnum.Src)
                {

                    isTesterSource = true;

                    isTesterSink = false;

                }

                #endregion 

                // Clamping keeps the loop inside the list when the caller asks for more than was
                // captured; for example, a stop of 50 with 40 messages scans indices up to 39.
                if (ValidationStopMsgInd > Msglist.Count)
                {
                    ValidationStopMsgInd = Msglist.Count;
                }

                // The whole list is passed here, not just the start-to-stop window.
                m_ObjCommonConfi.objHelper.MessageIdValidation(testObj, Msglist);

                bool bTestCaseFailed = false;

                // An empty window cannot hold a negotiation, so it is marked failed up front and
                // the loop body never runs. A start beyond the stop is not flagged: the loop
                // simply does not run and the result is left as it was.
                if (ValidationStartMsgInd == ValidationStopMsgInd)
                {
                    bTestCaseFailed = true;
                }

                // Only Src_Cap entries start a check; every other entry in the window is passed
                // over. Each new Src_Cap restarts the chain, so a retry after a Reject or a
                // missing acknowledgement is judged from the later Src_Cap.
                for (int j = ValidationStartMsgInd; j < ValidationStopMsgInd; j++)
                {
                    PDMessage msgCurr = Msglist[j];

                    if (msgCurr.msgType == MsgType.Src_Cap)
                    {
                        // RetStatus.Status is set true as soon as a Src_Cap is seen. In this
                        // method it is set false only by the early returns for a capture that ends
                        // too soon.
                        testObj.RetStatus.Status = true;
                        testObj.RetStatus.ReqRerun = false;
                        msgInd = j;
                        // ActualGlobalIndex is the Src_Cap's position in the capture; GetNextPdPkt
                        // uses the same value as a position in Msglist.
                        testObj.ProtCaptureIndex = msgCurr.ActualGlobalIndex;
                        testObj.MapPacketDetails(msgCurr);

                        // A Src_Cap as the last entry leaves no room for its GoodCRC, so the test
                        // fails at once and this Src_Cap index is returned.
                        if ((j + 1) >= Msglist.Count)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                            testObj.RetStatus.Status = false;
                            testObj.RetStatus.ReqRerun = false;
                            return msgInd;
                        }

                        isFailed = false;
                        ///Validate Source capability message header
                        m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SRC, PD_PORT_Type.UFP);


                        testObj.Reset();

                        //Verify GoodCrc response
                        PDMessage GoodCRCResmsg = VerifyGoodCRCresponse(Msglist, MsgType.Src_Cap, j, isTesterSource, out GoodCrcmsgInd, out isFailed);
                        // VerifyGoodCRCresponse writes its found flag into isFailed. True here
                        // means the GoodCRC after the Src_Cap was found and GoodCrcmsgInd holds
                        // its index. False, which includes a Reject or reset in place of the
                        // GoodCRC, sends control to the unexpected-message branch at the end.
                        if (isFailed)
                        {
                            // The reply must come after the GoodCRC. If the GoodCRC is the last
                            // entry, the negotiation is flagged as failed and the scan goes on.
                            if ((GoodCrcmsgInd + 1) < Msglist.Count)
                            {
                                // The reply is read just after the acknowledgement, with non-PD,
                                // Vdm and Ext entries skipped. Example: Src_Cap at 4, GoodCRC at
                                // 5, Vdm at 6, Req at 7 takes the Req at 7 as the reply.
                                msgCurr = Msglist[GoodCrcmsgInd + 1];
                                if (!IsPDMessage(msgCurr))
                                {
                                    msgCurr = GetNextPdPkt(Msglist, msgCurr);
                                }
                                // Only a Request continues the chain; any other reply goes to
                                // ValidateUnexpectedMessages further down.
                                if (msgCurr.msgType == MsgType.Req)
                                {
                                    msgInd = j;

                                    // This check counts from the GoodCRC index, not from the
                                    // message reached after skipping. It requires at least one
                                    // entry after the one right behind the GoodCRC; otherwise the
                                    // capture is treated as cut short.
                                    if ((GoodCrcmsgInd + 2) >= Msglist.Count)
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                        testObj.RetStatus.Status = false;
                                        testObj.RetStatus.ReqRerun = false;
                                        return msgInd;
                                    }
                                    isFailed = false;
                                    //validate request message header
                                    m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SINK, PD_PORT_Type.DFP);
                                    testObj.Reset();
                                    // The Req's acknowledgement is searched from the Src_Cap index
                                    // j, not from the Req's own position. The sender flag is
                                    // negated so that only a Req from the side opposite the source
                                    // matches.
                                    PDMessage msgReq = VerifyGoodCRCresponse(Msglist, MsgType.Req, j, (!isTesterSource), out GoodCrcmsgInd, out isFailed);
                                    // Response time is measured from the Src_Cap's GoodCRC to the
                                    // Req message itself.
                                    m_ObjCommonConfi.objHelper.ValidateResponseTime_Msgpck(testObj, GoodCRCResmsg, msgCurr);
                                    testObj.Reset();

                                    // Same pattern one step on: a found GoodCRC after the Req
                                    // leads to reading the next PD message, which must be Accept.
                                    if (isFailed)
                                    {
                                        if ((GoodCrcmsgInd + 1) < Msglist.Count)
                                        {
                                            // Non-PD, Vdm and Ext entries are skipped here just as
                                            // after the Src_Cap's GoodCRC.
                                            msgCurr = Msglist[GoodCrcmsgInd + 1];

                                            if (!IsPDMessage(msgCurr))
                                            {
                                                msgCurr = GetNextPdPkt(Msglist, msgCurr);
                                            }

                                            if (msgCurr.msgType == MsgType.Accept)
                                            {
                                                msgInd = j;
                                                // As with the Req, a truncated capture past the
                                                // Accept fails the test and returns the Src_Cap
                                                // index.
                                                if ((GoodCrcmsgInd + 2) >= Msglist.Count)
                                                {
                                                    testObj.UpdateTestResult(TestResult.Fail);
                                                    testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                                    testObj.RetStatus.Status = false;
                                                    testObj.RetStatus.ReqRerun = false;
                                                    return msgInd;
                                                }
                                                isFailed = false;

                                                //validate Accept
                                                m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SRC, PD_PORT_Type.UFP);


                                                // Accept comes from the same side as the Src_Cap, so
                                                // its GoodCRC lookup uses isTesterSource unchanged,
                                                // again starting from j.
                                                PDMessage Accept = VerifyGoodCRCresponse(Msglist, MsgType.Accept, j, (isTesterSource), out GoodCrcmsgInd, out isFailed);
                                                // The Accept's response time runs from the Req's
                                                // GoodCRC, held in msgReq, to the Accept.
                                                m_ObjCommonConfi.objHelper.ValidateResponseTime_Msgpck(testObj, msgReq, msgCurr);
                                                testObj.Reset();


                                                if (isFailed)
                                                {
                                                    if ((GoodCrcmsgInd + 1) < Msglist.Count)
                                                    {


                                                        msgCurr = Msglist[GoodCrcmsgInd + 1];

                                                        if (!IsPDMessage(msgCurr))
                                                        {
                                                            msgCurr = GetNextPdPkt(Msglist, msgCurr);
                                                        }

                                                        // PS_RDY closes the contract. Any other message here
                                                        // is treated as unexpected, and a Reject moves
                                                        // straight on to the next index.
                                                        if (msgCurr.msgType == MsgType.PS_RDY)
                                                        {
                                                            msgInd = j;
                                                            if ((GoodCrcmsgInd + 2) >= Msglist.Count)
                                                            {
                                                                testObj.UpdateTestResult(TestResult.Fail);
                                                                testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify protocol capture and re-run, if required.");
                                                                testObj.RetStatus.Status = false;
                                                                testObj.RetStatus.ReqRerun = false;
                                                                return msgInd;
                                                            }


                                                            isFailed = false;
                                                            // Only the PS_RDY header check passes the extra true
                                                            // argument to Validate_MsgHeader_Rev2.
                                                            m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SRC, PD_PORT_Type.UFP, true);

                                                            // The PS_RDY acknowledgement is looked up from
                                                            // msgInd, the Src_Cap index. The GoodCRC index
                                                            // after the PS_RDY is therefore what becomes the
                                                            // return value.
                                                            PDMessage msgPdRdy = VerifyGoodCRCresponse(Msglist, MsgType.PS_RDY, msgInd, (isTesterSource), out GoodCrcmsgInd, out isFailed);


                                                            // After a full chain the loop is left at once, so
                                                            // any later Src_Cap in the window is not examined.
                                                            msgInd = GoodCrcmsgInd;
                                                            break;
                                                        }
                                                        else  //unexpected message
                                                        {
                                                            // Any other message where a reply was expected goes
                                                            // to ValidateUnexpectedMessages together with the
                                                            // Src_Cap index j. A Reject jumps to the next index
                                                            // at once; any other message reaches the end of the
                                                            // loop body, so the scan resumes at j+1 either way.
                                                            m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                            if (msgCurr.msgType == MsgType.Reject)
                                                            {
                                                                continue;
                                                            }

                                                        }


                                                    }
                                                    else
                                                    {
                                                        // The Accept's GoodCRC is the last entry, so no
                                                        // PS_RDY can follow.
                                                        bTestCaseFailed = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when no GoodCRC follows the Accept; it is
                                                    // handled like an unexpected reply.
                                                    m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                    if (msgCurr.msgType == MsgType.Reject)
                                                    {
                                                        continue;
                                                    }

                                                }

                                            }
                                            else   //unexpected message
                                            {

                                                // Reached when the message after the Req's GoodCRC
                                                // is not an Accept.
                                                m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                if (msgCurr.msgType == MsgType.Reject)
                                                {
                                                    continue;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            // The Req's GoodCRC is the last entry, so no Accept
                                            // can follow.
                                            bTestCaseFailed = true;
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no GoodCRC follows the Req.
                                        m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                        if (msgCurr.msgType == MsgType.Reject)
                                        {
                                            continue;
                                        }

                                    }




                                }
                                else //unexpected message
                                {


                                    // Reached when the message after the Src_Cap's GoodCRC is not
                                    // a Req.
                                    m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);
                                    if (msgCurr.msgType == MsgType.Reject)
                                    {
                                        continue;
                                    }




                                }
                            }
                            else
                            {
                                // The Src_Cap's GoodCRC is the last entry, so no Req can follow.
                                bTestCaseFailed = true;
                            }
                        }
                        else
                        {
                            // Reached when no GoodCRC follows the Src_Cap anywhere after it in the
                            // list.
                            m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);
                            if (msgCurr.msgType == MsgType.Reject)
                            {
                                continue;
                            }


                        }
                    }

                }

                // Only the empty window and a GoodCRC as the last entry set this flag. A window
                // with no Src_Cap at all leaves the result untouched and returns 0.
                if (bTestCaseFailed)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("PD contract negotiation failed: Could not find expected messages, verify setup and re-run.");
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged, and the method returns the msgInd reached so far.
                // testObj keeps whatever was already recorded in it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, "USBPD :Validate_PDC_TesterSNK()-> ", ex);
            }
            return msgInd;
        }

         /// <summary>
         /// Scans from msgInd for a message of msgtype whose IsTesterMsg equals Istestermsg, and
         /// looks at the PD message right after it. A GoodCRC there sets IsGoodCRCfound and
         /// GoodCrcmsgInd and is returned. A Soft_Rst, Reject or Hard_Rst there is returned at
         /// once, with the flag false and the index -1. Null comes back when nothing qualifies.
         /// </summary>
         public PDMessage VerifyGoodCRCresponse(List<PDMessage> msgList, MsgType msgtype, int msgInd, bool Istestermsg, out int GoodCrcmsgInd, out bool IsGoodCRCfound, bool bSeekLastOcc = true)
         {
             PDMessage GoodCRCmsg = null;

             // These defaults stand for "not found" on every exit that does not reach a GoodCRC,
             // including the exception path.
             GoodCrcmsgInd = -1;
             IsGoodCRCfound = false;

             try
             {


                 // A match whose follower is some other message, such as a Req right after a
                 // matching Src_Cap, does not stop the scan; later matches are still tried.
                 for (int i = msgInd; i < msgList.Count; i++)
                 {

                     if ((msgList[i].msgType == msgtype) && (msgList[i].IsTesterMsg == (Istestermsg)))
                     {
                         // A match that is the last entry has no follower to inspect and is passed
                         // over.
                         if ((i + 1) < msgList.Count)
                         {
                             // When the follower is not a PD message, i is moved so that msgList[i
                             // + 1] becomes the next PD packet; this relies on ActualGlobalIndex
                             // equalling the list position. Example: match at 3, Vdm at 4,
                             // Good_Crc at 5 sets i to 4, and msgList[5] is then examined. If no
                             // PD packet follows, i is left unchanged.
                             if (!IsPDMessage(msgList[i + 1]))
                             {
                                 PDMessage pdMsg = GetNextPdPkt(msgList, msgList[i + 1]);
                                 if (pdMsg != null)
                                 {
                                     i = pdMsg.ActualGlobalIndex - 1;
                                 }
                             }

                             // With bSeekLastOcc, a repeat of the same type moves the search on to
                             // the repeat. For example, Src_Cap at 5 and 6 from the same side,
                             // then Good_Crc at 7, yields index 7, the acknowledgement of the last
                             // retry.
                             if ((msgList[i + 1].msgType == msgtype) && (bSeekLastOcc))
                             {
                                 continue;
                             }

                             // A Vdm or Ext follower can still appear here when no later PD packet
                             // exists; it does not end the search.
                             if ((msgList[i + 1].msgType == MsgType.Vdm) || (msgList[i + 1].msgType == MsgType.Ext))
                             {
                                 continue;
                             }

                             // A reset or Reject in place of the acknowledgement is returned so
                             // the caller can see it. IsGoodCRCfound stays false, and the callers
                             // in this class treat that as no GoodCRC.
                             if ((msgList[i + 1].msgType == MsgType.Soft_Rst) || (msgList[i + 1].msgType == MsgType.Reject) || (msgList[i + 1].msgType == MsgType.Hard_Rst))
                             {
                                 GoodCRCmsg = msgList[i + 1];
                                 // MsgInd is written onto the message object held in the list.
                                 GoodCRCmsg.MsgInd = i + 1;
                                 return GoodCRCmsg;

                             }

                             // The first GoodCRC accepted ends the scan, and only this path sets
                             // the found flag.
                             if (msgList[i + 1].msgType == MsgType.Good_Crc)
                             {
                                 IsGoodCRCfound = true;
                                 GoodCRCmsg = msgList[i + 1];
                                 GoodCRCmsg.MsgInd = i + 1;
                                 GoodCrcmsgInd = i + 1;
                                 break;
                             }
                         }
                     }

                 }



             }
             catch (Exception ex)
             {
                 // The out values keep their not-found defaults unless a GoodCRC was already
                 // recorded before the exception.
                 GoodCRCmsg = null;
                 FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, "Rev3Helper :VerifyGoodCRCresponse()-> ", ex);
             }
             return GoodCRCmsg;
         }
        
         /// <summary>
         /// Returns the first entry after msg that is a BMC_PD message other than Vdm or Ext, the
         /// same test IsPDMessage applies. msg is located through its ActualGlobalIndex. Returns
         /// null when msg is null or no such entry follows.
         /// </summary>
         private static PDMessage GetNextPdPkt(List<PDMessage> Msglist, PDMessage msg)
         {
             PDMessage m_pdData = null;


             if (msg != null)
             {
                 // msg's ActualGlobalIndex is used directly as a position in Msglist, so the
                 // search starts one place past it.
                 int j = msg.ActualGlobalIndex + 1;
                 while (j < Msglist.Count)
                 {
                     PDMessage msgL = Msglist[j];


                     if ((msgL.m_MsgCategory == MsgCatagory.BMC_PD) &&
                         (msgL.msgType != MsgType.Vdm) &&
                         (msgL.msgType != MsgType.Ext))
                     {
                         m_pdData = msgL;
                         break;

                     }
                     j++;
                 }
             }
             return m_pdData;
         }
        /// <summary>
        /// True only for a non-null BMC_PD message that is neither Vdm nor Ext. The validators use
        /// it to decide whether to step ahead with GetNextPdPkt.
        /// </summary>
        public bool IsPDMessage(PDMessage msgCurr)
        {
            bool result = true;


            if (msgCurr == null)
            {
                result = false;
            }
            else if ((msgCurr.m_MsgCategory != MsgCatagory.BMC_PD) ||
                (msgCurr.msgType == MsgType.Vdm) ||
                (msgCurr.msgType == MsgType.Ext))
            {
                result = false;
            }

            return result;
        }
        #endregion

        #region Port_B validation
        /// <summary>
        /// Builds a primary-priority result for the Port B contract check. iLastPktInd is the
        /// scan's start index on entry. On return it holds the index reported by
        /// Validate_PDC_Tester, so a following call starts from it; if no Src_Cap is found it comes
        /// back as 0.
        /// </summary>
        public PDTestResult Validate_PDC_Tester_Port_B(ControllerConfigEnum tstrPowerRole, ref int iLastPktInd)
        {
            PDTestResult sec1Res = new PDTestResult(TestValidationPriority.primary);

            sec1Res.TestName = "Validate PD contract";
            try
            {
                // The ENV entry of the Port B static element decides whether the check runs at
                // all.
                Status envPortSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PortB).ENV;
                if (envPortSupport == Status.Available)
                {
                    // This calls Validate_PDC_Tester, not the Port B overload below. The window
                    // runs from iLastPktInd to the end of the Port B CC line list.
                    iLastPktInd = Validate_PDC_Tester(sec1Res, m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, tstrPowerRole, iLastPktInd, m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB.Count);

                    // The Src_Cap position recorded by the validation is shifted by
                    // iProtCaptureIndex.
                    sec1Res.ProtCaptureIndex = sec1Res.ProtCaptureIndex + iProtCaptureIndex;

                }
                else
                {
                    // Without ENV support the test is reported as not executed and iLastPktInd is
                    // left unchanged.
                    sec1Res.UpdateTestResult(TestResult.NotExecuted);
                    sec1Res.UpdateTestDesc("PUT doesnt support PD");
                }
            }
            catch (Exception ex)
            {

                // The exception is logged, and the partly filled result is still returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return sec1Res;
        }

        /// <summary>
        /// Runs the same Src_Cap, Req, Accept, PS_RDY chain as Validate_PDC_Tester. Each step also
        /// requires the message to come from the expected side and not be directly followed by
        /// another message of its own type. GoodCRC lookups go through
        /// m_ObjCommonConfi.objHelper.VerifyGoodCRCresponse. The entry after each GoodCRC is read
        /// directly, without skipping non-PD entries, and MapPacketDetails is not called.
        /// </summary>
        public int Validate_PDC_Tester_Port_B(PDTestResult testObj, List<PDMessage> Msglist
                               , ControllerConfigEnum testerMode
                               , int ValidationStartMsgInd
                               , int ValidationStopMsgInd)
        {
            int msgInd = 0;
            try
            {

                double respTiming = -1;

                bool isTesterSource = false;
                bool isTesterSink = true;
                int GoodCrcmsgInd = 0;

                bool isFailed = false;

                #region Configure 'testMode' to value which the MessageValidation module understand



                if (testerMode == ControllerConfigEnum.Src)
                {

                    isTesterSource = true;

                    isTesterSink = false;

                }

                #endregion

                // The stop index is clamped to the list length as in Validate_PDC_Tester.
                if (ValidationStopMsgInd > Msglist.Count)
                {
                    ValidationStopMsgInd = Msglist.Count;
                }

                m_ObjCommonConfi.objHelper.MessageIdValidation(testObj, Msglist);

                bool bTestCaseFailed = false;

                // An empty window is marked failed up front, and the loop then does not run.
                if (ValidationStartMsgInd == ValidationStopMsgInd)
                {
                    bTestCaseFailed = true;
                }

                for (int j = ValidationStartMsgInd; j < ValidationStopMsgInd; j++)
                {
                    PDMessage msgCurr = Msglist[j];



                    if (msgCurr.msgType == MsgType.Src_Cap)
                    {
                        testObj.RetStatus.Status = true;
                        testObj.RetStatus.ReqRerun = false;
                        msgInd = j;
                        testObj.ProtCaptureIndex = msgCurr.ActualGlobalIndex;

                        if ((j + 1) >= Msglist.Count)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                            testObj.RetStatus.Status = false;
                            testObj.RetStatus.ReqRerun = false;
                            return msgInd;
                        }
                        // A Src_Cap from the wrong side, or one directly followed by another
                        // Src_Cap, gets no further checks. In a run of repeats only the last one
                        // is checked, when the loop reaches it, although msgInd and
                        // ProtCaptureIndex were already set for the earlier one.
                        if ((msgCurr.IsTesterMsg == isTesterSource)
                            && (Msglist[j + 1].msgType != msgCurr.msgType))
                        {
                            isFailed = false;
                            ///Validate Source capability message header
                            m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SRC, PD_PORT_Type.UFP);


                            testObj.Reset();

                            //Verify GoodCrc response
                            PDMessage GoodCRCResmsg = m_ObjCommonConfi.objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Src_Cap, j, isTesterSource, out GoodCrcmsgInd, out isFailed);
                            // isFailed again carries the found flag from the lookup, so true means
                            // a GoodCRC was found.
                            if (isFailed)
                            {
                                if ((GoodCrcmsgInd + 1) < Msglist.Count)
                                {
                                    // The entry straight after the GoodCRC is taken as the reply.
                                    // A non-PD entry in that place is treated as unexpected.
                                    msgCurr = Msglist[GoodCrcmsgInd + 1];
                                    if (msgCurr.msgType == MsgType.Req)
                                    {
                                        msgInd = j;

                                        if ((GoodCrcmsgInd + 2) >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                            testObj.RetStatus.Status = false;
                                            testObj.RetStatus.ReqRerun = false;
                                            return msgInd;
                                        }

                                        // The Req must come from the side opposite the
                                        // tester-source flag and must not be repeated right after
                                        // itself. If either test fails, nothing further happens
                                        // for this Src_Cap.
                                        if ((msgCurr.IsTesterMsg != isTesterSource)
                                            && (Msglist[GoodCrcmsgInd + 2].msgType != msgCurr.msgType))
                                        {
                                            isFailed = false;
                                            //validate request message header
                                            m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SINK, PD_PORT_Type.DFP);
                                            testObj.Reset();
                                            PDMessage msgReq = m_ObjCommonConfi.objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Req, j, (!isTesterSource), out GoodCrcmsgInd, out isFailed);
                                            // Response time is measured from the Src_Cap's GoodCRC
                                            // to the Req, as in Validate_PDC_Tester.
                                            m_ObjCommonConfi.objHelper.ValidateResponseTime_Msgpck(testObj, GoodCRCResmsg, msgCurr);

                                            if (isFailed)
                                            {
                                                if ((GoodCrcmsgInd + 1) < Msglist.Count)
                                                {
                                                    msgCurr = Msglist[GoodCrcmsgInd + 1];

                                                    if (msgCurr.msgType == MsgType.Accept)
                                                    {
                                                        msgInd = j;
                                                        if ((GoodCrcmsgInd + 2) >= Msglist.Count)
                                                        {
                                                            testObj.UpdateTestResult(TestResult.Fail);
                                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                                            testObj.RetStatus.Status = false;
                                                            testObj.RetStatus.ReqRerun = false;
                                                            return msgInd;
                                                        }

                                                        // The Accept must come from the tester-source side
                                                        // and must not be immediately repeated.
                                                        if ((msgCurr.IsTesterMsg == isTesterSource)
                                                            && (Msglist[GoodCrcmsgInd + 2].msgType != msgCurr.msgType))
                                                        {
                                                            isFailed = false;

                                                            //validate Accept
                                                            m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SRC, PD_PORT_Type.UFP);


                                                            PDMessage Accept = m_ObjCommonConfi.objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Accept, j, (isTesterSource), out GoodCrcmsgInd, out isFailed);
                                                            m_ObjCommonConfi.objHelper.ValidateResponseTime_Msgpck(testObj, msgReq, msgCurr);
                                                            testObj.Reset();
                                                            if (isFailed)
                                                            {
                                                                if ((GoodCrcmsgInd + 1) < Msglist.Count)
                                                                {
                                                                    msgCurr = Msglist[GoodCrcmsgInd + 1];

                                                                    if (msgCurr.msgType == MsgType.PS_RDY)
                                                                    {
                                                                        msgInd = j;
                                                                        if ((GoodCrcmsgInd + 2) >= Msglist.Count)
                                                                        {
                                                                            testObj.UpdateTestResult(TestResult.Fail);
                                                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify protocol capture and re-run, if required.");
                                                                            testObj.RetStatus.Status = false;
                                                                            testObj.RetStatus.ReqRerun = false;
                                                                            return msgInd;
                                                                        }

                                                                        // The PS_RDY must come from the tester-source side
                                                                        // and must not be immediately repeated before the
                                                                        // chain is accepted.
                                                                        if ((msgCurr.IsTesterMsg == isTesterSource)
                                                                            && (Msglist[GoodCrcmsgInd + 2].msgType != msgCurr.msgType))
                                                                        {
                                                                            isFailed = false;
                                                                            m_ObjCommonConfi.objHelper.Validate_MsgHeader_Rev2(testObj, msgCurr, msgCurr.PdoList.Count, msgCurr.msgID, Port_Power_Role.SRC, PD_PORT_Type.UFP, true);

                                                                            PDMessage msgPdRdy = m_ObjCommonConfi.objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Accept, j, (isTesterSource), out GoodCrcmsgInd, out isFailed);

                                                                            // The index from the lookup is assigned to j just
                                                                            // before the loop is left, so msgInd, still the
                                                                            // Src_Cap index, is what the method returns.
                                                                            j = GoodCrcmsgInd;
                                                                            break;
                                                                        }

                                                                    }
                                                                    else  //unexpected message
                                                                    {
                                                                        // Any other message after the Accept's GoodCRC goes
                                                                        // to ValidateUnexpectedMessages, and a Reject moves
                                                                        // on to the next index.
                                                                        m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                                        if (msgCurr.msgType == MsgType.Reject)
                                                                        {


                                                                            continue;
                                                                        }

                                                                    }


                                                                }
                                                                else
                                                                {
                                                                    // The Accept's GoodCRC is the last entry, so no
                                                                    // PS_RDY can follow.
                                                                    bTestCaseFailed = true;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                                if (msgCurr.msgType == MsgType.Reject)
                                                                {


                                                                    continue;
                                                                }

                                                            }

                                                        }
                                                    }
                                                    else   //unexpected message
                                                    {
                                                        // Reached when the message after the Req's GoodCRC
                                                        // is not an Accept.
                                                        m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                        if (msgCurr.msgType == MsgType.Reject)
                                                        {


                                                            continue;
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // The Req's GoodCRC is the last entry, so no Accept
                                                    // can follow.
                                                    bTestCaseFailed = true;
                                                }
                                            }
                                            else
                                            {
                                                m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);

                                                if (msgCurr.msgType == MsgType.Reject)
                                                {


                                                    continue;
                                                }

                                            }


                                        }
                                    }
                                    else //unexpected message
                                    {


                                        // Reached when the entry after the Src_Cap's GoodCRC is
                                        // not a Req.
                                        m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);
                                        if (msgCurr.msgType == MsgType.Reject)
                                        {


                                            continue;
                                        }




                                    }
                                }
                                else
                                {
                                    // The Src_Cap's GoodCRC is the last entry, so no Req can
                                    // follow.
                                    bTestCaseFailed = true;
                                }
                            }
                            else
                            {
                                // Reached when the GoodCRC lookup after the Src_Cap reports none
                                // found.
                                m_ObjCommonConfi.objHelper.ValidateUnexpectedMessages(testObj, Msglist, j);
                                if (msgCurr.msgType == MsgType.Reject)
                                {


                                    continue;
                                }


                            }
                        }

                    }

                }

                // As in Validate_PDC_Tester, only an empty window or a GoodCRC at the end of the
                // list sets this flag.
                if (bTestCaseFailed)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("PD contract negotiation failed: Could not find expected messages, verify setup and re-run.");
                }

            }
            catch (Exception ex)
            {
                // The exception is logged, and the msgInd reached so far is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, "USBPD :Validate_PDC_Tester_Port_B()-> ", ex);
            }





            return msgInd;
        }
        #endregion
        #region Reports

        /// <summary>
        /// Maps each of three groups of three MsgTypeSec values to one label. Any value outside
        /// those groups gives "No range". The label is the only output.
        /// </summary>
        public string GetRpTypeDescription(MsgTypeSec rpType)
        {
            string description = "";
            switch (rpType)
            {
                case MsgTypeSec.SRC_RPv1_5A_ON:
                case MsgTypeSec.SRC_RPv1_SRC_Mode_Sel_1_N_R_PULL_5A:
                case MsgTypeSec.SRC_RP_1_2k_1_5A:

                    description = "Rp_12k_1_5A";
                    break;

                case MsgTypeSec.SRC_RPv3_3a_ON:
                case MsgTypeSec.SRC_RPv1_SRC_Mode_Sel_1_N_R_PULL_3A:
                case MsgTypeSec.SRC_RP_4_7k_3A:

                    description = "Rp_4_7k_3A";
                    break;

                case MsgTypeSec.SRC_RPvDef_ON:
                case MsgTypeSec.SRC_RPv1_SRC_Mode_Sel_1_N_R_PULL_0p9A:
                case MsgTypeSec.SRC_RP_36k_900mA:

                    description = "Rp_36k_900mA";
                    break;

                default:

                    description = "No range";
                    break;
            }
            return description;
        }
        #endregion
    }
}
