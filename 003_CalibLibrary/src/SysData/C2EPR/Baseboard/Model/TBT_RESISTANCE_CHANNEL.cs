namespace CalibLibrary.SysData.C2EPR.Baseboard.Model
{
    /// <summary>
    /// Implicit values: NONE is 0 through CC2_IR_DROP at 4.
    /// </summary>
    public enum TBT_RESISTANCE_CHANNEL
    {
        NONE,
        VBUS_IR_DROP,
        VBUS_SENS_IR_DROP,
        CC1_IR_DROP,
        CC2_IR_DROP
    }

}
