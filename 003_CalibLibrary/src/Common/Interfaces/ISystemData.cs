using System.Linq;

namespace CalibLibrary.Common.Interfaces
{
    /// <summary>
    /// Common interface for all system data classes
    /// </summary>
    public interface ISystemData
    {
        /// <summary>
        /// Check if data is loaded
        /// </summary>
        bool IsDataLoaded { get; }
        
        /// <summary>
        /// Load calibration data from byte array
        /// </summary>
        /// <param name="data">Calibration data</param>
        /// <returns>True if successful</returns>
        bool LoadData(byte[] data);
        
        /// <summary>
        /// Get ADC decoder instance
        /// </summary>
        IADCDecoder GetADCDecoder();
    }
}
