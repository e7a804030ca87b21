/*
 * Checks a sink-role EPR run in which the tester follows a completed EPR entry with
 * EPR_Source_Capabilities and the UUT is expected to answer with a Hard Reset. PreConfigure gates
 * setup on the VIF EPR field. Configure asks the user to confirm the listed voltage transitions,
 * then fills the after-PDC message group before calling base.Configure. Validate reads port A's
 * captured message list and AMS list, and for each supported PD mode checks the EPR capability
 * bit. EPR_Mode_Enter then walks one chain: UUT EPR_Mode(Enter), tester Ack, tester Enter
 * Succeeded, tester EPR_Source_Capabilities, UUT HardReset, reading each message from TotalmsgList
 * by the index stored in the matching AMS element. A broken link stops the walk and cancels the
 * hard reset result.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    ///  After a successful EPR_Mode (Enter Succeeded), DFP must not send another EPR_Mode
    /// (Enter Succeeded) and instead send an EPR_Source_Capabilities or Hard Reset
    /// Test steps
    /// 1. If EPR Capable - Make UUT emit EPR_Mode (Enter) followed by EPR_Mode (Enter Succeeded). UUT behaves as SNK
    /// 2. Check that uut attempts to send a HardRest or an EPR_Source_Cap
    /// </summary>
    class TEST_PD_EPR_SNK3_5_EPR_Exit_by_Incorrect_EPR_Source_Cap : USBPD_2_TestCase
    {
        /// <summary>
        /// Supported PD version for the test case
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Both helper objects are handed straight to the base class; this class reads them back
        /// through inherited members such as m_ObjPD2Helper, m_ObjConfHelp and objEPRSnkHelper.
        /// </summary>
        public TEST_PD_EPR_SNK3_5_EPR_Exit_by_Incorrect_EPR_Source_Cap(global::TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.EPR;
            // Reads the host's firmware-implementation flag once, when the test object is
            // constructed, so a later change on the host is not seen by this instance.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// This functions used to do the preconfiguration
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // The result stays false unless the VIF reports EPR support and base.PreConfigure
            // succeeds; an exception is logged and also leaves it false.
            bool bRet = false;
            try
            {
                // The second argument is passed as false; the outcome of the VIF check is recorded
                // through ObjTestResults.
                bool epr = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, false);
                if (epr)
                {
                    bRet = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }
        /// <summary>
        /// This function is used to do the configuration part for the test case
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Only the user-confirmed branch sets this; declining the prompt or an exception
            // returns false.
            bool bRet = false;
            try
            {
                string strMsg = objEPRSnkHelper.PossibleVoltageTransitions();
                // The prompt text lists the voltage transitions the run will go through; a No
                // answer fails the test case with a rerun hint instead of configuring.
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, strMsg))
                {
                    // Set as soon as the user confirms, before the group is built, so the return
                    // value does not depend on ConstructAfterPDCMessageGroup or base.Configure.
                    bRet = true;
                    this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.EPR;
                    // Held true only while the group is built and base.Configure runs; the finally
                    // block clears it on every path, including exceptions.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // One test condition is evaluated, matching the single UUT-features result
                    // that Validate builds.
                    m_ObjPD2Helper.TestConditionCount = 1;
                    // Must run before base.Configure so that MessageGroup_AfterPDC already holds
                    // the PD-mode command and the test-init entry when the base configuration
                    // runs.
                    ConstructAfterPDCMessageGroup();
                    base.Configure();
                }
                else
                {
                    // Recorded on the test case's own result object, so the grid and report show
                    // the failure even though no capture is taken.
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    //Update the Test Case in Grid & Report
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Reset here rather than inside the try so a thrown exception cannot leave the
                // flag set for the next test.
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return bRet;
        }
        /// <summary>
        /// Here should we construct the after pdm test case seq
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRet = false;
            try
            {
                // Tester-side communication is disabled before the PD-mode command is prepared.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Addresses SOP; the remaining constructor flags are taken as given by FwMsgCfg.
                FwMsgCfg objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//First FW Command comes only when Configure() is got called

                // The EPR test flag is derived from this test case's enum and is passed with the
                // PD-mode request.
                bool bEnableEPRTestFlag = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                this.m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, bEnableEPRTestFlag);
                // m_databuffer_PDC is copied only after SetPDMMode has run, so the payload carries
                // whatever that call left in the buffer; swapping the two lines would copy the
                // previous contents.
                objFwMsgCfg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Both timers use the same value of 50 for this single command.
                objFwMsgCfg.TxTimer = 50;
                objFwMsgCfg.RxExpTimer = 50;
                // Appended to the shared after-PDC group, so the order of additions is the order
                // of commands in that group.
                this.m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(objFwMsgCfg);

                // The fixed id 27 is combined with the test case enum by SetTestId; the returned
                // id is what gets queued.
                int testId = m_ObjPD2Helper.SetTestId(27, ObjTestCaseDetails.TestCaseEnum);
                // The captive-cable flag is read through .Value, so IscaptiveCable must already
                // hold a value when configuration runs.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testId, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // bRet is never assigned true in this method, so callers always receive false;
            // Configure ignores the value.
            return bRet;
        }

        /// <summary>
        /// check for "message received" event and compare the received data from UUT
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // The top-level result is named after the declaring class, found through reflection on
            // the running method.
            TestCaseHelper.PDTestResult objCalling = new TestCaseHelper.PDTestResult(MethodBase.GetCurrentMethod().DeclaringType.Name, "");
            try
            {
                // Chunk details are refreshed with false before base.Validate runs its common
                // checks.
                m_ObjPD2Helper.Updatechunkdetails(false);
                base.Validate();
                // Sometimes, we get soft reset during multiple entry mode - PD-68-494
                ComValIgnMod objSoftReset = new ComValIgnMod(-1, true, CommonValTypeEn.Both, false, null, false, AMSName.MuliAMS_MultimodeTest, MsgType.PD, VDM_CMD.ALL_PDMPkts, VDM_CMD_Type.ALL_PDMPkts);
                // The ignore entry uses -1 together with the multimode AMS name, so it is not tied
                // to one captured index; it covers the soft reset mentioned above for every PD
                // packet type.
                m_ObjPD2Helper.IgnoreList.Add(objSoftReset);

                // Parent result for the UUT-features condition; it is created once, outside the
                // per-mode loop.
                TestCaseHelper.PDTestResult objtestCase_Check1 = new TestCaseHelper.PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.PPS), "");//UUT features
                TestCaseHelper.PDTestResult objtestCase_Check2 = null;//EPR mode capable
                TestCaseHelper.PDTestResult objtestCase_Check3 = null;//EPR mode enter from UUT
                TestCaseHelper.PDTestResult objtestCase_Check4 = null; // Verify HardReset

                //Read all the messages
                List<AtomicMessageSequence> AmsSeqStates = m_ObjConfHelp.StrmServ.GetAMSList_PortA;//Contains received messages only
                // Each entry describes one supported PD mode; the loop index is used to look up
                // that mode's AMS and packet windows.
                List<KeyValuePair<int, PDModeDetails>> PDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> NewAssertedMsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Captured once; EPR_Mode_Enter uses it as the exclusive upper bound for a valid
                // message index.
                int TotalMsgLstCt = NewAssertedMsgLst.Count;
                int iStAMS = 0; int iSpAMS = 0; PD_Spec_Revision SpecRev = PD_Spec_Revision.REV_3_0;
                // With no supported modes the loop body never runs, and the parent result is still
                // attached with no sub-results.
                for (int i = 0; i < PDModes.Count; i++)
                {
                    // Fresh sub-results are made for each mode; only those from the first mode are
                    // attached to the parent below.
                    objtestCase_Check2 = new TestCaseHelper.PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SNK3.5#1"); //BitSet
                    objtestCase_Check3 = new TestCaseHelper.PDTestResult("EPR Mode Enter from UUT", "TEST.PD.EPR.SNK3.5#2");
                    objtestCase_Check4 = new TestCaseHelper.PDTestResult("HardReset from UUT", "TEST.PD.EPR.SNK3.5#3");

                    iStAMS = -1; SpecRev = PDModes[i].Value.rev; iSpAMS = -1;
                    // Narrows the AMS search to this mode's window; both indices start at -1 and
                    // are overwritten by the call.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, AmsSeqStates);
                    int iAssertStInd_Pkt = 0, iAssertSpInd_Pkt = 0;
                    // Gives the packet window for this mode inside the full message list; it is
                    // used for the capability check and the condition mapping.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iAssertStInd_Pkt, out iAssertSpInd_Pkt, NewAssertedMsgLst);
                    CurrentIterationDetails objIteratData = new CurrentIterationDetails(NewAssertedMsgLst, iAssertStInd_Pkt, iAssertSpInd_Pkt, AmsSeqStates, iStAMS, iSpAMS);
                    // BitSet 
                    bool bEPRCap = objEPRSnkHelper.EPR_Mode_Request(objtestCase_Check2, objIteratData);
                    // Without the capability bit the entry and hard reset checks are cancelled
                    // rather than failed.
                    if (!bEPRCap)
                    {
                        objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                        objtestCase_Check4.UpdateTestResult(TestResult.Cancelled);
                    }
                    if (bEPRCap) // EPR_Mode (Entry) -> EPR_Mode (Ack)
                    {
                        // The caller's Check3 (entry) and Check4 (hard reset) are passed as the
                        // method's first two results, which are named Check2 and Check3 inside
                        // EPR_Mode_Enter.
                        EPR_Mode_Enter(objtestCase_Check3, objtestCase_Check4, iStAMS, iSpAMS, TotalMsgLstCt);
                    }
                    // Condition mapping and sub-result attachment happen only for the first mode;
                    // later iterations reassign the locals, but their results are not added.
                    if (i == 0)
                    {
                        m_ObjPD2Helper.TestConditionMapping(objtestCase_Check1, NewAssertedMsgLst, iAssertStInd_Pkt, iAssertSpInd_Pkt, i);
                        objtestCase_Check1.AddTest(objtestCase_Check2);
                        objtestCase_Check1.AddTest(objtestCase_Check3);
                        objtestCase_Check1.AddTest(objtestCase_Check4);
                    }
                }
                //Add All sub tests to the top test item of the test
                objCalling.AddTest(objtestCase_Check1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returned even after a caught exception, holding whatever sub-results were attached
            // before it.
            return objCalling;
        }

        /// <summary>
        /// This API will validate the UUT initiated EPR_Mode_Enter sequence and the UUT's HardReset for the EPR_Source_Cap.
        /// </summary>
        /// <param name="objtestCase_Check2"></param>
        /// <param name="objtestCase_Check3"></param>
        private void EPR_Mode_Enter(TestCaseHelper.PDTestResult objtestCase_Check2, TestCaseHelper.PDTestResult objtestCase_Check3, int iStAMS, int iSpAMS, int totalMsgListCount)
        {
            // Within this method objtestCase_Check2 is the EPR-entry result and objtestCase_Check3
            // is the hard reset result; each failure branch updates the first and cancels the
            // second.
            try
            {
                // Looks up the device-only EPR_Mode sequence on SOP inside the current mode's AMS
                // window.
                GetDesiredAMS_Param objAMSParams = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Devonly_EPR_Mode, SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence objAMS_EPR_Mode = m_ObjPD2Helper.GetDesiredAMS(objAMSParams);
                // A null AMS means the UUT never started EPR entry, which is a failure rather than
                // Incomplete.
                if (objAMS_EPR_Mode != null)
                {
                    // A found but incomplete sequence is reported through UpdateInComplete_Seq in
                    // the matching else branch.
                    if (objAMS_EPR_Mode.AMSCompletionStatus == AMSStatus.complete)
                    {
                        // Element 0 of the expected sequence is the EPR_Mode(Enter) message; its
                        // obtained index points into TotalmsgList.
                        int expAMS_EPR_Mode = objAMS_EPR_Mode.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Rejects an index outside 0..count-1; for example, with 120 captured
                        // messages, an index of 120 or -1 fails both results before the list is
                        // read.
                        if (expAMS_EPR_Mode < 0 || expAMS_EPR_Mode >= totalMsgListCount)
                        {
                            objtestCase_Check2.UpdateTestResult(TestResult.Failed);
                            objtestCase_Check2.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} sequence", AMSName.Devonly_EPR_Mode.DeclaredName()));
                            objtestCase_Check3.UpdateTestResult(TestResult.Failed);
                        }
                        else
                        {
                            // Even when the index is in range, the message must be an extended
                            // EPR_Mode_Enter sent by the UUT (not the tester) to count.
                            PDMessage pdMessage_EPR_Mode_Enter = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAMS_EPR_Mode];
                            // check for the UUT initiated EPR_Mode_Enter 
                            if (pdMessage_EPR_Mode_Enter.msgType == MsgType.ExtendedMessage
                                && pdMessage_EPR_Mode_Enter.msgTypeSec == MsgTypeSec.EPR_Mode_Enter
                                && pdMessage_EPR_Mode_Enter.IsTesterMsg == false)
                            {
                                // Passed is recorded at once for the Enter message; later links
                                // add further results and descriptions to the same object.
                                objtestCase_Check2.UpdateTestResult(TestResult.Passed);
                                objtestCase_Check2.UpdateTestDesc(string.Format("UUT sent the EPR_Mode(Enter) at protocol index {0}", pdMessage_EPR_Mode_Enter.ActualGlobalIndex));
                                objtestCase_Check2.MapPacketDetails(pdMessage_EPR_Mode_Enter);
                                // The Ack check runs only when the expected sequence has a second
                                // element; otherwise the result is Incomplete.
                                if (objAMS_EPR_Mode.ExpAMS.AmsElement.Count > 1)
                                {
                                    // Element 1 holds the Ack's index; unlike element 0, it is
                                    // used to read the list without a range check.
                                    int expAMS_EPR_Mode_Ack = objAMS_EPR_Mode.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PDMessage pdMessage_EPR_Mode_Ack = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAMS_EPR_Mode_Ack];
                                    if (pdMessage_EPR_Mode_Ack.msgType == MsgType.ExtendedMessage && pdMessage_EPR_Mode_Ack.msgTypeSec == MsgTypeSec.EPR_Mode_EnterAck)
                                    {
                                        objtestCase_Check2.UpdateTestResult(TestResult.Passed);
                                        objtestCase_Check2.UpdateTestDesc(string.Format("Tester initiated EPR_Mode(Ack) at protocol index {0}", pdMessage_EPR_Mode_Ack.ActualGlobalIndex));
                                        //Verifying the "Local Port Data Field" as 0
                                        m_ObjPD2Helper.CheckPDOElement(objtestCase_Check2, PDOEnum.Pdo_EPR_Mode_DataField, 0, pdMessage_EPR_Mode_Ack, 0, true, string.Format("Data field set to 0 at protocol index {0}", pdMessage_EPR_Mode_Ack.ActualGlobalIndex));
                                        // Packet details for both Enter and Ack are mapped onto
                                        // the same result, so the report shows the pair.
                                        objtestCase_Check2.MapPacketDetails(pdMessage_EPR_Mode_Ack);

                                        //verify the child sequence first.
                                        AtomicMessageSequence objAMS = objAMS_EPR_Mode.GetDesiredChildList(AMSName.Success);
                                        // The Enter Succeeded message is found in the AMS's
                                        // Success child, not in the parent's own elements.
                                        if (objAMS != null)
                                        {
                                            if (objAMS.AMSCompletionStatus == AMSStatus.complete)
                                            {
                                                // Element 0 of the Success child is the Enter
                                                // Succeeded message.
                                                int expAMS_EPR_Mode_Success = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                PDMessage pdMessage_EPR_Mode_Success = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAMS_EPR_Mode_Success];
                                                if (pdMessage_EPR_Mode_Success.msgType == MsgType.ExtendedMessage && pdMessage_EPR_Mode_Success.msgTypeSec == MsgTypeSec.EPR_Mode_EnterSucceeded)
                                                {
                                                    objtestCase_Check2.UpdateTestDesc(string.Format("Tester sent Enter_Mode(Enter Succeeded) message at protocol index {0}", pdMessage_EPR_Mode_Success.ActualGlobalIndex));
                                                    objtestCase_Check2.UpdateTestResult(TestResult.Passed);
                                                    // The EPR_Source_Capabilities sequence is looked up
                                                    // as a second child of the same EPR_Mode AMS; a null
                                                    // child makes entry Incomplete and cancels the hard
                                                    // reset check.
                                                    AtomicMessageSequence objAMS_EPR_Source = objAMS_EPR_Mode.GetDesiredChildList(AMSName.MultiAMS_EPRSourceCap);
                                                    if (objAMS_EPR_Source != null)
                                                    {
                                                        // expAMS_EPR_Mode is reused here for the
                                                        // source-capabilities index and later for the hard
                                                        // reset index.
                                                        expAMS_EPR_Mode = objAMS_EPR_Source.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                        PDMessage pdMessage_EPR_Cap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAMS_EPR_Mode];
                                                        // For a chunked capabilities message, the reference
                                                        // is moved to the last chunk so the timing below is
                                                        // measured from the end of the whole message.
                                                        if (objAMS_EPR_Source.ExpAMS.AmsElement[0].ChunkDetails != null)
                                                        {
                                                            m_ObjPD2Helper.ConsiderTheLastChunkMessage(objAMS_EPR_Source.ExpAMS.AmsElement[0].ChunkDetails, ref pdMessage_EPR_Cap);
                                                            // Updated only in the chunked case; the stored index
                                                            // is not read again before it is overwritten below.
                                                            expAMS_EPR_Mode = pdMessage_EPR_Cap.ActualGlobalIndex;
                                                        }

                                                        objtestCase_Check2.UpdateTestDesc("Tester sent an EPR_Source_Capabilites message");
                                                        objtestCase_Check2.UpdateTestResult(TestResult.Passed);
                                                        // A separate lookup, Timer_Policy_ResponseTimer3 on
                                                        // SOP_Debug in the same AMS window, locates the
                                                        // UUT's hard reset; a null result fails the hard
                                                        // reset check.
                                                        objAMSParams = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Timer_Policy_ResponseTimer3, SOP_TYPE.SOP_Debug, false, false, false);
                                                        objAMS_EPR_Source = m_ObjPD2Helper.GetDesiredAMS(objAMSParams);
                                                        if (objAMS_EPR_Source != null)
                                                        {
                                                            // FirstObtainedPDMsgIndex is read here instead of
                                                            // ObtainedPDMsgIndex; the message at that position
                                                            // is treated as the HardReset packet.
                                                            expAMS_EPR_Mode = objAMS_EPR_Source.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                                                            PDMessage pdMessage_HardReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAMS_EPR_Mode];
                                                            ComValIgnMod objHardReset = new ComValIgnMod(expAMS_EPR_Mode, false, CommonValTypeEn.REV, false, null, false, AMSName.MultiAMS_ucs_Validation, MsgType.HardReset, VDM_CMD.ALL_PDMPkts, VDM_CMD_Type.ALL_PDMPkts);
                                                            // Registers this HardReset's index in IgnoreList
                                                            // under the ucs-validation AMS name so the common
                                                            // validation does not report it.
                                                            m_ObjPD2Helper.IgnoreList.Add(objHardReset);

                                                            // Voltage values across the hard reset sequence are
                                                            // recorded on the hard reset result before its
                                                            // pass/fail is set.
                                                            m_ObjPD2Helper.CheckVoltageValueForAMS(objAMS_EPR_Source, objtestCase_Check3);
                                                            // Marked Passed as soon as the packet is found; the
                                                            // timing check below then records Passed or Failed
                                                            // again on the same result.
                                                            objtestCase_Check3.UpdateTestResult(TestResult.Passed);
                                                            objtestCase_Check3.UpdateTestDesc(string.Format("UUT sent HardReset message at procol index {0}", pdMessage_HardReset.ActualGlobalIndex));
                                                            objtestCase_Check3.MapPacketDetails(pdMessage_HardReset);
                                                            // Searches for a message of any type from the
                                                            // opposite side to the capabilities sender, starting
                                                            // at the capabilities message's global index; the
                                                            // failure text below names this reply as GoodCRC.
                                                            ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.Any, !pdMessage_EPR_Cap.IsTesterMsg, chekMsgIndex: 0, sop_Type: SOP_TYPE.SOP, searchStInd: 0);
                                                            PDMessage mesg2 = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, objValidateMsgSeq, SOP_TYPE.SOP, null, pdMessage_EPR_Cap.ActualGlobalIndex);
                                                            if (mesg2 != null)
                                                            {
                                                                // Stop times are in seconds, so the difference is
                                                                // scaled to milliseconds; for example, 1.2345 s and
                                                                // 1.2468 s give 0.0123 s, or 12.3 ms, which passes
                                                                // if tProtErrHardReset_ms is at least 12.3.
                                                                double timeDiff = Math.Abs(pdMessage_HardReset.dStopTime - mesg2.dStopTime);
                                                                timeDiff *= 1000;
                                                                // A difference exactly equal to the limit still
                                                                // passes.
                                                                if (timeDiff <= PDSpecLimits.tProtErrHardReset_ms)
                                                                {
                                                                    objtestCase_Check3.UpdateTestResult(TestResult.Passed);
                                                                }
                                                                else
                                                                {
                                                                    objtestCase_Check3.UpdateTestResult(TestResult.Failed);
                                                                }
                                                                objtestCase_Check3.UpdateTestDesc(string.Format("Measured time difference is {0}ms, Expected is within {1}ms", Math.Round(timeDiff, 3), PDSpecLimits.tProtErrHardReset_ms));
                                                                // Both raw stop times are logged so the measured
                                                                // difference can be rechecked from the report.
                                                                objtestCase_Check3.UpdateTestDesc(string.Format("Time measured using {0} s  and {1} s", mesg2.dStopTime, pdMessage_HardReset.dStopTime));
                                                            }
                                                            else
                                                            {
                                                                // Without the reply there is no reference time, so
                                                                // the hard reset check fails and points at the
                                                                // capabilities message's index.
                                                                objtestCase_Check3.UpdateTestResult(TestResult.Failed);
                                                                objtestCase_Check3.UpdateTestDesc(string.Format("Check the GoodCRC for the {0} at protocol index {1}", pdMessage_EPR_Cap.msgType.DeclaredName(), pdMessage_EPR_Cap.ActualGlobalIndex));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The timer sequence was not found in the window, so
                                                            // no HardReset from the UUT was seen after the
                                                            // source capabilities.
                                                            objtestCase_Check3.UpdateTestResult(TestResult.Failed);
                                                            objtestCase_Check3.UpdateTestDesc("UUT failed to send the HardReset message");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Entry is left Incomplete instead of Failed because
                                                        // the missing message is the tester's; the hard
                                                        // reset check has nothing to measure against.
                                                        objtestCase_Check2.UpdateTestDesc("Tester doesn't sent the EPR_SourceCap message");
                                                        objtestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                                        objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                                                    }
                                                }
                                                else
                                                {
                                                    // Reports the type actually found where Enter
                                                    // Succeeded was expected, using declared names and
                                                    // the global index.
                                                    objtestCase_Check2.UpdateTestDesc(string.Format("Tester sent {0} - {1} at protocol index {2}",
                                                        pdMessage_EPR_Mode_Success.msgType.DeclaredName(), pdMessage_EPR_Mode_Success.msgTypeSec.DeclaredName(), pdMessage_EPR_Mode_Success.ActualGlobalIndex));
                                                    objtestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                                    objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                                                }
                                            }
                                            else
                                            {
                                                // An incomplete Success child is reported by the
                                                // shared helper, which receives the child AMS.
                                                m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check2, objAMS);
                                                objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                                            }
                                        }
                                        else
                                        {
                                            objtestCase_Check2.UpdateTestDesc(string.Format("Tester failed to send the Enter_Mode(Enter Succeeded) message for the DUT initiated EPR_Mode(Ack) at protocol index {0}",
                                                pdMessage_EPR_Mode_Ack.ActualGlobalIndex));
                                            objtestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                            objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                                        }
                                    }
                                    else
                                    {
                                        objtestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                        objtestCase_Check2.UpdateTestDesc(string.Format("Tester initiated {0} - {1} at protocol index {2}",
                                        pdMessage_EPR_Mode_Ack.msgType.DeclaredName(), pdMessage_EPR_Mode_Ack.msgTypeSec.DeclaredName(), pdMessage_EPR_Mode_Ack.ActualGlobalIndex));
                                        objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                                    }
                                }
                                else
                                {
                                    objtestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                    objtestCase_Check2.UpdateTestDesc(string.Format("Tester failed to initiate the EPR_Mode(Ack) for the UUT's EPR_Mode(Enter) at protocol index {0}",
                                        pdMessage_EPR_Mode_Enter.ActualGlobalIndex));
                                    objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                                }
                            }
                            else
                            {
                                // A non-Enter message here marks the entry check Failed,
                                // while the hard-reset check is cancelled.
                                objtestCase_Check2.UpdateTestResult(TestResult.Failed);
                                objtestCase_Check2.UpdateTestDesc(string.Format("DUT sent {0} at protocol index {1} but expected is EPR_Mode(Enter)", pdMessage_EPR_Mode_Enter.msgType.DeclaredName(), pdMessage_EPR_Mode_Enter.ActualGlobalIndex));
                                objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                            }
                        }
                    }
                    else
                    {
                        // The EPR_Mode AMS exists but did not complete; the helper describes how
                        // far it got.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check2, objAMS_EPR_Mode);
                        objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                    }
                }
                else
                {
                    // No EPR_Mode AMS in this mode's window, so the UUT never sent
                    // EPR_Mode(Enter).
                    objtestCase_Check2.UpdateTestResult(TestResult.Failed);
                    objtestCase_Check2.UpdateTestDesc("UUT failed to initiate EPR Enter message");
                    objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
