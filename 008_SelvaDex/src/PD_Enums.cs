using System;
using System.ComponentModel;

namespace SelvaDex
{
    public enum TestRunningStatus
    {
        NOT_STARTED,
        RUNNING,
        COMPLETED
    }

    public enum Request_chk
    {
        Request_Chunk,
        Response_Chunk
    }

    public enum TestStSP
    {
        TestCase_Stop,
        TestCase_Start,
    }

    [Serializable]
    public enum SwitchState
    {
        OFF,
        ON
    }

    public enum TestCaseAssertionMode
    {
        CheckID,
        TestCaseSt_SP
    }

    /// <summary>
    /// Implicit values run SOP 0 through EOP 8. NONE and UNKNOWN are pinned to 9 and 10 so they
    /// follow EOP, and SOP_ERROR is set apart at 128.
    /// </summary>
    [Serializable]
    public enum SOP_TYPE
    {
        SOP,
        SOP1,
        SOP2,
        SOP_DEBUG1,
        SOP_DEBUG2,
        HARD_RESET,
        CABLE_RESET,
        Unknown_SOP,
        EOP,
        /// <summary>
        /// Setting SOP_ERROR to 128 does not shift later members; NONE and UNKNOWN carry explicit
        /// values of their own.
        /// </summary>
        SOP_ERROR = 128,
        NONE = 9,
        UNKNOWN = 10
    }

    public enum ResponderMessageType
    {
        Accept,
        Reject,
        Not_Supported,
        Wait
    }

    /// <summary>
    /// Values are single bits meant to be ORed into one mask, with Clear_All_Configurations as 0
    /// for no bits set. There is no Flags attribute, so ToString on a combined mask prints a number
    /// rather than member names.
    /// </summary>
    public enum TesterDisableMessages
    {
        Clear_All_Configurations,
        Request = 0x10000000,
        GoodCRC = 0x00000001,
        Accept_in_PDC = 0x00000004,
        Accept_in_Softreset = 0x00000008,
        Reject = 0x00000010,
        Ping = 0x00000020,
        Get_Source_cap = 0x00000080,
        Get_Sink_Cap = 0x00000100,
        DR_Swap_Accept = 0x00000200,
        PR_Swap_PS_RDY = 0x00000400,
        VCONN_Swap_Accept = 0x00000800,
        HardReset = 0x00002000,
        SourceCap = 0x00020000,
        SinkCap = 0x00080000,
        PS_RDY = 0x40000000,
        /// <summary>
        /// Its value equals PS_RDY | GoodCRC, so a mask test for either of those bits also matches
        /// Unknown.
        /// </summary>
        Unknown = 0x40000001
    }

    [Serializable]
    public enum TesterPowerRole
    {
        SRC_ONLY,
        SNK_ONLY,
        SRC_Dual_Role,
        SNK_Dual_Role,
        NONE,
    }

    [Serializable]
    public enum Tester_VBus_Capacitance
    {
        VBUS_CAPACITANCE_DEFAULT,
        VBUS_CAPACITANCE_1MF,
        VBUS_CAPACITANCE_10MF,
        VBUS_CAPACITANCE_100MF
    }

    /// <summary>
    /// Numbering starts at 1 so the value matches the description's leading digit. NONE is
    /// therefore 3, and default(SpecRevision) is the unnamed value 0.
    /// </summary>
    public enum SpecRevision
    {
        [Description("1:Revision 2.0")]
        PD_2_0 = 1,
        [Description("2:Revision 3.0")]
        PD_3_0 = 2,
        [Description("Unknown Revision")]
        NONE
    }

    public enum PowerInterruptionAvailable
    {
        [Description("0:No Interruption Possible")]
        No_Interruption_Possible,
        [Description("1:AC mains/wall power Only")]
        AC_mains_wall_power_Only,
        [Description("2:DC Power Only")]
        DC_Power_Only,
        [Description("3:AC mains/wall power and DC Power")]
        AC_mains_wall_power_and_DC_Power,
        UNKNOWN
    }

