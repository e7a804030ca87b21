using System;
using System.IO;
using AppFrameWork;
using Xunit;

// One host for the whole program: the tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorveVo.Tests
{
    static class TestHost
    {
        /// <summary>
        /// The program's host, made once from its appconfiguration.bin with the data root under the working folder,
        /// and a fresh temporary application data folder (SignalFiles and AppData in it) per call.
        /// </summary>
        public static string Init()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norvevo_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir + "SignalFiles" + Path.DirectorySeparatorChar + "Temp");
            Directory.CreateDirectory(dir + "AppData");
            if (FWAppObj.FWHost == null)
            {
                Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
                FWAppObj.FWHost = new Host();
            }
            FWAppObj.FWHost.AppDataFolder = dir;
            return dir;
        }
    }
}
