/*
 * Declares the enumerations the library shares: application and debug kinds, FRAM block numbers
 * per product and board, channel identifiers for calibration records and decoders, and cable,
 * location, board and status codes. Most members carry explicit values. Several enums put NONE at
 * -1 so that 0 remains a real block or channel. The decoder managers check a channel with a type
 * pattern, so only a value of their own channel enum is decoded, and any other enum gets the
 * fallback result.
 */
using System.ComponentModel;

namespace CalibLibrary
{
    /// <summary>
    /// Application type enumeration
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// Values 0 to 4 are fixed explicitly, and HelperModule.ApplicationType starts at VDPWR_v2.
        /// </summary>
        C2 = 0,
        C2Gen2 = 1,
        SideBand = 2,
        MPP = 3,
        VDPWR_v2 = 4
    }

    public enum DebugType
    {
        /// <summary>
        /// DEBUG and STATUS take the implicit values 0 and 1, so the explicit 2 on Exception
        /// continues the sequence. All three HelperModule.Debug overloads record DEBUG.
        /// </summary>
        DEBUG,
        STATUS,
        Exception = 2,
    }

    public enum C2_FRAM_BLOCKID
    {
        /// <summary>
        /// NONE is -1 and the blocks run without gaps from 0 to 19. The same name can carry a
        /// different number in another block enum: SYSTEM_SERIAL_NUMBER is 19 here but 14 in
        /// C2_GEN2_FRAM_BLOCKID, so values cannot be cast between these enums.
        /// </summary>
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_CALIBRATION = 3,
        ADC_BANK2_CALIBRATION = 4,
        ADC_BANK3_CALIBRATION = 5,
        ADC_HIGH_SPEED_CALIBRATION = 6,
        ELOAD_CALIBRATION = 7,
        PPS_CALIBRATION = 8,
        NOISE_CALIBRATION = 9,
        QC_FUNCTIONAL_CALIBRATION = 10,
        TEMPORARY_LICENSE = 11,
        C2_REWORK_INFORMATION = 12,
        CABLE_IR_DROP_CALIBRATION = 13,
        QC_LEAGECY_RESISTANCECALIBRATION = 14,
        F1R_EXT_IR_DROP_CALIBRATION = 15,
        SOM_ETH_SETTINGS = 16,
        FUNCTION_VBUS_SET = 17,
        CABLE_IR_DROP_CUSTOMIZED = 18,
        SYSTEM_SERIAL_NUMBER = 19
    }
    public enum C2_GEN2_FRAM_BLOCKID
    {
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_CALIBRATION = 3,
        ADC_BANK2_CALIBRATION = 4,
        ADC_BANK3_CALIBRATION = 5,
        ADC_HIGH_SPEED_CALIBRATION = 6,
        /// <summary>
        /// From 7 onward the numbers differ from C2_FRAM_BLOCKID; NOISE_CALIBRATION is 7 here and 9
        /// there.
        /// </summary>
        NOISE_CALIBRATION = 7,
        TBT_SELF_CALIBRATION = 8,
        TEMPORARY_LICENSE = 9,
        C2_REWORK_INFORMATION = 10,
        QC_LEAGECY_RESISTANCECALIBRATION = 11,
        SOM_ETH_SETTINGS = 12,
        CABLE_IR_DROP_CUSTOMIZED = 13,
        SYSTEM_SERIAL_NUMBER = 14,
        EQUIPMENT_RUNNING_TIME = 15,
        EQUIPMENT_SEFTY_TEMPERATURE = 16,
        STATIC_IP_DETAILS = 17,
        TBT_RESISTANCE = 18
    }
    public enum C2_GEN2_PPS_FRAM_BLOCKID
    {
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_CALIBRATION = 3,
        ADC_BANK2_CALIBRATION = 4,
        ADC_BANK3_CALIBRATION = 5,
        /// <summary>
        /// A fourth ADC bank sits at 6, which the other C2 block enums do not have.
        /// </summary>
        ADC_BANK4_CALIBRATION = 6,
        PPS_Rework_Information = 7
    }
    public enum IrDropCableLocation
    {
        /// <summary>
        /// Default is 0, and the four locations take the implicit values 1 to 4.
        /// </summary>
        Default = 0,
        Loc_1,
        Loc_2,
        Loc_3,
        Loc_4
    }
    public enum ChannelType
    {
        /// <summary>
        /// None is 0 and so is the enum's default, which is the Type a newly constructed
        /// calibration record carries.
        /// </summary>
        None = 0,
        Voltage = 1,
        Current = 2
    }

    public enum ManufacturingLocation
    {
        OTHER = 0,
        INDIA,
        TAIWAN,
        USA
    }
    public enum CableType
    {
        /// <summary>
        /// The first four members are implicitly 0 to 3, and the explicit values 4 to 7 continue
        /// without overlap.
        /// </summary>
        BRIVATRA_SPL_CABLE = 0,
        TYPE_C_CABLE,
        NO_CABLE,
        CAPTIVE_CABLE,
        BRIVATRA_SPL_Cable1 = 4,
        BRIVATRA_SPL_Cable2 = 5,
        USB_Type_C_Cable1 = 6,
        USB_Type_C_Cable2 = 7
    }
    public enum CalibrationStatus
    {
        /// <summary>
        /// The Description texts are display strings that can be read through
        /// System.ComponentModel.DescriptionAttribute. In this numbering CalibrationSuccess is 1,
        /// not 0.
        /// </summary>
        [Description("Calibration Expired")]
        CalibrationExpired = 0,
        [Description("Calibration Success")]
        CalibrationSuccess = 1,
        [Description("Calibration Error")]
        CalibrationReadError = 2
    }

    public enum CalibrationELoadChannels
    {
        None = -1,
        VBUS_Voltage_PortA = 0,
        VBUS_Current_PortA = 1,
        VCONN_VoltageCC1_PortA = 2,
        VCONN_CurrentCC1_PortA = 3,
        VBUS_Voltage_PortB = 4,
        VBUS_Current_PortB = 5,
        VCONN_Voltage_PortB = 6,
        VCONN_Current_PortB = 7,
        /// <summary>
        /// The port A CC2 entries sit at 8 and 9, after the port B block, so channel values are not
        /// grouped by port.
        /// </summary>
        VCONN_VoltageCC2_PortA = 8,
        VCONN_CurrentCC2_PortA = 9
    }

    public enum CalibrationLSADC_Channel
    {
        /// <summary>
        /// Runs without gaps from 0 to 34, with None at -1.
        /// </summary>
        None = -1,
        PortA_VBUS_Voltage = 0,
        PortA_VBUS_Current_Pos = 1,
        PortA_VBUS_Current_Neg = 2,
        PortA_CC1_Voltage = 3,
        PortA_CC1_Current_Pos = 4,
        PortA_CC1_Current_Neg = 5,
        PortA_CC2_Voltage = 6,
        PortA_CC2_Current_Pos = 7,
        PortA_CC2_Current_Neg = 8,
        PortA_EXT_VBUS_Sense_Voltage = 9,
        PortA_Free_Channel_1 = 10,
        PortB_VBUS_Voltage = 11,
        PortB_VBUS_Current_Pos = 12,
        PortB_VBUS_Current_Neg = 13,
        PortB_CC1_Voltage = 14,
        PortB_CC1_Current_Pos = 15,
        PortB_CC1_Current_Neg = 16,
        PortB_CC2_Voltage = 17,
        PortB_CC2_Current_Pos = 18,
        PortB_CC2_Current_Neg = 19,
        PortB_EXT_VBUS_Sense_Voltage = 20,
        PortB_Free_Channel = 21,
        PortA_DPLUS_Voltage = 22,
        PortA_Dminus_Voltage = 23,
        PortA_Free_Channel_2 = 24,
        PortA_Dplus_Current = 25,
        PortA_HSADC = 26,
        PortB_HSADC = 27,
        PortA_HSADC_VBUSVoltage = 28,
        PortA_HSADC_VBUSCurrent = 29,
        PortA_HSADC_CC1Voltage = 30,
        PortA_HSADC_CC1Current = 31,
        PortA_HSADC_CC2Voltage = 32,
        PortA_HSADC_CC2Current = 33,
        PortA_HSADC_EXT_VBUS_Sense = 34
    }

    public enum CalibrationPPSChannels
    {
        None = -1,
        ADC_VBUS_Voltage_PortA = 0,
        ADC_VBUS_Current_PortA = 1,
        ADC_VCONN_VoltageCC1_PortA = 2,
        ADC_VCONN_CurrentCC1_PortA = 3,
        ADC_VBUS_Voltage_PortB = 4,
        ADC_VBUS_Current_PortB = 5,
        ADC_VCONN_Voltage_PortB = 6,
        ADC_VCONN_Current_PortB = 7,
        /// <summary>
        /// ADC channels occupy 0 to 7, DAC channels 8 to 11, and the port A CC2 entries 12 to 14.
        /// </summary>
        DAC_VBUS_Voltage_PortA = 8,
        DAC_VCONN_VoltageCC1_PortA = 9,
        DAC_VBUS_Voltage_PortB = 10,
        DAC_VCONN_Voltage_PortB = 11,
        ADC_VCONN_VoltageCC2_PortA = 12,
        ADC_VCONN_CurrentCC2_PortA = 13,
        DAC_VCONN_VoltageCC2_PortA = 14
    }

    public enum EthernetSettingEnum
    {
        /// <summary>
        /// None is 0 and the eight addresses take 1 to 8.
        /// </summary>
        None = 0,
        Address1 = 1,
        Address2 = 2,
        Address3 = 3,
        Address4 = 4,
        Address5 = 5,
        Address6 = 6,
        Address7 = 7,
        Address8 = 8
    }

    public enum FunctionVBUSEnum
    {
        /// <summary>
        /// NONE is 0, the value FunctionalVBUSData starts from.
        /// </summary>
        NONE = 0,
        ExternalVoltage = 1
    }

    public enum LSADC_Channel
    {
        /// <summary>
        /// Unlike most channel enums here, NONE is 26 rather than -1 or 0, so
        /// default(LSADC_Channel) is PORTA_VBUS_CURRENT. This is the only channel enum
        /// C2EPRADCDecoderManager accepts.
        /// </summary>
        PORTA_VBUS_CURRENT = 0,
        PORTA_CC2_CURRENT = 1,
        PORTA_CC1_CURRENT = 2,
        PORTA_VBUS_VOLTAGE = 3,
        PORTA_CC2_VOLTAGE = 4,
        PORTA_CC1_VOLTAGE = 5,
        PORTA_D_PLUS = 6,
        PORTA_D_MINUS = 7,
        PORTA_D_PLUS_CURRENT= 8,

        PortB_VBUS_CURRENT = 9,
        PortB_CC2_CURRENT = 10,
        PortB_CC1_CURRENT = 11,
        PortB_VBUS_VOLTAGE = 12,
        PortB_CC2_VOLTAGE = 13,
        PortB_CC1_VOLTAGE = 14,
        PORTA_QC_D_PLUS_CURRENT_FUNC_TEST = 15,
        PortB_RES = 16,
        PortB_TEST = 17,

        
        
        /// <summary>
        /// Cust channel for functional VBUS Voltage value
        /// </summary>
        PORTA_VBUS_VOLTAGE_CUST = 18,
        P3_CH1 = 19,
        P3_CH2 = 20,
        P3_CH3 = 21,
        P3_CH4 =22,
        P3_CH5 = 23,
        P3_CH6 = 24,
        P3_CH7 = 25,

        NONE=26,
        Reserved=27,


        /// <summary>
        /// Members are not in numeric order: 40 and 41 are declared before 30. The values 28, 29,
        /// 31, 34 to 37 and 39 are unassigned, so casting those integers gives values with no name.
        /// </summary>
        HSADC_CCLine = 40,
        PortBHSADC_CCLine = 41,
        Unknown = 30,
        Unknown1 = 32,
        Unknown2 = 33,
        Unknown3 = 38,
        PORTA_EXT_VBUS_SENSE_VOLTAGE = 42,
        PORTB_EXT_VBUS_SENSE_VOLTAGE = 43,

        PortA_HSADC_VBUSVoltage = 44,
        PortA_HSADC_VBUSCurrent = 45,
        PortA_HSADC_CC1Voltage = 46,
        PortA_HSADC_CC1Current = 47,
        PortA_HSADC_CC2Voltage = 48,
        PortA_HSADC_CC2Current = 49,
        PortA_HSADC_EXT_VBUS_Sense = 50,
    }
    public enum TBT_IRDRP_Cabel
    {
        /// <summary>
        /// The implicit numbering matches the explicit 0 to 4.
        /// </summary>
        NONE = 0,
        BRIVATRA_SPL_CABLE_1 = 1,
        BRIVATRA_SPL_CABLE_2=2,
        NORMAL_CABLE_3= 3,
        NORMAL_CABLE_4 = 4
    }
    public enum HardwareBoard
    {
        /// <summary>
        /// Implicit values 0 to 7 follow declaration order, so reordering the members changes their
        /// numbers.
        /// </summary>
        BaseBoard,
        Eload,
        PPS,
        VSB,
        Coil_TPT,
        Coil_TPR,
        Som,
        Eload_PPS
    }

    public enum VDPWR2_EloadPPSChannels
    {
        /// <summary>
        /// ELOAD ADC channels are 0 to 5, PPS ADC channels 6 to 11 and PPS DAC channels 12 to 14;
        /// NONE is -1.
        /// </summary>
        NONE = -1,
        ELOAD_VBUS_VOLTAGE = 0,
        ELOAD_VBUS_CURRENT = 1,
        ELOAD_VCONN_CC1_VOLTAGE = 2,
        ELOAD_VCONN_CC2_VOLTAGE = 3,
        ELOAD_VCONN_CC1_CURRENT = 4,
        ELOAD_VCONN_CC2_CURRENT = 5,
        PPS_VBUS_VOLTAGE = 6,
        PPS_VBUS_CURRENT = 7,
        PPS_VCONN_CC1_VOLTAGE = 8,
        PPS_VCONN_CC2_VOLTAGE = 9,
        PPS_VCONN_CC1_CURRENT = 10,
        PPS_VCONN_CC2_CURRENT = 11,
        PPS_DAC_VBUS_VOLTAGE = 12,
        PPS_DAC_VCONN_CC1_VOLTAGE = 13,
        PPS_DAC_VCONN_CC2_VOLTAGE = 14
    }


    public enum eLOAD_PPS_MODULE
    {
        /// <summary>
        /// NONE is 0 and therefore also the enum's default, yet EloadPPSCalibrationData assigns it
        /// explicitly anyway.
        /// </summary>
        NONE = 0,
        PORT1_VBUS = 1,
        PORT1_VCONN = 2,
        PORT2_VBUS = 3,
        PORT2_VCONN = 4
    }
    public enum VDPWR2_BaseBoard_BLOCKS
    {
        /// <summary>
        /// -1 marks no block, and 0 to 13 run without gaps.
        /// </summary>
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_LSADC_CALIBRATION = 3,
        ADC_BANK2_HSADC_CALIBRATION = 4,
        PERMANENT_SYSTEM_SERIAL_NUMBER = 5,
        EQUIPMENT_RUNNING_TIME = 6,
        TEMPORARY_LICENSE = 7,
        LicenseBlock_2 = 8,
        SOM_ETH_SETTINGS = 9,
        EQUIPMENT_SEFTY_TEMPERATURE = 10,
        STATIC_IP_DETAILS = 11,
        ADC_BANK3_LSADC_SOURCE_CURRENT_CHANNELS = 12,
        ADC_BANK4_HSADC_SOURCE_CURRENT_CHANNELS = 13
    }
    public enum VDPWR2_ELOADPPS_BLOCKS
    {
        NONE = -1,
        SYSTEM_DETAILS = 0,
        MANUFACTURING_DETAILS = 1,
        CALIBRATION_DETAILS = 2,
        ADC_BANK1_ELOAD_CALIBRATION = 3,
        ADC_BANK2_PPS_CALIBRATION = 4
    }
    public enum VDPWR2_BaseBoardChannels
    {
        /// <summary>
        /// The only channel enum VDPWR2ADCDecoderManager accepts. Because NONE is -1,
        /// default(VDPWR2_BaseBoardChannels) is VBUS_VOLTAGE. Values run without gaps up to 26,
        /// with INVALID at 24 between real channels.
        /// </summary>
        NONE = -1,
        VBUS_VOLTAGE = 0,
        VBUS_CURRENT = 1,
        VCONN_CC1_VOLTAGE = 2,
        VCONN_CC1_CURRENT = 3,
        VCONN_CC2_VOLTAGE = 4,
        VCONN_CC2_CURRENT = 5,
        EXT_VBUS_SENSE_VOLTAGE = 6,
        HSADC_VBUS_VOLTAGE = 7,
        HSADC_VBUS_CURRENT = 8,
        HSADC_CC1_VOLTAGE = 9,
        HSADC_CC1_CURRENT = 10,
        HSADC_CC2_VOLTAGE = 11,
        HSADC_CC2_CURRENT = 12,
        HSADC_EXT_VBUS_SENSE = 13,
        VBUS_CURRENT_SOURCE = 14,
        VCONN_CC1_CURRENT_SOURCE = 15,
        VCONN_CC2_CURRENT_SOURCE = 16,
        HSADC_VBUS_CURRENT_SOURCE = 17,
        HSADC_CC1_CURRENT_SOURCE = 18,
        HSADC_CC2_CURRENT_SOURCE = 19,
        CC1_AMP = 20,
        CC1_VOLT = 21,
        CC2_AMP = 22,
        CC2_VOLT = 23,
        INVALID = 24,
        VBUS_AMP = 25,
        VBUS_VOLT = 26,
    }
}
