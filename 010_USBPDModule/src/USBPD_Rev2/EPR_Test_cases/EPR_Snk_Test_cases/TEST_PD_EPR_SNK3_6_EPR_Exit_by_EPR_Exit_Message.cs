/*
 * Runs one EPR sink test over a captured USB PD trace. PreConfigure goes ahead only when the VIF
 * reports EPR support. Configure asks the operator to confirm the listed voltage transitions, then
 * builds the after-PDC message group and the test-init command. Validate walks each supported PD
 * mode's slice of the Port A message list and atomic message sequence (AMS) list, and checks in
 * order the EPR mode request, EPR mode entry, the EPR_Source_Capabilities contract, KeepAlive
 * timing and the Hard Reset. A check whose predecessor did not succeed is marked Warning instead
 * of being run. Only the first PD mode's results are nested under the single test condition result
 * that Validate returns.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    class TEST_PD_EPR_SNK3_6_EPR_Exit_by_EPR_Exit_Message : USBPD_2_TestCase
    {
        /// <summary>
        /// Defaults to Revision_3_1; the property keeps a public setter, so other code can still
        /// change it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; } = SupportedPDMode.Revision_3_1;

        public TEST_PD_EPR_SNK3_6_EPR_Exit_by_EPR_Exit_Message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Reads the host's firmware-implementation flag once, when the test case is
            // constructed.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool PreConfigure()
        {
            bool blnRetVal = false;
            try
            {
                // The VIF check runs first; when it reports no EPR support or throws,
                // base.PreConfigure is never called and false is returned.
                bool blnIsEPR_FRS_Supported = this.m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
                if (blnIsEPR_FRS_Supported)
                {
                    blnRetVal = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnRetVal;
        }

        public override bool Configure()
        {
            bool blnRetVal = false;
            try
            {
                // Lists the possible voltage transitions, which the message box then shows to the
                // operator.
                string voltageTransitionStr = objEPRSnkHelper.PossibleVoltageTransitions(true, false);
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, voltageTransitionStr))
                {

                    // Set before the groups are built, so Configure returns true once the operator
                    // confirms, whatever ConstructAfterPDCMessageGroup or base.Configure return.
                    blnRetVal = true;

                    // Configure and Epr_SourceCapCheck both set INHIBIT_SWTOE; Epr_SourceCapCheck
                    // sets it again when the EPR_Source_Capabilities AMS is incomplete.
                    this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.INHIBIT_SWTOE;

                    // The reset flag stays true only while the after-PDC group and the base
                    // configuration are built; the finally block clears it, even when either of
                    // them throws.
                    this.m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // One test condition; Validate likewise grades only PD mode index 0 and flags
                    // any further mode as an invalid test condition.
                    this.m_ObjPD2Helper.TestConditionCount = 1;
                    // Runs before base.Configure, while the consolidated-list reset flag is still
                    // set.
                    ConstructAfterPDCMessageGroup();
                    base.Configure();


                }
                else
                {
                    // Answering No leaves the test Incomplete, and Configure returns false without
                    // building any message group.
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            finally
            {
                this.m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return blnRetVal;
        }


        /// <summary>
        /// Adds one SOP firmware message to the after-PDC group that carries the PD controller's
        /// data buffer, then queues the physical test-init command; an exception is logged and
        /// skips the remaining steps.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool blnRetVal = false;
            try
            {
                // Tester communication is switched off before the PDM mode is set and the buffer
                // is read.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgCfg objFWConfig_Pd = new FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_TYPE_SOP, true);
                // The EPR flag comes from this test case's enum and is handed to SetPDMMode
                // together with PDM mode on.
                bool blnIsEPRTestCase = ModuleHelper.EnableEPRTestFlag(this.ObjTestCaseDetails.TestCaseEnum);
                this.m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, blnIsEPRTestCase);
                // The buffer is read after SetPDMMode, so the payload carries whatever that call
                // left in it.
                objFWConfig_Pd.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFWConfig_Pd.TxTimer = 50;
                objFWConfig_Pd.RxExpTimer = 50;
                //After PDC group will have only one controller command interacting with EVE
                this.m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(objFWConfig_Pd);
                // The id derived from base value 28 and this test's enum goes into the test-init
                // command together with the captive-cable setting.
                int testId = this.m_ObjPD2Helper.SetTestId(28, ObjTestCaseDetails.TestCaseEnum);
                this.m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testId, m_ObjPD2Helper.IscaptiveCable.Value);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnRetVal;
        }

        public override PDTestResult Validate()
        {

            // A new result object is built on every call; base.Validate runs outside the try
            // block, so its exceptions reach the caller instead of being logged here.
            PDTestResult objPDRetTestResult = new PDTestResult(nameof(TEST_PD_EPR_SNK3_6_EPR_Exit_by_EPR_Exit_Message));
            m_ObjPD2Helper.Updatechunkdetails(false, true);
            base.Validate();
            try
            {
                // Alert messages go on the helper's ignore list before any check reads the trace.
                ComValIgnMod objIgnAlt = new ComValIgnMod(-1, true, CommonValTypeEn.AlertMessage);
                m_ObjPD2Helper.IgnoreList.Add(objIgnAlt);
                //EPR KeepAlive validation and HardReset ValidtionTc

                PDTestResult objTestCase_Check1 = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.EPRSNK3_6));
                // Check2 to Check6 are created afresh for every PD mode, and only the instances
                // from mode index 0 are attached to Check1.
                PDTestResult objTestCase_Check2 = null, objTestCase_Check3 = null, objTestCase_Check4 = null, objTestCase_Check5 = null, objTestCase_Check6 = null;

                List<AtomicMessageSequence> usbPd_AtomicMsgSeq_LstPortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Modes are visited in the dictionary's enumeration order; the loop position, not
                // the key, is what the index helpers receive.
                List<KeyValuePair<int, PDModeDetails>> listPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                List<PDMessage> currentPDMsgList = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The total captured message count is passed to EPR_Mode_Enter as an upper bound.
                int iTotalMsgCount = currentPDMsgList.Count();
                int iStAMS = 0, iSpAMS = 0;

                for (int iPDModeCnt = 0; iPDModeCnt < listPDModes.Count; iPDModeCnt++)
                {
                    objTestCase_Check2 = new PDTestResult("EPR mode capable", "TEST.PD.EPR.SNK3.6#1");
                    objTestCase_Check3 = new PDTestResult("EPR_Mode Enter", "TEST.PD.EPR.SNK3.6#2");
                    objTestCase_Check4 = new PDTestResult("EPR Keep_Alive", "TEST.PD.EPR.SNK3.6#3");
                    objTestCase_Check5 = new PDTestResult("UUT sends Hardreset", "TEST.PD.EPR.SNK3.6#4");
                    objTestCase_Check6 = new PDTestResult($"{MsgType.EPR_Source_Capabilities.DeclaredName()} EPR contract check", "TEST.PD.EPR.SNK3.6#5");

                    iStAMS = -1; PD_Spec_Revision from_rev = listPDModes[iPDModeCnt].Value.rev; int iSpStartAtIndex = -1;
                    // Fills the start and stop AMS indexes of this mode within the Port A AMS
                    // list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeCnt, out iStAMS, out iSpStartAtIndex, usbPd_AtomicMsgSeq_LstPortA);

                    int sourceCapQ_Start_GlobalIndx = 0, sourceCapQ_Sp_GlobalIndx = 0;
                    // Fills the global message indexes that bound this mode's slice of the
                    // captured message list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeCnt, out sourceCapQ_Start_GlobalIndx, out sourceCapQ_Sp_GlobalIndx, currentPDMsgList);

                    CurrentIterationDetails ConfigParameters = new CurrentIterationDetails(currentPDMsgList, sourceCapQ_Start_GlobalIndx, sourceCapQ_Sp_GlobalIndx, usbPd_AtomicMsgSeq_LstPortA, iStAMS, iSpStartAtIndex);

                    //Check if EPR mode capable
                    bool isEPRModeCapable = objEPRSnkHelper.EPR_Mode_Request(objTestCase_Check2, ConfigParameters);

                    // Without an EPR mode request, the dependent checks 3 to 6 become Warning, not
                    // Fail.
                    if (!isEPRModeCapable)
                    {                       
                        objTestCase_Check3.UpdateTestResult(TestResult.Warning);
                        objTestCase_Check4.UpdateTestResult(TestResult.Warning);
                        objTestCase_Check5.UpdateTestResult(TestResult.Warning);
                        objTestCase_Check6.UpdateTestResult(TestResult.Warning);
                    }
                    else
                    {
                        //start index of enter request

                        GetDesiredAMS_Param eprEnterParams = new GetDesiredAMS_Param(iStAMS, iSpStartAtIndex, AMSName.EPR_Mode_Entry);
                        // Looks for a complete EPR_Mode_Entry AMS inside this mode's AMS range;
                        // the result can be null, and both EPR_Mode_Enter and Epr_SourceCapCheck
                        // receive it.
                        var eprEnterRequestAMS = this.m_ObjPD2Helper.GetDesiredAMS(eprEnterParams, false, 0, AMSStatus.Complete);

                        bool isEprModeEnter = objEPRSnkHelper.EPR_Mode_Enter(objTestCase_Check3, eprEnterRequestAMS, iStAMS, iSpStartAtIndex, iTotalMsgCount);

                        if (isEprModeEnter)
                        {
                            // The parameter names of Epr_SourceCapCheck are shifted by one: Check4
                            // (Keep_Alive) arrives as objTestCase_Check3, Check5 (Hardreset) as
                            // objTestCase_Check4, Check6 (source capabilities contract) as
                            // objTestCase_Check5, and iSpStartAtIndex as iSpAMS.
                            Epr_SourceCapCheck(objTestCase_Check4, objTestCase_Check5, objTestCase_Check6, eprEnterRequestAMS, iStAMS, iSpStartAtIndex, usbPd_AtomicMsgSeq_LstPortA);
                        }
                        else
                        {
                            objTestCase_Check4.UpdateTestResult(TestResult.Warning);
                            objTestCase_Check5.UpdateTestResult(TestResult.Warning);
                            objTestCase_Check6.UpdateTestResult(TestResult.Warning);
                        }
                    }

                    // With two PD modes, for example, the second iteration still runs every check
                    // but only writes Invalid Test Condition on the returned result.
                    if (iPDModeCnt == 0)
                    {
                        // Ties Check1 to this mode's message range before the five sub-checks are
                        // nested under it.
                        m_ObjPD2Helper.TestConditionMapping(objTestCase_Check1, currentPDMsgList, sourceCapQ_Start_GlobalIndx, sourceCapQ_Sp_GlobalIndx, iPDModeCnt);
                        objTestCase_Check1.AddTest(objTestCase_Check2);
                        objTestCase_Check1.AddTest(objTestCase_Check3);
                        objTestCase_Check1.AddTest(objTestCase_Check4);
                        objTestCase_Check1.AddTest(objTestCase_Check5);
                        objTestCase_Check1.AddTest(objTestCase_Check6);
                    }
                    else
                    {
                        objPDRetTestResult.UpdateTestDesc("Invalid Test Condition", -1, false);
                    }
                }

                // Added after the loop, so when there are no PD modes Check1 is returned with no
                // child checks.
                objPDRetTestResult.AddTest(objTestCase_Check1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objPDRetTestResult;
        }
        /// <summary>
        /// Grades the entry AMS in this order: the KeepAlive acknowledge, the presence and
        /// completion of the EPR_Source_Capabilities child, CP3_3 and the voltages, then the
        /// KeepAlive timing and the Hard Reset after exit.
        /// </summary>
        private void Epr_SourceCapCheck(PDTestResult objTestCase_Check3, PDTestResult objTestCase_Check4, PDTestResult objTestCase_Check5, AtomicMessageSequence currentAMS, int iStAMS, int iSpAMS, List<AtomicMessageSequence> amsList)
        {
            try
            {
                // With no entry AMS, the keep-alive and hard-reset results become Incomplete, and
                // objTestCase_Check5 keeps whatever the caller set.
                if (currentAMS != null)
                {

                    //Check if EPR Mode Entry is successful
                    ValidateEpr_SuccessfulMessage(currentAMS, objTestCase_Check5);


                    //check CP3_3
                    var eprSourceCap = currentAMS.GetDesiredChildList(AMSName.EPR_Source_Capabilities);
                    // A missing EPR_Source_Capabilities child fails the keep-alive result, warns
                    // the other two and returns before any timing or hard-reset check.
                    if (eprSourceCap == null)
                    {
                        objTestCase_Check3.UpdateTestDesc($"{OriginType.SOURCE_UUT.DeclaredName()} failed to initiate the {MsgType.EPR_Source_Capabilities.DeclaredName()} message.");
                        objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, objTestCase_Check4, objTestCase_Check5);
                        return;
                    }

                    // Only a complete sequence is graded further; any other status is recorded on
                    // the keep-alive result by the incomplete-sequence helper.
                    if (eprSourceCap.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        this.objEPRSnkHelper.CP3_3(iSpAMS, objTestCase_Check5, eprSourceCap);

                        //Check step 5: The number of occurrences of PDO x shall be greater than zero, where x = 3 or 0b11, for at least one occurrence of an {EPR_Source_Capabilities} message.

                        m_ObjPD2Helper.CheckVoltageValueForAMS(eprSourceCap, objTestCase_Check3);

                        // This is the message index of the first expected element; 0 or below
                        // counts as not found and gives null.
                        int index = eprSourceCap.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage objPDMessage2 = (index > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index] : null);

                        // Only when the matched message is EPR_Source_Capabilities are the
                        // KeepAlive timing and the Hard Reset checked; any other type fails the
                        // keep-alive result and warns the rest.
                        if (objPDMessage2.msgType == MsgType.EPR_Source_Capabilities)
                        {
                            objTestCase_Check5.UpdateTestResult(TestResult.Pass);
                            objTestCase_Check5.UpdateTestDesc($"{OriginType.SINK_TESTER.DeclaredName()} sent {MsgType.EPR_Source_Capabilities.DeclaredName()} message at protocol index {objPDMessage2.ActualGlobalIndex}");
                            //Check step 1: The re-entered {KeepAlive} Extended messages shift phase by tSrcKeepAlive.
                            ValidateKeepAlive_As3(objTestCase_Check3, iStAMS, iSpAMS, eprSourceCap, amsList);

                            //Check step 2: The UUT stops the {KeepAlive} sequences and sends a {HardReset}.
                            m_ObjPD2Helper.HardResetAfterEPRExit(iSpAMS, objTestCase_Check4, iStAMS, false);
                        }
                        else
                        {
                            objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                            objTestCase_Check3.UpdateTestDesc($"Tester sent {objPDMessage2.msgType.DeclaredName()} - {objPDMessage2.msgTypeSec.DeclaredName()} at protocol index {objPDMessage2.ActualGlobalIndex} but expected {MsgType.EPR_Source_Capabilities.DeclaredName()}");
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, objTestCase_Check4, objTestCase_Check5);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check3, eprSourceCap);

                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Warning, objTestCase_Check4, objTestCase_Check5);
                        // An incomplete EPR_Source_Capabilities AMS also resets the bring-up
                        // procedure to INHIBIT_SWTOE.
                        this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.INHIBIT_SWTOE;
                    }

                }
                else
                {
                    objTestCase_Check3.UpdateTestResult(TestResult.Incomplete);
                    objTestCase_Check4.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Writes only to the contract result; it passes when the EPR_KeepAlive_Ack child AMS
        /// exists and its first element maps to a tester-sent Control EPR_KeepAlive_Ack.
        /// </summary>
        private void ValidateEpr_SuccessfulMessage(AtomicMessageSequence currentAMS, PDTestResult objTestCase_Check5)
        {
            try
            {

                var eprKeepAlive_Ack_AMS = currentAMS.GetDesiredChildList(AMSName.EPR_KeepAlive_Ack);
                if (eprKeepAlive_Ack_AMS != null)
                {
                    Int32 Actual_IndexAt = eprKeepAlive_Ack_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // An index of 0 or below gives null and fails the result with the "failed to
                    // initiate" text.
                    PDMessage objPDMessage3 = (Actual_IndexAt > 0 ? this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Actual_IndexAt] : null);

                    if (objPDMessage3 == null)
                    {

                        objTestCase_Check5.UpdateTestResult(TestResult.Fail);
                        objTestCase_Check5.UpdateTestDesc($"{OriginType.SINK_TESTER.DeclaredName()} failed to initiate the {MsgType.Control.DeclaredName()} {MsgTypeSec.EPR_KeepAlive_Ack.DeclaredName()} message.");
                        return;

                    }

                    // All three conditions must hold; a Control EPR_KeepAlive_Ack with IsTesterMsg
                    // false, for example, fails with the "but expected" description.
                    if (objPDMessage3.msgType == MsgType.Control && objPDMessage3.msgTypeSec == MsgTypeSec.EPR_KeepAlive_Ack && objPDMessage3.IsTesterMsg == true)
                    {
                        objTestCase_Check5.UpdateTestResult(TestResult.Pass);
                        objTestCase_Check5.UpdateTestDesc($"{OriginType.SINK_TESTER.DeclaredName()} successfully initiated the {objPDMessage3.msgType.DeclaredName()} {objPDMessage3.msgTypeSec.DeclaredName()} message at protocol index {objPDMessage3.ActualGlobalIndex}.");
                    }
                    else
                    {
                        objTestCase_Check5.UpdateTestResult(TestResult.Fail);
                        objTestCase_Check5.UpdateTestDesc($"{OriginType.SINK_TESTER.DeclaredName()} sent {objPDMessage3.msgType.DeclaredName()} - {objPDMessage3.msgTypeSec.DeclaredName()} at protocol index {objPDMessage3.ActualGlobalIndex} but expected {MsgType.Control.DeclaredName()} {MsgTypeSec.EPR_KeepAlive_Ack.DeclaredName()}");
                    }

                }
                else
                {
                    // A missing child AMS fails the result too, with wording that names the AMS
                    // instead of the message.
                    objTestCase_Check5.UpdateTestResult(TestResult.Fail);
                    objTestCase_Check5.UpdateTestDesc($"{OriginType.SINK_TESTER.DeclaredName()} failed to initiate the {MsgType.Control.DeclaredName()} {MsgTypeSec.EPR_KeepAlive_Ack.DeclaredName()} AMS.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks that the UUT initiates EPR KeepAlive messages and validates their timing
        /// </summary>
        private void ValidateKeepAlive_As3(PDTestResult objTestCase_Check3, int iStAMS, int iSpAMS, AtomicMessageSequence eprSourceCap, List<AtomicMessageSequence> amsList)
        {
            try
            {
                // Searches between iStAMS and iSpAMS, this mode's AMS range, for the keep-alive
                // parent AMS; when none is found the result is Error, not Fail.
                GetDesiredAMS_Param param1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.ParentOf_PPS_KeepAlive);
                AtomicMessageSequence Keepalive_AMS = m_ObjPD2Helper.GetDesiredAMS(param1, false);

                if (Keepalive_AMS == null)
                {
                    objTestCase_Check3.UpdateTestResult(TestResult.Error);
                    objTestCase_Check3.UpdateTestDesc($"UUT not initiated {MsgType.Extended.DeclaredName()} sequence.");
                    return;
                }
                else
                {
                    // Same index rule as the other lookups: 0 or below means no message.
                    int index = Keepalive_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage Epr_Keep_Alive_Ext = (index > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index] : null);

                    // The timing check runs only when that message's secondary type is
                    // EPR_KeepAlive; anything else, or no message at all, makes the result
                    // Incomplete.
                    if (Epr_Keep_Alive_Ext != null && Epr_Keep_Alive_Ext.msgTypeSec == MsgTypeSec.EPR_KeepAlive)
                    {
                        //Check the time after the Source_EPR_Capabilities message is sent by the source.

                        objTestCase_Check3.UpdateTestDesc($"{OriginType.SOURCE_UUT.DeclaredName()} initiated {Epr_Keep_Alive_Ext.msgTypeSec.DeclaredName()} message at protocol index {Epr_Keep_Alive_Ext.ActualGlobalIndex}");

                        AtomicMessageSequence keepAlive_AMS_Previous = amsList[Keepalive_AMS.AmsIndex - 1];
                        if (keepAlive_AMS_Previous != null && keepAlive_AMS_Previous.GlobalStIndex > eprSourceCap.GlobalStIndex)
                        {
                        }
                        else
                        {
                            keepAlive_AMS_Previous = eprSourceCap;
                        }

                        // The helper judges the timing from the found keep-alive message and the
                        // full Port A message list.
                        m_ObjPD2Helper.TimeDiffCheck_EPR_KeepAlive(objTestCase_Check3, Epr_Keep_Alive_Ext, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList);
                    }
                    else
                    {
                        objTestCase_Check3.UpdateTestResult(TestResult.Incomplete);
                        objTestCase_Check3.UpdateTestDesc($"{OriginType.SOURCE_UUT.DeclaredName()} not initiated Keep Alive sequence.");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
