/*
 * Holds two shared static error message strings, for a vendor info file or GetCaps info that is
 * incorrect or not loaded.
 */
namespace USB_PDModule.QCTestCases
{
    public class CTS_Error_Description
    {
        public static string VIF_NOT_LOADED_OR_INCORRECT = "Vendor info file was incorrect or not loaded";
        public static string GETCAPS_NOT_LOADED_OR_INCORRECT = "GetCaps info was incorrect or not loaded";
    }
}
