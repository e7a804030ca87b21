using System;
using System.ComponentModel;
using System.Linq;




namespace AppFrameWork
{   /// <summary>
    ///  Specifies the Singleton data to be sent to the host to idebntify if the call is from Actual USB library or a Manager library
    /// </summary>
    public enum AppExecutionMode
    {
        /// <summary>
        /// The members carry implicit values 0 and 1; reordering them changes those values.
        /// </summary>
        ComplianceMode, InformationalMode,
        Single = 2,
    }
    /// <summary>
    /// Specifies the mode in which the app is running
    /// </summary>
    public enum BuildMode
    {
        [DescriptionAttribute("APP")]
        App,
        [DescriptionAttribute("ENGINEER BUILD")]
        Debug,
        Certification = 2,
        EngineerMode = 3,
    }
    /// <summary>
    /// Define the Mode in which LSADC is being Captured
    /// </summary>
    public enum AccessMode
    {
        /// No Sync, Starts DMA on Start. No EOF interrupt
        NO_LOCK = 0
    };
    public enum AppState
    {
        Admin, EndUser,
        Browser = 2,
        Cablesetup = 3,
        Cts = 4,
        Service = 5,
    }

    public enum AppMode
    {
        /// <summary>
        /// Explicit values are kept so a stored mode still maps to the same member; the values
        /// themselves carry no order.
        /// </summary>
        Developer =10106501, User = 30401030,
        DevTest = 30401031,
        PlanDesign = 30401032,
        USER = User,
        DEVELOPER = Developer,
        DEVELOPER_MODE = Developer,
        SUPERDEVELOPER_MODE = 10106503,
        DesignMode,
        Runtime,
        ControlSetupMode_TestPanel,
        PMOD,
    }
    /// <summary>
    /// Specifies what kind of register read has to be performed
    /// </summary>
    public enum AppRegReadMode
    {
        C2Gen2, VDPWR,
        A1300_REGISTER_READ_MODE = 2,
        AppWithOutReg = 3,
        comparator = 4,
        Debug = 5,
        Default = 6,
        HARDWARE_DISABLE = 7,
        MOI_Read = 8,
        Offline = 9,
        PCAPP = 10,
        PDMReg = 11,
        Recent = 12,
        V_DPWR = VDPWR,
        VDPWR_EPR = 13,
        TestCasesHeaderInsitution = 14,
        LicenseBaseConn = 15,
    }
    public enum AppType
    {
        C2, C2Gen2, VDPWR,
        AEM_Report = 3,
        AlgoBRIVATRA69 = 4,
        APIApplication = 5,
        APP1_0 = C2,
        APP2_0 = C2Gen2,
        AppC2OutForDemo = 8,
        ApplicationDevice = 9,
        AppType_ProdTest = 10,
        ARD = 11,
        Automation = 12,
        Basic = 13,
        BrivatraGen2 = C2Gen2,
        BRIVATRARegressionTool = 15,
        BRIVATRA_USB_PD_FSC = 16,
        BRIVATRA_USB_PD_LOOPBACK = 17,
        BrowserApp = 18,
        C = 19,
        C1 = 20,
        C2Controller = 21,
        C2EPR = C2Gen2,
        C2_EPR = C2EPR,
        C2G2 = C2Gen2,
        C2Gen1 = C2,
        C2GEN2 = C2Gen2,
        C2GEN2_TBT3 = 25,
        C2Mini = 26,
        C3_DP_SW1e = 27,
        CA = 28,
        CableAgingApp = 29,
        Collector = 30,
        Compliance = C2,
        ComplinaceC2 = C2,
        ConnectivityApp = 33,
        Console = 34,
        CONSOLE_APP = 35,
        Datalink = 36,
        DCAPP = 37,
        Debug = 38,
        Desktop = 39,
        DISCOVERY = 40,
        DpAltModeC2 = 41,
        eController = 42,
        ElectricalTestBench = 43,
        EPD = 44,
        Functional = 45,
        GEN2 = C2Gen2,
        Gen2 = GEN2,
        GRLEValidator = 47,
        _GRLPD = 48,
        GRLQATestApplication = 49,
        GTL_App = C2,
        GTL_EPR_App = C2Gen2,
        GUI = 52,
        GUI_MODE_APP = 53,
        HIB = 54,
        IHost = 55,
        InterfaceBox = 56,
        IRDROP = C2Gen2,
        kUsbdc20 = 58,
        LD = 59,
        MidiCtrlLib = 60,
        NTC = 61,
        PD = C2Gen2,
        PD2 = 63,
        PD3 = 64,
        PDCertAndPD20Val = 65,
        PDCF = 66,
        PDFUNCTST_AND_PDC2_COMMON = 67,
        PDMonitor = 68,
        Production_Application = 69,
        PuTestEquipment = 70,
        Release = 71,
        SPARROW = 72,
        Stability = 73,
        StandAlone = 74,
        Tester = 75,
        Tester1 = 76,
        Tester3 = 77,
        THUNDERBOLT = 78,
        Thunderbolt = THUNDERBOLT,
        Type_C = 79,
        USBC_2 = 80,
        USBeVALC2 = 81,
        USBPDConsoleC2 = 82,
        USB_PD_GEN_2 = C2Gen2,
        USBPDPhy = C2,
        VESA_C2 = C2,
        VESA_C2_EPR = C2Gen2,
        VMApp = 87,
        Web = 88,
        WebApp = 89,
        Winforms = 90,
        F1R,
        GUIClient_NUnger,
        ACDC,
        Validation,
        MFG,
        EliteII,
        C2_GEN_2 = C2Gen2,
    }



