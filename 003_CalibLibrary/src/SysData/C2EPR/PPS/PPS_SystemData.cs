/*
 * Parses a PPS FRAM image into system details and four per-bank ADC calibration tables.
 * LoadSysDataFromFRAM copies the bytes into one shared FramData buffer, checks the 0x0A0A marker
 * and the stored length, then calls DecodeBlock repeatedly. Each DecodeBlock call scans to the
 * next 0x0A0A header and dispatches on the block ID byte. Detail blocks fill the PPS_SysInfo
 * object, while ADC blocks call DecodeADCCalibrationData once per channel record, storing each
 * record in the bank its own bank byte names. Every step advances the same read offset, so only
 * one load may run at a time.
 */
using System;
using System.Collections.Generic;
using CalibLibrary.DecoderBaseClass;
using CalibLibrary.DecoderBaseClass.Model;
using CalibLibrary.Helper;

namespace CalibLibrary.SysData.C2EPR.PPS
{
    public class PPS_SystemData
    {
        /// <summary>
        /// FRAM revision byte from the SYSTEM_DETAILS block, also copied into Systemdata.FRAM_REV.
        /// </summary>
        private int m_FRAMRev;
        /// <summary>
        /// Single buffer and read cursor shared by every decoding method; each load clears and
        /// refills it, discarding the previous image.
        /// </summary>
        private readonly FramData mFramData;
        private readonly PPS_SysInfo m_SysData = null;
        /// <summary>
        /// Holds the same four dictionary instances as BANK1 to BANK4 in that order, so index 0
        /// reaches exactly what BANK1_CalData returns.
        /// </summary>
        public List<Dictionary<CalibrationPPSChannels, PPSCalibrationData>> MemoryBankList { get; private set; } = null;
        /// <summary>
        /// Calibration per channel for bank 1; only the first record for a channel is stored and
        /// later records for it are ignored.
        /// </summary>
        public Dictionary<CalibrationPPSChannels, PPSCalibrationData> BANK1_CalData { get; private set; } = null;
        public Dictionary<CalibrationPPSChannels, PPSCalibrationData> BANK2_CalData { get; private set; } = null;
        public Dictionary<CalibrationPPSChannels, PPSCalibrationData> BANK3_CalData { get; private set; } = null;
        public Dictionary<CalibrationPPSChannels, PPSCalibrationData> BANK4_CalData { get; private set; } = null;
        public PPS_SysInfo Systemdata { get { return m_SysData; } }
        public int FRAMRev { get { return m_FRAMRev; } set { m_FRAMRev = value; } }
        public int EthernetSetting { get; private set; } = 0;
        public int EthernetSettingCount { get; private set; } = 0;
        public int EthernetSettingValidCount { get; private set; } = 0;


        /// <summary>
        /// Set once the header marker and length check pass, before any block decodes, so it stays
        /// true even when later blocks fail; LoadSysDataFromFRAM only ever sets it to true.
        /// </summary>
        public bool IsFramDataRead = false;

        /// <summary>
        /// The banks are created before the list so MemoryBankList refers to these exact instances;
        /// the BANKn setters are private and nothing here reassigns them.
        /// </summary>
        public PPS_SystemData()
        {
            BANK1_CalData = new Dictionary<CalibrationPPSChannels, PPSCalibrationData>();
            BANK2_CalData = new Dictionary<CalibrationPPSChannels, PPSCalibrationData>();
            BANK3_CalData = new Dictionary<CalibrationPPSChannels, PPSCalibrationData>();
            BANK4_CalData = new Dictionary<CalibrationPPSChannels, PPSCalibrationData>();
            MemoryBankList = new List<Dictionary<CalibrationPPSChannels, PPSCalibrationData>>()
            {
                BANK1_CalData, BANK2_CalData, BANK3_CalData, BANK4_CalData,
            };

            m_SysData = new PPS_SysInfo();
            mFramData = new FramData();
        }

        /// <summary>
        /// Returns false without decoding when the first two bytes are not 0x0A0A or the next two
        /// do not equal the buffer's total length. Otherwise the result is that of the last
        /// DecodeBlock call only, so a failure in an earlier block is not reported.
        /// </summary>
        public bool LoadSysDataFromFRAM(byte[] rawData)
        {
            mFramData.RawData.Clear();
            mFramData.RawData.AddRange(rawData);
            // The code treats ReadOffset as the index of the last byte consumed, so -1 makes the
            // first read start at byte 0.
            mFramData.ReadOffset = -1;
            var ssn1 = mFramData.Get2ByteInt();
            if (ssn1 != 0x0A0A) return false;
            // Example: a 300-byte image must carry 300 in these two bytes, so a truncated read
            // fails here.
            var framLen = mFramData.Get2ByteInt();
            if (framLen != mFramData.RawData.Count) return false;

            IsFramDataRead = true;
            // Carried by reference from one DecodeBlock call to the next; the detail blocks
            // compare against it and move it to where they stopped.
            var blockEnd = 0;
            var ret = false;
            var lastOffset = 0;
            // Ends when a pass leaves the offset unchanged or the offset reaches the last byte.
            // When ApplicationType is not C2Gen2 nothing is read, the offset stays put and the
            // method returns false after one pass.
            do
            {
                lastOffset = mFramData.ReadOffset;
                if (HelperModule.ApplicationType == AppType.C2Gen2)
                {
                    ret = DecodeBlock(mFramData.ReadOffset, ref blockEnd);
                }

            } while (mFramData.ReadOffset != lastOffset && mFramData.ReadOffset < mFramData.RawData.Count - 1);

            return ret;
        }

