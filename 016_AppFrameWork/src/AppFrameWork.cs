using System;
using System.ComponentModel;
using System.Windows;
using AppFrameWork.RTDataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization;
using HDF5DotNet;
using BRIVATRA.FilesManager;
using Newtonsoft.Json.Linq;
using C2_SharpUI;
using System.Reflection.Emit;
using System.Management;

namespace AppFrameWork
{
    /// <summary>
    /// NotSet is last, so default(TestExecutionState) is Active.
    /// </summary>
    public enum TestExecutionState
    {
        Active,
        ReConnect,
        NotSet,
    }


    public enum PdState
    {
        DPMode,
        PDMode
    }

    public enum ToastNotificationType
    {
        Success,
        Error,
        Warning,
        Information
    }
    
    /// <summary>
    /// Each member names how a results-table cell is shown or edited. SUB_TABLE and the CUSTOM_
    /// members are controls rather than plain values.
    /// </summary>
    public enum ResultsTableField
    {
        STRING,
        PASS_FAIL_ICON,
        INT,
        DOUBLE,
        BOOL,
        BYTE,
        INT16,
        SUB_TABLE,
        CUSTOM_BUTTON,
        CUSTOM_CHECKBOX,
        CUSTOM_COMBOBOX,
        CUSTOM_PROGRESSBAR
    }

