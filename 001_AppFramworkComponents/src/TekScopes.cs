using AppFramworkComponents.TestEquipmentObj;

namespace AppFramworkComponents
{
    /// <summary>
    /// Tektronix DPOJET oscilloscope entry of the equipment list: connects and talks SCPI through the
    /// equipment base class.
    /// </summary>
    public class TekDPOJETScope : Equipment
    {
        public override string GetEquipmentTypeName()
        {
            return "TekDPOJETScope";
        }
    }

    /// <summary>Tektronix BERTScope entry of the equipment list: connects and talks SCPI through the equipment base class.</summary>
    public class TekBertScope : Equipment
    {
        public override string GetEquipmentTypeName()
        {
            return "TekBertScope";
        }
    }
}
