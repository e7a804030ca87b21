/*
 * Decodes USB Power Delivery payloads, captured as byte lists, into lists of PDOData entries. Each
 * entry holds a raw 32-bit word, named bit-field elements with scaled values, and a short summary
 * text. GetPdoDataList handles data messages: it packs the bytes into little-endian 32-bit words
 * and picks a decoder by MsgType. GetExtendedPdoDataList handles extended messages: it decodes the
 * two-byte extended header first and passes the remaining bytes on. Source and sink capability
 * words from both paths go through DecodeSourceCapPayload and DecodeSinkCapPayload. Decoded source
 * capabilities are also copied into static lists on UsbPDHelper, kept apart for tester and DUT
 * messages.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SelvaDex
{
    public partial class DecodePayload
    {
        public DecodePayload()
        {
        }
        /// <summary>
        /// Entry point for data (non-extended) messages. It turns the payload bytes into 32-bit
        /// words, then sends them to the decoder for the message type. SourceCap is the only branch
        /// that also writes shared state. A type matching no branch yields an empty list. On any
        /// exception the error is logged and the list is returned as it stands.
        /// </summary>
        public List<PDOData> GetPdoDataList(MsgType pkt, List<byte> pdoByteList, UInt32 SpecRev, Port_Power_Role portPwrRole, bool IstesterMsg, PDMessage msg)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                List<UInt32> pdoList = new List<UInt32>();
                // With fewer than four bytes no word can be built, so pdoList stays empty. Every
                // decoder except the SourceCap branch still runs on that empty list.
                if (pdoByteList.Count >= 4)
                {
                    // idx points at the most significant byte of each 4-byte group. Trailing bytes
                    // that do not fill a whole group are dropped: with 6 bytes only idx 3 is read,
                    // since idx 7 is not below 6.
                    for (int idx = 3; idx < pdoByteList.Count; idx = idx + 4)
                    {
                        // Bytes arrive least significant first. For example, bytes 2C 91 01 08 at
                        // idx-3..idx combine to 0x0801912C.
                        UInt32 pdo32 = ((UInt32)pdoByteList[idx] << 24 | (UInt32)pdoByteList[idx - 1] << 16 | (UInt32)pdoByteList[idx - 2] << 8 | pdoByteList[idx - 3]); //LSB first Combine 32bit	
                        pdoList.Add(pdo32);
                    }
                }

                if (pkt == MsgType.SourceCap)
                {
                    // An empty Source Capabilities payload returns an empty list and leaves the
                    // shared capability lists as they were.
                    if (pdoList.Count > 0)
                    {
                        pdoDataList = this.GetSrcCap_PdoDataList(pdoList, SpecRev);

                        // Both shared lists are cleared before either is refilled. So after any
                        // Source Capabilities message, only the side that sent it holds entries,
                        // and the other side's list is empty.
                        UsbPDHelper.m_Tester_src_capList.Clear();
                        UsbPDHelper.m_DUT_src_capList.Clear();

                        // IstesterMsg decides which shared list receives the decoded entries. It
                        // does not affect the decoding itself.
                        if (IstesterMsg == true)
                        {
                            UsbPDHelper.m_Tester_src_capList.AddRange(pdoDataList);
                        }
                        else
                        {
                            UsbPDHelper.m_DUT_src_capList.AddRange(pdoDataList);
                        }
                    }
                }
                else if (pkt == MsgType.SinkCap)
                {
                    pdoDataList = this.GetSnkCap_PdoDataList(pdoList, SpecRev);
                }
                else if (pkt == MsgType.Request)
                {
                    // Request and EPR_Request also get IstesterMsg, so their decoders can depend
                    // on which side sent the message.
                    pdoDataList = this.GetRequest_PdoDataList(pdoList, SpecRev, IstesterMsg);
                }

                #region BIST
                else if (pkt == MsgType.BIST)
                {
                    pdoDataList = this.GetBIST_PdoDataList(pdoList, SpecRev, msg);
                }
                #endregion

                #region VDM
                else if (pkt == MsgType.VendorDefined)
                {
                    // Only the VDM decoder receives the port power role passed in by the caller.
                    pdoDataList = this.GetVDM_PdoDataList(pdoList, SpecRev, portPwrRole, msg);
                }
                #endregion

                #region Simple Message
                else if (pkt == MsgType.Battery_Status)
                {
                    pdoDataList = this.Battery_Status_PdoDataList(pdoList);
                }
                else if (pkt == MsgType.Alert)
                {
                    pdoDataList = this.Alert_PdoDataList(pdoList);
                }
                else if (pkt == MsgType.Get_Country_Info)
                {
                    pdoDataList = this.Get_Country_Info(pdoList);
                }
                else if (pkt == MsgType.Enter_USB)
                {
                    pdoDataList = this.Get_Enter_USB(pdoList);
                }
                #endregion
                else if (pkt == MsgType.EPR_Request)
                {
                    pdoDataList = this.GetEPRRequest_PdoDataList(pdoList, SpecRev, IstesterMsg);
                }
                else if (pkt == MsgType.EPR_Mode)
                {
                    pdoDataList = this.GetEPRMode_PdoDataList(pdoList, msg);
                }
                else if (pkt == MsgType.Source_Info)
                {
                    pdoDataList = this.GetSourceInfo_PdoDataList(pdoList);
                }
                else if (pkt == MsgType.Revision)
                {
                    pdoDataList = this.Revision_Message(pdoList);
                }
				else if (pkt == MsgType.Reserved)
                {
                    pdoDataList = this.Reserved_PDODataList(pdoList);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetPdoDataList() -> ", ex);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Wraps each 32-bit word in its own PDOData, named after MsgType.Reserved, with only
        /// PdoRawData set and no bit-field elements. The result has one entry per word, and an
        /// empty input gives an empty list.
        /// </summary>
        private List<PDOData> Reserved_PDODataList(List<UInt32> pdoList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    PDOData pdoData = new PDOData(MsgType.Reserved.DeclaredName());

                    pdoData.PdoRawData = pdoList[i];
                    pdoDataList.Add(pdoData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.None);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Entry point for extended messages. The output always starts with the decoded extended
        /// header, unless the payload is under two bytes, which gives an empty list. After the
        /// header comes either one PDOData or, for types whose decoder returns a list, all of that
        /// list's entries. pdoHdr supplies the port power role read from the message header.
        /// sopType and msg are passed on to the branches that need them.
        /// </summary>
        public List<PDOData> GetExtendedPdoDataList(MsgType pkt, PDOData pdoHdr, List<byte> pdoByteList, SOP_TYPE sopType, PDMessage msg)
        {
            List<PDOData> pdoDataList = new List<PDOData>();

            try
            {
                // Two bytes are the minimum for the extended header, so shorter input returns the
                // empty list without logging.
                if (pdoByteList.Count < 2) { return pdoDataList; }

                // The header is little-endian, so bytes 34 12 give 0x1234. The 0xffff mask keeps
                // exactly the 16 bits just combined.
                UInt32 uiHeader = ((UInt32)pdoByteList[1] << 8 | pdoByteList[0]) & 0xffff; //LSB first Combine 32bit	

                PDOData pdoExtHdr = this.GetExtendedHeaderDetails(uiHeader);
                pdoDataList.Add(pdoExtHdr);

                // These elements come from the header just decoded. The code reads ParamValue from
                // both without a null check, so GetExtendedHeaderDetails has to supply them.
                PDOElement chunk = pdoExtHdr.GetPDOElement(PDOEnum.Chunked);
                PDOElement datasize = pdoExtHdr.GetPDOElement(PDOEnum.DataSize);

                bool chunked = false;
                // Any non-zero Chunked field counts as chunked. The flag is used only by the EPR
                // capability branches.
                if (chunk.ParamValue != 0) chunked = true;

                List<byte> aList = new List<byte>();
                // The data after the two header bytes, unchanged. Branches whose decoders need it
                // pass the header's DataSize along as a length hint.
                aList.AddRange(pdoByteList.Skip(2));   //for unchunked Extended Msg

                // Placeholder appended when the type matches no branch, so an unknown extended
                // type still yields the header plus one empty entry named after the type.
                PDOData pData = new PDOData(pkt.DeclaredName());

                List<PDOData> pDataList = new List<PDOData>();

                // This if/else-if chain is separate from the one below. A Status or
                // Source_Cap_Extended result therefore falls through the second chain unmatched
                // and is still appended, because enable stays true.
                if (pkt == MsgType.Source_Cap_Extended)
                {
                    pData = this.SrcCapExtended_PData(aList, datasize.ParamValue);
                }
                else if (pkt == MsgType.Status)
                {
                    PDOElement portPwrrole = pdoHdr.GetPDOElement(PDOEnum.Port_Power_Role);

                    // SOP' and SOP'' traffic uses a separate Status layout. Both branches convert
                    // the header's role bit using sopType, since the role's meaning depends on the
                    // SOP type.
                    if ((sopType == SOP_TYPE.SOP1) || (sopType == SOP_TYPE.SOP2))
                    {
                        Port_Power_Role pwrrole = UsbPDHelper.GetPD_Port_PowerRole(portPwrrole.ParamValue, sopType);
                        pData = this.Status_Msg_PData_SOP1_SOP2(aList, datasize.ParamValue, pwrrole);
                    }
                    else
                    {
                        Port_Power_Role pwrrole = UsbPDHelper.GetPD_Port_PowerRole(portPwrrole.ParamValue, sopType);
                        pData = this.Status_Msg_PData(aList, datasize.ParamValue, pwrrole);
                    }                                      
                }
                // enable marks whether the single pData should be appended at the end. Branches
                // that add a whole list set it false so the placeholder is not added as well.
                bool enable = true;
                if (pkt == MsgType.Get_Battery_Cap)
                {
                    pData = this.Get_BatteryCap_Data(aList);
                }
                else if (pkt == MsgType.Get_Battery_Status)
                {
                    pData = this.Get_Battery_Status_Msg(aList);
                }
                else if (pkt == MsgType.Battery_Capabilities)
                {
                    pData = this.Battery_Capabilities_Data(aList, datasize.ParamValue);
                }
                else if (pkt == MsgType.Get_Manufacturer_Info)
                {
                    pData = this.Get_Manufacturer_Info(aList);
                }
                else if (pkt == MsgType.Manufacturer_Info)
                {
                    pData = this.Manufacturer_Info_Data(aList);
                }
                else if (pkt == MsgType.Security_Request)
                {
                    pData = this.Security_Request_msg(aList);
                }
                else if (pkt == MsgType.Security_Response)
                {
                    pData = this.Security_Response_msg(aList);
                }
                else if (pkt == MsgType.Firmware_Update_Request)
                {
                    pData = this.FW_Update_Request(aList);
                }
                else if (pkt == MsgType.Firmware_Update_Response)
                {
                    pData = this.FW_Update_Response(aList);
                }
                else if (pkt == MsgType.PPS_Status)
                {
                    pData = this.PPS_Status_Data(aList, datasize.ParamValue);
                }
                else if (pkt == MsgType.Country_Codes)
                {
                    pData = this.Country_Code_msg(aList);
                }
                else if (pkt == MsgType.Country_Info)
                {
                    pData = this.Country_Info_msg(aList);
                }
                else if (pkt == MsgType.Sink_Cap_Extended)
                {
                    pData = this.SnkCapExt(aList, datasize.ParamValue);
                }
                else if (pkt == MsgType.Extended_Control)
                {
                    pData = this.EPR_Extended_Control_Message(aList, msg);
                }
                else if (pkt == MsgType.Vendor_Defined_Extended)
                {
                    enable = false;
                    pDataList = this.Vendor_Defined_Extended_Message(aList, msg);
                    pdoDataList.AddRange(pDataList);
                }
                else if (pkt == MsgType.EPR_Source_Capabilities)
                {
                    List<byte> msgList = new List<byte>();
                    Helper_ChunkModeDecode chunkmode = new Helper_ChunkModeDecode();
                    // The chunk helper turns the payload into one byte list, taking the header and
                    // the chunked flag into account. Word decoding then works on that list instead
                    // of aList.
                    msgList = chunkmode.GetExtendedChunk_Unchunk_PDOList(pdoExtHdr, chunked, aList, msgList);
                    enable = false;
                    pDataList = this.EPR_Source_Capabilities(msgList);
                    pdoDataList.AddRange(pDataList);

                    // As with data Source Capabilities, both shared EPR lists are cleared first.
                    // Only the sender's side is refilled here.
                    UsbPDHelper.m_Tester_EPR_src_capList.Clear();
                    UsbPDHelper.m_DUT_EPR_src_capList.Clear();

                    // pdoDataList is copied whole, so the shared EPR lists hold the
                    // extended-header entry at index 0, followed by the decoded PDOs.
                    if (msg.IsTesterMsg == true)
                    {
                        UsbPDHelper.m_Tester_EPR_src_capList.AddRange(pdoDataList);                       
                    }
                    else
                    {
                        UsbPDHelper.m_DUT_EPR_src_capList.AddRange(pdoDataList);
                    }
                }
                else if (pkt == MsgType.EPR_Sink_Caps)
                {
                    List<byte> msgList = new List<byte>();
                    Helper_ChunkModeDecode chunkmode = new Helper_ChunkModeDecode();
                    msgList = chunkmode.GetExtendedChunk_Unchunk_PDOList(pdoExtHdr, chunked, aList, msgList);
                    enable = false;
                    pDataList = this.EPR_Sink_Caps(msgList, msg);
                    pdoDataList.AddRange(pDataList); 
                }
                else if (pkt == MsgType.Reserved)
                {
                    enable = false;
                    pDataList = this.Extended_Reserved_PDO_Data(aList);
                    pdoDataList.AddRange(pDataList);
                }
                // Appends the single decoded entry, or the placeholder if no branch matched.
                // List-producing branches set enable false and skip this.
                if (enable)
                    pdoDataList.Add(pData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetExtendedPdoDataList() -> ", ex);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Decodes reserved or unknown extended payloads as raw words. A partial last group is
        /// zero-padded so that no byte is dropped, then each word goes through
        /// Reserved_PDODataList.
        /// </summary>
        public List<PDOData> Extended_Reserved_PDO_Data(List<byte> pdolst)
        {
            List<PDOData> pdoDataList = new List<PDOData>();

            try
            {
                List<UInt32> pdoList = new List<UInt32>();

                if (pdolst.Count > 0)
                {
                    // Pads to a multiple of four. With 6 bytes, diff is 2, so two zero bytes are
                    // added and two words come out. The padding is appended to the caller's list
                    // itself, not to a copy.
                    int diff = pdolst.Count % 4;
                    if (diff != 0)
                    {
                        pdolst.AddRange(new byte[4 - diff]);
                    }

                    // After padding, a non-empty list always holds at least four bytes. An empty
                    // input skips straight to Reserved_PDODataList with no words and returns an
                    // empty list.
                    if (pdolst.Count >= 4)
                    {
                        for (int idx = 3; idx < pdolst.Count; idx = idx + 4)
                        {
                            UInt32 pdo32 = ((UInt32)pdolst[idx] << 24 | (UInt32)pdolst[idx - 1] << 16 | (UInt32)pdolst[idx - 2] << 8 | pdolst[idx - 3]); //LSB first Combine 32bit	
                            pdoList.Add(pdo32);
                        }
                    }
                }
                pdoDataList = Reserved_PDODataList(pdoList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> Extended_Reserved_PDO_Data()" + ex, DebLogIdentifier.None);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Decodes the joined EPR Source Capabilities bytes. It uses the same little-endian packing
        /// as GetPdoDataList, which drops any incomplete trailing group.
        /// </summary>
        public List<PDOData> EPR_Source_Capabilities(List<byte> pdoByteList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();

            try
            {
                List<UInt32> pdoList = new List<UInt32>();
                if (pdoByteList.Count >= 4)
                {
                    for (int idx = 3; idx < pdoByteList.Count; idx = idx + 4)
                    {
                        UInt32 pdo32 = ((UInt32)pdoByteList[idx] << 24 | (UInt32)pdoByteList[idx - 1] << 16 | (UInt32)pdoByteList[idx - 2] << 8 | pdoByteList[idx - 3]); //LSB first Combine 32bit	
                        pdoList.Add(pdo32);
                    }
                }

                // The spec revision is fixed at 2 here rather than taken from the message. The
                // list is filled in place through the retList argument.
                this.DecodeSourceCapPayload(pdoList, 2, pdoDataList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetSrcCap_PdoDataList()" + ex, DebLogIdentifier.None);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Sink-side counterpart of EPR_Source_Capabilities. It takes bytes already joined by the
        /// chunk helper and decodes them with revision 2. msg is not used by the decoding shown.
        /// </summary>
        public List<PDOData> EPR_Sink_Caps(List<byte> pdoByteList, PDMessage msg)
        {
            List<PDOData> pdoDataList = new List<PDOData>();

            try
            {
                List<UInt32> pdoList = new List<UInt32>();
                if (pdoByteList.Count >= 4)
                {
                    for (int idx = 3; idx < pdoByteList.Count; idx = idx + 4)
                    {
                        UInt32 pdo32 = ((UInt32)pdoByteList[idx] << 24 | (UInt32)pdoByteList[idx - 1] << 16 | (UInt32)pdoByteList[idx - 2] << 8 | pdoByteList[idx - 3]); //LSB first Combine 32bit	
                        pdoList.Add(pdo32);
                    }
                }

                this.DecodeSinkCapPayload(pdoList, 2, pdoDataList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetSnkCap_PdoDataList()" + ex, DebLogIdentifier.None);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Delegates to UsbPDHelper, so extended header decoding has one implementation shared with
        /// other callers.
        /// </summary>
        public PDOData GetExtendedHeaderDetails(UInt32 uiHeader)
        {
            return UsbPDHelper.GetExtendedHeaderDetails(uiHeader);
        }

        #region Source Cap
        /// <summary>
        /// Thin wrapper that gives DecodeSourceCapPayload a fresh list to fill and logs any
        /// exception that escapes it.
        /// </summary>
        private List<PDOData> GetSrcCap_PdoDataList(List<UInt32> pdoList, UInt32 specRev)
        {
            List<PDOData> pdoDataList = new List<PDOData>();

            try
            {
                this.DecodeSourceCapPayload(pdoList, specRev, pdoDataList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetSrcCap_PdoDataList()" + ex, DebLogIdentifier.None);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Appends one PDOData to retList for each 32-bit word and returns retList. The two top
        /// bits choose how the rest of the word is split. Each element records the raw field, its
        /// scaled value, display text, its bit range and a last numeric argument, which is 10, 2, 1
        /// or 0 across the elements here.
        /// </summary>
        private List<PDOData> DecodeSourceCapPayload(List<UInt32> pdoList, UInt32 specRev, List<PDOData> retList)
        {
            try
            {
                string strDesc="";
                for (int i = 0; i < pdoList.Count; i++)
                {
                    // strDesc is never reset, so from the eighth word on every summary starts with
                    // "EPR PDO: ". With ten words, words 8 to 10 carry the prefix. The Reserved
                    // case ignores it.
                    if(i >= 7)
                    {
                        strDesc= "EPR PDO: ";
                    }

                    // Bits 31:30 select the supply kind. UsbPDHelper.GetSupplyType maps the 0 to 3
                    // value onto PowerSupplyType.
                    UInt32 supplyType = ((pdoList[i] >> 30) & 0x03); //BIT30~31
                    PDOData descPdoData = new PDOData("");
                    descPdoData.PdoRawData = pdoList[i];
                    PowerSupplyType PwType = UsbPDHelper.GetSupplyType(supplyType);
                    if (PwType == PowerSupplyType.Fixed)
                    {
                        UInt32 DualRolePwr = ((pdoList[i] >> 29) & 0x01);    //BIT29
                        UInt32 HigherCap = ((pdoList[i] >> 28) & 0x01);      //BIT28
                        UInt32 UnConstrained = ((pdoList[i] >> 27) & 0x01);  //BIT27
                        UInt32 USBCommuni = ((pdoList[i] >> 26) & 0x01);     //BIT26
                        UInt32 DataRSwap = ((pdoList[i] >> 25) & 0x01);      //BIT25
                        UInt32 ExpMode = ((pdoList[i] >> 24) & 0x01);        //BIT24
                        UInt32 Unchunked = ((pdoList[i] >> 23) & 0x01);      //BIT23
                        // FRS8 takes three bits at 24:22 as a single value. It is used only when
                        // specRev is not 2. FRS, a single bit 22, is used only when specRev is 2.
                        UInt32 FRS8 = ((pdoList[i] >> 22) & 0x07);           //BIT[24:22]

                        UInt32 FRS = ((pdoList[i] >> 22) & 0x01);            //BIT22

                        UInt32 Reserved21to20 = ((pdoList[i] >> 20) & 0x03); //BIT[21:20]
                        UInt32 V = ((pdoList[i] >> 10) & 0x3FF);            //BIT[19:10]
                        UInt32 I = ((pdoList[i] >> 0) & 0x3FF);                //BIT[9:0]

                        double vv = (double)(V * 50) / 1000;
                        double ii =(double)(I * 10) / 1000;    

                        string strSupplyType = "[31:30]";
                        string strDualRolePwr = "[29]";
                        string strHigherCap = "[28]";
                        string strUnConstrained = "[27]";
                        string strUSBCommuni = "[26]";
                        string strDataRSwap = "[25]";
                        string strExpMode = "[24]";
                        string strUnChunkExtMsg = "[24:22]";
                        string strUnchunked = "[23]";
                        string strFRS = "[22]";
                        string strPkCurrent = "[21:20]";
                        string strVV = "[19:10]";
                        string strII = "[9:0]";

                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Current, I, ii, DecValuetoString(ii,"A"), strII, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Voltage, V, vv, DecValuetoString(vv, "V"), strVV, 10));
                        // The peak-current text is the part after the first colon of the enum
                        // description. If the description has no colon, the text stays empty.
                        string[] desc = EnumHelper.GetEnumDescription((PeakCurrentCapability)(int)Reserved21to20).Split(':');
                        string strdesc = "";
                        if (desc.Length > 1)
                            strdesc = desc[1];
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Peak_Current, Reserved21to20, Reserved21to20, strdesc, strPkCurrent, 2));
                        // For revision 2 the three single bits 22, 23 and 24 are each listed as an
                        // element. For other revisions the whole 24:22 field goes into one
                        // Reserved element.
                        if (specRev == 2)
                        {
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, FRS, FRS, "", strFRS, 1));
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, Unchunked, Unchunked, "", strUnchunked, 1));
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, ExpMode, ExpMode, BitValuetoString(ExpMode), strExpMode, 1));
                        }
                        else
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, FRS8, FRS8, "", strUnChunkExtMsg, 1));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Data_Role_Swap, DataRSwap, DataRSwap, BitValuetoString(DataRSwap), strDataRSwap, 1));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, USBCommuni, USBCommuni, BitValuetoString(USBCommuni), strUSBCommuni, 1));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Unconstrained_Power, UnConstrained, UnConstrained, BitValuetoString(UnConstrained), strUnConstrained, 1));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Suspend_Supported, HigherCap, HigherCap, BitValuetoString(HigherCap), strHigherCap, 1));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Dual_Role_Power, DualRolePwr, DualRolePwr, BitValuetoString(DualRolePwr), strDualRolePwr, 1));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, supplyType, supplyType, PwType.DeclaredName(), strSupplyType, 2));
                        // The "#.##" format drops trailing zeros, so 5.00 prints as "5" and a zero
                        // value prints as empty text.
                        descPdoData.PdoDesc = strDesc + "FS: " + vv.ToString("#.##") + "V " + ii.ToString("#.##") + "A";
                    }
                    else if (PwType == PowerSupplyType.Battery)
                    {
                        UInt32 V = ((pdoList[i] >> 20) & 0x03FF);// BIT[29:20]
                        UInt32 MaxV = ((pdoList[i] >> 10) & 0x3FF); //BIT[19:10]
                        UInt32 MaxI = ((pdoList[i] >> 0) & 0x3FF);   //BIT[9:0]

                        string strSupplyType = "[31:30]";
                        string strV = "[29:20]";
                        string strMaxV = "[19:10]";
                        string strMaxI = "[9:0]";

                        // Bits 9:0 are scaled by 250/1000 as power, so a field of 60 gives 15 W.
                        // Bits 29:20 and 19:10 are both 50 mV voltage steps.
                        double vv = V * 50.00 / 1000;
                        double maxvv = MaxV * 50.00 / 1000;
                        double maxpwr = MaxI * 250.00 / 1000;
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Power, MaxI, maxpwr, DecValuetoString(maxpwr, "W"), strMaxI, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, V, vv, DecValuetoString(vv, "V"), strV, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, MaxV, maxvv, DecValuetoString(maxvv, "V"), strMaxV, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, supplyType, supplyType, PwType.DeclaredName(), strSupplyType, 2));
                        // The summary shows bits 19:10 as the lower end of the range and bits
                        // 29:20 as the upper end. Power is printed with up to three decimals.
                        descPdoData.PdoDesc = strDesc + "BS: (" + maxvv.ToString("#.##") + "~" + vv.ToString("#.##") + ")V " + maxpwr.ToString("#.###") + "W";
                    }
                    else if (PwType == PowerSupplyType.Variable)
                    {
                        UInt32 V = ((pdoList[i] >> 20) & 0x03FF); //BIT[29:20]
                        UInt32 MaxV = ((pdoList[i] >> 10) & 0x3FF); //BIT[19:10]
                        UInt32 MaxI = ((pdoList[i] >> 0) & 0x3FF); //BIT[9:0]

                        string strSupplyType = "[31:30]";
                        string strV = "[29:20]";
                        string strMaxV = "[19:10]";
                        string strMaxI = "[9:0]";

                        double vv = V * 50.00 / 1000;
                        double maxvv = MaxV * 50.00 / 1000;
                        // The variable supply's current uses the same 10 mA step as the fixed
                        // supply, so a field of 150 gives 1.5 A.
                        double maxi = (double)MaxI * 10 / 1000;
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Current, MaxI, maxi, DecValuetoString(maxi, "A"), strMaxI, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, MaxV, maxvv, DecValuetoString(maxvv, "V"), strMaxV, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, V, vv, DecValuetoString(vv, "V"), strV, 10));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, supplyType, supplyType, PwType.DeclaredName(), strSupplyType, 2));
                        descPdoData.PdoDesc = strDesc + "VS: (" + maxvv.ToString("#.##") + "~" + vv.ToString("#.##") + ")V " + maxi.ToString("#.##") + "A";
                    }
                    else if (PwType == PowerSupplyType.Augmented_PDO)
                    {
                        // Augmented PDOs are decoded by ProgrammablePowerSupply, which fills
                        // descPdoData through the ref argument. strDesc is passed along so the EPR
                        // prefix can reach those summaries too.
                        ProgrammablePowerSupply(pdoList[i], ref descPdoData, PwType, strDesc);
                    }
                    else
                    {
                        // Any other supply type keeps the whole raw word as a single Reserved
                        // element, with zero value and no bit range.
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, descPdoData.PdoRawData, 0, "", "", 0));
                        descPdoData.PdoDesc = "Reserved";
                    }
                    // Each word yields exactly one entry, even for reserved kinds, so entry
                    // positions match the word order of the message.
                    retList.Add(descPdoData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetSrcCap_PdoDataList()" + ex, DebLogIdentifier.None);
            }
            return retList;
        }
        #endregion

        #region Sink Cap
        /// <summary>
        /// Wrapper that gives DecodeSinkCapPayload a fresh list and logs any exception that escapes
        /// it. It mirrors GetSrcCap_PdoDataList.
        /// </summary>
        private List<PDOData> GetSnkCap_PdoDataList(List<UInt32> pdoList, UInt32 specRev)
        {
            List<PDOData> pdoDataList = new List<PDOData>();

            try
            {
                this.DecodeSinkCapPayload(pdoList, specRev, pdoDataList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetSnkCap_PdoDataList()" + ex, DebLogIdentifier.None);
            }
            return pdoDataList;
        }

        /// <summary>
        /// Sink-side decoder. It appends one PDOData per word to retList and returns retList.
        /// Unlike the source decoder, it never adds an EPR prefix, and it passes 0 as the last
        /// element argument throughout.
        /// </summary>
        private List<PDOData> DecodeSinkCapPayload(List<UInt32> pdoList, UInt32 specRev, List<PDOData> retList)
        {
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    UInt32 supplyType = ((pdoList[i] >> 30) & 0x03); //BIT30~31
                    PDOData descPdoData = new PDOData("");
                    descPdoData.PdoRawData = pdoList[i];
                    PowerSupplyType PwType = UsbPDHelper.GetSupplyType(supplyType);

                    string strSupplyType = "[31:30]";
                    // The supply-type text is taken from the enum description after its first
                    // colon, or left empty if there is no colon.
                    string[] desc = EnumHelper.GetEnumDescription((PowerSupplyType)(int)supplyType).Split(':');
                    string strdesc = "";
                    if (desc.Length > 1)
                        strdesc = desc[1];

                    // The Supply_Type element is added up front only for fixed, variable and
                    // battery words. Augmented words leave it to ProgrammablePowerSupplySink, and
                    // reserved words get none.
                    if (PwType == PowerSupplyType.Fixed || PwType == PowerSupplyType.Variable || PwType == PowerSupplyType.Battery)
                    {
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, supplyType, supplyType, strdesc, strSupplyType, 0));
                    }
                    if (PwType == PowerSupplyType.Fixed)
                    {
                        UInt32 DualRolePwr = ((pdoList[i] >> 29) & 0x01);    //BIT29
                        UInt32 HigherCap = ((pdoList[i] >> 28) & 0x01);      //BIT28
                        UInt32 UnConstrained = ((pdoList[i] >> 27) & 0x01);  //BIT27
                        UInt32 USBCommuni = ((pdoList[i] >> 26) & 0x01);     //BIT26
                        UInt32 DataRSwap = ((pdoList[i] >> 25) & 0x01);      //BIT25
                        // FRS (24:23), the 24:20 reserved field and the 22:20 reserved field
                        // overlap. Which of them are listed depends on specRev below.
                        UInt32 FRS = ((pdoList[i] >> 23) & 0x03);            //BIT[24:23]
                        UInt32 Reserved24to20 = ((pdoList[i] >> 20) & 0x1F); //BIT[24:20]
                        UInt32 ReservedFor3_0 = ((pdoList[i] >> 20) & 0x07);            //BIT[22:20]
                        UInt32 VolV = ((pdoList[i] >> 10) & 0x3FF);       //BIT[19:10]
                        UInt32 OpI = ((pdoList[i] >> 0) & 0x3FF);        //BIT[9:0]

                        string strDualRolePwr = "[29]";
                        string strHigherCap = "[28]";
                        string strUnConstrained = "[27]";
                        string strUSBCommuni = "[26]";
                        string strDataRSwap = "[25]";
                        string strFRS = "[24:23]";
                        string strReserved = "[24:20]";
                        string strReservedFor3_0 = "[22:20]";
                        string strVolV = "[19:10]";
                        string strOpI = "[9:0]";

                        double v = (double)(VolV * 50) / 1000;
                        double ii = (double)(OpI * 10) / 1000;

                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Dual_Role_Power, DualRolePwr, DualRolePwr, BitValuetoString(DualRolePwr), strDualRolePwr, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Higher_Capability, HigherCap, HigherCap, BitValuetoString(HigherCap), strHigherCap, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Unconstrained_Power, UnConstrained, UnConstrained, BitValuetoString(UnConstrained), strUnConstrained, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, USBCommuni, USBCommuni, BitValuetoString(USBCommuni), strUSBCommuni, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Data_Role_Swap, DataRSwap, DataRSwap, BitValuetoString(DataRSwap), strDataRSwap, 0));
                        // For revision 2, bits 24:23 are cast to FRSwap, and the enum description
                        // is shown without its parameter value. Bits 22:20 are listed as reserved.
                        // Other revisions list bits 24:20 as one reserved field.
                        if (specRev == 2)
                        {
                            FRSwap sh = (FRSwap)(int)FRS;
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.Fast_Role_Swap, FRS, FRS, GetStringWithoutParamValue(EnumHelper.GetEnumDescription(sh)), strFRS, 0));
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, ReservedFor3_0, ReservedFor3_0, "", strReservedFor3_0, 0));
                        }
                        else
                            descPdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved24to20, Reserved24to20, "", strReserved, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Voltage, VolV, v, DecValuetoString(v, "V"), strVolV, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, OpI, ii, DecValuetoString(ii, "A"), strOpI, 0));
                        descPdoData.PdoDesc = "FS: " + v.ToString("#.##") + "V " + ii.ToString("#.##") + "A";
                    }
                    else if (PwType == PowerSupplyType.Battery)
                    {
                        UInt32 MaxV = ((pdoList[i] >> 20) & 0x3FF); //BIT[29:20]
                        UInt32 MinV = ((pdoList[i] >> 10) & 0x3FF); //BIT[19:10]
                        UInt32 MaxP = ((pdoList[i] >> 0) & 0x3FF);   //BIT[9:0]

                        string strMaxV = "[29:20]";
                        string strMinV = "[19:10]";
                        string strMaxP = "[9:0]";

                        double maxVV = MaxV * 50.00 / 1000;
                        double minVV = MinV * 50.00 / 1000;
                        // Sink battery words scale bits 9:0 by 0.25 W. Unlike the source decoder,
                        // each voltage field here keeps its own label: 29:20 is the maximum and
                        // 19:10 is the minimum.
                        double maxPP = MaxP * 250.00 / 1000;
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, MaxV, maxVV, DecValuetoString(maxVV, "V"), strMaxV, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, MinV, minVV, DecValuetoString(minVV, "V"), strMinV, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Power, MaxP, maxPP, DecValuetoString(maxPP, "W"), strMaxP, 0));
                        descPdoData.PdoDesc = "BS: (" + minVV.ToString("#.##") + "~" + maxVV.ToString("#.##") + ")V " + maxPP.ToString("#.###") + "W";
                    }
                    else if (PwType == PowerSupplyType.Variable)
                    {
                        UInt32 MaxV = ((pdoList[i] >> 20) & 0x3FF); //BIT[29:20]
                        UInt32 MinV = ((pdoList[i] >> 10) & 0x3FF); //BIT[19:10]
                        UInt32 MaxI = ((pdoList[i] >> 0) & 0x3FF);   //BIT[9:0]

                        double maxV = MaxV * 50.00 / 1000;
                        double minV = MinV * 50.00 / 1000;
                        double maxI = MaxI * 10.00 / 1000;

                        string strMaxV = "[29:20]";
                        string strMinV = "[19:10]";
                        string strMaxI = "[9:0]";

                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, MaxV, maxV, DecValuetoString(maxV, "V"), strMaxV, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, MinV, minV, DecValuetoString(minV, "V"), strMinV, 0));
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, MaxI, maxI, DecValuetoString(maxI, "A"), strMaxI, 0));
                        descPdoData.PdoDesc = "VS: (" + minV.ToString("#.##") + "~" + maxV.ToString("#.##") + ")V " + maxI.ToString("#.##") + "A";
                    }
                    else if (PwType == PowerSupplyType.Augmented_PDO)
                    {
                        // ProgrammablePowerSupplySink fills the augmented entry through the ref
                        // argument. It receives no EPR prefix.
                        ProgrammablePowerSupplySink(pdoList[i], ref descPdoData, PwType);
                    }
                    else
                    {
                        // Reserved supply types keep the raw word as a single element with summary
                        // "Reserved", so the output still has one entry per word.
                        descPdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, pdoList[i], 0, "", "", 0));
                        descPdoData.PdoDesc = "Reserved";
                    }
                    retList.Add(descPdoData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BeltaRex : UsbPDHelper -> GetSnkCap_PdoDataList()" + ex, DebLogIdentifier.None);
            }
            return retList;
        }
        #endregion
    }
}
