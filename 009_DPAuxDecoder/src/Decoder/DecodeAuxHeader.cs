/*
 * Decodes the header of an AUX packet from its first 32-bit data chunk and records the results on
 * the packet. DecodeHeaderFields first checks the bit count, then calls DecodeCOMMFields to set
 * the transaction and command type from the top nibble. For requests it also extracts a 20-bit
 * address and an 8-bit length; replies carry neither and borrow the address from the last request.
 * The shared TransactionReference on the Helper object is the state linking a reply to the request
 * before it, so packets must be decoded in capture order. Finally, a DPCD region or EDID field
 * descriptor is attached according to the transaction type.
 */
using DPAuxDecoder.Models;
using System;
using System.Text;
using SelvaDex.DPEnum;
using System.Reflection;
using DPAuxDecoder.Decoder;
using DPAuxDecoder;
using AppFrameWork;

namespace DPAuxDecoder.Decoder
{
    /// <summary>
    /// Holds no packet state of its own; everything that persists between packets lives on
    /// HelperObj.TransactRef.
    /// </summary>
    public class DecodeAuxHeader
    {
        /// <summary>
        /// Obtained from Helper.GetHelperObj in the constructor; its TransactRef is read when
        /// decoding replies and replaced after every request.
        /// </summary>
        private Helper HelperObj = null;
        public DecodeAuxHeader()
        {
            HelperObj = Helper.GetHelperObj;
        }

