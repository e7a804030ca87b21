using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AppFrameWork;
using C2Tester;
using IxneRio;
using Newtonsoft.Json.Linq;
using USB_PDModule;
using Xunit;

namespace C2BrowserApp.Tests
{
    /// <summary>The browser's side of the message boxes: answers each prompt (not spinners) while a route runs.</summary>
    static class Prompts
    {
        public static async Task<List<string>> AnswerWhile(HttpClient client, Task route, Func<string, string> answer)
        {
            List<string> seen = new List<string>();
            int last = -1;
            while (!route.IsCompleted)
            {
                JObject m = JObject.Parse(await client.GetStringAsync("api/App/GetMessageBox"));
                int index = (int)m.GetValue("index", StringComparison.OrdinalIgnoreCase);
                if ((bool)m.GetValue("isValid", StringComparison.OrdinalIgnoreCase) && index != last
                    && (int)m.GetValue("spinnerId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    last = index;
                    string text = m.GetValue("title", StringComparison.OrdinalIgnoreCase) + ": " + m.GetValue("message", StringComparison.OrdinalIgnoreCase);
                    seen.Add(text);
                    await client.PutAsync("api/App/PutMessageBoxResponse", StandIn.Json("{\"ResponseButton\": \"" + answer(text) + "\"}"));
                }
                await Task.Delay(200);
            }
            await route;
            return seen;
        }
    }

    [Collection("Program")]
    public class FirmwareUpdateRoutesTests
    {
        readonly HttpClient client;
        public FirmwareUpdateRoutesTests(ProgramFixture program) { client = program.Client; }

        static string Answer(string prompt)
        {
            return prompt.StartsWith("BaseBoard update") ? "Yes" : prompt.StartsWith("pcX update") ? "No" : "OK";
        }

        async Task<List<string>> UpdateVdpwrSystem()
        {
            TesterServer tester = StandIn.Start(new TesterState());
            AppRegReadMode mode = FWAppObj.FWHost.AppReadmode;
            FWAppObj.FWHost.AppReadmode = AppRegReadMode.V_DPWR;
            ModuleHelper.FWversionObt = ModuleHelper.pcXFWVersionObt = "";   // versions as read from a tester that reports none
            try
            {
                return await Prompts.AnswerWhile(client, client.GetAsync("api/App/GetUpdateSystemFirmware"), Answer);
            }
            finally
            {
                FWAppObj.FWHost.AppReadmode = mode;
                tester.Stop();
            }
        }

        [Fact]
        public async Task VdpwrSystemUpdateUploadsTheListedFirmwareToTheTester()
        {
            FtpServer ftp = new FtpServer(0);
            ftp.Start();
            BrivatraC2Controller.FtpPort = ftp.Port;
            // the files Resource\VDPWR Resource\FWUpdateFields.json (shipped beside the program) lists
            string boot = Path.Combine(ModuleHelper.FW_Location(), "BOOT.BIN"), image = Path.Combine(ModuleHelper.FW_Location(), "image.ub");
            Directory.CreateDirectory(Path.GetDirectoryName(boot));
            File.WriteAllBytes(boot, new byte[] { 1, 2, 3, 250 });
            File.WriteAllBytes(image, new byte[] { 9, 8 });
            try
            {
                await UpdateVdpwrSystem();
                Assert.Equal(new byte[] { 1, 2, 3, 250 }, ftp.Files["/BOOT.BIN"]);
                Assert.Equal(new byte[] { 9, 8 }, ftp.Files["/image.ub"]);
            }
            finally
            {
                File.Delete(boot);
                File.Delete(image);
                ftp.Stop();
            }
        }

        [Fact]
        public async Task SystemUpdateWritesThePpsAndEloadImagesThroughTheBootLoader()
        {
            TesterState state = new TesterState();
            TesterServer tester = StandIn.Start(state);
            ModuleHelper.PPSFWVersionObt = ModuleHelper.EloadversionObt = ModuleHelper.FWversionObt = "";   // versions other than the expected ones
            string folder = FWAppObj.FWHost.AppDataFolder + @"C2EPR_FWupdate\";
            byte[] pps = new byte[300], eload = new byte[640];
            for (int i = 0; i < eload.Length; i++) eload[i] = (byte)(i * 7);
            for (int i = 0; i < pps.Length; i++) pps[i] = (byte)(255 - i);
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "_PPS.txt", string.Join(" ", pps.Select(b => b.ToString("X2"))));
            File.WriteAllText(folder + "_Eload.txt", string.Join("\r\n", eload.Select(b => b.ToString("X2"))));
            AppType type = FWAppObj.FWHost.ApplicationType;
            FWAppObj.FWHost.ApplicationType = AppType.C2;   // a trace loaded before sets the trace's type
            try
            {
                List<string> prompts = await Prompts.AnswerWhile(client, client.GetAsync("api/App/GetUpdateSystemFirmware"), p => "OK");
                // Each image goes through its boot loader side (boot mode, erase, 256-byte chunks) once the
                // boot loader version ("3_1") passes the check.
                Assert.Equal(pps, state.FirmwareImages[(byte)Firmware_Selection.PPS]);
                Assert.Equal(eload, state.FirmwareImages[(byte)Firmware_Selection.Eload]);
                Assert.DoesNotContain(prompts, p => p.Contains("PPS firmware update failed") || p.Contains("Eload firmware update failed"));
                // The base board's image goes on the tester's SD card, a removable drive this PC does not see.
                Assert.Contains(prompts, p => p.Contains("Unable to access the C2 controller"));
            }
            finally
            {
                FWAppObj.FWHost.ApplicationType = type;
                Directory.Delete(folder, true);
                tester.Stop();
            }
        }
    }
}
