// Stand-in for the VISA C library bindings (visa32.dll / visa64.dll P/Invoke classes visa32 and visa64):
// no VISA instruments are present, so the resource manager opens and finds nothing, and every
// instrument call returns VI_ERROR_RSRC_NFOUND.
using System.Text;

public static class visa32
{
    public const int VI_SUCCESS = 0;
    public const int VI_ERROR_RSRC_NFOUND = unchecked((int)0xBFFF0011);
    public const short VI_TRUE = 1;
    public const short VI_FALSE = 0;
    public const int VI_ATTR_TMO_VALUE = 0x3FFF001A;
    public const int VI_ATTR_TERMCHAR = 0x3FFF0018;
    public const int VI_ATTR_TERMCHAR_EN = 0x3FFF0038;
    public const int VI_ATTR_SEND_END_EN = 0x3FFF0016;

    public static int viOpenDefaultRM(out int sesn) { sesn = 1; return VI_SUCCESS; }
    public static int viFindRsrc(int sesn, string expr, out int findList, out int retCount, StringBuilder desc) { findList = 0; retCount = 0; return VI_ERROR_RSRC_NFOUND; }
    public static int viFindNext(int findList, StringBuilder desc) { return VI_ERROR_RSRC_NFOUND; }
    public static int viOpen(int sesn, string rsrcName, int accessMode, int timeout, out int vi) { vi = 0; return VI_ERROR_RSRC_NFOUND; }
    public static int viClose(int vi) { return VI_SUCCESS; }
    public static int viClear(int vi) { return VI_ERROR_RSRC_NFOUND; }
    public static int viSetAttribute(int vi, int attrName, int attrValue) { return VI_ERROR_RSRC_NFOUND; }
    public static int viGetAttribute(int vi, int attrName, out byte attrValue) { attrValue = 0; return VI_ERROR_RSRC_NFOUND; }
    public static int viWrite(int vi, byte[] buffer, int count, out int retCount) { retCount = 0; return VI_ERROR_RSRC_NFOUND; }
    public static int viRead(int vi, byte[] buffer, int count, out int retCount) { retCount = 0; return VI_ERROR_RSRC_NFOUND; }
}

/// <summary>The 64-bit binding: the same stand-in calls.</summary>
public static class visa64
{
    public const short VI_TRUE = visa32.VI_TRUE;
    public const short VI_FALSE = visa32.VI_FALSE;
    public const int VI_ATTR_TMO_VALUE = visa32.VI_ATTR_TMO_VALUE;
    public const int VI_ATTR_TERMCHAR = visa32.VI_ATTR_TERMCHAR;
    public const int VI_ATTR_TERMCHAR_EN = visa32.VI_ATTR_TERMCHAR_EN;
    public const int VI_ATTR_SEND_END_EN = visa32.VI_ATTR_SEND_END_EN;

    public static int viOpenDefaultRM(out int sesn) { return visa32.viOpenDefaultRM(out sesn); }
    public static int viOpen(int sesn, string rsrcName, int accessMode, int timeout, out int vi) { return visa32.viOpen(sesn, rsrcName, accessMode, timeout, out vi); }
    public static int viClose(int vi) { return visa32.viClose(vi); }
    public static int viClear(int vi) { return visa32.viClear(vi); }
    public static int viSetAttribute(int vi, int attrName, int attrValue) { return visa32.viSetAttribute(vi, attrName, attrValue); }
    public static int viGetAttribute(int vi, int attrName, out byte attrValue) { return visa32.viGetAttribute(vi, attrName, out attrValue); }
    public static int viWrite(int vi, byte[] buffer, int count, out int retCount) { return visa32.viWrite(vi, buffer, count, out retCount); }
    public static int viRead(int vi, byte[] buffer, int count, out int retCount) { return visa32.viRead(vi, buffer, count, out retCount); }
}
