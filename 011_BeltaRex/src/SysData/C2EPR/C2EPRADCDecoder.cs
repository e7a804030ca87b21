/*
 * Adapts a C2SystemData instance to the IADCDecoder interface. LoadData hands FRAM bytes to it,
 * and the query methods take a channel as object, require an LSADC_Channel and look it up in bank
 * 1, bank 2, bank 3 and then the high-speed table, stopping at the first match. A wrong type or no
 * match gives NaN from DecodeADC, false from IsChannelCalibrated and null from GetChannelInfo. A
 * private lock keeps loading apart from the loaded check, the calibration check and the info
 * lookup.
 */
using System;
using CalibLibrary.C2SysData.C2EPR.Baseboard;
using CalibLibrary.Common.Interfaces;
using CalibLibrary.Helper;
using CalibLibrary.SysData.C2EPR.Model;

namespace CalibLibrary.SysData.C2EPR
{
    /// <summary>
    /// UUT-specific implementation of IADCDecoder for C2EPR devices
    /// </summary>
    public class C2EPRADCDecoder : IADCDecoder
    {
        /// <summary>
        /// The wrapped data; the constructor rejects null so every method can use it without
        /// checking.
        /// </summary>
        private readonly C2SystemData _systemData;

        // Thread safety for data loading
        private readonly object _dataLock = new object();

        public C2EPRADCDecoder(C2SystemData systemData)
        {
            _systemData = systemData ?? throw new ArgumentNullException(nameof(systemData));
        }

