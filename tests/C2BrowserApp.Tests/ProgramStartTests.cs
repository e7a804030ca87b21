using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using C2BrowserApp;
using Microsoft.AspNetCore.Hosting;
using Xunit;

namespace C2BrowserApp.Tests
{
    // One class: the tests share Program.portNumber.
    public class ProgramStartTests
    {
        [Fact]
        public void StartedProgramAnswersStateVersionAndSwagger()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Program.portNumber = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using (IWebHost host = Program.CreateWebHostBuilder(new string[0]).Build())
            using (var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Program.portNumber}/") })
            {
                host.Start();

                string state = client.GetStringAsync("api/App/GetAppState").Result;
                Assert.Contains("READY", state);
                // SWVersion of the shipped appconfiguration.bin
                Assert.Equal("1.0.0", client.GetStringAsync("api/App/GetSoftwareVersion").Result);
                string swagger = client.GetStringAsync("swagger/v0.1/swagger.json").Result;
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
