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
    // One class: the tests share Program.portNumber.
    public class ProgramStartTests
    {
        [Fact]
        public async Task StartedProgramAnswersStateVersionAndSwagger()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Program.portNumber = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // LaunchBrowser runs "cmd /C start <url>"; without it the start waits on a browser reply.
            string cmdDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/cmd"));
            Environment.SetEnvironmentVariable("PATH", cmdDir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            using (IWebHost host = Program.CreateWebHostBuilder(new string[0]).Build())
            using (var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Program.portNumber}/") })
            {
                host.Start();

                string state = await client.GetStringAsync("api/App/GetAppState");
                Assert.Contains("READY", state);
                // SWVersion of the shipped appconfiguration.bin
                Assert.Equal("1.0.0", await client.GetStringAsync("api/App/GetSoftwareVersion"));
                string swagger = await client.GetStringAsync("swagger/v0.1/swagger.json");
                Assert.Contains("/api/App/GetAppState", swagger);
            }
        }

        [Fact]
        public void OfflineArgumentMovesThePortTo5002()
        {
            Assert.True(Program.CheckActiveProcess(new[] { "--OFFLINE" }));
            Assert.Equal(5002, Program.portNumber);
        }
    }
}
