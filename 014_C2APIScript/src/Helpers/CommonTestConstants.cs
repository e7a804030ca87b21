namespace C2APIScript.Helpers
{
    /// <summary>
    /// Progress steps passed to TBT_Validation_Helper.UpdateProgressStatus (each step is 12.5%).
    /// </summary>
    internal static class CommonTestConstants
    {
        public const int TEST_STATUS_0_PER = 0;
        public const int TEST_STATUS_1_PER = 1;
    }
}
