/*
 * Checks captured USB PD traffic and VBUS/CC analog samples to verify how a dual-role power UUT
 * behaves across two Tester-initiated PR_Swap exchanges, once for each supported PD mode.
 * PreConfigure lets only a DRP DUT run. Validate then cuts the Port A message and AMS lists down
 * to each mode's window and checks the UUT contract. It next checks the first swap, where the UUT
 * drops VBUS to vSafe0V and sends PS_RDY, and then the second swap, where the Tester drops VBUS
 * and the UUT restores vSafe5V and asserts Rp. The helpers locate packets through the
 * ObtainedPDMsgIndex of fixed element positions in the PR_Swap AMS. They time the analog checks
 * from the start and stop times of those packets. The nine sub-results, TC_9#1 to TC_9#9, are
 * built fresh for each mode and merged into one overall result.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Robustness test case for DRP devices; it relies on the helper members ObjValHelp,
    /// ObjTstrUtil, m_ObjPD2Helper and m_ObjConfHelp reached through the base class, and overrides
    /// the PreConfigure, Configure and Validate stages.
    /// </summary>
    public class TC_9_DRP_Dual_Role_Power_Behavior_Verification : RobustnessTestcase
    {
        /// <summary>
        /// TC_9_DRP_Dual_Role_Power_Behavior_Verification parameterized constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        public TC_9_DRP_Dual_Role_Power_Behavior_Verification(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objTestCaseDetails, tstrUtil, valHelper)
        {
        }

        #region Methods

        #region Public

        /// <summary>
        /// Prepares all the required Pre configurations of the Hardware which is required to execute the Validation of the testcase to obtain the required captures.
        /// </summary>
        public override bool PreConfigure()
        {
            // Starts false, so a non-DRP DUT or an exception during base pre-configuration both
            // report failure to the caller.
            bool bIsSuccess = false;
            try
            {
                // Only a DRP DUT proceeds to the base pre-configuration; every other DUT type is
                // marked NotApplicable with its declared type name in the description, and the
                // method returns false.
                if (ModuleHelper.DUTType == USBPDDeviceType.UUT_Is_DRP)
                {
                    bIsSuccess = base.PreConfigure();
                }
                else
                {
                    // This test is only for UUT - DRP
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller sees false rather than an
                // exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bIsSuccess;
        }

        /// <summary>
        /// Prepares all the required Post configurations of the Hardware which is required to execute the Validation of the testcase to obtain the required captures.
        /// </summary>
        public override bool Configure()
        {
            // Stays false if the base configuration throws, because the exception is only logged.
            bool bIsSuccess = false;
            try
            {
                // No test-specific configuration is added; the outcome is whatever the base class
                // reports.
                bIsSuccess = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bIsSuccess;
        }

        /// <summary>
        /// Validates the testcase events
        /// </summary>
        /// <returns>testcase test result in structure format</returns>
        public override PDTestResult Validate()
        {
            // The base validation runs first and its return value is discarded; the overall result
            // comes only from the checks below.
            base.Validate();
            // Collects the sub-results of every PD mode, nine per mode, in the order they are
            // added at the end of the loop body.
            PDTestResult objTestResultOverAll = new PDTestResult("DRP Dual Role Power Behavior test");
            try
            {
                // Only the Count of this dictionary is used; each loop position 0..Count-1 is
                // passed on as the mode index, so modes are processed by position rather than by
                // dictionary key.
                Dictionary<int, PDModeDetails> dicPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iPDModeIndex = 0; iPDModeIndex < dicPDModeIndex.Count; iPDModeIndex++)
                {
                    // The nine result objects are created inside the loop so each PD mode reports
                    // its own set; an assertion whose checks never run is still added to the
                    // overall result in its initial state.
                    PDTestResult objTestResultPdContractForFirstPrSwap = new PDTestResult("PD Contract and Initial PR_Swap Response Verification", "TC_9#1");
                    PDTestResult objTestResultSourceSafeVoltBeforePsRDY = new PDTestResult(string.Format("{0} after driving the VBUS voltage to vSafe0V Verification", MsgType.PS_RDY.DeclaredName()), "TC_9#2");
                    PDTestResult objTestResultSrcPsRdyAfterVbtTrans = new PDTestResult("Source-to-Sink PS_RDY Timing Verification and Re-established PD Contract", "TC_9#3");
                    PDTestResult objTestResultPdContractForSecondPrSwap = new PDTestResult("Second PR_Swap Response Verification", "TC_9#4");
                    PDTestResult objTestResultRoleSwitchedInterval = new PDTestResult("Sink-to-Source Power Transition Initiation Verification", "TC_9#5");
                    PDTestResult objTestResultAssertionRpBeforePsRDY = new PDTestResult("Sink-to-Source Rp Assertion before vSafe5V Verification", "TC_9#6");
                    PDTestResult objTestResultAssertionPsRdyAfterVbtTrans = new PDTestResult("Sink-to-Source PS_RDY after vSafe5V Verification", "TC_9#7");
                    PDTestResult objTestResultPsRdyIntervalAfterOffTime = new PDTestResult("Sink-to-Source PS_RDY Timing Verification", "TC_9#8");
                    PDTestResult objTestResultPdContractForSecondPrSwapValidation = new PDTestResult("Final PD Contract Re-establishment Verification", "TC_9#9");

                    // The same full Port A AMS and message lists are used for every mode; only the
                    // start and stop indexes computed next differ between iterations.
                    List<AtomicMessageSequence> ListAmsSP_PortA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> PDMessageList_SP_PortA = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStIndexAMS = -1;
                    int iSpIndexAMS = -1;
                    // Finds where this mode's AMS range begins and ends in the Port A AMS list, so
                    // later AMS searches stay inside the current mode.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeIndex, out iStIndexAMS, out iSpIndexAMS, ListAmsSP_PortA);

                    int iStIndex = -1;
                    int iSpIndex = -1;
                    // Finds the matching start and stop positions in the raw message list, which
                    // bound the packet searches done by the helpers.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeIndex, out iStIndex, out iSpIndex, PDMessageList_SP_PortA);

                    // Bundles both lists and both index pairs so every helper below searches the
                    // same per-mode window.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(PDMessageList_SP_PortA, iStIndex, iSpIndex, ListAmsSP_PortA, iStIndexAMS, iSpIndexAMS);

                    // UUT PD Contract Check
                    AtomicMessageSequence curAMSForUutPDContract;
                    // The contract check writes into the same result object (TC_9#1) as the first
                    // PR_Swap response check, so #1 can carry both outcomes.
                    ObjValHelp.Validate_UUT_PDC_Check(objTestResultPdContractForFirstPrSwap, objCurrentIterationDetail, out curAMSForUutPDContract);

                    PDMessage respPdMsg;
                    AtomicMessageSequence currentAMS;
                    // checkID 1 selects the first PR_Swap AMS; on success currentAMS is that AMS
                    // and respPdMsg is the UUT's Accept, both of which the sequence checks below
                    // need.
                    bool bSuccessResult1 = ValidatePRSwapAMS(objTestResultPdContractForFirstPrSwap, objCurrentIterationDetail, checkID: 1, out currentAMS, out respPdMsg);

                    // Only an Accept from the UUT leads to checks #2 and #3; a Reject, Wait,
                    // missing response or exception leaves them in their initial state.
                    if (bSuccessResult1)
                    {
                        // Fills #2 (UUT PS_RDY with VBUS at vSafe0V) and #3 (timing and VBUS on
                        // the Tester PS_RDY); it must run before the contract check because both
                        // write to #3.
                        ValidateFirstPr_SwapSequence(objCurrentIterationDetail, objTestResultSourceSafeVoltBeforePsRDY, objTestResultSrcPsRdyAfterVbtTrans, respPdMsg, currentAMS);
                        // Checks the new contract inside the same AMS at elements 4 to 7, with
                        // checkID 1 selecting which side is expected to send each message.
                        ValidatePRSwap_PDContract_As4_As9(objTestResultSrcPsRdyAfterVbtTrans, objCurrentIterationDetail, currentAMS, 1);
                    }

                    // The second swap is attempted only when the first was accepted; currentAMS
                    // and respPdMsg are overwritten with the second swap's AMS and response.
                    if (bSuccessResult1)
                    {
                        // Second PR_Swap Response Verification
                        bSuccessResult1 = ValidatePRSwapAMS(objTestResultPdContractForSecondPrSwap, objCurrentIterationDetail, checkID: 4, out currentAMS, out respPdMsg);
                    }

                    if (bSuccessResult1)
                    {
                        // Fills #5 to #8 from the second swap's GoodCRC, the Tester PS_RDY, the
                        // UUT Rp assertion and the UUT PS_RDY.
                        ValidateSecondPr_SwapSequence(objCurrentIterationDetail, objTestResultRoleSwitchedInterval, objTestResultAssertionRpBeforePsRDY, objTestResultAssertionPsRdyAfterVbtTrans, objTestResultPsRdyIntervalAfterOffTime, respPdMsg, currentAMS);
                        // checkID 4 reverses the expected senders of Source_Capabilities, Request,
                        // Accept and PS_RDY compared with the first swap.
                        ValidatePRSwap_PDContract_As4_As9(objTestResultPdContractForSecondPrSwapValidation, objCurrentIterationDetail, currentAMS, 4);
                    }

                    // Add to the Overall Validation.
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultPdContractForFirstPrSwap);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultSourceSafeVoltBeforePsRDY);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultSrcPsRdyAfterVbtTrans);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultPdContractForSecondPrSwap);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultRoleSwitchedInterval);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultAssertionRpBeforePsRDY);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultAssertionPsRdyAfterVbtTrans);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultPsRdyIntervalAfterOffTime);
                    ObjValHelp.AddTestResult(objTestResultOverAll, objTestResultPdContractForSecondPrSwapValidation);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop for all remaining modes; the results gathered so far
                // are still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objTestResultOverAll;
        }

        #region Assert 1

        /// <summary>
        /// Validates the Losing role and PR swap succuess wit UUT PR_Swap cycle
        /// </summary>
        /// <param name="objTestResultPrSwap"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="curAMS">AtomicMessageSequence list</param>
        /// <returns>returns pr_swap establishing message</returns>
        private bool ValidatePRSwapAMS(PDTestResult objTestResultPrSwap, CurrentIterationDetails objCurrentIterationDetail, int checkID, out AtomicMessageSequence curAMS, out PDMessage acceptMsg)
        {
            // True only when the UUT answered the Tester's PR_Swap with Accept; the caller uses
            // this to decide whether to run the follow-on checks.
            bool bResult = false;
            curAMS = null;
            acceptMsg = null;
            try
            {
                // Placeholders for the out parameters of the AMS lookup; their returned values are
                // not used further here.
                var stIndex = 0;
                var spIndex = 0;
                // Negotiation
                curAMS = m_ObjPD2Helper.FindAMSForCheckID(objTestResultPrSwap, checkID, objCurrentIterationDetail, out stIndex, out spIndex, AMSName.Get_Source_Caps);

                // The lookup keyed by checkID must yield a DRP_PRSwap AMS; a null or differently
                // named AMS counts as the Tester not starting the swap, which gives
                // FailedToExecuteTest rather than Fail.
                if (curAMS != null && curAMS.m_AMSName == AMSName.DRP_PRSwap)
                {
                    // get the first member of element
                    var passIndex = curAMS.ExpAMS.AmsElement.Count > 0 ? curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex : -1;
                    // Element 0 of the expected AMS should be the Tester's PR_Swap; an index of -1
                    // marks a missing element, and the null check below covers the case where no
                    // message comes back.
                    PDMessage txPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                    // Both the message type and its origin are checked, because a PR_Swap sent by
                    // the UUT at this position does not satisfy a Tester-initiated swap.
                    if (txPdMsg != null && txPdMsg.msgType == MsgType.PR_Swap && txPdMsg.IsTesterMsg)
                    {
                        // get the second member of element
                        passIndex = curAMS.ExpAMS.AmsElement.Count > 1 ? curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                        // Element 1 should hold the UUT's answer to the PR_Swap; this is also what
                        // the caller receives through acceptMsg.
                        acceptMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                        // A response marked as a Tester message is treated the same as no
                        // response.
                        if (acceptMsg != null && !acceptMsg.IsTesterMsg)
                        {
                            // Accept passes and returns true; Reject or Wait means the UUT
                            // declined the swap, so the check is NotApplicable and false is
                            // returned; any other reply fails.
                            switch (acceptMsg.msgType)
                            {
                                case MsgType.Accept:
                                    bResult = true;
                                    objTestResultPrSwap.UpdateTestResult(TestResult.Pass);
                                    break;

                                case MsgType.Reject:
                                case MsgType.Wait:
                                    objTestResultPrSwap.UpdateTestResult(TestResult.NotApplicable);
                                    break;

                                default:
                                    objTestResultPrSwap.UpdateTestResult(TestResult.Fail);
                                    break;
                            }

                            // update packet data to results
                            objTestResultPrSwap.UpdateTestDesc(string.Format("{0} responded with {1} message for Tester's {2} message at packet index {3}.", OriginType.UUT.DeclaredName(), acceptMsg.msgType.DeclaredName(), MsgType.PR_Swap.DeclaredName(), acceptMsg.ActualGlobalIndex));
                            objTestResultPrSwap.MapPacketDetails(acceptMsg);
                        }
                        else
                        {
                            // The UUT gave no usable reply, so the check fails and the Tester's
                            // PR_Swap packet is mapped as the reference point, using the AMS start
                            // index in the description.
                            objTestResultPrSwap.UpdateTestDesc(string.Format("UUT failed to respond for Tester's {0} message at packet index {1}", MsgType.PR_Swap.DeclaredName(), curAMS.GlobalStIndex));
                            objTestResultPrSwap.UpdateTestResult(TestResult.Fail);
                            objTestResultPrSwap.MapPacketDetails(txPdMsg);
                        }
                    }
                    else
                    {
                        // Element 0 was missing or was not a Tester PR_Swap, so the Tester side
                        // did not run the swap and the outcome is FailedToExecuteTest.
                        objTestResultPrSwap.UpdateTestDesc(string.Format("Tester failed to initiate {0} message", MsgType.PR_Swap.DeclaredName()));
                        objTestResultPrSwap.UpdateTestResult(TestResult.FailedToExecuteTest);
                    }
                }
                else
                {
                    objTestResultPrSwap.UpdateTestDesc(string.Format("Tester failed to initiate {0} message", MsgType.PR_Swap.DeclaredName()));
                    objTestResultPrSwap.UpdateTestResult(TestResult.FailedToExecuteTest);
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns false, and the result object keeps
                // whatever was written before the throw.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Validates the Losing role and PR swap with the Response
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="valAssertion2">Test case, Test result object</param>
        /// <param name="valAssertion3">Test case, Test result object</param>
        /// <param name="respPdMsg">PR_SWAP response msg</param>
        /// <param name="curAMS">Pr swap current Ams</param>
        private ValidateMsgSeq ValidateFirstPr_SwapSequence(CurrentIterationDetails objCurrentIterationDetail, PDTestResult valAssertion2, PDTestResult valAssertion3, PDMessage respPdMsg, AtomicMessageSequence curAMS)
        {
            // Describes the GoodCRC that acknowledges the UUT's PR_Swap response; the flag passed
            // in is the negated origin of that response, which is true for a UUT Accept.
            ValidateMsgSeq objValBackToUuT = new ValidateMsgSeq(MsgType.GoodCRC, !respPdMsg.IsTesterMsg);
            try
            {
                // Searches the per-mode message list for that SOP GoodCRC, starting at the global
                // index of the Accept.
                PDMessage backToUutGCRCPdMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetail.msgList, objValBackToUuT, SOP_TYPE.SOP, null, respPdMsg.ActualGlobalIndex);

                if (backToUutGCRCPdMsg != null)
                {
                    // The search result's type is checked again; anything other than GoodCRC is
                    // reported as a missing Tester packet.
                    if (backToUutGCRCPdMsg.msgType == MsgType.GoodCRC)
                    {
                        // get the Third member of element
                        var passIndex = curAMS.ExpAMS.AmsElement.Count > 2 ? curAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex : -1;
                        // Element 2 of the PR_Swap AMS should be the UUT's PS_RDY, sent after it
                        // has removed VBUS.
                        PDMessage nxtpdMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                        if (nxtpdMessage != null)
                        {
                            if (nxtpdMessage.msgType == MsgType.PS_RDY)
                            {
                                // The interval runs from the end of the GoodCRC to the start of
                                // PS_RDY; for example, GoodCRC ending at 1.200 s and PS_RDY
                                // starting at 1.650 s gives 0.45 s.
                                double paststrtTime = backToUutGCRCPdMsg.dStopTime;
                                double currStopTime = nxtpdMessage.dStartTime;

                                double delta = currStopTime - paststrtTime;

                                double rdOccVal = 0;
                                double mxOccVal = 0;

                                // get the stop of source vsafe0V
                                long clocktick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                                        (int)LSADC_Channel.VBUS, paststrtTime, 0.5, PDSpecLimits.vSafe0V_Max);
                                // Stays 0 when no sample reaches vSafe0V_Max within 0.5 s after
                                // the GoodCRC, so the averaging window below then starts at time 0
                                // instead of at the crossing.
                                double stopTime = 0;
                                if (clocktick != -1)
                                {
                                    stopTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clocktick);
                                }

                                // Averages VBUS over a 0.005 s window from the crossing time; the
                                // rdOccVal value obtained from this call, not the average, decides
                                // #2.
                                double av_vSafe0V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, stopTime, 0.005, out rdOccVal, out mxOccVal);

                                // validate the voltage
                                if (rdOccVal < PDSpecLimits.vSafe0V_Max)
                                {
                                    // VBUS below vSafe0V_Max in that window passes #2; either way
                                    // the UUT PS_RDY packet is mapped to #2 afterwards.
                                    valAssertion2.UpdateTestDesc(string.Format("{0} respond {1} message to PR_SWap after VBUS voltage to vSafe0V(0V - 0.8V).The present voltage is {2}V", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), rdOccVal.ToString("#0.####")));
                                    valAssertion2.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    valAssertion2.UpdateTestDesc(string.Format("{0} respond {1} message to PR_SWap,but VBUS voltage not within vSafe0V(0V - 0.8V).The present voltage is {2}V", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), rdOccVal.ToString("#0.####")));
                                    valAssertion2.UpdateTestResult(TestResult.Fail);
                                }
                                valAssertion2.MapPacketDetails(nxtpdMessage);

                                // Default Wait time
                                double deltaPdclmt = 0.75;

                                // PS_RDY must start less than 0.75 s after the GoodCRC ended; with
                                // the 0.45 s example above #3 passes, while 0.80 s would fail.
                                if (delta < deltaPdclmt)
                                {
                                    // The interval is rounded to five decimals and then scaled, so
                                    // 0.456789 s is shown as 456.79 ms.
                                    valAssertion3.UpdateTestDesc(string.Format("{0} respond {1} within tPSSourceOff_Min(750ms) time.The present interval is {2}ms", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), Math.Round(delta, 5) * PDSpecLimits.Thousand));
                                    valAssertion3.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    valAssertion3.UpdateTestDesc(string.Format("{0} respond PS_RDY not within tPSSourceOff_Min(750ms) time.The present interval is {1}ms", OriginType.UUT.DeclaredName(), Math.Round(delta, 5) * PDSpecLimits.Thousand));
                                    valAssertion3.UpdateTestResult(TestResult.Fail);
                                }

                                // get the fourth member of element
                                passIndex = curAMS.ExpAMS.AmsElement.Count > 3 ? curAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex : -1;
                                PDMessage tstrPsRdyPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                                if (tstrPsRdyPdMsg != null)
                                {
                                    int chkIndx = -1;
                                    bool OriginTypecheck;
                                    // Finds the GoodCRC for the UUT's PS_RDY; it replaces the
                                    // local respPdMsg only, and the caller's reference is not
                                    // affected.
                                    respPdMsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.PS_RDY, nxtpdMessage.ActualGlobalIndex, nxtpdMessage.IsTesterMsg, out chkIndx, out OriginTypecheck);
                                    if (respPdMsg != null)
                                    {
                                        //this is for vbus on duration
                                        paststrtTime = respPdMsg.dStopTime;
                                        // The window runs from the end of that GoodCRC to the
                                        // start of the Tester PS_RDY, covering the time VBUS is
                                        // being brought up.
                                        currStopTime = tstrPsRdyPdMsg.dStartTime;
                                        delta = currStopTime - paststrtTime;

                                        // Reset so the averaging call below fills them with values
                                        // for the new window only.
                                        rdOccVal = 0;
                                        mxOccVal = 0;

                                        // calculate average value in delta seconds from the init Time
                                        av_vSafe0V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, paststrtTime, delta, out rdOccVal, out mxOccVal);

                                        // The maximum VBUS seen in the window must lie within
                                        // vSafe5V_Min..vSafe5V_Max; #3 receives this result after
                                        // the timing result above.
                                        if (mxOccVal >= PDSpecLimits.vSafe5V_Min && mxOccVal <= PDSpecLimits.vSafe5V_Max)
                                        {
                                            valAssertion3.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            valAssertion3.UpdateTestResult(TestResult.Fail);
                                        }

                                        // update packet details to results
                                        valAssertion3.UpdateTestDesc(string.Format("Tester respond {0} message to UUT message.Expected VBUS voltage range is vSafe5V(4.75V - 5.5V) and measured voltage is {1}V", MsgType.PS_RDY.DeclaredName(), mxOccVal.ToString("#0.####")));
                                        // The Tester PS_RDY packet is mapped to #3 and the
                                        // description reports the measured maximum with up to four
                                        // decimals.
                                        valAssertion3.MapPacketDetails(tstrPsRdyPdMsg);
                                    }
                                    else
                                    {
                                        // No GoodCRC was found for the UUT PS_RDY, so the VBUS
                                        // window cannot be formed and #3 is FailedToExecuteTest.
                                        valAssertion3.UpdateTestDesc("Tester initiated message is missing");
                                        valAssertion3.UpdateTestResult(TestResult.FailedToExecuteTest);
                                    }
                                }
                                else
                                {
                                    // The Tester PS_RDY at element 3 is missing, so #3 cannot be
                                    // measured and is marked FailedToExecuteTest.
                                    valAssertion3.UpdateTestDesc("Tester initiated message is missing");
                                    valAssertion3.UpdateTestResult(TestResult.FailedToExecuteTest);
                                }
                            }
                            else
                            {
                                // Element 2 exists but is not PS_RDY, which counts as the UUT
                                // failing to send it, so #2 fails.
                                valAssertion2.UpdateTestDesc(string.Format("UUT not sent {0} message after received {1}.", MsgType.PS_RDY.DeclaredName(), MsgType.Accept.DeclaredName()));
                                valAssertion2.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            // Element 2 is missing altogether; this is reported the same way as a
                            // wrong message type.
                            valAssertion2.UpdateTestDesc(string.Format("UUT not sent {0} message after received {1}.", MsgType.PS_RDY.DeclaredName(), MsgType.Accept.DeclaredName()));
                            valAssertion2.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // The GoodCRC search returned a message of another type; this is treated
                        // as a missing Tester packet and #2 is FailedToExecuteTest.
                        valAssertion2.UpdateTestDesc(string.Format("Tester packet is missing for the {0}", respPdMsg.ActualGlobalIndex));
                        valAssertion2.UpdateTestResult(TestResult.FailedToExecuteTest);
                    }
                }
                else
                {
                    // No GoodCRC was found after the Accept, so none of the timing or voltage
                    // checks of #2 and #3 can run.
                    valAssertion2.UpdateTestDesc(string.Format("Tester packet is missing for the {0}", respPdMsg.ActualGlobalIndex));
                    valAssertion2.UpdateTestResult(TestResult.FailedToExecuteTest);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns the GoodCRC search descriptor; the results themselves are delivered only
            // through the two PDTestResult objects.
            return objValBackToUuT;
        }

        /// <summary>
        /// Used to validate the PD Contract after the successful PR_SWAP event. [As-4], [As-9], [As-19], [As-20], [RSV-8]
        /// </summary>
        /// <param name="retTestRes">Result values</param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="currentAMS">Pr swap current Ams</param>
        /// <param name="checkID">pass id for existing implementation</param>
        private void ValidatePRSwap_PDContract_As4_As9(PDTestResult retTestRes, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence currentAMS, int checkID)
        {
            // Fail is only the starting value; each failure branch picks Fail or
            // FailedToExecuteTest depending on who was expected to send the missing message.
            TestResult objTestRslt = TestResult.Fail;
            OriginType orgType = OriginType.UUT;
            int pdMsgIndex = 0;
            var passIndex = 0;
            bool flag = false;

            try
            {
                // The contract messages are expected at AMS elements 4, 5, 6 and 7 in turn:
                // Source_Capabilities, Request, Accept and PS_RDY.
                pdMsgIndex = 4;
                // flag is true when the Tester (Port_A) should send the message being checked;
                // with checkID 1 the Tester sends Source_Capabilities, Accept and PS_RDY and the
                // UUT sends Request, and any other checkID reverses this.
                flag = checkID == 1;
                passIndex = currentAMS.ExpAMS.AmsElement.Count > pdMsgIndex ? currentAMS.ExpAMS.AmsElement[pdMsgIndex].ObtainedPDMsgIndex : -1;
                PDMessage objPDLogMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                // A missing element or a different message type at element 4 ends the chain at
                // once.
                if (objPDLogMsg != null && objPDLogMsg.msgType == MsgType.Source_Capabilities)
                {
                    pdMsgIndex += 1;
                    // Request comes from the other side; for example, with checkID 4 flag becomes
                    // true here, so a missing Request is blamed on Port_A and gives
                    // FailedToExecuteTest.
                    flag = checkID != 1;
                    passIndex = currentAMS.ExpAMS.AmsElement.Count > pdMsgIndex ? currentAMS.ExpAMS.AmsElement[pdMsgIndex].ObtainedPDMsgIndex : -1;
                    PDMessage objPDLogMsg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                    if (objPDLogMsg1 != null && objPDLogMsg1.msgType == MsgType.Request)
                    {
                        pdMsgIndex += 1;
                        // Accept comes from the same side that sent Source_Capabilities.
                        flag = checkID == 1;
                        passIndex = currentAMS.ExpAMS.AmsElement.Count > pdMsgIndex ? currentAMS.ExpAMS.AmsElement[pdMsgIndex].ObtainedPDMsgIndex : -1;
                        PDMessage objPDLogMsg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                        if (objPDLogMsg2 != null && objPDLogMsg2.msgType == MsgType.Accept)
                        {
                            pdMsgIndex += 1;
                            // PS_RDY is expected from the same side as the Accept.
                            flag = checkID == 1;
                            passIndex = currentAMS.ExpAMS.AmsElement.Count > pdMsgIndex ? currentAMS.ExpAMS.AmsElement[pdMsgIndex].ObtainedPDMsgIndex : -1;
                            PDMessage objPDLogMsg3 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                            if (objPDLogMsg3 != null && objPDLogMsg3.msgType == MsgType.PS_RDY)
                            {
                                // All four messages were found in order, so the contract is
                                // re-established; the PS_RDY packet is mapped and its sender is
                                // named in the description.
                                orgType = (flag ? OriginType.Port_A : OriginType.UUT);
                                retTestRes.UpdateTestResult(TestResult.Pass);
                                retTestRes.MapPacketDetails(objPDLogMsg3);
                                retTestRes.UpdateTestDesc(string.Format("{0} sent {1} message at packet index {2}.", orgType.DeclaredName(), MsgType.PS_RDY.DeclaredName(), objPDLogMsg3.ActualGlobalIndex));
                            }
                            else
                            {
                                // A missing PS_RDY expected from Port_A gives FailedToExecuteTest
                                // and one expected from the UUT gives Fail; the previous message,
                                // the Accept, is mapped and its index is reported.
                                objTestRslt = (flag) ? TestResult.FailedToExecuteTest : TestResult.Fail;
                                orgType = (flag ? OriginType.Port_A : OriginType.UUT);
                                retTestRes.UpdateTestResult(objTestRslt);
                                retTestRes.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index{2}.", orgType.DeclaredName(), MsgType.PS_RDY.DeclaredName(), objPDLogMsg2.ActualGlobalIndex));
                                retTestRes.MapPacketDetails(objPDLogMsg2);
                            }
                        }
                        else
                        {
                            // Same rule for a missing Accept; the Request packet is mapped as the
                            // last good reference.
                            objTestRslt = (flag) ? TestResult.FailedToExecuteTest : TestResult.Fail;
                            orgType = (flag ? OriginType.Port_A : OriginType.UUT);
                            retTestRes.UpdateTestResult(objTestRslt);
                            retTestRes.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index{2}.", orgType.DeclaredName(), MsgType.Accept.DeclaredName(), objPDLogMsg1.ActualGlobalIndex));
                            retTestRes.MapPacketDetails(objPDLogMsg1);
                        }
                    }
                    else
                    {
                        // Same rule for a missing Request; the Source_Capabilities packet is
                        // mapped as the reference.
                        objTestRslt = (flag ? TestResult.FailedToExecuteTest : TestResult.Fail);
                        orgType = (flag ? OriginType.Port_A : OriginType.UUT);
                        retTestRes.UpdateTestResult(objTestRslt);
                        retTestRes.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index{2}.", orgType.DeclaredName(), MsgType.Request.DeclaredName(), objPDLogMsg.ActualGlobalIndex));
                        retTestRes.MapPacketDetails(objPDLogMsg);
                    }
                }
                else
                {
                    // Nothing valid was found at element 4, so no packet is mapped and the AMS
                    // start index is reported instead.
                    objTestRslt = (flag) ? TestResult.FailedToExecuteTest : TestResult.Fail;
                    orgType = (flag ? OriginType.Port_A : OriginType.UUT);
                    retTestRes.UpdateTestResult(objTestRslt);
                    retTestRes.UpdateTestDesc(string.Format("{0} failed to send {1} message at packet index {2}.", orgType.DeclaredName(), MsgType.Source_Capabilities.DeclaredName(), currentAMS.GlobalStIndex));
                }
            }
            catch (Exception ex)
            {
                // Any exception fails the check and asks for manual review of the capture.
                retTestRes.UpdateTestResult(TestResult.Fail);
                retTestRes.UpdateTestDesc("kindly check the capture and confirm the failure.");
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        #region Assert 2
        /// <summary>
        /// Validates the Losing role and PR swap with the Response
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="valAssertion5">Test case, Test result object</param>
        /// <param name="valAssertion6">Test case, Test result object</param>
        /// <param name="respPdMsg">PR_SWAP response msg</param>
        /// <param name="curAMS">Pr swap current Ams</param>
        private void ValidateSecondPr_SwapSequence(CurrentIterationDetails objCurrentIterationDetail, PDTestResult valAssertion5, PDTestResult valAssertion6, PDTestResult valAssertion7, PDTestResult valAssertion8, PDMessage respPdMsg, AtomicMessageSequence curAMS)
        {
            // Same GoodCRC descriptor as in the first swap: the acknowledgment of the UUT's
            // response to the second PR_Swap.
            ValidateMsgSeq objValBackToUuT = new ValidateMsgSeq(MsgType.GoodCRC, !respPdMsg.IsTesterMsg);
            try
            {
                // Searches from the UUT response's global index for that SOP GoodCRC; its stop
                // time anchors every timing check of the second swap.
                PDMessage backToUutGCRCPdMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetail.msgList, objValBackToUuT, SOP_TYPE.SOP, null, respPdMsg.ActualGlobalIndex);

                if (backToUutGCRCPdMsg != null)
                {
                    // Any other message type at this point is reported on #7 as a missing Tester
                    // packet.
                    if (backToUutGCRCPdMsg.msgType == MsgType.GoodCRC)
                    {
                        // Adds a fixed 0.035 s to the GoodCRC stop time; this shifted time is the
                        // common start for the vSafe0V check (#5), the Tester PS_RDY interval (#6)
                        // and the UUT PS_RDY interval (#8).
                        double keepStartTime = backToUutGCRCPdMsg.dStopTime + 0.035;
                        // #5 measures how long VBUS takes to reach vSafe0V after that start time.
                        Validate_tSafe0V_Max(valAssertion5, keepStartTime);

                        // update packet details to results
                        valAssertion5.MapPacketDetails(backToUutGCRCPdMsg);

                        // get the third member of element
                        var passIndex = 2;
                        // Element 2 of this AMS should be the Tester's PS_RDY, announcing that it
                        // has stopped sourcing.
                        passIndex = curAMS.ExpAMS.AmsElement.Count > passIndex ? curAMS.ExpAMS.AmsElement[passIndex].ObtainedPDMsgIndex : -1;
                        PDMessage tstrPsRdyPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                        // Type and Tester origin are both required; otherwise #6, #7 and #8 are
                        // skipped and only #7 records the problem.
                        if (tstrPsRdyPdMsg != null && tstrPsRdyPdMsg.msgType == MsgType.PS_RDY && tstrPsRdyPdMsg.IsTesterMsg)
                        {
                            // update packet details to results
                            valAssertion7.MapPacketDetails(tstrPsRdyPdMsg);

                            // #6 is mapped to the Tester PS_RDY here, while ValidateUUTRp_Asserted
                            // later replaces its verdict with the Rp check.
                            valAssertion6.MapPacketDetails(tstrPsRdyPdMsg);
                            // Runs before the UUT PS_RDY check so that #6 first gets the Tester
                            // PS_RDY timing and is then updated by the Rp check inside
                            // ValidateUUTPsRdyMsg.
                            ValidateTesterPsRDY(valAssertion6, tstrPsRdyPdMsg, keepStartTime);
                            ValidateUUTPsRdyMsg(curAMS, objCurrentIterationDetail, tstrPsRdyPdMsg, backToUutGCRCPdMsg, valAssertion6, valAssertion7, valAssertion8, keepStartTime);
                        }
                        else
                        {
                            // The missing Tester PS_RDY is reported against the AMS start index,
                            // since no packet exists to map.
                            valAssertion7.UpdateTestDesc(string.Format("Tester packet is missing at packet index {0}.", curAMS.GlobalStIndex));
                            valAssertion7.UpdateTestResult(TestResult.FailedToExecuteTest);
                        }
                    }
                    else
                    {
                        // The message found after the response was not a GoodCRC; #5 to #8 stay
                        // unset and #7 alone records the failure.
                        valAssertion7.UpdateTestDesc(string.Format("Tester packet is missing at the {0}", respPdMsg.ActualGlobalIndex));
                        valAssertion7.UpdateTestResult(TestResult.FailedToExecuteTest);
                    }
                }
                else
                {
                    // No GoodCRC was found at all, so none of the second-swap timing checks can be
                    // anchored.
                    valAssertion7.UpdateTestDesc(string.Format("Tester packet is missing at the {0}", respPdMsg.ActualGlobalIndex));
                    valAssertion7.UpdateTestResult(TestResult.FailedToExecuteTest);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate the VBUS voltage is equal or less than vSafe0V
        /// </summary>
        /// <param name="stTime"></param>
        private void Validate_tSafe0V_Max(PDTestResult valAssertion5, double stTime)
        {
            // Measures the time from stTime until VBUS first reaches vSafe0V_Max, searching no
            // longer than tSafe0V_Max.
            try
            {
                // get the stop of source vsafe0V
                long clocktick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                        (int)LSADC_Channel.VBUS, stTime, PDSpecLimits.tSafe0V_Max, PDSpecLimits.vSafe0V_Max);
                // Holds the time at which the threshold was reached, or 0 when it was not reached.
                double edTime = 0;
                if (clocktick != -1)
                {
                    // Converts the sample tick of the crossing into capture time, in the same
                    // seconds-based scale as the packet times.
                    edTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clocktick);
                }
                else
                {
                    // With no crossing the interval becomes the absolute value of stTime itself;
                    // for example, stTime 2.0 s gives 2.0 s, which exceeds the limit, so #5 is
                    // FailedToExecuteTest rather than Fail because Port_A drives this step. A
                    // crossing at 2.3 s would give 0.3 s instead.
                    edTime = 0;
                }

                // Calculate time interval
                double time = Math.Abs(edTime - stTime);

                // update the result
                valAssertion5.UpdateTestResult(time < PDSpecLimits.tSafe0V_Max ? TestResult.Pass : TestResult.FailedToExecuteTest);

                // update the reason
                valAssertion5.UpdateTestDesc(string.Format("{0} drives the VBUS voltage to vSafe0V. ", OriginType.Port_A.DeclaredName()) +
                    string.Format("Expected time: {0} ms and measured time: {1} ms.", (PDSpecLimits.tSafe0V_Max * PDSpecLimits.Thousand), Math.Round(time * PDSpecLimits.Thousand, 3)));
            }
            catch (Exception ex)
            {
                // On an exception #5 may be left without a result or description.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// To validate the Pr Swap and Tester initiated PS_RDY msg
        /// </summary>
        /// <param name="valAssertion6">Test case and Test result container</param>
        /// <param name="psRdyPdMsg">PSRDY msg</param>
        /// <param name="stTime">PRSwap good CRC</param>
        private void ValidateTesterPsRDY(PDTestResult valAssertion6, PDMessage psRdyPdMsg, double stTime)
        {
            try
            {
                // 0.75 s and the tSrcTransReqMax_SPR limit, converted here from ms to seconds, are
                // the two bounds used for the Tester PS_RDY interval.
                double defMinWait = 0.75;
                double defMaxWait = PDSpecLimits.tSrcTransReqMax_SPR_ms / PDSpecLimits.Thousand;
                // The interval ends when the Tester PS_RDY starts.
                double endTime = psRdyPdMsg.dStartTime;

                // stTime is the GoodCRC stop plus 0.035 s; for example, a PS_RDY starting 0.65 s
                // after that point gives delta 0.65.
                double delta = endTime - stTime;

                // Check whether losing source waited for source power off time or not.
                bool isInRange = delta > defMaxWait && delta < defMinWait;

                // The outcome is Pass or FailedToExecuteTest, never Fail, because the PS_RDY being
                // timed is the Tester's.
                valAssertion6.UpdateTestResult(isInRange ? TestResult.Pass : TestResult.FailedToExecuteTest);
                valAssertion6.UpdateTestDesc(string.Format("The measured interval is {0}ms and expected limit are {1}ms to {2}ms.", (Math.Round(delta, 5) * PDSpecLimits.Thousand), (defMaxWait * PDSpecLimits.Thousand), (defMinWait * PDSpecLimits.Thousand)));
            }
            catch (Exception ex)
            {
                // An exception leaves #6 without this timing result; the later Rp check still
                // updates it.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// To validate the UUT responded PS_RDY msg
        /// </summary>
        /// <param name="valAssertion6">Test case and Test result container</param>
        /// <param name="acceptGoodCRCPdMsg">GoodCRC</param>
        /// <param name="psRdyPdMsg">PSRDY msg</param>
        /// <param name="stTime">PRSwap good CRC</param>
        private void ValidateUUTPsRdyMsg(AtomicMessageSequence curAMS, CurrentIterationDetails objCurrentIterationDetail, PDMessage psRdyPdMsg, PDMessage acceptGoodCRCPdMsg, PDTestResult valAssertion6, PDTestResult valAssertion7, PDTestResult valAssertion8, double stTime)
        {
            try
            {
                // get the fourth member of element
                var index = 3;
                // Element 3 of the second PR_Swap AMS should be the UUT's PS_RDY, sent once it is
                // sourcing vSafe5V.
                var passIndex = curAMS.ExpAMS.AmsElement.Count > index ? curAMS.ExpAMS.AmsElement[index].ObtainedPDMsgIndex : -1;

                // UUT PsRdy message
                PDMessage uutPsrdyPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(passIndex);

                // The Rp check runs whether or not the UUT PS_RDY is present, and its returned Rp
                // packet supplies the start of the VBUS window below.
                PDMessage uutRpValPdmsg = ValidateUUTRp_Asserted(valAssertion6, objCurrentIterationDetail, acceptGoodCRCPdMsg, stTime);

                // The PS_RDY must be present, of that type and sent by the UUT; otherwise #7 fails
                // and #8 is left untouched.
                if (uutPsrdyPdMsg != null && uutPsrdyPdMsg.msgType == MsgType.PS_RDY && !uutPsrdyPdMsg.IsTesterMsg)
                {
                    double paststrtTime = uutRpValPdmsg.dStopTime;
                    double startEndTime = uutPsrdyPdMsg.dStartTime;
                    // The interval is measured from the shifted GoodCRC time, not from the Rp
                    // packet; for example, stTime 3.000 s and PS_RDY start 3.180 s give 0.18 s.
                    double delta1 = startEndTime - stTime;

                    double rdOccVal = 0;
                    double mxOccVal = 0;

                    // Averages VBUS over a window of length delta1 that starts at the end of the
                    // Rp packet.
                    double av_vSafe0V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(
                        (int)LSADC_Channel.VBUS, paststrtTime, delta1, out rdOccVal,
                        out mxOccVal);
                    // The rounded value, not the raw average, is what #7 compares against the
                    // vSafe5V range.
                    double calcudropVbusMsg = m_ObjPD2Helper.RoundDown_Custom(av_vSafe0V, 3, 10);
                    // Logs the rounded value, the raw average and the window minimum and maximum
                    // to the diagnostic log for reviewing the #7 verdict.
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger((AppFrameWork.DebugModeType.Diag), string.Format("[TC.9] UUT sent {0} message protocol index {1}.", psRdyPdMsg.msgType.DeclaredName(), psRdyPdMsg.ActualGlobalIndex) + string.Format("After round down value is (dRndDwnVal_10mA){0}V and before round down value is (present voltage) {1}V min {2}V and max={3}V.", calcudropVbusMsg, av_vSafe0V, rdOccVal, mxOccVal));

                    // The range includes both vSafe5V_Min and vSafe5V_Max.
                    bool isWithInLmt = calcudropVbusMsg <= PDSpecLimits.vSafe5V_Max && calcudropVbusMsg >= PDSpecLimits.vSafe5V_Min;
                    valAssertion7.UpdateTestResult(isWithInLmt ? TestResult.Pass : TestResult.Fail);
                    // A description is written only when #7 fails; on pass the description is left
                    // empty.
                    valAssertion7.UpdateTestDesc((valAssertion7.TestResult == TestResult.Fail ? string.Format("{0} sent {1} message at packet index {2}. ", OriginType.UUT.DeclaredName(), psRdyPdMsg.msgType.DeclaredName(), uutPsrdyPdMsg.ActualGlobalIndex) +
                    string.Format("Measured voltage: {0:#0.######} V, Expected range: {1} V to {2} V.", calcudropVbusMsg, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max) : string.Empty));

                    // delta1 is converted to ms before the comparison; 0.18 s becomes 180 ms and
                    // passes if that is below tPSSourceOn_SPR_Min.
                    bool isDelinLmt = (delta1 * PDSpecLimits.Thousand) < PDSpecLimits.tPSSourceOn_SPR_Min;
                    valAssertion8.UpdateTestResult(isDelinLmt ? TestResult.Pass : TestResult.Fail);
                    valAssertion8.UpdateTestDesc(string.Format("{0} responded {1} at packet index {2}.Measured time is {3}ms and Expected time is {4}ms .", OriginType.UUT.DeclaredName(), uutPsrdyPdMsg.msgType.DeclaredName(), uutPsrdyPdMsg.ActualGlobalIndex, Math.Round(delta1, 5) * PDSpecLimits.Thousand, PDSpecLimits.tPSSourceOn_SPR_Min));
                    valAssertion8.MapPacketDetails(uutPsrdyPdMsg);
                }
                else
                {
                    // A missing, mistyped or Tester-sent PS_RDY fails #7.
                    valAssertion7.UpdateTestDesc(string.Format("{0} not sent {1} message after received {2}.", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), MsgType.Accept.DeclaredName()));
                    valAssertion7.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                // An exception here leaves #7 and #8 with whatever was written before it.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// To validate whether UUT asserted Rp Value or not
        /// </summary>
        /// <param name="valAssertion6">Test case and Test result container</param>
        /// <param name="objCurrentIterationDetails">PRSwap parameter</param>
        /// <param name="acceptGoodCRCPdMsg">GoodCRC pdmsg</param>
        /// <param name="startTime">PRSwap good CRC</param>
        /// <returns> Rp asserted packet</returns>
        private PDMessage ValidateUUTRp_Asserted(PDTestResult valAssertion6, CurrentIterationDetails objCurrentIterationDetails, PDMessage acceptGoodCRCPdMsg, double startTime)
        {
            // Stays null when no Rp packet is found; in that case the verdict comes from the
            // CC-line measurement instead.
            PDMessage rpValPdmsg = null;
            try
            {
                // Searches for the Rp packet starting at the global index of the second swap's
                // GoodCRC.
                rpValPdmsg = GetRpValue(objCurrentIterationDetails, acceptGoodCRCPdMsg.ActualGlobalIndex);

                // Only a genuine Rp_Value message uses the VBUS check below; a packet that
                // GetRpValue returned because of a state transition falls through to the CC-line
                // path.
                if (rpValPdmsg != null && rpValPdmsg.msgType == MsgType.Rp_Value)
                {
                    // calculate average value over the delta between the start Time and the Rp message
                    double delta = rpValPdmsg.dStartTime - startTime;

                    // Uses the overload that takes a boolean flag instead of the min and max
                    // outputs, averaging VBUS from the Rp start over the interval measured since
                    // startTime.
                    double av_vSafe0V = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                (int)LSADC_Channel.VBUS, rpValPdmsg.dStartTime, delta,
                                true);
                    // The check requires only that the average stays below vSafe5V_Max; there is
                    // no lower bound.
                    bool isAssertedRVal = av_vSafe0V < PDSpecLimits.vSafe5V_Max;
                    valAssertion6.UpdateTestResult(isAssertedRVal ? TestResult.Pass : TestResult.Fail);
                    valAssertion6.UpdateTestDesc(string.Format("{0} asserts Rp at protocol index {1}.The measured voltage is {2}V and expected range below {3}V.", OriginType.UUT.DeclaredName(), rpValPdmsg.ActualGlobalIndex, Math.Round(av_vSafe0V, 5), PDSpecLimits.vSafe5V_Max));
                }
                else
                {
                    // No Rp message was found in the protocol data, so the decision falls back to
                    // the analog CC-line level near the next PS_RDY.
                    ValidatedRp_using_CCline(valAssertion6, objCurrentIterationDetails, acceptGoodCRCPdMsg);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The caller reads this packet's stop time, so the VBUS window in ValidateUUTPsRdyMsg
            // depends on this return value.
            return rpValPdmsg;
        }

        /// <summary>
        /// Used to get the Rp value
        /// </summary>
        /// <param name="objCurrentIterationDetails">PRSwap parameter</param>
        /// <param name="stIndex">GoodCRC Packet index</param>
        /// <returns></returns>
        private PDMessage GetRpValue(CurrentIterationDetails objCurrentIterationDetails, int stIndex)
        {
            // Null means no Rp was found by either search.
            PDMessage rpVal = null;
            try
            {
                // The per-mode message list, which is searched first by global index and then by
                // list position.
                var correctItrDetailsList = objCurrentIterationDetails.msgList;
                // Retrieve the first Rp value sent by the UUT from the start index
                rpVal = correctItrDetailsList.Find(x => x.msgType == MsgType.Rp_Value && x.ActualGlobalIndex >= stIndex && !x.IsTesterMsg);

                // The fallback scan runs only when no UUT-sent Rp_Value appears at or after
                // stIndex.
                if (rpVal == null)
                {
                    // Walks list positions from just after stIndex up to the iteration's stop
                    // bound, so it assumes list positions and global indexes line up.
                    for (var i = stIndex + 1; i < objCurrentIterationDetails.iSpMsgList; i++)
                    {
                        // Unlike the first search, this accepts an Rp_Value of any origin.
                        if (correctItrDetailsList[i].msgType == MsgType.Rp_Value)
                        {
                            rpVal = correctItrDetailsList[i];
                            break;
                        }
                        //if it is transmited within same packet (as per new spec)
                        else if (correctItrDetailsList[i].fsmState_Previous == MsgTypeSec.StateTC_GotoMinReceived && correctItrDetailsList[i].fsmState_Present == MsgTypeSec.StateTC_ReadyPowerSink)
                        {
                            // A packet whose state moved from StateTC_GotoMinReceived to
                            // StateTC_ReadyPowerSink is returned whatever its type; the caller
                            // then finds its type is not Rp_Value and uses the CC-line check.
                            rpVal = correctItrDetailsList[i];
                            break;
                        }
                        else if (correctItrDetailsList[i].msgType == MsgType.Source_Capabilities)
                        {
                            // A Source_Capabilities packet ends the scan, so the search never runs
                            // into the following contract negotiation.
                            break;
                        }
                    }
                } //Condition Ends here
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // May be an Rp_Value, a state-transition packet or null, as described above.
            return rpVal;
        }

        /// <summary>
        /// To validate whether UUT asserted Rp Value or not using CCLine Analog Function
        /// </summary>
        /// <param name="valAssertion6">Test case and Test result container</param>
        /// <param name="objCurrentIterationDetails">PRSwap parameter</param>
        /// <param name="psRdyPdMsg">PSRDY pdmsg</param>
        private void ValidatedRp_using_CCline(PDTestResult valAssertion6, CurrentIterationDetails objCurrentIterationDetails, PDMessage psRdyPdMsg)
        {
            try
            {
                // Describes a PS_RDY with the flag set to false; the next match after the given
                // packet sets the time at which the CC line is sampled.
                ValidateMsgSeq objValRxInitiator = new ValidateMsgSeq(MsgType.PS_RDY, false);

                // Starts one index past the packet passed in, which the caller gives as the second
                // swap's GoodCRC, so the PS_RDY found is the one that follows it.
                PDMessage nextRxPdMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetails.msgList, objValRxInitiator, SOP_TYPE.SOP, null, psRdyPdMsg.ActualGlobalIndex + 1);

                if (nextRxPdMsg != null)
                {
                    // The PS_RDY start time becomes the reference point; ValidateAssertionSix
                    // samples the CC line in the millisecond before it.
                    ValidateAssertionSix(valAssertion6, nextRxPdMsg.dStartTime);
                }
                else
                {
                    // Without a later PS_RDY there is no reference time, so #6 fails.
                    valAssertion6.UpdateTestResult(TestResult.Fail);
                    valAssertion6.UpdateTestDesc("UUT failed to assert Rp");
                }
            }
            catch (Exception ex)
            {
                // An exception leaves #6 with its earlier result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// To validate whether UUT asserted Rp Value or not using CCLine Analog Function
        /// </summary>
        /// <param name="valAssertion6">Test case and Test result container</param>
        /// <param name="startTime">PRSwap good CRC</param>
        private void ValidateAssertionSix(PDTestResult valAssertion6, double startTime)
        {
            try
            {
                double rdOccVal = 0.0;
                double mxOccVal = 0.0;
                // Shifts the start back by 1 ms so the 1 ms average covers the CC line just before
                // the PS_RDY begins; for example, a PS_RDY at 4.000 s gives the window 3.999 s to
                // 4.000 s.
                startTime -= 0.001;

                LSADC_Channel chant = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive() == 1 ? LSADC_Channel.CCLINE_1 : LSADC_Channel.CCLINE_2;
                // The average over that 1 ms window is used for both range checks below.
                double av_vCCLine = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chant, startTime, 0.001, out rdOccVal, out mxOccVal);
                // Logs the measured CC voltage, the vRd gate limits and the channel used for #6.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger((AppFrameWork.DebugModeType.Diag), string.Format("TC.9#6 Obtained voltage:{0},Limit:min {1}V and max{2}V and Active CC line:{3}", av_vCCLine, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, chant.DeclaredName()));

                // The average must first fall between vRd_Default_Min and vRd_3A5V_Max for the Rp
                // to count as found.
                if ((av_vCCLine >= PDSpecLimits.vRd_Default_Min) && (av_vCCLine <= PDSpecLimits.vRd_3A5V_Max))
                {
                    double startingTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)chant, startTime, 0.001, av_vCCLine);
                    double endTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS, startingTime);
                    // Within this branch the verdict compares the same CC average against the
                    // vSafe5V_Min..vSafe5V_Max range.
                    bool isAssertedRVal = av_vCCLine >= PDSpecLimits.vSafe5V_Min && av_vCCLine <= PDSpecLimits.vSafe5V_Max;
                    valAssertion6.UpdateTestResult(isAssertedRVal ? TestResult.Pass : TestResult.Fail);
                    valAssertion6.UpdateTestDesc(string.Format("{0} Rp asserted found. The measured voltage is {1}V and expected range between {2}V to {3}V.", OriginType.UUT.DeclaredName(), Math.Round(av_vCCLine, 5), PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max));
                }
                else
                {
                    valAssertion6.UpdateTestResult(TestResult.Fail);
                    // A CC level outside the vRd window fails #6 and reports the vRd limits in the
                    // description.
                    valAssertion6.UpdateTestDesc(string.Format("{0} Rp asserted voltage not found in expected range. The measured voltage is {1}V and expected range between {2}V to {3}V.", OriginType.UUT.DeclaredName(), Math.Round(av_vCCLine, 5), PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max));
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers here, this logs the exception through the framework
                // logger at Error level, prefixed with the method name.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
