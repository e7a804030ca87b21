/*
 * Declares named integer constants for test status, message framing, tester settings, device and
 * port roles, power supply kinds, specification revisions and DisplayPort and USB4 capability
 * fields; none of it has behaviour of its own. Most enums begin with a short core run that takes
 * implicit values from 0. After that come alias names that reuse a core value, and further members
 * with explicit numbers placed past the core run, so an integer already stored or cast keeps its
 * member. Several enums attach DescriptionAttribute text, which is metadata and does not change
 * any value. A few use bit patterns or scaled values instead of a plain count.
 */
using System;
using System.ComponentModel;

namespace SelvaDex
{
    /// <summary>
    /// NOT_STARTED, RUNNING and COMPLETED take 0, 1 and 2 by position. Completed and Finished both
    /// equal COMPLETED (2), and Running equals RUNNING (1), so a value parsed from any of those
    /// names compares equal to the core member. Executing and the later members use 3 and 5 to 7,
    /// so none of them matches a core state.
    /// </summary>
    public enum TestRunningStatus
    {
        /// <summary>
        /// NOT_STARTED is 0, so it is also default(TestRunningStatus) and the value of any field of
        /// this type that is never assigned.
        /// </summary>
        NOT_STARTED,
        RUNNING,
        COMPLETED,
        // Names the callers use: aliases of the members above, and new members.
        Completed = COMPLETED,
        Executing = 3,
        Finished = COMPLETED,
        NOT_YET_STARTED = 5,
        Running = RUNNING,
        SCRIPT_ERROR = 6,
        Starting = 7,
    }

    /// <summary>
    /// Request_Chunk is 0 and Response_Chunk is 1. The added names use 2 to 12, and only None
    /// shares a number, with NONE (3). NA (2), NONE (3), NOT_CHECK (4) and OrDefault (6) are
    /// different values, so a check against one of them does not match the others.
    /// </summary>
    public enum Request_chk
    {
        /// <summary>
        /// Request_Chunk is 0, so an unset field of this type reads as Request_Chunk rather than as
        /// any of the "none" names below.
        /// </summary>
        Request_Chunk,
        Response_Chunk,
        // Names the callers use: aliases of the members above, and new members.
        NA = 2,
        NONE = 3,
        NOT_CHECK = 4,
        No_Request_Chunking = 5,
        None = NONE,
        OrDefault = 6,
        REQ_NONE = 7,
        Request = 8,
        RequestChunking = 9,
        Requested = 10,
        RqChkFalse = 11,
        RqChkTrue = 12,
    }

    /// <summary>
    /// TestCase_Stop is 0 and TestCase_Start is 1. Only TestCaseStart aliases TestCase_Start. Start
    /// and START are both 6, so a comparison with Start is false for a TestCase_Start value (1).
    /// END_OF_TEST (3), END_TEST (4) and End (5) are three separate values.
    /// </summary>
    public enum TestStSP
    {
        /// <summary>
        /// TestCase_Stop is listed first and so is 0, the default for this type; a zero read back
        /// or left unset means stop, not start.
        /// </summary>
        TestCase_Stop,
        TestCase_Start,
        // Names the callers use: aliases of the members above, and new members.
        CONDITION_WASNT_MET = 2,
        END_OF_TEST = 3,
        END_TEST = 4,
        End = 5,
        START = 6,
        START_OF_TEST = 7,
        STOP = 8,
        Start = START,
        TestCaseStart = TestCase_Start,
        TestEndType = 9,
        TestStartType = 10,
        TestStep = 11,
    }

    /// <summary>
    /// OFF is 0 and ON is 1. Only Enable and On share ON's value, and only Off shares OFF's.
    /// EL_STATE_ON (3) and SWITCH_ON (6) are separate numbers, so value == SwitchState.ON is false
    /// for them; the same holds for EL_STATE_OFF (2) and SWITCH_OFF (5) against OFF.
    /// </summary>
    [Serializable]
    public enum SwitchState
    {
        OFF,
        ON,
        // Names the callers use: aliases of the members above, and new members.
        EL_STATE_OFF = 2,
        EL_STATE_ON = 3,
        Enable = ON,
        Off = OFF,
        On = ON,
        SWITCH_OFF = 5,
        SWITCH_ON = 6,
    }

    /// <summary>
    /// CheckID is 0 and TestCaseSt_SP is 1, and CHECK_ID is the one alias. TEST_START_STOP (11) is
    /// its own value and does not equal TestCaseSt_SP. ALWAYS_FAIL, ALWAYS_PASS and the other added
    /// modes take 2 to 12, one number each.
    /// </summary>
    public enum TestCaseAssertionMode
    {
        CheckID,
        TestCaseSt_SP,
        // Names the callers use: aliases of the members above, and new members.
        ALWAYS_FAIL = 2,
        ALWAYS_PASS = 3,
        AssertMessageReceived = 4,
        CHECK_ID = CheckID,
        NO_ASSERT = 5,
        NoAssertion = 6,
        OCCURRENCE_ALWAYS = 7,
        OCCURRENCE_ONCE = 8,
        StartCount = 9,
        StartTime = 10,
        TEST_START_STOP = 11,
        TX_ASSERT = 12,
    }

    /// <summary>
    /// SOP through EOP take 0 to 8 by position, then SOP_ERROR jumps to 128. The long alias list
    /// folds spelling variants onto these core values; for example SOPP, SOP_PRIME and PRIME all
    /// equal SOP1 (1), and Hrd_Rst equals HARD_RESET (5). Every extra member with a literal number
    /// sits at 129 or above, so none reuses a core number, and Enum.Parse on any alias returns the
    /// shared core value.
    /// </summary>
    [Serializable]
    public enum SOP_TYPE
    {
        SOP,
        SOP1,
        SOP2,
        SOP_DEBUG1,
        SOP_DEBUG2,
        HARD_RESET,
        CABLE_RESET,
        Unknown_SOP,
        EOP,
        /// <summary>
        /// SOP_ERROR sits apart at 128 instead of following EOP (8). INVALID, InvalidSop,
        /// Invalid_TYPE, SOP_INVALID and SOP_Invalid all resolve to 128. INVALID_SOP_PRIME (145),
        /// INVALID_SOP_ALL (144) and getInvalid (183) are separate values that do not match it.
        /// </summary>
        SOP_ERROR = 128,
        /// <summary>
        /// NONE is pinned to 9 so that it follows EOP; left implicit it would follow SOP_ERROR and
        /// become 129. NA, NO_SOP, None, SOP_NONE, SOP_None and none all equal 9.
        /// </summary>
        NONE = 9,
        /// <summary>
        /// UNKNOWN is 10 and differs from Unknown_SOP (7). UNKNOWN_SOP and unspecified alias
        /// UNKNOWN, not Unknown_SOP, so a test against Unknown_SOP does not match them.
        /// </summary>
        UNKNOWN = 10,
        // Names the callers use: aliases of the members above, and new members.
        ALL = 129,
        /// <summary>
        /// ANY_SOP (130), SOP_ANY (156) and ALL (129) are three distinct values, so a comparison
        /// with one does not match the others.
        /// </summary>
        ANY_SOP = 130,
        BISTTest = 131,
        BypassAssemblyAndCRC32 = 132,
        CABLESOP = 133,
        CABLE_CABLE_PRIME = 134,
        CABLE_PLUG = 135,
        CABLE_SOP = CABLESOP,
        CablePrime = 136,
        DONT_CARE = 137,
        Default = 138,
        Device_HardReset = HARD_RESET,
        EVENT = 139,
        E_SOP = SOP,
        Error_Recovery = 140,
        FRSwap = 141,
        First_Sop = SOP,
        HardReset = HARD_RESET,
        Hard_Reset = HARD_RESET,
        Hard_Reset_ID = HARD_RESET,
        Hardreset = HARD_RESET,
        Hrd_Rst = HARD_RESET,
        INTERRUPTABLE = 142,
        INVALID = SOP_ERROR,
        INVALID_SOP2_P_P_Prime = 143,
        INVALID_SOP_ALL = 144,
        INVALID_SOP_PRIME = 145,
        InvalidSop = SOP_ERROR,
        Invalid_TYPE = SOP_ERROR,
        MessageSOP = SOP,
        Module_Status = 146,
        Module_Status_2 = 147,
        NA = NONE,
        NORMAL_SOP = SOP,
        NO_SOP = NONE,
        NPRIME_SOP = 148,
        None = NONE,
        NotSupported = 149,
        PD_SOP_TYPE_SOP = SOP,
        PD_SOP_TYPE_SOP1 = SOP1,
        PD_SOP_TYPE_SOP1_Debug = SOP_DEBUG1,
        PD_SOP_TYPE_SOP2 = SOP2,
        PD_SOP_TYPE_SOP2_Debug = SOP_DEBUG2,
        PRIME = SOP1,
        RESET = 150,
        SOP0 = SOP,
        /// <summary>
        /// SOP0 aliases SOP (0), while SOP0P is its own value, 151.
        /// </summary>
        SOP0P = 151,
        SOP1_DBG = SOP_DEBUG1,
        SOP1_Debug = SOP_DEBUG1,
        SOP1_P = SOP1,
        SOP1_Packet = SOP1,
        SOP1_Port_A = 152,
        SOP1_TYPE = SOP1,
        SOP2_DBG = SOP_DEBUG2,
        SOP2_Debug = SOP_DEBUG2,
        SOPFPrime_Prime = 153,
        SOPP = SOP1,
        SOPPP = SOP2,
        SOPPPP = 154,
        SOPPrime = SOP1,
        SOPSingle = SOP,
        SOPStar = 155,
        SOP_ = SOP,
        SOP_0 = SOP,
        SOP_1 = SOP1,
        SOP_2 = SOP2,
        SOP_ANY = 156,
        SOP_CABLE = 157,
        SOP_CABLE1_CABLE2 = 158,
        SOP_CablePlugMsg = 159,
        SOP_DBG = SOP_DEBUG1,
        SOP_DBG1 = SOP_DEBUG1,
        SOP_DB_PACKET = 160,
        SOP_DEB = SOP_DEBUG1,
        SOP_DEBP = SOP_DEBUG2,
        SOP_DEBUG_1 = SOP_DEBUG1,
        SOP_DEBUG_2 = SOP_DEBUG2,
        SOP_DEBUG_DOUBLE_PRIME = SOP_DEBUG2,
        SOP_DO = 161,
        SOP_DOUBLEPRIME = SOP2,
        SOP_DOUBLE_PRIME = SOP2,
        SOP_DOUBLE_PRIME_DEBUG = SOP_DEBUG2,
        SOP_DP = SOP2,
        SOP_DPRIME_DB_PACKET = 162,
        SOP_DPRIME_PACKET = 163,
        SOP_DPrime = SOP2,
        SOP_Debug = SOP_DEBUG1,
        SOP_Debug2 = SOP_DEBUG2,
        /// <summary>
        /// SOP_Debug_Debug (164) and SOP_Debug_Prime_Debug (165) are separate values; neither
        /// equals SOP_DEBUG1 (3) or SOP_DEBUG2 (4).
        /// </summary>
        SOP_Debug_Debug = 164,
        SOP_Debug_Double_Prime = SOP_DEBUG2,
        SOP_Debug_Prime_Debug = 165,
        SOP_Default = SOP,
        SOP_DoublePrime = SOP2,
        SOP_Double_Primed = SOP2,
        SOP_First = SOP,
        SOP_HARD_RESET = HARD_RESET,
        SOP_HRESET = HARD_RESET,
        SOP_HardReset = HARD_RESET,
        SOP_Hard_Reset = HARD_RESET,
        SOP_INVALID = SOP_ERROR,
        SOP_Invalid = SOP_ERROR,
        SOP_MSG = SOP,
        SOP_Message = SOP,
        SOP_NONE = NONE,
        SOP_NORMAL = SOP,
        SOP_None = NONE,
        SOP_P = SOP1,
        SOP_PACKET = SOP,
        SOP_PKT = SOP,
        SOP_PORT2 = 166,
        SOP_PP = SOP2,
        SOP_PP_DEBUG = SOP_DEBUG2,
        SOP_PRIME = SOP1,
        SOP_PRIMEPRIME = SOP2,
        SOP_PRIMEPRIME_DEBUG = SOP_DEBUG2,
        SOP_PRIME_DEBUG = SOP_DEBUG1,
        SOP_PRIME_MSG = SOP1,
        SOP_PRIME_PRIME = SOP2,
        SOP_P_C = 167,
        SOP_P_DEBUG = SOP_DEBUG1,
        /// <summary>
        /// SOP_P_P and SOP_P_PRIME both equal SOP2 (2), while SOP_P above equals SOP1 (1); one
        /// extra P moves the value up by one member.
        /// </summary>
        SOP_P_P = SOP2,
        SOP_P_PRIME = SOP2,
        SOP_Packet = SOP,
        SOP_Prime = SOP1,
        SOP_Prime_Debug = SOP_DEBUG1,
        SOP_Prime_Packet = SOP1,
        SOP_Prime_Prime = SOP2,
        SOP_RAW = 168,
        SOP_RESERVE1 = 169,
        SOP_SECOND_ORD = 170,
        SOP_SOP1 = SOP1,
        SOP_SOP2 = SOP2,
        SOP_STAR_D = 171,
        SOP_TYPE = 172,
        SOP_TYPE_1 = 173,
        SOP_TYPE_HardReset = HARD_RESET,
        SOP_TYPE_RESET_1 = 174,
        SOP_TYPE_SOP = SOP,
        SOP_TYPE_SOPT = 175,
        SOP_TYPE_SOP_MSG = SOP,
        SOP_TYPE_SOP_P = SOP1,
        SOP_Type_SOP_Prime = SOP1,
        SOP_V2 = 176,
        SOP_prime = SOP1,
        SOPmm = 177,
        SOPp = SOP1,
        SOPpp = SOP2,
        SOPrime = SOP1,
        STT_SOP = SOP,
        STT_SOP1 = SOP1,
        SoftRst1 = 178,
        Sop = SOP,
        Sop_Control = SOP,
        Sop_PPr = SOP2,
        Sop_Pr = SOP1,
        Sop_prime = SOP1,
        TYPE0 = SOP,
        TYPE_SOP = SOP,
        UNKNOWN_SOP = UNKNOWN,
        VDM = 180,
        cRST = 181,
        eSOP = SOP,
        eSOPPrime = SOP1,
        eop = EOP,
        ext = 182,
        getInvalid = 183,
        kSOP = SOP,
        none = NONE,
        sop = SOP,
        unspecified = UNKNOWN,
    }

