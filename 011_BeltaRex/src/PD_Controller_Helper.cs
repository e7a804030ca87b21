using System;

namespace BeltaRex
{
    /// <summary>
    /// Programmable (PPS) request fields: output voltage in 20 mV units, operating current in 50 mA units.
    /// </summary>
    public static class PD_Controller_Helper
    {
        public static uint ParameteriseVoltageValue(double volts) => (uint)Math.Round(volts / 0.02);

        public static uint ParameteriseCurrentValue(double amps) => (uint)Math.Round(amps / 0.05);

        public static double GetVoltageValue(uint value) => value * 0.02;

        public static double GetCurentValue(uint value) => value * 0.05;
    }
}
