using System;

namespace CalibLibrary.Common.Interfaces
{
    /// <summary>
    /// Common interface for all ADC decoder managers
    /// </summary>
    public interface IADCDecoderManager
    {
        /// <summary>
        /// Get the decoder instance
        /// </summary>
        IADCDecoder GetDecoder();
        
        /// <summary>
        /// Quick decode operation without channel lookup
        /// </summary>
        double QuickDecode(Enum channel, int rawSample);
        
        /// <summary>
        /// Load FRAM data into decoder
        /// </summary>
        bool LoadData(byte[] framData);
        
        /// <summary>
        /// Check if decoder is ready (data loaded and initialized)
        /// </summary>
        bool IsReady();
        
        /// <summary>
        /// Check if channel is calibrated
        /// </summary>
        bool IsChannelCalibrated(Enum channel);
        
        /// <summary>
        /// Get channel information
        /// </summary>
        IChannelInfo GetChannelInfo(Enum channel);
        
        /// <summary>
        /// Get decoder-specific system data
        /// </summary>
        object GetSystemData();
    }
}
