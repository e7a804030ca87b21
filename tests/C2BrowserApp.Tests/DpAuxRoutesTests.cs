using System.Net.Http;
using System.Threading.Tasks;
using AppFrameWork;
using BeltaRex;
using C2Tester;
using SelvaDex;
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
            var appMode = USB_PDModule.ModuleHelper.appMode;
            // DP AUX mode; the test begins behind the DP AUX licence check, set here in memory.
            (await client.PutAsync("api/ConfigControl/PutC2Configuration", C2BrowserApp.Tests.StandIn.Json("{\"AppMode\": 1, \"CableEmulation\": 3}"))).EnsureSuccessStatusCode();
            USB_PDModule.ModuleHelper.appMode = appMode;
            UsbPDHelper.LicenseInfo.UpdateLicenseMod(C2_hardwareLicense.C2_HARDWARELICENSE_DPDECODE, LicenseType.Demo);
            try
            {
                (await client.PutAsync("api/DpAuxDecode/PutStartDpAuxSniffer", null)).EnsureSuccessStatusCode();
                Assert.True(state.Streaming);
                // The stand-in's DPCD read of its receiver capability (00000h, 3 bytes) and the sink's reply, decoded.
                string packets = await C2BrowserApp.Tests.StandIn.Polled(client, "api/Plot/GetCCLinePackets?stopTime=1&lastPacketIndex=0", "AUX_ACK");
                Assert.Contains("NATIVE: Write: READAddr: 0x00000 Len: 2", packets);
                Assert.Contains("AUX_ACK", packets);
                // The reply's bytes in their fields, by the shipped DPCD metadata: DPCD 1.4, 8.1 Gbps, four lanes, enhanced framing.
                Assert.Contains("[7:4]b;Max Revision;0x1;", packets);
                Assert.Contains("[7:0]b;Bandwidth;0x1E;8.1 Gbps per lane", packets);
                Assert.Contains("[4:0]b;MAX_LANE_COUNT;0x4;Four lanes$[5:5]b;POST_LT_ADJ_REQ_SUPPORTED;0x0;$[6:6]b;TPS3_SUPPORTED;0x0;$[7:7]b;ENHANCED_FRAME_CAP;0x1;", packets);
            }
            finally
            {
                UsbPDHelper.LicenseInfo.UpdateLicenseMod(C2_hardwareLicense.C2_HARDWARELICENSE_DPDECODE, LicenseType.None);
            }
            (await client.PutAsync("api/DpAuxDecode/PutEndDpAuxSniffer", null)).EnsureSuccessStatusCode();
            Assert.False(state.Streaming);
            int sent = state.Commands.Count;
            (await client.PutAsync("api/DpAuxDecode/PutEndDpAuxSniffer", null)).EnsureSuccessStatusCode();
            Assert.Equal(sent, state.Commands.Count);
            server.Stop();
        }
    }
}
