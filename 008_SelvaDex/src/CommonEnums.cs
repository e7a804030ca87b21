using System;
using System.ComponentModel;

namespace SelvaDex
{
    /// <summary>
    /// Serializable with implicit values, so Send is 0 and Configure is 1; reordering changes what
    /// stored values mean.
    /// </summary>
    [Serializable]
    public enum ConfigActionEnum {Send,Configure};
    /// <summary>
    /// Values are implicit except UNKNOWN, which is pinned to 3, so Source through Type_C_Only_SNK
    /// run 0 to 4.
    /// </summary>
    [Serializable]
    public enum ControllerMode { Source, Sink, DRP, Type_C_Only_SRC, Type_C_Only_SNK, UNKNOWN = 3 };

    /// <summary>
    /// Codes are explicit, so members can be reordered without changing their values. Unknown_Error
    /// sits at 100, which leaves room for new codes between 7 and 99.
    /// </summary>
    [Serializable]
    public enum Error
    {
        Connection_Success = 0,
        Controller_Connection_Error = 1,
        Error_in_Reading_Calibration_Data = 2,
        Error_In_QC3_Mode = 3,
        Over_Current_Error = 4,
        Invalid_GroupCommandInfo = 5,
        Error_Rp_Setting = 6,
        Unknown_Error = 100
    };

    [Serializable]
    public enum Datachannelmsg
    {
        D_Plus,
        D_Minus,
        Unknown
    }

