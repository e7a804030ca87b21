using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using Models = AppFrameWork;





namespace AppFrameWork.C2MoiConfigurations
{
    /// <summary>
    /// Class which stores all flags and details related to BC 1.2 configuartions.
    /// </summary>
    public class BC_1_2_Configuration

    {
        /// <summary>
        /// This determines whether Secondary Detection is required or not
        /// </summary>
        public BC_1_2_SecondaryDetectionEnum Secondary_detection = BC_1_2_SecondaryDetectionEnum.None;
        /// <summary>
        /// This stores maximum current that will be used in BC 1.2 detection
        /// </summary>
        public double BC_1_2_MaxCurrent = 0;

        /// <summary>
        /// Secondary detection starts as None, which means not yet chosen rather than
        /// Not_Implemented.
        /// </summary>
        public BC_1_2_Configuration()
        {
            Secondary_detection = BC_1_2_SecondaryDetectionEnum.None;
            BC_1_2_MaxCurrent = 0;
        }
    }

    /// <summary>
    /// Stores All Change Between FR and Swap related variables /Change Between FLIR and CB related variables 
    /// </summary>
    public class CBConfiguration
    {
        /// <summary>
        /// FR Swap Board Connection - True if the board is connected
        /// </summary>
        public bool Is_FRSwapConnected;
        /// <summary>
        /// FLIR - True to selct FLIR and False to select CB
        /// </summary>
        public bool Is_FLIRConnected;
        /// <summary>
        /// Is_FRSwapConnected is not set here, so it keeps the bool default of false.
        /// </summary>
        public CBConfiguration()
        {
            Is_FLIRConnected = false;
            Is_FLIRConnected = false;
        }
    }

    /// <summary>
    /// Has all the flags related to different Vconn Tests.
    /// </summary>
    public class DeterministicConfiguration
    {
        /// <summary>
        /// Specifies the Vconn Voltage to be applied for Deterministic Functions
        /// </summary>
        public VconnVoltage VconnVoltage = AppFrameWork.VconnVoltage._2_75V;
        public DeterministicConfiguration()
        {
            this.VconnVoltage = AppFrameWork.VconnVoltage._2_75V;
        }
    }

    /// <summary>
    /// Configurations for DP Alt Mode
    /// </summary>
    public class DpAltModeConfiguration
    {
        /// <summary>
        /// Defaults come from the constructor: DP sink device, DFP source capability, Type-C to DP
        /// adaptor sink.
        /// </summary>
        public DPAltModeDeviceType DPAltModeDeviceType;

        public DPALtModeDeviceCaps DPAltModeDeviceCaps;
        /// <summary>
        /// Qualifer  based on which DUT sinks the DP Alt Mode request
        /// </summary>
        public DPAltModeSinkType DPAltModeSinkType;

        public DpAltModeConfiguration()
        {
            DPAltModeDeviceType = DPAltModeDeviceType.DP_Sink;
            DPAltModeDeviceCaps = DPALtModeDeviceCaps.DFP_Source;
            DPAltModeSinkType = DPAltModeSinkType.TypeC_DP_Adaptor;
        }

    }




    public class FunctionalConfiguration
    {
        /// <summary>
        /// True if High SPeed PD Validation is enabled
        /// </summary>
        public bool IsHSValidationEnabled;
        /// <summary>
        /// True if Validation is Automated and coimes to run without any intervention
        /// </summary>
        public bool IsValidationAutomated;
        /// <summary>
        /// Flag which indicates whether a Battery is connected or not. Used for performing other Tests like LED Blink
        /// </summary>
        public bool IsBatteryConnectedToTheDut;
        /// <summary>
        /// URl of the test server if Test is automated
        /// </summary>
        public string ServerURL;
        /// <summary>
        /// True if FR SWAP Board is connected
        /// </summary>
        public bool isFrSwapBoardConnected;

        ///<summary>
        /// Number of type-C ports present on DUT
        ///</summary>
        public int NumberofType_C_Ports;

