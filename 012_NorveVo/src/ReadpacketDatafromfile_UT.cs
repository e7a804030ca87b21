/*
 * Moves captured packet bytes through a pair of files and decodes them: a metadata file of
 * ten-byte records and a file of raw packet bytes. The writer classes append one record per queued
 * message, then that message's raw bytes. Each record holds the running byte offset plus one, the
 * codeword index, and the message count with a two-bit port number in its top bits. The reader
 * parses those records into a list, loads the packet file into a queue, splits the queue into
 * messages at marker bytes confirmed by a bit pattern, and decodes each message with a fresh
 * engine. Each class keeps its own static lock and static counters, so offsets and message numbers
 * carry across instances until a reset. Small holders for PPS status bytes, group message settings
 * and ADC timing values sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using System.IO;
using System.Reflection;

namespace NorveVo
{
    /// <summary>
    /// Reads the files under the application data folder's SignalFiles folder. ReadFile runs
    /// ReadMetadata before ReadPacketdata because the split step takes port numbers from the parsed
    /// records.
    /// </summary>
    public class ReadPacketDatafromFile_UT
    {

        /// <summary>
        /// Returns whatever engine DecodePacketData built last; each decode pass replaces it, so a
        /// reference taken earlier keeps the old engine.
        /// </summary>
        public PDmessageDecodeEngine DecodeEngine { get { return this.objdecodeEng; } }
        public string StrMetaFileLoc = "";
        public string StrPktFileLoc = "";
        public PDmessageDecodeEngine objdecodeEng = null;

        /// <summary>
        /// One entry per ten-byte metadata record. ReadMetadata clears it when the file exists, and
        /// Decodemetadata appends to it.
        /// </summary>
        List<CClineMetaData> CClineraw = null;
        /// <summary>
        /// Static, so every reader instance shares one lock for file reads. The writer classes use
        /// their own separate lock objects.
        /// </summary>
        static object fileLock = new object();
        /// <summary>
        /// Only a starting value; ReadPacketdata overwrites it with the packet file length before
        /// each read.
        /// </summary>
        long packetDataReadbytesFequency = 1024 * 10; //Bytes to be read at a time
        /// <summary>
        /// DecodePacketData only ever lowers this, down to the record count; nothing here raises it
        /// again.
        /// </summary>
        int Packetfrequency = 1000;

        /// <summary>
        /// Holds the whole packet file after ReadPacketdata. The scan in DecodePacketData indexes
        /// it directly, from position 0.
        /// </summary>
        CClineQueuebyteArr<byte> RawdataQueue = null;
        /// <summary>
        /// The scan path assigns a new instance, so a list someone took from this field earlier
        /// stops receiving updates.
        /// </summary>
        public CClinerawdata<PDMessageStSpCwInd> decodedpktData = null;

        int _CClineReadind = 0;
        int _CClinestartind = 0;
        int _CClinestopind = 0;
        int iPacketread = 0;

        /// <summary>
        /// ReadFile sets this from the record count after both reads finish.
        /// </summary>
        public int CClineMsglistCount = 0;
        internal int idisplayedmsgsMin = 0;
        internal int idisplayedmsgsMax = 0;

        /// <summary>
        /// Only builds paths and allocates containers; no file is opened until ReadFile or the Read
        /// methods run.
        /// </summary>
        public ReadPacketDatafromFile_UT()
        {
            StrMetaFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            StrPktFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
            objdecodeEng = new PDmessageDecodeEngine(1);
            CClineraw = new List<CClineMetaData>();
            RawdataQueue = new CClineQueuebyteArr<byte>();
            decodedpktData = new CClinerawdata<PDMessageStSpCwInd>();
        }

        public void ReadFile(int imsgInd)
        {
            // Both paths are rebuilt on every call, so values assigned to StrMetaFileLoc or
            // StrPktFileLoc in between are overwritten before reading.
            StrMetaFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            StrPktFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
            ReadMetadata();
            ReadPacketdata();
            CClineMsglistCount = CClineraw.Count;
        }
        /// <summary>
        /// Reads the whole metadata file into one buffer under the lock, then parses it. A missing
        /// file only logs and leaves CClineraw as it was. An existing empty file clears the list
        /// and parses nothing.
        /// </summary>
        public void ReadMetadata()
        {
            lock (fileLock)
            {
                if (File.Exists(StrMetaFileLoc))
                {
                    using (FileStream fstr = new FileStream(StrMetaFileLoc, FileMode.Open, FileAccess.Read))
                    {
                        // Clearing before parsing keeps repeated reads from stacking duplicate
                        // records.
                        CClineraw.Clear();
                        if (fstr.Length > 0)
                        {
                            byte[] mdata = new byte[fstr.Length];
                            fstr.Seek(0, SeekOrigin.Begin);
                            fstr.Read(mdata, 0, mdata.Length);
                            fstr.Close();
                            Decodemetadata(mdata);
                        }
                    }
                }
                else FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "ReadMetadata() -->> mdata.gdat is not found");
            }
        }

        /// <summary>
        /// Loads the whole packet file into RawdataQueue and splits it. A missing or empty file
        /// gives a max of 0, so the else branch clears the engine's total message list instead of
        /// decoding. The size check runs before the lock is taken.
        /// </summary>
        public void ReadPacketdata()
        {
            long min;
            long max;

            // Set the read index to minimum value
            _CClinestartind = 0;


            this.GetReadindexMinandmax(out min, out max);

            if (min >= 0 && max > 0)
            {
                lock (fileLock)
                {
                    if (File.Exists(StrPktFileLoc))
                    {
                        using (FileStream fstr = new FileStream(StrPktFileLoc, FileMode.Open, FileAccess.Read))
                        {
                            // With min 0 and a 5000-byte file, max - (min - 1) is 5001. The check
                            // below caps it to the stream length, 5000, so the buffer holds
                            // exactly the file.
                            this.packetDataReadbytesFequency = (max - (min - 1));
                            if (fstr.Length < this.packetDataReadbytesFequency)
                                this.packetDataReadbytesFequency = fstr.Length;

                            byte[] pkdata = new byte[(this.packetDataReadbytesFequency)];
                            // min is always 0 from GetReadindexMinandmax, so reading starts at the
                            // file's first byte.
                            fstr.Seek(min, SeekOrigin.Begin);
                            fstr.Read(pkdata, 0, pkdata.Length);
                            fstr.Close();

                            // Clearing and resetting Index drops bytes from the previous read, so
                            // scan positions count from the start of this file.
                            RawdataQueue.Clear();
                            RawdataQueue.Index = 0;
                            RawdataQueue.EnqueueRange(pkdata.ToList());
                            this.DecodePacketData();
                        }
                    }
                    else FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "ReadMetadata() -->> pktdata.gpkt is not found");
                }
            }
            else
            {
                if (this.objdecodeEng != null)
                {
                    if (this.objdecodeEng.m_TotalMessageList != null)
                    {
                        this.objdecodeEng.m_TotalMessageList.Clear();
                    }
                }
            }

        }
        /// <summary>
        /// Splits RawdataQueue into messages, then decodes them in the finally block. finally runs
        /// even after a swallowed exception or the early return, so a partly built list is still
        /// decoded. After the early return the list is the empty one cleared below, which leaves a
        /// fresh engine with nothing decoded.
        /// </summary>
        public void DecodePacketData()
        {
            try
            {

                // Limits the value to the number of parsed records when fewer exist.
                if (Packetfrequency > CClineraw.Count) // Normally CClineraw.count > Packet frequncy - done because last time some values may be left out
                    Packetfrequency = CClineraw.Count;
                decodedpktData.Clear();
                // startend is fixed at false, so control goes to the marker scan in the else
                // branch.
                bool startend = false;

                if (startend == true)
                {
                    // This branch takes codeword index + 31 bytes off the queue head for each
                    // record, starting at _CClinestartind.
                    for (int _pktind = _CClinestartind; _pktind < CClineraw.Count; _pktind++)
                    {
                        int pktStart = CClineraw[_pktind].iPacketBytestartInd;
                        int pktEnd = pktStart + CClineraw[_pktind].icordwordind + 31; //let it take upto sync +3bytes + 26bytes+2bytes 

                        PDMessageStSpCwInd pdmstrawdt = new PDMessageStSpCwInd(CClineraw[_pktind].icordwordind);
                        pdmstrawdt.iMsgInd = CClineraw[_pktind].imsgInd;
                        pdmstrawdt.iPortInd = (byte)(CClineraw[_pktind].iportInd);

                        if (RawdataQueue.Count > 0)
                        {
                            pdmstrawdt.Rawdatalst.AddRange(RawdataQueue.DequeueRange(pktEnd - pktStart));
                            decodedpktData.Add(pdmstrawdt);
                        }

                    }
                }
                else
                {

                    // Fewer than ten bytes can't hold a marker with its neighbours; the return
                    // still passes through finally.
                    if (RawdataQueue.Count < 10)
                    {
                        return;
                    }

                    // Becomes true after the first matched marker. Later matches then need to end
                    // past the previous message's end.
                    bool bSynccodefound = false;
                    decodedpktData = new CClinerawdata<PDMessageStSpCwInd>();
                    // Walks CClineraw in order to pick a port number: one record for every 0xFF
                    // byte that passes the range check, whether or not its pattern matches.
                    int pktmetadataarrind = 0;
                    int startcreate = 0;
                    int endcreate = 0;
                    // End position of the previous message; the next message spans from here to
                    // the end computed from its own marker.
                    int decodeEndind = 0;

                    // The bound is fixed at the count taken here. The jump to iendpkt further down
                    // skips over a matched message's body.
                    endcreate = RawdataQueue.Count;

                    for (int _pktind = startcreate; _pktind < endcreate; _pktind++)
                    {
                        #region decode Packet data.
                        // Each 0xFF byte is only a candidate; the bit-string test below confirms
                        // it.
                        if (RawdataQueue[_pktind] == 0xff)
                        {
                            // Requires a byte before the candidate and
                            // UsbPDHelper.iExpLen_CW_to_EndofTimestamp bytes after it, keeping the
                            // candidate away from the queue's first byte and its tail.
                            if (_pktind > 0 & (_pktind + UsbPDHelper.iExpLen_CW_to_EndofTimestamp) < endcreate) //Also check if it has enough space for Crc check , End of Timestamp etc. 
                                                                                                                //And _pktind > 0 to avoid covering data from first bit.
                            {
                                //a.Codeword__1010_1000, b.SOP_1010_1000, c.CRC_1101_0110, d.EOP_0110_0011, e.EOP_0110_0011, f.FScaling_1110_0000, 
                                //g.FifoNotfull_1111_0101, h.ExcessData_1111_0111, i. LastoctetSentris5_1111_1111, j.Stsbignis_1111_1111, k.EndofStatus_1111_1111, l.Idle_0000_0000(0~254), m.Idle_0000_0000(0~254)
                                string strPktcod = "011111111111111110";

                                // Filled with 32 binary digits: ReverseNumber's result for the
                                // previous byte, the candidate byte itself, then ReverseNumber's
                                // results for the next two bytes. Each is padded to eight digits,
                                // so 0x05 becomes 00000101.
                                string strNextdata = "";
                                // The four lengths sum to 30. A marker at index 100 therefore
                                // gives a message end of 130.
                                int icordlen = 2;
                                int isyncbyteslen = 16;
                                int icrclen = 8;
                                int iulenlen = 4;


                                uint reversebytes1 = 0;
                                uint reversebytes2 = 0;
                                uint reversebytes3 = 0;



                                reversebytes1 = HelperC2Lib.ReverseNumber(RawdataQueue[(_pktind - 1)], 8);

                                reversebytes2 = HelperC2Lib.ReverseNumber(RawdataQueue[_pktind + 1], 8);
                                reversebytes3 = HelperC2Lib.ReverseNumber(RawdataQueue[_pktind + 2], 8);

                                strNextdata += Convert.ToString(reversebytes1, 2).PadLeft(8, '0');

                                strNextdata += Convert.ToString(RawdataQueue[_pktind], 2).PadLeft(8, '0');
                                strNextdata += Convert.ToString(reversebytes2, 2).PadLeft(8, '0');

                                strNextdata += Convert.ToString(reversebytes3, 2).PadLeft(8, '0');


                                int iportind = 0;
                                // Records are consumed only while another one follows. Once they
                                // run out, the port stays 0.
                                if (CClineraw != null && CClineraw.Count > 0 && CClineraw.Count - 1 > pktmetadataarrind)
                                {
                                    iportind = CClineraw[pktmetadataarrind].iportInd;
                                    pktmetadataarrind += 1;
                                }

                                //Packet can start with the K code(10001) but sync can be with the same value in data, hence we need to check sync pattern also.
                                //for Synccode , K code should be match and it should match with below form of bytes. (Cordword + 3bytes) 
                                if (strNextdata.Contains(strPktcod))
                                {
                                    // Example: a marker at 200 gives 230, one past the message's
                                    // last byte when GetRawbytes takes decodeEndind up to this
                                    // value.
                                    int iendpkt = _pktind + icordlen + icrclen + iulenlen + isyncbyteslen;
                                    //After decoding Sync code first time, just collect messages , dont decode as we may get junk intially.
                                    if (bSynccodefound)
                                    {
                                        // A later match is kept only if its end lies beyond the
                                        // previous end; otherwise just the positions below move
                                        // on.
                                        if (iendpkt - decodeEndind > 0)
                                        {

                                            // The constructor argument is the gap from the
                                            // previous end to the byte before the marker. With
                                            // decodeEndind 130 and a marker at 200 it is 69.
                                            PDMessageStSpCwInd pdmstrawdt = new PDMessageStSpCwInd(_pktind - 1 - decodeEndind);
                                            pdmstrawdt.Rawdatalst.AddRange(UsbPDHelper.GetRawbytes(decodeEndind, iendpkt, RawdataQueue));
                                            pdmstrawdt.iPortInd = (byte)(iportind);
                                            decodedpktData.Add(pdmstrawdt);
                                            startcreate = iendpkt;

                                        }
                                    }
                                    else
                                    {
                                        // On the first match decodeEndind is still 0, so this
                                        // message also takes in every byte before the marker.
                                        PDMessageStSpCwInd pdmstrawdt = new PDMessageStSpCwInd(_pktind - 1 - decodeEndind);
                                        pdmstrawdt.Rawdatalst.AddRange(UsbPDHelper.GetRawbytes(decodeEndind, iendpkt, RawdataQueue));
                                        bSynccodefound = true;
                                        pdmstrawdt.iPortInd = (byte)(iportind);
                                        decodedpktData.Add(pdmstrawdt);
                                        startcreate = iendpkt;
                                    }
                                    decodeEndind = iendpkt;
                                    // The loop's increment then resumes at iendpkt + 1, so the
                                    // byte at iendpkt itself is never tested as a marker.
                                    _pktind = iendpkt;
                                }

                            }

                        }
                        #endregion
                    }

                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                // A new engine on every pass, so DecodeEngine points at it afterwards. DecodeStart
                // and DecodeEnd on its AuxDecodeEngine bracket the loop, and each message's
                // description is stored back on that message.
                this.objdecodeEng = new PDmessageDecodeEngine(1);
                // Setting the DPAUxLicensing mode in decoder
                bool ispdmessage = false;
                this.objdecodeEng.AuxDecodeEngine.DecodeStart();
                this.objdecodeEng.DPAUXLicenseState = true;
                this.objdecodeEng.DPFailStatusUpdated = false;
                for (int _pktind = 0; _pktind < decodedpktData.Count; _pktind++)
                {
                    decodedpktData[_pktind].msgDesc = this.objdecodeEng.DecodeCClineInfo(decodedpktData[_pktind], out ispdmessage);
                }
                this.objdecodeEng.AuxDecodeEngine.DecodeEnd();
                // Running total across calls; nothing in this class resets it.
                this.iPacketread += decodedpktData.Count;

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
        /// Reads each record little-endian: bytes 0–3 as the first int, bytes 4–5 as a 16-bit
        /// codeword index, bytes 6–9 as an int with the port in its top two bits. The writers put
        /// offset plus one in bytes 0–3 and the message count in bytes 6–9. The length should be a
        /// multiple of ten; a trailing partial record makes the index reads run past the array.
        /// </summary>
        public void Decodemetadata(byte[] dmetaData)
        {
            for (int i = 0; i < dmetaData.Length; i += 10)
            {
                int imgInd = dmetaData[i] | (dmetaData[i + 1] << 8) | (dmetaData[i + 2] << 16) | (dmetaData[i + 3] << 24);
                Int16 cordwrd = (Int16)(dmetaData[i + 4] | (dmetaData[i + 5] << 8));
                int prevLen = dmetaData[i + 6] | (dmetaData[i + 7] << 8) | (dmetaData[i + 8] << 16) | (dmetaData[i + 9] << 24);
                // Bytes 05 00 00 80 give 0x80000005. An arithmetic shift by 30 masked with 3 gives
                // port 2, and the 0x3FFFFFFF mask leaves 5.
                int iportind = (prevLen >> 30) & 0x03;
                prevLen = prevLen & 0X3FFFFFFF;
                CClineraw.Add(new CClineMetaData(imgInd, cordwrd, prevLen, iportind));
            }
        }
        /// <summary>
        /// min is always 0. max is the packet file length, or 0 when the file is missing. This
        /// opens the file without taking fileLock.
        /// </summary>
        public void GetReadindexMinandmax(out long lminindex, out long lmaxindex)
        {
            lminindex = 0;
            lmaxindex = 0;
            if (File.Exists(StrPktFileLoc))
            {
                using (FileStream fstr = new FileStream(StrPktFileLoc, FileMode.Open, FileAccess.Read))
                {
                    lmaxindex = fstr.Length;
                }
            }
            else FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetReadindexMinandmax -->>pktdata.gpkt is not existing");
        }

        /// <summary>
        /// Returns null if the engine call throws, so callers must check for null as well as for an
        /// empty list.
        /// </summary>
        public List<PDMessage> GetCCLineData_SignalMask()
        {
            List<PDMessage> dataobj = new List<PDMessage>();
            try
            {
                dataobj = this.objdecodeEng.GetCCLineData_SignalMask();
            }
            catch (Exception ex)
            {
                dataobj = null;

            }
            return dataobj;
        }



    }


    /// <summary>
    /// Appends messages to the Temp subfolder's files until Resetpreviousdata points them at the
    /// main SignalFiles files. The metadata path and the counters are static and shared by every
    /// instance. The packet path and prevPktCount belong to each instance. Writing happens only
    /// when a flush method is called.
    /// </summary>
    public class WritePacketDatatoFile_UT
    {
        /// <summary>
        /// Static: every constructor resets it to the Temp path, which affects instances already
        /// created.
        /// </summary>
        private static string strmetaDataFileloc = "";
        /// <summary>
        /// Next message number written into records; it carries across flushes and instances until
        /// Resetpreviousdata.
        /// </summary>
        private static int imsgCount = 0;
        static object fileLock = new object();

        /// <summary>
        /// Total packet bytes written so far. Each record stores this plus one as its start.
        /// Messages of 30 and 40 bytes get starts 1 and 31 and leave this at 70.
        /// </summary>
        private static int iprevpktlen = 0;

        private List<byte> m_metadata = null;

        /// <summary>
        /// Only CreateDataFiles assigns these fields. WritedatatoFile opens its own local streams
        /// of the same names, so CloseFile never touches those.
        /// </summary>
        private FileStream metadataStream = null;
        private FileStream pktDataStream = null;

        private CClinerawdata<PDMessageStSpCwInd> CClinedatalst = null;
        public CClinerawdata<PDMessageStSpCwInd> CClineFiledata
        {
            get { return CClinedatalst; }
            set { CClinedatalst = value; }
        }

        /// <summary>
        /// Index of the first message not yet written. WritedatatoFile writes from here to Count,
        /// then moves it up to Count.
        /// </summary>
        public int prevPktCount = 0;
        public string strpktDataFileloc = "";


        /// <summary>
        /// The delete call also resets prevPktCount and the list. The list is then replaced again
        /// with no OnAdd handler attached, so adding messages writes nothing by itself.
        /// </summary>
        public WritePacketDatatoFile_UT()
        {
            prevPktCount = 0;
            strmetaDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp\\mdata.gdat";
            strpktDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp\\pktdata.gpkt";
            DeletFilesifExits();

            CClinedatalst = new CClinerawdata<PDMessageStSpCwInd>();
            m_metadata = new List<byte>();

        }
        void M_PDmessagesRawdata_OnAdd(object sender, EventArgs e)
        {
            FlushDatatoFileinIntervals();
        }
        /// <summary>
        /// Zeroing both counters makes the next write append records for the whole list again, with
        /// offsets restarting at 1. imsgCount is not reset.
        /// </summary>
        public void FlushdatatoFile()
        {
            iprevpktlen = 0;
            prevPktCount = 0;
            WritedatatoFile();
        }
        public void FlushDatatoFileinIntervals()
        {

            // Writes only when more than 20 messages are pending, for example at 21 with
            // prevPktCount 0.
            if (CClinedatalst.Count - prevPktCount > 20)
            {
                WritedatatoFile();
            }
        }
        /// <summary>
        /// For each pending message, writes a ten-byte record (start plus one, codeword index,
        /// count with port), then the message's raw bytes. Append mode creates either file if it is
        /// missing. Both writes happen under the static lock.
        /// </summary>
        void WritedatatoFile()
        {
            lock (fileLock)
            {
                int csize = 4;
                using (FileStream metadataStream = new FileStream(strmetaDataFileloc, FileMode.Append, FileAccess.Write))
                {
                    using (FileStream pktDataStream = new FileStream(strpktDataFileloc, FileMode.Append, FileAccess.Write))
                    {
                        for (int j = prevPktCount; j < CClinedatalst.Count; j++)
                        {
                            metadataStream.Write(getmetaDatabytes(false, iprevpktlen + 1, 0), 0, csize);
                            metadataStream.Write(getmetaDatabytes(true, 0, CClinedatalst[j].iCodeWordIndex), 0, 2);
                            byte[] msgCount = getmetaDatabytes(false, imsgCount, 0);
                            // Overwrites the count's top byte with the port in bits 6 and 7; port
                            // 3 gives 0xC0. Decodemetadata reads the port back from these bits.
                            msgCount[3] = (byte)((CClinedatalst[j].iPortInd & 0x03) << 6);  // Appending Port Info Bit with message count
                            metadataStream.Write(msgCount, 0, csize);
                            imsgCount++;

                            byte[] data = CClinedatalst[j].Rawdatalst.ToArray();
                            // An empty message is logged but still gets a record. The offset
                            // doesn't advance, so the next record repeats the same start.
                            if (data.Length == 0)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Raw data list in Packet data is missing");
                            }
                            pktDataStream.Write(data, 0, data.Length);
                            iprevpktlen += data.Length;
                        }
                        prevPktCount = CClinedatalst.Count;
                        // The using blocks dispose the local streams; this call only affects the
                        // field streams.
                        CloseFile();
                    }
                }
            }
        }
        /// <summary>
        /// With false, returns iprevLoc as four little-endian bytes, so 300 gives 2C 01 00 00. With
        /// true, returns icordword as two bytes, so 300 gives 2C 01.
        /// </summary>
        private byte[] getmetaDatabytes(bool IsCordwordInd, int iprevLoc = 0, int icordword = 0)
        {
            byte[] data = new byte[4];
            if (IsCordwordInd == false)
            {
                data[0] = (byte)(iprevLoc & 0xFF);
                data[1] = (byte)((iprevLoc >> 8) & 0xFF);
                data[2] = (byte)((iprevLoc >> 16) & 0xFF);
                data[3] = (byte)((iprevLoc >> 24) & 0xFF);
            }
            else
            {
                data = new byte[2];
                data[0] = (byte)(icordword & 0xFF);
                data[1] = (byte)((icordword >> 8) & 0xFF);
            }

            return data;
        }

        /// <summary>
        /// FileShare.None blocks other opens of these paths until CloseFile closes the streams.
        /// </summary>
        private void CreateDataFiles()
        {
            metadataStream = new FileStream(strmetaDataFileloc, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            pktDataStream = new FileStream(strpktDataFileloc, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        /// <summary>
        /// If a delete throws, a message box is shown, and the prevPktCount and list resets are
        /// skipped.
        /// </summary>
        public void DeletFilesifExits()
        {
            try
            {
                if (File.Exists(strmetaDataFileloc))
                    File.Delete(strmetaDataFileloc);
                if (File.Exists(strpktDataFileloc))
                    File.Delete(strpktDataFileloc);
                prevPktCount = 0;
                CClinedatalst = new CClinerawdata<PDMessageStSpCwInd>();
            }
            catch (Exception)
            {
                MessageBox.Show("Error while deleting file");
            }
        }
        public void CloseFile()
        {
            if (metadataStream != null && metadataStream.CanWrite)
                metadataStream.Close();
            if (pktDataStream != null && pktDataStream.CanWrite)
                pktDataStream.Close();
        }
        public void WriteEnddatatoFile()
        {
            // FlushdatatoFile zeroes these same counters again before writing the whole list.
            prevPktCount = 0;
            iprevpktlen = 0;
            FlushdatatoFile();
            CloseFile();
        }
        public void Resetpreviousdata()
        {
            // Restarts offsets and message numbers. It switches both paths to the main SignalFiles
            // files the reader uses; the static metadata path changes for every instance, the
            // packet path only for this one.
            iprevpktlen = 0;
            imsgCount = 0;
            strmetaDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            strpktDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
        }
    }


    /// <summary>
    /// Builds a PPS data object byte by byte in call order. Call AddRealTimeFalgFeilds before
    /// AddPPSStatusMessage, because the flags byte is copied into the object at that point.
    /// </summary>
    public class PPSStatusMessage
    {
        public List<byte> m_PPSDataObject;

        public byte m_RealTimeFalg;

        public List<byte> GetListofByteData()
        {
            return m_PPSDataObject;
        }

        public byte[] GetRawData_InBytes()
        {

            return m_PPSDataObject.ToArray();
        }

        public PPSStatusMessage()
        {
            m_PPSDataObject = new List<byte>();
        }


        public bool ClearDataObjects()
        {
            m_PPSDataObject.Clear();
            return true;
        }
        /// <summary>
        /// Appends four bytes: voltage low byte, voltage high byte, current, then the current
        /// flags. 500 (0x01F4) gives F4 01, and voltage bits above 16 are dropped.
        /// </summary>
        public bool AddPPSStatusMessage(int outputVoltage, byte outputCurrent)
        {
            bool isSucess = false;
            try
            {
                //2 OBJ Channel 1 Req Output Voltage
                //1 OBJ Channel 1 Req Output Current
                //1-bit OBJ Channel 1 Temperature Status
                //7-bits OBJ Channel 1 Real Time Flags
                byte[] OutputVoltagebuff = new byte[2];
                OutputVoltagebuff[0] = (byte)(outputVoltage );
                OutputVoltagebuff[1] = (byte)(outputVoltage>>8);
                m_PPSDataObject.AddRange(OutputVoltagebuff);
                m_PPSDataObject.Add(outputCurrent);
                m_PPSDataObject.Add(m_RealTimeFalg);
                isSucess = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "AddPPSStatusMessage" + ex);
            }
            return isSucess;
        }
        /// <summary>
        /// Places the temperature value from bit 1 upward. Bit 3 is set only when eprMode is false
        /// and OperatingModeFlag is true. Temperature 2 with the flag set gives 0x0C, and the
        /// result replaces any earlier flags.
        /// </summary>
        public bool AddRealTimeFalgFeilds(byte iPresentTemperatureFlag, bool OperatingModeFlag = false, bool eprMode = false)
        {
            //1-bit OBJ Channel 1 Temperature Status
            //7-bits OBJ Channel 1 Real Time Flags
            bool isSucess = false;
            byte falgs = 0;
            try
            {
                falgs |= (byte)(iPresentTemperatureFlag << 1);
                byte Operatingmode = 0;
                if (eprMode == false)
                {
                    if (OperatingModeFlag)
                    {
                        Operatingmode |= (1 << 3);
                    }
                }
                falgs |= Operatingmode;
                m_RealTimeFalg = falgs;
                isSucess = true;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "AddPPSStatusMessage" + ex);
            }
            return isSucess;
        }
        /// <summary>
        /// Keeps the low nine bits of datasize, so 600 becomes 88. Chunked sets bit 15 and leaves
        /// bit 9 clear. Size 4 chunked gives 0x8004, appended in BitConverter's host byte order (04
        /// 80 on little-endian machines).
        /// </summary>
        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool sucess = false;
            try
            {
                ushort extHeader = 0;

                extHeader |= (ushort)(datasize & (0x1FF));//Bits 8:0 Number of Data Bytes, data field is less than 511 so 9 bits are enough
                if (Chunked)
                {
                    extHeader |= ((0) << (9));//Bits 9 Request Chunk
                    extHeader |= ((1) << (15));//Bits 15 Chunked
                }

                List<byte> mgsByte = (BitConverter.GetBytes(extHeader)).ToList();
                m_PPSDataObject.AddRange(mgsByte);
                sucess = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return sucess;

        }
    }

    /// <summary>
    /// Writes straight to the main SignalFiles files. The constructor deletes those files and
    /// subscribes to the list's OnAdd, so every add checks the 20-message threshold. Paths and
    /// counters are static, shared by every instance and reset only by the static
    /// Resetpreviousdata.
    /// </summary>
    public class WritePacketDatatoFile_Decoder
    {
        private static string strMetaDataFileLoc = "";
        private static string strPktDataFileLoc = "";
        private static int iMsgCount = 0;

        static object fileLock = new object();

        private static int iPrevPktLen = 0;

        private FileStream metaDataStream = null;
        private FileStream pktDataStream = null;

        private CClinerawdata<PDMessageStSpCwInd> ccLineDataLst = null;
        public CClinerawdata<PDMessageStSpCwInd> CCLineFileData
        {
            get { return ccLineDataLst; }
            set { ccLineDataLst = value; }
        }

        public int prevPktCount = 0;


        public WritePacketDatatoFile_Decoder()
        {
            prevPktCount = 0;
            strMetaDataFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            strPktDataFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
            // Deleting also builds and subscribes a list, but the next line replaces it. The
            // handler attached below is the one that stays active.
            DeletFilesifExits();

            ccLineDataLst = new CClinerawdata<PDMessageStSpCwInd>();


            // Each add then runs FlushDatatoFileinIntervals, so writes happen in batches once more
            // than 20 messages are pending.
            ccLineDataLst.OnAdd += M_PDmessagesRawdata_OnAdd;

        }
        void M_PDmessagesRawdata_OnAdd(object sender, EventArgs e)
        {
            FlushDatatoFileinIntervals();
        }
        public void FlushdatatoFile()
        {
            // Leaves prevPktCount and the offset as they are, so only pending messages are
            // appended.
            WritedatatoFile();
        }
        public void FlushDatatoFileinIntervals()
        {

            if (ccLineDataLst.Count - prevPktCount > 20)
            {
                WritedatatoFile();
            }
        }
        /// <summary>
        /// Same record layout as WritePacketDatatoFile_UT, but with this class's own lock and
        /// counters.
        /// </summary>
        void WritedatatoFile()
        {
            lock (fileLock)
            {
                int csize = 4;
                using (FileStream metadataStream = new FileStream(strMetaDataFileLoc, FileMode.Append, FileAccess.Write))
                {
                    using (FileStream pktDataStream = new FileStream(strPktDataFileLoc, FileMode.Append, FileAccess.Write))
                    {
                        for (int j = prevPktCount; j < ccLineDataLst.Count; j++)
                        {
                            // Continuing the offset across flushes keeps each record's start
                            // aligned with the bytes already in the packet file.
                            metadataStream.Write(getmetaDatabytes(false, iPrevPktLen + 1, 0), 0, csize);
                            metadataStream.Write(getmetaDatabytes(true, 0, ccLineDataLst[j].iCodeWordIndex), 0, 2);
                            byte[] msgCount = getmetaDatabytes(false, iMsgCount, 0);
                            msgCount[3] = (byte)((ccLineDataLst[j].iPortInd & 0x03) << 6);  // Appending Port Info Bit with message count
                            metadataStream.Write(msgCount, 0, csize);
                            iMsgCount++;

                            byte[] data = ccLineDataLst[j].Rawdatalst.ToArray();
                            if (data.Length == 0)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Raw data list in Packet data is missing");
                            }
                            pktDataStream.Write(data, 0, data.Length);
                            iPrevPktLen += data.Length;
                        }
                        prevPktCount = ccLineDataLst.Count;
                        CloseFile();
                    }
                }
            }
        }
        private byte[] getmetaDatabytes(bool IsCordwordInd, int iprevLoc = 0, int icordword = 0)
        {
            byte[] data = new byte[4];
            if (IsCordwordInd == false)
            {
                data[0] = (byte)(iprevLoc & 0xFF);
                data[1] = (byte)((iprevLoc >> 8) & 0xFF);
                data[2] = (byte)((iprevLoc >> 16) & 0xFF);
                data[3] = (byte)((iprevLoc >> 24) & 0xFF);
            }
            else
            {
                data = new byte[2];
                data[0] = (byte)(icordword & 0xFF);
                data[1] = (byte)((icordword >> 8) & 0xFF);
            }

            return data;
        }

        private void CreateDataFiles()
        {
            metaDataStream = new FileStream(strMetaDataFileLoc, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            pktDataStream = new FileStream(strPktDataFileLoc, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        public void DeletFilesifExits()
        {
            try
            {
                if (File.Exists(strMetaDataFileLoc))
                    File.Delete(strMetaDataFileLoc);
                if (File.Exists(strPktDataFileLoc))
                    File.Delete(strPktDataFileLoc);
                prevPktCount = 0;
                // Re-subscribing on the new list keeps adds after a delete flushing to disk.
                ccLineDataLst = new CClinerawdata<PDMessageStSpCwInd>();
                ccLineDataLst.OnAdd += M_PDmessagesRawdata_OnAdd;
            }
            catch (Exception ex)
            {

            }
        }
        public void CloseFile()
        {
            if (metaDataStream != null && metaDataStream.CanWrite)
                metaDataStream.Close();
            if (pktDataStream != null && pktDataStream.CanWrite)
                pktDataStream.Close();
        }
        public void WriteEnddatatoFile()
        {

            FlushdatatoFile();
            CloseFile();
        }
        //Reset called only when user clear message display button.
        public static void Resetpreviousdata()
        {
            // Does not delete or truncate the files, so later records are appended with offsets
            // and numbers starting again from 1 and 0.
            iPrevPktLen = 0;
            iMsgCount = 0;
            strMetaDataFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
            strPktDataFileLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
        }

    }

    public class GroupMessageConfiguration
    {
        public List<GroupMessageInfo> MessageList = new List<GroupMessageInfo>();
        public GroupMessageInfo groupMessageInfo = new GroupMessageInfo();
        public void GetGroupMessages()
        {

            SourceCapability objSourceCapability = new SourceCapability(false);
            SinkCapability objSinkCapability = new SinkCapability();
            RequestMessage objRequestMessage = new RequestMessage(false);
            VendorDefinedMessage objVendorDefinedMessage = new VendorDefinedMessage();
            BatteryStatusMesaage objBatteryStatusMesaage = new BatteryStatusMesaage();
            BISTMessage objBISTMessage = new BISTMessage();

        }
    }
    /// <summary>
    /// Pairs a message object with a timer value that defaults to 100.
    /// </summary>
    public class GroupMessageInfo
    {
        public object MessageDetail;
        public int iTxTimer = 100;
    }

    /// <summary>
    /// Holds the latest DMA count with the local time it was recorded, and the latest timestamp
    /// with its index. Each call overwrites the previous values.
    /// </summary>
    public class LSADCDebugData
    {
        public long m_EstiClkTick = 0;
        public long m_Timestamp = 0;
        public int m_DmaCount = 0;
        public long currTime;
        public int m_TimeInd = 0;
        public Dictionary<int, int> ChDataLog;
        public LSADCDebugData()
        {
            m_Timestamp = 0;
            m_DmaCount = 0;
            currTime = 0;
            m_TimeInd = 0;
            ChDataLog = new Dictionary<int, int>();
        }

        public void AddTimeStampData(int dmaCount)
        {
            m_DmaCount = dmaCount;
            // DateTime.Now.Ticks counts 100-nanosecond units of local time since year 1.
            currTime = DateTime.Now.Ticks;
        }
        public void AddTimeStamp(long timeStamp, int timeInd)
        {
            // Stores the caller's timestamp as given, separate from currTime, which
            // AddTimeStampData sets.
            m_Timestamp = timeStamp;
            m_TimeInd = timeInd;
        }
    }
}
