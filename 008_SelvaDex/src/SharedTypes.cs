using System;

namespace SelvaDex
{
    #region enums
    /// <summary>
    /// Each Description starts with "n:", and n equals the member's implicit value (0 to 3).
    /// UNKNOWN follows as 4 and has no description.
    /// </summary>
    public enum FRSwap
    {
        [System.ComponentModel.Description("0:FR_Swap not supported")]
        FR_Swap_Not_Supported,
        [System.ComponentModel.Description("1:Default USB Power")]
        Default_USB_power,
        [System.ComponentModel.Description("2:1.5A @ 5V")]
        FR_1_5A_5V,
        [System.ComponentModel.Description("3:3A @ 5V")]
        FR_3A_5V,
        UNKNOWN
    };

    /// <summary>
    /// Members take implicit values from 0 in the order listed. Put new operations before Unknown
    /// so the existing values stay the same.
    /// </summary>
    public enum GroupCommandAPIEnum
    {
        SetPdSpecificationRevision,
        SetSourceCapability,
        UseTypeCCable,
        UseTesterCable,
        SetTesterVBUSCapacitance,
        SetSinkCapability,
        SetSinkRequestMessage,
        SetControllerMode,
        Attach,
        Detach,
        SendControlMessage,
        SendPdoRequestMessage,
        SendVendorDefinedMessage,
        SetVendorDefinedMessageResponse,
        ConfigureControlMessageResponse,
        Unknown
    };

    /// <summary>
    /// The "n:" prefixes match the implicit values 0 to 3, so Cable is 0.
    /// </summary>
    public enum IDHeaderConnetorType
    {
        [System.ComponentModel.Description("0:Cable")]
        Cable,
        [System.ComponentModel.Description("1:Reserved")]
        Reserved,
        [System.ComponentModel.Description("2:USB Type-C Receptacle")]
        USB_Type_C_Receptacle,
        [System.ComponentModel.Description("3:USB Type-C Plug")]
        USB_Type_C_Plug,
    };

    /// <summary>
    /// This variant has no Cable member and sets its values explicitly from 1. That keeps Reserved,
    /// Receptacle and Plug on the same numbers as in IDHeaderConnetorType. A raw value of 0 matches
    /// no named member here.
    /// </summary>
    public enum IDHeaderConnetorType_SOP
    {
        /// <summary>
        /// This description has no "n:" prefix, unlike the others in this enum.
        /// </summary>
        [System.ComponentModel.Description("Reserved")]
        Reserved = 1,
        [System.ComponentModel.Description("2:USB Type-C Receptacle")]
        USB_Type_C_Receptacle = 2,
        [System.ComponentModel.Description("3:USB Type-C Plug")]
        USB_Type_C_Plug = 3,
    };

    public enum IrDropCableLocation
    {
        Default,
        Loc_1,
        Loc_2,
        Loc_3,
        Loc_4
    };
    public enum IrDropCableTypes
    {
        Cable,
        ExtensionBoard,
        BothCableExtBoard
    };
    public enum LSADC_SPI_CLOCK
    {
        Default,
        CLK_48MHZ_2p5MSPS,
        CLK_25MHZ_1p50MSPS,
        CLK_12MHZ_0p75MSPS
    };
    /// <summary>
    /// Members take implicit values from Not_Applicable = 0, so UHBR20_Supported is 7 and None is
    /// 8.
    /// </summary>
    public enum Max_DP_Signaling_Rate_Support
    {
        Not_Applicable,
        RBR_Supported,
        HBR_Supported,
        HBR2_Supported,
        HBR3_Supported,
        UHBR10_Supported,
        UHBR13_5_Supported,
        UHBR20_Supported,
        None,
    };
    /// <summary>
    /// The "n:" prefixes match the implicit values 0 to 3. NONE follows as 4 and has no
    /// description.
    /// </summary>
    public enum Max_VBUS_Vlt_VDM_V2
    {
        [System.ComponentModel.Description("0: 20V")]
        _20_V,
        [System.ComponentModel.Description("1:30V (deprecated)")]
        _30_V,
        [System.ComponentModel.Description("2:40V (deprecated)")]
        _40_V,
        [System.ComponentModel.Description("3:50V")]
        _50_V,
        NONE
    };
    /// <summary>
    /// Values are partly explicit. The PORTA block runs 0 to 8 and the PORTB block 9 to 14. After
    /// that the numbering jumps, so 15 to 17 are not used.
    /// </summary>
    [Serializable()]
    public enum MeasurementChannel
    {
        PORTA_VBUS_CURRENT = 0,
        PORTA_CC2_CURRENT,
        PORTA_CC1_CURRENT,
        PORTA_VBUS_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_VOLTAGE,
        PORTA_D_PLUS,
        PORTA_D_MINUS,
        PORTA_D_PLUS_CURRENT,

