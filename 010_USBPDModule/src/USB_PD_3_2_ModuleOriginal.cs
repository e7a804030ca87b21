/*
 * Declares enumerations and one struct shared across the USB PD module. They cover configuration
 * and signal selectors, decoding states and K-code symbols, eye-diagram crossing levels,
 * instrument channels and ports, validation step markers, and the names of Vendor Info File
 * fields. Several enums set explicit values so that numeric casts line up. PDVendorInfoFields
 * gives most members a Description that names the kind of value the field holds, and START and
 * STOP members bracket its groups.
 */
using System;
using System.ComponentModel;

using DPAuxDecoder;

using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live;
using Flir.Atlas.Live.Discovery;
using CalibLibrary;

using System.Xml.Schema;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;


///////////Remote tester

using Microsoft.Win32;



using PelvoTec;



using Brivatra.Report.SignLib;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf.IO;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel;
using NorveVo;


namespace USB_PDModule
{
    /// <summary>
    /// Numbered 0 to 7 explicitly, so the values stay fixed even if members are reordered; NONE
    /// takes the last value, 7.
    /// </summary>
    public enum PDC_Setting
    {
        VDM_CONFIG = 0,
        SOURCE_CONFIG = 1,
        SINK_CONFIG = 2,
        VDM_SOURCE = 3,
        VDM_SINK = 4,
        VDM_SOURCE_SINK = 5,
        CABLE_EMULATION = 6,
        NONE = 7
    }

    /// <summary>
    /// Source Type
    /// </summary>
    public enum SourceType
    {
        //Live Data
        LIVE,

        //Offline Data
        OFFLINE
    }

    /// <summary>
    /// Selects which measured signal a caller works on: the CC line, VBUS or the load current.
    /// </summary>
    public enum PDSignalBus
    {
        CCLine,
        VBus,
        ILoad
    }

    /// <summary>
    /// HALF_BIT is 0 and FULL_BIT is 1, while UNKNOWN is set to 3, so the value 2 has no name and a
    /// cast from 2 yields an unnamed BitValue.
    /// </summary>
    public enum BitValue
    {
        HALF_BIT,
        FULL_BIT,
        UNKNOWN = 3
    }

    /// <summary>
    /// Same layout as BitValue: CONTROL 0, DATA 1, INVALID 3, with 2 left unnamed.
    /// </summary>
    public enum DataState
    {
        CONTROL,//Within Data Control Code
        DATA,//Within Data Block
        INVALID = 3
    }

    /// <summary>
    /// The named values are five-bit line symbols from USB PD 4b5b coding, all below 0x20; UNKNOWN
    /// is 0, which none of the named codes uses.
    /// </summary>
    public enum PD_K_CODES
    {
        UNKNOWN = 0x00,
        SYNC1 = 0x18,
        SYNC2 = 0x11,
        RST1 = 0x07,
        RST2 = 0x19,
        EOP = 0x0D,
        SYNC3 = 0x06
    }

    /// <summary>
    /// Symbol Position 
    /// </summary>
    public enum SymbolPosition
    {
        /// <summary>
        /// START is 0, END 1 and INTERMEDIATE 2, in declaration order.
        /// </summary>
        START,
        END,
        INTERMEDIATE

    }

    /// <summary>
    /// Offsets from the mid crossing level, in 10 mV steps up to 50 mV, alternating plus and minus;
    /// the Description text gives each level in readable form.
    /// </summary>
    public enum EyeCrossPoint
    {
        [Description("Mid Crossing Level")]
        CrossPt_Mid,
        [Description("Mid Crossing Level + 10mV")]
        CrossPt_Mid_P10mV,
        [Description("Mid Crossing Level - 10mV")]
        CrossPt_Mid_M10mV,
        [Description("Mid Crossing Level + 20mV")]
        CrossPt_Mid_P20mV,
        [Description("Mid Crossing Level - 20mV")]
        CrossPt_Mid_M20mV,
        [Description("Mid Crossing Level + 30mV")]
        CrossPt_Mid_P30mV,
        [Description("Mid Crossing Level - 30mV")]
        CrossPt_Mid_M30mV,
        [Description("Mid Crossing Level + 40mV")]
        CrossPt_Mid_P40mV,
        [Description("Mid Crossing Level - 40mV")]
        CrossPt_Mid_M40mV,
        [Description("Mid Crossing Level + 50mV")]
        CrossPt_Mid_P50mV,
        [Description("Mid Crossing Level - 50mV")]
        CrossPt_Mid_M50mV,
        /// <summary>
        /// Follows the ten offsets and the mid level, so it takes the value 11.
        /// </summary>
        UNKNOWN,
        /// <summary>
        /// An alias rather than a new level: it shares value 0 with CrossPt_Mid, so comparisons
        /// treat the two names as equal, and ToString on that value may return either name.
        /// </summary>
        Cross_Point_2_dby2 = CrossPt_Mid
    }

