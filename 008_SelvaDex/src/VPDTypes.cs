namespace SelvaDex
{
    /// <summary>
    /// VIF VPD_Max_VBUS_Voltage (VPD VDO B16..15).
    /// </summary>
    public enum VPDMaxVbusVoltage
    {
        [System.ComponentModel.Description("0: 20V")]
        _20_V,
        [System.ComponentModel.Description("1:30V (deprecated)")]
        _30_V,
        [System.ComponentModel.Description("2:40V (deprecated)")]
        _40_V,
        [System.ComponentModel.Description("3:50V")]
        _50_V,
    }

    /// <summary>
    /// VIF VPD_Charge_Through_Current (VPD VDO B14).
    /// </summary>
    public enum VPDChargerThroughCurrent
    {
        [System.ComponentModel.Description("0: 3A capable")]
        _3A,
        [System.ComponentModel.Description("1: 5A capable")]
        _5A,
    }
}