    [Serializable]
    public enum PowerSupplyType
    {
        [Description("0:Fixed")]
        Fixed,
        [Description("1:Battery")]
        Battery,
        [Description("2:Variable")]
        Variable,
        [Description("3:Augmented")]
        Augmented_PDO,
        [Description("AVS")]
        AVS,
        Reserved
    }

    public enum ProgrammablePowerSupplyType
    {
        [Description("0:Programmable Power Supply (SPR)")]
        SPR_Programmable_Power_Supply,
        [Description("1:Adjustable Voltage Supply (EPR)")]
        EPR_Adjustable_Voltage_Supply,
        [Description("2:Adjustable Voltage Supply (SPR)")]
        SPR_Adjustable_Voltage_Supply,
        [Description("3:None")]
        None,
    }

    [Serializable]
    public enum PeakCurrentCapability
    {
        [Description("0:100% IOC")]
        Default_Ioc,
        [Description("1:130% IOC")]
        OverloadCapability1,
        [Description("2:150% IOC")]
        OverloadCapability2,
        [Description("3:200% IOC")]
        OverloadCapability3,
        NONE
    }

    [Serializable]
    public enum PD_Spec_Revision
    {
        REVISION_1_0,
        REVISION_2_0,
        REVISION_3_0,
        RESERVED,
        NONE
    }
    [Serializable]
    public enum SpecificationRevision_PD
    {
        Revision_1,
        Revision_2,
        Revision_3,
        Reserved
    }

    public enum PD_OCP_Mthd
    {

        [Description("0:Over-Current Response")]
        Over_Current_Response,
        [Description("1:Under-Voltage Response")]
        Under_Voltage_Response,
        [Description("2:Both")]
        BOTH,
        NONE
    }

    public enum SRC_PD_OCP_UV_TRESHOLD_TYPE
    {
        [Description("0:Value")]
        VALUE,
        [Description("1:Percentage")]
        PERCENTAGE,
        NONE
    }

    /// <summary>
    /// Each description's leading number does not follow the member's implicit value 0 to 3. The UI
    /// shows the description text.
    /// </summary>
    public enum RequestMessageType
    {
        [Description("0:FixedandVariableRequestDataObject")]
        FixedandVariableRequestDataObject,
        [Description("2:BatteryRequestDataObject")]
        BatteryRequestDataObject,
        [Description("3:BatteryRequestDataObjectwithGiveBackSupport")]
        ProgrammableRequestDataObject,
        [Description("4:ProgrammableRequestDataObject")]
        AVSRequestDataObject
    }

    public enum SkipCondition
    {
        Condition1,
        Condition2,
        Condition3,
        None
    }

    public enum SOPP_DPAM_Version
    {
        DPAM_Version_2_0_or_earlier,
        DPAM_Version_2_1_or_higher,
        None
    }

    /// <summary>
    /// Supported and None share the value 1, so they compare equal. Converting the value back to a
    /// name can yield either one, and a parsed None behaves exactly like Supported.
    /// </summary>
    public enum SOPP_Cable_DP80LL_Loss_Budget
    {
        Supported = 1,
        Not_Supported = 0,
        None = 1
    }

    /// <summary>
    /// Same layout as the loss budget enum: None equals Supported at 1.
    /// </summary>
    public enum SOPP_DP_UHBR10_Support
    {
        Supported = 1,
        Not_Supported = 0,
        None = 1
    }

    /// <summary>
    /// Same layout as the loss budget enum: None equals Supported at 1.
    /// </summary>
    public enum SOPP_DP_UHBR20_Support
    {
        Supported = 1,
        Not_Supported = 0,
        None = 1
    }

    public enum SOPP_DP_UHBR13p5_Support
    {
        UHBR13_5_Not_Supported = 0,
        UHBR13_5_Supported = 1,
        None = 2
    }

    /// <summary>
    /// Each value is a cumulative bit mask: bit 0 is HBR3, bit 1 is UHBR10 and bit 2 is UHBR20, so
    /// 7 = 1 | 2 | 4. None uses bit 3 so it falls outside every rate combination.
    /// </summary>
    public enum SOPP_DP_Signaling_Rate
    {
        HBR3 = 1,
        HBR3_UHBR10 = 3,
        HBR3_UHBR10_UHBR20 = 7,
        None = 8
    }

