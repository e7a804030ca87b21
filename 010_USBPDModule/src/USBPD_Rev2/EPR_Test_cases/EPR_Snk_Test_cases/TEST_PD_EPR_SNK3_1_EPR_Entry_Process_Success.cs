/*
 * Configures a tester run in which the DUT acts as an EPR sink, then grades the captured PD
 * traffic against eleven numbered checks, #2 through #12, of TEST.PD.EPR.SNK3.1. Configure first
 * asks the user to confirm the possible voltage transitions, then selects the EPR entry bring-up
 * and queues a PD controller setup message and a test-ID init command. Validate walks each entry
 * of the supported-PD-mode dictionary and creates fresh check results for it. It reads VIF
 * capability values and grades the Get_Sink_Cap_Extended exchange, then follows the EPR_Mode
 * Enter, Ack, Enter_Succeeded, EPR_Source_Capabilities, keep-alive, exit and SPR
 * Source_Capabilities chain; a step that cannot proceed marks the later checks cantDo. The first
 * mode's checks roll up under one condition result and all later modes under the other. Check
 * results, the iteration detail and the VIF statuses are instance fields shared by the private
 * validators, so the order in which they are called matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// The check result fields are replaced at the start of every mode iteration, so a check field
    /// read after Validate belongs to the last mode processed. The results of earlier modes survive
    /// only through the aggregate results they were added to.
    /// </summary>
    class TEST_PD_EPR_SNK3_1_EPR_Entry_Process_Success : USBPD_2_TestCase
    {

        #region Class_Variables_Declaration

        /// <summary>
        /// Set from the dictionary entry at each mode iteration and read by
        /// ValidateEPRGetSourceCapMsg to decide whether the chunk handling of the sink-capability
        /// response applies.
        /// </summary>
        private PDM_TestConditions currentTestCondition;
        /// <summary>
        /// Fixed to Src_Snk by the constructor; the setter is public only because the base property
        /// declares it so.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Nullable VIF statuses that start as Unknown and are refreshed from the VIF model at
        /// every iteration by ValidateEPRGetSourceCapMsg. The sink value is later read by
        /// EPR_Mode_Enter when no entry sequence was captured, so that read depends on
        /// ValidateEPRGetSourceCapMsg having run first in the same iteration.
        /// </summary>
        private Status? isEPRSupportedSrc = Status.Unknown;
        private Status? isEPRSupportedSnk = Status.Unknown;
        /// <summary>
        /// Holds the message list, the start and stop message indexes, the AMS list and the AMS
        /// bounds of the current mode. The check-ID lookups, the keep-alive timing and the
        /// wait-sequence validators all read it instead of taking parameters.
        /// </summary>
        private CurrentIterationDetails objCurrentIterationDetail = null;

        /// <summary>
        /// One result object per numbered check, #2 to #12. They are created by
        /// InitializeAssertions, filled by the private validators and then added to one of the two
        /// condition aggregates.
        /// </summary>
        private PDTestResult objTestCase_Check2 = null;
        private PDTestResult objTestCase_Check3 = null;
        private PDTestResult objTestCase_Check4 = null;
        private PDTestResult objTestCase_Check5 = null;
        private PDTestResult objTestCase_Check6 = null;
        private PDTestResult objTestCase_Check7 = null;
        private PDTestResult objTestCase_Check8 = null;
        private PDTestResult objTestCase_Check9 = null;
        private PDTestResult objTestCase_Check10 = null;
        private PDTestResult objTestCase_Check11 = null;
        private PDTestResult objTestCase_Check12 = null;
        /// <summary>
        /// Aggregates for the first PD mode (Rev3Chk) and for every later mode (Rev3UnChk). They
        /// are rebuilt at the start of each Validate call and both are added to the final result.
        /// </summary>
        private PDTestResult objTestCase_Rev3Chk = null;
        private PDTestResult objTestCase_Rev3UnChk = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Passes the case details and helpers to the base class before the PD mode and the
        /// firmware-implementation flag are set.
        /// </summary>
        public TEST_PD_EPR_SNK3_1_EPR_Entry_Process_Success(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Declares that the test runs against both source and sink PD modes.
            m_SupportedPDVersion = SupportedPDMode.Src_Snk;
            // Takes the firmware-implementation flag from the host's current PDM test setting when
            // the test case is created.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #endregion

        #region Public_Method

        /// <summary>
        /// This function handles the configuration part of the EPR_Entry_Process_Success test
        /// </summary>
        /// <returns></returns>
        public override Boolean Configure()
        {
            // Stays false when the user declines, in which case the test is marked pdIgnore
            // instead of being configured.
            Boolean bRetVal = false;
            try
            {
                // Builds the voltage transition text shown to the user; both flag arguments are
                // passed as true.
                string strPossibleTransitionMsg = objEPRSnkHelper.PossibleVoltageTransitions(true, true);
                // Configuration proceeds only when the message box returns true; any other answer
                // records an ignore result with a rerun hint.
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, strPossibleTransitionMsg))
                {
                    // Set before the setup calls below, so an exception thrown by
                    // ConstructAfterPDCMessageGroup or base.Configure is logged and Configure
                    // still returns true.
                    bRetVal = true;
                    // The EPR entry bring-up procedure is selected here, before base.Configure
                    // runs, so the base configuration sees this procedure.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.EPR_Entry_bringup;
                    // The consolidated message list reset flag is raised only around the setup
                    // calls; the finally block lowers it again whether they succeed, fail or
                    // throw.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // Two test conditions are registered, which matches the two condition
                    // aggregates that Validate fills.
                    m_ObjPD2Helper.TestConditionCount = 2;
                    // The PDC setup message and the test init are queued into
                    // MessageGroup_AfterPDC here, before base.Configure runs; the return value of
                    // this call is not used.
                    ConstructAfterPDCMessageGroup();
                    base.Configure();
                }
                else
                {
                    // Tells the operator that the test must be rerun and the confirmation answered
                    // with Yes.
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.pdIgnore);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every exit path, including exceptions, so the reset flag never stays
                // raised after configuration.
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Construct the protocol messages to be sent after complete configuration of PDC & Cable Plug
        /// </summary>
        /// <returns></returns>
        public override Boolean ConstructAfterPDCMessageGroup()
        {
            Boolean bRetVal = false;
            try
            {
                //Set the PDM controller to be in Controller Mode to load the default parameter into PDM Controller
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // An SOP message config whose header and payload are filled from the PD
                // controller's data buffer once SetPDMMode has prepared it.
                FwMsgCfg TstrMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Asks the module helper for this test case's EPR test flag; the result selects
                // the EPR entry variant of the controller mode.
                bool bEPREntry = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum, false);
                // Must run before the AddRange below, because the buffer copied there is the one
                // this mode setting produces.
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, bEPREntry);
                // Copies the buffer contents at this moment into the message; a later change to
                // the controller buffer does not reach the queued message.
                TstrMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                // Both the transmit and the receive-expect timers of this setup message are set to
                // 50.
                TstrMsg.TxTimer = 50;
                TstrMsg.RxExpTimer = 50;
                // The controller setup message is queued ahead of the test init added below, so it
                // is sent first in the after-PDC group.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(TstrMsg);

                //Sending the Set_Test_ID Message for the EPR_Entry_Process_Success
                int intTestCaseID = m_ObjPD2Helper.SetTestId(23,
                    ObjTestCaseDetails.TestCaseEnum);

                // Appends the tester init command carrying the test ID obtained just above and the
                // captive-cable setting; an exception here is only logged.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(intTestCaseID, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// This function checks the response sequence of the EPR_Mode(Enter) and EPREPRSnkTests.EPREPRSnkVDMReceiveps
        /// </summary>
        /// <returns>EPR_Entry_Process_Success test result</returns>
        public override PDTestResult Validate()
        {
            // Both aggregates are named from their PD test condition, so the result tree shows
            // which condition each set of checks belongs to.
            objTestCase_Rev3Chk = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.PPSv3checkCaseEPR_Snk), "");
            objTestCase_Rev3UnChk = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.PPSv3UncheckCaseEPR_Snk), "");
            // The top-level result is named after this class, and both condition aggregates are
            // attached to it at the end.
            PDTestResult objFinalTestResult = new PDTestResult(nameof(TEST_PD_EPR_SNK3_1_EPR_Entry_Process_Success), "");
            try
            {
                // The packet read wait and the maximum packet timeout are both raised to 400
                // before base.Validate runs, so they apply to the capture that base.Validate
                // performs.
                m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                // Chunk details are updated with both flags set before validation, so the AMS
                // elements read later can carry chunk information, which
                // ValidateEPRGetSourceCapMsg relies on.
                m_ObjPD2Helper.Updatechunkdetails(true, true);
                // The AMS list, the PD mode dictionary and the message list are read only after
                // this call returns.
                base.Validate();
                // Port A's atomic message sequences and its raw message list are the only capture
                // data this test grades.
                List<AtomicMessageSequence> totalAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The total message count is taken once and used as the upper bound when the
                // EPR_Mode(Enter) index is validated in every iteration.
                int msgList_Cnt = msgList.Count;
                int iStAMS = 0; int iSpAMS = 0; PD_Spec_Revision iPDVerDetail = PD_Spec_Revision.Rev_30;
                // Runs once per Validate, before the mode loop, so its ignore entries apply to
                // every mode iteration.
                AddIntoIgnoreList(totalAMSList_PortA, msgList);
                // Keys are read as 0 to Count−1, so the dictionary must be keyed by consecutive
                // integers starting at zero; a gap makes the indexer throw, which ends the loop
                // through the catch.
                for (int pdModecounter = 0; pdModecounter < dictPDMode.Count; pdModecounter++)
                {
                    // Fresh check objects are needed per mode; without this call the same objects
                    // would be added to both aggregates and would collect the results of several
                    // modes.
                    InitializeAssertions();
                    // Reset to −1 so a stale start index from the previous mode is never carried
                    // over; GetAMSStSpInd then assigns it through its out parameter.
                    iStAMS = -1;
                    iPDVerDetail = dictPDMode[pdModecounter].rev;
                    currentTestCondition = dictPDMode[pdModecounter].TestCondition;
                    int omsgInd = -1;
                    // Yields this mode's starting AMS index and a second bound; that second value
                    // is passed to EPR_Mode_Enter as the AMS stop index and also stored in the
                    // iteration detail.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdModecounter, out iStAMS, out omsgInd, totalAMSList_PortA);
                    int stMsgInd = 0, spMsgInd = 0;
                    // Gets the message index range for this mode's assertions; the range is passed
                    // to TestConditionMapping and to the iteration detail.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdModecounter, out stMsgInd, out spMsgInd, msgList);
                    // Replaces the shared iteration detail, so every validator called below works
                    // on this mode's ranges only.
                    objCurrentIterationDetail = new CurrentIterationDetails(msgList, stMsgInd,
                        spMsgInd, totalAMSList_PortA, iStAMS, omsgInd);
                    // Runs before EPR_Mode_Enter because it loads isEPRSupportedSnk from the VIF,
                    // and EPR_Mode_Enter grades a missing entry sequence from that value.
                    ValidateEPRGetSourceCapMsg(objCurrentIterationDetail);
                    // Starts the main chain: the EPR entry handshake, then the success message,
                    // the EPR source caps, the keep-alive and the exit, each nested call run only
                    // when its predecessor succeeded.
                    EPR_Mode_Enter(iStAMS, omsgInd, msgList_Cnt);
                    // The first mode is mapped to the check-case condition and every other mode to
                    // the uncheck-case condition; with three modes, for example, the uncheck
                    // aggregate receives two sets of eleven checks.
                    if (pdModecounter == 0)
                    {
                        // Maps the message range of this mode onto the aggregate before the eleven
                        // check results are attached under it.
                        m_ObjPD2Helper.TestConditionMapping(objTestCase_Rev3Chk, msgList, stMsgInd, spMsgInd, pdModecounter);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check2);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check3);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check4);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check5);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check6);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check7);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check8);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check9);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check10);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check11);
                        objTestCase_Rev3Chk.AddTest(objTestCase_Check12);
                    }
                    else
                    {
                        // Later modes share one aggregate, so each of them appends its own eleven
                        // check objects here.
                        m_ObjPD2Helper.TestConditionMapping(objTestCase_Rev3UnChk, msgList, stMsgInd, spMsgInd, pdModecounter);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check2);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check3);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check4);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check5);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check6);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check7);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check8);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check9);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check10);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check11);
                        objTestCase_Rev3UnChk.AddTest(objTestCase_Check12);
                    }
                }
                // Reached only when the loop finishes without an exception; an exception skips
                // both adds and leaves the returned result without either aggregate.
                objFinalTestResult.AddTest(objTestCase_Rev3Chk);
                objFinalTestResult.AddTest(objTestCase_Rev3UnChk);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the possibly empty top-level result is still
                // returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objFinalTestResult;
        }

        #endregion

        #region Private_Method

        /// <summary>
        /// Perform the EPR Entry sequence, validation of EPR_Mode(Enter)
        /// </summary>
        /// <param name="iStAMS">Start index of EPR Entry sequence</param>
        /// <param name="iSpAMS">Stop index of EPR Entry sequence</param>
        /// <param name="totalMsgListCount">Total Message List count</param>
        private void EPR_Mode_Enter(int iStAMS, int iSpAMS, int totalMsgListCount)
        {
            try
            {
                // The search window is the mode's AMS start index to the stop index given by the
                // caller.
                GetDesiredAMS_Param localObj = new GetDesiredAMS_Param(iStAMS, iSpAMS);  //Class to hold the input parameters
                localObj.amsName = AMSName.EPREPRModeEnter;
                // Null means no EPR_Mode(Enter) sequence was found in the window; that case is
                // graded from the sink's VIF EPR-mode capability further down.
                AtomicMessageSequence desiredAMS = m_ObjPD2Helper.GetDesiredAMS(localObj);
                if (desiredAMS != null)
                {
                    // An incomplete sequence is handed to UpdateInComplete_Seq for check 2, and
                    // checks 3 to 10 become cantDo.
                    if (desiredAMS.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        // Element 0 is the DUT's EPR_Mode(Enter) and element 1 the tester's
                        // response; the obtained index points into the port A message list.
                        int iEPRModeInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // The index must lie in the range 0 to total−1; for example, with 120
                        // messages an index of 119 is used, while −1 or 120 marks checks 2 to 10
                        // pdIgnore.
                        if (iEPRModeInd < 0 || !(iEPRModeInd < totalMsgListCount))
                        {
                            // Checks 11 and 12 are left untouched on this path.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.pdIgnore, objTestCase_Check2, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                            // The description of check 2 explains why the whole group was ignored.
                            objTestCase_Check2.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} sequence", AMSName.EPREPRModeEnter.DeclaredName()));
                        }
                        else
                        {
                            // This is the message the DUT is expected to have sent; its type,
                            // subtype and origin are all verified next.
                            PDMessage msg0_TstsEPREnter = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iEPRModeInd];

                            // All three conditions are required: an extended message, the
                            // EPR_Mode_Enter subtype, and an origin other than the tester. A
                            // correct message sent by the tester therefore still fails here.
                            if (msg0_TstsEPREnter.msgType == MsgType.ExtMsg && msg0_TstsEPREnter.msgTypeSec == MsgTypeSec.EPR_Mode_Enter &&
                                !msg0_TstsEPREnter.IsTesterMsg)
                            {
                                //Check 2: [TEST.PD.EPR.SNK3.1#2] EPR Mode Enter Check
                                objTestCase_Check2.UpdateTestResult(TestResult.pdPass);
                                objTestCase_Check2.UpdateTestDesc(string.Format("{0} sent the EPR_Mode(Enter) at protocol index {1}",
                                    OriginType.DUT.DeclaredName(), msg0_TstsEPREnter.ActualGlobalIndex));
                                objTestCase_Check2.MapPacketDetails(msg0_TstsEPREnter, objTestCase_Check2);
                                // A single-element sequence means the tester's response was not
                                // captured, so check 2 fails and the checks that depend on the
                                // handshake become cantDo.
                                if (desiredAMS.ExpAMS.AmsElement.Count > 1)
                                {
                                    // Element 1's index is used without the range test applied to
                                    // element 0.
                                    int EPRModeAckInd = desiredAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PDMessage msg1_TstsEPREnter = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[EPRModeAckInd];
                                    // Only an extended EPR_Mode_Enter_Ack continues the chain; any
                                    // other message fails check 2 and makes checks 3 to 10 cantDo.
                                    if (msg1_TstsEPREnter.msgType == MsgType.ExtMsg && msg1_TstsEPREnter.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Ack)
                                    {
                                        // Check 2: [TEST.PD.EPR.SNK3.1#2] EPR Mode Enter Check
                                        objTestCase_Check2.UpdateTestResult(TestResult.pdPass);
                                        objTestCase_Check2.UpdateTestDesc(string.Format("{0}  initiated EPR_Mode(Ack) at protocol index {1}",
                                            OriginType.Tester.DeclaredName(), msg1_TstsEPREnter.ActualGlobalIndex));

                                        // Check 3: [TEST.PD.EPR.SNK3.1#3] Discover ID SOP1 Check
                                        m_ObjPD2Helper.CheckPDOElement(objTestCase_Check2, PDOEnum.ENUMPD_EPRModeData, 0, msg1_TstsEPREnter,
                                            0, true, string.Format("Data field set to 0 at protocol index {0}",
                                            msg1_TstsEPREnter.ActualGlobalIndex));
                                        // Links the Ack packet to check 2, after the Enter packet
                                        // was already linked above.
                                        objTestCase_Check2.MapPacketDetails(msg1_TstsEPREnter, objTestCase_Check2);
                                        // Check 3 is graded by the sink helper from the same entry
                                        // sequence, before the success-message checks update check
                                        // 3 again.
                                        objEPRSnkHelper.Discover_ID(objTestCase_Check3, desiredAMS, totalMsgListCount);
                                        // The success check receives the entry AMS itself, because
                                        // it looks for the success message among that AMS's child
                                        // lists.
                                        EPR_Mode_Success_check(desiredAMS, msg1_TstsEPREnter, iStAMS, iSpAMS);
                                    }
                                    else
                                    {
                                        // The result is pdFail, not pdForceFail, because the
                                        // unexpected message came from the tester side.
                                        objTestCase_Check2.UpdateTestResult(TestResult.pdFail);
                                        objTestCase_Check2.UpdateTestDesc(string.Format("{0}  initiated {1} - {2} at protocol index {3}",
                                            OriginType.Tester.DeclaredName(), msg1_TstsEPREnter.msgType.DeclaredName(), msg1_TstsEPREnter.msgTypeSec.DeclaredName(),
                                            msg1_TstsEPREnter.ActualGlobalIndex));
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                            objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                                    }
                                }
                                else
                                {
                                    // A missing response is also pdFail; its description points at
                                    // the DUT's Enter index, since no Ack index exists.
                                    objTestCase_Check2.UpdateTestResult(TestResult.pdFail);
                                    objTestCase_Check2.UpdateTestDesc(string.Format("{0}  failed to initiate the EPR_Mode(Ack) for the UUT's EPR_Mode(Enter) at protocol index {1}",
                                       OriginType.Tester.DeclaredName(), msg0_TstsEPREnter.ActualGlobalIndex));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                        objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                                }
                            }
                            else
                            {
                                // A wrong first message is pdForceFail, unlike the plain pdFail
                                // results given for problems with the tester's response.
                                objTestCase_Check2.UpdateTestResult(TestResult.pdForceFail);
                                objTestCase_Check2.UpdateTestDesc(string.Format("{0} sent {1} at protocol index {2} but expected is EPR_Mode(Enter)",
                                    OriginType.DUT.DeclaredName(), msg0_TstsEPREnter.msgType.DeclaredName(), msg0_TstsEPREnter.ActualGlobalIndex));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                        objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                            }
                        }
                    }
                    else
                    {
                        // The helper turns the sequence's incomplete state into check 2's result
                        // and description.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check2, desiredAMS);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                       objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                    }
                }
                else
                {
                    // With no entry sequence, an Unsupported sink capability passes check 2 and a
                    // Supported one force-fails it. When the status is Unknown, no result is set,
                    // and only the description is written.
                    if (isEPRSupportedSnk == Status.Unsupported)
                        objTestCase_Check2.UpdateTestResult(TestResult.pdPass);
                    else if (isEPRSupportedSnk == Status.Supported)
                        objTestCase_Check2.UpdateTestResult(TestResult.pdForceFail);
                    // The description names the VIF field and its status through the
                    // null-conditional operator, so a null status adds no status name to the text.
                    objTestCase_Check2.UpdateTestDesc(string.Format("{0} not sent the {1} {2} message and {3} set as {4}.",
                        OriginType.DUT.DeclaredName(), MsgType.ExtMsg.DeclaredName(), MsgTypeSec.EPR_Mode_Enter.DeclaredName(), USB_PD_Module_C2_Enums.ENUMPD_PDO_ParamName_EPRModeCap.DeclaredName(), isEPRSupportedSnk?.DeclaredName()));
                    // Check 12 is set to cantDo only on this path; the other failure paths in this
                    // method leave it to ValidateWaitSequence.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                   objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10, objTestCase_Check12);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// After successful EPR_Mode(Enter) performs a check on the EPR_Source_Capab message if received else falls back with EPR_Mode(Exit)
        /// and received SPR Source Capab message
        /// </summary>
        /// <param name="currentAMS">Current AMS for which the checks are performed</param>
        /// <param name="TstsEPREnter">Message object of the tested EPR_Mode(Enter) received by DUT</param>
        /// <param name="iStAMS">Start index of EPR_Mode_Success sequence</param>
        /// <param name="iSpAMS">Stop index of EPR_Mode_Success sequence</param>
        private void EPR_Mode_Success_check(AtomicMessageSequence currentAMS, PDMessage TstsEPREnter, int iStAMS, int iSpAMS)
        {
            try
            {
                // The success message is looked up as an SOP child list of the entry AMS, not by a
                // new search over the whole capture.
                AtomicMessageSequence EPRModeSuccess = currentAMS.GetDesiredChildList(AMSName.EPREPRModeSucessCheck, SOP_TYPE.SOP);
                // A missing child list fails check 3 and makes checks 4 to 10 cantDo; the
                // description quotes the index of the Ack passed in by the caller.
                if (EPRModeSuccess != null)
                {
                    // An incomplete child sequence is reported through UpdateInComplete_Seq on
                    // check 3, and checks 4 to 10 become cantDo.
                    if (EPRModeSuccess.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        // Element 0 of the child sequence is the tester's Enter_Succeeded message.
                        int msgInd = EPRModeSuccess.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage msgAfterEPRModeSuccess = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd];

                        // Any other message type or subtype fails check 3, and checks 4 to 10
                        // become cantDo.
                        if (msgAfterEPRModeSuccess.msgType == MsgType.ExtMsg && msgAfterEPRModeSuccess.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Succeeded)
                        {
                            // Check 3: [TEST.PD.EPR.SNK3.1#3] Discover ID SOP1 Check
                            objTestCase_Check3.UpdateTestDesc(string.Format("{0}  sent Enter_Mode(Enter Succeeded) message at protocol index {1}",
                                OriginType.Tester.DeclaredName(), msgAfterEPRModeSuccess.ActualGlobalIndex));
                            // The pass is recorded before the data-field and timing checks, so
                            // those later checks can still update the result of check 3.
                            objTestCase_Check3.UpdateTestResult(TestResult.pdPass);
                            // Checks that the success message's data field is 0, recording the
                            // outcome on check 3.
                            m_ObjPD2Helper.CheckPDOElement(objTestCase_Check3, PDOEnum.ENUMPD_EPRModeData, 0, msgAfterEPRModeSuccess,
                                0, true, string.Format("Data field set to 0 at protocol index {0}", msgAfterEPRModeSuccess.ActualGlobalIndex));
                            // Timing starts at the message stored at the GoodCRC index of the
                            // entry AMS's first element, the element that holds the DUT's
                            // EPR_Mode(Enter).
                            int targettChkIndex = currentAMS.ExpAMS.AmsElement[0].GoodCRCInd;
                            PDMessage targettChkMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[targettChkIndex];
                            // The source-capability step runs only when that reference message
                            // exists, so a null entry there also skips checks 4 to 10.
                            if (targettChkMsg != null)
                            {
                                // Checks the time between the reference message and
                                // Enter_Succeeded against the bounds 0 and 500 and records the
                                // result on check 3.
                                m_ObjPD2Helper.ValidateTimeDiff(objTestCase_Check3, targettChkMsg, msgAfterEPRModeSuccess, 0, 500, true);
                                // Maps only the success message's packet details onto check 3.
                                objTestCase_Check3.MapPacketDetails(msgAfterEPRModeSuccess, null, null, true);
                                // The returned index is stored but not read again in this method.
                                msgInd = Epr_SourceCapCheck(currentAMS, msgInd, msgAfterEPRModeSuccess, iStAMS, iSpAMS);
                            }
                        }
                        else
                        {
                            // The description lists the received type and subtype next to the
                            // expected EPR_Mode_Enter_Succeeded pair.
                            objTestCase_Check3.UpdateTestDesc(string.Format("{0}  sent {1} - {2} ",OriginType.Tester.DeclaredName(), msgAfterEPRModeSuccess.msgType.DeclaredName(), msgAfterEPRModeSuccess.msgTypeSec.DeclaredName())
                                + string.Format("at protocol index {0} but expected is {1} - {2}", msgAfterEPRModeSuccess.ActualGlobalIndex, MsgType.ExtMsg.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Succeeded.DeclaredName()));
                            objTestCase_Check3.UpdateTestResult(TestResult.pdFail);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                                       objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                        }
                    }
                    else
                    {
                        // As on the other incomplete paths, the check that owns the sequence gets
                        // the helper's report and every later check becomes cantDo.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check3, EPRModeSuccess);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                                   objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                    }
                }
                else
                {
                    // Quotes the index of the message passed in as TstsEPREnter, which is the Ack
                    // that the success message should have followed.
                    objTestCase_Check3.UpdateTestDesc(string.Format("{0}  failed to send the Enter_Mode(Enter Succeeded) message for the DUT initiated EPR_Mode(Ack) at protocol index {1}",
                        OriginType.Tester.DeclaredName(), TstsEPREnter.ActualGlobalIndex));
                    objTestCase_Check3.UpdateTestResult(TestResult.pdFail);
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                                       objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the availability of the EPR_SourceCap message if EPRModeSuccess is present
        /// </summary>
        /// <param name="currentAMS">Current AMS for which the EPR Snk EPR_SourceCap check is based on</param>
        /// <param name="imsgInd">Index of EPR_Mode(Enter_Success)</param>
        /// <param name="EPRModeSuccess">Message object of EPR_Mode(Enter_Success)</param>
        /// <param name="iStAMS">Start index of EPR_Mode_Success sequence</param>
        /// <param name="iSpAMS">Stop index of EPR_Mode_Success sequence</param>
        /// <returns></returns>
        private int Epr_SourceCapCheck(AtomicMessageSequence currentAMS, int imsgInd, PDMessage EPRModeSuccess, int iStAMS, int iSpAMS)
        {
            try
            {
                // Element 0 of this child sequence is the tester's EPR source capabilities and
                // element 1 the DUT's request.
                AtomicMessageSequence EPRModeSuccessCheck = currentAMS.GetDesiredChildList(AMSName.EPREPR_Snk_Cap, SOP_TYPE.SOP);
                if (EPRModeSuccessCheck != null)
                {
                    if (EPRModeSuccessCheck.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        // The voltage values of this sequence are checked against check 3, which
                        // keeps collecting sub-results from the entry chain.
                        m_ObjPD2Helper.CheckVoltageValueForAMS(EPRModeSuccessCheck, objTestCase_Check3);

                        // Overwrites the caller's index, so the method returns the EPR
                        // source-capability index whenever this sequence is complete.
                        imsgInd = EPRModeSuccessCheck.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage EPRSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[imsgInd];

                        // Element 1 is read without a count test, so a sequence holding only one
                        // element throws here, and the exception is logged.
                        int eprReqMsgInd = EPRModeSuccessCheck.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage eprReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprReqMsgInd];

                        // The RDO object position is read from the request's first PDO before the
                        // request's type is checked; it is used only when the type turns out to be
                        // EPR_Request.
                        PDOElement eprReqRDOObjPos = eprReq.PdoList[0].GetPDOElement(PDOEnum.ENUMEPR_RDOObjectPosition);

                        // Only an EPR_Source_Capabilities message continues; any other type fails
                        // check 3, and checks 4 to 10 become cantDo.
                        if (EPRSrcCap.msgType == MsgType.EPR_Source_Capabilities)
                        {
                            // Check 10: [TEST.PD.EPR.SNK3.1#10] EPR_Source_Capab Message Check
                            objEPRSnkHelper.CP3_3(iSpAMS, objTestCase_Check10, EPRModeSuccessCheck);
                            // Check 10 is graded by the CP3_3 helper and then set to pass;
                            // ValidateWaitSequence may update it again later.
                            objTestCase_Check10.UpdateTestResult(TestResult.pdPass);
                            objTestCase_Check10.UpdateTestDesc(string.Format("{0}  sent EPR_Source_Capabilities message at protocol index {1}",
                                OriginType.Tester.DeclaredName(), EPRSrcCap.ActualGlobalIndex));

                            // Check 4: [TEST.PD.EPR.SNK3.1#4] tSinkEPRKeepAlive.max Check
                            GetDesiredAMS_Param localObj_04 = new GetDesiredAMS_Param(iStAMS, iSpAMS); //Class to hold the input parameters
                            // The keep-alive sequence is searched across the full window passed
                            // in, not only after the source-capability sequence.
                            localObj_04.amsName = AMSName.EPRSnkEPRKeepAliveSeq;
                            AtomicMessageSequence EPRModeExit04 = m_ObjPD2Helper.GetDesiredAMS(localObj_04);
                            // No keep-alive sequence sets check 3 to pdIgnore and makes checks 4
                            // to 10 cantDo.
                            if (EPRModeExit04 != null)
                            {
                                // A negative index means the sequence was formed but its first
                                // message was not captured.
                                int msg0 = EPRModeExit04.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                // In that case checks 3 to 10 all become pdIgnore, and check 3's
                                // description names the keep-alive sequence.
                                if (msg0 < 0)
                                {
                                    objTestCase_Check3.UpdateTestDesc(string.Format(
                                        "Couldn't capture DUT's {0} - Keep Alive sequence", AMSName.EPRSnkEPRKeepAliveSeq.DeclaredName()));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.pdIgnore, objTestCase_Check3, objTestCase_Check4, objTestCase_Check5,
                                        objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                                }
                                else
                                {
                                    PDMessage EPRModeKeepAliveMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msg0];
                                    // The first message must carry the EPR_KeepAlive subtype;
                                    // other subtypes force-fail check 5, set check 4 to pdIgnore,
                                    // and make checks 6 to 10 cantDo.
                                    if (EPRModeKeepAliveMsg.msgTypeSec == MsgTypeSec.EPR_KeepAlive)
                                    {
                                        // The keep-alive timing for check 4 is measured against
                                        // the current mode's full message list.
                                        m_ObjPD2Helper.TimeDiffCheck_EPR_KeepAlive(objTestCase_Check4, EPRModeKeepAliveMsg, objCurrentIterationDetail.msgList);
                                        // Check 5: [TEST.PD.EPR.SNK3.1#5] EPR Keep_Alive message check
                                        objTestCase_Check5.UpdateTestResult(TestResult.pdPass);
                                        objTestCase_Check5.UpdateTestDesc(string.Format("{0}  initiated {1} - {2} message at protocol index {3}",
                                            OriginType.DUT.DeclaredName(), EPRModeKeepAliveMsg.msgType.DeclaredName(), EPRModeKeepAliveMsg.msgTypeSec.DeclaredName(), EPRModeKeepAliveMsg.ActualGlobalIndex));
                                        // Runs on both keep-alive outcomes, so checks 10 to 12 are
                                        // graded even when the keep-alive subtype was wrong.
                                        ValidateWaitSequence();
                                        // When the captured request is not an EPR_Request, checks
                                        // 6 to 9 receive no further update in this method.
                                        if (eprReq.msgType == MsgType.EPR_Request)
                                        {
                                            // Positions above 7 go to the zero-EPR-PDO validation;
                                            // 7 or below pass check 6 directly. For example,
                                            // position 8 takes the first path and position 3 the
                                            // second.
                                            if (eprReqRDOObjPos.ParamValue > 7)
                                            {

                                                //check 6:[TEST.PD.EPR.SNK3.1#6] EPR_Request sent from Tester with Source_Capabilities Msg No EPR_PDOs
                                                Validate_EprSourceCapWithNo_EPR_PDO(iSpAMS);
                                            }
                                            else
                                            {

                                                // The pass text prints the position itself, so the
                                                // report shows which RDO the DUT selected.
                                                objTestCase_Check6.UpdateTestResult(TestResult.pdPass);
                                                objTestCase_Check6.UpdateTestDesc(string.Format("{0} sent {1} with SPR RDO #index {2} at protocal index# {3}",
                                                   OriginType.DUT.DeclaredName(), eprReq.msgType.DeclaredName(), eprReqRDOObjPos.ParamValue, eprReq.ActualGlobalIndex));

                                                // Check 7: [TEST.PD.EPR.SNK3.1#7] SourceCap message check
                                                AtomicMessageSequence EPR_Exit = ValidateEPRModeExitMessage(EPRModeExit04.AmsIndex, iSpAMS);
                                                // The exit search starts at the keep-alive AMS index
                                                // and runs to the stop bound, so an exit sequence
                                                // captured before the keep-alive is not found.
                                                if (EPR_Exit != null)
                                                {
                                                    ValidateSourceCap(iSpAMS, EPR_Exit);
                                                }
                                                else
                                                {
                                                    // Without an exit sequence, checks 7, 9 and 10 are
                                                    // cantDo; check 8 has already been failed inside
                                                    // ValidateEPRModeExitMessage.
                                                    objTestCase_Check7.UpdateTestResult(TestResult.cantDo);
                                                    objTestCase_Check9.UpdateTestResult(TestResult.cantDo);
                                                    objTestCase_Check10.UpdateTestResult(TestResult.cantDo);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The wait sequence is still graded, so checks 10 to 12
                                        // get results even after a wrong keep-alive message.
                                        ValidateWaitSequence();
                                        objTestCase_Check4.UpdateTestResult(TestResult.pdIgnore);
                                        // A wrong subtype is pdForceFail, and the description
                                        // names the type and subtype actually received.
                                        objTestCase_Check5.UpdateTestResult(TestResult.pdForceFail);
                                        objTestCase_Check5.UpdateTestDesc(string.Format("{0}  initiated {1} - {2} at protocol index {3}",
                                            OriginType.DUT.DeclaredName(), EPRModeKeepAliveMsg.msgType.DeclaredName(), EPRModeKeepAliveMsg.msgTypeSec.DeclaredName(), EPRModeKeepAliveMsg.ActualGlobalIndex));
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check6, objTestCase_Check7, objTestCase_Check8,
                                        objTestCase_Check9, objTestCase_Check10);
                                    }
                                }
                            }
                            else
                            {
                                // Only check 3 is ignored here; checks 4 to 10 are cantDo, unlike
                                // the negative-index path where they are ignored.
                                objTestCase_Check3.UpdateTestResult(TestResult.pdIgnore);
                                objTestCase_Check3.UpdateTestDesc(string.Format(
                                    "Couldn't capture DUT's {0} - Keep Alive sequence", AMSName.EPRSnkEPRKeepAliveSeq.DeclaredName()));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                                    objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                            }
                        }
                        else
                        {
                            // The received type and subtype are printed beside the expected
                            // EPR_Source_Capabilities type.
                            objTestCase_Check3.UpdateTestDesc(string.Format("{0}  sent {1} - {2} at protocol index {3} but expected {4}",
                                OriginType.Tester.DeclaredName(), EPRSrcCap.msgType.DeclaredName(), EPRSrcCap.msgTypeSec.DeclaredName(), EPRSrcCap.ActualGlobalIndex, MsgType.EPR_Source_Capabilities.DeclaredName()));
                            objTestCase_Check3.UpdateTestResult(TestResult.pdFail);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                                      objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                        }
                    }
                    else
                    {
                        // The incomplete-sequence report goes on check 3, since check 3 owns the
                        // EPR source-capability step here.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check3, EPRModeSuccessCheck);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                     objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                    }
                }
                else
                {
                    // Uses the success message's index, because no EPR source-capability message
                    // exists to quote.
                    objTestCase_Check3.UpdateTestDesc(string.Format("{0}  failed to initiate the EPR_SourceCap message refer the protocol index {1}",
                        OriginType.Tester.DeclaredName(), EPRModeSuccess.ActualGlobalIndex));
                    objTestCase_Check3.UpdateTestResult(TestResult.pdFail);
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check4, objTestCase_Check5, objTestCase_Check6,
                        objTestCase_Check7, objTestCase_Check8, objTestCase_Check9, objTestCase_Check10);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns the updated index when the sequence was complete; otherwise it returns the
            // value the caller passed in.
            return imsgInd;
        }

        /// <summary>
        /// Validate for the case where SRC has sent EPR sourceCap with zero EPR PDO and SNK sends a EPR Request with SPR RDO and EPR RDO = 0
        /// </summary>
        /// <param name="iSpAMS">Stop index of EPR_Mode_Success sequence</param>
        private void Validate_EprSourceCapWithNo_EPR_PDO(int iSpAMS)
        {
            AtomicMessageSequence amsSeqEPRModeSuccess = null;
            try
            {
                // Check ID 6 selects the AMS tied to this check, searched as an EPREPR_Snk_Cap
                // sequence; failures of the lookup are recorded against check 10.
                int ckId = 6;
                int iAMSStrt, iIterationEnd;
                // The out values give the AMS start and the iteration end; neither is used after
                // the lookup.
                amsSeqEPRModeSuccess = m_ObjPD2Helper.FindAMSForCheckID(objTestCase_Check10, ckId, objCurrentIterationDetail, out iAMSStrt, out iIterationEnd, AMSName.EPREPR_Snk_Cap);

                if (amsSeqEPRModeSuccess != null)
                {
                    // Element 0 is required to be a tester-initiated EPR_Source_Capabilities
                    // message with the other fields at zero and no secondary type.
                    ValidateMsgSeq localMsgSeq = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                    int ele = 0;
                    PDMessage eprSrcCap;
                    // When element 0 is missing or wrong, checks 6 to 9 are all set to cantDo.
                    Boolean bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqEPRModeSuccess, ele, objTestCase_Check10, localMsgSeq, out eprSrcCap);
                    if (bStatus)
                    {
                        PDMessage eprSnkCap = null;
                        // Starts from null and gets the response, possibly assembled from chunks;
                        // when the helper returns null, the PDOs are counted from the
                        // source-capability message instead.
                        eprSnkCap = m_ObjPD2Helper.GetResp_Chunked_UnChunked(eprSnkCap, amsSeqEPRModeSuccess, true);

                        // Counts the PDOs whose type element equals 1; for example, four PDOs with
                        // type values 0, 0, 1 and 0 give a count of one and fail check 6.
                        int eprPdoCount = (eprSnkCap != null)
                            ? eprSnkCap.PdoList.FindAll(x => x.GetPDOElement(PDOEnum.ENUMPDO_Type).ParamValue == 1).Count
                            : eprSrcCap.PdoList.FindAll(x => x.GetPDOElement(PDOEnum.ENUMPDO_Type).ParamValue == 1).Count;

                        // Check 6: [TEST.PD.EPR.SNK3.1#6] EPR_Request sent from Tester with Source_Capabilities Msg No EPR_PDOs
                        if (eprPdoCount == 0)
                        {
                            // A count of zero passes check 6, and the description quotes the AMS
                            // index rather than a message index.
                            objTestCase_Check6.UpdateTestResult(TestResult.pdPass);
                            objTestCase_Check6.UpdateTestDesc(string.Format("{0} responded with SPR RDO at AMS index {1}.", OriginType.DUT.DeclaredName(), amsSeqEPRModeSuccess.AmsIndex));
                            PDMessage eprReq = null;
                            ValidateMsgSeq eprMsgSeq = new ValidateMsgSeq(MsgType.EPR_Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                            ele = 1;
                            // Element 1 must be a DUT-sent EPR_Request; when it is absent, checks
                            // 6 to 9 become cantDo, which overrides the pass just given to check
                            // 6.
                            bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqEPRModeSuccess, ele, objTestCase_Check10, eprMsgSeq, out eprReq);
                            if (bStatus)
                            {
                                // Check 8 is graded by the CP3_4 helper before the exit search,
                                // which can update check 8 again.
                                objEPRSnkHelper.CP3_4(iSpAMS, objTestCase_Check8, amsSeqEPRModeSuccess);
                                // Check 8: [TEST.PD.EPR.SNK3.1#8] EPR Mode Exit check
                                m_ObjPD2Helper.CheckVoltageValueForAMS(amsSeqEPRModeSuccess, objTestCase_Check6);
                                // The exit search starts from this AMS's index and runs to the
                                // caller's stop bound.
                                AtomicMessageSequence EPR_Exit = ValidateEPRModeExitMessage(amsSeqEPRModeSuccess.AmsIndex, iSpAMS);
                                // Without an exit sequence, checks 7 and 9 cannot be done.
                                if (EPR_Exit != null)
                                    ValidateSourceCap(iSpAMS, EPR_Exit);
                                else
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check7, objTestCase_Check9);
                            }
                            else
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9);
                            }
                        }
                        else
                        {
                            // The description names the tester as the side that failed.
                            objTestCase_Check6.UpdateTestResult(TestResult.pdFail);
                            objTestCase_Check6.UpdateTestDesc(string.Format("{0} failed to respond with SPR RDO at AMS index {1}.", OriginType.Tester.DeclaredName(), amsSeqEPRModeSuccess.AmsIndex));
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9);
                    }
                }
                else
                {
                    // A missing AMS fails check 4, not check 6, and checks 6 to 9 become cantDo.
                    objTestCase_Check4.UpdateTestResult(TestResult.pdFail);
                    objTestCase_Check4.UpdateTestDesc("Tester failed to sends EPR_SourceCaps message with no EPR PDO's");
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check6, objTestCase_Check7, objTestCase_Check8, objTestCase_Check9);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds and returns the AMS containing EPR_Mode(Exit) and its associated EPR_Exit message
        /// </summary>
        /// <param name="iStAMS"> Current AMS Start index</param>
        /// <param name="iSpAMS">Stop AMS Start index</param>
        /// <returns>AMS containing EPR_Mode(Exit) associated message</returns>
        private AtomicMessageSequence ValidateEPRModeExitMessage(int iStAMS, int iSpAMS)
        {
            AtomicMessageSequence amsSeqEPRSnk = null;
            try
            {
                // The first search uses the default lookup and, on a match, validates the exit
                // message as sent by the DUT.
                var localObj = new GetDesiredAMS_Param(iStAMS, iSpAMS);
                localObj.amsName = AMSName.EPREPRModeExitSeq;
                amsSeqEPRSnk = m_ObjPD2Helper.GetDesiredAMS(localObj);
                // Check 8 is graded from the first matching sequence; the second lookup runs only
                // when the first returns null.
                if (amsSeqEPRSnk != null)
                {
                    ValidateEPRExitMsg(amsSeqEPRSnk, false);
                }
                else
                {
                    //Exit Sequence is missing first time, check if SNK has send Exit then perform similar validation as that of test 9
                    var localObj1 = new GetDesiredAMS_Param(iStAMS, iSpAMS);
                    localObj1.amsName = AMSName.EPREPRModeExitSeq;
                    //Check if TSTR initiated SNK Exit Sequence
                    amsSeqEPRSnk = m_ObjPD2Helper.GetDesiredAMS(localObj1, true);
                    if (amsSeqEPRSnk != null)
                    {
                        ValidateEPRExitMsg(amsSeqEPRSnk, true);
                    }
                    else
                    {
                        // Only when both lookups return null does check 8 fail; the method then
                        // returns null, which makes the callers mark the dependent checks cantDo.
                        objTestCase_Check8.UpdateTestResult(TestResult.pdFail);
                        objTestCase_Check8.UpdateTestDesc(string.Format("{0} did not initiated {1}({2}) message",
                            OriginType.Tester.DeclaredName(), MsgType.ExtMsg.DeclaredName(), MsgTypeSec.EPR_Mode_Exit.DeclaredName()));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The caller uses the returned AMS index as the starting point of the SPR
            // source-capability search.
            return amsSeqEPRSnk;
        }

        /// <summary>
        /// Check to see SourceCap message received after EPR Negotiaion(if finished)/EPR_Mode(Exit)
        /// If received then iterate through all its PDOs, if atleast one SPR PDO contains a value greater than 5V or
        /// PDOs with value DC_BUS then DUT VIF_ETR_capability bit is suppose to set to 'Yes'
        /// </summary>
        /// <param name="iSpAMS">Stop index of EPR_Mode_Success sequence</param>
        /// <param name="EPR_Exit">Contains EPR_Mode(Exit) message</param>
        private void ValidateSourceCap(int iSpAMS, AtomicMessageSequence EPR_Exit)
        {
            try
            {
                // The search starts at the exit sequence's AMS index, so the SPR capability
                // sequence must come at or after the exit.
                GetDesiredAMS_Param localObj = new GetDesiredAMS_Param(EPR_Exit.AmsIndex, iSpAMS);  //Class to hold the input parameters
                localObj.amsName = AMSName.SrcCap_Spr_AMS;
                // Passes true to the lookup, like the tester-initiated retry in the exit search.
                AtomicMessageSequence SnkSPRCap = m_ObjPD2Helper.GetDesiredAMS(localObj, true);
                // The returned sequence must be an SrcCap_Spr_AMS and tester-initiated; anything
                // else fails checks 7 and 9.
                if (SnkSPRCap != null && SnkSPRCap.m_AMSName == AMSName.SrcCap_Spr_AMS && SnkSPRCap.BIsTesterInit == true)
                {
                    // The voltage values of the SPR sequence are checked against check 7 before
                    // the message checks.
                    m_ObjPD2Helper.CheckVoltageValueForAMS(SnkSPRCap, objTestCase_Check7);
                    // Element 1 holds the DUT's answer to the tester's SPR capabilities; a
                    // negative index means it was not captured.
                    int msgInd = SnkSPRCap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                    // A missing answer sets checks 7 and 9 to pdIgnore, and only check 7 gets a
                    // description.
                    if (msgInd < 0)
                    {
                        objTestCase_Check7.UpdateTestResult(TestResult.pdIgnore);
                        objTestCase_Check7.UpdateTestDesc(string.Format("{0} failed to sends {1} message at AMS index {2}",
                            OriginType.DUT.DeclaredName(), MsgType.Request.DeclaredName(), SnkSPRCap.AmsIndex));
                        objTestCase_Check9.UpdateTestResult(TestResult.pdIgnore);
                    }
                    else
                    {
                        PDMessage sourceCapSpr = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd];
                        // Check 7 passes and is linked to the captured packet; check 9 is then
                        // graded by the CP10 helper from the same sequence.
                        objTestCase_Check7.UpdateTestResult(TestResult.pdPass);
                        objTestCase_Check7.UpdateTestDesc(string.Format("{0} sends {1} message at protocol index {2}", OriginType.DUT.DeclaredName(), sourceCapSpr.msgType.DeclaredName(), sourceCapSpr.ActualGlobalIndex));
                        objTestCase_Check7.MapPacketDetails(sourceCapSpr, objTestCase_Check7);

                        // Check 9 is graded over the SPR sequence, with the caller's stop bound
                        // passed to the CP10 helper.
                        objEPRSnkHelper.CP10(iSpAMS, objTestCase_Check9, SnkSPRCap);

                    }
                }
                else
                {
                    // Check 9 fails with no description of its own; the reason is written on check
                    // 7 only.
                    objTestCase_Check9.UpdateTestResult(TestResult.pdFail);
                    objTestCase_Check7.UpdateTestResult(TestResult.pdFail);
                    objTestCase_Check7.UpdateTestDesc("Tester failed to sends SourceCap message and failed to establish the SPR contract negotiation sequence");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This funciton validates for the sent or received Get_EPR_SrcCap response message and compares with the VIF EPRSnkcap bit
        /// </summary>
        /// <param name="objCurrentIterationData">Details of the current iteration</param>
        private void ValidateEPRGetSourceCapMsg(CurrentIterationDetails objCurrentIterationData)
        {

            try
            {
                // A null VIF value falls back to Unknown, so both statuses stay non-null after
                // these lines.
                isEPRSupportedSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.ENUMPD_PDO_ParamName_EPRSupportedAsSrc) ?? Status.Unknown;
                isEPRSupportedSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.ENUMPD_PDO_ParamName_EPRModeCap) ?? Status.Unknown;
                // The sink PDO dictionary feeds hasEPRSnkPdo, which decides whether the chunked
                // response handling below applies.
                Dictionary<int, VIFComplexType> snkPdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SinkPDOs;
                // Any stops at the first matching PDO; an empty dictionary gives false.
                bool hasEPRSnkPdo = snkPdos.Values.Any(Val =>
                {
                    VIFElementClass vifElement = Val.GetVifElement(USB_PD_Module_C2_Enums.ENUMPDO_CTS_VIF_Cap_Snk);
                    // A PDO counts only when its ENUMPDO_CTS_VIF_Cap_Snk element exists and
                    // decodes above 21; for example, 21 or a missing element does not count.
                    return vifElement != null ? vifElement.DecodedVal > 21 : false;
                });

                int Ch11AmsIndex01 = 0;
                int Ch11MsgIndex01 = 0;
                int checkId = 11;
                // Check ID 11 selects the Get_Sink_Cap AMS for this mode; a null result fails
                // check 11 outright.
                AtomicMessageSequence amsSeqGetSrcCap10 = m_ObjPD2Helper.FindAMSForCheckID(objTestCase_Check11, checkId, objCurrentIterationData, out Ch11AmsIndex01, out Ch11MsgIndex01, AMSName.EPRSnkEPRGetSnkCap);
                if (amsSeqGetSrcCap10 != null)
                {
                    // Element 0 must be the tester's Extended_Control message of subtype
                    // Get_Sink_Cap_Extended.
                    ValidateMsgSeq localMsgSeq = new ValidateMsgSeq(MsgType.Extended_Control, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Get_Sink_Cap_Extended);
                    int ele = 0;
                    PDMessage tstrGetSnkCapMsg;
                    // When element 0 is missing or wrong, this method records nothing more on
                    // check 11 after the element check.
                    Boolean bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqGetSrcCap10, ele, objTestCase_Check11, localMsgSeq, out tstrGetSnkCapMsg);
                    if (bStatus)
                    {
                        // A sequence with a single element means that no response was captured,
                        // and check 11 is set to pdIgnore.
                        if (amsSeqGetSrcCap10.ExpAMS.AmsElement.Count > 1)
                        {
                            int TstrGetSnkCapMsgInd = amsSeqGetSrcCap10.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            // Only positive indexes are used; zero or below is treated as a
                            // missing response and gives pdIgnore.
                            if (TstrGetSnkCapMsgInd > 0)
                            {
                                PDMessage eprGetsnkcapResp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[TstrGetSnkCapMsgInd];
                                // A sink VIF status other than Supported hands the response to the
                                // helper together with both VIF statuses.
                                if (isEPRSupportedSnk == Status.Supported)
                                {
                                    // With a Supported status, a response of any other type still
                                    // passes check 11, through the else branch below.
                                    if (eprGetsnkcapResp.msgType == MsgType.EPR_Sink_Capabilities)
                                    {
                                        //This is to  ignore the cunk reqest in ch11ms ID#11
                                        //This is avoid if cunk rrequest sent for Snk_Cap_Msg incase of test 05 

                                        Boolean iteratets05 = false;
                                        // The check-case condition always applies the chunk
                                        // handling; the other condition applies it only after the
                                        // VDM test below.
                                        if (currentTestCondition == PDM_TestConditions.PPSv3checkCaseEPR_Snk)
                                        {
                                            iteratets05 = true;
                                        }
                                        else
                                        {
                                            // Finds the last Vendor_Defined message before the
                                            // response, so the search below covers only the
                                            // messages between that message and the response.
                                            var MsgDetIteration = objCurrentIterationData.msgList.FindLast(x => (x.msgTypeSec == MsgTypeSec.Vendor_Defined && (x.ActualGlobalIndex < eprGetsnkcapResp.ActualGlobalIndex)));
                                            // Takes the first DUT Request in that gap; for
                                            // example, with a VDM at 30, a response at 45 and DUT
                                            // Requests at 35 and 40, the one at 35 is used.
                                            var Svdmrequest = (MsgDetIteration == null) ? null : objCurrentIterationData.msgList.Find(x => (!x.IsTesterMsg && x.msgType == MsgType.Request && x.ActualGlobalIndex < eprGetsnkcapResp.ActualGlobalIndex && x.ActualGlobalIndex > MsgDetIteration.ActualGlobalIndex));
                                            // A null request or a request without PDOs leaves the
                                            // element null, and the handling stays off.
                                            PDOElement VDMCmdElement = Svdmrequest?.PdoList[0].GetPDOElement(PDOEnum.ENUMVDM_CMD);
                                            // Only a VDM command value of 0 turns the chunk
                                            // handling on.
                                            if (VDMCmdElement != null && VDMCmdElement.ParamValue == 0)
                                            {
                                                iteratets05 = true;
                                            }
                                        }

                                        // When either flag is false, the response read above is
                                        // kept unchanged and check 11 passes on its type.
                                        if (hasEPRSnkPdo && iteratets05)
                                        {
                                            //If EPR_Get_Snk_Cap response is chunked then move to the appropriate Chunk Message.
                                            int lstAMSEleInd = amsSeqGetSrcCap10.ExpAMS.AmsElement[1].ChunkDetails.Count;
                                            // Several chunk entries mean that the response is
                                            // taken from the last chunk's message in this mode's
                                            // message list.
                                            if (lstAMSEleInd > 1)
                                            {
                                                // The last chunk's obtained index points into the
                                                // iteration's message list, not into the port-wide
                                                // TotalmsgList.
                                                ChunkDetails lstChunkDet = amsSeqGetSrcCap10.ExpAMS.AmsElement[1].ChunkDetails.Last<ChunkDetails>();
                                                eprGetsnkcapResp = objCurrentIterationData.msgList[lstChunkDet.ObtPDMsgIndex];
                                            }
                                            else
                                            {
                                                // Exactly one chunk entry gives pdIgnore, and no
                                                // entry at all gives pdFail, because the tester's
                                                // chunk request is missing.
                                                if (lstAMSEleInd == 1)
                                                {
                                                    objTestCase_Check11.UpdateTestResult(TestResult.pdIgnore);
                                                    objTestCase_Check11.UpdateTestDesc(string.Format("{0} failed to respond with {1}", OriginType.DUT.DeclaredName(), MsgType.EPR_Sink_Capabilities.DeclaredName()));
                                                }
                                                else
                                                {
                                                    objTestCase_Check11.UpdateTestResult(TestResult.pdFail);
                                                    objTestCase_Check11.UpdateTestDesc(string.Format("{0} {1} Chunk request is missing", OriginType.Tester.DeclaredName(), MsgType.EPR_Sink_Capabilities.DeclaredName()));
                                                }
                                                // Clearing the response skips the pass below, so the
                                                // ignore or fail result just set stays in place.
                                                eprGetsnkcapResp = null;

                                            }
                                        }

                                        // The last chunk's message must itself be
                                        // EPR_Sink_Capabilities; otherwise check 11 keeps whatever
                                        // result it already had.
                                        if (eprGetsnkcapResp != null)
                                        {
                                            if (eprGetsnkcapResp.msgType == MsgType.EPR_Sink_Capabilities)
                                            {
                                                // Check 11: Get_EPR_SinkCap message check
                                                objTestCase_Check11.UpdateTestResult(TestResult.pdPass);
                                                objTestCase_Check11.UpdateTestDesc(string.Format("{0} responded with {1}.{2} is {3} and VIF field {4} is {5}",
                                                OriginType.DUT.DeclaredName(), eprGetsnkcapResp.msgType.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), USB_PD_Module_C2_Enums.ENUMPD_PDO_ParamName_EPRModeCap.DeclaredName(), isEPRSupportedSnk?.DeclaredName()));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Check 11: Get_EPR_SinkCap message check
                                        objTestCase_Check11.UpdateTestResult(TestResult.pdPass);
                                        // Reached for a response of any other type while the VIF
                                        // status is Supported; the type actually received is
                                        // printed in the description.
                                        objTestCase_Check11.UpdateTestDesc(string.Format("{0} responded with {1}.{2} is {3} and VIF field {4} is {5}",
                                        OriginType.DUT.DeclaredName(), eprGetsnkcapResp.msgType.DeclaredName(), OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), USB_PD_Module_C2_Enums.ENUMPD_PDO_ParamName_EPRModeCap.DeclaredName(), isEPRSupportedSnk?.DeclaredName()));
                                    }
                                }
                                else
                                {
                                    // For Unsupported or Unknown sink status, the helper grades
                                    // the response from both VIF statuses.
                                    objEPRSnkHelper.ValidateEPRGetSnkCapResponse(objTestCase_Check11, isEPRSupportedSrc, isEPRSupportedSnk, eprGetsnkcapResp);
                                }
                            }
                            else
                            {
                                // The Get_EPR_SrcCap sequence name is printed in the description,
                                // although the sequence searched was EPRSnkEPRGetSnkCap.
                                objTestCase_Check11.UpdateTestResult(TestResult.pdIgnore);
                                objTestCase_Check11.UpdateTestDesc(string.Format("Check the {0} response missing", AMSName.EPRSnkEPRGetSrcCap.DeclaredName()));
                            }
                        }
                        else
                        {
                            // Same outcome as a non-positive response index: check 11 is set to
                            // pdIgnore.
                            objTestCase_Check11.UpdateTestResult(TestResult.pdIgnore);
                            objTestCase_Check11.UpdateTestDesc(string.Format("Check the {0} response missing", AMSName.EPRSnkEPRGetSrcCap.DeclaredName()));
                        }

                    }
                }
                else
                {
                    // Check 11: Get_EPR_SinkCap message check
                    objTestCase_Check11.UpdateTestResult(TestResult.pdFail);
                    // A missing AMS is pdFail, unlike the ignore results given when only the
                    // response is missing.
                    objTestCase_Check11.UpdateTestDesc(string.Format("Check the {0} AMS and confirm the failure", AMSName.EPRSnkEPRGetSrcCap.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Initialize assertion test results
        /// </summary>
        private void InitializeAssertions()
        {

            try
            {
                // Each result takes a display name and its spec check ID; the IDs run from #2 to
                // #12 in the same order as the fields.
                objTestCase_Check2 = new PDTestResult("EPR Mode Enter check", "TEST.PD.EPR.SNK3.1#2");
                objTestCase_Check3 = new PDTestResult("Discover ID SOP1 check", "TEST.PD.EPR.SNK3.1#3");
                objTestCase_Check4 = new PDTestResult("tSinkEPRKeepAlive.max check", "TEST.PD.EPR.SNK3.1#4");
                objTestCase_Check5 = new PDTestResult("EPR Keep_Alive message check", "TEST.PD.EPR.SNK3.1#5");
                objTestCase_Check6 = new PDTestResult("EPR_Request message check", "TEST.PD.EPR.SNK3.1#6");
                objTestCase_Check7 = new PDTestResult("SourceCap message check", "TEST.PD.EPR.SNK3.1#7");
                objTestCase_Check8 = new PDTestResult("EPR contract negotiation check", "TEST.PD.EPR.SNK3.1#8");
                objTestCase_Check9 = new PDTestResult("SPR contract negotiation", "TEST.PD.EPR.SNK3.1#9");
                objTestCase_Check10 = new PDTestResult("EPR_Source_Capabilities Message check", "TEST.PD.EPR.SNK3.1#10");
                objTestCase_Check11 = new PDTestResult("Get_EPR_SinkCap Message check", "TEST.PD.EPR.SNK3.1#11");
                objTestCase_Check12 = new PDTestResult("tSinkEPRKeepAlive time check", "TEST.PD.EPR.SNK3.1#12");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Add certain message to Ignore list to avoid common value over checking.
        /// </summary>
        /// <param name="totalAMSList_PortA">Collection of AMS formed by the MsgFormer file</param>
        /// <param name="msgList">List of Message sent and received</param>
        private void AddIntoIgnoreList(List<AtomicMessageSequence> totalAMSList_PortA, List<PDMessage> msgList)
        {
            try
            {
                // A −1 index together with true applies the VDM-type ignore to the whole capture
                // rather than to one message.
                var ignoreVendorMsg = new ComValIgnMod(-1, true, CommonValTypeEn.CommonVal_SOPVDMTYPE, false, null, false);
                m_ObjPD2Helper.IgnoreList.Add(ignoreVendorMsg);
                // Getting the sequence where a 'Detach' message is issued
                var IgnAMSList = totalAMSList_PortA.FindAll(x => (x.m_AMSName == AMSName.EPREPR_Snk_Cap || x.m_AMSName == AMSName.EPRSrcSnkEPRRqSrcCap));
                // FindAll returns a list in every case, so the loop runs zero times when no such
                // sequence exists.
                if (IgnAMSList != null)
                {
                    for (int j = 0; j < IgnAMSList.Count; ++j)
                    {
                        // Only sequences with at least two elements are considered, so a lone
                        // capability message never creates ignore entries.
                        if (IgnAMSList[j].ExpAMS.AmsElement.Count > 1)
                        {
                            // Finds the first Detach whose global index is greater than the
                            // sequence's first obtained index.
                            PDMessage detachMsg = msgList.Find(x => (x.msgType == MsgType.Detach && x.ActualGlobalIndex > IgnAMSList[j].ExpAMS.AmsElement[0].ObtainedPDMsgIndex));
                            PDMessage srcCapMsg = null;
                            if (detachMsg != null)
                            {
                                // Takes the first Source_Capabilities message between the
                                // sequence's first element and the Detach, both ends included; for
                                // example, with the first element at 40 and a Detach at 55, a
                                // message at 48 qualifies.
                                srcCapMsg = msgList.Find(x => (x.msgType == MsgType.Source_Capabilities && x.ActualGlobalIndex >= IgnAMSList[j].ExpAMS.AmsElement[0].ObtainedPDMsgIndex
                                    && x.ActualGlobalIndex <= detachMsg.ActualGlobalIndex));
                            }
                            // Without a Detach or a Source_Capabilities message in that span, no
                            // ignore entry is added for this sequence.
                            if (srcCapMsg != null && srcCapMsg.msgType == MsgType.Source_Capabilities)
                            {
                                // The port-role ignore uses index −1 and the sequence name, so it
                                // covers that whole AMS.
                                var ignMessage = new ComValIgnMod(-1, true, CommonValTypeEn.CommonValPortRoleEn, false, null, false, IgnAMSList[j].m_AMSName);
                                m_ObjPD2Helper.IgnoreList.Add(ignMessage);

                                // The power-role ignore is tied to the Source_Capabilities
                                // message's own global index.
                                var ignoreList = new ComValIgnMod(srcCapMsg.ActualGlobalIndex, false,
                                    CommonValTypeEn.CommonValPortRolePowerRoleEn, false, null, false, IgnAMSList[j].m_AMSName);
                                m_ObjPD2Helper.IgnoreList.Add(ignoreList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates for the presence of EPR_Source_Capab, EPR_Request messages. Following message will be Sink Keep Alive Message
        /// </summary>
        private void ValidateWaitSequence()
        {
            try
            {
                // When check 2 was ignored or force-failed, checks 10 to 12 become cantDo and
                // nothing is searched.
                if (objTestCase_Check2.TestResult == TestResult.pdIgnore || objTestCase_Check2.TestResult == TestResult.pdForceFail)
                {
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.cantDo, objTestCase_Check10, objTestCase_Check11, objTestCase_Check12);
                }
                else
                {
                    AtomicMessageSequence amsSeqEPRSrcCap = null;
                    PDMessage waitMsg = null;
                    // Returns the Accept that closes the resent EPR source-capability exchange, or
                    // null; the AMS itself comes back through the ref parameter.
                    waitMsg = Validate_Resent_EprSourceCap_As10(ref amsSeqEPRSrcCap);
                    // May move waitMsg forward to the Accept of a later DUT-initiated request, so
                    // the keep-alive search starts after the last such exchange.
                    ValidateEPRRequest_As11(ref waitMsg);
                    // Must run last, because it uses the waitMsg left by the two calls above.
                    ValidatedSinkEPRKeepAlive_As12(amsSeqEPRSrcCap, waitMsg);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Finds the check-10 EPR source-capability AMS and verifies its first three elements: the
        /// tester's EPR_Source_Capabilities, the DUT's EPR_Request and the tester's Accept. It
        /// returns the Accept, or null when any element fails, and stores the AMS in the ref
        /// parameter even when the AMS is not tester-initiated.
        /// </summary>
        private PDMessage Validate_Resent_EprSourceCap_As10(ref AtomicMessageSequence amsSeqEprSourceCap)
        {
            Boolean bStatus = false;
            int ele = 0;
            ValidateMsgSeq localMsgSeq = null;
            PDMessage nextMsgAfterEprSrcCap = null;
            try
            {
                // Check ID 10 selects the AMS; a lookup failure is recorded against check 10.
                int ckId = 10;
                int iAMSStrt, iIterationEnd;
                amsSeqEprSourceCap = m_ObjPD2Helper.FindAMSForCheckID(objTestCase_Check10, ckId, objCurrentIterationDetail, out iAMSStrt, out iIterationEnd, AMSName.EPREPR_Snk_Cap);

                // Only tester-initiated sequences are validated; for others the method returns
                // null, and checks 11 and 12 then take their no-message paths.
                if (amsSeqEprSourceCap != null && amsSeqEprSourceCap.BIsTesterInit == true)
                {
                    // Maximum-voltage comparisons are ignored for this AMS index and scoped to the
                    // EPRSnkEPRGetSnkCap name.
                    ComValIgnMod ignObj = new ComValIgnMod(amsSeqEprSourceCap.AmsIndex, true, CommonValTypeEn.CommonVal_MAX_VOLTAGE_VAL, false, null, false, AMSName.EPRSnkEPRGetSnkCap);
                    m_ObjPD2Helper.IgnoreList.Add(ignObj);

                    // Element 0 must be sent by the tester, with the bit field and the remaining
                    // value at zero.
                    localMsgSeq = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, is_TesterInit: true, bits_2to0: 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                    PDMessage eprSrcCapMsg;
                    // Each of the three element checks records its outcome on check 10, and a
                    // failure stops the chain at that element.
                    bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqEprSourceCap, ele, objTestCase_Check10, localMsgSeq, out eprSrcCapMsg);
                    if (bStatus)
                    {
                        //checking whether a response message exist and not an errored one
                        ele = 1;
                        // Element 1 must come from the DUT, which is why is_TesterInit is false
                        // here.
                        localMsgSeq = new ValidateMsgSeq(MsgType.EPR_Request, is_TesterInit: false, bits_2to0: 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                        PDMessage eprReqMsg;
                        bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqEprSourceCap, ele, objTestCase_Check10, localMsgSeq, out eprReqMsg);
                        if (bStatus)
                        {
                            objTestCase_Check10.UpdateTestResult((bStatus) ? TestResult.pdPass : TestResult.pdIgnore);
                            // Element 2 is the tester's Accept; it becomes the point after which
                            // further requests and the keep-alive are searched.
                            localMsgSeq = new ValidateMsgSeq(MsgType.Accept, is_TesterInit: true, bits_2to0: 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                            ele = 2;
                            bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqEprSourceCap, ele, objTestCase_Check10, localMsgSeq, out nextMsgAfterEprSrcCap);
                            if (bStatus)
                            {
                                // The extended message ID is ignored at the Accept's index, and
                                // check 11 passes once the Accept is found.
                                ComValIgnMod EPR_KeepAliveMsg = new ComValIgnMod(nextMsgAfterEprSrcCap.ActualGlobalIndex, false, CommonValTypeEn.CommonVal_MessageID_Ext, default(SkipCondition));
                                m_ObjPD2Helper.IgnoreList.Add(EPR_KeepAliveMsg);
                                objTestCase_Check11.UpdateTestResult(bStatus ? TestResult.pdPass : TestResult.pdFail);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return nextMsgAfterEprSrcCap;
        }
        /// <summary>
        /// Looks for a DUT-initiated EPRSrcSnkEPRRqSrcCap AMS after waitMsg; when its element 1 is
        /// the tester's Accept, waitMsg is moved to that Accept and check 11 passes. A null waitMsg
        /// or no such AMS also passes check 11, with a description saying that no additional
        /// request was found.
        /// </summary>
        private void ValidateEPRRequest_As11(ref PDMessage waitMsg)
        {
            try
            {
                // The next AMS of that name is found by global index, starting at waitMsg's index.
                AtomicMessageSequence amsSeqEprReq = (waitMsg != null) ? LibExtension.GetNextAvailableAms(objCurrentIterationDetail.amsList, AMSName.EPRSrcSnkEPRRqSrcCap, waitMsg.ActualGlobalIndex) : null;
                // The name is checked again and the sequence must not be tester-initiated; a
                // tester-initiated match takes the pass-with-description branch.
                if (amsSeqEprReq != null && amsSeqEprReq.m_AMSName == AMSName.EPRSrcSnkEPRRqSrcCap && amsSeqEprReq.BIsTesterInit == false)
                {
                    // Element 1 must be the tester's Accept; element 0 is not verified here.
                    ValidateMsgSeq localMsgSeq = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                    int ele = 1;
                    PDMessage acceptMsg;
                    Boolean bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeqEprReq, ele, objTestCase_Check11, localMsgSeq, out acceptMsg);
                    if (bStatus)
                    {
                        ComValIgnMod EPR_KeepAliveMsg = new ComValIgnMod(acceptMsg.ActualGlobalIndex, false, CommonValTypeEn.CommonVal_MessageID_Ext, default(SkipCondition));
                        m_ObjPD2Helper.IgnoreList.Add(EPR_KeepAliveMsg);
                        // Moves the caller's wait point, so the keep-alive check measures from
                        // this Accept instead of the earlier one.
                        waitMsg = acceptMsg;
                        objTestCase_Check11.UpdateTestResult(bStatus ? TestResult.pdPass : TestResult.pdFail);
                    }
                }
                else
                {
                    // Reached also when waitMsg is null, so a missing Accept in the resent
                    // exchange still gives check 11 a pass here.
                    objTestCase_Check11.UpdateTestResult(TestResult.pdPass);
                    objTestCase_Check11.UpdateTestDesc(string.Format("No additional EPR_Request is present from {0} end", OriginType.DUT.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to check for the Sink keep alive message being received or sent within 500ms, this function also contains checks to check against
        /// retried Msg, Next_Msg_AMS containing EPR_Mode(Exit), Msgs with No Response and AMS containing only ControlMessages
        /// </summary>
        /// <param name="amsSeqEprSourceCap">AMS containing the resent EPR_Source_Capabilities message</param>
        /// <param name="waitMsg">Message after which the Sink keep alive message is expected</param>
        private void ValidatedSinkEPRKeepAlive_As12(AtomicMessageSequence amsSeqEprSourceCap, PDMessage waitMsg)
        {
            AtomicMessageSequence amsSeqEPRSnkKeepAlive = null;
            try
            {
                // The search starts one past waitMsg's global index, so the Accept itself is never
                // picked as the next message.
                PDMessage nextPDAfterEprReq = (waitMsg != null) ? LibExtension.GetNextPDMessage(objCurrentIterationDetail.msgList, waitMsg.ActualGlobalIndex + 1) : null;
                // The next message must come from the DUT; a tester message or a null waitMsg sets
                // check 12 to pdIgnore.
                if (nextPDAfterEprReq != null && nextPDAfterEprReq.IsTesterMsg == false)
                {
                    amsSeqEPRSnkKeepAlive = LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, nextPDAfterEprReq.ActualGlobalIndex);

                    // When that message is a data or control message, the power-role comparisons
                    // at its index are ignored for both message types, scoped to
                    // EPRSnkEPRGetSnkCap.
                    if (nextPDAfterEprReq.msgType == MsgType.DataMessage || nextPDAfterEprReq.msgType == MsgType.ControlMessage)
                    {
                        //Check to see if Data or Control message is a part of the AMS containing EPR_KeepAlive message
                        //Control message is a GoodCRC message
                        ComValIgnMod localObj = new ComValIgnMod(nextPDAfterEprReq.ActualGlobalIndex, true, CommonValTypeEn.CommonValPortRolePowerRoleEn, false, null, false, AMSName.EPRSnkEPRGetSnkCap, MsgType.DataMessage);
                        // Two entries are added because each ignore entry is tied to one message
                        // type.
                        m_ObjPD2Helper.IgnoreList.Add(localObj);
                        ComValIgnMod localObj1 = new ComValIgnMod(nextPDAfterEprReq.ActualGlobalIndex, true, CommonValTypeEn.CommonValPortRolePowerRoleEn, false, null, false, AMSName.EPRSnkEPRGetSnkCap, MsgType.ControlMessage);
                        m_ObjPD2Helper.IgnoreList.Add(localObj1);
                    }
                    //Function to check for tMsgRP message being received within 500ms of sending Sink keep alive message and vice versa
                    m_ObjPD2Helper.TimeDiffCheck_EPR_KeepAlive(objTestCase_Check12, nextPDAfterEprReq, objCurrentIterationDetail.msgList);
                }
                else
                {
                    // The description quotes the tSinkEPRKeepAlive maximum from the spec limits.
                    objTestCase_Check12.UpdateTestResult(TestResult.pdIgnore);
                    objTestCase_Check12.UpdateTestDesc(string.Format(
                        "no message is present from {0} end within {1}sec.", OriginType.DUT.DeclaredName(), PDSpecLimits.tSinkEPRKeepAlive_max));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// AMS containing EPR Mode(Exit)
        /// </summary>
        /// <param name="eprExitAMS">AMS containing EPR Mode(Exit) and associated EPR_Exit message</param>
        private void ValidateEPRExitMsg(AtomicMessageSequence eprExitAMS, Boolean isTesterInit)
        {
            try
            {
                // The expected origin follows isTesterInit, so the same validation serves both the
                // DUT-sent and the tester-sent exit.
                ValidateMsgSeq localMsgEle = new ValidateMsgSeq(MsgType.ExtMsg, is_TesterInit: isTesterInit, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Mode_Exit);
                int stEleInd = 0;
                PDMessage eprExitMsg;
                // Element 0 of the exit AMS must be an extended EPR_Mode_Exit message; when it is
                // absent, the field checks below are skipped.
                Boolean bStatus = m_ObjPD2Helper.IsAMSElementPresentCheck(eprExitAMS, stEleInd, objTestCase_Check8, localMsgEle, out eprExitMsg);
                if (bStatus)
                {
                    // Both the action field (expected 5) and the data field (expected 0) are
                    // checked on check 8, with the origin flag passed to each check.
                    m_ObjPD2Helper.CheckPDOElement(objTestCase_Check8, PDOEnum.ENUMPD_EPRModeAction, 5,
                        eprExitMsg, 0, isTesterInit, string.Format("Action field set to 5 at protocol index {0}", eprExitMsg.ActualGlobalIndex));
                    m_ObjPD2Helper.CheckPDOElement(objTestCase_Check8, PDOEnum.ENUMPD_EPRModeData, 0, eprExitMsg,
                        0, isTesterInit, string.Format("Data field set to 0 at protocol index {0}", eprExitMsg.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
    #endregion Private_Method

}
