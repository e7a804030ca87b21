/*
 * Grades a captured USB PD trace in which the tester, as VCONN source, swaps VCONN and the DUT
 * then has to report a failed EPR entry. Configure gates the run on EPR support and the
 * captive-cable check, then queues one test-initialisation group command. Validate collects the
 * Port A AMS list and message list and evaluates only the first test condition.
 * Validate_EPR_Entry_Failed fills seven sub-results in a fixed chain: EPR capability, the tester's
 * Vconn_Swap/Accept/PS_RDY, the voltage on the inactive CC line, EPR entry, the DUT's rejected
 * Vconn_Swap, and the Enter_Failed EPR_Mode with its timing. Every stage finds messages by
 * indexing TotalmsgList and adds entries to the shared m_ObjPD2Helper.IgnoreList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// One test case class covers configuration and validation. All helpers (m_ObjPD2Helper,
    /// m_ObjConfHelp, objEprSrcHelper) come from the USBPD_2_TestCase base, so it must be built
    /// through the base constructor shown below.
    /// </summary>
    class TEST_PD_EPR_SRC3_4_EPR_Entry_failed_Tester_as_VCONN_source_Old_Implementation : USBPD_2_TestCase
    {
        #region Property
        //This is currently being used for Event Logs
        //This should return the revision of EPR to which this test belongs
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion

        #region Constructors
        public TEST_PD_EPR_SRC3_4_EPR_Entry_failed_Tester_as_VCONN_source_Old_Implementation(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.EPRSysOS;
            // The firmware implementation flag is read once from the host at construction. A later
            // change on the host does not reach this instance.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #region Methods
        #region Configure
        /// <summary>
        /// Validates the Port partner's capability for the test to proceed
        /// Configures the Testcase by Constructing the Group message for Test initialization
        /// </summary>
        public override bool Configure()
        {
            // Stays false unless both the VIF EPR-support check and the captive-cable check return
            // true. Any exception is logged and leaves it false, so the caller sees the test as
            // not configurable.
            bool retStatus = false;
            try
            {
                bool IsEPRSupported = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (IsEPRSupported)
                {
                    if (m_ObjPD2Helper.captiveCableCheck(ObjTestResults, true))
                    {
                        retStatus = true;
                        // A single test condition is declared here. This matches Validate, which
                        // evaluates only condition index 0 and fails the test case for any further
                        // condition.
                        m_ObjPD2Helper.TestConditionCount = 1;
                        // The group command for test initialisation is built before base.Configure
                        // runs. Both happen only on the path where the checks passed.
                        ConstructAfterPDCMessageGroup();
                        base.Configure();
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

        #region ConstructAfterPDCmessage
        /// <summary>
        /// Group messages are constructed for the Test initialization
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retStatus = false;
            try
            {
                // SetTestId turns the fixed id and this test case's enum into the test-condition
                // value passed to the group command.
                int testCond = m_ObjPD2Helper.SetTestId(14, ObjTestCaseDetails.TestCaseEnum);
                // The group command carries the captive-cable value found during Configure. An
                // exception from either call is logged below rather than thrown.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testCond, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }
        #endregion

        #region Validate
        /// <summary>
        /// Validates the Test result
        /// </summary>
        public override PDTestResult Validate()
        {
            //update the location of the chunk messages
            m_ObjPD2Helper.Updatechunkdetails(false, true);
            // Chunk locations are updated before the base validation runs, so the base sees the
            // adjusted message positions.
            base.Validate();
            // Top-level result that is always returned, even after an exception. It then holds
            // only the sub-results added before the failure.
            PDTestResult CmpDutTestResult = new PDTestResult("EPR Entry Process - Tester as VCONN Source", "");
            try
            {
                // A single test-condition result is created, named from the passive-cable
                // condition, and shared by the loop below.
                PDTestResult testCondResult = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.PDTestCond_1PassiveCable), "");
                // The seven sub-results map to TEST.PD.EPR.SRC3.4#1 to #7. They are created fresh
                // for each test condition in the loop.
                PDTestResult objTestCase1 = null,
                    objTestCase2 = null, 
                    objTestCase3 = null,
                    objTestCase4 = null,
                    objTestCase5 = null,
                    objTestCase6 = null,
                    objTestCase7 = null;
                // Adds an ignore entry for the VendDefMsg_EPRModeAction field in Vconn_Swap
                // sequences to the shared IgnoreList before any check runs. Nothing shown here
                // removes it, so each Validate call appends another entry.
                ComValIgnMod dummyPDOPos0 = new ComValIgnMod(-1, true, CommonValTypeEn.VendDefMsg_EPRModeAction,false,null,false,AMSName.Vconn_Swap, MsgType.Ignore, SelvaDex.VDM_CMD.RESERVED, VDM_CMD_Type.RESERVED);
                m_ObjPD2Helper.IgnoreList.Add(dummyPDOPos0);
                // Every AMS on Port A. The window for a given condition is chosen later through
                // the start and stop indices from GetAMSStSpInd.
                List<AtomicMessageSequence> GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary of supported PD modes is flattened to a list, so the loop index
                // TC is the position in the dictionary's enumeration order.
                List<KeyValuePair<int, PDModeDetails>> listOfTestConditions = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                //Collecting all the PDMessages
                List<PDMessage> AllGlobalMsg_PortA = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // AMS window and assertion-packet bounds for the current condition. The helper
                // calls below fill them through out parameters.
                int iMessageStart = 0, iMessageEnd = 0;
                PD_Spec_Revision PDRevOfTCStarted = PD_Spec_Revision.PD_Spec_Reserved;

                for (int TC = 0; TC < listOfTestConditions.Count; TC++)
                {
                    objTestCase1 = new PDTestResult("EPR Mode Capable","TEST.PD.EPR.SRC3.4#1");
                    objTestCase2 = new PDTestResult("Vconn_Swap Check", "TEST.PD.EPR.SRC3.4#2");
                    objTestCase3 = new PDTestResult("Vconn at the non-CC line within tVconnSourceOff", "TEST.PD.EPR.SRC3.4#3");
                    objTestCase4 = new PDTestResult("EPR_Mode message check", "TEST.PD.EPR.SRC3.4#4");
                    objTestCase5 = new PDTestResult("Vconn_Swap message check", "TEST.PD.EPR.SRC3.4#5");
                    objTestCase6 = new PDTestResult("EPR_Mode message check", "TEST.PD.EPR.SRC3.4#6");
                    objTestCase7 = new PDTestResult("EPR entry process check", "TEST.PD.EPR.SRC3.4#7");
                    iMessageStart = -1;
                    PDRevOfTCStarted = listOfTestConditions[TC].Value.rev;
                    iMessageEnd = -1;
                    // Gets the first and last AMS indices that belong to condition TC. Every AMS
                    // lookup in the validation routines is limited to this range.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(TC, out iMessageStart, out iMessageEnd, GetAMSList_PortA);
                    int AssertionPktStartBounds = 0, AssertionPktEndBounds = 0;
                    // Assertion-packet bounds are taken from the global message list, not the AMS
                    // list. They are used only to map the test condition onto the result.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(TC, out AssertionPktStartBounds, out AssertionPktEndBounds, AllGlobalMsg_PortA);
                    //Adding test condition to corresponding test result objects
                    //PDConditions detection
                    if (TC == 0)
                    {
                        // Only the first condition is mapped and validated. The sub-results are
                        // filled in place by Validate_EPR_Entry_Failed and attached only after it
                        // returns.
                        m_ObjPD2Helper.TestConditionMapping(testCondResult, AllGlobalMsg_PortA, AssertionPktStartBounds, AssertionPktEndBounds, TC);

                        Validate_EPR_Entry_Failed(iMessageStart, iMessageEnd, GetAMSList_PortA, objTestCase1, objTestCase2,
                              objTestCase3, objTestCase4, objTestCase5, objTestCase6, objTestCase7, TC,testCondResult);
                        
                        // The order of AddTest sets the report order #1 to #7. A sub-result that
                        // no branch touched is still added with its initial state.
                        testCondResult.AddTest(objTestCase1);
                        testCondResult.AddTest(objTestCase2);
                        testCondResult.AddTest(objTestCase3);
                        testCondResult.AddTest(objTestCase4);
                        testCondResult.AddTest(objTestCase5);
                        testCondResult.AddTest(objTestCase6);
                        testCondResult.AddTest(objTestCase7);
                        //adding all the tests to the TestCaseResult object
                        CmpDutTestResult.AddTest(testCondResult);
                    }
                    else
                    {
                        // Any condition after the first marks the whole test case Fail with a
                        // fixed description. It does not touch the results already added for
                        // condition 0.
                        CmpDutTestResult.UpdateTestResult(TestResult.Fail);
                        CmpDutTestResult.UpdateTestDesc("Testcase has only one Test Condition");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return CmpDutTestResult;
        }
        #endregion

        #region UtilityFunctions..
        /// <summary>
        /// Fills the seven sub-results by walking the AMS window from iStAMS to iSpAMS. #1 comes
        /// from EPR_ModeCapable, #2 from the tester's Vconn_Swap AMS, #3 from a voltage reading
        /// after PS_RDY, #4 from CheckEPREnterSequence, and #5 to #7 from Vconn_Swap_Seq_DUT. When
        /// a stage fails, the later sub-results get NotExecuted or inherit #2's result. Any
        /// exception, including ones raised in the called helpers, is caught and logged, leaving
        /// untouched sub-results as constructed.
        /// </summary>
        public void Validate_EPR_Entry_Failed(int iStAMS, int iSpAMS, List<AtomicMessageSequence> GetAMSList_PortA, PDTestResult objTestCase1, PDTestResult objtestCase2,
             PDTestResult objtestCase3, PDTestResult objtestCase4, PDTestResult objtestCase5, PDTestResult objtestCase6, PDTestResult objtestCase7, int testCondition, PDTestResult testCondRes)
        {
            try
            {
                AtomicMessageSequence AMS_AssertionPacket = null;
                // to get the assertion pkt
                for (int iteration = 0; iteration < GetAMSList_PortA.Count; iteration++)
                {
                    if (GetAMSList_PortA[iteration].m_AMSName == AMSName.Assertion)
                    {
                        AMS_AssertionPacket = GetAMSList_PortA[iteration];
                        break;
                    }
                }

                List<PDMessage> AllMessages_PortA = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // EPR_ModeCapable writes its verdict into #1. When it returns false, #2 is left
                // untouched and #3 to #7 become NotExecuted, in the else branch at the end.
                bool retStatus = objEprSrcHelper.EPR_ModeCapable(objTestCase1, AllMessages_PortA, testCondition, false, 0);
                if (retStatus)
                {
                    GetDesiredAMS_Param tempGetAMSForParamEnterEPR = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Vconn_Swap, SOP_TYPE.SOP, false, false);
                    // Looks for the Vconn_Swap AMS on SOP inside the window. When nothing is
                    // returned, a second lookup that differs only in the fifth argument is tried
                    // in the else branch, so that an incomplete sequence can still be reported.
                    AtomicMessageSequence amsCurrent = m_ObjPD2Helper.GetDesiredAMS(tempGetAMSForParamEnterEPR, true, 0, AMSStatus.Success, true, true, AMSStatus_Secondary.IncompressibleAMS_Failed);
                    if (amsCurrent != null)
                    {
                        if (amsCurrent.AMSCompletionStatus == AMSStatus.Success)
                        {
                            // Element 0 should be the tester's Vconn_Swap. A negative index cannot
                            // address TotalmsgList, so it is reported as an AMS error and #4 to #7
                            // are not executed.
                            int iMsgIndexEnterEPR = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (iMsgIndexEnterEPR < 0)
                            {
                                objtestCase2.UpdateTestDesc("Unexpected error in the AMS sequence");
                                objtestCase2.UpdateTestResult(TestResult.Fail);
                                objtestCase3.UpdateTestResult(TestResult.NotExecuted);
                                UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, TestResult.NotExecuted);
                            }
                            else
                            {
                                int iMsgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage msgEnterEPr = null;
                                msgEnterEPr = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex];
                                // The expected chain is element 0 Vconn_Swap, element 1 Accept and
                                // element 2 PS_RDY. For example, a sequence holding only
                                // Vconn_Swap and Accept reaches the check on Count >= 3 and fails
                                // #2 with the "not initiated PS_RDY" text.
                                if (msgEnterEPr.msgType == MsgType.Vconn_Swap)
                                {
                                    objtestCase2.MapPacketDetails(msgEnterEPr, objtestCase2);
                                    objtestCase2.UpdateTestResult(TestResult.Pass);
                                    objtestCase2.UpdateTestDesc(string.Format("Tester initiated Vconn_Swap message at protcol index {0}", msgEnterEPr.ActualGlobalIndex));
                                    // Only one element means the DUT sent no response. #2 becomes
                                    // Warning and that Warning is copied into #3 to #7.
                                    if (amsCurrent.ExpAMS.AmsElement.Count >= 2)
                                    {
                                        int iMsgIndex2 = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        PDMessage msgExitEPR = null;
                                        msgExitEPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex2];
                                        // A response other than Accept gives a Warning rather than
                                        // a Fail, and leaves #3 to #7 NotExecuted.
                                        if (msgExitEPR.msgType == MsgType.Accept)
                                        {
                                            objtestCase2.UpdateTestResult(TestResult.Pass);
                                            objtestCase2.UpdateTestDesc(string.Format($"DUT responded with {msgExitEPR.msgType} message for the" +
                                                $" Tester initiated {msgEnterEPr.msgType} message at protocol index {msgExitEPR.ActualGlobalIndex}"));

                                            if (amsCurrent.ExpAMS.AmsElement.Count >= 3)
                                            {
                                                int iMsgIndex3 = amsCurrent.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                PDMessage msgVconnSwap = null;
                                                msgVconnSwap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex3];
                                                if (msgVconnSwap.msgType == MsgType.PS_RDY)
                                                {
                                                    objtestCase2.UpdateTestResult(TestResult.Pass);
                                                    objtestCase2.UpdateTestDesc($"Tester initiated {msgVconnSwap.msgType} at protocol index {msgVconnSwap.ActualGlobalIndex}");

                                                    // After the PS_RDY is confirmed, the packet details
                                                    // of #2 point at the PS_RDY's global index,
                                                    // replacing the Vconn_Swap mapping made earlier.
                                                    objtestCase2.MapPacketDetails(msgVconnSwap.ActualGlobalIndex);

                                                    // #3 is graded from the analog reading on the CC
                                                    // line that is not active, shortly after the PS_RDY
                                                    // starts.
                                                    checktheVoltage_InActiveCCLine(objtestCase3, msgVconnSwap);
                                                    // CheckEPREnterSequence grades #4. The AMS it
                                                    // returns is the parent whose children are searched
                                                    // next for the DUT's own Vconn_Swap. If it returns
                                                    // null, reading ChildAMSLst throws, the exception is
                                                    // logged by the catch below, and #5 to #7 keep their
                                                    // initial state.
                                                    AtomicMessageSequence amsCurrent2 =  m_ObjPD2Helper.CheckEPREnterSequence(iStAMS, iSpAMS, objtestCase4, testCondRes);

                                                    // Passed by ref, so the callee can replace both the
                                                    // lookup parameters and the AMS when it moves on to
                                                    // search for the EPR_Mode sequence.
                                                    Vconn_Swap_Seq_DUT(iStAMS, iSpAMS, objtestCase5, objtestCase6, objtestCase7, ref tempGetAMSForParamEnterEPR, ref amsCurrent2);
                                                }
                                                else
                                                {
                                                    objtestCase2.UpdateTestResult(TestResult.Fail);
                                                    objtestCase2.UpdateTestDesc($"Tester not initiated {msgVconnSwap.msgType} messsage for the " +
                                                        $"UUT initiated Accept message at protocol index {msgExitEPR.ActualGlobalIndex}");

                                                    objtestCase3.UpdateTestResult(TestResult.NotExecuted);
                                                    UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, TestResult.NotExecuted);
                                                }
                                            }
                                            else
                                            {
                                                objtestCase2.UpdateTestResult(TestResult.Fail);
                                                objtestCase2.UpdateTestDesc($"Tester not initiated {MsgType.PS_RDY} messsage for the " +
                                                    $"UUT initiated Accept message at protocol index {msgExitEPR.ActualGlobalIndex}");

                                                objtestCase3.UpdateTestResult(TestResult.NotExecuted);
                                                UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, TestResult.NotExecuted);
                                            }
                                        }
                                        else
                                        {
                                            objtestCase2.UpdateTestResult(TestResult.Warning);
                                            objtestCase2.UpdateTestDesc($"DUT not respond with {MsgType.Accept} messsage fot the " +
                                                $"Tester initiated {MsgType.Vconn_Swap} message at protocol index {msgExitEPR.ActualGlobalIndex}");                                            

                                            objtestCase3.UpdateTestResult(TestResult.NotExecuted);
                                            UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, TestResult.NotExecuted);
                                        }                                        
                                    }
                                    else
                                    {
                                        objtestCase2.UpdateTestResult(TestResult.Warning);
                                        objtestCase2.UpdateTestDesc($"DUT ignored the Tester initiated {msgEnterEPr.msgType} message at protcol index {msgEnterEPr.ActualGlobalIndex}");

                                        objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                                        UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, objtestCase2.TestResult);
                                    }
                                }
                                else
                                {
                                    // Element 0 is not a Vconn_Swap. #2 fails, and #3 ends up with
                                    // #2's result because the second update replaces the first.
                                    objtestCase2.UpdateTestResult(TestResult.Fail);
                                    objtestCase2.UpdateTestDesc($"Tester failed to initiate {MsgType.Vconn_Swap} message at protcol index {msgEnterEPr.ActualGlobalIndex}");

                                    objtestCase3.UpdateTestResult(TestResult.Fail);
                                    objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                                    UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, objtestCase2.TestResult);
                                }
                            }
                        }
                        else
                        {
                            // A Vconn_Swap AMS was found but did not complete with Success.
                            // UpdateInComplete_Seq sets #2's result and text, and that result is
                            // copied to #3 to #7.
                            m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase2, amsCurrent);

                            objtestCase2.UpdateTestResult(objtestCase2.TestResult);
                            objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                            objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                            UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, objtestCase2.TestResult);
                        }
                    }
                    else
                    {
                        // Fallback lookup with the fifth argument false. A returned AMS is
                        // reported as an incomplete sequence; null means no Vconn_Swap was found
                        // at all and #2 fails.
                        amsCurrent = m_ObjPD2Helper.GetDesiredAMS(tempGetAMSForParamEnterEPR, true, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.IncompressibleAMS_Failed);
                        if (amsCurrent != null)
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase2, amsCurrent);
                            objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                            UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, objtestCase2.TestResult);
                        }
                        else
                        {
                            objtestCase2.UpdateTestResult(TestResult.Fail);
                            objtestCase2.UpdateTestDesc("Tester failed to initiate the Vconn_Swap message");
                            objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                            UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, objtestCase2.TestResult);
                        }
                    }
                }
                else
                {
                    // The DUT is not EPR mode capable, so the later checks are not executed. #2
                    // keeps the state it was constructed with.
                    objtestCase3.UpdateTestResult(TestResult.NotExecuted);
                    UpdateCommonTestResult(objtestCase4, objtestCase5, objtestCase6, objtestCase7, TestResult.NotExecuted);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This applies one result to four sub-results at once. Callers pass #4 to #7.
        /// </summary>
        private static void UpdateCommonTestResult(PDTestResult objtestCase4, PDTestResult objtestCase5, PDTestResult objtestCase6, PDTestResult objtestCase7, TestResult testResult)
        {
            // Each of the four results gets the same value. The order of the calls has no effect.
            objtestCase4.UpdateTestResult(testResult);
            objtestCase5.UpdateTestResult(testResult);
            objtestCase6.UpdateTestResult(testResult);
            objtestCase7.UpdateTestResult(testResult);
        }

        /// <summary>
        /// Grades #3 by averaging the ADC channel of the inactive CC line, starting 0.025 after the
        /// PS_RDY start time with 0.05 as the span argument. An average above 4 gives a Warning
        /// that asks for manual confirmation; anything at or below 4 passes. An exception is logged
        /// and leaves #3 untouched.
        /// </summary>
        private void checktheVoltage_InActiveCCLine(PDTestResult objtestCase3, PDMessage psrdyMsg)
        {
            try
            {
                int iCCLineActive=m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                LSADC_Channel eLsAdc_Channel = LSADC_Channel.CC1_Done;
                // Only an active line reported as 1 selects the CC2 channel, the inactive one. Any
                // other value, including 2, falls back to the CC1 channel.
                if (iCCLineActive == 1)
                    eLsAdc_Channel = LSADC_Channel.CC2_Done;

                // For example, with a PS_RDY start time of 1.200 the average is taken from 1.225.
                // The same offset time is written to the debug log and to the Warning text.
                double VbusRequest = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)eLsAdc_Channel, psrdyMsg.dStartTime + 0.025, 0.05);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EnableAll, $"iCCLineActive {iCCLineActive}, vbureq {VbusRequest} at time {psrdyMsg.dStartTime + 0.025}");
                // The comparison is strict, so an average of exactly 4 passes.
                if (VbusRequest > 4)
                {
                    objtestCase3.UpdateTestResult(TestResult.Warning);
                    objtestCase3.UpdateTestDesc($"Check the Vconn in Inactive CCLine and confirm the failure at time {psrdyMsg.dStartTime + 0.025}s");
                }
                else
                {
                    objtestCase3.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades #5 to #7 from the children of the EPR entry AMS. It looks for the first child
        /// Vconn_Swap that the DUT started, expects the tester's Reject, then looks for an EPR_Mode
        /// whose secondary type is EnterFail and times it against the GoodCRC found near the entry
        /// AMS's first message. Missing steps give Warning, except a non-Reject or absent tester
        /// response, which fails #5. There is no try block here, so exceptions go to the caller's
        /// catch.
        /// </summary>
        private void Vconn_Swap_Seq_DUT(int iStAMS, int iSpAMS, PDTestResult objtestCase5, PDTestResult objtestCase6, PDTestResult objtestCase7,ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent)
        {
            List<AtomicMessageSequence> childAMSList = amsCurrent.ChildAMSLst;
            if (childAMSList.Count > 0)
            {
                // Adds an ignore entry for the mode-entry token, keyed by this AMS's index, before
                // the child sequences are examined.
                ComValIgnMod dummyPDOPos0 = new ComValIgnMod(amsCurrent.AmsIndex, true, CommonValTypeEn.VendDefMsgSource_ModeEntryToken, false, null, false, AMSName.AMS61560, MsgType.Ignore, SelvaDex.VDM_CMD.RESERVED, VDM_CMD_Type.RESERVED);
                m_ObjPD2Helper.IgnoreList.Add(dummyPDOPos0);

                bool bVconSwapSeqFoundDUT = false;
                AtomicMessageSequence amsVconSwapSeq = null;
                for (int iResponse = 0; iResponse < childAMSList.Count; iResponse++)
                {
                    // Only a Vconn_Swap not started by the tester counts. The first such child in
                    // list order is used.
                    if (childAMSList[iResponse].m_AMSName == AMSName.Vconn_Swap &&
                       childAMSList[iResponse].BIsTesterInit == false)
                    {
                        bVconSwapSeqFoundDUT = true;
                        amsVconSwapSeq = childAMSList[iResponse];
                        break;
                    }
                }
                if (bVconSwapSeqFoundDUT)
                {
                    PDMessage prevMsgSW = null;
                    if (amsCurrent != null)
                    {
                        // Element 0 of the EPR entry AMS is the anchor message. Its global index
                        // is passed to the GoodCRC search and its type appears in the Warning text
                        // if no GoodCRC is found.
                        int iMsgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        prevMsgSW = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex];
                    }
                    ValidateMsgSeq vMsgToCheck = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, SOP_TYPE.SOP, 0,MsgTypeSec.Reserved);                    
                    // The search is for a GoodCRC on SOP, using the anchor's global index. A null
                    // result is handled later by giving #7 a Warning instead of a timing.
                    PDMessage GoodCRCTesterForSW = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, vMsgToCheck, SOP_TYPE.SOP,null,prevMsgSW.ActualGlobalIndex);

                    int iMsgIndex2 = amsVconSwapSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msgVconnSwap = null;
                    msgVconnSwap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex2];
                    // Element 0 is the DUT's Vconn_Swap and element 1 is the tester's reply. With
                    // fewer than two elements, the tester is reported as having ignored the swap.
                    if (amsVconSwapSeq.ExpAMS.AmsElement.Count >= 2)
                    {
                        int iMsgIndex3 = amsVconSwapSeq.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage msgVconnSwapResponse = null;
                        msgVconnSwapResponse = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex3];
                        // Reject is the expected reply. Any other message type fails #5 and turns
                        // #6 and #7 into Warnings.
                        if (msgVconnSwapResponse.msgType == MsgType.Reject)
                        {
                            objtestCase5.UpdateTestResult(TestResult.Pass);

                            //Sequence after the Vconn_Swap sequence
                            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode, SOP_TYPE.SOP, false, false);
                            amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.Success, true, true, AMSStatus_Secondary.IncompressibleAMS_Failed);
                            if (amsCurrent != null)
                            {
                                iMsgIndex2 = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                msgVconnSwap = null;
                                msgVconnSwap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex2];
                                // The EPR_Mode message must carry the EnterFail secondary type for
                                // #6 to pass. Any other type gives Warnings for #6 and #7.
                                if (msgVconnSwap.msgTypeSec == MsgTypeSec.EnterFail)
                                {
                                    // Two more ignore entries, for the EPR mode data object and
                                    // the mode-entry token, keyed by the EPR_Mode AMS index.
                                    ComValIgnMod dummyPDOPos = new ComValIgnMod(amsCurrent.AmsIndex, true, CommonValTypeEn.EPRModeDO, false, null, false, AMSName.AMS61560, MsgType.Ignore, SelvaDex.VDM_CMD.RESERVED, VDM_CMD_Type.RESERVED);
                                    m_ObjPD2Helper.IgnoreList.Add(dummyPDOPos);
                                    ComValIgnMod dummyPDOPos1 = new ComValIgnMod(amsCurrent.AmsIndex, true, CommonValTypeEn.VendDefMsgSource_ModeEntryToken, false, null, false, AMSName.AMS61560, MsgType.Ignore, SelvaDex.VDM_CMD.RESERVED, VDM_CMD_Type.RESERVED);
                                    m_ObjPD2Helper.IgnoreList.Add(dummyPDOPos1);
                                    objtestCase6.UpdateTestResult(TestResult.Pass);
                                    objtestCase6.UpdateTestDesc($"DUT sent Enter_Failed at the protocol index {msgVconnSwap.ActualGlobalIndex}");                                    

                                    if (GoodCRCTesterForSW != null)
                                    {
                                        // The gap runs from the GoodCRC's stop time to the
                                        // Enter_Failed start time, taken as an absolute value. For
                                        // example, a stop at 2.100 and a start at 2.430 give 0.33,
                                        // which passes; a start at 2.700 gives 0.6, which is a
                                        // Warning. Exactly 0.5 still passes.
                                        double msgtime = Math.Abs(GoodCRCTesterForSW.dStopTime - msgVconnSwap.dStartTime);
                                        if (msgtime <= 0.5)
                                        {
                                            objtestCase7.UpdateTestResult(TestResult.Pass);

                                        }
                                        else
                                        {
                                            objtestCase7.UpdateTestResult(TestResult.Warning);
                                        }
                                        // The measured gap, rounded to six decimals, is written in
                                        // both the Pass and the Warning case.
                                        objtestCase7.UpdateTestDesc($"Measured time diff is {Math.Round(msgtime, 6)}s but expected is within tEntryEPR(500ms)");

                                    }
                                    else
                                    {
                                        objtestCase7.UpdateTestDesc($"Check the GoodCRC message for the {prevMsgSW.msgType} at protocol index {prevMsgSW.ActualGlobalIndex}");
                                        objtestCase7.UpdateTestResult(TestResult.Warning);
                                    }
                                }
                                else
                                {
                                    objtestCase6.UpdateTestResult(TestResult.Warning);
                                    objtestCase6.UpdateTestDesc($"DUT failed to send the Enter_Failed at the protocol index {msgVconnSwap.ActualGlobalIndex}");

                                    objtestCase6.UpdateTestResult(TestResult.Warning);
                                    objtestCase7.UpdateTestResult(TestResult.Warning);
                                }
                            }
                            else
                            {
                                // Fallback lookup with the fifth argument false. A returned AMS
                                // updates only #6 through UpdateInComplete_Seq, so #7 keeps its
                                // initial state on that path.
                                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.IncompressibleAMS_Failed);
                                if (amsCurrent != null)
                                {
                                    m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase6, amsCurrent);
                                }
                                else
                                {
                                    objtestCase6.UpdateTestResult(TestResult.Warning);
                                    objtestCase6.UpdateTestDesc("DUT failed to send the EPR_Mode with Action field to 0x4 [Enter Fail] and Data set to 0x02");
                                    objtestCase7.UpdateTestResult(TestResult.Warning);
                                }
                            }
                        }
                        else
                        {
                            objtestCase5.UpdateTestResult(TestResult.Fail);
                            objtestCase5.UpdateTestDesc($"Tester initiated {msgVconnSwapResponse.msgType} at protocol index {msgVconnSwapResponse.ActualGlobalIndex} instead of Reject message");
                            objtestCase6.UpdateTestResult(TestResult.Warning);
                            objtestCase7.UpdateTestResult(TestResult.Warning);                            
                        }
                    }
                    else
                    {
                        objtestCase5.UpdateTestResult(TestResult.Fail);
                        objtestCase5.UpdateTestDesc("Tester ignored the DUT initiated Vconn_Swap message");
                        objtestCase6.UpdateTestResult(TestResult.Warning);
                        objtestCase7.UpdateTestResult(TestResult.Warning);
                    }
                }
                else
                {
                    // The entry AMS has children, but none is a DUT-initiated Vconn_Swap. All
                    // three results become Warnings for manual review.
                    objtestCase5.UpdateTestResult(TestResult.Warning);
                    objtestCase5.UpdateTestDesc("Check the DUT initiated Vconn_Swap and confirm the failure");
                    objtestCase6.UpdateTestResult(TestResult.Warning);
                    objtestCase7.UpdateTestResult(TestResult.Warning);

                }
            }
            else
            {
                // The entry AMS has no children at all, which is reported the same way as a
                // missing DUT Vconn_Swap.
                objtestCase5.UpdateTestResult(TestResult.Warning);
                objtestCase5.UpdateTestDesc("Check the DUT initiated Vconn_Swap and confirm the failure");
                objtestCase6.UpdateTestResult(TestResult.Warning);
                objtestCase7.UpdateTestResult(TestResult.Warning);
            }
        }
    
        /// <summary>
        /// Looks for a SoftReset AMS on SOP in the window. If one completes, #3 passes, with the
        /// message's global index in the text when the message exists. Otherwise a fallback lookup
        /// that differs only in the fifth argument reports an incomplete sequence into #2. When
        /// nothing is found at all, #2 fails and #3 copies it. Both out values are always assigned,
        /// with amsCurrent possibly null.
        /// </summary>
        private void SoftReset_SPR_Contract_Negotiation(int iStAMS, int iSpAMS, PDTestResult objtestCase2, PDTestResult objtestCase3, out GetDesiredAMS_Param param, out AtomicMessageSequence amsCurrent, PDMessage InitMsg)
        {
            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SoftReset, SOP_TYPE.SOP, false, false);
            amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Success, true, true, AMSStatus_Secondary.IncompressibleAMS_Failed);
            if (amsCurrent != null)
            {
                int iMsgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage msg = null;
                msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex];

                // Pass is set before the null check on msg. The check only chooses between two
                // descriptions.
                objtestCase3.UpdateTestResult(TestResult.Pass);
                if (msg != null)
                {
                    objtestCase3.UpdateTestDesc($"Tester sent the SoftReset message at protocol index {msg.ActualGlobalIndex}");
                }
                else
                {
                    objtestCase3.UpdateTestDesc($"Tester sent the SoftReset message");
                }
            }
            else
            {
                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.IncompressibleAMS_Failed);
                if (amsCurrent != null)
                {
                    m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase2, amsCurrent);
                }
                else
                {
                    objtestCase2.UpdateTestResult(TestResult.Fail);
                    // InitMsg is read only on this path, to put its global index into the failure
                    // text.
                    objtestCase2.UpdateTestDesc($"Tester failed to initiate the SoftReset AMS after the Enter_Failed at the protcol index {InitMsg.ActualGlobalIndex}");
                    objtestCase3.UpdateTestResult(objtestCase2.TestResult);
                }
            }
        }
        #endregion
        #endregion
    }
}
