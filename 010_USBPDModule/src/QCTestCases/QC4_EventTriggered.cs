namespace USB_PDModule.QCTestCases
{
    /// <summary>Assertion ids the QC4 tests put in the capture's assertion list as markers.</summary>
    public enum EventTriggered : byte
    {
        RemoveEload = 1,
    }
}
