/*
 * Holds the module's process-wide settings and run state as static fields of the partial
 * ModuleHelper class. This includes detected hardware and device types per port, loaded VIF and
 * GetCaps data, selected MOIs and test case lists, report metadata and paths, and numeric limits
 * for signal checks. No field has logic of its own; each starts at its initializer or its type
 * default and keeps whatever was last written, across test runs, until something resets it. Public
 * fields can be read or overwritten anywhere in the program, private ones only by ModuleHelper
 * members. Initializers run once when the type is first used, in textual order within this file,
 * and none of the fields or their List and Dictionary instances are synchronized.
 */
using AppFrameWork;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using BeltaRex;
using SelvaDex;
using MigraDocCore.DocumentObjectModel.Tables;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using static SelvaDex.DPEnum.Enums;
using DPEnum = SelvaDex.DPEnum;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Defaults to true, unlike most flags here, so the C2 alert behaviour it gates starts
        /// switched on until something clears it.
        /// </summary>
        public static bool showAlertInfoC2 = true;
        //Only for Qc
        public static bool IsJsonExportEnabled = false;
        /// <summary>
        /// Both export flags start false and are independent of each other, so JSON and CSV output
        /// can be enabled separately or together.
        /// </summary>
        public static bool IsCSVExportEnabled = false;

        public static bool IsVbusSenseEnable = false;

        //BIST
        //To store the value containing in every VIF file to save in named html
        public static Dictionary<string, string> VifFileInfo = new Dictionary<string, string>();

        /// <summary>
        /// Starts at the USB PD 3.0 controller self test, the same value PresentExecuTestEnum
        /// starts with, so before any selection both refer to the self test.
        /// </summary>
        public static TestCaseHelper.ComplianceTestEnum appMode = TestCaseHelper.ComplianceTestEnum.USB_PD_Revision_3_0_ControllerSelfTest;
        /// <summary>
        /// Empty string rather than null, like BoardInform, so the two can be compared without a
        /// null check and compare equal before either is set.
        /// </summary>
        public static string Previous_BoardInform = "";
        /// <summary>
        /// This variable is to handle Disable and Enable C2 INterface option during C2 IP address checking
        /// </summary>
        public static int TestCable_Index_DisableTstr_IR = 1;
        /// <summary>
        /// Plain integer starting at 2 with no bounds check here, so it must match a real panel
        /// position wherever it is used as an index.
        /// </summary>
        public static int RemoteCmd_PanelIndex = 2;

        /// <summary>
        /// Keyed by string with the default comparer, so lookups are case-sensitive and ordinal;
        /// Add with an existing key throws, while the indexer overwrites.
        /// </summary>
        public static Dictionary<string, AppFrameWork.AppProperty> m_Properties = new Dictionary<string, AppFrameWork.AppProperty>();

        /// <summary>
        /// For PPS-CL Runtime
        /// </summary>
        public static List<USB_PDModule.SourcePowerTests.PPS_CL_Configuration> PDOConfiguration = null;

        /// <summary>
        /// CUSTOM MODE FOR EVNENOR
        /// </summary>
        public static bool EnCustomMode_Evnenor = false;
        /// <summary>
        /// Separate from the IsDemo flag further down; the two are not linked, so setting one
        /// leaves the other unchanged.
        /// </summary>
        public static bool IsDemoMode = false;
        /// <summary>
        /// The literal 10E-09 is 10 × 10^-9, i.e. 1.0e-8, so a raw count of 1000 scales to 1.0e-5.
        /// </summary>
        public static double TimeStampMultiplier = 10E-09;
        /// <summary>
        /// The file-loaded and device-loaded states are tracked by separate flags, both false at
        /// start, so either can be true without the other.
        /// </summary>
        public static bool VI_FileLoaded = false;
        public static bool VI_DeviceLoaded = false;

        /// <summary>
        /// Using for PPS CV2CV Test Case
        /// </summary>
        public static List<SelvaDex.ReportHelpers.PDOTransition> PDOTransCollec = null;
        /// <summary>
        /// For Scaling Source Caps based on Sink Req
        /// </summary>
        public static bool UpdateSnkCap = false;
        /// <summary>
        /// One presence flag per port, both starting false, so port 2 can be marked present without
        /// port 1.
        /// </summary>
        public static bool Port_1_Elaod_Present = false;
        public static bool Port_2_Elaod_Present = false;

        public static bool Noise_Board_Present = false;

        /// <summary>
        /// InfoString and InfoDescSpt are fixed report notices marking results as informational
        /// only, while InfoDescIEC marks them as counted toward the IEC certification.
        /// </summary>
        public static string InfoString = "All the test results in this report are Informational only cannot be considered for certification";
        public static string InfoDescSpt = "The Source Power Tests results mentioned in this report are for informational purposes and cannot be used for certification";
        /// <summary>
        /// Built once at type initialization from the description of
        /// MoiCertification.IEC_Certification, so the description text is frozen into the string at
        /// that point.
        /// </summary>
        public static string InfoDescIEC = "All the test results in this report are considered for " + EnumHelper.GetEnumDescription(AppFrameWork.MoiCertification.IEC_Certification);

        //For Report Generation
        public static string AppName = AppFrameWork.FWAppObj.FWHost.AppReadmode == AppFrameWork.AppRegReadMode.TestCasesHeaderInsitution ? AppFrameWork.FWAppObj.FWHost.TestReportHeaderName : ("Northwind-USB-PD Compliance Test Solution");
        /// <summary>
        /// Spec versions are held as display strings rather than numbers, so they can carry text
        /// such as a month and are not meant for numeric comparison.
        /// </summary>
        public static string USBPDSpecVersion = "Rev3.2 Ver1.2";
        public static string USBTypeCSpecVersion = "v2.3 Oct-2023";
        public static string DPAM_VIF_Version = "2.0.1";

        /// <summary>
        /// This and the other version strings below start empty, so an empty value means no version
        /// has been stored yet.
        /// </summary>
        public static string FWversionObt = "";
        public static Build_Purpose SW_BuildPurpose = Build_Purpose.NORMAL;

        /// <summary>
        /// Per-port minimums held as doubles, both 9.4 by default, and each can be changed
        /// independently of the other.
        /// </summary>
        public static double TBT_MinEloadversion_Port1 = 9.4;
        public static double TBT_MinEloadversion_Port2 = 9.4;

        public static string EloadversionObt = "";


        public static string PPSFWVersionObt = "";
        public static string pcXFWVersionObt = "";

        /// <summary>
        /// Path fields start empty rather than null; Path.Combine with an empty segment returns the
        /// other segment, so combining before a path is set yields a relative path.
        /// </summary>
        public static string DirSignalPath = "";
        /// <summary>
        /// Path.Combine with a single argument returns it unchanged, so this is the relative path
        /// Backup\ with a trailing separator, resolved against the process's current directory when
        /// used.
        /// </summary>
        public static string DirSignalPathBackup = Path.Combine("Backup\\");
        public static string DirDebugFilePath = "";
        public static string CurrentReportFilePath = "";
        public static string calibrationDue = "Calibration";


        /// <summary>
        /// Private, so only ModuleHelper members can change it; it is separate from the public
        /// DUTType_P1, DUTType_P2 and DUTType_LastRun fields.
        /// </summary>
        private static USBPDDeviceType dUTType = USBPDDeviceType.Unknown;
        public static bool IsAssertionsAdd = false;

        /// <summary>
        /// Width and height of 600 by 400 give a 3:2 aspect ratio; changing one alone changes that
        /// ratio.
        /// </summary>
        public static int EYE_DIAG_WIDTH = 600;
        public static int EYE_DIAG_HEIGHT = 400;
        /// <summary>
        /// The step sizes of 50 mV, 10 mA and 250 mW match the USB PD power data object units; for
        /// example, 100 steps of 50 mV is 5000 mV.
        /// </summary>
        public static int VOLT_MultInt_mV = 50;
        public static int CURR_MultInt_mA = 10;
        public static int POWER_MultInt_mW = 250;


        //Functional testcase type specific controllers available
        public static bool IsPD3FrSwapBoardConnected = false;
        /// <summary>
        /// Two independent board flags, one per FR swap board type, so both may be true at once.
        /// </summary>
        public static bool IsPDMFrSwapBoardConnected = false;

        //Frs

        public static List<AppFrameWork.PDAppMode> SelectedMOI = new List<PDAppMode>();
        /// <summary>
        /// SelectedMOI and ListMOIFilePath are separate lists; nothing here keeps them the same
        /// length or in matching order.
        /// </summary>
        public static List<string> ListMOIFilePath = new List<string>();

        #region File Header Time Date
        /// <summary>
        /// Time and date are plain strings starting empty, so their format is whatever the code
        /// that sets them writes.
        /// </summary>
        public static string Present_Time = "";
        public static string Present_Date = "";
        #endregion
        public static string ReturnActualValue = "";

        //// For Displaying Test Case Running Timing Statastics
        public static List<TestCaseHelper.TestTimeDetails> TestCaseTiming = new List<TestCaseHelper.TestTimeDetails>();


        // for enabling report
        //TempReportFolder_TEPS Addon
        public static string TestCaseStartTime = "";
        /// <summary>
        /// Start and stop times are stored as strings, so computing a duration requires parsing
        /// them back; dTestStartExeTime and dTestStopExeTime hold DateTime values instead.
        /// </summary>
        public static string TestCaseStopTime = "";
        public static string Path_TestCaseDebugger = "";
        public static string TempReportFolder = "";

        //CHINA DPM
        public static AppFrameWork.TBTDeviceType TbtDevicetyp = TBTDeviceType.Unknown;
        /// <summary>
        /// Has no initializer, so it starts at the PortCount member whose value is zero, the enum
        /// default.
        /// </summary>
        public static AppFrameWork.PortCount TbtPortNo;

        /// <summary>
        /// Port counts of the device chip, as compared with TbtPortNo.
        /// </summary>
        public static class DeviceChipType
        {
            /// <summary>
            /// A const, so its value is copied into each caller at compile time; changing it
            /// requires those callers to be rebuilt.
            /// </summary>
            public const AppFrameWork.PortCount DualPort = AppFrameWork.PortCount.Two_Port;
        }

        //Source Power Test - DSX320 Power Input
        public static bool SPTPowerInputReset = false;
        public static AppFrameWork.TBTPoweredtype TbtpwredType = TBTPoweredtype.Unknown;
        public static TBT.TBTTetheredType tbttetheredtyp = TBT.TBTTetheredType.Unknown;

        /// <summary>
        /// P_TBT_StressTiming and TBT_StressTiming are separate values, both starting at 0, and the
        /// Port A and Port B flags are repeated below under a TBT_ prefix; the two sets are not
        /// linked.
        /// </summary>
        public static int P_TBT_StressTiming = 0;

        public static bool EnableCapMismatchPortA = false;
        public static bool EnableGivebackflagPortA = false;
        public static bool EnableCapMismatchPortB = false;
        public static bool EnableGivebackflagPortB = false;

        public static int TBT_StressTiming = 0;

        /// <summary>
        /// Defaults to 5, the only non-zero TBT timing value among these fields.
        /// </summary>
        public static int TBT_EloadDuration = 5;
        public static bool TBT_EnableCapMismatchPortA = false;
        public static bool TBT_EnableGivebackflagPortA = false;
        public static bool TBT_EnableCapMismatchPortB = false;
        public static bool TBT_EnableGivebackflagPortB = false;

        //CHINA DPM
        public static AppFrameWork.TBTVersion TBT_Version = TBTVersion.Undefined;

        //Store the IP address against controller Id
        public static Dictionary<int, string> IpAddsStore = new Dictionary<int, string>();

        //Store the IP address against controller Id
        public static Dictionary<int, TesterConnectionSetupInfo> TstConnectionSetupInfostore = new Dictionary<int, TesterConnectionSetupInfo>();


        #region Enable Multimeter in reporting
        public static bool IsDmmEnable = false;
        public static bool IsDMMManualMeasurement = false;
        public static string TBT_DmmManufacturer = "";
        public static string TBT_DmmModel = "";
        #endregion

        #region USBPD Functional Test
        public static AppFrameWork.ChargingType usbPDFun_ChargingType = ChargingType.None;
        public static AppFrameWork.TestChargerType usbPDFun_testChargerType = TestChargerType.None;
        /// <summary>
        /// Declared nullable but initialized to 0, so null only appears if a caller assigns it;
        /// readers have to handle both null and 0.
        /// </summary>
        public static int? usbPDFun_TimeDuration = 0;
        public static int? usbPDFun_CurntThreshold = 0;
        public static double? usbPDFun_socLimit = 0;
        public static int? usbPDFun_tempLimit = 0;
        #endregion

        #region CB Link Tests Support
        public static bool CB_Is_FLIR_Connected = false;
        public static bool CB_Is_FRSwap_Connected = false;
        #endregion

        #region USBPD EPR FW Validation Support
        /// <summary>
        /// Four separate lists cover source and sink for each of Port A and Port B; each starts
        /// empty rather than null, so enumerating before any PDO is added yields nothing.
        /// </summary>
        public static List<TestCaseHelper.PsTestSelection> SourcePDOs_PortA = new List<TestCaseHelper.PsTestSelection>();
        public static List<TestCaseHelper.PsTestSelection> SinkPDOs_PortA = new List<TestCaseHelper.PsTestSelection>();
        public static List<TestCaseHelper.PsTestSelection> SourcePDOs_PortB = new List<TestCaseHelper.PsTestSelection>();
        public static List<TestCaseHelper.PsTestSelection> SinkPDOs_PortB = new List<TestCaseHelper.PsTestSelection>();
        #endregion

        #region C2 - TBT - Pulldown Implementation
        /// <summary>
        /// Per-port measurement lists; objporttbtDatalst and objporttbtDatalst_Flip are lists of
        /// lists, and nothing here ties their inner lists to the Port A and Port B lists.
        /// </summary>
        public static List<USB_PDModule.TBT.TbtMeasurementsUpdate> objportAdatalst = new List<TBT.TbtMeasurementsUpdate>();
        public static List<USB_PDModule.TBT.TbtMeasurementsUpdate> objportBdatalst = new List<TBT.TbtMeasurementsUpdate>();
        public static List<List<USB_PDModule.TBT.TbtMeasurementsUpdate>> objporttbtDatalst = new List<List<TBT.TbtMeasurementsUpdate>>();
        public static List<List<USB_PDModule.TBT.TbtMeasurementsUpdate>> objporttbtDatalst_Flip = new List<List<TBT.TbtMeasurementsUpdate>>();
        #endregion

        #region

        /// <summary>
        /// Holds individual test results; group results are kept separately in ComplTestGrpList
        /// further down.
        /// </summary>
        public static List<TestCaseHelper.PDTestResult> ComplTestList = new List<TestCaseHelper.PDTestResult>();
        #endregion

        #region QC Legacy Variables
        /// <summary>
        /// Starts at PortCount.NONE explicitly, unlike TbtPortNo, which relies on the enum default.
        /// </summary>
        public static AppFrameWork.PortCount QcLegPortCount = PortCount.NONE;
        /// <summary>
        /// To Map the DUT type is QC/PD for Routing the Test cases
        /// </summary>
        public static AppFrameWork.QCLegacy_DUT_Type QCDutType = QCLegacy_DUT_Type.USBPD;
        /// <summary>
        /// Device Input selection - Single QC controller or USBPD controller
        /// </summary>
        public static AppFrameWork.QCDUTtype QCDeviceType = AppFrameWork.QCDUTtype.None;
        public static AppFrameWork.QCDUTSuppots QCDeviceSupports = AppFrameWork.QCDUTSuppots.None;

        /// <summary>
        /// Default QC current ratings are 3.0, 3.0, 2.25 and 0.0 for the 5, 9, 12 and 20 V levels;
        /// the 20 V value of 0.0 pairs with IsUUTsupports20V starting false.
        /// </summary>
        public static double dQCratedCrnt5V = 3.0;
        public static double dQCratedCrnt9V = 3.0;
        public static double dQCratedCrnt12V = 2.25;
        public static double dQCratedCrnt20V = 0.0;
        public static double dQCratedPwr = 18.0;

        public static double dTypeAIRdrop = 0.22;

        public static bool IsUUTsupports20V = false;
        public static bool IsQCCapsave = true;
        public static QCconnectorType QCconnector = QCconnectorType.C;

        /// <summary>
        /// A double defaulting to 9.0, held apart from the QC rated values above.
        /// </summary>
        public static double SupplyTypeInput_Qc = 9.0;
        public static QCConnectorTypeCableType QCConnectorCableType = QCConnectorTypeCableType.NORMAL;

        #endregion

        #region PD1 PD2 3.0 handle
        public static PD2NoiseType NoiseType = PD2NoiseType.N_700mV_PD3p0;
        /// <summary>
        /// The PD2 and PD3 VCONN values both default to 5.75, while the det value is lower at 5.40.
        /// </summary>
        public static double dVCONNVolt_pd2 = 5.75;
        public static double dVCONNVolt_pd3 = 5.75;
        public static double dVCONNVolt_det = 5.40;
        #endregion

        #region EPR MOI PDM Variables
        //PDM Set up noise types
        public static PD2NoiseType NoiseTypePDM = PD2NoiseType.N_700mV_PD3p0;
        /// <summary>
        /// PDMFWImpleConfig and NewAPIChanges default to true, so the paths they gate are active
        /// unless a caller clears them.
        /// </summary>
        public static bool PDMFWImpleConfig = true;
        public static bool NewAPIChanges = true;
        #endregion

        #region FUNCTIONAL MOI RELATED VARS
        public static bool P_Func_EnableHSValidation = false;

        /// <summary>
        /// Functional test case the data-line settings are worked out for.
        /// </summary>
        public static TestCaseHelper.ComplianceTestEnum P_Func_TestCase;

        public static bool P_Func_IsValidationAutomated = false;
        public static string P_Func_ServerURL = "";

        public static bool P_Func_IsBatteryConnected = false;
        public static bool P_Func_IsFrSwapPowerBoard = false;
        /// <summary>
        /// Port counts are Int32 with one Type-C port by default; the Micro-B count starts at -1,
        /// which is below any real count and so cannot be mistaken for one.
        /// </summary>
        public static Int32 P_Func_NoofType_C_Port = 1;
        public static Int32 P_Func_NoofMicro_B_Port = -1;
        public static bool P_Func_isConnectedHub = false;

        #region QC 4.0 Variable
        public static QC4DUTTypeEnum P_QC4_DUTType = QC4DUTTypeEnum.QC4p0;
        public static int RoomTemp_QC4 = 24;
        public static BC_1_2_SecondaryDetectionEnum P_BC_1_2_secondaryDetection = BC_1_2_SecondaryDetectionEnum.NONE;
        public static double P_BC_Max_Current = 0.0;
        #endregion

        #region PDM Implementation
        public static PDM_CableEnd pdmCable = PDM_CableEnd.Receptacle;
        #endregion
        #endregion

        #region RunTime EPR Device Indentification
        //For MOI Enabled in RunTime - EPR Check
        public static bool isEPRFixtureConnected = false;
        /// <summary>
        /// These run-time selection flags all start false. Nothing here keeps them consistent:
        /// EPRTestCaseSelected and NonEPRTestCaseSelected can both be true, and onlyEPR is stored
        /// separately rather than derived from them.
        /// </summary>
        public static bool otherMoiCanExecute = false;
        public static bool NonEPRTestCaseSelected = false;
        public static bool EPRTestCaseSelected = false;
        public static bool IsPDMSelected = false;
        public static bool onlyEPR = false;

        #endregion

        #region DP Alt Mode
        public static AppFrameWork.DPAltModeDeviceType DpDeviceType = DPAltModeDeviceType.DFP_d;
        public static AppFrameWork.DPALtModeDeviceCaps DPDeviceCaps = DPALtModeDeviceCaps.Sink_Only;
        public static AppFrameWork.DPAltModeSinkType DPSinkType = DPAltModeSinkType.Simulated_Sink_V1p0;
        #endregion
        #region Halo
        /// <summary>
        /// The C2 address and port are strings starting empty and are not validated here;
        /// IpConfigType defaults to Static.
        /// </summary>
        public static string C2IpAddress = "";
        public static IPConfigType IpConfigType = IPConfigType.Static;
        public static string C2PortNumber = "";
        public static string C2TesterStatus = "";

        #endregion
        #region TEPS
        /// <summary>
        /// Port 1 and port 2 settings mirror each other field for field, except for the default
        /// test cable: TYPE_C_1_1 on port 1 and TYPE_C_1_0 on port 2.
        /// </summary>
        public static AppFrameWork.DeviceTypeInput PortInfoSource_P1 = DeviceTypeInput.TESTER_DETECTED;
        public static AppFrameWork.TestCable TestCable_P1 = TestCable.TYPE_C_1_1;
        public static USBPDDeviceType DUTType_P1 = USBPDDeviceType.Unknown;

        public static string VIFFilePath_P1 = "";

        public static Type_C_State_Machine TypeCStateMachine_P1 = Type_C_State_Machine.Unknown;
        public static AppFrameWork.DeviceTypeInput PortInfoSource_P2 = DeviceTypeInput.TESTER_DETECTED;
        public static AppFrameWork.TestCable TestCable_P2 = TestCable.TYPE_C_1_0;
        public static USBPDDeviceType DUTType_P2 = USBPDDeviceType.Unknown;
        public static string VIFFilePath_P2 = "";
        public static Type_C_State_Machine TypeCStateMachine_P2 = Type_C_State_Machine.Unknown;
        #endregion

        //For Report Generation
        public static string ReportSavingPath = "";
        public static string Manufacturer = "";
        public static string ModelNumber = "";
        public static string RG_SerialNumber = "";
        public static string TestLab = "";
        public static string TestEngineer = "";
        public static string Remarks = "";

        //Device Id
        public static int DUTPort1 = 1;
        /// <summary>
        /// Both DUT port ids default to 1, so the two ports share the same id until one is changed.
        /// </summary>
        public static int DUTPort2 = 1;

        public static AppFrameWork.PortNumber ActiveExport = PortNumber.None;

        public static bool bIsTestExecutionInterrupted = false;

        public static bool bIsAllPopDisabled = false;
        public static int TC_PopUpTimer = 0;
        public static bool IsUILiveUpdate = false;
        public static bool IsRerunEnabled = false;
        //Individual Ctrlr Self Test Execution
        private static bool IsDemoLicenseValid { get; set; } = false;


        #region CTS VERSIONS

        /// <summary>
        /// Starts at MoiCertification.None, paired with an empty applicable-MOI list.
        /// </summary>
        public static AppFrameWork.MoiCertification CurrentCertification = MoiCertification.None;
        public static List<PDAppMode> ApplicableMOI_CurrentCerification = new List<PDAppMode>();
        /// <summary>
        /// Both test-case detail holders start null, so readers must check for null before using
        /// them.
        /// </summary>
        public static TestCaseHelper.TestCaseDetails TestResult_Getcaps = null;
        public static TestCaseHelper.TestCaseDetails TestResultDPAux = null;

        public static string configControllerDestPath = "";

        public static double DUTMAxPowerOffered = 0.0;
        public static List<NorveVo.AMS_validation.AMSDetailsHTMLView> AMSSequence = new List<NorveVo.AMS_validation.AMSDetailsHTMLView>();
        public static List<NorveVo.AMS_validation.AMSDetailsHTMLView> AMSSequence_ForEachTestCase = new List<NorveVo.AMS_validation.AMSDetailsHTMLView>();
        public static List<string> EquipmentList = new List<string>();

        //Serialization and De Serialization
        public static List<TestCaseHelper.PDTestGrpResult> ComplTestGrpList = new List<TestCaseHelper.PDTestGrpResult>();
        public static TestCaseHelper.ComplianceTestEnum PresentExecuTestEnum = TestCaseHelper.ComplianceTestEnum.USB_PD_Revision_3_0_ControllerSelfTest;
        public static bool UpdateBISTResult = false;
        /// <summary>
        /// The value -1 lies outside every list index, so it has to be checked before being used as
        /// an index into BIST packets.
        /// </summary>
        public static int BISTPktIndex = -1;


        //EPR Val
        public static double Limit_InterFrameGap_Min = 25E-06;
        /// <summary>
        /// Bit-rate bounds of 270000 and 330000 are 300000 ± 10%. The unit-interval bounds below
        /// are their reciprocals: 1/330000 ≈ 3.03e-6 s and 1/270000 ≈ 3.70e-6 s. Changing one pair
        /// therefore needs the other pair changed to match.
        /// </summary>
        public static double Limit_BR_Min = 270000;
        public static double Limit_BR_Max = 330000;
        public static double Limit_UI_Min = 3.03E-06;
        public static double Limit_UI_Max = 3.70E-06;
        /// <summary>
        /// Times are written in seconds: 300E-09 is 300 ns, and the inter-frame gap minimum of
        /// 25E-06 above is 25 µs.
        /// </summary>
        public static double Limit_RiseFallTime_Min = 300E-09;
        public static double Limit_Volt_Swing_Min = 1.05;
        public static double Limit_Volt_Swing_Max = 1.20;
        public static double Limit_pBitRate_Max = 0.25;

        //Simultaneous PD and HS

        public static bool IsPort_B_EN = false;
        public static string ED_SelPkt_Filename_FULL = "";

        public static string ED_SelPkt_Filename_FULL_PDM = "";
        public static List<string> Eye_All_CrossPoints = new List<string>();
        //3.2
        public static string ED_SelPkt_Filename_ONE = "";
        public static string ED_SelPkt_Filename_ZERO = "";
        //PPS 3.2 ProdCap PPS starts
        public static string FILEAPTH_ProdCap = "";
        public static string XML_FILE_PATH_COMMON = "";
        public static string XML_FILE_PATH_CABLE = "";
        public static bool Val_Cable = false;

        public static List<TestCaseHelper.PsTestSelection> Val_PowerSupply = new List<TestCaseHelper.PsTestSelection>();
        public static bool Enable_Ra = false;
        public static bool Enable_Ra_Port2 = false;
        public static bool IsFirstRun = true;
        public static bool IsReportSave = true;
        public static bool IsVIFLoaded = false;
        public static bool IsGetCapsDone = false;
        /// <summary>
        /// Held as a TestResult starting at TestResult.False rather than as a bool.
        /// </summary>
        public static TestResult IsNoiseCalibarted = TestResult.False;
        public static int RpAssetion = 0;
        public static double IrDropImp = 0.0;
        public static string BoardInform = "";

        /// <summary>
        /// SI TestCases
        /// </summary>
        public static double NOISE_REF_VOLT = -0.050;
        public static double NOISE_REF_VOLT_Gen1_NG2 = 0.240;
        public static double NOISE_REF_VOLT_Gen1_NG3 = -0.360;
        public static int NOISE_TYPE = 1;
        public static string SerialNoCtrl_0 = "";
        public static string SerialNoCtrl_1 = "";
        // For calibration purpose
        public static int NOISE_750kCOUNT = 0;
        public static int NOISE_5MCount = 0;

        /// <summary>
        /// The connect and disconnect prompts embed \n line breaks, and the leading spaces after
        /// each break are part of the text shown.
        /// </summary>
        public static string BRIVATRA_CABLE_CONNECT_MSG = "Make sure that the Northwind test cable with jumper is connected between Tester and UUT.\n" +
                                " If UUT is tethered, connect UUT directly to Tester";
        public static string BRIVATRA_CABLE_DISCONNECT_MSG = "Make sure that the Northwind test cable with jumper is disconnected between Tester and UUT.\n" +
            " Connect previously used Type-C test cable between Tester and UUT\n" +
            "Click on OK button after connecting the cable.\n" +
            " If UUT is tethered ignore this message";

        /// <summary>
        /// TesterInfoStore is a string-to-string dictionary, while _TesterInfoStore and
        /// _TesterInfoStoreCtrl_1 are per-controller lists of ControllerInfoDetails; nothing here
        /// keeps them in sync.
        /// </summary>
        public static Dictionary<string, string> TesterInfoStore = new Dictionary<string, string>();
        public static List<ControllerInfoDetails> _TesterInfoStore = new List<ControllerInfoDetails>();
        public static List<ControllerInfoDetails> _TesterInfoStoreCtrl_1 = new List<ControllerInfoDetails>();
        /// <summary>
        /// Nested dictionary whose outer key is the MOI mode and whose inner dictionary maps
        /// strings to strings. Inner dictionaries are not created here, so each must be added
        /// before its mode can be indexed, or the lookup throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<PDAppMode, Dictionary<string, string>> MOIsInfoStore = new Dictionary<PDAppMode, Dictionary<string, string>>();

        /// <summary>
        /// CC-line flip lists parallel objportAdatalst and objportBdatalst above, one per port,
        /// both starting empty.
        /// </summary>
        public static List<USB_PDModule.TBT.TbtMeasurementsUpdate> objportAdatalst_CClineFlip = new List<TBT.TbtMeasurementsUpdate>();
        public static List<USB_PDModule.TBT.TbtMeasurementsUpdate> objportBdatalst_CClineFlip = new List<TBT.TbtMeasurementsUpdate>();
        #endregion


        #region OCP
        /// <summary>
        /// Both times are set from DateTime.Now when the type initializes, so until assigned they
        /// reflect type-load time rather than a test, and their difference is near zero.
        /// </summary>
        public static DateTime dTestStartExeTime = System.DateTime.Now;
        public static DateTime dTestStopExeTime = System.DateTime.Now;

        #endregion

        public static List<string> OfflineWfmLoc = new List<string>();


        public static string EPRBeta_Rel = "Beta - Test case validation under development";

        #region ADB SESSION LOG

        /// <summary>
        /// ADB Session Log
        /// </summary>
        public static bool IsDemo = false;

        public static string strTestGrpExec_St = "";
        public static string strTestGrpExec_Sp = "";


        #endregion

        #region VIF_PATH FOR SA AND SQ

        /// <summary>
        /// VIF_PATH FOR SQ AND SA
        /// </summary>
        public static string strVIF_Path = "";

        public static string ReportFilepathHTML = "";
        public static string ReportFilepathCSV = "";
        #endregion
        #region 3.2 Updtes

        //3.2 CTS Updates
        public static Dictionary<PDAppMode, C2_CTS_Info> dictCTSInfo = new Dictionary<PDAppMode, C2_CTS_Info>();

        #endregion

        #region Main Window Sum Hex

        /// <summary>
        /// To Stare the Report Details in External location
        /// </summary>
        public static List<SavedReportMod> repotlst = new List<SavedReportMod>();
        #endregion

        #region VIF Info
        /// <summary>
        /// To Check Conncted Device VID and physically connected cable - VID
        /// </summary>
        /// 
        private static VIFInfo vIFInfo_GetCaps_Port1 = new VIFInfo();
        /// <summary>
        /// The private VIFInfo objects come in two pairs per port, one set for GetCaps and one for
        /// the VIF, so the values from each source are held apart and can be compared.
        /// </summary>
        private static VIFInfo vIFInfo_GetCaps_Port2 = new VIFInfo();

        private static VIFInfo vIFInfo_VIF_Port1 = new VIFInfo();
        private static VIFInfo vIFInfo_VIF_Port2 = new VIFInfo();
        #endregion
        #region VIFFile
        public static string VIFFileName = "";
        public static AppFrameWork.TestResultSummaryModel TestResultSummary = new AppFrameWork.TestResultSummaryModel();
        #endregion
        #region VIF Info New data Class

        /// <summary>
        /// A second set of per-port models of type VIFInfoModelNew, again split into VIF and
        /// GetCaps copies and held apart from the VIFInfo fields above.
        /// </summary>
        private static VIFInfoModelNew vifInfoPort1 = new VIFInfoModelNew();
        private static VIFInfoModelNew vifInfoPort2 = new VIFInfoModelNew();

        private static VIFInfoModelNew vifInfoPort1_GetCaps = new VIFInfoModelNew();
        private static VIFInfoModelNew vifInfoPort2_GetCaps = new VIFInfoModelNew();

        /// <summary>
        /// Four SVID lists cover device and cable for each of port 1 and port 2, all starting
        /// empty.
        /// </summary>
        private static List<PD_VI_SVIDInfo> svidList_VIFNew_P1 = new List<PD_VI_SVIDInfo>();

        private static List<PD_VI_SVIDInfo> svidList_VIFNew_P2 = new List<PD_VI_SVIDInfo>();

        private static List<PD_VI_SVIDInfo> cable_svidList_VIFNew_P1 = new List<PD_VI_SVIDInfo>();

        private static List<PD_VI_SVIDInfo> cable_svidList_VIFNew_P2 = new List<PD_VI_SVIDInfo>();

        #endregion

        #region Graph Handler

        /// <summary>
        /// Starts null, so the handler must be created before any member is called on it.
        /// </summary>
        private static BRIVATRAPlotHandler m_evsaDex = null;
        #endregion


        /// <summary>
        ///  5 port MOI configuration screen requirement storing over here
        /// </summary>
        /// 
        private static Dictionary<PortNumber, FivePortConfigRequirements> fiveportdata = new Dictionary<PortNumber, FivePortConfigRequirements>();

        public static Type_C_State_Machine DUT_Type_C_State_Machine = Type_C_State_Machine.Unknown;

        #region (TEPS)

        //Starts

        public static string ELOAD_VISA_ADDR = "";

        public static bool MFi_Lightning_Plug = false;

        // cover the channel position
        public static int EloadChannelPos = 1;
        //end

        public static bool IsEloadConnected = false;

        public static bool IECUnExpectedBehaviour = false;
        public static bool EnableControllerSelfTestPopUp = false;

        #endregion

        #region TEPS
        //****USB3.0 changes from dll****
        /// <summary>
        /// USB3.0:New variable added
        /// </summary>
        public static CommunicationPORT ActualCommunicationPORT = CommunicationPORT.PORT_C_AXIS_B1_FACING_UP;
        /// <summary>
        /// Actual and ideal communication ports share the same default, so they compare equal until
        /// one is changed.
        /// </summary>
        public static CommunicationPORT IdealCommunicationPORT = CommunicationPORT.PORT_C_AXIS_B1_FACING_UP;
        #endregion 


        // QC Legacy Message Box OKKKK
        public static List<TestCaseHelper.PDTestResult> lstQCTests = new List<TestCaseHelper.PDTestResult>();

        ///To display the read result upto 8digit
        public static int NO_DECIMAL_DIGITS = 8;

        /// <summary>
        /// These start null, unlike the empty-string paths elsewhere, so code using them must check
        /// for null first; Path.Combine, for example, throws ArgumentNullException on a null
        /// segment.
        /// </summary>
        public static string PresentDiretory = null;
        public static string PreviousDiretory = null;

        // Vconn Channel
        public static int VconnChannel = 1;


        /// <summary>
        /// Three dictionaries keyed by MOI mode hold C2 test cases, all MOI test cases and executed
        /// ones. Each value list has to be created before adding to it, and indexing a missing mode
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<PDAppMode, List<TestCaseHelper.TestCaseDetails>> C2TestCaseList = new Dictionary<PDAppMode, List<TestCaseHelper.TestCaseDetails>>();
        public static Dictionary<AppFrameWork.PDAppMode, List<TestCaseHelper.TestCaseDetails>> AllMoiTestList = new Dictionary<AppFrameWork.PDAppMode, List<TestCaseHelper.TestCaseDetails>>();
        public static Dictionary<AppFrameWork.PDAppMode, List<TestCaseHelper.TestCaseDetails>> AllMoiExecutedTestList = new Dictionary<AppFrameWork.PDAppMode, List<TestCaseHelper.TestCaseDetails>>();
        //For loading Selected MOI and TestCases
        public static List<TestCaseHelper.TestCaseDetails> TestCaseList = new List<TestCaseHelper.TestCaseDetails>();
        /// <summary>
        /// IEC lists are kept apart from the general TestCaseList; CommonVal_IEC holds
        /// CommonValTypeEn entries rather than test case details.
        /// </summary>
        public static List<TestCaseHelper.TestCaseDetails> TestCaseList_IEC = new List<TestCaseHelper.TestCaseDetails>();
        public static List<SelvaDex.CommonValTypeEn> CommonVal_IEC = new List<CommonValTypeEn>();
        public static List<TestCaseHelper.TestCaseDetails> CommonCheckTestResult_IEC = new List<TestCaseHelper.TestCaseDetails>();
        public static List<AppFrameWork.PDAppMode> Selected_AppModes = new List<AppFrameWork.PDAppMode>();


        #region RUn Time Folder Related 
        public static string Current_MOIFolder = "";

        /// <summary>
        /// Test Project Name
        /// </summary>
        public static string testProjectName = "";

        /// <summary>
        /// Project name, folder name and path are independent strings, and the last-run name is
        /// stored in its own field rather than derived from testProjectName.
        /// </summary>
        public static string TestProjectFolderName = "";
        /// <summary>
        /// Used for comparison
        /// </summary>
        public static string TestProjectName_LastRun = "";

        public static string TestProjectPath = "";

        public static string CurrentRunFolder = "";

        public static string PathUserProvided = "";

        //To check if Run already consumed
        public static bool IsVifLoaded_LastRun = false;
        /// <summary>
        /// The last-run VIF name and DUT type start empty and Unknown, so they differ from current
        /// values as soon as anything is loaded.
        /// </summary>
        public static string VIFFileName_LastRun = "";
        public static USBPDDeviceType DUTType_LastRun = USBPDDeviceType.Unknown;

        /// <summary>
        /// Run numbering starts at 1, not 0.
        /// </summary>
        public static int RunCount = 1;
        public static string RunDirectory = "";
        public static string CurrenTestCaseDirectory = "";
        #endregion

        #region GetCaps Variable
        public static string ActualGetCapsFilePath = "";
        #endregion

        #region SourcePDO sorting - PortA and PortB
        /// <summary>
        /// These start null, unlike most lists here, so callers must check for null before
        /// enumerating or adding.
        /// </summary>
        public static List<SelvaDex.PDMessage> GetCapsMessageList_PortA = null;
        public static List<SelvaDex.PDMessage> GetCapsMessageList_PortB = null;
        #endregion
        /// <summary>
        /// Framed a dictionary for read html path of the selected TestCases
        /// </summary>
        public static Dictionary<string, string> HTML_Location_SelectedTestCases = new Dictionary<string, string>();

        #region DPDebugHeader
        /// <summary>
        /// Private helper instance created at type initialization and shared by all ModuleHelper
        /// members.
        /// </summary>
        private static DP_AUX_Decode.AUXSeqVal AUXValHelper = new DP_AUX_Decode.AUXSeqVal();
        #endregion

        #region DP PHY Adjustment
        /// <summary>
        /// Sequence Index for reference
        /// </summary>
        public static int SeqIndex = 0;
        /// <summary>
        /// Defaults to PhaseIndex.Max, while SeqIndex starts at 0.
        /// </summary>
        public static DPEnum.Enums.PhaseIndex PhaseInd = DPEnum.Enums.PhaseIndex.Max;
        #endregion

    }
}