    /// <summary>
    /// Accept, Reject, Not_Supported and Wait take 0 to 3. Only the upper-case names ACCEPT, REJECT
    /// and WAIT alias them, and Not_Supported has no alias. ReplyWithAccept (6) through
    /// ReplyWithWait (9) are separate numbers, so ReplyWithAccept does not equal Accept.
    /// </summary>
    public enum ResponderMessageType
    {
        /// <summary>
        /// Accept is 0, the default for an unset field of this type.
        /// </summary>
        Accept,
        Reject,
        Not_Supported,
        Wait,
        // Names the callers use: aliases of the members above, and new members.
        ACCEPT = Accept,
        FIXED_AUTO = 4,
        NO_RESPONSE = 5,
        REJECT = Reject,
        ReplyWithAccept = 6,
        ReplyWithNotSupported = 7,
        ReplyWithReject = 8,
        ReplyWithWait = 9,
        WAIT = Wait,
    }

    /// <summary>
    /// Most core members are single-bit masks, so several can be joined with bitwise OR into one
    /// setting. For example, Reject is 0x10 (bit 4) and PS_RDY is 0x40000000 (bit 30). The enum has
    /// no FlagsAttribute, so ToString on a combined value prints the number unless it equals a
    /// defined member. GOODCRC, REQUEST and DisableGoodCrc alias earlier members.
    /// </summary>
    public enum TesterDisableMessages
    {
        /// <summary>
        /// Clear_All_Configurations is 0, the mask with no bits set, and the default for this type.
        /// </summary>
        Clear_All_Configurations,
        /// <summary>
        /// Request is bit 28 (0x10000000). Every core member after Clear_All_Configurations has an
        /// explicit value, so list order does not affect any number.
        /// </summary>
        Request = 0x10000000,
        GoodCRC = 0x00000001,
        Accept_in_PDC = 0x00000004,
        Accept_in_Softreset = 0x00000008,
        Reject = 0x00000010,
        Ping = 0x00000020,
        Get_Source_cap = 0x00000080,
        Get_Sink_Cap = 0x00000100,
        DR_Swap_Accept = 0x00000200,
        PR_Swap_PS_RDY = 0x00000400,
        VCONN_Swap_Accept = 0x00000800,
        HardReset = 0x00002000,
        SourceCap = 0x00020000,
        SinkCap = 0x00080000,
        PS_RDY = 0x40000000,
        /// <summary>
        /// Unknown is 0x40000001, which holds the bits of both PS_RDY (0x40000000) and GoodCRC
        /// (0x1). A test that masks with either of those members is therefore non-zero for Unknown
        /// as well.
        /// </summary>
        Unknown = 0x40000001,
        // Names the callers use: aliases of the members above, and new members.
        AFTER_DUT_CLR_FRS_GOODCRC_MSG = 1073741826,
        ASSERT_RD_ALL = 1073741827,
        ATTACH = 1073741828,
        AllSrcCapMessages = 1073741829,
        AttachCCReceived = 1073741830,
        AttachCCTransmitted = 1073741831,
        BCLegacyMode = 1073741832,
        BIST_CARRIER_MODE2 = 1073741833,
        CTR_DP_DM_0V_DRIVE = 1073741834,
        CTR_DP_DM_FLOAT_DRIVE = 1073741835,
        CTR_RESET = 1073741836,
        CTR_instVBUSCheckWait = 1073741837,
        Controller_Does_Not_Respond_GoodCRC = 1073741838,
        Ctrl_FR_Swap = 1073741839,
        DFP_DISABLE = 1073741840,
        DISABLE_ALERT = 1073741841,
        DISABLE_CMD_REPLY_FROM_TESTER_TO_PDM_FLAG = 1073741842,
        DISABLE_ERROR_REOVERY = 1073741843,
        DISABLE_GSCOPE_AND_USBPDM_DATA_STREAMING_TERMINATION = 1073741844,
        DISABLE_HARDRESET = 1073741845,
        DISABLE_NOTIFICATION = 1073741846,
        DISABLE_PING = 1073741847,
        DISABLE_TESTER_REG_ACCESS_MESSAGE = 1073741848,
        DISABLE_TYPEC1P2 = 1073741849,
        DISABLE_VCONN = 1073741850,
        DISABLE_WAVEFORM_MESSAGE = 1073741851,
        DYNAMIC_RRDO_TESTER_BEHAVIOUR = 1073741852,
        DataDefaultMode = 1073741853,
        DisableAccept = 1073741854,
        DisableGoodCRC = 1073741855,
        DisableGoodCrc = DisableGoodCRC,
        DisablePRSwap = 1073741856,
        DisableReject = 1073741857,
        DisableSoftReset = 1073741858,
        Disable_Bootup_Sel_Cap_after_PR_SWAP = 1073741859,
        DpDnCLKConnect = 1073741860,
        ENABLE_SPRO = 1073741861,
        GOODCRC = GoodCRC,
        GOODCRC__ALL_MESSAGE = 1073741862,
        GOTO_MIN = 1073741863,
        GoodCRC_Request = 1073741864,
        HardResetReceived = 1073741865,
        HardResetTransmitted = 1073741866,
        INVALID_DATAPACKET = 1073741867,
        PARTNER_NACK = 1073741868,
        PPS_DISABLE = 1073741869,
        PS_RDY_msg_disable = 1073741870,
        PScontrol = 1073741871,
        QC_OR_PPS = 1073741872,
        REQUEST = Request,
        SRC_CAP = 1073741873,
        Set_Sink_Operating_Current = 1073741874,
        TTestTime_Mux = 1073741875,
        TesterDisableAlertAutoRevert = 1073741876,
        TesterDisableBistErrorCntMsgAutoRevert = 1073741877,
        TesterDisableHrst = 1073741878,
        TesterEnableSendPR_SWAP = 1073741879,
        UNHANDLED_MESSAGES = 1073741880,
        eDisableToatlySegregatePDandQC = 1073741881,
        eDisableTxGoodCrc = 1073741882,
        eEnableQualcommTesterMode = 1073741883,
        eEnableVbusSrcCapProceeed = 1073741884,
        iVbusChangedAssert = 1073741885,
    }

    /// <summary>
    /// SRC_ONLY through NONE take 0 to 4 by position. Source, sink and "unknown" spellings alias
    /// them; for example SINK, SNK, Consumer and POWROLE_SINK all equal SNK_ONLY (1). DRP (8) and
    /// Dual (9) differ from SRC_Dual_Role (2) and SNK_Dual_Role (3), so a dual-role check against
    /// the core members does not match them. PROVIDER42 (14) is not PROVIDER (0).
    /// </summary>
    [Serializable]
    public enum TesterPowerRole
    {
        SRC_ONLY,
        SNK_ONLY,
        SRC_Dual_Role,
        SNK_Dual_Role,
        /// <summary>
        /// NONE is 4 by position, not 0. The default (0) of this type is SRC_ONLY, so a field never
        /// assigned reads as source-only rather than none; NA, None, POWROLE_UNKNOWN and Unknown
        /// all equal 4.
        /// </summary>
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Any = 5,
        ConnectorPortable = 6,
        Consumer = SNK_ONLY,
        DFP_AND_UFP = 7,
        DRP = 8,
        DRPSource = SRC_Dual_Role,
        DRP_Sink = SNK_Dual_Role,
        DRP_Source = SRC_Dual_Role,
        Dual = 9,
        Either_Provider_Consumer = 10,
        External = 11,
        LimitedCommunication_PowerOn = 12,
        NA = NONE,
        None = NONE,
        PORT_DISABLED = 13,
        POWROLE_SINK = SNK_ONLY,
        POWROLE_SOURCE = SRC_ONLY,
        POWROLE_UNKNOWN = NONE,
        PROVIDER = SRC_ONLY,
        PROVIDER42 = 14,
        Provider = SRC_ONLY,
        SINK = SNK_ONLY,
        SNK = SNK_ONLY,
        SNKwithDRPwr = SNK_Dual_Role,
        SOURCE = SRC_ONLY,
        SRC = SRC_ONLY,
        Sink = SNK_ONLY,
        SinkProvider = 15,
        Sink_with_DRPS = SNK_Dual_Role,
        Source = SRC_ONLY,
        SourceCapable = SRC_ONLY,
        SourceContract = 16,
        SourceSink = 17,
        Source_Sink = SourceSink,
        Source_with_DRPS = SRC_Dual_Role,
        TesterVBusProvider = SRC_ONLY,
        UFP = 18,
        Unknown = NONE,
    }

    /// <summary>
    /// The four core capacitance settings take 0 to 3, and the default is VBUS_CAPACITANCE_DEFAULT
    /// (0). The added members take 4 to 11, one each; DEFAULT_2400uF (8) is a different value from
    /// VBUS_CAPACITANCE_DEFAULT, and no added member aliases a core one.
    /// </summary>
    [Serializable]
    public enum Tester_VBus_Capacitance
    {
        VBUS_CAPACITANCE_DEFAULT,
        VBUS_CAPACITANCE_1MF,
        VBUS_CAPACITANCE_10MF,
        VBUS_CAPACITANCE_100MF,
        // Names the callers use: aliases of the members above, and new members.
        CapacitnaceIs1msto2ms = 4,
        CapacitnaceIs2msto10ms = 5,
        CapacitnaceIs500to1000uF = 6,
        CapacitnaceIs50to500uF = 7,
        DEFAULT_2400uF = 8,
        VSOURCE_RAMPUP_0V_TO_5V = 9,
        VSOURCE_RAMPUP_0V_TO_5V_20V_OR_28V = 10,
        VSOURCE_RAMPUP_0V_TO_9V20V_OVER_36V = 11,
    }

