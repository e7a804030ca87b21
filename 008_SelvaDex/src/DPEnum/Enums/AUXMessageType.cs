namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum AUXMessageType
    {
        // Set by the decode engine: Write for a request, Read for a reply
        Write = 0,
        Read = 1,
        Request = Write,
        Command = Write,
        AUX_NATIVE_REPLY = Read,
        AUX_I2C_REPLY = 2,
        I2CDevice = 3,
        I2C = I2CDevice,
        Unknown = 4,
        // Names the callers use: aliases of the members above, and new members.
        ACK = 5,
        None = 6,
    }
}
}
