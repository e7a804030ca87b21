namespace SelvaDex
{
    /// <summary>
    /// Step index of a test procedure; STEPn is n, as in "Step - n".
    /// </summary>
    public enum TestSteps
    {
        STEP1 = 1,
        STEP2,
        STEP3,
        STEP4,
        STEP5A, STEP5B,
    }
}
