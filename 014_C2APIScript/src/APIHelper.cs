/*
 * Searches a captured list of PD messages for a given message and then for the reply that follows
 * it, and also offers a busy-wait delay. GetPDMsgFromList finds the message and records its list
 * index in MsgInd. GetPDMessageResponse passes that index plus one to GetPDMsgResponseFromList,
 * which walks forward past GoodCRC to the other side's reply. Message lists come from the
 * data-stream service obtained in the constructor, one list per port. Both search methods return
 * null when nothing matches or an exception is thrown.
 */
using System;
using System.Collections.Generic;
using USB_PDModule;
using SelvaDex;
using IxneRio;

namespace C2APIScript
{
    public class APIHelper
    {
        public APIHelper()
        {
            // Every list that GetMessages returns comes from this service object, so an instance
            // must be constructed before GetMessages or GetPDMessageResponse is used.
            m_C2DataCenter = BeltaRex.DataStreamService.getDatastreamerServiceObj(false);
        }
        public static PDMessage GetPDMsgFromList(List<PDMessage> msgList, ValidateMsgSeq msgDetail,
            int iStartIndex, bool bIsFirstOccurance = false)
        {
            PDMessage retVal = null;
            try
            {
                int iOccurance = 0;

                // Accept messages are always matched with SOP type NONE, whatever soptype was
                // asked for.
                if (msgDetail.MsgTyp == MsgType.Accept_Msg)
                    msgDetail.soptype = SOP_TYPE.NONE;

                for (int i = iStartIndex; i < msgList.Count; i++)
                {
                    PDMessage msg = msgList[i];
                    if (msg.IsTesterMsg == msgDetail.IstesterMsg)
                    {
                        if (msg.msgType == msgDetail.MsgTyp && msg.sopType == msgDetail.soptype)
                        {
                            // When a VDM is being validated, only vendor defined messages whose
                            // vdmCmd equals VdmInt count as a match.
                            if (msgDetail.IsVDMmsg_Validating)
                            {
                                if (msg.msgType != MsgType.VenDef_Msg)
                                    continue;
                                else
                                {
                                    if (msgDetail.VdmInt != msg.vdmCmd)
                                        continue;
                                }
                            }

                            if (i + 1 < msgList.Count)
                            {
                                PDMessage nextMsg = msgList[i + 1];

                                // In the default mode a match is counted only when the next
                                // message differs from it in both sender and type. The count
                                // starts at 0, so iOccurnInd 1 returns the second such match.
                                if (!bIsFirstOccurance)
                                {
                                    if ((nextMsg.IsTesterMsg != msg.IsTesterMsg) &&
                                        (nextMsg.msgType != msg.msgType))
                                    {
                                        if (iOccurance == msgDetail.iOccurnInd)
                                        {
                                            msg.MsgInd = i;
                                            retVal = msg;
                                            break;
                                        }
                                        else
                                            iOccurance++;
                                    }
                                    else if (msg.msgType == MsgType.Accept_Msg || msg.msgType == MsgType.Reject_Msg)
                                    {
                                        // Only reached when the next message shares the sender or
                                        // the type. Other types are then neither counted nor
                                        // returned. An Accept or Reject is skipped only when the
                                        // next message is an identical repeat (same sender and
                                        // type); otherwise it is returned at once, without
                                        // checking the occurrence count.
                                        if ((nextMsg.IsTesterMsg == msg.IsTesterMsg) && (nextMsg.msgType == msg.msgType))
                                            continue;
                                        else
                                        {
                                            msg.MsgInd = i;
                                            retVal = msg;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With bIsFirstOccurance the first match that has a following
                                    // message is returned at once, without the sender/type check
                                    // or the count.
                                    msg.MsgInd = i;
                                    retVal = msg;
                                    break;
                                }
                            }
                            else
                            {
                                // The last message in the list has no follower to check, so in
                                // either mode it is counted as an occurrence and returned if the
                                // count matches.
                                if (iOccurance == msgDetail.iOccurnInd)
                                {
                                    msg.MsgInd = i;
                                    retVal = msg;
                                    break;
                                }
                                else
                                    iOccurance++;
                            }

                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any exception, such as one from a null list, yields null instead of propagating.
                retVal = null;
            }
            return retVal;
        }
        public static PDMessage GetPDMsgResponseFromList(List<PDMessage> msgList, int iStInd, 
            ValidateMsgSeq msgDetail, out int iGcrcInd, bool IsPeerResponseExp = true, 
            bool bIsGodCRCExp = true)
        {
            PDMessage retVal = null;
            iGcrcInd = -1;
            try
            {
                int iRetryCount = 0;
                bool IsMsgResend = false;
                bool bIsGviGcrc = false;
                // A message from this side ends the search. With a peer response expected this is
                // the side that sent the original message; otherwise it is the opposite side.
                bool bIsMsgInGviAndGcrcTransaction = msgDetail.IstesterMsg;

                if (!IsPeerResponseExp)
                {
                    bIsMsgInGviAndGcrcTransaction = !msgDetail.IstesterMsg;
                }

                // Example: the tester sends a request (IstesterMsg true, peer response expected),
                // and from iStInd the list holds the device's GoodCRC and then its Accept. The
                // GoodCRC sets the flag and iGcrcInd. The Accept comes from the non-ending side,
                // so it is returned with MsgInd set.
                for (int i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage msg = msgList[i];

                    // Extended source capabilities and status messages are skipped wherever they
                    // appear, so they neither end the search nor count as the reply.
                    if (msg.msgType == MsgType.SRC_CAP_EXT || msg.msgType == MsgType.STATUS)
                        continue;


                    // A GoodCRC from the side opposite the original sender is recorded in
                    // iGcrcInd. If there are several, the last one is kept; if there are none,
                    // iGcrcInd stays -1.
                    if (msg.msgType == MsgType.GoodCRC_Msg 
                        && msg.IsTesterMsg != msgDetail.IstesterMsg)
                    {
                        bIsGviGcrc = true;
                        iGcrcInd = i;
                        continue;
                    }
                    if (msg.IsTesterMsg == bIsMsgInGviAndGcrcTransaction)
                    {
                        // A message from the ending side after a GoodCRC means no reply came, so
                        // the search stops with null.
                        if (bIsGviGcrc)
                        {                            
                            break;
                        }
                        else if (msgDetail.IsMsgRetryEn)
                        {
                            // With retry enabled, resends of the original are tolerated until the
                            // third one, since m_TstrMsgRetryCnt is 3; that one stops the search
                            // with null.
                            IsMsgResend = true;
                            iRetryCount++;
                            if (iRetryCount >= m_TstrMsgRetryCnt)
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
                        // Accept and Not_Supp from the other side are returned at once, even
                        // before any GoodCRC.
                        if (msg.msgType == MsgType.Accept_Msg || msg.msgType == MsgType.Not_Supp_Msg)
                        {
                            msg.MsgInd = i;
                            retVal = msg;
                            break;
                        }

                        // Any other message from the other side is returned only after a GoodCRC,
                        // or when bIsGodCRCExp is false. Otherwise the first such message ends the
                        // search with null.
                        if ((bIsGviGcrc) && (msg.IsTesterMsg != bIsMsgInGviAndGcrcTransaction))
                        {
                            msg.MsgInd = i;
                            retVal = msg;
                            break;
                        }
                        else if (!bIsGodCRCExp)
                        {
                            msg.MsgInd = i;
                            retVal = msg;
                            break;
                        }
                        else
                        {                            
                            break;
                        }
                    }
                }
               
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        public static void WaitFor(int waitTimeMilli)
        {
            try
            {
                // Zero or negative waits are raised to 1 ms because a System.Timers.Timer interval
                // must be positive.
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;

                int wFlag = 0;
                System.Timers.Timer timer = new System.Timers.Timer(waitTimeMilli);
                timer.AutoReset = false;
                // The one-shot timer raises Elapsed on another thread, and that sets the flag the
                // loop below spins on. The calling thread stays busy, not asleep, for the whole
                // wait.
                timer.Elapsed += (s, args) =>
                {
                    wFlag = 1;
                };
                timer.Start();
                while (wFlag == 0)
                {
                }
            }
            catch (Exception)
            {

            }
        }
        public PDMessage GetPDMessageResponse(int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd)
        {
            PDMessage retVal = null;
            iGcrcInd = -1;

            // Always reads PORT_A's list.
            List<PDMessage> msgList = GetMessages(ControllerPort.PORT_A);
            PDMessage gviMsg = null;
            try
            {
                gviMsg = GetPDMsgFromList(msgList, msgDetail, iStInd);

                // If no matching message is found, gviMsg is null. The exception that follows is
                // caught, so the method returns null with iGcrcInd still -1.
                retVal = GetPDMsgResponseFromList(msgList, gviMsg.MsgInd + 1, msgDetail, out iGcrcInd);

            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }
        public List<PDMessage> GetMessages(ControllerPort port = ControllerPort.PORT_A)
        {
            List<PDMessage> msgList = new List<PDMessage>();
            // PORT_A and PORT_B map to their own service lists; any other port value gets the new
            // empty list.
            if (port == ControllerPort.PORT_A)
                msgList = m_C2DataCenter.GetCCLineMsg;
            else if (port == ControllerPort.PORT_B)
                msgList = m_C2DataCenter.GetCCLineMsg_PortB;

            return msgList;
        }
        private BeltaRex.DataStreamService m_C2DataCenter;        
        private SelvaDex.Error error;
        private string m_ipAddress;
        private BeltaRex.PD_Controller m_C2Controller;
        private string m_C2SerialNumber = "";
        /// <summary>
        /// Limit on tolerated resends in GetPDMsgResponseFromList. It is static, so every caller
        /// shares it.
        /// </summary>
        private static int m_TstrMsgRetryCnt = 3;
    }

}
