using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.Linq;
using AppFrameWork;
using C2Tester;
using Newtonsoft.Json.Linq;
using PelvoTec;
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
    
        [Fact]
        public async Task SavedCaptureLoadsBackWithItsPacketsAndChannels()
        {
            TesterState state = new TesterState();
            TesterServer server = StandIn.Start(state);
            var hostState = FWAppObj.FWHost.HostState;
            var appMode = USB_PDModule.ModuleHelper.appMode;
            var appType = FWAppObj.FWHost.ApplicationType;
            string savedTraces = USB_PDModule.ModuleHelper.SavedTracePath;
            try
            {
                string trace = await StandIn.CapturedAttach(client, state);
                string types(string packets) => string.Join(",", JArray.Parse(packets).Select(p => (string)p["pktType"]));
                string captured = types(await client.GetStringAsync("api/Plot/GetCCLinePackets?stopTime=1&lastPacketIndex=0"));
                Assert.Equal("SourceCap,GoodCRC,Request,GoodCRC,Accept,GoodCRC,PS_RDY,GoodCRC", captured);
                // The trace uploaded counts its messages, as loaded by its path below.
                MultipartFormDataContent form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(File.ReadAllBytes(trace)), "WaveformFile", "capture.grltrace");
                (await client.PutAsync("api/Plot/PutWaveformFile", form)).EnsureSuccessStatusCode();
                Assert.Contains("\"SourceCap\":1,\"GoodCRC\":4", await client.GetStringAsync("api/Plot/GetPDMessageCount"));
                (await client.PutAsync("api/Plot/PutLoadWaveformFile", StandIn.Json(new JObject { ["FilePath"] = trace }.ToString()))).EnsureSuccessStatusCode();
                // Message counts keyed by declared name, of the loaded trace (and below of a live capture).
                Assert.Contains("\"SourceCap\":1,\"GoodCRC\":4", await client.GetStringAsync("api/Plot/GetPDMessageCount"));
                Assert.Equal(captured, types(await client.GetStringAsync("api/Plot/GetCCLinePackets?stopTime=1&lastPacketIndex=0")));
                Assert.Equal("[3]", await client.GetStringAsync("api/Plot/GetChannelList"));
                string plot = await client.GetStringAsync("api/Plot/GetPlotData?startTime=0&stopTime=1&numberOfSamples=10&channelNumber=3");
                Assert.DoesNotContain("\"displayDataChunk\":[]", plot);
                // The C2's trace loads back as the C2's type, whose LSADC stream a new capture plots.
                (await client.PutAsync("api/ConfigControl/PutConfigControllerStartCapture", StandIn.Json("{\"ISCheckedVbus\": true}"))).EnsureSuccessStatusCode();
                Assert.DoesNotContain("\"displayDataChunk\":[]", await StandIn.Polled(client, "api/Plot/GetPlotData?startTime=0&stopTime=1&numberOfSamples=10&channelNumber=3", "\"displayDataChunk\":[0"));
                // Its messages are counted live again, by declared name.
                (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/false", null)).EnsureSuccessStatusCode();
                (await client.PutAsync("api/ConfigControl/PutSimulateAttachDetach/true", null)).EnsureSuccessStatusCode();
                Assert.Contains("\"SourceCap\":", await StandIn.Polled(client, "api/Plot/GetPDMessageCount", "SourceCap"));
                // The plot's trace of the running capture holds its messages: uploaded, it counts them.
                string live = await StandIn.Polled(client, "api/Plot/GetPDMessageCount", "\"GoodCRC\":4");
                USB_PDModule.ModuleHelper.SavedTracePath = Path.GetFullPath(savedTraces);   // the route hands the trace on by its full path
                form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(await client.GetByteArrayAsync("api/Plot/GetSaveTraceFile")), "WaveformFile", "capture.grltrace");
                (await client.PutAsync("api/Plot/PutWaveformFile", form)).EnsureSuccessStatusCode();
                Assert.Equal(live, await client.GetStringAsync("api/Plot/GetPDMessageCount"));
                await client.GetStringAsync("api/ConfigControl/GetConfigControllerStopCapture");
            }
            finally
            {
                FWAppObj.FWHost.HostState = hostState;
                USB_PDModule.ModuleHelper.appMode = appMode;
                FWAppObj.FWHost.ApplicationType = appType;
                USB_PDModule.ModuleHelper.SavedTracePath = savedTraces;
                server.Stop();
            }
        }

        [Fact]
        public async Task UploadedTraceFileIsWhatThePlotShows()
        {
            // A trace of one LSADC channel (5) of 400 samples, written by the program's trace store.
            string signalFiles = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
            Directory.CreateDirectory(signalFiles);
            File.WriteAllBytes(Path.Combine(signalFiles, "mdata.gdat"), new byte[0]);
            File.WriteAllBytes(Path.Combine(signalFiles, "pktdata.gpkt"), new byte[0]);
            string dir = Path.Combine(Path.GetTempPath(), "plotroute");
            DataStore writer = new DataStore { TestApp = true };
            writer.AddRawData(5, Enumerable.Repeat((ushort)1000, 400).ToList(), 1000, 10);
            Assert.True(writer.SaveTrace(dir, "capture"));
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(File.ReadAllBytes(Path.Combine(dir, "capture.grltrace"))), "WaveformFile", "capture.grltrace");
            var mode = USB_PDModule.ModuleHelper.appMode;
            var appType = FWAppObj.FWHost.ApplicationType;
            (await client.PutAsync("api/Plot/PutWaveformFile", form)).EnsureSuccessStatusCode();
            USB_PDModule.ModuleHelper.appMode = mode;
            FWAppObj.FWHost.ApplicationType = appType;   // a loaded trace sets it
            Directory.Delete(dir, true);
            Assert.Equal("[5]", await client.GetStringAsync("api/Plot/GetChannelList"));
            // 400 samples 10 ns apart from 1 us: the trace ends at 5 us.
            Assert.Equal(5e-5, double.Parse(await client.GetStringAsync("api/Plot/GetWaveformStopTime"), CultureInfo.InvariantCulture), 9);
            string plot = await client.GetStringAsync("api/Plot/GetPlotData?startTime=0&stopTime=1&numberOfSamples=10&channelNumber=5");
            Assert.Contains("\"yaxisMax\":998", plot);   // raw 1000 less the store's offset 2
        }
    }
}
