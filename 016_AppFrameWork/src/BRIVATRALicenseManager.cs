using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace AppFrameWork
{
    /// <summary>
    /// Keeps one AppLicense per licensed module and the licence names each module needs; the licence state
    /// itself is read, checked and updated by AppLicense. No licence found means the module is refused.
    /// </summary>
    public class BRIVATRALicenseManager
    {
        List<AppLicense> m_AppLicenseList = new List<AppLicense>();

        public List<AppLicense> AppLicenseList
        {
            get { return m_AppLicenseList; }
        }

        /// <summary>
        /// Reads the licence of every module and of every licence name the modules require or may use,
        /// and writes each module's own licence state into its ModuleInfo.
        /// </summary>
        public void Initialize(ref List<ModuleInfo> modules)
        {
            if (modules == null)
                return;
            string systemID = GetSystemID();
            foreach (ModuleInfo module in modules)
            {
                List<string> names = new List<string> { module.AppLicenseName };
                foreach (List<string> group in module.RequiredLicenses)
                    names.AddRange(group);
                names.AddRange(module.OptionalLicenses);
                foreach (string name in names)
                {
                    if (string.IsNullOrEmpty(name) || FindLicense(name) != null)
                        continue;
                    m_AppLicenseList.Add(new AppLicense(systemID, name));
                }
                AppLicense own = FindLicense(module.AppLicenseName);
                if (own != null)
                    module.License = own.License;
            }
        }

        AppLicense FindLicense(string appLicenseName)
        {
            return m_AppLicenseList.Find(l => l.AppLicenseName.Trim() == (appLicenseName ?? "").Trim());
        }

        /// <summary>
        /// Licence state of the named module as the LicenseType value when its licence validates,
        /// LicenseType.EXPIRED when it does not, and -1 when the module has no licence entry.
        /// </summary>
        public int GetLicenseStatus(string appName)
        {
            AppLicense license = FindLicense(appName);
            if (license == null)
                return -1;
            return license.ValidateLicense() ? (int)license.License : (int)LicenseType.EXPIRED;
        }

        /// <summary>Hands the activation key to every licence; each one takes only a key made for it.</summary>
        public string ActivateLicense(string activationKey)
        {
            StringBuilder sb = new StringBuilder();
            foreach (AppLicense lic in m_AppLicenseList)
            {
                try
                {
                    sb.AppendLine(lic.ActivateLicense(activationKey));
                }
                catch (Exception)
                {
                    sb.AppendLine(lic.AppDisplayName + " : Invalid License");
                }
            }
            return sb.ToString().Trim();
        }

        /// <summary>Identity of this system: the processor id, or the machine name where it cannot be read.</summary>
        public string GetSystemID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        object id = mo["ProcessorId"];
                        if (id != null)
                            return id.ToString().Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            return Environment.MachineName;
        }

        /// <summary>The system id in the short form a licence request quotes: MD5, as four groups of hex digits.</summary>
        public string GetSystemKey()
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(GetSystemID()));
            string hex = BitConverter.ToString(hash, 0, 8).Replace("-", "");
            return hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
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
