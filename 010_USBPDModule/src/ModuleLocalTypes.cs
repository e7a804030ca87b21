// Other names the factories use for the test-case enum.
global using DEV_MESSAGE_TYPECEs = TestCaseHelper.ComplianceTestEnum;
global using TestCaseType = TestCaseHelper.ComplianceTestEnum;
global using TBT_TYPE = AppFrameWork.TBTVersion;
using AppFrameWork;

namespace USB_PDModule
{
    /// <summary>SVIDs a discovery answer names; PD3_0 is the USB PD SID (0xFF00) every PD port answers with.</summary>
    public enum SvidValue
    {
        PD3_0 = 0xFF00,
    }

    /// <summary>
    /// Secondary type of a DP_ALT_MODE packet in a DP AUX capture: a VDM command seen on SOP
    /// marks the start of a new flip.
    /// </summary>
    public enum VDMCommandTypeSOP
    {
        None = 0,
        VDMCommand = 1,
    }

    /// <summary>Test index a PDTestResult starts with: the port's initial role.</summary>
    public enum ETEST_PORT_CURRENT_ROLE
    {
        TEST_PORT_INIT_SNK = 0,
        TEST_PORT_INIT_SRC = 1,
    }

    /// <summary>Test index a PDTestResult starts with: the test category.</summary>
    public enum PDTestCategory
    {
        PHY_TEST = 0,
        INVALID_PKT_FR_TEST = 1,
    }

    /// <summary>Which edge of a message a delay is measured from.</summary>
    public enum DelayCompareTimeRef
    {
        STARTTIME = 0,
        STOPTIME = 1,
    }

    /// <summary>Port numbers as the tester counts them (port A is 1).</summary>
    public enum Port_Num
    {
        A = 1,
        B = 2,
    }

    /// <summary>CC-line message stream of a port, as GetMsgCount takes it.</summary>
    public enum CCLineIndex
    {
        ForPortA = 1,
        ForPortB = 2,
    }

    /// <summary>Spec revision field of the DUT's PD header (00b 1.0, 01b 2.0, 10b 3.0).</summary>
    public enum DEVICE_PD_REV_TYPES
    {
        PD_TYPE_10 = 0,
        PD_TYPE_20 = 1,
        PD_TYPE_30 = 2,
    }

    /// <summary>Data object type checked in the message sequence: Enter_USB data message.</summary>
    public enum ObjectRequestSec
    {
        NONE = 0,
        ENTERED_USB_DATA_TYPE = 8,
    }

    /// <summary>Extended message types sent by the PD3 tests, as MsgType values.</summary>
    public enum JE3MsgTypes
    {
        GetSourceCap = SelvaDex.MsgType.Get_Source_Cap,
        ManufacturerInfo = SelvaDex.MsgType.Manufacturer_Info,
    }

    /// <summary>Extended control message type (PD 3.1 table 6-55): EPR_Get_Source_Cap is 1.</summary>
    public enum EXTENDED_CONTROL_RspType
    {
        Get_Source_Cap = 1,
        Get_Sink_Cap = 2,
        KeepAlive = 3,
        KeepAlive_Ack = 4,
    }

    /// <summary>Secondary type of the PPS messages checked: the Alert data message (type 0x6).</summary>
    public enum PPS_Msg
    {
        ALERT = 6,
    }

    /// <summary>RT data channels the QC legacy tests read (LSADC channel numbers).</summary>
    public enum Measurands
    {
        VBUS = AppFrameWork.LSADC_Channel.PORTA_VBUS_VOLTAGE,
        IBUS = AppFrameWork.LSADC_Channel.PORTA_VBUS_CURRENT,
    }

    /// <summary>RT data channels the QC legacy 5 V tests read (LSADC channel numbers).</summary>
    public enum LSADC_CH
    {
        VBUS_5V = AppFrameWork.LSADC_Channel.PORTA_VBUS_VOLTAGE,
        CC1_5v = AppFrameWork.LSADC_Channel.PORTA_CC1_VOLTAGE,
        CC2_5v = AppFrameWork.LSADC_Channel.PORTA_CC2_VOLTAGE,
    }

    /// <summary>RT data channels of the PDO transition test: VBUS voltage and current sense.</summary>
    public enum ModuleData
    {
        chVS = AppFrameWork.LSADC_Channel.PORTA_VBUS_VOLTAGE,
        chIS = AppFrameWork.LSADC_Channel.PORTA_VBUS_CURRENT,
    }

    /// <summary>Capture index passed to UpdateTestDesc when no capture is linked.</summary>
    public enum testParamDisplayType
    {
        none = -1,
    }

    /// <summary>Test IDs the QC legacy tests hand to the tester with the rated current.</summary>
    public enum QCLegacy_TestCasessIDs
    {
        Qc_2_0_3_5_Load_A_and_Minimum_Power_Test = 1,
        Qc_2_0_9_0V = 2,
        Qc_2_0_12V = 3,
    }

    /// <summary>Texts the QC legacy tests put in a test description.</summary>
    public static class UserMessages
    {
        public const string UnableToCaptMsgs = "Unable to capture the messages";
    }

