/*
 * Describes a tester connection that starts out disconnected. The status reads Disconnected, and
 * firmware, serial number and port read N/A. The IP address is a fixed default, board calibration
 * reads as an error and the license list is empty. Only the two calibration dates come from the
 * caller; the warnings start empty and the FRAM-version flag starts false.
 */
using System;
using System.Collections.Generic;
using System.Web;
using AppFrameWork;

namespace C2BrowserApp.Models
{
    public class ConnectionSetupInfo
    {
        public bool DefaultIpConfig;
        public string FirmwareVersion;
        public List<LicenseInfo> LicenseInfo;
        public string PortInfo;
        public string SerialNumber;
        public string TesterIpAddress;
        public string TesterStatus;
        public DateTime Calibration_St_Date;
        public DateTime Calibration_Sp_Date;
        public string BoardCalibration;
        public string NoiseWarning;
        public string ApplicationMode;
        public string BuildMode;
        public bool InvalidFRAMVersion;
        public string framwarning;

        public ConnectionSetupInfo(DateTime stDate, DateTime spDate)
        {
            DefaultIpConfig = true;
            TesterStatus = "Disconnected";
            FirmwareVersion = "N/A";
            SerialNumber = "N/A";
            TesterIpAddress = "192.168.255.1";
            PortInfo = "N/A";
            LicenseInfo = new List<LicenseInfo>();
            Calibration_St_Date = stDate;
            Calibration_Sp_Date = spDate;
            BoardCalibration = "Calibration Error";
            NoiseWarning = "";
            // Read from FWAppObj.FWHost during construction, so the host object must exist before
            // this model is built.
            ApplicationMode = FWAppObj.FWHost.ApplicationType.ToString();
            BuildMode = EnumHelper.GetEnumDescription(FWAppObj.FWHost.BuildMode).ToString();
            InvalidFRAMVersion = false;
            framwarning= "";
        }
    }
}
