/*
 * Runs a USB PD EPR source test over a captured trace, grading eight numbered assertions for each
 * supported PD mode found in the capture. Validate walks the modes, finds each mode's range of
 * atomic message sequences (AMS) and assertion packets, and hands them to
 * EPR_mode_Get_Source_Cap_message_and_Request_message_response. That method checks EPR capability,
 * EPR entry, cable-dependent VCONN and VDM handling and the EPR source caps, then the
 * Get_Source_Cap exchange. From there ValidateTstrRequestMessage inspects the tester's VCONN_Swap
 * message and ValidateHardResetMessage times the hard reset that follows. All message lookups read
 * port A's TotalmsgList, and several steps append entries to the shared m_ObjPD2Helper.IgnoreList
 * while validating.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases;
using static USB_PDModule.USBPD_Rev2.USBPDConfigHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case for the EPR source Get_Source_Cap and request-response scenario; the base class
    /// drives PreConfigure, Configure and Validate in turn, and this class overrides each of them.
    /// </summary>
    internal class TEST_PD_EPR_SRC3_12_EPR_mode_Get_Source_Cap_message_and_Request_message_response : USBPD_2_TestCase
    {
        #region
        /// <summary>
        /// Set to EPR by the constructor so the base class treats this case as an EPR-mode test.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }
        #endregion

        #region
        /// <summary>
        /// Passes the case details and both helpers to the base class, then fixes the PD mode and
        /// takes the firmware implementation flag from the host.
        /// </summary>
        public TEST_PD_EPR_SRC3_12_EPR_mode_Get_Source_Cap_message_and_Request_message_response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.EPR;
            // IsFWImple is read once, here, from the host's current test firmware setting.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #region
        /// <summary>
        /// Gate that lets the base pre-configuration run only when the VIF declares EPR support;
        /// any exception is logged and leaves the result false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool PreReturnValue = false;
            try
            {
                // When the VIF has no EPR support, base.PreConfigure is never called and false is
                // returned, so the case does not go on to configuration.
                bool verifyTs = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (verifyTs)
                {
                    PreReturnValue = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return PreReturnValue;

        }
        #endregion

        #region
        /// <summary>
        /// Sets the test condition count and queues the test-init command before handing over to
        /// the base configuration, whose result is returned.
        /// </summary>
        public override bool Configure()
        {
            bool ConfigReturnValue = false;
            try
            {
                // Two test conditions matches the two result containers Validate uses, one for the
                // first PD mode and one shared by all later modes.
                m_ObjPD2Helper.TestConditionCount = 2;
                // The command group is built before base.Configure so the test-init command is
                // already queued when the base configuration runs; its return value is not used
                // here.
                ConstructAfterPDCMessageGroup();
                ConfigReturnValue = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ConfigReturnValue;
        }
        #endregion

        #region
        /// <summary>
        /// Adds the physical-layer test-init command for this case to the command group, using the
        /// test id and the VIF captive-cable value.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool ConstructInitialMessageGroup = false;
            try
            {

                // The test id is derived from the fixed value 31 and this case's enum through
                // SetTestId, and that id is then passed to the init command.
                int iTestId = m_ObjPD2Helper.SetTestId(31, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(iTestId, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The local flag is never reassigned, so the method returns false whether or not the
            // command was added.
            return ConstructInitialMessageGroup;
        }
        #endregion

        #region

        /// <summary>
        /// EPR Get_Source_Cap test case as SRC initiator (4.4.6.1.2)
        /// </summary>
        public override PDTestResult Validate()
        {
            #region
            // Chunking details are updated before base.Validate so the base validation sees them
            // when it runs.
            m_ObjPD2Helper.Updatechunkdetails(true, true);
            base.Validate();
            // Registers a Type-C revision-mismatch ignore entry for the EPR enter success
            // sequence; it carries AMS index -1 rather than the index of a found sequence, unlike
            // the entries added later in this file.
            ComValIgnMod ignMsg = new ComValIgnMod(-1, true, CommonValTypeEn.Ign_REV_TypeCMisMached, false, null, false, AMSName.EPREnterSuccessSeq, MsgType.Unspecified, VDM_CMD.Unspecified);
            m_ObjPD2Helper.IgnoreList.Add(ignMsg);
            // Top-level result that collects one child result per PD mode; it is returned even if
            // an exception cut the loop short.
            PDTestResult tmpPrlRes = new PDTestResult("TEST_PD_EPR_SRC3_12_EPR_mode_Get_Source_Cap_message_and_Request_message_response", "");
            #endregion

            #region
            try
            {
                #region
                // Per-mode containers: the first mode's checks go under Rev3ChkSrc, and every
                // later mode's checks go under the one Rev3UnChkSrc object.
                PDTestResult r3ChkSrc = new PDTestResult("Rev3ChkSrc", "");
                PDTestResult r3UnChkSrc = new PDTestResult("Rev3UnChkSrc", "");
                PDTestResult objtestCase_Check1 = null, objtestCase_Check2 = null, objtestCase_Check3 = null, objtestCase_Check4 = null, objtestCase_Check5 = null, objtestCase_Check6 = null, objtestCase_Check7 = null, objtestCase_Check8 = null;
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Modes are taken in the dictionary's enumeration order, and the loop index
                // doubles as the mode index given to the range lookups below.
                List<KeyValuePair<int, PDModeDetails>> lstPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAMS = 0, iSpAMS = 0;
                int stAssert, spAssert;
                PD_Spec_Revision currSupportPDMode = PD_Spec_Revision.Rev_3;
                #region
                // One pass per supported mode; each pass builds fresh check results, finds that
                // mode's ranges, runs the checks and attaches the results.
                for (int iModeItr = 0; iModeItr < lstPDMode.Count; iModeItr++)
                {
                    PDTestResult unChk = null;
                    // For example, with two modes, pass 0 fills r3ChkSrc and pass 1 fills
                    // r3UnChkSrc; with three modes, passes 1 and 2 both add their checks to
                    // r3UnChkSrc.
                    if (iModeItr == 0)
                        unChk = r3ChkSrc;
                    else
                        unChk = r3UnChkSrc;

                    // Recreated on every pass so results from one mode never leak into the next;
                    // the second argument is the assertion id shown in the report.
                    objtestCase_Check1 = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.12#1");
                    objtestCase_Check2 = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.12#2");
                    objtestCase_Check3 = new PDTestResult("Vconn_Swap Message Response", "TEST.PD.EPR.SRC3.12#3");
                    objtestCase_Check4 = new PDTestResult("SOP1 Discover Identity Message", "TEST.PD.EPR.SRC3.12#4");
                    objtestCase_Check5 = new PDTestResult("EPR Entry Process check", "TEST.PD.EPR.SRC3.12#5");
                    objtestCase_Check6 = new PDTestResult("EPR_Source Capabilities Message", "TEST.PD.EPR.SRC3.12#6");
                    objtestCase_Check7 = new PDTestResult("EPR Source Capabilities Message", "TEST.PD.EPR.SRC3.12#7");
                    objtestCase_Check8 = new PDTestResult("HardReset Message", "TEST.PD.EPR.SRC3.12#8");

                    // Reset to -1 before the lookup fills them through the out parameters.
                    iStAMS = -1; iSpAMS = -1;
                    currSupportPDMode = lstPDMode[iModeItr].Value.rev;
                    // Gives the first and last AMS indices that belong to this mode within port
                    // A's AMS list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iModeItr, out iStAMS, out iSpAMS, lstAMS);
                    // Gives the packet range in the total message list used for assertion lookups,
                    // which is separate from the AMS range above.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iModeItr, out stAssert, out spAssert, totalmsgList);
                    // Note the argument order: the test-condition container comes after check 3,
                    // and the mode index goes last.
                    EPR_mode_Get_Source_Cap_message_and_Request_message_response(iStAMS, iSpAMS, objtestCase_Check1, objtestCase_Check2, objtestCase_Check3, unChk, objtestCase_Check4, objtestCase_Check5, objtestCase_Check6, objtestCase_Check7, objtestCase_Check8, stAssert, spAssert, iModeItr);
                    // Attaches the eight checks to this pass's container, skipping any that are
                    // null.
                    UpdateTestResult(unChk, objtestCase_Check1, objtestCase_Check2, objtestCase_Check3, objtestCase_Check4, objtestCase_Check5, objtestCase_Check6, objtestCase_Check7, objtestCase_Check8);
                    // The container is added again on every pass, so the shared later-mode
                    // container can appear more than once in the top-level result.
                    tmpPrlRes.AddTest(unChk);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "Latest changes ");
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            #endregion

            return tmpPrlRes;
        }
        #endregion

        #region
        /// <summary>
        /// Adds each non-null check result to the main result in assertion order 1 to 8; nothing
        /// happens when the main result is null.
        /// </summary>
        private void UpdateTestResult(PDTestResult mainTestRes, PDTestResult objtestCase_Check1, PDTestResult objtestCase_Check2, PDTestResult objtestCase_Check3, PDTestResult objtestCase_Check4, PDTestResult objtestCase_Check5, PDTestResult objtestCase_Check6, PDTestResult objtestCase_Check7, PDTestResult objtestCase_Check8)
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
                if (objtestCase_Check8 != null)
                    mainTestRes.AddTest(objtestCase_Check8);

            }
        }
        #endregion

        #region
        /// <summary>
        /// TO Validate TSTR Request Message Response
        /// </summary>
        private void ValidateTstrRequestMessage(int iStAMS, int iSpAMS, PDTestResult objTestCase, List<PDMessage> totalMsgList)
        {
            try
            {
                // Looks up a VCONN_Swap sequence on SOP within the given AMS range; the last
                // argument passed is false.
                GetDesiredAMS_Param getdesiredAMS_param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.VCONN_Swap, SOP_TYPE.SOP, false);
                AtomicMessageSequence tmpAMS = m_ObjPD2Helper.GetDesiredAMS(getdesiredAMS_param, true);
                if (tmpAMS != null)
                {
                    int iMsgIndex = tmpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // The index must fall within 0 to Count-1 of the passed list; anything else,
                    // including -1 for a missing message, fails the check.
                    if (iMsgIndex < 0 || !(iMsgIndex < totalMsgList.Count))
                    {
                        objTestCase.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        // Reads from the streamer's own list rather than the passed totalMsgList;
                        // in practice the caller passes that same port A list, so the index check
                        // above applies to it.
                        PDMessage tMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgIndex];
                        // The payload checks run only for a VCONN_Swap message; the packet mapping
                        // and hard reset check below run whatever the message type.
                        if (tMsg.msgType == MsgType.VCONN_Swap)
                        {
                            //to update first AMS to ignore list
                            AtomicMessageSequence getEprAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(tMsg.ActualGlobalIndex);
                            // The AMS that holds this message gets a header-length ignore entry
                            // keyed by its AMS index, so that sequence is exempt from that common
                            // check.
                            if (getEprAMS != null)
                            {
                                ComValIgnMod iComVal = new ComValIgnMod(getEprAMS.AmsIndex, true, CommonValTypeEn.Ign_HeadLen, false, null, false, AMSName.EPREnterSuccessSeq, MsgType.Unspecified, VDM_CMD.Unspecified);
                                m_ObjPD2Helper.IgnoreList.Add(iComVal);
                            }
                            // Each call compares one payload field with the expected value given
                            // as the third argument; the timing fields expect 0.100.
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.UUT_PlugIndicatation, 1, tMsg, 0, true);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.TstRolePreference, 0, tMsg, 0, true);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.TstCurrentMode, 0, tMsg, 0, true);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.tstVConnStatus, 1, tMsg, 0, true);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.TstSwapping, 0.100, tMsg, 0, true);// actual is 100ms
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.TstResponse, 0.100, tMsg, 0, true);
                            PDOElement ObjPDOElement = new PDOElement();

                            //validate TstEprResponse Vendor defined message response
                            UsbPDHelper.TryGetPayloadMsgElement(tMsg.PdoList, PDOEnum.TstEprResponse, out ObjPDOElement);
                            // Both 1 and 0 count as Pass for the EPR response field, so this check
                            // only rejects values outside those two.
                            if (ObjPDOElement.DecValue == 0x1)
                            {
                                objTestCase.UpdateTestResult(TestResult.Pass);

                            }
                            else if (ObjPDOElement.DecValue == 0x0)
                            {
                                objTestCase.UpdateTestResult(TestResult.Pass);

                            }
                            else
                            {
                                // Any other value leaves the outcome Incomplete rather than Fail.
                                objTestCase.UpdateTestResult(TestResult.Incomplete);
                            }
                        }

                        // Maps the located message into the report, then the hard reset timing
                        // check starts from this same message.
                        objTestCase.MapPacketDetails(tMsg, null, null, true, "Request message response from Tester:");
                        // The returned index is not used by this caller.
                        ValidateHardResetMessage(iStAMS, iSpAMS, objTestCase, iMsgIndex, tMsg);
                    }

                }

            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        #endregion

        #region
        /// <summary>
        /// Functionality to verify the entire packet is sent by DUT and TSTR 
        /// </summary>
        private int ValidateHardResetMessage(int iStAMS, int iSpAMS, PDTestResult objTestCase, int initMsgIndex, PDMessage initMsg)
        {
            // The hard reset sequence is searched on SOP, the same channel as the request
            // response.
            GetDesiredAMS_Param getdesiredAMS_param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.HardReset, SOP_TYPE.SOP, false);
            // The first lookup passes false; only when it finds nothing is the same lookup
            // repeated with true, further down, to tell an incomplete sequence from an absent one.
            AtomicMessageSequence tmpAMS = m_ObjPD2Helper.GetDesiredAMS(getdesiredAMS_param, false);
            if (tmpAMS != null)
            {
                // Only the sign of this index is checked; the message actually read comes from
                // FirstObtainedPDMsgIndex on the next step.
                int index = tmpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (index < 0)
                {
                    objTestCase.UpdateTestDesc("Unexpected error in the AMS sequence");
                    objTestCase.UpdateTestResult(TestResult.Incomplete);
                }
                else
                {
                    // Overwrites the incoming index, so the method returns the hard reset's first
                    // obtained index in this branch and the caller's index in the others.
                    initMsgIndex = tmpAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    PDMessage tMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[initMsgIndex];
                    if (tMsg.msgType == MsgType.HardReset)
                    {
                        // Keyed by the hard reset's global index rather than an AMS index, so the
                        // message-id check is skipped for that message inside the EPR enter
                        // success sequence.
                        ComValIgnMod iComVal = new ComValIgnMod(tMsg.ActualGlobalIndex, false, CommonValTypeEn.Ign_MsgID, false, null, false, AMSName.EPREnterSuccessSeq, MsgType.HardReset);
                        m_ObjPD2Helper.IgnoreList.Add(iComVal);

                        #region GetWithHardReset
                        // Describes the message to search for on SOP, with Hard_Reset as the
                        // secondary type.
                        ValidateMsgSeq valMsgseq = new ValidateMsgSeq(MsgType.Unspecified, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Hard_Reset);
                        // The search starts at the global index of the message the caller passed
                        // in, so only traffic after that message is considered.
                        PDMessage BeDutMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, valMsgseq, SOP_TYPE.SOP, null, initMsg.ActualGlobalIndex);
                        if (BeDutMsg != null)
                        {
                            double stopTime = BeDutMsg.dStopTime;
                            double HardresetTime = tMsg.dStopTime;
                            // Both stop times are in seconds; for example, a reference stop at
                            // 1.200 s and a hard reset stop at 1.210 s give 0.010.
                            double timeDiff = HardresetTime - stopTime;
                            // A gap above 0.015 s fails; the 0.010 example passes, and 0.020 would
                            // fail.
                            if (timeDiff > 0.015)
                            {
                                objTestCase.UpdateTestDesc(string.Format("{0} does not send {1} message within",OriginType.DUT.DeclaredName(),MsgType.HardReset.DeclaredName())+ string.Format( " tProtErrhardReset {0} message, obtained is {1} ms at protocol index {2}",0.015,timeDiff,initMsg.ActualGlobalIndex), -1, false);
                                objTestCase.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.Pass);
                                objTestCase.UpdateTestDesc(string.Format("{0} sent {1} message within {2}s", OriginType.DUT.DeclaredName(), MsgType.HardReset.DeclaredName(), Math.Round(timeDiff,5)));
                            }
                            // Both timestamps are appended whether the check passed or failed, so
                            // the report shows what the gap was measured between.
                            objTestCase.UpdateTestDesc(string.Format("Measured from {0}s to {1}s", stopTime, HardresetTime), -1, false);
                        }
                        else
                        {
                            // Reached when no reference message follows the initial message, so no
                            // timing can be measured.
                            objTestCase.UpdateTestDesc(string.Format("Check the {0} message for the {1} at protocol index {2}", MsgType.Unspecified.DeclaredName(), initMsg.msgType.DeclaredName(), initMsg.ActualGlobalIndex));
                            objTestCase.UpdateTestResult(TestResult.Fail);
                        }
                        #endregion
                        objTestCase.MapPacketDetails(tMsg);
                    }
                    else
                    {
                        // A sequence entry was found, but the message at its first index is not a
                        // hard reset.
                        objTestCase.UpdateTestResult(TestResult.Fail);
                        objTestCase.UpdateTestDesc(string.Format("{0} failed to send {1} message", OriginType.DUT.DeclaredName(), MsgType.HardReset.DeclaredName()));
                    }
                }

            }
            else
            {
                // A match on this second lookup is reported through UpdateInComplete_Seq, which
                // leaves the verdict to that helper; only a total miss is marked Fail here.
                tmpAMS = m_ObjPD2Helper.GetDesiredAMS(getdesiredAMS_param, true);
                if (tmpAMS != null)
                {
                    //check for incomplete seqi chart status
                    m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, tmpAMS);
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.Fail);
                    objTestCase.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message", OriginType.DUT.DeclaredName(), MsgType.HardReset.DeclaredName()));
                }
            }
            // Callers get either the hard reset's first obtained index or the index they passed
            // in, unchanged.
            return initMsgIndex;
        }
        #endregion

        #region
        /// <summary>
        /// Grades the assertions for one PD mode: asrt1 to asrt8 are the checks, testCondRes
        /// collects setup-level outcomes, stInd and spIndex bound the packet range, and i is the
        /// mode index.
        /// </summary>
        public void EPR_mode_Get_Source_Cap_message_and_Request_message_response(int iStAMS, int iSpAMS, PDTestResult asrt1Res, PDTestResult asrt2Res, PDTestResult asrt3Res,PDTestResult testCondRes, PDTestResult asrt4Res, PDTestResult asrt5Res,
            PDTestResult asrt6Res, PDTestResult asrt7Res, PDTestResult asrt8Res, int stInd,int spIndex, int i)
        {
            try
            {
                #region DeclareVariable
                // Keeps the mode's original AMS start, because iStAMS is moved later to the AMS
                // after the EPR_Mode message and the VDM check still needs the full range.
                int iStAMS1 = iStAMS;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int totalMsgListCount = totalMsgList.Count;
                #endregion

                #region EprModeRequest
                // Assertion 1 is graded inside the helper; its boolean decides whether assertions
                // 2 to 8 are checked at all.
                bool retVal = objEprSrcHelper.EPR_ModeCapable(asrt1Res, totalMsgList, i, false);
                if (retVal)
                {
                    // Finds the next EPR_Mode message within the mode's packet range; null here
                    // means the capture lacks it, so the test condition is marked Incomplete.
                    PDMessage msg = totalMsgList.GetNextAssertionMessage(stInd, MsgTypeSec.EPR_Mode, spIndex, 2);
                    if (msg == null)
                    {
                        testCondRes.UpdateTestResult(TestResult.Incomplete);
                        testCondRes.UpdateTestDesc("Incomplete capture. Please check the setup and re-run the test case");
                    }
                    else
                    {
                        // The AMS that follows the EPR_Mode message becomes the new start of the
                        // search range for every later lookup.
                        AtomicMessageSequence AMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAMS(msg.ActualGlobalIndex);
                        if (AMS == null)
                        {
                            testCondRes.UpdateTestResult(TestResult.Incomplete);
                            testCondRes.UpdateTestDesc("Incomplete capture, AMS is missing. Please check the setup and re-run the test case");
                        }
                        else
                        {
                            iStAMS = AMS.AmsIndex;
                            // Checks the EPR enter sequence and returns its AMS, which may be
                            // null; the later helpers receive that same AMS.
                            AtomicMessageSequence atmAmPort = m_ObjPD2Helper.CheckEPREnterSequence(iStAMS, iSpAMS, asrt2Res, testCondRes, true, true);
                            // The captive-cable VIF value has three handled states: True passes
                            // assertions 3 and 4 outright, False validates them, and Missing marks
                            // the test condition Incomplete.
                            if (m_ObjPD2Helper.IscaptiveCable.Value == Status.True)
                            {
                                asrt3Res.UpdateTestResult(TestResult.Pass);
                                asrt4Res.UpdateTestResult(TestResult.Pass);
                            }
                            else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.False)
                            {
                                asrt3Res.UpdateTestResult(TestResult.Pass);
                                // Uses the original range start in iStAMS1, so VDM traffic before
                                // the EPR_Mode message is included.
                                m_ObjPD2Helper.DUTVDMValidation(asrt4Res, atmAmPort, iStAMS1, iSpAMS);
                                // May change asrt3Res and retVal through ref; when no
                                // enter-sequence AMS was found, -1 is passed as its index.
                                objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref asrt3Res, ref retVal, atmAmPort?.AmsIndex ?? -1);
                            }
                            else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.Missing)
                            {
                                testCondRes.UpdateTestResult(TestResult.Incomplete);
                                testCondRes.UpdateTestDesc("Value for VIF field Captive cable is missing");
                            }
                            // Assertions 5 and 6 are graded from the enter-sequence AMS in every
                            // cable case, including Missing.
                            m_ObjPD2Helper.EPREnterSuccessSeqCheck(asrt5Res, atmAmPort);
                            m_ObjPD2Helper.EPRSourceCapValidation(asrt6Res, atmAmPort);
                            #region EPR_Source_Get_Source_Cap
                            // The Get_Source_Cap AMS is searched from the AMS after EPR_Mode up to
                            // the mode's end, on SOP.
                            GetDesiredAMS_Param getdesiredAMS_param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Get_Source_Cap, SOP_TYPE.SOP);
                            AtomicMessageSequence tmpAMS = m_ObjPD2Helper.GetDesiredAMS(getdesiredAMS_param, true);
                            if (tmpAMS != null)
                            {
                                // Element 0 holds the Get_Source_Cap message; -1 means it was not
                                // captured and leaves tMsg null.
                                int index = tmpAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage tMsg = null;
                                if (index != -1)
                                    tMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];

                                if (tMsg != null)
                                {
                                    // The DUT's reply is expected as element 1, so a sequence with
                                    // at most one element fails assertions 7 and 8 together.
                                    if(tmpAMS.ExpAMS.AmsElement.Count <= 1)
                                    {
                                        asrt7Res.UpdateTestDesc(string.Format("Check the DUT response for the {0} at the protocol index {1}", tMsg.msgType.DeclaredName(), tMsg.ActualGlobalIndex));
                                        asrt7Res.UpdateTestResult(TestResult.Fail);
                                        asrt8Res.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        // Element 1's index is read the same way as element 0's;
                                        // -1 leaves the reply null.
                                        int sIndex = tmpAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        PDMessage tMsg_2 = null;
                                        if (sIndex != -1)
                                        {
                                            tMsg_2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[sIndex];
                                        }
                                        if(tMsg_2 == null)
                                        {
                                            asrt7Res.UpdateTestDesc(string.Format("Check the DUT response for the {0} at the protocol index {1}", tMsg.msgType.DeclaredName(), tMsg.ActualGlobalIndex));
                                            asrt7Res.UpdateTestResult(TestResult.Fail);
                                            asrt8Res.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            // A Source_Capabilities reply passes assertion 7 and
                                            // leads on to the assertion 8 checks; any other reply
                                            // type fails both.
                                            if(tMsg_2.msgType == MsgType.Source_Capabilities)
                                            {
                                                asrt7Res.UpdateTestResult(TestResult.Pass);
                                                // Assertion 8 is graded only from here, using the
                                                // narrowed AMS range and the same total message
                                                // list.
                                                ValidateTstrRequestMessage(iStAMS, iSpAMS, asrt8Res, totalMsgList);
                                            }
                                            else
                                            {
                                                asrt7Res.UpdateTestResult(TestResult.Fail);
                                                asrt7Res.UpdateTestDesc(string.Format("DUT responded with {0} at protocol index {1} but expected is SourceCap", tMsg_2.msgType.DeclaredName(), tMsg_2.ActualGlobalIndex));
                                                asrt8Res.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                    }
                                  
                                }
                                else
                                {
                                    // Element 0 of the sequence was not captured, so both
                                    // assertions are left Incomplete rather than failed.
                                    asrt7Res.UpdateTestResult(TestResult.Incomplete);
                                    asrt7Res.UpdateTestDesc("Check the Get_Source_Capabilities AMS and confirm the failure");
                                    asrt8Res.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                asrt7Res.UpdateTestResult(TestResult.Incomplete);
                                asrt7Res.UpdateTestDesc("Check the Get_Source_Capabilities AMS and confirm the failure");
                                asrt8Res.UpdateTestResult(TestResult.Incomplete);
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    // Reached when EPR_ModeCapable returns false; assertion 1 keeps whatever that
                    // helper recorded and the other seven are marked NotValidated.
                    asrt2Res.UpdateTestResult(TestResult.NotValidated);
                    asrt3Res.UpdateTestResult(TestResult.NotValidated);
                    asrt4Res.UpdateTestResult(TestResult.NotValidated);
                    asrt5Res.UpdateTestResult(TestResult.NotValidated);
                    asrt6Res.UpdateTestResult(TestResult.NotValidated);
                    asrt7Res.UpdateTestResult(TestResult.NotValidated);
                    asrt8Res.UpdateTestResult(TestResult.NotValidated);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so any assertion not yet updated keeps its
                // initial state for this mode.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            #endregion

        }
    }
}
