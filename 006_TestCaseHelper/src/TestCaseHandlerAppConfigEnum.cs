/*
 * Declares the test validation priorities and the two validation events as plain integer-backed
 * enums with no behavior of their own.
 */
namespace TestCaseHelper
{
    /// <summary>
    /// Configure Protocol Enums based on the Priority of the Test Case Execution.
    /// </summary>
    public enum TestValidationPriority
    {
        /// <summary>
        /// TYPE1_DEFAULT is 0, so it is the value that default(TestValidationPriority) and any
        /// unset field of this type hold.
        /// </summary>
        TYPE1_DEFAULT,
        TYPE2,
        TYPE3,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        CRITICAL = 4,
        /// <summary>
        /// Explicit numbers continue after NONE at 3, from CRITICAL at 4 up to Warning at 57.
        /// </summary>
        CTSTest = 5,
        CommonChkAndProc = 6,
        Compulsory = 7,
        /// <summary>
        /// Case variants such as Critical, High, Low and None are aliases and compare equal to
        /// CRITICAL, HIGH, LOW and NONE.
        /// </summary>
        Critical = CRITICAL,
        Description_NotRequired = 8,
        Error = 9,
        GUI_PRIORITY = 10,
        HIGH = 11,
        HardwareValidation = 12,
        High = HIGH,
        HighToLow = 13,
        Info = 14,
        Informational = 15,
        LOW = 16,
        LOWOnFailure = 17,
        LOW_PRIORITY = 18,
        Low = LOW,
        LowToHigh = 19,
        M = 20,
        MAX = 21,
        MUST_HAVE_VIF_VALIDATION = 22,
        MainCharacteristics = 23,
        Mandatory = 24,
        Med = 25,
        Medium = 26,
        Mid = 27,
        NA = 28,
        NonCritical = 29,
        None = NONE,
        Normal = 30,
        NotOverriden = 31,
        PARAMETER_CHECK_FAILURE = 32,
        PROTOCOL = 33,
        Pass = 34,
        PrTestCase = 35,
        Primary = 36,
        Priority1 = 37,
        Priority_0 = 38,
        Priority_3 = 39,
        Regular = 40,
        SECOND = 41,
        SetDefault = 42,
        SourceValidations = 43,
        Standard = 44,
        StepInfo = 45,
        TEST_COMPLETION_PRIORITY = 46,
        TestCase = 47,
        TestCasePriority = 48,
        UnKnown = 49,
        ValidatePriority1 = 50,
        primary = Primary,
        EqualsTestCaseResult = 51,
        /// <summary>
        /// MEDIUM equals Medium, 26, while Med at 25 and Mid at 27 are separate values that never
        /// compare equal to it.
        /// </summary>
        MEDIUM = Medium,
        Informative = Informational,
        ESSENTIAL = 52,
        Fail = 53,
        High_Validation = 54,
        Optional = 55,
        PDHigh = 56,
        Warning = 57,
    }

    /// <summary>
    /// Validate is 0 and GetProductCapa is 1, by position.
    /// </summary>
    public enum ValidateEvent
    {
        Validate,
        GetProductCapa
    }
}
