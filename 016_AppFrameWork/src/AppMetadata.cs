/*
 * Holds the application configuration that Newtonsoft.Json reads from JSON. AppMetadata pairs the
 * selected ApplicationMode with a dictionary of AppDetail entries keyed by AppType. Each AppDetail
 * carries version strings, a port number, folder paths, a display name, a read mode, a build mode
 * and license fields. The JsonProperty attributes fix the JSON key used for each property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Represents the metadata for an application
    /// </summary>
    public class AppMetadata
    {
        [JsonProperty("ApplicationMode")]
        public AppType ApplicationMode { get; set; }

        /// <summary>
        /// Keys are AppType values, read from the property names of the JSON object.
        /// </summary>
        [JsonProperty("ApplicationData")]
        public Dictionary<AppType, AppDetail> ApplicationData { get; set; }
    }

    /// <summary>
    /// Represents the details of an application
    /// </summary>
    public class AppDetail
    {
        /// <summary>
        /// Stored under the JSON key "FWversion", whose casing differs from the property name.
        /// </summary>
        [JsonProperty("FWversion")]
        public string FWVersion { get; set; }

        [JsonProperty("UIVersion")]
        public string UIVersion { get; set; }

        [JsonProperty("ELoadVersion")]
        public string ELoadVersion { get; set; }

        [JsonProperty("PPSVersion")]
        public string PPSVersion { get; set; }

        [JsonProperty("pcXVersion")]
        public string pcXVersion { get; set; }

        [JsonProperty("SWVersion")]
        public string SWVersion { get; set; }

        [JsonProperty("AppPortNumber")]
        public int AppPortNumber { get; set; }

        [JsonProperty("AppDataFolder")]
        public string AppDataFolder { get; set; }

        [JsonProperty("AppDisplayName")]
        public string AppDisplayName { get; set; }

        [JsonProperty("TempReportPath")]
        public string TempReportPath { get; set; }

        [JsonProperty("AppReadmode")]
        public AppRegReadMode AppReadmode { get; set; }

        [JsonProperty("BuildMode")]
        public BuildMode BuildMode { get; set; }

        [JsonProperty("AppNameLicense")]
        public string AppNameLicense { get; set; }

        [JsonProperty("AppLicenseVersion")]
        public string AppLicenseVersion { get; set; }
    }
}
