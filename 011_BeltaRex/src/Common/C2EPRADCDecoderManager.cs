/*
 * Holds one process-wide C2EPR decoder and adapts the IADCDecoderManager calls to it. The decoder
 * and its C2SystemData are built the first time any method needs them, under a lock, and are then
 * reused. Decode, calibration and channel-info queries accept only LSADC_Channel values. For any
 * other enum, or when the decoder throws, they return 0, false or null, and exceptions are logged
 * through HelperModule.Debug.
 */
using CalibLibrary.Common.Interfaces;
using CalibLibrary.SysData.C2EPR;

using System;
using CalibLibrary.Helper;
namespace CalibLibrary.Common
{
    /// <summary>
    /// Singleton manager for C2EPR ADC decoder instances
    /// </summary>
    public sealed class C2EPRADCDecoderManager : IADCDecoderManager
    {
        private static readonly Lazy<C2EPRADCDecoderManager> _instance =
            new Lazy<C2EPRADCDecoderManager>(() => new C2EPRADCDecoderManager());

        public static C2EPRADCDecoderManager Instance => _instance.Value;

        private readonly object _lockObject = new object();
        private C2EPRADCDecoder _decoder;
        /// <summary>
        /// Kept so that IsReady can ask the system data directly whether a FRAM image is loaded,
        /// instead of this class recording LoadData results.
        /// </summary>
        private C2SysData.C2EPR.Baseboard.C2SystemData _systemData;

        private C2EPRADCDecoderManager() { }

        /// <summary>
        /// Get or create the C2EPR decoder instance
        /// </summary>
        public IADCDecoder GetDecoder()
        {
            if (_decoder == null)
            {
                lock (_lockObject)
                {
                    if (_decoder == null)
                    {
                        // Both are assigned inside the lock, system data first. IsReady relies on
                        // _systemData being set whenever _decoder is non-null.
                        _systemData = new C2SysData.C2EPR.Baseboard.C2SystemData();
                        _decoder = new C2EPRADCDecoder(_systemData);
                    }
                }
            }
            return _decoder;
        }

        /// <summary>
        /// Quick decode operation without channel lookup
        /// </summary>
        public double QuickDecode(Enum channel, int rawSample)
        {
            try
            {
                if (channel is LSADC_Channel c2Channel)
                {
                    var decoder = GetDecoder();
                    return decoder.DecodeADC(c2Channel, rawSample);
                }
            }
            catch (Exception ex)
            {
                CalibLibrary.Helper.HelperModule.Debug("C2EPRADCDecoderManager: QuickDecode failed", ex);
            }
            // Reached for a channel that is not an LSADC_Channel or after an exception, so a
            // caller cannot tell this 0 apart from a genuinely decoded 0.
            return 0;
        }
        public Object GetSystemData()
        {
            var decoder = GetDecoder();
            return decoder?.SystemData;
        }
        public bool LoadData(byte[] framData)
        {
            var decoder = GetDecoder();
            // The decoder's result is returned unchanged and an exception from it reaches the
            // caller; readiness is read later from the system data.
            return decoder.LoadData(framData);
        }

        /// <summary>
        /// Becomes true once the decoder exists and a FRAM image has been loaded into its system
        /// data (the image passed the header and length checks).
        /// </summary>
        public bool IsReady()
        {
            // Checking _decoder first keeps _systemData from being read before GetDecoder has
            // created it.
            return _decoder != null && _systemData.IsDataLoaded;
        }

        public bool IsChannelCalibrated(Enum channel)
        {
            try
            {
                if (channel is LSADC_Channel c2Channel)
                {
                    var decoder = GetDecoder();
                    return decoder.IsChannelCalibrated(c2Channel);
                }
            }
            catch (Exception ex)
            {
                CalibLibrary.Helper.HelperModule.Debug("C2EPRADCDecoderManager: IsChannelCalibrated failed", ex);
            }
            return false;
        }

        public IChannelInfo GetChannelInfo(Enum channel)
        {
            try
            {
                if (channel is LSADC_Channel c2Channel)
                {
                    var decoder = GetDecoder();
                    return decoder.GetChannelInfo(c2Channel);
                }
            }
            catch (Exception ex)
            {
                CalibLibrary.Helper.HelperModule.Debug("C2EPRADCDecoderManager: GetChannelInfo failed", ex);
            }
            return null;
        }
    }
}
