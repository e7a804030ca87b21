/*
 * Parses a FRAM image of system and calibration records into typed tables, then uses those tables
 * to turn raw ADC samples into calibrated values. LoadSysDataFromFRAM checks a two-byte 0x0A0A
 * start marker and a two-byte total length. It then calls DecodeBlock (for C2) or DecodeGen2Block
 * (for C2Gen2, chosen by HelperModule.ApplicationType) over and over. Each call scans for the next
 * 0x0A 0x0A marker, reads a one-byte block ID and hands off to a per-block decoder. All decoders
 * read through the one shared mFramData cursor, so they run in stream order and each leaves
 * ReadOffset on the last byte it took, often a ';' (0x3B) terminator. Gen2 blocks are also checked
 * against the expected length and channel count that blockCheckList gives per block ID.
 */
using CalibLibrary.Common.Interfaces;
using CalibLibrary.DecoderBaseClass;
using CalibLibrary.DecoderBaseClass.Model;
using CalibLibrary.Helper;
using CalibLibrary.SysData.C2EPR;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BeltaRex.SysData;
using BeltaRex.SysData.C2SysData;
using EloadPPSCalibrationData = CalibLibrary.DecoderBaseClass.EloadPPSCalibrationData;
using FunctionalVBUSData = CalibLibrary.DecoderBaseClass.FunctionalVBUSData;
using ChannelElement = CalibLibrary.DecoderBaseClass.Model.ChannelElement;

namespace CalibLibrary.C2SysData.C2EPR.Baseboard
{
    using TBT_IRDRP_Cabel = SelvaDex.TBT_IRDRP_Cabel;
    using CableType = SelvaDex.CableType;
    using IrDropCableLocation = SelvaDex.IrDropCableLocation;
    /// <summary>
    /// Holds one decoded image. Every table is created once in the constructor and filled in place
    /// by the block decoders. Apart from TBT_IR_Drop_Resistance, which DecodeTBTResistance clears
    /// itself, nothing here empties a table between loads, so loading a second image adds to or
    /// collides with the entries from the first.
    /// </summary>
    public class C2SystemData : ISystemData
    {
        /// <summary>
        /// Set from the first byte of a SYSTEM_DETAILS block, or through the FRAMRev setter.
        /// </summary>
        private int m_FRAMRev = 0;
        /// <summary>
        /// Buffer plus read cursor shared by every decoder. The reference is readonly, but its
        /// RawData list is cleared and refilled on each load.
        /// </summary>
        private readonly FramData mFramData;
        private readonly SysInfo m_SysData;
        /// <summary>
        /// Built with this, so it works on the same bank tables that the block decoders fill.
        /// </summary>
        private C2EPRADCDecoder _adcDecoder;
        /// <summary>
        /// Returns the live RawData list of mFramData, not a copy, so changes made through it
        /// change the bytes the decoders read.
        /// </summary>
        public List<byte> _Rawdata => mFramData.RawData;
        /// <summary>
        /// Holds the same four dictionary instances as BANK1_CalData, BANK2_CalData, BANK3_CalData
        /// and HighSpeedADC_CalData, in that order. An entry added through either path is visible
        /// through the other.
        /// </summary>
        public List<Dictionary<LSADC_Channel, C2EPRChannelCalibrationData>> MemoryBankList { get; private set; }
        /// <summary>
        /// The four bank tables are keyed by LSADC_Channel and filled from ADC entries whose own
        /// block-ID byte is 1, 2, 3 or 4. When a channel appears twice in one bank, the first entry
        /// is kept.
        /// </summary>
        public Dictionary<LSADC_Channel, C2EPRChannelCalibrationData> BANK1_CalData { get; private set; }
        public Dictionary<LSADC_Channel, C2EPRChannelCalibrationData> BANK2_CalData { get; private set; }
        public Dictionary<LSADC_Channel, C2EPRChannelCalibrationData> BANK3_CalData { get; private set; }
        public Dictionary<LSADC_Channel, C2EPRChannelCalibrationData> HighSpeedADC_CalData { get; private set; }
        /// <summary>
        /// Keyed by the module byte of each entry. A repeated module makes Dictionary.Add throw;
        /// DecodeELoadCalibrationData catches and logs that, and the later entry is dropped.
        /// </summary>
        public Dictionary<eLOAD_PPS_MODULE, EloadPPSCalibrationData> ELoad_CalData { get; private set; }
        public Dictionary<eLOAD_PPS_MODULE, EloadPPSCalibrationData> Pps_CalData { get; private set; }
        /// <summary>
        /// Filled by DecodeFunctionVBUSData. A repeated channel is logged and dropped in the same
        /// way as for the eLoad table.
        /// </summary>
        public Dictionary<FunctionVBUSEnum, FunctionalVBUSData> FunctionVbus_CalData { get; private set; }
        /// <summary>
        /// Keyed by the address byte of each Ethernet record. The Ethernet decoders have no try
        /// block, so a repeated address throws out to the catch in the block decoder.
        /// </summary>
        public Dictionary<EthernetSettingEnum, SOM_ETH_Settings> ETH_Setting_CalData { get; private set; }
        /// <summary>
        /// Keyed by the location byte of each customized-cable record; a repeated location throws
        /// from Dictionary.Add.
        /// </summary>
        public Dictionary<IrDropCableLocation, CustomizedCableIRDrop> CustomizedCableIRDrop_CalData { get; private set; }
        public NoiseCalibration NoiseCalData { get; private set; }
        public QC_FunctionalCalibrationData QC_FuncCalData { get; private set; }
        public C2ReworkInformation C2ReworkInformation { get; private set; }
        public CableIRDropCalibration CableIRDropCalibration { get; private set; }
        public QC_Leagecy_ResitanceCalibration QC_Leagecy { get; private set; }
        public F1R_EXT_IR_Drop_Calibration F1R_Calibration { get; private set; }
        /// <summary>
        /// The SysInfo that the system, manufacturing, calibration and license blocks write into.
        /// </summary>
        public SysInfo Systemdata { get { return m_SysData; } }
        public SystemSerialNumber SystemSerialNumberData { get; private set; }
        public CustomBlock_16_SubBlock_1 CustomBlock { get; private set; }
        /// <summary>
        /// Keyed by ChannelIndex. Only the first record for an index is stored, and the Gen2 check
        /// compares this table's total count, across all loads, with CheckChannel.
        /// </summary>
        public Dictionary<int, C2OvtChannelData> EquipmentSaftyTemperature { get; private set; }

        public C2StaticIP Static_IP_Details { get; private set; }

        /// <summary>
        /// Cleared and rebuilt by every TBT_RESISTANCE block, keyed by cable number.
        /// </summary>
        public Dictionary<TBT_IRDRP_Cabel, TBT_Resistance> TBT_IR_Drop_Resistance { get; private set; }

        public EquipmentRunTime EquipmentRunningTime { get; private set; }

        public TBT_SelfCalibration TBT_Self_Calibration_Data { get; private set; }
        private BlockCheck blockcheck { get; set; }
        /// <summary>
        /// Lookup that DecodeGen2Block indexes by block ID to get the expected Length, NoOfChannels
        /// and Type for that block.
        /// </summary>
        private BlockCheckList blockCheckList { get; set; }
        public int FRAMRev
        {
            get
            {
                return m_FRAMRev;
            }
            set
            {
                m_FRAMRev = value;
            }
        }
        /// <summary>
        /// Set to true as soon as the header passes, before any block is decoded, so it stays true
        /// even when later blocks fail. This class never sets it back to false.
        /// </summary>
        public bool IsFramDataRead = false;
        public bool IsDataLoaded => IsFramDataRead;
        public bool BoardVersion = false;
        /// <summary>
        /// These three values hold the status, count and valid bytes from the start of the most
        /// recent Ethernet settings block.
        /// </summary>
        public int EthernetSetting { get; private set; }
        public int EthernetSettingCount { get; private set; }
        public int EthernetSettingValidCount { get; private set; }
        /// <summary>
        /// Has two meanings. At Gen2 block level it is the index of the first marker byte. Inside
        /// DecodeADCCalibrationData it is overwritten with the entry's start offset plus
        /// CheckFixedval.
        /// </summary>
        public int Totalcount { get; private set; }
        /// <summary>
        /// Checklength, CheckChannel and CheckFixedval are copied from blockCheckList for the Gen2
        /// block being decoded. The C2 path never updates them, so after a C2 load they keep
        /// whatever values an earlier Gen2 load left.
        /// </summary>
        public int Checklength { get; private set; }
        public int CheckChannel { get; private set; }
        public int CheckFixedval { get; private set; }
       
        /// <summary>
        /// The bank dictionaries are created before MemoryBankList so that the list holds those
        /// exact instances. The ADC decoder is created last and is given this object.
        /// </summary>
        public C2SystemData()
        {
            BANK1_CalData = new Dictionary<LSADC_Channel, C2EPRChannelCalibrationData>();
            BANK2_CalData = new Dictionary<LSADC_Channel, C2EPRChannelCalibrationData>();
            BANK3_CalData = new Dictionary<LSADC_Channel, C2EPRChannelCalibrationData>();
            HighSpeedADC_CalData = new Dictionary<LSADC_Channel, C2EPRChannelCalibrationData>();
            MemoryBankList = new List<Dictionary<LSADC_Channel, C2EPRChannelCalibrationData>>();
            MemoryBankList.Add(BANK1_CalData);
            MemoryBankList.Add(BANK2_CalData);
            MemoryBankList.Add(BANK3_CalData);
            MemoryBankList.Add(HighSpeedADC_CalData);
            ELoad_CalData = new Dictionary<eLOAD_PPS_MODULE, EloadPPSCalibrationData>();
            Pps_CalData = new Dictionary<eLOAD_PPS_MODULE, EloadPPSCalibrationData>();
            m_SysData = new SysInfo();
            NoiseCalData = new NoiseCalibration();
            QC_FuncCalData = new QC_FunctionalCalibrationData();
            C2ReworkInformation = new C2ReworkInformation();
            CableIRDropCalibration = new CableIRDropCalibration();
            QC_Leagecy = new QC_Leagecy_ResitanceCalibration();
            F1R_Calibration = new F1R_EXT_IR_Drop_Calibration();
            ETH_Setting_CalData = new Dictionary<EthernetSettingEnum, SOM_ETH_Settings>();
            FunctionVbus_CalData = new Dictionary<FunctionVBUSEnum, FunctionalVBUSData>();
            CustomizedCableIRDrop_CalData = new Dictionary<IrDropCableLocation, CustomizedCableIRDrop>();
            SystemSerialNumberData = new SystemSerialNumber();
            mFramData = new FramData();
            CustomBlock = new CustomBlock_16_SubBlock_1();
            TBT_Self_Calibration_Data = new TBT_SelfCalibration();
            Static_IP_Details = new C2StaticIP();
            EquipmentSaftyTemperature = new Dictionary<int, C2OvtChannelData>();
            TBT_IR_Drop_Resistance = new Dictionary<TBT_IRDRP_Cabel, TBT_Resistance>();
            EquipmentRunningTime = new EquipmentRunTime();
            blockcheck = new BlockCheck();
            blockCheckList = new BlockCheckList();
            _adcDecoder = new C2EPRADCDecoder(this);
        }