    /// <summary>
    /// Values are implicit (Sink is 0), so inserting a member mid-list renumbers every later one.
    /// Add new commands just before NONE to keep the existing values.
    /// </summary>
    public enum ControllerConfigEnum
    {
        Sink,
        Source,
        DRP,
        Enable_VPD,
        CableTester,
        PHY_RESET,
        CABLE_RESET,
        HARD_RESET,
        SOFT_RESET,
        VBUS_CAPACITANCE_DEFAULT,
        VBUS_CAPACITANCE_1MF,
        VBUS_CAPACITANCE_10MF,
        VBUS_CAPACITANCE_100MF,
        SimulateDetach,
        SimulateAttach,
        SimulateCableDetach,
        SimulateCableAttach,
        Runtime_Sink,
        Runtime_Source,
        Runtime_DRP,
        RP_36K_900mA,
        RP_12K_1500mA,
        RP_4_7K_3000mA,
        Select_Cable_RpRd,
        VCONN_TO_CC2,
        Disable_VCONN_CC2,
        DisConnect_VCONN_CC2,
        Enable_VCONN,
        Disable_VCONN,
        ERROR_Clear,
        ERROR_CRC_Before_Encode,
        ERROR_CRC_After_Encode,
        ERROR_insertion_before_4B5B,
        ERROR_Payload_Before_Encode,
        Custom_ERROR_Payload_Before_Encode,
        ERROR_Payload_position,
        Custom_ERROR_Payload_Position,
        ERROR_Payload_Data,
        Custom_ERROR_Payload_Data,
        ERROR_Payload_After_Encode,
        Custom_ERROR_Payload_After_Encode,
        ERROR_CRC_ResSymb_Enable,
        ERROR_Insert_In_Header,
        ERROR_Header_Position,
        VDMConfig_TesterSrc_Default_NAK,
        VDMConfig_TesterSrc_ACK,
        BRIVATRA_USB_LINK_RESET,
        INIT_SRC_CAP,
        VBUS_OFF,
        VBUS_5V,
        VBUS_12V,
        VBUS_20V,
        Enable_EloadMod_CN1,
        Disable_EloadMod_CN1,
        Enable_EloadMod_CN2,
        Disable_EloadMod_CN2,
        Enable_VDM,
        Disable_VDM,
        Enable_Ra,
        Enable_Ra_CC1,
        Disable_Ra,
        Enable_GoodCRC,
        Disable_GoodCRC,
        Disable_Accept_Hardreset_Recover,
        Enable_Accept_Hardreset,
        Disble_Accept_No_Hardreset_Recover,
        Enable_GoodCRC_Request,
        Disable_GoodCRC_Request,
        Init_Configuration,
        Clear_Config,
        Disable_Tester_GetSinkCap,
        Disable_Request,
        Disable_PR_Swap_PS_Ready,
        Start_FPGA_Flash,
        Stop_FPGA_Flash,
        Select_1K,
        Select_8K,
        PacketCapture_Enable,
        PacketCapture_Disable,
        PacketCapture_Enable_CLEAR,
        PacketCapture_Disable_CLEAR,
        Phy_Idle_BIST,
        BUSIDLE_Test_Start,
        BUSIDLE_Test_Stop,
        VDM_DiscovIdAck_Only_SOP,
        VDM_DiscovIdAck_All_SOP,
        Enable_AutoRetryMessage,
        Enable_SoftReset_FromDUT,
        Disble_SoftReset_FromDUT,
        Fx3_Enable_AutoRetry,
        Fx3_Disable_AutoRetry,
        Noise_Board_IDN,
        Streamer_Start,
        Streamer_Stop,
        SoftReset_With_PDC,
        SoftReset_Without_PDC,
        Unattached_Accessory,
        Try_SRC,
        SimulateDetach_CC1_CC2,
        RA_CC1,
        RA_CC2,
        RA_CC1_CC2,
        RA_AutoSelect_CC_Line,
        RA_1_2_K,
        Send_PR_Swap_Request,
        Power_Cycle_Tester,
        Send_VCONN_Swap_Config,
        Send_VCONN_Swap_Request,
        Send_DR_Swap_Config,
        Send_DR_Swap_Request,
        GoodCRC_Softreset_Recover,
        Clear_Softreset_Config,
        FW_FPGA_FullReset,
        FW_FullReset,
        Access_SD_Card,
        Disable_SD_Card,
        DisableEload,
        Enable_VCONN_CC2,
        Enable_VCONN_CC1,
        Disable_VCONN_BOTH,
        ADCConfig,
        HSADC_CC1,
        HSADC_CC2,
        HSADC_DMA_PORT1,
        HSADC_DMA_PORT2,
        HSADC_CC1_Port2,
        HSADC_CC2_Port2,
        HSADC_AutoContol,
        FW_FPGA_FullReset_PortB,
        V_OPEN_CC1,
        V_OPEN_CC2,
        V_OPEN_BOTH,
        NONE
    }

    /// <summary>
    /// Member names serve as report field labels; the underscores stand in for spaces.
    /// </summary>
    public enum CommonReportEnums
    {
        Date_and_Time,
        BRIVATRA_USB_PD_Software_Version,
        BRIVATRA_USB_PD_Firmware_Version,
        BRIVATRA_USB_PD_Controller_Serial_No,
        PD_Port_Type,
        Test_Engineer,
        Vendor_Name,
        PD_Specification_Revision,
        Five_Port_Enabled,
        VIF_File_Name,
    }

    /// <summary>
    /// The Description text holds the displayed label. The last member's name says PCX while its
    /// label says Power Module Firmware Version.
    /// </summary>
    public enum CommonReportEnums_VDPWR
    {
        Date_and_Time,
        [Description("BRIVATRA V-DPWR EPR Software Version")]
        BRIVATRA_V_DPWR_EPR_Software_Version,
        [Description("BRIVATRA V-DPWR EPR Firmware Version")]
        BRIVATRA_V_DPWR_EPR_Firmware_Version,
        [Description("BRIVATRA V-DPWR EPR Controller Serial No")]
        BRIVATRA_V_DPWR_EPR_Controller_Serial_No,
        [Description("BRIVATRA V-DPWR EPR Power Module Firmware Version")]
        BRIVATRA_V_DPWR_EPR_PCX_Version,
    }

