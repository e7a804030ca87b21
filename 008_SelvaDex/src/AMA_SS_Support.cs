/*
 * Declares enumerations that give numeric values names and, for many members, a Description whose
 * text starts with the member's own number and a colon, followed by a display label. The types
 * hold no behaviour. Several enums end with added names that either alias an earlier member,
 * sharing its value, or continue the numbering after the last original member. Because aliases
 * share values, one number can have two names. When IgnoreInvalidEnumConverter reads one of these
 * types, unreadable input becomes the member spelled exactly "None", or value 0 if there is none.
 */
namespace SelvaDex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Values 0 to 3 match the number at the start of each Description, and NONE is 4 with no
    /// label. The JSON fallback looks for "None" with that exact casing, so it misses NONE and
    /// yields 0 (USB_2_0).
    /// </summary>
    public enum AMA_SS_Support
    {
        [Description("0:USB 2.0 only")]
        USB_2_0,

        [Description("1:USB 3.2 Gen1")]
        USB_3_2_GEN_1,

        [Description("2:USB 3.2 Gen2")]
        USB_3_2_GEN_2,

        [Description("3:USB 2.0 Billboard Only")]
        USB_2_0_BILLBOARD_ONLY,

        NONE
    }

    /// <summary>
    /// Values run 0 to 6 in declaration order, so the number is a position and not a power. _1_W is
    /// 0 and _1_5_W is 1, and only from _2_W onward do value and watts coincide. NONE is 7 and has
    /// no label.
    /// </summary>
    public enum AMA_VCONN_POWER
    {
        [Description("0:1W")]
        _1_W,

        [Description("1:1.5W")]
        _1_5_W,

        [Description("2:2W")]
        _2_W,

        [Description("3:3W")]
        _3_W,

        [Description("4:4W")]
        _4_W,

        [Description("5:5W")]
        _5_W,

        [Description("6:6W")]
        _6_W,

        NONE
    }

    public enum ActiveCableActiveElement
    {
        [Description("0:Active Re-driver")]
        Active_Re_driver,

        [Description("1:Active Re-timer")]
        Active_Re_timer
    }

    public enum ActiveCablePhysicalConnection
    {
        [Description("0:Copper")]
        Copper,

        [Description("1:Optical")]
        Optical
    }

    /// <summary>
    /// Values 0 to 6 go from the highest band (&gt;10mW) down to the lowest (&lt;50μW), so a larger
    /// value means less power.
    /// </summary>
    public enum ActiveCableU3CLdPower
    {
        [Description("0:>10mW")]
        _greaterThan_10,

        [Description("1:5-10mW")]
        _5_10,

        [Description("2:1-5mW")]
        _1_5,

        [Description("3:0.5-1mW")]
        _05_1,

        [Description("4:0.2-0.5mW")]
        _02_05,

        [Description("5:50-200μW")]
        _50_200,

        [Description("6:<50μW")]
        _lessThan_50,
    }

    public enum ActiveCableU3U0TransMode
    {
        [Description("0:U3 to U0 direct")]
        direct,

        [Description("1:U3 to U0 through U3S")]
        through_U3S
    }

    public enum ActiveCableUSB
    {
        [Description("0:Gen1")]
        Gen_1,

        [Description("1:Gen2 or higher")]
        Gen_2
    }

    public enum ActiveCableUSBLanes
    {
        [Description("0:One_lane")]
        One_lane,

        [Description("1:Two_lane")]
        Two_lane
    }

    /// <summary>
    /// NONE takes value 3 by position and has no Description.
    /// </summary>
    public enum BC_1_2_Charging_Port_Type
    {
        [Description("0:DCP")]
        DCP,     //Dedicated Charging Port

        [Description("1:CDP")]
        CDP,        //Downstream Charging Port  

        [Description("2:Both")]
        BOTH,       //     Both DCP and CDP

        NONE    //None
    }

    /// <summary>
    /// NOT_SET is 4 by position, and BC_1_1 and NA continue at 5 and 6. None is an alias of NONE
    /// (0) and is the exact spelling the JSON fallback looks for, so unreadable text becomes 0.
    /// </summary>
    public enum BC_1_2_Support
    {
        [Description("0:None")]
        NONE,

        [Description("1:Portable Device")]
        PORTABLE_DEVICE,

        [Description("2:Charging Port")]
        CHARGING_PORT,

        [Description("3:Both")]
        BOTH,

        NOT_SET,
        // Names the callers use: aliases of the members above, and new members.
        BC_1_1 = 5,
        NA = 6,
        None = NONE,
    }

    /// <summary>
    /// The twelve original members take 0 to 11 in order, with Reserved at 11, and BIST_Shared_Cap
    /// starts the new values at 12. Several aliases point back to them: SharedTestMode and both
    /// upper-case entry names equal BIST_Shared_Test_Entry (9), and Carrier_Mode equals
    /// BIST_Carrier_Mode2 (5).
    /// </summary>
    public enum BIST_TYPE
    {
        BIST_Receive_Mode,
        BIST_Transmit_Mode,
        Returned_BIST_Counter,
        BIST_Carrier_Mode0,
        BIST_Carrier_Mode1,
        BIST_Carrier_Mode2,
        BIST_Carrier_Mode3,
        BIST_Eye_Pattern,
        BIST_Test_Data,
        BIST_Shared_Test_Entry,
        BIST_Shared_Test_Exit,
        Reserved,
        // Names the callers use: aliases of the members above, and new members.
        BIST_SHARED_TEST_ENTRY = BIST_Shared_Test_Entry,
        BIST_SHARED_TEST_MODE_ENTRY = BIST_Shared_Test_Entry,
        BIST_Shared_Cap = 12,
        Carrier_Mode = BIST_Carrier_Mode2,
        EyeTest = 13,
        IGNORE = 14,
        Pseduorandrritfourhundredmilsection = 15,
        SetBistModeRepeatContmode = 16,
        SetErrorLogging = 17,
        SharedTestMode = BIST_Shared_Test_Entry,
        Test_Data = BIST_Test_Data,
    }

    /// <summary>
    /// Discharging differs from DisCharging only in case and shares value 1, so case-insensitive
    /// parsing of either spelling gives the same member. The added names start at 3.
    /// </summary>
    public enum BatteryStatus
    {
        Charging,
        DisCharging,
        Idle,
        // Names the callers use: aliases of the members above, and new members.
        BatteryStatus_BatteryInfoInvalidBatteryReference = 3,
        Discharging = DisCharging,
        Full = 4,
        NotCharging = 5,
        Unknown = 6,
    }

    /// <summary>
    /// None sits at 2, so the JSON fallback for unreadable text gives None (2) rather than
    /// DebugMode (0). NORMAL is 3.
    /// </summary>
    public enum Build_Purpose
    {
        DebugMode,
        ReleaseMode,
        None,
        // Names the callers use: aliases of the members above, and new members.
        NORMAL = 3,
    }

    /// <summary>
    /// The four port members are single bits (1, 2, 4, 8), while the added names are sequential
    /// numbers from 9 to 39. A bitwise OR of port members can therefore equal one of them:
    /// PortA_VBUS | PortB_VCONN is 9, the value of C1. No member has value 0.
    /// </summary>
    public enum C2EloadInd
    {
        PortA_VBUS = 0x0001,
        PortA_VCONN = 0x0002,
        PortB_VBUS = 0x0004,
        PortB_VCONN = 0x0008,
        // Names the callers use: aliases of the members above, and new members.
        C1 = 9,
        C2 = 10,
        C4 = 11,
        C8 = 12,
        CCLine = 13,
        E_Load_1 = 14,
        E_Load_2 = 15,
        E_Load_3 = 16,
        E_Load_4 = 17,
        Eload1 = E_Load_1,
        Eload2 = E_Load_2,
        Eload4 = E_Load_4,
        Eload8 = 18,
        EloadChannelOne = 19,
        EloadChannelTwo = 20,
        EloadRegister = 21,
        GlobalDeviceData = 22,
        GlobalRegister = 23,
        LOAD_TYPE_CC_MT = 24,
        LOAD_TYPE_VCONN = 25,
        PORTA = 26,
        PORTB = 27,
        UVBus = 28,
        UVCon = 29,
        VBUSA = 30,
        VBUSB = 31,
        VBus = 32,
        VCONN = 33,
        VCONNA = 34,
        VCONNB = 35,
        VCONN_CH_1_LOADING = 36,
        VCONN_CH_2_LOADING = 37,
        VConn = VCONN,
        VconnEload_out1 = 38,
        VconnEload_out2 = 39,
    }

    /// <summary>
    /// Original members take 0 to 10 in declaration order, and the added names continue from 11 to
    /// 29. No member is spelled None, so the JSON fallback gives 0, the first member.
    /// </summary>
    public enum CableType
    {
        BRIVATRA_SPL_CABLE,
        TYPE_C_CABLE,
        NO_CABLE,
        CAPTIVE_CABLE,
        BRIVATRA_SPL_Cable1,
        BRIVATRA_SPL_Cable2,
        USB_Type_C_Cable1,
        USB_Type_C_Cable2,
        BRIVATRA_SPL_EPR_CABLE,
        BRIVATRA_SPL_EPR_CABLE_1,
        BRIVATRA_SPL_EPR_CABLE_2,
        // Names the callers use: aliases of the members above, and new members.
        ACTIVETBT4 = 11,
        ACTIVETBT5 = 12,
        ActiveCoaxial = 13,
        ActiveTypeC = 14,
        C10GBPS_5_4A_25V_PD3P0_HUB_PD = 15,
        C2_Cable_TBT = 16,
        CableType_StaticSVIDType_1 = 17,
        DP2_1_UHBR10_Cable_No_BER_Detection = 18,
        DP_4_Cable_Diff_6_end_Diff = 19,
        DRP = 20,
        PassiveCoaxial = 21,
        PassiveTypeC = 22,
        TestCable_MuxStaticSVID_Vol = 23,
        TestCable_No_SVIDType = 24,
        TestCable_StaticDPSVIDType = 25,
        TestCable_StaticSVIDType_1 = 26,
        TypeCWithRa = 27,
        Type_C_USB_Ra_EMCA = 28,
        UHBR_Cable = 29,
    }

    /// <summary>
    /// Values 0 to 4 follow the Description prefixes and rise with speed. There is no NONE, so
    /// value 0 (USB_2) is also the default.
    /// </summary>
    public enum CableUSBHighestSpeed
    {
        [Description("0:USB 2 only")]
        USB_2,

        [Description("1:USB 3.2 Gen 1")]
        USB_3_2_Gen_1,

        [Description("2:USB3.2/USB4 Gen2")]
        USB_3_2_USB_4_Gen_2,

        [Description("3:USB4 Gen3")]
        USB_4_Gen_3,

        [Description("4:USB4 Gen4")]
        USB_4_Gen_4,
    }

    /// <summary>
    /// NONE is 3 by position and ParamValue is 4.
    /// </summary>
    public enum Cable_SS_Support
    {
        [Description("0: USB 2.0 only")]
        USB_2_0,

        [Description("1:USB 3.1 Gen 1")]
        USB_3_1_GEN_1,

        [Description("2:USB 3.1 Gen 2")]
        USB_3_1_GEN_2,

        NONE,
        // Names the callers use: aliases of the members above, and new members.
        ParamValue = 4,
    }

    /// <summary>
    /// Because THREE_AMP is set to 1, FIVE_AMP takes 2 implicitly, matching its label. NONE is
    /// explicitly 0 and is therefore the default. The added names use 3 to 7, which are not
    /// amperes: FIVE_A is 5 but AMP_2_0 is 3.
    /// </summary>
    public enum Cable_VBUS_Current
    {
        [Description("1:3A")]
        THREE_AMP = 1,

        [Description("2:5A")]
        FIVE_AMP,

        NONE = 0,
        // Names the callers use: aliases of the members above, and new members.
        AMP_2_0 = 3,
        Cable5aEmarked = 4,
        FIVE_A = 5,
        Rd_5k_Ra_67_146_CurrentMax3A = 6,
        VBUS_5A = 7,
    }

    public enum CertificationType
    {
        [Description("0:EndProduct")]
        EndProd,
        [Description("1:Reference Platform")]
        ReferencePlatform,
        [Description("2:Silicon")]
        Silicon,

    }

    /// <summary>
    /// The original members run from 0 (_0_6Volts) to 17 (Unknown), and the added names continue
    /// from 18 to 149. Pairs that differ only in case, such as Float and FLOAT or Decrease and
    /// decrease, share one value, so case-insensitive parsing still gives a single result. None
    /// aliases NONE (70), which is therefore the JSON fallback.
    /// </summary>
    [Serializable]
    public enum ChanelOpermsg
    {
        _0_6Volts,
        _3_3Volts,
        Float,
        Pulse_Start,
        Pulse_Stop,
        Short,
        Remove_short,
        Resistance_applied,
        Resistance_removed,
        Switch_control,
        Disconnect_DpDn,
        Pulse_start_30ms,
        Pulse_stop_30ms,
        Pulse_start_20ms,
        Pulse_stop_20ms,
        Vbus_Collapse,
        Load_Point_B,
        Unknown,
        // Names the callers use: aliases of the members above, and new members.
        ACCEPT_REQUEST_CLOCK_CONT = 18,
        ALL_ = 19,
        Any = 20,
        Apply3v3 = 21,
        ApplyVbus = 22,
        Apply_0V6 = 23,
        Apply_3V3 = Apply3v3,
        Bothplusminus = 24,
        ChanelOper_DECRESE = 25,
        ChanelOper_INCRESE = 26,
        ChanelOper_SETVOLTAGE = 27,
        ChgInstVolt = 28,
        DCP_Start = 29,
        DCP_Stop = 30,
        DN_Short = 31,
        DPDN_Short = 32,
        DP_Short = 33,
        D_plus_Dynamic_Voltage = 34,
        Decrease = 35,
        Dm_Changeof_02 = 36,
        Dm_change0v = 37,
        Dp_Changeof_02 = 38,
        Drive = 39,
        DriveHigh = 40,
        Drive_0V = 41,
        Drive_2V5 = 42,
        DrivenLow = 43,
        DrivingHigh = 44,
        DrivingLow = 45,
        Enable = 46,
        FIRST_2PULSES_PULSESTART_GE200ms = 47,
        FIRST_8PULSES_PULSESTART_LE30us = 48,
        FLOAT = Float,
        Firstpulses = 49,
        FloatOn_Dn_Only = 50,
        FloatOn_Dp_Only = 51,
        FourChannel = 52,
        GetResistance = 53,
        GlitchChanelOp = 54,
        Glitch_dDPDetach = 55,
        HIGH = 56,
        HVModeEntry = 57,
        Highpulse = 58,
        INCREMENT = 59,
        INJECT_10_CLOCKS_1 = 60,
        INJECT_10_CLOCKS_2 = 61,
        INSERT = 62,
        LAST_2PULSES_PULSEEND_LE30us = 63,
        LAST_3PULSES_PULSEEND_LE30us = 64,
        LOW = 65,
        LowPulse = 66,
        MidPulse = 67,
        Mode33State = 68,
        Mode6State = 69,
        NONE = 70,
        NegotiatedDataLines = 71,
        NegotiatedDataLines2 = 72,
        NegotiatedOther = 73,
        NegotiatedPowerLevel = 74,
        NoUse = 75,
        None = NONE,
        OFFBOTH = 76,
        ONBOTH = 77,
        OP_0 = 78,
        OP_1 = 79,
        OP_3 = 80,
        OP_4 = 81,
        OP_6 = 82,
        PULSEEND = 83,
        PowerShutter = 84,
        Preload_Neg6V_Asrt = 85,
        Preload_Unkown = 86,
        Preload_dash = 87,
        Pulse = 88,
        Pulse02 = 89,
        Pulse03 = 90,
        PulseStart = Pulse_Start,
        PulseStop = Pulse_Stop,
        QC3Plus_06V_SMult = 91,
        QC3Plus_06V_SMult_Stop = 92,
        QC3_PLUSSMult = 93,
        QC3_PLUSSMult_Stop = 94,
        QC3_PTR = 95,
        QC3_PTR_Stop = 96,
        QC3_Pulse_Set = 97,
        QC_DAT_LINE_VOLTAGE_CHECK = 98,
        Quickchargecurrent = 99,
        REQUEST_CLOCK_MSB = 100,
        ReleaseChanel = 101,
        SET_DP_0 = 102,
        STATE11 = 103,
        STATE19 = 104,
        STATE20 = 105,
        STATE33 = 106,
        STATE34 = 107,
        STATE35 = 108,
        STATE36 = 109,
        STATE5 = 110,
        SendPulse = 111,
        Set_0_6 = 112,
        Set_3_3 = 113,
        Shuttercontrol = 114,
        Spacepulse = 115,
        Start_pulses_Set = 116,
        Start_pulses_Word = 117,
        StopPulse = 118,
        Stop_Pulses_Word = 119,
        TRNSTE_VBUS = 120,
        T_Glitch_Continuous_Change = 121,
        ThrityTwochannel = 122,
        Toggle_endpulse = 123,
        Toggle_startpulse = 124,
        Tsm_qc3p_mintime_100ms_last = 125,
        Tsm_qc3p_mintime_100ms_start = 126,
        UseHiZ = 127,
        Valid_Voltage = 128,
        Vapply03V = 129,
        Vapply0_6V = 130,
        Vapply13V = 131,
        Vbus_0 = 132,
        Vbus_1 = 133,
        VconnLocalRemoved = 134,
        Voltage = 135,
        Voltage3V3 = 136,
        VoltageLevel = 137,
        cc1Pulses = 138,
        cc1Step = 139,
        chanelset = 140,
        d_03v = 141,
        d_33v = 142,
        d_flt = 143,
        d_pulse_start = 144,
        d_pulse_stop = 145,
        decrease = Decrease,
        decrease_tovalue = 146,
        float_data_end = 147,
        increase = 148,
        sethwt = 149,
    }

    /// <summary>
    /// UnChunked and Chunked keep 0 and 1 to match their NO and YES labels. Disabled and No are
    /// separate values 2 and 3, not aliases of UnChunked.
    /// </summary>
    public enum ChunkEnum
    {
        [Description("0:NO")]
        UnChunked = 0,

        [Description("1:YES")]
        Chunked = 1,
        // Names the callers use: aliases of the members above, and new members.
        Disabled = 2,
        No = 3,
    }

    /// <summary>
    /// The original members take 0 (NONE) to 23 (END_OF_TYPE) in order, and the added names
    /// continue from 24 to 43, so END_OF_TYPE is not the largest value. Header is a case-only alias
    /// of HEADER (5).
    /// </summary>
    public enum CommandSubType
    {
        NONE,
        PREAMBLE,
        SOP,
        SOP1,
        SOP2,
        HEADER,
        PAYLOAD,
        CRC,
        EOP,
        CONTROL,
        GoodCRC,
        GotoMin,
        Accept,
        Reject,
        Ping,
        PS_RDY,
        Get_Source_Cap,
        Get_Sink_Cap,
        DR_Swap,
        PR_Swap,
        VCONN_Swap,
        Wait,
        SoftReset,
        END_OF_TYPE,
        // Names the callers use: aliases of the members above, and new members.
        BistCarrier = 24,
        CableReset = 25,
        DataObject = 26,
        EDhead = 27,
        Gap = 28,
        Hardreset = 29,
        Hardreset_Repeat1_extra = 30,
        Hardreset_Repeat2_extra = 31,
        Hardreset_Repeat3_extra = 32,
        Hardreset_Repeat4_extra = 33,
        Hardreset_Repeat5_extra = 34,
        Hardreset_Repeat6_extra = 35,
        Hardreset_Repeat7_extra = 36,
        Header = HEADER,
        Preample = 37,
        Sync3 = 38,
        VCONN_Swap_extra1 = 39,
        VCONN_Swap_extra2 = 40,
        VCONN_Swap_extra3 = 41,
        VDOReq = 42,
        VDOReqRsp = 43,
    }
}
