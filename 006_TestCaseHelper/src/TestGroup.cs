/*
 * Lists the test groups a test case can belong to, as one enum whose values come from two blocks.
 * The first block, from TG_13_3_CABLE_PHY_PRIMARY_TX to NONE, has no explicit values, so its 96
 * members take 0 to 95 in declaration order, and each of them except NONE carries a
 * DescriptionAttribute with display text. The second block gives each member an explicit number
 * from 96 to 275, or makes it an alias equal to an earlier member. The explicit numbers only stay
 * distinct from the positional ones while the first block keeps its size and order.
 */
using System.ComponentModel;
using System;

namespace TestCaseHelper
{
    /// <summary>
    /// Each member's number is fixed either by its position or by an explicit value, and the
    /// comments below trace both, since anything that keeps a group as its integer depends on them.
    /// </summary>
    [Serializable]
    public enum TestGroup
    {
        //--------------------------------------------PD2.0-----------------------
        [Description("Cable Physical Layer Primary Transmit")]
        TG_13_3_CABLE_PHY_PRIMARY_TX,
        /// <summary>
        /// Values run on from 0: TG_13_3_CABLE_PHY_PRIMARY_TX is 0, this one is 1, and so on by one
        /// per member.
        /// </summary>
        [Description("Cable Physical Layer Primary Receive")]
        TG_13_4_CABLE_PHY_PRIMARY_RX,
        [Description("Cable Physical Layer Primary Miscellaneous")]
        TG_13_5_CABLE_PHY_PRIMARY_MISC,
        [Description("Cable Protocol")]
        TG_13_6_CABLE_PROT_PRIMARY,
        [Description("BMC Physical Layer Primary Transmit")]
        TG_13_7_PHY_PRIMARY_TX,
        [Description("BMC Physical Layer Primary Receive")]
        TG_13_8_PHY_PRIMARY_RX,
        [Description("BMC Physical Layer Primary Miscellaneous")]
        TG_13_9_PHY_PRIMARY_MISC,
        [Description("Physical Layer Secondary")]
        TG_13_10_PHY_SECONDARY,
        [Description("Protocol Layer Secondary")]
        TG_13_11_PROT_SECONDARY,
        [Description("Protocol Layer Primary")]
        TG_13_12_PROT_PRIMARY,
        [Description("Power Primary")]
        TG_13_13_POWER_PRIMARY,
        /// <summary>
        /// TG_10_10_POWER_RULES is 11 by position, whatever its section number suggests; PD3_LL
        /// after it is 12, and inserting a member here would shift every later positional value by
        /// one.
        /// </summary>
        [Description("Power Rules")]
        TG_10_10_POWER_RULES,

        //---------------------------PD3 -------------------------
        [Description("Link Layer Tests")]
        PD3_LL,
        /// <summary>
        /// PD3_SRC is 13. Its description, Source Tests, is also used by TD_PD_SRC and FUNC_Source,
        /// so the text alone cannot be mapped back to a single member.
        /// </summary>
        [Description("Source Tests")]
        PD3_SRC,
        [Description("Sink Tests")]
        PD3_SNK,
        [Description("Cable Tests")]
        PD3_CBL,
        [Description("VDM Tests")]
        PD3_VDM,
        [Description("Fast Role Swap Tests- Initial Source")]
        PD3_FRS_Source,
        [Description("Fast Role Swap Tests- Initial Sink")]
        PD3_FRS_Sink,
        [Description("Power Role Swap Tests")]
        PD3_PRS,
        [Description("Consistency Tests")]
        PD3_CONSISTENCY,
        [Description("Source Power Test Cases")]
        PD3_PPS,
        [Description("PD3 Cable Extra Test Cases")]
        PD3_CAB_Extras,

