using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2
{
    // Names the USB-PD Rev 2/3 tests use for values kept elsewhere: each maps onto the
    // enum member or LSADC channel number the rest of the module uses for the same thing.

    /// <summary>
    /// Action field of the EPR_Mode data object as the sink sees the source's replies:
    /// ENTER is the source's answer to Enter (Enter Acknowledged, 2), then Enter Succeeded (3).
    /// </summary>
    public enum EPRMessageActionSink
    {
        ENTER = 2,
        ENTER_SUCCEEDED = 3,
    }

    /// <summary>
    /// Data field of the EPR_Mode data object: 0 with Enter Acknowledged/Succeeded, else the
    /// Enter Failed reason (4 source unable to enter EPR mode, 5 EPR capable bit not set in PDO).
    /// </summary>
    public enum EPREnterDataObject
    {
        ENTER_SUCCEEDED = 0,
        SINK_UNABLE_ENTER_EPR = 4,
        EPR_CAPABLE_BIT_NOT_SET = 5,
    }

    /// <summary>Streamed data channels of the real-time interface (LSADC channel numbers).</summary>
    public static class ATE_RTInterface
    {
        public enum StreamDataTypes
        {
            IBUS_StreamedData = LSADC_Channel.PORTA_VBUS_CURRENT,
            VBUS_StreamedData = LSADC_Channel.PORTA_VBUS_VOLTAGE,
        }
    }

    /// <summary>VBUS current (drawn current) and VBUS voltage channels.</summary>
    public enum ChannelFlags
    {
        CCChannel = LSADC_Channel.PORTA_VBUS_CURRENT,
        VBUSChannel = LSADC_Channel.PORTA_VBUS_VOLTAGE,
    }

    /// <summary>Real-time channel numbers under the names the plots use.</summary>
    public static class chartname
    {
        public const int VBUS = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
        public const int CurrMon = (int)LSADC_Channel.PORTA_VBUS_CURRENT;
    }

    public static class VIChannel
    {
        public const int Voltage = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
    }

    public static class MeasurementType
    {
        public const int VoltageIn = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
        public const int CurrentIn = (int)LSADC_Channel.PORTA_VBUS_CURRENT;
    }

    public static class BoardMeasure
    {
        public const int VBUS_Measure = (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
    }

    /// <summary>Cable Plug bit of the message header (1: sent by a cable plug).</summary>
    public enum Cable_Plug
    {
        CablePlug = 1,
    }

    /// <summary>Message kinds compared with PDMessage.msgTypeSec.</summary>
    public static class CtrlMsgType
    {
        public const MsgTypeSec ENTER_EPR_MODE = MsgTypeSec.EPR_Mode_Enter;
        public const MsgTypeSec EXIT_EPR_MODE = MsgTypeSec.EPR_Mode_Exit;
    }

    public static class DataMessageType
    {
        public const MsgTypeSec EPR_Mode_Enter = MsgTypeSec.EPR_Mode_Enter;
        public const MsgTypeSec EPR_Source_Capablities = MsgTypeSec.EPR_Source_Capabilities;
        public const MsgTypeSec ExtendedMessage_Source_Cap_Extended = MsgTypeSec.SrcCap_Extended;
    }

    public enum CtrlmsgTypeSec
    {
        Not_Supported = MsgTypeSec.Not_Supported,
    }

    public enum ControlMessageTypeSec
    {
        FR_Swap = MsgType.FR_Swap,
    }

    public enum PDType_AMS_Msg_Signal_CtrlMsg
    {
        NewControlMessages = MsgTypeSec.PD3_newControlMessages,
    }

    public enum PDType_DataMessageType
    {
        PD3_DataMsg_SinkCaps = MsgType.SinkCap,
    }

    public static class Device_Speed
    {
        public const USB_SPEED USB4_Gen3 = USB_SPEED.USB4_GEN3;
    }

    /// <summary>Assertion ids the tester marks in the message list (InsertAssertionMessageListTimestamp).</summary>
    public enum AssertionMessageID : byte
    {
        NO_PS_RDY_MSG_ASSERTION = 1,
    }

    public enum SrcCap_Assertions : byte
    {
        SRC_CAP = 1,
    }

    public enum FW_Assertion : byte
    {
        ASM_VERIFY_MSG_SENT_TOTAL_COUNT = 1,
    }

    /// <summary>EPR_Mode data object fields checked with CheckPDOElement.</summary>
    public static class RecMsgStruct
    {
        public const PDOEnum Action = PDOEnum.EPR_ACTION;
        public const PDOEnum Data = PDOEnum.EPR_MODE_MSG_DATA;
        public const PDOEnum Object = PDOEnum.Object_Position;
    }

    public static class Msg_Spec_Rev
    {
        public const int Rev3 = 2;
    }

    public static class YesNoFlag
    {
        public const int No = 0;
    }

    public static class TCaseExecutionlVersion
    {
        public const SupportedPDMode PD2_0 = SupportedPDMode.PD2p0;
    }

    /// <summary>Header bit values (power role: 1 source/provider, 0 sink/consumer; data role: 1 DFP; VCONN: 1 enabled).</summary>
    public static class ExpectedPowerRole
    {
        public const int PMode_Consumer = 0;
        public const int PMode_Provider = 1;
    }

    public static class VIFDataRoleType
    {
        public const int DFP = 1;
    }

    public static class VIFDualRolePower
    {
        public const int DFP = 1;
    }

    public static class VIFVConnPowerSupport
    {
        public const int VconnDisabled = 0;
        public const int VconnEnabled = 1;
    }

    public static class PDAssertion
    {
        public static class AMSStatus
        {
            public const NorveVo.AMS_validation.AMSStatus Success = NorveVo.AMS_validation.AMSStatus.AMSComplete;
        }
    }

    /// <summary>Occurrence argument of GetDesiredAMS: 0 takes the first sequence found.</summary>
    public static class ExpValueType
    {
        public const int Any = 0;
    }

    public static class EPR_Mode_MessageID
    {
        public const MsgTypeSec Enter = MsgTypeSec.EPR_Mode_Enter;
    }

    /// <summary>Port A messages are built on plain SOP.</summary>
    public enum PortState
    {
        PORTA = SOP_TYPE.SOP,
    }

    /// <summary>Firmware test ids (SetTestId) of the EPR tests, in the order of the EPR test list.</summary>
    public enum TestId
    {
        Fail_by_wait_message = 29,
        snk_EPR_EntryFailed_SrcCap = 32,
    }

    public enum PD_TEST_ID
    {
        TEST_ID_152 = 152,
    }

    // Ids of the EPR source tests after SNK3_10 (33), in the order of the EPR test list.
    public enum PDCTestCases
    {
        EPR_PartnerRespondToOperativeVconn = 34,
    }

    public enum SrcInitEnum
    {
        DPRD_Request = 35,
    }

    public static class PSTestList
    {
        public const int TEST_PD_EPR_SRC3_15_DiscoverIdentityCounter_and_DiscoverIdentityTimer_check_for_SOP1 = 36;
    }

    /// <summary>Tester interrupt/assertion markers are decoded with msgTypeSec INTERRUPT_MSG and the check ID in msgID.</summary>
    public enum MessagesTypeSec
    {
        Interrupt_Postmark = MsgTypeSec.INTERRUPT_MSG,
    }

    /// <summary>Discover Identity and Request fields under the PDOEnum names the decoder fills.</summary>
    public static class VDMstruct
    {
        public const PDOEnum VendorID = PDOEnum.USB_Vendor_ID;
        public const PDOEnum Product_Type_UFP = PDOEnum.Product_Type_UFP_Cable;
    }

    public static class dataObjElement
    {
        public const PDOEnum ProductType_DFP = PDOEnum.Product_Type_DFP;
    }

    public static class e_SRC_CAP5A_Bit
    {
        public const PDOEnum MaxOperatingCurrent = PDOEnum.Max_Current;
    }
}
