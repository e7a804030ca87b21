namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum DPCDRevision
    {
        DPCD_1_0,
        DPCD_1_1,
        DPCD_1_2,
        DPCD_1_3,
        DPCD_1_4,
        DPCD_UNSUP,
        Dpcd15,
    }
}
}
