/*
 * Holds per-port setup choices as strings plus a compliance flag; every string starts empty.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class PortConfiguration
    {
        //port 1
        public string CableTypePort;
        // port 2
        public string DeviceTypeInputPort;
        public string UutDeviceTypePort;
        //port 3
        public string VifFileNamePort;
        public string VifFileName;
        //port4
        public bool IsComplianceMode;

        public PortConfiguration()
        {
            DeviceTypeInputPort = "";
            VifFileNamePort = "";
            VifFileName="";
            // Compliance mode is on by default, so a caller must set it false explicitly to leave
            // it.
            IsComplianceMode = true;
            CableTypePort = "";
            UutDeviceTypePort = "";

        }
    }
}
