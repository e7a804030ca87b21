/*
 * Checks a captured USB PD trace to confirm that a source refuses the tester's EPR_Mode (Enter)
 * request and then behaves as expected, and grades the result in four steps. PreConfigure runs
 * base setup only when the VIF reports EPR support. Configure sets a single test condition and
 * queues a test-init command. Validate runs the base checks and then evaluates only the first PD
 * mode. Validate_EPR_Entry_Failed runs the EPR_ModeCapable check first and only then calls
 * Check_Tester_Initiated_EPR_Mode. That method looks up the EPR_Enter_Mode, SoftReset and
 * EPR_Src_Cap sequences in that order, and a failure at one step is copied into the results of the
 * later steps.
 */
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case class; the base USBPD_2_TestCase supplies the shared helpers m_ObjPD2Helper,
    /// m_ObjConfHelp and objEprSrcHelper that every method below reads from.
    /// </summary>
    class TEST_PD_EPR_SRC3_3_EPR_Entry_failed_EPR_Mode_Capable_bit_not_set_in_RDO : USBPD_2_TestCase
    {
        /// <summary>
        /// Overrides the base property so each instance can record which PD modes the test
        /// supports; the constructor fills it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Constructor for TEST_PD_EPR_SRC3_3_EPR_Entry_failed_EPR_Mode_Capable_bit_not_set_in_RDO
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_EPR_SRC3_3_EPR_Entry_failed_EPR_Mode_Capable_bit_not_set_in_RDO(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Marks the test as needing both EPR and SPR modes before any configuration step runs.
            m_SupportedPDVersion = SupportedPDMode.EPR_and_SPR;
            // Copies the host's current firmware-implementation flag once, at construction; later
            // changes on the host are not seen by this instance.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Pre-Configure.
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Starts as false, so both a failed VIF check and an exception report that setup
            // failed.
            bool booleanres = false;
            try
            {
                // Reads the EPR support field from the VIF and records into ObjTestResults; the
                // second argument is passed through unchanged.
                bool bResult = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults,true);
                // Base setup is skipped completely when the VIF check fails, so a non-EPR unit
                // never gets configured for this test.
                if (bResult)
                {
                    booleanres = base.PreConfigure();
                }
            }

            catch (Exception e)
            {
                // Exceptions are logged rather than rethrown, and the method then returns whatever
                // booleanres held, which is false unless base.PreConfigure already returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return booleanres;
        }

        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Only base.Configure decides success here; the call to ConstructAfterPDCMessageGroup
            // does not affect bRes.
            bool bRes = false;
            try
            {
                // Validate grades a single test condition, for pdmode 0, so the count is set to 1
                // before the command group is built.
                m_ObjPD2Helper.TestConditionCount = 1;
                // The test-init command has to be in the group before base.Configure runs, so this
                // call comes first.
                this.ConstructAfterPDCMessageGroup();
                // If either earlier call throws, this line is skipped and Configure returns false.
                bRes = base.Configure();
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bRes;
        }

        /// <summary>
        /// ConstructAfterPDCMessageGroup
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRes = false;
            try
            {
                // Asks the helper for an ID for this test case enum; the returned value is handed
                // straight to the test-init command below.
                int revID_ctrl = m_ObjPD2Helper.SetTestId(13, this.ObjTestCaseDetails.TestCaseEnum);
                // Appends the test-init command to the physical-test command group, using the
                // helper's captive-cable setting.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(revID_ctrl, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception exp)
            {
                // Any exception is logged and the method still returns.
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bRes;
        }


        /// <summary>
        /// Validate the test results
        /// </summary>
        /// <returns>Returns the Validation result</returns>
        public override TestCaseHelper.PDTestResult Validate()
        {

            // Chunk details are updated with false before base.Validate, so the base checks see
            // that state.
            m_ObjPD2Helper.Updatechunkdetails(false);

            // The base result is not kept; the checks of this test case build their own result
            // tree below.
            base.Validate();

            // Builds an ignore entry aimed at the CP_82_trigger common check; every other field is
            // set to an Unknown or NoMsg value.
            ComValIgnMod ignoreData = new ComValIgnMod(-1, true, CommonValTypeEn.CP_82_trigger, false, null, false, AMSName.Unknown, MsgType.NoMsg_or_Idle, VDM_CMD.Unknown_cmd_type, VDM_CMD_Type.Unknown_cmd_type);
            // Adds the entry to the helper's shared IgnoreList, which this method never clears.
            m_ObjPD2Helper.IgnoreList.Add(ignoreData);

            // Top-level result that is returned; condition and step results are nested under it
            // through AddTest.
            PDTestResult testCase_Rev3Chk = new PDTestResult("EPR Entry failed - EPR Mode Capable bit not set in RDO", "");

            try
            {

                // The condition name is looked up from the helper for this failure condition, so
                // the text shown stays the same as in other EPR source tests.
                PDTestResult testCond_Rev3Chk = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(AppFrameWork.PDM_TestConditions.EPR_Entry_Fail_EPR_Mode_Capable_not_set_in_RDO), "");

                // The four step results are declared here but recreated for each mode at the top
                // of the loop.
                PDTestResult objTestCase1 = null;
                PDTestResult objTestCase2 = null;
                PDTestResult objTestCase3 = null;
                PDTestResult objTestCase4 = null;

                // Snapshot of the port A AMS list; the same list is used for every mode.
                List<AtomicMessageSequence> strmAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Copies the mode dictionary into a list so each mode can be reached by loop
                // position.
                List<KeyValuePair<int, PDModeDetails>> DictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int tempsp = 0;
                int tempst = 0;
                PD_Spec_Revision portrev = PD_Spec_Revision.PD_Spec_Revision_3_1;
                // Every mode gets its AMS and packet windows worked out, but only position 0 is
                // graded.
                for (int pdmode = 0; pdmode < DictPDModes.Count; pdmode++)
                {


                    // Fresh step results for each iteration, so nothing from an earlier mode
                    // carries over.
                    objTestCase1 = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.3#1");
                    objTestCase2 = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.3#2");
                    objTestCase3 = new PDTestResult("Soft Reset Message Response", "TEST.PD.EPR.SRC3.3#3");
                    objTestCase4 = new PDTestResult("EPR Source Caps Message", "TEST.PD.EPR.SRC3.3#4");

                    // Reset to -1 before the out call, so a value left from an earlier mode cannot
                    // be reused.
                    tempst = -1;
                    portrev = DictPDModes[pdmode].Value.rev;
                    //Obtaining the packet index of the Tx in AMS
                    tempsp = -1;
                    // Gives the AMS start and stop indices for this mode; these bound every
                    // GetDesiredAMS search in the step checks.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdmode, out tempst, out tempsp, strmAMSList_PortA, false);

                    // Full port A message list; the step checks index it by ObtainedPDMsgIndex
                    // values.
                    List<PDMessage> Src_msg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Packet indices for the condition are zeroed here and filled by
                    // GetAssertionPacketStSpInd on the next call.
                    int pktStartIndex = 0;
                    int pktStopIndex = 0;
                    //Obtain packet Indices for the test condition
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdmode, out pktStartIndex, out pktStopIndex, Src_msg1, false);


                    // Only the first mode is graded. For example, with two modes, position 1 takes
                    // the else branch and calls UpdateTestResult(NotApplicable) on the top-level
                    // result after mode 0's condition has already been added.
                    if (pdmode == 0)
                    {
                        // Maps the mode's packet range onto the condition result before its step
                        // results are filled in.
                        m_ObjPD2Helper.TestConditionMapping(testCond_Rev3Chk, Src_msg1, pktStartIndex, pktStopIndex, pdmode);
                        // Fills and attaches the four step results to the condition, using this
                        // mode's AMS window.
                        Validate_EPR_Entry_Failed(testCond_Rev3Chk, tempst, tempsp, strmAMSList_PortA, objTestCase1, objTestCase2, objTestCase3, objTestCase4, pktStartIndex, pktStopIndex, pdmode, objTestCase2);
                        // The condition is added only after its steps are complete, so the steps
                        // appear nested under it.
                        testCase_Rev3Chk.AddTest(testCond_Rev3Chk);
                    }
                    else
                    {
                        // Runs once for each extra mode, so its effect depends on how many modes
                        // the dictionary holds.
                        testCase_Rev3Chk.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                        testCase_Rev3Chk.UpdateTestDesc("Testcase has only one Test Condition");
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception stops the loop and the partial result tree built so far is still
                // returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return testCase_Rev3Chk;
        }

        /// <summary>
        /// Validate EPR Entry Failed
        /// </summary>
        public void Validate_EPR_Entry_Failed(PDTestResult objtestCase_Rev3Chk, int iStAMS, int iSpAMS, List<AtomicMessageSequence> GetAMSList_PortA, PDTestResult objTestCase1, PDTestResult objtestCase2, PDTestResult objTestCase3, PDTestResult objtestCase4, int pktStartIndex, int pktStopIndex, int testCondition, PDTestResult testCondRes)
        {
            // Wrapped so that a failure in any step still ends with a logged exception and no
            // throw to Validate.
            try
            {
                // Same port A list that Validate read; it is fetched again here rather than passed
                // in.
                List<PDMessage> Src_msg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //step 1
                bool epr_mode_index = objEprSrcHelper.EPR_ModeCapable(objTestCase1, Src_msg1, testCondition, false, 0, -1);
                // Result 1 is filled by EPR_ModeCapable itself; steps 2 to 4 are only checked when
                // that check returns true.
                if (epr_mode_index)
                {
                    //step2
                    Check_Tester_Initiated_EPR_Mode(iStAMS, iSpAMS, objTestCase1, objtestCase2, objTestCase3, objtestCase4);
                }
                else
                {
                    // Without a passed step 1, the later steps cannot be judged, so they are
                    // marked Incomplete instead of failed.
                    objtestCase2.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    objTestCase3.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    objtestCase4.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                }

                // All four results are attached in step order on both branches, so the report
                // always lists four steps.
                objtestCase_Rev3Chk.AddTest(objTestCase1);
                objtestCase_Rev3Chk.AddTest(objtestCase2);
                objtestCase_Rev3Chk.AddTest(objTestCase3);
                objtestCase_Rev3Chk.AddTest(objtestCase4);
            }
            catch (Exception exp)
            {
                // If an exception is thrown before these AddTest calls, none of the four step
                // results gets attached to the condition.
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Walks the tester's EPR_Mode (Enter), the unit's EPR_Mode reply, the soft reset with
        /// Accept, and whether an EPR_Source_Cap follows, and writes results 1 to 4 in that order.
        /// </summary>
        private bool Check_Tester_Initiated_EPR_Mode(int iStAMS, int iSpAMS, PDTestResult objTestCase1, PDTestResult objtestCase2, PDTestResult objtestCase3, PDTestResult objtestCase4)
        {
            // Starts true, and each failed check clears it; it gates the reply checks at the later
            // steps.
            bool booleanRes = true;

            try
            {
                // Searches only between the AMS start and stop indices of the graded mode.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Enter_Mode);

                // Only a Pass-status sequence is looked for on this first search; the remaining
                // flags are passed as given.
                AtomicMessageSequence desiredAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Pass, true, true, AMSStatus_Secondary.All);

                // A null result goes to the fallback search in the final else branch.
                if (desiredAMS != null)
                {
                    // A sequence that is found but not passed is reported as incomplete in the
                    // branch below.
                    if (desiredAMS.AMSCompletionStatus == AMSStatus.Pass)
                    {
                        // Position in TotalmsgList of the sequence's first captured message; a
                        // negative value means no message was matched.
                        int AMSInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        if (AMSInd < 0)
                        {
                            objTestCase1.UpdateTestDesc("Unexpected error in the AMS sequence");
                            objTestCase1.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                            // Copies result 1's outcome into results 2 to 4, since no later step
                            // can be judged.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(objTestCase1.TestResult, objtestCase2, objtestCase3, objtestCase4);
                            booleanRes = false;
                        }
                        else
                        {
                            // Same value as AMSInd, read again for the message lookup.
                            int msgIndex = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage firstMessageinAMS = null;

                            firstMessageinAMS = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                            // If the first message is not EPR_Mode, none of the four results is
                            // updated here and booleanRes stays true.
                            if (firstMessageinAMS.msgType == MsgType.EPR_Mode)
                            {
                                objTestCase1.MapPacketDetails(firstMessageinAMS, objTestCase1);
                                PDOElement Action = new PDOElement();
                                // Reads the Action field from the message payload into Action
                                // through the out parameter.
                                UsbPDHelper.TryGetPayloadMsgElement(firstMessageinAMS.PdoList, PDOEnum.EPR_Mode_Action, out Action);
                                PDOElement Data = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(firstMessageinAMS.PdoList, PDOEnum.EPR_Mode_Data, out Data);
                                // The description strings give 1 as the Enter action the tester
                                // must send.
                                if (Action.DecValue == 1)
                                {
                                    objTestCase1.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                }
                                else
                                {
                                    objTestCase1.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                    // The description records the Action value received and the
                                    // message's global index, so the report points to the packet.
                                    objTestCase1.UpdateTestDesc("Action field set to 1 (Enter) but it is " + Action.DecValue + " at protocol index " + firstMessageinAMS.ActualGlobalIndex);
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(objTestCase1.TestResult, objtestCase2, objtestCase3, objtestCase4);
                                    booleanRes = false;
                                }

                                // Both the Action and Data checks always run, but a good Data
                                // sets result 1 to TestPassed only when the Action check passed.
                                // booleanRes stays false after a bad Action, and that flag
                                // decides whether the later steps run.
                                if (Data.DecValue == 140)
                                {
                                    objTestCase1.UpdateTestResult(booleanRes ? AppFrameWork.TestResult.TestPassed : objTestCase1.TestResult);
                                }
                                else
                                {
                                    // A bad Data value overrides an Action that passed. For
                                    // example, Action 1 and Data 100 leave result 1 NotApplicable,
                                    // copy that into results 2 to 4, and clear booleanRes.
                                    objTestCase1.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                    objTestCase1.UpdateTestDesc("Data field set to 140 (140W) but it is " + Data.DecValue + " at protocol index " + firstMessageinAMS.ActualGlobalIndex);
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(objTestCase1.TestResult, objtestCase2, objtestCase3, objtestCase4);
                                    booleanRes = false;
                                }

                                // Steps 2 to 4 are checked only when both fields of the Enter
                                // request are as expected.
                                if (booleanRes)
                                {
                                    objTestCase1.UpdateTestDesc("Tester sends EPR_Mode(Enter) message with the " +
                                      "Action field set to 0x01(Enter) and Data field set to 140 (140W) at protocol index " + firstMessageinAMS.ActualGlobalIndex);

                                    // The unit's reply is the second element of the sequence, so a
                                    // one-element sequence means no reply was seen.
                                    if (desiredAMS.ExpAMS.AmsElement.Count > 1)
                                    {

                                        int AMS_msgIndex = desiredAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        PDMessage secondMessageinAMS = null;
                                        // Looks up the reply message in the full list by its
                                        // obtained index.
                                        secondMessageinAMS = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AMS_msgIndex];
                                        if (secondMessageinAMS != null)
                                        {

                                            // Set to passed first; each of the two field checks
                                            // below can then turn it into a failure.
                                            objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                            objtestCase2.MapPacketDetails(secondMessageinAMS, objtestCase2, null, true);
                                            PDOElement ResponseAction = new PDOElement();
                                            UsbPDHelper.TryGetPayloadMsgElement(secondMessageinAMS.PdoList, PDOEnum.EPR_Mode_Action, out ResponseAction);
                                            PDOElement ResponseData = new PDOElement();
                                            UsbPDHelper.TryGetPayloadMsgElement(secondMessageinAMS.PdoList, PDOEnum.EPR_Mode_Data, out ResponseData);
                                            // The description strings give 4 as Enter Failed, the
                                            // action the unit must send.
                                            if (ResponseAction.DecValue == 4)
                                            {
                                                objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                            }
                                            else
                                            {
                                                objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                                objtestCase2.UpdateTestDesc("Action field is " + ResponseAction.DecValue + " but expected is 4 at protocol index " + secondMessageinAMS.ActualGlobalIndex);
                                                booleanRes = false;
                                            }

                                            // The description strings give 3 as the reason code
                                            // for the EPR Mode Capable bit not being set in the
                                            // RDO.
                                            if (ResponseData.DecValue == 3)
                                            {
                                                objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                            }
                                            else
                                            {
                                                objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                                objtestCase2.UpdateTestDesc("Data field set is " + ResponseData.DecValue + " but expected is 3 at protocol index " + secondMessageinAMS.ActualGlobalIndex);
                                                booleanRes = false;
                                            }

                                            // The pass description is written only when both reply
                                            // fields matched; a failure keeps the description from
                                            // the check that failed.
                                            if (booleanRes)
                                            {
                                                objtestCase2.UpdateTestDesc("UUT responds with EPR_Mode message with the " +
                                                "Action field set to 0x04(Enter Failed)" +
                                                " and Data field set to 0x03(EPR Mode Capable bit not set in RDO) at protocol index " + secondMessageinAMS.ActualGlobalIndex);
                                            }

                                            // The soft reset lookup does not depend on booleanRes.
                                            // For example, a reply with Action 4 and Data 2 fails
                                            // result 2, but results 3 and 4 are still checked.
                                            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SoftReset);

                                            // param and desiredAMS are reused, so from here on
                                            // desiredAMS refers to the soft reset sequence.
                                            desiredAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Pass, true, true, AMSStatus_Secondary.All);

                                            if (desiredAMS != null)
                                            {
                                                if (desiredAMS.AMSCompletionStatus == AMSStatus.Pass)
                                                {

                                                    // AMSInd now holds the element count, not a message
                                                    // index; below, a count under 2 means no Accept was
                                                    // captured.
                                                    AMSInd = desiredAMS.ExpAMS.AmsElement.Count;

                                                    if (AMSInd < 0)
                                                    {
                                                        objtestCase3.UpdateTestDesc("Unexpected error in the AMS sequence");
                                                        objtestCase3.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                                        objtestCase4.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                                        booleanRes = false;
                                                    }
                                                    else
                                                    {
                                                        // The first element of the sequence should be the
                                                        // tester's SoftReset.
                                                        int msg_TxIndex = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                        firstMessageinAMS = null;

                                                        firstMessageinAMS = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msg_TxIndex];
                                                        if (firstMessageinAMS.msgType == MsgType.SoftReset)
                                                        {
                                                            objtestCase3.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                                            objtestCase3.UpdateTestDesc("Tester initiated the " + firstMessageinAMS.msgType.DeclaredName() + " at protocol index " + firstMessageinAMS.ActualGlobalIndex);
                                                            // Maps the packet details by global index, unlike
                                                            // the message-based calls used for results 1 and 2.
                                                            objtestCase3.MapPacketDetails(firstMessageinAMS.ActualGlobalIndex, null);

                                                            // With only the tester's message in the sequence
                                                            // there is no Accept, so results 3 and 4 both fail.
                                                            if (AMSInd < 2)
                                                            {
                                                                objtestCase3.UpdateTestDesc("UUT failed to respond with Accept message for the Tester initiated " + firstMessageinAMS.msgType.DeclaredName());
                                                                objtestCase3.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                                                objtestCase4.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                                            }
                                                            else
                                                            {
                                                                // The second element holds the unit's reply to the
                                                                // soft reset.
                                                                int msgInd = desiredAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                                PDMessage Src_msg2 = null;
                                                                Src_msg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd];
                                                                if (Src_msg2.msgType == MsgType.Accept)
                                                                {
                                                                    objtestCase3.UpdateTestDesc("UUT sent " + Src_msg2.msgType.DeclaredName() + " message for the Tester initiated " + firstMessageinAMS.msgType.DeclaredName() + " at protocol index " + Src_msg2.ActualGlobalIndex);
                                                                    objtestCase3.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                                                    // Runs the helper's CP11 check with the stop index
                                                                    // and the soft reset sequence and records into
                                                                    // result 3; it runs only after an Accept.
                                                                    objEprSrcHelper.CP11(iSpAMS, objtestCase3, desiredAMS);

                                                                    // After the Accept, looks for an EPR_Src_Cap
                                                                    // sequence in the same window; finding one fails
                                                                    // result 4.
                                                                    param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Src_Cap);

                                                                    // desiredAMS is replaced again, so the soft reset
                                                                    // sequence is not used after this line.
                                                                    desiredAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Pass, true, true, AMSStatus_Secondary.All);

                                                                    if (desiredAMS != null)
                                                                    {

                                                                        // AMSInd is reused again, now as a message index
                                                                        // into the full list.
                                                                        AMSInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                                        PDMessage EPRSrcCap = null;

                                                                        EPRSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AMSInd];
                                                                        // The unit sending EPR_Source_Cap after a refused
                                                                        // EPR entry counts as a failure.
                                                                        objtestCase4.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                                                        objtestCase4.UpdateTestDesc("UUT initiated EPR_Source_Cap message at protocol index " + EPRSrcCap.ActualGlobalIndex);

                                                                    }
                                                                    else
                                                                    {
                                                                        // No EPR_Src_Cap sequence found in the window means
                                                                        // the unit did not send one, which passes result 4.
                                                                        objtestCase4.UpdateTestResult(AppFrameWork.TestResult.TestPassed);
                                                                        objtestCase4.UpdateTestDesc("UUT not initiated EPR_Source_Cap message");

                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Any reply other than Accept fails both the soft
                                                                    // reset step and the source-caps step.
                                                                    objtestCase3.UpdateTestDesc("UUT sent " + Src_msg2.msgType.DeclaredName() + " message for the Tester initiated " + firstMessageinAMS.msgType.DeclaredName());
                                                                    objtestCase3.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                                                    objtestCase4.UpdateTestResult(AppFrameWork.TestResult.TestFailed);

                                                                }

                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Results 3 and 4 are NotApplicable rather than
                                                            // failed when the first message of the sequence is
                                                            // not the tester's SoftReset.
                                                            objtestCase3.UpdateTestDesc("Tester initiated " + firstMessageinAMS.msgType.DeclaredName() + " but expected is SoftReset message");
                                                            objtestCase3.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                                            objtestCase4.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);

                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A soft reset sequence that did not pass is marked
                                                    // incomplete, and result 4 copies result 3's
                                                    // outcome.
                                                    m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase3, desiredAMS);
                                                    objtestCase4.UpdateTestResult(objtestCase3.TestResult);
                                                    booleanRes = false;
                                                }
                                            }
                                            else
                                            {
                                                // Neither step 3 nor step 4 can be judged when no
                                                // soft reset sequence is found in the window.
                                                objtestCase3.UpdateTestDesc("Unexpected error in the AMS sequence");
                                                objtestCase3.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                                objtestCase4.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);

                                                booleanRes = false;
                                            }
                                        }
                                        else
                                        {
                                            // Only result 2 is updated on this path; results 3 and
                                            // 4 keep the state they had on entry.
                                            objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                            objtestCase2.UpdateTestDesc("DUT ignored the response for Tester initiated EPR_Enter_Mode");

                                        }
                                    }
                                    else
                                    {
                                        // With a single element there is no reply, so result 2
                                        // fails and its outcome is copied into results 3 and 4.
                                        objtestCase2.UpdateTestResult(AppFrameWork.TestResult.TestFailed);
                                        objtestCase2.UpdateTestDesc("DUT ignored the response for Tester initiated EPR_Enter_Mode");
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(objtestCase2.TestResult, objtestCase3, objtestCase4);
                                    }
                                }


                            }
                        }

                    }
                    else
                    {
                        // A sequence that was found but did not pass marks result 1 incomplete,
                        // and that outcome is copied into results 2 to 4.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase1, desiredAMS);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(objTestCase1.TestResult, objtestCase2, objtestCase3, objtestCase4);

                        booleanRes = false;
                    }
                }
                else
                {
                    // No passed EPR_Enter_Mode sequence was found, so step 1 counts as failed
                    // before the second search.
                    booleanRes = false;
                    // Repeats the search with the same window and the fifth argument set to false;
                    // a hit marks result 2 incomplete.
                    desiredAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.All);

                    if (desiredAMS != null)
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase2, desiredAMS);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(objtestCase2.TestResult, objtestCase3, objtestCase4);

                    }
                    else
                    {
                        // When neither search finds a sequence, result 1 is NotApplicable and its
                        // description asks for a manual check.
                        objTestCase1.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                        objTestCase1.UpdateTestDesc("Check the Tester initiated EPR_Mode (Enter) message and confirm the failure");
                        m_ObjPD2Helper.updatePDTestResult_usingParams(objTestCase1.TestResult, objtestCase2, objtestCase3, objtestCase4);
                    }
                }
            }
            catch (Exception exp)
            {
                // Logs the exception and returns booleanRes as it stood when the exception was
                // thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return booleanRes;
        }
    }
}