    /// <summary>
    /// Serializable with implicit values, so stored values depend on member order. Append new
    /// entries just before NONE.
    /// </summary>
    [Serializable]
    public enum CommonProcedure_PD_Error
    {
        /// <summary>
        /// The Description spelling is the displayed text; changing it changes report output.
        /// </summary>
        [Description("Initiatied before Initial Bring up")]
        Before_ExplicitContract,
        [Description("Initiatied in Non Interruptible AMS")]
        InNon_Interruptible_AMS,
        Tester_GC_Delay_1,
        Tester_Resp_Missing_1,
        SRC_ONLY_INIT_2,
        TstrResp_Src_2,
        TstrResp_Snk_2,
        TstrResp_SnkDRP_2,
        DUTReq_2,
        SNK_ONLY_INIT_3,
        SRC_DRP_3,
        SNK_3,
        Sink_Init_4,
        Req_PRS_SRC_5,
        Req_PRS_SNK_5,
        TstrVSResp_6,
        PSRTime_6,
        DUTVSResp_6,
        VDMInit_PD2Mode_7,
        VDMInit_PD3Mode_7,
        Att_Disc_SOP_7,
        VDM_Init_SOP_2_7,
        VDM_CMD_Ty_7,
        VDM_Cmd_7,
        TstrResp_SOP_1_7,
        TstrResp_SOP_7,
        VDMInitBefTesterResp_7,
        SOP_2_VDM_Init_7,
        DUT_Wait_tSenderResponseTimer_8,
        AttentionInit_PD2Mode_9,
        AttentionInit_PD3Mode_9,
        ModalOperationCheck_9,
        SOPCheck_9,
        VDM_CmdTyCheck_9,
        VDm_Cmd_Check_9,
        Request_WO_SourceCap_10,
        Request_Pwr_Role_Mismatch_10,
        TstrAccMissing_10,
        TstrPSRdyMissing_10,
        IsSPRMode_11,
        Src_Cap_SNK_DUT_11,
        No_Accept_PDC_11,
        No_PS_RDY_PDC_11,
        B30_28_ObjPosition_11,
        B27_GiveBackFlag_11,
        B26_Capability_Mismatch_11,
        B25_USB_Comm_Cap_11,
        B24_No_USB_Sus_11,
        B19_10_op_current_11,
        Wait_Resp_11,
        B9_0_MaxCurrent_11,
        EPRKeepAliveAck_11,
        EPRSupSrc_11,
        DR_Swap_DFP,
        DR_Swap_UFP,
        RpCheck_13,
        TstrIss,
        EPRSupSnk_14,
        TstrResp_Src_SnkDRP_14,
        Request_WO_SourceCap_15,
        EprEnterAck_16,
        EprEnterSucceeded_16,
        Dut_Vconn_Swap_16,
        Dut_Discover_ID_16,
        EprSourceCapMissing_16,
        UutEprContract_16,
        UUT_Vconn_Swap_Wait_Resp_17,
        UUT_Vconn_Swap_Reject_Resp_17,
        UUT_Vconn_Swap_Accept_Resp_17,
        EPREnter_3_6,
        UUT_Src_3_6,
        EPRModeCap_3_6,
        EPREnterFailed_3_6,
        DiscoverID_EnterSucceed_3_6,
        Tstr_Vconn_Swap_3_6,
        NONE
    }

