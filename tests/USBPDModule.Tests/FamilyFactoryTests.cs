using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using C2Tester;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

namespace USBPDModule.Tests
{
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture> { }

    /// <summary>
    /// Each test starts where the engine goes once a family's licence check has passed: the
    /// family's factory or engine on the shared tester configuration, its test list holding the
    /// one selected case, the tester being the C2 stand-in on loopback.
    /// </summary>
    [Collection("Engine")]
    public class FamilyFactoryTests
    {
        readonly TesterState m_State = new TesterState();
        readonly PD_TesterCommCfg m_Comm;
        readonly USB_PD_Engine m_Engine;

        public FamilyFactoryTests(EngineFixture engine)
        {
            m_Engine = engine.Engine;
            ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.Unknown;   // no DUT described, no VIF loaded
            ModuleHelper.IsVIFLoaded = false;
            TesterServer server = new TesterServer(m_State, 0);
            server.Start();
            ModuleHelper.InitHWCommunication(ControllerCommSelect.Ethernet, "127.0.0.1");
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            PD_Controller.EthernetCommunication.InitilizePort();
            m_Comm = PD_TesterCommCfg.GetTesterCommCfgObject(true);
        }

        static TestCaseDetails Select(ComplianceTestEnum test)
        {
            var details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.NONE, new SupportedDevice(), "1");
            details.IsSelected = true;
            ModuleHelper.TestCaseList = new List<TestCaseDetails> { details };
            return details;
        }

