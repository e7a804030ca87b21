using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppFrameWork;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class CapabilityRoutesTests
    {
        readonly ProgramFixture program;
        public CapabilityRoutesTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task VifFileIsImportedIntoTheVifFolder()
        {
            byte[] vif = Encoding.UTF8.GetBytes("<VIF><Vendor_Name>Acme</Vendor_Name><VIF_Product_Type>0</VIF_Product_Type></VIF>");
            var form = new MultipartFormDataContent { { new ByteArrayContent(vif), "VifFile", "dut.xml" } };
            var r = await program.Client.PutAsync("api/ProductCapability/PutVIFFile/dut.xml", form);
            Assert.True(r.IsSuccessStatusCode);
            Assert.Equal(vif, File.ReadAllBytes(Path.Combine(FWAppObj.FWHost.AppDataFolder, "VIF", "dut.xml")));
            Assert.Equal("dut.xml", USB_PDModule.ModuleHelper.VIFFileName);
        }

        [Fact]
        public async Task PortConfigurationSetsTheDeviceTypeAndItsStateMachine()
        {
            string body = "{\"VifFileName\":\"dut.xml\",\"Ports\":{\"PortA\":{\"DutType\":\"Consumer Only\"},\"PortB\":{}}}";
            try
            {
                await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", new StringContent(body, Encoding.UTF8, "application/json"));
                string cfg = await program.Client.GetStringAsync("api/ProductCapability/GetPortConfigurations");
                Assert.Contains("Consumer Only", cfg);
                Assert.Equal(SelvaDex.Type_C_State_Machine.SinkOnly, USB_PDModule.ModuleHelper.DUT_Type_C_State_Machine);
            }
            finally
            {
                await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", new StringContent("{}", Encoding.UTF8, "application/json"));
            }
        }

        [Fact]
        public async Task CapabilityOfAPortOtherThanAOrBIsEmpty()
        {
            // only PortA and PortB have capabilities: any other port answers no content
            var r = await program.Client.GetAsync("api/ProductCapability/GetCapability/ExPortA");
            Assert.Equal(HttpStatusCode.NoContent, r.StatusCode);
        }
    }
}
