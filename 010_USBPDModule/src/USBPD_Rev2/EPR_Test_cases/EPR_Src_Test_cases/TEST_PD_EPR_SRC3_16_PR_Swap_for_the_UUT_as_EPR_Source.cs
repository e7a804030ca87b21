/*
 * Validates a PR_Swap sent to a UUT that has entered EPR mode as a source. Validate walks each
 * supported PD mode entry and builds the AMS and packet bounds for that pass. It then chains five
 * assertions: the EPR capable field, EPR Mode Enter, the UUT's Enter_Succeeded followed by EPR
 * Source Capabilities within tFirstSourceCap after the tester's GoodCRC, the EPR contract via
 * CP3_2, and the UUT's reply to a tester-sent PR_Swap judged by the configured DUT type. A failure
 * at one stage marks the later assertions Fail, or Incomplete when the missing step is the
 * tester's. Every pass reports into one Rev3UnChkSrc result.
 */
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;
using System;
using System.Collections.Generic;
using SelvaDex;


namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// EPR source test case covering PR_Swap; it overrides PreConfigure, Configure and Validate,
    /// and adds per-assertion helpers.
    /// </summary>
    public class TEST_PD_EPR_SRC3_16_PR_Swap_for_the_UUT_as_EPR_Source : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Fixes the mode to extended power range and copies the host's current
        /// firmware-implementation flag.
        /// </summary>
        public TEST_PD_EPR_SRC3_16_PR_Swap_for_the_UUT_as_EPR_Source(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.extended_Power_Range;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Runs the base pre-configuration only when the VIF EPR support check succeeds; otherwise,
        /// or on an exception, it returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool RetrunValue = false;
            try
            {
                bool b_isSupported = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);

                if (b_isSupported)
                {
                    RetrunValue = base.PreConfigure();
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return RetrunValue;
        }

        /// <summary>
        /// Adds nothing to the base configuration apart from logging any exception and returning
        /// false.
        /// </summary>
        public override bool Configure()
        {
            bool RetrunValue = false;
            try
            {

                RetrunValue = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return RetrunValue;
        }
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult FinalResult = new TestCaseHelper.PDTestResult(nameof(TEST_PD_EPR_SRC3_16_PR_Swap_for_the_UUT_as_EPR_Source), String.Empty);
            try
            {
                base.Validate();

                // Created once before the loop, so the assertions of every pass go into this one
                // object, which is added to FinalResult again on each pass.
                TestCaseHelper.PDTestResult PD3_UFP_Result = new TestCaseHelper.PDTestResult("Rev3UnChkSrc", String.Empty);
                List<AtomicMessageSequence> _lstActualAMSlist = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                Dictionary<int, PDModeDetails> DictPdModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                PD_Spec_Revision revition = PD_Spec_Revision.Revision_3_0;
                int StAmsIndex = -1;
                int SpAmsIndex = -1;
                int StPkIndx = -1;
                int SpPkIndx = -1;

                // Dictionary lookup by key ind means the keys must be 0..Count-1; a missing key
                // raises KeyNotFoundException, which the outer catch logs, and FinalResult then
                // holds only the passes finished so far.
                for (int ind = 0; ind < DictPdModeIndex.Count; ind++)
                {
                    revition = DictPdModeIndex[ind].rev;

                    //Validate section for Current source revision PDO
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(ind, out StAmsIndex, out SpAmsIndex, _lstActualAMSlist);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(ind, out StPkIndx, out SpPkIndx, totalMsgList);


                    TestCaseHelper.PDTestResult objAssertion1 = new TestCaseHelper.PDTestResult(PDOEnum.EPRCapable.DeclaredName() + " field check", "TEST.PD.EPR.SRC3.16#1");
                    TestCaseHelper.PDTestResult objAssertion2 = new TestCaseHelper.PDTestResult(MsgType.EPR_Mode.DeclaredName() + " " + MsgTypeSec.Enter.DeclaredName() + " message check", "TEST.PD.EPR.SRC3.16#2");
                    TestCaseHelper.PDTestResult objAssertion3 = new TestCaseHelper.PDTestResult("tFirstSourceCap timing check", "TEST.PD.EPR.SRC3.16#3");
                    TestCaseHelper.PDTestResult objAssertion4 = new TestCaseHelper.PDTestResult(OriginType.UUT.DeclaredName() + " EPR contract ", "TEST.PD.EPR.SRC3.16#4");
                    TestCaseHelper.PDTestResult objAssertion5 = new TestCaseHelper.PDTestResult(MsgType.PR_Swap.DeclaredName() + " check", "TEST.PD.EPR.SRC3.16#5");
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMsgList, StPkIndx, SpPkIndx, _lstActualAMSlist, StAmsIndex, SpAmsIndex);
                    AtomicMessageSequence EprModeEnterAMSSequence = null;

                    // Assertion 1 gates everything else; its failure marks assertions 2 to 5 Fail.
                    bool bResult = objEPRPwrHelper.EPR_Mode_CapableCheck(objTestCase_Check1: objAssertion1, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, objCurrentIterationDetail.msgList);

                    if (bResult)
                    {
                        // On success this also fills EprModeEnterAMSSequence, which the next two
                        // steps need as their starting AMS.
                        bResult = Validate_EprModeEnterSequence_Assertion2(objCurrentIterationDetail, objAssertion2, ref EprModeEnterAMSSequence);
                        if (bResult)
                        {
                            // Returns the tester's GoodCRC to the UUT's Enter_Succeeded, or null;
                            // that GoodCRC is the time reference for tFirstSourceCap.
                            PDMessage EPREntrySuccessMsg = ValidateEPR_Modesuccess_Sequence(objAssertion3, EprModeEnterAMSSequence, objCurrentIterationDetail);

                            // Only a tester-sent GoodCRC lets the source capability and PR_Swap
                            // checks run.
                            if (EPREntrySuccessMsg != null && EPREntrySuccessMsg.msgType == MsgType.GoodCRC && EPREntrySuccessMsg.IsTesterMsg == true)
                            {
                                Validate_Epr_SourceCap_Sequence_Assertion3_and_4(objAssertion3, objAssertion4, EprModeEnterAMSSequence, objCurrentIterationDetail, EPREntrySuccessMsg);

                                // Runs regardless of how assertions 3 and 4 turned out.
                                ValidatePr_SwapSequence_Assertion5(objAssertion5, objCurrentIterationDetail);
                            }
                            else
                            {
                                // The missing GoodCRC is on the tester side, so assertion 3 is
                                // Incomplete rather than Fail, while assertions 4 and 5 are set to
                                // Fail.
                                objAssertion3.UpdateTestResult(TestResult.Incomplete);
                                objAssertion3.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent the {MsgType.GoodCRC.DeclaredName()} message for {MsgTypeSec.Enter_Succeeded.DeclaredName()}.", -1);
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion4, objAssertion5);

                            }
                        }
                        else
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4, objAssertion5);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion2, objAssertion3, objAssertion4, objAssertion5);
                    }

                    // AddTestResult is used for all five assertions, including those set to Fail
                    // without being evaluated.
                    m_ObjPD2Helper.AddTestResult(PD3_UFP_Result, objAssertion1);
                    m_ObjPD2Helper.AddTestResult(PD3_UFP_Result, objAssertion2);
                    m_ObjPD2Helper.AddTestResult(PD3_UFP_Result, objAssertion3);
                    m_ObjPD2Helper.AddTestResult(PD3_UFP_Result, objAssertion4);
                    m_ObjPD2Helper.AddTestResult(PD3_UFP_Result, objAssertion5);
                    FinalResult.AddTest(PD3_UFP_Result);
                }



            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return FinalResult;
        }
        /// <summary>
        /// With false, it replaces the port's AMS list with the iteration's list and appends every
        /// iteration message to the streamer's total list; with true, it only clears that total
        /// message list and leaves the AMS list unchanged.
        /// </summary>
        public void Add_And_ResetMsgList(CurrentIterationDetails objCurrentIterationDetail, bool isCleareMsgList)
        {
            if (isCleareMsgList == false)
            {
                m_ObjConfHelp.StrmServ.GetAMSList_PortA = objCurrentIterationDetail.amsList;

                for (int index = 0; index < objCurrentIterationDetail.msgList.Count; index++)
                {
                    m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Add(objCurrentIterationDetail.msgList[index]);
                }
            }
            else
            {
                m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Clear();

            }
        }
        
        /// <summary>
        /// Finds the EPR_Mode_UUT AMS, searching with retry index 2, and then runs the Enter
        /// message check over the iteration's full AMS range with priority set. The found AMS is
        /// written to the ref argument only when the check passes. If the AMS is absent, the result
        /// is Incomplete because sending it is the tester's step.
        /// </summary>
        public bool Validate_EprModeEnterSequence_Assertion2(CurrentIterationDetails objCurrentIterationDetail, TestCaseHelper.PDTestResult objAssertion2, ref AtomicMessageSequence eprModeEnterAMSSequence)
        {
            bool retValue = false;

            try
            {
                int retry_index = 2;
                int firstIndx_toSearchFlags = 0;
                int iter_Index = 0;

                AtomicMessageSequence eprModeEnterAMS = m_ObjPD2Helper.FindAMSForCheckID(objAssertion2, retry_index, objCurrentIterationDetail, out firstIndx_toSearchFlags, out iter_Index, AMSName.EPR_Mode_UUT);

                if (eprModeEnterAMS != null)
                {
                    // retValue is still false when passed as isPass, so the check's own return
                    // value alone decides the outcome.
                    retValue = objEPRPwrHelper.EPR_EnterMessageCheck(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, objCurrentIterationDetail.msgList, objAssertion: objAssertion2, isPass: retValue, isPriority: true);
                    if (retValue == true)
                    {
                        eprModeEnterAMSSequence = eprModeEnterAMS;
                    }
                }
                else
                {
                    objAssertion2.UpdateTestResult(TestResult.Incomplete);
                    objAssertion2.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent the {MsgType.EPR_Mode.DeclaredName()} {MsgTypeSec.Enter.DeclaredName()} AMS. ", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }

            return retValue;
        }

        /// <summary>
        /// Asks the helper for the success message inside the enter AMS. It accepts it only if it
        /// is a UUT-sent EPR_Mode with Enter_Succeeded, and then returns the GoodCRC found after
        /// that message's global index. It returns null when there is no such GoodCRC or when the
        /// message does not match, and in the latter case assertion 3 is also marked Fail.
        /// </summary>
        public PDMessage ValidateEPR_Modesuccess_Sequence(TestCaseHelper.PDTestResult objAssertion3, AtomicMessageSequence eprModeEnterAMS, CurrentIterationDetails objCurrentIterationDetail)
        {
            PDMessage retValue = null;
            int MsgIndex = 0;
            bool isFiveRetryAvailable = false;

            try
            {
                PDMessage msg = m_ObjPD2Helper.EPREnterSuccessSeqCheck(objAssertion3, eprModeEnterAMS);

                if (msg != null && msg.msgType == MsgType.EPR_Mode && msg.IsTesterMsg == false && msg.msgTypeSec == MsgTypeSec.Enter_Succeeded)
                {
                    retValue = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, msg.msgType, msg.ActualGlobalIndex, false, out MsgIndex, out isFiveRetryAvailable);
                }
                else
                {
                    objAssertion3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {MsgTypeSec.Enter_Succeeded.DeclaredName()} message at AMS index " + eprModeEnterAMS.AmsIndex + ".", -1);
                    objAssertion3.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception)
            {
                throw;
            }

            return retValue;
        }

        /// <summary>
        /// Looks for an EPR_Source_Cap_UUT child of the enter AMS on SOP and a UUT-sent
        /// Extended_Source_Capabilities inside it. It times the gap from the GoodCRC stop to the
        /// capability message start, and only on a timing pass does CP3_2 judge assertion 4. If the
        /// element check returns false, neither assertion is written here.
        /// </summary>
        private void Validate_Epr_SourceCap_Sequence_Assertion3_and_4(TestCaseHelper.PDTestResult objAssertion3, TestCaseHelper.PDTestResult objAssertion4, AtomicMessageSequence eprModeEnterAMS, CurrentIterationDetails objCurrentIterationDetail, PDMessage goodCRCmsg)
        {
            try
            {
                int MsgIndex = 0;

                AtomicMessageSequence epr_Source_Capabilities_AMS = eprModeEnterAMS.GetDesiredChildList(AMSName.EPR_Source_Cap_UUT, SOP_TYPE.SOP);

                if (epr_Source_Capabilities_AMS != null && epr_Source_Capabilities_AMS.m_AMSName == AMSName.EPR_Source_Cap_UUT)
                {
                    ValidateMsgSeq msgSeqEprSrcCap = new ValidateMsgSeq(MsgType.Extended_Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.None);
                    bool isValid = m_ObjPD2Helper.IsAMSElementPresentCheck(epr_Source_Capabilities_AMS, MsgIndex, objAssertion3, msgSeqEprSrcCap, out PDMessage EPRSrcCapMsg, false);

                    if (isValid)
                    {
                        if (EPRSrcCapMsg != null && EPRSrcCapMsg.msgType == MsgType.Extended_Source_Capabilities && EPRSrcCapMsg.IsTesterMsg == false)
                        {
                            // Scaled by Thousand into the ms units of the description; for
                            // example, a GoodCRC stop at 2.000 and a capability start at 2.120
                            // give 120 ms. Abs makes the value non-negative, so only the size of
                            // the gap is judged.
                            double EPRSrcCapTimeDiff = Math.Abs(EPRSrcCapMsg.dStartTime - goodCRCmsg.dStopTime) * PDSpecLimits.Thousand;

                            string msg = $"{OriginType.UUT.DeclaredName()} sent the {EPRSrcCapMsg.msgType.DeclaredName()} within the " +
                                $"{PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.Thousand}ms. Obtained time difference is {Math.Round(EPRSrcCapTimeDiff, 3)}ms.";

                            // Passes when the gap is under tFirstSourceCap_Max × Thousand; the
                            // lower bound of 0 is always met because of the Abs above.
                            if (EPRSrcCapTimeDiff >= 0 && EPRSrcCapTimeDiff < PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.Thousand)
                            {
                                objAssertion3.UpdateTestResult(TestResult.Pass);
                                objAssertion3.UpdateTestDesc(msg, -1);

                                // The contract check receives the iteration's stop AMS index and
                                // the source capability AMS, and writes its result into assertion
                                // 4.
                                objEprSrcHelper.CP3_2(objCurrentIterationDetail.iSPAmsList, objAssertion4, epr_Source_Capabilities_AMS);
                            }
                            else
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4);
                                objAssertion3.UpdateTestDesc(msg, -1);
                            }
                        }
                        else
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4);
                            objAssertion3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {MsgType.Extended_Source_Capabilities.DeclaredName()} message.", -1);
                        }
                    }
                }
                else
                {
                    // Without the capability AMS neither timing nor contract can be checked, so
                    // both assertions fail.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4);
                    objAssertion3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {AMSName.EPR_Source_Cap_UUT.DeclaredName()} AMS.", -1);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
        }
        
        /// <summary>
        /// Finds the PR_Swap_From_Sink_To_Source_UUT AMS using retry index 5 and checks that it
        /// holds a tester-sent PR_Swap. It then takes the first response after that message and
        /// decides pass or fail from the response type and ModuleHelper.DUTType.
        /// </summary>
        public void ValidatePr_SwapSequence_Assertion5(TestCaseHelper.PDTestResult objAssertion5, CurrentIterationDetails objCurrentIterationDetail)
        {
            int retry_index = 5;
            int firstIndx_toSearchFlags = 0;
            int iter_Index = 0;
            int SearchStartIndex = 0;

            // Preset description, used only when the AMS is not found.
            string msg = string.Format("{0} failed to initiate the {1} AMS. " +
                "Please check the capture and confirm the failure.", OriginType.Tester.DeclaredName(), AMSName.PR_Swap_From_Sink_To_Source_UUT.DeclaredName());

            PDMessage PRSwapMsg = null;

            try
            {
                AtomicMessageSequence PR_Swap_From_Source_To_Sink_AMS = m_ObjPD2Helper.FindAMSForCheckID(
                                            objAssertion5,
                                            retry_index,
                                            objCurrentIterationDetail, out firstIndx_toSearchFlags,
                                            out iter_Index, AMSName.PR_Swap_From_Sink_To_Source_UUT);

                if (PR_Swap_From_Source_To_Sink_AMS != null)
                {
                    ValidateMsgSeq prSwapMsgSeq = new ValidateMsgSeq(MsgType.PR_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.None);
                    bool isValid = m_ObjPD2Helper.IsAMSElementPresentCheck(PR_Swap_From_Source_To_Sink_AMS, SearchStartIndex, objAssertion5, prSwapMsgSeq, out PRSwapMsg, false);

                    if (isValid)
                    {
                        if (PRSwapMsg != null && PRSwapMsg.msgType == MsgType.PR_Swap && PRSwapMsg.IsTesterMsg == true)
                        {


                                // The response search starts at the message right after the
                                // PR_Swap, so the PR_Swap itself cannot match.
                                PDMessage desiredResponse = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, PRSwapMsg.ActualGlobalIndex + 1, prSwapMsgSeq, out _, true, true, false);

                                if (desiredResponse != null)
                                {
                                    string errorMsg = OriginType.UUT.DeclaredName() + " responded with " + desiredResponse.msgType.DeclaredName() + " message and " + OriginType.UUT.DeclaredName() + " type is " + ModuleHelper.DUTType.DeclaredName()
                                                + " at protocol index #" + desiredResponse.ActualGlobalIndex + ".";

                                    // Accept passes only for a DRP, and Reject passes only for
                                    // UFP, DFP or Cable; so a DRP that answers Reject, or any
                                    // other response type, fails.
                                    if (desiredResponse.msgType == MsgType.Accept)
                                    {
                                        if (ModuleHelper.DUTType == USBPDDeviceType.DRP)
                                            objAssertion5.UpdateTestResult(TestResult.Pass);
                                        else
                                            objAssertion5.UpdateTestResult(TestResult.Fail);
                                    }
                                    else if (desiredResponse.msgType == MsgType.Reject)
                                    {
                                        if (ModuleHelper.DUTType == USBPDDeviceType.UFP || ModuleHelper.DUTType == USBPDDeviceType.DFP
                                                || ModuleHelper.DUTType == USBPDDeviceType.Cable)
                                            objAssertion5.UpdateTestResult(TestResult.Pass);
                                        else
                                            objAssertion5.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        objAssertion5.UpdateTestResult(TestResult.Fail);
                                    }

                                    // The same description, naming the response, the DUT type and
                                    // the protocol index, is written for every response type.
                                    objAssertion5.UpdateTestDesc(errorMsg, -1);
                                }
                                else
                                {
                                    // No response was found after the PR_Swap's global index.
                                    objAssertion5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond for {MsgType.PR_Swap.DeclaredName()} message at protocol index #" + PRSwapMsg.ActualGlobalIndex + ".", -1);
                                    objAssertion5.UpdateTestResult(TestResult.Fail);
                                }
                            }
                        else
                        {
                            // The PR_Swap is the tester's message, so its absence makes the
                            // assertion Incomplete rather than Fail.
                            objAssertion5.UpdateTestResult(TestResult.Incomplete);
                            objAssertion5.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent the {MsgType.PR_Swap.DeclaredName()} message.", -1);
                        }
                    }
                }
                else
                {
                    // The AMS was not found, so the preset description is used and the result is
                    // Incomplete.
                    objAssertion5.UpdateTestResult(TestResult.Incomplete);
                    objAssertion5.UpdateTestDesc(msg, -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
        }
       
    }
}
