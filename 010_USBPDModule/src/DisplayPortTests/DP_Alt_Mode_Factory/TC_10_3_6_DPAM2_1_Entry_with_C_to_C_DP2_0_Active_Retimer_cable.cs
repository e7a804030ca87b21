/*
 * Validates a DisplayPort Alt Mode 2.1 entry captured with a C-to-C active retimer cable.
 * PreConfigure decides applicability from the VIF device type, SOP capability and DPAM version,
 * and Configure defers to the base class. Validate walks the captured port A traffic once per PD
 * mode entry, running a chain of checks: VBUS and first Source_Capabilities timing, the explicit
 * contract, Discover Identity, SVIDs and Modes on SOP’ and SOP, Enter Mode, DP Status and DP
 * Configure. Most of these checks gate the ones after them. Two values carry between steps: the
 * TBT active-components field from the SOP’ Discover Modes check feeds the SOP DP Configure
 * expectations, and the SOP Enter Mode sequence anchors DP Status, whose sequence in turn anchors
 * DP Configure.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// DPAM 2.1 Entry with C to C (DP 2.0 Active Retimer cable)
    /// 10.3.6 Entry with C to C (DP 2.0 Active Retimer cable)
    /// </summary>
    class TC_10_3_6_DPAM2_1_Entry_with_C_to_C_DP2_0_Active_Retimer_cable : DPAltModeTestCases
    {

        /// <summary>
        /// Passes all four collaborators to the base class unchanged; this class keeps no fields of
        /// its own.
        /// </summary>
        public TC_10_3_6_DPAM2_1_Entry_with_C_to_C_DP2_0_Active_Retimer_cable(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi) { }

        /// <summary>
        ///  Called before Configure() to apply common setup before detail configuration.
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Stays false unless all three VIF checks pass and the base setup succeeds, so a
            // not-applicable device and a caught exception both return false.
            bool bPreConfigureStatus = false;
            try
            {
                // Reads the three VIF values that the applicability decision depends on.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dpAltDeviceType, out SOP_DP_Capability sopCap, out DPAM_Version dpVersion);
                // Only the two cable-type device kinds qualify; any other device type falls to the
                // outermost else and is marked not applicable.
                if (dpAltDeviceType == DP_Alt_Mode_Device_Type.CableAdapterDonglePluggable || dpAltDeviceType == DP_Alt_Mode_Device_Type.Cable)
                {
                    // Either SOP or SOP’ DP capability is accepted here.
                    if (sopCap == SOP_DP_Capability.SOP_DP || sopCap == SOP_DP_Capability.SOP_DP_PRIME)
                    {
                        if (dpVersion == DPAM_Version.DPAMv2_1)
                        {
                            // Common setup runs only once the device has passed all three checks.
                            bPreConfigureStatus =  base.PreConfigure();
                        }
                        else
                        {
                            // The result and description name the version that excluded the
                            // device, and the method still returns false.
                            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Version - {dpVersion.DeclaredName()} ");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {sopCap.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {dpAltDeviceType.DeclaredName()} ");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the status stays false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bPreConfigureStatus;
        }

        /// <summary>
        /// Applies the main test configurations.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bConfigureStatus = false;
            try
            {
                // All configuration is inherited; this override only adds exception logging and
                // returns false if the base throws.
                bConfigureStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bConfigureStatus;
        }

        public override PDTestResult Validate()
        {
            // Top-level result named after this class; each PD mode entry adds one child result to
            // it.
            PDTestResult TestResult = new PDTestResult(GetType().Name);
            try
            {
                // The base result is discarded; only the checks below contribute to the returned
                // result.
                base.Validate();
                Dictionary<int, PDModeDetails> dictPdModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Makes one pass per entry in the PD mode index, using the loop counter as the
                // occurrence that selects that entry's capture window. An empty dictionary yields
                // a result with no children.
                for (int iOccurrence = 0; iOccurrence < dictPdModeDetails.Count; iOccurrence++)
                {
                    PDTestResult valPDMode = new PDTestResult("PD3 Mode");
                    // Both lists are re-read from the port A streamer on every pass. The AMS list
                    // is searched for message sequences, and the total list holds the raw packets
                    // used for timing and payload checks.
                    List<AtomicMessageSequence> msgSeqUUT_Initial = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgListUUT_Total = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Each check gets its own result object up front, so all twelve can be
                    // attached below even when the chain stops early.
                    PDTestResult valtVBUSOn_tFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult valDiscID_Resp_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult valPD_Contract = new PDTestResult("Explicit PD Contract check");
                    PDTestResult valRetimerCable_VDM_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} Retimer Cable {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult valDiscID_Resp_SOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult valDiscSVIDResp_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} TBT {VDM_CMD.Discover_SVID.DeclaredName()} check");
                    PDTestResult valDiscMode_Resp_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult valDiscSVIDResp_SOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVID.DeclaredName()} check");
                    PDTestResult valDiscMode_Resp_SOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult valEnterMode_Resp_SOP_SOP1_SOP2 = new PDTestResult($"{VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult valDPStatus = new PDTestResult($"{VDM_CMD.DP_Status.DeclaredName()} check");
                    PDTestResult valDPCnfg_Resp_SOP_SOP1_SOP2 = new PDTestResult($"{VDM_CMD.DisplayPort_Configure.DeclaredName()} check");
                    int StartSPStAMSIndx = -1;
                    int EndSPStAMSIndx = -1;
                    // Passed to every helper below as the occurrence number, so it is 0 for every
                    // PD mode entry. The loop counter only selects the window through the two
                    // index lookups.
                    int Iteration = 0;
                    // Narrows the AMS list to this entry; the start and stop indices bound where
                    // the sequence searches below look.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iOccurrence, out StartSPStAMSIndx, out EndSPStAMSIndx, msgSeqUUT_Initial);
                    // The same window expressed as packet IDs in the total message list. It is
                    // used by the timing and SOP’ Discover Identity checks and is also stored in
                    // the iteration details.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iOccurrence, out int startPackID, out int endPackID, msgListUUT_Total);
                    // The timing check gates everything else in this entry. If it fails, the other
                    // eleven results are attached without having been evaluated.
                    bool bStatus = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valtVBUSOn_tFirstSourceCap, msgListUUT_Total, startPackID, endPackID);
                    if (bStatus)
                    {
                        // Its outcome is recorded in its own result but does not gate the chain.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valDiscID_Resp_SOP1, msgListUUT_Total, StartSPStAMSIndx, EndSPStAMSIndx, 0, startPackID, endPackID);
                        // Bundles both windows, so the later helpers take one argument instead of
                        // six.
                        CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgListUUT_Total, startPackID, endPackID, msgSeqUUT_Initial, StartSPStAMSIndx, EndSPStAMSIndx);

                        // The explicit contract must be found within the AMS window before any VDM
                        // exchange is examined.
                        bStatus = ObjValHelp.Initial_UUT_PDC_Check(valPD_Contract, Iteration, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out AtomicMessageSequence atomSeqPortA);
                        if (bStatus)
                        {
                            // The retimer cable's SOP’ identity fields are checked, but this call
                            // returns nothing and cannot stop the chain. The SOP Discover Identity
                            // check on the next line is what gates it.
                            Validate_UUT_DiscID_Resp_SOP1(valRetimerCable_VDM_SOP1, Iteration, objCurrentIterationDetail);
                            bStatus = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(valDiscID_Resp_SOP, Iteration, objCurrentIterationDetail);
                            if (bStatus)
                            {
                                // SOP’  Discover SVIDs Res
                                bStatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP1(valDiscSVIDResp_SOP1, Iteration, objCurrentIterationDetail);
                                if (bStatus)
                                {
                                    // SOP’ Discover Modes Res
                                    bStatus = Validate_UUT_DiscMode_Resp_SOP1(valDiscMode_Resp_SOP1, Iteration, objCurrentIterationDetail, out int ActiveCompTBT);
                                    if (bStatus)
                                    {
                                        // SOP Discover SVIDs Res
                                        bStatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSVIDResp_SOP, Iteration, objCurrentIterationDetail);
                                        if (bStatus)
                                        {
                                            // SOP Discover Modes Res
                                            bStatus = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscMode_Resp_SOP, Iteration, objCurrentIterationDetail, out _, null, null);
                                            if (bStatus)
                                            {
                                                // Filled through ref by the Enter Mode check with
                                                // the SOP Enter Mode sequence, which then anchors
                                                // the DP Status search.
                                                AtomicMessageSequence enterModeAmsSeq = new AtomicMessageSequence();
                                                bStatus = Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(valEnterMode_Resp_SOP_SOP1_SOP2, Iteration, objCurrentIterationDetail, ref enterModeAmsSeq);
                                                if (bStatus)
                                                {
                                                    // amsDPStatus from this check is handed to DP
                                                    // Configure, so the SOP configure exchange is
                                                    // validated relative to it.
                                                    bStatus = ObjValHelp.Validate_DP_Status(valDPStatus, Iteration, objCurrentIterationDetail, enterModeAmsSeq, out AtomicMessageSequence amsDPStatus);
                                                    if (bStatus)
                                                    {
                                                        // Last step of the chain; its findings go only into
                                                        // its own result object.
                                                        Validate_DPConfigure_SOP_SOP1_SOP2(valDPCnfg_Resp_SOP_SOP1_SOP2, Iteration, objCurrentIterationDetail, amsDPStatus, ActiveCompTBT);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // All twelve results are attached in a fixed order regardless of where the
                    // chain stopped, so every entry reports the same set of checks.
                    ObjValHelp.AddTestResult(valPDMode, valtVBUSOn_tFirstSourceCap);
                    ObjValHelp.AddTestResult(valPDMode, valDiscID_Resp_SOP1);
                    ObjValHelp.AddTestResult(valPDMode, valPD_Contract);
                    ObjValHelp.AddTestResult(valPDMode, valRetimerCable_VDM_SOP1);
                    ObjValHelp.AddTestResult(valPDMode, valDiscID_Resp_SOP);
                    ObjValHelp.AddTestResult(valPDMode, valDiscSVIDResp_SOP1);
                    ObjValHelp.AddTestResult(valPDMode, valDiscMode_Resp_SOP1);
                    ObjValHelp.AddTestResult(valPDMode, valDiscSVIDResp_SOP);
                    ObjValHelp.AddTestResult(valPDMode, valDiscMode_Resp_SOP);
                    ObjValHelp.AddTestResult(valPDMode, valEnterMode_Resp_SOP_SOP1_SOP2);
                    ObjValHelp.AddTestResult(valPDMode, valDPStatus);
                    ObjValHelp.AddTestResult(valPDMode, valDPCnfg_Resp_SOP_SOP1_SOP2);
                    TestResult.AddTest(valPDMode);
                }

            }
            catch (Exception ex)
            {
                // An exception ends the loop, but results already added for earlier entries are
                // still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestResult;
        }

        /// <summary>
        /// Checks the cable's SOP’ Discover Identity response in three layers: the ID header, then
        /// active cable VDO1, then VDO2, each against its own set of expected field values. Nothing
        /// is checked if the SOP’ INIT sequence is not found or has no response message. Every
        /// finding goes into valTestResult.
        /// </summary>
        private void Validate_UUT_DiscID_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                PDMessage rxMsgPD3_Discover_ID = null;
                AtomicMessageSequence amsForRevision_Discover_ID = null;
                // The sequence search fills rxMsgPD3_Discover_ID through ref; both a successful
                // search and a non-null message are required.
                if (ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscoverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.INIT, ref rxMsgPD3_Discover_ID, ref amsForRevision_Discover_ID, sopType: SOP_TYPE.SOP1) && rxMsgPD3_Discover_ID != null)
                {
                    // Expected ID header values; the VID is taken from PDSpecLimits rather than
                    // from the VIF.
                    VDMFieldsDataModel objVDMFields = new VDMFieldsDataModel
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = 4,
                        ModalOpp = 1,
                        SOP1Reserved = 0,
                        connectorType = 0,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                        isDiscID = true
                    };

                    // Compares the header expectations above against the received SOP’ response.
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, rxMsgPD3_Discover_ID, objVDMFields, true, sopType: SOP_TYPE.SOP1);

                    // A new model is built for each layer, so fields set for the header check do
                    // not carry into the VDO checks.
                    objVDMFields = new VDMFieldsDataModel()
                    {
                        HWVersion = 1,
                        FWVersion = 1,
                        VDOVersion = 3,
                        Reserved = 0,
                        TypeCPlugtoTypeCCaptive = 2,
                        EPR = 0,
                        CableLatency = 2,
                        CableTerminationType = 3,
                        MaxVBUSVltg = 0,
                        SBU_Supported = 0,
                        SBU_Type = 1,
                        VBUSCurntHandlingCap = 2,
                        VBUS_Through_Cable = 1,
                        SOP2_Controller_Present = 1,
                        USB_HighSpeed = new List<int> { 2 },
                        ListOfReserved = new List<int> { 0 },
                        isDiscID = true,
                    };
                    // Set after the initializer to mark these values as active cable VDO1
                    // expectations.
                    objVDMFields.isActiveVDO1 = true;
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, rxMsgPD3_Discover_ID, objVDMFields, true,sopType: SOP_TYPE.SOP1);

                    // Temperature limits and USB capability fields expected in active cable VDO2.
                    objVDMFields = new VDMFieldsDataModel()
                    {
                        Maximum_Operating_Temperature = new List<int> { 85 },
                        Shutdown_Temperature = new List<int> { 105 },
                        Reserved = 0,
                        U3_CLd_Power = new List<int> { 0 },
                        U3_to_U0_transition_mode = 1,
                        PhysicalConnection = 0,
                        Active_Element = 1,
                        USB4_Supported = 0,
                        USB_2_0_Hub_Hops_Consumed = new List<int> { 0 },
                        USB_2_0_Supported = 0,
                        USB_3_2_Supported = 0,
                        USB_Lanes_Supported = 0,
                        Optically_Isolated_Active_Cable = 0,
                        USB_Gen = 1,
                    };
                    ObjValHelp.ValidateCableDiscoverIDRespActiveVDO2(valTestResult, rxMsgPD3_Discover_ID, objVDMFields, true,sopType: SOP_TYPE.SOP1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the caller gets no return value to observe them.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Validates two SOP’ Discover Modes exchanges in order: the first is expected to carry the
        /// TBT SVID, and the second is checked against DP mode expectations. When the first search
        /// succeeds, the return value comes from the second search. A wrong SVID in the first
        /// response is therefore recorded as Fail without forcing a false return.
        /// </summary>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, out int ActiveCompTBT)
        {
            bool bStatus = false;
            // Set before the try so the out parameter has a value even when an exception is
            // caught.
            ActiveCompTBT = 0;
            VDMFieldsDataModel objVDMFields = null;
            int indexForTBTSVID = -1;
            try
            {
                PDMessage rxMsgPD3_Discover_MODE = null;
                AtomicMessageSequence amsForRevision_Discover_MODE = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscoverModes, VDM_CMD.Discover_Modes, VDM_CMD_Type.INIT, ref rxMsgPD3_Discover_MODE, ref amsForRevision_Discover_MODE, sopType: SOP_TYPE.SOP1);
                if (bStatus && rxMsgPD3_Discover_MODE != null)
                {
                    PDOElement pdoElement = new PDOElement();
                    // The first element of the matched sequence records the global packet index of
                    // its message. That packet is fetched again from the total list so its SVID
                    // can be read from the PDO list.
                    indexForTBTSVID = amsForRevision_Discover_MODE.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage discoverModeMsg = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(indexForTBTSVID);
                    // The SVID field is looked up by its PDO enum, and the comparison below
                    // accepts it only when it equals DP_TBTSVID.
                    UsbPDHelper.TryGetPayloadMsgElement(discoverModeMsg.PdoList, PDOEnum.TBTSVID_Disc_Mode_SOP1, out pdoElement);
                    if (pdoElement != null && pdoElement.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        objVDMFields = new VDMFieldsDataModel()
                        {
                            Reserved = 0,
                            Active_Passive = new List<int> { 1 },
                            ActiveCablePlugLinkTraining = new List<int> { 1 },
                            Retimer = new List<int> { 1 },
                            Cable_Type = new List<int> { 0 },
                            TBT_Rounded_Support = new List<int> { 1 },
                            CableSpeed = new List<int> { 3 },
                            TBTAlternateMode = new List<int> { 1 },
                        };
                        // Makes the second search below use the next occurrence number, so 0
                        // becomes 1. When the SVID check fails, the same occurrence is searched
                        // again.
                        iOccurrence++;
                        objVDMFields.isDiscMode = true;
                        ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, rxMsgPD3_Discover_MODE, objVDMFields, true, SOP_TYPE.SOP1);
                        // Reads the active-components field from the second entry of the
                        // response's PDO list (index 1).
                        ActiveCompTBT = (int)rxMsgPD3_Discover_MODE.PdoList[1].GetPDOElement(PDOEnum.TBT_Active_Components, "").DecValue;
                    }
                    else
                    {
                        // The failure is recorded in the result, but bStatus keeps the search
                        // outcome and is then overwritten by the second search.
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to request the SOP’ Intel {VDM_CMD.Discover_Modes.DeclaredName()} message with {PDSpecLimits.DP_TBTSVID} at packet index {discoverModeMsg.ActualGlobalIndex}.");
                    }

                    // Cleared so the ref outputs of the second search start from null and cannot
                    // be mistaken for the first response.
                    rxMsgPD3_Discover_MODE = null;
                    amsForRevision_Discover_MODE = null;
                    bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscoverModes, VDM_CMD.Discover_Modes, VDM_CMD_Type.INIT, ref rxMsgPD3_Discover_MODE, ref amsForRevision_Discover_MODE, sopType: SOP_TYPE.SOP1);
                    if (bStatus && rxMsgPD3_Discover_MODE != null)
                    {
                        // DP mode expectations checked against the second SOP’ response.
                        objVDMFields = new VDMFieldsDataModel()
                        {
                            CableSupport = new List<int> { 0 },
                            DpSignal = new List<int> { 1 },
                            ActiveComponent = new List<int> { 0 },
                            DfpdPinAssignment = new List<int> { 12 },
                            UfpdPinAssignment = new List<int> { 12 },
                            DpamVersion = new List<int> { 0 }
                        };
                        objVDMFields.isDiscMode = true;
                        ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, rxMsgPD3_Discover_MODE, objVDMFields, true, false);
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
        /// Checks DP Configure on SOP’ and SOP” with one shared set of expectations and no DP
        /// Status anchor, then on SOP with a wider set anchored on the DP Status sequence. The SOP
        /// ActiveComponent expectation is a three-item list of 0, 1 and ActiveCompTBT. With
        /// ActiveCompTBT of 2 it is {0, 1, 2}; with the default 0 it is {0, 1, 0}.
        /// </summary>
        private void Validate_DPConfigure_SOP_SOP1_SOP2(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsDPStatus, int ActiveCompTBT)
        {
            try
            {
                VDMFieldsDataModel objVDMFields = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    UfpdPinAssignment = new List<int> { 4 },
                    Reserved = 0,
                };
                // Set after construction to mark the model as DP Configure expectations.
                objVDMFields.isDPConfig = true;
                ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMFields, null, SOP_TYPE.SOP1);
                // Reuses the same model as the SOP’ call, so both cable plugs are held to
                // identical expectations.
                ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMFields, null, SOP_TYPE.SOP2);
                // A fresh model for SOP, so the extra CableSupport, ActiveComponent and
                // DpamVersion expectations apply only there.
                objVDMFields = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    UfpdPinAssignment = new List<int> { 4 },
                    CableSupport = new List<int> { 0 },
                    ActiveComponent = new List<int> { 0, 1, ActiveCompTBT },
                    DpamVersion = new List<int> { 1 },
                };
                objVDMFields.isDPConfig = true;
                // Only the SOP check receives amsDPStatus; the two cable-plug checks above pass
                // null for it.
                ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMFields, amsDPStatus, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validates the Enter Mode sequences on SOP’, SOP” and SOP.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="enterModeAmsSeq"></param>
        /// <returns></returns>
        private bool Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref AtomicMessageSequence enterModeAmsSeq)
        {
            // Stays false unless the SOP search succeeds; the SOP’ and SOP” outcomes do not affect
            // it.
            bool bStatus = false;
            try
            {
                PDMessage rxMsgPD3_Enter_Mode = null;
                AtomicMessageSequence amsForRevision_Enter_Mode = null;

                // EnterMode_SOP’
                ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.EnterMode, VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, ref rxMsgPD3_Enter_Mode, ref amsForRevision_Enter_Mode, sopType: SOP_TYPE.SOP1);
                // EnterMode_SOP”
                PDMessage rxMsgPD3_Enter_Mode_SOP1 = null;
                AtomicMessageSequence enterModeSeq1 = null;
                // The variable named rxMsgPD3_Enter_Mode_SOP1 receives the SOP” response. Like the
                // SOP’ search above, this outcome lands only in valTestResult.
                ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.EnterMode, VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, ref rxMsgPD3_Enter_Mode_SOP1, ref enterModeSeq1, sopType: SOP_TYPE.SOP2);
                // EnterMode_SOP
                PDMessage rxMsgPD3_Enter_Mode_SOP2 = null;
                // Only this SOP search writes into the caller's enterModeAmsSeq, so DP Status is
                // anchored on the SOP Enter Mode sequence rather than on either cable plug's.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.EnterMode, VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, ref rxMsgPD3_Enter_Mode_SOP2, ref enterModeAmsSeq, sopType: SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                // An exception leaves bStatus false, which stops the caller's chain before DP
                // Status.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
    }
}
