/*
 * Declares shared string constants and enumerations for the module, plus an interface in the Rev2
 * namespace that groups power-profile lists, revision and version settings, message configuration
 * and a streaming service with one setup method. None of these types has behaviour of its own.
 * Callers depend on the exact constant strings and on each enum member's implicit numeric value.
 */
using System;
using System.Collections.Generic;
using NorveVo;
using System.Windows.Forms;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// These are compile-time constants, so their values are copied into every assembly that
    /// references them, and changing one needs those assemblies rebuilt.
    /// </summary>
    public static class TABLE_NAMES
    {
        public const string PACKET_LIST = "PacketList";
        public const string PACKET_DETAILS = "PacketDetails";
        public const string BUS_DATA = "BusData";
        public const string BUS_PACKET_INFO = "BusPacketInfo";
        public const string TEST_RESULTS_CONS = "TestResults";
        public const string EYE_DIAGRAM_FILE = "EyeDiagramImageTable";
        public const string TEST_DATA = "TestData";
        public const string STATE_DATA = "StateData";
        public const string TEST_RESULT_PKTS = "TestResultPkts";

        /// <summary>
        /// Unlike the names above, this value does not match its constant's name.
        /// </summary>
        public const string PROP_TABLE_TestExec   = "PropertyListAfterTestRun";
    }

    /// <summary>
    /// ENUMType describing functionality Specific USB States 
    /// </summary>
    public enum USBPDStateType
    {
        Source,
        Sink,
        DRP
    }
    /// <summary>
    /// ENUMType describing USBPDTestMode 
    /// </summary>
    public enum USBPDTestMode
    {
        /// <summary>
        /// The default value of this enum is PHY (0), not NONE, so an unset field reads as PHY.
        /// </summary>
        PHY,
        PROTOCOL,
        POWER,
        NONE
    }
    /// <summary>
    /// ENUMType describing UPD Product Type 
    /// </summary>
    public enum USBPDProductType
    {
        Undefined,
        Hub,
        Peripheral,
        Passive_Cable,
        Active_Cable,
        Alt_Mode_Adaptor,
        Power_Brick,
        Reserved
    }
    /// <summary>
    /// Gives the enumeration of the tests supported in the USB PD
    /// </summary>
    public enum TestName
    {
        /// <summary>
        /// Members are numbered 0 to 17 in order, and UNKNOWN is 17. A default-initialised value is
        /// therefore BMC_ONE_MASK_TEST, not UNKNOWN.
        /// </summary>
        BMC_ONE_MASK_TEST,
        BMC_ZERO_MASK_TEST,
        BMC_HALF_UI_MASK_TEST,
        CRC_CHECK,
        POWER_SUPPLY,
        RISE_TIME,
        FALL_TIME,
        SYMBOL_ENCODING_TEST,
        PACKET_FORMAT_TEST,
        BIT_RATE_TEST,
        INTERFRAME_GAP_TEST,
        T_START_DRIVE_TEST,
        T_HOLD_LOW_BMC_TEST,
        T_UNIT_INTERVAL,
        V_SWING_TEST,
        F_BITRATE_TEST,
        P_BITRATE_TEST,
        UNKNOWN
    }
    /// <summary>
    /// VERSION_1_0 is 0 and so is the default value, while NONE is 2.
    /// </summary>
    public enum VDM_VERSION
    {
        VERSION_1_0,
        VERSION_2_0,
        NONE
    }
    /// <summary>
    /// ENUM type DISP for VIF Generations
    /// </summary>
    public enum VIFDataValueType
    {
        String,
        Integer,
        Hexa,
        Double,
        Yes_No
    }
}

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Every property has both a getter and a setter, so an implementation must let callers replace
    /// each value, including both PowerProfile lists.
    /// </summary>
    public interface TesterUtility
    {
        List<PowerProfile> Src_PDO { get; set; }
        List<PowerProfile> Snk_PDO { get; set; }
        PD_Spec_Revision PdSpecRev { get; set; }
        VDM_VERSION VdmVersion { get; set; }
        ConfigVDMonPDC Config_VDM_ON_PDC { get; set; }
        RequestMessage ReqMsg { get; set; }
        StreamerRequisites m_Stmr_Requisites { get; set; }
        FwMsgGrp MessageGroup_AfterPDC { get; set; }
        DataStreamService StrmServ { get; set; }
        /// <summary>
        /// Apart from the property accessors, this is the interface's only operation. It receives a
        /// BringUpProcedure and a PowerProfile list.
        /// </summary>
        void SetDefaultProperties(NorveVo.AMS_validation.BringUpProcedure e, List<PowerProfile> powProf);
    }
}
