namespace BeltaRex.HelperDataModels
{
    /// <summary>
    /// Over-temperature limit check of one channel: the limit the FRAM should hold at
    /// TempChannelAddress, and whether the limit read back differs from it.
    /// </summary>
    public interface IChannelTemperatureChecker
    {
        int ChannelNumber { get; }
        int Limit { get; }
        uint TempChannelAddress { get; }
        bool IsLimitExceeded(SysData.C2SysData.C2OvtChannelData channelData);
    }
}
