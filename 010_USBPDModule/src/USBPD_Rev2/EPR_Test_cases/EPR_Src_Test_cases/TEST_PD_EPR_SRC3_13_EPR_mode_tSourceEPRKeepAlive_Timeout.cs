/*
 * Checks a captured USB PD session in which a source enters EPR mode. It then verifies that the
 * unit sends a Hard Reset within the tSourceEPRKeepAlive limits after the last GoodCRC.
 * PreConfigure gates the run on the EPR license and a VIF check of EPR support. Configure sets two
 * test conditions and queues the test-init command. Validate walks each captured PD mode and
 * builds seven assertion results for it, then hands them to
 * Validate_Interrupt_by_EPR_Get_Sink_Cap, which fills them from the port A message and AMS lists.
 * Ignore rules added along the way go into the shared IgnoreList of m_ObjPD2Helper, so they also
 * affect the common validation that runs through that helper.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.Helpers;
using USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    class TEST_PD_EPR_SRC3_13_EPR_mode_tSourceEPRKeepAlive_Timeout : USBPD_2_TestCase
    {
        #region Members
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion
        #region CONSTRUCTOR
        public TEST_PD_EPR_SRC3_13_EPR_mode_tSourceEPRKeepAlive_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
          : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SelvaDex.SupportedPDMode.PD_HDR;
            // Taken from the firmware host's current test implementation setting when the test
            // object is built.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion CONSTRUCTOR
        #region Methods
        /// <summary>
        /// Returns true only when the EPR license is present, the VIF EPR-support check passes and
        /// base.PreConfigure succeeds. An exception is logged and yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool blResult = false;

            try
            {
                // Without the license the test is marked Not Applicable with a reason, rather than
                // failed.
                bool b_EPR_License = ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.EPR);
                if (b_EPR_License)
                {
                    // ObjTestResults is handed to the helper, so when this check returns false the
                    // recorded outcome is whatever the helper wrote; nothing is written here on
                    // that path.
                    bool EPR_CableChk = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                    if (EPR_CableChk)
                    {
                        blResult = base.PreConfigure();
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.testResultNotApplicable);
                    ObjTestResults.UpdateTestDesc("EPR license is not available.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blResult;
        }

        /// <summary>
        /// The count of two matches the two test-condition results built in Validate, one for the 3
        /// A cable and one for the 5 A cable.
        /// </summary>
        public override bool Configure()
        {
            bool bResult = false;

            try
            {
                m_ObjPD2Helper.TestConditionCount = 2;
                // The command group is built before base.Configure and its return value is
                // ignored, so a failure inside it only shows up as a logged exception.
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
                // The test ID comes from the EPR_PartnerRespondToOperativeVconn PDC case combined
                // with this test's enum, and is then used for the queued command.
                int iTestID = m_ObjPD2Helper.SetTestId((int)PDCTestCases.EPR_PartnerRespondToOperativeVconn, ObjTestCaseDetails.TestCaseEnum);
                // The captive-cable status is read directly through .Value, so it must already be
                // known when Configure runs.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(iTestID, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Returns a result named after this class holding one parent result per test condition. If
        /// an exception occurs, it is logged and the result is returned with whatever modes were
        /// added before it.
        /// </summary>
        public override PDTestResult Validate()
        {
            m_ObjPD2Helper.Updatechunkdetails();
            base.Validate();
            // An index of -1 makes this rule apply across the capture: EPR_Source_Capabilities
            // inside ChunkData sequences is ignored by common validation. The per-AMS rule further
            // down uses a real AMS index instead.
            var EprSourceCapIgnore = new ComValIgnMod(-1, true, CommonValTypeEn.PreDefinedMessageValid, false, null, false, AMSName.ChunkData, MsgType.EPR_Source_Capabilities, VDM_CMD.PD_Identity_Request, VDM_CMD_Type.VDM_REQ_INIT);

            m_ObjPD2Helper.IgnoreList.Add(EprSourceCapIgnore);
            PDTestResult modeTestRes = new PDTestResult(this.GetType().Name, "");
            try
            {
                // Mode 0 reports under the 3 A cable condition and every later mode under the 5 A
                // one. With three captured modes, for example, modes 1 and 2 both append their
                // checks into the 5 A result.
                PDTestResult mainTestResASrc = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.EPR_CableOperates3A), "");
                PDTestResult mainTestResAVS = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.VIF_CableOperates5A), "");

                List<AtomicMessageSequence> totalAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Modes are taken in dictionary order, and the loop position i, not the dictionary
                // key, is what the index lookups below receive.
                List<KeyValuePair<int, PDModeDetails>> modeDet = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAMS = 0, iSpAMS = 0;
                PD_Spec_Revision spRev = PD_Spec_Revision.PD_Full_Rev3p2;
                // ELEMENT VERIFICATION;

                for (int i = 0; i < modeDet.Count; i++)
                {
                    PDTestResult mainTestRes = null;
                    if (i == 0)
                        mainTestRes = mainTestResASrc;
                    else
                        mainTestRes = mainTestResAVS;
                    // New assertion objects are made per mode, so modes that share one parent
                    // result still get separate sets of seven checks.
                    PDTestResult objtestCase_Check1 = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.13#1");
                    PDTestResult objtestCase_Check2 = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.13#2");
                    PDTestResult objtestCase_Check3 = new PDTestResult("Vconn_Swap Message Response", "TEST.PD.EPR.SRC3.13#3");
                    PDTestResult objtestCase_Check4 = new PDTestResult("SOP1 Discover Identity Message", "TEST.PD.EPR.SRC3.13#4");
                    PDTestResult objtestCase_Check5 = new PDTestResult("EPR_Mode Enter_Succeeded Message", "TEST.PD.EPR.SRC3.13#5");
                    PDTestResult objtestCase_Check6 = new PDTestResult("EPR_Source_Capabilities Message", "TEST.PD.EPR.SRC3.13#6");
                    PDTestResult objtestCase_Check7 = new PDTestResult("HardReset Message", "TEST.PD.EPR.SRC3.13#7");

                    iStAMS = -1;
                    iSpAMS = -1;
                    spRev = modeDet[i].Value.rev;
                    // Gives the AMS window for mode i in iStAMS/iSpAMS and the matching
                    // message-index window in stInd/spIndex; both windows bound every search made
                    // for this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, totalAMS, false);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int stInd, out int spIndex, totalMsgList, false);
                    // When a GiveChangeDisableEPR_Mode sequence lies in this mode's window,
                    // EPR_Source_Capabilities in that specific AMS is always ignored by common
                    // validation.
                    GetDesiredAMS_Param getAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.GiveChangeDisableEPR_Mode, SOP_TYPE.SOP_INVALID, false, false, false);

                    AtomicMessageSequence newWindowAMS = m_ObjPD2Helper.GetDesiredAMS(getAMS_Param);
                    if (newWindowAMS != null)
                    {
                        var Step3Ignore = new ComValIgnMod(newWindowAMS.AmsIndex, true, CommonValTypeEn.MsgAlwaysIgnore, false, null, false, AMSName.None, MsgType.EPR_Source_Capabilities, VDM_CMD.PD_Identity_Request, VDM_CMD_Type.VDM_REQ_INIT);
                        m_ObjPD2Helper.IgnoreList.Add(Step3Ignore);
                    }
                    // Results are written into the passed objects, which are then attached to the
                    // parent in order 1 to 7 before the parent is added to the returned result.
                    Validate_Interrupt_by_EPR_Get_Sink_Cap(iStAMS, iSpAMS, objtestCase_Check1, objtestCase_Check2, objtestCase_Check3, mainTestRes, objtestCase_Check4, objtestCase_Check5, objtestCase_Check6, objtestCase_Check7, stInd, spIndex, i);
                    UpdateTestResult(mainTestRes, objtestCase_Check1, objtestCase_Check2, objtestCase_Check3, objtestCase_Check4, objtestCase_Check5, objtestCase_Check6, objtestCase_Check7);
                    modeTestRes.AddTest(mainTestRes);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return modeTestRes;
        }

        /// <summary>
        /// Attaches each non-null check to mainTestRes in the fixed order 1 to 7; a null parent
        /// means nothing is attached.
        /// </summary>
        private void UpdateTestResult(PDTestResult mainTestRes,
            PDTestResult objtestCase_Check1,
            PDTestResult objtestCase_Check2,
            PDTestResult objtestCase_Check3,
            PDTestResult objtestCase_Check4,
            PDTestResult objtestCase_Check5,
            PDTestResult objtestCase_Check6,
            PDTestResult objtestCase_Check7)
        {
            if (mainTestRes != null)
            {
                if (objtestCase_Check1 != null)
                    mainTestRes.AddTest(objtestCase_Check1);
                if (objtestCase_Check2 != null)
                    mainTestRes.AddTest(objtestCase_Check2);
                if (objtestCase_Check3 != null)
                    mainTestRes.AddTest(objtestCase_Check3);
                if (objtestCase_Check4 != null)
                    mainTestRes.AddTest(objtestCase_Check4);
                if (objtestCase_Check5 != null)
                    mainTestRes.AddTest(objtestCase_Check5);
                if (objtestCase_Check6 != null)
                    mainTestRes.AddTest(objtestCase_Check6);
                if (objtestCase_Check7 != null)
                    mainTestRes.AddTest(objtestCase_Check7);
            }
        }

        /// <summary>
        /// Fills the seven checks for mode i. Check 1 is EPR mode capability. The EPR_Capabilities
        /// test-condition message then locates the EPR entry sequence, which drives checks 2 to 6.
        /// Check 7 covers the negotiation status and the Hard Reset timing. Each early return marks
        /// the test condition as a missing case.
        /// </summary>
        public void Validate_Interrupt_by_EPR_Get_Sink_Cap(int iStAMS, int iSpAMS, PDTestResult asrt1Res,
            PDTestResult asrt2Res,PDTestResult asrt3Res, PDTestResult testCondRes, PDTestResult asrt4Res,
            PDTestResult asrt5Res, PDTestResult asrt6Res, PDTestResult asrt7Res,  int stInd, int spIndex, int i)
        {
            try 
            {
                // Keeps the original window start, because iStAMS is replaced below by the AMS
                // found after the test-condition message; the VDM check still receives this
                // original start.
                int iSpAMSinner = iStAMS;

                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int totalMsgListCnt = totalMsgList.Count;

                // When the mode is not EPR capable, checks 2 to 7 become Not Applicable instead of
                // failed, and check 1 keeps the helper's own verdict.
                bool eprCap = objEprSrcHelper.EPR_ModeCapable(asrt1Res, totalMsgList, i);
                if (eprCap)
                {
                    // Searches messages stInd to spIndex for the EPR_Capabilities message that
                    // marks the test condition; without it the capture is reported as incomplete.
                    PDMessage testCondtMsg = totalMsgList.GetNextAssertionMessage(stInd, MsgTypeSec.EPR_Capabilities, spIndex, 2);
                    if (testCondtMsg == null)
                    {
                        testCondRes.UpdateTestResult(TestResult.testResultMissingCase);
                        testCondRes.UpdateTestDesc("Incomplete capture. Please check the setup and re-run the test case");
                        return;
                    }

                    // The AMS looked up from that message's global index becomes the new start, so
                    // the entry-sequence search only covers what follows the test condition.
                    AtomicMessageSequence parentAMS1 = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAMS(testCondtMsg.ActualGlobalIndex);
                    if (parentAMS1 == null)
                    {
                        testCondRes.UpdateTestResult(TestResult.testResultMissingCase);
                        testCondRes.UpdateTestDesc("Incomplete capture, AMS is missing. Please check the setup and re-run the test case");
                        return;
                    }
                    iStAMS = parentAMS1.AmsIndex;

                    // Records check 2 and may also write to the test condition; a null result
                    // leaves checks 3 to 7 as Not Tested.
                    var EntrySeqObject = m_ObjPD2Helper.CheckEPREnterSequence(iStAMS, iSpAMS, asrt2Res, testCondRes);
                    if (EntrySeqObject == null)
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, asrt3Res, asrt4Res, asrt5Res, asrt6Res, asrt7Res);
                        testCondRes.UpdateTestResult(TestResult.testResultMissingCase);
                        testCondRes.UpdateTestDesc("Incomplete capture, EPR enter sequence is missing. Please check the setup and re-run the test case");
                        return;
                    }
                    // With a captive cable, checks 3 and 4 pass directly. Otherwise the Vconn swap
                    // check runs first and the captive status is read again: NotSupported runs the
                    // SOP' VDM check over the original window start, and NotApplicable reports the
                    // VIF field as missing.
                    if (m_ObjPD2Helper.IscaptiveCable.Value == Status.Supported)
                    {
                        asrt3Res.UpdateTestResult(TestResult.Passed);
                        asrt4Res.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        // asrt3Res and eprCap are passed by ref, so the Passed result set below
                        // lands on whatever object the helper leaves in asrt3Res.
                        objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref asrt3Res, ref eprCap, EntrySeqObject.AmsIndex);
                        if (m_ObjPD2Helper.IscaptiveCable.Value == Status.NotSupported)
                        {
                            asrt3Res.UpdateTestResult(TestResult.Passed);
                            m_ObjPD2Helper.DUTVDMValidation(asrt4Res, EntrySeqObject, iSpAMSinner, iSpAMS);
                        }
                        else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.NotApplicable)
                        {
                            testCondRes.UpdateTestResult(TestResult.testResultMissingCase);
                            testCondRes.UpdateTestDesc("Value for VIF field Captive cable is missing");
                        }
                    }
                    // Checks 5 and 6 both work from the entry sequence object returned above.
                    m_ObjPD2Helper.EPREnterSuccessSeqCheck(asrt5Res, EntrySeqObject);
                    m_ObjPD2Helper.EPRSourceCapValidation(asrt6Res, EntrySeqObject);
                    // A negotiation child that did not finish successfully is reported through
                    // UpdateInComplete_Seq, and a missing child fails check 7 outright.
                    AtomicMessageSequence eprNeg = EntrySeqObject.GetDesiredChildList(AMSName.EPRNegotiation, SOP_TYPE.SOP_INVALID);
                    if (eprNeg != null)
                    {
                        if (eprNeg.AMSCompletionStatus != AMSStatus.Finished_Successfully)
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(asrt7Res, eprNeg);
                        }
                        else
                        {
                            asrt7Res.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {
                        asrt7Res.UpdateTestResult(TestResult.testResultFailed);
                        asrt7Res.UpdateTestDesc($"Check the {AMSName.EPRNegotiation.DeclaredName()} and confirm the failure");
                    }

                    // CP13 and Step11Validation both add to check 7 after the negotiation verdict.
                    // The check therefore gathers the negotiation status, the CP13 result and the
                    // Hard Reset timing.
                    objEprSrcHelper.CP13(iSpAMS, asrt7Res, eprNeg);


                    // The entry sequence is passed as Step11Validation's eprNeg parameter, so its
                    // completion status and AMS index anchor the Hard Reset search.
                    Step11Validation(iSpAMS, asrt7Res, EntrySeqObject, totalMsgList);
                }
                else
                {
                    asrt2Res.UpdateTestResult(TestResult.testResultNotApplicable);
                    asrt3Res.UpdateTestResult(TestResult.testResultNotApplicable);
                    asrt4Res.UpdateTestResult(TestResult.testResultNotApplicable);
                    asrt5Res.UpdateTestResult(TestResult.testResultNotApplicable);
                    asrt6Res.UpdateTestResult(TestResult.testResultNotApplicable);
                    asrt7Res.UpdateTestResult(TestResult.testResultNotApplicable);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the ExplicitContract_EPR sequence in the window and takes the captured message
        /// index of its first expected element. That index must lie strictly between 0 and
        /// totalMsgListCnt: with 120 messages, 1 to 119 are accepted, while 0 or 120 fail the test
        /// condition. A tester-sent EPR_Mode message of type EPR_Mode_Enter then has its Action
        /// field checked for 5 and its Data field for 0.
        /// </summary>
        private void ValidateEPRModeExitMessage(int iStAMS, int iSpAMS, PDTestResult asrt7Res, PDTestResult testCondRes, ref int totalMsgListCnt)
        {
            GetDesiredAMS_Param getWin_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.ExplicitContract_EPR, SOP_TYPE.SOP_INVALID, false, false, false);
            AtomicMessageSequence newAspAMS = m_ObjPD2Helper.GetDesiredAMS(getWin_Param, true);
            if (newAspAMS != null)
            {
                int newWinMsgInd = newAspAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (newWinMsgInd <= 0 || newWinMsgInd >= totalMsgListCnt)
                {
                    testCondRes.UpdateTestResult(TestResult.testResultFailed);
                    testCondRes.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                    return;
                }

                PDMessage newWinMsgInd_msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[newWinMsgInd];
                // All three conditions must hold; any other message at that index fails check 7.
                if (newWinMsgInd_msg.msgType == MsgType.EPR_Mode && newWinMsgInd_msg.msgTypeSec == MsgTypeSec.EPR_Mode_Enter && newWinMsgInd_msg.IsTesterMsg)
                {
                    m_ObjPD2Helper.CheckPDOElement(asrt7Res, PDOEnum.Action, 0x05, newWinMsgInd_msg,0, true, $"Action field set to 5 at protocol index {newWinMsgInd_msg.ActualGlobalIndex}");
                    m_ObjPD2Helper.CheckPDOElement(asrt7Res, PDOEnum.Data, 0x00, newWinMsgInd_msg, 0, true, $"Data field set to 0 at protocol index {newWinMsgInd_msg.ActualGlobalIndex}");
                    asrt7Res.MapPacketDetails(newWinMsgInd_msg, null, null, true, "EPR_Mode Exit message");
                }
                else
                {
                    asrt7Res.UpdateTestResult(TestResult.testResultFailed);
                    asrt7Res.UpdateTestDesc("Tester/UUT failed to send the EPR_Mode message");
                }
            }
        }


        /// <summary>
        /// Fails check 3 when the enter sequence holds a ChunkData child, quoting that child's
        /// global start index, and passes it otherwise. A null sequence leaves the check untouched.
        /// </summary>
        private void Step7Validation(PDTestResult asrt3Res, AtomicMessageSequence eprEnter)
        {
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param getDispChunk_Param = new GetDesiredAMS_Param(AMSName.ChunkData, SOP_TYPE.SOP_INVALID, false, false, false);
                    AtomicMessageSequence DispChunkAMS = eprEnter.GetDesiredChildList(getDispChunk_Param);
                    if (DispChunkAMS != null)
                    {
                        asrt3Res.UpdateTestResult(TestResult.testResultFailed);
                        asrt3Res.UpdateTestDesc($"DUT initiates Vconn swap message. {UsbPDHelper.PacketDesc}{DispChunkAMS.GlobalStIndex}");
                    }
                    else
                    {
                        asrt3Res.UpdateTestResult(TestResult.Passed);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Needs a Pass_or_EPR_Source_Caps message anywhere from index 0, then reads the EPR mode
        /// capable flag from the first Source_Capabilities message. Only a set flag returns true; a
        /// missing message or an empty list gives a failed or missing-case result and returns
        /// false.
        /// </summary>
        private bool EPR_ModeCapable(PDTestResult objTestCase1, List<PDMessage> totalMsgList)
        {
            bool SrcInit = false;
            try
            {
                if (totalMsgList.Count > 0)
                {
                    PDMessage srcEPRCap = null;
                    srcEPRCap = totalMsgList.GetNextAssertionMessage(0, MsgTypeSec.Pass_or_EPR_Source_Caps);
                    if (srcEPRCap != null)
                    {
                        ValidateMsgSeq valStruct = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP_INVALID, 0, MsgTypeSec.SrcCap_Extended);
                        PDMessage srcCAps = m_ObjPD2Helper.objHelper.GetPDMsgFromList(totalMsgList, valStruct, 0);
                        if (srcCAps != null)
                        {
                            // The flag is bit 23 of the first PDO: raw data 0x00800000 shifts down
                            // to 1 and passes, while 0x007FFFFF gives 0 and fails.
                            var EprModecap = ((srcCAps.PdoList[0].PdoRawData >> 23) & 0x01);
                            if (EprModecap == 0x00)
                            {
                                objTestCase1.UpdateTestResult(TestResult.testResultFailed);
                                objTestCase1.UpdateTestDesc("Check failed since the EPR mode capable field is set to 0 in the Source Capabilities message sent by UUT during the bring up procedure");
                            }
                            else
                            {
                                SrcInit = true;
                                objTestCase1.UpdateTestResult(TestResult.Passed);
                            }
                        }
                        else
                        {
                            objTestCase1.UpdateTestResult(TestResult.testResultFailed);
                            objTestCase1.UpdateTestDesc("Check the SourceCap message in Bringup sequence");
                        }
                    }
                    else
                    {
                        objTestCase1.UpdateTestResult(TestResult.testResultMissingCase);
                        objTestCase1.UpdateTestDesc("Test condition capture is missing");
                    }
                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.testResultMissingCase);
                    objTestCase1.UpdateTestDesc($"Check the PD message count and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return SrcInit;
        }

        /// <summary>
        /// Looks for a successfully finished EPR_HardReset sequence between eprNeg's AMS index and
        /// spAMS, then times the gap from the last GoodCRC before the Hard Reset to the Hard Reset
        /// itself. A missing or unfinished eprNeg is a missing case; a missing Hard Reset sequence
        /// or message is a failure.
        /// </summary>
        private void Step11Validation(int spAMS, PDTestResult testRes, AtomicMessageSequence eprNeg, List<PDMessage> msgLst)
        {
            try
            {
                if (eprNeg != null)
                {
                    if (eprNeg.AMSCompletionStatus == AMSStatus.Finished_Successfully)
                    {
                        GetDesiredAMS_Param getHrst_Param = new GetDesiredAMS_Param(eprNeg.AmsIndex, spAMS,
                         AMSName.EPR_HardReset, SOP_TYPE.HARD_RESET, false, false, false);
                        AtomicMessageSequence hardRstSeq = m_ObjPD2Helper.GetDesiredAMS(getHrst_Param, false, 0, AMSStatus.Finished_Successfully, false);
                        if (hardRstSeq != null)
                        {
                            // ElementAtOrDefault turns an index outside the list into null, which
                            // is then reported as no Hard Reset.
                            int LastMsgIndex = hardRstSeq.ExpAMS.GetObtIndex(MsgType.HardReset, out int stInd, false, false);
                            PDMessage HardRst = msgLst.ElementAtOrDefault(LastMsgIndex);
                            if (HardRst != null)
                            {
                                //ignore Hard Reset as it is issued earlier and should not be checked again
                                var HardRstIgnore = new ComValIgnMod(LastMsgIndex, false, CommonValTypeEn.MsgCategory, false, null, false, AMSName.None, MsgType.HardReset, VDM_CMD.PD_Identity_Request, VDM_CMD_Type.VDM_REQ_INIT);
                                m_ObjPD2Helper.IgnoreList.Add(HardRstIgnore);

                                testRes.MapPacketDetails(HardRst, null, null, true, "");
                                // Scans the whole list from the end and keeps the latest
                                // control-message GoodCRC whose global index is below the Hard
                                // Reset's.
                                PDMessage ltSrcGoodCrc = msgLst.FindLast(x => x.m_MsgCategory == MsgCatagory.Control_Message && x.msgType == MsgType.GoodCRC &&
                                    x.msgType != MsgType.Get_Source_Cap && x.msgType != MsgType.Get_Source_Cap_Extended && x.ActualGlobalIndex < HardRst.ActualGlobalIndex);

                                if (ltSrcGoodCrc != null && ltSrcGoodCrc.msgType == MsgType.GoodCRC)
                                {
                                    // The spec limits are in seconds and are multiplied by 1000
                                    // before being passed, so a limit of 1 s becomes 1000; the
                                    // measured interval runs from that GoodCRC to the Hard Reset.
                                    m_ObjPD2Helper.ValidateTimeDiff(testRes, ltSrcGoodCrc, HardRst, (PDSpecLimits.tSourceEPRKeepAliveMinSec * 1000), (PDSpecLimits.tSourceEPRKeepAliveMaxSec * 1000),
                                        true);
                                }
                                else
                                {
                                    testRes.UpdateTestResult(TestResult.testResultFailed);
                                    testRes.UpdateTestDesc($"GoodCRC for the last message in the last AMS before {MsgType.HardReset.DeclaredName()} message was not found");
                                }
                            }
                            else
                            {
                                testRes.UpdateTestResult(TestResult.testResultFailed);
                                testRes.UpdateTestDesc("UUT failed to initiate Hard reset message.");
                            }
                        }
                        else
                        {
                            testRes.UpdateTestResult(TestResult.testResultFailed);
                            testRes.UpdateTestDesc("UUT failed to initiate Hard reset message");
                        }
                    }
                    else
                    {
                        testRes.UpdateTestResult(TestResult.testResultMissingCase);
                        testRes.UpdateTestDesc("EPR negotiation is missing");
                    }
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.testResultMissingCase);
                    testRes.UpdateTestDesc("EPR negotiation is missing");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion Methods
    }
}
