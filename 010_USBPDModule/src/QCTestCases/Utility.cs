namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Wait times, in milliseconds, used between the steps of the QC 4.0 tests: tester waits
    /// and the transmit and receive timers of the firmware message configuration.
    /// </summary>
    internal static class Utility
    {
        public const int WAIT_TIME_10MS = 10;
        public const int WAIT_TIME_100MS = 100;
        public const int WAIT_TIME_200MS = 200;
        public const int WAIT_TIME_500MS = 500;
        public const int WAIT_TIME_1000MS = 1000;
        public const int WAIT_TIME_1500MS = 1500;
        public const int WAIT_TIME_2000MS = 2000;
        public const int WAIT_TIME_4000MS = 4000;
        public const int WAIT_TIME_5000MS = 5000;
    }
}