        /// <summary>
        /// Number of Device micro-B USB ports on DUT
        /// </summary>
        public int NumberofMicroBPorts; 
        /// <summary>
        /// True for HUB DUT Type
        /// </summary>
        public bool IsConnectedHub;
        /// <summary>
        /// IsConnectedHub is not set here, so it keeps the bool default of false.
        /// </summary>
        public FunctionalConfiguration()
        {
            IsHSValidationEnabled = false;
            IsValidationAutomated = false;
            IsBatteryConnectedToTheDut = false;
            isFrSwapBoardConnected = false;
            ServerURL = "";
            NumberofType_C_Ports = 0;
            NumberofMicroBPorts = 0;
        }
    }
    public class CommonTestConfiguration
    {
        /// <summary>
        /// When Set to True, Forces all pop-up to be disabled.
        /// Some test can enforce some popups to be activated as it requires user interaction.
        /// </summary>
        public bool IsDisableAllPopupChecked;
        /// <summary>
        /// Default Time In Seconds for pop-up to be automatically dismissed
        /// </summary>
        public int DefaultTimerForPopup;

        /// <summary>
        /// Holds Reasons for which a DUT has to be Re- Run once failed
        /// </summary>
        public List<string> ReRunCondition;
        /// <summary>
        /// Enabled Debug mode which allows some debg informations to be shown on UI
        /// </summary>
        public bool EnableDebugMode;
        /// <summary>
        /// True if Live Data Update is selected
        /// </summary>
        public bool IsLiveUpdateChecked;
        /// <summary>
        /// True if Re-run is Selected
        /// </summary>
        public bool IsReRunSelected;
        /// <summary>
        /// TXT Packet Log Flag
        /// </summary>
        public bool EnablePacketLog;
        /// <summary>
        /// Enables Trace File Logging - Deprecated feature - Not usedin Android and iOS
        /// </summary>
        public bool EnableSignalLog;

        /// <summary>
        /// Enables feature to enable V-Bus sensing
        /// </summary>
        public bool EnableVbusSense;

        /// <summary>
        /// An empty ReRunCondition list means no re-run reasons are recorded; it is never null
        /// after construction.
        /// </summary>
        public CommonTestConfiguration()
        {
            IsDisableAllPopupChecked = false;
            // A timer of 0 means no default auto-dismiss time has been set.
            DefaultTimerForPopup = 0;
            ReRunCondition = new List<string>();
            EnableDebugMode = false;
            EnablePacketLog = false;
            EnableSignalLog = false;
            EnableVbusSense = false;
            IsLiveUpdateChecked = false;
            IsReRunSelected = false;
        }
    }
    /// <summary>
    /// Configuration to hold to LIghtning MFi Deterministic Handling Data
    /// </summary>
    public class MfiChargerConfiguration
    {

        public bool isCaptiveLightningPlugChecked;
        /// <summary>
        /// Selected Channel in Combo Box in case of Multiple Eload Channles per port in case of FEO
        /// </summary>
        public int SelectedEloadChannel;


        /// <summary>
        /// Constructor to Initialize to below mentioned values
        /// </summary>
        public MfiChargerConfiguration()
        {
            isCaptiveLightningPlugChecked = false;
            // Defaults to channel 1 rather than 0.
            SelectedEloadChannel = 1;
        }
    }
    /// <summary>
    /// This class stores the details to run PD Stress Test.
    /// </summary>
    public class Pd2Configuration
    {
        /// <summary>
        /// Holds the enum description text rather than the enum value, so comparisons must use
        /// EnumHelper.GetEnumDescription output.
        /// </summary>
        public string NoiseType;

        /// <summary>
        /// Specifies the Vconn Voltage of FR Swap Board based on Stadnard VCON VOltage 
        /// </summary>
        public VconnVoltage VconnVoltage_CE = AppFrameWork.VconnVoltage._2_75V;


        public Pd2Configuration()
        {
            NoiseType = EnumHelper.GetEnumDescription(PD2NoiseType.Two_Tone); // Used Two Tone as Default to prevent any Null Exceptions reading its value in stressfunctionality class
            VconnVoltage_CE = AppFrameWork.VconnVoltage._2_75V; // Sets to 2 .75 By default.

        }

    }

    /// <summary>
    /// Holds the PD3 test options; VCONN defaults to 2.75 V like the other configurations.
    /// </summary>
    public class Pd3Configuration
    {
        /// <summary>
        /// Specifies the Vconn Voltage to be applied for PD 3 Tests.
        /// </summary>
        public VconnVoltage VconnVoltage_PD3 = AppFrameWork.VconnVoltage._2_75V;