    /// <summary>
    /// Serializable with implicit values, so inserting a member renumbers everything after it.
    /// Append new entries just before NONE.
    /// </summary>
    [Serializable]
    public enum CommonCheck_PD_Error
    {
        PreambleErr_1,
        FirstMsg_2,
        OtherMsg_2,
        DataObj_2,
        MsgId_2,
        PwrRle_2,
        CabPlg_2,
        DatRle_2,
        GoodCRC_Missing_3,
        GoodCRC_Timing_Error_3,
        B15_Res_3,
        B11_9_MsgID_3,
        B8_PortPowerRole_3,
        B7_6_SpecRevision_3,
        B5_PortDataRole_3,
        B4_0_Msg_Type_3,
        DUT_GoodCRCMissing_3,
        DUT_Response_Missing_4,
        Incorrect_DUT_Response_Time_4,
        UnexpSR_5,
        UnexpHR_CR_5,
        UnexpGotoMin_5,
        UnexpPkt_5,
        UnexpErrRecovery_5,
        DataObjFieldInHeader_6,
        ObtByteCountAfterHeader_6,
        CableComm_7,
        DataObj_7,
        FirstPDO_7,
        FixedPDO_7,
        PPSCheck_7,
        PwrRules_7,
        AllPDOCons_7,
        PDOSequence_7,
        FixVltChk_7,
        VarVltChk_7,
        BatVltChk_7,
        DataObjFldChkInHeader_8,
        B30_28_ObjPosition_8,
        B27_GiveBackFlag_8,
        B27_Reserved_8,
        B26_Capability_Mismatch,
        B25_USB_Comm_Cap_8,
        B24_No_USB_Sus_8,
        B23_Unchunked_Ext_Msgs_Sup_8,
        Reserved_8,
        B19_10_Op_Curr_8,
        B19_10_Op_Power_8,
        B9_0_Max_Op_Curr_8,
        B9_0_Min_Op_Curr_8,
        B9_0_Max_Op_Pow_8,
        B9_0_Min_Op_Pow_8,
        B_6_0_Op_Curr_8,
        B_19_9_Op_Vlt_8,
        SVID_Gen_9,
        SVID_Specific_9,
        VDM_Version_9,
        B12_11_Reserved_9,
        B10_8_Obj_Pos_9,
        B5_Res_9,
        B4_0_DM_Cmd_9,
        B15_Chunked_0_10,
        B15_Chunked_1_10,
        Zero_Padding_10,
        B14_11_Chunk_Number_10,
        B9_Res_10,
        B8_0_DataSize_10,
        PDOConsistency_10,
        B0_1_LoadStep_11,
        B_Reserved_11,
        Touch_Temp_Field_11,
        B_0_1_Src_IP_Field_11,
        B_3_7_Src_IP_Field_11,
        BatterySlot_UN_11,
        BatterySlot_LN_11,
        SPR_PDP_SRC_11,
        EPR_PDP_SRC_11,
        SCEDB_PeakCurrent_11,
        AMSMissing,
        DataObj_12,
        FirstSnkPDO_12,
        VIFConsistencyCheck_12,
        PowerRules_12,
        PDOSeq_12,
        FixedPDO_12,
        VariablePDO_12,
        BatteryPDO_12,
        PPSPDO_12,
        SourceAMS_13,
        AMSEnd_13,
        SinkAMS_13,
        B31_28_ObjPosition_14,
        B22_EPRModeCapable,
        B31_24_Action_15,
        B23_16_Data_15,
        EPR_Support_as_Src,
        PPSVltChk_17,
        HRTimingErr,
        B_Reserved_15,
        Touch_Temp_Field_15,
        BatterySlot_UN_15,
        BatterySlot_LN_15,
        B0_6_Sink_Min_PDP_15,
        B0_6_Sink_Max_PDP_15,
        B0_6_Sink_Opr_PDP_15,
        EPR_PDP_SNK_MIN_15,
        EPR_PDP_SNK_MAX_15,
        EPR_PDP_SNK_OPR_15,
        SKEDB_Version_Field_15,
        Snk_PPS_Charging_Supported_15,
        Snk_VBUS_Powered_15,
        Snk_VBUS_Unpowered_15,
        Snk_AC_Supply_Powered_15,
        Snk_Battery_Powered_15,
        Snk_Battery_Essentially_Unlimited_15,
        Snk_AVS_Supported_15,
        SPR_Snk_Min_PDP_15,
        Sink_Operational_PDP_15,
        Sink_Max_PDP_15,
        NoAVSAPDO,
        NONE
    }

