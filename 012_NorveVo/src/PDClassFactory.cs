using System;
using System.Collections.Generic;

using AppFrameWork;
using SelvaDex;

namespace NorveVo
{
    /// <summary>
    /// Decodes one BMC-decoded bit list of a USB-PD packet: finds the ordered set (SOP*, Hard Reset,
    /// Cable Reset) after the preamble, turns the 5b symbols into 4b nibbles, and fills the header,
    /// data objects and CRC of the PDMessage. Bits arrive least significant first.
    /// </summary>
    public class PDClassFactory
    {
        public static bool bIsPD_Merged_Active = false;
        public bool enSOPErrDecodeMode = false;
        bool m_ProtDecodeOnly = false;

        // 5b symbol (bit 0 first on the line) to 4b data; -1 for K-codes and invalid symbols.
        static readonly Dictionary<UInt32, UInt32> Symbol4b = new Dictionary<UInt32, UInt32>
        {
            { 0x1E, 0x0 }, { 0x09, 0x1 }, { 0x14, 0x2 }, { 0x15, 0x3 }, { 0x0A, 0x4 }, { 0x0B, 0x5 }, { 0x0E, 0x6 }, { 0x0F, 0x7 },
            { 0x12, 0x8 }, { 0x13, 0x9 }, { 0x16, 0xA }, { 0x17, 0xB }, { 0x1A, 0xC }, { 0x1B, 0xD }, { 0x1C, 0xE }, { 0x1D, 0xF }
        };
        const UInt32 SYNC1 = 0x18, SYNC2 = 0x11, SYNC3 = 0x06, RST1 = 0x07, RST2 = 0x19, EOP = 0x0D;

        static readonly MsgType[] ControlMsg = { MsgType.Reserved, MsgType.GoodCRC, MsgType.GotoMin, MsgType.Accept, MsgType.Reject,
            MsgType.Ping, MsgType.PS_RDY, MsgType.Get_Source_Cap, MsgType.Get_Sink_Cap, MsgType.DR_Swap, MsgType.PR_Swap,
            MsgType.VCONN_Swap, MsgType.Wait, MsgType.SoftReset, MsgType.Data_Reset, MsgType.Data_Reset_Complete,
            MsgType.Not_Supported, MsgType.Get_SourceCap_Extended, MsgType.Get_Status, MsgType.FR_Swap, MsgType.Get_PPS_Status,
            MsgType.Get_Country_Codes, MsgType.Get_Sink_Cap_Ext, MsgType.Get_Source_Info, MsgType.Get_Revision };
        static readonly MsgType[] DataMsg = { MsgType.Reserved, MsgType.SourceCap, MsgType.Request, MsgType.BIST, MsgType.SinkCap,
            MsgType.Battery_Status, MsgType.Alert, MsgType.Get_Country_Info, MsgType.Enter_USB, MsgType.EPR_Request,
            MsgType.EPR_Mode, MsgType.Source_Info, MsgType.Revision, MsgType.Reserved, MsgType.Reserved, MsgType.VendorDefined };
        static readonly MsgType[] ExtendedMsg = { MsgType.Reserved, MsgType.Source_Cap_Extended, MsgType.Status,
            MsgType.Get_Battery_Cap, MsgType.Get_Battery_Status, MsgType.Battery_Capabilities, MsgType.Get_Manufacturer_Info,
            MsgType.Manufacturer_Info, MsgType.Security_Request, MsgType.Security_Response, MsgType.Firmware_Update_Request,
            MsgType.Firmware_Update_Response, MsgType.PPS_Status, MsgType.Country_Info, MsgType.Country_Codes,
            MsgType.Sink_Cap_Extended, MsgType.Extended_Control, MsgType.EPR_Source_Capabilities, MsgType.EPR_Sink_Caps };

        public void Init(bool protDecodeOnly)
        {
            m_ProtDecodeOnly = protDecodeOnly;
        }

        static UInt32 Symbol(List<UsbPdBit> bits, int index)
        {
            UInt32 sym = 0;
            for (int i = 0; i < 5; i++)
                sym |= (UInt32)(bits[index + i].BitValue & 0x01) << i;
            return sym;
        }

