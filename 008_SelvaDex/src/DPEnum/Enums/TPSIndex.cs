namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum TPSIndex
    {
        /// <summary>
        /// Values run from 0, so TPS1 is 0 and None is 4, after the four patterns.
        /// </summary>
        TPS1,
        TPS2,
        TPS3,
        TPS4,
        None,
        // Names the callers use: aliases of the members above, and new members.
        NA = 5,
    }
}
}