    /// <summary>
    /// CommonCheckSt/CommonCheckSp and CommonProcSt/CommonProcSp are bare markers around the check
    /// and procedure groups. A member added between a pair falls inside that group's value range;
    /// one added outside does not.
    /// </summary>
    [Serializable]
    public enum CommonValTypeEn
    {
        CommonCheckSt,
        /// <summary>
        /// Each Description holds the dotted check identifier used as the display ID, apart from
        /// the member name.
        /// </summary>
        [Description("COMMON.CHECK.PD.1")]
        Common_Check_PD_1_Check_Preamble,
        [Description("COMMON.CHECK.PD.2")]
        Common_Check_PD_2_Check_Message_Header,
        [Description("COMMON.CHECK.PD.3")]
        Common_Check_PD_3_Check_GoodCRC,
        [Description("COMMON.CHECK.PD.4")]
        Common_Check_PD_4_Check_Atomic_Message_Sequence,
        [Description("COMMON.CHECK.PD.5")]
        Common_Check_PD_5_Check_Unexpected_Messages_And_Signals,
        [Description("COMMON.CHECK.PD.6")]
        Common_Check_PD_6_Control_Message,
        [Description("COMMON.CHECK.PD.7")]
        Common_Check_PD_7_Source_Capability_Message,
        [Description("COMMON.CHECK.PD.8")]
        Common_Check_PD_8_Request_Message,        
        [Description("COMMON.CHECK.PD.9")]
        Common_Check_PD_9_Structured_VDM,
        [Description("COMMON.CHECK.PD.10")]
        Common_Check_PD_10_Extended_Message_Header,
        [Description("COMMON.CHECK.PD.11")]
        Common_Check_PD_11_Source_Capability_Extended_Message,
        [Description("COMMON.CHECK.PD.12")]
        Common_Check_PD_12_Check_Sink_Capabilities,
        [Description("COMMON.CHECK.PD.13")]
        Common_Check_PD_13_Check_Correct_Use_of_Rp,
        [Description("COMMON.CHECK.PD.14")]
        Common_Check_PD_14_Check_Hard_Reset,
        [Description("COMMON.CHECK.PD.15")]
        Common_Check_PD_15_Check_Sink_Capabilities_Extended_Message,
        [Description("COMMON.CHECK.PD3.1")]
        COMMON_CHECK_PD3_1_Check_EPR_Request_Message,
        [Description("COMMON.CHECK.PD3.2")]
        COMMON_CHECK_PD3_2_Check_EPR_Mode_Message,
        [Description("COMMON.CHECK.PD3.3")]
        COMMON_CHECK_PD3_3_Check_EPR_Source_Capabilities_Message,
        [Description("COMMON.CHECK.PD3.4")]
        COMMON_CHECK_PD3_4_Check_EPR_Sink_Capabilities_Message,
        /// <summary>
        /// End marker of the check group, with no Description. The next member opens the procedure
        /// group.
        /// </summary>
        CommonCheckSp,
        CommonProcSt,
        [Description("COMMON.PROC.PD.1")]
        COMMON_PROC_PD_1_Tester_Sends_GoodCRC,
        [Description("COMMON.PROC.PD.2")]
        COMMON_PROC_PD_2_UUT_Sent_Get_Source_Cap,
        [Description("COMMON.PROC.PD.3")]
        COMMON_PROC_PD_3_UUT_Sent_Get_Sink_Cap,
        [Description("COMMON.PROC.PD.4")]
        COMMON_PROC_PD_4_UUT_Sent_Ping,
        [Description("COMMON.PROC.PD.5")]
        COMMON_PROC_PD_5_UUT_Sent_PR_Swap,
        [Description("COMMON.PROC.PD.6")]
        COMMON_PROC_PD_6_UUT_Sent_VCONN_Swap,
        [Description("COMMON.PROC.PD.7")]
        COMMON_PROC_PD_7_UUT_Sent_Discover_Identity_Request,
        [Description("COMMON.PROC.PD.8")]
        COMMON_PROC_PD_8_UUT_Sent_Discover_SVIDs_Request,
        [Description("COMMON.PROC.PD.9")]
        COMMON_PROC_PD_9_UUT_Sent_Attention,
        [Description("COMMON.PROC.PD.10")]
        COMMON_PROC_PD_10_UUT_Sent_Request,
        [Description("COMMON.PROC.PD.11")]
        COMMON_PROC_PD_11_UUT_Sent_Source_Capabilities,
        [Description("COMMON.PROC.PD.12")]
        COMMON_PROC_PD_12_UUT_Sent_DR_Swap,
        /// <summary>
        /// Procedure identifiers jump from PD.12 to PD.17 here; the Descriptions follow the member
        /// names, not positions.
        /// </summary>
        [Description("COMMON.PROC.PD.17")]
        COMMON_PROC_PD_17_Tester_Sent_Vconn_swap_message,
        [Description("COMMON.PROC.PD.18")]
        COMMON_PROC_PD_18_Tester_Sent_Request_with_Capability_Mismatch,
        [Description("COMMON.PROC.PD3.1")]
        COMMON_PROC_PD3_1_Sink_Start_an_AMS,
        [Description("COMMON.PROC.PD3.2")]
        COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message,
        [Description("COMMON.PROC.PD3.3")]
        COMMON_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap,
        [Description("COMMON.PROC.PD3.4")]
        COMMON_PROC_PD3_4_UUT_Sent_EPR_Request,
        [Description("COMMON.PROC.PD3.5")]
        COMMON_PROC_PD3_5_Tester_Sent_EPR_Mode_Enter,
        [Description("COMMON.PROC.PD3.6")]
        COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter,
        [Description("COMMON.PROC.PD3.7")]
        COMMON_PROC_PD3_7_Tester_Sends_EPR_KeepAlive_Message,
        /// <summary>
        /// End marker of the procedure group. NONE comes after it, outside both groups.
        /// </summary>
        CommonProcSp,
        NONE
    }

