/*
 * Groups a DP alternate mode device type, SOP DP capability and DPAM version. All three are set by
 * the constructor and stay publicly settable afterwards.
 */
using SelvaDex;

namespace USB_PDModule.DisplayPortTests
{
    public class DPApplicabilityModel
    {
        public DP_Alt_Mode_Device_Type DeviceType { get; set; }
        public SOP_DP_Capability DP_Capability { get; set; }
        public DPAM_Version DP_Version { get; set; }

        public DPApplicabilityModel(DP_Alt_Mode_Device_Type altModeDeviceType,
            SOP_DP_Capability dpCapability, DPAM_Version dpVersion)
        {
            DeviceType = altModeDeviceType;
            DP_Capability = dpCapability;
            DP_Version = dpVersion;
        }
    }
}
