using System.Linq;
using AppFrameWork;
using Ivi.Visa.Interop;
using PrinoLio.Modules.USBPD.Equipment;
using Xunit;

// GWInstek is the VISA link the Instek APE-7100 and GPM-8213 runtimes send their SCPI through.
public class EquipmentTests
{
    static EquipmentTests()
    {
        if (FWAppObj.FWHost == null)
            FWAppObj.FWHost = new Host("", false);
    }

    // A setting goes to the instrument as the SCPI text passed; a query returns the instrument's answer.
    [Fact]
    public void SettingReachesTheInstrumentAsScpiText()
    {
        var psu = new GWInstek { ResourceName = VisaStandIn.ResourceName };
        Assert.True(psu.WriteCmd(":VOLTage 230"));
        lock (VisaStandIn.Received) Assert.Equal(":VOLTage 230", VisaStandIn.Received.Last());
        Assert.Equal(VisaStandIn.Identity, psu.Query("*IDN?").Trim());
    }

    // An instrument that cannot be opened: the write is refused (after the second connect attempt).
    [Fact]
    public void WriteToAnAbsentInstrumentFails()
    {
        var psu = new GWInstek { ResourceName = "TCPIP0::127.0.0.1::2268::SOCKET" };
        Assert.False(psu.WriteCmd(":OUTPut:STATe ON"));
    }
}
