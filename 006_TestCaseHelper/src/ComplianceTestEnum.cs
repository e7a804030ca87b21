/*
 * Defines one int-backed enum that names test cases, group markers and second names for earlier
 * members. Test cases declared before OTHERS mostly carry a System.ComponentModel Description with
 * their display label. Those members take implicit values 0 to 728 in declaration order. Each
 * START_x/STOP_x pair brackets a group, so the group's members are the contiguous numbers strictly
 * between the two markers. Every member after OTHERS has an initializer: either a fixed number
 * from 731 upward, or the name of another member, which gives that same value a second name.
 * Declaration order above OTHERS therefore sets the numbers everything else depends on.
 */
using System;
using System.ComponentModel;
using System.Linq;


namespace TestCaseHelper
{
    /// <summary>
    /// The type is marked [Serializable]. A value stored or passed on as a number is read back
    /// against this declaration order, so inserting, removing or moving a member above OTHERS
    /// changes what every later stored number means. The underlying type is the default int. The
    /// largest declared value, 1792, is far inside that range, so appending members cannot overflow
    /// it.
    /// </summary>
    [Serializable]
    public enum ComplianceTestEnum
    {
        
        /// <summary>
        /// As the first member this gets value 0, which is also default(ComplianceTestEnum). An
        /// unassigned field, a new array element, or the out value Enum.TryParse leaves after a
        /// failed parse all read as this member. They do not read as None, INVALID or any other
        /// placeholder-like name declared later, since all of those have nonzero values. This
        /// member has no Description, so reading that attribute for a default value finds nothing.
        /// </summary>
        PHY_LAYER_TEST,
        
        /// <summary>
        /// These two take values 1 and 2. They sit before START_CE at 3, so no START/STOP range in
        /// the type contains them, and a group filter built from the markers skips them.
        /// </summary>
        [Description("TDB.10.10.2 SOURCE POWER RULES")]
        TDB_10_10_2_SOURCE_POWER_RULES,
        
        [Description("TDB.10.10.2 SINK POWER RULES")]
        TDB_10_10_3_SINK_POWER_RULES,

        /// <summary>
        /// Value 3. The members between this marker and STOP_CE at 38 take 4 to 37: 34 test cases
        /// in two regions. PD2_Compliance_Test_Start, declared after OTHERS, is a second name for
        /// this same 3. A range test that excludes the marker therefore excludes that name too.
        /// </summary>
        START_CE,
        #region Cable
        /// <summary>
        /// The cable region takes values 4 to 12 in declaration order, not label order.
        /// TDA_1_1_2_2_1 at 6 precedes TDA_1_1_2_1_1 at 7, so sorting by value and sorting by label
        /// give different sequences.
        /// </summary>
        [Description("TDA.1.1.1.1.1 CABLE PHY TX EYE")]
        TDA_1_1_1_1_1_CABLE_PHY_TX_EYE,
        [Description("TDA.1.1.1.2.1 CABLE PHY TX BIT")]
        TDA_1_1_1_2_1_CABLE_PHY_TX_BIT,
        [Description("TDA.1.1.2.2.1 CABLE PHY RX INT REJ")]
        TDA_1_1_2_2_1_CABLE_PHY_RX_INT_REJ,
        /// <summary>
        /// Value 7. CABLE_PHY_RX_BUSIDL, declared after OTHERS, is a second name for it. It is the
        /// only cable-region member given one.
        /// </summary>
        [Description("TDA.1.1.2.1.1 CABLE PHY RX BUSIDL")]
        TDA_1_1_2_1_1_CABLE_PHY_RX_BUSIDL,
        [Description("TDA.1.1.3.1.1 CAB PHY TERM")]
        TDA_1_1_3_1_1_CAB_PHY_TERM,
        [Description("TDA.1.1.3.2.1 CAB PHY MSG")]
        TDA_1_1_3_2_1_CAB_PHY_MSG,
        [Description("TDA.1.2.1 CAB PROT DISCOV")]
        TDA_1_2_1_CAB_PROT_DISCOV,
        [Description("TDA.2.2.1 CAB PROT CHUNK")]
        TDA_2_2_1_CAB_PROT_CHUNK,
        [Description("TDA.2.2.2 CAB PROT DISCOV R3")]
        TDA_2_2_2_CAB_PROT_DISCOV_R3,
        #endregion

        #region Source
        /// <summary>
        /// The source region runs from 13 to 37. Its six PHY members, 13 to 18, each have a shorter
        /// BMC_PHY_* name after OTHERS: BMC_PHY_TX_EYE equals 13 and BMC_PHY_MSG equals 18.
        /// </summary>
        [Description("TDA.2.1.1.1 BMC PHY TX EYE")]
        TDA_2_1_1_1_BMC_PHY_TX_EYE,
        [Description("TDA.2.1.1.2 BMC PHY TX BIT")]
        TDA_2_1_1_2_BMC_PHY_TX_BIT,
        /// <summary>
        /// Value 15. As in the cable region, the RX INT REJ case is declared before RX BUSIDL,
        /// which gets 16, so position here does not follow the label numbering.
        /// </summary>
        [Description("TDA.2.1.2.2 BMC PHY RX INT REJ")]
        TDA_2_1_2_2_BMC_PHY_RX_INT_REJ,
        [Description("TDA.2.1.2.1 BMC PHY RX BUSIDL")]
        TDA_2_1_2_1_BMC_PHY_RX_BUSIDL,
        [Description("TDA.2.1.3.1 BMC PHY TERM")]
        TDA_2_1_3_1_BMC_PHY_TERM,
        [Description("TDA.2.1.3.2 BMC PHY MSG")]
        TDA_2_1_3_2_BMC_PHY_MSG,


        /// <summary>
        /// Protocol members take 19 to 31. Each of these thirteen has a PT_13_12_n name after
        /// OTHERS in the same order, so PT_13_12_1 is 19 and PT_13_12_13 is 31. Those names refer
        /// to members, not numbers. Inserting a member in this block therefore moves them with
        /// their targets, but changes every raw number from here down to OTHERS.
        /// </summary>
        [Description("TDA.2.2.1 BMC PROT SEQ GETCAPS")]
        TDA_2_2_1_BMC_PROT_SEQ_GETCAPS,
        [Description("TDA.2.2.2.1 BMC PROT SEQ CHKCAB P PC")]
        TDA_2_2_2_1_BMC_PROT_SEQ_CHKCAB_P_PC,
        [Description("TDA.2.2.2.2 BMC PROT SEQ CHKCAP NOMARK P PC")]
        TDA_2_2_2_2_BMC_PROT_SEQ_CHKCAP_NOMRK_P_PC,
        [Description("TDA.2.2.2.3 BMC PROT SEQ CHKCAP CP ACC")]
        TDA_2_2_2_3_BMC_PROT_SEQ_CHKCAP_CP_ACC,
        [Description("TDA.2.2.2.4 BMC PROT SEQ CHKCAP NOMRK CP ACC")]
        TDA_2_2_2_4_BMC_PROT_SEQ_CHKCAP_NOMRK_CP_ACC,
        [Description("TDA.2.2.3 BMC PROT SEQ DRSWAP")]
        TDA_2_2_3_BMC_PROT_SEQ_DRSWAP,
        [Description("TDA.2.2.4 BMC PROT SEQ VCSWAP DFP")]
        TDA_2_2_4_BMC_PROT_SEQ_VCSWAP_DFP,
        [Description("TDA.2.2.5 BMC PROT DISCOV")]
        TDA_2_2_5_BMC_PROT_DISCOV,
        [Description("TDA.2.2.6 BMC PROT SEQ PRSWAP")]
        TDA_2_2_6_BMC_PROT_SEQ_PRSWAP,
        [Description("TDA.2.2.7 BMC PROT BIST NOT 5V SRC")]
        TDA_2_2_7_BMC_PROT_BIST_NOT_5V_SRC,
        [Description("TDA.2.2.8 BMC PROT REV NUM")]
        TDA_2_2_8_BMC_PROT_REV_NUM,
        [Description("TDA.2.2.9 BMC PROT GSC REC")]
        TDA_2_2_9_BMC_PROT_GSC_REC,
        [Description("TDA.2.2.10 BMC PROT IGN PPS")]
        TDA_2_2_10_BMC_PROT_IGN_PPS,

        /// <summary>
        /// Power members take 32 to 37, and each has a POWER_SOURCE_* second name after OTHERS. For
        /// instance, POWER_SOURCE_POW_SRC_LOAD_P_PC is 32 and POWER_SOURCE_POW_SNK_TRANS_PC is 37.
        /// </summary>
        [Description("TDA.2.3.1.1 POW SRC LOAD P PC")]
        TDA_2_3_1_1_POW_SRC_LOAD_P_PC,
        [Description("TDA.2.3.1.2 POW SRC LOAD CP ACC")]
        TDA_2_3_1_2_POW_SRC_LOAD_CP_ACC,
        [Description("TDA.2.3.2.1 POW SRC TRANS P PC")]
        TDA_2_3_2_1_POW_SRC_TRANS_P_PC,
        [Description("TDA.2.3.2.2 POW SRC TRANS CP ACC")]
        TDA_2_3_2_2_POW_SRC_TRANS_CP_ACC,
        [Description("TDA.2.3.3.1 POW SNK TRANS C CP")]
        TDA_2_3_3_1_POW_SNK_TRANS_C_CP,
        [Description("TDA.2.3.3.2 POW SNK TRANS PC")]
        TDA_2_3_3_2_POW_SNK_TRANS_PC,
        #endregion
        /// <summary>
        /// Value 38 closes the range opened at 3, and PD2_Compliance_Test_End is another name for
        /// it. Adding a member anywhere above this line raises this marker, and every implicit
        /// value after it up to OTHERS, by one.
        /// </summary>
        STOP_CE,

        /// <summary>
        /// Value 39. Together with STOP_PD3 at 132 it brackets 92 members, 40 to 131.
        /// SEC_608_ExitFromErrorRecovery_to_AttachWait_TimeStamp_ValidationSink is a second name
        /// for this marker's value, so it is a boundary, not a case inside the range.
        /// </summary>
        START_PD3,

        #region SRC

        /// <summary>
        /// These three take values 40 to 42. The LL3_E1 to LL3_E3 names after OTHERS point at them
        /// one for one.
        /// </summary>
        [Description("TD.PD.LL3.E1 GoodCRC Specification Revision compatibility")]
        TD_PD_LL3_E1_GoodCRC_Specification_Revision_compatibility,
        [Description("TD.PD.LL3.E2 Retransmission")]
        TD_PD_LL3_E2_Retransmission,
        [Description("TD.PD.LL3.E3 GoodCRC Compatibility with PD2")]
        TD_PD_LL3_E3_GoodCRC_Compatibility_with_PD2,

        /// <summary>
        /// The SRC3 cases run from E1 to E36 at values 43 to 78, so E n has value 42 + n; E10, for
        /// example, is 52. Each of the 36 also has an SRC3_E n name after OTHERS. The wording of
        /// those names is independent of these labels, so match them by value, not by wording.
        /// </summary>
        [Description("TD.PD.SRC3.E1 Source Capability Fields Checks")]
        TD_PD_SRC3_E1_Source_Capability_Fields_Checks,
        [Description("TD.PD.SRC3.E2 Accept Fields Checks")]
        TD_PD_SRC3_E2_Accept_Fields_Checks,
        [Description("TD.PD.SRC3.E3 PSRDY Fields Checks")]
        TD_PD_SRC3_E3_PSRDY_Fields_Checks,
        [Description("TD.PD.SRC3.E4 Specification Revision Check after Contract")]
        TD_PD_SRC3_E4_Specification_Revision_Check_after_Contract,
        [Description("TD.PD.SRC3.E5 Source Capabilities Extended sent timely")]
        TD_PD_SRC3_E5_Source_Capabilities_Extended_sent_timely,
        [Description("TD.PD.SRC3.E6 Source Capabilities Extended Fields Checks")]
        TD_PD_SRC3_E6_Source_Capabilities_Extended_Fields_Checks,
        [Description("TD.PD.SRC3.E7 Battery Status sent Timely")]
        TD_PD_SRC3_E7_Battery_Status_sent_Timely,
        [Description("TD.PD.SRC3.E8 Battery Status Fields Checks")]
        TD_PD_SRC3_E8_Battery_Status_Fields_Checks,
        [Description("TD.PD.SRC3.E9 Battery Status Fields Checks Invalid Battery reference")]
        TD_PD_SRC3_E9_Battery_Status_Fields_Checks_Invalid_Battery_reference,
        /// <summary>
        /// Value 52, shared with SRC3_E10_SourceStateMachine_SendSoftReset. When one value has two
        /// names, Enum.ToString and Enum.GetName return one of them with no documented choice. A
        /// switch also cannot list both names as separate case labels, because C# rejects two cases
        /// with the same constant value.
        /// </summary>
        [Description("TD.PD.SRC3.E10 Unrecognized Message Received in Ready State")]
        TD_PD_SRC3_E10_Unrecognized_Message_Received_in_Ready_State,
        [Description("TD.PD.SRC3.E11 Get Status Fields Checks")]
        TD_PD_SRC3_E11_Get_Status_Fields_Checks,

        [Description("TD.PD.SRC3.E12 Get Battery Status Fields Checks")]
        TD_PD_SRC3_E12_Get_Battery_Status_Fields_Checks,
        [Description("TD.PD.SRC3.E13 Status sent timely")]
        TD_PD_SRC3_E13_Status_sent_timely,
        [Description("TD.PD.SRC3.E14 Status Fields Checks")]
        TD_PD_SRC3_E14_Status_Fields_Checks,
        [Description("TD.PD.SRC3.E15 Battery Capabilities sent timely")]
        TD_PD_SRC3_E15_Battery_Capabilities_sent_timely,
        [Description("TD.PD.SRC3.E16 Battery Capabilities Fields Checks")]
        TD_PD_SRC3_E16_Battery_Capabilities_Fields_Checks,

        [Description("TD.PD.SRC3.E17 Battery Capabilities Fields Checks Invalid Battery Reference")]
        TD_PD_SRC3_E17_Battery_Capabilities_Fields_Checks_Invalid_Battery_Reference,
        [Description("TD.PD.SRC3.E18 Manufacturer Info Sent Timely")]
        TD_PD_SRC3_E18_Manufacturer_Info_Sent_Timely,
        [Description("TD.PD.SRC3.E19 Manufacturer Info Fields Checks")]
        TD_PD_SRC3_E19_Manufacturer_Info_Fields_Checks,
        [Description("TD.PD.SRC3.E20 Manufacturer Info Fields Checks Invalid Manufacturer Info Target")]
        TD_PD_SRC3_E20_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target,
        [Description("TD.PD.SRC3.E21 Manufacturer Info Fields Checks Invalid Manufacturer Info Ref")]
        TD_PD_SRC3_E21_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Ref,

        [Description("TD.PD.SRC3.E22 Cable Type Detection")]
        TD_PD_SRC3_E22_Cable_Type_Detection,
        [Description("TD.PD.SRC3.E23 Vconn Swap")]
        TD_PD_SRC3_E23_Vconn_Swap,
        [Description("TD.PD.SRC3.E24 Unexpected Message Received in Ready State")]
        TD_PD_SRC3_E24_Unexpected_Message_Received_in_Ready_State,
        [Description("TD.PD.SRC3.E25 Receiving chunked extended message")]
        TD_PD_SRC3_E25_Receiving_chunked_extended_message,
        [Description("TD.PD.SRC3.E26 Soft Reset sent regardless of Rp value")]
        TD_PD_SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value,
        [Description("TD.PD.SRC3.E27 PPS Status Sent Timely")]
        TD_PD_SRC3_E27_PPS_Status_Sent_Timely,

        /// <summary>
        /// Value 70 has three names: this one, SRC3_E28_Handling_Get_Status_Request and
        /// TD_PD_SRC3_E28_PPS_Status. Only this one carries a Description. Any code that first
        /// turns the value into a name and then reads that name's attribute may therefore get none,
        /// depending on which name the runtime picks.
        /// </summary>
        [Description("TD.PD.SRC3.E28 PPS Status Fields Check")]
        TD_PD_SRC3_E28_PPS_Status_Fields_Check,
        [Description("TD.PD.SRC3.E29 SourcePPSCommTimer Deadline")]
        TD_PD_SRC3_E29_SourcePPSCommTimer_Deadline,
        [Description("TD.PD.SRC3.E30 SourcePPSCommTimer Timeout")]
        TD_PD_SRC3_E30_SourcePPSCommTimer_Timeout,
        [Description("TD.PD.SRC3.E31 SourcePPSCommTimer Stopped")]
        TD_PD_SRC3_E31_SourcePPSCommTimer_Stopped,
        [Description("TD.PD.SRC3.E32 ChunkSenderResponseTimer Timeout")]
        TD_PD_SRC3_E32_ChunkSenderResponseTimer_Timeout,
        [Description("TD.PD.SRC3.E33 Country Codes Sent Timely")]
        TD_PD_SRC3_E33_Country_Codes_Sent_Timely,
        [Description("TD.PD.SRC3.E34 Country Codes Fields Checks")]
        TD_PD_SRC3_E34_Country_Codes_Fields_Checks,
        [Description("TD.PD.SRC3.E35 Country Info Sent Timely")]
        TD_PD_SRC3_E35_Country_Info_Sent_Timely,
        /// <summary>
        /// E36 at 78 is the last SRC3 case. The SNK3 block continues at 79 with no marker between
        /// them, so the boundary between the two blocks exists only in these declarations and
        /// cannot be tested numerically.
        /// </summary>
        [Description("TD.PD.SRC3.E36 Country Info Fields Checks")]
        TD_PD_SRC3_E36_Country_Info_Fields_Checks,
        #endregion

        #region SNK
        /// <summary>
        /// The SNK3 cases E1 to E19 take 79 to 97, E n being 78 + n. Each also has a Sink_3_E n
        /// name after OTHERS. E5, E6, E9 and E10 carry a third name, SNK3_E n, so values 83, 84, 87
        /// and 88 each have three names.
        /// </summary>
        [Description("TD.PD.SNK3.E1 Request Fields Checks")]
        TD_PD_SNK3_E1_Request_Fields_Checks,
        [Description("TD.PD.SNK3.E2 Unrecognized Message Received in Ready State")]
        TD_PD_SNK3_E2_Unrecognized_Message_Received_in_Ready_State,
        [Description("TD.PD.SNK3.E3 Get Source Cap Extended Fields Checks")]
        TD_PD_SNK3_E3_Get_Source_Cap_Extended_Fields_Checks,
        [Description("TD.PD.SNK3.E4 SenderResponseTimer Deadline Source Capabilities Extended")]
        TD_PD_SNK3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended,
        [Description("TD.PD.SNK3.E5 SenderResponseTimer Timeout Source Capabilities Extended")]
        TD_PD_SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended,
        /// <summary>
        /// Value 84, shared with SNK3_E6_UnKnown_Status_Same_As_SourceNotResponsive and
        /// Sink_3_E6_Battery_Capabilities_Checks. Which of the three a name lookup reports is not
        /// defined, and only this one has a Description.
        /// </summary>
        [Description("TD.PD.SNK3.E6 Get Status Fields Checks")]
        TD_PD_SNK3_E6_Get_Status_Fields_Checks,
        [Description("TD.PD.SNK3.E7 Get Battery Status Fields Checks")]
        TD_PD_SNK3_E7_Get_Battery_Status_Fields_Checks,

        [Description("TD.PD.SNK3.E8 Status sent timely")]
        TD_PD_SNK3_E8_Status_sent_timely,
        [Description("TD.PD.SNK3.E9 Manufacturer Info Sent Timely")]
        TD_PD_SNK3_E9_Manufacturer_Info_Sent_Timely,
        [Description("TD.PD.SNK3.E10 Source Capabilities Extended sent timely")]
        TD_PD_SNK3_E10_Source_Capabilities_Extended_sent_timely,
        [Description("TD.PD.SNK3.E11 Receiving chunked extended message")]
        TD_PD_SNK3_E11_Receiving_chunked_extended_message,
        [Description("TD.PD.SNK3.E12 Soft Reset sent regardless of Rp value")]
        TD_PD_SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value,

        [Description("TD.PD.SNK3.E13 SinkPPSPeriodicTimer Timeout")]
        TD_PD_SNK3_E13_SinkPPSPeriodicTimer_Timeout,
        [Description("TD.PD.SNK3.E14 Request Fields Checks PPS")]
        TD_PD_SNK3_E14_Request_Fields_Checks_PPS,
        [Description("TD.PD.SNK3.E15 Status Fields Checks")]
        TD_PD_SNK3_E15_Status_Fields_Checks,
        [Description("TD.PD.SNK3.E16 Manufacturer Info Fields Checks")]
        TD_PD_SNK3_E16_Manufacturer_Info_Fields_Checks,
        [Description("TD.PD.SNK3.E17 Manufacturer Info Fields Checks Invalid Manufacturer Info Target")]
        TD_PD_SNK3_E17_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target,
        [Description("TD.PD.SNK3.E18 Manufacturer Info Fields Checks Invalid Manufacturer Info Ref")]
        TD_PD_SNK3_E18_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Ref,
        /// <summary>
        /// Value 97, the last SNK3 case. The cable block begins at 98, again without a marker.
        /// </summary>
        [Description("TD.PD.SNK3.E19 ChunkSenderResponseTimer Timeout")]
        TD_PD_SNK3_E19_ChunkSenderResponseTimer_Timeout,

        #endregion

        #region cable

        /// <summary>
        /// The CBL3 cases take 98 to 105. The CBL3_E1 to CBL3_E8 names after OTHERS equal them one
        /// for one.
        /// </summary>
        [Description("TD.PD.CBL3.E1 Receiving Chunked Extended Message")]
        TD_PD_CBL3_E1_Receiving_Chunked_Extended_Message,
        [Description("TD.PD.CBL3.E2 ChunkSenderResponseTimer Timeout")]
        TD_PD_CBL3_E2_ChunkSenderResponseTimer_Timeout,
        [Description("TD.PD.CBL3.E3 Manufacturer Info Fields Checks")]
        TD_PD_CBL3_E3_Manufacturer_Info_Fields_Checks,
        [Description("TD.PD.CBL3.E4 Manufacturer Info Fields Checks Invalid Manufacturer Info Target")]
        TD_PD_CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target,
        [Description("TD.PD.CBL3.E5 Unrecognized Message Received")]
        TD_PD_CBL3_E5_Unrecognized_Message_Received,
        [Description("TD.PD.CBL3.E6 Not Saving Specification Revision")]
        TD_PD_CBL3_E6_Not_Saving_Specification_Revision,
        [Description("TD.PD.CBL3.E7 Status Sent Timely")]
        TD_PD_CBL3_E7_Status_Sent_Timely,
        [Description("TD.PD.CBL3.E8 Status Field Checks")]
        TD_PD_CBL3_E8_Status_Field_Checks,
        #endregion
        #region "VDM"
        /// <summary>
        /// Values 106 and 107, also reachable as VDM_Discover_ID_Fields_Check_E1 and
        /// VDM_Unrecognized_VID_in_Unstructured_VDM_E2. VDM3_Fields_Checks_Discover_Identity,
        /// despite its similar wording, has its own fixed value, 1690, and is a separate member
        /// that compares unequal to this one.
        /// </summary>
        [Description("TD.PD.VDM3.E1 Fields Checks Discover Identity")]
        TD_PD_VDM3_E1_Fields_Checks_Discover_Identity,

        [Description("TD.PD.VDM3.E2 Unrecognized VID in Unstructured VDM")]
        TD_PD_VDM3_E2_Unrecognized_VID_in_Unstructured_VDM,
        #endregion

        #region Useless Message Region
        #region Source
        /// <summary>
        /// Values 108 to 112. The labels skip E2, so E3 takes 109 directly after E1 at 108; a
        /// label's number is not an offset from the start of its group.
        /// </summary>
        [Description("TD.PD.FRSISRC3.E1 Normal Conditions")]
        TD_PD_FRSISRC3_E1_Normal_Conditions,

        [Description("TD.PD.FRSISRC3.E3 Accept Not Sent")]
        TD_PD_FRSISRC3_E3_Accept_Not_Sent,
        [Description("TD.PD.FRSISRC3.E4 PS_RDY Not Sent")]
        TD_PD_FRSISRC3_E4_PS_RDY_Not_Sent,
        [Description("TD.PD.FRSISRC3.E5 PSSourceOnTimer Deadline")]
        TD_PD_FRSISRC3_E5_PSSourceOnTimer_Deadline,

        [Description("TD.PD.FRSISRC3.E6 PSSourceOnTimer Timeout")]
        TD_PD_FRSISRC3_E6_PSSourceOnTimer_Timeout,
        #endregion

        #region sink
        /// <summary>
        /// Values 113 to 118, in label order E1 to E6.
        /// </summary>
        [Description("TD.PD.FRSISNK3.E1 Normal Conditions")]
        TD_PD_FRSISNK3_E1_Normal_Conditions,
        [Description("TD.PD.FRSISNK3.E2 FR_Swap Not Sent")]
        TD_PD_FRSISNK3_E2_FR_Swap_Not_Sent,
        [Description("TD.PD.FRSISNK3.E3 SenderResponseTimer Times Out")]
        TD_PD_FRSISNK3_E3_SenderResponseTimer_Times_Out,
        [Description("TD.PD.FRSISNK3.E4 PSSourceOffTimer Deadline")]
        TD_PD_FRSISNK3_E4_PSSourceOffTimer_Deadline,
        [Description("TD.PD.FRSISNK3.E5 PSSourceOffTimer Timeout")]
        TD_PD_FRSISNK3_E5_PSSourceOffTimer_Timeout,
        [Description("TD.PD.FRSISNK3.E6 PS_RDY Not Sent")]
        TD_PD_FRSISNK3_E6_PS_RDY_Not_Sent,
        #endregion
        #region "PR SWAP"
        /// <summary>
        /// Value 119. PRSISNK3_E1_Collision_Avoidance_after_PR_Swap, after OTHERS, is its second
        /// name.
        /// </summary>
        [Description("TD.PD.PRSISNK3.E1 Collision Avoidance after PR-Swap")]
        TD_PD_PRSISNK3_E1_Collision_Avoidance_after_PR_Swap,
        #endregion "PR_SWAP"
        #region Vendor Info
        /// <summary>
        /// Values 120 to 131, the last members before STOP_PD3.
        /// </summary>
        [Description("TD.PD.VNDI3.E1 Source Capabilities")]
        TD_PD_VNDI3_E1_Source_Capabilities,
        [Description("TD.PD.VNDI3.E2 Request")]
        TD_PD_VNDI3_E2_Request,
        [Description("TD.PD.VNDI3.E3 VDM Identity")]
        TD_PD_VNDI3_E3_VDM_Identity,
        [Description("TD.PD.VNDI3.E4 Manufacturer Info")]
        TD_PD_VNDI3_E4_Manufacturer_Info,

        [Description("TD.PD.VNDI3.E5 Chunking Implemented")]
        TD_PD_VNDI3_E5_Chunking_Implemented,
        [Description("TD.PD.VNDI3.E6 Unchunked Extended Messages Supported")]
        TD_PD_VNDI3_E6_Unchunked_Extended_Messages_Supported,
        [Description("TD.PD.VNDI3.E7 Security Msgs Supported")]
        TD_PD_VNDI3_E7_Security_Msgs_Supported,
        [Description("TD.PD.VNDI3.E8 Sink Capabilities")]
        TD_PD_VNDI3_E8_Sink_Capabilities,
        [Description("TD.PD.VNDI3.E9 Source Capabilities Extended")]
        TD_PD_VNDI3_E9_Source_Capabilities_Extended,
        [Description("TD.PD.VNDI3.E10 PR Swap Source")]
        TD_PD_VNDI3_E10_PR_Swap_Source,
        [Description("TD.PD.VNDI3.E11 PR Swap Sink")]
        TD_PD_VNDI3_E11_PR_Swap_Sink,
        [Description("TD.PD.VNDI3.E12 FR Swap Without Signaling Source")]
        TD_PD_VNDI3_E12_FR_Swap_Without_Signaling_Source,
        #endregion "VENDOR INFO"
        #endregion USELESS MESSAGE REGION
        /// <summary>
        /// Value 132. SEC_610_9_N_Caps_with_TimeStamped_Sink_APDO_PPS is a second name for this
        /// marker.
        /// </summary>
        STOP_PD3,

        #region SPT
        /// <summary>
        /// Value 133, with E5_601__801_Scan_Code_Input as a second name. The seven SPT cases that
        /// follow take 134 to 140, and STOP_SPT is 141.
        /// </summary>
        START_SPT,
        #region Source
        [Description("SPT.1 Load Test")]
        SPT_1_Load_Test,
        [Description("SPT.2 Capabilities Test")]
        SPT_2_Capabilities_Test,
        [Description("SPT.3 Hard Reset Test")]
        SPT_3_Hard_Reset_Test,
        [Description("SPT.4 GiveBack Test")]
        SPT_4_GiveBack_Test,

