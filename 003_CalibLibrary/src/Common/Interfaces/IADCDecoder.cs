namespace CalibLibrary.Common.Interfaces
{
    /// <summary>
    /// Interface for ADC decoders
    /// </summary>
    public interface IADCDecoder
    {
        /// <summary>
        /// Load FRAM data
        /// </summary>
        /// <param name="data">Raw FRAM data</param>
        /// <returns>Success status</returns>
        bool LoadData(byte[] data);
        
        /// <summary>
        /// Decode ADC raw value
        /// </summary>
        /// <param name="channel">Channel identifier</param>
        /// <param name="rawSample">Raw ADC value</param>
        /// <returns>Decoded value</returns>
        double DecodeADC(object channel, int rawSample);
        
        /// <summary>
        /// Check if channel has calibration data
        /// </summary>
        /// <param name="channel">Channel identifier</param>
        /// <returns>True if calibrated</returns>
        bool IsChannelCalibrated(object channel);
        
        /// <summary>
        /// Get channel information
        /// </summary>
        /// <param name="channel">Channel identifier</param>
        /// <returns>Channel information</returns>
        IChannelInfo GetChannelInfo(object channel);
        
        /// <summary>
        /// Get decoder-specific system data
        /// </summary>
        /// <returns>System data object</returns>
        object SystemData { get; }
    }
}