    /// <summary>
    /// Each Description starts with "n:", where n equals the member's implicit value (TYPE_A is 0,
    /// MicroA_B is 3). Keep that prefix in step if members move.
    /// </summary>
    public enum ConnectorType
    {
        [Description("0:Type-A")]
        TYPE_A,
        [Description("1:Type-B")]
        TYPE_B,
        [Description("2:Type-C")]
        TYPE_C,
        [Description("3:Micro A/B")]
        MicroA_B,
        NONE
    }

    /// <summary>
    /// Values are the two-bit codes given in binary, 0b00 to 0b11. Every two-bit value has a
    /// member.
    /// </summary>
    public enum ConnectorTypeVDM
    {
        Reserved_For_LegacySystem = 0b00,
        Reserved = 0b01,
        USB_Type_C_Receptacle = 0b10,        
        USB_Type_C_Plug = 0b11,
    }
    /// <summary>
    /// Implicit values run from OFF = 0 to ON = 3.
    /// </summary>
    public enum Error_Clear
    {
        OFF,
        CLEAR_MISC,
        CLEAR_VBUS_VCONN,
        ON
    }

    /// <summary>
    /// Numbering starts at 1 to match port numbers. default(ControllerPort) is 0, which matches no
    /// member.
    /// </summary>
    [Serializable]
    public enum ControllerPort { ONE =1, TWO=2, THREE=3, FOUR=4};

    /// <summary>
    /// Implicit values: DPAM_Version_2_0_or_earlier is 0 and None is 2.
    /// </summary>
    public enum DPAM_Version
    {   
       DPAM_Version_2_0_or_earlier,
       DPAM_Version_2_1_or_higher,
       None,
    }

