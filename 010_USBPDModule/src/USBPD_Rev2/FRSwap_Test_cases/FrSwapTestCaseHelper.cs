/*
 * Declares an empty helper class with no fields and only a parameterless constructor that does
 * nothing.
 */
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using USB_PDModule.USBPD_Rev2.Model;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    class FrSwapTestCaseHelper
    {
        public FrSwapTestCaseHelper()
        {

        }
    }
}
