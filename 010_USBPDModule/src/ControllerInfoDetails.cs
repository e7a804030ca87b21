/*
 * Holds one parameter name, its value and a mismatch flag, all set together by the constructor.
 */
namespace USB_PDModule
{
    public class ControllerInfoDetails
    {
        public string param = "";
        public string value = "";
        public bool isMismatch = false;
        public ControllerInfoDetails(string Param, string Value, bool IsMismatch = false)
        {
            param = Param;
            value = Value;
            isMismatch = IsMismatch;
        }
    }
}
