/*
 * Checks whether a USB-C port under test that acts as a DisplayPort source works with USB-C to
 * DisplayPort cables, and grades the captured traffic for each supported mode. PreConfigure first
 * reads the port's capability settings and either marks the case Skip or hands on to the base
 * setup. Validate then walks each supported mode, slicing the shared message and sequence lists
 * from the tester's port A stream to that mode's index range. Each mode follows one of two paths.
 * If the port partner's Discover_Identity was answered, cable-specific checks from other test
 * classes run. Otherwise a DR_Swap, a discovery chain, an Attention message and a timeout are
 * checked.
 */
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Reflection;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Each helper below writes its verdict into the PDTestResult objects it is given. The boolean
    /// it returns only decides which later checks Validate still runs.
    /// </summary>
    class TC_10_2_10_DPAM_Interoperability_with_USB_C_to_DP_cable : DPAltModeTestCases
    {
        /// <summary>
        /// Passes every dependency straight to DPAltModeTestCases and adds no state of its own.
        /// </summary>
        public TC_10_2_10_DPAM_Interoperability_with_USB_C_to_DP_cable
            (TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
              base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns true only when GetApplicableVIFFields finds the port applicable and base setup
        /// succeeds. An exception is logged and gives false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = GetApplicableVIFFields();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Applies five capability gates in a fixed order. The first gate that fails sets the
        /// result to Skip, names that field and its value in the description, and returns false.
        /// Later gates are not evaluated once one fails.
        /// </summary>
        private bool GetApplicableVIFFields()
        {
            bool bRetVal = false;

            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type enuDPAMDevictType, out SOP_DP_Capability enuSOP_DP_Cap, out DPAM_Version enuDPAM_Ver);

                // A DR_Swap support value that is not set becomes Status.Neutral, so it fails the
                // Status.Pass test below and the case is skipped.
                Status enuDRSwapSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_Support_DR_Swap) ?? Status.Neutral;

                // This value stays nullable. A missing value is not DRD, so it takes the skip
                // branch, where the ?. call formats it as an empty string.
                USBPDDeviceType? enuDeviceType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_DP_Device_Type);
                
                // The gates run from outermost to innermost: DP device type DFP or Both, SOP DP
                // capability, DPAM v1 or Both, DR_Swap supported, and device type DRD.
                if (enuDPAMDevictType == DP_Alt_Mode_Device_Type.DFP || enuDPAMDevictType == DP_Alt_Mode_Device_Type.Both)
                {
                    if (enuSOP_DP_Cap == SOP_DP_Capability.SOP_DP_Supported || enuSOP_DP_Cap == SOP_DP_Capability.Both)
                    {
                        if (enuDPAM_Ver == DPAM_Version.DPAM_v1 || enuDPAM_Ver == DPAM_Version.Both)
                        {
                            if (enuDRSwapSupport == Status.Pass)
                            {
                                if (enuDeviceType == USBPDDeviceType.DRD)
                                {
                                    // Base setup runs only after all five gates pass, so a skipped
                                    // case never reaches it.
                                    bRetVal = base.PreConfigure();
                                }
                                else
                                {
                                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Skip);
                                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.UUT_DP_Device_Type.DeclaredName(), enuDeviceType?.DeclaredName()), LogAlert: false);
                                }
                            }
                            else
                            {
                                ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Skip);
                                ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.UUT_Support_DR_Swap.DeclaredName(), enuDRSwapSupport.DeclaredName()), LogAlert: false);
                            }
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Skip);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.UUT_DPAM_Version.DeclaredName(), enuDPAM_Ver.DeclaredName()), LogAlert: false);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Skip);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.UUT_SOP_Type_DP_Capability.DeclaredName(), enuSOP_DP_Cap.DeclaredName()), LogAlert: false);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Skip);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.UUT_DP_Capability.DeclaredName(), enuDPAMDevictType.DeclaredName()), LogAlert: false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Adds nothing to the base Configure except turning an exception into a logged false
        /// return.
        /// </summary>
        public override bool Configure()
        {
            bool bConfigRet = false;

            try
            {
                bConfigRet = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bConfigRet;
        }

        /// <summary>
        /// This is a customized validation flow, hence this virtual method is overridden to customize the validation.
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // The returned result is named after the runtime class, and each supported mode adds
            // one child result to it.
            TestCaseHelper.PDTestResult valTestResult = new TestCaseHelper.PDTestResult(this.GetType().Name, "");
            // A single try wraps the whole loop. An exception in any mode ends the loop, so that
            // mode and every later mode add no child result.
            try
            {
                // The value returned by the base validation is not kept. The result returned here
                // is built only from the checks below.
                base.Validate();

                Dictionary<int, PDModeDetails> dictSupportedAltModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // The loop counts from 0 to the dictionary's Count minus one. It assumes the mode
                // indices match those positions, because each index is passed to the range lookups
                // below.
                for (int iSuppModeCnt = 0; iSuppModeCnt < dictSupportedAltModeDetails.Count; iSuppModeCnt++)
                {
                    // Only position 1 counts as the active cable. With two modes, pass 0 is
                    // Passive and pass 1 is Active; with three, pass 2 is Passive again.
                    bool bIsActiveCable = iSuppModeCnt == 1;
                    string strCableNature = bIsActiveCable ? "Active" : "Passive";
                    // Fresh result objects are made on every pass, so no verdict carries over from
                    // one mode to the next. Only strCableNature changes the titles of the two
                    // cable checks.
                    TestCaseHelper.PDTestResult valModeSeq = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                    TestCaseHelper.PDTestResult valInitialPDC = new TestCaseHelper.PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    TestCaseHelper.PDTestResult valSOP1Disc = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1_Packet.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valExpPDC = new TestCaseHelper.PDTestResult("Explicit PD Contract check", "");
                    TestCaseHelper.PDTestResult valMuxConfig = new TestCaseHelper.PDTestResult(string.Format("{0} {1} USB-C to DP2.1 {2} Cable check", SOP_TYPE.SOP1_Packet.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName(), strCableNature), "");
                    TestCaseHelper.PDTestResult valDPStatus = new TestCaseHelper.PDTestResult(string.Format("{0} {1} USB-C to DP2.1 {2} Cable check", SOP_TYPE.SOP1_Packet.DeclaredName(), VDM_CMD.Discover_Modes.DeclaredName(), strCableNature), "");
                    TestCaseHelper.PDTestResult valDRSwap = new TestCaseHelper.PDTestResult(string.Format("{0} {1} message check.", OriginType.UUT.DeclaredName(), MsgType.DR_Swap.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valDiscRProp = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valDiscSVID = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valDisMode = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Discover_Modes.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valEnterMode = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1_Packet.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valDPStatusSOP = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1_Packet.DeclaredName(), VDM_CMD.Display_Port_Configure.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valMuxConfigSOP = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valDPStatusUpdSOP = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Display_Port_Status_Update.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valDPConfigSOP = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Display_Port_Configure.DeclaredName()), "");
                    TestCaseHelper.PDTestResult valAttention = new TestCaseHelper.PDTestResult(string.Format("{0} {1} check.", SOP_TYPE.SOP_Packet.DeclaredName(), VDM_CMD.Attention.DeclaredName()), "");
                    // Both lists come from the same port A capture and cover the whole session.
                    // They are read-only here, and each mode works on a slice given by the indices
                    // that follow.
                    List<AtomicMessageSequence> lstTSTRAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> arrMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStartIndex = -1;
                    int iStopIndex = -1;
                    int iPartnerInd = 0; /* Here the Port partner is the cable, so initially the partner index is 0(Cable Index) */
                    // These are sequence-list bounds for this mode. The next call gives raw
                    // message-list bounds, which are used for timing and the SOP1 discovery check.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iSuppModeCnt, out iStartIndex, out iStopIndex, lstTSTRAMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iSuppModeCnt, out int iAssStInd, out int iAssSpInd, arrMsgList);

                    // Bundles both lists and both index ranges so that the helpers below search
                    // only this mode's slice.
                    CurrentIterationDetails curIterDetails = new CurrentIterationDetails(arrMsgList, iAssStInd, iAssSpInd, lstTSTRAMSList, iStartIndex, iStopIndex);

                    /* VBUS Validation initially */
                    ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valInitialPDC, arrMsgList, iAssStInd, iAssSpInd);

                    /* SOP Cable Disc ID VDM sequence */
                    ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valSOP1Disc, arrMsgList, iStartIndex, iStopIndex, iPartnerInd, iAssStInd, iAssSpInd);

                    /* Explicit PDC Check */
                    bool bret = ObjValHelp.Initial_UUT_PDC_Check(valExpPDC, iPartnerInd, curIterDetails.iStAmsList, curIterDetails.iSPAmsList, out AtomicMessageSequence amsUUTExpPDC);

                    // All later checks depend on the explicit contract check. If it fails, they
                    // leave their results untouched, and the results are still added below.
                    if (bret)
                    {
                        /* Validate AMS(Alt_Mode_Factory) */
                        bret = Validate_Alt_Mode_Sequence(valDiscRProp, curIterDetails);

                        // True here only means the port partner's Discover_Identity on SOP got an
                        // ACK and GoodCRCs. A false return, including when no such sequence
                        // exists, sends control to the DR_Swap path.
                        if (bret)
                        {
                            // The active and passive cable checks come from two separate test
                            // classes, each built with this case's dependencies.
                            if (bIsActiveCable)
                            {
                                TC_10_3_24_DPAM_2_1_Entry_with_USB_C_to_DP2_1_LRD_Cable obj = new TC_10_3_24_DPAM_2_1_Entry_with_USB_C_to_DP2_1_LRD_Cable(ObjTestCaseDetails, ObjTstrUtil, ObjValHelp, ObjCommonConfi);
                                PDMessage cblResPDMsg = null;
                                // The active-cable call also receives valEnterMode and
                                // valDPStatusSOP. The passive call does not, so those two results
                                // stay at their initial state on passive passes.
                                obj.ValidateVDMSequence(arrMsgList, valSOP1Disc, valDiscRProp, valMuxConfig, valDPStatus, valDiscSVID, valDisMode, valEnterMode, valDPStatusSOP, valMuxConfigSOP, valDPStatusUpdSOP, valDPConfigSOP, iPartnerInd, ref cblResPDMsg, curIterDetails);
                            }
                            else
                            {
                                TC_10_3_10_DPAM2_1_Entry_with_C_to_DP2_1_cable obj = new TC_10_3_10_DPAM2_1_Entry_with_C_to_DP2_1_cable(ObjTestCaseDetails, ObjTstrUtil, ObjValHelp, ObjCommonConfi);
                                PDMessage cblResPDMsg = null;
                                // The same cblResPDMsg slot starts as null on each call and is not
                                // read afterwards.
                                obj.ValidateVDMSeqence(arrMsgList, valSOP1Disc, valDiscRProp, valMuxConfig, valDPStatus, valDiscSVID, valDisMode, valMuxConfigSOP, valDPStatusUpdSOP, valDPConfigSOP, iPartnerInd, ref cblResPDMsg, curIterDetails);
                            }
                        }
                        else
                        {
                            /* Validate AMS(DR_Swap) */
                            bret = ValidateDRSwap(valDRSwap, curIterDetails);
                            // The discovery chain and Attention check run only when a DR_Swap
                            // sequence was accepted. Otherwise valDRSwap holds the reason.
                            if (bret)
                            {
                                // valDiscRProp can receive a verdict twice: first from
                                // Validate_Alt_Mode_Sequence, then from the Discover_Identity step
                                // of this chain.
                                ValidateDiscoverSequence(valDiscRProp, valDiscSVID, valDisMode, valMuxConfigSOP, valDPStatusUpdSOP, valDPConfigSOP, curIterDetails);

                                // The first and last sequences in the iteration's list set the
                                // window in which the Attention message is looked for.
                                AtomicMessageSequence prevAMS = curIterDetails.amsList[0];
                                AtomicMessageSequence NextAMS = curIterDetails.amsList[curIterDetails.amsList.Count - 1];

                                // The two single-element lists are passed to the helper unchanged.
                                // Their values are given here without further meaning.
                                bret = ObjValHelp.ValidateAttentionMessage(valAttention, prevAMS, NextAMS, iPartnerInd, new List<int> { 2 }, new List<int> { 1 });
                                if (bret)
                                {
                                    // This picks the first DP_Attention sequence whose AmsIndex
                                    // falls inside the window set by prevAMS and NextAMS.
                                    AtomicMessageSequence objDPAltModeAMS = curIterDetails.amsList.Find(x => x.AmsIndex >= prevAMS.AmsIndex && x.AmsIndex <= NextAMS.AmsIndex && x.m_AMSName == AMSName.DP_Attention);
                                    // This finds the sequence that comes before the message at
                                    // which the Attention sequence's first element was captured.
                                    AtomicMessageSequence prevttentionAMS = curIterDetails.amsList.GetPrevAMS(objDPAltModeAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                    // The timeout verdict is written into valDRSwap, so a timing
                                    // failure here shows under the DR_Swap check and not under
                                    // valAttention.
                                    bret = ObjValHelp.Validate_Tester_Timeout(valDRSwap, objDPAltModeAMS, prevttentionAMS);
                                }
                            }
                        }
                    }

                    // All fifteen results are added in a fixed order whichever path ran, so the
                    // report layout is the same for every mode, even when a result was never
                    // updated.
                    ObjValHelp.AddTestResult(valModeSeq, valInitialPDC);
                    ObjValHelp.AddTestResult(valModeSeq, valExpPDC);
                    ObjValHelp.AddTestResult(valModeSeq, valSOP1Disc);
                    ObjValHelp.AddTestResult(valModeSeq, valMuxConfig);
                    ObjValHelp.AddTestResult(valModeSeq, valDPStatus);
                    ObjValHelp.AddTestResult(valModeSeq, valDRSwap);
                    ObjValHelp.AddTestResult(valModeSeq, valDiscRProp);
                    ObjValHelp.AddTestResult(valModeSeq, valDiscSVID);
                    ObjValHelp.AddTestResult(valModeSeq, valDisMode);
                    ObjValHelp.AddTestResult(valModeSeq, valEnterMode);
                    ObjValHelp.AddTestResult(valModeSeq, valDPStatusSOP);
                    ObjValHelp.AddTestResult(valModeSeq, valMuxConfigSOP);
                    ObjValHelp.AddTestResult(valModeSeq, valDPStatusUpdSOP);
                    ObjValHelp.AddTestResult(valModeSeq, valDPConfigSOP);
                    ObjValHelp.AddTestResult(valModeSeq, valAttention);
                    // Each mode adds one "PD3 Mode" child. With two supported modes, the returned
                    // result holds two children.
                    valTestResult.AddTest(valModeSeq);
                }
            }
            catch (Exception eys)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, eys));
            }

            return valTestResult;
        }


        /// <summary>
        /// Validates the DR_Swap AMS initiated by the port partner, otherwise the one initiated by the tester.
        /// </summary>
        /// <param name="valDr_Swap_Sequence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <returns></returns>
        private bool ValidateDRSwap(TestCaseHelper.PDTestResult valDr_Swap_Sequence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bRetVal = false;
            // Starting at -1 lets the first increment land on element 0 and the second on element
            // 1.
            int iElementOffSet = -1;

            try
            {
                // The search is limited to this iteration's sequence range, and only DR_Swap
                // sequences on SOP are sought.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DR_Swap, SOP_TYPE.SOP_Packet);
                AtomicMessageSequence amsPortPartner_DRSwap = ObjValHelp.GetDesiredAMS(param);

                // Only a sequence that the partner started takes this path. A null result, or one
                // the tester started, goes straight to the tester-initiated check.
                if (amsPortPartner_DRSwap != null && amsPortPartner_DRSwap.m_AMSName == AMSName.DR_Swap && amsPortPartner_DRSwap.BIsTesterInit == false)
                {
                    /* Port Partner Initiate DR_Swap AMS */
                    iElementOffSet++;
                    ValidateMsgSeq valMsg = new ValidateMsgSeq(MsgType.DR_Swap, false, 0, SOP_TYPE.SOP_Packet);
                    bRetVal = ObjValHelp.IsAMSElementPresentCheck(amsPortPartner_DRSwap, iElementOffSet, valDr_Swap_Sequence, valMsg, out PDMessage pdMsg2);

                    if (bRetVal)
                    {
                        // Element 0 must be a DR_Swap that the tester did not send. A tester-sent
                        // DR_Swap here is a Fail, and the tester path is not tried.
                        if (pdMsg2.msgType == MsgType.DR_Swap && pdMsg2.IsTesterMsg == false)
                        {
                            // This finds the sequence just before the partner's DR_Swap, by its
                            // global message index, as the reference for the timeout check.
                            AtomicMessageSequence prevAMS = objCurrentIterationDetail.amsList.GetPrevAMS(pdMsg2.ActualGlobalIndex);
                            // If this timeout check fails, the result is not set here. Control
                            // falls back to a tester-initiated DR_Swap check, which then decides
                            // the verdict.
                            bRetVal = ObjValHelp.Validate_Tester_Timeout(valDr_Swap_Sequence, amsPortPartner_DRSwap, prevAMS);
                            if (bRetVal)
                            {
                                iElementOffSet++;
                                valMsg = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP_Packet);
                                bRetVal = ObjValHelp.IsAMSElementPresentCheck(amsPortPartner_DRSwap, iElementOffSet, valDr_Swap_Sequence, valMsg, out PDMessage pdMsg3);
                                if (bRetVal)
                                {
                                    // Element 1 must be an Accept that the tester sent. A message
                                    // of another type or from another sender gives Incomplete, not
                                    // Fail.
                                    bRetVal = (pdMsg3.msgType == MsgType.Accept && pdMsg3.IsTesterMsg == true) ? true : false;
                                    valDr_Swap_Sequence.UpdateTestResult((bRetVal == true) ? AppFrameWork.TestResult.Pass : AppFrameWork.TestResult.Incomplete); ;
                                }
                            }
                            else
                            {
                                // This is the fallback after a failed timeout: a tester-started
                                // DR_Swap later in the same range can still pass the check.
                                bRetVal = Validate_Tester_DrSwap(valDr_Swap_Sequence, objCurrentIterationDetail);
                            }
                        }
                        else
                        {
                            // Element 0 was found but is not the partner's DR_Swap, so the partner
                            // path is marked failed outright.
                            valDr_Swap_Sequence.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                }
                else
                {
                    bRetVal = Validate_Tester_DrSwap(valDr_Swap_Sequence, objCurrentIterationDetail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Checks the DR_Swap that the tester started. Element 0 must be the tester's DR_Swap, and
        /// element 1 must be the port's Accept. It returns true only when both are found in that
        /// order from those senders.
        /// </summary>
        private bool Validate_Tester_DrSwap(TestCaseHelper.PDTestResult valDr_Swap_Sequence, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bRetVal = false;
            int iElementOffSet = 0;

            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DR_Swap, SOP_TYPE.SOP_Packet);
                // bIsTesterInit: true asks for the tester-started sequence. The BIsTesterInit test
                // below also rejects any other result.
                AtomicMessageSequence amsTesterDRSwap = ObjValHelp.GetDesiredAMS(param, bIsTesterInit: true);

                if (amsTesterDRSwap != null && amsTesterDRSwap.m_AMSName == AMSName.DR_Swap && amsTesterDRSwap.BIsTesterInit == true)
                {
                    ValidateMsgSeq valMsg = new ValidateMsgSeq(MsgType.DR_Swap, true, 0, SOP_TYPE.SOP_Packet);
                    // Offset 0 is the request. If it is missing, the presence helper has already
                    // written to the result, and false is returned.
                    bRetVal = ObjValHelp.IsAMSElementPresentCheck(amsTesterDRSwap, iElementOffSet, valDr_Swap_Sequence, valMsg, out PDMessage pdObj);

                    if (bRetVal)
                    {
                        // A DR_Swap at element 0 that the tester did not send gives Incomplete and
                        // not Fail, because the tester side is what went wrong.
                        if (pdObj.msgType == MsgType.DR_Swap && pdObj.IsTesterMsg == true)
                        {
                            iElementOffSet++;
                            valMsg = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP_Packet);
                            bRetVal = ObjValHelp.IsAMSElementPresentCheck(amsTesterDRSwap, iElementOffSet, valDr_Swap_Sequence, valMsg, out PDMessage pdMsg1);
                            if (bRetVal)
                            {
                                // Any other message at element 1, or one the tester sent, is a
                                // Fail. Here the port is the side expected to answer.
                                bRetVal = (pdMsg1.msgType == MsgType.Accept && pdMsg1.IsTesterMsg == false);
                                valDr_Swap_Sequence.UpdateTestResult((bRetVal == true) ? AppFrameWork.TestResult.Pass : AppFrameWork.TestResult.Fail);
                            }
                        }
                        else
                        {
                            // Element 0 holds the wrong message type or sender. bRetVal stays true
                            // from the presence check even though the result is Incomplete.
                            valDr_Swap_Sequence.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        }
                    }
                }
                else
                {
                    // If the tester never started a DR_Swap in range, the port cannot be judged,
                    // so the verdict is Incomplete, not Fail.
                    valDr_Swap_Sequence.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    valDr_Swap_Sequence.UpdateTestDesc(string.Format("{0} failed to send the {1} AMS.", OriginType.Tester.DeclaredName(), AMSName.DR_Swap.DeclaredName()), LogAlert: false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Checks, in order, the port's Discover_Identity, Discover_SVIDs, Discover_Modes,
        /// Enter_Mode, DP Status Update and DP Configure exchanges on SOP, each with an ACK. Each
        /// step starts its search at the AmsIndex of the sequence the previous step found, so the
        /// exchanges must come in order. The caller reaches these results only through the objects
        /// passed in, because nothing is returned.
        /// </summary>
        private void ValidateDiscoverSequence(TestCaseHelper.PDTestResult valDiscIDSOP, TestCaseHelper.PDTestResult valDiscSVIDSOP, TestCaseHelper.PDTestResult valDiscModeSOP, TestCaseHelper.PDTestResult valEnterMode, TestCaseHelper.PDTestResult valDPStatusSOP, TestCaseHelper.PDTestResult valDPConfig, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bRetVal = false;
            int iElementOffSet = 0;

            try
            {
                // Every flag is set to true, so each step runs whenever the step before it
                // succeeded. Clearing a flag cuts the chain at that point.
                VDMFieldsDataModel objVDMFieldsDataModel = new VDMFieldsDataModel()
                {
                    isDiscID = true,
                    isDiscSVID = true,
                    isDiscMode = true,
                    isDPEnterMode = true,
                    isDPStatus = true,
                    isDPConfig = true
                };

                PDMessage resPDMsg = null;
                AtomicMessageSequence resAMS = null;
                // resAMS is filled here through ref. Later steps read its AmsIndex as their start,
                // so this call must succeed before any of them are reached.
                bRetVal = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valDiscIDSOP, objCurrentIterationDetail.msgList, iElementOffSet,
                            objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                            AMSName.Discover_Identity, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, ref resPDMsg, ref resAMS,
                            SOP_TYPE.SOP_Packet
                            );

                if (bRetVal && objVDMFieldsDataModel.isDiscSVID)
                {
                    PDMessage resPDMsgDiscSVID = null;
                    // resPDMsgDiscSVID is kept apart from the others because the next step reads
                    // its SVID list.
                    bRetVal = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valDiscSVIDSOP, objCurrentIterationDetail.msgList, iElementOffSet,
                                resAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                AMSName.Discover_SVIDs, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ACK, ref resPDMsgDiscSVID, ref resAMS,
                                SOP_TYPE.SOP_Packet
                                );

                    if (bRetVal && objVDMFieldsDataModel.isDiscMode)
                    {
                        //Getting Desired Protocol Index
                        int iDiscModeProtocolIndex = ObjValHelp.GetParameterPassedSVIDIndex(resPDMsgDiscSVID, 0xFF01);
                        // The protocol index is the position of SVID 0xFF01 in the Discover_SVIDs
                        // response. It is passed as the element offset for Discover_Modes, and -1
                        // means the SVID was not found.
                        if (iDiscModeProtocolIndex > -1)
                        {
                            PDMessage resPDMsgDiscMode = null;
                            // Unlike the other steps, which use offset 0, this call uses the SVID
                            // position. For example, if 0xFF01 is the second SVID listed, offset 1
                            // is passed here.
                            bRetVal = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valDiscModeSOP, objCurrentIterationDetail.msgList, iDiscModeProtocolIndex,
                                        resAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                        AMSName.Discover_Modes, VDM_CMD.Discover_Modes, VDM_CMD_Type.ACK, ref resPDMsgDiscMode, ref resAMS,
                                        SOP_TYPE.SOP_Packet
                                        );

                            if (bRetVal && objVDMFieldsDataModel.isDPEnterMode)
                            {
                                PDMessage resPDMsgEnterMode = null;
                                bRetVal = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valEnterMode, objCurrentIterationDetail.msgList, iElementOffSet,
                                            resAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                            AMSName.Enter_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK, ref resPDMsgEnterMode, ref resAMS,
                                            SOP_TYPE.SOP_Packet
                                            );

                                if (bRetVal && objVDMFieldsDataModel.isDPStatus)
                                {
                                    PDMessage resPDMsgStatusUpdate = null;
                                    bRetVal = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valDPStatusSOP, objCurrentIterationDetail.msgList, iElementOffSet,
                                                resAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                                AMSName.DP_Status_Update, VDM_CMD.Display_Port_Status_Update, VDM_CMD_Type.ACK, ref resPDMsgStatusUpdate, ref resAMS,
                                                SOP_TYPE.SOP_Packet
                                                );

                                    if (bRetVal && objVDMFieldsDataModel.isDPConfig)
                                    {
                                        PDMessage resPDMsgConfig = null;
                                        bRetVal = ObjValHelp.Validate_UFP_Alt_Mode_Sequence(valDPConfig, objCurrentIterationDetail.msgList, iElementOffSet,
                                                    resAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList,
                                                    AMSName.DP_Config, VDM_CMD.Display_Port_Configure, VDM_CMD_Type.ACK, ref resPDMsgConfig, ref resAMS,
                                                    SOP_TYPE.SOP_Packet
                                                    );
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing SVID fails only the Discover_Modes result. Enter_Mode,
                            // Status Update and Configure keep their earlier state.
                            valDiscModeSOP.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            valDiscModeSOP.UpdateTestDesc(string.Format("{0} not initiated SVID {1} at protocol index {2}", OriginType.UUT.DeclaredName(), PDSpecLimits.DP_SID, resPDMsgDiscSVID.ActualGlobalIndex), LogAlert: false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Grades the port partner's Discover_Identity on SOP. The request must carry a GoodCRC,
        /// and the next element must be a VDM ACK with its own GoodCRC; if so, the response time is
        /// checked and true is returned. If no such sequence exists, the result is set to Pass but
        /// false is returned, so Validate takes the DR_Swap path.
        /// </summary>
        private bool Validate_Alt_Mode_Sequence(TestCaseHelper.PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bRetVal = false;
            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Identity, SOP_TYPE.SOP_Packet);
                // bIsTesterInit: false restricts the search to a Discover_Identity sequence the
                // tester did not start, within this iteration's range.
                AtomicMessageSequence porttPartneramsDPALtMode = ObjValHelp.GetDesiredAMS(param, bIsTesterInit: false);

                // Only the sequence name is checked here. The sender of element 0 is checked
                // through the ValidateMsgSeq passed in the next call.
                if (porttPartneramsDPALtMode != null && porttPartneramsDPALtMode.m_AMSName == AMSName.Discover_Identity)
                {
                    ValidateMsgSeq valMsg = new ValidateMsgSeq(VDM_CMD.Discover_Identity, false, 0, SOP_TYPE.SOP_Packet);
                    int elementOffSet = 0;
                    // If the request is missing, the presence helper records the verdict, and
                    // false is returned with no further checks.
                    bRetVal = ObjValHelp.IsAMSElementPresentCheck(porttPartneramsDPALtMode, elementOffSet, valTestResult, valMsg, out PDMessage pdObj);

                    if (bRetVal)
                    {
                        // A negative GoodCRCInd means no GoodCRC was captured for the request,
                        // which gives the Incomplete branch further down.
                        int index = porttPartneramsDPALtMode.ExpAMS.AmsElement[elementOffSet].GoodCRCInd;
                        if (index >= 0)
                        {
                            elementOffSet++;
                            // This bounds check stops the lookup of element 1 from running past a
                            // one-element sequence. A sequence that short also gives Incomplete.
                            if (elementOffSet < porttPartneramsDPALtMode.ExpAMS.AmsElement.Count)
                            {
                                int index2 = porttPartneramsDPALtMode.ExpAMS.AmsElement[elementOffSet].ObtainedPDMsgIndex;
                                if (index2 >= 0)
                                {
                                    // ObtainedPDMsgIndex indexes the full message list of the
                                    // iteration, not the sequence's elements.
                                    PDMessage curPDMsg = objCurrentIterationDetail.msgList[index2];
                                    if (curPDMsg != null && curPDMsg.msgType == MsgType.VDM && curPDMsg.vdmCmdType == VDM_CMD_Type.ACK)
                                    {
                                        // index is reused: it now holds the GoodCRC position for
                                        // the ACK, not for the request.
                                        index = porttPartneramsDPALtMode.ExpAMS.AmsElement[elementOffSet].GoodCRCInd;
                                        if (index < 0)
                                        {
                                            bRetVal = false;
                                            valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} for {2} {3}. {4} {5}", OriginType.UUT.DeclaredName(), MsgType.GoodCRC.DeclaredName(), curPDMsg.vdmCmd.DeclaredName(), curPDMsg.vdmCmdType.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, curPDMsg.ActualGlobalIndex), LogAlert: false);
                                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        }
                                        else
                                        {
                                            bRetVal = true;
                                            // Response timing is measured from the request (pdObj)
                                            // to the ACK (curPDMsg). The following
                                            // UpdateTestResult sets Pass after this call, and its
                                            // result is not read here.
                                            ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, pdObj, curPDMsg);
                                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            valTestResult.UpdateTestDesc(string.Format("{0} respond {1} for {2} PD Message.{3} {4}", OriginType.Tester.DeclaredName(), curPDMsg.vdmCmdType.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, curPDMsg.ActualGlobalIndex), LogAlert: false);
                                        }
                                    }
                                    else
                                    {
                                        bRetVal = false;
                                        valTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                        valTestResult.UpdateTestDesc(string.Format("Kindly check the response for {0} PD Message.{1} {2}", VDM_CMD.Discover_Identity.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, pdObj.ActualGlobalIndex), LogAlert: false);
                                    }
                                }
                                else
                                {
                                    bRetVal = false;
                                    valTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                    valTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} PD Message.{2} {3}", OriginType.Tester.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, pdObj.ActualGlobalIndex), LogAlert: false);
                                }
                            }
                            else
                            {
                                bRetVal = false;
                                valTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                valTestResult.UpdateTestDesc(string.Format("{0} failed to respond for {1} PD Message.{2} {3}", OriginType.Tester.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, pdObj.ActualGlobalIndex), LogAlert: false);
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} for {2}. {3} {4}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), pdObj.vdmCmd.DeclaredName(), SelvaDex.UsbPDHelper.PacketDesc, pdObj.ActualGlobalIndex), LogAlert: false);
                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            bRetVal = false;
                        }
                    }
                }
                else
                {
                    // An absent partner Discover_Identity is not counted as a failure of this
                    // check, but the false return still sends the caller to the DR_Swap path.
                    valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }
    }
}
