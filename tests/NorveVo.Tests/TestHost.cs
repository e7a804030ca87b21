using System;
using System.IO;
using AppFrameWork;

namespace NorveVo.Tests
{
    static class TestHost
    {
        /// <summary>
        /// A host whose application data folder is a fresh temporary folder with SignalFiles in it.
        /// </summary>
        public static string Init()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norvevo_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir + "SignalFiles");
            Directory.CreateDirectory(dir + "SignalFiles" + Path.DirectorySeparatorChar + "Temp");
            if (FWAppObj.FWHost == null)
                FWAppObj.FWHost = new Host();
            FWAppObj.FWHost.AppDataFolder = dir;
            return dir;
        }
    }
}
