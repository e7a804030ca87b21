/*
 * Holds the settings chosen for one power supply in a test: its index, voltage and current values,
 * power figures and supply types.
 */
using SelvaDex;

namespace TestCaseHelper
{
    public class PsTestSelection
    {
        public int PsIndex = 0;
        public bool Is5VSupply = true;
        public double Voltage = 0;
        public double MinVoltage = 0;
        public double Current = 0;
        /// <summary>
        /// VoltageAmp and CurrentAmp return Voltage and Current unchanged.
        /// </summary>
        public double VoltageAmp { get { return Voltage; } }
        public double CurrentAmp { get { return Current; } }

        public bool m_PPS_PowerLimited = false;
        public PowerSupplyType supplytype = PowerSupplyType.Default;
        public ProgrammablePowerSupplyType ppsSupplytype = ProgrammablePowerSupplyType.IntegratedTestSrv;

        public double OpPower_Watt = 0.0;
        public double MaxPower_watt = 0.0;
        public double Midvoltage = 0;
        public double peakCurrent = 0;
        public double Max_Current_15V = 0;
        public double Max_Current_20V = 0;


        /// <summary>
        /// Resets several fields to zero; the rest keep their initializer values, and the supply
        /// types start at Default and IntegratedTestSrv.
        /// </summary>
        public PsTestSelection(int ind, bool is5V = true)
        {
            PsIndex = ind;
            Is5VSupply = is5V;
            Voltage = 0;
            Current = 0;
            MinVoltage = 0;
            m_PPS_PowerLimited = false;
            OpPower_Watt = 0;
            MaxPower_watt = 0;

        }
    }
}
