namespace SelvaDex.DPEnum.Enums
{
    public enum ErrorType
    {
        PayloadLengthError,
        INSUFFICIENT_BITS_TO_DECODE,
    }
}
