namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum AuxCommandType
    {
        // Request command codes (bits 1..0 of the AUX request)
        WRITE = 0,
        READ = 1,
        READ_STATUS = 2,
        // Reply codes
        AUX_ACK = 3,
        AUX_NACK = 4,
        AUX_DEFER = 5,
        I2C_ACK = 6,
        I2C_ZERO_ACK = 7,
        I2C_DEFER = 8,
        UNKNOWN = 9,
        NA = 10,
        Write = WRITE,
        Read = READ,
        ReadStatus = READ_STATUS,
        DPCD_WRITE = WRITE,
        // Names the callers use: aliases of the members above, and new members.
        AUXNativeReadRequest = 11,
        AUXNativeWriteReply = 12,
        None = 13,
    }
}
}
