/*
 * Provides shared static state and helper routines for the USB PD test module: firmware versions
 * read live from FWAppObj.FWHost, paths and flags set by callers, and per-port VIF models that
 * report lookups read. The EPR range checks decide which test cases may run, and the routines that
 * mark test results N/A rely on those ranges. Further routines map device types, MOIs and
 * test-case descriptions to display strings or PDAppMode values. Most methods catch every
 * exception, write it to the host debug logger and return their default value, so callers see
 * empty strings, false or Nullmode rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using AppFrameWork;
using CalibLibrary.Common;
using Flir.Atlas.Image;
using SelvaDex;
using BeltaRex;
using BeltaRex.SysData.C2SysData;
using BeltaRex.SysData.C2SysData.E_Load;
using TestCaseHelper;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        private static Host m_Host;

        private const int NUMBER_OF_HISTOGRAM_BINS = 256;

        /// <summary>
        /// Each access reads the current value from FWAppObj.FWHost. Nothing is cached here, so the
        /// result follows whatever the host reports at the moment of the call.
        /// </summary>
        public static string FWversion => FWAppObj.FWHost.FWversion;
        public static string EloadFWVersion => FWAppObj.FWHost.EloadFWVersion;
        public static string PPSFWVersion => FWAppObj.FWHost.PPSFWVersion;
        public static string pcXFWVersion => FWAppObj.FWHost.pcXVersion;





        /// <summary>
        ///This flag will define temperatureLog is Enabled or not
        /// </summary>
        public static bool IsTemperatureLog = false;


        /// <summary>
        ///This flag will define duration of temperatureLog
        /// </summary>
        public static int TemperatureLogDuration = 800;

        public static string TemperatureFileName;

        public static string DirSignalFolder;
        public static string DirSignalBackUpFolder;

        public static string CurrentReportFolder;


        public static string SavedTracePath;

        /// <summary>
        /// Dictionary that holds the Eload information read from the Controller
        /// </summary>
        public static Dictionary<int, TesterEload> TesterEloadInfo;

        /// <summary>
        /// Dictionary that holds the TBT resistance information read from the Controller
        /// </summary>
        public static Dictionary<int, List<TBT_Resistance>> TBTResistanceData;

        /// <summary>
        /// Returns the warning text only for a C2 application whose calibrated noise board revision
        /// is below 3. Every other case returns an empty string. Callers such as
        /// NoiseBoardRevCheckReport treat a non-empty result as "warning applies". For example,
        /// revision 2 yields the message with the support address appended, and revision 3 yields
        /// "".
        /// </summary>
        public static string NoiseBoardRevCheck()
        {
            string noiseBoardRevCheck = "";


            // Non-C2 application types fall into the empty else branch, so they always get the
            // empty string.
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {

                if (BeltaRex.PD_Helper.BoardCaliData.Systemdata.NoiceBoard_Revision < 3)
                {
                    noiseBoardRevCheck = "The new Power Delivery 3.1 Tests (PD Merged) test results can not be considered for certification testing, "
                        + "it is only for informational purposes. This C2 test equipment requires a system upgrade to continue "
                        + "using for the new USB PD3 Certification testing. Please contact BRIVATRA support for more details (" + FWAppObj.FWHost.SupportEmailID + ")";
                }
            }
            else
            {
            }

            return noiseBoardRevCheck;
        }

        /// <summary>
        /// Run this after the VDPWR (EPR Tab) controller has opened so that the VDPWR decoder FRAM
        /// context is rebound to the newly connected device.
        /// </summary>
        public static void SyncVDPWRDecoderFRAMWithConnectedController(string sourceTag = "ModuleHelper")
        {
            // Runs only in VDPWR_EPR read mode and does nothing in any other mode. Failures are
            // logged at Tester level and never rethrown, so a caller that opens the controller is
            // not interrupted by a resync problem.
            try
            {
                if (FWAppObj.FWHost.AppReadmode != AppRegReadMode.VDPWR_EPR)
                    return;

                var rawData = BeltaRex.PD_Helper.BoardCaliData._Rawdata;
                // A null or empty calibration buffer means no controller data to bind, so the
                // decoder keeps whatever data it held before.
                if (rawData == null || rawData.Count == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Tester,
                        $"{sourceTag} - FRAM resync skipped. Connected controller FRAM is not available.");
                    return;
                }

                // ToArray hands the decoder a new array built from the current raw calibration
                // bytes rather than the live collection.
                VDPWR2ADCDecoderManager.Instance.LoadData(rawData.ToArray());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode,
                    $"{sourceTag} - VDPWR decoder FRAM context restored from connected controller.");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Tester,
                    $"{sourceTag} - FRAM resync failed. {ex}");
            }
        }

        /// <summary>
        /// True only when the noise-board warning text is non-empty and IsPDMSelected is set. If
        /// either check throws, the exception is logged and false is returned.
        /// </summary>
        public static bool NoiseBoardRevCheckReport()
        {
            bool _retVal = false;
            try
            {
                if (NoiseBoardRevCheck() != "" && IsPDMSelected)
                {
                    _retVal = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "NoiseBoardRevCheckReport()-->>" + ex);
            }
            return _retVal;
        }



        /// <summary>
        /// The folder name starts as the declared name of the application type, becomes "C2 EPR"
        /// for GRLEValidator, and is then overridden by "VDPWR-EPR" in VDPWR_EPR read mode. The
        /// read-mode check runs second, so it wins. For example, with AppDataFolder "D:\App\" in
        /// VDPWR_EPR mode the result is "D:\App\Firmware_Files\VDPWR-EPR\". No separator is
        /// inserted, so AppDataFolder must already end with one.
        /// </summary>
        public static string FW_Location()
        {
            string path;
            string m_fw = FWAppObj.FWHost.ApplicationType.DeclaredName();
            if (FWAppObj.FWHost.ApplicationType == AppType.GRLEValidator)
            {
                m_fw = "C2 EPR";

            }

            if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR_EPR)
            {

                m_fw = "VDPWR-EPR";

            }
            path = FWAppObj.FWHost.AppDataFolder + "Firmware_Files\\" + m_fw + "\\";
            return path;
        }

        public static void PDMCheckLegacyModeFlag()
        {
            try
            {
                // PDMFWImpleConfig is set to the opposite of this property value. On an exception
                // it keeps its previous value, and only the method name is logged, not the
                // exception text.
                bool isLegacyMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Shared_PD_Spec_Revision);
                if (isLegacyMode)
                {

                    PDMFWImpleConfig = false;
                }
                else
                {
                    PDMFWImpleConfig = true;
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, System.Reflection.MethodBase.GetCurrentMethod().Name);

            }

        }

        /// <summary>
        /// SecondaryLicenseCheck compares against this value, so it should hold the current DUT
        /// type before license checks run.
        /// </summary>
        public static SelvaDex.USBPDDeviceType DUTType
        {
            get { return dUTType; }
            set { dUTType = value; }
        }

        #region Get Vconn Value and Display
        public static double Get_Vconn_Voltage(VconnVoltage dVconnVolt)
        {
            double voltage = 0.0;
            try
            {

                // Maps each Vconn setting to a fixed double: Vconn5p0 to 5.75, Vconn2p9 to 2.75,
                // Vconn3p3 to 4.25 and Vconn3p6 to 4.75. Any other enum value falls through and
                // returns 0.0.
                if (dVconnVolt == VconnVoltage.Vconn5p0)
                {
                    voltage = 5.75;
                }
                else if (dVconnVolt == VconnVoltage.Vconn2p9)
                {
                    voltage = 2.75;
                }
                else if (dVconnVolt == VconnVoltage.Vconn3p3)
                {
                    voltage = 4.25;
                }
                else if (dVconnVolt == VconnVoltage.Vconn3p6)
                {
                    voltage = 4.75;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "Get_Vconn_Voltage() -->>" + ex);
            }
            return voltage;
        }


        #endregion


        /// <summary>
        /// Returns true when the test case lies inside one of three inclusive EPR enum ranges, or
        /// when enableForNonTestCases is set, or when the case is Constant and the MOI flags allow
        /// it. The ranges depend on the declaration order of ComplianceTestEnum, so inserting
        /// members between the bounds changes the result. The ranges are checked before
        /// enableForNonTestCases, although any of them yields true.
        /// </summary>
        public static bool EnableEPRTestFlag(ComplianceTestEnum currentTestCaseEnum = ComplianceTestEnum.Constant, bool enableForNonTestCases = false)
        {
            bool retVal = false;
            try
            {
                if ((currentTestCaseEnum >= ComplianceTestEnum.E0_6100_Contract_Negotiation) && (currentTestCaseEnum <= ComplianceTestEnum.E0_6290_CR1_EPR_CFET_Ch2_RDO_BattRqstRqstSource))
                {
                    retVal = true;
                }
                else if ((currentTestCaseEnum >= ComplianceTestEnum.E0_6300_100_EPRSourceRRT_SPREntry) && (currentTestCaseEnum <= ComplianceTestEnum.E0_6440_200_EPRSourceRRT_SPREntry))
                {
                    retVal = true;
                }
                else if ((currentTestCaseEnum >= ComplianceTestEnum.E0_6450_EPR_CR1_Exit_EPR_Mode_R2_Ent) && (currentTestCaseEnum <= ComplianceTestEnum.E0_6480_EPR_CR1_Hard_reset_after_R2_Entr))
                {
                    retVal = true;
                }
                else if (enableForNonTestCases == true)
                {
                    retVal = true;
                }
                else if (currentTestCaseEnum == ComplianceTestEnum.Constant)
                {
                    // Constant (the default argument) means no specific test case. Such a call is
                    // enabled when no other MOI can execute, or when other MOIs can execute but
                    // onlyEPR is set.
                    if (otherMoiCanExecute == false)
                    {
                        retVal = true;
                    }
                    else
                    {
                        if (onlyEPR == true)
                        {
                            retVal = true;
                        }
                    }
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Tester, System.Reflection.MethodBase.GetCurrentMethod().Name + " " + ex);

            }

            // The outcome is logged outside the try block, so every call logs once, including
            // calls whose check threw and therefore returned false.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, $"Present Test case {currentTestCaseEnum.DeclaredName()} EPR Flag Status {retVal} and enableForNonTestCases {enableForNonTestCases}");

            return retVal;
        }

        /// <summary>
        /// Walks the test lists of every MOI in moiorder. Each selected test outside the EPR range
        /// is marked N/A, with one or both explanations added depending on the EPR selection and
        /// fixture flags. A single try wraps the whole walk, so an exception stops processing of
        /// the remaining tests and MOIs after it is logged.
        /// </summary>
        public static void HandleNonEPRTestCaseResult(Dictionary<int, PDAppMode> moiorder)
        {
            try
            {
                List<TestCaseDetails> moiTestCaseList = new List<TestCaseDetails>();

                foreach (var item in moiorder.Values)
                {
                    PDAppMode moi = item;
                    moiTestCaseList = ModuleHelper.AllMoiTestList[moi];

                    for (int i = 0; i < moiTestCaseList.Count; i++)
                    {
                        if (moiTestCaseList[i].IsSelected)
                        {
                            if (!CheckEPRTestCaseEnumRange(moiTestCaseList[i].TestCaseEnum))
                            {
                                moiTestCaseList[i].TestResultObject.UpdateTestResult(TestResult.N_A);
                                // The two descriptions are independent checks, so a test can
                                // receive both the EPR-selected text and the fixture text.
                                if (EPRTestCaseSelected)
                                {
                                    moiTestCaseList[i].TestResultObject.UpdateTestDesc("EPR test case is selected", -1, false);
                                }
                                if (isEPRFixtureConnected)
                                {
                                    moiTestCaseList[i].TestResultObject.UpdateTestDesc("EPR test fixture is connected, disconnect the EPR test fixture and re-run", -1, false);
                                }
                            }
                        }

                    }
                }

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "HandleNonEPRTestCaseResult -->>" + ex);
            }
        }


        public static int RerunCnt;


        public static int RerunIndex;
        /// <summary>
        ///  It Update MOI to selected MOI list based on License availability. otherwise it will disable.
        /// </summary>
        /// <param name="objLicense"></param>
        /// <returns></returns>
        public static bool UpdateMOI_BasedOn_License(C2_hardwareLicense objLicense)
        {
            bool _retVal = false;

            try
            {

                // The primary license status is computed first, then narrowed by DUT type. A demo
                // license whose demo period is no longer valid then forces false regardless of
                // both results.
                _retVal = UsbPDHelper.LicenseInfo.GetLicenseStatus(objLicense);

                _retVal = SecondaryLicenseCheck(objLicense, _retVal);


                // The ContainsKey guard keeps the indexer from being reached for a license absent
                // from LicenseList; such a license keeps the earlier result.
                if (UsbPDHelper.LicenseInfo.LicenseList.ContainsKey(objLicense))
                {
                    if (UsbPDHelper.LicenseInfo.LicenseList[objLicense].licType == LicenseType.DemoLicense && IsDemoLicenseValid == false)
                    {
                        return false;// in demo period licese is not valid or expired then return false
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "ModulHelper -->> UpdateMOI_BasedOn_License()");
                // Any exception disables the MOI by returning false.
                _retVal = false;// if license not found disable the testcase

            }
            return _retVal;
        }


        /// <summary>
        /// Only narrows a true result and never turns false into true. A null or empty
        /// applicable-DUT list leaves the result unchanged, meaning the license is not limited to
        /// particular DUTs. Otherwise the result is true only if DUTType is in the list. For
        /// example, the list {providerOnly} with DUTType consumerOnly gives false. An exception is
        /// logged and returns the value held at that point.
        /// </summary>
        private static bool SecondaryLicenseCheck(C2_hardwareLicense objLicense, bool retVal)
        {

            try
            {
                if (retVal)
                {
                    // Passing the license through dynamic makes the overload of
                    // CheckSecondaryLicenseApplicableDUT be chosen at run time from the actual
                    // argument type.
                    dynamic license = objLicense;


                    List<USBPDDeviceType> Dut = BeltaRex.PD_Helper.CheckSecondaryLicenseApplicableDUT(license);

                    if (null != Dut)//only is enabled based on  DUT specific license
                    {
                        if (Dut.Count > 0)
                        {
                            if (Dut.Contains(DUTType))
                                retVal = true;
                            else
                                retVal = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Tester, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - {ex}");

            }
            return retVal;
        }

        public static string GetSWVersion()
        {
            // Returns an empty string instead of throwing when the host object has not been
            // created.
            return FWAppObj.FWHost != null ? FWAppObj.FWHost.SWVersion : string.Empty;
        }


        #region VIF New Changes
        /// <summary>
        /// Title selection is delegated to ReportTitleRules. GetVifFieldText is passed as the
        /// callback, so any VIF field values the rules need come from the port-1 VIF model at call
        /// time.
        /// </summary>
        public static string GetReportTitle(PDAppMode moi)
        {
            return ReportTitleRules.Resolve(FWAppObj.FWHost.AppReadmode, ModuleHelper.CurrentCertification, moi, GetVifFieldText, FWAppObj.FWHost.TestReportHeaderName);
        }

        /// <summary>
        /// Same as the single-MOI overload, but resolves one title for a set of MOIs.
        /// </summary>
        public static string GetReportTitle(IEnumerable<PDAppMode> mois)
        {
            return ReportTitleRules.Resolve(FWAppObj.FWHost.AppReadmode, ModuleHelper.CurrentCertification, mois, GetVifFieldText, FWAppObj.FWHost.TestReportHeaderName);
        }

        /// <summary>
        /// Returns null in three cases: when no VIF is loaded, when the port-1 model is absent, or
        /// when fieldName does not parse as a USB_PD_Module_C2_Enums member. Otherwise it returns
        /// the static port element text from the port-1 CTS component model. Enum.TryParse here is
        /// case-sensitive and also accepts numeric text, which maps to the underlying value.
        /// </summary>
        private static string GetVifFieldText(string fieldName)
        {
            if (!IsVIFLoaded || GetVIFNewModel_P1 == null)
                return null;

            if (!Enum.TryParse(fieldName, out USB_PD_Module_C2_Enums enumValue))
                return null;

            return GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElementText(enumValue);
        }


        /// Port1 and Port 2 VIF Info Class for storing VIF Data Received from the Respective Controller
        public static VIFInfo VIFInfo_GetCaps_Port1 { get => vIFInfo_GetCaps_Port1; set => vIFInfo_GetCaps_Port1 = value; }
        public static VIFInfo VIFInfo_GetCaps_Port2 { get => vIFInfo_GetCaps_Port2; set => vIFInfo_GetCaps_Port2 = value; }
        public static VIFInfo VIFInfo_VIF_Port1 { get => vIFInfo_VIF_Port1; set => vIFInfo_VIF_Port1 = value; }
        public static VIFInfo VIFInfo_VIF_Port2 { get => vIFInfo_VIF_Port2; set => vIFInfo_VIF_Port2 = value; }

        /// <summary>
        /// Uses the port-1 VIF model, or the port-1 GetCaps model when isGetCaps is true. It
        /// returns the decoded value of the first non-component element whose Enum matches, as a
        /// string. If no element matches, it returns an empty string. If the chosen model is null,
        /// the resulting exception is logged and an empty string is returned as well.
        /// </summary>
        public static string GetReportInputValues(USB_PD_Module_C2_Enums checkEnum, bool isGetCaps = false)
        {
            string reportInputValue = "";

            try
            {
                VIFInfoModelNew vIFInfoModel = GetVIFNewModel_P1;

                if (isGetCaps == true)
                    vIFInfoModel = GetDeviceCaps_P1;


                for (int k = 0; k < vIFInfoModel.NonComponentVIFElements.Count; k++)
                {
                    if (vIFInfoModel.NonComponentVIFElements[k].Enum == checkEnum)
                    {
                        reportInputValue = vIFInfoModel.NonComponentVIFElements[k].DecodedValue.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "GetReportInputValues_FromVIF -->>" + ex);
            }
            return reportInputValue;
        }
        public static VIFInfoModelNew GetVIFNewModel_P1 { get => vifInfoPort1; set => vifInfoPort1 = value; }
        public static VIFInfoModelNew GetVIFNewModel_P2 { get => vifInfoPort2; set => vifInfoPort2 = value; }
        public static VIFInfoModelNew GetDeviceCaps_P1 { get => vifInfoPort1_GetCaps; set => vifInfoPort1_GetCaps = value; }
        public static VIFInfoModelNew GetDeviceCaps_P2 { get => vifInfoPort2_GetCaps; set => vifInfoPort2_GetCaps = value; }
        public static List<PD_VI_SVIDInfo> GetSvidList_VIFNew_P1 { get => svidList_VIFNew_P1; set => svidList_VIFNew_P1 = value; }
        public static List<PD_VI_SVIDInfo> GetSvidList_VIFNew_P2 { get => svidList_VIFNew_P2; set => svidList_VIFNew_P2 = value; }
        public static List<PD_VI_SVIDInfo> GetCableSvidList_VIFNew_P1 { get => cable_svidList_VIFNew_P1; set => cable_svidList_VIFNew_P1 = value; }
        public static List<PD_VI_SVIDInfo> GetCableSvidList_VIFNew_P2 { get => cable_svidList_VIFNew_P2; set => cable_svidList_VIFNew_P2 = value; }
        #endregion

        public static BRIVATRAPlotHandler GRLplot
        {

            get { return m_evsaDex; }

            set
            {
                m_evsaDex = value;
            }

        }

        /// <summary>
        /// Win32 import that sets the minimum and maximum working set of a process. SetLastError
        /// allows the failure code to be read through Marshal.GetLastWin32Error after the call.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        /// <summary>
        /// Win32 GetCurrentProcess returns a pseudo-handle for the calling process, which does not
        /// need to be closed.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetCurrentProcess", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetCurrentProcess();


        public static Dictionary<PortNumber, FivePortConfigRequirements> FivePortExecData { get => fiveportdata; set { fiveportdata = value; } }

        public static string DUTType_FullString(USBPDDeviceType dutType)
        {
            string dutType_str = "";
            try
            {

                // Unlisted device types return an empty string, unlike DUTType_SubString, which
                // returns "New" for them.
                switch (dutType)
                {
                    case USBPDDeviceType.providerOnly: dutType_str = "Provider Only"; break;
                    case USBPDDeviceType.consumerOnly: dutType_str = "Consumer Only"; break;
                    // forcedProvider and forcedConsumer are shown with the preferred role first,
                    // as "Provider/Consumer" and "Consumer/Provider".
                    case USBPDDeviceType.forcedProvider: dutType_str = "Provider/Consumer"; break;
                    case USBPDDeviceType.forcedConsumer: dutType_str = "Consumer/Provider"; break;
                    case USBPDDeviceType.DRP: dutType_str = "DRP"; break;
                    case USBPDDeviceType.cableOnly: dutType_str = "Cable"; break;
                    case USBPDDeviceType.altModeOnly: dutType_str = "Alt Mode Device"; break;
                    case USBPDDeviceType.TYPEC_only: dutType_str = "Type-C Only"; break;

                    default:
                        dutType_str = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "DUTType_SubString -->>" + ex);
            }
            return dutType_str;
        }

        public static string ResultSummaryString(PDAppMode MOIName)
        {
            string retVal = "";
            try
            {
                // The title is the MOI enum description. Legacy compliance additionally gets the
                // USB_PD2_and_USB3_1 certification description in parentheses. For a description
                // "D" the result is "D- Result Summary", or "D(C)- Result Summary" for legacy with
                // certification description "C"; no space is added before the hyphen. On an
                // exception the result is an empty string.
                var offset = EnumHelper.GetEnumDescription(MOIName);
                if (MOIName == PDAppMode.PD_Legacy_Compliance)
                {
                    offset = offset + "(" + EnumHelper.GetEnumDescription(AppFrameWork.MoiCertification.USB_PD2_and_USB3_1) + ")";
                }

                retVal = offset + "- Result Summary";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "ResultSummaryString -->>" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the given USBPDDeviceType enum type to a sub string
        /// </summary>
        /// <param name="dutType"></param>
        /// <returns></returns>
        public static string DUTType_SubString(USBPDDeviceType dutType)
        {
            string dutType_subStr = "";

            try
            {
                // Short codes are used as compact labels. Any device type not listed yields "New"
                // rather than an empty string.
                if (dutType == USBPDDeviceType.providerOnly) dutType_subStr = "Prov";
                else if (dutType == USBPDDeviceType.consumerOnly) dutType_subStr = "Cons";
                else if (dutType == USBPDDeviceType.forcedProvider) dutType_subStr = "ProC";
                else if (dutType == USBPDDeviceType.forcedConsumer) dutType_subStr = "ConP";
                else if (dutType == USBPDDeviceType.DRP) dutType_subStr = "DRP";
                else if (dutType == USBPDDeviceType.cableOnly) dutType_subStr = "Cab";
                else if (dutType == USBPDDeviceType.altModeOnly) dutType_subStr = "Alt";
                else if (dutType == USBPDDeviceType.TYPEC_only) dutType_subStr = "TypeC";
                else dutType_subStr = "New";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "DUTType_SubString -->>" + ex);
            }

            return dutType_subStr;
        }

        /// <summary>
        /// Converts the given MOI enum value to a sub string
        /// </summary>
        /// <param name="appmode"></param>
        /// <returns></returns>
        public static string MOI_SubString(PDAppMode appmode)
        {
            string moiStr = "";

            try
            {
                // Each if is tested independently rather than as an else-if chain. An MOI matching
                // none of them falls back to its declared enum name at the end. If an exception
                // occurs, the string set so far, possibly empty, is returned.
                if (appmode == PDAppMode.BCCompliance) moiStr = "BC_1_2";
                if (appmode == PDAppMode.MFI_Compliance) moiStr = "MFG_WWC";
                if (appmode == PDAppMode.USB_PD2_Compliance) moiStr = "PD2";
                if (appmode == PDAppMode.USB_PD3_Compliance) moiStr = "PD3";
                if (appmode == PDAppMode.UsbPDDeterministic) moiStr = "DETER";
                if (appmode == PDAppMode.DP_Compliance) moiStr = "DP_ALT";
                if (appmode == PDAppMode.USB_PD_Functional) moiStr = "FUNC";
                if (appmode == PDAppMode.Custom_OEM_Suite) moiStr = "Custom_OEM";
                if (appmode == PDAppMode.PDCompliance) moiStr = "PDMerged";
                if (appmode == PDAppMode.QCCompliance) moiStr = "QC4";
                if (appmode == PDAppMode.Qualcomm3_0_Compliance) moiStr = "QC3";
                if (appmode == PDAppMode.TBT_Compliance) moiStr = "TBT";
                if (appmode == PDAppMode.USB_PD3_SPT) moiStr = "SPT";

                if (moiStr == "") moiStr = appmode.DeclaredName();
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "ModuleHelper -->> MOI_SubString()");
            }

            return moiStr;
        }

        public static PDAppMode Identify_PDAppMode_Using_TestCase(string TestCaseDesc)
        {
            var PdappType = PDAppMode.Nullmode;
            try
            {
                // The description is converted back to its ComplianceTestEnum value, and the
                // inclusive ranges below are then tested against it. The ranges rely on the
                // declaration order of that enum.
                ComplianceTestEnum _currentTestCaseEnum = EnumHelper.GetEnumFromDescription<ComplianceTestEnum>(TestCaseDesc, false);

                #region SPT Tests
                // The ifs have no else, so every range is tested in turn. Where ranges overlap,
                // the last matching block decides the result.
                if ((_currentTestCaseEnum >= ComplianceTestEnum.E5_601__801_Scan_Code_Input)
                    && (_currentTestCaseEnum <= ComplianceTestEnum.E5_609_Exit_SPT_Mode))
                {
                    PdappType = PDAppMode.USB_PD3_SPT;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.E4_303_Hard_Reset_Initiate_in_Attached_Source_AMS)
                    && (_currentTestCaseEnum <= ComplianceTestEnum.E4_339_TC1_Hard_reset_via_PR_SWAP))
                {
                    PdappType = PDAppMode.QCCompliance;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.SEC_608_ExitFromErrorRecovery_to_AttachWait_TimeStamp_ValidationSink)
                     && (_currentTestCaseEnum <= ComplianceTestEnum.SEC_610_9_N_Caps_with_TimeStamped_Sink_APDO_PPS))
                {
                    PdappType = PDAppMode.USB_PD3_Compliance;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.E3_18_Sink_HR_with_PD2DFP_PD2UFP)
                    && (_currentTestCaseEnum <= ComplianceTestEnum.E4_444_Vbus_Disconnect))
                {
                    PdappType = PDAppMode.Qualcomm3_0_Compliance;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.E2_260_DR_SWAP)
                     && (_currentTestCaseEnum <= ComplianceTestEnum.E0_314_Multiple_DataRole_Swap_UFP))
                {
                    PdappType = PDAppMode.USB_PD_Functional;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.E2_600_Vendor_Defined_Messages)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.E2_606_Object_position_test))
                {
                    PdappType = PDAppMode.DP_Compliance;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.K_200_DRP)
                     && (_currentTestCaseEnum <= ComplianceTestEnum.T_400_Multiple_Sinks_Toggle_With_Soft_Reset))
                {
                    PdappType = PDAppMode.TBT_Compliance;
                }
                if ((_currentTestCaseEnum >= ComplianceTestEnum.E0_6100_Contract_Negotiation)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.E0_6290_CR1_EPR_CFET_Ch2_RDO_BattRqstRqstSource))
                {
                    PdappType = PDAppMode.PDCompliance;
                }

                if ((_currentTestCaseEnum >= ComplianceTestEnum.Eturn_Over_VC_PD2_Self_01_1_SU)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.E_Turn_OverVC_PD2_Self_01_5_SU))
                {
                    PdappType = PDAppMode.MFI_Compliance;
                }

                if ((_currentTestCaseEnum >= ComplianceTestEnum.SNK_PDP_33W_MAX)
                    && (_currentTestCaseEnum <= ComplianceTestEnum.SNK_PDP_65W_MIN))
                {
                    PdappType = PDAppMode.Custom_OEM_Suite;
                }


                if ((_currentTestCaseEnum >= ComplianceTestEnum.ACC_EMCA_Default_Test_Vconn_On)
                  && (_currentTestCaseEnum <= ComplianceTestEnum.ACC_EMCA_Default_Test_Vconn_Off))
                {
                    PdappType = PDAppMode.BCCompliance;
                }

                if ((_currentTestCaseEnum >= ComplianceTestEnum.SNK_PDP_15W_MIN)
                 && (_currentTestCaseEnum <= ComplianceTestEnum.SNK_PDP_20W_MIN))
                {
                    PdappType = PDAppMode.USB_PD_High_Power_Testing;
                }


                if ((_currentTestCaseEnum >= ComplianceTestEnum.SNK_38_BMC_DRP_Test_with_AttachedSink)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.SRC_BMC_DRP_Test_with_AttachedSink))
                {
                    PdappType = PDAppMode.UsbPDDeterministic;
                }

                if ((_currentTestCaseEnum >= ComplianceTestEnum.PD2_Compliance_Test_Start)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.PD2_Compliance_Test_End))
                {
                    PdappType = PDAppMode.USB_PD2_Compliance;
                }

                if ((_currentTestCaseEnum >= ComplianceTestEnum.PD_Legacy_Test_Start)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.PD_Legacy_Test_End))
                {
                    PdappType = PDAppMode.PD_Legacy_Compliance;
                }

                // This is the last range tested, so a test case inside the EPR start and end
                // markers always maps to USB_PD_EPR_Compliance, whatever earlier range also
                // matched.
                if ((_currentTestCaseEnum >= ComplianceTestEnum.EPR_Compliance_Test_Start)
                   && (_currentTestCaseEnum <= ComplianceTestEnum.EPR_Compliance_Test_End))
                {
                    PdappType = PDAppMode.USB_PD_EPR_Compliance;
                }
                #endregion

            }
            catch (Exception ex)
            {
                // An exception is logged and the value assigned so far is returned, which is
                // Nullmode when no range had matched yet.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "Identify_PDAppMode_Using_TestCase -->>" + ex);
            }
            return PdappType;
        }


        /// <summary>
        /// Returns true when the DUT revision cannot be read or is Rev2, so the run can proceed.
        /// For any other known revision, it marks selected tests in the MOI's range as N/A and
        /// returns false. An exception also returns false.
        /// </summary>
        public static bool PreValidation(PDAppMode MOI)
        {

            bool retVal = false;

            try
            {
                // Reserved is only a starting value. CheckDUTRevInfo fills dutRev through the ref
                // parameter when it returns true.
                PD_Spec_Revision dutRev = PD_Spec_Revision.Reserved;

                if (CheckDUTRevInfo(ref dutRev))
                {

                    if (dutRev != PD_Spec_Revision.Rev2)
                    {

                        // For MOIs other than USB_PD3_Compliance and PDCompliance, both bounds
                        // stay Constant, so only a selected test whose enum is exactly Constant
                        // would be marked.
                        ComplianceTestEnum _startingEnumValue = ComplianceTestEnum.Constant;
                        ComplianceTestEnum _endingEnumValue = ComplianceTestEnum.Constant;

                        if (MOI == PDAppMode.USB_PD3_Compliance)
                        {

                            _startingEnumValue = ComplianceTestEnum.E0_3_GoodcrcCheckviaResetCheck;
                            _endingEnumValue = ComplianceTestEnum.E0_94_PDEXNEG14;
                        }
                        else if (MOI == PDAppMode.PDCompliance)
                        {

                            _startingEnumValue = ComplianceTestEnum.E0_6100_Contract_Negotiation;
                            _endingEnumValue = ComplianceTestEnum.E0_6290_CR1_EPR_CFET_Ch2_RDO_BattRqstRqstSource;
                        }


                        // This loop works on TestCaseList, the current test list, not on the
                        // per-MOI lists in AllMoiTestList.
                        for (int i = 0; i < TestCaseList.Count; i++)
                        {

                            TestCaseDetails _currentTestCase = TestCaseList[i];

                            if (_currentTestCase.IsSelected)
                            {
                                if (_currentTestCase.TestCaseEnum >= _startingEnumValue && _currentTestCase.TestCaseEnum <= _endingEnumValue)
                                {
                                    _currentTestCase.TestResultObject.UpdateTestResult(TestResult.N_A);
                                    // The description is set without the extra arguments used in
                                    // HandleNonEPRTestCaseResult, so the call uses
                                    // UpdateTestDesc's default parameters.
                                    _currentTestCase.TestResultObject.UpdateTestDesc($"{EnumHelper.GetEnumDescription(MOI)}  not applicable for PD2 DUT");
                                }

                            }
                        }
                    }
                    else
                    {
                        retVal = true;
                    }
                }
                else
                {
                    retVal = true;


                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode, "PreValidation-->>" + ex);
            }
            return retVal;

        }
    }
}
