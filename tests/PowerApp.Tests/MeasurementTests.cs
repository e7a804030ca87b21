using BeltaRex;
using C2Tester;
using IxneRio;
using SelvaDex;
using Xunit;

// The pages read the tester's LSADC channels under PowerApp's own channel names, through the controller the window
// connects (BrivatraC2Controller.Initialize(ip, 0, true)); the tester stand-in drives 9 V with a 1.5 A load on port A
// (port B reads it past the cable's 0.1 ohm).
public class MeasurementTests
{
    [Fact]
    public void PageChannelNamesReadTheTesterVbus()
    {
        var server = new TesterServer(new TesterState { VbusVolts = 9, VbusLoadAmps = 1.5 }, 0);
        server.Start();
        BrivatraEthernetLink_C2.m_TesterPort = server.Port;
        var c2 = new BrivatraC2Controller();
        Assert.Equal(0, c2.Initialize("127.0.0.1", 0, true));

        Assert.Equal(9, c2.GetPresentMeasurementValue(MeasurementChannel.Port1VBusVoltage), 1);   // live display
        Assert.Equal(1.5, c2.GetPresentMeasurementValue(MeasurementChannel.Port1Current), 1);
        Assert.Equal(8.85, c2.GetPresentMeasurementValue(MeasurementChannel.Port2VBusVoltage), 1);
        Assert.Equal(1.5, c2.GetPresentMeasurementValue(MeasurementChannel.Vbus), 1);             // battery: current
        Assert.Equal(9, c2.GetPresentMeasurementValue(MeasurementChannel.V_CH1), 1);              // power efficiency
        Assert.Equal(1.5, c2.GetPresentMeasurementValue(MeasurementChannel.VBUS_1), 1);           // IV curve: current
    }
}
