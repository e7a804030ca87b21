using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using C2Tester;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class CalibrationRoutesTests
    {
        readonly HttpClient client;
        public CalibrationRoutesTests(ProgramFixture program) { client = program.Client; }

        [Fact]
        public async Task IrDropTraceDownloadBeforeAnyCalibrationIsRefused()
        {
            HttpResponseMessage res = await client.GetAsync("api/IRDropCalibration/GetDownloadIrDropFile");
            Assert.Equal(HttpStatusCode.BadRequest, res.StatusCode);
            Assert.Equal("IR drop trace is not available", await res.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task IrDropTraceIsDownloadedFromTheRunFolder()
        {
            // the trace a calibration opens (USB_PD_Engine: a run folder without a closing separator)
            var irDrop = C2BrowserApp.Helpers.ControllerHelper.C2Engine.objInitIRDrop;
            string folder = AppFrameWork.FWAppObj.FWHost.CableIRDrop + "CableCompensation_test";
            Assert.True(irDrop.InitializeStreamWrite("IRDrop_Log", folder));
            irDrop.CloseStream();
            try
            {
                HttpResponseMessage res = await client.GetAsync("api/IRDropCalibration/GetDownloadIrDropFile");
                Assert.Equal(HttpStatusCode.OK, res.StatusCode);
                Assert.Equal("IRDrop_Log.csv", res.Content.Headers.ContentDisposition.FileName);
            }
            finally { irDrop.LogFileName = ""; System.IO.Directory.Delete(folder, true); }
        }
    
        [Fact]
        public async Task TbtSelfCalibrationOfPortBLoadsPortBVconnAndReportsTheOutcome()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            // Connected as the program connects a tester (the controller's e-load offsets are set up there).
            C2BrowserApp.Helpers.ControllerHelper.C2PythonController.Initialize("127.0.0.1");
            state.Commands.Clear();
            var prompts = await Prompts.AnswerWhile(client, client.PutAsync("api/ConfigControl/putTbtSelfCalibrationData", StandIn.Json("{\"IsPortA\": false, \"IsCC1\": true}")), p => "OK");
            // 90 [port 2] [on] ... [TBT]: port B VCONN load stepped on the CC1 (TBT) line; the stand-in's
            // reading never falls in the 1.48-1.52 W window, so no FRAM write (D5 00 6B) and a failure report.
            // The route ends with the fifth CC2-open configuration (D5 00 00).
            Assert.True(StandIn.Until(state, () => state.Commands.Count(c => c.Length == 3 && c[2] == 0) == 5));
            Assert.Contains(state.Commands, c => c.Length > 11 && c[2] == 0x90 && c[3] == 2 && c[4] == 1 && c[11] == 1);
            Assert.DoesNotContain(state.Commands, c => c.Length > 2 && c[0] == 0xD5 && c[2] == 0x6B);
            Assert.Contains(prompts, p => p.EndsWith("TBT self-calibration failed"));
            server.Stop();
        }
    }
}
