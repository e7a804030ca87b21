using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using C2BrowserApp;
using Microsoft.AspNetCore.Hosting;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class ProgramStartTests
    {
        readonly ProgramFixture program;
        public ProgramStartTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task StartedProgramAnswersStateModesDefaultsVersionAndSwagger()
        {
            HttpClient client = program.Client;
            string state = await client.GetStringAsync("api/App/GetAppState");
            Assert.Contains("READY", state);
            Assert.Equal("\"Cablesetup\"", await client.GetStringAsync("api/App/GetAppStatusMode"));
            Assert.Equal("\"UnInitialized\"", await client.GetStringAsync("api/App/GetPdModeStatus"));
            Assert.Contains("\"isHSValidationEnabled\":false", await client.GetStringAsync("api/TestConfiguration/GetFunctionalConfiguration"));
            Assert.Contains("\"svid\":\"FF001\"", await client.GetStringAsync("api/ConfigControl/GetConfigSendMessage"));
            Assert.Contains("\"fixtureSelection\":", await client.GetStringAsync("api/ConfigControl/GetC2Configuration"));
            // SWVersion of the shipped appconfiguration.bin
            Assert.Equal("1.0.0", await client.GetStringAsync("api/App/GetSoftwareVersion"));
            string swagger = await client.GetStringAsync("swagger/v0.1/swagger.json");
            Assert.Contains("/api/App/GetAppState", swagger);
        }

        [Fact]
        public void OfflineArgumentMovesThePortTo5002()
        {
            Assert.True(Program.CheckActiveProcess(new[] { "--OFFLINE" }));
            Assert.Equal(5002, Program.portNumber);
        }

        [Fact]
        public async Task OfflineStartClearsAndServesTheOfflineReportFolderOnly()
        {
            // a second start in offline mode (port 5002) beside this one, bound to a free port
            var host = AppFrameWork.FWAppObj.FWHost;
            string dataFolder = host.AppDataFolder;
            AppFrameWork.BRIVATRAExecState state = host.AppExecutionState;
            int port = Program.portNumber;
            string kept = dataFolder + "Report\\CurrentReport\\kept.html";
            File.WriteAllText(kept, "online");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Program.portNumber = 5002;
            try
            {
                using (IWebHost offline = Program.CreateWebHostBuilder(new string[0]).UseUrls($"http://127.0.0.1:{free}").Build())
                using (var client = new HttpClient())
                {
                    offline.Start();
                    Assert.True(File.Exists(kept));
                    File.WriteAllText(host.AppDataFolder + "Report\\CurrentReport\\offline.html", "offline");
                    Assert.Equal("offline", await client.GetStringAsync($"http://127.0.0.1:{free}/Report/offline.html"));
                }
            }
            finally
            {
                Program.portNumber = port;
                host.AppDataFolder = dataFolder;
                host.AppExecutionState = state;
                host.UpdateDebugLoggerPath(dataFolder + "AppData");
                File.Delete(kept);
            }
        }
    }
}
