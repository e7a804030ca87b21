namespace SelvaDex
{
    /// <summary>
    /// Definitions shared by the PD interface code.
    /// </summary>
    public static class PDIFSharedMethods
    {
        /// <summary>
        /// Specification Revision field of the PD message header (00b Rev 1.0, 01b Rev 2.0, 10b Rev 3.0).
        /// </summary>
        public enum PD_SPEC_REV_Type
        {
            PD_SPEC_REV_3p0 = 2,
        }

        /// <summary>
        /// Errors the shared methods report to the debug log.
        /// </summary>
        public enum FrmWrkError
        {
            InvalidInputOfFn,
        }
    }
}
