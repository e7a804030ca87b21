using Brivatra.Core.FilesManager;
using Newtonsoft.Json;


namespace AppFrameWork
{
    /// <summary>
    /// To be removed after transitioning the C2:2 classes completely.
    /// </summary>
    internal enum AgilentBufferType
    { 
        /// <summary>
        /// Implicit values in declaration order; UnKnown is 0 and is what an unset field reads as.
        /// </summary>
        UnKnown,
        Normal_32_Bit,
        Maximum_Float_Data,
        Minimum_Float_Data,
        Time_Float_Data,
        Counts_32_Bit_Float_Data,
        Digital_UnSigned_8_Bit
    };
    /// <summary>
    /// To be removed after transitioning the C2:2 classes completely.
    /// </summary>
    public enum AgilentWfmUnits
    {
        /// <summary>
        /// UNKNOWN is 0, so an unset field reads as unknown units.
        /// </summary>
        UNKNOWN,
        VOLT,
        SECOND,
        CONSTANT,
        AMP,
        DECIBEL
    };
    /// <summary>
    /// To be removed after transitioning the C2:2 classes completely.
    /// </summary>
    public enum AgilentDataType
    {
        /// <summary>
        /// DATA_UNKNOWN is 0, so the default value means unknown data.
        /// </summary>
        DATA_UNKNOWN,
        DATA_NORMAL,
        DATA_MAX,
        DATA_MIN,
        DATA_TIME,
        DATA_COUNTS,
        DATA_LOGIC
    };
    /// <summary>
    /// To be removed after transitioning the C2:2 classes completely.
    /// </summary>
    public enum AgilentWavefromType
    {
        /// <summary>
        /// UNKNOWN is 0; reordering the members would change the value stored for each waveform
        /// type.
        /// </summary>
        UNKNOWN,
        NORMAL,
        PEAK_DETECT,
        AVERAGE,
        HORZ_HISTOGRAM,
        VERT_HISTOGRAM,
        LOGIC
    };
    
}