        PORTB_VBUS_CURRENT,
        PORTB_CC2_CURRENT,
        PORTB_CC1_CURRENT,
        PORTB_VBUS_VOLTAGE,
        PORTB_CC2_VOLTAGE,
        PORTB_CC1_VOLTAGE,
        /// <summary>
        /// These explicit values do not follow the order of the list. END is 30, which sorts
        /// between PORTA_VBUS_VOLTAGE_CUST (18) and PORTA_HSADC_CCLine (40). PORTA_HSADC_CCLine
        /// (40) and PORTA_EXT_VBUS_SENSE_VOLTAGE (41) are both greater than END.
        /// </summary>
        PORTA_VBUS_VOLTAGE_CUST = 18,
        PORTA_HSADC_CCLine = 40,
        PORTA_EXT_VBUS_SENSE_VOLTAGE = 41,
        END = 30
    }

    /// <summary>
    /// msec and ms are separate members with values 3 and 4. UNKNOWN, NONE and NOT_SET are three
    /// distinct members too, so code that tests one of them will not match the others.
    /// </summary>
    public enum MeasurementUnit
    {
        mV,
        mA,
        mW,
        msec,
        ms,
        ns,
        UNKNOWN,
        kHz,
        NONE,
        V,
        A,
        W,
        NOT_SET
    }
    /// <summary>
    /// Members take implicit values in the order listed, so PDMessage is 1 and TS_Assertion is 13.
    /// Adding a member anywhere but the end changes the number of every member after it.
    /// </summary>
    [Serializable()]
    public enum MsgCatagory
    {
        UNKNOWN,
        PDMessage,
        RpRdMessage,
        EloadMessage,
        ShortAssertion,
        DpDnAssertion,
        VbusAssertion,
        FSM_Transition,
        FR_swap_Assertion,
        API_Indication,
        BC1P2_Assertion,
        Functional_Assertion,
        DP_Aux_Packets,
        TS_Assertion
    };
    /// <summary>
    /// The Description here holds only "Interruptible" or "Non-Interruptible". Members without the
    /// attribute have no description, so code that reads it must handle its absence. Values are
    /// implicit: GoodCRC is 0, Accept is 2, and inserting a member shifts every later value.
    /// </summary>
    [Serializable()]
    public enum MsgType
    {
        GoodCRC,
        [System.ComponentModel.Description("Non-Interruptible")]
        GotoMin,
        Accept,
        Reject,
        [System.ComponentModel.Description("Interruptible")]
        Ping,
        PS_RDY,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Source_Cap,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Sink_Cap,
        [System.ComponentModel.Description("Non-Interruptible")]
        DR_Swap,
        [System.ComponentModel.Description("Non-Interruptible")]
        PR_Swap,
        [System.ComponentModel.Description("Non-Interruptible")]
        VCONN_Swap,
        Wait,
        [System.ComponentModel.Description("Non-Interruptible")]
        SoftReset,
        [System.ComponentModel.Description("Non-Interruptible")]
        SourceCap,
        [System.ComponentModel.Description("Non-Interruptible")]
        Request,
        [System.ComponentModel.Description("Non-Interruptible")]
        BIST,
        SinkCap,
        [System.ComponentModel.Description("Interruptible")]
        VendorDefined,
        [System.ComponentModel.Description("Non-Interruptible")]
        Hard_Reset,
        [System.ComponentModel.Description("Non-Interruptible")]
        Cable_Reset,
        [System.ComponentModel.Description("Non-Interruptible")]
        Data_Reset,
        [System.ComponentModel.Description("Non-Interruptible")]
        Reserved,
        Not_Supported,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_SourceCap_Extended,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Status,
        [System.ComponentModel.Description("Non-Interruptible")]
        FR_Swap,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_PPS_Status,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Country_Codes,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Sink_Cap_Ext,
        Battery_Status,
        [System.ComponentModel.Description("Non-Interruptible")]
        Alert,
        [System.ComponentModel.Description("Interruptible")]
        Get_Country_Info,
        Source_Cap_Extended,
        Status,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Battery_Cap,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Battery_Status,
        Battery_Capabilities,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Manufacturer_Info,
        Manufacturer_Info,
        [System.ComponentModel.Description("Interruptible")]
        Security_Request,
        Security_Response,
        [System.ComponentModel.Description("Interruptible")]
        Firmware_Update_Request,
        Firmware_Update_Response,
        PPS_Status,
        Country_Codes,
        Country_Info,
        PPS_Auto_Request,
        Attach,
        Detach,
        Accept_After_SoftReset,
        Alert_Resp,
        Sink_Cap_Extended,
        Rp_Asserted,
        Rd_Asserted,
        Ra_Asserted,
        Rp_Detected,
        Rd_Detected,
        Ra_Detected,
        Rp_Change,
        GroupCmdTimingPkt,
        [System.ComponentModel.Description("Non-Interruptible")]
        BIST_Test_Data,
        PDC_Accept,
        HDR_REV,
        VBUS_DROP_TRIGGER,
        FSM_State_Transition,
        Unknown,
        Ra_Detected_Disabled,
        Rp_Detected_Disabled,
        Rd_Detected_Disabled,
        Ra_Removed,
        Assertion_Test_Sequence,
        Test_Execution_State,
        BC_1_2_Assertion,
        NATIVE_AUX,
        I2C_TRANSACTION,
        [System.ComponentModel.Description("Non-Interruptible")]
        Enter_USB,
        [System.ComponentModel.Description("Interruptible")]
        Get_Revision,
        Revision,
        [System.ComponentModel.Description("Non-Interruptible")]
        Get_Source_Info,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_Request,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_Mode,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_KeepAlive,
        EPR_KeepAlive_Ack,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_Source_Capabilities,
        Source_Info,
        [System.ComponentModel.Description("Non-Interruptible")]
        Extended_Control,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_Sink_Caps,
        Vendor_Defined_Extended,
        Data_Reset_Complete,
        /// <summary>
        /// NONE is the last member and Unknown appears earlier, so they are separate values.
        /// </summary>
        NONE
    };

