using SelvaDex;
using Xunit;

public class VifTests
{
    [Fact]
    public void StaticPortElement_IsReadAsTheTypeItsFieldNames()
    {
        // A Status field, a numeric field and a supply type given by its spec value, as the VIF parser stores them.
        VIFComponentModel port = new VIFComponentModel();
        port.AddStaticPortElements(new VIFElementType { Enum = USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk, DecodedValue = "YES", SpecValue = "1" });
        port.AddStaticPortElements(new VIFElementType { Enum = USB_PD_Module_C2_Enums.AMA_FW_Vers, DecodedValue = "5000", SpecValue = "0x5" });
        port.AddStaticPortElements(new VIFElementType { Enum = USB_PD_Module_C2_Enums.Src_PDO_Supply_Type, DecodedValue = "", SpecValue = "1" });

        Status? prSwap = port.GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk);
        VIFElementClass fw = port.GetStaticPortElement(USB_PD_Module_C2_Enums.AMA_FW_Vers);
        PowerSupplyType? supply = port.GetStaticPortElement(USB_PD_Module_C2_Enums.Src_PDO_Supply_Type);
        Status? missing = port.GetStaticPortElement(USB_PD_Module_C2_Enums.AMA_VBUS_Reqd);

        Assert.Equal(Status.YES, prSwap);
        Assert.Equal(5000.0, fw.DecodedVal);
        Assert.Equal(5u, fw.SpecVal);
        Assert.Equal((PowerSupplyType)1, supply);
        Assert.Null(missing);
        Assert.Equal(Status.YES, port.GetUUTPortElementValue<Status?>(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk));
    }
}