        /// <summary>
        /// Value 138. TEST_SPT_5_Over_Current (1336) and SPT_TEST_6 (1110), declared after OTHERS,
        /// are separate fixed values. They are not names for this member or for SPT_6 at 139.
        /// </summary>
        [Description("SPT.5 Over Current Test")]
        SPT_5_Over_Current_Test,
        [Description("SPT.6 PPS Voltage Step Test")]
        SPT_6_PPS_Voltage_Step_Test,
        [Description("SPT.7 PPS Current Limit Test")]
        SPT_7_PPS_Current_Limit_Test,
        #endregion "SPT_SOURCE"
        /// <summary>
        /// Value 141, also named E5_609_Exit_SPT_Mode.
        /// </summary>
        STOP_SPT,

        #endregion

        /// <summary>
        /// Value 142, also named SNK_38_BMC_DRP_Test_with_AttachedSink. With STOP_DET at 251 it
        /// brackets 108 members, 143 to 250, spread over several nested regions. Those inner
        /// regions have no markers of their own, so the enum's only numeric boundaries for them are
        /// this pair.
        /// </summary>
        START_DET,

        #region "DET"
        #region Source
        #region "UTT_SRC_DET"
        /// <summary>
        /// Values 143 to 147. The Deterministic_* names after OTHERS hold their own values, 860 to
        /// 869, and none of them equals these members.
        /// </summary>
        [Description("TD.PD.C.E1 DFP Attach Detach Detection")]
        TD_PD_C_E1_DFP_Attach_Detach_Detection,
        [Description("TD.PD.C.E2 UFP Rp")]
        TD_PD_C_E2_UFP_Rp,
        [Description("TD.PD.C.E3 Cable Ra")]
        TD_PD_C_E3_Cable_Ra,
        [Description("TD.PD.C.E4 able Receiver Impedance")]
        TD_PD_C_E4_Cable_Receiver_Impedance,
        [Description("TD.PD.C.E5 DRP")]
        TD_PD_C_E5_DRP,

        #endregion TD_SRC_DET

        #region "TD_SNK_DET"

        /// <summary>
        /// The link-layer cases take 148 to 153. Of the upper-case TD_PD_LL_E n names after OTHERS,
        /// E1 to E5 have their own values, 1276 to 1280. TD_PD_LL_E6_PING, by contrast, is a second
        /// name for 153, so the two families coincide only at E6.
        /// </summary>
        [Description("TD.PD.LL.E1 GoodCRC Timing")]
        TD_PD_LL_E1_GoodCRC_Timing,
        [Description("TD.PD.LL.E2 Retransmission")]
        TD_PD_LL_E2_Retransmission,
        [Description("TD.PD.LL.E3 Soft Reset Usage")]
        TD_PD_LL_E3_Soft_Reset_Usage,
        [Description("TD.PD.LL.E4 Hard Reset Usage")]
        TD_PD_LL_E4_Hard_Reset_Usage,
        [Description("TD.PD.LL.E5 Soft Reset")]
        TD_PD_LL_E5_Soft_Reset,
        [Description("TD.PD.LL.E6 Ping")]
        TD_PD_LL_E6_Ping,

        /// <summary>
        /// Values 154 to 169 for E1 to E16. The short TD_PD_SRC_E n names after OTHERS are separate
        /// values, 1283 to 1298, so TD_PD_SRC_E1 (1283) and this member (154) do not compare equal.
        /// </summary>
        [Description("TD.PD.SRC.E1 Source Capabilities sent timely")]
        TD_PD_SRC_E1_Source_Capabilities_sent_timely,
        [Description("TD.PD.SRC.E2 Source Capabilities Fields Checks")]
        TD_PD_SRC_E2_Source_Capabilities_Fields_Checks,
        [Description("TD.PD.SRC.E3 SourceCapabilityTimer Timeout")]
        TD_PD_SRC_E3_SourceCapabilityTimer_Timeout,
        [Description("TD.PD.SRC.E4 SenderResponseTimer Deadline Request")]
        TD_PD_SRC_E4_SenderResponseTimer_Deadline_Request,
        [Description("TD.PD.SRC.E5 SenderResponseTimer Timeout Request")]
        TD_PD_SRC_E5_SenderResponseTimer_Timeout_Request,
        [Description("TD.PD.SRC.E6 PSHardResetTimer Timeout")]
        TD_PD_SRC_E6_PSHardResetTimer_Timeout,
        [Description("TD.PD.SRC.E7 Accept sent timely")]
        TD_PD_SRC_E7_Accept_sent_timely,
        [Description("TD.PD.SRC.E8 Accept Fields Checks")]
        TD_PD_SRC_E8_Accept_Fields_Checks,
        [Description("TD.PD.SRC.E9 PS RDY sent timely")]
        TD_PD_SRC_E9_PS_RDY_sent_timely,
        [Description("TD.PD.SRC.E10 PS RDY Fields Checks")]
        TD_PD_SRC_E10_PS_RDY_Fields_Checks,
        [Description("TD.PD.SRC.E11 Accept Requests can be met")]
        TD_PD_SRC_E11_Accept_Requests_can_be_met,
        [Description("TD.PD.SRC.E12 Reject Requests cannot be met")]
        TD_PD_SRC_E12_Reject_Requests_cannot_be_met,
        [Description("TD.PD.SRC.E13 Reject Request Invalid Object Position")]
        TD_PD_SRC_E13_Reject_Request_Invalid_Object_Position,
        [Description("TD.PD.SRC.E14 Atomic Message Sequence")]
        TD_PD_SRC_E14_Atomic_Message_Sequence,
        [Description("TD.PD.SRC.E15 Give Source Cap")]
        TD_PD_SRC_E15_Give_Source_Cap,
        [Description("TD.PD.SRC.E16 PDO Transition")]
        TD_PD_SRC_E16_PDO_Transition,
        
        #endregion TD SNK DET

        #endregion SRC

        #region "SNK"
        /// <summary>
        /// The SNK cases E1 to E12 take 170 to 181. Eleven of them also have a Sink_E n name after
        /// OTHERS, and all twelve have a TSTCASE_PD_SNK_* name. E3 at 172 has only the TSTCASE
        /// name. Sink_E13_Discover_Modes is 1171, not the next value 182, which belongs to
        /// TD_PD_PC_E1.
        /// </summary>
        [Description("TD.PD.SNK.E1 SinkWaitCapTimer Deadline")]
        TD_PD_SNK_E1_SinkWaitCapTimer_Deadline,
        [Description("TD.PD.SNK.E2 SinkWaitCapTimer Timeout")]
        TD_PD_SNK_E2_SinkWaitCapTimer_Timeout,
        [Description("TD.PD.SNK.E3 Request Sent Timely")]
        TD_PD_SNK_E3_Request_Sent_Timely,
        [Description("TD.PD.SNK.E4 Request Fields Checks")]
        TD_PD_SNK_E4_Request_Fields_Checks,
        [Description("TD.PD.SNK.E5 SenderResponseTimer Deadline Accept")]
        TD_PD_SNK_E5_SenderResponseTimer_Deadline_Accept,
        [Description("TD.PD.SNK.E6 SenderResponseTimer Timeout Accept")]
        TD_PD_SNK_E6_SenderResponseTimer_Timeout_Accept,
        [Description("TD.PD.SNK.E7 PSTransitionTimer Deadline")]
        TD_PD_SNK_E7_PSTransitionTimer_Deadline,
        [Description("TD.PD.SNK.E8 PSTransitionTimer Timeout")]
        TD_PD_SNK_E8_PSTransitionTimer_Timeout,
        [Description("TD.PD.SNK.E9 GetSinkCap in Place of Accept")]
        TD_PD_SNK_E9_GetSinkCap_in_Place_of_Accept,
        [Description("TD.PD.SNK.E10 GetSinkCap in Place of PS RDY")]
        TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY,
        [Description("TD.PD.SNK.E11 PDO Transition")]
        TD_PD_SNK_E11_PDO_Transition,
        [Description("TD.PD.SNK.E12 Compatibility with PD3 Source")]
        TD_PD_SNK_E12_Compatibility_with_PD3_Source,

        /// <summary>
        /// Values 182 to 188. E6 at 187 is also named TD_PD_PC_E6_Externally_Powered_Bit_Usage.
        /// </summary>
        [Description("TD.PD.PC.E1 tSrcTransition Check")]
        TD_PD_PC_E1_tSrcTransition_Check,
        [Description("TD.PD.PC.E2 PS RDY Sent Timely")]
        TD_PD_PC_E2_PS_RDY_Sent_Timely,
        [Description("TD.PD.PC.E3 PSSourceOnTimer Deadline")]
        TD_PD_PC_E3_PSSourceOnTimer_Deadline,
        [Description("TD.PD.PC.E4 PSSourceOnTimer Timeout")]
        TD_PD_PC_E4_PSSourceOnTimer_Timeout,
        [Description("TD.PD.PC.E5 tSwapSinkReady Check")]
        TD_PD_PC_E5_tSwapSinkReady_Check,
        [Description("TD.PD.PC.E6 Unconstrained Power Bit Usage")]
        TD_PD_PC_E6_Unconstrained_Power_Bit_Usage,
        [Description("TD.PD.PC.E7 PDO Transition After PR Swap")]
        TD_PD_PC_E7_PDO_Transition_After_PR_Swap,

        /// <summary>
        /// Values 189 to 193, the last power-role cases before the VDM blocks.
        /// </summary>
        [Description("TD.PD.CP.E1 PSSourceOffTimer Deadline")]
        TD_PD_CP_E1_PSSourceOffTimer_Deadline,
        [Description("TD.PD.CP.E2 PSSourceOffTimer Timeout")]
        TD_PD_CP_E2_PSSourceOffTimer_Timeout,
        [Description("TD.PD.CP.E3 PS RDY Sent Timely")]
        TD_PD_CP_E3_PS_RDY_Sent_Timely,
        [Description("TD.PD.CP.E4 SwapSourceStartTimer Timeout")]
        TD_PD_CP_E4_SwapSourceStartTimer_Timeout,
        [Description("TD.PD.CP.E5 PDO Transition After PR Swap")]
        TD_PD_CP_E5_PDO_Transition_After_PR_Swap,
        #endregion "SNK"

        #region "UFP DET"
        /// <summary>
        /// Values 194 to 212 for E1 to E19, E n being 193 + n.
        /// TD_PD_VDMU_E5_Fields_Checks_Enter_Mode_Rejection, after OTHERS, is 1300, a separate
        /// member from E5 at 198.
        /// </summary>
        [Description("TD.PD.VDMU.E1 Fields Checks Discover Identity")]
        TD_PD_VDMU_E1_Fields_Checks_Discover_Identity,
        [Description("TD.PD.VDMU.E2 Fields Checks Discover SVIDs")]
        TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs,
        [Description("TD.PD.VDMU.E3 Fields Checks Discover Modes")]
        TD_PD_VDMU_E3_Fields_Checks_Discover_Modes,
        [Description("TD.PD.VDMU.E4 Fields Checks Enter Mode")]
        TD_PD_VDMU_E4_Fields_Checks_Enter_Mode,
        [Description("TD.PD.VDMU.E5 Fields Checks Exit Mode")]
        TD_PD_VDMU_E5_Fields_Checks_Exit_Mode,
        [Description("TD.PD.VDMU.E6 tVDMReceiverResponse Discover Identity")]
        TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity,
        [Description("TD.PD.VDMU.E7 tVDMReceiverResponse Discover SVIDs")]
        TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs,
        [Description("TD.PD.VDMU.E8 tVDMReceiverResponse Discover Modes")]
        TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes,
        [Description("TD.PD.VDMU.E9 tVDMReceiverResponse Enter and Exit Mode")]
        TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode,
        [Description("TD.PD.VDMU.E10 Incorrect SVID_Discover Identity")]
        TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity,
        [Description("TD.PD.VDMU.E11 Incorrect SVID Discover SVIDs")]
        TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs,
        [Description("TD.PD.VDMU.E12 Incorrect SVID Discover Modes")]
        TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes,
        [Description("TD.PD.VDMU.E13 Incorrect SVID Enter Mode")]
        TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode,
        [Description("TD.PD.VDMU.E14 Incorrect SVID Exit Mode")]
        TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode,
        
        [Description("TD.PD.VDMU.E15 Applicability")]
        TD_PD_VDMU_E15_Applicability,
        [Description("TD.PD.VDMU.E16 Interruption by PD Command")]
        TD_PD_VDMU_E16_Interruption_by_PD_Command,
        [Description("TD.PD.VDMU.E17 Interruption by VDM Command")]
        TD_PD_VDMU_E17_Interruption_by_VDM_Command,
        [Description("TD.PD.VDMU.E18 tDRSwapHardReset")]
        TD_PD_VDMU_E18_tDRSwapHardReset,
        [Description("TD.PD.VDMU.E19 Version")]
        TD_PD_VDMU_E19_Version,
        
        #endregion

        #region "CABLE DET"
        /// <summary>
        /// Values 213 to 216. tVDMSenderResponse_Deadline_Discover_Identity and its Timeout
        /// counterpart after OTHERS hold 1707 and 1708, not 213 and 214.
        /// </summary>
        [Description("TD.PD.VDMD.E1 tVDMSenderResponse Deadline Discover Identity")]
        TD_PD_VDMD_E1_tVDMSenderResponse_Deadline_Discover_Identity,
        [Description("TD.PD.VDMD.E2 tVDMSenderResponse Timeout Discover Identity")]
        TD_PD_VDMD_E2_tVDMSenderResponse_Timeout_Discover_Identity,
        [Description("TD.PD.VDMD.E3 Incorrect Fields Discover Identity")]
        TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity,
        [Description("TD.PD.VDMD.E4 Applicability")]
        TD_PD_VDMD_E4_Applicability,
        #endregion
        #region "Vendor Info"
        /// <summary>
        /// Values 217 to 227.
        /// </summary>
        [Description("TD.PD.VNDI.E1 VDM Identity")]
        TD_PD_VNDI_E1_VDM_Identity,
        [Description("TD.PD.VNDI.E2 VDM SVIDs")]
        TD_PD_VNDI_E2_VDM_SVIDs,
        [Description("TD.PD.VNDI.E3 VDM Modes")]
        TD_PD_VNDI_E3_VDM_Modes,
        [Description("TD.PD.VNDI.E4 SOP Handling")]
        TD_PD_VNDI_E4_SOP_Handling,
        [Description("TD.PD.VNDI.E5 Source Capabilities")]
        TD_PD_VNDI_E5_Source_Capabilities,
        [Description("TD.PD.VNDI.E6 Sink Capabilities")]
        TD_PD_VNDI_E6_Sink_Capabilities,
        [Description("TD.PD.VNDI.E7 Dual Role Devices Accepts PR Swap as Source")]
        TD_PD_VNDI_E7_Dual_Role_Devices_Accepts_PR_Swap_as_Source,
        [Description("TD.PD.VNDI.E8 Dual Role Devices Accepts PR Swap as Sink")]
        TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink,
        [Description("TD.PD.VNDI.E9 Dual Role Devices Requests PR Swap as Source")]
        TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source,
        [Description("TD.PD.VNDI.E10 Dual Role Devices Requests PR Swap as Sink")]
        TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink,
        [Description("TD.PD.VNDI.E11 DisplayPort Alt Mode Modes")]
        TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes,
        #endregion

        /// <summary>
        /// Values 228 to 250. These follow the closed inner regions but still precede STOP_DET, so
        /// a numeric range over the DET markers includes them.
        /// </summary>
        [Description("TD.PD.PHY.E1 BIST Test Data")]
        TD_PD_PHY_E1_BIST_Test_Data,
        [Description("TD.PD.PHY.E2 BIST Receiver Mode")]
        TD_PD_PHY_E2_BIST_Receiver_Mode,
        [Description("TD.PD.PHY.E3 BIST Transmitter Mode")]
        TD_PD_PHY_E3_BIST_Transmitter_Mode,
        [Description("TD.PD.PHY.E4 Transmitter Bit Rate and Bit Rate Drift")]
        TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift,
        [Description("TD.PD.PHY.E5 Transmitter Collision Avoidance")]
        TD_PD_PHY_E5_Transmitter_Collision_Avoidance,
        [Description("TD.PD.PHY.E6 Receiver Swing Tolerance")]
        TD_PD_PHY_E6_Receiver_Swing_Tolerance,
        [Description("TD.PD.PHY.E7 Receiver Bit Rate Tolerance")]
        TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance,
        [Description("TD.PD.PHY.E8 Receiver Bit Rate Deviation Tolerance")]
        TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance,
        [Description("TD.PD.PHY.E9 Valid SOP Framing")]
        TD_PD_PHY_E9_Valid_SOP_Framing,
        [Description("TD.PD.PHY.E10 Invalid SOP Framing")]
        TD_PD_PHY_E10_Invalid_SOP_Framing,
        [Description("TD.PD.PHY.E11 Valid SOP P Framing")]
        TD_PD_PHY_E11_Valid_SOP_P_Framing,
        [Description("TD.PD.PHY.E12 Invalid SOP P Framing")]
        TD_PD_PHY_E12_Invalid_SOP_P_Framing,
        [Description("TD.PD.PHY.E13 Valid SOP PP Framing")]
        TD_PD_PHY_E13_Valid_SOP_PP_Framing,
        [Description("TD.PD.PHY.E14 Invalid SOP PP Framing")]
        TD_PD_PHY_E14_Invalid_SOP_PP_Framing,
        [Description("TD.PD.PHY.E15 SOP P_Debug SOP PP Debug Framing")]
        TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing,
        [Description("TD.PD.PHY.E16 Valid Hard Reset Framing")]
        TD_PD_PHY_E16_Valid_Hard_Reset_Framing,
        [Description("TD.PD.PHY.E17 Invalid Hard Reset Framing")]
        TD_PD_PHY_E17_Invalid_Hard_Reset_Framing,
        [Description("TD.PD.PHY.E18 Valid Cable Reset Framing")]
        TD_PD_PHY_E18_Valid_Cable_Reset_Framing,
        [Description("TD.PD.PHY.E19 Invalid Cable Reset Framing")]
        TD_PD_PHY_E19_Invalid_Cable_Reset_Framing,
        [Description("TD.PD.PHY.E20 EOP Framing")]
        TD_PD_PHY_E20_EOP_Framing,
        [Description("TD.PD.PHY.E21 Preamble")]
        TD_PD_PHY_E21_Preamble,
        [Description("TD.PD.PHY.E22 CC Transmitter Eye Diagram")]
        TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram,
        [Description("TD.PD.PHY.E23 CC Receiver Interference Tolerance")]
        TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance,
        #endregion "DET"
        /// <summary>
        /// Value 251, also named SRC_BMC_DRP_Test_with_AttachedSink. START_FTS follows at 252 with
        /// nothing between, so the two ranges share no member.
        /// </summary>
        STOP_DET,
        /// <summary>
        /// Value 252, also named E2_260_DR_SWAP. STOP_FTS at 314 closes a range of 61 members, 253
        /// to 313.
        /// </summary>
        START_FTS,

        /// <summary>
        /// This is the first member of the group, at 253, even though its label number is 4.11.2.
        /// Positions follow declaration, so TD_4_11_1_DR_Swap_Test lands at 309 and
        /// TD_4_1_2_Unpowered_CC_Voltage_Test at 312. TD_4_11_2_Sink_Dead_Battery is a second name
        /// for 253.
        /// </summary>
        [Description("TD.4.11.2 Sink Dead Battery Test")]
        TD_4_11_2_Sink_Dead_Battery_Test,
        /// <summary>
        /// Value 254, also named TD_4_1_1_Initial_Voltage.
        /// </summary>
        [Description("TD.4.1.1 Initial Voltage Test")]
        TD_4_1_1_Initial_Voltage_Test,

        /// <summary>
        /// Values 255 to 262. TD_4_2_1_Source_PowerRole_Reversal (1259) and
        /// TD_4_2_6_Source_PowerRole_Reversal_True_Dr_Swap (1260), after OTHERS, are separate
        /// values and do not equal 255 or 260.
        /// </summary>
        [Description("TD.4.2.1 Source Connect Sink Test")]
        TD_4_2_1_Source_Connect_Sink_Test,
        [Description("TD.4.2.2 Source Connect SNKAS Test")]
        TD_4_2_2_Source_Connect_SNKAS_Test,
        [Description("TD.4.2.3 Source Connect DRP")]
        TD_4_2_3_Source_Connect_DRP_Test,
        [Description("TD.4.2.4 Source Connect Try SRC DRP")]
        TD_4_2_4_Source_Connect_Try_SRC_DRP_Test,
        [Description("TD.4.2.5 Source Connect Try SNK DRP")]
        TD_4_2_5_Source_Connect_Try_SNK_DRP_Test,
        [Description("TD.4.2.6 Source Connect Audio Accessory")]
        TD_4_2_6_Source_Connect_Audio_Accessory_Test,
        [Description("TD.4.2.7 Source Connect Debug Accessory")]
        TD_4_2_7_Source_Connect_Debug_Accessory_Test,
        [Description("TD.4.2.8 Source Connect Vconn Accessory")]
        TD_4_2_8_Source_Connect_Vconn_Accessory_Test,

        /// <summary>
        /// Values 263 to 268. TEST_TD_4_3_1_0 and TEST_TD_4_3_1_3 after OTHERS are 1340 and 1341,
        /// not names for 263.
        /// </summary>
        [Description("TD.4.3.1 Sink Connect Source Test")]
        TD_4_3_1_Sink_Connect_Source_Test,
        [Description("TD.4.3.2 Sink Connect DRP Test")]
        TD_4_3_2_Sink_Connect_DRP_Test,
        [Description("TD.4.3.3 Sink Connect Try SRC DRP Test")]
        TD_4_3_3_Sink_Connect_Try_SRC_DRP_Test,
        [Description("TD.4.3.4 Sink Connect Try SNK DRP Test")]
        TD_4_3_4_Sink_Connect_Try_SNK_DRP_Test,
        [Description("TD.4.3.5 Sink.Connect.SNKAS.Test")]
        TD_4_3_5_Sink_Connect_SNKAS_Test,
        [Description("TD.4.3.6 Sink.Connect.Accessories.Test")]
        TD_4_3_6_Sink_Connect_Accessories_Test,

        /// <summary>
        /// Values 269 to 276.
        /// </summary>
        [Description("TD.4.4.1 SNKAS Connect Source Test" )]
        TD_4_4_1_SNKAS_Connect_Source_Test,
        [Description("TD.4.4.2 SNKAS Connect DRP Test")]
        TD_4_4_2_SNKAS_Connect_DRP_Test,
        [Description("TD.4.4.3 SNKAS Connect Try SRC DRP Test")]
        TD_4_4_3_SNKAS_Connect_Try_SRC_DRP_Test,
        [Description("TD.4.4.4 SNKAS Connect Try SNK DRP Test")]
        TD_4_4_4_SNKAS_Connect_Try_SNK_DRP_Test,
        [Description("TD.4.4.5 SNKAS Connect SNKAS Test")]
        TD_4_4_5_SNKAS_Connect_SNKAS_Test,
        [Description("TD.4.4.6 SNKAS Connect Audio Acc")]
        TD_4_4_6_SNKAS_Connect_Audio_Accessory,
        [Description("TD.4.4.7 SNKAS Connect Debug Accessory")]
        TD_4_4_7_SNKAS_Connect_Debug_Accessory,
        [Description("TD.4.4.8 SNKAS Connect PoweredAcc")]
        TD_4_4_8_SNKAS_Connect_PoweredAccessory,

        /// <summary>
        /// Values 277 to 282. TD_4_5_2_Try_Sink_Test (1261) is not this block's 278.
        /// </summary>
        [Description("TD.4.5.1 DRP Connect Sink Test")]
        TD_4_5_1_DRP_Connect_Sink_Test,
        [Description("TD.4.5.2 DRP Connect SNKAS Test")]
        TD_4_5_2_DRP_Connect_SNKAS_Test,
        [Description("TD.4.5.3 DRP Connect Source Test")]
        TD_4_5_3_DRP_Connect_Source_Test,
        [Description("TD.4.5.4 DRP Connect DRP Test")]
        TD_4_5_4_DRP_Connect_DRP_Test,
        [Description("TD.4.5.5 DRP Connect Try SRC DRP Test")]
        TD_4_5_5_DRP_Connect_Try_SRC_DRP_Test,
        [Description("TD.4.5.6 DRP Connect Try SNK DRP Test")]
        TD_4_5_6_DRP_Connect_Try_SNK_DRP_Test,

        /// <summary>
        /// Values 283 to 288.
        /// </summary>
        [Description("TD.4.6.1 Try SRC DRP Connect Source Test")]
        TD_4_6_1_Try_SRC_DRP_Connect_Source_Test,
        [Description("TD.4.6.2 Try SRC DRP Connect DRP Test")]
        TD_4_6_2_Try_SRC_DRP_Connect_DRP_Test,
        [Description("TD.4.6.3 Try SRC DRP Connect Try SRC DRP Test")]
        TD_4_6_3_Try_SRC_DRP_Connect_Try_SRC_DRP_Test,
        [Description("TD.4.6.4 Try SRC DRP Connect Try SNK DRP Test")]
        TD_4_6_4_Try_SRC_DRP_Connect_Try_SNK_DRP_Test,
        [Description("TD.4.6.5 Try SRC DRP Connect Sink Test")]
        TD_4_6_5_Try_SRC_DRP_Connect_Sink_Test,
        [Description("TD.4.6.6 Try SRC DRP Connect SNKAS Test")]
        TD_4_6_6_Try_SRC_DRP_Connect_SNKAS_Test,

        /// <summary>
        /// Values 289 to 294.
        /// </summary>
        [Description("TD.4.7.1 Try SNK DRP Connect Source Test")]
        TD_4_7_1_Try_SNK_DRP_Connect_Source_Test,
        [Description("TD.4.7.2 Try SNK DRP Connect DRP Test")]
        TD_4_7_2_Try_SNK_DRP_Connect_DRP_Test,
        [Description("TD.4.7.3 Try SNK DRP Connect Try SRC DRP Test")]
        TD_4_7_3_Try_SNK_DRP_Connect_Try_SRC_DRP_Test,
        [Description("TD.4.7.4 Try SNK DRP Connect Try SNK DRP Test")]
        TD_4_7_4_Try_SNK_DRP_Connect_Try_SNK_DRP_Test,
        [Description("TD.4.7.5 Try SNK DRP Connect Sink Test")]
        TD_4_7_5_Try_SNK_DRP_Connect_Sink_Test,
        [Description("TD.4.7.6 Try SNK DRP Connect SNKAS Test")]
        TD_4_7_6_Try_SNK_DRP_Connect_SNKAS_Test,

        /// <summary>
        /// Values 295 to 297.
        /// </summary>
        [Description("TD.4.8.1 DRP Connect Audio Acc Test")]
        TD_4_8_1_DRP_Connect_Audio_Accessory_Test,
        [Description("TD.4.8.2 DRP Connect Debug Acc Test")]
        TD_4_8_2_DRP_Connect_Debug_Accessory_Test,
        [Description("TD.4.8.3 DRP Connect Vconn Accessory Test")]
        TD_4_8_3_DRP_Connect_Vconn_Accessory_Test,

        /// <summary>
        /// Values 298 to 302.
        /// </summary>
        [Description("TD.4.9.1 Source Suspend Test")]
        TD_4_9_1_Source_Suspend_Test,
        [Description("TD.4.9.2 USB Type C Current Advertisement Test")]
        TD_4_9_2_USB_Type_C_Current_Advertisement_Test,
        [Description("TD.4.9.3 Source PR Swap Test")]
        TD_4_9_3_Source_PR_Swap_Test,
        [Description("TD.4.9.4 Source Vconn Swap Test")]
        TD_4_9_4_Source_Vconn_Swap_Test,
        [Description("TD.4.9.5 Source Alternate Mode Test")]
        TD_4_9_5_Source_Alternate_Mode_Test,

        /// <summary>
        /// Values 303 to 308.
        /// </summary>
        [Description("TD.4.10.1 Sink Power Sub States Test")]
        TD_4_10_1_Sink_Power_Sub_States_Test,
        [Description("TD.4.10.2 Sink Power Precedence Test")]
        TD_4_10_2_Sink_Power_Precedence_Test,
        [Description("TD.4.10.3 Sink Suspend Test")]
        TD_4_10_3_Sink_Suspend_Test,
        [Description("TD.4.10.4 Sink PR Swap Test")]
        TD_4_10_4_Sink_PR_Swap_Test,
        [Description("TD.4.10.5 Sink.VCONN Swap Test")]
        TD_4_10_5_Sink_VCONN_Swap_Test,
        [Description("TD.4.10.6 Sink Alternate Mode Test")]
        TD_4_10_6_Sink_Alternate_Mode_Test,

        /// <summary>
        /// Value 309. TD_4_11_1_Sink_Cold_Socket_Test, after OTHERS, shares the label prefix but
        /// holds 1255.
        /// </summary>
        [Description("TD.4.11.1 DR Swap Test")]
        TD_4_11_1_DR_Swap_Test,

        /// <summary>
        /// Values 310 and 311.
        /// </summary>
        [Description("TD.4.12.1 Hub Port 3 1 Test")]
        TD_4_12_1_Hub_Port_3_1_Test,
        [Description("TD.4.12.2 Hub Port Types Test")]
        TD_4_12_2_Hub_Port_Types_Test,

