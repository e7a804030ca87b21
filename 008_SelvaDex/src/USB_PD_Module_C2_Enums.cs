/*
 * Defines one int-backed enum of identifiers for VIF fields and related settings. None through
 * NotSet carry no explicit values, so the compiler numbers them by position from 0 to 361. The
 * members between those two carry a System.ComponentModel Description attribute holding a category
 * or value-type string, which a caller can read by reflection on the member's field. The trailing
 * block adds two kinds of names: aliases, which copy an earlier member's value, and new names with
 * literal numbers from 362 upward. None of the trailing names has a Description. Because several
 * names can share one value, converting such a value to text yields one of them, and which one is
 * not specified.
 */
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
        [Description("Max_VBUS_Vlt_VDM_V2")]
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
        /// NotSet is the last member without an explicit value, so it takes 361, one more than
        /// SOPP_DP_UHBR20_Support. The literal numbers below start at 362, right after it. NotSet
        /// is not the enum's default: default(USB_PD_Module_C2_Enums), an unassigned field, or a
        /// cast of 0 all give None. Inserting or removing any member above shifts NotSet and every
        /// other implicitly numbered member. One extra member would move NotSet to 362, the value
        /// of ACC_DrSwap_SrcRole__D45, and any integers stored earlier would then decode to
        /// different names.
        /// </summary>
        NotSet,
        // Names the callers use: aliases of the members above, and new members.
        ACCEPTS_PR_SWAP_AS_SNK = Accepts_PR_Swap_As_Snk,
        /// <summary>
        /// Holds the value of Accepts_PR_Swap_As_Src, which is 2, just as the all-caps name above
        /// holds 1 for the Snk member. An alias written by name follows its target if the implicit
        /// numbering shifts; the literal numbers that begin on the next line stay fixed. Aliases
        /// carry no Description of their own, so a lookup that goes through the field of the alias
        /// name finds no attribute.
        /// </summary>
        ACCEPTS_PR_SWAP_AS_SRC = Accepts_PR_Swap_As_Src,
        /// <summary>
        /// First new name with a literal value, 362, one past NotSet. From here on, the new names
        /// rise by one in declaration order, and that order is the ordinal text order of the names.
        /// A name added without "=" takes the previous member's value plus one. Placed after an
        /// alias such as ACCEPTS_PR_SWAP_AS_SRC (2), it would get 3, the value of AMA_FW_Vers.
        /// </summary>
        ACC_DrSwap_SrcRole__D45 = 362,
        ACC_DrSwap_UFP__D44 = 363,
        /// <summary>
        /// Copies Active_Cable_U3_CLd_Power (295) rather than using a new number, so the two names
        /// compare equal and either one works in a switch case, though not both in the same switch.
        /// </summary>
        ACTIVE_CABLE_U3CLD_POWER = Active_Cable_U3_CLd_Power,
        /// <summary>
        /// Differs from AMA_VCONN_Power only in letter case. C# identifiers are case-sensitive, so
        /// both may exist, and both hold 7. A case-sensitive Enum.Parse accepts either spelling,
        /// and the result is the same value.
        /// </summary>
        AMA_VCONN_power = AMA_VCONN_Power,
        AMA_VCONN_reqd = AMA_VCONN_Reqd,
        /// <summary>
        /// Alias of AMA_VBUS_Reqd (6). It is the last of three lower-case aliases of the AMA
        /// members, whose Description strings stay on the first-block originals.
        /// </summary>
        AMA_Vbus_reqd = AMA_VBUS_Reqd,
        /// <summary>
        /// APDO_Max_Current through APDO_Type take 364 to 367. None of them is an alias: APDO_Type
        /// does not equal Src_PDO_APDO_Type (136) or Snk_PDO_APDO_Type (137).
        /// </summary>
        APDO_Max_Current = 364,
        APDO_Max_Voltage = 365,
        APDO_Min_Voltage = 366,
        APDO_Type = 367,
        /// <summary>
        /// ATTACH is 368. Names in this run are sorted by ordinal text, not by meaning, so
        /// upper-case letters come before '_' and '_' before lower case. That is why A_PD_REV (372)
        /// follows AVS_PDO_MIN_VOLTAGE and precedes Accept_PR_Swap_As_Snk.
        /// </summary>
        ATTACH = 368,
        ATTDISCVSOPUFP = 369,
        AVS_PDO_CURRENT = 370,
        AVS_PDO_MIN_VOLTAGE = 371,
        A_PD_REV = 372,
        /// <summary>
        /// Accept_PR_Swap_As_Snk is a separate value, 373, not an alias of Accepts_PR_Swap_As_Snk
        /// or ACCEPTS_PR_SWAP_AS_SNK (both 1). A comparison against one of these does not match a
        /// value stored under the other.
        /// </summary>
        Accept_PR_Swap_As_Snk = 373,
        /// <summary>
        /// AcceptsPRSwap_AsSink (374) and AcceptsPRSwap_AsSource (375) are also independent
        /// numbers. They differ from the 1 and 2 held by the Accepts_PR_Swap_As_Snk and
        /// Accepts_PR_Swap_As_Src names.
        /// </summary>
        AcceptsPRSwap_AsSink = 374,
        AcceptsPRSwap_AsSource = 375,
        /// <summary>
        /// Accepts_VCONN_Swap_To_Off (376) and Accepts_VCONN_Swap_To_On (377) are new values. They
        /// do not equal VCONN_Swap_To_Off_Supported (198) or VCONN_Swap_To_On_Supported (199).
        /// </summary>
        Accepts_VCONN_Swap_To_Off = 376,
        Accepts_VCONN_Swap_To_On = 377,
        ActiveCCLine_2_Conductor_CM_S = 378,
        Active_Component_Support = 379,
        Allow_IUTO_Popup = 380,
        AppPostVersion = 381,
        ApplicableSOP_Capability = 382,
        Atlas_Status = 383,
        /// <summary>
        /// Attempt_Discov_SOP is 384 and does not equal Attempts_Discov_SOP (9).
        /// VIF_ATTEMPTS_DISCOV_SOP further down is yet another value.
        /// </summary>
        Attempt_Discov_SOP = 384,
        Attempts_Disc_ID_Counter = 385,
        Attempts_Discover = 386,
        Attempts_EUT_Port = 387,
        Attempts_USB_SVID = 388,
        Attribute_Query_Support = 389,
        AutonomousModeEnable = 390,
        /// <summary>
        /// BCDDEVICE, BCD_Device and BcdDevice all copy bcdDevice (12), so four spellings share one
        /// value. ToString on 12 returns one of the four.
        /// </summary>
        BCDDEVICE = bcdDevice,
        BCD_Device = bcdDevice,
        /// <summary>
        /// BCD_ID is a new value, 391. It is not one of the names that share bcdDevice's 12.
        /// </summary>
        BCD_ID = 391,
        BC_Control = 392,
        BID_Embedded_ResSVID_SpecificCmd = 393,
        BIST_Invalid_Message_Received = 394,
        BcdDevice = bcdDevice,
        BillboardDevCategory = 395,
        /// <summary>
        /// C2PDCAP_EPR_Supported_as_Sink is 396, independent of EPR_Supported_As_Snk (49) and of
        /// every other EPR sink name in this enum.
        /// </summary>
        C2PDCAP_EPR_Supported_as_Sink = 396,
        C2_Cable_Connected = 397,
        C2_Gen2_Board_Connected = 398,
        /// <summary>
        /// CABLE_ACTIVE_ELEMENT (399) is a new value, not Active_Cable_Active_Element (300). In
        /// contrast, ACTIVE_CABLE_U3CLD_POWER above is a true alias. An all-caps spelling alone
        /// does not show whether a name shares its first-block value.
        /// </summary>
        CABLE_ACTIVE_ELEMENT = 399,
        CABLE_IS_MODE_FIXED = 400,
        CABLE_LANES_SUPPORTED = 401,
        /// <summary>
        /// CABLE_LATENCY aliases Cable_Latency (16). CABLE_LATENCY_DELAY on the next line is an
        /// independent 402.
        /// </summary>
        CABLE_LATENCY = Cable_Latency,
        CABLE_LATENCY_DELAY = 402,
        /// <summary>
        /// CABLE_MAX_TEMP (403) and CABLE_SHUTDOWN_TEMP (413) are new values. They differ from
        /// Active_Cable_Max_Operating_Temp (292) and Active_Cable_Shutdown_Temp (294).
        /// </summary>
        CABLE_MAX_TEMP = 403,
        CABLE_MODE_MASK = 404,
        CABLE_MODE_MAX = 405,
        CABLE_MODE_MIN = 406,
        CABLE_MODE_PARITY = 407,
        CABLE_MODE_VALUE = 408,
        CABLE_OPTICAL_ISOLATION = 409,
        CABLE_PHY_CONNECTION_TYPE = 410,
        CABLE_SBU_SUPPORT = 411,
        CABLE_SBU_TYPE = 412,
        CABLE_SHUTDOWN_TEMP = 413,
        CABLE_SOP__CONTROLLER = 414,
        /// <summary>
        /// Alias of Cable_Superspeed_Support (20). CABLE_SUPPORT on the line after it is an
        /// unrelated 415.
        /// </summary>
        CABLE_SUPERSPEED_SUPPORT = Cable_Superspeed_Support,
        CABLE_SUPPORT = 415,
        CABLE_SVID_VALUE = 416,
        /// <summary>
        /// CABLE_TERMINATION has its own value, 417. CABLE_TERMINATION_TYPE on the next line
        /// aliases Cable_Termination_Type (21), so the two CABLE_TERMINATION names do not compare
        /// equal.
        /// </summary>
        CABLE_TERMINATION = 417,
        CABLE_TERMINATION_TYPE = Cable_Termination_Type,
        CABLE_USB2_HUB_HOPS = 418,
        CABLE_USB2_SUPPORTED = 419,
        CABLE_USB4_ASYMMETRIC_MODE = 420,
        CABLE_USB_COMPLAINCE_CAPABILITY = 421,
        CABLE_USB_GEN = 422,
        /// <summary>
        /// Mixed-case alias of Cable_USB_Highest_Speed (306).
        /// </summary>
        CABLE_USB_Highest_Speed = Cable_USB_Highest_Speed,
        /// <summary>
        /// Alias of Cable_VBUS_Current (22).
        /// </summary>
        CABLE_VBUS_CURRENT = Cable_VBUS_Current,
        CABLE_VDO9_SOP_CONTROLLER = 423,
        CABLE_XID = 424,
        CANPWRSNK_AN_PRSWP = 425,
        /// <summary>
        /// CAPTIVECABLE is one of three aliases of Captive_Cable (27), along with CaptiveCable and
        /// Captive_Cable_Info. Captive (495), CaptiveCableAvailable (496) and IscaptiveCable (718)
        /// are separate values.
        /// </summary>
        CAPTIVECABLE = Captive_Cable,
        CBLE_TRANS_MODE_U3U0 = 426,
        CBL_ModuleDevice_Port_Type = 427,
        CBL_VDO_PRODUCT_TYPE = 428,
        CBL_VIF_CHUNKED_SUPPORT = 429,
        CGM_USB_C_VIF_PD_NUMBATTERYSRTPORT = 430,
        CGM_USB_C_VIF_PD_NUMFIXEDBATTERY = 431,
        CNTRL_TYPE_C_IMPLEMENTS_TRY_SNK = 432,
        CNTRL_TYPE_C_IS_VCONN_POWERED_ACCESSORY = 433,
        CONFIG_TYPE_C_IMPLEMENTS_TRY_SNK = 434,
        CONFIG_TYPE_C_IMPLEMENTS_TRY_SRC = 435,
        /// <summary>
        /// CONNECTOR_TYPE and ConnectorType both equal Connector_Type (31). VIF_ConnectorType
        /// (1274) does not.
        /// </summary>
        CONNECTOR_TYPE = Connector_Type,
        /// <summary>
        /// CORD_ACCEPT_PRSWAP_AS_SINK_VIF (436) is one more independent value among the names that
        /// resemble the PR swap fields. Only ACCEPTS_PR_SWAP_AS_SNK shares the value 1.
        /// </summary>
        CORD_ACCEPT_PRSWAP_AS_SINK_VIF = 436,
        /// <summary>
        /// The CTS2_ names run from 437 to 446 in ordinal text order. CTS2_Unconstrained_Power
        /// (445) does not equal Unconstrained_Power (191). Likewise,
        /// CTS2_Unchunked_Extended_Messages_Supported (444) does not equal
        /// Unchunked_Extended_Messages_Supported (190).
        /// </summary>
        CTS2_Is_Captive_Cable_Present = 437,
        CTS2_PD_Power_As_Source = 438,
        CTS2_PortPwrDualRole = 439,
        CTS2_USB_Comm_Capable = 440,
        CTS2_USB_Device_Capable = 441,
        CTS2_USB_Host_Capable = 442,
        CTS2_USB_Suspend_May_Be_Cleared = 443,
        CTS2_Unchunked_Extended_Messages_Supported = 444,
        CTS2_Unconstrained_Power = 445,
        CTS2_has_invariant_source_capabilities = 446,
        /// <summary>
        /// CTS_CurrentStateMachine (447) is not Type_C_State_Machine (184) or any of that member's
        /// aliases.
        /// </summary>
        CTS_CurrentStateMachine = 447,
        CTS_DeviceType = 448,
        /// <summary>
        /// CTS_EPR_Mode_Capable is 449, while EPR_Mode_Capable is 47. A value written under one
        /// name is not recognised under the other.
        /// </summary>
        CTS_EPR_Mode_Capable = 449,
        CTS_FACTORY_STATIC_CABLE_FAKE_DR_SWAP_SUPPORTED = 450,
        CTS_FACTORY_STATIC_EMARKER_FAKE_DR_SWAP_SUPPORTED = 451,
        CTS_FACTORY_STATIC_EMARKER_PRESENT = 452,
        /// <summary>
        /// The five CTS_Factory_ names with numbers 14 to 18 take 453 to 457. The numbers inside
        /// the names do not match their values or any first-block position.
        /// </summary>
        CTS_Factory_14_SOP_Caps_Exists = 453,
        CTS_Factory_15_SOPPrime_Caps_Exists = 454,
        CTS_Factory_16_SOPDbgPrime_Caps_Exists = 455,
        CTS_Factory_17_SOPDoublePrime_Caps_Exists = 456,
        CTS_Factory_18_SOPDbgDoublePrime_Caps_Exists = 457,
        CTS_Factory_3_Tethered_Device = 458,
        CTS_Factory_92_Source_Power_rating = 459,
        CTS_PPS_Type = 460,
        CTS_PPS_max_curr = 461,
        CTS_PPS_sink_min_volt = 462,
        CTS_SOP = 463,
        CTS_SOP1 = 464,
        CTS_SOP2 = 465,
        CTS_SOP_DEBUG = 466,
        CTS_SOP_DEBUG2 = 467,
        CTS_SW_BIST_TMODE = 468,
        CTS_SourceConType = 469,
        CTS_SupplyType = 470,
        CTS_max_curr_SPR_EPR_Fixed = 471,
        CTS_max_pow_SPR_E = 472,
        CTS_max_volt_SPR_E = 473,
        CTS_min_volt_SPR_EPR_Fixed = 474,
        /// <summary>
        /// CTS_number_of_Source_PPO (475) is independent of Num_Src_PDOs (80), NoOfSourcePdos (776)
        /// and NumberOfSrcPDO (779).
        /// </summary>
        CTS_number_of_Source_PPO = 475,
        CTS_peak_current_PDO1 = 476,
        CURRENT_MAXIMUM = 477,
        CUSTOM_MIN = 478,
        /// <summary>
        /// C_ChunkingCTS (479) and S_ChunkingCTS (1016) are unrelated numbers despite the shared
        /// suffix. Neither equals Chunking_Implemented (29).
        /// </summary>
        C_ChunkingCTS = 479,
        CableSOPRequestSeen = 480,
        Cable_CRC_Calculated = 481,
        /// <summary>
        /// Cable_FW_Version (482) and Cable_HW_Version (483) are new values, not aliases of
        /// Cable_FW_Vers (14) and Cable_HW_Vers (15).
        /// </summary>
        Cable_FW_Version = 482,
        Cable_HW_Version = 483,
        Cable_Is_Captive_Field = 484,
        Cable_PID_supported = 485,
        Cable_Plug_Type = 486,
        Cable_SOPDD_DEBUG_Capable = 487,
        Cable_SOPD_DEBUG_Capable = 488,
        /// <summary>
        /// Cable_SOP_Capable is 489, separate from SOP_Capable (128) and SOP_P_Capable (129).
        /// </summary>
        Cable_SOP_Capable = 489,
        Cable_VID_Product_Feature_Supported = 490,
        Cable_VID_supported = 491,
        Can_Be_Device = 492,
        Capability = 493,
        Capability_Mismatch_Support = 494,
        Captive = 495,
        /// <summary>
        /// Alias of Captive_Cable (27), the same value as CAPTIVECABLE.
        /// </summary>
        CaptiveCable = Captive_Cable,
        CaptiveCableAvailable = 496,
        CaptiveCableStatus = 497,
        Captive_Cable_0CTS = 498,
        Captive_Cable_Support = 499,
        CertStat_VDO_XID_SOP = 500,
        ChunkReportModel = 501,
        CommandStatus = 502,
        CompMaxCurrent = 503,
        CompMaxVoltage = 504,
        CompMinVoltage = 505,
        CompPeakCurrentCapability = 506,
        CompPowerSupplytype = 507,
        CompProgrammablePowerSupplytype = 508,
        CompVoltage = 509,
        Configurable_Volt_Max = 510,
        ConnectorType = Connector_Type,
        Connector_Present = 511,
        ContentOctetsLength = 512,
        Current_Partner_CableMode = 513,
        /// <summary>
        /// DATA_CAPABLE_AS_USB_DEVICE (32) and DATA_CAPABLE_AS_USB_HOST (34) alias the non-SOP
        /// Data_Capable members. The shorter DATA_CAP_AS_USB_DEVICE two lines down is a new value,
        /// 514.
        /// </summary>
        DATA_CAPABLE_AS_USB_DEVICE = Data_Capable_As_USB_Device,
        DATA_CAPABLE_AS_USB_HOST = Data_Capable_As_USB_Host,
        DATA_CAP_AS_USB_DEVICE = 514,
        DATA_CAP_AS_USB_HOST_CABLE = 515,
        DCS_Model = 516,
        DEVICE_FFT_SPEED = 517,
        DEVICE_FFT_STATUS = 518,
        DEVICE_TYPE = 519,
        DEVICE_VDM_Version = 520,
        DFPD_Pin_Assignment = 521,
        DFP_CDB_SpecRev = 522,
        DFP_CDP_CHgTyp_EnDis = 523,
        DFP_SDP_CHgTyp_EnDis = 524,
        DFP_Support_by_Port1 = 525,
        DHR_Response_A = 526,
        /// <summary>
        /// DPAM_Ver is 527. It is not DPAM_Version (339), whose name differs only by its ending.
        /// </summary>
        DPAM_Ver = 527,
        DPDev = 528,
        DPDgctype = 529,
        DPPRS = 530,
        DPVDM_PortCapability = 531,
        DP_ALT_SVID_MAX = 532,
        DP_ALT_SVID_MIN = 533,
        DP_ALT_SVID_RES = 534,
        DP_Alt_Mode_UFP_Device_type_Cap = 535,
        DP_Alt_Mode_Version_Support = 536,
        DP_Alt_Mode_Version_Type = 537,
        DP_Cable_DFPD_Pin_Assignment = 538,
        DP_Cable_DP_2_0_LL_Loss_Budget_Support = 539,
        DP_Cable_Support_Pin_Assig_B6 = 540,
        DP_Cable_UFPD_Pin_Assignment = 541,
        /// <summary>
        /// DP_Capabilitiy (542) and DP_Capability (543) are two distinct values. Neither equals
        /// SOP_DP_Capability (342) or its alias SOP_DPCapability.
        /// </summary>
        DP_Capabilitiy = 542,
        DP_Capability = 543,
        DP_DPAM_VERSION = 544,
        DP_PortCapability = 545,
        DP_SOP_Type = 546,
        DP_Signaling_Rate_Support = 547,
        DP_Version = 548,
        DRD_DFP_TO_UFPLBL_U44 = 549,
        DRP = 550,
        DRPSwapIndicator = 551,
        DRSToDFP = 552,
        DRSToUFP = 553,
        /// <summary>
        /// DR_SWAP_DFP (554), DRSToDFP (552), Dr_Swap_To_DFP (603) and EN_DR_Swap_DFP (617) are all
        /// independent of DR_Swap_To_DFP_Supported (44). The UFP names match in the same way
        /// against DR_Swap_To_UFP_Supported (45).
        /// </summary>
        DR_SWAP_DFP = 554,
        DR_SWAP_UFP = 555,
        DSCVRYINIT_SOP1_BCDDEVLBL_U12 = 556,
        DSCVRYINIT_SOP_BCDDEVLBL_U13 = 557,
        DUTDataFlag = 558,
        DUTNameExists = 559,
        /// <summary>
        /// DUT_BC_1_2 (560) is not BC_1_2_Support (11). SNK_Supports_BC_1_2 and RT_BC1_2_Mode are
        /// further separate values.
        /// </summary>
        DUT_BC_1_2 = 560,
        DUT_Current_Type_C_State_Machine = 561,
        DUT_Device_Speed = 562,
        DUT_SS_BToUsbOCTSControl = 563,
        DUT_Type_C_Can_Act_As_Device = 564,
        DUT_Type_C_Power_SRC = 565,
        DUT_UFP_VBUS = 566,
        DUT_USB_Func = 567,
        DataCapablepartnerasUSBDevice = 568,
        DataCapablepartnerasUSBHost = 569,
        DataRole_Swap_bit_is_Disabled_SinkEnabled = 570,
        DataSwapAsDFP = 571,
        DataSwapAsUFP = 572,
        DataSwpA = 573,
        /// <summary>
        /// Alias of Data_Capable_As_USB_Device_SOP (33), differing only in the case of "as". The
        /// next line maps the host name to 35.
        /// </summary>
        Data_Capable_as_USB_Device_SOP = Data_Capable_As_USB_Device_SOP,
        Data_Capable_as_USB_Host_SOP = Data_Capable_As_USB_Host_SOP,
        Data_Role = 574,
        Data_Role_Swap_Support = 575,
        /// <summary>
        /// The seven DefVal_ names take 576 to 582. The numbers inside them do not relate to their
        /// values.
        /// </summary>
        DefVal_F_103_CHKOVERLOADCURR_103_DECODEDVAL = 576,
        DefVal_F_122_OP_CUR_122_DECODEDVAL = 577,
        DefVal_F_124_PDO_TYPE_124_DECODEDVAL = 578,
        DefVal_F_125_MIN_VALT1_125_DECODEDVAL = 579,
        DefVal_F_45_SOURCERTYPE1_45_DECODEDVAL = 580,
        DefVal_F_50_CHKOVERLOADCURR_50_DECODEDVAL = 581,
        DefVal_N_12_SOURCERTYPE_12_DECODEDVAL = 582,
        Dev_Sp_PUT_As_DFP = 583,
        DeviceCarrier_ProductType = 584,
        /// <summary>
        /// DeviceType and Device_Type both alias DEVICE_TYPE (519). DEVICE_TYPE is itself a new
        /// literal value, so this chain ends at 519, not at a first-block member.
        /// </summary>
        DeviceType = DEVICE_TYPE,
        Device_ID = 585,
        Device_Type = DEVICE_TYPE,
        /// <summary>
        /// Alias of Device_Speed (41), differing only in case. DUT_Device_Speed (562) and
        /// USB_Device_Speed (1160) are separate values.
        /// </summary>
        Device_speed = Device_Speed,
        DirectSVIDTest_DFPUFP = 586,
        DirectSVIDTest_DFPUFP_Port_DFP_UFP_Mode_Max = 587,
        DirectSVIDTest_DFPUFP_Port_DFP_UFP_Mode_Min = 588,
        DirectSVIDTest_DFPUFP_Port_DFP_UFP_SVID = 589,
        DirectSVIDTest_DFPUFP_Port_Is_Mode_Fixed = 590,
        DirectSVIDTest_DFPUFP_Port_Mode_en = 591,
        Discover_Max_VDOsSop = 592,
        Discover_dfp = 593,
        Discover_ufp = 594,
        DisplayPortDeviceType = 595,
        /// <summary>
        /// Display_Port_Alt_Mode_Device_type (596) and DisplayPortDeviceType (595) above are both
        /// independent of DP_Alt_Mode_Device_Type (338).
        /// </summary>
        Display_Port_Alt_Mode_Device_type = 596,
        Display_Port_Alt_Mode_Module_DPAM_Version = 597,
        Display_Port_Alt_Mode_Module_Max_DP_Sig_Rate_Support = 598,
        Display_Port_Alt_Mode_Module_SOP_DP_Capability = 599,
        DonType = 600,
        DotNetBar_BrivatraData_VIF_PDO_Power_Supply_Type = 601,
        DotNetBar_BrivatraData_VIF_PDO_Programmable_Power_Supply = 602,
        /// <summary>
        /// Dr_Swap_To_DFP differs from DR_Swap_To_DFP_Supported in letters and case, and holds 603
        /// rather than 44.
        /// </summary>
        Dr_Swap_To_DFP = 603,
        Dr_Swap_To_UFP = 604,
        Drsw_Capablity_dfp = 605,
        Drsw_Capablity_ufp = 606,
        Dual_Role_Power = 607,
        Dual_StaticPortRole = 608,
        DutRole = 609,
        Dynamic_Power_Role = 610,
        EMCA_Support = 611,
        /// <summary>
        /// ENA_TYPE_C_TRY_SNK (612), like CNTRL_TYPE_C_IMPLEMENTS_TRY_SNK and
        /// CONFIG_TYPE_C_IMPLEMENTS_TRY_SNK, is its own number. Only the alias
        /// TYPE_C_IMPLEMENTS_TRY_SNK shares Type_C_Implements_Try_SNK's 174.
        /// </summary>
        ENA_TYPE_C_TRY_SNK = 612,
        ENA_TYPE_C_TRY_SRC = 613,
        ENUMPDO_CTS_VIF_Cap_Snk = 614,
        ENUMPD_PDO_ParamName_EPRModeCap = 615,
        ENUMPD_PDO_ParamName_EPRSupportedAsSrc = 616,
        EN_DR_Swap_DFP = 617,
        EN_DR_Swap_UFP = 618,
        EN_PD_support = 619,
        /// <summary>
        /// EN_Type_C_Port_On_Hub is 620, not Type_C_Port_On_Hub (181).
        /// </summary>
        EN_Type_C_Port_On_Hub = 620,
        EN_USB_Data_Device_CBL = 621,
        EN_USB_Data_Host_CBL = 622,
        EPL = 623,
        EPRCapOfCable = 624,
        EPRCapOfDUT = 625,
        EPRModeCapableAsSnk = 626,
        /// <summary>
        /// EPRSupportedAsSink is a new value, 627, and it is the target of the alias
        /// EPR_Supported_as_Sink further down.
        /// </summary>
        EPRSupportedAsSink = 627,
        EPR_AVS_PDP = 628,
        EPR_AsSrc_Port1 = 629,
        EPR_CAPTIVE_CABLE = 630,
        EPR_Capability_Supported_as_EPR_Sink = 631,
        EPR_Capable_Elem = 632,
        EPR_Capable_Snk = 633,
        EPR_Capable_Src = 634,
        EPR_Input_Current_Draw = 635,
        EPR_M_CAP_CHK_VCONN = 636,
        EPR_M_HAS_INVARIANT_VAL = 637,
        EPR_Mode_Capable_Cable = 638,
        /// <summary>
        /// EPR_SUPPORTED_AS_A_SNK (639) and EPR_SUPPORTED_AS_A_SRC (640) are new values. They
        /// differ from EPR_Supported_As_Snk (49) and EPR_Supported_As_Src (48).
        /// </summary>
        EPR_SUPPORTED_AS_A_SNK = 639,
        EPR_SUPPORTED_AS_A_SRC = 640,
        EPR_Sink_Capability = 641,
        EPR_Sink_Hub_UFP_PDP = 642,
        EPR_Source_Capability = 643,
        EPR_Src_Snk_Cap_Snk_isSupported = 644,
        EPR_Src_Snk_Cap_Src_isSupported = 645,
        EPR_Support_As_Sink = 646,
        EPR_Support_as_Src = 647,
        /// <summary>
        /// Alias of EPRSupportedAsSink, so it holds 627, a value from the trailing block.
        /// </summary>
        EPR_Supported_as_Sink = EPRSupportedAsSink,
        /// <summary>
        /// Alias of EPR_Supported_As_Src, so it holds 48, a value from the first block.
        /// </summary>
        EPR_Supported_as_Src = EPR_Supported_As_Src,
        EUTType = 648,
        /// <summary>
        /// EUT_TYPE copies EUTType (648) on the line above. An alias may name any member, including
        /// another new name.
        /// </summary>
        EUT_TYPE = EUTType,
        Emarker_Present = 649,
        EngrMode = 650,
        EnumPort = 651,
        Enum_VC_PD_ElementName = 652,
        Expt_PDO_Type = 653,
        FAST_ROLE_SWAP_SUPPORTED_AS_INITIAL_SINK = 654,
        FIXED_PWR_CAPABILITY = 655,
        FRS_Type_C_Current = 656,
        FRSwapInitialSrcDefCurrent_Port1 = 657,
        FRSwapReqdTypeCCurrent = 658,
        /// <summary>
        /// Alias of FR_Swap_Reqd_Type_C_Current_As_Initial_Source (50). FRSwapReqdTypeCCurrent
        /// (658) above is a different value.
        /// </summary>
        FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE = FR_Swap_Reqd_Type_C_Current_As_Initial_Source,
        /// <summary>
        /// Alias of FR_Swap_Supported_As_Initial_Sink (51).
        /// FAST_ROLE_SWAP_SUPPORTED_AS_INITIAL_SINK (654) and fast_role_swap_initial_sink_support
        /// (1372) are separate values.
        /// </summary>
        FR_SWAP_SUPPORTED_AS_INITIAL_SINK = FR_Swap_Supported_As_Initial_Sink,
        FR_Swap = 659,
        FR_Swap_Caps_Static = 660,
        FixedMinVltage = 661,
        FixedSupply = 662,
        Fixed_Voltage = 663,
        FlagsByte = 664,
        GETPC_DisableMaxVbus = 665,
        GETPC_InternalPwrLoss = 666,
        GlobalTestStatus_Name = 667,
        HAS_CTI_IN_EPR_MODE = 668,
        HOST_FFT_SPEED = 669,
        HOST_FFT_STATUS = 670,
        HSADC_CC_Line = 671,
        /// <summary>
        /// HWVERSION (672) and HWVersionNo (673) are distinct from each other and from every
        /// first-block hardware version member.
        /// </summary>
        HWVERSION = 672,
        HWVersionNo = 673,
        HardwareValue = 674,
        Hidden_USB_SourcePowerData = 675,
        HighCapSet = 676,
        /// <summary>
        /// HighCap_Set aliases HighCapSet (676). Neither equals Higher_Capability_Set (54).
        /// </summary>
        HighCap_Set = HighCapSet,
        HighestNewOpCurrent_H1_Port1_SNK = 677,
        HighestNewOpVoltage_H1_Port1_SNK = 678,
        /// <summary>
        /// Host_Suspend_Support is 679, separate from Host_Suspend_Supported (60).
        /// </summary>
        Host_Suspend_Support = 679,
        I3_0_TestCases_Max_Spec = 680,
        /// <summary>
        /// The IDX_ names occupy 681 to 696. Their _EPR variants sit next to the base names only
        /// because of text order, and each has its own number.
        /// </summary>
        IDX_APDO_EPR_TYPE = 681,
        IDX_APDO_TYPE = 682,
        IDX_DPOWER = 683,
        IDX_MAX_CRNT = 684,
        IDX_MAX_CRNT_EPR = 685,
        IDX_MAX_V_LSB = 686,
        IDX_MAX_V_LSB_EPR = 687,
        IDX_MIN_V = 688,
        IDX_MIN_V_EPR = 689,
        IDX_PDO_TYPE_0 = 690,
        IDX_PK_CRNT = 691,
        IDX_PK_CRNT_EPR = 692,
        IDX_PWR_LSB = 693,
        IDX_SRC_SINK_CBL = 694,
        IDX_V_LSB = 695,
        IDX_V_LSB_EPR = 696,
        ID_Header_Port_Connector_Type_SOP = 697,
        IMETER_BCSrcDetect2 = 698,
        IS_CAP_CABBLE = 699,
        /// <summary>
        /// IS_DR_SWAP_TO_DFP_SUPPORTED (700) and IS_DR_SWAP_TO_UFP_SUPPORTED (701) are separate
        /// from DR_Swap_To_DFP_Supported (44) and DR_Swap_To_UFP_Supported (45).
        /// </summary>
        IS_DR_SWAP_TO_DFP_SUPPORTED = 700,
        IS_DR_SWAP_TO_UFP_SUPPORTED = 701,
        IS_MODE_FIXED = 702,
        Initiate_PR_Swap = 703,
        InvalidContent = 704,
        InvalidContent_GSI = 705,
        IsCableC2C = 706,
        IsSOPPVdmVersion_2_1 = 707,
        Is_Atempts_Discov_Id_UFP_Supported = 708,
        Is_Discov_ID_Resp_ACK_Not_Sent_SOPPrime = 709,
        Is_Discov_Id_DFP_Supported = 710,
        Is_Discov_Id_UFP_Supported = 711,
        Is_PDUT_SOP_Capable = 712,
        Is_Port_C = 713,
        Is_Port_D = 714,
        /// <summary>
        /// Is_SecurityMsgTXSupported (715) and Is_SecurityMsgTXSupported_SOPP (716) are independent
        /// of Security_Msgs_Supported (117) and Security_Msgs_Supported_SOP (118).
        /// </summary>
        Is_SecurityMsgTXSupported = 715,
        Is_SecurityMsgTXSupported_SOPP = 716,
        Is_UUT_VCONN_Source_Capable1 = 717,
        IscaptiveCable = 718,
        /// <summary>
        /// Alias of Manufacturer_Info_PID (65). The next line maps VID to Manufacturer_Info_VID
        /// (69). The _Port members get no alias here.
        /// </summary>
        MANUFACTURER_INFO_PID = Manufacturer_Info_PID,
        MANUFACTURER_INFO_VID = Manufacturer_Info_VID,
        MAX_SRC_PDP = 719,
        /// <summary>
        /// MAX_VBUS_VLT_VDM_V2 is a new value, 720, and does not equal Max_VBUS_Voltage_Vdm_V2
        /// (72). This holds even though "Max_VBUS_Vlt_VDM_V2" is the Description text on that
        /// member and on VPD_Max_VBUS_Voltage.
        /// </summary>
        MAX_VBUS_VLT_VDM_V2 = 720,
        MAX_VOLTAGE_VAL = 721,
        /// <summary>
        /// The two MFR0223_ names take 722 and 723. They are ordinary members with no link to
        /// USB4_DFP_Supported or the USB4 router members.
        /// </summary>
        MFR0223_USBPD_TC_00219_Check_VIF_Field_for_USB4_DFP_Device = 722,
        MFR0223_USBPD_TC_00222_Check_VIF_Field_for_USB4_Router_TC = 723,
        MINIMUM_CURRENT = 724,
        /// <summary>
        /// MODAL_OPERATION has its own value, 725. MODAL_OPERATION_SUPPORTED below and
        /// ModalOperationSupported both alias Modal_Operation_Supported (73).
        /// </summary>
        MODAL_OPERATION = 725,
        MODAL_OPERATION_SUPPORTED = Modal_Operation_Supported,
        MODE_MASK = 726,
        MODE_MAX = 727,
        MODE_MIN = 728,
        MODE_PARITY = 729,
        MODE_VALUE = 730,
        MOI_Protocol_Info = 731,
        MOS = 732,
        MachineVersion = 733,
        /// <summary>
        /// Major_Version (734) and Rev_Ver_Major (936) are independent of PD_Spec_Version_Major
        /// (287) and PD_Spec_Revision_Major (285).
        /// </summary>
        Major_Version = 734,
        Manage_CAB_FRS_Support = 735,
        MaxCurrent = 736,
        MaxPower = 737,
        MaxPowerDemand = 738,
        MaxVoltage = 739,
        MaxVoltageEmbedded_Desc = 740,
        MaxVoltageEmbedded_ResSVID_SpecificCmd = 741,
        /// <summary>
        /// Max_Current and Max_Voltage alias the new MaxCurrent (736) and MaxVoltage (739).
        /// maxVoltage near the end also resolves to 739, so three spellings share that value.
        /// </summary>
        Max_Current = MaxCurrent,
        Max_Output_Current = 742,
        Max_Output_Voltage = 743,
        Max_Voltage = MaxVoltage,
        MaximumCurrent = 744,
        MaximumSourcingPowerPDP = 745,
        MaximumVoltage = 746,
        Maximum_Allowable_Power = 747,
        /// <summary>
        /// Maximum_Current aliases MaximumCurrent (744) and Maximum_Voltage aliases MaximumVoltage
        /// (746). These do not equal MaxCurrent or MaxVoltage.
        /// </summary>
        Maximum_Current = MaximumCurrent,
        Maximum_Operating_Current10ma_10 = 748,
        Maximum_VBUS_Current = 749,
        Maximum_Voltage = MaximumVoltage,
        Maximum_Voltage_Snk = 750,
        Message_DFP_Cable = 751,
        Message_DFP_Cable_DBG = 752,
        Message_DUT_SINK = 753,
        Message_UFP_Cable = 754,
        Message_UFP_Cable_DBG = 755,
        MinVoltage = 756,
        MinVoltageOut = 757,
        Min_Output_Voltage = 758,
        /// <summary>
        /// Min_Voltage copies MinVoltage (756). Minimum_Voltage, three lines down, copies
        /// MinimumVoltage (760), a different number.
        /// </summary>
        Min_Voltage = MinVoltage,
        Min_VoltageProg = 759,
        MinimumVoltage = 760,
        Minimum_Voltage = MinimumVoltage,
        ModalOperationSupported = Modal_Operation_Supported,
        Modal_Operation_Sptd_SOP = 761,
        /// <summary>
        /// Mode_Mask aliases MODE_MASK (726). It is unrelated to SVID_Mode_Recog_Mask (160) and
        /// CABLE_MODE_MASK (404).
        /// </summary>
        Mode_Mask = MODE_MASK,
        Mode_Status_Resp = 762,
        Mode_value_VDO_VDO = 763,
        Module_Active_Port = 764,
        Mon_Port_C = 765,
        /// <summary>
        /// NA (766) and TST_NA (1107) are ordinary members with distinct values. Neither equals
        /// None (0) or NotSet (361).
        /// </summary>
        NA = 766,
        /// <summary>
        /// Alias of No_USB_Suspend_May_Be_Set (77).
        /// </summary>
        NO_USB_SUSPEND_MAY_BE_SET = No_USB_Suspend_May_Be_Set,
        /// <summary>
        /// Alias of Num_Fixed_Batteries (78). NUM_OF_FIX_BATT_SLOTS (768),
        /// pdc2_vifNum_Fixed_Batteries (1409) and UUT_RESPONDER_NUM_FIXED_BATTERIES (1189) are
        /// separate values.
        /// </summary>
        NUM_FIXED_BATTERIES = Num_Fixed_Batteries,
        NUM_HOTSWAP_BATTERIES = 767,
        NUM_OF_FIX_BATT_SLOTS = 768,
        NUM_SWAPPABLE_BATTERIES = 769,
        NUM_SWAP_BATTS = 770,
        NU_HFR = 771,
        NU_Smart_Power_Rule = 772,
        NU_Supports_USB4_Gen3 = 773,
        NameofDevice = 774,
        /// <summary>
        /// NoOfSinkPdos (775), Num_Snk_PDO_Cnt_Value (778) and vif_var_d_num_sink_pdo (1418) all
        /// differ from Num_Snk_PDOs (79).
        /// </summary>
        NoOfSinkPdos = 775,
        NoOfSourcePdos = 776,
        NumOfBatterySlots = 777,
        /// <summary>
        /// NumSrcPDOs copies Num_Src_PDOs (80). NoOfSourcePdos (776) and NumberOfSrcPDO (779) do
        /// not.
        /// </summary>
        NumSrcPDOs = Num_Src_PDOs,
        Num_Snk_PDO_Cnt_Value = 778,
        NumberOfSrcPDO = 779,
        OpCurrent = 780,
        OpPowerFixed = 781,
        Operating_Current = 782,
        Operational = 783,
        OperationalCurrentMaximum = 784,
        P2F_Optional_USB_Type_C_Battery_Type = 785,
        PD2VCONNSwap = 786,
        PD3Sink = 787,
        PD3_Auto_Unchunk = 788,
        PD3_CAP_AT_512V = 789,
        PD3_Power_Dual_role = 790,
        /// <summary>
        /// The upper-case PDO1_ names (791 to 794) sort before PDO_Type because '1' comes before
        /// '_' in ordinal order. The mixed-case Pdo1_ names further down are a separate run
        /// starting at 867.
        /// </summary>
        PDO1_DR_Data_Role_Ptr_1 = 791,
        PDO1_DR_Power_Role_Ptr_2 = 792,
        PDO1_USB_Comm_Capable_Ptr_111 = 793,
        PDO1_Unchunk_Extended_Ptr_112 = 794,
        PDO_Type = 795,
        /// <summary>
        /// PD_Port_Type (88) has seven aliases: PDPORTTYPE, PDPortType, PDPort_Type, PDPort_type,
        /// PD_PORT_TYPE, Pd_Port_Type and USBPD_PORT_TYPE. PDPort_Type and PDPort_type differ only
        /// by case and are still two legal identifiers. ToString on 88 may print any of the eight
        /// names.
        /// </summary>
        PDPORTTYPE = PD_Port_Type,
        PDPortType = PD_Port_Type,
        PDPort_Type = PD_Port_Type,
        PDPort_type = PD_Port_Type,
        /// <summary>
        /// PDPowerAsSink and PD_Power_as_Sink alias PD_Power_As_Sink (89). PDPowerAsSource and
        /// PD_POWER_AS_SOURCE alias PD_Power_As_Source (90). PD_PowerAsSrc (806) and
        /// CTS2_PD_Power_As_Source (438) are new values.
        /// </summary>
        PDPowerAsSink = PD_Power_As_Sink,
        PDPowerAsSource = PD_Power_As_Source,
        PD_0_6_USB_TYPE_C_SET_SOURCE_VCONN_CAPABILITY = 796,
        PD_2_0_Compliant_Status = 797,
        PD_3_0_Element = 798,
        PD_Firmware_Version = 799,
        PD_Hardware_Version = 800,
        PD_MODE_ENABLED = 801,
        PD_MODULE_ADI_USB_PD_PS_SUPP = 802,
        PD_MODULE_DP_ALTMODE_DEVICE_TYPE_SRC = 803,
        PD_MODULE_SOP_DISPLAY_PORT_FPDO_SRC = 804,
        PD_PORT_TYPE = PD_Port_Type,
        PD_POWER_AS_SOURCE = PD_Power_As_Source,
        PD_PRODUCT_TYPE = 805,
        PD_PowerAsSrc = 806,
        PD_Power_As_Sink_curr_External_Power = 807,
        PD_Power_as_Sink = PD_Power_As_Sink,
        PD_Rev_2_Tester_USB_Communications_Capabale_SRC = 808,
        PD_SOP_PSwapVDM_Support = 809,
        /// <summary>
        /// Alias of PD_Specification_Revision (92). PD_Spec_Revision (812), SPEC_REV (977) and
        /// SpecRevision (1050) are all separate values.
        /// </summary>
        PD_SPECIFICATION_REVISION = PD_Specification_Revision,
        PD_SPEC_REVISIONLBL_U92 = 810,
        PD_SPEC_REVISION_FPDO_SRC = 811,
        PD_Spec_Revision = 812,
        PD_Spec_Revision_Version = 813,
        PD_Spec_Version = 814,
        PD_Support_by_Port1 = 815,
        PD_VCONN_SWAP_TO_OFF_SUPPORTED = 816,
        PD_VCONN_SWAP_TO_ON_SUPPORTED = 817,
        /// <summary>
        /// PD_VI_Modal_Operation_Supported_SOP (818) and Modal_Operation_Sptd_SOP (761) do not
        /// equal Modal_Operation_Supported_SOP (74).
        /// </summary>
        PD_VI_Modal_Operation_Supported_SOP = 818,
        PD_VI_Responds_To_Discov_SOP_DFP = 819,
        PD_VI_Responds_To_Discov_SOP_UFP = 820,
        PDorCBLRequestSeen = 821,
        /// <summary>
        /// PID_CTS_CABLE_NUM_SVIDS_MAX (822) and PID_CTS_CABLE_NUM_SVIDS_MIN (823) are not
        /// Cable_Num_SVIDs_Max (17) or Cable_Num_SVIDs_Min (18).
        /// </summary>
        PID_CTS_CABLE_NUM_SVIDS_MAX = 822,
        PID_CTS_CABLE_NUM_SVIDS_MIN = 823,
        PID_CTS_CABLE_SVIDS_SOP_MAX_2 = 824,
        PID_CTS_CABLE_SVIDS_SOP_MIN_2 = 825,
        PID_CTS_CABLE_TYPE = 826,
        PID_CTS_DISCOVER_SVIDS_VDM_STANDARD_OR_FREE_CHOICE_SEQ = 827,
        PID_CTS_FIXED_SVIDS_VDM_STANDARD_OR_FREE_CHOICE_SEQ = 828,
        PID_CTS_RESPONDS_TO_DISCOV_SOP_DFP = 829,
        PID_CTS_RESPONDS_TO_DISCOV_SOP_UFP = 830,
        PID_CTS_SVIDS_SOP_MAX = 831,
        PID_CTS_SVIDS_SOP_MIN = 832,
        PID_CTS_VIF_CABLE_SVIDS_SVID_2 = 833,
        PID_CTS_VIF_SVIDs_SVID = 834,
        PID_Embedded_ResSVID_SpecificCmd = 835,
        /// <summary>
        /// PID_supported is 836. PID (93), PID_SOP (94) and USB_PID (1173) are other values.
        /// </summary>
        PID_supported = 836,
        PORT_PD = 837,
        PORT_POWER_TYPE = 838,
        /// <summary>
        /// Alias of Port_Source_Power_Gang_Max_Power (98).
        /// </summary>
        PORT_SOURCE_POWER_GANG_MAX_POWER = Port_Source_Power_Gang_Max_Power,
        POWER_INTERRUPTION_CAPABILITY = 839,
        POWER_INTERRUPTION_REQUIRED = 840,
        PPD_SinkMaxPwr = 841,
        PPD_SinkPDOCap = 842,
        PPD_SinkPDOMaxVoltage = 843,
        PPD_SinkPDOMinVoltage = 844,
        PPD_SinkPDOOpCurrent = 845,
        PPD_SinkPDOOpPower = 846,
        PPD_SinkPDOVoltFixed = 847,
        PPS_Power_Limited = 848,
        PPS_Power_Limited_Pos = 849,
        PRL_SOP_U_Supported = 850,
        PRODUCT_TYPE_CABLE_SOP = 851,
        PRODUCT_TYPE_UFP_CABLE = 852,
        PRODUCT_TYPE_VDO = 853,
        PRODUCT_Type_Cable_VDM = 854,
        PROGRAMMABLE_PWR_CAPABILITY = 855,
        PROPRIETARY_CABLE_IMPLEMENTED = 856,
        PRSwapAsCablePlug = 857,
        PRSwapAsSnk = 858,
        PRSwapAsSrc = 859,
        PRSwapCableVPD = 860,
        PR_Swap_Resp = 861,
        PS_STATUS = 862,
        PUT1_Port_Device_Detected = 863,
        PUT2_Port_Host_Detected = 864,
        PadToGroundCheck = 865,
        PdSupport = 866,
        Pd_Port_Type = PD_Port_Type,
        /// <summary>
        /// The Pdo1_ names take 867 to 876. Pdo1_Voltage_Ptr_122 and Pdo1_Voltage_Ptr_125 are
        /// distinct values despite their similar names.
        /// </summary>
        Pdo1_Dual_Role_Data_45 = 867,
        Pdo1_Dual_Role_Power_44 = 868,
        Pdo1_FRSwap_Type_C_Initial_Source_50 = 869,
        Pdo1_Iop_Max_Ptr_120 = 870,
        Pdo1_MinVoltage_Ptr_121 = 871,
        Pdo1_Op_Current_Ptr_122 = 872,
        Pdo1_UC_Extended_Power_120 = 873,
        Pdo1_USB_Comms_Capable_192 = 874,
        Pdo1_Voltage_Ptr_122 = 875,
        Pdo1_Voltage_Ptr_125 = 876,
        PeakCurrent = 877,
        PeakCurrentCapability = 878,
        /// <summary>
        /// Peak_Current copies PeakCurrent (877). PeakCurrentCapability (878) is not an alias of
        /// Src_PDO_Peak_Current (151), even though "PeakCurrentCapability" is that member's
        /// Description text.
        /// </summary>
        Peak_Current = PeakCurrent,
        Port1_PD_Power_As_Source = 879,
        PortA_Source_MixMatch_PDP = 880,
        PortB = 881,
        PortData_Swap_Supported_By_Cable = 882,
        PortData_Swap_Supported_By_Port = 883,
        PortNumSourcePDOs = 884,
        PortSupplyType = 885,
        Port_1_AFE_OC = 886,
        Port_2_AFE_OC = 887,
        Port_DFP_To_UFP = 888,
        Port_Is_Captive_Cable = 889,
        Port_Partner_Source_Current_Capability = 890,
        Port_Partner__Supply_Type_1_Ptr__124 = 891,
        Port_Support_PD = 892,
        Port_Support_PD_Power_As_Source = 893,
        Port_Type = 894,
        Port_Type_Status = 895,
        Port_USB_PD_Device_Type = 896,
        PowerInterruptionAvail_Port1 = 897,
        PowerSupplyType = 898,
        PowerSupplyType_W175_Port1 = 899,
        Power_Setting_C1_C2 = 900,
        Power_Supply_Type_8 = 901,
        Power_Supply_Type_PNo_DPM = 902,
        Power_Type = 903,
        Present_Cable_Mode = 904,
        Present_Contract_Exists = 905,
        /// <summary>
        /// ProductType aliases Product_Type (106). Product_Type_DFP (910) and Product_Type_UFP
        /// (913) are new values, not Product_Type_DFP_SOP (107) and Product_Type_UFP_SOP (108).
        /// </summary>
        ProductType = Product_Type,
        ProductType_Path = 906,
        Product_Information = 907,
        Product_Notice_VCONN_On = 908,
        Product_Type_Cable_USB3_1_Supplement = 909,
        Product_Type_DFP = 910,
        Product_Type_Name = 911,
        Product_Type_SOP1_R106 = 912,
        Product_Type_UFP = 913,
        Product_Vendor_Name = 914,
        ProtocolMOI = 915,
        QC4_USBPD3_PPS_timeout_FRAM = 916,
        RATestMode = 917,
        /// <summary>
        /// REQ_PRSwap_AsSink (918) and REQ_PRSwap_AsSource (919) are independent of
        /// Requests_PR_Swap_As_Snk (111) and Requests_PR_Swap_As_Src (112).
        /// </summary>
        REQ_PRSwap_AsSink = 918,
        REQ_PRSwap_AsSource = 919,
        REVERSE_CFG_FILTER = 920,
        RT_BC1_2_Mode = 921,
        RT_HFR = 922,
        RT_PD_Spec_Revision = 923,
        RT_Port_C = 924,
        RT_Port_D = 925,
        RT_Smart_Power_Rule = 926,
        RT_Supports_USB4_Gen3 = 927,
        R_VendorInfoFileIDInfo = 928,
        Receptacle_Indication = 929,
        Remote_Report_Model_Number = 930,
        Remote_Report_Serial_Number = 931,
        Remote_Report_VID_Description = 932,
        ReqPower = 933,
        RequestInvalidPDOIndex = 934,
        Rev_ECR_Pt = 935,
        Rev_Ver_Major = 936,
        Rev_Ver_Minor = 937,
        Rev_Version = 938,
        Revision = 939,
        /// <summary>
        /// SBUSwapSupport (940) and SBUswap (941) are separate from SBU_Supported (289) and
        /// SBU_Type (290), as are CABLE_SBU_SUPPORT and CABLE_SBU_TYPE.
        /// </summary>
        SBUSwapSupport = 940,
        SBUswap = 941,
        SINK_SUPPLY_TYPE = 942,
        SNK = 943,
        SNK_INIT_HighrcapLBL_U54 = 944,
        SNK_INIT_PEAKCURRLBL_U122 = 945,
        SNK_INIT_USBCOMM_CAPBLELBL_U77 = 946,
        SNK_INIT_XIDLBLLBL_U208 = 947,
        SNK_INIT_XID_SOP1LBLLBL_U207 = 948,
        SNK_Supports_BC_1_2 = 949,
        SNK_USB_CommsCapable = 950,
        SOPPPrime_Support = 951,
        SOPP_C_Pin_Assignment = 952,
        SOPP_DFP_D_PinAssignment = 953,
        /// <summary>
        /// Alias of SOPP_DPAM_Version (354).
        /// </summary>
        SOPP_DPAM_VERSION = SOPP_DPAM_Version,
        SOPP_DP_DEVICE = 954,
        SOPP_DP_Repeater_Support = 955,
        SOPP_DP_UFP_U_Support = 956,
        SOPP_D_Pin_Assignment = 957,
        SOPP_UFP_D_DpSignaling = 958,
        SOPP_UFP_D_PinAssignment = 959,
        SOP_C_Pin_Assignment = 960,
        SOP_DOUBLE_P_CAP = 961,
        /// <summary>
        /// SOP_DPAM_VERSION aliases SOP_DPAM_Version (346), as does SOP_DP_ALT_MODE_VERSION at the
        /// end of the enum. SOP_DPCapability on the next line aliases SOP_DP_Capability (342).
        /// </summary>
        SOP_DPAM_VERSION = SOP_DPAM_Version,
        SOP_DPCapability = SOP_DP_Capability,
        SOP_DP_2nd_Multifunction_Preferred = 962,
        SOP_DP_Capablity = 963,
        SOP_DP_DEVICE_TYPE = 964,
        SOP_DP_PORT_CAPABILITY = 965,
        SOP_DP_Pin_Assignment_Both = 966,
        SOP_DP_Pin_Assignment_UFP_D_Only = 967,
        SOP_D_Pin_Assignment = 968,
        SOP_Double_Prime_DisplayPort_Capability_Supported = 969,
        /// <summary>
        /// SOP_P_CAP (970) and SOP_DOUBLE_P_CAP (961) differ from SOP_P_Capable (129) and
        /// SOP_PP_Capable (131).
        /// </summary>
        SOP_P_CAP = 970,
        SOP_P_Cable_VDO_Type = 971,
        /// <summary>
        /// SOP_P_DP_Active_Component (353), SOP_P_DP_Signaling_Rate (347) and
        /// SOP_P_DP_UHBR13p5_Support (352) alias SOPP_ members. SOP_P_DP_DPAM_VERSION, between
        /// them, is a new 972 and is not SOPP_DPAM_Version (354).
        /// </summary>
        SOP_P_DP_Active_Component = SOPP_DP_Active_Component,
        SOP_P_DP_DPAM_VERSION = 972,
        SOP_P_DP_Signaling_Rate = SOPP_DP_Signaling_Rate,
        SOP_P_DP_UHBR13p5_Support = SOPP_DP_UHBR13p5_Support,
        SOP_P_Pin_Assignment_DFP_D_Only = 973,
        SOP_P_Pin_Assignment_UFP_D_Only = 974,
        SOP_Supported_Pin_AssignmentDFP = 975,
        SOP_Supported_Pin_AssignmentUFP = 976,
        /// <summary>
        /// SPEC_REV (977) and SPEC_VERSION (978) are independent numbers. Neither is
        /// PD_Specification_Revision (92) or one of its aliases.
        /// </summary>
        SPEC_REV = 977,
        SPEC_VERSION = 978,
        SPR_APDO_IMax = 979,
        SPR_AVS_MaxCurrent_15V = 980,
        SPR_AVS_MaxCurrent_20V = 981,
        SPR_AVS_Supp = 982,
        /// <summary>
        /// SPR_PPS_Supp (983) and SPR_PPS_Type (984) are new values. CTS_PPS_Type (460) is another
        /// separate one.
        /// </summary>
        SPR_PPS_Supp = 983,
        SPR_PPS_Type = 984,
        SPT_VBUS_Drop = 985,
        SRCChargingVendorVCONN = 986,
        SRCINIT_DATACAP_USBDEVICE_RESPNS_IDHDRLBL_U32 = 987,
        SRCINIT_DATACAP_USBDEVICE_RESPNS_IDHDRLBL_U33 = 988,
        SRCINIT_DATACAP_USBHOST_RVSPNS_IDHDRLBL_U34 = 989,
        SRCINIT_DATACAP_USBHOST_RVSPNS_IDHDRLBL_U35 = 990,
        SRCINIT_MODALOPERATION_SUPPORT_IDHDRLBL_U73 = 991,
        SRCINIT_MODALOPERATION_SUPPORT_IDHDRLBL_U74 = 992,
        SRCINIT_PDO1MAX_CURRENTLBL_L147 = 993,
        SRCINIT_PDO1Peak_currLBL_L151 = 994,
        SRCINIT_PRODUCT_TYPELBL_U106 = 995,
        SRCINIT_PRODUCT_TYPE_UFPLBL_U108 = 996,
        SRCINIT_UNCONSTRAINED_POWERLBL_U191 = 997,
        SRCINIT_USBCOMM_CAPABLELBL_U192 = 998,
        SRCINIT_USB_BCDDEVCIE_CBLLBL_U93 = 999,
        SRCINIT_USB_PID_SOPLBL_U94 = 1000,
        SRCINIT_USB_VID_SOP1LBL_U195 = 1001,
        SRCPDO_1_DualRolePower = 1002,
        STATICPORT_THIRTIETH = 1003,
        STATICPORT_TWENTY_NINTH = 1004,
        STIDC_Configure_from_DFP_UFP_or_Cable_Plug = 1005,
        SUPPLY_TYPE = 1006,
        SUSPEND_SRC_CAPABILITYLBL_U194 = 1007,
        SVDM_SVIDversion = 1008,
        SVDM_Ver = 1009,
        SVIDListCount = 1010,
        SVIDSuPorted = 1011,
        SVID_Idx = 1012,
        SVID_MAX = 1013,
        SVID_MIN = 1014,
        SVID_VALUE = 1015,
        S_ChunkingCTS = 1016,
        S_VDO_PIN_ASSIGNMENT = 1017,
        SinkCapPDO_1_Giveback = 1018,
        SinkCapPDO_1_HigherCapability = 1019,
        SinkFixedMaxCurrent_Array = 1020,
        SinkReqOpeCur_PDO = 1021,
        Sink_Fixed_Supply_Voltage = 1022,
        Sink_Max_Current = 1023,
        Sink_Max_Voltage = 1024,
        Sink_Min_Voltage = 1025,
        Sink_PPS_APDOs_PDO_BF_Implemented_P2 = 1026,
        Size_of_Src_Cap_Msg = 1027,
        SnkPDOSupplyType_Port1 = 1028,
        /// <summary>
        /// The SnkPowerDataObject0 names take 1029 to 1033 in text order. Their trailing numbers do
        /// not give their values.
        /// </summary>
        SnkPowerDataObject0FixedMaximumCurrent_125 = 1029,
        SnkPowerDataObject0FixedVoltage_122 = 1030,
        SnkPowerDataObject0MaximumPowerLimited_121 = 1031,
        SnkPowerDataObject0Minimumvoltage_120 = 1032,
        SnkPowerDataObject0PDOType_124 = 1033,
        Snk_PDO_Op_Current1_Ptr_122 = 1034,
        Snk_PPS_Power_Limited_Pos = 1035,
        /// <summary>
        /// The Snk_Vif_ names (1036 to 1042) are independent of the first-block Snk_PDO_ members
        /// such as Snk_PDO_Max_Voltage (120) and Snk_PDO_Voltage (125).
        /// </summary>
        Snk_Vif_Max_x_Power = 1036,
        Snk_Vif_Maximum_x_Current = 1037,
        Snk_Vif_Maximum_x_Voltage = 1038,
        Snk_Vif_Minimum_x_Voltage = 1039,
        Snk_Vif_PowerSupply_Type_X = 1040,
        Snk_Vif_ProgrammablePower_Supply_Type_X = 1041,
        Snk_Vif_x_Voltage = 1042,
        SourceCapExtnd_MaxTemp = 1043,
        SourceCapExtnd_MinTemp = 1044,
        SourcePD = 1045,
        SourceType = 1046,
        /// <summary>
        /// Source_Cap_Has_Invariant_PDO (1047) is not Has_Invariant_PDOs (312).
        /// CTS2_has_invariant_source_capabilities (446) and EPR_M_HAS_INVARIANT_VAL (637) are
        /// separate too.
        /// </summary>
        Source_Cap_Has_Invariant_PDO = 1047,
        Source_PD_Power_Supply = 1048,
        Source_or_Sink_or_Dual_Role = 1049,
        SpecRevision = 1050,
        SpecRevision_Static = 1051,
        Spec_Rev_Version = 1052,
        Specification_Revision2 = 1053,
        SrcCapMsgVdp_DP_PowerSupplyType = 1054,
        SrcCapMsgVdp_DP_RefCurrent = 1055,
        SrcCapMsgVdp_DP_RefVoltage = 1056,
        /// <summary>
        /// SrcPDOSupplyType (152), SrcPDOVoltage and SrcPdoVoltage (both 153), SrcPdoMaxCurrent
        /// (147), SrcPdoMaxVoltage (149) and SrcPdoMinVoltage (150) alias Src_PDO_ members.
        /// SrcPDOVoltage_Port1 (1057) is new.
        /// </summary>
        SrcPDOSupplyType = Src_PDO_Supply_Type,
        SrcPDOVoltage = Src_PDO_Voltage,
        SrcPDOVoltage_Port1 = 1057,
        SrcPdoMaxCurrent = Src_PDO_Max_Current,
        SrcPdoMaxVoltage = Src_PDO_Max_Voltage,
        SrcPdoMinVoltage = Src_PDO_Min_Voltage,
        /// <summary>
        /// SrcPdoPDP is a new value, 1058. It is not an alias of Src_PDO_PDP_Rating (310).
        /// </summary>
        SrcPdoPDP = 1058,
        SrcPdoVoltage = Src_PDO_Voltage,
        /// <summary>
        /// The SrcPowerDataObject0 names take 1059 to 1066. The three PDOType variants are three
        /// different values.
        /// </summary>
        SrcPowerDataObject0FixedMaximumCurrentLimited_167 = 1059,
        SrcPowerDataObject0FixedMaximumCurrent_153 = 1060,
        SrcPowerDataObject0FixedMaximumCurrent_157 = 1061,
        SrcPowerDataObject0FixedVoltage_158 = 1062,
        SrcPowerDataObject0PDOPowerLimit_149 = 1063,
        SrcPowerDataObject0PDOType_136 = 1064,
        SrcPowerDataObject0PDOType_152 = 1065,
        SrcPowerDataObject0PDOType_155 = 1066,
        Src_Cap_Power_Type = 1067,
        Src_Snk_CC_Test = 1068,
        Src_VbusC1MeasPwrMax = 1069,
        Src_to_VCONN_Source_Support = 1070,
        /// <summary>
        /// Status is a member whose value is 1071. The "Status" text in many Description attributes
        /// is a plain string with no tie to this member, so renaming either leaves the other
        /// unchanged.
        /// </summary>
        Status = 1071,
        Status_7einverter_Support_Check = 1072,
        Status_PR_Swap = 1073,
        Status_Product_Type_DFP_SOP_ = 1074,
        Status_Type_C_can_act_as_device = 1075,
        Status_USB4v2_inverter_support = 1076,
        /// <summary>
        /// Status_USB_DP_Tunneling_Supported (1077) and Supports_USB4_DisplayPort_Tunneling (1087)
        /// are independent of USB4_DP_Tunneling_Supported (256).
        /// </summary>
        Status_USB_DP_Tunneling_Supported = 1077,
        Status_USB_PCIe_Tunneling_Supported = 1078,
        Status_USB_TBT3_compatibility_supported = 1079,
        Stream_30X0canned_BistDataModeTestingModelNumber = 1080,
        Supply = 1081,
        SupplyMaxPower = 1082,
        /// <summary>
        /// SupplyType copies SUPPLY_TYPE (1006). PortSupplyType (885) and SINK_SUPPLY_TYPE (942) do
        /// not.
        /// </summary>
        SupplyType = SUPPLY_TYPE,
        Support_for_USB4_Devices = 1083,
        Supported_VDM_Versions = 1084,
        /// <summary>
        /// Supports_USB4 (1085), USB4_support (1146) and VIF_USB4_Supported (1326) are three new
        /// values. None of them equals USB4_Supported (210).
        /// </summary>
        Supports_USB4 = 1085,
        Supports_USB4_DFP_Connections = 1086,
        Supports_USB4_DisplayPort_Tunneling = 1087,
        Supports_USB4_PCIe_Tunneling = 1088,
        Supports_USB4_TBT3_Compatibility_Mode = 1089,
        SvidCount = 1090,
        Svid_Index = 1091,
        SystemModuleEmulatorMode = 1092,
        /// <summary>
        /// The six TEST_PD_PROT_ names take 1093 to 1098.
        /// TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_MANUFACTURER_INFO_PID does not equal
        /// Manufacturer_Info_PID (65).
        /// </summary>
        TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_CHUNK_SUPPORTED = 1093,
        TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_MANUFACTURER_INFO_PID = 1094,
        TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_MANUFACTURER_INFO_VID = 1095,
        TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CC_CHUNK_SUPPORTED = 1096,
        TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CC_MANUFACTURER_INFO_VID = 1097,
        TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_MANUFACTURER_INFO_PID = 1098,
        /// <summary>
        /// Alias of Total_Source_Power_Deliverable (105).
        /// </summary>
        TOTAL_SOURCE_POWER_DELIVERABLE = Total_Source_Power_Deliverable,
        /// <summary>
        /// The TST03 names take 1099 to 1104. The unit words in their names are part of the
        /// identifiers only; nothing in this enum scales values by them.
        /// </summary>
        TST0300PDO_SinkPower1_Type = 1099,
        TST0301PDO_SinkPower1_Voltage_50mvUnits = 1100,
        TST0302PDO_SinkPower1_Current_10mA_Units = 1101,
        TST0303PDO_SinkPower1_Min_Voltage_50mVUnits = 1102,
        TST0304PDO_SinkPower1_Power_250mWatts = 1103,
        TST0305PDO_SinkPower1_Max_Voltage_50mVUnits = 1104,
        TST0350UUT_PD_Port_Type = 1105,
        TST0400_product_type = 1106,
        TST_NA = 1107,
        TX_PD_SPEC_REVISION = 1108,
        /// <summary>
        /// TYPEC_STATEMACHINE, like TypeC_StateMachine, aliases Type_C_State_Machine (184).
        /// DUT_Current_Type_C_State_Machine (561) is a new value.
        /// </summary>
        TYPEC_STATEMACHINE = Type_C_State_Machine,
        TYPE_C_CABLE_TYPE = 1109,
        /// <summary>
        /// These TYPE_C_ aliases map to Type_C_Can_Act_As_Host (173), Implements_Try_SNK (174),
        /// Implements_Try_SRC (175), Is_Alt_Mode_Controller (177), Is_VCONN_Powered_Accessory
        /// (180), Supports_Audio_Accessory (185) and Supports_VCONN_Powered_Accessory (186).
        /// TYPE_C_IMPLEMENTS_AUDIO_ACCESSORY, TYPE_C_PORT_IMPLEMENTS_TRY_SNK and
        /// TYPE_C_SUPPORTS_SINK among them are new values.
        /// </summary>
        TYPE_C_CAN_ACT_AS_HOST = Type_C_Can_Act_As_Host,
        TYPE_C_IMPLEMENTS_AUDIO_ACCESSORY = 1110,
        TYPE_C_IMPLEMENTS_TRY_SNK = Type_C_Implements_Try_SNK,
        TYPE_C_IMPLEMENTS_TRY_SRC = Type_C_Implements_Try_SRC,
        TYPE_C_IS_ALT_MODE_CONTROLLER = Type_C_Is_Alt_Mode_Controller,
        TYPE_C_IS_VCONN_POWERED_ACCESSORY = Type_C_Is_VCONN_Powered_Accessory,
        TYPE_C_PORT_IMPLEMENTS_TRY_SNK = 1111,
        TYPE_C_SUPPORTS_AUDIO_ACCESSORY = Type_C_Supports_Audio_Accessory,
        TYPE_C_SUPPORTS_SINK = 1112,
        TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY = Type_C_Supports_VCONN_Powered_Accessory,
        TYPE_OF_POWER_SUPPLY = 1113,
        Tag_FR_Swap = 1114,
        Target_Batt_Ref = 1115,
        TestCase = 1116,
        TesterCombinedPowerRole = 1117,
        TesterType = 1118,
        TmpCts_VCONN_Missing = 1119,
        /// <summary>
        /// TotalNoOfPDO (1120) is unrelated to Num_Snk_PDOs and Num_Src_PDOs and to any sum of
        /// them.
        /// </summary>
        TotalNoOfPDO = 1120,
        TpGrpChunkEnabled = 1121,
        TrackPDMode_AppMgr = 1122,
        /// <summary>
        /// Type is simply a member named Type with value 1123. Type_Code (1129) is separate.
        /// </summary>
        Type = 1123,
        TypeC_StateMachine = Type_C_State_Machine,
        /// <summary>
        /// Alias of Type_C_Can_Act_As_Device (172). Status_Type_C_can_act_as_device (1075) and
        /// DUT_Type_C_Can_Act_As_Device (564) are distinct.
        /// </summary>
        Type_C_Can_Act_as_Device = Type_C_Can_Act_As_Device,
        Type_C_Captive_Cable_Legacy_and_Type_C_Can_Act_as_Device = 1124,
        Type_C_Is_Battery_Powered = 1125,
        Type_C_Is_PUT_R = 1126,
        /// <summary>
        /// Type_C_Power_SRC is new (1127) and does not equal Type_C_Power_Source (182), even though
        /// "Type_C_Power_SRC" is the Description text of Type_C_Power_Source.
        /// </summary>
        Type_C_Power_SRC = 1127,
        /// <summary>
        /// Type_C_Supports_Audio_Accesory is 1128, spelled as it stands. It is not an alias of
        /// Type_C_Supports_Audio_Accessory (185).
        /// </summary>
        Type_C_Supports_Audio_Accesory = 1128,
        /// <summary>
        /// Alias of Type_C_To_Type_A_B_C (188), differing only in the case of "to".
        /// </summary>
        Type_C_to_Type_A_B_C = Type_C_To_Type_A_B_C,
        Type_Code = 1129,
        UFPD_Pin_Assignment = 1130,
        UFP_D_Pin_Assignment_Supported = 1131,
        UFP_Dev_Present = 1132,
        UFP_U_IPO_RP = 1133,
        UFPorDFPState = 1134,
        /// <summary>
        /// Alias of Unchunked_Extended_Messages_Supported (190). UnchunkedExtSupported,
        /// Unchunked_Ext_Msg_Supported, Unchunked_Extended_Msgs, Unchunked_msg_supprt and
        /// VIF_UNCHUNKED_EXT_SUPPORTED are all separate values.
        /// </summary>
        UNCHUNKED_EXTENDED_MESSAGES_SUPPORTED = Unchunked_Extended_Messages_Supported,
        UPD_DEVICE_USB_SPEED = 1135,
        USAGT_Alternate_Mode_Permitted = 1136,
        USB2_0_AP_RT_Sinking = 1137,
        USB2_0_AP_RT_Sourcing = 1138,
        USB2_Signaling = 1139,
        /// <summary>
        /// USB4_SETTING through USB4_or_USB3_2_Support_for_Full_Feature share the USB4_ prefix with
        /// first-block members but hold 1140 to 1145. USB4_UFP_Support_for_Full_Feature is not
        /// USB4_UFP_Supported (222).
        /// </summary>
        USB4_SETTING = 1140,
        USB4_Ssopcl_Supported = 1141,
        USB4_UFP_Support_for_Full_Feature = 1142,
        USB4_VIF_U4 = 1143,
        USB4_Vconn_Source = 1144,
        USB4_or_USB3_2_Support_for_Full_Feature = 1145,
        USB4_support = 1146,
        USBC_Alternate_Mode_Operation_Not_Supported = 1147,
        USBCommCapable = 1148,
        USBCommCapableAsUsbHost = 1149,
        USBPDDeviceType_Path = 1150,
        USBPD_PORT = 1422,
        /// <summary>
        /// The eighth name for PD_Port_Type (88). USBPD_REV2_X_PD_PORT_TYPE on the line after it is
        /// a new 1153.
        /// </summary>
        USBPD_PORT_TYPE = PD_Port_Type,
        USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK = 1152,
        USBPD_REV2_X_PD_PORT_TYPE = 1153,
        USBPD_SpecRevSupport = 1154,
        USBPD_VIF_EPR_Mode_EXIT_Data_Response_Value = 1155,
        /// <summary>
        /// Alias of USB_Suspend_May_Be_Cleared (194). CTS2_USB_Suspend_May_Be_Cleared (443) is not.
        /// </summary>
        USBSuspendMayBeCleared = USB_Suspend_May_Be_Cleared,
        USB_BCD = 1156,
        USB_COMMUNICATIONS_CAPABLE = 1157,
        USB_Captive_cable_Status = 1158,
        /// <summary>
        /// USB_Comm_Capable aliases USBCommCapable (1148), and USB_Communications_Capable aliases
        /// USB_COMMUNICATIONS_CAPABLE (1157). USB_Communication_Capable (1159) and
        /// USB_Comms_Capable (192) are further distinct values.
        /// </summary>
        USB_Comm_Capable = USBCommCapable,
        USB_Communication_Capable = 1159,
        USB_Communications_Capable = USB_COMMUNICATIONS_CAPABLE,
        USB_Device_Speed = 1160,
        USB_PDID = 1161,
        /// <summary>
        /// The four USB_PD_CALIB_LNX_ names take 1162 to 1165. USB_PD_CALIB_LNX_SET_CAPTIVE_CABLE
        /// does not equal Captive_Cable (27).
        /// </summary>
        USB_PD_CALIB_LNX_SET_CAPTIVE_CABLE = 1162,
        USB_PD_CALIB_LNX_SET_DUAL_ROLE_PORT = 1163,
        USB_PD_CALIB_LNX_SET_INTEGRATED_SOURCE_SINK = 1164,
        USB_PD_CALIB_LNX_SET_SRC_DRP_AT_POWERUP = 1165,
        USB_PD_CTS_GET_PDP_CURRENT = 1166,
        USB_PD_Module_EPR_Supported_SNK = 1167,
        USB_PD_Module_EPR_Supported_SRC = 1168,
        USB_PD_Port_Data_Capability = 1169,
        USB_PD_SRC_CAP_INDX_MAX_PWR = 1170,
        USB_PD_SRC_CAP_NUM_SRC_PDO = 1171,
        USB_PD_SRC_CAP_TOTAL_PDP = 1172,
        /// <summary>
        /// Alias of USB_PD_Support (193).
        /// </summary>
        USB_PD_SUPPORT = USB_PD_Support,
        USB_PID = 1173,
        USB_REV_OF_DUT = 1174,
        USB_SVID = 1175,
        USB_Signaling = 1176,
        USB_Suspend_Supported = 1177,
        USB_VID_UUT = 1178,
        USB_VIDinSVID = 1179,
        USB_VendorID = 1180,
        /// <summary>
        /// USB_XID (1181), CABLE_XID (424), VPD_XID (1331) and eXID (1365) are four values apart
        /// from XID (207) and XID_SOP (208).
        /// </summary>
        USB_XID = 1181,
        USER_PORT_NAME = 1182,
        UT_TYPE = 1183,
        UUT_DPAM_Version = 1184,
        UUT_DP_Capability = 1185,
        UUT_DP_Device_Type = 1186,
        UUT_Enables_ModAyedMode = 1187,
        UUT_Port_Present = 1188,
        UUT_RESPONDER_NUM_FIXED_BATTERIES = 1189,
        UUT_RESPONDER_NUM_SWAPPABLE_BATTERIES = 1190,
        UUT_SOP_Type_DP_Capability = 1191,
        UUT_Support_DR_Swap = 1192,
        UX_GUI_PROT_DISCOV_CBL_201 = 1193,
        UX_GUI_REQUIRE_VID = 1194,
        UnchunkedExtSupported = 1195,
        Unchunked_Ext_Msg_Supported = 1196,
        Unchunked_Extended_Msgs = 1197,
        Unchunked_msg_supprt = 1198,
        /// <summary>
        /// UnconstrainedPower aliases Unconstrained_Power (191). UnconstrainedPwrEn (1199),
        /// Unconstrained_Pwr (1200) and CTS2_Unconstrained_Power (445) are separate.
        /// </summary>
        UnconstrainedPower = Unconstrained_Power,
        UnconstrainedPwrEn = 1199,
        Unconstrained_Pwr = 1200,
        UsbCommCapableAsUsbDevice = 1201,
        /// <summary>
        /// UsbVid aliases USB_VID (195). USB_VendorID (1180), VENDOR_ID (1229) and VendorID are
        /// other values.
        /// </summary>
        UsbVid = USB_VID,
        VBUS_Current_Handling_Capability_E4 = 1202,
        VBUS_Offset = 1203,
        VBUS_Voltage = 1204,
        VCONNSourceSupport = 1205,
        VCONNSwapByPortSourceSupport = 1206,
        VCONN_ON_SRC_SUPPORT = 1207,
        VCONN_PLUG_POWERED = 1208,
        /// <summary>
        /// Alias of VCONN_Swap_To_On_Supported (199). PD_VCONN_SWAP_TO_ON_SUPPORTED (817) is new,
        /// and no alias here maps to VCONN_Swap_To_Off_Supported (198).
        /// </summary>
        VCONN_SWAP_TO_ON_SUPPORTED = VCONN_Swap_To_On_Supported,
        VCONN_SWAP_V2_PP_Accept_P_A = 1209,
        VCONN_SWAP_V2_PP_Accept_P_B = 1210,
        VCONN_Swap_Accept_Support = 1211,
        VCONN_Swap_Reject_Support = 1212,
        VCONN_Swap_Supported_By_Cable = 1213,
        VCONN_Swap_supported = 1214,
        VConnLine_2_Conductor_CM_S = 1215,
        VDMModeMax = 1216,
        VDM_CBL_ModeEnterin10Seconds = 1217,
        VDM_FW_V2_Attempts_to_Discover_SOP = 1218,
        VDM_Mode_Min = 1219,
        VDM_PRODUCT_TYPE = 1220,
        VDM_Support = 1221,
        VDO1_VCONNPower = 1222,
        VDO_DFP_D_DFP_U_ActAs = 1223,
        VDO_DualRoleSwapsToSinkAndSourceRequired = 1224,
        VDO_DualRoleSwapsToSourceBeforeSink = 1225,
        VDO_USBTypeCCurrentSinkCapableOfAcceptingSwapToSource = 1226,
        VDO_UnchunkedExtendedMessagesSupported = 1227,
        VDO_Version = 1228,
        VENDOR_ID = 1229,
        VERSIONNUMBER = 1230,
        VID_ID = 1231,
        VID_Product_Feature_Supported = 1232,
        VID_supported = 1233,
        VIF6_DRP = 1234,
        VIFIndexProgrammablePowerSupplyType = 1235,
        VIFIndexStdAPDOVoltage = 1236,
        VIFIndexSupplytype = 1237,
        VIFIndexVbus_Overload_Event = 1238,
        VIFIndexVoltage = 1239,
        VIFIndexppsType = 1240,
        /// <summary>
        /// The VIFORSPEC_ names take 1241 to 1261 in text order, so VIFORSPEC_2 (1255) follows
        /// VIFORSPEC_194 (1254). The suffix is neither the value nor a first-block position.
        /// </summary>
        VIFORSPEC_1 = 1241,
        VIFORSPEC_111 = 1242,
        VIFORSPEC_112 = 1243,
        VIFORSPEC_136 = 1244,
        VIFORSPEC_147 = 1245,
        VIFORSPEC_149 = 1246,
        VIFORSPEC_150 = 1247,
        VIFORSPEC_151 = 1248,
        VIFORSPEC_152 = 1249,
        VIFORSPEC_153 = 1250,
        VIFORSPEC_190 = 1251,
        VIFORSPEC_191 = 1252,
        VIFORSPEC_192 = 1253,
        VIFORSPEC_194 = 1254,
        VIFORSPEC_2 = 1255,
        VIFORSPEC_44 = 1256,
        VIFORSPEC_45 = 1257,
        VIFORSPEC_48 = 1258,
        VIFORSPEC_80 = 1259,
        VIFORSPEC_90 = 1260,
        VIFORSPEC_99 = 1261,
        VIF_4_2_UFP_eMarker_Paired_off_only_during_pSwap_Vsafe0 = 1262,
        VIF_ADAPTER_ACCESSORY_MODE = 1263,
        VIF_ADAPTER_PRESENCE_STATE = 1264,
        VIF_AREA_A_SEL = 1265,
        /// <summary>
        /// VIF_ATTEMPTS_DISCOV_SOP is 1266, separate from Attempts_Discov_SOP (9) and
        /// Attempt_Discov_SOP (384).
        /// </summary>
        VIF_ATTEMPTS_DISCOV_SOP = 1266,
        VIF_Accept_PR_Swap_As_Snk = 1267,
        VIF_Accept_PR_Swap_As_Src = 1268,
        /// <summary>
        /// VIF_CHUNKED_SUPPORT (1269) and CBL_VIF_CHUNKED_SUPPORT (429) are independent of
        /// Chunking_Implemented (29).
        /// </summary>
        VIF_CHUNKED_SUPPORT = 1269,
        VIF_CONTROLLER_LABEL_CTS = 1270,
        VIF_Cable_IsVconnPoweredAcc_CTS_C3_R210 = 1271,
        VIF_Captive_Cable_Enable = 1272,
        VIF_ChunkedImplementationModel = 1273,
        VIF_ConnectorType = 1274,
        VIF_Current_1 = 1275,
        VIF_DPAM_Version = 1276,
        VIF_DP_Alt_Mode_Device_Type = 1277,
        VIF_DRData = 1278,
        VIF_DRPwr = 1279,
        VIF_DutType = 1280,
        VIF_Enum_DRP_PR_SWAP_ACP_SNK = 1281,
        VIF_Enum_PowerSupplyType = 1282,
        VIF_Enum_SRCPDO_MaximumCurrent_10mA = 1283,
        VIF_Enum_SRCPDO_MaximumVoltage_50mv = 1284,
        /// <summary>
        /// Alias of Accepts_PR_Swap_As_Src (2), the third name for that value after
        /// ACCEPTS_PR_SWAP_AS_SRC. VIF_Accept_PR_Swap_As_Src (1268) is not an alias of it.
        /// </summary>
        VIF_FIELD_ACCEPTS_PR_SWAP_AS_SRC = Accepts_PR_Swap_As_Src,
        VIF_FRSwap = 1286,
        VIF_FR_Swap_Type_C_Current_Capability_As_Initial_Sink = 1287,
        VIF_Field_Names = 1288,
        VIF_HDataCap = 1289,
        VIF_PCVDM_SOP_HIF_RSV13_LuN1 = 1290,
        VIF_PCVDM_SOP_HIF_RSV13_LuN2 = 1291,
        VIF_PCVDM_SOP_HIF_ReservedMBZ1_LuN5_4_Val = 1292,
        VIF_PDO_Type_Backup = 1293,
        VIF_PDVoltage = 1294,
        /// <summary>
        /// Alias of VIF_Product_Type (205). VIF_PRODUCT_TYPELBL_U205 (1295) and VIF_Product_Type_2
        /// (1302) are separate.
        /// </summary>
        VIF_PRODUCT_TYPE = VIF_Product_Type,
        VIF_PRODUCT_TYPELBL_U205 = 1295,
        VIF_Port_EPR_Supported_as_Sink = 1296,
        VIF_Port_Type = 1297,
        VIF_Power_InterruptionA = 1298,
        VIF_Power_Interruption_BehaviorA = 1299,
        VIF_Power_Supply_Type_1 = 1300,
        VIF_ProductType_C_R205 = 1301,
        VIF_Product_Type_2 = 1302,
        /// <summary>
        /// VIF_RESPONDS_TO_DISCOV_SOP_DFP (1303) and VIF_RESPONDS_TO_DISCOV_SOP_UFP (1304) do not
        /// equal Responds_To_Discov_SOP_DFP (113) and Responds_To_Discov_SOP_UFP (114). The PD_VI_
        /// and PID_CTS_ variants differ from these too.
        /// </summary>
        VIF_RESPONDS_TO_DISCOV_SOP_DFP = 1303,
        VIF_RESPONDS_TO_DISCOV_SOP_UFP = 1304,
        VIF_ReqirePDSupport = 1305,
        VIF_SECURITY_SUPPORTED = 1306,
        VIF_SNKReqCapMisAssert = 1307,
        VIF_SNK_CAPABILITY = 1308,
        VIF_SOP_DP_Capability = 1309,
        VIF_SOP_DP_Receptacle_Indication = 1310,
        VIF_SOP_DP_SUSPEND_CHARACTERISTICS = 1311,
        VIF_SOP_Valid = 1312,
        VIF_SOP__DPAM_Version = 1313,
        VIF_SOP__DP_DFP_D_Pin_Assignment = 1314,
        VIF_SOP__DP_UFP_D_Pin_Assignment = 1315,
        VIF_SOP__DP_USB2_Not_Used = 1316,
        VIF_SUPPLY_TYP = 1317,
        VIF_Snk_PDO_Supply_Type = 1318,
        VIF_Snk_PDO_Voltage = 1319,
        VIF_SrcCap_PDO_1_FixedSupply_Voltage = 1320,
        VIF_State1 = 1321,
        VIF_State5 = 1322,
        VIF_SuplyType = 1323,
        VIF_Test_Procedures_Support = 1324,
        VIF_UNCHUNKED_EXT_SUPPORTED = 1325,
        /// <summary>
        /// VIF_USB4_Supported is 1326. It equals neither USB4_Supported (210) nor Supports_USB4.
        /// </summary>
        VIF_USB4_Supported = 1326,
        VIF_USBSuspend = 1327,
        VIF_Voltage_1 = 1328,
        VOLTAGE_FIXED_STATIC_100mv = 1329,
        /// <summary>
        /// VPD_ChargeThroughSupport (281), VPD_GroundImpedance (284), VPD_MaxVbusVoltage (280) and
        /// VPD_VbusImpedance (283) alias first-block VPD members. VPD_PID (1330) and VPD_XID (1331)
        /// between them are new values.
        /// </summary>
        VPD_ChargeThroughSupport = VPD_Charge_Through_Support,
        VPD_GroundImpedance = VPD_Ground_Impedance,
        VPD_MaxVbusVoltage = VPD_Max_VBUS_Voltage,
        VPD_PID = 1330,
        VPD_VbusImpedance = VPD_VBUS_Impedance,
        VPD_XID = 1331,
        V_Accepts_DR_Swap_As_DFP = 1332,
        V_Accepts_DR_Swap_As_UFP = 1333,
        /// <summary>
        /// V_Accepts_PR_Swap_As_Snk (1334) and V_Accepts_PR_Swap_As_Src (1335) are separate from
        /// Accepts_PR_Swap_As_Snk (1) and Accepts_PR_Swap_As_Src (2).
        /// </summary>
        V_Accepts_PR_Swap_As_Snk = 1334,
        V_Accepts_PR_Swap_As_Src = 1335,
        V_RESPONDS_TO_DISCOV_SOP = 1336,
        V_RESPONDS_TO_DISCOV_SOP_P1 = 1337,
        V_RESPONDS_TO_DISCOV_SOP_UFP = 1338,
        VbusRequired = 1339,
        VbusSense = 1340,
        /// <summary>
        /// Alias of VBUS_Through_Cable (197).
        /// </summary>
        VbusThroughCable = VBUS_Through_Cable,
        VconnRequired = 1341,
        /// <summary>
        /// VendorID copies VENDOR_ID (1229). It is not Vendor (201) or Vendor_Name (202).
        /// </summary>
        VendorID = VENDOR_ID,
        VendorTestVCONNSwap1 = 1342,
        VendorTestVCONNSwap2 = 1343,
        Vendor_OEM = 1344,
        Volt_EPRDisDRPEPR_Maximum_Voltage = 1345,
        Volt_EPRSPRPPS_Output_Voltage = 1346,
        Voltage = 1347,
        VoltageOut = 1348,
        XDO_DISCO_ID_VDO2LBL_U171 = 1349,
        XID_Embedded_ModeEntry_Attempt_Discovery = 1350,
        XID_IDHDR_VDO2LBL_U196 = 1351,
        XR2_USB_Connector = 1352,
        /// <summary>
        /// A C# identifier cannot start with a digit, so _15V_3A_Support and _5V_3A_Support begin
        /// with an underscore, and lookups by name must include it. '_' sorts between upper- and
        /// lower-case letters, which puts these names after XR2_USB_Connector and before
        /// aMID_Embedded_ResSVID_SpecificCmd.
        /// </summary>
        _15V_3A_Support = 1353,
        _1_Packet_Name = 1354,
        _3_Packet_Name = 1355,
        _5V_3A_Support = 1356,
        aMID_Embedded_ResSVID_SpecificCmd = 1357,
        cPort_VDM_Product_Type_UFP = 1358,
        cableVPD_FW_Version = 1359,
        cableVPD_HW_version = 1360,
        cable_SrcVDO1_proudtType_rtp = 1361,
        /// <summary>
        /// From aMID_Embedded_ResSVID_SpecificCmd on, the names start with lower-case letters,
        /// which sort last in ordinal order. That is why they hold the highest literal values in
        /// the run.
        /// </summary>
        eMaxVconn = 1362,
        ePD_EXPLICIT_POWER_CONTRACT_EXISTS = 1363,
        eSpecRev = 1364,
        eXID = 1365,
        e_DataRoleSwapAsSrc = 1366,
        e_Src_Accpt_PR_Swap = 1367,
        e_USBCSupport = 1368,
        eprSuppAsSnk = 1369,
        eprSuppAsSrc = 1370,
        f_service_devicetype = 1371,
        fast_role_swap_initial_sink_support = 1372,
        isCaptive = 1373,
        isFixed = 1374,
        isSinkFixed = 1375,
        mPPS1_TarPWR = 1376,
        maxCurrentInmA = 1377,
        maxNoOfCableSVIDs = 1378,
        maxPowerMw = 1379,
        /// <summary>
        /// maxVoltage differs from MaxVoltage only in the case of its first letter, and both hold
        /// 739. A case-insensitive Enum.Parse of "maxvoltage" therefore yields 739 whichever name
        /// it matches.
        /// </summary>
        maxVoltage = MaxVoltage,
        maxVoltageInmV = 1380,
        minNoOfCableSVIDs = 1381,
        /// <summary>
        /// objSrcCapMsgVdp_SPR_PPS_RefMinVoltageIn100mV is 1382. The unit in its name is only text,
        /// and the enum does not use it.
        /// </summary>
        objSrcCapMsgVdp_SPR_PPS_RefMinVoltageIn100mV = 1382,
        pBattery_MaximumAllowablePowerinW = 1383,
        pFixed_Supply_MaxCurrentinmA = 1384,
        pFixed_Supply_VoltageinV = 1385,
        pMisc_Flags_PeakCurrent = 1386,
        pSinkBattery_OperationalPowerinW = 1387,
        pSinkSupplyType_Fixed = 1388,
        pSinkVariableSupply_MinVoltageinmV = 1389,
        pSinkVariablet_supply_MaxVinmV = 1390,
        pSink_Fixed_Supply_MaxCurrentinmA = 1391,
        pSink_Fixed_Supply_VoltageinV = 1392,
        pSupplyType_Fixed = 1393,
        pVariable_Supply_Max_VoltageinmV = 1394,
        pVariable_Supply_Min_VoltageinmV = 1395,
        /// <summary>
        /// The pdc2_ names take 1396 to 1410. pdc2_epr_supp_as_snk is not EPR_Supported_As_Snk
        /// (49).
        /// </summary>
        pdc2_build_diff_spr_snk_Min3000_Max100 = 1396,
        pdc2_build_diff_spr_snk_pMaxandpMin = 1397,
        pdc2_build_diff_spr_snk_pMaxandpOpr = 1398,
        pdc2_epr_supp_as_snk = 1399,
        pdc2_eprsink_minpdp = 1400,
        pdc2_eprsink_optn_max_min_pdp = 1401,
        pdc2_eprsink_optn_max_vif = 1402,
        pdc2_snkmodeac = 1403,
        pdc2_snkmodeavs = 1404,
        pdc2_snkmodebatt = 1405,
        pdc2_snkmodebtul = 1406,
        pdc2_snkmodep30 = 1407,
        pdc2_snkmodevb = 1408,
        pdc2_vifNum_Fixed_Batteries = 1409,
        pdc2_vifNum_Swappable_Battery_Slots = 1410,
        pdo_Src_MaximumCurrent_Value = 1411,
        /// <summary>
        /// Alias of Power_Interruption_Available (103). POWER_INTERRUPTION_CAPABILITY (839) and
        /// PowerInterruptionAvail_Port1 (897) are separate.
        /// </summary>
        power_interruption_available = Power_Interruption_Available,
        /// <summary>
        /// time_for_ready_for_epr is 1412 and does not equal Time_to_EPR_Ready (142).
        /// </summary>
        time_for_ready_for_epr = 1412,
        uEPRNextRequestTime = 1413,
        uEPR_Mode_Capable_Request = 1414,
        uSnkEprCapabilities = 1415,
        uSupportEPRSource = 1416,
        vdoVersionEmbed_ResSVID_SpecificCmd = 1417,
        /// <summary>
        /// vif_var_d_num_sink_pdo (1418) and vif_var_d_num_source_pdo (1419) are independent of
        /// Num_Snk_PDOs (79) and Num_Src_PDOs (80).
        /// </summary>
        vif_var_d_num_sink_pdo = 1418,
        vif_var_d_num_source_pdo = 1419,
        vif_var_dpd_power_as_source = 1420,
        vif_var_has_invariant_tdi_state_flag = 1421,
        /// <summary>
        /// Third alias of Captive_Cable (27).
        /// </summary>
        Captive_Cable_Info = Captive_Cable,
        Struct_UUT_Information_EPRSupportedAsDfp = 1422,
        /// <summary>
        /// Dp_connection_as_UFP_capable (1423) and Dp_connection_as_DFP_capable (1424) hold the
        /// highest values in the enum, well within the int range.
        /// </summary>
        Dp_connection_as_UFP_capable = 1423,
        Dp_connection_as_DFP_capable = 1424,
        /// <summary>
        /// SOP_DFP_DP_PIN_ASSIGNMENT and SOP_UFP_DP_PIN_ASSIGNMENT alias
        /// SOP_DP_Source_Pin_Assignments (348) and SOP_DP_Sink_Pin_Assignments (349).
        /// SOP_Supported_Pin_AssignmentDFP and SOP_Supported_Pin_AssignmentUFP (975, 976) keep
        /// their own numbers.
        /// </summary>
        SOP_DFP_DP_PIN_ASSIGNMENT = SOP_DP_Source_Pin_Assignments,
        SOP_UFP_DP_PIN_ASSIGNMENT = SOP_DP_Sink_Pin_Assignments,
        /// <summary>
        /// Alias of SOP_DP_Receptacle_Indication (344). VIF_SOP_DP_Receptacle_Indication (1310) and
        /// Receptacle_Indication (929) are separate.
        /// </summary>
        SOP_DP_RECEPT_INDICATION = SOP_DP_Receptacle_Indication,
        /// <summary>
        /// Alias of SOP_USB2_Not_Used (345). VIF_SOP__DP_USB2_Not_Used (1316) is not.
        /// </summary>
        SOP_DP_USB2_0_SIGNALING_NOT_USED = SOP_USB2_Not_Used,
        /// <summary>
        /// Alias of SOP_Signaling_For_Transport_Of_DisplayPort_Protocol (343).
        /// </summary>
        SOP_DP_SIGNALING = SOP_Signaling_For_Transport_Of_DisplayPort_Protocol,
        /// <summary>
        /// Final alias, of SOP_DPAM_Version (346), so it also equals SOP_DPAM_VERSION. The trailing
        /// comma is allowed and lets further names be appended without editing this line.
        /// </summary>
        SOP_DP_ALT_MODE_VERSION = SOP_DPAM_Version,
    }
}