    /// <summary>
    /// The Description of each member except None repeats its name. None's Description is blank.
    /// </summary>
    public enum DP_Alt_Mode_Device_Type
    {
        [Description("Not_a_DisplayPort_Device")]
        Not_a_DisplayPort_Device,    
        [Description("DP_Sink")]
        DP_Sink,
        [Description("DP_Source")]
        DP_Source,
        [Description("DP_Src_Snk")]
        DP_Src_Snk,
        [Description("Type_C_To_Type_C_Cable")]
        Type_C_To_Type_C_Cable,
        [Description("DPAM_Protocol_Adapter")]
        DPAM_Protocol_Adapter,
        [Description("DP_To_Type_C_Cable")]
        DP_To_Type_C_Cable,
        [Description("")]
        None,
    }
/// <summary>
/// Implicit values: CC_Mode is 0 and Others is 6. CR_Mode2 is a separate value from CR_Mode.
/// </summary>
public enum EloadMode
    {
        CC_Mode,
        CP_Mode,
        CR_Mode,
        CV_Mode,
        CR_Mode2,
        Disable,
        Others
    }
    /// <summary>
    /// Channels are numbered from 1. default(EloadChannel) is 0, which matches neither VBUS nor
    /// VCONN.
    /// </summary>
    [Serializable]
    public enum EloadChannel
    {
        VBUS = 1,
        VCONN = 2
    }

    /// <summary>
    /// Sunday is 1, not 0, so casting System.DayOfWeek (Sunday = 0) to this type needs a +1.
    /// default(Days) is 0 and matches no member.
    /// </summary>
    public enum Days    
        {        
          Sunday = 1,       
         Monday = 2,                
        Tuesday = 3,          
        Wednesday = 4,        
        Thursday = 5,          
        Friday = 6,         
        Saturday = 7,       
    }
    /// <summary>
    /// Implicit values: CC1 is 0 and CC2 is 1.
    /// </summary>
    public enum EmulateCableOn
    {
        CC1,
        CC2
    }

    /// <summary>
    /// Values start at 3. default(ExecutionState) is 0 and matches no member.
    /// </summary>
    public enum ExecutionState
    {
        Start = 3,
        Hold = 4,
        Stop = 5
    }

    /// <summary>
    /// Implicit values: Self_Powered is 0 and None is 3.
    /// </summary>
    public enum Device_Power_Source
    {
        Self_Powered, 
        Bus_Powered, 
        Dual_Powered,
        None
    }

    /// <summary>
    /// Each "n:" prefix in a Description equals the member's implicit value: Low_Speed is 0 and
    /// High_Speed is 2.
    /// </summary>
    public enum Device_Max_USB2_Speed
    {
        [Description("0:Low Speed")]
        Low_Speed, 
        [Description("1:Full Speed")]
        Full_Speed, 
        [Description("2:High Speed")]
        High_Speed
    }

    /// <summary>
    /// EprModeEnter is pinned to 0, and the rest follow: EprModeExit is 1 and NONE is 2.
    /// </summary>
    public enum EPR_Contract_Status
    {
        EprModeEnter=0,
        EprModeExit,
        NONE
    }