        /// <summary>
        /// Value 312, declared after the 4.12 cases. TD_4_1_2_UnPowered_CC is its second name,
        /// differing from this one in letter case and suffix.
        /// </summary>
        [Description("TD.4.1.2 Unpowered CC Voltage Test")]
        TD_4_1_2_Unpowered_CC_Voltage_Test,



        /// <summary>
        /// Value 313, the last member inside the range. A new case for this group must go above
        /// STOP_FTS, which pushes that marker and every later implicit value up by one.
        /// </summary>
        [Description("TD.4.13.5 Cable EnterUSB and Data Reset Test")]
        TD_4_13_5_Cable_EnterUSB_and_Data_Reset_Test,

        /// <summary>
        /// Value 314, also named E0_314_Multiple_DataRole_Swap_UFP.
        /// </summary>
        STOP_FTS,

        /// <summary>
        /// This marker is 315 and the group's closing marker is 334, enclosing eighteen members,
        /// 316 to 333. E4_303_Hard_Reset_Initiate_in_Attached_Source_AMS also names 315.
        /// </summary>
        START_QC4,
        #region PA BRC
        [Description("QC4.TID.1 Class A Adapter")]
        QC4_TID_1_Class_A_Adapter_Test,
        [Description("QC4.TID.2 Class B Adapter")]
        QC4_TID_2_Class_B_Adapter_Test,
        [Description("QC4.TID.3 Current Limit")]
        QC4_TID_3_Current_Limit_Test,
        [Description("QC4.TID.4 Quick Charge Starting Procedure")]
        QC4_TID_4_Quick_Charge_Starting_procedure_Test,
        [Description("QC4.TID.5 Quick Charge Fault Condition")]
        QC4_TID_5_Quick_Charge_Fault_condition_Test,
        [Description("QC4.TID.6 Inquire VDM")]
        QC4_TID_6_Inquire_VDM_Test,
        [Description("QC4.TID.7 Inquire Charger Type VDM")]
        QC4_TID_7_Inquire_Charger_Type_VDM_Test,
        [Description("QC4.TID.8 Inquire Charger Protocol")]
        QC4_TID_8_Inquire_Charger_Protocol_Test,
        [Description("QC4.TID.9 Messaging")]
        QC4_TID_9_Messaging_tests,
        [Description("QC4.TID.10 Adaptor Collapse Behavior")]
        QC4_TID_10_Adaptor_Collapse_behavior_test,
        [Description("QC4.TID.11 Device_removal")]
        QC4_TID_11_Device_removal_Test,
        [Description("QC4.TID.12 Slew Rate")]
        QC4_TID_12_Slew_Rate_Test,
        /// <summary>
        /// Value 328. One name declared after OTHERS equals it.
        /// </summary>
        [Description("QC4.TID.13 Voltage and Current")]
        QC4_TID_13_Voltage_and_Current_Test,
        /// <summary>
        /// Value 329. One name declared after OTHERS equals it.
        /// </summary>
        [Description("QC4.TID.14 Hard Reset")]
        QC4_TID_14_Hard_reset_test,
        [Description("QC4.TID.15 Consistency")]
        QC4_TID_15_Consistency_Test,
        [Description("QC4.TID.16 PPS Timeout")]
        QC4_TID_16_PPS_Timeout_Test,
        [Description("QC4.TID.17 QC Mode Transition Check")]
        QC4_TID_17_QC_Mode_Transition_Check,
        [Description("QC4.TID.18 Dp Dm Transition Check")]
        QC4_TID_18_Dp_Dm_Transition_Check,
        #endregion PA BRC
        STOP_QC4,

        /// <summary>
        /// This marker is 335 and its closing marker is 351, enclosing fifteen cases, 336 to 350.
        /// The closing value 351 is also named E4_339_TC1_Hard_reset_via_PR_SWAP.
        /// </summary>
        START_QC4_IOP,
        #region IOP CASES        
        [Description("QC4.IOP.01 Voltage Test Fixed Load OFF")]
        QC4_IOP_01_Voltage_Test_Fixed_LoadOFF,
        [Description("QC4.IOP.02 Voltage And Monotonicity Test PPS Load OFF")]
        QC4_IOP_02_Voltage_And_Monotonicity_Test_PPS_LoadOFF,        
        [Description("QC4.IOP.03 Voltage Fixed Load ON")]
        QC4_IOP_03_Voltage_Test_Fixed_LoadON,
        [Description("QC4.IOP.04 Voltage Test PPs Load ON")]
        QC4_IOP_04_Voltage_Test_PPS_LoadON,
        [Description("QC4.IOP.05 Voltage Test Fixed Load Attack Charging Enabled")]
        QC4_IOP_05_Voltage_Test_Fixed_LoadAttack_ChargingEnable,
        [Description("QC4.IOP.06 Voltage Test PPS Load Attack Charging Enabled")]
        QC4_IOP_06_Voltage_Test_PPS_LoadAttack_ChargingEnable,
        [Description("QC4.IOP.07 Voltage Test Fixed Load Attack Charging Disabled")]
        QC4_IOP_07_Voltage_Test_Fixed_LoadAttack_ChargingDisable,
        [Description("QC4.IOP.08 Voltage Test PPS Load Attack Charging Disabled")]
        QC4_IOP_08_Voltage_Test_PPS_LoadAttack_ChargingDisable,
        [Description("QC4.IOP.09 PPS Adapter Collapse")]
        QC4_IOP_09_Collapse_PPS_Adapter,
        [Description("QC4.IOP.10 PPS HardRest")]
        QC4_IOP_10_PPS_HardRest,
        [Description("QC4.IOP.11 QC3 Backward Compatibility")]
        QC4_IOP_11_QC3_Backward_Compatiblity,
        [Description("QC4.IOP.12 Random PlugIn PlugOut")]
        QC4_IOP_12_Random_Fast_PlugIn_PlugOut,
        [Description("QC4.IOP.13 Dead Battery Charging")]
        QC4_IOP_13_Dead_Battery_Charghing,
        [Description("QC4.IOP.14 VDM Test")]
        QC4_IOP_14_VDM_Test,
        [Description("QC4.IOP.15 Random PlugIn PlugOut Manual Check")]
        QC4_IOP_15_Random_PlugIn_PlugOut_Manual,
        #endregion
        STOP_QC4_IOP,
      
        /// <summary>
        /// Value 352, placed after the closing marker at 351. A range test over that group
        /// therefore does not include it, even though its label belongs to the same series.
        /// QC4_IOP_BringUp, after OTHERS, is a different value, 1029.
        /// </summary>
        [Description("QC4.IOP.00 BringUpProcedure PD Contract")]
        QC4_IOP_00_BringUpProcedure_PDContract,
        /// <summary>
        /// Values 353 and 354 have no Description and lie outside every marker range, between 351
        /// and START_DP at 355.
        /// </summary>
        QC_TC_00_Adapter_negative_current_behavior,
        QC_TC_00_Power_rule_tests,

        /// <summary>
        /// Value 355, also named E2_600_Vendor_Defined_Messages. STOP_DP at 389 closes a range of
        /// 33 members, 356 to 388.
        /// </summary>
        START_DP,
        #region "DP"
        #region Cbl DP
        /// <summary>
        /// Values 356 and 357, the only two members of this cable region.
        /// </summary>
        [Description("TC.10.1.1 Disconnected Bringup")]
        TC_10_1_1_Disconnected_Bringup,
        [Description("TC.10.1.2 Bringup Procedure DP AltMode")]
        TC_10_1_2_Bringup_Procedure_DP_AltMode,
        #endregion 

        #region UFP DP
        /// <summary>
        /// The UFP region takes 358 to 365. Seven of its eight members have a Test_DP_DFP_* or
        /// Test_DP_MODELINE_C name after OTHERS; for example, Test_DP_DFP_CONFIGURE_C is 358. The
        /// member at 360 has no second name.
        /// </summary>
        [Description("TC.10.2.1 Enter Mode ACK Response")]
        TC_10_2_1_Enter_Mode_ACK_Response,
        [Description("TC.10.2.2 Status Update Command")]
        TC_10_2_2_Status_Update_Command,
        /// <summary>
        /// Value 360, inside the UFP region.
        /// TC_10_3_11_Proper_Pin_Assignment_Selection_DFP_Connected_To_Receptacle is a separate
        /// member at 376, so the shared TC_10_3_11 prefix does not identify a single value.
        /// </summary>
        [Description("TC.10.2.4 Time from HPD Event to PD Message (Informative)")]
        TC_10_3_11_Time_from_HPD_Event_to_PD_Message_Informative,
        [Description("TC.10.2.5 Proper Pin Assignment Support for Receptacle Based Video Sinks")]
        TC_10_2_5_Proper_Pin_Assignment_Support_for_Receptacle_Based_Video_Sinks,
        [Description("TC.10.2.6 Proper Pin Assignment Support for C To DP Adaptor Cables")]
        TC_10_2_6_Proper_Pin_Assignment_Support_for_C_To_DP_Adaptor_Cables,
        [Description("TC.10.2.7 Proper Pin Assignment Support for Adaptor Cables With Protocol Converters")]
        TC_10_2_7_Proper_Pin_Assignment_Support_for_Adaptor_Cables_With_Protocol_Converters,
        [Description("TC.10.2.8 Receptacle based Power Consumer (UFP_U) Vconn_Swap Response Before DP Alt Mode Entry")]
        TC_10_2_8_Receptacle_based_Power_Consumer_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry,
        [Description("TC.10.2.9 Receptacle Power Consumer (UFP_U) Vconn_Swap Response after DP Alt Mode entry")]
        TC_10_2_9_Receptacle_Power_Consumer_Vconn_Swap_Response_After_DP_Alt_Mode_Entry,
        #endregion

        #region DFP U DP
        /// <summary>
        /// The DFP region takes 366 to 382. Every value here except 378 has a Test_DP_* second name
        /// after OTHERS. The suffixes of those names do not follow this order:
        /// Test_DP_STATUS_UPDATE_PARAM is 366, Test_DP_CONFIGURE_C is 367 and Test_DP_ATTENTION_C
        /// is 372.
        /// </summary>
        [Description("TC.10.3.1 Discover SVIDs ACK DP SID in Arbitrary Locations")]
        TC_10_3_1_Discover_SVIDs_ACK_DP_SID_IN_Arbitrary_Locations,
        [Description("TC.10.3.2 Cable Determination")]
        TC_10_3_2_Cable_Determination,
        [Description("TC.10.3.3 Enter Mode Sequence Fails ACK Response Not Sent")]
        TC_10_3_3_Enter_Mode_Sequence_Fails_ACK_Response_Not_Sent,
        [Description("TC.10.3.4 Enter Mode Sequence Fails NACK Response")]
        TC_10_3_4_Enter_Mode_Sequence_Fails_NACK_Response,
        [Description("TC.10.3.5 DisplayPort Not Connected At UFP U Then Connected")]
        TC_10_3_5_DisplayPort_Not_Connected_At_UFP_U_Then_Connected,
        [Description("TC.10.3.6 Status Update")]
        TC_10_3_6_Status_Update,
        [Description("TC.10.3.7 Status Update Port Resolution")]
        TC_10_3_7_Status_Update_Port_Resolution,
        [Description("TC.10.3.8 DP Mode Not Compatible")]
        TC_10_3_8_DP_Mode_Not_Compatible,
        [Description("TC.10.3.9 Displayport Configure")]
        TC_10_3_9_Displayport_Configure,
        [Description("TC.10.3.10 Time from Vbus/Vconn on to UFP Ready (Informative)")]
        TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative,
        [Description("TC.10.3.11 Proper Pin Assignment Selection for DFP_U/DFP_D Connected To Receptacle")]
        TC_10_3_11_Proper_Pin_Assignment_Selection_DFP_Connected_To_Receptacle,
        [Description("TC.10.3.12 Proper Pin Assignment Selection for DFP_U/DFP_D Connected To Plug")]
        TC_10_3_12_Proper_Pin_Assignment_Selection_DFP_Connected_To_Plug,
        /// <summary>
        /// Value 378, directly followed by another TC_10_3_13 member at 379. The two differ only
        /// after the shared prefix, so code matching on that prefix would select both.
        /// </summary>
        [Description("DP.TC.10.3.12 tFirstSourceCap tTypeCSrcCapMeasurements")]
        TC_10_3_13_tFirstSourceCap_tTypeCSrcCapMeasurements,

        [Description("TC.10.3.13 Proper Pin Assignment Selection for DFP_U/UFP_D Connected To Receptacle")]
        TC_10_3_13_Proper_Pin_Assignment_Selection_DFPU_UFPD_Connected_To_Receptacle,
        [Description("TC.10.3.14 Proper Pin Assignment Selection for DFP_U/UFP_D Connected To Plug")]
        TC_10_3_14_Proper_Pin_Assignment_Selection_DFPU_UFPD_Connected_To_Plug,
        [Description("TC.10.3.15 Receptacle Power Provider Vconn_Swap Response Before DP Alt Mode Entry")]
        TC_10_3_15_Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry,
        [Description("TC.10.3.16 Receptacle Power Provider Vconn_Swap Response After DP Alt Mode Entry")]
        TC_10_3_16_Receptacle_Power_Provider_Vconn_Swap_Response_After_DP_Alt_Mode_Entry,
        #endregion "DFP U DP"

        #region DP Only
        /// <summary>
        /// Values 383 to 385, also named Test_DP_CONFIGURE_E_C, Test_DP_CONFIGURE_RES_E_C and
        /// Test_DP_CONFIGURE_RES_E_C_IRQ.
        /// </summary>
        [Description("TC.10.4.1 DP Connector Disconnected")]
        TC_10_4_1_DP_Connector_Disconnected,
        [Description("TC.10.4.2 DP Connector Attached to DP Source")]
        TC_10_4_2_DP_Connector_Attached_to_DP_Source,
        [Description("TC.10.4.3 DP Connector Attached to DP Sink or Disconnected")]
        TC_10_4_3_DP_Connector_Attached_to_DP_Sink_or_Disconnected,
        #endregion
        #region Cbl Vconn pd3
        /// <summary>
        /// Values 386 to 388, still before STOP_DP and so inside its range. DPC2TestCase_11_2_1,
        /// DPC2TestCase_11_2_2 and DPC2TestCase_11_3 after OTHERS are 793 to 795 and unrelated to
        /// these. The Test_DP_DISPLAY_PORT_CAPABILITES_REQ_* names are the ones that equal them.
        /// </summary>
        [Description("TC.11.2.1 VBUS VCONN Before Attach Detection")]
        TC_11_2_1_VBUS_VCONN_before_Attach_Detection,
        [Description("TC.11.2.2 DFP VBUS VCONN after Attach Detection")]
        TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection,
        [Description("TC.11.3.1 Adaptor VBUS and VCONN Tests")]
        TC_11_3_1_Adaptor_VBUS_and_VCONN_Tests,

        #endregion Cbl Vconn pd3
        #endregion "DP"

        /// <summary>
        /// Value 389, also named E2_606_Object_position_test.
        /// </summary>
        STOP_DP,


        /// <summary>
        /// Value 390, with two more names: CmdChargerStartupSrcPdo5V20MSPD2 and
        /// E3_18_Sink_HR_with_PD2DFP_PD2UFP. STOP_QCL at 438 closes a range of 47 members, 391 to
        /// 437.
        /// </summary>
        START_QCL,

        /// <summary>
        /// TC_1 is 391, but offsets drift from the label numbers once lettered cases appear.
        /// TC_12a, TC_12b and TC_13a each take a slot, so TC_14 is 407 rather than 390 + 14 = 404.
        /// </summary>
        [Description("TC.1 Dp Dm Shorting Time")]
        TC_1_Dp_Dm_Shorting_Time,
        [Description("TC.2 Dp Dm Remains Shorted at 3.3V")]
        TC_2_Dp_Dm_Remains_Shorted_at_3_3V,
        [Description("TC.3 One Second Glitch Filter")]
        TC_3_One_Second_Glitch_Filter,
        [Description("TC.4 Rdcp-dat")]
        TC_4_Rdcp_dat,
        [Description("TC.5 Rdm-Dwn")]
        TC_5_Rdm_dwn,
        [Description("TC.6 Rdat-Lkg")]
        TC_6_Rdat_lkg,

        [Description("TC.7 Tolerance of 5V output")]
        TC_7_Tolerance_of_5V_output,
        [Description("TC.8 Transition from 5v to 12V")]
        TC_8_Transition_from_5v_to_12V,
        [Description("TC.9 Tolerance of 12V output")]
        TC_9_Tolerance_of_12V_output,
        [Description("TC.10 Transition from 12v to 9V")]
        TC_10_Transition_from_12v_to_9V,
        [Description("TC.11 Tolerance of 9V output")]
        TC_11_Tolerance_of_9V_output,

        [Description("TC.12 Maintain 9V with Reserved Request")]
        TC_12_Maintain_9V_with_Reserved_Request,
        [Description("TC.12a Transition from 9 V to 20 V")]
        TC_12a_Transition_from_9_V_to_20_V,
        [Description("TC.12b Tolerance of 20 Volt Output")]
        TC_12b_Tolerance_of_20_Volt_Output,
        [Description("TC.13 Maintain 9V with Continuous Request")]
        TC_13_Maintain_9V_with_Continuous_Request,
        [Description("TC.13a Continuous Mode Test")]
        TC_13a_Continuous_Mode_Test,
        [Description("TC.14 Transition from 12V to 5V")]
        TC_14_Transition_from_12V_to_5V,

        [Description("TC.15 Portable Device Removalfor TypeA and MicroB Connectors")]
        TC_15_Portable_Device_Removalfor_TypeA_and_MicroB_Connectors,
        [Description("TC.16 Portable Device Removal for TypeC ConnectorOnly")]
        TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly,
        [Description("TC.17 Portable Device Reconnect Time for TypeC ConnectorOnly")]
        TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly,

        /// <summary>
        /// Values 411 to 413. Each has a second name after OTHERS.
        /// </summary>
        [Description("TC.18 Square Wave Error Rejection")]
        TC_18_Square_Wave_Error_Rejection,
        [Description("TC.19 External Short Error Rejection")]
        TC_19_External_Short_Error_Rejection,
        [Description("TC.20 Recovery from External Short")]
        TC_20_Recovery_from_External_Short,

        [Description("TC.21 Verify CC1 CC2 during Transition 5V to 12V")]
        TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V,
        [Description("TC.22 Verify CC1 CC2 during Transition 12V to 9V")]
        TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V,

        /// <summary>
        /// Values 416 and 417. Two longer names after OTHERS equal these, while two shorter ones
        /// with the same TC number hold their own fixed values, 1056 and 1057.
        /// </summary>
        [Description("TC.23 Upper Bound of Dp TglitchModeChange")]
        TC_23_Upper_Bound_of_Dp_TglitchModeChange,
        [Description("TC.24 Upper Bound of Dm TglitchModeChange")]
        TC_24_Upper_Bound_of_Dm_TglitchModeChange,
        [Description("TC.25 Tv-cont-change and Vbus cont step at Upper Bound of D Tglitch-cont-change")]
        TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Bound_of_Dm_Tglitch_cont_change,

        [Description("TC.26 Lower Bound of Dm Tglitch-Cont-change")]
        TC_26_Lower_Bound_of_Dm_Tglitch_Cont_change,
        [Description("TC.27 Lower bound of Dm T-inactive")]
        TC_27_Lower_bound_of_Dm_T_inactive,

        [Description("TC.28 Tv-cont-change and Vbus cont step at Upper bound of Dp Tglitch-cont-change")]
        TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dp_Tglitch_cont_change,
        [Description("TC.29 Lower Bound of Dp Tglitch-cont-change")]
        TC_29_Lower_Bound_of_Dp_Tglitch_cont_change,
        [Description("TC.30 Lower Bound of Dp Tinactive")]
        TC_30_Lower_Bound_of_Dp_Tinactive,

        /// <summary>
        /// Values 424 to 430 each carry two further names after OTHERS, except TC_32 at 425, which
        /// has one.
        /// </summary>
        [Description("TC.31 Cumulative tolerance of Vbus cont step")]
        TC_31_Cumulative_tolerance_of_Vbus_cont_step,
        [Description("TC.32 Verify CC1 and CC2 During Increments Requests")]
        TC_32_Verify_CC1_and_CC2_During_Inc_Requests,
        [Description("TC.33 Verify CC1 and CC2 During Decrements Requests")]
        TC_33_Verify_CC1_and_CC2_During_Dec_Requests,
        [Description("TC.34 Transition from 10V to 5V")]
        TC_34_Transition_from_10V_to_5V,
        [Description("TC.35 Transition from 5V to 12V")]
        TC_35_Transition_from_5V_to_12V,
        [Description("TC.36 Transition from 12V to 9V")]
        TC_36_Transition_from_12V_to_9V,
        [Description("TC.36a Transition from 9 V to 20 V")]
        TC_36a_Transition_from_9_V_to_20_V,

        [Description("TC.37 Incrementing Vslew max")]
        TC_37_Incrementing_Vslew_max,
        [Description("TC.38 Decremeting Vslew max")]
        TC_38_Decremeting_Vslew_max,
        [Description("TC.39 Minimum Vbus cont range")]
        TC_39_Minimum_Vbus_cont_range,
        [Description("TC.40 Load Point-A and Minimum Pmax")]
        TC_40_Load_Point_A_and_Minimum_Pmax,
        /// <summary>
        /// Values 435 and 436. Qc_2_0_Transition_from_Load_Point_A_to_Load_Point_B, after OTHERS,
        /// equals 435. Qc_2_0_Transition_from_Load_Point_B_to_Load_Point_A is a fixed 1082 and does
        /// not equal 436.
        /// </summary>
        [Description("TC.41 Transition from Load Point-A to Load Point-B")]
        TC_41_Transition_from_Load_Point_A_to_Load_Point_B,
        [Description("TC.42 Transition from Load Point-B to Load Point A")]
        TC_42_Transition_from_Load_Point_B_to_Load_Point_A,
        /// <summary>
        /// Value 437, the last member inside the range. Qc_2_0_QC_and_USB_PD_transition is a second
        /// name for it.
        /// </summary>
        [Description("TC.43 QC and USB-PD transition test")]
        TC_43_QC_and_USB_PD_transition_test,

        /// <summary>
        /// Value 438, also named E4_444_Vbus_Disconnect and ResponseTimeOut3sSnkSinglePD3.
        /// </summary>
        STOP_QCL,
       
        /// <summary>
        /// Value 439. It is declared between one group's closing marker and the next group's
        /// opening marker, so it falls inside neither range.
        /// </summary>
        [Description("TBT.2.0 Power PDO")]
        TBT_2_0_Power_PDO,

        /// <summary>
        /// This marker is 440 and the closing marker is 456, enclosing fifteen members, 441 to 455.
        /// K_200_DRP and T_400_Multiple_Sinks_Toggle_With_Soft_Reset are second names for the two
        /// markers.
        /// </summary>
        START_TBT,

        /// <summary>
        /// Value 441 has six names in all: this one plus five declared after OTHERS. One of those
        /// five resolves through TBT_4Port_HostPowerCapacity rather than naming this member
        /// directly. Numbers such as 2_2 or 5_1 inside those names do not change the value; all of
        /// them are 441.
        /// </summary>
        [Description("TBT.2.1 Power Capacity Host")]
        TBT_2_1_Power_Capacity_Host,
        /// <summary>
        /// Value 442 is also reached by three later names: TBT_2_3_Power_Capacity_Device,
        /// TBT_2_8_Power_Capacity_Host_And_Device_Test and TBT_4Port_DevicePowerCapacity.
        /// </summary>
        [Description("TBT.2.2 Power Capacity Device")]
        TBT_2_2_Power_Capacity_Device,
        /// <summary>
        /// Value 443, which TBT_5_3_Current_Limit_On_VBUS_LOAD_CDP equals. The next member, at 444,
        /// is named again with a _C2_defaultPDO suffix.
        /// </summary>
        [Description("TBT.2.3 Current Limit VBUS")]
        TBT_2_3_Current_Limit_VBUS,
        [Description("TBT.2.4 Short Protection VBUS")]
        TBT_2_4_Short_Protection_VBUS,
        [Description("TBT.2.5 Current Limit VCONN")]
        TBT_2_5_Current_Limit_VCONN,
        [Description("TBT.2.6 Short Protection VCONN")]
        TBT_2_6_Short_Protection_VCONN,
        [Description("TBT.2.7 Initial Plug Event Inrush")]
        TBT_2_7_Thunderbolt_Initial_plug_Event_Inrush,
        [Description("TBT.2.8 Power Consumption")]
        TBT_2_8_Power_Consumption_for_Bus_Powered_Devices,
        [Description("TBT.2.9 Power Capacity Host with MultiPort")]
        TBT_2_9_Power_Capacity_Host_with_MultiPort,
        /// <summary>
        /// Values 450 to 454 share one Description text apart from the number, so that number is
        /// what keeps their labels apart. TBT_2_12, after OTHERS, holds 1185 and is not the member
        /// at 452. TBT_2_11_Hos_Four_Power_Cap is 441, not 451.
        /// </summary>
        [Description("TBT.2.10 Host Charging Power Consumption Test")]
        TBT_2_10_Host_Charging_Power_consumption_Test,
        [Description("TBT.2.11 Host Charging Power Consumption Test")]
        TBT_2_11_Host_Charging_Power_consumption_Test,
        [Description("TBT.2.12 Host Charging Power Consumption Test")]
        TBT_2_12_Host_Charging_Power_consumption_Test,
        [Description("TBT.2.13 Host Charging Power Consumption Test")]
        TBT_2_13_Host_Charging_Power_consumption_Test,
        [Description("TBT.2.14 Host Charging Power Consumption Test")]
        TBT_2_14_Host_Charging_Power_consumption_Test,
        [Description("TBT.2.15 Load Consistency Test")]
        TBT_2_15_Load_Consistency_Test,
        /// <summary>
        /// Value 456, also named T_400_Multiple_Sinks_Toggle_With_Soft_Reset.
        /// </summary>
        STOP_TBT,

        /// <summary>
        /// Value 457, also named E0_6100_Contract_Negotiation. Together with STOP_PD_MERGED at 659
        /// it encloses nested sub-ranges whose own START/STOP markers are values inside this outer
        /// range. A filter of 457 &lt; v &lt; 659 therefore also admits markers such as 459 and
        /// 469.
        /// </summary>
        START_PD_MERGED,
        /// <summary>
        /// Value 458, inside the outer merged range but before the first sub-range marker at 459.
        /// No sub-range contains it, and it has no Description.
        /// </summary>
        Get_Cap_PDMer,

        /// <summary>
        /// Sub-range 459 to 469, around nine members, 460 to 468.
        /// </summary>
        START_PD_MER_3_1_1,

        #region TEST.PD.PHY
        [Description("TEST.PD.PHY.ALL.1 Transmit Bit Rate and the Drift")]
        TEST_PD_PHY_ALL_1_Transmit_Bit_Rate_and_the_Drift,
        [Description("TEST.PD.PHY.ALL.2 Transmitter Eye Diagram")]
        TEST_PD_PHY_ALL_2_Transmitter_Eye_Diagram,
        [Description("TEST.PD.PHY.ALL.3 Collision Avoidance")]
        TEST_PD_PHY_ALL_3_Collision_Avoidance,
        [Description("TEST.PD.PHY.ALL.4 Bus Idle Detection")]
        TEST_PD_PHY_ALL_4_Bus_Idle_Detection,
        [Description("TEST.PD.PHY.ALL.5 Receiver Interference Rejection")]
        TEST_PD_PHY_ALL_5_Receiver_Interference_Rejection,
        [Description("TEST.PD.PHY.ALL.6 Invalid SOP*")]
        TEST_PD_PHY_ALL_6_Invalid_SOP_ALL,
        [Description("TEST.PD.PHY.ALL.7 Valid SOP*")]
        TEST_PD_PHY_ALL_7_Valid_SOP_ALL,
        [Description("TEST.PD.PHY.ALL.8 Incorrect CRC")]
        TEST_PD_PHY_ALL_8_Incorrect_CRC,
        [Description("TEST.PD.PHY.ALL.9 Receiver Input Impedance")]
        TEST_PD_PHY_ALL_9_Receiver_Input_Impedance,

        #endregion TEST.PD.PHY
        STOP_PD_MER_3_1_1,

        /// <summary>
        /// Sub-range 470 to 472, around a single member, 471.
        /// </summary>
        START_PD_MER_3_2_1,
        #region TEST.PD.PHY.PORT
        [Description("TEST.PD.PHY.PORT.1 Invalid Reset Signals")]
        TEST_PD_PHY_PORT_1_Invalid_Reset_Signals,
        #endregion TEST.PD.PHY.PORT
        STOP_PD_MER_3_2_1,

