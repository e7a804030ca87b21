using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AppFrameWork;
using Brivatra.Report.SignLib.Concrete;
using Brivatra.Report.SignLib.Context;
using C2Tester;
using Newtonsoft.Json.Linq;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class SelfTestRoutesTests
    {
        readonly ProgramFixture program;
        public SelfTestRoutesTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task SelfTestWithFixtureShowsItsSetupAndWritesASignedReportOfEveryCheck()
        {
            TesterServer server = DpAuxRoutesTests.StandIn(new TesterState());
            AppType type = FWAppObj.FWHost.ApplicationType;
            FWAppObj.FWHost.ApplicationType = AppType.C2_EPR;
            var seen = new List<JObject>();
            // Eight checks, each with the fixed waits of the code (about a minute each).
            var slow = new HttpClient { BaseAddress = program.Client.BaseAddress, Timeout = TimeSpan.FromMinutes(20) };
            try
            {
                (await MessageBoxes.Answering(program.Client, () => slow.GetAsync("api/App/GetControllerSelfTest/true"), seen)).EnsureSuccessStatusCode();
            }
            finally { FWAppObj.FWHost.ApplicationType = type; server.Stop(); slow.Dispose(); }

            Assert.Equal("ImgControllerSelfTestWithFixture.jpg", (string)MessageBoxes.Field(seen[0], "ImageName"));
            string runs = Path.Combine(FWAppObj.FWHost.DirTempreport, "ControllerSelfTest");
            string run = Directory.GetDirectories(runs).OrderBy(d => Directory.GetCreationTime(d)).Last();
            string html = Directory.GetFiles(run, "BRIVATRA_USB_PD_Report_Run_*.html", SearchOption.AllDirectories).Single();
            Assert.Contains("Vconn Current Check - Maximum Level", File.ReadAllText(html));
            Assert.False(new HMACVerifier(new HMACSignatureStrategy()).VerifySignatureReports(Path.GetDirectoryName(html)).IsTampered);
        }

        [Fact]
        public async Task SelfTestOnAnotherApplicationTypeReturnsWithoutAMessage()
        {
            Assert.NotEqual(AppType.C2_EPR, FWAppObj.FWHost.ApplicationType);
            int index = FWAppObj.FWHost.UIMessage?.Index ?? 0;
            (await program.Client.GetAsync("api/App/GetControllerSelfTest/false")).EnsureSuccessStatusCode();
            Assert.Equal(index, FWAppObj.FWHost.UIMessage?.Index ?? 0);
        }
    }
}
