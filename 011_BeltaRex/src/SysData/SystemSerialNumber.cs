/*
 * Holds system and board serial and revision numbers as integer properties that default to zero.
 * Its ToString gives a readable dump of only some of them.
 */
namespace BeltaRex.SysData
{
    public class SystemSerialNumber
    {
        public int SYSTEM_SERIAL_NUMBER { get; set; }
        public int SOM_BOARD_NUMBER { get; set; }
        public int SOM_BOARD_REV { get; set; }
        public int BASE_BOARD_NUMBER { get; set; }
        public int BASE_BOARD_REV { get; set; }
        public int ELOAD_NUMBER { get; set; }
        public int ELOAD_REV { get; set; }
        public int NOISE_NUMBER { get; set; }
        public int NOISE_REV { get; set; }
        public int NO_OF_POINTS { get; set; }
        public int PPS_BOARD_NUMBER { get; set; }
        public int PPS_BOARD_REV { get; set; }
        /// <summary>
        /// PPS_NUMBER has no storage of its own and reads and writes PPS_BOARD_NUMBER, so setting
        /// either changes both.
        /// </summary>
        public int PPS_NUMBER { get { return PPS_BOARD_NUMBER; } set { PPS_BOARD_NUMBER = value; } }
        /// <summary>
        /// PPS_REV is an alias of PPS_BOARD_REV in the same way.
        /// </summary>
        public int PPS_REV { get { return PPS_BOARD_REV; } set { PPS_BOARD_REV = value; } }
        public int ADC_BOARD_NUMBER { get; set; }
        public int ADC_BOARD_REV { get; set; }

        /// <summary>
        /// Only the first nine values are zeroed here. NO_OF_POINTS, the PPS fields and the ADC
        /// fields are also zero, because that is the int default.
        /// </summary>
        public SystemSerialNumber()
        {
            SYSTEM_SERIAL_NUMBER = 0;
            SOM_BOARD_NUMBER = 0;
            SOM_BOARD_REV = 0;
            BASE_BOARD_NUMBER = 0;
            BASE_BOARD_REV = 0;
            ELOAD_NUMBER = 0;
            ELOAD_REV = 0;
            NOISE_NUMBER = 0;
            NOISE_REV = 0;
        }
        /// <summary>
        /// One "NAME: value" line for each of the nine fields set in the constructor. NO_OF_POINTS,
        /// the PPS values and the ADC values are left out. Lines are separated by "\n", and there
        /// is none after the last line.
        /// </summary>
        public override string ToString()
        {
            string systemInfo = "";
            systemInfo += string.Format("SYSTEM_SERIAL_NUMBER: {0}\n", SYSTEM_SERIAL_NUMBER);
            systemInfo += string.Format("SOM_BOARD_NUMBER: {0}\n", SOM_BOARD_NUMBER);
            systemInfo += string.Format("SOM_BOARD_REV: {0}\n", SOM_BOARD_REV);
            systemInfo += string.Format("BASE_BOARD_NUMBER: {0}\n", BASE_BOARD_NUMBER);
            systemInfo += string.Format("BASE_BOARD_REV: {0}\n", BASE_BOARD_REV);
            systemInfo += string.Format("ELOAD_NUMBER: {0}\n", ELOAD_NUMBER);
            systemInfo += string.Format("ELOAD_REV: {0}\n", ELOAD_REV);
            systemInfo += string.Format("NOISE_NUMBER: {0}\n", NOISE_NUMBER);
            systemInfo += string.Format("NOISE_REV: {0}", NOISE_REV);
            return systemInfo;
        }
    }
}
