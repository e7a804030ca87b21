using System.Collections.Generic;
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
                    poll = JObject.Parse(await program.Client.GetStringAsync("api/Results/GetTestResults"));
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
        public async Task LicensedThunderboltListRunsTwoCasesThroughItsFamily()
        {
            // behind the licence check: the licence state the engine reads, granted in memory, for a dual-role DUT
            foreach (C2_hardwareLicense licence in System.Enum.GetValues(typeof(C2_hardwareLicense)))
                SelvaDex.UsbPDHelper.LicenseInfo.UpdateLicenseMod(licence, LicenseType.Enchelon);
            SelvaDex.USBPDDeviceType dut = ModuleHelper.DUTType;
            ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.USB_Embedded_DRP;
            var tester = new C2Tester.TesterServer(new C2Tester.TesterState(), 0);
            tester.Start();
            try
            {
                // on the C2 the Thunderbolt branch is the one that builds a list (the others need UPD testers)
                var family = JArray.Parse(await program.Client.GetStringAsync("api/TestConfiguration/GetTestCaseList"))[0]["children"].Single();
                Assert.Equal("Thunderbolt Power Tests", (string)family["title"]);
                string[] cases = family["children"].Select(c => (string)c["key"]).Where(c => c.StartsWith("TBT.2.10 ") || c.StartsWith("TBT.2.15 ")).ToArray();

                // two of its cases run on a connected tester
                BeltaRex.BrivatraEthernetLink_C2.m_TesterPort = tester.Port;
                await program.Client.PutAsync("api/App/PutC2Connection", new StringContent("{\"IPAddress\":\"127.0.0.1\",\"IsActive\":true}", Encoding.UTF8, "application/json"));
                // behind the Thunderbolt self-calibration check: a calibrated tester's VCONN offsets, in memory
                foreach (var eload in ModuleHelper.TesterEloadInfo.Values)
                    eload.PortAVconn = eload.PortAVconnCC1 = eload.PortBVconn = eload.PortBVconnCC1 = 0.1;
                var post = program.Client.PostAsync("api/TestConfiguration/PostTestListToExecute/0",
                    new StringContent("[\"" + cases[0] + "\",\"" + cases[1] + "\"]", Encoding.UTF8, "application/json"));
                JObject poll = null;
                for (int i = 0; i < 1800 && (string)poll?["appStatus"]["appState"] != "CONFIGURATION"; i++)
                {
                    await Task.Delay(100);
                    var box = JObject.Parse(await program.Client.GetStringAsync("api/App/GetMessageBox"));
                    if (box["isValid"]?.Value<bool>() == true)
                    {
                        string button = ((string)box["message"]).Contains("incompatible firmware") ? "Yes" : "OK";
                        await program.Client.PutAsync("api/App/PutMessageBoxResponse", new StringContent("{\"ResponseButton\":\"" + button + "\"}", Encoding.UTF8, "application/json"));
                    }
                    poll = JObject.Parse(await program.Client.GetStringAsync("api/Results/GetTestResults"));
                }
                Assert.True((await post).IsSuccessStatusCode);
                // the Thunderbolt factory ran both cases against the stand-in: each has a result
                var run = poll["testResults"].Single();
                Assert.Equal("TBT_POWER_TESTING", (string)run["id"]);
                Assert.Equal(new[] { "TBT.2.10", "TBT.2.15" }, run["children"].Select(c => (string)c["id"]));
                Assert.DoesNotContain(TestResult.NotDecided.DeclaredName(), run["children"].Select(c => (string)c["result"]));
            }
            finally
            {
                tester.Stop();
                FWAppObj.FWHost.HostState = HostState.READY;
                ModuleHelper.DUTType = dut;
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
    }
}
