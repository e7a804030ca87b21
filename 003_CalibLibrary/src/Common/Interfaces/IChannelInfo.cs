/*
 * Read-only description of one channel, as returned by decoders and by the managers'
 * GetChannelInfo.
 */
namespace CalibLibrary.Common.Interfaces
{
    /// <summary>
    /// Interface for channel information
    /// </summary>
    public interface IChannelInfo
    {
        object Channel { get; }
        string ChannelType { get; }
        string ADCType { get; }
        int CalibrationPoints { get; }
        bool IsCalibrated { get; }
    }
}