        public bool isFrSwapAutoBoxConnected;
        public Pd3Configuration()
        {
            VconnVoltage_PD3 = AppFrameWork.VconnVoltage._2_75V;
            isFrSwapAutoBoxConnected = false;


        }

    }

    /// <summary>
    /// This class stores the details to run PDM Stress Test.
    /// </summary>
    public class PDMConfiguration
    {
        /// <summary>
        /// Specifies if the validation is Cbale End 1 or End 2
        /// </summary>
        public PDM_CableEnd cableEnd = PDM_CableEnd.End1;
        /// <summary>
        /// Stores the Noise Type to be applied to stress the connection.
        /// </summary>
        public string NoiseType;
        /// <summary>
        /// Specifies whether a specific type of EPR fixtire.
        /// </summary>
        public bool IsEPRFixtureConnected = false;
        /// <summary>
        /// Used to Swap the correct fixture.
        /// </summary>
        public bool IsFrSwapAutoBoxConnected = false;
        public PDMConfiguration()
        {
            cableEnd = PDM_CableEnd.End1;
            // Uses the same Two_Tone description default as Pd2Configuration, so NoiseType is
            // never null after construction.
            NoiseType = AppFrameWork.EnumHelper.GetEnumDescription(PD2NoiseType.Two_Tone);
            IsEPRFixtureConnected = false;
            IsFrSwapAutoBoxConnected = false;

        }

    }
    /// <summary>
    /// This class stores data from Qc3.0 Validation Phase.
    /// This class is to hold UI selections if any
    /// </summary>
    public class Qc3Configuration
    {
        /// <summary>
        /// Hold the details of type of QC 3.0 Device
        /// </summary>
        public string DutType = "";
        /// <summary>
        /// These string fields hold enum description text set by the constructor, not free text.
        /// </summary>
        public string ConnectorType = "";
        public string ConnectorTypeCable = "";
        /// <summary>
        /// The IR drop and the ratings are decimal, so the defaults 0.22, 3 and 18 are held
        /// exactly.
        /// </summary>
        public decimal IrDrop = 0.22m;
        public decimal RatedCurrent5V = 3m;
        public decimal RatedCurrent9V = 3m;
        public decimal RatedCurrent12V = 3m;
        public decimal RatedCurrent20V = 3m;
        public decimal DutRatedPower = 18m;
        public string Ports = "" ;
        public string PdSupported = "";
        public string QcDUTtype = "";
        public double InputSupplyVoltage = 0;
        public bool IsUUTSupports20V = false;

        /// <summary>
        /// Initialize all the local variables to the below mentioend values
        /// </summary>
        public Qc3Configuration()
        {
            // Initiliaze all the default values related to QC3 Configurations.
            DutType = EnumHelper.GetEnumDescription(QCLegacy_DUT_Type.Others);
            ConnectorType = EnumHelper.GetEnumDescription(QCconnectorType.Others);
            ConnectorTypeCable = EnumHelper.GetEnumDescription(QCConnectorTypeCableType.Others);
            IrDrop = 0.22m;
            RatedCurrent5V = 3m;
            RatedCurrent9V = 3m;
            RatedCurrent12V = 3m;
            RatedCurrent20V = 3m;
            DutRatedPower = 18m;
            Ports = EnumHelper.GetEnumDescription(QC3PortEnum.Unknown);
            PdSupported = EnumHelper.GetEnumDescription(QCDUTSuppots.Unknown);
            QcDUTtype = EnumHelper.GetEnumDescription(Models.QCDUTtype.Power_Adaptor);
            InputSupplyVoltage = 0;
            IsUUTSupports20V = false;
        }
    }
    /// <summary>
    /// This class stoires the Type Info for QC4 DUt Type.
    /// </summary>
    public class Qc4Configuration
    {
        /// <summary>
        /// Enum holding the QC4 DUT type 
        /// </summary>
        public QC4DUTTypeEnum DutType = QC4DUTTypeEnum.QC4;

