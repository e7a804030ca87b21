using System.Threading.Tasks;
using Xunit;

namespace C2BrowserApp.Tests
{
    [Collection("Program")]
    public class C2ApiTests
    {
        readonly ProgramFixture program;
        public C2ApiTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public async Task RequestDataObjectBuiltOverTheScriptingApi()
        {
            await program.Client.GetStringAsync("api/C2ApiLib/RequestMessage");
            Assert.Equal("true", await program.Client.GetStringAsync(
                "api/C2ApiLib/REQMSG/AddFixedVariableRequestDataObj?MaxOperatingCurrent_10mA_Unit=300&OperatingCurrent_10mA_Unit=150&ObjPosition=2&UsbCommCapable=true"));
            uint rdo = 300 | 150 << 10 | 1 << 25 | 2u << 28;
            Assert.Equal("[" + rdo + "]", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/getbytedata"));
        }

        [Fact]
        public async Task MessageIndexOutsideTheCaptureIsAnsweredAsAnError()
        {
            Assert.Equal("Error: Invalid message index", await program.Client.GetStringAsync("api/C2ApiLib/REQMSG/PDMessageHeaderNameValuePair?iMsgInd=0"));
        }

        [Fact]
        public async Task ConnectionWithoutAddressAnswersOne()
        {
            Assert.Equal("1", await program.Client.GetStringAsync("api/C2Api/GetC2Connection"));
        }
    }
}