    public enum C2HWConnStatus
    {
        Connected, Not_Connected,
        ConnectionFailed = 2,
        Disconnected = 3,
    }
    /// <summary>
    /// enum class to hold all the possible types of TAG for the application.
    /// </summary>
    public enum C2Tags
    {
        [DescriptionAttribute("Demo")]
        Demo,
        [DescriptionAttribute("Informational Only")]
        Informational,
        TR_013 = 2,
        VICP1_13 = 3,
    }
    /// <summary>
    /// Available port_id list for C2Twon port DUT
    /// </summary>
    public enum C2_PortID
    {
        /// <summary>
        /// used when we can determine actually which port is connected, but some port is expect to connected
        /// </summary>
        NONE = 0,
        /// <summary>
        /// port_id will be 1(PORTA)
        /// </summary>
        Port1,
        /// <summary>
        /// port_id will be 2(PORTB)
        /// </summary>
        Port2
    };
    /// <summary>
    /// Indicates that BC 1.2 DEtection has secondary Detection which has to be perfomed in additoin to Primary Detection
    /// </summary>
    public enum BC_1_2_SecondaryDetectionEnum
    {
        /// <summary>
        /// Explicit values are used, so None is 2 and not the default 0; an uninitialised field
        /// reads as Implemented.
        /// </summary>
        Implemented=0,
        Not_Implemented = 1,
        None = 2,
        NONE = None,
        Normal = 3,
        Other_Adaptor_Mode = 4,
        Pri_and_Sec_Detection = 5,
    }

    /// <summary>
    /// This enum will hold the different ADC channels that are available in the HW side
    /// </summary>
    /// 
    [Serializable]
    public enum C2Gen2_LSADC_Channel
    {
        /// <summary>
        /// Members take implicit values in this order, 0 for the first one; inserting or reordering
        /// members changes every later value, including ones already serialized.
        /// </summary>
        PortB_VBUS_CURRENT,
        PortB_CC2_CURRENT,
        PortB_CC1_CURRENT,
        PORTA_VBUS_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_VOLTAGE,
        PORTA_EXT_VBUS_SENSE_VOLTAGE,
        FREE_CHANNEL_1,
        PORTA_VBUS_CURRENT,
        PORTA_CC2_CURRENT,
        PORTA_CC1_CURRENT,
        PortB_VBUS_VOLTAGE,
        PortB_CC2_VOLTAGE,
        PortB_CC1_VOLTAGE,
        PORTB_EXT_VBUS_SENSE_VOLTAGE,
        PORTA_FUNC_OUT,
        PORTA_D_PLUS,
        PORTA_D_MINUS,
        PORTA_D_PLUS_CURRENT,
        EXT_CONNECTOR,
        PORTB_MA_ADC,
        FREE_ADC_1,
        FREE_ADC_2,
        FREE_ADC_3
    }
}
