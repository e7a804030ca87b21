using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

namespace USBPDModule.Tests
{
    /// <summary>The engine is built once, as the program's start builds it.</summary>
    public class EngineFixture
    {
        public USB_PD_Engine Engine { get; } = new USB_PD_Engine();
    }

    [Collection("Engine")]
    public class EngineTests
    {
        private readonly EngineFixture m_Fixture;

        public EngineTests(EngineFixture fixture) { m_Fixture = fixture; }

        private static TestCaseDetails MakeTest(string name, TestResult result)
        {
            var test = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), name);
            test.TestResultObject.TestResult = result;
            return test;
        }

        [Fact]
        public void TestListIsBuiltForEveryModeAndIsEmptyWithoutALicence()
        {
            Dictionary<PDAppMode, List<TestCaseDetails>> all = ModuleHelper.Get_All_C2Tests(true);

            // modes 1..18 each get a list; no licence is held, so every family's builder adds nothing
            Assert.Equal(Enumerable.Range(1, 18).Select(i => (PDAppMode)i), all.Keys.OrderBy(k => (int)k));
            Assert.All(all.Values, Assert.Empty);
        }

        [Fact]
        public void TbtResistanceDataIsWrittenAndTakenFromTheBuiltInDefaults()
        {
            File.Delete(FWAppObj.FWHost.AppDataFolder + "TBTData.json");
            m_Fixture.Engine.GenerateAndReadTBTResistanceData();
            Assert.True(File.Exists(FWAppObj.FWHost.AppDataFolder + "TBTData.json"));
            Assert.Equal(2, ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index].Count);   // cables ONE and TWO
        }

        [Fact]
        public void SelectionIsAppliedAndModesAreOrderedAsSelected()
        {
            // the run group of a test comes from its name's ComplianceTestEnum range
            const string pd = "E0_6100_Contract_Negotiation", dp = "E2_600_Vendor_Defined_Messages";
            PDAppMode first = PDAppMode.PDCompliance, second = PDAppMode.DP_Compliance;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>
            {
                { first, new List<TestCaseDetails> { MakeTest("E0_94_PDEXNEG14", TestResult.NA), MakeTest(pd, TestResult.NA) } },
                { second, new List<TestCaseDetails> { MakeTest(dp, TestResult.NA) } },
            };
            ModuleHelper.C2TestCaseList = ModuleHelper.AllMoiTestList;   // a new project's first run starts from the built list

            MethodInfo reorder = typeof(USB_PD_Engine).GetMethod("UpdateTestSelectionAndReorder", BindingFlags.Instance | BindingFlags.NonPublic);
            var order = (Dictionary<int, PDAppMode>)reorder.Invoke(m_Fixture.Engine, new object[] { new List<string> { dp, pd } });

            Assert.Equal(new[] { (int)second, (int)first }, order.OrderBy(kv => kv.Key).Select(kv => (int)kv.Value));
            Assert.Equal(new[] { false, true }, ModuleHelper.AllMoiTestList[first].Select(t => t.IsSelected));
            Assert.True(ModuleHelper.AllMoiTestList[second][0].IsSelected);
        }

        [Fact]
        public void SummaryReportsListTheSelectedResults()
        {
            PDAppMode mode = (PDAppMode)1;
            TestCaseDetails passed = MakeTest("Passing test", TestResult.PASS);
            passed.IsSelected = true;
            passed.IsExecuted = true;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>
            {
                { mode, new List<TestCaseDetails> { passed, MakeTest("Not selected", TestResult.FAIL) } },
            };
            string folder = Path.Combine(Path.GetTempPath(), "USBPDModuleTests_" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);

            FWAppObj.FWHost.AppdModePD = mode;   // the run sets the family being reported
            var report = new Generate_BRIVATRA_Report_Module();
            report.GenerateCSV_File_MOI_TestSummary(folder, mode);
            report.GenerateHTML_File_MOI_TestSummary(folder, mode);

            string csv = File.ReadAllText(Path.Combine(folder, mode.DeclaredName() + ".csv"));
            Assert.Contains("1,Passing test,Passing test," + TestResult.PASS.DeclaredName(), csv);
            Assert.DoesNotContain("Not selected", csv);
            string html = File.ReadAllText(Path.Combine(folder, mode.DeclaredName() + ".html"));
            Assert.Contains("Passing test", html);
        }

        [Fact]
        public void RepeatListOfAFivePortPassHoldsEveryFamilyOfTheFirstPassOrder()
        {
            // The repeat runs the failed cases under the first pass's family order (USB_PD_Engine.TestExecutionEngine).
            PDAppMode failed = PDAppMode.PDCompliance, passed = PDAppMode.DP_Compliance;
            TestCaseDetails fail = MakeTest("Failing test", TestResult.FAIL), pass = MakeTest("Passing test", TestResult.PASS);
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>>
            {
                { failed, new List<TestCaseDetails> { fail } },
                { passed, new List<TestCaseDetails> { pass } },
            };
            var order = new Dictionary<int, PDAppMode> { { 1, failed }, { 2, passed } };
            typeof(USB_PD_Engine).GetMethod("storeTestCaseListBasedonResults", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(m_Fixture.Engine, new object[] { new List<string> { "Fail Tests" } });
            ModuleHelper.AllMoiTestList = (Dictionary<PDAppMode, List<TestCaseDetails>>)typeof(USB_PD_Engine)
                .GetField("UpdatedTestCaseList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Fixture.Engine);

            // the repeat's EPR check looks up each family of the order (it ends false on a missing one)
            bool canRun = (bool)typeof(USB_PD_Engine).GetMethod("CheckOtherMOICanBeExecute", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { order });
            Assert.True(canRun);
            Assert.Equal(new[] { fail }, ModuleHelper.AllMoiTestList[failed]);
            Assert.Empty(ModuleHelper.AllMoiTestList[passed]);
        }

        [Fact]
        public void CaptureDetailsAreReadAgainOverAnEarlierExtractionWithASubfolder()
        {
            // a trace (zip) holding a folder, read twice: the second read replaces the first one's extraction
            string root = Path.Combine(Path.GetTempPath(), "USBPDModuleTests_" + Path.GetRandomFileName());
            string capture = Path.Combine(root, "Capture_" + Path.GetRandomFileName()), content = Path.Combine(root, "content");
            Directory.CreateDirectory(Path.Combine(content, "Waveforms"));
            File.WriteAllText(Path.Combine(content, "Waveforms", "VBUS.csv"), "0,5");
            Directory.CreateDirectory(capture);
            string trace = Path.Combine(capture, "run.grltrace");
            System.IO.Compression.ZipFile.CreateFromDirectory(content, trace);

            var traces = new List<USB_PDModule.Debug.XMLTraceData> { new USB_PDModule.Debug.XMLTraceData(trace), new USB_PDModule.Debug.XMLTraceData(trace) };
            Assert.Empty(new USB_PDModule.Debug.XMLHelper().GetCaptureTestCaseDetailsFromCapture(traces));
        }

        [Fact]
        public void DebugResponseTimeOnOtherHardwareEndsAtTheStartOfTheReply()
        {
            // DR_Swap ending at 1 ms, Soft_Reset sent 15.5 ms later: within the 16.1 ms limit
            PDMessage At(MsgType type, double start, double stop) => new PDMessage { msgType = type, sopType = SOP_TYPE.SOP, dStartTime = start, dStopTime = stop };
            var msgs = new List<PDMessage> { At(MsgType.DR_Swap, 0, 0.001), At(MsgType.Soft_Reset, 0.0165, 0.0175) };
            var result = new PDTestResult("DR_Swap to Soft_Reset", 1);
            BeltaRex.HardwareSelect hardware = BeltaRex.PD_Controller.HWVer;
            BeltaRex.PD_Controller.HWVer = BeltaRex.HardwareSelect.FPGA;
            try
            {
                new Rev3Helper().ValidateResponseTime_Msgpck_PD3_Debug(result, msgs, new ValidateMsgSeq(MsgType.DR_Swap, false), new ValidateMsgSeq(MsgType.Soft_Reset, false), 16.1, -1);
            }
            finally { BeltaRex.PD_Controller.HWVer = hardware; }
            Assert.Equal(TestResult.PASS, result.TestResult);
        }

        [Fact]
        public void Qc3PlusIncorrectPulseStepEightIsIncompleteWhenTheTesterWaitsTooLong()
        {
            // the tester's D- pulse train starts 300 ms after its D+ train, not about 100 ms
            PDMessage Qc(Datachannelmsg line, ChanelOpermsg op, double start, double stop) => new PDMessage
            { msgType = MsgType.QC_Msg, msgTypeSec = MsgTypeSec.DP_DN_2_0, dStartTime = start, dStopTime = stop, QCField = { D_plusor_minus = line, Channel_oper = op } };
            PD_TesterCommCfg comm = PD_TesterCommCfg.GetTesterCommCfgObject();
            List<PDMessage> events = comm.m_StrmSrv.GetAssertionMsgs;
            events.Clear();
            events.AddRange(new[] { Qc(Datachannelmsg.D_Plus, ChanelOpermsg.Float, 0.1, 0.11), Qc(Datachannelmsg.D_Minus, ChanelOpermsg.Float, 0.1, 0.11),
                Qc(Datachannelmsg.D_Plus, ChanelOpermsg.Apply_0V6, 0.2, 0.21), Qc(Datachannelmsg.D_Minus, ChanelOpermsg.Apply_3V3, 0.3, 0.31),
                Qc(Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Start, 0.5, 0.51), Qc(Datachannelmsg.D_Plus, ChanelOpermsg.Pulse_Stop, 0.59, 0.6),
                Qc(Datachannelmsg.D_Minus, ChanelOpermsg.Pulse_Start, 0.9, 0.91) });
            const string name = "QC3Plus_TD_8_Incorrect_pulse_during_Testing_TACAP_TA_Test";
            var details = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), name);
            var script = (TestCase)System.Activator.CreateInstance(typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == name), details, comm);
            FWAppObj.FWHost.RTDataManager.IsOfflineVal = true;   // a capture without ADC samples
            try { script.Validate(); }
            finally { FWAppObj.FWHost.RTDataManager.IsOfflineVal = false; events.Clear(); }
            Assert.Equal(TestResult.INCOMPLETE, details.TestResultObject.TestList.First(t => t.TestName.StartsWith("Step8")).TestResult);
        }

        [Fact]
        public void EprModeCheckTakesAFailureReasonOnlyFromEnterFailed()
        {
            // the UUT's Enter Failed carries reason 1 (cable not EPR capable); its Enter Succeeded carries 1 as well
            PDMessage EprMode(MsgTypeSec action, uint code, int index)
            {
                var pdo = new PDOData();
                pdo.ElementList.Add(new PDOElement(PDOEnum.X0x00000FF0_Bit31_0_Action_EPR_Dos_Entry, 4));
                pdo.ElementList.Add(new PDOElement(PDOEnum.X0x00000FF0_Bit23_16_Data, code, code));
                return new PDMessage { msgType = MsgType.EPR_MODE, msgTypeSec = action, ActualGlobalIndex = index, PdoList = new List<PDOData> { pdo } };
            }
            var config = USB_PDModule.USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
            config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = new NorveVo.PDmessageDecodeEngine(1);
            config.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.AddRange(new[] { EprMode(MsgTypeSec.ENTER_Fail, 1, 3), EprMode(MsgTypeSec.ENTER_Succeeded, 1, 7) });
            var check = new USB_PDModule.USBPD_Rev2.common_check.Common_Check_PD3_2_Check_EPR_Mode_Message(config, new USB_PDModule.USBPD_Rev2.PDValidationHelper(config));
            check.InitTestRes();
            check.Validate();
            var dataField = (PD_Error_Element)check.GetType().GetField("Err_1B", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(check);
            Assert.Equal(new[] { 7 }, dataField.MsgInd);
        }

        [Fact]
        public void Usb4CableEnterUsbSequenceIsBuiltForPd3()
        {
            // Enter_USB exists only in PD3: the case's sequence, built as its bring-up builds it without a bring-up list, is R3
            var config = USB_PDModule.USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
            var helper = new USB_PDModule.USBPD_Rev2.PDValidationHelper(config);
            var details = new TestCaseDetails(ComplianceTestEnum.OTHERS, "USB4 CBL 1", TestGroup.NONE, new SupportedDevice(), "1");
            var test = new USB_PDModule.USBPD_Rev2.USB4.Cable.TEST_PD_USB4_CBL_1_Enter_USB_Message_response_of_cable_UUT_Valid_Mode(details, config, helper);
            typeof(USB_PDModule.USBPD_Rev2.USBPD_2_TestCase).GetMethod("ConstructAPIList", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(test, new object[] { NorveVo.AMS_validation.BringUpProcedure.ComplianceTest, NorveVo.AMS_validation.BringUpProcedure.ComplianceTest });
            Assert.Equal(SelvaDex.PD_Spec_Revision.R3_0, helper.m_SupportedPDModes_Details.DictPDModeIndex.Values.Last().rev);
        }

        [Fact]
        public void PdmConditionsOfEveryBringUpAreKeptWhenFilteredByTheVif()
        {
            // a case (658) whose data file gives two bring-up procedures, each with the always-kept condition 17
            var bu1 = NorveVo.AMS_validation.BringUpProcedure.BU1;
            var bu2 = NorveVo.AMS_validation.BringUpProcedure.BU2;
            var conditions = new Dictionary<NorveVo.AMS_validation.BringUpProcedure, List<PDM_TestConditions>>
            {
                { bu1, new List<PDM_TestConditions> { (PDM_TestConditions)17 } },
                { bu2, new List<PDM_TestConditions> { (PDM_TestConditions)17 } },
            };
            VIFInfoModelNew vif = ModuleHelper.GetVIFNewModel_P1;
            ModuleHelper.GetVIFNewModel_P1 = new VIFInfoModelNew();
            ModuleHelper.GetVIFNewModel_P1.VifComponents.Add(new VIFComponentModel());
            try
            {
                new USB_PDModule.USBPD_Rev2.USB_2_0_Engine().PDMHandling(new TestCaseDetails((ComplianceTestEnum)658, "658", TestGroup.NONE, new SupportedDevice(), "1"), ref conditions);
            }
            finally { ModuleHelper.GetVIFNewModel_P1 = vif; }
            Assert.Equal(new[] { bu1, bu2 }, conditions.Keys.ToArray());
        }

        [Fact]
        public void MaxVconnConditionIsRecordedAtTheMaxLevel()
        {
            var details = new USB_PDModule.USBPD_Rev2.PDModeDetails();
            USB_PDModule.USBPD_Rev2.USBPD_2_TestCase.ConvertTestConditionEnumToModeDet(PDM_TestConditions.Rev2VcMaxEnd, details);
            Assert.Equal(VconnVoltage.Vconn_Max, details.VconnLev);
        }
    }
}
