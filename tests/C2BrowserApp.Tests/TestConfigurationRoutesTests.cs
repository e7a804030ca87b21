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
            ModuleHelper.C2TestCaseList.Clear();
            foreach (PDAppMode family in new[] { PDAppMode.PD3, PDAppMode.QC4, PDAppMode.USB_PD_functionality })
                ModuleHelper.C2TestCaseList.Add(family, new List<TestCaseDetails> { new TestCaseDetails(ComplianceTestEnum.OTHERS, "Case", TestGroup.NONE, new SupportedDevice(), "1") });
            FWAppObj.FWHost.HostState = HostState.IdleAfterTestExecution;
            async Task<List<PDAppMode>> Listed(string certification)
            {
                await Put("api/TestConfiguration/PutCertificationFilter/" + certification);
                await program.Client.GetStringAsync("api/TestConfiguration/GetTestCaseList");
                return ModuleHelper.ApplicableMOI_CurrentCerification;
            }
            try
            {
                Assert.Equal(new List<PDAppMode> { PDAppMode.QC4 }, await Listed("Quick Charge 4 Certification"));
                Assert.Equal(new List<PDAppMode> { PDAppMode.PD3, PDAppMode.QC4 }, await Listed("USB Power Delivery Certification"));
                Assert.Equal(new List<PDAppMode> { PDAppMode.PD3, PDAppMode.QC4, PDAppMode.USB_PD_functionality }, await Listed("All Supported Certifications"));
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
