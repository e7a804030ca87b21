namespace TestCaseHelper
{
    /// <summary>
    /// Configure Protocol Enums based on the Priority of the Test Case Execution.
    /// </summary>
    public enum TestValidationPriority
    {
        /// <summary>
        /// Listed first, this member is 0, so an unset priority is TYPE1_DEFAULT rather than NONE.
        /// </summary>
        TYPE1_DEFAULT,
        TYPE2,
        TYPE3,
        NONE
    }

    public enum ValidateEvent
    {
        /// <summary>
        /// Validate is 0 and is what an uninitialised ValidateEvent holds.
        /// </summary>
        Validate,
        GetProductCapa
    }
}