        //---------------------------TD.PD -------------------------
        [Description("Type-C Tests")]
        TD_PD_C,
        /// <summary>
        /// TD_PD_PHY is 24; this block runs from TD_PD_C at 23 to TD_PD_VNDI at 32.
        /// </summary>
        [Description("Physical Layer Tests")]
        TD_PD_PHY,
        /// <summary>
        /// TD_PD_LL is 25 but has the same description, Link Layer Tests, as PD3_LL at 12.
        /// </summary>
        [Description("Link Layer Tests")]
        TD_PD_LL,
        [Description("Source Tests")]
        TD_PD_SRC,
        [Description("Sink Tests")]
        TD_PD_SNK,
        [Description("Provider/Consumer Tests")]
        TD_PD_PC,
        [Description("Consumer/Provider Tests")]
        TD_PD_CP,
        [Description("VDM Tests for UFP's and Cables")]
        TD_PD_VDMU,
        [Description("VDM Tests for DFP's")]
        TD_PD_VDMD,
        /// <summary>
        /// TD_PD_VNDI is 32 and shares the description Consistency Tests with PD3_CONSISTENCY at
        /// 20.
        /// </summary>
        [Description("Consistency Tests")]
        TD_PD_VNDI,

        //-----------------------------Quckcharge----------------------

        [Description("Quick Charge 4")]
        QC4,
        /// <summary>
        /// QC3Plus is 34, right after QC4 at 33.
        /// </summary>
        [Description("Quick Charger 3+")]
        QC3Plus,

        //-----------------------------Legacy QC30----------------------

        [Description("HVDCP Insertion")]
        QC_LEGACY_Shorting,
        /// <summary>
        /// The legacy block runs from QC_LEGACY_Shorting at 35 to QC_LEGACY_USBPD_Trans at 44; this
        /// member is 36.
        /// </summary>
        [Description("HVDCP Negotiation")]
        QC_LEGACY_HVDCP,
        [Description("Portable Device Request Recognition")]
        QC_LEGACY_PD_Req,
        [Description("Portable Device Removal")]
        QC_LEGACY_PD_Removal,
        [Description("Portable Device USB PHY Error Rejection")]
        QC_LEGACY_PD_Phy_Err_Rej,
        [Description("Continuous Mode Portable Device Request Recognition")]
        QC_LEGACY_PD_Req_Reg,
        [Description("Transition from Continuous Mode to Fixed Mode")]
        QC_LEGACY_Trans,
        [Description("Continuous Mode Operating Characteristics")]
        QC_LEGACY_Continuous_mode,
        [Description("Power Profile")]
        QC_LEGACY_Pwr_pf,
        [Description("USB-PD Transition")]
        QC_LEGACY_USBPD_Trans,

        ///---------------------------DP ALT MODE------------------------------
        [Description("10.1 Test Procedures")]
        DP_Chap10_1_Procedure,
        /// <summary>
        /// DP_Chap10_2_UFP is 46; the DisplayPort block spans 45 to 50, and the later member DP is
        /// a separate value, 275.
        /// </summary>
        [Description("10.2 DisplayPort Alt Mode on USB Type-C Tests for UFPs")]
        DP_Chap10_2_UFP,
        [Description("10.3 DP Alt Mode on USB Type-C Tests for DFPs")]
        DP_Chap10_3_DFP,
        [Description("10.4 USB Type-C-to-DP Passive Adapter Connection Orientation Tests")]
        DP_Chap10_4,
        [Description("11.2 VBUS and VCONN")]
        DP_Chap11_2,
        [Description("11.3 Adaptor VBUS and VCONN Testss")]
        DP_Chap11_3,


        ///---------------------------USB 2.0 VBUS Functional Tests------------------------------  
        //Connection
        [Description("Connection Tests")]
        FUNC_ConnectionTests,
        //Source
        [Description("Source Tests")]
        FUNC_Source,
        //Sink
        [Description("Sink Tests")]
        FUNC_Sink,
        //Sink accessory
        [Description("Sink Accessory Tests")]
        FUNC_SNKAS,
        //DRP
        [Description("DRP Tests")]
        FUNC_DRP,
        /// <summary>
        /// FUNC_Try_SRC_DRP is 56; the functional block runs from FUNC_ConnectionTests at 51 to
        /// FUNC_USB4 at 63.
        /// </summary>
        [Description("Try Source DRP Tests")]
        FUNC_Try_SRC_DRP,
        [Description("Try Sink DRP Tests")]
        FUNC_Try_SNK_DRP,
        [Description("All DRP Tests")]
        FUNC_All_DRP,
        //Source capable
        [Description("Source Capable Tests")]
        FUNC_Source_Capable,
        //Sink capable
        [Description("Sink Capable Tests")]
        FUNC_Sink_Capable,
        //Miscellaneous Tests
        [Description("Miscellaneous Tests")]
        FUNC_Miscellaneous,
        //USB4 Device Router Tests
        [Description("Hub Port Tests")]
        FUNC_Hub_Port,
        /// <summary>
        /// FUNC_USB4 is 63, distinct from the PDMER_USB4 members, which take 88 to 90.
        /// </summary>
        [Description("USB4 Tests")]
        FUNC_USB4,