    /// <summary>VCONN load levels (A) of the DP alternate mode VCONN tests.</summary>
    public static class LoadingCurrentLevel
    {
        public const double dNoLoad = 0.0;
        public const double d1AMP = 1.0;
        public const double d1Point3AMP = 1.3;
        public const double d1Point4AMP = 1.4;
    }

    public static class GlobalConstants
    {
        public const double ConvSecsToMicroSecs = 1000000.0;
    }

    /// <summary>Bit masks of a 32-bit PDO/RDO (B24_22 is bits 24..22).</summary>
    public static class PDOConst
    {
        public const uint B5 = 0x00000020;
        public const uint B10_8 = 0x00000700;
        public const uint B12_B11 = 0x00001800;
        public const uint B23_20 = 0x00F00000;
        public const uint B24_20 = 0x01F00000;
        public const uint B24_22 = 0x01C00000;
        public const uint B25_16 = 0x03FF0000;
        public const uint B29_20 = 0x3FF00000;
        public const uint B29_22 = 0x3FC00000;
        public const uint B31 = 0x80000000;
        public const uint B31_30 = 0xC0000000;
    }

    /// <summary>Port argument of GetMsgCount for the PD message stream (port A).</summary>
    public static class MsgWaitType
    {
        public const int eMsg_Pkt = 1;
    }

    public static class MsgTypeSearch
    {
        public const int GenericMsg = 1;
    }

    /// <summary>Expected-packet-count argument meaning "no wait for a timeout".</summary>
    public static class TIMEOUT_TYPE
    {
        public const int No_Timeout = 0;
    }

    /// <summary>Request fields read by the PD3 tests, as PDOEnum values: the object position of the RDO.</summary>
    public enum PPOStatus
    {
        Source_PDO_Position_Reported_in_Object_Position = SelvaDex.PDOEnum.Object_Position,
    }

    /// <summary>Port argument of the multi-port helpers (port A is 1).</summary>
    public static class TbtPortType
    {
        public const int PortA = 1;
        public const int PortB = 2;
    }

    /// <summary>Argon TBT case numbers, as ComplianceTestEnum values.</summary>
    public enum TBT_Argon_CaseType
    {
        TBT_2_9_Power_Capacity_Host_with_Non_TBT = TestCaseHelper.ComplianceTestEnum.TBT_2_9_TBT_Load_Test_and_Steady_State_Power_Draw_Host_with_Non_TBT_Device,
    }

    /// <summary>
    /// A supported/not-supported bit of a DUT's PD packet. The names are Status's for the same
    /// values, because callers compare the two by member name.
    /// </summary>
    public enum UUT_IsSupported
    {
        NO = 0,
        YES = 1,
    }

    // Port-count limits the TBT, multi-port, QC and report code compares ModuleHelper.TbtPortNo and
    // QcLegPortCount with: PortCount values under the names those callers use.
    public static class TbtPort
    {
        public const PortCount PortB = PortCount.Two_Port;
        public const PortCount PortB_ComplianceReceptacleOff = PortCount.Two_Port;
    }

    public static class USBCTBTPortNumber
    {
        public const PortCount PORT_2 = PortCount.Two_Port;
    }

    public static class TbtPortsSelection
    {
        public const PortCount Dual_port_A_B = PortCount.Two_Port;
    }

    public static class TbtPortno
    {
        public const PortCount PortA = PortCount.Single_Port;
    }

    public static class TbtHostCC1_PortType
    {
        public const PortCount PortAB = PortCount.Two_Port;
    }

    public static class TBTPortNo
    {
        public const PortCount PORT_3 = PortCount.Four_Port;
    }

    public static class USB_PD_TestBench_Ports
    {
        public const PortCount TestPort3 = PortCount.Four_Port;
    }

    public static class LegacyPortCnt
    {
        public const PortCount Dual_Port = PortCount.Dual;
    }

    public static class MaxPorts
    {
        public const PortCount Two = PortCount.Dual;
    }

    // QC legacy DUT kinds compared with ModuleHelper.QCDutType.
    public static class QualcommType
    {
        public const QCLegacy_DUT_Type QC2_x = QCLegacy_DUT_Type.QC2;
    }

    public static class QC_DevType
    {
        public const QCLegacy_DUT_Type QC2_0 = QCLegacy_DUT_Type.QC2;
    }

    public static class QCDeviceType
    {
        public const QCLegacy_DUT_Type QC_2_0 = QCLegacy_DUT_Type.QC2;
    }

    // RT data sources of GRLRTDataManager.GetAverageValue: VBUS voltage (power supply) and current (load).
    public static class RTDataType
    {
        public const RTDeviceType RTDataType_VBUS_Value = RTDeviceType.PowerSupply;
        public const RTDeviceType VOLTAGE = RTDeviceType.PowerSupply;
        public const RTDeviceType RTDataType_VBUS_Current = RTDeviceType.ElectronicLoad;
        public const RTDeviceType CURRENT = RTDeviceType.ElectronicLoad;
    }
}

namespace USB_PDModule.TBT
{
    public static class TbtPortNum
    {
        public const PortCount TwoPort = PortCount.Two_Port;
    }
}
