using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class RunAndResultsRoutesTests
    {
        readonly ProgramFixture program;
        public RunAndResultsRoutesTests(ProgramFixture program) { this.program = program; }

        Task<HttpResponseMessage> PostRun() => program.Client.PostAsync("api/TestConfiguration/PostTestListToExecute/0",
            new StringContent("[\"Case One\"]", Encoding.UTF8, "application/json"));

        // Waits for the program's next message box and answers it.
        async Task<string> Answer(string button)
        {
            JObject box = null;
            for (int i = 0; i < 100 && box?["isValid"]?.Value<bool>() != true; i++)
            {
                await Task.Delay(100);
                box = JObject.Parse(await program.Client.GetStringAsync("api/App/GetMessageBox"));
            }
            await program.Client.PutAsync("api/App/PutMessageBoxResponse", new StringContent("{\"ResponseButton\":\"" + button + "\"}", Encoding.UTF8, "application/json"));
            return (string)box["message"];
        }

        [Fact]
        public async Task UnlicensedRunLeavesTheSelectedCaseUndecided()
        {
            // behind the licence check: the case list a licensed tester offers; the run itself checks the licence again
            var tc = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case One", TestGroup.NONE, new SupportedDevice(), "7");
            var lists = ModuleHelper.C2TestCaseList;
            ModuleHelper.C2TestCaseList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.DeterministicTest, new List<TestCaseDetails> { tc } } };
            FWAppObj.FWHost.HostState = HostState.WaitingforCommand; // as a connected tester leaves it
            try
            {
                var post = PostRun();
                Assert.Contains("incompatible firmware", await Answer("Yes"));
                Assert.True((await post).IsSuccessStatusCode);
                JObject poll = null;
                for (int i = 0; i < 300 && (string)poll?["appStatus"]["appState"] != "CONFIGURATION"; i++)
                {
                    await Task.Delay(100);
                    // a poll while the run fills the family lists may answer 500 (the route reads the live lists): poll again
                    var answer = await program.Client.GetAsync("api/Results/GetTestResults");
                    if (answer.IsSuccessStatusCode) poll = JObject.Parse(await answer.Content.ReadAsStringAsync());
                }
                var family = poll["testResults"].Single();
                Assert.Equal("DETERMINISTIC_TESTS", (string)family["id"]);
                Assert.Equal("NotDecided", (string)family["children"].Single()["result"]);
                Assert.True(tc.IsSelected);
            }
            finally
            {
                FWAppObj.FWHost.HostState = HostState.READY;
                ModuleHelper.C2TestCaseList = lists;
                await program.Client.PutAsync("api/Results/PutClearTestResults", null);
            }
        }

        [Fact]
        public async Task RunWithAReportFolderCopiesItsCompleteSummariesThere()
        {
            // behind the licence check, as above, a list the size of a licensed tester's; a rerun (two repetitions)
            // with a report folder set and a captive cable (the stand-in's FRAM holds no test cable IR-drop calibration)
            await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", MessageBoxes.Json("{\"Ports\":{\"PortA\":{\"CableType\":\"Captive Cable\"},\"PortB\":{}}}"));
            var lists = ModuleHelper.C2TestCaseList;
            ModuleHelper.C2TestCaseList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.DeterministicTest,
                Enumerable.Range(1, 400).Select(n => new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case " + n, TestGroup.NONE, new SupportedDevice(), n.ToString())).ToList() } };
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            await program.Client.PostAsync("api/ReportsGeneration/PostUpdateReportInputs", MessageBoxes.Json(new JObject { ["ReportFolderPath"] = folder }.ToString()));
            FWAppObj.FWHost.HostState = HostState.WaitingforCommand;
            try
            {
                var post = program.Client.PostAsync("api/TestConfiguration/PostTestListToExecute/1", new StringContent("[\"Case 1\"]", Encoding.UTF8, "application/json"));
                Assert.Contains("incompatible firmware", await Answer("Yes"));
                Assert.True((await post).IsSuccessStatusCode);
                // the copy follows the run: the summaries (HTML, PDF) of both kinds verify clean
                JObject verified = null;
                for (int i = 0; i < 600 && (int?)verified?["geniuneReportCount"] != 4; i++)
                {
                    await Task.Delay(100);
                    string run = Directory.Exists(folder) ? Directory.GetDirectories(folder).SelectMany(Directory.GetDirectories).SingleOrDefault() : null;
                    if (run != null)
                        verified = JObject.Parse(await (await program.Client.PutAsync("api/DebugMode/PutSignVertifyFolderLocation",
                            MessageBoxes.Json(new JObject { ["signVerifyReportpath"] = run }.ToString()))).Content.ReadAsStringAsync());
                }
                Assert.Equal(4, (int?)verified?["geniuneReportCount"]);
                Assert.False((bool)verified["isTampered"]);
            }
            finally
            {
                FWAppObj.FWHost.HostState = HostState.READY;
                ModuleHelper.C2TestCaseList = lists;
                await program.Client.PostAsync("api/ReportsGeneration/PostUpdateReportInputs", MessageBoxes.Json("{\"ReportFolderPath\":\"\"}"));
                await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", MessageBoxes.Json("{}"));
                await program.Client.PutAsync("api/Results/PutClearTestResults", null);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task LicensedListsHoldEachFamilyAndARunReachesTheFamiliesOfItsCases()
        {
            // behind the licence check: the licence state the engine reads, granted in memory, for a
            // dual-role DUT configured as the browser configures it (a captive cable: the stand-in's
            // FRAM holds no test cable IR-drop calibration)
            foreach (C2_hardwareLicense licence in System.Enum.GetValues(typeof(C2_hardwareLicense)))
                SelvaDex.UsbPDHelper.LicenseInfo.UpdateLicenseMod(licence, LicenseType.Enchelon);
            await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", new StringContent(
                "{\"Ports\":{\"PortA\":{\"DutType\":\"Dual Role Power[DRP]\",\"CableType\":\"Captive Cable\"},\"PortB\":{}}}", Encoding.UTF8, "application/json"));
            var tester = new C2Tester.TesterServer(new C2Tester.TesterState(), 0);
            tester.Start();
            try
            {
                // the C2 builds each family whose cases the DUT's type supports
                var families = JArray.Parse(await program.Client.GetStringAsync("api/TestConfiguration/GetTestCaseList"))[0]["children"];
                Assert.Equal(new[] { "Power Delivery 3.2 Tests", "PD2 Deterministic Tests", "USB-C Functional Tests", "Source Power Tests", "Power Delivery 3.0 Tests",
                    "Quick Charge 4 Tests", "Thunderbolt Power Tests", "DisplayPort Alternate Mode Tests", "BC1.2 DCP Sink Tests", "IEC Functional Safety Tests", "USB_PD_functionality" },
                    families.Select(f => (string)f["title"]));
                string[] Pick(string family, params string[] ids) => ids.Select(id => families.Single(f => (string)f["title"] == family)["children"]
                    .Select(c => (string)c["key"]).First(c => c.StartsWith(id + " "))).ToArray();
                string[] cases = Pick("Thunderbolt Power Tests", "TBT.2.10", "TBT.2.15").Concat(Pick("Power Delivery 3.2 Tests", "TEST.PD.PROT.SNK.14", "TEST.PD.PROT.SRC3.12")).ToArray();

                // the cases of two families run on a connected tester
                BeltaRex.BrivatraEthernetLink_C2.m_TesterPort = tester.Port;
                await program.Client.PutAsync("api/App/PutC2Connection", new StringContent("{\"IPAddress\":\"127.0.0.1\",\"IsActive\":true}", Encoding.UTF8, "application/json"));
                // behind the Thunderbolt self-calibration check: a calibrated tester's VCONN offsets, in memory
                foreach (var eload in ModuleHelper.TesterEloadInfo.Values)
                    eload.PortAVconn = eload.PortAVconnCC1 = eload.PortBVconn = eload.PortBVconnCC1 = 0.1;
                var post = program.Client.PostAsync("api/TestConfiguration/PostTestListToExecute/0",
                    new StringContent(new JArray(cases).ToString(), Encoding.UTF8, "application/json"));
                JObject poll = null;
                for (int i = 0; i < 3000 && (string)poll?["appStatus"]["appState"] != "CONFIGURATION"; i++)
                {
                    await Task.Delay(100);
                    var box = JObject.Parse(await program.Client.GetStringAsync("api/App/GetMessageBox"));
                    if (box["isValid"]?.Value<bool>() == true)
                    {
                        string button = ((string)box["message"]).Contains("incompatible firmware") ? "Yes" : "OK";
                        await program.Client.PutAsync("api/App/PutMessageBoxResponse", new StringContent("{\"ResponseButton\":\"" + button + "\"}", Encoding.UTF8, "application/json"));
                    }
                    // a poll while the run fills the family lists may answer 500 (the route reads the live lists): poll again
                    var answer = await program.Client.GetAsync("api/Results/GetTestResults");
                    if (answer.IsSuccessStatusCode) poll = JObject.Parse(await answer.Content.ReadAsStringAsync());
                }
                Assert.True((await post).IsSuccessStatusCode);
                // each family's factory ran its two cases against the stand-in: each has a result
                var run = poll["testResults"].ToDictionary(f => (string)f["id"]);
                var ran = run["TBT_POWER_TESTING"]["children"].Concat(run["PD_Merged"]["children"].Where(c => ((string)c["id"]).StartsWith("TEST."))).ToArray();
                Assert.Equal(new[] { "TBT.2.10", "TBT.2.15", "TEST.PD.PROT.SRC3.12", "TEST.PD.PROT.SNK.14" }, ran.Select(c => (string)c["id"]));
                Assert.DoesNotContain(TestResult.NotDecided.DeclaredName(), ran.Select(c => (string)c["result"]));
            }
            finally
            {
                tester.Stop();
                FWAppObj.FWHost.HostState = HostState.READY;
                await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", new StringContent("{}", Encoding.UTF8, "application/json"));
                SelvaDex.UsbPDHelper.LicenseInfo.ResetLicense();
                await program.Client.PutAsync("api/Results/PutClearTestResults", null);
            }
        }

        [Fact]
        public async Task StopLeavesTheHostIdleAndTheRunInterrupted()
        {
            try
            {
                await program.Client.GetAsync("api/TestConfiguration/StopTestExecution");
                for (int i = 0; i < 100 && FWAppObj.FWHost.HostState != HostState.Idle; i++) await Task.Delay(100);
                Assert.Equal(HostState.Idle, FWAppObj.FWHost.HostState);
                Assert.True(ModuleHelper.bIsTestExecutionInterrupted);
            }
            finally
            {
                ModuleHelper.bIsTestExecutionInterrupted = false;
                FWAppObj.FWHost.HostState = HostState.READY;
            }
        }

        [Fact]
        public async Task RunAskedForDuringAnotherIsRefused()
        {
            FWAppObj.FWHost.HostState = HostState.BUSY;
            try
            {
                var post = PostRun();
                Assert.Contains("already in progress", await Answer("OK"));
                Assert.True((await post).IsSuccessStatusCode);
                Assert.Equal(HostState.BUSY, FWAppObj.FWHost.HostState);
            }
            finally { FWAppObj.FWHost.HostState = HostState.READY; }
        }

        [Fact]
        public async Task ResultOfASelectedCaseIsPolledUnderItsFamily()
        {
            // behind the licence check: the case list a run leaves, one case selected and failed
            var tc = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case One", TestGroup.NONE, new SupportedDevice(), "7") { IsSelected = true };
            tc.TestResultObject.TestResult = TestResult.Fail;
            var skipped = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case Two", TestGroup.NONE, new SupportedDevice(), "8");
            var all = ModuleHelper.AllMoiTestList;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.B2S, new List<TestCaseDetails> { tc, skipped } } };
            try
            {
                var poll = JObject.Parse(await program.Client.GetStringAsync("api/Results/GetTestResults"));
                var family = (JObject)poll["testResults"].Single();
                Assert.Equal("7", (string)family["children"].Single()["id"]);
                Assert.Equal("FAIL", (string)family["result"]);   // the declared name, whichever name ToString gives
            }
            finally
            {
                ModuleHelper.AllMoiTestList = all;
                await program.Client.PutAsync("api/Results/PutClearTestResults", null);
            }
        }

        [Fact]
        public async Task SummaryCountsAbortedAndDocumentationCasesAsInformational()
        {
            TestCaseDetails Case(string id, TestResult result)
            {
                var tc = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case " + id, TestGroup.NONE, new SupportedDevice(), id) { IsSelected = true };
                tc.TestResultObject.TestResult = result;
                return tc;
            }
            var all = ModuleHelper.AllMoiTestList;
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.B2S, new List<TestCaseDetails> {
                Case("1", TestResult.Aborted), Case("2", TestResult.ONLINE_DOCUMENTATION), Case("3", TestResult.Not_Run) } } };
            try
            {
                var summary = JObject.Parse(await program.Client.GetStringAsync("api/Results/GetTestResults"))["summary"];
                Assert.Equal(2, (int)summary["otherCount"]);
            }
            finally
            {
                ModuleHelper.AllMoiTestList = all;
                await program.Client.PutAsync("api/Results/PutClearTestResults", null);
            }
        }
    }
}
