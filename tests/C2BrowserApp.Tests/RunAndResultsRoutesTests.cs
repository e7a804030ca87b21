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

        [Fact]
        public async Task RunAskedForBeforeTheTesterWaitsForCommandsIsRefused()
        {
            // without a tester the program is READY, not waiting for a command: the run is refused with a message
            var post = program.Client.PostAsync("api/TestConfiguration/PostTestListToExecute/0",
                new StringContent("[\"Case One\"]", Encoding.UTF8, "application/json"));
            JObject box = null;
            for (int i = 0; i < 100 && (box == null || box["isValid"]?.Value<bool>() != true); i++)
            {
                await Task.Delay(100);
                box = JObject.Parse(await program.Client.GetStringAsync("api/App/GetMessageBox"));
            }
            Assert.Contains("already in progress", (string)box["message"]);
            await program.Client.PutAsync("api/App/PutMessageBoxResponse", new StringContent("{\"ResponseButton\":\"OK\"}", Encoding.UTF8, "application/json"));
            Assert.True((await post).IsSuccessStatusCode);
            Assert.Equal(HostState.READY, FWAppObj.FWHost.HostState);
        }

        [Fact]
        public async Task ResultOfASelectedCaseIsPolledUnderItsFamily()
        {
            // behind the licence check: the case list a run leaves, one case selected and failed
            var tc = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case One", TestGroup.NONE, new SupportedDevice(), "7") { IsSelected = true };
            tc.TestResultObject.TestResult = TestResult.Fail;
            var skipped = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case Two", TestGroup.NONE, new SupportedDevice(), "8");
            ModuleHelper.AllMoiTestList = new Dictionary<PDAppMode, List<TestCaseDetails>> { { PDAppMode.B2S, new List<TestCaseDetails> { tc, skipped } } };
            try
            {
                var poll = JObject.Parse(await program.Client.GetStringAsync("api/Results/GetTestResults"));
                var family = (JObject)poll["testResults"].Single();
                Assert.Equal("7", (string)family["children"].Single()["id"]);
                Assert.Equal(TestResult.Fail.ToString(), (string)family["result"]);
            }
            finally
            {
                await program.Client.PutAsync("api/Results/PutClearTestResults", null);
            }
        }
    }
}
