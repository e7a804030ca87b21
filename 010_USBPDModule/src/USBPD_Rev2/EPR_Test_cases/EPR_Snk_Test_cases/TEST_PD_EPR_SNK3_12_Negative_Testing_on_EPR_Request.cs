/*
 * Checks a captured USB PD trace against assertions #2 to #7 of the EPR sink negative test on
 * EPR_Request, once for each PD mode iteration held in m_SupportedPDModes_Details. Each iteration
 * makes two passes over the EPR mode entry. Steps 1-4 go to a TEST_PD_EPR_SNK3_11 instance. Pass 0
 * then expects the tester to Reject after the port's EPR_Mode and times the port's Hard_Reset;
 * pass 1 expects an Accept, then checks a second, tester-initiated EPR_Request whose Reject must
 * not be followed by a Hard_Reset within tProtErrHardReset. The six assertion fields are shared by
 * all these methods, recreated at the start of every iteration and gathered into one result per
 * iteration under the result Validate returns. IgnoreList entries mark vendor-defined messages,
 * the tester's Reject and the port's Hard_Reset for the common checks named in each entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// USBPD_Rev2_TestCase(TEST.PD.EPR.SNK3.12 Negative Testing on EPR Request)
    /// </summary>
    public class TEST_PD_EPR_SNK3_12_Negative_Testing_on_EPR_Request : USBPD_2_TestCase
    {
        #region Properties
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion

        #region localVariables

        /// <summary>
        /// Instance of the SNK3.11 test case built over the same details and helpers. Its
        /// UpdateVIF_Field, Validate_EPRGetSinkCap_Response_As2 and ValidateEprModeSequence cover
        /// steps 1-4 of each pass.
        /// </summary>
        private TEST_PD_EPR_SNK3_11_PR_Swap_for_the_UUT_as_the_EPR_Sink obj_TestCaseSpecific = null;
        /// <summary>
        /// Result objects for checks #2 to #7. They stay null until UpdatedAssertionDescription
        /// first runs, and are then replaced with new objects at the start of every iteration.
        /// </summary>
        private PDTestResult assertionTestCase2 = null;
        private PDTestResult assertionTestCase3 = null;
        private PDTestResult assertionTestCase4 = null;
        private PDTestResult assertionTestCase5 = null;
        private PDTestResult assertionTestCase6 = null;
        private PDTestResult assertionTestCase7 = null;

        #endregion localVariables

        /// <summary>
        /// Initializes a new instance of the <see cref="TEST_PD_EPR_SNK3_12_Negative_Testing_on_EPR_Request"/> class.
        /// </summary>
        public TEST_PD_EPR_SNK3_12_Negative_Testing_on_EPR_Request(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.EPRModeSupport;
            this.IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            // The SNK3.11 instance gets the same three arguments as this test, so both work over
            // the same test details, configuration helper and validation helper.
            this.obj_TestCaseSpecific = new TEST_PD_EPR_SNK3_11_PR_Swap_for_the_UUT_as_the_EPR_Sink(objtstCaseDetails, tstrUtil, valHelper);
        }

        /// <summary>
        /// Perform the Test Pre configuration.
        /// </summary>
        public override bool PreConfigure()
        {
            // Starts false, so PreConfigure returns false for a VIF without EPR support or for an
            // exception from either call.
            bool isValid = false;
            try
            {
                // The base pre-configuration runs only when the VIF reports EPR support; otherwise
                // it is skipped entirely.
                bool isEPR_Valid = this.m_ObjPD2Helper.CheckEPRSupportField_VIF(this.ObjTestResults, false);
                if (isEPR_Valid)
                {
                    isValid = base.PreConfigure();
                }
                else
                {
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(err);
            }
            return isValid;
        }

        /// <summary>
        /// perfrom test configuration.
        /// </summary>
        public override bool Configure()
        {
            // The result does not depend on base.Configure: it stays true, and any exception from
            // that call is only logged.
            bool isValid = true;
            try
            {
                base.Configure();
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(err);
            }
            return isValid;
        }

        public override PDTestResult Validate()
        {
            // Parent result named after this class; ValidateFWImplementation adds one child to it
            // for each iteration.
            PDTestResult baseTestResult = new PDTestResult(typeof(TEST_PD_EPR_SNK3_12_Negative_Testing_on_EPR_Request).Name, "");
            try
            {
                // The Vendor_Defined entry for the EPR mode entry/exit response timing check is
                // added before base.Validate() runs, so it is already in IgnoreList during the
                // base validation.
                ComValIgnMod ignListForVDMRespTime = new ComValIgnMod(isAMS: true, commonCheck: CommonValTypeEn.EPR_Mode_Entry_Exit_Response_Timing, skipMsg: MsgType.Vendor_Defined);
                this.m_ObjPD2Helper.IgnoreList.Add(ignListForVDMRespTime);
                base.Validate();
                // Runs after base.Validate(). An exception in either call is logged, and the
                // parent result is still returned with whatever children were added before the
                // failure.
                this.ValidateFWImplementation(baseTestResult);
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(err);
            }
            return baseTestResult;
        }

        /// <summary>
        /// Walks every PD mode iteration and builds one Rev3ChkdSnk result holding the six
        /// assertions for each. An exception anywhere in the loop ends all remaining iterations,
        /// and the iteration that threw adds nothing to baseTestResult.
        /// </summary>
        private void ValidateFWImplementation(PDTestResult baseTestResult)
        {
            PDTestResult assertionTestCaseImpl = new PDTestResult("Rev3ChkdSnk", "");
            try
            {
                // The AMS list, mode dictionary and message list are read once and shared by every
                // iteration; only the start/stop indices change from one iteration to the next.
                List<AtomicMessageSequence> stmMsgSeqs = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> iterationwiseDic = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> assetionMsglistPA = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Creates the assertion objects before the loop, so the fields are not null even
                // when there are no iterations.
                this.UpdatedAssertionDescription();
                PD_Spec_Revision pdrev = PD_Spec_Revision.Revision_2_0;
                int assrtStartindex = -1;
                int assrtEndindex = 0;
                int stStopIndex = -1;   //start from 0
                int spStopIndex = -1;   //start from 0
                // Declared outside both loops and passed by ref. Whatever value the step 1-4 check
                // leaves here carries into the next pass and into the next iteration.
                PDMessage eprRequestMessage = null;
                // Iterations are numbered 0 to Count-1 and looked up by that number below, so the
                // dictionary keys must be exactly those values. A missing key throws and ends the
                // whole loop through the outer catch.
                int totalIterCount = iterationwiseDic.Count;
                for (int i = 0; i < totalIterCount; i++)
                {
                    // Fills the AMS start/stop indices, then the message start/stop indices, for
                    // iteration i; both feed CurrentIterationDetails below.
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stStopIndex, out spStopIndex, stmMsgSeqs, false);
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out assrtStartindex, out assrtEndindex, assetionMsglistPA, false);
                    this.UpdatedAssertionDescription();
                    assertionTestCaseImpl = new PDTestResult("Rev3ChkdSnk", "");

                    // Bundles this iteration's slices; every check after this point reads messages
                    // and AMSs through it.
                    CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(assetionMsglistPA, assrtStartindex, assrtEndindex, stmMsgSeqs, stStopIndex, spStopIndex);
                    // Ignore entries for the port's Hard_Reset messages are added before any
                    // assertion is checked for this iteration.
                    this.AddIgnoreList(objCurrentIterationDetails);

                    pdrev = iterationwiseDic[i].rev;
                    // Two passes: sequenceIndex 0 takes the Reject path and sequenceIndex 1 the
                    // Accept path in ValidateEPREnterSequence.
                    int sourceCapSeqCnt = 2;
                    // Called once per iteration, before either pass.
                    this.obj_TestCaseSpecific.UpdateVIF_Field();
                    for (int sequenceIndex = 0; sequenceIndex < sourceCapSeqCnt; sequenceIndex++)
                    {
                        // 7.2.1.1 EPR_GetSinkCap Message from EPR Sink – Section 1-4
                        this.obj_TestCaseSpecific.Validate_EPRGetSinkCap_Response_As2(objCurrentIterationDetails, this.assertionTestCase2, ref eprRequestMessage, sequenceIndex);

                        // 7.2.2.2.2 EPR Mode Entry Message in EPR Power Delivery Mode  – Section 1-8
                        if (this.obj_TestCaseSpecific.ValidateEprModeSequence(this.assertionTestCase4, objCurrentIterationDetails, eprRequestMessage, this.assertionTestCase3, sequenceIndex, true, sequenceIndex))
                        {
                            // 2nd EPR Enter as at Sink : Section 3-n.
                            if (!this.ValidateEPREnterSequence(objCurrentIterationDetails, sequenceIndex))
                            {
                                // A failed enter sequence leaves assertion 7 NotTested and skips
                                // any later pass. After a failure on pass 0, the Accept path of
                                // pass 1 is never checked.
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, this.assertionTestCase7);
                                break;
                            }
                        }
                        else
                        {
                            // When the EPR mode check for steps 1-8 fails, assertions 5, 6 and 7
                            // are marked NotTested and the remaining pass is skipped.
                            this.m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, assertionTestCase5, assertionTestCase6, this.assertionTestCase7);
                            break;
                        }
                    }
                    // All six assertions go into assertionTestCaseImpl on every iteration.
                    // UpdatedAssertionDescription runs at the start of each iteration, so every
                    // iteration has its own result objects.
                    this.m_ObjPD2Helper.AddTestResult(assertionTestCaseImpl, this.assertionTestCase2);
                    this.m_ObjPD2Helper.AddTestResult(assertionTestCaseImpl, this.assertionTestCase3);
                    this.m_ObjPD2Helper.AddTestResult(assertionTestCaseImpl, this.assertionTestCase4);
                    this.m_ObjPD2Helper.AddTestResult(assertionTestCaseImpl, this.assertionTestCase5);
                    this.m_ObjPD2Helper.AddTestResult(assertionTestCaseImpl, this.assertionTestCase6);
                    this.m_ObjPD2Helper.AddTestResult(assertionTestCaseImpl, this.assertionTestCase7);
                    // Each iteration adds its own child, so two iterations give baseTestResult two
                    // Rev3ChkdSnk children.
                    baseTestResult.AddTest(assertionTestCaseImpl);
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(err);
            }
        }

        private void UpdatedAssertionDescription()
        {
            // Each check ID from #2 to #7 gets one new object. #6 covers the timing of the port's
            // Hard_Reset, and #7 the reply to the tester's EPR_Source_Capabilities.
            try
            {
                /// *** Step 1-4
                assertionTestCase2 = new PDTestResult($"{MsgTypeSec.EPR_Get_Sink_Cap_message_As2.DeclaredName()} message response check", "TEST.PD.EPR.SNK3.12#2");

                assertionTestCase3 = new PDTestResult($"{MsgType.EPR_Request.DeclaredName()} message check", "TEST.PD.EPR.SNK3.12#3");

                assertionTestCase4 = new PDTestResult($"{VDM_CMD.EPR_Source_Capabilities.DeclaredName()} VBUS capability check", "TEST.PD.EPR.SNK3.12#4");

                assertionTestCase5 = new PDTestResult($"{MsgType.EPR_Mode.DeclaredName()} message check ", "TEST.PD.EPR.SNK3.12#5");

                assertionTestCase6 = new PDTestResult($"{OriginType.Port.DeclaredName()} {MsgType.Hard_Reset.DeclaredName()} message timing check", "TEST.PD.EPR.SNK3.12#6");

                assertionTestCase7 = new PDTestResult($"{MsgType.EPR_Source_Capabilities.DeclaredName()} response message check ", "TEST.PD.EPR.SNK3.12#7");
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Checks the EPR_Mode_Entry AMS for one pass through the sequence. A false return makes
        /// the caller mark assertion 7 NotTested and end the sequence loop, and the accept path
        /// returns true.
        /// </summary>
        public bool ValidateEPREnterSequence(CurrentIterationDetails objCurrentIterationDetails, int sequenceIndex)
        {
            // Stays false on every early return, so only the accept path or a passing Hard_Reset
            // check returns true.
            bool isValid = false;
            try
            {
                // Looks for an EPR_Mode_Entry AMS on SOP within this iteration's AMS range; the
                // pass number is handed to GetDesiredAMS along with the range.
                GetDesiredAMS_Param getDesiredPDAMSparam = new GetDesiredAMS_Param(objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, AMSName.EPR_Mode_Entry, SOP_TYPE.SOP, false);
                AtomicMessageSequence eprModeEntryAMS = this.m_ObjPD2Helper.GetDesiredAMS(getDesiredPDAMSparam, false, sequenceIndex);
                // The null-conditional makes a missing AMS fail this test, so a null result
                // returns false without writing assertion 5.
                if (eprModeEntryAMS?.m_AMSName != AMSName.EPR_Mode_Entry)
                {
                    return isValid;
                }

                // The EPR_Request child of the entry AMS holds the exchange checked below: element
                // 1 is the port's EPR_Mode and element 2 is the tester's reply.
                AtomicMessageSequence eprRequestAMS = eprModeEntryAMS.GetDesiredChildList(AMSName.EPR_Request, SOP_TYPE.SOP);
                if (eprRequestAMS?.m_AMSName != AMSName.EPR_Request)
                {
                    // A missing child AMS is counted against the tester, so assertion 5 becomes
                    // Incomplete rather than Fail.
                    this.assertionTestCase5.UpdateTestResult(TestResult.Incomplete);
                    this.assertionTestCase5.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send the {MsgType.EPR_Source_Capabilities.DeclaredName()} message at AMS index {eprModeEntryAMS.AmsIndex}.");
                    return isValid;
                }

                int elementIndex = 1;
                ValidateMsgSeq validEprMode = new ValidateMsgSeq(MsgType.EPR_Mode, false);
                // IsAMSElementPresentCheck receives assertion 5. A false return ends the method
                // here without this method writing assertion 5.
                if (!this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprRequestAMS, elementIndex, this.assertionTestCase5, validEprMode, out PDMessage eprModeMessage))
                {
                    return isValid;
                }

                // Assertion 5 passes as soon as the port's EPR_Mode is found. The reject path sets
                // isValid from its Hard_Reset check, and the accept path returns true so that its
                // assertion 7 verdict stands.
                if (eprModeMessage?.msgType == MsgType.EPR_Mode && eprModeMessage.IsTesterMsg == false)
                {
                    this.assertionTestCase5.UpdateTestResult(TestResult.Pass);
                    elementIndex = 2;
                    // Example: sequenceIndex 0 gives 0 < 1, so a tester Reject is expected and
                    // isValid takes the Hard_Reset verdict. sequenceIndex 1 expects an Accept and
                    // returns true whatever assertion 7 records.
                    if (sequenceIndex < 1)
                    {
                        this.EvaluateRejectMessage(eprRequestAMS, elementIndex, objCurrentIterationDetails, eprModeMessage, sequenceIndex, ref isValid);
                    }
                    else
                    {
                        this.EvaluateAcceptMessage(eprRequestAMS, elementIndex, objCurrentIterationDetails, sequenceIndex);
                        isValid = true;
                    }
                }
                else
                {
                    // An element that is not EPR_Mode, or an EPR_Mode sent by the tester, fails
                    // assertion 5 and returns false.
                    this.assertionTestCase5.UpdateTestResult(TestResult.Fail);
                    this.assertionTestCase5.UpdateTestDesc($"{OriginType.Port.DeclaredName()} failed to send the {MsgType.EPR_Mode.DeclaredName()} message at AMS index {eprModeEntryAMS.AmsIndex}.");
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred: {err}");
            }
            return isValid;
        }

        /// <summary>
        /// Checks that the port sends a Hard_Reset within tProtErrHardReset of the GoodCRC to the
        /// given message, and writes the verdict into objTestResult. Returns true only when the
        /// timing passes; eprSourceCapAMS is used only for its AmsIndex in the failure text.
        /// </summary>
        public bool ValidateHardReset_tProtErr(PDTestResult objTestResult, AtomicMessageSequence eprSourceCapAMS, CurrentIterationDetails objCurrentIterationDetails, PDMessage eprRequestMessage, int sequenceIndex)
        {
            bool isValid = false;
            try
            {
                // Finds the GoodCRC answering the given message by its type, global index and
                // origin. Through EvaluateRejectMessage the caller passes the port's EPR_Mode, so
                // this is the GoodCRC that follows it.
                PDMessage goodCRCResponse = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, eprRequestMessage.msgType, eprRequestMessage.ActualGlobalIndex, eprRequestMessage.IsTesterMsg, out int startCountOfEPR, out bool isValidResponse);
                if (goodCRCResponse?.msgType == MsgType.GoodCRC)
                {
                    // The Hard_Reset AMS is searched with SOP_TYPE.Hard_Reset over the iteration's
                    // AMS range, and it must be started by the port, not the tester.
                    GetDesiredAMS_Param getDesiredPDAMSparam = new GetDesiredAMS_Param(objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, AMSName.Hard_Reset, SOP_TYPE.Hard_Reset, false);
                    AtomicMessageSequence hardResetAMS = this.m_ObjPD2Helper.GetDesiredAMS(getDesiredPDAMSparam, false, sequenceIndex);

                    if (hardResetAMS?.m_AMSName == AMSName.Hard_Reset && hardResetAMS.BIsTesterInit == false)
                    {
                        int elementIndex = 0;

                        ValidateMsgSeq validMessage = new ValidateMsgSeq(MsgType.Hard_Reset, false, sOP_TYP: SOP_TYPE.Hard_Reset);
                        // When the element is not present, nothing more is written here and the
                        // method returns false.
                        bool isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(hardResetAMS, elementIndex, objTestResult, validMessage, out PDMessage hardResetMessage);
                        if (isPresent)
                        {
                            if (hardResetMessage?.msgType == MsgType.Hard_Reset && hardResetMessage.IsTesterMsg == false)
                            {
                                // The difference of the two stop times is made positive and scaled
                                // by PDSpecLimits.Thousand for comparison with the millisecond
                                // limit. Because of Math.Abs, the lower bound holds for any
                                // numeric difference, so a Hard_Reset recorded before the GoodCRC
                                // is timed the same way as one recorded after it.
                                double timeDiff = Math.Abs(goodCRCResponse.dStopTime - hardResetMessage.dStopTime);
                                timeDiff *= PDSpecLimits.Thousand;
                                if (timeDiff >= 0 && timeDiff <= PDSpecLimits.tProtErrHardReset_ms)
                                {
                                    isValid = true;
                                    objTestResult.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    objTestResult.UpdateTestResult(TestResult.Fail);
                                }
                                // The description is written for both Pass and Fail, with the
                                // obtained time rounded to five decimal places.
                                objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} sent the {MsgType.Hard_Reset.DeclaredName()} message at protocol index #{hardResetMessage.ActualGlobalIndex} expected time : {PDSpecLimits.tProtErrHardReset_ms}ms and obtained time : {Math.Round(timeDiff, 5)}ms.");
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.Fail);
                                objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} failed to sent the {MsgType.Hard_Reset.DeclaredName()} message at protocol index {eprRequestMessage.ActualGlobalIndex}.");
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        // No port-initiated Hard_Reset AMS in range fails the assertion; the text
                        // cites the AmsIndex of the AMS passed in.
                        objTestResult.UpdateTestResult(TestResult.Fail);
                        objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} failed to sent the {AMSName.Hard_Reset.DeclaredName()} AMS at AMS index {eprSourceCapAMS.AmsIndex}.");
                    }
                }
                else
                {
                    // Without the GoodCRC there is no start time to measure from, so the result is
                    // Incomplete and the method returns false.
                    objTestResult.UpdateTestResult(TestResult.Incomplete);
                    objTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent the {MsgType.GoodCRC.DeclaredName()} message at protocol index {eprRequestMessage.ActualGlobalIndex}.");
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred {err}");
            }
            return isValid;
        }

        /// <summary>
        /// Gives the opposite verdict to the bool overload. Here a port Hard_Reset within
        /// tProtErrHardReset of the GoodCRC fails the assertion, while a later Hard_Reset, a
        /// non-port element or no port Hard_Reset AMS at all passes it. The pass and fail texts
        /// cite eprRequestResponseMsg or the Hard_Reset's index.
        /// </summary>
        public void ValidateHardReset_tProtErr(PDTestResult objTestResult, CurrentIterationDetails objCurrentIterationDetails, PDMessage eprRequestMessage, PDMessage eprRequestResponseMsg, int sequenceIndex)
        {
            try
            {
                PDMessage goodCRCResponse = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, eprRequestMessage.msgType, eprRequestMessage.ActualGlobalIndex, eprRequestMessage.IsTesterMsg, out int startCountOfEPR, out bool isValidResponse);
                if (goodCRCResponse?.msgType == MsgType.GoodCRC)
                {
                    GetDesiredAMS_Param getDesiredPDAMSparam = new GetDesiredAMS_Param(objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, AMSName.Hard_Reset, SOP_TYPE.Hard_Reset, false);
                    AtomicMessageSequence hardResetAMS = this.m_ObjPD2Helper.GetDesiredAMS(getDesiredPDAMSparam, false, sequenceIndex);

                    if (hardResetAMS?.m_AMSName == AMSName.Hard_Reset && hardResetAMS.BIsTesterInit == false)
                    {
                        int elementIndex = 0;

                        ValidateMsgSeq validMessage = new ValidateMsgSeq(MsgType.Hard_Reset, false, sOP_TYP: SOP_TYPE.Hard_Reset);
                        bool isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(hardResetAMS, elementIndex, objTestResult, validMessage, out PDMessage hardResetMessage);
                        if (isPresent)
                        {
                            if (hardResetMessage?.msgType == MsgType.Hard_Reset && hardResetMessage.IsTesterMsg == false)
                            {
                                double timeDiff = Math.Abs(goodCRCResponse.dStopTime - hardResetMessage.dStopTime);
                                timeDiff *= PDSpecLimits.Thousand;
                                // Example: a scaled difference equal to tProtErrHardReset_ms
                                // fails, because the check includes the limit; only a difference
                                // above the limit passes.
                                if (timeDiff >= 0 && timeDiff <= PDSpecLimits.tProtErrHardReset_ms)
                                {
                                    objTestResult.UpdateTestResult(TestResult.Fail);
                                    objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} sent the {MsgType.Hard_Reset.DeclaredName()} message within tProtErrHardReset at protocol index {hardResetMessage.ActualGlobalIndex}. Expected time : {PDSpecLimits.tProtErrHardReset_ms}ms and obtained time : {Math.Round(timeDiff, 5)}ms.");
                                }
                                else
                                {
                                    objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} does not sent the {MsgType.Hard_Reset.DeclaredName()} message for at least tProtErrHardReset at protocol index {hardResetMessage.ActualGlobalIndex}. Expected time : {PDSpecLimits.tProtErrHardReset_ms}ms and obtained time : {Math.Round(timeDiff, 5)}ms.");
                                    objTestResult.UpdateTestResult(TestResult.Pass);
                                }
                            }
                            else
                            {
                                // An element at index 0 that is not a port Hard_Reset passes the
                                // assertion.
                                objTestResult.UpdateTestResult(TestResult.Pass);
                                objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} does not sent the {MsgType.Hard_Reset.DeclaredName()} message at protocol index {eprRequestResponseMsg.ActualGlobalIndex}.");
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        // No port-initiated Hard_Reset AMS in range also passes.
                        objTestResult.UpdateTestResult(TestResult.Pass);
                        objTestResult.UpdateTestDesc($"{OriginType.Port.DeclaredName()} does not sent the {AMSName.Hard_Reset.DeclaredName()} message at protocol index {eprRequestResponseMsg.ActualGlobalIndex}");
                    }
                }
                else
                {
                    // A missing GoodCRC still makes the result Incomplete, as in the bool
                    // overload.
                    objTestResult.UpdateTestResult(TestResult.Incomplete);
                    objTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent the {MsgType.GoodCRC.DeclaredName()} message at protocol index {eprRequestMessage.ActualGlobalIndex}.");
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred {err}");
            }
        }

        /// <summary>
        /// Step 7) Source sends EPR_Request..
        /// </summary>
        public void ValidateSecondEPRRequest_As7(CurrentIterationDetails objCurrentIterationDetails, int sequenceIndex)
        {
            try
            {
                // Check ID 7 makes FindAMSForCheckID select the EPR_Request AMS for assertion 7.
                int checkIDEPRReq = 7;
                PDTestResult objPDTest = this.assertionTestCase7;
                AtomicMessageSequence eprGetSnkCapAMS = this.m_ObjPD2Helper.FindAMSForCheckID(objPDTest, checkIDEPRReq, objCurrentIterationDetails, out int stInd, out int spInd, AMSName.EPR_Request);
                // eprGetSnkCapAMS holds the EPR_Request AMS here. A null result, or one started by
                // the port, makes assertion 7 Incomplete.
                if (eprGetSnkCapAMS?.m_AMSName == AMSName.EPR_Request && eprGetSnkCapAMS.BIsTesterInit == true)
                {
                    int elementIndex = 0;
                    // In each ValidateMsgSeq here, the second argument matches the IsTesterMsg
                    // value checked afterwards: true for the tester's messages and false for the
                    // port's.
                    ValidateMsgSeq validMessage = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, true);
                    bool isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprGetSnkCapAMS, elementIndex, objPDTest, validMessage, out PDMessage eprSourceCapMessage);
                    if (isPresent)
                    {
                        if (eprSourceCapMessage?.msgType == MsgType.EPR_Source_Capabilities && eprSourceCapMessage.IsTesterMsg == true)
                        {
                            elementIndex = 1;
                            validMessage = new ValidateMsgSeq(MsgType.EPR_Mode, false);
                            isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprGetSnkCapAMS, elementIndex, objPDTest, validMessage, out PDMessage eprModeMessage);
                            if (isPresent)
                            {
                                if (eprModeMessage?.msgType == MsgType.EPR_Mode && eprModeMessage.IsTesterMsg == false)
                                {
                                    // This Pass is provisional. Once the tester's Reject is found,
                                    // the Hard_Reset check below overwrites assertion 7 with its
                                    // own verdict.
                                    objPDTest.UpdateTestResult(TestResult.Pass);
                                    objPDTest.UpdateTestDesc($"{OriginType.Port.DeclaredName()} sent {eprModeMessage.msgType.DeclaredName()} message at protocol index {eprModeMessage.ActualGlobalIndex}.");

                                    elementIndex = 2;
                                    validMessage = new ValidateMsgSeq(MsgType.Reject, true);
                                    isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprGetSnkCapAMS, elementIndex, objPDTest, validMessage, out PDMessage rejectMessage);
                                    if (isPresent)
                                    {
                                        if (rejectMessage?.msgType == MsgType.Reject && rejectMessage.IsTesterMsg == true)
                                        {
                                            // The Reject's global index goes on the IgnoreList for
                                            // Any_Protocol_Validation with Vendor_Defined as the
                                            // skipped message, before the Hard_Reset timing runs.
                                            ComValIgnMod ignListForPDO = new ComValIgnMod(index: rejectMessage.ActualGlobalIndex, isAMS: false, commonCheck: CommonValTypeEn.Any_Protocol_Validation, skipAMS: AMSName.None, skipMsg: MsgType.Vendor_Defined);
                                            this.m_ObjPD2Helper.IgnoreList.Add(ignListForPDO);
                                            // eprModeMessage fills the eprRequestMessage position,
                                            // so timing starts from the GoodCRC after the port's
                                            // EPR_Mode; the Reject is the message cited in the
                                            // pass text.
                                            this.ValidateHardReset_tProtErr(objPDTest, objCurrentIterationDetails, eprModeMessage, rejectMessage, sequenceIndex);
                                        }
                                        else
                                        {
                                            // An element at index 2 that is not a tester Reject
                                            // makes assertion 7 Incomplete, and the Hard_Reset
                                            // check does not run.
                                            objPDTest.UpdateTestResult(TestResult.Incomplete);
                                            objPDTest.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send the {MsgType.Reject.DeclaredName()} message at protocol index {eprModeMessage.ActualGlobalIndex}.");
                                        }
                                    }
                                    else
                                    {
                                    }
                                }
                                else
                                {
                                    // A tester EPR_Source_Capabilities without a following port
                                    // EPR_Mode fails assertion 7.
                                    objPDTest.UpdateTestResult(TestResult.Fail);
                                    objPDTest.UpdateTestDesc($"{OriginType.Port.DeclaredName()} failed to send {MsgType.EPR_Mode.DeclaredName()} message at protocol index {eprSourceCapMessage.ActualGlobalIndex}.");
                                }
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                            objPDTest.UpdateTestResult(TestResult.Incomplete);
                            objPDTest.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.EPR_Source_Capabilities.DeclaredName()} message.");
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                    objPDTest.UpdateTestResult(TestResult.Incomplete);
                    objPDTest.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {AMSName.EPR_Request.DeclaredName()} AMS.");
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred {err}");
            }
        }

        /// <summary>
        /// Checks for the tester's Reject at amsElementIndex of the EPR_Request AMS, passed here as
        /// eprSourceCapAMS, and writes assertion 6. isValid is set only when a tester Reject is
        /// found and then takes the Hard_Reset verdict; in every other case the caller's false is
        /// left unchanged.
        /// </summary>
        private void EvaluateRejectMessage(AtomicMessageSequence eprSourceCapAMS, int amsElementIndex, CurrentIterationDetails objCurrentIterationDetails, PDMessage eprRequestMessage, int sequenceIndex, ref bool isValid)
        {
            try
            {
                ValidateMsgSeq validReject = new ValidateMsgSeq(MsgType.Reject, true);
                bool isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, amsElementIndex, this.assertionTestCase6, validReject, out PDMessage rejectMessage);
                if (isPresent)
                {
                    if (rejectMessage?.msgType == MsgType.Reject && rejectMessage.IsTesterMsg == true)
                    {
                        // Same IgnoreList entry as for the second request: the Reject's global
                        // index, Any_Protocol_Validation, with Vendor_Defined skipped.
                        ComValIgnMod ignListForPDO = new ComValIgnMod(index: rejectMessage.ActualGlobalIndex, isAMS: false, commonCheck: CommonValTypeEn.Any_Protocol_Validation, skipAMS: AMSName.None, skipMsg: MsgType.Vendor_Defined);
                        this.m_ObjPD2Helper.IgnoreList.Add(ignListForPDO);

                        // eprRequestMessage here is the port's EPR_Mode passed down from
                        // ValidateEPREnterSequence, so the Hard_Reset is timed from the GoodCRC
                        // that follows it.
                        isValid = this.ValidateHardReset_tProtErr(this.assertionTestCase6, eprSourceCapAMS, objCurrentIterationDetails, eprRequestMessage, sequenceIndex);
                    }
                    else
                    {
                        // A non-Reject element, or a Reject sent by the port, makes assertion 6
                        // Incomplete, and isValid stays false.
                        this.assertionTestCase6.UpdateTestResult(TestResult.Incomplete);
                        this.assertionTestCase6.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send the {MsgType.Reject.DeclaredName()} message at protocol index {eprRequestMessage.ActualGlobalIndex}.");
                    }
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred {err}");
            }
        }

        /// <summary>
        /// Accept path of pass 1. Only the presence of an Accept element is checked, through
        /// IsAMSElementPresentCheck against assertion 7, before moving on to the second
        /// EPR_Request.
        /// </summary>
        private void EvaluateAcceptMessage(AtomicMessageSequence eprSourceCapAMS, int amsElementIndex, CurrentIterationDetails objCurrentIterationDetails, int sequenceIndex)
        {
            try
            {
                ValidateMsgSeq validAccept = new ValidateMsgSeq(MsgType.Accept, true);
                bool isPresent = this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, amsElementIndex, this.assertionTestCase7, validAccept, out PDMessage acceptMessage);
                if (isPresent)
                {
                    // From here, assertion 7 is decided by ValidateSecondEPRRequest_As7.
                    this.ValidateSecondEPRRequest_As7(objCurrentIterationDetails, sequenceIndex);
                }
                else
                {

                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred {err}");
            }
        }

        /// <summary>
        /// Finds the first Hard_Reset AMS after the check-ID-2 EPR_Get_Sink_cap AMS and the first
        /// after the check-ID-7 EPR_Request AMS. Each one whose first element is a port Hard_Reset
        /// is put on the IgnoreList under CommonValTypeEn.Time_Limit.
        /// </summary>
        private void AddIgnoreList(CurrentIterationDetails objCurrentDetails)
        {
            try
            {
                // Scratch result at Mid priority that is never added to any report, so whatever
                // FindAMSForCheckID and IsAMSElementPresentCheck write into it leaves assertions 2
                // to 7 untouched.
                PDTestResult objTestResult = new PDTestResult(TestValidationPriority.Mid);
                List<AtomicMessageSequence> eprGetSrcCapList = new List<AtomicMessageSequence>();
                int checkID = 2;
                AtomicMessageSequence eprGetSnkCapAMS = this.m_ObjPD2Helper.FindAMSForCheckID(objTestResult, checkID, objCurrentDetails, out int stInd, out int spInd, AMSName.EPR_Get_Sink_cap);
                AtomicMessageSequence eprGetSnkCapReceivedAMS = null;
                // Find returns the first match in list order with a larger AmsIndex. A Hard_Reset
                // anywhere later in objCurrentDetails.amsList qualifies, not only the AMS right
                // after.
                if (eprGetSnkCapAMS != null)
                    eprGetSnkCapReceivedAMS = objCurrentDetails.amsList.Find(x => (x.m_AMSName == AMSName.Hard_Reset) && (x.AmsIndex > eprGetSnkCapAMS.AmsIndex));

                checkID = 7;
                AtomicMessageSequence eprSourceCapAMS = this.m_ObjPD2Helper.FindAMSForCheckID(objTestResult, checkID, objCurrentDetails, out stInd, out spInd, AMSName.EPR_Request);
                AtomicMessageSequence eprSinkCapReceivedAMS = null;
                if (eprSourceCapAMS != null)
                    eprSinkCapReceivedAMS = objCurrentDetails.amsList.Find(x => (x.m_AMSName == AMSName.Hard_Reset) && (x.AmsIndex > eprSourceCapAMS.AmsIndex));

                // If both searches reach the same Hard_Reset AMS, it is added twice and two
                // identical ignore entries go on the list.
                if (eprGetSnkCapReceivedAMS != null)
                    eprGetSrcCapList.Add(eprGetSnkCapReceivedAMS);
                if (eprSinkCapReceivedAMS != null)
                    eprGetSrcCapList.Add(eprSinkCapReceivedAMS);
                if (eprGetSrcCapList.Count > 0)
                {
                    foreach (AtomicMessageSequence eprAMS in eprGetSrcCapList)
                    {
                        int elementIndex = 0;
                        // Element 0 must be a Hard_Reset sent by the port; anything else adds no
                        // entry.
                        ValidateMsgSeq validMessage = new ValidateMsgSeq(MsgType.Hard_Reset, false, sec_msgType: MsgTypeSec.None, sOP_TYP: SOP_TYPE.Hard_Reset);
                        this.m_ObjPD2Helper.IsAMSElementPresentCheck(eprAMS, elementIndex, objTestResult, validMessage, out PDMessage hardResetMessage);
                        if (hardResetMessage?.msgType == MsgType.Hard_Reset && hardResetMessage.IsTesterMsg == false)
                        {
                            // The entry is keyed by the Hard_Reset's global index, with Hard_Reset
                            // as the skipped message under Time_Limit.
                            ComValIgnMod ignListTimeLimit = new ComValIgnMod(index: hardResetMessage.ActualGlobalIndex, isAMS: false, commonCheck: CommonValTypeEn.Time_Limit, skipAMS: AMSName.None, skipMsg: MsgType.Hard_Reset);
                            this.m_ObjPD2Helper.IgnoreList.Add(ignListTimeLimit);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception occurred {err}");
            }
        }
    }
}
