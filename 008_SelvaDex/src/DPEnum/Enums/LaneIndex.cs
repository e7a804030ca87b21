namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum LaneIndex
    {
        /// <summary>
        /// L0 through L3 equal 0 to 3, so a lane number casts straight to its member; None is 4.
        /// </summary>
        L0,
        L1,
        L2,
        L3,
        None,
        // Names the callers use: aliases of the members above, and new members.
        Lane0 = 5,
        Lane1 = 6,
        Lane2 = 7,
        Lane3 = 8,
    }
}
}
