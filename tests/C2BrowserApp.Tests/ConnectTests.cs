using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BeltaRex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class ConnectTests
    {
        readonly ProgramFixture program;
        public ConnectTests(ProgramFixture program) { this.program = program; }

        async Task<JObject> Connect(int port)
        {
            BrivatraEthernetLink_C2.m_TesterPort = port;   // the C2TesterPort setting
            var body = new StringContent("{\"IPAddress\":\"127.0.0.1\",\"IsActive\":true}", Encoding.UTF8, "application/json");
            HttpResponseMessage answer = await program.Client.PutAsync("api/App/PutC2Connection", body);
            return JObject.Parse(await answer.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ConnectAnswersTheTestersIdentity()
        {
            var state = new C2Tester.TesterState { SerialNumber = "4711", FirmwareVersion = "FW-9.9" };
            var server = new C2Tester.TesterServer(state, 0);
            server.Start();
            try
            {
                JObject info = await Connect(server.Port);
                Assert.Equal("Connected", (string)info["testerStatus"]);
                Assert.Equal("4711", (string)info["serialNumber"]);
                Assert.Equal("FW-9.9 / " + state.EloadVersion, (string)info["firmwareVersion"]);
                Assert.Equal("Calibration Success", (string)info["boardCalibration"]);   // the FRAM's calibration dates
                Assert.Equal(((DateTime)info["calibration_St_Date"]).AddYears(1), (DateTime)info["calibration_Sp_Date"]);
                string appState = await program.Client.GetStringAsync("api/App/GetAppState");
                Assert.Contains("\"CONNECTED\"", appState);
                Assert.Contains("\"WaitingforCommand\"", appState);   // a run can start
            }
            finally
            {
                server.Stop();
                AppFrameWork.FWAppObj.FWHost.HostState = AppFrameWork.HostState.READY;
            }
        }

        [Fact]
        public async Task AddressWhereNothingListensAnswersConnectionFailed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            JObject info = await Connect(port);
            Assert.Equal("ConnectionFailed", (string)info["testerStatus"]);
            Assert.Equal("N/A", (string)info["serialNumber"]);
            Assert.Contains("DISCONNECTED", await program.Client.GetStringAsync("api/App/GetAppState"));
        }
    }
}
