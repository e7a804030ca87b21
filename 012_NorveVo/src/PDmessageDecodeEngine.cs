/*
 * Decodes captured CC-line streamer records into PD message objects, one record per
 * DecodeCClineInfo call. Each record's bytes are bit-reversed and searched for a fixed codeword,
 * and the bits around it give a detail field and two 64-bit timestamps. Records of at most 35
 * bytes go to DecodeAssertionMessage, records whose reversed detail value is 10 or 26 go to the DP
 * AUX decoder, and the rest go to DecodePDMessage. Results reach AddAllMessage through
 * AddPDMessage or AddAssertionMsgToList; AddAllMessage keeps m_TotalMessageList ordered by start
 * time and feeds SnifferDataRead while the sniffer is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

using AppFrameWork;
using DPAUXModule;
using DPAuxDecoder;
using DPAuxDecoder.Models;
using DPAuxDecoder.Decoder;
using HelperC2Lib = SelvaDex.HelperC2Lib;

namespace NorveVo
{
    /// <summary>
    /// One instance is built per port index. Its lists and counters grow for the life of the
    /// instance. m_LogBMCDecoded, m_plotind and NewCClinePktEvent are static, so every instance
    /// shares them, and a change made through one instance is seen by all of them.
    /// </summary>
    public class PDmessageDecodeEngine
    {
        /// <summary>
        /// Set only through Set_Tester_Temperature_Error, which the tester-error branches of
        /// DecodeAssertionMessage call with true. The setter ignores the call while RTDataManager
        /// reports offline data, so this flag can only turn on during live capture.
        /// </summary>
        public bool IsTesterError { get; private set; }
        /// <summary>
        /// Static switch for the verbose LocalLog and ErrorCase traces throughout this class.
        /// Because it is static, turning it on for one port turns it on for every engine instance.
        /// </summary>
        public static bool m_LogBMCDecoded = false;

        public int m_iChunkSpInd = 0;
        public bool m_ErrorOccured = false;
        /// <summary>
        /// Set by DecodeCClineInfo to the raw byte count of the record it last decoded. The method
        /// itself always starts reading a record from index 0.
        /// </summary>
        public int m_iChunkStInd = 0;
        public int m_iPrevMsgStartInd = 0;
        /// <summary>
        /// Set to m_MsgList.Count at the end of each DecodePDMessage call that gets past the early
        /// returns.
        /// </summary>
        public int m_iMsgIndex = 0;
        /// <summary>
        /// Sequence number that AddPDMessage writes into msg.MsgInd and then increments, so it
        /// overwrites any MsgInd set while decoding. Messages added through AddAssertionMsgToList
        /// don't advance it.
        /// </summary>
        private int m_iMsgCnt = 0;
        /// <summary>
        /// Scratch value that UpdateMessageCount fills from the dictionary just before writing back
        /// the incremented count.
        /// </summary>
        private int m_PDMsgCnt = 0;
        public int m_iValidChunkCnt = 0;

        /// <summary>
        /// Every message passed to AddPDMessage ends up here, even when AddAllMessage rejects it.
        /// GetCCLineData_SignalMask hands out this same list instance.
        /// </summary>
        public List<SelvaDex.PDMessage> m_MsgList = null;
        /// <summary>
        /// Holds the assertion messages routed through AddAssertionMsgToList. Entries are added
        /// even when AddAllMessage later rejects the message.
        /// </summary>
        public List<SelvaDex.PDMessage> m_AssertionMsgs = null;

        /// <summary>
        /// Holds every message accepted by AddPacketToMsgList, kept in start-time order by the
        /// insertion logic in AddAllMessage.
        /// </summary>
        [NonSerialized()]
        public List<SelvaDex.PDMessage> m_TotalMessageList = null;

        /// <summary>
        /// One entry per DP AUX packet handed to AuxDecodeEngine.DecodePacket. The entry is
        /// whatever DecodePacket returned, so it may be null.
        /// </summary>
        public List<DPAuxPacket> m_AuxPacketList = null;
        public List<AMS_validation.AtomicMessageSequence> m_AMSSeqLst = null;

        //To count total packet
        public int m_TotalPacketCount = 0;

        public bool m_bUpdateDGV = false;
        /// <summary>
        /// PD bit-stream decoder. DecodePDMessage calls Init(false) on it before every
        /// DecodePD_Message call, so no state carries over from the previous message.
        /// </summary>
        public PDClassFactory m_pdClassFact = null;
        /// <summary>
        /// Static plot index shared by all instances. It is incremented for every message sent to
        /// the sniffer and set back to 1 by ResetPlotIndex.
        /// </summary>
        public static int m_plotind = 1;
        public int m_PacketCount = 0; //Total Packet count - # for loging purpose
        /// <summary>
        /// Overwritten with the port argument by AddPDMessage and AddAssertionMsgToList.
        /// AddAllMessage then passes it to SnifferDataRead.
        /// </summary>
        public int m_iPortIndex = 0; //Port index to show CC channel wave base on which index is selected
        /// <summary>
        /// When false, AddPacketToMsgList accepts every message. When true, soft assertions are
        /// rejected, and C-type assertions are accepted only when
        /// RTDataManager.bAddFunctionalAssertionPacket is set.
        /// </summary>
        public bool m_IsonlineMode = false;
        /// <summary>
        /// Flipped on every DP AUX record that DecodeCClineInfo handles, so it alternates between
        /// true and false from one DP record to the next.
        /// </summary>
        public bool bIsDpRequest = false;
        public DPAUXModule.DPAuxPackets prevPkt = null;

        //DP code additions
        public DecodeEngine AuxDecodeEngine = null;

        //DP License Check
        public bool DPAUXLicenseState = false;

        /// <summary>
        /// Ensures the DP AUX licence notice is added only once. After the first unlicensed DP
        /// record, later ones are dropped with bAddStatus set to false.
        /// </summary>
        public bool DPFailStatusUpdated = false;

        //Message count per message type for GUI update
        public Dictionary<SelvaDex.MsgType, int> m_PDMessageType = new Dictionary<SelvaDex.MsgType, int>();

        /// <summary>
        /// portInd only seeds m_iPortIndex; the add methods overwrite it later. All lists start
        /// empty, so the decode methods can add to them without null checks.
        /// </summary>
        public PDmessageDecodeEngine(int portInd)
        {
            //Variable Initialization
            m_MsgList = new List<SelvaDex.PDMessage>();
            m_AssertionMsgs = new List<SelvaDex.PDMessage>();
            m_TotalMessageList = new List<SelvaDex.PDMessage>();

            m_AuxPacketList = new List<DPAuxPacket>();

            m_pdClassFact = new PDClassFactory();
            m_iPortIndex = portInd;
            m_TotalPacketCount = 0;
            m_AMSSeqLst = new List<AMS_validation.AtomicMessageSequence>();
            bIsDpRequest = false;
            prevPkt = null;

            // One DP AUX decoder per engine. Each licensed DP record passes its reordered bytes
            // through DecodePacket on this object.
            AuxDecodeEngine = new DPAuxDecoder.Decoder.DecodeEngine();
        }

        /// <summary>
        /// Entry point for one streamer record. It bit-reverses the bytes, finds the codeword, and
        /// extracts the detail fields and timestamps. It then picks the assertion, DP AUX or PD
        /// path. The return value is the assertion description, the PD summary string from
        /// DecodePDMessage, or "-" for DP records, for empty input and after any exception.
        /// bAddStatus reports whether the chosen path added the message.
        /// </summary>
        public string DecodeCClineInfo(PDMessageStSpCwInd pdMsgStSpCwInd, out bool bAddStatus)
        {
            #region Complete Codword
            // Stays "-" for an empty record, for DP AUX records, and whenever an exception reaches
            // the outer catch before RetString is reassigned.
            string RetString = "-";
            bAddStatus = false;

            try
            {
                // An empty record skips decoding entirely: bAddStatus stays false and the method
                // returns "-".
                if (pdMsgStSpCwInd.Rawdatalst.Count > 0)
                {
                    int iStartIndex = 0;
                    int iEndIndex = 0;

                    if (m_LogBMCDecoded)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CodeWord Index --- " + pdMsgStSpCwInd.iCodeWordIndex.ToString(), AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    }

                    // Both global indices start as the record's codeword byte index. The stop
                    // index is later multiplied by 8 to get the bit limit passed to
                    // DecodePDMessage, and the start index is passed as DecodePDMessage's
                    // icodewrdInd argument, which that method recomputes anyway.
                    int iChunkNowGlobalStartIndex = 0;
                    int iChunkNowGlobalStopIndex = 0;
                    iStartIndex = 0;
                    iEndIndex = pdMsgStSpCwInd.Rawdatalst.Count;

                    iChunkNowGlobalStartIndex = pdMsgStSpCwInd.iCodeWordIndex;
                    iChunkNowGlobalStopIndex = pdMsgStSpCwInd.iCodeWordIndex;

                    if (m_LogBMCDecoded)
                    {
                        string strBitcount = "CW Ind: " + iStartIndex.ToString() + "-" + iEndIndex.ToString() + "=" + (iEndIndex - iStartIndex).ToString();
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, strBitcount, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    }

                    //Reverse bits of each byte
                    List<byte> byteList = new List<byte>();
                    // Each byte is bit-reversed by SwapEndiannes, so 0x29 becomes 0x94. All later
                    // bit parsing works on these reversed bytes. The DP path and the raw-data log
                    // still read the untouched Rawdatalst.
                    for (int i = iStartIndex; i < iEndIndex; i++)
                    {
                        byteList.Add(SwapEndiannes(pdMsgStSpCwInd.Rawdatalst[i]));
                    }

                    //Update Index
                    m_iChunkStInd = iEndIndex;

                    // Logs the raw bytes before reversal as two-digit hex separated by spaces, for
                    // example "0A 1B ".
                    if (m_LogBMCDecoded)
                    {
                        String strByteData = "";
                        for (int i = iStartIndex; i < iEndIndex; i++)
                            strByteData += pdMsgStSpCwInd.Rawdatalst[i].ToString("X").PadLeft(2, '0') + " ";

                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "Packet data : " + strByteData, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    }

                    UInt32 T_uiMsgDetail1 = 0;     //Rp,Rd,Tx,Rx functional status
                    UInt32 T_uiMsgDetail2 = 0;

                    UInt64 T_ulTimeStampStart = 0;
                    UInt64 T_ulTimeStampStop = 0;

                    // Byte-count threshold that picks the path. A record of 35 bytes or fewer is
                    // treated as an assertion record. For a longer record, only the bytes from
                    // iCodeWordIndex onward are searched for the codeword.
                    int iValidMsgBitCnt = 35;   //valid message length 
                    int iCodewordIndex = -1;

                    List<byte> csByteList = null;
                    bool bCodewordExist = false;

                    UInt32 T_uiStartRpVlt = 0, T_uiStopRpVlt = 0, T_iCurrentRp = 0, T_iPreviousRp = 0;
                    // The final else below can only run if neither comparison holds. As written,
                    // one of the first two branches is always taken, so csByteList is always set.
                    if (byteList.Count <= iValidMsgBitCnt)
                    {
                        bCodewordExist = true;
                        csByteList = byteList;
                    }
                    else if (byteList.Count > iValidMsgBitCnt)
                    {
                        // List.GetRange throws when iCodeWordIndex exceeds the record length. The
                        // outer catch then logs the error, and the method returns "-" with
                        // bAddStatus false.
                        csByteList = byteList.GetRange(pdMsgStSpCwInd.iCodeWordIndex, pdMsgStSpCwInd.Rawdatalst.Count - pdMsgStSpCwInd.iCodeWordIndex);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, "DecodeCClineInfo(0 - Error: Unexpected streamer data");
                    }
                    //Convert to Bits
                    string strBitList = "";
                    // Builds an MSB-first string of '0'/'1' characters, eight per byte. For
                    // example, reversed byte 0x94 contributes "10010100".
                    for (int i = 0; i < csByteList.Count; i++)
                    {
                        strBitList += Convert.ToString(csByteList[i], 2).PadLeft(8, '0');
                    }

                    //Find Codeword if it is there
                    String strCodeWord = "011111111111111110";
                    // bStatus records whether the pattern was found. DecodePDMessage receives it
                    // as bCodewordExist, and when it is false the message gets a NOCC_FOUND error.
                    bool bStatus = false;
                    if (!strBitList.Contains(strCodeWord))
                        bStatus = false;
                    else
                        bStatus = true;

                    if (m_LogBMCDecoded)
                    {
                        string strFpgaVer = Convert.ToUInt32(strCodeWord, 2).ToString("X");
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "Codeword = 0x" + strFpgaVer, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    }

                    if (strBitList.Contains(strCodeWord))
                    {
                        //Find Code word index in total  bit
                        int iCwInd = strBitList.IndexOf(strCodeWord);

                        // Field widths around the codeword: 7 detail bits on each side, followed
                        // by two 64-bit timestamps (start, then stop).
                        int iMsgDetailLen = 7;
                        int iHdrTimeStampDetailLen = 7;
                        int iTimeStampLen = 32 * 2;

                        //Calculate  Global Codeword Index
                        iCodewordIndex = iChunkNowGlobalStopIndex * 8;

                        // Requires at least 71 bits from the codeword position. The Substring
                        // calls below read past that point, and if they run short they throw. In
                        // that case the outer catch returns the current RetString.
                        if (strBitList.Length - iCwInd >= (iHdrTimeStampDetailLen + iTimeStampLen))
                        {
                            // Layout read from the bit string, worked with the codeword at bit 7:
                            // detail1 is bits 0–6, the codeword is bits 7–24, detail2 is bits
                            // 25–31, the start timestamp is bits 32–95, and the stop timestamp is
                            // bits 96–159. If the codeword sits before bit 7, the first Substring
                            // throws.
                            string strMsgData1 = strBitList.Substring(iCwInd - iMsgDetailLen, iMsgDetailLen);
                            string strMsgData2 = strBitList.Substring(iCwInd + strCodeWord.Length, iHdrTimeStampDetailLen);

                            int iStartIndex_CWCount = iCwInd + strCodeWord.Length + iHdrTimeStampDetailLen;
                            String strTimeStampStart = strBitList.Substring(iStartIndex_CWCount, iTimeStampLen);
                            String strTimeStampStop = strBitList.Substring(iStartIndex_CWCount + iTimeStampLen, iTimeStampLen);

                            // Each detail field is at most 7 bits, so both values fall in 0–127.
                            // They stay 0 when the codeword is missing or the timestamp bits are
                            // too short.
                            T_uiMsgDetail1 = Convert.ToUInt16(strMsgData1, 2);
                            T_uiMsgDetail2 = Convert.ToUInt16(strMsgData2, 2);
                            T_ulTimeStampStart = Convert.ToUInt64(strTimeStampStart, 2);
                            T_ulTimeStampStop = Convert.ToUInt64(strTimeStampStop, 2);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "Insuffient TS byte list : codeword index = " + pdMsgStSpCwInd);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "Invalid codeword : codeword index = " + pdMsgStSpCwInd);
                    }

                    // The timestamps are reordered by GetTimestampCClineStreamerData before any
                    // conversion. DecodeAssertionMessage receives the unconverted T_ values and
                    // repeats this reordering itself.
                    UInt64 ulTimeStampStart = GetTimestampCClineStreamerData(T_ulTimeStampStart);
                    UInt64 ulTimeStampStop = GetTimestampCClineStreamerData(T_ulTimeStampStop);

                    //Start Stop time in seconds
                    double dTimeSt = 0.0;
                    double dTimeSp = 0.0;

                    // Converts ticks to seconds with RTDataManager when it exists; otherwise it
                    // multiplies by HelperC2Lib.TimeStampMultiplier. DecodeAssertionMessage and
                    // DecodePDMessage always use the multiplier form.
                    if (FWAppObj.FWHost.RTDataManager != null)
                    {
                        dTimeSt = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)ulTimeStampStart);
                        dTimeSp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)ulTimeStampStop);
                    }
                    else
                    {
                        dTimeSt = ulTimeStampStart * HelperC2Lib.TimeStampMultiplier;
                        dTimeSp = ulTimeStampStop * HelperC2Lib.TimeStampMultiplier;
                    }

                    // This message object is used only on the assertion path, where
                    // DecodeAssertionMessage fills it in and may add it, and by the trailing debug
                    // log. The PD and DP paths build their own message objects.
                    SelvaDex.PDMessage pdMsg = new SelvaDex.PDMessage();
                    pdMsg.dStartTime = dTimeSt;
                    pdMsg.dStopTime = dTimeSp;
                    pdMsg.StartTickIndex = (long)ulTimeStampStart;
                    pdMsg.StopTickIndex = (long)ulTimeStampStop;

                    bool _IsDpMessage = false;

                    // The detail field is passed through HelperC2Lib.ReverseNumber with width 7.
                    // Only the results 10 and 26 send a non-assertion record to the DP AUX branch.
                    UInt32 TempMsgDetail = HelperC2Lib.ReverseNumber(T_uiMsgDetail1, 7);
                    if ((TempMsgDetail == 10) || (TempMsgDetail == 26))
                    {
                        _IsDpMessage = true;
                    }

                    string strMsgType = "NONE";

                    // Short records take this branch whether or not the codeword was found. The
                    // out parameters replace dTimeSt and dTimeSp with times that
                    // DecodeAssertionMessage computes from the multiplier.
                    if (bCodewordExist)
                    {
                        RetString = DecodeAssertionMessage(pdMsgStSpCwInd, out bAddStatus, T_uiMsgDetail1, T_uiMsgDetail2, T_ulTimeStampStart, T_ulTimeStampStop,
                            out dTimeSt, out dTimeSp, pdMsg, out strMsgType);
                    }
                    else
                    {
                        if (!_IsDpMessage)
                        {
                            // Check for FPGA RP detection FW Rev 
                            if (strBitList.Contains(strCodeWord))
                            {
                                // By argument position, GetFPGA_RpDetection writes the two 8-bit
                                // Rp fields into T_uiStartRpVlt and T_uiStopRpVlt. DecodePDMessage
                                // receives those two values as startrp and stopRp. When the
                                // codeword is absent, all four values stay 0.
                                GetFPGA_RpDetection(ref T_iCurrentRp, ref T_iPreviousRp, ref T_uiStartRpVlt, ref T_uiStopRpVlt, strBitList, strCodeWord);
                            }

                            // iCodewordIndex (codeword byte index × 8, or -1 when the codeword is
                            // absent) becomes DecodePDMessage's bit-pair limit iValMsgBitCnt. The
                            // full reversed byteList is passed, not the trimmed csByteList.
                            strMsgType = DecodePDMessage(byteList, T_uiMsgDetail1, T_uiMsgDetail2, T_ulTimeStampStart, T_ulTimeStampStop, iCodewordIndex, bStatus,
                                iChunkNowGlobalStartIndex, T_uiStartRpVlt, T_uiStopRpVlt, pdMsgStSpCwInd.iPortInd, pdMsgStSpCwInd.iMsgInd, out bAddStatus);
                            RetString = strMsgType;
                        }
                        else
                        {
                            #region DP Aux
                            // Toggled before the licence check, so it also flips for records that
                            // end up being dropped.
                            bIsDpRequest = !bIsDpRequest;
                            //This is Aux Decoder i.e DP AUX decoding
                            bAddStatus = true;

                            // DP messages get their own object with category DP_AUX. AddPDMessage
                            // leaves that category in place rather than forcing SERVICE.
                            SelvaDex.PDMessage msgDp = new SelvaDex.PDMessage();
                            msgDp.m_MsgCategory = SelvaDex.MsgCatagory.DP_AUX;
                            msgDp.dStartTime = dTimeSt;
                            msgDp.dStopTime = dTimeSp;
                            msgDp.StartTickIndex = (long)ulTimeStampStart;
                            msgDp.StopTickIndex = (long)ulTimeStampStop;

                            // Without the licence, a single notice message is added the first
                            // time. Every later DP record returns with bAddStatus false and adds
                            // nothing.
                            if (!DPAUXLicenseState)
                            {
                                if (!DPFailStatusUpdated)
                                {
                                    msgDp.MsgDesc = "Enable DP AUX Sniffer License";
                                    AddPDMessage(msgDp, 1, pdMsgStSpCwInd.iMsgInd);
                                    DPFailStatusUpdated = true;
                                }
                                else
                                    bAddStatus = false;
                            }
                            else
                            {
                                // The codeword index must fall inside the record, because the raw
                                // byte at that index decides both whether decoding happens and the
                                // tester/DUT direction.
                                if (byteList.Count > pdMsgStSpCwInd.iCodeWordIndex)
                                {
                                    // Decoding needs strMsgType to match the SCRAMBLEREQ declared
                                    // name and the raw byte at the codeword index to be 0x0A or
                                    // 0x1A. Any other combination only writes an ErrorCase log
                                    // line, and the message is still added below with no AUX
                                    // details.
                                    if (strMsgType == SelvaDex.MsgType.SCRAMBLEREQ.DeclaredName() &&
                                            (pdMsgStSpCwInd.Rawdatalst[pdMsgStSpCwInd.iCodeWordIndex] == 0x0A ||
                                                pdMsgStSpCwInd.Rawdatalst[pdMsgStSpCwInd.iCodeWordIndex] == 0x1A))
                                    {
                                        // The raw byte already checked above sets the direction:
                                        // 0x0A marks a DUT message and 0x1A a tester message.
                                        UpdateTesterDUTDetails(pdMsgStSpCwInd, msgDp);

                                        // Working copy of the codeword index.
                                        // RemoveFirstZeroInRawData lowers it by one when it drops
                                        // a leading zero byte, which keeps it aligned with the
                                        // shortened list.
                                        int T_CodeWordIndex = pdMsgStSpCwInd.iCodeWordIndex;

                                        #region New code to decode
                                        DPAuxDecoder.Helper.WriteToLogger("--------------------------------------------------");
                                        DPAuxDecoder.Helper.WriteToLogger("Actual data");
                                        string bytes = "";
                                        // Copies every raw, non-reversed byte into PdoByteList.
                                        // SnifferDataRead later prints these bytes as the raw
                                        // packet text for DP_AUX rows.
                                        for (int bytesind = 0; bytesind < pdMsgStSpCwInd.Rawdatalst.Count; bytesind++)
                                        {
                                            bytes += pdMsgStSpCwInd.Rawdatalst[bytesind].ToString("X").PadLeft(2, '0') + " ";

                                            msgDp.PdoByteList.Add(pdMsgStSpCwInd.Rawdatalst[bytesind]);
                                        }

                                        DPAuxDecoder.Helper.WriteToLogger(bytes);
                                        List<byte> afterZeroRemove = new List<byte>();
                                        // Either a shortened copy of the raw bytes or the raw list
                                        // itself. SwapBytes_Four only reads from it, so the record
                                        // is not modified.
                                        afterZeroRemove = RemoveFirstZeroInRawData(pdMsgStSpCwInd, ref T_CodeWordIndex);

                                        List<byte> afterSwap = new List<byte>();
                                        // Only bytes before the adjusted codeword index reach the
                                        // AUX decoder, reordered in groups of four.
                                        SwapBytes_Four(T_CodeWordIndex, afterZeroRemove, afterSwap);

                                        DPAuxDecoder.Helper.WriteToLogger("After four bytes swap");
                                        string swapD = "";
                                        for (int swapInd = 0; swapInd < afterSwap.Count; swapInd++)
                                        {
                                            swapD += afterSwap[swapInd].ToString("X").PadLeft(2, '0') + " ";
                                        }
                                        DPAuxDecoder.Helper.WriteToLogger(swapD);

                                        DPAuxPacket auxpkt = new DPAuxPacket();
                                        auxpkt.StartTime = msgDp.dStartTime;
                                        auxpkt.StopTime = msgDp.dStopTime;
                                        // Gives the AUX packet the global index that AddAllMessage
                                        // will assign to msgDp next, provided the message is
                                        // accepted and m_TotalPacketCount doesn't change in
                                        // between.
                                        auxpkt.ActualGlbInd = m_TotalPacketCount;
                                        // DecodePacket's return value replaces auxpkt. If it
                                        // returns null, msgDp keeps only its timing and raw bytes,
                                        // and a null entry is still added to m_AuxPacketList.
                                        auxpkt = AuxDecodeEngine.DecodePacket(afterSwap, auxpkt);
                                        if (msgDp != null && auxpkt != null)
                                        {
                                            //Update PD Message for DP AUX Sniffing
                                            msgDp.AuxMsgTy = auxpkt.MsgType;
                                            msgDp.AuxCmd = auxpkt.CmdType;
                                            msgDp.AuxTransTy = auxpkt.TransactType;

                                            // The three names are joined by ": ". For command
                                            // packets, the address (padded to at least five hex
                                            // digits) and the length are appended directly. For
                                            // example, address 0x100 and length 16 append "Addr:
                                            // 0x00100 Len: 16", and a read transaction then adds "
                                            // MOT: " with the MOT value.
                                            msgDp.MsgDesc = string.Format("{0}: {1}: {2}", auxpkt.TransactType.DeclaredName(), auxpkt.MsgType.DeclaredName(), auxpkt.CmdType.DeclaredName());
                                            if (auxpkt.MsgType == SelvaDex.DPEnum.Enums.AUXMessageType.Command)
                                            {
                                                msgDp.MsgDesc += string.Format("Addr: 0x{0} Len: {1}",
                                                        auxpkt.Address.ToString("X").PadLeft(5, '0'), auxpkt.DataLengthBy);

                                                if (auxpkt.TransactType == SelvaDex.DPEnum.Enums.TransactionType.Read)
                                                    msgDp.MsgDesc += string.Format(" MOT: {0}", auxpkt.MOT);
                                            }

                                            msgDp.AUXPldInfo = auxpkt.FieldInfo;
                                        }
                                        m_AuxPacketList.Add(auxpkt);
                                        #endregion
                                    }
                                    else
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase,
                                                "Messgae type " + strMsgType + " or code word index mismatch", AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                                    }
                                }

                                // DP messages are always added with port 1, so m_iPortIndex
                                // becomes 1 and the sniffer row uses port 1 whatever the record's
                                // iPortInd is.
                                AddPDMessage(msgDp, 1, pdMsgStSpCwInd.iMsgInd);
                            }
                            #endregion
                        }
                    }

                    // The log shows the assertion-path pdMsg's direction and FSM text. On the PD
                    // and DP paths that object is never filled, so it reports the defaults of a
                    // new message.
                    if (m_LogBMCDecoded)
                    {
                        string strBy = "DUT";
                        if (pdMsg.IsTesterMsg)
                            strBy = "Tester";

                        string logLine = "Message type : " + strMsgType;
                        logLine += "Packet initiated by : " + strBy;
                        logLine += " Packet decoded at : " + DateTime.Now.ToString();

                        if (pdMsg.msgTypeSec == SelvaDex.MsgTypeSec.FSM_STATE_CHANGE)
                            logLine += " , FSM state change " + pdMsg.MsgDesc;

                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, logLine, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "---------------------------------------------", AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    }

                    CalcPacketTimeDiff();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends up here. bAddStatus keeps whatever value
                // it had reached, so a message added before the failure still reports true.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : DecodeCClineInfo() - " + ex.ToString());
            }

            return RetString;
            #endregion

        }

        #region Packet display interval calc
        static bool CalcPacketTimeDiff()
        {
            bool bStatus = true;

            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, string.Format("CalcPacketTimeDiff - {0}", ex));
            }

            return bStatus;
        }
        #endregion

        /// <summary>
        /// Converts a time in seconds back into the streamer's reversed byte form. It goes seconds
        /// → ticks through RTDataManager, then through the timestamp reordering, then to MSB-first
        /// bits, then to bytes, and finally bit-reverses each byte. If RTDataManager is null, the
        /// access throws and an empty list is returned.
        /// </summary>
        public List<byte> Identify_Time_Utility_tool(double dTimeSt)
        {
            List<byte> byteList = new List<byte>();

            try
            {
                Double dtime = dTimeSt;
                Double tickt = FWAppObj.FWHost.RTDataManager.GetTicksForTime(dtime);
                // The double tick value is truncated to UInt64 and passed through the same
                // half-word reordering used when decoding, so the output follows the streamer's
                // layout.
                UInt64 tick = GetTimestampCClineStreamerData((UInt64)tickt);

                // Binary text without leading zeros. Its length is the position of the highest set
                // bit plus one, so byte boundaries are counted from the most significant set bit,
                // not from bit 63.
                String strHexTime = Convert.ToString((long)tick, 2);
                int NumberChars = strHexTime.Length;
                // Integer division drops the trailing bits. For example, a 20-character string
                // yields 2 bytes built from characters 0–15, and characters 16–19 are lost.
                byte[] bytes = new byte[NumberChars / 8];

                for (int i = 0; i < bytes.Length; i++)
                {
                    for (int j = 0; j <= 7; j++)
                    {
                        // Packs eight characters MSB first: character j of the group sets bit 7 −
                        // j, so "10010100" becomes 0x94.
                        bytes[i] |= (byte)(((strHexTime[i * 8 + j] == '1') ? 1 : 0) << (7 - j));
                    }
                }

                for (int i = 0; i < bytes.Length; i++)
                {
                    // Bit-reverses each packed byte, the inverse of the reversal DecodeCClineInfo
                    // applies, so 0x94 is stored as 0x29.
                    byteList.Add(SwapEndiannes(bytes[i]));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "Identify_Time_Utility_tool() - " + ex.ToString());
            }

            return byteList;
        }

        /// <summary>
        /// Sets direction from the raw byte at the codeword index: 0x0A marks a DUT message and any
        /// other value a tester message. The only caller passes records where that byte is 0x0A or
        /// 0x1A.
        /// </summary>
        private static void UpdateTesterDUTDetails(PDMessageStSpCwInd pdMsgStSpCwInd, SelvaDex.PDMessage msgDp)
        {
            if (pdMsgStSpCwInd.Rawdatalst[pdMsgStSpCwInd.iCodeWordIndex] == 0x0A)
            {
                msgDp.IsTesterMsg = false;
            }
            else
            {
                msgDp.IsTesterMsg = true;

            }
        }

        //swap the first bit to last bit.
        //It will convert 0x000029A5 -> 0xA5A92900
        static void SwapBytes_Four(int iCodeWordIndex, List<byte> afterZeroRemove, List<byte> afterSwap)
        {
            // Reverses each four-byte group below iCodeWordIndex, and reverses a final partial
            // group too. With iCodeWordIndex 6 and bytes b0…b7, the output is b3 b2 b1 b0 b5 b4;
            // b6 and b7 are left out.
            for (int i = 0; i < iCodeWordIndex; i = i + 4)
            {
                // Only the group's first index is checked against the list length. Indices inside
                // the group are limited by iCodeWordIndex, not by Count.
                if (afterZeroRemove.Count > i)
                {
                    for (int n = i + 3; n >= i; n--)
                    {
                        // Drops positions at or beyond the codeword index, so the tail of a
                        // partial group is skipped rather than padded.
                        if (n < iCodeWordIndex)
                            afterSwap.Add(afterZeroRemove[n]);
                    }
                }
            }
        }

        /// <summary>
        /// Drops one leading zero byte, if present, and lowers iCodeWordIndex by one so it still
        /// points at the same byte. Only the first byte is examined, so a record starting with two
        /// zeros keeps its second zero.
        /// </summary>
        static List<byte> RemoveFirstZeroInRawData(PDMessageStSpCwInd pdMsgStSpCwInd, ref int iCodeWordIndex)
        {
            List<byte> afterZeroRemove = new List<byte>();

            // Reads index 0 without a length check. The caller reaches this only for records whose
            // count is above the codeword index, so the list is not empty.
            if (pdMsgStSpCwInd.Rawdatalst[0] == 0)
            {
                // List.GetRange returns a new list holding bytes 1 to the end.
                afterZeroRemove = pdMsgStSpCwInd.Rawdatalst.GetRange(1, (pdMsgStSpCwInd.Rawdatalst.Count - 1));
                iCodeWordIndex = iCodeWordIndex - 1;
            }
            else
            {
                // Returns the caller's own list instance, not a copy. SwapBytes_Four only reads
                // from it.
                afterZeroRemove = pdMsgStSpCwInd.Rawdatalst;
            }

            return afterZeroRemove;
        }

        /// <summary>
        /// Reverses the bit order within a byte: bit 0 becomes bit 7, and so on. For example 0x01
        /// gives 0x80 and 0x29 (00101001) gives 0x94 (10010100). Applying it twice returns the
        /// original byte.
        /// </summary>
        public byte SwapEndiannes(byte bytelist)
        {
            byte uiFinalword = 0;

            try
            {

                byte ByteWord = 0;
                ByteWord = bytelist;

                byte Bit = 0;
                // Starts from the input's lowest bit and shifts each result left before adding the
                // next higher input bit, so the input's bit 7 ends up in bit 0.
                Bit = (byte)(ByteWord & 0x01);
                uiFinalword = Bit;

                Bit = (byte)((ByteWord >> 1) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);

                Bit = (byte)((ByteWord >> 2) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);

                Bit = (byte)((ByteWord >> 3) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);

                Bit = (byte)((ByteWord >> 4) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);

                Bit = (byte)((ByteWord >> 5) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);

                Bit = (byte)((ByteWord >> 6) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);

                Bit = (byte)((ByteWord >> 7) & 0x01);
                uiFinalword = (byte)((uiFinalword << 1) | Bit);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : SwapEndiannes()" + ex);
            }

            return uiFinalword;
        }

        //return stop bit index
        public string DecodePDMessage(List<byte> byteList, UInt32 uiMsgDetail1, UInt32 uiMsgDetail2, UInt64 ulTimeStampStart,
            UInt64 ulTimeStampStop, int iValMsgBitCnt, bool bCodewordExist,
            int icodewrdInd, UInt32 startrp, UInt32 stopRp, int iportInd, int imsgInd, out bool bMsgAdded)
        {
            // Decodes one PD record. It converts the reversed bytes to bits, locks onto the
            // alternating run that marks a message start, and maps each bit pair to one PD bit. It
            // then shifts the timestamps by direction, decodes the header and payload, and may add
            // the message. It returns a summary string, or the SCRAMBLEREQ name when no start is
            // found or an exception occurs early.
            bMsgAdded = false;
            // Default result. It is also returned unchanged when
            // FindMessageStartIndexAndTimestampIndex returns -1 or 0.
            string strMsg = String.Format("{0}", SelvaDex.MsgType.SCRAMBLEREQ.DeclaredName());

            try
            {
                String strbitList = "";
                // The caller's icodewrdInd is replaced with the byte count minus 22. For example,
                // 100 bytes give 78, and bytes 78–99 are excluded from the bit string.
                icodewrdInd = byteList.Count - 22;

                if (icodewrdInd > byteList.Count)
                    icodewrdInd = byteList.Count;

                // Records of 22 bytes or fewer use every byte. For them, the add check near the
                // end (Count > icodewrdInd) fails, so such messages are never added.
                if (icodewrdInd <= 0)
                    icodewrdInd = byteList.Count;

                // Computed before the 10000 cap. With 100 bytes it is 76, so in ConvertToBitList
                // only byte 77 (the last one used) is dropped when it is zero.
                int iPaddedZeros = icodewrdInd - 2;

                //FW version change option total packet length is 10000
                if (icodewrdInd > 10000)
                    icodewrdInd = 10000;

                // Builds the MSB-first bit string from the first icodewrdInd reversed bytes,
                // leaving out zero bytes only above index iPaddedZeros.
                strbitList = ConvertToBitList(byteList, icodewrdInd, strbitList, iPaddedZeros);

                // Returns the bit offset of the first locked run within the first 500 positions,
                // or -1 when there is none.
                int iStartIndex_CW = FindMessageStartIndexAndTimestampIndex(strbitList);

                // An offset of 0 is treated the same as not found, so a run starting at bit 0 also
                // ends decoding here.
                if (iStartIndex_CW <= 0)
                {
                    return strMsg;
                }

                // Everything before the lock point is discarded, so bit-pair decoding starts on
                // the run itself.
                strbitList = strbitList.Substring(iStartIndex_CW);

                List<SelvaDex.UsbPdBit> pdBitLst = new List<SelvaDex.UsbPdBit>();
                String subString = "";

                // At most Length − 1 characters are examined, so every pair read below has both
                // characters available.
                int iValidMessageCount = strbitList.Length - 1;

                // A positive caller value (codeword byte index × 8) lowers the limit. With -1 (no
                // codeword) the full string length is used.
                if (iValMsgBitCnt > 0)
                {
                    if (iValMsgBitCnt < iValidMessageCount)
                        iValidMessageCount = iValMsgBitCnt;
                }

                // Walks two characters at a time: equal pairs ("00" or "11") give bit 0 and
                // unequal pairs give bit 1. For example, "001011" decodes to 0, 1, 0.
                for (int i = 0; i < iValidMessageCount; i = i + 2)
                {
                    subString = strbitList[i].ToString() + strbitList[i + 1].ToString();
                    if (subString == "00" || subString == "11")
                        pdBitLst.Add(new SelvaDex.UsbPdBit(0, 0.0, 0.0, false));
                    else
                        pdBitLst.Add(new SelvaDex.UsbPdBit(1, 0.0, 0.0, false));
                }

                // Timestamp should be reversed
                // Start time stamp
                UInt64 ulTimeStampSt = GetTimestampCClineStreamerData(ulTimeStampStart);

                //Stop timestamp
                UInt64 ulTimeStampSp = GetTimestampCClineStreamerData(ulTimeStampStop);

                //Offsets of 23us and 12us
                double dSt = 23.0 / 1000000;
                double dSp = 12.0 / 1000000;

                double diff = 0.0;
                double diffSec = 0.0;
                bool bIsTesterMsg = false;

                // Bit 0 of the first detail field marks a tester-sent message. It controls which
                // timestamp gets adjusted below and the IsTesterMsg flag.
                if ((uiMsgDetail1 & 1) != 0)
                    bIsTesterMsg = true;

                // DUT messages have their start moved earlier by 23 µs, and tester messages have
                // their stop moved earlier by 12 µs. Seconds are converted to ticks by dividing by
                // TimeStampMultiplier and truncating to a whole tick. A zero timestamp is left
                // untouched.
                if (!bIsTesterMsg)
                {
                    if (ulTimeStampSt != 0)
                    {
                        diff = dSt / HelperC2Lib.TimeStampMultiplier;
                        ulTimeStampSt -= (ulong)diff;
                    }
                }
                else
                {
                    if (ulTimeStampSp != 0)
                    {
                        diffSec = dSp / HelperC2Lib.TimeStampMultiplier;
                        ulTimeStampSp -= (ulong)diffSec;
                    }
                }


                // Start Time
                double dTimeSt = ulTimeStampSt * HelperC2Lib.TimeStampMultiplier;
                // Ticks become seconds through the multiplier only. RTDataManager.GetTimeForTicks
                // is not used here, unlike in DecodeCClineInfo.
                double dTimeSp = ulTimeStampSp * HelperC2Lib.TimeStampMultiplier;

                if (m_LogBMCDecoded)
                {
                    string strBim = "";
                    for (int iStInd = 0; iStInd < pdBitLst.Count; iStInd++)
                    {
                        strBim += pdBitLst[iStInd].BitValue.ToString();
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamering : BMC decoded bit stream()\n" + strBim, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                }

                // This is the message that may be added. The pdMsg built in DecodeCClineInfo is a
                // different object.
                SelvaDex.PDMessage pdMsg = new SelvaDex.PDMessage();
                pdMsg.dStartTime = dTimeSt;
                pdMsg.dStopTime = dTimeSp;
                pdMsg.StartTickIndex = (long)ulTimeStampSt;
                pdMsg.StopTickIndex = (long)ulTimeStampSp;
                pdMsg.IsTesterMsg = bIsTesterMsg;

                // bCodewordExist carries whether DecodeCClineInfo found the codeword pattern.
                // Without it, the message is flagged NOCC_FOUND but decoding still continues.
                if (bCodewordExist == false)
                {
                    pdMsg.UpdateErrorType(SelvaDex.PDErrorType.NOCC_FOUND);
                    pdMsg.UpdateError(SelvaDex.PDErrorType.NOCC_FOUND.DeclaredName());
                }

                // Resets the shared factory before each message, so no state carries over from the
                // previous decode.
                m_pdClassFact.Init(false);
                UInt32 iPaddedZeroCount = 0;

                // The padded-zero count is startrp shifted right by 8, as described on
                // FindNumberOfPaddedZero. The result is stored on the message. The boolean
                // returned is not checked.
                FindNumberOfPaddedZero(startrp, out iPaddedZeroCount);
                pdMsg.uiNoOfPaddedZeros_FPGA = iPaddedZeroCount;

                // Fills the message's header, SOP type, message type, payload bytes and error list
                // from the decoded bit list.
                m_pdClassFact.DecodePD_Message(pdBitLst, ref pdMsg);
                if (m_LogBMCDecoded)
                {
                    string timeText = DateTime.Now.ToString();
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, pdMsg.msgType.DeclaredName() + " -PDM# " + timeText, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    string strErrorMsg = "";
                    if (pdMsg.msgErrorLst.Count > 0)
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, "Error Description", AppFrameWork.DebLogIdentifier.BRIVATRAStart);

                    foreach (SelvaDex.PDMessageErrorDetails errDetails in pdMsg.msgErrorLst)
                    {
                        strErrorMsg = "Error Type: " + errDetails.PDErrType.DeclaredName() + "Error Description: " + errDetails.ErrorDescription + " Error Index: " + errDetails.BitLstStIndex.ToString() + "\n";

                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, strErrorMsg, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                    }
                }

                // Only the low byte of each Rp value is looked up. Unmatched codes give
                // RpValue.INVALID.
                pdMsg.CurrentRp = GetRpvalue(startrp);
                pdMsg.FPGAStopRp = GetRpvalue(stopRp);

                // The header details and the revision-3 PDO list are derived from the fields
                // DecodePD_Message just filled in. The description text is built from that PDO
                // list.
                SelvaDex.PDOData header = SelvaDex.UsbPDHelper.GetHeaderDetails(pdMsg.Header, pdMsg.sopType, pdMsg.msgType);
                List<SelvaDex.PDOData> PdoList = SelvaDex.UsbPDHelper.GetPdoDataListRev3(header, pdMsg.sopType, pdMsg.PdoByteList, pdMsg.msgType, pdMsg.IsTesterMsg, pdMsg);

                pdMsg.MsgDesc = SelvaDex.UsbPDHelper.GetPayloadDesc(pdMsg.msgType, PdoList);

                pdMsg.PdoList = PdoList;
                // For VDMs, the command and command type are copied onto the message only when the
                // payload lookups succeed.
                if (pdMsg.msgType == SelvaDex.MsgType.VDM)
                {
                    SelvaDex.PDOElement vdmCmd = new SelvaDex.PDOElement();
                    SelvaDex.PDOElement vdmCmdType = new SelvaDex.PDOElement();

                    if (SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(PdoList, SelvaDex.PDOEnum.VDM_Command, out vdmCmd))
                    {
                        pdMsg.vdmCmd = SelvaDex.UsbPDHelper.GetVDMCommandEnum(vdmCmd.ParamValue);
                    }
                    if (SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(PdoList, SelvaDex.PDOEnum.VDM_CmdType, out vdmCmdType))
                    {
                        pdMsg.vdmCmdType = (SelvaDex.VDM_CMD_Type)vdmCmdType.ParamValue;
                    }

                    // module SVID 1478 - CHECK to Get quick charge vdm
                    SelvaDex.PDOElement Svid = new SelvaDex.PDOElement();
                    // The SVID element is fetched without checking the Try result. The Quick
                    // Charge fields are read only when its value equals 0x5C6, and only from the
                    // first PDO.
                    uint QC_SVID = 0x5C6; //1478
                    SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(PdoList, SelvaDex.PDOEnum.Svid, out Svid);
                    if (Svid.ParamValue == QC_SVID)
                    {
                        SelvaDex.DecodePayload dcodepld = new SelvaDex.DecodePayload();
                        if (PdoList.Count > 0)
                        {
                            SelvaDex.PDOElement pdoQC_CMDTYPE = PdoList[0].GetPDOElement(SelvaDex.PDOEnum.QC_Vdm_CmdType, "");
                            SelvaDex.PDOElement pdoQC_CMD = PdoList[0].GetPDOElement(SelvaDex.PDOEnum.QC_Vdm_Cmd, "");

                            pdMsg.vdmCmd_QC = dcodepld.GetQuickChargeVDM(pdoQC_CMD.ParamValue);
                            pdMsg.vdmCmdType_QC = dcodepld.GetQuickChargeVDM_Resp(pdoQC_CMDTYPE.ParamValue);
                        }
                    }

                    if (m_LogBMCDecoded)
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog,
                            "pdm# Message type: " + pdMsg.msgType.DeclaredName() + "\npdm# VDM packet details " + pdMsg.vdmCmd.DeclaredName() + " , " + pdMsg.vdmCmdType.DeclaredName(), AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                }
                else
                {
                    if (m_LogBMCDecoded)
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "pdm# Message type: " + pdMsg.msgType.DeclaredName(), AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                }

                // Assertion-type PD messages get the whole reversed record copied into an empty
                // PdoByteList, so the raw data is still available for display.
                if (pdMsg.msgType == SelvaDex.MsgType.ASSERTION)
                {
                    //This is done to get PD data
                    if (pdMsg.PdoByteList.Count == 0)
                        pdMsg.PdoByteList.AddRange(byteList.ToArray());

                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "Error in Streamer.");
                }

                // byteList[icodewrdInd] is the first byte of the 22-byte tail excluded earlier.
                // With 100 bytes this is index 78. Short records fail the check and are never
                // added.
                if (byteList.Count > icodewrdInd)
                {
                    // A SCRAMBLEREQ message whose tail byte is 0x50 or 0x58 is left out; every
                    // other message is added.
                    if (pdMsg.msgType == SelvaDex.MsgType.SCRAMBLEREQ && (byteList[icodewrdInd] == 0x50 || byteList[icodewrdInd] == 0x58))
                    {

                    }
                    else
                    {
                        bMsgAdded = AddPDMessage(pdMsg, iportInd, imsgInd);
                    }

                }

                // The header revision field is zero-based, so the summary shows it plus one. A
                // field value of 2 appears as "Rev3".
                SelvaDex.PDOElement pdoRev = header.GetPDOElement(SelvaDex.PDOEnum.Hdr_Revision, "");

                // Summary in the form SOP-RevN-Type-TstrMsg:True/False-Description. It is returned
                // to DecodeCClineInfo even when the message was not added.
                strMsg = pdMsg.sopType.DeclaredName() + "-" + "Rev" + (pdoRev.ParamValue + 1).ToString() + "-" + pdMsg.msgType.DeclaredName() + "-TstrMsg:" + pdMsg.IsTesterMsg.ToString() + "-" + pdMsg.MsgDesc;

                m_PacketCount++;
                m_PacketCount++;

                m_iMsgIndex = m_MsgList.Count;
            }
            catch (Exception ex)
            {
                // Exceptions are logged. The return value is the default, unless the summary line
                // had already run.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : DecodePDMEssage()" + ex);
            }

            return strMsg;
        }

        /// <summary>
        /// Appends eight MSB-first bit characters per byte for indices below icodewrdInd. Above
        /// iPaddedZeros, zero bytes are skipped. For example, with icodewrdInd 78 and iPaddedZeros
        /// 76, bytes 0–76 always appear and byte 77 appears only if it is non-zero.
        /// </summary>
        private static string ConvertToBitList(List<byte> byteList, int icodewrdInd, string strBitList, int iPaddedZeros)
        {
            for (int i = 0; i < icodewrdInd; i++)
            {

                // When the 10000 cap lowered icodewrdInd below iPaddedZeros + 1, this condition is
                // never true, so no bytes are skipped.
                if (i > iPaddedZeros)
                {
                    if (byteList[i] != 0)
                        strBitList += Convert.ToString(byteList[i], 2).PadLeft(8, '0');
                }
                else
                    strBitList += Convert.ToString(byteList[i], 2).PadLeft(8, '0');
            }
            return strBitList;
        }

        /// <summary>
        /// Splits the 64-bit value into its low and high 32-bit halves and passes each through
        /// ReverseBytes_UINT32. The halves keep their positions: the high half stays high.
        /// </summary>
        private UInt64 GetTimestampCClineStreamerData(UInt64 uiTimeStamp)
        {
            UInt64 ulTimeStamp = 0;

            try
            {
                UInt32 uiTimeStamp1 = (UInt32)(uiTimeStamp & 0xFFFFFFFF);
                UInt32 uiTimeStamp2 = (UInt32)((uiTimeStamp >> 32) & 0xFFFFFFFF);

                uiTimeStamp1 = ReverseBytes_UINT32(uiTimeStamp1);
                uiTimeStamp2 = ReverseBytes_UINT32(uiTimeStamp2);

                ulTimeStamp = uiTimeStamp2;
                // Recombines the halves with the processed high half back in bits 32–63.
                ulTimeStamp = (ulTimeStamp << 32) | uiTimeStamp1;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : GetTimestampCClineStreamerData()" + ex);
            }

            return ulTimeStamp;
        }

        /// <summary>
        /// Takes the low four bytes, passes each through HelperC2Lib.ReverseNumber with width 8,
        /// and reassembles them in reverse byte order. Bits above 31 of the argument are ignored.
        /// </summary>
        private UInt32 ReverseBytes_UINT32(UInt64 uiTimeStamp)
        {
            UInt32 uiFinalword2 = 0;

            try
            {

                UInt32 ByteWord = (UInt32)(uiTimeStamp & 0xFF);
                UInt32 ByteWord1 = (UInt32)((uiTimeStamp >> 8) & 0xFF);
                UInt32 ByteWord2 = (UInt32)((uiTimeStamp >> 16) & 0xFF);
                UInt32 ByteWord3 = (UInt32)((uiTimeStamp >> 24) & 0xFF);

                UInt32 RByteWord1 = HelperC2Lib.ReverseNumber(ByteWord, 8);
                UInt32 RByteWord2 = HelperC2Lib.ReverseNumber(ByteWord1, 8);
                UInt32 RByteWord3 = HelperC2Lib.ReverseNumber(ByteWord2, 8);
                UInt32 RByteWord4 = HelperC2Lib.ReverseNumber(ByteWord3, 8);

                // Input bytes b3 b2 b1 b0 (most significant first) come out as R(b0) R(b1) R(b2)
                // R(b3), where R is the per-byte ReverseNumber result.
                uiFinalword2 = (RByteWord1 << 24) | (RByteWord2 << 16) | (RByteWord3 << 8) | (RByteWord4);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : ReverseBytes_UINT32()" + ex);
            }

            return uiFinalword2;
        }

        /// <summary>
        /// Static event, so handlers see messages from every engine instance. AddPDMessage raises
        /// it synchronously on the decoding thread.
        /// </summary>
        public static event PushCcLinePktDelegate NewCClinePktEvent;

        public delegate void PushCcLinePktDelegate(SelvaDex.PDMessage cclinePkt);

        /// <summary>
        /// Common add path for PD, DP and assertion-result messages. It stamps the message's
        /// category and sequence number, runs AddAllMessage, appends to m_MsgList, raises
        /// NewCClinePktEvent and updates the per-type counts. The return value is only
        /// AddAllMessage's result.
        /// </summary>
        public bool AddPDMessage(SelvaDex.PDMessage msg, int iport, int imsgind)
        {
            bool bSatus = false;

            try
            {
                // Every message that isn't DP_AUX is recategorised as SERVICE before filtering.
                // This also replaces the ASSERTION category that some assertion branches set, so
                // AddPacketToMsgList sees SERVICE for them.
                if (msg.m_MsgCategory != SelvaDex.MsgCatagory.DP_AUX)
                {
                    msg.m_MsgCategory = SelvaDex.MsgCatagory.SERVICE;
                }

                // Overwrites any MsgInd set during decoding, including the values some assertion
                // branches store there.
                msg.MsgInd = m_iMsgCnt;
                m_iPortIndex = iport;

                // Runs before the m_MsgList append. A message rejected by AddPacketToMsgList still
                // reaches m_MsgList, the event and the counts, but gets no global index and no
                // sniffer row.
                bSatus = AddAllMessage(msg, imsgind);

                m_MsgList.Add(msg);

                // The handler receives the same object that is stored in the lists, so changes it
                // makes are visible everywhere.
                if (NewCClinePktEvent != null)
                    NewCClinePktEvent(msg);

                UpdateMessageCount(msg);

                m_iMsgCnt++;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : AddPDMessage() - " + ex.ToString());
            }

            return bSatus;
        }

        /// <summary>
        /// Counts messages per type for display. The first message of a type inserts 1, and later
        /// ones add one to the stored value.
        /// </summary>
        public void UpdateMessageCount(SelvaDex.PDMessage msg)
        {
            try
            {
                //Update message types for GUI update 
                if (m_PDMessageType.ContainsKey(msg.msgType))
                {
                    // Reads the current count into the m_PDMsgCnt field and then writes that value
                    // plus one. The key is known to exist at this point.
                    m_PDMessageType.TryGetValue(msg.msgType, out m_PDMsgCnt);
                    m_PDMessageType[msg.msgType] = (m_PDMsgCnt + 1);
                }
                else
                {
                    m_PDMessageType.Add(msg.msgType, 1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.BRIVATRAStart);
            }
        }

        /// <summary>
        /// Turns one message into a CClinePktData row for RTDataManager. DP_AUX messages give raw
        /// bytes and DPCD field rows. Other messages give a header block plus one block per PDO.
        /// Rows use ";" between columns and "$" between lines. Any exception is discarded without
        /// logging.
        /// </summary>
        public void SnifferDataRead(SelvaDex.PDMessage msg, int iportInd)
        {
            try
            {
                // When the graphical-view property is off, FUNC_ASSERTION_MSG messages return here
                // without producing a row.
                bool include_scramreq_msg = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IsGraphicalView_ENABLED);
                if (!include_scramreq_msg)
                {
                    if (msg.msgType == SelvaDex.MsgType.FUNC_ASSERTION_MSG)
                        return;
                }

                long iStTickInd = msg.StartTickIndex;
                long iSpTickInd = msg.StopTickIndex;

                // DP messages have no PD header, so their rows are built from PdoByteList and the
                // DPCD payload attached by the AUX decoder.
                if (msg.m_MsgCategory == SelvaDex.MsgCatagory.DP_AUX)
                {
                    List<string> subeleInfo = new List<string>();

                    string rawPkt = "";
                    // Each raw byte becomes "0x" plus two hex digits and a space. For example,
                    // bytes 0A and 1B give "0x0A 0x1B ".
                    for (int indPdoByt = 0; indPdoByt < msg.PdoByteList.Count; indPdoByt++)
                    {
                        rawPkt += "0x" + msg.PdoByteList[indPdoByt].ToString("X").PadLeft(2, '0') + " ";
                    }

                    string str = "";
                    if (msg.AUXPldInfo != null)
                    {
                        // Payload information of any other type is ignored, and the row is sent
                        // with an empty sub-element list.
                        DPCDPayload payload = msg.AUXPldInfo as DPCDPayload;
                        if (payload != null)
                        {
                            for (int indPldSubele = 0; indPldSubele < payload.MainElements.Count; indPldSubele++)
                            {
                                List<DPCDPldSubEle> subEle = payload.MainElements[indPldSubele].PldSubElements;

                                // Each main field starts with a line holding its name, value and
                                // description, followed by the column-title line and one line per
                                // sub-field giving bit range, name, hex value and description.
                                str += string.Format(";{0};0x{1:X};{2}$", payload.MainElements[indPldSubele].MainFldName.DeclaredName(),
                                     payload.MainElements[indPldSubele].Value, payload.MainElements[indPldSubele].Desc);
                                str += "Bits ; Field-Type ; Spec-Value ; Decoded-Value; Description $";

                                for (int indsubele = 0; indsubele < subEle.Count; indsubele++)
                                {
                                    str += string.Format("{0};{1};0x{2:X};{3}$", subEle[indsubele].BitRangeDesc,
                                        subEle[indsubele].SubFldDispName, subEle[indsubele].Value, subEle[indsubele].Desc);
                                }

                                // A main field without sub-fields repeats its own name, value and
                                // description as the only data line under the title line.
                                if (subEle.Count == 0)
                                {
                                    str += string.Format("{0};0x{1:X};{2}$", payload.MainElements[indPldSubele].MainFldName.DeclaredName(),
                                     payload.MainElements[indPldSubele].Value, payload.MainElements[indPldSubele].Desc);
                                }

                                // One string per main field is added, and str is cleared before
                                // the next field starts.
                                subeleInfo.Add(str);
                                str = "";
                            }
                        }
                    }

                    //Updated as per hierarchy
                    AppFrameWork.FWAppObj.FWHost.RTDataManager.AddCCLinePkt(new AppFrameWork.RealTimeDataModule.CClinePktData
                            (msg.PlotIndex,
                            msg.StartTickIndex,
                            msg.StopTickIndex,
                            iportInd,
                            msg.IsTesterMsg,
                            "",
                            msg.MsgDesc,
                            "",
                            subeleInfo,
                            "",
                            "",
                            rawPkt));
                }
                else
                {
                    AppFrameWork.BusElement ele = new AppFrameWork.BusElement(iStTickInd, iSpTickInd, msg.msgType.DeclaredName(), (byte)msg.msgType);
                    ele.IsRightDirected = msg.IsTesterMsg;

                    List<string> subeleInfo = new List<string>();

                    // First part is header info
                    SelvaDex.PDOData header = SelvaDex.UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType);
                    string str = "";
                    str = header.PdoDesc + "$";
                    str += "Bits ; Field-Type ; Spec-Value ; Decoded-Value; Description $";

                    for (int indStr = 0; indStr < header.ElementList.Count; indStr++)
                    {
                        str += header.ElementList[indStr].BitIndexRange + ";" + header.ElementList[indStr].PdoType.DeclaredName() +
                            ";0x" + header.ElementList[indStr].ParamValue.ToString("X") + ";" + header.ElementList[indStr].DecValue.ToString() + ";" + header.ElementList[indStr].Desc + "$";

                    }
                    subeleInfo.Add(str);

                    // next payload list
                    for (int indPdo = 0; indPdo < msg.PdoList.Count; indPdo++)
                    {
                        //if it is extended message then display the extended header as a whole
                        List<SelvaDex.MsgType> ecMsg = SelvaDex.UsbPDHelper.GetExtendedMsgTypes();
                        // Only the second PDO (index 1) of an extended message type is shown with
                        // its elements' hex values joined together. Every other PDO shows its
                        // 32-bit raw value as eight hex digits.
                        if (indPdo == 1)
                        {
                            if (ecMsg.Contains(msg.msgType))
                            {
                                int bytecnt = 2;
                                string val = string.Empty;
                                for (int indStrExt = 0; indStrExt < msg.PdoList[indPdo].ElementList.Count; indStrExt++)
                                {
                                    SelvaDex.PDOElement ext = msg.PdoList[indPdo].ElementList[indStrExt];
                                    // Each element's hex width is its bit count divided by 4. For
                                    // example, a 16-bit element with value 0x1A adds "001A", and a
                                    // 4-bit element adds one digit.
                                    bytecnt = ext.NumberOfBits / 4;
                                    val += ext.ParamValue.ToString("X").PadLeft(bytecnt, '0');
                                }

                                str = msg.PdoList[indPdo].PdoDesc + " { 0x" + val + "} $";

                                str += "Bits ; Field-Type ; Spec-Value ; Decoded-Value; Description $";

                                for (int indStr = 0; indStr < msg.PdoList[indPdo].ElementList.Count; indStr++)
                                {
                                    str += msg.PdoList[indPdo].ElementList[indStr].BitIndexRange + ";" + msg.PdoList[indPdo].ElementList[indStr].PdoType.DeclaredName() +
                                        ";0x" + msg.PdoList[indPdo].ElementList[indStr].ParamValue.ToString("X") + ";" + msg.PdoList[indPdo].ElementList[indStr].DecValue.ToString() + ";" + msg.PdoList[indPdo].ElementList[indStr].Desc + "$";
                                }
                            }
                            else
                            {
                                // PdoRawData is printed as eight hex digits. For example, 0x1234
                                // prints as 00001234.
                                str = msg.PdoList[indPdo].PdoDesc + " { 0x" + msg.PdoList[indPdo].PdoRawData.ToString("X").PadLeft(8, '0') + "} $";
                                str += "Bits ; Field-Type ; Spec-Value ; Decoded-Value; Description $";

                                for (int indStr = 0; indStr < msg.PdoList[indPdo].ElementList.Count; indStr++)
                                {
                                    str += msg.PdoList[indPdo].ElementList[indStr].BitIndexRange + ";" + msg.PdoList[indPdo].ElementList[indStr].PdoType.DeclaredName() +
                                        ";0x" + msg.PdoList[indPdo].ElementList[indStr].ParamValue.ToString("X") + ";" + msg.PdoList[indPdo].ElementList[indStr].DecValue.ToString() + ";" + msg.PdoList[indPdo].ElementList[indStr].Desc + "$";
                                }
                            }
                        }
                        else
                        {
                            str = msg.PdoList[indPdo].PdoDesc + " { 0x" + msg.PdoList[indPdo].PdoRawData.ToString("X").PadLeft(8, '0') + "} $";
                            str += "Bits ; Field-Type ; Spec-Value ; Decoded-Value; Description $";

                            for (int indStr = 0; indStr < msg.PdoList[indPdo].ElementList.Count; indStr++)
                            {
                                str += msg.PdoList[indPdo].ElementList[indStr].BitIndexRange + ";" + msg.PdoList[indPdo].ElementList[indStr].PdoType.DeclaredName() +
                                    ";0x" + msg.PdoList[indPdo].ElementList[indStr].ParamValue.ToString("X") + ";" + msg.PdoList[indPdo].ElementList[indStr].DecValue.ToString() + ";" + msg.PdoList[indPdo].ElementList[indStr].Desc + "$";
                            }
                        }

                        subeleInfo.Add(str);

                    }
                    // The data role and power role are shown through their enum descriptions.
                    // sopType is first set to the SOP name and then immediately replaced by the
                    // message's own SOP type.
                    string msgDataRole = AppFrameWork.EnumHelper.GetEnumDescription(msg.msgDataRole);
                    string msgPwrRole = AppFrameWork.EnumHelper.GetEnumDescription(msg.msgPwrRole);
                    string sopType = SelvaDex.SOP_TYPE.SOP.DeclaredName();

                    sopType = msg.sopType.DeclaredName();
                    // USBHOST messages get a null direction, so the row shows no tester/DUT side.
                    bool? is_TesterMsg = msg.IsTesterMsg;
                    if (msg.msgType == SelvaDex.MsgType.USBHOST)
                        is_TesterMsg = null;

                    string msgType = msg.msgType.DeclaredName();
                    if (!include_scramreq_msg)
                    {
                        if (msg.msgType == SelvaDex.MsgType.FUNC_ASSERTION_MSG)
                            msgType = "";
                    }

                    //Updated as per array structure
                    AppFrameWork.FWAppObj.FWHost.RTDataManager.AddCCLinePkt(new AppFrameWork.RealTimeDataModule.CClinePktData
                            (msg.PlotIndex,
                            iStTickInd,
                            iSpTickInd,
                            iportInd,
                            is_TesterMsg,
                            msgType,
                            msg.MsgDesc,
                            sopType,
                            subeleInfo,
                            msgDataRole,
                            msgPwrRole,
                            ""));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads the Rp fields that follow the codeword and timestamps. The positions start from
        /// twice the codeword's position plus the codeword length plus 128 bits. Values are written
        /// through the ref parameters only when every read succeeds. Any exception leaves them
        /// unchanged and is logged.
        /// </summary>
        private void GetFPGA_RpDetection(ref UInt32 uiStartRpVolt, ref UInt32 uiStopRpVolt, ref UInt32 uiStartRp, ref UInt32 uiStopRp, string strTimeStampBits, string strCodeWord)
        {
            try
            {
                // First occurrence of the codeword, the same one DecodeCClineInfo used.
                int iCwInd = strTimeStampBits.IndexOf(strCodeWord);

                int iDetailsLen = 64;
                int iVoltLen = 16;
                int iPeakVoltLen = 16;
                int iEndVoltLen = 16;
                int iRpLen = 8;
                int iRpCnt = 8;

                // Requires 112 bits from the codeword position. The reads below end 210 bits past
                // twice that position, and if the string is shorter a Substring throws and the
                // catch logs it.
                if (strTimeStampBits.Length - iCwInd >= iDetailsLen + iVoltLen + iEndVoltLen + iEndVoltLen)
                {
                    // With the codeword at bit 10, the fields are: start Rp at bits 166–173, peak
                    // voltage at bits 182–197 (first 12 kept), end Rp at bits 206–213, and stop
                    // voltage at bits 214–229 (first 12 kept).
                    int iStartingIndex = (2 * iCwInd) + strCodeWord.Length + (2 * iDetailsLen);
                    string strRpStart = strTimeStampBits.Substring(iStartingIndex, iRpLen);

                    iStartingIndex = (2 * iCwInd) + strCodeWord.Length + (2 * iDetailsLen) + iRpLen
                        + iRpCnt;

                    string strRpMax = strTimeStampBits.Substring(iStartingIndex, iVoltLen);
                    // Only the first 12 of the 16 voltage bits are used. They are later passed
                    // through ReverseNumber with width 12.
                    strRpMax = strRpMax.Substring(0, 12);

                    string strRpEnd = strTimeStampBits.Substring(iStartingIndex + iVoltLen
                        + iRpLen, iRpLen);

                    string strRpStopVolt = strTimeStampBits.Substring(iStartingIndex
                        + iVoltLen + iPeakVoltLen,
                        iEndVoltLen);
                    strRpStopVolt = strRpStopVolt.Substring(0, 12);

                    // Voltages are parsed from 12 binary characters and Rp codes from 8, then each
                    // is passed through HelperC2Lib.ReverseNumber with its own width.
                    uiStartRpVolt = Convert.ToUInt16(strRpMax, 2);
                    uiStopRpVolt = Convert.ToUInt16(strRpStopVolt, 2);
                    uiStartRpVolt = HelperC2Lib.ReverseNumber(uiStartRpVolt, 12);
                    uiStopRpVolt = HelperC2Lib.ReverseNumber(uiStopRpVolt, 12);

                    uiStartRp = Convert.ToUInt16(strRpStart, 2);
                    uiStopRp = Convert.ToUInt16(strRpEnd, 2);
                    uiStartRp = HelperC2Lib.ReverseNumber(uiStartRp, iRpLen);
                    uiStopRp = HelperC2Lib.ReverseNumber(uiStopRp, iRpLen);
                }
                else
                {
                    //Insufficent data 
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : GetFPGA_RpDetection() - " + ex.ToString());
            }
        }

        /// <summary>
        /// Finds where a message's alternating run begins in the bit string. It tries each of the
        /// first 500 positions, decodes up to 30 bit pairs from there using the same equal/unequal
        /// rule as DecodePDMessage, and accepts the first position whose 30 decoded bits alternate
        /// starting with 0. It returns -1 when there is no match or on an exception.
        /// </summary>
        private int FindMessageStartIndexAndTimestampIndex(string strMsgData)
        {
            int iStartIndex_MseParsing = -1;

            try
            {
                // Bounds the scan. A run starting after bit 499 is not found, even if the string
                // is longer.
                int iMAX_BIT_LISTENING = 500;

                //check condition flag
                for (int i = 0; i < iMAX_BIT_LISTENING; i++)
                {
                    int iCheckCount = 0;
                    string strBits = string.Empty;

                    // Stops testing once fewer than two characters remain at the candidate
                    // position.
                    if ((i + 1) < strMsgData.Length)
                    {
                        strBits = strMsgData[i].ToString() + strMsgData[i + 1].ToString();

                        // A candidate must start with an equal pair, because the run being matched
                        // begins with bit 0.
                        if (strBits == "00" || strBits == "11")
                        {
                            string strDetails = "";
                            //Check it locks with clock signal
                            for (int m = i; m < (strMsgData.Length - 1); m = m + 2)
                            {
                                strBits = strMsgData[m].ToString() + strMsgData[m + 1].ToString();
                                if (strBits == "00" || strBits == "11")
                                    strDetails += "0";
                                else
                                    strDetails += "1";

                                iCheckCount += 1;

                                // Stops after 30 pairs. Fewer than 30 available pairs give a
                                // shorter string that cannot match.
                                if (iCheckCount >= 30)
                                    break;
                            }

                            // Exact 30-character comparison, so one wrong pair rejects the
                            // candidate and the scan moves to the next position.
                            if (strDetails == "010101010101010101010101010101")
                            {
                                iStartIndex_MseParsing = i;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                iStartIndex_MseParsing = -1;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : FindMessageStartIndexAndTimestampIndex()" + ex);
            }

            return iStartIndex_MseParsing;
        }

        /// <summary>
        /// Find number of padded zero based on start padding bits(8 bits MSB starting)
        /// </summary>
        /// <param name="iStIndex">Mse of startRp index</param>
        /// <param name="iPaddedZeroCount">Total number of zeros</param>
        /// <returns>bool status</returns>
        public bool FindNumberOfPaddedZero(UInt32 iStIndex, out UInt32 iPaddedZeroCount)
        {
            bool bStatus = false;

            iPaddedZeroCount = 0;

            try
            {
                // Keeps only the bits above the low byte. For example, 0x0305 gives 3 and any
                // value below 256 gives 0.
                iPaddedZeroCount = (iStIndex >> 8);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "CClineStreamerData : FindNumberOfPaddedZero() - " + ex.ToString());
            }

            return bStatus;
        }


        /// <summary>
        /// Maps the low byte of an Rp code to a pull-up value. 1, 12 and 13 give RP_9u1. 5, 16 and
        /// 17 give RP_22u. 9, 20 and 21 give RP_47u. Every other value gives INVALID. For example,
        /// 0x0105 maps to RP_22u because only 0x05 is examined.
        /// </summary>
        SelvaDex.RpValue GetRpvalue(UInt32 rpval)
        {
            SelvaDex.RpValue ret = SelvaDex.RpValue.INVALID;
            try
            {
                byte rp = (byte)rpval;
                if ((rp == 0x01) || (rp == 0x0d) || (rp == 0x0c))  //if rp =1,13,12
                    ret = SelvaDex.RpValue.RP_9u1;
                else if ((rp == 0x05) || (rp == 0x11) || (rp == 0x10))// rp =5,17,16
                    ret = SelvaDex.RpValue.RP_22u;
                else if ((rp == 0x09) || (rp == 0x15) || (rp == 0x14))// rp =9,21,20
                    ret = SelvaDex.RpValue.RP_47u;
            }
            catch
            {

            }
            return ret;
        }

        #region Additional Methods

        /// <summary>
        /// Filters the message through AddPacketToMsgList. An accepted message gets the next global
        /// index, is placed in m_TotalMessageList in start-time order, and is sent to the sniffer
        /// when that is enabled. A rejected message gets no global index and is not stored in
        /// m_TotalMessageList. The return value is the filter's verdict.
        /// </summary>
        public bool AddAllMessage(SelvaDex.PDMessage msgObject, int imsgind)
        {
            bool bstatusVal = false;

            bool bAddMessageStatus = AddPacketToMsgList(msgObject);

            if (bAddMessageStatus)
            {
                // Takes the running count as the index and then increments it, so global indices
                // follow arrival order before the reordering below adjusts them.
                msgObject.ActualGlobalIndex = m_TotalPacketCount++;
                SelvaDex.PDMessage prevMes = msgObject;
                if (m_TotalMessageList.Count > 0)
                    prevMes = m_TotalMessageList.Last();

                // Only a message that starts earlier than the current last entry is moved back.
                // Otherwise it is appended, which keeps the list sorted while input arrives in
                // time order.
                if (prevMes.dStartTime > msgObject.dStartTime)
                {
                    int iStCnt = m_TotalMessageList.Count - 1;
                    bool InserStatus = false;
                    // Worked example: for starts [1.0, 2.0, 3.0] with indices 0–2, a new 2.5 takes
                    // index 3. Entry 3.0 shifts to index 3 and the new message drops to 2. It is
                    // then inserted after 2.0, giving indices 0, 1, 2, 3 in time order.
                    for (int ind = iStCnt; ind > 0; ind--)
                    {
                        if (msgObject.dStartTime > m_TotalMessageList[ind].dStartTime)
                        {
                            //Will be placed here 
                            m_TotalMessageList.Insert(ind + 1, msgObject);
                            InserStatus = true;
                            break;
                        }

                        // Each entry the new message moves ahead of gets its index raised by one,
                        // and the new message's index is lowered by one, so the indices stay
                        // contiguous.
                        m_TotalMessageList[ind].ActualGlobalIndex = m_TotalMessageList[ind].ActualGlobalIndex + 1;
                        msgObject.ActualGlobalIndex = msgObject.ActualGlobalIndex - 1;


                    }

                    // If the backward walk, which stops at index 1, finds no entry with an earlier
                    // start, the message is appended at the end. The index shifts made during the
                    // walk are kept.
                    if (!InserStatus)
                    {
                        m_TotalMessageList.Add(msgObject);
                    }
                }
                else
                {
                    m_TotalMessageList.Add(msgObject);
                }

                if (m_LogBMCDecoded)
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, string.Format("Global index: {0}", msgObject.ActualGlobalIndex), AppFrameWork.DebLogIdentifier.BRIVATRAStart);

                //set sniffer handler calls
                if (AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableSniffer)
                {
                    // A non-negative record message index is used as the plot index. Otherwise the
                    // shared counter is used. The counter is incremented for every message sent to
                    // the sniffer either way.
                    if (imsgind < 0)
                        msgObject.PlotIndex = m_plotind;
                    else
                        msgObject.PlotIndex = imsgind;


                    //Process the data collected with GUI
                    SnifferDataRead(msgObject, m_iPortIndex);

                    //plot index is static applied at the decode level. This will count all messages in two ports. Hence this can be done at single place
                    //m_plotind will reset with graph time update
                    m_plotind++;

                }
            }

            bstatusVal = bAddMessageStatus;
            return bstatusVal;
        }

        /// <summary>
        /// Restarts plot numbering for all instances, since m_plotind is static.
        /// </summary>
        public static void ResetPlotIndex()
        {
            m_plotind = 1;
        }

        /// <summary>
        /// Decides whether a message enters the global list. Offline, every message is accepted.
        /// Online, C-type assertions need RTDataManager.bAddFunctionalAssertionPacket, soft
        /// assertions are always refused, and everything else is accepted. On an exception it
        /// refuses the message and logs it.
        /// </summary>
        public bool AddPacketToMsgList(SelvaDex.PDMessage msgObject)
        {
            bool bStatusVal = false;

            try
            {
                if (!m_IsonlineMode)
                {
                    bStatusVal = true;
                }
                else
                {
                    if (msgObject.m_MsgCategory == SelvaDex.MsgCatagory.CLASSERTION)
                    {
                        if (AppFrameWork.FWAppObj.FWHost.RTDataManager.bAddFunctionalAssertionPacket)
                            bStatusVal = true;
                    }
                    else if (msgObject.m_MsgCategory != SelvaDex.MsgCatagory.SOFT_ASSERTION_MSG)
                    {
                        // Every online category except the two special ones is accepted, including
                        // the SERVICE category that AddPDMessage assigns.
                        bStatusVal = true;
                    }
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, "PDMessageDecodeEngine->AddPacketToMsgList");
            }

            return bStatusVal;
        }

        /// <summary>
        /// Returns the live m_MsgList instance rather than a copy, so the caller sees later
        /// additions and any change the caller makes affects the engine.
        /// </summary>
        public List<SelvaDex.PDMessage> GetCCLineData_SignalMask()
        {
            List<SelvaDex.PDMessage> TotMessageList = new List<SelvaDex.PDMessage>();
            try
            {
                TotMessageList = this.m_MsgList;
            }
            catch (Exception)
            {
                TotMessageList = null;
            }

            return TotMessageList;
        }

        #endregion

        #region Assertion Message

        /// <summary>
        /// Decodes a short record into an assertion message. The main selector is the 7-bit detail
        /// field after ReverseNumber. ID 23 reads a 32-bit word taken from the stop timestamp's low
        /// half, ID 25 reads both halves, and other IDs are fixed mappings. It then computes the
        /// times and adds the message on one of two paths. The return value is the message
        /// description.
        /// </summary>
        private string DecodeAssertionMessage(PDMessageStSpCwInd pdMsgStSpCwInd, out bool bAddStatus, UInt32 iMsgDetail1, UInt32 iMsgDetail2, UInt64 ulTimeStampStart, UInt64 ulTimeStampStop,
           out double dTimeSt, out double dTimeSp, SelvaDex.PDMessage pdMsg, out string strMsgType)
        {
            // Type if no ID matches. Such a message still goes through the timing and add steps
            // below.
            pdMsg.msgType = SelvaDex.MsgType.ASSERTION;
            bAddStatus = false;
            dTimeSt = 0.0;
            dTimeSp = 0.0;
            strMsgType = "";

            try
            {
                // The selector is detail field 1 passed through ReverseNumber with width 7. IDs 1,
                // 2 and 34 produce assertion messages or resets that are added through
                // AddPDMessage later.
                UInt32 AssertionId = HelperC2Lib.ReverseNumber(iMsgDetail1, 7);
                // ID 1 is the OCP-set assertion on the DUT side. The section name is appended to
                // any existing description.
                if (AssertionId == 1)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_MSG;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.AS_CC1_OCP_SET;
                    pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();
                    pdMsg.IsTesterMsg = false;
                }
                else if (AssertionId == 34)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_RES;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_RESET;
                    pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();
                    pdMsg.IsTesterMsg = true;
                }
                else if (AssertionId == 2)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_RES;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_RESET;
                    pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();
                    pdMsg.IsTesterMsg = false;
                }
                else if (AssertionId == 5)
                {
                    // Appends the name and then overwrites the description with it, so the final
                    // description is just the section name.
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_MSG;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.AS_RP_ZERO;
                    pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();
                    pdMsg.IsTesterMsg = false;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 9)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_MSG;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.AS_RD_ZERO;
                    pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();
                    pdMsg.IsTesterMsg = false;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 13)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_MSG;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_36K_900mA;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.IsTesterMsg = true;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 17)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_MSG;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_12K_1_5A;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.IsTesterMsg = true;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 21)
                {
                    pdMsg.msgType = SelvaDex.MsgType.ASSERTION_MSG;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_4_7K_3A;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.IsTesterMsg = true;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 12)
                {
                    // IDs 12, 16 and 20 become RP_DETECTION messages without setting a direction,
                    // so IsTesterMsg keeps whatever value the object already had.
                    pdMsg.msgType = SelvaDex.MsgType.RP_DETECTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.AS_CC1_OCP_SET;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 16)
                {
                    pdMsg.msgType = SelvaDex.MsgType.RP_DETECTION;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.AS_RP_ZERO;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 20)
                {
                    pdMsg.msgType = SelvaDex.MsgType.RP_DETECTION;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.AS_RD_ZERO;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 23)
                {
                    // The message index comes from detail field 2 passed through ReverseNumber
                    // with width 7. The misc branch and AddPDMessage can overwrite it.
                    pdMsg.MsgInd = (int)(HelperC2Lib.ReverseNumber(iMsgDetail2, 7));
                    pdMsg.msgType = SelvaDex.MsgType.FUNC_ASSERTION_MSG;
                    // For ID 23 the payload is the low half of the raw stop timestamp, passed
                    // through ReverseBytes_UINT32. The start timestamp is still used as the
                    // message time.
                    UInt32 tempRev32Bits = (UInt32)(ulTimeStampStop & 0xFFFFFFFF);
                    UInt32 tempRev321Bits = (UInt32)((ulTimeStampStop >> 32) & 0xFFFFFFFF);

                    tempRev32Bits = ReverseBytes_UINT32(tempRev32Bits);
                    tempRev321Bits = ReverseBytes_UINT32(tempRev321Bits);

                    // The low three bits choose the group: 010 soft low-voltage, 000 sub-typed
                    // events, 001 misc assertion, 011 FCB control, and 111 timestamp data. Other
                    // values leave the type as FUNC_ASSERTION_MSG with no further decoding.
                    if ((tempRev32Bits & 0b111) == 0b010)
                    {
                        pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.SOFT_ASSERTION_MSG;
                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.SOFT_LOW_VOLTAGE_ASSERTION;
                        // Soft low-voltage fields: test ID in bits 3–10, instruction number in
                        // bits 11–14, the D+/D− selector in bit 15, and channel operation in bits
                        // 16–23. The description joins the last two names.
                        pdMsg.QCField.m_testID = ((tempRev32Bits >> 3) & 0b11111111);
                        pdMsg.QCField.m_instructionNo = ((tempRev32Bits >> 11) & 0b1111);
                        pdMsg.QCField.D_plusor_minus = (SelvaDex.Datachannelmsg)((tempRev32Bits >> 15) & 0b1);
                        pdMsg.QCField.Channel_oper = (SelvaDex.ChanelOpermsg)((tempRev32Bits >> 16) & 0b11111111);

                        pdMsg.MsgDesc = pdMsg.QCField.D_plusor_minus.DeclaredName() + " - " + pdMsg.QCField.Channel_oper.DeclaredName();
                    }

                    if ((tempRev32Bits & 0b111) == 0b000)
                    {
                        // The subtype sits in bits 3–6. Each subtype block below is a separate if,
                        // so only the matching one runs.
                        UInt32 subtype = (tempRev32Bits >> 3) & 0b1111;
                        if (subtype == 0b0000)
                        {
                            pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.EXT_LOAD_STATUS;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VBUS_LOAD_STATUS;

                            int iAvg = 0;
                            int iLimit = 0;
                            // On ACDC applications, bits 7–14 are multiplied by 25 for the
                            // configured load and bits 16–31 go to MsgInd. For example, byte 40
                            // gives 1000, which is shown as 1A. On other applications the fields
                            // swap roles: bits 16–31 divided by 1000 give the load (1500 shows
                            // 1.5A) and bits 7–14 go to MsgInd.
                            if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.ACDC)
                            {
                                iLimit = (int)(tempRev32Bits >> 16);

                                iAvg = (int)((tempRev32Bits >> 7) & 0xFF) * 25;
                                pdMsg.MsgInd = iLimit;
                                pdMsg.EloadConfiguredLoad = (iAvg / 1000.0);
                            }
                            else
                            {
                                iAvg = (int)((tempRev32Bits >> 7) & 0xFF);

                                iLimit = (int)(tempRev32Bits >> 16);
                                pdMsg.MsgInd = iAvg;
                                pdMsg.EloadConfiguredLoad = (iLimit / 1000.0);
                            }

                            pdMsg.MsgDesc = string.Format("{0}:{1}A", pdMsg.msgTypeSec.DeclaredName(), pdMsg.EloadConfiguredLoad);
                        }


                        //VBus present on CC
                        if (subtype == 0b0011)
                        {
                            // Bits 7–14 choose a channel-A voltage section. Bits 16–23 are checked
                            // afterwards with the same table, so a match there replaces the first
                            // result.
                            pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.VOLTAGEDIFF;
                            {
                                byte ChA = (byte)((tempRev32Bits >> 7) & 0xFF);
                                if (ChA == 0x01)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_3;
                                else if (ChA == 0x02)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_5;
                                else if (ChA == 0x03)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_9;
                                else if (ChA == 0x04)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_15;
                                else if (ChA == 0x05)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_20;
                                else if (ChA == 0x06)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_PPS;
                            }
                            {
                                // The byte cast keeps only bits 16–23 of the 16-bit field.
                                byte ChB = (byte)((tempRev32Bits >> 16) & 0xFFFF);
                                if (ChB == 0x01)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_3;
                                else if (ChB == 0x02)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_5;
                                else if (ChB == 0x03)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_9;
                                else if (ChB == 0x04)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_15;
                                else if (ChB == 0x05)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_20;
                                else if (ChB == 0x06)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VOLTAGE_VBUS_CHA_PPS;
                            }
                        }

                        if (subtype == 0b0100)
                        {
                            // The event state is in bits 7–14. Codes that match nothing leave the
                            // type as ASSERTION. Except for 0x1A, every code then forces the
                            // tester direction.
                            byte AssertStateval = (byte)((tempRev32Bits >> 7) & 0xFF);
                            pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                            if (AssertStateval == 0x01)
                            {
                                //OCP event
                                pdMsg.msgType = SelvaDex.MsgType.OCP_EVENT;
                                pdMsg.MsgDesc += "Functional";
                            }
                            else if (AssertStateval == 0x02)
                            {
                                //Assert 
                                pdMsg.msgType = SelvaDex.MsgType.ASSERT_EVENT;
                            }
                            else if (AssertStateval == 0x03)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_36K_900mA;
                                pdMsg.MsgDesc += "Rp_36k_900mA functional";
                            }
                            else if (AssertStateval == 0x04)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_12K_1_5A;
                                pdMsg.MsgDesc += "Rp_12k_1_5A functional";
                            }
                            else if (AssertStateval == 0x05)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_4_7K_3A;
                                pdMsg.MsgDesc += "Rp_4_7k_3A functional";
                            }
                            else if (AssertStateval == 0x06)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RES_53kΩ__APPLIED;
                                pdMsg.MsgDesc += "53k Resistance_functional applied";
                            }
                            else if (AssertStateval == 0x07)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RES_53kΩ__REMOVED;
                                pdMsg.MsgDesc += "53k Resistance_functional removed";
                            }
                            else if (AssertStateval == 0x08)
                            {
                                // The data-condition code is bits 16–31. Only 0x04–0x0C are
                                // mapped. Any other value leaves the type and description
                                // unchanged, so the message stays FUNC_ASSERTION_MSG.
                                UInt32 dataConditionCode = (tempRev32Bits >> 16) & 0xFFFF;
                                if (dataConditionCode == 0x04)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_50ms_dcSRCDRP_30percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 50ms, dcSRC.DRP = 30%";
                                }
                                else if (dataConditionCode == 0x05)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_75ms_dcSRCDRP_30percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 75ms, dcSRC.DRP = 30%";
                                }
                                else if (dataConditionCode == 0x06)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_100ms_dcSRCDRP_30percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 100ms, dcSRC.DRP = 30%";
                                }
                                else if (dataConditionCode == 0x07)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_50ms_dcSRCDRP_50percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 50ms, dcSRC.DRP = 50%";
                                }
                                else if (dataConditionCode == 0x08)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_75ms_dcSRCDRP_50percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 75ms, dcSRC.DRP = 50%";
                                }
                                else if (dataConditionCode == 0x09)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_100ms_dcSRCDRP_50percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 100ms, dcSRC.DRP = 50%";
                                }
                                else if (dataConditionCode == 0x0a)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_50ms_dcSRCDRP_70percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 50ms, dcSRC.DRP = 70%";
                                }
                                else if (dataConditionCode == 0x0b)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_75ms_dcSRCDRP_70percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 75ms, dcSRC.DRP = 70%";
                                }
                                else if (dataConditionCode == 0x0c)
                                {
                                    pdMsg.msgType = SelvaDex.MsgType.VDP_DATA_CONDITION;
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.tDRP_100ms_dcSRCDRP_70percent;
                                    pdMsg.MsgDesc += "Data condition : tDRP = 100ms, dcSRC.DRP = 70%";
                                }
                            }
                            else if (AssertStateval == 0x09)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FRSTART;
                                pdMsg.MsgDesc += "";
                            }
                            else if (AssertStateval == 0x0A)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FUNC_VBUS_3V;
                                pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();

                                // Most functional VBUS events store bits 16–31 in msgID. For 0x18
                                // and 0x19 this value is replaced by its low nibble further down.
                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;

                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x0B)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FUNC_VBUS_5V;
                                pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;

                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x0C)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FUNC_VBUS_9V;
                                pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;

                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x0D)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FUNC_VBUS_15V;
                                pdMsg.MsgDesc += pdMsg.msgTypeSec.DeclaredName();

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;

                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x0E)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FRPLIST;

                                pdMsg.MsgDesc += "FW";

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x0F)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FRDLIST;

                                pdMsg.MsgDesc += "FW";

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x10)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FUNC_VBUS_20V;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x11)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FUNC_VBUS_0_5V;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x12)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_DET_ST;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x13)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_DET;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x14)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;

                                // Upper-word values 0–4 pick an enum member counted from FW_PUTD:
                                // 1 gives FW_PUTD and 2 gives the member after it. Larger values
                                // are treated as a voltage in tenths of a volt; for example, 120
                                // gives "Vbus 12V".
                                if (pdMsg.msgID >= 0 && pdMsg.msgID <= 4)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_PUTD + (pdMsg.msgID - 1);
                                    pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());
                                }
                                else
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_VBUS_VALUE;
                                    pdMsg.MsgDesc += string.Format("Vbus {0}V", pdMsg.msgID / 10.0);
                                }
                            }
                            else if (AssertStateval == 0x15)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_SRC_ROLE_TOGGLE;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x16)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_SNK_ROLE_TOGGLE;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x17)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_USB_PORT_MODE_SUSPEND;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x18)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VDP_DET_ST;
                                pdMsg.MsgDesc += "FW: VDP_DET_ST";

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x19)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VDP_DET;
                                pdMsg.MsgDesc += "FW: VDP_DET";

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x1A)
                            {
                                // Bits 16–31 pick the detection type. Values 1–4 change the
                                // message type and any other value leaves it as
                                // FUNC_ASSERTION_MSG. This is the only event code that keeps the
                                // DUT direction.
                                UInt32 detectionType = (tempRev32Bits >> 16) & 0xFFFF;

                                if (detectionType == 0x1)
                                    pdMsg.msgType = SelvaDex.MsgType.FRPLIST;
                                else if (detectionType == 0x2)
                                    pdMsg.msgType = SelvaDex.MsgType.FRDLIST;
                                else if (detectionType == 0x3)
                                    pdMsg.msgType = SelvaDex.MsgType.RP_DETECTION;
                                else if (detectionType == 0x4)
                                    pdMsg.msgType = SelvaDex.MsgType.RD_DETECTION;

                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.INTERRUPT_MSG;
                                pdMsg.MsgDesc += string.Format("{0}", SelvaDex.MsgTypeSec.INTERRUPT_MSG.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;

                                pdMsg.IsTesterMsg = false;
                            }
                            else if (AssertStateval == 0x1B)
                            {
                                // Bits 16–31 pick one of four Quick Charge roles. Any other value
                                // falls back to ASSERTION_RESET. The description is replaced
                                // rather than appended.
                                UInt32 qcRoleCode = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgType = SelvaDex.MsgType.FUNTIONAL_RA_DETECTION;

                                if (qcRoleCode == 0)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.QC_PRI_MASTER;
                                else if (qcRoleCode == 1)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.QC_SEC_MASTER;
                                else if (qcRoleCode == 2)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.QC_PRI_SLAVE;
                                else if (qcRoleCode == 3)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.QC_SEC_SLAVE;
                                else
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_RESET;

                                pdMsg.IsTesterMsg = true;

                                pdMsg.MsgDesc = string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (AssertStateval == 0x1C)
                            {
                                UInt32 usbStateCode = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;

                                if (usbStateCode == 0)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.USB_WAKEUP;
                                else if (usbStateCode == 1)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.USB_SUSPEND;
                                else
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_RESET;

                                pdMsg.IsTesterMsg = true;

                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (AssertStateval == 0x1E)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_FUNC_SLEEP;

                                pdMsg.IsTesterMsg = true;

                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                                pdMsg.msgID = 0;
                            }
                            else if (AssertStateval == 0x1F)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_BIST_OFF;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x20)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_BIST_ON;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x21)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_CC_value;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else if (AssertStateval == 0x22)
                            {
                                pdMsg.msgType = SelvaDex.MsgType.FUNC_VBUS;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_Undefined_value;
                                pdMsg.MsgDesc += string.Format("FW: {0}", pdMsg.msgTypeSec.DeclaredName());

                                UInt32 upperWord = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgID = (int)upperWord;
                            }
                            else
                                pdMsg.msgType = SelvaDex.MsgType.ASSERTION;

                            // Codes 1–7, 9, 14 and 15 append the Ra location from bits 16–19: 1
                            // adds CC1, 2 adds CC2, 3 adds both. Any other value only ensures the
                            // description isn't null.
                            if ((AssertStateval >= 1 && AssertStateval <= 7) ||
                                AssertStateval == 9 || AssertStateval == 14 || AssertStateval == 15)
                            {
                                byte ChVal = (byte)(((tempRev32Bits >> 16) & 0xF));
                                if (ChVal == 0x1)
                                    pdMsg.MsgDesc += "Ra_CC1";
                                else if (ChVal == 0x2)
                                    pdMsg.MsgDesc += "Ra_CC2";
                                else if (ChVal == 0x3)
                                    pdMsg.MsgDesc += " Both CC";
                                else
                                    pdMsg.MsgDesc = pdMsg.MsgDesc ?? "";
                            }
                            else if (AssertStateval == 0x18 || AssertStateval == 0x19)
                            {
                                // For the VDP detection codes, msgID is overwritten with the low
                                // nibble of bits 16–19. Only 2 and 8 get a numeric suffix; any
                                // other value gets " err".
                                byte ChVal = (byte)(((tempRev32Bits >> 16) & 0xF));
                                pdMsg.msgID = ChVal;
                                if (ChVal == 0x2)
                                    pdMsg.MsgDesc += " -2";
                                else if (ChVal == 0x8)
                                    pdMsg.MsgDesc += " -8";
                                else
                                    pdMsg.MsgDesc += " err";
                            }

                            if (AssertStateval != 0x1A)
                            {
                                pdMsg.IsTesterMsg = true;
                            }
                        }
                        if (subtype == 0b0101)
                        {
                            // Event code in bits 7–14. Codes 4–8 change the category to BIST. Most
                            // codes replace the description outright, while 0x09 and 0x0E–0x11
                            // append to it.
                            pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.FRS;
                            byte eventCode = (byte)((tempRev32Bits >> 7) & 0xFF);
                            if (eventCode == 0x01)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SWAP_RECV;
                                pdMsg.MsgDesc = "FR_Swap signal received";
                                pdMsg.IsTesterMsg = false;
                            }
                            else if (eventCode == 0x02)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SWAP_VBUS_DIS;
                                pdMsg.MsgDesc = "FR_Swap board power disconected";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x03)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SIGNAL_ASSERT;
                                pdMsg.MsgDesc = "FR_Swap signal asserted";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x04)
                            {
                                pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.BIST;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_INIT1;
                                pdMsg.MsgDesc = "BIST_INIT";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x05)
                            {
                                pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.BIST;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_INIT1;
                                pdMsg.MsgDesc = "BIST init";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x06)
                            {
                                pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.BIST;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_STOP;
                                pdMsg.MsgDesc = "BIST stop";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x07)
                            {
                                pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.BIST;
                                // The 16-bit value in bits 16–31 is stored in iGrpCmdInd and also
                                // shown as the description.
                                UInt32 valData = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RX_ERRORCOUNT_READ_STATUS;
                                pdMsg.iGrpCmdInd = (int)valData;
                                pdMsg.MsgDesc = string.Format("{0}", valData);
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x08)
                            {
                                pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.BIST;
                                UInt32 valData = (tempRev32Bits >> 16) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_REPORT;
                                pdMsg.iGrpCmdInd = (int)valData;
                                pdMsg.MsgDesc = string.Format("{0} - {1}", valData, SelvaDex.MsgTypeSec.BIST_REPORT.DeclaredName());
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x09)
                            {
                                // The byte cast keeps bits 16–23. Values other than 1 and 2 leave
                                // msgTypeSec unchanged, and the description shows whatever section
                                // is current.
                                byte bistDataMode = (byte)((tempRev32Bits >> 16) & 0xFFFF);
                                if (bistDataMode == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_TEST_DATA;
                                }
                                else if (bistDataMode == 0x02)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_TEST_NO_DATA;
                                }
                                pdMsg.IsTesterMsg = true;
                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x0A)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SWAP_FAILURE_RECOVERY_RP_CHANGE;
                                pdMsg.MsgDesc = "FR Swap Error Recovery:Rp Asserted";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x0B)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SWAP_ERROR_RECOVERY_RD;
                                pdMsg.MsgDesc = "FR Swap Error Recovery:Rd Asserted";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x0C)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SWAP_ERROR_RECOVERY_ATTACH;
                                pdMsg.MsgDesc = "FR Swap Error Recovery:Attach received";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x0D)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FR_SWAP_ERROR_RECOVERY_NA;
                                pdMsg.MsgDesc = "FR Swap Error Recovery:Attach not received";
                                pdMsg.IsTesterMsg = true;
                            }
                            else if (eventCode == 0x0E)
                            {
                                byte valData = (byte)((tempRev32Bits >> 16) & 0xFFFF);
                                if (valData == 0x01)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_READY_VOLT_CLASS_OVER;
                                else if (valData == 0x02)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_READY_VOLT_CLASS_C;
                                else if (valData == 0x03)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FW_READY_VOLT_CLASS_B;
                                else
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_RESET;
                                pdMsg.IsTesterMsg = true;
                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x0F)
                            {
                                byte valData = (byte)((tempRev32Bits >> 16) & 0xFFFF);
                                if (valData == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TCS_READY_VOLT_CLASS_ANY;
                                }
                                pdMsg.IsTesterMsg = true;
                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x10)
                            {
                                byte valData = (byte)((tempRev32Bits >> 16) & 0xFFFF);
                                if (valData == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.Cable_Dis_ID_Unsupported_App_Type;
                                }
                                pdMsg.IsTesterMsg = true;
                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x11)
                            {
                                byte valData = (byte)((tempRev32Bits >> 16) & 0xFFFF);
                                if (valData == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.GOODCRC_ERROR_INCORRECT_ID;
                                }
                                pdMsg.IsTesterMsg = true;
                                pdMsg.MsgDesc += string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                        }

                        //TC Sp TC St sample functions
                        if (subtype == 0b0110)
                        {
                            // Event code in bits 7–14 and a 16-bit event value from bit 15 (bits
                            // 15–30). Every event in this subtype is marked as coming from the
                            // tester.
                            byte eventCode = (byte)((tempRev32Bits >> 7) & 0xFF);
                            UInt32 eventData = (tempRev32Bits >> 15) & 0xFFFF;
                            pdMsg.IsTesterMsg = true;

                            if (eventCode == 0x01)
                            {
                                if (eventData == 0x00)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_Sp;
                                    pdMsg.MsgDesc = "TC Sp";
                                }
                                else if (eventData == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_St;
                                    pdMsg.MsgDesc = "TC St";
                                }
                            }
                            else if (eventCode == 0x02)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_CONDITION;
                                UInt32 conditionVal, instructionVal;
                                // Condition is bits 15–22 and procedure is bits 23–30. Only the
                                // condition is stored in msgID.
                                conditionVal = (tempRev32Bits >> 15) & 0xFF;
                                instructionVal = (tempRev32Bits >> 23) & 0xFF;
                                pdMsg.msgID = (int)conditionVal;
                                pdMsg.MsgDesc = string.Format("Test Case condition: {0} -> Test Case procedure: {1}",
                                    conditionVal, instructionVal);
                            }
                            else if (eventCode == 0x03)
                            {
                                if (eventData == 0x00)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CAPTURE_OFF;
                                    pdMsg.MsgDesc = "Capture OFF";
                                }
                                else if (eventData == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CAPTURE_ON;
                                    pdMsg.MsgDesc = "Capture ON";
                                }
                            }
                            else if (eventCode == 0x04)
                            {
                                pdMsg.msgID = (int)eventData;
                                pdMsg.MsgDesc = string.Format("BIST Cnt - {0}", pdMsg.msgID);
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.BIST_COUNT;
                            }
                            else if (eventCode == 0x05)
                            {
                                pdMsg.msgID = (int)eventData;
                                pdMsg.MsgDesc = string.Format("GoodCRC Cnt - {0}", pdMsg.msgID);
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.GOODCRC_COUNT;
                            }
                            else if (eventCode == 0x06)
                            {
                                // CC1 and CC 2, SBU Fund
                                switch (eventData)
                                {
                                    // The switch has no default, so an unlisted value leaves
                                    // msgTypeSec unchanged and the description shows that existing
                                    // section's name.
                                    case 0x01:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.EIG_2DOT2U_FT;
                                        break;
                                    case 0x02:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_150_FT;
                                        break;
                                    case 0x03:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.EIG_10U_FT;
                                        break;
                                    case 0x04:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_27_FT;
                                        break;
                                    case 0x05:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_150_51_FT;
                                        break;
                                    case 0x06:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.EIG_10U_0_01U_FT;
                                        break;
                                    case 0x07:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_27_0_01U_FT;
                                        break;
                                    case 0x08:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_150_51_0_01U_FT;
                                        break;
                                    case 0x09:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_51_NC_PULLDN_FT;
                                        break;
                                    case 0x0A:
                                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.OHM_100_NC_PULLDN_FT;
                                        break;
                                }
                                pdMsg.MsgDesc = string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x07)
                            {
                                // Vdiff fun
                                if (eventData == 0x01)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TWO_DOT_64_ADP_VDIFF_FT;
                                else if (eventData == 0x02)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.FOUR_DOT_23_ADP_VDIFF_FT;
                                else if (eventData == 0x03)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.NINE_DOT_39_ADP_VDIFF_FT;
                                pdMsg.MsgDesc = string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x08)
                            {
                                if (eventData == 0x01)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.EIG_2DOT2U_AND_0_01U_FT;
                                else if (eventData == 0x02)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.EIG_10U_AND_0_01U_FT;
                                else if (eventData == 0x03)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.EIG_5U_FT;
                                pdMsg.MsgDesc = string.Format("{0}", pdMsg.msgTypeSec.DeclaredName());
                            }
                            else if (eventCode == 0x09)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_PROC_START;
                                pdMsg.MsgDesc = "Test Proc Start";
                                pdMsg.msgID = (int)eventData;
                            }
                            else if (eventCode == 0x0A)
                            {
                                if (eventData == 0x01)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_NG_STATUS;
                                    pdMsg.MsgDesc = string.Format("{0}", SelvaDex.MsgTypeSec.TC_NG_STATUS.DeclaredName());
                                }
                                else if (eventData == 0x02)
                                {
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_OK_STATUS;
                                    pdMsg.MsgDesc = string.Format("{0}", SelvaDex.MsgTypeSec.TC_OK_STATUS.DeclaredName());
                                }
                            }
                            else if (eventCode == 0x0B)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.PRIM_DETECT_ID;
                                pdMsg.MsgDesc = string.Format("Test Check ID Primary ID  : {0}", valData);
                                pdMsg.msgID = (int)valData;
                            }
                            else if (eventCode == 0x0C)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.STEP_DETECT_ID;
                                pdMsg.MsgDesc = string.Format("Step ID : {0}", valData);
                                pdMsg.msgID = (int)valData;

                                // Bit 23 alone decides the suffix, so only the NG and OK branches
                                // can run.
                                UInt32 sinkTxStatus = (tempRev32Bits >> 23) & 0x1;
                                if (sinkTxStatus == 0x0)
                                    pdMsg.MsgDesc += " : SinkTxNG";
                                else if (sinkTxStatus == 0x1)
                                    pdMsg.MsgDesc += " : SinkTxOK";
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase,
                                       "PDDecode engine - Grup Cmd Packet - SinkTx Invalid value ");
                                }
                            }
                            else if (eventCode == 0x0D)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_CONDITION_STATUS;

                                AppFrameWork.PDM_TestConditions pdmTestCondition = AppFrameWork.PDM_TestConditions.INVALID;

                                // Maps the 16-bit value to a test-condition enum. INVALID is
                                // passed in as the starting value.
                                pdmTestCondition = HelperC2Lib.Get_TestConditioneEunums(valData, pdmTestCondition);

                                AppFrameWork.C2MoiConfigurations.PDMConfiguration conf = new AppFrameWork.C2MoiConfigurations.PDMConfiguration();
                                // Reads the last-state configuration from the property bag to get
                                // the cable end used in the description.
                                conf = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.AA_LASTSTATE_CONFIG);

                                AppFrameWork.PDM_CableEnd cableEnd = conf.cableEnd;
                                string conditionName = pdmTestCondition.DeclaredName();

                                // For the listed ohm conditions, the cable end's integer value is
                                // appended to the condition name. For example, cable end 2 adds
                                // "2".
                                if (pdmTestCondition == AppFrameWork.PDM_TestConditions._10_OHM_ || pdmTestCondition == AppFrameWork.PDM_TestConditions._11_OHM_ ||
                                    pdmTestCondition == AppFrameWork.PDM_TestConditions._12_OHM_ || pdmTestCondition == AppFrameWork.PDM_TestConditions._3_OHM_
                                     || pdmTestCondition == AppFrameWork.PDM_TestConditions._4_OHM_ || pdmTestCondition == AppFrameWork.PDM_TestConditions._5_OHM_)
                                    conditionName += ((int)cableEnd).ToString();
                                pdMsg.MsgDesc = "Test Condition : " + conditionName;
                                pdMsg.msgID = (int)valData;
                            }
                            else if (eventCode == 0x0E)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TC_TEMPERATURE_ERROR;

                                // Raises the engine-wide tester error flag. The setter ignores it
                                // when the data is offline.
                                Set_Tester_Temperature_Error(true);

                                // Loader errors

                                string strTC_TEMPERATURE_ERROR = "";
                                // Each text is chosen by exact equality, so a combined value such
                                // as 0x03 leaves the text empty while msgID still holds 3.
                                if (valData == 0x01)
                                    strTC_TEMPERATURE_ERROR = "PG Flag";

                                if (valData == 0x02)
                                    strTC_TEMPERATURE_ERROR = "BRD_TEMP>AMB";

                                if (valData == 0x04)
                                    strTC_TEMPERATURE_ERROR = "HS_TEMP>AMB";

                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strTC_TEMPERATURE_ERROR);

                                pdMsg.msgID = (int)valData;

                                // Writes the error line for the GUI timestamp log. The message has
                                // no global index yet, because AddAllMessage assigns that
                                // afterwards.
                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));

                            }
                            else if (eventCode == 0x0F)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TCS_TEMPERATURE_ERROR;

                                Set_Tester_Temperature_Error(true);

                                // Loader errors

                                string strTCS_TEMPERATURE_ERROR = "";
                                if (valData == 0x01)
                                    strTCS_TEMPERATURE_ERROR = "OVL_TRIG";

                                if (valData == 0x02)
                                    strTCS_TEMPERATURE_ERROR = "UVL_TRIG";

                                if (valData == 0x04)
                                    strTCS_TEMPERATURE_ERROR = "OCP_TRIG";

                                if (valData == 0x08)
                                    strTCS_TEMPERATURE_ERROR = "INVALID CURRENT REQUEST";


                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strTCS_TEMPERATURE_ERROR);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));

                            }
                            else if (eventCode == 0x10)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CABLE_TESTER_TEMPERATURE_ERROR;

                                Set_Tester_Temperature_Error(true);

                                // Loader errors

                                string strCABLE_TESTER_TEMPERATURE_ERROR = "";
                                if (valData == 0x01)
                                    strCABLE_TESTER_TEMPERATURE_ERROR = "OVL_TRIG";

                                if (valData == 0x02)
                                    strCABLE_TESTER_TEMPERATURE_ERROR = "UVL_TRIG";

                                if (valData == 0x04)
                                    strCABLE_TESTER_TEMPERATURE_ERROR = "OCP_TRIG";

                                if (valData == 0x08)
                                    strCABLE_TESTER_TEMPERATURE_ERROR = "INVALID CURRENT REQUEST";


                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strCABLE_TESTER_TEMPERATURE_ERROR);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));

                            }
                            else if (eventCode == 0x11)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                // Bring-up errors set the tester error flag and map single-bit
                                // values to text the same way, by exact match.
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TESTER_BRINGUP_ERROR;

                                Set_Tester_Temperature_Error(true);

                                // Loader errors

                                string strTESTER_BRINGUP_ERROR = "";
                                if (valData == 0x01)
                                    strTESTER_BRINGUP_ERROR = "PG Flag";

                                if (valData == 0x02)
                                    strTESTER_BRINGUP_ERROR = "BRD_TEMP>AMB";

                                if (valData == 0x04)
                                    strTESTER_BRINGUP_ERROR = "Vin_Unstable";

                                if (valData == 0x08)
                                    strTESTER_BRINGUP_ERROR = "AV";

                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strTESTER_BRINGUP_ERROR);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));

                            }
                            else if (eventCode == 0x12)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TESTER_LOWER_PORT_ERROR;

                                // Lower-port and upper-port errors use eight single-bit codes,
                                // 0x01 to 0x80, each matched exactly.
                                Set_Tester_Temperature_Error(true);

                                // Loader errors

                                string strTESTER_LOWER_PORT_ERROR = "";
                                if (valData == 0x01)
                                    strTESTER_LOWER_PORT_ERROR = "OVL_TRIG";

                                if (valData == 0x02)
                                    strTESTER_LOWER_PORT_ERROR = "UVL_TRIG";

                                if (valData == 0x04)
                                    strTESTER_LOWER_PORT_ERROR = "OCP_TRIG";

                                if (valData == 0x08)
                                    strTESTER_LOWER_PORT_ERROR = "INVALID VOLTAGE REQUEST";

                                if (valData == 0x10)
                                    strTESTER_LOWER_PORT_ERROR = "PGOOD BAD";

                                if (valData == 0x20)
                                    strTESTER_LOWER_PORT_ERROR = "FB Limit Cross";

                                if (valData == 0x40)
                                    strTESTER_LOWER_PORT_ERROR = "SRC Present";

                                if (valData == 0x80)
                                    strTESTER_LOWER_PORT_ERROR = "Source Short";


                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strTESTER_LOWER_PORT_ERROR);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));
                            }
                            else if (eventCode == 0x13)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TESTER_UPPER_PORT_ERROR;

                                Set_Tester_Temperature_Error(true);

                                // Loader errors

                                string strTESTER_UPPER_PORT_ERROR = "";
                                if (valData == 0x01)
                                    strTESTER_UPPER_PORT_ERROR = "OVL_TRIG";

                                if (valData == 0x02)
                                    strTESTER_UPPER_PORT_ERROR = "UVL_TRIG";

                                if (valData == 0x04)
                                    strTESTER_UPPER_PORT_ERROR = "OCP_TRIG";

                                if (valData == 0x08)
                                    strTESTER_UPPER_PORT_ERROR = "INVALID VOLTAGE REQUEST";

                                if (valData == 0x10)
                                    strTESTER_UPPER_PORT_ERROR = "PGOOD BAD";

                                if (valData == 0x20)
                                    strTESTER_UPPER_PORT_ERROR = "FB Limit Cross";

                                if (valData == 0x40)
                                    strTESTER_UPPER_PORT_ERROR = "SRC Present";

                                if (valData == 0x80)
                                    strTESTER_UPPER_PORT_ERROR = "Source Short";


                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strTESTER_UPPER_PORT_ERROR);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));
                            }
                            else if (eventCode == 0x14)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                // Bring-up program steps 1–12 map to "BringUp_n" text. Unlike the
                                // error events, this one does not set the tester error flag.
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TESTER_BRINGUP_PGM_REV1;

                                string strTESTER_BRINGUP_PGM_REV1 = "";

                                if (valData == 0x01)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_1";

                                if (valData == 0x02)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_2";

                                if (valData == 0x03)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_3";

                                if (valData == 0x04)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_4";

                                if (valData == 0x05)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_5";

                                if (valData == 0x06)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_6";

                                if (valData == 0x07)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_7";

                                if (valData == 0x08)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_8";

                                if (valData == 0x09)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_9";

                                if (valData == 0x0a)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_10";

                                if (valData == 0x0b)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_11";

                                if (valData == 0x0c)
                                    strTESTER_BRINGUP_PGM_REV1 = "BringUp_12";

                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), strTESTER_BRINGUP_PGM_REV1);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));
                            }
                            else if (eventCode == 0x15)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;

                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CABLE_TESTER_OVER_TEMPERATURE;
                                // Values 3 and 4 mark the over-temperature as the tester's. Every
                                // other value keeps the cable-tester section. None of the events
                                // from 0x15 on set the error flag.
                                if (valData == 0x03 || valData == 0x04)
                                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TESTER_OVER_TEMPERATURE;

                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), valData);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));
                            }
                            else if (eventCode == 0x16)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.LOWER_PORT_FAILURE;

                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), valData);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));

                            }
                            else if (eventCode == 0x17)
                            {
                                UInt32 valData = (tempRev32Bits >> 15) & 0xFFFF;
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.UPPER_PORT_FAILURE;

                                pdMsg.MsgDesc = string.Format("{0} : {1}", pdMsg.msgTypeSec.DeclaredName(), valData);

                                pdMsg.msgID = (int)valData;

                                FWAppObj.FWHost.WriteToDebugLogger_ErrorCase(AppFrameWork.TimeStampDebugMode.GUI, UpdateStr_ErrorCase(pdMsg));
                            }
                        }
                    }

                    // Misc assertions store bits 3–31 in MsgInd and are decoded by
                    // MISCAsssrtionDecode. That method sets the ASSERTION_BIT section, which
                    // affects how the message is added below.
                    if ((tempRev32Bits & 0b111) == 0b001)
                    {
                        pdMsg.MsgInd = (int)(tempRev32Bits >> 3);
                        MISCAsssrtionDecode(pdMsg, tempRev32Bits);
                    }

                    if ((tempRev32Bits & 0b111) == 0b011)
                    {
                        // FCB fields: command in bits 16–20, connect flag in bit 21, data-line
                        // selector in bit 15 (0 = D+, 1 = D−), and iteration in bits 22–25.
                        pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.FCB;
                        UInt32 fcbCommand = (tempRev32Bits >> 16) & 0b11111;
                        UInt32 connectBit = (tempRev32Bits >> 21) & 0b1;
                        UInt32 dataLineBit = (tempRev32Bits >> 15) & 0b1;
                        UInt32 iteration = (tempRev32Bits >> 22) & 0b1111;
                        if (fcbCommand == 0b00001)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VBUS_ON;
                            pdMsg.MsgDesc = "TURN_ON_VBUS_5V";
                        }
                        else if (fcbCommand == 0b00010)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.VBUS_OFF;
                            pdMsg.MsgDesc = "TURN_OFF_VBUS_5V";
                        }
                        else if (fcbCommand == 0b00011)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_ROTG_VBUS;
                                pdMsg.MsgDesc = "CONNECT_ROTG_VBUS_MIN_10KΩ__TO_VBUS";
                            }
                            else if (connectBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_ROTG_VBUS;
                                pdMsg.MsgDesc = "REMOVE_ROTG_VBUS_MIN_10KΩ__TO_VBUS";
                            }
                        }
                        else if (fcbCommand == 0b00100)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_CADP_6_5uF;
                                pdMsg.MsgDesc = "CONNECT_CADP__VBUS_MAX__6_5µF___TO_VBUS";
                            }
                            else if (connectBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_CADP_6_5uF;
                                pdMsg.MsgDesc = "REMOVE_CADP__VBUS_MAX__6_5µF___TO_VBUS";
                            }
                        }
                        else if (fcbCommand == 0b00101)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_DP_DM_200OHM;
                                pdMsg.MsgDesc = "CONNECT_200R_BETWEEN_Dp_AND_Dm";
                            }
                            else if (connectBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_DP_DM_200OHM;
                                pdMsg.MsgDesc = "REMOVE_200R_BETWEEN_Dp_AND_Dm";
                            }
                        }
                        else if (fcbCommand == 0b00110)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_GND_100K_DP;
                                pdMsg.MsgDesc = "CONNECT_GND_WITH_100K_Dp";
                            }
                            else if (connectBit == 0b1 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_GND_100K_DM;
                                pdMsg.MsgDesc = "CONNECT_GND_WITH_100K_Dm";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_GND_100K_DP;
                                pdMsg.MsgDesc = "REMOVE_GND_WITH_100K_Dp";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_GND_100K_DM;
                                pdMsg.MsgDesc = "REMOVE_GND_WITH_100K_Dm";
                            }
                        }
                        else if (fcbCommand == 0b00111)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_GND_15K_DP;
                                pdMsg.MsgDesc = "CONNECT_GND_WITH_15K_Dp";
                            }
                            else if (connectBit == 0b1 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_GND_15K_DM;
                                pdMsg.MsgDesc = "CONNECT_GND_WITH_15K_Dm";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_GND_15K_DP;
                                pdMsg.MsgDesc = "REMOVE_GND_WITH_15K_Dp";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_GND_15K_DM;
                                pdMsg.MsgDesc = "REMOVE_GND_WITH_15K_Dm";
                            }
                        }
                        else if (fcbCommand == 0b01000)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_0_6V_15K_DP;
                                pdMsg.MsgDesc = "CONNECT_0_6V_WITH_15K_Dp";
                            }
                            else if (connectBit == 0b1 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_0_6V_15K_DM;
                                pdMsg.MsgDesc = "CONNECT_0_6V_WITH_15K_Dm";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_0_6V_15K_DP;
                                pdMsg.MsgDesc = "REMOVE_0_6V_WITH_15K_Dp";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_0_6V_15K_DM;
                                pdMsg.MsgDesc = "REMOVE_0_6V_WITH_15K_Dm";
                            }
                        }
                        else if (fcbCommand == 0b01001)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            if (connectBit == 0b1 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_0_7V_1_5K_DP;
                                pdMsg.MsgDesc = "CONNECT_0_7V_WITH_1_5K_Dp";
                            }
                            else if (connectBit == 0b1 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONNECT_0_7V_1_5K_DM;
                                pdMsg.MsgDesc = "CONNECT_0_7V_WITH_1_5K_Dm";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b0)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_0_7V_1_5K_DP;
                                pdMsg.MsgDesc = "REMOVE_0_7V_WITH_1_5K_Dp";
                            }
                            else if (connectBit == 0b0 && dataLineBit == 0b1)
                            {
                                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.REMOVE_0_7V_1_5K_DM;
                                pdMsg.MsgDesc = "REMOVE_0_7V_WITH_1_5K_Dm";
                            }
                        }
                        else if (fcbCommand == 0b01010)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.CONTINOUS;
                            pdMsg.MsgDesc = "CONTINUOUS_MODE_START";

                        }
                        else if (fcbCommand == 0b01011)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.PRIM_DETECT;
                            pdMsg.MsgDesc = "PRIMARY_DETECTION";
                        }
                        else if (fcbCommand == 0b01100)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.STEP_DETECT;
                            pdMsg.MsgDesc = "SECONDARY_DETECTION";
                        }
                        else if (fcbCommand == 0b01101)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.DEV_CONNECT;
                            pdMsg.MsgDesc = "DEVICE_CONNECT";
                        }


                        // An iteration value of 1 or 2 overrides whatever section and description
                        // the command set, including when no command matched.
                        if (iteration == 0b0001)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TEST_CASE_ITERATION_1;
                            pdMsg.MsgDesc = "TEST_CASE_ITERATION_1";

                        }
                        else if (iteration == 0b0010)
                        {
                            pdMsg.msgType = SelvaDex.MsgType.FCB_CNTL;
                            pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TEST_CASE_ITERATION_2;
                            pdMsg.MsgDesc = "TEST_CASE_ITERATION_2";
                        }
                    }

                    // Timestamp-data fields: port in bits 7–14, PDO position in bits 15–22,
                    // reserved in bits 23–30. The stored Port is always PORT1, while the
                    // description shows the decoded port number.
                    if ((tempRev32Bits & 0b111) == 0b111)
                    {
                        pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.TimeStampData;
                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.TIMESTAMP_DATA;

                        Byte PortIndex = (Byte)((tempRev32Bits >> 7) & 0xFF);
                        Byte objectPosition = (Byte)((tempRev32Bits >> 15) & (0xFF));
                        Byte reserved = (Byte)((tempRev32Bits >> 23) & (0xFF));

                        // If the message has no TimeStampData object, the fields are not stored
                        // and only a log line records the global index.
                        if (pdMsg.TimeStampData != null)
                        {
                            pdMsg.TimeStampData.Port = SelvaDex.ControllerPort.PORT1;

                            pdMsg.TimeStampData.ObjectPosition = objectPosition;
                            pdMsg.TimeStampData.Reserved = reserved;
                            pdMsg.MsgDesc = string.Format("Main Port-{0}: PDO-{1}:", PortIndex, objectPosition);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog,
                                    string.Format("{0} is object is not initialized. Packet index {1}",
                                    SelvaDex.MsgCatagory.TimeStampData.DeclaredName(),
                                    pdMsg.ActualGlobalIndex), AppFrameWork.DebLogIdentifier.BRIVATRAStart);
                        }
                    }
                }
                else if (AssertionId == 0b011001)
                {
                    // ID 25 marks a C-type assertion. AddPacketToMsgList accepts it online only
                    // when RTDataManager allows functional assertion packets.
                    pdMsg.msgType = SelvaDex.MsgType.FSM;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.CLASSERTION; //C type assertion

                    UInt32 tempRev32Bits = (UInt32)(ulTimeStampStop & 0xFFFFFFFF);
                    UInt32 tempRev321Bits = (UInt32)((ulTimeStampStop >> 32) & 0xFFFFFFFF);

                    tempRev32Bits = ReverseBytes_UINT32(tempRev32Bits);
                    tempRev321Bits = ReverseBytes_UINT32(tempRev321Bits);

                    // The module number is bits 29–31 of the reordered high half of the stop
                    // timestamp. Modules 0–5 are decoded, and 6–7 become a reset with the DEFAULT
                    // category.
                    int iModule = (int)(tempRev321Bits >> 29) & 0b111;
                    if (iModule == 0)
                    {
                        int iPre_fsmstate = (int)tempRev32Bits & 0xFF;
                        int iCurr_fsmstate = (int)((tempRev32Bits >> 8) & 0xFF);

                        // The low byte is stored as fsmState_Present and bits 8–15 as
                        // fsmState_Previous. The description reads previous → present.
                        pdMsg.fsmState_Present = (SelvaDex.MsgTypeSec)iPre_fsmstate;
                        pdMsg.fsmState_Previous = (SelvaDex.MsgTypeSec)iCurr_fsmstate;

                        pdMsg.MsgDesc += (pdMsg.fsmState_Previous.DeclaredName() + " -> " + pdMsg.fsmState_Present.DeclaredName());
                        pdMsg.IsTesterMsg = true;
                    }
                    else if (iModule == 1)
                    {
                        // Bit 18 set adds the CC1 text and bit 17 set adds the CC2 text. Both can
                        // be appended.
                        byte CC1FDRPexist = (byte)((tempRev32Bits >> 17) & 0b1);
                        byte CC2FDRPexist = (byte)((tempRev32Bits >> 18) & 0b1);

                        if (CC2FDRPexist == 1)
                            pdMsg.MsgDesc += "Rd in CC1;";
                        if (CC1FDRPexist == 1)
                            pdMsg.MsgDesc += "Rd in CC2;";

                        pdMsg.IsTesterMsg = false;

                        pdMsg.msgType = SelvaDex.MsgType.RD_DETECTION;
                    }
                    else if (iModule == 2)
                    {
                        // Bits 16–17 are read. A value of 1 reports a single Rp and 2 or 3 reports
                        // dual Rp.
                        byte CC1FRPexist = (byte)((tempRev32Bits >> 16) & 0b11);

                        if (CC1FRPexist == 1)
                            pdMsg.MsgDesc += "Rp detected - Functional;";
                        else if (CC1FRPexist > 1)
                            pdMsg.MsgDesc += "Dual Rp detected - Functional;";
                        pdMsg.IsTesterMsg = false;

                        pdMsg.msgType = SelvaDex.MsgType.RP_DETECTION;
                    }
                    else if (iModule == 3)
                    {
                        byte CC1RAexist = (byte)((tempRev32Bits >> 18) & 0b11);
                        if (CC1RAexist == 1)
                            pdMsg.MsgDesc += "Ra detected - CC1;";
                        else if (CC1RAexist == 2)
                            pdMsg.MsgDesc += "Ra detected - CC2;";
                        else if (CC1RAexist == 3)
                            pdMsg.MsgDesc += "Dual Ra detected;";
                        pdMsg.IsTesterMsg = false;

                        pdMsg.msgType = SelvaDex.MsgType.RA_DETECTION;
                    }
                    else if (iModule == 4)
                    {
                        byte CC1FDRPexist = (byte)((tempRev32Bits >> 20) & 0b11);

                        if (CC1FDRPexist == 1)
                            pdMsg.MsgDesc += "Rd detected - CC1 FP;";
                        else if (CC1FDRPexist == 2)
                            pdMsg.MsgDesc += "Rd detected - CC2 FP;";
                        else if (CC1FDRPexist == 3)
                            pdMsg.MsgDesc += "Dual Rd detected FP;";
                        pdMsg.IsTesterMsg = false;

                        pdMsg.msgType = SelvaDex.MsgType.FRDLIST;
                    }
                    else if (iModule == 5)
                    {
                        byte CC1FRPexist = (byte)((tempRev32Bits >> 22) & 0b11);

                        if (CC1FRPexist == 1)
                            pdMsg.MsgDesc += "Rp detected - CC1 FP;";
                        else if (CC1FRPexist == 2)
                            pdMsg.MsgDesc += "Rp detected - CC2 FP;";
                        else if (CC1FRPexist == 3)
                            pdMsg.MsgDesc += "Dual Rp detected FP;";
                        pdMsg.IsTesterMsg = false;

                        pdMsg.msgType = SelvaDex.MsgType.FRPLIST;
                    }
                    else
                    {
                        pdMsg.msgType = SelvaDex.MsgType.ASSERTION;
                        pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_RESET;
                        pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.DEFAULT;
                    }
                }
                else if (AssertionId == 0b101100)
                {
                    // IDs 44, 48 and 52 are Rp changes mapped straight to a section, with no
                    // payload fields.
                    pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_36K_900mA;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 0b110000)
                {
                    pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_12K_1_5A;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }
                else if (AssertionId == 0b110100)
                {
                    pdMsg.msgType = SelvaDex.MsgType.RP_CHANGE;
                    pdMsg.m_MsgCategory = SelvaDex.MsgCatagory.ASSERTION;
                    pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.RP_4_7K_3A;
                    pdMsg.MsgDesc = pdMsg.msgTypeSec.DeclaredName();
                }

                // Times use only the multiplier conversion. This replaces the caller's
                // dTimeSt/dTimeSp, but not the tick indices the caller already stored on pdMsg.
                dTimeSt = GetTimestampCClineStreamerData(ulTimeStampStart);
                dTimeSp = GetTimestampCClineStreamerData(ulTimeStampStop);

                dTimeSt = (dTimeSt * HelperC2Lib.TimeStampMultiplier);
                dTimeSp = (dTimeSp * HelperC2Lib.TimeStampMultiplier);

                pdMsg.dStartTime = dTimeSt;
                pdMsg.dStopTime = dTimeSp;

                // Assertion messages and resets become zero-width, with stop equal to start. They
                // are added through AddPDMessage, so they also reach m_MsgList and the event.
                if (pdMsg.msgType == SelvaDex.MsgType.ASSERTION_MSG || pdMsg.msgType == SelvaDex.MsgType.ASSERTION_RES)
                {
                    pdMsg.dStopTime = dTimeSt;
                    bAddStatus = AddPDMessage(pdMsg, pdMsgStSpCwInd.iPortInd, pdMsgStSpCwInd.iMsgInd);
                }
                else
                {
                    //Software timestamp calc required
                    if ((pdMsg.msgType == SelvaDex.MsgType.FRPLIST || pdMsg.msgType == SelvaDex.MsgType.FRDLIST ||
                        pdMsg.msgType == SelvaDex.MsgType.FRSTART || pdMsg.msgType == SelvaDex.MsgType.RP_DETECTION
                            || pdMsg.msgType == SelvaDex.MsgType.RD_DETECTION || pdMsg.msgType == SelvaDex.MsgType.FUNTIONAL_RA_DETECTION)
                            && pdMsg.msgTypeSec != SelvaDex.MsgTypeSec.INTERRUPT_MSG)
                    {
                        // For these detection types, except interrupt reports, the start moves
                        // 0.0017 s earlier and the tick index is recomputed. Starts at or below
                        // 0.0017 s are not shifted.
                        double dbOffset = 0.0017;
                        if (pdMsg.dStartTime > dbOffset)
                        {
                            pdMsg.dStartTime = pdMsg.dStartTime - dbOffset;
                            pdMsg.StartTickIndex = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTicksForTime(pdMsg.dStartTime);
                        }
                    }

                    // All other assertion types are also zero-width. Their stop tick is copied
                    // from the start tick, which may have just been recomputed.
                    pdMsg.dStopTime = pdMsg.dStartTime;
                    pdMsg.StopTickIndex = pdMsg.StartTickIndex;

                    // Misc assertions are stored only when the TIMER_CC_ASSERT property is on.
                    // Otherwise they report success without being stored anywhere.
                    if (pdMsg.msgTypeSec == SelvaDex.MsgTypeSec.ASSERTION_BIT)
                    {
                        bool bTimer_CC_Assert = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TIMER_CC_ASSERT);

                        if (bTimer_CC_Assert)
                        {
                            bAddStatus = AddAssertionMsgToList(pdMsgStSpCwInd, pdMsg);
                        }
                        else
                        {
                            bAddStatus = true;
                        }
                    }
                    else
                    {
                        // Every other type goes to m_AssertionMsgs and AddAllMessage. It skips
                        // m_MsgList, the event and the per-type counts.
                        bAddStatus = AddAssertionMsgToList(pdMsgStSpCwInd, pdMsg);
                    }
                }

                // Not reached when an exception occurs, in which case the caller receives an empty
                // type name.
                strMsgType = pdMsg.msgType.DeclaredName();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, string.Format("NorveVo -> PDMessageDecodeEngine -> DecodeAssertioMessage {0}", ex), AppFrameWork.DebLogIdentifier.BRIVATRAStart);
            }

            // The returned description may be partial if an exception interrupted decoding.
            string strDispMsg = pdMsg.MsgDesc;

            return strDispMsg;
        }

        /// <summary>
        /// Stores the message in m_AssertionMsgs before filtering, so rejected assertions stay
        /// there. It then records the port and runs AddAllMessage with the record's message index.
        /// </summary>
        private bool AddAssertionMsgToList(PDMessageStSpCwInd pdMsgStSpCwInd, SelvaDex.PDMessage pdMsg)
        {
            bool bStatus = false;
            try
            {
                m_AssertionMsgs.Add(pdMsg);

                m_iPortIndex = pdMsgStSpCwInd.iPortInd;

                bStatus = AddAllMessage(pdMsg, pdMsgStSpCwInd.iMsgInd);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCase, string.Format("{0} - {1}",
                   System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }

            return bStatus;
        }

        /// <summary>
        /// Sets the misc type and section, then describes the payload. Bits 3–6 pick Assert (0) or
        /// DeAssert (1); any other value gives Invalid. Three bytes follow, from bits 7–14, 15–22
        /// and 23–30.
        /// </summary>
        private void MISCAsssrtionDecode(SelvaDex.PDMessage pdMsg, UInt32 uiFirst32Rev)
        {
            try
            {
                // Update the message type
                pdMsg.msgType = SelvaDex.MsgType.FUNC_ASSERTION_MSG;
                pdMsg.msgTypeSec = SelvaDex.MsgTypeSec.ASSERTION_BIT;

                UInt32 assertTypeCode = (uiFirst32Rev >> 3) & 0b1111;
                pdMsg.MsgDesc = "";

                AppFrameWork.MISCAssertType miscAssertType = AppFrameWork.MISCAssertType.Invalid;

                if (assertTypeCode == 0)
                {
                    miscAssertType = AppFrameWork.MISCAssertType.Assert;
                }
                else if (assertTypeCode == 1)
                {
                    miscAssertType = AppFrameWork.MISCAssertType.DeAssert;
                }

                // The three bytes are printed in hex without padding, in bit order.
                byte val1 = (byte)((uiFirst32Rev >> 7) & 0xFF);
                byte val2 = (byte)((uiFirst32Rev >> 15) & 0xFF);
                byte val3 = (byte)((uiFirst32Rev >> 23) & 0xFF);

                // For example, an Assert with bytes 0x1A, 0x02 and 0xFF gives "Assert: 1A, 2, FF".
                pdMsg.MsgDesc = string.Format("{0}: ", miscAssertType) + val1.ToString("X") + ", " + val2.ToString("X") + ", " + val3.ToString("X");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, string.Format("{0} - {1}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        #endregion

        #region Test Recorder
        /// <summary>
        /// Formats one error line with the current time, section name, description, msgID, start
        /// time and global index. It falls back to "None" if formatting throws.
        /// </summary>
        public string UpdateStr_ErrorCase(SelvaDex.PDMessage pdMsg)
        {
            string strUpdated = "None";
            try
            {
                strUpdated = "Execution Time " + DateTime.Now.ToString() + " " + string.Format("Msg : {0},", pdMsg.msgTypeSec.DeclaredName()) +
                    " Desc : " + pdMsg.MsgDesc + "," + string.Format(" Error Msg ID {0},", pdMsg.msgID) +
                    string.Format(" Actual packet time stamp {0},", pdMsg.dStartTime) + string.Format(" Packet Index {0}", pdMsg.ActualGlobalIndex);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LocalLog, "UpdateStr_ErrorCase -->> " + ex);
            }
            return strUpdated;
        }

        //Do not used for offline case. It is for files loaded
        //Very delibrate flag setting can corrupts the dlg functionality 
        public void Set_Tester_Temperature_Error(bool isError)
        {
            // Only live data changes the flag. With offline data the call does nothing.
            if (!AppFrameWork.FWAppObj.FWHost.RTDataManager.IsOfflineVal)
                IsTesterError = isError;
        }

        /// <summary>
        /// Reports the flag set through Set_Tester_Temperature_Error, the same value as
        /// IsTesterError.
        /// </summary>
        public bool Get_Tester_Temperature_Error()
        {
            return IsTesterError;
        }
        #endregion
    }
}