    /// <summary>
    /// Whether the device under test sources power, sinks it, or does neither.
    /// </summary>
    public enum DUTPowerRole
    {
        DUT_Sourcing_Power,
        DUT_Sinking_Power,
        DUT_Power_Neutral
    }

    /// <summary>
    /// Holds a start and an end position as doubles, so positions can be fractional; a default
    /// EndPoints has both set to 0.
    /// </summary>
    public struct EndPoints
    {
        public double startindex;
        public double endindex;
    }

    /// <summary>
    /// REQUEST 0, REPLY 1, and NONE 2 for a command given neither direction.
    /// </summary>
    public enum CommandDirection
    {
        REQUEST,
        REPLY,
        NONE
    }
    public enum RxTestEnum
    {
        BusIdleTest_NoNoise,
        BusIdleTest_600KHz,
        GroupNoiseTest
    }
    /// <summary>
    /// Assert1 starts at 0, so AssertN has the value N−1 and None is 10; for example,
    /// (int)AssertId.Assert5 is 4.
    /// </summary>
    public enum AssertId
    {
        Assert1 = 0,
        Assert2,
        Assert3,
        Assert4,
        Assert5,
        Assert6,
        Assert7,
        Assert8,
        Assert9,
        Assert10,
        None
    }
    /// <summary>
    /// CH1 to Ch4 are 0 to 3, followed by SCALED_VBUS 4 and SCALED_ILOAD 5; the names mix case, and
    /// Enum.Parse is case-sensitive by default, so a name must be spelled exactly.
    /// </summary>
    public enum ScopeChannel
    {
        CH1, CH2, Ch3, Ch4,
        SCALED_VBUS, SCALED_ILOAD
    }
    /// <summary>
    /// Selects a current probe type; values run 0 to 5 in the listed order.
    /// </summary>
    public enum RNS_Current_Probe_List
    {
        ZC10,
        ZC20,
        ZC30,
        ZD01A100,
        ZD01A1000,
        ZZ80
    }

    /// <summary>
    /// PUT_R 0, PUT_C 1, PUT_V 2.
    /// </summary>
    public enum PUTStatus
    {
        PUT_R,
        PUT_C,
        PUT_V
    }
    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly, as are EloadPort and
    /// FinalListIndex.
    /// </summary>
    enum Port
    {
        portA,
        portB
    }
    /// <summary>
    /// Numbered from 1, so default(EloadPort), which is 0, names no port; port A takes 1 and 2 and
    /// port B takes 3 and 4, each split into VBUS and VCONN.
    /// </summary>
    enum EloadPort
    {
        portA_VBUS = 1,
        portA_VCONN = 2,
        portB_VBUS = 3,
        portB_VCONN = 4
    }
    /// <summary>
    /// Values 0 to 10 follow declaration order, so each member can stand for a position in a list
    /// of eleven entries.
    /// </summary>
    enum FinalListIndex
    {
        VOLTAGE,
        SETCURRENT,
        OBCURRENT,
        IRVOLTAGESET,
        IRCURRENTSET,
        PA_CURRENT,
        PB_CURRENT,
        PA_VOLTAGE,
        PB_VOLTAGE,
        PA_PB_VOLTAGE,
        IMP_DIFF
    }

