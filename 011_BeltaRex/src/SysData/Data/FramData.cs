using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Timers;
using AppFrameWork;


namespace BeltaRex.SysData.Data
{
    /// <summary>
    /// Reads and writes the device configuration memory over Ethernet. RawData collects bytes that
    /// have been read and ReadOffset walks through them. SetRawData collects bytes to be written.
    /// </summary>
    internal class FramData
    {
        /// <summary>
        /// Counts consecutive 0x3B bytes. Four in a row mark the end of the memory image. The count
        /// is carried across Read calls, so an end marker split over two chunks is still found.
        /// </summary>
        private int endofFRAMIndication = 0;

        public int ReadOffset { get; set; }
        public int SetOffset { get; set; }

        public List<byte> RawData { get; private set; }
        public List<byte> SetRawData { get; private set; }

        /// <summary>
        /// SetRawData is not created here. Call ClearSetRawData before any Set method, or the first
        /// Add will throw.
        /// </summary>
        public FramData()
        {
            RawData = new List<byte>();
            ReadOffset = 0;
        }

        /// <summary>
        /// Read FRAM data from MCU, read only useful data.
        /// </summary>
        /// <returns></returns>
        public List<byte> GetFRAMdata()
        {
            // The first four bytes are a header. Bytes 0-1 hold the 0x0A0A start signature and
            // bytes 2-3 hold the total image length. Both are little-endian.
            int offSet = 0; // MCU read offset or start
            int fLen;       // whole FRAM length
            bool status;    // Read status
            // The image is fetched in chunks of at most 200 bytes. For example, with fLen 500 the
            // reads are 200 at offset 4, 200 at offset 204, and then 96 at offset 404.
            int tLen = 200; // total max read in 255, as 5 extra char used for max length,data offset

            int remainingRead;
            RawData = new List<byte>();
            endofFRAMIndication = 0;
            bool RawDataStatus;

            // std eol signature
            Read(offSet, 4);

            // This only works if RawData is empty at this point, because the header is read from
            // index 0. The reset above guarantees that.
            int eol = Get2ByteInt(0);

            // The read stops here if the signature is wrong. The caller gets whatever header bytes
            // were read, not an empty list.
            if (eol != 0x0A0A)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "FRAM Start data was not proper", DebLogIdentifier.Debug_log_All);
                return RawData;
            }

            // fLen counts the four header bytes too. That is why the later check compares it
            // against RawData.Count.
            fLen = Get2ByteInt(2);
            offSet = offSet + 4;
            remainingRead = fLen - offSet;
            status = false;

            // The loop exits once 200 or fewer bytes remain, so the tail is always read by the
            // single call below. It also stops early when Read returns false, which happens once
            // it has seen the end marker.
            if (fLen > tLen)
            {
                do
                {
                    status = Read(offSet, tLen);
                    offSet = offSet + tLen;
                    remainingRead = remainingRead - tLen;
                }
                while (status && remainingRead > tLen);
            }

            // This runs even if the chunk loop stopped early, and it reads the tail at the current
            // offset.
            if (remainingRead > 0)
            {
                status = Read(offSet, remainingRead);
            }

