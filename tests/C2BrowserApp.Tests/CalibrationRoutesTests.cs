using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class CalibrationRoutesTests
    {
        readonly HttpClient client;
        public CalibrationRoutesTests(ProgramFixture program) { client = program.Client; }

        [Fact]
        public async Task IrDropTraceDownloadBeforeAnyCalibrationIsRefused()
        {
            HttpResponseMessage res = await client.GetAsync("api/IRDropCalibration/GetDownloadIrDropFile");
            Assert.Equal(HttpStatusCode.BadRequest, res.StatusCode);
            Assert.Equal("IR drop trace is not available", await res.Content.ReadAsStringAsync());
        }
    }
}
