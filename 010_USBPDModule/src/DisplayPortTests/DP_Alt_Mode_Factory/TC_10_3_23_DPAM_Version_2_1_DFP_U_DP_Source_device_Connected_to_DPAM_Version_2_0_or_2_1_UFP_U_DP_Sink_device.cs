/*
 * Checks a captured USB PD trace for a DisplayPort Alt Mode exchange, after PreConfigure has
 * confirmed from the VIF that the case applies. PreConfigure requires a DFP_U or UFP_U device
 * type, SOP DP capability v2.0 or both, and DPAM version 2.1; otherwise it marks the result NA.
 * Validate handles each supported PD mode in turn and chains the stages: tVBUSOn/tFirstSourceCap,
 * discovery bring-up, Enter Mode, DisplayPort Status, then DisplayPort Configure. Each stage runs
 * only if the previous one passed. The stages share a CurrentIterationDetails whose iStAmsList
 * each successful stage moves forward, so the next search starts after it.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using NorveVo.AMS_validation;
using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;
using System.Linq;
using System.Windows;
using AppFrameWork;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// One test-case class; its helpers search the port A AMS list in order, each starting from the
    /// AMS index left by the step before it.
    /// </summary>
    internal class TC_10_3_23_DPAM_Version_2_1_DFP_U_DP_Source_device_Connected_to_DPAM_Version_2_0_or_2_1_UFP_U_DP_Sink_device : DPAltModeTestCases
    {

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TC_10_3_23_DPAM_Version_2_1_DFP_U_DP_Source_device_Connected_to_DPAM_Version_2_0_or_2_1_UFP_U_DP_Sink_device(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true only when all three VIF checks pass and base.PreConfigure succeeds. The
        /// first failing check sets NA plus a description naming the rejected value. An exception
        /// is logged and yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bStatus = false;
            try
            {
                DP_Alt_Mode_Device_Type objDP_Alt_Mode_Device_Type;
                SOP_DP_Capability objSopType;
                DPAM_Version objDPAM_Version;
                // The three out values come from the VIF and drive the nested applicability checks
                // below; any combination outside them ends in NA rather than failure.
                ObjValHelp.GetApplicableVIFFields(out objDP_Alt_Mode_Device_Type, out objSopType, out objDPAM_Version);

                if (objDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.DFP_U || objDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_U)
                {
                    if (objSopType == SOP_DP_Capability.SOP_DP_v2_0 || objSopType == SOP_DP_Capability.Both_V2_0_V2_1)
                    {
                        // Only DPAMv2_1 reaches base.PreConfigure. A VIF reporting any other DPAM
                        // version, even with a matching device type and capability, is marked NA.
                        if (objDPAM_Version == DPAM_Version.DPAMv2_1)
                        {
                            bStatus = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", objDPAM_Version.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", objSopType.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", objDP_Alt_Mode_Device_Type.DeclaredName()), -1, false);
                }

            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bStatus;
        }

        /// <summary>
        /// Adds nothing to the base configuration; it only turns a thrown exception into a logged
        /// false.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = false;
            try
            {
                bStatus = base.Configure();
            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bStatus;
        }

        /// <summary>
        /// Builds one top-level result named after the runtime type and adds one "PD3 Mode" child
        /// per supported PD mode. An exception part way through is logged, and the result returned
        /// holds only the modes finished before it.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult retPDResult = new PDTestResult(GetType().Name, ""); ;

            try
            {
                // The return value of base.Validate is discarded, so it does not gate the per-mode
                // checks below.
                base.Validate();

                // The loop uses positions 0..Count-1 as mode indexes for the helper lookups; it
                // never reads this dictionary's keys or values directly.
                Dictionary<int, PDModeDetails> dictSupportedPdMode = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int indexPDModes = 0; indexPDModes < dictSupportedPdMode.Count; indexPDModes++)
                {
                    PDTestResult objCompliance_Result_PartnerVendorMode = new PDTestResult("PD3 Mode", "");

                    // The same port A AMS and message lists are read on each pass. Each mode is
                    // bounded only by the index windows found below.
                    List<AtomicMessageSequence> amsSeqList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PDTestResult tVBUSOn_tFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    PDTestResult iDFP_Bringup_Procedure = new PDTestResult("10.1.2 Bring-up Procedure for DFP UUT", "");
                    PDTestResult DPStatusVdmCommand = new PDTestResult(string.Format("{0} check", VDM_CMD.DisplayPortStatus.DeclaredName()), "");
                    PDTestResult DPConfVdmCommand = new PDTestResult(string.Format("{0} check", VDM_CMD.DisplayPortConfigure.DeclaredName()), "");

                    //Starting index for Start Process
                    int iStAms = -1;
                    int iSPAms = -1;
                    int occurrence = 0;

                    ///To Find the index at which start process is started and ended
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(indexPDModes, out iStAms, out iSPAms, amsSeqList, false);
                    // iSTPD and iPD1Rcv bound the message-index window for this mode. The window
                    // is used both for the timing check and to build the iteration details.
                    int iSTPD;
                    int iPD1Rcv;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(indexPDModes, out iSTPD, out iPD1Rcv, totalMsgList, false); //Mode Entry Index

                    // This timing check gates everything after it. If it fails, the other three
                    // sub-results stay empty but are still added to the mode result below.
                    bool status1 = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(tVBUSOn_tFirstSourceCap, totalMsgList, iSTPD, iPD1Rcv); //To validate tVBUSOn and tFirstSourceCap

                    if (status1)
                    {
                        //Object Being Constructed For Each Iteration
                        CurrentIterationDetails objCurrIterDetail = new CurrentIterationDetails(totalMsgList, iSTPD, iPD1Rcv, amsSeqList, iStAms, iSPAms);

                        //10.1.2 Bring-up Procedure for DFP UUT
                        bool status2 = Validate_UUT_DFP_UUT_BU_10_1_2(iDFP_Bringup_Procedure, totalMsgList, occurrence, objCurrIterDetail);

                        // On success, bring-up has already moved iStAmsList to the Discover Modes
                        // sequence, so the Enter Mode search starts after discovery.
                        if (status2)
                        {
                            //Entry process
                            PDMessage enterModeMessage = null;
                            AtomicMessageSequence enterModeAmsSeq = null;
                            // Enter Mode findings go into the bring-up result, not a separate one.
                            // enterModeAmsSeq is captured so the status check can start its search
                            // from it.
                            bool status3 = ObjValHelp.Validate_Alt_Mode_Sequence(iDFP_Bringup_Procedure, totalMsgList, occurrence, objCurrIterDetail.iStAmsList, objCurrIterDetail.iSPAmsList, AMSName.DFP_U_BU_ATTENTION_Vdm_Enter_Dp_Mode, VDM_CMD.EnterMode, VDM_CMD_Type.INITIATOR, ref enterModeMessage, ref enterModeAmsSeq);

                            if (status3)
                            {
                                //Validate UUT DisplayPortStatus 
                                bool status4 = Validate_UUT_DPStatus(DPStatusVdmCommand, totalMsgList, occurrence, objCurrIterDetail, enterModeAmsSeq);

                                // Configure expectations depend only on the mode position. With
                                // two supported modes, mode 0 is checked against the DPAM 2.0
                                // field set (DpamVersion 0) and mode 1 against the 2.1 set
                                // (DpamVersion 1). The outcome of the configure check is not fed
                                // back here.
                                if (status4)
                                {
                                    //Send Displayport configuration
                                    if (indexPDModes == 0)
                                        Validate_DPConfigure_DPAM_2_0(DPConfVdmCommand, totalMsgList, occurrence, objCurrIterDetail);
                                    else
                                        Validate_DPConfigure_DPAM_2_1(DPConfVdmCommand, totalMsgList, occurrence, objCurrIterDetail);
                                }
                            }
                        }
                    }

                    //Adding results to PD Mode
                    ObjValHelp.AddTestResult(objCompliance_Result_PartnerVendorMode, tVBUSOn_tFirstSourceCap);
                    // All four sub-results are attached in a fixed order whether or not their
                    // stage ran, so every mode reports the same structure.
                    ObjValHelp.AddTestResult(objCompliance_Result_PartnerVendorMode, iDFP_Bringup_Procedure);
                    ObjValHelp.AddTestResult(objCompliance_Result_PartnerVendorMode, DPStatusVdmCommand);
                    ObjValHelp.AddTestResult(objCompliance_Result_PartnerVendorMode, DPConfVdmCommand);
                    retPDResult.AddTest(objCompliance_Result_PartnerVendorMode);
                }
            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return retPDResult;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Runs four chained searches, each starting at the AmsIndex of the sequence found before
        /// it: Discover Identity on SOP_P, Discover Identity again with the default SOP type,
        /// Discover SVIDs, then a DiscoverModes command. It stops at the first miss and returns
        /// false with iStAmsList unchanged. Only full success moves iStAmsList to the DiscoverModes
        /// sequence.
        /// </summary>
        private bool Validate_UUT_DFP_UUT_BU_10_1_2(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool retStatus = false;
            try
            {
                #region PortA_Validation
                PDMessage discoveridentityMsg1 = null;
                AtomicMessageSequence discoveridentityAmsSeq1 = null;
                // The start index here is iStAmsList from the iteration details. Later searches
                // use the previous match instead, so the four commands must appear in this order
                // in the trace.
                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.ALT_DFP_DiscIdentity_Rcv1, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INITIATOR, ref discoveridentityMsg1, ref discoveridentityAmsSeq1, sopType: SOP_TYPE.SOP_P);

                if (retStatus)
                {
                    PDMessage revDiscoveridentityMsg = null;
                    AtomicMessageSequence revDiscoveridentityAmsSeq = null;
                    // Reuses the same AMS name as the SOP_P search but omits sopType. It also
                    // starts from the SOP_P match, so this Discover Identity must come after it.
                    retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, discoveridentityAmsSeq1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.ALT_DFP_DiscIdentity_Rcv1, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INITIATOR, ref revDiscoveridentityMsg, ref revDiscoveridentityAmsSeq);

                    if (retStatus)
                    {
                        PDMessage DiscoverSvidMsgRcv = null;
                        AtomicMessageSequence DiscoverSvidAmsSeqRcv = null;
                        retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, revDiscoveridentityAmsSeq.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.ALT_DFPRCV_DISC_SVIDS_P2_Rcv1, VDM_CMD.DiscoverSVIDS, VDM_CMD_Type.INITIATOR, ref DiscoverSvidMsgRcv, ref DiscoverSvidAmsSeqRcv);

                        if (retStatus)
                        {
                            PDMessage DiscoverSvidMsg = null;
                            AtomicMessageSequence DiscoverSvidAmsSeq = null;
                            // The AMS name refers to SVIDs, but the expected command is
                            // DiscoverModes. That expected command is what the helper matches.
                            retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, DiscoverSvidAmsSeqRcv.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.ALT_DFPTR_DSC_SVIDS_ACK_REA_P2, VDM_CMD.DiscoverModes, VDM_CMD_Type.INITIATOR, ref DiscoverSvidMsg, ref DiscoverSvidAmsSeq);

                            if (retStatus)
                            {
                                objCurrentIterationDetail.iStAmsList = DiscoverSvidAmsSeq.AmsIndex;
                            }
                        }
                    }
                }
                #endregion

            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return retStatus;
        }

        /// <summary>
        /// Searches for the DisplayPort Status initiator starting at the Enter Mode sequence, not
        /// at iStAmsList. It then checks the tester timeout between the two sequences and validates
        /// the status fields. On success it moves iStAmsList to the status sequence for the
        /// configure search.
        /// </summary>
        private bool Validate_UUT_DPStatus(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence enterModeAmsSeq)
        {
            bool retStatus = false;
            try
            {
                #region PortA_Validation
                PDMessage displayPortStatusCommand = null;
                AtomicMessageSequence displayPortStatusCommandAmsSeq = null;
                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, enterModeAmsSeq.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.ALT_DFP_DP_STATUS_UUT, VDM_CMD.DisplayPortStatus, VDM_CMD_Type.INITIATOR, ref displayPortStatusCommand, ref displayPortStatusCommandAmsSeq);

                if (retStatus)
                {
                    // The timeout outcome is recorded only in valTestResult. It does not change
                    // retStatus, so a timing failure here still lets the configure stage run.
                    ObjValHelp.Validate_Tester_Timeout(valTestResult, displayPortStatusCommandAmsSeq, enterModeAmsSeq, true);

                    //Validate Display Port Status fields
                    ObjValHelp.ValidateDpStatusFields(valTestResult, totalMsgList, displayPortStatusCommand, displayPortStatusCommandAmsSeq);

                    objCurrentIterationDetail.iStAmsList = displayPortStatusCommandAmsSeq.AmsIndex;
                }
                #endregion

            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return retStatus;
        }

        /// <summary>
        /// Builds the expected DisplayPort Configure fields for the first PD mode, with DpamVersion
        /// 0 and the signalling and cable values shown, then hands off to the shared
        /// Validate_DPConfigure.
        /// </summary>
        private void Validate_DPConfigure_DPAM_2_0(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // These three values form the UfpdPinAssignment list the configure message is
                // compared against; the 2.1 variant uses the same numbers.
                int populateUfpdPinAssignments_Signal_C_E_D = 4;
                int populateUfpdPinAssignments_Signal_E_D = 8;
                int populateUfpdPinAssignments_Signal_D = 16;

                VIFOptionalComponentModel optionalComponentModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();
                Dictionary<int, VIFComplexType> sopDPCaps_CapabilityList_UFPU_EID1 = optionalComponentModel.SOP_DP_Capabilities;
                VIFElementClass pinAssignVifElement = sopDPCaps_CapabilityList_UFPU_EID1.Select(sopDPCaps => USB_PDModule.USBPD_Rev2.PDValidationHelper.GetPinAssignmentVifElement(sopDPCaps.Value, USB_PD_Module_C2_Enums.UFPD_Pin_Assignment)).LastOrDefault();

                // Each field is a list of acceptable values. isDPConfig is set after construction,
                // and Validate_DP_Configuration receives the whole model.
                VDMFieldsDataModel VDMFieldsData = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int>() { (int)(Selconfig.USB4orUSB3port_1) },
                    DpSignal = new List<int>() { (int)DP_Signalling.PIN_C_E },
                    CableSupport = new List<int>() { (int)Cable_Support.DEACTIVATE_SUPPORTS },
                    ActiveComponent = new List<int>() { (int)Active_Component.ACTIVE_COMPONENT },
                    UfpdPinAssignment = new List<int>() { populateUfpdPinAssignments_Signal_C_E_D, populateUfpdPinAssignments_Signal_E_D, populateUfpdPinAssignments_Signal_D },
                    DpamVersion = new List<int>() { 0 }
                };
                VDMFieldsData.isDPConfig = true;
                Validate_DPConfigure(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail, VDMFieldsData);
            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Differs from the 2.0 variant in DpSignal (Signal_HBR2), CableSupport
        /// (Support_USB4_AND_HBR2) and DpamVersion (1). It is used for every PD mode after the
        /// first.
        /// </summary>
        private void Validate_DPConfigure_DPAM_2_1(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                #region New pin assignment vif changes

                int populateUfpdPinAssignments_Signal_C_E_D_F = 4;
                int populateUfpdPinAssignments_Signal_E_D_F = 8;
                int populateUfpdPinAssignments_Signal_D = 16;

                VIFOptionalComponentModel optionalComponentModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();
                Dictionary<int, VIFComplexType> sopDPCaps_CapabilityList_UFPU_EID1 = optionalComponentModel.SOP_DP_Capabilities;
                VIFElementClass pinAssignVifElement = sopDPCaps_CapabilityList_UFPU_EID1.Select(sopDPCaps => USB_PDModule.USBPD_Rev2.PDValidationHelper.GetPinAssignmentVifElement(sopDPCaps.Value, USB_PD_Module_C2_Enums.UFPD_Pin_Assignment)).LastOrDefault();

                #endregion

                VDMFieldsDataModel VDMFieldsData = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int>() { (int)(Selconfig.USB4orUSB3port_1) },
                    DpSignal = new List<int>() { (int)DP_Signalling.Signal_HBR2 },
                    CableSupport = new List<int>() { (int)Cable_Support.Support_USB4_AND_HBR2 },
                    ActiveComponent = new List<int>() { (int)Active_Component.ACTIVE_COMPONENT },
                    UfpdPinAssignment = new List<int>() { populateUfpdPinAssignments_Signal_C_E_D_F, populateUfpdPinAssignments_Signal_E_D_F, populateUfpdPinAssignments_Signal_D },
                    DpamVersion = new List<int>() { 1 }
                };
                VDMFieldsData.isDPConfig = true;
                Validate_DPConfigure(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail, VDMFieldsData);
            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Searches for the DisplayPort Configure initiator from iStAmsList and ignores the Boolean
        /// the search returns. Field validation then depends on the matched sequence holding a real
        /// DisplayPortConfigure message. None of the callers here pass sopType, so the enum's zero
        /// value is used.
        /// </summary>
        private void Validate_DPConfigure(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, VDMFieldsDataModel vdmFieldsData, SOP_TYPE sopType = 0)
        {
            try
            {
                PDMessage sendDisplayPortConfigCommandMsg = null;
                AtomicMessageSequence sendDisplayPortConfigCommandAmsSeq = null;
                ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.ALT_DFP_DP_CONFIG_SOP, VDM_CMD.DisplayPortConfigure, VDM_CMD_Type.INITIATOR, ref sendDisplayPortConfigCommandMsg, ref sendDisplayPortConfigCommandAmsSeq, sopType: sopType);

                // A null sequence means nothing was matched. The search itself has already
                // recorded that outcome, so field validation is skipped.
                if (sendDisplayPortConfigCommandAmsSeq != null)
                {
                    // Takes the message index from the first expected element. An empty element
                    // list throws, and the catch below logs it.
                    int exSeqListIndex = sendDisplayPortConfigCommandAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // Only indexes above zero count as found. For example, an ObtainedPDMsgIndex
                    // of 0 or -1 gives null, so the field check is skipped even if a sequence was
                    // matched.
                    PDMessage pdMsgDisplayPortConfigCommand = exSeqListIndex > 0 ? totalMsgList[exSeqListIndex] : null;

                    // The vdmCmd check stops an unrelated message at the obtained index from being
                    // validated against the configure field model.
                    if (pdMsgDisplayPortConfigCommand != null && pdMsgDisplayPortConfigCommand.vdmCmd == VDM_CMD.DisplayPortConfigure)
                    {
                        ObjValHelp.Validate_DP_Configuration(valTestResult, pdMsgDisplayPortConfigCommand, vdmFieldsData);
                    }
                }
            }
            catch (Exception exp)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }
        #endregion
    }
}
