/*
 * Checks captured port A traffic, one PD mode at a time, to confirm that a unit talking to a DPAM
 * 2.1 cable brings up alternate mode on SOP1 and sends a Discover Modes request with the expected
 * DisplayPort fields. PreConfigure admits only cable, UFP or DRP units whose VIF shows a DP source
 * or sink at DPAM 2.1, and Configure adds nothing to the base setup. Validate chains four SOP1
 * checks: Discover Identity request, modal operation bit, Discover SVID request, and Discover
 * Modes request for SVID 0xFF01. Each check searches from the AMS matched by the step before it.
 * The Discover Modes fields are then compared with DPAM 2.0 values for the first mode and with 2.1
 * values for every later mode.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;
namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Keeps no fields of its own; every step reads shared state through the inherited ObjValHelp,
    /// ObjTstrUtil and ObjTestResults members.
    /// </summary>
    class TC_10_4_3_DPAM_Version_2_1_Cable_Connected_to_DPAM_Version_2_0_or_2_1_DFP_U : DPAltModeTestCases
    {
        public TC_10_4_3_DPAM_Version_2_1_Cable_Connected_to_DPAM_Version_2_0_or_2_1_DFP_U(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
          : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Returns true only when three things hold: the device type is supported, the helper's
        /// applicability step accepts the VIF through the predicate below, and base.PreConfigure
        /// succeeds. Any exception is logged and yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool returnValue = false;
            try
            {

                bool IsPreConfigAdded;
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_DEVICE)
                {
                    // The predicate accepts a DP source or DP sink role only when it is paired
                    // with DPAM version 2.1. For example, a DP sink at version 2.0 is rejected.
                    IsPreConfigAdded = ObjValHelp.PreConfigForCableDevice(ObjTestResults, delegate (DP_Alt_Mode_Device_Type altModeDeviceType, DPAM_Version dpVersion)
                    {
                        return (altModeDeviceType == DP_Alt_Mode_Device_Type.DP_Source || altModeDeviceType == DP_Alt_Mode_Device_Type.DP_Sink) && dpVersion == DPAM_Version.DPAM_Version_2_1;
                    });

                    // Base setup is skipped when the applicability step fails, so returnValue
                    // stays false.
                    if (IsPreConfigAdded)
                    {
                        returnValue = base.PreConfigure();
                    }
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.DEVICE_UFP ||
                    ModuleHelper.DUTType == USBPDDeviceType.DEVICE_DRP)
                {
                    // UFP and DRP units go through the port-device variant with the same
                    // predicate, so both paths use one acceptance rule.
                    IsPreConfigAdded = ObjValHelp.PreConfigForPortDevice(ObjTestResults, delegate (DP_Alt_Mode_Device_Type altModeDeviceType, DPAM_Version dpVersion)
                    {
                        return (altModeDeviceType == DP_Alt_Mode_Device_Type.DP_Source ||altModeDeviceType == DP_Alt_Mode_Device_Type.DP_Sink)
                        && dpVersion == DPAM_Version.DPAM_Version_2_1;
                    });

                    if (IsPreConfigAdded)
                    {
                        returnValue = base.PreConfigure();
                    }
                }
                else
                {
                    // Any other device type is marked Blocked, the description names that type,
                    // and PreConfigure returns false.
                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Blocked);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable when PD Port Type set to {0}", ModuleHelper.DUTType.DeclaredName()), -1, false);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return returnValue;
        }
        /// <summary>
        /// Adds nothing to the base setup; it only turns an exception into a logged false.
        /// </summary>
        public override bool Configure()
        {
            bool returnValue = false;
            try
            {
                returnValue = base.Configure();
            }
            catch (Exception excep)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excep);
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the parent result on every path, even after an exception. It then holds one "PD3
        /// Mode" child for each mode finished before the failure.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult paentTestResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                // The base result is discarded; only the per-mode results built below are
                // returned.
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Modes are visited by position, from 0 to Count-1. That position, not a
                // dictionary key, selects each mode's capture window.
                for (int indPDMode = 0; indPDMode < dictPDModes.Count; indPDMode++)
                {
                    PDTestResult pd3ModeTestResult = new PDTestResult("PD3 Mode", "");
                    // Both lists hold the whole port A capture and are re-read on every pass; the
                    // window calls below pick out this mode's slice.
                    List<AtomicMessageSequence> lstAmses = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> lstPdMessages = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    //BringUp Testresult
                    PDTestResult bringUpTestResult = new PDTestResult("Bring-up procedure 10.1.2 For UFP_U check", "");
                    PDTestResult discoverIdentityTestResult = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");


                    int currentPDModeStartInd = -1;
                    int currentPDModeSPInd = -1;
                    // Starts at 0 for every mode. It is later replaced by the position of SVID
                    // 0xFF01 in the Discover SVID message.
                    int prevVdmParaPassedSvidIndex = 0;
                    // Overwrites the -1 defaults with this mode's AMS start and stop indices. A
                    // second call does the same for the message list.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(indPDMode, out currentPDModeStartInd, out currentPDModeSPInd, lstAmses);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(indPDMode, out int currentPDModeStartIndex, out int currentPDModeSPIndex, lstPdMessages);
                    // Bundles the message window and the AMS window, so later calls take this
                    // mode's bounds from one object.
                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(lstPdMessages, currentPDModeStartIndex, currentPDModeSPIndex, lstAmses, currentPDModeStartInd, currentPDModeSPInd);

                    // Filled by reference with the matched message and AMS. The AMS index then
                    // becomes the search start for the next step.
                    PDMessage discModeReqPdMsg = null;
                    AtomicMessageSequence discModeReqAt = null;
                    //VALIDATION_UFP_ALT_MODE_OUT_A
                    bool isValid = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(bringUpTestResult, currentIterationDetails.msgList, prevVdmParaPassedSvidIndex,
                        currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList, AMSName.UFP_INTERR_DR_SWAP_REQ_Disc_Identity, VDM_CMD.DiscoverIdentity,
                        VDM_CMD_Type.REQ, ref discModeReqPdMsg, ref discModeReqAt, SOP_TYPE.SOP1);

                    // Each nested step runs only if the one before it passed. A failure therefore
                    // leaves the later checks unrun for this mode.
                    if (isValid)
                    {
                        // Checks the modal operation bit on the message matched above, with true
                        // as the expected value.
                        isValid = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(discModeReqPdMsg, bringUpTestResult, true);

                        if (isValid)
                        {
                            //Discover SVID Response
                            PDMessage discModeRespPdMsg = null;
                            AtomicMessageSequence discModeRespAt = null;
                            // Searches from the Discover Identity AMS onward for a Discover SVID
                            // request, which keeps the steps in protocol order.
                            isValid = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(bringUpTestResult, lstPdMessages, prevVdmParaPassedSvidIndex, discModeReqAt.AmsIndex,
                                currentIterationDetails.iSPAmsList, AMSName.UFP_INTERR_DR_SWAPAcpRsp_Disc_Identity, VDM_CMD.DiscoverSVID,
                                VDM_CMD_Type.REQ, ref discModeRespPdMsg, ref discModeRespAt, SOP_TYPE.SOP1);

                            if (isValid)
                            {
                                // A result of -1 means SVID 0xFF01 was not found in the message,
                                // and that case goes to the Fail branch below.
                                prevVdmParaPassedSvidIndex = ObjValHelp.GetParameterPassedSVIDIndex(discModeRespPdMsg, 0xFF01);
                                if (prevVdmParaPassedSvidIndex > -1)
                                {
                                    //Discover Mode Req 
                                    PDMessage discModeReqPMsg = null;
                                    AtomicMessageSequence discModeReqAtt = null;
                                    // Discover Modes results go to the second child result. The
                                    // SVID position found above is passed along, and the search
                                    // starts after the Discover SVID AMS.
                                    isValid = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(discoverIdentityTestResult, lstPdMessages,
                                        prevVdmParaPassedSvidIndex, discModeRespAt.AmsIndex, currentIterationDetails.iSPAmsList, AMSName.UFP_INTERR_DR_Swap_Disc_Mode,
                                        VDM_CMD.DiscoverModes, VDM_CMD_Type.REQ,
                                        ref discModeReqPMsg, ref discModeReqAtt, SOP_TYPE.SOP1);

                                    if (isValid)
                                    {
                                        isValid = ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(discoverIdentityTestResult, discModeReqPMsg);
                                        if (isValid)
                                        {
                                            // Example: with two modes, index 0 is checked against
                                            // DPAM 2.0 values and index 1 against 2.1. With three
                                            // modes, indices 1 and 2 both use 2.1.
                                            if (indPDMode == 0)
                                            {
                                                ValidationDiscoverModeSVDMVersion2_0(discoverIdentityTestResult, discModeReqPMsg);

                                            }
                                            else
                                            {
                                                ValidationDiscoverModeSVDMVersion2_1(discoverIdentityTestResult, discModeReqPMsg);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The failure text gives the protocol index of the Discover
                                    // SVID message in which the SVID was not found.
                                    discoverIdentityTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    discoverIdentityTestResult.UpdateTestDesc(
                                        $"{OriginType.OriginTypeSOP1.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {discModeRespPdMsg.ActualGlobalIndex}", -1, false);
                                }
                            }
                        }
                    }


                    // Both children are added whether or not their checks ran, so a mode that
                    // stopped early still reports what it reached.
                    ObjValHelp.AddTestResult(pd3ModeTestResult, bringUpTestResult);
                    ObjValHelp.AddTestResult(pd3ModeTestResult, discoverIdentityTestResult);

                    paentTestResult.AddTest(pd3ModeTestResult);

                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return paentTestResult;
        }


        /// <summary>
        /// Builds the expected DPAM 2.0 Discover Modes fields from fixed values plus two
        /// pin-assignment values read from the VIF, then passes them to the shared checker. Errors
        /// are logged, not rethrown.
        /// </summary>
        private void ValidationDiscoverModeSVDMVersion2_0(PDTestResult valTestResult, PDMessage discModeRespPdMsg)
        {
            try
            {
                int UUTPinAssignmentForSourceActing = ObjValHelp.GetSOP_P_PinAssignmentVIFValue(valTestResult, USB_PD_Module_C2_Enums.SOP_Supported_Pin_AssignmentDFP);
                int UUTPinAssignmentForSinkActing = ObjValHelp.GetSOP_P_PinAssignmentVIFValue(valTestResult, USB_PD_Module_C2_Enums.SOP_Supported_Pin_AssignmentUFP);

                // Each list holds exactly one accepted value. The DFP_D pin list takes the value
                // read for SOP_Supported_Pin_AssignmentUFP, and the UFP_D list takes the one read
                // for SOP_Supported_Pin_AssignmentDFP.
                VDMFieldsDataModel vdmFieldsForSVDMVersion2_0 = new VDMFieldsDataModel()
                {
                    CableSupport = new List<int>() { 0 },
                    ActiveComponent = new List<int>() { 0 },
                    DpSignal = new List<int>() { 1 },
                    DfpdPinAssignment = new List<int> { UUTPinAssignmentForSinkActing },
                    UfpdPinAssignment = new List<int> { UUTPinAssignmentForSourceActing },
                    DpamVersion = new List<int>() { (int)DPAM_Version.DPAM_Version_2_0 }
                };


                vdmFieldsForSVDMVersion2_0.isDiscMode = true;

                ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmFieldsForSVDMVersion2_0, false, false);

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

        }
        /// <summary>
        /// The capability fields come from the VIF through the helper. DPAM version is forced to
        /// 2.1 afterwards, so no value the helper set for it survives.
        /// </summary>
        private void ValidationDiscoverModeSVDMVersion2_1(PDTestResult valTestResult, PDMessage discModeRespPdMsg)
        {
            try
            {
                VDMFieldsDataModel vdmFieldsForSVDMVersion2_1 = new VDMFieldsDataModel();
                ObjValHelp.GetSOP_P_DPCapVIFValues(valTestResult, ref vdmFieldsForSVDMVersion2_1, false);
                vdmFieldsForSVDMVersion2_1.DpamVersion = new List<int>() { (int)DPAM_Version.DPAM_Version_2_1 };
                vdmFieldsForSVDMVersion2_1.isDiscMode = true;
                ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmFieldsForSVDMVersion2_1, false, false);

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

        }
    }
}