        ///---------------------------Thunderbolt------------------------------
        [Description("Thunderbolt Self-Powered Tests")]
        TBT_SelfPowered,
        /// <summary>
        /// TBT_BusPowered is 65, after TBT_SelfPowered at 64; TBT, TBT4, Test_TBT_GROUP and
        /// Thunderbolt further down are separate values 249, 250, 258 and 259.
        /// </summary>
        [Description("Thunderbolt Bus-Powered Tests")]
        TBT_BusPowered,

        ///ALGO-Misc Test
        ///Chrome - Books
        [Description("Chrome Book Charger")]
        CB_Test,

        // ................................PD merged test cases ...................................// 
        //TD.4.6.V1.0
        //TD.4.5.V1.0
        [Description("PD merged physical layer Tests for all UUT")]
        PDMER_PHY_TEST_ALL_UUT,  //TD.4.5.V1.0 Section 4.5.2 Physical Layer Tests section
        /// <summary>
        /// This member is 68, after PDMER_PHY_TEST_ALL_UUT at 67, which is one past CB_Test at 66.
        /// </summary>
        [Description("PD merged physical layer Tests for source and sink capable UUT")]
        PDMER_PHY_TEST_SRC_SNK_CAP_UUT,  //TD.4.5.V1.0 Section 4.5.5 Physical Layer Tests section

        //TD.4.6 Protocol Tests
        [Description("PD merged protocol Tests for all UUT - PD2 and PD3 mode")]
        PDMER_PROT_TEST_ALL_PD2_PD3_Mode,
        /// <summary>
        /// The protocol groups run from 69 for the all-UUT PD2 and PD3 group to 76 for the
        /// sink-capable PD3 group, and this one is 70.
        /// </summary>
        [Description("PD merged protocol Tests for all UUT - PD3 mode")]
        PDMER_PROT_TEST_ALL_PD3_Mode,
        [Description("PD merged protocol Tests for source and sink capable UUT - PD2 and PD3 mode")]
        PDMER_PROT_TEST_SNK_SRC_CAP_PD2_PD3_Mode,
        [Description("PD merged protocol Tests for source and sink capable UUT - PD3 mode")]
        PDMER_PROT_TEST_SNK_SRC_CAP_PD3_Mode,
        // Source capable
        [Description("PD merged protocol Tests for source capable UUT - PD2 and PD3 mode")]
        PDMER_PROT_TEST_SRC_CAP_PD2_PD3_Mode,
        [Description("PD merged protocol Tests for source capable UUT - PD3 mode")]
        PDMER_PROT_TEST_SRC_CAP_PD3_Mode,
        // Sink capable
        [Description("PD merged protocol Tests for sink capable UUT - PD2 and PD3 mode")]
        PDMER_PROT_TEST_SNK_CAP_PD2_PD3_Mode,
        [Description("PD merged protocol Tests for sink capable UUT - PD3 mode")]
        PDMER_PROT_TEST_SNK_CAP_PD3_Mode,
        //TD.4.6.V1.0 VDM section for source and sink capable UFPs and for cables

        // Source capable
        [Description("PD merged VDM test for source capable UUT - PD2 and PD3 mode")]
        PDMER_PROT_VDM_SRC_CAP_PD2_PD3,

