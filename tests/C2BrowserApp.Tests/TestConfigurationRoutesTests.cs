using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class TestConfigurationRoutesTests
    {
        readonly ProgramFixture program;
        public TestConfigurationRoutesTests(ProgramFixture program) { this.program = program; }

        Task<HttpResponseMessage> Put(string url, string json = "") =>
            program.Client.PutAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));

        [Fact]
        public async Task Pd2ConfigurationIsStoredAndReadBack()
        {
            await Put("api/TestConfiguration/PutPd2Configuration", "{\"noiseType\":\"Square Wave Noise\"}");
            var cfg = JObject.Parse(await program.Client.GetStringAsync("api/TestConfiguration/GetPD2Configuration"));
            Assert.Equal("Square Wave Noise", (string)cfg["noiseType"]);
        }

        [Fact]
        public async Task CertificationFilterKeepsOnlyItsTestFamilies()
        {
            // behind the licence check: the list a licensed tester leaves after a run
            var tc = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case One", TestGroup.NONE, new SupportedDevice(), "1");
            var tc2 = new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case Two", TestGroup.NONE, new SupportedDevice(), "2");
            ModuleHelper.C2TestCaseList.Clear();
            ModuleHelper.C2TestCaseList.Add(PDAppMode.B2S, new List<TestCaseDetails> { tc });
            ModuleHelper.C2TestCaseList.Add(PDAppMode.TBT, new List<TestCaseDetails> { tc2 });
            FWAppObj.FWHost.HostState = HostState.IdleAfterTestExecution;
            try
            {
                await Put("api/TestConfiguration/PutCertificationFilter/PD_2_0_Certification");
                string list = await program.Client.GetStringAsync("api/TestConfiguration/GetTestCaseList");
                Assert.Contains("Case One", list);
                Assert.DoesNotContain("Case Two", list);
                Assert.Equal(new List<PDAppMode> { PDAppMode.B2S }, ModuleHelper.ApplicableMOI_CurrentCerification);
            }
            finally
            {
                FWAppObj.FWHost.HostState = HostState.READY;
                await Put("api/TestConfiguration/PutCertificationFilter/All Supported Certifications");
            }
        }

        [Fact]
        public async Task UnknownCertificationIsStoredAsTheFirstOne()
        {
            await Put("api/TestConfiguration/PutCertificationFilter/No Such Certification");
            string cert = await program.Client.GetStringAsync("api/TestConfiguration/GetCertificationFilter");
            await Put("api/TestConfiguration/PutCertificationFilter/All Supported Certifications");
            Assert.Equal("Non-PD Type-C Certification", cert);
        }

        [Fact]
        public async Task EloadFoundOnScanIsSelectedAndConnected()
        {
            var eloads = JArray.Parse(await program.Client.GetStringAsync("api/TestConfiguration/GetEloadsOnScan"));
            string addr = (string)eloads[0];
            await Put("api/TestConfiguration/PutSelectedEload/" + addr);
            Assert.Equal("true", await program.Client.GetStringAsync("api/TestConfiguration/GetEloadConnected"));
            Assert.Equal(addr, ModuleHelper.ELOAD_VISA_ADDR);
        }

        [Fact]
        public async Task EloadNotOnTheBusIsNotConnected()
        {
            await Put("api/TestConfiguration/PutSelectedEload/abc");
            Assert.Equal("false", await program.Client.GetStringAsync("api/TestConfiguration/GetEloadConnected"));
        }

        [Fact]
        public async Task FivePortConfigurationGoesToTheExtraPorts()
        {
            try
            {
                // without a connected tester the batch's run is refused (a message the batch does not wait long for)
                await Put("api/TestConfiguration/PutFivePortTestingConfig", "[{\"NewProjectName\":\"P1\"},{\"NewProjectName\":\"P2\"}]");
                Assert.Equal("P2", ModuleHelper.FivePortExecData[PortNumber.ExPortB].TestConfig.NewProjectName);
            }
            finally
            {
                ModuleHelper.FivePortExecData.Clear();
                FWAppObj.FWHost.FivePortEnabled = false;
            }
        }

        [Fact]
        public async Task SwitchPortOnAMissingSerialPortFails()
        {
            await Put("api/TestConfiguration/PutCurrentSelectedPort", "{\"CurrentSelectedPortNumber\":\"PORT3\",\"ComPortValue\":\"COM 99\"}");
            Assert.Equal("FAIL", await program.Client.GetStringAsync("api/TestConfiguration/GetCurrentSelectedPortStatus"));
        }
    }
}