            // status is true here only if the last Read saw no four-0x3B marker. Only then is the
            // length and trailer re-checked on the whole buffer.
            if (status)
            {
                status = false;
                endofFRAMIndication = 0;

                // The image is accepted only when its length matches the header exactly and its
                // last four bytes are all 0x3B.
                if (fLen == RawData.Count)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // This walks backwards from the last byte. Any byte other than 0x3B resets
                        // the count, so exactly the final four must match.
                        if (RawData[RawData.Count - 1 - i] == 0x3B)
                        {
                            endofFRAMIndication++;
                            if (endofFRAMIndication == 4)
                            {
                                status = true;
                                break;
                            }
                        }
                        else
                        {
                            endofFRAMIndication = 0;
                        }
                    }
                }

                if (status == false)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "System Details data length is improper " + RawData.Count.ToString(), DebLogIdentifier.Debug_log_All);
            }

            RawDataStatus = false;

            return RawData;
        }

        /// <summary>
        /// Read FRAM data from MCU
        /// </summary>
        public bool Read(int startOffset, int length)
        {
            // The same 1024-byte buffer is reused for the request and then replaced for the
            // response. A length above 1024 would overrun the copy loop below.
            byte[] buff = new byte[1024];
            // The return value is inverted. It is true when no four-0x3B end marker was found in
            // this chunk, and false once the marker appears.
            bool Data_absent = true;
            try
            {
                // The offset is split into two bytes. Addresses above 0xFFFF lose their upper
                // bits.
                byte byteStartLowOffset = (byte)(startOffset);
                byte byteStartHighOffset = (byte)(startOffset >> 8);

                byte byteLengLowOffset = (byte)(length);
                byte byteLengHighOffset = (byte)(length >> 8);

                int no_bytes = length;

                buff[0] = 0x6C;

                buff[1] = 0x01;

                // Byte 2 depends on the application type. For any other type it stays 0.
                if (FWAppObj.FWHost.ApplicationType == AppType.ARD)
                    buff[2] = 0x56;

                else if (FWAppObj.FWHost.ApplicationType == AppType.LD)
                    buff[2] = 0x50;

                // Only one byte of length is sent. This is why callers keep chunks at 200 bytes or
                // fewer.
                buff[3] = (byte)no_bytes;

                buff[4] = 0x02;

                // The address is sent high byte first, which is the opposite order from the data
                // values.
                buff[5] = byteStartHighOffset;
                buff[6] = byteStartLowOffset;

                bool bStatus = PD_Controller.EthernetCommunication.Write(buff, "");
                // This fixed 100 ms pause comes between the request and the response read. It is
                // not driven by any acknowledgement.
                Wait(100);

                // Read data from MCU
                buff = new byte[1024];
                buff[0] = 0xFC;
                buff[1] = 0x0;
                buff[2] = 0xE8;
                bStatus = PD_Controller.EthernetCommunication.Read(ref buff, "");
                if (!bStatus)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "ReadValuesFromFRAM() : read failed", DebLogIdentifier.Debug_log_All);
                    return Data_absent;
                }
                Wait(100);

                // Bytes are appended until the four-0x3B marker. The rest of the chunk is then
                // dropped, so RawData can end up shorter than requested.
                for (int i = 0; i < no_bytes; i++)
                {
                    RawData.Add(buff[i]);

                    if (buff[i] == 0x3B)
                    {
                        endofFRAMIndication++;
                        if (endofFRAMIndication == 4)
                        {
                            Data_absent = false;
                            break;
                        }
                    }
                    else
                    {
                        endofFRAMIndication = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, Data_absent stays true. To GetFRAMdata that looks like an
                // ordinary chunk with no end marker.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "WriteToFile : ReadValuesFromFRAM()" + ex);
            }

            return Data_absent;
        }

        /// <summary>
        /// Writes FRAMInput starting at uioffset. Lists of 100 bytes or more are split into 94-byte
        /// frames. A frame is a 6-byte header followed by data. The two branches differ only in
        /// byte 2 (0x56 for ARD, 0x50 otherwise). inofbytes is used as the length only when the
        /// list has fewer than 100 bytes.
        /// </summary>
        public bool Write(List<byte> FRAMInput, int inofbytes, UInt32 uioffset)
        {

            bool status = false;

            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.ARD)
                {
                    int remainingbytes = 0;
                    int h = 0;
                    int nbytes_per_frame = 100; // Used to split up the FRAM data to write 'nbytes_per_frame' per frame until they are < nbytes_per_frame ; 100
                    int milliseconds = 100; // wait time to write a packet of data into FRAM
                    // 94 data bytes plus the 6-byte header make a 100-byte frame.
                    int singlewrite_bytesalone = 94;
                    int msgheaderbytes = 6;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, $"Start Address : {uioffset} , " + $"number of bytes : {inofbytes}", DebLogIdentifier.PD_Controller_Debug_log);

                    byte[] hostSendPacket = new byte[msgheaderbytes + singlewrite_bytesalone]; //inofbytes = 100 = (100 - 6) = 94 is the max that can be  sent in a single go

                    int m = 0;

                    remainingbytes = FRAMInput.Count; // no of bytes entered by the user 

                    h = msgheaderbytes; // keeps track of nBytes 1st element index

                    // Example with 250 bytes: the loop sends 94 at uioffset, then 94 at
                    // uioffset+94, and then stops with 62 left. Those 62 go out below at
                    // uioffset+188.
                    if (remainingbytes >= nbytes_per_frame)
                    {

                        inofbytes = singlewrite_bytesalone; // 94 bytes

                        do
                        {

                            hostSendPacket[0] = 0x6B;
                            hostSendPacket[1] = 0x01;
                            hostSendPacket[2] = 0x56;

                            // The length byte counts the data bytes plus the two address bytes, so
                            // a full frame gives 96.
                            hostSendPacket[3] = (byte)(inofbytes + 0x02); /// no of bytes plus up to bytes 5 and 6 = start address; 0x02 is added for the 2byte start address

                            // Write the start address higher byte
                            hostSendPacket[4] = (byte)(uioffset >> 8);

                            // Write the start address lower byte
                            hostSendPacket[5] = (byte)uioffset;


                            // Every loop pass copies a full 94 bytes. This relies on at least 94
                            // bytes remaining, which the loop condition ensures.
                            for (int i = 0; i < singlewrite_bytesalone; i++)
                            {

                                hostSendPacket[i + msgheaderbytes] = FRAMInput[m];
                                m = m + 1;
                            }

                            status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                            Wait(milliseconds);

                            remainingbytes = remainingbytes - singlewrite_bytesalone;

                            // The address advances by the data size, so the next frame continues
                            // right after this one.
                            uioffset = uioffset + (UInt32)singlewrite_bytesalone;


                        } while (status && remainingbytes > singlewrite_bytesalone);

                        // The final frame reuses the 100-byte buffer, so anything after the
                        // remaining bytes is stale data from the previous frame. The length byte
                        // limits what the device takes.
                        if (status && remainingbytes > 0) // in case if bytes still remain; then it's send as one complete packet
                        {

                            hostSendPacket[0] = 0x6B;
                            hostSendPacket[1] = 0x01;
                            hostSendPacket[2] = 0x56;

                            // This frame's length byte comes from remainingbytes, not inofbytes.
                            hostSendPacket[3] = (byte)(remainingbytes + 0x02);

                            // Write the start address higher byte
                            hostSendPacket[4] = (byte)(uioffset >> 8);

                            // Write the start address lower byte
                            hostSendPacket[5] = (byte)uioffset;


                            for (int i = 0; i < remainingbytes; i++)
                            {

                                hostSendPacket[i + msgheaderbytes] = FRAMInput[m];
                                m = m + 1;
                            }

                            status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                            Wait(milliseconds);

                        }
                    }
                    else
                    {
                        // Short writes get a buffer sized exactly to the input. The length byte
                        // then uses the caller's inofbytes, which should equal FRAMInput.Count.
                        hostSendPacket = new byte[msgheaderbytes + FRAMInput.Count];

                        hostSendPacket[0] = 0x6B;
                        hostSendPacket[1] = 0x01;
                        hostSendPacket[2] = 0x56;

                        hostSendPacket[3] = (byte)(inofbytes + 0x02);

                        // Write the start address higher byte
                        hostSendPacket[4] = (byte)(uioffset >> 8);

                        // Write the start address lower byte
                        hostSendPacket[5] = (byte)uioffset;

                        for (int i = 0; i < FRAMInput.Count; i++)
                            hostSendPacket[i + msgheaderbytes] = FRAMInput[i];

                        status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                        Wait(milliseconds);
                    }
                }
                else
                {
                    int remainingbytes = 0;
                    int h = 0;
                    int nbytes_per_frame = 100; // Used to split up the FRAM data to write 'nbytes_per_frame' per frame until they are < nbytes_per_frame ; 100
                    int milliseconds = 100; // wait time to write a packet of data into FRAM
                    int singlewrite_bytesalone = 94;
                    int msgheaderbytes = 6;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, $"Start Address : {uioffset} , " + $"number of bytes : {inofbytes}", DebLogIdentifier.PD_Controller_Debug_log);

                    byte[] hostSendPacket = new byte[msgheaderbytes + singlewrite_bytesalone]; //inofbytes = 100 = (100 - 6) = 94 is the max that can be  sent in a single go

                    int m = 0;

                    remainingbytes = FRAMInput.Count; // no of bytes entered by the user 

                    h = msgheaderbytes; // keeps track of nBytes 1st element index

                    if (remainingbytes >= nbytes_per_frame)
                    {

                        inofbytes = singlewrite_bytesalone; // 94 bytes

                        do
                        {

                            hostSendPacket[0] = 0x6B;
                            hostSendPacket[1] = 0x01;
                            hostSendPacket[2] = 0x50;

                            hostSendPacket[3] = (byte)(inofbytes + 0x02); /// no of bytes plus up to bytes 5 and 6 = start address; 0x02 is added for the 2byte start address

                            // Write the start address higher byte
                            hostSendPacket[4] = (byte)(uioffset >> 8);

                            // Write the start address lower byte
                            hostSendPacket[5] = (byte)uioffset;


                            for (int i = 0; i < singlewrite_bytesalone; i++)
                            {

                                hostSendPacket[i + msgheaderbytes] = FRAMInput[m];
                                m = m + 1;
                            }

                            status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                            Wait(milliseconds);

                            remainingbytes = remainingbytes - singlewrite_bytesalone;

                            uioffset = uioffset + (UInt32)singlewrite_bytesalone;


                        } while (status && remainingbytes > singlewrite_bytesalone);

                        if (status && remainingbytes > 0) // in case if bytes still remain; then it's send as one complete packet
                        {

                            hostSendPacket[0] = 0x6B;
                            hostSendPacket[1] = 0x01;
                            hostSendPacket[2] = 0x50;

                            hostSendPacket[3] = (byte)(remainingbytes + 0x02);

                            // Write the start address higher byte
                            hostSendPacket[4] = (byte)(uioffset >> 8);

                            // Write the start address lower byte
                            hostSendPacket[5] = (byte)uioffset;


                            for (int i = 0; i < remainingbytes; i++)
                            {

                                hostSendPacket[i + msgheaderbytes] = FRAMInput[m];
                                m = m + 1;
                            }

                            status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                            Wait(milliseconds);

                        }
                    }
                    else
                    {
                        hostSendPacket = new byte[msgheaderbytes + FRAMInput.Count];

                        hostSendPacket[0] = 0x6B;
                        hostSendPacket[1] = 0x01;
                        hostSendPacket[2] = 0x50;

                        hostSendPacket[3] = (byte)(inofbytes + 0x02);

                        // Write the start address higher byte
                        hostSendPacket[4] = (byte)(uioffset >> 8);

                        // Write the start address lower byte
                        hostSendPacket[5] = (byte)uioffset;

                        for (int i = 0; i < FRAMInput.Count; i++)
                            hostSendPacket[i + msgheaderbytes] = FRAMInput[i];

                        status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                        Wait(milliseconds);
                    }
                }
            }
            catch (Exception ex)
            {

                status = false;

                // Any exception is logged and reported as false. Frames sent before the failure
                // are already written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, "Error: FRAM Write failed : Please restart the board and Upload again - " + ex.ToString(), DebLogIdentifier.Debug_log_All);

                return status;

            }
            return status;
        }

        /// <summary>
        /// Write value to FRAM with different bytes of length
        /// </summary>
        /// <param name="FRAMInput"></param>
        /// <param name="inofbytes"></param>
        /// <param name="uioffset"></param>
        /// <returns></returns>
        public bool Write(int FRAMInput, FramByte inofbytes, UInt32 uioffset)
        {
            bool status = false;
            int ms = 100; // wait time to write a packet of data into FRAM
            int msgheaderbytes = 6;
            int totalHostSendPacketBytes = 0;
            try
            {
                // data bytes + hedder(cmd id + starting MCU add)
                if (inofbytes == FramByte.ONE)
                    totalHostSendPacketBytes = msgheaderbytes + 1;
                else if (inofbytes == FramByte.TWO)
                    totalHostSendPacketBytes = msgheaderbytes + 2;
                else if (inofbytes == FramByte.FOUR)
                    totalHostSendPacketBytes = msgheaderbytes + 4;

                // If inofbytes is not ONE, TWO or FOUR, the size is 0. The next write into the
                // array then throws and false is returned.
                byte[] hostSendPacket = new byte[totalHostSendPacketBytes];

                hostSendPacket[0] = 0x6B;
                hostSendPacket[1] = 0x01;
                // The default is 0x50, and ARD overrides it to 0x56. This matches the byte 2
                // choice in Read.
                hostSendPacket[2] = 0x50;

                if (FWAppObj.FWHost.ApplicationType == AppType.ARD)
                    hostSendPacket[2] = 0x56;

                hostSendPacket[3] = (byte)((int)inofbytes + 0x02); /// no of bytes plus up to bytes 5 and 6 = start address; 0x02 is added for the 2byte start address

                // Write the start address higher byte
                hostSendPacket[4] = (byte)(uioffset >> 8);

                hostSendPacket[5] = (byte)(uioffset);// Write the start address lower byte

                if (inofbytes == FramByte.ONE)
                {
                    hostSendPacket[6] = (byte)FRAMInput;
                }
                else if (inofbytes == FramByte.TWO)
                {
                    // The value is stored little-endian. For example, 0x1234 as TWO becomes 0x34
                    // then 0x12.
                    hostSendPacket[6] = (byte)(FRAMInput & 0xff);
                    hostSendPacket[7] = (byte)((FRAMInput >> 8) & 0xff);
                }
                else if (inofbytes == FramByte.FOUR)
                {
                    hostSendPacket[6] = (byte)(FRAMInput & 0xff);
                    hostSendPacket[7] = (byte)((FRAMInput >> 8) & 0xff);
                    hostSendPacket[8] = (byte)((FRAMInput >> 16) & 0xff);
                    hostSendPacket[9] = (byte)((FRAMInput >> 24) & 0xff);
                }

                status = PD_Controller.EthernetCommunication.Write(hostSendPacket, "");
                Wait(ms);
            }
            catch (Exception ex)
            {
                status = false;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, "FRAM Write Failed : Please restart the board and Upload again -  " + ex.ToString(), DebLogIdentifier.Debug_log_All);

                return status;
            }
            return status;  //succes
        }

        /// <summary>
        /// Get 2 byte interger from FRAM data at index pointed by 'offset'.
        /// </summary>
        /// <returns>2 byte Integer</returns>
        public int Get2ByteInt()
        {
            ReadOffset++;
            int value = 0;


            try
            {
                int nextoffset = ReadOffset + 1;

                // If fewer than two bytes remain, this returns 0 and moves the cursor forward by
                // only one.
                if (nextoffset < RawData.Count)
                {
                    // Little-endian: the next byte is the high byte. For example, bytes 0x0A,0x0A
                    // give 0x0A0A.
                    value = (RawData[nextoffset] << 8) + RawData[ReadOffset];

                    ReadOffset++;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "C2SystemData : Get2ByteInt()" + ex);
            }

            return value;
        }

        /// <summary>
        /// Try to Get 2 byte interger from FRAM data at index pointed by 'address'.
        /// Send 0 if fails.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>2 byte Integer</returns>
        public int Get2ByteInt(int address)
        {
            int value = 0;

            try
            {
                // Absolute access that does not move ReadOffset. An index outside RawData is
                // logged and 0 is returned.
                value = (RawData[address + 1] << 8) + RawData[address];
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "C2SystemData : Get2ByteInt()" + ex);
            }

            return value;
        }

        /// <summary>
        /// Set 2 byte Integer at current write offset.
        /// </summary>
        /// <param name="value"></param>
        public void Set2ByteInt(int value)
        {
            SetRawData.Add((byte)(value & 0xff));
            SetRawData.Add((byte)((value >> 8) & 0xff));
        }

        /// <summary>
        /// Set 1 byte Integer at current write offset.
        /// </summary>
        /// <param name="value"></param>
        public void Set1ByteInt(int value)
        {
            SetRawData.Add((byte)value);
        }

        /// <summary>
        /// Appends exactly length bytes: the UTF-8 text padded with zero bytes. If the text is
        /// longer, nothing is appended, which shifts every later field.
        /// </summary>
        public void SetString(string value, int length)
        {
            try
            {
                byte[] Strbytes = Encoding.UTF8.GetBytes(value);

                if (Strbytes.Length > length)
                    return;

                // This size works out to length.
                byte[] FRAM_Location = new byte[Strbytes.Length + (length - Strbytes.Length)];

                for (int i = 0; i < Strbytes.Length; i++)
                {
                    FRAM_Location[i] = Strbytes[i];
                }

                for (int i = 0; i < FRAM_Location.Length; i++)
                    SetRawData.Add(FRAM_Location[i]);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "C2SystemData : SetString()" + ex);
            }
        }

        /// <summary>
        /// Get 1 byte interger from FRAM data at index pointed by 'offset'.
        /// </summary>
        /// <returns>1 byte Integer</returns>
        public int Get1ByteInt()
        {
            // Uses the same pre-increment cursor as Get2ByteInt. Unlike it, reading past the end
            // throws.
            int value = 0;

            ReadOffset++;
            value = RawData[ReadOffset];

            return value;
        }

        /// <summary>
        /// Get string from data at offset
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public string GetString(int length)
        {
            string strValue = " ";
            byte[] abyte = new byte[length];
            int j = 0;

            try
            {
                for (int i = ReadOffset + 1; i < RawData.Count && j < length; i++, j++)
                {
                    ReadOffset++;
                    abyte[j] = RawData[i];
                }

                // If fewer bytes remain than requested, the unused tail is zero. Zero, 0x01 and
                // 0x07 bytes are removed and the result is trimmed.
                strValue = Encoding.UTF8.GetString(abyte, 0, abyte.Length).Replace("\0", "").Replace("\x0001", "").Replace("\x0007", "").Trim();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, "WriteToTextFile : ConvertString()" + ex);
            }

            return strValue;
        }


        /// <summary>
        /// clear setRawData
        /// </summary>
        public void ClearSetRawData()
        {
            SetRawData = new List<byte>();
            SetOffset = 0;
        }

        /// <summary>
        /// clear rawData
        /// </summary>
        public void ClearRawData()
        {
            RawData = new List<byte>();
            ReadOffset = 0;
        }

        /// <summary>
        /// Each line has the form "ID,startHex,byteCount,value,description,isAscii". Lines with
        /// fewer than six fields, and the "ID" header line, are skipped. Any parse error stops the
        /// loop, and an empty list is returned.
        /// </summary>
        public List<RowData> Decodethesheet(string strFileName, FramInput fRAMInput = FramInput.File)
        {
            int noOfbytes = 0;
            int _block = 0;
            List<RowData> RowDataList = new List<RowData>();

            try
            {
                string[] strArray = new string[] { };

                if (fRAMInput == FramInput.File)
                {
                    string[] _fileLines = File.ReadAllLines(strFileName); //gets the file lines.
                    strArray = new string[_fileLines.Length];
                    strArray = _fileLines;
                }

                if (fRAMInput == FramInput.String)
                {
                    // In string mode, rows are separated by '|' instead of line breaks.
                    string[] _storage = strFileName.Split('|'); //gets the file lines.
                    strArray = new string[_storage.Length];
                    strArray = _storage;
                }

                // FramID of the Row
                for (int i = 0; i < strArray.Length; i++)
                {

                    string[] hexValue = strArray[i].Split(',');

                    if (hexValue.Length < 6) continue; // Skip if there is not sufficient data

                    if (hexValue[0] == "ID") continue; // Skip the head Row

                    FRAM_ID frameID = FRAM_ID.NONE;
                    // An unknown ID leaves frameID as NONE, and the row is still kept.
                    Enum.TryParse(hexValue[0], out frameID);

                    // get the block number
                    if (frameID == FRAM_ID.BLOCK_ID)
                        int.TryParse(hexValue[3], out _block);

                    UInt32 _startAddr = Convert.ToUInt32(hexValue[1], 16);
                    int _noOfbytes = Convert.ToInt32(hexValue[2], 10);

                    noOfbytes += _noOfbytes;

                    string strValue = hexValue[3];

                    // The row always produces exactly byteCount bytes. Whatever the value does not
                    // fill stays zero.
                    byte[] current_cell_bytes = new byte[_noOfbytes];

                    int isAsciiLength = Convert.ToInt32(hexValue[5], 10);

                    // If isAscii is 1, the value is stored as UTF-8 text. Text longer than
                    // byteCount throws and ends the decoding.
                    if (isAsciiLength == 1)
                    {
                        byte[] strBytes = Encoding.UTF8.GetBytes(strValue); // ge the individual byte of the text file

                        for (int j = 0; j < strBytes.Length; j++)
                            current_cell_bytes[j] = strBytes[j];
                    }
                    else
                    {
                        if (strValue == "")
                            strValue = "0";

                        //Eg. 003C0A0A this conversion is specially made for the StartFrameOfData-EOLSignature as '0A0A' gives us '2570' which will not be accomplish
                        if (strValue == "0A0A")
                        {
                            UInt32 val = Convert.ToUInt32(strValue, 16); // get  hexa-decimal ToInt32

                            if (_noOfbytes > 0) current_cell_bytes[0] = (byte)(val & 0xff);
                            if (_noOfbytes > 1) current_cell_bytes[1] = (byte)((val >> 8) & 0xff);
                        }
                        else
                        {
                            // Up to four bytes of a decimal value are stored, little-endian.
                            // For example, 300 with byteCount 4 gives 0x2C,0x01,0,0.
                            UInt32 val = Convert.ToUInt32(strValue, 10);// get  Decimal ToInt32
                            if (_noOfbytes > 0) current_cell_bytes[0] = (byte)(val & 0xff);
                            val = val >> 8;
                            if (_noOfbytes > 1) current_cell_bytes[1] = (byte)(val & 0xff);
                            val = val >> 8;
                            if (_noOfbytes > 2) current_cell_bytes[2] = (byte)(val & 0xff);
                            val = val >> 8;
                            if (_noOfbytes > 3) current_cell_bytes[3] = (byte)(val & 0xff);

                        }
                    }

                    RowData currentData = new RowData(frameID, _startAddr, _noOfbytes, strValue, current_cell_bytes)
                    {
                        FramBlock = (FRAM_Blocks)_block,
                        Description = hexValue[4]
                    };

                    RowDataList.Add(currentData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, $"{ex}", DebLogIdentifier.PD_Controller_Debug_log);
                RowDataList.Clear();
            }

            return RowDataList;
        }

        /// <summary>
        /// To write the FRAM data decoded from the sheet
        /// </summary>
        public bool DecodeFRAMDataandWriteToFile(string fileName, int startAddress, FramInput framInput)
        {
            int noOfbytes = 0;
            List<byte> strByteRow = new List<byte>();
            List<RowData> decodedRows = Decodethesheet(fileName, framInput);
            if (decodedRows.Count == 0)
                return false;

            for (int j = 0; j < decodedRows.Count; j++)
            {
                RowData current_row = decodedRows[j];

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, $"{current_row}", DebLogIdentifier.PD_Controller_Debug_log);

                strByteRow.AddRange(current_row.ByteValue);

                noOfbytes += current_row.ByteValue.Length;

            }

            return Write(strByteRow, strByteRow.Count, (UInt32)startAddress);
        }

        /// <summary>
        ///  Wait for requested Miliseconds
        /// </summary>
        public void Wait(int waitTimeMilli)
        {

            if (waitTimeMilli <= 0)
                waitTimeMilli = 1;

            int status = 0;
            Timer t = new Timer(waitTimeMilli);
            t.AutoReset = false;
            t.Elapsed += (s, args) =>
            {
                status = 1;
            };
            t.Start();
            while (status == 0) ;

        }

        /// <summary>
        /// Loads a saved memory image without the device. ReadOffset is set to -1 so the first
        /// Get1ByteInt or Get2ByteInt reads index 0.
        /// </summary>
        public void Add_FramData_From_File_Offline_Debug(List<byte> data)
        {
            try
            {
                if (data != null)
                {
                    RawData?.Clear();
                    RawData?.AddRange(data);
                    ReadOffset = -1;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeInfo, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

    }
}