    /// <summary>
    /// PD_2_0 is set to 1 and PD_3_0 to 2, so NONE follows at 3 and the value 0 has no name.
    /// default(SpecRevision), or an unset field, holds 0, matches no member, and ToString prints it
    /// as "0". Only PD2_0, PD3_0 and SPEC_REV_2_0 alias the core revisions. REV_2_0 (12), REV_3_0
    /// (13) and the other revision-like names are separate values that do not equal PD_2_0 or
    /// PD_3_0.
    /// </summary>
    public enum SpecRevision
    {
        [Description("1:Revision 2.0")]
        PD_2_0 = 1,
        [Description("2:Revision 3.0")]
        PD_3_0 = 2,
        [Description("Unknown Revision")]
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Error = 4,
        MustSetHigherArrayVersion = 5,
        PD2_0 = PD_2_0,
        PD3_0 = PD_3_0,
        PD_R2_0 = 6,
        PD_SPEC_VER_2_0 = 7,
        PD_SPEC_VER_3_0 = 8,
        REV3 = 9,
        REV3_1 = 10,
        REV_2 = 11,
        REV_2_0 = 12,
        REV_3_0 = 13,
        Rev2 = REV_2,
        Rev20 = REV_2_0,
        Rev3 = REV3,
        Rev30 = REV_3_0,
        Rev3x = 14,
        Rev_2_0 = REV_2_0,
        Rev_2_x_Unchunked = 15,
        Rev_3_0 = REV_3_0,
        Rev_3_x = Rev3x,
        Rev_3x = Rev3x,
        Revision2 = 16,
        Revision_3P0 = 17,
        SPEC_REV_2_0 = PD_2_0,
        SPEC_REV_3_1 = 19,
        USBPD_REV_20 = 20,
        USB_PD_R3_0 = 21,
        V1 = 22,
        V2 = 23,
        eRev_3_0 = 24,
        rev2_0 = REV_2_0,
    }

    /// <summary>
    /// The first five members take 0 to 4, and each described one carries its own number before the
    /// colon. NoInterruption_Possible and No_Interruption_possible alias 0. No (18) differs from
    /// No_Interruption_Possible (0). NA (17), None (19) and Not_Available (20) each differ from
    /// UNKNOWN (4), so a check for "unknown" must name the member it means.
    /// </summary>
    public enum PowerInterruptionAvailable
    {
        [Description("0:No Interruption Possible")]
        No_Interruption_Possible,
        [Description("1:AC mains/wall power Only")]
        AC_mains_wall_power_Only,
        [Description("2:DC Power Only")]
        DC_Power_Only,
        [Description("3:AC mains/wall power and DC Power")]
        AC_mains_wall_power_and_DC_Power,
        UNKNOWN,
        // Names the callers use: aliases of the members above, and new members.
        Blank_Value = 5,
        Both = 6,
        CanBeAvailableMoreThan100ms = 7,
        CanBeAvailableMoreThan10ms = 8,
        Description_A = 9,
        Description_B = 10,
        Description_C = 11,
        EPSV1 = 12,
        EPSV2 = 13,
        Has_a_scheduled_Power_interruption = 14,
        Has_an_unscheduled_Power_interruption = 15,
        Interruption_Possible_FRS_Required = 16,
        NA = 17,
        No = 18,
        NoInterruption_Possible = No_Interruption_Possible,
        No_Interruption_possible = No_Interruption_Possible,
        None = 19,
        Not_Available = 20,
        Only_Interruption_Before_Swap = 21,
        Possible_Interruption_During_Swap = 22,
        PowerInterruption_Possible = 23,
        RDO_Bit3 = 24,
        RDO_Bit3_and_Both_Prop = 25,
        Yes = 26,
    }

    /// <summary>
    /// Fixed through Reserved take 0 to 5 by position. Alias chains resolve at compile time to the
    /// final target; for example Augmented_Power_Data_Object goes through AugmentedPowerDataObject
    /// to Augmented_PDO and is 3. Similar names can land on different numbers: Programmable is 3
    /// but ProgrammablePowerSupply is 57, APDO and Apdo are 7, PPS is 53, and FIXED_POWER_SUPPLY is
    /// 37 while FIXED_SUPPLY is 0.
    /// </summary>
    [Serializable]
    public enum PowerSupplyType
    {
        /// <summary>
        /// The number before the colon in each Description equals the member value for Fixed,
        /// Battery, Variable and Augmented_PDO (0 to 3).
        /// </summary>
        [Description("0:Fixed")]
        Fixed,
        [Description("1:Battery")]
        Battery,
        [Description("2:Variable")]
        Variable,
        [Description("3:Augmented")]
        Augmented_PDO,
        [Description("AVS")]
        AVS,
        /// <summary>
        /// Reserved is 5 by position, just after AVS (4). Reserved_11b (63) further down is a
        /// separate value.
        /// </summary>
        Reserved,
        // Names the callers use: aliases of the members above, and new members.
        AC = 6,
        APDO = 7,
        APDO_SUPPLY = Augmented_PDO,
        ATEPROFILE = 9,
        AUGEMENTED_POWER_DATA_OBJECT = Augmented_PDO,
        AUGEMNTED_POWER = Augmented_PDO,
        AUGMENTED = Augmented_PDO,
        AUGMENTED_PDO = Augmented_PDO,
        AUGMENTED_PDO_OR_PD_AVS = 13,
        AVSSupply = 14,
        Apdo = APDO,
        Augmented = AUGMENTED,
        AugmentedPDO = Augmented_PDO,
        AugmentedPowerDataObject = Augmented_PDO,
        AugmentedPowerSupply = 16,
        AugmentedPowerdataObject = AugmentedPowerDataObject,
        AugmentedSupply = Augmented_PDO,
        Augmented_Power_Data_Object = AugmentedPowerDataObject,
        Augumented = Augmented_PDO,
        BATTERY = Battery,
        /// <summary>
        /// BATTERY_POWER_SUPPLY (19) does not equal Battery (1). BatterySupply and Battery_Supply
        /// go through BATTERY_SUPPLY and resolve to 1.
        /// </summary>
        BATTERY_POWER_SUPPLY = 19,
        BATTERY_SUPPLY = Battery,
        BL_LIMTED = 21,
        B_Supply = Battery,
        BatterySupply = BATTERY_SUPPLY,
        Battery_Supply = BATTERY_SUPPLY,
        Battery_Supply_PDO = 23,
        CONSTANT = Fixed,
        Chargeable = 25,
        Default = 26,
        Dependent = 27,
        EPR = 28,
        EPR_ADJUSTABLE = AVS,
        EPR_AVS = AVS,
        EPR_Adjustable_Power_Source = AVS,
        EPR_PPS = 32,
        EPR_PPS_ADJUSTABLE_SUPPLY = 33,
        EPR_Variable_Supply = 34,
        Extended = 35,
        FIX = Fixed,
        FIXED = Fixed,
        FIXED_POWER_SUPPLY = 37,
        FIXED_SUPPLY = Fixed,
        FPS = 39,
        FS_APDO = 40,
        F_Supply = Fixed,
        FixedSupply = FIXED_SUPPLY,
        FixedSupplyPDO = Fixed,
        Fixed_Supply = FIXED_SUPPLY,
        Fixed_Supply_PDO = FixedSupplyPDO,
        INVALID = 43,
        InVIF = 44,
        LOAD_OR_INTERNAL = 45,
        LoadOnly = 46,
        NA = 47,
        NONE = 48,
        NormalLoad = 49,
        OperationalPowerRange = 50,
        Other_Power_Supply = 51,
        PD_Power = 52,
        PPS = 53,
        PPS_APDO = Augmented_PDO,
        PPS_Supply = Augmented_PDO,
        PROGRAMMABLE = Augmented_PDO,
        PROGRAMMABLE_POWER_SUPPLY = 57,
        PROGRAMMABLE_SUPPLY = Augmented_PDO,
        Programmable = PROGRAMMABLE,
        ProgrammablePowerSupply = PROGRAMMABLE_POWER_SUPPLY,
        ProgrammablePowerSupplyAPDO = Augmented_PDO,
        ProgrammablePowerSupplyBatteryAPDO = 60,
        ProgrammablePowerSuppply = 61,
        ProgrammableSupply = PROGRAMMABLE_SUPPLY,
        Programmable_Power_Supply = PROGRAMMABLE_POWER_SUPPLY,
        Programmable_Power_Supply_APDO = ProgrammablePowerSupplyAPDO,
        Progrmbl_Power_Supply = Augmented_PDO,
        Reserved_11b = 63,
        SPR_AVS = AVS,
        SPR_Fix = Fixed,
        SPR_FixedPowerSupply = Fixed,
        SPR_PPS = 67,
        SPR_PPS_APDO = Augmented_PDO,
        SPR_ProgrammablePowerSupply = Augmented_PDO,
        SPR_Programmable_Power_Supply = SPR_ProgrammablePowerSupply,
        Static = 70,
        Unconstrainted = 71,
        Unknown = 72,
        VARIABLE = Variable,
        /// <summary>
        /// VARIABLE_POWER_SUPPLY is 73, but VariableSupply and Variable_Supply alias
        /// VARIABLE_SUPPLY, which is Variable (2), so those two names give 2, not 73.
        /// </summary>
        VARIABLE_POWER_SUPPLY = 73,
        VARIABLE_SUPPLY = Variable,
        VAR_SUPPLY = Variable,
        VARsupply = VAR_SUPPLY,
        V_Supply = Variable,
        V_Variable_Supply = Variable,
        VariableSupply = VARIABLE_SUPPLY,
        VariableSupply_NonBatt = Variable,
        Variable_Supply = VARIABLE_SUPPLY,
        Variable_Supply_PDO = 79,
        Variable_Supply_non_Battery = Variable,
        eProgrammable = Augmented_PDO,
        fixedSupply = FIXED_SUPPLY,
        kPower_Fixed = Fixed,
    }

    /// <summary>
    /// The four core members take 0 to 3, so the default is SPR_Programmable_Power_Supply (0), not
    /// None (3). EPR_PPS, EPR_AVS, EPR_APDO and ProgrammableVoltageTypecCurrent_EPR_1 all equal
    /// EPR_Adjustable_Voltage_Supply (1). PPS (30), AVS (6), Avs (6) and SPR_AVS (42) are separate
    /// values, and none of them equals SPR_Adjustable_Voltage_Supply (2).
    /// </summary>
    public enum ProgrammablePowerSupplyType
    {
        [Description("0:Programmable Power Supply (SPR)")]
        SPR_Programmable_Power_Supply,
        [Description("1:Adjustable Voltage Supply (EPR)")]
        EPR_Adjustable_Voltage_Supply,
        [Description("2:Adjustable Voltage Supply (SPR)")]
        SPR_Adjustable_Voltage_Supply,
        [Description("3:None")]
        None,
        // Names the callers use: aliases of the members above, and new members.
        Programmable_Typec_Current_Supply_PPS_2 = SPR_Adjustable_Voltage_Supply,
        ProgrammableVoltageTypecCurrent_EPR_1 = EPR_Adjustable_Voltage_Supply,
        APDO = 4,
        APPS_FIXED_SUPPLY = 5,
        AVS = 6,
        AVSWithCurrentControl = 7,
        AVSWithPower = 8,
        AVS_Supported = 9,
        AdjustableVoltageSupply = 10,
        Adjustable_Voltage_Supply = AdjustableVoltageSupply,
        AugumentedPower = 11,
        Avs = AVS,
        AvsProgrammablePowerSupply = 12,
        BatterySupply = 13,
        EMarkerCable = 14,
        EPR_APDO = EPR_Adjustable_Voltage_Supply,
        EPR_AVS = EPR_Adjustable_Voltage_Supply,
        EPR_PPS = EPR_Adjustable_Voltage_Supply,
        FIXED_SUPPLY = 18,
        FRSwap_TypeC = 19,
        IntegratedTestSrv = 20,
        Limited = 21,
        NA = 22,
        NONE = None,
        NONE_Event = 23,
        NONE_KIND = 24,
        NonProgrammable = 25,
        Non_Programmable_Power_Supply = 26,
        NotDefined = 27,
        NotPPS = 28,
        Not_ProgrammablePower = 29,
        PPS = 30,
        PPSAPDO = SPR_Programmable_Power_Supply,
        PPS_APDO = PPSAPDO,
        Pps = PPS,
        ProgrammableAPDO = SPR_Programmable_Power_Supply,
        ProgrammablePowerSupply = SPR_Programmable_Power_Supply,
        Programmable_Power_Supplies_PPS = SPR_Programmable_Power_Supply,
        Programmable_Power_Supply = ProgrammablePowerSupply,
        Programmable_Typec_Current_Supply_PPS_134 = 35,
        Programmable_and_Variable_Power_Supply_PPS = 36,
        REVISIT = 37,
        Reserved = 38,
        Reserved_01b = 39,
        SPR = 40,
        SPRProgrammablePowerSupply = SPR_Programmable_Power_Supply,
        SPRProgrammableSupply = 41,
        SPR_AVS = 42,
        SPR_AVS_APDO = 43,
        SPR_PPS = SPR_Programmable_Power_Supply,
        SPR_PPSSupported = 45,
        SPR_SRC_PDO = 46,
        SPR_Supply = 47,
        SPS = 48,
        SprProgrammablePowerSupply = SPR_Programmable_Power_Supply,
        SprSupply = SPR_Supply,
        UNKNOWN = 49,
        Undefined = 50,
        VariablePowerSupply = 51,
        VariableSupply = 52,
    }

