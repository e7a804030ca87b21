using System.Net.Http;
using System.Threading.Tasks;
using BeltaRex;
using C2Tester;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class DpAuxRoutesTests
    {
        readonly ProgramFixture program;
        public DpAuxRoutesTests(ProgramFixture program) { this.program = program; }

        /// <summary>The C2 stand-in on a free port, with the program's tester link pointed at it.</summary>
        internal static TesterServer StandIn(TesterState state)
        {
            var server = new TesterServer(state, 0);
            server.Start();
            BrivatraEthernetLink_C2.m_ipAddress = "127.0.0.1";
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            PD_Controller.ControllerComm = ControllerCommSelect.Ethernet;
            Assert.True(PD_Controller.EthernetCommunication.InitilizePort());
            return server;
        }

        [Fact]
        public async Task SnifferStartsAndEndsTheTesterStreamAndASecondEndSendsNothing()
        {
            var state = new TesterState();
            TesterServer server = StandIn(state);
            HttpClient client = program.Client;
            (await client.PutAsync("api/DpAuxDecode/PutStartDpAuxSniffer", null)).EnsureSuccessStatusCode();
            Assert.True(state.Streaming);
            (await client.PutAsync("api/DpAuxDecode/PutEndDpAuxSniffer", null)).EnsureSuccessStatusCode();
            Assert.False(state.Streaming);
            int sent = state.Commands.Count;
            (await client.PutAsync("api/DpAuxDecode/PutEndDpAuxSniffer", null)).EnsureSuccessStatusCode();
            Assert.Equal(sent, state.Commands.Count);
            server.Stop();
        }
    }
}
