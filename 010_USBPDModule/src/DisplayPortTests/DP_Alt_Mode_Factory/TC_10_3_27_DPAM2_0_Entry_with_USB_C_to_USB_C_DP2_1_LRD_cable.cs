/*
 * Checks a captured USB PD trace for a DisplayPort Alt Mode 2.0 entry through an active cable, and
 * produces one result group for each entry in the supported PD mode dictionary. PreConfigure first
 * reads three VIF fields and marks the test NotApplicable unless all three match. Validate then
 * handles each cycle in the same way. It finds that cycle's AMS bounds and its VBUS-on and first
 * Source_Capabilities indices, then runs a fixed chain of checks that share one
 * CurrentIterationDetails. Several checks move its iStAmsList forward, so each later search starts
 * after the sequence just matched. A check runs only if the gating checks before it succeeded, but
 * every result object is attached at the end either way.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// TC-10-3-27(B). DPAM2:0 Entry with USB-C to USB-C DP2.1 LRD cable.
    /// </summary>
    class TC_10_3_27_DPAM2_0_Entry_with_USB_C_to_USB_C_DP2_1_LRD_cable : DPAltModeTestCases
	{
        /// <summary>
        /// Adds no state of its own; all four helpers go straight to the DPAltModeTestCases base.
        /// </summary>
        public TC_10_3_27_DPAM2_0_Entry_with_USB_C_to_USB_C_DP2_1_LRD_cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        { }

        /// <summary>
        /// Returns false and records NotApplicable with a reason when the device type, DP
        /// capability or DPAM version does not fit. Otherwise it returns whatever base.PreConfigure
        /// returns. For example, Device_Host with UFP_D_only and DPAM_2_0 passes all three gates
        /// and reaches the base call.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bStatus = false;
            try
            {
                // One call supplies all three VIF values that the gates below compare.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dp_Alt_Mode_Device_Type, out SOP_DP_Capability sOP_DP_Capability, out DPAM_Version dpam_Version);

                // Only Host_Device and Device_Host pass this gate; any other device type ends
                // preconfiguration here.
                if (dp_Alt_Mode_Device_Type != DP_Alt_Mode_Device_Type.Host_Device && dp_Alt_Mode_Device_Type != DP_Alt_Mode_Device_Type.Device_Host)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Alt_Mode_Device_Type - {dp_Alt_Mode_Device_Type.DeclaredName()}");
                }
                // Only DFP_D_UFP_D and UFP_D_only are accepted as the SOP DP capability.
                if (sOP_DP_Capability != SOP_DP_Capability.DFP_D_UFP_D && sOP_DP_Capability != SOP_DP_Capability.UFP_D_only)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Capability - {sOP_DP_Capability.DeclaredName()}");
                }
                // The version must be exactly DPAM_2_0.
                if (dpam_Version != DPAM_Version.DPAM_2_0)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Version - {dpam_Version.DeclaredName()}");
                }
                // Reached only after all three gates pass, so base configuration never runs for a
                // product that does not qualify.
                bStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                // An exception is logged and bStatus stays false, so the caller sees
                // preconfiguration as unsuccessful.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Writes NotApplicable and the reason text into ObjTestResults, then returns false so
        /// PreConfigure can return the value directly.
        /// </summary>
        private bool MarkTestAsNotApplicable(string reason)
        {
            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
            ObjTestResults.UpdateTestDesc(reason);
            return false;
        }


        /// <summary>
        /// Adds nothing beyond the base configuration except logging any exception, which leaves
        /// the result false.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = false;
            try
            {
                bStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Builds a top-level result named after this class and adds one child group per mode
        /// cycle. If the mode dictionary is missing, or an exception occurs, it returns whatever
        /// has been collected so far.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult testResult = new PDTestResult(this.GetType().Name);
            try
            {
                base.Validate();
                // With no supported-mode details or no index dictionary, the result is returned
                // with no child groups.
                if (ObjValHelp.m_SupportedPDModes_Details?.DictPDModeIndex == null)
                {
                    return testResult;
                }
                var keyValuePairs = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop index i serves as the cycle number for the index lookups and for the
                // SOP'' checks further down. Only i == 1 is labelled "Cycle 2", so with three
                // entries, indices 0 and 2 both get the "Cycle 1" label.
                for (int i = 0; i < keyValuePairs.Count; i++)
                {
                    PDTestResult valTestResult;
                    if (i == 1)
                    {
                        valTestResult = new PDTestResult("PD3 Mode Active cable Cycle 2");
                    }
                    else
                    {
                        valTestResult = new PDTestResult("PD3 Mode Active cable Cycle 1");
                    }
                    // Both lists are read from the port A streamer on every pass. If either is
                    // null, that cycle is skipped without adding a group.
                    List<NorveVo.AMS_validation.AtomicMessageSequence> totamsList = ObjTstrUtil?.StrmServ?.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.TotalmsgList;
                    if (totamsList == null || totalMsgList == null)
                    {
                        continue;
                    }
                    // All sub-results are created before any check runs. This lets the attach
                    // block below add every one of them, even those whose checks were never
                    // reached.
                    PDTestResult tVBUSOnTestResult = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult valDFPUUTSop1DiscoverID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult valUUTPDContract = new PDTestResult("Explicit PD Contract check");
                    PDTestResult valSOP1DiscoverID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} Header and Active Cable VDO check");
                    PDTestResult discidSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult discSVIDSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check");
                    PDTestResult discModeSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check");
                    // It has the same name as discModeSOP1, but the two are filled by different
                    // checks: discModeSOP1 by Validate_UUT_DiscMode_Resp_SOP1 and this one by
                    // ValidateDiscoverModeSOP1.
                    PDTestResult valdiscModeSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check");
                    PDTestResult discModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check");
                    PDTestResult discSVIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check");
                    PDTestResult enterModevalTestRes = new PDTestResult($"{VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult dpStatus = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPort_Status_Update.DeclaredName()} check");
                    PDTestResult dpConfiguration = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult excCable = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()}and {SOP_TYPE.SOP2.DeclaredName()} {VDM_CMD.DisplayPort_Configure.DeclaredName()} check");
                    PDTestResult displayVTestResult = new PDTestResult($"{VDM_CMD.DisplayPort_Configure.DeclaredName()} check");
                    // These start and stop AMS indices are set for cycle i by GetAMSStSpInd.
                    // iOccurrence stays 0 in this method and is passed to every check that takes
                    // it.
                    int iStSpInd = -1;
                    int iSPStInd = -1;
                    int iOccurrence = 0;
                    PDMessage sop1DiscoverIdAckPdMsg = null;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStSpInd, out iSPStInd, totamsList);
                    // Gives the packet indices of the first VBUS-on event and the first
                    // Source_Capabilities for cycle i. Both feed the timing check and
                    // CurrentIterationDetails.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int firstVBUSOnIndex, out int firstCapIndex, totalMsgList);
                    // This timing result is recorded only in tVBUSOnTestResult, because the
                    // contract check overwrites bStatus before anything tests it.
                    bool bStatus = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(tVBUSOnTestResult, totalMsgList, firstVBUSOnIndex, firstCapIndex);
                    // Its return value is not kept, so this SOP' Discover Identity check never
                    // gates the chain.
                    ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valDFPUUTSop1DiscoverID, totalMsgList, iStSpInd, iSPStInd, iOccurrence, firstVBUSOnIndex, firstCapIndex);
                    // This object is the state shared by the chain. Checks read the message list,
                    // AMS list and bounds from it, and some of them reassign iStAmsList to the AMS
                    // they matched.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMsgList, firstVBUSOnIndex, firstCapIndex, totamsList, iStSpInd, iSPStInd);
                    // The explicit contract check is the first gate; if it fails, every later
                    // check in this cycle is skipped.
                    bStatus = ObjValHelp.Initial_UUT_PDC_Check(valUUTPDContract, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out NorveVo.AMS_validation.AtomicMessageSequence uutPDContractAtomicMessageSequence);
                    if (bStatus)
                    {
                        // This method returns nothing, so its outcome does not gate the chain. It
                        // can still move iStAmsList forward before the SOP search.
                        Validate_SOP1_DiscID_Resp_Fields(valSOP1DiscoverID, totalMsgList, iOccurrence, objCurrentIterationDetail);
                        bStatus = Validate_UUT_DiscID_Resp_SOP(discidSOP, iOccurrence, objCurrentIterationDetail);
                        if (bStatus)
                        {
                            bStatus = Validate_UUT_DiscSVID_Resp_SOP1(discSVIDSOP1, iOccurrence, objCurrentIterationDetail);
                            if (bStatus)
                            {
                                // Receives the callee's out value named iOccurrence: 1 when a
                                // Thunderbolt Discover Modes reply was matched, 0 otherwise. That
                                // value is then passed as the occurrence argument of
                                // ValidateDiscoverModeSOP1.
                                bStatus = Validate_UUT_DiscMode_Resp_SOP1(discModeSOP1, out int ufpFwVersion, objCurrentIterationDetail, out int ActiveCompTBT);
                                if (bStatus)
                                {
                                    // On success, sop1DiscoverIdAckPdMsg holds the SOP'
                                    // DisplayPort Discover Modes reply; otherwise it stays null.
                                    bStatus = ValidateDiscoverModeSOP1(valdiscModeSOP1, ufpFwVersion, objCurrentIterationDetail, ref sop1DiscoverIdAckPdMsg);
                                    if (bStatus)
                                    {
                                        // The AMS matched here supplies the lower AMS index for
                                        // the SOP Discover Modes search in the next step.
                                        bStatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(discSVIDSOP, iOccurrence, objCurrentIterationDetail, out NorveVo.AMS_validation.AtomicMessageSequence discSVIDAms_SOP);
                                        if (bStatus)
                                        {
                                            // Fails when no SOP Discover Modes reply after the
                                            // SVID AMS carries the DisplayPort SID, which stops
                                            // the chain before Enter Mode.
                                            bStatus = ValidateDiscoverMode_SOP(discModeSOP, iOccurrence, objCurrentIterationDetail, discSVIDAms_SOP);
                                            if (bStatus)
                                            {
                                                NorveVo.AMS_validation.AtomicMessageSequence enterModeAmsSeq = new NorveVo.AMS_validation.AtomicMessageSequence();
                                                // Passes the cycle index so that SOP'' Enter Mode is
                                                // also checked when i == 1. The ref argument
                                                // receives the SOP Enter Mode AMS, which the DP
                                                // Status check uses next.
                                                bStatus = Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(i, enterModevalTestRes, totalMsgList, iOccurrence, objCurrentIterationDetail, ref enterModeAmsSeq);
                                                if (bStatus)
                                                {
                                                    // The DP Status AMS found here is the anchor for the
                                                    // SOP DP Configure check.
                                                    bStatus = ObjValHelp.Validate_DP_Status(dpStatus, iOccurrence, objCurrentIterationDetail, enterModeAmsSeq, out NorveVo.AMS_validation.AtomicMessageSequence dpStatusAms);
                                                    if (bStatus)
                                                    {
                                                        Validate_DPConfigure_SOP_SOP1_SOP2(i, displayVTestResult, iOccurrence, objCurrentIterationDetail, dpStatusAms);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This attach order is the order in which the sub-checks appear in the cycle's
                    // group.
                    ObjValHelp.AddTestResult(valTestResult, tVBUSOnTestResult);
                    ObjValHelp.AddTestResult(valTestResult, valDFPUUTSop1DiscoverID);
                    ObjValHelp.AddTestResult(valTestResult, valUUTPDContract);
                    ObjValHelp.AddTestResult(valTestResult, valSOP1DiscoverID);
                    ObjValHelp.AddTestResult(valTestResult, discidSOP);
                    ObjValHelp.AddTestResult(valTestResult, discSVIDSOP1);
                    ObjValHelp.AddTestResult(valTestResult, discModeSOP1);
                    ObjValHelp.AddTestResult(valTestResult, valdiscModeSOP1);
                    ObjValHelp.AddTestResult(valTestResult, discSVIDSOP);
                    ObjValHelp.AddTestResult(valTestResult, discModeSOP);
                    ObjValHelp.AddTestResult(valTestResult, enterModevalTestRes);
                    ObjValHelp.AddTestResult(valTestResult, excCable);
                    ObjValHelp.AddTestResult(valTestResult, dpConfiguration);
                    ObjValHelp.AddTestResult(valTestResult, dpStatus);
                    ObjValHelp.AddTestResult(valTestResult, displayVTestResult);
                    // Adds one group per processed cycle to the top-level result.
                    testResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Groups already added for earlier cycles remain in
                // the returned result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }

        /// <summary>
        /// Finds the UUT's SOP' Discover Identity exchange. When the exchange has an expected
        /// element, it checks the receiver response timing, records a pass, then compares the ID
        /// Header, Active Cable VDO1 and VDO2 against expected-value masks. It returns nothing; its
        /// only lasting effect on the chain is moving iStAmsList to the matched AMS.
        /// </summary>
        private void Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult
            , List<PDMessage> totalMsgList
            , int iOccurrence
            , CurrentIterationDetails objCurrentIterationDetail)
        {
            PDMessage valMsg = null;
            NorveVo.AMS_validation.AtomicMessageSequence inputSeq = null;
            bool bStatus = false;
            try
            {
                // The false argument and SOP1 are passed unchanged to the shared sequence search,
                // which also fills valMsg and inputSeq through ref.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Discover_ID, VDM_CMD.Discover_Identity, VDM_CMD_Type.DFPInitiating, ref valMsg, ref inputSeq, false, SOP_TYPE.SOP1);
                // Requires a matched message and at least one expected AMS element, because
                // element 0 is read next.
                if (bStatus && valMsg != null && inputSeq?.ExpAMS?.AmsElement?.Count > 0)
                {
                    // Index of the message obtained for the first expected element. The bounds
                    // test keeps the list access in range; for example, an index of 5 with 5
                    // messages skips the timing check but not the field checks.
                    var elementsIndex = inputSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (elementsIndex >= 0 && elementsIndex < totalMsgList.Count)
                    {
                        var receiverResponseMessage = totalMsgList[elementsIndex];
                        ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, receiverResponseMessage, valMsg);
                    }
                    // Passed is recorded before the three field checks below, which write into
                    // this same result afterwards.
                    valTestResult.UpdateTestResult(TestResult.Passed);
                    valTestResult.UpdateTestDesc($"{AppFrameWork.TestResult.Passed.DeclaredName()}{OriginType.UUT.DeclaredName()} responded for {SOP_TYPE.SOP1.DeclaredName()}" +
                                 $"{string.Format("{0} message with {1}..{2}{3}", VDM_CMD.Discover_Identity.DeclaredName(), valMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, valMsg.ActualGlobalIndex)}");
                    // Expected ID Header field values for the SOP' reply, with the vendor ID
                    // expected to equal PDSpecLimits.DP_GRLVID.
                    VDMFieldsDataModel mask = new VDMFieldsDataModel() { Data_cable_host = 0, Data_Cab_Usb_Dev = 0, productype_UFP = 4, ModalOpp = 1, SOP1Reserved = 0, connectorType = 0, Reserved = 0, usb_VID = PDSpecLimits.DP_GRLVID };
                    mask.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, valMsg, mask, true, SOP_TYPE.SOP1);
                    // A fresh mask for Active/Passive Cable VDO1; isDiscID is set again because
                    // the object is replaced.
                    mask = new VDMFieldsDataModel() { HWVersion = 0, FWVersion = 1, VDOVersion = 3, TypeCPlugtoTypeCCaptive = 2, EPR = 0, CableLatency = 2, CableTerminationType = 3, MaxVBUSVltg = 0, SBU_Supported = 0, SBU_Type = 1, VBUSCurntHandlingCap = 2, VBUS_Through_Cable = 0, SOP2_Controller_Present = 1, USB_HighSpeed = new List<int>() { 2 }, ListOfReserved = new List<int>() { 0 } };
                    mask.isDiscID = true;
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, valMsg, mask, true, SOP_TYPE.SOP1);
                    // Mask for Active Cable VDO2. List-typed fields carry their expected values as
                    // lists, such as 85 and 105 for the two temperature fields.
                    mask = new VDMFieldsDataModel() { Maximum_Operating_Temperature = new List<int>() { 85 }, Shutdown_Temperature = new List<int>() { 105 }, Reserved = 0, U3_CLd_Power = new List<int>() { 0 }, U3_to_U0_transition_mode = 1, PhysicalConnection = 0, Active_Element = 0, USB4_Supported = 0, USB_2_0_Hub_Hops_Consumed = new List<int>() { 0 }, USB_2_0_Supported = 0, USB_3_2_Supported = 0, USB_Lanes_Supported = 0, Optically_Isolated_Active_Cable = 0, USB4_Asymmetric_Mode = 0, USB_Gen = 1 };
                    ObjValHelp.ValidateCableDiscoverIDRespActiveVDO2(valTestResult, valMsg, mask, true, SOP_TYPE.SOP1);
                    // Moves the shared start index to this AMS so later searches begin from the
                    // cable's Discover Identity exchange.
                    objCurrentIterationDetail.iStAmsList = inputSeq.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Checks the UUT's SOP Discover Identity reply: the ID Header is compared against a mask,
        /// then the UFP VDO is located and compared against a second mask. The return value comes
        /// from the sequence search only, so field mismatches are recorded in the result but do not
        /// stop the chain.
        /// </summary>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                PDMessage valMsg = null;
                NorveVo.AMS_validation.AtomicMessageSequence inputSeq = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult
                   , objCurrentIterationDetail.msgList
                   , iOccurrence
                   , objCurrentIterationDetail.iStAmsList
                   , objCurrentIterationDetail.iSPAmsList
                   , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Discover_ID
                   , VDM_CMD.Discover_Identity
                   , VDM_CMD_Type.DFPInitiating
                   , ref valMsg
                   , ref inputSeq, false, SOP_TYPE.SOP);
                if (bStatus && valMsg != null)
                {
                    // Expected ID Header values for the SOP reply; they differ from the SOP' mask
                    // in several fields, including product type and connector type.
                    VDMFieldsDataModel mask = new VDMFieldsDataModel() { Data_cable_host = 0, Data_Cab_Usb_Dev = 1, productype_UFP = 2, ModalOpp = 1, productype_DFP = 0, connectorType = 2, Reserved = 0, usb_VID = PDSpecLimits.DP_GRLVID };
                    mask.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, valMsg, mask, true, SOP_TYPE.SOP);
                    mask = new VDMFieldsDataModel() { UFPVDOVersion = 3, Reserved = 0, Device_Capability_UFP_VDO = 5, connectorType = 0, VCONNPower = 0, VCONNRequired = 0, VBUSRequired = 0, AlternateModes = 2, USB_HighSpeed = new List<int>() { 2 } };
                    mask.isDiscID = true;
                    int ufpIndex = -1;
                    // Searches the payload elements for the first one whose description, up to the
                    // first colon, is exactly "UFP VDO". For example, a description of "UFP VDO:
                    // 0x..." at position 2 gives ufpIndex 2.
                    if (valMsg.PdoList != null)
                    {
                        for (int i = 0; i < valMsg.PdoList.Count; i++)
                        {
                            var pdoDesc = valMsg.PdoList[i].PdoDesc?.ToString();
                            // Split always returns at least one part, so a description with no
                            // colon is compared as a whole.
                            if (pdoDesc != null && pdoDesc.Split(':')[0] == "UFP VDO")
                            {
                                ufpIndex = i;
                                break;
                            }
                        }
                    }
                    // If no UFP VDO element is found, the result is marked Failed, but bStatus
                    // stays true and the chain continues.
                    if (ufpIndex >= 0)
                    {
                        ObjValHelp.Validate_UFP_VDO(valTestResult, valMsg, mask, true, ufpIndex);
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        valTestResult.UpdateTestDesc("UFP VDO not found in Discover ID response.");
                    }
                    // Moves the shared start index forward to this Discover Identity AMS.
                    objCurrentIterationDetail.iStAmsList = inputSeq.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Finds the SOP' Discover SVIDs exchange and checks that the reply lists the DisplayPort
        /// SVID. The shared start index is not moved here.
        /// </summary>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                NorveVo.AMS_validation.AtomicMessageSequence discidAtomicMessageSequence = null;
                PDMessage valMsg = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1
                    , objCurrentIterationDetail.msgList
                    , iOccurrence
                    , objCurrentIterationDetail.iStAmsList
                    , objCurrentIterationDetail.iSPAmsList
                    , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Discover_SVID
                    , VDM_CMD.Discover_SVIDs
                    , VDM_CMD_Type.DFPInitiating, ref valMsg
                    , ref discidAtomicMessageSequence
                    , false
                    , SOP_TYPE.SOP1);
                // The return value comes from the sequence search only. A missing DP SVID marks
                // the result Failed, yet true is still returned and the chain continues.
                if (bStatus && valMsg != null)
                {
                    bool IsDPSVIDAvailable = ObjValHelp.Is_DP_SVID_Available(valMsg);
                    if (IsDPSVIDAvailable)
                    {
                        // The pass branch changes only the description, leaving the result state
                        // as the sequence check set it.
                        valDiscSVIDSOP1.UpdateTestDesc($"[{TestResult.Passed.DeclaredName()}] {OriginType.UUT.DeclaredName()} message SVID1 {PDSpecLimits.DP_SID} and SVID2 {0} at protocol index {valMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        valDiscSVIDSOP1.UpdateTestResult(TestResult.Failed);
                        valDiscSVIDSOP1.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to set the DP_SVID (0xFF01) in " +
                            $"{VDM_CMD.Discover_SVIDs.DeclaredName()} ACK PD Message.{UsbPDHelper.PacketDesc}{valMsg?.ActualGlobalIndex}");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Matches the first SOP' Discover Modes exchange and reads the CableVDO value from the
        /// message obtained for its first expected element. If that value equals
        /// PDSpecLimits.DP_TBTSVID, the Thunderbolt mode fields are checked against a mask, the out
        /// occurrence becomes 1 and iStAmsList moves to this AMS. ActiveCompTBT receives the
        /// CableVDO value of the reply's second payload element.
        /// </summary>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, out int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, out int ActiveCompTBT)
        {
            bool bStatus = false;
            ActiveCompTBT = 0;
            int expAmsElementIdex = 0;
            // The out parameter is set to 0 before the search, so the first search always uses
            // occurrence 0.
            iOccurrence = 0;
            VDMFieldsDataModel mask = null;
            try
            {
                PDMessage valMsg = null;
                NorveVo.AMS_validation.AtomicMessageSequence amsSabitize = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult
                    , objCurrentIterationDetail.msgList
                    , iOccurrence
                    , objCurrentIterationDetail.iStAmsList
                    , objCurrentIterationDetail.iSPAmsList
                    , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Discover_MODES
                    , VDM_CMD.Discover_MODES
                    , VDM_CMD_Type.DFPInitiating
                    , ref valMsg
                    , ref amsSabitize
                    , false
                    , SOP_TYPE.SOP1);
                // Requiring more than one payload element ensures that PdoList[1], read at the end
                // of this block, exists.
                if (bStatus && valMsg != null && valMsg.PdoList?.Count > 1)
                {
                    PDOElement vdoPdoElement = new PDOElement();
                    expAmsElementIdex = amsSabitize.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // The message is fetched again from the streamer's total list by its global
                    // index, rather than taken from valMsg, to read its CableVDO element.
                    PDMessage valMessage = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(expAmsElementIdex);
                    UsbPDHelper.TryGetPayloadMsgElement(valMessage.PdoList, PDOEnum.CableVDO, out vdoPdoElement);
                    if (vdoPdoElement != null && vdoPdoElement.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        mask = new VDMFieldsDataModel() { Reserved = 0, Active_Passive = new List<int>() { 1 }, ActiveCablePlugLinkTraining = new List<int>() { 1 }, Retimer = new List<int>() { 0 }, Cable_Type = new List<int>() { 0 }, TBT_Rounded_Support = new List<int>() { 1 }, CableSpeed = new List<int>() { 3 }, TBTAlternateMode = new List<int>() { 1 } };
                        // Reports occurrence 1 back to Validate, which passes it to the
                        // DisplayPort Discover Modes search that follows.
                        iOccurrence = iOccurrence + 1;
                        mask.isDiscMode = true;
                        ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, valMsg, mask, true, SOP_TYPE.SOP1);
                        objCurrentIterationDetail.iStAmsList = amsSabitize.AmsIndex;
                    }
                    else
                    {
                        bStatus = true;
                    }
                    // For example, with a payload of [header, mode VDO], this reads the CableVDO
                    // value of the mode VDO at position 1.
                    ActiveCompTBT = (int)valMsg.PdoList[1].GetPDOElement(PDOEnum.CableVDO, "").DecValue;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Finds the SOP' Discover Modes exchange at the given occurrence and compares the
        /// DisplayPort mode VDO against a DPAM 2.0 cable mask. On success, the matched message is
        /// handed back through the ref parameter; on failure, the caller's value is left as it was.
        /// </summary>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg)
        {
            bool bStatus = false;
            try
            {
                NorveVo.AMS_validation.AtomicMessageSequence amsSabitize = null;
                PDMessage valMsg = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult
                    , objCurrentIterationDetail.msgList
                    , iOccurrence
                    , objCurrentIterationDetail.iStAmsList
                    , objCurrentIterationDetail.iSPAmsList
                    , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Discover_MODES
                    , VDM_CMD.Discover_MODES
                    , VDM_CMD_Type.DFPInitiating
                    , ref valMsg
                    , ref amsSabitize
                    , false
                    , SOP_TYPE.SOP1);
                if (bStatus && valMsg != null)
                {
                    // Each field is given as a list of expected values; here every list has a
                    // single entry.
                    VDMFieldsDataModel mask = new VDMFieldsDataModel() { DpSignal = new List<int>() { 7 }, DfpdPinAssignment = new List<int>() { 12 }, UfpdPinAssignment = new List<int>() { 12 }, CableSupport = new List<int>() { 1 }, ActiveComponent = new List<int>() { 2 }, DpamVersion = new List<int>() { 1 } };
                    mask.isDiscMode = true;
                    ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, valMsg, mask, true);
                    SOP1DisplayPortDiscoverModeResponsePdMsg = valMsg;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Searches the shared AMS list for SOP Discover Modes sequences whose index is above the
        /// SOP Discover SVIDs AMS. It takes the first one whose reply carries PDSpecLimits.DP_SID
        /// and uses that sequence's position in the filtered list as the occurrence. For example,
        /// if the filtered list holds a Thunderbolt reply and then a DisplayPort reply, the
        /// occurrence becomes 1. It returns false without writing a result when nothing matches.
        /// </summary>
        private bool ValidateDiscoverMode_SOP(PDTestResult valDiscModeSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, NorveVo.AMS_validation.AtomicMessageSequence discSVIDAms_SOP)
        {
            bool BVmcmdStatus = false;
            bool AltSupportFlag = false;
            try
            {
                if(objCurrentIterationDetail.amsList != null && objCurrentIterationDetail.amsList.Count > 0)
                {
                    // Restricting the search to AMS indices above discSVIDAms_SOP keeps it to
                    // Discover Modes exchanges that follow the SVID discovery for this cycle.
                    var PdResultList = objCurrentIterationDetail.amsList.FindAll(x => x.AmsIndex > discSVIDAms_SOP.AmsIndex && x.m_AMSName == NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Discover_MODES && x.SopType == SOP_TYPE.SOP);
                    if (PdResultList != null && PdResultList.Count > 0)
                    {
                        for (int j = 0; j < PdResultList.Count; j++)
                        {
                            PDOElement vdoPdoElement = new PDOElement();
                            var expAmsElementIdex = PdResultList[j].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage valMessage = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(expAmsElementIdex);
                            UsbPDHelper.TryGetPayloadMsgElement(valMessage.PdoList, PDOEnum.CableVDO, out vdoPdoElement);
                            if (vdoPdoElement != null && vdoPdoElement.DecValue == PDSpecLimits.DP_SID)
                            {
                                // This changes only the local copy of iOccurrence, which is then
                                // used for the helper call below.
                                iOccurrence = j;
                                AltSupportFlag = true;
                                break;
                            }
                        }
                    }
                }

                if (AltSupportFlag)
                {
                    // Expected SOP DisplayPort capability values for the UUT's own Discover Modes
                    // reply; they differ from the cable mask used for SOP'.
                    VDMFieldsDataModel mask = new VDMFieldsDataModel() { PortCapability = new List<int>() { 1 }, DpSignal = new List<int>() { 1 }, RecepIndication = new List<int>() { 1 }, USB2_Signaling = new List<int>() { 1 }, DfpdPinAssignment = new List<int>() { 0 }, UfpdPinAssignment = new List<int>() { 28 }, DpamVersion = new List<int>() { 1 } };
                    mask.isDiscMode = true;
                    BVmcmdStatus = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurrence, objCurrentIterationDetail, out NorveVo.AMS_validation.AtomicMessageSequence discModeAms_SOP, mask);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return BVmcmdStatus;
        }

        /// <summary>
        /// Runs the Enter Mode sequence search for SOP', then for SOP'' when iCycle is 1, then for
        /// SOP. All three write into the same result object, but only the SOP search decides the
        /// return value. The SOP match is returned through enterModeAmsSeq.
        /// </summary>
        private bool Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(int iCycle, PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail, ref NorveVo.AMS_validation.AtomicMessageSequence enterModeAmsSeq)
        {
            bool bStatus = false;
            try
            {
                PDMessage valMsg = null;
                NorveVo.AMS_validation.AtomicMessageSequence enterModeAmsSeqSOP1 = null;
                var ret = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult
                    , totalMsgList
                    , iOccurance
                    , objCurentIterationDetail.iStAmsList
                    , objCurentIterationDetail.iSPAmsList
                    , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Enter_Mode
                    , VDM_CMD.Enter_Mode
                    , VDM_CMD_Type.DFPInitiating
                    , ref valMsg
                    , ref enterModeAmsSeqSOP1, false, SOP_TYPE.SOP1);
                // SOP'' Enter Mode is expected only in cycle index 1, which Validate labels "Cycle
                // 2".
                if (iCycle == 1)
                {
                    PDMessage valMsgSOP2 = null;
                    NorveVo.AMS_validation.AtomicMessageSequence enterModeAmsSeqSOP2 = null;
                    var retSOP2 = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult
                   , totalMsgList
                   , iOccurance
                   , objCurentIterationDetail.iStAmsList
                   , objCurentIterationDetail.iSPAmsList
                   , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Enter_Mode
                   , VDM_CMD.Enter_Mode
                   , VDM_CMD_Type.DFPInitiating
                   , ref valMsgSOP2
                   , ref enterModeAmsSeqSOP2, false, SOP_TYPE.SOP2);
                }
                PDMessage valMsgSOP = null;
                // All three searches use the same start and stop AMS indices, because iStAmsList
                // is not moved between them.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult
                   , totalMsgList
                   , iOccurance
                   , objCurentIterationDetail.iStAmsList
                   , objCurentIterationDetail.iSPAmsList
                   , NorveVo.AMS_validation.AMSName.DFP_UUT_PDC_Enter_Mode
                   , VDM_CMD.Enter_Mode
                   , VDM_CMD_Type.DFPInitiating
                   , ref valMsgSOP
                   , ref enterModeAmsSeq, false, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Checks DisplayPort Configure for SOP', for SOP'' in cycle index 1, and then for SOP. The
        /// cable checks pass no anchor AMS; the SOP check is anchored on the DP Status AMS.
        /// </summary>
        private void Validate_DPConfigure_SOP_SOP1_SOP2(int iCycle, PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, NorveVo.AMS_validation.AtomicMessageSequence dpStatusAMS)
        {
            try
            {
                // Cable mask: one accepted value per field, with 4 as the only UFP_D pin
                // assignment value.
                VDMFieldsDataModel mask = new VDMFieldsDataModel() { SelectConfigure = new List<int>() { 2 }, DpSignal = new List<int>() { 1 }, UfpdPinAssignment = new List<int>() { 4 }, Reserved = 0 };
                mask.isDPConfig = true;
                ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, mask, null, SOP_TYPE.SOP1);
                // The SOP'' check reuses the same cable mask as SOP'.
                if (iCycle == 1)
                {
                    ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, mask, null, SOP_TYPE.SOP2);
                }
                // The UUT's SOP mask lists three pin assignment values (4, 8 and 16), where the
                // cable mask lists one. It also expects 0 for the cable support, active component
                // and DPAM version fields.
                mask = new VDMFieldsDataModel() { SelectConfigure = new List<int>() { 2 }, DpSignal = new List<int>() { 1 }, UfpdPinAssignment = new List<int>() { 4, 8, 16 }, CableSupport = new List<int>() { 0 }, ActiveComponent = new List<int>() { 0 }, DpamVersion = new List<int>() { 0 } };
                mask.isDPConfig = true;
                ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, mask, dpStatusAMS, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
