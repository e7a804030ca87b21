/*
 * Runs the selected USB PD compliance test cases against the tester hardware, and can also replay
 * a single test offline from a captured trace. ExecuteTestCases is the live entry point. It prunes
 * the test list to the merged PD range and captures DUT details once through CTSStart. For each
 * selected, supported test it creates the script class by reflection and sends it down either the
 * firmware-validated path or the analyser path. Both paths run PreConfigure,
 * StartOfTestCaseExecution, Configure, Execute with PacketInitStatus, optional HSADC capture,
 * Validate, common checks, PostValidate, then EndOfTestcaseExecution and reporting. State is
 * shared through the two helpers, ModuleHelper statics, FWAppObj.FWHost flags and the static
 * common-check engine, which is why TestSpecificReset and ResetDefaultAPI clear leftovers between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using System.Threading;
using System.Reflection;
using BeltaRex;
using Brivatra.Core.FilesManager;
using AppFrameWork.C2MoiConfigurations;
using USB_PDModule.USBPD_Rev2.common_check;
using System.Text;
using System.IO;
using System.Windows.Forms;
using AppFrameWork.RealTimeDataModule;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// USB 2.0 Engine class contains all methods to execute the test cases
    /// </summary>
    class USB_2_0_Engine
    {
        /// <summary>
        /// Config helper obtained from GetPDConfigHelper. It carries the controller (m_objPDCtrl),
        /// the streamer service (StrmServ), the streamer requisites used when a streamer starts,
        /// and MessageGroup_Consolidated. Test scripts fill MessageGroup_Consolidated during
        /// Configure, and Execute pushes it to the firmware.
        /// </summary>
        public USBPDConfigHelper m_ObjCommhelper = null;
        /// <summary>
        /// Validation helper built over the same config helper. This engine reads and writes the
        /// FW-implemented and HSADC-required test lists, the bring-up results, the supported PD
        /// modes, the offline flag and the DUT power profiles through it.
        /// </summary>
        public PDValidationHelper m_objValidationhelper = null;
        /// <summary>
        /// Static so the static methods EPRTestCaseSelectionCheck and UpdateCommonChkProcTstRes can
        /// reach it. Each constructor call replaces it, so the common-check data gathered belongs
        /// to the most recently constructed engine.
        /// </summary>
        public static Common_Check_Engine ObjCCEngine;
        /// <summary>
        /// Protocol capture index recorded right after the DUT-details bring-up in CTSStart.
        /// UpdateAMSDetailsForTestCase subtracts it so AMS indices count from after that bring-up.
        /// It stays 0 for Hub DUTs and on offline runs, where CTSStart is not called.
        /// </summary>
        private int iDUTDetailsPacketListableCount = 0;
        /// <summary>
        /// Assertion-count validator that PostValidate applies to each test's validation result.
        /// </summary>
        private TCValidation AsrtValHelper = null;
        /// <summary>
        /// Static report-style flag. The constructor clears it, live runs set it true, and
        /// ExecuteTestCasesOffline copies it from its oldRep argument.
        /// </summary>
        public static bool IsOldRep;

        /// <summary>
        /// EPR sink operational PDP taken from the captured DUT messages in ConstructDUTData. It is
        /// set to 0 when the message or element is missing, or when the negotiated sink PDP is 23
        /// or less.
        /// </summary>
        public static uint eprSnkOpPDP;

        /// <summary>
        /// The order of construction matters: the validation helper needs the config helper, and
        /// the common-check engine needs both. VIF fields are loaded last, once all three exist.
        /// </summary>
        public USB_2_0_Engine()
        {
            m_ObjCommhelper = USBPDConfigHelper.GetPDConfigHelper;
            m_objValidationhelper = new PDValidationHelper(m_ObjCommhelper);
            ObjCCEngine = new Common_Check_Engine(m_ObjCommhelper, m_objValidationhelper);
            // Loads VIF-derived fields into the validation helper before any test or offline
            // replay can use it.
            m_objValidationhelper.UpdateVIFFields();
            AsrtValHelper = new TCValidation();
            // These statics outlive any single engine, so each new engine starts them from false
            // and 0 rather than inheriting the previous run's values.
            IsOldRep = false;
            eprSnkOpPDP = 0;
        }

        /// <summary>
        /// Live run over the whole selection. activeMOI chooses the list: PDMIEC uses
        /// TestCaseList_IEC, and any other mode uses TestCaseList. Any exception is logged and ends
        /// the loop, which abandons the remaining tests. The finally block restores controller and
        /// host flags on every exit, including the early return when pre-validation fails.
        /// </summary>
        public void ExecuteTestCases(Generate_BRIVATRA_Report_Module report_Module, PDAppMode activeMOI = PDAppMode.PinnedPD)
        {
            try
            {
                // Update Test implementation initially because test steps can be executed while edit the test handler
                FWAppObj.FWHost.PDMCurrentTestFWImpl = false;
                // Both host-wide flags are cleared here and again before each test, because
                // firmware-implemented tests and the inrush handling in PostValidate read them.
                FWAppObj.FWHost.DisableADC_CCLineRawDataDecode = false;
                FWAppObj.FWHost.PDMTestCaseExecutionStatus = false;

                ModuleHelper.PDMCheckLegacyModeFlag();

                // Three parses of the bring-up JSON data, all done before anything in the run
                // reads the bring-up sections.
                m_objValidationhelper.PDMBUJsonParser();
                m_objValidationhelper.PDMBUJsonParserNew();
                m_objValidationhelper.PDMBUJsonParserNew_AllTestCase();
                // A live run, so TestSpecificReset will talk to the controller instead of skipping
                // the hardware reset.
                m_objValidationhelper.IsOffLineValidation = false;
                m_objValidationhelper.SetReportModuleObject(report_Module);
                IsOldRep = true;
                // The result gates the whole run. When false, the else branch logs the end and
                // returns, and the finally block still resets the controller.
                bool exe = ModuleHelper.PreValidation(PDAppMode.PinnedPD);
                // Publishes ModuleHelper.onlyEPR and instantiates the common checks, so the checks
                // exist before any test's ValidateCommonCheckandCommonProc call.
                EPRTestCaseSelectionCheck();
                List<TestCaseDetails> execTstList = new List<TestCaseDetails>();
                // execTstList now refers to the same List object as ModuleHelper.TestCaseList (or
                // TestCaseList_IEC). The Remove calls below therefore change that shared list, and
                // the freshly created list is discarded.
                execTstList = ModuleHelper.TestCaseList;
                if (activeMOI == PDAppMode.PDMIEC)
                {
                    execTstList = ModuleHelper.TestCaseList_IEC;
                }

                if (exe)
                {
                    // Both lists are filled before the loop because HSADCConfiguration and the
                    // new-implementation path check HSADCCapReq for every test. Each call appends
                    // the entries again.
                    UpdateFWImp_TestCases();
                    UpdateHSADCReqTestCases();
                    // Remove Common Check and Common proc from test result
                    TestCaseDetails commonCheck = new TestCaseDetails(ComplianceTestEnum.COMMON_CHK_S2_2_0, "", TestGroup.PD2TestCases, null, "");
                    // Whether these Remove calls find a match depends on how TestCaseDetails
                    // defines equality, since the argument is a newly built object.
                    // UpdateCommonChkProcTstRes adds result-bearing entries for both after the
                    // loop.
                    execTstList.Remove(commonCheck);

                    commonCheck = new TestCaseDetails(ComplianceTestEnum.COMMON_PROC_S2_3_0, "", TestGroup.PD2TestCases, null, "");
                    execTstList.Remove(commonCheck);

                    // GetTestCaseObj searches this assembly for the script class of each test.
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    PDMConfiguration pdmConfig = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.applicationMOIConfigurations);
                    // A missing config or empty NoiseType gives 0. Otherwise the PD2NoiseType
                    // whose description matches the string is stored for the scripts to read.
                    ModuleHelper.NoiseTypePDM = string.IsNullOrEmpty(pdmConfig?.NoiseType) ? 0 : EnumHelper.GetEnumFromDescription<PD2NoiseType>(pdmConfig.NoiseType);

                    // Only the values between START_PD_MERGED and STOP_PD_MERGED are handled by this
                    // engine. The loop below skips anything outside them as well, so the two range
                    // checks must change together.
                    TestCaseDetails isAnyTestSelected = execTstList.Find(x => x.IsSelected && (int)x.TestCaseEnum > (int)ComplianceTestEnum.START_PD_MERGED && (int)x.TestCaseEnum < (int)ComplianceTestEnum.STOP_PD_MERGED);

                    // When nothing in range is selected, CTSStart, CTSStop and the common-check
                    // results are all skipped, and the run goes straight to the finally block.
                    if (isAnyTestSelected != null)
                    {
                        // Runs one DUT-details bring-up and stores the capture index that later
                        // AMS indices are offset by.
                        CTSStart();
                        if (ModuleHelper.NewAPIChanges)
                        {
                            // The VIF parameters and PDO lists go to the controller only when
                            // ModuleHelper.NewAPIChanges is set.
                            UpdateVIFData();
                        }
                        for (int k = 0; k < execTstList.Count; k++)
                        {
                            TestCaseDetails testObj = execTstList[k];
                            // Same range as the selection check above, but with inclusive bounds:
                            // a test equal to START_PD_MERGED or STOP_PD_MERGED passes here,
                            // although the check above excludes them.
                            if ((int)testObj.TestCaseEnum < (int)ComplianceTestEnum.START_PD_MERGED || (int)testObj.TestCaseEnum > (int)ComplianceTestEnum.STOP_PD_MERGED)
                                continue;
                            if (testObj.IsSelected && testObj.IsSupported)
                            {
                                // Cleared per test so a power test that enabled VBUS sensing does
                                // not leave it on for the next one.
                                FWAppObj.FWHost.IsPowerTestCaseEnableVbusSense = false;
                                // When other MOIs may not execute, only EPR-range tests run. The
                                // rest are skipped without any result update.
                                if (!ModuleHelper.otherMoiCanExecute && !ModuleHelper.CheckEPRTestCaseEnumRange(execTstList[k].TestCaseEnum))
                                    continue;

                                if (ModuleHelper.CheckEPRTestCaseEnumRange(testObj.TestCaseEnum))
                                {
                                    // Set per test and cleared in the finally block. EPR-range
                                    // tests in PD2 app mode keep it set even when they are then
                                    // marked not applicable.
                                    FWAppObj.FWHost.IsEPRMode = true;
                                    if (FWAppObj.FWHost.ApplicationType == AppType.PD2)
                                    {
                                        // The two named EPR cables and the active-cable controller
                                        // let the EPR test run. Any other cable marks it
                                        // NotApplicable with a message naming the EPR cable, and
                                        // the test is skipped.
                                        if (ModuleHelper.TestCable_P1 == TestCable.EPRcable || ModuleHelper.TestCable_P1 == TestCable.EPRCable_1_Meter || ModuleHelper.TestCable_P1 == TestCable.C2Controller_ActiveCable)
                                        {
                                            // Option to execute PD3 test cases for optional alt mode testing
                                        }
                                        else
                                        {
                                            // PD2 app mode is run with PD3 test cases. In EPR test cases need to be updated as not applicable
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                            testObj.TestResultObject.UpdateTestDesc(string.Format("Use the {0} to run this test case", TestCable.EPRcable.DeclaredName()), -1);
                                            continue;       // No need to execution the test case in non EPR mode
                                        }
                                    }
                                }
                                else
                                    FWAppObj.FWHost.IsEPRMode = false;

                                // A null type means no class in the assembly matches the test's
                                // declared name. The test is then skipped silently and keeps
                                // whatever result it had.
                                Type obj = GetTestCaseObj(assembly, testObj);
                                if (obj != null)
                                {
                                    //Reset all test specific changes before
                                    TestSpecificReset();
                                    // Besides choosing the path below, this writes
                                    // FWHost.PDMCurrentTestFWImpl, which StopStreamer_Prerequisite
                                    // reads to choose the capture stop time.
                                    bool isFWimplemented = FWImplementedTestCases(testObj.TestCaseEnum);

                                    FWAppObj.FWHost.DisableADC_CCLineRawDataDecode = false;
                                    FWAppObj.FWHost.PDMTestCaseExecutionStatus = false;

                                    // Every script class must have a constructor taking
                                    // (TestCaseDetails, USBPDConfigHelper, PDValidationHelper) and
                                    // must derive from TestCase. Otherwise this throws, and the
                                    // outer catch abandons the rest of the run.
                                    var testScriptObject = (TestCase)Activator.CreateInstance(obj, new object[] { testObj, m_ObjCommhelper, m_objValidationhelper });
                                    //Implementation where validation part is implemented in fw
                                    if (isFWimplemented)
                                    {
                                        // Static flag read outside this class. It is set per test,
                                        // before either path runs, so it matches the path taken.
                                        PDValidationHelper.IsNewImp = true;
                                        ExecuteTestCaseNewImplementation(testObj, testScriptObject);
                                    }
                                    //Analyser validation implementations
                                    else
                                    {
                                        PDValidationHelper.IsNewImp = false;
                                        ExecuteTestCaseOldImplementation(testObj, testScriptObject);
                                    }
                                }
                            }
                            else
                            {
                                // Selected but unsupported tests become NotApplicable with an
                                // empty description. Unselected tests are left untouched.
                                if (!testObj.IsSupported)
                                {
                                    // Update not supported and not executed test cases result as 'Not Applicable'                
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                    testObj.TestResultObject.UpdateTestDesc("");
                                }
                            }
                        }
                        // Runs after all tests so the common-check and common-procedure entries
                        // gather results from the whole run.
                        UpdateCommonChkProcTstRes();
                        // Restores every message category on both ports and resets the controller
                        // defaults.
                        CTSStop();
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, $"End of PDMerged Execution", DebLogIdentifier.DbgUI);
                    return;
                }

            }
            catch (Exception ex)
            {
                // A failure here ends the loop, so tests after the failing one are neither
                // executed nor marked.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every exit. It re-enables tester communication, waits 1 s, takes the
                // controller out of PDM mode, waits another 1 s, then clears the EPR and decode
                // flags so the next run starts clean.
                PDClassFactory.bIsPD_Merged_Active = false;
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                PDValidationHelper.WaitFor(1000);
                m_ObjCommhelper.m_objPDCtrl.SetPDMMode(false, false);
                PDValidationHelper.WaitFor(1000);
                FWAppObj.FWHost.IsEPRMode = false;
                FWAppObj.FWHost.DisableADC_CCLineRawDataDecode = false;
                FWAppObj.FWHost.PDMTestCaseExecutionStatus = false;

            }
        }
        /// <summary>
        /// Executes Legacy implementation test cases of Analyser validation
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="testScriptObject"></param>
        private void ExecuteTestCaseOldImplementation(TestCaseDetails testObj, TestCase testScriptObject)
        {
            try
            {
                // Each stamp stays empty when its stage is not reached, and the timing log prints
                // it blank.
                var testId = "";
                var endTime = "";
                var preConfigureTime = "";
                var ConfigureTime = "";
                var validateTime = "";
                var afterValidateTime = "";

                testId = DateTime.Now.ToString("HH:mm:ss");
                //validate for preconfigure        
                var PreConfigCompleted = testScriptObject.PreConfigure();

                // A false PreConfigure result skips the streamer, configuration and validation.
                // Only the packet table, the stop check and the timing log follow.
                if (PreConfigCompleted)    // Check the stopped actions
                {
                    // reset the test condition index count
                    ((USBPD_2_TestCase)testScriptObject).TestCondInd = 0;
                    // EPR SNK tests also stream port B with VCC1 and VBUS at a sub-sampling
                    // ratio of 10. Every other test disables port B, so a setting never carries
                    // over between tests.
                    if ((int)testObj.TestCaseEnum >= (int)ComplianceTestEnum.START_EPR_SNK && (int)testObj.TestCaseEnum <= (int)ComplianceTestEnum.STOP_EPR_SNK)
                    {
                        // Special handling for required streamers to stop and the other to start when power supply control can be taken
                        LSADC_Configuration cfg = new LSADC_Configuration();
                        List<LSADC_Channel> channel = new List<LSADC_Channel>();
                        channel.Add(LSADC_Channel.VCC1);
                        channel.Add(LSADC_Channel.VBUS);
                        m_ObjCommhelper.m_Stmr_Requisites.EnablePortB = true;
                        // Adds VCC1 and VBUS to the LSADC configuration already held by the
                        // requisites, rather than replacing it.
                        m_ObjCommhelper.m_Stmr_Requisites.m_LsadcCfg.AddChannelConfiguration(channel);
                        // Sub-sampling ratio 10 for this streamer start. The else branch only
                        // turns port B off, so it does not change the ratio.
                        m_ObjCommhelper.m_Stmr_Requisites.SubSamplingRatio = 10;
                    }
                    else
                    {
                        m_ObjCommhelper.m_Stmr_Requisites.EnablePortB = false;
                    }

                    // Starts the streamer and resets per-test controller state. It must come after
                    // the port B settings and before Configure, because the configured messages
                    // are captured by this streamer.
                    StartOfTestCaseExecution(testObj);
                    preConfigureTime = DateTime.Now.ToString("HH:mm:ss");
                    //update 2.0 variables according to S-Params file
                    bool IsExecute = ValidateSpecRev((USBPD_2_TestCase)testScriptObject);

                    //validate configuration part
                    var ConfigCompleted = testScriptObject.Configure();
                    if (ConfigCompleted)
                    {
                        ConfigureTime = DateTime.Now.ToString("HH:mm:ss");
                        // Only tests listed in HSADCCapReq start an HSADC read. Other tests pass
                        // through this call without effect.
                        HSADCConfiguration(testObj, true);

                        // Pushes the consolidated message group that Configure built to the
                        // firmware and acknowledges it so execution starts.
                        Execute();
                        // Waits until the firmware reports the group finished, or until the
                        // executed count reaches the message count, or until iMaxTimer one-second
                        // polls pass with no progress.
                        FwConfigStatus FwStatus = PacketInitStatus(m_ObjCommhelper.MessageGroup_Consolidated.msgList.Count, m_objValidationhelper.iMaxTimer);

                        int ExpectedCapCnt;
                        double WaitTime;
                        // WaitTime is not used here. WaitforHSADCCapture fetches the same value
                        // itself to use as its data-count threshold.
                        ExpectedCapCnt = m_objValidationhelper.GetHSADCCaptureCount(testObj.TestCaseEnum, out WaitTime);
                        FWAppObj.FWHost.RTDataManager.HSADCCfg.CaptureCnt = ExpectedCapCnt;
                        // Called for every test on this path. With an expected count of 0 it only
                        // logs and returns without touching the HSADC thread.
                        WaitforHSADCCapture(testObj, ExpectedCapCnt);

                        // Stays null when the spec-revision check fails. PostValidate then calls
                        // UpdateTestResult with Fail and the description "Test validation is not
                        // updated".
                        PDTestResult testcasevalidation = null;

                        if (IsExecute)
                        {
                            validateTime = DateTime.Now.ToString("HH:mm:ss");
                            //Validate Test specific test cases like Response for Extended Mesgs, Verify Step Type
                            testcasevalidation = testScriptObject.Validate();
                            afterValidateTime = DateTime.Now.ToString("HH:mm:ss");
                            //Common check and proc validation
                            ValidateCommonCheckandCommonProc(testScriptObject.ObjTestCaseDetails);
                        }

                        // Merges bring-up and validation results and marks Fail when any
                        // group-command index is missing from the capture.
                        PostValidate(testObj, testcasevalidation, FwStatus);
                        // Drains remaining packets and gives the real-time data manager the stop
                        // time up to which ADC data must be read.
                        StopStreamer_Prerequisite();
                    }
                    else
                    {
                        ConfigureTime = DateTime.Now.ToString("HH:mm:ss");
                        // Configure failed, so no group command ran, but the common checks still
                        // run over what was captured.
                        ValidateCommonCheckandCommonProc(testScriptObject.ObjTestCaseDetails);
                    }

                    // IsExecute is passed as isSharedPort. When the spec check failed, the result
                    // is forced to incomplete and only the report is generated: the streamer is
                    // not stopped and no trace is saved.
                    EndOfTestcaseExecution(testObj, IsExecute);
                }

                // Runs whether or not PreConfigure succeeded, so each executed test gets its
                // packet tables and thread-state log.
                PopulateResultHtmlFile(testObj);
                //Check sop commands
                UserStoppedTestExecution();
                endTime = DateTime.Now.ToString("HH:mm:ss");
                FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.Testing, string.Format("------------------------------------------------------------------------------------------------\n" +
                    "Test Data {0} \n" +
                    "Overall time {1} - {2} \n" +
                    "Config time {3} - {4} \n" +
                    "Validate time {5} - {6}\n" +
                    "------------------------------------------------------------------------------------------------", testObj.TestCaseEnum.DeclaredName(), testId, endTime, preConfigureTime,
                        ConfigureTime, validateTime, afterValidateTime));
                 
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
     
     
        // Update Chp. 14-3 Updating VIF Fields
        private void UpdateVIFData()
        {
            try
            {
                // VIF Values
                PdmVifDataParameters data = new PdmVifDataParameters();
                // A missing element falls back to Status.NA, so only an explicit YES sets a flag.
                // The same pattern repeats for every boolean below.
                data.CaptiveCable = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HAS_CTI_IN_EPR_MODE) ?? Status.NA) == Status.YES;
                data.SopP = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_P_CAP) ?? Status.NA) == Status.YES;
                data.SopPP = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_DOUBLE_P_CAP) ?? Status.NA) == Status.YES;
                data.EprSupportedAsSnk = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_SUPPORTED_AS_A_SNK) ?? Status.NA) == Status.YES;
                data.EprSupportedAsSrc = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_SUPPORTED_AS_A_SRC) ?? Status.NA) == Status.YES;
                // The first two TestCable values by numeric value, plus the EPR cable and the
                // active-cable controller, set IsGRLSPL. The same cable test appears in
                // UpdateDUTDetailsUsingDUTMsgs.
                if (ModuleHelper.TestCable_P1 == (TestCable)0 || ModuleHelper.TestCable_P1 == (TestCable)1 || ModuleHelper.TestCable_P1 == TestCable.EPRcable || ModuleHelper.TestCable_P1 == TestCable.C2Controller_ActiveCable)
                {
                    data.IsGRLSPL = true;   // EPR cable can handle individual link training cable plug discovery
                }
                byte devType = 0;
                // Starts from the VIF device type, with NA when absent, before the product type
                // can override it.
                USBPDDeviceType devtyp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DEVICE_TYPE) ?? USBPDDeviceType.NA;

                ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_PRODUCT_TYPE);
                VIF_Product_Type? prodType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_PRODUCT_TYPE);
                // A missing product type becomes NA. A HUB product forces the device type to Hub
                // regardless of the VIF device type.
                if (prodType == null)
                    prodType = VIF_Product_Type.NA;
                else if (prodType == VIF_Product_Type.HUB)
                    devtyp = USBPDDeviceType.Hub;

                // Product type 0 together with a Hub device type is sent as Dongle. Any other pair
                // is sent as the device type's own byte.
                if (prodType == (VIF_Product_Type)0 && devtyp == USBPDDeviceType.Hub)
                    devType = (byte)USBPDDeviceType.Dongle;
                else
                    devType = (byte)devtyp;
                data.DeviceTypInByte = devType;

                // VDM product type falls back to NA when absent and is sent as a byte.
                data.ProductType = (byte)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VDM_PRODUCT_TYPE) ?? VDM_PRODUCT_Type_Cable.NA);
                data.IsEmarkCapCab = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.IS_CAP_CABBLE) ?? Status.NA) == Status.YES;
                data.IsDRSwapDFPSup = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.IS_DR_SWAP_TO_DFP_SUPPORTED) ?? Status.NA) == Status.YES;
                data.IsDRSwapUFPSup = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.IS_DR_SWAP_TO_UFP_SUPPORTED) ?? Status.NA) == Status.YES;
                data.IsHasInvariant = (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.vif_var_has_invariant_tdi_state_flag) ?? Status.NA) == Status.YES;
                var vif_var_dpd_power_as_source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.vif_var_dpd_power_as_source);
                // Power as source is taken from DecodedVal, while the PDO counts below use
                // SpecVal. A missing element leaves the default in the data object.
                if (vif_var_dpd_power_as_source != null) data.DpdPowAsSrc = (byte)vif_var_dpd_power_as_source.DecodedVal;

                var vif_var_d_num_source_pdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.vif_var_d_num_source_pdo);
                if (vif_var_d_num_source_pdo != null) data.DNumSrcPDO = (byte)vif_var_d_num_source_pdo.SpecVal;
                var vif_var_d_num_sink_pdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.vif_var_d_num_sink_pdo);
                if (vif_var_d_num_sink_pdo != null) data.DNumSnkPDO = (byte)vif_var_d_num_sink_pdo.SpecVal;

                // Update FR SWAP type
                var frSnkType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.fast_role_swap_initial_sink_support) ?? FRSwap.DoesNotSupport;

                var time_to_epr_ready = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.time_for_ready_for_epr);
                if (time_to_epr_ready != null)
                {
                    // Taken from SpecVal and narrowed to ushort. It is sent only when the element
                    // exists.
                    data.Time_to_EPR_Ready = (ushort)time_to_epr_ready.SpecVal;
                }
                data.FRSTypeCInitSnk = (byte)frSnkType;
                // The power interruption capability falls back to NA when absent.
                data.PowIntrAvail = (byte)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.POWER_INTERRUPTION_CAPABILITY) ??
                                          PowerInterruptionAvailable.NA);
                Dictionary<int, VIFComplexType> depcom = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                // Computed from the full source PDO set, before the dummy and EPR entries are
                // stripped, and sent along with the VIF data.
                bool snkflag = m_objValidationhelper.Is_SPR_AVS_PDO_Available(depcom);
                // Left enabled after the call. TestSpecificReset and ResetDefaultAPI set it back
                // later in the run.
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                m_ObjCommhelper.m_objPDCtrl.PDMVIFData(data, snkflag);
                // Dummy entries are removed before EPR entries, and the result replaces depcom
                // each time, so the controller receives only the remaining SPR source PDOs.
                depcom = m_objValidationhelper.RemoveDummyPDOFromVIFData(depcom);
                depcom = m_objValidationhelper.RemoveEPRVIFData(depcom);
                m_ObjCommhelper.m_objPDCtrl.VIFSrcPDOInfo(depcom);
                Dictionary<int, VIFComplexType> depcomsnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SinkPDOs;
                // Sink PDOs go through the same two-step filtering before being sent.
                depcomsnk = m_objValidationhelper.RemoveDummyPDOFromSnk(depcomsnk);
                depcomsnk = m_objValidationhelper.RemoveEPRSnkPDO(depcomsnk);
                m_ObjCommhelper.m_objPDCtrl.VIFSnkPDOInfo(depcomsnk);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Seeds ModuleHelper.onlyEPR with true, lets CheckOnlyEPRTestCase_Selected clear it, and
        /// instantiates the common checks in both cases, so the flag is only published for other
        /// readers.
        /// </summary>
        private static void EPRTestCaseSelectionCheck()
        {
            // Seeding true means that when no test in the merged range is selected, the run counts
            // as EPR-only.
            ModuleHelper.onlyEPR = true;
            ModuleHelper.onlyEPR = CheckOnlyEPRTestCase_Selected(ModuleHelper.onlyEPR);

            if (ModuleHelper.onlyEPR)
            {
                // EPR Test Case Selected
                ObjCCEngine.InstantiateAllChecks();
            }
            else
            {
                // Non EPR Test Case Selected
                ObjCCEngine.InstantiateAllChecks();
            }
        }

        /// <summary>
        /// Scans the shared test list for selected tests in the merged range. It returns false at
        /// the first one outside the inclusive START_EPR_SRC to STOP_EPR_POWER_SRC band, and
        /// otherwise returns the seed unchanged. For example, with one EPR source test and one
        /// protocol test selected, the protocol test makes it false.
        /// </summary>
        private static bool CheckOnlyEPRTestCase_Selected(bool onlyEPR)
        {
            for (int k = 0; k < ModuleHelper.TestCaseList.Count; k++)
            {
                TestCaseDetails testObj = ModuleHelper.TestCaseList[k];
                if ((int)testObj.TestCaseEnum < (int)ComplianceTestEnum.START_PD_MERGED || (int)testObj.TestCaseEnum > (int)ComplianceTestEnum.STOP_PD_MERGED)
                    continue;
                if (testObj.IsSelected)
                {
                    // START_EPR_SRC to STOP_EPR_POWER_SRC count as EPR here. This band is narrower than the one used
                    // by CheckEPRTestCaseEnumRange elsewhere, so both are kept separately.
                    if ((int)testObj.TestCaseEnum < (int)ComplianceTestEnum.START_EPR_SRC || (int)testObj.TestCaseEnum > (int)ComplianceTestEnum.STOP_EPR_POWER_SRC)
                    {
                        // Non EPR Test Case Selected
                        onlyEPR = false;
                        // One non-EPR selection is enough, so the scan stops there.
                        break;
                    }
                }
            }

            return onlyEPR;
        }
        /// <summary>
        /// Registers the tests whose execution waits on HSADC captures. HSADCConfiguration and
        /// ExecuteTestCaseNewImplementation test membership in this list. Each call appends the
        /// five entries again.
        /// </summary>
        private void UpdateHSADCReqTestCases()
        {// All test cases which requires HSADC capture
            try
            {
                m_objValidationhelper.HSADCCapReq.Add(ComplianceTestEnum.PD2_Inrush_16_6_2);
                m_objValidationhelper.HSADCCapReq.Add(ComplianceTestEnum.PD2_Inrush_16_7_2);
                m_objValidationhelper.HSADCCapReq.Add(ComplianceTestEnum.PD2_Inrush_16_8_1);
                m_objValidationhelper.HSADCCapReq.Add(ComplianceTestEnum.PD2_Inrush_16_8_2);
                m_objValidationhelper.HSADCCapReq.Add(ComplianceTestEnum.PD2_Inrush_16_9_1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// All test cases which are implemented in FW concept
        /// </summary>
        private void UpdateFWImp_TestCases()
        {
            try
            {
                m_objValidationhelper.FwImpTestCases.Add(ComplianceTestEnum.PD2_Inrush_16_6_2);
                m_objValidationhelper.FwImpTestCases.Add(ComplianceTestEnum.PD2_Inrush_16_7_2);
                m_objValidationhelper.FwImpTestCases.Add(ComplianceTestEnum.PD2_Inrush_16_8_1);
                m_objValidationhelper.FwImpTestCases.Add(ComplianceTestEnum.PD2_Inrush_16_8_2);
                m_objValidationhelper.FwImpTestCases.Add(ComplianceTestEnum.PD2_Inrush_16_9_1);
                // Entries from here on are given by numeric enum value and are added as they
                // stand.
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)613);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)614);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)615);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)616);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)617);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)618);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)619);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)620);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)621);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)622);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)623);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)624);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)625);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)626);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)627);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)628);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)631);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)632);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)633);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)634);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)635);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)636);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)637);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)638);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)639);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)650);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)651);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)652);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)653);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)654);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)655);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)658);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)659);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)660);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)661);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)662);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)663);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)664);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)507);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)576);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)577);
                m_objValidationhelper.FwImpTestCases.Add((ComplianceTestEnum)549);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Waits for HSADC capture
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="ExpCapCnt"></param>
        /// 
        private void WaitforHSADCCapture(TestCaseDetails testObj, int ExpCapCnt)
        {
            try
            {
                // 500 polls at 600 ms each bound phase one to roughly 300 s.
                int HSADCTimeout = 500;
                int TimerCnt = 0;
                double WfmTranAvgTimeInMS;
                // The out value is used below as a threshold against HSADCCurrentPatternDataCnt:
                // once the data count passes it, the wait ends early.
                m_objValidationhelper.GetHSADCCaptureCount(testObj.TestCaseEnum, out WfmTranAvgTimeInMS);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Time opti HSADC wait start " + DateTime.Now.ToString(), DebLogIdentifier.DbgUI);
                if (ExpCapCnt > 0)
                {
                    int HsadcCnt = 0;
                    HsadcCnt = GetHSADCWfmCnt();
                    bool IsProperData = true;
                    bool IsVdpwrCaptured = IsVdpwrComparatorCapture();
                    // The loop stops one short of the expected count. For example, an expected
                    // count of 4 ends the wait once 3 trace files exist.
                    while (!IsVdpwrCaptured && HsadcCnt < ExpCapCnt - 1 && ExpCapCnt > 1)
                    {
                        HsadcCnt = GetHSADCWfmCnt();

                        // Shows progress in the test description while waiting, such as "2/4
                        // captures completed".
                        testObj.TestResultObject.TestDesc = $"{HsadcCnt}/{ExpCapCnt} captures completed";

                        PDValidationHelper.WaitFor(600);
                        TimerCnt++;
                        if (TimerCnt > HSADCTimeout)
                        {
                            // On timeout, phase two is skipped, but HSADC is still stopped and
                            // saved below.
                            IsProperData = false;
                            break;
                        }
                    }
                    if (IsProperData)
                    {
                        // Phase two ends after 30 one-second polls with no growth, after more than
                        // 300 polls that saw growth, or when the data count exceeds the threshold.
                        int MaxTimerCnt = 30;
                        int curr_Timer_cnt = 0;
                        int maxTimerCntExp = 300;
                        int exp_Timer_cnt = 0;
                        int Hsadc_Datacnt = FWAppObj.FWHost.RTDataManager.HSADCCurrentPatternDataCnt;
                        while (curr_Timer_cnt < MaxTimerCnt)
                        {
                            // Waiting for buffered data to free up
                            // Sometimes data size may remain same or increase due to multiple DMA capture
                            int Hsadc_Datacnt_Curr = FWAppObj.FWHost.RTDataManager.HSADCCurrentPatternDataCnt;
                            // Growth restarts the idle count and adds to the growth count. For
                            // example, data that keeps rising every second for over 300 s ends the
                            // wait through the growth limit.
                            if (Hsadc_Datacnt_Curr > Hsadc_Datacnt)
                            {
                                curr_Timer_cnt = 0;
                                exp_Timer_cnt++;
                            }
                            else
                            {
                                curr_Timer_cnt++;
                            }
                            if (exp_Timer_cnt > maxTimerCntExp)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Data recieved continuously for long time. Obtained byt cnt:{0}", Hsadc_Datacnt_Curr), DebLogIdentifier.DbgUI);
                                break;
                            }
                            // Past the threshold, it waits a further 2 s before stopping.
                            if (Hsadc_Datacnt_Curr > WfmTranAvgTimeInMS)
                            {
                                PDValidationHelper.WaitFor(2000);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Expected DMA count is reached. Exp byte " + string.Format("cnt:{0} Obtained byt cnt:{1}", WfmTranAvgTimeInMS, Hsadc_Datacnt_Curr), DebLogIdentifier.DbgUI);
                                break;
                            }
                            // Each poll compares against the previous reading, not the starting
                            // one.
                            Hsadc_Datacnt = Hsadc_Datacnt_Curr;
                            PDValidationHelper.WaitFor(1000); // Wait for data ready
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Time opti Obtained data cnt: {0}", FWAppObj.FWHost.RTDataManager.HSADCCurrentPatternDataCnt), DebLogIdentifier.DbgUI);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Time opti HSADC wait end " + DateTime.Now.ToString(), DebLogIdentifier.DbgUI);
                    // Stops the HSADC read and saves the captures. This happens on every exit from
                    // the waiting, including the timeout.
                    HSADCConfiguration(testObj, false);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Time opti save and stop thread complete " + DateTime.Now.ToString(), DebLogIdentifier.DbgUI);
                    // For non-comparator captures, the final trace-file count replaces the
                    // progress text as the recorded description.
                    if (!IsVdpwrCaptured)
                    {
                        HsadcCnt = GetHSADCWfmCnt();
                        testObj.TestResultObject.TestDesc = "";
                        testObj.TestResultObject.UpdateTestDesc($"{HsadcCnt}/{ExpCapCnt} captures completed");

                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Get the captured HSADC waveform count
        /// </summary>
        /// <returns></returns>
        private int GetHSADCWfmCnt()
        {
            int HsadcWfrmCnt = 0;
            try
            {
                HsadcWfrmCnt = FWAppObj.FWHost.RTDataManager.HSADCCfg.TraceFiles.Count;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return HsadcWfrmCnt;
        }
        /// <summary>
        /// Updates common check and common proc test results to the main dictionary
        /// </summary>
        public static void UpdateCommonChkProcTstRes()
        {
            try
            {
                // Rebuilt on every call, so IEC results never accumulate across runs.
                ModuleHelper.CommonCheckTestResult_IEC = new List<TestCaseDetails>();
                //Check for Common check and Common CHeck proc in test case list
                TestCaseDetails testObj = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == ComplianceTestEnum.COMMON_CHK_S2_2_0 || x.TestCaseEnum == ComplianceTestEnum.COMMON_PROC_S2_3_0);

                if (testObj == null)
                {
                    var Name = EnumHelper.GetEnumDescription(ComplianceTestEnum.COMMON_CHK_S2_2_0);
                    var commonCheck = new TestCaseDetails(ComplianceTestEnum.COMMON_CHK_S2_2_0, Name,
                        TestGroup.PD2TestCases, null, "2.1");
                    commonCheck.IsSelected = true;
                    commonCheck.MoiEnumValue = PDAppMode.PinnedPD;
                    // With no check data, neither entry is created and the IEC list stays empty.
                    if (ObjCCEngine.ComChkProcData.Count > 0)
                    {
                        // true selects the common-check key range in UpdateTestCaseDetails. The
                        // procedure entry below passes false for the procedure range.
                        UpdateTestCaseDetails(commonCheck, ObjCCEngine.ComChkProcData, true);
                        if (FWAppObj.FWHost.AppdModePD != PDAppMode.PDMIEC)
                        {
                            ModuleHelper.TestCaseList.Add(commonCheck);
                        }
                        else
                        {
                           // In IEC mode an entry with no results is dropped. Outside IEC it is
                           // appended even when empty and is then marked NotApplicable.
                           if (commonCheck.TestResultObject.TestList.Count > 0) ModuleHelper.CommonCheckTestResult_IEC.Add(commonCheck);
                        }

                        Name = EnumHelper.GetEnumDescription(ComplianceTestEnum.COMMON_PROC_S2_3_0);
                        commonCheck = new TestCaseDetails(ComplianceTestEnum.COMMON_PROC_S2_3_0, Name, TestGroup.PD2TestCases, null, "2.2");
                        commonCheck.IsSelected = true;
                        commonCheck.MoiEnumValue = PDAppMode.PinnedPD;
                        UpdateTestCaseDetails(commonCheck, ObjCCEngine.ComChkProcData, false);
                        if (FWAppObj.FWHost.AppdModePD != PDAppMode.PDMIEC)
                        {
                            ModuleHelper.TestCaseList.Add(commonCheck);
                        }
                        else
                        {
                            if (commonCheck.TestResultObject.TestList.Count > 0) ModuleHelper.CommonCheckTestResult_IEC.Add(commonCheck);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Execute selected test cases
        /// </summary>
        /// <param name="cfgDetails"> Pass configured or supported BU and its test condition as BU, Test conditions</param>
        /// <param name="tstResobj"> Pass the MOI's selected test condition object. If null given, application takes the selected test case for offline validation</param>
        /// <param name="oldRep"> pass this bool to which type of report needs to be created</param>
        /// <param name="repLoc"> Give this inputs if original report need to be generated</param>
        /// <returns></returns>
        public TestCaseDetails ExecuteTestCasesOffline_New(ConfiguredPacketDetails cfgDetails, TestCaseDetails tstResobj, bool oldRep, string repLoc = "")
        {
            TestCaseDetails tstRes = null;
            try
            {
                m_objValidationhelper.IsOffLineValidation = true;
                // Forces the EPR fixture flag on for every offline replay.
                ModuleHelper.isEPRFixtureConnected = true;

                // Update Test implementation initially because test steps can be executed while edit the test handler
                UpdateFWImp_TestCases();

                // Loads the captured LSADC samples and calibration into the real-time data manager
                // so the validation reads the replayed signals.
                FWAppObj.FWHost.RTDataManager.SetPacketAndSignalData(ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.LSADCRawData,
                ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.CalibrationData);

                // Cleared so the report's AMS list holds only this replay's sequences.
                ModuleHelper.AMSSequence = new List<AMSDetailsHTMLView>();
                ComplianceTestEnum tc = ComplianceTestEnum.EPR_Protocol_4_4_0;
                tstRes = tstResobj;
                if (tstRes == null)
                {
                    tstRes = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == tc);
                    // With no test given, a fresh entry for EPR_Protocol_4_4_0 is built in the
                    // power test group with id "10" and replayed.
                    tstRes = new TestCaseDetails(tc, tc.DeclaredName() ?? "", TestGroup.PowerTestCases, null, "10");
                    tstRes.IsSelected = true;
                }
                else
                {
                    tstRes.IsSelected = true;
                    // Clears the previous replay's results so they don't merge into this one.
                    tstRes.TestResultObject.ResetTestResults();
                }

                if (tstRes.IsSelected)
                {
                    TestSpecificReset();
                    var assembly = Assembly.GetExecutingAssembly();

                    Type obj = GetTestCaseObj(assembly, tstRes);
                    if (obj != null)
                    {
                        // A null cfgDetails starts an empty set. Otherwise the applicable
                        // conditions below are added on top of the modes the caller passed in.
                        m_objValidationhelper.m_SupportedPDModes_Details = cfgDetails ?? new ConfiguredPacketDetails();
                        var testScriptObject = (TestCase)Activator.CreateInstance(obj, new object[] { tstRes, m_ObjCommhelper, m_objValidationhelper });

                        // Looks up the bring-up section for this test and the DUT type. If no
                        // section matches, the call on the Find result throws, the catch logs it,
                        // and no report is generated.
                        Dictionary<BringUpProcedure, List<PDM_TestConditions>> TstCondDetails = m_objValidationhelper.bUData_AllSections.Find(x => x.TestCase == testScriptObject.ObjTestCaseDetails.TestCaseEnum).GetTestConditionDetailsForDeviceType(ModuleHelper.DUTType_P1);
                        // Lets test-specific rules drop, repeat or replace conditions before they
                        // become PD modes.
                        PDMHandling(tstRes, ref TstCondDetails);

                        foreach (KeyValuePair<BringUpProcedure, List<PDM_TestConditions>> item in TstCondDetails)
                        {
                            for (int i = 0; i < item.Value.Count; i++)
                            {
                                PDM_TestConditions testcond = item.Value[i];
                                PDModeDetails pdinfo = new PDModeDetails();
                                m_objValidationhelper.UpdatePDModDetailsUsingTestConditionName(testcond, pdinfo);
                                pdinfo.TestCondition = testcond;
                                //To update the test condition number to number of times repeated
                                pdinfo.UpdateTestConditioninString();

                                pdinfo.BuProc = item.Key;
                                pdinfo.TstPwrRle = m_objValidationhelper.SetTesterPowerRole(tstRes, pdinfo.BuProc);
                                pdinfo.valFields = m_objValidationhelper.SetTesterValFields(tstRes, pdinfo);
                                m_objValidationhelper.UpdateTestCondApplicability(pdinfo, testScriptObject.ObjTestCaseDetails.TestCaseEnum);
                                // Only applicable conditions are added. An empty result leaves
                                // DictPDModeIndex empty and the bring-up unset.
                                if (pdinfo.IsApplicable)
                                    m_objValidationhelper.m_SupportedPDModes_Details.AddElementToDictionary(pdinfo);
                            }
                        }
                        if (m_objValidationhelper.m_SupportedPDModes_Details.DictPDModeIndex.Count > 0)
                            ((USBPD_2_TestCase)testScriptObject).objBringUp.SetBringUp_ForConfiguration = m_objValidationhelper.m_SupportedPDModes_Details.DictPDModeIndex[0].BuProc;

                        var PreConfigCompleted = testScriptObject.PreConfigure();

                        if (PreConfigCompleted)
                        {
                            // The Configure result is ignored offline, and validation runs on the
                            // replayed data either way.
                            testScriptObject.Configure();
                            PDTestResult testSpecificResult = testScriptObject.Validate();
                            ValidateCommonCheckandCommonProc(testScriptObject.ObjTestCaseDetails);
                            // A default FwConfigStatus stands for the firmware status, since no
                            // group command ran. The missing-step check still looks for
                            // group-command messages in the replayed capture.
                            PostValidate(tstRes, testSpecificResult, new FwConfigStatus());
                            UpdateAMSDetailsForTestCase(m_ObjCommhelper.StrmServ.GetAMSList_PortA);
                        }

                        // Runs even when PreConfigure fails, so a report is produced for every
                        // test type the assembly knows.
                        ModuleHelper.GenerateReportForOfflineTrace(tstRes, repLoc, PDAppMode.PinnedPD);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                m_objValidationhelper.IsOffLineValidation = false;
            }
            return tstRes;
        }

        /// <summary>
        /// Execute selected test case offline without test condition handling
        /// </summary>
        /// <param name="cfgDetails"> Pass configured or supported BU and its test condition as BU, Test conditions</param>
        /// <param name="tstResobj"> Pass the MOI's selected test condition object. If null given, application takes the selected test case for offline validation</param>
        /// <param name="oldRep"> pass this bool to which type of report needs to be created</param>
        /// <param name="repLoc"> Give this inputs if original report need to be generated</param>
        /// <returns></returns>
        public TestCaseDetails ExecuteTestCasesOffline(ConfiguredPacketDetails cfgDetails, TestCaseDetails tstResobj, bool oldRep, string repLoc = "")
        {
            TestCaseDetails tstRes = null;
            // Set before the try block, so the chosen report style holds even if the replay
            // throws.
            IsOldRep = oldRep;
            try
            {
                m_objValidationhelper.IsOffLineValidation = true;
                ModuleHelper.isEPRFixtureConnected = true;

                UpdateFWImp_TestCases();

                FWAppObj.FWHost.RTDataManager.SetPacketAndSignalData(ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.LSADCRawData,
                ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.CalibrationData);

                ModuleHelper.AMSSequence = new List<AMSDetailsHTMLView>();
                ComplianceTestEnum tc = ComplianceTestEnum.EPR_Protocol_4_4_0;
                tstRes = tstResobj;
                if (tstRes == null)
                {
                    tstRes = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == tc);
                    tstRes = new TestCaseDetails(tc, tc.DeclaredName() ?? "", TestGroup.PowerTestCases, null, "10");
                    tstRes.IsSelected = true;
                }
                else
                {
                    tstRes.IsSelected = true;
                    tstRes.TestResultObject.ResetTestResults();
                }

                if (tstRes.IsSelected)
                {
                    TestSpecificReset();
                    var assembly = Assembly.GetExecutingAssembly();

                    Type obj = GetTestCaseObj(assembly, tstRes);
                    if (obj != null)
                    {
                        m_objValidationhelper.m_SupportedPDModes_Details = cfgDetails ?? new ConfiguredPacketDetails();
                        var testScriptObject = (TestCase)Activator.CreateInstance(obj, new object[] { tstRes, m_ObjCommhelper, m_objValidationhelper });
                        var PreConfigCompleted = testScriptObject.PreConfigure();

                        if (PreConfigCompleted)
                        {
                            testScriptObject.Configure();
                            PDTestResult testSpecificResult = testScriptObject.Validate();
                            ValidateCommonCheckandCommonProc(testScriptObject.ObjTestCaseDetails);
                            PostValidate(tstRes, testSpecificResult, new FwConfigStatus());
                            UpdateAMSDetailsForTestCase(m_ObjCommhelper.StrmServ.GetAMSList_PortA);
                        }

                        ModuleHelper.GenerateReportForOfflineTrace(tstRes, repLoc, PDAppMode.PinnedPD);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                m_objValidationhelper.IsOffLineValidation = false;
            }
            return tstRes;
        }

        /// <summary>
        /// Check the current test cases is implemented in FW way
        /// </summary>
        /// <param name="TestCaseEnum"></param>
        /// <returns></returns>
        public bool FWImplementedTestCases(ComplianceTestEnum TestCaseEnum)
        {
            bool retVar = false;
            try
            {
                if (ModuleHelper.PDMFWImpleConfig)
                {
                    // One check spans from START_PD_MER_8_1_1 through STOP_PD_MER_8_2_1, so it
                    // covers whatever enum values lie between those markers.
                    if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_8_1_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_8_2_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.TEST_PD_PHY_ALL_6_Invalid_SOP_ALL && (int)TestCaseEnum <= (int)ComplianceTestEnum.TEST_PD_PHY_ALL_9_Receiver_Input_Impedance)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_3_2_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_3_2_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_1_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_1_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_1_2 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_1_2)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_2_2 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_2_2)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_3_2 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_3_2)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_3_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_3_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_4_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_4_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_4_2 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_4_2)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_7_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_7_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_7_2 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_7_2)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_5_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_5_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_4_6_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_4_6_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_5_2_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_5_2_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_EPR_SRC && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_EPR_SRC)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_EPR_SNK && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_EPR_SNK)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_EPR_POWER_SRC && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_EPR_POWER_SRC)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_5_1_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_5_1_1)
                    {
                        retVar = true;
                    }
                    else if (TestCaseEnum >= ComplianceTestEnum.PD2_Inrush_16_6_2 && TestCaseEnum <= ComplianceTestEnum.PD2_Inrush_16_9_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_9_1_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_9_1_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_9_2_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_9_2_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_9_3_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_9_3_1)
                    {
                        retVar = true;
                    }
                    else
                    {
                        retVar = false;
                    }
                }
                else
                {
                    if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_8_1_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_8_1_1)
                    {
                        retVar = true;
                    }
                    else if ((int)TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_8_2_1 && (int)TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_8_2_1)
                    {
                        retVar = true;
                    }
                    else if (TestCaseEnum == ComplianceTestEnum.TEST_PD_PROT_ALL3_8_Get_Revision_Response || TestCaseEnum == ComplianceTestEnum.TEST_PD_PROT_SRC3_14_Source_Info)
                    {
                        retVar = true;
                    }
                }
                // Written on every successful call, so the host flag always describes the test
                // most recently classified.
                FWAppObj.FWHost.PDMCurrentTestFWImpl = retVar;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVar;
        }

        /// <summary>
        /// Reset Test specific parameters before test execution
        /// </summary>
        private void TestSpecificReset()
        {
            try
            {
                if (!m_objValidationhelper.IsOffLineValidation)
                {
                    m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TokenAttach);
                    // reset tester comm disable each teststart after enable in every BU
                    m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
                    m_ObjCommhelper.StrmServ.ResetLSADC_CCLine_Data();          // Clear the readings of Lsadc
                }
                m_objValidationhelper.ResetTestSpecificChanges();
                m_ObjCommhelper.ExpVconnLev = new List<VconnVoltage>();
                m_objValidationhelper.TestConditionCount = -1;

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Populate the Test result Data
        /// </summary>
        /// <param name="testObj"></param>
        private void PopulateResultHtmlFile(TestCaseDetails testObj)
        {
            //Adding packet details to result           
            AddPDPacketDetailsToResultTable(testObj);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, ("CCline Thread State : (" + m_ObjCommhelper.StrmServ.CCLineADCState.ToString() + ")"), DebLogIdentifier.DbgUI);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "LSADC Thread State : (" + m_ObjCommhelper.StrmServ.LSADCState.ToString() + ")", DebLogIdentifier.DbgUI);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "HSADC Thread State : (" + m_ObjCommhelper.StrmServ.HSADCState.ToString() + ")", DebLogIdentifier.DbgUI);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "QD Thread State : (" + m_ObjCommhelper.StrmServ.QDDataState.ToString() + ")", DebLogIdentifier.DbgUI);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "", DebLogIdentifier.DbgUI);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, DateTime.Now.ToLongTimeString().PadRight(12, ' ') + " | Test Name(Stop): " + testObj.TestCaseEnum.DeclaredName(), DebLogIdentifier.DbgUI);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "---------------------------------------------------------------------------------------------------------", DebLogIdentifier.DbgUI);
            ModuleHelper.HandleMemoryLeak();
        }

        /// <summary>
        /// Get the test case object of given name
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="testObj"></param>
        /// <returns></returns>
        private static Type GetTestCaseObj(Assembly assembly, TestCaseDetails testObj)
        {
            Type obj;
            try
            {
                // When several types match, the first in assembly order is used.
                obj = assembly.GetTypes().First(t => t.Name.ToString().ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                obj = null;
            }
            return obj;
        }

        /// <summary>
        /// Configurations need to perform for every test cases before it execute
        /// </summary>
        public void CTSStart()
        {
            try
            {
                ModuleHelper.AMSSequence = new List<AMSDetailsHTMLView>();
                m_ObjCommhelper.StrmServ.ConfigureMessageFilter(m_ObjCommhelper.m_MsgCatLst, CommunicationPORT.PortA);
                m_ObjCommhelper.StrmServ.ConfigureMessageFilter(m_ObjCommhelper.m_MsgCatLst, CommunicationPORT.PortB);
                ResetDefaultAPI();
                if (ModuleHelper.DUTType != USBPDDeviceType.Hub)
                {
                    // Update DUT related information
                    int iDUTPacketCount = UpdateDUTDetails();
                    // Stored so UpdateAMSDetailsForTestCase can express later AMS indices relative
                    // to the end of this bring-up.
                    iDUTDetailsPacketListableCount = m_objValidationhelper.GetProtCaptureIndex();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Resetting the all the Filters to defualt once the execution is completed
        /// </summary>
        public void CTSStop()
        {
            try
            {
                //Resetting Filters to default
                int totalCategories = Enum.GetNames(typeof(MsgCatagory)).Length;
                List<MsgCatagory> defaultCat = new List<MsgCatagory>();
                for (int k = 0; k < totalCategories; k++)
                {
                    defaultCat.Add((MsgCatagory)k);
                }
                m_ObjCommhelper.StrmServ.ConfigureMessageFilter(defaultCat, CommunicationPORT.PortA);
                m_ObjCommhelper.StrmServ.ConfigureMessageFilter(defaultCat, CommunicationPORT.PortB);
                UserStoppedTestExecution();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Update DUT specific details. Based on message sequence VDM SVID, message count gives the PD spec info
        /// </summary>
        /// <returns></returns>
        public int UpdateDUTDetails()
        {
            int iDUTPacketCount = 0;
            try
            {
                TestCaseDetails testObj = new TestCaseDetails(ComplianceTestEnum.INITIAL_CAPTURE_BU_S2_1_0, "InitialBringUpCapture",
                    TestGroup.PD2TestCases, new SupportedDevice(), "InitialBringUpCapture");
                // Default properties use the current DUT source profile. ConstructDUTData then
                // replaces that profile with what was captured or read from VIF.
                m_ObjCommhelper.SetDefaultProperties(NorveVo.AMS_validation.BringUpProcedure.NewBU_DRP, m_objValidationhelper.srcPowProf_DUT);

                m_ObjCommhelper.ConfigureDefaultProperties();
                // Starts the streamer, so every message exchanged below is captured for
                // ConstructDUTData to search.
                StartOfTestCaseExecution(testObj);
                m_ObjCommhelper.m_objPDCtrl.EnableDisable_TimeStampAssertionPacket(true);
                //switch the DUT type and do a bring up
                iDUTPacketCount = UpdateDUTDetailsUsingDUTMsgs();
                ConstructDUTData();
                int protCapInd = m_objValidationhelper.GetProtCaptureIndex();
                // Marked NotApplicable so the pseudo test never counts as a pass or fail in the
                // report.
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                EndOfTestcaseExecution(testObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return iDUTPacketCount;
        }

        /// <summary>
        ///  Sends the control messages using group command and updated the configured count
        /// </summary>
        /// <returns></returns>
        public int UpdateDUTDetailsUsingDUTMsgs()
        {
            int configCount = 0;
            try
            {
                // Shared Tx and Rx timer value for the short controller messages in this group.
                uint delay = 5;
                // Kept false while the messages are built, and set true just before the group is
                // configured.
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp DUTInit = new FwMsgGrp();
                DUTInit.cfgType = FwMsgCfgType.Controller;
                // Create custom message to send the VIF details.
                FwMsgCfg vifMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Same cable test as UpdateVIFData. The first message in the group depends on
                // whether the cable takes the EPR startup sequence or a plain VIF data send.
                if (ModuleHelper.TestCable_P1 == (TestCable)0 || ModuleHelper.TestCable_P1 == (TestCable)1 || ModuleHelper.TestCable_P1 == TestCable.EPRcable || ModuleHelper.TestCable_P1 == TestCable.C2Controller_ActiveCable)
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPR_FA_StartupSequence_Type_C);
                else
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SendVIFData);

                vifMsg.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                vifMsg.TxTimer = delay;
                vifMsg.RxExpTimer = delay;
                DUTInit.msgList.Add(vifMsg);

                // These two messages are built for every DUT type, but are added only inside the
                // DUT-type branches below.
                FwMsgCfg vifPPSMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)13);
                vifPPSMsg.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                vifPPSMsg.TxTimer = 100;
                vifPPSMsg.RxExpTimer = 100;

                FwMsgCfg vifMesg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)14);
                vifMesg.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                vifMesg.RxExpTimer = 100;
                vifMesg.TxTimer = 100;

                FwMsgCfg EPREnterMesg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // EPR entry and exit messages built with an explicit header and a single payload
                // word each. Only the exit message gets its own Tx timer of 40.
                EPREnterMesg.UpdateHeader(0x104F, 1, 1, false);//EPR Mode Entry
                EPREnterMesg.UpdatePayload(new List<UInt32>() { 0xFF008001 });

                FwMsgCfg EPRExitMesg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                EPRExitMesg.UpdateHeader(0x104F, 1, 1, false);//EPR Mode Exit
                EPRExitMesg.UpdatePayload(new List<UInt32>() { 0xFF008002 });
                EPRExitMesg.TxTimer = 40;

                // DUT types 2, 3 and 4 by numeric value take this block. Type 4 also takes the
                // next block, so its group holds both sequences and the shared messages twice.
                if (ModuleHelper.DUTType_P1 == (USBPDDeviceType)4 || ModuleHelper.DUTType_P1 == (USBPDDeviceType)2 || ModuleHelper.DUTType_P1 == (USBPDDeviceType)3)
                {
                    DUTInit.msgList.Add(vifPPSMsg);
                    FwMsgCfg Msgmask = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)0);

                    Msgmask.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                    Msgmask.TxTimer = delay;
                    Msgmask.RxExpTimer = delay;
                    DUTInit.msgList.Add(Msgmask);

                    FwMsgCfg Msgmask2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // Prepares a request setting whose buffer is copied into the second mask
                    // message right below.
                    m_ObjCommhelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.UNKNOW_EXT_MSG_11_BYTES, 1, 0.1, 0.1, false, false, false, false, Request_Cfg_Type.Get_Source_Cap, true, false, false, false);
                    Msgmask2.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                    Msgmask2.TxTimer = delay;
                    Msgmask2.RxExpTimer = delay;
                    DUTInit.msgList.Add(Msgmask2);

                    DUTInit.msgList.Add(vifMesg);

                    // The EPR pair is added here for types 2 and 3 only. Type 4 receives it from
                    // the next block instead, so it is never added twice.
                    if (ModuleHelper.DUTType_P1 != (USBPDDeviceType)4)
                    {
                        DUTInit.msgList.Add(EPREnterMesg);
                        DUTInit.msgList.Add(EPRExitMesg);
                    }
                }

                // DUT types 0, 1 and 4 take the sink-side sequence: mask, messages, the EPR pair
                // and two VDM commands.
                if (ModuleHelper.DUTType_P1 == (USBPDDeviceType)4 || ModuleHelper.DUTType_P1 == (USBPDDeviceType)0 || ModuleHelper.DUTType_P1 == (USBPDDeviceType)1)
                {
                    DUTInit.msgList.Add(vifPPSMsg);
                    FwMsgCfg snkMsgmask = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)1);
                    snkMsgmask.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                    snkMsgmask.TxTimer = delay;
                    snkMsgmask.RxExpTimer = delay;
                    DUTInit.msgList.Add(snkMsgmask);

                    DUTInit.msgList.Add(vifMesg);
                    DUTInit.msgList.Add(EPREnterMesg);
                    DUTInit.msgList.Add(EPRExitMesg);

                    FwMsgCfg discoverreq = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    // SendCommand is used here to fill the controller buffer, which is then copied
                    // into the message.
                    m_ObjCommhelper.m_objPDCtrl.SendCommand(new PDCommandParameter((MsgType)7, SOP_TYPE.SOP,
                                                                                   VDM_CMD.TagUEPwrMaintainceExit, 0));
                    discoverreq.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                    DUTInit.msgList.Add(discoverreq);

                    FwMsgCfg discover = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    m_ObjCommhelper.m_objPDCtrl.SendCommand(new PDCommandParameter((MsgType)28, SOP_TYPE.SOP,
                                                                                   VDM_CMD.TagUEPwrMaintainceExit, 0));
                    discover.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                    DUTInit.msgList.Add(discover);
                }

                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                // Tester communication is turned on first, then the group is configured and
                // acknowledged so the firmware starts executing it.
                m_ObjCommhelper.m_objPDCtrl.ConfigGroupMsgs(DUTInit, FwMsgGroupCategory.Bringup);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ACK);
                // Waits with an idle limit of 10 one-second polls. The returned status is not
                // used.
                PacketInitStatus(DUTInit.msgList.Count, 10);
                //wait provided as to receive all the packets till timeout
                m_objValidationhelper.Read_All_Packets_Dynamic_Delay(120, 4);
                configCount = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count;
                // For example, 12 captured messages give 11. An empty capture gives -1.
                configCount--;//to avoid caluculating incremental packets for bringup transaction (corrupted byte fist packet) 
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return configCount;
        }

        /// <summary>
        /// Update DUT Source Power Profile, Sink Power profile
        /// </summary>
        public void ConstructDUTData()
        {
            List<PowerProfile> srcPowerProfile = new List<PowerProfile>();
            List<PowerProfile> snkPowerProfile = new List<PowerProfile>();
            List<PD_VI_SVIDInfo> lstDUTSVIDinfo = new List<PD_VI_SVIDInfo>();
            FwMsgGrp DUTInit = new FwMsgGrp();
            try
            {
                //Update Source Cap   
                ValidateMsgSeq sourcecap = new ValidateMsgSeq(MsgType.SrcCap, false, 0);
                PDMessage SrcCapMsg = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, sourcecap);
                // Converts the source caps PDOs into srcPowerProfile. When no message was found,
                // the list stays empty and the VIF fallback is used.
                m_objValidationhelper.ConvertPDOEletoPowerProf(srcPowerProfile, SrcCapMsg);

                //Update Request
                ValidateMsgSeq requestrdo = new ValidateMsgSeq((MsgType)7, true, 0);
                PDMessage reqMsg = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, requestrdo);

                // Necessary check otherwise VDM 0 5 parameter build fails
                ValidateMsgSeq AODmessage = new ValidateMsgSeq((MsgType)28, true, 0);
                PDMessage AODtriggerMsg = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, AODmessage);

                // eprSnkOpPDP is updated only inside this block. Without that message it keeps
                // whatever the static held from an earlier run.
                if (AODtriggerMsg != null)
                {
                    // Protocol Tests need the information related to snk op PDP to originate EPR Request
                    ValidateMsgSeq VDMInit = new ValidateMsgSeq((MsgType)51, false, 0);
                    PDMessage msgVDMInit = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, VDMInit);
                    if (msgVDMInit != null)
                    {
                        // The negotiated sink PDP is read from the first PDO, and the EPR sink
                        // operational PDP from the second.
                        PDOElement NghSnkPDP = msgVDMInit.PdoList[0].GetPDOElement(SelvaDex.PDOEnum.Neg_Snk_PDP, "");
                        if (NghSnkPDP != null)
                        {
                            // For example, a negotiated value of 28 takes the EPR sink operational
                            // PDP, while 23 or less gives 0.
                            if (NghSnkPDP.ParamValue > 23)
                            {
                                // Source requests Sink for PDO's higher than 20V but sink may still have messaged lower count of 16
                                eprSnkOpPDP = msgVDMInit.PdoList[1].GetPDOElement(SelvaDex.PDOEnum.EPR_Sink_OP_PDP, "").ParamValue;
                            }
                            else
                            {
                                eprSnkOpPDP = 0;       // SnkPDP can't be less than 23W -> Need to specify in spec
                            }

                        }
                        else
                        {
                            eprSnkOpPDP = 0;
                        }
                    }
                    else
                    {
                        eprSnkOpPDP = 0;           // No EPR Discovery Id message, so snkPDP not updated.
                    }
                }
                //Update Sink Cap
                if (reqMsg != null)
                {
                    int dummypktCnt = 0;
                    // Searches the full port A list from the message after the request for the
                    // matching response, and takes its PDOs as the sink caps.
                    PDMessage SnkCapMsg = m_objValidationhelper.objHelper.GetPDMsgResponseFromList(m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, reqMsg.ActualGlobalIndex + 1, requestrdo, out dummypktCnt, true, true);
                    if (SnkCapMsg != null)
                    {

                        for (int i = 0; i < SnkCapMsg.PdoList.Count; i++)
                        {
                            PDOData snkPDOData = SnkCapMsg.PdoList[i];
                            PDOElement paramSupType = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.SupplyType, "");
                            // Starts each profile from defaults and then overwrites supply type
                            // and index, so unread fields keep those defaults.
                            SelvaDex.PowerProfile snkPP = new SelvaDex.PowerProfile(5, 0.1, true, SelvaDex.PowerSupplyType.Fixed, 0);
                            snkPP.supplyType = (SelvaDex.PowerSupplyType)(int)paramSupType.ParamValue;
                            // Indices count from 1 in PDO order. A PDO with an unhandled supply
                            // type still uses up its index but is not added.
                            snkPP.Index = i + 1;
                            // Supply type 0 (fixed), 1 (battery), 2 (PPS) and 3 (variable) each
                            // read different PDO fields. Any other value is dropped.
                            if (paramSupType.ParamValue == 0) //Fixed Supply
                            {
                                PDOElement paramVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.FixSplVoltage, "");
                                snkPP.Voltage = paramVoltage.DecValue;
                                PDOElement param = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.DualRolePowerSinkPDO, "");

                                // Flags are parsed from each element's description text, and text
                                // that is not "True" or "False" gives false.
                                bool.TryParse(param.Desc, out snkPP.DualRolePowerbitSet);
                                PDOElement paramOpCurrent = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.OperationalCurrent, "");
                                snkPP.Current = paramOpCurrent.DecValue;
                                PDOElement param2 = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.USBCommunicationsCapableSnk, "");
                                bool.TryParse(param2.Desc, out snkPP.USBCommCapbitCleared);
                                PDOElement param3 = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.DataRoleSwapPDOSnk, "");
                                bool.TryParse(param3.Desc, out snkPP.dataRoleSwapbitCleared);

                                PDOElement paramfrsType = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.UnchunkedExtendedMessageSupport_TIMING, "");
                                // The fast-role-swap current is taken from the element named
                                // UnchunkedExtendedMessageSupport_TIMING and cast through int.
                                snkPP.Fast_Role_Swap_USB_Type_C_Current = (SelvaDex.FRSwap)(int)paramfrsType.DecValue;
                                PDOElement param5 = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.HigherCapabilitybitset, "");
                                bool.TryParse(param5.Desc, out snkPP.HigherCapbitCleared);
                                PDOElement param6 = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.ExtPoweredSnk, "");
                                bool.TryParse(param6.Desc, out snkPP.IsExtPowered);
                                snkPowerProfile.Add(snkPP);
                            }
                            else if (paramSupType.ParamValue == 2) //PPS 
                            {
                                PDOElement paramMaxVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MaximumVoltage, "");
                                snkPP.Voltage = paramMaxVoltage.DecValue;
                                PDOElement paramMinVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MinimumVoltage, "");
                                snkPP.MinVoltage = paramMinVoltage.DecValue;
                                PDOElement paramOpCurrent = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.OperationalCurrent, "");
                                snkPP.Current = paramOpCurrent.DecValue;
                                snkPowerProfile.Add(snkPP);
                            }
                            else if (paramSupType.ParamValue == 1) //Battery
                            {
                                PDOElement paramMaxVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MaximumVoltage, "");
                                snkPP.Voltage = paramMaxVoltage.DecValue;
                                PDOElement paramMinVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MinimumVoltage, "");
                                snkPP.MinVoltage = paramMinVoltage.DecValue;
                                PDOElement paramAllOperationCurrent = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.OperationalPower, "");
                                snkPP.operationalPower = paramAllOperationCurrent.DecValue;
                                snkPowerProfile.Add(snkPP);
                            }
                            else if (paramSupType.ParamValue == 3) //Variable
                            {
                                PDOElement paramMaxVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MaximumVoltage, "");
                                snkPP.Voltage = paramMaxVoltage.DecValue;
                                PDOElement paramMinVoltage = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MinimumVoltage, "");
                                snkPP.MinVoltage = paramMinVoltage.DecValue;
                                PDOElement paramMaxCur = snkPDOData.GetPDOElement(SelvaDex.PDOEnum.MaximumCurrent, "");
                                snkPP.MaxCurrent = paramMaxCur.DecValue;
                                snkPowerProfile.Add(snkPP);
                            }
                        }
                    }
                }

                //Send discover identity with SOP to UUT and get DUT supported modes
                ValidateMsgSeq discovermsg = new ValidateMsgSeq(VDM_CMD.VDM_CMD_INITIATOR, VDM_CMD_Type.VDM_TYPE_REQUEST, true, 0, SOP_TYPE.SOP, 0, MsgType.MsgVendorDefined);
                PDMessage DiscMsg = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, discovermsg);
                if (DiscMsg != null)
                {
                    ValidateMsgSeq responsemsg = new ValidateMsgSeq(VDM_CMD.VDM_CMD_INITIATOR, VDM_CMD_Type.VDM_TYPE_ACK, false, 0, SOP_TYPE.SOP, 0, MsgType.MsgVendorDefined);
                    PDMessage respmsgforAck = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, responsemsg);

                    if (respmsgforAck != null)
                    {

                        List<UInt32> devicerespVDM = new List<uint>();
                        devicerespVDM = m_objValidationhelper.GetSVIDList(respmsgforAck);
                        if (devicerespVDM != null)
                        {   // configure VDM response for discover modes
                            // Configures responses that drive Discover Modes for each SVID, sends
                            // them as a bring-up group, and waits for their total Tx and Rx time.
                            DUTInit = m_ObjCommhelper.Configure_Mode(devicerespVDM, SOP_TYPE.SOP, 1, false, false, true);
                            m_ObjCommhelper.m_objPDCtrl.ConfigGroupMsgs(DUTInit, FwMsgGroupCategory.Bringup);
                            m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ACK);
                            PDValidationHelper.WaitFor(DUTInit.GetTotalTime_TxRx());
                            // Discover modes verification
                            m_objValidationhelper.VerifyChangeInMsgCount(1, 250, 2);


                            // Each pass runs the same two lookups, and only SVIDValue comes from
                            // devicerespVDM[i]. An SVID is recorded only when a Discover Modes
                            // request was captured.
                            for (int i = 0; i < devicerespVDM.Count; i++)
                            {
                                ValidateMsgSeq discSVIDmsg = new ValidateMsgSeq((VDM_CMD)3, VDM_CMD_Type.VDM_TYPE_REQUEST, true, 0, SOP_TYPE.SOP, 0, MsgType.MsgVendorDefined);
                                PDMessage discoverSVID = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, discSVIDmsg);

                                if (discoverSVID != null)
                                {
                                    // verify discover modes
                                    ValidateMsgSeq discrespSVID = new ValidateMsgSeq((VDM_CMD)3, VDM_CMD_Type.VDM_TYPE_ACK, true, 0, SOP_TYPE.SOP, 0, MsgType.MsgVendorDefined);
                                    PDMessage discoverrespSVID = m_objValidationhelper.objHelper.GetPDMsgFromList(m_ObjCommhelper.StrmServ.GetCCLineMsg, discrespSVID);

                                    PD_VI_SVIDInfo SvidInfo = new PD_VI_SVIDInfo();
                                    if (discoverrespSVID != null)
                                    {
                                        SvidInfo.iModeMin = 0;
                                        // The mode range is 0 up to the ACK's PDO count. Without
                                        // an ACK, both ends are -1.
                                        SvidInfo.iModeMax = discoverrespSVID.PdoList.Count;
                                        SvidInfo.SVIDValue = (int)devicerespVDM[i];
                                    }
                                    else
                                    {
                                        SvidInfo.iModeMin = -1;
                                        SvidInfo.iModeMax = -1;
                                        SvidInfo.SVIDValue = (int)devicerespVDM[i];
                                    }
                                    lstDUTSVIDinfo.Add(SvidInfo);

                                }
                            }
                        }
                    }

                }
                // Sends one further controller message as its own group, with tester communication
                // off while building it and on while configuring.
                DUTInit = new FwMsgGrp();
                DUTInit.cfgType = FwMsgCfgType.Controller;
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;

                FwMsgCfg vifMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)13);
                vifMsg.MsgHdrPld.AddRange(m_ObjCommhelper.m_objPDCtrl.m_databuffer_PDC);
                vifMsg.TxTimer = 100;
                vifMsg.RxExpTimer = 100;
                DUTInit.msgList.Add(vifMsg);

                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                m_ObjCommhelper.m_objPDCtrl.ConfigGroupMsgs(DUTInit, FwMsgGroupCategory.Bringup);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ACK);
                PacketInitStatus(DUTInit.msgList.Count, 10);
                //wait provided as to receive all the packets till timeout
                m_objValidationhelper.Read_All_Packets_Dynamic_Delay(120, 4);

                // Either list being empty, for example source caps seen but no sink caps, switches
                // both profiles to VIF data.
                if (srcPowerProfile.Count <= 0 || snkPowerProfile.Count <= 0)
                {
                    //PD Messages are not present in the Capture
                    //Update Source Power profile from VIF file
                    List<SelvaDex.PowerProfile> srcpowerprofile = new List<SelvaDex.PowerProfile>();
                    m_ObjCommhelper.GetPDOFromVIF(ref srcpowerprofile, true);
                    m_objValidationhelper.srcPowProf_DUT = srcpowerprofile;
                    //Update Sink Power profile from VIF file
                    List<SelvaDex.PowerProfile> snkpowerprofile = new List<SelvaDex.PowerProfile>();
                    m_ObjCommhelper.GetPDOFromVIF(ref snkpowerprofile, false);
                    m_objValidationhelper.snkPowProf_DUT = snkpowerprofile;
                }
                else
                {
                    m_objValidationhelper.srcPowProf_DUT = srcPowerProfile;
                    m_objValidationhelper.snkPowProf_DUT = snkPowerProfile;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            m_objValidationhelper.SVID_Info = lstDUTSVIDinfo;
        }
        /// <summary>
        /// Wait until the DUT initiates the command sequence
        /// </summary>
        /// <param name="iExpectedPacketCount"></param>
        /// <param name="iMaxWaitTimer_Sec"></param>
        /// <returns></returns>
        public FwConfigStatus PacketInitStatus(int iExpectedPacketCount, int iMaxWaitTimer_Sec = 180)
        {
            FwConfigStatus FwStatus = new FwConfigStatus();
            try
            {
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                string timeStamp = DateTime.Now.ToString("MM /dd/yyyy hh:mm:ss.fff tt");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD merged: Start of group command configuration " + timeStamp, DebLogIdentifier.DbgUI);
                int waitCnt = 0;
                PDValidationHelper.WaitFor(1000);
                FwStatus = m_ObjCommhelper.m_objPDCtrl.GetConfigureMsgsStatus(false);
                uint presentVal = 0;
                // If the first status already shows completion, the loop is skipped.
                while (!FwStatus.IsExecutionCompleted)
                {
                    PDValidationHelper.WaitFor(1000);
                    FwStatus = m_ObjCommhelper.m_objPDCtrl.GetConfigureMsgsStatus(false);

                    // if group command breaks in between, the result would be lesser than expected count.
                    // To avoid waiting for timeout, check config message count increases.
                    if (!FwStatus.IsExecutionCompleted)
                    {
                        // Reaching the expected count ends the wait even before the firmware sets
                        // its completion flag.
                        if (iExpectedPacketCount == FwStatus.ExecutedpckCount)
                            break;
                        // presentVal starts at 0, so a first reading of 0 executed messages counts
                        // as an idle poll.
                        if (FwStatus.ExecutedpckCount - presentVal == 0)
                            waitCnt++;
                        else
                            waitCnt = 0;
                        presentVal = (uint)FwStatus.ExecutedpckCount;
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} : PD merged: Group command configuration status {1} and count {2}/{3}",
                        DateTime.Now.ToString(), FwStatus.IsExecutionCompleted, FwStatus.ExecutedpckCount, iExpectedPacketCount), DebLogIdentifier.DbgUI);
                    // The limit counts idle seconds, not total time: any progress resets it, so a
                    // slowly advancing group can take longer than the limit.
                    if (waitCnt >= iMaxWaitTimer_Sec)
                        break;
                }
                timeStamp = DateTime.Now.ToString("MM /dd/yyyy hh:mm:ss.fff tt");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD merged: End of group command configuration " + timeStamp, DebLogIdentifier.DbgUI);
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                PDValidationHelper.WaitFor(1000);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return FwStatus;
        }
        /// <summary>
        /// this will single execute of group command for a test case
        /// </summary>
        public bool Execute()
        {
            bool opt = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Consolidate message group", DebLogIdentifier.DbgUI);
                for (int i = 0; i < m_ObjCommhelper.MessageGroup_Consolidated.msgList.Count; i++)
                {
                    var localmsg = m_ObjCommhelper.MessageGroup_Consolidated.msgList[i];
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{i} -> " + $"{localmsg.ToString()} {localmsg.strmsgtype} RxTimer:{localmsg.RxExpTimer} and TxTimer:{localmsg.TxTimer}", DebLogIdentifier.DbgUI);
                }
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;                
                m_ObjCommhelper.m_objPDCtrl.EnableDisable_TimeStampAssertionPacket(true);

                m_ObjCommhelper.m_objPDCtrl.ConfigGroupMsgs(m_ObjCommhelper.MessageGroup_Consolidated, FwMsgGroupCategory.Bringup);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ACK); //set last message pointer to 0
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return opt;
        }
        /// <summary>
        /// checks '2.0' or '3.0' for pd module
        /// </summary>
        /// <param name="objtestCase"></param>
        /// <returns></returns>
        public bool ValidateSpecRev(USBPD_2_TestCase objtestCase)
        {
            bool IsValidated = false;
            try
            {
                PD_Spec_Revision specRev = m_objValidationhelper.SpecRev_DUT_VIF;
                SupportedPDMode testSupportedMode = objtestCase.m_SupportedPDVersion;
                if (specRev == PD_Spec_Revision.NA)
                {
                    IsValidated = false;
                    objtestCase.ObjTestResults.UpdateTestResult(TestResult.Fail);
                    objtestCase.ObjTestResults.UpdateTestDesc("VIF file is not loaded");
                }
                else if (specRev == PD_Spec_Revision.Rev2)
                {//PD2 DUT
                    IsValidated = true;
                }
                else
                {//PD3 DUT
                    if (testSupportedMode == SupportedPDMode.PPD || testSupportedMode == SupportedPDMode.PD2)
                    {
                        IsValidated = false;
                        objtestCase.ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        objtestCase.ObjTestResults.UpdateTestDesc("PD3 test case not applicable for PD2 DUT");
                    }
                    else
                    {
                        IsValidated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return IsValidated;
        }
        /// <summary>
        /// Used to stop certain streamers (mainly CC line streamer), if active. Not related to current execution of TC.
        /// </summary>
        /// 
        public void StopStreamer_Prerequisite()
        {
            try
            {
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;
                m_objValidationhelper.Read_All_Packets_Dynamic_Delay(120, 4);
                if (!ModuleHelper.PDMFWImpleConfig)
                {
                    // Sent only when the firmware implementation config is off.
                    m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)13);
                }
                if (m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA != null)
                {
                    if (m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                    {
                        double actStopTime = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Last().dStopTime;
                        // Uses the flag FWImplementedTestCases set for this test to choose the
                        // wait-config message over the last message.
                        if (FWAppObj.FWHost.PDMCurrentTestFWImpl)
                        {
                            PDMessage waitMsg = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.IsTesterMsg
                            && x.msgTypeSec == MsgTypeSec.CTSMsgCCWaitConfig);
                            if (waitMsg != null)
                            {
                                actStopTime = waitMsg.dStopTime;
                            }
                        }
                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(actStopTime);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, $"StreamStSpData_CC First Message StTime" +
                                             $"{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[0].dStartTime}" +
                                             $" ,"+$" SpTime"+
                                             $"{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[0].dStopTime}",
                                             DebLogIdentifier.DbgUI);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, $"StreamStSpData_CC Last Message StTime" +
                                             $"{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1].dStartTime}" +
                                             $" ," + $" SpTime" +
                                             $"{m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1].dStopTime}"
                                             , DebLogIdentifier.DbgUI);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
            }
        }
        /// <summary>
        /// Handle TestCase Execution end actions
        /// </summary>
        public void EndOfTestcaseExecution(TestCaseDetails ObjTestCaseDetails, bool isSharedPort = true)
        {
            try
            {
                if (!isSharedPort)
                {
                    ModuleHelper.UpdateTestResultToIncomplete(ObjTestCaseDetails);
                    GenerateTestCaseReport(ObjTestCaseDetails);
                }
                else
                {

                    // New StreamerStop goes with immediate stop, to take complete data to buffer . once completed it will stop streamer also 
                    m_ObjCommhelper.StrmServ.StopStreamer(5000, false);
                    // The trace is saved after the streamer stops, so it holds the complete
                    // buffered data.
                    SaveTestTrace(ObjTestCaseDetails);
                    ObjTestCaseDetails.IsExecuted = true;
                    List<AtomicMessageSequence> amsLst = m_ObjCommhelper.StrmServ.GetAMSList_PortA;
                    UpdateAMSDetailsForTestCase(amsLst);
                    ModuleHelper.UpdateTestResultToIncomplete(ObjTestCaseDetails);
                    ModuleHelper.TestCaseStopTime = DateTime.Now.ToLongTimeString();
                    string NameOfTest = ObjTestCaseDetails.DisplayName +
                                   "  -- StartTime :  " + ModuleHelper.TestCaseStartTime +
                                   ", StopTime : " + ModuleHelper.TestCaseStopTime;
                    if (FWAppObj.FWHost.AppdModePD != PDAppMode.PDMIEC)
                        FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.Testing, NameOfTest);
                    GenerateTestCaseReport(ObjTestCaseDetails);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Converts AMS from the plot to HTML view
        /// </summary>
        private void UpdateAMSDetailsForTestCase(List<AtomicMessageSequence> amsLst)
        {
            try
            {
                AMSDetailsHTMLView amsDetailInfo = null;
                ModuleHelper.AMSSequence_ForEachTestCase = new List<AMSDetailsHTMLView>();
                for (int k = 0; k < amsLst.Count; k++)
                {
                    int stindex = (amsLst[k].GlobalStIndex) + m_objValidationhelper.GetProtCaptureIndex() - iDUTDetailsPacketListableCount;
                    int spindex = amsLst[k].GlobalSpIndex + m_objValidationhelper.GetProtCaptureIndex() - iDUTDetailsPacketListableCount;
                    amsDetailInfo = new AMSDetailsHTMLView(amsLst[k].AmsIndex, amsLst[k].m_AMSName, stindex, spindex,
                        amsLst[k].AMSCompletionStatus, amsLst[k].ChildAMSLst.Count);
                    ModuleHelper.AMSSequence.Add(amsDetailInfo);
                    ModuleHelper.AMSSequence_ForEachTestCase.Add(amsDetailInfo);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Creates the report data for the test case
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        private void GenerateTestCaseReport(TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                PDAppMode reportMode = PDAppMode.PinnedPD;
                if (FWAppObj.FWHost.AppdModePD == PDAppMode.PDMIEC)
                {
                    reportMode = PDAppMode.PDMIEC;
                }
                m_objValidationhelper.ReportHelper.Create_Data_ForEachTestCase(ModuleHelper.Current_MOIFolder, reportMode, ObjTestCaseDetails, m_ObjCommhelper.StrmServ);
                ModuleHelper.DeleteAppSignalFile(false);
                if (ObjTestCaseDetails.TestResultObject.TestResult != TestResult.NotApplicable)
                {
                    StringBuilder AnalyzerSignalProimity = new StringBuilder();
                    AnalyzerSignalProimity.Append($"{FWAppObj.FWHost.AppdModePD.DeclaredName()} -> {ModuleHelper.PresentExecuTestEnum.DeclaredName()}");
                    m_objValidationhelper.objHelper.CheckPacket_SignalDetails(ObjTestCaseDetails.TestResultObject, AnalyzerSignalProimity);
                    //   Update signals Proximity to current test result
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, $"Packet and signal mapping list {AnalyzerSignalProimity}", DebLogIdentifier.DbgUI);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// This function consists of all the activities that needs to set at the start of a test case
        /// </summary>
        public void StartOfTestCaseExecution(TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                ModuleHelper.TestCaseStartTime = DateTime.Now.ToLongTimeString();
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration((ControllerConfigEnum)13);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PD_Clear_Tx_Rx_Count);
                m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Force_Reset_Test_Automation);//To reset the test automation to initial state which is required in certain cases (PD3_TA_1024).

                string strSaveTestID = "";
                if (ObjTestCaseDetails != null)
                {
                    ObjTestCaseDetails.TestExecutionStatus = TestRunningStatus.Executing;
                    // Dots become underscores for the save id. For example, "2.1.3" is saved as
                    // "2_1_3".
                    strSaveTestID = ObjTestCaseDetails.TestId.Replace('.', '_');
                    ObjTestCaseDetails.Reset();
                    // Recorded after Reset so the result keeps the capture index at the start of
                    // this test.
                    ObjTestCaseDetails.TestResultObject.ProtCaptureIndex = m_objValidationhelper.GetProtCaptureIndex();
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.PDMIEC)
                    {

                        // For IEC the present TestEnum is stored in Syncroniser as the bench is under contorl of automation.
                    }
                    else
                    {
                        // Outside IEC mode the running test enum is published here, and
                        // GenerateTestCaseReport reads it for its log line.
                        ModuleHelper.PresentExecuTestEnum = ObjTestCaseDetails.TestCaseEnum;
                    }
                }
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "", DebLogIdentifier.DbgUI);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, "---------------------------------------------------------------------------------------------------------", DebLogIdentifier.DbgUI);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, DateTime.Now.ToLongTimeString() + " Test Name(Start): " + ObjTestCaseDetails.DisplayName, DebLogIdentifier.DbgUI);

                StreamerRequisites cfg = m_ObjCommhelper.m_Stmr_Requisites;

                ModuleHelper.GRLplot.ObjSniffer.Initialize();
                // The requisites object passes port B, sub-sampling, QD, HSADC and IR-drop
                // settings, so changes made to it before this call apply to this test's capture.
                m_ObjCommhelper.StrmServ.StartStreamer(strSaveTestID, cfg.m_LsadcCfg, cfg.SubSamplingRatio, cfg.EnableQD, cfg.EnableHSADC, cfg.EnablePortB, cfg.EnableTesterCableIRDropCompenstation, true, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Used to push signal data to the plot. Also saves wmf data. 
        /// </summary>  
        public void SaveTestTrace(TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                ConfiguredPacketDetails testentry = m_objValidationhelper.m_SupportedPDModes_Details;

                if (testentry != null)
                {
                    var filename = FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.PDMMetaFileName;
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    JSONSerializer.SerializeData(testentry, filename);
                }

                if (ObjTestCaseDetails != null)
                {
                    //Calling add metadata before save signal in trace, because save data in trace statement clears the record of WMF signals
                    FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.EPRTestCase, ModuleHelper.CheckEPRTestCaseEnumRange(ObjTestCaseDetails.TestCaseEnum), true);
                    // A null result path becomes an empty string before the existence check.
                    var result = FWAppObj.FWHost.TestResPath ?? "";
                    if (File.Exists(result))
                    {
                        File.Delete(result);
                    }
                    JSONSerializer.SerializeData(ObjTestCaseDetails, result);
                }

                string strSaveTestID = ObjTestCaseDetails.TestId.Replace('.', '_');

                if (ModuleHelper.GRLplot != null) ModuleHelper.GRLplot.SaveTrace(ModuleHelper.DirSignalPath, strSaveTestID);
                // The location is the signal path, the backup sub-path and the test id with a
                // ".grltrace" extension.
                if (ObjTestCaseDetails != null) ObjTestCaseDetails.BRIVATRAPlotTraceLoc = ModuleHelper.DirSignalPath + ModuleHelper.DirSignalPathBackup + strSaveTestID + ".grltrace";


                if (FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData != null)
                {
                    // Each WMF key is cast to an LSADC channel. An existing entry has its file
                    // name replaced, and a new channel is added.
                    foreach (int currKey in FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData.Keys)
                    {
                        if (ObjTestCaseDetails.LsadcFileInfo.ContainsKey((LSADC_Channel)currKey))
                            ObjTestCaseDetails.LsadcFileInfo[(LSADC_Channel)currKey] = FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[currKey].FileName;
                        else
                            ObjTestCaseDetails.LsadcFileInfo.Add((LSADC_Channel)currKey, FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[currKey].FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Used to push the captured packets into the result dictionary
        /// </summary>
        /// <param name="ObjTestCaseDetails"></param>
        public void AddPDPacketDetailsToResultTable(TestCaseDetails ObjTestCaseDetails)
        {
            string strSaveTestID = ObjTestCaseDetails.TestId.Replace('.', '_');
            string strTestName = ObjTestCaseDetails.DisplayName;

            //Added port A and portB packets in full packet capture
            if (m_ObjCommhelper.StrmServ.GetNextPacket(0, CommunicationPORT.PortA) != null)
            {
                List<PDMessage> totalPackets = new List<PDMessage>();

                PDMessage packet = m_ObjCommhelper.StrmServ.GetNextPacket(0, CommunicationPORT.PortA);
                while (packet != null)
                {
                    totalPackets.Add(packet);
                    packet = m_ObjCommhelper.StrmServ.GetNextPacket(-1, CommunicationPORT.PortA);

                }
                ModuleHelper.AddPktListIntoTable_Msg(strTestName, totalPackets, ObjTestCaseDetails.TestId + " - Port A messages");

                if (m_ObjCommhelper.StrmServ.GetNextPacket(0, CommunicationPORT.PortB) != null)
                {
                    List<PDMessage> totalPacketsPortB = new List<PDMessage>();

                    PDMessage packetportB = m_ObjCommhelper.StrmServ.GetNextPacket(0, CommunicationPORT.PortB);
                    while (packetportB != null)
                    {
                        totalPacketsPortB.Add(packetportB);
                        packetportB = m_ObjCommhelper.StrmServ.GetNextPacket(-1, CommunicationPORT.PortB);

                    }
                    ModuleHelper.AddPktListIntoTable_Msg(strTestName, totalPacketsPortB, ObjTestCaseDetails.TestId + " - Port B messages");
                }
            }
        }
        /// <summary>
        /// Post test case execution validation
        /// </summary>
        /// <param name="mainTstObj"></param>
        /// <param name="testcasevalidation"></param>
        /// <param name="bIsAllCmdsExecuted"></param>
        private void PostValidate(TestCaseDetails mainTstObj, PDTestResult testcasevalidation, FwConfigStatus bIsAllCmdsExecuted)
        {
            try
            {
                // Only logs a test that already has a result on entry; nothing is changed.
                if (mainTstObj.TestResultObject.TestResult != TestResult.NA)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{PDValidationHelper.m_IncompleteErrDesc} Test result is {mainTstObj.TestResultObject.TestResult.DeclaredName()} when entering post validate method", DebLogIdentifier.DbgUI);
                }

                int nBUCount = -1;// Demo boards won't have BU, hence skip BU update also
                if (!ModuleHelper.IsDemo)
                {
                    nBUCount = GetTestListCount(mainTstObj, m_objValidationhelper.TestResBringUp, "Bring up");
                }

                int iCcNCpVal = -1;
                iCcNCpVal = GetTestListCount(mainTstObj, testcasevalidation, "Test validation");

                AsrtValHelper.ValidateAssertCnt(testcasevalidation, mainTstObj.TestCaseEnum);

                // More bring-up entries than validation entries is only logged. The merge below
                // still decides what is added.
                if (nBUCount > iCcNCpVal)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{PDValidationHelper.m_IncompleteErrDesc} Test result count mismatch BU greater than test validation results count", DebLogIdentifier.DbgUI);
                }

                // When both counts are -1, nothing is merged.
                if (nBUCount >= 0 || iCcNCpVal >= 0)
                {
                    // Equal counts interleave the two sets. For example, 3 and 3 gives BU0, V0,
                    // BU1, V1, BU2, V2.
                    if (nBUCount == iCcNCpVal)
                    {
                        // Each adjacent pair of PD-mode results with different assertion counts
                        // marks Fail again with the same description.
                        for (int ij = 1; ij < testcasevalidation.TestList.Count; ij++)
                        {
                            if (testcasevalidation.TestList[ij].TestList.Count != testcasevalidation.TestList[ij - 1].TestList.Count)
                            {
                                mainTstObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                mainTstObj.TestResultObject.UpdateTestDesc("PD mode test results doesn't have equal number of assertion");
                            }
                        }
                        // Merge Both test results - normally BU + Command validation should be equal. Just format the report and send it.
                        for (int i = 0; i < nBUCount; i++)
                        {
                            mainTstObj.TestResultObject.AddTest(m_objValidationhelper.TestResBringUp.TestList[i]);
                            mainTstObj.TestResultObject.AddTest(testcasevalidation.TestList[i]);
                        }
                    }
                    else // Not equal means 1 set is NULL, so add remaining ones
                    {
                        // Unequal counts add all bring-up entries first, then all validation
                        // entries. For example, 2 and 3 gives BU0, BU1, V0, V1, V2.
                        if (nBUCount >= 0)
                        {
                            // Only BU is present
                            for (int i = 0; i < nBUCount; i++)
                            {
                                mainTstObj.TestResultObject.AddTest(m_objValidationhelper.TestResBringUp.TestList[i]);
                            }
                        }
                        // Logged whenever the counts differ and bring-up produced any results.
                        if (m_objValidationhelper.TestResBringUp.TestList.Count > 0)
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"#PD Merged: Critical error - BU test result count is {nBUCount}, Test case validation count {iCcNCpVal}", DebLogIdentifier.DbgUI);


                        if (iCcNCpVal >= 0)
                        {
                            // Only test case validation is present
                            for (int i = 0; i < iCcNCpVal; i++) mainTstObj.TestResultObject.AddTest(testcasevalidation.TestList[i]);
                        }
                    }
                }

                // Give priority to cc & cp result first. Avoid conflict in updating proper validation
                mainTstObj.TestResultObject.SetTestResultUpdatePriority(TestValidationPriority.CommonChkAndProc);
                // Give regular priority
                mainTstObj.TestResultObject.SetTestResultUpdatePriority();


                // Every index from 0 to the group size minus one must appear as a group-command
                // tester message in the port A capture.
                int cmdexcpeted = m_ObjCommhelper.MessageGroup_Consolidated.msgList.Count;

                string indexofcmdnotexecu = "";
                for (int ij = 0; ij < cmdexcpeted; ij++)
                {

                    PDMessage tetravelmsh = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(
                           x => x.msgType == MsgType.VendorDefinedBrivatra
                           && x.msgTypeSec == MsgTypeSec.Group_CMD
                           && x.iGrpCmdInd == ij);
                    if (tetravelmsh == null)
                    {
                        // Inrush test 16.9.1 with raw CC decode disabled tolerates missing
                        // indices.
                        if (mainTstObj.TestCaseEnum == ComplianceTestEnum.PD2_Inrush_16_9_1 && FWAppObj.FWHost.DisableADC_CCLineRawDataDecode)
                        {
                            continue;
                        }
                        mainTstObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        indexofcmdnotexecu += $"{ij}, ";
                    }
                }
                if (indexofcmdnotexecu != "")
                {
                    mainTstObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    // The log string carries the expected count, the expected count minus the
                    // firmware's executed count, and the firmware completion flag.
                    string strStatus = $" Exp: {cmdexcpeted} ," +
                                  $" obtained: {cmdexcpeted - bIsAllCmdsExecuted.ExecutedpckCount}," +
                                  $" status {bIsAllCmdsExecuted.IsExecutionCompleted}";
                    mainTstObj.TestResultObject.UpdateTestDesc("Few test steps were not executed. Please re-run the test case", -1);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Testing, $"Test case is incomplete. Please re-run the test case. {strStatus}, Index: {indexofcmdnotexecu}", DebLogIdentifier.DbgUI);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// return the list count of test result
        /// </summary>
        /// <param name="getCnt"></param>
        private int GetTestListCount(TestCaseDetails mainTstObj, PDTestResult getCnt, string strErr)
        {
            int retvar = -1;
            if (getCnt != null)
            {
                retvar = getCnt.TestList.Count;
            }
            else
            {
                mainTstObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                mainTstObj.TestResultObject.UpdateTestDesc(strErr + " is not updated");
            }
            return retvar;
        }
        /// <summary>
        /// Check the stop request from user
        /// </summary>
        /// <returns>true is stop requested; false not requested</returns>
        public bool UserStoppedTestExecution()
        {
            bool retValue = false;
            try
            {
                if (FWAppObj.FWHost.StopRunSequence)
                {
                    retValue = true;
                }

                ResetDefaultAPI();
            }
            catch (Exception ex)
            {
                retValue = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        /// <summary>
        /// API's used to reset the register changes, before test execution and after test execution. 
        /// </summary>
        public void ResetDefaultAPI()
        {
            m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = true;

            // Reset CC_Config_HRSTHookEn;
            m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TokenAttach);
            // Reset CC_Pres_PowerNeg_SrcCap_Pwr_Nego_Status_Rply_En;
            m_ObjCommhelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.FAST_ACK);
            // The not-to-send packet setting and its counter are reset for the same VDM command.
            m_ObjCommhelper.m_objPDCtrl.ConfigNotToSendPkt(true, MsgType.MsgVendorDefined, VDM_CMD.TagUEPwrMaintainceExit, true);
            m_ObjCommhelper.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(0,MsgType.MsgVendorDefined, VDM_CMD.TagUEPwrMaintainceExit, true);
            m_ObjCommhelper.m_objPDCtrl.ConfigExtnMsgResponse(MsgType.MsgSourceCapExtended, C2_CustomCfg.None);

            // Disable default response
            m_ObjCommhelper.m_objPDCtrl.ConfigurePktDelay((SelvaDex.MsgType)2, Type_of_Msg.Delay_for_response_to_PC_TB, 0, true);
            m_ObjCommhelper.m_objPDCtrl.ConfigurePktDelay(SelvaDex.MsgType.MsgSourceCapExtended, Type_of_Msg.Delay_for_response_for_other_PCs, 0, false);
            m_ObjCommhelper.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(true, true, SelvaDex.MsgType.MsgSnkCap);
            // Disable SOP related Good CRC as it impacts Soft Reset, Soft Reset AMS
            m_ObjCommhelper.m_objPDCtrl.Disable_SOP_Specific_GoodCRC((SOP_TYPE)9, false);
            m_ObjCommhelper.m_objPDCtrl.Disable_both_Interrupt_PD_VDM();
            m_ObjCommhelper.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(false, false, false);
            m_ObjCommhelper.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.TTestTime_Mux }, false);
            m_ObjCommhelper.m_objPDCtrl.DisableGoodCRC_IndivdualPDMessage(MsgType.MsgSnkCap, false, Bringup: false);
            m_ObjCommhelper.m_objPDCtrl.ResetAllGcrcDelay_DisbleFeature();
            m_ObjCommhelper.m_objPDCtrl.ConfigurePktDelay((MsgType)7, Type_of_Msg.Delay_for_response_to_PC_TB, 0, false);

            m_ObjCommhelper.m_objPDCtrl.IsTesterCommEn = false;
        }
        /// <summary>
        /// Updates common check or common proc test cases to main test case list to be displayed in report
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="data"></param>
        public static void UpdateTestCaseDetails(TestCaseDetails testObj, Dictionary<CommonValTypeEn, CommonValidation> data, bool isCommonChk)
        {
            try
            {
                if (testObj != null && data != null)
                {
                    CommonValTypeEn min = CommonValTypeEn.CC_Interval;
                    CommonValTypeEn max = CommonValTypeEn.CP_TXDRP_TX_BITSTRM_0_10;
                    if (!isCommonChk)
                    {
                        min = CommonValTypeEn.CP_Value;
                        max = CommonValTypeEn.CP_chunk_error_w_spec_defined_payload;
                    }
                    foreach (KeyValuePair<CommonValTypeEn, CommonValidation> item in data)
                    {
                        if (item.Key > min && item.Key < max)
                        {
                            // Runs for every key in range, including IEC results with an NA result
                            // that are then not added to the entry.
                            item.Value.AddTesttoMain();
                            if(FWAppObj.FWHost.AppdModePD == PDAppMode.PDMIEC && item.Value.ValidationResult.TestResult == TestResult.NA) { }   // NA is not added for IEC mode
                            else
                            {
                                testObj.TestResultObject.AddTest(item.Value.ValidationResult);
                            }
                        }
                    }

                    if (testObj.TestResultObject.TestList.Count == 0)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CC/CP count is 0", DebLogIdentifier.DbgUI);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Calls common check and common procedure test case execution
        /// </summary>
        /// <param name="testCaseDetails"></param>
        public void ValidateCommonCheckandCommonProc(TestCaseDetails testCaseDetails)
        {
            try
            {
                if (!testCaseDetails.IsBetaVersion)
                {
                    ObjCCEngine.ValidateCommonChecks(testCaseDetails.TestId, testCaseDetails.TestCaseEnum, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// used to check the readmode and  current HSADC VDPWR_HSADC_Channel
        /// </summary>
        /// <returns></returns>
        private bool IsVdpwrComparatorCapture()
        {
            try
            {
                return FWAppObj.FWHost.AppReadmode == AppRegReadMode.PDMReg && m_ObjCommhelper.StrmServ != null && m_ObjCommhelper.StrmServ.HSADC_Channel == VDPWR_HSADC_Channel.VDPWR_Comparators;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return false;
            }
        }

        /// <summary>
        /// Configuration of HSADC requires for test cases
        /// </summary>
        /// <param name="selectedTest"></param>
        /// <param name="IsStart"></param>
        public void HSADCConfiguration(TestCaseDetails selectedTest, bool IsStart)
        {

            try
            {
                if (m_objValidationhelper.HSADCCapReq.Contains(selectedTest.TestCaseEnum))
                {
                    if (IsStart)
                    {
                        FWAppObj.FWHost.RTDataManager.SaveHSADCInFile = SaveHSADCInTraceFile;
                        FWAppObj.FWHost.RTDataManager.HSADCCfg.TraceFiles = new List<HSADCCaptureDetails>();
                        // The value is passed to StartHsadcRead as it stands.
                        m_ObjCommhelper.StrmServ.StartHsadcRead(10000000);
                    }
                    else
                    {
                        if (IsVdpwrComparatorCapture())
                        {
                            //Add another capture for VdpwrComparator
                            FWAppObj.FWHost.RTDataManager.HSADCCfg.TraceFiles.Add(new HSADCCaptureDetails(FWAppObj.FWHost.RTDataManager.HSADCUserDef, string.Empty, FWAppObj.FWHost.RTDataManager.HSADCDUTTy, FWAppObj.FWHost.RTDataManager.HSADCVcLev));
                        }
                        else
                        {
                            FWAppObj.FWHost.RTDataManager.SaveHSADCMultipCap();
                        }
                        m_ObjCommhelper.StrmServ.StopHSADCThread();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Frames the test condition sequence for the test case as per VIF file
        /// </summary>
        public void PDMHandling(TestCaseDetails testObj, ref Dictionary<BringUpProcedure, List<PDM_TestConditions>> TstCondDetails)
        {
            try
            {
                var updatedValue = new Dictionary<BringUpProcedure, List<PDM_TestConditions>>();
                var testCondition = new List<PDM_TestConditions>();
                var supportedSrcpdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                if (testObj.TestCaseEnum == ComplianceTestEnum.PD2_Inrush_16_14_4)
                {// config based on supported src pdos and bring up sequence
                    // For example, fixed PDOs with capability values 15, 27 and 20 add two
                    // conditions, since 27 is above the limit.
                    int usbdefaulti = 22;
                    foreach (var cap in TstCondDetails.Values)
                    {
                        for (int i = 0; i < cap.Count; i++)
                        {
                            if (cap[i] == PDM_TestConditions.DRPSourcewoActiveBRIVATRACable)
                            {//reduce the TC , whether that supports the source > 22 w
                                foreach (KeyValuePair<int, VIFComplexType> pair in supportedSrcpdos)
                                {
                                    if (pair.Key < 8)
                                    {
                                        PowerSupplyType? powType = pair.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SUPPLY_TYP);
                                        var value = pair.Value;
                                        VIFElementClass usbParam = null;
                                        if (powType == (PowerSupplyType)3)
                                        {
                                            usbParam = value.GetVifElement(USB_PD_Module_C2_Enums.PROGRAMMABLE_PWR_CAPABILITY);
                                        }
                                        else
                                        {
                                            usbParam = value.GetVifElement(USB_PD_Module_C2_Enums.FIXED_PWR_CAPABILITY);
                                        }

                                        if (usbParam != null)
                                        {
                                            if (powType != (PowerSupplyType)3)
                                            {
                                                if (usbParam.DecodedVal <= usbdefaulti && usbParam.DecodedVal != 0)
                                                {
                                                    testCondition.Add(PDM_TestConditions.DRPSourcewoActiveBRIVATRACable);
                                                }
                                            }
                                        }
                                    }
                                    else { break; } //loop control SPR max pdo's
                                }
                            }
                            else if (cap[i] == PDM_TestConditions.DRPSourcewoActiveBRIVATRACable_2)
                            {//reduce the TC , whether that supports the source > 22 w
                                foreach (KeyValuePair<int, VIFComplexType> pair in supportedSrcpdos)
                                {
                                    if (pair.Key < 8)
                                    {
                                        PowerSupplyType? powType = pair.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SUPPLY_TYP);
                                        var value = pair.Value;
                                        VIFElementClass usbParam = null;
                                        if (powType == (PowerSupplyType)3)
                                        {
                                            usbParam = value.GetVifElement(USB_PD_Module_C2_Enums.PROGRAMMABLE_PWR_CAPABILITY);
                                        }
                                        else
                                        {
                                            usbParam = value.GetVifElement(USB_PD_Module_C2_Enums.FIXED_PWR_CAPABILITY);
                                        }

                                        if (usbParam != null)
                                        {
                                            if (usbParam.DecodedVal <= usbdefaulti && usbParam.DecodedVal != 0)
                                            {
                                                testCondition.Add(PDM_TestConditions.DRPSourcewoActiveBRIVATRACable_2);
                                            }
                                        }
                                    }
                                    else { break; } //loop control SPR max pdo's
                                }
                            }
                        }
                    }
                    // The map is replaced even when no PDO qualified, which leaves that bring-up
                    // with an empty condition list.
                    updatedValue.Add(BringUpProcedure.BringUpDRPswoACTIVETSTNG_CSTNG, testCondition);
                    if (updatedValue.Count > 0)
                    {
                        TstCondDetails = new Dictionary<BringUpProcedure, List<PDM_TestConditions>> { { BringUpProcedure.BringUpDRPswoACTIVETSTNG_CSTNG, testCondition } };
                    }
                }
                else if (testObj.TestCaseEnum == (ComplianceTestEnum)484 || testObj.TestCaseEnum == (ComplianceTestEnum)485)
                {
                    // Only test case 484 changes anything in this branch; test case 485 keeps its
                    // conditions.
                    if (testObj.TestCaseEnum == (ComplianceTestEnum)484)
                    {
                        if (ModuleHelper.DUTType_P1 == USBPDDeviceType.Hub)
                        {
                            Status sopPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_P_CAP);
                            Status sopPPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_DOUBLE_P_CAP);
                            foreach (BringUpProcedure cap in TstCondDetails.Keys)
                            {
                                if (sopPCap == Status.YES && sopPPCap == Status.YES)
                                {
                                    // A Hub whose VIF reports both SOP' and SOP'' capability gets
                                    // every list replaced by conditions 10, 10, 12 and 12, as they
                                    // stand.
                                    TstCondDetails[cap].Clear();
                                    TstCondDetails[cap].Add((PDM_TestConditions)10);
                                    TstCondDetails[cap].Add((PDM_TestConditions)10);
                                    TstCondDetails[cap].Add((PDM_TestConditions)12);
                                    TstCondDetails[cap].Add((PDM_TestConditions)12);
                                }
                            }
                        }
                        else
                        {
                            Status? captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HAS_CTI_IN_EPR_MODE) ?? Status.NA;
                            Status? emarkCapCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.IS_CAP_CABBLE) ?? Status.NA;
                            if (emarkCapCable == Status.YES && captiveCable == Status.YES)
                            {
                                Status sopPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_P_CAP);
                                Status sopPPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_DOUBLE_P_CAP);
                                // Both SOP' and SOP'' capable gives 3, either one gives 2, and
                                // neither gives 0, which leaves the conditions unchanged.
                                int repeatCount = (sopPCap == Status.YES && sopPPCap == Status.YES) ? 3 : (sopPCap == Status.YES || sopPPCap == Status.YES) ? 2 : 0;
                                if (repeatCount > 0)
                                {
                                    List<BringUpProcedure> bu = TstCondDetails.Keys.ToList();
                                    for (int cap = 0; cap < TstCondDetails.Count; cap++)
                                    {
                                        BringUpProcedure item = bu[cap];
                                        TstCondDetails.TryGetValue(item, out var values);
                                        testCondition = new List<PDM_TestConditions>();
                                        if (values != null)
                                        {
                                            // Only bring-up procedures 10 and 5, as they stand,
                                            // repeat each condition. Others keep their list as is.
                                            if (item == (BringUpProcedure)10 || item == (BringUpProcedure)5)
                                            {
                                                for (int val = 0; val < values.Count; val++)
                                                {
                                                    PDM_TestConditions value = values[val];
                                                    for (int k = 0; k < repeatCount; k++)
                                                    {
                                                        testCondition.Add(value);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                testCondition.AddRange(values);
                                            }
                                        }
                                        updatedValue.Add(item, testCondition);
                                    }
                                    if (updatedValue.Count > 0)
                                    {
                                        TstCondDetails = updatedValue;
                                    }
                                }
                            }
                        }
                    }
                }
                else if ((int)testObj.TestCaseEnum >= (int)ComplianceTestEnum.START_PD_MER_8_1_1 && (int)testObj.TestCaseEnum <= (int)ComplianceTestEnum.STOP_PD_MER_8_1_1)
                {
                    Status? eprSrcSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_SUPPORTED_AS_A_SRC);
                    bool isEprSource = eprSrcSupport == Status.YES;

                    PowerInterruptionAvailable? powInt = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.POWER_INTERRUPTION_CAPABILITY);

                    // Without a power interruption value in the VIF, the conditions are left
                    // unchanged.
                    if (powInt.HasValue)
                    {
                        List<BringUpProcedure> bu = TstCondDetails.Keys.ToList();
                        for (int cap = 0; cap < TstCondDetails.Count; cap++)
                        {
                            BringUpProcedure item = bu[cap];
                            TstCondDetails.TryGetValue(item, out var values);
                            if (values != null)
                            {
                                var testCondtionP = new List<PDM_TestConditions>();
                                foreach (var valItem in values)
                                {
                                    // EPSV1 keeps the V1 and V3 conditions, EPSV2 keeps V2 and V4,
                                    // Both keeps every condition, and any other value drops them
                                    // all.
                                    switch (powInt.Value)
                                    {
                                        case PowerInterruptionAvailable.EPSV1:
                                            if (valItem == PDM_TestConditions.DRPSourcewoACTGRLcblcuffedEPSpdosV1
                                            || valItem == PDM_TestConditions.DRPSourcewoACTGRLcblcuffedEPSpdosV3)
                                            {
                                                testCondtionP.Add(valItem);
                                            }
                                            break;
                                        case PowerInterruptionAvailable.EPSV2:
                                            if (valItem == PDM_TestConditions.DRPSourcewoACTGRLcblcuffedEPSpdosV2
                                            || valItem == PDM_TestConditions.DRPSourcewoACTGRLcblcuffedEPSpdosV4)
                                            {
                                                testCondtionP.Add(valItem);
                                            }
                                            break;
                                        case PowerInterruptionAvailable.Both:
                                            testCondtionP.Add(valItem);
                                            break;
                                    }
                                    // Test case 650 also keeps the high-temperature-alert
                                    // condition matching the interruption version, but only for an
                                    // EPR source.
                                    if (testObj.TestCaseEnum == (ComplianceTestEnum)650)
                                    {
                                        if (isEprSource)
                                        {
                                            if (powInt.Value == PowerInterruptionAvailable.EPSV1 && valItem == PDM_TestConditions.DRPSourcewoACTGRLcblcuffedEPSpdosV1_Neg_High_temp_Alert)
                                            {
                                                testCondtionP.Add(valItem);
                                            }
                                            else if (powInt.Value == PowerInterruptionAvailable.EPSV2 && valItem == PDM_TestConditions.DRPSourcewoACTGRLcblcuffedEPSpdosV2_Neg_High_temp_Alert)
                                            {
                                                testCondtionP.Add(valItem);
                                            }
                                        }
                                    }
                                }
                                updatedValue.Add(item, testCondtionP);
                            }
                        }
                        if (updatedValue.Count > 0)
                        {
                            TstCondDetails = updatedValue;
                        }
                    }
                }
                else if (testObj.TestCaseEnum == (ComplianceTestEnum)605)
                {
                    // Finds the largest fixed SPR source capability that is above 0 and at most
                    // 22. Each of the two cable conditions is doubled when that maximum exceeds 5.
                    // For example, capabilities 3 and 20 give 20, so each condition appears twice.
                    int usbdefaulti = 22;
                    int maxCurrent = 0;
                    List<BringUpProcedure> bu = TstCondDetails.Keys.ToList();
                    for (int cap = 0; cap < TstCondDetails.Count; cap++)
                    {
                        BringUpProcedure item = bu[cap];
                        TstCondDetails.TryGetValue(item, out var values);
                        if (values != null)
                        {
                            for (int val = 0; val < values.Count; val++)
                            {
                                PDM_TestConditions value = values[val];
                                foreach (KeyValuePair<int, VIFComplexType> pair in supportedSrcpdos)
                                {
                                    if (pair.Key < 8)
                                    {
                                        PowerSupplyType? powType = pair.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SUPPLY_TYP);
                                        VIFElementClass usbParam = null;
                                        if (powType == PowerSupplyType.Fixed)
                                        {
                                            usbParam = pair.Value.GetVifElement(USB_PD_Module_C2_Enums.FIXED_PWR_CAPABILITY);
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                        if (usbParam != null && usbParam.DecodedVal <= usbdefaulti && usbParam.DecodedVal != 0 && maxCurrent < usbParam.DecodedVal)
                                        {
                                            maxCurrent = (int)usbParam.DecodedVal;
                                        }
                                    }
                                    else { break; } //loop control SPR max pdo's
                                }
                                // Conditions other than the two cable kinds are dropped.
                                if (value == PDM_TestConditions.DRPSourcewoActiveBRIVATRACable || value == PDM_TestConditions.DRPSourcewoActiveBRIVATRACable_2)
                                {
                                    if (maxCurrent > 5)
                                    {
                                        testCondition.Add(value);
                                        testCondition.Add(value);
                                    }
                                    else
                                    {
                                        testCondition.Add(value);
                                    }
                                }
                            }
                            updatedValue.Add(item, testCondition);
                        }
                        if (updatedValue.Count > 0)
                        {
                            TstCondDetails = updatedValue;
                        }
                    }
                }
                else if (testObj.TestCaseEnum == (ComplianceTestEnum)658)
                {
                    // Dummy and EPR entries are removed before counting the fixed sink PDOs.
                    Dictionary<int, VIFComplexType> sinkpdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SinkPDOs;
                    sinkpdos = m_objValidationhelper.RemoveDummyPDOFromSnk(sinkpdos);
                    sinkpdos = m_objValidationhelper.RemoveEPRSnkPDO(sinkpdos);
                    if (sinkpdos != null)
                    {
                        Status? eprSnkSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_SUPPORTED_AS_A_SNK);
                        bool isEprSink = eprSnkSupport == Status.YES;
                        bool fixedPdoAvailable = false;
                        int snkFixedCount = sinkpdos.Values.Count(value => value.GetVifElement((USB_PD_Module_C2_Enums)124) == PowerSupplyType.Fixed);
                        int srcFixedCount = supportedSrcpdos.Values.Count(value => value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SUPPLY_TYP) == PowerSupplyType.Fixed);
                        // Condition 18 needs at least one fixed PDO on both the sink and the
                        // source side.
                        if (snkFixedCount >= 1 && srcFixedCount >= 1)
                        {
                            fixedPdoAvailable = true;
                        }
                        List<BringUpProcedure> bu = TstCondDetails.Keys.ToList();
                        for (int cap = 0; cap < TstCondDetails.Count; cap++)
                        {
                            BringUpProcedure item = bu[cap];
                            TstCondDetails.TryGetValue(item, out var values);
                            if (values != null)
                            {
                                var testCondtionP = new List<PDM_TestConditions>();
                                for (int val = 0; val < values.Count; val++)
                                {
                                    PDM_TestConditions value = values[val];
                                    // Condition 17 is always kept, 18 only with fixed PDOs on both
                                    // sides, and 19 only for an EPR sink.
                                    if (value == (PDM_TestConditions)17)
                                    {
                                        testCondtionP.Add(value);
                                    }
                                    else if (value == (PDM_TestConditions)18 && fixedPdoAvailable)
                                    {
                                        testCondtionP.Add(value);
                                    }
                                    else if (value == (PDM_TestConditions)19 && isEprSink)
                                    {
                                        testCondtionP.Add(value);
                                    }
                                }
                                updatedValue.Add(item, testCondtionP);
                            }
                        }
                        if (updatedValue.Count > 0)
                        {
                            TstCondDetails = updatedValue;
                        }
                    }
                }
                else if (testObj.TestCaseEnum == (ComplianceTestEnum)668)
                {
                    List<BringUpProcedure> bu = TstCondDetails.Keys.ToList();
                    for (int cap = 0; cap < TstCondDetails.Count; cap++)
                    {
                        BringUpProcedure item = bu[cap];
                        TstCondDetails.TryGetValue(item, out var values);
                        if (values != null)
                        {
                            for (int val = 0; val < values.Count; val++)
                            {
                                PDM_TestConditions value = values[val];
                                // Test case 668 runs every condition twice.
                                testCondition.Add(value);
                                testCondition.Add(value);
                            }
                        }
                        updatedValue.Add(item, testCondition);
                    }
                    if (updatedValue.Count > 0)
                    {
                        TstCondDetails = updatedValue;
                    }
                }
                else if (testObj.TestCaseEnum == (ComplianceTestEnum)549)
                {
                    Status? captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HAS_CTI_IN_EPR_MODE) ?? Status.NA;
                    List<BringUpProcedure> bu = TstCondDetails.Keys.ToList();
                    for (int cap = 0; cap < TstCondDetails.Count; cap++)
                    {
                        BringUpProcedure item = bu[cap];
                        TstCondDetails.TryGetValue(item, out var values);
                        if (values != null)
                        {
                            for (int val = 0; val < values.Count; val++)
                            {
                                // With a captive cable, positions 2 and 5 are skipped. For
                                // example, a list of six conditions keeps positions 0, 1, 3 and 4.
                                if ((val == 2 || val == 5) && captiveCable == Status.YES)
                                    continue;
                                testCondition.Add(values[val]);
                            }
                        }
                        updatedValue.Add(item, testCondition);
                    }
                    if (updatedValue.Count > 0)
                    {
                        TstCondDetails = updatedValue;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        // New Implementation
        /// <summary>
        ///  Executes test cases which have firmware implementation
        /// </summary>
        /// <param name="testObj"></param>
        private void ExecuteTestCaseNewImplementation(TestCaseDetails testObj, TestCase testScriptObject)
        {
            try
            {
                var testId = "";
                var endTime = "";
                var preConfigureTime = "";
                var ConfigureTime = "";
                var validateTime = "";
                var afterValidateTime = "";
                testId = DateTime.Now.ToString("HH:mm:ss");

                // Same lookup as the offline replay. A missing bring-up section throws, and the
                // catch ends this test without a report.
                Dictionary<BringUpProcedure, List<PDM_TestConditions>> TstCondDetails = m_objValidationhelper.bUData_AllSections.Find(x => x.TestCase == testObj.TestCaseEnum).GetTestConditionDetailsForDeviceType(ModuleHelper.DUTType_P1);
                PDMHandling(testObj, ref TstCondDetails);

                foreach (KeyValuePair<BringUpProcedure, List<PDM_TestConditions>> item in TstCondDetails)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        PDM_TestConditions testcond = item.Value[i];
                        PDModeDetails pdinfo = new PDModeDetails();
                        m_objValidationhelper.UpdatePDModDetailsUsingTestConditionName(testcond, pdinfo);
                        pdinfo.TestCondition = testcond;
                        //To update the test condition number to number of times repeated
                        pdinfo.UpdateTestConditioninString();

                        pdinfo.BuProc = item.Key;
                        pdinfo.TstPwrRle = m_objValidationhelper.SetTesterPowerRole(testObj, pdinfo.BuProc);
                        pdinfo.valFields = m_objValidationhelper.SetTesterValFields(testObj, pdinfo);
                        m_objValidationhelper.UpdateTestCondApplicability(pdinfo, testObj.TestCaseEnum);
                        if (pdinfo.IsApplicable)
                            m_objValidationhelper.m_SupportedPDModes_Details.AddElementToDictionary(pdinfo);
                    }
                }
                bool preConfigCompleted = false;
                if (m_objValidationhelper.m_SupportedPDModes_Details.DictPDModeIndex.Count > 0)
                {
                    ((USBPD_2_TestCase)testScriptObject).objBringUp.SetBringUp_ForConfiguration = m_objValidationhelper.m_SupportedPDModes_Details.DictPDModeIndex[0].BuProc;
                    //validate for preconfigure

                    preConfigCompleted = testScriptObject.PreConfigure();
                }
                else
                {
                    // With no applicable conditions, PreConfigure is never called and the test
                    // stays NotApplicable.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("");
                }

                if (preConfigCompleted)    // Check the stopped actions
                {
                    var valIsExecute = ValidateSpecRev((USBPD_2_TestCase)testScriptObject);
                    // When the check fails, the streamer is never started, yet
                    // EndOfTestcaseExecution below still takes the full stop-and-save branch.
                    if (valIsExecute)
                    {
                        // reset the test condition index count
                        ((USBPD_2_TestCase)testScriptObject).TestCondInd = 0;
                        // Port B is always disabled here, so port B settings left from an EPR sink
                        // test on the analyser path don't carry over.
                        m_ObjCommhelper.m_Stmr_Requisites.EnablePortB = false;
                        StartOfTestCaseExecution(testObj);
                        preConfigureTime = DateTime.Now.ToString("HH:mm:ss");
                        //validate configuration part
                        var ConfigCompleted = testScriptObject.Configure();
                        if (ConfigCompleted)
                        {
                            ConfigureTime = DateTime.Now.ToString("HH:mm:ss");
                            HSADCConfiguration(testObj, true);

                            Execute();
                            FwConfigStatus FwStatus = PacketInitStatus(m_ObjCommhelper.MessageGroup_Consolidated.msgList.Count, m_objValidationhelper.iMaxTimer);
                            // Non-HSADC tests skip the capture wait entirely, unlike the analyser
                            // path.
                            if (m_objValidationhelper.HSADCCapReq.Contains(testObj.TestCaseEnum))
                            {
                                int ExpectedCapCnt;
                                double WaitTime;
                                ExpectedCapCnt = m_objValidationhelper.GetHSADCCaptureCount(testObj.TestCaseEnum, out WaitTime);
                                FWAppObj.FWHost.RTDataManager.HSADCCfg.CaptureCnt = ExpectedCapCnt;
                                WaitforHSADCCapture(testObj, ExpectedCapCnt);
                            }

                            PDTestResult testcasevalidation = null;

                            // Always true at this point, since the enclosing block already
                            // required it.
                            if (valIsExecute)
                            {
                                validateTime = DateTime.Now.ToString("HH:mm:ss");
                                //validate Test specific test cases
                                testcasevalidation = testScriptObject.Validate();
                                afterValidateTime = DateTime.Now.ToString("HH:mm:ss");

                                //Common check and proc validation
                                ValidateCommonCheckandCommonProc(testScriptObject.ObjTestCaseDetails);
                            }

                            PostValidate(testObj, testcasevalidation, FwStatus);
                            StopStreamer_Prerequisite();
                        }
                        else
                        {
                            ConfigureTime = DateTime.Now.ToString("HH:mm:ss");
                            if (!ModuleHelper.CheckEPRTestCaseEnumRange(testObj.TestCaseEnum))          // Skip the common check & common proc since no CC & CP for those test cases
                            {
                                ValidateCommonCheckandCommonProc(testScriptObject.ObjTestCaseDetails);
                            }
                        }
                    }

                    // preConfigCompleted is always true inside this block, so the full end
                    // sequence runs.
                    EndOfTestcaseExecution(testObj, preConfigCompleted);
                }
                PopulateResultHtmlFile(testObj);
                //Check sop commands
                UserStoppedTestExecution();
                endTime = DateTime.Now.ToString("HH:mm:ss");
                FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.Testing, string.Format("------------------------------------------------------------------------------------------------\n" +
                    "Test Data {0} \n" +
                    "Overall time {1} - {2} \n" +
                    "Config time {3} - {4} \n" +
                    "Validate time {5} - {6} \n" +
                    "------------------------------------------------------------------------------------------------",
                    testObj.TestCaseEnum.DeclaredName(), testId, endTime, preConfigureTime,
                        ConfigureTime, validateTime, afterValidateTime));
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Saves whole voltage, captured across circuit
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveHSADCInTraceFile(string fileName)
        {
            try
            {
                fileName = Path.GetFileNameWithoutExtension(fileName);
                fileName += "_HSADC";
                if (FWAppObj.FWHost.RTDataManager.HsadcData != null)
                {
                    if (FWAppObj.FWHost.RTDataManager.HsadcData.ChannelInfo != null)
                    {
                        // These three values and the 2 passed with them are given to
                        // AddHSAdcRawData as they stand.
                        int vSampscale = 6000000;
                        int vAdcResolution = 1500000;
                        int offs = 300 * 1000;
                        foreach (var item in FWAppObj.FWHost.RTDataManager.HsadcData.ChannelInfo)
                        {
                            if (item.Key == 0)
                                ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.AddHSAdcRawData(item.Key, item.Value.Data, FWAppObj.FWHost.RTDataManager.HsadcData.TimeStamp, 2, vSampscale, vAdcResolution, offs);
                        }
                        ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.SaveMultiHSADCInTrace(ModuleHelper.DirSignalFolder, fileName, 5);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.DbgUI);
            }
        }

        /// <summary>
        /// Executes prep procedure as start of test Execution
        /// </summary>
        public void PrepProcedureStart()
        {
            try
            {
                if (ModuleHelper.DUTType == (USBPDDeviceType)3
                || ModuleHelper.DUTType == (USBPDDeviceType)4
                || ModuleHelper.DUTType == (USBPDDeviceType)1)
                {
                    ExecutePrepProcedure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// This method is to execute prep procedure after connection succeeds
        /// </summary>
        /// <returns>True if prep procedure execution happens else false</returns>
        public bool ExecutePrepProcedure()
        {
            bool retVar = false;
            try
            {
                TestCaseDetails ObjTstDtls = new TestCaseDetails(ComplianceTestEnum.Prep_Procedure, "Preparation Procedure",
                    TestGroup.PD2TestCases, new SupportedDevice(), "Prep_Procedure");
                // The result picks both whether the procedure runs and which
                // EndOfTestcaseExecution branch closes it. False only marks the result incomplete
                // and writes the report.
                var stopsharing = m_objValidationhelper.CheckSharedPort(ObjTstDtls.TestResultObject);
                if (stopsharing)
                {
                    StartOfTestCaseExecution(ObjTstDtls);
                    PDTestResult LocaltestResult = ObjTstDtls.TestResultObject;
                    m_ObjCommhelper.m_objPDCtrl.EnableDisable_TimeStampAssertionPacket(true);
                    //switch the DUT type and do a bring up
                    retVar = m_ObjCommhelper.PrepProcedureTesterConfiguration(LocaltestResult);
                    if (retVar)
                    {
                        List<PDMessage> lstFullPktCapture = m_ObjCommhelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        // Searches the full port A capture for the DUT entering BIST shared test
                        // mode.
                        retVar = m_objValidationhelper.ValidateBISTSharedTestMode(LocaltestResult, lstFullPktCapture);
                        if (retVar)
                        {
                            LocaltestResult.UpdateTestDesc("UUT entered in BIST_Shared_Test_Mode");
                            LocaltestResult.UpdateTestResult(TestResult.Pass);
                            var sdataResponse = FWAppObj.FWHost.ShowMessage("Please connect the Test Cable to the port under Test",
                                "", "Test Cable Alert", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                MessageBoxDefaultButton.Button1, false, AppFrameWork.ResponseButton.BeginTest);
                        }
                        else
                        {
                            LocaltestResult.UpdateTestDesc("Tester failed to initiate BIST_Shared_Test_Entry message");
                            LocaltestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        LocaltestResult.UpdateTestDesc("Tester packet is missing");
                        LocaltestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                // Runs whether or not the procedure ran, so a report entry always exists for it.
                EndOfTestcaseExecution(ObjTstDtls, stopsharing);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVar;
        }
    }
}
