using System.Linq;
using AppFrameWork;
using Xunit;

public class ChannelConfigTests
{
    // Channels have several names (VBUS_B, DP ...); grouping and the Gen2 mapping go by the declared name.
    [Fact]
    public void AliasedChannelsKeepTheirGroupAndGen2Channel()
    {
        var config = new LSADC_Configuration();
        config.AddChannelConfiguration(new[] { LSADC_Channel.VBUS_B, LSADC_Channel.DP, LSADC_Channel.VBUS });
        Assert.True(config.PortB_Channels.SequenceEqual(new[] { LSADC_Channel.PortB_VBUS_VOLTAGE }));
        Assert.True(config.Dp_Dm_Channels.SequenceEqual(new[] { LSADC_Channel.PORTA_D_PLUS }));
        Assert.True(config.Contains(LSADC_Channel.PORTA_VBUS_VOLTAGE));
        var gen2 = new GRLRTDataManager().Convert_LSADC_Channels_To_C2Gen2_LSADC_Channels(config);
        Assert.Equal("PORTA_VBUS_VOLTAGE PortB_VBUS_VOLTAGE PORTA_D_PLUS", string.Join(" ", gen2));
    }
}