        // Sink capable
        [Description("PD merged VDM test for sink capable UUT - PD2 and PD3 mode")]
        PDMER_PROT_VDM_SNK_CAP_PD2_PD3,

        // Cable
        [Description("PD merged VDM test for cable plug - PD2 and PD3 mode")]
        PDMER_PROT_VDM_CABLE_PD2_PD3,

        /// <summary>
        /// PDMER_PROT_VDM_CABLE_PD3 is 80; the three VDM groups before it take 77, 78 and 79.
        /// </summary>
        [Description("PD merged VDM test for cable plug - PD3 mode")]
        PDMER_PROT_VDM_CABLE_PD3,

        // TD.4.6 power supply specific test cases
        // Source capable
        [Description("PD merged power supply specific test cases for source capable UUT- PD2 and PD3 mode")]
        PDMER_PROT_PS_SRC_CAP_UUT_PD2_PD3,

        // Sink capable
        [Description("PD merged power supply specific test cases for sink capable UUT- PD2 and PD3 mode")]
        PDMER_PROT_PS_SNK_CAP_UUT_PD2_PD3,

        // EPR SRC tests
        [Description("PD merged EPR source test cases")]
        PDMER_EPR_SRC,

        /// <summary>
        /// PDMER_EPR_SNK is 84, after the power supply groups at 81 and 82 and PDMER_EPR_SRC at 83.
        /// </summary>
        [Description("PD merged EPR sink test cases")]
        PDMER_EPR_SNK,

        // EPR SRC power test cases
        [Description("PD merged EPR source power test cases")]
        PDMER_EPR_PS_SRC,

        //FRS SRC TestCases
        [Description("PD merged Fast Role Swap SRC test cases")]
        PDMER_FRS_SRC,

        //FRS SNK TestCases
        [Description("PD merged Fast Role Swap SNK test cases")]
        PDMER_FRS_SNK,

        /// <summary>
        /// PDMER_USB4_DATA_RESET is 88; the two FRS groups just above are 86 and 87.
        /// </summary>
        [Description("PD merged USB 4 Data Reset test cases")]
        PDMER_USB4_DATA_RESET,

        /// <summary>
        /// PDMER_USB4_Enter_USB is 89.
        /// </summary>
        [Description("PD merged USB 4 Enter USB")]
        PDMER_USB4_Enter_USB,

        /// <summary>
        /// This is 90, the last of the PD merged groups.
        /// </summary>
        [Description("PD merged USB 4 Enter USB for Cable")]
        PDMER_USB4_Enter_USB_Cable,


        ///---------------------------Custom OEM Tests------------------------------

        [Description("Custom OEM Tests")]
        Custom_OEM_Tests,

        ///---------------------------IES Tests------------------------------

        [Description("IES Tests")]
        IES_Tests,

        /// <summary>
        /// Controller_Self_Test is 93, and IEC_ControllerSelfTest lower down is 157, a separate
        /// value; IES_Tests at 92 and IES_TestGroup at 158 are likewise distinct.
        /// </summary>
        [Description("Controller Self Test")]
        Controller_Self_Test,

        /// <summary>
        /// BC_1_2_Tests is 94, while Test_BC_1_2_GROUP lower down is 254, a separate value.
        /// </summary>
        [Description("BC 1.2 Tests")]
        BC_1_2_Tests,