        /// <summary>
        /// Accepts the image only if it starts with the 0x0A0A marker and its length field equals
        /// the array length. Otherwise it returns false without reading any blocks. After that it
        /// decodes blocks until no marker is left.
        /// </summary>
        public bool LoadSysDataFromFRAM(byte[] data)
        {
            // RawData is replaced with the new bytes. The -1 offset follows the convention used
            // throughout: ReadOffset is the index of the last byte consumed, so the next read
            // starts at ReadOffset + 1 and the first read starts at byte 0.
            mFramData.RawData.Clear();
            mFramData.RawData.AddRange(data);
            mFramData.ReadOffset = -1;
            int startMarker = mFramData.Get2ByteInt();
            // 0xA0A is the byte pair 0x0A, 0x0A. Both bytes are equal, so the check holds whatever
            // byte order Get2ByteInt uses.
            if (startMarker != 0xA0A)
                return false;

            // The length counts the whole image including these four header bytes. For example, a
            // 300-byte image must carry 300 here.
            int length = mFramData.Get2ByteInt();
            if (length != mFramData.RawData.Count)
                return false;

            IsFramDataRead = true;
            int blockEnd = 0;
            bool found = false;
            // Each pass starts scanning at the current cursor. The loop goes on while the last
            // block decoded or while bytes remain before the last index, so one failed block does
            // not stop later ones from being read. It exits only on a pass that returned false
            // with the cursor at or past the last index, and that false is the value returned.
            do
            {
                if (HelperModule.ApplicationType == AppType.C2)
                {
                    found = DecodeBlock(mFramData.ReadOffset, ref blockEnd);
                }
                else if (HelperModule.ApplicationType == AppType.C2Gen2)
                {
                    found = DecodeGen2Block(mFramData.ReadOffset, ref blockEnd);
                }
            }
            while (found || mFramData.ReadOffset < (mFramData.RawData.Count - 1));
            return found;
        }
        /// <summary>Decodes a FRAM image kept in a file (offline debugging) as LoadSysDataFromFRAM does.</summary>
        public bool Decode_Fram_From_File_Offline_Debug(List<byte> framData)
        {
            return LoadSysDataFromFRAM(framData.ToArray());
        }

        /// <summary>
        /// Gives the same result as LoadSysDataFromFRAM for the same bytes.
        /// </summary>
        public bool LoadData(byte[] data)
        {
            return LoadSysDataFromFRAM(data);
        }
        /// <summary>
        /// Returns the one decoder created in the constructor; every call gets the same instance.
        /// </summary>
        public IADCDecoder GetADCDecoder()
        {
            return _adcDecoder;
        }

        /// <summary>
        /// Returns NaN and logs a debug line when no image has been loaded or when BANK1_CalData
        /// has no entry for the channel. Otherwise the stored channel calibration converts the raw
        /// sample.
        /// </summary>
        public double DecodeBank_1(LSADC_Channel channel, int rawSample)
        {
            if (!IsFramDataRead)
            {
                HelperModule.Debug("DecodeBank_1: FRAM data not loaded. Call LoadSysDataFromFRAM first.");
                return double.NaN;
            }

            if (BANK1_CalData.TryGetValue(channel, out C2EPRChannelCalibrationData calData))
            {
                return calData.DecodeADC(rawSample);
            }

            HelperModule.Debug($"DecodeBank_1: Channel {channel} not found in DecodeBank_1 calibration data");
            return double.NaN;
        }

        /// <summary>
        /// Works like DecodeBank_1, but reads BANK2_CalData, which holds ADC entries whose block-ID
        /// byte is 2.
        /// </summary>
        public double DecodeBank_2(LSADC_Channel channel, int rawSample)
        {
            if (!IsFramDataRead)
            {
                HelperModule.Debug("DecodeBank_2: FRAM data not loaded. Call LoadSysDataFromFRAM first.");
                return double.NaN;
            }

            if (BANK2_CalData.TryGetValue(channel, out C2EPRChannelCalibrationData calData))
            {
                return calData.DecodeADC(rawSample);
            }

            HelperModule.Debug($"DecodeBank_2: Channel {channel} not found in DecodeBank_2 calibration data");
            return double.NaN;
        }

        /// <summary>
        /// Works like DecodeBank_1, but reads BANK3_CalData, which holds ADC entries whose block-ID
        /// byte is 3.
        /// </summary>
        public double DecodeBank_3(LSADC_Channel channel, int rawSample)
        {
            if (!IsFramDataRead)
            {
                HelperModule.Debug("DecodeBank_3: FRAM data not loaded. Call LoadSysDataFromFRAM first.");
                return double.NaN;
            }

            if (BANK3_CalData.TryGetValue(channel, out C2EPRChannelCalibrationData calData))
            {
                return calData.DecodeADC(rawSample);
            }

            HelperModule.Debug($"DecodeBank_3: Channel {channel} not found in DecodeBank_3 calibration data");
            return double.NaN;
        }

        /// <summary>
        /// Works like DecodeBank_1, but reads HighSpeedADC_CalData, which holds ADC entries whose
        /// block-ID byte is 4.
        /// </summary>
        public double DecodeHSADC(LSADC_Channel channel, int rawSample)
        {
            if (!IsFramDataRead)
            {
                HelperModule.Debug("DecodeHSADC: FRAM data not loaded. Call LoadSysDataFromFRAM first.");
                return double.NaN;
            }

            if (HighSpeedADC_CalData.TryGetValue(channel, out C2EPRChannelCalibrationData calData))
            {
                return calData.DecodeADC(rawSample);
            }

            HelperModule.Debug($"DecodeHSADC: Channel {channel} not found in HSADC calibration data");
            return double.NaN;
        }

        /// <summary>
        /// Searches bank 1, then bank 2, then bank 3, then the high-speed bank, and the first bank
        /// that holds the channel decodes it. The load check happens inside the chosen bank method.
        /// Before any load every table is empty, so the call falls through to NaN.
        /// </summary>
        public double DecodeADC(LSADC_Channel channel, int rawSample)
        {
            if (BANK1_CalData.ContainsKey(channel))
                return DecodeBank_1(channel, rawSample);
            if (BANK2_CalData.ContainsKey(channel))
                return DecodeBank_2(channel, rawSample);
            if (BANK3_CalData.ContainsKey(channel))
                return DecodeBank_3(channel, rawSample);
            if (HighSpeedADC_CalData.ContainsKey(channel))
                return DecodeHSADC(channel, rawSample);

            HelperModule.Debug($"DecodeADC: Channel {channel} not found in any calibration data");
            return double.NaN;
        }

        /// <summary>
        /// Uses the same search order as DecodeADC, and the ADCType label depends only on which
        /// table matched. Returns null when no table holds the channel. A null CalData gives
        /// CalibrationPoints 0, and the lifted comparison null &gt; 0 gives IsCalibrated false.
        /// </summary>
        public C2EPRChannelInfo GetChannelInfo(LSADC_Channel channel)
        {
            if (BANK1_CalData.TryGetValue(channel, out var cal1))
            {
                return new C2EPRChannelInfo
                {
                    Channel = channel,
                    ChannelType = cal1.Type.ToString(),
                    ADCType = "PortA_ADC",
                    CalibrationPoints = cal1.CalData?.Count ?? 0,
                    IsCalibrated = cal1.CalData?.Count > 0
                };
            }

            if (BANK2_CalData.TryGetValue(channel, out var cal2))
            {
                return new C2EPRChannelInfo
                {
                    Channel = channel,
                    ChannelType = cal2.Type.ToString(),
                    ADCType = "PortB_ADC",
                    CalibrationPoints = cal2.CalData?.Count ?? 0,
                    IsCalibrated = cal2.CalData?.Count > 0
                };
            }

            if (BANK3_CalData.TryGetValue(channel, out var cal3))
            {
                return new C2EPRChannelInfo
                {
                    Channel = channel,
                    ChannelType = cal3.Type.ToString(),
                    ADCType = "DPosNeg_ADC",
                    CalibrationPoints = cal3.CalData?.Count ?? 0,
                    IsCalibrated = cal3.CalData?.Count > 0
                };
            }

            if (HighSpeedADC_CalData.TryGetValue(channel, out var calHs))
            {
                return new C2EPRChannelInfo
                {
                    Channel = channel,
                    ChannelType = calHs.Type.ToString(),
                    ADCType = "HSADC",
                    CalibrationPoints = calHs.CalData?.Count ?? 0,
                    IsCalibrated = calHs.CalData?.Count > 0
                };
            }

            return null;
        }

        /// <summary>
        /// Reports only whether the channel is present in a table. A channel stored with zero
        /// calibration points still returns true here, while GetChannelInfo reports IsCalibrated
        /// false for it.
        /// </summary>
        public bool IsChannelCalibrated(LSADC_Channel channel)
        {
            return BANK1_CalData.ContainsKey(channel) ||
                   BANK2_CalData.ContainsKey(channel) ||
                   BANK3_CalData.ContainsKey(channel) ||
                   HighSpeedADC_CalData.ContainsKey(channel);
        }

        /// <summary>
        /// Returns one result per input key. Channels found in no table map to NaN, and an empty
        /// input gives an empty result.
        /// </summary>
        public Dictionary<LSADC_Channel, double> DecodeMultipleChannels(Dictionary<LSADC_Channel, int> samples)
        {
            var results = new Dictionary<LSADC_Channel, double>();
            foreach (var kvp in samples)
            {
                results[kvp.Key] = DecodeADC(kvp.Key, kvp.Value);
            }
            return results;
        }

        #region Block Decoders