    public enum SOPP_DP_Active_Component
    {
        Passive_Cable = 0,
        Active_Re_Timer_Cable = 1,
        Active_Re_Driver_Cable = 2,
        Optical_Cable = 3,
        None = 4
    }

    public enum SOP_DPAM_Version
    {
        DPAM_Version_2_0_or_earlier,
        DPAM_Version_2_1_or_higher,
        None
    }

    /// <summary>
    /// Bit 0 means sink and bit 1 means source, so Both is 3 = 1 | 2. None is 4, outside both bits.
    /// </summary>
    public enum SOP_DP_Capability
    {
        DP_Sink_Capable = 1,
        DP_Source_Capable = 2,
        Both_DP_Source_Sink_Capable = 3,
        None = 4
    }

    public enum SOP_DP_Suspend_Support
    {
        No_preference_for_Low_Power_Entry = 0,
        No_Low_Power_Preferred = 1,
        None = 2
    }

    public enum SOP_DP_Multifunction_Preferred
    {
        No_Preference_for_Multifunction = 0,
        Multifunction_Preferred = 1,
        None = 2
    }

    public enum SOP_DP_Receptacle_Indication
    {
        DP_On_USB_C_Plug = 0,
        DP_On_USB_C_Receptacle = 1,
        None = 2
    }

    /// <summary>
    /// Same bit layout as SOP_DP_Capability, but with source as 1 and sink as 2. Zero means neither
    /// device.
    /// </summary>
    public enum SOP_DP_Src_Sink_Device_Connected
    {
        Neither_DP_Source_Sink = 0,
        DP_Source = 1,
        DP_Sink = 2,
        DP_Source_Sink_Connected = 3,
        None = 4
    }

    public enum SOP_USB2_Not_Used
    {
        USB2_0_May_Be_Needed = 0,
        USB2_0_Is_Not_Needed = 1,
        None = 2
    }

    public enum Status
    {
        [Description("0:NO")]
        NO,
        [Description("1:YES")]
        YES,
        NONE
    }

    
    public enum SBUType
    {
        [Description("0:SBU is Passive")]
        sbu_Passive,
        [Description("1:SBU is Active")]
        sbu_Active
    }

    public enum Type_C_State_Machine
    {
        [Description("0:SRC")]
        SRC,
        [Description("1:SNK")]
        SNK, 
        [Description("2:DRP")]
        DRP,
        NONE
    }

    public enum Type_C_Power_SRC
    {
        [Description("0:Externally Powered")]
        EXT_POWERED,
        [Description("1:UFP-powered")]
        UFP_POWERED,
        [Description("2:Both")]
        BOTH,
        NONE
    }

    public enum Src_RP_Mode
    {
        _3A,
        _1_5A,
        _900mA,
        None
    }

    public enum Port_SRC_Power_Type
    {
        [Description("0:Assured")]
        ASSURED,
        [Description("1:Shared")]
        SHARED,
        NONE
    }

    public enum Type_C_Plug_Receptacle
    {
        [Description("0:Plug")]
        PLUG,
        [Description("1:Receptacle")]
        RECEPTACLE,
        NONE
    }

    /// <summary>
    /// Only 2 and 3 are named, so NONE takes 4 and default(Type_C_To_Type_C_CAP_VDM_V2) is the
    /// unnamed value 0.
    /// </summary>
    public enum Type_C_To_Type_C_CAP_VDM_V2
    {
        [Description("2:USB Type-C")]
        USB_Type_C = 2,
        [Description("3:Captive")]
        Captive = 3,
        NONE
    }

    public enum TBT_IRDRP_Cabel
    {
        NONE,
        BRIVATRA_SPL_EPR_CABLE_1,
        BRIVATRA_SPL_EPR_CABLE_2,
        USB_Type_C_Cable1,
        USB_Type_C_Cable2,
    }

