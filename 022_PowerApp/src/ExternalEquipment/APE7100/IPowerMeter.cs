/*
 * Contract for equipment that returns a single power reading.
 */
namespace PowerApp.ExternalEquipment.APE7100
{
    interface IPowerMeter
    {
        double GetPSUPowerReading();
    }
}
