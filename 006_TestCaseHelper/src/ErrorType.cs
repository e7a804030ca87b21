namespace TestCaseHelper
{
    // ----------------------------------------------Command interface enums -------------------------------------
    public enum ErrorType
    {
        /// <summary>
        /// DUT_Error is pinned to 0, so default(ErrorType) and an unassigned field mean DUT_Error,
        /// not No_Error. The rest follow as 1, 2 and 3.
        /// </summary>
        DUT_Error = 0,
        Tester_Error,
        TestSetup_Error,
        No_Error,
        // Names the callers use: aliases of the members above, and new members.
        INSUFFICIENT_BITS_TO_DECODE = 4,
        None = 5,
        PayloadLengthError = 6,
        SYNC = 7,
        TTPS = 8,
    }
}