        static bool IsKCode(UInt32 sym)
        {
            return sym == SYNC1 || sym == SYNC2 || sym == SYNC3 || sym == RST1 || sym == RST2;
        }

        static SOP_TYPE GetOrderedSet(UInt32[] k)
        {
            if (k[0] == SYNC1 && k[1] == SYNC1 && k[2] == SYNC1 && k[3] == SYNC2) return SOP_TYPE.SOP;
            if (k[0] == SYNC1 && k[1] == SYNC1 && k[2] == SYNC3 && k[3] == SYNC3) return SOP_TYPE.SOP1;
            if (k[0] == SYNC1 && k[1] == SYNC3 && k[2] == SYNC1 && k[3] == SYNC3) return SOP_TYPE.SOP2;
            if (k[0] == SYNC1 && k[1] == RST2 && k[2] == RST2 && k[3] == SYNC3) return SOP_TYPE.SOP_DEBUG1;
            if (k[0] == SYNC1 && k[1] == RST2 && k[2] == SYNC3 && k[3] == SYNC2) return SOP_TYPE.SOP_DEBUG2;
            if (k[0] == RST1 && k[1] == RST1 && k[2] == RST1 && k[3] == RST2) return SOP_TYPE.HARD_RESET;
            if (k[0] == RST1 && k[1] == SYNC1 && k[2] == RST1 && k[3] == SYNC3) return SOP_TYPE.CABLE_RESET;
            return SOP_TYPE.SOP_ERROR;
        }

        static void AddError(ref PDMessage pdMsg, PDErrorType err, string desc, double index)
        {
            PDMessageErrorDetails details = new PDMessageErrorDetails();
            details.UpdateErrortype(err);
            details.UpdatePDMsgError(desc);
            details.UpdateBitLstStIndex(index);
            pdMsg.msgErrorLst.Add(details);
            pdMsg.ErrorType = err;
            pdMsg.UpdateErrorType(err);
            pdMsg.UpdateError(desc);
        }

        /// <summary>
        /// Reads count nibbles from the bit list starting at index and returns them as one word, first nibble lowest.
        /// Returns false on an invalid symbol or when the bits run out.
        /// </summary>
        static bool ReadNibbles(List<UsbPdBit> bits, ref int index, int count, ref PDMessage pdMsg, out UInt32 value)
        {
            value = 0;
            for (int i = 0; i < count; i++)
            {
                if (index + 5 > bits.Count)
                    return false;
                UInt32 sym = Symbol(bits, index);
                pdMsg.List5bSymb.Add(sym);
                if (!Symbol4b.TryGetValue(sym, out UInt32 nibble))
                {
                    AddError(ref pdMsg, PDErrorType.SYMB_ERROR, "Invalid 5b symbol 0x" + sym.ToString("X2"), index);
                    return false;
                }
                pdMsg.List4bData.Add(nibble);
                value |= nibble << (4 * i);
                index += 5;
            }
            return true;
        }

