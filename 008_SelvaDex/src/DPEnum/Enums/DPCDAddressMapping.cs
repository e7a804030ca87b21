namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum DPCDAddressMapping
    {
        UNKNOWN,
        // Names the callers use: aliases of the members above, and new members.
        DPCD_BRANCH_DEVICE_SPECIFIC = 1,
        DPCD_CONFIGURATION = 2,
        DPCD_EDP_SPECIFIC = 3,
        DPCD_HDCP22 = 4,
        DPCD_LINK_OR_SINK_DEVICE = 5,
        DPCD_MULTI_STREAM_TRANSPORT = 6,
        DPCD_PROTOCOL_CONVERTER_EXTENSION = 7,
        DPCD_RESERVED_FOR_FUTURE = 8,
        DPCD_RESERVED_FOR_TESTING = 9,
        DPCD_SIDEBAND_MSG_BUFFERS = 10,
        DPCD_SINKDEVICE_SERVICE_IRQ = 11,
        DPCD_SINK_CONTROL = 12,
        DPCD_SINK_DEVICE_SPECIFIC = 13,
        DPCD_SINK_PHY_OR_AUXCONTROL = 14,
        DPCD_SOURCE_DEVICE_SPECIFIC = 15,
        DPCD_SOURCE_PHY_OR_AUXCONTROL = 16,
        FIRST = 17,
        SECOND = 18,
        Unknown = UNKNOWN,
    }
}
}
