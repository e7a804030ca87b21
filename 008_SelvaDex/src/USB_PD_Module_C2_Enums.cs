using System.ComponentModel;

namespace SelvaDex
{
    /// <summary>
    /// Please note printing is referencing the VIF at the time this was written.  For the most up to date information
    /// please refer to the EE Working group for the latest VIF updates
    /// </summary>
    public enum USB_PD_Module_C2_Enums
    {
        /// <summary>
        /// Not Set element that allows the default constructor to be ignored
        /// </summary>
        None,
        /// <summary>
        /// PD_VIF_1
        /// </summary>
        [Description("Status")]
        Accepts_PR_Swap_As_Snk,
        /// <summary>
        /// PD_VIF_2
        /// </summary>
        [Description("Status")]
        Accepts_PR_Swap_As_Src,
        /// <summary>
        /// PD_VIF_4
        /// </summary>
        [Description("VIFElementClass")]
        AMA_FW_Vers,
        /// <summary>
        /// PD_VIF_3
        /// </summary>
        [Description("VIFElementClass")]
        AMA_HW_Vers,
        /// <summary>
        /// PD_VIF_5
        /// </summary>
        [Description("AMA_SS_Support")]
        AMA_Superspeed_Support,
        /// <summary>
        /// PD_VIF_283
        /// </summary>
        [Description("Status")]
        AMA_VBUS_Reqd,
        /// <summary>
        /// PD_VIF_6
        /// </summary>
        [Description("AMA_VCONN_POWER")]
        AMA_VCONN_Power,
        /// <summary>
        /// PD_VIF_282
        /// </summary>
        [Description("Status")]
        AMA_VCONN_Reqd,
        /// <summary>
        /// PD_VIF_7
        /// </summary>
        [Description("Status")]
        Attempts_Discov_SOP,
        /// <summary>
        /// PD_VIF_8
        /// </summary>
        [Description("BC_1_2_Charging_Port_Type")]
        BC_1_2_Charging_Port_Type,
        /// <summary>
        /// PD_VIF_9
        /// </summary>
        [Description("BC_1_2_Support")]
        BC_1_2_Support,
        /// <summary>
        /// PD_VIF_10
        /// </summary>
        [Description("VIFElementClass")]
        bcdDevice,
        /// <summary>
        /// PD_VIF_11
        /// </summary>
        [Description("VIFElementClass")]
        bcdDevice_SOP,
        /// <summary>
        /// PD_VIF_13
        /// </summary>
        [Description("VIFElementClass")]
        Cable_FW_Vers,
        /// <summary>
        /// PD_VIF_12
        /// </summary>
        [Description("VIFElementClass")]
        Cable_HW_Vers,
        /// <summary>
        /// PD_VIF_14
        /// </summary>
        [Description("VIFElementClass")]
        Cable_Latency,
        /// <summary>
        /// PD_VIF_15
        /// </summary>
        [Description("VIFElementClass")]
        Cable_Num_SVIDs_Max,
        /// <summary>
        /// PD_VIF_16
        /// </summary>
        [Description("VIFElementClass")]
        Cable_Num_SVIDs_Min,
        /// <summary>
        /// PD_VIF_17
        /// </summary>
        [Description("Status")]
        Cable_SOP_PP_Controller,
        /// <summary>
        /// PD_VIF_18
        /// </summary>
        [Description("Cable_SS_Support")]
        Cable_Superspeed_Support,
        /// <summary>
        /// PD_VIF_19
        /// </summary>
        [Description("VIFElementClass")]
        Cable_Termination_Type,
        /// <summary>
        /// PD_VIF_20
        /// </summary>
        [Description("Cable_VBUS_Current")]
        Cable_VBUS_Current,
        /// <summary>
        /// PD_VIF_21
        /// </summary>
        [Description("VIFElementClass")]
        CableSVID,
        /// <summary>
        /// PD_VIF_22
        /// </summary>
        [Description("VIFElementClass")]
        CableSVIDMode,
        /// <summary>
        /// PD_VIF_23
        /// </summary>
        [Description("VIFElementClass")]
        CableSVIDList,
        /// <summary>
        /// PD_VIF_24
        /// </summary>
        [Description("VIFElementClass")]
        CableSVIDModeList,
        /// <summary>
        /// PD_VIF_25
        /// </summary>
        [Description("Status")]
        Captive_Cable,
        /// <summary>
        /// PD_VIF_26
        /// </summary>
        [Description("Status")]
        Captive_Cable_Is_eMarked,
        /// <summary>
        /// PD_VIF_29
        /// </summary>
        [Description("ChunkEnum")]
        Chunking_Implemented,
        /// <summary>
        /// PD_VIF_157
        /// </summary>
        [Description("Status")]
        Chunking_Implemented_SOP,
        /// <summary>
        /// PD_VIF_28
        /// </summary>
        [Description("ConnectorType")]
        Connector_Type,
        /// <summary>
        /// PD_VIF_30
        /// </summary>
        [Description("Status")]
        Data_Capable_As_USB_Device,
        /// <summary>
        /// PD_VIF_158
        /// </summary>
        [Description("Status")]
        Data_Capable_As_USB_Device_SOP,
        /// <summary>
        /// PD_VIF_31
        /// </summary>
        [Description("Status")]
        Data_Capable_As_USB_Host,
        /// <summary>
        /// PD_VIF_159
        /// </summary>
        [Description("Status")]
        Data_Capable_As_USB_Host_SOP,
        /// <summary>
        /// PD_VIF_32
        /// </summary>
        [Description("Status")]
        Data_Reset_Supported,
        /// <summary>
        /// PD_VIF_33
        /// </summary>
        [Description("VIFElementType")]
        Description,
        /// <summary>
        /// PD_VIF_34
        /// </summary>
        [Description("Status")]
        Device_Contains_Captive_Retimer,
        /// <summary>
        /// PD_VIF_36
        /// </summary>
        [Description("VIFElementClass")]
        Device_Gen1x1_tLinkTurnaround,
        /// <summary>
        /// PD_VIF_37
        /// </summary>
        [Description("VIFElementClass")]
        Device_Gen2x1_tLinkTurnaround,
        /// <summary>
        /// PD_VIF_38
        /// </summary>
        [Description("USB_SPEED")]
        Device_Speed,
        /// <summary>
        /// PD_VIF_35
        /// </summary>
        [Description("Device_Max_USB2_Speed")]
        Device_Max_USB2_Speed,
        /// <summary>
        /// PD_VIF_41
        /// </summary>
        [Description("Status")]
        Device_Truncates_DP_For_tDHPResponse,
        /// <summary>
        /// PD_VIF_44
        /// </summary>
        [Description("Status")]
        DR_Swap_To_DFP_Supported,
        /// <summary>
        /// PD_VIF_45
        /// </summary>
        [Description("Status")]
        DR_Swap_To_UFP_Supported,
        /// <summary>
        /// PD_VIF_46
        /// </summary>
        [Description("Status")]
        Enter_USB_Supported,
        /// <summary>
        /// PD_VIF_409
        /// </summary>
        [Description("Status")]
        EPR_Mode_Capable,
        /// <summary>
        /// PD_VIF_410
        /// </summary>
        [Description("Status")]
        EPR_Supported_As_Src,
        /// <summary>
        /// PD_VIF_412
        /// </summary>
        [Description("Status")]
        EPR_Supported_As_Snk,
        /// <summary>
        /// PD_VIF_154
        /// </summary>
        [Description("FRSwap")]
        FR_Swap_Reqd_Type_C_Current_As_Initial_Source,
        /// <summary>
        /// PD_VIF_155
        /// </summary>
        [Description("Status")]
        FR_Swap_Supported_As_Initial_Sink,
        /// <summary>
        /// PD_VIF_156
        /// </summary>
        [Description("FRSwap")]
        FR_Swap_Type_C_Current_Capability_As_Initial_Sink,
        /// <summary>
        /// PD_VIF_47
        /// </summary>
        [Description("Status")]
        GiveBack_May_Be_Set,
        /// <summary>
        /// PD_VIF_48
        /// </summary>
        [Description("Status")]
        Higher_Capability_Set,
        /// <summary>
        /// PD_VIF_49
        /// </summary>
        [Description("Status")]
        Host_Contains_Captive_Retimer,
        /// <summary>
        /// PD_VIF_51
        /// </summary>
        [Description("VIFElementClass")]
        Host_Gen1x1_tLinkTurnaround,
        /// <summary>
        /// PD_VIF_52
        /// </summary>
        [Description("VIFElementClass")]
        Host_Gen2x1_tLinkTurnaround,
        /// <summary>
        /// PD_VIF_53
        /// </summary>
        [Description("Status")]
        Host_Is_Embedded,
        /// <summary>
        /// PD_VIF_54
        /// </summary>
        [Description("USB_SPEED")]
        Host_Speed,
        /// <summary>
        /// PD_VIF_57
        /// </summary>
        [Description("Status")]
        Host_Suspend_Supported,
        /// <summary>
        /// PD_VIF_55
        /// </summary>
        [Description("Status")]
        Host_Supports_USB_Data,
        /// <summary>
        /// PD_VIF_56
        /// </summary>
        [Description("Status")]
        Host_Truncates_DP_For_tDHPResponse,
        /// <summary>
        /// PD_VIF_59
        /// </summary>
        [Description("VIFElementClass")]
        Hub_Port_Number,
        /// <summary>
        /// PD_VIF_60
        /// </summary>
        [Description("Status")]
        Is_DFP_On_Hub,
        /// <summary>
        /// PD_VIF_61
        /// </summary>
        [Description("VIFElementClass")]
        Manufacturer_Info_PID,
        /// <summary>
        /// PD_VIF_64
        /// </summary>
        [Description("VIFElementClass")]
        Manufacturer_Info_PID_Port,
        /// <summary>
        /// PD_VIF_62
        /// </summary>
        [Description("Status")]
        Manufacturer_Info_Supported,
        /// <summary>
        /// PD_VIF_65
        /// </summary>
        [Description("Status")]
        Manufacturer_Info_Supported_Port,
        /// <summary>
        /// PD_VIF_63
        /// </summary>
        [Description("VIFElementClass")]
        Manufacturer_Info_VID,
        /// <summary>
        /// PD_VIF_66
        /// </summary>
        [Description("VIFElementClass")]
        Manufacturer_Info_VID_Port,
        /// <summary>
        /// PD_VIF_67
        /// </summary>
        [Description("Status")]
        Master_Port,
        /// <summary>
        /// PD_VIF_68
        /// </summary>
        [Description("Max_VBUS_Vlt_VDM_V2")]
        Max_VBUS_Voltage_Vdm_V2,
        /// <summary>
        /// PD_VIF_69
        /// </summary>
        [Description("Status")]
        Modal_Operation_Supported,
        /// <summary>
        /// PD_VIF_160
        /// </summary>
        [Description("Status")]
        Modal_Operation_Supported_SOP,
        /// <summary>
        /// Model part number
        /// </summary>
        [Description("VIFElementType")]
        Model_Part_Number,
        /// <summary>
        /// PD_VIF_70
        /// </summary>
        [Description("VIFElementType")]
        Name,
        /// <summary>
        /// PD_VIF_72
        /// </summary>
        [Description("Status")]
        No_USB_Suspend_May_Be_Set,
        /// <summary>
        /// PD_VIF_74
        /// </summary>
        [Description("VIFElementClass")]
        Num_Fixed_Batteries,
        /// <summary>
        /// PD_VIF_76
        /// </summary>
        [Description("VIFElementClass")]
        Num_Snk_PDOs,
        /// <summary>
        /// PD_VIF_75
        /// </summary>
        [Description("VIFElementClass")]
        Num_Src_PDOs,
        /// <summary>
        /// PD_VIF_77
        /// </summary>
        [Description("VIFElementClass")]
        Num_SVIDs_Max,
        /// <summary>
        /// PD_VIF_78
        /// </summary>
        [Description("VIFElementClass")]
        Num_SVIDs_Max_SOP,
        /// <summary>
        /// PD_VIF_79
        /// </summary>
        [Description("VIFElementClass")]
        Num_SVIDs_Min,
        /// <summary>
        /// PD_VIF_80
        /// </summary>
        [Description("VIFElementClass")]
        Num_SVIDs_Min_SOP,
        /// <summary>
        /// PD_VIF_81
        /// </summary>
        [Description("VIFElementClass")]
        Num_Swappable_Battery_Slots,
        /// <summary>
        /// PD_VIF_82
        /// </summary>
        [Description("Status")]
        PD_OC_Protection,
        /// <summary>
        /// PD_VIF_83
        /// </summary>
        [Description("PD_OCP_Mthd")]
        PD_OCP_Method,
        /// <summary>
        /// PD_VIF_84
        /// </summary>
        [Description("USBPDDeviceType")]
        PD_Port_Type,
        /// <summary>
        /// PD_VIF_85
        /// </summary>
        [Description("VIFElementClass")]
        PD_Power_As_Sink,
        /// <summary>
        /// PD_VIF_86
        /// </summary>
        [Description("VIFElementClass")]
        PD_Power_As_Source,
        /// <summary>
        /// PD_VIF_87
        /// </summary>
        [Description("VIFElementClass")]
        PD_Power_As_Source_Guaranteed,
        /// <summary>
        /// PD_VIF_88
        /// </summary>
        [Description("SpecRevision")]
        PD_Specification_Revision,
        /// <summary>
        /// PD_VIF_89
        /// </summary>
        [Description("VIFElementClass")]
        PID,
        /// <summary>
        /// PD_VIF_92
        /// </summary>
        [Description("VIFElementClass")]
        PID_SOP,
        /// <summary>
        /// PD_VIF_90
        /// </summary>
        [Description("Status")]
        Port_Battery_Powered,
        /// <summary>
        /// PD_VIF_91
        /// </summary>
        [Description("VIFElementType")]
        Port_Label,
        /// <summary>
        /// PD_VIF_93
        /// </summary>
        [Description("VIFElementType")]
        Port_Source_Power_Gang,
        /// <summary>
        /// PD_VIF_94
        /// </summary>
        [Description("VIFElementClass")]
        Port_Source_Power_Gang_Max_Power,
        /// <summary>
        /// PD_VIF_95
        /// </summary>
        [Description("Port_SRC_Power_Type")]
        Port_Source_Power_Type,
        /// <summary>
        /// PD_VIF_96
        /// </summary>
        [Description("VIFElementClass")]
        Port_Managed_Guaranteed_Type,
        /// <summary>
        ///    PD_VIF_97 prefix :Product: is built into base class
        /// </summary>
        [Description("")]
        Product,
        /// <summary>
        ///    PD_VIF_98
        /// </summary>
        [Description("")]
        Product_VID,
        /// <summary>
        ///    PD_VIF_98
        /// </summary>
        [Description("PowerInterruptionAvailable")]
        Power_Interruption_Available,
        /// <summary>
        /// PD_VIF_98
        /// </summary>
        [Description("VIFElementClass")]
        Product_Revision,
        /// <summary>
        ///    PD_VIF_99
        /// </summary>
        [Description("VIFElementClass")]
        Total_Source_Power_Deliverable,
        /// <summary>
        ///    PD_VIF_100
        /// </summary>
        [Description("VDM_PRODUCT_Type_Cable")]
        Product_Type,
        /// <summary>
        ///    PD_VIF_105
        /// </summary>
        [Description("VDM_PRODUCT_Type_DFP")]
        Product_Type_DFP_SOP,
        /// <summary>
        ///    PD_VIF_106
        /// </summary>
        [Description("VDM_PRODUCT_Type_UFP")]
        Product_Type_UFP_SOP,
        /// <summary>
        ///    PD_VIF_161
        /// </summary>
        [Description("Repeater_One_Type")]
        Repeater_One_Type,
        /// <summary>
        ///    PD_VIF_162
        /// </summary>
        [Description("Repeater_Two_Type")]
        Repeater_Two_Type,
        /// <summary>
        ///    PD_VIF_407
        /// </summary>
        [Description("Status")]
        Requests_PR_Swap_As_Snk,
        /// <summary>
        ///    PD_VIF_408
        /// </summary>
        [Description("Status")]
        Requests_PR_Swap_As_Src,
        /// <summary>
        ///    PD_VIF_107
        /// </summary>
        [Description("Status")]
        Responds_To_Discov_SOP_DFP,
        /// <summary>
        ///    PD_VIF_108
        /// </summary>
        [Description("Status")]
        Responds_To_Discov_SOP_UFP,
        /// <summary>
        ///    PD_VIF_111
        /// </summary>
        [Description("Retimer_Type")]
        Retimer_Type,
        /// <summary>
        ///    PD_VIF_109
        /// </summary>
        [Description("RpValue")]
        RP_Value,
        /// <summary>
        ///    PD_VIF_113
        /// </summary>
        [Description("Status")]
        Security_Msgs_Supported,
        /// <summary>
        ///    PD_VIF_114
        /// </summary>
        [Description("Status")]
        Security_Msgs_Supported_SOP,
        /// <summary>
        ///    PD_VIF_115
        /// </summary>
        [Description("Status")]
        Sends_Pings,
        /// <summary>
        ///    PD_VIF_116
        /// </summary>
        [Description("VIFElementClass")]
        Snk_PDO_Max_Voltage,
        /// <summary>
        ///  PD_VIF_117
        /// </summary>
        [Description("VIFElementClass")]
        Snk_PDO_Min_Voltage,
        /// <summary>
        ///  PD_VIF_118
        /// </summary>
        [Description("VIFElementClass")]
        Snk_PDO_Op_Current,
        /// <summary>
        ///  PD_VIF_119
        /// </summary>
        [Description("VIFElementClass")]
        Snk_PDO_Op_Power,
        /// <summary>
        ///  PD_VIF_120
        /// </summary>
        [Description("PowerSupplyType")]
        Snk_PDO_Supply_Type,
        /// <summary>
        ///  PD_VIF_147
        /// </summary>
        [Description("VIFElementClass")]
        Snk_PDO_Voltage,
        /// <summary>
        ///  prefix <SnkPDO> is  already built into the array classes
        /// </summary>
        [Description("")]
        SnkPDO,
        /// <summary>
        /// PD_VIF_121
        /// </summary>
        [Description("")]
        SnkPdoList,
        /// <summary>
        /// PD_VIF_122
        /// </summary>
        [Description("Status")]
        SOP_Capable,
        /// <summary>
        ///  PD_VIF_124
        /// </summary>
        [Description("Status")]
        SOP_P_Capable,
        /// <summary>
        ///  PD_VIF_125
        /// </summary>
        [Description("Status")]
        SOP_P_Debug_Capable,
        /// <summary>
        ///  PD_VIF_126
        /// </summary>
        [Description("Status")]
        SOP_PP_Capable,
        /// <summary>
        ///  PD_VIF_127
        /// </summary>
        [Description("Status")]
        SOP_PP_Debug_Capable,
        /// <summary>
        /// PD_VIF_128
        /// </summary>
        [Description("VIFElementClass")]
        SOPSVIDList,
        /// <summary>
        /// PD_VIF_129
        /// </summary>
        [Description("VIFElementClass")]
        SOPSVIDModeList,
        /// <summary>
        ///  prefix <SrcPDO> is built into base class
        /// </summary>
        [Description("")]
        SrcPDO,
        /// <summary>
        /// PD_VIF_126
        /// </summary>
        [Description("ProgrammablePowerSupplyType")]
        Src_PDO_APDO_Type,
        /// <summary>
        /// PD_VIF_126
        /// </summary>
        [Description("ProgrammablePowerSupplyType")]
        Snk_PDO_APDO_Type,
        /// <summary>
        /// PD_VIF_138
        /// </summary>
        [Description("VIFElementClass")]
        Snk_PDO_PDP_Rating,
        /// <summary>
        /// PD_VIF_143
        /// </summary>
        [Description("VIFElementClass")]
        SOPSVID,
        /// <summary>
        /// PD_VIF_144
        /// </summary>
        [Description("VIFElementClass")]
        SOPSVIDMode,
        /// <summary>
        ///  PD_VIF_132
        /// </summary>
        [Description("VIFElementClass")]
        Src_PD_OCP_OC_Debounce,
        /// <summary>
        ///  PD_VIF_162
        /// </summary>
        [Description("VIFElementClass")]
        Time_to_EPR_Ready,
        /// <summary>
        ///  PD_VIF_133
        /// </summary>
        [Description("VIFElementClass")]
        Src_PD_OCP_OC_Threshold,
        /// <summary>
        ///  PD_VIF_134
        /// </summary>
        [Description("VIFElementClass")]
        Src_PD_OCP_UV_Debounce,
        /// <summary>
        ///  PD_VIF_135
        /// </summary>
        [Description("VIFElementClass")]
        Src_PD_OCP_UV_Threshold,
        /// <summary>
        /// PD_VIF_136
        /// </summary>
        [Description("SRC_PD_OCP_UV_TRESHOLD_TYPE")]
        Src_PD_OCP_UV_Threshold_Type,
        /// <summary>
        ///  PD_VIF_139
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Max_Current,
        /// <summary>
        /// PD_VIF_140
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Max_Power,
        /// <summary>
        ///  PD_VIF_141
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Max_Voltage,
        /// <summary>
        ///  PD_VIF_142
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Min_Voltage,
        /// <summary>
        ///  PD_VIF_143
        /// </summary>
        [Description("PeakCurrentCapability")]
        Src_PDO_Peak_Current,
        /// <summary>
        ///  PD_VIF_144
        /// </summary>
        [Description("PowerSupplyType")]
        Src_PDO_Supply_Type,
        /// <summary>
        ///  PD_VIF_148
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Voltage,
        /// <summary>
        ///  prefix <SrcPDO> is already built into base class
        /// </summary>
        [Description("")]
        SrcPdoList,
        /// <summary>
        ///  PD_VIF_145
        /// </summary>
        [Description("VIFElementClass")]
        SVID,
        /// <summary>
        ///  PD_VIF_146
        /// </summary>
        [Description("Status")]
        SVID_Fixed,
        /// <summary>
        /// PD_VIF_147
        /// </summary>
        [Description("Status")]
        SVID_Fixed_SOP,
        /// <summary>
        ///  PD_VIF_148
        /// </summary>
        [Description("Status")]
        SVID_Mode_Enter,
        /// <summary>
        ///  PD_VIF_149
        /// </summary>
        [Description("Status")]
        SVID_Mode_Enter_SOP,
        /// <summary>
        ///  PD_VIF_150
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Mode_Recog_Mask,
        /// <summary>
        ///  PD_VIF_151
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Mode_Recog_Mask_SOP,
        /// <summary>
        ///  PD_VIF_152
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Mode_Recog_Value,
        /// <summary>
        ///  PD_VIF_153
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Mode_Recog_Value_SOP,
        /// <summary>
        ///  PD_VIF_154
        /// </summary>
        [Description("Status")]
        SVID_Modes_Fixed,
        /// <summary>
        ///  PD_VIF_155
        /// </summary>
        [Description("Status")]
        SVID_Modes_Fixed_SOP,
        /// <summary>
        ///  PD_VIF_156
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Num_Modes_Max,
        /// <summary>
        ///  PD_VIF_157
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Num_Modes_Max_SOP,
        /// <summary>
        ///  PD_VIF_158
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Num_Modes_Min,
        /// <summary>
        ///  PD_VIF_159
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Num_Modes_Min_SOP,
        /// <summary>
        ///  PD_VIF_160
        /// </summary>
        [Description("VIFElementClass")]
        SVID_SOP,
        /// <summary>
        ///  PD_VIF_163
        /// </summary>
        [Description("VIFElementClass")]
        TID,
        /// <summary>
        ///  PD_VIF_164
        /// </summary>
        [Description("Status")]
        Type_C_Can_Act_As_Device,
        /// <summary>
        ///  PD_VIF_165
        /// </summary>
        [Description("Status")]
        Type_C_Can_Act_As_Host,
        /// <summary>
        ///  PD_VIF_166
        /// </summary>
        [Description("Status")]
        Type_C_Implements_Try_SNK,
        /// <summary>
        ///  PD_VIF_167
        /// </summary>
        [Description("Status")]
        Type_C_Implements_Try_SRC,
        /// <summary>
        ///  PD_VIF_168
        /// </summary>
        [Description("Status")]
        Type_C_Is_Alt_Mode_Adapter,
        /// <summary>
        ///  PD_VIF_169
        /// </summary>
        [Description("Status")]
        Type_C_Is_Alt_Mode_Controller,
        /// <summary>
        ///  PD_VIF_170
        /// </summary>
        [Description("Status")]
        Type_C_Is_Debug_Target_SNK,
        /// <summary>
        ///  PD_VIF_171
        /// </summary>
        [Description("Status")]
        Type_C_Is_Debug_Target_SRC,
        /// <summary>
        ///  PD_VIF_172
        /// </summary>
        [Description("Status")]
        Type_C_Is_VCONN_Powered_Accessory,
        /// <summary>
        ///  PD_VIF_173
        /// </summary>
        [Description("Status")]
        Type_C_Port_On_Hub,
        /// <summary>
        ///  PD_VIF_174
        /// </summary>
        [Description("Type_C_Power_SRC")]
        Type_C_Power_Source,
        /// <summary>
        ///  PD_VIF_175
        /// </summary>
        [Description("Status")]
        Type_C_Sources_VCONN,
        /// <summary>
        ///  PD_VIF_176
        /// </summary>
        [Description("Type_C_State_Machine")]
        Type_C_State_Machine,
        /// <summary>
        ///  PD_VIF_177
        /// </summary>
        [Description("Status")]
        Type_C_Supports_Audio_Accessory,
        /// <summary>
        ///  PD_VIF_178
        /// </summary>
        [Description("Status")]
        Type_C_Supports_VCONN_Powered_Accessory,
        /// <summary>
        ///  PD_VIF_179
        /// </summary>
        [Description("Type_C_Plug_Receptacle")]
        Type_C_To_Plug_Receptacle,
        /// <summary>
        ///  PD_VIF_180
        /// </summary>
        [Description("ConnectorType")]
        Type_C_To_Type_A_B_C,
        /// <summary>
        ///  PD_VIF_181
        /// </summary>
        [Description("Type_C_To_Type_C_CAP_VDM_V2")]
        Type_C_To_Type_C_Capt_Vdm_V2,
        /// <summary>
        ///  PD_VIF_182
        /// </summary>
        [Description("Status")]
        Unchunked_Extended_Messages_Supported,
        /// <summary>
        ///  REMOVED IN VERSION 0.3.5
        /// </summary>
        [Description("Status")]
        Unconstrained_Power,
        /// <summary>
        ///  PD_VIF_183
        /// </summary>
        [Description("Status")]
        USB_Comms_Capable,
        /// <summary>
        ///  PD_VIF_184
        /// </summary>
        [Description("Status")]
        USB_PD_Support,
        /// <summary>
        ///  PD_VIF_185
        /// </summary>
        [Description("Status")]
        USB_Suspend_May_Be_Cleared,
        /// <summary>
        ///  PD_VIF_186
        /// </summary>
        [Description("VIFElementClass")]
        USB_VID,
        /// <summary>
        ///  PD_VIF_189
        /// </summary>
        [Description("VIFElementClass")]
        USB_VID_SOP,
        /// <summary>
        ///  PD_VIF_193
        /// </summary>
        [Description("Status")]
        VBUS_Through_Cable,
        /// <summary>
        ///  PD_VIF_194
        /// </summary>
        [Description("Status")]
        VCONN_Swap_To_Off_Supported,
        /// <summary>
        ///  PD_VIF_195
        /// </summary>
        [Description("Status")]
        VCONN_Swap_To_On_Supported,
        /// <summary>
        ///  PD_VIF_390
        /// </summary>
        [Description("VIFElementType")]
        VIF_App,
        /// <summary>
        ///  PD_VIF_196
        /// </summary>
        [Description("VIFElementType")]
        Vendor,
        /// <summary>
        ///  PD_VIF_197
        /// </summary>
        [Description("VIFElementType")]
        Vendor_Name,
        /// <summary>
        ///  PD_VIF_198
        /// </summary>
        [Description("VIFElementType")]
        Version,
        /// <summary>
        ///  PD_VIF_199
        /// </summary>
        [Description("VIFElementType")]
        VIF_Producer,
        /// <summary>
        ///  PD_VIF_200 Filenames DP_Pin_Config_Line and DP_Pin_Config_Line
        ///  exist
        ///  but are not explained I do not see then referenced anywhere in
        ///  Dv IO control book.
        ///  So the VIF enum list has these skipped out.
        ///  I have had to add a qualifier before the VIF designated.  So
        ///  names Device_Supports_USB_Data /
        ///  Host_Supports_USB_Data are now USB_PD_Module_C2_Enums
        ///  .Device_Supports_USB_Data/
        ///</summary>
        [Description("VIF_Product_Type")]
        VIF_Product_Type,
        /// <summary>
        /// PD_VIF_201
        /// </summary>
        [Description("VIFElementType")]
        VIF_Specification,
        /// <summary>
        /// PD_VIF_202
        /// </summary>
        [Description("VIFElementClass")]
        XID,
        /// <summary>
        /// PD_VIF_203
        /// </summary>
        [Description("VIFElementClass")]
        XID_SOP,
        /// <summary>
        /// PD_VIF_204
        /// </summary>
        [Description("CertificationType")]
        Certification_Type,
        /// <summary>
        /// PD_VIF_205
        /// </summary>
        [Description("Status")]
        USB4_Supported,
        /// <summary>
        /// PD_VIF_206
        /// </summary>
        [Description("")]
        Usb4Router,
        /// <summary>
        /// PD_VIF_208
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Router_ID,
        /// <summary>
        /// PD_VIF_209
        /// </summary>
        [Description("")]
        USB4RouterList,
        /// <summary>
        ///  PD_VIF_210
        /// </summary>
        [Description("")]
        Usb4RouterListType,
        /// <summary>
        /// PD_VIF_211
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Router_Index,
        /// <summary>
        /// PD_VIF_212
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Silicon_VID,
        /// <summary>
        /// PD_VIF_213
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Lane_0_Adapter,
        /// <summary>
        /// PD_VIF_214
        /// </summary>
        [Description("USB4MaxSpeed")]
        USB4_Max_Speed,
        /// <summary>
        /// PD_VIF_215
        /// </summary>
        [Description("Status")]
        USB4_DFP_Supported,
        /// <summary>
        /// PD_VIF_216
        /// </summary>
        [Description("VIFElementClass")]
        USB4_DROM_Vendor_ID,
        /// <summary>
        /// PD_VIF_217
        /// </summary>
        [Description("Status")]
        USB4_Dock,
        /// <summary>
        /// PD_VIF_218
        /// </summary>
        [Description("Status")]
        USB4_UFP_Supported,
        /// <summary>
        ///  PD_VIF_219
        /// </summary>
        [Description("Status")]
        USB4_Device_HiFi_Bi_TMU_Mode_Required,
        /// <summary>
        ///  PD_VIF_220
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_Lane_Adapters,
        /// <summary>
        ///  PD_VIF_221
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_USB3_DN_Adapters,
        /// <summary>
        ///  PD_VIF_222
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_DP_IN_Adapters,
        /// <summary>
        ///  PD_VIF_223
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_DP_OUT_Adapters,
        /// <summary>
        ///  PD_VIF_224
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_PCIe_DN_Adapters,
        /// <summary>
        ///  PD_VIF_225
        /// </summary>
        [Description("VIFElementClass")]
        USB4_TBT3_Not_Supported,
        /// <summary>
        ///  PD_VIF_226
        /// </summary>
        [Description("Status")]
        USB4_PCIe_Wake_Supported,
        /// <summary>
        ///  PD_VIF_227
        /// </summary>
        [Description("Status")]
        USB4_USB3_Wake_Supported,
        /// <summary>
        ///  PD_VIF_228
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_Unused_Adapters,
        /// <summary>
        ///  PD_VIF_229
        /// </summary>
        [Description("VIFElementClass")]
        USB4_TBT3_VID,
        /// <summary>
        ///  PD_VIF_230
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Switch_Vendor_ID,
        /// <summary>
        ///  PD_VIF_231
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Switch_Device_ID,
        /// <summary>
        ///  PD_VIF_232
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_PCIe_Endpoints,
        /// <summary>
        ///  PD_VIF_233
        /// </summary>
        [Description("")]
        PCIeEndPointListType,
        /// <summary>
        ///  PD_VIF_234
        /// </summary>
        [Description("VIFElementClass")]
        PCIeEndpointList,
        /// <summary>
        ///  PD_VIF_235
        /// </summary>
        [Description("")]
        PCIeEndpoint,
        /// <summary>
        ///  PD_VIF_236
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Endpoint_Vendor_ID,
        /// <summary>
        ///  PD_VIF_237
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Endpoint_Device_ID,
        /// <summary>
        ///  PD_VIF_238
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Endpoint_Class_Code,
        /// <summary>
        ///  PD_VIF_239
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_Internal_Host_Controllers,
        /// <summary>
        ///  PD_VIF_240
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_PCIe_DN_Bridges,
        /// <summary>
        ///  PD_VIF_241
        /// </summary>
        [Description("Status")]
        USB4_Audio_Supported,
        /// <summary>
        ///  PD_VIF_242
        /// </summary>
        [Description("Status")]
        USB4_HID_Supported,
        /// <summary>
        ///  PD_VIF_243
        /// </summary>
        [Description("Status")]
        USB4_Printer_Supported,
        /// <summary>
        ///  PD_VIF_244
        /// </summary>
        [Description("Status")]
        USB4_Mass_Storage_Supported,
        /// <summary>
        ///  PD_VIF_245
        /// </summary>
        [Description("Status")]
        USB4_Video_Supported,
        /// <summary>
        ///  PD_VIF_246
        /// </summary>
        [Description("Status")]
        USB4_Comms_Networking_Supported,
        /// <summary>
        ///  PD_VIF_247
        /// </summary>
        [Description("Status")]
        USB4_Media_Transfer_Protocol_Supported,
        /// <summary>
        ///  PD_VIF_248
        /// </summary>
        [Description("Status")]
        USB4_Smart_Card_Supported,
        /// <summary>
        ///  PD_VIF_249
        /// </summary>
        [Description("Status")]
        USB4_Still_Image_Capture_Supported,
        /// <summary>
        ///  PD_VIF_250
        /// </summary>
        [Description("Status")]
        USB4_Monitor_Device_Supported,
        /// <summary>
        ///  PD_VIF_251
        /// </summary>
        [Description("Status")]
        USB4_USB3_Tunneling_Supported,
        /// <summary>
        ///  PD_VIF_252
        /// </summary>
        [Description("Status")]
        USB4_DP_Tunneling_Supported,
        /// <summary>
        ///  PD_VIF_253
        /// </summary>
        [Description("USB4MaxUSB3TunnelingSpeed")]
        USB4_Max_USB3_Tunneling_Speed,
        /// <summary>
        ///  PD_VIF_254
        /// </summary>
        [Description("Status")]
        USB4_PCIe_Tunneling_Supported,
        /// <summary>
        ///  PD_VIF_255
        /// </summary>
        [Description("Status")]
        USB4_TBT3_Compatibility_Supported,
        /// <summary>
        ///  PD_VIF_256
        /// </summary>
        [Description("Status")]
        USB4_CL1_State_Supported,
        /// <summary>
        ///  PD_VIF_257
        /// </summary>
        [Description("Status")]
        USB4_CL2_State_Supported,
        /// <summary>
        ///  PD_VIF_258
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_Retimers,
        /// <summary>
        ///  PD_VIF_259
        /// </summary>
        [Description("USB4DPBitRate")]
        USB4_DP_Bit_Rate,
        /// <summary>
        ///  PD_VIF_260
        /// </summary>
        [Description("USB4NumDPLane")]
        USB4_Num_DP_Lanes,
        /// <summary>
        ///  PD_VIF_261
        /// </summary>
        [Description("Status")]
        Device_Supports_USB_Data,
        /// <summary>
        ///  PD_VIF_262
        /// </summary>
        [Description("VIFElementClass")]
        DFP_VDO_Port_Number,
        /// <summary>
        ///  PD_VIF_263
        /// </summary>
        [Description("Status")]
        USB4_UHBR13_5_Supported,
        /// <summary>
        ///  PD_VIF_264
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Spec_Version,
        /// <summary>
        ///  PD_VIF_265
        /// </summary>
        [Description("Status")]
        USB4_Time_Sync_Protocol_Supported,
        /// <summary>
        ///  PD_VIF_266
        /// </summary>
        [Description("Status")]
        USB4_ID_Time_Sync_Supported,
        /// <summary>
        ///  PD_VIF_267
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_MPS,
        /// <summary>
        ///  PD_VIF_268
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Read_Request_Size,
        /// <summary>
        ///  PD_VIF_269
        /// </summary>
        [Description("VIFElementClass")]
        USB4_PCIe_Write_Request_Size,
        /// <summary>
        ///  PD_VIF_270
        /// </summary>
        [Description("Status")]
        USB4_PCIe_Switch_Passthrough,
        /// <summary>
        ///  PD_VIF_271
        /// </summary>
        [Description("VIFElementClass")]
        USB4_Num_Vendor_Specific_Adapters,
        /// <summary>
        ///  PD_VIF_272
        /// </summary>
        [Description("Status")]
        USB4_CL0s_State_Supported,
        /// <summary>
        ///  PD_VIF_273
        /// </summary>
        [Description("Status")]
        USB4_PCIe_Host_Wake_Enumerated,
        /// <summary>
        ///  PD_VIF_359
        /// </summary>
        [Description("VIFElementClass")]
        VPD_HW_Vers,
        /// <summary>
        ///  PD_VIF_360
        /// </summary>
        [Description("VIFElementClass")]
        VPD_FW_Vers,
        /// <summary>
        ///  PD_VIF_361
        /// </summary>
        [Description("VPDMaxVbusVoltage")]
        VPD_Max_VBUS_Voltage,
        /// <summary>
        ///  PD_VIF_362
        /// </summary>
        [Description("Status")]
        VPD_Charge_Through_Support,
        /// <summary>
        ///  PD_VIF_363
        /// </summary>
        [Description("VPDChargerThroughCurrent")]
        VPD_Charge_Through_Current,
        /// <summary>
        ///  PD_VIF_364
        /// </summary>
        [Description("VIFElementClass")]
        VPD_VBUS_Impedance,
        /// <summary>
        ///  PD_VIF_365
        /// </summary>
        [Description("VIFElementClass")]
        VPD_Ground_Impedance,
        /// <summary>
        ///  PD_VIF_367
        /// </summary>
        [Description("VIFElementClass")]
        PD_Spec_Revision_Major,
        /// <summary>
        ///  PD_VIF_368
        /// </summary>
        [Description("VIFElementClass")]
        PD_Spec_Revision_Minor,
        /// <summary>
        ///  PD_VIF_369
        /// </summary>
        [Description("VIFElementClass")]
        PD_Spec_Version_Major,
        /// <summary>
        ///  PD_VIF_370
        /// </summary>
        [Description("VIFElementClass")]
        PD_Spec_Version_Minor,
        /// <summary>
        ///  PD_VIF_371
        /// </summary>
        [Description("Status")]
        SBU_Supported,
        /// <summary>
        ///  PD_VIF_372
        /// </summary>
        [Description("SBUType")]
        SBU_Type,
        /// <summary>
        ///  PD_VIF_274
        /// </summary>
        [Description("Status")]
        Active_Cable_Operating_Temp_Support,
        /// <summary>
        ///  PD_VIF_275
        /// </summary>
        [Description("VIFElementClass")]
        Active_Cable_Max_Operating_Temp,
        /// <summary>
        ///  PD_VIF_276
        /// </summary>
        [Description("Status")]
        Active_Cable_Shutdown_Temp_Support,
        /// <summary>
        ///  PD_VIF_277
        /// </summary>
        [Description("VIFElementClass")]
        Active_Cable_Shutdown_Temp,
        /// <summary>
        ///  PD_VIF_278
        /// </summary>
        [Description("ActiveCableU3CLdPower")]
        Active_Cable_U3_CLd_Power,
        /// <summary>
        ///  PD_VIF_279
        /// </summary>
        [Description("ActiveCableU3U0TransMode")]
        Active_Cable_U3_U0_Trans_Mode,
        /// <summary>
        ///  PD_VIF_280
        /// </summary>
        [Description("VIFElementClass")]
        Active_Cable_USB2_Hub_Hops_Consumed,
        /// <summary>
        ///  PD_VIF_281
        /// </summary>
        [Description("Status")]
        Active_Cable_Optically_Isolated,
        /// <summary>
        ///  PD_VIF_282
        /// </summary>
        [Description("ActiveCablePhysicalConnection")]
        Active_Cable_Physical_Connection,
        /// <summary>
        ///  PD_VIF_283
        /// </summary>
        [Description("ActiveCableActiveElement")]
        Active_Cable_Active_Element,
        /// <summary>
        ///  PD_VIF_284
        /// </summary>
        [Description("Status")]
        Active_Cable_USB4_Support,
        /// <summary>
        ///  PD_VIF_285
        /// </summary>
        [Description("Status")]
        Active_Cable_USB2_Supported,
        /// <summary>
        ///  PD_VIF_286
        /// </summary>
        [Description("Status")]
        Active_Cable_USB32_Supported,
        /// <summary>
        ///  PD_VIF_287
        /// </summary>
        [Description("ActiveCableUSBLanes")]
        Active_Cable_USB_Lanes,
        /// <summary>
        ///  PD_VIF_288
        /// </summary>
        [Description("ActiveCableUSB")]
        Active_Cable_USB_Gen,
        /// <summary>
        ///  PD_VIF_289
        /// </summary>
        [Description("CableUSBHighestSpeed")]
        Cable_USB_Highest_Speed,
        /// <summary>
        ///  PD_VIF_290
        /// </summary>
        [Description("IDHeaderConnetorType")]
        ID_Header_Connector_Type,
        /// <summary>
        ///  PD_VIF_291
        /// </summary>
        [Description("IDHeaderConnetorType_SOP")]
        ID_Header_Connector_Type_SOP,
        /// <summary>
        ///  PD_VIF_373
        /// </summary>
        [Description("VIFElementType")]
        OptionalContent,
        /// <summary>
        ///  PD_VIF_375
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_PDP_Rating,
        /// <summary>
        ///  PD_VIF_376
        /// </summary>
        [Description("VIFElementClass")]
        Hub_Billboard_DSPort_Num,
        /// <summary>
        ///  PD_VIF_377
        /// </summary>
        [Description("Status")]
        Has_Invariant_PDOs,
        /// <summary>
        ///   PD_VIF_378
        /// </summary>
        [Description("Status")]
        USB4_Host_Is_Standalone_AIC,
        /// <summary>
        ///  PD_VIF_379
        /// </summary>
        [Description("Status")]
        USB4_Asymmetric_3_Tx_Support,
        /// <summary>
        ///  PD_VIF_380
        /// </summary>
        [Description("Status")]
        USB4_Asymmetric_3_Rx_Support,
        /// <summary>
        ///  PD_VIF_381
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Mode_VDO,
        /// <summary>
        ///  PD_VIF_382
        /// </summary>
        [Description("VIFElementClass")]
        SVID_Mode_VDO_SOP,
        /// <summary>
        ///  PD_VIF_383
        /// </summary>
        [Description("USB4RxFrequencyVariationType")]
        USB4_Rx_Frequency_Variation_Type,
        /// <summary>
        ///  PD_VIF_384
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Max_Current_9V_To_15V,
        /// <summary>
        ///  PD_VIF_385
        /// </summary>
        [Description("VIFElementClass")]
        Src_PDO_Max_Current_15V_To_20V,
        /// <summary>
        ///  PD_VIF_386
        /// </summary>
        [Description("Status")]
        DPS_Supported,
        /// <summary>
        ///  PD_VIF_387
        /// </summary>
        [Description("Status")]
        PD_Controller_Integrated_eMarker,
        /// <summary>
        ///  PD_VIF_388
        /// </summary>
        [Description("Status")]
        Active_Cable_Asymmetric_Mode_Supported,
        /// <summary>
        ///  PD_VIF_389
        /// </summary>
        [Description("VIFElementType")]
        VESA_VIF_Specification,
        /// <summary>
        ///  PD_VIF_391
        /// </summary>
        [Description("Status")]
        USB4_DROM_Implemented,
        /// <summary>
        ///  PD_VIF_392
        /// </summary>
        [Description("VIFElementClass")]
        Snk_SPR_Minimum_PDP,
        /// <summary>
        ///  PD_VIF_393
        /// </summary>
        [Description("VIFElementClass")]
        Snk_SPR_Operational_PDP,
        /// <summary>
        ///  PD_VIF_394
        /// </summary>
        [Description("VIFElementClass")]
        Snk_SPR_Maximum_PDP,
        /// <summary>
        ///  PD_VIF_395
        /// </summary>
        [Description("VIFElementClass")]
        Snk_EPR_Minimum_PDP,
        /// <summary>
        ///  PD_VIF_396
        /// </summary>
        [Description("VIFElementClass")]
        Snk_EPR_Operational_PDP,
        /// <summary>
        ///  PD_VIF_397
        /// </summary>
        [Description("VIFElementClass")]
        Snk_EPR_Maximum_PDP,
        /// <summary>
        /// PD_VIF_398
        /// </summary>
        [Description("Status")]
        Snk_PPS_Charging_Supported,
        /// <summary>
        /// PD_VIF_399
        /// </summary>
        [Description("Status")]
        Snk_VBUS_Powered,
        /// <summary>
        /// PD_VIF_400
        /// </summary>
        [Description("Status")]
        Snk_AC_Supply_Powered,
        /// <summary>
        /// PD_VIF_401
        /// </summary>
        [Description("Status")]
        Snk_Battery_Powered,
        /// <summary>
        /// PD_VIF_402
        /// </summary>
        [Description("Status")]
        Snk_Battery_Essentially_Unlimited,
        /// <summary>
        /// PD_VIF_403
        /// </summary>
        [Description("Status")]
        Snk_AVS_Supported,
        /// <summary>
        /// PD_VIF_404
        /// </summary>
        [Description("DP_Alt_Mode_Device_Type")]
        DP_Alt_Mode_Device_Type,
        /// <summary>
        /// PD_VIF_405
        /// </summary>
        [Description("DPAM_Version")]
        DPAM_Version,
        /// <summary>
        /// PD_VIF_406
        /// </summary>
        [Description("Max_DP_Signaling_Rate_Support")]
        Max_DP_Signaling_Rate_Support,
        /// <summary>
        /// PD_VIF_407
        /// </summary>
        [Description("Device_Power_Source")]
        Device_Power_Source,
        /// <summary>
        /// PD_VIF_413
        /// </summary>
        [Description("SOP_DP_Capability")]
        SOP_DP_Capability,
        /// <summary>
        /// PD_VIF_414
        /// </summary>
        [Description("VIFElementClass")]
        SOP_Signaling_For_Transport_Of_DisplayPort_Protocol,
        /// <summary>
        /// PD_VIF_415
        /// </summary>
        [Description("SOP_DP_Receptacle_Indication")]
        SOP_DP_Receptacle_Indication,
        /// <summary>
        /// PD_VIF_416
        /// </summary>
        [Description("SOP_USB2_Not_Used")]
        SOP_USB2_Not_Used,
        /// <summary>
        /// PD_VIF_417
        /// </summary>
        [Description("SOP_DPAM_Version")]
        SOP_DPAM_Version,
        /// <summary>
        /// PD_VIF_418
        /// </summary>
        [Description("SOPP_DP_Signaling_Rate")]
        SOPP_DP_Signaling_Rate,
        /// <summary>
        /// PD_VIF_419
        /// </summary>
        [Description("VIFElementClass")]
        SOP_DP_Source_Pin_Assignments,
        /// <summary>
        /// PD_VIF_420
        /// </summary>
        [Description("VIFElementClass")]
        SOP_DP_Sink_Pin_Assignments,
        /// <summary>
        /// PD_VIF_421
        /// </summary>
        [Description("VIFElementClass")]
        SOPP_DP_Sink_Pin_Assignments,
        /// <summary>
        /// PD_VIF_422
        /// </summary>
        [Description("VIFElementClass")]
        SOPP_DP_Src_Pin_Assignments,
        /// <summary>
        /// PD_VIF_423
        /// </summary>
        [Description("SOPP_DP_UHBR13p5_Support")]
        SOPP_DP_UHBR13p5_Support,
        /// <summary>
        /// PD_VIF_424
        /// </summary>
        [Description("SOPP_DP_Active_Component")]
        SOPP_DP_Active_Component,
        /// <summary>
        /// PD_VIF_425
        /// </summary>
        [Description("SOPP_DPAM_Version")]
        SOPP_DPAM_Version,
        /// <summary>
        /// PD_VIF_426
        /// </summary>
        [Description("SOP_DP_Src_Sink_Device_Connected")]
        SOP_DP_Src_Sink_Device_Connected,
        /// <summary>
        /// PD_VIF_427
        /// </summary>
        [Description("SOP_DP_Multifunction_Preferred")]
        SOP_DP_Multifunction_Preferred,
        /// <summary>
        /// PD_VIF_428
        /// </summary>
        [Description("SOP_DP_Suspend_Support")]
        SOP_DP_Suspend_Support,
        /// <summary>
        /// PD_VIF_429
        /// </summary>
        [Description("VIFElementClass")]
        SOPP_Cable_DP80LL_Loss_Budget,
        /// <summary>
        /// PD_VIF_430
        /// </summary>
        [Description("VIFElementClass")]
        SOPP_DP_UHBR10_Support,
        /// <summary>
        /// PD_VIF_431
        /// </summary>
        [Description("VIFElementClass")]
        SOPP_DP_UHBR20_Support,
        /// <summary>
        /// NotSet is the only member after None with no Description attribute, so a lookup of the
        /// value-kind tag finds nothing for it, while a tag of "" is a distinct case. Every member
        /// takes its implicit number from its position, starting with None at zero. Inserting,
        /// removing or reordering any member shifts the number of every member after it, NotSet
        /// included. Anything that stores these as integers or casts integers back would then point
        /// at different fields. Adding new fields just above this line leaves the numbers of all
        /// existing fields unchanged and keeps NotSet last, so its value stays one more than the
        /// last real field.
        /// </summary>
        NotSet
    }
}
