/*
 * Data holders for system identity, board serial numbers, license state and calibration details,
 * plus a serial-number record that lists itself as text. SysInfo is marked Serializable and keeps
 * most values in public fields, so serializers that copy fields take it as a whole.
 * SystemSerialNumber uses properties and overrides ToString for a readable listing.
 */
using System;

namespace CalibLibrary.SysData.VDPWR2_0.Baseboard.Model
{
    [Serializable]
    public class SysInfo
    {
        public int NO_OF_POINTS { get; set; }
        public string IDN;
        public int SysSerialNumber;
        public int KRIA_SOM_SerialNumber;
        public int KRIA_SOM_Revision;
        public int BaseBoard_SerialNumber;
        public int BaseBoard_Revision;
        public int ELoad_SerialNumber;
        public int ELoad_Revision;
        public int PPS_Board_Number;
        public int PPS_Board_Revision;
        /// <summary>
        /// License and Usage are unsigned 64-bit, License_Secondary and TempLicExt unsigned 32-bit
        /// and TEMP_LICENSE signed 64-bit, so a value moved between them must fit the narrower
        /// type.
        /// </summary>
        public ulong License = 0;
        public ulong Usage = 0;
        /// <summary>
        /// The DateTime fields and MfrLocation are not set in the constructor and keep their
        /// default values until assigned.
        /// </summary>
        public DateTime Manufacturing_Date;
        public ManufacturingLocation MfrLocation;
        public DateTime Calibration_Date;
        public DateTime Calibration_Due;
        public string NAME;
        public long TEMP_LICENSE;
        /// <summary>
        /// Start, end and last-run times are held as separate integer parts rather than DateTime,
        /// so no range check happens on assignment.
        /// </summary>
        public int License_Start_Date;
        public int License_Start_Month;
        public int License_Start_Year;
        public int License_End_Date;
        public int License_End_Month;
        public int License_End_Year;
        public int License_LastRun_Date;
        public int License_LastRun_Month;
        public int License_LastRun_Year;
        public CalibrationStatus calibStatus;
        public uint License_Secondary;
        public uint TempLicExt;
        public int License_LastRun_Hour;
        public int License_LastRun_Minute;
        public int License_LastRun_Second;
        public int DemoLicenseApplied;
        public int ADC_BOARD_NUMBER;
        public int ADC_BOARD_REVISION;   
        /// <summary>
        /// Strings start empty rather than null, so IDN and NAME can be used without a null check
        /// once an object is built.
        /// </summary>
        public SysInfo()
        {
            NO_OF_POINTS = 0;
            IDN = "";
            SysSerialNumber = 0;
            KRIA_SOM_SerialNumber = 0;
            KRIA_SOM_Revision = 0;
            BaseBoard_SerialNumber = 0;
            BaseBoard_Revision = 0;
            ELoad_SerialNumber = 0;
            ELoad_Revision = 0;
            License = 0;
            Usage = 0;
            NAME = "";
            TEMP_LICENSE = 0;
            License_Start_Date = 0;
            License_Start_Month = 0;
            License_Start_Year = 0;
            License_End_Date = 0;
            License_End_Month = 0;
            License_End_Year = 0;
            License_LastRun_Date = 0;
            License_LastRun_Month = 0;
            License_LastRun_Year = 0;
            // Starts as CalibrationReadError, so an object that never receives calibration details
            // reports a read error rather than a good status.
            calibStatus = CalibrationStatus.CalibrationReadError;
            License_Secondary = 0;
            TempLicExt = 0;
            License_LastRun_Hour = 0;
            License_LastRun_Minute = 0;
            License_LastRun_Second = 0;
            DemoLicenseApplied = 0;
            ADC_BOARD_NUMBER = 0;
            ADC_BOARD_REVISION = 0;
        }
    }

    #region SystemSerialNumber
    public class SystemSerialNumber
    {
        public int NO_OF_POINTS { get; set; }
        public int SYSTEM_SERIAL_NUMBER { get; set; }
        public int KRIA_SOM_BOARD_NUMBER { get; set; }
        public int KRIA_SOM_BOARD_REV { get; set; }
        public int BASE_BOARD_NUMBER { get; set; }
        public int BASE_BOARD_REV { get; set; }
        public int ELOAD_NUMBER { get; set; }
        public int ELOAD_REV { get; set; }
        public int PPS_NUMBER { get; set; }
        public int PPS_REV { get; set; }
        public int ADC_BOARD_NUMBER { get; set; }
        public int ADC_BOARD_REVISION { get; set; }
        /// <summary>
        /// NO_OF_POINTS is not set here and keeps the int default of zero.
        /// </summary>
        public SystemSerialNumber()
        {
            SYSTEM_SERIAL_NUMBER = 0;
            KRIA_SOM_BOARD_NUMBER = 0;
            KRIA_SOM_BOARD_REV = 0;
            BASE_BOARD_NUMBER = 0;
            BASE_BOARD_REV = 0;
            ELOAD_NUMBER = 0;
            ELOAD_REV = 0;
            PPS_NUMBER = 0;
            PPS_REV = 0;
            ADC_BOARD_NUMBER = 0;
            ADC_BOARD_REVISION = 0;
        }

        /// <summary>
        /// Builds one "LABEL: value" line per field, each ending in \n, e.g. "BASE_BOARD_REV: 3\n".
        /// The KRIA fields print under the labels SOM_BOARD_NUMBER and SOM_BOARD_REV, and
        /// NO_OF_POINTS and both ADC board fields are left out.
        /// </summary>
        public override string ToString()
        {
            var ret = "";
            ret += string.Format("SYSTEM_SERIAL_NUMBER: {0}\n", SYSTEM_SERIAL_NUMBER);
            ret += string.Format("SOM_BOARD_NUMBER: {0}\n", KRIA_SOM_BOARD_NUMBER);
            ret += string.Format("SOM_BOARD_REV: {0}\n", KRIA_SOM_BOARD_REV);
            ret += string.Format("BASE_BOARD_NUMBER: {0}\n", BASE_BOARD_NUMBER);
            ret += string.Format("BASE_BOARD_REV: {0}\n", BASE_BOARD_REV);
            ret += string.Format("ELOAD_NUMBER: {0}\n", ELOAD_NUMBER);
            ret += string.Format("ELOAD_REV: {0}\n", ELOAD_REV);
            ret += string.Format("PPS_NUMBER: {0}\n", PPS_NUMBER);
            ret += string.Format("PPS_REV: {0}\n", PPS_REV);
            return ret;
        }
    }
    #endregion
}
