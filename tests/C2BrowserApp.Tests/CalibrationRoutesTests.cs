using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using BeltaRex;
using C2Tester;
using Newtonsoft.Json.Linq;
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
    
        /// <summary>Connects the program to the stand-in by its route (the tester port is the C2TesterPort setting).</summary>
        async Task Connect(TesterServer server)
        {
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            (await client.PutAsync("api/App/PutC2Connection", StandIn.Json("{\"IPAddress\":\"127.0.0.1\",\"IsActive\":true}"))).EnsureSuccessStatusCode();
        }

        [Fact]
        public async Task IrDropCalibrationStoresTheCableTableThatLetsTheFivePortBatchPastItsCheck()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            HostState hostState = FWAppObj.FWHost.HostState;
            TestCable cable = USB_PDModule.ModuleHelper.TestCable_P1;
            AppType type = FWAppObj.FWHost.ApplicationType;
            FWAppObj.FWHost.ApplicationType = AppType.C2;   // a trace loaded before sets the trace's type
            try
            {
                await Connect(server);
                var prompts = await Prompts.AnswerWhile(client, client.PutAsync("api/IRDropCalibration/PutIRDropCalibration", StandIn.Json("{\"cableType\": 0, \"cableName\": \"cab0\"}")), p => "OK");
                Assert.Equal("Success", await client.GetStringAsync("api/IRDropCalibration/GetIrDropCalibrationStatus"));
                // The stand-in's 0.1 ohm cable: 8 voltage counts less at port B per 333 load-current counts,
                // stored as that ratio * 2^16 in the record of location 1 (FRAM 1241).
                await Connect(server);
                JToken loc1 = JObject.Parse(await client.GetStringAsync("api/IRDropCalibration/GetIRDropCalibrationTableValues"))["Loc_1"];
                Assert.Equal("cab0", (string)loc1["cableName"]);
                Assert.InRange((int)loc1["vbuSresistancePA"], 1500, 1650);

                // Port A's test cable is BRIVATRA-SPL cable 1, the one calibrated: the batch starts its run.
                await client.PutAsync("api/ProductCapability/PutPortConfigurations", StandIn.Json("{\"Ports\":{\"PortA\":{},\"PortB\":{}}}"));
                prompts = await Prompts.AnswerWhile(client, client.PutAsync("api/TestConfiguration/PutFivePortTestingConfig", StandIn.Json("[{\"PortNumber\": \"Port 1\"}]")),
                                                    p => p.StartsWith("Firmware Alert") ? "Yes" : "OK");
                Assert.DoesNotContain(prompts, p => p.Contains("Cable IR drop calibration is not done"));
                Assert.True(SpinWait.SpinUntil(() => FWAppObj.FWHost.HostState != HostState.CommandInProgress, 60000));
            }
            finally
            {
                FWAppObj.FWHost.FivePortEnabled = false;
                FWAppObj.FWHost.HostState = hostState;
                await client.PutAsync("api/ProductCapability/PutPortConfigurations", StandIn.Json("{}"));
                USB_PDModule.ModuleHelper.TestCable_P1 = cable;
                FWAppObj.FWHost.ApplicationType = type;
                C2BrowserApp.Helpers.ControllerHelper.C2Engine.objInitIRDrop.LogFileName = "";   // no calibration trace for the other tests
                server.Stop();
            }
        }

        [Fact]
        public async Task TbtSelfCalibrationOfPortBStoresTheVconnPowerThatLoads1_5W()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            AppType type = FWAppObj.FWHost.ApplicationType;
            FWAppObj.FWHost.ApplicationType = AppType.C2;
            List<string> prompts;
            try
            {
                await Connect(server);
                state.Commands.Clear();
                prompts = await Prompts.AnswerWhile(client, client.PutAsync("api/ConfigControl/putTbtSelfCalibrationData", StandIn.Json("{\"IsPortA\": false, \"IsCC1\": true}")), p => "OK");
            }
            finally { FWAppObj.FWHost.ApplicationType = type; }
            // 90 [port 2] [on] ... [TBT]: port B VCONN load stepped on the CC1 (TBT) line from 1.4 W up to the
            // 1.5 W the stand-in's readings give back, stored as 1.5 * 20 at the port B CC1 address (0x37B).
            // The route ends with the fifth CC2-open configuration (D5 00 00).
            Assert.True(StandIn.Until(state, () => state.Commands.Count(c => c.Length == 3 && c[2] == 0) == 5));
            Assert.Contains(state.Commands, c => c.Length > 11 && c[2] == 0x90 && c[3] == 2 && c[4] == 1 && c[11] == 1);
            Assert.Equal(30, state.Fram[0x37B]);
            Assert.Contains(prompts, p => p.EndsWith("TBT self-calibration done succesfully"));
            server.Stop();
        }
    }
}
