namespace SelvaDex
{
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