        /// <summary>
        /// Sub-range 473 to 479, members 474 to 478.
        /// </summary>
        START_PD_MER_4_1_1,
        #region TEST.PD.PROT
        [Description("TEST.PD.PROT.ALL.1 Corrupted GoodCRC")]
        TEST_PD_PROT_ALL_1_Corrupted_GoodCRC,
        [Description("TEST.PD.PROT.ALL.2 Soft Reset and Hard Reset")]
        TEST_PD_PROT_ALL_2_Soft_Reset_and_Hard_Reset,
        [Description("TEST.PD.PROT.ALL.3 Soft Reset response")]
        TEST_PD_PROT_ALL_3_SoftReset_Response,
        [Description("TEST.PD.PROT.ALL.4 Reset Signals and MessageID")]
        TEST_PD_PROT_ALL_4_Reset_Signals_and_MessageID,
        [Description("TEST.PD.PROT.ALL.5 Unrecognized Message")]
        TEST_PD_PROT_ALL_5_Unrecognized_Message,
        #endregion TEST.PD.PROT
        STOP_PD_MER_4_1_1,

        /// <summary>
        /// Sub-range 480 to 489, members 481 to 488.
        /// </summary>
        START_PD_MER_4_1_2,
        #region TEST.PD.PROT
        [Description("TEST.PD.PROT.ALL3.1 Get_Status Response")]
        TEST_PD_PROT_ALL3_1_Get_Status_Response,
        [Description("TEST.PD.PROT.ALL3.2 Get_Manufacturer_Info Response")]
        TEST_PD_PROT_ALL3_2_Get_Manufacturer_Info_Response,
        [Description("TEST.PD.PROT.ALL3.3 Invalid Manufacturer Info Target")]
        TEST_PD_PROT_ALL3_3_Invalid_Manufacturer_Info_Target,
        [Description("TEST.PD.PROT.ALL3.4 Invalid Manufacturer Info Ref")]
        TEST_PD_PROT_ALL3_4_Invalid_Manufacturer_Info_Ref,
        [Description("TEST.PD.PROT.ALL3.5 Chunked Extended Message Response")]
        TEST_PD_PROT_ALL3_5_Chunked_Extended_Message_Response,
        [Description("TEST.PD.PROT.ALL3.6 ChunkSenderResponseTimer Timeout")]
        TEST_PD_PROT_ALL3_6_ChunkSenderResponseTimer_Timeout,
        [Description("TEST.PD.PROT.ALL3.7 Security Messages Supported")]
        TEST_PD_PROT_ALL3_7_Security_Messages_Supported,
        [Description("TEST.PD.PROT.ALL3.8 Get Revision Response")]
        TEST_PD_PROT_ALL3_8_Get_Revision_Response,
        #endregion TEST.PD.PROT
        STOP_PD_MER_4_1_2,

        /// <summary>
        /// Values 490 and 491 are adjacent, so no member lies strictly between them. A range over
        /// this pair holds nothing but the two markers themselves.
        /// </summary>
        START_PD_MER_4_2_1,
        STOP_PD_MER_4_2_1,

        /// <summary>
        /// Sub-range 492 to 500, members 493 to 499.
        /// </summary>
        START_PD_MER_4_2_2,
        #region TEST.PD.PROT.PORT
        [Description("TEST.PD.PROT.PORT3.1 Get Battery Status Response")]
        TEST_PD_PROT_PORT_3_1_Get_Battery_Status_Response,
        [Description("TEST.PD.PROT.PORT3.2 Invalid Battery Status")]
        TEST_PD_PROT_PORT_3_2_Invalid_Battery_Status,
        [Description("TEST.PD.PROT.PORT3.3 Get Battery Cap Response")]
        TEST_PD_PROT_PORT_3_3_Get_Battery_Cap_Response,
        [Description("TEST.PD.PROT.PORT3.4 Invalid Battery Capabilities Reference")]
        TEST_PD_PROT_PORT_3_4_Invalid_Battery_Cap,
        [Description("TEST.PD.PROT.PORT3.5 Get Country Codes Response")]
        TEST_PD_PROT_PORT_3_5_Get_Country_Codes_Response,
        [Description("TEST.PD.PROT.PORT3.6 Get Country Info Response")]
        TEST_PD_PROT_PORT_3_6_Get_Country_Info_Response,
        [Description("TEST.PD.PROT.PORT3.7 Unchunked Extended Message Supported")]
        TEST_PD_PROT_PORT_3_7_Unchunked_Extended_Messages_Supported,

        #endregion TEST.PD.PROT.PORT
        STOP_PD_MER_4_2_2,

        /// <summary>
        /// Sub-range 501 to 515, members 502 to 514.
        /// </summary>
        START_PD_MER_4_3_1,
        #region TEST.PD.PROT.SRC Source
        [Description("TEST.PD.PROT.SRC.1 Get_Source_Cap Response")]
        TEST_PD_PROT_SRC_1_Get_Source_Cap_Response,
        [Description("TEST.PD.PROT.SRC.2 Get_Source_Cap No Request")]
        TEST_PD_PROT_SRC_2_Get_Source_Cap_No_Request,
        [Description("TEST.PD.PROT.SRC.3 Sender Response Timer Deadline")]
        TEST_PD_PROT_SRC_3_Sender_Response_Timer_Deadline,
        [Description("TEST.PD.PROT.SRC.4 Reject Request")]
        TEST_PD_PROT_SRC_4_Reject_Request,
        [Description("TEST.PD.PROT.SRC.5 Reject Request Invalid Object Position")]
        TEST_PD_PROT_SRC_5_Reject_Request_Invalid_Object_Position,
        [Description("TEST.PD.PROT.SRC.6 Atomic Message Sequence – Request")]
        TEST_PD_PROT_SRC_6_Atomic_Message_Sequence_Request,
        [Description("TEST.PD.PROT.SRC.7 DR_Swap")]
        TEST_PD_PROT_SRC_7_DR_Swap,
        [Description("TEST.PD.PROT.SRC.8 VCONN_Swap Response")]
        TEST_PD_PROT_SRC_8_VCONN_Swap_Response,
        [Description("TEST.PD.PROT.SRC.9 PR_Swap Response")]
        TEST_PD_PROT_SRC_9_PR_Swap_Response,
        [Description("TEST.PD.PROT.SRC.10 PR_Swap – PSSourceOnTimer Timeout")]
        TEST_PD_PROT_SRC_10_PR_Swap_PSSourceOnTimer_Timeout,
        [Description("TEST.PD.PROT.SRC.11 Unexpected Message Received in Ready State")]
        TEST_PD_PROT_SRC_11_Unexpected_Message_Received_in_Ready_State,
        [Description("TEST.PD.PROT.SRC.12 Get_Sink_Cap Response")]
        TEST_PD_PROT_SRC_12_Get_Sink_Cap_Response,
        [Description("TEST.PD.PROT.SRC.13 PR Swap GoodCRC not sent in Response to PS_RDY")]
        TEST_PD_PROT_SRC_13_PR_Swap__GoodCRC_not_sent_in_Response_to_PS_RDY,
 
        #endregion TEST.PD.PROT.SRC SOURCE
        STOP_PD_MER_4_3_1,

        /// <summary>
        /// Sub-range 516 to 532, members 517 to 531.
        /// </summary>
        START_PD_MER_4_3_2,
        #region TEST.PD.PROT.SRC3 Source3
        [Description("TEST.PD.PROT.SRC3.1 SourceCapabilityTimer Timeout")]
        TEST_PD_PROT_SRC3_1_SourceCapabilityTimer_Timeout,
        [Description("TEST.PD.PROT.SRC3.2 SenderResponseTimer Timeout")]
        TEST_PD_PROT_SRC3_2_SenderResponseTimer_Timeout,
        [Description("TEST.PD.PROT.SRC3.3 Get_Source_Cap_Extended Response")]
        TEST_PD_PROT_SRC_3_3_Get_Source_Cap_Extended_Response,
        [Description("TEST.PD.PROT.SRC3.4 Alert Response Source Input Change")]
        TEST_PD_PROT_SRC_3_4_Alert_Response_Source_Input_Change,
        [Description("TEST.PD.PROT.SRC3.5 Alert Response Battery Status Change")]
        TEST_PD_PROT_SRC_3_5_Alert_Response_Battery_Status_Change,
        [Description("TEST.PD.PROT.SRC3.6 Soft_Reset Sent when SinkTxOK")]
        TEST_PD_PROT_SRC_3_6_Soft_Reset_Sent_When_SinkTxOK,
        [Description("TEST.PD.PROT.SRC3.7 Get_PPS_Status Response")]
        TEST_PD_PROT_SRC_3_7_Get_PPS_Status_Response,
        [Description("TEST.PD.PROT.SRC3.8 SourcePPSCommTimer Deadline")]
        TEST_PD_PROT_SRC_3_8_Source_PPS_Comm_Timer_Deadline,
        [Description("TEST.PD.PROT.SRC3.9 SourcePPSCommTimer Timeout")]
        TEST_PD_PROT_SRC_3_9_Source_PPS_Comm_Timer_Timeout,
        [Description("TEST.PD.PROT.SRC3.10 SourcePPSCommTimer Stopped")]
        TEST_PD_PROT_SRC3_10_SourcePPSCommTimer_Stopped,
        [Description("TEST.PD.PROT.SRC3.11 GoodCRC Specification Revision Compatibility")]
        TEST_PD_PROT_SRC3_11_GoodCRC_Specification_Revision_Compatibility,
        [Description("TEST.PD.PROT.SRC3.12 FR Swap Without Signaling")]
        TEST_PD_PROT_SRC3_12_FR_Swap_Without_Signaling,
        [Description("TEST.PD.PROT.SRC3.13 Cable Type Detection")]
        TEST_PD_PROT_SRC_3_13_Cable_Type_Detection,
        [Description("TEST.PD.PROT.SRC3.14 Source Info")]
        TEST_PD_PROT_SRC3_14_Source_Info,
        [Description("TEST.PD.PROT.SRC3.15 SPR_PPS_Minimum_Current_Limit_Check_iPpsCLMin")]
        TEST_PD_PROT_SRC3_15_SPR_PPS_Minimum_Current_Limit_Check_iPpsCLMin,
        #endregion TEST.PD.PROT.SRC3 SOURCE3 
        STOP_PD_MER_4_3_2,


        /// <summary>
        /// Sub-range 533 to 548, members 534 to 547.
        /// </summary>
        START_PD_MER_4_4_1,
        #region TEST.PD.PROT.SNK SINK
        [Description("TEST.PD.PROT.SNK.1 Get_Sink_Cap Response")]
        TEST_PD_PROT_SNK_1_Get_Sink_Cap_Response,
        [Description("TEST.PD.PROT.SNK.2 Get_Source_Cap Response")]
        TEST_PD_PROT_SNK_2_Get_Source_Cap_Response,
        [Description("TEST.PD.PROT.SNK.3 SinkWaitCapTimer Deadline")]
        TEST_PD_PROT_SNK_3_SinkWaitCapTimer_Deadline,
        [Description("TEST.PD.PROT.SNK.4 SinkWaitCapTimer Timeout")]
        TEST_PD_PROT_SNK_4_SinkWaitCapTimer_Timeout,
        [Description("TEST.PD.PROT.SNK.5 SenderResponseTimer Deadline")]
        TEST_PD_PROT_SNK_5_SenderResponseTimer_Deadline,
        [Description("TEST.PD.PROT.SNK.6 SenderResponseTimer Timeout")]
        TEST_PD_PROT_SNK_6_SenderResponseTimer_Timeout,
        [Description("TEST.PD.PROT.SNK.7 PSTransitionTimer Timeout")]
        TEST_PD_PROT_SNK_7_PSTransitionTimer_Timeout,
        [Description("TEST.PD.PROT.SNK.8 Atomic Message Sequence – Accept")]
        TEST_PD_PROT_SNK_8_Atomic_Message_Sequence_Accept,
        [Description("TEST.PD.PROT.SNK.9 Atomic Message Sequence – PS_RDY")]
        TEST_PD_PROT_SNK_9_Atomic_Message_Sequence_PS_RDY,
        [Description("TEST.PD.PROT.SNK.10 DR_Swap Request")]
        TEST_PD_PROT_SNK_10_DR_Swap_Request,
        [Description("TEST.PD.PROT.SNK.11 VCONN_Swap Request")]
        TEST_PD_PROT_SNK_11_VCONN_Swap_Request,
        [Description("TEST.PD.PROT.SNK.12 PR_Swap – PSSourceOffTimer Timeout")]
        TEST_PD_PROT_SNK_12_PR_Swap_PSSourceOffTimer_Timeout,
        [Description("TEST.PD.PROT.SNK.13 PR_Swap – Request SenderResponseTimer Timeout")]
        TEST_PD_PROT_SNK_13_PR_Swap_Request_SenderResponseTimer_Timeout,
        [Description("TEST.PD.PROT.SNK.14 Valid Use of GoodCRC on Power up")]
        TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup,

        #endregion TEST.PD.PROT.SNK SINK
        STOP_PD_MER_4_4_1,
        /// <summary>
        /// Value 549, one above STOP_PD_MER_4_4_1 at 548. Its members are 550 to 557, and the
        /// closing marker is 558.
        /// </summary>
        START_PD_MER_4_4_2,
        #region TEST.PD.PROT.SNK3 Sink3
        [Description("TEST.PD.PROT.SNK3.1 Get_Source_Cap_Extended")]
        TEST_PD_PROT_SNK3_1_Get_Source_Cap_Extended,
        [Description("TEST.PD.PROT.SNK3.2 Alert Response Source Input Change")]
        TEST_PD_PROT_SNK3_2_Alert_Response_Source_Input_Change,
        [Description("TEST.PD.PROT.SNK3.3 Alert Response Battery Status Change")]
        TEST_PD_PROT_SNK3_3_Alert_Response_Battery_Status_Change,
        [Description("TEST.PD.PROT.SNK3.4 Soft_Reset Sent Regardless of Rp Value")]
        TEST_PD_PROT_SNK3_4_Soft_Reset_Sent_Regardless_of_Rp_Value,
        [Description("TEST.PD.PROT.SNK3.5 Sink PPS Normal Operation")]
        TEST_PD_PROT_SNK3_5_Sink_PPS_Normal_Operation,
        [Description("TEST.PD.PROT.SNK3.6 Revision Number Test")]
        TEST_PD_PROT_SNK3_6_Revision_Number_Test,
        [Description("TEST.PD.PROT.SNK3.7 GoodCRC Specification Revision Compatibility")]
        TEST_PD_PROT_SNK3_7_GoodCRC_Specification_Revision_Compatibility,
        [Description("TEST.PD.PROT.SNK3.8 GotoMin Message")]
        TEST_PD_PROT_SNK_3_8_GotoMin_Message,
        
        #endregion TEST.PD.PROT.SNK3 SINK3
        STOP_PD_MER_4_4_2,

        /// <summary>
        /// Sub-range 559 to 567, members 560 to 566.
        /// </summary>
        START_PD_MER_4_6_1,
        #region TEST.PD.VDM.SNK UFP
        [Description("TEST.PD.VDM.SNK.1 Discovery Process and Enter Mode")]
        TEST_PD_VDM_SNK_1_Discovery_Process_and_Enter_Mode,
        [Description("TEST.PD.VDM.SNK.2 Exit Mode without Entering")]
        TEST_PD_VDM_SNK_2_Exit_Mode_without_Entering,
        [Description("TEST.PD.VDM.SNK.3 Interruption by PD Message")]
        TEST_PD_VDM_SNK_3_Interruption_by_PD_Message,
        [Description("TEST.PD.VDM.SNK.4 Interruption by VDM Message")]
        TEST_PD_VDM_SNK_4_Interruption_by_VDM_Message,
        [Description("TEST.PD.VDM.SNK.5 DR Swap in Modal Operation")]
        TEST_PD_VDM_SNK_5_DR_Swap_in_Modal_Operation,
        [Description("TEST.PD.VDM.SNK.6 Structured VDM Revision Number Test")]
        TEST_PD_VDM_SNK_6_Structured_VDM_Revision_Number_Test,
        [Description("TEST.PD.VDM.SNK.7 Unrecognized VID in Unstructured VDM")]
        TEST_PD_VDM_SNK_7_Unrecognized_VID_in_Unstructured_VDM,
        #endregion TEST.PD.VDM.SNK UFP
        STOP_PD_MER_4_6_1,

        /// <summary>
        /// Sub-range 568 to 570, with one member, 569. It is declared before the 4_5_1 markers, so
        /// it holds lower numbers than they do: sub-range values follow declaration order, not the
        /// numbers in the marker names.
        /// </summary>
        START_PD_MER_4_7_1,
        #region TEST.PD.VDM.CBL CABLE
        [Description("TEST.PD.VDM.CBL.1 Discovery Process and Enter Mode")]
        TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode,
        #endregion TEST.PD.VDM.CBL CABLE
        STOP_PD_MER_4_7_1,

        /// <summary>
        /// Sub-range 571 to 574, members 572 and 573. These are above the 4_7_1 values even though
        /// this marker's name number is lower.
        /// </summary>
        START_PD_MER_4_5_1,
        #region TEST.PD.VDM.SRC DFP
        [Description("TEST.PD.VDM.SRC.1 Discovery Process and Enter Mode")]
        TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode,
        [Description("TEST.PD.VDM.SRC.2 Invalid Fields – Discover Identity")]
        TEST_PD_VDM_SRC_2_Invalid_Fields_Discover_Identity,
        #endregion TEST.PD.VDM.SRC DFP
        STOP_PD_MER_4_5_1,

        /// <summary>
        /// Sub-range 575 to 577, with one member, 576.
        /// </summary>
        START_PD_MER_4_7_2,
        #region TEST.PD.VDM.CBL3 Cable3
        [Description("TEST.PD.VDM.CBL3.1 Revision Number Test")]
        TEST_PD_VDM_CBL_3_1_Revision_Number_Test,
        #endregion TEST.PD.VDM.CBL3 CABLE3
        STOP_PD_MER_4_7_2,

        /// <summary>
        /// Sub-range 578 to 584, members 579 to 583.
        /// </summary>
        START_PD_MER_5_1_1,
        #region TEST.PD.PS.SRC
        [Description("TEST.PD.PS.SRC.1 Multiple Request Messages")]
        TEST_PD_PS_SRC_1_Multiple_Request_Messages,
        [Description("TEST.PD.PS.SRC.2 PDO Transition")]
        TEST_PD_PS_SRC_2_PDO_Transition,
        [Description("TEST.PD.PS.SRC.3 Initial Source PDO Transition Post PR Swap")]
        TEST_PD_PS_SRC_3_Initial_Source_PDO_Transition_Post_PR_Swap,
        [Description("TEST.PD.PS.SRC.4 Source Behavior with Capability Mismatch Bit")]
        TEST_PD_PS_SRC_4_Source_Behavior_with_Capability_Mismatch_Bit,
        [Description("TEST.PD.PS.SRC.5 Source Hard Reset Test")]
        TEST_PD_PS_SRC_5_Source_Hard_Reset_Test,
        #endregion TEST.PD.PS.SRC
        STOP_PD_MER_5_1_1,

        /// <summary>
        /// Sub-range 585 to 589, members 586 to 588.
        /// </summary>
        START_PD_MER_5_2_1,
        #region TEST.PD.PS.SNK
        [Description("TEST.PD.PS.SNK.1 PDO Transition")]
        TEST_PD_PS_SNK_1_PDO_Transition,
        [Description("TEST.PD.PS.SNK.2 Initial Sink PDO Transition")]
        TEST_PD_PS_SNK_2_Initial_Sink_PDO_Transition,
        [Description("TEST.PD.PS.SNK.3 Multiple Request Load Test Post PR Swap")]
        TEST_PD_PS_SNK_3_Multiple_Request_Load_Test_Post_PRSwap,
        #endregion TEST.PD.PS.SNK
        STOP_PD_MER_5_2_1,
        
        /// <summary>
        /// Value 590. With STOP_EPR_SRC at 605 it encloses fourteen members, 591 to 604.
        /// EPR_Compliance_Test_Start and EPR_Compliance_Test_End, after OTHERS, are the plain
        /// numbers 901 and 900 and do not equal these markers.
        /// </summary>
        START_EPR_SRC,
        #region TEST.PD.EPR.SRC
        [Description("TEST.PD.EPR.SRC3.1 EPR Entry Process - UUT as VCONN Source")]
        TEST_PD_EPR_SRC3_1_EPR_Entry_Process_UUT_as_VCONN_Source,
        [Description("TEST.PD.EPR.SRC3.2 EPR Entry Process - Tester as VCONN Source")]
        TEST_PD_EPR_SRC3_2_EPR_Entry_Process_Tester_as_VCONN_Source,
        [Description("TEST.PD.EPR.SRC3.3 EPR Entry failed - EPR Mode Capable bit not set in RDO")]
        TEST_PD_EPR_SRC3_3_EPR_Entry_failed_EPR_Mode_Capable_bit_not_set_in_RDO,
        [Description("TEST.PD.EPR.SRC3.4 EPR Entry failed – Tester as VCONN source")]
        TEST_PD_EPR_SRC3_4_EPR_Entry_failed_Tester_as_VCONN_source,
        [Description("TEST.PD.EPR.SRC3.5 EPR Entry Failed - EPR_Mode(Reserved) message")]
        TEST_PD_EPR_SRC3_5_EPR_Entry_Failed_EPR_Mode_Reserved_message,
        [Description("TEST.PD.EPR.SRC3.6 EPR Entry Failed - Cable not EPR capable ")]
        TEST_PD_EPR_SRC3_6_EPR_Entry_Failed_Cable_not_EPR_capable,
        [Description("TEST.PD.EPR.SRC3.7 EPR Entry Failed - Interrupted by EPR_Get_Sink_Cap message")]
        TEST_PD_EPR_SRC3_7_EPR_Entry_Failed_Interrupted_by_EPR_Get_Sink_Cap_message,
        [Description("TEST.PD.EPR.SRC3.8 EPR mode - Request message response")]
        TEST_PD_EPR_SRC3_8_EPR_mode_Request_message_response,
        [Description("TEST.PD.EPR.SRC3.9 EPR mode - EPR_Get_Source_Cap message")]
        TEST_PD_EPR_SRC3_9_EPR_mode_EPR_Get_Source_Cap_message,
        [Description("TEST.PD.EPR.SRC3.10 SPR mode - EPR_Get_Source_Cap message")]
        TEST_PD_EPR_SRC3_10_SPR_mode_EPR_Get_Source_Cap_message,
        [Description("TEST.PD.EPR.SRC3.11 EPR Mode Exit by EPR_Mode_Exit message")]
        TEST_PD_EPR_SRC3_11_EPR_Mode_Exit_by_EPR_Mode_Exit_message,
        [Description("TEST.PD.EPR.SRC3.12 EPR mode - Get_Source_Cap message and Request message response")]
        TEST_PD_EPR_SRC3_12_EPR_mode_Get_Source_Cap_message_and_Request_message_response,
        [Description("TEST.PD.EPR.SRC3.13 EPR mode - tSourceEPRKeepAlive Timeout")]
        TEST_PD_EPR_SRC3_13_EPR_mode_tSourceEPRKeepAlive_Timeout,
        [Description("TEST.PD.EPR.SRC3.14 EPR mode - EPR_Request with Incorrect copy of PDO")]
        TEST_PD_EPR_SRC3_14_EPR_mode_EPR_Request_with_Incorrect_Copy_of_PDO,
        #endregion TEST.PD.EPR.SRC
        STOP_EPR_SRC,
                /// <summary>
                /// Value 606. Its members are 607 to 616, and STOP_EPR_SNK is 617.
                /// </summary>
                START_EPR_SNK,
        #region TEST.PD.EPR.SNK
        [Description("TEST.PD.EPR.SNK3.1 EPR Entry Process - Success")]
        TEST_PD_EPR_SNK3_1_EPR_Entry_Process_Success,
        [Description("TEST.PD.EPR.SNK3.2 EPR Entry Fail tEnterEPR Timer Timeout")]
        TEST_PD_EPR_SNK3_2_EPR_Entry_Fail_tEnterEPR_Timer_Timeout,
        [Description("TEST.PD.EPR.SNK3.3 EPR Fail by EPR Enter Failed Message")]
        TEST_PD_EPR_SNK3_3_EPR_Fail_by_EPR_Enter_Failed_Message,
        [Description("TEST.PD.EPR.SNK3.4 EPR Entry Fail tFirstSourceCap Timer Timeout")]
        TEST_PD_EPR_SNK3_4_EPR_Entry_Fail_tFirstSourceCap_Timer_Timeout,
        [Description("TEST.PD.EPR.SNK3.5 EPR Exit by Incorrect EPR Source Cap")]
        TEST_PD_EPR_SNK3_5_EPR_Exit_by_Incorrect_EPR_Source_Cap,
        [Description("TEST.PD.EPR.SNK3.6 EPR Exit by EPR Exit Message")]
        TEST_PD_EPR_SNK3_6_EPR_Exit_by_EPR_Exit_Message,
        [Description("TEST.PD.EPR.SNK3.7 EPR Fail by Wait Message")]
        TEST_PD_EPR_SNK3_7_EPR_Fail_by_Wait_Message,
        [Description("TEST.PD.EPR.SNK3.8 EPR Exit by Source Cap Message")]
        TEST_PD_EPR_SNK3_8_EPR_Exit_by_Source_Cap_Message,
        [Description("TEST.PD.EPR.SNK3.9 EPR Entry failed due to SourceCap")]
        TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap,
        [Description("TEST.PD.EPR.SNK3.10 EPR Exit fail due to SinkWaitCapTimer timeout")]
        TEST_PD_EPR_SNK3_10_EPR_Exit_fail_due_to_SinkWaitCapTimer_timeout,
        #endregion TEST.PD.EPR.SNK
        STOP_EPR_SNK,


        /// <summary>
        /// Value 618. Its members are 619 and 620, and the closing marker is 621.
        /// </summary>
        START_EPR_POWER_SRC,
        #region TEST.PD.PS.EPR.SRC
        [Description("TEST.PD.PS.EPR.SRC3.1 Multiple EPR Request Load Test")]
        TEST_PD_PS_EPR_SRC3_1_Multiple_EPR_Request_Load_Test,
        [Description("TEST.PD.PS.EPR.SRC3.2 PDO Transitions in EPR Mode")]
        TEST_PD_PS_EPR_SRC3_2_PDO_Transitions_in_EPR_Mode,
        #endregion
        STOP_EPR_POWER_SRC,

        /// <summary>
        /// Sub-range 622 to 629, members 623 to 628.
        /// </summary>
        START_PD_MER_8_1_1,
        #region TEST.PD.FRS.SRC
        [Description("TEST.PD.FRS.SRC3.1 Normal Conditions")]
        TEST_PD_FRS_SRC3_1_Normal_Conditions,
        [Description("TEST.PD.FRS.SRC3.2 Provider Only Checks")]
        TEST_PD_FRS_SRC3_2_Provider_Only_Checks,
        [Description("TEST.PD.FRS.SRC3.3 GoodCRC Not Sent In Response To Accept")]
        TEST_PD_FRS_SRC3_3_GoodCRC_Not_Sent_In_Response_To_Accept,
        [Description("TEST.PD.FRS.SRC3.4 GoodCRC Not Sent In Response To PS_RDY")]
        TEST_PD_FRS_SRC3_4_GoodCRC_Not_Sent_In_Response_To_PS_RDY,
        [Description("TEST.PD.FRS.SRC3.5 PSSourceOnTimer Deadline")]
        TEST_PD_FRS_SRC3_5_PSSourceOnTimer_Deadline,
        [Description("TEST.PD.FRS.SRC3.6 PSSourceOnTimer Timeout")]
        TEST_PD_FRS_SRC3_6_PSSourceOnTimer_Timeout,
        #endregion TEST_PD_FRS Merged Test Case
        STOP_PD_MER_8_1_1,

        /// <summary>
        /// Sub-range 630 to 638, members 631 to 637.
        /// </summary>
        START_PD_MER_8_2_1,
        #region TEST.PD.FRS.SNK
        [Description("TEST.PD.FRS.SNK3.1 Normal Conditions")]
        TEST_PD_FRS_SNK3_1_Normal_Conditions,
        [Description("TEST.PD.FRS.SNK3.2 Normal Conditions, Consumer Only")]
        TEST_PD_FRS_SNK3_2_Normal_Conditions_Consumer_Only,
        [Description("TEST.PD.FRS.SNK3.3 FR_Swap Not Sent")]
        TEST_PD_FRS_SNK3_3_FR_Swap_Not_Sent,
        [Description("TEST.PD.FRS.SNK3.4 SendResponseTimer Timeout")]
        TEST_PD_FRS_SNK3_4_SendResponseTimer_Timeout,
        [Description("TEST.PD.FRS.SNK3.5 PSSourceOffTimer Deadline")]
        TEST_PD_FRS_SNK3_5_PSSourceOffTimer_Deadline,
        [Description("TEST.PD.FRS.SNK3.6 PSSourceOffTimer Timeout")]
        TEST_PD_FRS_SNK3_6_PSSourceOffTimer_Timeout,
        [Description("TEST.PD.FRS.SNK3.7 PS_RDY Not Sent")]
        TEST_PD_FRS_SNK3_7_PS_RDY_Not_Sent,
        #endregion TEST_PD_FRS Merged Test Case

