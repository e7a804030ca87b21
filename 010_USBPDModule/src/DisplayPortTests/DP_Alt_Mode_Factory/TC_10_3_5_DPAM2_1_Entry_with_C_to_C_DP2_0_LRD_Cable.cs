/*
 * Checks a captured USB PD trace from port A for a DisplayPort Alt Mode 2.1 entry in which the
 * unit under test talks to both the cable (SOP') and the partner (SOP). PreConfigure lets the case
 * run only for matching VIF settings. Validate then walks each supported PD mode through a fixed
 * chain of checks: source timing, contract, Discover Identity/SVID/Mode on both SOP types, Enter
 * Mode, DP Status and DP Configure. Each step runs only when the one before it returned true. One
 * CurrentIterationDetails object is shared along the chain, and the TBT active-component value
 * read during SOP' Discover Mode is carried into the final SOP DP Configure check.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    #region TestCase_10_3_5
    /// <summary>
    /// Reuses the setup and run flow of DPAltModeTestCases and overrides only the applicability
    /// gate, configuration and trace validation.
    /// </summary>
    internal class TC_10_3_5_DPAM2_1_Entry_with_C_to_C_DP2_0_LRD_Cable : DPAltModeTestCases
    {
        public TC_10_3_5_DPAM2_1_Entry_with_C_to_C_DP2_0_LRD_Cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Returns true only when the device type is DFP or DFP_UFP, the capability is
        /// HostAndDevice or DeviceOnly, the version is DPAMv2w1, and base.PreConfigure also
        /// succeeds; any other combination records notApplicable and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;

            try
            {
                // The three VIF values are tested in order: device type, then capability, then
                // version. Only the first mismatch is reported in the test description, so a unit
                // failing all three shows only the device type.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type DP_AM_DevType, out SOP_DP_Capability DP_Capability, out DPAM_Version DP_Version);

                if (DP_AM_DevType == DP_Alt_Mode_Device_Type.DFP || DP_AM_DevType == DP_Alt_Mode_Device_Type.DFP_UFP)
                {
                    if (DP_Capability == SOP_DP_Capability.HostAndDevice || DP_Capability == SOP_DP_Capability.DeviceOnly)
                    {
                        if (DP_Version == DPAM_Version.DPAMv2w1)
                        {
                            bRetVal = base.PreConfigure();
                        }
                        else
                        {
                            // notApplicable is recorded together with a false return, so the
                            // caller gets both the skip reason and a stop signal.
                            ObjTestResults.UpdateTestResult(TestResult.notApplicable);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", DP_Version.DeclaredName()));
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.notApplicable);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", DP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.notApplicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", DP_AM_DevType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; bRetVal keeps its false default unless
                // base.PreConfigure had already returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Adds nothing to base.Configure beyond turning an exception into a logged false return.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                bRetVal = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds one aggregate result named after the concrete class and always returns it, even
        /// after an exception, holding whichever per-mode results were added before the failure.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult Vald_Res = new PDTestResult(GetType().Name);
            try
            {
                // The base result is discarded; only the checks below feed Vald_Res.
                base.Validate();

                #region Setting_Local_Variables

                // The loop runs the numbers 0 to Count-1 and passes each one to the index helpers;
                // it never reads the dictionary entries themselves. For example, three entries
                // give mode indices 0, 1 and 2.
                Dictionary<int, PDModeDetails> DictBdyIndxTbl = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                #endregion Setting_Local_Variables

                for (int iPDModeIndex = 0; iPDModeIndex < DictBdyIndxTbl.Count; iPDModeIndex++)
                {
                    #region Local_Variables

                    // Every mode gets a container with the same label, so modes are told apart
                    // only by their order inside Vald_Res.
                    PDTestResult singleModeRes = new PDTestResult("PD3 Mode");

                    // Both lists are read again on every pass; the AMS list and the flat message
                    // list feed two separate index spaces below.
                    List<AtomicMessageSequence> AMS_PortA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> TotalmsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // iOccurrence stays 0 for the whole mode, so each helper looks for the first
                    // matching sequence. The helpers receive it by value, so an increment inside
                    // one of them never reaches the next.
                    int iStAmsInd = -1, iSPAmsInd = -1, iOccurrence = 0;

                    #endregion Local_Variables

                    #region Validation_Value_Decl
                    PDTestResult curRes_TVBUSOn_1stSrcCap = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult curRes_SOP1_DiscID_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DISC_IDENT.DeclaredName()));
                    PDTestResult curRes_PDC_Resp = new PDTestResult("Explicit PD Contract check");
                    PDTestResult curRes_SOP1_DiscID_ReqAck_CableVDO1 = new PDTestResult(string.Format("{0} LRD Cable {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DISC_IDENT.DeclaredName()));
                    PDTestResult curRes_SOP_DiscID_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DISC_IDENT.DeclaredName()));
                    PDTestResult curRes_SOP1_DiscSVID_ReqAck = new PDTestResult(string.Format("{0} TBT {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DISC_SVID.DeclaredName()));
                    PDTestResult curRes_SOP1_DiscMode_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DISC_MODE.DeclaredName()));
                    PDTestResult curRes_SOP_DiscSVID_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DISC_SVID.DeclaredName()));
                    PDTestResult curRes_SOP_DiscMode_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DISC_MODE.DeclaredName()));
                    PDTestResult curRes_SOP_EntMode_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.ENTER_MODE.DeclaredName()));
                    PDTestResult curRes_SOP_DPStatus_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DP_STATUS_UPDATE.DeclaredName()));
                    PDTestResult curRes_SOP1_DPConfigure_ReqAck = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DP_CONFIG.DeclaredName()));

                    #endregion Validation_Value_Decl
                    // Stays 0 when the SOP' Discover Mode step does not run or finds no TBT SVID,
                    // and that 0 is then the value passed to the SOP DP Configure check.
                    int iActiveCompTBT = 0;

                    // The start and stop indices for this mode come in two kinds. AMS-list indices
                    // bound the sequence searches, while message-list indices bound the timing
                    // check and the CurrentIterationDetails message range.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeIndex, out iStAmsInd, out iSPAmsInd, AMS_PortA, false);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeIndex, out int AST_STAMSInd, out int AST_SPAMSInd, TotalmsgList, false);

                    // The tVBUSOn/tFirstSourceCap check gates everything below. When it fails,
                    // every later result object is still added at the end but no later check runs.
                    bool bRes = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(curRes_TVBUSOn_1stSrcCap, TotalmsgList, AST_STAMSInd, AST_SPAMSInd);
                    if (bRes)
                    {
                        #region DiscID Req Ack

                        // The outcome of this check is not used as a gate; the chain goes on to
                        // the contract check whatever it records.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(curRes_SOP1_DiscID_ReqAck, TotalmsgList, iStAmsInd, iSPAmsInd, 0, AST_STAMSInd, AST_SPAMSInd);

                        // Bundles the message list, the AMS list and both index ranges. The
                        // helpers below receive this same instance, and
                        // Validate_UUT_DiscID_Resp_SOP1 moves its iStAmsList forward.
                        CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(TotalmsgList, AST_STAMSInd, AST_SPAMSInd, AMS_PortA, iStAmsInd, iSPAmsInd);

                        // An initial explicit contract must be found before any VDM exchange is
                        // examined.
                        bRes = ObjValHelp.Initial_UUT_PDC_Check(curRes_PDC_Resp, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out AtomicMessageSequence amsSrcCap);

                        if (bRes)
                        {
                            // From here the steps must pass in this order: SOP' DiscID, SOP
                            // DiscID, SOP' SVID, SOP' Mode, SOP SVID, SOP Mode, Enter Mode, DP
                            // Status, SOP' DP Configure, then SOP DP Configure. The first false
                            // return ends the chain for this mode.
                            bRes = Validate_UUT_DiscID_Resp_SOP1(curRes_SOP1_DiscID_ReqAck_CableVDO1, iOccurrence, objCurrentIterationDetail);
                            if (bRes)
                            {
                                bRes = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(curRes_SOP_DiscID_ReqAck, iOccurrence, objCurrentIterationDetail);
                                if (bRes)
                                {
                                    bRes = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP1(curRes_SOP1_DiscSVID_ReqAck, iOccurrence, objCurrentIterationDetail);
                                    if (bRes)
                                    {
                                        bRes = Validate_UUT_DiscMode_Resp_SOP1(curRes_SOP1_DiscMode_ReqAck, iOccurrence, objCurrentIterationDetail, out iActiveCompTBT);
                                        if (bRes)
                                        {
                                            bRes = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(curRes_SOP_DiscSVID_ReqAck, iOccurrence, objCurrentIterationDetail);
                                            if (bRes)
                                            {
                                                // The active-component output of the SOP Discover
                                                // Mode check is thrown away; only the SOP' value is
                                                // used.
                                                bRes = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(curRes_SOP_DiscMode_ReqAck, iOccurrence, objCurrentIterationDetail, out _);
                                                if (bRes)
                                                {
                                                    // A new sequence object is passed by ref so the
                                                    // Enter Mode search can replace it with the sequence
                                                    // it matched, which the DP Status check then uses as
                                                    // its reference point.
                                                    AtomicMessageSequence DPAM_EntModeReq = new AtomicMessageSequence();
                                                    bRes = Validate_UUT_EnterMode_Resp_SOP(curRes_SOP_EntMode_ReqAck, iOccurrence, objCurrentIterationDetail, ref DPAM_EntModeReq);
                                                    if (bRes)
                                                    {
                                                        // The matched Status Update sequence is handed to
                                                        // the SOP DP Configure check as its reference.
                                                        bRes = ObjValHelp.Validate_DP_Status(curRes_SOP_DPStatus_ReqAck, iOccurrence, objCurrentIterationDetail, DPAM_EntModeReq, out AtomicMessageSequence DPAM_StatusUpdateReq);

                                                        if (bRes)
                                                        {
                                                            bRes = Validate_UUT_DPConfigure_SOP1(curRes_SOP1_DPConfigure_ReqAck, iOccurrence, objCurrentIterationDetail);
                                                            if (bRes)
                                                            {
                                                                // This is the last step, and its outcome lives only
                                                                // in the shared result object.
                                                                Validate_UUT_DPConfigure_SOP(curRes_SOP1_DPConfigure_ReqAck, iOccurrence, objCurrentIterationDetail, DPAM_StatusUpdateReq, iActiveCompTBT);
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
                        #endregion DiscID Req Ack
                    }

                    // All twelve results are added in a fixed order whether or not their step ran,
                    // so the report always has the same shape. Steps the chain never reached keep
                    // the state they were created with.
                    ObjValHelp.AddTestResult(singleModeRes, curRes_TVBUSOn_1stSrcCap);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP1_DiscID_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_PDC_Resp);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP1_DiscID_ReqAck_CableVDO1);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP_DiscID_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP1_DiscSVID_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP1_DiscMode_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP_DiscSVID_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP_DiscMode_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP_EntMode_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP_DPStatus_ReqAck);
                    ObjValHelp.AddTestResult(singleModeRes, curRes_SOP1_DPConfigure_ReqAck);

                    Vald_Res.AddTest(singleModeRes);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop early; modes already added to Vald_Res stay in the
                // returned result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Vald_Res;
        }
        #region SOP1
        /// <summary>
        /// Finds the UUT-initiated SOP' Discover Identity exchange inside the Alt Mode discover
        /// sequence and then checks the response fields. Only the result of the sequence search is
        /// returned; the field checks report through valTestResult alone.
        /// </summary>
        private bool Validate_UUT_DiscID_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bRetVal = false;
            try
            {
                PDMessage curMsg = null;
                AtomicMessageSequence amsTransmittedObj = null;
                // The sequence is searched between iStAmsList and iSPAmsList for the requested
                // occurrence, and the matching message and sequence come back through the ref
                // arguments.
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.AMS_UUTInitiatedDPAltModeDiscover, VDM_CMD.DISC_IDENT, VDM_CMD_Type.Initiator_REQ, ref curMsg, ref amsTransmittedObj, false, SOP_TYPE.SOP1);
                if (bRetVal && curMsg != null)
                {
                    // Expected values for the ID Header and related fields of the SOP' response,
                    // including the product type, the modal flag and the vendor ID taken from
                    // PDSpecLimits.
                    VDMFieldsDataModel objVdmFieldsDataModel = new VDMFieldsDataModel
                    {
                        isDiscID = true,
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = 3,
                        ModalOpp = 1,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                        connectorType = 0,
                        Reserved = 0,
                        SOP1Reserved = 0
                    };
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, curMsg, objVdmFieldsDataModel, true, SOP_TYPE.SOP1);

                    // A second set of expected values, this time for the Cable VDO1 fields of the
                    // same response message.
                    objVdmFieldsDataModel = new VDMFieldsDataModel
                    {
                        HWVersion = 3,
                        FWVersion = 2,
                        VDOVersion = 0,
                        MaxVBUSVltg = 0,
                        VBUSCurntHandlingCap = 2,
                        CableLatency = 2,
                        CableTerminationType = 1,
                        TypeCPlugtoTypeCCaptive = 2,
                        USB_HighSpeed = new List<int>() { 2 },
                        EPR = 0,
                        ListOfReserved = new List<int>() { 0, 0, 3 },
                        Reserved = 0,
                        isDiscID = true
                    };
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, curMsg, objVdmFieldsDataModel, true, SOP_TYPE.SOP1);

                    // Moves the shared search start to the matched discover sequence, so every
                    // later helper using objCurrentIterationDetail searches only from this point
                    // on.
                    objCurrentIterationDetail.iStAmsList = amsTransmittedObj.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Looks for two SOP' Discover Mode requests in the discover sequence. The first should
        /// carry the TBT SVID and supplies ActiveCompTBT; the second is checked against the DP mode
        /// fields. The return value is the result of the second search, because the first result is
        /// overwritten.
        /// </summary>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, out int ActiveCompTBT)
        {
            bool bRetVal = false;
            ActiveCompTBT = 0;
            VDMFieldsDataModel objVdmFieldsDataModel = null;
            int iPayloadPos = 0;
            try
            {
                PDMessage curMsg = null;
                AtomicMessageSequence amsTransmittedObj = null;

                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.AMS_UUTInitiatedDPAltModeDiscover, VDM_CMD.DISC_MODE, VDM_CMD_Type.Initiator_REQ, ref curMsg, ref amsTransmittedObj, false, SOP_TYPE.SOP1);
                if (bRetVal && curMsg != null)
                {
                    PDOElement currPDOEleAmsSeq = new PDOElement();
                    // The payload is taken from the message at the index recorded for the first
                    // element of the expected AMS, and its SVID element is compared with
                    // PDSpecLimits.DP_TBTSVID.
                    iPayloadPos = amsTransmittedObj.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage currAMSSOP1Msg = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(iPayloadPos);
                    UsbPDHelper.TryGetPayloadMsgElement(currAMSSOP1Msg.PdoList, PDOEnum.BYTE4Flags4_27, out currPDOEleAmsSeq);
                    if (currPDOEleAmsSeq != null && currPDOEleAmsSeq.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        objVdmFieldsDataModel = new VDMFieldsDataModel
                        {
                            isDiscMode = true,
                            Active_Passive = new List<int>() { 1 },
                            ActiveCablePlugLinkTraining = new List<int>() { 1 },
                            Retimer = new List<int>() { 0 },
                            Cable_Type = new List<int>() { 0 },
                            TBT_Rounded_Support = new List<int>() { 1 },
                            CableSpeed = new List<int>() { 3 },
                            TBTAlternateMode = new List<int>() { 1 },
                            Reserved = 0
                        };
                        // Moving to the next occurrence makes the second search below skip this
                        // TBT request. When the SVID does not match, the occurrence is not
                        // advanced, so the second search looks for the same occurrence again.
                        iOccurrence++;
                        ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, curMsg, objVdmFieldsDataModel, true, SOP_TYPE.SOP1);
                        // Reads the decimal value of the TBT cable VDO element from the response's
                        // second data object. It becomes the third entry of the ActiveComponent
                        // list in the SOP DP Configure check.
                        ActiveCompTBT = (int)curMsg.PdoList[1].GetPDOElement(PDOEnum.IntelBYTE3TBTCableDiscoverModeVDO, "").DecValue;
                    }
                    else
                    {
                        // This marks the check as failed but leaves bRetVal true from the search,
                        // and the second search below then decides the return value.
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc(String.Format("[{0}] {1} failed to request the SOP’ Intel {2} message with {3} at packet index {4}.", TestResult.Fail.DeclaredName(), OriginType.UUT.DeclaredName(), VDM_CMD.DISC_MODE.DeclaredName(), PDSpecLimits.DP_TBTSVID, currAMSSOP1Msg.ActualGlobalIndex));
                    }
                    // Both holders are cleared before reuse, so values from the first search
                    // cannot be left behind if the second search finds nothing.
                    curMsg = null;
                    amsTransmittedObj = null;
                    bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.AMS_UUTInitiatedDPAltModeDiscover, VDM_CMD.DISC_MODE, VDM_CMD_Type.Initiator_REQ, ref curMsg, ref amsTransmittedObj, false, SOP_TYPE.SOP1);
                    if (bRetVal && curMsg != null)
                    {
                        // Expected fields for the cable's DP Discover Mode response.
                        objVdmFieldsDataModel = new VDMFieldsDataModel
                        {
                            isDiscMode = true,
                            CableSupport = new List<int>() { 0 },
                            DpSignal = new List<int>() { 1 },
                            ActiveComponent = new List<int>() { 0 },
                            DfpdPinAssignment = new List<int>() { 12 },
                            UfpdPinAssignment = new List<int>() { 12 },
                            DpamVersion = new List<int>() { 0 }
                        };
                        ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, curMsg, objVdmFieldsDataModel, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        #endregion SOP1
        #region SOP
        /// <summary>
        /// Only searches for the UUT-initiated SOP Enter Mode request inside the Alt Mode enter
        /// sequence. The matched sequence goes back to the caller through enterModeAmsSeq, and no
        /// field checks are done here.
        /// </summary>
        private bool Validate_UUT_EnterMode_Resp_SOP(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref AtomicMessageSequence enterModeAmsSeq)
        {
            bool bRetVal = false;
            try
            {
                PDMessage curMsg = null;
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.AMS_UUTInitiatedDPAltModeEnter, VDM_CMD.ENTER_MODE, VDM_CMD_Type.Initiator_REQ, ref curMsg, ref enterModeAmsSeq, false, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        #endregion SOP

        #region SOP'
        /// <summary>
        /// Checks the SOP' DP Configure message against the expected select, signalling and
        /// pin-assignment fields. null is passed in place of a status sequence because this check
        /// uses none.
        /// </summary>
        private bool Validate_UUT_DPConfigure_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bRetVal = false;
            try
            {
                VDMFieldsDataModel objVdmFieldsDataModel = new VDMFieldsDataModel
                {
                    isDPConfig = true,
                    SelectConfigure = new List<int>() { 2 },
                    DpSignal = new List<int>() { 1 },
                    UfpdPinAssignment = new List<int>() { 4 },
                    Reserved = 0
                };

                bRetVal = ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVdmFieldsDataModel, null, SOP_TYPE.SOP1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }


        #endregion SOP'

        #region SOP DP Configure

        /// <summary>
        /// Checks the SOP DP Configure message against fields that include the cable's TBT
        /// active-component value. It returns nothing, so its outcome is recorded only in
        /// valTestResult.
        /// </summary>
        private void Validate_UUT_DPConfigure_SOP(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsDPStatus, int ActiveCompTBT)
        {
            try
            {
                VDMFieldsDataModel objVdmFieldsDataModel = new VDMFieldsDataModel
                {
                    isDPConfig = true,
                    SelectConfigure = new List<int>() { 2 },
                    DpSignal = new List<int>() { 1 },
                    UfpdPinAssignment = new List<int>() { 4 },
                    CableSupport = new List<int>() { 0 },
                    ActiveComponent = new List<int>() { 0, 2, ActiveCompTBT },
                    DpamVersion = new List<int>() { 1 },
                };

                // Unlike the SOP' check, this call passes the matched DP Status sequence, and it
                // writes into the same result object as the SOP' check.
                ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVdmFieldsDataModel, amsDPStatus, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion SOP DP Configure
    }
    #endregion TestCase_10_3_5
}
