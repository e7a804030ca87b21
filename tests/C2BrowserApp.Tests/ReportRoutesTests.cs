using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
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
    public class ReportRoutesTests
    {
        readonly ProgramFixture program;
        public ReportRoutesTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task EngineReportOfARunIsListedVerifiedRefusedWhenTamperedZippedAndDeleted()
        {
            HttpClient client = program.Client;
            string run = Path.Combine(FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.TempReportPath, "Run_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(run);
            var check = new TestCaseDetails(ComplianceTestEnum.IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level, "Vbus Voltage Check - Minimum Level",
                TestGroup.IEC_ControllerSelfTest, new SupportedDevice(true, true, true, true, true, true), "IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level", false);
            check.TestResultObject.UpdateTestResult(TestResult.PASS);
            new Generate_BRIVATRA_Report_Module().GenerateHTML_IEC_ControllerSelfTest(run, new List<TestCaseDetails> { check });
            string html = Directory.GetFiles(run, "*.html").Single();

            JArray runs = JArray.Parse(await client.GetStringAsync("api/ReportsGeneration/GetTestRunInfo"));
            int index = runs.Select(r => (string)MessageBoxes.Field((JObject)r, "ResultsFolder")).ToList().FindIndex(f => f.EndsWith(Path.GetFileName(run)));
            Assert.True(index >= 0);

            Func<Task<JObject>> verify = async () => JObject.Parse(await (await client.PutAsync("api/DebugMode/PutSignVertifyFolderLocation",
                MessageBoxes.Json(new JObject { ["signVerifyReportpath"] = run }.ToString()))).Content.ReadAsStringAsync());
            JObject result = await verify();
            Assert.False((bool)MessageBoxes.Field(result, "IsTampered"));
            Assert.Equal(1, (int)MessageBoxes.Field(result, "GeniuneReportCount"));
            File.WriteAllText(html, File.ReadAllText(html).Replace("Pass", "Fail"));
            Assert.True((bool)MessageBoxes.Field(await verify(), "IsTampered"));

            byte[] zip = await (await client.PostAsync($"api/ReportsGeneration/PostTestReportForIndex/{index}", null)).Content.ReadAsByteArrayAsync();
            Assert.Contains(Path.GetFileName(html), Encoding.ASCII.GetString(zip));
            (await client.GetAsync($"api/ReportsGeneration/GetDeleteTestResult/{index}")).EnsureSuccessStatusCode();
            Assert.False(Directory.Exists(run));
        }

        [Fact]
        public async Task DeletingARunBeyondTheListFails()
        {
            int count = JArray.Parse(await program.Client.GetStringAsync("api/ReportsGeneration/GetTestRunInfo")).Count;
            Assert.Equal(HttpStatusCode.InternalServerError, (await program.Client.GetAsync($"api/ReportsGeneration/GetDeleteTestResult/{count}")).StatusCode);
        }
    }

    /// <summary>Answers the program's message boxes as the browser does while a call runs.</summary>
    internal static class MessageBoxes
    {
        internal static JToken Field(JObject o, string name) => o.GetValue(name, StringComparison.OrdinalIgnoreCase);

        internal static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        internal static async Task<HttpResponseMessage> Answering(HttpClient client, Func<Task<HttpResponseMessage>> call, List<JObject> seen = null)
        {
            Task<HttpResponseMessage> answer = call();
            int last = -1;
            while (await Task.WhenAny(answer, Task.Delay(300)) != answer)
            {
                JObject box = JObject.Parse(await client.GetStringAsync("api/App/GetMessageBox"));
                int index = (int)Field(box, "Index");
                if ((bool)Field(box, "IsValid") && index != last)
                {
                    last = index;
                    seen?.Add(box);
                    await client.PutAsync("api/App/PutMessageBoxResponse", Json("{\"ResponseButton\":\"OK\"}"));
                }
            }
            return await answer;
        }
    }
}
