using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using C2Tester;
using Newtonsoft.Json.Linq;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class DebugModeRoutesTests
    {
        readonly ProgramFixture program;
        public DebugModeRoutesTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task FramSheetWrittenThroughTheRouteLandsInTheTesterFram()
        {
            var state = new TesterState();
            TesterServer server = DpAuxRoutesTests.StandIn(state);
            HttpClient client = program.Client;
            var seen = new List<JObject>();
            // Sheet rows: ID, address, byte count, value, description, ASCII flag; the sheet is written from address 0.
            string sheet = "ID,Address,Bytes,Value,Description,Ascii|SERIAL,0010,2,4660,serial,0|NAME,0012,3,C2,name,1";
            (await MessageBoxes.Answering(client, () => client.PutAsync("api/DebugMode/PutFramWriteData",
                MessageBoxes.Json(new JObject { ["data"] = sheet }.ToString())), seen)).EnsureSuccessStatusCode();
            Assert.Equal(new byte[] { 0x34, 0x12, (byte)'C', (byte)'2', 0 }, state.Fram.Take(5).ToArray());
            Assert.StartsWith("Write Done!", (string)MessageBoxes.Field(seen.Last(), "SpinnerDesc"));

            // The IR drop ADC values of the left connector's EMCA cable (CC1 = CC2 = 29139) go to the tester FRAM.
            (await client.PutAsync("api/DebugMode/putUpdateFRAMData", null)).EnsureSuccessStatusCode();
            server.Stop();
            string record = System.BitConverter.ToString(state.Fram, 1241, 34);
            Assert.Contains("54-42-54-5F-4E-65-77", record);   // "TBT_New"
            Assert.Contains("D3-71-D3-71", record);
        }

        [Fact]
        public async Task FramReadWritesTheSheetRowsWithTheTesterValuesUnderTheDataRoot()
        {
            TesterServer server = DpAuxRoutesTests.StandIn(new TesterState());
            HttpClient client = program.Client;
            // The board's reference sheet (none ships): header, image length and layout revision of the stand-in's FRAM.
            string sheets = Path.Combine(Path.GetDirectoryName(typeof(BeltaRex.PD_Controller).Assembly.Location), "FramSheets");
            Directory.CreateDirectory(sheets);
            File.WriteAllLines(Path.Combine(sheets, "C2Rev8.csv"), new[] { "ID,Address,Bytes,Value,Description,Ascii",
                "BLOCK_START,0000,2,0A0A,,0", "FRAM_LENGTH,0002,2,0,length,0", "R4,0004,1,0,,0", "R5,0005,1,0,,0", "R6,0006,1,0,,0", "FRAM_REV,0007,1,0,revision,0" });
            string folder = AppFrameWork.FWAppObj.FWHost.SystemDrive + "\\BRIVATRA\\USBPD-C2\\System Update\\C2 Base Board";
            try
            {
                var seen = new List<JObject>();
                (await MessageBoxes.Answering(client, () => client.PutAsync("api/DebugMode/PutFramReadData", null), seen)).EnsureSuccessStatusCode();
                Assert.StartsWith("Read Done!", (string)MessageBoxes.Field(seen.Last(), "SpinnerDesc"));
                string[] rows = File.ReadAllLines(new DirectoryInfo(folder).GetFiles("*.csv").OrderBy(f => f.LastWriteTime).Last().FullName);
                Assert.Equal("FRAM_LENGTH,0002,2,1422,length,0", rows[1]);
                Assert.Equal("FRAM_REV,0007,1,9,revision,0", rows[5]);
            }
            finally
            {
                Directory.Delete(sheets, true);
                server.Stop();
            }
        }

        [Fact]
        public async Task ExportedPacketsAreThoseOfTheTracesNamedByTestCase()
        {
            TesterState state = new TesterState();
            TesterServer server = DpAuxRoutesTests.StandIn(state);
            HttpClient client = program.Client;
            var hostState = AppFrameWork.FWAppObj.FWHost.HostState;
            var appMode = USB_PDModule.ModuleHelper.appMode;
            var appType = AppFrameWork.FWAppObj.FWHost.ApplicationType;
            string folder = Path.Combine(Path.GetTempPath(), "exportroute");
            try
            {
                string trace = await StandIn.CapturedAttach(client, state);
                Directory.CreateDirectory(folder);
                File.Copy(trace, Path.Combine(folder, "TD_PD_SRC3_E1.grltrace"), true);
                (await client.PutAsync("api/DebugMode/PutExportPacket", MessageBoxes.Json(new JObject { ["CaptureLocation"] = folder }.ToString()))).EnsureSuccessStatusCode();
                JObject export = JObject.Parse(File.ReadAllText(AppFrameWork.FWAppObj.FWHost.AppDataFolder + "UnitTesting.json"));
                JToken test = export["testCaseModels"].Single();
                Assert.StartsWith("TD_PD_SRC3_E1", (string)test["TestCaseName"]);
                Assert.Equal(8, test["pDMessages"].Count());
            }
            finally
            {
                AppFrameWork.FWAppObj.FWHost.HostState = hostState;
                USB_PDModule.ModuleHelper.appMode = appMode;
                AppFrameWork.FWAppObj.FWHost.ApplicationType = appType;
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                server.Stop();
            }
        }

        [Fact]
        public async Task TestMetadataWithoutALicenceListsNoTests()
        {
            AppFrameWork.PDAppMode mode = AppFrameWork.FWAppObj.FWHost.AppdModePD;
            try { (await program.Client.GetAsync("api/DebugMode/GenerateTestcaseMetadata")).EnsureSuccessStatusCode(); }
            finally { AppFrameWork.FWAppObj.FWHost.AppdModePD = mode; }
            Assert.Equal("[]", System.IO.File.ReadAllText(AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\TestData.json").Trim());
        }

        [Fact]
        public async Task VerifyingWithNoReportFolderIsRefused()
        {
            HttpClient client = program.Client;
            var seen = new List<JObject>();
            HttpResponseMessage answer = await MessageBoxes.Answering(client, () => client.PutAsync("api/DebugMode/PutSignVertifyFolderLocation",
                MessageBoxes.Json("{\"signVerifyReportpath\":\"\"}")), seen);
            Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
            Assert.Equal("User input is not available", (string)MessageBoxes.Field(seen.Single(), "Message"));
        }
    }
}
