/*
 * Checks a captured USB Power Delivery trace to confirm that a DFP under test enters DisplayPort
 * Alt Mode through a cable that answers on SOP1. It decodes the identity, mode and configure
 * fields it finds and compares them with fixed expected values. PreConfigure first filters on the
 * VIF device type, SOP capability and DPAM version, then defers to the base test setup. Validate
 * runs once per supported PD mode: it finds that mode's window in the port A AMS list and message
 * list, then runs a chain of checks in which each later step runs only after the one before it
 * returned true. The checks share a CurrentIterationDetails object whose iStAmsList start index
 * some of them move forward, so their order decides where each search in the trace begins. Each
 * check writes into its own PDTestResult, and the results are grouped per mode under the returned
 * result.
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
    /// <summary>
    /// Adds an applicability filter and a per-mode trace validation on top of DPAltModeTestCases;
    /// the constructor only forwards its four helper objects to the base class.
    /// </summary>
    class TC_10_3_29_DPAM2_0_Entry_with_USB_C_to_DP2_1_LRD_Cable : DPAltModeTestCases
    {
        public TC_10_3_29_DPAM2_0_Entry_with_USB_C_to_DP2_1_LRD_Cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Runs three VIF checks in order, and the first one that fails records NotApplicable with
        /// the offending value and returns false without calling base.PreConfigure. Only a UUT that
        /// is DFP or DFP_UFP, reports SOP_and_SOP1 or SOP_and_SOP1_and_SOP2, and declares DPAM_2_1
        /// reaches the base setup, whose result becomes the return value.
        /// </summary>
        public override bool PreConfigure()
        {
            // retVal starts false, so an exception from the VIF lookup or the base setup is logged
            // and then reported as a failed pre-configuration.
            bool retVal = false;
            try
            {
                DP_Alt_Mode_Device_Type devType;
                SOP_DP_Capability dpCapability;
                DPAM_Version dpVersion;
                // All three out values come from this one VIF lookup and are only read, never
                // changed, by the checks below.
                ObjValHelp.GetApplicableVIFFields(out devType, out dpCapability, out dpVersion);
                if (devType != DP_Alt_Mode_Device_Type.DFP && devType != DP_Alt_Mode_Device_Type.DFP_UFP)
                {
                    return MarkTestAsNotApplicable(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0}", devType.DeclaredName()));
                }
                // Both accepted capability values include SOP1, and the later Discover Identity,
                // SVID, Discover Mode, Enter Mode and DP Configure checks all search for SOP1
                // packets.
                if (dpCapability != SOP_DP_Capability.SOP_and_SOP1 && dpCapability != SOP_DP_Capability.SOP_and_SOP1_and_SOP2)
                {
                    return MarkTestAsNotApplicable(string.Format("This test case is not applicable for DP_Capability - {0}", dpCapability.DeclaredName()));
                }
                // Any DPAM version other than DPAM_2_1 ends the test here as NotApplicable.
                if (dpVersion != DPAM_Version.DPAM_2_1)
                {
                    return MarkTestAsNotApplicable(string.Format("This test case is not applicable for DP_Version - {0}", dpVersion.DeclaredName()));
                }

                retVal = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Records NotApplicable and the reason text on the test results, then always returns
        /// false, so a caller that returns this value reports that pre-configuration did not go
        /// ahead.
        /// </summary>
        private bool MarkTestAsNotApplicable(string reason)
        {
            this.ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
            this.ObjTestResults.UpdateTestDesc(reason, -1, false);
            return false;
        }

        /// <summary>
        /// Adds nothing to base.Configure except turning an exception into a logged false result.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                retVal = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Returns one PDTestResult named after the runtime class, holding one "PD3 Mode" child per
        /// entry in DictPDModeIndex; with no entries it returns an empty result. The value returned
        /// by base.Validate is not kept.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult allPDTestResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                base.Validate();
                // The loop count comes from the supported PD mode dictionary. iIteration serves as
                // the mode index for the window lookups and also switches on the SOP2 checks when
                // it equals 1.
                var lstCurrentPDModes = this.ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iIteration = 0; iIteration < lstCurrentPDModes.Count; iIteration++)
                {
                    // A fresh group and a fresh set of thirteen results are built for each mode,
                    // so a check skipped in one mode never carries a verdict over from another
                    // mode.
                    PDTestResult valPD3ModeCount = new PDTestResult("PD3 Mode", "");
                    // Both lists come from the port A streamer. The AMS list is searched by AMS
                    // index, while the total message list is addressed by packet index.
                    var lstatomicMessageSequences = this.ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var totalMsgList = this.ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    PDTestResult val_tVBUSON_tFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    PDTestResult valid_SOP1_Disc_ID_REQ = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DscIdentity.DeclaredName()), "");
                    PDTestResult valid_PD_Sequence = new PDTestResult("Explicit PD Contract check", "");
                    PDTestResult val_sop1_Disc_id_Resp = new PDTestResult(string.Format("{0} {1} Header and  Passive Cable VDO check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DscIdentity.DeclaredName()), "");
                    PDTestResult valid_Disc_ID_REQ = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DscIdentity.DeclaredName()), "");
                    PDTestResult valid_Disc_SVID_REQ = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.DscSVIDs.DeclaredName()), "");
                    PDTestResult valid_SOP1_Disc_Mode_Req = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Mode.DeclaredName()), "");
                    PDTestResult valid_Disc_SVID_REQ_SOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DscSVIDs.DeclaredName()), "");
                    PDTestResult valid_Disc_Mode_REQ_SOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Mode.DeclaredName()), "");
                    PDTestResult valid_SOP_SOP1 = new PDTestResult(string.Format("{0} and SOP11 {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.EnterMode.DeclaredName()), "");
                    PDTestResult valid_SOP_Mode_REQ_SOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.EnterMode.DeclaredName()), "");
                    PDTestResult val_sop_status_Req = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DPStatus.DeclaredName()), "");
                    PDTestResult val_SOP_SOP1_SOP2_configure = new PDTestResult(string.Format("{0} check", VDM_CMD.DPConfig.DeclaredName()), "");

                    int SpStAmsInd = -1;
                    int SpSpAmsInd = -1;
                    int iOccurrence = 0;
                    PDMessage SOP1PdMsg = null;

                    // Turns the iteration into start and stop positions in the AMS list for this
                    // mode; the -1 starting values are overwritten through the out parameters.
                    this.ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iIteration, out SpStAmsInd, out SpSpAmsInd, lstatomicMessageSequences, false);
                    int spAssertIndex, stAssertIndex;
                    // Gives the assertion-packet bounds for this mode, which are passed on in the
                    // same sp, st order to the timing check below.
                    this.ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iIteration, out spAssertIndex, out stAssertIndex, totalMsgList, false);

                    // This timing check gates everything else: if it fails, only its own result
                    // plus twelve untouched results are attached for the mode.
                    bool isVBUSONValidated = this.ObjValHelp.Validate_tVBUSON_tFirstSourceCap(val_tVBUSON_tFirstSourceCap, totalMsgList, spAssertIndex, stAssertIndex);
                    if (isVBUSONValidated)
                    {
                        // The chain does not branch on this call; the next gate is the explicit
                        // contract check.
                        this.ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valid_SOP1_Disc_ID_REQ, totalMsgList, SpStAmsInd, SpSpAmsInd, iOccurrence, spAssertIndex, stAssertIndex, true);
                        // Bundles both lists and both windows. Later helpers read msgList,
                        // iStAmsList and iSPAmsList from this object, and some of them move
                        // iStAmsList forward after a match so that the next search starts at the
                        // matched sequence.
                        CurrentIterationDetails currentIterationDetail = new CurrentIterationDetails(totalMsgList, spAssertIndex, stAssertIndex, lstatomicMessageSequences, SpStAmsInd, SpSpAmsInd);
                        AtomicMessageSequence iSPAmsListAmsObj;
                        // iOccurrence stays 0 for every call in this method. This call gates on
                        // the initial PD contract sequence inside the AMS window.
                        bool isPDControllerValidated = this.ObjValHelp.Initial_UUT_PDC_Check(valid_PD_Sequence, iOccurrence, currentIterationDetail.iStAmsList, currentIterationDetail.iSPAmsList, out iSPAmsListAmsObj);
                        if (isPDControllerValidated)
                        {
                            // Runs without a gate and its returned sequence is not checked, but on
                            // a match it moves iStAmsList forward before the SOP Discover Identity
                            // search.
                            this.Validate_SOP1_DiscID_Resp_Fields(val_sop1_Disc_id_Resp, totalMsgList, iOccurrence, currentIterationDetail);
                            // From here on, each check runs only when the previous one returned
                            // true; a false return leaves every later result in its initial state.
                            var isSVIDSOPValidated = this.Validate_UUT_DiscID_Resp_SOP(valid_Disc_ID_REQ, iOccurrence, currentIterationDetail);
                            if (isSVIDSOPValidated)
                            {
                                // Returns true whenever the SOP1 Discover SVIDs sequence is found,
                                // even when the DP SVID is missing, because that case only marks
                                // the result as failed.
                                var isDisMODESOPValidated = Validate_UUT_DiscSVID_Resp_SOP1(valid_Disc_SVID_REQ, iOccurrence, currentIterationDetail);
                                if (isDisMODESOPValidated)
                                {
                                    int ActiveCompTBT;
                                    // Also outputs the active component value read from the SOP1
                                    // Discover Mode response, and the final DP Configure check
                                    // accepts that value as one of its allowed entries.
                                    var isEnterModeSOP1Validated = ValidateDiscoverModeSOP1(valid_SOP1_Disc_Mode_Req, iOccurrence, currentIterationDetail, ref SOP1PdMsg, out ActiveCompTBT);
                                    if (isEnterModeSOP1Validated)
                                    {
                                        var IsDiscSVIDSOPValidated = this.ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valid_Disc_SVID_REQ_SOP, iOccurrence, currentIterationDetail);
                                        if (IsDiscSVIDSOPValidated)
                                        {
                                            var IsDiscModeSOPValidated = ValidateDiscoverMode_SOP(valid_Disc_Mode_REQ_SOP, iOccurrence, currentIterationDetail);
                                            if (IsDiscModeSOPValidated)
                                            {
                                                AtomicMessageSequence enterModeAmsSeq = new AtomicMessageSequence();
                                                // Passing iIteration makes the SOP2 Enter Mode check
                                                // run only for the mode at index 1.
                                                var IsEnterModeSOPValidated = Validate_UUT_EnterMode_Resp_SOP1_SOP2(valid_SOP_SOP1, iOccurrence, currentIterationDetail, ref enterModeAmsSeq, iIteration);
                                                if (IsEnterModeSOPValidated)
                                                {
                                                    PDMessage enterModeSopMessage = null;
                                                    AtomicMessageSequence amsEnterModeSop = null;
                                                    // The matched SOP Enter Mode sequence is captured in
                                                    // amsEnterModeSop so the DP Status check can search
                                                    // relative to it.
                                                    var isEnterModeSopValidated = this.ObjValHelp.Validate_Alt_Mode_Sequence(valid_SOP_Mode_REQ_SOP, currentIterationDetail.msgList, iOccurrence,
                                                                                    currentIterationDetail.iStAmsList, currentIterationDetail.iSPAmsList,
                                                                                    AMSName.DPEnterModeSOP1, VDM_CMD.EnterMode, VDM_CMD_Type.INITIATOR,
                                                                                    ref enterModeSopMessage, ref amsEnterModeSop, false, SOP_TYPE.SOP);
                                                    if (isEnterModeSopValidated)
                                                    {
                                                        AtomicMessageSequence dpStatusResponse;
                                                        // dpStatusResponse becomes the reference sequence
                                                        // for the SOP DP Configure check that follows.
                                                        var IsDpStatusSOPValidated = this.ObjValHelp.Validate_DP_Status(val_sop_status_Req, iOccurrence, currentIterationDetail, amsEnterModeSop, out dpStatusResponse);
                                                        if (IsDpStatusSOPValidated)
                                                        {
                                                            // Last step of the chain; it returns nothing, so its
                                                            // outcome shows only in its own result.
                                                            Validate_DPConfigure_SOP_SOP1_SOP2(val_SOP_SOP1_SOP2_configure, iOccurrence, currentIterationDetail, dpStatusResponse, ActiveCompTBT, iIteration);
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
                    // All thirteen results are attached in a fixed order whatever point the chain
                    // reached, so the report lists every step for each mode.
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, val_tVBUSON_tFirstSourceCap);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_SOP1_Disc_ID_REQ);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_PD_Sequence);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, val_sop1_Disc_id_Resp);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_Disc_ID_REQ);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_Disc_SVID_REQ);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_SOP1_Disc_Mode_Req);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_Disc_SVID_REQ_SOP);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_Disc_Mode_REQ_SOP);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_SOP_SOP1);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, valid_SOP_Mode_REQ_SOP);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, val_sop_status_Req);
                    this.ObjValHelp.AddTestResult(valPD3ModeCount, val_SOP_SOP1_SOP2_configure);
                    allPDTestResult.AddTest(valPD3ModeCount);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole loop. The mode being processed is not added, but
                // modes already added stay in the returned result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return allPDTestResult;
        }

        /// <summary>
        /// Validate SOP Discover ID Responder with the below mentioned format.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <returns></returns>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            // The return value is only the outcome of finding the SOP Discover Identity sequence;
            // field mismatches found below are recorded in valTestResult but do not change it.
            bool retVal = false;
            try
            {
                PDMessage disc_id_response = null; // L-PD_VDM_040_VDM B.1.2 PD_TOC
                AtomicMessageSequence iStAmsListAmsObj = null;
                // SOP_TYPE.SOP selects the UUT's own Discover Identity exchange. On a match,
                // disc_id_response and iStAmsListAmsObj are filled through the ref parameters.
                retVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscvIdentitySOP1, VDM_CMD.DscIdentity, VDM_CMD_Type.INITIATOR, ref disc_id_response, ref iStAmsListAmsObj, false, SOP_TYPE.SOP);

                // Field checks run only when the sequence was found and a response message was
                // actually returned.
                if (retVal && disc_id_response != null)
                {
                    // Expected ID Header for the UUT: product type 2 for both the UFP and DFP
                    // roles, modal operation set, connector type 3, and the VID constant from
                    // PDSpecLimits.
                    VDMFieldsDataModel objVDMData = new VDMFieldsDataModel();
                    objVDMData.Data_cable_host = 0; // 1 bit
                    objVDMData.Data_Cab_Usb_Dev = 1; //1 bit
                    objVDMData.productype_UFP = 2; // 3 bits
                    objVDMData.ModalOpp = 1;
                    objVDMData.productype_DFP = 2;
                    objVDMData.connectorType = 3;//000= reserved UFP,//001=DFP 010=Both DFP and UFP,/011= recpt,  DConn
                    objVDMData.Reserved = 0;//0
                    objVDMData.usb_VID = PDSpecLimits.DP_GRLVID;
                    objVDMData.isDiscID = true;

                    this.ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, disc_id_response, objVDMData, true);

                    // Expected UFP VDO: version 3, device capability 2, alternate modes 2, VCONN
                    // power and VCONN required both 1, VBUS required 0, and a single accepted USB
                    // high-speed value of 0.
                    objVDMData = new VDMFieldsDataModel();
                    objVDMData.UFPVDOVersion = 3;
                    objVDMData.Reserved = 0;
                    objVDMData.Device_Capability_UFP_VDO = 2;
                    objVDMData.connectorType = 0;
                    objVDMData.VCONNPower = 1;
                    objVDMData.VCONNRequired = 1;
                    objVDMData.VBUSRequired = 0;
                    objVDMData.AlternateModes = 2;
                    objVDMData.USB_HighSpeed = new List<int>() {0 };
                    objVDMData.isDiscID = true;

                    //AMS 3 of UFP - > DFP(Response to Disc ID Command) Message Sequence
                    int iUfpVDOIndex = -1;
                    // Finds the UFP VDO by comparing the text before the first colon of each PDO
                    // description, stopping at the first match. If none matches, -1 is passed on
                    // as the index.
                    for (int i = 0; i < disc_id_response.PdoList.Count; i++)
                    {
                        string[] arrPdoDesc = disc_id_response.PdoList[i].PdoDesc.ToString().Split(':');
                        if (arrPdoDesc[0] == "UFP VDO")
                        {
                            iUfpVDOIndex = i;
                            break;
                        }
                    }
                    this.ObjValHelp.Validate_UFP_VDO(valTestResult, disc_id_response, objVDMData, true, iUfpVDOIndex);

                    //AMS 3 of UFP - > DFP (Response to Disc ID Command)
                    objVDMData = new VDMFieldsDataModel();
                    objVDMData.DFPVDOVersion = 2;
                    objVDMData.HostCapability = 0;
                    objVDMData.connectorType = 0;
                    objVDMData.ListOfReserved = new List<int>() { 0, 0 };
                    objVDMData.PortNumber = 1;//00001
                    objVDMData.isDiscID = true;

                    // Only the first PDO described as a DFP VDO is decoded from its raw 32-bit
                    // data and checked. If there is none, no DFP VDO verdict is recorded.
                    for (int i = 0; i < disc_id_response.PdoList.Count; i++)
                    {
                        string[] arrPdoDesc = disc_id_response.PdoList[i].PdoDesc.ToString().Split(':');
                        if (arrPdoDesc[0] == "DFP VDO")
                        {
                            uint pdoVal = disc_id_response.PdoList[i].PdoRawData;
                            var pdo = GetVDM_DISCOV_ID_RES_DFP_VDO(pdoVal);
                            this.Validate_DFP_VDO(valTestResult, disc_id_response, pdo);
                            break;
                        }
                    }
                    // Moves the shared start index to the matched sequence, so the SOP1 SVID
                    // search in the next step begins there.
                    objCurrentIterationDetail.iStAmsList = iStAmsListAmsObj.AmsIndex;// At last we will update iStAmsList index with elected index value.
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Checks five decoded DFP VDO fields against version 2, host capability 0, connector type
        /// 0, reserved 0 and port number 1. The decoder adds six elements, so the count guard
        /// passes for any word decoded without error, and a list of one or zero entries records
        /// nothing.
        /// </summary>
        public void Validate_DFP_VDO(PDTestResult valTestResult, PDMessage discIdRespPdMsg, PDOData pdo)
        {
            try
            {
                if (pdo.ElementList.Count > 1)
                {
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.DFP_VersionNumber, 2);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.Host_Capability, 0);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.Connector_Type, 0);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.Reserved, 0);
                    ValidateDFPVDOFields(valTestResult, discIdRespPdMsg, pdo, PDOEnum.DFP_PortNumber, 1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Scans the element list for the first element of the given PDOEnum and judges only that
        /// one, by exact equality of DecValue with expValue. Returns the Pass or Fail name, or an
        /// empty string when no element has that type, in which case no verdict is written.
        /// </summary>
        private string ValidateDFPVDOFields(PDTestResult valTestResult, PDMessage discIdRespPdMsg, PDOData pdo, PDOEnum pdoEnum, double expValue)
        {
            string retVal = string.Empty;
            try
            {
                foreach (PDOElement element in pdo.ElementList)
                {
                    if (element != null)
                    {
                        if (element.PdoType == pdoEnum)
                        {
                            if (element.DecValue == expValue)
                            {
                                valTestResult.UpdateTestResult(TestResult.Pass);
                                retVal = TestResult.Pass.DeclaredName();
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(TestResult.Fail);
                                retVal = TestResult.Fail.DeclaredName();
                            }
                            // The description quotes ParamValue as the obtained value along with
                            // the message's global index, so a mismatch can be found in the trace.
                            valTestResult.UpdateTestDesc(string.Format("[{0}] {1} value Exp:{2} and Obt:{3}. {4} {5}", retVal, element.PdoType.DeclaredName(), expValue, element.ParamValue, UsbPDHelper.PacketDesc, discIdRespPdMsg.ActualGlobalIndex));
                            break;
                        }
                    }
                    else
                    {
                        // Each null element met before a match adds its own Fail with a
                        // missing-field message; at that point retVal is still the empty string.
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} is missing in DFP VDO within the {2} {3} message. {4} {5}", retVal, pdoEnum.DeclaredName(), discIdRespPdMsg.vdmCmd.DeclaredName(), discIdRespPdMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, discIdRespPdMsg.ActualGlobalIndex));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Splits a raw DFP VDO word into six bit fields and returns them as PDOData elements, with
        /// the original word kept as PdoRawData. Example: 0x40000001 gives version (0x40000001
        /// &gt;&gt; 29) &amp; 7 = 2, host capability 0, connector type 0, reserved 0 and port
        /// number 1, which matches every value Validate_DFP_VDO expects.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_DFP_VDO(uint uiPDO)
        {
            PDOData pd = new PDOData("");
            pd.PdoRawData = uiPDO;

            try
            {
                uint B31_B29_Ver = (uiPDO >> 29) & 0x07;
                uint B28_B27_Host = (uiPDO >> 27) & 0x03;
                uint B26_B24_ConType = (uiPDO >> 24) & 0x07;
                uint B23_B22_Res = (uiPDO >> 22) & 0x03;
                // Bits 21 to 5 span 17 bits, hence the mask 0x1FFFF. Port number is the low 5
                // bits, so values range from 0 to 31.
                uint B21_B5_Res = (uiPDO >> 5) & 0x01FFFF;
                uint B4_B0_PortNumber = (uiPDO) & 0x1F;

                string strB31_B29_Ver = "[B31-29]";
                string strB28_B27_Host = "[B28-27]";
                string strB26_B24_ConType = "[B26-24]";
                string strB23_B22_Res = "[B23-22]";
                string strB21_B5_Res = "[B21-5]";
                string strB4_B0_PortNumber = " [B4-0]";

                // The description starts with the "DFP VDO" prefix followed by the word as a
                // 32-bit hex string.
                string valuetoShow = "DFP VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);
                pd.PdoDesc = valuetoShow;

                // Elements are added from the high bits to the low bits. Because field lookups
                // stop at the first element of a type, the Host_Capability comparison reads bits
                // 28-27, which is added before the bits 21-5 entry.
                pd.ElementList.Add(new PDOElement(PDOEnum.DFP_VersionNumber, B31_B29_Ver, B31_B29_Ver, "", strB31_B29_Ver));
                pd.ElementList.Add(new PDOElement(PDOEnum.Host_Capability, B28_B27_Host, B28_B27_Host, "", strB28_B27_Host));
                pd.ElementList.Add(new PDOElement(PDOEnum.Connector_Type, B26_B24_ConType, B26_B24_ConType, "", strB26_B24_ConType));
                pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, B23_B22_Res, B23_B22_Res, "", strB23_B22_Res));
                pd.ElementList.Add(new PDOElement(PDOEnum.Host_Capability, B21_B5_Res, B21_B5_Res, "", strB21_B5_Res));
                pd.ElementList.Add(new PDOElement(PDOEnum.DFP_PortNumber, B4_B0_PortNumber, B4_B0_PortNumber, "", strB4_B0_PortNumber));
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pd;
        }

        /// <summary>
        /// Validates the cable's SOP1 Discover Identity exchange. It finds the sequence, checks VDM
        /// receiver response timing against the first matched packet, then compares the ID Header,
        /// passive cable VDO and active cable VDO2 fields. Returns the matched sequence, or null
        /// when the search leaves it unset.
        /// </summary>
        private AtomicMessageSequence Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            PDMessage sop1AckMsg = null;
            AtomicMessageSequence iStAmsListAmsObj = null;
            try
            {
                bool isSOP1Validated = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscvIdentitySOP1, VDM_CMD.DscIdentity, VDM_CMD_Type.INITIATOR, ref sop1AckMsg, ref iStAmsListAmsObj, false, SOP_TYPE.SOP1);
                if (isSOP1Validated && sop1AckMsg != null)
                {
                    // ObtainedPDMsgIndex points into totalMsgList, so this picks the first packet
                    // actually matched in the sequence; that packet and the ACK form the pair for
                    // the response-time check.
                    int iReceiverResponseIndex = iStAmsListAmsObj.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    var receiverResponseMsg = totalMsgList[iReceiverResponseIndex];
                    ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, receiverResponseMsg, sop1AckMsg, true);
                    // Pass is recorded as soon as the ACK is present, before any field comparison;
                    // the field helpers below add their own verdicts.
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc(string.Format("[{0}]", TestResult.Pass.DeclaredName()) + string.Format("{0} responded for {1}", OriginType.UUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName()) + string.Format("{0} message with {1}..{2}{3}", VDM_CMD.DscIdentity.DeclaredName(), sop1AckMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, sop1AckMsg.ActualGlobalIndex));
                    // Expected cable ID Header: product type 0b100, both USB data capability bits
                    // 0, modal operation 1, connector type 3, and the VID constant from
                    // PDSpecLimits.
                    VDMFieldsDataModel objVDMData = new VDMFieldsDataModel();
                    objVDMData.Data_cable_host = 0; // 1 bit
                    objVDMData.Data_Cab_Usb_Dev = 0; //1 bit
                    objVDMData.productype_UFP = 0b100; // 3 bits
                    objVDMData.ModalOpp = 1;
                    objVDMData.SOP1Reserved = 0;
                    objVDMData.connectorType = 3;//000= reserved UFP,//001=DFP 010=Both DFP and UFP,/011= recpt,  DConn
                    objVDMData.Reserved = 0;//0
                    objVDMData.usb_VID = PDSpecLimits.DP_GRLVID;
                    objVDMData.isDiscID = true;

                    this.ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, sop1AckMsg, objVDMData, true, SOP_TYPE.SOP1);

                    // Expected cable VDO1: VDO version 3, plug type 3, latency 0b0010, termination
                    // type 3, SBU type 1, VBUS current capability 1, with EPR, maximum VBUS
                    // voltage and SBU support all 0.
                    objVDMData = new VDMFieldsDataModel();
                    objVDMData.HWVersion = 0;//0000
                    objVDMData.FWVersion = 01;
                    objVDMData.VDOVersion = 3;
                    objVDMData.Reserved = 0;
                    objVDMData.TypeCPlugtoTypeCCaptive = 3;
                    objVDMData.EPR = 0;
                    objVDMData.CableLatency = 0b0010;
                    objVDMData.CableTerminationType = 3;
                    objVDMData.MaxVBUSVltg = 0;
                    objVDMData.SBU_Supported = 0;
                    objVDMData.SBU_Type = 1;
                    objVDMData.VBUSCurntHandlingCap = 1;
                    objVDMData.isDiscID = true;

                    this.ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, sop1AckMsg, objVDMData, true, SOP_TYPE.SOP1);

                    // Expected VDO2: maximum operating temperature 85 and shutdown temperature
                    // 105, USB4 and USB 3.2 supported set to 1, USB 2.0 supported 0, copper
                    // connection, and USB Gen 1. Each list-valued field accepts exactly one value.
                    objVDMData = new VDMFieldsDataModel();
                    objVDMData.Maximum_Operating_Temperature = new List<int>() { 85 };
                    objVDMData.Shutdown_Temperature = new List<int>() { 105 };
                    objVDMData.Reserved = 0; //00
                    objVDMData.U3_CLd_Power = new List<int>() { 0 };  //000000 b11-6=0x0
                    objVDMData.U3_to_U0_transition_mode = 0;
                    objVDMData.PhysicalConnection = 0; //copper
                    objVDMData.Active_Element = 0;
                    objVDMData.USB4_Supported = 1;
                    objVDMData.USB_2_0_Hub_Hops_Consumed = new List<int>() { 0 };
                    objVDMData.USB_2_0_Supported = 0;
                    objVDMData.USB_3_2_Supported = 1;
                    objVDMData.USB_Lanes_Supported = 0;
       
                    objVDMData.Optically_Isolated_Active_Cable = 0;
                    objVDMData.USB4_Asymmetric_Mode = 0;
                    objVDMData.USB_Gen = 1;
                    this.ObjValHelp.ValidateCableDiscoverIDRespActiveVDO2(valTestResult, sop1AckMsg, objVDMData, true, SOP_TYPE.SOP1);
                    // Moves the shared start index to this matched sequence, so the SOP Discover
                    // Identity search that follows starts there.
                    objCurrentIterationDetail.iStAmsList = iStAmsListAmsObj.AmsIndex;// At last we will update iStAmsList index with elected index value.
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return iStAmsListAmsObj;
        }

        /// <summary>
        /// Validate all Responder(Response to Disc SVID)Message Sequences
        /// </summary>
        /// <param name="valDiscSVIDSOP1"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <returns></returns>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Returns true whenever the SOP1 Discover SVIDs sequence is found. The DP SVID check
            // only adds a pass description or a Fail verdict.
            bool retVal = false;
            try
            {
                AtomicMessageSequence iSPAmsListAmsObj = null;
                PDMessage sop1AckMsg = null;  // L-PD_VDM_040_VDM  B1.2 PD_TOC
                retVal = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscvSVIDSOP1, VDM_CMD.DscSVIDs, VDM_CMD_Type.INITIATOR, ref sop1AckMsg, ref iSPAmsListAmsObj, false, SOP_TYPE.SOP1);
                if (retVal && sop1AckMsg != null)
                {
                    bool bDPSVIDPresent = ObjValHelp.Is_DP_SVID_Available(sop1AckMsg);
                    if (bDPSVIDPresent)
                    {
                        // On success, the description cites DP_SID as SVID1 and 0 as SVID2, and it
                        // formats the message object itself into the text; no Pass verdict is set
                        // here.
                        valDiscSVIDSOP1.UpdateTestDesc(string.Format("[{0}] {1} message SVID1 {2} and SVID2 {3} at protocol index {4}", TestResult.Pass.DeclaredName(), sop1AckMsg, PDSpecLimits.DP_SID, 0, sop1AckMsg.ActualGlobalIndex));
                    }
                    else
                    {
                        valDiscSVIDSOP1.UpdateTestResult(TestResult.Fail);
                        valDiscSVIDSOP1.UpdateTestDesc(string.Format("[{0}] {1} failed to set the DP_SVID (0xFF01) in {2} ACK PD Message.{3}{4}", TestResult.Fail.DeclaredName(), OriginType.UUT.DeclaredName(), VDM_CMD.DscSVIDs.DeclaredName(), UsbPDHelper.PacketDesc, sop1AckMsg?.ActualGlobalIndex));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Validate for response to Discover Mode REQ  in format  REQ >ACK(2.0)/nboth > Explicit PD (3.0) > REQ > ACK(2.0)/nak
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="SOP1DisplayPortDiscoverModeResponsePdMsg"></param>
        /// <returns></returns>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref PDMessage SOP1DisplayPortDiscoverModeResponsePdMsg, out int ActiveCompTBT)
        {
            // Finds the SOP1 Discover Mode response, compares its DP mode fields with fixed
            // values, and returns the active component value. Expected values: DP signalling 1,
            // pin assignment mask 0b010000 on both sides, cable support 0, active component 0,
            // DPAM version 0.
            bool retVal = false;
            ActiveCompTBT = 0;
            try
            {
                AtomicMessageSequence iStAmsListAmsObj = null;
                PDMessage sop1RespMsg = null;  // L-PD_VDM_044_VDM S6.3.1 PD (TOC)
                retVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscoverModeSOP1, VDM_CMD.Discover_Mode, VDM_CMD_Type.INITIATOR, ref sop1RespMsg, ref iStAmsListAmsObj, false, SOP_TYPE.SOP1);
                if (retVal)
                {
                    VDMFieldsDataModel objVDMData = new VDMFieldsDataModel();
                    objVDMData.DpSignal = new List<int>() { 1 };
                    objVDMData.DfpdPinAssignment = new List<int>() { 0b010000 };//010000
                    objVDMData.UfpdPinAssignment = new List<int>() { 0b010000 };
                    objVDMData.CableSupport = new List<int>() { 0 };
                    objVDMData.ActiveComponent = new List<int>() { 0 };
                    objVDMData.DpamVersion = new List<int>() { 0 };
                    objVDMData.isDiscMode = true;
                    this.ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, sop1RespMsg, objVDMData);
                    // Reads from the PDO at index 1. If the response or the element is missing,
                    // the exception is logged and the method still returns the true retVal set
                    // above, with ActiveCompTBT left at 0 and the ref argument unchanged.
                    ActiveCompTBT = (int)sop1RespMsg.PdoList[1].GetPDOElement(PDOEnum.TBTActCom_TBT3CompPlugOptCab).DecValue;
                    SOP1DisplayPortDiscoverModeResponsePdMsg = sop1RespMsg;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the expected SOP Discover Mode capabilities (port capability 3, DP signalling 1,
        /// receptacle indication 0, USB2 signalling 0, pin mask 0b010000 on both sides, DPAM
        /// version 0) and leaves both the search and the comparison to the helper. The matched
        /// sequence from the out parameter is not kept.
        /// </summary>
        private bool ValidateDiscoverMode_SOP(PDTestResult valDiscModeSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool retVal = false;
            try
            {
                VDMFieldsDataModel objVDMData = new VDMFieldsDataModel();
                objVDMData.PortCapability = new List<int>() { 3 };
                objVDMData.DpSignal = new List<int>() { 1 };
                objVDMData.RecepIndication = new List<int>() { 0 };
                objVDMData.USB2_Signaling = new List<int>() { 0 };
                objVDMData.DfpdPinAssignment = new List<int>() { 0b010000 };
                objVDMData.UfpdPinAssignment = new List<int>() { 0b010000 };
                objVDMData.DpamVersion = new List<int>() { 0 };
                objVDMData.isDiscMode = true;
                retVal = this.ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurrence, objCurrentIterationDetail, out AtomicMessageSequence iSPAmsListAmsObj, objVDMData);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Checks the SOP1 Enter Mode exchange. When i is 1 it then checks SOP2 Enter Mode and
        /// returns that second result, so for that mode both exchanges must pass.
        /// </summary>
        private bool Validate_UUT_EnterMode_Resp_SOP1_SOP2(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref AtomicMessageSequence enterModeAmsSeq, int i)
        {
            bool retVal = false;
            try
            {
                PDMessage ender_mode_res_msg = null;   // L-PD_VDM_046_VDM Section 6.4.4.3.3.2 PD(TOC)
                AtomicMessageSequence iSPAmsListAmsObj = null;
                retVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DPEnterModeSOP1, VDM_CMD.EnterMode, VDM_CMD_Type.INITIATOR, ref ender_mode_res_msg, ref iSPAmsListAmsObj, false, SOP_TYPE.SOP1);
                // Both searches use the same iStAmsList and iSPAmsList, since nothing here moves
                // the start index between them.
                if (retVal && i == 1)
                {
                    PDMessage ender_mode_sop2_res_msg = null;   // L-PD_VDM_046_VDM Section 6.4.4.3.3.2 PD(TOC)
                    AtomicMessageSequence iSPAmsListAmsObj1 = null;
                    retVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DPEnterModeSOP1, VDM_CMD.EnterMode, VDM_CMD_Type.INITIATOR, ref ender_mode_sop2_res_msg, ref iSPAmsListAmsObj1, false, SOP_TYPE.SOP2);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Runs up to three DP Configure checks into one result: SOP1, then SOP2 when i is 1, then
        /// SOP checked against the DP Status response sequence. Verdicts appear only in
        /// valTestResult.
        /// </summary>
        private void Validate_DPConfigure_SOP_SOP1_SOP2(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsDPStatus, int ActiveCompTBT, int i)
        {
            try
            {
                // Expected cable-side values: configure 2, DP signalling 1, pin mask 0b010000,
                // reserved 0. The cable calls pass null as the reference sequence.
                VDMFieldsDataModel objVDMData = new VDMFieldsDataModel();
                objVDMData.SelectConfigure = new List<int>() { 2 };
                objVDMData.DpSignal = new List<int>() { 1 };
                objVDMData.UfpdPinAssignment = new List<int>() { 0b010000 };
                objVDMData.Reserved = 0;
                objVDMData.isDPConfig = true;
                this.ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMData, null, SOP_TYPE.SOP1);

                if (i == 1)
                {
                    // Refer PD 3.0 VDM Errata E1.0_070  E1.0_040 E1.0_060
                    this.ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMData, null, SOP_TYPE.SOP2);
                }

                // A fresh object is used for the SOP check so the cable expectations do not carry
                // over. ActiveComponent accepts three values, the last one read from the SOP1
                // Discover Mode response, or 0 if it was not read.
                objVDMData = new VDMFieldsDataModel();
                objVDMData.SelectConfigure = new List<int>() { 2 };
                objVDMData.DpSignal = new List<int>() { 1 };
                objVDMData.UfpdPinAssignment = new List<int>() { 0b010000 };
                objVDMData.CableSupport = new List<int>() { 0 };
                objVDMData.ActiveComponent = new List<int>() { 0, 1, ActiveCompTBT };//2 for active cable and 1 for not support and 0 for Passive cable
                objVDMData.DpamVersion = new List<int>() { 0 };
                objVDMData.isDPConfig = true;

                // Unlike the cable calls, this call passes amsDPStatus as the reference and leaves
                // out the SOP type argument.
                this.ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMData, amsDPStatus);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
