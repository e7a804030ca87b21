using System;
using System.Collections.Generic;
using System.IO;
using AppFrameWork;

namespace SelvaDex
{
    /// <summary>
    /// Helpers the C2 capture decoders share: bit reversal, timestamp scale, time texts and the
    /// protocol log.
    /// </summary>
    public static class HelperC2Lib
    {
        /// <summary>
        /// Seconds per tester timestamp tick (10 ns).
        /// </summary>
        public static double TimeStampMultiplier = 10E-09;

        /// <summary>
        /// Reverses the order of the lowest bitCount bits, e.g. 0b0001 over 4 bits gives 0b1000.
        /// </summary>
        public static uint ReverseNumber(uint value, int bitCount)
        {
            uint ret = 0;
            for (int i = 0; i < bitCount; i++)
            {
                ret = (ret << 1) | ((value >> i) & 1);
            }
            return ret;
        }

        /// <summary>
        /// Time text with an engineering prefix and "S", e.g. 1500 in Units.MICRO gives "1.500 mS".
        /// </summary>
        public static string FormatTime(double value, Units inUnits)
        {
            double v = value * UnitScale(inUnits);
            string sign = v < 0 ? "-" : "";
            v = Math.Abs(v);
            string[] prefixes = { " f", " p", " n", " µ", " m", " ", " K", " M", " G" };
            int idx = 5;
            while (v != 0 && v < 1 && idx > 0) { v *= 1000; idx--; }
            while (v >= 1000 && idx < prefixes.Length - 1) { v /= 1000; idx++; }
            return sign + v.ToString("0.000") + prefixes[idx] + "S";
        }

        private static double UnitScale(Units inUnits)
        {
            switch (inUnits)
            {
                case Units.GIGA: return 1e9;
                case Units.MEGA: return 1e6;
                case Units.KILO: return 1e3;
                case Units.MILLI: return 1e-3;
                case Units.MICRO: return 1e-6;
                case Units.NANO: return 1e-9;
                case Units.PICO: return 1e-12;
                case Units.FEMTO: return 1e-15;
                default: return 1;
            }
        }

        /// <summary>
        /// Test condition carried by a group command packet; a value that names no condition
        /// leaves the one passed in.
        /// </summary>
        public static PDM_TestConditions Get_TestConditioneEunums(uint value, PDM_TestConditions current)
        {
            return Enum.IsDefined(typeof(PDM_TestConditions), (int)value) ? (PDM_TestConditions)(int)value : current;
        }

        /// <summary>
        /// Appends the messages, one line each, to ProtLog.log in the application data folder.
        /// </summary>
        public static void LogProtocolData(string str, List<PDMessage> list, bool append = true)
        {
            try
            {
                using (StreamWriter stwriter = new StreamWriter(Path.Combine(FWAppObj.FWHost.AppDataFolder, "ProtLog.log"), append))
                {
                    if (str != "")
                    {
                        stwriter.WriteLine(str);
                        stwriter.WriteLine("#########################################################################################");
                    }
                    if (list == null)
                        return;
                    for (int i = 0; i < list.Count; i++)
                    {
                        string strPDO = "";
                        foreach (byte b in list[i].PdoByteList)
                            strPDO += "0x" + b.ToString("X2") + "-";
                        stwriter.WriteLine(string.Join(",", (i + 1).ToString().PadRight(5), list[i].sopType.DeclaredName().PadRight(10),
                            (list[i].msgDataRole.DeclaredName() + "/" + list[i].msgPwrRole.DeclaredName()).PadRight(20), list[i].msgID.ToString().PadRight(4),
                            list[i].msgType.DeclaredName().PadRight(20), FormatTime(list[i].dStartTime, Units.BASE_UNIT),
                            FormatTime(list[i].dStopTime, Units.BASE_UNIT), list[i].MsgDesc.PadRight(20),
                            ("0x" + list[i].Header.ToString("X4")).PadRight(10), strPDO.PadRight(30)));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "HelperC2Lib : LogProtocolData() -> ", ex);
            }
        }
    }
}
