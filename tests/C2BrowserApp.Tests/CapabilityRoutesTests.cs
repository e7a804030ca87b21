using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppFrameWork;
using C2Tester;
using Newtonsoft.Json.Linq;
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
        public async Task CapabilityReadOfAProviderGivesItsSourcePdos()
        {
            // the stand-in's DUT makes its contract with the tester as sink when the read puts the tester in loopback mode
            var state = new TesterState { Dut = Dut.Parse("provider:5/3,9/2,15/3") };
            TesterServer server = StandIn.Start(state);
            try
            {
                await program.Client.PutAsync("api/ProductCapability/PutPortConfigurations", StandIn.Json("{\"Ports\":{\"PortA\":{\"DutType\":\"Provider Only\"},\"PortB\":{}}}"));
                JToken caps = JObject.Parse(await program.Client.GetStringAsync("api/ProductCapability/GetCapability/PortA"))["vifComponents"][0];
                Assert.Equal("YES", (string)caps["staticPortElements"].First(e => (string)e["enum"] == "PdSupport")["decodedValue"]);
                var pdos = caps["sourcePDOs"].Values().Select(p => p["vifFieldList"].First(f => (string)f["enum"] == "pFixed_Supply_VoltageinV")["decodedValue"]
                    + "/" + p["vifFieldList"].First(f => (string)f["enum"] == "pFixed_Supply_MaxCurrentinmA")["decodedValue"]);
                Assert.Equal(new[] { "5000/3000", "9000/2000", "15000/3000" }, pdos);
                JToken read = JObject.Parse(await program.Client.GetStringAsync("api/Results/GetCapsResults"))["testResults"][0]["children"][0];
                Assert.Equal("NA", (string)read["result"]);
            }
            finally
            {
                server.Stop();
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

        [Fact]
        public void ConfiguredFixedSourcePdoCarriesItsEprCapableAndExternallyPoweredBits()
        {
            // index 0 of the payload list is the header entry; 5 V 3 A, EPR capable only, then externally powered only
            var list = new System.Collections.Generic.List<NorveVo.PDMsgConfigComplexModel> { new NorveVo.PDMsgConfigComplexModel() };
            foreach (uint[] flags in new[] { new uint[] { 1, 0 }, new uint[] { 0, 1 } })
            {
                var pdo = new NorveVo.PDMsgConfigComplexModel();
                foreach (var field in new[] { SelvaDex.PDOEnumNew.PDO_Type, SelvaDex.PDOEnumNew.DualRole_Data, SelvaDex.PDOEnumNew.USB_Suspend, SelvaDex.PDOEnumNew.Unchunked_Extended_Messages_Supported,
                    SelvaDex.PDOEnumNew.USB_Communications_Capable, SelvaDex.PDOEnumNew.DualRole_Power, SelvaDex.PDOEnumNew.Peak_Current })
                    pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = field });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.Voltage, Value = 5000 });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.MaximumCurrent, Value = 3000 });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.Epr_Capable, Value = flags[0] });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.Externally_Powered, Value = flags[1] });
                list.Add(pdo);
            }
            // EPR capable is bit 23, externally powered bit 27
            Assert.Equal(new uint[] { (1u << 23) | (100 << 10) | 300, (1u << 27) | (100 << 10) | 300 },
                Helpers.ControllerHelper.getConfigSrcCapsObj(list).GetByteData());
        }

        [Fact]
        public void ConfiguredVariableAndAvsPdosCarryTheirMaximumVoltageAsMaximum()
        {
            NorveVo.PDMsgConfigComplexModel Pdo(SelvaDex.PowerSupplyType type, uint min, uint max, SelvaDex.PDOEnumNew third, uint value)
            {
                var pdo = new NorveVo.PDMsgConfigComplexModel();
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.PDO_Type, Value = (uint)type });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.Min_Voltage, Value = min });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.Max_Voltage, Value = max });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = third, Value = value });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.Peak_Current, Value = 1 });
                pdo.pdMsgFieldList.Add(new NorveVo.PDMessageFieldModel { Enum = SelvaDex.PDOEnumNew.PPS_PowerLimited });
                return pdo;
            }
            // 5-20 V 3 A variable supply; 15-48 V AVS of 140 W with peak current 1
            var list = new System.Collections.Generic.List<NorveVo.PDMsgConfigComplexModel> { new NorveVo.PDMsgConfigComplexModel(),
                Pdo(SelvaDex.PowerSupplyType.Variable, 5000, 20000, SelvaDex.PDOEnumNew.MaximumCurrent, 3000), Pdo(SelvaDex.PowerSupplyType.AVS, 15000, 48000, SelvaDex.PDOEnumNew.PDP, 140) };
            var source = Helpers.ControllerHelper.getConfigSrcCapsObj(list).GetByteData();
            Assert.Equal((2u << 30) | (400 << 20) | (100 << 10) | 300, source[0]);
            // the AVS data object: APDO type, EPR AVS subtype, peak current, maximum and minimum voltage, PDP
            Assert.Equal((3u << 30) | (1u << 28) | (1u << 26) | (480 << 17) | (150 << 8) | 140, source[1]);
            Assert.Equal((2u << 30) | (400 << 20) | (100 << 10) | 300, Helpers.ControllerHelper.getConfigSinkCapsObj(new System.Collections.Generic.List<NorveVo.PDMsgConfigComplexModel> { Pdo(SelvaDex.PowerSupplyType.Variable, 5000, 20000, SelvaDex.PDOEnumNew.MaximumCurrent, 3000) }).GetByteData()[0]);
        }
    }
}