    /// <summary>
    /// Default_Ioc through NONE take 0 to 4, with the overload levels at 1 to 3. Default,
    /// IOC_Default, NoOverload, Nominal, Off and PeakCurNone all resolve to Default_Ioc (0), so
    /// PeakCurNone does not equal NONE (4). NOT_SUPPORTED (8) and preset_1 (15) are the only added
    /// literal values.
    /// </summary>
    [Serializable]
    public enum PeakCurrentCapability
    {
        [Description("0:100% IOC")]
        Default_Ioc,
        [Description("1:130% IOC")]
        OverloadCapability1,
        [Description("2:150% IOC")]
        OverloadCapability2,
        [Description("3:200% IOC")]
        OverloadCapability3,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        BOTH_SAME = 5,
        Default = Default_Ioc,
        IOC_Default = Default_Ioc,
        NOT_SUPPORTED = 8,
        NoOverload = Default_Ioc,
        Nominal = Default_Ioc,
        Off = Default_Ioc,
        OverloadCapOne = OverloadCapability1,
        Peak1 = OverloadCapability1,
        PeakCurNone = Default_Ioc,
        preset_1 = 15,
    }

    /// <summary>
    /// REVISION_1_0, REVISION_2_0 and REVISION_3_0 are 0, 1 and 2, so each value is the major
    /// revision number minus one; RESERVED is 3 and NONE is 4. The default, 0, is REVISION_1_0, not
    /// NONE. Every 3.x spelling listed, including PD3_1, PD_Rev_3_1 and SPECREV_31, resolves to
    /// REVISION_3_0 (2), so 3.0 and 3.1 give the same value here.
    /// </summary>
    [Serializable]
    public enum PD_Spec_Revision
    {
        REVISION_1_0,
        REVISION_2_0,
        REVISION_3_0,
        RESERVED,
        /// <summary>
        /// NONE is 4; Blank_Value, Invalid, NA, Unknown, undefined and the other "no revision"
        /// names alias it. EPR (7), Legacy (11) and the other literal members are separate values.
        /// </summary>
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Any = 5,
        Blank_Value = NONE,
        Both = 6,
        EPR = 7,
        Global = 8,
        HardReset = 9,
        Invalid = NONE,
        Invalid_SpecRev = NONE,
        LASTONE = 10,
        Legacy = 11,
        MAXNoOfSupportedRevision = 12,
        NA = NONE,
        NOVAL = NONE,
        None = NONE,
        OLD = 13,
        PD2 = REVISION_2_0,
        PD20 = REVISION_2_0,
        PD2P0 = REVISION_2_0,
        PD2_0 = REVISION_2_0,
        PD2_0_Ver = REVISION_2_0,
        PD2_Spec = REVISION_2_0,
        PD2p0 = REVISION_2_0,
        PD2x = REVISION_2_0,
        PD3 = REVISION_3_0,
        PD30 = REVISION_3_0,
        PD3P0 = REVISION_3_0,
        PD3_0 = REVISION_3_0,
        PD3_0_RESERVED = RESERVED,
        PD3_0_Ver = REVISION_3_0,
        PD3_1 = REVISION_3_0,
        PD3_2 = REVISION_3_0,
        PD3_Spec = REVISION_3_0,
        PD3p0 = REVISION_3_0,
        PDRev1 = REVISION_1_0,
        PDRev2 = REVISION_2_0,
        PDRev20 = REVISION_2_0,
        PDRev30 = REVISION_3_0,
        PDRev_NA = NONE,
        PD_1_0 = REVISION_1_0,
        PD_2_0 = REVISION_2_0,
        PD_2_0_VER_1_3 = REVISION_2_0,
        PD_2p0 = REVISION_2_0,
        PD_3_0 = REVISION_3_0,
        PD_3_0_VER_1_1 = REVISION_3_0,
        PD_3_0_VER_2_0 = REVISION_3_0,
        PD_3_1 = REVISION_3_0,
        PD_3p0 = REVISION_3_0,
        PD_BUILD = 14,
        PD_FW_REV_3_0 = REVISION_3_0,
        PD_Full_Rev3p2 = REVISION_3_0,
        PD_NULL = NONE,
        PD_REV20 = REVISION_2_0,
        PD_REV30 = REVISION_3_0,
        PD_Rev2 = REVISION_2_0,
        PD_Rev20 = REVISION_2_0,
        PD_Rev3 = REVISION_3_0,
        PD_Rev30 = REVISION_3_0,
        PD_Rev_20 = REVISION_2_0,
        PD_Rev_2_0 = REVISION_2_0,
        PD_Rev_30 = REVISION_3_0,
        PD_Rev_3_0 = REVISION_3_0,
        PD_Rev_3_1 = REVISION_3_0,
        PD_Revision_3 = REVISION_3_0,
        PD_SPEC_REV_3 = REVISION_3_0,
        PD_Spec_3_0 = REVISION_3_0,
        PD_Spec_3_1 = REVISION_3_0,
        PD_Spec_Reserved = RESERVED,
        PD_Spec_Revision_3_1 = REVISION_3_0,
        PD_T2 = REVISION_2_0,
        PD_T3 = REVISION_3_0,
        PHY_or_2x_0 = REVISION_2_0,
        R1_0 = REVISION_1_0,
        R2_0 = REVISION_2_0,
        R3_0 = REVISION_3_0,
        REV2 = REVISION_2_0,
        REV20 = REVISION_2_0,
        REV3 = REVISION_3_0,
        REV30 = REVISION_3_0,
        REV3_0 = REVISION_3_0,
        REV_1_0 = REVISION_1_0,
        REV_2 = REVISION_2_0,
        REV_20 = REVISION_2_0,
        REV_2_0 = REVISION_2_0,
        REV_30 = REVISION_3_0,
        REV_3_0 = REVISION_3_0,
        REV_3_1 = REVISION_3_0,
        REV_3p0 = REVISION_3_0,
        REV_Spec_2X = REVISION_2_0,
        REV_Spec_3X = REVISION_3_0,
        Reserved = RESERVED,
        Reserved_4 = RESERVED,
        Rev1_0 = REVISION_1_0,
        Rev2 = REVISION_2_0,
        Rev2_0 = REVISION_2_0,
        Rev3 = REVISION_3_0,
        Rev30 = REVISION_3_0,
        Rev3_0 = REVISION_3_0,
        Rev3_1 = REVISION_3_0,
        RevThree = REVISION_3_0,
        RevUnknown = NONE,
        Rev_04 = 15,
        Rev_1 = REVISION_1_0,
        Rev_1_0 = REVISION_1_0,
        Rev_1_0_Ver_1_3 = REVISION_1_0,
        Rev_2 = REVISION_2_0,
        Rev_20 = REVISION_2_0,
        Rev_2_0 = REVISION_2_0,
        Rev_2_0_Ver_1_3 = REVISION_2_0,
        Rev_3 = REVISION_3_0,
        Rev_30 = REVISION_3_0,
        Rev_3_0 = REVISION_3_0,
        Rev_3_x = REVISION_3_0,
        Rev_DRPUCB = 16,
        Rev_Poss = 17,
        Rev_Unknown = NONE,
        Revision3p0 = REVISION_3_0,
        RevisionThreeDotOne = REVISION_3_0,
        Revision_2_0 = REVISION_2_0,
        Revision_3_0 = REVISION_3_0,
        Revision_3_1 = REVISION_3_0,
        Revision_NA = NONE,
        Revision_None = NONE,
        RevsionStr_1_0 = REVISION_1_0,
        RevsionStr_2_0 = REVISION_2_0,
        Rsvd = RESERVED,
        SPECREV_31 = REVISION_3_0,
        SPEC_REV1 = REVISION_1_0,
        SPEC_REV2 = REVISION_2_0,
        SoftReset = 18,
        Spec_Rev3 = REVISION_3_0,
        UNDEFINED = NONE,
        UNDEFINED_SPEC_REV = NONE,
        USBPD2_0 = REVISION_2_0,
        USB_PD_3_1 = REVISION_3_0,
        USbpdSpecRev3p0 = REVISION_3_0,
        UnKnown = NONE,
        UndefinedValue = NONE,
        Unknown = NONE,
        V2_0 = REVISION_2_0,
        VERSION_REV_2_0 = REVISION_2_0,
        VERSION_REV_3 = REVISION_3_0,
        VERSION_REV_3_1 = REVISION_3_0,
        Ver2 = REVISION_2_0,
        Version2_0 = REVISION_2_0,
        Version3_0 = REVISION_3_0,
        Version_2_0 = REVISION_2_0,
        Version_3 = REVISION_3_0,
        _20 = REVISION_2_0,
        _30 = REVISION_3_0,
        eDoNotConsider = 19,
        invalid = NONE,
        none = NONE,
        release_2_0_V1p1_2023_01 = REVISION_2_0,
        undefined = NONE,
    }
    /// <summary>
    /// Revision_1 through Reserved take 0 to 3, so each value is the revision number minus one. PD3
    /// and Rev_3x alias Revision_3 (2), but PD_3_0 is its own value, 9, so PD3 and PD_3_0 do not
    /// compare equal.
    /// </summary>
    [Serializable]
    public enum SpecificationRevision_PD
    {
        Revision_1,
        Revision_2,
        Revision_3,
        Reserved,
        // Names the callers use: aliases of the members above, and new members.
        ALL_PD_VERSIONS = 4,
        PD2 = Revision_2,
        PD3 = Revision_3,
        PD_1_0 = Revision_1,
        PD_2_0 = Revision_2,
        PD_3_0 = 9,
        Rev_3x = Revision_3,
    }

    /// <summary>
    /// The three response kinds take 0 to 2 and NONE is 3. Debounce (4), Threshold (5) and
    /// Threshold_Both (6) are separate values; Threshold_Both does not equal BOTH (2).
    /// </summary>
    public enum PD_OCP_Mthd
    {

        [Description("0:Over-Current Response")]
        Over_Current_Response,
        [Description("1:Under-Voltage Response")]
        Under_Voltage_Response,
        [Description("2:Both")]
        BOTH,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Debounce = 4,
        Threshold = 5,
        Threshold_Both = 6,
    }

    /// <summary>
    /// VALUE is 0, PERCENTAGE is 1 and NONE is 2. SRC_PD_OCP_UV_PERCENTAGE aliases PERCENTAGE,
    /// while SRC_PD_OCP_UV_OFFSET is a new value, 3.
    /// </summary>
    public enum SRC_PD_OCP_UV_TRESHOLD_TYPE
    {
        [Description("0:Value")]
        VALUE,
        [Description("1:Percentage")]
        PERCENTAGE,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        SRC_PD_OCP_UV_OFFSET = 3,
        SRC_PD_OCP_UV_PERCENTAGE = PERCENTAGE,
    }

