/*
 * Declares an internal class with no state or behavior beyond an empty constructor.
 */
namespace USB_PDModule.DP_AUX_Decode
{
    internal class PDAltModeState
    {
        public PDAltModeState()
        {
        }
    }
}
