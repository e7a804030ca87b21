using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using C2BrowserApp;
using Microsoft.AspNetCore.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C2BrowserApp.Tests
{
    // The program as its Main builds it, started once for every route test (it holds static state:
    // the engine, the host and Program.portNumber). Route tests take [Collection("Program")].
    public class ProgramFixture : IDisposable
    {
        public readonly IWebHost Host;
        public readonly HttpClient Client;

        public ProgramFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Program.portNumber = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // LaunchBrowser runs "cmd /C start <url>"; without it the start waits on a browser reply.
            string cmdDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/cmd"));
            Environment.SetEnvironmentVariable("PATH", cmdDir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            Host = Program.CreateWebHostBuilder(new string[0]).Build();
            Host.Start();
            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Program.portNumber}/"), Timeout = TimeSpan.FromMinutes(2) };
        }

        public void Dispose()
        {
            Client.Dispose();
            Host.Dispose();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