    /// <summary>
    /// The four request kinds take 0 to 3 by position, and each short alias maps one-to-one onto
    /// one of them; for example APDO is ProgrammableRequestDataObject (2). No member stands for
    /// "none", so the default, 0, is FixedandVariableRequestDataObject.
    /// </summary>
    public enum RequestMessageType
    {
        [Description("0:FixedandVariableRequestDataObject")]
        FixedandVariableRequestDataObject,
        [Description("2:BatteryRequestDataObject")]
        BatteryRequestDataObject,
        [Description("3:ProgrammableRequestDataObject")]
        ProgrammableRequestDataObject,
        [Description("4:AVSRequestDataObject")]
        AVSRequestDataObject,
        // Names the callers use: aliases of the members above, and new members.
        APDO = ProgrammableRequestDataObject,
        AVS = AVSRequestDataObject,
        Battery = BatteryRequestDataObject,
        FixedVariable = FixedandVariableRequestDataObject,
    }

    /// <summary>
    /// Condition1 through None take 0 to 3, so the default is Condition1, not None. NONE aliases
    /// None (3). The added conditions take 4 to 15, one value each.
    /// </summary>
    public enum SkipCondition
    {
        Condition1,
        Condition2,
        Condition3,
        None,
        // Names the callers use: aliases of the members above, and new members.
        AfterIndex = 4,
        If_Port_A_PP = 5,
        IgnoreAll = 6,
        MsgIgnoredIfIndexisGreater = 7,
        NONE = None,
        OnlyIfInValid = 8,
        Only_When_Msg_Index = 9,
        OperationalModeEntry = 10,
        PSTATE_ERR = 11,
        PdRev3AttachedToSrc = 12,
        Separate = 13,
        SkipAssertion = 14,
        WithOther = 15,
    }

    /// <summary>
    /// The three core members take 0 to 2. DPAM_V2_0, DP20 and DPAM_VER_2_0 alias 0, and DPAM_V2_1
    /// and SOPP_DPAM_Version_2_1 alias 1. DPAM_2_0 (7) and DPAM_2_1 (8) are separate values, so
    /// they do not equal DPAM_V2_0 or DPAM_V2_1.
    /// </summary>
    public enum SOPP_DPAM_Version
    {
        DPAM_Version_2_0_or_earlier,
        DPAM_Version_2_1_or_higher,
        None,
        // Names the callers use: aliases of the members above, and new members.
        DPAM_V2_0 = DPAM_Version_2_0_or_earlier,
        DPAM_V2_1 = DPAM_Version_2_1_or_higher,
        Both_2_0_and_2_1 = 3,
        DP14 = 4,
        DP20 = DPAM_Version_2_0_or_earlier,
        DP2_1 = 6,
        DPAM_2_0 = 7,
        DPAM_2_1 = 8,
        DPAM_VER_1_0 = 9,
        DPAM_VER_2_0 = DPAM_Version_2_0_or_earlier,
        DP_AM_version_1 = 11,
        DP_AM_version_2 = 12,
        SOPP_DPAM_Version_2_1 = DPAM_Version_2_1_or_higher,
        V_1_2 = 14,
    }

    /// <summary>
    /// Supported and None are both 1, so comparisons cannot tell them apart and ToString of 1 may
    /// print either name. Not_Supported is 0 and is the default for an unset field.
    /// </summary>
    public enum SOPP_Cable_DP80LL_Loss_Budget
    {
        Supported = 1,
        Not_Supported = 0,
        None = 1
    }

    /// <summary>
    /// Same layout as the loss-budget enum above: Supported and None share 1, and Not_Supported (0)
    /// is the default.
    /// </summary>
    public enum SOPP_DP_UHBR10_Support
    {
        Supported = 1,
        Not_Supported = 0,
        None = 1
    }

    /// <summary>
    /// Same layout again: Supported and None share 1, and Not_Supported (0) is the default.
    /// </summary>
    public enum SOPP_DP_UHBR20_Support
    {
        Supported = 1,
        Not_Supported = 0,
        None = 1
    }

    /// <summary>
    /// Values run 0 to 2 for the core members. NotSupported (3) is separate from
    /// UHBR13_5_Not_Supported (0), so the two "not supported" names do not compare equal.
    /// </summary>
    public enum SOPP_DP_UHBR13p5_Support
    {
        UHBR13_5_Not_Supported = 0,
        UHBR13_5_Supported = 1,
        None = 2,
        // Names the callers use: aliases of the members above, and new members.
        NotSupported = 3,
    }

    /// <summary>
    /// The core rates are cumulative bit masks: HBR3 is 1 (0b001), adding UHBR10 gives 3 (0b011),
    /// and adding UHBR20 gives 7 (0b111). None takes the next bit, 8. The value 0 has no name, so
    /// it is the default and matches no member. HBR (9) and UBR20 (10) are plain added numbers
    /// rather than single bits.
    /// </summary>
    public enum SOPP_DP_Signaling_Rate
    {
        HBR3 = 1,
        HBR3_UHBR10 = 3,
        HBR3_UHBR10_UHBR20 = 7,
        None = 8,
        // Names the callers use: aliases of the members above, and new members.
        HBR = 9,
        UBR20 = 10,
    }

    /// <summary>
    /// The four component kinds take 0 to 3 and None is 4. Passive (10) is separate from
    /// Passive_Cable (0). Not_Supported aliases NotSupported (9). Active1mTo2m and the other added
    /// members take 5 to 10.
    /// </summary>
    public enum SOPP_DP_Active_Component
    {
        Passive_Cable = 0,
        Active_Re_Timer_Cable = 1,
        Active_Re_Driver_Cable = 2,
        Optical_Cable = 3,
        None = 4,
        // Names the callers use: aliases of the members above, and new members.
        Active1mTo2m = 5,
        Active2mTo4m = 6,
        DPAM_2_0_Supported = 7,
        DPAM_2_1_Supported = 8,
        NotSupported = 9,
        Not_Supported = NotSupported,
        Passive = 10,
    }

    /// <summary>
    /// The three core members take 0 to 2. Unlike in SOPP_DPAM_Version, here DPAM_V2_1 (4) and
    /// DP2_1 (3) are new values and do not equal DPAM_Version_2_1_or_higher (1).
    /// </summary>
    public enum SOP_DPAM_Version
    {
        DPAM_Version_2_0_or_earlier,
        DPAM_Version_2_1_or_higher,
        None,
        // Names the callers use: aliases of the members above, and new members.
        DP2_1 = 3,
        DPAM_V2_1 = 4,
        ReservedForFutureUse = 5,
    }

    /// <summary>
    /// DP_Sink_Capable is 1 and DP_Source_Capable is 2, so Both_DP_Source_Sink_Capable is 3, which
    /// is 1 | 2, and None is 4. The value 0 has no name and is the default. BOTH, Both,
    /// Both_Capable, Both_DP_Capable and C_BOTH equal 3; C_SINK, DP_SINK and SINK_ONLY equal 1;
    /// DP_SOURCE equals 2. The other added members take 6 to 82.
    /// </summary>
    public enum SOP_DP_Capability
    {
        DP_Sink_Capable = 1,
        DP_Source_Capable = 2,
        Both_DP_Source_Sink_Capable = 3,
        None = 4,
        // Names the callers use: aliases of the members above, and new members.
        BOTH = Both_DP_Source_Sink_Capable,
        Bit_3_DPSource_Sink = 6,
        Both = BOTH,
        BothSOP = 7,
        Both_Capable = Both_DP_Source_Sink_Capable,
        Both_DFP_D_and_UFP_D_Capable = 9,
        Both_DP_Capable = Both_DP_Source_Sink_Capable,
        Both_Signaling = 11,
        Both_UFP_D_and_DFP_D_Capable = 12,
        Both_UFP_D_and_DFP_D_Modes_Supported = 13,
        Both_V2_0_V2_1 = 14,
        C3_UFP_D_pin_assignment_C_and_D_supportable = 15,
        C_BOTH = Both_DP_Source_Sink_Capable,
        C_SINK = DP_Sink_Capable,
        Cable_Plug_Connected = 18,
        DFP_D = 19,
        DFP_D_CAPABLE = 20,
        DFP_D_Capable = DFP_D_CAPABLE,
        DFP_D_Mode_Supports_as_Source_DP_Source_Pins_Only = 21,
        DFP_D_UFP_D = 22,
        DPC_3 = 23,
        DPC_4 = 24,
        DP_SINK = DP_Sink_Capable,
        DP_SOURCE = DP_Source_Capable,
        DP_v1p3_Multi_Function = 27,
        DeviceOnly = 28,
        Dual_Role_DFP_UFP_D = 29,
        HostAndDevice = 30,
        NA = 31,
        NOT_USED_0 = 32,
        NotSupported = 33,
        PLUG_OR_RECPTCLE = 34,
        RECPTCLE_IN_REPEATER_CABLE_OR_DOCK = 35,
        Receptacle = 36,
        SINK_AND_DFP_BOTH = 37,
        SINK_ONLY = DP_Sink_Capable,
        SOD = 39,
        SOP = 40,
        SOP1 = 41,
        SOP2 = 42,
        SOP_2_0_1_3_ENABLE = 43,
        SOP_2_0_ENABLE = 44,
        SOP_And_SOP_Prime = 45,
        SOP_DP = 46,
        SOP_DP_Capable = 47,
        SOP_DP_CapablePort_CableMode = 48,
        SOP_DP_CapablePort_CableMode_AP_Mode = 49,
        SOP_DP_PLUG = 50,
        SOP_DP_PRIME = 51,
        SOP_DP_Supported = 52,
        SOP_DP_v2_0 = 53,
        SOP_Only = 54,
        SOP_Prime_And_SOP = 55,
        SOP_Prime_Prime_SOP_Prime = 56,
        SOP_Prime_Prime_SOP_Prime_SOP_Prime = 57,
        SOP_SOP1 = 58,
        SOP_SOP1_DP_Capable = 59,
        SOP_UFP_D_DP_Sink_Capability = 60,
        SOP_UFP_D_DP_Sink_Capability_SOP1_DFP_D = 61,
        SOP_and_SOP1 = 62,
        SOP_and_SOP1_and_SOP2 = 63,
        SOPsupport = 64,
        Sink_Only_DFP_D_Capable = 65,
        UFPDDFP_PinConfig = 66,
        UFPD_PinConfig = 67,
        UFP_D_CANNOT_be_connected_to_a_DFP_D = 68,
        UFP_D_CAPABLE = 69,
        UFP_D_CAPABLE_DFP_D_CAPABLE = 70,
        UFP_D_Capable = UFP_D_CAPABLE,
        UFP_D_DFP_U = 71,
        UFP_D_ONLY = 72,
        UFP_D_Sop = 73,
        UFP_D_UFP_D_And_DFP_U = 74,
        UFP_D_and_DFP_D = 75,
        UFP_D_can_be_connected_to_a_DFP_D = 76,
        UFP_D_only = UFP_D_ONLY,
        UFP_D_or_DFP_D = 77,
        UFP_D_sender = 78,
        UFP_U_AND_UFP_D_CAPABLE = 79,
        UFp_Signaling = 80,
        USB_v_2p0_Multi_Function = 81,
        UfpD = 82,
    }

    /// <summary>
    /// The core members take 0 to 2. NotSupported and Not_Supported alias NOT_Supported (3), and
    /// ValueNotPresent (4) is separate from None (2).
    /// </summary>
    public enum SOP_DP_Suspend_Support
    {
        No_preference_for_Low_Power_Entry = 0,
        No_Low_Power_Preferred = 1,
        None = 2,
        // Names the callers use: aliases of the members above, and new members.
        NOT_Supported = 3,
        NotSupported = NOT_Supported,
        Not_Supported = NOT_Supported,
        ValueNotPresent = 4,
    }

    /// <summary>
    /// The core members take 0 to 2. NotSupported (3), Prioritize_Signals_for_DP (4) and
    /// ValueNotPresent (5) are new values, separate from None (2).
    /// </summary>
    public enum SOP_DP_Multifunction_Preferred
    {
        No_Preference_for_Multifunction = 0,
        Multifunction_Preferred = 1,
        None = 2,
        // Names the callers use: aliases of the members above, and new members.
        NotSupported = 3,
        Prioritize_Signals_for_DP = 4,
        ValueNotPresent = 5,
    }

