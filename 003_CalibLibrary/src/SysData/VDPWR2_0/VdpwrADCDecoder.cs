using CalibLibrary.Common.Interfaces;
using CalibLibrary.Helper;
using CalibLibrary.SysData.VDPWR2_0.Baseboard;
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using System;

namespace CalibLibrary.SysData.VDPWR2_0
{
    /// <summary>
    /// Decodes raw ADC samples into engineering units using VDPWR2 calibration data.
    /// </summary>
    public class VdpwrADCDecoder : IADCDecoder
    {
        private readonly VdpwrSystemData _systemData;

        /// <summary>
        /// Gets the underlying system data object.
        /// </summary>
        public object SystemData => _systemData.Systemdata;

        /// <summary>
        /// A single lock object guards loading and the lookups, so a reader never sees the channel
        /// tables halfway through a reload.
        /// </summary>
        private readonly object _dataLock = new object();

        /// <summary>
        /// Decodes raw ADC samples into engineering units using VDPWR2 calibration data.
        /// </summary>
        public VdpwrADCDecoder(VdpwrSystemData systemData)
        {
            _systemData = systemData ?? throw new ArgumentNullException(nameof(systemData));
        }

        /// <summary>
        /// Loads raw FRAM data into the system data object.
        /// </summary>
        public bool LoadData(byte[] data)
        {
            // The lock is held while loading, so DecodeADC and the channel queries wait until
            // LoadSysDataFromFRAM returns.
            lock (_dataLock)
            {
                try
                {
                    return _systemData.LoadSysDataFromFRAM(data);
                }
                catch (Exception ex)
                {
                    // A failed load is logged and reported as false instead of throwing, so
                    // callers have to check the return value.
                    HelperModule.Debug("VdpwrADCDecoder: Failed to load FRAM data", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Decodes a raw ADC sample for a given channel into engineering units.
        /// </summary>
        public double DecodeADC(object channel, int rawSample)
        {
            // Any channel that isn't a VDPWR2_BaseBoardChannels value, null included, gives NaN
            // rather than an exception.
            if (!(channel is VDPWR2_BaseBoardChannels vdpwrChannel))
            {
                HelperModule.Debug($"VdpwrADCDecoder: Invalid channel type {channel?.GetType()}");
                return double.NaN;
            }

            lock (_dataLock)
            {
                // Samples are refused with NaN until FRAM data has been read, so stale or empty
                // calibration is never applied.
                if (!_systemData.IsFramDataRead)
                {
                    HelperModule.Debug("VdpwrADCDecoder: FRAM data not loaded");
                    return double.NaN;
                }

                // Check LSADC channels first
                if (_systemData.LSADC_Channels.TryGetValue(vdpwrChannel, out var lsadcData))
                {
                    return lsadcData.DecodeADC(rawSample);
                }

                // Check HSADC channels
                if (_systemData.HSADC_Channels.TryGetValue(vdpwrChannel, out var hsadcData))
                {
                    return hsadcData.DecodeADC(rawSample);
                }

                HelperModule.Debug($"VdpwrADCDecoder: Channel {vdpwrChannel} not found");
                return double.NaN;
            }
        }

        /// <summary>
        /// Checks if a channel is calibrated.
        /// </summary>
        public bool IsChannelCalibrated(object channel)
        {
            if (!(channel is VDPWR2_BaseBoardChannels vdpwrChannel))
                return false;

            lock (_dataLock)
            {
                // A channel counts as calibrated here as soon as it has an entry, even if its list
                // of calibration points is empty; GetChannelInfo does check the point count.
                return _systemData.LSADC_Channels.ContainsKey(vdpwrChannel) ||
                       _systemData.HSADC_Channels.ContainsKey(vdpwrChannel);
            }
        }

        /// <summary>
        /// Gets information about a specific channel.
        /// </summary>
        public IChannelInfo GetChannelInfo(object channel)
        {
            if (!(channel is VDPWR2_BaseBoardChannels vdpwrChannel))
                return null;

            lock (_dataLock)
            {
                if (_systemData.LSADC_Channels.TryGetValue(vdpwrChannel, out var lsadcData))
                {
                    return new VdpwrChannelInfo
                    {
                        Channel = vdpwrChannel,
                        ChannelType = lsadcData.Type.ToString(),
                        ADCType = "LSADC",
                        CalibrationPoints = lsadcData.CalData?.Count ?? 0,
                        IsCalibrated = lsadcData.CalData?.Count > 0
                    };
                }

                if (_systemData.HSADC_Channels.TryGetValue(vdpwrChannel, out var hsadcData))
                {
                    return new VdpwrChannelInfo
                    {
                        Channel = vdpwrChannel,
                        ChannelType = hsadcData.Type.ToString(),
                        ADCType = "HSADC",
                        CalibrationPoints = hsadcData.CalData?.Count ?? 0,
                        IsCalibrated = hsadcData.CalData?.Count > 0
                    };
                }
            }

            // Null is returned for a channel of the wrong type and for a channel found in neither
            // table.
            return null;
        }
    }

    /// <summary>
    /// VDPWR2 implementation of IChannelInfo.
    /// </summary>
    public class VdpwrChannelInfo : IChannelInfo
    {
        /// <summary>
        /// Gets or sets the channel identifier.
        /// </summary>
        public object Channel { get; set; }
        /// <summary>
        /// Gets or sets the channel type.
        /// </summary>
        public string ChannelType { get; set; }
        /// <summary>
        /// Gets or sets the ADC type.
        /// </summary>
        public string ADCType { get; set; }
        /// <summary>
        /// Gets or sets the number of calibration points.
        /// </summary>
        public int CalibrationPoints { get; set; }
        /// <summary>
        /// Gets or sets whether the channel is calibrated.
        /// </summary>
        public bool IsCalibrated { get; set; }
    }
}