        // No VIF loaded: the functional cable test needs the VIF to name a cable.
        [Fact]
        public void FunctionalCableTestFailsWhenTheVifNamesNoCable()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.TD_4_13_5_Cable_EnterUSB_and_Data_Reset_Test);
            new USB_PDModule.FunctionalTestCases.FunctionalTestFactory(m_Comm).ExecuteTestCase();
            Assert.Equal(TestResult.FAIL, test.TestResultObject.TestResult);
            Assert.Contains("is not set to Cable", test.TestResultObject.TestDesc);
        }

        // A stop request before the selected case ends the functional run, and the tester is still
        // told that functional execution has ended (D5 00 A7 03).
        [Fact]
        public void StoppedFunctionalRunStillEndsTheTesterExecution()
        {
            Select(ComplianceTestEnum.TD_4_13_5_Cable_EnterUSB_and_Data_Reset_Test);
            FWAppObj.FWHost.StopRunSequence = true;
            try
            {
                new USB_PDModule.FunctionalTestCases.FunctionalTestFactory(m_Comm).ExecuteTestCase();
            }
            finally
            {
                FWAppObj.FWHost.StopRunSequence = false;
            }
            Assert.Contains(m_State.Commands, c => c.Length >= 4 && c[0] == 0xD5 && c[2] == 0xA7 && c[3] == 0x03);
        }

        // The charger VIF check passes for a charger whose VIF is loaded (the factory's own case range
        // lies outside the MFi cases, so the case is made as the factory makes it).
        [Fact]
        public void MfiChargerVifCheckPassesForALoadedChargerVif()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.MFi_TD_4_9_5_Charger_VIF_Check);
            ModuleHelper.IsVIFLoaded = true;
            ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.CHARGER;
            var helper = new USB_PDModule.MFiTestCases.MFiTestHelper(m_Comm);
            Assert.False(new USB_PDModule.MFiTestCases.MFi_TD_4_9_5_Charger_VIF_Check(test, m_Comm, helper).Configure());
            Assert.Equal(TestResult.RESULT_PASS, test.TestResultObject.TestResult);
        }

        [Fact]
        public void Qc4VendorIdCheckNeedsTheVendorInfoFile()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.TC_ICR_Y_01_Vendor_ID_Check_1_And_0);
            new USB_PDModule.QCTestCases.QC4_0_Factory(m_Comm).ExecuteQcTestCase();
            Assert.Contains("Vendor info file was not loaded", test.TestResultObject.TestDesc);
        }

        [Fact]
        public void PpsLoadTestIsIncompleteWithoutTheVendorInfoFile()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.SPT_1_Load_Test);
            new USB_PDModule.SourcePowerTests.PD3_PPS_Factory(m_Comm).ExecuteComplianceTest();
            Assert.Equal(TestResult.TR_INCOMPLETE, test.TestResultObject.TestResult);
            Assert.Contains("Vendor info file was not loaded", test.TestResultObject.TestDesc);
        }

        [Fact]
        public void Pd3FastRoleSwapTestAsksForTheVif()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.TD_PD_FRSISNK3_E1_Normal_Conditions);
            new PD3_CTS_Factory(m_Comm).ExecuteComplianceTest();
            Assert.Equal(TestResult.FAIL, test.TestResultObject.TestResult);
            Assert.Contains("Load the VIF", test.TestResultObject.TestDesc);
        }

        // A PD3 run the user stops: the tester still leaves the compliance-run state.
        [Fact]
        public void Pd3RunStoppedByTheUserLeavesTheComplianceRunState()
        {
            Select(ComplianceTestEnum.TD_PD_FRSISNK3_E1_Normal_Conditions);
            FWAppObj.FWHost.StopRunSequence = true;
            try { new PD3_CTS_Factory(m_Comm).ExecuteComplianceTest(); }
            finally { FWAppObj.FWHost.StopRunSequence = false; }
            Assert.False(m_Comm.IsPD3CTSrunning);
        }

        // The stand-in partner never answers as a charger: no PD contract, the case fails.
        [Fact]
        public void CbSourcePowerConsistencyFailsWithoutAContract()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.CB_TID_12_Source_Power_Consistency);
            new USB_PDModule.CBChargerTest.CB_TestEngine(m_Comm).ExecuteTestCase();
            Assert.Equal(TestResult.FAIL, test.TestResultObject.TestResult);
            Assert.Contains("PD contract negotiation error", test.TestResultObject.TestDesc);
        }

        // The DP cable case is run as the DP 2.1 engine runs its cases (PreConfigure first): with no
        // VIF the cable product type is Reserved and the case only informs.
        [Fact]
        public void DpCableCaseIsNotApplicableWithoutACableProductType()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.OTHERS);
            var cfg = USB_PDModule.USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
            var dp = new USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory.TC_10_4_2_SOP_P_SOP_P_P_DisplayPort_Configurations_and_Exit_Mode(test, cfg, new USB_PDModule.USBPD_Rev2.PDValidationHelper(cfg), m_Comm);
            Assert.False(dp.PreConfigure());
            Assert.Equal(TestResult.Info, test.TestResultObject.TestResult);
            Assert.Contains("not applicable when Product_Type_Cable_USB3_1_Supplement set to Reserved", test.TestResultObject.TestDesc);
        }

        // A QC 2.0 DUT in the legacy request/transition group: the CC-line case is not applicable
        // and is not run, so its result stays not applicable.
        [Fact]
        public void QcLegacyCcLineCaseIsNotRunForAQc2Device()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.TC_LG_32_Verify_CC1_and_CC2_During_Inc_Requests);
            QCLegacy_DUT_Type dut = ModuleHelper.QCDutType;
            ModuleHelper.QCDutType = QCLegacy_DUT_Type.QC2;
            try { new QC_Legacy_Factory(SelvaDex.USBPDDeviceType.DUT, m_Comm).ExecuteQCLegacy_PD_Req_Trans(); }
            finally { ModuleHelper.QCDutType = dut; }
            Assert.Equal(TestResult.NA, test.TestResultObject.TestResult);
        }

        // QC3+ validation of a capture holding no assertions, the case made as the factory makes it.
        [Fact]
        public void Qc3PlusPowerCapabilityIsIncompleteOnAnEmptyCapture()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.QC3Plus_TD_10_Power_Capability_Test);
            new USB_PDModule.QC3Plus.QC3Plus_TD_10_Power_Capability_Test(test, m_Comm).Validate();
            Assert.Equal(TestResult.TR_INCOMPLETE, test.TestResultObject.TestResult);
            Assert.Contains("Verify the signal capture", test.TestResultObject.TestDesc);
        }

        /// <summary>A D+/D- data-line event as the tester's assertion decoder leaves it.</summary>
        static SelvaDex.PDMessage QcMsg(SelvaDex.Datachannelmsg line, SelvaDex.ChanelOpermsg oper, double start)
        {
            var msg = new SelvaDex.PDMessage { msgType = SelvaDex.MsgType.QC_Msg, msgTypeSec = SelvaDex.MsgTypeSec.DP_DN_2_0, dStartTime = start, dStopTime = start + 0.01 };
            msg.QCField.D_plusor_minus = line;
            msg.QCField.Channel_oper = oper;
            return msg;
        }

        /// <summary>Validates a QC3+ case as QC3Plus_Factory does, on a capture without ADC samples (offline validation).</summary>
        TestCaseDetails ValidateQc3Plus(ComplianceTestEnum id, params SelvaDex.PDMessage[] capture)
        {
            TestCaseDetails test = Select(id);
            m_Comm.m_StrmSrv.GetAssertionMsgs.AddRange(capture);
            FWAppObj.FWHost.RTDataManager.IsOfflineVal = true;
            try
            {
                var script = (TestCase)System.Activator.CreateInstance(typeof(USB_PDModule.QC3Plus.QC3Plus_Factory).Assembly.GetTypes().First(t => t.Name == id.DeclaredName()), test, m_Comm);
                script.Validate();
            }
            finally
            {
                FWAppObj.FWHost.RTDataManager.IsOfflineVal = false;
                m_Comm.m_StrmSrv.GetAssertionMsgs.Clear();
            }
            return test;
        }

        // 20 mV step size: the D+ pulse train whose edges cannot be counted is still reported (incomplete),
        // so the case does not end with the baseline step alone.
        [Fact]
        public void Qc3PlusStepSizeReportsADPlusTrainItCannotCount()
        {
            TestCaseDetails test = ValidateQc3Plus(ComplianceTestEnum.QC3Plus_TD_2_20mV_Step_Size_Test,
                QcMsg(SelvaDex.Datachannelmsg.Chd_p, SelvaDex.ChanelOpermsg.d_pulse_start, 1.0),
                QcMsg(SelvaDex.Datachannelmsg.Chd_p, SelvaDex.ChanelOpermsg.d_pulse_stop, 5.0));
            PDTestResult step21 = test.TestResultObject.TestList.FirstOrDefault(t => t.TestName.StartsWith("Step21"));
            Assert.NotNull(step21);
            Assert.Equal(TestResult.Incomplete, step21.TestResult);
        }

        // Detection: a capture holding the authentication but not the 30 ms pulse sequence reports Step13 incomplete.
        [Fact]
        public void Qc3PlusDetectionReportsAMissingPulseSequence()
        {
            TestCaseDetails test = ValidateQc3Plus(ComplianceTestEnum.QC3Plus_TD_1_QC3Plus_Detection_Test,
                QcMsg(SelvaDex.Datachannelmsg.DPLUSVOLT, SelvaDex.ChanelOpermsg.FLOAT, 0.1),
                QcMsg(SelvaDex.Datachannelmsg.DMINUSVOLT, SelvaDex.ChanelOpermsg.FLOAT, 0.1),
                QcMsg(SelvaDex.Datachannelmsg.DPLUSVOLT, SelvaDex.ChanelOpermsg.LOW, 0.2),
                QcMsg(SelvaDex.Datachannelmsg.DMINUSVOLT, SelvaDex.ChanelOpermsg.HIGH, 1.5),
                QcMsg(SelvaDex.Datachannelmsg.DPLUSVOLT, SelvaDex.ChanelOpermsg.INCREMENT, 1.6),
                QcMsg(SelvaDex.Datachannelmsg.DPLUSVOLT, SelvaDex.ChanelOpermsg.PULSEEND, 1.67),
                QcMsg(SelvaDex.Datachannelmsg.DMINUSVOLT, SelvaDex.ChanelOpermsg.INCREMENT, 1.77),
                QcMsg(SelvaDex.Datachannelmsg.DMINUSVOLT, SelvaDex.ChanelOpermsg.PULSEEND, 1.84));
            PDTestResult step13 = test.TestResultObject.TestList.FirstOrDefault(t => t.TestName.StartsWith("Step13"));
            Assert.NotNull(step13);
            Assert.Equal(TestResult.Incomplete, step13.TestResult);
        }

        // The QC3+ list and factory take the members between START_QC3Plus and STOP_QC3Plus.
        [Fact]
        public void Qc3PlusDetailsCoverTheQc3PlusMembers()
        {
            var details = typeof(ModuleHelper).GetMethod("GetTestCaseDetails_QC3Plus", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            Assert.NotNull(details.Invoke(null, new object[] { ComplianceTestEnum.QC3Plus_TD_1_QC3Plus_Detection_Test }));
            Assert.NotNull(details.Invoke(null, new object[] { ComplianceTestEnum.QC3Plus_TD_10_Power_Capability_Test }));
            Assert.Null(details.Invoke(null, new object[] { ComplianceTestEnum.STOP_QC3Plus }));
        }

        // A run of the functional family as the engine makes it: the tester holds no licence, so
        // the family is skipped and its case is left undecided, not run.
        [Fact]
        public void EngineRunSkipsAnUnlicensedFamily()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.TD_4_13_5_Cable_EnterUSB_and_Data_Reset_Test);
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.FunctionalTest, ModuleHelper.TestCaseList } };
            ModuleHelper.RunDirectory = Path.Combine(Path.GetTempPath(), "USBPDModuleRun_" + Path.GetRandomFileName());
            typeof(USB_PD_Engine).GetMethod("ExecuteTestCase_AllMOIs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(m_Engine, new object[] { new Dictionary<int, PDAppMode> { { 1, PDAppMode.FunctionalTest } } });

            Assert.False(ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.FunctionalTestCases));
            Assert.Equal(TestResult.NotDecided, test.TestResultObject.TestResult);
            Assert.True(Directory.Exists(ModuleHelper.Current_MOIFolder));
        }

        // PD2 cable BIST carrier-mode block, counted as the PD2 factory counts it: selecting only the
        // eye-opening case starts the block.
        [Fact]
        public void Pd2CarrierModeBlockRunsForTheEyeOpeningCaseAlone()
        {
            Select(ComplianceTestEnum.CBL_BIST_CARRIER_MODE_EYE_OPENING);
            var factory = new PD2_CTS_Factory_C2(m_Comm);
            object[] args = { null };
            typeof(PD2_CTS_Factory_C2).GetMethod("Get_CABLE_BISTtestCasesCount", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(factory, args);
            Assert.Single((List<ConfigTestSelection>)args[0]);
        }

        /// <summary>The PD2 BIST test-data check as the PD2 cable and PHY cases call it, on the given CC-line capture.</summary>
        PDTestResult ValidatePd2BistData(params SelvaDex.MsgType[] capture)
        {
            var result = new PDTestResult("BIST", 1);
            typeof(PD2_CTS_Factory_C2).GetMethod("Validate_BIST_testData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(new PD2_CTS_Factory_C2(m_Comm), new object[] { result, capture.Select(t => new SelvaDex.PDMessage { msgType = t, ActualGlobalIndex = 7 }).ToList(), false });
            return result;
        }

        // The DUT sent Not_Supported and no Hard Reset follows: the case fails.
        [Fact]
        public void Pd2BistDataCheckFailsWithoutAHardResetAfterNotSupported()
        {
            PDTestResult result = ValidatePd2BistData(SelvaDex.MsgType.Not_Supported, SelvaDex.MsgType.GET_CABLE_CAPABILITIES, SelvaDex.MsgType.GoodCRC);
            Assert.Equal(TestResult.Fail, result.TestResult);
            Assert.Equal("DUT failed to initiate Source_Cap after HardReset.", result.TestDesc);
        }

        // The DUT sent Not_Supported, then Hard Reset, and the test data got its GoodCRC: the case passes.
        [Fact]
        public void Pd2BistDataCheckPassesWithTheHardResetAfterNotSupported()
        {
            PDTestResult result = ValidatePd2BistData(SelvaDex.MsgType.Not_Supported, SelvaDex.MsgType.Hard_Reset, SelvaDex.MsgType.GET_CABLE_CAPABILITIES, SelvaDex.MsgType.GoodCRC);
            Assert.Equal(TestResult.Pass, result.TestResult);
        }

        // Robustness (VDPWR) case made as its engine makes it: it tests sink DUTs only.
        [Fact]
        public void RobustnessControlMessageCaseIsNotApplicableToASource()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.OTHERS);
            ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.Provider_Only;
            var cfg = USB_PDModule.USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
            var tc = new USB_PDModule.Robustness.TC_2_Verification_of_control_message_response(test, cfg, new USB_PDModule.USBPD_Rev2.PDValidationHelper(cfg));
            Assert.False(tc.PreConfigure());
            Assert.Equal(TestResult.NA, test.TestResultObject.TestResult);
            Assert.Contains("not applicable for DUTType - " + SelvaDex.USBPDDeviceType.Provider_Only.DeclaredName(), test.TestResultObject.TestDesc);
        }

        // BC 1.2 SDP detection made as its engine makes it, validating a capture with no BC assertions.
        [Fact]
        public void Bc12SdpDetectionFailsWhenTheTesterAppliedNothing()
        {
            TestCaseDetails test = Select(ComplianceTestEnum.QC_BC_Snk_4_Sdp_Detection_Test);
            var helper = new USB_PDModule.BC_1_2_Tests.BC_1_2_Helper(m_Comm);
            new USB_PDModule.BC_1_2_Tests.QC_BC_Snk_4_Sdp_Detection_Test(test, m_Comm, helper).Validate();
            Assert.Equal(TestResult.FAIL, test.TestResultObject.TestResult);
            Assert.Equal("Step 1 : Tester failed to apply 0V to D+ via 15K resistor", test.TestResultObject.TestList[0].TestName);
        }

        // TBT four-port run whose port A table ends on an unpaired row (a PDO with one reading):
        // the table is still reordered pair by pair as the TBT factory reorders it after the run.
        [Fact]
        public void TbtTableWithAnOddRowCountIsStillReorderedPairwise()
        {
            var factory = new TBTClassFactory(SelvaDex.USBPDDeviceType.Unknown, m_Comm);
            var rows = Enumerable.Range(0, 3).Select(i => new USB_PDModule.TBT.TbtMeasurementsUpdate(i / 2, 5.0, 3.0, i)).ToList();
            PortCount ports = ModuleHelper.TbtPortNo;
            ModuleHelper.TbtPortNo = PortCount.Four_Port;
            ModuleHelper.objportAdatalst.Clear();
            ModuleHelper.objportAdatalst.AddRange(rows);
            ModuleHelper.objportBdatalst.Clear();
            try
            {
                typeof(TBTClassFactory).GetMethod("SwapTBTMeasurementInTable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(factory, new object[] { true });
                Assert.Equal(new[] { rows[1], rows[0], rows[2] }, ModuleHelper.objportAdatalst);
            }
            finally
            {
                ModuleHelper.TbtPortNo = ports;
                ModuleHelper.objportAdatalst.Clear();
            }
        }

        // TBT EPR request for an EPR AVS APDO, for which no fixed-supply request object is built:
        // the header the TBT factory configures on the tester counts the one data object it sends.
        [Fact]
        public void TbtEprRequestHeaderCountsTheDataObjectsSent()
        {
            var factory = new TBTClassFactory(SelvaDex.USBPDDeviceType.Unknown, m_Comm);
            var fixed5V3A = new SelvaDex.PDOData { PdoRawData = (100u << 10) | 300u };
            fixed5V3A.ElementList.Add(new SelvaDex.PDOElement(SelvaDex.PDOEnum.PowerSupplyType, 0));
            var avs15To48V = new SelvaDex.PDOData { PdoRawData = 0xD0000000u | (480u << 17) | (150u << 8) | 140u };
            avs15To48V.ElementList.Add(new SelvaDex.PDOElement(SelvaDex.PDOEnum.PowerSupplyType, 3));
            var caps = new SelvaDex.PDMessage { msgType = SelvaDex.MsgType.EPR_Source_Capabilities };
            caps.PdoList = new List<SelvaDex.PDOData> { fixed5V3A, avs15To48V };

            factory.EPRRequestConfig(caps, 1);

            // D5 00 B0 27 [1] [0] [1] [header length] [header] [payload length] [payload]
            // a configuration write has no answer: the stand-in may take it after the call returns
            byte[] config = null;
            System.Threading.SpinWait.SpinUntil(() => (config = m_State.Commands.ToArray().LastOrDefault(c => c.Length > 10 && c[0] == 0xD5 && c[2] == 0xB0 && c[3] == 0x27)) != null, 5000);
            Assert.NotNull(config);
            Assert.Equal(4, config[10]);
            Assert.Equal(1, (config[9] >> 4) & 0x7);
        }
    }
}