    /// <summary>
    /// The core members take 0 to 2. USB_Type_C (5) and USB_TYPE_C_0 (4) are separate values and do
    /// not equal DP_On_USB_C_Receptacle (1).
    /// </summary>
    public enum SOP_DP_Receptacle_Indication
    {
        DP_On_USB_C_Plug = 0,
        DP_On_USB_C_Receptacle = 1,
        None = 2,
        // Names the callers use: aliases of the members above, and new members.
        USB2p0 = 3,
        USB_TYPE_C_0 = 4,
        USB_Type_C = 5,
        VConnSupported = 6,
    }

    /// <summary>
    /// DP_Source (1) and DP_Sink (2) combine as bits into DP_Source_Sink_Connected (3 = 1 | 2),
    /// with Neither_DP_Source_Sink at 0. None (4) and NotSupported (5) come after.
    /// </summary>
    public enum SOP_DP_Src_Sink_Device_Connected
    {
        Neither_DP_Source_Sink = 0,
        DP_Source = 1,
        DP_Sink = 2,
        DP_Source_Sink_Connected = 3,
        None = 4,
        // Names the callers use: aliases of the members above, and new members.
        NotSupported = 5,
    }

    /// <summary>
    /// The core members take 0 to 2. The added members take 3 to 7; none of them aliases a core
    /// member.
    /// </summary>
    public enum SOP_USB2_Not_Used
    {
        USB2_0_May_Be_Needed = 0,
        USB2_0_Is_Not_Needed = 1,
        None = 2,
        // Names the callers use: aliases of the members above, and new members.
        NOT_USED_0 = 3,
        NotSupported = 4,
        NotUsed = 5,
        ReservedForFutureUse = 6,
        USB2_2_Supported = 7,
    }

    /// <summary>
    /// NO is 0, YES is 1 and NONE is 2, so the default is NO. Only Y, Yes, yes, STATUS_YES and
    /// yes_present equal YES, and only N, No, no, CONFIG_NO, ST_NO, STATUS_NO and no_not_present
    /// equal NO. True (122), False and FALSE (42), ON (85), Enable (35) and PASS (89) are separate
    /// values, so none of them compares equal to YES or NO.
    /// </summary>
    public enum Status
    {
        [Description("0:NO")]
        NO,
        [Description("1:YES")]
        YES,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        ACTIVE = 3,
        Absent = 4,
        Accept = 5,
        Active = ACTIVE,
        ActiveLow = 6,
        Applicable = 7,
        Asserted = 8,
        Available = 9,
        BIT_EN = 10,
        BIT_NO = 11,
        BOTH = 12,
        BStatus_1 = 13,
        Blank_Value = 14,
        CHECK_OK = 15,
        CHECK_WAIT = 16,
        COMPLIED = 17,
        CONFIG_NO = NO,
        CTS = 19,
        CheckVIF = 20,
        Closed = 21,
        Connected = 22,
        Create_Issue = 23,
        DFP_Alone = 24,
        DISABLE = 25,
        DISABLED = 26,
        DONT_CARE = 27,
        DRP = 28,
        DUT_Disabled = 29,
        Default_Power = 30,
        DeviceFullySupported = 31,
        DeviceNotPresent = 32,
        DeviceNotSupported = 33,
        Disable = DISABLE,
        Disabled = DISABLED,
        DontCare = DONT_CARE,
        Dont_Care = DONT_CARE,
        EMPTY = 34,
        ENABLE = 35,
        ENABLED = 36,
        ERROR = 37,
        Enable = ENABLE,
        Enabled = ENABLED,
        Error = ERROR,
        Exists = 38,
        Expected = 39,
        FAIL = 40,
        FAILURE = 41,
        FALSE = 42,
        Fail = FAIL,
        Failed = 43,
        False = FALSE,
        Field_NA = 44,
        Full = 45,
        GetError = 46,
        GoodCRC = 47,
        HOST = 48,
        Host_Not_Supported = 49,
        I = 50,
        INVALID = 51,
        IgnoreIfNA = 52,
        Implementation_Dependent = 53,
        InProgress = 54,
        Inactive = 55,
        Is_Set = 56,
        LOAD_FAIL = 57,
        LOAD_PASS = 58,
        MANDATORY = 59,
        Missing = 60,
        N = NO,
        /// <summary>
        /// NA (62) and N_A are a separate value from NONE (2) and None; StatusNA (115) and
        /// Status_NA are a third.
        /// </summary>
        NA = 62,
        NOERROR = 63,
        NOTCOMPLIED = 64,
        NOTSPECIFIED = 65,
        NOT_AVAILABLE = 66,
        NOT_DEFINED = 67,
        NOT_SUPPORTED = 68,
        N_A = NA,
        Neutral = 69,
        No = NO,
        NoSupport = 70,
        Non_Present = 71,
        None = NONE,
        NotApplicable = 72,
        NotAsExpected = 73,
        NotAvailabe = 74,
        NotAvailable = NOT_AVAILABLE,
        NotConnected = 75,
        NotIdentified = 76,
        NotPresent = 77,
        NotResponded = 78,
        NotSupport = 79,
        NotSupported = NOT_SUPPORTED,
        NotTested = 80,
        Not_Available = NOT_AVAILABLE,
        Not_Set = 81,
        Not_Supported = NOT_SUPPORTED,
        Null = 82,
        OFF = 83,
        OK = 84,
        ON = 85,
        Off = OFF,
        Ok = OK,
        On = ON,
        Open = 86,
        Operable = 87,
        Optional = 88,
        PASS = 89,
        PDCtestRes = 90,
        PERMITTED = 91,
        PPValid = 92,
        Pass = PASS,
        Passed = 93,
        Port_Is_SinkORSource = 94,
        Present = 95,
        PresentAndSupported = 96,
        RCV_NOT_SET = 97,
        RCV_SET = 98,
        RFU_N_A_NOT_APPLICABLE_1 = 99,
        Reject = 100,
        ResultContainsInfo = 101,
        RevToDoLater = 102,
        S = 103,
        SET = 104,
        STATUS_NO = NO,
        STATUS_YES = YES,
        ST_NO = NO,
        SUCCESS = 108,
        SUPPORTED = 109,
        SetA = 110,
        Sink = 111,
        Status = 112,
        Status1 = 113,
        Status2 = 114,
        StatusNA = 115,
        Status_Ignore = 116,
        Status_NA = StatusNA,
        Status_Pass = 117,
        Strap = 118,
        Success = SUCCESS,
        Support = 119,
        Supported = SUPPORTED,
        Supporting = 120,
        TEST_NA = 121,
        True = 122,
        U = 123,
        UFP = 124,
        UNKNOWN = 125,
        UP = 126,
        UUT_Supported = 127,
        UnSupported = 128,
        Unavailable = 129,
        Unknown = UNKNOWN,
        Unsupported = UnSupported,
        UpdateError = 130,
        VIFNotLoaded = 131,
        Valid = 132,
        Y = YES,
        Yes = YES,
        active = ACTIVE,
        fail = FAIL,
        no = NO,
        no_not_present = NO,
        notsupported = NOT_SUPPORTED,
        pass = PASS,
        passive = 135,
        supported = SUPPORTED,
        x_unknown = 136,
        yes = YES,
        yes_present = YES,
    }

    
    /// <summary>
    /// Only two members, sbu_Passive (0) and sbu_Active (1). No member stands for "none", so an
    /// unset field reads as sbu_Passive.
    /// </summary>
    public enum SBUType
    {
        [Description("0:SBU is Passive")]
        sbu_Passive,
        [Description("1:SBU is Active")]
        sbu_Active
    }

    /// <summary>
    /// SRC, SNK, DRP and NONE take 0 to 3, so the default is SRC. Sink, SINK, SinkOnly, Sink_Only
    /// and sink resolve to SNK (1). Unknown and UNKNOWN are 36, separate from NONE. DRD (6),
    /// SRC_DRP (21) and Type_C_State_Machine_0_DRP (34) are separate values that do not equal DRP
    /// (2), while DRP_Toggle, Dual_Role and TypeC_DRP do alias it.
    /// </summary>
    public enum Type_C_State_Machine
    {
        [Description("0:SRC")]
        SRC,
        [Description("1:SNK")]
        SNK, 
        [Description("2:DRP")]
        DRP,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        DFP = 4,
        DFP_TO_UFP = 5,
        DRD = 6,
        DRP_StackA = DRP,
        DRP_StackC = DRP,
        DRP_Toggle = DRP,
        DUT_is_Sink_UT_is_Source_or_Rp = 10,
        DUT_is_Source_UT_is_Sink_or_Rd = 11,
        DeviceSM = 12,
        Drp = DRP,
        Dual_Role = DRP,
        Location_Agnostic_2_Port = 14,
        Location_Agnostic_Model = 15,
        Non_Agnostic_Model = 16,
        NotDetermined = 17,
        SB = 18,
        SINK = SNK,
        SNK_Machine = SNK,
        SRC_DRP = 21,
        SRC_Or_SNK_Or_DRP = 22,
        SRC_UNATTACHED = 23,
        SRC_only = SRC,
        Sink = SINK,
        SinkDisabled = 25,
        SinkOnly = SNK,
        Sink_Only = SinkOnly,
        Source = SRC,
        SourceOnly = SRC,
        Source_Only = SourceOnly,
        SrcToDfp = 29,
        TYPE_C_STATE_MACHINE_DRP = DRP,
        TYPE_C_STATE_MACHINE_SOURCE = SRC,
        TypeC_DRP = DRP,
        Type_C_DRP = TypeC_DRP,
        Type_C_Sink_Only = SNK,
        Type_C_State_Machine_0_DRP = 34,
        UFP = 35,
        UNKNOWN = 36,
        U_SNK = 37,
        U_SRC_DFLT = 38,
        UfpToSnk = 39,
        Unknown = UNKNOWN,
        sink = SINK,
    }

    /// <summary>
    /// The three power-source kinds take 0 to 2 and NONE is 3. Both aliases BOTH. Unknown (14) is
    /// separate from NONE, and DRP, Source and Sink here are plain added numbers.
    /// </summary>
    public enum Type_C_Power_SRC
    {
        [Description("0:Externally Powered")]
        EXT_POWERED,
        [Description("1:UFP-powered")]
        UFP_POWERED,
        [Description("2:Both")]
        BOTH,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Both = BOTH,
        DRP = 4,
        Default = 5,
        Deprecated = 6,
        One_Point_Five_amps = 7,
        PDO = 8,
        RP_1_5A_Defined = 9,
        RP_3A_Defined = 10,
        Sink = 11,
        Source = 12,
        Three_amps = 13,
        Unknown = 14,
        Unpowered = 15,
        Vsafe5V = 16,
    }

    /// <summary>
    /// The values are positions, not current amounts: _3A is 0, _1_5A is 1, _900mA is 2 and None is
    /// 3, so an unset field reads as _3A.
    /// </summary>
    public enum Src_RP_Mode
    {
        _3A,
        _1_5A,
        _900mA,
        None
    }

    /// <summary>
    /// ASSURED is 0, SHARED is 1 and NONE is 2; Assured and Shared alias the first two. The two
    /// ONLY_PD members add 3 and 4.
    /// </summary>
    public enum Port_SRC_Power_Type
    {
        [Description("0:Assured")]
        ASSURED,
        [Description("1:Shared")]
        SHARED,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Assured = ASSURED,
        ONLY_PD_CAPABLE_SOURCE = 3,
        ONLY_PD_UNCAPABLE_OR_OTHERS = 4,
        Shared = SHARED,
    }

    /// <summary>
    /// PLUG, RECEPTACLE and NONE take 0 to 2, so an unset field reads as PLUG.
    /// </summary>
    public enum Type_C_Plug_Receptacle
    {
        [Description("0:Plug")]
        PLUG,
        [Description("1:Receptacle")]
        RECEPTACLE,
        NONE
    }

