namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum ErrorType
    {
        PayloadLengthError,
        INSUFFICIENT_BITS_TO_DECODE,
        None,
        SYNC,
        TTPS,
    }
}
}
