namespace C2BrowserApp.Models
{
    using System;
    using System.Collections.Generic;

    using SelvaDex;

    using AppFrameWork;

    using USB_PDModule;

#pragma warning disable CS1591

    /// <summary>
    /// Device Info for Connection Setup Model
    /// </summary>
    public class ConnectionSetupInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether it is connectable or not
        /// </summary>
        public bool DefaultIpConfig;

        /// <summary>
        /// Gets or sets TesterStatus
        /// </summary>
        public string TesterStatus;

        /// <summary>
        /// Gets or sets firmwareVersion
        /// </summary>
        public string FirmwareVersion;

        /// <summary>
        /// Gets or sets SerialNumber
        /// </summary>
        public string SerialNumber;

        /// <summary>
        /// IPAddress
        /// </summary>
        public string TesterIpAddress;

        /// <summary>
        /// Gets or sets PortInfo
        /// </summary>
        public string PortInfo;

        /// <summary>
        /// Device Info for Connection Setup Model
        /// </summary>
        public List<LicenseInfo> LicenseInfo;

        /// <summary>
        /// start date
        /// </summary>
        public DateTime Calibration_St_Date;

        /// <summary>
        /// sp date
        /// </summary>
        public DateTime Calibration_Sp_Date;

        /// <summary>
        /// BoardCalibration
        /// </summary>
        public string BoardCalibration;

        /// <summary>
        /// NoiseWarning
        /// </summary>
        public string NoiseWarning;

        /// <summary>
        /// Application mode
        /// </summary>
        public string ApplicationMode;

        /// <summary>
        /// Build Mode
        /// </summary>
        public string BuildMode;

        /// <summary>
        /// InvalidFRAMVersionFlag
        /// </summary>
        public bool invalidFRAMVersion;

        /// <summary>
        /// FRAM warning
        /// </summary>
        public string framWarning;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionSetupInfo"/> class.
        /// </summary>
        /// <param name="stDate">stDate</param>
        /// <param name="spDate">spDate</param>
        public ConnectionSetupInfo(DateTime stDate,DateTime spDate)
        {
            // This constructor reads FWAppObj.FWHost, so the host object must exist first. It
            // starts from a disconnected tester with "N/A" placeholders.
            this.DefaultIpConfig = true;
            this.TesterStatus = "Disconnected";
            this.FirmwareVersion = "N/A";
            this.SerialNumber = "N/A";
            this.TesterIpAddress = "192.168.255.1";
            this.PortInfo = "N/A";
            // Starts empty, so license entries can be added without a null check.
            this.LicenseInfo = new List<LicenseInfo>();
            
            Calibration_St_Date = stDate;
            Calibration_Sp_Date = spDate;
            this.BoardCalibration = "Calibration Error";
            this.NoiseWarning = "";
            // ApplicationMode holds the enum name, while BuildMode holds the enum's description
            // text.
            ApplicationMode = FWAppObj.FWHost.ApplicationType.DeclaredName();
            BuildMode = EnumHelper.GetEnumDescription(FWAppObj.FWHost.BuildMode).ToString();
            invalidFRAMVersion = false;
            framWarning = "";
        }

        /// <summary>
        /// Only TesterIpAddress is set here. The strings and LicenseInfo stay null, and both dates
        /// are DateTime.MinValue.
        /// </summary>
        public ConnectionSetupInfo()
        {
            this.TesterIpAddress = "192.168.255.1";
        }
    }

#pragma warning restore CS1591
}
