/*
 * Holds the system, manufacturing and calibration details that PPS_SystemData decodes from the PPS
 * FRAM, with each group filled from its own block. Numbers start at zero and IDN empty, while Name
 * and the dates keep their defaults until a block sets them.
 */
using System;

namespace CalibLibrary.SysData.C2EPR.PPS
{
    public class PPS_SysInfo
    {
        //FRAM Header
        public int FRAM_REV { get; set; } = 0;

        //SYSTEM_DETAILS
        public int System_Serial_Number { get; set; } = 0;
        public int PPS_Board_Rev { get; set; } = 0;
        public string IDN { get; set; } = "";
        public int License { get; set; } = 0;
        public int Usage { get; set; } = 0;

        //MANUFACTURING_DETAILS
        public DateTime Manufacturing_Date { get; set; }
        public ManufacturingLocation MfrLocation { get; set; }

        //CALIBRATION_DETAILS
        public DateTime Calibration_Date { get; set; }
        public DateTime Calibration_Due { get; set; }
        public string Name { get; set; }
    }
}