    /// <summary>
    /// Serializable with implicit values. The list mixes group names (General, DUT_Capabilities,
    /// Audio, DSC) with the fields under them in a single flat sequence. Inserting a member shifts
    /// every later value, so add new members just before Reserved.
    /// </summary>
    [Serializable]
    public enum DpCdfEnum
    {
        Version,
        General,
        Test_Timeouts,
        Test_Timeout,
        Long_HPD_Pulse_Duration,
        LT_Start_Timeout,
        Test_Cycle_Delay,
        DUT_Capabilities,
        Max_Lanes_Supported,
        Max_Bit_Rate_Supported,
        Voltage_Swing_Level_3_Supported,
        Pre_Emphasis_Level_3_Supported,
        Fixed_Timing_DUT,
        Spread_Spectrum_Supported,
        Video_Format_Change_Without_LT_Supported,
        Lane_Count_Reduction_Without_LT_Supported,
        E_DDC_Supported,
        Audo_Info_Frame_Supported_For_Two_Channel_Audio,
        DUT_Is_Type_C_Device,
        FEC_Supported,
        FEC_Disable_Sequence_Supported,
        Audio_Without_Video_Supported,
        Test_Automation,
        Test_Link_Training,
        Test_EDID_Read,
        Test_Video_Pattern,
        Test_Audio_Pattern,
        Event_Indicating_DUT_Ready,
        Video_Modes,
        Fail_Safe_Video_Mode,
        Maximum_Supported_Video_Mode,
        Colorimetry,
        RGB,
        VESA_18bpp,
        VESA_24bpp,
        VESA_30bpp,
        CEA_24bpp,
        CEA_30bpp,
        YCbCr_4_2_2,
        CEA_24bpp_ITU_601,
        CEA_30bpp_ITU_601,
        CEA_24bpp_ITU_709,
        CEA_30bpp_ITU_709,
        YCbCr_4_4_4,
        Most_Packed_Timings,
        Lane_1,
        Lane_2,
        Lane_4,
        Time_Stamp_Generation,
        RBR,
        HBR,
        HBR2,
        HBR3,
        Audio,
        Audio_Format,
        Minimum_Supported_Sample_Frequency,
        Maximum_Supported_Sample_Frequency,
        Audio_Test_Patterns,
        Sample_Size,
        Minimum_Channel_Configuration_Or_Minimum_Sample_Rate,
        FL_FR,
        RL_RR,
        FLH_FRH,
        TC,
        LFE,
        RLC_RRC,
        FLW_FRW,
        FHC,
        FC,
        RC,
        FLC_FRC,
        Maximum_Channel_Configuration_Or_Minimum_Sample_Rate,
        Minimum_Channel_Configuration_Or_Maximum_Sample_Rate,
        Maximum_Channel_Configuration_Or_Maximum_Sample_Rate,
        DSC,
        Common,
        DSC_Version,
        DCS_Maximum_Supported_Slice,
        DSC_Supported,
        DSC_Block_Prediction_Supported,
        VESA_8bpc,
        VESA_10bpc,
        VESA_12bpc,
        CTA_8bpc_ITU_709,
        CTA_10bpc_ITU_709,
        CTA_12bpc_ITU_709,
        YCbCr_4_2_2_Simple,
        YCbCr_4_2_0,
        Video_Modes_to_be_tested,
        VM_1920_1080_30Hz,
        CTA,
        RB1,
        RB2,
        Lane_count,
        Bit_rate,
        VM_1920_1080_60Hz,
        DisplayID,
        Additional_DUT_Capabilities,
        DisplayID_Type_VII_Detailed_Timing_Descriptor_Supported,
        DisplayID_Type_VIII_Detailed_Timing_Descriptor_Supported,
        DisplayID_Type_IX_Detailed_Timing_Descriptor_Supported,
        Tiled_Display_And_DisplayID_Tiled_Display_Topology_Data_Block_Supported_2x1,
        Field_Sequential_Stereo_And_DisplayID_Tiled_Stereo_Display_Interface_Data_Block_Supported,
        Stacked_Frame_Stereo_And_DisplayID_Tiled_Stereo_Display_Interface_Data_Block_Supported,
        Video_Stream,
        Maximum_HActive_Per_Stream,
        Maximum_VActive_Per_Stream,
        Maximum_Pixel_Clock_Per_Stream,
        Audio_Modes_To_Test,
        Num_Of_Audio_Modes,
        Audio_Mode_1,
        Audio_Type,
        Channel_Count,
        Sample_Rate,
        Audio_Mode_2,
        Audio_Mode_3,
        Audio_Mode_4,
        Audio_Mode_5,
        Audio_Mode_6,
        Audio_Mode_7,
        Audio_Mode_8,
        Reserved
    }
}
