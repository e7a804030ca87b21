/*
 * Checks a captured USB Power Delivery trace from a DisplayPort Alt Mode 2.1 device attached
 * through an active cable. PreConfigure rejects devices whose declared capabilities do not fit,
 * and Configure defers to the base class. For each supported PD mode, Validate locates that mode's
 * slice of the message list and AMS list and checks VBUS-on timing and the explicit contract. It
 * then walks the VDM exchange from Discover Identity through Enter Mode, DP Status and DP
 * Configure, on SOP' and on SOP. Each check writes into its own PDTestResult, and a shared
 * CurrentIterationDetails carries the AMS search window from one step to the next.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Test case for DisplayPort Alt Mode 2.1 entry over an active cable; all capture access and
    /// most checks go through the inherited ObjValHelp, ObjTstrUtil and ObjTestResults members.
    /// </summary>
    class TC_10_3_24_DPAM_2_1_Entry_with_USB_C_to_DP2_1_LRD_Cable : DPAltModeTestCases
    {
        public TC_10_3_24_DPAM_2_1_Entry_with_USB_C_to_DP2_1_LRD_Cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Gates the test on three declared fields read from the device's capability file. The
        /// device must be UFP_U or BOTH, must support SOP or SOP_SOP1, and must use DPAM version
        /// 2.1. Each rejection returns false with the result marked NotApplicable. An exception is
        /// logged and also returns false, but leaves the result untouched.
        /// </summary>
        public override bool PreConfigure()
        {
            bool isValidTestConfigured = false;
            try
            {
                // The three out values come back together; a device of type BOTH with capability
                // SOP_SOP1 and version VER2_1 passes every check below and reaches the base setup.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type deviceType, out SOP_DP_Capability dpCapability, out DPAM_Version dpamVersion);
                if (deviceType != DP_Alt_Mode_Device_Type.UFP_U && deviceType != DP_Alt_Mode_Device_Type.BOTH)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Alt_Mode_Device_Type - {deviceType.DeclaredName()}");
                }
                else if (dpCapability != SOP_DP_Capability.SOP && dpCapability != SOP_DP_Capability.SOP_SOP1)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Capability - {dpCapability.DeclaredName()}");
                }
                else if (dpamVersion != DPAM_Version.VER2_1)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Version - {dpamVersion.DeclaredName()}");
                }

                // Base setup runs only after every applicability check has passed, so a
                // not-applicable device never configures the tester.
                isValidTestConfigured = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return isValidTestConfigured;
        }

        /// <summary>
        /// Records NotApplicable plus the reason on the shared test result and returns false, so
        /// PreConfigure can return this value directly and stop setup in one statement.
        /// </summary>
        private bool MarkTestAsNotApplicable(string reason)
        {
            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
            ObjTestResults.UpdateTestDesc(reason);
            return false;
        }

        /// <summary>
        /// Delegates entirely to the base configuration; any exception is logged and reported as a
        /// failed configure (false) rather than rethrown.
        /// </summary>
        public override bool Configure()
        {
            bool isValidTestConfigured = false;
            try
            {
                isValidTestConfigured = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return isValidTestConfigured;
        }

        /// <summary>
        /// Builds one "PD3 Mode" result per supported PD mode and nests every sub-check beneath it.
        /// Checks run as a gated chain, but all fourteen sub-results are attached whatever
        /// happened. An exception is logged and the partly filled result is still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            // The top-level result is named after the runtime class name, so a subclass would
            // report under its own name.
            PDTestResult pdTestResult = new PDTestResult(GetType().Name, "");
            try
            {
                // The base Validate is run for its side effects only; its return value is
                // discarded.
                base.Validate();
                // Iteration for Valid PD Modes
                var PDModeIndexDict = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop variable is used as a position (0, 1, 2, …) and not as a key. With
                // three entries in the dictionary, modes 0, 1 and 2 are each validated against
                // their own capture window.
                for (int iOccurance = 0; iOccurance < PDModeIndexDict.Count; iOccurance++)
                {
                    PDTestResult valTestResult_Iter = new PDTestResult("PD3 Mode", "");
                    // Both the AMS list and the raw message list come from port A and are read
                    // anew on each pass.
                    var objAmsListSta = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    PDTestResult valTestResult_TvbusCapOn = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult valTestResult_DiscIDSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    PDTestResult valPDCSopCheck = new PDTestResult("Explicit PD Contract check");
                    PDTestResult valActiveCable = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} Header and Active Cable VDO check");
                    PDTestResult valDiscIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult valDiscSVIDSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DiscoverSVIDs.DeclaredName()} check");
                    PDTestResult valDiscModeSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult valDiscSVIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DiscoverSVIDs.DeclaredName()} check");
                    PDTestResult valDiscModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult valEnterModeSOP1_Sop2 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult valDPConfigure_SOP1_SOP2 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DisplayPort_Configure.DeclaredName()} check");
                    PDTestResult valEnterMode_SOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult valDPStatusSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPort_Status.DeclaredName()} check");
                    PDTestResult valDPConfigSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPort_Configure.DeclaredName()} check");

                    // Start and stop indices begin at -1 until the helper fills them. The
                    // occurrence index stays 0 for every mode because the window itself already
                    // isolates the mode.
                    int stAmsStInd = -1, stAmsSpInd = -1, iOccurrenceIndex = 0;
                    PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg = null;
                    // Get the AMS st and sp index
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iOccurance, out stAmsStInd, out stAmsSpInd, objAmsListSta);

                    // fetch the index of assertion packet
                    int iAsser_Pckt_st_ind, iAsser_Pckt_sp_ind;
                    // The assertion-packet window bounds the raw-message search for this mode,
                    // while the AMS window bounds the AMS searches. The later checks receive both.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iOccurance, out iAsser_Pckt_st_ind, out iAsser_Pckt_sp_ind, msgList);
                    // Validate tVBUSON_tFirstSourceCap
                    bool boolIsFound = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTestResult_TvbusCapOn, msgList, iAsser_Pckt_st_ind, iAsser_Pckt_sp_ind);
                    // When the tVBUSOn / first Source_Capabilities check fails to find its
                    // messages, every later check is skipped. Those results are still attached
                    // below in whatever state they were created with.
                    if (boolIsFound)
                    {
                        // The boolean result of the SOP' Discover Identity check is not used, so
                        // its outcome never blocks the contract check.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valTestResult_DiscIDSOP1, msgList, stAmsStInd, stAmsSpInd, iOccurrenceIndex, iAsser_Pckt_st_ind, iAsser_Pckt_sp_ind, true);
                        // This object is handed to every later step and changed by some of them:
                        // its AMS start index moves forward after a match, so later searches begin
                        // at the matched sequence.
                        CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iAsser_Pckt_st_ind, iAsser_Pckt_sp_ind, objAmsListSta, stAmsStInd, stAmsSpInd);
                        // The VDM sequence is checked only once an explicit PD contract is
                        // confirmed within this AMS window.
                        boolIsFound = ObjValHelp.Initial_UUT_PDC_Check(valPDCSopCheck, iOccurrenceIndex, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out var pdcAms);
                        if (boolIsFound)
                        {
                            ValidateVDMSequence(msgList, valActiveCable, valDiscIDSOP, valDiscSVIDSOP1, valDiscModeSOP1, valDiscSVIDSOP, valDiscModeSOP, valEnterModeSOP1_Sop2, valDPConfigure_SOP1_SOP2,
                              valEnterMode_SOP, valDPStatusSOP, valDPConfigSOP, iOccurrenceIndex, ref SOP1DisplayPortDiscoverModeResponsePdMsg, objCurrentIterationDetail);
                        }
                    }

                    // Sub-results are attached in a fixed order that mirrors the expected protocol
                    // flow, independent of how far the chain actually ran.
                    ObjValHelp.AddTestResult(valTestResult_Iter, valTestResult_TvbusCapOn);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valTestResult_DiscIDSOP1);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valPDCSopCheck);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valActiveCable);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDiscIDSOP);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDiscSVIDSOP1);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDiscModeSOP1);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDiscSVIDSOP);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDiscModeSOP);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valEnterModeSOP1_Sop2);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDPConfigure_SOP1_SOP2);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valEnterMode_SOP);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDPStatusSOP);
                    ObjValHelp.AddTestResult(valTestResult_Iter, valDPConfigSOP);

                    pdTestResult.AddTest(valTestResult_Iter);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return pdTestResult;
        }

        /// <summary>
        /// this method validates the VDM sequences
        /// </summary>
        public void ValidateVDMSequence(List<PDMessage> totalMsgList, PDTestResult valActiveCable, PDTestResult valDiscIDSOP, PDTestResult valDiscSVIDSOP1, PDTestResult valDiscModeSOP1,
           PDTestResult valDiscSVIDSOP, PDTestResult valDiscModeSOP, PDTestResult valEnterModeSOP1_SOP2, PDTestResult valDPConfigure_SOP1_SOP2, PDTestResult valEnterMode_SOP, PDTestResult valDPStatusSOP,
           PDTestResult valDPConfigSOP, int iOccurrence, ref PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg, CurrentIterationDetails objCurrentIterationDetail)
        {

            try
            {
                bool boolResult = false;
                // Validate the SOP' DiscoverIdentity response VDO fields
                Validate_SOP1_DiscID_Resp_Fields(valActiveCable, totalMsgList, iOccurrence, objCurrentIterationDetail);
                boolResult = Validate_UUT_DiscID_Resp_SOP(valDiscIDSOP, iOccurrence, objCurrentIterationDetail);
                if (boolResult == true)
                {
                    // validates that the UUT responded for SOP' DiscoverSVIDs message with ACK
                    boolResult = Validate_UUT_DiscSVID_Resp_SOP1(valDiscSVIDSOP1, iOccurrence, objCurrentIterationDetail);
                    if (boolResult == true)
                    {
                        // Validates that the UUT responded for SOP' DiscoverModes message with ACK
                        boolResult = ValidateDiscoverModeSOP1(valDiscModeSOP1, iOccurrence, objCurrentIterationDetail, ref SOP1DisplayPortDiscoverModeResponsePdMsg);
                        if (boolResult)
                        {
                            // validates that the UUT responded for SOP DiscoverSVIDs message with ACK
                            boolResult = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSVIDSOP, iOccurrence, objCurrentIterationDetail);
                            if (boolResult == true)
                            {
                                // Validates that the UUT responded for SOP DiscoverModes message with ACK                    
                                boolResult = ValidateDiscoverMode_SOP(valDiscModeSOP, iOccurrence, objCurrentIterationDetail);
                                if (boolResult == true)
                                {
                                    // Validates that the UUT responded the EnterModes message with ACK for SOP'
                                    PDMessage dpEnterExitPdMsg = null;
                                    // dpEnterExitPdMsg and sopp_AMS are shared by the two
                                    // Enter_Mode checks below. The SOP call receives whatever the
                                    // SOP' call left in them, and the AMS left by the SOP call is
                                    // what DP_Status starts from.
                                    AtomicMessageSequence sopp_AMS = null;
                                    boolResult = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP1_SOP2, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Enter_Mode_DFPu_SOP_SOP1_1, VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, ref dpEnterExitPdMsg, ref sopp_AMS, false, SOP_TYPE.SOP1);
                                    if (boolResult == true)
                                    {
                                        // Validates that the UUT responded the EnterModes message with ACK for SOP
                                        boolResult = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterMode_SOP, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Enter_Mode_DFPu_SOP_SOP1_1, VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, ref dpEnterExitPdMsg, ref sopp_AMS, false, SOP_TYPE.SOP);
                                        if (boolResult == true)
                                        {
                                            // Validates DP_Status SOP message
                                            boolResult = ObjValHelp.Validate_DP_Status(valDPStatusSOP, iOccurrence, objCurrentIterationDetail, sopp_AMS, out AtomicMessageSequence dpStatusAmsSeq);
                                            if (boolResult)
                                            {
                                                boolResult = Validate_DPConfigure_SOP1_SOP2(valDPConfigure_SOP1_SOP2, iOccurrence, objCurrentIterationDetail, SOP_TYPE.SOP1);
                                                if (boolResult)
                                                {
                                                    // The return value of the last check is not needed
                                                    // because nothing follows it in the chain.
                                                    Validate_DPConfigure(valDPConfigSOP, iOccurrence, objCurrentIterationDetail, dpStatusAmsSeq, SOP1DisplayPortDiscoverModeResponsePdMsg);
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Checks the SOP' Discover Identity exchange against expected cable values. It validates
        /// the VDM header/ID header, then Active Cable VDO1, then Active Cable VDO2, all recorded
        /// in the same result. On success it advances the shared AMS start index so later searches
        /// begin at this sequence.
        /// </summary>
        private void Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            PDMessage dPPDMsg = null;
            AtomicMessageSequence dPPDAMs = null;
            bool boolIsValid = false;

            try
            {
                // Searches the current AMS window for the Discover Identity initiator AMS on SOP'.
                // On a match it fills both the response message and the matched AMS sequence
                // through the ref parameters.
                boolIsValid = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList,
               objCurrentIterationDetail.iSPAmsList, AMSName.DFPU_DisID_SOP1_1_INIT, VDM_CMD.Discover_Identity, VDM_CMD_Type.INIT, ref dPPDMsg, ref dPPDAMs, false, SOP_TYPE.SOP1);
                if (boolIsValid && dPPDMsg != null)
                {
                    // The first element of the expected AMS points into the full message list at
                    // the message that opened the exchange. That message and the response are then
                    // given to the receiver-response validation.
                    var startIndexDatamessage = dPPDAMs.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage UUTMsg = totalMsgList[startIndexDatamessage];

                    ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, UUTMsg, dPPDMsg, true);

                    // Pass is written before the field checks; each following Validate call
                    // records its own findings into the same result after this point.
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}]{OriginType.DUT.DeclaredName()} responded for {SOP_TYPE.SOP1.DeclaredName()}" +
                        $"{VDM_CMD.Discover_Identity.DeclaredName()} message with {dPPDMsg.vdmCmdType.DeclaredName()}..{SelvaDex.UsbPDHelper.PacketDesc }{dPPDMsg.ActualGlobalIndex}", -1, false);

                    // Expected values for the Discover Identity header fields on the cable
                    // response; each property is compared by the helper against the decoded field
                    // of the same name.
                    VDMFieldsDataModel objVDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = 4,
                        ModalOpp = 1,
                        SOP1Reserved = 0,
                        connectorType = 3,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                    };
                    objVDMFieldsDataModel.isDiscID = true;
                    //Validate the VDMHeader fields  
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, dPPDMsg, objVDMFieldsDataModel, true, SOP_TYPE.SOP1);

                    // Expected Active Cable VDO1 values. The list-valued USB_HighSpeed field is
                    // handed over as a list rather than a single number.
                    objVDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        HWVersion = 0,
                        FWVersion = 1,
                        VDOVersion = 3,
                        TypeCPlugtoTypeCCaptive = 3,
                        EPR = 0,
                        CableLatency = 2,
                        CableTerminationType = 3,
                        MaxVBUSVltg = 0,
                        SBU_Supported = 0,
                        SBU_Type = 1,
                        VBUSCurntHandlingCap = 1,
                        VBUS_Through_Cable = 1,
                        SOP2_Controller_Present = 0,
                        USB_HighSpeed = new List<int>() { 1, 2, 3, 4 },
                        ListOfReserved = new List<int>() { 0 }
                    };
                    objVDMFieldsDataModel.isDiscID = true;
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, dPPDMsg, objVDMFieldsDataModel, true, SOP_TYPE.SOP1);

                    // Expected Active Cable VDO2 values; the temperature, power and hub-hop fields
                    // are passed as lists.
                    objVDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        Maximum_Operating_Temperature = new List<int>() { 85 },
                        Shutdown_Temperature = new List<int>() { 105 },
                        Reserved = 0,
                        U3_CLd_Power = new List<int>() { 0 },
                        U3_to_U0_transition_mode = 0,
                        PhysicalConnection = 0,
                        Active_Element = 0,
                        USB4_Supported = 1,
                        USB_2_0_Hub_Hops_Consumed = new List<int>() { 0 },
                        USB_2_0_Supported = 0,
                        USB_3_2_Supported = 1,
                        USB_Lanes_Supported = 0,
                        Optically_Isolated_Active_Cable = 0,
                        USB4_Asymmetric_Mode = 0,
                        USB_Gen = 1,
                    };
                    ObjValHelp.ValidateCableDiscoverIDRespActiveVDO2(valTestResult, dPPDMsg, objVDMFieldsDataModel, true, SOP_TYPE.SOP1);

                    // Moving the AMS start index to this sequence makes the SOP Discover Identity
                    // search begin here instead of at the start of the mode's window.
                    objCurrentIterationDetail.iStAmsList = dPPDAMs.AmsIndex;
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// this method validates the DFP (Tx Switch capability) response for SOP Discover Identity packet.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        public bool Validate_UUT_DiscID_Resp_SOP( PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool boolResult = false;
            try
            {
                PDMessage dpDiscoverIdRespMessage = null; AtomicMessageSequence atomicMessageSequence = null;
                boolResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList,
                    objCurentIterationDetail.iSPAmsList, AMSName.DFPU_DisID_SOP1_1_INIT, VDM_CMD.Discover_Identity, VDM_CMD_Type.INIT, ref dpDiscoverIdRespMessage, ref atomicMessageSequence, false, SOP_TYPE.SOP);
                if (boolResult == true)
                {
                    // validate the VDM READER REQ Message & ACK from VDU
                    VDMFieldsDataModel objVDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 1,
                        productype_UFP = 2,
                        ModalOpp = 1,
                        productype_DFP = 2,
                        connectorType = 3,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID
                    };
                    objVDMFieldsDataModel.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, dpDiscoverIdRespMessage, objVDMFieldsDataModel, true, SOP_TYPE.SOP);

                    // validate the UFP VDO
                    objVDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        UFPVDOVersion = 3,
                        Reserved = 0,
                        Device_Capability_UFP_VDO = 2,
                        connectorType = 0,
                        VCONNPower = 1,
                        VCONNRequired = 1,
                        VBUSRequired = 0,
                        AlternateModes = 2,
                        USB_HighSpeed = new List<int>() { 0 }
                    };
                    objVDMFieldsDataModel.isDiscID = true;
                    int iPdoIndex = -1;
                    // Finds the UFP VDO by the text before the first ':' in each PDO description.
                    // A description like "UFP VDO: 0x…" matches, and the first match wins.
                    for (int ielement = 0; ielement < dpDiscoverIdRespMessage.PdoList.Count; ielement++)
                    {
                        string sPdoName = dpDiscoverIdRespMessage.PdoList[ielement].PdoDesc.ToString().Split(':')[0];
                        if (sPdoName == "UFP VDO")
                        {
                            iPdoIndex = ielement;
                            break;
                        }
                    }

                    if (iPdoIndex >= 0)
                    {
                        ObjValHelp.Validate_UFP_VDO(valTestResult, dpDiscoverIdRespMessage, objVDMFieldsDataModel, true, iPdoIndex);
                    }
                    else
                    {
                        // A missing UFP VDO marks the result Incomplete rather than Fail.
                        valTestResult.UpdateTestResult(TestResult.Incomplete);
                        valTestResult.UpdateTestDesc($"UFP VDO not found in Discover ID response.", -1, false);
                    }

                    objVDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        DFPVDOVersion = 2,
                        HostCapability = 0,
                        connectorType = 0,
                        ListOfReserved = new List<int>() { 0, 0 },
                        PortNumber = 1,
                    };

                    objVDMFieldsDataModel.isDiscID = true;

                    //Validate Discover ID : DFP VDO
                    for (int i = 0; i < dpDiscoverIdRespMessage.PdoList.Count; i++)
                    {
                        string sPdoName = dpDiscoverIdRespMessage.PdoList[i].PdoDesc.ToString().Split(':')[0];
                        if (sPdoName == "DFP VDO")
                        {
                            uint uiDfpVDO = dpDiscoverIdRespMessage.PdoList[i].PdoRawData;
                            PDOData dpDfpPdoData = GetVDM_DISCOV_ID_RES_DFP_VDO(uiDfpVDO);
                            Validate_DFP_VDO(valTestResult, dpDiscoverIdRespMessage, dpDfpPdoData);
                            break;
                        }
                    }

                    // Advancing the shared AMS start index here lets the following SOP' Discover
                    // SVIDs search begin at this Discover Identity sequence.
                    objCurentIterationDetail.iStAmsList = atomicMessageSequence.AmsIndex;

                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return boolResult;
        }

        /// <summary>
        /// Checks the decoded DFP VDO fields against fixed expected values. Version 2, host
        /// capability 0, connector type 0 and reserved 0 are checked, plus port number 1. Nothing
        /// is checked when the element list holds fewer than two entries.
        /// </summary>
        public void Validate_DFP_VDO(PDTestResult valTestResult, PDMessage discIdRespPdMsg, PDOData pdo)
        {
            // validate DFP VDO fields 
            try
            {
                if (pdo.ElementList.Count > 1)
                {
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.PDO_DFP_VDO_VER, 2);  //[B31-29]
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.PDO_HOST_CAP, 0);   //[B28-27]
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.PDO_CONN_TYPE, 0);  //[B26-24]
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.PDO_RESERVE_VALUE, 0); //[B23-22]
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.PDO_PORT_NO, 1);   //[B4-0]
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Scans the decoded elements for the first one whose type equals pdoEnum and compares its
        /// decimal value with expValue. It writes Pass or Fail plus a description to the result.
        /// The return is the Pass/Fail label, or an empty string when no element of that type
        /// exists.
        /// </summary>
        private string ValidateDFPVDOFields(PDTestResult valTestResult, PDMessage discIdRespPdMsg, PDOData pdo, PDOEnum pdoEnum, double expValue)
        {
            string desc = string.Empty;
            try
            {
                foreach (var element in pdo.ElementList)
                {
                    if (element != null && element.PdoType == pdoEnum)
                    {
                        // Comparison is on the numeric value as a double. For a DFP VDO of
                        // 0x40000001 the version element holds 2, so a check for PDO_DFP_VDO_VER
                        // with 2 passes.
                        if (element.DecValue == expValue)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            desc = TestResult.Pass.DeclaredName();
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            desc = TestResult.Fail.DeclaredName();
                        }

                        valTestResult.UpdateTestDesc($"[{desc}] {element.PdoType.DeclaredName()} value Exp:{expValue} and Obt:{element.ParamValue}. {SelvaDex.UsbPDHelper.PacketDesc} {discIdRespPdMsg.ActualGlobalIndex}");
                        // Stops at the first match, so any later element carrying the same type is
                        // never compared.
                        break;
                    }

                    if (element == null)
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc($"[{desc}] {element.PdoType.DeclaredName()} is missing in DFP VDO within the {discIdRespPdMsg.vdmCmd.DeclaredName()} {discIdRespPdMsg.vdmCmdType.DeclaredName()} message. {SelvaDex.UsbPDHelper.PacketDesc} {discIdRespPdMsg.ActualGlobalIndex}");
                        continue;
                    }
                }

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return desc;
        }

        // 13.211.4 Discover ID Response VDOs
        private PDOData GetVDM_DISCOV_ID_RES_DFP_VDO(uint uiPDO)
        {
            // The raw value is stored before parsing, so the returned object carries it even if a
            // later step throws.
            PDOData pDO = new PDOData("");
            pDO.PdoRawData = uiPDO;
            try
            {
                uint uiDFP_VDO_VER; uint uiHOST_CAP; uint uiCONN_TYPE; uint uiRESERVE_VAL; uint uiRESERVE_VAL1; uint uiPORT_NO;
                uiDFP_VDO_VER = (uiPDO >> 29) & 0x0007;
                uiHOST_CAP = (uiPDO >> 27) & 0x0003;
                uiCONN_TYPE = (uiPDO >> 24) & 0x0007;
                uiRESERVE_VAL = (uiPDO >> 22) & 0x0003;

                // The 17-bit mask 0x1FFFF after shifting right by 5 isolates bits 21 through 5.
                uiRESERVE_VAL1 = (uiPDO >> 5) & 0x0001FFFF;
                uiPORT_NO = (uiPDO & 0x0000001F);

                // Bit[31-29] : DFP VDO Version
                // Bit[28-27] : Host Capability
                // Bit[26-24] : Connector Type
                // Bit[23-22] : Reserved – Shall Be Set To Zero
                // Bit[21-5] : Reserved – Shall Be Set To Zero
                // Bit[4-0] : Port Number
                string DisplayPort_DFP_VDO_Ver, HOST_CAP, CONN_TYPE, RESERVE_VAL, RESERVE_VAL1, PORT_NO;

                DisplayPort_DFP_VDO_Ver = "[B31-29]";
                HOST_CAP = "[B28-27]";
                CONN_TYPE = "[B26-24]";
                RESERVE_VAL = "[B23-22]";
                RESERVE_VAL1 = "[B21-5]";
                PORT_NO = " [B4-0]";

                // The description starts with "DFP VDO:". The name-prefix split used when
                // searching PDO lists would therefore read this object as "DFP VDO".
                string pdoDesc = "DFP VDO: " + SelvaDex.UsbPDHelper.GetHexString(uiPDO, 32);
                pDO.PdoDesc = pdoDesc;
                pDO.ElementList.Add(new PDOElement(PDOEnum.PDO_DFP_VDO_VER, uiDFP_VDO_VER, uiDFP_VDO_VER, "", DisplayPort_DFP_VDO_Ver));
                pDO.ElementList.Add(new PDOElement(PDOEnum.PDO_HOST_CAP, uiHOST_CAP, uiHOST_CAP, "", HOST_CAP));
                pDO.ElementList.Add(new PDOElement(PDOEnum.PDO_CONN_TYPE, uiCONN_TYPE, uiCONN_TYPE, "", CONN_TYPE));
                pDO.ElementList.Add(new PDOElement(PDOEnum.PDO_RESERVE_VALUE, uiRESERVE_VAL, uiRESERVE_VAL, "", RESERVE_VAL));
                pDO.ElementList.Add(new PDOElement(PDOEnum.PDO_HOST_CAP, uiRESERVE_VAL1, uiRESERVE_VAL1, "", RESERVE_VAL1));
                pDO.ElementList.Add(new PDOElement(PDOEnum.PDO_PORT_NO, uiPORT_NO, uiPORT_NO, "", PORT_NO));
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return pDO;
        }

        /// <summary>
        /// Finds the SOP' Discover SVIDs AMS and, if found, checks that the response lists the
        /// DisplayPort SVID. The return value is true whenever the AMS is found, even when the SVID
        /// check fails, so the chain continues to the SOP' Discover Modes check.
        /// </summary>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool boolResult = false;
            try
            {
                AtomicMessageSequence pdcSequence = null;
                PDMessage dpEnterExitPdMsg = null;
                boolResult = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList,
                    objCurrentIterationDetail.iSPAmsList, AMSName.DFPU_DisSVID_SOP1_SOP2_INIT, VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.INIT, ref dpEnterExitPdMsg, ref pdcSequence, false, SOP_TYPE.SOP1);

                if (boolResult == true)
                {
                    // validate the VDO's in Discover SVID Response from UUT               
                    bool isDpSvidAvailable = ObjValHelp.Is_DP_SVID_Available(dpEnterExitPdMsg, null);
                    if (isDpSvidAvailable)
                    {
                        // The pass branch adds a description only and does not call
                        // UpdateTestResult, leaving the result state to whatever the sequence
                        // helper recorded.
                        valDiscSVIDSOP1.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {dpEnterExitPdMsg} message SVID1 {PDSpecLimits.DP_SID} and SVID2 {0} at protocol index {dpEnterExitPdMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        valDiscSVIDSOP1.UpdateTestResult(TestResult.Fail);
                        valDiscSVIDSOP1.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.DUT.DeclaredName()} failed to set the DP_SVID (0xFF01) in " +
                            $"{VDM_CMD.DiscoverSVIDs.DeclaredName()} ACK PD Message.{UsbPDHelper.PacketDesc}{dpEnterExitPdMsg?.ActualGlobalIndex}");
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return boolResult;
        }

        /// <summary>
        /// Finds the SOP' Discover Modes AMS and checks the response against expected DisplayPort
        /// mode fields for the cable. On success it hands the response back through the ref
        /// parameter; on failure that argument is left as the caller passed it.
        /// </summary>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg)
        {

            bool boolResult = false;
            try
            {
                AtomicMessageSequence sop1AMS = null;
                PDMessage dpEnterExitPdMsg = null;
                boolResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList,
                    objCurrentIterationDetail.iSPAmsList, AMSName.DFPU_DisMode_SOP1_SOP2_INIT, VDM_CMD.Discover_Modes, VDM_CMD_Type.INIT, ref dpEnterExitPdMsg, ref sop1AMS, false, SOP_TYPE.SOP1);
                if (boolResult == true)
                {
                    // 13.14.4 Tester Validation of Discover_Modes Response SOP'
                    VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        DpSignal = new List<int> { 7 },
                        DP80LLLossBudgetSupport = new List<int> { 1 },
                        DfpdPinAssignment = new List<int> { 16 },
                        UfpdPinAssignment = new List<int> { 16 },
                        CableSupport = new List<int> { 1 },
                        ActiveComponent = new List<int> { 2 },
                        DpamVersion = new List<int> { 1 }
                    };
                    vDMFieldsDataModel.isDiscMode = true;
                    ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, dpEnterExitPdMsg, vDMFieldsDataModel, true, true);
                    // Assigned only after the configuration check, so the caller receives the
                    // response whatever that check concluded.
                    SOP1DisplayPortDiscoverModeResponsePdMsg = dpEnterExitPdMsg;
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return boolResult;
        }

        /// <summary>
        /// Checks the SOP DP Configure exchange against expected configuration fields. The DP
        /// Status AMS supplied by the caller is passed through so the helper works relative to that
        /// sequence. The Discover Mode response parameter is accepted but not read here.
        /// </summary>
        private void Validate_DPConfigure(PDTestResult valDPConfigSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence dpStatusAmsSeq, PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg)
        {

            try
            {
                // Expected SOP DP Configure fields; SelectConfigure, signalling and pin assignment
                // values are passed as single-element lists.
                VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel()
                {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 7 },
                    UfpdPinAssignment = new List<int> { 16 },
                    CableSupport = new List<int> { 1 },
                    ActiveComponent = new List<int> { 2 },
                    DpamVersion = new List<int> { 1 }
                };
                vDMFieldsDataModel.isDPConfig = true;
                ObjValHelp.ValidateDpConfiguration(valDPConfigSOP, iOccurrence, objCurrentIterationDetail, vDMFieldsDataModel, dpStatusAmsSeq, SOP_TYPE.SOP);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Builds the expected SOP Discover Modes fields and delegates the AMS search and
        /// comparison to the helper, returning its result. The DP Status AMS it outputs is
        /// discarded here.
        /// </summary>
        private bool ValidateDiscoverMode_SOP(PDTestResult valDiscModeSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool boolResult = false;
            try
            {

                VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int> { 3 },
                    DpSignal = new List<int> { 1 },
                    RecepIndication = new List<int> { 0 },
                    USB2_Signaling = new List<int> { 0 },
                    DfpdPinAssignment = new List<int> { 16 },
                    UfpdPinAssignment = new List<int> { 16 },
                    DpamVersion = new List<int> { 1 }
                };
                vDMFieldsDataModel.isDiscMode = true;
                boolResult = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurrence, objCurrentIterationDetail, out AtomicMessageSequence dpStatusAmsSeq, vDMFieldsDataModel, null);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return boolResult;
        }

        /// <summary>
        /// Checks the DP Configure exchange on the SOP type given by the caller (SOP' in this test)
        /// against a short set of expected fields. It passes no DP Status AMS, so the helper
        /// searches without one.
        /// </summary>
        private bool Validate_DPConfigure_SOP1_SOP2(PDTestResult valDPConfigSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, SOP_TYPE dpSopType)
        {
            bool boolResult = false;
            try
            {
                // Only SelectConfigure, signalling and active component are set; the remaining
                // fields are left at their defaults for the helper.
                VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel()
                {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    ActiveComponent = new List<int> { 4 },
                };
                vDMFieldsDataModel.isDPConfig = true;
                boolResult = ObjValHelp.ValidateDpConfiguration(valDPConfigSOP, iOccurrence, objCurrentIterationDetail, vDMFieldsDataModel, null, dpSopType);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return boolResult;
        }
    }
}