        public void DecodePD_Message(List<UsbPdBit> bits, ref PDMessage pdMsg)
        {
            try
            {
                // Ordered set: four K-codes; the preamble (alternating bits) never holds one.
                int index = -1;
                for (int i = 0; i + 20 <= bits.Count; i++)
                {
                    if (IsKCode(Symbol(bits, i)) && IsKCode(Symbol(bits, i + 5)) && IsKCode(Symbol(bits, i + 10)) && IsKCode(Symbol(bits, i + 15)))
                    {
                        index = i;
                        break;
                    }
                }
                if (index < 0)
                {
                    pdMsg.sopType = SOP_TYPE.SOP_ERROR;
                    AddError(ref pdMsg, PDErrorType.SOP_ERROR, "Ordered set not found", 0);
                    return;
                }
                UInt32[] kCodes = { Symbol(bits, index), Symbol(bits, index + 5), Symbol(bits, index + 10), Symbol(bits, index + 15) };
                pdMsg.List5bSymb.AddRange(kCodes);
                pdMsg.sopType = GetOrderedSet(kCodes);
                index += 20;
                if (pdMsg.sopType == SOP_TYPE.HARD_RESET)
                {
                    pdMsg.msgType = MsgType.Hard_Reset;
                    return;
                }
                if (pdMsg.sopType == SOP_TYPE.CABLE_RESET)
                {
                    pdMsg.msgType = MsgType.Cable_Reset;
                    return;
                }
                if (pdMsg.sopType == SOP_TYPE.SOP_ERROR)
                {
                    AddError(ref pdMsg, PDErrorType.SOP_ERROR, "Unknown ordered set", index - 20);
                    if (!enSOPErrDecodeMode)
                        return;
                }

                // Message header
                if (!ReadNibbles(bits, ref index, 4, ref pdMsg, out UInt32 header))
                {
                    AddError(ref pdMsg, PDErrorType.HEADER_ERROR, "Header incomplete", index);
                    return;
                }
                pdMsg.Header = header;
                pdMsg.msgID = (int)((header >> 9) & 0x07);
                pdMsg.iDataObjCnt = (int)((header >> 12) & 0x07);
                bool extended = ((header >> 15) & 0x01) != 0;
                UInt32 type = header & 0x1F;
                if (pdMsg.sopType == SOP_TYPE.SOP)
                {
                    pdMsg.msgPwrRole = ((header >> 8) & 0x01) != 0 ? Port_Power_Role.Source : Port_Power_Role.Sink;
                    pdMsg.msgDataRole = ((header >> 5) & 0x01) != 0 ? PD_PORT_Type.DFP : PD_PORT_Type.UFP;
                }
                else if (((header >> 8) & 0x01) != 0)
                    pdMsg.msgPwrRole = Port_Power_Role.CablePlug;

                MsgType[] table = extended ? ExtendedMsg : (pdMsg.iDataObjCnt == 0 ? ControlMsg : DataMsg);
                if (extended && type == 0x1E)
                    pdMsg.msgType = MsgType.Vendor_Defined_Extended;
                else
                    pdMsg.msgType = type < table.Length ? table[type] : MsgType.Reserved;

                // Data objects, then the CRC over header and data bytes
                List<UInt32> crcInput = new List<UInt32> { header };
                for (int i = 0; i < pdMsg.iDataObjCnt; i++)
                {
                    if (!ReadNibbles(bits, ref index, 8, ref pdMsg, out UInt32 dataObj))
                    {
                        AddError(ref pdMsg, PDErrorType.PAYLOAD_ERROR, "Data object " + i + " incomplete", index);
                        return;
                    }
                    pdMsg.PayloadList.Add(dataObj);
                    for (int b = 0; b < 4; b++)
                    {
                        pdMsg.PdoByteList.Add((byte)(dataObj >> (8 * b)));
                        crcInput.Add((dataObj >> (8 * b)) & 0xFF);
                    }
                }
                if (extended && pdMsg.PayloadList.Count > 0)
                    pdMsg.ExtHeader = pdMsg.PayloadList[0] & 0xFFFF;

                if (!ReadNibbles(bits, ref index, 8, ref pdMsg, out UInt32 crc))
                {
                    AddError(ref pdMsg, PDErrorType.CRC_ERROR, "CRC incomplete", index);
                    return;
                }
                pdMsg.m_CRCPkt = crc;
                CalculateCRC calcCRC = new CalculateCRC();
                pdMsg.m_CRCResidue = calcCRC.FindCRC(crcInput);
                pdMsg.m_CRCComp = calcCRC.m_CRCComp;
                if (pdMsg.m_CRCComp != crc)
                    AddError(ref pdMsg, PDErrorType.CRC_ERROR, "CRC mismatch: received 0x" + crc.ToString("X8") + " computed 0x" + pdMsg.m_CRCComp.ToString("X8"), index - 40);

                if (index + 5 > bits.Count || Symbol(bits, index) != EOP)
                    AddError(ref pdMsg, PDErrorType.EOP_ERROR, "EOP not found", index);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PDClassFactory : DecodePD_Message() -> ", ex);
            }
        }
    }
}