    public enum ResponseButton
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }

    /// <summary>
    /// NOT_EXECUTING is 0, so a new status starts there.
    /// </summary>
    public enum TestRunStatus
    {
        NOT_EXECUTING,
        EXECUTING,
        DONE
    }

    /// <summary>
    /// QC2_QC3 carries the Description "QC3". Any lookup by Description text returns QC2_QC3 for
    /// "QC3".
    /// </summary>
    public enum QCLegacy_DUT_Type
    {
        [Description("QC2")]
        QC2,
        [Description("QC3")]
        QC2_QC3,
        [Description("QC3Plus")]
        QC3Plus,
        [Description("QC4Plus")]
        QC4plus,
        Others
    }

    /// <summary>
    /// Values before UNKNOWN are positional, running from FAIL = 0 to ABORTED = 9. UNKNOWN is
    /// pinned to 11. Reordering or inserting members changes the stored number of every later
    /// result.
    /// </summary>
    public enum TestResult
    {
        FAIL,
        INCOMPLETE,
        SKIPPED,
        WARNING,
        PASS,
        NA,
        RUNNING,
        RESERVED,
        NOT_EXECUTED,
        ABORTED,
        UNKNOWN = 11
    }

    public enum TimeStampDebugMode
    {
        CreateFile,
        WriteDataInFile,
    }

    /// <summary>
    /// SINGLE is 0 and is the default sequence state.
    /// </summary>
    public enum SequenceState
    {
        SINGLE,
        CONTINUOUS,
        STOP
    }




    /// <summary>
    /// The list mixes scale prefixes, which run from GIGA down to FEMTO, with unit names, which
    /// start at SECONDS.
    /// </summary>
    public enum Units
    {
        GIGA,
        MEGA,
        KILO,
        BASE_UNIT,
        SECONDS,
        VOLTS,
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        THROUGPUT,
        AMPERE,
        WATT,
    }

    /// <summary>
    /// Descriptions are the display names. Members are positional, so Not_Set is 8 and NO_CABLE is
    /// 6.
    /// </summary>
    public enum TestCable
    {
        [Description("BRIVATRA-SPL Test Cable 1")]
        BRIVATRA_SPL_CABLE_1,

        [Description("BRIVATRA-SPL Test Cable 2")]
        BRIVATRA_SPL_CABLE_2,

        [Description("USB-C STD Test Cable 1")]
        TypeC_Cable_1,

        [Description("USB-C STD Test Cable 2")]
        TypeC_Cable_2,

        [Description("BRIVATRA-SPL EPR Test Cable 1")]
        BRIVATRA_SPL_EPR_CABLE_1,

        [Description("Captive Cable")]
        CAPTIVE_CABLE,

        [Description("No Cable ( For Cable Testing )")]
        NO_CABLE,

        [Description("BRIVATRA-SPL EPR Test Cable 2")]
        BRIVATRA_SPL_EPR_CABLE_2,

        [Description("Not Set")]
        Not_Set
    }

    /// <summary>
    /// The leading underscore lets a name start with a digit. The underscores stand for the decimal
    /// point, so _5_75V reads 5.75 V.
    /// </summary>
    public enum VconnVoltage
    {
        _5_75V,

        _2_75V,

        _4_25V,

        _4_75V,

        _5_5V,

        NOT_SET
    }

    /// <summary>
    /// Ports are numbered from 1, so default(PortNumber), which is 0, is not a named port. NONE is
    /// 8, not 0.
    /// </summary>
    public enum PortNumber
    {
        [Description("PortA")]
        PortA = 1,

        [Description("PortB")]
        PortB = 2,
        [Description("ExPortA")]
        ExPortA = 3,
        [Description("ExPortB")]
        ExPortB = 4,
        [Description("ExPortC")]
        ExPortC = 5,
        [Description("ExPortD")]
        ExPortD = 6,
        [Description("ExPortE")]
        ExPortE = 7,
        [Description("None")]
        NONE = 8

    }

    /// <summary>
    /// Descriptions hold the firmware version text, and member names are that text with the dots
    /// removed.
    /// </summary>
    public enum C2EPR_FW_Version
    {
        [Description("S.116_R.0.0.1")]
        S116_R0001,
        [Description("S.211_R.0.0.1")]
        S211_R0001,
        [Description("Not Set")]
        Not_Set
    }

    /// <summary>
    /// Values are explicit, from Host = 0 to Other = 2.
    /// </summary>
    public enum TBTDeviceType
    {
        Host = 0,
        Device = 1,
        Other = 2
    };

    /// <summary>
    /// Unknown is unnumbered and follows Bus_Powered, so its value is 2.
    /// </summary>
    public enum TBTPoweredtype
    {
        [Description("Self Powered")]
        Self_Powered = 0,
        [Description("Bus Powered")]
        Bus_Powered = 1,
        [Description("Unknown")]
        Unknown
    };

    public enum TBTVersion
    {
        TBT_3 = 0,
        TBT_4 = 1
    };

    /// <summary>
    /// EnumMember values are the strings Newtonsoft.Json writes and reads when a
    /// StringEnumConverter is used. They differ in capitalisation from the Description texts shown
    /// in the UI, so the two must not be swapped.
    /// </summary>
    public enum TestChargerType
    {
        [Description("Unknown")]
        [EnumMember(Value = "Unknown")]
        Unknown,

        [Description("Time based charging")]
        [EnumMember(Value = "Time based Charging")]
        Time_based_charging,

        [Description("Current based charging")]
        [EnumMember(Value = "Current based Charging")]
        Current_based_charging,

        [Description("SoC based charging")]
        [EnumMember(Value = "SoC based Charging")]
        SoC_based_charging,

        [Description("Temperature based charging")]
        [EnumMember(Value = "Temperature based Charging")]
        Temperature_based_charging,

        [Description("Time based discharging")]
        [EnumMember(Value = "Time based Discharging")]
        Time_based_discharging,

        [Description("Current based discharging")]
        [EnumMember(Value = "Current based Discharging")]
        Current_based_discharging,

        [Description("SoC based discharging")]
        [EnumMember(Value = "SoC based Discharging")]
        SoC_based_discharging,

        [Description("Temperature based discharging")]
        [EnumMember(Value = "Temperature based Discharging")]
        Temperature_based_discharging
    }

    public enum SignalPlotZoomOptions
    {
        Horizontal,
        Vert_Scale,
        Vert_Pan
    }

    /// <summary>
    /// Same members and order as RefType, but the two are separate types. A value of one needs an
    /// explicit cast to become the other.
    /// </summary>
    public enum ReferenceType
    {
        ABSOLUTE,
        PERCENTAGE,
    };

    public enum RefType
    {
        ABSOLUTE,
        PERCENTAGE,
    };

    /// <summary>
    /// ERROR is 0, so an unset RD value reads as ERROR.
    /// </summary>
    public enum RD
    {
        ERROR,
        RDN,
        RDP,
        NEUTRAL
    };

    /// <summary>
    /// NOTDEFINED covers the case where the answer is not known.
    /// </summary>
    public enum DMoreThan3A
    {
        YES,
        NO,
        NOTDEFINED
    }

    public enum SignalActivity
    {
        ZOOM_IN,
        ZOOM_OUT,
        PAN,
        FIT,
        UNDO,
        MOVE,
        SCREEN_SHOT,
        UpdateMarkerH,
        UpdateMarkerV,
        NONE
    };

    /// <summary>
    /// Members have implicit positional values. The CS_, PC_, RG_ and TC_ prefixes group keys but
    /// do not affect the numbers, so inserting a key shifts every later value.
    /// </summary>
    public enum PropertyItem
    {
        CS_LicenseList,
        CS_C2IpAddress,
        CS_C2PortNumber,
        CS_TesterStatus,
        CS_FirmwareVersion,
        CS_SerialNumber,
        CS_IPConfigType,
        CS_IPAddressHistory,
        CS_EloadVersion,

        PC_TestCable_P1,
        PC_PortInfoSource_P1,
        PC_DutType_P1,
        PC_VifFilePath_P1,

        PC_DutType_P2,
        PC_TestCable_P2,
        PC_PortInfoSource_P2,
        PC_VifFilePath_P2,

        PC_IsCompliaceMode,
        PC_VifFileName,
        PC_ProductCapabilityProps,

        MW_RunState,

        RG_ReportSaveLocation,
        RG_Manufacturer,
        RG_Model_Number,
        RG_Serial_Number,
        RG_Test_Lab,
        RG_Test_Engineer,
        RG_Remarks,
        RG_ReportPath,

        TC_PD3_Configuration,
        TC_Functional_Configuration,
        TC_DP_Alt_Configuration,
        TC_QC3_Configuration,
        TC_QC4_Configuration,
        TC_SPT_Configuration,
        TC_TBT_Configuration,
        TC_Certification,
        TC_Deterministic_Configuration,
        TC_PD2_Configuration,
        TC_CB_Configuration,
        TC_BC_1_2_Configuration,
        TC_MFI_Charger_Configuration,
        TC_PDM_Configuration,
        TC_USBPDFunc_Configuration,
        C2_CalibrationData,
        C2TesterStatus,
        C2_Common_TestConfiguration,

        UnKnown,

        SOURCETYPE,

        LANE0_FILE,
        CC_LINE_CHANNEL,
        REPORT_DUT_MANUFACTURER,
        REPORT_DUT_MODEL_NUM,
        REPORT_DUT_SERIAL_NUM,
        REPORT_TEST_LAB,
        REPORT_TEST_ENGINEER,
        REPORT_TEST_REMARKS,
        SELECT_RX_MASK_TEST,
        SUPPLY_INPUT_VOLTAGE,
        UUT_RX_MASK_SELECTION,
        UUT_TYPE,

        SELECT_VBUS_SOURCE,
        SELECT_TX_MASK_TEST,
        VALIDATE_RP,
        FUNCTIONAL_TEST_DELAY_SEC,
        PPS_VOLT_INC_STEPS,
        PROP_NOISEFLOOR_SELECTION,
        PROP_NOISEFLOOR_VALUE,
        SELECT_TEST_ON,
        ROOM_TEMP,
        ETHERNET_BUFFER_SIZE,
        CC_C2_CONFIG,
        CC_CONFIG_SEND_MESSAGE,
        CC_IR_DROP_CALIBRATION,
        CC_CONFIG_REQUEST_MESSAGE,
        CC_FIVE_PORT_CONFIG,
        ProjectName,
        DEBUG_LOG_RAW_LSADC_DATA,
        DEBUG_LOG_CC_LINE_DATA,
        HSADC_OFFSET_POS,
        HSADC_OFFSET_NEG,

        GRD_CAL_METHOD,

        ISADMINMODE,
        EnableMISCAssertions,
        ControllerSelfTestReRunCount,
        ISGEN2DEFVALUE,
        IS_SAVE_CSV,
        APP_MODE,
        PDMSWImplementation,
        PDMStramerControl,
        C2EPR_BB_FW,
        C2EPR_PPS_FW,
        C2EPR_Eload_FW,
        ITERATION_COUNT,
        TBT_Self_Test,

        TEMPERATURE_LOG,

        TEMPERATURE_LOG_DURATION,

        ISHTMLREPORT_FORMAT,
        EnableAllAssertions,

        DEBUG_SAVE_RAW_LSADC_DATA,

        DEBUG_SAVE_RAW_HSADC_DATA,
        DEBUG_SAVE_RAW_CCLINE_DATA
    }

    /// <summary>
    /// Type tags used alongside PropertyItem keys. DIRECTORY_PATH, FILE_PATH and CONTROL are
    /// distinct from STRING and OBJECT even when the stored data looks alike.
    /// </summary>
    public enum PropertyType
    {
        INT,
        BOOL,
        DOUBLE,
        FLOAT,
        STRING,
        OBJECT,
        DIRECTORY_PATH,
        FILE_PATH,
        CONTROL
    }

    public enum VifValueSource
    {
        VifFileInput,
        DeviceReturnedInput
    }

    /// <summary>
    /// Unlike PDM_TestConditions, this enum starts at 0 with REV2_SRC and uses a different member
    /// order. The two must not be cast between each other.
    /// </summary>
    public enum TestCondition
    {
        REV2_SRC,
        REV2_SNK,
        REV3_CHKD_SRC,
        REV3_CHKD_SNK,
        REV3_UNCHKD_SRC,
        REV3_UNCHKD_SNK,
        REV2_VCMIN_END,
        REV2_VCMID_END,
        REV2_VCMAX_END,
        REV3_VCMIN_END,
        REV3_VCMID_END,
        REV3_VCMAX_END,
        NONE
    }

    /// <summary>
    /// Numbering starts at 1, so Rev2Src is 1 and Rev3ChkdSrcEPRVAC is 21. None follows as 22, and
    /// its Description is an empty string.
    /// </summary>
    [Serializable]
    public enum PDM_TestConditions
    {
        [Description("Rev2Src")]
        Rev2Src = 1,
        [Description("Rev2Snk")]
        Rev2Snk,
        [Description("Rev2VcMinEnd")]
        Rev2VcMinEnd,
        [Description("Rev2VcMidEnd")]
        Rev2VcMidEnd,
        [Description("Rev2VcMaxEnd")]
        Rev2VcMaxEnd,
        [Description("Rev3ChkdSrc")]
        Rev3ChkdSrc,
        [Description("Rev3ChkdSnk")]
        Rev3ChkdSnk,
        [Description("Rev3UnchkdSrc")]
        Rev3UnchkdSrc,
        [Description("Rev3UnchkdSnk")]
        Rev3UnchkdSnk,
        [Description("Rev3VcMinEnd")]
        Rev3VcMinEnd,
        [Description("Rev3VcMidEnd")]
        Rev3VcMidEnd,
        [Description("Rev3VcMaxEnd")]
        Rev3VcMaxEnd,
        [Description("Rev3ChkdSrc5VAC")]
        Rev3ChkdSrc5VAC,
        [Description("Rev3ChkdSrc5VDC")]
        Rev3ChkdSrc5VDC,
        [Description("Rev3ChkdSrcHiVAC")]
        Rev3ChkdSrcHiVAC,
        [Description("Rev3ChkdSrcHiVDC")]
        Rev3ChkdSrcHiVDC,
        [Description("Rev3ChkdSnk5V")]
        Rev3ChkdSnk5V,
        [Description("Rev3ChkdSnkHiV")]
        Rev3ChkdSnkHiV,
        [Description("Rev3ChkdSnkEPR")]
        Rev3ChkdSnkEPR,
        [Description("Rev3ChkdSrcEPRVDC")]
        Rev3ChkdSrcEPRVDC,
        [Description("Rev3ChkdSrcEPRVAC")]
        Rev3ChkdSrcEPRVAC,
        [Description("")]
        None
    };

    /// <summary>
    /// Firmware header and raw data alternate per port. P1 takes values 0 and 1, and P2 takes 2 and
    /// 3.
    /// </summary>
    public enum PacketDataFileRaWData
    {
        P1FWHeader,
        P1RawData,
        P2FWHeader,
        P2RawData
    }

    /// <summary>
    /// Each licence option is a separate power of two, so a licence word can hold several options
    /// ORed together. New options must take an unused bit, or they will collide with existing ones.
    /// </summary>
    public enum VDPWR_hardwareLicense
    {
        /// <summary>
        /// C2_Module is bit 0 (1) and EPR_Test is bit 1 (2). Functional tests start at bit 13
        /// (8192).
        /// </summary>
        [Description("SPR - 100W")]
        C2_Module = 1 << 0,
        [Description("EPR - 240W")]
        EPR_Test = 1 << 1,

        [Description("USB-C Functional Tests")]
        Func_Test = 1 << 13,

        [Description("IEC 62368-1 Conformance")]
        IEC_Test = 1 << 16,
        [Description("IEC 62680-1-3/IEC 62368-1 Conformance")]
        IEC_62680_Conformity = 1 << 17,

        [Description("USB-PD-functionality")]
        USB_PD_functionality = 1 << 19,
        /// <summary>
        /// NONE is 1 &lt;&lt; 19 plus 1, which is 524289.
        /// </summary>
        NONE = (1 << 19) + 1
    }

    public enum PanelType
    {
        PRE_REQUISITE,
        INSTRUMENT,
        TEST_CONDITION,
        TEST_SELECTION,
        CUSTOM,
        PROPERTIES,
        LIMITS,
        OPTIONS,
        TRIGGER,
        RUN,
        RESULT,
        EXPORT,
        REPORT,
        CUSTOM_RESULTS,
        SEARCH
    };

    /// <summary>
    /// Four_Port is 3, not 4. The numeric value is a sequence index, not the number of ports.
    /// </summary>
    public enum PortCount
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Single Port")]
        Single_Port = 1,
        [Description("Two Port")]
        Two_Port = 2,
        [Description("Four Port")]
        Four_Port = 3
    }
    /// <summary>
    /// Here the index is zero-based: _1_port is 0 and _2_port is 1. This differs from PortCount,
    /// where Single_Port is 1.
    /// </summary>
    public enum QC3PortEnum
    {
        [Description("Single_Port")]
        _1_port = 0,
        [Description("Two_Port")]
        _2_port = 1,
        [Description("Unknown")]
        Unknown = 2
    }
    /// <summary>
    /// Not_Set is last, so the default value is QC4.
    /// </summary>
    public enum QC4DUTTypeEnum
    {
        QC4,
        QC4Plus,
        QC5,
        Not_Set
    }

    /// <summary>
    /// Unknown is 2 and the default value is Non_PD_Mode.
    /// </summary>
    public enum QCDUTSuppots
    {
        [Description("Non-PD")]
        Non_PD_Mode = 0,
        [Description("PD")]
        PD_Mode = 1,
        [Description("Unknown")]
        Unknown = 2
    }

    public enum QCDUTtype
    {
        [Description("Power_Adaptor")]
        Power_Adaptor = 0,
        [Description("Power_bank")]
        Power_bank = 1,
        [Description("Car_Charger")]
        Car_Charger = 2,
        Unknown = 3
    }

    public enum QCConnectorTypeCableType
    {
        [Description("Spl_Emarker_Cable")]
        Spl_Emarker_Cable = 0,
        [Description("Standard_Cable")]
        Standard_Cable = 1,
        Others = 2
    }

    public enum QCconnectorType
    {
        [Description("TypeA_TypeC")]
        TypeA_TypeC = 0,
        [Description("TypeC_TypeC")]
        TypeC_TypeC = 1,
        Others = 2
    }

    /// <summary>
    /// NONE is -1 so that every real channel keeps its zero-based index starting at
    /// PORTA_VBUS_VOLTAGE = 0.
    /// </summary>
    [Serializable]
    public enum VDPWR_HSADC_Channel
    {
        NONE = -1,
        PORTA_VBUS_VOLTAGE = 0,
        PORTA_EXT_VBUS_SENSE_VOLTAGE,
        PORTA_VBUS_CURRENT,
        PORTA_CC1_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_CURRENT,
        PORTA_CC2_CURRENT,
        PORTA_Comparator
    };

    /// <summary>
    /// The LSADC channel order differs from the HSADC order. For example, VBUS current is 0 here
    /// but 2 in VDPWR_HSADC_Channel, so a channel number cannot be cast between the two enums.
    /// </summary>
    [Serializable]
    public enum VDPWR_LSADC_Channel
    {
        PORTA_VBUS_CURRENT = 0,
        PORTA_CC2_CURRENT,
        PORTA_CC1_CURRENT,
        PORTA_VBUS_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_VOLTAGE,
        PORTA_EXT_VBUS_SENSE_VOLTAGE,
        FREE_CHANNEL_2
    };


    /// <summary>
    /// Callback that receives one status update object at a time.
    /// </summary>
    public delegate void UpdateStatus(StatusObject statusObj);

    /// <summary>
    /// Message kinds raised toward the user interface, covering connection changes, new test
    /// results, logs and toasts.
    /// </summary>
    public enum UiMessageType
    {
        C2ConnectivityChange,
        C2TestCaseResultCreated,
        C2StatusLog,
        C2TestRunSummaryLog,
        C2ToastNotification
    }
    /// <summary>
    /// Each value packs two numbers into one byte: the first in the low five bits, the second times
    /// 32 in the top three bits. For example, S10_1 = 10 + 1*32 = 42, and S31_6 = 31 + 6*32 = 223.
    /// The first number can be at most 31 and the second at most 7.
    /// </summary>
    public enum SYNC
    {
        S1_2 = 65,
        S2_0 = 2,
        S2_2 = 66,
        S2_4 = 130,
        S2_5 = 162,
        S2_6 = 194,
        S4_0 = 4,
        S4_2 = 68,
        S4_4 = 132,
        S4_5 = 164,
        S4_6 = 196,
        S5_2 = 69,
        S5_5 = 165,
        S5_6 = 197,
        S6_2 = 70,
        S9_2 = 73,
        S9_5 = 169,
        S9_6 = 201,
        S10_0 = 10,
        S10_1 = 42,
        S10_2 = 74,
        S10_4 = 138,
        S10_5 = 170,
        S10_6 = 202,
        S11_5 = 171,
        S12_2 = 76,
        S13_5 = 173,
        S15_2 = 79,
        S16_2 = 80,
        S18_2 = 82,
        S19_5 = 179,
        S20_2 = 84,
        S21_0 = 21,
        S21_1 = 53,
        S21_2 = 85,
        S21_3 = 117,
        S21_4 = 149,
        S21_5 = 181,
        S21_6 = 213,
        S21_7 = 245,
        S22_0 = 22,
        S22_1 = 54,
        S22_2 = 86,
        S22_4 = 150,
        S22_5 = 182,
        S23_5 = 183,
        S25_5 = 185,
        S26_0 = 26,
        S26_1 = 58,
        S26_2 = 90,
        S26_4 = 154,
        S26_5 = 186,
        S27_5 = 187,
        S29_5 = 189,
        S31_0 = 31,
        S31_2 = 95,
        S31_4 = 159,
        S31_5 = 191,
        S31_6 = 223
    }

    /// <summary>
    /// Values are explicit and 12 is not assigned. ConnectionSetup_UpdateFirmware_sec is 13.
    /// </summary>
    public enum SpinnerDescriptionMapping
    {
        ConnectionSetup_Connect = 1,
        ConnectionSetup_ScanNetwork = 2,
        ProductCapability_Getcaps = 3,
        Options_FivePort_Check = 4,
        Options_CC_Apply = 5,
        Options_CC_Send = 6,
        ConnectionSetup_UpdateFirmware = 7,
        Options_IR_DROP_Calibrate = 8,
        ConnectionSetup_UpdateEloadFirmware = 9,
        DebugMode_FRAM_READ_WRITE = 10,
        ConnectionSetup_ControllerSelfTest = 11,
        ConnectionSetup_UpdateFirmware_sec = 13
    };

    /// <summary>
    /// Boot is 1 and Program is 2, so 0 matches neither mode.
    /// </summary>
    public enum Program_Mode_Selection
    {
        Boot = 1,
        Program = 2
    }
}
