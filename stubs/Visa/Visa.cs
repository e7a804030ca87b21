// Stands in for VISA (Ivi.Visa.Interop and the visa32/visa64 wrappers over the native VISA library, not available here):
// one plain instrument, "USB0::0x0957::0x0001::STAND-IN::INSTR", that answers "*IDN?" and echoes the last command it was sent.
using System;
using System.Collections.Generic;
using System.Text;

namespace Ivi.Visa.Interop
{
    public enum AccessMode { NO_LOCK = 0, EXCLUSIVE_LOCK = 1, SHARED_LOCK = 2, LOAD_CONFIG = 4 }

    /// <summary>The instrument behind the stand-in: its resource name, identity and the commands it received.</summary>
    public static class VisaStandIn
    {
        public const string ResourceName = "USB0::0x0957::0x0001::STAND-IN::INSTR";
        public static string Identity = "VISA STAND-IN,MODEL 0,0,1.0";
        public static readonly List<string> Received = new List<string>();
        internal static string Pending = "";

        internal static void Write(string command)
        {
            command = command.TrimEnd('\r', '\n');
            lock (Received) Received.Add(command);
            if (command.EndsWith("?"))
                Pending = (command.Equals("*IDN?", StringComparison.OrdinalIgnoreCase) ? Identity : "0") + "\n";
        }
    }
}

/// <summary>The 32-bit VISA wrapper.</summary>
public static class visa32
{
    public const int VI_SUCCESS = 0;
    public const int VI_ERROR_RSRC_NFOUND = unchecked((int)0xBFFF0011);
    public const int VI_ERROR_TMO = unchecked((int)0xBFFF0015);
    public const short VI_TRUE = 1;
    public const short VI_FALSE = 0;
    public const int VI_ATTR_TMO_VALUE = 0x3FFF001A;
    public const int VI_ATTR_TERMCHAR = 0x3FFF0018;
    public const int VI_ATTR_TERMCHAR_EN = 0x3FFF0038;
    public const int VI_ATTR_SEND_END_EN = 0x3FFF0016;
    static int s_NextSession = 1;
    static readonly Dictionary<int, int> s_Attributes = new Dictionary<int, int> { { VI_ATTR_TERMCHAR, '\n' } };

    public static int viOpenDefaultRM(out int sesn) { sesn = s_NextSession++; return VI_SUCCESS; }
    public static int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi)
    {
        vi = 0;
        if (!string.Equals(viDesc, Ivi.Visa.Interop.VisaStandIn.ResourceName, StringComparison.OrdinalIgnoreCase)) return VI_ERROR_RSRC_NFOUND;
        vi = s_NextSession++;
        return VI_SUCCESS;
    }
    public static int viClose(int vi) { return VI_SUCCESS; }
    public static int viClear(int vi) { Ivi.Visa.Interop.VisaStandIn.Pending = ""; return VI_SUCCESS; }
    public static int viSetAttribute(int vi, int attrName, int attrValue) { s_Attributes[attrName] = attrValue; return VI_SUCCESS; }
    public static int viGetAttribute(int vi, int attrName, out byte attrValue)
    {
        int v; s_Attributes.TryGetValue(attrName, out v); attrValue = (byte)v; return VI_SUCCESS;
    }
    public static int viWrite(int vi, byte[] buffer, int count, out int retCount)
    {
        Ivi.Visa.Interop.VisaStandIn.Write(Encoding.ASCII.GetString(buffer, 0, count));
        retCount = count;
        return VI_SUCCESS;
    }
    public static int viRead(int vi, byte[] buffer, int count, out int retCount)
    {
        string p = Ivi.Visa.Interop.VisaStandIn.Pending;
        Ivi.Visa.Interop.VisaStandIn.Pending = "";
        retCount = Math.Min(count, p.Length);
        Encoding.ASCII.GetBytes(p, 0, retCount, buffer, 0);
        return retCount > 0 ? VI_SUCCESS : VI_ERROR_TMO;
    }
    public static int viFindRsrc(int sesn, string expr, out int vi, out int retCount, StringBuilder desc)
    {
        vi = s_NextSession++; retCount = 1; desc.Clear().Append(Ivi.Visa.Interop.VisaStandIn.ResourceName); return VI_SUCCESS;
    }
    public static int viFindNext(int findList, StringBuilder desc) { desc.Clear(); return VI_ERROR_RSRC_NFOUND; }
}

/// <summary>The 64-bit VISA wrapper: the same calls.</summary>
public static class visa64
{
    public const int VI_SUCCESS = visa32.VI_SUCCESS;
    public const short VI_TRUE = visa32.VI_TRUE, VI_FALSE = visa32.VI_FALSE;
    public const int VI_ATTR_TMO_VALUE = visa32.VI_ATTR_TMO_VALUE, VI_ATTR_TERMCHAR = visa32.VI_ATTR_TERMCHAR, VI_ATTR_TERMCHAR_EN = visa32.VI_ATTR_TERMCHAR_EN, VI_ATTR_SEND_END_EN = visa32.VI_ATTR_SEND_END_EN;
    public static int viOpenDefaultRM(out int sesn) { return visa32.viOpenDefaultRM(out sesn); }
    public static int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi) { return visa32.viOpen(sesn, viDesc, mode, timeout, out vi); }
    public static int viClose(int vi) { return visa32.viClose(vi); }
    public static int viClear(int vi) { return visa32.viClear(vi); }
    public static int viSetAttribute(int vi, int attrName, int attrValue) { return visa32.viSetAttribute(vi, attrName, attrValue); }
    public static int viGetAttribute(int vi, int attrName, out byte attrValue) { return visa32.viGetAttribute(vi, attrName, out attrValue); }
    public static int viWrite(int vi, byte[] buffer, int count, out int retCount) { return visa32.viWrite(vi, buffer, count, out retCount); }
    public static int viRead(int vi, byte[] buffer, int count, out int retCount) { return visa32.viRead(vi, buffer, count, out retCount); }
    public static int viFindRsrc(int sesn, string expr, out int vi, out int retCount, System.Text.StringBuilder desc) { return visa32.viFindRsrc(sesn, expr, out vi, out retCount, desc); }
    public static int viFindNext(int findList, System.Text.StringBuilder desc) { return visa32.viFindNext(findList, desc); }
}