        /// <summary>
        /// Runs the whole header decode for one packet; an empty DataChunk32b skips decoding, but
        /// the finally block still runs for it.
        /// </summary>
        public void DecodeHeaderFields(DPAuxPacket auxPacket)
        {
            int? newAddress = null;
            try
            {
                if (auxPacket.DataChunk32b.Count > 0)
                {
                    // The minimum length is the command field plus, for requests, the address and
                    // length fields; a reply only needs 4 more bits.
                    int requireBitCount = Constants.COMMBITCOUNT;

                    if (auxPacket.MsgType == Enums.AUXMessageType.Request)
                    {
                        requireBitCount += Constants.ADDRESSBITCOUNT + Constants.LENGTHBITCOUNT;
                    }
                    else
                    {
                        requireBitCount += 4;
                    }
                    // A short packet gets an INSUFFICIENT_BITS_TO_DECODE error, but decoding still
                    // continues on whatever bits chunk 0 holds.
                    if (auxPacket.TotalBitCount < requireBitCount)
                    {
                        Error errorObj = new Error(Enums.ErrorType.INSUFFICIENT_BITS_TO_DECODE);
                        errorObj.UdpateErrorDesc(string.Format("Total bit count : {0}", auxPacket.TotalBitCount));
                        auxPacket.AddError(errorObj);
                    }

                    // Must run before the address step because it sets MsgType-dependent
                    // TransactType, and the NATIVE check below reads that value.
                    DecodeCOMMFields(auxPacket);

                    if (auxPacket.MsgType == Enums.AUXMessageType.Request)
                    {
                        int AddrSBit = 8;
                        // Bits 27..8 of chunk 0 form the address; for example, chunk 0x90020210
                        // shifts to 0x900202 and masks to 0x00202 (514).
                        newAddress = ((int)auxPacket.DataChunk32b[0] >> AddrSBit) & 0xFFFFF;
                        auxPacket.UpdateAddress((int)newAddress);
                        // The low byte is the length field; in the 0x90020210 example it is 0x10
                        // (16).
                        int lenBitMask = (int)auxPacket.DataChunk32b[0] & 0xFF;
                        auxPacket.UpdateDataLength(lenBitMask);
                    }
                    else
                    {
                        // With no earlier request seen, a reply keeps whatever address it already
                        // had.
                        if (HelperObj.TransactRef != null)
                            auxPacket.UpdateAddress(HelperObj.TransactRef.CurrentAddress);
                    }
                    dynamic addressMappingObject = null;
                    // NATIVE packets get a DPCD payload named by address range; any other
                    // transaction type is looked up as an EDID register.
                    if (auxPacket.TransactType == Enums.TransactionType.NATIVE)
                    {
                        addressMappingObject = new DPCDPayload();
                        Enums.DPCDAddressMapping dPCDAddressMapping = FindAddressLocationDPCD(auxPacket.Address);
                        addressMappingObject.UpdateFieldName(dPCDAddressMapping);
                    }
                    else
                    {
                        //Gather DisplayId and EDID matched info
                        RegisterMetaData metaDataObject = null;
                        int dispId = 0;
                        int edidId = 0;
                        // Returns null when no metadata matches the address, and in that case
                        // addressMappingObject stays null when it is handed to UpdateFieldInfo.
                        metaDataObject = HelperObj.GetMatchingEDIDFromMetaData(auxPacket.Address, metaDataObject, out dispId, out edidId);

                        if (metaDataObject != null)
                        {
                            Enums.I2CFieldId i2cFieldId = Enums.I2CFieldId.CHECKSUM;
                            // If the field name does not parse as an I2CFieldId, CHECKSUM is used.
                            if (!Enum.TryParse<Enums.I2CFieldId>(metaDataObject.MainFldNameManip, out i2cFieldId))
                            {
                                i2cFieldId = Enums.I2CFieldId.CHECKSUM;
                            }
                            addressMappingObject = new EDIDPayload(i2cFieldId, 0, "", auxPacket.Address, dispId, edidId, metaDataObject.MainFldNameManip, "", -1);
                        }
                    }

                    auxPacket.UpdateFieldInfo(addressMappingObject);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the packet keeps whatever fields were
                // updated before the failure, and the finally block still runs.
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {ex}");
            }
            finally
            {
                if (auxPacket.MsgType == Enums.AUXMessageType.Request)
                {
                    if (HelperObj.TransactRef != null)
                    {
                        // The reference tested here belongs to the previous request. An I2C
                        // request repeating that request's address and type advances the stored
                        // address by the previous read count, as long as the stored MOT is not 2.
                        if (auxPacket.TransactType == Enums.TransactionType.I2CoverAUX
                            && HelperObj.TransactRef.MOT != 2)
                        {
                            // Example: a previous I2C request at 80 with I2CReadCount 16, followed
                            // by another at 80, stores 96 in the new reference. The packet itself
                            // keeps 80, and a following reply receives 96. If newAddress is still
                            // null, the sum stays null.
                            if (HelperObj.TransactRef.CurrentAddress == auxPacket.Address
                            && HelperObj.TransactRef.TransactType == auxPacket.TransactType)
                            {
                                //Add
                                newAddress = newAddress + HelperObj.TransactRef.I2CReadCount;
                            }
                        }
                    }
                    // Only requests replace the transaction reference, so a later reply reads its
                    // address and transfer kind from the request before it. If the address was
                    // never extracted, the packet's own address is kept.
                    HelperObj.TransactRef = new TransactionReference(newAddress ?? auxPacket.Address, auxPacket.MsgType, auxPacket.TransactType, auxPacket.CmdType, auxPacket.MOT);

                }
                // Logged for every packet, request or reply, including ones that failed to decode.
                string debugStr = $"{auxPacket.MsgType.DeclaredName()},{auxPacket.TransactType.DeclaredName()},{auxPacket.CmdType.DeclaredName()}";
                Helper.WriteToLogger(debugStr);

            }
        }

        /// <summary>
        /// Splits the top nibble of chunk 0 differently for requests and replies; any exception,
        /// such as an empty chunk list, is only logged.
        /// </summary>
        private void DecodeCOMMFields(DPAuxPacket auxPacket)
        {
            try
            {
                uint dataChunk0 = auxPacket.DataChunk32b[0];

                if (auxPacket.MsgType == Enums.AUXMessageType.Request)
                {
                    // Bit 31 of a request is 1 for native transactions and 0 for I2C.
                    byte AUX_Bit_3 = (byte)((dataChunk0 >> 31) & 1u);
                    byte CMD_TypeBitRange = 7;

                    //FEB Modification
                    byte MOTBit = (byte)((dataChunk0 >> 30) & 1u);

                    //FEB Change 
                    CMD_TypeBitRange = UpdateTransactionType(auxPacket, AUX_Bit_3, CMD_TypeBitRange, MOTBit);

                    // Native requests keep bits 30..28 as the command (mask 7). I2C requests use
                    // bits 29..28 (mask 3) because bit 30 is MOT. For example, a top nibble of 0x9
                    // gives native READ, and 0x5 gives I2C READ with MOT 1.
                    byte AUX_BitRange_3_to_0 = (byte)((dataChunk0 >> 28) & CMD_TypeBitRange);

                    //Since the AUX_Bits_3 are used for DPCD and I2C decision and it is a 4bit mask
                    UpdateCommandTypeRequest(auxPacket, AUX_BitRange_3_to_0);
                }
                else
                {
                    byte twoBitsExtract = 0;
                    byte twoBitRange = 0;
                    // Bits 31..30 of a reply go to the Bit32 parameter and bits 29..28 to Bit10.
                    twoBitRange = (byte)((dataChunk0 >> 30) & 3u);
                    twoBitsExtract = (byte)((dataChunk0 >> 28) & 3u);
                    UpdateCommandTypeResponse(auxPacket, twoBitsExtract, twoBitRange);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {ex}");
            }
        }

        /// <summary>
        /// Interprets a reply using the type of the previous request. If no request has been seen,
        /// the command is UNKNOWN and the transaction type is left unchanged.
        /// </summary>
        private void UpdateCommandTypeResponse(DPAuxPacket auxPacket, byte Bit10, byte Bit32)
        {
            //Initialize
            Enums.AuxCommandType cmdEnum = Enums.AuxCommandType.UNKNOWN;

            if ((HelperObj.TransactRef != null))
            {
                //FEB Change
                if (HelperObj.TransactRef.TransactType == Enums.TransactionType.I2CoverAUX
                && Bit10 == 0)
                {
                    // Only reached after an I2C request with Bit10 zero. For example, a top nibble
                    // of 0x4 gives I2C_ACK, and a Bit32 value of 3 leaves UNKNOWN.
                    switch (Bit32)
                    {
                        case 0:
                            {
                                cmdEnum = Enums.AuxCommandType.I2C_ZERO_ACK;
                                break;
                            }
                        case 1:
                            {
                                cmdEnum = Enums.AuxCommandType.I2C_ACK;
                                break;
                            }
                        case 2:
                            {
                                cmdEnum = Enums.AuxCommandType.I2C_DEFER;
                                break;
                            }
                    }
                    //Update TransactionType
                    auxPacket.UpdateTransactionType(Enums.TransactionType.I2CoverAUX);

                }
                else if (HelperObj.TransactRef.TransactType == Enums.TransactionType.NATIVE
                    || Bit10 != 0)
                {
                    // Also reached after an I2C request when Bit10 is nonzero, so 0x1 gives
                    // AUX_NACK and the packet is switched to NATIVE. A Bit10 value of 3 leaves
                    // UNKNOWN.
                    switch (Bit10)
                    {
                        case 0:
                            {
                                cmdEnum = Enums.AuxCommandType.AUX_ACK;
                                break;
                            }
                        case 1:
                            {
                                cmdEnum = Enums.AuxCommandType.AUX_NACK;
                                break;
                            }
                        case 2:
                            {
                                cmdEnum = Enums.AuxCommandType.AUX_DEFER;
                                break;
                            }
                    }
                    //Update TransactionType
                    auxPacket.UpdateTransactionType(Enums.TransactionType.NATIVE);
                }
            }
            // Always written, so an unmatched reply is explicitly marked UNKNOWN.
            auxPacket.UpdateCommandType(cmdEnum);
        }

        /// <summary>
        /// Returns the mask used to extract the request command. It stays 7 for native transactions
        /// and becomes 3 for I2C, where bit 30 holds MOT instead.
        /// </summary>
        private byte UpdateTransactionType(DPAuxPacket auxPacket, byte Bit3, byte CmdTypeBitRange, byte motBit)
        {
            //Set to default
            auxPacket.UpdateTransactionType(Enums.TransactionType.NATIVE);

            if (Bit3 == 0)
            {
                auxPacket.UpdateTransactionType(Enums.TransactionType.I2CoverAUX);

                //FEB Modifications
                //Update MOTBit
                auxPacket.UpdateMOTBit(motBit);

                // Narrowing the mask stops the MOT bit from being read as part of the command.
                CmdTypeBitRange = 3;
            }
            return CmdTypeBitRange;
        }
        private void UpdateCommandTypeRequest(DPAuxPacket auxPacket, byte BitCmdType)
        {
            Enums.AuxCommandType cmdEnumU = default(Enums.AuxCommandType);
            // Values not listed here, including 3 and any native value from 4 to 7, leave the
            // enum's zero value.
            switch (BitCmdType)
            {
                case 0:
                    {
                        cmdEnumU = Enums.AuxCommandType.WRITE;
                        break;
                    }

                case 1:
                    {
                        cmdEnumU = Enums.AuxCommandType.READ;
                        break;
                    }

                case 2:
                    {
                        cmdEnumU = Enums.AuxCommandType.READ_STATUS;
                        break;
                    }
            }
            //Update Commandtype
            auxPacket.UpdateCommandType(cmdEnumU);
        }

        /// <summary>
        /// Maps a DPCD address to a region by inclusive ranges. Addresses in the gaps, such as
        /// 2048..4095, or outside every range return UNKNOWN.
        /// </summary>
        private Enums.DPCDAddressMapping FindAddressLocationDPCD(int address)
        {
            Enums.DPCDAddressMapping returnEnum = Enums.DPCDAddressMapping.UNKNOWN;
            try
            {
                // In hex the first eight ranges are 0x000..0x7FF, in blocks of 0x100; for example,
                // 514 (0x202) falls in the source-device-specific block.
                if ((address >= 0 && address <= 255))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_CONFIGURATION;
                }
                else if ((address >= 256 && address <= 511))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_MULTI_STREAM_TRANSPORT;
                }
                else if ((address >= 512 && address <= 767))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SOURCE_DEVICE_SPECIFIC;
                }
                else if ((address >= 768 && address <= 1023))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SINK_DEVICE_SPECIFIC;
                }
                else if ((address >= 1024 && address <= 1279))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_BRANCH_DEVICE_SPECIFIC;
                }
                else if ((address >= 1280 && address <= 1535))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SIDEBAND_MSG_BUFFERS;
                }
                else if ((address >= 1536 && address <= 1791))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_RESERVED_FOR_FUTURE;
                }
                else if ((address >= 1792 && address <= 2047))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_EDP_SPECIFIC;
                }
                else if ((address >= 4096 && address <= 6143))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SINK_CONTROL;
                }
                else if ((address >= 8192 && address <= 8703))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SINKDEVICE_SERVICE_IRQ;
                }
                else if ((address >= 8704 && address <= 8959))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_LINK_OR_SINK_DEVICE;
                }
                else if ((address >= 12288 && address <= 12543))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_PROTOCOL_CONVERTER_EXTENSION;
                }
                else if ((address >= 393216 && address <= 400639))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SOURCE_PHY_OR_AUXCONTROL;
                }
                else if ((address >= 425984 && address <= 434175))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_SINK_PHY_OR_AUXCONTROL;
                }
                else if ((address >= 983040 && address <= 983807))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_HDCP22;
                }
                else if ((address >= 1048320 && address <= 1048575))
                {
                    returnEnum = Enums.DPCDAddressMapping.DPCD_RESERVED_FOR_TESTING;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {ex}");
            }
            return returnEnum;
        }
    }

}
