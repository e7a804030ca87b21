/*
 * Decodes USB PD message headers and payloads into PDOData element lists, builds header bytes for
 * messages the tester sends, and turns raw field codes into display texts. Header words are split
 * by UpdateMsgHeader and wrapped as elements by GetHeaderDetails. GetPD_MsgType and GetPktHeader
 * map between type codes and MsgType through the same three tables, so those tables must keep code
 * order. GetPdoDataListRev3 reads the Extended, Spec_Rev and role elements back out of such a
 * decoded header and hands the payload to one shared DecodePayload instance. The static
 * capability, metadata and vendor lists are process-wide state shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppFrameWork;
using SelvaDex.PD_Model;

namespace SelvaDex
{
    /// <summary>
    /// Shared PD helpers: message header and payload decode, element lookups, value texts and
    /// the capability lists last seen from the tester and the DUT.
    /// </summary>
    public static partial class UsbPDHelper
    {
        /// <summary>
        /// Text put before a packet index in test descriptions.
        /// </summary>
        public static string PacketDesc = " Refer packet index : ";

        public static string m_IncompleteErrDesc = "Incomplete capture, please re-run the test case";

        /// <summary>
        /// Bytes from a control word to the end of its timestamp in the raw stream.
        /// </summary>
        public static uint iExpLen_CW_to_EndofTimestamp = 12;

        /// <summary>
        /// Kept apart by sender (tester or DUT) and by SPR or EPR; being static, their contents
        /// last across tests until Initialize clears them.
        /// </summary>
        public static List<PDOData> m_Tester_src_capList = new List<PDOData>();
        public static List<PDOData> m_DUT_src_capList = new List<PDOData>();
        public static List<PDOData> m_Tester_EPR_src_capList = new List<PDOData>();
        public static List<PDOData> m_DUT_EPR_src_capList = new List<PDOData>();

        /// <summary>
        /// Initialize leaves these three lists alone; VIDlist is read by GetVendorInfo, which
        /// expects each entry to hold "VID" and "Name" keys.
        /// </summary>
        public static List<MetaDataElements> metaDataEle = new List<MetaDataElements>();
        public static List<Dictionary<string, string>> VIDlist = new List<Dictionary<string, string>>();
        public static List<string> VendorList = new List<string>();

        /// <summary>
        /// One decoder object serves every payload decode, both in GetPdoDataListRev3 and in
        /// DecodePayload.
        /// </summary>
        private static readonly DecodePayload m_Decoder = new DecodePayload();

        /// <summary>
        /// Clears only the four capability lists; metadata, VID and vendor lists keep their
        /// content.
        /// </summary>
        public static void Initialize()
        {
            m_Tester_src_capList.Clear();
            m_DUT_src_capList.Clear();
            m_Tester_EPR_src_capList.Clear();
            m_DUT_EPR_src_capList.Clear();
        }

        /// <summary>
        /// Blocks the calling thread for the whole delay.
        /// </summary>
        public static void TimerDelay(int delayMs)
        {
            Thread.Sleep(delayMs);
        }

        /// <summary>
        /// Always logs at Critical level through the framework host.
        /// </summary>
        public static void WriteDebugLog(string desc, Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, desc, ex);
        }

        #region header
        /// <summary>
        /// Splits a 16-bit message header into its fields.
        /// </summary>
        public static MessageHeader UpdateMsgHeader(uint header)
        {
            // Example 0x1161: type 1, bit 5 = 1, revision bits = 1, bit 8 = 1, ID 0, one data
            // object, not extended; GetPD_MsgType then gives SourceCap.
            return new MessageHeader
            {
                MsgType = (byte)(header & 0x1F),
                PortDataRoleOrResv = (byte)((header >> 5) & 0x1),
                SpecRev = (byte)((header >> 6) & 0x3),
                PortPowerRoleOrCablePlug = (byte)((header >> 8) & 0x1),
                MsgId = (byte)((header >> 9) & 0x7),
                NoOfDataObj = (byte)((header >> 12) & 0x7),
                Extended = (byte)((header >> 15) & 0x1),
            };
        }

        /// <summary>
        /// Decodes a message header into elements (type, roles, revision, ID, object count, extended).
        /// </summary>
        public static PDOData GetHeaderDetails(uint header, SOP_TYPE sopType, MsgType msgType)
        {
            MessageHeader h = UpdateMsgHeader(header);
            PDOData pd = new PDOData("Header");
            // Only the low 16 bits are kept; anything above them in the argument is dropped.
            pd.PdoRawData = header & 0xFFFF;
            pd.ByteCount = 2;
            // On SOP' and SOP'' bit 5 is shown as Reserved and bit 8 is stored under
            // PDOEnum.Cable_Plug instead of Port_Power_Role; GetPdoDataListRev3 picks the same
            // kind when it looks the role up.
            bool cable = sopType == SOP_TYPE.SOP1 || sopType == SOP_TYPE.SOP2;
            // The type text comes from the msgType argument, not from h.MsgType, so it shows
            // whatever the caller resolved.
            pd.ElementList.Add(new PDOElement(PDOEnum.Message_Type, h.MsgType, h.MsgType, "Message Type : " + msgType.DeclaredName(), "[4:0]", 5));
            pd.ElementList.Add(new PDOElement(PDOEnum.Port_Data_Role, h.PortDataRoleOrResv, h.PortDataRoleOrResv,
                cable ? "Reserved" : "Port Data Role : " + (h.PortDataRoleOrResv == 1 ? "DFP" : "UFP"), "[5]", 1));
            pd.ElementList.Add(new PDOElement(PDOEnum.Spec_Rev, h.SpecRev, h.SpecRev, "Specification Revision : " + GetSpecRevision(h.SpecRev), "[7:6]", 2));
            // Bit 8 becomes CablePlug or DFP_UFP on cable SOP types and Source or Sink otherwise,
            // as GetPD_Port_PowerRole decides.
            Port_Power_Role role = GetPD_Port_PowerRole(h.PortPowerRoleOrCablePlug, sopType);
            pd.ElementList.Add(new PDOElement(cable ? PDOEnum.Cable_Plug : PDOEnum.Port_Power_Role, h.PortPowerRoleOrCablePlug, h.PortPowerRoleOrCablePlug,
                (cable ? "Cable Plug : " : "Port Power Role : ") + role.DeclaredName(), "[8]", 1));
            pd.ElementList.Add(new PDOElement(PDOEnum.Message_ID, h.MsgId, h.MsgId, "Message ID : " + h.MsgId, "[11:9]", 3));
            pd.ElementList.Add(new PDOElement(PDOEnum.No_of_Data_objects, h.NoOfDataObj, h.NoOfDataObj, "Number of Data Objects : " + h.NoOfDataObj, "[14:12]", 3));
            pd.ElementList.Add(new PDOElement(PDOEnum.Extended, h.Extended, h.Extended, "Extended : " + h.Extended, "[15]", 1));
            return pd;
        }

        /// <summary>
        /// Decodes the 16-bit extended message header.
        /// </summary>
        public static PDOData GetExtendedHeaderDetails(uint uiHeader)
        {
            PDOData pd = new PDOData("Extended Header");
            pd.PdoRawData = uiHeader & 0xFFFF;
            pd.ByteCount = 2;
            // Bits 15, 14:11, 10 and 8:0; bit 9 gets no element. Example 0x8007 gives chunked 1,
            // chunk 0, request 0, data size 7.
            uint chunked = (uiHeader >> 15) & 0x1;
            uint chunkNum = (uiHeader >> 11) & 0xF;
            uint reqChunk = (uiHeader >> 10) & 0x1;
            uint dataSize = uiHeader & 0x1FF;
            pd.ElementList.Add(new PDOElement(PDOEnum.Chunked, chunked, chunked, "Chunked : " + chunked, "[15]", 1));
            pd.ElementList.Add(new PDOElement(PDOEnum.Chunk_Number, chunkNum, chunkNum, "Chunk Number : " + chunkNum, "[14:11]", 4));
            pd.ElementList.Add(new PDOElement(PDOEnum.Request_Chunk, reqChunk, reqChunk, "Request Chunk : " + reqChunk, "[10]", 1));
            pd.ElementList.Add(new PDOElement(PDOEnum.DataSize, dataSize, dataSize, "Data Size : " + dataSize, "[8:0]", 9));
            return pd;
        }

        /// <summary>
        /// Only the value 1 selects CablePlug or Source; every other value gives DFP_UFP or Sink.
        /// </summary>
        public static Port_Power_Role GetPD_Port_PowerRole(uint val, SOP_TYPE sopType)
        {
            if (sopType == SOP_TYPE.SOP1 || sopType == SOP_TYPE.SOP2)
                return val == 1 ? Port_Power_Role.CablePlug : Port_Power_Role.DFP_UFP;
            return val == 1 ? Port_Power_Role.Source : Port_Power_Role.Sink;
        }

        /// <summary>
        /// Codes 0 to 2 are named; 3 and every other value give "Reserved".
        /// </summary>
        public static string GetSpecRevision(int rev)
        {
            switch (rev)
            {
                case 0: return "Revision 1.0";
                case 1: return "Revision 2.0";
                case 2: return "Revision 3.x";
                default: return "Reserved";
            }
        }

        /// <summary>
        /// Values above int.MaxValue turn negative in the cast and fall to "Reserved".
        /// </summary>
        public static string GetSpecRevision(uint rev) => GetSpecRevision((int)rev);

        /// <summary>
        /// The index of each entry is its type code (Reserved 0 through Get_Revision 24).
        /// GetPD_MsgType reads by index and GetPktHeader finds codes by position, so inserting or
        /// reordering entries shifts both.
        /// </summary>
        private static readonly MsgType[] CtrlMsgs = { MsgType.Reserved, MsgType.GoodCRC, MsgType.GotoMin, MsgType.Accept, MsgType.Reject, MsgType.Ping,
            MsgType.PS_RDY, MsgType.Get_Source_Cap, MsgType.Get_Sink_Cap, MsgType.DR_Swap, MsgType.PR_Swap, MsgType.VCONN_Swap, MsgType.Wait,
            MsgType.SoftReset, MsgType.Data_Reset, MsgType.Data_Reset_Complete, MsgType.Not_Supported, MsgType.Get_SourceCap_Extended,
            MsgType.Get_Status, MsgType.FR_Swap, MsgType.Get_PPS_Status, MsgType.Get_Country_Codes, MsgType.Get_Sink_Cap_Ext,
            MsgType.Get_Source_Info, MsgType.Get_Revision };
        /// <summary>
        /// Codes 13 and 14 are Reserved and VendorDefined sits at 15.
        /// </summary>
        private static readonly MsgType[] DataMsgs = { MsgType.Reserved, MsgType.SourceCap, MsgType.Request, MsgType.BIST, MsgType.SinkCap,
            MsgType.Battery_Status, MsgType.Alert, MsgType.Get_Country_Info, MsgType.Enter_USB, MsgType.EPR_Request, MsgType.EPR_Mode,
            MsgType.Source_Info, MsgType.Revision, MsgType.Reserved, MsgType.Reserved, MsgType.VendorDefined };
        /// <summary>
        /// Codes 0 to 18; code 30 (Vendor_Defined_Extended) is handled apart from the table.
        /// </summary>
        private static readonly MsgType[] ExtMsgs = { MsgType.Reserved, MsgType.Source_Cap_Extended, MsgType.Status, MsgType.Get_Battery_Cap,
            MsgType.Get_Battery_Status, MsgType.Battery_Capabilities, MsgType.Get_Manufacturer_Info, MsgType.Manufacturer_Info,
            MsgType.Security_Request, MsgType.Security_Response, MsgType.Firmware_Update_Request, MsgType.Firmware_Update_Response,
            MsgType.PPS_Status, MsgType.Country_Info, MsgType.Country_Codes, MsgType.Sink_Cap_Extended, MsgType.Extended_Control,
            MsgType.EPR_Source_Capabilities, MsgType.EPR_Sink_Caps };

        /// <summary>
        /// Message type from the header's type code, object count and extended bit.
        /// </summary>
        public static MsgType GetPD_MsgType(uint msgType, uint numDataObj, uint specRev, uint extended)
        {
            // The extended bit wins over the object count, and specRev is not used. Codes past a
            // table's end give Reserved, except extended code 30.
            if (extended == 1)
                return msgType < ExtMsgs.Length ? ExtMsgs[msgType] : (msgType == 30 ? MsgType.Vendor_Defined_Extended : MsgType.Reserved);
            if (numDataObj == 0)
                return msgType < CtrlMsgs.Length ? CtrlMsgs[msgType] : MsgType.Reserved;
            return msgType < DataMsgs.Length ? DataMsgs[msgType] : MsgType.Reserved;
        }

        /// <summary>
        /// Negative arguments become large unsigned values and so fall to Reserved.
        /// </summary>
        public static MsgType GetPD_MsgType(int msgType, int numDataObj, int specRev, int extended)
            => GetPD_MsgType((uint)msgType, (uint)numDataObj, (uint)specRev, (uint)extended);

        public static List<MsgType> GetExtendedMsgTypes()
        {
            // All named extended types in code order, Reserved dropped, with
            // Vendor_Defined_Extended added last.
            return ExtMsgs.Where(m => m != MsgType.Reserved).Concat(new[] { MsgType.Vendor_Defined_Extended }).ToList();
        }

        /// <summary>
        /// Header bytes (LSB first) for a message the tester sends.
        /// </summary>
        public static List<byte> GetPktHeader(MsgType msgType, Port_Power_Role pwrRole, PD_PORT_Type dataRole, bool extended, int numDataObj, object specRev)
        {
            // The table is chosen as in GetPD_MsgType. IndexOf returns the first match, so
            // Reserved encodes as 0, and a type absent from the chosen table becomes 0 unless it
            // is Vendor_Defined_Extended on an extended message (30).
            int code = Array.IndexOf(extended ? ExtMsgs : (numDataObj == 0 ? CtrlMsgs : DataMsgs), msgType);
            if (code < 0) code = extended && msgType == MsgType.Vendor_Defined_Extended ? 30 : 0;
            // specRev may be any value Convert accepts; only its low 2 bits are used, and a
            // negative or non-numeric value makes Convert throw.
            uint rev = Convert.ToUInt32(specRev) & 0x3;
            uint header = (uint)code & 0x1F;
            // Message ID bits 11:9 are always left 0 here.
            header |= (dataRole == PD_PORT_Type.DFP ? 1u : 0u) << 5;
            header |= rev << 6;
            header |= (pwrRole == Port_Power_Role.Source ? 1u : 0u) << 8;
            // The count is masked to 3 bits, so 8 objects would encode as 0.
            header |= ((uint)numDataObj & 0x7) << 12;
            header |= (extended ? 1u : 0u) << 15;
            // Example: Accept (code 3), DFP, revision 2, Source, no objects gives 0x01A3, sent as
            // A3 01.
            return new List<byte> { (byte)(header & 0xFF), (byte)(header >> 8) };
        }
        #endregion

        #region payload
        /// <summary>
        /// Decodes a payload (bytes after the header) by message type: extended messages through the
        /// extended decoder, the rest as 32-bit data objects.
        /// </summary>
        public static List<PDOData> GetPdoDataListRev3(PDOData header, SOP_TYPE sopType, List<byte> pdoByteList, MsgType msgType, bool isTesterMsg, PDMessage msg)
        {
            // The header must come from GetHeaderDetails so these elements exist; extended
            // payloads get the whole header instead of a spec revision and role.
            if (header.GetPDOElement(PDOEnum.Extended).ParamValue == 1)
                return m_Decoder.GetExtendedPdoDataList(msgType, header, pdoByteList, sopType, msg);
            uint specRev = header.GetPDOElement(PDOEnum.Spec_Rev).ParamValue;
            // The element kind is picked from the SOP type just as GetHeaderDetails stored it, so
            // bit 8 is found under either name.
            Port_Power_Role role = GetPD_Port_PowerRole(header.GetPDOElement(sopType == SOP_TYPE.SOP1 || sopType == SOP_TYPE.SOP2 ? PDOEnum.Cable_Plug : PDOEnum.Port_Power_Role).ParamValue, sopType);
            return m_Decoder.GetPdoDataList(msgType, pdoByteList, specRev, role, isTesterMsg, msg);
        }

        /// <summary>
        /// Decodes the data objects collected per message (key = message number).
        /// </summary>
        public static List<PDOData> DecodePayload(Dictionary<byte, byte[]> payloadDic, MsgType msgType, byte specRev, bool isTesterMsg, out List<byte> extendedMsgHdr)
        {
            // Always handed back empty.
            extendedMsgHdr = new List<byte>();
            // Pieces are joined in ascending key order whatever their insertion order, e.g. keys
            // 2, 0, 1 give the bytes of 0, then 1, then 2.
            List<byte> bytes = payloadDic.OrderBy(k => k.Key).SelectMany(k => k.Value).ToList();
            PDMessage msg = new PDMessage { msgType = msgType, PdoByteList = bytes, IsTesterMsg = isTesterMsg };
            // No role is known here, so NONE is passed, and the message carries no header or SOP
            // type.
            return m_Decoder.GetPdoDataList(msgType, bytes, specRev, Port_Power_Role.NONE, isTesterMsg, msg);
        }

        /// <summary>
        /// Next 4 payload bytes from pos (fewer at the end), moving pos on.
        /// </summary>
        public static byte[] GetPayloadBytes(byte[] payloadArr, ref int pos)
        {
            // Length is clamped to 0–4. Example: 10 bytes, pos 8 gives 2 bytes and pos 10; at or
            // past the end an empty array comes back and pos stays put.
            int len = Math.Max(0, Math.Min(4, payloadArr.Length - pos));
            byte[] r = new byte[len];
            if (len > 0)
                Buffer.BlockCopy(payloadArr, pos, r, 0, len);
            pos += len;
            return r;
        }

        public static bool IsValidPayload(byte[] payload)
        {
            // Only a full 4-byte word counts, so the short tail from GetPayloadBytes ends a word
            // loop.
            return payload != null && payload.Length == 4;
        }

        /// <summary>
        /// An EPR payload goes on while whole words remain and fewer than dataSize bytes were taken.
        /// </summary>
        public static bool IsValidEPRPayload(byte[] payload, uint dataSize, ref int iterationCount)
        {
            // iterationCount counts words already taken; dataSize 0 means no size limit. Example
            // dataSize 6: counts 0 and 1 pass, the third call (8 >= 6) stops, so two words cover
            // the 6 bytes.
            if (!IsValidPayload(payload) || (dataSize > 0 && iterationCount * 4 >= dataSize))
                return false;
            iterationCount++;
            return true;
        }

        /// <summary>
        /// Four bytes per word in the machine's byte order, least significant first on
        /// little-endian hosts.
        /// </summary>
        public static List<byte> ConvertUNITtoBYTE(List<uint> words)
        {
            List<byte> r = new List<byte>();
            foreach (uint w in words)
                r.AddRange(BitConverter.GetBytes(w));
            return r;
        }

        /// <summary>
        /// stopInd is exclusive and clamped to the list length. Example: start 2, stop 10, 6 bytes
        /// gives bytes 2 to 5; bad bounds or null give an empty list.
        /// </summary>
        public static List<byte> GetRawbytes(int startInd, int stopInd, List<byte> rawData)
        {
            if (rawData == null || startInd < 0 || stopInd <= startInd)
                return new List<byte>();
            int stop = Math.Min(stopInd, rawData.Count);
            return startInd < stop ? rawData.GetRange(startInd, stop - startInd) : new List<byte>();
        }

        public static string GetPayloadDesc(MsgType msgType, List<PDOData> pdoList)
        {
            // Type name first, then each object's description on its own line.
            return msgType.DeclaredName() + (pdoList == null ? "" : string.Concat(pdoList.Select(p => Environment.NewLine + p.PdoDesc)));
        }

        public static List<KeyValuePair<string, string>> GetHeaderNameValuePair(PDMessage msg)
        {
            // Decodes msg.Header again rather than reading a stored decode; keys are element kind
            // names and values their description texts.
            return GetHeaderDetails(msg.Header, msg.sopType, msg.msgType).ElementList
                .Select(e => new KeyValuePair<string, string>(e.PdoType.DeclaredName(), e.Desc)).ToList();
        }

        public static List<Dictionary<string, string>> GetPayLoadNameValuePair(PDMessage msg)
        {
            List<Dictionary<string, string>> r = new List<Dictionary<string, string>>();
            // One dictionary per data object; a kind repeated inside an object keeps only its last
            // text.
            foreach (PDOData pd in msg.PdoList ?? new List<PDOData>())
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                foreach (PDOElement e in pd.ElementList)
                    d[e.PdoType.DeclaredName()] = e.Desc;
                r.Add(d);
            }
            return r;
        }
        #endregion

        #region element lookups
        /// <summary>
        /// First element of the given kind in any data object of the list.
        /// </summary>
        public static bool TryGetPayloadMsgElement(this List<PDOData> pdoList, PDOEnum en, out PDOElement element)
        {
            // Objects are searched in list order and the first match wins; an empty bit index
            // means no bit filter.
            return TryGetPayloadMsgElementWithBitIndex(pdoList, en, out element, "");
        }
        public static bool TryGetPayloadMsgElement(List<PDOData> pdoList, PDOEnum? expPDOEle, out PDOElement outPdoEle)
        {
            // A null kind is searched as PDOEnum.Unknown.
            return TryGetPayloadMsgElementWithBitIndex(pdoList, expPDOEle ?? PDOEnum.Unknown, out outPdoEle, "");
        }

        public static bool TryGetPayloadMsgElementWithBitIndex(List<PDOData> pdoList, PDOEnum en, out PDOElement element, string bitIndex)
        {
            // element is never null on return; on failure it is a fresh PDOElement.
            element = new PDOElement();
            if (pdoList == null)
                return false;
            foreach (PDOData pd in pdoList)
            {
                if (pd != null && TryGetElement(pd, en, bitIndex, out element))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Element of the given kind in one decoded header or data object (also called on the object itself).
        /// </summary>
        public static bool TryGetHeaderMsgElement(this PDOData pdoData, PDOEnum en, out PDOElement element)
        {
            element = new PDOElement();
            return pdoData != null && TryGetElement(pdoData, en, "", out element);
        }

        private static bool TryGetElement(PDOData pd, PDOEnum en, string bitIndex, out PDOElement element)
        {
            // The bit filter is a substring test, not an exact match, so "1" matches both "[15]"
            // and "[10]".
            element = pd.ElementList.FirstOrDefault(e => e.PdoType == en && (bitIndex == "" || e.BitIndexRange.Contains(bitIndex)));
            if (element != null)
                return true;
            element = new PDOElement();
            return false;
        }
        #endregion

        #region value texts
        /// <summary>
        /// "0x" and the value in as many hex digits as the bit count needs.
        /// </summary>
        public static string GetHexString(uint value, int bits)
        {
            // Digits are ceil(bits/4), at least 1: 0x1F with 10 bits gives "0x01F". Wider values
            // are not cut, e.g. 0x1234 with 10 bits gives "0x1234".
            return "0x" + value.ToString("X" + Math.Max(1, (bits + 3) / 4));
        }

        public static string GetHexValue(uint value)
        {
            // Fewest digits needed, uppercase, e.g. 10 gives "0xA".
            return "0x" + value.ToString("X");
        }

        public static string LeftPaddingZero(string hex, int digits)
        {
            // Strips a leading "0x" of either case, then pads; longer strings are never shortened.
            string s = hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? hex.Substring(2) : hex;
            return "0x" + s.PadLeft(digits, '0');
        }

        /// <summary>
        /// Codes 0 to 3 are supply types; anything above is Reserved.
        /// </summary>
        public static PowerSupplyType GetSupplyType(this uint val)
        {
            switch (val)
            {
                case 0: return PowerSupplyType.Fixed;
                case 1: return PowerSupplyType.Battery;
                case 2: return PowerSupplyType.Variable;
                case 3: return PowerSupplyType.Augmented_PDO;
                default: return PowerSupplyType.Reserved;
            }
        }

        /// <summary>
        /// Codes 0 to 2 are named; 3 and above give None.
        /// </summary>
        public static ProgrammablePowerSupplyType GetPPSSupplyType(uint val)
        {
            switch (val)
            {
                case 0: return ProgrammablePowerSupplyType.SPR_Programmable_Power_Supply;
                case 1: return ProgrammablePowerSupplyType.EPR_Adjustable_Voltage_Supply;
                case 2: return ProgrammablePowerSupplyType.SPR_Adjustable_Voltage_Supply;
                default: return ProgrammablePowerSupplyType.None;
            }
        }

        /// <summary>
        /// Codes 0 to 6 and 16 to 17 are named; every other value gives Unknown.
        /// </summary>
        public static VDM_CMD GetVDMCommandEnum(uint cmd)
        {
            switch (cmd)
            {
                case 0: return VDM_CMD.Reserved;
                case 1: return VDM_CMD.Discover_Identity;
                case 2: return VDM_CMD.Discover_SVIDs;
                case 3: return VDM_CMD.Discover_Modes;
                case 4: return VDM_CMD.Enter_Mode;
                case 5: return VDM_CMD.Exit_Mode;
                case 6: return VDM_CMD.Attention;
                case 16: return VDM_CMD.DP_Status;
                case 17: return VDM_CMD.DP_Configure;
                default: return VDM_CMD.Unknown;
            }
        }

        /// <summary>
        /// Vendor name for a USB VID from the loaded usbIF list ("VID"/"Name" entries, VID in decimal or hex).
        /// </summary>
        public static string GetVendorInfo(int vid)
        {
            // Entries are checked in list order and the first match wins; entries missing either
            // key are skipped. Decimal parsing is tried first, then "0x" hex, and malformed hex
            // after "0x" makes Convert throw.
            foreach (Dictionary<string, string> d in VIDlist)
            {
                if (d.TryGetValue("VID", out string v) && d.TryGetValue("Name", out string name))
                {
                    string t = v.Trim();
                    if ((int.TryParse(t, out int n) && n == vid) ||
                        (t.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && Convert.ToInt32(t, 16) == vid))
                        return name;
                }
            }
            return "Unknown Vendor";
        }

        /// <summary>
        /// Negative or out-of-range indexes give "Reserved", so each table's length sets its valid
        /// code range.
        /// </summary>
        private static string Pick(int val, params string[] texts) => val >= 0 && val < texts.Length ? texts[val] : "Reserved";

        public static string GetCableTypeCtoTypeABC(int val) => Pick(val, "Reserved", "Reserved", "USB Type-C", "Captive");
        public static string GetCableTypeCtoPlugRecep(int val) => Pick(val, "Reserved", "Reserved", "USB Type-C", "Captive");
        /// <summary>
        /// Indexes 0 to 10 are named; 11 and above give "Reserved".
        /// </summary>
        public static string GetCableLatency(int val) => Pick(val, "Reserved", "<10ns (~1m)", "10ns to 20ns (~2m)", "20ns to 30ns (~3m)",
            "30ns to 40ns (~4m)", "40ns to 50ns (~5m)", "50ns to 60ns (~6m)", "60ns to 70ns (~7m)", "1000ns (~100m)", "2000ns (~200m)", "3000ns (~300m)");
        public static string GetCableTerminationType(int val) => Pick(val, "VCONN not required", "VCONN required", "One end active, one end passive, VCONN required", "Both ends active, VCONN required");
        public static string GetCableMaximumVbusVoltage(int val) => Pick(val, "20V", "30V", "40V", "50V");
        public static string GetCableVbusCurrentHandlingCap(int val) => Pick(val, "Reserved", "3A", "5A", "Reserved");
        public static string GetCableSuperSpeedSupported(int val) => Pick(val, "USB 2.0 only", "USB 3.2 Gen1", "USB 3.2 Gen1 and Gen2 / USB4 Gen2", "USB4 Gen3", "USB4 Gen4");
        public static string GetUSBHighestSpeed(int val) => Pick(val, "USB 2.0 only", "USB 3.2 Gen1", "USB 3.2/USB4 Gen2", "USB4 Gen3", "USB4 Gen4");
        public static string GetAMA_SuperSpeedSupported(int val) => Pick(val, "USB 2.0 only", "USB 3.2 Gen1 and USB 2.0", "USB 3.2 Gen1, Gen2 and USB 2.0", "USB 2.0 billboard only");
        public static string GetAMA_VCONN_Power(int val) => Pick(val, "1W", "1.5W", "2W", "3W", "4W", "5W", "6W");
        public static string GetSBUType(uint val) => val == 0 ? "SBU is passive" : "SBU is active";
        public static string GetSBU_Compatibility(uint val) => val == 0 ? "SBUs connections supported" : "SBUs connections are not supported";
        /// <summary>
        /// The cast turns values above int.MaxValue negative, which then give "Reserved".
        /// </summary>
        public static string GetU3_Power(uint val) => Pick((int)val, "U3 with VBUS", "U3 with VBUS (limited)", "U3 without VBUS", "Reserved");

        /// <summary>
        /// VIF element as the type named by the field's Description: an enum of this assembly
        /// (Status, PowerSupplyType ...) from the decoded name or else the spec value, the element
        /// itself for VIFElementType, otherwise a VIFElementClass (decoded value and spec value as
        /// numbers, hex or true/false).
        /// </summary>
        public static dynamic ConvertVIFElementToDynamicObject(USB_PD_Module_C2_Enums enumVal, VIFElementType element)
        {
            // A null element gives null; callers receive the result as dynamic.
            if (element == null)
                return null;
            // The enum's description names the target type, which is searched for in
            // VIFElementClass's assembly and namespace; if no type is found, the VIFElementClass
            // path below is taken.
            string typeName = EnumHelper.GetEnumDescription(enumVal);
            if (typeName == nameof(VIFElementType))
                return element;
            Type type = typeName == "" ? null : typeof(VIFElementClass).Assembly.GetType(typeof(VIFElementClass).Namespace + "." + typeName);
            if (type != null && type.IsEnum)
            {
                string name = (element.DecodedValue ?? "").Trim();
                // The decoded text is used as a name only if it starts with a non-digit and
                // matches an enum name ignoring case, e.g. "fixed" gives PowerSupplyType.Fixed.
                // Otherwise the number comes from SpecValue, or from DecodedValue when SpecValue
                // is blank.
                if (name != "" && !char.IsDigit(name[0]) && Enum.GetNames(type).Contains(name, StringComparer.OrdinalIgnoreCase))
                    return Enum.Parse(type, name, true);
                return Enum.ToObject(type, (long)ToNumber(element.SpecValue != null && element.SpecValue.Trim() != "" ? element.SpecValue : element.DecodedValue));
            }
            // The decoded value stays a double while the spec value is cast to uint.
            return new VIFElementClass(ToNumber(element.DecodedValue), (uint)ToNumber(element.SpecValue), element.Units);
        }

        private static double ToNumber(string s)
        {
            // Tried in order: "0x" hex, then true/false, then an invariant-culture number;
            // anything else is 0. Example: "True" gives 1, "1.5" gives 1.5, "abc" gives 0.
            s = (s ?? "").Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && uint.TryParse(s.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out uint h))
                return h;
            if (bool.TryParse(s, out bool b))
                return b ? 1 : 0;
            return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;
        }
        #endregion
    }
}
