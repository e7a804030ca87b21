/*
 * Exposes HTTP endpoints through which a browser front end configures test families, picks a
 * certification filter, chooses hardware (electronic load, serial port, five-port layout), reads
 * the test catalogue as a tree and starts or stops test runs. Most work is handed to shared static
 * state: the property bag, ControllerHelper.C2Engine and USB_PDModule.ModuleHelper, so values
 * written by one request are seen by later requests. The certification stored by
 * PutCertificationFilter decides, through ShouldMoiBeAdded, which families GetTestCaseList
 * returns. Every run request goes through ExecuteTestCases, which starts execution only while the
 * host is waiting for a command. Five-port runs first store per-port settings in
 * ModuleHelper.FivePortExecData and then start a run with an empty selection.
 */
using AppFrameWork;
using AppFrameWork.WebAppModels;
using C2BrowserApp.Helpers;
using C2BrowserApp.Helpers.EngineerMode;
using C2BrowserApp.Helpers.IEC_Conformity;
using C2BrowserApp.Models;
using static SelvaDex.UsbPDHelper;
using static BeltaRex.PD_Controller;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule;
using TestCableLocation = SelvaDex.IrDropCableLocation;
using C2MoiConfigurations = AppFrameWork.C2MoiConfigurations;

namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public partial class TestConfigurationController : ControllerBase
    {

        /// <summary>
        /// Initialised from ControllerHelper.PropertyBag when each controller instance is created,
        /// so all endpoints here read and write that one bag rather than a private copy.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Static, so it is shared by every controller instance and request: PutCurrentSelectedPort
        /// writes the serial-port result here and GetCurrentSelectedPortStatus later returns it to
        /// a polling client.
        /// </summary>
        private static String strresp = "";

       /// <summary>
       /// Stores the five-port list in the property bag, marks the host as five-port enabled and
       /// then starts the five-port run. Any exception from these steps is caught and dropped
       /// without logging, and the request still completes with no error status.
       /// </summary>
       [HttpPut]
        [Route("PutFivePortTestingConfig")]
        public void PutFivePortTestingConfig([FromBody] List<FivePortTestingConfigModel> FivePortConfiguration)
        {
            // The flag is set before the engine runs, so it stays true even when the configuration
            // list is null and nothing is started.
            try
            {
                _propertyBag.UpdateProperty(PropertyItem.FivePortTestConfig, FivePortConfiguration);
                FWAppObj.FWHost.FivePortEnabled = true;
                FivePortTestEngine(FivePortConfiguration);
               
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs one port's stored configuration: its selected family descriptions become PDAppMode
        /// values, the matching tests are flattened to display names, and one pass starts under a
        /// project folder prefixed with the port's description. A port missing from
        /// FivePortExecData throws KeyNotFoundException here, which the catch logs.
        /// </summary>
        private void Execute_5_Port(PortNumber number)
        {
            try
            {
                USB_PDModule.FivePortConfigRequirements dataFor5PortTest = USB_PDModule.ModuleHelper.FivePortExecData[number];
                if (dataFor5PortTest.TestConfig != null)
                {
                    List<PDAppMode> moiL = new List<PDAppMode>();
                    //for X port
                    for (int jnx = 0; jnx < dataFor5PortTest.TestConfig.MoiSelected.Count; jnx++)
                    {
                        // Each selected family is stored as its description text and mapped back
                        // to PDAppMode. The same mapping is used for certifications and test names
                        // elsewhere in this controller.
                        PDAppMode moi = dataFor5PortTest.TestConfig.MoiSelected[jnx].GetEnumFromDescription<PDAppMode>();
                        moiL.Add(moi);
                    }

                    //for 5ports display testcase list
                    USB_PDModule.ModuleHelper.Get_All_C2Tests(true);
                    Dictionary<PDAppMode, List<TestCaseDetails>> testl = USB_PDModule.ModuleHelper.Get_Selected_MOI_Lst(moiL);

                    List<String> testlist_ = new List<string>();

                    // Test names are appended family by family, in the dictionary's key order, and
                    // the run is later driven by this flat name list.
                    foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> pc in testl)
                    {
                        List<TestCaseDetails> test = pc.Value;
                        for (int u = 0; u < test.Count; u++)
                        {
                            testlist_.Add(test[u].DisplayName);
                        }
                    }
                    string c2prot = number.GetEnumDescription();
                    // Example: a port whose description is "P3" and a project name "Demo" give the
                    // folder name "P3Demo".
                    USB_PDModule.ModuleHelper.UpdateProjectFolderName(c2prot + dataFor5PortTest.TestConfig.NewProjectName);
                    ExecuteTestCases(1, testlist_);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2WebApp.Controllers.TestConfigurationController -> Execute_5_Port UNEXPECTED ERROR");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"C2WebApp.Controllers.TestConfigurationController -> Execute_5_Port {ex}");
            }
        }

         /// <summary>
         /// A null list skips setup and execution. Otherwise the per-port data is stored first, and
         /// only then does a single run start with an empty selection list.
         /// </summary>
         private void FivePortTestEngine(List<FivePortTestingConfigModel> FivePortConfiguration)
        {
            try
            {
                if (FivePortConfiguration != null)
                {
                    UpdateConfigurationDetails(FivePortConfiguration);
                    ExecuteTestCases(1, new List<String>());
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"C2WebApp.Controllers.TestConfigurationController -> FivePortTestEngine {ex}");
            }
            // This line sits after the try/catch, so the interruption flag is cleared on every
            // path, including a null list or an exception.
            USB_PDModule.ModuleHelper.bIsTestExecutionInterrupted = false;
        }

        /// <summary>
        /// Maps list positions to PortNumber values starting at 3. Example: three configs fill port
        /// values 3, 4 and 5. An existing entry is updated in place; a missing port gets a new
        /// FivePortConfigRequirements. Ports past the end of the list keep whatever they held
        /// before.
        /// </summary>
        private void UpdateConfigurationDetails(List<FivePortTestingConfigModel> FivePortConfiguration)
        {
            for (int i = 0; i < FivePortConfiguration.Count; i++)
            {
                FivePortTestingConfigModel config = FivePortConfiguration[i];
                PortNumber portNumber = (PortNumber)(i + 3);
                if (USB_PDModule.ModuleHelper.FivePortExecData.ContainsKey(portNumber))
                {
                    USB_PDModule.ModuleHelper.FivePortExecData[portNumber].UpdateTestConfiguration(config);
                }
                else
                {
                    USB_PDModule.FivePortConfigRequirements requirements = new USB_PDModule.FivePortConfigRequirements();
                    requirements.UpdateTestConfiguration(config);
                    USB_PDModule.ModuleHelper.FivePortExecData.Add(portNumber, requirements);
                }
            }
        }


        //Added for putting the Controller in serial mode for 5 port serial recognition
        [HttpPut]
        [Route("PutCurrentSelectedPort")]
        public void PutCurrentSelectedPort(ComPortStatusModel portStatus)
        {
            // Clears the shared result first, so a client polling GetCurrentSelectedPortStatus
            // sees an empty string until this call finishes. If either engine call throws, the
            // result stays empty because there is no catch here.
            strresp = "";
            PortNumber currentSelectedPort = portStatus.CurrentSelectedPortNumber.GetEnumFromDescription<PortNumber>();
            // The reply from writing to the selected controller port is passed on to the COM-port
            // connect call, so the write must come first.
            string response = ControllerHelper.C2Engine.SerialWriteData(null, currentSelectedPort);
            bool isCurrentPortStatus = ControllerHelper.C2Engine.ConnectToSeraiPort(portStatus.ComPortValue, response);
            if (isCurrentPortStatus)
                strresp = "PASS";
            else
                strresp = "FAIL";
        }

        //Added for 5 port batch operations
        [HttpGet]
        [Route("GetCurrentSelectedPortStatus")]
        public string GetCurrentSelectedPortStatus()
        {
            // Returns "PASS", "FAIL" or an empty string, the last meaning no result has been
            // recorded since the most recent PutCurrentSelectedPort began.
            return strresp;
        }

        /// <summary>
        /// Builds the selection tree returned to the front end: a single root node whose children
        /// are the allowed test families, each holding its test names, or grouped tests for the PD
        /// 3.2 families. The list holds one root even when no family qualifies; only an exception
        /// leaves it empty.
        /// </summary>
        [HttpGet]
        [Route("GetTestCaseList")]
        public ActionResult<List<TestSelectionNode>> GetTestCaseList()
        {
            List<TestSelectionNode> MOIListWithChildTests = new List<TestSelectionNode>();
            try
            {
                Dictionary<PDAppMode, List<TestCaseDetails>> dictC2TestCases = new Dictionary<PDAppMode, List<TestCaseDetails>>();
                // After a run, the cached catalogue is reused so the tree matches what was just
                // run. In every other host state the catalogue is rebuilt.
                if (FWAppObj.FWHost.HostState == HostState.IdleAfterTestExecution)
                {
                    dictC2TestCases = USB_PDModule.ModuleHelper.C2TestCaseList;
                }
                else
                {
                    dictC2TestCases = USB_PDModule.ModuleHelper.Get_All_C2Tests();
                }
                // The lock is taken on the catalogue dictionary object itself, so any other code
                // that locks the same instance waits while the tree is built.
                lock (dictC2TestCases)
                {
                    List<TestSelectionNode> TestSelectionNodeList = new List<TestSelectionNode>();
                    // Rebuilt from scratch on every call, so it ends up listing only the families
                    // that passed both the certification filter and the engineer-mode check in
                    // this call.
                    USB_PDModule.ModuleHelper.ApplicableMOI_CurrentCerification = new List<PDAppMode>();
                    foreach (PDAppMode eMOI in dictC2TestCases.Keys)
                    {
                        // ShouldMoiBeAdded also writes ModuleHelper.CurrentCertification, and the
                        // IEC check on the next line reads that value. The filter call must
                        // therefore stay before it.
                        if (ShouldMoiBeAdded(eMOI))
                        {
                            //Update functional data set with IEC exemption
                            if (eMOI == PDAppMode.Functional && USB_PDModule.ModuleHelper.CurrentCertification == MoiCertification.BrivatraForIEC)
                            {
                                // The whole dictionary is handed to the helper so the exempted
                                // functional tests are dealt with before the Functional list is
                                // read below.
                                List<ComplianceTestEnum> funcIECExemption = FunctionalHelperIEC.GetFunctionalDataTests();
                                FunctionalHelperIEC.IgnoreFunctionalDataTests(funcIECExemption, dictC2TestCases);
                            }


                            //for engineer mode
                            EngineerModeHelper helper = new EngineerModeHelper();
                            EngineerMode engineerMode = null;
                            // A false result skips the family entirely. Otherwise engineerMode may
                            // carry a test whitelist used below in engineer builds.
                            if (helper.ShouldAddMOI_EngineerMode(eMOI, out engineerMode) == false)
                            {
                                continue;
                            }

                            USB_PDModule.ModuleHelper.ApplicableMOI_CurrentCerification.Add(eMOI);
                            //MOI list with child tests
                            List<TestSelectionNode> testCaseList = new List<TestSelectionNode>();

                            //handling extended mode to show power negotiation common group and pd 3.2 group
                            if (eMOI == PDAppMode.PD3_2 || eMOI == PDAppMode.Merged_PD3_2)
                            {
                                // Groups are walked as a contiguous, inclusive range of TestGroup
                                // integer values. The merged PD 3.2 family uses a different range,
                                // chosen on the lines that follow.
                                int startIdx = (int)TestGroup.PowerNegotiationCommon;
                                int endIdx = (int)TestGroup.Pd_3_2_Extended;
                                if (eMOI == PDAppMode.Merged_PD3_2)
                                {
                                    startIdx = (int)TestGroup.VconnSourcingCapability;
                                    endIdx = (int)TestGroup.UsbF_PPS_TimeLimited;
                                }
                                for (int i = startIdx; i <= endIdx; i++)
                                {
                                    TestSelectionNode groupNode = new TestSelectionNode();
                                    groupNode.Key = ((TestGroup)i).DeclaredName();
                                    groupNode.Title = ((TestGroup)i).DeclaredName();
                                    // The family's whole test list is scanned once for each group,
                                    // and only tests whose TestGroup equals the current index join
                                    // the node.
                                    foreach (TestCaseDetails testDetail in dictC2TestCases[eMOI])
                                    {
                                        if ((int)testDetail.TestGroup == i)
                                        {
                                            TestSelectionNode testNode = new TestSelectionNode();
                                            testNode.Key = testDetail.DisplayName;
                                            testNode.Title = testDetail.DisplayName;
                                            // Tests are filtered only in engineer builds, and only
                                            // when engineer-mode data came back: a test is kept
                                            // when its display name, parsed as ComplianceTestEnum,
                                            // is in the whitelist. A null engineerMode keeps every
                                            // test.
                                            if (FWAppObj.FWHost.BuildMode == BuildMode.EngineerMode)
                                            {
                                                if (engineerMode != null)
                                                {
                                                    ComplianceTestEnum test = testDetail.DisplayName.GetEnumFromDescription<ComplianceTestEnum>();
                                                    bool add = engineerMode.TestCases.Contains(test);
                                                    if (add)
                                                    {
                                                        groupNode.Children.Add(testNode);
                                                    }
                                                }
                                                else
                                                {
                                                    groupNode.Children.Add(testNode);
                                                }
                                            }
                                            else
                                            {
                                                groupNode.Children.Add(testNode);
                                            }
                                        }
                                    }
                                    // Groups left with no tests after filtering are not sent to
                                    // the client.
                                    if(groupNode.Children.Count > 0)
                                     testCaseList.Add(groupNode);
                                }
                            }
                            else
                            {
                                // Families other than the PD 3.2 ones are returned flat, one node
                                // per test, with the same engineer-mode filtering as the grouped
                                // branch.
                                foreach (TestCaseDetails testDetail in dictC2TestCases[eMOI])
                                {
                                    if (FWAppObj.FWHost.BuildMode == BuildMode.EngineerMode)
                                    {
                                        if (engineerMode != null)
                                        {
                                            ComplianceTestEnum test = testDetail.DisplayName.GetEnumFromDescription<ComplianceTestEnum>();
                                            bool add = engineerMode.TestCases.Contains(test);
                                            if (add)
                                            {
                                                testCaseList.Add(new TestSelectionNode() { Key = testDetail.DisplayName, Title = testDetail.DisplayName });
                                            }
                                        }
                                        else
                                        {
                                            testCaseList.Add(new TestSelectionNode() { Key = testDetail.DisplayName, Title = testDetail.DisplayName });
                                        }
                                    }
                                    else
                                    {
                                        testCaseList.Add(new TestSelectionNode() { Key = testDetail.DisplayName, Title = testDetail.DisplayName });
                                    }
                                }
                            }
                            // A family whose tests were all filtered out is omitted from the tree.
                            if (testCaseList.Count > 0)
                            {
                                TestSelectionNode moiListWithChild = new TestSelectionNode() { Key = eMOI.GetEnumDescription(), Title = eMOI.GetEnumDescription(), Children = testCaseList };
                                C2_CTS_Info ctsInfo = null;
                                // CTS version and tags are attached only when CTS information
                                // exists for the family. Otherwise the node goes out without them.
                                USB_PDModule.ModuleHelper.dictCTSInfo.TryGetValue(eMOI, out ctsInfo);
                                if (ctsInfo != null)
                                {
                                    moiListWithChild.CTSVersion = ctsInfo.strCTS_Version;
                                    moiListWithChild.lsTags = updateTagPDAppMode(eMOI);
                                }
                                TestSelectionNodeList.Add(moiListWithChild);
                            }
                        }
                    }

                    TestSelectionNode moiListWithChildTests = new TestSelectionNode();
                    if (TestSelectionNodeList.Count > 0)
                    {
                        // The root title depends on the application read mode: Default gives "C2
                        // Test Cases" and any other mode "V-EPR Test Cases".
                        if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.Default)
                        {
                            moiListWithChildTests.Key = "C2 Test Cases";
                            moiListWithChildTests.Title = "C2 Test Cases";
                        }
                        else
                        {
                            moiListWithChildTests.Key = "V-EPR Test Cases";
                            moiListWithChildTests.Title = "V-EPR Test Cases";
                        }
                        moiListWithChildTests.Children = TestSelectionNodeList;
                    }
                    // Added even when no family qualified; in that case the root keeps its default
                    // key and title and its original children.
                    MOIListWithChildTests.Add(moiListWithChildTests);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"C2WebApp.Controllers.TestConfigurationController -> GetTestCaseList {ex}");
            }
            return MOIListWithChildTests;
        }

        /// <summary>
        /// Only the Cob family carries a tag, the description of C2Tags.TR_013. Every other family
        /// gets an empty list.
        /// </summary>
        private List<string> updateTagPDAppMode(PDAppMode moi)
        {
            List<string> retuTag = new List<string>();
            try
            {
                List<C2Tags> lst = new List<C2Tags>();
                if (moi == PDAppMode.Cob)
                {
                    lst = new List<C2Tags>() { C2Tags.TR_013 };
                }
                else
                {
                    lst = new List<C2Tags>();
                }
                if (lst.Count > 0)
                {
                    foreach (C2Tags tag in lst)
                    {
                        retuTag.Add(tag.GetEnumDescription());
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ex} - {MethodBase.GetCurrentMethod().Name}");
            }
            return retuTag;
        }


        /// <summary>
        /// Returns display names for the ComplianceTestEnum values strictly between the two named
        /// members, excluding both. Example: if they were 40 and 45, values 41 to 44 would be
        /// listed. Adjacent members give an empty list.
        /// </summary>
        [HttpGet]
        [Route("GetQcLegacyTestCaseList")]
        public List<string> GetQcLegacyTestCaseList()
        {
            List<string> testCaseList = new List<string>();
            try
            {
                int startIdx = (int)ComplianceTestEnum.CmdChargerStartupSrcPdo5V20MSPD2 + 1;
                int endIdx = (int)ComplianceTestEnum.ResponseTimeOut3sSnkSinglePD3 - 1;
                for (int i = startIdx; i <= endIdx; i++)
                {
                    testCaseList.Add(USB_PDModule.ModuleHelper.GetTestCaseDisplayName((ComplianceTestEnum)i));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"C2WebApp.Controllers.TestConfigurationController -> GetQcLegacyTestCaseList {ex}");
            }
            return testCaseList;
        }

        /// <summary>
        /// Runs a VISA instrument scan and returns only each instrument's VISA name, in scan order.
        /// No error handling is done here, so a failure in the scan reaches the framework as a
        /// failed request.
        /// </summary>
        [HttpGet]
        [Route("GetEloadsOnScan")]
        public ActionResult<List<string>> GetEloadsOnScan()
        {
            List<TestEquipmentInfo> eloads = new List<TestEquipmentInfo>();
            BRIVATRAVisaIO visaIO = new BRIVATRAVisaIO();
            visaIO.GetAllVISAInstruments(ref eloads);
            List<string> displayeloads = new List<string>();
            for (int i = 0; i < eloads.Count; i++)
            {
                displayeloads.Add(eloads[i].VisaName);
            }
            return displayeloads;
        }

        /// <summary>
        /// Stores the chosen VISA address before connecting, so the address is kept even when the
        /// connection fails. The connect result is saved for GetEloadConnected to report.
        /// </summary>
        [HttpPut]
        [Route("PutSelectedEload/{selectedEload}")]
        public void PutSelectedEload(string selectedEload)
        {
            USB_PDModule.ModuleHelper.ELOAD_VISA_ADDR = selectedEload;
            USB_PDModule.DMMControl dMMControl = new USB_PDModule.DMMControl();
            USB_PDModule.ModuleHelper.IsEloadConnected = dMMControl.Connect(selectedEload);
        }

        /// <summary>
        /// Reports the result of the last PutSelectedEload connect attempt.
        /// </summary>
        [HttpGet]
        [Route("GetEloadConnected")]
        public bool GetEloadConnected()
        {
            return USB_PDModule.ModuleHelper.IsEloadConnected;
        }


        /// <summary>
        /// This and the other Put…Configuration endpoints below pass the posted model straight to
        /// the matching update method on C2Engine.TestCfg, without checks or error handling.
        /// </summary>
        [HttpPut]
        [Route("PutMfiChargerTestConfiguration")]
        public void PutMfiChargerTestConfiguration([FromBody] C2MoiConfigurations.MfiChargerConfiguration mfiChargerConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateMfiChargerTestConfiguration(mfiChargerConfig);
        }

        //Added to set the order of test selection
        private System.Collections.Specialized.OrderedDictionary setMoiOrder(List<string> testList)
        {
            // Produces an insertion-ordered dictionary of PDAppMode keys, each with an empty test
            // list, ordered by where each family's description appears in testList. Example:
            // testList ["B", "A"], where A and B describe two families, yields B's family first.
            // Descriptions not found in the list are skipped.
            OrderedDictionary dict = new OrderedDictionary();
            Dictionary<int, PDAppMode> unorderedDict = new Dictionary<int, PDAppMode>();
            foreach (PDAppMode enumValue in Enum.GetValues(typeof(PDAppMode)))
            {
                string description = enumValue.GetEnumDescription();
                if (testList.Contains(description))
                {
                    int index = testList.IndexOf(description);
                    // Keyed by the position of the description in testList; an alias returns the same value twice.
                    unorderedDict[index] = enumValue;
                }
            }
            // Sorting the position keys restores the list's order, since the enum is walked in
            // declaration order rather than list order.
            List<int> keys = unorderedDict.Keys.ToList();
            keys.Sort();
            foreach (int key in keys)
            {
                PDAppMode enumValue = unorderedDict[key];
                dict.Add(enumValue, new List<TestCaseDetails>());
            }
            return dict;
        }

        /// <summary>
        /// API to receive and execute test list
        /// </summary>
        /// <param name="selectedTestIds">selected test list of testtype enum names</param>
        [HttpPost]
        [Route("PostTestListToExecute/{RerunCount}")]
        public void PostTestListToExecute(int RerunCount, [FromBody] List<string> selectedTestIds)
        {
            // A plain test-list run turns five-port mode off and resets the CC-line LSADC data
            // before starting.
            FWAppObj.FWHost.FivePortEnabled = false;
            ControllerHelper.ResetCCLine_LSADC_Data();
            // Maps the requested rerun count to the count handed to the engine. Example: 0 becomes
            // 1 and 2 becomes 3, so a nonzero value means extra passes after the first.
            if (RerunCount == 0)
                RerunCount = 1;
            else
                RerunCount++;
            ExecuteTestCases(RerunCount, selectedTestIds);
        }

        /// <summary>
        /// Starts the engine's execution thread only while the host is waiting for a command. In
        /// any other state nothing is queued: the state is logged and a message tells the user to
        /// restart the application.
        /// </summary>
        private void ExecuteTestCases(int RerunCount, List<String> selectedTestIds)
        {
            try
            {
                if (FWAppObj.FWHost.HostState == HostState.WaitingforCommand)
                {
                    ControllerHelper.C2Engine.StartTestExecutionThread(selectedTestIds, RerunCount);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"TestConfigurationController : critical error : App state: " + FWAppObj.FWHost.HostState.DeclaredName());

                    FWAppObj.FWHost.ShowMessage("Test execution is already in progress. To stop the ongoing test execution, force stop the C2 Browser application and launch it again");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"TestConfigurationController : critical error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the common settings through FWAppObj.FWHost.PropertyBag, then copies the
        /// packet-log, signal-log and VBUS-sense switches into ModuleHelper flags.
        /// </summary>
        [HttpPut]
        [Route("PutCommonTestConfiguration")]
        public void PutCommonTestConfiguration([FromBody] C2MoiConfigurations.CommonTestConfiguration cfg)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CommonTestCaseCfg, cfg);
            ModuleHelper.IsJsonExportEnabled = cfg.EnablePacketLog;
            ModuleHelper.IsCSVExportEnabled = cfg.EnableSignalLog;
            ModuleHelper.IsVbusSenseEnable = cfg.EnableVbusSense;
            
        }

        /// <summary>
        /// The catch-all {*Certification} route parameter takes the rest of the path as one value,
        /// so a description containing slashes still arrives whole. It is parsed back to
        /// MoiCertification and stored for ShouldMoiBeAdded and GetCertificationFilter.
        /// </summary>
        [HttpPut]
        [Route("PutCertificationFilter/{*Certification}")]
        public void PutCertificationFilter(string Certification)
        {
            MoiCertification certification = Certification.GetEnumFromDescription<MoiCertification>();
            _propertyBag.UpdateProperty(PropertyItem.MoiCertificationType, certification);
        }

        [HttpPut]
        [Route("PutDeterministicConfiguration")]
        public void PutDeterministicConfiguration([FromBody] C2MoiConfigurations.DeterministicConfiguration detConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateDeterministcConfiguration(detConfig);
        }

        [HttpPut]
        [Route("PutDpAltConfiguration")]
        public void PutDpAltConfiguration([FromBody] C2MoiConfigurations.DpAltModeConfiguration dpAltConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateDpAltConfiguration(dpAltConfig);
        }


        [HttpPut]
        [Route("PutFunctionalConfiguration")]
        public void PutFunctionalConfiguration([FromBody] C2MoiConfigurations.FunctionalConfiguration functionalConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateFunctionalConfiguration(functionalConfig);
        }

        [HttpPut]
        [Route("PutQC3Configuration")]
        public void PutQC3Configuration([FromBody] C2MoiConfigurations.Qc3Configuration qc3Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateQC3Configuration(qc3Config);
        }

        [HttpPut]
        [Route("PutQC4Configuration")]
        public void PutQC4Configuration([FromBody] C2MoiConfigurations.Qc4Configuration qc4Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateQC4Configuration(qc4Config);
        }

        [HttpPut]
        [Route("PutPdMergedConfiguration")]
        public void PutPdMergedConfiguration([FromBody] C2MoiConfigurations.PDMConfiguration pdmconfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdatePDMConfiguration(pdmconfig);
        }
        
        [HttpPut]
        [Route("PutSPTConfiguration")]
        public void PutSPTConfiguration([FromBody] C2MoiConfigurations.SptConfiguration sptConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateSPTConfiguration(sptConfig);
        }

        [HttpPut]
        [Route("PutTBTConfiguration")]
        public void PutTBTConfiguration([FromBody] C2MoiConfigurations.TbtConfiguration tbtConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateTBTConfiguration(tbtConfig);
        }

        [HttpPut]
        [Route("PutPd2Configuration")]
        public void PutPd2Configuration([FromBody] C2MoiConfigurations.Pd2Configuration tpd2Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdatePd2Configuration(tpd2Config);
        }


        [HttpPut]
        [Route("PutPd3Configuration")]
        public void PutPd3Configuration([FromBody] C2MoiConfigurations.Pd3Configuration tpd3Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdatePD3Configuration(tpd3Config);
        }

        [HttpPut]
        [Route("PutCBConfiguration")]
        public void PutCBConfiguration([FromBody] C2MoiConfigurations.CBConfiguration cbConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateCBConfiguration(cbConfig);
        }

        [HttpPut]
        [Route("PutBC_1_2Configuration")]
        public void PutBC_1_2Configuration([FromBody] C2MoiConfigurations.BC_1_2_Configuration bc1_2Config)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateBC_1_2Configuration(bc1_2Config);
        }

        /// <summary>
        /// Sets the interruption flag before asking the engine to stop, so execution code that
        /// checks the flag can see it. The finally block clears the Ethernet force-stop flag even
        /// when the stop throws, and any exception is dropped.
        /// </summary>
        [HttpGet]
        [Route("StopTestExecution")]
        public void StopTestExecution()
        {
            try
            {
                ModuleHelper.bIsTestExecutionInterrupted = true;
                ControllerHelper.C2Engine.StopTestExecution(false);
            }
            catch (Exception)
            {
            }
            finally
            {
                EthernetCommunication.IsThreadForceStopped = false;
            }

        }


        [HttpPut]
        [Route("PutUSBPDFunctionalityConfiguration")]
        public void PutUSBPDFunctionalityConfiguration([FromBody] C2MoiConfigurations.USBPDfunctionalityConfiguration usbPDFunConfig)
        {
            ControllerHelper.C2Engine.TestCfg.UpdateUSBPDFunConfiguration(usbPDFunConfig);
        }

        /// <summary>
        /// Decides whether a test family is shown under the stored certification, and as a side
        /// effect copies that certification into ModuleHelper.CurrentCertification on every call.
        /// The stored property must hold a MoiCertification, because the cast unboxes it.
        /// </summary>
        bool ShouldMoiBeAdded(AppFrameWork.PDAppMode moiName)
        {
            //Current Certification
            Object certObj = _propertyBag.GetPropertyValue(PropertyItem.MoiCertificationType);
            ModuleHelper.CurrentCertification = (MoiCertification)certObj;
            // The switch matches the boxed value against each enum constant. The two grouped cases
            // fall through to a break and then to the false at the end for families they do not
            // list. Example: PD_3_0_Certification with the Cob family returns false.
            switch (certObj)
            {
                // AllMoi shows every family, including ones that no other case lists.
                case MoiCertification.AllMoi:
                    return true;
                // PD_3_0_Certification, PD_3_0_Certification_WoCommon, PD_3_1_Certification and
                // PD_3_2_Certification are one value (PD3): its case keeps the families of all four.
                case MoiCertification.PD_3_0_Certification:
                    if (moiName == PDAppMode.FW || moiName == PDAppMode.QC4 ||
                        moiName == PDAppMode.PD3 || moiName == PDAppMode.DPAltMode ||
                        moiName == PDAppMode.Compliance || moiName == PDAppMode.TBT ||
                        moiName == PDAppMode.BatteryCharging || moiName == PDAppMode.QC3 ||
                        moiName == PDAppMode.B2S || moiName == PDAppMode.FunctionalTests)
                    {
                        return true;
                    }
                    break;
                // PD_2_0_Certification and PD_2_0_BC_Certification are one value (USB_PD2_and_USB3_1).
                case MoiCertification.PD_2_0_Certification:
                    if (moiName == PDAppMode.B2S || moiName == PDAppMode.FW || moiName == PDAppMode.QC4 || moiName == PDAppMode.BatteryCharging)
                    {
                        return true;
                    }
                    break;
                // The other described certifications keep the families their names name.
                case MoiCertification.Non_PD_Type_C:
                    return moiName == PDAppMode.FunctionalTests;
                case MoiCertification.QC4:
                    return moiName == PDAppMode.QC4;
                case MoiCertification.QC_LEGACY:
                    return moiName == PDAppMode.QC3;
                case MoiCertification.TBT3:
                    return moiName == PDAppMode.TBT;
                case MoiCertification.DP:
                    return moiName == PDAppMode.DPAltMode;
                case MoiCertification.IEC_62680_Conformity:
                case MoiCertification.IEC_Safety_Testing:
                    return moiName == PDAppMode.IECConformance;
                case MoiCertification.Robustness_Testing:
                    return moiName == PDAppMode.USB_PD_functionality;
                // Any certification without a case hides every family.
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// This getter and those that follow return what the shared property bag holds for their
        /// item. They do no conversion or validation beyond the declared return type.
        /// </summary>
        [HttpGet]
        [Route("GetMfiChargerConfiguration")]
        public C2MoiConfigurations.MfiChargerConfiguration GetMfiChargerConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_MfiCharger);
        }

        [HttpGet]
        [Route("GetDeterministicConfiguration")]
        public C2MoiConfigurations.DeterministicConfiguration GetDeterministicConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_DeterministicCharger);
        }

        [HttpGet]
        [Route("GetDpAltConfiguration")]
        public C2MoiConfigurations.DpAltModeConfiguration GetDpAltConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_DpAlt);
        }


        [HttpGet]
        [Route("GetFunctionalConfiguration")]
        public C2MoiConfigurations.FunctionalConfiguration GetFunctionalConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Functional);
        }

        [HttpGet]
        [Route("GetPD3Configuration")]
        public C2MoiConfigurations.Pd3Configuration GetPD3Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_USBPD3);
        }

        [HttpGet]
        [Route("GetQC3Configuration")]
        public C2MoiConfigurations.Qc3Configuration GetQC3Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Qc3);
        }

        [HttpGet]
        [Route("GetQC4Configuration")]
        public C2MoiConfigurations.Qc4Configuration GetQC4Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Qc4);
        }

        [HttpGet]
        [Route("GetPdMergedConfiguration")]
        public C2MoiConfigurations.PDMConfiguration GetPdMergedConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_PDM);
        }

        [HttpGet]
        [Route("GetBC_1_2Configuration")]
        public C2MoiConfigurations.BC_1_2_Configuration GetBC_1_2Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_BC1_2);
        }

        [HttpGet]
        [Route("GetSPTConfiguration")]
        public C2MoiConfigurations.SptConfiguration GetSPTConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Spt);
        }

        [HttpGet]
        [Route("GetTBTConfiguration")]
        public C2MoiConfigurations.TbtConfiguration GetTBTConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Thunderbolt);
        }

        [HttpGet]
        [Route("GetPD2Configuration")]
        public C2MoiConfigurations.Pd2Configuration GetPD2Configuration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Pd2);
        }

        [HttpGet]
        [Route("GetCBConfiguration")]
        public C2MoiConfigurations.CBConfiguration GetCBConfiguration()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.Moi_Cb);
        }

        /// <summary>
        /// Returns the stored certification as its description, the same form that
        /// PutCertificationFilter accepts, so the client can send it straight back.
        /// </summary>
        [HttpGet]
        [Route("GetCertificationFilter")]
        public string GetCertificationFilter()
        {
            MoiCertification Certification = _propertyBag.GetPropertyValue(PropertyItem.MoiCertificationType);
            return Certification.GetEnumDescription();
        }

        [HttpGet]
        [Route("GetCommonTestConfiguration")]
        public C2MoiConfigurations.CommonTestConfiguration GetCommonTestCaseCfg()
        {
            return _propertyBag.GetPropertyValue(PropertyItem.CommonTestCaseCfg);
        }

        /// <summary>
        /// Returns four cable names, one for each calibration location 1 to 4, in order, when the
        /// controller answers its version read. A location without IR-drop calibration data gives
        /// an empty string so that positions stay aligned. Example: data only at location 2 gives
        /// ["", name, "", ""]. With no controller connection the list is empty.
        /// </summary>
        [HttpGet]
        [Route("GetCableName")]
        public List<string> GetCableName()
        {
            List<string> cableName = new List<string>();
            try
            {
                bool connection = ControllerHelper.C2Controller.ReadControllerVersion();
                if (connection)
                {
                    // Two counters advance together: enum_ walks cable locations 1 to 4 while ix
                    // walks TestCable values 0 to 3.
                    for (int ix = 0, enum_ = 1; enum_ <= 4; enum_++, ix++)
                    {
                        BeltaRex.SysData.CustomizedCableIRDrop IrCableInfo = null;

                        BeltaRex.PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData.TryGetValue((TestCableLocation)enum_, out IrCableInfo);
                        if (IrCableInfo != null)
                        {
                            string desc = ((TestCable)ix).GetEnumDescription();
                            cableName.Add(IrCableInfo.CableName);
                        }
                        else
                        {
                            cableName.Add("");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetCableName-> " + ex.ToString());
            }
            return cableName;
        }

    }
}