    /// <summary>
    /// MIN 0, MAX 1, AVG 2 and NONE 3, selecting which statistic a voltage check uses.
    /// </summary>
    public enum Functional_Volt_Validation
    {
        MIN,
        MAX,
        AVG,
        NONE
    }
    /// <summary>
    /// DEFAULT_IP 0, DYNAMIC_IP 1, STATIC_IP 2.
    /// </summary>
    public enum IPAddressCFG
    {
        DEFAULT_IP,
        DYNAMIC_IP,
        STATIC_IP
    }

    /// <summary>
    /// Classifies a decoded symbol as a data code, a K-code (see PD_K_CODES) or an error.
    /// </summary>
    public enum PDSymbType
    {
        D_CODE,
        K_CODE,
        ERROR
    }

    /// <summary>
    /// Vendor info item names numbered from 0 in declaration order. They are separate from
    /// PDVendorInfoFields and their values do not match there: Model_Part_Number is 2 here, but
    /// MODEL_PART_NUMBER is 3 in that enum.
    /// </summary>
    public enum PDVendorInfo
    {
        UUT_Device_Type,
        Vendor_Name,
        Model_Part_Number,
        Product_Revision,
        TID,
        VIF_Product_Type,
        Port_Label,
        Connector_type,
        USB_PD_Support,
        Type_C_State_Machine,
        Port_Battery_powered,
        BC_1_2_Support,
        Type_C,
        PD_Specification_Revision,
        SOP_Capable,
        SOP_P_Capable,
        SOP_PP_Capable,
        SOP_P_Debug_Capable,
        SOP_PP_Debug_Capable,
        Manufacturer_Info_Supported_Port,
        Manufacturer_Info_VID_Port,
        Manufacturer_Info_PID_Port,
        NO_Fixed_Batteries,
        NO_Swappable_Batteries,
        USB_Comms_Capable,
        DR_Swap_To_DFP_Supported,
        DR_Swap_To_UFP_Supported,
        Externally_Powered,
        VCONN_Swap_To_On_Supported,
        VCONN_Swap_To_Off_Supported,
        Responds_To_Discov,
        Attempts_Discov,
        Chunking_Implemented_SOP,
        Unchunked_Extended_Messages_Supported,
        Security_Msgs_Supported_SOP,
        Accepts_PR_Swap_As_Src,
        Accepts_PR_Swap_As_Snk,
        Requests_PR_Swap_As_Src,
        Requests_PR_Swap_As_Snk,
        Structured_VDM_Version,
        XID,
        Data_Capable_as_USB_Host,
        Data_Capable_as_USB_Device,
        Product_Type,
        Product_Type_UFP_SOP,
        Product_Type_DFP_SOP,
        Modal_Operation_Supported,
        USB_VID,
        PID,
        bcdDevice,
        Cable_HW_Vers,
        Cable_FW_Vers,
        Type_C_to_Type_A_B_C,
        Type_C_to_Plug_Receptacle,
        Cable_Latency,
        Cable_Termination_Type,
        Cable_SSTX1_Dir_Support,
        Cable_SSTX2_Dir_Support,
        Cable_SSRX1_Dir_Support,
        Cable_SSRX2_Dir_Support,
        Cable_VBUS_Current,
        VBUS_through_cable,
        Cable_SOP_PP_controller,
        Cable_Superspeed_Support,
        Type_C_Implements_Try_SRC,
        Type_C_Implements_Try_SNK,
        RP_Value,
        Type_C_Supports_VCONN_Powered_Accessory,
        Type_C_Is_VCONN_Powered_Accessory,
        Type_C_Is_Debug_Target_SRC,
        Type_C_Is_Debug_Target_SNK,
        Type_C_Is_Alt_Mode_Controller,
        Type_C_Pwr_Src,
        Type_C_Port_On_Hub,
        Type_C_Supports_Audio_Accessory,
        Captive_Cable, 
        Type_C_Src_VCONN,
        Type_C_Host_Speed,
        Type_C_Device_Speed,
        PD_Power_as_Source,
        USB_Suspend_May_Be_Cleared,
        Sends_Pings,
        Num_Src_PDOs,
        PD_Power_as_Sink,
        No_USB_Suspend_May_Be_Set,
        GiveBack_May_Be_Set,
        Higher_Capability_Set,
        Num_Snk_PDOs

    }

