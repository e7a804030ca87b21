/*
 * Exposes an HTTP API under api/TestConfiguration that a browser front end uses to read and write
 * test configurations, build the selectable test tree, pick instruments and a serial port, and
 * start or stop test runs. Most PUT endpoints hand their payload to
 * ControllerHelper.C2Engine.TestCfg or to a property bag. GET endpoints read values back from the
 * property bag or from static state in ModuleHelper. The certification filter stored by
 * PutCertificationFilter decides, through ShouldMoiBeAdded, which MOIs GetTestCaseList shows.
 * Every run started here, whether from a posted test list or from the five-port path, goes through
 * ExecuteTestCases, which starts the engine's execution thread only when the host is
 * Ready_To_Begin.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

using C2BrowserApp.Models;

using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using AppFrameWork;
using AppFrameWork.C2MoiConfigurations;
using AppFrameWork.WebAppModels;
using TestCaseHelper;
using USB_PDModule;
using C2BrowserApp.Helpers;
using C2BrowserApp.Helpers.EngineerMode;
using IxneRio.MOI;
using BeltaRex.PD_Controller;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// ASP.NET Core creates a new controller instance for each request, so anything that must
    /// survive between calls is kept in static fields, ModuleHelper, ControllerHelper or the
    /// property bags rather than in instance fields.
    /// </summary>
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class TestConfigurationController : ControllerBase
    {
        /// <summary>
        /// Taken from ControllerHelper.PropertyBag each time a controller is built; the
        /// GetPropertyValue and UpdateProperty calls below read and write through this reference.
        /// </summary>
        private readonly AppFrameWork.PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Result of the last serial port connection attempt: empty before any attempt or while one
        /// is running, then "PASS" or "FAIL". It is static, so every request sees the most recent
        /// attempt, whoever made it.
        /// </summary>
        static string strresp = "";

        /// <summary>
        /// Stores the per-port list in the property bag and switches the host into five-port mode.
        /// It then applies the list and requests a run through FivePortTestEngine, so the flag is
        /// already true when the run is requested.
        /// </summary>
        [HttpPut("PutFivePortTestingConfig")]
        public void PutFivePortTestingConfig([FromBody]List<FivePortTestingConfigModel> FivePortConfiguration)
        {
            try
            {
                _propertyBag.UpdateProperty(PropertyItem.FivePortConfiguration, FivePortConfiguration);
                FWAppObj.FWHost.FivePortEnabled = true;
                FivePortTestEngine(FivePortConfiguration);

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Runs the tests for one port from its entry in ModuleHelper.FivePortExecData. The stored
        /// MOI descriptions become PDAppMode values, the catalog is loaded, and the display names
        /// of all tests under those MOIs are collected in dictionary order. A port with no entry
        /// makes the indexer throw KeyNotFoundException, which the catch below logs.
        /// </summary>
        public void Execute_5_Port(PortNumber number)
        {
            try
            {
                USB_PDModule.FivePortConfigRequirements ss = ModuleHelper.FivePortExecData[number];

                if (ss.TestConfig != null)
                {
                    List<PDAppMode> MOI = new List<PDAppMode>();

                    for (int i = 0; i < ss.TestConfig.MoiSelected.Count; i++)
                    {
                        // Each selected description becomes one PDAppMode, so MOI keeps the order
                        // of MoiSelected.
                        PDAppMode app = EnumHelper.GetEnumFromDescription<PDAppMode>(ss.TestConfig.MoiSelected[i],false);
                        MOI.Add(app);
                    }

                   ModuleHelper.Get_All_C2Tests(true);
                    Dictionary<AppFrameWork.PDAppMode, List<TestCaseDetails>> list = ModuleHelper.Get_Selected_MOI_Lst(MOI);
                    List<string> Test_List = new List<string>();
                    // Flattens the per-MOI lists into one list of display names, the same
                    // List<string> shape that PostTestListToExecute passes to ExecuteTestCases.
                    foreach (var item in list)
                    {
                        List<TestCaseDetails> tt = item.Value;
                        for (int i = 0; i < tt.Count; i++)
                        {
                            Test_List.Add(tt[i].DisplayName);
                        }
                    }

                    string port = EnumHelper.GetEnumDescription(number);
                    // The folder name is the port's enum description followed directly by
                    // NewProjectName, with no separator, so ports with different descriptions get
                    // different folder names for the same project name.
                    ModuleHelper.UpdateProjectFolderName(port + ss.TestConfig.NewProjectName);
                    // Rerun count is 0; whether the run actually starts depends on the host state
                    // check in ExecuteTestCases.
                    ExecuteTestCases(0, Test_List);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2WebApp.Controllers.TestConfigurationController -> Execute_5_Port UNEXPECTED ERROR", DebLogIdentifier.BothViewer);

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("C2WebApp.Controllers.TestConfigurationController -> Execute_5_Port {0}", ex), DebLogIdentifier.BothViewer);
            }
        }

        /// <summary>
        /// Applies the per-port settings to ModuleHelper.FivePortExecData, then requests a run with
        /// an empty test list and no reruns. A null list skips both steps.
        /// </summary>
        public void FivePortTestEngine(List<FivePortTestingConfigModel> FivePortConfiguration)
        {
            try
            {
                if (FivePortConfiguration != null)
                {
                    UpdateConfigurationDetails(FivePortConfiguration);
                    ExecuteTestCases(0, new List<string>());
                    

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("C2WebApp.Controllers.TestConfigurationController -> FivePortTestEngine {0}", ex), DebLogIdentifier.BothViewer);

            }
            // This runs after the try block whether applying or starting failed or not, and it
            // clears the interruption flag that StopTestExecution sets.
            ModuleHelper.bIsTestExecutionInterrupted = false;

        }




        /// <summary>
        /// Maps list position to port: element i configures PortNumber value i + 3, so element 0
        /// goes to value 3, element 1 to value 4, and so on. An existing entry is updated in place
        /// and a missing one is created and added, so repeated calls keep one entry per port.
        /// Entries for ports past the end of the list are left unchanged.
        /// </summary>
        private static void UpdateConfigurationDetails(List<FivePortTestingConfigModel> FivePortConfiguration)
        {
            for (int i = 0; i < FivePortConfiguration.Count; i++)
            {
                FivePortTestingConfigModel test_cfg = FivePortConfiguration[i];
                PortNumber port_No = (PortNumber)(i + 3);
                if (ModuleHelper.FivePortExecData.ContainsKey(port_No))
                {
                    ModuleHelper.FivePortExecData[port_No].UpdateTestConfiguration(test_cfg);
                }
                else
                {
                    FivePortConfigRequirements ss = new FivePortConfigRequirements();
                    ss.UpdateTestConfiguration(test_cfg);
                    ModuleHelper.FivePortExecData.Add(port_No, ss);
                }

            }
        }

        /// <summary>
        /// Connects to the chosen COM port using a payload that SerialWriteData builds for the
        /// selected port. It records PASS or FAIL in the shared strresp for
        /// GetCurrentSelectedPortStatus to report.
        /// </summary>
        [HttpPut("PutCurrentSelectedPort")]
        public void PutCurrentSelectedPort(ComPortStatusModel portStatus)
        {
            // Cleared first so that a status poll made while the connection attempt runs reads an
            // empty string, not the previous result.
            strresp = "";
            // The browser sends the port's description, and the PortNumber value is found from it.
            PortNumber port = EnumHelper.GetEnumFromDescription < PortNumber>(portStatus.CurrentSelectedPortNumber,false);
            string data = ControllerHelper.C2Engine.SerialWriteData(null, port);
            bool resp = ControllerHelper.C2Engine.ConnectToSeraiPort(portStatus.ComPortValue, data);
            if (resp)
                strresp = "PASS";
            else
                strresp = "FAIL";

        }
        /// <summary>
        /// Returns whatever strresp holds at that moment, without waiting, so an empty string means
        /// no attempt has finished since the last PUT.
        /// </summary>
        [HttpGet("GetCurrentSelectedPortStatus")]
        public string GetCurrentSelectedPortStatus()
        {

            return strresp;
        }




        /// <summary>
        /// Builds the selection tree for the browser. It has one root node whose children are MOI
        /// nodes; each MOI holds either test group nodes with test leaves (B2S and FW) or test
        /// leaves directly (all other MOIs). An MOI is kept only if both the certification filter
        /// and the engineer mode check allow it, and empty groups and MOIs are dropped. On any
        /// exception the error is logged and an empty list is returned with no root node.
        /// </summary>
        [HttpGet("GetTestCaseList")]
        public ActionResult<List<TestSelectionNode>> GetTestCaseList()
        {
            List<TestSelectionNode> TreeNodes = new List<TestSelectionNode>();

            try
            {
                Dictionary<PDAppMode, List<TestCaseDetails>> Dictionary = new Dictionary<PDAppMode, List<TestCaseDetails>>();

                // While a run is in progress, the cached ModuleHelper.C2TestCaseList is used
                // instead of rebuilding the catalog through Get_All_C2Tests.
                if (FWAppObj.FWHost.HostState == HostState.Test_Running)
                {
                    Dictionary = ModuleHelper.C2TestCaseList;
                }
                else
                {
                    Dictionary = ModuleHelper.Get_All_C2Tests();
                }


                // Locks on the dictionary instance itself, so this walk is kept apart from any
                // other code that locks the same object.
                lock (Dictionary)
                {
                    List<TestSelectionNode> Items = new List<TestSelectionNode>();

                    // Rebuilt from scratch on every call. Each MOI is added here before its groups
                    // are built, so the list holds every MOI that passed both filters, even one
                    // whose tests are all filtered out later.
                    ModuleHelper.ApplicableMOI_CurrentCerification = new List<AppFrameWork.PDAppMode>();

                    foreach (PDAppMode key in Dictionary.Keys)
                    {
                        if (ShouldMoiBeAdded(key))
                        {
                            // engMode comes back through the out parameter; when it is null, the
                            // tests below are not filtered by engineer mode.
                            EngineerModeHelper helper = new EngineerModeHelper();
                            EngineerMode engMode = null;
                            if (helper.ShouldAddMOI_EngineerMode(key, out engMode))
                            {
                                ModuleHelper.ApplicableMOI_CurrentCerification.Add(key);

                                List<TestSelectionNode> groupInfo = new List<TestSelectionNode>();
                                // B2S and FW are shown grouped by TestGroup; every other MOI is
                                // shown as a flat list of tests.
                                if ((key == PDAppMode.B2S) || (key == PDAppMode.FW))
                                {
                                    // Inclusive range of TestGroup values scanned as groups: 35 to
                                    // 44 for B2S (10 values) and 67 to 90 for FW (24 values).
                                    // Tests of these two MOIs whose group falls outside the range
                                    // are not shown.
                                    int k = 35;
                                    int m = 44;
                                    if (key == PDAppMode.FW)
                                    {
                                        k = 67;
                                        m = 90;
                                    }
                                    for (int ss = k; ss <= m; ss++)
                                    {
                                        TestSelectionNode node = new TestSelectionNode();
                                        // Key and title both come from Enum.ToString, so a value
                                        // in the range with no defined name would show as its
                                        // number.
                                        node.Key = ((TestGroup)ss).ToString();
                                        node.Title = ((TestGroup)ss).ToString();
                                        foreach (TestCaseDetails cases in Dictionary[key])
                                        {
                                            if ((int)cases.TestGroup == ss)
                                            {
                                                TestSelectionNode childNode = new TestSelectionNode();
                                                childNode.Key = cases.DisplayName;
                                                childNode.Title = cases.DisplayName;
                                                // In Certification builds that have an engineer
                                                // mode, a test is kept only if its display name maps
                                                // to a ComplianceTestEnum that engMode.TestCases
                                                // contains. In other builds, or with no engineer
                                                // mode, every test in the group is kept.
                                                if (FWAppObj.FWHost.BuildMode == BuildMode.Certification)
                                                {
                                                    if (engMode != null)
                                                    {
                                                        ComplianceTestEnum testCaseEnum = EnumHelper.GetEnumFromDescription<ComplianceTestEnum>(cases.DisplayName, false);

                                                        if (engMode.TestCases.Contains(testCaseEnum))
                                                        {
                                                            node.Children.Add(childNode);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        node.Children.Add(childNode);
                                                    }
                                                }
                                                else
                                                {
                                                    node.Children.Add(childNode);
                                                }
                                            }
                                        }
                                        // Groups with no remaining tests are not added.
                                        if (node.Children.Count > 0)
                                            groupInfo.Add(node);
                                    }
                                }
                                else
                                {
                                    // Uses the same filtering rule as the grouped branch, applied
                                    // to each test of the MOI without grouping.
                                    foreach (TestCaseDetails cases in Dictionary[key])
                                    {
                                        if (FWAppObj.FWHost.BuildMode == BuildMode.Certification)
                                        {
                                            
                                                if (engMode != null)
                                                {
                                                    ComplianceTestEnum testCaseEnum = EnumHelper.GetEnumFromDescription<ComplianceTestEnum>(cases.DisplayName, false);

                                                    if (engMode.TestCases.Contains(testCaseEnum))
                                                    {
                                                        groupInfo.Add(new TestSelectionNode()
                                                        {
                                                            Key = cases.DisplayName,
                                                            Title = cases.DisplayName,
                                                        });
                                                    }
                                                }
                                                else
                                                {
                                                    groupInfo.Add(new TestSelectionNode()
                                                    {
                                                        Key = cases.DisplayName,
                                                        Title = cases.DisplayName,
                                                    });
                                                }
                                            
                                        }
                                        else
                                        {
                                            groupInfo.Add(new TestSelectionNode()
                                            {
                                                Key = cases.DisplayName,
                                                Title = cases.DisplayName,
                                            });
                                        }
                                    }
                                }
                                // An MOI node is added only if at least one group or test remains
                                // after filtering; its key and title are the MOI's enum
                                // description.
                                if (groupInfo.Count > 0)
                                {
                                    TestSelectionNode node = new TestSelectionNode()
                                    {
                                        Key = EnumHelper.GetEnumDescription(key),
                                        Title = EnumHelper.GetEnumDescription(key),
                                        Children = groupInfo
                                    };

                                    //Update CTS version
                                    C2_CTS_Info tstCTSInfo = null;
                                    // TryGetValue leaves tstCTSInfo null when the MOI has no CTS
                                    // entry, and then the node gets neither a CTS version nor
                                    // tags.
                                    ModuleHelper.dictCTSInfo.TryGetValue(key, out tstCTSInfo);
                                    if (tstCTSInfo != null)
                                    {
                                        node.CTSVersion = tstCTSInfo.strCTS_Version;
                                        node.lsTags = updateTagPDAppMode(key);
                                    }
                                    Items.Add(node);
                                }
                            }
                        }

                    }
                    // The root node is always added. Its key, title and children are set only when
                    // some MOI remains, so an empty selection gives a single root node with
                    // default values.
                    TestSelectionNode rootNode = new TestSelectionNode();
                    if (Items.Count > 0)
                    {
                        rootNode.Key = "C2 Test Cases";
                        rootNode.Title = "C2 Test Cases";
                        rootNode.Children = Items;
                    }
                    TreeNodes.Add(rootNode);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("C2WebApp.Controllers.TestConfigurationController -> GetTestCaseList {0}", ex), DebLogIdentifier.BothViewer);
            }
            return TreeNodes;
        }

        /// <summary>
        /// Returns the tag descriptions for an MOI: Compliance gets the single VICP1_13 tag, and
        /// every other MOI gets an empty list.
        /// </summary>
        private List<string> updateTagPDAppMode(PDAppMode moi)
        {
            List<string> lsTags = new List<string>();
            try
            {
                List<C2Tags> tags = new List<C2Tags>();
                if(moi == PDAppMode.Compliance)
                {
                    tags = new List<C2Tags>() { C2Tags.VICP1_13 };
                }
                else
                {
                    tags = new List<C2Tags>() { };
                }

                if (tags.Count > 0)
                {
                    foreach (C2Tags eachTag in tags)
                    {
                        lsTags.Add(EnumHelper.GetEnumDescription(eachTag));
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", ex, System.Reflection.MethodBase.GetCurrentMethod().Name), DebLogIdentifier.BothViewer);
            }
            return lsTags;
        }

        [HttpGet("GetQcLegacyTestCaseList")]
        public List<string> GetQcLegacyTestCaseList()
        {
            List<string> TestList = new List<string>();
            try
            {
                // Returns the display names of the 47 ComplianceTestEnum values that directly
                // follow QcComp_270, from its value plus 1 to its value plus 47; QcComp_270 itself
                // is not included. For example, if QcComp_270 were 10, the loop would cover 11
                // through 57.
                int start_ind = (int)ComplianceTestEnum.QcComp_270;
                for (int i = start_ind + 1; i < start_ind + 48; i++)
                {
                    TestList.Add(ModuleHelper.GetTestCaseDisplayName((ComplianceTestEnum)i));

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("C2WebApp.Controllers.TestConfigurationController -> GetQcLegacyTestCaseList {0}", ex), DebLogIdentifier.BothViewer);
            }
            return TestList;
        }

        /// <summary>
        /// Scans for VISA instruments and returns their VisaName values in the order
        /// GetAllVISAInstruments filled the list; nothing is connected here.
        /// </summary>
        [HttpGet("GetEloadsOnScan")]
        public ActionResult<List<string>> GetEloadsOnScan()
        {
            List<TestEquipmentInfo> visaList = new List<TestEquipmentInfo>();
            BRIVATRAVisaIO BRIVATRAVisaIO_Obj = new BRIVATRAVisaIO();
            BRIVATRAVisaIO_Obj.GetAllVISAInstruments(ref visaList);

            List<string> eloadInstruments = new List<string>();
            for (int i = 0; i < visaList.Count; i++)
            {
                eloadInstruments.Add(visaList[i].VisaName);
            }
            return eloadInstruments;
        }

        /// <summary>
        /// Stores the chosen VISA address in ModuleHelper and records in IsEloadConnected whether
        /// DMMControl could connect to it; GetEloadConnected returns that flag. The address is
        /// stored even when the connection fails.
        /// </summary>
        [HttpPut("PutSelectedEload/{selectedEload}")]
        public void PutSelectedEload(string selectedEload)
        {
            ModuleHelper.ELOAD_VISA_ADDR = selectedEload;
            DMMControl dmmControl = new DMMControl();
            ModuleHelper.IsEloadConnected = dmmControl.Connect(selectedEload);
        }

        [HttpGet("GetEloadConnected")]
        public bool GetEloadConnected()
        {
            return ModuleHelper.IsEloadConnected;
        }


        #region -- MFI Charger --
        /// <summary>
        /// Forwards the body to TestCfg; GetMfiChargerConfiguration reads
        /// PropertyItem.MfiChargerConfiguration from the property bag, not from TestCfg.
        /// </summary>
        [HttpPut("PutMfiChargerTestConfiguration")]
        public void PutMfiChargerTestConfiguration([FromBody] MfiChargerConfiguration mfiChargerConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateMfiChargerTestConfiguration(mfiChargerConfig);
        }

        /// <summary>
        /// Returns an OrderedDictionary with one empty test list for each PDAppMode whose
        /// description appears in testList, ordered by where that description first appears.
        /// Entries that name no MOI are ignored. For example, if one MOI's description is at index
        /// 4 and another's at index 1, the second comes first.
        /// </summary>
        public OrderedDictionary setMoiOrder(List<string> testList)
        {
            OrderedDictionary moiSequence = new OrderedDictionary();
            Dictionary<int, PDAppMode> selectedMOIDict = new Dictionary<int, PDAppMode>();
            // Enum.GetValues visits each PDAppMode value once, and IndexOf gives the first
            // position of its description.
            foreach (PDAppMode moi in Enum.GetValues(typeof(PDAppMode)))
            {
                string moiName = EnumHelper.GetEnumDescription(moi);

                if (testList.Contains(moiName))
                {
                    int index = testList.IndexOf(moiName);
                    selectedMOIDict.Add(index, moi);
                }
            }
            List<int> indexes = selectedMOIDict.Keys.ToList();
            // Sorting the positions puts the MOIs in list order rather than enum order.
            indexes.Sort();
            foreach (int val in indexes)
            {
                PDAppMode moi = selectedMOIDict[val];
                moiSequence.Add(moi, new List<TestCaseDetails>());
            }

            return moiSequence;
        }
        #endregion


        /// <summary>
        /// Turns five-port mode off and resets the CC line and LSADC data held by ControllerHelper,
        /// then starts a run of the posted tests with the given rerun count.
        /// </summary>
        [HttpPost("PostTestListToExecute/{RerunCount}")]
        public void PostTestListToExecute(int RerunCount, [FromBody] List<string> selectedTestIds)
        {
            FWAppObj.FWHost.FivePortEnabled = false;
            ControllerHelper.ResetCCLine_LSADC_Data();
            ExecuteTestCases(RerunCount, selectedTestIds);
          
        }

       

        /// <summary>
        /// Every run in this controller is started here. The execution thread starts only when the
        /// host state is Ready_To_Begin; in any other state the state is logged, the user is told a
        /// run is already in progress, and nothing starts.
        /// </summary>
        private void ExecuteTestCases(int RerunCount, List<string> selectedTestIds)
        {
            try
            {
                if (FWAppObj.FWHost.HostState == AppFrameWork.HostState.Ready_To_Begin)
                {
                    ControllerHelper.C2Engine.StartTestExecutionThread(selectedTestIds, RerunCount);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TestConfigurationController : critical error : App state: " + FWAppObj.FWHost.HostState.ToString(), DebLogIdentifier.BothViewer);
                    FWAppObj.FWHost.ShowMessage("Test execution is already in progress. To stop the ongoing test execution, force stop the C2 Browser application and launch it again");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TestConfigurationController : critical error : " + ex.ToString(), DebLogIdentifier.BothViewer);
            }
        }

        /// <summary>
        /// Stored under PropertyItem.CommonTestConfiguration through the host's property bag;
        /// GetCommonTestCaseCfg reads the same item.
        /// </summary>
        [HttpPut("PutCommonTestConfiguration")]
        public void PutCommonTestConfiguration([FromBody] CommonTestConfiguration cfg)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CommonTestConfiguration, cfg);
        }

        /// <summary>
        /// The browser sends the certification's description. It is stored as a MoiCertification
        /// under PropertyItem.Certification, where ShouldMoiBeAdded reads it on the next
        /// GetTestCaseList call.
        /// </summary>
        [HttpPut("PutCertificationFilter/{Certification}")]
        public void PutCertificationFilter(string Certification)
        {
            MoiCertification cert = EnumHelper.GetEnumFromDescription<MoiCertification>(Certification, false);
            _propertyBag.UpdateProperty(PropertyItem.Certification, cert);
        }

        /// <summary>
        /// This endpoint and the PUT endpoints that follow each pass their body as received to the
        /// matching TestCfg update method.
        /// </summary>
        [HttpPut("PutDeterministicConfiguration")]
        public void PutDeterministicConfiguration([FromBody] DeterministicConfiguration detConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateDeterministcConfiguration(detConfig);
        }

        [HttpPut("PutDpAltConfiguration")]
        public void PutDpAltConfiguration([FromBody] DpAltModeConfiguration dpAltConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateDpAltConfiguration(dpAltConfig);
        }

        [HttpPut("PutFunctionalConfiguration")]
        public void PutFunctionalConfiguration([FromBody] FunctionalConfiguration functionalConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateFunctionalConfiguration(functionalConfig);
        }

        [HttpPut("PutQC3Configuration")]
        public void PutQC3Configuration([FromBody] Qc3Configuration qc3Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateQC3Configuration(qc3Config);
        }

        [HttpPut("PutQC4Configuration")]
        public void PutQC4Configuration([FromBody] Qc4Configuration qc4Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateQC4Configuration(qc4Config);
        }

        [HttpPut("PutPdMergedConfiguration")]
        public void PutPdMergedConfiguration([FromBody] PDMConfiguration pdmconfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdatePDMConfiguration(pdmconfig);
        }

        [HttpPut("PutSPTConfiguration")]
        public void PutSPTConfiguration([FromBody] SptConfiguration sptConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateSPTConfiguration(sptConfig);
        }

        [HttpPut("PutTBTConfiguration")]
        public void PutTBTConfiguration([FromBody] TbtConfiguration tbtConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateTBTConfiguration(tbtConfig);
        }

        [HttpPut("PutPd2Configuration")]
        public void PutPd2Configuration([FromBody] Pd2Configuration tpd2Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdatePd2Configuration(tpd2Config);
        }

        [HttpPut("PutPd3Configuration")]
        public void PutPd3Configuration([FromBody] Pd3Configuration tpd3Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdatePD3Configuration(tpd3Config);
        }

        [HttpPut("PutCBConfiguration")]
        public void PutCBConfiguration([FromBody] CBConfiguration cbConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateCBConfiguration(cbConfig);
        }

        [HttpPut("PutBC_1_2Configuration")]
        public void PutBC_1_2Configuration([FromBody] BC_1_2_Configuration bc1_2Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateBC_1_2Configuration(bc1_2Config);
        }

        /// <summary>
        /// Sets the interruption flag before asking the engine to stop. A failure is logged and
        /// answered with status 500. The finally block clears
        /// EthernetCommunication.IsThreadForceStopped whether the stop succeeded or not.
        /// </summary>
        [HttpGet("StopTestExecution")]
        public void StopTestExecution()
        {
            try
            {
                
                
                {
                    ModuleHelper.bIsTestExecutionInterrupted = true;
                    ControllerHelper.C2Engine.StopTestExecution();
                }
            }
           
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TestConfigurationController -> StopTestExecution " + ex.ToString(), DebLogIdentifier.BothViewer);
                Response.StatusCode = StatusCodes.Status500InternalServerError;
            }

            finally
            {
                

                EthernetCommunication.IsThreadForceStopped = false;
            }
        }

        //------------------------ GET FUNCTIONS ------------------------
        bool ShouldMoiBeAdded(AppFrameWork.PDAppMode moiName)
        {
            //Current Certification
            Object certObj = _propertyBag.GetPropertyValue(PropertyItem.Certification);
            // Reads the certification filter, copies it into ModuleHelper.CurrentCertification on
            // every call, and decides whether an MOI is listed. The cast throws if the stored
            // value is not a MoiCertification, and GetTestCaseList catches and logs that. AllMoi
            // admits every MOI, and each other listed certification admits only the MOIs named in
            // its case; for example, PD_2_0_Certification admits only B2S. A certification with no
            // case admits none.
            ModuleHelper.CurrentCertification = (MoiCertification)certObj;
            switch (certObj)
            {
                case MoiCertification.AllMoi:
                    return true;
                case MoiCertification.PD_3_1_Certification:
                    if(moiName == PDAppMode.QC4)
                    {
                        return true;
                    }
                    break;
                case MoiCertification.PD_3_2_Certification:
                    if (moiName == PDAppMode.FW || moiName == PDAppMode.QC4)
                    {
                        return true;
                    }
                    break;
                case MoiCertification.PD_3_0_Certification:
                    if (moiName == PDAppMode.FW || moiName == PDAppMode.QC4 ||
                        moiName == PDAppMode.PD3 || moiName == PDAppMode.DPAltMode ||
                        moiName == PDAppMode.Compliance || moiName == PDAppMode.TBT ||
                        moiName == PDAppMode.BatteryCharging || moiName == PDAppMode.QC3)
                    {
                        return true;
                    }
                    break;
                case MoiCertification.PD_2_0_Certification:
                    if(moiName == PDAppMode.B2S)
                    {
                        return true;
                    }
                    break;
                case MoiCertification.PD_2_0_BC_Certification:
                    if (moiName == PDAppMode.FW || moiName == PDAppMode.QC4 || moiName == PDAppMode.BatteryCharging)
                    {
                        return true;
                    }
                    break;
                case MoiCertification.PD_3_0_Certification_WoCommon:
                    if (moiName == PDAppMode.FW || moiName == PDAppMode.QC4 ||
                        moiName == PDAppMode.Compliance || moiName == PDAppMode.B2S || moiName == PDAppMode.FunctionalTests)
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Each GET endpoint from here on reads one property bag entry and returns it to be
        /// serialized.
        /// </summary>
        [HttpGet("GetMfiChargerConfiguration")]
        public MfiChargerConfiguration GetMfiChargerConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.MfiChargerConfiguration);
        }

        [HttpGet("GetDeterministicConfiguration")]
        public DeterministicConfiguration GetDeterministicConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.DeterministicConfiguration);
        }

        [HttpGet("GetDpAltConfiguration")]
        public DpAltModeConfiguration GetDpAltConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.DpAltConfiguration);
        }

        [HttpGet("GetFunctionalConfiguration")]
        public FunctionalConfiguration GetFunctionalConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.FunctionalConfiguration);
        }

        [HttpGet("GetPD3Configuration")]
        public Pd3Configuration GetPD3Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Pd3Configuration);
        }

        [HttpGet("GetQC3Configuration")]
        public Qc3Configuration GetQC3Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Qc3Configuration);
        }

        [HttpGet("GetQC4Configuration")]
        public Qc4Configuration GetQC4Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Qc4Configuration);
        }

        [HttpGet("GetPdMergedConfiguration")]
        public PDMConfiguration GetPdMergedConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.PD3Data);
        }

        [HttpGet("GetBC_1_2Configuration")]
        public BC_1_2_Configuration GetBC_1_2Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.BC_1_2_Configuration);
        }

        [HttpGet("GetSPTConfiguration")]
        public SptConfiguration GetSPTConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.SptConfiguration);
        }

        [HttpGet("GetTBTConfiguration")]
        public TbtConfiguration GetTBTConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.TbtConfiguration);
        }

        [HttpGet("GetPD2Configuration")]
        public Pd2Configuration GetPD2Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Pd2Configuration);
        }

        [HttpGet("GetCBConfiguration")]
        public CBConfiguration GetCBConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.CBConfiguration);
        }

        /// <summary>
        /// Returns the description form, the same string that PutCertificationFilter accepts.
        /// </summary>
        [HttpGet("GetCertificationFilter")]
        public string GetCertificationFilter()
        {
            MoiCertification cert = _propertyBag.GetPropertyValue(PropertyItem.Certification);
            return EnumHelper.GetEnumDescription(cert);
            
        }

        [HttpGet("GetCommonTestConfiguration")]
        public CommonTestConfiguration GetCommonTestCaseCfg()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.CommonTestConfiguration);
        }

        /// <summary>
        /// Returns four cable names, one for each IrDropCableLocation value 1 to 4, taken from the
        /// board calibration data. A location without calibration data adds an empty string, so
        /// list positions stay aligned with locations. If ReadControllerVersion reports failure,
        /// the list is returned empty.
        /// </summary>
        [HttpGet("GetCableName")]
        public List<string> GetCableName()
        {
            List<string> lstcable = new List<string>();

            try
            {

                bool readStatus = ControllerHelper.C2Controller.ReadControllerVersion();
                if (readStatus == true)
                {
                    for (int i = 0, j = 1; j <= 4; j++, i++)
                    {


                        BeltaRex.SysData.CustomizedCableIRDrop cus_data = null;
                        // The location is keyed by j, which runs from 1 to 4 while i runs from 0
                        // to 3 alongside it.
                        BeltaRex.PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData.TryGetValue((SelvaDex.IrDropCableLocation)j, out cus_data);

                        if (cus_data != null)
                        {
                            string cablname = EnumHelper.GetEnumDescription((TestCable)i);
                            lstcable.Add(cus_data.CableName);
                        }
                        else
                        {
                            lstcable.Add("");
                        }


                    }
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetCableName-> " + ex.ToString(), DebLogIdentifier.BothViewer);
            }

            return lstcable;
        }
    }
}
