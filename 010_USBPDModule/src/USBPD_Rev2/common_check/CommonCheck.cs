/*
 * Abstract base that adds nothing to CommonValidation beyond passing both helpers to its
 * constructor.
 */
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    public abstract class CommonCheck:CommonValidation
    {
        public CommonCheck(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
        }
    }
}