    /// <summary>
    /// Fields for alternate mode adapters kept in their own enum, valued 0 to 9.
    /// </summary>
    public enum PDVendorInfoAMA
    {
        AMA_HW_Vers,
        AMA_FW_Vers,
        AMA_SSTX1_Dir_Support,
        AMA_SSTX2_Dir_Support,
        AMA_SSRX1_Dir_Support,
        AMA_SSRX2_Dir_Support,
        AMA_VCONN_power,
        AMA_VCONN_reqd,
        AMA_VBUS_reqd,
        AMA_Superspeed_Support
    }

    /// <summary>
    /// Members between each START and STOP marker form one group: general, source, power, sink and
    /// Type-C. The markers carry no Description. Every other member's Description names its value
    /// kind, such as String, Integer, Yes_No, Hexa or Double, and the two product-type fields carry
    /// their own labels.
    /// </summary>
    public enum PDVendorInfoFields
    {
        VIF_GENERAL_START,
        [Description("String")]
        VENDOR_NAME,
        [Description("Integer")]
        VIF_PRODUCT_TYPE,
        [Description("String")]
        MODEL_PART_NUMBER,
        [Description("String")]
        PRODUCT_REVISION,
        [Description("Integer")]
        TID,
        [Description("String")]
        PORT_LABEL,
        [Description("Integer")]
        CONNECTOR_TYPE,
        [Description("Yes_No")]
        USB_PD_SUPPORT,
        [Description("Integer")]
        PD_PORT_TYPE,
        [Description("Hexa")]
        MANUFACTURER_INFO_PID_PORT,
        [Description("Integer")]
        STRUCTURED_VDM_VERSION,
        [Description("Integer")]
        TYPE_C_STATE_MACHINE,
        [Description("Yes_No")]
        PORT_BATTERY_POWERED,
        [Description("Integer")]
        BC_1_2_SUPPORT,
        [Description("String")]
        BC_1_2_CHARGING_PORT_TYPE,
        [Description("Integer")]
        PD_SPECIFICATION_REVISION,
        [Description("Yes_No")]
        SOP_CAPABLE,
        [Description("Yes_No")]
        SOP_P_CAPABLE,
        [Description("Yes_No")]
        SOP_PP_CAPABLE,
        [Description("Yes_No")]
        SOP_P_DEBUG_CAPABLE,
        [Description("Yes_No")]
        SOP_PP_DEBUG_CAPABLE,
        [Description("Yes_No")]
        SECURITY_MSGS_SUPPORTED,
        [Description("Yes_No")]
        MANUFACTURER_INFO_SUPPORTED,
        [Description("Hexa")]
        MANUFACTURER_INFO_VID,
        [Description("Hexa")]
        MANUFACTURER_INFO_PID,
        [Description("Integer")]
        NUM_FIXED_BATTERIES,
        [Description("Integer")]
        NUM_SWAPPABLE_BATTERY_SLOTS,
        [Description("Yes_No")]
        USB_COMMS_CAPABLE,
        [Description("Yes_No")]
        DR_SWAP_TO_DFP_SUPPORTED,
        [Description("Yes_No")]
        DR_SWAP_TO_UFP_SUPPORTED,
        [Description("Yes_No")]
        UNCONSTRAINED_POWER,
        [Description("Yes_No")]
        VCONN_SWAP_TO_ON_SUPPORTED,
        [Description("Yes_No")]
        VCONN_SWAP_TO_OFF_SUPPORTED,
        [Description("Yes_No")]
        RESPONDS_TO_DISCOV_SOP_UFP,
        [Description("Yes_No")]
        RESPONDS_TO_DISCOV_SOP_DFP,
        [Description("Yes_No")]
        ATTEMPTS_DISCOV,
        [Description("Yes_No")]
        CHUNKING_IMPLEMENTED,
        [Description("Yes_No")]
        UNCHUNKED_EXTENDED_MESSAGES_SUPPORTED,
        [Description("VDM_PRODUCT_Type_UFP")]
        PRODUCT_TYPE_UFP,
        [Description("VDM_PRODUCT_Type_DFP")]
        PRODUCT_TYPE_DFP,
        [Description("Yes_No")]
        MODAL_OPERATION_SUPPORTED,
        [Description("Hexa")]
        USB_VID,
        [Description("Hexa")]
        PID,
        [Description("Hexa")]
        BCDDEVICE,
        [Description("Hexa")]
        XID,
        [Description("Yes_No")]
        DATA_CAPABLE_AS_USB_HOST,
        [Description("Yes_No")]
        DATA_CAPABLE_AS_USB_DEVICE,
        [Description("Integer")]
        PRODUCT_TYPE,
        [Description("Integer")]
        CABLE_HW_VERS,
        [Description("Integer")]
        CABLE_FW_VERS,
        [Description("Integer")]
        TYPE_C_TO_TYPE_A_B_C,
        [Description("Integer")]
        TYPE_C_TO_TYPE_C_CAPT_VDM_V2,
        [Description("Integer")]
        TYPE_C_TO_PLUG_RECEPTACLE,
        [Description("Integer")]
        CABLE_LATENCY,
        [Description("Integer")]
        CABLE_TERMINATION_TYPE,
        [Description("Yes_No")]
        VBUS_THROUGH_CABLE,
        [Description("Integer")]
        CABLE_VBUS_CURRENT,
        [Description("Yes_No")]
        CABLE_SOP_PP_CONTROLLER,
        [Description("Integer")]
        CABLE_SUPERSPEED_SUPPORT,
        [Description("Integer")]
        MAX_VBUS_VOLTAGE_VDM_V2,
        [Description("Yes_No")]
        ACCEPTS_PR_SWAP_AS_SRC,
        [Description("Yes_No")]
        ACCEPTS_PR_SWAP_AS_SNK,
        [Description("Yes_No")]
        REQUESTS_PR_SWAP_AS_SRC,
        [Description("Yes_No")]
        REQUESTS_PR_SWAP_AS_SNK,
        [Description("Yes_No")]
        FR_SWAP_SUPPORTED_AS_INITIAL_SINK,
        [Description("Integer")]
        AMA_FW_VERS,
        [Description("Integer")]
        AMA_HW_VERS,
        [Description("Yes_No")]
        AMA_SUPERSPEED_SUPPORT,
        [Description("Integer")]
        AMA_VBUS_REQD,
        [Description("Integer")]
        AMA_VCONN_POWER,
        [Description("Yes_No")]
        AMA_VCONN_REQD,
        [Description("Integer")]
        HOST_SPEED,
        [Description("Integer")]
        DEVICE_SPEED,
        [Description("Integer")]
        CABLE_NUM_SVIDS_MIN,
        [Description("Integer")]
        CABLE_NUM_SVIDS_MAX,
        [Description("Yes_No")]
        SVID_FIXED,
        [Description("Integer")]
        NUM_SVIDS_MIN,
        [Description("Integer")]
        NUM_SVIDS_MAX,
        /// <summary>
        /// Markers share the numeric sequence with the fields, so VIF_GENERAL_STOP is one more than
        /// NUM_SVIDS_MAX and VIF_SOURCE_START one more again.
        /// </summary>
        VIF_GENERAL_STOP,
        VIF_SOURCE_START,
        [Description("Integer")]
        PD_POWER_AS_SOURCE,
        [Description("Yes_No")]
        USB_SUSPEND_MAY_BE_CLEARED,
        [Description("Yes_No")]
        SENDS_PINGS,
        [Description("Yes_No")]
        FR_SWAP_SUPPORTED_AS_SOURCE,
        [Description("Yes_No")]
        PD_OC_PROTECTION,
        [Description("Yes_No")]
        PD_OCP_METHOD,
        [Description("Integer")]
        NUM_SRC_PDOS,
        VIF_SOURCE_STOP,
        VIF_POWER_START,
        /// <summary>
        /// Every entry in the power group is a Double, unlike the Integer and Yes_No kinds that
        /// dominate the other groups.
        /// </summary>
        [Description("Double")]
        SUPPLY_TYPE,
        [Description("Double")]
        PEAK_CURRENT,
        [Description("Double")]
        VOLTAGE,
        [Description("Double")]
        MAX_CURRENT,
        [Description("Double")]
        MIN_CURRENT,
        [Description("Double")]
        MAX_VOLTAGE,
        [Description("Double")]
        MIN_VOLTAGE,
        [Description("Double")]
        MAX_POWER,
        [Description("Double")]
        OP_POWER,
        [Description("Double")]
        OP_CURRENT,
        VIF_POWER_STOP,
        VIF_SINK_START,
        [Description("Integer")]
        PD_POWER_AS_SINK,
        [Description("Yes_No")]
        NO_USB_SUSPEND_MAY_BE_SET,
        [Description("Yes_No")]
        GIVEBACK_MAY_BE_SET,
        [Description("Yes_No")]
        HIGHER_CAPABILITY_SET,
        [Description("Integer")]
        FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE,
        [Description("Integer")]
        NUM_SNK_PDOS,
        VIF_SINK_STOP,
        VIF_TYPE_C_START,
        [Description("Yes_No")]
        TYPE_C_IMPLEMENTS_TRY_SRC,
        [Description("Yes_No")]
        TYPE_C_IMPLEMENTS_TRY_SNK,
        [Description("Integer")]
        RP_VALUE,
        [Description("Yes_No")]
        TYPE_C_IS_VCONN_POWERED_ACCESSORY,
        [Description("Yes_No")]
        TYPE_C_IS_DEBUG_TARGET_SRC,
        [Description("Yes_No")]
        TYPE_C_IS_DEBUG_TARGET_SNK,
        [Description("Yes_No")]
        TYPE_C_CAN_ACT_AS_HOST,
        [Description("Yes_No")]
        TYPE_C_CAN_ACT_AS_DEVICE,
        [Description("Yes_No")]
        TYPE_C_IS_ALT_MODE_CONTROLLER,
        [Description("Yes_No")]
        TYPE_C_IS_ALT_MODE_ADAPTER,
        [Description("Yes_No")]
        TYPE_C_POWER_SOURCE,
        [Description("Yes_No")]
        TYPE_C_PORT_ON_HUB,
        [Description("Yes_No")]
        TYPE_C_SUPPORTS_AUDIO_ACCESSORY,
        [Description("Yes_No")]
        CAPTIVE_CABLE,
        [Description("Yes_No")]
        TYPE_C_SOURCES_VCONN,
        [Description("Yes_No")]
        HOST_SUSPEND_SUPPORTED,
        VIF_TYPE_C_STOP,
        NONE,
        // Names the PowerApp emulator and sequencer read VIF fields by: aliases of the fields above, and new fields.
        USBVendorID = USB_VID,
        /// <summary>
        /// Each alias shares its value with the earlier field, so Enum.GetName or ToString on that
        /// value returns only one of the two names.
        /// </summary>
        USBProductID = PID,
        UsbHostCapability = DATA_CAPABLE_AS_USB_HOST,
        UsbDevCapability = DATA_CAPABLE_AS_USB_DEVICE,
        ProductType = PRODUCT_TYPE,
        ModalOp = MODAL_OPERATION_SUPPORTED,
        /// <summary>
        /// Set to NONE + 1 so the new names continue past NONE and clash with no earlier field;
        /// each following name adds one, so USB3Capability is NONE + 2.
        /// </summary>
        DataRoleSwapResp = NONE + 1,
        USB3Capability, UsbTypeCCap, UsbPDCap, CertificationStatVDO, USBDevcToHostConfig, USBPDBitField,
        VendorPortConExit1, ProductPage, CertStat, VendorPortConenct1, VL_VID_Present, ADP_ProductID, ADP_VendorID
    }

    /// <summary>
    /// Step names for power role swap validation, ST_1 to ST_5 followed by ST_Exit, valued 0 to 5.
    /// </summary>
    public enum PR_SWAP_VALIDATION
    {
        ST_1, ST_2, ST_3, ST_4, ST_5, ST_Exit
    }
}
