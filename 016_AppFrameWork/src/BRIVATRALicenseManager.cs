using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Holds the licence of every installed module and answers whether a module may run. Each
    /// licence is read and validated by AppLicense; no licence found means the module is refused.
    /// </summary>
    public class BRIVATRALicenseManager
    {
        public List<AppLicense> AppLicenseList { get; private set; } = new List<AppLicense>();

        /// <summary>
        /// Reads the licence of each module in the list.
        /// </summary>
        public void Initialize(ref List<ModuleInfo> modules)
        {
            AppLicenseList = new List<AppLicense>();
            foreach (ModuleInfo module in modules)
                AppLicenseList.Add(new AppLicense("", module.AppLicenseName));
        }

        /// <summary>
        /// Licence state of the named module as the LicenseType value when its licence validates,
        /// LicenseType.EXPIRED when it does not, and -1 when the module has no licence entry.
        /// </summary>
        public int GetLicenseStatus(string appName)
        {
            foreach (AppLicense license in AppLicenseList)
            {
                if (license.AppLicenseName.Trim() == (appName ?? "").Trim())
                    return license.ValidateLicense() ? (int)license.License : (int)LicenseType.EXPIRED;
            }
            return -1;
        }

        public static string GetLicenseTypeString(LicenseType license)
        {
            return EnumHelper.GetEnumDescription(license);
        }
    }

    /// <summary>
    /// The host's licence validator; the licence checks themselves are made by AppLicense.
    /// </summary>
    public class LicenseValidator
    {
    }
}