    /// <summary>
    /// USB_Type_C is set to 2 and Captive to 3, so NONE follows at 4 by position. Values 0 and 1
    /// have no name, so default(Type_C_To_Type_C_CAP_VDM_V2) matches no member.
    /// </summary>
    public enum Type_C_To_Type_C_CAP_VDM_V2
    {
        [Description("2:USB Type-C")]
        USB_Type_C = 2,
        [Description("3:Captive")]
        Captive = 3,
        NONE
    }

    /// <summary>
    /// NONE is listed first, so it is 0 and the default, and None aliases it. The four cable
    /// members take 1 to 4. First, ONE, Port_1, Second, TWO and Port_2 are new values from 5 to 10
    /// and do not equal any cable member.
    /// </summary>
    public enum TBT_IRDRP_Cabel
    {
        NONE,
        BRIVATRA_SPL_EPR_CABLE_1,
        BRIVATRA_SPL_EPR_CABLE_2,
        USB_Type_C_Cable1,
        USB_Type_C_Cable2,
        // Names the callers use: aliases of the members above, and new members.
        First = 5,
        None = NONE,
        ONE = 6,
        Port_1 = 7,
        Port_2 = 8,
        Second = 9,
        TWO = 10,
        VISHAY_CABEL = 11,
    }

    /// <summary>
    /// Consumer_Only through AltMode_Device take 0 to 6 by position. Type_C_Only and Unknown are
    /// fixed at 8 and 9, leaving 7 unnamed, and the default is Consumer_Only (0). SINK is 246 and
    /// SOURCE is 257, yet SINK_ONLY is Consumer_Only (0) and SOURCE_ONLY is Provider_Only (3). So
    /// Sink equals 246 while SinkOnly equals 0. NONE (172) and USBPDDevice_None (311) are separate
    /// from Unknown (9).
    /// </summary>
    public enum USBPDDeviceType
    {
        [Description("0:Consumer Only")]
        Consumer_Only,
        [Description("1:Consumer/Provider")]
        Consumer_Provider,
        [Description("2:Provider/Consumer")]
        Provider_Consumer,
        [Description("3:Provider Only")]
        Provider_Only,
        [Description("4:DRP")]
        DRP,
        [Description("5:eMarker")]
        Cable,
        [Description("6:AltMode Device")]
        AltMode_Device,
        [Description("8:Type C Only")]
        Type_C_Only = 8,
        /// <summary>
        /// The number before the colon in each Description matches the member value here: 8 for
        /// Type_C_Only and 9 for Unknown.
        /// </summary>
        [Description("9:Please select DUT type")]
        Unknown = 9,
        // Names the callers use: aliases of the members above, and new members.
        ACA = 10,
        ACR = 11,
        ACTIVE_ELECTRONIC_MARKER = 12,
        ADAPTER = 13,
        ALLIN_ONE = 14,
        AMA = 15,
        AMS_Testing = 16,
        AUDIOADAPTER = 17,
        AUTO = 18,
        AV_Equipment = 19,
        Active_Cable = 20,
        Adapter = ADAPTER,
        AdapterPortB = 21,
        AudioAdapterC2C = 22,
        AutoModel = 23,
        BIST_DRP_SINK = 24,
        BIST_UFP_DEVICE = 25,
        BOTH = 26,
        BasicHost = 27,
        C2 = 28,
        C2C_Cable_Test_Fixture = 29,
        C2Cable = 30,
        C2ToC2 = 31,
        C2ToCC = 32,
        CABLE = Cable,
        CABLE_DEVICE = 33,
        CABLE_EMUL = 34,
        CABLE_EMULATOR = 35,
        CABLE_FLEX = 36,
        CABLE_VPD = 37,
        CAB_2 = 38,
        CAB_3 = 39,
        CAB_USBPD = 40,
        CAPTIVE_CABLE_PLUG_SOP1 = 41,
        CBL = 42,
        CBLSink = 43,
        CBL_SILKWORM = 44,
        CMB_CONS_N_PROV_DRD_RESET = 45,
        CONSUMER = Consumer_Only,
        CONSUMER_ONLY = Consumer_Only,
        CONSUMER_PROVIDER = Consumer_Provider,
        CONS_ONLY = Consumer_Only,
        CTP = 48,
        CableATE = 49,
        CableDFP = 50,
        CableDevice = CABLE_DEVICE,
        CableFlip = 51,
        CableMux = 52,
        CableOnly = 53,
        CableReset = 54,
        CableTBT3 = 55,
        CableTester = 56,
        CableType_C = 57,
        CableUFP = 58,
        CableUSBPRV = 59,
        CableVPD = CABLE_VPD,
        Cable_Chunk = 60,
        Cable_E_Marker = 61,
        Cable_NonChunk = 62,
        Cable_None = 63,
        Cable_PD3_1 = 64,
        Cable_PD_Analyzer = 65,
        Cable_Plug = 66,
        Cable_Tester = CableTester,
        Cable_Unknown = 67,
        Charger = 68,
        ChargerTester = 69,
        ChargingAdapter = 70,
        ChargingCable = 71,
        Charging_Adapter = ChargingAdapter,
        Charging_Cable = ChargingCable,
        ClientTempDetectDev = 72,
        Consumer = CONSUMER,
        ConsumerOnly = Consumer_Only,
        ConsumerProvider = Consumer_Provider,
        ConsumerTestDevice = 73,
        Cr = Consumer_Only,
        CrPr = Consumer_Provider,
        DEVICE = 76,
        DEVICE_CABLE = 77,
        DEVICE_DRP = 78,
        DEVICE_UFP = 79,
        DFP = 80,
        DFP_Adapter = 81,
        DFP_Device = 82,
        DFP_Dut = 83,
        DFP_FLIPPED = 84,
        DFP_N_UFP = 85,
        DFP_Plug = 86,
        DISP_PORT_DEVICE = 87,
        DRD = 88,
        DRDUFP = 89,
        DRD_Device = 90,
        DRPAdapter = 91,
        DRPDevice = DRP,
        DRPPortB = 93,
        DRP_C_PORT = 94,
        DRP_DFP = 95,
        DRP_DRD = 96,
        DRP_Dut = 97,
        DRP_ERR_RECOVERY = 98,
        DRP_SINK = 99,
        DRP_UFP = 100,
        DRP_UFPU5V_Alone_Device = 101,
        DRP_UFPU5V_Type_C_2_Device = 102,
        DRP_WithAlternateModeAndPRSwap = 103,
        DRP_WithAlternateModeSupport = 104,
        DUAL_ROLE_DATA = 105,
        DUAL_ROLE_PWR = 106,
        DUT = 107,
        DUT_CBL_ACTIVE = 108,
        DUT_DFP = 109,
        DUT_EMARKER = 110,
        DUT_MICRO = 111,
        DUT_Sink = 112,
        DUT_UFP_Sink = 113,
        Desktop_DFP_Source = 114,
        DeviceType_C = 115,
        Devtype_CableTester = 116,
        Devtype_DRP_UFP = 117,
        Devtype_UFP = 118,
        Devtype_UFPCon = 119,
        Dock = 120,
        DockUperTypeA = 121,
        DockUperTypeC = 122,
        Dongle = 123,
        Dongle_Hub = 124,
        Dual = 125,
        DualDualOfflinePartner = 126,
        EMARKER_WITH_CABLE_PLUG_SOP1 = 127,
        EMARKER_WITH_VPD_SOP1 = 128,
        EMCABLE_WITH_ATTACHED_DEVICE = 129,
        EPRAdapter = 130,
        EPRDBC = 131,
        EPREnabledHub = 132,
        EPRSink = 133,
        EPRSource = 134,
        EPR_CABLE = 135,
        EPR_Cable = EPR_CABLE,
        EPR_SNK = 136,
        EPR_Source = EPRSource,
        ET7102x_UUT = 137,
        ET7301R_UUT = 138,
        ET7301S_UUT = 139,
        E_CABLE = 140,
        Else_UUT = 141,
        FPC = 142,
        Factory_DRP = 143,
        GRLUSBPDCONTROLLER = 144,
        Gen_UFP = 145,
        Guardaq_PD_Cable = 146,
        HOSTWITHCABLE = 147,
        HSAx4 = 148,
        HSDx16 = 149,
        HSIx16 = 150,
        HUB = 151,
        HardCableNB = 152,
        HardCablePortable = 153,
        Host = 154,
        HostMode = 155,
        HostPC = 156,
        HostSink = 157,
        HostType_C = 158,
        HousingDock = 159,
        Hub = HUB,
        IC = 160,
        LegacyAdapter = 161,
        Memory_Dongle = 162,
        MethodB_SourceOnly = 163,
        MobileDevice = 164,
        MonitorC = 165,
        Multiport = 166,
        NA = 167,
        NBPD = 168,
        NBSNK = 169,
        NBSNK_VPD = 170,
        NB_Controller = 171,
        NONE = 172,
        NOT_DEFINED = 173,
        NUT_SNK = 174,
        NUT_SRC = 175,
        None = NONE,
        NotConfigured = 176,
        NotSet = 177,
        Not_Present = 178,
        NoteBook = 179,
        Notebook = NoteBook,
        P2_USB_CABL_PLUS_MOD = 180,
        PC = 181,
        PCD = 182,
        PCRouter = 183,
        PD2_CBL_RESP = 184,
        PD2_DRD = 185,
        PD3_BuiltInCableType_UnConstruct_SourceOrSink = 186,
        PD3_CABLE = 187,
        PD3_CBL = 188,
        PD3_Cable = PD3_CABLE,
        PD3_Cbl_Resp = 189,
        PD3_DFP = 190,
        PD3_DRD = 191,
        PD3_DrpPort = 192,
        PD3_HAB = 193,
        PD3_HUB = 194,
        PD3_ONLY = 195,
        PD3_SNK_BRICK = 196,
        PD3_SNK_HOST = 197,
        PD3_SRC_BRICK = 198,
        PD3_SRC_HOST = 199,
        PD3_UFP = 200,
        PDBrick_Cable = 201,
        PDCABLE = Cable,
        PDDFP = 203,
        PDHub = 204,
        PDLaptop = 205,
        PDM = 206,
        PDModule = 207,
        PDModule_B = 208,
        PDSink = 209,
        PDSource = 210,
        PD_0_6_TypeA = 211,
        PD_0_6_TypeC = 212,
        PD_2_0_Type_C_Dot_Source = 213,
        PD_3_X_DRP = 214,
        PD_3_X_Source = 215,
        PD_Cable_Plug = 216,
        PD_DRP = DRP,
        PD_DRP_Provider = 218,
        PD_Sink = PDSink,
        PD_Source_one = 219,
        PD_TypeA = 220,
        PERIPHERAL = 221,
        PERIPHERAL2 = 222,
        PORT = 223,
        PP_HOST = 224,
        PROVIDER = Provider_Only,
        PROVIDER_CONSUMER = Provider_Consumer,
        PROVIDER_DUNUAL_ROLE_DATADEVICE = 226,
        PROVIDER_ONLY = Provider_Only,
        PROV_CONSUMER = Provider_Consumer,
        PUT = 228,
        PWR_DFP = 229,
        PWR_DRP = 230,
        Parade_PD_Sink = 231,
        Plug_Cable = 232,
        PowerBank = 233,
        PowerSnk_CF = 234,
        PowerSnk_DRP_CF = 235,
        PowerSrc_CF = 236,
        Pr = Provider_Only,
        PrCr = Provider_Consumer,
        ProductionDUT = 239,
        Prov = 240,
        ProvCons = 241,
        Provider = PROVIDER,
        ProviderConsumer = Provider_Consumer,
        ProviderOnly = Provider_Only,
        QC4_Plus = 242,
        Query_58 = 243,
        SDB = 244,
        SDP = 245,
        SINK = 246,
        SINK_DEVICE = 247,
        SINK_FPDO = 248,
        SINK_ONLY = Consumer_Only,
        SINK_USBPD = 250,
        SNK = 251,
        SNKCHRGNG_PD20 = 252,
        SNKCHRGNG_PD30 = 253,
        SNKLP = 254,
        SNK_ONLY_CAPTIVE_CABLE = 255,
        SNK_ONLY_C_PORT = 256,
        SOURCE = 257,
        SOURCEDRP = 258,
        SOURCE_ONLY = Provider_Only,
        SOURCE_USBPD = 260,
        SRC = 261,
        SRC1 = 262,
        SRCCHRGNG_PD20 = 263,
        SRCRepeater = 264,
        SRC_Device = 265,
        SRC_V13 = 266,
        STANDALONE = 267,
        Sink = SINK,
        SinkInitiator = 268,
        SinkOnly = SINK_ONLY,
        SinkPD2 = 269,
        SinkResponder = 270,
        Sink_ADEV = 271,
        Sink_Device = SINK_DEVICE,
        Sink_Dut = 272,
        Sink_Provider = Consumer_Provider,
        Sink_only = SINK_ONLY,
        Source = SOURCE,
        SourceAndSink = 274,
        SourceOnly = SOURCE_ONLY,
        Source_DRP_Dut = 275,
        Source_Dut = 276,
        Source_only = SOURCE_ONLY,
        SrcAccept_DP = 277,
        SrcInitiator = 278,
        Src_Only = Provider_Only,
        TBT = 280,
        TYPEC_only = Type_C_Only,
        Tablet = 281,
        Tester_as_Manager = 282,
        TypeA_Unknown = 283,
        TypeB_Unknown = 284,
        TypeCOnly = Type_C_Only,
        TypeC_Unknown = 285,
        Type_A = 286,
        Type_A_Or_C = 287,
        Type_C_DRP_Port = 288,
        Type_C_Sink = 289,
        Type_E_Cable = 290,
        UCSI_Device = 291,
        UFP = 292,
        UFPDevice = 293,
        UFPGadget = 294,
        UFP_CFU_DTC = 295,
        UFP_CSINK = 296,
        UFP_DEVICE = UFPDevice,
        UFP_DRD = 297,
        UFP_Device = UFPDevice,
        UFP_GADGET = UFPGadget,
        UFP_WITH_ACC = 298,
        UFP_WithAlternateModeAndPRSwap = 299,
        UFPkm = 300,
        UFPopt = 301,
        UNKNOWN = Unknown,
        USB2_0_DEVICE = 302,
        USB3_2_DEVICE = 303,
        USBC1Port = 304,
        USBCable = Cable,
        USBCableTester = 306,
        USBDevice = 307,
        USBOtherPort = 308,
        USBPD = 309,
        USBPD3dot0 = 310,
        USBPDDevice_None = 311,
        USBPDDevice_Unknown = Unknown,
        USBPDHubDevice = 313,
        USBPD_CABLE = Cable,
        USBPD_DRP = 315,
        USBPD_NB2 = 316,
        USBPD_NB3 = 317,
        USBPD_QC3_AC_Wall_Charger = 318,
        USB_CCom_Dut = 319,
        USB_CTS_CABLE = 320,
        USB_C_LFPS = 321,
        USB_DEVICE_TYPEC = 322,
        USB_DEVICE_TYPEC_CABLE = 323,
        USB_Embedded_Cable = Cable,
        USB_Embedded_DRP = DRP,
        /// <summary>
        /// These embedded names map across the core roles as follows: USB_Embedded_Local_UFP is
        /// Provider_Only (3), USB_Embedded_Power_Charger is Consumer_Provider (1),
        /// USB_Embedded_Power_Consumer_Device is Provider_Consumer (2), and USB_Embedded_Remote_DFP
        /// is Consumer_Only (0).
        /// </summary>
        USB_Embedded_Local_UFP = Provider_Only,
        USB_Embedded_Power_Charger = Consumer_Provider,
        USB_Embedded_Power_Consumer_Device = Provider_Consumer,
        USB_Embedded_Remote_DFP = Consumer_Only,
        USB_Flashlight = 330,
        USB_HOST_TYPEC = 331,
        USB_Monitor = 332,
        USB_NonBRIVATRA = 333,
        USB_PD_Cable = USBPD_CABLE,
        USB_PD_DRP = USBPD_DRP,
        USB_PD_Device = 334,
        USB_PD_Sink = 335,
        USB_PD_Source_Sink = 336,
        USB_TTI_CNTRCT_DIS = 337,
        USB_TTI_SNK_CP = 338,
        USB_TTI_SRC_CP = 339,
        UUT_Cable = 340,
        UUT_Is_DRP = DRP,
        UUT_SNK = 342,
        UUT_SRC = 343,
        UfpType_C = 344,
        UsbPDTypeDFP = 345,
        UsbPDTypeUFP = 346,
        UserApplication = 347,
        VCONN_POWERED_CABLE_CAB_PLUG = 348,
        VPD = 349,
        VSA = 350,
        Vendor_3 = 351,
        WOC = 352,
        _NONE = NONE,
        altModeOnly = AltMode_Device,
        cableOnly = CableOnly,
        chrgrDFP = 354,
        consumerOnly = Consumer_Only,
        forcedConsumer = 355,
        forcedProvider = 356,
        kDRP = DRP,
        kProviderConsumer = Provider_Consumer,
        kSink = 359,
        kSource = 360,
        providerOnly = Provider_Only,
        /// <summary>
        /// ACCESSORY (361) and CHARGER (362) share a line but are separate members, and CHARGER
        /// does not equal Charger (68).
        /// </summary>
        ACCESSORY = 361, CHARGER = 362,
    }