        /// <summary>
        /// Loads calibration data from FRAM to enable ADC decoding
        /// </summary>
        /// <param name="data">FRAM data bytes</param>
        /// <returns>True if data was loaded successfully</returns>
        public bool LoadData(byte[] data)
        {
            lock (_dataLock)
            {
                try
                {
                    // Returns the loader's own result; any exception it throws is logged and
                    // reported as false instead of reaching the caller.
                    return _systemData.LoadSysDataFromFRAM(data);
                }
                catch (Exception ex)
                {
                    HelperModule.Debug($"C2EPRADCDecoder: Failed to load FRAM data", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Decodes raw ADC data to voltage using C2EPR's LSADC_Channel enum and calibration data
        /// </summary>
        /// <param name="channel">C2EPR LSADC_Channel enum value</param>
        /// <param name="rawSample">Raw ADC value</param>
        /// <returns>Decoded voltage</returns>
        public double DecodeADC(object channel, int rawSample)
        {
            // Failure is signalled by NaN rather than an exception, so callers must test with
            // double.IsNaN, since NaN never compares equal to itself.
            if (channel is not LSADC_Channel c2Channel)
            {
                HelperModule.Debug($"C2EPRADCDecoder: Invalid channel type {channel?.GetType()}");
                return double.NaN;
            }

            lock (_dataLock)
            {
                // Taken under the lock so this check does not interleave with a LoadData call in
                // progress.
                if (!_systemData.IsFramDataRead)
                {
                    HelperModule.Debug("C2EPRADCDecoder: FRAM data not loaded");
                    return double.NaN;
                }
            }

            // Search for calibration data in all banks
            if (_systemData.BANK1_CalData.TryGetValue(c2Channel, out var calData1))
            {
                return calData1.DecodeADC(rawSample);
            }

            if (_systemData.BANK2_CalData.TryGetValue(c2Channel, out var calData2))
            {
                return calData2.DecodeADC(rawSample);
            }

            if (_systemData.BANK3_CalData.TryGetValue(c2Channel, out var calData3))
            {
                return calData3.DecodeADC(rawSample);
            }

            if (_systemData.HighSpeedADC_CalData.TryGetValue(c2Channel, out var calDataHighSpeed))
            {
                return calDataHighSpeed.DecodeADC(rawSample);
            }

            HelperModule.Debug($"C2EPRADCDecoder: Channel {c2Channel} not found");
            return double.NaN;
        }

        /// <summary>
        /// Checks if calibration data exists for the specified channel
        /// </summary>
        /// <param name="channel">C2EPR LSADC_Channel enum value</param>
        /// <returns>True if channel is calibrated</returns>
        public bool IsChannelCalibrated(object channel)
        {
            if (channel is not LSADC_Channel c2Channel)
                return false;

            lock (_dataLock)
            {
                // True for any entry in the searched tables, even one with no calibration points;
                // GetChannelInfo's IsCalibrated is stricter and needs at least one point.
                return _systemData.BANK1_CalData.ContainsKey(c2Channel) ||
                       _systemData.BANK2_CalData.ContainsKey(c2Channel) ||
                       _systemData.BANK3_CalData.ContainsKey(c2Channel) ||
                       _systemData.HighSpeedADC_CalData.ContainsKey(c2Channel);
            }
        }

        /// <summary>
        /// Gets information about the calibration data for a channel
        /// </summary>
        /// <param name="channel">C2EPR LSADC_Channel enum value</param>
        /// <returns>Channel information or null if not found</returns>
        public IChannelInfo GetChannelInfo(object channel)
        {
            if (channel is not LSADC_Channel c2Channel)
                return null;

            lock (_dataLock)
            {
                // Search for channel info in all banks
                if (_systemData.BANK1_CalData.TryGetValue(c2Channel, out var calData1))
                {
                    // CalibrationPoints counts CalData, treating a null CalData as zero; ADCType
                    // is a fixed label per table, and bank 3 and the high-speed table both report
                    // DPos_DNeg_ADC.
                    return new C2EPRChannelInfo
                    {
                        Channel = c2Channel,
                        ChannelType = calData1.Type.ToString(),
                        ADCType = "PortA_ADC",
                        CalibrationPoints = calData1.CalData?.Count ?? 0,
                        IsCalibrated = (calData1.CalData?.Count ?? 0) > 0
                    };
                }

                if (_systemData.BANK2_CalData.TryGetValue(c2Channel, out var calData2))
                {
                    return new C2EPRChannelInfo
                    {
                        Channel = c2Channel,
                        ChannelType = calData2.Type.ToString(),
                        ADCType = "PortB_ADC",
                        CalibrationPoints = calData2.CalData?.Count ?? 0,
                        IsCalibrated = (calData2.CalData?.Count ?? 0) > 0
                    };
                }

                if (_systemData.BANK3_CalData.TryGetValue(c2Channel, out var calData3))
                {
                    return new C2EPRChannelInfo
                    {
                        Channel = c2Channel,
                        ChannelType = calData3.Type.ToString(),
                        ADCType = "DPos_DNeg_ADC",
                        CalibrationPoints = calData3.CalData?.Count ?? 0,
                        IsCalibrated = (calData3.CalData?.Count ?? 0) > 0
                    };
                }

                if (_systemData.HighSpeedADC_CalData.TryGetValue(c2Channel, out var calDataHighSpeed))
                {
                    return new C2EPRChannelInfo
                    {
                        Channel = c2Channel,
                        ChannelType = calDataHighSpeed.Type.ToString(),
                        ADCType = "DPos_DNeg_ADC",
                        CalibrationPoints = calDataHighSpeed.CalData?.Count ?? 0,
                        IsCalibrated = (calDataHighSpeed.CalData?.Count ?? 0) > 0
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the underlying C2EPR system data
        /// </summary>
        public object SystemData => _systemData.Systemdata;
    }

    /// <summary>
    /// Channel information for C2EPR ADC calibration data
    /// </summary>
    public class C2EPRChannelInfo : IChannelInfo
    {
        public object Channel { get; set; }
        public string ChannelType { get; set; }
        public string ADCType { get; set; }
        public int CalibrationPoints { get; set; }
        public bool IsCalibrated { get; set; }
    }
}