        /// <summary>
        /// Holds and reminds the current Room rEmperature under which the Test is Performed.
        /// </summary>
        public int RoomTemperature = 24;
        public Qc4Configuration()
        {
            DutType = QC4DUTTypeEnum.QC4;
            RoomTemperature = 24;
        }
    }
    /// <summary>
    /// Class to hold the Deterministic Configurations related to SPT
    /// </summary>
    public class SptConfiguration
    {
        /// <summary>
        /// COunt of Ports to be Validated
        /// </summary>

        public PortCount PortType;

        /// <summary>
        /// Specifies whether Power Input Reset Test has to be performed or Not
        /// </summary>
        public bool powerInputReset;
        public SptConfiguration()
        {
            PortType = PortCount.Unknown;
            powerInputReset = false;
        }
    }
    /// <summary>
    /// This class stores data from ThunderBolt Validation Phase.
    /// This class is to hold UI selections if any
    /// </summary>
    public class TbtConfiguration
    {
        /// <summary>
        /// These auto-properties are used for manual DMM readings; their names are "" until set.
        /// </summary>
        public bool IsManualDmmMeasuremnt { get; set; }
        public string DmmManufacture { get; set; } = "";
        public string DmmModel { get; set; } = "";
        /// <summary>
        /// Number of Ports mentioned for validation
        /// </summary>
        public PortCount PortType = PortCount.Unknown;  

        /// <summary>
        /// Selected Power type for validation
        /// </summary>      
        public TBTPoweredtype PoweredType = TBTPoweredtype.Unknown;
        /// <summary>
        /// Form Factor of the DUT being validated
        /// </summary>
        public TBTDeviceType DeviceType = TBTDeviceType.Other;
                /// <summary>
        /// Eload Timing - Eload ON duration in seconds
        /// </summary>
        public int StressTiming = 25;
        /// <summary>
        /// Eload ON in millisecond. From User
        /// </summary>
        public int EloadDuration = 5;
        /// <summary>
        /// Specifies whether CapabilityMismatch is set to &gt;3A for Port A; defaults to true, as
        /// for Port B.
        /// </summary>
        public bool IsPortACapMisMatchSet = true;
        /// <summary>
        /// Specifies whether CapabilityMismtach is Set to >3A for Port B.
        /// </summary>
        public bool IsPortBCapMisMatchSet = true;
        /// <summary>
        /// Specifies whether Give Back is Set for Port A
        /// </summary>
        public bool IsPortAGiveBackSet = false;
        /// <summary>
        /// Specifies whether Give Back is Set for Port A
        /// </summary>
        public bool IsPortBGiveBackSet = false;

        /// <summary>
        /// Determines TBTProfile to be validated.
        /// </summary>
        public TBTVersion TBT_Version;

        /// <summary>
        /// Constructor to intialize all required member variables to the below mentioned values.
        /// </summary>
        public TbtConfiguration()
        {
            PortType = PortCount.Unknown;
            PoweredType = TBTPoweredtype.Unknown;
            DeviceType = TBTDeviceType.Other;
            StressTiming = 25;
            EloadDuration = 5;
            IsPortACapMisMatchSet = true;
            IsPortAGiveBackSet = false;
            IsPortBCapMisMatchSet = true;
            IsPortBGiveBackSet = false;
            IsManualDmmMeasuremnt = false;
            DmmManufacture = "";
            DmmModel = "";
            // TBT_Version has no initialiser, so TBT_3 is set only here.
            TBT_Version = AppFrameWork.TBTVersion.TBT_3;
        }
    }




    /// <summary>
    /// Limits for a USB-PD charging test; null means the limit was not given.
    /// </summary>
    public class USBPDfunctionalityConfiguration
    {
        #region Properties COnfig
        public ChargingType chargingType = ChargingType.Unknown;
        public TestChargerType testChargerType = TestChargerType.Unknown;
        public int? timeDuration = 0;
        public int? currentThreshold = 0;
        public double? socLimit = 0;
        public int? temperatureLimit = 0;
        #endregion

        public USBPDfunctionalityConfiguration()
        {
            chargingType = ChargingType.Unknown;
            testChargerType = TestChargerType.Unknown;
            // The constructor replaces the 0 initialisers with null, so after construction a 0
            // always comes from the caller.
            timeDuration = null;
            currentThreshold = null;
            socLimit = null;
            temperatureLimit = null;
        }
    }
}
