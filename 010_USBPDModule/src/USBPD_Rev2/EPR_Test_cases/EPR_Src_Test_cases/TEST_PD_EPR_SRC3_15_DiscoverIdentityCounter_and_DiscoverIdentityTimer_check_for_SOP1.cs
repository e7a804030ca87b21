/*
 * Checks a captured USB PD EPR session for how the device under test handles SOP1
 * Discover_Identity, and grades five assertions: the EPR mode action field, the time from the
 * keep-alive GoodCRC to the first Discover_Identity, the total request count, and two gaps between
 * requests. PreConfigure decides from DUT type and the VIF and captive-cable checks whether the
 * test applies. Configure then builds the tester command group through
 * ConstructAfterPDCMessageGroup. After capture, Validate picks the relevant AMS for each PD mode
 * and passes it to ValidateDiscoverIDSOP1, which runs the private checks as a chain and marks
 * later assertions NotSupported or Fail when an earlier step returns false. All assertions are
 * gathered under a Rev3UnchkdSrc group inside the returned PDTestResult.
 */
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;

using static USB_PDModule.USBPD_Rev2.USBPDConfigHelper;
using static USB_PDModule.ModuleHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Configure builds the tester command group through m_ObjConfHelp. Validate reads the captured
    /// port A AMS list and message stream back through it, and m_ObjPD2Helper handles AMS lookup,
    /// the shared ignore list and result bookkeeping.
    /// </summary>
    class TEST_PD_EPR_SRC3_15_DiscoverIdentityCounter_and_DiscoverIdentityTimer_check_for_SOP1 : USBPD_2_TestCase
    {
        /// <summary>
        /// Declares EPR as the PD mode this case targets; the initializer sets it once and the
        /// setter can replace it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; } = SupportedPDMode.EPR;

        public TEST_PD_EPR_SRC3_15_DiscoverIdentityCounter_and_DiscoverIdentityTimer_check_for_SOP1(TestCaseDetails objtstCaseDetails,
            USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Reads the host's PDMCurrentTestFWImpl value once, when the instance is constructed.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns true only when the DUT is neither a sink nor an EPR sink, both applicability
        /// checks return true, and base.PreConfigure succeeds.
        /// </summary>
        public override bool PreConfigure()
        {
            // Starts false, so a sink DUT, a failed check or an exception all report the test as
            // not configured.
            bool retval = false;
            try
            {
                // Sink and EPR sink DUTs are excluded here; only other device types reach the VIF
                // and captive-cable checks.
                if (ModuleHelper.DUTType != USBPDDeviceType.Sink && ModuleHelper.DUTType != USBPDDeviceType.EPRSink)
                {
                    // Both helpers are called unconditionally and both receive ObjTestResults, so
                    // each can record its own outcome before the combined decision below.
                    bool IsTestAppl = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);

                    // incase of captive cable - Ignore the captive cable
                    bool IsTestApplicable = m_ObjPD2Helper.captiveCableCheck(ObjTestResults, true);

                    // base.PreConfigure runs only when both checks return true; otherwise retval
                    // stays false.
                    if (IsTestAppl && IsTestApplicable)
                        retval = base.PreConfigure();
                    else
                    {
                        // Leave the test as NS
                    }
                }
                else
                {
                    // For a sink-type DUT the result is set to NotSupported and the description
                    // names the DUT type that caused it.
                    ObjTestResults.UpdateTestResult(TestResult.NotSupported);
                    ObjTestResults.UpdateTestDesc(string.Format("{0} type is {1}", OriginType.DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller sees only the false return.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retval;
        }

        public override bool Configure()
        {
            // Starts false, so an exception in either step below reports the configuration as
            // failed.
            bool retval = false;
            try
            {
                // The condition count is set before the group is built and before base.Configure
                // runs, so both see a single test condition.
                m_ObjPD2Helper.TestConditionCount = 1;

                // The bool this returns is ignored, so a failure there shows only in the debug log
                // and base.Configure still runs.
                ConstructAfterPDCMessageGroup();
                retval = base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retval;
        }



        /// <summary>
        /// Registers the test id and adds the tester's test-init command to the group; it returns
        /// true only when both steps finish without an exception.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {
                // SetTestId turns this case's list entry and its enum into the numeric id carried
                // in the tester command.
                int TestId = m_ObjPD2Helper.SetTestId(PSTestList.TEST_PD_EPR_SRC3_15_DiscoverIdentityCounter_and_DiscoverIdentityTimer_check_for_SOP1, ObjTestCaseDetails.TestCaseEnum);

                // The captive-cable flag is passed as the second argument. Any exception from
                // reading it or from adding the command is caught below and leaves retVal false.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(TestId, m_ObjPD2Helper.IscaptiveCable.Value, true);

                retVal = true;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return retVal;
        }

        /// <summary>
        /// Post-capture evaluation. It registers ignore entries, then for each PD mode chooses the
        /// AMS to judge from the DUT type and grades the five assertions. After the loop it
        /// attaches the assertions to the main result.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Created outside the try so that a result is still returned after an exception.
            PDTestResult mainTestResult = new PDTestResult(this.GetType().Name, "");

            try
            {
                // base.Validate runs first; its return value is not used here.
                base.Validate();

                #region Ignore List

                // Ignore entry for the VDM_5_1_STD AMS with the AMS_MANDATORY validation type;
                // every other field is left at its Ignore or default value.
                ComValIgnMod comCheckIgnoreMod = new ComValIgnMod(
                     -1,
                     true,
                     CommonValTypeEn.AMS_MANDATORY,
                     false,
                     null,
                     false,
                     AMSName.VDM_5_1_STD,
                     MsgType.Ignore,
                     VDM_CMD.Ignore,
                     VDM_CMD_Type.Ignore);

                // Added to the helper's IgnoreList. Validate only adds entries to this list and
                // never removes them.
                m_ObjPD2Helper.IgnoreList.Add(comCheckIgnoreMod);

                #endregion

                // Parent group for all five assertions. It gets a verdict of its own here only on
                // the fallback path where the DUT never starts the SOP1 Discover_Identity AMS.
                PDTestResult rev3UntcheckSpecLimit = new PDTestResult("Rev3UnchkdSrc", "");
                // Declared outside the loop because they are attached after it. Each loop pass
                // replaces them, so only the objects built for the last PD mode reach the report.
                PDTestResult validateTestAssertion1 = null; PDTestResult validateTestAssertion2 = null; PDTestResult validateTestAssertion3 = null;
                PDTestResult validateTestAssertion4 = null; PDTestResult validateTestAssertion5 = null;

                // The port A AMS list and the full message list below form the captured trace that
                // every check searches.
                List<AtomicMessageSequence> amsSeq = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // Keyed by mode index; the loop below uses only its Count and walks indices 0 to
                // Count-1.
                Dictionary<int, PDModeDetails> dictPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // One pass per PD mode index. GetAMSStSpInd narrows stIndex and spIndex to that
                // mode's AMS window, and every GetDesiredAMS search below is bounded by that
                // window.
                for (int modeIndex = 0; modeIndex < dictPDMode.Count; modeIndex++)
                {
                    validateTestAssertion1 = new PDTestResult("EPR mode capable bit check", "TEST.PD.EPR.SRC3.15#1");
                    validateTestAssertion2 = new PDTestResult("DiscoverIdentity Command check", "TEST.PD.EPR.SRC3.15#2");
                    validateTestAssertion3 = new PDTestResult("nDiscoverIdentityCount check", "TEST.PD.EPR.SRC3.15#3");
                    validateTestAssertion4 = new PDTestResult("tReceive timer check", "TEST.PD.EPR.SRC3.15#4");
                    validateTestAssertion5 = new PDTestResult("tDiscoverIdentity timer check", "TEST.PD.EPR.SRC3.15#5");

                    // Both start at -1 and are overwritten through the out parameters of
                    // GetAMSStSpInd.
                    int stIndex = -1;
                    int spIndex = -1;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(modeIndex, out stIndex, out spIndex, amsSeq);

                    // AMS indices such as FirstObtainedPDMsgIndex and the values from GetObtIndex
                    // are used directly as positions in this list, so the AMS list and this list
                    // must describe the same capture.
                    List<PDMessage> listMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    GetDesiredAMS_Param getDesiredAMS_Param = null;

                    // DR_SWAP ignore entry with the AMS_RECOMMENDED type. Because it is added on
                    // every mode pass, several modes leave several copies in the list.
                    ComValIgnMod comCheckIgnoreMod_rcvMsgCheck = new ComValIgnMod(
                        -1,
                        false,
                        CommonValTypeEn.AMS_RECOMMENDED,
                        false,
                        null,
                        false,
                        AMSName.DR_SWAP_5_1_STD,
                        MsgType.Ignore,
                        VDM_CMD.Ignore,
                        VDM_CMD_Type.Ignore);

                    m_ObjPD2Helper.IgnoreList.Add(comCheckIgnoreMod_rcvMsgCheck);

                    // EPR source DUT: the gate is the first Accept anywhere in the trace, and its
                    // IsTesterMsg flag is passed to GetDesiredAMS as the second argument.
                    if (ModuleHelper.DUTType == USBPDDeviceType.EPRSource)
                    {
                        PDMessage pdMsgPDModeValue = listMsg.Find(x => x.msgType == MsgType.Accept);

                        if (pdMsgPDModeValue != null)
                        {
                            // Searches this mode's window for the EPR_DiscoverID AMS.
                            getDesiredAMS_Param = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.EPR_DiscoverID);

                            AtomicMessageSequence sopStdSeq = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, pdMsgPDModeValue.IsTesterMsg);
                            // With no such AMS, all five assertions fail and the description names
                            // the AMS that did not succeed.
                            if (sopStdSeq == null)
                            {
                                validateTestAssertion1.UpdateTestDesc(string.Format("{0} is not succeed", AMSName.EPR_DiscoverID.DeclaredName()));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, validateTestAssertion1, validateTestAssertion2,
                                    validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                            }
                            else
                            {
                                // The found AMS goes through the full chained check.
                                ValidateDiscoverIDSOP1(listMsg, validateTestAssertion1, validateTestAssertion2, validateTestAssertion3, validateTestAssertion4, validateTestAssertion5,
                                    sopStdSeq, stIndex, spIndex);
                            }
                        }
                    }

                    else
                    {
                        // Other source-side DUTs: the gate is the first EPR_Mode message anywhere
                        // in the trace. If none exists, sopStdSeq stays null and the fallback
                        // below runs.
                        PDMessage pdMsgPDModeValue = listMsg.Find(x => x.msgType == MsgType.EPR_Mode);

                        AtomicMessageSequence sopStdSeq = null;
                        if (pdMsgPDModeValue != null)
                        {
                            getDesiredAMS_Param = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.EPR_SP_5_1_STD);
                            // Looks for a successful EPR_SP_5_1_STD AMS within this mode's window.
                            sopStdSeq = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, pdMsgPDModeValue.IsTesterMsg, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.NotAttempted);
                        }

                        // Fallback when no EPR entry AMS was found. Only the SOP1
                        // Discover_Identity count and timers can be graded, so assertions 1 and 2
                        // end as NotSupported on both branches below.
                        if (sopStdSeq == null)
                        {
                            getDesiredAMS_Param = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.DiscoverID_SOP1_RDY, SOP_TYPE.SOP1);
                            // Searched on SOP1 with the second argument false, independent of any
                            // gate message.
                            AtomicMessageSequence sop1PrmSeq = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, false, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.NotAttempted);

                            if (sop1PrmSeq == null)
                            {
                                // The DUT never started the SOP1 Discover_Identity AMS, so the
                                // parent group fails as well as every assertion.
                                rev3UntcheckSpecLimit.UpdateTestResult(TestResult.Fail);
                                rev3UntcheckSpecLimit.UpdateTestDesc(string.Format("{0} failed to initiate the {1} command AMS", OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, validateTestAssertion1, validateTestAssertion2,
                                    validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                            }
                            else
                            {
                                List<PDMessage> discoverIDTotoalMsgList = null;
                                // The count check returns true only when it passed and no GoodCRC
                                // was recorded for the first request. Only then are the timers
                                // graded, using the request list it hands back through the ref
                                // argument.
                                bool IsWarn = ValidateDiscoverID_Count(sop1PrmSeq, validateTestAssertion3, listMsg, ref discoverIDTotoalMsgList);
                                if (IsWarn)
                                {
                                    ValidateDiscoverIDTimer(discoverIDTotoalMsgList, sop1PrmSeq, validateTestAssertion4, validateTestAssertion5, listMsg);
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion1, validateTestAssertion2);
                                }
                                else
                                {
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion1, validateTestAssertion2);
                                }
                            }
                        }
                        else
                        {
                            // pdMsgPDModeValue is non-null here, because sopStdSeq can only be set
                            // when it was found. An AMS that did not complete successfully
                            // triggers a second search that starts at that AMS's index with the
                            // fifth argument set to true; the null check below covers the case
                            // where that search fails.
                            if (sopStdSeq.AMSCompletionStatus != AMSStatus.Success)
                            {
                                getDesiredAMS_Param = new GetDesiredAMS_Param(sopStdSeq.AmsIndex, spIndex, AMSName.EPR_SP_5_1_STD);
                                sopStdSeq = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, pdMsgPDModeValue.IsTesterMsg, 0, AMSStatus.Success, true, true, AMSStatus_Secondary.NotAttempted);
                            }

                            if (sopStdSeq == null)
                            {
                                // The AMS name is formatted directly here, without DeclaredName as
                                // on the source branch.
                                validateTestAssertion1.UpdateTestDesc(string.Format("{0} is not succeed", AMSName.EPR_SP_5_1_STD));
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, validateTestAssertion1, validateTestAssertion2,
                                    validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                            }
                            else
                                ValidateDiscoverIDSOP1(listMsg, validateTestAssertion1, validateTestAssertion2, validateTestAssertion3, validateTestAssertion4, validateTestAssertion5,
                                    sopStdSeq, stIndex, spIndex);
                        }
                    }

                }
                // Runs after the loop, so these reflect the last mode processed. The group is then
                // attached to the main result.
                m_ObjPD2Helper.AddTestResult(rev3UntcheckSpecLimit, validateTestAssertion1);
                m_ObjPD2Helper.AddTestResult(rev3UntcheckSpecLimit, validateTestAssertion2);

                m_ObjPD2Helper.AddTestResult(rev3UntcheckSpecLimit, validateTestAssertion3);
                m_ObjPD2Helper.AddTestResult(rev3UntcheckSpecLimit, validateTestAssertion4);
                m_ObjPD2Helper.AddTestResult(rev3UntcheckSpecLimit, validateTestAssertion5);

                m_ObjPD2Helper.AddTestResult(mainTestResult, rev3UntcheckSpecLimit);
            }
            catch (Exception e)
            {
                // The error is logged with the method name and swallowed. mainTestResult is still
                // returned, possibly without the assertion group attached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }

            return mainTestResult;
        }

        /// <summary>
        /// Chained check for one EPR entry AMS. First the DUT's EPR_Mode action field, then the
        /// tester's Request, then the keep-alive GoodCRC, then the order of Discover_Identity
        /// against EPR_Mode, its start time, its count and its timers. Each step runs only when the
        /// one before it returned true; otherwise the assertions not yet graded are marked
        /// NotSupported or Fail. istAMSIndex and ispAMSIndex bound the first Discover_Identity
        /// search, and amsSequa.AmsIndex bounds the second.
        /// </summary>
        private void ValidateDiscoverIDSOP1(List<PDMessage> msgList, PDTestResult validateTestAssertion1, PDTestResult validateTestAssertion2,
            PDTestResult validateTestAssertion3, PDTestResult validateTestAssertion4, PDTestResult validateTestAssertion5,
            AtomicMessageSequence amsSequa, int istAMSIndex, int ispAMSIndex)
        {
            try
            {
                int modeIndex = 0;
                // GetObtIndex returns the protocol index of the EPR_Mode message obtained in this
                // AMS and writes its position within the AMS to modeIndex, which is then not used.
                int protocolIndex = amsSequa.ExpAMS.GetObtIndex(MsgType.EPR_Mode, out modeIndex, false);
                PDMessage objSrcPerOrtMsg = null;

                // error is reassigned once the DUT's EPR_Mode checks out, so the later warnings
                // name the sink's Request instead.
                string error = string.Format("{0} didn't send the {1} message", OriginType.DUT.DeclaredName(), MsgType.EPR_Mode.DeclaredName());
                // A protocol index of 0 is handled the same way as a negative one, that is, as not
                // found.
                if (protocolIndex > 0)
                {

                    PDMessage objPerEPRModeMsg = msgList[protocolIndex];

                    // The message at that index must really be an EPR_Mode sent by the DUT, not
                    // one sent by the tester.
                    if (objPerEPRModeMsg != null &&
                        objPerEPRModeMsg.msgType == MsgType.EPR_Mode &&
                        objPerEPRModeMsg.IsTesterMsg == false)
                    {
                        // A zero action field fails assertion 1. A true return, meaning the field
                        // is non-zero, lets the sink-side checks continue.
                        bool IsFail = EPR_Mode_Capable_check(validateTestAssertion1, objPerEPRModeMsg, TestResult.Fail);

                        if (IsFail)
                        {
                            int tempMIndex = 0;
                            // Same lookup for the sink's Request; the out index is reused as a
                            // scratch value and not read.
                            int sPerProtocol_Index = amsSequa.ExpAMS.GetObtIndex(MsgType.Request, out tempMIndex, false, false);
                            error = string.Format("{0} didn't send the {1} message", OriginType.Sink.DeclaredName(), MsgType.Request.DeclaredName());

                            if (sPerProtocol_Index > 0)
                            {
                                objSrcPerOrtMsg = msgList[sPerProtocol_Index];
                                // The message at that index must be a Request that the tester
                                // sent.
                                if (objSrcPerOrtMsg != null &&
                                    objSrcPerOrtMsg.msgType == MsgType.Request &&
                                    objSrcPerOrtMsg.IsTesterMsg == true)
                                {
                                    // Grades assertion 1 again against the tester's Request. A
                                    // zero field now gives Warning, and the description is
                                    // replaced with one naming the sink.
                                    IsFail = EPR_Mode_Capable_check(validateTestAssertion1, objSrcPerOrtMsg, TestResult.Warning);

                                    if (IsFail)
                                    {
                                        int goodCRC_protocolIndex = 0;
                                        bool isPartner = false;
                                        // Sink_EPR_KeepAlive must appear in this AMS; without it
                                        // assertions 2 to 5 fail.
                                        int commandIndex = amsSequa.ExpAMS.GetObtIndex(MsgType.Sink_EPR_KeepAlive, out tempMIndex, false, false);
                                        if (commandIndex < 0)
                                        {
                                            validateTestAssertion2.UpdateTestDesc(string.Format("{0} didn't send the {1} message",
                                                OriginType.DUT.DeclaredName(), MsgType.Sink_EPR_KeepAlive.DeclaredName()));
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, validateTestAssertion2, validateTestAssertion3,
                                                validateTestAssertion4, validateTestAssertion5);
                                        }
                                        else
                                        {
                                            // Validate that the tester sent a GoodCRC response for this message

                                            PDMessage pdMsgGoodCRC = PDStateMachine.VerifyGoodCRCresponse(msgList, MsgType.Sink_EPR_KeepAlive, commandIndex, false, out goodCRC_protocolIndex, out isPartner);

                                            // The GoodCRC that VerifyGoodCRCresponse finds for the
                                            // keep-alive at commandIndex must come from the
                                            // tester. Its stop time later serves as the reference
                                            // point for the first Discover_Identity.
                                            if (pdMsgGoodCRC != null && pdMsgGoodCRC.msgType == MsgType.GoodCRC && pdMsgGoodCRC.IsTesterMsg)
                                            {
                                                // validate explicit contract was established before sending Discover_Identity

                                                GetDesiredAMS_Param getDesiredAMS_Param = new GetDesiredAMS_Param(istAMSIndex, ispAMSIndex, AMSName.DiscoverID_SOP1_RDY, SOP_TYPE.SOP1);
                                                // This search starts at the mode's start index, so
                                                // it can find a SOP1 Discover_Identity AMS that
                                                // comes before EPR entry. It feeds the ordering
                                                // check and, later, the timer check.
                                                AtomicMessageSequence _discoverID_AMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, false, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.NotAttempted);

                                                // protocolIndex, the position of the DUT's EPR_Mode,
                                                // is compared with the start index of that
                                                // Discover_Identity AMS.
                                                bool IsWarn = CheckExplicit_Contract_Before_DiscoverID(validateTestAssertion2, _discoverID_AMS, protocolIndex);

                                                if (IsWarn)
                                                {

                                                    // Validate first Discover_Identity command time

                                                    getDesiredAMS_Param = new GetDesiredAMS_Param(amsSequa.AmsIndex, ispAMSIndex, AMSName.DiscoverID_SOP1_RDY, SOP_TYPE.SOP1);
                                                    // This second search starts at amsSequa's own AMS
                                                    // index rather than the mode start. Its result is
                                                    // used for the start-time and count checks.
                                                    AtomicMessageSequence discoverID_AMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, false, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.NotAttempted);

                                                    // True only when the first Discover_Identity request
                                                    // started less than 2 s from the end of the GoodCRC.
                                                    bool IsFail1 = ValidateDiscoverID_EPRSourceCableDiscoveryTime(msgList, pdMsgGoodCRC, discoverID_AMS, validateTestAssertion2);

                                                    if (IsFail1)
                                                    {
                                                        List<PDMessage> discoverIDTotoalMsgList = null;
                                                        // The count check looks at every DUT SOP1 request in
                                                        // the whole trace and returns the list it found
                                                        // through the ref argument.
                                                        bool IsWarn1 = ValidateDiscoverID_Count(discoverID_AMS, validateTestAssertion3, msgList, ref discoverIDTotoalMsgList);

                                                        if (IsWarn1)
                                                        {
                                                            // The timer check receives the AMS from the earlier
                                                            // mode-start search, while the count check received
                                                            // the later one.
                                                            ValidateDiscoverIDTimer(discoverIDTotoalMsgList, _discoverID_AMS, validateTestAssertion4, validateTestAssertion5, msgList);
                                                        }
                                                        else
                                                        {
                                                            // With no clean count pass, neither timer can be
                                                            // graded.
                                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion4, validateTestAssertion5);
                                                        }
                                                    }
                                                    else
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                                                }
                                                else
                                                {
                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                                                }
                                            }
                                            else
                                            {
                                                // The tester did not acknowledge the keep-alive, so
                                                // assertion 2 is only a Warning and the rest cannot
                                                // be judged.
                                                validateTestAssertion2.UpdateTestResult(TestResult.Warning);
                                                validateTestAssertion2.UpdateTestDesc(string.Format("{0} didn't send the {1} message",
                                                OriginType.Sink.DeclaredName(), MsgType.GoodCRC.DeclaredName()));
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The tester's Request had a zero action field; assertion
                                        // 1 already holds the Warning, and the rest are marked
                                        // NotSupported.
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion2, validateTestAssertion3,
                                        validateTestAssertion4, validateTestAssertion5);
                                    }
                                }
                                else
                                {
                                    // Reached when the message at the Request index is missing, is
                                    // not a Request, or was not sent by the tester. error names
                                    // the sink's Request here.
                                    validateTestAssertion1.UpdateTestDesc(error);
                                    validateTestAssertion1.UpdateTestResult(TestResult.Warning);
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion2, validateTestAssertion3,
                                        validateTestAssertion4, validateTestAssertion5);
                                }
                            }
                            else
                            {
                                // No Request was found in the AMS; the same Warning is given as
                                // when the message at the index does not match.
                                validateTestAssertion1.UpdateTestDesc(error);
                                validateTestAssertion1.UpdateTestResult(TestResult.Warning);
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion2, validateTestAssertion3,
                                        validateTestAssertion4, validateTestAssertion5);
                            }
                        }
                        else
                        {
                            // The DUT's EPR_Mode had a zero action field; assertion 1 already
                            // holds Fail.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion2, validateTestAssertion3,
                                    validateTestAssertion4, validateTestAssertion5);
                        }
                    }
                    else
                    {
                        // The message at the EPR_Mode index is not a DUT-sent EPR_Mode, so
                        // assertion 1 fails with the DUT-side message.
                        validateTestAssertion1.UpdateTestResult(TestResult.Fail);
                        validateTestAssertion1.UpdateTestDesc(error);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion2, validateTestAssertion3, validateTestAssertion4, validateTestAssertion5);
                    }
                }
                else
                {
                    // The AMS has no EPR_Mode at an index above zero.
                    validateTestAssertion1.UpdateTestResult(TestResult.Fail);
                    validateTestAssertion1.UpdateTestDesc(error);
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotSupported, validateTestAssertion2, validateTestAssertion3,
                            validateTestAssertion4, validateTestAssertion5);
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed; assertions not yet updated keep their previous state.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Reads the EPRModeData_Action field of the message's first data object. Zero gives the
        /// result the caller chose, which is Fail for the DUT and Warning for the tester; a
        /// non-zero value gives Pass and returns true. When no exception occurs, the description is
        /// rewritten with the value, the message type, the sender and the global index.
        /// </summary>
        private bool EPR_Mode_Capable_check(PDTestResult validationTestResult, PDMessage objMsg, TestResult result)
        {
            bool IsFail = false;
            try
            {
                // If reading PdoList[0] throws, the catch logs it and false is returned without
                // updating the result.
                uint eprModeBit = objMsg.PdoList[0].GetPDOElement(PDOEnum.EPRModeData_Action, "").ParamValue;

                if (eprModeBit == 0)
                {
                    validationTestResult.UpdateTestResult(result);
                }
                else
                {
                    validationTestResult.UpdateTestResult(TestResult.Pass);
                    IsFail = true;
                }

                // Sender label: tester messages are reported as Sink and all others as DUT.
                OriginType origin = OriginType.DUT;
                if (objMsg.IsTesterMsg)
                    origin = OriginType.Sink;                

                validationTestResult.UpdateTestDesc(string.Format("{0} set to {1} in {2} message sent by {3} at protocol index {4}", PDOEnum.EPRModeData_Action.DeclaredName(),
                     eprModeBit, objMsg.msgType.DeclaredName(), origin.DeclaredName(), objMsg.ActualGlobalIndex));

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return IsFail;
        }

        /// <summary>
        /// Measures from the tester GoodCRC's stop time to the start time of the first request in
        /// discoverID_AMS, and passes below 2 (seconds, as the description states). Example: a stop
        /// time of 3.40 and a start time of 4.15 give 0.75 and Pass, while a start time of 5.60
        /// gives 2.20 and Fail. Returns true only on Pass; a null AMS, a missing index or a message
        /// that does not match gives NotSupported.
        /// </summary>
        private bool ValidateDiscoverID_EPRSourceCableDiscoveryTime(List<PDMessage> totalMsgList, PDMessage pdMsgGoodCRC,
            AtomicMessageSequence discoverID_AMS, PDTestResult validationTestResult)
        {
            bool IsFail = false;
            try
            {
                if (discoverID_AMS != null)
                {
                    // The first element's obtained index is a position in totalMsgList; a negative
                    // value means nothing was captured for it.
                    int tempIndex = discoverID_AMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    if (tempIndex < 0)
                    {
                        validationTestResult.UpdateTestResult(TestResult.NotSupported);
                        validationTestResult.UpdateTestDesc(string.Format("{0} didn't send the {1} command",
                            OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    }
                    else
                    {
                        double tGoodCRCEndTime = pdMsgGoodCRC.dStopTime;

                        PDMessage pdMsgDIStart = totalMsgList[tempIndex];

                        // The message at that position must be an SOP1 Discover_Identity;
                        // otherwise the result is NotSupported.
                        if (pdMsgDIStart != null && pdMsgDIStart.vdmCmd == VDM_CMD.Discover_Identity &&
                            pdMsgDIStart.sopType == SOP_TYPE.SOP1)
                        {
                            double tDiscoverIDStartTime = pdMsgDIStart.dStartTime;

                            // Math.Abs means a request that starts slightly before the GoodCRC
                            // ends also counts as close.
                            double tDiff = Math.Abs(tGoodCRCEndTime - tDiscoverIDStartTime);

                            // Strict comparison: a gap of exactly 2 fails.
                            if (tDiff < 2)
                            {
                                IsFail = true;
                                validationTestResult.UpdateTestResult(TestResult.Pass);
                                validationTestResult.UpdateTestDesc(string.Format("{0} sent {1} message within the {2} s. Obtained time difference is {3} s",
                                    OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), 2u, Math.Round(tDiff, 3)));
                            }
                            else
                            {
                                validationTestResult.UpdateTestResult(TestResult.Fail);
                                validationTestResult.UpdateTestDesc(string.Format("{0} didn't sent the {1} {2} message within the {3} s. Obtained time difference is {4} s",
                                    OriginType.DUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), 2u, Math.Round(tDiff, 3)));
                            }
                        }
                        else
                        {
                            validationTestResult.UpdateTestResult(TestResult.NotSupported);
                            validationTestResult.UpdateTestDesc(string.Format("{0} didn't send the {1} command",
                            OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                        }
                    }
                }
                else
                {
                    validationTestResult.UpdateTestResult(TestResult.NotSupported);
                    validationTestResult.UpdateTestDesc(string.Format("{0} didn't send the {1} command",
                            OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return IsFail;
        }

        /// <summary>
        /// Counts every DUT-sent SOP1 Discover_Identity request in the whole trace, not only those
        /// inside discoverID_AMS. It fails when the count exceeds nDiscoverIdentityCount ×
        /// (nRetryCount_2_0 + 1). With hypothetical limits of 20 and 2, the cap is 60, so 61
        /// requests fail and 60 do not. Returns true only on Pass.
        /// </summary>
        private bool ValidateDiscoverID_Count(AtomicMessageSequence discoverID_AMS, PDTestResult validateTesteResult, List<PDMessage> totalMsgList,
            ref List<PDMessage> discoverIDTotalMsgList)
        {
            bool IsWarn = false;
            int count = 0;
            List<PDMessage> listDIdm = null;
            try
            {
                // Each counted attempt may be sent once plus nRetryCount_2_0 retries, hence the +
                // 1.
                count = PDSpecLimits.nDiscoverIdentityCount * ((PDSpecLimits.nRetryCount_2_0) + 1);

                // List.FindAll never returns null, so listDIdm is always a list, possibly empty.
                // With zero requests the count check passes on to the GoodCRC test.
                listDIdm = totalMsgList.FindAll(x => x.vdmCmd == VDM_CMD.Discover_Identity
                                               && x.vdmCmdType == VDM_CMD_Type.REQ
                                               && x.IsTesterMsg == false && x.sopType == SOP_TYPE.SOP1);

                if (listDIdm != null && listDIdm.Count > count)
                {
                    validateTesteResult.UpdateTestResult(TestResult.Fail);
                    validateTesteResult.UpdateTestDesc(string.Format("{0} retry the {1} command more than {2}. Obtained count {3}",
                        OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), count, listDIdm.Count));
                }
                else
                {
                    // Check that the tester didn't respond with GoodCRC to the retried message/s
                    if (discoverID_AMS.ExpAMS.AmsElement[0].GoodCRCInd < 0)
                    {
                        validateTesteResult.UpdateTestResult(TestResult.Pass);
                        validateTesteResult.UpdateTestDesc(string.Format("{0} retry the {1} command count is {2}",
                            OriginType.DUT.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), listDIdm.Count));
                        // True lets the caller go on to the timer checks.
                        IsWarn = true;
                    }
                    else
                    {
                        // A recorded GoodCRC means the tester answered, so no retries are
                        // expected. The Warning comes with a false return, which stops the timer
                        // checks.
                        validateTesteResult.UpdateTestResult(TestResult.Warning);
                        validateTesteResult.UpdateTestDesc(string.Format("{0} responded to {1} {2} {3} command",
                            OriginType.Sink.DeclaredName(), OriginType.DUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    }
                }
                // The caller receives the list on every path that does not throw; it is only used
                // when true is returned.
                discoverIDTotalMsgList = listDIdm;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return IsWarn;
        }

        /// <summary>
        /// Walks consecutive pairs in the request list from the count check. A pair with an
        /// EPR_Mode message between them by global index is skipped. An equal message ID means a
        /// retransmission, which is graded against 0.9 to 1.1 ms into assertion 4. A different ID
        /// means a new request, which is graded against 40 to 50 ms into assertion 5. Each graded
        /// pair overwrites the previous verdict, so the last graded pair decides each assertion.
        /// </summary>
        private void ValidateDiscoverIDTimer(List<PDMessage> discoverIDTotalMsgList, AtomicMessageSequence discoverID_AMS,
            PDTestResult validateTestResult1, PDTestResult validateTestResult2, List<PDMessage> totalMsgList)
        {
            try
            {
                // Only confirms that the AMS captured a first request; the pairs themselves come
                // from discoverIDTotalMsgList.
                int tempIndex = discoverID_AMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                if (tempIndex < 0)
                {
                    validateTestResult1.UpdateTestDesc(string.Format("{0} didn't send the {1} {2} command",
                        OriginType.DUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                    // Without a first request, both timer assertions fail together.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, validateTestResult1, validateTestResult2);
                }
                else
                {
                    // Holds the later message of the current pair; it is assigned before it is
                    // read on every path that uses it.
                    PDMessage pressDiscoverIDMsg = null;

                    // The loop index is a position in the filtered request list, not a protocol
                    // index in the full trace.
                    for (int protocolIndexDI = 0; protocolIndexDI < discoverIDTotalMsgList.Count; protocolIndexDI++)
                    {
                        if (discoverIDTotalMsgList[protocolIndexDI].msgType == MsgType.VDM &&
                            discoverIDTotalMsgList[protocolIndexDI].sopType == SOP_TYPE.SOP1 &&
                            discoverIDTotalMsgList[protocolIndexDI].vdmCmd == VDM_CMD.Discover_Identity &&
                            discoverIDTotalMsgList[protocolIndexDI].vdmCmdType == VDM_CMD_Type.REQ)
                        {
                            PDMessage prevDiscoverIDMsg = discoverIDTotalMsgList[protocolIndexDI];

                            // The last request has no successor, so the walk stops there.
                            if (protocolIndexDI + 1 < discoverIDTotalMsgList.Count)
                                pressDiscoverIDMsg = discoverIDTotalMsgList[protocolIndexDI + 1];
                            else
                                break;

                            // Global indices bound the search, so only an EPR_Mode strictly
                            // between the two requests causes the pair to be skipped.
                            PDMessage objDFPMsg = totalMsgList.Find(x => x.msgType == MsgType.EPR_Mode
                            && x.ActualGlobalIndex > prevDiscoverIDMsg.ActualGlobalIndex
                            && x.ActualGlobalIndex < pressDiscoverIDMsg.ActualGlobalIndex);

                            if (objDFPMsg == null)
                            {
                                // Stays NotSupported only until one of the two branches below
                                // assigns Pass or Fail.
                                TestResult overAllResult = TestResult.NotSupported;

                                // The gap runs from the end of the earlier request to the start of
                                // the later one, scaled by PDSpecLimits.Thousand into the
                                // millisecond units of the bounds. For example, a scaled gap of
                                // 1.0 passes the retransmission window and 45.0 passes the
                                // new-request window.
                                double tDiff = Math.Abs(pressDiscoverIDMsg.dStartTime - prevDiscoverIDMsg.dStopTime) * PDSpecLimits.Thousand;

                                // An equal msgID marks a retransmission of the same request.
                                if (pressDiscoverIDMsg.msgID == prevDiscoverIDMsg.msgID)
                                {
                                    // Both bounds are inclusive: 0.9 and 1.1 pass, while 1.2
                                    // fails.
                                    if (tDiff <= 1.1 && tDiff >= 0.9)
                                    {
                                        overAllResult = TestResult.Pass;
                                    }
                                    else
                                    {
                                        overAllResult = TestResult.Fail;
                                    }

                                    // Overwrites assertion 4 for each retransmission pair, so the
                                    // last pair decides it.
                                    validateTestResult1.UpdateTestResult(overAllResult);
                                    validateTestResult1.UpdateTestDesc(string.Format("[{0}]{1} sent current {2} {3}. Expected time difference between protocol indices ", overAllResult.DeclaredName(), OriginType.DUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()) +
                                        string.Format("{0} and {1} is between {2} ms and {3} ms. Obtained time difference is {4} ms",
                                       prevDiscoverIDMsg.ActualGlobalIndex, pressDiscoverIDMsg.ActualGlobalIndex,
                                       0.9, 1.1, Math.Round(tDiff, 3)));
                                }
                                // coping with new messages
                                else
                                {
                                    // Only tDiscoverIdentity is checked here
                                    if (tDiff >= 40.0 && tDiff <= 50.0)
                                    {
                                        overAllResult = TestResult.Pass;
                                    }
                                    else
                                    {
                                        overAllResult = TestResult.Fail;
                                    }

                                    // Overwrites assertion 5 for each new-request pair; a gap of
                                    // 39.9 fails and exactly 40.0 passes.
                                    validateTestResult2.UpdateTestResult(overAllResult);
                                    validateTestResult2.UpdateTestDesc(string.Format("[{0}]{1} sent current {2} {3}. Expected time difference between protocol indices ", overAllResult.DeclaredName(), OriginType.DUT.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()) +
                                        string.Format("{0} and {1} is between min={2} ms and max={3} ms. Obtained time difference {4}ms",
                                       prevDiscoverIDMsg.ActualGlobalIndex, pressDiscoverIDMsg.ActualGlobalIndex,
                                       40.0, 50.0, Math.Round(tDiff, 3)));
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception part-way through the walk leaves the verdicts from the pairs
                // already graded.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Returns true and passes assertion 2 when sourCap_Index, the EPR_Mode protocol index, is
        /// greater than the start index of the Discover_Identity AMS, that is, when that AMS began
        /// earlier. Example: EPR_Mode at 120 with an AMS start at 85 passes, while equal indices
        /// fail. A null AMS fails with an AMS-not-found description, and this method has no
        /// exception handling of its own.
        /// </summary>
        private bool CheckExplicit_Contract_Before_DiscoverID(PDTestResult validateMainTestResult, AtomicMessageSequence discoverIDAMS, int sourCap_Index)
        {
            bool IsPass = false;

            if (discoverIDAMS != null)
            {
                // Strict comparison: an AMS that starts at the same index as EPR_Mode counts as
                // not before it.
                if (sourCap_Index > discoverIDAMS.GlobalStIndex)
                {
                    IsPass = true;
                    validateMainTestResult.UpdateTestResult(TestResult.Pass);
                    validateMainTestResult.UpdateTestDesc(string.Format("{0} sent {1} {2} Command before establishing Explicit contract ", OriginType.DUT.DeclaredName(),
                        SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                }
                else
                {
                    validateMainTestResult.UpdateTestResult(TestResult.Fail);
                    validateMainTestResult.UpdateTestDesc(string.Format("{0} didn't sent {1} {2} Command before establishing Explicit contract ", OriginType.DUT.DeclaredName(),
                        SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()));
                }
            }
            else
            {
                validateMainTestResult.UpdateTestResult(TestResult.Fail);
                validateMainTestResult.UpdateTestDesc(string.Format("{0} AMS is not found", AMSName.DiscoverID_SOP1_RDY.DeclaredName()));
            }
            return IsPass;
        }
    }
}
