using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using libusbK;
using Newtonsoft.Json.Linq;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class LoopbackTests
    {
        readonly ProgramFixture program;
        public LoopbackTests(ProgramFixture program) { this.program = program; }

        Task<HttpResponseMessage> Execute(bool start, int device)
        {
            string body = "{\"IsStart\":" + (start ? "true" : "false") + ",\"Device\":" + device + ",\"DataType\":\"default\"}";
            return program.Client.PutAsync("api/LoopBack/PutExecuteLoopBackDevice", new StringContent(body, Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task LoopbackOfTheListedDeviceCountsPacketsThatCameBack()
        {
            AllKFunctions.LoopbackDevices = 1;
            try
            {
                Assert.Equal("[\"Loopback device 1\"]", await program.Client.GetStringAsync("api/LoopBack/GetLoopBackDeviceList"));
                Assert.Equal(HttpStatusCode.OK, (await Execute(true, 0)).StatusCode);
                Thread.Sleep(200);
                await Execute(false, 0);
                JObject answer;
                do
                    answer = JObject.Parse(await program.Client.GetStringAsync("api/LoopBack/GetLoopBackResult"));
                while ((bool)answer["isLoopbackRunning"]);
                Assert.True((int)answer["result"]["packetsSent"] > 0);
                Assert.Equal((int)answer["result"]["packetsSent"], (int)answer["result"]["packetsMatched"]);
                Assert.Equal(0, (int)answer["result"]["errors"]);
            }
            finally { AllKFunctions.LoopbackDevices = 0; }
        }

        [Fact]
        public async Task DeviceIndexOutsideTheListIsABadRequest()
        {
            HttpResponseMessage answer = await Execute(true, 5);
            Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
            Assert.Contains("out of range", await answer.Content.ReadAsStringAsync());
        }
    }
}
