namespace SelvaDex.DPEnum.Enums
{
    /// <summary>
    /// Backed by sbyte, so values must stay within -128 to 127; None is 0 and is the default.
    /// </summary>
    public enum TransactionType: sbyte
    {
        None = 0,
        Nat = 1,
        I2C = 2
    }
}
