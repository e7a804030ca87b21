/*
 * Checks a Fast Role Swap in PD3 mode where no GoodCRC is matched to the unit's PS_RDY.
 * PreConfigure gates the test on the DUT type and on the VIF initial-sink FR_Swap capability. On
 * the non-firmware path, Configure builds an after-PDC message group first. Validate grades three
 * checks per PD mode on the firmware path: the unit's FR_Swap timing after the tester's FRS
 * signal, its PS_RDY timing, and a Hard_Reset or Cable_Reset from the unit within 0.015 capture
 * time units. Each mode's three results go into a SubRes, which is added to the main result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using NorveVo.AMS_validation;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// Overrides the PreConfigure, Configure, Validate and ConstructAfterPDCMessageGroup steps of
    /// USBPD_2_TestCase. Configure calls ConstructAfterPDCMessageGroup itself on the non-firmware
    /// path.
    /// </summary>
    class TEST_PD_FRS_SNK3_7_GoodCRC_Not_Sent_in_Response_to_PS_RDY : USBPD_2_TestCase
    {
        /// <summary>
        /// Fixed to PD3 in the constructor, and Validate labels its result "PD3 Mode" to match.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// FR_Swap current capability as initial sink, filled by reference in
        /// ConstructAfterPDCMessageGroup. It stays null until then, and the casts to FRSwap there
        /// throw if the helper leaves it null.
        /// </summary>
        private FRSwap? frSwapSinkCapabilities = null;
        public TEST_PD_FRS_SNK3_7_GoodCRC_Not_Sent_in_Response_to_PS_RDY(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
            base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // Selects the path for Configure and Validate. It is true when this test's enum is in
            // the helper's firmware-implemented list; then Configure skips the message group and
            // Validate runs ValidationChanges_FirmwareConfig.
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
        }

        /// <summary>
        /// On the firmware path this returns true whatever base.Configure returns. Otherwise it
        /// builds the after-PDC group and the tester fields first and returns base.Configure's
        /// result. Any exception yields false.
        /// </summary>
        public override bool Configure()
        {
            bool bRet = false;
            try
            {
                if (IsFWImple)
                {
                    bRet = true;
                    base.Configure();

                }
                else
                {
                    // Runs before base.Configure, so MessageGroup_AfterPDC and Snk_PDO are already
                    // assigned on m_ObjConfHelp when the base configuration is called.
                    ConstructAfterPDCMessageGroup();
                    // Tester fields are built from the three literal arguments as they stand and
                    // handed to the helper before the base configuration.
                    TesterFields_Validation testerField = new TesterFields_Validation(0, 1, 0);

                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerField);
                    bRet = base.Configure();
                }
            }
            catch (Exception e)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure() -->>" + e);
            }
            return bRet;
        }

        /// <summary>
        /// Returns true only when the DUT type allows the test, the VIF capability is supported and
        /// base.PreConfigure succeeds. Every other outcome returns false, either after recording a
        /// result or after logging an exception.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRet = false;
            try
            {
                // Only DRP, SinkOnly and Sink_Provider DUTs proceed; any other type is recorded as
                // not applicable.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP ||
                    ModuleHelper.DUTType_P1 == USBPDDeviceType.SinkOnly ||
                    ModuleHelper.DUTType_P1 == USBPDDeviceType.Sink_Provider)
                {
                    // Reads the VIF static port element for FR_Swap current capability as initial
                    // sink. Null or Not_Supported means the unit does not claim FRS as initial
                    // sink.
                    FRSwap? frSwapSinkCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap_Type_C_Current_Capability_As_Initial_Sink);
                    if (frSwapSinkCap == null || frSwapSinkCap == FRSwap.Not_Supported)
                    {
                        // Records Pass with an explanatory description but leaves bRet false, so
                        // base.PreConfigure is never reached for this unit.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field FR_Swap_Type_C_Current_Capability_As_Initial_Sink set to 00b");
                    }
                    else
                    {
                        bRet = base.PreConfigure();
                    }
                }
                else
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PreConfigure() -->>" + e);
            }
            return bRet;
        }

        /// <summary>
        /// Runs the base validation and returns early when Check_PC_CP_Assertion returns true; on
        /// the firmware path it then adds per-mode checks to res. Exceptions are logged, and res is
        /// returned as filled so far.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult res = new PDTestResult("PD3 Mode", "");
            try
            {
                // Set before base.Validate is called, so 50 is the packet wait value in place for
                // the rest of this validation.
                m_ObjConfHelp.MaxPktWaitTimeOut = 50;
                base.Validate();
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(res)) { return res; }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(res);
                }
                else
                {
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return res;
        }

        /// <summary>
        /// Grades three checks per PD mode entry: FR_Swap timing (#1), PS_RDY timing (#2) and error
        /// recovery (#3). A branch further in is reached only when every earlier message was found.
        /// Each missing message sets the remaining checks to Fail or Not_Applicable, depending on
        /// whether the unit or the tester was at fault.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult MainTestRes)
        {
            PDTestResult SubRes = new PDTestResult("", "");
            // The three results are created per iteration. They are added to SubRes one pass late,
            // at the top of the next loop pass, or in finally for the last mode.
            PDTestResult TestRes_GBSendToPrPsRdy = null;
            PDTestResult PsRdyRes = null;
            PDTestResult PRSwap_CheckErrorRecoveryResponse = null;
            try
            {
                // Port A AMS list and combined capture. Indexes held by AMS elements
                // (ObtainedPDMsgIndex, GoodCRCInd) point into this full capture list, not into the
                // reduced per-mode list.
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dict_PDModeDet = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                List<PDMessage> LSOP_CombinedCaptureMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int stAms = 0, spAms = 0, stMsg = 0, iSpInd = 0;
                PD_Spec_Revision pd_RevStstScpt = PD_Spec_Revision.Invalid;
                // Reads dict_PDModeDet by keys 0 to Count-1. A missing key throws
                // KeyNotFoundException, which the catch logs, and finally still adds the current
                // SubRes.
                for (int currIteration = 0; currIteration < dict_PDModeDet.Count; currIteration++)
                {
                    // Flushes the previous mode's results before they are replaced. The fields are
                    // null on the first pass, so nothing is added then. With two modes, mode 0 is
                    // added here on pass 1 and mode 1 in finally.
                    if (TestRes_GBSendToPrPsRdy != null)
                    {
                        SubRes.AddTest(TestRes_GBSendToPrPsRdy);
                        SubRes.AddTest(PsRdyRes);
                        SubRes.AddTest(PRSwap_CheckErrorRecoveryResponse);
                        MainTestRes.AddTest(SubRes);
                        SubRes = new PDTestResult("", "");
                    }
                    SubRes.TestName = dict_PDModeDet[currIteration].TestConditionName;
                    // Reset to -1 before the helpers fill them as out parameters.
                    stAms = -1;
                    spAms = -1;
                    pd_RevStstScpt = dict_PDModeDet[currIteration].rev;
                    stMsg = -1;
                    iSpInd = -1;

                    // Gets the AMS range for this mode, then the capture message range.
                    // CurrentIterationDetails combines both into the reduced message list and
                    // adjusted AMS bounds. spAms keeps the helper's value for
                    // SkipAllCCandCPValidation, while spAmsItr bounds the PR_Swap search.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(currIteration, out stAms, out spAms, AMSList, true);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(currIteration, out stMsg, out iSpInd, LSOP_CombinedCaptureMsgList, false);
                    CurrentIterationDetails crItrDetails = new CurrentIterationDetails(LSOP_CombinedCaptureMsgList, stMsg, iSpInd, AMSList, stAms, spAms);
                    stAms = crItrDetails.iStAmsList;
                    int spAmsItr = crItrDetails.iSPAmsList;
                    List<PDMessage> LReducedMsgList = crItrDetails.msgList;

                    // Check IDs #1 to #3 match the order in which these results are added to
                    // SubRes.
                    TestRes_GBSendToPrPsRdy = new PDTestResult("Check to verify DUT sends FR Swap message is sent by the UUT", "TEST.PD.FRS.SNK3.7#1");
                    PsRdyRes = new PDTestResult("Check to verify if PS_RDY message is recieved from the UUT", "TEST.PD.FRS.SNK3.7#2");
                    PRSwap_CheckErrorRecoveryResponse = new PDTestResult("Check to verify if Error Recovery message is detected within 15ms", "TEST.PD.FRS.SNK3.7#3");

                    int index = 1, stFR = 0, spFR = 0;
                    // Locates the FRSwap AMS for this mode through the check-ID helper. When none
                    // is found, all three checks fail, and only #1 gets a description.
                    AtomicMessageSequence FRSwapSignal_Pr_scptAMS = m_ObjPD2Helper.FindAMSForCheckID(SubRes, index, crItrDetails, out stFR, out spFR, AMSName.FRSwap);
                    if (FRSwapSignal_Pr_scptAMS != null)
                    {
                        // Then searches the same AMS range for a PR_Swap AMS on SOP. That AMS, not
                        // the FRSwap one, supplies every expected element checked below.
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAms, spAmsItr, AMSName.PR_Swap, SOP_TYPE.SOP, false, false, false);
                        AtomicMessageSequence FRSwap_Pr_scptAMS = m_ObjPD2Helper.GetDesiredAMS(param, false);

                        if (FRSwap_Pr_scptAMS != null)
                        {
                            // Called with the helper's spAms, the PR_Swap AMS and the reduced list
                            // before any timing is checked.
                            m_ObjPD2Helper.SkipAllCCandCPValidation(spAms, FRSwap_Pr_scptAMS, LReducedMsgList);
                            // Timing reference searched in the reduced list from stMsg. Without
                            // it, the tester's FRS signal was not seen, so all three checks are
                            // Not_Applicable rather than Fail.
                            PDMessage fr_swapElement = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(LReducedMsgList, false, true, stMsg);

                            if (fr_swapElement != null)
                            {
                                int tempIndex;
                                double diff = 0, Exp_diff = 0;
                                // GetObtIndex writes the element position into index, replacing
                                // the 1 used above. That element's ObtainedPDMsgIndex is the
                                // capture index of the unit's FR_Swap.
                                tempIndex = FRSwap_Pr_scptAMS.ExpAMS.GetObtIndex(MsgType.FRSwap, out index, false, false);
                                AMSElement amselem = FRSwap_Pr_scptAMS.ExpAMS.AmsElement[index];
                                PDMessage dutFrswap = LSOP_CombinedCaptureMsgList.ElementAtOrDefault(amselem.ObtainedPDMsgIndex);
                                if (dutFrswap != null)
                                {
                                    // Gap from the end of the FRS reference to the start of the
                                    // unit's FR_Swap, in capture time units. For example, stop
                                    // 2.1000 and start 2.1120 give 0.0120, below 0.01505, so check
                                    // #1 passes.
                                    diff = Math.Abs(dutFrswap.dStartTime - fr_swapElement.dStopTime);
                                    Exp_diff = 0.01505;
                                    if (diff < Exp_diff)
                                    {
                                        TestRes_GBSendToPrPsRdy.UpdateTestDesc(string.Format("FR_Swap Message sent by the UUT within {0:#0.###}ms , expected time duration is {1:#0.######}ms.", diff, Exp_diff) + string.Format(" Packet :{0} {1}", UsbPDHelper.PacketDesc, dutFrswap.ActualGlobalIndex));
                                        TestRes_GBSendToPrPsRdy.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        TestRes_GBSendToPrPsRdy.UpdateTestDesc(string.Format("FR_Swap Message sent by the UUT is not within expected time .Obtained time: {0:#0.######}ms , expected time duration is {1:#0.######}ms.", diff, Exp_diff) + string.Format(" Packet :{0} {1}", UsbPDHelper.PacketDesc, dutFrswap.ActualGlobalIndex));
                                        TestRes_GBSendToPrPsRdy.UpdateTestResult(TestResult.Fail);
                                    }

                                    // A GoodCRCInd of -1 means no GoodCRC was matched to the
                                    // unit's FR_Swap. Then checks #2 and #3 fail, while #1 keeps
                                    // its timing result.
                                    if (amselem.GoodCRCInd != -1)
                                    {
                                        int index_accept;
                                        PDMessage acceptMsg;
                                        // Here the value returned by GetObtIndex itself indexes
                                        // the capture list. A missing Accept makes checks #2 and
                                        // #3 Not_Applicable.
                                        index_accept = FRSwap_Pr_scptAMS.ExpAMS.GetObtIndex(MsgType.Ctrl_Accept, out index, false, false);
                                        acceptMsg = LSOP_CombinedCaptureMsgList.ElementAtOrDefault(index_accept);
                                        if (acceptMsg != null)
                                        {
                                            // PS_RDY lookup with both flags true. Its message must
                                            // carry the Sink power role, or checks #2 and #3 are
                                            // Not_Applicable.
                                            tempIndex = FRSwap_Pr_scptAMS.ExpAMS.GetObtIndex(MsgType.Ctrl_PS_RDY, out index, true, true);
                                            amselem = FRSwap_Pr_scptAMS.ExpAMS.AmsElement[index];
                                            PDMessage ele = LSOP_CombinedCaptureMsgList.ElementAtOrDefault(amselem.ObtainedPDMsgIndex);
                                            if (ele != null)
                                            {
                                                if (ele.msgPwrRole == Port_Power_Role.Sink)
                                                {
                                                    // Second PS_RDY lookup, with the last flag false,
                                                    // gives the element treated as the unit's PS_RDY.
                                                    tempIndex = FRSwap_Pr_scptAMS.ExpAMS.GetObtIndex(MsgType.Ctrl_PS_RDY, out index, true, false);
                                                    AMSElement dutPsRdyElem = FRSwap_Pr_scptAMS.ExpAMS.AmsElement[index];
                                                    PDMessage dutPsRdyMsg = LSOP_CombinedCaptureMsgList.ElementAtOrDefault(dutPsRdyElem.ObtainedPDMsgIndex);

                                                    // Read through amselem, which still refers to the
                                                    // element found with both flags true, using that
                                                    // element's GoodCRCInd.
                                                    PDMessage testerPsRdyMsg = LSOP_CombinedCaptureMsgList.ElementAtOrDefault(amselem.GoodCRCInd);
                                                    if (dutPsRdyMsg != null)
                                                    {
                                                        // Compares the stop times of the two messages
                                                        // against 0.39 in capture time units. A gap of 0.25
                                                        // passes check #2; a gap of 0.40 fails both #2 and
                                                        // #3.
                                                        diff = Math.Abs(testerPsRdyMsg.dStopTime - dutPsRdyMsg.dStopTime);
                                                        Exp_diff = 0.39;
                                                        if (diff < Exp_diff)
                                                        {
                                                            PsRdyRes.UpdateTestDesc(string.Format("PS_RDY is recieved within expected time :{0:#0.###}ms, obtained time :{1:#0.###}ms.", Exp_diff, diff));
                                                            PsRdyRes.UpdateTestResult(TestResult.Pass);

                                                            // Check #3 is graded only when no GoodCRC was
                                                            // matched to the unit's PS_RDY; otherwise it is
                                                            // Not_Applicable.
                                                            if (dutPsRdyElem.GoodCRCInd == -1)
                                                            {
                                                                // Searches the whole capture for the first
                                                                // non-tester Hard_Reset or Cable_Reset. Its global
                                                                // index must lie from the unit's PS_RDY up to
                                                                // iSpInd, the end of this mode's assertion range.
                                                                PDMessage testerGoodCRCMsg = LSOP_CombinedCaptureMsgList.Find(x => (x.msgType == MsgType.Hard_Reset || x.msgType == MsgType.Cable_Reset) && x.ActualGlobalIndex >= dutPsRdyMsg.ActualGlobalIndex && x.ActualGlobalIndex <= iSpInd && !x.IsTesterMsg);
                                                                if (testerGoodCRCMsg != null)
                                                                {
                                                                    double Timediff = testerGoodCRCMsg.dStartTime - dutPsRdyMsg.dStopTime;
                                                                    // The description multiplies by 1000 and reports ms,
                                                                    // so 0.015 is the 15 ms limit. A gap of 0.012
                                                                    // reports 12 ms and passes.
                                                                    if (Timediff < 0.015)
                                                                    {
                                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc(string.Format("ErrorRecovery detected within the expected time 15ms. Obtained time duration: {0:#0.###}ms ", Timediff * 1000));
                                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Pass);
                                                                    }
                                                                    else
                                                                    {
                                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc(string.Format("ErrorRecovery is not detected within the expected time 15ms. Obtained time duration: {0:#0.###}ms ", Timediff * 1000));
                                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("ErrorRecovery is not detected.");
                                                                    PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                                                }
                                                                // When the PR_Swap AMS did not complete, the next
                                                                // AMS in the list decides check #3. A unit-initiated
                                                                // AMS with the same power role sets Pass, a
                                                                // different role sets Fail, and no next AMS sets
                                                                // Fail. A tester-initiated next AMS leaves the
                                                                // earlier result.
                                                                if (FRSwap_Pr_scptAMS.AMSCompletionStatus != AMSStatus.Complete)
                                                                {
                                                                    AtomicMessageSequence NextAMS = null;
                                                                    // AmsIndex + 1 is compared with AMSList.Count, so
                                                                    // when the PR_Swap AMS is the last one there is no
                                                                    // next AMS.
                                                                    if (AMSList.Count > FRSwap_Pr_scptAMS.AmsIndex + 1)
                                                                    {
                                                                        NextAMS = AMSList[FRSwap_Pr_scptAMS.AmsIndex + 1];
                                                                    }
                                                                    if (NextAMS != null)
                                                                    {
                                                                        if (NextAMS.BIsTesterInit == false)
                                                                        {
                                                                            if (NextAMS.PwrRole == FRSwap_Pr_scptAMS.PwrRole)
                                                                            {
                                                                                // Only the result changes here; the description
                                                                                // written by the reset search above is kept.
                                                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Pass);
                                                                            }
                                                                            else
                                                                            {
                                                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("DUT initiated " + string.Format("{0}", NextAMS.ExpAMS.AmsElement[0].ReqMsgType.DeclaredName()) + " message with Port Power Role set to " + string.Format("{0}", NextAMS.PwrRole.DeclaredName()) + " after incomplete " + string.Format("{0}", AMSName.PR_Swap.DeclaredName()) + " sequence");
                                                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("DUT failed to initiate Error Recovery after incomplete " + string.Format("{0}", AMSName.PR_Swap.DeclaredName()) + " sequence");
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The tester acknowledged the unit's PS_RDY, so the
                                                                // no-GoodCRC condition this check needs was not
                                                                // produced.
                                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("Tester replies with GoodCRC message on receipt of PS_RDY.");
                                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Not_Applicable);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            PsRdyRes.UpdateTestDesc(string.Format("PS_RDY is not recieved within expected time :{0:#0.###}ms, obtained time :{1:#0.###}ms.", Exp_diff, diff));
                                                            PsRdyRes.UpdateTestResult(TestResult.Fail);
                                                            PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc(string.Format("PS_RDY is not recieved within expected time :{0:#0.###}ms, obtained time :{1:#0.###}ms.", Exp_diff, diff));
                                                            PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        PsRdyRes.UpdateTestDesc("DUT does not send PS_RDY message.");
                                                        PsRdyRes.UpdateTestResult(TestResult.Fail);

                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("DUT does not send PS_RDY message.");
                                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    PsRdyRes.UpdateTestDesc("Tester sends PS_RDY message with Port Power Role :" + ele.msgPwrRole.DeclaredName() + ", expected value 0.");
                                                    PsRdyRes.UpdateTestResult(TestResult.Not_Applicable);
                                                    PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("Tester sends PS_RDY message with Port Power Role :" + ele.msgPwrRole.DeclaredName() + ", expected value 0.");
                                                    PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Not_Applicable);
                                                }
                                            }
                                            else
                                            {
                                                PsRdyRes.UpdateTestDesc("Tester does not send PS_RDY message.");
                                                PsRdyRes.UpdateTestResult(TestResult.Not_Applicable);

                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("Tester does not send PS_RDY message.");
                                                PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Not_Applicable);
                                            }
                                        }
                                        else
                                        {
                                            PsRdyRes.UpdateTestDesc("Tester does not send accept message.");
                                            PsRdyRes.UpdateTestResult(TestResult.Not_Applicable);
                                            PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("Tester does not send accept message.");
                                            PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Not_Applicable);
                                        }
                                    }
                                    else
                                    {
                                        PsRdyRes.UpdateTestDesc("Tester does not reply with GoodCRC for the recieved FR_Swap message");
                                        PsRdyRes.UpdateTestResult(TestResult.Fail);
                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("Tester does not reply with GoodCRC for the recieved FR_Swap message");
                                        PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    TestRes_GBSendToPrPsRdy.UpdateTestDesc("UUT does not send FR_Swap message");
                                    TestRes_GBSendToPrPsRdy.UpdateTestResult(TestResult.Fail);

                                    PsRdyRes.UpdateTestDesc("UUT does not send FR_Swap message");
                                    PsRdyRes.UpdateTestResult(TestResult.Fail);
                                    PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("UUT does not send FR_Swap message");
                                    PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                TestRes_GBSendToPrPsRdy.UpdateTestDesc("Tester does not send Fast Role Swap Signal.");
                                TestRes_GBSendToPrPsRdy.UpdateTestResult(TestResult.Not_Applicable);
                                PsRdyRes.UpdateTestDesc("Tester does not send Fast Role Swap Signal.");
                                PsRdyRes.UpdateTestResult(TestResult.Not_Applicable);
                                PRSwap_CheckErrorRecoveryResponse.UpdateTestDesc("Tester does not send Fast Role Swap Signal.");
                                PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Not_Applicable);
                            }
                        }
                        else
                        {
                            // When the PR_Swap AMS is missing, only check #1 gets a description;
                            // #2 and #3 are marked Fail without one.
                            TestRes_GBSendToPrPsRdy.UpdateTestDesc("FR Swap sequence is missing.");
                            TestRes_GBSendToPrPsRdy.UpdateTestResult(TestResult.Fail);
                            PsRdyRes.UpdateTestResult(TestResult.Fail);
                            PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        TestRes_GBSendToPrPsRdy.UpdateTestDesc("FR Swap sequence is missing.");
                        TestRes_GBSendToPrPsRdy.UpdateTestResult(TestResult.Fail);
                        PsRdyRes.UpdateTestResult(TestResult.Fail);
                        PRSwap_CheckErrorRecoveryResponse.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop, and finally still adds the current mode's results in
                // whatever state they reached.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                // Adds the last mode's results. If the loop never ran, the three results are still
                // null and SubRes has no test name.
                SubRes.AddTest(TestRes_GBSendToPrPsRdy);
                SubRes.AddTest(PsRdyRes);
                SubRes.AddTest(PRSwap_CheckErrorRecoveryResponse);
                MainTestRes.AddTest(SubRes);
            }
        }

        /// <summary>
        /// Builds the after-PDC firmware message group. In each step m_objPDCtrl fills
        /// m_databuffer_PDC, and the buffer is copied at once into a fresh FwMsgCfg, so the steps'
        /// order is the group's order. Tester communication is off while building and turned back
        /// on afterwards. The method returns true even when a step throws.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp msggrp = new FwMsgGrp() { cfgType = FwMsgCfgType.AfterPDC, };
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            try
            {
                // Fills frSwapSinkCapabilities. The casts below throw InvalidOperationException if
                // it is still null, which jumps to the catch with no steps added.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSink(ObjTestResults, ref frSwapSinkCapabilities);
                /*Message 1*/
                double defaultVoltage = 5.0;
                // Sink current derived from the FR_Swap capability and paired with a fixed 5.0 V.
                double dSrc_Fr_Current = m_ObjPD2Helper.GetCurrentFromFRSwap((FRSwap)frSwapSinkCapabilities);
                List<PowerProfile> lstPowerProfiles = new List<PowerProfile>();
                // Builds a single fixed-supply sink PDO. If the helper returns null, Snk_PDO
                // becomes an empty list.
                PowerProfile Proftype = m_ObjPD2Helper.UpdateSinkPDOProfile(defaultVoltage, dSrc_Fr_Current, false, PowerSupplyType.FixedSupply, true, true, false, false, ((FRSwap)frSwapSinkCapabilities));
                if (Proftype != null)
                {
                    lstPowerProfiles.Add(Proftype);
                }
                m_ObjConfHelp.Snk_PDO = lstPowerProfiles;

                hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // First assertion timestamp step, with TxTimer 500, placed ahead of the GoodCRC
                // setup.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                hostCfg.TxTimer = 500;
                hostCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(hostCfg);

                hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // GoodCRC handling for the FRS AMS is set with the middle flag true here. The last
                // step sets all three flags to false, after the response window.
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(false, true, false);
                hostCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(hostCfg);

                /*--Send FR Swap signal --*/
                hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Lists Ctrl_FR_Swap among the tester's disabled messages before the FRS signal
                // step.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages> { TesterDisableMessages.Ctrl_FR_Swap }, false, false);
                hostCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(hostCfg);

                hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Initiates the FRS signal, with the same TxTimer of 500 as the first timestamp
                // step.
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();
                hostCfg.TxTimer = 500;
                hostCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(hostCfg);

                /*Get FR Swap response from DUT*/
                hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                // Second timestamp step with TxTimer 10000, twenty times the earlier steps, which
                // follows the FRS signal.
                hostCfg.TxTimer = 10000;
                hostCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(hostCfg);

                hostCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_FRS_AMS_GoodCRC(false, false, false);
                hostCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msggrp.msgList.Add(hostCfg);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            // Assigned even after an exception, so a partial group can be stored; the
            // communication flag is restored either way.
            m_ObjConfHelp.MessageGroup_AfterPDC = msggrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

    }

}
