/*
 * Decodes the data bits of a captured DisplayPort AUX packet into named fields and attaches them
 * to the packet's FieldInfo object. DecodeAuxPayloadFields is the entry point. It works out where
 * the data bits start and records a negative data length as an error. It then sends native DPCD
 * traffic to DecodeNativeAuxPayload and EDID traffic to DecodeI2CAuxPayload. Both decoders first
 * unpack the packet's 32-bit data words into bytes with GetPayloadByteList. The native path names
 * each byte by its address through GetDPCDField, splits it into bit subfields using register
 * metadata from the shared Helper object, and then reads a DPCD revision from the decoded bytes.
 * Every method except UpdateBitCountError and GetDPCDField catches its own exceptions and writes
 * them to the Helper log instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using DPAuxDecoder;
using SelvaDex.DPEnum;
using DPAuxDecoder.Models;

namespace DPAuxDecoder.Decoder
{
    /// <summary>
    /// The only state kept between calls is HelperObj. Each decode call works on the packet it is
    /// given and writes into that packet's FieldInfo, error list and data bit index. Metadata, the
    /// transaction reference and the revision setter all come from the Helper object, so one
    /// instance can decode a whole stream of packets in turn.
    /// </summary>
    public class DecodeAuxPayload
    {
        /// <summary>
        /// Source of TransactRef, the DPCD register metadata list, the EDID metadata lookup, the
        /// bit mask helper and the revision setter. Decoding is skipped entirely while its
        /// TransactRef is null.
        /// </summary>
        private Helper HelperObj = null;

        /// <summary>
        /// Only fetches the object exposed by Helper.GetHelperObj; no per-packet state is built
        /// here.
        /// </summary>
        public DecodeAuxPayload()
        {
            HelperObj = Helper.GetHelperObj;
        }

        /// <summary>
        /// Call order inside matters. UpdateDataBitIndex must run before either decoder, because
        /// GetPayloadByteList measures the remaining payload as TotalBitCount minus DataBitIndex.
        /// The bit count check must run before dispatch so that a short packet gets its error even
        /// though nothing is decoded. Results are not returned; they land on auxPacket through
        /// AddError, UpdateDataBitIndex and the FieldInfo object.
        /// </summary>
        public void DecodeAuxPayloadFields(DPAuxPacket auxPacket)
        {
            try
            {
                // The header width starts from the command bit count. For a native reply, the
                // address and length widths are added on top; every other message type adds a
                // fixed 4 bits. For a packet of T bits, a native reply therefore leaves T -
                // (COMMBITCOUNT + ADDRESSBITCOUNT + LENGTHBITCOUNT) data bits.
                int CmdAndAddROffset = Constants.COMMBITCOUNT;
                if (auxPacket.MsgType == Enums.AUXMessageType.AUX_NATIVE_REPLY) //Native length will be greater than i2c length in case of native reply.
                    CmdAndAddROffset += (Constants.ADDRESSBITCOUNT + Constants.LENGTHBITCOUNT);
                else
                    CmdAndAddROffset += 4;

                // This can go negative when the packet is shorter than its header. For example, if
                // the header width came to 12 and the packet held 10 bits, the result is -2. That
                // records a PayloadLengthError, and the check for at least 8 bits below then skips
                // decoding.
                int NumberofDataBits = auxPacket.TotalBitCount - CmdAndAddROffset;
                UpdateBitCountError(auxPacket, NumberofDataBits);

                // Stored before any decoding because GetPayloadByteList reads DataBitIndex back to
                // know how many payload bits follow the header.
                auxPacket.UpdateDataBitIndex(CmdAndAddROffset);

                // At least one whole byte of data is needed; 1 to 7 data bits, zero or a negative
                // count leave FieldInfo untouched.
                if (NumberofDataBits >= 8)
                {
                    // TransactRef must exist before anything is decoded, and DecodeI2CAuxPayload
                    // reports its byte count to it. Until a transaction is known, the packet stays
                    // undecoded.
                    if ((auxPacket != null) && (HelperObj.TransactRef != null))
                    {
                        // Dispatch rules: an EDID transaction always goes to the I2C decoder,
                        // whatever its command type. A non-EDID packet whose command is DPCD_WRITE
                        // gets no payload decode at all. Everything else is treated as native
                        // DPCD.
                        if ((auxPacket.CmdType != Enums.AuxCommandType.DPCD_WRITE) && (auxPacket.TransactType != Enums.TransactionType.EDID))
                        {
                            DecodeNativeAuxPayload(auxPacket);

                            // FieldInfo is read as dynamic, so passing it to UpdateDPCDRevision is
                            // bound at run time; if the object is not a DPCDPayload, the runtime
                            // binder throws and the catch below logs it. This runs only after
                            // DecodeNativeAuxPayload has added this packet's elements to the same
                            // FieldInfo object.
                            dynamic auxFnInfo = auxPacket.FieldInfo;
                            UpdateDPCDRevision(auxFnInfo);
                        }
                        else if (auxPacket.TransactType == Enums.TransactionType.EDID)
                        {
                            DecodeI2CAuxPayload(auxPacket);
                        }
                    }
                    else
                    {
                        //too early to decode DPCD. Need to Inspect Transaction to decode DPCD
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged with the method name and swallowed.
                // The packet keeps whatever errors and fields were added before the failure.
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Looks up the minor and major revision sub-elements of DPCD_REVISION on the payload and
        /// folds them into one number. Combined values 16 to 20 map to revisions 1.0 to 1.4, and
        /// any other combined value maps to DPCD_UNSUP. If either sub-element is missing, the
        /// Helper revision is left as it was.
        /// </summary>
        private void UpdateDPCDRevision(DPCDPayload pld)
        {
            try
            {
                DPCDPayload AuxInfoFromQ = pld;
                DPCDPldSubEle DepDpcdRev = AuxInfoFromQ.GetSubEle(Enums.DPCDSubFields.MINOR_REV_BYTE, Enums.DPCDFieldName.DPCD_REVISION, -1);
                DPCDPldSubEle MajDpcdRev = AuxInfoFromQ.GetSubEle(Enums.DPCDSubFields.MAJOR_REV_BYTE, Enums.DPCDFieldName.DPCD_REVISION, -1);
                if (DepDpcdRev != null && MajDpcdRev != null)
                {
                    // The major value fills the upper bits and only the low nibble of the minor
                    // value is kept. For major 1 and minor 2, (1 << 4) | 2 = 0x12 = 18, which
                    // selects DPCD_1_2. For major 2 and minor 0, the result is 32, which falls to
                    // the default and selects DPCD_UNSUP.
                    int DPCDRev = ((MajDpcdRev.Value << 4) | (DepDpcdRev.Value & 0xF));
                    switch (DPCDRev)
                    {
                        case 16:
                            HelperObj.UpdateDPCDRevision(Enums.DPCDRevision.DPCD_1_0);
                            break;
                        case 17:
                            HelperObj.UpdateDPCDRevision(Enums.DPCDRevision.DPCD_1_1);
                            break;
                        case 18:
                            HelperObj.UpdateDPCDRevision(Enums.DPCDRevision.DPCD_1_2);
                            break;
                        case 19:
                            HelperObj.UpdateDPCDRevision(Enums.DPCDRevision.DPCD_1_3);
                            break;
                        case 20:
                            HelperObj.UpdateDPCDRevision(Enums.DPCDRevision.DPCD_1_4);
                            break;
                        default:
                            HelperObj.UpdateDPCDRevision(Enums.DPCDRevision.DPCD_UNSUP);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Treats each payload byte as one register at consecutive addresses, starting from the
        /// packet's address. For example, a packet at address 0x200 carrying three bytes yields
        /// main elements named SINK_COUNT, UPSTREAM_DOWN_REQ_STATUS and LANE0_1_STATUS, in that
        /// order. Each element also gets its bit subfields from the metadata.
        /// </summary>
        private void DecodeNativeAuxPayload(DPAuxPacket auxPacket)
        {
            try
            {
                int AuxAddress = auxPacket.Address;
                // GetPayloadByteList returns an empty list for native write replies or after a
                // failure, and the ?? covers a null result too. A packet with no bytes therefore
                // adds no elements.
                List<byte> dataByteList = GetPayloadByteList(auxPacket) ?? new List<byte>();
                for (int iter = 0; iter < dataByteList.Count; iter++)
                {
                    Enums.DPCDFieldName fieldName = GetDPCDField(AuxAddress);
                    // The main element holds the whole byte value. Its subfields are attached by
                    // UpdateNativeAuxSubFields before AddMainElement, so FieldInfo always receives
                    // a fully built element.
                    DPCDPldMainEle FldEle = new DPCDPldMainEle(fieldName, dataByteList[iter], "", 0);
                    UpdateNativeAuxSubFields(AuxAddress, dataByteList[iter], FldEle);

                    dynamic AuxFnInfo = auxPacket.FieldInfo;
                    AuxFnInfo.AddMainElement(FldEle);

                    // Each byte moves one address forward, so a multi-byte read is labelled
                    // register by register rather than by the start address alone.
                    AuxAddress++;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Finds the metadata row for the address, cuts CurrentByte into bit fields as the row's
        /// subfields describe, and appends one DPCDPldSubEle per accepted subfield to Fld. An
        /// address with no metadata row leaves Fld without subfields. An exception stops processing
        /// of the remaining subfields for this byte only.
        /// </summary>
        private void UpdateNativeAuxSubFields(int Address, int CurrentByte, DPCDPldMainEle Fld)
        {
            try
            {
                // The address is printed as uppercase hex, left-padded to five digits, with an h
                // suffix: 0x200 becomes "00200h" and 0xF0010 becomes "F0010h". Addresses wider
                // than five hex digits are not padded.
                string FormattedAddres = Address.ToString("X").PadLeft(5, '0') + "h";
                // Find returns the first row whose Address string is exactly equal, or null.
                // Metadata addresses only match if they use the same uppercase, zero-padded,
                // h-suffixed form.
                RegisterMetaData selectedRow = HelperObj.DPCDMetaData.Find(x => x.Address.Equals(FormattedAddres));
                if (selectedRow != null)
                {
                    // Reassigned on every pass; they are declared outside the loop only so each
                    // new sub-element can take the current values.
                    DPCDPldSubEle subfld = null;
                    int StartBitPos = 0;
                    int EndBitPos = 0;
                    for (int iter = 0; iter < selectedRow.SubFields.Count; iter++)
                    {
                        // To decode DPCD 1.2 Addresses in 1.1 case just the address will be found in the hash table.
                        // But the correct subfield must be examined. Need to verify that the right subfield entries are
                        // are present. Example DPCD Address 0xCB is present in all DPCD revisions but subfields differ.
                        // Exception being the last entry (no subfields present for 1.1)
                        if (Helper.DPCDRev != Enums.DPCDRevision.DPCD_UNSUP)
                        {
                            // The revision filter applies only when a revision is known and the
                            // subfield names one or more revisions. Subfields with an empty
                            // DPCDRev are kept under every revision. Both strings have every match
                            // of Helper.PayLoadExpression removed before they are compared.
                            if (!string.IsNullOrEmpty(selectedRow.SubFields[iter].DPCDRev))
                            {
                                string subfieldDpcdRev = Regex.Replace(selectedRow.SubFields[iter].DPCDRev, Helper.PayLoadExpression, "");
                                string selectedDpcdRev = Regex.Replace(Helper.DPCDRev.ToString(), Helper.PayLoadExpression, "");
                                // This is a substring test, so one subfield entry can list several
                                // revisions and still pass for any of them. A subfield that fails
                                // is skipped entirely and adds no sub-element.
                                if (!subfieldDpcdRev.Contains(selectedDpcdRev))
                                    continue;
                            }
                        }

                        // The text before the first '-' has 'B' trimmed from both ends and is read
                        // as the field length in bits; for a description like "B2-4", the length
                        // is 2. TryParse leaves 0 when the text is not a number.
                        int.TryParse(selectedRow.SubFields[iter].BitDescription.Split('-')[0].Trim('B'), out int FieldLength);
                        // Only the final character of the description is read as the shift, so
                        // shifts run from 0 to 9. A non-digit final character gives a shift of 0.
                        int.TryParse(selectedRow.SubFields[iter].BitDescription.Last().ToString(), out int shifter);
                        StartBitPos = shifter;
                        // The end bit is inclusive: length 2 and shift 4 give bits 4 to 5. A
                        // length of 0 from a failed parse gives an end position one below the
                        // start.
                        EndBitPos = shifter + FieldLength - 1;
                        int bitMask = HelperObj.GetNumberofBits(FieldLength);
                        // The byte is shifted right first and then masked with the helper's mask
                        // for the field length. For byte 0xB7 and shift 4, 0xB7 >> 4 = 0xB before
                        // masking.
                        int subfieldValue = (CurrentByte >> shifter) & bitMask;
                        /*Would be cleaner, if combobox values are stored as decimal. But GUI team likes to see the hex values.*/
                        Enums.DPCDSubFields subFldName;
                        // Enum.TryParse matches the metadata's manipulated name against the enum
                        // member names. Names that do not match fall back to UNKNOWN rather than
                        // failing the byte.
                        if (!Enum.TryParse(selectedRow.SubFields[iter].SubFldNameManip, out subFldName))
                        {
                            subFldName = Enums.DPCDSubFields.UNKNOWN;
                        }
                        // Field type 2 marks a subfield whose value is looked up in
                        // ComboBoxEntries to get a text description. Every other type is stored
                        // with an empty description.
                        if (selectedRow.SubFields[iter].FieldType == 2)
                        {
                            // "None" serves as the no-match marker for the lookup loop below.
                            string ComboDescription = "None";
                            foreach (KeyValuePair<string, string> enumVal in selectedRow.SubFields[iter].ComboBoxEntries)
                            {
                                // Entry keys carry an h suffix. Trimming it and parsing as hex
                                // turns a key like "0Ah" into 10, which is then compared with the
                                // extracted subfield value.
                                string ComboName = enumVal.Key.Trim('h');
                                int key = GetKey(ComboName);
                                if (subfieldValue.Equals(key))
                                {
                                    // The first entry whose key equals the value wins; later
                                    // entries with the same numeric key are never consulted.
                                    selectedRow.SubFields[iter].ComboBoxEntries.TryGetValue(enumVal.Key, out ComboDescription);
                                    break;
                                }
                            }
                            // With no match, the last entry in enumeration order supplies the
                            // description. If ComboBoxEntries is empty, Last throws, the catch
                            // logs it, and the remaining subfields of this byte are not added.
                            if (ComboDescription.Equals("None"))
                                ComboDescription = selectedRow.SubFields[iter].ComboBoxEntries.Last().Value;
                            subfld = new DPCDPldSubEle(subFldName, selectedRow.SubFields[iter].SubFieldName,
                                                subfieldValue, ComboDescription, 0, StartBitPos, EndBitPos);
                        }
                        else
                        {
                            subfld = new DPCDPldSubEle(subFldName, selectedRow.SubFields[iter].SubFieldName,
                                             subfieldValue, "", 0, StartBitPos, EndBitPos);
                        }
                        // Sub-elements are appended in metadata order, each carrying its own bit
                        // range, value and description.
                        Fld.AddDPCDSubField(subfld);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Parses a combo key as hexadecimal, so "1F" gives 31. TryParse writes 0 to select
        /// whenever the text is not valid hex, which means an unparsable key comes back as 0.
        /// </summary>
        private int GetKey(string key)
        {
            int select = -1;
            try
            {
                int.TryParse(key, System.Globalization.NumberStyles.HexNumber, null, out select);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return select;
        }

        /// <summary>
        /// Only a negative data bit count is an error. A count of zero, or one below a whole byte,
        /// records nothing here and simply leads to no decoding. The error text carries the
        /// packet's total bit count to help locate the short packet.
        /// </summary>
        private void UpdateBitCountError(DPAuxPacket auxPacket, int NumberofDataBits)
        {
            if (NumberofDataBits < 0)
            {
                Error payloadLengthError = new Error(Enums.ErrorType.PayloadLengthError);
                payloadLengthError.UdpateErrorDesc(string.Format("Total bit count : {0}", auxPacket.TotalBitCount));
                auxPacket.AddError(payloadLengthError);
            }
        }

        /// <summary>
        /// Maps a DPCD address to a field name in two stages. First, an exact switch over
        /// individually named addresses. Second, only if that left the sentinel value, a cascade of
        /// address ranges that hands out reserved, grouped or vendor names. It has no side effects
        /// and reads no shared state.
        /// </summary>
        private Enums.DPCDFieldName GetDPCDField(int address)
        {
            // INVALID is the "no exact case matched" sentinel that triggers the range stage. It
            // differs from DPCD_INVALID, which the range stage returns for addresses outside all
            // known ranges.
            Enums.DPCDFieldName FieldName = Enums.DPCDFieldName.INVALID;
            // Local flags that choose the MBDP or BE6X names in the branches below. Each such
            // branch has its own fallback name for when its flag is false.
            bool isMBDP = false;
            bool isbe6xTx = false;

            // Exact cases win over overlapping ranges because the range stage runs only on the
            // sentinel. For example, 0x600 gives SINK_POWER_STATE even though it lies inside the
            // 0x50C to 0xFFF range.
            switch (address)
            {
                case 0x0:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_1_MAJOR_MINOR_REV;
                    break;
                case 0x1:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_2_MAX_LINK_RATE;
                    break;
                case 0x2:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_3_MAX_LANE_COUNT;
                    break;
                case 0x3:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_4_MAX_DOWN_SPREAD;
                    break;
                case 0x4:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_5_NORP_DPPD_MAIN_LINK_CHANNEL_CODING;
                    break;
                case 0x5:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_6_DOWNSTREAM_PORT_PRESENT;
                    break;
                case 0x6:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_7_DOWNSTREAM_PORT_TYPE;
                    break;
                case 0x7:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_8_MAIN_LINK_CHANNEL_CODING;
                    break;
                case 0x8:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_9_DOWN_STREAM_PORT_CNT;
                    break;
                case 0x9:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_10_RECEIVE_PORT_0_CAP0;
                    break;
                case 0xA:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_11_RECEIVE_PORT_0_CAP1;
                    break;
                case 0xB:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_12_RECEIVE_PORT_1_CAP0;
                    break;
                case 0xC:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_13_RECEIVE_PORT_1_CAP1;
                    break;
                case 0xD:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_14_I2C_SPEED_CONTROL_CAP;
                    break;
                case 0xE:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_15_EDP_CONFIGURATION_CAP;
                    break;
                case 0xF:
                    FieldName = Enums.DPCDFieldName.DPCDCAP_16_TRAINING_AUX_RD_INTERNAL;
                    break;
                // Every address from 0x20 to 0x2F has its own case, so this block never reaches
                // the range stage.
                case 0x20:
                    FieldName = Enums.DPCDFieldName.DPCD_32_MULTSTREAM;
                    break;
                case 0x21:
                    FieldName = Enums.DPCDFieldName.DPCD_33_MULTSTREAM_MST_CAP;
                    break;
                case 0x22:
                    FieldName = Enums.DPCDFieldName.DPCD_34_MULTSTREAM_NO_OF_AUDIO_ENDPOINTS;
                    break;
                case 0x23:
                    FieldName = Enums.DPCDFieldName.DPCD_35_MULTSTREAM_NO_OF_VIDEO_ENDPOINTS;
                    break;
                case 0x24:
                    FieldName = Enums.DPCDFieldName.DPCD_36_MULTSTREAM_DFP_PRESENT;
                    break;
                case 0x25:
                    FieldName = Enums.DPCDFieldName.DPCD_37_MULTSTREAM_PER_DFP_CAPS;
                    break;
                case 0x26:
                    FieldName = Enums.DPCDFieldName.DPCD_38_MULTSTREAM_PER_DFP_CAPS0;
                    break;
                case 0x27:
                    FieldName = Enums.DPCDFieldName.DPCD_39_MULTSTREAM_PER_DFP_CAPS1;
                    break;
                case 0x28:
                    FieldName = Enums.DPCDFieldName.DPCD_40_MULTSTREAM_PER_DFP_CAPS2;
                    break;
                case 0x29:
                    FieldName = Enums.DPCDFieldName.DPCD_41_MULTSTREAM_DOWNFACING_PORT_CAP;
                    break;
                case 0x2A:
                    FieldName = Enums.DPCDFieldName.DPCD_42_MULTSTREAM_RESERVED;
                    break;
                case 0x2B:
                    FieldName = Enums.DPCDFieldName.DPCD_43_MULTSTREAM_RESERVED;
                    break;
                case 0x2C:
                    FieldName = Enums.DPCDFieldName.DPCD_44_MULTSTREAM_RESERVED;
                    break;
                case 0x2D:
                    FieldName = Enums.DPCDFieldName.DPCD_45_MULTSTREAM_RESERVED;
                    break;
                case 0x2E:
                    // 0x2E is the first address whose name depends on a flag: MBDP_FEATURE_1 under
                    // isMBDP, DPCD_RESERVED otherwise.
                    if (isMBDP)
                        FieldName = Enums.DPCDFieldName.MBDP_FEATURE_1;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x2F:
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x54:
                    FieldName = Enums.DPCDFieldName.EDP_80_SINK_CONTROL;
                    break;
                case 0x55:
                    FieldName = Enums.DPCDFieldName.EDP_85_EDP_CONFIGURATION;
                    break;
                case 0x56:
                    FieldName = Enums.DPCDFieldName.EDP_86_BACKLIGHT_BRIGHTNESS_MESSAGE_CAP;
                    break;
                case 0x57:
                    FieldName = Enums.DPCDFieldName.EDP_87_GENERAL_CAPABILITY_1;
                    break;
                case 0x58:
                    FieldName = Enums.DPCDFieldName.EDP_88_TRAINING_AUXRD_INTERVAL;
                    break;
                case 0x59:
                    FieldName = Enums.DPCDFieldName.EDP_89_UNDEFINED;
                    break;
                // Addresses 0x100 to 0x118 and 0x120 to 0x125 are all named here. Only the gaps
                // between them, such as 0x119 to 0x11F, are left to the range stage.
                case 0x100:
                    FieldName = Enums.DPCDFieldName.DPCD_100_LINK_BW;
                    break;
                case 0x101:
                    FieldName = Enums.DPCDFieldName.DPCD_101_LANE_COUNT;
                    break;
                case 0x102:
                    FieldName = Enums.DPCDFieldName.DPCD_102_ENHANCED_FRAMING;
                    break;
                case 0x103:
                    FieldName = Enums.DPCDFieldName.DPCD_103_TRAINING_PAT_SET;
                    break;
                case 0x104:
                    FieldName = Enums.DPCDFieldName.DPCD_104_TRAINING_LANE0_SET;
                    break;
                case 0x105:
                    FieldName = Enums.DPCDFieldName.DPCD_105_TRAINING_LANE1_SET;
                    break;
                case 0x106:
                    FieldName = Enums.DPCDFieldName.DPCD_106_TRAINING_LANE2_SET;
                    break;
                case 0x107:
                    FieldName = Enums.DPCDFieldName.DPCD_107_TRAINING_LANE3_SET;
                    break;
                case 0x108:
                    FieldName = Enums.DPCDFieldName.DPCD_108_DOWN_SPREADING;
                    break;
                case 0x109:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_109;
                    break;
                case 0x10A:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_10A;
                    break;
                case 0x10B:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_10B;
                    break;
                case 0x10C:
                    FieldName = Enums.DPCDFieldName.DPCD_108_10C_POST_CURSOR;
                    break;
                case 0x10D:
                    FieldName = Enums.DPCDFieldName.DPCD_109_10D_BTW_TRAININGAUX_READINTERVAL;
                    break;
                case 0x10E:
                    FieldName = Enums.DPCDFieldName.DPCD_110_10E_BREZ;
                    break;
                case 0x10F:
                    FieldName = Enums.DPCDFieldName.DPCD_111_10F_LANE0_RBR;
                    break;
                case 0x110:
                    FieldName = Enums.DPCDFieldName.DPCD_112_10F_LANE1_RBR;
                    break;
                case 0x111:
                    FieldName = Enums.DPCDFieldName.DPCD_113_10F_LANE2_RBR;
                    break;
                case 0x112:
                    FieldName = Enums.DPCDFieldName.DPCD_114_10F_LANE3_RBR;
                    break;
                case 0x113:
                    FieldName = Enums.DPCDFieldName.DPCD_115_104_TRAINING_LANE0_SET2;
                    break;
                case 0x114:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_114;
                    break;
                case 0x115:
                    if (isMBDP)
                        FieldName = Enums.DPCDFieldName.MBDP_ADDR_115;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x116:
                    if (isMBDP)
                        FieldName = Enums.DPCDFieldName.MBDP_ADDR_116;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x117:
                    if (isMBDP)
                        FieldName = Enums.DPCDFieldName.MBDP_ADDR_117;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x118:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_118;
                    break;
                case 0x120:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_120;
                    break;
                case 0x121:
                    FieldName = Enums.DPCDFieldName.DPCD_121_105_TRAINING_LANE1_SET2;
                    break;
                case 0x122:
                    FieldName = Enums.DPCDFieldName.DPCD_122_106_TRAINING_LANE2_SET2;
                    break;
                case 0x123:
                    FieldName = Enums.DPCDFieldName.DPCD_123_107_TRAINING_LANE3_SET2;
                    break;
                case 0x124:
                    FieldName = Enums.DPCDFieldName.DPCD_123_107_TRAINING_LANE3_SET2;
                    break;
                case 0x125:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_125;
                    break;
                case 0x154:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_154;
                    break;
                case 0x155:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_155;
                    break;
                case 0x156:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_156;
                    break;
                case 0x157:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_157;
                    break;
                case 0x158:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_158;
                    break;
                case 0x159:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_159;
                    break;
                case 0x1A0:
                    FieldName = Enums.DPCDFieldName.MSTM_CTRL;
                    break;
                case 0x1A1:
                    FieldName = Enums.DPCDFieldName.AUDIO_DELAY_STREAM_0;
                    break;
                case 0x1C0:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_1C0;
                    break;
                case 0x1C1:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_1C1;
                    break;
                case 0x1C2:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_1C2;
                    break;
                case 0x200:
                    FieldName = Enums.DPCDFieldName.DPCD_512_SINK_COUNT;
                    break;
                case 0x201:
                    FieldName = Enums.DPCDFieldName.UPSTREAM_DOWN_REQ_STATUS;
                    break;
                case 0x202:
                    FieldName = Enums.DPCDFieldName.LANE0_1_STATUS;
                    break;
                case 0x203:
                    FieldName = Enums.DPCDFieldName.LANE2_3_STATUS;
                    break;
                case 0x204:
                    FieldName = Enums.DPCDFieldName.LANE_ALIGN_STATUS_UP;
                    break;
                case 0x205:
                    FieldName = Enums.DPCDFieldName.SINK_STATUS;
                    break;
                case 0x206:
                    FieldName = Enums.DPCDFieldName.ADJUST_REQ_LANE0_1;
                    break;
                case 0x207:
                    FieldName = Enums.DPCDFieldName.ADJUST_REQ_LANE2_3;
                    break;
                case 0x208:
                    FieldName = Enums.DPCDFieldName.TRAINING_SCORE_LANE0;
                    break;
                case 0x209:
                    FieldName = Enums.DPCDFieldName.TRAINING_SCORE_LANE1;
                    break;
                case 0x20A:
                    FieldName = Enums.DPCDFieldName.TRAINING_SCORE_LANE2;
                    break;
                case 0x20B:
                    FieldName = Enums.DPCDFieldName.TRAINING_SCORE_LANE3;
                    break;
                case 0x20C:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_20C;
                    break;
                case 0x20D:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_20D;
                    break;
                case 0x20E:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_20D;
                    break;
                case 0x20F:
                    if (isMBDP)
                        FieldName = Enums.DPCDFieldName.DPCD_VENDOR_STATUS;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x210:
                    FieldName = Enums.DPCDFieldName.READ_COMPRESSED_DATA;
                    break;
                case 0x211:
                    FieldName = Enums.DPCDFieldName.MBDP_BASE_ADDRESS_MBDP_REGISTERS;
                    break;
                case 0x212:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_212;
                    break;
                case 0x213:
                    FieldName = Enums.DPCDFieldName.MBDP_FEATURE_1;
                    break;
                case 0x214:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_214;
                    break;
                case 0x215:
                    FieldName = Enums.DPCDFieldName.MBDP_FEATURE_2;
                    break;
                case 0x216:
                    FieldName = Enums.DPCDFieldName.VSC_BANK_UPDATE;
                    break;
                case 0x217:
                    FieldName = Enums.DPCDFieldName.MBDP_ADDR_60;
                    break;
                case 0x218:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_218;
                    break;
                case 0x219:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_219;
                    break;
                case 0x220:
                    FieldName = Enums.DPCDFieldName.DPCD_544_SET_POWER_STATE;
                    break;
                case 0x221:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_221;
                    break;
                // From here, several adjacent pairs share one name. For example, 0x224 and 0x225
                // both give DPCD_ADDR_224, so both bytes of such a pair are labelled alike in the
                // decoded output.
                case 0x222:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_222;
                    break;
                case 0x223:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_222;
                    break;
                case 0x224:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_224;
                    break;
                case 0x225:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_224;
                    break;
                case 0x226:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_226;
                    break;
                case 0x227:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_226;
                    break;
                case 0x228:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_228;
                    break;
                case 0x229:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_228;
                    break;
                case 0x22A:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_22A;
                    break;
                case 0x22B:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_22A;
                    break;
                case 0x22C:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_22C;
                    break;
                case 0x22D:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_22C;
                    break;
                case 0x22E:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_22E;
                    break;
                case 0x22F:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_22E;
                    break;
                case 0x230:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_230;
                    break;
                case 0x231:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_230;
                    break;
                case 0x232:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_232;
                    break;
                case 0x233:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_232;
                    break;
                case 0x234:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_234;
                    break;
                case 0x240:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_240;
                    break;
                case 0x241:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_240;
                    break;
                case 0x242:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_242;
                    break;
                case 0x243:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_242;
                    break;
                case 0x244:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_244;
                    break;
                case 0x245:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_244;
                    break;
                case 0x246:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_246;
                    break;
                case 0x247:
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x248:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_248;
                    break;
                case 0x249:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_249;
                    break;
                case 0x24A:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_24A;
                    break;
                case 0x24B:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_24A;
                    break;
                case 0x24C:
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x24D:
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x24E:
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x24F:
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x260:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_260;
                    break;
                case 0x261:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_261;
                    break;
                case 0x262:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_262;
                    break;
                case 0x270:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_270;
                    break;
                case 0x271:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_271;
                    break;
                case 0x272:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_272;
                    break;
                case 0x273:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_273;
                    break;
                case 0x274:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_274;
                    break;
                case 0x275:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_275;
                    break;
                case 0x276:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_276;
                    break;
                case 0x277:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_277;
                    break;
                case 0x278:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_278;
                    break;
                case 0x279:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_279;
                    break;
                case 0x27A:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_27A;
                    break;
                case 0x280:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_280;
                    break;
                case 0x281:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_281;
                    break;
                case 0x282:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_282;
                    break;
                case 0x2C0:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_2C0;
                    break;
                case 0x300:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_300;
                    break;
                case 0x301:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_301;
                    break;
                case 0x302:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_302;
                    break;
                case 0x309:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_309;
                    break;
                case 0x30A:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_30A;
                    break;
                case 0x30B:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_30B;
                    break;
                case 0x400:
                    FieldName = Enums.DPCDFieldName.PSR_VERSION;
                    break;
                case 0x401:
                    FieldName = Enums.DPCDFieldName.PSRAND_EDP_CAPS;
                    break;
                case 0x402:
                    FieldName = Enums.DPCDFieldName.PSR_SU_CAPS;
                    break;
                case 0x409:
                    FieldName = Enums.DPCDFieldName.PSR_SU_X_GRANULARITY_MSB;
                    break;
                case 0x40A:
                    FieldName = Enums.DPCDFieldName.PSR_SU_Y_GRANULARITY;
                    break;
                case 0x40B:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_40B;
                    break;
                case 0x500:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_500;
                    break;
                case 0x501:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_501;
                    break;
                case 0x502:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_502;
                    break;
                case 0x509:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_509;
                    break;
                case 0x50A:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_50A;
                    break;
                case 0x50B:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_50B;
                    break;
                case 0x600:
                    FieldName = Enums.DPCDFieldName.SINK_POWER_STATE;
                    break;
                // 0x2000 and 0x2001 share one name, in the same way as the paired addresses above.
                case 0x2000:
                    FieldName = Enums.DPCDFieldName.DPCD_8193_DPCD_8193;
                    break;
                case 0x2001:
                    FieldName = Enums.DPCDFieldName.DPCD_8193_DPCD_8193;
                    break;
                case 0x2002:
                    FieldName = Enums.DPCDFieldName.LINK_CONFIGURATION;
                    break;
                case 0x2003:
                    FieldName = Enums.DPCDFieldName.DOWNSPREAD_CTRL;
                    break;
                case 0x2004:
                    FieldName = Enums.DPCDFieldName.MAIN_LINK_CHANNEL_CODING_SET;
                    break;
                case 0x2005:
                    FieldName = Enums.DPCDFieldName.I2COVERAUX;
                    break;
                // 0x200B to 0x200D take BE6X or vendor names only under isbe6xTx, and each has its
                // own fallback name when the flag is false.
                case 0x200B:
                    if (isbe6xTx)
                        FieldName = Enums.DPCDFieldName.BE6X_ADDR_200B;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x200C:
                    if (isbe6xTx)
                        FieldName = Enums.DPCDFieldName.BE6X_ADDR_200C;
                    else
                        FieldName = Enums.DPCDFieldName.LANE0_1_STATUS;
                    break;
                case 0x200D:
                    if (isbe6xTx)
                        FieldName = Enums.DPCDFieldName.DPCD_VENDOR_STATUS;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    break;
                case 0x200E:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_200E;
                    break;
                case 0x200F:
                    FieldName = Enums.DPCDFieldName.DPCD_ADDR_200F;
                    break;
            }

            // The range stage covers 0x10 to 0x19F, 0x1A2 to 0x2FF, 0x303 to 0x17FF, 0x2006 to
            // 0x200A, 0x2010 to 0x7FFFF and 0xF0000 to 0xFFFFF. Addresses that fall in none of
            // these, such as 0x1800 to 0x1FFF, 0x80000 to 0xEFFFF, anything above 0xFFFFF, or a
            // negative value, end as DPCD_INVALID.
            if (FieldName == Enums.DPCDFieldName.INVALID)
            {
                //Address Range check
                if ((address >= 0x10) && (address <= 0x19F))
                {
                    // Within this range, the exact switch already named 0x20 to 0x2F, 0x54 to
                    // 0x59, 0x100 to 0x118, 0x120 to 0x125 and 0x154 to 0x159; the tests below
                    // fill every remaining gap.
                    if ((address >= 0x10) && (address <= 0x1F))
                        FieldName = isMBDP ? Enums.DPCDFieldName.MBDP_BASE_ADDRESS_MBDP_REGISTERS : Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x30) && (address <= 0x3F))
                        FieldName = Enums.DPCDFieldName.DPCD_31_GUID;
                    else if ((address >= 0x40) && (address <= 0x53))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x5A) && (address <= 0x6F))
                    {
                        if (isMBDP)
                        {
                            // Only 0x60, 0x61 and 0x62 get MBDP names; the rest of 0x5A to 0x6F
                            // stays reserved even under isMBDP.
                            if (address == 0x60)
                                FieldName = Enums.DPCDFieldName.MBDP_ADDR_60;
                            else if (address == 0x61)
                                FieldName = Enums.DPCDFieldName.MBDP_ADDR_61;
                            else if (address == 0x62)
                                FieldName = Enums.DPCDFieldName.MBDP_ADDR_62;
                            else
                                FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                        }
                        else
                            FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    }
                    else if ((address >= 0x70) && (address <= 0x7F))
                    {
                        if (isMBDP)
                        {
                            if (address == 0x70)
                                FieldName = Enums.DPCDFieldName.MBDP_ADDR_70;
                            else if (address == 0x71)
                                FieldName = Enums.DPCDFieldName.MBDP_ADDR_71;
                            else
                                FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                        }
                        else
                            FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    }
                    else if ((address >= 0x80) && (address <= 0x8F))
                        FieldName = Enums.DPCDFieldName.DPCD_128_RESERVED;
                    else if ((address >= 0x90) && (address <= 0xFF))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x119) && (address <= 0x11F))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x126) && (address <= 0x153))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x15A) && (address <= 0x19F))
                        FieldName = (isbe6xTx && (address == 0x15C)) ? Enums.DPCDFieldName.BE6X_ADDR_15C : Enums.DPCDFieldName.DPCD_RESERVED;
                }
                else if ((address >= 0x1A2) && (address <= 0x2FF))
                {
                    // The exact switch already named 0x1C0 to 0x1C2, 0x200 to 0x234, 0x240 to
                    // 0x24F, 0x260 to 0x262, 0x270 to 0x27A, 0x280 to 0x282 and 0x2C0. These tests
                    // cover the rest up to 0x2FF.
                    if ((address >= 0x1A2) && (address <= 0x1BF))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x1C3) && (address <= 0x1FF))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x21A) && (address <= 0x21F))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x235) && (address <= 0x24F))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x250) && (address <= 0x259))
                        FieldName = Enums.DPCDFieldName.DPCD_ADDR_250_259;
                    else if ((address >= 0x25A) && (address <= 0x25F))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x263) && (address <= 0x26F))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x27B) && (address <= 0x27F))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x283) && (address <= 0x2BF))
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    else if ((address >= 0x2C1) && (address <= 0x2FF))
                    {
                        // Each address above 0x2C0 maps to an enum value counted from 134. For
                        // example, 0x2C5 gives 134 + 5 = 139, which is cast directly to the enum.
                        int fieldIndex = 134 + (address - 0x2C0);
                        FieldName = (Enums.DPCDFieldName)fieldIndex;
                    }
                }
                else if ((address >= 0x303) && (address <= 0x17FF))
                {
                    // Single reads inside 0x303 to 0x308, 0x403 to 0x408 and 0x503 to 0x508 share
                    // one group name per block. The named addresses between those blocks were
                    // handled by the exact switch.
                    if ((address >= 0x303) && (address <= 0x308))
                    {
                        FieldName = Enums.DPCDFieldName.DPCD_303_304_305_306_WRITE_MAIN;
                    }
                    else if ((address >= 0x30C) && (address <= 0x3FF))
                    {
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    }
                    else if ((address >= 0x403) && (address <= 0x408))
                    {
                        FieldName = Enums.DPCDFieldName.DPCD_ADDR_403_408;
                    }
                    else if ((address >= 0x40C) && (address <= 0x4FF))
                    {
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    }
                    else if ((address >= 0x503) && (address <= 0x508))
                    {
                        FieldName = Enums.DPCDFieldName.DPCD_ADDR_503_508;
                    }
                    else if ((address >= 0x50C) && (address <= 0xFFF))
                    {
                        // BE6X names for 0x700 to 0x74F apply only under isbe6xTx; any other
                        // address in 0x50C to 0xFFF becomes reserved. Addresses with exact cases,
                        // such as 0x600, never reach here.
                        if (isbe6xTx)
                        {
                            switch (address)
                            {
                                case 0x700:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_700;
                                    break;
                                case 0x701:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_701;
                                    break;
                                case 0x702:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_702;
                                    break;
                                case 0x703:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_703;
                                    break;
                                case 0x704:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_704;
                                    break;
                                case 0x720:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_720;
                                    break;
                                case 0x721:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_721;
                                    break;
                                case 0x722:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_722;
                                    break;
                                case 0x723:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_723;
                                    break;
                                case 0x724:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_724;
                                    break;
                                case 0x725:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_725;
                                    break;
                                case 0x726:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_726;
                                    break;
                                case 0x727:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_727;
                                    break;
                                case 0x728:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_728;
                                    break;
                                case 0x72A:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_72A;
                                    break;
                                case 0x72B:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_72B;
                                    break;
                                case 0x72C:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_72C;
                                    break;
                                case 0x72D:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_72D;
                                    break;
                                case 0x72E:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_72E;
                                    break;
                                case 0x72F:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_72F;
                                    break;
                                case 0x732:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_732;
                                    break;
                                case 0x733:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_733;
                                    break;
                                case 0x740:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_740;
                                    break;
                                case 0x741:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_741;
                                    break;
                                case 0x742:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_742;
                                    break;
                                case 0x743:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_743;
                                    break;
                                case 0x744:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_744;
                                    break;
                                case 0x745:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_745;
                                    break;
                                case 0x746:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_746;
                                    break;
                                case 0x747:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_747;
                                    break;
                                case 0x748:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_748;
                                    break;
                                case 0x749:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_749;
                                    break;
                                case 0x74A:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_74A;
                                    break;
                                case 0x74B:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_74B;
                                    break;
                                case 0x74C:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_74C;
                                    break;
                                case 0x74D:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_74D;
                                    break;
                                case 0x74E:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_74E;
                                    break;
                                case 0x74F:
                                    FieldName = Enums.DPCDFieldName.BE6X_ADDR_74F;
                                    break;
                                default:
                                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                                    break;
                            }
                        }
                        else
                            FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                    }
                    else if ((address >= 0x1000) && (address <= 0x11FF))
                    {
                        // The four sideband blocks are each 0x200 bytes wide, so any address
                        // inside a block, such as 0x1005, gets that block's single name.
                        FieldName = Enums.DPCDFieldName.SIDEBAND_DOWN_REQ;
                    }
                    else if ((address >= 0x1200) && (address <= 0x13FF))
                    {
                        FieldName = Enums.DPCDFieldName.SIDEBAND_UP_REP;
                    }
                    else if ((address >= 0x1400) && (address <= 0x15FF))
                    {
                        FieldName = Enums.DPCDFieldName.SIDEBAND_DOWN_REP;
                    }
                    else if ((address >= 0x1600) && (address <= 0x17FF))
                    {
                        FieldName = Enums.DPCDFieldName.SIDEBAND_UP_REQ;
                    }
                }
                else if ((address >= 0x2006) && (address <= 0x200A))
                {
                    // Without isbe6xTx, all five addresses from 0x2006 to 0x200A share
                    // DPCD_ADDR_2006_200A.
                    if (isbe6xTx)
                    {
                        switch (address)
                        {
                            case 0x2006:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_2006;
                                break;
                            case 0x2007:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_2007;
                                break;
                            case 0x2008:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_2008;
                                break;
                            case 0x2009:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_2009;
                                break;
                            case 0x200A:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_200A;
                                break;
                            default:
                                FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                                break;
                        }
                    }
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_ADDR_2006_200A;
                }
                else if ((address >= 0x2010) && (address <= 0x7FFFF))
                {
                    // Only the listed 0x6xxxx addresses get BE6X names, and only under isbe6xTx;
                    // the rest of 0x2010 to 0x7FFFF is reserved.
                    if (isbe6xTx)
                    {
                        switch (address)
                        {
                            case 0x60000:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60000;
                                break;
                            case 0x60002:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60002;
                                break;
                            case 0x60004:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60004;
                                break;
                            case 0x60006:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60006;
                                break;
                            case 0x60007:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60007;
                                break;
                            case 0x60008:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60008;
                                break;
                            case 0x6000C:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_6000C;
                                break;
                            case 0x6000D:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_6000D;
                                break;
                            case 0x6000E:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_6000E;
                                break;
                            case 0x6001D:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_6001D;
                                break;
                            case 0x60040:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_60040;
                                break;
                            case 0x61040:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_61040;
                                break;
                            case 0x61440:
                                FieldName = Enums.DPCDFieldName.BE6X_ADDR_61440;
                                break;
                            default:
                                FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                                break;
                        }
                    }
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                }
                else if ((address >= 0xF0000) && (address <= 0xF02FF))
                {
                    // The LTTPR reserved sub-ranges are computed first because the broad range
                    // 0xF0010 to 0xF014F below overlaps them.
                    bool isLttprReserved = ((address >= 0xF02D0) && (address <= 0xF02FF))
                        || ((address >= 0xF0293) && (address <= 0xF0297))
                        || ((address >= 0xF0005) && (address <= 0xF000F))
                        || ((address >= 0xF0019) && (address <= 0xF002F));

                    // Order decides the result. For example, 0xF001A is LTTPR_RESERVED even though
                    // it lies inside 0xF0010 to 0xF014F. Addresses that no test claims, such as
                    // 0xF0000 to 0xF0004 and 0xF0290, are cast straight from the address number to
                    // the enum.
                    if (isLttprReserved)
                        FieldName = Enums.DPCDFieldName.LTTPR_RESERVED;
                    else if ((address >= 0xF0049) && (address <= 0xF005F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0049;
                    else if ((address >= 0xF0060) && (address <= 0xF00AF))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0060;
                    else if ((address >= 0xF00B0) && (address <= 0xF00FF))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F00B0;
                    else if ((address >= 0xF0010) && (address <= 0xF014F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0010;
                    else if ((address >= 0xF0150) && (address <= 0xF019F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0150;
                    else if ((address >= 0xF01A0) && (address <= 0xF01EF))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F01A0;
                    else if ((address >= 0xF01F0) && (address <= 0xF023F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F01F0;
                    else if ((address >= 0xF0240) && (address <= 0xF028F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0240;
                    else if ((address >= 0xF0298) && (address <= 0xF029F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0298;
                    else if ((address >= 0xF02A0) && (address <= 0xF02A7))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F02A0;
                    else if ((address >= 0xF02A8) && (address <= 0xF02AF))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F02A8;
                    else if ((address >= 0xF02B0) && (address <= 0xF02B7))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F02B0;
                    else if ((address >= 0xF02B8) && (address <= 0xF02BF))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F02B8;
                    else if ((address >= 0xF02C0) && (address <= 0xF02C7))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F02C0;
                    else if ((address >= 0xF02C8) && (address <= 0xF02CF))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F02C8;
                    else if ((address == 0xF0291) || (address == 0xF0292))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0291;
                    else if ((address == 0xF0035) || (address == 0xF0036))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0035;
                    else if ((address == 0xF0037) || (address == 0xF0038))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0037;
                    else if ((address == 0xF0039) || (address == 0xF003A))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0039;
                    else if ((address == 0xF003B) || (address == 0xF003C))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F003B;
                    else if ((address >= 0xF003D) && (address <= 0xF003F))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F003D;
                    else if ((address >= 0xF0040) && (address <= 0xF0045))
                        FieldName = Enums.DPCDFieldName.LTTPR_ADDR_F0040;
                    else
                        FieldName = (Enums.DPCDFieldName)address;
                }
                else if ((address >= 0xF0300) && (address <= 0xFFEFF))
                    FieldName = Enums.DPCDFieldName.DPCD_RESERVED;
                else if ((address >= 0xFFF00) && (address <= 0xFFFFF))
                {
                    // In the top block, 0xFFF01 has its own name and every other address from
                    // 0xFFF00 to 0xFFFFF shares DPCD_ADDR_FFFF0.
                    if (address == 0xFFF01)
                        FieldName = Enums.DPCDFieldName.DPCD_ADDR_FFF01;
                    else
                        FieldName = Enums.DPCDFieldName.DPCD_ADDR_FFFF0;
                }
                else
                    FieldName = Enums.DPCDFieldName.DPCD_INVALID;
            }

            // Exactly one name is returned for every int input; the method never throws.
            return FieldName;
        }

        /// <summary>
        /// Decodes EDID bytes read over I2C. It reports the byte count to the transaction, finds
        /// the EDID metadata row covering the packet's address, and cuts the bytes into subfields
        /// by their byte lengths. Each subfield becomes an EDIDPayload handed to
        /// FieldInfo.UpdateSubFld. Subfields before the packet's address are skipped by offset
        /// arithmetic rather than consuming payload bytes.
        /// </summary>
        private void DecodeI2CAuxPayload(DPAuxPacket auxPacket)
        {
            try
            {
                int AuxAddress = auxPacket.Address;
                // GetPayloadByteList always returns a list, empty after a failure, so Count below
                // cannot hit null.
                List<byte> dataByteList = GetPayloadByteList(auxPacket);

                // The transaction is told how many bytes this reply carried before any subfield
                // decoding is attempted.
                HelperObj.TransactRef.UpdateI2CReadCount(dataByteList.Count);

                RegisterMetaData selectedRow = null;
                // The lookup fills CurOffset, the offset of the row's first subfield, and
                // BaseOffset. A null result is replaced by a fresh RegisterMetaData so the loop
                // below has an object to read.
                selectedRow = HelperObj.GetMatchingEDIDFromMetaData(AuxAddress, selectedRow, out int CurOffset, out int BaseOffset) ?? new RegisterMetaData();

                //To update subfields
                int runningCount = 0;
                // CurOffset advances by each skipped subfield's length until it equals the packet
                // address; from then on, every subfield consumes payload bytes. For example, with
                // CurOffset 0x08, two subfields of 2 bytes each and address 0x0A, the first is
                // skipped (CurOffset becomes 0x0A) and the second is built from bytes 0 and 1. If
                // CurOffset steps past the address without equalling it, nothing is decoded.
                for (int iter = 0; iter < selectedRow.SubFields.Count; iter++)
                {
                    // ByteDescription with 'B' trimmed gives the subfield length in bytes. A
                    // failed parse gives 0, so a skipped subfield does not move CurOffset and a
                    // decoded one takes no bytes.
                    int.TryParse(selectedRow.SubFields[iter].ByteDescription.Trim('B'), out int FieldLength);

                    if (CurOffset != AuxAddress)
                    {
                        CurOffset += FieldLength;
                        continue;
                    }

                    List<byte> subFldByte = new List<byte>();
                    // runningCount equal to Count still passes this check, and GetRange(Count, 0)
                    // then yields an empty subfield.
                    if (runningCount > dataByteList.Count)
                        break;
                    // A field that would reach or pass the end of the data is cut to the bytes
                    // left. With 5 bytes, runningCount 3 and length 4, the else branch takes 5 - 3
                    // = 2 bytes. When runningCount + length equals Count exactly, both branches
                    // take the same bytes.
                    if ((runningCount < dataByteList.Count) && ((runningCount + FieldLength) < dataByteList.Count))
                        subFldByte.AddRange(dataByteList.GetRange(runningCount, FieldLength));
                    else
                        subFldByte.AddRange(dataByteList.GetRange(runningCount, dataByteList.Count - runningCount));

                    int subfieldValue = 0;

                    string subFldManipVal = "";
                    for (int iterr = 0; iterr < subFldByte.Count; iterr++)
                    {
                        // Builds readable hex text with no padding and a trailing space: bytes
                        // 0x00 and 0xFF become "0x0 0xFF ".
                        subFldManipVal += "0x" + subFldByte[iterr].ToString("X") + " ";
                    }

                    Enums.I2CFieldId subFldName;
                    if (!Enum.TryParse(selectedRow.SubFields[iter].SubFldNameManip, out subFldName))
                    {
                        // Names missing from I2CFieldId fall back to EDID_88_INVALID so the
                        // subfield is still reported.
                        subFldName = Enums.I2CFieldId.EDID_88_INVALID;
                    }

                    // The payload entry carries the running offset, the row's base offset, the
                    // display name and the hex text of its bytes.
                    EDIDPayload subEDIDPld = new EDIDPayload(subFldName, 
                        subfieldValue, "", 0, CurOffset, BaseOffset, selectedRow.SubFields[iter].SubFieldName, subFldManipVal, -1);

                    dynamic auxFnInfo = auxPacket.FieldInfo;
                    auxFnInfo.UpdateSubFld(subEDIDPld);

                    // Moves the read position past this subfield's bytes; the check above stops
                    // the loop once it runs past the data.
                    runningCount += FieldLength;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Unpacks the packet's 32-bit data words into bytes, high byte first, stopping once enough
        /// bytes cover the payload bits after DataBitIndex. On an exception, it returns whatever
        /// bytes were collected so far.
        /// </summary>
        private List<byte> GetPayloadByteList(DPAuxPacket packet)
        {
            List<byte> bytes = new List<byte>();
            try
            {
                // A native reply to a DPCD write carries no data, so it yields an empty list.
                if ((packet.MsgType == Enums.AUXMessageType.AUX_NATIVE_REPLY) && (packet.CmdType == Enums.AuxCommandType.DPCD_WRITE))
                {
                    //No data bytes
                }
                else
                {
                    /*Deliberately started from iterative variable at 1. First variable is normally an alignment value*/
                    int loopStart = 1;
                    // Counts payload bits already turned into bytes, 8 per byte, and is checked
                    // against payloadLength after each byte.
                    int decodeCount = 0;

                    // The number of bits after the header, taken from the index that
                    // DecodeAuxPayloadFields stored.
                    int payloadLength = packet.TotalBitCount - packet.DataBitIndex;

                    /*Payload is 24 bits. Check Native Length*/
                    int shiftRound = 24;
                    // An I2C reply starts at word 0 with shift 16, so its first word yields three
                    // bytes and skips its top byte. A native reply starts at word 1 with shift 24
                    // and takes four bytes from every word.
                    if (packet.MsgType == Enums.AUXMessageType.AUX_I2C_REPLY)
                    {
                        /*I2C Reply looks pretty tight. "Cleaned up" the loop a bit. Reducing confusion*/
                        loopStart = 0;
                        shiftRound = 16;
                    }
                    /*Depdending upon decode step. For I2C 16 bits are valid. For Native 24 bits. Watch out for off by 1 error*/
                    for (int iterr1 = loopStart; iterr1 < packet.DataChunk32b.Count; iterr1++) 
                    {
                        /*24 bit aligned payload. Decrement by 8 to get valid bytes*/
                        while (shiftRound > -8)
                        {
                            // Within one word, shifts of 24, 16, 8 and 0 give its four bytes from
                            // high to low; the loop ends when shiftRound reaches -8.
                            byte Temp = (byte)((packet.DataChunk32b[iterr1] >> shiftRound) & 0xFF);
                            bytes.Add(Temp);
                            shiftRound -= 8;
                            decodeCount += 8;
                            // The loop stops after ceil(payloadLength / 8) bytes. For a 20-bit
                            // payload, decodeCount reaches 8, 16 and then 24, so three bytes are
                            // taken and the last one includes bits past the payload. If the words
                            // run out first, fewer bytes are returned.
                            if (decodeCount >= payloadLength) {
                                // Pushing the index past Count and breaking the inner loop makes
                                // the outer loop's condition fail on its next check, so no further
                                // words are read.
                                iterr1 = packet.DataChunk32b.Count + 1; //Terminate loop
                                break;
                            }
                        }
                        // Reset so every later word, including the second word of an I2C reply,
                        // starts again at its top byte.
                        shiftRound = 24;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            // The list may be empty, but it is never null.
            return bytes;
        }
    }
}