        STOP_PD_MER_8_2_1,
        /// <summary>
        /// Sub-range 639 to 647, members 640 to 646.
        /// </summary>
        START_PD_MER_9_1_1,
        #region Test PD USB4 DRST
        [Description("TEST.PD.USB4.DRST.1 –Data_Reset command response of UFP UUT")]
        TEST_PD_USB4_DRST_1_Data_Reset_command_response_of_UFP_UUT,
        [Description("TEST.PD.USB4.DRST.2 –Data_Reset command response of UFP UUT, Invalid Sequence")]
        TEST_PD_USB4_DRST_2_Data_Reset_command_response_of_UFP_UUT_Invalid_Sequence,
        [Description("TEST.PD.USB4.DRST.3 –Data_Reset command response of UFP UUT Sourcing Vconn")]
        TEST_PD_USB4_DRST_3_Data_Reset_command_response_of_UFP_UUT_Sourcing_Vconn,
        [Description("TEST.PD.USB4.DRST.4 –DataReset command response of UFP UUT Sourcing Vconn – Invalid Sequence")]
        TEST_PD_USB4_DRST_4_DataReset_command_response_of_UFP_UUT_Sourcing_Vconn_Invalid_Sequence,
        [Description("TEST.PD.USB4.DRST.5 –Data_Reset command response of DFP UUT Sourcing Vconn")]
        TEST_PD_USB4_DRST_5_Data_Reset_command_response_of_DFP_UUT_Sourcing_Vconn,
        [Description("TEST.PD.USB4.DRST.6 –Data_Reset command response of DFP UUT, UFP Sourcing Vconn")]
        TEST_PD_USB4_DRST_6_Data_Reset_command_response_of_DFP_UUT_UFP_Sourcing_Vconn,
        [Description("TEST.PD.USB4.DRST.7 –Data_reset command response of DFP UUT, UFP Sourcing Vconn- VCONNDischargeTimer expiry check")]
        TEST_PD_USB4_DRST_7_Data_reset_command_response_of_DFP_UUT_UFP_Sourcing_Vconn_VCONNDischargeTimer_expiry_check,
        #endregion Test PD USB4 DRST
        STOP_PD_MER_9_1_1,
        /// <summary>
        /// Sub-range 648 to 654, members 649 to 653.
        /// </summary>
        START_PD_MER_9_2_1,
        #region Test PD USB4 EUSB

        [Description("TEST.PD.USB4.EUSB.1 – Enter_USB Message response of UFP UUT-Valid Mode")]
        TEST_PD_USB4_EUSB_1_Enter_USB_Message_response_of_UFP_UUT_Valid_Mode,
        [Description("TEST.PD.USB4.EUSB.2 – Enter_USB Message response of UFP UUT-Invalid Mode")]
        TEST_PD_USB4_EUSB_2_Enter_USB_Message_response_of_UFP_UUT_Invalid_Mode,
        [Description("TEST.PD.USB4.EUSB.3 – Enter_USB Flow-USB4 DFP Connected to USB4 UFP using an Active Cable")]
        TEST_PD_USB4_EUSB_3_Enter_USB_Flow_USB4_DFP_Connected_to_USB4_UFP_using_an_Active_Cable,
        [Description("TEST.PD.USB4.EUSB.4 – DR_Swap after Entering USB4 Mode entry")]
        TEST_PD_USB4_EUSB_4_DR_Swap_after_Entering_USB4_Mode_entry,
        [Description("TEST.PD.USB4.EUSB.5 – tEnterUSBWait check for USB4 DFP")]
        TEST_PD_USB4_EUSB_5_tEnterUSBWait_check_for_USB4_DFP,


        #endregion Test PD USB4 EUSB
        STOP_PD_MER_9_2_1,
        /// <summary>
        /// Sub-range 655 to 658, members 656 and 657.
        /// </summary>
        START_PD_MER_9_3_1,
        #region Test PD USB4 CBL
        [Description("TEST.PD.USB4.CBL.1 – Enter_USB Message response of cable UUT-Valid Mode")]
        TEST_PD_USB4_CBL_1_Enter_USB_Message_response_of_cable_UUT_Valid_Mode,
        [Description("TEST.PD.USB4.CBL.2 – Enter_USB Message response of Cable UUT-Invalid Mode")]
        TEST_PD_USB4_CBL_2_Enter_USB_Message_response_of_Cable_UUT_Invalid_Mode,

        #endregion Test PD USB4 CBL
        STOP_PD_MER_9_3_1,
        /// <summary>
        /// Value 659, also named E0_6290_CR1_EPR_CFET_Ch2_RDO_BattRqstRqstSource. It closes the
        /// outer range directly after the last inner marker at 658.
        /// </summary>
        STOP_PD_MERGED,

        #region COMMON
        /// <summary>
        /// Values 660 and 661, outside every marker range. COMMON_CHECK_PD3_3, COMMON_CHK_S2_2_0
        /// and COMMON_PROC_S2_3_0, after OTHERS, are separate values, 769 to 771.
        /// </summary>
        [Description("Common Checks")]
        CommonCheck,
        [Description("Common Procedures")]
        CommonProcedure,
        #endregion

        #region CBC
        /// <summary>
        /// Value 662, also named Eturn_Over_VC_PD2_Self_01_1_SU. Members 663 to 675 follow, and
        /// STOP_CB is 676.
        /// </summary>
        START_CB,
        /// <summary>
        /// Value 663. CBC_ and CB_ prefixes alternate through this group while all of them sit
        /// inside the same marker range, so a prefix test would split members that the markers keep
        /// together.
        /// </summary>
        [Description("CBC.TID.1 INFO_VDM")]
        CBC_TID_1_Power_Adapter_Identification,
        [Description("CBC.TID.2 INFO_INSCOPE")]
        CBC_TID_2_Power_Capability_Single_Port,
        [Description("CBC.TID.3 Power Capability - Multi Port")]
        CB_TID_3_Power_Capability_Multi_Port,
        [Description("CBC.TID.4 Pullup Resistance Test")]
        CB_TID_4_Pullup_Resistance,
        [Description("CBC.TID.5 USB PD Revision Check")]
        CBC_TID_5_USB_PD_Revision_Check,
        [Description("CBC.TID.6 PD2 VDM Originator")]
        CBC_TID_6_PD2_VDM_Originator,
        [Description("CBC.TID.7 Firmware Update")]
        CBC_TID_7_Firmware_Update,
        [Description("CBC.TID.8 Legacy")]
        CBC_TID_8_Legacy,
        /// <summary>
        /// Value 671, the lower bound named in the comment on CB_TID_9_Prohibited_Slew_Rate. From
        /// here to STOP_CB the run covers five members, 671 to 675, with the marker itself at 676.
        /// </summary>
        [Description("CBC.TID.9 Off Mode")]
        CB_TID_9_Off_Mode,
        [Description("CBC.TID.10 Over Temperature Protection")]
        CB_TID_10_Over_Temperature_Protection,
        [Description("CBC.TID.11 Over Current Protection")]
        CB_TID_11_Over_Current_Protection,
        [Description("CBC.TID.12 Source Power Advertisement Consistency")]
        CB_TID_12_Source_Power_Consistency,
        [Description("CBC.TID.13 Proprietary Implementation Test")]
        CBC_TID_13_Proprietary_Implementation_Test,
        /// <summary>
        /// Value 676, with two further names: E_Turn_OverVC_PD2_Self_01_5_SU and
        /// CB_TID_9_Prohibited_Slew_Rate. A member added before this line lands inside the CB range
        /// and inside the run that starts at 671.
        /// </summary>
        STOP_CB,
        /// <summary>
        /// Value 677. It is declared after the closing marker, so it lies outside the range whose
        /// numbering it otherwise continues.
        /// </summary>
        [Description("CBC.TID.14 FR_Swap Capability Field Check")]
        CB_TID_14_FR_Swap_Capability_Field_Check,
        #endregion




        /// <summary>
        /// Value 678, also named ACC_EMCA_Default_Test_Vconn_On. Five members, 679 to 683, follow,
        /// and STOP_BC_1_2 is 684.
        /// </summary>
        START_BC_1_2,
        #region QC BC SNK


        /// <summary>
        /// Value 679. QC_BC_SNK_1_Initial_Power_up_Test, after OTHERS, is a second name that
        /// differs from this one only in letter case. Enum.Parse with ignoreCase set may match
        /// either, but both give 679. QC_BC_SNK_1_Retest_with_Qc_Source is a separate 1035.
        /// </summary>
        [Description("QC.BC.SNK.1 Initial Power-up Test - Weak Battery ")]
        QC_BC_Snk_1_Initial_Power_Up_Test,
        [Description("QC.BC.SNK.2 DCP Detection Test - Weak Battery ")]
        QC_BC_Snk_2_Dcp_Detection_Test,
        [Description("QC.BC.SNK.3 CDP Detection Test - Weak Battery ")]
        QC_BC_SNK_3_Cdp_Detection_Test,
        [Description("QC.BC.SNK.4 SDP Detection Test - Weak Battery ")]
        QC_BC_Snk_4_Sdp_Detection_Test,
        [Description("QC.BC.SNK.5 QC Negotiation Test - Weak Battery ")]
        QC_BC_Snk_5_Qc_Negotiation_Test,
        #endregion QC BC SNK
        /// <summary>
        /// Value 684, also named ACC_EMCA_Default_Test_Vconn_Off.
        /// </summary>
        STOP_BC_1_2,


        /// <summary>
        /// This marker is 685 and its closing marker is 691; the five members between them are 686
        /// to 690. Each marker has two more names after OTHERS, among them SNK_PDP_33W_MAX on 685
        /// and SNK_PDP_65W_MIN on 691. Their siblings SNK_PDP_15W_MIN and SNK_PDP_20W_MIN are the
        /// plain values 1104 and 1105.
        /// </summary>
        START_MFi,
        #region "TD_4_9_*"
        #region "SOURCE"
        [Description("Custom.OEM.TD.4.9.1 Voltage drop between transition test")]
        MFi_TD_4_9_1_Voltage_Drop_Between_Transition_Test,
        [Description("Custom.OEM.TD.4.9.2 OCP and OVP Test")]
        MFi_TD_4_9_2_OCP_and_OVP_Test,
        [Description("Custom.OEM.TD.4.9.3 USB Type C Current Advertisement Test Custom OEM")]
        MFi_TD_4_9_3_USB_Type_C_Current_Advertisement_Test_MFi,
        /// <summary>
        /// Value 689. MFI_4_9_4_DCP_Handshaking_Test, after OTHERS, holds 932 and does not equal
        /// it.
        /// </summary>
        [Description("Custom.OEM.TD.4.9.4 DCP Handshaking test")]
        MFi_TD_4_9_4_DCP_Handshaking_Test,
        [Description("Custom.OEM.TD.4.9.5 Custom OEM Charger VIF Check")]
        MFi_TD_4_9_5_Charger_VIF_Check,
        #endregion
        #endregion
        STOP_MFi,

        /// <summary>
        /// This marker is 692 and its closing marker is 703, enclosing ten members, 693 to 702,
        /// none of which has a second name.
        /// </summary>
        START_QC3Plus,
        #region QC3Pluse
        [Description("QC3Plus.TD.1.QC3+ Detection Test")]
        QC3Plus_TD_1_QC3Plus_Detection_Test,
        [Description("QC3Plus.TD.2.20mV Step Size Test")]
        QC3Plus_TD_2_20mV_Step_Size_Test,
        [Description("QC3Plus.TD.3.Unsuccessful QC3+ Negotiation Test")]
        QC3Plus_TD_3_Unsuccessful_QC3Plus_Negotiation_Test,
        [Description("QC3Plus.TD.4.Twait Test")]
        QC3Plus_TD_4_Twait_Test,
        [Description("QC3Plus.TD.5.TAdetection_TA Test")]
        QC3Plus_TD_5_TAdetection_TA_Test,
        [Description("QC3Plus.TD.6.TACAP_TA Test")]
        QC3Plus_TD_6_TACAP_TA_Test,
        [Description("QC3Plus.TD.7.Ttransition Test")]
        QC3Plus_TD_7_Ttransition_Test,
        [Description("QC3Plus.TD.8.Incorrect pulse during Testing TACAP_TA Test")]
        QC3Plus_TD_8_Incorrect_pulse_during_Testing_TACAP_TA_Test,
        [Description("QC3Plus.TD.9.Incorrect pulses during Testing TAdetection_TA Test")]
        QC3Plus_TD_9_Incorrect_pulses_during_Testing_TAdetection_TA_Test,
        [Description("QC3Plus.TD.10.Power Capability Test")]
        QC3Plus_TD_10_Power_Capability_Test,
        #endregion QC3Pluse
        STOP_QC3Plus,


        #region NON Compliant
        /// <summary>
        /// Values 704 to 706, outside every range. DP_Aux_R, after OTHERS, is 797, not this
        /// DP_Aux_Read at 705.
        /// </summary>
        [Description("Fetching Device Capability")]
        READ_DEVICE_CAPABILITIES,
        [Description("DP Aux Sniffer")]
        DP_Aux_Read,
        [Description("IR Drop Calibration")]
        IR_Drop_Calibration,
        #endregion NON Compliant

        #region IEC
        /// <summary>
        /// Value 707, also named IEC_TSI_EUT_035. Eight members, 708 to 715, follow, and STOP_IEC
        /// is 716.
        /// </summary>
        START_IEC,
        /// <summary>
        /// Value 708 has two more names: Message_Corruption and
        /// USB_PD_4p0_IEC_SourcePdo_Validation. Message_Corruption_LowerBitsRead is a separate 934.
        /// </summary>
        [Description("1.Message corruption")]
        IEC_Test_1_Message_corruption,
        [Description("2.Unintended repetition of a message")]
        IEC_Test_2_Unintended_repetition_of_a_message,
        [Description("3.Incorrect message sequence")]
        IEC_Test_3_Incorrect_message_sequence,
        [Description("4.Message loss")]
        IEC_Test_4_Message_loss,
        [Description("5.Unacceptable delay of message")]
        IEC_Test_5_Unacceptable_delay_of_message,
        [Description("6.Message insertion")]
        IEC_Test_6_Message_insertion,
        [Description("7.Message masquerade")]
        IEC_Test_7_Message_masquerade,
        /// <summary>
        /// Value 715, also named Incorrect_Address and USB_PD_4p0_IEC_Epr_AvsDiscoveryTest_Sink.
        /// Values 709 to 714 have one second name each, such as Message_Loss for 711.
        /// </summary>
        [Description("8.Incorrect address")]
        IEC_Test_8_Incorrect_address,
        /// <summary>
        /// Value 716, also named IEC_TSI_EUT_045.
        /// </summary>
        STOP_IEC,
        #endregion

        /// <summary>
        /// Value 717. Eight members, 718 to 725, follow, and STOP_Controller_SelfTest is 726.
        /// Controller_Self_Test_CCN_Enable and Controller_Self_Test_PDC_Check, after OTHERS, hold
        /// 791 and 792 and fall outside this range.
        /// </summary>
        START_Controller_SelfTest,
        #region Functional Test
        [Description("Vbus Voltage Check - Minimum Level")]
        IEC_Self_Test_Vbus_Voltage_Check_Minimum_Level,
        [Description("Vbus Voltage Check - Maximum Level")]
        IEC_Self_Test_Vbus_Voltage_Check_Maximum_Level,

        [Description("Vbus Current Check - Minimum Level")]
        IEC_Self_Test_Vbus_Current_Check_Minimum_Level,
        [Description("Vbus Current Check - Maximum Level")]
        IEC_Self_Test_Vbus_Current_Check_Maximum_Level,

        [Description("Vconn Voltage Check - Minimum Level")]
        IEC_Self_Test_Vconn_Voltage_Check_Minimum_Level,
        [Description("Vconn Voltage Check - Maximum Level")]
        IEC_Self_Test_Vconn_Voltage_Check_Maximum_Level,

        [Description("Vconn Current Check - Minimum Level")]
        IEC_Self_Test_Vconn_Current_Check_Minimum_Level,
        [Description("Vconn Current Check - Maximum Level")]
        IEC_Self_Test_Vconn_Current_Check_Maximum_Level,
        #endregion Function Test
        STOP_Controller_SelfTest,
        /// <summary>
        /// Value 727, outside any range. Prep_Procedure is a second name that differs only in
        /// letter case, while TEST_PREP_PROCEDURE is a separate 1330.
        /// </summary>
        PREP_PROCEDURE,
      



