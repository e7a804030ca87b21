/*
 * Collects CC-line capture bytes from DMA buffer frames, cuts them into message chunks by scanning
 * for a codeword bit pattern, and hands each chunk to a PD decode engine whose message lists feed
 * the logging and navigation methods. During streaming, each received frame goes to
 * AddCClineRawData, which appends its payload to m_RawDataList, or writes header and payload
 * straight to per-port files when raw decoding is disabled. DecodeCClineData then walks the list
 * from m_iChunkStInd and records where it stopped in m_iChunkStInd and m_iPrevMsgStartInd, so the
 * next call resumes there. A separate path matches parsed sniffer CSV rows against tester rows and
 * writes a pass/fail report. ResetMessageDetails clears the shared indices, engine lists and raw
 * data between captures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppFrameWork;
using System.IO;
using SelvaDex;
using NorveVo.AMS_validation;
using NorveVo;
using System.Diagnostics.Eventing.Reader;
using static DPAuxDecoder.uiDecodePanelAux;

namespace BeltaRex
{
    public class CClineStreamerData
    {
        #region "Events Declaration"
        /// <summary>
        /// Handler signature for NewCClinePktEvent; a handler receives one decoded message.
        /// </summary>
        public delegate void PushCcLinePktDelegate(PDMessage cclinePkt);

        /// <summary>
        /// Static, so a single subscriber list is shared by every instance, whatever its port.
        /// </summary>
        public static event PushCcLinePktDelegate NewCClinePktEvent = null;
        #endregion
        #region "PublicMembers"

        /// <summary>
        /// When no engine exists, a new empty list is returned on every read, so callers never get
        /// null and anything added to that fallback list is discarded.
        /// </summary>
        public List<PDMessage> TotalmsgList
        {
            get
            {
                if (objpdDecode != null)
                    return objpdDecode.m_TotalMessageList;
                else
                    return new List<PDMessage>();
            }
        }
        /// <summary>
        /// Per-message-type counts from the engine, with the same empty fallback as TotalmsgList
        /// when no engine exists.
        /// </summary>
        public Dictionary<MsgType, int> m_PDMsgCountDict
        {
            get
            {
                if (objpdDecode != null)
                    return objpdDecode.m_PDMessageType;
                else
                    return new Dictionary<MsgType, int>();
            }
        }

        #region "Macros"

        /// <summary>
        /// Zeroed by the constructor and by ResetMessageDetails.
        /// </summary>
        public int m_TotalPacketCount = 0;
        public double m_SampleRate = 0;
        public bool m_ErrorOccured = false;
        /// <summary>
        /// Incremented by AddCClineRawData for every rejected frame: frames of 8 bytes or fewer and
        /// frames whose count field is zero.
        /// </summary>
        public int m_ErrorCnt = 0;
        public int m_ErrorCntAllowed = 10;
        /// <summary>
        /// Counts frames longer than 8 bytes, including those with a zero count; it is printed in
        /// the instrumentation log and zeroed by ResetMessageDetails.
        /// </summary>
        public int m_BufferReadCnt = 0;
        public bool m_CodeWordExist = false;
        public int m_PacketCount = 0;
        /// <summary>
        /// Path read by ReadRawBytesFromFile; it must be set before that call.
        /// </summary>
        public string m_strCClineFilenamePD = "";
        /// <summary>
        /// CSV target for LogPDMessagesIntoCSV, which appends to it.
        /// </summary>
        public string m_strFileName = "";
        #endregion


        #region Enums

        /// <summary>
        /// Logging statues
        /// </summary>
        public LSADC_DataLogStatus LogStatus = LSADC_DataLogStatus.NONE;

        #endregion

        #region Objects
        /// <summary>
        /// Captured raw USB pd message
        /// </summary>
        public List<byte> m_RawDataList = null;
        /// <summary>
        /// PD decoding engin
        /// </summary>
        public NorveVo.PDmessageDecodeEngine objpdDecode = null;
        /// <summary>
        /// File logging engine
        /// </summary>
        public NorveVo.WritePacketDatatoFile_Decoder CCLineFilemanagementDecoder = null;
        /// <summary>
        /// Used only when DisableADC_CCLineRawDataDecode is set; it writes each frame's header and
        /// payload to the files chosen by UpdateRawDataEnum.
        /// </summary>
        public NorveVo.WritePacketDatatoFile_RawData CCLineFileManagementRawData = null;

        /// <summary>
        /// Receives chunks the engine flags for keeping, in multi-controller mode; otherwise those
        /// chunks go to CCLineFilemanagementDecoder.CCLineFileData.
        /// </summary>
        public CClinerawdata<PDMessageStSpCwInd> CCRawDataCollec = null;
        /// <summary>
        /// Sniffer result filelist
        /// </summary>
        public List<string[]> SnifferDetailsList = null;
        /// <summary>
        /// Tester Details list
        /// </summary>
        public List<string[]> BRIVATRATesterList = null;
        /// <summary>
        /// Holds the index value of codeword
        /// </summary>
        List<int> CodewordStartInd = null;
        #endregion

        #region DelegateObj

        public DelUpdateDGrid delUpdMsg = null;

        #endregion

        #endregion

        #region Privatemembers

        /// <summary>
        /// Chunk start index
        /// </summary>
        public int m_iChunkStInd = 0;
        /// <summary>
        /// Chunk Sp index
        /// </summary>
        public int m_iChunkSpInd = 0;

        /// <summary>
        /// Start index of the next chunk in m_RawDataList, set to the end index of the last matched
        /// codeword; it persists across DecodeCClineData calls, so a chunk can span several
        /// received buffers.
        /// </summary>
        public int m_iPrevMsgStartInd = 0;

        public bool m_bAddLastChunk = true;

        /// <summary>
        /// Set true whenever a frame carries data, and false when an empty frame arrives before any
        /// non-empty frame since the last decode.
        /// </summary>
        public bool m_bEnDecode = true;

        /// <summary>
        /// Counts non-empty frames since the last DecodeCClineData call, which zeroes it.
        /// </summary>
        public int m_iValidChunkCnt = 0;

        public bool m_bUpdateDGV = false;

        /// <summary>
        /// Zeroed by ResetMessageDetails.
        /// </summary>
        public int m_iMsgIndex = 0;

        /// <summary>
        /// Zeroed by the constructor and by ResetMsgCount.
        /// </summary>
        private int m_iMsgCnt = 0;

        /// <summary>
        /// Chooses the raw-data file targets, is passed to the decode engine, and is stamped on
        /// each chunk as a byte.
        /// </summary>
        private int m_iPortIndex = 0;

        private int iMessageInd = 0;

        private int iMsgIdInd = 0;

        /// <summary>
        /// Set by ExtractSnifferHeaderIndex to the sniffer column whose header contains "Duration";
        /// ValidationResults reads the sniffer duration from this column.
        /// </summary>
        private int DataRoleInd = 0;

        /// <summary>
        /// Set by ExtractSnifferHeaderIndex to the sniffer column whose header contains "Delta";
        /// ValidationResults reads the sniffer delta from this column.
        /// </summary>
        private int PowerRoleInd = 0;

        /// <summary>
        /// Sniffer column whose header is exactly "Data"; SplitHeaderAndData reads the combined
        /// header and data cell from it.
        /// </summary>
        private int DataInd = 0;

        private int MsgTypeInd = 0;

        /// <summary>
        /// Payload file target for the raw-data writer, chosen by port in UpdateRawDataEnum.
        /// </summary>
        private PacketDataFileRaWData CurrentRawDataFile;

        /// <summary>
        /// File target for the 12-byte frame headers, chosen together with CurrentRawDataFile.
        /// </summary>
        private PacketDataFileRaWData CurrentHeaderDataFile;

        /// <summary>
        /// Message categories that packet navigation returns; while null, GetNextPacket returns
        /// nothing.
        /// </summary>
        private List<MsgCatagory> m_FilterData = null;

        /// <summary>
        /// Cursor shared by GetNextPacket and GetPreviousPacket, so a call to one moves the
        /// starting point of the other.
        /// </summary>
        int m_CurrentPktIndex = 0;


        #endregion

        #region "Function"

        /// <summary>
        /// The default port 0 maps to the same files as port 1 in UpdateRawDataEnum, and the engine
        /// is built with the same index.
        /// </summary>
        public CClineStreamerData(int iPortInd = 0)
        {
            m_iPortIndex = iPortInd;
            // Must come after the port is stored, because the file targets are chosen from
            // m_iPortIndex.
            UpdateRawDataEnum();
            m_iMsgCnt = 0;
            m_ErrorOccured = false;
            m_ErrorCnt = 0;
            LogStatus = LSADC_DataLogStatus.NONE;
            m_RawDataList = new List<byte>();
            CodewordStartInd = new List<int>();
            SnifferDetailsList = new List<string[]>();
            BRIVATRATesterList = new List<string[]>();
            m_TotalPacketCount = 0;
            #region PdDecode
            // Each instance owns its own engine, so message lists and counts are kept separately
            // per port.
            objpdDecode = new NorveVo.PDmessageDecodeEngine(m_iPortIndex);
            CCLineFilemanagementDecoder = new WritePacketDatatoFile_Decoder();
            CCLineFileManagementRawData = new WritePacketDatatoFile_RawData();
            CCRawDataCollec = new CClinerawdata<PDMessageStSpCwInd>();

            #endregion
        }

        /// <summary>
        /// Clears only m_iMsgCnt; raw data, indices and engine lists are left as they are.
        /// </summary>
        public void ResetMsgCount()
        {
            m_iMsgCnt = 0;
        }

        /// <summary>
        /// To add the data into local collection while streaming
        /// </summary>
        /// <param name="chDataArr">Local buffer collection</param>
        /// <returns>Success/Failure</returns>
        public bool AddCClineRawData(byte[] chDataArr)
        {
            bool bRet = true;
            try
            {

                //For getting data present in buffer 0
                int iBufferCnt = 0;
                if (chDataArr.Length > 8)
                {
                    //Get Buffer length
                    iBufferCnt = chDataArr[0];
                    // The count is little-endian in the first two bytes; for example, bytes 0x34
                    // 0x12 give 0x1234, or 4660 payload bytes.
                    iBufferCnt |= chDataArr[1] << 8;
                    m_BufferReadCnt++;
                    // Byte[0] & Byte[1] contains the packet count
                    // 12 bytes has to be reduced from the load as currenttimestamp(8 bytes) & containes valid data header contains 4 bytes 
                    if (iBufferCnt > 0)
                    {
                        m_bEnDecode = true;
                        m_iValidChunkCnt++;
                        // Payload starts after the 12-byte header described above.
                        int iHeaderIndex = 0x00C;
                        // Clipping keeps the copy inside the buffer size less the header; with a
                        // 1036-byte buffer, a declared count of 2000 becomes 1024.
                        int iBufferSize = (int)PD_Controller.EthernetCommunication.m_databuffersize - iHeaderIndex;
                        if (iBufferCnt > iBufferSize)
                            iBufferCnt = iBufferSize;
                        //Get the dma buffer data
                        for (int i = iHeaderIndex; i < (iBufferCnt + iHeaderIndex); i++)
                        {
                            // Bytes accumulate across calls until a decode consumes them or the
                            // list is cleared.
                            m_RawDataList.Add(chDataArr[i]);
                        }
                        // In this mode the frame goes straight to the per-port files and is not
                        // decoded.
                        if (FWAppObj.FWHost.DisableADC_CCLineRawDataDecode)
                        {
                            // Frames of 9 to 11 bytes leave the tail of this header zero.
                            byte[] dataHeader = new byte[12];

                            if (chDataArr.Length >= 12)
                                Array.Copy(chDataArr, 0, dataHeader, 0, 12);


                            CCLineFileManagementRawData.WritedatatoFile(CurrentHeaderDataFile,dataHeader);
                            CCLineFileManagementRawData.WritedatatoFile(CurrentRawDataFile, m_RawDataList.ToArray());

                            // Clearing here keeps the same bytes from being written again with the
                            // next frame and leaves fewer than 10 bytes, so DecodeCClineData
                            // returns false.
                            m_RawDataList.Clear();
                        }


                        if (iBufferCnt == 0)
                        {
                            LogStatus = LSADC_DataLogStatus.INVALID_DMA_BufferCnt;
                            bRet = false;
                        }

                    }
                    else
                    {
                        //Indicates next buffer is empty
                        if(m_iValidChunkCnt == 0)
                        {
                            // Decoding stays enabled if any earlier frame since the last decode
                            // carried data.
                            m_bEnDecode = false;
                        }
                        
                        // An empty frame counts as an error even when earlier frames were valid.
                        m_ErrorCnt++;
                        LogStatus = LSADC_DataLogStatus.INVALID_DMA_BufferCnt;
                        bRet = false;
                    }
                }
                else
                {
                    m_ErrorCnt++;
                    LogStatus = LSADC_DataLogStatus.INVALID_DMA_BufferCnt;
                    bRet = false;
                }

                // Static switch on the engine; when set, each non-empty frame is dumped as hex,
                // header included, capped at its first 1024 bytes.
                if (PDmessageDecodeEngine.m_LogBMCDecoded)
                {
                    if (iBufferCnt > 0)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : Buffer Count = " + iBufferCnt.ToString() +
                            "  - DMA Read Index = " + m_BufferReadCnt.ToString());
                        int iPrintCnt = 1024;
                        if (chDataArr.Length < 1024)
                            iPrintCnt = chDataArr.Length;
                        string strInstMsg = "";
                        for (int i = 0; i < iPrintCnt; i++)
                        {
                            // Each byte is printed as two hex digits and a space; for example,
                            // 0x0A becomes "0A ".
                            strInstMsg += chDataArr[i].ToString("X").PadLeft(2, '0') + " ";
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "Raw Data List-- " + strInstMsg);
                    }
                }
            }
            catch (Exception excep)
            {
                // The exception is logged and bRet is returned as it stood, so a failure while
                // copying a non-empty frame still returns true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : AddCClineRawData()" + excep);
            }
            return bRet;
        }

        /// <summary>
        /// Select the right packet index for logging based on port index selcted
        /// </summary>
        private void UpdateRawDataEnum()
        {
            // Port 2 selects the PD2 files; every other value, including 0 and 1, selects the PD1
            // files.
            switch (m_iPortIndex)
            {
                case 1:
                    CurrentRawDataFile = PacketDataFileRaWData.PACKET_RAW_DATA_CcLine_PD1;
                    CurrentHeaderDataFile = PacketDataFileRaWData.PACKET_RAW_DATA_CcLine_PD1Header;
                    break;
                case 2:
                    CurrentRawDataFile = PacketDataFileRaWData.PACKET_RAW_DATA_CcLine_PD2;
                    CurrentHeaderDataFile = PacketDataFileRaWData.PACKET_RAW_DATA_CcLine_PD2Header;
                    break;
                default:
                    CurrentRawDataFile = PacketDataFileRaWData.PACKET_RAW_DATA_CcLine_PD1;
                    CurrentHeaderDataFile = PacketDataFileRaWData.PACKET_RAW_DATA_CcLine_PD1Header;
                    break;
            }
        }
        
        /// <summary>
        /// Write raw bytes are file
        /// </summary>
        public void WriteRawBytesToFile()
        {
            try
            {
                // Passes the call to the decoder's file writer; any exception is logged and not
                // rethrown.
                CCLineFilemanagementDecoder.WriteEnddatatoFile();
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : WriteRawBytesToFile() - PSMessages" + excep);
            }
        }


        /// <summary>
        /// Reading the raw bytes to list
        /// </summary>
        /// <returns>Success/Failure</returns>
        public bool ReadRawBytesFromFile()
        {
            BinaryReader binReader = null;
            bool bSuccess = false;
            try
            {
                // Bytes are appended to whatever m_RawDataList already holds; they do not replace
                // it.
                binReader = new BinaryReader(new FileStream(m_strCClineFilenamePD, FileMode.Open, FileAccess.Read));
                // Reads one byte per iteration until the stream position reaches its length.
                while (binReader.BaseStream.Position < binReader.BaseStream.Length)
                {
                    m_RawDataList.Add(binReader.ReadByte());

                }
                binReader.Close();
                // Success depends on the list as a whole, so an empty file still returns true when
                // earlier data is present.
                if (m_RawDataList.Count > 0)
                    bSuccess = true;
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : ReadRawBytesFromFile()" + excep);
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Decode the CClineStreamer Data for each chunk
        /// </summary>
        /// <returns></returns>
        public bool DecodeCClineData()
        {
            bool bRet = true;
            m_ErrorOccured = false;
            try
            {
                // Zeroing here restarts the check AddCClineRawData uses to decide m_bEnDecode.
                m_iValidChunkCnt = 0;
                // With fewer than 10 bytes the method returns false without touching any index or
                // starting the aux decoder.
                if (m_RawDataList.Count < 10)
                {
                    bRet = false;
                    return bRet;
                }
                bool bisValidCodeWordFound = false;
                CClinerawdata<PDMessageStSpCwInd> tempPdInfo = new CClinerawdata<PDMessageStSpCwInd>();
                int minSize = 10;

                byte prevData = m_RawDataList[m_iChunkStInd];
                int iCount = 0;
                int iPaddedZeroIndex = 0;
                // The scan runs to the current end of the list; bytes after the last match stay in
                // the list, and because m_iChunkStInd points at them, the next call scans them
                // again.
                m_iChunkSpInd = m_RawDataList.Count;
                bool bExtract = false;
                if (bExtract)
                {
                    // Search the data from CC line whether it contains any combination like 0xFF 0xFF <DMACPLus>                    
                    for (int i = m_iChunkStInd; i < m_iChunkSpInd; i++)
                    {
                        if ((m_RawDataList[i] == prevData && prevData > 0x00 && prevData < 0xff))
                        {
                            iCount++;
                        }
                        else
                        {
                            if (iCount >= minSize)
                            {
                                int iPaddedZero = (i - iCount - 2);
                                if (iPaddedZero < 0)
                                    iPaddedZero = 0;
                                iPaddedZeroIndex = iPaddedZero;
                            }
                            iCount = 0;
                            prevData = m_RawDataList[i];
                        }
                    }
                    int iPServDataSize = iPaddedZeroIndex + 300;
                    if (iPServDataSize >= m_RawDataList.Count)
                        iPServDataSize = m_RawDataList.Count - 1;
                }
                else
                {
                    // Resumes at m_iChunkStInd, so bytes already cut into chunks by earlier calls
                    // are not scanned again.
                    for (int i = m_iChunkStInd; i < m_iChunkSpInd; i++)
                    {
                        // Only a 0xFF byte can start a codeword test.
                        if (m_RawDataList[i] == 0xFF)
                        {
                            // Needs a byte before i, for the window below, and enough bytes after
                            // it to reach the end of the expected codeword-to-timestamp span.
                            if ((i > 0) & (i + (int)UsbPDHelper.iExpLen_CW_to_EndofTimestamp) < m_iChunkSpInd)
                            {
                                //check for codeword
                                string combined_string_decoder = "011111111111111110";
                                // Bit pattern that must appear somewhere inside the 32-bit window
                                // built below.
                                String colatedstring = "";
                                int iPreamble = 2;
                                int iCRCOffset = 16;
                                int iSOPOffset = 8;
                                int iEOPOffset = 4;
                                // add byte[i-1]+byte[i]+byte[i+1]+byte[i+2]
                                uint uiSecondByte = 0;
                                uint uiPreByteAfterSop = 0;
                                uint uiCurBytAfterSop = 0;
                                // Reverse all pre_SOP* bytes
                                uiSecondByte = HelperC2Lib.ReverseNumber(m_RawDataList[i - 1], 8);
                                uiPreByteAfterSop = HelperC2Lib.ReverseNumber(m_RawDataList[i + 1], 8);
                                uiCurBytAfterSop = HelperC2Lib.ReverseNumber(m_RawDataList[i + 2], 8);
                                // Each value becomes exactly 8 binary digits, so the window is
                                // always a 32-character string; for example, 5 becomes "00000101".
                                colatedstring += Convert.ToString((int)uiSecondByte, 2).PadLeft(8, '0');
                                colatedstring += Convert.ToString((int)m_RawDataList[i], 2).PadLeft(8, '0');
                                colatedstring += Convert.ToString((int)uiPreByteAfterSop, 2).PadLeft(8, '0');
                                colatedstring += Convert.ToString((int)uiCurBytAfterSop, 2).PadLeft(8, '0');

                                // The pattern may start at any bit offset in the window, not only
                                // on a byte boundary.
                                if (colatedstring.Contains(combined_string_decoder))
                                {
                                    // The chunk end lies a fixed 2 + 16 + 8 + 4 = 30 bytes past
                                    // the 0xFF; for i = 140, iEOP = 170.
                                    int iEOP = i + iPreamble + iCRCOffset + iSOPOffset + iEOPOffset;
                                    // This flag is local, so it resets on every call; only the
                                    // second and later matches in a call must end past
                                    // m_iPrevMsgStartInd.
                                    if (bisValidCodeWordFound)
                                    {
                                        if (iEOP - m_iPrevMsgStartInd > 0)
                                        {
                                            // The constructor gets the offset of the byte before
                                            // the 0xFF, measured from the chunk start; with
                                            // m_iPrevMsgStartInd = 100 and i = 140 that is 39.
                                            PDMessageStSpCwInd CurrentSt = new PDMessageStSpCwInd(i - 1 - m_iPrevMsgStartInd);
                                            // The chunk runs from the end of the previous match to
                                            // 30 bytes past this 0xFF, so each chunk carries the
                                            // bytes between codewords plus its own codeword span.
                                            CurrentSt.Rawdatalst.AddRange(UsbPDHelper.GetRawbytes(m_iPrevMsgStartInd, iEOP, m_RawDataList));
                                            CurrentSt.iPortInd = (byte)m_iPortIndex;
                                            tempPdInfo.Add(CurrentSt);
                                            // Records the resume point for the next call, so
                                            // consumed bytes are not cut again.
                                            m_iChunkStInd = iEOP;
                                        }
                                    }
                                    else
                                    {
                                        PDMessageStSpCwInd CurrentSt = new PDMessageStSpCwInd(i - 1 - m_iPrevMsgStartInd);
                                        CurrentSt.Rawdatalst.AddRange(UsbPDHelper.GetRawbytes(m_iPrevMsgStartInd, iEOP, m_RawDataList));
                                        bisValidCodeWordFound = true;
                                        CurrentSt.iPortInd = (byte)m_iPortIndex;
                                        tempPdInfo.Add(CurrentSt);
                                        m_iChunkStInd = iEOP;
                                    }

                                    // The next chunk starts where this one ended, which leaves no
                                    // gap between consecutive chunks.
                                    m_iPrevMsgStartInd = iEOP;
                                    // With the loop's increment, scanning continues at iEOP + 1,
                                    // so bytes inside the 30-byte span are never tested as
                                    // codewords.
                                    i = iEOP;

                                }
                            }
                        }
                    }
                }


                // Unless the host is in the A1300 register read mode, the aux decoder is started
                // and its license state refreshed before any chunk is decoded; DecodeEnd below
                // runs in both modes.
                if (FWAppObj.FWHost.AppReadmode != AppRegReadMode.A1300_REGISTER_READ_MODE)
                {
                    //For Dpaux Decode
                    objpdDecode.AuxDecodeEngine.DecodeStart();
                    objpdDecode.DPAUXLicenseState = UsbPDHelper.LicenseInfo.GetLicenseStatus(C2_hardwareLicense.C2_HARDWARELICENSE_DPDECODE);
                    // Cleared once per call, before any chunk of this batch is decoded.
                    objpdDecode.DPFailStatusUpdated = false;
                }

                for (int k = 0; k < tempPdInfo.Count; k++)
                {
                    {
                        bool bApplayDataVerify = true;

                        if ((tempPdInfo[k].Rawdatalst.Count > 35) && (tempPdInfo[k].Rawdatalst.Count < 50))
                            if (tempPdInfo[k].iCodeWordIndex <= 6)
                                bApplayDataVerify = false;


                        bool bAddAssertionMsg = false;

                        // The engine decodes the chunk and adds to its own message lists; the out
                        // flag says whether the chunk should also be kept.
                        objpdDecode.DecodeCClineInfo(tempPdInfo[k], out bAddAssertionMsg);


                        if (bAddAssertionMsg)
                        {
                            // Kept chunks go to this instance's collection in multi-controller
                            // mode, and to the decoder file writer's list otherwise.
                            if (FWAppObj.FWHost.IsMultiControllerMode)
                            {
                                CCRawDataCollec.Add(tempPdInfo[k]);
                            }
                            else
                            {
                                CCLineFilemanagementDecoder.CCLineFileData.Add(tempPdInfo[k]);
                            }
                        }
                    }
                }

                // Skipped when an exception leaves the try block earlier.
                objpdDecode.AuxDecodeEngine.DecodeEnd();

            }
            catch (Exception excep)
            {
                // The exception is logged and bRet stays true, so only the short-list case above
                // reports false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : DecodeCClineData()" + excep);
            }
            return bRet;
        }

        /// <summary>
        /// Detect the RP value of source from CCline data
        /// </summary>
        /// <param name="strTimeStampBits"></param>
        /// <param name="strCodeWord"></param>
        private void GetFPGA_RpDetection(ref uint uiStartRpVolt, ref uint uiStopRpVolt, ref uint uiStartRp, ref uint uiStopRp, string strTimeStampBits, string strCodeWord)
        {
            // Finds the codeword in the bit string, then reads two Rp/voltage pairs at fixed
            // distances from it; when too few characters remain, the ref values keep what the
            // caller passed.
            try
            {
                //Get the codeword position
                int iCodeWordPosition = strTimeStampBits.IndexOf(strCodeWord);
                //64bits in between
                int iBitsBetween = 64;
                //header 1byte
                int iHeaderByteCnt = 7;
                // two hex rd1st_volt
                int iReadVoltBits = 16;
                // two hex area
                int iTwoHexValueBits = 8;
                // Skip between the first Rp field and the first voltage field.
                int iRreportValueBits = 8;

                // 9hexa remaining 
                int iReadStopVoltBits = 16;
                //two hex area
                int iReadStopRpBits = 16;
                // 64 + 16 + 16 + 16 = 112 characters must remain after the codeword position.
                int iTotalBits = iBitsBetween + iReadVoltBits + iReadStopVoltBits + iReadStopVoltBits;
                if ((strTimeStampBits.Length - iCodeWordPosition) >= iTotalBits)
                {
                    //Read the 1st read value
                    int iReadIndex = (2 * iCodeWordPosition) + strCodeWord.Length + (2 * iBitsBetween);
                    string strRp = strTimeStampBits.Substring(iReadIndex, iTwoHexValueBits);
                    //Move to next value
                    iReadIndex = (2 * iCodeWordPosition) + strCodeWord.Length + (2 * iBitsBetween) + iTwoHexValueBits + iRreportValueBits;
                    string strRpVlt = strTimeStampBits.Substring(iReadIndex, iReadVoltBits);
                    // Only the leading 12 of the 16 voltage bits are kept.
                    strRpVlt = strRpVlt.Substring(0, 12);
                    // Read the 2nd Volt value
                    string strCRp = strTimeStampBits.Substring(iReadIndex + iReadVoltBits + iTwoHexValueBits, iTwoHexValueBits);
                    //Read the 2nd Rp and Volt values
                    string strCRpVlt = strTimeStampBits.Substring(iReadIndex + iReadVoltBits + iReadStopRpBits, iReadStopVoltBits);
                    strCRpVlt = strCRpVlt.Substring(0, 12);

                    // The bit strings are parsed in base 2, then passed through ReverseNumber with
                    // a width of 12 for voltages and 8 for Rp values.
                    uiStartRpVolt = Convert.ToUInt16(strRpVlt, 2);
                    uiStopRpVolt = Convert.ToUInt16(strCRpVlt, 2);
                    uiStartRpVolt = HelperC2Lib.ReverseNumber(uiStartRpVolt, 12);
                    uiStopRpVolt = HelperC2Lib.ReverseNumber(uiStopRpVolt, 12);

                    uiStartRp = Convert.ToUInt16(strRp, 2);
                    uiStopRp = Convert.ToUInt16(strCRp, 2);
                    uiStartRp = HelperC2Lib.ReverseNumber(uiStartRp, 8);
                    uiStopRp = HelperC2Lib.ReverseNumber(uiStopRp, 8);
                }

            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : GetFPGA_RpDetection() - " + excep);
            }
        }
        /// <summary>
        /// Log in CSV file
        /// </summary>
        /// <param name="strTestCaseName"></param>
        public void LogPDMessagesIntoCSV(string strTestCaseName = "")
        {
            try
            {
                // Opens in append mode with the windows-1250 code page, so repeated calls add to
                // the same file.
                using (StreamWriter outputFile = new StreamWriter(m_strFileName, true, Encoding.GetEncoding("windows-1250")))
                {
                    // The test case name is written first on every call, as a blank line when no
                    // name is given.
                    outputFile.WriteLine(strTestCaseName);
                    // The writer is buffered, so this length is the file's size before the call,
                    // and the column header goes only into a new or empty file.
                    FileInfo f = new FileInfo(m_strFileName);
                    if (f.Length <= 0)
                        outputFile.WriteLine("Msg id,Message,Data Role,Power Role,Sender,Message Type,Message Header,Data,TimeStamp start,TimeStamp Stop,Time Diff,Delta,Report Errors,Time Difference(No Conversion),Delta(No Conversion)");
                    double prevStopTime = 0;
                    double dTimeDiff = 0;
                    for (int i = 0; i < objpdDecode.m_MsgList.Count; i++)
                    {
                        string strMessageId = objpdDecode.m_MsgList[i].msgID.ToString();
                        string strMessage = objpdDecode.m_MsgList[i].sopType.DeclaredName();
                        string strMessageDataRole = objpdDecode.m_MsgList[i].msgDataRole.DeclaredName();
                        string strMessagePowerRole = objpdDecode.m_MsgList[i].msgPwrRole.DeclaredName();
                        // Rows are marked "  <D" unless the message is flagged as a tester
                        // message, which is marked ">T".
                        string strSender = "  <D";
                        if (objpdDecode.m_MsgList[i].IsTesterMsg)
                            strSender = ">T";
                        string strType = objpdDecode.m_MsgList[i].msgType.DeclaredName();
                        string strHeader = objpdDecode.m_MsgList[i].Header.ToString("X").PadLeft(4, '0');
                        // Raw stop-minus-start value, left without unit formatting.
                        string strMsgDuration = (objpdDecode.m_MsgList[i].dStopTime - objpdDecode.m_MsgList[i].dStartTime).ToString();
                        string strTimeStampStart = HelperC2Lib.FormatTime(objpdDecode.m_MsgList[i].dStartTime, Units.Micro);
                        string strTimeStampStop = HelperC2Lib.FormatTime(objpdDecode.m_MsgList[i].dStopTime, Units.Micro);
                        string strTimeDiff = HelperC2Lib.FormatTime((objpdDecode.m_MsgList[i].dStopTime - objpdDecode.m_MsgList[i].dStartTime), Units.Micro);
                        string strData = "";
                        string strPDO3 = "";
                        string strPDO2 = "";
                        string strPDO1 = "";
                        string strPDO0 = "";
                        string dataHex;

                        // PDO bytes are taken four at a time; bytes beyond a multiple of four are
                        // not printed.
                        int ilstCnt = objpdDecode.m_MsgList[i].PdoByteList.Count;
                        int byteCnt = ilstCnt / 4;
                        int remBytes = ilstCnt % 4;
                        int ind;
                        for (int j = 0; j < byteCnt; j++)
                        {
                            ind = j * 4;
                            strPDO3 = objpdDecode.m_MsgList[i].PdoByteList[ind + 3].ToString("X").PadLeft(2, '0');
                            strPDO2 = objpdDecode.m_MsgList[i].PdoByteList[ind + 2].ToString("X").PadLeft(2, '0');
                            strPDO1 = objpdDecode.m_MsgList[i].PdoByteList[ind + 1].ToString("X").PadLeft(2, '0');
                            strPDO0 = objpdDecode.m_MsgList[i].PdoByteList[ind].ToString("X").PadLeft(2, '0');
                            // Each group is printed most significant byte first; bytes 01 02 03 04
                            // become "0x04030201".
                            dataHex = strPDO3 + strPDO2 + strPDO1 + strPDO0;
                            strData += "0x" + dataHex + " ";
                        }
                        dataHex = "";

                        // GetError's text fills the "Report Errors" column.
                        string strTimeDiffNoConvert = objpdDecode.m_MsgList[i].GetError();
                        //Calculate the time diff
                        if (i == 0)
                        {
                            // The first message has no predecessor, so its gap stays 0.
                            prevStopTime = objpdDecode.m_MsgList[i].dStopTime;
                        }
                        else
                        {
                            // Gap from the previous message's stop to this message's start; a
                            // previous stop of 120.5 and a start of 130.0 give 9.5.
                            dTimeDiff = objpdDecode.m_MsgList[i].dStartTime - prevStopTime;
                            prevStopTime = objpdDecode.m_MsgList[i].dStopTime;
                        }
                        string strTimeDiffNoConv = dTimeDiff.ToString();
                        string strDelta1 = HelperC2Lib.FormatTime(dTimeDiff, Units.Micro);

                        // Columns follow the header order; the last three hold GetError's text,
                        // the raw duration and the raw gap.
                        outputFile.WriteLine(strMessageId + "," + strMessage + "," + strMessageDataRole + "," + strMessagePowerRole + "," + strSender + "," + strType + "," + strHeader + "," + strData +
                            "," + strTimeStampStart + "," + strTimeStampStop + "," + strTimeDiff + "," + strDelta1 + "," + strTimeDiffNoConvert + "," + strMsgDuration + "," + strTimeDiffNoConv);

                    }
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : LogPDMessageIntoCSV() - " + excep);
            }
        }

        public void ExtractSnifferHeaderIndex()
        {
            try
            {
                // Row 0 is taken as the header row; an empty list throws, and the exception is
                // logged.
                string[] head = SnifferDetailsList[0];
                bool DataFound = false;
                bool MessageFound = false;
                bool DataRoleFound = false;
                bool PowerRoleFound = false;
                bool bDataFound = false;
                bool bTimeFound = false;
                bool bDeltaF = false;
                for (int i = 0; i < head.Length; i++)
                {
                    // A column named exactly "Data" is not checked for the other names; if several
                    // headers match a name, the last one wins.
                    if (head[i] == "Data" )
                    {
                        DataInd = i;
                        bDataFound = true;
                    }
                    else if (head[i].Contains("Duration"))
                    {
                        DataRoleInd = i;
                        bTimeFound = true;
                    }
                    else if (head[i].Contains("Delta"))
                    {
                        PowerRoleInd = i;
                        bDeltaF = true;
                    }
                    // The report is written as soon as all three columns are found; if any is
                    // missing, no report is produced.
                    if (bDataFound && bTimeFound && bDeltaF)
                    {
                        ValidationResults();
                        break;
                    }
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : ExtractIndex() - " + excep);
            }
        }

        public bool PDOValidation(string strSnifferData, string strTesterData, out string strErrDesc)
        {
            bool bRet = false;
            strErrDesc = "";
            try
            {
                // Two empty strings count as a match.
                if (strSnifferData.Length == 0 & strTesterData.Length == 0)
                    return true;

                // strip off 0X prefixes
                string[] sepStr = new string[] { "0X" };
                // Uppercasing first lets the split catch both "0x" and "0X"; "0x0001 0x12ab"
                // yields "0001 " and "12AB", which are trimmed below.
                string[] snifferdata = strSnifferData.ToUpper().Split(sepStr, StringSplitOptions.RemoveEmptyEntries);
                string[] testerdata = strTesterData.ToUpper().Split(sepStr, StringSplitOptions.RemoveEmptyEntries);
                int iEndInd;
                // Only as many words as the shorter side holds are compared, so extra words on
                // either side are ignored, and one empty side with the other non-empty returns
                // false.
                if (snifferdata.Count() < testerdata.Count())
                    iEndInd = snifferdata.Count();
                else
                    iEndInd = testerdata.Count();

                uint uiSniffer = 0;
                uint uiTester = 0;
                string strSnifferD = "";
                string strTesterD = "";
                bool bIsReverseReq = false;
                int iDataInd = 0;
                while (iDataInd < iEndInd)
                {
                    strSnifferD = snifferdata[iDataInd].Trim();
                    strTesterD = testerdata[iDataInd].Trim();
                    // A word that is not valid hex throws; the exception is logged and the result
                    // so far is returned, which is true only if earlier words matched.
                    uiSniffer = Convert.ToUInt32(strSnifferD, 16);
                    uiTester = Convert.ToUInt32(strTesterD, 16);

                    //strip off '0'
                    for (int i = 0; i < strTesterD.Length; i++)
                    {
                        if (strTesterD[i] != '0')
                        {
                            break;
                        }
                        else
                        {
                            strTesterD.Remove(i, 1);
                        }
                    }

                    // The first unequal word ends the comparison with false; words are compared as
                    // numbers, so "0001" equals "1".
                    if (uiSniffer != uiTester)
                    {
                        bRet = false;
                        return bRet;
                    }
                    else
                    {
                        bRet = true;
                        iDataInd++;
                    }
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : DataValidation() - " + excep);
            }
            return bRet;
        }

        public void ValidationResults()
        {
            try
            {
                // The file name takes the current local time with '/' and ':' replaced; the format
                // depends on the current culture and may contain spaces.
                string timeA = DateTime.Now.ToString();
                timeA = timeA.Replace('/', '_');
                timeA = timeA.Replace(':', '_');
                string tempFile = "PDC2_PktStreaming_ValidationResult" + timeA + ".csv";
                string path = @"C:\Temp\USB_PD\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                tempFile = path + tempFile;
                
                int iTotCnt;
                int iPassCnt = 0;
                double dDelta = 0;
                double dNewDelta = 0;
                bool bHeaderFlag = false;
                bool bDataFlag = false;
                bool bMessageFlag = false;
                bool bValidateDone = false;
                string[] headerAndData;
                string BrivatraHeader = "";
                string BrivatraData = "";
                string StrData = "";
                string StrHeader = "";
                string ErrDesc = "";
                double dDuration_Converted = 0;
                double dDuration_NotConverted = 0;
                string strHeader = "";
                int ind = 0;
                // Tester rows whose column 6 is "0000" are removed; ind is stepped back so the row
                // that slides into the freed slot is checked too.
                for (; ind < BRIVATRATesterList.Count; ind++)
                {
                    strHeader = BRIVATRATesterList[ind][6];
                    if (strHeader == "0000")
                    {
                        BRIVATRATesterList.Remove(BRIVATRATesterList[ind]);
                        ind--;
                    }
                }
                using (StreamWriter outputFile = new StreamWriter(tempFile, false, Encoding.GetEncoding("windows-1250")))
                {
                    outputFile.WriteLine("SnifferHeader,SnifferData,TesterHeader,TesterData,HeaderPass,DataPass,Delta Difference,Duration Difference");
                    iTotCnt = BRIVATRATesterList.Count;
                    // Only as many rows as the shorter list holds are compared.
                    if (SnifferDetailsList.Count < BRIVATRATesterList.Count)
                    {
                        iTotCnt = SnifferDetailsList.Count;
                    }
                    // Starting at 1 skips row 0 of both lists, the header rows.
                    for (int i = 1; i < iTotCnt; i++)                        
                    {                        
                        headerAndData = SplitHeaderAndData(i);
                        StrHeader = headerAndData[0];
                        StrData = headerAndData[1];
                        double dCurDuration = 0;
                        double dTpDuration = 0;
                        // Tester column 14 feeds dTpDuration and column 13 feeds dCurDuration; a
                        // value that fails to parse leaves 0.
                        string strDuration = BRIVATRATesterList[i][14];
                        string strTpDuration = BRIVATRATesterList[i][13];
                        double.TryParse(strDuration, out dTpDuration);
                        double.TryParse(strTpDuration, out dCurDuration);
                        string strDelta = SnifferDetailsList[i][PowerRoleInd];
                        string strCurDuration = SnifferDetailsList[i][DataRoleInd];
                        // The sniffer values are scaled by 1e-6 before comparison; 250 becomes
                        // 0.00025.
                        double.TryParse(strDelta, out dDelta);
                        double.TryParse(strCurDuration, out dNewDelta);
                        dDelta = dDelta * 0.000001;
                        dNewDelta = dNewDelta * 0.000001;

                        // Max minus min is the absolute difference; 0.00025 against 0.0003 gives
                        // 0.00005.
                        dDuration_Converted = System.Math.Max(dDelta,dTpDuration) - System.Math.Min(dDelta, dTpDuration);
                        dDuration_NotConverted = System.Math.Max(dNewDelta, dCurDuration) - System.Math.Min(dNewDelta, dCurDuration);

                        BrivatraHeader = BRIVATRATesterList[i][6];
                        BrivatraData = BRIVATRATesterList[i][7];
                        // Data is compared word by word as numbers, while the header must match as
                        // an exact string.
                        bDataFlag = PDOValidation(StrData, BrivatraData, out ErrDesc);
                        if (StrHeader == BrivatraHeader)
                        {
                            bHeaderFlag = true;
                        }
                        else
                        {
                            bHeaderFlag = false;
                        }
                        // A row passes only when both header and data match.
                        if ((bDataFlag) && (bHeaderFlag))
                        {
                            iPassCnt++;
                        }

                        outputFile.WriteLine(StrHeader + "," + StrData + "," + BrivatraHeader + "," + BrivatraData + "," + bHeaderFlag.ToString() + "," + bDataFlag.ToString() + "," + dDuration_Converted.ToString() + "," + dDuration_NotConverted.ToString());
                    }
                    
                    // The totals use the full list counts after filtering, while the fail count
                    // uses the number of rows actually compared.
                    outputFile.WriteLine("Total Count(Tester)," + BRIVATRATesterList.Count.ToString());
                    outputFile.WriteLine("Total Count(Sniffer)," + SnifferDetailsList.Count.ToString());
                    outputFile.WriteLine("Pass Count," + iPassCnt.ToString());
                    outputFile.WriteLine("Fail Count," + (iTotCnt - iPassCnt).ToString());
                    
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : FinalResults() - " + excep);
            }
        }

        public string[] SplitHeaderAndData(int index)
        {
            string[] arrayT = new string[2] { "", "" };
            try
            {
                // For "0x1A2B 0x0000012C" the header is "1A2B" and the data is "0x0000012C"; a
                // cell without a lowercase "0x" returns two empty strings.
                string strData = SnifferDetailsList[index][DataInd];
                if (strData.Contains("0x"))
                {
                    // Drops the first two characters, whatever they are.
                    strData = strData.Substring(2, strData.Length - 2);
                    arrayT[0] = strData;

                    if (strData.Contains("0x"))
                    {
                        // The character just before the second "0x" is dropped along with it; when
                        // there is no second "0x", the data part stays empty.
                        arrayT[0] = strData.Substring(0, (strData.IndexOf("0x") - 1));
                        arrayT[1] = strData.Substring(strData.IndexOf("0x"), (strData.Length - strData.IndexOf("0x")));
                    }
                }
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : SplitHeaderAndData() - " + excep);
            }
            return arrayT;
        }

        /// <summary>
        /// Find the number of padded zero in the chunk
        /// </summary>
        /// <param name="iStIndex"></param>
        /// <param name="iPaddedZeroCount"></param>
        /// <returns></returns>
        public bool FindNumberOfPaddedZero(uint iStIndex, out uint iPaddedZeroCount)
        {
            bool bRet = false;
            iPaddedZeroCount = 0;
            try
            {
                // Keeps the bits above the low 8; for example, 0x0512 gives 5.
                iPaddedZeroCount = (iStIndex >> 8);
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : FindNumberOfPaddedZero() - " + excep);
            }
            return bRet;
        }

        private ulong GetTimestampCClineStreamerData(ulong uiTimeStamp)
        {
            ulong uiValue = 0;
            try
            {
                // The low and high 32-bit halves are processed separately, and each keeps its
                // position in the result.
                uint uiBitPos0 = (uint)uiTimeStamp & 0xFFFFFFFF;
                uint uiBitPos1 = (uint)(uiTimeStamp >> 32) & 0xFFFFFFFF;
                //Reverse the bytes alone
                uiBitPos0 = ReverseBytes_UINT32(uiBitPos0);
                uiBitPos1 = ReverseBytes_UINT32(uiBitPos1);

                uiValue = uiBitPos1;
                uiValue = (uiValue << 32) | uiBitPos0;
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : GetTimestampCClineStreamerData()" + excep);
            }
            return uiValue;
        }
        /// <summary>
        /// Reverse the Timestamp bytes
        /// </summary>
        /// <param name="uiTimeStamp"></param>
        /// <returns></returns>
        private uint ReverseBytes_UINT32(ulong uiTimeStamp)
        {
            uint uiRevTimeStamp = 0;
            try
            {
                // The four bytes are split out, passed through ReverseNumber with width 8, and
                // reassembled in swapped order: the lowest byte goes to the top.
                uint uiB0 = (uint)uiTimeStamp & 0xFF;
                uint uiB1 = (uint)(uiTimeStamp >> 8) & 0xFF;
                uint uiB2 = (uint)(uiTimeStamp >> 16) & 0xFF;
                uint uiB3 = (uint)(uiTimeStamp >> 24) & 0xFF;

                uint revB0 = HelperC2Lib.ReverseNumber(uiB0, 8);
                uint revB1 = HelperC2Lib.ReverseNumber(uiB1, 8);
                uint revB2 = HelperC2Lib.ReverseNumber(uiB2, 8);
                uint revB3 = HelperC2Lib.ReverseNumber(uiB3, 8);

                // For 0x11223344 the transformed bytes come out in the order 44, 33, 22, 11, from
                // most to least significant.
                uiRevTimeStamp = (revB0 << 24) | (revB1 << 16) | (revB2 << 8) | revB3;
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : ReverseBytes_UINT32()" + excep);
            }
            return uiRevTimeStamp;
        }

        /// <summary>
        /// Log USB PD Message into text file
        /// </summary>
        public void LogPDMessageIntoFile()
        {
            try
            {
                // Messages are logged first, then assertion messages, both through HelperC2Lib.
                HelperC2Lib.LogProtocolData("", objpdDecode.m_MsgList, true);
                HelperC2Lib.LogProtocolData("", objpdDecode.m_AssertionMsgs, true);
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "CClineStreamerData : LogPDMEssageIntoFile()" + excep);
            }
        }

        public void ResetMessageDetails()
        {
            try
            {
                // Zeroing the chunk indices makes the next decode start at the beginning of the
                // emptied raw list.
                m_iPrevMsgStartInd = 0;
                m_iChunkStInd = 0;
                objpdDecode.m_MsgList.Clear();
                objpdDecode.m_AssertionMsgs.Clear();
                objpdDecode.m_TotalMessageList.Clear();
                m_BufferReadCnt = 0;
                // Clears the raw bytes and deletes the decoder files.
                ResetRawData();
                m_TotalPacketCount = 0;
                #region PdDecode

                m_iChunkSpInd = 0;

                m_iMsgIndex = 0;

                m_iPrevMsgStartInd = 0;


                // The engine's own counters and carried-over state are reset too, so decoding a
                // new capture does not link to the previous one.
                objpdDecode.m_TotalPacketCount = 0;
                objpdDecode.bIsDpRequest = false;
                objpdDecode.prevPkt = null;
                objpdDecode.m_AMSSeqLst = new List<AtomicMessageSequence>();
                #endregion
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "ConfigController : ResetMessageDetails()" + excep);
            }
        }

        /// <summary>
        /// Reset the raw data list and files if exits
        /// </summary>
        public void ResetRawData()
        {
            try
            {
                // Empties the in-memory capture before the decoder files are deleted.
                m_RawDataList.Clear();
                CCLineFilemanagementDecoder.DeletFilesifExits();
            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Instrumentation, "ConfigController : ResetMessageDetails()" + excep);
            }
        }
        /// <summary>
        /// create byte list from string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public List<byte> DecodeStringtoByte(string str)
        {
            List<byte> list = null;

            try
            {
                list = new List<byte>();
                // Tokens are separated by single spaces; "0A FF 10" gives 0x0A, 0xFF, 0x10.
                string[] hexList = str.Split(' ');
                for (int cnt = 0; cnt < hexList.Length; cnt++)
                {
                    // A token that does not parse as a hex byte, such as "100", throws, and the
                    // whole result becomes null.
                    byte b = Convert.ToByte(hexList[cnt], 16);
                    list.Add(b);
                }
            }
            catch (Exception)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Configure Filter data to provide messages for UI display.
        /// </summary>
        /// <param name="filterData">- List item specifying what catagory of messages to be provided.</param>
        public void ConfigureMessageFilter(List<MsgCatagory> filterData)
        {
            // The caller's list is stored by reference, so later edits to it change what
            // navigation returns.
            m_FilterData = filterData;
        }

        /// <summary>
        /// Gets the next packet from the collection. based on the filter data only selected type packets will be provided.
        /// </summary>
        /// <returns>Return null if not found.</returns>
        public PDMessage GetNextPacket(int startIndex = -1)
        {
            // The default of -1 keeps the shared cursor where it is.
            if (startIndex >= 0)
                m_CurrentPktIndex = startIndex;

            PDMessage pkt = null;

            for (int index = m_CurrentPktIndex; index < objpdDecode.m_TotalMessageList.Count; index++)
            {
                // With a filter of {A} over categories [A, B, A] and the cursor at 0, successive
                // calls return index 0, then 2, then null.
                if (m_FilterData != null && m_FilterData.Contains(objpdDecode.m_TotalMessageList[index].m_MsgCategory))
                {
                    // The cursor moves one past the returned packet, so the next call continues
                    // forward.
                    m_CurrentPktIndex = index + 1;
                    pkt = objpdDecode.m_TotalMessageList[index];

                    break;
                }
                else if (m_FilterData == null)
                {
                    // Without a filter, null is returned at once; when nothing matches, the cursor
                    // stays where it was.
                    return null;
                }
            }


            return pkt;
        }

        /// <summary>
        /// Gets the previous packet from the collection. based on the filter data only selected type packets will be provided.
        /// </summary>
        /// <returns>Return null if not found.</returns>
        public PDMessage GetPreviousPacket(int startIndex = -1)
        {
            // The default of -1 keeps the shared cursor; after GetNextPacket the cursor is one
            // past that packet, so this search starts from the packet after it.
            if (startIndex >= 0)
                m_CurrentPktIndex = startIndex;

            PDMessage pkt = null;

            // A start index at or beyond the list count begins the search at the last packet.
            for (int index = Math.Min(m_CurrentPktIndex, objpdDecode.m_TotalMessageList.Count - 1); index >= 0; index--)
            {
                // With a null filter nothing matches, so the whole list is scanned and null is
                // returned.
                if (m_FilterData != null && m_FilterData.Contains(objpdDecode.m_TotalMessageList[index].m_MsgCategory))
                {
                    // The cursor moves to one below the returned packet, so repeated calls walk
                    // backward; after index 0 it becomes -1, and the next backward call returns
                    // null.
                    m_CurrentPktIndex = index - 1;
                    pkt = objpdDecode.m_TotalMessageList[index];


                    break;
                }

            }


            return pkt;
        }

        /// <summary>
        /// to get message from total list based on index from graph.
        /// </summary>
        /// <param name="iGlobalInd"></param>
        /// <returns></returns>
        public PDMessage GetMessageFromTotallist(int iGlobalInd)
        {
            PDMessage pkt = null;
            // Out-of-range indices, negative ones included, return null instead of throwing.
            if (iGlobalInd >= 0 && iGlobalInd < TotalmsgList.Count)
            {
                pkt = TotalmsgList[iGlobalInd];
            }

            return pkt;
        }
        #endregion "Function"
    }
}
