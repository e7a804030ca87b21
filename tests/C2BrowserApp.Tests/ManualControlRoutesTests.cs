using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppFrameWork;
using BeltaRex;
using C2Tester;
using USB_PDModule;
using Xunit;

namespace C2BrowserApp.Tests
{
    /// <summary>The in-process C2 stand-in with the program's tester link pointed at it.</summary>
    static class StandIn
    {
        public static TesterServer Start(TesterState state)
        {
            TesterServer server = new TesterServer(state, 0);
            server.Start();
            BrivatraEthernetLink_C2.m_ipAddress = "127.0.0.1";
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            PD_Controller.ControllerComm = ControllerCommSelect.Ethernet;
            Assert.True(PD_Controller.EthernetCommunication.InitilizePort());
            return server;
        }

        /// <summary>Waits (up to 3 s) until the stand-in, which serves the link on its own thread, shows the condition.</summary>
        public static bool Until(TesterState state, System.Func<bool> condition)
        {
            for (int i = 0; i < 60; i++)
            {
                lock (state)
                    if (condition())
                        return true;
                System.Threading.Thread.Sleep(50);
            }
            return false;
        }

        public static StringContent Json(string json) { return new StringContent(json, Encoding.UTF8, "application/json"); }

        /// <summary>Polls the route (up to 5 s) until its answer holds the text; returns the last answer.</summary>
        public static async Task<string> Polled(HttpClient client, string route, string text)
        {
            string answer = "";
            for (int i = 0; i < 50 && !answer.Contains(text); i++, await Task.Delay(100))
                answer = await client.GetStringAsync(route);
            return answer;
        }

        /// <summary>A CTS-mode capture of an attach through the manual control routes; returns the saved trace's path.</summary>
        public static async Task<string> CapturedAttach(HttpClient client, TesterState state)
        {
            (await client.PutAsync("api/ConfigControl/PutC2Configuration", Json("{\"AppMode\": 0, \"PDSpecType\": 1, \"CableEmulation\": 3}"))).EnsureSuccessStatusCode();
            (await client.PutAsync("api/ConfigControl/PutConfigControllerStartCapture", Json("{\"ISCheckedVbus\": true}"))).EnsureSuccessStatusCode();
            Assert.True(Until(state, () => state.Streaming));
            (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/true", null)).EnsureSuccessStatusCode();
            Assert.Contains("PS_RDY", await Polled(client, "api/Plot/GetCCLinePackets?stopTime=1&lastPacketIndex=0", "PS_RDY"));
            return await client.GetStringAsync("api/ConfigControl/GetConfigControllerStopCapture");
        }
    }

    [Collection("Program")]
    public class ManualControlRoutesTests
    {
        readonly HttpClient client;
        public ManualControlRoutesTests(ProgramFixture program) { client = program.Client; }

        [Fact]
        public async Task ConfiguredCaptureWithRegisterWriteAndAttachReachesTheTester()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            var hostState = FWAppObj.FWHost.HostState;
            var appMode = ModuleHelper.appMode;
            try
            {
                // CTS mode, PD 3.0 messages: message revision 2 is set on the tester (89 02 01).
                (await client.PutAsync("api/ConfigControl/PutC2Configuration", StandIn.Json("{\"AppMode\": 0, \"PDSpecType\": 1, \"CableEmulation\": 3}"))).EnsureSuccessStatusCode();
                Assert.True(StandIn.Until(state, () => state.ConfigRegisters.ContainsKey(0x89)));
                Assert.Equal(new byte[] { 0x89, 0x02, 0x01 }, state.ConfigRegisters[0x89]);
                (await client.PutAsync("api/ConfigControl/PutConfigControllerStartCapture", StandIn.Json("{\"ISCheckedVbus\": true}"))).EnsureSuccessStatusCode();
                Assert.True(StandIn.Until(state, () => state.Streaming));
                HttpResponseMessage write = await client.PutAsync("api/ConfigControl/PutConfigWriteRegData", StandIn.Json("[\"0x14\", \"0A\"]"));
                Assert.Equal("Write Sucess -  0x14 0A ", await write.Content.ReadAsStringAsync());
                Assert.True(StandIn.Until(state, () => state.ConfigRegisters.ContainsKey(0x14) && state.ConfigRegisters[0x14][1] == 0x0A));
                HttpResponseMessage read = await client.PutAsync("api/ConfigControl/PutConfigReadRegData", StandIn.Json("[\"0x14\"]"));
                Assert.Equal("Read Sucess -  0x14 : 0A ", await read.Content.ReadAsStringAsync());
                (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/true", null)).EnsureSuccessStatusCode();
                Assert.True(StandIn.Until(state, () => state.Attached));
                // The attach's contract in the packets, and the captured VBUS channel (3) in the plot store.
                Assert.Contains("\"pktType\":\"SourceCap\"", await StandIn.Polled(client, "api/Plot/GetCCLinePackets?stopTime=1&lastPacketIndex=0", "PS_RDY"));
                Assert.Equal("[3]", await StandIn.Polled(client, "api/Plot/GetChannelList", "3"));
                (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/false", null)).EnsureSuccessStatusCode();
                Assert.True(StandIn.Until(state, () => !state.Attached));
                string trace = await client.GetStringAsync("api/ConfigControl/GetConfigControllerStopCapture");
                Assert.EndsWith("CTS_Mode.grltrace", trace);
                // the stop's report folder holds the capture's HTML report beside the trace
                Assert.Single(System.IO.Directory.GetFiles(trace.Substring(0, trace.LastIndexOf('\\')), "*.html"));
                Assert.True(StandIn.Until(state, () => !state.Streaming));
                (await client.GetAsync("api/ConfigControl/GetCaptureFile")).EnsureSuccessStatusCode();
            }
            finally
            {
                FWAppObj.FWHost.HostState = hostState;
                ModuleHelper.appMode = appMode;
                server.Stop();
            }
        }

        [Fact]
        public async Task EmptyRegisterListIsAWriteFail()
        {
            HttpResponseMessage write = await client.PutAsync("api/ConfigControl/PutConfigWriteRegData", StandIn.Json("[]"));
            Assert.Equal("Write Fail", await write.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task VbusEloadRouteConfiguresPortAEloadAtThePageCurrent()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            (await client.PutAsync("api/ConfigControl/PutEnableDisableVbusEload/true", StandIn.Json("{\"VbusCurrent\": 1.5}"))).EnsureSuccessStatusCode();
            Assert.True(StandIn.Until(state, () => state.ConfigRegisters.ContainsKey(0x72)));
            byte[] eload = state.ConfigRegisters[0x72];   // 72 [e-load] [on] [mode] [mA LE16] ...
            Assert.Equal((byte)SelvaDex.C2EloadInd.PortA_VBUS, eload[1]);
            Assert.Equal(1, eload[2]);
            Assert.Equal(1500, eload[4] | (eload[5] << 8));
            server.Stop();
        }
    }
}
