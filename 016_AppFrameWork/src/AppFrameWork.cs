/*
 * Declares the shared enumerations, plus one callback delegate, that the framework's test,
 * configuration, hardware and UI code pass around as plain values. Many enums have alias members
 * that are assigned from another member, so the alias and its target are the same number. Equality
 * tests and casts treat them as one value, a switch may list only one of them per value, and
 * ToString prints a single name for that number. A field that is never assigned, or default(T),
 * holds whichever member is 0, or an unnamed 0 where no member has that value. Many members carry
 * Description attributes as display text, and one enum also carries EnumMember text for
 * serializers that read it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using AppFrameWork.RTDataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using System.Reflection.Emit;
using System.Management;

namespace AppFrameWork
{
    /// <summary>
    /// The values run 0 to 3, and TestExe_NotStarted is given 3, the value it would get anyway. A
    /// field that is never assigned reads Active (0), not NotSet or TestExe_NotStarted.
    /// </summary>
    public enum TestExecutionState
    {
        Active,
        ReConnect,
        NotSet,
        TestExe_NotStarted = 3,
    }


    /// <summary>
    /// UnInitialized is 2, so a field that is never assigned reads DPMode (0), not UnInitialized.
    /// To show "not yet set", code has to assign UnInitialized itself.
    /// </summary>
    public enum PdState
    {
        DPMode,
        PDMode,
        UnInitialized = 2,
    }

    /// <summary>
    /// The four kinds take 0 to 3 in the order declared, so a field that is never assigned reads
    /// Success.
    /// </summary>
    public enum ToastNotificationType
    {
        Success,
        Error,
        Warning,
        Information
    }
    
    /// <summary>
    /// STRING to CUSTOM_PROGRESSBAR take 0 to 11 in order, and CELLRESULT is given 12, the next
    /// value anyway. A member inserted before CELLRESULT would also take 12 and become a second
    /// name for it.
    /// </summary>
    public enum ResultsTableField
    {
        STRING,
        PASS_FAIL_ICON,
        INT,
        DOUBLE,
        BOOL,
        BYTE,
        INT16,
        SUB_TABLE,
        CUSTOM_BUTTON,
        CUSTOM_CHECKBOX,
        CUSTOM_COMBOBOX,
        CUSTOM_PROGRESSBAR,
        CELLRESULT = 12,
    }

    /// <summary>
    /// None through No take 0 to 7, the same numbers as the members of
    /// System.Windows.Forms.DialogResult with those names, so an int cast between the two keeps the
    /// meaning for those eight. From AUTO = 8 up to BeginTest = 20, each button has its own number.
    /// CANCEL, NO, NONE, Ok, Okay, RETRY, YES and Left are only second names for values declared
    /// earlier.
    /// </summary>
    public enum ResponseButton
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        AUTO = 8,
        BT_OK = 9,
        Button1 = 10,
        Button2 = 11,
        CANCEL = Cancel,
        Close = 12,
        Default = 13,
        FocusButton2 = 14,
        LEFT = 15,
        NN = 16,
        NO = No,
        NONE = None,
        Ok = OK,
        PopUp_6_TimeOut = 17,
        PopUp_7_TimeOut = 18,
        ProceedButton = 19,
        RETRY = Retry,
        YES = Yes,
        /// <summary>
        /// Okay and Ok both equal OK (1), and Left equals LEFT (15). ToString on those values
        /// prints one of the names, not necessarily the one the caller assigned.
        /// </summary>
        Okay = OK, Left = LEFT,
        BeginTest = 20,
    }

    /// <summary>
    /// NOT_EXECUTING is 0, so a status that is never assigned reads as not executing, and DONE is
    /// 2.
    /// </summary>
    public enum TestRunStatus
    {
        NOT_EXECUTING,
        EXECUTING,
        DONE
    }

    /// <summary>
    /// Only the first four members carry a Description, and the Description of QC2_QC3 is the text
    /// QC3. Reading the attribute on any later member finds none. QC_2_0, QC_20_DEVICE and QC2p0
    /// are the same value as QC2 (0). The numbers 9 to 11 have no name, so casting one of those
    /// integers gives a value that ToString prints as a number.
    /// </summary>
    public enum QCLegacy_DUT_Type
    {
        [Description("QC2")]
        QC2,
        [Description("QC3")]
        QC2_QC3,
        [Description("QC3Plus")]
        QC3Plus,
        [Description("QC4Plus")]
        QC4plus,
        Others,
        eNoneQC = 5,
        HVDCP_3_0 = 6,
        NotApplicable = 7,
        PowerSupply = 8,
        QC_2_0 = QC2,
        QC_20_DEVICE = QC2,
        QC2p0 = QC2,
        QC_30_DEVICE = 12,
        QC_LegacyLarge = 13,
        Quick_Charge = 14,
        USBPD = 15,
    }

    /// <summary>
    /// Names such as Passed, TC_PASS and FWPass are aliases of PASS (4), so result ==
    /// TestResult.PASS is true for all of them, and the same holds for the many spellings of FAIL,
    /// INCOMPLETE, SKIPPED, NA, ABORTED and WARNING. FAIL is 0, so a TestResult that is never
    /// assigned reads as a failure. A &lt; or &gt; between results compares these raw numbers, with
    /// WARNING 3 and PASS 4, not a ranking of outcomes.
    /// </summary>
    public enum TestResult
    {
        FAIL,
        INCOMPLETE,
        SKIPPED,
        WARNING,
        PASS,
        NA,
        RUNNING,
        RESERVED,
        NOT_EXECUTED,
        ABORTED,
        /// <summary>
        /// UNKNOWN is set to 11, so 10 has no name, and a result cast from 10 prints as the number.
        /// </summary>
        UNKNOWN = 11,
        _0_SKIP = SKIPPED,
        /// <summary>
        /// _2_NoPass is a value of its own, 13, and is not an alias of PASS or FAIL. The numbers 12
        /// and 14 have no name.
        /// </summary>
        _2_NoPass = 13,
        ABORT = ABORTED,
        Abort = ABORTED,
        Aborted = ABORTED,
        AbortTest = ABORTED,
        ALGORITHMDEPENDENCYWITHPOSSIBLE_FALSENEGATIVE = 15,
        APPLICABLE = 16,
        APPLICABLE_W = 17,
        AUTOERR = 18,
        Block = 19,
        Blocked = 20,
        Blocking = 21,
        BOLDNot_Executed = 22,
        BothCRCFailed = 23,
        BRIVATRA_Information = 24,
        Bypass = 25,
        CalibrationFailWithWarning = 26,
        CalibrationPassWithWarning = 27,
        Cancelled = 28,
        CannotBeMeasured = 29,
        Cannot_be_Tested = 30,
        Cannot_Decide = 31,
        Cannot_run = 32,
        cantDo = 33,
        Check = 34,
        CheckManually = 35,
        Comment = 36,
        CommentQuestion = 37,
        COMPLETE = 38,
        Complete = COMPLETE,
        COMPLETED = 39,
        Completed = COMPLETED,
        ConditionalPass = 40,
        Conditional_Pass = ConditionalPass,
        CriticalFail = 41,
        Critical_Miscellaneous = 42,
        Debug = 43,
        DEFAULT = 44,
        Disabled = 45,
        DidNotExecute = NOT_EXECUTED,
        DNE = 46,
        DONE = 47,
        Done = DONE,
        DRYRUN = 48,
        DUT_Error = 49,
        DUT_Fail = FAIL,
        DutFailed = FAIL,
        E = 52,
        eFail = FAIL,
        eIncomplete = INCOMPLETE,
        eInformation = 55,
        eMissingBestEffort = 56,
        EMPTY = 57,
        Empty = EMPTY,
        eNotApplicable = NA,
        ePass = PASS,
        Equipment_Not_Tested = 60,
        ERR = 61,
        Err = ERR,
        ERROR = 62,
        Error = ERROR,
        error = ERROR,
        ErrorInTest = 63,
        Error_NotApplicable = 64,
        ERR_UNKNOWN = 65,
        eSkip = SKIPPED,
        EXCEPTION = 67,
        Exception = EXCEPTION,
        ExceptionError = 68,
        EXIT = 69,
        FA = 70,
        Fail = FAIL,
        fail = FAIL,
        FailCompliance = FAIL,
        FAILED = FAIL,
        Failed = FAIL,
        failed = FAIL,
        /// <summary>
        /// FailedAndStopTesting and the Fail_ variants and FailStop down to
        /// Fail_Tester_Load_Not_Applied have their own numbers, 72 to 78, unlike Fail, FAILED and
        /// FAIL_TR. Code that tests only for FAIL does not match them.
        /// </summary>
        FailedAndStopTesting = 72,
        FailedToExecuteTest = 73,
        Fail_Open = 74,
        Fail_Prot = 75,
        Fail_Protocol = 76,
        FailStop = 77,
        Fail_Tester_Load_Not_Applied = 78,
        FAIL_TR = FAIL,
        Failure = FAIL,
        False = 81,
        fnaTST = 82,
        ForcedPass = 83,
        Goodcrc_Fail = 84,
        Halt = 85,
        Halted = 86,
        Hold = 87,
        HOST_ERROR = 88,
        Ignore = 89,
        Impact = 90,
        INC = INCOMPLETE,
        Inc = INC,
        InComplete = INCOMPLETE,
        Incomplete = INCOMPLETE,
        incomplete = INCOMPLETE,
        InCompleteTest = INCOMPLETE,
        INCOMPLETE_TR = INCOMPLETE,
        INCONCLUSIVE = 94,
        Inconclusive = INCONCLUSIVE,
        INCONCLUSIVE_NEED_CHECK = 95,
        Inconclusive_TR = 96,
        Inconsistent = 97,
        Indecisive = 98,
        INDETERMINATE = 99,
        Indeterminate = INDETERMINATE,
        INFO = 100,
        Info = INFO,
        INFORMATION = 101,
        Information = INFORMATION,
        Informational = 102,
        /// <summary>
        /// InProgress and Running share the value of RUNNING (6), so one comparison with RUNNING
        /// covers both.
        /// </summary>
        InProgress = RUNNING,
        INVALID = 104,
        Invalid = INVALID,
        InvalidSeq = 105,
        LAB_FAIL = 106,
        Manual = 107,
        ManualCheckFailed = 108,
        ManualTest = 109,
        Marginal_Result = 110,
        Measured = 111,
        MeasurementError = 112,
        MessageWarning = 113,
        N_A = NA,
        Na = NA,
        NAK = 114,
        NC = 115,
        NC_FAIL = 116,
        NE = 117,
        Neutral = 118,
        NI = 119,
        NIT = 120,
        /// <summary>
        /// NO (121) and False (81) are separate outcomes, not aliases of FAIL, so a check for FAIL
        /// does not catch them, and the same goes for NotOk (152) and ResultFalse (204).
        /// </summary>
        NO = 121,
        NoCheck = 122,
        NonApplicable = NA,
        Non_Applicable = NonApplicable,
        NON_BRIVATRA = 124,
        NONE = 125,
        None = NONE,
        Non_Executed = NOT_EXECUTED,
        NonTestParameter = 127,
        NoResp = 128,
        NoResponse = 129,
        NORESULT = 130,
        Norun = 131,
        NotAppl = NA,
        NOTAPPLICABLE = NA,
        NOT_APPLICABLE = NA,
        NotApplicable = NA,
        Not_Applicable = NA,
        Notapplicable = NA,
        notApplicable = NA,
        NotAsExpected = 133,
        NOT_ATTEMPTED = 134,
        NOT_AVAILABLE = 135,
        NotAvailable = NOT_AVAILABLE,
        not_captured = 136,
        NOT_CHECKED = 137,
        NotChecked = NOT_CHECKED,
        not_checked = NOT_CHECKED,
        NotComplete = INCOMPLETE,
        Not_Completed = INCOMPLETE,
        NOT_COMPLIANCE = 140,
        NotDecided = 141,
        NOT_DETECTED = 142,
        NotDetected = NOT_DETECTED,
        NOT_DONE = 143,
        NotDone = NOT_DONE,
        Not_Done = NOT_DONE,
        NoTest = 144,
        NoTestResult = 145,
        NotExec = NOT_EXECUTED,
        NotExecuted = NOT_EXECUTED,
        Not_Executed = NOT_EXECUTED,
        Notify = 147,
        NotImplemented = 148,
        Not_Implemented = NotImplemented,
        NotInitiated = 149,
        NotKnown = UNKNOWN,
        NotMeasured = 151,
        NotOk = 152,
        NOT_PERFORMED = NOT_EXECUTED,
        NotPerformed = NOT_PERFORMED,
        NOT_PROCESSED = NOT_EXECUTED,
        NotProper = 155,
        NotRan = NOT_EXECUTED,
        NotRelevant = 157,
        NOTREQUIRED = 158,
        NOT_RUN = NOT_EXECUTED,
        NotRun = NOT_RUN,
        Not_Run = NOT_RUN,
        NotRunning = 160,
        NOT_SELECTED = 161,
        NotSet = 162,
        NOT_STARTED = 163,
        NotStarted = NOT_STARTED,
        NOT_SUPPORTED = 164,
        NotSupported = NOT_SUPPORTED,
        NOTTESTED = NOT_EXECUTED,
        NOT_TESTED = NOTTESTED,
        NotTested = NOTTESTED,
        Not_Tested = NOTTESTED,
        Nottested = NOTTESTED,
        NotUpdated = 166,
        NotValid = 167,
        NotValidated = 168,
        Not_Validated = NotValidated,
        NOT_YET_EXECUTED = NOT_EXECUTED,
        NOT_YET_STARTED = 170,
        NO_Validate = 171,
        NS = 172,
        NT = 173,
        OK = 174,
        Ok = OK,
        ONLINE_DOCUMENTATION = 175,
        OPERATOR_ASSERTED = 176,
        OperatorIntervene = 177,
        OPTIONAL = 178,
        Optional = OPTIONAL,
        OTHER = 179,
        OverrideFail = 180,
        Pass = PASS,
        pass = PASS,
        Pass_Critical = 181,
        PassData = 182,
        PASSED = PASS,
        Passed = PASS,
        passed = PASS,
        Passed_With_Warning = 183,
        PASS_TR = PASS,
        Pass_Warning = 185,
        Paused = 186,
        pdFail = FAIL,
        pdForceFail = 188,
        pdIgnore = 189,
        pdPass = PASS,
        PD_RESPONSE_NOT_DETECTED = 191,
        Pending = 192,
        PortConfigDetectFail = 193,
        POSITIVE = 194,
        PRECONDITIONFAIL = 195,
        ProcessError = 196,
        RedoTest = 197,
        Regression = 198,
        REQUIRED = 199,
        Require_Validation = 200,
        RE_RUN = 201,
        ReRunRequired = 202,
        RESULT_FAIL = FAIL,
        ResultFail = RESULT_FAIL,
        Result_Fail = RESULT_FAIL,
        ResultFalse = 204,
        RESULT_INVALID = 205,
        RESULT_NA = NA,
        Result_NA = RESULT_NA,
        RESULT_PASS = PASS,
        ResultPass = RESULT_PASS,
        Result_Pass = RESULT_PASS,
        ResultTrue = 208,
        Result_Warning = WARNING,
        ReTest = 210,
        RetestRequired = 211,
        Review = 212,
        Running = RUNNING,
        Section_Pass = 213,
        SETUP_FAILED = 214,
        SimpleLogic = 215,
        SKIP = SKIPPED,
        Skip = SKIPPED,
        Skipped = SKIPPED,
        Static_String_NA = 216,
        Stopped = 217,
        SUCCESS = 218,
        Success = SUCCESS,
        TC_ERROR = 219,
        TC_FAIL = FAIL,
        TC_FAILED = FAIL,
        TcNotApplicable = NA,
        TC_PASS = PASS,
        TC_SKIP = SKIPPED,
        Test = 225,
        TestAborted = ABORTED,
        TestAssumption = 227,
        TestCaseNotApplicapable = NA,
        TESTER_DUT_COMM_ERROR = 229,
        Tester_Incapable = 230,
        TEST_ERROR = 231,
        TestError = TEST_ERROR,
        Test_ERROR = TEST_ERROR,
        TestFail = FAIL,
        Test_FAIL = TestFail,
        TEST_FAILED = FAIL,
        TestFailed = TEST_FAILED,
        TEST_INCOMPLETE = INCOMPLETE,
        TestIncomplete = TEST_INCOMPLETE,
        TestInconclusive = 235,
        Test_INVALID = 236,
        Test_Not_Applicable = NA,
        Test_NOT_DONE = 238,
        TestNotExecuted = NOT_EXECUTED,
        TEST_NOT_OKAY = 240,
        TestNotSupported = 241,
        Test_PASS = PASS,
        TEST_PASSED = PASS,
        TestPassed = TEST_PASSED,
        TEST_RESULT_FAILED = FAIL,
        testResultFailed = TEST_RESULT_FAILED,
        testResultMissingCase = 245,
        testResultNotApplicable = NA,
        TEST_RESULT_PASSED = PASS,
        TEST_RESULT_WARNING = WARNING,
        TestSystemError = 249,
        tFail = FAIL,
        tMarginal = 251,
        tPass = PASS,
        TR_FAIL = FAIL,
        TR_INCOMPLETE = INCOMPLETE,
        TR_NOT_APPLICABLE = NA,
        TR_PASS = PASS,
        TR_SKIP = SKIPPED,
        /// <summary>
        /// TR_PENDING refers to Pending by name, so it always holds whatever value Pending has,
        /// currently 192.
        /// </summary>
        TR_PENDING = Pending,
        TS_ACCEPTED = PASS,
        TS_FAILED = FAIL,
        TS_INCONCLUSIVE = 259,
        TS_NOT_APPLICABLE = NA,
        TST_INCOMPLETE = INCOMPLETE,
        tWarning = WARNING,
        Unavailable = 263,
        UNCERTAIN = 264,
        UNDEF = 265,
        Undefined = 266,
        undefined = Undefined,
        Undetected = 267,
        unExecuted = NOT_EXECUTED,
        UNEXPECTED = 269,
        Unexpected = UNEXPECTED,
        UnKnown = UNKNOWN,
        Unknown = UNKNOWN,
        UNSUPP = 270,
        UnTested = NOT_EXECUTED,
        Untested = UnTested,
        Unverified = 272,
        Valid = 273,
        ValidationExeErr = 274,
        Validation_Pending = 275,
        VBUS_Functional_Failure = 276,
        V_ERROR = 277,
        VIF_Mismatch = 278,
        Void = 279,
        WA = 280,
        WARN = WARNING,
        Warn = WARNING,
        Warning = WARNING,
        warning = WARNING,
        WARNING_TR = WARNING,
        /// <summary>
        /// These lines add only aliases, with one exception among the fail names.
        /// CriticalTestFailed equals CriticalFail (41), not FAIL, so a FAIL comparison misses it,
        /// while CriticalTestPass does equal PASS (4).
        /// </summary>
        FWPass = PASS, FWFail = FAIL, FWIncomplete = INCOMPLETE, CriticalTestPass = PASS, CriticalTestFailed = CriticalFail,
        RESULT_INCOMPLETE = INCOMPLETE, TestFailure = FAIL, TestPass = PASS, TestAbort = ABORTED, TC_NA = NA, BLOCKED = Blocked,
        /// <summary>
        /// Boderline takes the value of Marginal_Result (110), and Skipped_Test_invalid and
        /// Result_Skip take SKIPPED (2). Result_Error takes ERROR (62), which is separate from
        /// FAIL.
        /// </summary>
        Boderline = Marginal_Result, Result_Error = ERROR, Result_Skip = SKIPPED, Skipped_Test_invalid = SKIPPED,
        NA_NotAvailable_Test_not_available = NA,
        TC_CHECK = Check, NotCompleted = NotComplete, Nocheck = NoCheck,
        /// <summary>
        /// These members carry explicit numbers from 282 up to eRetry's 289, and EXP_PASS shares
        /// the 287 of Expecting_Pass. A member added after eRetry without a number would take 290.
        /// </summary>
        FailByError = 282, FailedFatal = 283, Display = 284, Tester_Fault = 285, FWNotImplemented = 286, Expecting_Pass = 287, EXP_PASS = Expecting_Pass,
        Waiting = 288,
        eRetry = 289,
    }

    /// <summary>
    /// None is 8, not 0, so a mode that is never assigned reads CreateFile. Code that treats None
    /// as "off" has to assign it.
    /// </summary>
    public enum TimeStampDebugMode
    {
        CreateFile,
        WriteDataInFile,
        ForceEnable = 2,
        ForTestStatusWindow = 3,
        FRAMEWORK = 4,
        InfoMode = 5,
        Key_Info = 6,
        LeCroy_TimeStamp = 7,
        None = 8,
        Testing = 9,
        TimeStampDebugOffInfo = 10,
        GUI = 11,
    }

    /// <summary>
    /// SINGLE is 0, so it is the value of a field that is never assigned, and STOP is 2.
    /// </summary>
    public enum SequenceState
    {
        SINGLE,
        CONTINUOUS,
        STOP
    }




    /// <summary>
    /// GIGA through WATT take 0 to 13 in order. NONE, Base and UNITS_BLANK are all aliases of
    /// BASE_UNIT (3), yet a Units field that is never assigned reads GIGA (0), not a base unit.
    /// </summary>
    public enum Units
    {
        GIGA,
        MEGA,
        KILO,
        BASE_UNIT,
        SECONDS,
        VOLTS,
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        THROUGPUT,
        AMPERE,
        WATT,
        /// <summary>
        /// ms, Milliseconds, Miliseconds, time_ms, BIT_RATE, SPC and UNITS_DECIMAL take 14 to 20,
        /// one value each. Milliseconds (15), Miliseconds (16) and time_ms (17) are therefore
        /// separate from ms (14), while _ms, mSec, MILLISECONDS and the other names below are
        /// aliases of ms. A check against Units.ms misses those three.
        /// </summary>
        ms, Milliseconds, Miliseconds, time_ms, BIT_RATE, SPC, UNITS_DECIMAL,
        Seconds = SECONDS, _sec = SECONDS, Amp = AMPERE, VOLT = VOLTS, MILI = MILLI, NONE = BASE_UNIT,
        UNITS_BLANK = BASE_UNIT,
        UNITS_GIGA = GIGA, UNITS_MEGA = MEGA, UNITS_KILO = KILO, UNITS_MILLI = MILLI,
        UNITS_MICRO = MICRO, UNITS_NANO = NANO, UNITS_PICO = PICO, UNITS_FEMTO = FEMTO,
        /// <summary>
        /// Micro is an alias of MICRO (7), the prefix. The us group after the comment below starts
        /// at UNITS_DECIMAL + 1 = 21, and Microseconds shares that value. mV then takes 22 and
        /// ONLY_AVG 23, values separate from MILLI (6), MICRO (7) and VOLTS (5).
        /// </summary>
        Micro = MICRO,
        Milli = MILLI, Base = BASE_UNIT, Second = SECONDS, SEC = SECONDS, Sec = SECONDS, sec = SECONDS, s = SECONDS, S = SECONDS, _s = SECONDS,
        SecondsTime = SECONDS, V = VOLTS, Volt = VOLTS, volts = VOLTS, _V = VOLTS, Amps = AMPERE, Ampere = AMPERE,
        _ms = ms, MilliSec = ms, milliseconds = ms, mS = ms, e_Millisecond = ms, Time_ms = ms, millisec = ms, mSec = ms, msec = ms,
        MilliSecond = ms, MILLI_SEC = ms, MILLISECONDS = ms,
        // Display units with no factor (like ms): the value is passed in base units.
        us = UNITS_DECIMAL + 1, Us = us, US_uSEC = us, Microseconds = us, mV, mVolt = mV, e_MilliVoltage = mV, ONLY_AVG,
    }

    /// <summary>
    /// Only the first nine members, 0 to 8, carry a Description, and reading the attribute on any
    /// later member finds none. The first member, 0, is what a cable field holds when it is never
    /// assigned.
    /// </summary>
    public enum TestCable
    {
        [Description("BRIVATRA-SPL Test Cable 1")]
        BRIVATRA_SPL_CABLE_1,

        [Description("BRIVATRA-SPL Test Cable 2")]
        BRIVATRA_SPL_CABLE_2,

        [Description("USB-C STD Test Cable 1")]
        TypeC_Cable_1,

        [Description("USB-C STD Test Cable 2")]
        TypeC_Cable_2,

        [Description("BRIVATRA-SPL EPR Test Cable 1")]
        BRIVATRA_SPL_EPR_CABLE_1,

        [Description("Captive Cable")]
        CAPTIVE_CABLE,

        [Description("No Cable ( For Cable Testing )")]
        NO_CABLE,

        [Description("BRIVATRA-SPL EPR Test Cable 2")]
        BRIVATRA_SPL_EPR_CABLE_2,

        [Description("Not Set")]
        Not_Set,
        /// <summary>
        /// The values are explicit from 9 to 92 and again at 95. The numbers 26, 93 and 94 are
        /// never named, so casting them gives a value that ToString prints as a number.
        /// </summary>
        Active = 9,
        ACTIVE_CABLE = 10,
        Active_eMarker = 11,
        Active_Micro_to_USBC = 12,
        AF_Cable = 13,
        Alt_Cbl_1 = 14,
        Alt_Cbl_2 = 15,
        Alt_Cbl_3 = 16,
        Alt_Cbl_4 = 17,
        BRIVATRA_PD_ZQC_3_1_Ra_150K = 18,
        BRIVATRA_PD_ZQC_3_1_Rd_5K = 19,
        BRIVATRA_QC3_Plus_USBCFeatures = 20,
        BRIVATRA_SPL_Cable1 = BRIVATRA_SPL_CABLE_1,
        BRIVATRA_SPL_Cable2 = BRIVATRA_SPL_CABLE_2,
        C2Controller_ActiveCable = 21,
        Cable1 = 22,
        Cable_A = 23,
        CableTypeC = 24,
        CABLE_WO_EMARKER = 25,
        CAPTIVE = CAPTIVE_CABLE,
        Captive = CAPTIVE,
        CaptiveCable = CAPTIVE_CABLE,
        Captive_Cable = CAPTIVE_CABLE,
        CaptivePDSourceC = 27,
        Ch_1_2 = 28,
        C_TO_C_CABLE_MODE4 = 29,
        C_TO_C_CABLE_MODE5 = 30,
        Customized = 31,
        Default = 32,
        Direct_Connect = 33,
        DUTPort = 34,
        ElectronicNoVconn = 35,
        Else_Cable = 36,
        Emarked_A_MaleMale = 37,
        Emarked_A_to_C_Male_Male = 38,
        Emarked_C_Male_Male = 39,
        EPRcable = 40,
        EPRCable_1_Meter = 41,
        EPRGItVerify = 42,
        EPRMode = 43,
        FixedVconn = 44,
        FlippedCableTestFixtureC = 45,
        GRLCTypeC = 46,
        GRLCTypeC_SPL = 47,
        Ideal = 48,
        in_built_CR = 49,
        Kit = 50,
        Legacy_Cable = 51,
        MalestoMale_Vdesier_Balanced_Cable_MM = 52,
        MultiCoreCable_B_100W_v0_3_1 = 53,
        MultiCoreCableD = 54,
        /// <summary>
        /// NoCable and No_Cable are aliases of NO_CABLE (6), while NONE and None are 55, a
        /// different value. A check for NO_CABLE does not match NONE.
        /// </summary>
        NoCable = NO_CABLE,
        No_Cable = NO_CABLE,
        NONE = 55,
        None = NONE,
        Non_EMarked_Cable = 56,
        PA_CABLE = 57,
        Passive = 58,
        Passive_Micro_to_USBC = 59,
        Passive_USBC_to_USBC = 60,
        PD_Cable_EPR = 61,
        Plain_C_C_Incrate_1A = 62,
        Powered_eMarker_EPR = 63,
        Powered_eMarker_SPR = 64,
        Powered_eMarker_USB32 = 65,
        PWR_CBL_SK_NOSRSPT = 66,
        PWR_CBL_VPD_DUMB = 67,
        PWRC_SSTX_DUMB = 68,
        PWRC_USB_SOP = 69,
        RECEIVE_OPEN = 70,
        SafePower100W = 71,
        SOPpActive = 72,
        TBT3_ACTIVE_CABLE = 73,
        TBT3_STANDARD_CABLE = 74,
        TBT_Active = 75,
        TBT_Passive = 76,
        TestCable_NotYetUpdated = 77,
        TestFixture = 78,
        TRANSMIT_OPEN = 79,
        Type_A = 80,
        Type_C = 81,
        TYPE_C_1_0 = 82,
        TYPE_C_1_1 = 83,
        Type_C_Active = 84,
        TypeC_CableTerminated = 85,
        Type_C_Passive = 86,
        UnknownCable = 87,
        UpTo5A_Cable_With_BRIVATRA_EMCAPlug1 = 88,
        UpTo5A_Cable_With_USBIFGoldenEMCA = 89,
        USB_C_Tethered_Type = 90,
        USBTypeA = 91,
        USBTypeC = 92,
        USB_Type_C_Cable1 = TypeC_Cable_1,
        USB_Type_C_Cable2 = TypeC_Cable_2,
        USBPD_UpTo3A_Cable = 95,
        /// <summary>
        /// These last six members have no number, so they take 96 to 101 after the 95 of
        /// USBPD_UpTo3A_Cable. Inserting a member above them shifts all six.
        /// </summary>
        UpTo3A_Cable_With_BRIVATRA_EMCAPlug1,
        Captive_UpTo3A_Cable,
        USBPD_UpTo5A_Cable_5A_Marked,
        USBPD_AbTo5A_Cable,
        USBPD_CD_Cable,
        IntegratedCable,
    }

    /// <summary>
    /// The first six members take 0 to 5 in order, so _5_75V, not NOT_SET, is the value of a field
    /// that is never assigned. FIVE_75 and FIVE_5 are aliases of 0 and 4. Names such as Vconn_5_75V
    /// (46) and V_5_5V (33) look like the same level but are separate values.
    /// </summary>
    public enum VconnVoltage
    {
        _5_75V,

        _2_75V,

        _4_25V,

        _4_75V,

        _5_5V,

        NOT_SET,
        _0p0 = 6,
        _2p7 = 7,
        _4p0 = 8,
        _4p1 = 9,
        CrossPt_Mid = 10,
        dVconnDisable = 11,
        FIVE_5 = _5_5V,
        FIVE_75 = _5_75V,
        FOUR_3 = 14,
        FOUR_8 = 15,
        low = 16,
        NA = 17,
        None = 18,
        normal = 19,
        OFF = 20,
        Open_Vconn = 21,
        Set0V = 22,
        Set3_3V = 23,
        ThreeP3V = 24,
        TWO_7 = 25,
        V0 = 26,
        V3 = 27,
        V3_0 = 28,
        V_3_3V = 29,
        V_3p30 = 30,
        V_4_3V = 31,
        V5 = 32,
        V_5_5V = 33,
        V5P0 = 34,
        V5V = 35,
        Vconn_0V = 36,
        Vconn20 = 37,
        /// <summary>
        /// off and OFF differ only in case and both equal 20, so Enum.Parse maps either string to
        /// the same value even without ignoreCase.
        /// </summary>
        off = OFF, is_5V = V5V, V_5V = V5V, V_0V = V0,
        VCONN_255v = 38,
        Vconn_2_75V = 39,
        Vconn2p9 = 40,
        Vconn30 = 41,
        Vconn_3_3V = 42,
        Vconn3p3 = 43,
        Vconn3p6 = 44,
        Vconn_3Volt_On = 45,
        Vconn_5_75V = 46,
        Vconn5p0 = 47,
        VCONN_5v = 48,
        Vconn_5V = VCONN_5v,
        Vconn5V_2A = 49,
        Vconn_Mid = 50,
        Vconn_Min = 51,
        /// <summary>
        /// Vconn_Max is 59 even though it is declared before VCONNOFF (52). The members after it
        /// take 52 to 58, so declaration order differs from numeric order here.
        /// </summary>
        Vconn_Max = 59,
        VCONNOFF = 52,
        Vconn_Off = VCONNOFF,
        Volatge3 = 53,
        Volatge4 = 54,
        Volatge5 = 55,
        Volatge6 = 56,
        USBPD_3_X_Volt = 57,
        USBPD_TYP_Volt = 58,
    }

    /// <summary>
    /// Numbering starts at PortA = 1, so a field that is never assigned holds 0, which no member
    /// names. PORT1 is 9, not 1, so (PortNumber)1 is PortA, and the PORTn names are a separate
    /// series from PortA and PortB.
    /// </summary>
    public enum PortNumber
    {
        [Description("PortA")]
        PortA = 1,

        [Description("PortB")]
        PortB = 2,
        [Description("ExPortA")]
        ExPortA = 3,
        [Description("ExPortB")]
        ExPortB = 4,
        [Description("ExPortC")]
        ExPortC = 5,
        [Description("ExPortD")]
        ExPortD = 6,
        [Description("ExPortE")]
        ExPortE = 7,
        [Description("None")]
        NONE = 8,
        None = NONE,
        [Description("PORT1")]
        PORT1 = 9,
        Port1 = PORT1,
        [Description("PORT2")]
        PORT2 = 10,
        Port2 = PORT2,
        [Description("PORT3")]
        PORT3 = 11,
        [Description("PORT4")]
        PORT4 = 12,
        [Description("PORT5")]
        PORT5 = 13,
        [Description("TBTPortNum3")]
        TBTPortNum3 = 14,

    }

    /// <summary>
    /// Each Description holds a display string for its member. Not_Set is 2, so a field that is
    /// never assigned reads S116_R0001.
    /// </summary>
    public enum C2EPR_FW_Version
    {
        [Description("S.116_R.0.0.1")]
        S116_R0001,
        [Description("S.211_R.0.0.1")]
        S211_R0001,
        [Description("Not Set")]
        Not_Set
    }

    /// <summary>
    /// eTBTDevice and eTBTHost are aliases of Device (1) and Host (0), while eTBTNone is 10, and 8
    /// and 9 have no name. Host is 0, so a type that is never assigned reads as Host.
    /// </summary>
    public enum TBTDeviceType
    {
        Host = 0,
        Device = 1,
        Other = 2,
        AR_TBT = 3,
        Device_4x = 4,
        Device_TBT2_1 = 5,
        DGPU = 6,
        Dock = 7,
        eTBTDevice = Device,
        eTBTHost = Host,
        eTBTNone = 10,
        Host_2x = 11,
        Host_TBT2_0 = 12,
        Rev3Controller = 13,
        Rev3Tester = 14,
        TypeAC = 15,
        Typecd = 16,
        Unknown = 17,
    };

    /// <summary>
    /// Unknown takes 2 implicitly. Device here is 5, unrelated to TBTDeviceType.Device (1), so
    /// casting between the two enums changes the meaning.
    /// </summary>
    public enum TBTPoweredtype
    {
        [Description("Self Powered")]
        Self_Powered = 0,
        [Description("Bus Powered")]
        Bus_Powered = 1,
        [Description("Unknown")]
        Unknown,
        Both = 3,
        BothDeviceHost = 4,
        Device = 5,
        InstrinsicsMarker = 6,
        NoninstrsicEMarker = 7,
    };

    /// <summary>
    /// TBT3 is a second name for TBT_3 (0), the value of a field that is never assigned, and
    /// Undefined is 4.
    /// </summary>
    public enum TBTVersion
    {
        TBT_3 = 0,
        TBT_4 = 1,
        EPR = 2,
        TBT2 = 3,
        TBT3 = TBT_3,
        Undefined = 4,
    };

    /// <summary>
    /// Each charge or discharge mode has two texts that differ in the case of "charging" or
    /// "discharging": a Description and an EnumMember value. Newtonsoft's StringEnumConverter,
    /// where it is applied, writes and reads the EnumMember text, such as "Time based Charging",
    /// while a Description lookup gives "Time based charging".
    /// </summary>
    public enum TestChargerType
    {
        [Description("Unknown")]
        [EnumMember(Value = "Unknown")]
        Unknown,

        [Description("Time based charging")]
        [EnumMember(Value = "Time based Charging")]
        Time_based_charging,

        [Description("Current based charging")]
        [EnumMember(Value = "Current based Charging")]
        Current_based_charging,

        [Description("SoC based charging")]
        [EnumMember(Value = "SoC based Charging")]
        SoC_based_charging,

        [Description("Temperature based charging")]
        [EnumMember(Value = "Temperature based Charging")]
        Temperature_based_charging,

        [Description("Time based discharging")]
        [EnumMember(Value = "Time based Discharging")]
        Time_based_discharging,

        [Description("Current based discharging")]
        [EnumMember(Value = "Current based Discharging")]
        Current_based_discharging,

        [Description("SoC based discharging")]
        [EnumMember(Value = "SoC based Discharging")]
        SoC_based_discharging,

        [Description("Temperature based discharging")]
        [EnumMember(Value = "Temperature based Discharging")]
        Temperature_based_discharging,
        /// <summary>
        /// The Exit names are aliases of the matching mode, for example SocBasedExit is
        /// SoC_based_charging (3) and SocBasedDischargeExit is SoC_based_discharging (7). None is
        /// 10, so 9 has no name.
        /// </summary>
        CurrentBasedExit = Current_based_charging,
        None = 10,
        SocBasedDischargeExit = SoC_based_discharging,
        SocBasedExit = SoC_based_charging,
        TemperatureBasedDischargeExit = Temperature_based_discharging,
        TemperatureBasedExit = Temperature_based_charging,
        TimeBasedDischargeExit = Time_based_discharging,
        TimeBasedExit = Time_based_charging,
    }

    /// <summary>
    /// Horizontal is 0, so a zoom option that is never assigned is a horizontal zoom.
    /// </summary>
    public enum SignalPlotZoomOptions
    {
        Horizontal,
        Vert_Scale,
        Vert_Pan
    }

    /// <summary>
    /// ABSOLUTE is 0 and PERCENTAGE is 1, the same as the first two members of RefType.
    /// </summary>
    public enum ReferenceType
    {
        ABSOLUTE,
        PERCENTAGE,
    };

    /// <summary>
    /// RefType repeats ABSOLUTE (0) and PERCENTAGE (1) from ReferenceType and adds Voltage (2). An
    /// int cast from ReferenceType keeps the meaning, but Voltage cast back gives an unnamed
    /// ReferenceType value.
    /// </summary>
    public enum RefType
    {
        ABSOLUTE,
        PERCENTAGE,
        Voltage = 2,
    };

    /// <summary>
    /// ERROR is 0, so an RD that is never assigned reads as ERROR.
    /// </summary>
    public enum RD
    {
        ERROR,
        RDN,
        RDP,
        NEUTRAL
    };

    /// <summary>
    /// YES is 0, so a field that is never assigned reads YES rather than NOTDEFINED (2).
    /// </summary>
    public enum DMoreThan3A
    {
        YES,
        NO,
        NOTDEFINED
    }

    /// <summary>
    /// NONE is 9 and DEFAULT is 10. An activity that is never assigned reads ZOOM_IN (0).
    /// </summary>
    public enum SignalActivity
    {
        ZOOM_IN,
        ZOOM_OUT,
        PAN,
        FIT,
        UNDO,
        MOVE,
        SCREEN_SHOT,
        UpdateMarkerH,
        UpdateMarkerV,
        NONE,
        DEFAULT
    };

    /// <summary>
    /// The keys from CS_LicenseList to DEBUG_SAVE_RAW_CCLINE_DATA take 0 to 101 in declaration
    /// order with no explicit numbers, and APDOsupported starts the explicit run at 102. A key
    /// added inside that first run shifts every later key by one and makes
    /// DEBUG_SAVE_RAW_CCLINE_DATA share 102 with APDOsupported.
    /// </summary>
    public enum PropertyItem
    {
        CS_LicenseList,
        CS_C2IpAddress,
        CS_C2PortNumber,
        CS_TesterStatus,
        CS_FirmwareVersion,
        CS_SerialNumber,
        CS_IPConfigType,
        CS_IPAddressHistory,
        CS_EloadVersion,

        PC_TestCable_P1,
        PC_PortInfoSource_P1,
        PC_DutType_P1,
        PC_VifFilePath_P1,

        PC_DutType_P2,
        PC_TestCable_P2,
        PC_PortInfoSource_P2,
        PC_VifFilePath_P2,

        PC_IsCompliaceMode,
        PC_VifFileName,
        PC_ProductCapabilityProps,

        MW_RunState,

        RG_ReportSaveLocation,
        RG_Manufacturer,
        RG_Model_Number,
        RG_Serial_Number,
        RG_Test_Lab,
        RG_Test_Engineer,
        RG_Remarks,
        RG_ReportPath,

        TC_PD3_Configuration,
        TC_Functional_Configuration,
        TC_DP_Alt_Configuration,
        TC_QC3_Configuration,
        TC_QC4_Configuration,
        TC_SPT_Configuration,
        TC_TBT_Configuration,
        TC_Certification,
        TC_Deterministic_Configuration,
        TC_PD2_Configuration,
        TC_CB_Configuration,
        TC_BC_1_2_Configuration,
        TC_MFI_Charger_Configuration,
        TC_PDM_Configuration,
        TC_USBPDFunc_Configuration,
        C2_CalibrationData,
        C2TesterStatus,
        C2_Common_TestConfiguration,

        /// <summary>
        /// UnKnown is 47, inside the implicit run. Because CS_LicenseList is 0, a key that is never
        /// assigned reads CS_LicenseList, not UnKnown.
        /// </summary>
        UnKnown,

        SOURCETYPE,

        LANE0_FILE,
        CC_LINE_CHANNEL,
        REPORT_DUT_MANUFACTURER,
        REPORT_DUT_MODEL_NUM,
        REPORT_DUT_SERIAL_NUM,
        REPORT_TEST_LAB,
        REPORT_TEST_ENGINEER,
        REPORT_TEST_REMARKS,
        SELECT_RX_MASK_TEST,
        SUPPLY_INPUT_VOLTAGE,
        UUT_RX_MASK_SELECTION,
        UUT_TYPE,

        SELECT_VBUS_SOURCE,
        SELECT_TX_MASK_TEST,
        VALIDATE_RP,
        FUNCTIONAL_TEST_DELAY_SEC,
        PPS_VOLT_INC_STEPS,
        PROP_NOISEFLOOR_SELECTION,
        PROP_NOISEFLOOR_VALUE,
        SELECT_TEST_ON,
        ROOM_TEMP,
        ETHERNET_BUFFER_SIZE,
        CC_C2_CONFIG,
        CC_CONFIG_SEND_MESSAGE,
        CC_IR_DROP_CALIBRATION,
        CC_CONFIG_REQUEST_MESSAGE,
        CC_FIVE_PORT_CONFIG,
        ProjectName,
        DEBUG_LOG_RAW_LSADC_DATA,
        DEBUG_LOG_CC_LINE_DATA,
        HSADC_OFFSET_POS,
        HSADC_OFFSET_NEG,

        GRD_CAL_METHOD,

        ISADMINMODE,
        EnableMISCAssertions,
        ControllerSelfTestReRunCount,
        ISGEN2DEFVALUE,
        IS_SAVE_CSV,
        APP_MODE,
        PDMSWImplementation,
        PDMStramerControl,
        C2EPR_BB_FW,
        C2EPR_PPS_FW,
        C2EPR_Eload_FW,
        ITERATION_COUNT,
        TBT_Self_Test,

        TEMPERATURE_LOG,

        TEMPERATURE_LOG_DURATION,

        ISHTMLREPORT_FORMAT,
        EnableAllAssertions,

        DEBUG_SAVE_RAW_LSADC_DATA,

        DEBUG_SAVE_RAW_HSADC_DATA,
        DEBUG_SAVE_RAW_CCLINE_DATA,
        /// <summary>
        /// From here on, many names are aliases of a key declared elsewhere, including keys further
        /// down, such as Functionality = MOI_Func_Configuration (210). C# resolves those forward
        /// references, so each alias is the same key as its target.
        /// </summary>
        APDOsupported = 102,
        applicationMOIConfigurations = 103,
        APPLICATION_RESP_ERR_RESP_FLAG = 104,
        AssignedIp = 105,
        AttachedDeviceType = 106,
        BatteryBoardTestCapsule = 107,
        BC_1_2 = 108,
        BC_1_2_Configuration = 109,
        BCFunctional_ConfigInfo = 110,
        BCSwitchOn = 111,
        BdayDetails = 112,
        BoardInformation = 113,
        C2Dut = 114,
        C2FWAndEloadFWVersion = 115,
        C2HWConnStatus = 116,
        C2HWLicense = 117,
        C2IpAddress = 118,
        C2PDTestProjectName = 119,
        C2Port = 120,
        C2SerialNo = 121,
        CBCometBoardCalibrationValue = 122,
        CB_ConfigInfo = 123,
        CBConfiguration = 124,
        CB_Reu_PropertyBag = 125,
        Certification = 126,
        /// <summary>
        /// COMMONCONFIG, and further down PDConfigurationModel, are both aliases of CC_C2_CONFIG
        /// (71), so a lookup under either name is a lookup under that key.
        /// </summary>
        COMMONCONFIG = CC_C2_CONFIG,
        CommonConfigInfo = 128,
        CommonCurrentLoopNumber = 129,
        CommonTestCaseCfg = CommonConfigInfo,
        CommonTestConfiguration = 131,
        CommonTestSelectStatus = 132,
        CompleteDataRetrieved = 133,
        Compliance = 134,
        ConfigC2 = 135,
        ConfigurationMismatchChkStatus = 136,
        ConnStatus = C2HWConnStatus,
        Controller_ID = 138,
        CurrentLoopNumber = 139,
        CurrentPdoInfo = 140,
        CurrentTestcaseType = 141,
        CurrentTriggerValue = 142,
        DETConfigInfo = 143,
        Deterministic = 144,
        DeterministicConfiguration = 145,
        DeviceType = 146,
        DeviceTypeForManual = 147,
        DeviceTypeInput_P2 = 148,
        DeviceType_P1 = 149,
        DeviceType_P2 = 150,
        DeviceTypeSelected = 151,
        DIPConfigInfo = 152,
        DPAlt = 153,
        DpAltConfiguration = 154,
        DpHpdInformationStatus = 155,
        DpStatus = 156,
        DUT_Information = 157,
        /// <summary>
        /// DUTType is an alias of DeviceType_P1 (149), not PC_DutType_P1 (11), so those two names
        /// are different keys.
        /// </summary>
        DUTType = DeviceType_P1,
        EloadVerForClientZip = 159,
        EloadVersion = 160,
        FivePortConfiguration = 161,
        FivePortTestConfig = 162,
        FiveTestingConfigModal = 163,
        FunctionalConfiguration = 164,
        Functionality = MOI_Func_Configuration,
        FWVersion = 166,
        GenericExternalUsbPdSource = 167,
        GRLUSBPD2EthBufferSize = 168,
        HardwareInitializationStatus = 169,
        INI_FIleDownloadPath = 170,
        initialization_error = 171,
        IpConfigType = 172,
        IRDropCalibration = 173,
        IRDropCalibration_ConfigProperties = 174,
        IRDropCalModal = 175,
        IsAppModeCTS = 176,
        /// <summary>
        /// IsBrivatraComplianceMode and IS_COMPLIANCE_APP are both aliases of PC_IsCompliaceMode
        /// (17), one key under three names.
        /// </summary>
        IsBrivatraComplianceMode = PC_IsCompliaceMode,
        IsBrowserMode = 178,
        IsComplainceTestReport = 179,
        IS_COMPLIANCE_APP = PC_IsCompliaceMode,
        IsContinuousTest = 181,
        IS_GEN2_DEF_GRAD_OFF_VAL = 182,
        IsLoopCompleted = 183,
        IS_SAVE_CSV_FILE = 184,
        IS_TAKE_TBT_RESISTANCE_DATA_FROM_JSON = 185,
        /// <summary>
        /// IsVifFileUploaded has the same value, 271, as ProductCapability_IsExecutionModeSingle,
        /// so a lookup under either name reaches the same entry. IsVIfileLoaded (187) and
        /// IsVIFLoaded (188) are separate keys.
        /// </summary>
        IsVifFileUploaded = ProductCapability_IsExecutionModeSingle,
        IsVIfileLoaded = 187,
        IsVIFLoaded = 188,
        LastSetPDAppMode = 189,
        LastVisitedTestCase = 190,
        Licence = 191,
        LoopCount = 192,
        /// <summary>
        /// Manufacturer, ModelNumber, SerialNumber and the ReportInput names are aliases of the
        /// REPORT_ keys 51 to 56. RG_Manufacturer and the other RG_ keys (21 to 28), and
        /// ManufacturerName (194), are separate keys.
        /// </summary>
        Manufacturer = REPORT_DUT_MANUFACTURER,
        ManufacturerName = 194,
        MfiChargerConfiguration = 195,
        MFI_Charger_PropertyBag = 196,
        MFiEnableStatus = 197,
        MFIFunctional_ConfigInfo = 198,
        ModelNumber = REPORT_DUT_MODEL_NUM,
        Moi_BC1_2 = BCFunctional_ConfigInfo,
        MOI_BC1_2TEST_CONFIGURATION = BCFunctional_ConfigInfo,
        Moi_Cb = CB_ConfigInfo,
        MOI_CBCHARGER_CONFIGURATION = CB_ConfigInfo,
        MOI_Certification_LSB = 204,
        MoiCertificationType = 205,
        MOI_Det_Configuration = DETConfigInfo,
        Moi_DeterministicCharger = DETConfigInfo,
        Moi_DpAlt = DIPConfigInfo,
        MOI_DP_Alt_Mode_Configuration = DIPConfigInfo,
        MOI_Func_Configuration = 210,
        Moi_Functional = MOI_Func_Configuration,
        Moi_MfiCharger = MFIFunctional_ConfigInfo,
        MOI_MFI_CHARGER_TEST_CONFIGURATION = MFIFunctional_ConfigInfo,
        Moi_Pd2 = PD2_ConfigInfo,
        MOI_PD2_CONFIGURATION = PD2_ConfigInfo,
        MOI_PD3_Configuration = PD3_ConfigInfo,
        Moi_PDM = PDMConfigInfo,
        MOI_PDM_Configuration = PDMConfigInfo,
        Moi_Qc3 = QC3ConfigInfo,
        MOI_QC3_Configuration = QC3ConfigInfo,
        Moi_Qc4 = QC4ConfigInfo,
        MOI_QC4_Configuration = QC4ConfigInfo,
        Moi_Spt = SPTConfigInfo,
        MOI_SPT_Configuration = SPTConfigInfo,
        MOI_TBT_Configuration = TBTConfigInfo,
        MOITestReportDlgRemarks = 226,
        Moi_Thunderbolt = TBTConfigInfo,
        Moi_USBPD3 = PD3_ConfigInfo,
        MsoEnableStatus = 229,
        OBTCOMPort = 230,
        OBTIPAddress = 231,
        OsTypeSupportedModelEnable = 232,
        OsTypeSupportedModelNumber = 233,
        PD2 = 234,
        PD2_0_INJECTION_GLITCH_FILTER_ENABLED_HIDDEN = 235,
        PD2_0_TIME_FILTER_HIDDEN = 236,
        PD2_ConfigInfo = 237,
        Pd2Configuration = 238,
        PD3 = 239,
        PD3_ConfigInfo = 240,
        Pd3Configuration = 241,
        PD3Data = 242,
        Pd3_SinkDeviceResetStatus = 243,
        Pd3_SourceDeviceResetStatus = 244,
        Pd3_SuddenAcpOffStatus = 245,
        Pd3_UnknownSinkDevicePresenceStatus = 246,
        PD_BootFirmwareVersion = 247,
        PD_CalData = 248,
        PDConfigurationModel = CC_C2_CONFIG,
        PdDeviceActive = 250,
        PD_FirmwareVersion = 251,
        PD_FpgaBootVersion = 252,
        PD_FpgaVersion = 253,
        PD_HW_CompatibilityVersion = 254,
        PD_HwVersion = 255,
        PDM = PDMConfigInfo,
        PDMainMoiCommonTestConfigDlg = 257,
        PDMainMoiTestReportDlgReportSavePath = 258,
        PDMainMoiTestReportDlgTestEngineer = 259,
        PDMainMoiTestReportDlgTestLab = 260,
        PDMainMoiVendorInfoDlgManufacturer = 261,
        PDMainMoiVendorInfoDlgModelNumber = 262,
        PDMainMoiVendorInfoDlgSerialNumber = 263,
        PDMConfigInfo = 264,
        /// <summary>
        /// This member has the same name as the PdState enum, but inside PropertyItem it is just
        /// key 324, the same as USB_PDStates.
        /// </summary>
        PdState = USB_PDStates,
        PORT_AUTO_CONNECTED = 266,
        PowerCyclePortStatus = 267,
        PPSStatusQueryIntervalMilliSec = 268,
        PreviouslyFailed = 269,
        ProductCapabilityDetails = ProductCapability_ProductCapabilityProps,
        ProductCapability_IsExecutionModeSingle = 271,
        ProductCapability_ProductCapabilityProps = 272,
        ProductCapabilityProps = 273,
        ProductCapability_VIF_File_Name = 274,
        ProductName = 275,
        PRPID_CommonPortTestConfigurations = 276,
        QC3ConfigInfo = 277,
        Qc3Configuration = 278,
        QC4 = 279,
        QC4ConfigInfo = 280,
        Qc4Configuration = 281,
        QCLegacy = 282,
        QuickPassString = 283,
        Remarks = 284,
        RepeatFailedTest = 285,
        RepeatNum = 286,
        ReportFolderPath = 287,
        ReportInputManufacturer = REPORT_DUT_MANUFACTURER,
        ReportInputModelNumber = REPORT_DUT_MODEL_NUM,
        ReportInputRemarks = REPORT_TEST_REMARKS,
        ReportInputSerialNumber = REPORT_DUT_SERIAL_NUM,
        ReportInputTestEngineer = REPORT_TEST_ENGINEER,
        ReportInputTestLab = REPORT_TEST_LAB,
        ReportsFilePath = 294,
        /// <summary>
        /// REQUESTMESSAGE is a key of its own, 295, while SENDMESSAGE is an alias of
        /// CC_CONFIG_SEND_MESSAGE (72). RequestMessage is therefore a different key from
        /// CC_CONFIG_REQUEST_MESSAGE (74).
        /// </summary>
        REQUESTMESSAGE = 295,
        RequestMessage = REQUESTMESSAGE,
        RequestMessageModal = 296,
        SelctedTestcaseType = 297,
        SelectedTestCableType = 298,
        SelectedTestcaseName = 299,
        SelectedTriggerSetting = 300,
        SENDMESSAGE = CC_CONFIG_SEND_MESSAGE,
        SendMessage = SENDMESSAGE,
        SendMessageModal = CC_CONFIG_SEND_MESSAGE,
        SerialNumber = REPORT_DUT_SERIAL_NUM,
        Shared_PD_Spec_Revision = 304,
        ShowCommonTestMessage = 305,
        SourceType = SOURCETYPE,
        SPT = SPTConfigInfo,
        SPTConfigInfo = 307,
        SptConfiguration = 308,
        SPTEnableStatus = 309,
        TBTAlt = TBTConfigInfo,
        TBTConfigInfo = 311,
        TbtConfiguration = 312,
        TbtLoadCnt = 313,
        TestCable_P1 = 314,
        TestCable_P2 = 315,
        TestEngineer = 316,
        Tester = 317,
        TesterStatus = 318,
        TestLab = 319,
        UIPopUpCountSet = 320,
        USBPD = 321,
        USBPDConfigInfo = 322,
        USBPD_FUN_GENERIC_UI_CONTROL_DETAILS = 323,
        USB_PDStates = 324,
        VIFirst5LinesJSON = 325,
        VIIFilePath_P1 = 326,
        VIIFilePath_P2 = 327,
        VisitedManualTestcase = 328,
        VisitedTestCase = 329,
        WaveForm_FileName = 330,
        DebEnableRxFilter = 331,
        GetCap_Disable = 332,
        LogBMCDecoded = 333,
        SaveRawCCLineToFile = 334,
        SaveRawHSADCToFile = 335,
        SaveRawLSADCToFile = 336,
        TIMER_CC_ASSERT = 337,
        IsGraphicalView_ENABLED = 338,
        AA_LASTSTATE_CONFIG = 339,
        PID_QC3_0_Chmb_Temp = 340,
        /// <summary>
        /// VOLTAGE_ITERATION is the highest key, 341. A key placed after it without a number would
        /// take 342.
        /// </summary>
        VOLTAGE_ITERATION = 341,
    }

    /// <summary>
    /// CONTROL is 8, TextProperty is given 9, the next value anyway, and Field takes 10.
    /// </summary>
    public enum PropertyType
    {
        INT,
        BOOL,
        DOUBLE,
        FLOAT,
        STRING,
        OBJECT,
        DIRECTORY_PATH,
        FILE_PATH,
        CONTROL,
        TextProperty = 9,
        Field,
    }

    /// <summary>
    /// VifFileInput is 0, so a source that is never assigned reads as VifFileInput.
    /// </summary>
    public enum VifValueSource
    {
        VifFileInput,
        DeviceReturnedInput
    }

    /// <summary>
    /// These 13 conditions are numbered 0 to 12 in an order of their own that differs from
    /// PDM_TestConditions. REV2_SRC is 0 where Rev2Src is 1, and REV3_CHKD_SRC is 2 where
    /// Rev3ChkdSrc is 6, so converting between the two goes by name, not by cast.
    /// </summary>
    public enum TestCondition
    {
        REV2_SRC,
        REV2_SNK,
        REV3_CHKD_SRC,
        REV3_CHKD_SNK,
        REV3_UNCHKD_SRC,
        REV3_UNCHKD_SNK,
        REV2_VCMIN_END,
        REV2_VCMID_END,
        REV2_VCMAX_END,
        REV3_VCMIN_END,
        REV3_VCMID_END,
        REV3_VCMAX_END,
        NONE
    }

    /// <summary>
    /// Numbering starts at Rev2Src = 1, so a field that is never assigned is 0, which no member
    /// names. The members with a Description run 1 to 21, None is 22, and _0UFP continues
    /// explicitly at 23.
    /// </summary>
    [Serializable]
    public enum PDM_TestConditions
    {
        [Description("Rev2Src")]
        Rev2Src = 1,
        [Description("Rev2Snk")]
        Rev2Snk,
        [Description("Rev2VcMinEnd")]
        Rev2VcMinEnd,
        [Description("Rev2VcMidEnd")]
        Rev2VcMidEnd,
        [Description("Rev2VcMaxEnd")]
        Rev2VcMaxEnd,
        [Description("Rev3ChkdSrc")]
        Rev3ChkdSrc,
        [Description("Rev3ChkdSnk")]
        Rev3ChkdSnk,
        [Description("Rev3UnchkdSrc")]
        Rev3UnchkdSrc,
        [Description("Rev3UnchkdSnk")]
        Rev3UnchkdSnk,
        [Description("Rev3VcMinEnd")]
        Rev3VcMinEnd,
        [Description("Rev3VcMidEnd")]
        Rev3VcMidEnd,
        [Description("Rev3VcMaxEnd")]
        Rev3VcMaxEnd,
        [Description("Rev3ChkdSrc5VAC")]
        Rev3ChkdSrc5VAC,
        [Description("Rev3ChkdSrc5VDC")]
        Rev3ChkdSrc5VDC,
        [Description("Rev3ChkdSrcHiVAC")]
        Rev3ChkdSrcHiVAC,
        [Description("Rev3ChkdSrcHiVDC")]
        Rev3ChkdSrcHiVDC,
        [Description("Rev3ChkdSnk5V")]
        Rev3ChkdSnk5V,
        [Description("Rev3ChkdSnkHiV")]
        Rev3ChkdSnkHiV,
        [Description("Rev3ChkdSnkEPR")]
        Rev3ChkdSnkEPR,
        [Description("Rev3ChkdSrcEPRVDC")]
        Rev3ChkdSrcEPRVDC,
        [Description("Rev3ChkdSrcEPRVAC")]
        Rev3ChkdSrcEPRVAC,
        [Description("")]
        None,
        _0UFP = 23,
        _1UFP = 24,
        CBL_TestCond1 = 25,
        CCStates_Connected = 26,
        CCStates_Locked = 27,
        Cond1 = 28,
        Cond2 = 29,
        CUSTOM_MODE = 30,
        DEBUG_MODE = 31,
        Default = 32,
        DRPSourcewoACTGRLcblcuffedEPSpdosV1 = 33,
        DRPSourcewoACTGRLcblcuffedEPSpdosV1_Neg_High_temp_Alert = 34,
        DRPSourcewoACTGRLcblcuffedEPSpdosV2 = 35,
        DRPSourcewoACTGRLcblcuffedEPSpdosV2_Neg_High_temp_Alert = 36,
        DRPSourcewoACTGRLcblcuffedEPSpdosV3 = 37,
        DRPSourcewoACTGRLcblcuffedEPSpdosV4 = 38,
        DRPSourcewoActiveBRIVATRACable = 39,
        DRPSourcewoActiveBRIVATRACable_2 = 40,
        DUT_AS_UFP = 41,
        DUT_GetSinkCap_WithFRS_OptSnkPDO = 42,
        EPR_CableOperates3A = 43,
        EPR_Contract_NGC = 44,
        EprEnteredWhenChunkedExtendedMessageSupported = 45,
        EPR_Enter_Failed_by_Cable = 46,
        EPRMODEIDRECVTEST = 47,
        EPR_mode_Request = 48,
        EPRSNK3_6 = 49,
        EPR_Src_PDO_Condition1 = 50,
        EPR_Src_PDO_Condition8 = 51,
        EXIT_EPR = 52,
        FINAL_TEST = 53,
        GotoMin = 54,
        GotoMin_Dwnstream = 55,
        HIGH_ALT_MODE_MANAGER = 56,
        ILOAD_100_Percent_At_15v = 57,
        ILOAD_100_Percent_At_20v = 58,
        ILOAD_100_Percent_At_5v = 59,
        ILOAD_Open_At_15V = 60,
        ILOAD_Open_At_20V = 61,
        ILOAD_Open_At_5V = 62,
        LOW_ALT_MODE_MANAGER = 63,
        MANUAL_MODE = 64,
        MaxV_PD2 = 65,
        MaxV_PD3 = 66,
        MidV_PD3 = 67,
        MinV_PD2 = 68,
        MinV_PD3 = 69,
        NoiseIN_And_SINK_1x = 70,
        NoiseIN_And_SINK_2x = 71,
        NO_SNK = 72,
        NotSet = 73,
        PD3_TestCondition12 = 74,
        PD3_TestCondition13 = 75,
        PD3_TestCondition4 = 76,
        PD3_TestCondition5 = 77,
        PDM_TEST_PD_EPR_SRC_CBL_1_DR_SRC_EPR_ENT_EXT_FAIL_3_6 = 78,
        PD_REV2 = 79,
        PDTestCond_1PassiveCable = 80,
        PPS = 81,
        PPSv3checkCaseEPR_Snk = 82,
        PPSv3UncheckCaseEPR_Snk = 83,
        PRODUCTION_TEST = 84,
        Rev2xSourceCap = 85,
        Rev3xSourceCap = 86,
        SinkAssrtFRS_FRSwapToInitRcvrTestProc = 87,
        Snk_PD2 = 88,
        Snk_PD3 = 89,
        Snk_Unchunked_PD3 = 90,
        Sprw_Srcchk = 91,
        Src_PD2 = 92,
        Src_PD3 = 93,
        Src_Unchunked_PD3 = 94,
        SRC_WITH_UNCONSTRAINED_PD_PWR = 95,
        TC15 = 96,
        TC_16 = 97,
        TEST_3p2_18_UUT_Source_Sink_EPR_Entry_Success_Sink_Get_Src_Cap_Succeeds_and_EPR_Src_Cap_Message_Containing_SPRPDOs = 98,
        TestCondition7 = 99,
        TestConditionSRC1 = 100,
        TestConditionSRC2 = 101,
        UnKnown = 102,
        ValidationForA_AECD_MessageChunking = 103,
        ValidationForA_AECD_MessageChunking_Chunking_Capable = 104,
        ValidationForA_AEPD_MessageChunking = 105,
        ValidationForA_AEPD_MessageChunking_Chunking_Capable = 106,
        ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAECD = 107,
        ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAEPD = 108,
        ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAE_PD = ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxAEPD,
        ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxPPS = 109,
        ValidationForAMSMsgChunkDiscardbyUFP_AMSMaxPPS_ChunkingCapable = 110,
        Validation_UFP_PPSYes = 111,
        Validation_UFP_Support_AMSMaxAECD_PPSNo = 112,
        Validation_UFP_Support_AMSMaxAEPD_PPSNo = 113,
        VCONN0V = 114,
        VCONN5V = 115,
        VIF_CableOperates5A = 116,
        VoltageAdvisorySupport_UFP = 117,
        /// <summary>
        /// The explicit run ends at VoltageAdvisorySupport_UFP = 117. The ten members from INVALID
        /// to EPR_Src_Cap_VIFNotSupported take 118 to 127 implicitly, so inserting one here shifts
        /// those after it.
        /// </summary>
        INVALID,
        _3_OHM_,
        _4_OHM_,
        _5_OHM_,
        _10_OHM_,
        _11_OHM_,
        _12_OHM_,
        EPR_Entry_Fail_EPR_Mode_Capable_not_set_in_RDO,
        EPR_Src_Cap_VIFSupported,
        EPR_Src_Cap_VIFNotSupported,
    };

    /// <summary>
    /// P1FWHeader to P2RawData take 0 to 3, and the PACKET_RAW_DATA members are given 4 to 7, the
    /// numbers they would take anyway.
    /// </summary>
    public enum PacketDataFileRaWData
    {
        P1FWHeader,
        P1RawData,
        P2FWHeader,
        P2RawData,
        PACKET_RAW_DATA_CcLine_PD1 = 4,
        PACKET_RAW_DATA_CcLine_PD1Header = 5,
        PACKET_RAW_DATA_CcLine_PD2 = 6,
        PACKET_RAW_DATA_CcLine_PD2Header = 7,
    }

    /// <summary>
    /// Each licence is a single bit, from C2_Module (bit 0, value 1) to CT2Probe (bit 23), so
    /// licences can be combined with |. The enum has no [Flags] attribute, so ToString of a
    /// combination such as C2_Module | EPR_Test (3) prints the number. A value that is never
    /// assigned is 0, which no member names.
    /// </summary>
    public enum VDPWR_hardwareLicense
    {
        [Description("SPR - 100W")]
        C2_Module = 1 << 0,
        [Description("EPR - 240W")]
        EPR_Test = 1 << 1,

        [Description("USB-C Functional Tests")]
        Func_Test = 1 << 13,

        [Description("IEC 62368-1 Conformance")]
        IEC_Test = 1 << 16,
        [Description("IEC 62680-1-3/IEC 62368-1 Conformance")]
        IEC_62680_Conformity = 1 << 17,

        [Description("USB-PD-functionality")]
        USB_PD_functionality = 1 << 19,
        TD1 = 1 << 20,
        TD2 = 1 << 21,
        TD4 = 1 << 22,
        CT2Probe = 1 << 23,
        /// <summary>
        /// NONE is (1 &lt;&lt; 19) + 1 = 524289, the same bits as C2_Module | USB_PD_functionality.
        /// ToString of that combination prints NONE, and a mask test for either of those bits is
        /// true on NONE.
        /// </summary>
        NONE = (1 << 19) + 1
    }

    /// <summary>
    /// The panels take 0 to 14 in the order declared, so PRE_REQUISITE is the value of a field that
    /// is never assigned.
    /// </summary>
    public enum PanelType
    {
        PRE_REQUISITE,
        INSTRUMENT,
        TEST_CONDITION,
        TEST_SELECTION,
        CUSTOM,
        PROPERTIES,
        LIMITS,
        OPTIONS,
        TRIGGER,
        RUN,
        RESULT,
        EXPORT,
        REPORT,
        CUSTOM_RESULTS,
        SEARCH
    };

    /// <summary>
    /// Four_Port is 3, not 4, so the number matches the port count only for Single_Port and
    /// Two_Port, and (PortCount)4 is an unnamed value.
    /// </summary>
    public enum PortCount
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Single Port")]
        Single_Port = 1,
        [Description("Two Port")]
        Two_Port = 2,
        [Description("Four Port")]
        Four_Port = 3,
        // Other names the callers use for the counts above; Triple, MultiPort and TypeA_TypeB_TypeC are counts of their own.
        Dual = Two_Port,
        Dual_Port = Two_Port,
        DUALPORT = Dual_Port,
        eDualTypeC = Two_Port,
        eNone = Unknown,
        eSinglePortAPI = Single_Port,
        eSingleTypeC = Single_Port,
        Four = Four_Port,
        FourPort = Four_Port,
        MultiPort = 11,
        NONE = Unknown,
        Portcnt1 = Single_Port,
        Portcnt2 = Two_Port,
        PortDual = Two_Port,
        PortSingle = Single_Port,
        Single = Single_Port,
        SinglePort = Single_Port,
        Triple = 18,
        Two = Two_Port,
        TwoPort = Two_Port,
        TypeA_TypeB_TypeC = 20,
        TBT_1 = Two_Port,
    }
    /// <summary>
    /// Each value is one less than its port count, with _1_port at 0, so a raw count cast to this
    /// enum lands on the next member up. Unknown is 2.
    /// </summary>
    public enum QC3PortEnum
    {
        [Description("Single_Port")]
        _1_port = 0,
        [Description("Two_Port")]
        _2_port = 1,
        [Description("Unknown")]
        Unknown = 2
    }
    /// <summary>
    /// QC4p0 (5) is separate from QC4 (0), while QC4PLUS is only an alias of QC4Plus (1). Not_Set
    /// is 3, so a field that is never assigned reads QC4.
    /// </summary>
    public enum QC4DUTTypeEnum
    {
        QC4,
        QC4Plus,
        QC5,
        Not_Set,
        NOT_QC = 4,
        QC4p0 = 5,
        QC4PLUS = QC4Plus,
        QC4_Plus_5_0 = 6,
    }

    /// <summary>
    /// Non_PD_Mode is 0, so it is the value of a field that is never assigned. Only the first three
    /// members carry a Description.
    /// </summary>
    public enum QCDUTSuppots
    {
        [Description("Non-PD")]
        Non_PD_Mode = 0,
        [Description("PD")]
        PD_Mode = 1,
        [Description("Unknown")]
        Unknown = 2,
        Legacy = 3,
        QC_Legacy_and_PD = 4,
        None = 5,
    }

    /// <summary>
    /// Powerbank is an alias of Power_bank (1). Power_Adaptor (0) is the value of a field that is
    /// never assigned.
    /// </summary>
    public enum QCDUTtype
    {
        [Description("Power_Adaptor")]
        Power_Adaptor = 0,
        [Description("Power_bank")]
        Power_bank = 1,
        [Description("Car_Charger")]
        Car_Charger = 2,
        Unknown = 3,
        MTK_Tianma = 4,
        Powerbank = Power_bank,
        Sink = 5,
        None = 6,
    }

    /// <summary>
    /// standard (5) is a different value from Standard_Cable (1), and only the first two members
    /// carry a Description.
    /// </summary>
    public enum QCConnectorTypeCableType
    {
        [Description("Spl_Emarker_Cable")]
        Spl_Emarker_Cable = 0,
        [Description("Standard_Cable")]
        Standard_Cable = 1,
        Others = 2,
        FullFeature = 3,
        NORMAL = 4,
        standard = 5,
        TypeAndTypeAC = 6,
        TypeAndTypeC = 7,
    }

    /// <summary>
    /// TypeC is an alias of TYPE_C (10), which differs from TypeC_TypeC (1) and uTypeC (11).
    /// </summary>
    public enum QCconnectorType
    {
        [Description("TypeA_TypeC")]
        TypeA_TypeC = 0,
        [Description("TypeC_TypeC")]
        TypeC_TypeC = 1,
        Others = 2,
        C = 3,
        Captive = 4,
        Captive_Cable = 5,
        DCIDC = 6,
        MICRO_B = 7,
        TypeA = 8,
        TypeB = 9,
        TYPE_C = 10,
        TypeC = TYPE_C,
        uTypeC = 11,
        ZType = 12,
    }

    /// <summary>
    /// NONE is -1, so a channel that is never assigned reads PORTA_VBUS_VOLTAGE (0), not NONE. The
    /// PORTA channels take 0 to 7 in order, and Channel_0 to Channel_2 are second names for the
    /// first three.
    /// </summary>
    [Serializable]
    public enum VDPWR_HSADC_Channel
    {
        NONE = -1,
        PORTA_VBUS_VOLTAGE = 0,
        PORTA_EXT_VBUS_SENSE_VOLTAGE,
        PORTA_VBUS_CURRENT,
        PORTA_CC1_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_CURRENT,
        PORTA_CC2_CURRENT,
        PORTA_Comparator,
        CH0 = 8,
        HSADC_Channel_7 = 9,
        VDPWR_Comparators = 10,
        Channel_0 = PORTA_VBUS_VOLTAGE, Channel_1 = PORTA_EXT_VBUS_SENSE_VOLTAGE, Channel_2 = PORTA_VBUS_CURRENT,
    };

    /// <summary>
    /// The same channel names appear here in a different order, with PORTA_VBUS_CURRENT at 0
    /// instead of 2, so a cast between the two channel enums changes the channel. For example,
    /// PORTA_VBUS_CURRENT (2) of the HSADC enum cast to this one gives PORTA_CC1_CURRENT.
    /// </summary>
    [Serializable]
    public enum VDPWR_LSADC_Channel
    {
        PORTA_VBUS_CURRENT = 0,
        PORTA_CC2_CURRENT,
        PORTA_CC1_CURRENT,
        PORTA_VBUS_VOLTAGE,
        PORTA_CC2_VOLTAGE,
        PORTA_CC1_VOLTAGE,
        PORTA_EXT_VBUS_SENSE_VOLTAGE,
        FREE_CHANNEL_2
    };


    /// <summary>
    /// Any method that takes one StatusObject and returns nothing matches this delegate. Several
    /// such methods can be combined with +=, and invoking the combined delegate calls each in turn.
    /// </summary>
    public delegate void UpdateStatus(StatusObject statusObj);

    /// <summary>
    /// The five kinds take 0 to 4, so C2ConnectivityChange is the value of a field that is never
    /// assigned.
    /// </summary>
    public enum UiMessageType
    {
        C2ConnectivityChange,
        C2TestCaseResultCreated,
        C2StatusLog,
        C2TestRunSummaryLog,
        C2ToastNotification
    }
    /// <summary>
    /// Each member is set to its own number, the numbers are sparse, and the list is not in numeric
    /// order. 0 and every number not listed have no name, so such a value cast from raw data prints
    /// as a number, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum SYNC
    {
        S1_2 = 65,
        S2_0 = 2,
        S2_2 = 66,
        S2_4 = 130,
        S2_5 = 162,
        S2_6 = 194,
        S4_0 = 4,
        S4_2 = 68,
        S4_4 = 132,
        S4_5 = 164,
        S4_6 = 196,
        S5_2 = 69,
        S5_5 = 165,
        S5_6 = 197,
        S6_2 = 70,
        S9_2 = 73,
        S9_5 = 169,
        S9_6 = 201,
        S10_0 = 10,
        S10_1 = 42,
        S10_2 = 74,
        S10_4 = 138,
        S10_5 = 170,
        S10_6 = 202,
        S11_5 = 171,
        S12_2 = 76,
        S13_5 = 173,
        S15_2 = 79,
        S16_2 = 80,
        S18_2 = 82,
        S19_5 = 179,
        S20_2 = 84,
        S21_0 = 21,
        S21_1 = 53,
        S21_2 = 85,
        S21_3 = 117,
        S21_4 = 149,
        S21_5 = 181,
        S21_6 = 213,
        S21_7 = 245,
        S22_0 = 22,
        S22_1 = 54,
        S22_2 = 86,
        S22_4 = 150,
        S22_5 = 182,
        S23_5 = 183,
        S25_5 = 185,
        S26_0 = 26,
        S26_1 = 58,
        S26_2 = 90,
        S26_4 = 154,
        S26_5 = 186,
        S27_5 = 187,
        S29_5 = 189,
        S31_0 = 31,
        S31_2 = 95,
        S31_4 = 159,
        S31_5 = 191,
        S31_6 = 223
    }

    /// <summary>
    /// Numbering starts at 1 and skips 12, so 0 and 12 have no name, and
    /// ConnectionSetup_UpdateFirmware_sec is 13.
    /// </summary>
    public enum SpinnerDescriptionMapping
    {
        ConnectionSetup_Connect = 1,
        ConnectionSetup_ScanNetwork = 2,
        ProductCapability_Getcaps = 3,
        Options_FivePort_Check = 4,
        Options_CC_Apply = 5,
        Options_CC_Send = 6,
        ConnectionSetup_UpdateFirmware = 7,
        Options_IR_DROP_Calibrate = 8,
        ConnectionSetup_UpdateEloadFirmware = 9,
        DebugMode_FRAM_READ_WRITE = 10,
        ConnectionSetup_ControllerSelfTest = 11,
        ConnectionSetup_UpdateFirmware_sec = 13
    };

    /// <summary>
    /// Boot (1) and BOOT_MODE (3), and Program (2) and PROGRAM_MODE (4), are separate values, so a
    /// check for one does not match the other. 0 has no name.
    /// </summary>
    public enum Program_Mode_Selection
    {
        Boot = 1,
        Program = 2,
        BOOT_MODE = 3,
        PROGRAM_MODE = 4,
    }
}
