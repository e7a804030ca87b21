using System;
using System.IO;
using System.Reflection;

namespace BeltaRex.SysData
{
    /// <summary>
    /// FRAM reference sheets of each board revision. A sheet ships beside the program as
    /// FramSheets\&lt;name&gt;.csv, one row a line ("ID,startHex,byteCount,value,description,isAscii");
    /// it is handed on with its rows separated by '|', as FramData.Decodethesheet reads a string.
    /// A sheet that is not there gives an empty string, so nothing is written or decoded from it.
    /// </summary>
    public class FramSheet
    {
        static string Read(string name)
        {
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FramSheets", name + ".csv");
            return File.Exists(file) ? string.Join("|", File.ReadAllLines(file)) : "";
        }

        public string GetUpdateC2Rev2() { return Read("C2Rev2"); }
        public string GetUpdateC2Rev3() { return Read("C2Rev3"); }
        public string GetUpdateC2Rev4() { return Read("C2Rev4"); }
        public string GetUpdateC2Rev5() { return Read("C2Rev5"); }
        public string GetUpdateC2Rev6and7() { return Read("C2Rev6and7"); }
        public string GetUpdateC2Rev8() { return Read("C2Rev8"); }
        public string GetUpdateC2Rev9() { return Read("C2Rev9"); }
        public string GetENDOfFram() { return Read("EndOfFram"); }
    }
}
