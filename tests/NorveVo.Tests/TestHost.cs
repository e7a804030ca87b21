using System;
using System.IO;
using AppFrameWork;

namespace NorveVo.Tests
{
    static class TestHost
    {
        /// <summary>
        /// The program's host, made once, with a fresh temporary application data folder (SignalFiles in it) per call.
        /// </summary>
        public static string Init()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norvevo_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir + "SignalFiles" + Path.DirectorySeparatorChar + "Temp");
            if (FWAppObj.FWHost == null)
            {
                // The host opens its debug log under C:\BRIVATRA\<app>\AppData, which here resolves below the working folder.
                Directory.CreateDirectory(Path.Combine(dir, "C:", "BRIVATRA", "C2BrowserApp", "AppData"));
                Directory.SetCurrentDirectory(dir);
                FWAppObj.FWHost = new Host();
            }
            FWAppObj.FWHost.AppDataFolder = dir;
            return dir;
        }
    }
}