    /// <summary>
    /// The trailing comments give each member's number. Value 13 is skipped through the explicit 14
    /// below, and the list carries on from there. So FSM_State_VConn_Powered_Acc is 25 and
    /// BIST_CM2_Request is 26.
    /// </summary>
    [Serializable()]
    public enum MsgTypeSec
    {
        FSM_State_NA, // 0
        FSM_State_Disabled, //1
        FSM_State_ErrorRecovery,//2
        FSM_State_Unattached_SNK,//3
        FSM_State_AttachWait_SNK,//4
        FSM_State_Attached_SNK,//5
        FSM_State_Try_SNK,//6
        FSM_State_Unattached_SRC,//7
        FSM_State_AttachWait_SRC,//8
        FSM_State_Attached_SRC,//9
        FSM_State_Try_SRC,//10
        FSM_State_AudioAccessory, //11
        FSM_State_CABLETEST,//12
        /// <summary>
        /// Setting this explicitly leaves 13 unused. Every member below counts up from 14, so
        /// changing this value renumbers all of them.
        /// </summary>
        FSM_State_Unattached_Accessory = 14,//14
        FSM_State_DebugAccessory_SNK,//15
        FSM_State_UnorientedDebugAccessory_SRC,//16
        FSM_State_OrientedDebugAccessory_SRC,//17
        FSM_State_TryWait_SRC,//18
        FSM_State_TryWait_SNK,//19
        FSM_State_AttachWait_Accessory,//20
        FSM_State_PoweredAccessory,//21
        FSM_State_Unsupported_Accessory,//22
        FSM_State_Audio_Adap_Acc_Mode,//23
        FSM_State_Debug_Test_Sys_Snk,//24
        FSM_State_VConn_Powered_Acc,//25
        BIST_CM2_Request,
        BIST_CM2_Response,
        VDM_ID_INIT,
        VDM_ID_RESPONSE,
        VDM_SVID_INIT,
        VDM_SVID_RESPONSE,
        GRP_CMD_DPDN_ASSER,
        LOAD_CURRENT,
        FSM_State_Change,
        Rp_36k_900mA_Asserted,
        Rp_12k_1_5A_Asserted,
        Rp_4_7k_3A_Asserted,
        Rp_36k_900mA_Detected,
        Rp_12k_1_5A_Detected,
        Rp_4_7k_3A_Detected,
        Rp_To_36k_900mA,
        Rp_To_12k_1_5A,
        Rp_To_4_7k_3A,
        FR_Swap_Signal_Received,
        FR_Swap_Signal_Asserted,
        FRS_Board_Power_Disconnected,
        FRS_Err_Recovery_Rp_Asserted,
        snk_tx_ok_not_set,
        Snk_Tx_NG_Set,
        Snk_Tx_OK_Set,
        FRS_Err_Recovery_Rd_Asserted,
        FRS_Err_Recovery_Attach_Received,
        FRS_Err_Recovery_Attach_Not_Received,
        PD_Protocol_Violation,
        OCP_Trigger,
        UV_Trigger,
        CCGlitch,
        Vbus_CC_53k_Resistance_Applied,
        Vbus_CC_53k_Resistance_Removed,
        Start_Iteration_1,
        Start_Iteration_2,
        Start_Iteration_3,
        Start_Iteration_4,
        Start_Iteration_5,
        Start_Iteration_6,
        Start_Iteration_7,
        Start_Iteration_8,
        Start_Iteration_9,
        Test_Exe_To_Hlt_State,
        Test_Exe_To_Hlt_Val_Cease,
        Alternate_Mode_Val_St,
        Alternate_Mode_Val_Sp,
        SUSPEND_HS_LINK,
        SAFE_STATE_VAL,
        HS_CONFIG_VAL,
        SET_HS_CONFIG,
        VBUS_TST_PT_1,
        VBUS_TST_PT_2,
        VBUS_TST_PT_3,
        VBUS_TST_PT_4,
        CABLE_CONDITION_2_0,
        CABLE_CONDITION_3_0,
        BC_1_2_Assertion_Msg_start,
        TEST_CASE_ITERATION_1,
        TEST_CASE_ITERATION_2,
        TURN_ON_VBUS_5V,
        TURN_OFF_VBUS_5V,
        /// <summary>
        /// This identifier and the one below contain the non-ASCII characters Ω and µ. Any text
        /// that must match these names has to keep the same characters.
        /// </summary>
        CONNECT_ROTG_VBUS_MIN_10KΩ__TO_VBUS,
        CONNECT_CADP__VBUS_MAX__6_5µF___TO_VBUS,
        CONNECT_200R_BETWEEN_Dp_AND_Dm,
        CONNECT_GND_WITH_100K_Dp,
        CONNECT_GND_WITH_100K_Dm,
        CONNECT_GND_WITH_15K_Dp,
        CONNECT_GND_WITH_15K_Dm,
        CONNECT_0_6V_WITH_15K_Dp,
        CONNECT_0_6V_WITH_15K_Dm,
        CONNECT_0_7V_WITH_1_5K_Dp,
        CONNECT_0_7V_WITH_1_5K_Dm,
        REMOVE_ROTG_VBUS_MIN_10KΩ__TO_VBUS,
        REMOVE_CADP__VBUS_MAX__6_5µF___TO_VBUS,
        REMOVE_200R_BETWEEN_Dp_AND_Dm,
        REMOVE_GND_WITH_100K_Dp,
        REMOVE_GND_WITH_100K_Dm,
        REMOVE_GND_WITH_15K_Dp,
        REMOVE_GND_WITH_15K_Dm,
        REMOVE_0_6V_WITH_15K_Dp,
        REMOVE_0_6V_WITH_15K_Dm,
        REMOVE_0_7V_WITH_1_5K_Dp,
        REMOVE_0_7V_WITH_1_5K_Dm,
        CONTINUOUS_MODE_START,
        TEST_CASE_ABORTED,
        PRIMARY_DETECTION,
        SECONDARY_DETECTION,
        DEVICE_CONNECT,
        BC_1_2_Assertion_Msg_stop,
        BIST_INIT,
        BIST_END,
        Init_GC_Msg,
        Test_Case_Start,
        VDP_SRC_DET_ST,
        VDP_SRC_DET,
        READ_CMD,
        WRITE_CMD,
        WRITE_STATUS_UPDATE_REQ,
        AUX_ACK,
        AUX_NACK,
        AUX_DEFER,
        I2C_ACK,
        I2C_NACK,
        I2C_DEFER,
        FW_DET,
        REG_Vbus,
        RESERVED,
        Ra_CC1,
        Ra_CC2,
        Ra_CC1_CC2,
        Ra_None,
        Vconn_Applied,
        Vconn_Remove,
        PDMTC_St,
        PDMTC_Sp,
        PDMTCIteration,
        HSCapON,
        HSCapOFF,
        BISTCnt,
        BISTGCCnt,
        NoiseGrp_1_SRC,
        NoiseGrp_2,
        NoiseGrp_3,
        NoiseGrp_1_SNK,
        Vconn_Cab_Min,
        Vconn_Cab_Mid,
        Vconn_Cab_Max,
        Vconn_VPD_Min,
        Vconn_VPD_Mid,
        Vconn_VPD_Max,
        TestProc_St,
        TestProc_Sp,
        NoiseGrp_1_Cable,
        NoiseGrp_2_Cable,
        NoiseGrp_3_Cable,
        BusIdleNoise,
        AlternateZerosOnes,
        ContinuousZeros,
        Act_CC1,
        Act_CC2,
        /// <summary>
        /// Enter, Exit, EPR_KeepAlive and similar names also appear in MsgType or PDOEnum. They are
        /// separate enum types with their own numbering, so the same name does not mean the same
        /// value.
        /// </summary>
        [System.ComponentModel.Description("Non-Interruptible")]
        Enter,
        Enter_Acknowledged,
        Enter_Succeeded,
        [System.ComponentModel.Description("Non-Interruptible")]
        Enter_Failed,
        [System.ComponentModel.Description("Non-Interruptible")]
        Exit,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_Get_Source_Cap,
        EPR_Source_Capabilities,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_Get_Sink_Cap,
        EPR_Sink_Capabilities,
        [System.ComponentModel.Description("Non-Interruptible")]
        EPR_KeepAlive,
        EPR_KeepAlive_Ack,
        /// <summary>
        /// Not_Supported appears in MsgType as well, with a different number.
        /// </summary>
        Not_Supported,
        Test_CheckID,
        Step_ID,
        Test_Condition,
        Eload_MISC_Error,
        Eload_VBus_Error,
        Eload_VConn_Error,
        PPS_MISC_Error,
        PPS_VBus_Error,
        PPS_VConn_Error,
        Test_BringUp,
        PC_CP_Assertion,
        BU_Validation_Assertion,
        HltAfterPRS,
        BIST_Index_Assertion,
        Streamer_Control,
        /// <summary>
        /// NONE falls in the middle of this list, not at the end. Members added below it take
        /// values after it.
        /// </summary>
        NONE,
        Vbus_Gnd_Short,
        Vbus_Gnd_Open,
        CC1_Gnd_Short,
        CC1_Gnd_Open,
        CC2_Gnd_Short,
        CC2_Gnd_Open,
        Switch_AC_To_DC,
        Misc_Data,
        Group_Cmd_TS_Assertion,
        SNK_Receptacle_Connector,
        USB4_Re_Driver_Cable,
        USB_PD_Passive_Cable,
        Polling_Data,
        Tester_Packet_Init
    };
    /// <summary>
    /// UUT is 0 and Tester is 1, so the default value of an uninitialized OriginType is UUT.
    /// </summary>
    public enum OriginType
    {
        UUT,
        Tester,
    };
    /// <summary>
    /// NO_ERROR is the last member, with value 11, and not 0. So a default-initialized PDErrorType
    /// field reads as SYMB_ERROR, not NO_ERROR.
    /// </summary>
    [Serializable()]
    public enum PDErrorType
    {
        SYMB_ERROR,
        PREAMBLE_ERROR,
        SOP_ERROR,
        HEADER_ERROR,
        PAYLOAD_ERROR,
        CRC_ERROR,
        EOP_ERROR,
        CODEWORD_ERROR,
        UNKNOWN_ERROR,
        EXT_HEADER_ERROR,
        PAYLOAD_ADDBITS,
        NO_ERROR
    };
    /// <summary>
    /// The "n:" prefixes match the implicit values 0 and 1. Unknown is 2, and a default-initialized
    /// field reads as Completed.
    /// </summary>
    public enum PDMTestExecutionStatus
    {
        [System.ComponentModel.Description("0:Completed")]
        Completed,
        [System.ComponentModel.Description("1:InProgress")]
        InProgress,
        Unknown
    };
    /// <summary>
    /// The comments inside this enum only group related fields. Values are implicit and sequential
    /// across every group, so Message_Type is 0 and Port_Data_Role is 1. Adding a field inside a
    /// group renumbers every later field.
    /// </summary>
    [Serializable()]
    public enum PDOEnum
    {
        Message_Type,
        // Common Header
        Port_Data_Role,
        Spec_Rev,
        Cable_Plug,
        Port_Power_Role,
        Message_ID,
        No_of_Data_objects,
        // PDO : Source FP : Fixed SPR Supply
        Supply_Type,
        Dual_Role_Power,
        Higher_Capability,
        USB_Suspend_Supported,
        USB_Communications_Capable,
        Data_Role_Swap,
        Peak_Current,
        Voltage,
        Max_Voltage,
        Min_Voltage,
        Max_Current,
        Min_Current,
        Operational_Current,
        Operational_Power,
        Max_Power,
        // RDO : Sink FP
        Object_Position,
        Give_Back_Flag,
        Capability_Mismatch,
        No_USB_Suspend,
        // BIST
        BIST_TYPE,
        BIST_Counter,
        // VDM : Generic
        Vendor_ID,
        VDM_Type,
        Vendor_Use,
        // VDM : VDM Header
        VDM_Version,
        Command_Type,
        Command,
        // VDM : Discover Identity - Response
        QC_CMD0,
        QC_CMD1,
        Data_Capable_as_USB_Host,
        Data_Capable_as_USB_Device,
        Product_Type_UFP_Cable,
        Product_Type_DFP,
        ModalOperation_supported,
        USB_Vendor_ID,
        TID,
        USB_Product_ID,
        bcdDevice,
        HW_Version,
        FW_Version,
        // VDM : Discover Identity - Cable VDO
        TypeC_Plug_To_TypeA_B_C_Captive,
        USB_Type_C_plug_to_USB_TypeC_Captive,
        Cable_Latency,
        Cable_Termination_Type,
        SSTX1_Directionality_Support,
        SSTX2_Directionality_Support,
        SSRX1_Directionality_Support,
        SSRX2_Directionality_Support,
        VBUS_Current_Handling_Capability,
        VBUS_through_cable,
        SOP_PP_Controller_present,
        USB_Superspeed_Signalling_Support,
        VCONN_Power,
        VCONN_Required,
        VBUS_Required,
        SBU_Type,
        SBU_Support,
        // VDM : Discover SVID - Response
        SVID1,
        SVID2,
        SVID3,
        SVID4,
        SVID5,
        SVID6,
        SVID7,
        SVID8,
        SVID9,
        SVID10,
        SVID11,
        SVID12,
        // VDM : Discover Modes - Response
        Mode1,
        Mode2,
        Mode3,
        Mode4,
        Mode5,
        Mode6,

