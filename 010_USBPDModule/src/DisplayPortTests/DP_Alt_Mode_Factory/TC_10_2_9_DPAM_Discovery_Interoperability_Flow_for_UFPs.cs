/*
 * Decides whether a device under test is eligible for a DisplayPort alternate-mode discovery
 * check, then grades a captured USB PD trace against the expected discovery and entry sequence.
 * PreConfigure reads VIF fields and either calls the base pre-configuration or marks the case
 * Skipped. Validate walks each supported PD mode, finds the window of atomic message sequences and
 * messages that belongs to that mode, and hands it to one of four entry methods chosen by the
 * mode's position. Each entry method runs a chain of checks over SOP' and SOP Discover Identity,
 * Discover SVIDs, Discover Modes and Enter Mode, where a later check runs only when the earlier
 * one passed and usually starts its search at the AMS where the earlier one matched. All checks
 * record into their own result objects, which are attached to the iteration result in a fixed
 * order whether or not they ran.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using NorveVo;
using System.Linq;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Test case that reuses the DP alternate-mode base for setup and trace capture and overrides
    /// only the eligibility gate and the per-mode validation.
    /// </summary>
    class TC_10_2_9_DPAM_Discovery_Interoperability_Flow_for_UFPs : DPAltModeTestCases
    {
        /// <summary>
        /// Passes every dependency straight to the base class; the base exposes ObjValHelp,
        /// ObjTstrUtil and ObjTestResults, which every method below uses.
        /// </summary>
        public TC_10_2_9_DPAM_Discovery_Interoperability_Flow_for_UFPs(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPD_Rev2.USBPDConfigHelper objConfigHelper, USBPD_Rev2.PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }


        #region PreConfigure
        /// <summary>
        /// Pre Configure Function for whole Test case
        /// </summary>
        public override bool PreConfigure()
        {
            // Stays false when the VIF gate throws, so an unreadable VIF makes the whole case fail
            // pre-configuration instead of running.
            bool blnResult = false;
            try
            {
                // The result is true only when every VIF gate passes and the base
                // pre-configuration also succeeds; any skipped gate returns false.
                blnResult = GetApplicableVIFFields();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }
        #endregion

        #region Configure

        /// <summary>
        ///  Configure All for this test cases
        /// </summary>
        public override bool Configure()
        {
            // Configure adds nothing of its own; an exception from the base setup is logged and
            // reported as false.
            bool blnResult = false;
            try
            {
                blnResult = base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }
        #endregion

        #region Validate
        /// <summary>
        /// Validation Part for this test case
        /// </summary>

        public override TestCaseHelper.PDTestResult Validate()
        {
            // The overall result is named after the runtime type, and one child result per PD mode
            // is added to it below.
            TestCaseHelper.PDTestResult pdTestResult = new TestCaseHelper.PDTestResult(GetType().Name, "");

            try
            {
                // The base validation runs first for its side effects; its return value is not
                // used, so it cannot stop the per-mode checks.
                base.Validate();
                // Holds one entry per supported PD mode; only its Count is used, and the loop
                // index i, not the dictionary keys, selects both the window and the entry method.
                Dictionary<int, PDModeDetails> PDModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // Each pass grades one PD mode independently; a failure in one mode does not stop
                // later modes from being graded.
                for (int i = 0; i < PDModeDetails.Count; ++i)
                {
                    TestCaseHelper.PDTestResult valTestResult = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                    // The AMS list and the raw message list are both read from port A on every
                    // pass, so all modes search the same capture and differ only in the start and
                    // stop indices computed next.
                    List<AtomicMessageSequence> lstAmsSeq = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> PDMssages = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // iOccurance stays 0 for every call below, so each top-level search looks for
                    // the first matching sequence inside the window.
                    int iStAMSIndex = -1, iSpAMSIndex = -1, iOccurance = 0;
                    // Fills the first and last AMS indices that belong to mode i; both stay -1 if
                    // the helper does not assign them.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMSIndex, out iSpAMSIndex, lstAmsSeq);
                    int iStMsgIndex, iSpMsgIndex;
                    // Fills the first and last raw message indices for mode i, which the tVBUSOn
                    // and tFirstSourceCap timing check in the bring-up path uses.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStMsgIndex, out iSpMsgIndex, PDMssages);
                    // Bundles the lists and the four indices. The entry methods read from this
                    // object, and two of them also move its AMS start index forward so that Enter
                    // Mode is searched only after discovery.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(PDMssages, iStMsgIndex, iSpMsgIndex, lstAmsSeq, iStAMSIndex, iSpAMSIndex);

                    // Modes are mapped by position: mode 0 runs the full bring-up, modes 1 to 3
                    // run the same discovery steps in different SOP and SOP' orders. With five or
                    // more modes, index 4 and above match no case and add an empty result.
                    switch (i)
                    {
                        // The bool each entry method returns is discarded; pass or fail is carried
                        // only by the child results it adds to valTestResult.
                        case 0:
                            DPAlternateModeEntry1(valTestResult, objCurrentIterationDetail, iOccurance);
                            break;
                        case 1:
                            DPAlternateModeEntry2(valTestResult, objCurrentIterationDetail, iOccurance);
                            break;
                        case 2:
                            DPAlternateModeEntry3(valTestResult, objCurrentIterationDetail, iOccurance);
                            break;
                        case 3:
                            DPAlternateModeEntry4(valTestResult, objCurrentIterationDetail, iOccurance);
                            break;
                    }
                    // Added after the dispatch, so a mode's result is present in the report even
                    // when its entry method returned early or threw.
                    pdTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception e)
            {
                // An exception here ends the loop; modes already added keep their results, and
                // later modes get none.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return pdTestResult;
        }

        /// <summary>
        /// Bring-up chain for the first mode. It checks VBUS and first Source Capabilities timing,
        /// then SOP' Discover Identity, the explicit contract, SOP Discover Identity, a DPAM
        /// version match, the SOP' modal-operation bit, SOP' SVIDs and per-SVID modes, and finally
        /// SOP SVIDs and SOP Discover Modes. On full success it moves the iteration's AMS start to
        /// the SOP Discover Modes sequence so the caller's Enter Mode search begins there.
        /// </summary>
        private bool BringUp_10_1_2_UFPSOPSOP1(TestCaseHelper.PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            // Starts true, unlike the entry methods. If the DPAM version flag comes back false,
            // nothing later is checked and the method still returns true.
            bool blnResult = true;
            try
            {
                // Eight result objects are created up front so that every one of them can be
                // attached at the end, even those whose check was never reached.
                TestCaseHelper.PDTestResult valTstRsltVBUSOn_FirstSourceCap = new TestCaseHelper.PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltDiscModeVIF = new TestCaseHelper.PDTestResult("Explicit PD Contract check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");

                // The timing check is the only step that uses the raw message window; every later
                // step searches by AMS index.
                blnResult = ObjValHelp.Validate_UFPUUT_tVBUSON_tFirstSourceCap(valTstRsltVBUSOn_FirstSourceCap, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, objCurrentIterationDetail.iSpMsgList);
                if (blnResult)
                {
                    PDMessage objPDMessage = null;
                    AtomicMessageSequence objAtomicMessageSequence = null;

                    // Finds the first INIT Discover Identity on SOP' within the iteration's AMS
                    // window. The matching message and sequence come back through the two ref
                    // arguments and are reused below.
                    blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage, ref objAtomicMessageSequence, true, SOP_TYPE.eSOPPrime);
                    if (blnResult)
                    {
                        AtomicMessageSequence objNextAMS = null;
                        // The explicit contract check starts at the AMS where SOP' Discover
                        // Identity matched, not at the window start. Its objNextAMS output is not
                        // used in this method.
                        blnResult = ObjValHelp.Initial_Tester_PDC_Check(valTstRsltDiscModeVIF, iOccurance, objAtomicMessageSequence.AmsIndex, objCurrentIterationDetail.iSPAmsList, out objNextAMS);
                        if (blnResult)
                        {

                            PDMessage objPDMessage_UFP_DiscID = null;
                            AtomicMessageSequence objAtomicMessageSequence_UFP_DiscID = null;

                            // SOP Discover Identity is searched again from the window start, so it
                            // may come before the SOP' one in the capture.
                            blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscID, ref objAtomicMessageSequence_UFP_DiscID, true, SOP_TYPE.eSOP);
                            if (blnResult)
                            {
                                bool Matches_Auth11 = false;
                                // Reads the DPAM version from the SOP Discover Identity message
                                // and records the outcome in the SOP Discover Identity result. The
                                // out flag decides whether the rest of the chain runs.
                                ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(objPDMessage_UFP_DiscID, valTstRsltUFPDiscIDCmd_SOP, out Matches_Auth11);
                                if (Matches_Auth11)
                                {
                                    // Checks the modal-operation bit on the SOP' Discover Identity
                                    // message captured earlier in objPDMessage. The outcome is
                                    // recorded under the SOP' Discover SVIDs result, because a
                                    // failing bit prevents that check from running.
                                    blnResult = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(objPDMessage, valTstRsltUFPDiscSVIDCmd_SOP1, true);
                                    if (blnResult)
                                    {
                                        PDMessage objPDMessage_UFP_DiscSVID = null;
                                        AtomicMessageSequence objAtomicMessageSequence_UFP_DiscSVID = null;

                                        // SOP' Discover SVIDs is searched starting from the AMS
                                        // where SOP Discover Identity matched, which enforces that
                                        // order in the trace.
                                        blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP1, objCurrentIterationDetail.msgList, iOccurance, objAtomicMessageSequence_UFP_DiscID.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID, ref objAtomicMessageSequence_UFP_DiscSVID, true, SOP_TYPE.eSOPPrime);
                                        if (blnResult)
                                        {
                                            // The SVIDs reported in the SOP' Discover SVIDs
                                            // exchange decide how many SOP' Discover Modes
                                            // exchanges are expected.
                                            List<uint> lstSVIDs = ObjValHelp.GetSVIDList(objPDMessage_UFP_DiscSVID);
                                            PDMessage objPDMessage_UFP_DiscMode = null;
                                            AtomicMessageSequence objAtomicMessageSequence_UFP_DiscMode = null;

                                            // One Discover Modes exchange per SVID. For SVIDs [A,
                                            // DP_SID], occurrence 0 is matched for A and
                                            // occurrence 1 for DP_SID, both counted from the
                                            // Discover SVIDs AMS.
                                            for (int i = 0; i < lstSVIDs.Count; i++)
                                            {
                                                TestCaseHelper.PDTestResult valTestResult_UFP_DiscMode = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check for SVID {lstSVIDs[i]}", "");
                                                // Passes the loop index as the occurrence, so the
                                                // i-th Discover Modes after Discover SVIDs is
                                                // expected to belong to the i-th SVID. The shared
                                                // ref variables end up holding whatever the last
                                                // iteration assigned.
                                                blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult_UFP_DiscMode, objCurrentIterationDetail.msgList, i, objAtomicMessageSequence_UFP_DiscSVID.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscMode, ref objAtomicMessageSequence_UFP_DiscMode, true, SOP_TYPE.eSOPPrime);
                                                // Only the DisplayPort SVID's Discover Modes
                                                // response is further compared with the VIF SOP' DP
                                                // capabilities.
                                                if (blnResult && lstSVIDs[i] == PDSpecLimits.DP_SID)
                                                {
                                                    ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valTestResult_UFP_DiscMode, objPDMessage_UFP_DiscMode);
                                                }
                                                // Each per-SVID result is nested under the single
                                                // SOP' Discover Modes result, so a failure for any
                                                // SVID appears in that group.
                                                ObjValHelp.AddTestResult(valTstRsltUFPDiscModeCmd_SOP1, valTestResult_UFP_DiscMode);
                                            }
                                            // blnResult here reflects only the last SVID, because
                                            // each loop pass overwrites it. An empty SVID list or
                                            // a failed last SVID both take the else branch.
                                            if (blnResult && lstSVIDs.Count >= 1)
                                            {
                                                PDMessage objTempPDMessage = null;
                                                AtomicMessageSequence objTempAtomicMessageSequence = null;
                                                // SOP Discover SVIDs is searched from the AMS of the
                                                // last SOP' Discover Modes match, so it must come
                                                // after all SOP' mode discovery.
                                                blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objAtomicMessageSequence_UFP_DiscMode.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objTempPDMessage, ref objTempAtomicMessageSequence);
                                                if (blnResult)
                                                {

                                                    PDMessage objTempPDMessage_UFPDMCheck = null;
                                                    AtomicMessageSequence objTempAtomicMessageSequence_UFPDMCheck = null;
                                                    // SOP Discover Modes is searched from the AMS where
                                                    // SOP Discover SVIDs matched, using the same
                                                    // occurrence 0 as the other top-level steps.
                                                    blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscModeCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objTempAtomicMessageSequence.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objTempPDMessage_UFPDMCheck, ref objTempAtomicMessageSequence_UFPDMCheck);
                                                    if (blnResult)
                                                    {
                                                        // Checks the SOP Discover Modes message for the DP
                                                        // SVID and records the outcome in the same SOP
                                                        // Discover Modes result.
                                                        ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(valTstRsltUFPDiscModeCmd_SOP, objTempPDMessage_UFPDMCheck);
                                                        // Moves the shared AMS start forward so the caller's
                                                        // Enter Mode search cannot match anything before SOP
                                                        // Discover Modes. This change stays on
                                                        // objCurrentIterationDetail after the method
                                                        // returns.
                                                        objCurrentIterationDetail.iStAmsList = objTempAtomicMessageSequence_UFPDMCheck.AmsIndex;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when no SVIDs were listed or the last
                                                // per-SVID check failed; the message cites the
                                                // protocol index of the SOP' Discover SVIDs message.
                                                valTstRsltUFPDiscModeCmd_SOP1.UpdateTestResult(TestResult.FAIL);
                                                valTstRsltUFPDiscModeCmd_SOP1.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate SVID's at protocol index {objPDMessage_UFP_DiscSVID.ActualGlobalIndex}", -1, false);
                                            }
                                        }
                                        else
                                        {
                                            // A failed SOP' Discover SVIDs search marks the SOP
                                            // Discover Identity result as Skipped; the SOP'
                                            // Discover SVIDs result keeps whatever its own search
                                            // recorded.
                                            valTstRsltUFPDiscIDCmd_SOP.UpdateTestResult(TestResult.Skipped);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The fixed attach order sets the order of the report lines; results for checks
                // that never ran are attached as constructed.
                ObjValHelp.AddTestResult(valTestResult, valTstRsltVBUSOn_FirstSourceCap);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltDiscModeVIF);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            // The value returned is the outcome of the last check actually reached, or its value
            // when an exception was thrown.
            return blnResult;
        }
        /// <summary>
        /// Validation Part for all Test Case Bring Up
        /// </summary>

        private bool DPAlternateModeEntry1(TestCaseHelper.PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            // Mode-0 path: the Enter Mode checks are created and attached only when the whole
            // bring-up passed, so a failed bring-up leaves no Enter Mode lines in the report.
            bool blnResult = false;

            try
            {
                // On success, the bring-up has already moved objCurrentIterationDetail.iStAmsList
                // to the SOP Discover Modes sequence, and the Enter Mode search below starts from
                // there.
                blnResult = BringUp_10_1_2_UFPSOPSOP1(valTestResult, objCurrentIterationDetail, iOccurance);
                if (blnResult)
                {
                    // Despite its name, this result covers SOP' Enter Mode; it is passed as the
                    // second argument, which the helper treats as the SOP' result.
                    TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");
                    TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");
                    // The return value becomes this method's result, but Validate ignores it; only
                    // the attached results count.
                    blnResult = ValidateEnterModeMessageSOP1SOP(valTstRsltUFPDiscModeCmd_SOP, valTstRsltUFPDiscModeCmd_SOP1, objCurrentIterationDetail, iOccurance);
                    ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP1);
                    ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }

        /// <summary>
        /// Mode-1 path: SOP' Discover Identity and the explicit contract come first, then the full
        /// SOP discovery (Identity, SVIDs, DP Discover Modes), then SOP' SVIDs and per-SVID modes,
        /// then Enter Mode. Unlike the bring-up, there is no timing or DPAM version check, and the
        /// AMS start is never moved before Enter Mode.
        /// </summary>
        private bool DPAlternateModeEntry2(TestCaseHelper.PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            bool blnResult = false;
            try
            {
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltDiscModeVIF = new TestCaseHelper.PDTestResult("Explicit PD Contract check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTestResult_UFP_EnterModeSOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTestResult_UFP_EnterModeSOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");

                PDMessage objPDMessage = null;
                AtomicMessageSequence objAtomicMessageSequence = null;

                // First INIT Discover Identity on SOP' within the window. Its message is kept in
                // objPDMessage for the modal-operation check further down.
                blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage, ref objAtomicMessageSequence, true, SOP_TYPE.eSOPPrime);
                if (blnResult)
                {
                    AtomicMessageSequence objNextAMS = null;
                    // Unlike the bring-up, the contract check starts at the window start rather
                    // than after SOP' Discover Identity. The AMS it returns becomes the cursor for
                    // the SOP-side steps.
                    blnResult = ObjValHelp.Initial_Tester_PDC_Check(valTstRsltDiscModeVIF, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out objNextAMS);
                    if (blnResult)
                    {
                        PDMessage objPDMessage_UFP_DiscID = null;
                        // objNextAMS is passed by ref both as the cursor and as the output, so
                        // each SOP-side step leaves it on the sequence it matched and the next
                        // step searches from objNextAMS.AmsIndex.
                        blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscID, ref objNextAMS, SOP_TYPE.eSOP);
                        if (blnResult)
                        {
                            PDMessage objPDMessage_UFP_DiscSVID = null;
                            // SOP Discover SVIDs must follow SOP Discover Identity, because the
                            // search starts at the AMS that step left in objNextAMS.
                            blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objNextAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID, ref objNextAMS);
                            if (blnResult)
                            {

                                // Position of the DisplayPort SVID in the SOP Discover SVIDs
                                // message, or -1 when absent. For SVIDs [A, DP_SID] it is 1, so
                                // the second Discover Modes is the one expected to carry DP.
                                int iIndex = ObjValHelp.GetParameterPassedSVIDIndex(objPDMessage_UFP_DiscSVID, PDSpecLimits.DP_SID);
                                if (iIndex > -1)
                                {
                                    PDMessage objPDMessage_UFP_DiscMode = null;
                                    // Uses the DP SVID's position as the occurrence, so with
                                    // iIndex 1 the helper skips the first Discover Modes after
                                    // Discover SVIDs and validates the second.
                                    blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscModeCmd_SOP, objCurrentIterationDetail.msgList, iIndex, objNextAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscMode, ref objNextAMS);
                                    if (blnResult)
                                    {
                                        // Modal-operation bit on the SOP' Discover Identity
                                        // message found at the start; the outcome is recorded
                                        // under the SOP' Discover SVIDs result.
                                        blnResult = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(objPDMessage, valTstRsltUFPDiscSVIDCmd_SOP1, true);
                                        if (blnResult)
                                        {
                                            PDMessage objPDMessage_UFP_DiscSVID_SOP1 = null;
                                            AtomicMessageSequence objAtomicMessageSequence_UFP_DiscSVID_SOP1 = null;
                                            // SOP' Discover SVIDs is searched from the window
                                            // start, not after the SOP steps, so its position
                                            // relative to SOP discovery is not enforced.
                                            blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP1, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID_SOP1, ref objAtomicMessageSequence_UFP_DiscSVID_SOP1, true, SOP_TYPE.eSOPPrime);
                                            if (blnResult)
                                            {
                                                List<uint> lstSVIDs = ObjValHelp.GetSVIDList(objPDMessage_UFP_DiscSVID_SOP1);

                                                PDMessage objPDMessage_UFP_DiscMode_SOP1 = null;
                                                AtomicMessageSequence objAtomicMessageSequence_UFP_DiscMode_SOP1 = null;
                                                // Same per-SVID scheme as in the bring-up: the i-th
                                                // SOP' Discover Modes after SOP' Discover SVIDs must
                                                // belong to the i-th SVID, and blnResult ends up
                                                // holding the last one's outcome.
                                                for (int i = 0; i < lstSVIDs.Count; i++)
                                                {
                                                    TestCaseHelper.PDTestResult valTestResult_UFP_DiscMode1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check for SVID {lstSVIDs[i]}", "");
                                                    blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult_UFP_DiscMode1, objCurrentIterationDetail.msgList, i, objAtomicMessageSequence_UFP_DiscSVID_SOP1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscMode_SOP1, ref objAtomicMessageSequence_UFP_DiscMode_SOP1, true, SOP_TYPE.eSOPPrime);
                                                    if (blnResult && lstSVIDs[i] == PDSpecLimits.DP_SID)
                                                    {
                                                        ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valTestResult_UFP_DiscMode1, objPDMessage_UFP_DiscMode_SOP1);
                                                    }
                                                    ObjValHelp.AddTestResult(valTstRsltUFPDiscModeCmd_SOP1, valTestResult_UFP_DiscMode1);
                                                }
                                                // Enter Mode is checked only when SVIDs were listed
                                                // and the last per-SVID check passed. Its return
                                                // value is ignored, so this method's result comes
                                                // from the per-SVID loop.
                                                if (blnResult && lstSVIDs.Count >= 1)
                                                {
                                                    // iStAmsList was never moved in this path, so both
                                                    // Enter Mode searches start at the window start.
                                                    ValidateEnterModeMessageSOP1SOP(valTestResult_UFP_EnterModeSOP, valTestResult_UFP_EnterModeSOP1, objCurrentIterationDetail, iOccurance);
                                                }
                                                else
                                                {
                                                    // Covers both an empty SOP' SVID list and a failed
                                                    // last per-SVID check, citing the SOP' Discover
                                                    // SVIDs message's protocol index.
                                                    valTstRsltUFPDiscModeCmd_SOP1.UpdateTestResult(TestResult.FAIL);
                                                    valTstRsltUFPDiscModeCmd_SOP1.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate SVID's at protocol index {objPDMessage_UFP_DiscSVID_SOP1.ActualGlobalIndex}", -1, false);
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // The UUT's SOP Discover SVIDs did not list the DisplayPort
                                    // SVID, so SOP Discover Modes is failed without searching and
                                    // the SOP' steps are not reached.
                                    valTstRsltUFPDiscModeCmd_SOP.UpdateTestResult(TestResult.FAIL);
                                    valTstRsltUFPDiscModeCmd_SOP.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {objPDMessage_UFP_DiscSVID.ActualGlobalIndex}", -1, false);
                                }
                            }
                        }

                    }


                }
                // Nine results are attached in a fixed order whatever happened, so the report
                // always has the same shape for this mode.
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltDiscModeVIF);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTestResult_UFP_EnterModeSOP1);
                ObjValHelp.AddTestResult(valTestResult, valTestResult_UFP_EnterModeSOP);

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }
        /// <summary>
        /// Validation Part for all Test Case Bring Up
        /// </summary>


        private bool DPAlternateModeEntry3(TestCaseHelper.PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            // Mode-2 path: like mode 1, except that SOP' Discover SVIDs is checked between SOP
            // Discover SVIDs and SOP Discover Modes. The SOP Discover Modes search therefore
            // happens only after SOP' SVIDs has passed.
            bool blnResult = false;
            try
            {
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltDiscModeVIF = new TestCaseHelper.PDTestResult("Explicit PD Contract check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTestResult_UFP_EnterModeSOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTestResult_UFP_EnterModeSOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");

                PDMessage objPDMessage = null;
                AtomicMessageSequence objAtomicMessageSequence = null;

                // First INIT SOP' Discover Identity within the window; its message is used later
                // for the modal-operation bit.
                blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage, ref objAtomicMessageSequence, true, SOP_TYPE.eSOPPrime);
                if (blnResult)
                {
                    AtomicMessageSequence objNextAMS = null;
                    // Starts at the window start and returns the cursor that the SOP-side searches
                    // advance.
                    blnResult = ObjValHelp.Initial_Tester_PDC_Check(valTstRsltDiscModeVIF, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out objNextAMS);
                    if (blnResult)
                    {
                        PDMessage objPDMessage_UFP_DiscID = null;
                        // Called without an SOP type argument, as are the other SOP-side calls in
                        // this path; the result and cursor come back through the ref arguments.
                        blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscID, ref objNextAMS);
                        if (blnResult)
                        {

                            PDMessage objPDMessage_UFP_DiscSVID = null;
                            blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objNextAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID, ref objNextAMS);
                            if (blnResult)
                            {
                                // -1 means the DisplayPort SVID is missing from SOP Discover
                                // SVIDs, which fails SOP Discover Modes at once.
                                int iIndex = ObjValHelp.GetParameterPassedSVIDIndex(objPDMessage_UFP_DiscSVID, PDSpecLimits.DP_SID);
                                if (iIndex > -1)
                                {
                                    // Must pass before SOP' Discover SVIDs is searched; the
                                    // outcome is recorded under that SOP' result.
                                    blnResult = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(objPDMessage, valTstRsltUFPDiscSVIDCmd_SOP1, true);
                                    if (blnResult)
                                    {
                                        PDMessage objPDMessage_UFP_DiscSVID1 = null;
                                        AtomicMessageSequence objAtomicMessageSequence_UFP_DiscSVID1 = null;
                                        // Searched from the window start; the matched AMS becomes
                                        // the base for the SOP' per-SVID Discover Modes searches.
                                        blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP1, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID1, ref objAtomicMessageSequence_UFP_DiscSVID1, true, SOP_TYPE.eSOPPrime);
                                        if (blnResult)
                                        {
                                            PDMessage objPDMessage_UFP_DiscMode = null;
                                            // SOP Discover Modes still continues from the SOP-side
                                            // cursor in objNextAMS, so the SOP' search in between
                                            // does not move it.
                                            blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscModeCmd_SOP, objCurrentIterationDetail.msgList, iIndex, objNextAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscMode, ref objNextAMS);
                                            if (blnResult)
                                            {
                                                // The SVID list comes from the SOP' Discover SVIDs
                                                // message, not from the SOP one used for iIndex.
                                                List<uint> lstSVIDs = ObjValHelp.GetSVIDList(objPDMessage_UFP_DiscSVID1);

                                                PDMessage objPDMessage_UFP_DiscMode_SOP1 = null;
                                                AtomicMessageSequence objAtomicMessageSequence_UFP_DiscMode_SOP1 = null;
                                                // Each SVID's SOP' Discover Modes is matched by
                                                // occurrence i from the SOP' Discover SVIDs AMS;
                                                // later passes overwrite blnResult, so only the last
                                                // one decides what follows.
                                                for (int i = 0; i < lstSVIDs.Count; i++)
                                                {
                                                    TestCaseHelper.PDTestResult valTestResult_UFP_DiscMode1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check for SVID {lstSVIDs[i]}", "");
                                                    blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult_UFP_DiscMode1, objCurrentIterationDetail.msgList, i, objAtomicMessageSequence_UFP_DiscSVID1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscMode_SOP1, ref objAtomicMessageSequence_UFP_DiscMode_SOP1, true, SOP_TYPE.eSOPPrime);
                                                    if (blnResult && lstSVIDs[i] == PDSpecLimits.DP_SID)
                                                    {
                                                        ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valTestResult_UFP_DiscMode1, objPDMessage_UFP_DiscMode_SOP1);
                                                    }
                                                    ObjValHelp.AddTestResult(valTstRsltUFPDiscModeCmd_SOP1, valTestResult_UFP_DiscMode1);
                                                }
                                                // Enter Mode runs only with a non-empty SVID list
                                                // and a passing last SVID; its return value is not
                                                // kept.
                                                if (blnResult && lstSVIDs.Count >= 1)
                                                {
                                                    // iStAmsList is unchanged here as well, so Enter
                                                    // Mode is searched from the window start.
                                                    ValidateEnterModeMessageSOP1SOP(valTestResult_UFP_EnterModeSOP, valTestResult_UFP_EnterModeSOP1, objCurrentIterationDetail, iOccurance);
                                                }
                                                else
                                                {
                                                    // Same failure text as the other paths, citing the
                                                    // SOP' Discover SVIDs message.
                                                    valTstRsltUFPDiscModeCmd_SOP1.UpdateTestResult(TestResult.FAIL);
                                                    valTstRsltUFPDiscModeCmd_SOP1.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate SVID's at protocol index {objPDMessage_UFP_DiscSVID1.ActualGlobalIndex}", -1, false);
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // No DisplayPort SVID in SOP Discover SVIDs: SOP Discover
                                    // Modes is failed and the SOP' checks are skipped.
                                    valTstRsltUFPDiscModeCmd_SOP.UpdateTestResult(TestResult.FAIL);
                                    valTstRsltUFPDiscModeCmd_SOP.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {objPDMessage_UFP_DiscSVID.ActualGlobalIndex}", -1, false);
                                }
                            }
                        }

                    }
                }
                // Attached in a fixed order; unreached checks appear as constructed.
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltDiscModeVIF);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTestResult_UFP_EnterModeSOP1);
                ObjValHelp.AddTestResult(valTestResult, valTestResult_UFP_EnterModeSOP);

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }

        /// <summary>
        /// Mode-3 path: SOP' Discover SVIDs is checked before SOP Discover SVIDs, the SOP' per-SVID
        /// loop stops at the first failure, and SOP Discover Modes comes last. Like the bring-up,
        /// it moves the AMS start forward before the Enter Mode search.
        /// </summary>
        private bool DPAlternateModeEntry4(TestCaseHelper.PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            bool blnResult = false;
            try
            {
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltDiscModeVIF = new TestCaseHelper.PDTestResult("Explicit PD Contract check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverIdentity.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscSVIDCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DisocverSVIDs.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTstRsltUFPDiscModeCmd_SOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTestResult_UFP_EnterModeSOP1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");
                TestCaseHelper.PDTestResult valTestResult_UFP_EnterModeSOP = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOP.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check", "");

                PDMessage objPDMessage = null;
                AtomicMessageSequence objAtomicMessageSequence = null;

                // First INIT SOP' Discover Identity within the window, kept for the
                // modal-operation check.
                blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage, ref objAtomicMessageSequence, true, SOP_TYPE.eSOPPrime);
                if (blnResult)
                {
                    AtomicMessageSequence objNextAMS = null;
                    // The contract check returns the cursor that SOP Discover Identity and the
                    // later SOP steps advance.
                    blnResult = ObjValHelp.Initial_Tester_PDC_Check(valTstRsltDiscModeVIF, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out objNextAMS);
                    if (blnResult)
                    {
                        PDMessage objPDMessage_UFP_DiscID = null;
                        // SOP Discover Identity must follow the contract sequence, because the
                        // cursor starts at the AMS the contract check returned.
                        blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverID, VDM_CMD.DisocverIdentity, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscID, ref objNextAMS);
                        if (blnResult)
                        {
                            // The modal-operation bit is checked right after SOP Discover Identity
                            // and before any SVID discovery in this path.
                            blnResult = ObjValHelp.Validate_UUT_DiscID_Resp_ModalOperationBit(objPDMessage, valTstRsltUFPDiscSVIDCmd_SOP1, true);
                            if (blnResult)
                            {
                                PDMessage objPDMessage_UFP_DiscSVID1 = null;
                                AtomicMessageSequence objAtomicMessageSequence_UFP_DiscSVID1 = null;

                                // SOP' Discover SVIDs is searched from the window start; its AMS
                                // is the base for the per-SVID loop.
                                blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP1, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID1, ref objAtomicMessageSequence_UFP_DiscSVID1, true, SOP_TYPE.eSOPPrime);
                                if (blnResult)
                                {
                                    PDMessage objPDMessage_UFP_DiscSVID = null;
                                    // SOP Discover SVIDs continues from the SOP cursor, so its
                                    // order relative to the SOP' exchange is not enforced.
                                    blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscSVIDCmd_SOP, objCurrentIterationDetail.msgList, iOccurance, objNextAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverSVID, VDM_CMD.DisocverSVIDs, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscSVID, ref objNextAMS);
                                    if (blnResult)
                                    {

                                        // DP SVID position in the SOP Discover SVIDs message; it
                                        // becomes the occurrence for SOP Discover Modes below.
                                        int iIndex = ObjValHelp.GetParameterPassedSVIDIndex(objPDMessage_UFP_DiscSVID, PDSpecLimits.DP_SID);
                                        if (iIndex > -1)
                                        {
                                            // As in the other paths, the per-SVID loop uses the
                                            // SOP' SVID list.
                                            List<uint> lstSVIDs = ObjValHelp.GetSVIDList(objPDMessage_UFP_DiscSVID1);

                                            PDMessage objPDMessage_UFP_DiscMode_SOP1 = null;
                                            AtomicMessageSequence objAtomicMessageSequence_UFP_DiscMode_SOP1 = null;
                                            // Unlike the other paths, the loop ends at the first
                                            // failing SVID, so later SVIDs get no result and
                                            // blnResult stays false.
                                            for (int i = 0; i < lstSVIDs.Count; i++)
                                            {
                                                TestCaseHelper.PDTestResult valTestResult_UFP_DiscMode1 = new TestCaseHelper.PDTestResult($"{SOP_TYPE.eSOPPrime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check for SVID {lstSVIDs[i]}", "");
                                                blnResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult_UFP_DiscMode1, objCurrentIterationDetail.msgList, i, objAtomicMessageSequence_UFP_DiscSVID1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objPDMessage_UFP_DiscMode_SOP1, ref objAtomicMessageSequence_UFP_DiscMode_SOP1, true, SOP_TYPE.eSOPPrime);
                                                if (blnResult && lstSVIDs[i] == PDSpecLimits.DP_SID)
                                                {
                                                    ObjValHelp.ValidationDiscoverModeWithVIFSOPPDPCaps(valTestResult_UFP_DiscMode1, objPDMessage_UFP_DiscMode_SOP1);
                                                }
                                                ObjValHelp.AddTestResult(valTstRsltUFPDiscModeCmd_SOP1, valTestResult_UFP_DiscMode1);
                                                // Stops after the failing SVID's result has been
                                                // attached, so the failure is still reported.
                                                if (!blnResult)
                                                {
                                                    break;
                                                }
                                            }
                                            // Reached with blnResult true only when every SVID
                                            // passed; an empty list also takes the else branch.
                                            if (blnResult && lstSVIDs.Count >= 1)
                                            {
                                                PDMessage objTempPDMessage_UFPDMCheck = null;

                                                // SOP Discover Modes is searched last, from the SOP
                                                // cursor, at the DP SVID's occurrence; with iIndex 0
                                                // the first Discover Modes after SOP Discover SVIDs
                                                // is taken.
                                                blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valTstRsltUFPDiscModeCmd_SOP, objCurrentIterationDetail.msgList, iIndex, objNextAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eDiscoverMode, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref objTempPDMessage_UFPDMCheck, ref objNextAMS);
                                                if (blnResult)
                                                {
                                                    // Moves the shared AMS start to the SOP Discover
                                                    // Modes sequence so the Enter Mode search cannot
                                                    // match anything earlier.
                                                    objCurrentIterationDetail.iStAmsList = objNextAMS.AmsIndex;
                                                    ValidateEnterModeMessageSOP1SOP(valTestResult_UFP_EnterModeSOP, valTestResult_UFP_EnterModeSOP1, objCurrentIterationDetail, iOccurance);
                                                }
                                            }
                                            else
                                            {
                                                // Empty SOP' SVID list or a failing SVID: SOP'
                                                // Discover Modes is failed, citing the SOP' Discover
                                                // SVIDs message.
                                                valTstRsltUFPDiscModeCmd_SOP1.UpdateTestResult(TestResult.FAIL);
                                                valTstRsltUFPDiscModeCmd_SOP1.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate SVID's at protocol index {objPDMessage_UFP_DiscSVID1.ActualGlobalIndex}", -1, false);
                                            }
                                        }
                                        else
                                        {
                                            // No DisplayPort SVID in SOP Discover SVIDs; the SOP'
                                            // per-SVID checks and Enter Mode are not reached.
                                            valTstRsltUFPDiscModeCmd_SOP.UpdateTestResult(TestResult.FAIL);
                                            valTstRsltUFPDiscModeCmd_SOP.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {objPDMessage_UFP_DiscSVID.ActualGlobalIndex}", -1, false);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                // Same fixed attach order pattern, with the SOP' SVIDs result placed before the
                // SOP one to match this path's order.
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltDiscModeVIF);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscSVIDCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP1);
                ObjValHelp.AddTestResult(valTestResult, valTstRsltUFPDiscModeCmd_SOP);
                ObjValHelp.AddTestResult(valTestResult, valTestResult_UFP_EnterModeSOP1);
                ObjValHelp.AddTestResult(valTestResult, valTestResult_UFP_EnterModeSOP);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }

        /// <summary>
        /// Shared Enter Mode check. It finds SOP' Enter Mode from
        /// objCurrentIterationDetail.iStAmsList, then SOP Enter Mode after it, and then checks the
        /// SOP Enter Mode message for the DP SVID. The first result argument is for SOP and the
        /// second for SOP'.
        /// </summary>
        private bool ValidateEnterModeMessageSOP1SOP(TestCaseHelper.PDTestResult valEnterModeSOP, TestCaseHelper.PDTestResult valEnterModeSOP1, CurrentIterationDetails objCurrentIterationDetail, int iOccurance)
        {
            bool blnResult = false;
            try
            {
                PDMessage objTempPDMessage_UFP_EnterMode1 = null;
                AtomicMessageSequence objTempAtomicMessageSequence_UFP_EnterMode1 = null;
                // The search starts at the iteration's current AMS start, which the bring-up and
                // mode-3 paths move forward and modes 1 and 2 leave at the window start.
                blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valEnterModeSOP1, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.eEnterMode, VDM_CMD.EnterMode, VDM_CMD_Type.INIT, ref objTempPDMessage_UFP_EnterMode1, ref objTempAtomicMessageSequence_UFP_EnterMode1, SOP_TYPE.eSOPPrime);
                if (blnResult)
                {
                    PDMessage objTempPDMessage_EnterMode = null;
                    AtomicMessageSequence objTempAtomicMessageSequence_EnterMode = null;
                    // SOP Enter Mode must come after SOP' Enter Mode, because the search starts at
                    // the AMS where the SOP' one matched.
                    blnResult = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valEnterModeSOP, objCurrentIterationDetail.msgList, iOccurance, objTempAtomicMessageSequence_UFP_EnterMode1.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.eEnterMode, VDM_CMD.EnterMode, VDM_CMD_Type.INIT, ref objTempPDMessage_EnterMode, ref objTempAtomicMessageSequence_EnterMode);
                    if (blnResult)
                    {
                        // Checks the SOP Enter Mode message, but records the outcome in the SOP'
                        // Enter Mode result.
                        ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(valEnterModeSOP1, objTempPDMessage_EnterMode);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            // True only when both Enter Mode searches matched; the DP SVID check result does not
            // change it.
            return blnResult;
        }

        /// <summary>
        /// Get Applicable VIF Fields
        /// </summary>

        private bool GetApplicableVIFFields()
        {
            // Eligibility gate. Every condition must hold in turn: a UFP-capable device type, SOP
            // or both-SOP DP capability, DPAM version 1.0 or 2.0, a signaling rate of HBR, HBR2 or
            // HBR3, and both 5V 3A and 15V 3A support set to Yes. The first condition that fails
            // marks the case Skipped with that field and value and returns false. Only a full pass
            // calls the base pre-configuration.
            bool blnResult = false;
            try
            {
                // DP optional content from port-1 VIF data; its product summary dictionary
                // supplies the signaling rate.
                VIFOptionalComponentModel objVIFDPOptionalContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                Dictionary<int, VIFComplexType> UFPDisplayPortProductSummaryDictionary = objVIFDPOptionalContent.DisplayPort_Product_Summary;
                DP_Alt_Mode_Device_Type objDP_Alt_Mode_Device_Type;
                SOP_DP_Capability objSOP_DP_Capability;
                DPAM_Version objDPAM_Version;
                // Device type, SOP DP capability and DPAM version come from the validation
                // helper's own VIF lookup, not from the dictionary above.
                ObjValHelp.GetApplicableVIFFields(out objDP_Alt_Mode_Device_Type, out objSOP_DP_Capability, out objDPAM_Version);

                // Takes the signaling rate from the first product summary entry only; other
                // entries are ignored. A null there becomes NoPreference, which fails the rate
                // gate and skips the case.
                DP_Signaling_Rate_Support objDP_Signaling_Rate_Support = (DP_Signaling_Rate_Support)(UFPDisplayPortProductSummaryDictionary.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.DP_Signaling_Rate_Support)).FirstOrDefault() ?? DP_Signaling_Rate_Support.NoPreference);

                // A missing 5V 3A entry becomes UNKNOWN, which is not Yes, so the case is skipped.
                Status _5V_3A_Support = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums._5V_3A_Support) ?? Status.UNKNOWN);
                // Read the same way as the 5V entry; UNKNOWN from a missing value also leads to a
                // skip.
                Status _15V_3A_Support = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums._15V_3A_Support) ?? Status.UNKNOWN);

                // Accepts a plain UFP and both combined UFP and DFP types; any other type reaches
                // the last else and is skipped.
                if (objDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP || objDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFPORDFP || objDP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFPANDDFP)
                {
                    // The SOP DP capability must be SOP support or both SOP types.
                    if (objSOP_DP_Capability == SOP_DP_Capability.SOPsupport || objSOP_DP_Capability == SOP_DP_Capability.BothSOP)
                    {
                        if (objDPAM_Version == DPAM_Version.DPAM_Vr1_0 || objDPAM_Version == DPAM_Version.DPAM_Vr2_0)
                        {
                            // Example: device type UFPORDFP, BothSOP, DPAM 2.0 and HBR2 pass these
                            // gates; with 5V 3A Yes and 15V 3A No the case is skipped at the 15V
                            // check and base.PreConfigure is not called.
                            if (objDP_Signaling_Rate_Support == DP_Signaling_Rate_Support.DP_HBR || objDP_Signaling_Rate_Support == DP_Signaling_Rate_Support.DP_HBR2 || objDP_Signaling_Rate_Support == DP_Signaling_Rate_Support.DP_HBR3)
                            {
                                if (_5V_3A_Support == Status.Yes)
                                {
                                    if (_15V_3A_Support == Status.Yes)
                                    {
                                        // Only a full pass calls the base pre-configuration, so
                                        // its setup never runs for a skipped case.
                                        blnResult = base.PreConfigure();
                                    }
                                    else
                                    {
                                        // Skipped rather than failed; the description names the
                                        // field and the value that was read.
                                        ObjTestResults.UpdateTestResult(TestResult.Skipped);
                                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums._15V_3A_Support.DeclaredName()}: {_15V_3A_Support.DeclaredName()}");
                                    }
                                }
                                else
                                {
                                    ObjTestResults.UpdateTestResult(TestResult.Skipped);
                                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums._5V_3A_Support.DeclaredName()}: {_5V_3A_Support.DeclaredName()}");
                                }
                            }
                            else
                            {
                                ObjTestResults.UpdateTestResult(TestResult.Skipped);
                                ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Signaling_Rate_Support.DeclaredName()}: {objDP_Signaling_Rate_Support.DeclaredName()}");
                            }
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Skipped);
                            // The message names the DP alternate-mode version field and shows the
                            // DPAM version that was read.
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Version_Type.DeclaredName()}: {objDPAM_Version.DeclaredName()}");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Skipped);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_SOP_Type.DeclaredName()}: {objSOP_DP_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Skipped);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName()}: {objDP_Alt_Mode_Device_Type.DeclaredName()}");
                }
            }
            catch (Exception e)
            {
                // An exception anywhere in the gate leaves blnResult false without marking the
                // case Skipped, so PreConfigure reports failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blnResult;
        }
    }
    #endregion
}
