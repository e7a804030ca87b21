/*
 * Holds six integer IR drop resistance values, VBUS, CC2 and CC1 for each of two cables, all
 * starting at zero.
 */
namespace BeltaRex.SysData
{
   public  class CableIRDropCalibration
    {
        public int Cable1_VBUS_IR_Drop_Resistance = 0;
        public int Cable1_PA_CC2_IR_Drop_Resistance = 0;
        public int Cable1_PA_CC1_IR_Drop_Resistance = 0;
        public int Cable2_PB_VBUS_IR_Drop_Resistance = 0;
        public int Cable2_PB_CC2_IR_Drop_Resistance = 0;
        public int Cable2_PB_CC1_IR_Drop_Resistance = 0;
    }
}
