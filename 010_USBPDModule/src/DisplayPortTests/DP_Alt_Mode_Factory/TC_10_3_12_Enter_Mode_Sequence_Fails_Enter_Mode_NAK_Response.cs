/*
 * Checks a UUT that can act as a DisplayPort source (DFP_D) over SOP, where the UUT answers the
 * tester's Enter Mode with a NAK. PreConfigure decides whether the test applies from the VIF
 * fields, and Configure defers to the base class. For each supported PD mode, Validate takes the
 * captured AMS list and packet list and narrows them to that mode's ranges. It runs the
 * source-capability timing and PD contract checks first. It then runs a chain of SOP VDM checks:
 * Discover Identity, Discover SVIDs, Discover Modes, an Enter Mode that must be NAKed, and finally
 * a DisplayPort Status Update that must not appear. Every step's result object is added to that
 * mode's result, even when an earlier failure kept the step from running.
 */
using AppFrameWork;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;
using NorveVo.AMS_validation;
using SelvaDex;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Test case built on DPAltModeTestCases; the test runner is expected to call PreConfigure,
    /// Configure and Validate in that order, and each one logs and swallows its own exceptions.
    /// </summary>
    class TC_10_3_12_Enter_Mode_Sequence_Fails_Enter_Mode_NAK_Response : DPAltModeTestCases
    {
        public TC_10_3_12_Enter_Mode_Sequence_Fails_Enter_Mode_NAK_Response(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
             : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns the base PreConfigure result only when the device type is UFP_U_AND_DFP_D or
        /// DFP_D and the SOP capability is SOP_Only or SOP_Prime_And_SOP. For example, a DFP_D
        /// device with SOP_Only runs base.PreConfigure, while any other device type is marked DNE
        /// and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;
            try
            {
                DP_Alt_Mode_Device_Type valDP_Device_Type;
                SOP_DP_Capability applicable_SOP;
                DPAM_Version applicable_DPam_Version;
                ObjValHelp.GetApplicableVIFFields(out valDP_Device_Type, out applicable_SOP, out applicable_DPam_Version);

                if (valDP_Device_Type == DP_Alt_Mode_Device_Type.UFP_U_AND_DFP_D || valDP_Device_Type == DP_Alt_Mode_Device_Type.DFP_D)
                {
                    if ((applicable_SOP == SOP_DP_Capability.SOP_Only || applicable_SOP == SOP_DP_Capability.SOP_Prime_And_SOP))
                    {
                        // The test result is left untouched here, so the base class decides what a
                        // configuration failure records.
                        bRetVal = base.PreConfigure();
                    }
                    else
                    {
                        // DNE marks the test as not applicable for this UUT rather than failed;
                        // the description names the VIF capability that ruled it out.
                        ObjTestResults.UpdateTestResult(TestResult.DNE);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", applicable_SOP.DeclaredName()), -1);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.DNE);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", valDP_Device_Type.DeclaredName()), -1);
                }

            }
            catch (Exception pccex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(pccex); }
            // False is returned both for a non-applicable UUT and when an exception was logged.
            return bRetVal;
        }
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                // No test-specific setup is needed; an exception inside the base call turns into a
                // false return.
                bRetVal = base.Configure();
            }
            catch (Exception configureEx)
            { PDValidationHelper.LogExceptionIntoDebugLogger(configureEx); }
            return bRetVal;
        }

        /// <summary>
        /// Builds one top-level result holding one "PD3 Mode" child per supported PD mode; each
        /// child collects the step results in a fixed order.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult pdTestResult1 = new PDTestResult("DPAM2_1_Entry_with_C_to_C_non_emarked_cable", "");
            try
            {
                // The base Validate runs before any step below, and its return value is not used
                // here.
                base.Validate();

                Dictionary<int, PDModeDetails> dictPDModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Mode indexes run from 0 to Count-1 and are passed to the range helpers, so the
                // helpers must accept each of them.
                for (int iPDModeIndex = 0; iPDModeIndex < dictPDModeDetails.Count; iPDModeIndex++) 
                {
                    // Each iteration creates new result objects, so one mode's results never mix
                    // with another's.
                    PDTestResult valTestResult = new PDTestResult("PD3 Mode", "");

                    PDTestResult valExpMsgforATimeout = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    PDTestResult pdSrcCapValResultAtA9 = new PDTestResult(string.Format("{0} message is received from the {1} before the {2} {3} check", MsgType.Source_Capabilities.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP_Prime.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), "");
                    PDTestResult expPDCTestResult = new PDTestResult("Explicit PD Contract check", "");
                    PDTestResult SoppDiscoveryIDTestResult = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), "");
                    PDTestResult SoppDPSID_TestResult = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName()), "");
                    PDTestResult SoppDiscoveryModeTestResult = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_MODEs.DeclaredName()), "");
                    PDTestResult validateSoppEnterMode = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");
                    PDTestResult SoppDPStatusTestResult = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DisplayPort_Status_Update.DeclaredName()), "");

                    // These are the full captured streams for port A; the index ranges below
                    // narrow them to the current mode.
                    List<AtomicMessageSequence> lst_Port_A = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> packetList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iStartInd = -1, iSPInd = -1;
                    // The occurrence count stays 0 for every helper call in this method.
                    int iTotalOccur = 0;
                    // Gets the start and stop AMS indexes for this mode; the next call gets the
                    // matching start and stop packet indexes.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeIndex, out iStartInd, out iSPInd, lst_Port_A);
                    int iStSerAsmPaInd, iSPSerAsmPaInd;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeIndex, out iStSerAsmPaInd, out iSPSerAsmPaInd, packetList);
                    // Bundles both ranges so later helpers share one view; its iStAmsList is moved
                    // forward further down, which shifts where later searches begin.
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(packetList, iStSerAsmPaInd, iSPSerAsmPaInd, lst_Port_A, iStartInd, iSPInd);

                    //Step9
                    ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valExpMsgforATimeout, packetList, iStSerAsmPaInd, iSPSerAsmPaInd);

                    //Step9
                    // Optional to send Source_Capabilities message before Discover Identity message. If not sent, only
                    // Tester initial source caps need to be validated. If sent, validates both the messages.
                    ObjValHelp.ValidateDFPUUTSop1DiscIdAms(pdSrcCapValResultAtA9, packetList, iStartInd, iSPInd, iTotalOccur, iStSerAsmPaInd, iSPSerAsmPaInd);

                    //Step9
                    bool bRes = ObjValHelp.Initial_UUT_PDC_Check(expPDCTestResult, iTotalOccur, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out AtomicMessageSequence SOPPEnterMode);
                    // Every VDM step below runs only when the initial explicit-contract check
                    // passes; otherwise those result objects are added exactly as they were
                    // constructed.
                    if (bRes == true)
                    {
                        PDMessage SOPAckEntryModeMessage = null;
                        AtomicMessageSequence SOPPDiscMode = null;
                        //Protocol Layer Entry to mode, AppLayer (Alt Mode) Entry to mode , Alt Mode send - VDM Message - SOP_Discover_Identity
                        bRes = ObjValHelp.Validate_Alt_Mode_Sequence(SoppDiscoveryIDTestResult, packetList, iTotalOccur, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, 
                            AMSName.AMS20_Tester_Initiated_SOP_Configuration_Enter_Source_Display_Port, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref SOPAckEntryModeMessage, ref SOPPDiscMode, false);

                        if (bRes == true)
                        {
                            // Element 0 of the matched Discover Identity AMS holds the index of
                            // the received message in the packet list, so that message is read
                            // straight from msgList.
                            int iSOPPDisIdInd = SOPPDiscMode.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage SOPPDiscoveryID = objCurentIterationDetail.msgList[iSOPPDisIdInd];
                            //UFP VDO Number of SOP - Discover Identity ACK
                            SOPP_DPAM_Version Applicable_SOP_DPAM_Ver = ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(SOPPDiscoveryID, SoppDiscoveryIDTestResult, out bool bIsModeDetailsFound);
                            // When no mode details come back from the Discover Identity, the
                            // remaining steps are skipped and a failure is recorded.
                            if (bIsModeDetailsFound == true)
                            {
                                PDMessage SOPDPSVIDMessage = null;
                                AtomicMessageSequence SOPPDpSvid = null;

                                // SOP Discover SVIDs - AMS - AMS22_Tester_Initiated_SOP_SVID_Discovery - REQ
                                bRes = ObjValHelp.Validate_Alt_Mode_Sequence(SoppDPSID_TestResult, packetList, iTotalOccur, SOPPDiscMode.AmsIndex, objCurentIterationDetail.iSPAmsList, 
                                    AMSName.AMS22_Tester_Initiated_SOP_SVID_Discovery, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref SOPDPSVIDMessage, ref SOPPDpSvid, false);

                                if (bRes == true)
                                {
                                    //Check DP SVID at SOP Discover SVIDs message Index(0x40)
                                    bool bIsSVIDPresent = ObjValHelp.Is_DP_SVID_Available(SOPDPSVIDMessage);
                                    // When the DP SVID is absent, the later steps are skipped and
                                    // no result is updated here.
                                    if (bIsSVIDPresent == true)
                                    {
                                        // SOP Discover modes - AMS - TEST_DISPLAY_PORT_DISCOVER_MODE_SOP -REQ
                                        VDMFieldsDataModel objMode = new VDMFieldsDataModel()
                                        {
                                            PortCapability = new List<int>() { 1 },
                                            DpSignal = new List<int>() { 1 },
                                            RecepIndication = new List<int>() { 1 },
                                            USB2_Signaling = new List<int>() { 1 },
                                            DfpdPinAssignment = new List<int>() { 0 },
                                            UfpdPinAssignment = new List<int>() { 28 },
                                            DpamVersion = new List<int>() { (int)Applicable_SOP_DPAM_Ver }
                                        };
                                        objMode.isDiscMode = true;

                                        // Moves the start of the shared AMS window to the SVID
                                        // AMS. The Discover Modes, Enter Mode and Status Update
                                        // searches all begin from there.
                                        objCurentIterationDetail.iStAmsList = SOPPDpSvid.AmsIndex;
                                        bRes = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(SoppDiscoveryModeTestResult, iTotalOccur, objCurentIterationDetail, out AtomicMessageSequence SOPAsmFODiscMode1, objMode, null);
                                        if (bRes == true)
                                        {
                                            PDMessage DiscoveryModeAck = null;
                                            AtomicMessageSequence validateSoppEnterModeAMS = null;
                                            // SOP Enter Mode check - AMS - AMS24_Tester_Initiated_SOP_Enter_Mode - NAK
                                            bRes = ObjValHelp.Validate_Alt_Mode_Sequence(validateSoppEnterMode, objCurentIterationDetail.msgList, iTotalOccur, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                                AMSName.AMS24_Tester_Initiated_SOP_Enter_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.NAK, ref DiscoveryModeAck, ref validateSoppEnterModeAMS, false);
                                            if (bRes == true)
                                            {
                                                
                                                // The Status Update check runs only after the NAK
                                                // has been confirmed.
                                                ValidateDPStatusAMS(SoppDPStatusTestResult, iTotalOccur, objCurentIterationDetail);
                                            }
                                        }
                                        else
                                        {
                                            bRes = false;
                                            // When the Discover Modes check fails, the
                                            // FailedAndStopTesting outcome is recorded on the SVID
                                            // result object, not on the Discover Modes one.
                                            SoppDPSID_TestResult.UpdateTestResult(TestResult.FailedAndStopTesting);
                                            SoppDPSID_TestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to set the DP_SID (0xFF01) in {2} ACK PD Message.{3}{4}", 
                                                TestResult.FailedAndStopTesting.DeclaredName(), OriginType.Tester.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName(), UsbPDHelper.PacketDesc, SOPDPSVIDMessage?.ActualGlobalIndex));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The description goes on the parent mode result, while the Failed
                                // state goes on the Discover Identity child.
                                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} is not as specifed in USB PD Specification.", TestResult.Failed.DeclaredName(), PDOEnum.VDO15.DeclaredName()), -1);
                                SoppDiscoveryIDTestResult.UpdateTestResult(TestResult.Failed);
                            }
                        }
                    }
                    // All eight children are added in the same order for every mode, whichever
                    // steps actually ran.
                    ObjValHelp.AddTestResult(valTestResult, valExpMsgforATimeout);
                    ObjValHelp.AddTestResult(valTestResult, pdSrcCapValResultAtA9);
                    ObjValHelp.AddTestResult(valTestResult, expPDCTestResult);
                    ObjValHelp.AddTestResult(valTestResult, SoppDiscoveryIDTestResult);
                    ObjValHelp.AddTestResult(valTestResult, SoppDPSID_TestResult);
                    ObjValHelp.AddTestResult(valTestResult, SoppDiscoveryModeTestResult);
                    ObjValHelp.AddTestResult(valTestResult, validateSoppEnterMode);
                    ObjValHelp.AddTestResult(valTestResult, SoppDPStatusTestResult);
                    pdTestResult1.AddTest(valTestResult);
                }
            }
            catch (Exception validateEx)
            { PDValidationHelper.LogExceptionIntoDebugLogger(validateEx); }
            // If an exception was logged, the result still holds every mode finished before it.
            return pdTestResult1;
        }

        /// <summary>
        /// This method for validation of DisplayPort_Status_Update from tester with SOP
        /// </summary>
        /// <param name="valTestResult">TestResult wrapper pointer is passed</param>
        /// <param name="iOccurance">Number of time PD Contract negotiation occured unique in current iteration</param>
        /// <param name="objCurentIterationDetail">Current Iteration Details pointer is passed</param>
        private void ValidateDPStatusAMS(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try {
                // Searches the iteration's AMS window, whose start Validate has already moved to
                // the SVID AMS, for an SOP DisplayPort Status Update AMS.
                GetDesiredAMS_Param objDesiredAMSParams_DPStatus_SOP = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList,
                                                                                               objCurentIterationDetail.iSPAmsList,
                                                                                               AMSName.AMS43_Tester_Initiated_SOP_DisplayPort_Status_Update,
                                                                                               SOP_TYPE.SOP);


                // Only an AMS with Validation_Successful and Criteria_Found status counts; null
                // means none was found in the window.
                AtomicMessageSequence currentAMS_DPStatus_SOP = ObjValHelp.GetDesiredAMS(objDesiredAMSParams_DPStatus_SOP, false, iOccurance, AMSStatus.Validation_Successful, false, true, AMSStatus_Secondary.Criteria_Found);

                // A matching Status Update AMS after the NAKed Enter Mode is recorded as Failed.
                // If there is none, the result is NA rather than Passed.
                if (currentAMS_DPStatus_SOP != null)
                {
                    valTestResult.UpdateTestDesc(string.Format("{0} sends a {1} message ", OriginType.UUT.DeclaredName(), currentAMS_DPStatus_SOP.m_AMSName.DeclaredName()), -1);
                    valTestResult.UpdateTestResult(TestResult.Failed);
                }
                else
                {

                    valTestResult.UpdateTestDesc(string.Format("{0} not initiated a {1} message ", OriginType.UUT.DeclaredName(), AMSName.AMS43_Tester_Initiated_SOP_DisplayPort_Status_Update.DeclaredName()), -1);
                    valTestResult.UpdateTestResult(TestResult.NA);
                }

            }
            catch (Exception valDPStatusAMSEx)
            {
                // After an exception, the result object keeps whatever state it had before the
                // call.
                PDValidationHelper.LogExceptionIntoDebugLogger(valDPStatusAMSEx);
            }
        }
    }
}
