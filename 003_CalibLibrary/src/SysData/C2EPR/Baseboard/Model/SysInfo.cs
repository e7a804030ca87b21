using System;

namespace CalibLibrary.SysData.C2EPR.Baseboard.Model
{
    /// <summary>
    /// System details of a C2 tester as kept in its FRAM (system, manufacturing, calibration and
    /// temporary licence blocks), filled by C2SystemData; the C2 counterpart of the VDPWR2
    /// SysInfo, with the SOM and noise board in place of the KRIA SOM and ADC board. License is
    /// the 32-bit licence word; TEMP_LICENSE holds the temporary licence with its extension word
    /// in the upper bits.
    /// </summary>
    [Serializable]
    public class SysInfo
    {
        public string IDN = "";
        public int SysSerialNumber;
        public int SOM_SerialNumber;
        public int SOM_Revision;
        public int BaseBoard_SerialNumber;
        public int BaseBoard_Revision;
        public int ELoad_SerialNumber;
        public int ELoad_Revision;
        public int NoiceBoard_Number;
        public int NoiceBoard_Revision;
        public int PPS_Board_Number;
        public int PPS_Board_Revision;
        public int License;
        public int Usage;
        public DateTime Manufacturing_Date;
        public ManufacturingLocation MfrLocation;
        public DateTime Calibration_Date;
        public DateTime Calibration_Due;
        public string NAME = "";
        public long TEMP_LICENSE;
        public int License_Start_Date;
        public int License_Start_Month;
        public int License_Start_Year;
        public int License_End_Date;
        public int License_End_Month;
        public int License_End_Year;
        public int License_LastRun_Date;
        public int License_LastRun_Month;
        public int License_LastRun_Year;
        public CalibrationStatus calibStatus = CalibrationStatus.CalibrationReadError;
        public uint License_Secondary;
        public uint TempLicExt;
        public int License_LastRun_Hour;
        public int License_LastRun_Minute;
        public int License_LastRun_Second;
        public int DemoLicenseApplied;
    }
}
