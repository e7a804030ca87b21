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
                // then a USB-C STD test cable 1: its own record (location 3, FRAM 1311) beside the first
                prompts = await Prompts.AnswerWhile(client, client.PutAsync("api/IRDropCalibration/PutIRDropCalibration", StandIn.Json("{\"cableType\": 2, \"cableName\": \"usbc0\"}")), p => "OK");
                Assert.DoesNotContain(prompts, p => p.Contains("Unexpected Cable Type"));
                // The stand-in's 0.1 ohm cable: 8 voltage counts less at port B per 333 load-current counts
                // (the log's PortA - PortB column: 80 at 5 A), stored as that ratio * 2^16.
                string[] row = (await client.GetStringAsync("api/IRDropCalibration/GetDownloadIrDropFile")).Split('\n').First(l => l.StartsWith("5,5,")).Split(',');
                Assert.Equal("80", row[6]);
                await Connect(server);
                // The table's impedance takes the slopes of the five port A VBUS calibration points the connect reads.
                JObject table = JObject.Parse(await client.GetStringAsync("api/IRDropCalibration/GetIRDropCalibrationTableValues"));
                JToken loc1 = table["Loc_1"], loc3 = table["Loc_3"];
                Assert.Equal(new[] { "cab0", "usbc0" }, new[] { (string)loc1["cableName"], (string)loc3["cableName"] });
                Assert.Equal(new[] { "BRIVATRA_SPL_Cable1", "USB_Type_C_Cable1" }, new[] { (string)loc1["type"], (string)loc3["type"] });
                Assert.InRange((int)loc1["vbuSresistancePA"], 1500, 1650);
                Assert.All(new[] { loc1, loc3 }, loc => Assert.InRange((int)loc["vbusImpedance"], 1300, 1450));
                // one row per cable location: the two not calibrated are there, unwritten
                Assert.Equal(new[] { "Loc_1", "Loc_2", "Loc_3", "Loc_4" }, table.Properties().Select(p => p.Name));

                // Port A's test cable is BRIVATRA-SPL cable 1, the one calibrated: the batch starts its run.
                await client.PutAsync("api/ProductCapability/PutPortConfigurations", StandIn.Json("{\"Ports\":{\"PortA\":{},\"PortB\":{}}}"));
                // The tester information a run's report writes (the batch's too) gives that cable the table's impedance.
                var report = C2BrowserApp.Helpers.ControllerHelper.C2Engine._GetTesterInformation(0);
                Assert.Equal((string)loc1["vbusImpedance"], report.Single(i => i.param == "Impedance (milli ohm)").value);
                Assert.Equal("Compliance", report.Single(i => i.param == "Application mode").value);   // rows after it are written too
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
        public async Task IrDropTableHoldsOneRowPerCableLocationWhateverSlotsAreWritten()
        {
            TesterServer server = StandIn.Start(new TesterState());
            AppType type = FWAppObj.FWHost.ApplicationType;
            FWAppObj.FWHost.ApplicationType = AppType.C2;
            var locations = new[] { "Loc_1", "Loc_2", "Loc_3", "Loc_4" };
            try
            {
                await Connect(server);
                JObject table = JObject.Parse(await client.GetStringAsync("api/IRDropCalibration/GetIRDropCalibrationTableValues"));
                Assert.Equal(locations, table.Properties().Select(p => p.Name));
                // slots 1-3 written as a calibration writes them; the fourth stays as the stand-in's FRAM has it
                var update = C2BrowserApp.Helpers.ControllerHelper.C2Engine.objInitIRDrop.IRDropUpdate;
                for (int loc = 1; loc <= 3; loc++)
                    Assert.True(update.UpdateIrDropValues(SelvaDex.CableType.Type_C_USB_Ra_EMCA, (SelvaDex.IrDropCableLocation)loc, "cab" + loc, 1574, 0, 0));
                await Connect(server);
                table = JObject.Parse(await client.GetStringAsync("api/IRDropCalibration/GetIRDropCalibrationTableValues"));
                Assert.Equal(locations, table.Properties().Select(p => p.Name));
                Assert.Equal(new[] { "cab1", "cab2", "cab3", "" }, table.Properties().Select(p => (string)p.Value["cableName"]));
            }
            finally
            {
                FWAppObj.FWHost.ApplicationType = type;
                server.Stop();
            }
        }

        [Theory]
        [InlineData(false, 2, 0x37B, 30)]
        [InlineData(true, 1, 0x37A, 29)]
        public async Task TbtSelfCalibrationStoresTheVconnPowerThatLoads1_5W(bool portA, int port, int address, int stored)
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
                prompts = await Prompts.AnswerWhile(client, client.PutAsync("api/ConfigControl/putTbtSelfCalibrationData", StandIn.Json("{\"IsPortA\": " + (portA ? "true" : "false") + ", \"IsCC1\": true}")), p => "OK");
            }
            finally { FWAppObj.FWHost.ApplicationType = type; }
            // 90 [port] [on] ... [TBT]: the port's VCONN load stepped on the CC1 (TBT) line from 1.4 W until the
            // stand-in's readings give back a power in range (port B 1.48-1.52 W: 1.5 W, port A 1.47-1.52 W: 1.48 W),
            // stored as 20 times the step at the port's CC1 address. The route ends with the fifth CC2-open configuration (D5 00 00).
            Assert.True(StandIn.Until(state, () => state.Commands.Count(c => c.Length == 3 && c[2] == 0) == 5));
            Assert.Contains(state.Commands, c => c.Length > 11 && c[2] == 0x90 && c[3] == port && c[4] == 1 && c[11] == 1);
            Assert.Equal(stored, state.Fram[address]);
            Assert.Contains(prompts, p => p.EndsWith("TBT self-calibration done succesfully"));
            server.Stop();
        }
    }
}
