/*
 * Checks captured USB PD traffic for a DisplayPort alternate mode 2.1 entry over a C-to-C cable
 * without an e-marker. PreConfigure reads three VIF fields and runs the base setup only when all
 * three match. Otherwise it marks the case not applicable. Validate takes one pass per supported
 * PD mode: it gets that mode's window of AMS indices and message indices from the Port A streamer,
 * then runs the timing, SOP_1 Discover Identity, explicit contract and SOP alt-mode checks in that
 * order. Each check writes into its own PDTestResult, and all of them are gathered under one
 * per-iteration result.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Test case built on DPAltModeTestCases; it overrides the PreConfigure, Configure and Validate
    /// phases, each calling the base implementation and turning exceptions into a logged failure.
    /// </summary>
    class TC_10_3_2_DPAM2_1_Entry_with_C_to_C_non_emarked_cable : DPAltModeTestCases
    {
        public TC_10_3_2_DPAM2_1_Entry_with_C_to_C_non_emarked_cable(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns the base PreConfigure result only when device type, cable capability and DPAM
        /// version all match. Any mismatch records fnaTST with a reason and returns false, and an
        /// exception is logged and also returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool result = false;
            try
            {
                DP_Alt_Mode_Device_Type ufpPinType;
                SOP_DP_Capability ufpDPCableCapability;
                DPAM_Version ufpPinVersion;

                // All three values arrive through out parameters from the VIF; the nested ifs
                // below test them in a fixed order.
                ObjValHelp.GetApplicableVIFFields(out ufpPinType, out ufpDPCableCapability, out ufpPinVersion);

                // The order of the tests sets the reason text: a device type that doesn't match is
                // reported even when the version would also fail, because the inner checks are
                // never reached.
                if (ufpPinType == DP_Alt_Mode_Device_Type.DFP_D_or_UFP_D || ufpPinType == DP_Alt_Mode_Device_Type.Both)
                {
                    if (ufpDPCableCapability == SOP_DP_Capability.UFP_D_or_DFP_D || ufpDPCableCapability == SOP_DP_Capability.Both)
                    {
                        if (ufpPinVersion == DPAM_Version.DPAM_2_1)
                        {
                            // This is the only path on which the base setup runs.
                            result = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.fnaTST);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", ufpPinVersion.DeclaredName()));
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.fnaTST);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", ufpDPCableCapability.DeclaredName()));
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.fnaTST);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", ufpPinType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Adds nothing to the base Configure except catching exceptions, which are logged and make
        /// the method return false.
        /// </summary>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                result = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Calls base.Validate first and discards its value, then builds one "PD3 Mode" sub-result
        /// per supported mode. An empty mode dictionary gives a result with no sub-tests. An
        /// exception part-way returns whatever iterations were already added.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult result = new PDTestResult("DPAM2_1_Entry_with_C_to_C_non_emarked_cable", "");
            try
            {
                base.Validate();

                // Iterate over each supported PD mode
                Dictionary<int, PDModeDetails> dicOfAMS = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // Counts from 0 to Count - 1 instead of reading the dictionary keys;
                // currentIteration is passed to the index lookups as the iteration number.
                for (int currentIteration = 0; currentIteration < dicOfAMS.Count; currentIteration++)
                {
                    // All nine result objects are created inside the loop, so nothing carries over
                    // from one mode to the next.
                    PDTestResult iterationResult = new PDTestResult("PD3 Mode", "");

                    // Validate tVBUSOn and tFirstSourceCap
                    PDTestResult valVBUSON_tFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");

                    // Validate SOP1 Discover Id atomic message sequence
                    PDTestResult valDiscIDSOP1 = new PDTestResult(string.Format("{0} message is received from the {1} before the {2} {3} check", MsgType.Soft_Reset.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP_1.DeclaredName(), VDM_CMD.Discover_Identity_REQ.DeclaredName()), "");

                    // Validate PD Contract check
                    PDTestResult valDiscExplCont = new PDTestResult("Explicit PD Contract check", "");

                    #region Validate SOP Alt Mode

                    // Validate SOP Discover Id atomic message sequence
                    PDTestResult valDiscIDSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Identity_REQ.DeclaredName()), "");

                    // Validate SOP Discover SVIDs atomic message sequence
                    PDTestResult valDiscSVIDSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_SVIDs_REQ.DeclaredName()), "");

                    // Validate SOP Discover Modes atomic message sequence
                    PDTestResult valDiscModeSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Modes_REQ.DeclaredName()), "");

                    // Validate SOP Discover Enter Mode atomic message sequence
                    PDTestResult valEnterModeSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Enter_Mode_REQ.DeclaredName()), "");

                    // Validate SOP Discover DP Status atomic message sequence
                    PDTestResult valDPStatusSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DP_Status_REQ.DeclaredName()), "");

                    // Validate SOP Discover Configure atomic message sequence
                    PDTestResult valDPConfigSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DP_Configure.DeclaredName()), "");
                    #endregion

                    // Both lists come from Port A; the AMS indices and message indices used below
                    // point into these two lists.
                    List<AtomicMessageSequence> objAtomicSeqList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iStAMSIndex = -1, iSPAMSIndex = -1;
                    // iOccurance is never changed and is passed as 0 to every check in this
                    // iteration.
                    int iOccurance = 0;
                    // Fills the first and last AMS indices of this iteration's window within
                    // objAtomicSeqList.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(currentIteration, out iStAMSIndex, out iSPAMSIndex, objAtomicSeqList, false);

                    int start, stop;
                    // Fills the first and last message indices of this iteration's window within
                    // totalMsgList; the timing and SOP_1 checks use this window.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(currentIteration, out start, out stop, totalMsgList, false);

                    // Bundles both windows so the alt-mode helpers take a single argument.
                    CurrentIterationDetails objCurIter = new CurrentIterationDetails(totalMsgList, start, stop, objAtomicSeqList, iStAMSIndex, iSPAMSIndex);

                    ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valVBUSON_tFirstSourceCap, totalMsgList, start, stop);

                    ValidateSop1DiscIdAms(valDiscIDSOP1, totalMsgList, iStAMSIndex, iSPAMSIndex, iOccurance, start, stop);

                    AtomicMessageSequence amsAfterInitalUUTPartnerCheck;
                    // When this returns false the alt-mode step is skipped. Its six results stay
                    // as created, but they are still added to the iteration result below.
                    bool isNextStepToBeDone = ObjValHelp.Initial_UUT_PDC_Check(valDiscExplCont, iOccurance, objCurIter.iStAmsList, objCurIter.iSPAmsList, out amsAfterInitalUUTPartnerCheck);

                    if (isNextStepToBeDone)
                    {
                        #region Validate DisplayPort Discover Identity ,  Discover SVIDs , Discover Modes , Mode Entry Account protocol.
                        // The boolean returned is not used here; each step reports only through
                        // its own PDTestResult.
                        Validate_UUT_Alt_Mode(valDiscIDSOP, valDiscSVIDSOP, valDiscModeSOP, valEnterModeSOP, valDPStatusSOP, valDPConfigSOP, totalMsgList, iOccurance, objCurIter);

                        #endregion
                    }

                    // Add validation result of each iteration result
                    ObjValHelp.AddTestResult(iterationResult, valVBUSON_tFirstSourceCap);
                    ObjValHelp.AddTestResult(iterationResult, valDiscIDSOP1);
                    ObjValHelp.AddTestResult(iterationResult, valDiscExplCont);
                    ObjValHelp.AddTestResult(iterationResult, valDiscIDSOP);
                    ObjValHelp.AddTestResult(iterationResult, valDiscSVIDSOP);
                    ObjValHelp.AddTestResult(iterationResult, valDiscModeSOP);
                    ObjValHelp.AddTestResult(iterationResult, valEnterModeSOP);
                    ObjValHelp.AddTestResult(iterationResult, valDPStatusSOP);
                    ObjValHelp.AddTestResult(iterationResult, valDPConfigSOP);

                    // Add iteration result to complete result
                    result.AddTest(iterationResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return result;
        }

        /// <summary>
        /// Finds the first not-yet-investigated AMS of the named kind on SOP_1 within the AMS
        /// window. It passes when that AMS's first element is a Discover Identity request. The case
        /// fails when no such AMS is found or the first message is another command. startIndex and
        /// stopIndex are received but not read.
        /// </summary>
        private void ValidateSop1DiscIdAms(PDTestResult valTestResult, List<PDMessage> totalMsgList, int stAMSIndex, int spAMSIndex, int iOccurance, int startIndex, int stopIndex)
        {
            try
            {
                GetDesiredAMS_Param amsParam = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.s_AMS_10_AttentionVDM_w_o_GoodCRC_raw, SOP_TYPE.SOP_1);
                AtomicMessageSequence objAtomicSeq_Uut = ObjValHelp.GetDesiredAMS(amsParam, false, iOccurance, AMSStatus.notYetInesitigated);
                // The name is compared again on the returned AMS, so a different sequence handed
                // back is treated like not finding one.
                if (objAtomicSeq_Uut != null && objAtomicSeq_Uut.m_AMSName == AMSName.s_AMS_10_AttentionVDM_w_o_GoodCRC_raw)
                {
                    int obMsgIndex;

                    // discover Id/VDO message
                    obMsgIndex = objAtomicSeq_Uut.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage objDiscIdVDO = totalMsgList[obMsgIndex];

                    if (objDiscIdVDO != null && objDiscIdVDO.vdmCmd == VDM_CMD.Discover_Identity_REQ)
                    {
                        valTestResult.UpdateTestResult(TestResult.PASS);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} sent {2} {3} message at protocol index {4}.",TestResult.PASS.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP_1.DeclaredName(), VDM_CMD.Discover_Identity_REQ.DeclaredName(), objDiscIdVDO.ActualGlobalIndex));

                        // A second element marks the reply slot. If its message is null the result
                        // stays PASS. If a message is there, the PASS set above is overwritten
                        // with fail, naming the LPM's reply type.
                        if (objAtomicSeq_Uut.ExpAMS.AmsElement.Count > 1)
                        {
                            // Response to the discover identity request
                            obMsgIndex = objAtomicSeq_Uut.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage objDiscIdVDO_Rsp = totalMsgList[obMsgIndex];

                            if (objDiscIdVDO_Rsp != null)
                            {
                                valTestResult.UpdateTestResult(TestResult.fail);
                                valTestResult.UpdateTestDesc(string.Format("[{0}]{1} responded to {2} {3} message with {4}", TestResult.fail.DeclaredName(), OriginType.LPM.DeclaredName(), SOP_TYPE.SOP_1.DeclaredName(), VDM_CMD.Discover_Identity_REQ.DeclaredName(), objDiscIdVDO_Rsp.vdmCmdType.DeclaredName()));
                            }
                            else
                                valTestResult.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            valTestResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} {2} message", OriginType.UUT.DeclaredName(), SOP_TYPE.SOP_1.DeclaredName(), VDM_CMD.Discover_Identity_REQ.DeclaredName()));
                    }
                }
                else
                {
                    // Reached when no AMS of this kind lies within the window.
                    valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} {2} message", OriginType.UUT.DeclaredName(), SOP_TYPE.SOP_1.DeclaredName(), VDM_CMD.Discover_Identity_REQ.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the SOP alt-mode checks as a chain: Discover Identity, Discover SVIDs, Discover
        /// Modes, Enter Mode, DP Status, then DP Configure. Each runs only when the one before
        /// returned true, so an early failure leaves the later results untouched. The returned
        /// value reflects steps up to DP Status; the DP Configure outcome goes only into
        /// valDPConfigSOP.
        /// </summary>
        private bool Validate_UUT_Alt_Mode(PDTestResult valDiscIDSOP, PDTestResult valDiscSVIDSOP, PDTestResult valDiscModeSOP, PDTestResult valEnterModeSOP, PDTestResult valDPStatusSOP, PDTestResult valDPConfigSOP, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool result = false;

            try
            {
                result = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(valDiscIDSOP, iOccurance, objCurentIterationDetail);

                if (result)
                {
                    // Validate UUT Discover SVIDs from SOP message
                    result = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSVIDSOP, iOccurance, objCurentIterationDetail);

                    if (result)
                    {
                        // Validate UUT Discover Mode from SOP message
                        result = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out AtomicMessageSequence amsAfterDiscModeSop);

                        if (result)
                        {
                            PDMessage objUUT_DFP_EntryModeReqMsg = null;
                            AtomicMessageSequence amsEnterMode = null;

                            // Validate UUT SOP Enter Mode Request message and Partner's SOP Enter Mode Rsp message
                            result = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                AMSName.s_AMS_16_AttentionVDM_D2P, VDM_CMD.Enter_Mode_REQ, VDM_CMD_Type.REQ, ref objUUT_DFP_EntryModeReqMsg, ref amsEnterMode);

                            if (result)
                            {
                                // Validate DP Status
                                result = ObjValHelp.Validate_DP_Status(valDPStatusSOP, iOccurance, objCurentIterationDetail, amsEnterMode, out AtomicMessageSequence amsAfterDPStatus);

                                if (result)
                                {
                                    // Expected values for the DP Configure message fields; each
                                    // list holds one allowed value for its field, and the model is
                                    // passed to ValidateDpConfiguration.
                                    VDMFieldsDataModel vdmField = new VDMFieldsDataModel()
                                    {
                                       SelectConfigure = new List<int>() { 2 },
                                       DpSignal = new List<int>() { 1 },
                                       UfpdPinAssignment = new List<int>() { 4 },
                                       CableSupport = new List<int>() { 0 },
                                       ActiveComponent = new List<int>() { 0 },
                                       DpamVersion = new List<int>() { 1 }
                                    };

                                    // The flag is set after the initializer and before the model
                                    // is handed to the configuration check.
                                    vdmField.isDPConfig = true;
                                    // Validate DP Configure in SOP
                                    ObjValHelp.ValidateDpConfiguration(valDPConfigSOP, iOccurance, objCurentIterationDetail, vdmField, amsAfterDPStatus, SOP_TYPE.SOP);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
    }
}