        /// <summary>
        /// Value 728, the last implicitly numbered member. Enum.IsDefined reports false for 729 and
        /// 730, since no name holds them. The first fixed number below is 731, so inserting three
        /// members anywhere above would push OTHERS to 731 and make it equal to AMSCheck. The
        /// compiler accepts duplicate enum values, so nothing would flag that.
        /// </summary>
        OTHERS,
        // Names the callers use: aliases of the members above, and new members.
        ACC_EMCA_Default_Test_Vconn_Off = STOP_BC_1_2,
        /// <summary>
        /// This names a marker rather than a test case: 678 equals START_BC_1_2. A range test with
        /// exclusive bounds therefore leaves this name out, just as it leaves out the marker.
        /// </summary>
        ACC_EMCA_Default_Test_Vconn_On = START_BC_1_2,
        /// <summary>
        /// Fixed numbers start here at 731. They do not move when members are inserted above
        /// OTHERS, whereas names that point at earlier members move with their targets.
        /// </summary>
        AMSCheck = 731,
        AMS_Valid_DataPresent = 732,
        ActiveAMSCheck = 733,
        After_Hub_Reset_New_PD_Message_SOP_Double_Prime = 734,
        After_Hub_Reset_New_PD_Message_SOP_Prime = 735,
        Alert_UFP_OCP_Valid = 736,
        Alert_UFP_OTP_Valid = 737,
        Apple_built_in_test = 738,
        AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR2 = 739,
        AtHighVconnCableSHOULDNOTsupportPRSwap_PDSpecR3 = 740,
        AtLowVconnCableMustNOTChangetheVCONN_PDSpecR3 = 741,
        AtLowVconnCableSHOULDNOTsupportPRSwap_PDSpecR2 = 742,
        AtLowVconnCableSHOULDNOTsupportPRSwap_PDSpecR3 = 743,
        /// <summary>
        /// Values 744 and 745.
        /// </summary>
        BC_115 = 744,
        BC_11B = 745,
        /// <summary>
        /// These six equal 18, 16, 15, 17, 14 and 13 in turn, the PHY members of the source region.
        /// Declaring them in alphabetical order does not change their values.
        /// </summary>
        BMC_PHY_MSG = TDA_2_1_3_2_BMC_PHY_MSG,
        BMC_PHY_RX_BUSIDL = TDA_2_1_2_1_BMC_PHY_RX_BUSIDL,
        BMC_PHY_RX_INT_REJ = TDA_2_1_2_2_BMC_PHY_RX_INT_REJ,
        BMC_PHY_TERM = TDA_2_1_3_1_BMC_PHY_TERM,
        BMC_PHY_TX_BIT = TDA_2_1_1_2_BMC_PHY_TX_BIT,
        BMC_PHY_TX_EYE = TDA_2_1_1_1_BMC_PHY_TX_EYE,
        /// <summary>
        /// Value 752. Good_CRC_Requirement further down is 920, and PD3_Bad_CRC is 972: three
        /// unrelated values.
        /// </summary>
        Bad_CRC_Requirement = 752,
        CABLE_PHY_RX_BUSIDL = TDA_1_1_2_1_1_CABLE_PHY_RX_BUSIDL,
        /// <summary>
        /// These eight equal 98 to 105 in order, the CBL3 cases.
        /// </summary>
        CBL3_E1_Receiving_Chunked_Extended_Message = TD_PD_CBL3_E1_Receiving_Chunked_Extended_Message,
        CBL3_E2_ChunkSenderResponseTimer_Timeout = TD_PD_CBL3_E2_ChunkSenderResponseTimer_Timeout,
        CBL3_E3_Manufacturer_Info_Fields_Checks = TD_PD_CBL3_E3_Manufacturer_Info_Fields_Checks,
        CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target = TD_PD_CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target,
        CBL3_E5_Unrecognized_Message_Received = TD_PD_CBL3_E5_Unrecognized_Message_Received,
        CBL3_E6_Not_Saving_Specification_Revision = TD_PD_CBL3_E6_Not_Saving_Specification_Revision,
        CBL3_E7_Status_Sent_Timely = TD_PD_CBL3_E7_Status_Sent_Timely,
        CBL3_E8_Status_Field_Checks = TD_PD_CBL3_E8_Status_Field_Checks,
        /// <summary>
        /// Values 762 and 763.
        /// </summary>
        CBL_BIST_CARRIER_MODE = 762,
        CBL_BIST_CARRIER_MODE_EYE_OPENING = 763,
        CF_USBPDRev3_AMS_Testing_EMI_For_Non_PD_Device = 764,
        CF_USBPDRev3_VDMFlow_DFP_Cable_Disc_Id_001 = 765,
        CF_USBPDRev3_VDMFlow_Minimum_Power_Standby_001 = 766,
        CF_USBPDRev3_VDMFlow_UFP_Cable_Disc_Id_001 = 767,
        CF_USBPDRev3_VDMFlow_UFP_Minimum_Power_Standby_001 = 768,
        /// <summary>
        /// Values 769 to 771, distinct from CommonCheck (660) and CommonProcedure (661).
        /// </summary>
        COMMON_CHECK_PD3_3 = 769,
        COMMON_CHK_S2_2_0 = 770,
        COMMON_PROC_S2_3_0 = 771,
        CV_TOOL_CABLE_AGNOSTIC_BACK_TO_BACK_RP_RP = 772,
        CV_TOOL_CABLE_AGNOSTIC_SRC_RP = 773,
        CV_TOOL_CONNECTED_BEFORE_AFTER_GOOD_CRC = 774,
        /// <summary>
        /// Value 775. Several names here read like placeholders: CV_Tool_None (775),
        /// ComplianceTestsNone (783), INVALID (923), None (946), UNKNOWn (1622) and UnknownEnum
        /// (1687). All six are distinct and none is 0, which belongs to PHY_LAYER_TEST, so a
        /// default-initialised value matches none of them.
        /// </summary>
        CV_Tool_None = 775,
        Cable_Identify_Procedure_Variable1_After_Hard_Reset = 776,
        Cable_Identify_Procedure_Variable1_Discover_Cable_Icount_1 = 777,
        Cable_Identify_Procedure_Variable1_Discover_Cable_Icount_3 = 778,
        Cable_Identify_Procedure_Variable1_Discover_Prime_Cable_Response_Icount_1 = 779,
        Cable_Identify_Procedure_Variable1_Discover_Prime_Cable_Response_Icount_3 = 780,
        Capability_Mismatch_Test = 781,
        /// <summary>
        /// Value 390, the START_QCL marker, not a test case inside that group.
        /// </summary>
        CmdChargerStartupSrcPdo5V20MSPD2 = START_QCL,
        /// <summary>
        /// Value 783.
        /// </summary>
        ComplianceTestsNone = 783,
        Constant = 784,
        ContractNeg_Load2_NewPDO = 785,
        ContractNeg_Load2_PROTOCOL = 786,
        ContractNeg_Load3_NewPDO = 787,
        ContractNeg_Load3_PROTOCOL = 788,
        ContractNeg_Load_NewPDO_RDO1 = 789,
        ContractNeg_Load_NewPDO_RDO2 = 790,
        Controller_Self_Test_CCN_Enable = 791,
        Controller_Self_Test_PDC_Check = 792,
        /// <summary>
        /// Values 793 to 795, separate from the TC_11_* members at 386 to 388.
        /// </summary>
        DPC2TestCase_11_2_1 = 793,
        DPC2TestCase_11_2_2 = 794,
        DPC2TestCase_11_3 = 795,
        DP_AlternateMode_Display = 796,
        /// <summary>
        /// Value 797. DP_Aux_Read is 705.
        /// </summary>
        DP_Aux_R = 797,
        DP_BUILT_IN_TEST = 798,
        DP_CTS_Mode = 799,
        DP_DisplayPort_Debug_Accessory_Mode_5_1_2 = 800,
        DP_Full_NoReg_AfterPD3Ctrl_VDM_Content = 801,
        DP_Full_NoReg_After_1stRecon_Snk_MaxTime3Retries = 802,
        DP_Full_NoReg_After_1st_Recon_RSP_within_tDiscoverID_Expiration = 803,
        DP_Full_NoReg_After_PR_Recon_UFPHF_SOP1 = 804,
        DP_Full_NoReg_After_Recon_AfterDiscIDptp = 805,
        DP_Full_NoReg_After_Recon_Norsponse = 806,
        DP_Full_NoReg_After_Recon_Snk_3Retries = 807,
        DP_Full_NoReg_Before_PD_Recon_UFPHF = 808,
        DP_Full_NoReg_Before_Recon_NOMsg = 809,
        DP_Full_NoReg_SinkPinAssignment = 810,
        DP_Full_NoReg_SourcePinAssignment = 811,
        DP_Full_Reg_AfterPD2Ctrl_VDM_Content = 812,
        DP_Full_Reg_AfterPD3Ctrl_UFPReconRsp = 813,
        DP_Full_Reg_After_1stRecon_Snk_MaxTime3Retries_SOP1 = 814,
        DP_Full_Reg_After_1st_Recon_RSP_within_tDiscoverID_Expiration_SOP1 = 815,
        DP_Full_Reg_After_InitPDContrct_RecnUFPHF_SOP1 = 816,
        DP_Full_Reg_After_PD_Recon_BAAssert_SOP1 = 817,
        DP_Full_Reg_After_PD_Recon_Nsp_UFPHF_SOP1 = 818,
        DP_Full_Reg_After_PD_Recon_UFPHF = 819,
        DP_Full_Reg_After_PD_Recon_UFPHF_SOP1 = 820,
        DP_Full_Reg_After_PR_Recon_UFPHF_SOP1 = 821,
        DP_Full_Reg_After_Recon_AfterDiscIDptp_BYSOP1 = 822,
        DP_Full_Reg_After_Recon_Snk_3Retries_SOP1 = 823,
        DP_Full_Reg_Before_CablrDiscvry_Tx_DiscIDSOP1 = 824,
        DP_Full_Reg_Before_PD_Recon_NOMsg = 825,
        DP_Full_Reg_Before_PD_Recon_No_UFPHF_SOP1 = 826,
        DP_Full_Reg_Core_Sink_pin_Assignment = 827,
        DP_Full_Reg_PD2_CablDiscIdentity = 828,
        DP_Full_Reg_PD3_CablDiscIdentity = 829,
        DP_Pre_AfterDFPEnterMode_MisMatchAssert_NoResponse = 830,
        DP_Pre_AfterInitPDC_SOP_RecnUFPDD_RspWitin_tDiscvrIDExp = 831,
        DP_Pre_AfterPDR_SOP_RecnUFPDD_RspWithin_tDiscvrIDExp = 832,
        DP_Pre_AfterPD_Recon_UFP_Norsponse = 833,
        DP_Pre_AfterPR_Swap_UFPHD_VdmTimeOut = 834,
        DP_Pre_AfterRecon_SOP_3Retries = 835,
        DP_Pre_AfterRecon_SOP_AfterDiscIDptp = 836,
        DP_Pre_AfterRecon_SOP_RecnUFPDD_Norsponse = 837,
        DP_Pre_After_InitPDContract_Recon_UFPHD = 838,
        DP_Pre_After_InitPDContract_Recon_UFPHD_VdmTimeOut = 839,
        DP_Pre_After_InitPDContrct_SOP_RecnUFPDD_VdmRspTimOut = 840,
        DP_Pre_After_PR_Recon_UFPHD = 841,
        DP_Pre_After_PR_Recon_UFPHD_Norsponse = 842,
        DP_Pre_Before_CablDiscov_SOP_DiscvrID = 843,
        DP_Pre_Before_CableDiscovery_Tx_DiscoverID = 844,
        DP_Pre_Core_DFP_After_PD3Ctrl_StatusExch = 845,
        DP_Pre_Disable_DP_in_Bat_Mode = 846,
        DP_Pre_Disable_TBT_in_Bat_Mode = 847,
        DP_Pre_Disable_USBLane_Xled_2ndDFP = 848,
        DP_Pre_Disable_USBLane_Xled_3rdDFP = 849,
        DP_Pre_Response_DFP_Status_NoError = 850,
        DP_Pre_Tier1_DFP_Capabilities = 851,
        DP_Pre_Tier1_DFP_Info = 852,
        DP_QC2_3_1_Start_Request_For_New_Request_SRC = 853,
        DP_QC2_CB_C_BC_CustomtypeC_Device_EPRetry = 854,
        DP_Verify_DPAUX_Block = 855,
        DRPAssertUnchunkedGenericDataRoleSwaprejectSinkCapabilitiesRequest_PDSpecR2 = 856,
        DTM_3_3_1_Cable_Loss_Short_Circuit_Current_Limit_5A_200uS_Pass = 857,
        DataRoleSwapPRDR_Chunked_ComplianceR2 = 858,
        DataRoleSwapPRDR_UnChunked_ComplianceR2 = 859,
        /// <summary>
        /// Values 860 to 869 for the Deterministic_* names, none of which equals the TD_PD_C_E*
        /// members at 143 to 147.
        /// </summary>
        Deterministic_Cable_Ra = 860,
        Deterministic_Cable_Receiver_Impedance = 861,
        Deterministic_DFP_Attach_Detach = 862,
        Deterministic_DRP = 863,
        Deterministic_Message_Validity_CABLE_Verify_Message_ID_after_hard_reset = 864,
        Deterministic_Message_Validity_CABLE_Verify_Message_ID_new_cable_connected = 865,
        Deterministic_Message_Validity_CABLE_Verify_Message_Icount_Same_Hard_Reset = 866,
        Deterministic_Message_Validity_CABLE_Verify_Message_Icount_Same_No_PD_Transmission = 867,
        Deterministic_Message_Validity_CABLE_Verify_Message_Icount_Same_after_Hard_Reset = 868,
        Deterministic_UFP_Rp = 869,
        Drop_Short_Validation = 870,
        /// <summary>
        /// Value 314, the STOP_FTS marker.
        /// </summary>
        E0_314_Multiple_DataRole_Swap_UFP = STOP_FTS,
        /// <summary>
        /// Value 872.
        /// </summary>
        E0_3_GoodcrcCheckviaResetCheck = 872,
        /// <summary>
        /// This name and the next are 457 and 659, the outer merged markers.
        /// </summary>
        E0_6100_Contract_Negotiation = START_PD_MERGED,
        E0_6290_CR1_EPR_CFET_Ch2_RDO_BattRqstRqstSource = STOP_PD_MERGED,
        /// <summary>
        /// Values 875 to 879.
        /// </summary>
        E0_6300_100_EPRSourceRRT_SPREntry = 875,
        E0_6440_200_EPRSourceRRT_SPREntry = 876,
        E0_6450_EPR_CR1_Exit_EPR_Mode_R2_Ent = 877,
        E0_6480_EPR_CR1_Hard_reset_after_R2_Entr = 878,
        E0_94_PDEXNEG14 = 879,
        /// <summary>
        /// These nine point at markers, not test cases: 252, 355, 389, 390, 315, 351, 438, 133 and
        /// 141 in turn. Each is a range boundary, so an exclusive range test over its group leaves
        /// it out.
        /// </summary>
        E2_260_DR_SWAP = START_FTS,
        E2_600_Vendor_Defined_Messages = START_DP,
        E2_606_Object_position_test = STOP_DP,
        E3_18_Sink_HR_with_PD2DFP_PD2UFP = START_QCL,
        E4_303_Hard_Reset_Initiate_in_Attached_Source_AMS = START_QC4,
        E4_339_TC1_Hard_reset_via_PR_SWAP = STOP_QC4_IOP,
        E4_444_Vbus_Disconnect = STOP_QCL,
        E5_601__801_Scan_Code_Input = START_SPT,
        E5_609_Exit_SPT_Mode = STOP_SPT,
        /// <summary>
        /// Values 889 to 903, all fixed.
        /// </summary>
        EE_Test_Debug_Accessory_Support_DAS_Test_Mode = 889,
        EMCA_Query_For_Silicon_Revision = 890,
        EMCA_Response_Timeout = 891,
        EMCA_VDO_Entered_and_Implementation = 892,
        EMCA_VDO_Response_Time = 893,
        ENTRY_AMS_From_DFP = 894,
        ENTRY_AMS_From_UFP = 895,
        ENTRY_AMS_With_AMSRejF = 896,
        ENTRY_ProtocolError_Masking = 897,
        ENTRY_Pulse_Masking = 898,
        ENTRY_RetryCounterError_Masking = 899,
        /// <summary>
        /// Value 900; EPR_Compliance_Test_Start is 901. Unlike the START_/STOP_ markers, these
        /// enclose no members.
        /// </summary>
        EPR_Compliance_Test_End = 900,
        EPR_Compliance_Test_Start = 901,
        EPR_Protocol_4_4_0 = 902,
        EXIT_AMS_From_UFP = 903,
        /// <summary>
        /// Values 676 and 662: STOP_CB and START_CB, in that order.
        /// </summary>
        E_Turn_OverVC_PD2_Self_01_5_SU = STOP_CB,
        Eturn_Over_VC_PD2_Self_01_1_SU = START_CB,
        ExitError_Masking = 906,
        Explicit_Contract = 907,
        Extended_Message_Chunking = 908,
        Extended_Message_Chunking_With_Ignore_Response = 909,
        FRSwap_CC_Swap_Presence_Removal_AC_For_UFP = 910,
        FRSwap_CC_Swap_Presence_Removal_DC_For_UFP = 911,
        FRSwap_Extended_Vbus_Removal_AC_For_UFP = 912,
        FRSwap_Extended_Vbus_Removal_DC_For_UFP = 913,
        FRSwap_Vbus_Removal_For_UFP = 914,
        GenericDataRoleSwapSrcToSrcChunkR2 = 915,
        GenericDataRoleSwapSrcToSrcUnChunkR2 = 916,
        GetCapabilities = 917,
        GoodCRC_Response_Chip_BIST_Eye_CM2_Fixture = 918,
        GoodCRC_Response_Chip_BIST_Eye_CM2_Fixture_Prime = 919,
        Good_CRC_Requirement = 920,
        Goodcrc_Header_CRC_Preceeded_with_soft_reset__SOP_Prime = 921,
        /// <summary>
        /// Values 707 and 716, the IEC markers.
        /// </summary>
        IEC_TSI_EUT_035 = START_IEC,
        IEC_TSI_EUT_045 = STOP_IEC,
        INITIAL_CAPTURE_BU_S2_1_0 = 922,
        /// <summary>
        /// Value 923.
        /// </summary>
        INVALID = 923,
        /// <summary>
        /// Value 715, the eighth IEC case.
        /// </summary>
        Incorrect_Address = IEC_Test_8_Incorrect_address,
        Incorrect_Fields_Discover_Identity = 925,
        Incorrect_Message_Sequence = IEC_Test_3_Incorrect_message_sequence,
        Invalid_VDM_DFP_Applicability = 927,
        /// <summary>
        /// Value 440, the START_TBT marker.
        /// </summary>
        K_200_DRP = START_TBT,
        /// <summary>
        /// Values 40 to 42.
        /// </summary>
        LL3_E1_GoodCRC_Spec_Rev_compat = TD_PD_LL3_E1_GoodCRC_Specification_Revision_compatibility,
        LL3_E2_Retransmission = TD_PD_LL3_E2_Retransmission,
        LL3_E3_GoodCRC_Compatibility_with_PD2 = TD_PD_LL3_E3_GoodCRC_Compatibility_with_PD2,
        /// <summary>
        /// Value 932.
        /// </summary>
        MFI_4_9_4_DCP_Handshaking_Test = 932,
        /// <summary>
        /// Value 708. Its neighbours Message_Insertion, Message_Loss and Message_Masquerade equal
        /// 713, 711 and 714. Message_Corruption_LowerBitsRead is the plain value 934.
        /// </summary>
        Message_Corruption = IEC_Test_1_Message_corruption,
        Message_Corruption_LowerBitsRead = 934,
        Message_ID = 935,
        Message_Insertion = IEC_Test_6_Message_insertion,
        Message_Loss = IEC_Test_4_Message_loss,
        Message_Masquerade = IEC_Test_7_Message_masquerade,
        Message_to_Sink_SOP_Prime = 939,
        Message_to_Source_SOP_Prime = 940,
        Multiple_Message_ID = 941,
        NUI_SINK_DRP_REQUEST_OPR_AND_SNK_INITIATOR = 942,
        NUI_SINK_FR_SWAP_EXISTING_CONTRACT_RESPONDER = 943,
        NUI_SOURCE_DRP_REQUEST_SNK_AND_OPR_RESPONDER = 944,
        NUI_SOURCE_FR_SWAP_EXISTING_CONTRACT_INITIATOR = 945,
        /// <summary>
        /// Value 946, not 0.
        /// </summary>
        None = 946,
        OPMode_ERDO_WrongObjPos = 947,
        OPMode_PPS_StatusReport = 948,
        Opcode_Nak_Response_for_Search_or_Enter_Exit_MODE_in_Alternate_Mode = 949,
        PD2_BadCRC2_Interrupt_TestA_Link_Reset_Test01 = 950,
        PD2_BadCRC2_Interrupt_TestD_Link_Reset_Test04 = 951,
        PD2_BadCRC2_Interrupt_TestK_Link_Reset_Test11 = 952,
        PD2_BadCRC2_Interrupt_TestQ_Link_Reset_Test17 = 953,
        PD2_BadCRC2_Interrupt_TestR_Link_Reset_Test18 = 954,
        PD2_BadCRC2_Interrupt_TestX_Link_Reset_Test23 = 955,
        /// <summary>
        /// Values 38 and 3, the STOP_CE and START_CE markers.
        /// </summary>
        PD2_Compliance_Test_End = STOP_CE,
        PD2_Compliance_Test_Start = START_CE,
        PD2_IncorrectMsgSeq_BadCRC2_Only_TestB_ADisableRevOrHostSink = 958,
        PD2_IncorrectMsgSeq_BadCRCs_Only_TestC_ADisableRevOrHostSink = 959,
        PD2_IncorrectMsgSeq_GoodCRC_Only_TestH_Header_ADisableRevOrHostSink = 960,
        PD2_Incorrect_message_sequence_with_Bad_CRC_TestN_ActiveHubHostToHostSoftwareErrorTypeData = 961,
        /// <summary>
        /// Values 962 to 967.
        /// </summary>
        PD2_Inrush_16_14_4 = 962,
        PD2_Inrush_16_6_2 = 963,
        PD2_Inrush_16_7_2 = 964,
        PD2_Inrush_16_8_1 = 965,
        PD2_Inrush_16_8_2 = 966,
        PD2_Inrush_16_9_1 = 967,
        PD3_0_PPS_TID_17_16_PD_Limited_Powercheck = 968,
        PD3_5_4_2_USB4_Mode_Message_USB4_Enter_USB4_Message = 969,
        PD3_BadCRC3_Interrupt_TestG_Link_Reset_Test39 = 970,
        PD3_BadCRC3_Interrupt_TestI_Link_Reset_Test41 = 971,
        PD3_Bad_CRC = 972,
        PD3_Good_CRC_4002us_Delay_Check = 973,
        PD3_IncorrectMsgSeq_BadCRC3_Only_TestH_Header_ADisableRevOrHostSink = 974,
        PD3_PowerTransition_DropShort_Validation = 975,
        PD3_PowerTransition_VBUSMinus_Validation = 976,
        PD3_PowerTransition_VBUSPlus_Validation = 977,
        PD3_PowerTransition_VBUSSSL_Validation = 978,
        PDC2_TEST_ALL_EXECUTING = 979,
        PDM_Compliance_UVDM_BB_Cal = 980,
        PD_BuiltIn_Test = 981,
        PD_BuiltIn_Test_PD3_MODE = 982,
        PD_CE_CCTEST = 983,
        PD_DuplicateAlertMessageReceivedTest = 984,
        PD_DuplicateGetSinkCapMessageTest = 985,
        PD_DuplicateGetSourceCapMessageTest = 986,
        PD_DuplicateLastErrorReceivedTest = 987,
        /// <summary>
        /// Value 988; PD_Legacy_Test_Start is 989. Like the EPR pair, these are plain numbers, not
        /// the bounds of any group in this type.
        /// </summary>
        PD_Legacy_Test_End = 988,
        PD_Legacy_Test_Start = 989,
        PD_ReceiverTestID72_VerifyTolerance_Zero_Crossings = 990,
        PD_ReceiverTestID73_VerifyDefaultTolerance_0_Crossings = 991,
        PHY_MSG_Cab_PT_13_5_2 = 992,
        PHY_RX_INT_REJ = 993,
        PHY_TERM_Cab_PT_13_5_1 = 994,
        /// <summary>
        /// Values 36, 37, 33, 32, 35 and 34 in turn, the power members of the source region.
        /// </summary>
        POWER_SOURCE_POW_SNK_TRANS_C_CP = TDA_2_3_3_1_POW_SNK_TRANS_C_CP,
        POWER_SOURCE_POW_SNK_TRANS_PC = TDA_2_3_3_2_POW_SNK_TRANS_PC,
        POWER_SOURCE_POW_SRC_LOAD_CP_ACC = TDA_2_3_1_2_POW_SRC_LOAD_CP_ACC,
        POWER_SOURCE_POW_SRC_LOAD_P_PC = TDA_2_3_1_1_POW_SRC_LOAD_P_PC,
        POWER_SOURCE_POW_SRC_TRANS_CP_ACC = TDA_2_3_2_2_POW_SRC_TRANS_CP_ACC,
        POWER_SOURCE_POW_SRC_TRANS_P_PC = TDA_2_3_2_1_POW_SRC_TRANS_P_PC,
        /// <summary>
        /// Values 1001 to 1015, all fixed.
        /// </summary>
        PPS_Hard_Reset = 1001,
        PROT_CABR3_Chunking_Cab_PT_3_6_26 = 1002,
        PROT_CABR3_PROT_DISCOV_Cab_PT_3_6_27 = 1003,
        PROT_DISCOV_Cab_PT_3_6_1 = 1004,
        /// <summary>
        /// Value 119.
        /// </summary>
        PRSISNK3_E1_Collision_Avoidance_after_PR_Swap = TD_PD_PRSISNK3_E1_Collision_Avoidance_after_PR_Swap,
        PT_13_9_2_BMC_PHY_MSG = 1006,
        PowerRuleDUT = 1007,
        PowerRuleSource = 1008,
        PowerTransitionRetry_Validation_68 = 1009,
        PowerTransitionRetry_Validation_69 = 1010,
        PowerTransitionRetry_Validation_70 = 1011,
        PowerTransition_Validation_4_MinMax = 1012,
        PowerTransition_Validation_5_SSL_Type_A = 1013,
        Power_Transition = 1014,
        Pps_OverCurrent_Trigger = 1015,
        /// <summary>
        /// Value 727. This name and PREP_PROCEDURE differ only in letter case.
        /// </summary>
        Prep_Procedure = PREP_PROCEDURE,
        /// <summary>
        /// Values 1016 to 1029.
        /// </summary>
        Prot_BC12_14_24SrcHostDP = 1016,
        QC2p0_TC13a_Continuous_Mode_Test = 1017,
        QC2p0_TC_12b_Tolerance_of_20_Volt_Output = 1018,
        QC2p0_TC_13_Maintain_9V_or_20V_with_Continious_Request = 1019,
        QC3_2_3_2_DPDM_Output_Voltage_1_Data_5_Data_6_11 = 1020,
        QC3_2_3_3_Response_Time_of_D_11 = 1021,
        QC3_2_3_4_Response_Time_of_DPDM_11 = 1022,
        QC3_2_verify_told_most_5V_current = 1023,
        QC3_3_3_4_CP_Output_Response_Time_11 = 1024,
        QC3_3_3_5_CN_Output_Response_Time_11 = 1025,
        QC3_CLASS_B_Cable_QC3_CLASS_B_Cable_DC4_2 = 1026,
        QC3_TC_05_Transition_from_12V_to_5V = 1027,
        QC4_0_Bist_CarrierMode = 1028,
        QC4_IOP_BringUp = 1029,
        /// <summary>
        /// Value 328.
        /// </summary>
        QC4_Voltage_and_Current = QC4_TID_13_Voltage_and_Current_Test,
        QC4p_LongCable_TL30 = 1031,
        QC_30_LG_TC_28 = 1032,
        QC_30_LG_TC_29 = 1033,
        QC_30_LG_TC_30 = 1034,
        /// <summary>
        /// Value 679.
        /// </summary>
        QC_BC_SNK_1_Initial_Power_up_Test = QC_BC_Snk_1_Initial_Power_Up_Test,
        QC_BC_SNK_1_Retest_with_Qc_Source = 1035,
        QC_LG_Leagecy_DP06_Taper2 = 1036,
        QC_LG_Leagecy_DP06_Taper4 = 1037,
        QC_LG_Leagecy_RDAT_LKG = 1038,
        QC_LG_Leagecy_Taper1 = 1039,
        QC_LG_Leagecy_Taper10 = 1040,
        QC_LG_Leagecy_Taper11 = 1041,
        QC_LG_Leagecy_Taper3 = 1042,
        QC_LG_Leagecy_Taper5 = 1043,
        QC_LG_Leagecy_Taper6 = 1044,
        QC_LG_Leagecy_Taper7 = 1045,
        QC_LG_Leagecy_Taper8 = 1046,
        QC_LG_Leagecy_Taper9 = 1047,
        QC_LG_TC_12_Tolerance_of_12V_output = 1048,
        QC_LG_TC_12_a_Transition_from_9_V_to_20_V = 1049,
        QC_LG_TC_13_Tolerance_of_9V_output = 1050,
        QC_LG_TC_14_Transition_from_12v_to_9V = 1051,
        QC_LG_TC_15_Maintain_9V_with_Reserved_Request = 1052,
        /// <summary>
        /// Values 411 to 413.
        /// </summary>
        QC_LG_TC_18_Square_Wave_Error_Rejection = TC_18_Square_Wave_Error_Rejection,
        QC_LG_TC_19_External_Short_Error_Rejection = TC_19_External_Short_Error_Rejection,
        QC_LG_TC_20_Recovery_from_External_Short = TC_20_Recovery_from_External_Short,
        /// <summary>
        /// Values 1056 and 1057, fixed; they are not the TC_23 and TC_24 members at 416 and 417.
        /// </summary>
        QC_LG_TC_23 = 1056,
        QC_LG_TC_24 = 1057,
        /// <summary>
        /// Values 418, 419 and 420, then 426 to 434 and 436 across the lines below. Each equals the
        /// TC_ member named in its initializer.
        /// </summary>
        QC_LG_TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Boundof_Dminus_Tglitch_cont_change = TC_25_Tv_cont_change_and_Vbus_cont_step_at_Upper_Bound_of_Dm_Tglitch_cont_change,
        QC_LG_TC_26_Lower_Bound_of_Dminus_Tglitch_Cont_change = TC_26_Lower_Bound_of_Dm_Tglitch_Cont_change,
        QC_LG_TC_27_Lower_bound_of_D_Minus_T_inactive = TC_27_Lower_bound_of_Dm_T_inactive,
        QC_LG_TC_33_Verify_CC1_and_CC2_During_Dec_Requests = TC_33_Verify_CC1_and_CC2_During_Dec_Requests,
        QC_LG_TC_34_Transition_from_10V_to_5V = TC_34_Transition_from_10V_to_5V,
        QC_LG_TC_35_Transition_from_5V_to_12V = TC_35_Transition_from_5V_to_12V,
        QC_LG_TC_36_Transition_from_12V_to_9V = TC_36_Transition_from_12V_to_9V,
        QC_LG_TC_36a_Transition_from_9_V_to_20_V = TC_36a_Transition_from_9_V_to_20_V,
        QC_LG_TC_37_Incrementing_Vslew_max = TC_37_Incrementing_Vslew_max,
        QC_LG_TC_38_Decremeting_Vslew_max = TC_38_Decremeting_Vslew_max,
        QC_LG_TC_39_Minimum_Vbus_cont_range = TC_39_Minimum_Vbus_cont_range,
        QC_LG_TC_40_Load_Point_A_and_Minimum_Pmax = TC_40_Load_Point_A_and_Minimum_Pmax,
        QC_LG_TC_42_Transition_from_Load_Point_B_to_Load_Point_A = TC_42_Transition_from_Load_Point_B_to_Load_Point_A,
        /// <summary>
        /// Values 1071 to 1082.
        /// </summary>
        QC_LG_Taper12 = 1071,
        QC_LG_Taper13 = 1072,
        QC_LG_Taper14 = 1073,
        QC_Legacy_1_sec_Glitch = 1074,
        QC_Legacy_RDAT_AND_PDT_leakeageSpec = 1075,
        QC_Legacy_RDCP_DAT = 1076,
        QC_Legacy_RDM_DWN = 1077,
        QC_PROPRIETARY_IMP_IDENT_CLEAN_ATTACH_VBUS_VALID = 1078,
        QC_TD_1_1_AMS = 1079,
        QcComp_270 = 1080,
        Qc_2_0_3_5_Load_A_and_Minimum_Power_Test = 1081,
        Qc_2_0_Transition_from_Load_Point_B_to_Load_Point_A = 1082,
        /// <summary>
        /// Values 1083 to 1094.
        /// </summary>
        RCP_Delayed_ACCEPT_Message_Test = 1083,
        RCP_Discarded_Message_Test = 1084,
        RCP_Empty_Message_Test = 1085,
        RCP_GET_Status_Test = 1086,
        RCP_Invalid_Message_ID_Order_Test = 1087,
        RCP_Invalid_Message_Parameter_Test = 1088,
        RCP_Invalid_Message_Sequence_Test = 1089,
        RCP_Invalid_Message_Test = 1090,
        RCP_Request_Message_Test = 1091,
        RCP_Source_Capability_Message_Reception_Test = 1092,
        Reset_Cable_Message_ID = 1093,
        Reset_Cable_Message_ID_After_Emarker_Communication = 1094,
        /// <summary>
        /// Value 438, the STOP_QCL marker.
        /// </summary>
        ResponseTimeOut3sSnkSinglePD3 = STOP_QCL,
        /// <summary>
        /// Values 39 and 132, the START_PD3 and STOP_PD3 markers.
        /// </summary>
        SEC_608_ExitFromErrorRecovery_to_AttachWait_TimeStamp_ValidationSink = START_PD3,
        SEC_610_9_N_Caps_with_TimeStamped_Sink_APDO_PPS = STOP_PD3,
        /// <summary>
        /// Values 88, 83, 84 and 87.
        /// </summary>
        SNK3_E10_Source_Capabilities_Extended_sent_timely = TD_PD_SNK3_E10_Source_Capabilities_Extended_sent_timely,
        SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended = TD_PD_SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended,
        /// <summary>
        /// Value 84, one of three names for it alongside TD_PD_SNK3_E6_Get_Status_Fields_Checks and
        /// Sink_3_E6_Battery_Capabilities_Checks.
        /// </summary>
        SNK3_E6_UnKnown_Status_Same_As_SourceNotResponsive = TD_PD_SNK3_E6_Get_Status_Fields_Checks,
        SNK3_E9_Manufacturer_Info_Sent_Timely = TD_PD_SNK3_E9_Manufacturer_Info_Sent_Timely,
        /// <summary>
        /// Value 1102.
        /// </summary>
        SNK_0 = 1102,
        /// <summary>
        /// Value 142, the START_DET marker.
        /// </summary>
        SNK_38_BMC_DRP_Test_with_AttachedSink = START_DET,
        /// <summary>
        /// Values 1104 and 1105. SNK_PDP_33W_MAX and SNK_PDP_65W_MIN next to them are the markers
        /// 685 and 691.
        /// </summary>
        SNK_PDP_15W_MIN = 1104,
        SNK_PDP_20W_MIN = 1105,
        SNK_PDP_33W_MAX = START_MFi,
        SNK_PDP_65W_MIN = STOP_MFi,
        /// <summary>
        /// Values 1108 to 1110.
        /// </summary>
        SPRPPSCap_Load1_NewPDO = 1108,
        SPRPPSCap_Load1_PROTOCOL = 1109,
        SPT_TEST_6 = 1110,
        /// <summary>
        /// These 36 names cover 43 to 78 once each, in string-sort order of their E numbers (E10 to
        /// E19, then E1, E20 and so on). Line order here is therefore not value order: E10 gives 52
        /// and E1 gives 43.
        /// </summary>
        SRC3_E10_SourceStateMachine_SendSoftReset = TD_PD_SRC3_E10_Unrecognized_Message_Received_in_Ready_State,
        SRC3_E11_SourceStateMachine_SendHardReset = TD_PD_SRC3_E11_Get_Status_Fields_Checks,
        SRC3_E12_SourceStateMachine_HardReset_Received = TD_PD_SRC3_E12_Get_Battery_Status_Fields_Checks,
        SRC3_E13_SourceStateMachine_SendSoftReset_Failed = TD_PD_SRC3_E13_Status_sent_timely,
        SRC3_E14_SourceStateMachine_SoftReset_Received = TD_PD_SRC3_E14_Status_Fields_Checks,
        SRC3_E15_SourceStateMachine_Wait = TD_PD_SRC3_E15_Battery_Capabilities_sent_timely,
        SRC3_E16_SourceStateMachine_PowerResetRef1_6_12 = TD_PD_SRC3_E16_Battery_Capabilities_Fields_Checks,
        SRC3_E17_SourceStateMachine_PowerResetRef1_6_13 = TD_PD_SRC3_E17_Battery_Capabilities_Fields_Checks_Invalid_Battery_Reference,
        SRC3_E18_SourceStateMachine_HardResetRef1_6_15 = TD_PD_SRC3_E18_Manufacturer_Info_Sent_Timely,
        SRC3_E19_DisableSourceVbus = TD_PD_SRC3_E19_Manufacturer_Info_Fields_Checks,
        SRC3_E1_Main = TD_PD_SRC3_E1_Source_Capability_Fields_Checks,
        SRC3_E20_SourceStateMachine_ManufacturerInfo_Target_InvalidRef = TD_PD_SRC3_E20_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target,
        SRC3_E21_SourceStateMachine_ManufacturerInfo_Ref_InvalidRef = TD_PD_SRC3_E21_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Ref,
        SRC3_E22_Cable_Type_Detection = TD_PD_SRC3_E22_Cable_Type_Detection,
        SRC3_E23_VCONN_Swap = TD_PD_SRC3_E23_Vconn_Swap,
        SRC3_E24_Unexpected_Message_Received_in_Ready_State = TD_PD_SRC3_E24_Unexpected_Message_Received_in_Ready_State,
        SRC3_E25_Receiving_chunked_extended_message = TD_PD_SRC3_E25_Receiving_chunked_extended_message,
        SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value = TD_PD_SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value,
        SRC3_E27_Status_message_sent_timely = TD_PD_SRC3_E27_PPS_Status_Sent_Timely,
        /// <summary>
        /// Value 70, shared with TD_PD_SRC3_E28_PPS_Status_Fields_Check and
        /// TD_PD_SRC3_E28_PPS_Status.
        /// </summary>
        SRC3_E28_Handling_Get_Status_Request = TD_PD_SRC3_E28_PPS_Status_Fields_Check,
        SRC3_E29_SourcePPSCommTimer_Deadline = TD_PD_SRC3_E29_SourcePPSCommTimer_Deadline,
        SRC3_E2_SourceStateMachine_CapabilityMismatch = TD_PD_SRC3_E2_Accept_Fields_Checks,
        SRC3_E30_SourcePPSCommTimer_Timeout = TD_PD_SRC3_E30_SourcePPSCommTimer_Timeout,
        SRC3_E31_SourcePPSCommTimer_Stopped = TD_PD_SRC3_E31_SourcePPSCommTimer_Stopped,
        SRC3_E32_ChunkSenderResponseTimer_Timeout = TD_PD_SRC3_E32_ChunkSenderResponseTimer_Timeout,
        SRC3_E33_Country_Codes_Sent_Timely = TD_PD_SRC3_E33_Country_Codes_Sent_Timely,
        SRC3_E34_Country_Codes_Fields_Checks = TD_PD_SRC3_E34_Country_Codes_Fields_Checks,
        SRC3_E35_Country_Info_Sent_Timely = TD_PD_SRC3_E35_Country_Info_Sent_Timely,
        SRC3_E36_Country_Info_Fields_Checks = TD_PD_SRC3_E36_Country_Info_Fields_Checks,
        SRC3_E3_SourceStateMachine_Accept = TD_PD_SRC3_E3_PSRDY_Fields_Checks,
        SRC3_E4_SourceStateMachine_Reject = TD_PD_SRC3_E4_Specification_Revision_Check_after_Contract,
        SRC3_E5_Accept_with_moodelled_power_switch = TD_PD_SRC3_E5_Source_Capabilities_Extended_sent_timely,
        SRC3_E6_PowerSupplyError = TD_PD_SRC3_E6_Source_Capabilities_Extended_Fields_Checks,
        SRC3_E7_SourceStateMachine_UnexpectedMessageReceived_in_Ready_State = TD_PD_SRC3_E7_Battery_Status_sent_Timely,
        SRC3_E8_Ready_Unexpected_Accept_Reject_PSRdy_or_Soft_Rst = TD_PD_SRC3_E8_Battery_Status_Fields_Checks,
        SRC3_E9_SourceStateMachine_Wait = TD_PD_SRC3_E9_Battery_Status_Fields_Checks_Invalid_Battery_reference,
        /// <summary>
        /// Value 251, the STOP_DET marker.
        /// </summary>
        SRC_BMC_DRP_Test_with_AttachedSink = STOP_DET,
        /// <summary>
        /// Value 1148.
        /// </summary>
        STATIC_ROLE_ASSIGN_SRC_BEFORE_BAD_CRC_RESPONDER = 1148,
        /// <summary>
        /// These nineteen cover 79 to 97 once each, again in string-sort order of their E numbers:
        /// Sink_3_E10 is 88 and Sink_3_E1 is 79.
        /// </summary>
        Sink_3_E10_AlertTimer_Timeout = TD_PD_SNK3_E10_Source_Capabilities_Extended_sent_timely,
        Sink_3_E11_Receiving_chunked_extended_message = TD_PD_SNK3_E11_Receiving_chunked_extended_message,
        Sink_3_E12_Soft_Reset_sent_regardless_of_Rp_value = TD_PD_SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value,
        Sink_3_E13_SinkPPSPeriodicTimer_Timeout = TD_PD_SNK3_E13_SinkPPSPeriodicTimer_Timeout,
        Sink_3_E14_Request_Fields_Checks_PPS = TD_PD_SNK3_E14_Request_Fields_Checks_PPS,
        Sink_3_E15_Start_Up_discovery = TD_PD_SNK3_E15_Status_Fields_Checks,
        Sink_3_E16_Unexpected_Message_Received_in_Ready_State = TD_PD_SNK3_E16_Manufacturer_Info_Fields_Checks,
        Sink_3_E17_PPSRequest_Fields_Checks = TD_PD_SNK3_E17_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target,
        Sink_3_E18_PPSTimer_Timeout = TD_PD_SNK3_E18_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Ref,
        Sink_3_E19_ChunkSenderResponseTimer_Timeout = TD_PD_SNK3_E19_ChunkSenderResponseTimer_Timeout,
        Sink_3_E1_Request_Fields_Checks = TD_PD_SNK3_E1_Request_Fields_Checks,
        Sink_3_E2_Unrecognized_Message_Received_in_Ready_State = TD_PD_SNK3_E2_Unrecognized_Message_Received_in_Ready_State,
        Sink_3_E3_GetSourceCapExt_Fields_Checks = TD_PD_SNK3_E3_Get_Source_Cap_Extended_Fields_Checks,
        Sink_3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended = TD_PD_SNK3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended,
        Sink_3_E5_Status_Fields_Checks = TD_PD_SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended,
        Sink_3_E6_Battery_Capabilities_Checks = TD_PD_SNK3_E6_Get_Status_Fields_Checks,
        Sink_3_E7_Get_Battery_Status_Fields_Checks = TD_PD_SNK3_E7_Get_Battery_Status_Fields_Checks,
        Sink_3_E8_Status_sent_timely = TD_PD_SNK3_E8_Status_sent_timely,
        Sink_3_E9_Alert_Fields_Checks = TD_PD_SNK3_E9_Manufacturer_Info_Sent_Timely,
        /// <summary>
        /// These cover the SNK members 170 to 181 except 172: Sink_E10 is 179 and Sink_E1 is 170.
        /// </summary>
        Sink_E10_Vdm_Cmd_10msTimeout = TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY,
        Sink_E11_Discover_Identity_Response = TD_PD_SNK_E11_PDO_Transition,
        Sink_E12_Discover_SVID = TD_PD_SNK_E12_Compatibility_with_PD3_Source,
        /// <summary>
        /// Value 1171, fixed; it does not continue the run at 182.
        /// </summary>
        Sink_E13_Discover_Modes = 1171,
        Sink_E1_SinkWaitCap_Status = TD_PD_SNK_E1_SinkWaitCapTimer_Deadline,
        Sink_E2_SinkWaitCap_Timeout = TD_PD_SNK_E2_SinkWaitCapTimer_Timeout,
        Sink_E4_Disable_Valid_Status = TD_PD_SNK_E4_Request_Fields_Checks,
        Sink_E5_Accept_Sent_Timeout = TD_PD_SNK_E5_SenderResponseTimer_Deadline_Accept,
        Sink_E6_PS_Rdy_Timeout = TD_PD_SNK_E6_SenderResponseTimer_Timeout_Accept,
        Sink_E7_Device_Discovery_Complete = TD_PD_SNK_E7_PSTransitionTimer_Deadline,
        Sink_E8_Hard_Reset = TD_PD_SNK_E8_PSTransitionTimer_Timeout,
        Sink_E9_Soft_Reset = TD_PD_SNK_E9_GetSinkCap_in_Place_of_Accept,
        /// <summary>
        /// Values 1180 to 1185.
        /// </summary>
        Source_Capabilities_Content = 1180,
        SrcCap_CRC_Preceeded_With_Soft_Reset_Announcement = 1181,
        Svid_Nak_Response_for_Search_or_Enter_Exit_MODE_in_Alternate_Mode = 1182,
        TBT3_3_5_Advanced_Mode_Cable_Response = 1183,
        TBT3_Device_Discovery = 1184,
        /// <summary>
        /// Value 1185. TBT_2_12_Host_Charging_Power_consumption_Test is 452.
        /// </summary>
        TBT_2_12 = 1185,
        /// <summary>
        /// Value 441, despite the 2_2 in the name. The next name equals 442.
        /// </summary>
        TBT_2_2_Power_Capacity_Host = TBT_2_1_Power_Capacity_Host,
        TBT_2_3_Power_Capacity_Device = TBT_2_2_Power_Capacity_Device,
        /// <summary>
        /// Values 444 and 446.
        /// </summary>
        TBT_2_4_Short_Protection_VBUS_C2_defaultPDO = TBT_2_4_Short_Protection_VBUS,
        TBT_2_6_Short_Protection_VCONN_C2_defaultPDO_Special_Type = TBT_2_6_Short_Protection_VCONN,
        /// <summary>
        /// Value 442; the next line's name is 449.
        /// </summary>
        TBT_2_8_Power_Capacity_Host_And_Device_Test = TBT_2_2_Power_Capacity_Device,
        TBT_2_9_TBT_Load_Test_and_Steady_State_Power_Draw_Host_with_Non_TBT_Device = TBT_2_9_Power_Capacity_Host_with_MultiPort,
        /// <summary>
        /// Values 1192 to 1195.
        /// </summary>
        TBT_410 = 1192,
        TBT_4_2_Minimum_PDO_Check = 1193,
        TBT_4_2_Minimum_PDO_Check_Four_Port = 1194,
        TBT_4_3_Power_Check_in_UUT_Sleep_Mode = 1195,
        /// <summary>
        /// Values 441, 441, 443, 445, 447 and 448 across these six names.
        /// </summary>
        TBT_5_1_Power_Capacity_Host_Test = TBT_2_1_Power_Capacity_Host,
        TBT_5_2_Power_Capacity_Host_And_Device_Test = TBT_2_1_Power_Capacity_Host,
        TBT_5_3_Current_Limit_On_VBUS_LOAD_CDP = TBT_2_3_Current_Limit_VBUS,
        TBT_5_4_Current_Limit_On_VCONN_LOAD_CDP = TBT_2_5_Current_Limit_VCONN,
        TBT_5_5_Thunderbolt_Initial_plug_in_Event_Inrush_Current_Test = TBT_2_7_Thunderbolt_Initial_plug_Event_Inrush,
        TBT_5_8_Power_Consumption_for_Bus_Powered_Devices = TBT_2_8_Power_Consumption_for_Bus_Powered_Devices,
        /// <summary>
        /// Values 1202 to 1210.
        /// </summary>
        TBT_CioSetupTestFRsw = 1202,
        TBT_CioSetupTestHRsw = 1203,
        TBT_NFC_1 = 1204,
        TBT_NFC_2 = 1205,
        TBT_NFC_3 = 1206,
        TBT_NFC_4 = 1207,
        TBT_Passive_Cable_Testing_10 = 1208,
        TBT_Path_DDC_Test = 1209,
        TBT_RA_Verification_Pre_Certified_5 = 1210,
        /// <summary>
        /// Values 1211 and 1212.
        /// </summary>
        TC_AMA_30_Attach_Act_Cab_SOP1 = 1211,
        TC_D_M_Shorted_3_3V = 1212,
        /// <summary>
        /// Values 1213 to 1237 for the P series, then 1238 to 1246 for the Y series, each one above
        /// the previous line.
        /// </summary>
        TC_ICR_P_01_PD2_0_Simulation = 1213,
        TC_ICR_P_02_QC2_0_BringUp = 1214,
        TC_ICR_P_03_QC2_0_VBusFlaoting = 1215,
        TC_ICR_P_04_QC2_0_Short_On_VBus = 1216,
        TC_ICR_P_05_IOP22_Debounce_Test = 1217,
        TC_ICR_P_06_IOP22_OverCurrent_Test = 1218,
        TC_ICR_P_07_Vendor_Defined_Messages_Parsing = 1219,
        TC_ICR_P_08_CC_Terminations_Measurement = 1220,
        TC_ICR_P_09_VIL_Measurement = 1221,
        TC_ICR_P_10_CC1_CC2_Capacitance_Check = 1222,
        TC_ICR_P_11_VBus_Stability_AND_Slew_Rate_Test = 1223,
        TC_ICR_P_12_VBusPowering_AND_Slew_Rate_Test = 1224,
        TC_ICR_P_13_VConn_Source_Capabilities_Test = 1225,
        TC_ICR_P_14_tCable_Value = 1226,
        TC_ICR_P_15_tCableMismatch_Value = 1227,
        TC_ICR_P_16_Non_ICR_Debounce_Timer = 1228,
        TC_ICR_P_17_Inform_VDM_Response_Off_Override = 1229,
        TC_ICR_P_18_Auto_Power_State_Change = 1230,
        TC_ICR_P_19_VCONN_Non_ICR_IOP_Test = 1231,
        TC_ICR_P_20_VCONN_ICR_IOP_Test = 1232,
        TC_ICR_P_21_VBUS_Holdup_Test = 1233,
        TC_ICR_P_22_SPR_APDO_MaxCalibration = 1234,
        TC_ICR_P_23_EPR_APDO_MaxCalibration = 1235,
        TC_ICR_P_24_SPR_APDO_ClampCalibration = 1236,
        TC_ICR_P_25_VConn_OCP_Test = 1237,
        TC_ICR_Y_01_Vendor_ID_Check_1_And_0 = 1238,
        TC_ICR_Y_02_Command_Packets_Check = 1239,
        TC_ICR_Y_03_HVDCP_Operation_Test = 1240,
        TC_ICR_Y_04_Pull_Up_Down_Voltage_Check_Test = 1241,
        TC_ICR_Y_05_Dp_Dn_6v_And_0_Test = 1242,
        TC_ICR_Y_06_Dp_Dn_3_3_And_0_Test = 1243,
        TC_ICR_Y_07_Dp_Dn_0_And_6v_Test = 1244,
        TC_ICR_Y_08_Dp_Dn_0_And_3_3_Test = 1245,
        TC_ICR_Y_09_Dp_Dn_0_And_0_6v_Test = 1246,
        /// <summary>
        /// Values 424 to 430, the TC_31 to TC_36a members.
        /// </summary>
        TC_LG_31_Cumulative_tolerance_of_Vbus_cont_step = TC_31_Cumulative_tolerance_of_Vbus_cont_step,
        TC_LG_32_Verify_CC1_and_CC2_During_Inc_Requests = TC_32_Verify_CC1_and_CC2_During_Inc_Requests,
        TC_LG_33_Verify_CC1_and_CC2_During_Dec_Requests = TC_33_Verify_CC1_and_CC2_During_Dec_Requests,
        TC_LG_34_Transition_from_10V_to_5V = TC_34_Transition_from_10V_to_5V,
        TC_LG_35_Transition_from_5V_to_12V = TC_35_Transition_from_5V_to_12V,
        TC_LG_36_Transition_from_12V_to_9V = TC_36_Transition_from_12V_to_9V,
        TC_LG_36a_Transition_from_9_V_to_20_V = TC_36a_Transition_from_9_V_to_20_V,
        /// <summary>
        /// Value 1254.
        /// </summary>
        TC_Td_bc_2s_SHORT_EXIT_TIMING = 1254,
        /// <summary>
        /// Value 1255, fixed. TD_4_11_1_DR_Swap_Test is 309.
        /// </summary>
        TD_4_11_1_Sink_Cold_Socket_Test = 1255,
        /// <summary>
        /// Values 253, 254 and 312.
        /// </summary>
        TD_4_11_2_Sink_Dead_Battery = TD_4_11_2_Sink_Dead_Battery_Test,
        TD_4_1_1_Initial_Voltage = TD_4_1_1_Initial_Voltage_Test,
        TD_4_1_2_UnPowered_CC = TD_4_1_2_Unpowered_CC_Voltage_Test,
        /// <summary>
        /// Values 1259 to 1261.
        /// </summary>
        TD_4_2_1_Source_PowerRole_Reversal = 1259,
        TD_4_2_6_Source_PowerRole_Reversal_True_Dr_Swap = 1260,
        TD_4_5_2_Try_Sink_Test = 1261,
        /// <summary>
        /// Values 1262 to 1274.
        /// </summary>
        TD_PDT_VCD_E1_Check_Continuity_Core_Pins = 1262,
        TD_PDT_VCD_E2_Cable_Drives_VCONN = 1263,
        TD_PDT_VCD_E3_VCONN_is_Not_Lost_When_Tx_Configured_SOP_P_P = 1264,
        TD_PDT_VCD_E4_Cable_Responds_to_Discover_Identity_SOP_P = 1265,
        TD_PDT_VCD_E5_Cable_Responds_to_Discover_Identity_SOP_PP = 1266,
        TD_PDT_VCD_E6_Cable_Responds_to_Discover_SVIDs_SOP_P_P = 1267,
        TD_PDT_VDMU_E10_VCONN_Applied_VDM_Response_Embedded_Cable_Controller = 1268,
        TD_PDT_VDMU_E11_Structured_VDM_Responses_Timing_V109 = 1269,
        TD_PDT_VDMU_E12_VDM_Connection_Functionality_After_Not_Supported_Command = 1270,
        TD_PDT_VDMU_E6_Fields_Checks_Soft_Reset_VDM_Ignored = 1271,
        TD_PDT_VDMU_E7_Fields_Checks_Attention_Request_Structured_VDM = 1272,
        TD_PDT_VDMU_E8_Fields_Checks_Exit_Request = 1273,
        TD_PDT_VDMU_E9_Verify_Discover_Mode_Behavior = 1274,
        /// <summary>
        /// Value 1275.
        /// </summary>
        TD_PD_5_10 = 1275,
        /// <summary>
        /// Values 1276 to 1280, fixed, whereas TD_PD_LL_E6_PING two lines further on equals 153.
        /// </summary>
        TD_PD_LL_E1_GOODCRC_RETX = 1276,
        TD_PD_LL_E2_RETRANSMISSION_SINK = 1277,
        TD_PD_LL_E3_SOFTWARE_RESET_SOURCE = 1278,
        TD_PD_LL_E4_HARDRESET_USE_SINK = 1279,
        TD_PD_LL_E5_SOFT_RESET_REQ = 1280,
        TD_PD_LL_E6_PING = TD_PD_LL_E6_Ping,
        /// <summary>
        /// Value 1281.
        /// </summary>
        TD_PD_QC_3_0_TID_5_Quick_Charge_Fault_condition_Test = 1281,
        /// <summary>
        /// Value 70.
        /// </summary>
        TD_PD_SRC3_E28_PPS_Status = TD_PD_SRC3_E28_PPS_Status_Fields_Check,
        /// <summary>
        /// These sixteen hold 1283 to 1298 in string-sort order: E1, then E10 to E16, then E2 to
        /// E9. So E10 is 1284 and E2 is 1291, and none of them equals the TD_PD_SRC_E* members at
        /// 154 to 169.
        /// </summary>
        TD_PD_SRC_E1 = 1283,
        TD_PD_SRC_E10 = 1284,
        TD_PD_SRC_E11 = 1285,
        TD_PD_SRC_E12 = 1286,
        TD_PD_SRC_E13 = 1287,
        TD_PD_SRC_E14 = 1288,
        TD_PD_SRC_E15 = 1289,
        TD_PD_SRC_E16 = 1290,
        TD_PD_SRC_E2 = 1291,
        TD_PD_SRC_E3 = 1292,
        TD_PD_SRC_E4 = 1293,
        TD_PD_SRC_E5 = 1294,
        TD_PD_SRC_E6 = 1295,
        TD_PD_SRC_E7 = 1296,
        TD_PD_SRC_E8 = 1297,
        TD_PD_SRC_E9 = 1298,
        /// <summary>
        /// Values 1299 and 1300.
        /// </summary>
        TD_PD_VCD_E7_Cable_Responds_to_Discover_Modes_SOP_P_P = 1299,
        TD_PD_VDMU_E5_Fields_Checks_Enter_Mode_Rejection = 1300,
        /// <summary>
        /// Values 1301 to 1312, in the same string-sort order: E1 is 1301, E10 to E12 are 1302 to
        /// 1304, E2 is 1305 and E9 is 1312.
        /// </summary>
        TEST_3_E1 = 1301,
        TEST_3_E10 = 1302,
        TEST_3_E11 = 1303,
        TEST_3_E12 = 1304,
        TEST_3_E2 = 1305,
        TEST_3_E3 = 1306,
        TEST_3_E4 = 1307,
        TEST_3_E5 = 1308,
        TEST_3_E6 = 1309,
        TEST_3_E7 = 1310,
        TEST_3_E8 = 1311,
        TEST_3_E9 = 1312,
        /// <summary>
        /// Values 1313 to 1315.
        /// </summary>
        TEST_BIST_CARRIER_MODE = 1313,
        TEST_BIST_TEST_DATA = 1314,
        TEST_BUS_IDLE_USBPD_HSADC = 1315,
        /// <summary>
        /// Values 1316 to 1319; TD_PD_SNK3_E15 to E18 are 93 to 96.
        /// </summary>
        TEST_CASE_SNK3_E15 = 1316,
        TEST_CASE_SNK3_E16 = 1317,
        TEST_CASE_SNK3_E17 = 1318,
        TEST_CASE_SNK3_E18 = 1319,
        /// <summary>
        /// Values 1320 to 1329, with the MAX names first.
        /// </summary>
        TEST_MAX_PD3_DRP = 1320,
        TEST_MAX_PD3_EPR = 1321,
        TEST_MAX_PD3_SINK = 1322,
        TEST_MAX_PD3_SOURCE = 1323,
        TEST_MAX_TBT_WC = 1324,
        TEST_MIN_PD3_DRP = 1325,
        TEST_MIN_PD3_EPR = 1326,
        TEST_MIN_PD3_SINK = 1327,
        TEST_MIN_PD3_SOURCE = 1328,
        TEST_MIN_TBT_WC = 1329,
        /// <summary>
        /// Value 1330.
        /// </summary>
        TEST_PREP_PROCEDURE = 1330,
        /// <summary>
        /// Values 1331 to 1339.
        /// </summary>
        TEST_SNK_REJECT_DROP_CBL_VBUS_110mV_PER_US = 1331,
        TEST_SNK_REJECT_DROP_CBL_VBUS_160mV_PER_US = 1332,
        TEST_SNK_REJECT_DROP_CBL_VBUS_276mV_PER_US = 1333,
        TEST_SNK_START_ACCEPT_REJECT_656mV_PER_US = 1334,
        TEST_SNK_START_DROP_CBL_VBUS_276mV_PER_US = 1335,
        /// <summary>
        /// Value 1336. SPT_5_Over_Current_Test is 138.
        /// </summary>
        TEST_SPT_5_Over_Current = 1336,
        TEST_SRC_REJECT_RISE_CBL_VBUS_110mV_PER_US = 1337,
        TEST_SRC_REJECT_RISE_CBL_VBUS_160mV_PER_US = 1338,
        TEST_SRC_START_ACCEPT_REJECT_656mV_PER_US = 1339,
        /// <summary>
        /// Values 1340 to 1347.
        /// </summary>
        TEST_TD_4_3_1_0 = 1340,
        TEST_TD_4_3_1_3 = 1341,
        TEST_TD_4_4_2_0 = 1342,
        TEST_TD_4_5_1_0 = 1343,
        TEST_TD_4_5_1_3 = 1344,
        TSQC_4_TID_23_PD3_SPR_DUTMaxV_vSafe5V = 1345,
        TSQC_4_TID_3_PD3_SPR_PPS_CurrentAdjustmentDecrease = 1346,
        TSQC_4_TID_4_QC_QuickCharging = 1347,
        /// <summary>
        /// Value 456, the STOP_TBT marker.
        /// </summary>
        T_400_Multiple_Sinks_Toggle_With_Soft_Reset = STOP_TBT,
        /// <summary>
        /// Values 1349 and 1350.
        /// </summary>
        TestCase_TA_PG_10 = 1349,
        TestCase_TA_PG_14 = 1350,
        /// <summary>
        /// Values 1351 to 1363; the number in each name is not its value.
        /// </summary>
        TestId_183 = 1351,
        TestId_186 = 1352,
        TestId_187 = 1353,
        TestId_190 = 1354,
        TestId_192 = 1355,
        TestId_194 = 1356,
        TestId_278 = 1357,
        TestId_282 = 1358,
        TestId_284 = 1359,
        TestId_286 = 1360,
        TestId_287 = 1361,
        TestId_288 = 1362,
        TestId_306T = 1363,
        /// <summary>
        /// Test_477 is 1364, and the run climbs by one per line, so the suffix is not the value:
        /// Test_537 is 1392.
        /// </summary>
        Test_477 = 1364,
        Test_480 = 1365,
        Test_483 = 1366,
        Test_488 = 1367,
        Test_489 = 1368,
        Test_491 = 1369,
        Test_492 = 1370,
        Test_498 = 1371,
        Test_499 = 1372,
        Test_508 = 1373,
        Test_509 = 1374,
        Test_510 = 1375,
        Test_519 = 1376,
        Test_521 = 1377,
        Test_522 = 1378,
        Test_523 = 1379,
        Test_524 = 1380,
        Test_525 = 1381,
        Test_526 = 1382,
        Test_527 = 1383,
        Test_528 = 1384,
        Test_529 = 1385,
        Test_530 = 1386,
        Test_531 = 1387,
        Test_532 = 1388,
        Test_533 = 1389,
        Test_534 = 1390,
        Test_535 = 1391,
        Test_537 = 1392,
        Test_538 = 1393,
        Test_539 = 1394,
        Test_540 = 1395,
        Test_541 = 1396,
        Test_542 = 1397,
        /// <summary>
        /// Second names for 1392, 1393, 1394, 1395 and 1397; there is none for Test_541 (1396).
        /// Each has its own initializer, so this line does not disturb the count. Even without one,
        /// a member after PD3_1_542 would take 1397 + 1 = 1398, the same value Test_543 is given
        /// explicitly.
        /// </summary>
        PD3_1_537 = Test_537, PD3_1_538 = Test_538, PD3_1_539 = Test_539, PD3_1_540 = Test_540, PD3_1_542 = Test_542,
        /// <summary>
        /// Values 1398 to 1452, down to Test_770.
        /// </summary>
        Test_543 = 1398,
        Test_544 = 1399,
        Test_545 = 1400,
        Test_546 = 1401,
        Test_547 = 1402,
        Test_548 = 1403,
        Test_549 = 1404,
        Test_550 = 1405,
        Test_551 = 1406,
        Test_552 = 1407,
        Test_553 = 1408,
        Test_564 = 1409,
        Test_565 = 1410,
        Test_566 = 1411,
        Test_567 = 1412,
        Test_568 = 1413,
        Test_573 = 1414,
        Test_574 = 1415,
        Test_575 = 1416,
        Test_578 = 1417,
        Test_579 = 1418,
        Test_588 = 1419,
        Test_589 = 1420,
        Test_591 = 1421,
        Test_592 = 1422,
        Test_594 = 1423,
        Test_596 = 1424,
        Test_597 = 1425,
        Test_599 = 1426,
        Test_600 = 1427,
        Test_603 = 1428,
        Test_606 = 1429,
        Test_607 = 1430,
        Test_609 = 1431,
        Test_610 = 1432,
        Test_611 = 1433,
        Test_612 = 1434,
        Test_629 = 1435,
        Test_630 = 1436,
        Test_644 = 1437,
        Test_645 = 1438,
        Test_648 = 1439,
        Test_649 = 1440,
        Test_656 = 1441,
        Test_657 = 1442,
        Test_665 = 1443,
        Test_666 = 1444,
        Test_668 = 1445,
        Test_674 = 1446,
        Test_675 = 1447,
        Test_678 = 1448,
        Test_681 = 1449,
        Test_682 = 1450,
        Test_685 = 1451,
        Test_770 = 1452,
        /// <summary>
        /// Values 1453 to 1456.
        /// </summary>
        Test_COMM_0_24 = 1453,
        Test_COMM_0_37 = 1454,
        Test_COMM_0_47 = 1455,
        Test_COMM_0_5 = 1456,
        /// <summary>
        /// Values 379 and 372. Among the Test_DP_* names, some point at TC_10_* members and some
        /// hold fixed numbers, such as 1459 and 1460 next, so compare them by value, not by name
        /// family.
        /// </summary>
        Test_DP_ATTENTION_A = TC_10_3_13_Proper_Pin_Assignment_Selection_DFPU_UFPD_Connected_To_Receptacle,
        Test_DP_ATTENTION_C = TC_10_3_7_Status_Update_Port_Resolution,
        Test_DP_ATTENTION_E_C = 1459,
        Test_DP_ATTENTION_E_C_IRQ = 1460,
        Test_DP_COMMON_PARAMS = 1461,
        Test_DP_CONFIGURE_A = TC_10_3_8_DP_Mode_Not_Compatible,
        Test_DP_CONFIGURE_C = TC_10_3_2_Cable_Determination,
        Test_DP_CONFIGURE_E_C = TC_10_4_1_DP_Connector_Disconnected,
        Test_DP_CONFIGURE_REC_A = TC_10_3_10_Time_from_Vbus_Vconn_on_to_UFP_Ready_Informative,
        Test_DP_CONFIGURE_REC_C = TC_10_3_4_Enter_Mode_Sequence_Fails_NACK_Response,
        Test_DP_CONFIGURE_REC_E_C = 1467,
        Test_DP_CONFIGURE_REC_E_C_IRQ = 1468,
        Test_DP_CONFIGURE_RES_A = TC_10_3_9_Displayport_Configure,
        Test_DP_CONFIGURE_RES_C = TC_10_3_3_Enter_Mode_Sequence_Fails_ACK_Response_Not_Sent,
        Test_DP_CONFIGURE_RES_E_C = TC_10_4_2_DP_Connector_Attached_to_DP_Source,
        Test_DP_CONFIGURE_RES_E_C_IRQ = TC_10_4_3_DP_Connector_Attached_to_DP_Sink_or_Disconnected,
        Test_DP_DFP_CONFIGURE_C = TC_10_2_1_Enter_Mode_ACK_Response,
        Test_DP_DFP_CONFIGURE_REC_C = TC_10_2_6_Proper_Pin_Assignment_Support_for_C_To_DP_Adaptor_Cables,
        Test_DP_DFP_CONFIGURE_RES_A = TC_10_2_2_Status_Update_Command,
        Test_DP_DFP_CONFIGURE_RES_C = TC_10_2_5_Proper_Pin_Assignment_Support_for_Receptacle_Based_Video_Sinks,
        Test_DP_DFP_UNPLUG_C = TC_10_2_8_Receptacle_based_Power_Consumer_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry,
        Test_DP_DFP_VDM_A = TC_10_2_9_Receptacle_Power_Consumer_Vconn_Swap_Response_After_DP_Alt_Mode_Entry,
        /// <summary>
        /// Value 1479, fixed.
        /// </summary>
        Test_DP_DISCOVER_IDENTITY_PARAM = 1479,
        /// <summary>
        /// Values 387, 386 and 388, the TC_11 members.
        /// </summary>
        Test_DP_DISPLAY_PORT_CAPABILITES_REQ_A = TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection,
        Test_DP_DISPLAY_PORT_CAPABILITES_REQ_C = TC_11_2_1_VBUS_VCONN_before_Attach_Detection,
        Test_DP_DISPLAY_PORT_CAPABILITES_REQ_E_C = TC_11_3_1_Adaptor_VBUS_and_VCONN_Tests,
        Test_DP_ENTER_MODE_PARAM_E_C = 1483,
        Test_DP_EXIT_MODE_PARAM_E_C = 1484,
        /// <summary>
        /// Values 377 and 371.
        /// </summary>
        Test_DP_FORCE_SELECT_A = TC_10_3_12_Proper_Pin_Assignment_Selection_DFP_Connected_To_Plug,
        Test_DP_FORCE_SELECT_C = TC_10_3_6_Status_Update,
        Test_DP_HPD_ASSERT_PORT_PARTNER_C = 1487,
        Test_DP_HPD_ASSERT_PORT_PARTNER_C_IRQ = 1488,
        Test_DP_HPD_ASSERT_PORT_PARTNER_E_C = 1489,
        Test_DP_MODELINE_C = TC_10_2_7_Proper_Pin_Assignment_Support_for_Adaptor_Cables_With_Protocol_Converters,
        /// <summary>
        /// Values 1491 to 1495.
        /// </summary>
        Test_DP_PIN_ATTENTION_C = 1491,
        Test_DP_PIN_C = 1492,
        Test_DP_PIN_STATUS_UPDATE_C = 1493,
        Test_DP_REQ_STATUS_UPDATE_A = 1494,
        Test_DP_REQ_STATUS_UPDATE_C = 1495,
        Test_DP_STATUS_UPDATE_A = TC_10_3_11_Proper_Pin_Assignment_Selection_DFP_Connected_To_Receptacle,
        Test_DP_STATUS_UPDATE_C = TC_10_3_5_DisplayPort_Not_Connected_At_UFP_U_Then_Connected,
        Test_DP_STATUS_UPDATE_E_C = 1498,
        Test_DP_STATUS_UPDATE_E_C_IRQ = 1499,
        /// <summary>
        /// Value 366.
        /// </summary>
        Test_DP_STATUS_UPDATE_PARAM = TC_10_3_1_Discover_SVIDs_ACK_DP_SID_IN_Arbitrary_Locations,
        Test_DP_STATUS_UPDATE_PARAM_A = 1501,
        Test_DP_STATUS_UPDATE_PARAM_C = TC_10_3_16_Receptacle_Power_Provider_Vconn_Swap_Response_After_DP_Alt_Mode_Entry,
        Test_DP_SVID_SUPPORTED_E_C = 1503,
        Test_DP_SVID_SUPPORTED_E_C_IRQ = 1504,
        Test_DP_UNPLUG_A = TC_10_3_14_Proper_Pin_Assignment_Selection_DFPU_UFPD_Connected_To_Plug,
        Test_DP_UNPLUG_C = 1506,
        Test_DP_VDM_A = TC_10_3_15_Receptacle_Power_Provider_Vconn_Swap_Response_Before_DP_Alt_Mode_Entry,
        Test_DP_VDM_C = 1508,
        /// <summary>
        /// Values 1509 to 1530.
        /// </summary>
        Test_DeviceSpec10_2 = 1509,
        Test_DeviceSpec11_1 = 1510,
        Test_DeviceSpec11_8 = 1511,
        Test_DeviceSpec12_1 = 1512,
        Test_DeviceSpec12_6 = 1513,
        Test_DeviceSpec13_1 = 1514,
        Test_DeviceSpec13_6 = 1515,
        Test_DeviceSpec14_1 = 1516,
        Test_DeviceSpec14_5 = 1517,
        Test_DeviceSpec15_1 = 1518,
        Test_DeviceSpec15_3 = 1519,
        Test_DeviceSpec16_1 = 1520,
        Test_DeviceSpec16_5 = 1521,
        Test_DeviceSpec17_1 = 1522,
        Test_DeviceSpec17_6 = 1523,
        Test_DeviceSpec18_1 = 1524,
        Test_DeviceSpec18_2 = 1525,
        Test_DeviceSpec1_1 = 1526,
        Test_DeviceSpec2_4 = 1527,
        Test_DeviceSpec3_1 = 1528,
        Test_DeviceSpec8_2 = 1529,
        Test_DeviceSpec9_1 = 1530,
        /// <summary>
        /// Values 1531 to 1552.
        /// </summary>
        Test_Deviceport1 = 1531,
        Test_EPRSPRTX = 1532,
        Test_EPR_07_15_DP_Pr_Src_DUT_PD_do_Send_EPR_Source_Capability_Message_PPS_with_EPR_Bit_Set = 1533,
        Test_EPR_0_22 = 1534,
        Test_EPR_0_23 = 1535,
        Test_EPR_0_24 = 1536,
        Test_EPR_0_36 = 1537,
        Test_EPR_0_37 = 1538,
        Test_EPR_0_38 = 1539,
        Test_EPR_0_50 = 1540,
        Test_EPR_4_19 = 1541,
        Test_EPR_4_21_NR_SRC_PPS_Maximum_Current = 1542,
        Test_EPR_6_11_DP_SNK_PE_EPR_Mode_Entry_Failed_No_EPR_Sink_Capabilities_after_success_no_Explicit_contract = 1543,
        Test_EPR_6_12_DP_SNK_PE_EPR_Mode_Entry_Failed_Source_Cannot_Source_Vconn_afteer_sucess_no_Explicit_contract = 1544,
        Test_EPR_6_19_NR_SRC_SideU_PPS_Require_OVP_Event = 1545,
        Test_EPR_7_19_DP_SRC_SNK_Source_Capabilities_Select_Invalid_Capability = 1546,
        Test_EPR_7_20_DP_SRC_SNK_Source_Capabilities_Select_and_Capabilities_Size_1025 = 1547,
        Test_EPR_7_21_DP_SRC_SNK_Source_Capabilities_Select_and_Capabilities_Size_20 = 1548,
        Test_EPR_7_56_DP_SRC_Explicit_to_Implicit_EPR_Contract = 1549,
        Test_EPR_7_62_DP_SRC_Implicit_to_Implicit_EPR_Source_Contract = 1550,
        Test_EPR_7_63_DP_SRC_Explicit_to_Implicit_EPR_Contract = 1551,
        Test_EPR_8_22_DP_Cab_PD_Cbl_Reset_Capability_Requirements = 1552,
        /// <summary>
        /// Values 1553 to 1569.
        /// </summary>
        Test_MFI_Spec_1_2_Default = 1553,
        Test_Mer_Spr_SNk_2_3_4_Get_Cable_Status = 1554,
        Test_PDMargedDev_3_6_2_Sink = 1555,
        Test_PDMergeDevSpec1_1_Support = 1556,
        Test_PDMergeDevSpec3_3_Support = 1557,
        Test_PDMergeDevSpec3_6_Source = 1558,
        Test_PDMergedDevSpec1_1_Dev = 1559,
        Test_PDMergedDevSpec3_3_Source = 1560,
        Test_PDMergedDev_3_6_2_Sink = 1561,
        Test_PDMergedDev_3_6_2_Source = 1562,
        Test_PDMerged_USBSpec5_2_1 = 1563,
        Test_PDMerged_USBSpec5_2_10 = 1564,
        Test_PDMerged_USBSpec5_3_3 = 1565,
        Test_PDMerged_USBSpec5_8_7 = 1566,
        Test_PDMerged_USBSpec5_9 = 1567,
        Test_Powerspec10_1 = 1568,
        Test_Powerspec10_2 = 1569,
        /// <summary>
        /// Values 1570 to 1591.
        /// </summary>
        Test_QC2_EntryExit_PDO6_1 = 1570,
        Test_QC2_EntryExit_PDO6_3_2 = 1571,
        Test_QC_2_2_2_1_Src = 1572,
        Test_QC_2_3_2_1_Src = 1573,
        Test_QC_DDev_2_1_2_1_Snk = 1574,
        Test_QC_DDev_2_3_2_1_Snk = 1575,
        Test_QC_DevInt_2_11_2_2 = 1576,
        Test_QC_DevInt_2_1_2_1 = 1577,
        Test_QC_Dev_2_1_2_1 = 1578,
        Test_QC_Dev_2_3_2_1 = 1579,
        Test_QC_For_PDMerged = 1580,
        Test_QC_HOST_SNK = 1581,
        Test_QC_HOST_SNK_2_2_2_2 = 1582,
        Test_QC_HOST_SNK_2_2_2_4 = 1583,
        Test_QC_HOST_SNK_2_2_2_6 = 1584,
        Test_QC_HostInt_2_1_2_1 = 1585,
        Test_QC_HostInt_2_4_2_2 = 1586,
        Test_QC_Host_DeviceSpec_16_1 = 1587,
        Test_QC_Port_DeviceSpec_33_1 = 1588,
        Test_QC_Port_DeviceSpec_33_3 = 1589,
        Test_QC_Port_DeviceSpec_34_1 = 1590,
        Test_QC_Port_DeviceSpec_34_3 = 1591,
        /// <summary>
        /// Values 1592 to 1597, in string-sort order, so 4_11 at 1592 precedes 4_3 at 1593.
        /// </summary>
        Test_SRC_EPR_PC_4_11 = 1592,
        Test_SRC_EPR_PC_4_3 = 1593,
        Test_SRC_EPR_PC_4_7 = 1594,
        Test_SRC_EPR_PC_4_8 = 1595,
        Test_SRC_EPR_PC_4_9 = 1596,
        Test_SRC_EPR_PC_5_9 = 1597,
        /// <summary>
        /// Values 1598 to 1616.
        /// </summary>
        Test_Spr_Mer_Src_3_0_1_EPR_PDO_Request_EPR_Src = 1598,
        Test_Sprmer_EPREPR_Src_3_12_Establihing_EPR_Contract_Atur = 1599,
        Test_Sprmer_EPR_1_3_3_ANnounce_USB_DATA_AMA = 1600,
        Test_Sprmer_Spr_3_0_2_Explicit_Contract_Spr_Snk = 1601,
        Test_TA_DPALT_COPS_I5 = 1602,
        Test_TA_DPALT_Override6 = 1603,
        Test_Tap_DeviceSpec_20_1 = 1604,
        Test_Tap_DeviceSpec_20_3 = 1605,
        Test_Tap_DeviceSpec_31_1 = 1606,
        Test_Tap_DeviceSpec_31_11 = 1607,
        Test_Tap_DeviceSpec_32_1 = 1608,
        Test_Tap_DeviceSpec_32_3 = 1609,
        Test_spr_Mer_GetSinkCablecapabilitites_9_5_1_Spr_Gets_EPR_cables_capabilities_And_Sends_sro_Request_EPR_source = 1610,
        Test_spr_Mer_PPS_1_11_1_EPR = 1611,
        Test_spr_Mer_PPS_1_12_1_EPR = 1612,
        Test_spr_Mer_PPS_1_15_1_EPR_EPS_status = 1613,
        Test_spr_Mer_PPS_1_8_1_EPR = 1614,
        Test_spr_Mer_PPS_1_8_1_EPR_CBL_Anounced_VDO = 1615,
        Test_spr_Mer_PPS_1_9_1_EPR = 1616,
        /// <summary>
        /// Values 1617 to 1621.
        /// </summary>
        Tx_Modulation_No_Ground_Shift = 1617,
        Tx_Modulation_With_Ground_Shift = 1618,
        Tx_Outside_Interframe_SOP = 1619,
        Tx_Outside_Interframe_SOP_Prime = 1620,
        Tx_Rise_Fall_Time = 1621,
        /// <summary>
        /// Value 1622.
        /// </summary>
        UNKNOWn = 1622,
        /// <summary>
        /// Values 1623 to 1630.
        /// </summary>
        USBPD_3_0_PowerDelivery_SwapTesting_42 = 1623,
        USBPD_MFi_PD2p0_Dr1_7_1_Unmanaged_PPS_Sink_Parameter_Test = 1624,
        USBPD_MFi_PD2p0_Dr1_7_1_Unmanaged_PPS_Source_Parameter_Test = 1625,
        USBPD_PD2_0 = 1626,
        USBPD_PD3_0_E_Marker = 1627,
        USBPD_PD3_0_Port_Partner = 1628,
        USBPD_PD3_0_Universal_Serial_Bus = 1629,
        USB_3_1_HOST_SSUsb_Test_11 = 1630,
        /// <summary>
        /// Values 1631 to 1642. Each name's suffix, 120 to 131, sits 1511 below its value.
        /// </summary>
        USB_PD3_0_BIST_Test_Data_Mode_120 = 1631,
        USB_PD3_0_BIST_Test_Data_Mode_121 = 1632,
        USB_PD3_0_BIST_Test_Data_Mode_122 = 1633,
        USB_PD3_0_BIST_Test_Data_Mode_123 = 1634,
        USB_PD3_0_BIST_Test_Data_Mode_124 = 1635,
        USB_PD3_0_BIST_Test_Data_Mode_125 = 1636,
        USB_PD3_0_BIST_Test_Data_Mode_126 = 1637,
        USB_PD3_0_BIST_Test_Data_Mode_127 = 1638,
        USB_PD3_0_BIST_Test_Data_Mode_128 = 1639,
        USB_PD3_0_BIST_Test_Data_Mode_129 = 1640,
        USB_PD3_0_BIST_Test_Data_Mode_130 = 1641,
        USB_PD3_0_BIST_Test_Data_Mode_131 = 1642,
        /// <summary>
        /// Values 1643 to 1648.
        /// </summary>
        USB_PD3_0_PowerEvent_Sink_107 = 1643,
        USB_PD3_0_PowerEvent_Source_106 = 1644,
        USB_PD3_0_QC3_Plus_7_20_1 = 1645,
        USB_PD3_0_QC3_Plus_7_20_2_9v_12v_20v = 1646,
        USB_PD3_FUNC_Cap_Mismatch_7_0 = 1647,
        USB_PD_3p6_Data_Reset_InSink_Tests_on_uut_19 = 1648,
        /// <summary>
        /// Values 715 and 708, the last and first IEC cases.
        /// </summary>
        USB_PD_4p0_IEC_Epr_AvsDiscoveryTest_Sink = IEC_Test_8_Incorrect_address,
        USB_PD_4p0_IEC_SourcePdo_Validation = IEC_Test_1_Message_corruption,
        /// <summary>
        /// Values 1651 to 1674.
        /// </summary>
        USB_PD_4p3_3_4_Cable_Plug_Get_Sink_Cap_Extended_Support_Not_Supported = 1651,
        USB_PD_4p4_3_Cable_Plug_Get_Source_Cap_Extended_Support_Not_Supported = 1652,
        USB_PD_4p4_4_Cable_Plug_Get_Source_Cap_Extended_Not_Supported = 1653,
        USB_PD_5p3_1_GoodCRC = 1654,
        USB_PD_5p3_2_NACK = 1655,
        USB_PD_7p1_Auto_Vconn_Discharge_2 = 1656,
        USB_PD_7p2_CableIDHwareReset = 1657,
        USB_PD_7p2_Discover_IDCable_2NumberofVDOs = 1658,
        USB_PD_7p2_Discover_SVID_Cable_Discovery_Cable_Softreset = 1659,
        USB_PD_7p2_Discover_SVID_Cable_Discovery_IDHeader_Activitytimeout = 1660,
        USB_PD_7p2_IdHeader_discoveryProcedure = 1661,
        USB_PD_7p2_IdHeader_discoveryProcedure_Prime_Cable_Response = 1662,
        USB_PD_EMCA_Receptacle_Input = 1663,
        USB_PD_USB_4_Audio_111_Audio_Request_Parameter_Test_w_PD__DRP_USB20DRP_Analog_Headphone_Isolated_Port_Debug_Accessory = 1664,
        USB_PD_USB_4_Audio_117_Audio_Request_Parameter_Test_w_Hub_Run_Time_Protocol_Change__DFP__DRP_USB20_and_USB_DRD_Embedded_Audio_Adapter = 1665,
        USB_PD_USB_4_Audio_130_Audio_Request_Parameter_Test_w_Hub_Run_Time_Source_Cap_Change_DFP = 1666,
        USB_PD_USB_4_Audio_133_DRP_Audio_Request_Parameter_Test_w_Runtime_Sink_Cap_change__DRP_USB20DRP_Dual_Role_Audio_App = 1667,
        USB_PD_USB_4_Audio_137_DRP_Audio_Request_Parameter_Test_w_Run_time_Source_Cap_change_DRP_Isolated_Port_USB2_0_and_USB_DRD_Dual_Role_Audio_App = 1668,
        USB_PD_USB_4_Audio_150_Audio_Request_Parameter_Test_w_Runtime_Sink_Cap_change_UFP_USB2_1_Analog_Headphone_Device = 1669,
        USB_PD_USB_4_Audio_154_Audio_Request_Parameter_Test_w_Run_time_Sink_Cap_change_UFP_Isolated_Port_USB_2_0_Analog_Headphone_Device = 1670,
        USB_PD_USB_4_Audio_175_Isolated_Port_Audio_Accessory_Audio_Set_state_Command_Test_With_PD = 1671,
        USB_PD_USB_4_Audio_200_Isolated_Port_Audio_Accessory_Audio_Get_state_Command_Test_With_PD = 1672,
        USB_PD_USB_4_Audio_209_100_Prohibited_sequence_Test_With_PD_UFP_USB2_0_Analog_Headphone_Isolated_Port_Device = 1673,
        USB_PD_USB_4_Audio_212_Audio_Request_Parameter_Test_w_PD_UFP_USB2p0_Analog_Headphone_Device_Multi_Role_Port_Isolated_Port = 1674,
        /// <summary>
        /// Values 1675 to 1684, in string-sort order: Test_1 is 1675, Test_10 is 1676 and Test_2 is
        /// 1677.
        /// </summary>
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_1 = 1675,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_10 = 1676,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_2 = 1677,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_3 = 1678,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_4 = 1679,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_5 = 1680,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_6 = 1681,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_7 = 1682,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_8 = 1683,
        USB_Type_C_Rev_2_3_Robustness_Compliance_Test_9 = 1684,
        /// <summary>
        /// Values 712 and 709.
        /// </summary>
        Unacceptable_Delay_Message = IEC_Test_5_Unacceptable_delay_of_message,
        Unexpected_Message_Repetition = IEC_Test_2_Unintended_repetition_of_a_message,
        /// <summary>
        /// Values 1687 to 1689.
        /// </summary>
        UnknownEnum = 1687,
        VCONNPwrTestStd = 1688,
        VCONNPwrTestStdEx = 1689,
        /// <summary>
        /// Value 1690, separate from VDM_Discover_ID_Fields_Check_E1 (106) on the next line.
        /// </summary>
        VDM3_Fields_Checks_Discover_Identity = 1690,
        /// <summary>
        /// Values 106 and 107.
        /// </summary>
        VDM_Discover_ID_Fields_Check_E1 = TD_PD_VDM3_E1_Fields_Checks_Discover_Identity,
        VDM_Unrecognized_VID_in_Unstructured_VDM_E2 = TD_PD_VDM3_E2_Unrecognized_VID_in_Unstructured_VDM,
        /// <summary>
        /// Values 1693 to 1695.
        /// </summary>
        VF_SINKPDO_04_Verify_Array_One_PDO_Only = 1693,
        VRCHECK_PPSPDO_Cable_discovery_DFP = 1694,
        ValidateSPRFixedSrcPDO = 1695,
        /// <summary>
        /// Values 1696 to 1703.
        /// </summary>
        eDET_TD_60V_DET_038 = 1696,
        eDET_attach_detach_for_every_2mS = 1697,
        eFUN_PD_Messages_2_0 = 1698,
        eMERGED_PD_BuiltIn_Test = 1699,
        eRAW_DATA_CAPTURE = 1700,
        eRAW_DATA_CAPTURE_EXIT_FROM_QC4 = 1701,
        eSPT_10_2_Validate_No_Significant_Change_In_NFC_Message_VBUS_Voltages_For_New_SVIDs = 1702,
        eSPT_BUILT_IN_TEST = 1703,
        /// <summary>
        /// Values 1704 to 1706.
        /// </summary>
        normalDataRoleSwap_UFP_ChunkedR2 = 1704,
        normalDataRoleSwap_UFP_UnChunkedR2 = 1705,
        randomDeviceNum_A1725 = 1706,
        /// <summary>
        /// Values 1707 and 1708, fixed; the VDMD cases with the same wording are 213 and 214.
        /// </summary>
        tVDMSenderResponse_Deadline_Discover_Identity = 1707,
        tVDMSenderResponse_Timeout_Discover_Identity = 1708,
        /// <summary>
        /// Values 1709 to 1712.
        /// </summary>
        PTN_SPR_NE_SINK_I_09_RDO_ACCEPT_OVER_CURRENT = 1709,
        PTN_SPR_NE_SINK_I_10_RDO_ACCEPT_OVERCURRENT_FAIL_UNAPROPRIATE_INDETERMINATE_CONFIG = 1710,
        USBPD_Functionality = 1711,
        USB_PD_Revision_3_0_ControllerSelfTest = 1712,
        /// <summary>
        /// Values 19 to 31 in order, the protocol members of the source region; PT_13_12_2, for
        /// example, is 20.
        /// </summary>
        PT_13_12_1_BMC_PROT_SEQ_GETCAPS = TDA_2_2_1_BMC_PROT_SEQ_GETCAPS,
        PT_13_12_2_BMC_PROT_SEQ_CHKCAP_P_PC = TDA_2_2_2_1_BMC_PROT_SEQ_CHKCAB_P_PC,
        PT_13_12_3_BMC_PROT_SEQ_NOMRK_P_PC = TDA_2_2_2_2_BMC_PROT_SEQ_CHKCAP_NOMRK_P_PC,
        PT_13_12_4_BMC_PROT_SEQ_CHKCAB_CP_ACC = TDA_2_2_2_3_BMC_PROT_SEQ_CHKCAP_CP_ACC,
        PT_13_12_5_BMC_PROT_SEQ_NOMRK_CP_ACC = TDA_2_2_2_4_BMC_PROT_SEQ_CHKCAP_NOMRK_CP_ACC,
        PT_13_12_6_BMC_PROT_SEQ_DRSWAP = TDA_2_2_3_BMC_PROT_SEQ_DRSWAP,
        PT_13_12_7_BMC_PROT_SEQ_VCSWAP = TDA_2_2_4_BMC_PROT_SEQ_VCSWAP_DFP,
        PT_13_12_8_BMC_PROT_DISCOV = TDA_2_2_5_BMC_PROT_DISCOV,
        PT_13_12_9_BMC_PROT_SEQ_PRSWAP = TDA_2_2_6_BMC_PROT_SEQ_PRSWAP,
        PT_13_12_10_BMC_PROT_BIST_NOT_5V_SRC = TDA_2_2_7_BMC_PROT_BIST_NOT_5V_SRC,
        PT_13_12_11_BMC_PROT_REV_NUM = TDA_2_2_8_BMC_PROT_REV_NUM,
        PT_13_12_12_BMC_PROT_GSC_REC = TDA_2_2_9_BMC_PROT_GSC_REC,
        PT_13_12_13_BMC_PROT_IGN_PPS = TDA_2_2_10_BMC_PROT_IGN_PPS,
        /// <summary>
        /// Value 329.
        /// </summary>
        QC40_HARD_RESET = QC4_TID_14_Hard_reset_test,
        /// <summary>
        /// Values 409 and 410, then 414 to 417 and 421 to 424 across these ten lines.
        /// </summary>
        QC_LG_TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly = TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly,
        QC_LG_TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly = TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly,
        QC_LG_TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V = TC_21_Verify_CC1_CC2_during_Transition_5V_to_12V,
        QC_LG_TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V = TC_22_Verify_CC1_CC2_during_Transition_12V_to_9V,
        QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange = TC_23_Upper_Bound_of_Dp_TglitchModeChange,
        QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange = TC_24_Upper_Bound_of_Dm_TglitchModeChange,
        QC_LG_TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dplus_Tglitch_cont_change = TC_28_Tv_cont_change_and_Vbus_cont_step_at_Upper_bound_of_Dp_Tglitch_cont_change,
        QC_LG_TC_29_Lower_Bound_of_D_plus_Tglitch_cont_change = TC_29_Lower_Bound_of_Dp_Tglitch_cont_change,
        QC_LG_TC_30_Lower_Bound_of_DPlus_Tinactive = TC_30_Lower_Bound_of_Dp_Tinactive,
        QC_LG_TC_31_Cumulative_tolerance_of_Vbus_cont_step = TC_31_Cumulative_tolerance_of_Vbus_cont_step,
        /// <summary>
        /// Values 435 and 437.
        /// </summary>
        Qc_2_0_Transition_from_Load_Point_A_to_Load_Point_B = TC_41_Transition_from_Load_Point_A_to_Load_Point_B,
        Qc_2_0_QC_and_USB_PD_transition = TC_43_QC_and_USB_PD_transition_test,
        /// <summary>
        /// Value 187.
        /// </summary>
        TD_PD_PC_E6_Externally_Powered_Bit_Usage = TD_PD_PC_E6_Unconstrained_Power_Bit_Usage,
        /// <summary>
        /// Values 1713 to 1721.
        /// </summary>
        Functional_BC1_2 = 1713,
        Functional_Dev_Data_Sig1 = 1714,
        Functional_HostPDO = 1715,
        Functional_SPD_Suspend = 1716,
        PD_VIF_001 = 1717,
        PD_VIF_002 = 1718,
        QC40_ALT_VIF = 1719,
        QC40_PPS_MAIN = 1720,
        TC_PD30_UFCS_START_CL = 1721,
        // The markers around the MFi test cases under the names MFiTestFactory bounds its run by.
        TEST_ID_MFI_APPLE_TEST_CASE_12_14_4__1 = START_MFi, TEST_ID_MFI_APPLE_TEST_CASE_12_14_4__7 = STOP_MFi,
        /// <summary>
        /// Values 1726 and 1727.
        /// </summary>
        VDPWR_VALIDATION_PROPRTY_PARAMETERS_CHECK = 1726, VDPWR_TEST_SINK_PARAM_BATCH_UPDTE = 1727,
        /// <summary>
        /// Values 1728 and 1729. DP_CTS_Mode is a separate 799.
        /// </summary>
        CTS_Mode = 1728, C2Sniffer = 1729,
        // Upper bound of the cases CB_TestEngine runs (from CB_TID_9_Off_Mode): the CB group's end marker.
        CB_TID_9_Prohibited_Slew_Rate = STOP_CB,
        /// <summary>
        /// These twelve cover 170 to 181 in order, one per SNK case.
        /// </summary>
        TSTCASE_PD_SNK_SinkWaitCapTimer_Deadline = TD_PD_SNK_E1_SinkWaitCapTimer_Deadline,
        TSTCASE_PD_SNK_SinkWaitCapTimer_Timeout = TD_PD_SNK_E2_SinkWaitCapTimer_Timeout,
        TSTCASE_PD_SNK_Request_Sent_Timely = TD_PD_SNK_E3_Request_Sent_Timely,
        TSTCASE_PD_SNK_Request_Fields_Checks = TD_PD_SNK_E4_Request_Fields_Checks,
        TSTCASE_PD_SNK_SenderResponseTimer_Deadline_Accept = TD_PD_SNK_E5_SenderResponseTimer_Deadline_Accept,
        TSTCASE_PD_SNK_SenderResponseTimer_Timeout_Accept = TD_PD_SNK_E6_SenderResponseTimer_Timeout_Accept,
        TSTCASE_PD_SNK_PSTransitionTimer_Deadline = TD_PD_SNK_E7_PSTransitionTimer_Deadline,
        TSTCASE_PD_SNK_PSTransitionTimer_Timeout = TD_PD_SNK_E8_PSTransitionTimer_Timeout,
        TSTCASE_PD_SNK_GetSinkCap_in_Place_of_Accept = TD_PD_SNK_E9_GetSinkCap_in_Place_of_Accept,
        TSTCASE_PD_SNK_GetSinkCap_in_Place_of_PS_RDY = TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY,
        TSTCASE_PD_SNK_PDO_Transition = TD_PD_SNK_E11_PDO_Transition,
        TSTCASE_PD_SNK_Compatibility_with_PD3_Source = TD_PD_SNK_E12_Compatibility_with_PD3_Source,
        /// <summary>
        /// Values 441 and 442.
        /// </summary>
        TBT_4Port_HostPowerCapacity = TBT_2_1_Power_Capacity_Host, TBT_4Port_DevicePowerCapacity = TBT_2_2_Power_Capacity_Device,
        /// <summary>
        /// Values 1732 and 1733.
        /// </summary>
        TBT_4Port_Host_Sleep_Mode_Pwr_Capability = 1732, TBT_4Port_Host_PwrCapacity_In_Sleep_Mode = 1733,
        /// <summary>
        /// The first name resolves to 441 through TBT_4Port_HostPowerCapacity, and the second to
        /// 1194. TBT_2_11_Host_Charging_Power_consumption_Test is 451.
        /// </summary>
        TBT_2_11_Hos_Four_Power_Cap = TBT_4Port_HostPowerCapacity, TBT_4_2_Minimun_PDO_Check_Four_Port = TBT_4_2_Minimum_PDO_Check_Four_Port,
        /// <summary>
        /// Value 1195.
        /// </summary>
        TBT_4_3_Power_Check_UUT_Sleep_Mode = TBT_4_3_Power_Check_in_UUT_Sleep_Mode,
        /// <summary>
        /// Values 1734 to 1736.
        /// </summary>
        CHIPIDandFWRevisionWithoutCablePlug = 1734, AlternateModeChipInfoTest = 1735, Common_Check_PD_5_Check_Unexpected_Messages = 1736,
        // Cases the GoodCRC common check (COMMON.CHECK.PD.3) treats apart.
        CBStep6_5A = 1790, CBStep6_5B = 1791, BRGoodCRCStep20B = 1792,
        /// <summary>
        /// Values 1737 to 1740.
        /// </summary>
        UUT_RED_USBPD_2_0_TEST_PROC_8_16_2_2_NOT_SUPPORTED_SEND_VCONN_SWAP = 1737,
        UUT_RED_USBPD_3_0_TEST_PROC_8_16_2_2_1_NOT_SUPPORTED_SEND_VCONN_SWAP_TO_OFF = 1738,
        UUT_RED_USBPD_3_0_TEST_PROC_8_16_2_2B_SUPPORTED_SEND_VCONN_SWAP_TO_ON = 1739,
        UUT_RED_USBPD_3_0_TEST_PROC_8_16_2_2F_SUPPORTED_SEND_VCONN_SWAP_TO_OFF_EXPLICIT_CONTRACT = 1740,
        /// <summary>
        /// Values 1741 and 1742.
        /// </summary>
        USB_Comp_Test_Source_Capabilities_Message_Response_Uninterruptible_Power_or_PPS_Suppor = 1741,
        USB_Comp_Test_Source_Capabilities_Message_Response_Uninterruptible_Power_or_PPS_Suppor_For_EPR_Mode = 1742,
        /// <summary>
        /// Values 1743 and 1744 end the declaration, but the largest value is 1792, from the CBStep
        /// line earlier. Code that takes the last declared member as the maximum would therefore
        /// stop short of 1790 to 1792.
        /// </summary>
        Cable_ElecMarker_SOP_MarginResult_Pass = 1743, Cable_ElecMarker_SOPPrim_MarginResult_Pass = 1744,
    }
}
