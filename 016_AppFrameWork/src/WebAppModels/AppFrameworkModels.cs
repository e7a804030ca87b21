/*
 * Data holders for web-page settings: electronic-load options, tester connection details,
 * five-port test configuration with its per-test settings, IR-drop calibration, and parameters for
 * building PD request and generic send messages. Each constructor sets defaults, and anything it
 * does not set keeps the CLR default. FivePortTestingConfigModel nests one FivePortMoiConfig,
 * which builds one instance of every C2MoiConfigurations type, so no nested configuration starts
 * null. IRDropCalibrationModel reads the host's app-data folder when constructed, so
 * FWAppObj.FWHost must be available before one is created.
 */
using AppFrameWork.RealTimeDataModule;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace AppFrameWork.WebAppModels
{
    public class EloadConfigModel
    {
        public EloadConfigModel()
        {
            // Both loads start disabled with zero current, and automatic load mode starts off at 0
            // percent.
            EloadModeVbus = 0;
            EloadModeVconn = 0;
            VconnCurrent = 0.0;
            VbusCurrent = 0.0;
            VconnLdg = 0;
            IsEloadEnabledVbus = false;
            IsEloadEnabledVconn = false;
            AutoEloadMode = 0;
            AutoEloadPercentage = 0;
            IsAutoEloadEnabled = false;
        }
        public int EloadModeVbus { get; set; }
        public int EloadModeVconn { get; set; }
        public double VbusCurrent { get; set; }
        public double VconnCurrent { get; set; }
        public int VconnLdg { get; set; }
        public bool IsEloadEnabledVbus { get; set; }
        public bool IsEloadEnabledVconn { get; set; }
        public int AutoEloadMode { get; set; }
        public int AutoEloadPercentage { get; set; }
        public bool IsAutoEloadEnabled { get; set; }

    }
    public class HardwareConnectionInfo
    {
        public HardwareConnectionInfo()
        {
            // Only the tester address gets a default. Strings stay null, bools false,
            // ControllerIndex 0 and both calibration dates DateTime.MinValue until filled in.
            TesterIpAddress = "192.168.255.1";
        }
        public bool DefaultIpConfig;
        public string FirmwareVersion;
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
        public bool invalidFRAMVersion;
        public string framWarning;
        public int ControllerIndex;
    }
    public class FivePortTestingConfigModel
    {
        public FivePortTestingConfigModel()
        {
            // RepeatCount starts at 1 and both lists start empty rather than null, so callers can
            // add to them without a null check.
            PortNumber = "";
            NewProjectName = "";
            CableType = "";
            IsEnabled = false;
            IsVifLoaded = false;
            DutType = "";
            MoiSelected = new List<string>();
            moiConf = new FivePortMoiConfig();
            RepeatCount = 1;
            COMPort = "Serial COM Port ";
            RepeatCondition = new List<string>();
        }
        public string PortNumber;
        public string NewProjectName;
        public string CableType;
        public bool IsEnabled;
        public bool IsVifLoaded;
        public string DutType;
        public List<string> MoiSelected;
        public FivePortMoiConfig moiConf;
        public int RepeatCount;
        public string COMPort;
        public List<string> RepeatCondition;
    }
    public class FivePortMoiConfig
    {
        public FivePortMoiConfig()
        {
            // Creates every configuration up front, so code can write into any of them without
            // checking for null.
            functionalConfiguration = new C2MoiConfigurations.FunctionalConfiguration();
            bc_1_2TestConfiguration = new C2MoiConfigurations.BC_1_2_Configuration();
            cbChargerConfiguration = new C2MoiConfigurations.CBConfiguration();
            mfiChargerConfiguration = new C2MoiConfigurations.MfiChargerConfiguration();
            deterministicConfig = new C2MoiConfigurations.DeterministicConfiguration();
            dpAltModeConfiguration = new C2MoiConfigurations.DpAltModeConfiguration();
            pd2Configuration = new C2MoiConfigurations.Pd2Configuration();
            qc3Configuration = new C2MoiConfigurations.Qc3Configuration();
            qc4Configuration = new C2MoiConfigurations.Qc4Configuration();
            sptConfiguration = new C2MoiConfigurations.SptConfiguration();
            tbtConfiguration = new C2MoiConfigurations.TbtConfiguration();
            pdmConfiguration = new C2MoiConfigurations.PDMConfiguration();
        }
        public C2MoiConfigurations.FunctionalConfiguration functionalConfiguration;
        public C2MoiConfigurations.BC_1_2_Configuration bc_1_2TestConfiguration;
        public C2MoiConfigurations.CBConfiguration cbChargerConfiguration;
        public C2MoiConfigurations.MfiChargerConfiguration mfiChargerConfiguration;
        public C2MoiConfigurations.DeterministicConfiguration deterministicConfig;
        public C2MoiConfigurations.DpAltModeConfiguration dpAltModeConfiguration;
        public C2MoiConfigurations.Pd2Configuration pd2Configuration;
        public C2MoiConfigurations.Qc3Configuration qc3Configuration;
        public C2MoiConfigurations.Qc4Configuration qc4Configuration;
        public C2MoiConfigurations.SptConfiguration sptConfiguration;
        public C2MoiConfigurations.TbtConfiguration tbtConfiguration;
        public C2MoiConfigurations.PDMConfiguration pdmConfiguration;
    }
    public class IRDropCalibrationModel
    {
        public IRDropCalibrationModel()
        {
            saveLocation = 0;
            cableType = 0;
            cableName = "";
            // Built by plain string concatenation, so AppDataFolder must already end with a path
            // separator. For example, a folder value of "X\" gives "X\CableCompensation\".
            CaptureLocation = FWAppObj.FWHost.AppDataFolder + "CableCompensation\\";
            IsAddManualResistance = false;
            VBUSResistance = 0.0;
            CC1Resistance = 0.0;
            CC2Resistance = 0.0;
        }
        public int saveLocation;
        public int cableType;
        public string cableName;
        public string CaptureLocation;
        public bool IsAddManualResistance;
        public double VBUSResistance;
        public double CC1Resistance;
        public double CC2Resistance;
    }

    public class RequestMessageModal
    {
        public RequestMessageModal()
        {
            SupplyIndex = 0;
            PDOIndex = 0;
            GiveBackFlag = false;
            CapabilityMismatch = false;
            USBCommunicationsCableMismatch = false;
            USBSuspend = false;
            UnchunckedExtendMessageSupport = false;
            // Each current, power and voltage field starts at 1 rather than 0, while all flags and
            // both indexes start false or 0.
            OperatingCurrent = 1;
            MaximumCurrent = 1;
            MinimumCurrent = 1;
            OperatingPower = 1;
            MaximumPower = 1;
            MinimumPower = 1;
            PpsOperatingCurrent = 1;
            OutputVoltage = 1;
        }
        public int SupplyIndex;
        public int PDOIndex;
        public bool GiveBackFlag;
        public bool CapabilityMismatch;
        public bool USBCommunicationsCableMismatch;
        public bool USBSuspend;
        public bool UnchunckedExtendMessageSupport;
        public int OperatingCurrent;
        public int MaximumCurrent;
        public int MinimumCurrent;
        public int OperatingPower;
        public int MaximumPower;
        public int MinimumPower;
        public int PpsOperatingCurrent;
        public int OutputVoltage;
    }

    public class SendMessageModal
    {
        public SendMessageModal()
        {
            SOPType = 0;
            MessageType = 0;
            // The SVID is kept as text and starts with a fixed default value.
            SVID = "FF001";
        }
        public int SOPType;
        public int MessageType;
        public string SVID;
    }
}
