namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum VDMSeqSt
    {
        ID,
        SVID,
        Mode,
        Enter,
        DPStatus,
        /// <summary>
        /// DPCfg and Attention share DPStatus's value, so they cannot be told apart at run time and
        /// ToString may return any of the three names; Exit follows as DPStatus plus one.
        /// </summary>
        DPCfg = DPStatus,
        Attention = DPStatus,
        Exit,
        None,
        // Names the callers use: aliases of the members above, and new members.
        Discover_ID = 7,
        Discover_Mode = 8,
        Discover_SVID = 9,
        Enter_Mode = 10,
        Exit_Mode = 11,
    }
}
}
