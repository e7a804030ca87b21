namespace SelvaDex
{
    /// <summary>
    /// Shared PD interface definitions the AMS validation reads through <c>using static</c>.
    /// </summary>
    public static class PDIFSharedMethods
    {
        /// <summary>Spec revision as carried in the message header (same order as SpecificationRevision_PD).</summary>
        public enum PD_SPEC_REV_Type
        {
            PD_SPEC_REV_1p0,
            PD_SPEC_REV_2p0,
            PD_SPEC_REV_3p0,
        }

        /// <summary>Framework errors written to the debug log.</summary>
        public enum FrmWrkError
        {
            InvalidInputOfFn,
        }
    }
}
