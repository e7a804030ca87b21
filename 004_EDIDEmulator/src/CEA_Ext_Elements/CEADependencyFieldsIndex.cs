/*
 * Holds process-wide static byte positions that all start at zero. Any code can read or overwrite
 * them, and they are static and mutable, so each reader sees the last value written. A value set
 * while laying out one element stays in place until something assigns it again.
 */
namespace EDIDEmulator.CEA_Ext_Elements
{
    public class CEADependencyFieldsIndex
    {
        /// <summary>
        /// Location of various dependent fields that are used
        /// for calculating the start address of a CEA element
        /// </summary>
        public static int ByteOffsetIndex = 0;
        public static int VideoDataBlockStartIndex = 0;
        public static int AudioDataBlockStartIndex = 0;
        public static int VendorSpecificBlockStartIndex = 0;
        public static int SpeakerAllocationBlockStartIndex = 0;
        public static int VideoCapabilityBlockStartIndex = 0;
        public static int ColorimetryBlockIndexStartIndex = 0;
        /// <summary>
        /// The VDBS_ fields work like the block start positions above. Each is an independent
        /// static integer, so updating one never moves another.
        /// </summary>
        public static int VDBS_HDMI_VIC_Length_Index = 0;
        public static int VDBS_HDMI_3D_Length_Index = 0;
        public static int VDBS_3D_Structure_Index = 0;
        public static int VDBS_3D_Multi_Present_Index = 0;
        public static int VDBS_ILatency_Present_Index = 0;
        public static int VDBS_Latency_Present_Index = 0;
        public static int VDBS_HDMI_Video_Present_Index = 0;
    }
}
