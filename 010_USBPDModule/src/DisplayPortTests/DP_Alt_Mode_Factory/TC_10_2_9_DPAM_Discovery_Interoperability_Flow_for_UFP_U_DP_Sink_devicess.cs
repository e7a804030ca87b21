/*
 * Checks a captured USB PD trace from a UFP DisplayPort sink for the Discover Identity, Discover
 * SVIDs, Discover Modes and Enter Mode exchanges on SOP and SOP1. PreConfigure only runs the base
 * pre-configuration after a chain of VIF field gates passes. Validate walks the supported PD modes
 * and, for each one, builds a CurrentIterationDetails holding that mode's message and AMS index
 * windows on port A. It then hands the first four mode indices to four step orderings of the same
 * checks. Each step searches the trace starting at the AMS index returned by the step before it,
 * so results chain through AMS indices and shared PDMessage references. All sub-results are folded
 * into one PDTestResult per mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;
using USB_PDModule.DisplayPortTests;
using SelvaDex;
using AppFrameWork;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Relies on the ObjValHelp, ObjTstrUtil and ObjTestResults members inherited from
    /// DPAltModeTestCases. Every method here catches and logs its own exceptions and returns
    /// whatever status it had reached, so callers never see a throw from this class.
    /// </summary>
    class TC_10_2_9_DPAM_Discovery_Interoperability_Flow_for_UFP_U_DP_Sink_devicess : DPAltModeTestCases
    {
        public TC_10_2_9_DPAM_Discovery_Interoperability_Flow_for_UFP_U_DP_Sink_devicess(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        #region Overriden Methods  

        #region PreConfigure()
        /// <summary>
        /// Returns true only when GetApplicableVIFFields passes all its VIF gates and
        /// base.PreConfigure succeeds. If the call throws, retStatus is never assigned and the
        /// method returns false after logging.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retStatus = false;
            try
            {                
                retStatus = GetApplicableVIFFields();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region Configure()
        /// <summary>
        /// Defers fully to the base configuration. A throw is logged and reported as false rather
        /// than propagated.
        /// </summary>
        public override bool Configure()
        {
            bool retStatus = false;
            try
            {
                retStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region Validate()
        /// <summary>
        /// Produces one parent result holding a child "PD3 Mode" result per supported PD mode. Each
        /// child first gets the shared bring-up checks, then the mode-specific discovery and Enter
        /// Mode checks. A child is added even when its checks fail, so the parent always shows one
        /// entry per mode it reached.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Named after the runtime class, so a derived class would report under its own name.
            PDTestResult valTestResultDPAMEntry = new PDTestResult(this.GetType().Name, "");

            try
            {
                // Run before any per-mode work. Its return value is discarded, so a failure there
                // does not change the result built here.
                base.Validate();

                // Only the Count of this dictionary is used below. The loop index k is passed to
                // the index-lookup helpers rather than used as a key into the dictionary.
                Dictionary<int, PDModeDetails> _SuppMode_Details = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // One pass per supported mode. With three supported modes, k takes 0, 1 and 2, and
                // only DPAlternateModeEntry1 to DPAlternateModeEntry3 run.
                for (int k = 0; k < _SuppMode_Details.Count; k++)
                {
                    PDTestResult valTestResultPD3Mode = new PDTestResult("PD3 Mode", "");                    
                    // The AMS list and the message list are read fresh on each pass, but every
                    // pass reads the same port A capture. The mode index k is what narrows each
                    // pass to its own window.
                    List<AtomicMessageSequence> lstAMSUUTPortA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStAmsInd = -1;
                    int iSpAmsInd = -1;
                    // Stays 0 for every mode, so each search below looks for the first matching
                    // occurrence inside that mode's window.
                    int occurance = 0;
                    // Fills the start and stop AMS indices bounding mode k within the port A AMS
                    // list. They start at -1 so they hold that value if the helper leaves them
                    // unset.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(k, out iStAmsInd, out iSpAmsInd, lstAMSUUTPortA);
                    int iStMsgInd;
                    int iSpMsgInd;
                    // Fills the start and stop positions of mode k within the raw message list.
                    // These drive the timing check in BringUp_10_1_2_UFPSOPSOP1.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(k, out iStMsgInd, out iSpMsgInd, msgList);

                    // A fresh object per mode is required because later steps overwrite its
                    // iStAmsList field to move the search start forward. Sharing one object would
                    // leak that shifted start into the next mode.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStMsgInd, iSpMsgInd, lstAMSUUTPortA, iStAmsInd, iSpAmsInd);

                    // Tells the shared bring-up helper to check the Discover Identity, Discover
                    // SVIDs and Discover Modes exchanges.
                    VDMFieldsDataModel objVDMFieldsData = new VDMFieldsDataModel
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true                        
                    };                                        

                    AtomicMessageSequence objBackStAms, objBackSpAms;                    
                    // Its results are written into the mode's result before the switch below. Its
                    // return value is not checked, so the mode-specific checks run even when the
                    // bring-up fails.
                    ObjValHelp.BringUp_10_1_2_UFP_SOP(valTestResultPD3Mode, objVDMFieldsData, objCurrentIterationDetail, occurance, out objBackStAms, out objBackSpAms);
                    
                    // Only k from 0 to 3 has an entry routine. A fifth or later mode gets only the
                    // bring-up results above. The routines' bool results are ignored; their
                    // outcome is carried only inside valTestResultPD3Mode.
                    switch (k)
                    {
                        case 0:
                            DPAlternateModeEntry1(valTestResultPD3Mode, objCurrentIterationDetail, occurance);
                            break;

                        case 1:
                            DPAlternateModeEntry2(valTestResultPD3Mode, objCurrentIterationDetail, occurance);
                            break;

                        case 2:
                            DPAlternateModeEntry3(valTestResultPD3Mode, objCurrentIterationDetail, occurance);
                            break;

                        case 3:
                            DPAlternateModeEntry4(valTestResultPD3Mode, objCurrentIterationDetail, occurance);
                            break;
                    }
                    // Added after the switch, so a mode whose entry routine failed part-way still
                    // contributes whatever sub-results that routine attached.
                    valTestResultDPAMEntry.AddTest(valTestResultPD3Mode);
                }
            }
            catch (Exception ex)
            {
                // A throw here abandons the remaining modes. The modes already added stay in the
                // returned result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valTestResultDPAMEntry;
        }
        #endregion

        #endregion

        #region Supporting Functions

        #region BringUp_10_1_2_UFPSOPSOP1()
        /// <summary>
        /// Runs a fixed chain of checks, where each step runs only if the previous step passed:
        /// timing, SOP1 Discover Identity, tester PD contract, SOP Discover Identity, DPAM version,
        /// modal operation bit, SOP1 Discover SVIDs, SOP1 Discover Modes per SVID, and then SOP
        /// Discover SVIDs and Discover Modes. On full success it moves
        /// objCurrentIterationDetail.iStAmsList to the SOP Discover Modes AMS, so a later Enter
        /// Mode search starts after discovery.
        /// </summary>
        private bool BringUp_10_1_2_UFPSOPSOP1(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            // Starts true, so a branch that ends without assigning a new value, such as a failed
            // version check, leaves the method returning the value set by the last step that ran.
            bool retStatus = true;
            try
            {
                // All results are created up front and appended together at the end in a fixed
                // order. Steps that never ran still appear, in whatever state they were created
                // with.
                var valtVBUSOn_FirstSourceCap = new PDTestResult($"tVBUSOn and tFirstSourceCap check", "");
                var valDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valInitialTesterPDC = new PDTestResult($"Explicit PD Contract check", "");
                var valUUTDiscoverIdentitySOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valUUTDiscoverSVIDSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valUUTDiscoverModesSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");
                var valUUTDiscoverSVIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valUUTDiscoverModesSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");


                //Step 1) tVBUSOn and tFirstSourceCap check
                retStatus = ObjValHelp.Validate_UFPUUT_tVBUSON_tFirstSourceCap(valtVBUSOn_FirstSourceCap, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, objCurrentIterationDetail.iSpMsgList);

                // The timing check uses the message-list window, while every later step uses AMS
                // indices.
                if (retStatus)
                {
                    //Step 2) SOP1 Discover Identity                
                    PDMessage outDiscoverIdentity = null;
                    AtomicMessageSequence outDiscoverIdentityAms = null;
                    // Searches SOP1 Discover Identity requests between the iteration's AMS start
                    // and stop. outDiscoverIdentity keeps the matched message for the modal
                    // operation bit check in step 5, and outDiscoverIdentityAms anchors step 3.
                    retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outDiscoverIdentity, ref outDiscoverIdentityAms, true, SOP_TYPE.SOP1);

                    if (retStatus)
                    {
                        // Step 3) Initial Tester PDC check
                        AtomicMessageSequence influencedUufPortA_Ams;
                        // The contract check starts at the SOP1 Discover Identity AMS index rather
                        // than at the iteration start. Its out AMS is not used further in this
                        // routine.
                        retStatus = ObjValHelp.Initial_Tester_PDC_Check(valInitialTesterPDC, iOccurance, outDiscoverIdentityAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, out influencedUufPortA_Ams);

                        if (retStatus)
                        {
                            //Step 4) SOP Discover Identity(SOP, 10.2.4.4)              
                            PDMessage out_UUTDiscoverIDSOPEntry = null;
                            AtomicMessageSequence out_UUTDiscoverIDSOPAms = null;
                            // The SOP Discover Identity search starts again from the iteration's
                            // AMS start, not from the contract check. Its AMS output becomes the
                            // starting point for SOP1 Discover SVIDs.
                            retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valUUTDiscoverIdentitySOP, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref out_UUTDiscoverIDSOPEntry, ref out_UUTDiscoverIDSOPAms, true, SOP_TYPE.SOP);


                            if (retStatus)
                            {
                                //Step 17) Get the DPAM version from SOP Discover ID message. If not supporting V1.0 then break the execution
                                bool isSupportV10 = false;
                                ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(out_UUTDiscoverIDSOPEntry, valUUTDiscoverIdentitySOP, out isSupportV10);
                                // When the version helper reports false, none of the remaining
                                // steps run. retStatus keeps the true value from step 4, so
                                // DPAlternateModeEntry1 still goes on to the Enter Mode checks.
                                if (isSupportV10)
                                {
                                    //Step 5) Validate the Discover Idenity Response Message for VDM bit = 1
                                    retStatus = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(outDiscoverIdentity, valUUTDiscoverSVIDSOP1, true);

                                    if (retStatus)
                                    {                                        
                                        //Step 6) SOP1 Discover SVIDs
                                        PDMessage outDiscoverSVIDsMsg = null;
                                        AtomicMessageSequence outDiscSVIDAMS = null;
                                        // Starts at the SOP Discover Identity AMS, so only SOP1
                                        // Discover SVIDs exchanges after it can match.
                                        retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valUUTDiscoverSVIDSOP1, objCurrentIterationDetail.msgList, iOccurance, out_UUTDiscoverIDSOPAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outDiscoverSVIDsMsg, ref outDiscSVIDAMS, true, SOP_TYPE.SOP1);
                                        if (retStatus)
                                        {                                         
                                            // Collects the SVIDs from the matched response. The
                                            // loop below runs one SOP1 Discover Modes check per
                                            // entry, in list order.
                                            List<uint> lstPassedSVID = ObjValHelp.GetSVIDList(outDiscoverSVIDsMsg);

                                            // Shared across loop passes by ref, so each pass
                                            // overwrites the message and AMS found by the previous
                                            // pass. After the loop, these hold the last SVID's
                                            // Discover Modes exchange.
                                            PDMessage influencedSVIDMsg_SOP1 = null;
                                            AtomicMessageSequence influencedSVIDAMS_SOP1 = null;

                                            // retStatus is overwritten each pass and there is no
                                            // break, so only the last SVID decides what follows.
                                            // For example, with three SVIDs where the second fails
                                            // and the third passes, retStatus is true after the
                                            // loop.
                                            for (int i = 0; i < lstPassedSVID.Count; i++)
                                            {
                                                //Here DiscoverSVIDResponse message with PASSED status has to be passed to each DiscoverMode request message 
                                                PDTestResult valUUTDiscoverModes = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check for SVID {lstPassedSVID[i]}", "");

                                                // The loop index is used as the occurrence number,
                                                // so SVID i is matched to the i-th Discover Modes
                                                // request after the Discover SVIDs AMS. Each pass
                                                // restarts from that same AMS index.
                                                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valUUTDiscoverModes, objCurrentIterationDetail.msgList, i, outDiscSVIDAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref influencedSVIDMsg_SOP1, ref influencedSVIDAMS_SOP1, true, SOP_TYPE.SOP1);

                                                if (retStatus)
                                                {                                                    
                                                    // Only the SVID equal to PDSpecLimits.DP_SID gets
                                                    // its Discover Modes response compared against the
                                                    // VIF DisplayPort capabilities. Any other SVID is
                                                    // only checked for the sequence itself.
                                                    if (lstPassedSVID[i] == PDSpecLimits.DP_SID)
                                                        ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valUUTDiscoverModes, influencedSVIDMsg_SOP1, false);
                                                }
                                                // Each per-SVID result is nested under the SOP1
                                                // Discover Modes group, whether it passed or failed.
                                                ObjValHelp.AddTestResult(valUUTDiscoverModesSOP1, valUUTDiscoverModes);
                                            }

                                            if(retStatus &&lstPassedSVID.Count>=1)
                                            {
                                                PDMessage outDiscoverModeMsgSOP = null;
                                                AtomicMessageSequence outDiscoverModeMsgSOPAms = null;
                                                // The SOP Discover SVIDs search starts after the
                                                // last SOP1 Discover Modes AMS. This fixes the order
                                                // SOP1 discovery first, then SOP discovery.
                                                retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverSVIDSOP, objCurrentIterationDetail.msgList, iOccurance, influencedSVIDAMS_SOP1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outDiscoverModeMsgSOP, ref outDiscoverModeMsgSOPAms, SOP_TYPE.SOP);
                                                if (retStatus)
                                                {                                                    
                                                    PDMessage outDiscoverModeMessageSOP = null;
                                                    AtomicMessageSequence outDiscoverModeMessageSOPAms = null;
                                                    // Chained from the SOP Discover SVIDs AMS. Its
                                                    // message is then checked for the SVID in the block
                                                    // below.
                                                    retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverModesSOP, objCurrentIterationDetail.msgList, iOccurance, outDiscoverModeMsgSOPAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref outDiscoverModeMessageSOP, ref outDiscoverModeMessageSOPAms, SOP_TYPE.SOP);
                                                    if (retStatus)
                                                    {
                                                        //Step 16) DiscoverMode Response for SOP DP_SID with PASSED status shall be stored from step 15                                                        
                                                        ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(valUUTDiscoverModesSOP, outDiscoverModeMessageSOP);
                                                        // Moves the shared search start past SOP discovery.
                                                        // ValidateEnterModeMessageSOP1SOP reads this field,
                                                        // so Enter Mode exchanges earlier in the trace are
                                                        // not matched.
                                                        objCurrentIterationDetail.iStAmsList = outDiscoverModeMessageSOPAms.AmsIndex;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached both when the SVID list is empty and when
                                                // the last per-SVID check failed. In either case the
                                                // group is marked SKIP with the protocol index of
                                                // the Discover SVIDs response.
                                                valUUTDiscoverModesSOP1.UpdateTestResult(TestResult.SKIP);
                                                valUUTDiscoverModesSOP1.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate SVID's at protocol index {outDiscoverSVIDsMsg.ActualGlobalIndex}");
                                            }
                                        }
                                        else
                                        {
                                            // A failed SOP1 Discover SVIDs search marks the
                                            // earlier SOP Discover Identity result as
                                            // NOT_PERFORMED, not the SVIDs result itself.
                                            valUUTDiscoverIdentitySOP.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                //tVBUSOn_FirstSourceCap
                ObjValHelp.AddTestResult(valTestResult, valtVBUSOn_FirstSourceCap);
                // The append order here sets the order of sub-results in the report and is
                // independent of the order in which the checks ran.
                ObjValHelp.AddTestResult(valTestResult, valDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valInitialTesterPDC);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverIdentitySOP);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverSVIDSOP1);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverModesSOP1);

                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverSVIDSOP);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverModesSOP);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // A throw midway returns the status of the last completed step, and none of the
            // sub-results are appended, because the appends sit after the chain inside the try
            // block.
            return retStatus;
        }
        #endregion          
        
        #region DPAlternateModeEntry1()
        /// <summary>
        /// The flow for mode index 0: the full discovery chain of BringUp_10_1_2_UFPSOPSOP1,
        /// followed by the Enter Mode pair. The Enter Mode results are added only when the bring-up
        /// returns true.
        /// </summary>
        private bool DPAlternateModeEntry1(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            bool retStatus = false;
            try
            {
                // On success this has already moved objCurrentIterationDetail.iStAmsList to the
                // SOP Discover Modes AMS, which sets where the Enter Mode search begins.
                retStatus = BringUp_10_1_2_UFPSOPSOP1(valTestResult, objCurrentIterationDetail, iOccurance);

                if (retStatus)
                {
                    PDTestResult valEnterModeSOP1 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                    PDTestResult valEnterModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                   
                    // Operation on Enter_Mode SOP and SOP1 for DP mode
                    retStatus = ValidateEnterModeMessageSOP1SOP(valEnterModeSOP, valEnterModeSOP1, objCurrentIterationDetail, iOccurance);

                    // The SOP1 result is appended before the SOP result, matching the order in
                    // which ValidateEnterModeMessageSOP1SOP searches them.
                    ObjValHelp.AddTestResult(valTestResult, valEnterModeSOP1);
                    ObjValHelp.AddTestResult(valTestResult, valEnterModeSOP);            
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region DPAlternateModeEntry2()
        /// <summary>
        /// The flow for mode index 1. SOP discovery runs right after the contract check, in the
        /// order Discover Identity, then Discover SVIDs, then Discover Modes for the DP SVID. After
        /// that come the modal operation bit check, SOP1 Discover SVIDs, SOP1 Discover Modes per
        /// SVID, and Enter Mode. Unlike BringUp_10_1_2_UFPSOPSOP1, this flow has no timing check
        /// and no DPAM version check.
        /// </summary>
        private bool DPAlternateModeEntry2(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {                                   
            bool retStatus = false;
            try
            {
                var valDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valInitialTesterPDC = new PDTestResult($"Explicit PD Contract check", "");
                var valUUTDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valUUTDiscoverSVID = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valUUTDiscoverMode = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");
                var valSOP1UUTDiscoverSVID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valSOP1UUTDiscoverMode = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");              
                var valSOP1UUTEnterMode = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                var valUUTEnterMode = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                                
                //Step 1 ==> VALIDATE DISCOVER ID SOP1
                PDMessage outDiscoverIdentityMsg = null;
                AtomicMessageSequence outDiscoverModeIDAms = null;
                // Searches from the iteration's AMS start. The matched message is kept for the
                // modal operation bit check in step 6.
                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outDiscoverIdentityMsg, ref outDiscoverModeIDAms, true, SOP_TYPE.SOP1);

                if (retStatus)
                {
                    // Step 2 ==> Initial Tester PDC Check
                    AtomicMessageSequence influencedUufPortA_Ams;
                    // Unlike BringUp_10_1_2_UFPSOPSOP1, this contract check starts at the
                    // iteration's AMS start rather than at the Discover Identity AMS. Its out AMS
                    // seeds the SOP chain below.
                    retStatus = ObjValHelp.Initial_Tester_PDC_Check(valInitialTesterPDC, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out influencedUufPortA_Ams);

                    if (retStatus)
                    {
                        // Step 3 ==> Validate UUT Discover ID SOP
                        PDMessage outUUTDiscoverIdentityMsg = null;
                        // influencedUufPortA_Ams is passed by ref, so the contract check's AMS
                        // goes in and the SOP Discover Identity AMS comes back in the same
                        // variable. That value becomes the next search start.
                        retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outUUTDiscoverIdentityMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                        if (retStatus)
                        {
                            // Step 4 ==> Validate UUT Discover SVID SOP
                            PDMessage outUUTDiscoverSVIDMsg = null;
                            // Starts at the AMS from SOP Discover Identity and replaces it with
                            // the Discover SVIDs AMS through the same ref variable.
                            retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverSVID, objCurrentIterationDetail.msgList, iOccurance, influencedUufPortA_Ams.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outUUTDiscoverSVIDMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);


                            if (retStatus)
                            {
                                // Finds where the fixed SVID value 65281 sits in the SOP Discover
                                // SVIDs response. A value of -1 means it was not found, and the
                                // else branch marks SOP Discover Modes as SKIP.
                                int svidDPIndex = ObjValHelp.GetParameterPassedSVIDIndex(outUUTDiscoverSVIDMsg, 65281);

                                if (svidDPIndex > -1)
                                {
                                    // Step 5 ==> Validate UUT Discover Mode SOP
                                    PDMessage outUUTDiscoverModeMsg = null;
                                    // The position found above is passed as the occurrence, so the
                                    // search picks the Discover Modes request whose order matches
                                    // that SVID's place in the response list.
                                    retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverMode, objCurrentIterationDetail.msgList, svidDPIndex, influencedUufPortA_Ams.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref outUUTDiscoverModeMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                                    if (retStatus)
                                    {
                                        //Step 6 ==> Validate UUT Discover ID SOP1 and Checking DFP Product VDO Modal Operation bit.
                                        retStatus = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(outDiscoverIdentityMsg, valSOP1UUTDiscoverSVID, true);

                                        // Step 7 restarts from the iteration's AMS start rather
                                        // than after SOP discovery, so the SOP1 exchanges may sit
                                        // anywhere in the mode's window.
                                        if (retStatus)
                                        {
                                            //Step 7 ==> Validate SOP1 Discover SVID for all SVID'S
                                            PDMessage outUUTSOP1DiscoverSVIDMsg = null;
                                            AtomicMessageSequence influencedAMS_SOP1 = null;
                                            retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valSOP1UUTDiscoverSVID, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outUUTSOP1DiscoverSVIDMsg, ref influencedAMS_SOP1, true, SOP_TYPE.SOP1);

                                            if (retStatus)
                                            {
                                                // The same per-SVID loop as in
                                                // BringUp_10_1_2_UFPSOPSOP1. Each pass restarts from
                                                // the SOP1 Discover SVIDs AMS, and the last pass
                                                // decides retStatus.
                                                List<uint> lstPassedSVIDUUTSOP1 = ObjValHelp.GetSVIDList(outUUTSOP1DiscoverSVIDMsg);

                                                PDMessage influencedSVIDMsg_SOP1 = null;
                                                AtomicMessageSequence influencedSVIDAMS_SOP1 = null;
                                                for (int i = 0; i < lstPassedSVIDUUTSOP1.Count; i++)
                                                {
                                                    //Here DiscoverSVIDResponse message with PASSED status has to be passed to each DiscoverMode request message 
                                                    PDTestResult pdFixedRecivedForSW = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check for SVID {lstPassedSVIDUUTSOP1[i]}", "");

                                                    retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(pdFixedRecivedForSW, objCurrentIterationDetail.msgList, i, influencedAMS_SOP1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref influencedSVIDMsg_SOP1, ref influencedSVIDAMS_SOP1, true, SOP_TYPE.SOP1);

                                                    if (retStatus)
                                                    {
                                                        if (lstPassedSVIDUUTSOP1[i] == PDSpecLimits.DP_SID)
                                                            ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(pdFixedRecivedForSW, influencedSVIDMsg_SOP1, false);
                                                    }
                                                    ObjValHelp.AddTestResult(valSOP1UUTDiscoverMode, pdFixedRecivedForSW);
                                                }
                                                
                                                // Enter Mode is not preceded by any update of
                                                // iStAmsList here, so its search starts at the
                                                // iteration's AMS start. Its return value is not
                                                // stored, so retStatus reflects the discovery loop
                                                // only.
                                                if (retStatus && lstPassedSVIDUUTSOP1.Count >= 1)
                                                {
                                                    //Step 9 ==> Validate Enter Mode for SOP and SOP1
                                                    ValidateEnterModeMessageSOP1SOP(valUUTEnterMode, valSOP1UUTEnterMode, objCurrentIterationDetail, iOccurance);
                                                }
                                                else
                                                {
                                                    // Reached for an empty SVID list or a failing last
                                                    // SVID. The message points at the protocol index of
                                                    // the SOP1 Discover SVIDs response.
                                                    valSOP1UUTDiscoverMode.UpdateTestResult(TestResult.SKIP);
                                                    valSOP1UUTDiscoverMode.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate SVID's at protocol index {outUUTSOP1DiscoverSVIDMsg.ActualGlobalIndex}");
                                                }

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Only the SOP Discover Modes result is marked SKIP. The SOP1
                                    // steps after it never run, so their results stay in their
                                    // initial state.
                                    valUUTDiscoverMode.UpdateTestResult(TestResult.SKIP);
                                    valUUTDiscoverMode.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {outUUTDiscoverSVIDMsg.ActualGlobalIndex}");

                                }
                            }
                        }

                    }

                }
                // All nine results are appended regardless of how far the chain got. A throw
                // before this point skips every append for this mode.
                ObjValHelp.AddTestResult(valTestResult, valDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valInitialTesterPDC);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverSVID);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverMode);                
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTDiscoverSVID);
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTDiscoverMode);                
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTEnterMode);
                ObjValHelp.AddTestResult(valTestResult, valUUTEnterMode);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region DPAlternateModeEntry3()
        /// <summary>
        /// The flow for mode index 2. It matches DPAlternateModeEntry2, except that SOP1 Discover
        /// SVIDs is checked before SOP Discover Modes. This exercises a trace where the SOP1 SVID
        /// query comes between the SOP SVID query and the SOP mode query.
        /// </summary>
        private bool DPAlternateModeEntry3(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {                     
            bool retStatus = false;
            try
            {
                var valDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valInitialTesterPDC = new PDTestResult($"Explicit PD Contract check", "");
                var valUUTDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valUUTDiscoverSVID = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valSOP1UUTDiscoverSVID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valUUTDiscoverMode = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");
                var valSOP1UUTDiscoverMode = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");                
                var valSOP1UUTEnterMode = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                var valUUTEnterMode = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                                
                //Step 1 ==> VALIDATE DISCOVER ID SOP1
                PDMessage outDiscoverIdentityMsg = null;
                AtomicMessageSequence outDiscoverModeIDAms = null; 
                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outDiscoverIdentityMsg, ref outDiscoverModeIDAms, true, SOP_TYPE.SOP1);

                if (retStatus)
                {
                    // Step 2 ==> Initial Tester PDC Check
                    AtomicMessageSequence influencedUufPortA_Ams;
                    // As in DPAlternateModeEntry2, the contract check searches from the
                    // iteration's AMS start, and its AMS output anchors the SOP chain.
                    retStatus = ObjValHelp.Initial_Tester_PDC_Check(valInitialTesterPDC, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out influencedUufPortA_Ams);

                    if (retStatus)
                    {
                        // Step 3 ==> Validate UUT Discover ID SOP
                        PDMessage outUUTDiscoverIdentityMsg = null;
                        // The ref variable carries the AMS forward: the contract check's AMS goes
                        // in and the SOP Discover Identity AMS comes out.
                        retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outUUTDiscoverIdentityMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                        if (retStatus)
                        {
                            // Step 4 ==> Validate UUT Discover SVID SOP
                            PDMessage outUUTDiscoverSVIDMsg = null;

                            retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverSVID, objCurrentIterationDetail.msgList, iOccurance, influencedUufPortA_Ams.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outUUTDiscoverSVIDMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                            if (retStatus)
                            {
                                // Looks up the fixed SVID value 65281 in the SOP response. A value
                                // of -1 leads to the SKIP branch for SOP Discover Modes further
                                // down.
                                int svidDPIndex = ObjValHelp.GetParameterPassedSVIDIndex(outUUTDiscoverSVIDMsg, 65281);

                                if (svidDPIndex > -1)
                                {
                                    // Step 5 ==> Validate SOP1 Discover ID for Modal Operation bit
                                    retStatus = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(outDiscoverIdentityMsg, valSOP1UUTDiscoverSVID, true);

                                    if (retStatus)
                                    {
                                        //Step 6 ==> Validate SOP1 Discover SVID
                                        PDMessage outUUTSOP1DiscoverSVIDMsg = null;
                                        AtomicMessageSequence influencedAMS_SOP1 = null;
                                        // The SOP1 search starts at the iteration's AMS start and
                                        // keeps its own AMS in influencedAMS_SOP1. It does not
                                        // alter the SOP chain held in influencedUufPortA_Ams.
                                        retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valSOP1UUTDiscoverSVID, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outUUTSOP1DiscoverSVIDMsg, ref influencedAMS_SOP1, true, SOP_TYPE.SOP1);
                                        if (retStatus)
                                        {
                                            // Step 7 ==> Validate UUT Discover Mode SOP
                                            PDMessage outUUTDiscoverModeMsg = null;
                                            // Resumes the SOP chain from the SOP Discover SVIDs
                                            // AMS. The position of the SVID found earlier selects
                                            // which Discover Modes request is matched.
                                            retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverMode, objCurrentIterationDetail.msgList, svidDPIndex, influencedUufPortA_Ams.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref outUUTDiscoverModeMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                                            if (retStatus)
                                            {
                                                // The SOP1 per-SVID loop runs only after SOP
                                                // Discover Modes has passed. As in the other flows,
                                                // only the last pass sets retStatus.
                                                List<uint> lstPassedSVIDUUTSOP1 = ObjValHelp.GetSVIDList(outUUTSOP1DiscoverSVIDMsg);

                                                PDMessage influencedSVIDMsg_SOP1 = null;
                                                AtomicMessageSequence influencedSVIDAMS_SOP1 = null;
                                                for (int i = 0; i < lstPassedSVIDUUTSOP1.Count; i++)
                                                {
                                                    //Here DiscoverSVIDResponse message with PASSED status has to be passed to each DiscoverMode request message 
                                                    PDTestResult pdFixedRecivedForSW = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check for SVID {lstPassedSVIDUUTSOP1[i]}", "");

                                                    retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(pdFixedRecivedForSW, objCurrentIterationDetail.msgList, i, influencedAMS_SOP1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref influencedSVIDMsg_SOP1, ref influencedSVIDAMS_SOP1, true, SOP_TYPE.SOP1);

                                                    if (retStatus)
                                                    {
                                                        if (lstPassedSVIDUUTSOP1[i] == PDSpecLimits.DP_SID)
                                                            ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(pdFixedRecivedForSW, influencedSVIDMsg_SOP1, false);
                                                    }
                                                    ObjValHelp.AddTestResult(valSOP1UUTDiscoverMode, pdFixedRecivedForSW);
                                                }

                                                // The Enter Mode search again starts at the
                                                // iteration's AMS start, because iStAmsList is not
                                                // moved in this flow, and its return value is
                                                // discarded.
                                                if (retStatus && lstPassedSVIDUUTSOP1.Count >= 1)
                                                {
                                                    //Step 9 ==> Validate Enter Mode for SOP and SOP1
                                                    ValidateEnterModeMessageSOP1SOP(valUUTEnterMode, valSOP1UUTEnterMode, objCurrentIterationDetail, iOccurance);
                                                }
                                                else
                                                {
                                                    valSOP1UUTDiscoverMode.UpdateTestResult(TestResult.SKIP);
                                                    valSOP1UUTDiscoverMode.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate SVID's at protocol index {outUUTSOP1DiscoverSVIDMsg.ActualGlobalIndex}");
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    valUUTDiscoverMode.UpdateTestResult(TestResult.SKIP);
                                    valUUTDiscoverMode.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {outUUTDiscoverSVIDMsg.ActualGlobalIndex}");

                                }
                            }
                        }
                    }
                }
                // The append order differs from DPAlternateModeEntry2 to follow this flow's step
                // order: SOP1 Discover SVIDs comes before SOP Discover Modes.
                ObjValHelp.AddTestResult(valTestResult, valDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valInitialTesterPDC);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverSVID);
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTDiscoverSVID);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverMode);                
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTDiscoverMode);           
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTEnterMode);
                ObjValHelp.AddTestResult(valTestResult, valUUTEnterMode);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region DPAlternateModeEntry4()     
        /// <summary>
        /// The flow for mode index 3. After SOP Discover Identity, it checks the modal operation
        /// bit, then SOP1 Discover SVIDs, then SOP Discover SVIDs, then SOP1 Discover Modes per
        /// SVID, then SOP Discover Modes, then Enter Mode. It is the only flow whose per-SVID loop
        /// stops at the first failure, and it moves the Enter Mode search start to the end of SOP
        /// discovery.
        /// </summary>
        private bool DPAlternateModeEntry4(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            bool retStatus = false;
            try
            {
                var valDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valInitialTesterPDC = new PDTestResult($"Explicit PD Contract check", "");
                var valUUTDiscoverIdentity = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                var valSOP1UUTDiscoverSVID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valUUTDiscoverSVID = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                var valSOP1UUTDiscoverMode = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");
                var valUUTDiscoverMode = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check", "");
                var valSOP1UUTEnterMode = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");
                var valUUTEnterMode = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_MODE.DeclaredName()} check", "");

                //Step 1 ==> VALIDATE DISCOVER ID SOP1
                PDMessage outDiscoverIdentityMsg = null;
                AtomicMessageSequence outDiscoverModeIDAms = null;
                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outDiscoverIdentityMsg, ref outDiscoverModeIDAms, true, SOP_TYPE.SOP1);

                if (retStatus)
                {
                    // Step 2 ==> Initial Tester PDC Check
                    AtomicMessageSequence influencedUufPortA_Ams;
                    // Searches from the iteration's AMS start. The out AMS starts the SOP chain
                    // carried by influencedUufPortA_Ams.
                    retStatus = ObjValHelp.Initial_Tester_PDC_Check(valInitialTesterPDC, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out influencedUufPortA_Ams);

                    if (retStatus)
                    {
                        // Step 3 ==> Validate UUT Discover ID SOP
                        PDMessage outUUTDiscoverIdentityMsg = null;
                        retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverIdentity, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DisocverIdentity, VDM_CMD.Discover_Identity, VDM_CMD_Type.REQ, ref outUUTDiscoverIdentityMsg, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                        if (retStatus)
                        {
                            //Step 4) Validate SOP1 Discover Identity for Modal Operation Bit
                            retStatus = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(outDiscoverIdentityMsg, valSOP1UUTDiscoverSVID, true);

                            if (retStatus)
                            {
                                //Step 5 ==> Validate Discover SVID SOP1
                                PDMessage outUUTDiscoverSVIDMsg = null;
                                AtomicMessageSequence outUUTDiscoverSVIDAms = null;
                                // outUUTDiscoverSVIDAms anchors every per-SVID Discover Modes
                                // search in the loop below.
                                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valSOP1UUTDiscoverSVID, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outUUTDiscoverSVIDMsg, ref outUUTDiscoverSVIDAms, true, SOP_TYPE.SOP1);

                                if (retStatus)
                                {
                                    // Step 6 ==> Validate UUT Discover SVID SOP
                                    PDMessage outUUTDiscoverSVIDMsgSOPEntry = null;

                                    // Continues the SOP chain from the SOP Discover Identity AMS
                                    // held in the ref variable. The Discover SVIDs AMS replaces it
                                    // there.
                                    retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverSVID, objCurrentIterationDetail.msgList, iOccurance, influencedUufPortA_Ams.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverSVID, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.REQ, ref outUUTDiscoverSVIDMsgSOPEntry, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                                    if (retStatus)
                                    {
                                        // A value of -1 for the fixed SVID value 65281 skips both
                                        // the SOP1 per-SVID loop and the SOP Discover Modes step,
                                        // and marks the latter as SKIP.
                                        int svidDPIndex = ObjValHelp.GetParameterPassedSVIDIndex(outUUTDiscoverSVIDMsgSOPEntry, 65281);
                                        if (svidDPIndex > -1)
                                        {
                                            //Step 7 ==> Validate SOP1 Discover Mode for all SVID'S
                                            List<uint> lstPassedSVIDUUTSOP1 = ObjValHelp.GetSVIDList(outUUTDiscoverSVIDMsg);

                                            PDMessage influencedSVIDMsg_SOP1 = null;
                                            AtomicMessageSequence influencedSVIDAMS_SOP1 = null;
                                            
                                            // The loop breaks on the first failed SVID, so
                                            // retStatus is false after the loop whenever any SVID
                                            // failed. For example, with three SVIDs where the
                                            // second fails, the third is never checked and never
                                            // added to the group.
                                            for (int i = 0; i < lstPassedSVIDUUTSOP1.Count; i++)
                                            {
                                                //Here DiscoverSVIDResponse message with PASSED status has to be passed to each DiscoverMode request message 
                                                PDTestResult valUUTDiscoverModeForSW = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_MODES.DeclaredName()} check for SVID {lstPassedSVIDUUTSOP1[i]}", "");

                                                retStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valUUTDiscoverModeForSW, objCurrentIterationDetail.msgList, i, outUUTDiscoverSVIDAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref influencedSVIDMsg_SOP1, ref influencedSVIDAMS_SOP1, true, SOP_TYPE.SOP1);

                                                if (retStatus)
                                                {
                                                    if (lstPassedSVIDUUTSOP1[i] == PDSpecLimits.DP_SID)
                                                        ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valUUTDiscoverModeForSW, influencedSVIDMsg_SOP1, false);
                                                }
                                                ObjValHelp.AddTestResult(valSOP1UUTDiscoverMode, valUUTDiscoverModeForSW);                                                
                                                if (!retStatus)
                                                    break;
                                            }

                                            // Either an empty SVID list or an early break leads to
                                            // the SKIP branch. Only a full pass over a non-empty
                                            // list reaches SOP Discover Modes.
                                            if (retStatus && lstPassedSVIDUUTSOP1.Count >= 1)
                                            {
                                                PDMessage outUUTDiscoverSVIDMsgSOPModeEntry = null;
                                                // The position of the SVID found earlier selects the
                                                // occurrence. The search starts at the SOP Discover
                                                // SVIDs AMS and returns the Discover Modes AMS in
                                                // the same ref variable.
                                                retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valUUTDiscoverMode, objCurrentIterationDetail.msgList, svidDPIndex, influencedUufPortA_Ams.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_DiscoverModes, VDM_CMD.Discover_MODES, VDM_CMD_Type.REQ, ref outUUTDiscoverSVIDMsgSOPModeEntry, ref influencedUufPortA_Ams, SOP_TYPE.SOP);

                                                if (retStatus)
                                                {
                                                    //Step 9 ==> Validate Enter Mode for SOP and SOP1
                                                    objCurrentIterationDetail.iStAmsList = influencedUufPortA_Ams.AmsIndex;
                                                    // The line just above moves the shared search start
                                                    // to the SOP Discover Modes AMS, so Enter Mode is
                                                    // looked for only after discovery. The Enter Mode
                                                    // return value is not stored.
                                                    ValidateEnterModeMessageSOP1SOP(valUUTEnterMode, valSOP1UUTEnterMode, objCurrentIterationDetail, iOccurance);
                                                }

                                            }
                                            else
                                            {
                                                valSOP1UUTDiscoverMode.UpdateTestResult(TestResult.SKIP);
                                                valSOP1UUTDiscoverMode.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate SVID's at protocol index {outUUTDiscoverSVIDMsg.ActualGlobalIndex}");
                                            }
                                        }
                                    }

                                    else
                                    {
                                        valUUTDiscoverMode.UpdateTestResult(TestResult.SKIP);
                                        valUUTDiscoverMode.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {outUUTDiscoverSVIDMsgSOPEntry.ActualGlobalIndex}");

                                    }
                                }
                            }

                        }

                    }

                }
                // The append order follows this flow's step order, and all nine results are
                // attached even when the chain stopped early.
                ObjValHelp.AddTestResult(valTestResult, valDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valInitialTesterPDC);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverIdentity);
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTDiscoverSVID);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverSVID);
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTDiscoverMode);
                ObjValHelp.AddTestResult(valTestResult, valUUTDiscoverMode);
                ObjValHelp.AddTestResult(valTestResult, valSOP1UUTEnterMode);
                ObjValHelp.AddTestResult(valTestResult, valUUTEnterMode);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion
    
        #region ValidateEnterModeMessageSOP1SOP()        
        /// <summary>
        /// Looks for a SOP1 Enter Mode request from iStAmsList onward, then a SOP Enter Mode
        /// request after that AMS. Callers set iStAmsList to control where the search begins.
        /// Returns true only if both exchanges are found. The DP SVID check at the end records into
        /// the result but does not affect the return value.
        /// </summary>
        private bool ValidateEnterModeMessageSOP1SOP(PDTestResult valEnterModeSOP, PDTestResult valEnterModeSOP1, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            bool retStatus = false;
            try
            {
                PDMessage outUUTEnterModeSOP1Msg = null;
                AtomicMessageSequence UUTDiscoverModeSOP1AMS = null;
                // UUTDiscoverModeSOP1AMS receives the SOP1 Enter Mode AMS. Despite its name, it is
                // what fixes the SOP Enter Mode to come after the SOP1 one.
                retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valEnterModeSOP1, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_EnterMode, VDM_CMD.Enter_MODE, VDM_CMD_Type.REQ, ref outUUTEnterModeSOP1Msg, ref UUTDiscoverModeSOP1AMS, SOP_TYPE.SOP1);

                if (retStatus)
                {
                    PDMessage outUUTEnterModeSOPMsg = null;
                    AtomicMessageSequence UUTDiscoverModeSOPAMS = null;
                    // Bounded below by the SOP1 Enter Mode AMS, so a trace where SOP Enter Mode
                    // comes first does not match here.
                    retStatus = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valEnterModeSOP, objCurrentIterationDetail.msgList, iOccurance, UUTDiscoverModeSOP1AMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.UFP_EnterMode, VDM_CMD.Enter_MODE, VDM_CMD_Type.REQ, ref outUUTEnterModeSOPMsg, ref UUTDiscoverModeSOPAMS, SOP_TYPE.SOP);

                    if (retStatus)
                    {
                        // The SOP Enter Mode message is checked for the DP SVID, and the outcome
                        // is written into the SOP1 Enter Mode result.
                        ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(valEnterModeSOP1, outUUTEnterModeSOPMsg);                        
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region GetApplicableVIFFields()
        /// <summary>
        /// Decides whether the case applies to the unit by checking, in order: device type, SOP DP
        /// capability, DPAM version, maximum signaling rate, and then two alternate-mode port
        /// fields. The first gate that fails sets the case to NOT_PERFORMED, names that field and
        /// its value in the description, and returns false. Only when all gates pass does it return
        /// the result of base.PreConfigure.
        /// </summary>
        private bool GetApplicableVIFFields()
        {
            bool retStatus = false;
            try
            {
                // A null model or summary dictionary throws, which is caught below and reported as
                // false without marking the case NOT_PERFORMED.
                VIFOptionalComponentModel objVifOptionalElementModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                Dictionary<int, VIFComplexType> dictVIFComplexType = objVifOptionalElementModel.DisplayPort_Product_Summary;

                DP_Alt_Mode_Device_Type eDPAM_Device_Type;
                SOP_DP_Capability eSOP_DP_Capability;
                DPAM_Version eDPAM_Version;
                // The helper supplies the three enum values checked by the first three gates
                // below.
                ObjValHelp.GetApplicableVIFFields(out eDPAM_Device_Type, out eSOP_DP_Capability, out eDPAM_Version);

                // Reads the signaling-rate element from the first summary entry only. If the
                // dictionary is empty or that element is missing, the value falls back to NA,
                // which fails the rate gate below.
                var maxDpSignalingRateSupport = (Max_DP_Signaling_Rate_Support)(dictVIFComplexType.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.Display_Port_Alt_Mode_Module_Max_DP_Sig_Rate_Support)).FirstOrDefault() ?? Max_DP_Signaling_Rate_Support.NA); 
                // Missing port elements fall back to NA, which fails the PERMITTED checks below
                // and leads to a NOT_PERFORMED result.
                Status VIF_USBC_AlternateModeOperationNotSupported = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USBC_Alternate_Mode_Operation_Not_Supported) ?? Status.NA);
                Status VIF_USAGTAlternateModePermitted = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USAGT_Alternate_Mode_Permitted) ?? Status.NA);

                // Four device types pass this gate. Any other value, NA included, stops here with
                // the device type named in the description.
                if (eDPAM_Device_Type == DP_Alt_Mode_Device_Type.UFP_U_UFP_D ||
                    eDPAM_Device_Type == DP_Alt_Mode_Device_Type.UFP_U_UFP_D_DFP_D ||
                    eDPAM_Device_Type == DP_Alt_Mode_Device_Type.UFP_U_DFP_D ||
                    eDPAM_Device_Type == DP_Alt_Mode_Device_Type.UFP_U_DFP_D_ADP)
                {
                    if (eSOP_DP_Capability == SOP_DP_Capability.SOP_UFP_D_DP_Sink_Capability ||
                        eSOP_DP_Capability == SOP_DP_Capability.SOP_UFP_D_DP_Sink_Capability_SOP1_DFP_D)
                    {
                        if (eDPAM_Version == DPAM_Version.DPAM_V1_0 ||
                            eDPAM_Version == DPAM_Version.DPAM_V1_1)
                        {
                            // Three rate combinations pass. For example, an NA rate from an empty
                            // summary fails this gate and reports NA as the value.
                            if (maxDpSignalingRateSupport == Max_DP_Signaling_Rate_Support.RBR_HBR5 ||
                                maxDpSignalingRateSupport == Max_DP_Signaling_Rate_Support.RBR_HBR5_UHBR10 ||
                                maxDpSignalingRateSupport == Max_DP_Signaling_Rate_Support.RBR_HBR5_UHBR_Unknown_20G)
                            {
                                // This gate passes only when the field named
                                // USBC_Alternate_Mode_Operation_Not_Supported holds PERMITTED.
                                if (VIF_USBC_AlternateModeOperationNotSupported == Status.PERMITTED)
                                {
                                    if (VIF_USAGTAlternateModePermitted == Status.PERMITTED)
                                    {
                                        // Returns immediately with the base pre-configuration
                                        // result. This is the only path on which this method can
                                        // return true.
                                        return(retStatus = base.PreConfigure());
                                    }
                                    else
                                    {
                                        // Sets the test-level result through ObjTestResults, not
                                        // through a per-mode result, because no mode has been
                                        // examined at this stage.
                                        ObjTestResults.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.USAGT_Alternate_Mode_Permitted.DeclaredName()}: {VIF_USAGTAlternateModePermitted.DeclaredName()}");
                                    }
                                }
                                else
                                {
                                    ObjTestResults.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.USBC_Alternate_Mode_Operation_Not_Supported.DeclaredName()}: {VIF_USBC_AlternateModeOperationNotSupported.DeclaredName()}");
                                }
                            }
                            else
                            {
                                ObjTestResults.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Display_Port_Alt_Mode_Module_Max_DP_Sig_Rate_Support.DeclaredName()}: {maxDpSignalingRateSupport}");
                            }
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.NOT_PERFORMED);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Display_Port_Alt_Mode_Module_DPAM_Version.DeclaredName()}: {eDPAM_Version.DeclaredName()}");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NOT_PERFORMED);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Display_Port_Alt_Mode_Module_SOP_DP_Capability.DeclaredName()}: {eSOP_DP_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NOT_PERFORMED);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Display_Port_Alt_Mode_Device_type.DeclaredName()}: {eDPAM_Device_Type.DeclaredName()}");
                }
             }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Reached on every gate failure and after an exception. retStatus is still false on
            // both paths.
            return retStatus;
        }
        #endregion

        #endregion
    }
}
