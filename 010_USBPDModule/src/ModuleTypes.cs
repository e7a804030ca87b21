using System.Collections.Generic;
using AppFrameWork;

namespace USB_PDModule
{
    /// <summary>
    /// Yes/No style status read from the VIF and used for expected responses. Spellings that
    /// mean the same answer are aliases of one value.
    /// </summary>
    public enum SelectStatus
    {
        None,
        Yes,
        No,
        Supported,
        NotSupported,
        Accepted,
        Rejected,
        TxOKSelected,
        COMMAND_RESPONDED,
        NoOEMFileLoaded,
        ParseError,
        REMOVE,
        UNCHECKED_UNSUPPORTED,

        UNKNOWN = None,
        dontcare = None,
        YES = Yes,
        yes = Yes,
        Selected = Yes,
        AUTO = Yes,
        MODE_FIXED = Yes,
        NO = No,
        no = No,
        MANUAL = No,
        UnSupported = NotSupported,
    }

    /// <summary>Port of the tester under test; the values match the PORT_AUTO_CONNECTED property (0..2).</summary>
    public enum TEST_PORT_TYPE
    {
        TEST_PORT_DFP = 0,
        TEST_PORT_UFP = 1,
        TEST_PORT_DRP = 2,
    }

    /// <summary>What CheckMsgType_Response_FW found after a message.</summary>
    public enum MsgResponseFound
    {
        NORESPONSE,
        FOUND_ACCEPT,
        FOUND_REJECT,
        FOUND_OTHER,
    }

    /// <summary>Payload object kinds, in the order of the PDO name list (index 0..10).</summary>
    public enum Payload_Obj_Type
    {
        FIXED_SUPPLY_PDO_SOURCE,
        BATTERY_SUPPLY_PDO_SOURCE,
        VARIABLE_SUPPLY_PDO_SOURCE,
        REQUEST_DATA_OBJECT,
        BIST_DATA_OBJECT,
        VDM_HEADER_DATA_OBJECT,
        VDM_ID_HEADER_DATA_OBJECT,
        VDM_CERT_STAT_DATA_OBJECT,
        VDM_PRODUCT_DATA_OBJECT,
        VDM_UNSTRUCT_DATA_OBJECT,
        RESERVED,
        PDO_Unknown,
    }

    /// <summary>BIST data object modes, numbered as the USB PD 2.0 BIST mode field (0..7).</summary>
    public enum BIST_Obj_Type
    {
        BIST_RECV_MODE = 0,
        BIST_XMIT_MODE = 1,
        RETURN_BIST_COUNTERS = 2,
        BIST_CARRIER_MODE_0 = 3,
        BIST_CARRIER_MODE_1 = 4,
        BIST_CARRIER_MODE_2 = 5,
        BIST_CARRIER_MODE_3 = 6,
        BIST_EYE_PATTERN = 7,
        BIST_Unknown,
    }

    /// <summary>Which cells of a test row the status pop-up refreshes.</summary>
    public enum GridUpdateEnum
    {
        ResultUpdate,
        DescriptionUpdate,
        EntireRowUpdate,
    }

    /// <summary>Images the status pop-up can show.</summary>
    public enum updateImagesEnum
    {
        Two_Port_Power_test,
    }

    /// <summary>State image of a test row in the status pop-up.</summary>
    public enum enumSelectImage
    {
        Not_Started,
        ProgressImage,
        TestPass,
        TestFail,
    }

    /// <summary>Result counts of one MOI for the report summaries.</summary>
    public class MOITestSummary
    {
        public PDAppMode Moi;
        public int TotalTestCaseCount;
        public int SelectedCount;
        public int PassCount;
        public int FailCount;
        public int IncCount;
        public int NACount;
        public int WarningCount;
        /// <summary>Tests not selected.</summary>
        public int NSCount;
        public int AbortedCount;
        public int NotExecutedCount;
        /// <summary>Selected tests that are neither PASS, FAIL nor INCOMPLETE.</summary>
        public int othersCount;
    }

    /// <summary>Per-MOI summary of a test run, filled by Getsummary_Details_for_all_MOI.</summary>
    public class TestRunCompletedInfo
    {
        public List<MOITestSummary> MOIs = new List<MOITestSummary>();
    }

    /// <summary>Unit factors the spec limits are written with.</summary>
    public static class USB_PDModuleC2
    {
        public const double MilliSecondToSecond = 0.001;
        public const double MicroSecondToSecond = 0.000001;
    }

    /// <summary>Port count from which the TBT reports show port B as well.</summary>
    public static class PDActivePort
    {
        public const PortCount PORT_BOTH = PortCount.Two_Port;
    }

    /// <summary>Port count from which the TBT PDF report shows port B as well.</summary>
    public static class TypeCSourceType
    {
        public const PortCount TWOporttest = PortCount.Two_Port;
    }

    /// <summary>Heading level of a report table cell, given to HtmlColumn as its indent.</summary>
    public enum Heading
    {
        Heading1 = 1,
        Heading2 = 2,
        Heading3 = 3,
    }

    /// <summary>PDO type field of a power data object (bits 31..30 of the PDO).</summary>
    public enum bPDOType
    {
        Srccap_FixSuply = 0,
        Srccap_Bat = 1,
        Srccap_VariableSuply = 2,
        Srccap_PPS = 3,
    }

    /// <summary>Severity index a test result is created with.</summary>
    public enum ComplianceTestSeverity
    {
        Critic_TestItem = 0,
    }

    /// <summary>Return code of the plot window calls (0 when no error).</summary>
    public enum ExecutionStatus
    {
        E_NO_ERROR = 0,
        E_EXECUTION_FAILED = 1,
    }
}
