/*
 * Checks that a device declared to act in both DisplayPort alternate-mode roles, and able to use
 * DisplayPort on SOP', brings up DisplayPort with a correct pin assignment. PreConfigure marks the
 * case not applicable for other VIF declarations. Validate runs once per supported PD mode. For
 * each mode it takes that mode's slice of the captured port-A messages and atomic message
 * sequences, then runs a chain of checks in this order: tVBUSOn and tFirstSourceCap, the SOP'
 * Discover Identity ordering, the initial contract, SOP Discover Identity, Discover SVID, Discover
 * Modes with pin assignment, Enter Mode, DP Status Update and DP Configure. Each step runs only if
 * the step before it succeeded, and all results are gathered into one group per mode.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Reuses the DPAltModeTestCases setup and flow, and overrides the applicability check and the
    /// validation of the captured traffic.
    /// </summary>
    class TC_10_3_21_Proper_Pin_Assignment_Selection_For_DFP_U_DP_Sink_Device_Connected_To_Plug : DPAltModeTestCases
    {
        #region constructor
        public TC_10_3_21_Proper_Pin_Assignment_Selection_For_DFP_U_DP_Sink_Device_Connected_To_Plug(
            TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }
        #endregion

        #region Class methods overriding

        /// <summary>
        /// Returns true only when the VIF declares device type BOTH, SOP' or both-SOP DisplayPort
        /// capability, and base.PreConfigure succeeds. In every other case the result is set to Na
        /// with the reason and false is returned. An exception is logged and also gives false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool status = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type device_type,
                    out SOP_DP_Capability eSOPDPCapability, out DPAM_Version dPAlt_Ver);
                if (device_type == DP_Alt_Mode_Device_Type.BOTH)
                {
                    if (eSOPDPCapability ==  SOP_DP_Capability.SOP_SOP1_DP_Capable || eSOPDPCapability == SOP_DP_Capability.Both_DP_Capable)
                    {
                        status = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Na);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {eSOPDPCapability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Na);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {device_type.DeclaredName()} ");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Adds nothing to base.Configure except turning a thrown exception into a logged false.
        /// </summary>
        public override bool Configure()
        {
            bool status = false;
            try
            {
                status = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Produces one "PD3 Mode" group per entry in the supported-mode dictionary. The method
        /// never throws: an exception stops the loop and returns whatever groups were already
        /// added.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> PDModes_Disc = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop index is passed as the mode key to the index helpers, so the modes are
                // taken to be keyed 0 to Count-1.
                for (int pd3ModeIndx = 0; pd3ModeIndx < PDModes_Disc.Count; pd3ModeIndx++)
                {
                    PDTestResult valPDNonSOP_Disc = new PDTestResult("PD3 Mode", "");
                    // The same full AMS list and message list are read on each pass; the per-mode
                    // window comes only from the start and stop indices found below.
                    List<AtomicMessageSequence> AMSLIst = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> completeMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PDTestResult valParems = new PDTestResult($"tVBUSOn and tFirstSourceCap check", "");
                    // All twelve result objects are created before any check runs, so every one
                    // can be added to the group later, even those that a failed earlier step left
                    // unreached.
                    PDTestResult valDiscIDReSOP = new PDTestResult(
                        $"{MsgType.Source_Capabilities.DeclaredName()} message is received from the {OriginType.UUT_initiated.DeclaredName()} before the {SOP_TYPE.SOP_PRIME.DeclaredName()} {VDM_CMD.CMD_DISCOVER_IDENTITY.DeclaredName()} check", "");
                    PDTestResult valUURESOP = new PDTestResult("Explicit PD Contract check", "");
                    PDTestResult valUURESOP1 = new PDTestResult(
                        $"{SOP_TYPE.SOP_PRIME.DeclaredName()} {VDM_CMD.CMD_DISCOVER_IDENTITY.DeclaredName()} Header and  Passive Cable VDO check", "");
                    PDTestResult valDiscIDRespSOP = new PDTestResult(
                        $"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.CMD_DISCOVER_IDENTITY.DeclaredName()} check", "");
                    PDTestResult valDiscIDRespSOP1 = new PDTestResult(
                        $"{SOP_TYPE.SOP_PRIME.DeclaredName()} {VDM_CMD.CMD_DISCOVER_SVID.DeclaredName()} check", "");
                    PDTestResult valDiscIDRespSOP2 = new PDTestResult(
                        $"{SOP_TYPE.SOP_PRIME.DeclaredName()} {VDM_CMD.CMD_DISCOVER_MODES.DeclaredName()} check", "");
                    PDTestResult valDiscSVIDRes = new PDTestResult(
                        $"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.CMD_DISCOVER_SVID.DeclaredName()} check", "");
                    PDTestResult valDiscSVIDRESOP1 = new PDTestResult(
                        $"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.CMD_DISCOVER_MODES.DeclaredName()} check", "");
                    PDTestResult valDiscSVIDRESOP2 = new PDTestResult(
                        $"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.CMD_ENTER_MODE.DeclaredName()} check", "");
                    PDTestResult valDiscSVIDRESOP3 = new PDTestResult(
                        $"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_CMD_STATUS_UPDATE.DeclaredName()} check", "");
                    PDTestResult valDiscSVIDRESOP4 = new PDTestResult(
                        $"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_CMD_CONFIGURE.DeclaredName()} check", "");
                    
                    // Starts at -1 until GetAMSStSpInd writes this mode's AMS start and stop
                    // positions.
                    int explPDCSt = -1;
                    int explPDCSp = -1;
                    // Occurrence 0 is passed to every helper, which selects the first matching
                    // sequence in the window.
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(pd3ModeIndx, out explPDCSt, out explPDCSp,
                        AMSLIst, false);

                    int iStMsgList, iSpMsgList;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pd3ModeIndx, out iStMsgList, out iSpMsgList,
                        completeMsgList, false);

                    // A failed tVBUSOn/tFirstSourceCap check skips every later check for this
                    // mode.
                    bool status = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valParems, completeMsgList, iStMsgList, iSpMsgList);
                    if (status)
                    {
                        // The result of the SOP' Discover Identity ordering check is only recorded
                        // and does not gate the steps after it.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valDiscIDReSOP, completeMsgList,
                             explPDCSt, explPDCSp, iOccurance, iStMsgList, iSpMsgList, false);

                        // Bundles the message list, the message window and the AMS window so that
                        // later helpers read the same ranges. Its iStAmsList is changed further
                        // down.
                        CurrentIterationDetails objCurentIterationDetails = new CurrentIterationDetails(completeMsgList,
                            iStMsgList, iSpMsgList, AMSLIst, explPDCSt, explPDCSp);

                        status = ObjValHelp.Initial_UUT_PDC_Check(valUURESOP, iOccurance, objCurentIterationDetails.iStAmsList, objCurentIterationDetails.iSPAmsList, out _);
                        if (status)
                        {
                            PDMessage discIDMsg = null;
                            AtomicMessageSequence UURDiscIDAmsSeq = null;
                            // Fills UURDiscIDAmsSeq through the ref argument. The code below reads
                            // that sequence, so it is used only when status is true.
                            status = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscIDRespSOP, completeMsgList,
                                iOccurance, objCurentIterationDetails.iStAmsList, objCurentIterationDetails.iSPAmsList, AMSName.UUT_initiated_Vendor_defined_Discover_Identity, 
                                VDM_CMD.CMD_DISCOVER_IDENTITY, VDM_CMD_Type.Initiator_Req, ref discIDMsg, 
                                ref UURDiscIDAmsSeq, false, SOP_TYPE.SOP);
                            
                            if (status)
                            {
                                // The first expected element records the position in the message
                                // list where the Discover Identity message was matched, and that
                                // message is read back from there.
                                int iOccur = UURDiscIDAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage discIDPDMsg = objCurentIterationDetails.msgList[iOccur];
                                SOPP_DPAM_Version dPAM_Version = 
                                    ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(discIDPDMsg, valDiscIDRespSOP, out bool flootStat);
                                // flootStat reports whether a DPAM version could be taken from the
                                // message. Without one, the SVID, modes, enter, status and
                                // configure checks are skipped.
                                if (flootStat)
                                {
                                    status = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSVIDRes, iOccurance, 
                                        objCurentIterationDetails, out AtomicMessageSequence DiscSVID_Disc_SOP_AMSSeq);
                                    if (status)
                                    {
                                        // Picks the command value and count by mode index. Index 0
                                        // keeps 12 and 0. Index 1 keeps 12 and sets the count to
                                        // 1. Index 2 uses the Enter Mode value and index 3 the
                                        // Status Update value, both with count 0. Any higher index
                                        // keeps the defaults.
                                        int cmdType = 12;
                                        int cnt = 0;
                                        if (pd3ModeIndx == 1)
                                        {
                                            cnt = 1;
                                        }
                                        else if (pd3ModeIndx == 2)
                                        {
                                            cmdType = (int)VDM_CMD.CMD_ENTER_MODE;
                                        }
                                        else if (pd3ModeIndx == 3)
                                        {
                                            cmdType = (int)VDM_CMD.DP_CMD_STATUS_UPDATE;
                                        }
                                        // The Discover Modes sequence it returns is the anchor for
                                        // the Enter Mode timing check that follows.
                                        status = ObjValHelp.ValidatePinAssignmentDiscModeAMS(valDiscSVIDRESOP1, iOccurance,
                                            objCurentIterationDetails, DiscSVID_Disc_SOP_AMSSeq, 0,
                                            cmdType, 0, (int)dPAM_Version, out AtomicMessageSequence discModeAmsSeq, 2, false);
                                        if (status)
                                        {
                                            status = ValidateEnterModeAMS(valDiscSVIDRESOP2, iOccurance, objCurentIterationDetails,
                                                discModeAmsSeq, out AtomicMessageSequence enterModeAmsSeq);
                                            if (status)
                                            {
                                                // Anchored on the Enter Mode sequence. The DP Status
                                                // sequence it returns is handed to the Configure
                                                // check.
                                                status = ObjValHelp.ValidatePinAssignmentDPStatusAMS(valDiscSVIDRESOP3,
                                                    iOccurance, objCurentIterationDetails, 1, cnt, enterModeAmsSeq, out AtomicMessageSequence dpStatusAMSSeq);
                                                if (status)
                                                {
                                                    bool isUsageOnly = false;
                                                    // Only DPAM version 2.1 switches the Configure check
                                                    // to usage-only.
                                                    if (dPAM_Version == SOPP_DPAM_Version.SOPP_DPAM_Version_2_1)
                                                    {
                                                        isUsageOnly = true;
                                                    }
                                                    // Moves the AMS search start back to the SOP
                                                    // Discover Identity sequence before the Configure
                                                    // check searches the shared window.
                                                    objCurentIterationDetails.iStAmsList = UURDiscIDAmsSeq.AmsIndex;
                                                    ObjValHelp.ValidateDPConfigureAMS(valDiscSVIDRESOP4,
                                                        iOccurance, objCurentIterationDetails, isUsageOnly, 
                                                        dpStatusAMSSeq, dPAM_Version);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Results are added in a fixed order whatever step the chain stopped at.
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valParems);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscIDReSOP);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valUURESOP);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valUURESOP1);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscIDRespSOP);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscIDRespSOP1);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscIDRespSOP2);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscSVIDRes);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscSVIDRESOP1);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscSVIDRESOP2);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscSVIDRESOP3);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valDiscSVIDRESOP4);

                    valResult.AddTest(valPDNonSOP_Disc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valResult;
        }
        /// <summary>
        /// Looks for the UUT-initiated SOP Enter Mode sequence and returns only that lookup's
        /// status. Whenever a sequence object comes back, even with a failed status, it also checks
        /// the tester-timeout timing of that sequence against the Discover Modes sequence.
        /// </summary>
        bool ValidateEnterModeAMS(PDTestResult valEnterModeSOP, int iOccurance,
            CurrentIterationDetails objCurentIterationDetails, AtomicMessageSequence discModeAmsSeq, out AtomicMessageSequence enterModeAmsSeq)
        {
            bool status = false;
            enterModeAmsSeq = null;
            try
            {
                PDMessage enterModeMsg = null;
                status = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurentIterationDetails.msgList,
                    iOccurance, objCurentIterationDetails.iStAmsList, objCurentIterationDetails.iSPAmsList, AMSName.UUT_initiated_Enter_Mode, VDM_CMD.CMD_ENTER_MODE,
                    VDM_CMD_Type.Initiator_Req, ref enterModeMsg, ref enterModeAmsSeq, false, SOP_TYPE.SOP);
                // The timeout check needs both sequences, so it is skipped when no Enter Mode
                // sequence was found.
                if(enterModeAmsSeq != null)
                {
                    ObjValHelp.Validate_Tester_Timeout(valEnterModeSOP, enterModeAmsSeq, discModeAmsSeq, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        #endregion
    }
}
