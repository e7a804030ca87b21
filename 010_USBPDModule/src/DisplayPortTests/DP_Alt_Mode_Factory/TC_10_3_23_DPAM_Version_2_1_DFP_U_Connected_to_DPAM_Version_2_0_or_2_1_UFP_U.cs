/*
 * Runs a DisplayPort Alt Mode test case for a unit whose VIF data declares device type UFP_D or
 * UFP_D_UFP_U, DP capability UFP_D_DFP_U or UFP_D_UFP_D_And_DFP_U, and DPAM version 2.1. Any other
 * combination is marked Not_Applicable before the test runs. Validate walks the captured Port A
 * message and AMS lists once per PD mode index. For each one it checks the timing, the discovery
 * bring-up, Enter Mode, DP Status and DP Configure, each step only if the previous one passed. The
 * steps share a CurrentIterationDetails whose iStAmsList each step moves forward, so every search
 * starts after the sequence found before it and the calls must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using System.Windows;
using System.Windows.Forms;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Adds the applicability gate and the per-mode discovery, Enter Mode, DP Status and DP
    /// Configure chain on top of DPAltModeTestCases.
    /// </summary>
    class TC_10_3_23_DPAM_Version_2_1_DFP_U_Connected_to_DPAM_Version_2_0_or_2_1_UFP_U : DPAltModeTestCases
    {
        public TC_10_3_23_DPAM_Version_2_1_DFP_U_Connected_to_DPAM_Version_2_0_or_2_1_UFP_U(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Only when all three VIF fields match does this defer to base.PreConfigure. Otherwise it
        /// records Not_Applicable and a description naming the first field that failed, checked in
        /// order: device type, then capability, then version. It returns false in those cases.
        /// </summary>
        public override bool PreConfigure()
        {
            // Stays false for the Not_Applicable branches and when an exception is caught, so the
            // caller sees the test as not ready to run.
            bool bStatus = false;
            try
            {
                DP_Alt_Mode_Device_Type m_DPAM_Device_Type;
                SOP_DP_Capability m_UUT_DP_Capability;
                DPAM_Version m_UUT_DPAM_Version;
                // The three out values come from the unit's VIF and drive the nested checks below.
                ObjValHelp.GetApplicableVIFFields(out m_DPAM_Device_Type, out m_UUT_DP_Capability, out m_UUT_DPAM_Version);
                if (m_DPAM_Device_Type == DP_Alt_Mode_Device_Type.ALT_MODE_UFP_D || m_DPAM_Device_Type == DP_Alt_Mode_Device_Type.ALT_MODE_UFP_D_UFP_U)
                {
                    if (m_UUT_DP_Capability == SOP_DP_Capability.UFP_D_DFP_U || m_UUT_DP_Capability == SOP_DP_Capability.UFP_D_UFP_D_And_DFP_U)
                    {
                        // Version 2.0 units pass the device type and capability checks but still
                        // stop here, because this case needs a 2.1 unit.
                        if (m_UUT_DPAM_Version == DPAM_Version.VERSION_2_1)
                        {
                            bStatus = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                            ObjTestResults.UpdateTestDesc(String.Format("This test case is not applicable for DP_Version - {0} ", m_UUT_DPAM_Version.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                        ObjTestResults.UpdateTestDesc(String.Format("This test case is not applicable for DP_Capability - {0} ", m_UUT_DP_Capability.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                    ObjTestResults.UpdateTestDesc(String.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", m_DPAM_Device_Type.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Only defers to the base configuration. An exception is logged and reported as false.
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
        /// Returns one consolidated result with a "PD3 Mode" group for each entry in
        /// DictPDModeIndex. Exceptions are logged, and the groups built so far are returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult m_ConsolidatedResults = new PDTestResult(GetType().Name, "");
            try
            {
                // The base result is not used; its value is discarded.
                base.Validate();
                // The loop uses positions 0..Count-1, not the dictionary's keys, and passes that
                // position to the index lookups below.
                var dicPDMOdes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iCountPDMode = 0; iCountPDMode < dicPDMOdes.Count; iCountPDMode++)
                {
                    PDTestResult valTestGroup = new PDTestResult("PD3 Mode", "");

                    // Both lists cover the whole Port A capture; the index pairs found below limit
                    // each iteration to its own mode's slice.
                    var total_AMS_List = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var total_Msg_List = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PDTestResult valTest_tVBUSOn_tFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    PDTestResult valTest_UUT_DFP_UUT_BU_10_1_2 = new PDTestResult("10.1.2 Bring-up Procedure for DFP UUT", "");
                    PDTestResult valTest_UUT_DPStatus = new PDTestResult(String.Format("{0} check", VDM_CMD.DP_Status.DeclaredName()), "");
                    PDTestResult valTest_UUT_DPConfigure = new PDTestResult(String.Format("{0} check", VDM_CMD.DP_Configuration.DeclaredName()), "");

                    int iStAmsList = -1;
                    int iSPAmsList = -1;

                    // Every search in this iteration uses occurrence 0.
                    int iOccurance = 0;

                    // Fills iStAmsList and iSPAmsList with the AMS range belonging to this mode
                    // iteration.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iCountPDMode, out iStAmsList, out iSPAmsList, total_AMS_List, false);

                    int iStMsgInd = -1;
                    int iSPMsgInd = -1;

                    // Gets the matching start and stop indices in the raw message list, which the
                    // timing check uses.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCountPDMode, out iStMsgInd, out iSPMsgInd, total_Msg_List, false);

                    // The timing check gates the rest. If it fails, the later results are never
                    // filled in but are still added to the group.
                    bool bStatus = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTest_tVBUSOn_tFirstSourceCap, total_Msg_List, iStMsgInd, iSPMsgInd);

                    if (bStatus == true)
                    {
                        // This object is handed to every later step, which reads and updates its
                        // iStAmsList.
                        CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(total_Msg_List, iStMsgInd, iSPMsgInd, total_AMS_List, iStAmsList, iSPAmsList);

                        // If this passes, iStAmsList has moved to the Discover Modes AMS, so the
                        // Enter Mode search below starts from there.
                        bStatus = Validate_UUT_DFP_UUT_BU_10_1_2(valTest_UUT_DFP_UUT_BU_10_1_2, total_Msg_List, iOccurance, objCurentIterationDetail);
                        if (bStatus)
                        {
                            PDMessage message = null;
                            NorveVo.AMS_validation.AtomicMessageSequence atomAMS = null;
                            // The matched Enter Mode sequence comes back in atomAMS. It is the
                            // anchor for the DP Status search and its timeout check. Its result is
                            // recorded under the bring-up result.
                            bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTest_UUT_DFP_UUT_BU_10_1_2, total_Msg_List, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                AMSName.Enter_Mode_With_3_Second_Delay, VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK, ref message, ref atomAMS, false, SOP_TYPE.SOP);

                            if (bStatus)
                            {
                                bStatus = Validate_UUT_DPStatus(valTest_UUT_DPStatus, total_Msg_List, iOccurance, objCurentIterationDetail, atomAMS);

                                if (bStatus)
                                {
                                    // Position 0 is checked against the DPAM 2.0 DP Configure
                                    // fields and every later position against the 2.1 fields.
                                    // Neither return value affects the group.
                                    if (iCountPDMode == 0)
                                    {
                                        Validate_DPConfigure_DPAM_2_0(valTest_UUT_DPConfigure, total_Msg_List, iOccurance, objCurentIterationDetail);
                                    }
                                    else
                                    {
                                        Validate_DPConfigure_DPAM_2_1(valTest_UUT_DPConfigure, total_Msg_List, iOccurance, objCurentIterationDetail);
                                    }
                                }
                            }
                        }
                    }
                    // All four results are added whether or not their step ran, so each group
                    // always has the same four entries.
                    ObjValHelp.AddTestResult(valTestGroup, valTest_tVBUSOn_tFirstSourceCap);
                    ObjValHelp.AddTestResult(valTestGroup, valTest_UUT_DFP_UUT_BU_10_1_2);
                    ObjValHelp.AddTestResult(valTestGroup, valTest_UUT_DPStatus);
                    ObjValHelp.AddTestResult(valTestGroup, valTest_UUT_DPConfigure);

                    m_ConsolidatedResults.AddTest(valTestGroup);
                }
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return m_ConsolidatedResults;
        }
        /// <summary>
        /// Chains four AMS searches. Each search starts at the AmsIndex of the sequence matched
        /// before it, and the chain stops at the first failure. The order is Discover Identity on
        /// SOP_P, then Discover Identity, Discover SVIDs and Discover Modes on SOP, all expecting
        /// ACK and bounded by iSPAmsList. The returned flag is true only if all four were found.
        /// </summary>
        private bool Validate_UUT_DFP_UUT_BU_10_1_2(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                PDMessage message = null;
                NorveVo.AMS_validation.AtomicMessageSequence atomAMS = null;
                // This first search starts at the iteration's iStAmsList. It is the only one that
                // does not take its start from a previous match.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, 
                    AMSName.Discover_Identity_Alternate_Mode_Auto, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, ref message, ref atomAMS, false, SOP_TYPE.SOP_P);

                if (bStatus)
                {
                    PDMessage message1 = null;
                    NorveVo.AMS_validation.AtomicMessageSequence atomAMS1 = null;
                    // Starting at the SOP_P match means the SOP Discover Identity must come after
                    // it in the capture.
                    bStatus= ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, atomAMS.AmsIndex, objCurentIterationDetail.iSPAmsList,
                            AMSName.Discover_Identity_Alternate_Mode_Auto, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, ref message1, ref atomAMS1, false, SOP_TYPE.SOP);

                    if (bStatus)
                    {
                        PDMessage message2 = null;
                        NorveVo.AMS_validation.AtomicMessageSequence atomAMS2 = null;
                        bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, atomAMS1.AmsIndex, objCurentIterationDetail.iSPAmsList,
                            AMSName.Discover_SVIDs_Auto, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ACK, ref message2, ref atomAMS2, false, SOP_TYPE.SOP);

                        if (bStatus)
                        {
                            PDMessage message3 = null;
                            NorveVo.AMS_validation.AtomicMessageSequence atomAMS3 = null;
                            bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, atomAMS2.AmsIndex, objCurentIterationDetail.iSPAmsList,
                                AMSName.Discover_Alternate_Mode_Auto, VDM_CMD.Discover_Modes, VDM_CMD_Type.ACK, ref message3, ref atomAMS3, false, SOP_TYPE.SOP);

                            //Required to update the start index for DP status.
                            if (bStatus)
                            {
                                objCurentIterationDetail.iStAmsList = atomAMS3.AmsIndex;
                            }
                        }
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
        /// Searches for the DP Status request and reply starting from the Enter Mode sequence, not
        /// from iStAmsList. On success it checks timing against Enter Mode and the DP Status
        /// fields, then moves iStAmsList to the DP Status sequence.
        /// </summary>
        private bool Validate_UUT_DPStatus(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail, NorveVo.AMS_validation.AtomicMessageSequence enterModeAmsSeq)
        {
            bool bStatus = false;
            try
            {
                PDMessage message3 = null;
                NorveVo.AMS_validation.AtomicMessageSequence atomAMS3 = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, enterModeAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList,
                    AMSName.Responder_DP_Status_Request_Reply, VDM_CMD.DP_Status, VDM_CMD_Type.ACK, ref message3, ref atomAMS3, false, SOP_TYPE.SOP);
                //VDM Transmission, Responsiveness - 10.1.2.1, UUT replys overall within tVDMWaitModeEntry+tSenderResponse

                if (bStatus)
                {
                    // The return values of this check and the field check are not used, so they
                    // add to valTestResult without changing bStatus.
                    ObjValHelp.Validate_Tester_Timeout(valTestResult, atomAMS3, enterModeAmsSeq);

                    ObjValHelp.ValidateDpStatusFields(valTestResult, totalMsgList, message3, atomAMS3);

                    // Moving the start here makes the DP Configure search skip everything up to
                    // and including DP Status.
                    objCurentIterationDetail.iStAmsList = atomAMS3.AmsIndex;
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Builds the expected DP Configure fields for the first mode iteration. SelectConfigure is
        /// 2, DpSignal 0x01, CableSupport 0x00, ActiveComponent 0x00 and DpamVersion 0x00. The pin
        /// assignment comes from the VIF.
        /// </summary>
        private void Validate_DPConfigure_DPAM_2_0(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Reads the unit's DP optional VIF content for this port's model. The false
                // argument is passed as it stands.
                VIFOptionalComponentModel dp_OptCompModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();

                Dictionary<int, VIFComplexType> dictSOPDPCaps = dp_OptCompModel.SOP_DP_Capabilities;
                // Takes the pin assignment element of every SOP DP capability entry and keeps only
                // the last. The result is null when the dictionary is empty or the last entry has
                // no such element.
                VIFElementClass vifDPPinAssignmentVDM_P = dictSOPDPCaps.Select(sopDPCaps => sopDPCaps.Value.GetVifElement(USB_PD_Module_C2_Enums.S_VDO_PIN_ASSIGNMENT)).LastOrDefault();

                VDMFieldsDataModel vdmFieldsData = new VDMFieldsDataModel {
                    SelectConfigure = new List<int> { 2 },
                    DpSignal = new List<int> { 0x01 },
                    CableSupport = new List<int> { 0x00 },
                    ActiveComponent = new List<int> { 0x00 },
                    DpamVersion = new List<int> { 0x00 }
                };
                // When no pin assignment is found, UfpdPinAssignment keeps whatever the model's
                // default is.
                if (vifDPPinAssignmentVDM_P != null)
            	{
            	    // The VIF value is shifted left by two bits before it is compared. For
            	    // example, a SpecVal of 3 becomes 12 and 5 becomes 20.
            	    int iVal = (int)vifDPPinAssignmentVDM_P.SpecVal << 2;
            	    vdmFieldsData.UfpdPinAssignment = new List<int> { iVal };
            	}
                // Marks the model as a DP Configure field set for the field check.
                vdmFieldsData.isDPConfig = true;
                Validate_DPConfigure(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail, vdmFieldsData, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Same as the 2.0 builder, with three expected values changed: DpSignal is 0x07,
        /// CableSupport 0x01 and DpamVersion 0x01. This is used for every mode iteration after the
        /// first.
        /// </summary>
        private void Validate_DPConfigure_DPAM_2_1(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                VIFOptionalComponentModel dp_OptCompModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();

                Dictionary<int, VIFComplexType> dictSOPDPCaps = dp_OptCompModel.SOP_DP_Capabilities;
                VIFElementClass vifDPPinAssignmentVDM_P = dictSOPDPCaps.Select(sopDPCaps => sopDPCaps.Value.GetVifElement(USB_PD_Module_C2_Enums.S_VDO_PIN_ASSIGNMENT)).LastOrDefault();

                VDMFieldsDataModel vdmFieldsData = new VDMFieldsDataModel {
                    SelectConfigure = new List<int> { 0x02 },
                    DpSignal = new List<int> { 0x07 },
                    CableSupport = new List<int> { 0x01 },
                    ActiveComponent = new List<int> { 0x00 },
                    DpamVersion = new List<int> { 0x01 }
                };
                if (vifDPPinAssignmentVDM_P != null)
            	{
            	    int iVal = (int)vifDPPinAssignmentVDM_P.SpecVal << 2;
            	    vdmFieldsData.UfpdPinAssignment = new List<int> { iVal };
            	}
                vdmFieldsData.isDPConfig = true;
                Validate_DPConfigure(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail, vdmFieldsData, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Searches for the DP Configure sequence (ACK expected) from iStAmsList to iSPAmsList on
        /// sopType and ignores the search's return value. If a sequence was matched, it takes the
        /// packet behind its first element. The fields are checked only when that packet really is
        /// a DP_Configuration command, and the field check is always called with SOP.
        /// </summary>
        private void Validate_DPConfigure(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance,
            CurrentIterationDetails objCurentIterationDetail, VDMFieldsDataModel vdmFieldsData, SOP_TYPE sopType)
        {
            try
            {
                PDMessage message = null;
                NorveVo.AMS_validation.AtomicMessageSequence atomAMS = null;
                ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList,
                    objCurentIterationDetail.iSPAmsList, AMSName.Advertisement_Mode_With_3_Second_Delay, VDM_CMD.DP_Configuration, VDM_CMD_Type.ACK, ref message, ref atomAMS, false, sopType);

                // A null atomAMS means no sequence was matched, so no field check runs. Any
                // failure is left to what the search itself recorded.
                if (atomAMS != null)
                {
                    // ObtainedPDMsgIndex maps the first expected element to its position in
                    // totalMsgList, which is how the actual captured packet is found.
                    int iObtainedPDMsgIndex = atomAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage pdMsg = totalMsgList[iObtainedPDMsgIndex];

                    // Guards the field check so it is never run against a packet of another VDM
                    // command.
                    if (pdMsg.vdmCmd == VDM_CMD.DP_Configuration)
                    {
                        ObjValHelp.Validate_DP_Configuration(valTestResult, pdMsg, vdmFieldsData, false, SOP_TYPE.SOP);
                    }
                    else
                    {

                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
    }
}
