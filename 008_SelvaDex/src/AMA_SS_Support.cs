namespace SelvaDex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// In these enums, a Description begins with the field code and a colon. Where no explicit
    /// values are given, the code equals the member's position, so reordering members changes their
    /// stored numbers.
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

        /// <summary>
        /// NONE is 4, outside the coded 0..3. IgnoreInvalidEnumConverter looks up "None"
        /// case-sensitively, so for this enum it falls back to USB_2_0.
        /// </summary>
        NONE
    }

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

        /// <summary>
        /// NONE is 7, after the coded power levels 0..6.
        /// </summary>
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
    /// Code 0 is the highest idle-power range and each higher code is lower, down to 6 for under 50
    /// μW.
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

    public enum BC_1_2_Charging_Port_Type
    {
        [Description("0:DCP")]
        DCP,     //Dedicated Charging Port

        [Description("1:CDP")]
        CDP,        //Downstream Charging Port  

        [Description("2:Both")]
        BOTH,       //     Both DCP and CDP

        /// <summary>
        /// NONE is 3 and has no code.
        /// </summary>
        NONE    //None
    }

    /// <summary>
    /// Here NONE is code 0, so default(T) is NONE; NOT_SET is 4 and has no code.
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

        NOT_SET
    }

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
    }

    public enum BatteryStatus
    {
        Charging,
        DisCharging,
        Idle
    }

    public enum Build_Purpose
    {
        DebugMode,
        ReleaseMode,
        None
    }

    /// <summary>
    /// Each member is a single bit so ports can be combined into a mask, e.g. PortA_VBUS |
    /// PortB_VBUS = 0x0005. Without [Flags], ToString on a combination prints the number.
    /// </summary>
    public enum C2EloadInd
    {
        PortA_VBUS = 0x0001,
        PortA_VCONN = 0x0002,
        PortB_VBUS = 0x0004,
        PortB_VCONN = 0x0008,
    }

    /// <summary>
    /// Values are positional. Append new cable types at the end to keep existing numbers.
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
        BRIVATRA_SPL_EPR_CABLE_2
    }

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

    public enum Cable_SS_Support
    {
        [Description("0: USB 2.0 only")]
        USB_2_0,

        [Description("1:USB 3.1 Gen 1")]
        USB_3_1_GEN_1,

        [Description("2:USB 3.1 Gen 2")]
        USB_3_1_GEN_2,

        NONE
    }

    /// <summary>
    /// Explicit values keep the codes: THREE_AMP 1, FIVE_AMP 2. NONE is 0, so default(T) is NONE.
    /// </summary>
    public enum Cable_VBUS_Current
    {
        [Description("1:3A")]
        THREE_AMP = 1,

        [Description("2:5A")]
        FIVE_AMP,

        NONE = 0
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
        Unknown
    }

    /// <summary>
    /// Codes 0 and 1 are shown as NO and YES.
    /// </summary>
    public enum ChunkEnum
    {
        [Description("0:NO")]
        UnChunked = 0,

        [Description("1:YES")]
        Chunked = 1,
    }

    /// <summary>
    /// Values are positional, and NONE = 0 is the default.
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
        END_OF_TYPE
    }
}
