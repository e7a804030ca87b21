/*
 * Loads a metadata file and a packet file and turns the raw packet bytes into decoded messages.
 * ReadFile runs the steps in order. ReadMetadata fills CClineraw from fixed 10-byte records, then
 * ReadPacketdata loads the whole packet file into RawdataQueue and calls DecodePacketData.
 * DecodePacketData cuts the bytes into messages at sync patterns and tags each one with a port
 * taken from the metadata. Its finally block builds a fresh PDmessageDecodeEngine and feeds it
 * every cut message, so DecodeEngine and GetCCLineData_SignalMask reflect only the latest decode.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
 using System.Windows.Forms;

namespace  NorveVo
{
    /// <summary>
    /// One message cut from the packet byte stream. Rawdatalst holds its bytes, and iCodeWordIndex
    /// is the offset of the byte just before its 0xFF sync byte, counted from the message start.
    /// iPortInd is the port taken from metadata and stays 1 until overwritten.
    /// </summary>
    public class PDMessageStSpCwInd
    {
        public int iCodeWordIndex = 0;
        public List<byte> Rawdatalst = null;
        public byte iPortInd = 1;
        /// <summary>
        /// Stays -1 unless a caller assigns a message index, because the pattern-scanning decode
        /// path does not set it.
        /// </summary>
        public int iMsgInd = -1;
        public string msgDesc = "";

        public PDMessageStSpCwInd(int iCodeWordIndex)
        {
            Rawdatalst = new List<byte>();
            this.iCodeWordIndex = iCodeWordIndex;
        }
    }
    public class CClinerawdata<T> : List<T>
    {
        public event EventHandler OnAdd;
        /// <summary>
        /// Hides List&lt;T&gt;.Add, so the event fires only when Add is called through this type.
        /// Calls made through a List&lt;T&gt; reference skip it. Handlers run before the item is
        /// stored, so they see the old Count, and they receive null event args.
        /// </summary>
        new public void Add(T item)
        {
            EventHandler handler = OnAdd;

            if (null != handler)
            {
                handler(this, null);
            }

            base.Add(item);
        }
    }
    public class ReadPacketDatafromFile
    {
        public PDmessageDecodeEngine DecodeEngine
        {
            get { return objdecodeEng; }
        }
        public string StrMetaFileLoc = "";
        public string StrPktFileLoc = "";
    
        private PDmessageDecodeEngine objdecodeEng = null;
        private List<CClineMetaData> CClineraw = null;
        /// <summary>
        /// ReadPacketdata overwrites this with the number of bytes to read, so the initial value is
        /// not used on that path.
        /// </summary>
        private long packetDataReadbytesFequency = 1024 * 10;
        private int Packetfrequency = 1000;
        private CClineQueuebyteArr<byte> RawdataQueue = null;
        private CClinerawdata<PDMessageStSpCwInd> decodedpktData = null;
        private int _CClineReadind = 0;
        private int _CClinestartind = 0;
        private int _CClinestopind = 0;
        private int iPacketread = 0;
        public int CClineMsglistCount = 0;
        internal int idisplayedmsgsMin = 0;
        internal int idisplayedmsgsMax = 0;
        /// <summary>
        /// Static, so every instance shares it and reads of the two files made under it never
        /// overlap across instances.
        /// </summary>
        private static object fileLock = new object();
        /// <summary>
        /// Builds both file paths under the application data folder and creates empty buffers plus
        /// an initial decode engine. This makes DecodeEngine non-null before any file is read.
        /// </summary>
        public ReadPacketDatafromFile()
        {
            StrMetaFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            StrPktFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
            
            objdecodeEng = new PDmessageDecodeEngine(1);

            CClineraw = new List<CClineMetaData>();
            RawdataQueue = new CClineQueuebyteArr<byte>();

            decodedpktData = new CClinerawdata<PDMessageStSpCwInd>();

        }
        /// <summary>
        /// The paths are rebuilt here, so any value assigned to StrMetaFileLoc or StrPktFileLoc
        /// beforehand is replaced. Metadata must load before packet data, because DecodePacketData
        /// takes port numbers from CClineraw.
        /// </summary>
        public void ReadFile(int imsgInd)
        {
            StrMetaFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            StrPktFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";

            PDmessageDecodeEngine.ResetPlotIndex();

            ReadMetadata();
            
            ReadPacketdata();
            // This counts metadata records, not decoded messages.
            CClineMsglistCount = CClineraw.Count;
        }
        public void ReadMetadata()
        {

            lock (fileLock)
            {
                if (System.IO.File.Exists(StrMetaFileLoc))
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(@StrMetaFileLoc,
                    System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // The list is cleared only once the file has opened. When the file is
                        // missing, the previous records stay in CClineraw; an empty file leaves
                        // the list empty.
                        CClineraw.Clear();
                        if (fs.Length > 0)
                        {
                            byte[] readBuf = new byte[fs.Length];
                            fs.Seek(0, System.IO.SeekOrigin.Begin);
                            fs.Read(readBuf, 0, readBuf.Length);
                            fs.Close();
                            Decodemetadata(readBuf);
                        }
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "ReadMetadata() -->> mdata.gdat is not found");
                }
            }
        }


        public void ReadPacketdata()
        {
            long lminindex = 0, lmaxindex = 0;
            _CClinestartind = 0;
            GetReadindexMinandmax(out lminindex, out lmaxindex);

            // GetReadindexMinandmax always yields 0 as the minimum, so this branch runs whenever
            // the packet file exists and is non-empty. Otherwise the decode engine's message list
            // is emptied instead.
            if ((lminindex >= 0) && (lmaxindex > 0))
            {
                lock (fileLock)
                {
                    if (System.IO.File.Exists(StrPktFileLoc))
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(@StrPktFileLoc, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            // With lminindex 0 this is the file length plus one, for example 500 +
                            // 1 = 501. The clamp below brings it back to 500, so the whole file is
                            // read.
                            packetDataReadbytesFequency = (lmaxindex - (lminindex - 1));
                            if (fs.Length < packetDataReadbytesFequency)
                                packetDataReadbytesFequency = fs.Length;
                            byte[] readBuf = new byte[packetDataReadbytesFequency];
                            fs.Seek(lminindex, System.IO.SeekOrigin.Begin);
                            fs.Read(readBuf, 0, readBuf.Length);
                            fs.Close();
                            // Index is reset along with the contents, because DequeueRange reads
                            // from Index rather than removing items.
                            RawdataQueue.Clear();
                            RawdataQueue.Index = 0;
                            RawdataQueue.EnqueueRange(readBuf.ToList());
                            DecodePacketData();
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "ReadMetadata() -->> pktdata.gpkt is not found");
                    }
                }
            }
            else
            {
                if (objdecodeEng != null)
                {
                    if (objdecodeEng.m_TotalMessageList != null)
                    {
                        objdecodeEng.m_TotalMessageList.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Cuts RawdataQueue into PDMessageStSpCwInd items and then, in the finally block, rebuilds
        /// the decode engine from them. Exceptions are caught and ignored, so a failure partway
        /// through keeps the messages cut so far and decodes only those.
        /// </summary>
        public void DecodePacketData()
        {
            try
            {
                if (Packetfrequency > CClineraw.Count)
                    Packetfrequency = CClineraw.Count;


                decodedpktData.Clear();

                bool bNormalCClineMsg = false;
                if (bNormalCClineMsg)
                {
                    for (int i = _CClinestartind; i < CClineraw.Count; i++)
                    {
                        int istart = CClineraw[i].iPacketBytestartInd;
                        int iend = (istart + CClineraw[i].icordwordind) + 31;
                        PDMessageStSpCwInd objPDMessageStSpCwInd = new PDMessageStSpCwInd(CClineraw[i].icordwordind);
                        objPDMessageStSpCwInd.iMsgInd = CClineraw[i].imsgInd;
                        objPDMessageStSpCwInd.iPortInd = (byte)CClineraw[i].iportInd;
                        if (RawdataQueue.Count > 0)
                        {
                            objPDMessageStSpCwInd.Rawdatalst.AddRange(RawdataQueue.DequeueRange((iend - istart)));
                            decodedpktData.Add(objPDMessageStSpCwInd);
                        }
                    }
                }
                else
                {
                    // With fewer than 10 bytes there is nothing to cut. The finally block still
                    // replaces the engine, which then holds no messages.
                    if (RawdataQueue.Count < 10)
                    {
                        return;
                    }

                    bool bStartCClineFound = false;

                    // A fresh list replaces the cleared one, so handlers attached to OnAdd on the
                    // earlier instance do not see these adds.
                    decodedpktData = new CClinerawdata<PDMessageStSpCwInd>();
                    int icurrentCCLineRawind = 0, iprevRawdataQueueind = 0, imaxRawdataQueueind = 0, iprevRawDQind = 0;
                    imaxRawdataQueueind = RawdataQueue.Count;
                    for (int j = iprevRawdataQueueind; j < imaxRawdataQueueind; j++)
                    {
                        // Each 0xFF byte is a candidate sync point. It needs a byte before it, and
                        // at least UsbPDHelper.iExpLen_CW_to_EndofTimestamp bytes after it, for
                        // the message tail.
                        if (RawdataQueue[j] == 0xFF)
                        {
                            if ((((j > 0) & ((j + UsbPDHelper.iExpLen_CW_to_EndofTimestamp) < imaxRawdataQueueind))))
                            {
                                string rgex1 = "011111111111111110";
                                string tid = "";
                                int iCodeWord = 2;
                                int iObjectPos = 16;
                                int iMessageType = 8; //Single Byte message type

                                int iEOPTime32bit = 4;
                                uint udata1 = 0, udata2 = 0, udata3 = 0;
                                // The three neighbouring bytes go through
                                // HelperC2Lib.ReverseNumber with an 8-bit width, while the 0xFF
                                // byte is used as is. Together the four bytes form a 32-character
                                // bit string.
                                udata1 = HelperC2Lib.ReverseNumber(RawdataQueue[j - 1], iMessageType);
                                udata2 = HelperC2Lib.ReverseNumber(RawdataQueue[j + 1], iMessageType);
                                udata3 = HelperC2Lib.ReverseNumber(RawdataQueue[j + 2], iMessageType);
                                tid += Convert.ToString(udata1, 2).PadLeft(iMessageType, '0');
                                tid += Convert.ToString(RawdataQueue[j], 2).PadLeft(iMessageType, '0');
                                tid += Convert.ToString(udata2, 2).PadLeft(iMessageType, '0');
                                tid += Convert.ToString(udata3, 2).PadLeft(iMessageType, '0');

                                int itempInd = 0;
                                // A port is taken from the next metadata record for every bounded
                                // 0xFF candidate, whether or not the pattern matches. The last
                                // record is never used here, because the index must stay below
                                // Count - 1; past that point itempInd stays 0.
                                if ((CClineraw != null) && (CClineraw.Count > 0) && ((CClineraw.Count - 1) > icurrentCCLineRawind))
                                {
                                    itempInd = CClineraw[icurrentCCLineRawind].iportInd;
                                    icurrentCCLineRawind++;
                                }

                                // The pattern is a 0, sixteen 1s and a 0. The 0xFF byte supplies
                                // eight of the ones, so the neighbouring bits must supply the
                                // rest.
                                if (tid.Contains(rgex1))
                                {
                                    // The tail lies 2 + 16 + 8 + 4 = 30 bytes past the sync byte.
                                    // For example, a match at j = 5 ends the message at index 35.
                                    int icurrentSOPind = j + iCodeWord + iObjectPos + iMessageType + iEOPTime32bit;
                                    if (bStartCClineFound)
                                    {
                                        if ((icurrentSOPind - iprevRawDQind) > 0)
                                        {
                                            // Each message spans from the end of the previous one
                                            // to the current tail. With a previous end of 35 and a
                                            // new match at j = 50, the message covers 35 to 80 and
                                            // its code-word index is 49 - 35 = 14.
                                            PDMessageStSpCwInd objPDMessageStSpCwInd = new PDMessageStSpCwInd((j - 1) - iprevRawDQind);
                                            objPDMessageStSpCwInd.Rawdatalst.AddRange(UsbPDHelper.GetRawbytes(iprevRawDQind, icurrentSOPind, RawdataQueue));
                                            objPDMessageStSpCwInd.iPortInd = (byte)itempInd;
                                            decodedpktData.Add(objPDMessageStSpCwInd);
                                            iprevRawdataQueueind = icurrentSOPind;
                                        }

                                    }
                                    else
                                    {

                                        // The first message starts at index 0, so any bytes ahead
                                        // of the first sync pattern are included in it. A match at
                                        // j = 5 gives code-word index 4.
                                        PDMessageStSpCwInd objPDMessageStSpCwInd = new PDMessageStSpCwInd((j - 1) - iprevRawDQind);
                                        objPDMessageStSpCwInd.Rawdatalst.AddRange(UsbPDHelper.GetRawbytes(iprevRawDQind, icurrentSOPind, RawdataQueue));
                                        bStartCClineFound = true;
                                        objPDMessageStSpCwInd.iPortInd = (byte)itempInd;
                                        decodedpktData.Add(objPDMessageStSpCwInd);
                                        iprevRawdataQueueind = icurrentSOPind;
                                    }
                                    iprevRawDQind = icurrentSOPind;
                                    // Scanning resumes one byte after the tail because of the loop
                                    // increment, so bytes inside a message are never tested as new
                                    // sync points. Bytes after the last tail are not emitted as a
                                    // message.
                                    j = icurrentSOPind;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // The engine is replaced on every decode, so a reference obtained earlier from
                // DecodeEngine keeps the old results.
                PDmessageDecodeEngine.ResetPlotIndex();
                objdecodeEng = new PDmessageDecodeEngine(1);
                
                bool bmsgid = false;
                objdecodeEng.AuxDecodeEngine.DecodeStart();
                objdecodeEng.DPAUXLicenseState = true;
                objdecodeEng.DPFailStatusUpdated = false;
                // Messages are decoded in stream order, between DecodeStart and DecodeEnd on the
                // auxiliary engine.
                for (int i = 0; i < decodedpktData.Count; i++)
                {
                    objdecodeEng.DecodeCClineInfo(decodedpktData[i], out bmsgid);
                }

                objdecodeEng.AuxDecodeEngine.DecodeEnd();

                // iPacketread accumulates across calls. The list is cleared afterwards, so
                // decodedpktData is empty between decodes.
                iPacketread += decodedpktData.Count;
                decodedpktData.Clear();

            }
        }
        public void DecodePacketDataOffline()
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Expects the length to be a multiple of 10, one little-endian record per 10 bytes. For
        /// example, bytes 6 to 9 as 10 00 00 C0 give 0xC0000010, whose top two bits give port 3 and
        /// whose masked value is 0x10. The byte shifted by 24 can make the int negative, and the
        /// 0x03 mask after the arithmetic shift keeps the port in the range 0 to 3.
        /// </summary>
        public void Decodemetadata(byte[] dmetaData)
        {
            for (int i = 0; i < dmetaData.Length; i += 10)
            {
                int msgind = (dmetaData[i+0]) | (dmetaData[i+1] << 8) | (dmetaData[i+2] << 16) | (dmetaData[i+3] << 24);
                short icordind = (short)((dmetaData[i + 4]) | (dmetaData[i + 5] << 8));
                int metadata = (dmetaData[i + 6]) | (dmetaData[i + 7] << 8) | (dmetaData[i + 8] << 16) | (dmetaData[i + 9] << 24);
                int iport = (metadata >> 30) &0x03;
                metadata &= 0x3FFFFFFF;
                CClineraw.Add(new CClineMetaData(msgind, icordind, metadata, iport));
            }

        }
        /// <summary>
        /// The minimum is always 0. The maximum is the packet file length, or 0 when the file is
        /// missing. This check does not take fileLock.
        /// </summary>
        public void GetReadindexMinandmax(out long lminindex, out long lmaxindex)
        {
            lminindex = 0; lmaxindex = 0;
            if (System.IO.File.Exists(StrPktFileLoc))
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(@StrPktFileLoc, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    lmaxindex = fs.Length;
                }
            }
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "GetReadindexMinandmax -->>pktdata.gpkt is not existing");
        }
        /// <summary>
        /// Returns null, not an empty list, if the engine throws, so callers must check for it.
        /// </summary>
        public List<PDMessage> GetCCLineData_SignalMask()
        {

            List<PDMessage> dCCLineData = new List<PDMessage>();
            try
            {
                dCCLineData= objdecodeEng.GetCCLineData_SignalMask();
            }
            catch (Exception)
            {
                dCCLineData = null;
            }

            return dCCLineData;
        }
    }
    /// <summary>
    /// One metadata record. The active decode path in DecodePacketData reads only iportInd from it.
    /// </summary>
    public class CClineMetaData
    {
        public int iPacketBytestartInd = 0;
        public short icordwordind = 0;
        public int imsgInd = 0;   
        public int iportInd = 0;
        public CClineMetaData(int metadata,short icordwrdind,int msgind, int iport)
        {
            iPacketBytestartInd = metadata;
            icordwordind = icordwrdind;
            imsgInd = msgind;
            iportInd = iport;
        }
    }
    /// <summary>
    /// A list used with a read cursor. EnqueueRange appends; DequeueRange copies itemCount items
    /// starting at Index and advances Index without removing anything. Reading past Count throws
    /// from the list indexer, and Clear does not reset Index, so callers reset it themselves.
    /// </summary>
    public class CClineQueuebyteArr<T> : List<T>
    {
        public int Index = 0;
        public CClineQueuebyteArr()
        {
            Index = 0;
        }
        public void EnqueueRange(List<T> item)
        {
            for (int i = 0; i < item.Count; i++)
                this.Add(item[i]);
        }
        public List<T> DequeueRange(int itemCount)
        {
            List<T> ret = new List<T>();
            for (int i = Index; i < (itemCount + Index); i++)
                ret.Add(this[i]);
            Index += itemCount;
            return ret;

        }
    }
}
