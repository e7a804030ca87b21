namespace C2BrowserApp.Models
{
    using System;
    using System.Collections.Generic;

    using SelvaDex;

#pragma warning disable CS1591

    /// <summary>
    /// license info model
    /// </summary>
    public class LicenseInfo
    {
        /// <summary>
        /// moduleName
        /// </summary>
        public string ModuleName;

        /// <summary>
        /// moduleStatus
        /// </summary>
        public string ModuleStatus;

        /// <summary>
        /// tempLicenseRemainDays
        /// </summary>
        public int RemainingDays_TempLicense;

        /// <summary>
        /// Index value.
        /// This index value in C2 App is not allowing to switch between dropdowns until the initial configuration is done.
        /// </summary>
        public int ModuleStatusIndex;

        /// <summary>
        /// items to allow the initial config in C2
        /// </summary>
        public List<USBPDDeviceType> SecondaryLicenseApplicableDUT;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseInfo"/> class.
        /// </summary>
        /// <param name="moduleName">moduleName</param>
        /// <param name="moduleStatus">moduleStatus</param>
        /// <param name="tempLicenseRemainDays">tempLicenseRemainDays</param>
        public LicenseInfo(string moduleName,string moduleStatus,int tempLicenseRemainDays,List<USBPDDeviceType> secondaryApplicableDUT,int moduleStatusIndex)
        {
            // The list reference is stored as given, not copied, and may be null.
            // ModuleStatusIndex controls when the dropdowns may be switched.
            this.ModuleName = moduleName;
            this.ModuleStatus = moduleStatus;
            this.RemainingDays_TempLicense = tempLicenseRemainDays;
            this.SecondaryLicenseApplicableDUT = secondaryApplicableDUT;
            this.ModuleStatusIndex = moduleStatusIndex;
        }

    }
#pragma warning restore CS1591
}
