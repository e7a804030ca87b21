/*
 * Holds one set of voltage, current, IR drop and impedance readings unpacked from a positional
 * array of doubles.
 */
namespace USB_PDModule.IRDrop
{
    class VoltageAndCurrentValuesDB
    {
        public double Voltage { get; set; } = 0.0;
        public double Current { get; set; } = 0.0;
        public double ObserverCurrent { get; set; } = 0.0;
        public double IRDropVoltage { get; set; } = 0.0;
        public double IRDropCurrent { get; set; } = 0.0;
        public double IRDropCurrentPA { get; set; } = 0.0;
        public double IRDropCurrentPB { get; set; } = 0.0;
        public double IRDropVoltagePA { get; set; } = 0.0;
        public double IRDropVoltagePB { get; set; } = 0.0;
        public double IRDropVoltagePAPB { get; set; } = 0.0;
        public double ImpedanceDifference { get; set; } = 0.0;

        /// <summary>
        /// Reads exactly indexes 0 to 10 in the property order above. A shorter array throws
        /// IndexOutOfRangeException, a null one throws NullReferenceException, and extra elements
        /// are ignored.
        /// </summary>
        public VoltageAndCurrentValuesDB(double[] getAllValue)
        {
            Voltage = getAllValue[0];
            Current = getAllValue[1];
            ObserverCurrent = getAllValue[2];
            IRDropVoltage = getAllValue[3];
            IRDropCurrent = getAllValue[4];
            IRDropCurrentPA = getAllValue[5];
            IRDropCurrentPB = getAllValue[6];
            IRDropVoltagePA = getAllValue[7];
            IRDropVoltagePB = getAllValue[8];
            IRDropVoltagePAPB = getAllValue[9];
            ImpedanceDifference = getAllValue[10];
        }

    }
}