        /// <summary>
        /// NONE takes 95 by position and has no description. Adding any member above this line
        /// would make NONE 96, equal to COMPLIANCE_Type_C_Port_Power_Capability, so the explicit
        /// values below depend on the first block keeping exactly 96 members.
        /// </summary>
        NONE,
        // Names the callers use: aliases of the members above, and new members.
        COMPLIANCE_Type_C_Port_Power_Capability = 96,
        /// <summary>
        /// Cable equals PD3_CBL, 15, so both names compare equal, and Enum.ToString on that value
        /// may return either name.
        /// </summary>
        Cable = PD3_CBL,
        /// <summary>
        /// CableAdd equals PD3_CAB_Extras, 22. Aliases carry no Description attribute of their own,
        /// so reading the attribute through the field of an alias name finds none, while the field
        /// of the first-block name for the same value has one.
        /// </summary>
        CableAdd = PD3_CAB_Extras,
        /// <summary>
        /// CablePlug is 99, resuming the count after the two aliases above.
        /// </summary>
        CablePlug = 99,
        Cable_Extras = 100,
        /// <summary>
        /// Cons equals PD3_CONSISTENCY, 20; 101 is left unused, and DPAuxrd picks up at 102.
        /// </summary>
        Cons = PD3_CONSISTENCY,
        DPAuxrd = 102,
        Deterministic_CableRst = 103,
        Deterministic_DataReset = 104,
        Deterministic_DataRoleSwitch = 105,
        Deterministic_DtmCableLoss = 106,
        Deterministic_Message_Validity_CABLE_Verify_Message_ID = 107,
        Deterministic_PrCbl4p3 = 108,
        Deterministic_PsRCbl4p4 = 109,
        Deterministic_SinkStandby = 110,
        Deterministic_USB4AudReq = 111,
        Deterministic_VCONNSwap = 112,
        Emarker_Discovery = 113,
        /// <summary>
        /// FRSWAPINITSINK_PD3 equals PD3_FRS_Sink, 18, and FRSWAPINITSRC_PD3 below it equals
        /// PD3_FRS_Source, 17, so 114 and 115 go unused and GROUP_COMPLIANCE_ALERT resumes at 116.
        /// </summary>
        FRSWAPINITSINK_PD3 = PD3_FRS_Sink,
        FRSWAPINITSRC_PD3 = PD3_FRS_Source,
        GROUP_COMPLIANCE_ALERT = 116,
        GROUP_COMPLIANCE_AVS_SRC = 117,
        GROUP_COMPLIANCE_CABLE = 118,
        GROUP_COMPLIANCE_CABLE_SNK = 119,
        GROUP_COMPLIANCE_PPS_SNK = 120,
        GROUP_COMPLIANCE_SRC3_0 = 121,
        GROUP_COMPLIANCE_TBT_DEVICE = 122,
        GROUP_COMPLIANCE_TBT_HOST = 123,
        GROUP_COMPLIANCE_USB4_VPD = 124,
        GROUP_COMPLIANCE_VCONN_SWAP = 125,
        GROUP_DETERMINISTIC_ALERT = 126,
        GROUP_DETERMINISTIC_DRSW = 127,
        GROUP_DETERMINISTIC_EMCA = 128,
        GROUP_DETERMINISTIC_PPS = 129,
        GROUP_DETERMINISTIC_SM = 130,
        GROUP_DETERMINISTIC_SNK = 131,
        GROUP_DETERMINISTIC_SRC = 132,
        GROUP_DETERMINISTIC_VCSW = 133,
        GROUP_DETERMINISTIC_VSD = 134,
        GROUP_FUNCTIONAL_SNK_ERROR = 135,
        GROUP_FUNCTIONAL_SNK_OPERATIONAL = 136,
        GROUP_FUNCTIONAL_SNK_PDO = 137,
        GROUP_FUNCTIONAL_SRC_CABLE = 138,
        GROUP_FUNCTIONAL_SRC_DRSWAP = 139,
        GROUP_FUNCTIONAL_SRC_ERROR = 140,
        GROUP_FUNCTIONAL_SRC_OPERATIONAL = 141,
        GROUP_FUNCTIONAL_SRC_PDO = 142,
        GROUP_FUNCTIONAL_SRC_VBUSLOAD = 143,
        GROUP_FUNCTIONAL_VCCFAIL_SNK_PDO = 144,
        GROUP_FUNCTIONAL_VCCFAIL_SNK_VBUSLOAD = 145,
        GROUP_FUNCTIONAL_VCCFAIL_SRC_VBUSLOAD = 146,
        /// <summary>
        /// GROUP_QC4 is 147, not an alias of QC4 at 33, so the two never compare equal; QC4_Spec at
        /// 227 is a third separate value.
        /// </summary>
        GROUP_QC4 = 147,
        GROUP_QC_EMC_TEST = 148,
        GROUP_QC_LEGACY_MODE = 149,
        GROUP_QC_PTCL = 150,
        GROUP_QC_SNK_COMPLIANCE = 151,
        GROUP_QC_SNK_FUNCTIONAL = 152,
        GROUP_QC_SRC_COMPLIANCE = 153,
        GROUP_QC_SRC_FUNCTIONAL = 154,
        GROUP_QC_SRC_SERIAL = 155,
        GROUP_QC_SRC_VBUS = 156,
        IEC_ControllerSelfTest = 157,
        IES_TestGroup = 158,
        /// <summary>
        /// LL equals PD3_LL, 12, not TD_PD_LL at 25, even though both of those carry the text Link
        /// Layer Tests; 159 is skipped, and MFI_EPR_Cable_Discovery resumes at 160.
        /// </summary>
        LL = PD3_LL,
        MFI_EPR_Cable_Discovery = 160,
        MFI_EPR_Cable_Proto_SRc = 161,
        MFI_EPR_Cable_Proto_Snk = 162,
        MFI_EPR_Cable_Snk = 163,
        MFI_EPR_Cable_Src = 164,
        MFI_Functional_Common = 165,
        MFI_Functional_DeviceSpec1 = 166,
        MFI_Functional_DeviceSpec11 = 167,
        MFI_Functional_DeviceSpec12 = 168,
        MFI_Functional_DeviceSpec13 = 169,
        MFI_Functional_DeviceSpec14 = 170,
        MFI_Functional_DeviceSpec15 = 171,
        MFI_Functional_DeviceSpec16 = 172,
        MFI_Functional_DeviceSpec17 = 173,
        MFI_Functional_DeviceSpec18 = 174,
        MFI_Functional_DeviceSpec3 = 175,
        MFI_Functional_DeviceSpec9 = 176,
        MFI_Functional_Powerspec10 = 177,
        MFI_Functional_UpdatedPSpec = 178,
        MFI_PDMerged_DeviceSpec1 = 179,
        MFI_PDMerged_DeviceSpec1_Dev = 180,
        MFI_PDMerged_DeviceSpec3 = 181,
        MFI_PDMerged_DeviceSpec3_6_2 = 182,
        MFI_PDMerged_QC_Host = 183,
        MFI_PDMerged_QC_Sink = 184,
        MFI_PDMerged_USBSpec5 = 185,
        MFI_PDMerged_USBSpec5_8 = 186,
        MFI_Spec_Functional_Version_2 = 187,
        MFI_Spr_Cable_Proto_SNK = 188,
        MFI_Spr_Cable_Proto_SRC = 189,
        MFI_Spr_Cable_Snk = 190,
        MFI_Spr_Cable_Src_9_07 = 191,
        MFI_Spr_Cable_VDM_MER_Snk = 192,
        MFI_Spr_Cable_VDM_MER_Src = 193,
        MFI_Spr_EPR_Snk = 194,
        MFI_Spr_PPS_Snk = 195,
        MFI_Spr_PPS_Snk_Numbering = 196,
        MFI_Spr_PPS_Src = 197,
        MFI_Spr_Proto_UoI_SNK = 198,
        /// <summary>
        /// Misc_Test is 199, separate from FUNC_Miscellaneous at 61, and it belongs to this type,
        /// not to MiscTestEnum.
        /// </summary>
        Misc_Test = 199,
        NUI_PD3_PRL_SOURCE_INITIATOR = 200,
        O_GeneralChecksGroup = 201,
        PD2TestCases = 202,
        PD3_APMHandling = 203,
        PD3_BistCarriermode2 = 204,
        PD3_BistShareTest = 205,
        PD3_DisplayportModes = 206,
        /// <summary>
        /// PD3_FRSwap is 207 and equals neither PD3_FRS_Source at 17 nor PD3_FRS_Sink at 18.
        /// </summary>
        PD3_FRSwap = 207,
        PD3_PPSBasic = 208,
        PD3_PowerSinking = 209,
        PD3_PowerSourcing = 210,
        PD3_VdmAssociation = 211,
        PD3_VuspSrcDetection = 212,
        PDO_RDO = 213,
        PD_ExplicitContractPhase = 214,
        PT_13_9_2_BMC_PHY_MSG = 215,
        Pd_3_2_Extended = 216,
        PhyMscLayer = 217,
        PhyRxLayer = 218,
        PhyTxLayer = 219,
        PortToPort = 220,
        PowerNegotiationCommon = 221,
        PowerTestCases = 222,
        Power_Delivery_Exit_From_Safe0V = 223,
        Power_SS = 224,
        Power_Spec = 225,
        Prot_Spec = 226,
        QC4_Spec = 227,
        QC_4_0_ICR_Test = 228,
        QC_Legacy_Dev_2 = 229,
        QC_Legacy_Dev_Port_2 = 230,
        QC_Legacy_DeviceSpec_Host_16 = 231,
        QC_Legacy_Host_2 = 232,
        QC_Legacy_Host_Port_2 = 233,
        QC_Legacy_Port_DeviceSpec_33 = 234,
        QC_Legacy_Port_DeviceSpec_34 = 235,
        QC_Legacy_Tap_DeviceSpec_20 = 236,
        QC_Legacy_Tap_DeviceSpec_31 = 237,
        QC_Legacy_Tap_DeviceSpec_32 = 238,
        QC_Plus = 239,
        Robustness = 240,
        Rx_Test = 241,
        SOP_Response = 242,
        SPD_Spec = 243,
        SecPhyLayerChecks = 244,
        SecProtSpecChecks = 245,
        /// <summary>
        /// Sink equals PD3_SNK, 14, and Source below it equals PD3_SRC, 13; neither equals
        /// FUNC_Sink, FUNC_Source or the TD_PD members with the same descriptions. 246 and 247 go
        /// unused, and SourcePowerTstCases resumes at 248.
        /// </summary>
        Sink = PD3_SNK,
        Source = PD3_SRC,
        SourcePowerTstCases = 248,
        TBT = 249,
        TBT4 = 250,
        TG_Discover_Identity = 251,
        Tag = 252,
        TestNodeName = 253,
        Test_BC_1_2_GROUP = 254,
        /// <summary>
        /// Test_DP_ALT_MODE_TEST is 255 and is not an alias of any DP_Chap member.
        /// </summary>
        Test_DP_ALT_MODE_TEST = 255,
        Test_PD3_INDUSTRY_FN = 256,
        Test_PD3_SPT_GROUP = 257,
        Test_TBT_GROUP = 258,
        Thunderbolt = 259,
        Tx = 260,
        Tx_Eye_Diagram = 261,
        Tx_Outside_Interframe = 262,
        Tx_Reset_Tests = 263,
        Tx_Rise_Fall_Time = 264,
        Tx_Test = 265,
        USB_C_2_0__2_12 = 266,
        USB_PD_Message_ID_Count = 267,
        USB_Robustness_Compliance = 268,
        UsbF_PPS_TimeLimited = 269,
        /// <summary>
        /// VDM equals PD3_VDM, 16, not TD_PD_VDMU or TD_PD_VDMD at 30 and 31; 270 goes unused.
        /// </summary>
        VDM = PD3_VDM,
        VconnSourcingCapability = 271,
        /// <summary>
        /// eNoGroup is 272 and NONE is 95, so code that tests for one of them as the empty group
        /// will not match the other.
        /// </summary>
        eNoGroup = 272,
        /// <summary>
        /// CB_Checks is 273, separate from CB_Test at 66.
        /// </summary>
        CB_Checks = 273,
        /// <summary>
        /// SPT is the only alias whose target sits in the explicitly numbered block: it equals
        /// Test_PD3_SPT_GROUP, 257. Unlike the other aliases, no number is left unused after it, so
        /// PD3_0_Group_L takes 274.
        /// </summary>
        SPT = Test_PD3_SPT_GROUP,
        PD3_0_Group_L = 274,
        /// <summary>
        /// DP is 275, the highest value in the type. C# still lets any int be cast to this enum, so
        /// a larger or skipped number yields an unnamed value that Enum.IsDefined reports as
        /// undefined.
        /// </summary>
        DP = 275,
    }
}