    /// <summary>
    /// UFP, DFP, DRP and NONE take 0 to 3, so the default is UFP. PD_DRP (18) is separate from DRP,
    /// and PORT_DFP (26) from DFP, but USB_3_1_FULL_FUNCT_DFP aliases DFP. Unknown and UNKNOWN (41)
    /// are separate from NONE (3).
    /// </summary>
    [Serializable]
    public enum PD_PORT_Type
    {
        [Description("UFP")]
        UFP,
        [Description("DFP")]
        DFP,
        [Description("DRP")]
        DRP,
        [Description("")]
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        A_PORT = 4,
        CABLE = 5,
        CABLE_PLUG = 6,
        CC1 = 7,
        CC_PORT = 8,
        Cable = CABLE,
        Cable_Plug_SOP = 9,
        DUT_UFP = 10,
        DrpNotSupported = 11,
        ESPR_SOURCE = 12,
        Emarker = 13,
        HSADC_PORT = 14,
        MUT = 15,
        NEITHER = 16,
        NotDef = 17,
        PD_DRP = 18,
        PD_PORT_TYPE_UFP = UFP,
        PD_Responder = 20,
        PORT_1 = 21,
        PORT_A = 22,
        PORT_ACTING_DFP_UFP = 23,
        PORT_C1 = 24,
        PORT_C2 = 25,
        PORT_DFP = 26,
        PORT_TYPE_A = 27,
        PORT_UFP = 28,
        PRV = 29,
        Port1 = PORT_1,
        PortA = PORT_A,
        Port_C = 30,
        RD = 31,
        RP = 32,
        SINK = 33,
        SOURCE = 34,
        SRC = 35,
        SRC_PORT = 36,
        SinkTx = 37,
        Source = SOURCE,
        TypeC = 38,
        UFPTx = 39,
        UFP_DFP = 40,
        UNKNOWN = 41,
        USBC = 42,
        USB_3_1_FULL_FUNCT_DFP = DFP,
        USB_C = USBC,
        UUT_UFP_PORT = 44,
        Unknown = UNKNOWN,
        kPortA = 45,
        kPortB = 46,
    }

    /// <summary>
    /// SRIS is 0, BIT_LEVEL is 1 and NONE is 2. Exits_on_Cable adds 3.
    /// </summary>
    public enum Retimer_Type
    {
        [Description("0:SRIS")]
        SRIS,
        [Description("1:Bit-Level")]
        BIT_LEVEL,
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        Exits_on_Cable = 3,
    }

    /// <summary>
    /// Repeater_One_Type and Repeater_Two_Type hold the same numbers, 0 to 3, so converting through
    /// int keeps each position. Converting by name matches only SRIS_RE_TIMER, BIT_LEV_RE_TIMER and
    /// NONE, because the third member's name differs between the two enums.
    /// </summary>
    public enum Repeater_One_Type
    {
        [Description("0:SRIS Re-Timer")]
        SRIS_RE_TIMER,
        [Description("1:Bit-Level Re-Timer")]
        BIT_LEV_RE_TIMER,
        [Description("2:Linear Re-driver")]
        Linear_RE_DRIVER,
        NONE
    }

    /// <summary>
    /// Same values as Repeater_One_Type. Its third member is Linera_RE_DRIVER, which Enum.Parse
    /// will not find under the other enum's spelling.
    /// </summary>
    public enum Repeater_Two_Type
    {
        [Description("0:SRIS Re-Timer")]
        SRIS_RE_TIMER,
        [Description("1:Bit-Level Re-Timer")]
        BIT_LEV_RE_TIMER,
        [Description("2:Linear Re-driver")]
        Linera_RE_DRIVER,
        NONE
    }

    /// <summary>
    /// True is 0 and False is 1, the reverse of the usual int value of a bool, so casting to int
    /// and treating non-zero as true gives the wrong answer. The default, 0, is True, not NONE (2).
    /// </summary>
    [Serializable]
    public enum BooleanCondition
    {
        True,
        False,
        NONE
    }

    /// <summary>
    /// Type_1 is 0 and Type_2 is 1; the number in each Description is one more than the member
    /// value.
    /// </summary>
    public enum USB4RxFrequencyVariationType
    {
        [Description("1:Type 1")]
        Type_1,
        [Description("2:Type 2")]
        Type_2
    }

    /// <summary>
    /// Gen2 is 0 and Gen3 is 1, which matches the numbers before the colons; an unset field reads
    /// as Gen2.
    /// </summary>
    public enum USB4MaxSpeed
    {
        [Description("0:Gen 2(20 Gb)")]
        Gen2,
        [Description("1:Gen 3(40 Gb)")]
        Gen3,
    }

    /// <summary>
    /// The values 2 and 4 are set explicitly and 0 has no name, so
    /// default(USB4MaxUSB3TunnelingSpeed) matches neither member.
    /// </summary>
    public enum USB4MaxUSB3TunnelingSpeed
    {
        [Description("2 - USB 3.2 Gen 2x1")]
        USB_3_2_Gen_2x1 = 2,
        [Description("4 - USB 3.2 Gen 2x2")]
        USB_3_2_Gen_2x2 = 4

    }

    /// <summary>
    /// TBT3_Compatible is 0 and is the default; Not_TBT3_Compatible is 1.
    /// </summary>
    public enum USB4TBT3NotSupported
    {
        [Description("0:TBT3-Compatible")]
        TBT3_Compatible,
        [Description("1:Not TBT3-Compatible")]
        Not_TBT3_Compatible,
    }

    /// <summary>
    /// The members take 0 to 5 by position, not the byte counts. The byte count equals 128 shifted
    /// left by the value; for example _512_bytes is 2, and 128 &lt;&lt; 2 = 512.
    /// </summary>
    public enum USB4_PCIe_MPS
    {
        [Description("128:128 bytes")]
        _128_bytes,
        [Description("256:256 bytes")]
        _256_bytes,
        [Description("512:512 bytes")]
        _512_bytes,
        [Description("1024:1024 bytes")]
        _1024_bytes,
        [Description("2048:2048 bytes")]
        _2048_bytes,
        [Description("4096:4096 bytes")]
        _4096_bytes
    }

    /// <summary>
    /// Each value equals its lane count (1, 2 or 4). There is no 0 member, so the default matches
    /// none.
    /// </summary>
    public enum USB4NumDPLane
    {
        [Description("1:_1lane")]
        _1Lane = 1,
        [Description("2:_2lanes")]
        _2Lanes = 2,
        [Description("4:_4lanes")]
        _4Lanes = 4
    }

    /// <summary>
    /// RBR through HBR3 take 0 to 3, matching the numbers before the colons, and the default is
    /// RBR.
    /// </summary>
    public enum USB4DPBitRate
    {
        [Description("0:RBR")]
        RBR,
        [Description("1:HBR")]
        HBR1,
        [Description("2:HBR2")]
        HBR2,
        [Description("3:HBR3")]
        HBR3
    }
}
