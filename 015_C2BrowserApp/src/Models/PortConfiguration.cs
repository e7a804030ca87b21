/*
 * Carries port-level setup choices as strings (cable type, device types, VIF file names) plus a
 * compliance flag; the constructor clears every string and turns compliance mode on.
 */
namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    public class PortConfiguration
    {
        public string CableTypePort;
        public string DeviceTypeInputPort;

        public string UutDeviceTypePort;

        public string VifFileNamePort;

        public string VifFileName;
        /// <summary>
        /// Defaults to true, unlike the string fields, which all start empty.
        /// </summary>
        public bool IsComplianceMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="PortConfiguration"/> class.
        /// </summary>
        public PortConfiguration()
        {
            DeviceTypeInputPort = "";
            VifFileNamePort = "";
            VifFileName = "";
            IsComplianceMode = true;
            CableTypePort = "";
            UutDeviceTypePort = "";
        }

    }
#pragma warning restore CS1591
}
