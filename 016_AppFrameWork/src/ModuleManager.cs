using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// The host's module list and the module that is active; the active module's AppDataFolder is
    /// where temporary signal and report files go.
    /// </summary>
    public class ModuleManager
    {
        private readonly Host m_Host;

        public ModuleManager(Host hostReference)
        {
            m_Host = hostReference;
        }

        public IModule ActiveModule { get; set; }
    }

    /// <summary>
    /// One installed module (or sub-app) as a module manager lists it: its licence name, display name,
    /// assembly path and version, the licences it needs or may use, and its licence state once the
    /// licence manager has read it.
    /// </summary>
    public class ModuleInfo
    {
        public string AppLicenseName { get; set; }
        public string AppDisplayName { get; set; }
        public string ModulePath { get; set; }
        public string Version { get; set; }
        public bool IsEnabled { get; set; }
        public LicenseType License { get; set; } = LicenseType.EXPIRED;
        /// <summary>The created module instance, kept with its details.</summary>
        public object ModuleObj { get; set; }
        public List<List<string>> RequiredLicenses { get; } = new List<List<string>>();
        public List<string> OptionalLicenses { get; } = new List<string>();

        public ModuleInfo(string appLicenseName, string appDisplayName, string modulePath, string version, bool isEnabled)
        {
            AppLicenseName = appLicenseName;
            AppDisplayName = appDisplayName;
            ModulePath = modulePath;
            Version = version;
            IsEnabled = isEnabled;
        }

        public void AddRequireLicenses(List<List<string>> licenses)
        {
            if (licenses != null) RequiredLicenses.AddRange(licenses);
        }

        public void AddOptionalLicenses(List<string> licenses)
        {
            if (licenses != null) OptionalLicenses.AddRange(licenses);
        }
    }
}