        // USB : SSU Data Shutdown Response
        Max_Op_Temp,
        Shutdown_Temp,
        U3_Power,
        U3_U0_Transition_Mode,
        USB_2_0_Hub_Hops_Consumed,
        // USB : Data Role Swap
        USB_2_0_Supported,
        USB_3_2_Supported,
        SS_Lanes_Supported,
        SS_Signalling,
        Optically_Isolated_Active_Cable,
        // USB : UFP/Device VDO
        Charge_Through_Supp,
        Charge_Through_Current_Supp,
        Ground_Imp,
        VBus_Imp,
        // VDM : Display Port Pin Assignment - Capabilities
        Port_Capability,
        Displayport_Signaling,
        Receptacle_Indication,
        USB_r2_Signaling,
        DFP_D_Pin_Assignments,
        UFP_D_Pin_Assignments,
        // VDM : Display Port Pin Assignment - Status
        DPSource_Sink_Device_Connected,
        Power_Low,
        Adaptor_Functionality_Enabled,
        Multi_Function_Preferred,
        USB_Config_Request,
        Exit_Mode_Request,
        HPD_State,
        IRQ_HPD,
        NO_DPAM_SUSPEND,
        // VDM : Display Port Pin Assignment - Config
        Select_Config,
        Config_UFPU_with_DFPD_Pin_Assignments,
        Config_UFPU_with_UFPD_Pin_Assignments,
        // VDM : Discover Identity - Cable/Active Cable VDO. Additional
        Cable_Active_Component,
        Cable_UHBR13_5_Support,
        // Extended Message Header
        Extended,
        Extended_Header,
        Chunked,
        Chunk_Number,
        Request_Chunk,
        // Data Messages
        DataSize,
        Unchunked_Extended_Msg_Support,
        // Source Capabilities Extended Message
        Unconstrained_Power,
        programmable_power_Supply_Type,
        PPS_Power_Limited,
        Fast_Role_Swap,
        Battery_Preset_Capacity,
        Battery_is_Present,
        // Battery Status Data Object
        BatteryInfo,
        Battery_Status_Change,
        Operating_Condition,
        // Alert Message
        Type_of_Alert,
        Fixed_Batteries,
        Hot_Swap_Batteries,
        Extended_Alert_Event_Type,
        Product_ID,
        XID,
        Voltage_Regulation,
        Holdup_Time,
        Compliance,
        Touch_Current,
        /// <summary>
        /// Peak_Current2 and Peak_Current3 are separate members from Peak_Current, which sits
        /// earlier in the list.
        /// </summary>
        Peak_Current2,
        Peak_Current3,
        Touch_Temp,
        Source_Inputs,
        Batteries,
        PDP,
        SPR_Source_PDP,
        EPR_Source_PDP,
        Load_Step,
        IOC,
        LPS,
        PS1,
        PS2,
        Low_Touch_Crnt,
        Ground_pin_Support,
        Ground_pin_ProtEarth,
        Overload_percent,
        Overload_Time,
        Duty_Cycle,
        VbusDrop,
        External_Supply,
        Extrn_Supply_Constrain,
        Internal_battery,
        Internal_Temp,
        Present_Input,
        Present_Battery_Input,
        Event_Flags,
        Temperature,
        Power_Status,
        Power_State_Change,
        Operating_Mode_Flag,
        OCP_Event,
        OTP_Event,
        OVP_Event,
        Extended_Alert_Event,
        Mode,
        Battery_Cap_Ref,
        Battery_Status_Ref,
        Battery_Design_capacity,
        Battery_Last_FullCharge_capacity,
        Battery_Type,
        Manufacturer_info_Target,
        Manufacturer_info_Ref,
        Manufacturer_String,
        Security_Req_Data_Block,
        Security_Resp_Data_Block,
        Firmware_Update_Req_Data_Block,
        Firmware_Update_Resp_Data_Block,
        Output_Voltage,
        Output_Current,
        Real_time_Flags,
        Country_Code,
        Country_Specific_Data,
        VDO_Version,
        Device_Capability_UFP_VDO,
        Alternate_Modes,
        Port_Number_DFP_VDO,
        Host_Capability_DFP_VDO,
        Max_VBUS_Voltage,
        Invalid_Battery_ref,
        SKEDB_Version,
        Compliance_ExtSnk,
        SinkModes,
        PPS_Charging_Sup,
        VBus_Powered,
        Ac_Supply_Powered,
        Battery_Powered,
        Battery_Ess_Unlimited,
        AVS_Supported,
        Snk_Min_PDP,
        Snk_Opr_PDP,
        Snk_Max_PDP,
        EPR_Snk_Min_PDP,
        EPR_Snk_Opr_PDP,
        EPR_Snk_Max_PDP,
        Snk_Load_Char,
        Overcurrent,
        OverVoltage,
        UnderVoltage,
        Charger_Status,
        Charger_Case_Temp,
        Charger_Conn_Temp,
        Major_Version,
        Minor_Version,
        Charger_Type,
        CMD0,
        CMD1,
        Voltage_at_Connector,
        /// <summary>
        /// Unknown and Reserved appear partway through the list, so neither one is the first or
        /// last value.
        /// </summary>
        Reserved,
        DP_Header_Data,
        DP_Payload_Data,
        DP_Header_Fields,
        USB_Highest_Speed,
        USB_Mode,
        USB4_DRD,
        USB3_DRD,
        Cable_Speed,
        Cable_Type,
        Cable_Current,
        PCIe_Support,
        DP_Support,
        TBT_Support,
        Host_Support,
        Connector_Type,
        Revision_Major,
        Revison_Minor,
        Version_Major,
        Version_Minor,
        Flags,
        Thermal_Shutdown,
        USB_GEN,
        USB4_Supported,
        ActiveElement,
        PhysicalConnection,
        Length,
        Unknown,
        Padded,
        Type,
        Action,
        Data,
        EPRModeCapable,
        /// <summary>
        /// These names also exist in MsgTypeSec but belong to a different enum type with different
        /// numbering.
        /// </summary>
        Enter,
        EnterAcknowledged,
        EnterSucceeded,
        EnterFailed,
        Exit,
        PortType,
        PortMaximumPDP,
        PortPresentPDP,
        PortReportedPDP,
        SharedCapacityPort,
        AssuredCapacityPort,
        CommandVersion,
        Max_Current_15V,
        Max_Current_20V,
        DPAM_Version,
        Active_Passive,
        Active_Cable_Plug_Link_Training,
        Retimer,
        TBT_Rounded_Support,
        TBT_Alt_Mode,
        USB4_Asymmetric_Mode,
        PortGuaranteedPDP,
        DPS_Port,
        DP80LL_Loss_Budget_Support
    }
    #endregion enums
}
