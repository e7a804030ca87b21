using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class PlotRoutesTests
    {
        readonly HttpClient client;
        public PlotRoutesTests(ProgramFixture program) { client = program.Client; }

        [Fact]
        public async Task LoadingAWaveformWithoutAPathIsABadRequest()
        {
            HttpResponseMessage res = await client.PutAsync("api/Plot/PutLoadWaveformFile", StandIn.Json("{\"FilePath\": \"\"}"));
            Assert.Equal(HttpStatusCode.BadRequest, res.StatusCode);
        }
    }
}