        /// <summary>
        /// Reads one channel record: bank number, channel code, point count and a type letter, one
        /// byte each, then pairs of 2-byte values until the count is reached and a ';' follows. It
        /// returns false only for an unknown type letter; every other outcome, including a logged
        /// exception, returns true.
        /// </summary>
        private bool DecodeADCCalibrationData()
        {
            var ret = true;
            var bankNo = mFramData.Get1ByteInt();
            var channelData = mFramData.Get1ByteInt();
            var noOfresult = mFramData.Get1ByteInt();
            var dataType = mFramData.Get1ByteInt();
            var pData = new PPSCalibrationData();

            try
            {
                // The byte is cast straight to the enum, so an unlisted code does not fail here; a
                // channel of None is skipped when storing.
                pData.Channel = (CalibrationPPSChannels)channelData;
                if (dataType == 'A') // A (65) Current
                {
                    pData.Type = ChannelType.Current;
                }
                else if (dataType == 'V') // V (86) Voltage
                {
                    pData.Type = ChannelType.Voltage;
                }
                else
                {
                    // The four header bytes are already consumed; the false result ends the
                    // caller's record loop.
                    pData.Type = ChannelType.None;
                    return false;
                }

                // The loop variable is not used for reading; each pass takes four bytes through
                // the shared offset, and the normal exit is the ';' check below.
                var count = 0;
                for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
                {
                    double data = 0;
                    // On C2 the first value is scaled by type, e.g. a stored 1234 becomes 12.34
                    // for current or 123.4 for voltage; other application types keep the raw
                    // integer.
                    if (HelperModule.ApplicationType == AppType.C2)
                    {
                        if (dataType == 'A') // A (65) Current
                        {
                            data = mFramData.Get2ByteInt() * 0.01;
                        }

                        if (dataType == 'V') // V (86) Voltage
                        {
                            data = mFramData.Get2ByteInt() * 0.1;
                        }
                    }
                    else
                    {
                        data = mFramData.Get2ByteInt();
                    }

                    // The second 2-byte value is wrapped in a ChannelElement and stored together
                    // with the first value through AddCalData.
                    var value = mFramData.Get2ByteInt();
                   var pElement = new ChannelElement(value, 0, 0);
                   pData.AddCalData(pElement, data);
                    count++;
                    // Both conditions must hold: a ';' after fewer than noOfresult points is read
                    // as data, and reaching the count without a ';' keeps reading. Example:
                    // noOfresult 3 consumes three pairs, 12 bytes, then the ';', leaving the
                    // offset on it.
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == ';' && count == noOfresult)
                    {
                        mFramData.ReadOffset++;
                        break;
                    }
                }

                // Runs on every parsed record, including one whose points ran to the buffer end
                // without a terminator.
                pData.SlopCalculation();
                // Records for channel None or a bank number outside 1 to 4 are parsed and then
                // dropped; a channel already in its bank keeps the first record.
                if (pData.Channel != CalibrationPPSChannels.None)
                    switch (bankNo)
                    {
                        case 1:
                            if (!BANK1_CalData.ContainsKey(pData.Channel))
                                BANK1_CalData.Add(pData.Channel, pData);
                            break;
                        case 2:
                            if (!BANK2_CalData.ContainsKey(pData.Channel))
                                BANK2_CalData.Add(pData.Channel, pData);
                            break;
                        case 3:
                            if (!BANK3_CalData.ContainsKey(pData.Channel))
                                BANK3_CalData.Add(pData.Channel, pData);
                            break;
                        case 4:
                            if (!BANK4_CalData.ContainsKey(pData.Channel))
                                BANK4_CalData.Add(pData.Channel, pData);
                            break;
                    }

            }
            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeADCCalibrationData()" + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Finds the next block header at or after start, reads its ID byte and decodes that
        /// block's body, leaving blockEnd at the offset where it stopped. Any exception, including
        /// an index past the buffer end, is logged and returns false.
        /// </summary>
        private bool DecodeBlock(int start, ref int blockEnd)
        {
            var ret = true;
            try
            {
                if (start > mFramData.RawData.Count)
                    ret = false;

                var blockId = C2_GEN2_PPS_FRAM_BLOCKID.NONE;
                var preBlockEnd = mFramData.RawData.Count;

                var foundHeader = false;
                // Bytes start+1 and start+2 are tested because the offset names the last byte
                // consumed; a match sets the offset to start so the next read begins at the
                // marker. Example: previous block ends at 40 with the marker at 41 and 42, so the
                // match is immediate.
                do
                {
                    //[10][10][<message ID>][<message length>][<message version>][<message text spaces> to 1 MB]
                    if (mFramData.RawData[start + 1] == 0x0A && mFramData.RawData[start + 2] == 0x0A)
                    {
                        foundHeader = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }
                } while (!foundHeader && start < mFramData.RawData.Count - 1);

                // Consumes the two marker bytes; reaching the buffer end without a header fails
                // here or through the index exception caught below.
                var messageID = mFramData.Get2ByteInt();
                if (messageID != 0x0A0A) return false;

                // This is the whole buffer size, not a length read from the block, so the checks
                // below only test that blockEnd lies before the end of the buffer.
                var messageLength = preBlockEnd;
                // The ID is a single byte cast to the enum; values without a case go to default
                // and fail.
                blockId = (C2_GEN2_PPS_FRAM_BLOCKID)mFramData.Get1ByteInt();

                switch (blockId)
                {
                    case C2_GEN2_PPS_FRAM_BLOCKID.NONE:
                        // blockEnd becomes the buffer size, so later SYSTEM_DETAILS and
                        // MANUFACTURING_DETAILS blocks fail their check; the caller still
                        // continues because three bytes were consumed.
                        ret = false;
                        blockEnd = mFramData.RawData.Count;
                        break;

                    case C2_GEN2_PPS_FRAM_BLOCKID.SYSTEM_DETAILS:
                        if (messageLength > blockEnd)
                        {
                            // Fixed layout after the ID: revision (1 byte), serial (2), board
                            // revision (1), IDN text (50), license (2), usage (2).
                            m_FRAMRev = mFramData.Get1ByteInt();
                            m_SysData.FRAM_REV = m_FRAMRev;
                            m_SysData.System_Serial_Number = mFramData.Get2ByteInt();
                            m_SysData.PPS_Board_Rev = mFramData.Get1ByteInt();
                            m_SysData.IDN = mFramData.GetString(50);
                            m_SysData.License = mFramData.Get2ByteInt();
                            m_SysData.Usage = mFramData.Get2ByteInt();

                            // An optional ';' terminator is skipped so the next header scan starts
                            // after it; without one the scan starts one byte earlier and still
                            // finds the marker.
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            ret = true;
                        }
                        else
                            ret = false;
                        break;

                    case C2_GEN2_PPS_FRAM_BLOCKID.MANUFACTURING_DETAILS:
                        if (messageLength > blockEnd)
                        {
                            // Stored as month (1 byte) then year (2 bytes), and the day is always
                            // 1. A month of 0 or above 12 makes the DateTime constructor throw,
                            // which is logged and returns false.
                            var mfgmonth = mFramData.Get1ByteInt();
                            var mfgyear = mFramData.Get2ByteInt();

                            var mfgdate = 1;
                            m_SysData.Manufacturing_Date = new DateTime(mfgyear, mfgmonth, mfgdate);
                            m_SysData.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                        break;

                    case C2_GEN2_PPS_FRAM_BLOCKID.CALIBRATION_DETAILS:
                        // blockEnd is replaced by a fixed 92 before the check, so this block only
                        // needs a buffer longer than 92 bytes, whatever earlier blocks set.
                        blockEnd = 92;
                        if (messageLength > blockEnd)
                        {
                            // Each date is day (1 byte), month (1) and year (2), followed by a
                            // 20-byte name; an impossible date throws and the block fails through
                            // the catch.
                            var day = mFramData.Get1ByteInt();
                            var month = mFramData.Get1ByteInt();
                            var year = mFramData.Get2ByteInt();
                            m_SysData.Calibration_Date = new DateTime(year, month, day); // Calibration Date

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData.Calibration_Due = new DateTime(year, month, day); // Calibrate due

                            m_SysData.Name = mFramData.GetString(20);

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                        break;

                    case C2_GEN2_PPS_FRAM_BLOCKID.ADC_BANK1_CALIBRATION:
                    case C2_GEN2_PPS_FRAM_BLOCKID.ADC_BANK2_CALIBRATION:
                    case C2_GEN2_PPS_FRAM_BLOCKID.ADC_BANK3_CALIBRATION:
                    case C2_GEN2_PPS_FRAM_BLOCKID.ADC_BANK4_CALIBRATION:
                        // Decodes channel records back to back until one fails or the next two
                        // bytes are 0x0A, 0x0A, the start of the next header. Where each record is
                        // stored comes from its own bank byte, not from this block ID. If the
                        // buffer ends with no header, the index test throws and the block reports
                        // false, but records already stored stay.
                        var crcCheck = false;
                        var decodeOk = false;
                        do
                        {
                            decodeOk = DecodeADCCalibrationData();
                            crcCheck = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A &&
                                        mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                        } while (decodeOk && !crcCheck);

                        blockEnd = mFramData.ReadOffset;
                        // True even when the loop stopped on an unknown type letter.
                        ret = true;
                        break;

                    default:
                        ret = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeBlock()" + ex.ToString());
                ret = false;
            }
            return ret;
        }
    }
}