        /// <summary>
        /// Reads one entry: a module byte, a type byte ('A' or 'V'), then pairs of 2-byte values
        /// (actual, raw) until the next byte is ';'. isELoad chooses which table receives the
        /// entry. It returns false only for an unknown type byte.
        /// </summary>
        private bool DecodeELoadCalibrationData(bool isELoad)
        {
            bool ret = true;
            // These two reads sit outside the try, so an exception here reaches the caller's catch
            // instead of being logged here.
            eLOAD_PPS_MODULE channel = (eLOAD_PPS_MODULE)mFramData.Get1ByteInt();
            int type = mFramData.Get1ByteInt();
            EloadPPSCalibrationData calData = new EloadPPSCalibrationData();
            try
            {
                calData.Channel = channel;
                // Any other type byte returns false and ends the caller's do-while. The type byte
                // stays consumed.
                if (type == 'A')
                {
                    calData.Type = ChannelType.Current;
                }
                else if (type == 'V')
                {
                    calData.Type = ChannelType.Voltage;
                }
                else
                {
                    calData.Type = ChannelType.None;
                    return false;
                }
                // The counter i only bounds the loop. Each pass takes 4 bytes, and the loop ends
                // through the ';' check.
                for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
                {
                    double actualValue = 0;
                    if (type == 'A')
                    {
                        // Scaling example: a stored 150 becomes 1.5 for 'A', and a stored 120
                        // becomes 12.0 for 'V'.
                        actualValue = mFramData.Get2ByteInt() * 0.01; //Current
                    }

                    if (type == 'V')
                    {
                        actualValue = mFramData.Get2ByteInt() * 0.1;  //Voltage
                    }

                    int uncalibratedValue = mFramData.Get2ByteInt();
                    ChannelElement element = new ChannelElement(uncalibratedValue, 0, 0);
                    calData.AddCalData(element, actualValue);
                    // Peeks at the next byte without consuming it. On ';' the cursor moves onto
                    // the terminator, so the caller's marker test then looks at the two bytes
                    // after it.
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                    {
                        //Read end
                        mFramData.ReadOffset++;
                        break;
                    }
                }
                if (isELoad)
                {
                    // A channel already in the table makes Add throw. The catch below logs it, the
                    // entry is lost, and the method still returns true.
                    ELoad_CalData.Add(calData.Channel, calData);
                }
                else
                {
                    Pps_CalData.Add(calData.Channel, calData);
                }
            }
            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeELoadCalibrationData()" + ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads ten 2-byte values (20 bytes) in fixed order: three groups of compensation, lower
        /// and upper, with a middle value at the end of the third group. Its return value is false
        /// on every path, and both callers ignore it.
        /// </summary>
        private bool DecoadeQCLeagecyResistanceCalibration()
        {
            bool ret = false;
            try
            {
                //RDCP_DAT_RESISTANCE,
                QC_Leagecy.RDCP_DAT_RES_COMPENSATION = mFramData.Get2ByteInt();
                QC_Leagecy.RDCP_DAT_LOWER_RESISTANCE = mFramData.Get2ByteInt();
                QC_Leagecy.RDCP_DAT_UPPER_RESISTANCE = mFramData.Get2ByteInt();

                //RDM_DWN_RESISTANCE,
                QC_Leagecy.RDM_DWN_RES_COMPENSATION = mFramData.Get2ByteInt();
                QC_Leagecy.RDM_DWN_LOWER_RESISTANCE = mFramData.Get2ByteInt();
                QC_Leagecy.RDM_DWN_UPPER_RESISTANCE = mFramData.Get2ByteInt();

                //RDAT_LKG_RESISTANCE,
                QC_Leagecy.RDAT_LKG_RES_COMPENSATION = mFramData.Get2ByteInt();
                QC_Leagecy.RDAT_LKG_LOWER_RESISTANCE = mFramData.Get2ByteInt();
                QC_Leagecy.RDAT_LKG_UPPER_RESISTANCE = mFramData.Get2ByteInt();
                QC_Leagecy.RDAT_LKG_MIDDLE_RESISTANCE = mFramData.Get2ByteInt();
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecoadeQCLeagecyResistanceCalibration()" + ex);
            }

            return ret;
        }
        /// <summary>
        /// Reads six 2-byte resistances (12 bytes), Cable1 then Cable2, in VBUS, CC2, CC1 order. It
        /// returns true even when an exception was caught and logged.
        /// </summary>
        private bool DecodeCableIRDrop()
        {
            bool ret = true;
            try
            {
                CableIRDropCalibration.Cable1_VBUS_IR_Drop_Resistance = mFramData.Get2ByteInt();
                CableIRDropCalibration.Cable1_PA_CC2_IR_Drop_Resistance = mFramData.Get2ByteInt();
                CableIRDropCalibration.Cable1_PA_CC1_IR_Drop_Resistance = mFramData.Get2ByteInt();
                CableIRDropCalibration.Cable2_PB_VBUS_IR_Drop_Resistance = mFramData.Get2ByteInt();
                CableIRDropCalibration.Cable2_PB_CC2_IR_Drop_Resistance = mFramData.Get2ByteInt();
                CableIRDropCalibration.Cable2_PB_CC1_IR_Drop_Resistance = mFramData.Get2ByteInt();
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeCableIRDrop()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Reads six 2-byte resistances (12 bytes), PA then PB, in VBUS, CC2, CC1 order. Like
        /// DecodeCableIRDrop, it returns true even after a logged exception.
        /// </summary>
        private bool DecodeF1RIRDropCalibration()
        {
            bool ret = true;
            try
            {
                F1R_Calibration.Type_EXT_PA_VBUS_IR_Drop_Resistance = mFramData.Get2ByteInt();
                F1R_Calibration.Type_EXT_PA_CC2_IR_Drop_Resistance = mFramData.Get2ByteInt();
                F1R_Calibration.Type_EXT_PA_CC1_IR_Drop_Resistance = mFramData.Get2ByteInt();
                F1R_Calibration.Type_EXT_PB_VBUS_IR_Drop_Resistance = mFramData.Get2ByteInt();
                F1R_Calibration.Type_EXT_PB_CC2_IR_Drop_Resistance = mFramData.Get2ByteInt();
                F1R_Calibration.Type_EXT_PB_CC1_IR_Drop_Resistance = mFramData.Get2ByteInt();
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeF1RIRDropCalibration()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Reads ten single-byte rework values on C2 and twelve on C2Gen2. The record length
        /// depends on ApplicationType, so that must be set before loading. Returns false only when
        /// an exception was caught.
        /// </summary>
        private bool DecodeC2ReworkInformation()
        {
            bool ret = true;

            try
            {
                C2ReworkInformation.Base_Board_Rework1 = mFramData.Get1ByteInt();
                C2ReworkInformation.Base_Board_Rework2 = mFramData.Get1ByteInt();
                C2ReworkInformation.Base_Board_Rework3 = mFramData.Get1ByteInt();
                C2ReworkInformation.Base_Board_Rework4 = mFramData.Get1ByteInt();
                C2ReworkInformation.SOM_Board_Rework1 = mFramData.Get1ByteInt();
                C2ReworkInformation.SOM_Board_Rework2 = mFramData.Get1ByteInt();
                C2ReworkInformation.Eload_Board_Rework1 = mFramData.Get1ByteInt();
                C2ReworkInformation.Eload_Board_Rework2 = mFramData.Get1ByteInt();
                C2ReworkInformation.Noise_Board_Rework1 = mFramData.Get1ByteInt();
                C2ReworkInformation.Noise_Board_Rework2 = mFramData.Get1ByteInt();

                if (HelperModule.ApplicationType == AppType.C2Gen2)
                {
                    C2ReworkInformation.PPS_Board_Rework1 = mFramData.Get1ByteInt();
                    C2ReworkInformation.PPS_Board_Rework2 = mFramData.Get1ByteInt();
                }
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeC2ReworkInformation()" + ex);
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Layout: DP bytes for 0.6 and 3.3, a ';', DM bytes for 0.6 and 3.3, a ';', then eight
        /// 2-byte resistances, 22 bytes in all. A missing ';' returns false with the cursor just
        /// past the byte that was checked.
        /// </summary>
        private bool DecodeQcFcCalibrationData()
        {
            bool ret = true;
            try
            {
                // Requires that a byte exist at ReadOffset + 28, that is, at least 28 bytes ahead,
                // although the layout reads 22. Otherwise nothing is read and the method returns
                // false.
                if (mFramData.ReadOffset + 28 < mFramData.RawData.Count)
                {
                    QC_FuncCalData.DP_0_6 = mFramData.Get1ByteInt();
                    QC_FuncCalData.DP_3_3 = mFramData.Get1ByteInt();
                    if (mFramData.Get1ByteInt() != ';')
                    {
                        //Endmarker check;
                        return false;
                    }

                    QC_FuncCalData.DM_0_6 = mFramData.Get1ByteInt();
                    QC_FuncCalData.DM_3_3 = mFramData.Get1ByteInt();
                    if (mFramData.Get1ByteInt() != ';')
                    {
                        //Endmarker check;
                        return false;
                    }

                    QC_FuncCalData.r50_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r100_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r500K_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r150_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r1M_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r1_5M_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r2M_OHM = mFramData.Get2ByteInt();
                    QC_FuncCalData.r2_5M_OHM = mFramData.Get2ByteInt();
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeQcFcCalibrationData()" + ex);
            }

            return ret;
        }

        /// <summary>
        /// Appends bytes to NoiseCalData.NoiseCalData until it reads a ';' that has at least two
        /// more bytes after it. The ';' itself is not stored. The list is never cleared here, and
        /// the method always returns true.
        /// </summary>
        private bool DecodeNoiseCalibrationData()
        {
            bool ret = true;
            bool endMarkerFound = false;
            int len = 0;
            int data;
            try
            {
                do
                {
                    data = mFramData.Get1ByteInt();
                    // Example with 100 bytes: a ';' at index 97 ends the loop, because 97 + 2 <
                    // 100. A ';' at index 98 fails the test (100 < 100) and is stored as data.
                    if (data == ';' && mFramData.ReadOffset + 2 < mFramData.RawData.Count)
                    {
                        endMarkerFound = true;
                        break;
                    }
                    NoiseCalData.NoiseCalData.Add((byte)data);
                }
                while (!endMarkerFound && len < 25);
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeNoiseCalibrationData()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Gen2 ADC entry: a block-ID byte, a channel byte, a point-count byte and a type byte,
        /// then 2-byte (actual, raw) pairs. It ends at a ';' once the point count has been read and
        /// the offset matches the expected size.
        /// </summary>
        private bool DecodeADCCalibrationData()
        {
            bool ret = true;
            // Overwrites the block-level Totalcount with the entry's expected header end, which
            // the size check below relies on.
            Totalcount = mFramData.ReadOffset + CheckFixedval;
            int blockID = mFramData.Get1ByteInt();
            int channel = mFramData.Get1ByteInt();
            int type = 0;
            int slopcount = 0;
            if (HelperModule.ApplicationType == AppType.C2Gen2)
            {
                // The stored channel number is mapped to LSADC_Channel. Free or unknown channels
                // map to NONE, so their points are still consumed but never stored.
                channel = (int)GetBaseboardChannels((CalibrationLSADC_Channel)channel);
                slopcount = mFramData.Get1ByteInt();
            }
            type = mFramData.Get1ByteInt();
            C2EPRChannelCalibrationData calData = new C2EPRChannelCalibrationData();
            try
            {
                calData.Channel = (LSADC_Channel)channel;
                if (type == 'A')
                {
                    calData.Type = ChannelType.Current;
                }
                else if (type == 'V')
                {
                    calData.Type = ChannelType.Voltage;
                }
                else
                {
                    calData.Type = ChannelType.None;
                    return false;
                }
                int readcount = 0;
                for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
                {
                    double actualValue = 0;
                    // C2 scaling in this decoder: 'A' channel 8 scales by 0.001 and other 'A'
                    // channels by 0.01; 'V' channel 15 scales by 0.01 and other 'V' channels by
                    // 0.1. For example, 'V' channel 3 with a stored 250 gives 25.0.
                    if (HelperModule.ApplicationType == AppType.C2)
                    {
                        if (type == 'A')
                        {
                            if (8 == channel)
                                actualValue = mFramData.Get2ByteInt() * 0.001; //Current
                            else
                                actualValue = mFramData.Get2ByteInt() * 0.01; //Current
                        }

                        if (type == 'V')
                        {
                            if (15 == channel)
                                actualValue = mFramData.Get2ByteInt() * 0.01; //Voltage
                            else
                            {
                                actualValue = mFramData.Get2ByteInt() * 0.1;  //Voltage
                            }
                        }
                    }
                    else
                    {
                        // No need to conver voltage or anything for C2 Gen 2 as the data will in uA, uV, mV or mA 
                        if (8 == channel)
                        {
                            actualValue = mFramData.Get2ByteInt() * 0.001;
                        }
                        else
                        {
                            actualValue = mFramData.Get2ByteInt();
                        }
                    }

                    int uncalibratedValue = mFramData.Get2ByteInt();
                    ChannelElement element = new ChannelElement(uncalibratedValue, 0, 0);
                    calData.AddCalData(element, actualValue);
                    readcount++;
                    // Worked size check: with ReadOffset 100 at entry and CheckFixedval 4,
                    // Totalcount is 104. With three points the test needs ReadOffset + 1 == 104 +
                    // 12 + 1, so ReadOffset must be 116. That is the case when the 4-byte header
                    // and three 4-byte points are read and each read advances the offset by its
                    // width.
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B && readcount == slopcount)
                    {
                        //Read end
                        if (mFramData.ReadOffset + 1 == (Totalcount + (slopcount * CheckFixedval)) + 1)
                        {
                            mFramData.ReadOffset++;
                            mFramData.ADC_ChannelCheck++;
                            break;
                        }
                        else
                        {
                            // On a mismatch only a debug line is written. There is no break, so
                            // the loop keeps reading the following bytes as more points.
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.ADC_Bank_Calibration - {blockID}");
                        }
                    }
                }
                // Slopes are computed from all collected points before the entry is stored.
                calData.SlopCalculation();
                // Entries whose channel is NONE, including Gen2 free channels, are decoded and
                // then discarded.
                if (calData.Channel != LSADC_Channel.NONE)
                {
                    // The entry's own block-ID byte, not the block header, chooses the bank.
                    // Values outside 1 to 4 are dropped, and a channel already in a bank keeps its
                    // first entry.
                    switch (blockID)
                    {
                        case 1:
                            if (!BANK1_CalData.ContainsKey(calData.Channel))
                                BANK1_CalData.Add(calData.Channel, calData);
                            break;
                        case 2:
                            if (!BANK2_CalData.ContainsKey(calData.Channel))
                                BANK2_CalData.Add(calData.Channel, calData);
                            break;
                        case 3:
                            if (!BANK3_CalData.ContainsKey(calData.Channel))
                                BANK3_CalData.Add(calData.Channel, calData);
                            break;
                        case 4:
                            if (!HighSpeedADC_CalData.ContainsKey(calData.Channel))
                                HighSpeedADC_CalData.Add(calData.Channel, calData);
                            break;
                    }
                }
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeADCCalibrationData()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// C2 ADC entry: a block-ID byte, a channel byte and a type byte (3 bytes), then 2-byte
        /// (actual, raw) pairs up to a ';'. The point-count byte and the count check exist only on
        /// Gen2.
        /// </summary>
        private bool C2_DecodeADCCalibrationData()
        {
            bool ret = true;
            int blockID = mFramData.Get1ByteInt();
            int channel = mFramData.Get1ByteInt();
            int type = 0;
            int slopcount = 0;
            if (HelperModule.ApplicationType == AppType.C2Gen2)
            {
                channel = (int)GetBaseboardChannels((CalibrationLSADC_Channel)channel);
                slopcount = mFramData.Get1ByteInt();
            }
            type = mFramData.Get1ByteInt();
            C2EPRChannelCalibrationData calData = new C2EPRChannelCalibrationData();
            try
            {
                calData.Channel = (LSADC_Channel)channel;
                if (type == 'A')
                {
                    calData.Type = ChannelType.Current;
                }
                else if (type == 'V')
                {
                    calData.Type = ChannelType.Voltage;
                }
                else
                {
                    calData.Type = ChannelType.None;
                    return false;
                }
                int readcount = 0;
                for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
                {
                    double actualValue = 0;
                    if (HelperModule.ApplicationType == AppType.C2)
                    {
                        // Stored in 1 mA / 10 mA and 10 mV / 100 mV steps; kept in mA and mV, the units the
                        // channel decode (ChannelBaseClass.DecodeADC, which divides by 1000) reads, as on Gen2.
                        if (type == 'A')
                        {
                            // Example: for 'A' on channel 8 a stored 250 gives 250 mA; on any
                            // other channel a stored 25 gives 250 mA. For 'V' on channel 15 a
                            // stored 50 gives 500 mV; elsewhere a stored 50 gives 5000 mV.
                            if (8 == channel)
                                actualValue = mFramData.Get2ByteInt() * 1; //Current, mA
                            else
                                actualValue = mFramData.Get2ByteInt() * 10; //Current, mA
                        }

                        if (type == 'V')
                        {
                            if (15 == channel)
                                actualValue = mFramData.Get2ByteInt() * 10; //Voltage, mV
                            else
                            {
                                actualValue = mFramData.Get2ByteInt() * 100;  //Voltage, mV
                            }
                        }
                    }
                    else
                    {
                        // No need to conver voltage or anything for C2 Gen 2 as the data will in uA, uV, mV or mA 
                        if (8 == channel)
                        {
                            actualValue = mFramData.Get2ByteInt() * 0.001;
                        }
                        else
                        {
                            actualValue = mFramData.Get2ByteInt();
                        }
                    }

                    int uncalibratedValue = mFramData.Get2ByteInt();
                    ChannelElement element = new ChannelElement(uncalibratedValue, 0, 0);
                    calData.AddCalData(element, actualValue);
                    readcount++;
                    // A C2 entry holds no point count (slopcount stays 0): it ends at its ";".
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B && (slopcount == 0 || readcount == slopcount))
                    {
                        //Read end
                        mFramData.ReadOffset++;
                        break;
                    }
                }
                calData.SlopCalculation();
                if (calData.Channel != LSADC_Channel.NONE)
                {
                    switch (blockID)
                    {
                        case 1:
                            if (!BANK1_CalData.ContainsKey(calData.Channel))
                                BANK1_CalData.Add(calData.Channel, calData);
                            break;
                        case 2:
                            if (!BANK2_CalData.ContainsKey(calData.Channel))
                                BANK2_CalData.Add(calData.Channel, calData);
                            break;
                        case 3:
                            if (!BANK3_CalData.ContainsKey(calData.Channel))
                                BANK3_CalData.Add(calData.Channel, calData);
                            break;
                        case 4:
                            if (!HighSpeedADC_CalData.ContainsKey(calData.Channel))
                                HighSpeedADC_CalData.Add(calData.Channel, calData);
                            break;
                    }
                }
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeADCCalibrationData()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Same entry layout and scaling as DecodeELoadCalibrationData: 'A' by 0.01 and 'V' by 0.1,
        /// ending at ';'. The result goes into FunctionVbus_CalData. A repeated channel throws, is
        /// caught and logged, and the method still returns true.
        /// </summary>
        private bool DecodeFunctionVBUSData()
        {
            bool ret = true;
            FunctionVBUSEnum channel = (FunctionVBUSEnum)mFramData.Get1ByteInt();
            int type = mFramData.Get1ByteInt();
            FunctionalVBUSData calData = new FunctionalVBUSData();
            try
            {
                calData.Channel = channel;
                if (type == 'A')
                {
                    calData.Type = ChannelType.Current;
                }
                else if (type == 'V')
                {
                    calData.Type = ChannelType.Voltage;
                }
                else
                {
                    calData.Type = ChannelType.None;
                    return false;
                }
                for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
                {
                    double actualValue = 0;
                    if (type == 'A')
                    {
                        actualValue = mFramData.Get2ByteInt() * 0.01; //Current
                    }

                    if (type == 'V')
                    {
                        actualValue = mFramData.Get2ByteInt() * 0.1;  //Voltage
                    }

                    int uncalibratedValue = mFramData.Get2ByteInt();
                    ChannelElement element = new ChannelElement(uncalibratedValue, 0, 0);
                    calData.AddCalData(element, actualValue);
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                    {
                        //Read end
                        mFramData.ReadOffset++;
                        break;
                    }
                }
                FunctionVbus_CalData.Add(calData.Channel, calData);
            }
            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeELoadCalibrationData()" + ex);
            }

            return ret;
        }

        /// <summary>
        /// Gen2 Ethernet block: three header bytes (status, count, valid), then records of address
        /// (1), mask (1), channel data (2) and type (2), each followed by one skipped byte. It
        /// stops only when the record just read is Address8 and the record count equals
        /// CheckChannel.
        /// </summary>
        private bool DecodeEthernetSettings()
        {
            bool ret = true;

            int status = mFramData.Get1ByteInt();
            int count = mFramData.Get1ByteInt();
            int valid = mFramData.Get1ByteInt();
            EthernetSetting = status;
            EthernetSettingCount = count;
            EthernetSettingValidCount = valid;
            int channelCount = 0;
            while (true)
            {
                EthernetSettingEnum add = (EthernetSettingEnum)mFramData.Get1ByteInt();
                channelCount++;
                int commonMask = mFramData.Get1ByteInt();
                int channelData = mFramData.Get2ByteInt();
                int typeIdentifier = mFramData.Get2ByteInt();
                ETH_Setting_CalData.Add(add, new SOM_ETH_Settings(add, commonMask, channelData, typeIdentifier));
                // Steps over the byte after each 6-byte record without reading it, and counts one
                // step in BlockCheck.
                mFramData.ReadOffset++;
                mFramData.BlockCheck++;
                // Example: with CheckChannel 8, reading stops only when the eighth record carries
                // Address8. An Address8 in any other position is stored and reading goes on.
                if (add == EthernetSettingEnum.Address8 && CheckChannel == channelCount)
                    return ret;
            }

        }

        /// <summary>
        /// C2 Ethernet block: same record layout as the Gen2 version, but it stops at the first
        /// Address8 record whatever the count.
        /// </summary>
        private bool C2_DecodeEthernetSettings()
        {
            bool ret = true;

            int status = mFramData.Get1ByteInt();
            int count = mFramData.Get1ByteInt();
            int valid = mFramData.Get1ByteInt();
            EthernetSetting = status;
            EthernetSettingCount = count;
            EthernetSettingValidCount = valid;
            int channelCount = 0;
            while (true)
            {
                EthernetSettingEnum add = (EthernetSettingEnum)mFramData.Get1ByteInt();
                channelCount++;
                int commonMask = mFramData.Get1ByteInt();
                int channelData = mFramData.Get2ByteInt();
                int typeIdentifier = mFramData.Get2ByteInt();
                ETH_Setting_CalData.Add(add, new SOM_ETH_Settings(add, commonMask, channelData, typeIdentifier));
                mFramData.ReadOffset++;
                mFramData.BlockCheck++;
                if (add == EthernetSettingEnum.Address8)
                    return ret;
            }
        }
        /// <summary>
        /// Reads eleven 2-byte values (22 bytes) only when ApplicationType is C2Gen2. Otherwise it
        /// reads nothing and returns true. Returns false when an exception was caught.
        /// </summary>
        private bool DecodeTBTSelfCalibration()
        {
            bool result = true;
            try
            {
                if(HelperModule.ApplicationType == AppType.C2Gen2)
                {
                    TBT_Self_Calibration_Data.PA_CC1 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.PA_CC2 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.PB_CC1 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.PB_CC2 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte4 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte5 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte6 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte7 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte8 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte9 = mFramData.Get2ByteInt();
                    TBT_Self_Calibration_Data.Byte10 = mFramData.Get2ByteInt();
                }
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeC2ReworkInformation()" + ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Reads twenty single bytes in fixed order with no terminator check. It has no try block,
        /// so a read failure goes to the caller's catch.
        /// </summary>
        private bool DecodeCustomBlock16_SubBlock_1()
        {
            CustomBlock.BUSIDLE_TWO_TONE_5M_PK_PK = mFramData.Get1ByteInt();
            CustomBlock.BUSIDLE_TWO_TONE_OFFSET = mFramData.Get1ByteInt();
            CustomBlock.BUSIDLE_TWO_TONE_750K_PK_PK = mFramData.Get1ByteInt();
            CustomBlock.BUSIDLE_Voltage_Divider_Selection = mFramData.Get1ByteInt();
            CustomBlock.DATA5 = mFramData.Get1ByteInt();
            CustomBlock.DATA6 = mFramData.Get1ByteInt();
            CustomBlock.DATA7 = mFramData.Get1ByteInt();
            CustomBlock.DATA8 = mFramData.Get1ByteInt();
            CustomBlock.DATA9 = mFramData.Get1ByteInt();
            CustomBlock.DATA10 = mFramData.Get1ByteInt();
            CustomBlock.DATA11 = mFramData.Get1ByteInt();
            CustomBlock.DATA12 = mFramData.Get1ByteInt();
            CustomBlock.DATA13 = mFramData.Get1ByteInt();
            CustomBlock.DATA14 = mFramData.Get1ByteInt();
            CustomBlock.DATA15 = mFramData.Get1ByteInt();
            CustomBlock.DATA16 = mFramData.Get1ByteInt();
            CustomBlock.DATA17 = mFramData.Get1ByteInt();
            CustomBlock.DATA18 = mFramData.Get1ByteInt();
            CustomBlock.DATA19 = mFramData.Get1ByteInt();
            CustomBlock.DATA20 = mFramData.Get1ByteInt();
            return true;
        }
        /// <summary>
        /// Reads one record: ChannelIndex (1 byte), No_Of_Points (1), Limit (2), Count (2),
        /// TrackingIndex (1), then 15-byte points (a 1-byte kind and seven 2-byte values). len
        /// counts the bytes from Limit onward.
        /// </summary>
        private bool EquipmentSeftyTemperature()
        {
            C2OvtChannelData ovt_temp = new C2OvtChannelData();
            ovt_temp.ChannelIndex = mFramData.Get1ByteInt();
            ovt_temp.No_Of_Points = mFramData.Get1ByteInt();
            int len = 0;
            ovt_temp.Limit = mFramData.Get2ByteInt(); len += 2;
            ovt_temp.Count = mFramData.Get2ByteInt(); len += 2;
            ovt_temp.TrackingIndex = mFramData.Get1ByteInt(); len += 1;
            for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
            {
                int CableOrSOM = mFramData.Get1ByteInt();
                int PA_VBUS = mFramData.Get2ByteInt();
                int PA_CC = mFramData.Get2ByteInt();
                int PA_DPLUS = mFramData.Get2ByteInt();
                int PB_VBUS = mFramData.Get2ByteInt();
                int PB_CC = mFramData.Get2ByteInt();
                int PB_DPLUS = mFramData.Get2ByteInt();
                int Reserved = mFramData.Get2ByteInt();
                len += 15;
                C2OvtData ovtPoint = new C2OvtData(CableOrSOM, PA_VBUS, PA_CC, PA_DPLUS, PB_VBUS, PB_CC, PB_DPLUS, Reserved);
                ovt_temp.OvtDataList.Add(ovtPoint);
                // No_Of_Points is compared with the byte tally len, which is 5 + 15 × points. For
                // example, No_Of_Points 35 ends the record after the second point, when the next
                // byte is ';'.
                if ((mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B) && (len == ovt_temp.No_Of_Points))
                {
                    //Read end
                    mFramData.ReadOffset++;
                    break;
                }
            }
            // A ChannelIndex that was already seen is parsed but not stored, so the first record
            // wins.
            if (!EquipmentSaftyTemperature.ContainsKey(ovt_temp.ChannelIndex))
            {

                EquipmentSaftyTemperature.Add(ovt_temp.ChannelIndex, ovt_temp);
            }
            return true;
        }
        /// <summary>
        /// Reads a 2-byte version, clears the table, then four cable records. Each has a cable
        /// number (1 byte), a 20-character name, a 2-byte point count, and up to four channel
        /// records, which a ';' can cut short. Always returns true.
        /// </summary>
        public bool DecodeTBTResistance()
        {
            int version = mFramData.Get2ByteInt();
            TBT_IR_Drop_Resistance.Clear();
            int TotalByteCout = 0;

            for (int loopCount = 1; loopCount < 5; loopCount++)
            {
                try
                {
                    TBT_Resistance ResistanceData = new TBT_Resistance();
                    ResistanceData.CableNumber = (TBT_IRDRP_Cabel)mFramData.Get1ByteInt();
                    ResistanceData.CableName = mFramData.GetString(20);
                    ResistanceData.No_Of_Points = mFramData.Get2ByteInt();
                    TotalByteCout = TotalByteCout + 25;
                    int StartIndex = mFramData.ReadOffset;
                    int ByteCount = 0;
                    for (int channelLoop = 1; channelLoop <5; channelLoop++)
                    {
                        TBT_Resistance_Data tBT_Resistance_Data = new TBT_Resistance_Data();
                        tBT_Resistance_Data.Channel = (TBT_RESISTANCE_CHANNEL)mFramData.Get1ByteInt();
                        TotalByteCout = TotalByteCout + 1;
                        ByteCount = ByteCount + 1;
                        // Cables 3 and 4 use a short 7-byte channel record (channel, PA VBUS, PB
                        // VBUS, reserved). Cables 1 and 2 use a 13-byte record with VBUS, CC1 and
                        // CC2 for both ports.
                        if (loopCount != 3 && loopCount != 4)
                        {
                            tBT_Resistance_Data.PA_VBUS_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.PA_CC1_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.PA_CC2_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.PB_VBUS_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.PB_CC1_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.PB_CC2_RESISTANCE = mFramData.Get2ByteInt();
                            TotalByteCout = TotalByteCout + 12;
                            ByteCount = ByteCount + 12;
                        }
                        else
                        {
                            tBT_Resistance_Data.PA_VBUS_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.PB_VBUS_RESISTANCE = mFramData.Get2ByteInt();
                            tBT_Resistance_Data.RSERVED = mFramData.Get2ByteInt();
                            TotalByteCout = TotalByteCout + 6;
                            ByteCount = ByteCount + 6;
                        }
                        ResistanceData.ChannelData.Add(tBT_Resistance_Data.Channel, tBT_Resistance_Data);
                        // StartIndex + ByteCount is the current cursor when each read advances by
                        // its width, so this peeks at the next byte. For example, after the first
                        // 13-byte record it checks StartIndex + 14.
                        if (mFramData.RawData[StartIndex + ByteCount + 1] == 0x3B)
                        {
                            mFramData.ReadOffset++;
                            TotalByteCout = TotalByteCout + 1;
                            break;
                        }
                    }
                    // A repeated cable number throws here. The catch logs it for this cable only,
                    // and the loop goes on with the next cable.
                    TBT_IR_Drop_Resistance.Add(ResistanceData.CableNumber, ResistanceData);
                }
                catch (Exception ex)
                {
                    HelperModule.Debug("Incorrect data read from C2_GEN2_FRAM_BLOCKID.TBT_RESISTANCE" + ex);
                }
            }

            return true;
        }
        /// <summary>
        /// Reads location records (location byte, 20-character name, assigned byte, six 2-byte
        /// resistances), each followed by one skipped byte, and stops after the record at Loc_4. It
        /// has no other exit, and a repeated location throws from Add.
        /// </summary>
        private bool DecodeCustomizedCable()
        {
            bool ret = true;
            IrDropCableLocation loop = IrDropCableLocation.Default;
            do
            {
                int loc = mFramData.Get1ByteInt();
                // The one location byte serves as both the location and the cable length.
                // cableType1 is that value plus 3, so a byte of 2 gives CableType value 5.
                loop = (IrDropCableLocation)(loc & 0xFF);
                CableType cableLength = (CableType)(loc & 0xFF);
                string cableType = mFramData.GetString(20);
                int Assigned = mFramData.Get1ByteInt();
                int vbusResistance = mFramData.Get2ByteInt();
                int ccResistance = mFramData.Get2ByteInt();
                int dpResistance = mFramData.Get2ByteInt();
                int intVbusResistance = mFramData.Get2ByteInt();
                int intCCResistance = mFramData.Get2ByteInt();
                int intDpResistance = mFramData.Get2ByteInt();
                CableType cableType1 = (CableType)((int)cableLength + 4 - 1);
                // Removes every character outside 0-9, a-z, A-Z and '_'. For example, "AB-12 x"
                // becomes "AB12x", and padding characters are dropped as well.
                cableType = Regex.Replace(cableType, "[^0-9a-zA-Z_]+", "");
                // The resistances are read in VBUS, CC, D+ order but passed to the constructor as
                // VBUS, D+, CC for both the external and the internal set.
                CustomizedCableIRDrop_CalData.Add(loop, new CustomizedCableIRDrop(cableType1, loop, cableType, Assigned, vbusResistance, dpResistance,
                    ccResistance, intVbusResistance, intDpResistance, intCCResistance));
                mFramData.ReadOffset++;
                if (loop == IrDropCableLocation.Loc_4)
                    return ret;
            }
            while (true);

        }
        #endregion

        /// <summary>
        /// The due date is built from day, month and year only, so its time is midnight. That makes
        /// daydiff negative at any time on the due day itself, so the status reads expired from
        /// that day on.
        /// </summary>
        private void ValdiateCalibrationStatus(DateTime dueDate)
        {
            try
            {
                DateTime today = DateTime.Now;
                double daydiff = (dueDate - today).TotalDays;
                if (daydiff < 0)
                {
                    m_SysData.calibStatus = CalibrationStatus.CalibrationExpired;
                }
                else
                    m_SysData.calibStatus = CalibrationStatus.CalibrationSuccess;
            }
            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("valdiateCalibrationStatus -->>" + ex);
            }
        }

        #region Block Data Decoder

        /// <summary>
        /// Decodes one C2 block. It scans from start for a 0x0A 0x0A pair, reads the marker and the
        /// block ID, and dispatches. blockEnd carries the end of the previous block into the size
        /// guards and is updated by most cases. The return value tells the load loop whether a
        /// block was decoded.
        /// </summary>
        private bool DecodeBlock(int start, ref int blockEnd)
        {
            bool result = true;
            try
            {
                // Only marks the result; the scan below still runs, finds nothing and returns
                // false.
                if (start > mFramData.RawData.Count)
                    result = false;
                C2_FRAM_BLOCKID blockID = C2_FRAM_BLOCKID.NONE;
                int lastPos = mFramData.RawData.Count;
                bool found = false;
                // Tests the two bytes after start. For example, with the cursor at 3 after the
                // header it checks indexes 4 and 5, and it sets ReadOffset to the byte just before
                // the marker.
                do
                {
                    // Check marker
                    if ((start + 2 < mFramData.RawData.Count) && (mFramData.RawData[start + 1] == 0x0A) && (mFramData.RawData[start + 2] == 0x0A))
                    {
                        //Get Block id
                        found = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }
                }
                while ((!found && (start < mFramData.RawData.Count - 1)));
                // With no marker left, the cursor is left where the scan stopped, near the last
                // index, which lets the load loop finish.
                if (!found)
                {
                    mFramData.ReadOffset = start;
                    return false;
                }
                //Get Start markerss
                int startMarker = mFramData.Get2ByteInt();
                if (startMarker != 0xA0A)
                    return false;
                int blockStart = lastPos;
                //Get Block id
                blockID = (C2_FRAM_BLOCKID)mFramData.Get1ByteInt();
                // The default is false. A block ID with no case returns false with the cursor just
                // past the ID, and the next pass scans on from there.
                result = false;
                switch (blockID)
                {
                    case C2_FRAM_BLOCKID.NONE:
                        result = false;
                        blockEnd = mFramData.RawData.Count;
                        break;
                    case C2_FRAM_BLOCKID.SYSTEM_DETAILS:
                        // Compares the image size with the previous block's end, or with 0 for the
                        // first block, before reading 69 bytes: revision, serial, a 50-character
                        // IDN, then serials and revisions for four boards, license and usage.
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            m_FRAMRev = mFramData.Get1ByteInt();
                            m_SysData.SysSerialNumber = mFramData.Get2ByteInt();
                            m_SysData.IDN = mFramData.GetString(50);
                            m_SysData.SOM_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.SOM_Revision = mFramData.Get1ByteInt();
                            m_SysData.BaseBoard_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.BaseBoard_Revision = mFramData.Get1ByteInt();
                            m_SysData.ELoad_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.ELoad_Revision = mFramData.Get1ByteInt();
                            m_SysData.NoiceBoard_Number = mFramData.Get2ByteInt();
                            m_SysData.NoiceBoard_Revision = mFramData.Get1ByteInt();
                            m_SysData.License = mFramData.Get2ByteInt();
                            m_SysData.Usage = mFramData.Get2ByteInt();
                            // The ';' is optional. When present the cursor moves onto it, and
                            // blockEnd records the position either way.
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                            {
                                //Read end
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                            result = false;
                        break;
                    case C2_FRAM_BLOCKID.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // The day is fixed at 1. A month outside 1 to 12 makes the DateTime
                            // constructor throw; the outer catch logs it, and the block returns
                            // false.
                            m_SysData.Manufacturing_Date = new DateTime(year, month, 1);
                            m_SysData.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                            {
                                //Read end
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case C2_FRAM_BLOCKID.CALIBRATION_DETAILS:
                        // Overwrites blockEnd first, so this block decodes only when the whole
                        // image is longer than 92 bytes.
                        blockEnd = 92;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();

                            // Invalid day, month or year values throw here. The catch then returns
                            // false, and the status is left unchanged.
                            m_SysData.Calibration_Date = new DateTime(year, month, day);

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData.Calibration_Due = new DateTime(year, month, day);

                            ValdiateCalibrationStatus(m_SysData.Calibration_Due);
                            m_SysData.NAME = mFramData.GetString(20);
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                            {
                                //Read end
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    // All four bank IDs share one loop. Entries are decoded until one fails or the
                    // two bytes after the cursor form the next block's marker.
                    case C2_FRAM_BLOCKID.ADC_BANK1_CALIBRATION:
                    case C2_FRAM_BLOCKID.ADC_BANK2_CALIBRATION:
                    case C2_FRAM_BLOCKID.ADC_BANK3_CALIBRATION:
                    case C2_FRAM_BLOCKID.ADC_HIGH_SPEED_CALIBRATION:
                        bool nextBlockFound = false;
                        bool res = false;
                        do
                        {
                            res = C2_DecodeADCCalibrationData(); ;
                            nextBlockFound = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                        }
                        while (res && !nextBlockFound);
                        blockEnd = mFramData.ReadOffset;
                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.ELOAD_CALIBRATION:
                        do
                        {
                            res = DecodeELoadCalibrationData(true);
                            nextBlockFound = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                        }
                        while (res && !nextBlockFound);
                        blockEnd = mFramData.ReadOffset;

                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.PPS_CALIBRATION:
                        do
                        {
                            res = DecodeELoadCalibrationData(false);
                            nextBlockFound = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                        }
                        while (res && !nextBlockFound);
                        // Unlike the eLoad case, blockEnd is not updated for PPS, so it keeps the
                        // previous block's value.
                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.NOISE_CALIBRATION:
                        DecodeNoiseCalibrationData();

                        blockEnd = mFramData.ReadOffset;
                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.QC_FUNCTIONAL_CALIBRATION:
                        // The return value is ignored, and the trailing ';' is skipped only when
                        // it comes right next.
                        DecodeQcFcCalibrationData();

                        if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                        {
                            //Read end
                            mFramData.ReadOffset++;
                        }
                        blockEnd = mFramData.ReadOffset;
                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.TEMPORARY_LICENSE:
                        // Reads 16 bytes: a 2-byte license, then start, end and last-run dates as
                        // day, month and 2-byte year. The ';' is expected 21 bytes beyond the last
                        // field.
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            m_SysData.TEMP_LICENSE = mFramData.Get2ByteInt();
                            m_SysData.License_Start_Date = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Month = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Year = mFramData.Get2ByteInt();
                            m_SysData.License_End_Date = mFramData.Get1ByteInt();
                            m_SysData.License_End_Month = mFramData.Get1ByteInt();
                            m_SysData.License_End_Year = mFramData.Get2ByteInt();
                            m_SysData.License_LastRun_Date = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Month = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Year = mFramData.Get2ByteInt();
                            if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                            {
                                //Read end
                                mFramData.ReadOffset += 21;
                            }
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case C2_FRAM_BLOCKID.C2_REWORK_INFORMATION:
                        DecodeC2ReworkInformation();
                        // For these fixed-layout blocks the terminator must sit 21 bytes past the
                        // last field read. Only then does the cursor jump onto it; otherwise the
                        // cursor stays put and the block reports false.
                        if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                        {
                            mFramData.ReadOffset += 21;
                            result = true;
                        }
                        else
                            result = false;
                        blockEnd = mFramData.ReadOffset;
                        break;
                    case C2_FRAM_BLOCKID.CABLE_IR_DROP_CALIBRATION:
                        DecodeCableIRDrop();
                        if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                        {
                            mFramData.ReadOffset += 21;
                            result = true;
                        }
                        else
                            result = false;
                        blockEnd = mFramData.ReadOffset;
                        break;
                    case C2_FRAM_BLOCKID.QC_LEAGECY_RESISTANCECALIBRATION:
                        DecoadeQCLeagecyResistanceCalibration();
                        if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                        {
                            mFramData.ReadOffset += 21;
                            result = true;
                        }
                        else
                            result = false;
                        blockEnd = mFramData.ReadOffset;
                        break;
                    case C2_FRAM_BLOCKID.F1R_EXT_IR_DROP_CALIBRATION:
                        DecodeF1RIRDropCalibration();
                        if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                        {
                            mFramData.ReadOffset += 21;
                            result = true;
                        }
                        else
                            result = false;
                        blockEnd = mFramData.ReadOffset;
                        break;
                    case C2_FRAM_BLOCKID.SOM_ETH_SETTINGS:
                        // Reads the Ethernet records and then the 20-byte custom block from the
                        // same block. blockEnd is not updated in this case.
                        C2_DecodeEthernetSettings();
                        DecodeCustomBlock16_SubBlock_1();
                        if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                        {
                            mFramData.ReadOffset += 21;
                            result = true;
                        }
                        else
                            result = false;
                        break;
                    case C2_FRAM_BLOCKID.FUNCTION_VBUS_SET:
                        do
                        {
                            res = DecodeFunctionVBUSData();
                            nextBlockFound = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                        }
                        while (res && !nextBlockFound);
                        blockEnd = mFramData.ReadOffset;
                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.CABLE_IR_DROP_CUSTOMIZED:
                        // The return value is ignored, and blockEnd is set to wherever the cable
                        // records ended.
                        DecodeCustomizedCable();
                        blockEnd = mFramData.ReadOffset;
                        result = true;
                        break;
                    case C2_FRAM_BLOCKID.SYSTEM_SERIAL_NUMBER:
                        // Reads 15 bytes of serial numbers and revisions. The result ends true
                        // whether or not the terminator was found; only the cursor position
                        // differs.
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            SystemSerialNumberData.SYSTEM_SERIAL_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.SOM_BOARD_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.SOM_BOARD_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.BASE_BOARD_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.BASE_BOARD_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.ELOAD_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.ELOAD_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.NOISE_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.NOISE_REV = mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                            {
                                mFramData.ReadOffset += 21;
                                result = true;
                            }
                            else
                                result = false;
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                            return false;
                        break;

                }
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeBlock()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Decodes one Gen2 block. It finds the marker and the block ID, loads the expected length,
        /// channel count and type for that ID from blockCheckList, decodes the block, and sets
        /// result true only when those checks pass.
        /// </summary>
        private bool DecodeGen2Block(int start, ref int blockEnd)
        {
            bool result = true;
            try
            {
                if (start > mFramData.RawData.Count)
                    result = false;
                C2_GEN2_FRAM_BLOCKID blockID = C2_GEN2_FRAM_BLOCKID.NONE;
                int lastPos = mFramData.RawData.Count;
                bool found = false;
                do
                {
                    // Check marker
                    if ((start + 2 < mFramData.RawData.Count) && (mFramData.RawData[start + 1] == 0x0A) && (mFramData.RawData[start + 2] == 0x0A))
                    {
                        //Get Block id
                        found = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }
                }
                while ((!found && (start < mFramData.RawData.Count - 1)));
                // BlockCheck is reset for every block before any of its bytes are read.
                mFramData.BlockCheck = 0;
                if (!found)
                {
                    mFramData.ReadOffset = start;
                    return false;
                }
                // ReadOffset is the byte before the marker here, so Totalcount becomes the index
                // of the first marker byte.
                Totalcount = mFramData.ReadOffset + 1;
                //Get Start markerss
                int startMarker = mFramData.Get2ByteInt();
                if (startMarker != 0xA0A)
                    return false;
                int blockStart = lastPos;
                //Get Block id
                blockID = (C2_GEN2_FRAM_BLOCKID)mFramData.Get1ByteInt();
                Checklength = 0;
                CheckChannel = 0;
                CheckFixedval = 0;
                // A block ID is looked up before the switch, so every ID decoded here, including
                // NONE, must have an entry in blockCheckList.
                Checklength = blockCheckList.GetData[blockID].Length;
                CheckChannel = blockCheckList.GetData[blockID].NoOfChannels;
                CheckFixedval = blockCheckList.GetData[blockID].Type;
                result = false;
                switch (blockID)
                {
                    case C2_GEN2_FRAM_BLOCKID.NONE:
                        result = false;
                        blockEnd = mFramData.RawData.Count;
                        break;
                    case C2_GEN2_FRAM_BLOCKID.SYSTEM_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            m_FRAMRev = mFramData.Get1ByteInt();
                            m_SysData.SysSerialNumber = mFramData.Get2ByteInt();
                            m_SysData.IDN = mFramData.GetString(50);
                            m_SysData.SOM_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.SOM_Revision = mFramData.Get1ByteInt();
                            m_SysData.BaseBoard_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.BaseBoard_Revision = mFramData.Get1ByteInt();
                            m_SysData.ELoad_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.ELoad_Revision = mFramData.Get1ByteInt();
                            m_SysData.NoiceBoard_Number = mFramData.Get2ByteInt();
                            m_SysData.NoiceBoard_Revision = mFramData.Get1ByteInt();
                            m_SysData.PPS_Board_Number = mFramData.Get2ByteInt();
                            m_SysData.PPS_Board_Revision = mFramData.Get1ByteInt();
                            int low = mFramData.Get2ByteInt();
                            int high = mFramData.Get2ByteInt();
                            // Shift binds tighter than |, so the value is (high << 16) | low. For
                            // example, high 2 and low 16 give 131088.
                            m_SysData.License = high << 16 | low;
                            low = mFramData.Get2ByteInt();
                            high = mFramData.Get2ByteInt();
                            m_SysData.Usage = high << 16 | low;
                            // The terminator must sit BlockCheck bytes after the first marker
                            // byte, and the table length must equal BlockCheck + 1. On failure
                            // only a debug line is written, and result stays false.
                            if (mFramData.RawData[mFramData.BlockCheck + Totalcount] == 0x3B && Checklength == (mFramData.BlockCheck + 1))
                            {
                                //Read end
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                                {
                                    mFramData.ReadOffset++;
                                }
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.SYSTEM_DETAILS");
                            }
                        }
                        else
                            result = false;
                        break;
                    case C2_GEN2_FRAM_BLOCKID.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // The day is fixed at 1. An invalid month or year throws and is caught
                            // below, which leaves result false.
                            m_SysData.Manufacturing_Date = new DateTime(year, month, 1);
                            m_SysData.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.BlockCheck + Totalcount] == 0x3B && Checklength == (mFramData.BlockCheck + 1))
                            {
                                //Read end
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                                {
                                    mFramData.ReadOffset++;
                                }
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.MANUFACTURING_DETAILS");
                            }
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.CALIBRATION_DETAILS:
                        // As in the C2 path, the image must be longer than 92 bytes before the
                        // dates and the 20-character name are read.
                        blockEnd = 92;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();

                            m_SysData.Calibration_Date = new DateTime(year, month, day);

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData.Calibration_Due = new DateTime(year, month, day);

                            ValdiateCalibrationStatus(m_SysData.Calibration_Due);
                            m_SysData.NAME = mFramData.GetString(20);
                            if (mFramData.RawData[mFramData.BlockCheck + Totalcount] == 0x3B && Checklength == mFramData.BlockCheck + 1)
                            {
                                //Read end
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                                {
                                    mFramData.ReadOffset++;
                                }
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.CALIBRATION_DETAILS");
                            }
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.ADC_BANK1_CALIBRATION:
                    case C2_GEN2_FRAM_BLOCKID.ADC_BANK2_CALIBRATION:
                    case C2_GEN2_FRAM_BLOCKID.ADC_BANK3_CALIBRATION:
                    case C2_GEN2_FRAM_BLOCKID.ADC_HIGH_SPEED_CALIBRATION:
                        bool nextBlockFound = false;
                        bool res = false;
                        do
                        {
                            res = DecodeADCCalibrationData();
                            nextBlockFound = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                        }
                        while (res && !nextBlockFound);
                        // ADC_ChannelCheck counts the entries that passed the size check and must
                        // equal CheckChannel. It is reset only on a match, so after a mismatch its
                        // count carries into the next ADC block.
                        if (CheckChannel == mFramData.ADC_ChannelCheck)
                        {
                            mFramData.ADC_ChannelCheck = 0;
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                        {
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.ADC_Bank_Calibration - ChannelCheck");
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.NOISE_CALIBRATION:
                        DecodeNoiseCalibrationData();
                        // For noise data, BlockCheck must equal the table length exactly.
                        if (Checklength == mFramData.BlockCheck)
                        {
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                        {
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.NOISE_CALIBRATION");
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.TEMPORARY_LICENSE:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            m_SysData.TEMP_LICENSE = mFramData.Get2ByteInt();
                            m_SysData.License_Start_Date = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Month = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Year = mFramData.Get2ByteInt();
                            m_SysData.License_End_Date = mFramData.Get1ByteInt();
                            m_SysData.License_End_Month = mFramData.Get1ByteInt();
                            m_SysData.License_End_Year = mFramData.Get2ByteInt();
                            m_SysData.License_LastRun_Date = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Month = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Year = mFramData.Get2ByteInt();
                            int low1 = mFramData.Get2ByteInt();
                            int high1 = mFramData.Get2ByteInt();
                            // The high word is shifted by only 8 here. For example, high 1 and low
                            // 2 give 258.
                            m_SysData.License_Secondary = (UInt32)(high1 << 8 | low1);

                            int low2 = mFramData.Get2ByteInt();
                            int high2 = mFramData.Get2ByteInt();
                            m_SysData.TempLicExt = (UInt32)(high2 << 8 | low2);
                            // The extension becomes the upper 16 bits above the 2-byte license.
                            // For example, TempLicExt 3 with TEMP_LICENSE 5 gives 196613.
                            m_SysData.TEMP_LICENSE = (m_SysData.TempLicExt << 16 | m_SysData.TEMP_LICENSE); 
                            m_SysData.License_LastRun_Hour = mFramData.Get2ByteInt();
                            m_SysData.License_LastRun_Minute = mFramData.Get2ByteInt();
                            m_SysData.License_LastRun_Second = mFramData.Get2ByteInt();
                            m_SysData.DemoLicenseApplied = mFramData.Get1ByteInt();

                            // After the 31 bytes of this layout, the length check allows 6 more
                            // bytes, and the cursor jumps 6 only when a ';' is there.
                            if (Checklength == mFramData.BlockCheck + 6)
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 6] == 0x3B)
                                {
                                    mFramData.ReadOffset += 6;
                                }
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.TEMPORARY_LICENSE");
                            }
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.C2_REWORK_INFORMATION:
                        DecodeC2ReworkInformation();
                        // Like the C2 path, this expects the ';' 21 bytes ahead, and the table
                        // length must equal BlockCheck + 21. A length mismatch only logs, and
                        // blockEnd still moves to the cursor.
                        if (Checklength == mFramData.BlockCheck + 21)
                        {
                            if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                            {
                                mFramData.ReadOffset += 21;
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.C2_REWORK_INFORMATION");
                        }
                        blockEnd = mFramData.ReadOffset;
                        break;
                    case C2_GEN2_FRAM_BLOCKID.QC_LEAGECY_RESISTANCECALIBRATION:
                        DecoadeQCLeagecyResistanceCalibration();
                        if (Checklength == mFramData.BlockCheck + 21)
                        {
                            if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                            {
                                mFramData.ReadOffset += 21;
                                result = true;
                            }
                            else
                                result = false;
                        }
                        else
                        {
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.QC_LEAGECY_RESISTANCECALIBRATION");
                        }
                        blockEnd = mFramData.ReadOffset;
                        break;
                    case C2_GEN2_FRAM_BLOCKID.SOM_ETH_SETTINGS:
                        // Uses the Gen2 Ethernet reader, which also checks the record count
                        // against CheckChannel, then the 20-byte custom block. blockEnd is not
                        // updated here.
                        DecodeEthernetSettings();
                        DecodeCustomBlock16_SubBlock_1();
                        if (Checklength == mFramData.BlockCheck + 21)
                        {
                            if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                            {
                                mFramData.ReadOffset += 21;
                                result = true;
                            }
                            else
                                result = false;
                        }
                        else
                        {
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.SOM_ETH_SETTINGS");
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.CABLE_IR_DROP_CUSTOMIZED:
                        DecodeCustomizedCable();
                        // The table length must equal BlockCheck plus the expected channel count.
                        if (Checklength == (mFramData.BlockCheck) + CheckChannel)
                        {
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                        {
                            HelperModule.Debug($"Incorrect data read from FRAM_Blocks.CABLE_IR_DROP_CUSTOMIZED");
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.SYSTEM_SERIAL_NUMBER:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Gen2 adds a PPS number and revision ahead of the noise board, 17
                            // bytes in all. As in the C2 path, result ends true once this branch
                            // runs, whatever the checks found.
                            SystemSerialNumberData.SYSTEM_SERIAL_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.SOM_BOARD_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.SOM_BOARD_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.BASE_BOARD_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.BASE_BOARD_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.ELOAD_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.ELOAD_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.PPS_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.PPS_REV = mFramData.Get1ByteInt();
                            SystemSerialNumberData.NOISE_NUMBER = mFramData.Get2ByteInt();
                            SystemSerialNumberData.NOISE_REV = mFramData.Get1ByteInt();
                            if (Checklength == mFramData.BlockCheck + 21)
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 21] == 0x3B)
                                {
                                    mFramData.ReadOffset += 21;
                                    result = true;
                                }
                                else
                                    result = false;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.SYSTEM_SERIAL_NUMBER");
                            }
                            blockEnd = mFramData.ReadOffset;
                            result = true;
                        }
                        else
                            return false;
                        break;
                    case C2_GEN2_FRAM_BLOCKID.EQUIPMENT_RUNNING_TIME:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Reads 21 bytes: a point count, two 32-bit values each built as (high
                            // << 16) | low, and six 2-byte date and time fields for the last
                            // power-on.
                            EquipmentRunningTime.NO_OF_POINTS = mFramData.Get1ByteInt();

                            int low = mFramData.Get2ByteInt();
                            int high = mFramData.Get2ByteInt();
                            EquipmentRunningTime.EQUIPMENT_ON_TIME_MIN = high << 16 | low;

                            low = mFramData.Get2ByteInt();
                            high = mFramData.Get2ByteInt();
                            EquipmentRunningTime.EQUIPMENT_ON_CYCLES = high << 16 | low;

                            EquipmentRunningTime.LAST_EQUIPMET_ON_DATE = mFramData.Get2ByteInt();
                            EquipmentRunningTime.LAST_EQUIPMET_ON_MONTH = mFramData.Get2ByteInt();
                            EquipmentRunningTime.LAST_EQUIPMET_ON_YEAR = mFramData.Get2ByteInt();
                            EquipmentRunningTime.LAST_EQUIPMET_ON_HOUR = mFramData.Get2ByteInt();
                            EquipmentRunningTime.LAST_EQUIPMET_ON_MIN = mFramData.Get2ByteInt();
                            EquipmentRunningTime.LAST_EQUIPMET_ON_SEC = mFramData.Get2ByteInt();

                            if (mFramData.RawData[mFramData.BlockCheck + Totalcount] == 0x3B && Checklength == mFramData.BlockCheck + 1)
                            {
                                //Read end
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                                {
                                    mFramData.ReadOffset++;
                                }
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.EQUIPMENT_RUNNING_TIME");
                            }
                        }
                        else
                            result = false;
                        break;
                    case C2_GEN2_FRAM_BLOCKID.TBT_SELF_CALIBRATION:
                        // Only C2Gen2 reads the 22 self-calibration bytes. result turns true only
                        // when both the length check and the following ';' hold.
                        DecodeTBTSelfCalibration();
                        {
                            if (mFramData.RawData[mFramData.BlockCheck + Totalcount] == 0x3B && Checklength == (mFramData.BlockCheck + 1))
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                                {
                                    mFramData.ReadOffset++;
                                    result = true;
                                }
                                else
                                    result = false;
                                blockEnd = mFramData.ReadOffset;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.TBT_SELF_CALIBRATION");
                            }
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.EQUIPMENT_SEFTY_TEMPERATURE:
                        // This 2-byte version is read before the size guard and is not used
                        // afterwards.
                        int Version = mFramData.Get2ByteInt();
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            bool nextChFound = false;
                            do
                            {
                                res = EquipmentSeftyTemperature();
                                nextChFound = (mFramData.RawData[mFramData.ReadOffset + 1] == 0x0A && mFramData.RawData[mFramData.ReadOffset + 2] == 0x0A);
                            }
                            while (res && !nextChFound);
                            // Compares the total number of temperature channels stored, which can
                            // include earlier loads, with CheckChannel. It also needs the table
                            // length to equal BlockCheck + CheckChannel.
                            if (CheckChannel == EquipmentSaftyTemperature.Count && Checklength == (mFramData.BlockCheck) + CheckChannel)
                            {
                                blockEnd = mFramData.ReadOffset;
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.EQUIPMENT_SEFTY_TEMPERATURE - CheckChannel");
                            }
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.STATIC_IP_DETAILS:
                        // After a 2-byte version, reads four IP bytes, four gateway bytes and four
                        // reserved bytes. The block succeeds only when the ';' comes right next.
                        int version = mFramData.Get2ByteInt();
                        if (mFramData.RawData.Count > blockEnd)
                        {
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
                            if (mFramData.RawData[mFramData.BlockCheck + Totalcount] == 0x3B && Checklength == (mFramData.BlockCheck + 1))
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 0x3B)
                                {
                                    mFramData.ReadOffset++;
                                    blockEnd = mFramData.ReadOffset;
                                    result = true;
                                }
                                else
                                {
                                    HelperModule.Debug($"Decode byte value wrong in STATIC_IP_DETAILS");
                                    result = false;
                                }
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.STATIC_IP_DETAILS");
                            }
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case C2_GEN2_FRAM_BLOCKID.TBT_RESISTANCE:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            res = DecodeTBTResistance();
                            // The table is rebuilt on each call, so its count reflects this block
                            // alone. blockEnd is not updated in this case.
                            if (TBT_IR_Drop_Resistance.Count == CheckChannel && Checklength == mFramData.BlockCheck + CheckChannel)
                            {
                                result = true;
                            }
                            else
                            {
                                HelperModule.Debug($"Incorrect data read from FRAM_Blocks.TBT_RESISTANCE");
                            }
                        }
                        break;
                }
            }

            catch (Exception ex)
            {
                HelperModule.AddStatusUpdate("C2SystemData : DecodeBlock()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Maps a Gen2 stored channel to its LSADC_Channel. The free channels and any value without
        /// a case map to NONE, and the ADC decoder then drops those entries.
        /// </summary>
        private LSADC_Channel GetBaseboardChannels(CalibrationLSADC_Channel channel)
        {
            LSADC_Channel lSADC_Channel = LSADC_Channel.NONE;
            switch (channel)
            {
                case CalibrationLSADC_Channel.PortA_VBUS_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTA_VBUS_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortA_VBUS_Current_Pos:
                    lSADC_Channel = LSADC_Channel.PORTA_VBUS_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortA_CC1_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTA_CC1_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortA_CC1_Current_Pos:
                    lSADC_Channel = LSADC_Channel.PORTA_CC1_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortA_CC2_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTA_CC2_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortA_CC2_Current_Pos:
                    lSADC_Channel = LSADC_Channel.PORTA_CC2_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortA_EXT_VBUS_Sense_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortA_Free_Channel_1:
                    break;
                case CalibrationLSADC_Channel.PortB_VBUS_Voltage:
                    lSADC_Channel = LSADC_Channel.PortB_VBUS_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortB_VBUS_Current_Pos:
                    lSADC_Channel = LSADC_Channel.PortB_VBUS_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortB_CC1_Voltage:
                    lSADC_Channel = LSADC_Channel.PortB_CC1_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortB_CC1_Current_Pos:
                    lSADC_Channel = LSADC_Channel.PortB_CC1_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortB_CC2_Voltage:
                    lSADC_Channel = LSADC_Channel.PortB_CC2_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortB_CC2_Current_Pos:
                    lSADC_Channel = LSADC_Channel.PortB_CC2_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortB_EXT_VBUS_Sense_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE;
                    break;
                case CalibrationLSADC_Channel.PortB_Free_Channel:
                    break;
                case CalibrationLSADC_Channel.PortA_DPLUS_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTA_D_PLUS;
                    break;
                case CalibrationLSADC_Channel.PortA_Dminus_Voltage:
                    lSADC_Channel = LSADC_Channel.PORTA_D_MINUS;
                    break;
                case CalibrationLSADC_Channel.PortA_Free_Channel_2:
                    break;
                case CalibrationLSADC_Channel.PortA_Dplus_Current:
                    lSADC_Channel = LSADC_Channel.PORTA_D_PLUS_CURRENT;
                    break;
                case CalibrationLSADC_Channel.PortA_HSADC:
                    lSADC_Channel = LSADC_Channel.HSADC_CCLine;
                    break;
                default:
                    break;
            }

            return lSADC_Channel;
        }
        #endregion
    }
}
