/*
 * Sets up the USB-PD module's shared static state and builds the list of compliance test cases for
 * the current application mode. Initialize resets flags, file paths, VIF holders and per-mode CTS
 * info, then loads the vendor-ID and metadata JSON files in their own try blocks, so a failure in
 * one does not stop the next. GetProtocolTests reads FWAppObj.FWHost.AppdModePD, checks the
 * license for that mode, and passes a range of ComplianceTestEnum values through a per-family
 * GetTestCaseDetails_* factory to collect the results. The TBT and Robustness helpers and
 * PDMerged_TestCaseDetails are factories of the same kind. Each method catches exceptions and
 * writes them to the debug logger instead of throwing.
 */
using System;
using System.Windows.Forms;
using AppFrameWork;
using System.IO;
using BeltaRex;
using SelvaDex;
using Newtonsoft.Json;
using BeltaRex.SysData.C2SysData;
using BeltaRex.SysData.C2SysData.E_Load;
using NorveVo;
using System.Reflection;
using Brivatra.Core.FilesManager;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Collections.Generic;
using TestCaseHelper;
using SelvaDex.ReportHelpers;
using Brivatra.Report.SignLib;
using System.Net.Http;

using System.Diagnostics.Eventing;
using Microsoft.AspNetCore.Http.Features;
using System.Windows.Media.TextFormatting;
using System.Windows;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Check DUT Revision based on MOI or Sink SCAP
        /// </summary>
        /// <param name="m_DUTSpecRev"></param>
        /// <returns></returns>
        private static bool CheckDUTRevInfo(ref PD_Spec_Revision m_DUTSpecRev)
        {
            // Starts true, and only the branch with neither a loaded VIF nor finished GetCaps sets
            // it false. The catch block logs without touching this flag, so after an exception the
            // method still returns true, and m_DUTSpecRev keeps the caller's value unless the
            // assignment had already run.
            bool isSuccess = true;
            try
            {
                // A loaded VIF takes priority. The port-1 GetCaps data is read only when no VIF is
                // loaded, so with both available the VIF value wins.
                if (IsVIFLoaded)
                {
                    // The integer value of the port-1 static eSpecRev element is cast straight to
                    // PD_Spec_Revision. A C# enum cast does no range check, so a number with no
                    // named member still becomes an enum value.
                    int m_SpecValue = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.eSpecRev).Value;
                    m_DUTSpecRev = (PD_Spec_Revision)m_SpecValue;

                }
                else if (IsGetCapsDone)
                {
                    // The same cast, applied to the PD_SPECIFICATION_REVISION field of the port-1
                    // GetCaps VIFInfo.
                    int m_SpecValue = VIFInfo_GetCaps_Port1.GetVIFValueFromElement(PDVendorInfoFields.PD_SPECIFICATION_REVISION).VIFSpecValue;
                    m_DUTSpecRev = (PD_Spec_Revision)m_SpecValue;
                }
                else
                {
                    isSuccess = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg, $"CheckDUTRevInfo -->>{ex}");
            }
            return isSuccess;
        }

        /// <summary>
        /// Resets the module for a new session in three stages: the main state block, the vendor-ID
        /// file and the metadata file. Each stage has its own try block, so a failure in one still
        /// lets the later stages run. A throw part way through the main block leaves every field
        /// after the throwing line with its old value.
        /// </summary>
        public static void Initialize(Host host)
        {
            try
            {
                host.RTDataManager.Initialize();
                PDOTransCollec = new List<PDOTransition>();
                Enable_Ra_Port2 = true;
                Enable_Ra = true;
                // The host is stored in the shared static field here. Both catch blocks below and
                // the other methods in this file log through m_Host.
                m_Host = host;
                UpdateSnkCap = false;
                // The mode is set to none before GetProtocolTests runs a few lines below. That
                // call therefore takes its else branch during Initialize: TestCaseList becomes an
                // empty list and ComplTestGrpList is cleared.
                FWAppObj.FWHost.AppdModePD = PDAppMode.eAppmodeNone;
                DUTType = SelvaDex.USBPDDeviceType.USBPD3dot0;
                #region AppData Folder Report
                // Paths are joined by plain string concatenation, so AppDataFolder needs its
                // trailing separator. For example, "C:\Data\" gives "C:\Data\SignalFiles\" for the
                // signal folder.
                TempReportFolder = m_Host.AppDataFolder;
                DirSignalPath = m_Host.AppDataFolder + @"SignalFiles\";
                DirDebugFilePath = m_Host.AppDataFolder + @"AppData\DebugLogger.log";
                // Called with a single-space argument at this point in start-up, after the folder
                // paths are set.
                MemoryUsageInfo(" ");
                #endregion

                // Report paths are cleared, so no report file from an earlier session carries
                // over.
                ReportFilepathHTML = "";
                ReportFilepathCSV = "";


                // Four fresh VIFInfo holders, one for each source (GetCaps or VIF) and port.
                // CheckDUTRevInfo reads the two port-1 holders.
                VIFInfo_GetCaps_Port1 = new VIFInfo();
                VIFInfo_GetCaps_Port2 = new VIFInfo();
                VIFInfo_VIF_Port1 = new VIFInfo();
                VIFInfo_VIF_Port2 = new VIFInfo();
                // These flags and the BIST packet index of -1 reset the per-session run and BIST
                // state each time Initialize is called.
                IsFirstRun = true;

                UpdateBISTResult = false;
                BISTPktIndex = -1;
                // Fixed output file names for the eye-diagram images. They are overwritten in
                // place instead of being given unique names.
                ED_SelPkt_Filename_ZERO = m_Host.AppDataFolder + @"\AppData\EyeDiagram_ZeroMask_SelectedPacket.jpg";
                ED_SelPkt_Filename_ONE = m_Host.AppDataFolder + @"\AppData\EyeDiagram_OneMask_SelectedPacket.jpg";
                ED_SelPkt_Filename_FULL = m_Host.AppDataFolder + @"\AppData\EyeDiagram_BIST_AllBits.jpg";
                ED_SelPkt_Filename_FULL_PDM = m_Host.AppDataFolder + @"\AppData\PDM_EyeDiagram_BIST_AllBits.jpg";

                FILEAPTH_ProdCap = m_Host.AppDataFolder + "USB-PD" + " " + @"Product Capability.xml";

                // The common and cable test-list XML files sit side by side in AppDataFolder and
                // differ only by the "_Cable" suffix.
                XML_FILE_PATH_COMMON = FWAppObj.FWHost.AppDataFolder + @"\" + "USBPDTestList" + ".xml";
                XML_FILE_PATH_CABLE = FWAppObj.FWHost.AppDataFolder + @"\" + "USBPDTestList" + "_Cable" + ".xml";
                Val_PowerSupply = new List<PsTestSelection>();
                Val_Cable = false;
                //To Initialize Test List
                TestCaseList = GetProtocolTests();
                // Cleared before refilling so that calling Initialize again does not throw on
                // duplicate keys.
                dictCTSInfo.Clear();
                // Gives one C2_CTS_Info to each real mode. Paramterization and eAppmodeNone get no
                // entry, so code that looks up those two modes will find no key.
                foreach (PDAppMode pDAppMode in Enum.GetValues(typeof(PDAppMode)))
                {
                    // Aliased members come back from GetValues once per name: the key is added once.
                    if (pDAppMode != PDAppMode.Paramterization && pDAppMode != PDAppMode.eAppmodeNone && !dictCTSInfo.ContainsKey(pDAppMode))
                        dictCTSInfo.Add(pDAppMode, new C2_CTS_Info(pDAppMode));
                }

                // Created only when missing, so a second Initialize keeps the existing plot
                // handler and whatever it holds.
                if (m_evsaDex == null)
                {
                    m_evsaDex = new BRIVATRAPlotHandler();
                }

                string version = m_Host.AppVersion;
                // Reset to a new record on each Initialize. It is built from the
                // USB_3_1_HOST_SSUsb_Test_11 member and its enum description, with no group and a
                // default SupportedDevice.
                TestResult_Getcaps = new TestCaseDetails(ComplianceTestEnum.USB_3_1_HOST_SSUsb_Test_11, EnumHelper.GetEnumDescription(ComplianceTestEnum.USB_3_1_HOST_SSUsb_Test_11), TestGroup.eNoGroup, new SupportedDevice(), "", false);
                // Both dictionaries are replaced rather than cleared, so any reference held
                // elsewhere to the old instance no longer sees module updates.
                TBTResistanceData = new Dictionary<int, List<TBT_Resistance>>();
                TesterEloadInfo = new Dictionary<int, TesterEload>();


                // Holds the same path as DirSignalPath, but it is built from FWAppObj.FWHost, not
                // from m_Host.
                DirSignalFolder = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\";
                DirSignalBackUpFolder = DirSignalFolder + @"Backup";
                CurrentReportFolder = FWAppObj.FWHost.AppDataFolder + @"Report\CurrentReport";

                CurrentReportFilePath = "";

                SavedTracePath = FWAppObj.FWHost.AppDataFolder + @"SavedTraces";
               
            }
            catch (Exception e)
            {
                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg,
                    "USBPD : ModuleHelper : Initialize() : Critical log", e);
            }

            
            #region Vendor ID loading
            try
            {
                // Both lists are emptied first. If usbIF.JSON is absent, the two lists stay empty
                // for the session.
                SelvaDex.UsbPDHelper.VendorList.Clear();
                SelvaDex.UsbPDHelper.VIDlist.Clear();
                var initFilePath = FWAppObj.FWHost.AppDataFolder + $@"usbIF.JSON";
                if (File.Exists(initFilePath))
                {
                    string data = File.ReadAllText(initFilePath);
                    // VIDlist is replaced outright by the parsed file, a list of string-to-string
                    // maps. VendorList is only cleared in this block and is never refilled.
                    SelvaDex.UsbPDHelper.VIDlist = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(data);
                }
            }
            catch (Exception e)
            {
                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg,
                    "USBPD : ModuleHelper : Initialize() : Read Vendor ID file : ", e);
            }
            #endregion
            #region Meta Data
            try
            {
                // Reads from a fixed absolute location. When the file is missing, metaDataEle is
                // not cleared and keeps whatever it held before.
                var path = Path.Combine(@"E:\Git\C2Web\USBPDModule\SampleModule\Resources", "metadata.json");
                if (File.Exists(path))
                {
                    string data = File.ReadAllText(path);
                    // The deserialized list goes through ToList, so metaDataEle receives its own
                    // list instance.
                    SelvaDex.UsbPDHelper.metaDataEle= JsonConvert.DeserializeObject<List<SelvaDex.MetaDataElements>>(data).ToList();
                }
            }
            catch (Exception e)
            {
                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg,
                    "USBPD : ModuleHelper : Initialize() : Read Meta Data file : ", e);
            }
            #endregion
        }

        /// <summary>
        /// Returns a new list on each call, built for the mode read from
        /// FWAppObj.FWHost.AppdModePD. Modes outside the accepted set get an empty list, and
        /// ComplTestGrpList is cleared as well. After an exception the list collected so far is
        /// returned, so a failure mid-range gives a shorter list, not an empty one.
        /// </summary>
        public static List<TestCaseDetails> GetProtocolTests()
        {
            List<TestCaseDetails> testCaseList = new List<TestCaseDetails>();
            try
            {
                // The mode is read once, so every branch below works from the same value even if
                // the host's mode changes during the build.
                var appMode = FWAppObj.FWHost.AppdModePD;
                if (appMode == PDAppMode.eType_C_Port_Controller_or_Hub || appMode == PDAppMode.eType_C_Device || appMode == PDAppMode.eType_C_Host || appMode == PDAppMode.eType_C_DRD
                    || appMode == PDAppMode.eFTS || appMode == PDAppMode.USB_3_2 || appMode == PDAppMode.eQC_4Plus || appMode == PDAppMode.eTBT
                    || appMode == PDAppMode.eDP_AltMode || appMode == PDAppMode.eCB || appMode == PDAppMode.eBC_1_2
                    || appMode == PDAppMode.MFi || appMode == PDAppMode.eQC3Plus || appMode == PDAppMode.IES || appMode == PDAppMode.eUSBPDmain || appMode == PDAppMode.USB_Type_C_Robustness_Compliance)
                {
                    testCaseList.Clear();

                    //Fill Test Cases
                    #region 
                    if (appMode == PDAppMode.eType_C_Port_Controller_or_Hub)
                    {
                        // Port controller/hub, DP Alt Mode and TBT are tested before the
                        // hardware-version check, so they build lists on any HWVer. Every later
                        // mode needs HWVer UPD1 or UPD2, or it returns an empty list. Either of
                        // two licenses enables this branch.
                        if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecPortHW) || UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdPDAdvanced))
                        {

                            //Fill Test Cases
                            for (int a = 1; a <= 37; a++)
                            {
                                // Runs the fixed range 1 to 37 through the CE factory. Values for
                                // which the factory returns null are left out.
                                TestCaseDetails TestCase = GetTestCaseDetails_CE((ComplianceTestEnum)a);
                                if (TestCase != null)
                                    testCaseList.Add(TestCase);
                            }
                            // Only this branch rebuilds the test-group structure from the list
                            // just made. The other modes leave ComplTestGrpList as it was.
                            ComplTestGrpList.Clear();
                            UpdateGrpDetails(testCaseList); // To initialize test group result structure
                        }
                    }
                    else if (appMode == PDAppMode.eDP_AltMode)
                    {
                        if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecPortHW))
                        {
                            // The loop bounds are inclusive, so the START_DP and STOP_DP markers
                            // are passed to the factory as well. They end up in the list only if
                            // the factory returns a case for them.
                            for (int a = (int)ComplianceTestEnum.START_DP; a <= (int)ComplianceTestEnum.STOP_DP; a++)
                            {
                                TestCaseDetails TestCase = GetTestCaseDetails_DpAltMode((ComplianceTestEnum)a);
                                if (TestCase != null)
                                {
                                    testCaseList.Add(TestCase);
                                }
                            }
                        }
                    }
                    else if (appMode == PDAppMode.eTBT)
                    {
                        if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTBT))
                        {
                            // Appends directly into testCaseList. Which tests are added depends on
                            // TbtDevicetyp and TbtPortNo.
                            UpdateTBTMoi_TestList(testCaseList);
                        }
                    }
                    else if (BeltaRex.PD_Controller.HWVer == BeltaRex.HardwareSelect.UPD1 || BeltaRex.PD_Controller.HWVer == BeltaRex.HardwareSelect.UPD2)
                    {
                        if (appMode == PDAppMode.eType_C_Host)
                        {
                            // Host mode accepts either the port hardware or the PD advanced
                            // license. It covers the fixed range 40 to 131, which is 92 values,
                            // through the PD3 factory.
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecPortHW) || UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdPDAdvanced))
                            {

                                //Fill Test Cases
                                for (int a = 40; a <= 131; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_PD3((ComplianceTestEnum)a);
                                    if (TestCase != null)
                                    {
                                        testCaseList.Add(TestCase);
                                    }
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eType_C_Device)
                        {
                            // Device mode covers the fixed range 134 to 140, seven values, through
                            // the SPT factory, and needs the port hardware license.
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecPortHW))
                            {
                                //Fill Test Cases
                                for (int a = 134; a <= 140; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_SPT((ComplianceTestEnum)a);
                                    testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eType_C_DRD)
                        {
                            // DRD mode covers the fixed range 143 to 250, 108 values, through the
                            // DET factory.
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecPortHW))
                            {
                                //Fill Test Cases
                                for (int a = 143; a <= 250; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_DET((ComplianceTestEnum)a);
                                    testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eCB)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdCB))
                            {
                                // Every member between START_CB and STOP_CB, the markers left out.
                                for (int a = (int)ComplianceTestEnum.START_CB + 1; a < (int)ComplianceTestEnum.STOP_CB; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_CB((ComplianceTestEnum)a);
                                    testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eQC_4Plus)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdQC4Plus))
                            {
                                // The upper bounds are written as 333 + 1 and 350 + 1, so the
                                // ranges are 316 to 333 (18 values) and 336 to 350 (15 values).
                                // The two license checks are independent, so with both licenses
                                // the second range is appended after the first.
                                for (int a = 316; a < 333 + 1; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_QC4((ComplianceTestEnum)a);
                                    testCaseList.Add(TestCase);
                                }
                            }
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.Upd49V_Compliance))
                            {
                                for (int a = 336; a < 350 + 1; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_QC4((ComplianceTestEnum)a);
                                    testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eFTS)
                        {
                            // FTS is gated by the QC3Plus parameterization license. It walks 253
                            // to 313, because the bound of 314 is exclusive.
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdQC3PlusParameterization))
                            {
                                HashSet<ComplianceTestEnum> ExcludeQC3PlusPackIdx = new HashSet<ComplianceTestEnum>() {
                                    ComplianceTestEnum.QC3_2_3_2_DPDM_Output_Voltage_1_Data_5_Data_6_11,
                                    ComplianceTestEnum.QC3_2_3_3_Response_Time_of_D_11,
                                    ComplianceTestEnum.QC3_2_3_4_Response_Time_of_DPDM_11,
                                    ComplianceTestEnum.QC3_3_3_4_CP_Output_Response_Time_11,
                                    ComplianceTestEnum.QC3_3_3_5_CN_Output_Response_Time_11,
                                };
                                for (int a = 253; a < 314; a++)
                                {
                                    // In MOI read mode the five members in the set are skipped. In
                                    // any other read mode the whole range goes to the FTS factory.
                                    if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.MOI_Read && ExcludeQC3PlusPackIdx.Contains((ComplianceTestEnum)(a)))
                                        continue;
                                    TestCaseDetails TestCase = GetTestCaseDetails_FTS((ComplianceTestEnum)(a));
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.USB_3_2)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.Upd_USB3_2))
                            {
                                // Like the other START/STOP loops, this one begins one past
                                // START_QCL and stops before STOP_QCL, so neither marker is passed
                                // to the factory.
                                for (int a = (int)ComplianceTestEnum.START_QCL + 1; a < (int)ComplianceTestEnum.STOP_QCL; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_QCL((ComplianceTestEnum)a);
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.MFi)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdMfi))
                            {
                                for (int a = (int)ComplianceTestEnum.START_MFi + 1; a < (int)ComplianceTestEnum.STOP_MFi; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_MFi((ComplianceTestEnum)(a));
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eUSBPDmain)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecPortHW))
                            {
                                // The merged PD family uses the same marker pattern under the port
                                // hardware license and keeps only the non-null results.
                                for (int a = (int)ComplianceTestEnum.START_PD_MERGED + 1; a < (int)ComplianceTestEnum.STOP_PD_MERGED; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_PDMerged((ComplianceTestEnum)(a));
                                    if (TestCase != null)
                                    {
                                        testCaseList.Add(TestCase);
                                    }
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eBC_1_2)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdBC))
                            {
                                // Every member between START_BC_1_2 and STOP_BC_1_2, the markers left out.
                                for (int a = (int)ComplianceTestEnum.START_BC_1_2 + 1; a <= (int)ComplianceTestEnum.STOP_BC_1_2 - 1; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_BC_1_2((ComplianceTestEnum)(a));
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.IES)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.IES))
                            {
                                // IES mode is gated by the IES license but walks the START_IEC to
                                // STOP_IEC markers.
                                for (int a = (int)ComplianceTestEnum.START_IEC + 1; a < (int)ComplianceTestEnum.STOP_IEC; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_IES((ComplianceTestEnum)a);
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.eQC3Plus)
                        {
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdQC3Plus))
                            {
                                for (int a = (int)ComplianceTestEnum.START_QC3Plus + 1; a < (int)ComplianceTestEnum.STOP_QC3Plus; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_QC3Plus((ComplianceTestEnum)a);
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                        else if (appMode == PDAppMode.USB_Type_C_Robustness_Compliance)
                        {
                            // Gated by the Robustness license. Test 7 inside this range also needs
                            // the sink-only license, which the factory checks.
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdUSBTypeCRobustnessCompliance))
                            {
                                // The ten Robustness members lie together, Test_1 lowest and Test_9
                                // highest (Test_10 sorts after Test_1).
                                for (int a = (int)ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_1; a < (int)ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_9 + 1; a++)
                                {
                                    TestCaseDetails TestCase = GetTestCaseDetails_Robustness_Compliance((ComplianceTestEnum)(a));
                                    if (TestCase != null)
                                        testCaseList.Add(TestCase);
                                }
                            }
                        }
                    }




                    #endregion Fill Test Cases
                }
                else
                {
                    // A mode outside the accepted set clears the group structure as well, so no
                    // groups from an earlier mode remain.
                    testCaseList.Clear();
                    ComplTestGrpList.Clear();
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg,
                    "USBPD : ModuleHelper : AddProtocolTests() : ", ex);
            }

            // Returns whatever was collected, which is empty when the license check for the mode
            // fails.
            return testCaseList;
        }


        /// <summary>
        /// Returns null for values outside the Robustness members, for values with no case, and for test 7 when
        /// the sink-only license is missing. Any case that is built also has its m_IsSupported set
        /// for the current DUT type and mode.
        /// </summary>
        private static TestCaseDetails GetTestCaseDetails_Robustness_Compliance(ComplianceTestEnum testCaseEnum)
        {
            // Stays null unless a case below builds a record.
            TestCaseDetails testCaseDetails = null;
            try
            {
                // The check compares the integer values of the members, so their order in the enum
                // decides what passes. By the ordering noted in GetProtocolTests, Test_10 falls
                // inside this range.
                if ((int)testCaseEnum >= (int)ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_1 && (int)testCaseEnum <= (int)ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_9)
                {
                    string cmDisplayName = GetTestCaseDisplayName(testCaseEnum);
                    switch (testCaseEnum)
                    {
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_1:
                            // Tests 1 to 7 share the same six-flag SupportedDevice pattern. Tests
                            // 8, 9 and 10 each use a different pattern, and
                            // CheckIfTestCaseSupported below receives it.
                            SupportedDevice _v1p3_TC1 = new SupportedDevice(false, true, false, true, false, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC1, "TC.1", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_2:
                            SupportedDevice _v1p3_TC2 = new SupportedDevice(false, true, false, true, false, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC2, "TC.2", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_3:
                            SupportedDevice _v1p3_TC3 = new SupportedDevice(false, true, false, true, false, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC3, "TC.3", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_4:
                            SupportedDevice _v1p3_TC4 = new SupportedDevice(false, true, false, true, false, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC4, "TC.4", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_5:
                            SupportedDevice _v1p3_TC5 = new SupportedDevice(false, true, false, true, false, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC5, "TC.5", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_6:
                            SupportedDevice _v1p3_TC6 = new SupportedDevice(false, true, false, true, false, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC6, "TC.6", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_7:
                            // Without the sink-only license, test 7 leaves testCaseDetails null,
                            // and GetProtocolTests then leaves it out of the list.
                            if (UpdateMOI_BasedOn_License(C2_hardwareLicense.UpdTypecSnkOnlyAppHW))
                            {
                                SupportedDevice _v1p3_TC7 = new SupportedDevice(false, true, false, true, false, true);
                                testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC7, "TC7", false);
                            }
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_8:
                            SupportedDevice _v1p3_TC8 = new SupportedDevice(true, false, false, false, false, false);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC8, "TC.8", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_9:
                            SupportedDevice _v1p3_TC9 = new SupportedDevice(false, false, false, true, true, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC9, "TC.9", false);
                            break;
                        case ComplianceTestEnum.USB_Type_C_Rev_2_3_Robustness_Compliance_Test_10:
                            SupportedDevice _v1p3_TC10 = new SupportedDevice(false, true, true, true, true, true);
                            testCaseDetails = new TestCaseDetails(testCaseEnum, cmDisplayName, TestGroup.USB_Robustness_Compliance, _v1p3_TC10, "TC.10", false);
                            break;
                        default:
                            break;

                    }

                    // The support flag is worked out from ModuleHelper.DUTType and the current
                    // mode. Initialize sets DUTType to USBPD3dot0.
                    if (testCaseDetails != null)
                        testCaseDetails.m_IsSupported = CheckIfTestCaseSupported(ModuleHelper.DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails.m_SupportedDevices, testCaseDetails);
                }





            }
            catch (Exception ex)
            {

                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg, "USBPD : ModuleHelper : GetTestCaseDetails_Robustness_Compliance() : ", ex);
            }




            return testCaseDetails;
        }


        /// <summary>
        /// Appends TBT tests to the given list according to TbtDevicetyp and TbtPortNo. With no
        /// device type or no port count set, every TBT member is added instead. The checks
        /// are separate ifs, so the first block and one of the later ones can both run.
        /// </summary>
        public static void UpdateTBTMoi_TestList(List<TestCaseDetails> testCaseList)
        {
            try
            {
                // If either the device type or the port count is unset, every member strictly
                // between START_TBT and STOP_TBT is added.
                if (TbtDevicetyp == TBTDeviceType.eTBTNone || TbtPortNo == PortCount.eNone)
                {
                    for (int t = (int)ComplianceTestEnum.START_TBT + 1; t < (int)ComplianceTestEnum.STOP_TBT; t++)
                    {
                        TestCaseDetails TestCase = GetTestCaseDetails_TBT((ComplianceTestEnum)(t));
                        if (TestCase != null) testCaseList.Add(TestCase);
                    }
                }

                // A TBT host with Type-C ports gets seven tests, and a single Type-C port adds the
                // passive cable test at the end. Each later block needs a specific device type and
                // port count. Given distinct enum values, at most one of them matches, and none of
                // them matches together with the catch-all block above.
                if (TbtDevicetyp == TBTDeviceType.eTBTHost && (TbtPortNo == PortCount.eDualTypeC || TbtPortNo == PortCount.eSingleTypeC))
                {
                    List<ComplianceTestEnum> _cmpTestList = new List<ComplianceTestEnum>() { ComplianceTestEnum.TBT_NFC_1, ComplianceTestEnum.TBT_NFC_2, ComplianceTestEnum.TBT_NFC_3, ComplianceTestEnum.TBT_CioSetupTestHRsw, ComplianceTestEnum.TBT_CioSetupTestFRsw, ComplianceTestEnum.TBT_Path_DDC_Test, ComplianceTestEnum.TBT_RA_Verification_Pre_Certified_5 };
                    if (TbtPortNo == PortCount.eSingleTypeC)
                        _cmpTestList.Add(ComplianceTestEnum.TBT_Passive_Cable_Testing_10);

                    AddTbtTestList(testCaseList, _cmpTestList);
                }
                // A host on a single-port API setup gets only NFC tests 1 to 3.
                if (TbtDevicetyp == TBTDeviceType.eTBTHost && PortCount.eSinglePortAPI == TbtPortNo)
                {
                    List<ComplianceTestEnum> _cmpTestList = new List<ComplianceTestEnum>() { ComplianceTestEnum.TBT_NFC_1, ComplianceTestEnum.TBT_NFC_2, ComplianceTestEnum.TBT_NFC_3 };
                    AddTbtTestList(testCaseList, _cmpTestList);

                }
                // A TBT device with Type-C ports gets NFC_4 plus the two CIO setup tests, the DDC
                // path test and the RA verification test.
                if (TbtDevicetyp == TBTDeviceType.eTBTDevice && (TbtPortNo == PortCount.eDualTypeC || TbtPortNo == PortCount.eSingleTypeC))
                {
                    List<ComplianceTestEnum> _cmpTestList = new List<ComplianceTestEnum>() { ComplianceTestEnum.TBT_NFC_4, ComplianceTestEnum.TBT_CioSetupTestHRsw, ComplianceTestEnum.TBT_CioSetupTestFRsw,
                    ComplianceTestEnum.TBT_Path_DDC_Test, ComplianceTestEnum.TBT_RA_Verification_Pre_Certified_5 };

                    AddTbtTestList(testCaseList, _cmpTestList);
                }

                // A device on a single-port API setup gets NFC_4 alone.
                if (TbtDevicetyp == TBTDeviceType.eTBTDevice && TbtPortNo == PortCount.eSinglePortAPI)
                {
                    List<ComplianceTestEnum> _cmpTestList = new List<ComplianceTestEnum>() { ComplianceTestEnum.TBT_NFC_4};
                    AddTbtTestList(testCaseList, _cmpTestList);
                }

            }
            catch (Exception ex)
            {

                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg,
                    "USBPD : ModuleHelper : " + MethodInfo.GetCurrentMethod().Name + " : ", ex);
            }
        }
        /// <summary>
        /// Appends in the order of the given enum list and skips null factory results. An exception
        /// stops the remaining entries, but the tests already appended to the caller's list stay
        /// there.
        /// </summary>
        private static void AddTbtTestList(List<TestCaseDetails> testCaseList, List<ComplianceTestEnum> complianceTestEnums)
        {
            try
            {
                foreach (var e in complianceTestEnums)
                {
                    TestCaseDetails TestCase = GetTestCaseDetails_TBT((e));
                    if (TestCase != null) testCaseList.Add(TestCase);
                }
            }
            catch (Exception ex)
            {

                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg,
                    "USBPD : ModuleHelper : " + MethodInfo.GetCurrentMethod().Name + " : ", ex);
            }
        }
        /// <summary>
        /// Builds one merged-PD case and never returns null. When the case cannot be built or no
        /// supported-device entry exists, an empty TestCaseDetails is returned in its place.
        /// </summary>
        public static TestCaseDetails PDMerged_TestCaseDetails(ComplianceTestEnum testCaseEnum)
        {
            TestCaseDetails testCaseDetails = null;
            SupportedDevice _supportedDevices;
            bool _IsBeta = false;
            try
            {
                string _cmDisplayName = GetTestCaseDisplayName(testCaseEnum);
                // The version defaults to "X.X.X" and becomes the first word when the display name
                // contains a space. For example, "2.1.1 Sink Check" gives "2.1.1", while a
                // one-word name keeps "X.X.X".
                string TestVersion = "X.X.X";
                string[] strParts = _cmDisplayName.ToString().Split(' ');

                if (strParts.Length > 1)
                    TestVersion = strParts[0];

                _IsBeta = false;
                _IsBeta = IsTestCaseBetaVersion(testCaseEnum);

                // A null supported-device entry leaves testCaseDetails null, so the method ends
                // with the empty fallback below.
                _supportedDevices = GetSupDeviceListFromEnum_C2_PD_Merged(testCaseEnum);

                if (_supportedDevices != null)
                {
                    // The test group comes from the SupportedDevice entry, not from a fixed value,
                    // and every new case starts out selected.
                    testCaseDetails = new TestCaseDetails(testCaseEnum, _cmDisplayName, _supportedDevices.TestGroup, _supportedDevices, TestVersion, _IsBeta);
                    testCaseDetails.IsSelected = true;
                    // Here the return value is not stored in m_IsSupported, unlike in
                    // GetTestCaseDetails_Robustness_Compliance.
                    CheckIfTestCaseSupported(ModuleHelper.DUTType, FWAppObj.FWHost.AppdModePD, testCaseDetails);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.eUSBPDModuleMsg, "USBPD : ModuleHelper : PDMerged_TestCaseDetails() : ", ex);
            }
            // This fallback is the reason callers receive an object instead of null.
            if (testCaseDetails == null)
            {
                testCaseDetails = new TestCaseDetails();
            }
            return testCaseDetails;
        }


    }



}
