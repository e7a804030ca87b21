/*
 * Six integer IR drop resistance values, VBUS, CC2 and CC1 for PA and PB, all starting at zero.
 */
namespace BeltaRex.SysData
{
    public class F1R_EXT_IR_Drop_Calibration
    {
        public int Type_EXT_PA_VBUS_IR_Drop_Resistance = 0;
        public int Type_EXT_PA_CC2_IR_Drop_Resistance = 0;
        public int Type_EXT_PA_CC1_IR_Drop_Resistance = 0;
        public int Type_EXT_PB_VBUS_IR_Drop_Resistance = 0;
        public int Type_EXT_PB_CC2_IR_Drop_Resistance = 0;
        public int Type_EXT_PB_CC1_IR_Drop_Resistance = 0;

    }
}
