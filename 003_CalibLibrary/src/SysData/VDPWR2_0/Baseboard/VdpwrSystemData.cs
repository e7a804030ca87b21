/*
 * Parses a FRAM memory image into calibration tables and system records, then turns raw ADC
 * samples into calibrated values from those tables. LoadSysDataFromFRAM checks the image's leading
 * header and total length, then calls DecodeEachBlock over and over. Each call scans for the next
 * 0x0A0A block header, reads a block id and length, and hands the payload to a reader chosen by
 * that id. Every reader draws from the one mFramData buffer and its ReadOffset cursor, so read
 * order must match the byte layout exactly. ADC records go into the LSADC_Channels or
 * HSADC_Channels dictionary by bank, and the public Decode methods look channels up there. Those
 * methods return NaN until a load has passed the header and length checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalibLibrary.Common.Interfaces;
using CalibLibrary.DecoderBaseClass;
using CalibLibrary.DecoderBaseClass.Model;
using CalibLibrary.Helper;
using CalibLibrary.SysData.VDPWR2_0.BaseClass;

namespace CalibLibrary.SysData.VDPWR2_0.Baseboard
{
    /// <summary>
    /// VDPWR2.0 System Data Container with C2SystemData-style API
    /// Loads and decodes system data from FRAM reading
    /// </summary>
    public class VdpwrSystemData : ISystemData
    {
        #region Fields

        /// <summary>
        /// Holds the one byte buffer and read cursor that every decoder here shares. The code
        /// treats ReadOffset as the index of the last byte consumed, so the next unread byte is at
        /// ReadOffset + 1 and each Get call moves the cursor forward.
        /// </summary>
        private readonly FramData mFramData;
        /// <summary>
        /// Set once an image passes the header and total-length checks. Nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool _isFramDataRead;
        /// <summary>
        /// Filled in place by the SYSTEM_DETAILS, MANUFACTURING_DETAILS, CALIBRATION_DETAILS and
        /// TEMPORARY_LICENSE readers. It is exposed through Systemdata.
        /// </summary>
        Model.SysInfo m_SysData;
        /// <summary>
        /// Built in the constructor with a reference to this instance and returned by
        /// GetADCDecoder.
        /// </summary>
        private VdpwrADCDecoder _adcDecoder;
       
        #endregion

        #region VDPWR2.0 Specific Properties

        /// <summary>
        /// LSADC Channel Calibration Data
        /// </summary>
        public Dictionary<VDPWR2_BaseBoardChannels, ChannelCalibrationData> LSADC_Channels { get; private set; }

        /// <summary>
        /// HSADC Channel Calibration Data
        /// </summary>
        public Dictionary<VDPWR2_BaseBoardChannels, ChannelCalibrationData> HSADC_Channels { get; private set; }

        /// <summary>
        /// Permanent System Serial Number Details
        /// </summary>
        public Model.SystemSerialNumber PermanentSysDetails { get; private set; }

        /// <summary>
        /// Equipment Running Time Details
        /// </summary>
        public Model.EquipmentRunTime EquipmentRunning { get; private set; }

        /// <summary>
        /// VDPWR2.0 License Update Details (MPP Board)
        /// </summary>
        public Model.VDPWR2_LicenseUpdate LicenseUpdate { get; private set; }

        /// <summary>
        /// Ethernet Settings Calibration Data
        /// </summary>
        public Dictionary<EthernetSettingEnum, VDPWR2_SysData.Baseboard.Model.SOM_ETH_Settings> ETH_Setting_CalData { get; private set; }

        /// <summary>
        /// Equipment Safety Temperature (OVT) Data
        /// </summary>
        public Dictionary<int, Model.OvtChannelData> EquipmentSaftyTemperature { get; private set; }

        /// <summary>
        /// Static IP Details
        /// </summary>
        public VDPWR2_SysData.Baseboard.Model.StaticIP Static_IP_Details { get; private set; }

        #endregion

        #region Public Properties

        // In ISystemData interface implementation
        public Model.SysInfo Systemdata => m_SysData;

        /// <summary>
        /// True if FRAM data has been read and loaded
        /// </summary>
        public bool IsFramDataRead
        {
            get { return _isFramDataRead; }
            private set { _isFramDataRead = value; }
        }

        /// <summary>
        /// Uses the same flag as IsFramDataRead, so it turns true after the header checks even when
        /// later blocks fail to decode.
        /// </summary>
        public bool IsDataLoaded => IsFramDataRead;

        /// <summary>
        /// Display helper: Count of data
        /// </summary>
        public int Totalcount { get; private set; }

        /// <summary>
        /// Display helper: Number of points in calibration
        /// </summary>
        public int NumberOfPoints { get; private set; }

        /// <summary>
        /// Ethernet Setting
        /// </summary>
        public int EthernetSetting { get; private set; }

        /// <summary>
        /// Ethernet Setting Count
        /// </summary>
        public int EthernetSettingCount { get; private set; }

        /// <summary>
        /// Ethernet Setting Valid Count
        /// </summary>
        public int EthernetSettingValidCount { get; private set; }

        /// <summary>
        /// Stays 0 until a SYSTEM_DETAILS block is read, because its value is the first byte of
        /// that block's payload.
        /// </summary>
        public int FRAMRev { get; private set; } = 0;
        #endregion
        #region Constructor

        /// <summary>
        /// Creates every collection and model object once. LoadSysDataFromFRAM later clears the
        /// dictionaries but does not recreate PermanentSysDetails, EquipmentRunning, LicenseUpdate,
        /// Static_IP_Details or m_SysData. Values from an earlier load therefore remain in those
        /// objects until a new block overwrites them.
        /// </summary>
        public VdpwrSystemData()
        {
            // VDPWR2.0 Specific Initialization
            LSADC_Channels = new Dictionary<VDPWR2_BaseBoardChannels, ChannelCalibrationData>();
            HSADC_Channels = new Dictionary<VDPWR2_BaseBoardChannels, ChannelCalibrationData>();

            // Interface Member Initialization
            mFramData = new FramData();
            m_SysData = new Model.SysInfo();
            PermanentSysDetails = new Model.SystemSerialNumber();
            EquipmentRunning = new Model.EquipmentRunTime();
            LicenseUpdate = new Model.VDPWR2_LicenseUpdate();
            EquipmentSaftyTemperature = new Dictionary<int, Model.OvtChannelData>();
            ETH_Setting_CalData = new Dictionary<EthernetSettingEnum, VDPWR2_SysData.Baseboard.Model.SOM_ETH_Settings>();
            Static_IP_Details = new VDPWR2_SysData.Baseboard.Model.StaticIP();

            // Initialize ADC decoder
            _adcDecoder = new VdpwrADCDecoder(this);
        }
        #endregion
        #region Data Loading Methods

        /// <summary>
        /// Load system data from FRAM bytes and decode all blocks.
        /// </summary>
        public bool LoadSysDataFromFRAM(byte[] data)
        {
            // Clear previous data
            mFramData.RawData.Clear();
            // Clearing matters because the ADC and OVT readers keep the first record for each key.
            // Without it, stale entries from a previous image would hide the new ones.
            LSADC_Channels.Clear();
            HSADC_Channels.Clear();
            EquipmentSaftyTemperature.Clear();
            ETH_Setting_CalData.Clear();
            // The buffer and the channel, OVT and Ethernet dictionaries start empty on each load.
            mFramData.RawData.AddRange(data);
            // Starts at -1 so the first read takes byte 0, since the cursor marks the last byte
            // consumed.
            mFramData.ReadOffset = -1;

            // Check header (0x0A0A = 2570 in decimal)
            int header = mFramData.Get2ByteInt();
            // The image must begin with two 0x0A bytes. Anything else returns false before any
            // state changes beyond the buffer refill.
            if (header != 2570) // 0x0A0A
                return false;

            // Check total length
            int totalLength = mFramData.Get2ByteInt();
            // The second 2-byte field must equal the full buffer size. For example, a 300-byte
            // image must carry 300 there, or the load stops with false.
            if (totalLength != mFramData.RawData.Count)
                return false;

            // Set before any block is decoded, so decoding calls are enabled even if every block
            // fails later.
            _isFramDataRead = true;

            // Decode all blocks
            int blockEnd = 0;
            // Holds whatever the latest DecodeEachBlock call returned.
            bool result = false;

            // Blocks are decoded one after another from the current offset. The loop keeps going,
            // past failed blocks too, until the offset reaches the last byte.
            do
            {
                // blockEnd persists across iterations. Each block reader compares the buffer size
                // against the end recorded by the previous block, so it must not be reset inside
                // the loop.
                result = DecodeEachBlock(mFramData.ReadOffset, ref blockEnd);
            }
            while (mFramData.ReadOffset < mFramData.RawData.Count - 1);

            // Only the last block's outcome reaches the caller. A failure in an earlier block is
            // not reflected here when the final block succeeds.
            return result;
        }

        /// <summary>
        /// Load system data from FRAM bytes (ISystemData interface implementation)
        /// </summary>
        /// <param name="data">FRAM data bytes</param>
        /// <returns>True if loaded successfully</returns>
        public bool LoadData(byte[] data)
        {
            // Interface entry point. It has exactly the same behaviour and return value as
            // LoadSysDataFromFRAM.
            return LoadSysDataFromFRAM(data);
        }
        #endregion
        #region ADC Decoding Methods
        /// <summary>
        /// Get ADC Decoder instance (C2SystemData compatibility)
        /// </summary>
        public IADCDecoder GetADCDecoder()
        {
            // Returns the decoder created in the constructor, which is bound to this instance.
            return _adcDecoder;
        }
        /// <summary>
        /// Decode LSADC channel sample to value with unit
        /// </summary>
        /// <param name="channel">Channel enum</param>
        /// <param name="rawSample">Raw ADC sample value</param>
        /// <returns>Decoded value with proper unit (V or A)</returns>
        public double DecodeLSADC(VDPWR2_BaseBoardChannels channel, int rawSample)
        {
            // Returns NaN instead of throwing when no image has been loaded, so callers must check
            // with double.IsNaN.
            if (!IsFramDataRead)
            {
                HelperModule.Debug("DecodeLSADC: FRAM data not loaded. Call LoadSysDataFromFRAM first.");
                return double.NaN;
            }

            // Use ChannelCalibrationData.DecodeADC method
            if (LSADC_Channels.TryGetValue(channel, out var channelData))
            {
                // The conversion uses the slope that was computed when the channel was loaded.
                return channelData.DecodeADC(rawSample);
            }
            else
            {
                HelperModule.Debug($"DecodeLSADC: Channel {channel} not found in LSADC calibration data");
                return double.NaN;
            }
        }

        /// <summary>
        /// Decode HSADC channel sample to value with unit
        /// </summary>
        /// <param name="channel">Channel enum</param>
        /// <param name="rawSample">Raw ADC sample value</param>
        /// <returns>Decoded value with proper unit (V or A)</returns>
        public double DecodeHSADC(VDPWR2_BaseBoardChannels channel, int rawSample)
        {
            // Same guard as DecodeLSADC. NaN signals either no load or an unknown channel.
            if (!IsFramDataRead)
            {
                HelperModule.Debug("DecodeHSADC: FRAM data not loaded. Call LoadSysDataFromFRAM first.");
                return double.NaN;
            }

            // Use ChannelCalibrationData.DecodeADC method
            if (HSADC_Channels.TryGetValue(channel, out var channelData))
            {
                return channelData.DecodeADC(rawSample);
            }
            else
            {
                HelperModule.Debug($"DecodeHSADC: Channel {channel} not found in HSADC calibration data");
                return double.NaN;
            }
        }

        /// <summary>
        /// Auto-detect ADC type and decode sample
        /// Checks both LSADC and HSADC dictionaries
        /// </summary>
        /// <param name="channel">Channel enum</param>
        /// <param name="rawSample">Raw ADC sample value</param>
        /// <returns>Decoded value with proper unit</returns>
        public double DecodeADC(VDPWR2_BaseBoardChannels channel, int rawSample)
        {
            // Check LSADC first
            if (LSADC_Channels.ContainsKey(channel))
            {
                // LSADC is checked first, so a channel present in both dictionaries is always
                // decoded with its LSADC calibration.
                return DecodeLSADC(channel, rawSample);
            }

            // Check HSADC
            if (HSADC_Channels.ContainsKey(channel))
            {
                return DecodeHSADC(channel, rawSample);
            }

            // Not found in either
            HelperModule.Debug($"DecodeADC: Channel {channel} not found in any calibration data");
            // Unlike the two specific decoders, this path does not check the load flag. It still
            // yields NaN because both dictionaries are empty before any load.
            return double.NaN;
        }

        /// <summary>
        /// Get channel information
        /// </summary>
        public VdpwrChannelInfo GetChannelInfo(VDPWR2_BaseBoardChannels channel)
        {
            // Check LSADC first
            if (LSADC_Channels.TryGetValue(channel, out var lsadcData))
            {
                // Returns a summary from the LSADC entry when one exists, otherwise from HSADC.
                // When CalData is null, CalibrationPoints becomes 0, and the lifted comparison
                // makes IsCalibrated false.
                return new VdpwrChannelInfo
                {
                    Channel = channel,
                    ChannelType = lsadcData.Type.ToString(),
                    ADCType = "LSADC",
                    CalibrationPoints = lsadcData.CalData?.Count ?? 0,
                    IsCalibrated = lsadcData.CalData?.Count > 0
                };
            }

            // Check HSADC
            if (HSADC_Channels.TryGetValue(channel, out var hsadcData))
            {
                return new VdpwrChannelInfo
                {
                    Channel = channel,
                    ChannelType = hsadcData.Type.ToString(),
                    ADCType = "HSADC",
                    CalibrationPoints = hsadcData.CalData?.Count ?? 0,
                    IsCalibrated = hsadcData.CalData?.Count > 0
                };
            }

            // null means the channel appears in neither dictionary.
            return null;
        }

        /// <summary>
        /// Check if channel is calibrated
        /// </summary>
        public bool IsChannelCalibrated(VDPWR2_BaseBoardChannels channel)
        {
            // Tests only whether a dictionary entry exists. An entry with no calibration points
            // still counts as calibrated here.
            return LSADC_Channels.ContainsKey(channel) || HSADC_Channels.ContainsKey(channel);
        }

        /// <summary>
        /// Get all calibrated channels
        /// </summary>
        public List<VDPWR2_BaseBoardChannels> GetCalibratedChannels()
        {
            var channels = new List<VDPWR2_BaseBoardChannels>();

            // Every key from either dictionary passes the check below. The list is therefore LSADC
            // keys followed by HSADC keys, and a channel stored in both appears twice.
            foreach (var channel in LSADC_Channels.Keys.Concat(HSADC_Channels.Keys))
            {
                if (IsChannelCalibrated(channel))
                    channels.Add(channel);
            }

            return channels;
        }

        /// <summary>
        /// Decode multiple channels at once
        /// </summary>
        public Dictionary<VDPWR2_BaseBoardChannels, double> DecodeMultipleChannels(
            Dictionary<VDPWR2_BaseBoardChannels, int> samples)
        {
            var result = new Dictionary<VDPWR2_BaseBoardChannels, double>();

            foreach (var sample in samples)
            {
                // Each input key gets one output entry. Unknown channels map to NaN rather than
                // being dropped, and an empty input gives an empty result.
                result[sample.Key] = DecodeADC(sample.Key, sample.Value);
            }

            return result;
        }

        /// <summary>
        /// Decode ADC calibration data from FRAM
        /// Handles both LSADC (Bank1/3) and HSADC (Bank2/4) calibration blocks
        /// </summary>
        private bool DecodeADCCalibrationData()
        {
            // Starts true and is only ever returned unchanged. The method returns false only for
            // an unrecognised type byte; exceptions are logged and still give true.
            bool decodeVal = true;
            // Each record opens with four single bytes: bank index, channel index, point count,
            // then a type character. For example, bytes 3, 5, 2, 'V' mean bank 3, channel 5, two
            // points, voltage.
            int msPPIndex = mFramData.Get1ByteInt();
            int channelIndex = mFramData.Get1ByteInt();
            int numberOfPoints = mFramData.Get1ByteInt();
            int channelType = mFramData.Get1ByteInt();

            ChannelCalibrationData channelData = new ChannelCalibrationData();
            try
            {
                channelData.Channel = (VDPWR2_BaseBoardChannels)channelIndex;
                // Compares the byte against character codes, so only exactly 'A' (current) or 'V'
                // (voltage) is accepted.
                if (channelType == 'A')
                {
                    channelData.Type = ChannelType.Current;
                }
                else if (channelType == 'V')
                {
                    channelData.Type = ChannelType.Voltage;
                }
                else
                {
                    channelData.Type = ChannelType.None;
                    // Returning false ends the bank loop in DecodeEachBlock. The cursor is left
                    // just after the four header bytes and this record's points are not read.
                    return false;
                }

                int readPointCount = 0;
                // Each pass reads a 4-byte pair, so this bound only caps the iteration count. The
                // real stop is the ';' test below.
                for (int i1 = mFramData.ReadOffset; i1 < mFramData.RawData.Count; i1++)
                {
                    // Each calibration point is stored as a 2-byte value followed by a 2-byte
                    // sample position.
                    double value = mFramData.Get2ByteInt();
                    int samplePoint = mFramData.Get2ByteInt();
                    ChannelElement element = new ChannelElement(samplePoint, 0, 0);
                    channelData.AddCalData(element, value);

                    readPointCount++;
                    // A record ends only when the declared point count has been read and the next
                    // byte is ';'. If the count matches but no ';' follows, reading continues into
                    // the following bytes as more points.
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == ';' && readPointCount == numberOfPoints)
                    {
                        // Consumes the ';' so the bank loop's look-ahead sees whatever follows the
                        // record.
                        mFramData.ReadOffset++;
                        break;
                    }
                }
                // Calculate slope during loading
                channelData.SlopCalculation();
                // The slope is computed before the NONE test, but a record whose channel casts to
                // NONE is never stored.
                if (channelData.Channel != VDPWR2_BaseBoardChannels.NONE)
                {
                    // Banks 1 and 3 feed LSADC_Channels and banks 2 and 4 feed HSADC_Channels. Any
                    // other bank index decodes the points and then discards them.
                    switch (msPPIndex)
                    {
                        case 1:
                        case 3:
                            // The first record for a channel wins, and later duplicates in the
                            // same image are ignored.
                            if (!LSADC_Channels.ContainsKey(channelData.Channel))
                            {
                                LSADC_Channels.Add(channelData.Channel, channelData);
                            }
                            break;

                        case 2:
                        case 4:
                            if (!HSADC_Channels.ContainsKey(channelData.Channel))
                                HSADC_Channels.Add(channelData.Channel, channelData);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as a status update, and the method still returns true.
                string y = "C2SystemData : DecodeADCCalibrationData()" + ex.ToString();
                HelperModule.AddStatusUpdate(y);
            }
            return decodeVal;
        }

        /// <summary>
        /// Reads one block starting at or after start and leaves ReadOffset past it for the next
        /// call. It returns true only when the block's reader accepts it. blockEnd carries the end
        /// of the last accepted block between calls and gates the later readers.
        /// </summary>
        public bool DecodeEachBlock(int start, ref int blockEnd)
        {
            bool result = true;
            try
            {
                // Only sets the flag. The scan below then finds nothing and the method returns
                // false.
                if (start > mFramData.RawData.Count)
                    result = false;

                VDPWR2_BaseBoard_BLOCKS index = VDPWR2_BaseBoard_BLOCKS.NONE;
                int lengthTotal = mFramData.RawData.Count;

                bool found = false;
                do
                {
                    // A header is two 0x0A bytes right after the cursor. The scan moves one byte
                    // at a time until it finds them or start reaches the second-to-last index.
                    if ((start + 2 < mFramData.RawData.Count) && (mFramData.RawData[start + 1] == 0x0A) && (mFramData.RawData[start + 2] == 0x0A))
                    {
                        found = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }

                } while (!found && (start) < mFramData.RawData.Count - 1);

                // BlockCheck is reset for every block. Most readers then seed it with Totalcount.
                mFramData.BlockCheck = 0;
                if (!found)
                {
                    // With no header left, the cursor is parked at the end. This makes the loop in
                    // LoadSysDataFromFRAM stop.
                    mFramData.ReadOffset = start;
                    return false;
                }

                // Header +Length - 4 bytes
                int header = mFramData.Get2ByteInt();
                // The same two 0x0A bytes the scan matched. This test only fails if the buffer
                // changed between scan and read.
                if (header != 2570)
                    return false;

                int blockLeftCount = lengthTotal;
                // The preamble is the 2-byte header, a 1-byte block id and a 2-byte block length,
                // five bytes in all.
                index = (VDPWR2_BaseBoard_BLOCKS)mFramData.Get1ByteInt();
                int blockLength = mFramData.Get2ByteInt();

                // Records the cursor just after the preamble. The readers copy it into BlockCheck
                // as their reference point for the ';' probe.
                Totalcount = mFramData.ReadOffset;

                // The length counts from the header's first byte. Example: a header found with
                // ReadOffset = s leaves ReadOffset at s + 5 after the preamble, so endMarkerPos = s +
                // blockLength, the expected ';' position. A mismatch is only left unlogged; it
                // does not stop decoding.
                int endMarkerPos = blockLength + mFramData.ReadOffset - 5;
                if (mFramData.RawData[endMarkerPos] == ';')
                {
                    HelperModule.Debug("BlockLength is proper");
                }

                // Any block id not handled below, or an exception thrown inside a reader, makes
                // the call return false.
                result = false;
                switch (index)
                {
                    case VDPWR2_BaseBoard_BLOCKS.NONE:
                        result = false;
                        // Setting blockEnd to the buffer size makes the size test fail in every
                        // later reader that has one. Those blocks then return false without
                        // reading.
                        blockEnd = mFramData.RawData.Count;
                        break;

                    case VDPWR2_BaseBoard_BLOCKS.SYSTEM_DETAILS:
                        {
                            mFramData.BlockCheck = 0;
                            mFramData.BlockCheck += Totalcount;
                            // The payload is read only if the buffer extends past the end of the
                            // previous accepted block.
                            if (mFramData.RawData.Count > blockEnd)
                            {
                                // Payload order is the FRAM revision byte, then the system serial,
                                // the 50-byte IDN string, and board number/revision pairs in
                                // 2-byte and 1-byte fields.
                                FRAMRev = mFramData.Get1ByteInt();
                                // System
                                m_SysData.SysSerialNumber = mFramData.Get2ByteInt();
                                m_SysData.IDN = mFramData.GetString(50);
                                m_SysData.KRIA_SOM_SerialNumber = mFramData.Get2ByteInt();
                                m_SysData.KRIA_SOM_Revision = mFramData.Get1ByteInt();
                                m_SysData.BaseBoard_SerialNumber = mFramData.Get2ByteInt();
                                m_SysData.BaseBoard_Revision = mFramData.Get1ByteInt();
                                m_SysData.PPS_Board_Number = mFramData.Get2ByteInt();
                                m_SysData.PPS_Board_Revision = mFramData.Get1ByteInt();
                                m_SysData.ADC_BOARD_NUMBER = mFramData.Get2ByteInt();
                                m_SysData.ADC_BOARD_REVISION = mFramData.Get1ByteInt();
                                // Read license data
                                m_SysData.License = mFramData.GetNByte(4);
                                // Read usage data
                                m_SysData.Usage = mFramData.GetNByte(4);
                                // The block is treated as aligned when the byte after BlockCheck
                                // and the byte after the cursor are both ';'. Only then is the
                                // terminator consumed and blockEnd advanced.
                                if (mFramData.RawData[mFramData.BlockCheck + 1] == ';' && mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                                {
                                    mFramData.ReadOffset++;
                                    blockEnd = mFramData.ReadOffset;
                                    result = true;
                                }
                                else
                                {
                                    HelperModule.Debug("Incorrect data read from FRAM_Blocks.SYSTEM_DETAILS");
                                    // A failed alignment check is logged but still reported as
                                    // success, unlike the other readers. The cursor is not
                                    // advanced past a terminator in this case.
                                    result = true;
                                }
                            }
                            else
                                result = false;

                            break;
                        }

                    case VDPWR2_BaseBoard_BLOCKS.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // DateTime(year, day, 1) puts the first byte in the month slot and
                            // fixes the day at 1. A byte outside 1..12 or a year outside 1..9999
                            // throws ArgumentOutOfRangeException, which the outer catch logs, and
                            // the call returns false.
                            m_SysData.Manufacturing_Date = new DateTime(year, day, 1);
                            m_SysData.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.MANUFACTURING_DETAILS");
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }

                        break;

                    case VDPWR2_BaseBoard_BLOCKS.CALIBRATION_DETAILS:
                        // Overwrites the previous block's end with a fixed value. The size test
                        // then requires more than 92 bytes, whatever blocks came before.
                        blockEnd = 92;
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // Each date is day, month, then a 2-byte year. An impossible
                            // combination throws, and the outer catch turns that into a false
                            // result.
                            m_SysData.Calibration_Date = new DateTime(year, month, day);

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData.Calibration_Due = new DateTime(year, month, day);

                            m_SysData.NAME = mFramData.GetString(20);
                            // Check for block alignment
                            if (mFramData.RawData[mFramData.BlockCheck + 1] == ';' && mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.CALIBRATION_DETAILS");
                                result = false;
                            }
                        }
                        else
                            result = false;

                        break;

                    case VDPWR2_BaseBoard_BLOCKS.ADC_BANK1_LSADC_CALIBRATION:
                    case VDPWR2_BaseBoard_BLOCKS.ADC_BANK2_HSADC_CALIBRATION:
                    case VDPWR2_BaseBoard_BLOCKS.ADC_BANK3_LSADC_SOURCE_CURRENT_CHANNELS:
                    case VDPWR2_BaseBoard_BLOCKS.ADC_BANK4_HSADC_SOURCE_CURRENT_CHANNELS:
                        // All four ADC bank ids share one loop, and the bank index inside each
                        // record decides LSADC or HSADC.
                        bool endOfBlock = false;
                        bool recordRead;
                        // of all data blocks
                        do
                        {
                            // The loop stops when a record has an unknown type byte, when the next
                            // two bytes are ";;", or when they are the next block's 0x0A0A header.
                            // A single ';' between records keeps it going.
                            recordRead = DecodeADCCalibrationData();
                            bool localEndPoint = (mFramData.RawData[mFramData.ReadOffset + 1] == ';' && mFramData.RawData[mFramData.ReadOffset + 2] == ';');
                            endOfBlock = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);

                            if (localEndPoint || endOfBlock)
                                endOfBlock = true;

                        } while (recordRead == true && endOfBlock == false);

                        // The bank is reported as accepted whatever individual records returned.
                        blockEnd = mFramData.ReadOffset;
                        result = true;
                        break;

                    case VDPWR2_BaseBoard_BLOCKS.PERMANENT_SYSTEM_SERIAL_NUMBER:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // The payload reads a 1-byte point count, then four board
                            // number/revision pairs in 2-byte and 1-byte fields.
                            PermanentSysDetails.NO_OF_POINTS = mFramData.Get1ByteInt();

                            PermanentSysDetails.KRIA_SOM_BOARD_NUMBER = mFramData.Get2ByteInt();
                            PermanentSysDetails.KRIA_SOM_BOARD_REV = mFramData.Get1ByteInt();
                            PermanentSysDetails.BASE_BOARD_NUMBER = mFramData.Get2ByteInt();
                            PermanentSysDetails.BASE_BOARD_REV = mFramData.Get1ByteInt();
                            PermanentSysDetails.PPS_NUMBER = mFramData.Get2ByteInt();
                            PermanentSysDetails.PPS_REV = mFramData.Get1ByteInt();
                            PermanentSysDetails.ADC_BOARD_NUMBER = mFramData.Get2ByteInt();
                            PermanentSysDetails.ADC_BOARD_REVISION = mFramData.Get1ByteInt();

                            if (mFramData.RawData[mFramData.BlockCheck + 1] == ';' && mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                                result = true;
                                blockEnd = mFramData.ReadOffset;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.PERMANENT_SYSTEM_SERIAL_NUMBER");
                                result = false;
                            }
                        }
                        else
                            result = false;

                        break;
                    case VDPWR2_BaseBoard_BLOCKS.EQUIPMENT_RUNNING_TIME:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            EquipmentRunning.NO_OF_POINTS = mFramData.Get1ByteInt();
                            // Both values are read as 4-byte fields.
                            EquipmentRunning.EQUIPMENT_ON_TIME_MIN = mFramData.GetNByte(4);
                            EquipmentRunning.EQUIPMENT_ON_CYCLES = mFramData.GetNByte(4);
                            EquipmentRunning.LAST_EQUIPMET_ON_DATE = mFramData.Get2ByteInt();
                            EquipmentRunning.LAST_EQUIPMET_ON_MONTH = mFramData.Get2ByteInt();
                            EquipmentRunning.LAST_EQUIPMET_ON_YEAR = mFramData.Get2ByteInt();
                            EquipmentRunning.LAST_EQUIPMET_ON_HOUR = mFramData.Get2ByteInt();
                            EquipmentRunning.LAST_EQUIPMET_ON_MIN = mFramData.Get2ByteInt();
                            EquipmentRunning.LAST_EQUIPMET_ON_SEC = mFramData.Get2ByteInt();

                            // Same two-sided ';' probe as the other fixed-size blocks, and
                            // blockEnd is advanced only on success.
                            if (mFramData.RawData[mFramData.BlockCheck + 1] == ';' && mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.EQUIPMENT_RUNNING_TIME");
                                result = false;
                            }
                        }
                        else
                            result = false;

                        break;

                    case VDPWR2_BaseBoard_BLOCKS.TEMPORARY_LICENSE:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;

                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // The low 16 bits of TEMP_LICENSE are read first, ahead of the three
                            // dates.
                            long temp = mFramData.Get2ByteInt();
                            m_SysData.License_Start_Date = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Month = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Year = mFramData.Get2ByteInt();
                            m_SysData.License_End_Date = mFramData.Get1ByteInt();
                            m_SysData.License_End_Month = mFramData.Get1ByteInt();
                            m_SysData.License_End_Year = mFramData.Get2ByteInt();
                            m_SysData.License_LastRun_Date = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Month = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Year = mFramData.Get2ByteInt();

                            long temp1 = mFramData.Get2ByteInt();
                            // Joins the two halves, with the second read as the high word. For
                            // example, 0x1234 then 0x0002 gives 0x21234.
                            m_SysData.TEMP_LICENSE = temp | (temp1 << 16);

                            // This block probes 19 bytes past both BlockCheck and the cursor. On
                            // success it still advances the cursor by only one byte.
                            if (mFramData.RawData[mFramData.BlockCheck + 19] == ';' && mFramData.RawData[mFramData.ReadOffset + 19] == ';')
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.TEMPORARY_LICENSE");
                                result = false;
                            }
                        }
                        else
                            result = false;

                        break;

                    case VDPWR2_BaseBoard_BLOCKS.LicenseBlock_2:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        // The reader's return value is not used. Its own catch also keeps
                        // exceptions from reaching the outer handler.
                        MPP_DecodeLicenseBlock();
                        // Check for block alignment
                        if (mFramData.RawData[mFramData.BlockCheck + 34] == ';' && mFramData.RawData[mFramData.ReadOffset + 34] == ';')
                        {
                            // The cursor moves forward 34 bytes past the fields that were just
                            // read, and blockEnd is not updated for this block.
                            mFramData.ReadOffset += 34;
                            result = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseBlock_2");
                            result = false;
                        }

                        break;

                    case VDPWR2_BaseBoard_BLOCKS.SOM_ETH_SETTINGS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        // Besides ReadOffset, the reader also advances BlockCheck by one for each
                        // record, so the probe below measures from that moved reference.
                        DecodeEthernetSettings();
                        // Check for block alignment
                        if (mFramData.RawData[mFramData.BlockCheck + 41] == ';' && mFramData.RawData[mFramData.ReadOffset + 41] == ';')
                        {
                            // The cursor moves forward 41 bytes, and blockEnd is not updated for
                            // this block.
                            mFramData.ReadOffset += 41;
                            result = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.SOM_ETH_SETTINGS");
                            result = false;
                        }

                        break;
                    case VDPWR2_BaseBoard_BLOCKS.EQUIPMENT_SEFTY_TEMPERATURE:

                        // This case neither resets nor seeds BlockCheck, and no terminator probe
                        // is made.
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // of all data blocks
                            do
                            {
                                // EquipmentSeftyTemperature always returns true, so this loop ends
                                // only when the next two bytes form a 0x0A0A header.
                                recordRead = EquipmentSeftyTemperature();
                                endOfBlock = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                            } while (recordRead == true && endOfBlock == false);
                            // result stays false when the size test fails, because the else path
                            // does not set it.
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        break;

                    case VDPWR2_BaseBoard_BLOCKS.STATIC_IP_DETAILS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {

                            // Twelve single bytes are read in order: four address bytes, four
                            // gateway bytes, then four more bytes.
                            Static_IP_Details.StaticIP_Data1 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data2 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data3 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data4 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data1 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data2 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data3 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data4 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES1 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES2 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES3 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES4 = mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.BlockCheck + 1] == ';' && mFramData.RawData[mFramData.ReadOffset + 1] == ';')
                            {
                                mFramData.ReadOffset++;
                                // On success the terminator is consumed, but blockEnd is not
                                // updated for this block.
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.STATIC_IP_DETAILS");
                                result = false;
                            }
                        }
                        else
                            result = false;

                        break;

                }
            }
            catch (Exception ex)
            {
                // Any exception inside a reader is logged here, and result keeps the value it had
                // when the exception was thrown.
                string y = "C2SystemData : DecodeBlock()" + ex.ToString();
                HelperModule.AddStatusUpdate(y);
            }

            return result;
        }

        /// <summary>
        /// Returns false for every input, and neither parameter is read.
        /// </summary>
        private bool DecodeAdcSample(VDPWR2_BaseBoardChannels vdpwrCalChannels, int sample)
        {
            return false;
        }

        /// <summary>
        /// Same as the other overload: returns false and reads nothing.
        /// </summary>
        private bool DecodeAdcSample(int vdpwrCalChannels, int sample)
        {
            return false;
        }

        /// <summary>
        /// Reads twenty 2-byte license words, one validity byte and three 2-byte time fields, 47
        /// bytes in all.
        /// </summary>
        private bool MPP_DecodeLicenseBlock()
        {
            try
            {
                LicenseUpdate.LICENSE_2 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_3 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_4 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_5 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_6 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_7 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_8 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_9 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_10 = mFramData.Get2ByteInt();
                LicenseUpdate.LICENSE_11 = mFramData.Get2ByteInt();

                LicenseUpdate.TEMP_LICENSE_2 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_3 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_4 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_5 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_6 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_7 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_8 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_9 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_10 = mFramData.Get2ByteInt();
                LicenseUpdate.TEMP_LICENSE_11 = mFramData.Get2ByteInt();

                // This is the only single-byte field in the block, and it sits between the license
                // words and the time fields.
                LicenseUpdate.TEMP_LICENSE_Valid = mFramData.Get1ByteInt();

                LicenseUpdate.License_LastRun_Hour = mFramData.Get2ByteInt();
                LicenseUpdate.License_LastRun_Minute = mFramData.Get2ByteInt();
                LicenseUpdate.License_LastRun_Second = mFramData.Get2ByteInt();
            }
            catch (Exception ex)
            {
                // A failed read is logged and the method still returns true. Fields read before
                // the failure keep their new values.
                HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseUpdate - ",ex);
            }

            // The value is always true, and the caller does not use it.
            return true;
        }

        private bool DecodeEthernetSettings()
        {
            bool result = false;
            try
            {
                // Three leading bytes are copied into the EthernetSetting, EthernetSettingCount
                // and EthernetSettingValidCount properties.
                int R1 = mFramData.Get1ByteInt();
                int R2 = mFramData.Get1ByteInt();
                int R3 = mFramData.Get1ByteInt();
                EthernetSetting = R1;
                EthernetSettingCount = R2;
                EthernetSettingValidCount = R3;

                // The loop exits normally only after reading the record whose setting id is
                // Address8. No count read from the block limits it.
                while (true)
                {
                    EthernetSettingEnum y = (EthernetSettingEnum)mFramData.Get1ByteInt();
                    int count = mFramData.Get1ByteInt();
                    int Default_Value = mFramData.Get2ByteInt();
                    int Cal_Value = mFramData.Get2ByteInt();
                    // Dictionary.Add throws ArgumentException on a repeated setting id. The catch
                    // logs it and the method returns false.
                    ETH_Setting_CalData.Add(y, new VDPWR2_SysData.Baseboard.Model.SOM_ETH_Settings(y, count, Default_Value, Cal_Value));
                    // Each record takes 7 bytes: id, count, 2-byte default value, 2-byte
                    // calibration value, plus one byte skipped here.
                    mFramData.ReadOffset++;
                    mFramData.BlockCheck++;
                    if (y == EthernetSettingEnum.Address8)
                    {
                        // Sets result and returns it in one step, which is the only path that
                        // yields true.
                        return result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("Incorrect data read from FRAM_Blocks.EthernetSettings - " ,ex);
            }

            return result;
        }

        /// <summary>
        /// Reads one OVT channel record, a 7-byte head followed by 15-byte entries, and stores it
        /// in EquipmentSaftyTemperature keyed by the channel index.
        /// </summary>
        private bool EquipmentSeftyTemperature()
        {
            // A new object is created for each record, so entries are never appended to a channel
            // that is already stored.
            Model.OvtChannelData ovtchannel = new Model.OvtChannelData();
            ovtchannel.ChannelIndex = mFramData.Get1ByteInt();
            ovtchannel.No_Of_Points = mFramData.Get1ByteInt();
            int pointByteCount = 0;
            ovtchannel.Limit = mFramData.Get2ByteInt();
            // pointByteCount counts bytes from the limit field on. No_Of_Points is compared against
            // it as a byte count, not as an entry count.
            pointByteCount += 2;
            // Together with the limit and tracking fields, the head adds 5 bytes to
            // pointByteCount.
            ovtchannel.Count = mFramData.Get2ByteInt();
            pointByteCount += 2;
            ovtchannel.TrackingIndex = mFramData.Get1ByteInt();
            pointByteCount += 1;
            // Each pass consumes one 15-byte entry, so this bound only caps the iteration count.
            // The stop comes from the byte-count test below.
            for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
            {
                int Channel_No = mFramData.Get1ByteInt();
                int Status_Reg = mFramData.Get2ByteInt();
                int Digital_Port = mFramData.Get2ByteInt();
                int Limit_Status_Reg = mFramData.Get2ByteInt();
                int Overloaded = mFramData.Get2ByteInt();
                int TripOrFault_Enabled = mFramData.Get2ByteInt();
                int TripOrFault_Action = mFramData.Get2ByteInt();
                int Over_RunningTotalTime = mFramData.Get2ByteInt();
                // One byte for the channel number plus seven 2-byte fields makes 15 bytes per
                // entry.
                pointByteCount += 15;
                Model.OvtData ovtData = new Model.OvtData(Channel_No, Status_Reg, Digital_Port, Limit_Status_Reg, Overloaded, TripOrFault_Enabled, TripOrFault_Action, Over_RunningTotalTime);
                ovtchannel.OvtDataList.Add(ovtData);
                // For example, one entry gives 5 + 15 = 20 and two entries give 35. A No_Of_Points
                // of 35 with ';' after the second entry ends the record there. A value the sum
                // never reaches keeps reading entries.
                if (mFramData.RawData[mFramData.ReadOffset + 1] == ';' && pointByteCount == ovtchannel.No_Of_Points)
                {
                    mFramData.ReadOffset++;
                    break;
                }
            }
            // The first record for a channel index is kept, and later ones are parsed but dropped.
            if (!EquipmentSaftyTemperature.ContainsKey(ovtchannel.ChannelIndex))
            {
                EquipmentSaftyTemperature.Add(ovtchannel.ChannelIndex, ovtchannel);
            }

            // Always true, so the OVT loop relies on finding the next header to stop.
            return true;
        }

        #endregion
    }
}
