/*
 * Describes one licensed module: its name, its status, the days left on a temporary license and
 * the device types the secondary license covers.
 */
using System.Collections.Generic;
using System.Web;
using SelvaDex;

namespace C2BrowserApp.Models
{
    public class LicenseInfo
    {
        public string ModuleName;
        public string ModuleStatus;
        public int RemainingDays_TempLicense;
        public List<USBPDDeviceType> SecondaryLicenseApplicableDUT;

        public LicenseInfo(string moduleName, string moduleStatus, int tempLicenseRemainDays, List<USBPDDeviceType> secondaryApplicableDUT)
        {
            ModuleName = moduleName;
            ModuleStatus = moduleStatus;
            RemainingDays_TempLicense = tempLicenseRemainDays;
            // The list reference is stored as given, not copied, so a null argument stays null.
            SecondaryLicenseApplicableDUT = secondaryApplicableDUT;
        }
    }
}
