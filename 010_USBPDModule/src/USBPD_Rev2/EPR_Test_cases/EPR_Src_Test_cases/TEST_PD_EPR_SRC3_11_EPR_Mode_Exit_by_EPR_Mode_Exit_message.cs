/*
 * Checks a captured USB PD session in which an EPR-capable source under test enters EPR mode and
 * is then taken out of it by an EPR_Mode Exit message. PreConfigure runs only when the VIF reports
 * EPR support. Configure sets one test condition and queues a test-id command for the controller.
 * Validate walks each supported PD mode, finds its AMS range and assertion-packet range, and
 * passes them to InterruptEPRPDCbyEPRExit, which fills seven assertion results in order. The
 * MsgLst field is assigned in Validate and read by InterruptEPRPDCbyEPRExit, so Validate must run
 * before that method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
using NorveVo.AMS_validation;


namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    class TEST_PD_EPR_SRC3_11_EPR_Mode_Exit_by_EPR_Mode_Exit_message : USBPD_2_TestCase
    {
        //PD Capabilities
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Port A message list shared between Validate, which assigns it, and
        /// InterruptEPRPDCbyEPRExit, which searches it for the EPR mode request; it stays null
        /// until Validate runs.
        /// </summary>
        List<PDMessage> MsgLst = null;

        public TEST_PD_EPR_SRC3_11_EPR_Mode_Exit_by_EPR_Mode_Exit_message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            bool bResult = false;
            try
            {
                // The VIF EPR-support check gates setup: when it is false, base.PreConfigure is
                // skipped and false is returned. An exception is logged and also yields false.
                bool isEPRCapable = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (isEPRCapable)
                    bResult = base.PreConfigure();
                else
                    return bResult;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }
        public override bool Configure()
        {
            bool bResult = false;
            try
            {
                // Only one test condition is set, matching the single testCond1 result that
                // Validate builds.
                m_ObjPD2Helper.TestConditionCount = 1;
                // Queues the test-specific controller setup before base.Configure runs; the
                // boolean it returns is not used, so Configure's result comes only from
                // base.Configure.
                ConstructAfterPDCMessageGroup();
                bResult = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bResult = false;
            try
            {
                //Set the Controllers mode specific to Test
                int iRet = m_ObjPD2Helper.SetTestId(0x0015, ObjTestCaseDetails.TestCaseEnum);
                // The value returned by SetTestId is passed on with the current captive cable
                // status when the test-init command is added to the group.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(iRet, m_ObjPD2Helper.IscaptiveCable.Value, true);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        public override PDTestResult Validate()
        {
            m_ObjPD2Helper.Updatechunkdetails(true, true);
            //Ignore the PDO for Assertion messages
            base.Validate();
            // This ignore entry goes into the helper's shared IgnoreList before the per-mode loop,
            // which adds further entries tied to specific AMS indexes.
            ComValIgnMod vscIgnore = new ComValIgnMod(-1, true, CommonValTypeEn.EPR_MODE_ENTER_RES);
            m_ObjPD2Helper.IgnoreList.Add(vscIgnore);
            //Create test case result
            PDTestResult objTestResults = new PDTestResult(nameof(TEST_PD_EPR_SRC3_11_EPR_Mode_Exit_by_EPR_Mode_Exit_message), "");
            // The single test-condition result; its title comes from the EPR source helper for
            // CBL_TestCond1.
            PDTestResult testCond1 = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.CBL_TestCond1), "");
            try
            {
                //Get the AMS list
                List<AtomicMessageSequence> AMSLst = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                //Get Supported Modes
                List<KeyValuePair<int, PDModeDetails>> SupportedModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                PDTestResult EPRModeCap = null;
                PDTestResult EPRModeMsgRcvd = null;
                PDTestResult CaptibleCable = null;
                PDTestResult SOP1DiscoverIdenfity = null;
                PDTestResult EPRModeEnterSucceded = null;
                PDTestResult EPRSourceCap = null;
                PDTestResult HRAftrEPRModeState = null;
                MsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int stInd = 0;
                int spInd = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.NA;
                //Iterate for Desired number of time
                for (int i = 0; i < SupportedModes.Count; i++)
                {
                    // Each supported mode gets fresh assertion objects, so results from one mode
                    // are never written into another mode's entries.
                    EPRModeCap = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.11#1");
                    EPRModeMsgRcvd = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.11#2");
                    CaptibleCable = new PDTestResult("VIF field Captive_Cable is set to Yes", "TEST.PD.EPR.SRC3.11#3");
                    SOP1DiscoverIdenfity = new PDTestResult("SOP1 Discover Identity message", "TEST.PD.EPR.SRC3.11#4");
                    EPRModeEnterSucceded = new PDTestResult("EPR_Mode Enter_Succeeded message", "TEST.PD.EPR.SRC3.11#5");
                    EPRSourceCap = new PDTestResult("EPR_Source_Capabilities message", "TEST.PD.EPR.SRC3.11#6");
                    HRAftrEPRModeState = new PDTestResult("EPR Mode Hard_Reset signal", "TEST.PD.EPR.SRC3.11#7");

                    // Both indexes are reset to -1 before GetAMSStSpInd fills them through out
                    // parameters for mode i.
                    stInd = -1;
                    rev = SupportedModes[i].Value.rev;
                    spInd = -1;
                    //Get Valid AMS index based on supported revision
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stInd, out spInd, AMSLst);

                    //Get the assertion message range
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int AssertStInd, out int AssertSpInd, MsgLst);

                    //Search for the EPR Mode Enter Succeeded AMS sequence
                    GetDesiredAMS_Param SrchAMS = new GetDesiredAMS_Param(stInd, spInd, AMSName.EPR_Src_Coll_EnterSucceed_CG, SOP_TYPE.SOP);
                    // Looks for the EPR enter-succeeded collision sequence on SOP, only within the
                    // AMS range of the current mode.
                    AtomicMessageSequence objMatchingAMSinst = m_ObjPD2Helper.GetDesiredAMS(SrchAMS);

                    //Setting Res_DR_Swap message as IgnoreList
                    if (objMatchingAMSinst != null)
                    {
                        // When that sequence is present, the ignore entry is tied to its AmsIndex
                        // instead of the -1 used for the entry added before the loop.
                        ComValIgnMod vscIgnoreEnter = new ComValIgnMod(objMatchingAMSinst.AmsIndex, true, CommonValTypeEn.EPR_ENTER_RESET_MODE_DR_SWAP_RESPONSE);
                        m_ObjPD2Helper.IgnoreList.Add(vscIgnoreEnter);
                    }
                    PDTestResult TC1Res = null;
                    // The first supported mode reports under testCond1, the only condition this
                    // test defines.
                    if (i == 0)
                    {
                        TC1Res = testCond1;
                    }
                    else
                    {
                        TC1Res.UpdateTestResult(TestResult.Warning);
                        TC1Res.UpdateTestDesc("Testcase has only one Test Condition");
                    }
                    // Passes both the AMS range (stInd..spInd) and the assertion-packet range
                    // (AssertStInd..AssertSpInd), because the callee searches messages and AMSs
                    // separately.
                    InterruptEPRPDCbyEPRExit(stInd, spInd, EPRModeCap, EPRModeMsgRcvd, CaptibleCable, SOP1DiscoverIdenfity, EPRModeEnterSucceded, EPRSourceCap, HRAftrEPRModeState, TC1Res, AssertStInd, AssertSpInd, i);
                    // Sub-results are attached only after InterruptEPRPDCbyEPRExit has updated
                    // them, so they hold their final status and description.
                    TC1Res.AddTest(EPRModeCap);
                    TC1Res.AddTest(EPRModeMsgRcvd);
                    TC1Res.AddTest(CaptibleCable);
                    TC1Res.AddTest(SOP1DiscoverIdenfity);
                    TC1Res.AddTest(EPRModeEnterSucceded);
                    TC1Res.AddTest(EPRSourceCap);
                    TC1Res.AddTest(HRAftrEPRModeState);
                    objTestResults.AddTest(TC1Res);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
            }
            // Exceptions are only logged, so the result holds whatever conditions were added
            // before the failure.
            return objTestResults;
        }
        /// <summary>
        /// Runs the assertions for one mode in sequence. It confirms EPR capability, finds the
        /// UUT's request for EPR mode, and locates the enter sequence after it. It then checks the
        /// captive cable path, enter-succeeded, and the EPR source caps. Finally it checks the exit
        /// message and the hard reset. Any early return leaves a warning on testCondRes and the
        /// remaining assertions unchanged or NotTested.
        /// </summary>
        public void InterruptEPRPDCbyEPRExit(int iStAMS, int iSpAMS, PDTestResult objTestCase1, PDTestResult asrt2Res, PDTestResult asrt3Res, PDTestResult objtestCase4, PDTestResult asrt5Res, PDTestResult asrt6Res, PDTestResult asrt7Res, PDTestResult testCondRes, int stInd, int spIndex, int i)
        {

            try
            {
                // Keeps the original AMS start, because iStAMS is moved forward below;
                // DUTVDMValidation still needs the full range from the first AMS.
                int stAMS = iStAMS;
                //Message count
                List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // This count is the upper bound that ValidateEPRModeExitMessage uses when checking
                // a packet index.
                int iMsgCnt = TotalmsgList.Count;

                // The capability check uses the mode index i and records its outcome in
                // objTestCase1 (assertion 1).
                bool bEPRModeCapable = objEprSrcHelper.EPR_ModeCapable(objTestCase1, TotalmsgList, i, false);
                if (bEPRModeCapable)
                {
                    // Searches the assertion-packet range of this mode for the AskForEprMode
                    // message; a null result means the capture lacks the request, and the test
                    // stops with a warning.
                    PDMessage objMsgIndtoRespEPRMod = MsgLst.GetNextAssertionMessage(stInd, MsgTypeSec.AskForEprMode, spIndex, 2);

                    if (objMsgIndtoRespEPRMod == null)
                    {
                        testCondRes.UpdateTestResult(TestResult.Warning);
                        testCondRes.UpdateTestDesc("Incomplete capture. Please check the setup and re-run the test case");
                        return;
                    }

                    //Get the next AMS from EPRMOde msg
                    AtomicMessageSequence Child = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAMS(objMsgIndtoRespEPRMod.ActualGlobalIndex, 0);
                    //Incomplete capture
                    if (Child == null)
                    {
                        testCondRes.UpdateTestResult(TestResult.Warning);
                        testCondRes.UpdateTestDesc("Incomplete capture, AMS is missing. Please check the setup and re-run the test case");
                        return;
                    }
                    else
                    {
                        // Later AMS searches start at the AMS following the EPR mode request, so
                        // sequences captured before the request are not matched.
                        iStAMS = Child.AmsIndex;//Initialize the stAMS with the new one
                    }

                    // A null result marks assertions 3 to 7 NotTested; assertion 2 is left as
                    // CheckEPREnterSequence set it.
                    AtomicMessageSequence EPRMode = m_ObjPD2Helper.CheckEPREnterSequence(iStAMS, iSpAMS, asrt2Res, testCondRes, true, true);
                    if (EPRMode == null)
                    {
                        asrt3Res.UpdateTestResult(TestResult.NotTested);
                        objtestCase4.UpdateTestResult(TestResult.NotTested);
                        asrt5Res.UpdateTestResult(TestResult.NotTested);
                        asrt6Res.UpdateTestResult(TestResult.NotTested);
                        asrt7Res.UpdateTestResult(TestResult.NotTested);
                        testCondRes.UpdateTestResult(TestResult.Warning);
                        testCondRes.UpdateTestDesc("Incomplete capture, EPR enter sequence is missing. Please check the setup and re-run the test case");
                        return;
                    }
                    // Three cases by captive cable status: Yes marks assertions 3 and 4
                    // NotImplemented; No runs the VCONN swap check and then the VDM check over
                    // stAMS..iSpAMS; NotResponded adds a warning about the missing VIF value.
                    if (m_ObjPD2Helper.IscaptiveCable.Value == Status.Yes)
                    {
                        asrt3Res.UpdateTestDesc($"Captive_Cable value is {m_ObjPD2Helper.IscaptiveCable.Value.DeclaredName()}");
                        asrt3Res.UpdateTestResult(TestResult.NotImplemented);
                        objtestCase4.UpdateTestResult(TestResult.NotImplemented);
                    }
                    else
                    {
                        // EPRMode is not null here, since a missing enter sequence returns
                        // earlier with a warning.
                        objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref asrt3Res, ref bEPRModeCapable, EPRMode.AmsIndex);
                        if (m_ObjPD2Helper.IscaptiveCable.Value == Status.No)
                        {
                            asrt3Res.UpdateTestResult(TestResult.NotImplemented);
                            asrt3Res.UpdateTestDesc($"Captive_Cable value is {m_ObjPD2Helper.IscaptiveCable.Value.DeclaredName()}");
                            m_ObjPD2Helper.DUTVDMValidation(objtestCase4, EPRMode, stAMS, iSpAMS);
                        }
                        else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.NotResponded)
                        {
                            asrt3Res.UpdateTestDesc($"Captive_Cable value is {m_ObjPD2Helper.IscaptiveCable.Value.DeclaredName()}");
                            testCondRes.UpdateTestResult(TestResult.Warning);
                            testCondRes.UpdateTestDesc("Value for VIF field Captive cable is missing");
                        }
                    }

                    //EPR Mode Enter Succeeded message
                    m_ObjPD2Helper.EPREnterSuccessSeqCheck(asrt5Res, EPRMode);

                    //EPR Source capability message
                    m_ObjPD2Helper.EPRSourceCapValidation(asrt6Res, EPRMode);
                    // The EPR_Mode_Entry_CG child of the enter sequence is passed to CP13 together
                    // with assertion 7.
                    AtomicMessageSequence EPREntryFlow = EPRMode.GetDesiredChildList(AMSName.EPR_Mode_Entry_CG, SOP_TYPE.SOP);
                    //EPR_Mode Exit message
                    objEprSrcHelper.CP13(iSpAMS, asrt7Res, EPREntryFlow);
                    // The exit check runs before the hard reset check, and both write to asrt7Res.
                    ValidateEPRModeExitMessage(iStAMS, iSpAMS, asrt7Res, testCondRes, ref iMsgCnt);

                    //Hard Reset handling
                    m_ObjPD2Helper.HardResetAfterEPRExit(iSpAMS, asrt7Res, iStAMS, true);
                }
                else
                {
                    // When the UUT is not EPR capable, every assertion except the first is
                    // NotTested; the first keeps the result set by EPR_ModeCapable.
                    asrt2Res.UpdateTestResult(TestResult.NotTested);
                    asrt3Res.UpdateTestResult(TestResult.NotTested);
                    objtestCase4.UpdateTestResult(TestResult.NotTested);
                    asrt5Res.UpdateTestResult(TestResult.NotTested);
                    asrt6Res.UpdateTestResult(TestResult.NotTested);
                    asrt7Res.UpdateTestResult(TestResult.NotTested);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Finds the EPR exit collision sequence in the range and reads the packet index of its
        /// first expected element. That index must fall in 1..count-1; with 500 messages, an index
        /// of 0 or 500 fails the test condition. If no exit sequence is found, nothing is recorded
        /// here.
        /// </summary>
        private void ValidateEPRModeExitMessage(int iStAMS, int iSpAMS, PDTestResult asrt7Res, PDTestResult testCondRes, ref int totalMsgListCount)
        {
            GetDesiredAMS_Param SrchAMS = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Src_Coll_Exit_CG, SOP_TYPE.SOP);
            AtomicMessageSequence objEPRModeExit = m_ObjPD2Helper.GetDesiredAMS(SrchAMS, true);
            if (objEPRModeExit != null)
            {
                int nextMsgInd = objEPRModeExit.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (nextMsgInd <= 0 || nextMsgInd >= totalMsgListCount)
                {
                    testCondRes.UpdateTestResult(TestResult.Fail);
                    testCondRes.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                }
                else
                {
                    PDMessage msg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[nextMsgInd];
                    // The packet must be a Data EprMode message with IsTesterMsg set; its Action
                    // field is then checked for 5 and its Data field for 0, with the packet's
                    // global index in each description.
                    if (msg2.msgType == MsgType.Data && msg2.msgTypeSec == MsgTypeSec.EprMode && msg2.IsTesterMsg)
                    {
                        m_ObjPD2Helper.CheckPDOElement(asrt7Res, (PDOEnum)260, 5.0, msg2, 0, true, $"Action field set to 5 at protocol index {msg2.ActualGlobalIndex}");
                        m_ObjPD2Helper.CheckPDOElement(asrt7Res, (PDOEnum)261, 0.0, msg2, 0, true, $"Data field set to 0 at protocol index {msg2.ActualGlobalIndex}");
                        asrt7Res.MapPacketDetails(msg2, null, null, true, "EPR_Mode Exit message");
                    }
                    else
                    {
                        // Any other message at that index fails assertion 7.
                        asrt7Res.UpdateTestResult(TestResult.Fail);
                        asrt7Res.UpdateTestDesc("Tester/UUT failed to send the EPR_Mode message");
                    }
                }
            }
        }
    }
}
