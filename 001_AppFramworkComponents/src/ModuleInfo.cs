using AppFrameWork;
using System.Collections.Generic;

namespace AppFramworkComponents
{
    /// <summary>
    /// One installed module (or sub-app) as the module manager lists it: its licence name, display name,
    /// assembly path and version, the licences it needs or may use, and its licence state once the
    /// licence manager has read it.
    /// </summary>
    public class ModuleInfo
    {
        public string AppLicenseName;
        public string AppDisplayName;
        public string ModulePath;
        public string Version;
        public bool IsFrameworkModule;
        public LicenseType License = LicenseType.EXPIRED;
        /// <summary>The created module instance (an ICompModule), kept with its details.</summary>
        public object ModuleObj;
        public List<List<string>> RequiredLicenses = new List<List<string>>();
        public List<string> OptionalLicenses = new List<string>();

        public ModuleInfo(string appLicenseName, string appDisplayName, string modulePath, string version, bool isFrameworkModule)
        {
            AppLicenseName = appLicenseName;
            AppDisplayName = appDisplayName;
            ModulePath = modulePath;
            Version = version;
            IsFrameworkModule = isFrameworkModule;
        }

        public void AddRequireLicenses(List<List<string>> licenses)
        {
            if (licenses != null)
                RequiredLicenses.AddRange(licenses);
        }

        public void AddOptionalLicenses(List<string> licenses)
        {
            if (licenses != null)
                OptionalLicenses.AddRange(licenses);
        }
    }
}
