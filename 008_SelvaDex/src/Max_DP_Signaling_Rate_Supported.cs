/*
 * Enumerates maximum signaling rate options; Not_Applicable is zero, so it is the default value.
 */
namespace SelvaDex
{
    public enum Max_DP_Signaling_Rate_Supported
    {
        Not_Applicable,
        RBR_Supported,
        HBR_Supported,
        HBR2_Supported,
        HBR3_Supported,
        UHBR10_Supported,
        UHBR13_5_Supported,
        UHBR20_Supported,
        None
    }
}