    /// <summary>
    /// Values follow the description digits. There is no member at 7, and Unknown at 9 carries the
    /// prompt text shown to the user before a DUT type is chosen.
    /// </summary>
    public enum USBPDDeviceType
    {
        [Description("0:Consumer Only")]
        Consumer_Only,
        [Description("1:Consumer/Provider")]
        Consumer_Provider,
        [Description("2:Provider/Consumer")]
        Provider_Consumer,
        [Description("3:Provider Only")]
        Provider_Only,
        [Description("4:DRP")]
        DRP,
        [Description("5:eMarker")]
        Cable,
        [Description("6:AltMode Device")]
        AltMode_Device,
        /// <summary>
        /// Explicit 8 skips 7, so no member maps to 7.
        /// </summary>
        [Description("8:Type C Only")]
        Type_C_Only = 8,
        [Description("9:Please select DUT type")]
        Unknown = 9
    }

    [Serializable]
    public enum PD_PORT_Type
    {
        [Description("UFP")]
        UFP,
        [Description("DFP")]
        DFP,
        [Description("DRP")]
        DRP,
        [Description("")]
        NONE
    }

    public enum Retimer_Type
    {
        [Description("0:SRIS")]
        SRIS,
        [Description("1:Bit-Level")]
        BIT_LEVEL,
        NONE
    }

    public enum Repeater_One_Type
    {
        [Description("0:SRIS Re-Timer")]
        SRIS_RE_TIMER,
        [Description("1:Bit-Level Re-Timer")]
        BIT_LEV_RE_TIMER,
        [Description("2:Linear Re-driver")]
        Linear_RE_DRIVER,
        NONE
    }

    public enum Repeater_Two_Type
    {
        [Description("0:SRIS Re-Timer")]
        SRIS_RE_TIMER,
        [Description("1:Bit-Level Re-Timer")]
        BIT_LEV_RE_TIMER,
        [Description("2:Linear Re-driver")]
        Linera_RE_DRIVER,
        NONE
    }

    [Serializable]
    public enum BooleanCondition
    {
        True,
        False,
        NONE
    }

    public enum USB4RxFrequencyVariationType
    {
        [Description("1:Type 1")]
        Type_1,
        [Description("2:Type 2")]
        Type_2
    }

    public enum USB4MaxSpeed
    {
        [Description("0:Gen 2(20 Gb)")]
        Gen2,
        [Description("1:Gen 3(40 Gb)")]
        Gen3,
    }

    /// <summary>
    /// Only 2 and 4 are named, so default(USB4MaxUSB3TunnelingSpeed) is the unnamed value 0.
    /// </summary>
    public enum USB4MaxUSB3TunnelingSpeed
    {
        [Description("2 - USB 3.2 Gen 2x1")]
        USB_3_2_Gen_2x1 = 2,
        [Description("4 - USB 3.2 Gen 2x2")]
        USB_3_2_Gen_2x2 = 4

    }

    public enum USB4TBT3NotSupported
    {
        [Description("0:TBT3-Compatible")]
        TBT3_Compatible,
        [Description("1:Not TBT3-Compatible")]
        Not_TBT3_Compatible,
    }

    /// <summary>
    /// Values are 0 to 5 by position. The byte size shown in each description is 128 shifted left
    /// by the value, so _512_bytes is 2 and 128 &lt;&lt; 2 = 512.
    /// </summary>
    public enum USB4_PCIe_MPS
    {
        [Description("128:128 bytes")]
        _128_bytes,
        [Description("256:256 bytes")]
        _256_bytes,
        [Description("512:512 bytes")]
        _512_bytes,
        [Description("1024:1024 bytes")]
        _1024_bytes,
        [Description("2048:2048 bytes")]
        _2048_bytes,
        [Description("4096:4096 bytes")]
        _4096_bytes
    }

    /// <summary>
    /// Values equal the lane count, so the value can be used directly as a number of lanes. There
    /// is no member for 0, which is also default(USB4NumDPLane).
    /// </summary>
    public enum USB4NumDPLane
    {
        [Description("1:_1lane")]
        _1Lane = 1,
        [Description("2:_2lanes")]
        _2Lanes = 2,
        [Description("4:_4lanes")]
        _4Lanes = 4
    }

    public enum USB4DPBitRate
    {
        [Description("0:RBR")]
        RBR,
        [Description("1:HBR")]
        HBR1,
        [Description("2:HBR2")]
        HBR2,
        [Description("3:HBR3")]
        HBR3
    }
}
