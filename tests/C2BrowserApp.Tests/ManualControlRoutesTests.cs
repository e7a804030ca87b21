using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BeltaRex;
using C2Tester;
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
    }

    [Collection("Program")]
    public class ManualControlRoutesTests
    {
        readonly HttpClient client;
        public ManualControlRoutesTests(ProgramFixture program) { client = program.Client; }

        [Fact]
        public async Task RegisterWriteAndAttachDetachReachTheTester()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            HttpResponseMessage write = await client.PutAsync("api/ConfigControl/PutConfigWriteRegData", StandIn.Json("[\"0x14\", \"0A\"]"));
            Assert.Equal("Write Sucess -  0x14 0A ", await write.Content.ReadAsStringAsync());
            Assert.True(StandIn.Until(state, () => state.ConfigRegisters.ContainsKey(0x14)));
            Assert.Equal(new byte[] { 0x14, 0x0A }, state.ConfigRegisters[0x14]);
            (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/true", null)).EnsureSuccessStatusCode();
            Assert.True(StandIn.Until(state, () => state.Attached));
            (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/false", null)).EnsureSuccessStatusCode();
            Assert.True(StandIn.Until(state, () => !state.Attached));
            server.Stop();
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
