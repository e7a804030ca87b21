namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Message index handed to UpdateTestDesc when a description refers to no captured message.
    /// </summary>
    internal static class MsgIndexConstants
    {
        public const int InActiveState = -1;
    }
}
