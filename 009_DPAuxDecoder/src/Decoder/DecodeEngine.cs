using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AppFrameWork;
using DPAuxDecoder.Models;
using static SelvaDex.DPEnum.Enums;
using Newtonsoft.Json.Linq;

namespace DPAuxDecoder.Decoder
{
    /// <summary>
    /// Decodes the dp_aux packets
    /// </summary>
    public class DecodeEngine
    {
        #region Global or Member Declaration
        private static bool IsMetaDataParse = false;

        /// <summary>
        /// Flag to determine the aux message type 
        /// </summary>
        private bool IsAuxRequest = true;
        /// <summary>
        /// Entry point to decode the header in dp aux packet
        /// </summary>
        private DecodeAuxHeader DecodeHeader = null;
        /// <summary>
        /// Entry point to decode the payload within dp aux packet
        /// </summary>
        private DecodeAuxPayload DecodePayload = null;
        private Helper HelperObj = null;

        /// <summary>
        /// Maintains a collection of decoded dp_aux packets
        /// </summary>
        public List<DPAuxPacket> DPAuxPacketList { get; private set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DecodeEngine()
        {
            DecodeHeader = new DecodeAuxHeader();
            DecodePayload = new DecodeAuxPayload();
            IsAuxRequest = true;
            this.DPAuxPacketList = new List<DPAuxPacket>();
            HelperObj = Helper.GetHelperObj;
            GetDPCDMetaDetails();
        }

        /// <summary>
        /// Entry point to decode raw byte list into meaningful dp_aux data
        /// </summary>
        /// <param name="RawData">Raw byte list</param>
        /// <param name="AuxPkt">dp_aux packet</param>
        /// <returns></returns>
        public DPAuxPacket DecodePacket(List<byte> RawData, DPAuxPacket AuxPkt)
        {
            // A null packet is replaced with a new one, and that packet is still recorded in
            // DPAuxPacketList.
            AuxPkt = AuxPkt ?? new DPAuxPacket();
            try
            {
                Helper.WriteToLogger($"Global Index {AuxPkt.ActualGlbInd}");
                //To override message type evaluation accurately 
                UpdateMessageType(AuxPkt);

                string strBitList = this.ConvertToBitList(RawData);
                Helper.WriteToLogger("Raw Bit list " + strBitList);

                // Sync positions are character indexes into the bit string, where each character
                // is one raw bit.
                int iPktStBitIndex = strBitList.IndexOf(Constants.SYNC);
                int iPktSpBitIndex = strBitList.LastIndexOf(Constants.SYNC);

                //Not evaluate for further decoding if SYNC checks are not reasonable.
                bool proceedDecode;
                // The returned stop index replaces the LastIndexOf result. When only one sync was
                // found, it becomes the last bit index, so decoding runs to the end of the
                // capture.
                iPktSpBitIndex = this.CheckSYNC(strBitList, iPktStBitIndex, iPktSpBitIndex, out proceedDecode, AuxPkt);
                if (!proceedDecode)
                    return AuxPkt;

                List<uint> BitLst_ManDecoded = new List<uint>();
                this.ManchesterDecode(strBitList, iPktStBitIndex, iPktSpBitIndex, BitLst_ManDecoded, AuxPkt);
                if (BitLst_ManDecoded.Count > 0)
                {
                    string decoded = string.Empty;
                    for (int Count = 0; Count < BitLst_ManDecoded.Count; Count++)
                    {
                        decoded += $"{BitLst_ManDecoded[Count]}";
                    }
                    Helper.WriteToLogger("Manchester decoded data " + decoded);
                    AuxPkt.UpdateBitCount(BitLst_ManDecoded.Count);
                    this.UpdateBitCountError(AuxPkt, BitLst_ManDecoded);
                    this.Construct32Bits(BitLst_ManDecoded, AuxPkt);

                    string printData = string.Empty;
                    for (int Count = 0; Count < AuxPkt.DataChunk32b.Count; Count++)
                        printData += $"0x{AuxPkt.DataChunk32b[Count].ToString("X")} ";
                    Helper.WriteToLogger("Manchester decoded data in terms of 32 " + printData);
                    AuxPkt.Data32bDesc = printData;

                    DecodeHeader.DecodeHeaderFields(AuxPkt);
                    DecodePayload.DecodeAuxPayloadFields(AuxPkt);
                }
                else
                {
                    Error error = new Error(ErrorType.SYNC);
                    error.UdpateErrorDesc("No manchester data");
                    AuxPkt.AddError(error);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
            finally
            {
                // Requests and replies are taken to alternate, so the direction flips after every
                // packet, even one that fails the sync check or throws. Feeding packets out of
                // order or skipping one inverts every later Read/Write label.
                IsAuxRequest = !IsAuxRequest;
                DPAuxPacketList.Add(AuxPkt);
            }
            return AuxPkt;
        }

        /// <summary>
        /// Entry point to reset the helper before decoding starts
        /// </summary>
        public void DecodeStart()
        {
            HelperObj.ResetHelper();
        }

        /// <summary>
        /// Entry point to add the additional information
        /// once all dp_aux packets are decoded
        /// </summary>
        public void DecodeEnd()
        {           
            AdditionalInfo();            
        }

        /// <summary>
        /// Mark the start and end of the DPCD write sequences
        /// </summary>
        private void AdditionalInfo()
        {
            try
            {
                DPAuxPacket dp_I2CDPCDAux_Start_Seq = null, dp_I2CDPCDAux_End_Seq = null;
                bool code_reason_ok = false;
                // This scans the packets in capture order and looks only at START transactions.
                for (int Count = 0; Count < DPAuxPacketList.Count; Count++)
                {
                    if (DPAuxPacketList[Count].TransactType == TransactionType.START)
                    {
                        // FieldInfo is read through a dynamic cast. If it is not a DPCDPayload,
                        // the cast throws and the catch ends the whole scan.
                        DPCDPayload dpCDPayload = ((dynamic)DPAuxPacketList[Count].FieldInfo);
                        if (DPAuxPacketList[Count].MsgType == AUXMessageType.Read
                            && dpCDPayload.FieldAddrMap == DPCDAddressMapping.FIRST)
                        {
                            // A FIRST read seen after an end candidate confirms the pair. Until
                            // then, a later FIRST read replaces the start candidate.
                            if (dp_I2CDPCDAux_End_Seq != null)
                                code_reason_ok = true;
                            else
                                dp_I2CDPCDAux_Start_Seq = DPAuxPacketList[Count];
                        }
                        else if (DPAuxPacketList[Count].MsgType == AUXMessageType.Read
                            && dp_I2CDPCDAux_Start_Seq != null
                            && dpCDPayload.FieldAddrMap == DPCDAddressMapping.SECOND)
                        {
                            dp_I2CDPCDAux_End_Seq = DPAuxPacketList[Count];
                        }

                        if (code_reason_ok
                            && dp_I2CDPCDAux_Start_Seq != null
                            && dp_I2CDPCDAux_End_Seq != null)
                        {
                            dp_I2CDPCDAux_Start_Seq.AdditionalDesc = "Start of sequence";
                            dp_I2CDPCDAux_End_Seq.AdditionalDesc = "End of sequence";

                            dp_I2CDPCDAux_End_Seq = null;
                            code_reason_ok = false;

                            // The FIRST read that closed one sequence becomes the start candidate
                            // for the next one, so sequences chain without gaps.
                            dp_I2CDPCDAux_Start_Seq = DPAuxPacketList[Count];
                        }
                    }
                }                
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
        }

        /// <summary>
        /// Evaluate the aux command type
        /// </summary>
        /// <param name="AuxPkt"></param>
        private void UpdateMessageType(DPAuxPacket AuxPkt)
        {
            AUXMessageType MsgType = AUXMessageType.Write;
            if (!IsAuxRequest)
                MsgType = AUXMessageType.Read;

            AuxPkt.UpdateMessageType(MsgType);
        }

        /// <summary>
        /// Check if TTPS bits are exceeded or fallen short.
        /// To check if manchester data is reasonable or not to go ahead.
        /// </summary>
        /// <param name="AuxPkt"></param>
        /// <param name="BitLst_ManDecoded"></param>
        private void UpdateBitCountError(DPAuxPacket AuxPkt, List<uint> BitLst_ManDecoded)
        {
            // A bit count that is not a multiple of the byte width is recorded as a TTPS error,
            // but decoding still continues. For example, 42 bits with a byte width of 8 leaves 2
            // bits over.
            if ((BitLst_ManDecoded.Count % Constants.BYTEWIDTH) != 0)
            {
                Error error = new Error(ErrorType.TTPS);
                error.UdpateErrorDesc($"Total bit count {BitLst_ManDecoded.Count}");
                AuxPkt.AddError(error);
            }
        }

        /// <summary>
        /// Check if the SYNC is missing.
        /// Further to investigate if the dp_aux data is reasonable or not to go ahead
        /// </summary>
        /// <param name="BitList">Bit list</param>
        /// <param name="PktStBitIndex">Start SYNCH index</param>
        /// <param name="PktSpBitIndex">Stop SYNCH index</param>
        /// <param name="proceedDecode">Flag to process further or not</param>
        /// <param name="auxPacket">Aux packet</param>
        /// <returns></returns>
        private int CheckSYNC(string BitList, int PktStBitIndex, int PktSpBitIndex, out bool proceedDecode, DPAuxPacket auxPacket)
        {
            proceedDecode = true;

            try
            {
                Error error = new Error(ErrorType.None);
                //SYNC checks are reasonable to qualify dp_aux data for further decoding
                if (PktStBitIndex < 0 && PktSpBitIndex < 0)
                {
                   error.UdpateErrorDesc("Start and stop SYNC is missing");
                   proceedDecode = false;
                }
                else if (PktSpBitIndex == PktStBitIndex)
                {
                   PktSpBitIndex = BitList.Length - 1;
                   error.UdpateErrorDesc("Stop SYNC is missing");
                }
                if(!string.IsNullOrEmpty(error.Description))
                    auxPacket.AddError(error);
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
            return PktSpBitIndex;
        }

        /// <summary>
        /// function to byte swap 4 bytes
        /// </summary>
        /// <param name="rawData">Raw byte list</param>
        /// <param name="afterSwap">Raw byte list after swapping</param>
        private void SwapBytes_Four(List<byte> rawData, List<byte> afterSwap)
        {
            try
            {
                // Each group of four bytes is written in reverse order. A short final group is
                // reversed over the bytes that exist, so [1,2,3,4,5,6] becomes [4,3,2,1,6,5].
                for (int Count = 0; Count < rawData.Count; Count = Count + 4)
                {
                    for (int Count1 = Count + 3; Count1 >= Count; Count1--)
                    {
                        if (Count1 < rawData.Count)
                            afterSwap.Add(rawData[Count1]);
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
        }

        /// <summary>
        /// Function to convert data into bit list
        /// </summary>
        /// <param name="rawData">Raw byte list</param>
        /// <returns></returns>
        private string ConvertToBitList(List<byte> rawData)
        {
            string bitList = string.Empty;
            try
            {
                for (int Count = 0; Count < rawData.Count; Count++)
                {
                    // Each byte is padded to 8 characters so that bit positions stay aligned with
                    // byte boundaries. For example, 0x05 becomes 00000101.
                    bitList += Convert.ToString(rawData[Count], 2).PadLeft(8, '0');
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
            return bitList;
        }

        /// <summary>
        /// Function to decode manchester data
        /// 0 - 01
        /// 1 - 10
        /// Add to Manchester decoded bit data object
        /// </summary>        
        private void ManchesterDecode(string strbitList, int iPktStBitIndex, int iPktSpBitIndex, List<uint> BitLst_ManDecoded, DPAuxPacket pkt)
        {
            string strManchester = "";
            try
            {
                // Decoding starts one byte width past the start sync, so the sync bits are never
                // read as data. Each step reads two raw bits, so a stop index of Length - 1 with
                // an odd remaining count can read past the end; the catch then keeps the bits
                // decoded so far.
                for (int i = iPktStBitIndex + Constants.BYTEWIDTH; i < iPktSpBitIndex; i = i + 2)
                {
                    strManchester = strbitList[i].ToString() + strbitList[i + 1].ToString();
                    // Pairs of "00" or "11" are not valid Manchester symbols and are dropped
                    // without an error, so the decoded count can fall short of the raw count.
                    // UpdateBitCountError shows that shortfall only when the count stops being a
                    // whole number of bytes.
                    if (strManchester == "01")
                        BitLst_ManDecoded.Add(0);
                    else if (strManchester == "10")
                        BitLst_ManDecoded.Add(1);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
        }

        /// <summary>
        /// Pack the bit list into 32 bit chunks of the pkt data object
        /// </summary>
        /// <param name="BitLst_ManDecoded">Bit list</param>
        /// <param name="pkt">AUX packet</param>
        private void Construct32Bits(List<uint> BitLst_ManDecoded, DPAuxPacket pkt)
        {
            try
            {
                int iBigBufferSize = BitLst_ManDecoded.Count / 32;
                uint data = 0;
                int iShiftBits = 31;
                for (int Count = 0; Count < iBigBufferSize; Count++)
                {
                    data = 0;
                    int iStartIndex = Count * 32;
                    int iEndIndex = iStartIndex + 32;
                    iShiftBits = 31;

                    for (int iSmallCount = iStartIndex; iSmallCount < iEndIndex; iSmallCount++)
                    {
                        // The first decoded bit lands in bit 31, so the words are built most
                        // significant bit first. For example, the bits 1,0,1 followed by 29 zeros
                        // give 0xA0000000.
                        data |= BitLst_ManDecoded[iSmallCount] << iShiftBits;
                        iShiftBits--;
                    }
                    pkt.AddDataChunk(data);
                }


                // A short tail is packed the same way from bit 31 down, so it is left-aligned and
                // zero padded. For example, 40 bits give one full word plus a word whose top 8
                // bits hold bits 32 to 39.
                int remainingBits = BitLst_ManDecoded.Count % 32;
                if (remainingBits > 0)
                {
                    data = 0;
                    int iStartIndex = BitLst_ManDecoded.Count - remainingBits;
                    int iEndIndex = BitLst_ManDecoded.Count - 1;
                    int iSmallCount = 0;
                    iShiftBits = 31;
                    for (iSmallCount = iStartIndex; iSmallCount <= iEndIndex; iSmallCount++)
                    {
                        data |= BitLst_ManDecoded[iSmallCount] << iShiftBits;
                        iShiftBits--;
                    }
                    pkt.AddDataChunk(data);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
        }



        /// <summary>
        /// Read json for dpcd meta data and EDID meta data and read data 
        /// </summary>
        public void GetDPCDMetaDetails()
        {
            try
            {
                // The static flag guards against a second load while one is in progress. The
                // finally block clears it again, so every new engine rereads both JSON files.
                if (IsMetaDataParse == false)
                {
                    IsMetaDataParse = true;
                    string fileName = FWAppObj.FWHost.AppDataFolder + "DPCDMetaData.json";
                    List<RegisterMetaData> metaData = null;
                    metaData = ReadJsonData(fileName, metaData);
                    this.HelperObj.UpdateManipFieldsMeta(metaData);
                    this.HelperObj.UpdateDPCDMetaDetails(metaData);

                    // metaData still holds the DPCD list when it is passed in. If CEAI2C.json is
                    // missing, ReadJsonData returns it unchanged and the DPCD metadata is applied
                    // again as EDID metadata.
                    fileName = FWAppObj.FWHost.AppDataFolder + "CEAI2C.json";
                    metaData = ReadJsonData(fileName, metaData);
                    if (metaData != null)
                    {
                        this.HelperObj.UpdateManipFieldsMeta(metaData);
                        this.HelperObj.UpdateEDIDMetaDetails(metaData);
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
            finally
            {
                IsMetaDataParse = false;
            }
        }

        /// <summary>
        /// Function to define Field/sub Field name from json data
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="fileName"></param>
        private void DefineFieldName(List<RegisterMetaData> ele, string fileName)
        {
            try
            {
                if (ele != null)
                {
                    string curr = "";
                    List<string> subfields = new List<string>();
                    using (StreamWriter Write = new StreamWriter(fileName))
                    {
                        for (int Count = 0; Count < ele.Count; Count++)
                        {
                            curr = ele[Count].FieldName;
                            curr = AddToFldLstList(curr, subfields, Write);

                            for (int Count1 = 0; Count1 < ele[Count].SubFields.Count; Count1++)
                            {
                                curr = ele[Count].SubFields[Count1].SubFieldName;
                                curr = AddToFldLstList(curr, subfields, Write);
                            }
                        }
                        Write.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
        }

        /// <summary>
        /// Function to add the field & sub field name in list 
        /// to eliminate the repetetive occurence
        /// </summary>
        /// <param name="curr"></param>
        /// <param name="subfields"></param>
        /// <param name="Write"></param>
        /// <returns></returns>
        private string AddToFldLstList(string curr, List<string> subfields, StreamWriter Write)
        {
            try
            {
                curr = Regex.Replace(curr, Helper.PayLoadExpression, "");
                curr = HelperObj.EnumUSHandling(curr);
                curr += ",";
                // The trailing comma is added before the duplicate check, so the names are
                // compared in their final written form.
                if (!subfields.Contains(curr))
                {
                    subfields.Add(curr);
                    Write.WriteLine(curr);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogger($"{MethodBase.GetCurrentMethod().Name} -> {e}");
            }
            return curr;
        }

        /// <summary>
        /// Read meta data from json config file
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="ele"></param>
        /// <returns></returns>
        private static List<RegisterMetaData> ReadJsonData(string FileName, 
            List<RegisterMetaData> ele)
        {
            if (File.Exists(FileName))
            {
                using (StreamReader r = File.OpenText(FileName))
                {
                    // JArray.Parse throws on malformed JSON or a top-level object. This method has
                    // no catch, so the exception reaches the caller's handler.
                    var jdata = JArray.Parse(r.ReadToEnd());

                    if (jdata != null)
                    {
                        ele = jdata.ToObject<List<RegisterMetaData>>();
                    }
                }
            }
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger,
                    "DP_AUX Json file is missing " + FileName,
                    DebLogIdentifier.DebLog_Error);
            return ele;
        }
    }

    public class PayloadData
    {
        public PayloadData()
        {
        }
    }
}
