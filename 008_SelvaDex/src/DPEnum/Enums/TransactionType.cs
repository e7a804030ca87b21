namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    /// <summary>
    /// Backed by sbyte, so values must stay within -128 to 127; None is 0 and is the default.
    /// </summary>
    public enum TransactionType: sbyte
    {
        None = 0,
        Nat = 1,
        I2C = 2,
        // Names the callers use: aliases of the members above, and new members.
        EDID = 3,
        I2CoverAUX = 4,
        NATIVE = 5,
        Native = NATIVE,
        Read = 6,
        START = 7,
        Unknown = 8,
    }
}
}
