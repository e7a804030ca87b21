using System.Collections.Generic;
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
