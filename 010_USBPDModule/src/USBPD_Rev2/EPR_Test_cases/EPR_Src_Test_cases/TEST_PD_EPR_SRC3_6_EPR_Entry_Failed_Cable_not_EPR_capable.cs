/*
 * Runs a USB PD EPR source test in which the tester asks the unit under test (UUT) to enter EPR
 * mode while the cable does not support EPR. PreConfigure lets the test run only when the VIF
 * reports EPR support and the captive cable check passes. Configure sets three test conditions and
 * queues a tester init command. Validate walks the captured Port A traffic once for each supported
 * PD mode and fills five assertion results in a chain: the tester's EPR Enter, the UUT's Enter
 * Acknowledged, a cable Discover Identity, the UUT's Enter Failed, and its timing against
 * tEnterEPR. Ignore criteria pile up in the shared m_ObjPD2Helper.IgnoreList while validation
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorveVo;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Overrides the PreConfigure, Configure, ConstructAfterPDCMessageGroup and Validate steps of
    /// USBPD_2_TestCase. Every override except ConstructAfterPDCMessageGroup also calls the base
    /// implementation after or around its own work.
    /// </summary>
    class TEST_PD_EPR_SRC3_6_EPR_Entry_Failed_Cable_not_EPR_capable : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_EPR_SRC3_6_EPR_Entry_Failed_Cable_not_EPR_capable(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Fixes the PD mode this test targets to PDR3 for every instance.
            m_SupportedPDVersion = SupportedPDMode.PDR3;
            // Reads the host's current firmware-implementation flag once, when the test object is
            // built.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Returns true only when the EPR support check passes, the captive cable check passes and
        /// base.PreConfigure succeeds. Any exception returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool testStatus = false;
            try
            {
                //Check for EPR supported bit set - For this test case precondition need to be match
                bool isEPRsupported = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                // The cable check runs only after EPR support is confirmed, so a unit without EPR
                // support never reaches it.
                if (isEPRsupported)
                {
                    // ConstructAfterPDCMessageGroup later reads IscaptiveCable.Value from the same
                    // helper. That nullable must hold a value by then; if it is empty, the
                    // exception is logged there and no init command is added.
                    bool iscaptiveCable = m_ObjPD2Helper.captiveCableCheck(ObjTestResults, true);
                    if (iscaptiveCable)
                        testStatus = base.PreConfigure();
                }
            }
            catch (Exception exc)
            {
                // A failing check throws here, testStatus stays false and the test reports that it
                // cannot be preconfigured.
                PDValidationHelper.LogExceptionIntoDebugLogger(exc);
            }
            return testStatus;
        }
        /// <summary>
        /// Returns the result of base.Configure alone. The return value of
        /// ConstructAfterPDCMessageGroup is not used.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // Sets the number of test conditions before the init command is built and before
                // the base configuration runs.
                m_ObjPD2Helper.TestConditionCount = 3;
                this.ConstructAfterPDCMessageGroup();
                retVal = base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retVal;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {
                // SetTestId turns the test number and the test-case enum into the index that
                // identifies the init command added on the next line.
                int testInitIndex = m_ObjPD2Helper.SetTestId(16, ObjTestCaseDetails.TestCaseEnum);
                // Adds the tester init command to the group command list. The captive-cable flag
                // is passed with it, so the init depends on the earlier cable check.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testInitIndex, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retVal;
        }
        /// <summary>
        /// Updates the chunk details and runs base.Validate before reading any traffic. The
        /// per-mode results go into objTestCaseIter, which is attached to objTestcase only after
        /// every mode has been processed.
        /// </summary>
        public override PDTestResult Validate()
        {
            m_ObjPD2Helper.Updatechunkdetails_EPR_Capable();
            base.Validate();
            // Top-level result returned to the caller. If an exception escapes the loop,
            // objTestCaseIter is never attached and this result is returned without children.
            PDTestResult objTestcase = new PDTestResult("EPR Entry Process - UUT as VCONN Source", "");
            try
            {
                // Takes the test-condition title for this case from the EPR source helper.
                PDTestResult objTestCaseIter = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.PDM_TEST_PD_EPR_SRC_CBL_1_DR_SRC_EPR_ENT_EXT_FAIL_3_6), "");
                // Declared outside the loop, but a fresh set is made for each PD mode further
                // down.
                PDTestResult asrt1Res = null, asrt2Res = null, asrt3Res = null, asrt4Res = null, asrt5Res = null;

                // Captured atomic message sequences for Port A. The per-mode AMS window is taken
                // from this list.
                List<AMS_validation.AtomicMessageSequence> GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Converts the supported-mode dictionary to a list so each entry can be read by
                // loop position i. The same i is passed to the message and AMS index lookups.
                List<KeyValuePair<int, PDModeDetails>> PDModeDetail = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();


                #region Verify Test conditions
                // Full list of captured PD messages. Every ObtainedPDMsgIndex used later is a
                // position in this list.
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Message IDs are added to the shared ignore list before any comparison runs, so
                // later checks do not fail on them.
                ComValIgnMod ignCritMsgId = new ComValIgnMod(CommonValTypeEn.MessageID);
                m_ObjPD2Helper.IgnoreList.Add(ignCritMsgId);
                // Ignores the VDM version in Discover Identity sequences. The first argument is -1
                // and the ignores added later pass a specific AmsIndex in that position.
                ComValIgnMod ignCritVdmVersion = new ComValIgnMod(-1, true, CommonValTypeEn.VDM_Version, false, null, false, AMSName.DISCOVER_IDENTITY, MsgType.NA, VDM_CMD.NA, VDM_CMD_Type.NA);
                m_ObjPD2Helper.IgnoreList.Add(ignCritVdmVersion);

                // One pass per supported PD mode. Each pass gets its own message and AMS window.
                for (int i = 0; i < PDModeDetail.Count; i++)
                {
                    int stMsgIndex = 0, spMsgIndex = 0;
                    // Finds the start and stop message indexes of mode i in msgList. These bound
                    // every search below.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stMsgIndex, out spMsgIndex, msgList);
                    if (i == 0)//validate test condition only for PD3.0
                    {
                        // Test conditions are mapped only once, from the first mode's window, into
                        // objTestCaseIter.
                        m_ObjPD2Helper.TestConditionMapping(objTestCaseIter, msgList, stMsgIndex, spMsgIndex, i);
                    }

                    // Five new results are built for each mode and all are added to the same
                    // objTestCaseIter. With two modes it ends up holding ten assertion results.
                    asrt1Res = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.6#1");
                    asrt2Res = new PDTestResult("EPR Mode Message Response check", "TEST.PD.EPR.SRC3.6#2");
                    asrt3Res = new PDTestResult("SOP' Discover Identity message check", "TEST.PD.EPR.SRC3.6#3");
                    asrt4Res = new PDTestResult("EPR Mode Message Response check", "TEST.PD.EPR.SRC3.6#4");
                    asrt5Res = new PDTestResult("EPR entry process check", "TEST.PD.EPR.SRC3.6#5");

                    int stAmsInd = -1, spAmsInd = -1;
                    PD_Spec_Revision CurrentPDrev = PDModeDetail[i].Value.rev;

                    // Finds the start and stop AMS indexes for mode i, matching the message window
                    // found above.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAmsInd, out spAmsInd, GetAMSList_PortA);
                    // Bundles both windows so helper checks can read message and AMS bounds from a
                    // single object.
                    var objCurentIterationDetail = new CurrentIterationDetails(msgList, stMsgIndex, spMsgIndex, GetAMSList_PortA, stAmsInd, spAmsInd);
                    // Sets the five results in place. The results are added to the iteration even
                    // when the chain stops early.
                    validate_Interrupt_by_EPR_Mode_Entry_Process(objCurentIterationDetail, GetAMSList_PortA, asrt1Res, asrt2Res, asrt3Res, asrt4Res, asrt5Res, i, objTestCaseIter);
                    objTestCaseIter.AddTest(asrt1Res);
                    objTestCaseIter.AddTest(asrt2Res);
                    objTestCaseIter.AddTest(asrt3Res);
                    objTestCaseIter.AddTest(asrt4Res);
                    objTestCaseIter.AddTest(asrt5Res);
                }
                #endregion
                objTestcase.AddTest(objTestCaseIter);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return objTestcase;
        }
        /// <summary>
        /// Checks the EPR entry sequence as a chain of gates. Each stage runs only when the one
        /// before it found its message. When a stage fails, its own result is set to incomplete or
        /// error, and every later assertion is set to error, or to unExecuted when the capability
        /// check fails.
        /// </summary>
        public void validate_Interrupt_by_EPR_Mode_Entry_Process(CurrentIterationDetails objCurentIterationDetail, List<AMS_validation.AtomicMessageSequence> GetAMSList_PortA, PDTestResult asrt1Res, PDTestResult asrt2Res,
            PDTestResult asrt3Res, PDTestResult asrt4Res, PDTestResult asrt5Res, int i, PDTestResult objtestCase_Rev3Chk)
        {
            try
            {
                // AMS window bounds for this mode. Both the main sequence lookup and the abort
                // lookup are limited to them.
                int stAmsIndex = objCurentIterationDetail.iStAmsList, spAmsIndex = objCurentIterationDetail.iSPAmsList;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Checks EPR mode capability from message 0 up to an end of iStMsgList - 2. For
                // example, when the mode's window starts at message 10, the end argument is 8.
                bool retVal = this.objEprSrcHelper.EPR_ModeCapable(asrt1Res, msgList, 0, false, objCurentIterationDetail.iStMsgList - 2, -1);
                if (retVal)
                {
                    // Looks in the mode's AMS window for the EPR_MODE_ENTRY_FAIL_CABLE_NOT_EPR
                    // sequence on SOP.
                    var paramAMS = new GetDesiredAMS_Param(stAmsIndex, spAmsIndex, AMSName.EPR_MODE_ENTRY_FAIL_CABLE_NOT_EPR, SOP_TYPE.SOP, false, false);
                    var objAms = m_ObjPD2Helper.GetDesiredAMS(paramAMS);
                    if (objAms != null)
                    {
                        //verify EPR_ENTER message
                        int eprEnterIndex = objAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative index means the first expected element was never matched to a
                        // captured message.
                        if (eprEnterIndex < 0)
                        {
                            asrt2Res.UpdateTestResult(TestResult.incomplete);
                            asrt2Res.UpdateTestDesc($"Couldn't capture Tester's {AMSName.EPR_MODE_ENTRY_FAIL_CABLE_NOT_EPR.DeclaredName()} sequence");
                            asrt3Res.UpdateTestResult(TestResult.error);
                            asrt4Res.UpdateTestResult(TestResult.error);
                            asrt5Res.UpdateTestResult(TestResult.error);
                        }
                        else
                        {
                            // The obtained index is used directly as a position in TotalmsgList.
                            var eprEnterMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprEnterIndex];
                            // The first element must be an EPR_Mode message with the EPR_Enter
                            // sub-type. Otherwise assertion 2 is marked incomplete and later
                            // assertions are marked error.
                            if (eprEnterMsg.msgType == MsgType.EPR_Mode && eprEnterMsg.msgTypeSec == MsgTypeSec.EPR_Enter)
                            {
                                // ignoring Assertion#3 (Cable as UFP (SOP') check) as both cable only supports SOP' only not SOP''
                                ComValIgnMod ignCrit3Assert3 = new ComValIgnMod(objAms.AmsIndex, true, CommonValTypeEn.DeviceType, false, null, false, AMSName.SOP_P_DISCOVER_IDENTITY, MsgType.NA, VDM_CMD.NA, VDM_CMD_Type.NA);
                                // This ignore is tied to this AMS's AmsIndex and to SOP' Discover
                                // Identity, so it affects only device-type checks inside this
                                // sequence.
                                m_ObjPD2Helper.IgnoreList.Add(ignCrit3Assert3);
                                //validate EPR_Enter message fields
                                asrt2Res.MapPacketDetails(eprEnterMsg);

                                // Expects Action 1 (Enter) in the tester's request. The protocol
                                // index is included in the text so a failure can be found in the
                                // capture.
                                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_Mode_Action, 0x01 /*Enter*/, eprEnterMsg, 0, true, $"Action field set to 1(Enter) protocol index {eprEnterMsg.ActualGlobalIndex}");
                                // Expects the Enter request's Data field to be 140, described in
                                // the message text as 140W.
                                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_Mode_Data, 140, eprEnterMsg, 0, true, $"Data field set to 140W at protocol index {eprEnterMsg.ActualGlobalIndex}");

                                // A null second element means only the Enter request was part of
                                // the sequence. That is handled in the else branch at the end.
                                if (objAms.ExpAMS.AmsElement[1] != null)
                                {
                                    int eprFailIndex = objAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    if (eprFailIndex < 0)
                                    {
                                        asrt2Res.UpdateTestResult(TestResult.incomplete);
                                        asrt2Res.UpdateTestDesc($"Couldn't capture Tester's {AMSName.EPR_MODE_ENTRY_FAIL_CABLE_NOT_EPR.DeclaredName()} sequence");
                                        asrt3Res.UpdateTestResult(TestResult.error);
                                        asrt4Res.UpdateTestResult(TestResult.error);
                                        asrt5Res.UpdateTestResult(TestResult.error);
                                    }
                                    else
                                    {
                                        // Second matched element of the sequence. It is read from
                                        // the same message list as the Enter request.
                                        var enterFailMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprFailIndex];
                                        //verify EPR_Mode (Enter Acknowledged) message
                                        if (enterFailMsg.msgType == MsgType.EPR_Mode && enterFailMsg.msgTypeSec == MsgTypeSec.EPR_Enter_Acknowledged && !enterFailMsg.IsTesterMsg)
                                        {
                                            // Expects Action 2 and Data 0 in the UUT's
                                            // acknowledgement. The message must also come from the
                                            // UUT and not from the tester.
                                            m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_Mode_Action, 0x02, enterFailMsg, 0, true, $"Action field set to 2 at protocol index {enterFailMsg.ActualGlobalIndex}");
                                            m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_Mode_Data, 0, enterFailMsg, 0, true, $"Data field set to 0 at protocol index {enterFailMsg.ActualGlobalIndex}");
                                            // Warning is the status this code sets when a stage's
                                            // message is found as expected. Error marks a failed
                                            // stage.
                                            asrt2Res.UpdateTestResult(TestResult.warning);

                                            //#asrt3Res
                                            bool test3Result = this.ValidateUUTDiscoverID_As3(objCurentIterationDetail, objAms, asrt3Res);
                                            // The UUT's failure message is checked only after a
                                            // cable Discover Identity has been found. If none is
                                            // found, assertions 4 and 5 become error.
                                            if (test3Result)
                                            {
                                                //validate EPR_Mode(Enter Failed message)
                                                var paramAms1 = new GetDesiredAMS_Param(stAmsIndex, spAmsIndex, AMSName.EPR_MODE_ENTRY_ABORTED, SOP_TYPE.SOP, false, false);
                                                // Looks for the EPR_MODE_ENTRY_ABORTED sequence in
                                                // the same AMS window, passing false as the second
                                                // argument.
                                                var objAms1 = m_ObjPD2Helper.GetDesiredAMS(paramAms1, false);
                                                if (objAms1 != null)
                                                {
                                                    // Both ignores below are tied to the aborted
                                                    // sequence's AmsIndex, so SOP' Discover Identity
                                                    // spec-revision and device-type checks are skipped
                                                    // only there.
                                                    ComValIgnMod ignCrit4Assert3 = new ComValIgnMod(objAms1.AmsIndex, true, CommonValTypeEn.SpecRev, false, null, false, AMSName.SOP_P_DISCOVER_IDENTITY, MsgType.NA, VDM_CMD.NA, VDM_CMD_Type.NA);
                                                    m_ObjPD2Helper.IgnoreList.Add(ignCrit4Assert3);
                                                    // ignoring Assertion#3 (Cable as UFP (SOP') check) as both cable only supports SOP' only not SOP''
                                                    ComValIgnMod ignCrit4Assert_Id = new ComValIgnMod(objAms1.AmsIndex, true, CommonValTypeEn.DeviceType, false, null, false, AMSName.SOP_P_DISCOVER_IDENTITY, MsgType.NA, VDM_CMD.NA, VDM_CMD_Type.NA);
                                                    m_ObjPD2Helper.IgnoreList.Add(ignCrit4Assert_Id);

                                                    // The first element of the aborted sequence is
                                                    // expected to be the UUT's EPR_Mode failure message.
                                                    int eprModeExitIndex = objAms1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                    if (eprModeExitIndex < 0)
                                                    {
                                                        asrt2Res.UpdateTestResult(TestResult.incomplete);
                                                        asrt2Res.UpdateTestDesc($"Couldn't capture Tester's {AMSName.EPR_MODE_ENTRY_FAIL_CABLE_NOT_EPR.DeclaredName()} sequence");
                                                        asrt3Res.UpdateTestResult(TestResult.error);
                                                        asrt4Res.UpdateTestResult(TestResult.error);
                                                        asrt5Res.UpdateTestResult(TestResult.error);
                                                    }
                                                    else
                                                    {
                                                        var eprModeExitMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeExitIndex];
                                                        // Assertion 4 needs an EPR_Mode message with the
                                                        // EPR_Enter_Failed sub-type that is not sent by the
                                                        // tester.
                                                        if (eprModeExitMsg.msgType == MsgType.EPR_Mode && eprModeExitMsg.msgTypeSec == MsgTypeSec.EPR_Enter_Failed && !eprModeExitMsg.IsTesterMsg)
                                                        {
                                                            // Expects Action 0x04 and Data 1 in the UUT's
                                                            // failure message.
                                                            m_ObjPD2Helper.CheckPDOElement(asrt4Res, PDOEnum.EPR_Mode_Action, 0x04, eprModeExitMsg, 0, true, $"Action field set to 2 at protocol index {eprModeExitMsg.ActualGlobalIndex}");
                                                            m_ObjPD2Helper.CheckPDOElement(asrt4Res, PDOEnum.EPR_Mode_Data, 1, eprModeExitMsg, 0, true, $"Data field set to 0 at protocol index {eprModeExitMsg.ActualGlobalIndex}");
                                                            asrt4Res.UpdateTestResult(TestResult.warning);

                                                            //#assert5
                                                            ValidateMsgSeq valMsg_obj = new ValidateMsgSeq(MsgType.Soft_Reset, !eprEnterMsg.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                                                            // Searches for a Soft_Reset on SOP from the Enter
                                                            // request's global index onward. The sender flag is
                                                            // taken from the Enter message's IsTesterMsg.
                                                            var eprSoftRstResetmsg = m_ObjPD2Helper.objHelper.Get_PDMessage(msgList, valMsg_obj, SOP_TYPE.SOP, null, eprEnterMsg.ActualGlobalIndex/*start index*/);
                                                            double eprModeExitStTime = eprModeExitMsg.dStartTime;
                                                            double eprSftRstStTime = eprSoftRstResetmsg.dStopTime;
                                                            // Elapsed time from the end of the Soft_Reset to the
                                                            // start of the failure message. For example, 1.250 s
                                                            // minus 1.200 s gives 0.050 s, which is then
                                                            // compared with tEnterEPR_nom.
                                                            double diffTme = eprModeExitStTime - eprSftRstStTime;
                                                            // Only a strictly greater time fails. A time exactly
                                                            // equal to tEnterEPR_nom passes.
                                                            if (diffTme > PDSpecLimits.tEnterEPR_nom)
                                                            {
                                                                // The measured time is rounded to five decimals for
                                                                // the message only. The comparison uses the
                                                                // unrounded value.
                                                                asrt5Res.UpdateTestDesc($"EPR entry process does not exit within tEnterEPR({PDSpecLimits.tEnterEPR_nom}), Measured is {Math.Round(diffTme, 5)}s");
                                                                asrt5Res.UpdateTestDesc($"Measured from {eprSftRstStTime}s to {eprModeExitStTime}s");
                                                                asrt5Res.UpdateTestResult(TestResult.error);
                                                            }
                                                            else
                                                            {
                                                                asrt5Res.UpdateTestDesc($"EPR entry process exit within tEnterEPR({PDSpecLimits.tEnterEPR_nom}), Measured is {Math.Round(diffTme, 5)}s");
                                                                asrt5Res.UpdateTestDesc($"Measured from {eprSftRstStTime} to {eprModeExitStTime}");
                                                                asrt5Res.UpdateTestResult(TestResult.warning);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The aborted sequence was found, but its first
                                                            // message is not a UUT EPR_Enter_Failed, so the
                                                            // timing check cannot run.
                                                            asrt4Res.UpdateTestResult(TestResult.error);
                                                            asrt4Res.UpdateTestDesc("UUT did not respond with EPR_Mode message");
                                                            asrt5Res.UpdateTestResult(TestResult.error);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // No aborted sequence was found in the window, so
                                                    // assertions 4 and 5 cannot be checked.
                                                    asrt4Res.UpdateTestResult(TestResult.error);
                                                    asrt4Res.UpdateTestDesc("Check the EPR_Mode_Fail AMS and confirm the failure");
                                                    asrt5Res.UpdateTestResult(TestResult.error);
                                                }
                                            }
                                            else
                                            {
                                                // ValidateUUTDiscoverID_As3 has already written
                                                // assertion 3, so only the later assertions are set
                                                // here.
                                                asrt4Res.UpdateTestResult(TestResult.error);
                                                asrt5Res.UpdateTestResult(TestResult.error);
                                            }
                                        }
                                        else
                                        {
                                            // The second element is the wrong type or came from
                                            // the tester, so the acknowledgement is treated as
                                            // missing.
                                            asrt2Res.UpdateTestResult(TestResult.error);
                                            asrt2Res.UpdateTestDesc("UUT did not respond with EPR_Mode message");
                                            asrt3Res.UpdateTestResult(TestResult.error);
                                            asrt4Res.UpdateTestResult(TestResult.error);
                                            asrt5Res.UpdateTestResult(TestResult.error);
                                        }                                       
                                    }
                                }
                                else
                                {//only EPR mode enter message sent from Tester. UUT didn't responded back EPR Mode message
                                    // The sequence had no second element, so only the tester's
                                    // Enter request exists.
                                    asrt2Res.UpdateTestResult(TestResult.incomplete);
                                    asrt2Res.UpdateTestDesc($"Couldn't capture UUT's expected sequence");
                                    asrt3Res.UpdateTestResult(TestResult.error);
                                    asrt4Res.UpdateTestResult(TestResult.error);
                                    asrt5Res.UpdateTestResult(TestResult.error);
                                }
                            }
                            else
                            {
                                // The first element was captured but is not an EPR_Enter, so the
                                // chain stops at assertion 2.
                                asrt2Res.UpdateTestResult(TestResult.incomplete);
                                asrt2Res.UpdateTestDesc($"Tester did not initiate EPR Enter message");
                                asrt3Res.UpdateTestResult(TestResult.error);
                                asrt4Res.UpdateTestResult(TestResult.error);
                                asrt5Res.UpdateTestResult(TestResult.error);
                            }

                        }
                    }
                    else
                    {
                        // The expected sequence is not in this mode's AMS window. The text names
                        // the requested AMS from the lookup parameters.
                        asrt2Res.UpdateTestResult(TestResult.error);
                        asrt2Res.UpdateTestDesc($"Check the {paramAMS.reqAMS.DeclaredName()} and confirm the failure");
                        asrt3Res.UpdateTestResult(TestResult.error);
                        asrt4Res.UpdateTestResult(TestResult.error);
                        asrt5Res.UpdateTestResult(TestResult.error);
                    }
                }
                else
                {
                    // The capability check failed, so the remaining assertions are reported as not
                    // run. Assertion 1 keeps the result set by EPR_ModeCapable.
                    asrt2Res.UpdateTestResult(TestResult.unExecuted);
                    asrt3Res.UpdateTestResult(TestResult.unExecuted);
                    asrt4Res.UpdateTestResult(TestResult.unExecuted);
                    asrt5Res.UpdateTestResult(TestResult.unExecuted);
                }
            }
            catch (Exception e)
            {
                // Any results already set before the exception are kept. Later ones keep their
                // initial state.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Passes assertion 3 in one of two ways: an AUTO__REJECT child sequence on SOP' inside the
        /// Enter sequence, or a captured Vendor_Defined message on SOP'. It returns false only when
        /// neither is found.
        /// </summary>
        private bool ValidateUUTDiscoverID_As3(CurrentIterationDetails objCurentIterationDetail, AtomicMessageSequence eprModeEnterAMS, PDTestResult asrt3Res)
        {
            bool retVal = true;
            try
            {
                var paramAMS = new GetDesiredAMS_Param(AMSName.AUTO__REJECT, SOP_TYPE.SOP_P, false, false, true);
                // The search covers only the children of the Enter sequence passed in, not the
                // whole AMS list.
                var desiredAMS = eprModeEnterAMS.GetDesiredChildList(paramAMS);
                if (desiredAMS != null)
                {
                    asrt3Res.UpdateTestResult(TestResult.warning);
                    asrt3Res.UpdateTestDesc($"{OriginType.Cable.DeclaredName()} sent {VDM_CMD.Discover_Identity.DeclaredName()} message");
                }
                else
                {
                    // Fallback search for a Vendor_Defined message on SOP' with the sender flag
                    // false. It starts at the mode's first message index.
                    var valMsg_obj = new ValidateMsgSeq(MsgType.Vendor_Defined, false, 0, SOP_TYPE.SOP_P, objCurentIterationDetail.iStMsgList, MsgTypeSec.NA);
                    PDMessage pdMessage = this.m_ObjPD2Helper.GetPDMessage(objCurentIterationDetail.msgList, valMsg_obj, SOP_TYPE.SOP, null, objCurentIterationDetail.iStMsgList);
                    if (pdMessage != null)
                    {
                        asrt3Res.UpdateTestResult(TestResult.warning);
                        asrt3Res.UpdateTestDesc($"{OriginType.Cable.DeclaredName()} sent {VDM_CMD.Discover_Identity.DeclaredName()} message");
                    }
                    else
                    {
                        // Neither the child sequence nor a captured message was found. The caller
                        // uses the false return to stop before assertions 4 and 5.
                        asrt3Res.UpdateTestResult(TestResult.error);
                        asrt3Res.UpdateTestDesc($"{OriginType.Cable.DeclaredName()} did not initiated {VDM_CMD.Discover_Identity.DeclaredName()} message");
                        retVal = false;
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retVal;
        }

        /// <summary>
        /// Reads one bit from the raw data of a chosen PDO and compares it with expectedEPRVal. The
        /// incoming retVal is returned unchanged unless the bit matches, in which case true is
        /// returned.
        /// </summary>
        private static bool ValidateEPRmodeCapableBit(TestCaseHelper.PDTestResult objTestCase1, bool retVal,
            PDMessage pdMsg, int bitIndex, int pdoIndex, int expectedEPRVal)
        {
            try
            {
                if (pdMsg != null)
                {
                    // Shifts the bit to position 0 and masks it. For example, raw data 0b1010 with
                    // bitIndex 1 gives (10 >> 1) & 1 = 1. An out-of-range pdoIndex throws, the
                    // exception is logged, and the incoming retVal is returned.
                    uint capabilityVal = (pdMsg.PdoList[pdoIndex].PdoRawData >> bitIndex) & 0x1;
                    if (capabilityVal != expectedEPRVal)
                    {
                        objTestCase1.UpdateTestResult(TestResult.error);
                        objTestCase1.UpdateTestDesc($"Check failed since the EPR mode capable field is not set to 0 at protocol index {pdMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        retVal = true;
                        objTestCase1.UpdateTestResult(TestResult.warning);
                        objTestCase1.UpdateTestDesc($"EPR mode capable field is set to 0 in the Discover ID message sent by UUT at protocol index {pdMsg.ActualGlobalIndex}");
                    }
                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.error);
                    objTestCase1.UpdateTestDesc($"SourceCap message is missing in the test case Bringup sequence");
                }
                // Packet details are mapped in both branches, so the result carries the message
                // location whether or not the bit matched.
                objTestCase1.MapPacketDetails(pdMsg, null, null, true);
            }
            catch (Exception EXCEP)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(EXCEP);
            }
            return retVal;
        }
    }
}
