/*
 * Stores indices and voltages of signal extremes: max fields start at Int32.MinValue and min
 * fields at Int32.MaxValue.
 */
using System;

namespace AppFrameWork
{
    public class EyeDiagramVoltageLevelData
    {
        public int m_SignalMaxVoltageIndex = Int32.MinValue;
        public int m_SignalMinVoltageIndex = Int32.MaxValue;
        public int m_MaxVoltageIndex = Int32.MinValue;
        public int m_MinVoltageIndex = Int32.MaxValue;

        /// <summary>
        /// The voltage fields take Int32 limits converted to double, e.g. -2147483648.0, rather
        /// than Double limits.
        /// </summary>
        public double m_SignalMaxVoltage = Int32.MinValue;
        public double m_SignalMinVoltage = Int32.MaxValue;
        public double m_MaxVoltage = Int32.MinValue;
        public double m_MinVoltage = Int32.MaxValue;
    }
}
