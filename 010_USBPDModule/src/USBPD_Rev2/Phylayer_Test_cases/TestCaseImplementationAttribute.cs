using System;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    /// <summary>
    /// Names the test case a PHY test class implements. The engine finds test classes by name,
    /// so this is a marker for readers; the _FW ids are the variants validated by the tester firmware.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TestCaseImplementationAttribute : Attribute
    {
        public TestCaseImplementationAttribute(TestCaseEnum testCase)
        {
            TestCase = testCase;
        }

        public TestCaseEnum TestCase { get; }
    }

    /// <summary>
    /// Test case ids named by TestCaseImplementation.
    /// </summary>
    public enum TestCaseEnum
    {
        TEST_PD_PHY_ALL_4_Bus_Idle_Detection_FW,
    }
}
