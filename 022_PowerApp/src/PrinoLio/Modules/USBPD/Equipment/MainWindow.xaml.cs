/*
 * Sends newline-terminated text commands to a VISA instrument session and reads the replies, and
 * scans lists of captured power-delivery messages to find a given message and the other side's
 * reply to it. GWInstek calls Connect before each write or query, and it closes and zeroes the
 * session handles when a query fails. ValidateMsgSeq holds the search criteria: sender side,
 * message type, SOP type, VDM command and occurrence index. APIHelper.GetPDMsgFromList uses these
 * criteria to locate a message, and GetPDMsgResponseFromList uses them, from a start index the
 * caller supplies, to find the GoodCRC and the response. Both scans store the list position in the
 * found message's MsgInd and return null when nothing qualifies, while the rpt classes are
 * property-only report rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AppFramworkComponents.EquipmentLib;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Threading;
using System.Management;
using System.Timers;
using System.Net.Http;

namespace PrinoLio.Modules.USBPD.Equipment
{
    public class GWInstek : GenericVISA
    {
        /// <summary>
        /// Milliseconds that Query sleeps between writing the query and reading the reply; raising
        /// it gives the instrument longer to prepare its answer before ReadString runs.
        /// </summary>
        public int QueryDelay = 15;
        public GWInstek() : base()
        {

        }

        /// <summary>
        /// Closes the session only when VI is nonzero, then zeroes VI and Sesssion and clears
        /// m_IsConnected so that the next Connect starts from an empty session.
        /// </summary>
        public override bool Disconnect()
        {
            if (m_VisaObject.VI != 0)
            {
                m_VisaObject.Close();
                m_VisaObject.VI = 0; m_VisaObject.Sesssion = 0; m_IsConnected = false;
            }
            return true; //As of now we are using Visa32 so it does not matter whether we connect or not. Returning true always.
        }

        public override bool WriteCmd(string command)
        {
            try
            {
                // A newline terminator is appended here, so callers pass the bare command text.
                command = command + "\n";
                //Visa32 always closes the object right after writing the command so the code has been modified to re-check 
                //the connectivity each time a write command is issued.
                Connect();
                // If the first Connect did not leave m_IsConnected set, one more Connect is tried,
                // and the method returns false without writing only when that also fails.
                if (m_IsConnected)
                {
                    m_VisaObject.WriteString(command);
                }
                else
                {
                    if (Connect())
                    {
                        m_VisaObject.WriteString(command);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Connect or WriteString are reported as false rather than thrown,
                // so callers must check the result.
                return false; //return flase if any exception occures
            }
            return true; //Otherwise return true
        }

        /// <summary>
        /// Returns the raw reply text, or an empty string when any step throws; callers therefore
        /// see failure as an empty answer.
        /// </summary>
        public override string Query(string query)
        {
            query = query + "\n";
            try
            {
                Connect();
                m_VisaObject.Clear();
                m_VisaObject.WriteString(query);
                // Fixed pause of QueryDelay milliseconds (15 unless changed) between the write and
                // the read.
                System.Threading.Thread.Sleep(QueryDelay);
                return m_VisaObject.ReadString();
            }
            catch (Exception ex)
            {
                // On failure the connection is marked down and any open handle is closed and
                // zeroed, so the next WriteCmd or Query reconnects through Connect.
                m_IsConnected = false;
                if (m_VisaObject.VI != 0 || m_VisaObject.Sesssion != 0)
                {
                    m_VisaObject.Close();
                    m_VisaObject.VI = 0; m_VisaObject.Sesssion = 0; m_IsConnected = false;
                }
                return "";
            }
        }

    }
}

namespace PowerApp
{
    /// <summary>
    /// Criteria for one message search. Every constructor calls Init, so iOccurnInd always takes
    /// the occurInd argument (0 unless one is passed) and the field's starting value of 1 is
    /// replaced.
    /// </summary>
    public class ValidateMsgSeq
    {
        public SelvaDex.MsgType MsgTyp = SelvaDex.MsgType.DONTCARE;
        public SelvaDex.VDM_CMD VdmInt = SelvaDex.VDM_CMD.DONTCARE;
        public SelvaDex.VDM_CMD_Type VdmResp = SelvaDex.VDM_CMD_Type.NON;
        public SelvaDex.VDM_CMD_QC VdmInt_QC = SelvaDex.VDM_CMD_QC.DONTCARE;
        public SelvaDex.VDM_CMD_Type_QC VdmResp_QC = SelvaDex.VDM_CMD_Type_QC.NON;
        public SelvaDex.SOP_TYPE soptype = SelvaDex.SOP_TYPE.DONT_CARE;
        public bool IstesterMsg = false;
        public bool IsVDMmsg_Validating = false;
        /// <summary>
        /// Zero-based count of qualifying matches that GetPDMsgFromList skips: 0 picks the first
        /// match and 1 picks the second.
        /// </summary>
        public int iOccurnInd = 1;
        public int iPktIndex = 0;
        /// <summary>
        /// When true, GetPDMsgResponseFromList allows repeated messages from the sender before the
        /// GoodCRC, up to m_TstrMsgRetryCnt.
        /// </summary>
        public bool IsMsgRetryEn = false;
        public SelvaDex.PDMessage ExpMsg = null;

        /// <summary>
        /// Sets the _QC command fields and turns on VDM validation, and MsgTyp becomes vdm unless
        /// another type is passed. GetPDMsgFromList compares VdmInt, which this overload leaves at
        /// DONTCARE.
        /// </summary>
        public ValidateMsgSeq(SelvaDex.VDM_CMD_QC vdmint, SelvaDex.VDM_CMD_Type_QC vdmrsp, bool Iststrmsg, int occurInd = 0,
            SelvaDex.SOP_TYPE soptyp = SelvaDex.SOP_TYPE.sop, int pktIndex = 0, SelvaDex.MsgType msgtype = SelvaDex.MsgType.DONTCARE,
            bool QcData = true
)
        {
            try
            {
                Init(Iststrmsg, soptyp, occurInd);
                IsVDMmsg_Validating = true;
                VdmInt_QC = vdmint;
                VdmResp_QC = vdmrsp;
                if (msgtype == SelvaDex.MsgType.DONTCARE)
                    MsgTyp = SelvaDex.MsgType.vdm;
                else
                    MsgTyp = msgtype;

                iPktIndex = pktIndex;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// No VDM checks are enabled, so a search matches only on message type, sender side and SOP
        /// type.
        /// </summary>
        public ValidateMsgSeq(SelvaDex.MsgType tstermsg, bool Iststermsg, int occurInd = 0,
            SelvaDex.SOP_TYPE soptyp = SelvaDex.SOP_TYPE.sop,
            int pktIndex = 0)
        {
            Init(Iststermsg, soptyp, occurInd);
            MsgTyp = tstermsg;

            iPktIndex = pktIndex;
        }
        /// <summary>
        /// This overload sets MsgTyp to vdm and leaves iPktIndex as 0.
        /// </summary>
        public ValidateMsgSeq(SelvaDex.VDM_CMD vdmint, bool Iststrmsg, int occurInd = 0,
          SelvaDex.SOP_TYPE soptyp = SelvaDex.SOP_TYPE.sop)
        {
            Init(Iststrmsg, soptyp, occurInd);
            IsVDMmsg_Validating = true;
            VdmInt = vdmint;
            MsgTyp = SelvaDex.MsgType.vdm;
        }

        /// <summary>
        /// Stores the VDM command and the expected response type, and sets MsgTyp by the same
        /// DONTCARE-to-vdm rule as the QC overload.
        /// </summary>
        public ValidateMsgSeq(SelvaDex.VDM_CMD vdmint, SelvaDex.VDM_CMD_Type vdmrsp, bool Iststrmsg, int occurInd = 0,
            SelvaDex.SOP_TYPE soptyp = SelvaDex.SOP_TYPE.sop, int pktIndex = 0, SelvaDex.MsgType msgtype = SelvaDex.MsgType.DONTCARE)
        {
            try
            {
                Init(Iststrmsg, soptyp, occurInd);
                IsVDMmsg_Validating = true;
                VdmInt = vdmint;
                VdmResp = vdmrsp;
                if (msgtype == SelvaDex.MsgType.DONTCARE)
                    MsgTyp = SelvaDex.MsgType.vdm;
                else
                    MsgTyp = msgtype;

                iPktIndex = pktIndex;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shared by every constructor to set the sender side, the SOP type and the occurrence
        /// index.
        /// </summary>
        public void Init(bool Iststrmsg, SelvaDex.SOP_TYPE soptyp = SelvaDex.SOP_TYPE.sop,
            int occurInd = 0)
        {
            try
            {
                iOccurnInd = occurInd;
                IstesterMsg = Iststrmsg;
                soptype = soptyp;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Turns underscores into spaces, so "Get_Source_Cap" becomes "Get Source Cap"; a null
        /// argument throws inside the try and yields "".
        /// </summary>
        public string Get_MsgName(string msgInt)
        {
            string msg = "";
            try
            {
                msg = msgInt.Replace('_', ' ');
            }
            catch (Exception)
            {

            }
            return msg;
        }
    }

    public class APIHelper
    {

        /// <summary>
        /// Scans forward from iStartIndex for a message from the msgDetail.IstesterMsg side with
        /// equal msgType and sopType, and also equal vdmCmd when IsVDMmsg_Validating is set.
        /// Returns that message with MsgInd set to its index, or null when none qualifies or an
        /// exception occurs.
        /// </summary>
        public SelvaDex.PDMessage GetPDMsgFromList(List<SelvaDex.PDMessage> msgList, ValidateMsgSeq msgDetail,
       int iStartIndex, bool bIsFirstOccurance = false)
        {
            SelvaDex.PDMessage PDMsg = null;
            try
            {
                int iOccurences = 0;

                // A ping search forces SOP type ext on the caller's msgDetail object itself, so
                // the change stays after the call returns.
                if (msgDetail.MsgTyp == SelvaDex.MsgType.ping)
                {
                    msgDetail.soptype = SelvaDex.SOP_TYPE.ext;
                }
                for (int index = iStartIndex; index < msgList.Count; index++)
                {
                    SelvaDex.PDMessage pdMessage = msgList[index];
                    if (pdMessage.IsTesterMsg == msgDetail.IstesterMsg)
                    {
                        if (pdMessage.msgType == msgDetail.MsgTyp && pdMessage.sopType == msgDetail.soptype)
                        {
                            if (msgDetail.IsVDMmsg_Validating)
                            {
                                if (pdMessage.msgType != SelvaDex.MsgType.vdm)
                                    continue;
                                if (msgDetail.VdmInt != pdMessage.vdmCmd)
                                    continue;
                            }
                            // Whether a match counts depends on the message after it; the final
                            // list entry has no successor and is handled by the last-packet
                            // branch.
                            if (index + 1 < msgList.Count)
                            {
                                SelvaDex.PDMessage pdMngNext = msgList[index + 1];

                                if (!bIsFirstOccurance)
                                {
                                    // Outside first-occurrence mode, a match counts only when the
                                    // next message comes from the other side and has a different
                                    // type. Example: with iOccurnInd 1 and such matches at 3 and
                                    // 7, index 3 raises iOccurences to 1 and index 7 is returned.
                                    if (pdMngNext.IsTesterMsg != pdMessage.IsTesterMsg &&
                                    pdMngNext.msgType != pdMessage.msgType)
                                    {
                                        if (iOccurences == msgDetail.iOccurnInd)
                                        {
                                            pdMessage.MsgInd = index;
                                            PDMsg = pdMessage;
                                            break;
                                        }
                                        else
                                            iOccurences++;
                                    }
                                    else if (pdMessage.msgType == SelvaDex.MsgType.ping ||
                                              pdMessage.msgType == SelvaDex.MsgType.PING)
                                    {
                                        // A run of consecutive pings from one side is skipped up
                                        // to its last ping, which is returned without checking
                                        // iOccurnInd. A non-ping match followed by a same-side or
                                        // same-type message is neither counted nor returned.
                                        if (pdMngNext.IsTesterMsg == pdMessage.IsTesterMsg &&
                                       pdMngNext.msgType == pdMessage.msgType)
                                            continue;
                                        else
                                        {
                                            pdMessage.MsgInd = index;
                                            PDMsg = pdMessage;
                                            break;
                                        }
                                    }
                                }

                                else
                                {
                                    // With bIsFirstOccurance set, the first match that has a
                                    // following message is returned without looking at that
                                    // message or at iOccurnInd.
                                    pdMessage.MsgInd = index;
                                    PDMsg = pdMessage;
                                    break;
                                }
                            }
                            else
                            {
                                // for last packet
                                if (iOccurences == msgDetail.iOccurnInd)
                                {
                                    // The final list entry is returned in either mode when the
                                    // occurrence count has reached iOccurnInd.
                                    pdMessage.MsgInd = index;
                                    PDMsg = pdMessage;
                                    break;
                                }
                                else
                                    iOccurences++;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {
                PDMsg = null;
            }
            return PDMsg;
        }

        /// <summary>
        /// Looks from iStInd for the reply to the message that msgDetail describes. A GoodCRC from
        /// the opposite side is recorded in iGcrcInd, which stays -1 if none is seen and holds the
        /// latest one otherwise. The next qualifying message from the responding side is returned
        /// with MsgInd set.
        /// </summary>
        public SelvaDex.PDMessage GetPDMsgResponseFromList(List<SelvaDex.PDMessage> msgList,
            int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd, bool IsPeerResponseExp = true, bool bIsGodCRCExp = true)
        {
            SelvaDex.PDMessage PDMsg = null;
            iGcrcInd = -1;
            try
            {
                int iRetryCount = 0;
                bool bIsRetryEn = false;
                bool bIsPeerResponse = false;
                bool IsTesterMsg = msgDetail.IstesterMsg;
                // With IsPeerResponseExp false the side that ends the search is flipped, which
                // swaps the roles in the checks below.
                if (!IsPeerResponseExp)
                {
                    IsTesterMsg = !msgDetail.IstesterMsg;
                }
                for (int index = iStInd; index < msgList.Count; index++)
                {
                    SelvaDex.PDMessage pdMessage = msgList[index];
                    //Ignoring Detach and Bist messages exchange between Tester and UUT
                    if (pdMessage.msgType == SelvaDex.MsgType.detach ||
                        pdMessage.msgType == SelvaDex.MsgType.bist)
                        continue;
                    else if (pdMessage.msgType == SelvaDex.MsgType.GOODCRC && pdMessage.IsTesterMsg != msgDetail.IstesterMsg)
                    {
                        // This check uses msgDetail.IstesterMsg directly rather than the possibly
                        // flipped local, so it always looks for a GoodCRC from the side opposite
                        // the described message.
                        bIsPeerResponse = true;
                        iGcrcInd = index;
                    }
                    else if (pdMessage.IsTesterMsg == IsTesterMsg)
                    {
                        // A message from the IsTesterMsg side after the GoodCRC means the exchange
                        // has moved on, and the search ends with null. Before the GoodCRC it
                        // counts as a retry when IsMsgRetryEn is set: with the limit of 3, the
                        // third such message stops the search.
                        if (bIsPeerResponse)
                            break;
                        else
                        {
                            if (msgDetail.IsMsgRetryEn)
                            {
                                bIsRetryEn = true;
                                iRetryCount++;
                                if (iRetryCount >= m_TstrMsgRetryCnt)
                                    break;
                            }
                            else
                                break;
                        }
                    }
                    else
                    {
                        // A ping or dr_swap from the responding side is returned at once, whether
                        // or not a GoodCRC came first.
                        if (pdMessage.msgType == SelvaDex.MsgType.ping ||
                            pdMessage.msgType == SelvaDex.MsgType.dr_swap)
                        {
                            pdMessage.MsgInd = index;
                            PDMsg = pdMessage;
                            break;
                        }
                        else
                            if (bIsPeerResponse && pdMessage.IsTesterMsg != IsTesterMsg)
                        {
                            // After a GoodCRC, the first message from the responding side is the
                            // answer. Example: sender message at 5, GoodCRC from the other side at
                            // 6, reply at 7, iStInd 5: iGcrcInd becomes 6 and the reply is
                            // returned with MsgInd 7.
                            pdMessage.MsgInd = index;
                            PDMsg = pdMessage;
                            break;
                        }
                        else
                    if (!bIsGodCRCExp)
                        {
                            // With bIsGodCRCExp false, a message from the responding side is
                            // accepted even without a preceding GoodCRC; otherwise such a message
                            // ends the search with null.
                            pdMessage.MsgInd = index;
                            PDMsg = pdMessage;
                            break;
                        }
                        else
                            break;
                    }
                }
            }
            catch (Exception)
            {
                PDMsg = null;
            }
            return PDMsg;
        }
        /// <summary>
        /// Retry limit used above; it is static, so every APIHelper instance shares it.
        /// </summary>
        private static int m_TstrMsgRetryCnt = 3;

        /// <summary>
        /// Blocks the calling thread for about waitTimeMilli milliseconds by spinning on a flag
        /// that the timer's Elapsed handler sets from another thread. The thread stays busy rather
        /// than sleeping, and values of 0 or less become 1 because Timer rejects an interval of 0.
        /// </summary>
        public void WaitFor(int waitTimeMilli)
        {
            try
            {
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;
                int iTimeOut = 0;
                System.Timers.Timer tmr = new System.Timers.Timer(waitTimeMilli);
                // AutoReset false makes the timer fire only once, so the flag is set a single
                // time.
                tmr.AutoReset = false;
                tmr.Elapsed += (System.Object s, System.Timers.ElapsedEventArgs args) =>
                {
                    iTimeOut = 1;
                };
                tmr.Start();
                while (iTimeOut == 0)
                {
                }
            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// The report row classes from here on only hold values; every property is a string except
    /// ChargeCycles and DischargeCycles in rptBatteryCyclerTestData, which are ints.
    /// </summary>
    public class rptInfo
    {
        public string Item { get; set; }
        public string Information { get; set; }
    }

    public class rptPdMsg
    {
        public string PowerRole { get; set; }
        public string MessageType { get; set; }
        public string Description { get; set; }
    }

    public class rptIvData
    {
        public string PDO { get; set; }
        public string VAC { get; set; }
        public string OCP { get; set; }
        public string Percentage { get; set; }
    }

    public class rptEfficiencyData
    {
        public string PDO { get; set; }
        public string VAC { get; set; }
        public string Loading { get; set; }
        public string Power_Out { get; set; }
        public string Power_In { get; set; }
        public string Efficiency { get; set; }
        public string DoE_VI_Limit { get; set; }
        public string DoE_Margin { get; set; }
        public string CoC_Tier2_Limit { get; set; }
        public string CoC_Margin { get; set; }
    }
    public class rptBatteryCyclerTestData
    {
        public string Threshold { get; set; }
        public string StartingCycle { get; set; }
        public int ChargeCycles { get; set; }
        public int DischargeCycles { get; set; }
    }
    public class rptMultiData
    {
        public string Port1_PDO { get; set; }
        public string Port2_PDO { get; set; }
        public string Port1_Voltage { get; set; }
        public string Port1_Current { get; set; }
        public string Port1_Loading { get; set; }
        public string Port2_Voltage { get; set; }
        public string Port2_Current { get; set; }
        public string Port2_Loading { get; set; }
    }

    public class rptHubData
    {
        public string Port1_PDO { get; set; }
        public string Port2_PDO { get; set; }
        public string Port1_Voltage { get; set; }
        public string Port2_Voltage { get; set; }
        public string Percentage_Vol { get; set; }
        public string Port1_Current { get; set; }
        public string Port2_Current { get; set; }
        public string Percentage_Cur { get; set; }
    }

    public class rptCableData
    {
        public string PDO { get; set; }
        public string Port1_Voltage { get; set; }
        public string Port2_Voltage { get; set; }
        public string Percentage_Vol { get; set; }
        public string Port1_Current { get; set; }
        public string Port_Current { get; set; }
        public string Percentage_Cur { get; set; }
        public string IR_Drop_mohm { get; set; }
    }

    public class rptVDM
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class rptAttachDetachFlipData
    {
        public string Test_Type { get; set; }
        public string Cycle_Count { get; set; }
        public string Cycle_Duration { get; set; }
        public string C2_Type { get; set; }
        public string Result { get; set; }
    }
}
