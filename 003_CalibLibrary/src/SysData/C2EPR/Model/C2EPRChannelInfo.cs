using CalibLibrary.Common.Interfaces;

namespace CalibLibrary.SysData.C2EPR.Model
{
    /// <summary>
    /// C2EPR implementation of IChannelInfo, filled by C2EPRADCDecoder from the bank that holds
    /// the channel's calibration.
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
