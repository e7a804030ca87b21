namespace TestCaseHelper
{
    /// <summary>
    /// Priority of a test result: essential for the labelling (logo) decision, or a phase 2 check.
    /// </summary>
    public enum TestPriority
    {
        EssentialForLabelling,
        Phase2,
    }
}
