/*
 * Holds the enumerations for display styles, device and firmware selectors, edge kinds, ADC
 * channel numbers, log identifiers, app modes, license bits and HSADC setting codes, with no logic
 * of their own. Many members are aliases that reuse another member's number, so differently
 * spelled names resolve to one value. A member with no initializer gets the previous member's
 * value plus one. Inserting or reordering members therefore renumbers what follows, and so does
 * placing an alias before an uninitialized member. Description and EnumMember attributes carry
 * display or serialized text for some members.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.Runtime.Serialization;

namespace AppFrameWork
{
    /// <summary>
    /// Implicit values are DockStyle 0, FormStyle 1, DOT_NET 2 and FULL_VERTICAL 3, so reordering
    /// these names changes the number behind each one.
    /// </summary>
    public enum FrameworkStyle { DockStyle = 0, FormStyle, DOT_NET, FULL_VERTICAL }

    /// <summary>
    /// Every member has an explicit number from 0 to 5, so the order of the lines can change
    /// without changing any value; the trailing comma after UFP is legal C#.
    /// </summary>
    public enum DeviceTypeInput { VifFile = 0, CategorySelection = 1, Unknown = 2,
        No_UUT = 3,
        TESTER_DETECTED = 4,
        UFP = 5, };

    /// <summary>
    /// RISING is 1, FALLING 2 and BOTH 3, and 3 equals RISING | FALLING, so a bit test against
    /// RISING or FALLING is also true for BOTH. The two extra codes are not built from those bits:
    /// ConsectiveLSADCEdge (4) has neither bit, while Level (5) has the RISING bit.
    /// </summary>
    public enum EdgeType
    {
        /// <summary>
        /// NO_EDGE is 0, which is also the default value of any EdgeType field.
        /// </summary>
        NO_EDGE = 0,
        RISING = 1,
        FALLING = 2,
        BOTH = 3,
        /// <summary>
        /// EITHER and ANY, and later Either, Both, EitherEdge and Any, all resolve to BOTH (3);
        /// RISE and Rising resolve to 1, and FALL, Falling and Trailing resolve to 2.
        /// </summary>
        EITHER = BOTH,
        ANY = BOTH,
        RISE = RISING,
        FALL = FALLING,
        Rising = RISING, Falling = FALLING, Either = BOTH, Both = BOTH, EitherEdge = BOTH, Any = BOTH, Trailing = FALLING,
        /// <summary>
        /// The explicit 4 and 5 matter here: without an initializer, a member placed after Trailing
        /// = FALLING would get FALLING + 1 = 3, the same value as BOTH.
        /// </summary>
        ConsectiveLSADCEdge = 4, Level = 5,
    };

    /// <summary>
    /// Implicit values are Info 0, Warning 1, Error 2, Wait 3 and None 4. None is last, so a
    /// zero-initialized LogType reads as Info, not None.
    /// </summary>
    public enum LogType
    {
        Info,
        Warning,
        Error,
        Wait,
        None
    };

    /// <summary>
    /// CPU0 is 1 and CPU1 is 2, one bit each, so OR-ing both gives 3, which has no name here; no
    /// member is 0 either, so default(CPU_Selection) is unnamed.
    /// </summary>
    public enum CPU_Selection
    {
        CPU0 = 0x01,
        CPU1 = 0x02
    };

    /// <summary>
    /// Implicit 0, 1 and 2, so default(OptionsPanel) is FivePort.
    /// </summary>
    public enum OptionsPanel
    {
        FivePort,
        IR_Drop_Calibration,
        ConfigController
    }

    /// <summary>
    /// Eload is pinned to 1, so PPS follows as 2, and the C2 and fw aliases reuse those two
    /// numbers. DPAUX_SIDE_FIRMWARE (5) and USB_SIDE_FIRMWARE (8) are explicit, which leaves 0, 3,
    /// 4, 6 and 7 unnamed, including the default value 0.
    /// </summary>
    public enum Firmware_Selection
    {
        Eload = 1,
        PPS,
        C2Eload = Eload,
        C2PPS = PPS,
        DPAUX_SIDE_FIRMWARE = 5,
        Eloadfw = Eload,
        PPSfw = PPS,
        USB_SIDE_FIRMWARE = 8,
    }

    /// <summary>
    /// Implicit counting gives BaseBoard 0, PPS 1, Eload 2, BaseBoard_VDPWR 3 and PCX 4, and
    /// C2Controller is pinned at 5. These numbers differ from Firmware_Selection, so casting by
    /// value does not keep the name: ControllerFW.PPS (1) becomes Firmware_Selection.Eload.
    /// </summary>
    public enum ControllerFW
    {
        BaseBoard = 0,
        PPS,
        Eload,
        BaseBoard_VDPWR,
        PCX,
        BaseBoardVDPWR = BaseBoard_VDPWR,
        C2Controller = 5,
        pcX = PCX,
    }

    /// <summary>
    /// The values are Mode_selection 1, Reset 2, CPU02_Boot 3, Eload_Flash_Erace 4 and
    /// Firmware_Update 5; SSBL_Version skips 6 and takes 7. Nothing is 0, so an unset value has no
    /// name.
    /// </summary>
    public enum Firmware_Mode_Selection
    {
        Mode_selection = 1,
        Reset,
        CPU02_Boot,
        Eload_Flash_Erace,
        Firmware_Update,
        SSBL_Version = 7
    }

    /// <summary>
    /// Boot is 0xEE (238) and Program is 0xDD (221); NONE is -1, a value no unsigned byte can take.
    /// </summary>
    public enum Get_Program_Mode
    {
        NONE = -1,
        Boot = 0xee,
        Program = 0xdd,
        /// <summary>
        /// BOOT_OR_LEGACY_MODE and PROGRAM_MODE are the same 238 and 221 under other names.
        /// </summary>
        BOOT_OR_LEGACY_MODE = Boot,
        PROGRAM_MODE = Program,
    }

    /// <summary>
    /// The four codes run in one sequence: ELoad 0xCE (206), PPS 0xCF (207), DPAUX_SIDE 208 (0xD0)
    /// and USB_SIDE 209 (0xD1). The last two are written in decimal but continue the same run.
    /// </summary>
    public enum Check_Program_Mode
    {
        ELoad = 0xce,
        PPS = 0xcf,
        DPAUX_SIDE = 208,
        USB_SIDE = 209,
    }

    /// <summary>
    /// Implicit 0 to 2, so the default value is AdcWaveForm.
    /// </summary>
    public enum BRIVATRAWfmType
    {
        AdcWaveForm = 0, /// Stores recorded waveform corresponding to a signal entity
        ScopeWaveForm = 1, /// Stores the visible rendered waverform corresponding to a signal entity
        QDWaveForm = 2
    };

    /// <summary>
    /// Each name Dx_y holds x + 32 × y. The x part (0 to 31) fills the low five bits and the y part
    /// (0 to 7) the top three, so the 256 members cover every byte value exactly once. For example,
    /// D21_5 is 21 + 5 × 32 = 181 = 0xB5. In the other direction, 0x4A splits into x = 0x4A &amp;
    /// 0x1F = 10 and y = 0x4A &gt;&gt; 5 = 2, giving D10_2.
    /// </summary>
    public enum D
    {
        /// <summary>
        /// D0_0 is 0, the default of any D field, so an unset D reads as D0_0.
        /// </summary>
        D0_0 = 0x00,
        D1_0 = 0x01,
        D2_0 = 0x02,
        D3_0 = 0x03,
        D4_0 = 0x04,
        D5_0 = 0x05,
        D6_0 = 0x06,
        D7_0 = 0x07,
        D8_0 = 0x08,
        D9_0 = 0x09,
        D10_0 = 0x0A,
        D11_0 = 0x0B,
        D12_0 = 0x0C,
        D13_0 = 0x0D,
        D14_0 = 0x0E,
        D15_0 = 0x0F,
        D16_0 = 0x10,
        D17_0 = 0x11,
        D18_0 = 0x12,
        D19_0 = 0x13,
        D20_0 = 0x14,
        D21_0 = 0x15,
        D22_0 = 0x16,
        D23_0 = 0x17,
        D24_0 = 0x18,
        D25_0 = 0x19,
        D26_0 = 0x1A,
        D27_0 = 0x1B,
        D28_0 = 0x1C,
        D29_0 = 0x1D,
        D30_0 = 0x1E,
        D31_0 = 0x1F,
        /// <summary>
        /// Row y = 1 starts here at 0x20, and every later block of 32 members starts the next row
        /// at the next multiple of 0x20.
        /// </summary>
        D0_1 = 0x20,
        D1_1 = 0x21,
        D2_1 = 0x22,
        D3_1 = 0x23,
        D4_1 = 0x24,
        D5_1 = 0x25,
        D6_1 = 0x26,
        D7_1 = 0x27,
        D8_1 = 0x28,
        D9_1 = 0x29,
        D10_1 = 0x2A,
        D11_1 = 0x2B,
        D12_1 = 0x2C,
        D13_1 = 0x2D,
        D14_1 = 0x2E,
        D15_1 = 0x2F,
        D16_1 = 0x30,
        D17_1 = 0x31,
        D18_1 = 0x32,
        D19_1 = 0x33,
        D20_1 = 0x34,
        D21_1 = 0x35,
        D22_1 = 0x36,
        D23_1 = 0x37,
        D24_1 = 0x38,
        D25_1 = 0x39,
        D26_1 = 0x3A,
        D27_1 = 0x3B,
        D28_1 = 0x3C,
        D29_1 = 0x3D,
        D30_1 = 0x3E,
        D31_1 = 0x3F,
        D0_2 = 0x40,
        D1_2 = 0x41,
        D2_2 = 0x42,
        D3_2 = 0x43,
        D4_2 = 0x44,
        D5_2 = 0x45,
        D6_2 = 0x46,
        D7_2 = 0x47,
        D8_2 = 0x48,
        D9_2 = 0x49,
        D10_2 = 0x4A,
        D11_2 = 0x4B,
        D12_2 = 0x4C,
        D13_2 = 0x4D,
        D14_2 = 0x4E,
        D15_2 = 0x4F,
        D16_2 = 0x50,
        D17_2 = 0x51,
        D18_2 = 0x52,
        D19_2 = 0x53,
        D20_2 = 0x54,
        D21_2 = 0x55,
        D22_2 = 0x56,
        D23_2 = 0x57,
        D24_2 = 0x58,
        D25_2 = 0x59,
        D26_2 = 0x5A,
        D27_2 = 0x5B,
        D28_2 = 0x5C,
        D29_2 = 0x5D,
        D30_2 = 0x5E,
        D31_2 = 0x5F,
        D0_3 = 0x60,
        D1_3 = 0x61,
        D2_3 = 0x62,
        D3_3 = 0x63,
        D4_3 = 0x64,
        D5_3 = 0x65,
        D6_3 = 0x66,
        D7_3 = 0x67,
        D8_3 = 0x68,
        D9_3 = 0x69,
        D10_3 = 0x6A,
        D11_3 = 0x6B,
        D12_3 = 0x6C,
        D13_3 = 0x6D,
        D14_3 = 0x6E,
        D15_3 = 0x6F,
        D16_3 = 0x70,
        D17_3 = 0x71,
        D18_3 = 0x72,
        D19_3 = 0x73,
        D20_3 = 0x74,
        D21_3 = 0x75,
        D22_3 = 0x76,
        D23_3 = 0x77,
        D24_3 = 0x78,
        D25_3 = 0x79,
        D26_3 = 0x7A,
        D27_3 = 0x7B,
        D28_3 = 0x7C,
        D29_3 = 0x7D,
        D30_3 = 0x7E,
        D31_3 = 0x7F,
        /// <summary>
        /// From D0_4 (0x80) on, the top bit of the byte is set, so these values are 128 or more and
        /// turn negative if cast to sbyte.
        /// </summary>
        D0_4 = 0x80,
        D1_4 = 0x81,
        D2_4 = 0x82,
        D3_4 = 0x83,
        D4_4 = 0x84,
        D5_4 = 0x85,
        D6_4 = 0x86,
        D7_4 = 0x87,
        D8_4 = 0x88,
        D9_4 = 0x89,
        D10_4 = 0x8A,
        D11_4 = 0x8B,
        D12_4 = 0x8C,
        D13_4 = 0x8D,
        D14_4 = 0x8E,
        D15_4 = 0x8F,
        D16_4 = 0x90,
        D17_4 = 0x91,
        D18_4 = 0x92,
        D19_4 = 0x93,
        D20_4 = 0x94,
        D21_4 = 0x95,
        D22_4 = 0x96,
        D23_4 = 0x97,
        D24_4 = 0x98,
        D25_4 = 0x99,
        D26_4 = 0x9A,
        D27_4 = 0x9B,
        D28_4 = 0x9C,
        D29_4 = 0x9D,
        D30_4 = 0x9E,
        D31_4 = 0x9F,
        D0_5 = 0xA0,
        D1_5 = 0xA1,
        D2_5 = 0xA2,
        D3_5 = 0xA3,
        D4_5 = 0xA4,
        D5_5 = 0xA5,
        D6_5 = 0xA6,
        D7_5 = 0xA7,
        D8_5 = 0xA8,
        D9_5 = 0xA9,
        D10_5 = 0xAA,
        D11_5 = 0xAB,
        D12_5 = 0xAC,
        D13_5 = 0xAD,
        D14_5 = 0xAE,
        D15_5 = 0xAF,
        D16_5 = 0xB0,
        D17_5 = 0xB1,
        D18_5 = 0xB2,
        D19_5 = 0xB3,
        D20_5 = 0xB4,
        D21_5 = 0xB5,
        D22_5 = 0xB6,
        D23_5 = 0xB7,
        D24_5 = 0xB8,
        D25_5 = 0xB9,
        D26_5 = 0xBA,
        D27_5 = 0xBB,
        D28_5 = 0xBC,
        D29_5 = 0xBD,
        D30_5 = 0xBE,
        D31_5 = 0xBF,
        D0_6 = 0xC0,
        D1_6 = 0xC1,
        D2_6 = 0xC2,
        D3_6 = 0xC3,
        D4_6 = 0xC4,
        D5_6 = 0xC5,
        D6_6 = 0xC6,
        D7_6 = 0xC7,
        D8_6 = 0xC8,
        D9_6 = 0xC9,
        D10_6 = 0xCA,
        D11_6 = 0xCB,
        D12_6 = 0xCC,
        D13_6 = 0xCD,
        D14_6 = 0xCE,
        D15_6 = 0xCF,
        D16_6 = 0xD0,
        D17_6 = 0xD1,
        D18_6 = 0xD2,
        D19_6 = 0xD3,
        D20_6 = 0xD4,
        D21_6 = 0xD5,
        D22_6 = 0xD6,
        D23_6 = 0xD7,
        D24_6 = 0xD8,
        D25_6 = 0xD9,
        D26_6 = 0xDA,
        D27_6 = 0xDB,
        D28_6 = 0xDC,
        D29_6 = 0xDD,
        D30_6 = 0xDE,
        D31_6 = 0xDF,
        D0_7 = 0xE0,
        D1_7 = 0xE1,
        D2_7 = 0xE2,
        D3_7 = 0xE3,
        D4_7 = 0xE4,
        D5_7 = 0xE5,
        D6_7 = 0xE6,
        D7_7 = 0xE7,
        D8_7 = 0xE8,
        D9_7 = 0xE9,
        D10_7 = 0xEA,
        D11_7 = 0xEB,
        D12_7 = 0xEC,
        D13_7 = 0xED,
        D14_7 = 0xEE,
        D15_7 = 0xEF,
        D16_7 = 0xF0,
        D17_7 = 0xF1,
        D18_7 = 0xF2,
        D19_7 = 0xF3,
        D20_7 = 0xF4,
        D21_7 = 0xF5,
        D22_7 = 0xF6,
        D23_7 = 0xF7,
        D24_7 = 0xF8,
        D25_7 = 0xF9,
        D26_7 = 0xFA,
        D27_7 = 0xFB,
        D28_7 = 0xFC,
        D29_7 = 0xFD,
        D30_7 = 0xFE,
        /// <summary>
        /// D31_7 is 0xFF, the largest byte value. The underlying type is int, so casting a number
        /// such as 256 to D gives an unnamed value, not an error.
        /// </summary>
        D31_7 = 0xFF
    };

    /// <summary>
    /// K uses the same x + 32 × y rule as D, so each K value equals the D member with the same
    /// digits. For example, K28_5 and D28_5 are both 0xBC (188), so a bare byte does not say which
    /// enum applies. Twelve values are named: K28_0 to K28_7, plus K23_7, K27_7, K29_7 and K30_7.
    /// </summary>
    public enum K
    {
        K28_0 = 0x1C,
        K28_1 = 0x3C,
        K28_2 = 0x5C,
        K28_3 = 0x7C,
        K28_4 = 0x9C,
        K28_5 = 0xBC,
        K28_6 = 0xDC,
        K28_7 = 0xFC,
        /// <summary>
        /// K23_7, K27_7, K29_7 and K30_7 are 0xF7, 0xFB, 0xFD and 0xFE, each 224 + x. They are
        /// listed after K28_7 (0xFC), so member order here is not value order.
        /// </summary>
        K23_7 = 0xF7,
        K27_7 = 0xFB,
        K29_7 = 0xFD,
        K30_7 = 0xFE
    };

    /// <summary>
    /// Each value repeats a K28 code: FILLER 0x3C equals K28_1, MARKER_1 0x7C equals K28_3,
    /// MARKER_0 0xBC equals K28_5 and MARKER_2 0xDC equals K28_6. Sorted by value, the order is
    /// FILLER, MARKER_1, MARKER_0, MARKER_2.
    /// </summary>
    public enum CC
    {
        FILLER = 0x3C,
        MARKER_1 = 0x7C,
        MARKER_0 = 0xBC,
        MARKER_2 = 0xDC
    };

    /// <summary>
    /// The base channels have explicit numbers 0 to 25, then 27, 30 to 35, 38 and 40 to 43; 26, 28,
    /// 29, 36, 37 and 39 have no member. Every later name is either an alias of one of these
    /// channels or part of a block counted up from 100, 203 or 300. One channel value may have
    /// dozens of names, and Enum.ToString or Enum.GetName may return any of them, so compare
    /// values, not text.
    /// </summary>
    [Serializable]
    public enum LSADC_Channel
    {
        /// <summary>
        /// Port A's block is 0 to 8. Port B's block, 9 to 14, repeats the first six port A channels
        /// in the same order, so each PortB channel is its port A counterpart plus 9; for example,
        /// PORTA_CC1_VOLTAGE 5 maps to PortB_CC1_VOLTAGE 14.
        /// </summary>
        PORTA_VBUS_CURRENT = 0,
        PORTA_CC2_CURRENT = 1,
        PORTA_CC1_CURRENT = 2,
        PORTA_VBUS_VOLTAGE = 3,
        PORTA_CC2_VOLTAGE = 4,
        PORTA_CC1_VOLTAGE = 5,
        PORTA_D_PLUS = 6,
        PORTA_D_MINUS = 7,
        PORTA_D_PLUS_CURRENT = 8,
        PortB_VBUS_CURRENT = 9,
        PortB_CC2_CURRENT = 10,
        PortB_CC1_CURRENT = 11,
        PortB_VBUS_VOLTAGE = 12,
        PortB_CC2_VOLTAGE = 13,
        PortB_CC1_VOLTAGE = 14,
        /// <summary>
        /// Channels 15 to 18 stand alone outside the two port blocks. P3_CH1 to P3_CH7 follow at 19
        /// to 25, so each P3_CHn is 18 + n.
        /// </summary>
        PORTA_QC_D_PLUS_CURRENT_FUNC_TEST = 15,
        PortB_RES = 16,
        PortB_TEST = 17,
        PORTA_VBUS_VOLTAGE_CUST = 18,
        P3_CH1 = 19,
        P3_CH2 = 20,
        P3_CH3 = 21,
        P3_CH4 = 22,
        P3_CH5 = 23,
        P3_CH6 = 24,
        P3_CH7 = 25,
        /// <summary>
        /// NONE is 38 although it is declared before Reserved (27), so declaration order is not
        /// value order. Invalid_Channel, NA, AD_CH_38 and CH_END all resolve to this same 38.
        /// </summary>
        NONE = 38,
        Reserved = 27,
        /// <summary>
        /// HSADC_CCLine is 40 and PortBHSADC_CCLine is 41; the two external VBUS sense voltages
        /// follow at 42 for port A and 43 for port B.
        /// </summary>
        HSADC_CCLine = 40,
        PortBHSADC_CCLine = 41,
        PORTA_EXT_VBUS_SENSE_VOLTAGE = 42,
        PORTB_EXT_VBUS_SENSE_VOLTAGE = 43,
        /// <summary>
        /// Unknown to Unknown3 fill 30 to 33. UNKNOWN, declared near the end, is an alias of
        /// Unknown, and LSADC_32 is an alias of Unknown2.
        /// </summary>
        Unknown = 30,
        Unknown1 = 31,
        Unknown2 = 32,
        Unknown3 = 33,
        vHSADC_VBUS_VOLTAGE = 34,
        vHSADC_VBUS_CURRENT = 35,
        VBUS_PORTA = PORTA_VBUS_VOLTAGE,
        /// <summary>
        /// LSADC_Channel_CH0 is pinned at 100, and the next four count on implicitly: ISENSE1 101,
        /// NTC_THM2 102, Vmid 103 and NVM 104.
        /// </summary>
        LSADC_Channel_CH0 = 100,
        LSADC_Channel_ISENSE1,
        LSADC_Channel_NTC_THM2,
        LSADC_Channel_Vmid,
        LSADC_Channel_NVM,
        /// <summary>
        /// These aliases sit between the 100 block and SBU2IN, so SBU2IN needs its explicit 200.
        /// Without it, counting would continue from VBUS_Live (0) and give 1, the value of
        /// PORTA_CC2_CURRENT.
        /// </summary>
        Invalid_Channel = NONE,
        VBUS_VOLT = PORTA_VBUS_VOLTAGE,
        VBUS_DIV_100 = PORTA_VBUS_VOLTAGE, VBUS_Live = PORTA_VBUS_CURRENT,
        /// <summary>
        /// SBU2IN is 200, 201 and 202 are unused, and ADC_S2_Channel0_IVBUS restarts at 203. From
        /// there every name up to Vb counts up by one: ADC_S2_Channel8_IVBUS is 206, CC1_4P15 is
        /// 209 and Vb is 241.
        /// </summary>
        SBU2IN = 200,
        ADC_S2_Channel0_IVBUS = 203, ADC_S2_Channel1_IVBUS, ADC_S2_Channel2_IVBUS, ADC_S2_Channel8_IVBUS,
        ADC_S2_Channel10_TVBUS, ADC_S2_Channel11_TVBUS,
        CC1_4P15, CC1_4P7, CC1_4P85, CC1_5P0, CC1_A, CC1_B, CC1_VCON, CC1_VCOND, CC2_A, CC2_B,
        /// <summary>
        /// CH_03, CH_12, CH_4 and CH_5 are new codes 221 to 224, not aliases of channels 3, 12, 4
        /// and 5. The later CH_3, CH3, CH12, CH4 and CH5 are the names that map onto those
        /// channels.
        /// </summary>
        CCLINE1, CCLINE2, CH_03, CH_12, CH_4, CH_5,
        Lsadc_Cc1_Vol, Lsadc_Cc2_Vol, Lsadc_Cc2_Vol_B, Lsadc_Cc3_Vol, Lsadc_Cc3_Vol_B, Lsadc_Dn_Vol, Lsadc_Dp_Vol,
        Lsadc_ObservationPoint_Vol, Lsadc_Vbus_Cur, Lsadc_Vbus_Vol, Lsadc_Vbus_Vol_B, Lsadc_Vconn_Cur, Lsadc_Vconn_Vol,
        VBUS_CURRENT_SENSE1_P, VBUS_VOLTAGE_SENSE1, Va, Vb,
        // Other spellings the test families use for the channels above (same channel number).
        etADC_HSADC = HSADC_CCLine, etADCHDRST = HSADC_CCLine, HSADC = HSADC_CCLine, LSADC_CH_40 = HSADC_CCLine,
        AD_CH_38 = NONE, NA = NONE,
        /// <summary>
        /// Every alias from here down to the 300 block has an initializer, so none of them shifts
        /// another value. Their numbered spellings mostly match the channel: CH2, LSADC_2 and
        /// LSADC_CH2 all equal PORTA_CC1_CURRENT (2).
        /// </summary>
        CC1_CUR_LOAD = PORTA_CC1_CURRENT, CC1_Current_PortA = PORTA_CC1_CURRENT, CCVCONN1_CURRENT_MONITOR = PORTA_CC1_CURRENT, CH2 = PORTA_CC1_CURRENT,
        Channel2 = PORTA_CC1_CURRENT, Chnl_I_Vconn_1 = PORTA_CC1_CURRENT, CURRENT_SENSE_VCONN1B = PORTA_CC1_CURRENT, LSADC_2 = PORTA_CC1_CURRENT,
        LSADC_CH2 = PORTA_CC1_CURRENT, SNK_CC1_CUR = PORTA_CC1_CURRENT, SRC_CC1_CUR_A = PORTA_CC1_CURRENT, VCONN_CC1_VBUS_CURR_2 = PORTA_CC1_CURRENT,
        VCONN_CURRENT1 = PORTA_CC1_CURRENT, VCONN_CURRENT_CC1 = PORTA_CC1_CURRENT,
        /// <summary>
        /// ADC5 and the other 5-numbered names below resolve to 5 as their digits suggest, but so
        /// do Channel_2_VBUS_A_CC1 and Channel_3_VBUS_B_CC1, so a digit inside a name is not a
        /// reliable channel number.
        /// </summary>
        ADC5 = PORTA_CC1_VOLTAGE, ADC_CC1 = PORTA_CC1_VOLTAGE, ADC_VDD_CC1 = PORTA_CC1_VOLTAGE, CC = PORTA_CC1_VOLTAGE, CC1 = PORTA_CC1_VOLTAGE,
        Cc1 = PORTA_CC1_VOLTAGE, CC1_10K = PORTA_CC1_VOLTAGE, CC1_2D5A = PORTA_CC1_VOLTAGE, CC1_2D5A_G2 = PORTA_CC1_VOLTAGE, CC1_3A = PORTA_CC1_VOLTAGE,
        CC1_5v = PORTA_CC1_VOLTAGE, CC1_Cs_SOP1 = PORTA_CC1_VOLTAGE, CC1_Differential = PORTA_CC1_VOLTAGE, CC1_Done = PORTA_CC1_VOLTAGE,
        CC1_flip1_2D5A = PORTA_CC1_VOLTAGE, CC1_flip1_2D5A_G2 = PORTA_CC1_VOLTAGE, CC1_IDENT_TRIM = PORTA_CC1_VOLTAGE, CC1_MON = PORTA_CC1_VOLTAGE,
        CC1_RA = PORTA_CC1_VOLTAGE, CC1_TO_VBUS = PORTA_CC1_VOLTAGE, CC1_VOLTAGE = PORTA_CC1_VOLTAGE, CC1_Voltage_PortA = PORTA_CC1_VOLTAGE,
        CC1Line = PORTA_CC1_VOLTAGE, CC_1 = PORTA_CC1_VOLTAGE, CC_ADC = PORTA_CC1_VOLTAGE, CC_BUS_VOLT = PORTA_CC1_VOLTAGE, CC_LINE_P1 = PORTA_CC1_VOLTAGE,
        CC_VCONN1 = PORTA_CC1_VOLTAGE, CCA = PORTA_CC1_VOLTAGE, CCLINE_1 = PORTA_CC1_VOLTAGE, CCVCONN1_MONITOR = PORTA_CC1_VOLTAGE, CH5 = PORTA_CC1_VOLTAGE,
        ch5_PD_CC1 = PORTA_CC1_VOLTAGE, Channel_2_VBUS_A_CC1 = PORTA_CC1_VOLTAGE, Channel_3_VBUS_B_CC1 = PORTA_CC1_VOLTAGE, Channel_5 = PORTA_CC1_VOLTAGE,
        CHANNEL_CC1 = PORTA_CC1_VOLTAGE, Eload1_CC1CC2_AMS_Out = PORTA_CC1_VOLTAGE, Eload2CC1_EloadCC_Sel = PORTA_CC1_VOLTAGE,
        etADC_CC1_OP = PORTA_CC1_VOLTAGE, LINE_CC1 = PORTA_CC1_VOLTAGE, LSADC_CC = PORTA_CC1_VOLTAGE, LSADC_CH5 = PORTA_CC1_VOLTAGE,
        LSADC_CHANNEL_VCONN1 = PORTA_CC1_VOLTAGE, LSADC_VCC1 = PORTA_CC1_VOLTAGE, LSADC_VCONNSBU1 = PORTA_CC1_VOLTAGE, lspsCC1 = PORTA_CC1_VOLTAGE,
        lspsCC1_G2 = PORTA_CC1_VOLTAGE, PB_CCLineA = PORTA_CC1_VOLTAGE, PD_VCONN_CC1 = PORTA_CC1_VOLTAGE, PORTA_CCA = PORTA_CC1_VOLTAGE,
        SENSE_SWITCH_CMP_CC1 = PORTA_CC1_VOLTAGE, SENSE_VCONN1A = PORTA_CC1_VOLTAGE, SENSE_VCONN1B = PORTA_CC1_VOLTAGE, SENSOR_VCONN_CC1 = PORTA_CC1_VOLTAGE,
        SNK_CC1 = PORTA_CC1_VOLTAGE, SRC_CC1_A = PORTA_CC1_VOLTAGE, Vcc1 = PORTA_CC1_VOLTAGE, VCC1 = PORTA_CC1_VOLTAGE, VCHK1 = PORTA_CC1_VOLTAGE,
        Vconn1 = PORTA_CC1_VOLTAGE, VCONN1A = PORTA_CC1_VOLTAGE, VCONN1B = PORTA_CC1_VOLTAGE, VCONN_ANALOG_CC1 = PORTA_CC1_VOLTAGE,
        VCONN_CC1 = PORTA_CC1_VOLTAGE, VCONN_CC1_VBUS_5 = PORTA_CC1_VOLTAGE, VCONN_VOLT1 = PORTA_CC1_VOLTAGE, VCONN_VOLTAGE_CC1 = PORTA_CC1_VOLTAGE,
        vtrCC1 = PORTA_CC1_VOLTAGE, vtrCC1_G2 = PORTA_CC1_VOLTAGE,
        AC11_SINK_EXTERNAL_VCONN_OUT_I = PORTA_CC2_CURRENT, AC2_SOURCE_VCONN_I = PORTA_CC2_CURRENT, AC9_SINK_VCONN_I = PORTA_CC2_CURRENT,
        ADC_VCONN_CRNT_CSA = PORTA_CC2_CURRENT, CC2_Current_PortA = PORTA_CC2_CURRENT, CC2_IMon = PORTA_CC2_CURRENT,
        CCVCONN2_CURRENT_MONITOR = PORTA_CC2_CURRENT, CH1 = PORTA_CC2_CURRENT, Channel1 = PORTA_CC2_CURRENT, CHANNEL_ONE = PORTA_CC2_CURRENT,
        Chnl_I_Vconn_2 = PORTA_CC2_CURRENT, CURRENT_SENSE_VCONN2B = PORTA_CC2_CURRENT, PortA_VCon_A = PORTA_CC2_CURRENT, PortA_VCon_C = PORTA_CC2_CURRENT,
        SNK_CC2_CUR = PORTA_CC2_CURRENT, SRC_CC2_CUR_A = PORTA_CC2_CURRENT, USB1_VCONN_CURRENT = PORTA_CC2_CURRENT, VCONN_CC2_VBUS_CURR_1 = PORTA_CC2_CURRENT,
        VCONN_CURRENT = PORTA_CC2_CURRENT, VCONN_CURRENT2 = PORTA_CC2_CURRENT, VCONN_CURRENT_CC2 = PORTA_CC2_CURRENT, VCONN_CURRENT_DRAW = PORTA_CC2_CURRENT,
        VCONN_CURRENT_INTERNAL = PORTA_CC2_CURRENT,
        AC12_SINK_EXTERNAL_VCONN_V = PORTA_CC2_VOLTAGE, AC5_SOURCE_EXTERNAL_VCONN_V = PORTA_CC2_VOLTAGE, AC8_SINK_VCONN_V = PORTA_CC2_VOLTAGE,
        ADC4 = PORTA_CC2_VOLTAGE, ADC_CC2 = PORTA_CC2_VOLTAGE, ADC_VDD_CC2 = PORTA_CC2_VOLTAGE, C_Vconn = PORTA_CC2_VOLTAGE, C_Vconn_CC2 = PORTA_CC2_VOLTAGE,
        CC2 = PORTA_CC2_VOLTAGE, Cc2 = PORTA_CC2_VOLTAGE, CC2_10K = PORTA_CC2_VOLTAGE, CC2_3A = PORTA_CC2_VOLTAGE, CC2_5v = PORTA_CC2_VOLTAGE,
        CC2_Cs_SOP1 = PORTA_CC2_VOLTAGE, CC2_Differential = PORTA_CC2_VOLTAGE, CC2_Done = PORTA_CC2_VOLTAGE, CC2_flip1_2D5A = PORTA_CC2_VOLTAGE,
        CC2_flip1_2D5A_G2 = PORTA_CC2_VOLTAGE, CC2_RA = PORTA_CC2_VOLTAGE, CC2_Ref = PORTA_CC2_VOLTAGE, CC2_TO_VBUS = PORTA_CC2_VOLTAGE,
        CC2_VOLTAGE = PORTA_CC2_VOLTAGE, CC2_Voltage_PortA = PORTA_CC2_VOLTAGE, CC2Line = PORTA_CC2_VOLTAGE, CC_2 = PORTA_CC2_VOLTAGE,
        CC_VCONN2 = PORTA_CC2_VOLTAGE, CCLINE_2 = PORTA_CC2_VOLTAGE, CCVCONN2_MONITOR = PORTA_CC2_VOLTAGE, CH4 = PORTA_CC2_VOLTAGE,
        /// <summary>
        /// Channel_0_VBUS_B_CC2 and Channel_4_VBUS_A_CC2 both resolve to 4 (PORTA_CC2_VOLTAGE), so
        /// they are the same channel despite their different digits.
        /// </summary>
        ch4_PD_CC2 = PORTA_CC2_VOLTAGE, Channel_0_VBUS_B_CC2 = PORTA_CC2_VOLTAGE, Channel_4 = PORTA_CC2_VOLTAGE, Channel_4_VBUS_A_CC2 = PORTA_CC2_VOLTAGE,
        Chnl_V_VCONN_Calibrated = PORTA_CC2_VOLTAGE, Chnl_V_VCONN_Calibrated_2 = PORTA_CC2_VOLTAGE, ePort_VConn = PORTA_CC2_VOLTAGE,
        etADC_CC2_OP = PORTA_CC2_VOLTAGE, LSADC_4 = PORTA_CC2_VOLTAGE, LSADC_Channel_4 = PORTA_CC2_VOLTAGE, LSADC_CHANNEL_VCONN2 = PORTA_CC2_VOLTAGE,
        LSADC_VCC2 = PORTA_CC2_VOLTAGE, LSADC_VCONN = PORTA_CC2_VOLTAGE, LSADC_VCONNSBU2 = PORTA_CC2_VOLTAGE, LSADCCHVCONN = PORTA_CC2_VOLTAGE,
        PB_CCLineB = PORTA_CC2_VOLTAGE, PD_VCONN_CC2 = PORTA_CC2_VOLTAGE, PDC_VCONN = PORTA_CC2_VOLTAGE, PORTA_CCB = PORTA_CC2_VOLTAGE,
        PortA_VCONN = PORTA_CC2_VOLTAGE, PP_CC2 = PORTA_CC2_VOLTAGE, SENSE_VCONN2A = PORTA_CC2_VOLTAGE, SENSE_VCONN2B = PORTA_CC2_VOLTAGE,
        SENSOR_VCONN_CC2 = PORTA_CC2_VOLTAGE, SNK_CC2 = PORTA_CC2_VOLTAGE, SRC_CC2_A = PORTA_CC2_VOLTAGE, USB1_VCONN_VOLT = PORTA_CC2_VOLTAGE,
        VC_VOLT = PORTA_CC2_VOLTAGE, Vcc2 = PORTA_CC2_VOLTAGE, VCHK2 = PORTA_CC2_VOLTAGE, VCONN = PORTA_CC2_VOLTAGE, VConn = PORTA_CC2_VOLTAGE,
        Vconn = PORTA_CC2_VOLTAGE, Vconn2 = PORTA_CC2_VOLTAGE, VCONN_ANALOG_CC2 = PORTA_CC2_VOLTAGE, VCONN_CABLE = PORTA_CC2_VOLTAGE,
        VCONN_CC2 = PORTA_CC2_VOLTAGE, VCONN_CC2_VBUS_4 = PORTA_CC2_VOLTAGE, VCONN_IN_MON = PORTA_CC2_VOLTAGE, VConn_PD1 = PORTA_CC2_VOLTAGE,
        VCONN_VOLT2 = PORTA_CC2_VOLTAGE, VCONN_VOLTAGE = PORTA_CC2_VOLTAGE, VCONN_VOLTAGE_CC2 = PORTA_CC2_VOLTAGE, VCONN_VOLTAGE_INTERNAL = PORTA_CC2_VOLTAGE,
        VConnLocal = PORTA_CC2_VOLTAGE, vtrCC2 = PORTA_CC2_VOLTAGE, vtrCC2_G2 = PORTA_CC2_VOLTAGE,
        /// <summary>
        /// The D minus spellings resolve to 7 and the D plus spellings on the following lines to 6.
        /// ADC_S2_Channel7_SDM and ADC_S2_Channel6_SDP are aliases, unlike ADC_S2_Channel0_IVBUS to
        /// ADC_S2_Channel2_IVBUS, which are codes 203 to 205. ADC_S2_Channel3_IVBUS is channel 0.
        /// </summary>
        ADC_D_M = PORTA_D_MINUS, ADC_S2_Channel7_SDM = PORTA_D_MINUS, CH7 = PORTA_D_MINUS, Chanel_7 = PORTA_D_MINUS, CHANNEL_DATA_MINUS = PORTA_D_MINUS,
        CHANNEL_DM = PORTA_D_MINUS, D_minus = PORTA_D_MINUS, D_Minus = PORTA_D_MINUS, D_Minus_Pulse_Train = PORTA_D_MINUS, DM = PORTA_D_MINUS,
        Dm = PORTA_D_MINUS, Dminus = PORTA_D_MINUS, DMinus = PORTA_D_MINUS, DMINUS = PORTA_D_MINUS, DN_2V = PORTA_D_MINUS, Dn_IDENT_TRIM = PORTA_D_MINUS,
        DN_MON = PORTA_D_MINUS, LINE_DATAN_0V = PORTA_D_MINUS, LS_D_N = PORTA_D_MINUS, LSADC_CH7 = PORTA_D_MINUS, Vdn = PORTA_D_MINUS,
        ADC_D_P = PORTA_D_PLUS, ADC_S2_Channel6_SDP = PORTA_D_PLUS, Chanel_6 = PORTA_D_PLUS, CHANNEL_DATA_PLUS = PORTA_D_PLUS, CHANNEL_DP = PORTA_D_PLUS,
        D_Plus = PORTA_D_PLUS, D_plus = PORTA_D_PLUS, D_Plus_Pulse_Train = PORTA_D_PLUS, D_PLUS_VOLT = PORTA_D_PLUS, DP = PORTA_D_PLUS, Dp = PORTA_D_PLUS,
        DP_2V = PORTA_D_PLUS, Dp_IDENT_TRIM = PORTA_D_PLUS, DP_MON = PORTA_D_PLUS, Dplus = PORTA_D_PLUS, DPlus = PORTA_D_PLUS, DPLUS = PORTA_D_PLUS,
        LINE_DATAP_1_0V = PORTA_D_PLUS, LS_D_P = PORTA_D_PLUS, LSADC_CH6 = PORTA_D_PLUS, LSADCCHDP = PORTA_D_PLUS, Vdp = PORTA_D_PLUS,
        CH8 = PORTA_D_PLUS_CURRENT, CHANNEL_EIGHT = PORTA_D_PLUS_CURRENT, LSADC_CH8 = PORTA_D_PLUS_CURRENT, LSADC_CH_08 = PORTA_D_PLUS_CURRENT,
        CH42 = PORTA_EXT_VBUS_SENSE_VOLTAGE, LSADC_CH42 = PORTA_EXT_VBUS_SENSE_VOLTAGE,
        LSADC_CH_15 = PORTA_QC_D_PLUS_CURRENT_FUNC_TEST,
        /// <summary>
        /// The VBUS current spellings resolve to channel 0, which is also the default of any
        /// LSADC_Channel field, so an unset channel reads as PORTA_VBUS_CURRENT, not NONE.
        /// </summary>
        AC0_UPSTREAM_PORT_I = PORTA_VBUS_CURRENT, AC7_DOWNSTREAM_PORT_I = PORTA_VBUS_CURRENT, ADC0 = PORTA_VBUS_CURRENT,
        ADC_PortA_Current = PORTA_VBUS_CURRENT, ADC_S2_Channel3_IVBUS = PORTA_VBUS_CURRENT, ADC_VBUS_CRNT_CSA = PORTA_VBUS_CURRENT,
        AVBUS_PROT_CNTRL_CURRENT = PORTA_VBUS_CURRENT, AVBUS_PROT_PWR_SRC_CURRENT = PORTA_VBUS_CURRENT, CH0 = PORTA_VBUS_CURRENT,
        Channel_0 = PORTA_VBUS_CURRENT, Cur_Mon = PORTA_VBUS_CURRENT, Curr = PORTA_VBUS_CURRENT, Curr_Sense_1 = PORTA_VBUS_CURRENT,
        CURRENT_MONITOR = PORTA_VBUS_CURRENT, CurrentCh = PORTA_VBUS_CURRENT, etADC_IBUS = PORTA_VBUS_CURRENT, eVBUS0Cur = PORTA_VBUS_CURRENT,
        Func_Vbus_Current = PORTA_VBUS_CURRENT, FWB_SNK_ACTPWR_I = PORTA_VBUS_CURRENT, I_PD1_Sense1 = PORTA_VBUS_CURRENT,
        I_VBus_AC_Hi_RMS = PORTA_VBUS_CURRENT, I_VBus_AC_Lo_RMS = PORTA_VBUS_CURRENT, I_VBus_DC = PORTA_VBUS_CURRENT, I_VBus_DC_Peak = PORTA_VBUS_CURRENT,
        I_VBus_IN_Avg = PORTA_VBUS_CURRENT, IB = PORTA_VBUS_CURRENT, Ibus = PORTA_VBUS_CURRENT, IBUS = PORTA_VBUS_CURRENT, IBUS_A = PORTA_VBUS_CURRENT,
        ILOAD = PORTA_VBUS_CURRENT, ILoad_PD1 = PORTA_VBUS_CURRENT, IOUT = PORTA_VBUS_CURRENT, ISNK_SINGLE_ENDED = PORTA_VBUS_CURRENT,
        LSADC_0 = PORTA_VBUS_CURRENT, LSADC_CH0 = PORTA_VBUS_CURRENT, LSADC_IBUS = PORTA_VBUS_CURRENT, LSADC_ILMON = PORTA_VBUS_CURRENT,
        LSADCCHISNK = PORTA_VBUS_CURRENT, PD_CURRENT_IN = PORTA_VBUS_CURRENT, PD_IBUS_Chl = PORTA_VBUS_CURRENT, PortA_IIN = PORTA_VBUS_CURRENT,
        PortA_VBUS_C = PORTA_VBUS_CURRENT, SENSE_IBUS_CMP = PORTA_VBUS_CURRENT, SIM_SNK_iLoad_9 = PORTA_VBUS_CURRENT, USB1_VBUS_CURRENT = PORTA_VBUS_CURRENT,
        VBUS_CURRENT = PORTA_VBUS_CURRENT, VBUS_Current = PORTA_VBUS_CURRENT, VBUS_CURRENT_INTERNAL = PORTA_VBUS_CURRENT,
        VBUS_Current_PortA = PORTA_VBUS_CURRENT, Vbus_I = PORTA_VBUS_CURRENT, VBUS_I = PORTA_VBUS_CURRENT, VBUS_I0_A = PORTA_VBUS_CURRENT,
        VBUS_I_POS_1 = PORTA_VBUS_CURRENT, Vbus_Orign1_Current = PORTA_VBUS_CURRENT, Vbus_Orign1_Iload = PORTA_VBUS_CURRENT,
        Vbus_Orign2_Current = PORTA_VBUS_CURRENT, Vbus_Orign2_Iload = PORTA_VBUS_CURRENT, VBUSA_CON_ILIM = PORTA_VBUS_CURRENT, VBUSI_Port = PORTA_VBUS_CURRENT,
        VCONN_VBUS_CURR_1 = PORTA_VBUS_CURRENT, VCONN_VBUS_CURR_2 = PORTA_VBUS_CURRENT, VOUT_ISNS = PORTA_VBUS_CURRENT,
        /// <summary>
        /// The VBUS voltage spellings resolve to 3, including CH4_VBUS, Channel_5_VBUS_A and
        /// LSADC_0_2, whose digits are not 3.
        /// </summary>
        AC18_UPSTREAM_PORT_V = PORTA_VBUS_VOLTAGE, AC19_DOWNSTREAM_PORT_V = PORTA_VBUS_VOLTAGE, ADC3 = PORTA_VBUS_VOLTAGE, ADC_VBUS_VOLT = PORTA_VBUS_VOLTAGE,
        ADC_VIN = PORTA_VBUS_VOLTAGE, AIN_VBUS_VREF = PORTA_VBUS_VOLTAGE, AVBUS_PROT_CNTRL_VOLTAGE = PORTA_VBUS_VOLTAGE,
        AVBUS_PROT_PWR_SRC_VOLTAGE = PORTA_VBUS_VOLTAGE, AVG_VBUS_LS = PORTA_VBUS_VOLTAGE, BC_SINK_VBUS_13 = PORTA_VBUS_VOLTAGE, C_Vbus = PORTA_VBUS_VOLTAGE,
        CH3 = PORTA_VBUS_VOLTAGE, CH4_VBUS = PORTA_VBUS_VOLTAGE, CH_3 = PORTA_VBUS_VOLTAGE, Channel_5_VBUS_A = PORTA_VBUS_VOLTAGE,
        CHANNEL_FOR_VBUS_ACTUAL = PORTA_VBUS_VOLTAGE, CHANNEL_VBUS_CDP_SUPPLIED = PORTA_VBUS_VOLTAGE, CHANNEL_VBUS_Min = PORTA_VBUS_VOLTAGE,
        Chnl_V_VBUS = PORTA_VBUS_VOLTAGE, Chnl_V_VBUS_USBC = PORTA_VBUS_VOLTAGE, DUT_AS_SINK_VBUS_Voltage = PORTA_VBUS_VOLTAGE,
        ePort_VBUS = PORTA_VBUS_VOLTAGE, INPUT_3 = PORTA_VBUS_VOLTAGE, LSADC_0_2 = PORTA_VBUS_VOLTAGE, LSADC_3 = PORTA_VBUS_VOLTAGE,
        LSADC_CH3 = PORTA_VBUS_VOLTAGE, LSADC_Ch3 = PORTA_VBUS_VOLTAGE, LSADC_CHANNEL_VBUS = PORTA_VBUS_VOLTAGE, LSADC_VBUS = PORTA_VBUS_VOLTAGE,
        LSADC_VBUS_SENS = PORTA_VBUS_VOLTAGE, LSADC_VBUSC2 = PORTA_VBUS_VOLTAGE, LSADC_VBUSP1VC1 = PORTA_VBUS_VOLTAGE, LSADC_VBUSSNS = PORTA_VBUS_VOLTAGE,
        LSADCCHVBUS = PORTA_VBUS_VOLTAGE, Orign1_After_PPS = PORTA_VBUS_VOLTAGE, Orign1_Before_PPS = PORTA_VBUS_VOLTAGE, Orign2_After_PPS = PORTA_VBUS_VOLTAGE,
        Orign2_Before_PPS = PORTA_VBUS_VOLTAGE, PCB_VBUS = PORTA_VBUS_VOLTAGE, PD_VBUS_Chl = PORTA_VBUS_VOLTAGE, PD_VOLTAGE_IN = PORTA_VBUS_VOLTAGE,
        PDC_VBUS = PORTA_VBUS_VOLTAGE, PDU_CLoad_Output = PORTA_VBUS_VOLTAGE, PortA_VBUS_V = PORTA_VBUS_VOLTAGE, PortA_VIN = PORTA_VBUS_VOLTAGE,
        ROLE_12V_SOURCE_VOLTAGE = PORTA_VBUS_VOLTAGE, SENSOR_VBUS_LS_Port_A = PORTA_VBUS_VOLTAGE, SIM_SNK_vLoad_12 = PORTA_VBUS_VOLTAGE,
        SINK_VBUS_16 = PORTA_VBUS_VOLTAGE, SNK_Plus = PORTA_VBUS_VOLTAGE, SRCV = PORTA_VBUS_VOLTAGE, USB1_VBUS_VOLT = PORTA_VBUS_VOLTAGE,
        USB_V_BUS2 = PORTA_VBUS_VOLTAGE, USB_V_BUS3 = PORTA_VBUS_VOLTAGE, V_BUS = PORTA_VBUS_VOLTAGE, VBUS = PORTA_VBUS_VOLTAGE, Vbus = PORTA_VBUS_VOLTAGE,
        VBus = PORTA_VBUS_VOLTAGE, VBUS1 = PORTA_VBUS_VOLTAGE, VBUS1A = PORTA_VBUS_VOLTAGE, VBUS2 = PORTA_VBUS_VOLTAGE, Vbus_1 = PORTA_VBUS_VOLTAGE,
        Vbus_2 = PORTA_VBUS_VOLTAGE, VBUS_3V = PORTA_VBUS_VOLTAGE, VBUS_5V = PORTA_VBUS_VOLTAGE, VBUS_A = PORTA_VBUS_VOLTAGE, VBUS_CH = PORTA_VBUS_VOLTAGE,
        Vbus_DAC_FB = PORTA_VBUS_VOLTAGE, VBUS_DMA_VOLTAGE = PORTA_VBUS_VOLTAGE, VBUS_DOWNSTREAM = PORTA_VBUS_VOLTAGE, VBUS_INP = PORTA_VBUS_VOLTAGE,
        Vbus_Measured = PORTA_VBUS_VOLTAGE, Vbus_Mon = PORTA_VBUS_VOLTAGE, VBUS_MON = PORTA_VBUS_VOLTAGE, Vbus_Orign1_Resistor_Set = PORTA_VBUS_VOLTAGE,
        Vbus_Orign1_Voltage = PORTA_VBUS_VOLTAGE, Vbus_Orign2_Resistor_Set = PORTA_VBUS_VOLTAGE, Vbus_Orign2_Voltage = PORTA_VBUS_VOLTAGE,
        VBUS_OverVoltage_VBUS_IN_P1 = PORTA_VBUS_VOLTAGE, VBus_PD1 = PORTA_VBUS_VOLTAGE, VBus_Persona = PORTA_VBUS_VOLTAGE,
        VBus_Persona_PU_B_Captive = PORTA_VBUS_VOLTAGE, VBUS_PLUS = PORTA_VBUS_VOLTAGE, VBUS_Port = PORTA_VBUS_VOLTAGE, VBUS_PORT_C = PORTA_VBUS_VOLTAGE,
        VBUS_POS_1 = PORTA_VBUS_VOLTAGE, VBUS_POST_DEBOUNCE = PORTA_VBUS_VOLTAGE, VBUS_SENSE_VOLTAGE = PORTA_VBUS_VOLTAGE, Vbus_V = PORTA_VBUS_VOLTAGE,
        VBUS_VALUE = PORTA_VBUS_VOLTAGE, VBUS_VALUE_INTERNAL = PORTA_VBUS_VOLTAGE, VBUS_VCON = PORTA_VBUS_VOLTAGE, VBUS_Voltage = PORTA_VBUS_VOLTAGE,
        VBUS_VOLTAGE = PORTA_VBUS_VOLTAGE, VBUS_Voltage_PortA = PORTA_VBUS_VOLTAGE, Vbus_VPD = PORTA_VBUS_VOLTAGE, Vbus_VPD_Max = PORTA_VBUS_VOLTAGE,
        VBUS_VSense = PORTA_VBUS_VOLTAGE, VbusSns_Bypass_Eload1_Pdrstn_AMS_OUT = PORTA_VBUS_VOLTAGE, VCONN_VBUS_4 = PORTA_VBUS_VOLTAGE,
        VCONN_VBUS_5 = PORTA_VBUS_VOLTAGE, VIN = PORTA_VBUS_VOLTAGE, VINOUT = PORTA_VBUS_VOLTAGE, VSNK_SINGLE_ENDED = PORTA_VBUS_VOLTAGE,
        VSNK_SINGLE_ENDED_DUT_A = PORTA_VBUS_VOLTAGE, VUSB = PORTA_VBUS_VOLTAGE,
        /// <summary>
        /// CH_18 and INPUT_18 name channel 18. On the next lines, CH42 and LSADC_CH42 name 42, and
        /// CH43 and LSADC_CH43 name 43, again matching their digits.
        /// </summary>
        CH_18 = PORTA_VBUS_VOLTAGE_CUST, INPUT_18 = PORTA_VBUS_VOLTAGE_CUST,
        CH43 = PORTB_EXT_VBUS_SENSE_VOLTAGE, LSADC_CH43 = PORTB_EXT_VBUS_SENSE_VOLTAGE,
        /// <summary>
        /// The port B aliases sit at port A channel + 9: CH11 and LSADC_CH11 are PortB_CC1_CURRENT
        /// (11), and CH14 is PortB_CC1_VOLTAGE (14).
        /// </summary>
        CC1_Current_PortB = PortB_CC1_CURRENT, CH11 = PortB_CC1_CURRENT, LSADC_CH11 = PortB_CC1_CURRENT, LSADC_CH_11 = PortB_CC1_CURRENT,
        VCONN_CURRENT_CC1_PORTB = PortB_CC1_CURRENT,
        CC1_Voltage_PortB = PortB_CC1_VOLTAGE, CC1Line_Port2 = PortB_CC1_VOLTAGE, CH14 = PortB_CC1_VOLTAGE, LSADC_CH14 = PortB_CC1_VOLTAGE,
        LSADC_CH_14 = PortB_CC1_VOLTAGE, PB_CCLineA_Port2 = PortB_CC1_VOLTAGE, VCONN_VOLTAGE_CC1_PORTB = PortB_CC1_VOLTAGE,
        CC2_Current_PortB = PortB_CC2_CURRENT, CH10 = PortB_CC2_CURRENT, LSADC_CH10 = PortB_CC2_CURRENT, PortB_VCON_A = PortB_CC2_CURRENT,
        PortB_VCON_C = PortB_CC2_CURRENT, VCONN_CURRENT_CC2_PORTB = PortB_CC2_CURRENT,
        CC2_Voltage_PortB = PortB_CC2_VOLTAGE, CC2Line_Port2 = PortB_CC2_VOLTAGE, CC_LINE_P2 = PortB_CC2_VOLTAGE, CH13 = PortB_CC2_VOLTAGE,
        CHANNEL_THIRTEEN = PortB_CC2_VOLTAGE, LSADC_CH13 = PortB_CC2_VOLTAGE, PB_CCLineB_Port2 = PortB_CC2_VOLTAGE,
        VCONN_VOLTAGE_CC2_PORTB = PortB_CC2_VOLTAGE,
        /// <summary>
        /// CHANNEL_SIXTEEN is the only alias for PortB_RES (16); PortB_TEST (17) has none.
        /// </summary>
        CHANNEL_SIXTEEN = PortB_RES,
        ADC_PortB_Current = PortB_VBUS_CURRENT, CH9 = PortB_VBUS_CURRENT, CH_9 = PortB_VBUS_CURRENT, eVBUS1Cur = PortB_VBUS_CURRENT,
        IBUS_B = PortB_VBUS_CURRENT, ILoad_PD2 = PortB_VBUS_CURRENT, ISNK_SINGLE_ENDED_B = PortB_VBUS_CURRENT, LSADC_CH9 = PortB_VBUS_CURRENT,
        PD_CURRENT_IN_PORTB = PortB_VBUS_CURRENT, PortB_VBUS_C = PortB_VBUS_CURRENT, VBUS_Current_PortB = PortB_VBUS_CURRENT,
        VBUSB_CON_ILIM = PortB_VBUS_CURRENT,
        CH12 = PortB_VBUS_VOLTAGE, Channel_1_VBUS_B = PortB_VBUS_VOLTAGE, PD_VOLTAGE_IN_PORTB = PortB_VBUS_VOLTAGE, PORTB_VBUS_MONITOR = PortB_VBUS_VOLTAGE,
        SENSOR_VBUS_LS_Port_B = PortB_VBUS_VOLTAGE, VBUS_B = PortB_VBUS_VOLTAGE, VBUS_DMA_VOLTAGE_PORTB = PortB_VBUS_VOLTAGE,
        VBUS_OverVoltage_VBUS_IN_P2 = PortB_VBUS_VOLTAGE, VBus_PD2 = PortB_VBUS_VOLTAGE, VBUS_Voltage_PortB = PortB_VBUS_VOLTAGE, VBUSB = PortB_VBUS_VOLTAGE,
        Voltage_Port_B = PortB_VBUS_VOLTAGE, VSNK_SINGLE_ENDED_B = PortB_VBUS_VOLTAGE,
        /// <summary>
        /// LSADC_32 and LSADC_35 name slots 32 (Unknown2) and 35 (vHSADC_VBUS_CURRENT), matching
        /// their digits.
        /// </summary>
        LSADC_32 = Unknown2,
        LSADC_35 = vHSADC_VBUS_CURRENT,
        Channel_3 = PORTA_VBUS_VOLTAGE, Channel_6 = PORTA_D_PLUS, Channel_7 = PORTA_D_MINUS,
        CC1_Voltage = PORTA_CC1_VOLTAGE, CC2_Voltage = PORTA_CC2_VOLTAGE, Voltage_CC1 = PORTA_CC1_VOLTAGE, Voltage_CC2 = PORTA_CC2_VOLTAGE,
        Voltage_Dp = PORTA_D_PLUS, Voltage_Dn = PORTA_D_MINUS, Current_C1 = PORTA_CC1_CURRENT, Current_C2 = PORTA_CC2_CURRENT,
        CC1_isense_I = PORTA_CC1_CURRENT, CC2_isense_I = PORTA_CC2_CURRENT, VBUS_Measure = PORTA_VBUS_VOLTAGE, VBUS_ADC_ch = PORTA_VBUS_VOLTAGE,
        /// <summary>
        /// PortB_CC1 and PortB_CC2 are port B currents (11 and 10), while PortB_CC1_Voltage and
        /// PortB_CC2_Voltage are 14 and 13; the names differ only by suffix.
        /// </summary>
        PortB_CC1 = PortB_CC1_CURRENT, PortB_CC2 = PortB_CC2_CURRENT, PortB_CC1_Voltage = PortB_CC1_VOLTAGE, PortB_CC2_Voltage = PortB_CC2_VOLTAGE,
        PortB_VBUS_Voltage = PortB_VBUS_VOLTAGE, CH_END = NONE,
        /// <summary>
        /// Each DMAn alias equals n. DMA0 to DMA5 cover port A channels 0 to 5, DMA9 to DMA14 cover
        /// port B channels 9 to 14, and DMA42 and DMA43 are the external VBUS senses. There is no
        /// DMA6, DMA7 or DMA8.
        /// </summary>
        DMA0 = PORTA_VBUS_CURRENT, DMA1 = PORTA_CC2_CURRENT, DMA2 = PORTA_CC1_CURRENT, DMA3 = PORTA_VBUS_VOLTAGE, DMA4 = PORTA_CC2_VOLTAGE,
        DMA5 = PORTA_CC1_VOLTAGE, DMA9 = PortB_VBUS_CURRENT, DMA10 = PortB_CC2_CURRENT, DMA11 = PortB_CC1_CURRENT, DMA12 = PortB_VBUS_VOLTAGE,
        DMA13 = PortB_CC2_VOLTAGE, DMA14 = PortB_CC1_VOLTAGE, DMA42 = PORTA_EXT_VBUS_SENSE_VOLTAGE, DMA43 = PORTB_EXT_VBUS_SENSE_VOLTAGE,
        // Channels of other boards and analog paths the test families name, with no channel above.
        A1_12V = 300, A1_5V, A2_12V, A2_5V, ADC_1_9, ADC_VFLDTF, ADC_VIN_PP_5V0, AIN_CINMID_VREF, AIN_LDROP_VREF, AIN_VCONN_VREF, Byg2_Eload2_CC3, C_Dut,
        C_Gnd, CC_Line_Center, CC_Line_Left, CC_Rx_In, CC_Tx_In, CH3_HV_PMON, CH7_SPARE_ADC7, Ch8_PortA_TxRx, CH8_SPARE2_ADC8, CH_2_MX4, CH_3_MX6, CH_5_MX2,
        CH_6_MX3, CH_7_MX1, CH_8_MX5, CHANNEL_I1_A, CHANNEL_I2_A, CHANNEL_I3_A, CONFIG1, Curr_Sense_2, DUT_13V_PMON_P1, eload_series_feedback_voltage,
        eload_temp, ePort_CUR, etADC_OFFSET_INVALID, etADC_VFMON_MIPP, etADC_VPWR_AVG, FW_USB_EMARKER, LS_ADC_Config6, LS_ADC_Config7, LS_CTRL1, LSADC_C,
        LSADC_CH1_FOR_TYPE_C, LSADC_CH2_FOR_TYPE_C, LSADC_Channel_2_3, LSADC_Channel_4_5, LSADC_Channel_5_6, LSADC_Channel_6_7, LSADC_D, LSADC_E, LSADC_F,
        LSADC_G, LSADCCHB, lspsRD_1KOhm, lspsRD_1KOhm_G2, PB_SBU1, PB_SBU1_Port2, PCB_THERM_ADC_CH_LS_0p9_VCONN_FB_LS, PCB_THERM_ADC_CH_LS_1p5_VCONN_FB_RLINE,
        PCB_THERM_ADC_CH_LS_2p4_VCONN_FB_VLINE, PMIC_TMP, PORTC_HS_RX_CH1_N, PORTC_HS_RX_CH1_P, PORTC_HS_RX_CH2_N, PORTC_HS_RX_CH2_P, PPS_Current_HS, PSC_C,
        SBU1, SBU1_VOLT, SBU2, SBU2_Port2, SBU2_VOLT, State_MUX_PDCOM, TestLoad, TF2, TF4, TF5, THM, USB_DATA_READ, VCC_5, Vdd, Volt_Sense_1,
        Switch_A, Switch_CCA_Plus, Switch_CCB_Plus, Switch_DCPD_PortA_AD0_Vbus_OCP0, Switch_DCPD_PortA_AD2, Switch_DCPD_PortA_AD4, Switch_DCPD_PortA_AD5,
        Switch_DCPD_PortB_AD1_Vbus_OCP1, Switch_DCPD_PortB_AD3, Switch_DPlusA_LSADC, Switch_DPlusB_LSADC, Switch_OCP, Switch_V, Switch_W, Switch_mA, Switch_mW,
        LSADC_VCONN1_Voltage, LSADC_VCONN2_Voltage, LSADC_VCONN1_Current, LSADC_VCONN2_Current, ALT_LSADC_VCONN1_Voltage, ALT_LSADC_VCONN2_Voltage,
        ALT_LSADC_VCONN1_Current, ALT_LSADC_VCONN2_Current, Icc_Post_Series_Resistor, ALT_Icc_Post_Series_Resistor, ESD_SNK_VBUS, ALT_ESD_SNK_VBUS,
        PS_CH_A, PS_CH_B, Vconn_Reading_CH_3, VBus_Sense_0_21V, VBUS_Sense_VP, VBUS_Sense_VM, VBUS_Power_SW, TESTER_TMP_RDT, TESTER_TMP_IS, SBU_A,
        Batt2_Volt_CH_12, CC1_iload, CC1_isense_R, CC1_isense_L, CC1_vload_I,
        /// <summary>
        /// UNKNOWN, CC1_ADC_ch and CC2_ADC_ch have initializers, so they do not continue the 300
        /// count. A new uninitialized member after them would take CC2_ADC_ch + 1 = 5, the value of
        /// PORTA_CC1_VOLTAGE.
        /// </summary>
        UNKNOWN = Unknown, CC1_ADC_ch = PORTA_CC1_VOLTAGE, CC2_ADC_ch = PORTA_CC2_VOLTAGE,
    };

    /// <summary>
    /// CalibrationLSADC_Channel enum used to represent the LSADC Channels 
    /// in Calibration usage for the appropriate meter number
    /// </summary>
    public enum CalibrationLSADC_Channel
    {
        /// <summary>
        /// None is -1 and PortA_VBUS_Voltage restarts at 0; values then count up by one to
        /// PortB_HSADC at 27, giving 28 channels. Each voltage is followed by a Pos/Neg current
        /// pair, so port A VBUS uses 0 to 2 and CC1 uses 3 to 5.
        /// </summary>
        None = -1,
        /// <summary>
        /// These numbers do not match LSADC_Channel: PortA_CC1_Voltage is 3 here but
        /// PORTA_CC1_VOLTAGE is 5 there, so a cast between the two enums does not keep the channel.
        /// </summary>
        PortA_VBUS_Voltage = 0,
        PortA_VBUS_Current_Pos,
        PortA_VBUS_Current_Neg,
        PortA_CC1_Voltage,
        PortA_CC1_Current_Pos,
        PortA_CC1_Current_Neg,
        PortA_CC2_Voltage,
        PortA_CC2_Current_Pos,
        PortA_CC2_Current_Neg,
        PortA_EXT_VBUS_Sense_Voltage,
        PortA_Free_Channel_1,
        /// <summary>
        /// Each port B entry is its port A counterpart + 11, free channel included:
        /// PortA_CC2_Voltage 6 maps to PortB_CC2_Voltage 17, and PortA_Free_Channel_1 10 maps to
        /// PortB_Free_Channel 21.
        /// </summary>
        PortB_VBUS_Voltage,
        PortB_VBUS_Current_Pos,
        PortB_VBUS_Current_Neg,
        PortB_CC1_Voltage,
        PortB_CC1_Current_Pos,
        PortB_CC1_Current_Neg,
        PortB_CC2_Voltage,
        PortB_CC2_Current_Pos,
        PortB_CC2_Current_Neg,
        PortB_EXT_VBUS_Sense_Voltage,
        PortB_Free_Channel,
        /// <summary>
        /// The D+ and D− entries and a second free port A channel come after port B at 22 to 25,
        /// and the two HSADC entries close the list at 26 and 27.
        /// </summary>
        PortA_DPLUS_Voltage,
        PortA_Dminus_Voltage,
        PortA_Free_Channel_2,
        PortA_Dplus_Current,
        PortA_HSADC,
        PortB_HSADC
    };

    /// <summary>
    /// ErrorLogger Matrix
    /// </summary>
    public enum ErrorConstantEnum
    {
        /// <summary>
        /// Critical Error Check - 0
        /// </summary>
        CriticalError_FPSignalStream,
        /// <summary>
        /// Critical Error Check - 1
        /// </summary>
        CriticalError_FPPacketStream,
        /// <summary>
        /// Critical Error Check - 2
        /// </summary>
        CriticalError_FWSignalStream,
        /// <summary>
        /// Critical Error Check - 3
        /// </summary>
        CriticalError_FWPacketStream,
        /// <summary>
        /// Critical Error Check - 4
        /// </summary>
        CriticalError_SWSignalStream,
        /// <summary>
        /// Critical Error Check - 5
        /// </summary>
        CriticalError_SWPacketStream,
        /// <summary>
        /// Critical Error Check - 6
        /// </summary>
        CriticalError_SWAMSGenError,
    };

    /// <summary>
    /// Default 0, Static 1 and Not_Set 2 come from implicit order. Dynamic is pinned at 3 and DHCP
    /// is its alias, so both names parse to the same value.
    /// </summary>
    public enum IPConfigType
    {
        Default,
        Static,
        Not_Set,
        Dynamic = 3,
        DHCP = Dynamic,
    };

    /// <summary>
    /// Real-time data source by device: the power supply is read on the VBUS voltage channel, the
    /// electronic load on the VBUS current channel.
    /// </summary>
    public enum RTDeviceType
    {
        /// <summary>
        /// PowerSupply is 3, the value of PORTA_VBUS_VOLTAGE, so casting it to LSADC_Channel gives
        /// that channel.
        /// </summary>
        PowerSupply = LSADC_Channel.PORTA_VBUS_VOLTAGE,
        /// <summary>
        /// ElectronicLoad is 0, which is also default(RTDeviceType), so an unset field reads as
        /// ElectronicLoad.
        /// </summary>
        ElectronicLoad = LSADC_Channel.PORTA_VBUS_CURRENT,
    }

    /// <summary>
    /// Real-time quantity, read on the LSADC channel it names (VOLTAGE and CURRENT are VBUS's).
    /// </summary>
    public enum RTDataType
    {
        /// <summary>
        /// RTDataType shares both numbers with RTDeviceType: PowerSupply and RTDataType_VBUS_Value
        /// are 3, and ElectronicLoad and RTDataType_VBUS_Current are 0. A cast between the two
        /// enums therefore maps voltage to voltage and current to current.
        /// </summary>
        RTDataType_VBUS_Value = LSADC_Channel.PORTA_VBUS_VOLTAGE,
        RTDataType_VBUS_Current = LSADC_Channel.PORTA_VBUS_CURRENT,
        VOLTAGE = RTDataType_VBUS_Value,
        CURRENT = RTDataType_VBUS_Current,
    }

    /// <summary>
    /// Values run explicitly from 0 to 156, with aliases such as DebLogDefault or Error reusing a
    /// neighbour's number. UnSpecified and the eight names after it have no initializer, so they
    /// continue from WebUI (156) as 157 to 165.
    /// </summary>
    public enum DebLogIdentifier
    {
        NONE = 0,
        FUN = 1,
        PDM = 2,
        AMS_Gen = 3,
        AMS_Val = 4,
        Dp_Aux = 5,
        WebServ = 6,
        TraceFile = 7,
        FRAM = 8,
        All = 9,
        AllTestModules = 10,
        AMS = 11,
        APP = 12,
        AppFramework = 13,
        AppFrameworkEXLog = 14,
        AppFW = 15,
        Application = 16,
        Apps = 17,
        Atlas = 18,
        Both = 19,
        BothViewer = 20,
        BRIVATRA = 21,
        BrivatraAppEvent = 22,
        BRIVATRAFramework = 23,
        BrowserApp = 24,
        C = 25,
        C2Controller = 26,
        C2FETFW = 27,
        Category3 = 28,
        cDebLogB = 29,
        CF_TEST = 30,
        Consol = 31,
        ConsoleAndFile = 32,
        Console_Display_Normal = 33,
        Critical = 34,
        CR_PD = 35,
        Current = 36,
        Current_Thread_Log = 37,
        Data = 38,
        DBG_FUNC_ONLY = 39,
        DbgUI = 40,
        DebGeneric = 41,
        DebLogAll = 42,
        DEB_LOG_DEFAULT = 43,
        /// <summary>
        /// DebLogDefault is 43, the same as DEB_LOG_DEFAULT. DEB_LOG_ID_DEFAULT (46) and
        /// DEFAULT/Default (54) are different values.
        /// </summary>
        DebLogDefault = DEB_LOG_DEFAULT,
        DebLog_Error = 44,
        DEB_LOG_FOR_DEV = 45,
        DEB_LOG_ID_DEFAULT = 46,
        DebLogInfo = 47,
        Debug = 48,
        DebugConsole = 49,
        DEBUGLOG = 50,
        DEBUG_LOG = DEBUGLOG,
        DebugLog = DEBUGLOG,
        Debug_log_All = 51,
        DebugLogger = 52,
        DEBUGWINDOW = 53,
        DEFAULT = 54,
        Default = DEFAULT,
        DefaultLogger = 55,
        DefaultMsg = 56,
        Deflt = 57,
        DEVELOPER = 58,
        DEV_LEVEL1 = 59,
        DiagnosticDebug = 60,
        DLExecution = 61,
        DLID_01 = 62,
        DPMLog = 63,
        DTE_ExceptionLog = 64,
        DyamicHtml = 65,
        Empty = 66,
        ERROR = 67,
        Error = ERROR,
        ExecNCriticalMsg = 68,
        FAC_UD = 69,
        File = 70,
        FileAndConsole = 71,
        FileSystem = 72,
        FirmwareLogger = 73,
        FrameWork = 74,
        Framework = FrameWork,
        FromDebugFile = 75,
        FuncMainComp = 76,
        Functional = 77,
        FunctionalCaseDebugger = 78,
        FunctionStartEnd = 79,
        FwHost = 80,
        General = 81,
        GRLDEBUG = 82,
        GUI_Related = 83,
        Identifier0 = 84,
        IDENTIFIER7 = 85,
        Info = 86,
        Information = 87,
        InfraError = 88,
        INTERNAL = 89,
        Internal = INTERNAL,
        IsWriteExceptToMemLog = 90,
        iTCaseTabIndex = 91,
        kNoLog = 92,
        LocalLog = 93,
        Log = 94,
        LogAlways = 95,
        LogFile = 96,
        LOGIDE_andrew = 97,
        Main = 98,
        MAIN_CONSOLE = 99,
        MajDevDbg = 100,
        Message = 101,
        Misc = 102,
        Module_ComplianceTest = 103,
        NA = 104,
        Neutral = 105,
        NoFile = 106,
        /// <summary>
        /// None aliases NONE (0), the default value. Empty (66), not_Specified (108), Null (109)
        /// and NULL_type (110) are distinct numbers, not aliases of 0.
        /// </summary>
        None = NONE,
        Normal = 107,
        not_Specified = 108,
        Null = 109,
        NULL_type = 110,
        PD = 111,
        PD_Controller_Debug_log = 112,
        PDHardware = 113,
        PD_Log = 114,
        PD_Report = 115,
        PDString = 116,
        PDVerificationTests = 117,
        PostAsyncMessage = 118,
        Primary = 119,
        Prod = 120,
        Product = 121,
        Production = 122,
        QuickChargeModule = 123,
        REMOTECALL = 124,
        Reserved0 = 125,
        RESULTS = 126,
        ScopeTestConds = 127,
        Script = 128,
        ScriptLog = 129,
        Security = 130,
        SignalPlot = 131,
        Spt_Exception = 132,
        StackTrace = 133,
        Standard = 134,
        StationLog = 135,
        Tc = 136,
        TEL = 137,
        TestAppSpecific = 138,
        TestBench = 139,
        TEST_CASE_LOG = 140,
        TestEngineOutput = 141,
        Tester = 142,
        TestPlan = 143,
        ToView = 144,
        Tracker = 145,
        TTH_THREAD = 146,
        UI = 147,
        Undefined = 148,
        UNIQUE = 149,
        USBPD = 150,
        USB_PDModule_PD2 = 151,
        USER = 152,
        Validation = 153,
        Verbose = 154,
        WebApp = 155,
        WebUI = 156,
        /// <summary>
        /// UnSpecified takes 157 as WebUI + 1. Inserting any member after WebUI, or changing
        /// WebUI's number, moves UnSpecified through Common.
        /// </summary>
        UnSpecified,
        BRIVATRAStart,
        Save,
        /// <summary>
        /// NORMAL is 160 while Normal is 107, so these two spellings are different values, unlike
        /// ERROR/Error and INTERNAL/Internal, which are aliased.
        /// </summary>
        NORMAL,
        Mode1,
        Module_Error,
        DTS,
        subInstr,
        Common,
    };

    /// <summary>
    /// Configure 0, Validate 1 and Others 2 are implicit, and the rest are pinned from 3 to 10.
    /// CONFIGURE and validate alias 0 and 1.
    /// </summary>
    public enum MethodCategory
    {
        Configure, Validate, Others,
        Configuration = 3,
        CONFIGURE = Configure,
        Preperation = 4,
        Test = 5,
        TestExecution = 6,
        TestMethod = 7,
        validate = Validate,
        ValidateMethod = 8,
        Validation = 9,
        VERIFY = 10,
    };

    /// <summary>
    /// End1 is pinned at 1, so End2 follows as 2. No member is 0, so default(PDM_CableEnd) has no
    /// name and no Description.
    /// </summary>
    public enum PDM_CableEnd
    {
        [Description("End1")]
        End1 = 1,
        [Description("End2")]
        End2,
        Receptacle = 3,
    }

    #region    MOI

    /// <summary>
    /// Order gives PPS_Misc_Assert 0, Eload_Misc_Assert 1 and NONE 2, so NONE is not the default;
    /// default(MISCAssertType) is PPS_Misc_Assert.
    /// </summary>
    public enum MISCAssertType
    {
        PPS_Misc_Assert = 0,
        Eload_Misc_Assert,
        NONE,
        // Names the callers use: new members.
        Invalid = 3,
        Assert = 4,
        DeAssert = 5,
    }

    /// <summary>
    /// On the first four members the Description holds a .NET type name (System.Boolean,
    /// System.String, System.UInt32); None and the members after it carry no Description. Values
    /// run 0 to 4 by order, then explicitly from 5 to 10.
    /// </summary>
    [Serializable]
    public enum MetaDataTyp
    {
        [Description("System.Boolean")]
        IsEPRTestCase = 0,
        [Description("System.Boolean")]
        IsC2Gen2Capture,
        [Description("System.String")]
        SWVersion,
        [Description("System.UInt32")]
        TraceFileVersion,
        None,
        ApplicationType = 5,
        AppVersion = 6,
        EPRMode = 7,
        EPRTestCase = 8,
        TestCase = 9,
        TestCaseEnum = 10,
    };

    /// <summary>
    /// Values are 0 to 6 in declaration order, so default(DPALtModeDeviceCaps) is UFP_Source.
    /// </summary>
    public enum DPALtModeDeviceCaps
    {
        //UFP_D
        UFP_Source = 0,	// Allow the remote device to be a dfp/source
        UFP_Sink = 1,		// Allow the remote device to be a ufp/sink

        //DFP_D
        DFP_Source = 2,	// Allow the remote device to be a ufp/source
        DFP_Sink = 3,
        Device_Cap_VDO1 = 4,
        Sink_Only = 5,
        UFPDDFP_PinsConfig = 6,		// Allow the remote device to be a dfp/sink
    };

    /// <summary>
    /// DP_Source 0 through Generic 5 are explicit and Source_Device aliases 0. 6 is skipped before
    /// UFP_DPDevice 7 and UFPGender 8.
    /// </summary>
    public enum DPAltModeDeviceType
    {
        DP_Source = 0,
        DP_Sink = 1,
        DFP_d = 2,
        DFPGender = 3,
        DRD = 4,
        Generic = 5,
        Source_Device = DP_Source,
        UFP_DPDevice = 7,
        UFPGender = 8,
    };

    /// <summary>
    /// By order, TypeC_DP_Adaptor is 0 and TypeC_Non_DP_Adaptor 1; the explicit 2 and 3 follow.
    /// </summary>
    public enum DPAltModeSinkType
    {
        TypeC_DP_Adaptor = 0,   //Tpe-C DP ADAPTOR
        TypeC_Non_DP_Adaptor,
        MultiFunctionalDisplay = 2,
        Simulated_Sink_V1p0 = 3,    //Type-C NON DP ADAPTOR
    };

    public enum MarkerType
    {
        HORIZONTAL,
        VERTICAL
    };

    /// <summary>
    /// SINGLE is 0 and PAIR 1, just as MarkerType has HORIZONTAL 0 and VERTICAL 1, so each enum
    /// defaults to its first name.
    /// </summary>
    public enum MarkerPair
    {
        SINGLE,
        PAIR
    };


    /// <summary>
    /// Values are explicit 0 to 22, with no gaps and no aliases. None is 7, inside the range, so
    /// the default value is Cons (0), not None.
    /// </summary>
    [Serializable]
    public enum HSADCDUTType
    {
        Cons = 0,
        Prov = 1,
        DRP = 2,
        PC = 3,
        CP = 4,
        Cable = 5,
        VPD = 6,
        None = 7,
        ADPT = 8,
        CABLE_PD = 9,
        CBL = 10,
        DRP_DUT = 11,
        HUB = 12,
        NBPD = 13,
        PD = 14,
        PPM = 15,
        PPM2 = 16,
        RX_SOP_PRI_CAPTIVE_CBL = 17,
        SNK_DRP = 18,
        SRC_DFP = 19,
        SRC_DRP = 20,
        SRC_NON_DRP = 21,
        USBCCompl = 22,
    };

    /// <summary>
    /// Values are explicit 0 to 11. None is 3, right after Min, Mid and Max, and the named levels
    /// from LEV_VcSet_15V on take 4 to 11.
    /// </summary>
    [Serializable]
    public enum HSADCVcVltLev
    {
        Min = 0,
        Mid = 1,
        Max = 2,
        None = 3,
        LEV_VcSet_15V = 4,
        LEV_VcSet_5V = 5,
        LEV_VcSet_NA = 6,
        LEV_VcSet_VCON = 7,
        USBPD_3_X_Volt = 8,
        VC_2_7V = 9,
        VC_3_3V = 10,
        Voltage_3_3V = 11,
    };

    /// <summary>
    /// Values start at 1, so 0 has no name. 13 and 14 are unused, NONE is 15, and 16 to 27 follow
    /// it.
    /// </summary>
    [Serializable]
    public enum HSADCUserDat
    {
        Tx_Group_1_C = 1,
        Tx_Group_2_C = 2,
        Tx_Group_3_C = 3,
        Tx_Group_1_SRC = 4,
        Tx_Group_2_SRC = 5,
        Tx_Group_1_SNK = 6,
        Tx_Group_3_SNK = 7,
        BusIdle_Noise = 8,
        Alt_0_1 = 9,
        Cont_Zer = 10,
        BitRate = 11,
        EyeDig = 12,
        NONE = 15,
        Bad_BIST_50 = 16,
        Bad_BIST_75 = 17,
        DP_VDM_BIST_Grup_1 = 18,
        DP_VDM_BIST_Grup_2 = 19,
        DP_VDM_BIST_Grup_3 = 20,
        Normal_Noise_Grup_1 = 21,
        Normal_Noise_Grup_1_Snk = 22,
        Normal_Noise_Grup_2 = 23,
        Normal_Noise_Grup_3 = 24,
        USB_PD = 25,
        UserDat_1 = 26,
        UserDat_2 = 27,
    };

    /// <summary>
    /// The underlying type is byte, so every member must fit in 0 to 255. The status codes run from
    /// 0xA1 (161) to 0xA7 (167), and 0xA8 is unnamed. FolderNotExist, NoPcXController and Skipped
    /// continue at 169 to 171, and Fail and Success alias 0xA6 and 0xA7.
    /// </summary>
    public enum PCxUpdateState : byte
    {
        Unknown = 0x00,
        SystemBusy = 0xA1,
        SystemReady = 0xA2,
        SystemError = 0xA3,
        UpdateStarted = 0xA4,
        UpdateInProgress = 0xA5,
        UpdateFailed = 0xA6,
        UpdateSuccess = 0xA7,
        Fail = UpdateFailed,
        FolderNotExist = 169,
        NoPcXController = 170,
        Skipped = 171,
        Success = UpdateSuccess,
    };

    /// <summary>
    /// Only Two_Tone (0) and Square_Wave (1) carry Description text; the explicit members 2 to 4
    /// have none, so a Description lookup on them finds no attribute.
    /// </summary>
    public enum PD2NoiseType
    {
        [Description("Two Tone Noise")]
        Two_Tone = 0,
        [Description("Square Wave Noise")]
        Square_Wave = 1,
        N_700mV_PD3p0 = 2,
        PDMv3_Level7_E_UI = 3,
        Sinusoidal = 4,
    }


    /// <summary>
    /// PROTOCOL_DECODE to NONE number themselves 0 to 19 by order, and each has a Description;
    /// NONE's is empty. ALL resumes explicitly at 20. Later explicit numbers skip the positions
    /// aliases take: C2_Type_C_VCCCable is 27, after four aliases at positions 23 to 26.
    /// </summary>
    public enum PDAppMode
    {
        [Description("Decode")]
        PROTOCOL_DECODE = 0,
        [Description("Power Delivery 3.2 Tests")]
        PD_Merged,
        [Description("PD2 Communication Engine Tests")]
        COMMUNICATION_ENGINE_TESTS,
        [Description("PD2 Deterministic Tests")]
        DETERMINISTIC_TESTS,
        [Description("USB-C Functional Tests")]
        FUNCTIONAL_TESTS,
        [Description("Source Power Tests")]
        USB_C_SOURCE_POWER_TEST,
        [Description("Power Delivery 3.0 Tests")]
        COMPLIANCE_TEST_PD3,
        [Description("Quick Charger 3.0 Tests")]
        QC_LEGACY,
        [Description("Quick Charge 4 Tests")]
        QC4_TEST,
        [Description("Thunderbolt Power Tests")]
        TBT_POWER_TESTING,
        [Description("DisplayPort Alternate Mode Tests")]
        DP_ALT_MODE_TESTS,
        [Description("MFG and WWC Tests")]
        CHROME_BOOK_TEST,
        [Description("BC1.2 DCP Sink Tests")]
        BC_1_2_TESTS,
        [Description("Custom OEM Tests")]
        Custom_OEM_TESTS,
        [Description("QC3+ Tests")]
        QC3Plus,
        [Description("IEC Functional Safety Tests")]
        IEC_TESTS,
        [Description("Controller Self Test")]
        Controller_Self_Test,
        [Description("Get Capabilities")]
        Get_Caps,
        [Description("USB_PD_functionality")]
        USB_PD_functionality,
        [Description("")]
        NONE,
        ALL = 20,
        AMS = 21,
        B2S = 22,
        /// <summary>
        /// Aliases carry no Description. Enum.ToString on a shared value may return an alias such
        /// as BC1_2 instead of BC_1_2_TESTS, so reading the Description through a name obtained
        /// from a value can come back empty.
        /// </summary>
        BatteryCharging = BC_1_2_TESTS,
        BC1_2 = BC_1_2_TESTS,
        BC_1_2_CTS = BC_1_2_TESTS,
        BCCompliance = BC_1_2_TESTS,
        C2_Type_C_VCCCable = 27,
        CB_Charger = CHROME_BOOK_TEST,
        CB_Reu = CHROME_BOOK_TEST,
        CE_Battery_Tests = 30,
        CE_TBT_Cable_Tests = 31,
        CHROME_BOOK_CHARGER_RESPONSE = CHROME_BOOK_TEST,
        Cob = 33,
        COLLECT = 34,
        COLLECTALL = 35,
        /// <summary>
        /// Names that look alike do not always share a value: Compliance is PD_Merged (1),
        /// COMPLIANCE_TEST is USB_C_SOURCE_POWER_TEST (5), and COMPLIANCE_TEST_PD3 is 6.
        /// </summary>
        Compliance = PD_Merged,
        ComplianceAdvanced = 37,
        COMPLIANCE_BC1_2 = BC_1_2_TESTS,
        COMPLIANCE_TEST = USB_C_SOURCE_POWER_TEST,
        ComplianceTest_C2 = COMMUNICATION_ENGINE_TESTS,
        COMPLIANCE_TEST_QC3 = QC3Plus,
        COMPLIANCE_USB4_VPD_EPR = USB_PD_functionality,
        CONTROLLER_SELF_TEST = Controller_Self_Test,
        CP_Test = 43,
        CTS_MFI = Custom_OEM_TESTS,
        CUSTOM_OEM = Custom_OEM_TESTS,
        Custom_OEM_Suite = Custom_OEM_TESTS,
        Det = DETERMINISTIC_TESTS,
        Determinisitc = DETERMINISTIC_TESTS,
        Deterministic_Tests = DETERMINISTIC_TESTS,
        DeviceDiscovery = 49,
        DIPLAYPORT_MODE = DP_ALT_MODE_TESTS,
        DisplayPort_2p1 = DP_ALT_MODE_TESTS,
        DPAltMode = DP_ALT_MODE_TESTS,
        DP_Alt_Mode = DPAltMode,
        DP_Alt_Mode_PD2 = DP_ALT_MODE_TESTS,
        DPAM = DP_ALT_MODE_TESTS,
        DP_Compliance = DP_ALT_MODE_TESTS,
        eAppmodeNone = NONE,
        eBC_1_2 = BC_1_2_TESTS,
        eBC_1_2Mode = BC_1_2_TESTS,
        eCB = CHROME_BOOK_TEST,
        eDetachMode = DETERMINISTIC_TESTS,
        eDP_AltMode = DP_ALT_MODE_TESTS,
        eDPMode = DP_ALT_MODE_TESTS,
        eFTS = FUNCTIONAL_TESTS,
        eFunctionalmode = FUNCTIONAL_TESTS,
        eMarker_Test = 65,
        eMergedPDmode = PD_Merged,
        eMFiMode = Custom_OEM_TESTS,
        EMKTDRP_Test = 68,
        EMK_Test = 69,
        ENUM_5FUNC_MODE = FUNCTIONAL_TESTS,
        ENUM_APPMODEQC4 = QC4_TEST,
        ENUM_APPMODEQCLEGACY = QC_LEGACY,
        ENUM_C2_A_CABLE_BRIDGE = 73,
        ENUM_CE_MODE = COMMUNICATION_ENGINE_TESTS,
        ENUM_CUSTOM_OEM_MODE = Custom_OEM_TESTS,
        ENUM_DET_MODE = DETERMINISTIC_TESTS,
        ENUM_DP_MODE = DP_ALT_MODE_TESTS,
        ENUM_PDM_MODE = PD_Merged,
        ENUM_PD_MODE = COMPLIANCE_TEST_PD3,
        ENUM_QC3PLUS_MODE = QC3Plus,
        ENUM_SPT_MODE = USB_C_SOURCE_POWER_TEST,
        ENUM_TBT_MODE = TBT_POWER_TESTING,
        ePD2Mode = COMMUNICATION_ENGINE_TESTS,
        ePD3Mode = COMPLIANCE_TEST_PD3,
        eQC3Mode = QC_LEGACY,
        eQC3Plus = QC3Plus,
        eQC4Mode = QC4_TEST,
        eQC_4Plus = QC4_TEST,
        eSPTMode = USB_C_SOURCE_POWER_TEST,
        eTBT = TBT_POWER_TESTING,
        eTBTmode = TBT_POWER_TESTING,
        eType_C_Device = USB_C_SOURCE_POWER_TEST,
        eType_C_DRD = DETERMINISTIC_TESTS,
        eType_C_Host = COMPLIANCE_TEST_PD3,
        eType_C_Port_Controller_or_Hub = COMMUNICATION_ENGINE_TESTS,
        EUDP_Test = 96,
        eUSBPDmain = PD_Merged,
        ExportPDMessageToJsonFormat = 98,
        ForQualityCheck = 99,
        Func = FUNCTIONAL_TESTS,
        FUNCTIONAL = FUNCTIONAL_TESTS,
        /// <summary>
        /// Functional aliases FUNCTIONAL, which is itself an alias, so it resolves to
        /// FUNCTIONAL_TESTS (4). C# allows such chains as long as they end at a numbered member
        /// without a cycle.
        /// </summary>
        Functional = FUNCTIONAL,
        FunctionalTests = FUNCTIONAL_TESTS,
        FW = 102,
        FWD_AMS = 103,
        FWD_Functional = 104,
        Get_Capabilities = Get_Caps,
        Get_Capabilities_C2 = Get_Caps,
        GetCaps = Get_Caps,
        Get_CommC2 = COMMUNICATION_ENGINE_TESTS,
        IEC = IEC_TESTS,
        IECConformance = IEC_TESTS,
        IEC_Controller_SelfTest = Controller_Self_Test,
        IES = IEC_TESTS,
        LogoCertCheck = 112,
        LowPowerStandby = 113,
        Measurement = 114,
        Merged_PD3_2 = 115,
        MFi = Custom_OEM_TESTS,
        MFI_Charger = Custom_OEM_TESTS,
        MFI_Compliance = CHROME_BOOK_TEST,
        MOI_NONE = NONE,
        MOI_Validation = 120,
        MO_TEST = 121,
        NA = 122,
        Noise = 123,
        NonCertification = 124,
        None = NONE,
        Nullmode = NONE,
        OfflineData = 126,
        Other = 127,
        Paramterization = 128,
        PD2 = COMMUNICATION_ENGINE_TESTS,
        /// <summary>
        /// PD2_0 is its own value, 130, not the PD2 alias of COMMUNICATION_ENGINE_TESTS (2).
        /// Likewise, PD3_2 (138) is distinct from PD3 (6).
        /// </summary>
        PD2_0 = 130,
        PD2_0_Factory_Tests = 131,
        PD3 = COMPLIANCE_TEST_PD3,
        PD3_0 = COMPLIANCE_TEST_PD3,
        PD3_0_Factory_Tests = 134,
        PD_3_0_Rev3_0 = COMPLIANCE_TEST_PD3,
        PD_3_0_Rev3_1 = USB_C_SOURCE_POWER_TEST,
        PD3_0_Validation_Tests = 137,
        PD3_2 = 138,
        PD3_PPS_CTS = COMPLIANCE_TEST_PD3,
        PDAPPMODE_PROVIDER = 140,
        PD_COMMUNICATION_ENGINE = COMMUNICATION_ENGINE_TESTS,
        PDCompliance = PD_Merged,
        PDCtest_Test = 143,
        PD_Detailed = 144,
        PD_IEC = IEC_TESTS,
        PD_Legacy_Compliance = 146,
        PDM = PD_Merged,
        PDM_APP_MODE = 148,
        PDMBR_Test = 149,
        PDMIEC = IEC_TESTS,
        PDMode_Suspend = 151,
        PDMODULE_DEVICE_VALIDATION = 152,
        PDMOIFUNCTIONAL = 153,
        PDMOIHWCOM = 154,
        PDMOIPD1 = 155,
        PDMOIPD2 = 156,
        PDMOISPEED = 157,
        PDMSINK_Test = 158,
        PDMSource_Test = 159,
        PDO = 160,
        PD_PPS_Factory_Tests = 161,
        PDPR = 162,
        PDSNK = 163,
        PDTC_Test = 164,
        PDW_Test = 165,
        PinnedPD = PD_Merged,
        PowerCapacity = 167,
        PPS_Phy = 168,
        PPS_Spoof_Attack = 169,
        Product1 = 170,
        Product1_NewApp = 171,
        PUT_FRSwap = CHROME_BOOK_TEST,
        PUTPD = PD_Merged,
        PWR_CAPACITY = 174,
        QC = 175,
        QC2_0_Factory_Tests = 176,
        QC3 = QC_LEGACY,
        QC3_0_Factory_Tests = 178,
        QC3p_Emulate = QC3Plus,
        QC3Plus_Factory_Tests = 180,
        QC4 = QC4_TEST,
        QC40_CTS = QC4_TEST,
        QC4_0_Factory_Tests = 183,
        QCCompliance = QC4_TEST,
        QC_Legacy = QC_LEGACY,
        QC_Legacy_Safety = QC4_TEST,
        QCL_Legacy_Verification = QC_LEGACY,
        QC_Rev4_0 = QC4_TEST,
        QC_S = QC_LEGACY,
        QC_Start = 189,
        Qualcomm3_0_Compliance = QC_LEGACY,
        QUICK_CHARGE = QC_LEGACY,
        RealTimePDMonitor = 192,
        SafeMode_Test = 193,
        SafetyAlt = 194,
        SafetyTest = 195,
        ShowAllControls = 196,
        Source_Power = USB_C_SOURCE_POWER_TEST,
        SPRWATCH = 198,
        SPT = USB_C_SOURCE_POWER_TEST,
        TB3_TITLE = 200,
        TBT = TBT_POWER_TESTING,
        TBT_20_Reu = TBT_POWER_TESTING,
        TBT3 = TBT_POWER_TESTING,
        TBT_4_2_Minimum_PDO_Check_Four_Port_COMP = 204,
        TBTAutomation = 205,
        TBT_Compliance = TBT_POWER_TESTING,
        TESTERMODE_DEFAULT = PD_Merged,
        TestRunCompleted = 208,
        Thunderbolt3 = TBT_POWER_TESTING,
        TITLE_MONITOR = 210,
        TITLE_USBTYPEC = 211,
        Tster_Information = 212,
        ULDR_Tests = 213,
        UNKNOWN = 214,
        USB_3_2 = QC_LEGACY,
        USBIF_Certification = 216,
        USB_PD2_Compliance = COMMUNICATION_ENGINE_TESTS,
        USB_PD3_Compliance = COMPLIANCE_TEST_PD3,
        USB_PD3_SPT = USB_C_SOURCE_POWER_TEST,
        UsbPDDeterministic = DETERMINISTIC_TESTS,
        USB_PD_EPR_Compliance = 221,
        USBPD_FUNCTIONAL = USB_PD_functionality,
        USB_PD_Functional = FUNCTIONAL_TESTS,
        USBPD_Functionality = USB_PD_functionality,
        USB_PD_High_Power_Testing = 223,
        USBPDMode_DR = 224,
        USBPDMOI_TbtHost_Four_PowerCapacity = 225,
        USB_PowerDelivery_Module = 226,
        USB_Type_C_Robustness_Compliance = USB_PD_functionality,
        UserData = 228,
        UTP_Test = 229,
        ZWCForcedStart = 230,
        /// <summary>
        /// The trailing aliases only reuse base values, so appending them after ZWCForcedStart
        /// (230) changes no number.
        /// </summary>
        DeterministicTest = DETERMINISTIC_TESTS,
        FunctionalTest = FUNCTIONAL_TESTS,
        QCLegacy = QC_LEGACY,
        CBChargerDetection = CHROME_BOOK_TEST,
        MFi_Charger_Detection = Custom_OEM_TESTS,
        USB_PD_Rev2p0 = PD_Merged,
        BC_1_2 = BC_1_2_TESTS,
        IECCompliance = IEC_TESTS,
        QuickCharge_3plus = QC3Plus,
        VDPWR_Compliance = USB_PD_functionality,
    }

    /// <summary>
    /// Non_PD_Type_C to Robustness_Testing count 0 to 9 by order, and AllMoi repeats All_Cert (6)
    /// with the same Description text. The numbers then jump: BrivatraForIEC 11 to None 14, then
    /// Reg 21, then 22 and 23, leaving 10 and 15 to 20 unnamed.
    /// </summary>
    public enum MoiCertification
    {
        [Description("Non-PD Type-C Certification")]
        Non_PD_Type_C = 0,
        [Description("Quick Charge 4 Certification")]
        QC4,
        [Description("Quick Charger 3.0 Certification")]
        QC_LEGACY,
        [Description("USB Power Delivery Certification")]
        PD3,
        [Description("Thunderbolt 3 Certification")]
        TBT3,
        [Description("Displayport Certification")]
        DP,
        [Description("All Supported Certifications")]
        All_Cert,
        [Description("IEC 62680-1-3/IEC 62368-1 Conformance")]
        IEC_62680_Conformity,
        [Description("IEC 62368-1 Conformance")]
        IEC_Safety_Testing,
        [Description("USB PD functionality")]
        Robustness_Testing,
        [Description("All Supported Certifications")]
        AllMoi = All_Cert,
        BrivatraForIEC = 11,
        CBLPC = 12,
        DIRECTIVE_IEC = 13,
        None = 14,
        Reg = 21,
        TBT0_MSO0_DP0_SPT0_PD0_BC1P2_0_MFI0 = 22,
        [Description("USB PD2 and USB3.1 Certification")]
        USB_PD2_and_USB3_1 = 23,
        /// <summary>
        /// The PD 3.x certification aliases all resolve to PD3 (3), and the PD 2.0 ones to
        /// USB_PD2_and_USB3_1 (23).
        /// </summary>
        IEC_Certification = IEC_62680_Conformity,
        PD_2_0_BC_Certification = USB_PD2_and_USB3_1,
        PD_2_0_Certification = USB_PD2_and_USB3_1,
        PD_3_0_Certification = PD3,
        PD_3_0_Certification_WoCommon = PD3,
        PD_3_1_Certification = PD3,
        PD_3_2_Certification = PD3,
    };

    /// <summary>
    /// C2_Module to USB_PD_functionality each hold one bit, from 1 (bit 0) to 524288 (bit 19), with
    /// 128 unused, so they OR together without overlap. C2_Starter is declared first but is bit 4
    /// (16). TD1 to ECapMeasLic later take bits 20 to 23.
    /// </summary>
    public enum C2_hardwareLicense
    {
        [Description("USB PD Starter")]
        C2_Starter = 16,
        [Description("USB PD3 - 100W")]
        C2_Module = 1,
        [Description("USB PD3 - 240W")]
        EPR_Test = 2,
        [Description("M1")]
        M1_Module = 4,
        [Description("Quick Charge 4 Tests")]
        QC_Test = 8,
        [Description("Quick Charge 3 Tests")]
        QC_Legacy = 32,
        [Description("Quick Charge 4 - IOP Tests")]
        QC4_IOP = 64,
        [Description("Thunderbolt 3/4 Power Tests")]
        TBT = 256,
        [Description("DCP Sink QC Tests")]
        BC_12_PD = 512,
        [Description("MFG and WWC Charger Tests")]
        Google_CB_Charger = 1024,
        [Description("Custom OEM Tests")]
        Custom_OEM_Test = 2048,
        [Description("Quick Charge 3 Plus Tests")]
        QC3_Plus_Test = 4096,
        [Description("USB-C Functional Tests")]
        Func_Test = 8192,
        [Description("DP AUX Sniffer")]
        DP_Aux_Sniffer = 16384,
        [Description("Time-Locked-License")]
        Time_Locked_License = 32768,
        [Description("IEC 62368-1 Conformance")]
        IEC_Test = 65536,
        [Description("IEC 62680-1-3/IEC 62368-1 Conformance")]
        IEC_62680_Conformity = 131072,
        [Description("Quick Charge 5 Plus Tests")]
        QC5_Plus_Test = 262144,
        [Description("USB-PD-functionality")]
        USB_PD_functionality = 524288,

        /// <summary>
        /// NONE and the names after it, apart from TD1 to ECapMeasLic, are consecutive integers
        /// from 524289 to 524323, not single bits. Each has bit 19 set plus low bits; NONE, for
        /// example, is 524288 + 1. So (value &amp; USB_PD_functionality) != 0 is true for all of
        /// them. QCLegacy aliases QC_Legacy (32).
        /// </summary>
        NONE = 524289,
        BC1_2Compliance = 524290,
        TD1 = 1 << 20,
        TD2 = 1 << 21,
        TD4 = 1 << 22,
        ECapMeasLic = 1 << 23,
        C2_HARDWARELICENSE_DPDECODE = 524291,
        CBChargerDetection = 524292,
        DAC4IN1 = 524293,
        ELOAD = 524294,
        EPR = 524295,
        FullLicense_USBPD = 524296,
        FunctionalTestCases = 524297,
        Gen2_Ready_740_370v3 = 524298,
        HSADC = 524299,
        HSB = 524300,
        HSB_is_HSA = 524301,
        IES = 524302,
        LSADC = 524303,
        MFiChargerDetection = 524304,
        QC3Plus = 524305,
        QC4 = 524306,
        QCLegacy = QC_Legacy,
        ReducedLicense_QC4_0 = 524307,
        ReducedLicense_USBPD = 524308,
        TBT3 = 524309,
        Upd49V_Compliance = 524310,
        UpdBC = 524311,
        UpdCB = 524312,
        UpdMfi = 524313,
        UpdPDAdvanced = 524314,
        UpdQC3Plus = 524315,
        UpdQC3PlusParameterization = 524316,
        UpdQC4Plus = 524317,
        UpdTBT = 524318,
        UpdTypecPortHW = 524319,
        UpdTypecSnkOnlyAppHW = 524320,
        Upd_USB3_2 = 524321,
        UpdUSBTypeCRobustnessCompliance = 524322,
        VDPWRCompliance = 524323,
    };

    /// <summary>
    /// HEX 0 to ASCII 4 by order, so the default is HEX.
    /// </summary>
    public enum NumberFormat
    {
        HEX,
        Decimal,
        Binary,
        Octal,
        ASCII
    }

    /// <summary>
    /// DEMO to UNLICENSED are 0 to 6 by order, each with Description text, and the second group
    /// restarts at None = 100. UNLICENSED (6) and Unlicensed (103) are different values, as are
    /// EXPIRED (3) and Expired (104).
    /// </summary>
    public enum LicenseType
    {
        [Description("Demo License Activated")]
        DEMO = 0,
        [Description("Evaluation License Activated")]
        EVAL,
        [Description("Permanent License Activated")]
        PERM,
        [Description("Not Activated - Contact BRIVATRA Support")]
        EXPIRED,
        [Description("Developer Demo License Activated")]
        DEMO_DEVELOPER,
        [Description("Developer Permanent License Activated")]
        PERM_DEVELOPER,
        [Description("Unlicensed")]
        UNLICENSED,
        // C2 hardware module licence grades
        None = 100,
        Demo,
        DemoLicense = Demo,
        /// <summary>
        /// Enchelon has no initializer and follows DemoLicense, an alias of Demo (101), so it
        /// becomes 102. An alias of some other value placed here would renumber Enchelon and
        /// everything after it.
        /// </summary>
        Enchelon,
        Unlicensed,
        Expired,
        NotAvailable,
    };

    /// <summary>
    /// One bit each (1, 2, 4, 8), so values OR together without overlap: SYSTEM | USB is 3 and all
    /// four give 15. No member is 0.
    /// </summary>
    public enum LicenseLock
    {
        SYSTEM = 0x01,
        USB = 0x02,
        INST = 0x04,
        VOLATILE = 0x08
    };
    #endregion MOI

    /// <summary>
    /// On the first three members, the Description and EnumMember Value repeat the member name;
    /// None (3) has neither attribute.
    /// </summary>
    public enum ChargingType
    {
        [Description("Unknown")]
        [EnumMember(Value = "Unknown")]
        Unknown = 0,
        [Description("Charging")]
        [EnumMember(Value = "Charging")]
        Charging = 1,
        [Description("Discharging")]
        [EnumMember(Value = "Discharging")]
        Discharging = 2,
        None = 3,
    };
}
