namespace SelvaDex
{
    /// <summary>
    /// Members carry implicit values 0 to 5, so reordering changes stored numbers.
    /// </summary>
    public enum DP_Signaling_Rate_Support
    {
        HBR3_Supported,
        UHBR10_Supported,
        UHBR13_5_Supported,
        UHBR20_Supported,
        Reserved,
        /// <summary>
        /// None is last, so a default value of zero means HBR3, not None.
        /// </summary>
        None,
        // Names the callers use: aliases of the members above, and new members.
        DP_HBR = 6,
        DP_HBR2 = 7,
        DP_HBR3 = HBR3_Supported,
        NoPreference = 9,
    }

    public enum SOP_DP_Alt_Mode_Version
    {
        DPAM_Version_2_0_or_earlier,
        DPAM_Version_2_1_or_higher,
        None,
        // Names the callers use: aliases of the members above, and new members.
        VERSION_2_0 = 3,
    }
}
