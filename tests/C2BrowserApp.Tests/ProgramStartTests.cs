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
    }
}
