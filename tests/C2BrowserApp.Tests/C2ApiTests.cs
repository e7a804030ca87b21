using System.Linq;
using System.Threading.Tasks;
using C2Tester;
using Newtonsoft.Json.Linq;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class C2ApiTests
    {
        readonly ProgramFixture program;
        public C2ApiTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task RequestDataObjectBuiltOverTheScriptingApi()
        {
            await program.Client.GetStringAsync("api/C2ApiLib/RequestMessage");
            Assert.Equal("true", await program.Client.GetStringAsync(
                "api/C2ApiLib/REQMSG/AddFixedVariableRequestDataObj?MaxOperatingCurrent_10mA_Unit=300&OperatingCurrent_10mA_Unit=150&ObjPosition=2&UsbCommCapable=true"));
            uint rdo = 300 | 150 << 10 | 1 << 25 | 2u << 28;
            Assert.Equal("[" + rdo + "]", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/getbytedata"));
        }

        [Fact]
        public async Task ConnectCaptureAndReadTheMessagesOfAnAttach()
        {
            TesterState state = new TesterState { SerialNumber = "4321" };
            TesterServer server = StandIn.Start(state);
            try
            {
                var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                closed.Start();
                int closedPort = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                Assert.Equal("1", await program.Client.GetStringAsync("api/C2Api/GetC2Connection?ipAdds=127.0.0.1:" + closedPort));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/GetC2Connection?ipAdds=127.0.0.1:" + server.Port));
                Assert.Equal("4321", await program.Client.GetStringAsync("api/C2Api/GetSerialNumber"));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/StartCapture"));
                Assert.True(StandIn.Until(state, () => state.Streaming));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/Attach"));
                Assert.True(StandIn.Until(state, () => state.Attached));
                JArray messages = null;
                for (int i = 0; i < 60 && (messages == null || messages.Count < 8); i++, await Task.Delay(50))
                    messages = JArray.Parse(await program.Client.GetStringAsync("api/C2Api/GetPDMessages"));
                Assert.Equal(new[] { "SourceCap", "Request", "Accept", "PS_RDY" },
                    messages.Select(m => (string)m["msgType"]).Where(t => t != "GoodCRC"));
                await program.Client.GetStringAsync("api/C2ApiLib/RequestMessage");
                Assert.Contains("Message Type : SourceCap", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/PDMessageHeaderNameValuePair?iMsgInd=0"));
                Assert.Contains("\"Max_Current\":\"3A\",\"Voltage\":\"5V\"", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/PDMessagePDONameValuePair?iMsgInd=0"));
                Assert.Contains("Message Type : Request", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/PDMessageHeaderNameValuePair?iMsgInd=2"));
                Assert.Equal("Error: Invalid message index", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/PDMessagePDONameValuePair?iMsgInd=" + messages.Count));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/Detach"));
                Assert.True(StandIn.Until(state, () => !state.Attached));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/StopCapture"));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public async Task CapabilitiesSetOverTheScriptingApiReachTheTester()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            try
            {
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/GetC2Connection?ipAdds=127.0.0.1:" + server.Port));
                await program.Client.GetStringAsync("api/C2ApiLib/SourceCapability");
                await program.Client.GetStringAsync("api/C2ApiLib/SOURCECAP/AddFixedSupply?Volt_50mV_Unit=180&MaxCurrent_10mA_Unit=200");
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/SetSourceCapability"));
                Assert.True(StandIn.Until(state, () => state.SourceCapabilities.SequenceEqual(new[] { 180u << 10 | 200 })));
                await program.Client.GetStringAsync("api/C2ApiLib/SourceCapabilitiesExtendedMessages");
                await program.Client.GetStringAsync("api/C2ApiLib/SOURCECAPEXTDMSG/AddSrcCap?VID=1&PID=2&XID=3&FW_Version=4&HW_Version=5&Holdup_Time=6&Touch_Temperature=0&NumberofBatteries=0&SourcePDP=27&EPRSourcePDP=0");
                Assert.Equal("1", await program.Client.GetStringAsync("api/C2Api/SetSourceCapabilityExtended"));
                byte[] setting = null;   // B0 11 [header LE32] [length] [extended header LE16, data ...] [on]
                Assert.True(StandIn.Until(state, () => state.ConfigRegisters.TryGetValue(0xB0, out setting) && setting[1] == 0x11));
                Assert.Equal(new byte[] { 1, 0, 2, 0, 3 }, setting.Skip(9).Take(5));
                await program.Client.GetStringAsync("api/C2ApiLib/SinkCapabilitiesExtendedMessages");
                await program.Client.GetStringAsync("api/C2ApiLib/SINKCAPEXTDMSG/AddSinkCaps?VID=7&PID=2&XID=3&FWVersion=4&HWVersion=5&SKEDBVersion=1&TouchTemp=0&BatteryInformation=0&SinkMinimumPDP=5&SinkOperationalPDP=15&SinkMaximumPDP=27");
                Assert.Equal("1", await program.Client.GetStringAsync("api/C2Api/SetSinkCapabilityExtended"));
                Assert.True(StandIn.Until(state, () => state.ConfigRegisters[0xB0][9] == 7));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public async Task ControllerModeSetOverTheScriptingApiSetsTheTestersRole()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            try
            {
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/GetC2Connection?ipAdds=127.0.0.1:" + server.Port));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/SetControllerMode?mode=SRC"));
                Assert.True(StandIn.Until(state, () => state.TesterRole == 1));
                Assert.Equal("0", await program.Client.GetStringAsync("api/C2Api/SetControllerMode"));   // the route's default, SINK_MODE
                Assert.True(StandIn.Until(state, () => state.TesterRole == 0));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public async Task ConnectionWithoutAddressAnswersOne()
        {
            Assert.Equal("1", await program.Client.GetStringAsync("api/C2Api/GetC2Connection"));
        }
    }
}
