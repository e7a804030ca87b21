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
        public async Task EngineReportsOfARunCarryTheInputsAreListedVerifiedRefusedWhenTamperedZippedAndDeleted()
        {
            HttpClient client = program.Client;
            string lab = "Lab-" + Guid.NewGuid().ToString("N");
            (await client.PostAsync("api/ReportsGeneration/PostUpdateReportInputs", MessageBoxes.Json(new JObject { ["TestLab"] = lab,
                ["TestEngineer"] = "Eve Engineer", ["Remarks"] = "first remark", ["SerialNumber"] = "SN-4711", ["ReportFolderPath"] = "" }.ToString()))).EnsureSuccessStatusCode();
            Assert.Equal(lab, (string)MessageBoxes.Field(JObject.Parse(await client.GetStringAsync("api/ReportsGeneration/GetReportInputs")), "TestLab"));

            string run = Path.Combine(FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.TempReportPath, "Run_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(run);
            var engine = new Generate_BRIVATRA_Report_Module();
            engine.GenerateHTML_Summary_Exeuted_TestCases(run);
            engine.GeneratePDF_Summary_Exeuted_TestCases(run);
            engine.GenerateCSV_Summary_Exeuted_TestCases(run);
            new XML_Format().GenerateXMLReport(run, "run");
            string html = Directory.GetFiles(run, "*.html").Single();
            foreach (string given in new[] { lab, "SN-4711" })
                Assert.Contains(given, File.ReadAllText(html));
            engine.GeneratePDF_Summary_Selected_TestCases(run);
            string pdf = Directory.GetFiles(run, "BRIVATRA_USB_PD_Report_Run_*.pdf").Single();
            using (var document = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                string text = string.Join(" ", document.GetPage(1).GetWords().Select(w => w.Text));
                foreach (string given in new[] { lab, "Eve Engineer", "first remark", "SN-4711" })
                    Assert.Contains(given, text);
            }

            JArray runs = JArray.Parse(await client.GetStringAsync("api/ReportsGeneration/GetTestRunInfo"));
            int index = runs.Select(r => (string)MessageBoxes.Field((JObject)r, "ResultsFolder")).ToList().FindIndex(f => f.EndsWith(Path.GetFileName(run)));
            Assert.True(index >= 0);

            Func<Task<JObject>> verify = async () => JObject.Parse(await (await client.PutAsync("api/DebugMode/PutSignVertifyFolderLocation",
                MessageBoxes.Json(new JObject { ["signVerifyReportpath"] = run }.ToString()))).Content.ReadAsStringAsync());
            JObject result = await verify();
            Assert.False((bool)MessageBoxes.Field(result, "IsTampered"));
            Assert.Equal(4, (int)MessageBoxes.Field(result, "GeniuneReportCount"));   // HTML, two PDFs, XML
            File.WriteAllText(html, File.ReadAllText(html).Replace(lab, "Lab"));
            Assert.Equal(1, (int)MessageBoxes.Field(await verify(), "TamperedReportCount"));

            string zip = Encoding.ASCII.GetString(await (await client.PostAsync($"api/ReportsGeneration/PostTestReportForIndex/{index}", null)).Content.ReadAsByteArrayAsync());
            foreach (string report in Directory.GetFiles(run))
                Assert.Contains(Path.GetFileName(report), zip);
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
