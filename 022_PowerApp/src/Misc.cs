/*
 * Shared enums for white-balance presets, zoom direction and the nine test cases.
 */
namespace PowerApp
{
    public enum WhiteBalanceMode
    {
        Daylight,
        Fluorescent,
        Tungsten,
        Flash,
        StandardLightA,
        StandardLightB,
        StandardLightC,
        D55,
        D65,
        D75,
        Other,
        Unknown,
    }
    public enum ZoomType { Out, In }
    /// <summary>
    /// The members take implicit values 0 to 8 in declared order, so reordering them changes any
    /// cast or stored integer.
    /// </summary>
    public enum TestCaseEnum
    {
        ManualControl_PortAsSource,
        ManualControl_PortAsSink,
        IV_Curve,
        Power_Effeciency,
        USB_PD_Sink_Caps_Charz,
        Battery_Charge_Drain_Cycler,
        Multi_port_Loading,
        USB_PD_Hub_Power_Passthrough_Charz,
        Cables_EMarker_Power_Caps_Charz
    }
}
