/*
 * The first five members are implicitly 0 to 4. CH_ZLT_2, CH_YLT_3 and CH_YLT_4 are aliases equal
 * to 8, 9 and 10.
 */
namespace CalibLibrary.SysData.C2EPR.Baseboard.Model
{
    public enum TBT_RESISTANCE_CHANNEL
    {
        NONE,
        VBUS_IR_DROP,
        VBUS_SENS_IR_DROP,
        CC1_IR_DROP,
        CC2_IR_DROP,
        CHANNEL1 = 5,
        CHANNEL2 = 6,
        CLOSE_ALL = 7,
        TBT_RESISTANCE_CHN_STEP_1 = 8,
        TBT_RESISTANCE_CHN_STEP_2 = 9,
        TBT_RESISTANCE_CHN_VBUS = 10,
        CH_ZLT_2 = TBT_RESISTANCE_CHN_STEP_1,
        CH_YLT_3 = TBT_RESISTANCE_CHN_STEP_2,
        CH_YLT_4 = TBT_RESISTANCE_CHN_VBUS,
    }

}
