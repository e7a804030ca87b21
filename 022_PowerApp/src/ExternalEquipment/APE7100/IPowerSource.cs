/*
 * Contract for reading and setting a supply's frequency in hertz, its voltage and its current.
 */
namespace PowerApp.ExternalEquipment.APE7100
{
    interface IPowerSource
    {
        double GetPSUFrequencyHz();
        void SetPSUFrequencyHz(double Hz);
        double GetPSUVoltage();
        void SetPSUVoltage(double Voltage);
        double GetPSUCurrent();
        void SetPSUCurrent(double Current);
    }
}
