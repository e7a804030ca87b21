/*
 * Reads little-endian integers and strings out of a raw FRAM byte list. The sequential readers
 * advance ReadOffset before each byte, so reading starts one past the current offset, and they add
 * the bytes consumed to BlockCheck; the address-based overloads read at a given index and leave
 * ReadOffset alone. Most readers catch index errors, report them through HelperModule.Debug and
 * return 0 or a single space, while Get1ByteInt() lets the exception through.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CalibLibrary.Helper;

namespace CalibLibrary
{
    public class FramData
    {
        private readonly HardwareBoard hardwareBoard;
        private int endofFRAMIndication = 0;

        /// <summary>
        /// Read offset for the rawdata we received from the device
        /// </summary>
        public int ReadOffset { get; set; }

        /// <summary>
        /// Raw Data in bytes from device.
        /// </summary>
        public List<byte> RawData { get; set; }

        /// <summary>
        /// Running count of bytes the sequential readers have consumed; GetString(address, length)
        /// also adds to it.
        /// </summary>
        public int BlockCheck { get; set; }
        public int ADC_ChannelCheck { get; set; }

        public FramData()
        {
            RawData = new List<byte>();
            ReadOffset = 0;
        }

        /// <summary>
        /// Example: with ReadOffset 0, RawData[1] = 0x34 and RawData[2] = 0x12, returns 0x1234
        /// (4660) and leaves ReadOffset at 2. If the read fails, ReadOffset has moved by one only,
        /// yet BlockCheck still grows by two.
        /// </summary>
        public int Get2ByteInt()
        {
            ReadOffset++;
            int RetVal = 0;
            try
            {
                RetVal = (RawData[ReadOffset + 1] << 8) + RawData[ReadOffset];
                ReadOffset++;
            }
            catch (Exception exp)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, exp);
            }
            BlockCheck += 2;
            return RetVal;
        }
        /// <summary>
        /// Reads RawData[address] as the low byte and RawData[address + 1] as the high byte,
        /// returning 0 when either is out of range.
        /// </summary>
        public int Get2ByteInt(int address)
        {
            int RetVal = 0;
            try
            {
                RetVal = (RawData[address + 1] << 8) + RawData[address];
            }
            catch (Exception exp)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, exp);
            }
            return RetVal;
        }
        /// <summary>
        /// No try block here, so reading past the end throws ArgumentOutOfRangeException to the
        /// caller after ReadOffset has already moved.
        /// </summary>
        public int Get1ByteInt()
        {
            ReadOffset++;
            int RetVal = RawData[ReadOffset];
            BlockCheck++;
            return RetVal;
        }

        /// <summary>
        /// Byte i lands at bit 8*i, so bytes 0x01, 0x02 with length 2 give 0x0201 (513). On failure
        /// the bytes read so far are returned.
        /// </summary>
        public ulong GetNByte(int length)
        {
            ulong RetVal = 0;
            int value = 0;
            try
            {
                for (int i = 0; i < length; i++)
                {
                    ReadOffset++;
                    BlockCheck++;
                    value = RawData[ReadOffset];
                    RetVal |= ((ulong)value << (8 * i));
                }
            }
            catch (Exception exp)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, exp);
            }
            return RetVal;
        }
        public int Get1ByteInt(int address)
        {
            int RetVal = 0;
            try
            {
                RetVal = (RawData[address]);
            }
            catch (Exception exp)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, exp);
            }
            return RetVal;
        }
        /// <summary>
        /// Copies starting at RawData[ReadOffset+1]. NUL, 0x01 and 0x07 characters are removed
        /// and the result is trimmed. If fewer bytes remain, the unfilled zeros are stripped, but
        /// BlockCheck still grows by the full length.
        /// </summary>
        public string GetString(int length)
        {
            string RetVal = " ";
            byte[] byteArr = new byte[length];
            int noOfbyte = 0;
            try
            {
                for (int i = ReadOffset + 1; i < RawData.Count && noOfbyte < length; i++, noOfbyte++)
                {
                    ReadOffset++;
                    byteArr[noOfbyte] = RawData[i];
                }
                RetVal = Encoding.UTF8.GetString(byteArr, 0, byteArr.Length)
                    .Replace("\0", "")
                    .Replace("\x0001", "").Replace("\x0007", "").Trim();
                BlockCheck += length;
            }
            catch (Exception exp)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, exp);
            }
            return RetVal;
        }
        /// <summary>
        /// Same cleaning as GetString(length), but starting at address; address is a local copy, so
        /// neither the caller's value nor ReadOffset moves.
        /// </summary>
        public string GetString(int address, int length)
        {
            string RetVal = " ";
            byte[] byteArr = new byte[length];
            int noOfbyte = 0;
            try
            {
                for (int i = address; i < RawData.Count && noOfbyte < length; i++, noOfbyte++)
                {
                    address++;
                    byteArr[noOfbyte] = RawData[i];
                }
                RetVal = Encoding.UTF8.GetString(byteArr, 0, byteArr.Length)
                    .Replace("\0", "")
                    .Replace("\x0001", "").Replace("\x0007", "").Trim();
                BlockCheck += length;
            }
            catch (Exception exp)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, exp);
            }
            return RetVal;
        }
    }
}
