/*
 * Checks a captured USB PD trace for DisplayPort Alt Mode entry by a DFP unit under test through a
 * cable that answers on SOP1 and SOP2. PreConfigure reads VIF fields and marks the case not
 * applicable unless the unit is a DFP or Both, cable-mode capable and declares DPAM2. Validate
 * loops over each supported PD mode, bounds the message and AMS lists by start/stop indexes, and
 * runs a fixed chain of checks from VBUS timing through Discover Identity, SVIDs, Modes, Enter
 * Mode, DP Status and DP Configuration. A shared CurrentIterationDetails carries the windows, and
 * some steps move its AMS start forward.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Windows;
using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Adds only the applicability gate and the expected field values for this cable scenario;
    /// trace access goes through ObjValHelp, ObjTstrUtil and ObjTestResults.
    /// </summary>
    class TC_10_3_26_DPAM2_0_Entry_with_USB_C_to_USB_C_DP2_0_Active_Retimer_cable : DPAltModeTestCases
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objConfigHelper"></param>
        /// <param name="objValHelper"></param>
        /// <param name="objCommonConfi"></param>
        public TC_10_3_26_DPAM2_0_Entry_with_USB_C_to_USB_C_DP2_0_Active_Retimer_cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
               PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }
        #endregion

        #region Functions
        #region Preconfigure
        /// <summary>
        /// PreConfigure
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Stays false in every not-applicable branch and on an exception, so the case proceeds
            // only when base.PreConfigure succeeds.
            bool bRetVal = false;

            try
            {
                DP_Alt_Mode_Device_Type objUUT_DP_Alt_Mode_Device_Type;
                SOP_DP_Capability objSOPDPCapability;
                DPAM_Version objUUT_DPAMVersion;
                // Reads three VIF declarations in one call; the nested checks below test device
                // type, then cable-mode capability, then DPAM version, and only the first mismatch
                // is reported.
                ObjValHelp.GetApplicableVIFFields(out objUUT_DP_Alt_Mode_Device_Type, out objSOPDPCapability, out objUUT_DPAMVersion);

                // Both is accepted alongside DFP, so a dual-role declaration still runs this
                // scenario.
                if (objUUT_DP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.DFP || objUUT_DP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both)
                {
                    // Only the two cable-mode capability values qualify; any other declared value
                    // falls to the not-applicable branch below.
                    if (objSOPDPCapability == SOP_DP_Capability.SOP_DP_CapablePort_CableMode || objSOPDPCapability == SOP_DP_Capability.SOP_DP_CapablePort_CableMode_AP_Mode)
                    {
                        if (objUUT_DPAMVersion == DPAM_Version.DPAM2)
                        {
                            // Base preconfiguration runs only after all three gates pass, and its
                            // return becomes this method's result.
                            bRetVal = base.PreConfigure();
                        }
                        else
                        {
                            // Marks the case NA and records the declared version name, while the
                            // method still returns false.
                            ObjTestResults.UpdateTestResult(TestResult.NA);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", objUUT_DPAMVersion.DeclaredName()));
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NA);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", objSOPDPCapability.DeclaredName()));
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", objUUT_DP_Alt_Mode_Device_Type.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, leaving bRetVal false so a failed VIF read
                // counts as a failed preconfigure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }

        #endregion

        #region Configure
        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRetVal = false;

            try
            {
                // No scenario-specific setup; the base result is returned unchanged, and an
                // exception yields false.
                bRetVal = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validation 
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Top-level result named after the runtime class; each PD mode iteration adds one
            // child to it.
            PDTestResult sppTestResult = new PDTestResult(this.GetType().Name);

            try
            {
                // The base validation runs first and its return value is not used; only the checks
                // below feed sppTestResult.
                base.Validate();

                // The loop uses only this dictionary's count and passes the loop counter to the
                // index lookups, so with three entries the body runs for occurrences 0, 1 and 2.
                Dictionary<int, PDModeDetails> dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int iOccurance = 0; iOccurance < dictPDModeIndex.Count; iOccurance++)
                {
                    PDTestResult valpdModeSp = new PDTestResult("PD3 Mode");
                    // Both lists are re-read from the port A streamer on every iteration; the
                    // start/stop indexes found below pick out the part that belongs to this
                    // occurrence.
                    List<NorveVo.AMS_validation.AtomicMessageSequence> totalAms_PortA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Twelve child results are created up front so each one appears in the report
                    // even when an earlier check fails and the later ones never run.
                    PDTestResult tVBUSOnVal = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult discIdSop1Val = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    PDTestResult initialPDCVal = new PDTestResult("Explicit PD Contract check");
                    PDTestResult discIdSop1RespVal = new PDTestResult(string.Format("{0} {1} Header and Active Cable VDO1 and VDO2 check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    PDTestResult discIdSopRespVal = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    PDTestResult discSvidSop1RespVal = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName()));
                    PDTestResult discModeSop1RespVal = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Modes.DeclaredName()));
                    PDTestResult discSvidSopRespVal = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName()));
                    PDTestResult discModeSopRespVal = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Modes.DeclaredName()));
                    PDTestResult enterModeVal = new PDTestResult(string.Format("{0} check", VDM_CMD.Enter_Mode.DeclaredName()));
                    PDTestResult dpStatTestResult = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DisplayPort_Status.DeclaredName()));
                    PDTestResult dpConfTestResult = new PDTestResult(string.Format("{0} check", VDM_CMD.DisplayPort_Configuration.DeclaredName()));

                    // -1 marks the AMS window as not yet found; GetAMSStSpInd fills both through
                    // out parameters.
                    int iSPAmsList = -1;
                    int iStAmsList = -1;

                    // Stays 0 throughout and is passed as the occurrence argument, matching the
                    // explicit 0 that ValidateDiscoverModeSOP1 and the Enter Mode check use for
                    // their first search.
                    int iVdmCount = 0;

                    // Resolves the start and stop positions in the AMS list for this occurrence;
                    // AMS-based checks search only between them.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iOccurance, out iStAmsList, out iSPAmsList, totalAms_PortA);

                    int iStSearchInd, iSpSearchInd;

                    // Resolves a separate window over the raw message list, used by the timing
                    // check and the SOP1 Discover Identity sequence check.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iOccurance, out iStSearchInd, out iSpSearchInd, totalMsgList);

                    // The tVBUSOn and tFirstSourceCap check gates everything else; if it fails the
                    // other eleven results stay untouched but are still added below.
                    bool bRetVal = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(tVBUSOnVal, totalMsgList, iStSearchInd, iSpSearchInd);

                    if (bRetVal)
                    {
                        // Its return value is ignored, so a failing SOP1 Discover Identity
                        // sequence check is recorded but does not stop the chain.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(discIdSop1Val, totalMsgList, iStAmsList, iSPAmsList, iVdmCount, iStSearchInd, iSpSearchInd);

                        // Bundles both windows into one mutable object shared by the helpers; a
                        // helper that writes iStAmsList moves the AMS search start for every later
                        // step.
                        CurrentIterationDetails currentIterationDetail = new CurrentIterationDetails(totalMsgList, iStSearchInd, iSpSearchInd, totalAms_PortA, iStAmsList, iSPAmsList);
                        AtomicMessageSequence discIdRespAms;
                        // The explicit contract check gates the Discover Identity responder
                        // checks; discIdRespAms is received but not used further here.
                        bRetVal = ObjValHelp.Initial_UUT_PDC_Check(initialPDCVal, iVdmCount, currentIterationDetail.iStAmsList, currentIterationDetail.iSPAmsList, out discIdRespAms);
                        // Validate_SOP1_DiscID_Resp_Fields runs first and may move iStAmsList onto
                        // the SOP1 Discover Identity AMS, so the SOP search that follows starts
                        // there; its returned AMS is discarded and it does not gate the chain.
                        if (bRetVal)
                        {
                            /// Validate SOP1 Disc_ID Responder fields
                            Validate_SOP1_DiscID_Resp_Fields(discIdSop1RespVal, totalMsgList, iVdmCount, currentIterationDetail);

                            /// Validate SOP Disc_ID Responder fields
                            bRetVal = Validate_UUT_DiscID_Resp_SOP(discIdSopRespVal, iVdmCount, currentIterationDetail);

                            // From here each check runs only if the previous one returned true:
                            // SOP1 SVIDs, SOP1 Modes, SOP SVIDs, SOP Modes, Enter Mode, DP Status,
                            // then DP Configuration.
                            if (bRetVal)
                            {
                                /// Validate SOP1 Disc_Svid Responder fields
                                bRetVal = Validate_UUT_DiscSVID_Resp_SOP1(discSvidSop1RespVal, iVdmCount, currentIterationDetail);

                                if (bRetVal)
                                {
                                    ///// Validate SOP1 Disc_Mode Responder fields
                                    bRetVal = ValidateDiscoverModeSOP1(discModeSop1RespVal, currentIterationDetail);

                                    if (bRetVal)
                                    {
                                        /// Validate SOP Disc_Svid Responder fields
                                        bRetVal = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(discSvidSopRespVal, iVdmCount, currentIterationDetail);

                                        if (bRetVal)
                                        {
                                            ///// Validate SOP Disc_Mode Responder fields
                                            bRetVal = ValidateDiscoverMode(discModeSopRespVal, iVdmCount, currentIterationDetail);

                                            if (bRetVal)
                                            {
                                                /// Validate SOP,SOP1,SOP2 Enter Mode Responder fields
                                                AtomicMessageSequence dpModePortPartAms = new AtomicMessageSequence();
                                                // dpModePortPartAms is replaced through ref by the
                                                // SOP Enter Mode sequence and then passed to
                                                // Validate_DP_Status.
                                                bRetVal = Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(enterModeVal, currentIterationDetail, ref dpModePortPartAms);

                                                if (bRetVal)
                                                {
                                                    /// Validate SOP DP Status Responder fields
                                                    AtomicMessageSequence amsDPStatus;
                                                    // amsDPStatus, the DP Status AMS found here, is the
                                                    // only link from this step to the SOP DP
                                                    // Configuration check.
                                                    bRetVal = ObjValHelp.Validate_DP_Status(dpStatTestResult, iVdmCount, currentIterationDetail, dpModePortPartAms, out amsDPStatus);

                                                    // DP Configuration is the last step and its outcome
                                                    // is not reflected in bRetVal.
                                                    if (bRetVal)
                                                    {

                                                        /// Validate DP_Configuration fields
                                                        Validate_DPConfigure_SOP_SOP1_SOP2(dpConfTestResult, currentIterationDetail, amsDPStatus);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // All twelve children are attached whether or not they ran, so an iteration
                    // cut short still reports every check.
                    ObjValHelp.AddTestResult(valpdModeSp, tVBUSOnVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discIdSop1Val);
                    ObjValHelp.AddTestResult(valpdModeSp, initialPDCVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discIdSop1RespVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discIdSopRespVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discSvidSop1RespVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discModeSop1RespVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discSvidSopRespVal);
                    ObjValHelp.AddTestResult(valpdModeSp, discModeSopRespVal);
                    ObjValHelp.AddTestResult(valpdModeSp, enterModeVal);
                    ObjValHelp.AddTestResult(valpdModeSp, dpStatTestResult);
                    ObjValHelp.AddTestResult(valpdModeSp, dpConfTestResult);

                    // One child is added per iteration; an exception aborts the loop, and the
                    // iteration in progress is then not added.
                    sppTestResult.AddTest(valpdModeSp);
                }
            }
            catch (Exception ex)
            {
                // Logs and swallows the exception, returning whatever results were accumulated so
                // far.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return sppTestResult;
        }

        /// <summary>
        /// Validate_UUT_DiscID_Resp_SOP
        /// Validate Discover Identity Response of SOP
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurance,
             CurrentIterationDetails objCurentIterationDetail)
        {
            // Returns true only when the SOP Discover Identity ACK sequence is found; the field
            // checks that follow record into valTestResult without changing the return value.
            bool bRetVal = false;

            try
            {
                /// Validate Discover ID response from responder for SOP
                PDMessage pDMessage = null;
                AtomicMessageSequence amsOut = null;

                // Searches the AMS window for the SOP Discover Identity responder ACK; on success
                // pDMessage holds the response and amsOut the matched sequence.
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList,
                    objCurentIterationDetail.iSPAmsList, AMSName.Discover_Identity, VDM_CMD.Discover_Identity, VDM_CMD_Type.ResponderACK, ref pDMessage, ref amsOut);

                // The header expectations below take usb_VID from PDSpecLimits.DP_GRLVID instead
                // of from the VIF, and expect productype_UFP 2 and connectorType 2 for the SOP
                // responder.
                if (bRetVal)
                {
                    ///update the expected parameters list as per responder type                    
                    VDMFieldsDataModel VDMData = new VDMFieldsDataModel
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 1,
                        productype_UFP = 2,
                        ModalOpp = 1,
                        productype_DFP = 0,
                        connectorType = 2,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID
                    };
                    VDMData.isDiscID = true;
                    // SOP_TYPE.SOP tells the shared header check which packet type it is
                    // comparing; the SOP1 check later calls the same helper with different values.
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, pDMessage, VDMData, true, SOP_TYPE.SOP);

                    // The model is rebuilt, not reused, so no header expectation carries into the
                    // UFP VDO comparison.
                    VDMData = new VDMFieldsDataModel
                    {
                        UFPVDOVersion = 3,
                        Reserved = 0,
                        Device_Capability_UFP_VDO = 5,
                        connectorType = 0,
                        VCONNPower = 0,
                        VCONNRequired = 0,
                        VBUSRequired = 0,
                        AlternateModes = 2,//In this Alt-Mode cases, UFP Device capability 
                        //shall be declared independent of the adapter plugged-in status
                        USB_HighSpeed = new List<int> { 2 },
                    };
                    VDMData.isDiscID = true;

                    // Finds the UFP VDO by its description instead of a fixed position; -1 means
                    // the response carries none.
                    int iUFPVDOInd = -1;
                    for (int iPdoInd = 0; iPdoInd < pDMessage.PdoList.Count; iPdoInd++)
                    {
                        // Keeps the text before the first colon, so a description such as "UFP
                        // VDO: ..." compares equal to "UFP VDO"; a description without a colon is
                        // compared whole.
                        string strPdoDesc = pDMessage.PdoList[iPdoInd].PdoDesc.ToString().Split(':')[0];
                        if (strPdoDesc == "UFP VDO")
                        {
                            iUFPVDOInd = iPdoInd;
                            break;
                        }
                    }

                    // Without a UFP VDO the field check is skipped and no failure is recorded for
                    // its absence here.
                    if (iUFPVDOInd > -1)
                    {
                        /// Validate UFP VDO fields
                        ObjValHelp.Validate_UFP_VDO(valTestResult, pDMessage, VDMData, true, iUFPVDOInd);
                    }
                    // Moves the shared AMS start onto the SOP Discover Identity sequence, even
                    // when no UFP VDO was found, so the SVID and Mode searches begin from it.
                    objCurentIterationDetail.iStAmsList = amsOut.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                // Logs only; an exception after a successful search still returns true.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// ValidateDiscoverMode
        /// </summary>
        /// <param name="valDiscModeSOP"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        private bool ValidateDiscoverMode(PDTestResult valDiscModeSOP, int iOccurance,
                CurrentIterationDetails objCurentIterationDetail)
        {
            // Builds the expected SOP Discover Modes fields and delegates both search and
            // comparison; the AMS returned in discModeSop is discarded, so this step does not move
            // the shared AMS start here.
            bool bRetVal = false;
            try
            {
                // SOP responder expectations: DFP pin assignment 0 and UFP pin assignment 28,
                // compared with the SOP1 expectation of 12 and 12 further down.
                VDMFieldsDataModel VDMData = new VDMFieldsDataModel
                {
                    PortCapability = new List<int> { 1 },
                    DpSignal = new List<int> { 1 },
                    RecepIndication = new List<int> { 1 },
                    USB2_Signaling = new List<int> { 1 },
                    DfpdPinAssignment = new List<int> { 0 },
                    UfpdPinAssignment = new List<int> { 28 },
                    DpamVersion = new List<int> { 0 }
                };
                VDMData.isDiscMode = true;
                AtomicMessageSequence discModeSop;
                // iOccurance here is the caller's iVdmCount, which is always 0 in Validate.
                bRetVal = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out discModeSop, VDMData);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Validate_SOP1_DiscID_Resp_Fields
        /// Validate Discover Identity Response of SOP1
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        private AtomicMessageSequence Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance,
              CurrentIterationDetails objCurentIterationDetail)
        {
            /// Validate Discover ID response from responder SOP1              
            PDMessage pDMessage = null;
            // Returned to the caller as the matched SOP1 Discover Identity AMS, or null if the
            // search leaves it unset; Validate does not use the return.
            AtomicMessageSequence amsOut = null;

            try
            {
                // The trailing false and SOP_TYPE.SOP1 switch the shared sequence search to SOP1
                // packets; iStAmsList is still the window start at this point.
                if (ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList,
                    objCurentIterationDetail.iSPAmsList, AMSName.Discover_Identity, VDM_CMD.Discover_Identity, VDM_CMD_Type.ResponderACK, ref pDMessage, ref amsOut, false, SOP_TYPE.SOP1))
                {
                    ///update the expected parameters list as per responder type
                    if (pDMessage != null)
                    {
                        ///Validate the received VDM message
                        int vdmMsgsgInd = amsOut.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Takes from the full list the message at the index recorded by the first
                        // element of the matched AMS, and pairs it with pDMessage for the VDM
                        // receiver-response check.
                        PDMessage responderMsg = totalMsgList[vdmMsgsgInd];
                        ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, responderMsg, pDMessage);

                        // Pass is recorded before the header and VDO comparisons, which receive
                        // the same valTestResult afterwards.
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        valTestResult.UpdateTestDesc(
                            string.Format("[{0}]{1} responded for {2}", TestResult.Pass.DeclaredName(), OriginType.AMS.DeclaredName(), SOP_TYPE.SOP1.DeclaredName())
                            + string.Format("{0} message with {1}..{2}{3}", VDM_CMD.Discover_Identity.DeclaredName(), pDMessage.vdmCmdType.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, pDMessage.ActualGlobalIndex));


                        // Expected SOP1 ID header: productype_UFP 4 and connectorType 0, against 2
                        // and 2 in the SOP check, with the same VID source.
                        VDMFieldsDataModel VDMData = new VDMFieldsDataModel
                        {
                            Data_cable_host = 0,
                            Data_Cab_Usb_Dev = 0,
                            productype_UFP = 4,
                            ModalOpp = 1,
                            SOP1Reserved = 0,
                            connectorType = 0,
                            Reserved = 0,
                            usb_VID = PDSpecLimits.DP_GRLVID
                        };
                        VDMData.isDiscID = true;
                        ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, pDMessage, VDMData, true, SOP_TYPE.SOP1);

                        // Expected cable VDO1 values, also flagged isActiveVDO1;
                        // SOP2_Controller_Present 1 lines up with the SOP2 Enter Mode and DP
                        // Configuration checks later in this class.
                        VDMData = new VDMFieldsDataModel
                        {
                            HWVersion = 1,
                            FWVersion = 1,
                            VDOVersion = 3,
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
                        };
                        VDMData.isDiscID = true;
                        VDMData.isActiveVDO1 = true;
                        ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, pDMessage, VDMData, true, SOP_TYPE.SOP1);

                        // A fresh model holding only VDO2 fields; unlike the two models before it,
                        // this one is not flagged isDiscID.
                        VDMData = new VDMFieldsDataModel
                        {
                            Maximum_Operating_Temperature = new List<int> { 85 },
                            Shutdown_Temperature = new List<int> { 105 },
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
                            ListOfReserved = new List<int> { 0, 0 }
                        };
                        ObjValHelp.ValidateCableDiscoverIDRespActiveVDO2(valTestResult, pDMessage, VDMData, true, SOP_TYPE.SOP1);
                        // Runs only when pDMessage was non-null; advances the shared AMS start to
                        // the SOP1 Discover Identity sequence so the SOP search called next begins
                        // there.
                        objCurentIterationDetail.iStAmsList = amsOut.AmsIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here leaves the remaining VDO checks unrun, and the method returns
                // whatever amsOut holds.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return amsOut;
        }

        /// <summary>
        /// Validate_UUT_DiscSVID_Resp_SOP1
        /// </summary>
        /// <param name="valDiscSVIDSOP1"></param>
        /// <param name="iOccurance"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurance,
                CurrentIterationDetails objCurentIterationDetail)
        {

            // Returns only the search result; the SVID content check below records into
            // valDiscSVIDSOP1 but does not change bRetVal.
            bool bRetVal = false;

            try
            {
                ///Validate Receive SOP1 Disc SVID response
                AtomicMessageSequence amsOut = null;

                PDMessage pDMessage = null;
                // amsOut stays local, so this step does not move the shared AMS start before the
                // SOP1 mode search.
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, objCurentIterationDetail.msgList,
                       iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                       AMSName.Discover_Svids, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ResponderACK, ref pDMessage, ref amsOut
                    , false, SOP_TYPE.SOP1);

                if (bRetVal)
                {
                    // The return value of this SVID list check is not used, so it cannot fail the
                    // chain.
                    ObjValHelp.Is_TBTSVID_DP_SVID_Available(pDMessage, valDiscSVIDSOP1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// ValidateDiscoverModeSOP1 
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <returns></returns>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail)
        {

            // Handles a cable that may answer Discover Modes twice on SOP1: when the first
            // response's SVID_0 equals PDSpecLimits.DP_TBTSVID, that response is checked against
            // TBT mode values and a second response, searched as occurrence 1, is used for the DP
            // fields; otherwise the first response itself is checked as the DP one.
            bool bRetVal = false;
            try
            {
                // Overwritten by the out parameter of TryGetPayloadMsgElement below, which is why
                // it is null-checked before use.
                PDOElement discSvidPdoElm = new PDOElement();
                AtomicMessageSequence amsOut = null;
                // The first search uses occurrence 0 from the shared AMS start; its result decides
                // whether any SOP1 mode check runs.
                PDMessage pDMessage = null;


                /// Validate Discover Mode response from responder SOP1
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList,
                    0, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                    AMSName.Discover_Modes, VDM_CMD.Discover_Modes, VDM_CMD_Type.ResponderACK, ref pDMessage, ref amsOut,
                    false, SOP_TYPE.SOP1);
                if (bRetVal)
                {
                    // The SVID is read from the message that the first AMS element points to in
                    // the port A streamer's full list, not from pDMessage.
                    int iSvidPDOInd = amsOut.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msgSop1 = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(iSvidPDOInd);

                    // The boolean result is not examined; only discSvidPdoElm is.
                    UsbPDHelper.TryGetPayloadMsgElement(msgSop1.PdoList, PDOEnum.SVID_0, out discSvidPdoElm);
                    if (discSvidPdoElm != null && discSvidPdoElm.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        VDMFieldsDataModel VDMData = new VDMFieldsDataModel
                        {
                            Active_Passive = new List<int> { 1 },
                            ActiveCablePlugLinkTraining = new List<int> { 1 },
                            Retimer = new List<int> { 1 },
                            Cable_Type = new List<int> { 0 },
                            TBT_Rounded_Support = new List<int> { 1 },
                            CableSpeed = new List<int> { 3 },
                            TBTAlternateMode = new List<int> { 1 },
                            ListOfReserved = new List<int> { 0, 0 }
                        };
                        VDMData.isDiscMode = true;

                        ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, pDMessage, VDMData, true, SOP_TYPE.SOP1);
                    }

                    // Same condition as above: the second search starts at the first match's
                    // AmsIndex with occurrence 1 and overwrites pDMessage, amsOut and bRetVal, so
                    // a missing second response fails this step.
                    if (discSvidPdoElm != null && discSvidPdoElm.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        /// Validate Discover Mode response from responder SOP1
                        bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList,
                            1, amsOut.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                            AMSName.Discover_Modes, VDM_CMD.Discover_Modes, VDM_CMD_Type.ResponderACK, ref pDMessage, ref amsOut,
                            false, SOP_TYPE.SOP1);
                    }

                    // pDMessage is the first response for a non-TBT SVID_0 or the second one in
                    // the TBT case; a null message skips the DP field check and bRetVal stays as
                    // set.
                    if (bRetVal && pDMessage != null)
                    {
                        // Expected SOP1 DP mode fields: DFP and UFP pin assignments both 12,
                        // unlike the SOP expectation of 0 and 28.
                        VDMFieldsDataModel VDMData = new VDMFieldsDataModel
                        {
                            DpSignal = new List<int> { 1 },
                            DfpdPinAssignment = new List<int> { 12 },
                            UfpdPinAssignment = new List<int> { 12 },
                            CableSupport = new List<int> { 0 },
                            ActiveComponent = new List<int> { 0 },
                            DpamVersion = new List<int> { 0 }
                        };
                        VDMData.isDiscMode = true;

                        /// Validate Discover Mode Configuration and Response PDOs.
                        ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, pDMessage, VDMData, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="enterModeAmsSeq"></param>
        /// <returns></returns>
        private bool Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail,
                    ref AtomicMessageSequence enterModeAmsSeq)
        {
            // Returns only the SOP result; the SOP1 and SOP2 searches add to valTestResult but
            // their return values are discarded.
            bool bRetVal = false;
            try
            {
                /// Validate Receive Sop Enter Mode response
                PDMessage pDMessage = null;
                // Each of the three searches gets occurrence 0 and the same start and stop indexes
                // by value, so their order does not change what each one finds.
                AtomicMessageSequence enterModeSop2Ams = null;

                /// SOP1
                ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, 0,
                    objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                    AMSName.Enter_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.ResponderACK, ref pDMessage, ref enterModeSop2Ams, false, SOP_TYPE.SOP1);

                PDMessage pDMessage_SOPInd = null;
                AtomicMessageSequence enterModeAms_SOPInd = null;
                ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, 0,
                    objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                    AMSName.Enter_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.ResponderACK, ref pDMessage_SOPInd, ref enterModeAms_SOPInd, false, SOP_TYPE.SOP2);

                PDMessage pDMessage_SOPDbg = null;
                // The SOP Enter Mode AMS is written through ref into enterModeAmsSeq, which the
                // caller passes on to the DP Status check.
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, 0,
                    objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                    AMSName.Enter_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.ResponderACK, ref pDMessage_SOPDbg, ref enterModeAmsSeq, false, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                // If the SOP1 or SOP2 search throws, the SOP search is skipped and false is
                // returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Validate_DPConfigure_SOP_SOP1_SOP2
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="amsDPStatus"></param>
        private void Validate_DPConfigure_SOP_SOP1_SOP2(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail,
                AtomicMessageSequence amsDPStatus)
        {
            // SOP1 and SOP2 are checked against one shared model with no DP Status AMS, then SOP
            // against a larger model tied to amsDPStatus; none of the three outcomes is returned.
            try
            {
                /// Validate Receive SOP1 DP_configure response 
                VDMFieldsDataModel VDMData = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    UfpdPinAssignment = new List<int> { 4 },
                    Reserved = 0
                };
                VDMData.isDPConfig = true;
                // Passes a null AMS, unlike the SOP call below that passes amsDPStatus.
                ObjValHelp.ValidateDpConfiguration(valTestResult, 0, objCurentIterationDetail, VDMData, null, SOP_TYPE.SOP1);


                /// Validate Receive SOP2 DP_configure response 
                ObjValHelp.ValidateDpConfiguration(valTestResult, 0, objCurentIterationDetail, VDMData, null, SOP_TYPE.SOP2);


                /// Validate Receive SOP DP_configure response 
                VDMData = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 1 },
                    UfpdPinAssignment = new List<int> { 4 },
                    CableSupport = new List<int> { 0 },
                    ActiveComponent = new List<int> { 0 },
                    DpamVersion = new List<int> { 0 }
                };
                // The SOP model adds CableSupport, ActiveComponent and DpamVersion, each 0, to the
                // SOP1 and SOP2 expectations.
                VDMData.isDPConfig = true;
                ObjValHelp.ValidateDpConfiguration(valTestResult, 0, objCurentIterationDetail, VDMData, amsDPStatus, SOP_TYPE.SOP);

            }
            catch (Exception ex)
            {
                // An exception in any of the three calls skips the rest and is only logged;
                // nothing reports back to Validate.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #endregion
    }
}
