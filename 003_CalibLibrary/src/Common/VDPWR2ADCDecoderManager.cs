/*
 * Holds one process-wide VDPWR2 baseboard decoder and adapts the IADCDecoderManager calls to it.
 * The decoder and its VdpwrSystemData are built the first time any method needs them, under a
 * lock, and are then reused. LoadData passes FRAM bytes to that decoder and remembers whether it
 * succeeded. Decode, calibration and channel-info queries accept only VDPWR2_BaseBoardChannels
 * values. For any other enum, or when the decoder throws, they return 0, false or null, and
 * exceptions are logged through HelperModule.Debug.
 */
using CalibLibrary.Common.Interfaces;
using CalibLibrary.SysData.VDPWR2_0.Baseboard;
using System;
using CalibLibrary.Helper;
namespace CalibLibrary.Common
{
    /// <summary>
    /// Singleton manager for VDPWR2 ADC decoder instances
    /// </summary>
    public sealed class VDPWR2ADCDecoderManager : IADCDecoderManager
    {
        private static readonly Lazy<VDPWR2ADCDecoderManager> _instance =
            new Lazy<VDPWR2ADCDecoderManager>(() => new VDPWR2ADCDecoderManager());

        public static VDPWR2ADCDecoderManager Instance => _instance.Value;

        private readonly object _lockObject = new object();
        private CalibLibrary.SysData.VDPWR2_0.VdpwrADCDecoder _decoder;
        /// <summary>
        /// Volatile so that IsReady on another thread sees the result of the most recent LoadData.
        /// It is false until a load succeeds, and a failed load sets it back to false.
        /// </summary>
        private volatile bool _dataLoaded;

        private VDPWR2ADCDecoderManager() { }

        /// <summary>
        /// Get or create the VDPWR2 decoder instance
        /// </summary>
        public IADCDecoder GetDecoder()
        {
            // Double-checked creation: the outer test skips the lock once the decoder exists, and
            // the inner test stops two threads that both saw null from each building a decoder.
            if (_decoder == null)
            {
                lock (_lockObject)
                {
                    if (_decoder == null)
                    {
                        var systemData = new VdpwrSystemData();
                        _decoder = new CalibLibrary.SysData.VDPWR2_0.VdpwrADCDecoder(systemData);
                    }
                }
            }
            return _decoder;
        }

        public object GetSystemData()
        {
            var decoder = GetDecoder();
            return decoder?.SystemData;
        }

        /// <summary>
        /// Quick decode operation without channel lookup
        /// </summary>
        public double QuickDecode(Enum channel, int rawSample)
        {
            try
            {
                if (channel is VDPWR2_BaseBoardChannels vdpwrChannel)
                {
                    var decoder = GetDecoder();
                    return decoder.DecodeADC(vdpwrChannel, rawSample);
                }
            }
            catch (Exception ex)
            {
                CalibLibrary.Helper.HelperModule.Debug("VDPWR2ADCDecoderManager: QuickDecode failed", ex);
            }
            // Reached for a channel of another enum type or after an exception, so a caller cannot
            // tell this 0 apart from a genuinely decoded 0.
            return 0;
        }


        public bool LoadData(byte[] framData)
        {
            var decoder = GetDecoder();
            // This call is not wrapped in try, so an exception from the decoder reaches the caller
            // and leaves _dataLoaded as it was.
            bool loaded = decoder.LoadData(framData);
            _dataLoaded = loaded;
            return loaded;
        }

        public bool IsReady()
        {
            // True once the decoder exists and the last LoadData call succeeded.
            return _decoder != null && _dataLoaded;
        }

        public bool IsChannelCalibrated(Enum channel)
        {
            try
            {
                if (channel is VDPWR2_BaseBoardChannels vdpwrChannel)
                {
                    var decoder = GetDecoder();
                    return decoder.IsChannelCalibrated(vdpwrChannel);
                }
            }
            catch (Exception ex)
            {
                CalibLibrary.Helper.HelperModule.Debug("VDPWR2ADCDecoderManager: IsChannelCalibrated failed", ex);
            }
            return false;
        }

        public IChannelInfo GetChannelInfo(Enum channel)
        {
            try
            {
                if (channel is VDPWR2_BaseBoardChannels vdpwrChannel)
                {
                    var decoder = GetDecoder();
                    return decoder.GetChannelInfo(channel);
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("VDPWR2ADCDecoderManager: GetChannelInfo failed", ex);
            }
            return null;
        }
    }
}
