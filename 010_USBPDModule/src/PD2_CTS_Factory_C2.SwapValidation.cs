/*
 * Judges USB PD role-swap compliance tests from a captured list of PD messages and records
 * verdicts and descriptions on a PDTestResult. The tester-initiated power role swap check first
 * locates the PR_Swap. If the unit rejects it, a VIF lookup decides the verdict; otherwise the
 * expected message pairs are walked through the helper sequence validator, with the expected pairs
 * adjusted when the tester acts as Source. The unit-initiated power role swap, data role swap and
 * VCONN swap checks instead scan the list in order, reading each tester request and the messages
 * that follow it. A separate helper tells whether a Detach lies between a given message and the
 * next tester VCONN_Swap. Every method here except that helper catches its own exceptions and only
 * logs them, so a throw leaves whatever verdict was already recorded.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Checks a power role swap started by the tester. Without a matching PR_Swap the test is
        /// Aborted. CheckPRSwap_WaitResponse may replace the found message, and that anchor's
        /// MsgInd is passed into every later spec. When the VIF check reports a Reject, all
        /// sequence checks are skipped and the VIF verdict stands. Otherwise PR_Swap/Accept,
        /// Accept/PS_RDY and PS_RDY/PS_RDY are validated in turn, each only if the previous one
        /// passed. Then, whatever that outcome, a Get_Source_Cap exchange is checked from the same
        /// anchor.
        /// </summary>
        public void ValidatePRSwap_TesterInit(List<PDMessage> MsgList, PDTestResult testObj, ControllerConfigEnum testermode)
        {
            try
            {
                MsgType msgType = MsgType.NoMessage;

                ValidateMsgSeq UUTMsgList = new ValidateMsgSeq(MsgType.PR_Swap, true, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);
                ValidateMsgSeq TesterMsgList = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);

                // A null result sends the run to the else branch at the bottom, which aborts it.
                PDMessage Responsemsg = this.objHelper.objHelper.Get_PDMessage(MsgList, UUTMsgList, SOP_TYPE.MessageSOP, null, 0);

                if (Responsemsg != null)
                {
                    // The message returned here, not the one just found, is handed to the VIF
                    // check and supplies MsgInd for all later specs.
                    Responsemsg = CheckPRSwap_WaitResponse(MsgList, Responsemsg);
                    bool isPRSwapSupported = true;
                    // Starts as true so the sequence checks run when no VIF is loaded or the unit
                    // did not reject. Only a Reject seen on the VIF path turns it false.
                    isPRSwapSupported = ValidateUUTPRSwapVIFFieldCheck(MsgList, testObj, testermode, UUTMsgList, Responsemsg, isPRSwapSupported);
                    if (isPRSwapSupported)
                    {
                        // First step, the PR_Swap and its Accept, still uses the specs built with
                        // index 0, since they were made before the anchor was known.
                        if (this.objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, UUTMsgList, TesterMsgList, false, false, false, false))
                        {
                            // From here on the specs take the anchor's MsgInd in place of the 0
                            // used above.
                            UUTMsgList = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                            TesterMsgList = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);

                            if (testermode == ControllerConfigEnum.Source)
                            {
                                // For a Source tester only the PS_RDY spec changes its flag; the
                                // Accept spec is the same as the Sink one.
                                UUTMsgList = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                TesterMsgList = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                            }

                            // Second step, Accept followed by PS_RDY. The final PS_RDY pair is
                            // checked only when this passes.
                            if (this.objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, UUTMsgList, TesterMsgList, false, false, false, false))
                            {
                                //now wait for reply
                                UUTMsgList = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                TesterMsgList = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);

                                if (testermode == ControllerConfigEnum.Source)
                                {
                                    // Both flags swap for a Source tester, so the two PS_RDY specs
                                    // trade their flag values.
                                    UUTMsgList = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                    TesterMsgList = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                }

                                // Success of this last swap step is not acted on here; the flow
                                // continues to the source capabilities exchange either way.
                                if (this.objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, UUTMsgList, TesterMsgList, false, false, false, false))
                                {
                                    //All done 
                                }
                            }
                        }

                        // Runs after the swap steps whether they passed or not: a Get_Source_Cap
                        // and the Source_Capability that answers it.
                        UUTMsgList = new ValidateMsgSeq(MsgType.Get_Source_Cap, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                        TesterMsgList = new ValidateMsgSeq(MsgType.Source_Capability, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);

                        if (testermode == ControllerConfigEnum.Source)
                        {
                            UUTMsgList = new ValidateMsgSeq(MsgType.Get_Source_Cap, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                            // For a Source tester the flags swap and the Source_Capability spec
                            // uses index 0 instead of the anchor.
                            TesterMsgList = new ValidateMsgSeq(MsgType.Source_Capability, false, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);
                        }

                        if (this.objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, UUTMsgList, TesterMsgList, false, false, false, false))
                        {
                            // Second exchange step, the Source_Capability and its Accept. The
                            // second spec keeps index 0 in both modes.
                            UUTMsgList = new ValidateMsgSeq(MsgType.Source_Capability, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                            TesterMsgList = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);

                            if (testermode == ControllerConfigEnum.Source)
                            {
                                UUTMsgList = new ValidateMsgSeq(MsgType.Source_Capability, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                TesterMsgList = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);
                            }

                            if (this.objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, UUTMsgList, TesterMsgList, false, false, false, false))
                            {
                                // Final step, Accept then PS_RDY. For a Source tester both flags
                                // become true; for a Sink tester both stay false.
                                UUTMsgList = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                TesterMsgList = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);

                                if (testermode == ControllerConfigEnum.Source)
                                {
                                    UUTMsgList = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.MessageSOP, Responsemsg.MsgInd, MsgTypeSec.Control);
                                    TesterMsgList = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.MessageSOP, 0, MsgTypeSec.Control);
                                }

                                if (this.objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, UUTMsgList, TesterMsgList, false, false, false, false))
                                {
                                    //All done 
                                }
                            }
                        }
                        else
                        {
                            // When the Get_Source_Cap step fails with a Sink tester, the message
                            // is looked up by the same spec so its header can be checked against
                            // revision 2 rules. A Source tester gets no follow-up here.
                            if (testermode == ControllerConfigEnum.Sink)
                            {
                                PDMessage sentmsg = this.objHelper.objHelper.GetPDMsgFromList(MsgList, UUTMsgList, Responsemsg.MsgInd, false);
                                if (sentmsg != null)
                                {
                                    this.objHelper.objHelper.Validate_MsgHeader_Rev2_PD2(testObj, sentmsg, 0, false);
                                }
                                else
                                {
                                    // No matching message was found, so only a hint is added to
                                    // the description and the result is not changed here.
                                    testObj.UpdateTestDesc("Please check protocol capture.");
                                }

                            }
                        }
                    }
                }
                else
                {
                    // Without the PR_Swap there is nothing to judge, so the run is aborted rather
                    // than failed.
                    testObj.UpdateTestResult(TestResult.Aborted);
                    testObj.UpdateTestDesc("Tester Could not initiate PR_Swap, verify setup and re-run.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the test result keeps whatever was set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Destructive_Testing, "ComplianceTest : ValidatePRSwap_DUTSink_TesterInit() -> ", ex);
            }
        }
        /// <summary>
        /// Gives the verdict from the VIF when the unit rejects the PR_Swap. It acts only if a VIF
        /// is loaded, the message is a PR_Swap, and the first response found after it is a Reject;
        /// it then returns false. A Sink tester reads Port_1_AFE_OC and a Source tester reads
        /// Port_2_AFE_OC. Ok passes, Fail fails, and an unreadable or other value fails as missing.
        /// Any other tester mode returns false with no verdict. In all other cases the incoming
        /// isPRSwapSupported is returned unchanged.
        /// </summary>
        private bool ValidateUUTPRSwapVIFFieldCheck(List<PDMessage> MsgList, PDTestResult testObj, ControllerConfigEnum testermode, ValidateMsgSeq intitMsg, PDMessage pDMessage, bool isPRSwapSupported)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    if (pDMessage != null)
                    {
                        if (pDMessage.msgType == MsgType.PR_Swap)
                        {
                            // The response search starts one past the PR_Swap's MsgInd and passes
                            // the spec that located the request.
                            PDMessage uutMsg = GetPDMsgResponseFromList(MsgList, pDMessage.MsgInd + 1, intitMsg, out int index, true, true);

                            if (uutMsg != null)
                            {
                                if (uutMsg.msgType == MsgType.Reject)
                                {
                                    // Set before the VIF lookup, so even if the lookup throws, the
                                    // catch returns false and the caller skips the sequence
                                    // checks.
                                    isPRSwapSupported = false;
                                    if (testermode == ControllerConfigEnum.Sink)
                                    {
                                        Status? PortStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_1_AFE_OC);
                                        // When this reports false, PortStatus.Value is never read
                                        // because && short-circuits, so a null status lands in the
                                        // missing branch.
                                        bool status = ModuleHelper.TryGetVIFElementStatus_New(PortStatus, null);
                                        if (status && PortStatus.Value == SelvaDex.Status.Ok)
                                        {
                                            testObj.UpdateTestResult(TestResult.Passed);
                                            testObj.UpdateTestDesc(string.Format("UUT respond {0} message to {1}.VIF field {2} value is {3}", uutMsg.msgType.DeclaredName(), pDMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Port_1_AFE_OC.DeclaredName(), PortStatus.Value.DeclaredName()));
                                        }
                                        else if (status && PortStatus.Value == SelvaDex.Status.Fail)
                                        {
                                            testObj.UpdateTestResult(TestResult.Failed);
                                            testObj.UpdateTestDesc(string.Format("UUT respond {0} message to {1}.VIF field {2} value is {3}", uutMsg.msgType.DeclaredName(), pDMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Port_1_AFE_OC.DeclaredName(), PortStatus.Value.DeclaredName()));
                                        }
                                        else
                                        {
                                            // Reached when the element could not be read or holds
                                            // a value other than Ok or Fail. Both cases are
                                            // reported as a failure with the field missing.
                                            testObj.UpdateTestResult(TestResult.Failed);
                                            testObj.UpdateTestDesc(string.Format("UUT respond {0} message to {1}.VIF field {2} is missing", uutMsg.msgType.DeclaredName(), pDMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Port_1_AFE_OC.DeclaredName()));
                                        }
                                    }
                                    else if (testermode == ControllerConfigEnum.Source)
                                    {
                                        // Same three-way decision as for a Sink tester, made on
                                        // the Port_2 element.
                                        Status? PortStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_2_AFE_OC);

                                        bool status = ModuleHelper.TryGetVIFElementStatus_New(PortStatus, null);
                                        if (status && PortStatus.Value == SelvaDex.Status.Ok)
                                        {
                                            testObj.UpdateTestResult(TestResult.Passed);
                                            testObj.UpdateTestDesc(string.Format("UUT respond {0} message to {1}.VIF field {2} value is {3}", uutMsg.msgType.DeclaredName(), pDMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Port_2_AFE_OC.DeclaredName(), PortStatus.Value.DeclaredName()));
                                        }
                                        else if (status && PortStatus.Value == SelvaDex.Status.Fail)
                                        {
                                            testObj.UpdateTestResult(TestResult.Failed);
                                            testObj.UpdateTestDesc(string.Format("UUT respond {0} message to {1}.VIF field {2} value is {3}", uutMsg.msgType.DeclaredName(), pDMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Port_2_AFE_OC.DeclaredName(), PortStatus.Value.DeclaredName()));
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Failed);
                                            testObj.UpdateTestDesc(string.Format("UUT respond {0} message to {1}.VIF field {2} is missing", uutMsg.msgType.DeclaredName(), pDMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Port_2_AFE_OC.DeclaredName()));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, $"{MethodBase.GetCurrentMethod().Name}{ex}");
            }

            return isPRSwapSupported;
        }

        /// <summary>
        /// Checks a power role swap started by the unit by walking the capture with a four-state
        /// machine: PR_Swap, then Accept, then PS_RDY, then a second PS_RDY. A message that does
        /// not advance the state, such as GoodCrc, is skipped, and the sender is not checked. The
        /// last state reached chooses the verdict.
        /// </summary>
        public void ValidatePRSwap_DUTSink_DUTInit(List<PDMessage> MsgList, PDTestResult testObj)
        {

            try
            {
                MsgType msgType = MsgType.NoMessage;
                bool IsPS_RdyResponse = false;

                // Example: PR_Swap, GoodCrc, Accept, GoodCrc, PS_RDY, GoodCrc, PS_RDY advances the
                // state at positions 0, 2, 4 and 6. The loop stops at 6 with IsPS_RdyResponse set,
                // which passes.
                for (int i = 0; i < MsgList.Count; i++)
                {
                    PDMessage tempMsg = MsgList[i];

                    if (msgType == MsgType.NoMessage)
                    {
                        if (tempMsg.msgType == MsgType.PR_Swap)
                        {
                            msgType = MsgType.PR_Swap;
                        }
                    }
                    else if (msgType == MsgType.PR_Swap)
                    {
                        if (tempMsg.msgType == MsgType.Accept)
                        {
                            msgType = MsgType.Accept;
                        }
                    }
                    else if (msgType == MsgType.Accept)
                    {
                        if (tempMsg.msgType == MsgType.PS_RDY)
                        {
                            msgType = MsgType.PS_RDY;
                        }
                    }
                    else if (msgType == MsgType.PS_RDY)
                    {
                        // A PS_RDY seen while already in the PS_RDY state is the second one; it
                        // completes the swap and ends the scan.
                        if (tempMsg.msgType == MsgType.PS_RDY)
                        {
                            msgType = MsgType.PS_RDY;
                            IsPS_RdyResponse = true;
                            break;
                        }
                    }
                }


                // Aborted is the default, so stopping before any PR_Swap, after only a PR_Swap, or
                // after a single PS_RDY all report Aborted. Only stopping after Accept reports
                // Failed.
                TestResult tResult = TestResult.Aborted;

                if (msgType == MsgType.NoMessage)
                {
                    testObj.TestDesc = "DUT could not initiate Power Role Swap";
                }
                else if (msgType == MsgType.PR_Swap)
                {
                    testObj.TestDesc = "Could not complete Power Role Swap";
                }
                else if (msgType == MsgType.Accept)
                {
                    tResult = TestResult.Failed;
                    testObj.TestDesc = "Could not complete Power Role Swap";
                }
                else if (msgType == MsgType.PS_RDY)
                {
                    if (IsPS_RdyResponse)
                        tResult = TestResult.Passed;
                    else
                        testObj.TestDesc = "DUT failed to send PS_RDY";
                }
                testObj.UpdateTestResult(tResult);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Destructive_Testing, "ComplianceTest : ValidatePRSwap_DUTSink_DUTInit() -> ", ex);
            }
        }
        /// <summary>
        /// Checks the unit's answer to each tester-sent DR_Swap. A request directly followed by
        /// another DR_Swap is skipped so the later copy is judged. Otherwise a GoodCrc is expected,
        /// and the message after it is the answer. Wait answers move the scan forward and are
        /// counted. With bDrsSupport, Accept passes and Reject or NC fails; without it, these are
        /// reversed. SoftReset or HardReset adds an Aborted entry. The scan continues after each
        /// verdict, so every tester DR_Swap in the capture is judged.
        /// </summary>
        public void Validate_DR_swap(PDTestResult testObj, List<PDMessage> MsgList, bool bDrsSupport)
        {
            try
            {
                // An empty capture returns early as Aborted, before the checks after the loop
                // could report it a second time.
                if (MsgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Aborted);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                    return;
                }
                bool isTesterMsg = false;
                bool isUUTMsg = false;
                bool isAckNAckReceived = false;
                // Counts Wait answers across the whole scan, not per request. It limits how many
                // repeated Wait answers are followed.
                int iCount = 0;
                for (int i = 0; i < MsgList.Count; i++)
                {
                    if (MsgList[i].msgType == MsgType.DR_Swap && MsgList[i].IsTesterMsg)
                    {
                        isTesterMsg = true;
                        //Start checking the next message
                        int nextInd = i + 1;
                        if (nextInd < MsgList.Count)
                        {
                            // A repeated request: the loop moves on and the next DR_Swap is judged
                            // in its place.
                            if (MsgList[nextInd].msgType == MsgType.DR_Swap)
                                continue;
                            else if (MsgList[nextInd].msgType == MsgType.GoodCrc)
                            {
                                nextInd++;
                                if (nextInd < MsgList.Count)
                                {
                                    if (MsgList[nextInd].msgType == MsgType.Wait)
                                    {
                                        // i jumps to the Wait so the loop resumes right after it,
                                        // where a retried DR_Swap would be found. Example: on the
                                        // 100th Wait iCount becomes 100 and the continue is
                                        // skipped. The Wait then falls into the answer checks
                                        // below, where iCount >= 90 fails the test and ends the
                                        // scan.
                                        isUUTMsg = true;
                                        i = nextInd;
                                        iCount++;
                                        if (iCount < 100)
                                            continue;
                                    }

                                    // Any answer other than a counted Wait is marked as received,
                                    // including unexpected types. The final failed-to-send check
                                    // therefore covers only requests that got no answer past the
                                    // GoodCrc.
                                    isAckNAckReceived = true;
                                    if (bDrsSupport)
                                    {
                                        if (MsgList[nextInd].msgType == MsgType.Accept)
                                        {
                                            testObj.UpdateTestResult(TestResult.Passed);
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.Reject || MsgList[nextInd].msgType == MsgType.NC)
                                        {
                                            // This entry is mapped to the DR_Swap request itself;
                                            // the reset and unexpected entries point at the answer
                                            // instead.
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[i], "DUT responded with " + MsgList[nextInd].msgType.DeclaredName() + " for data role swap message", TestResult.Failed));
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.SoftReset || MsgList[nextInd].msgType == MsgType.HardReset)
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent" + MsgList[nextInd].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Aborted));
                                        }
                                        else
                                        {
                                            // After at least 90 Wait answers, an unexpected answer
                                            // ends the whole scan as a failure instead of adding
                                            // one more entry.
                                            if (iCount >= 90)
                                            {
                                                testObj.UpdateTestResult(TestResult.Failed);
                                                testObj.UpdateTestDesc("DUT failed to send Reject/Accept message");
                                                break;
                                            }
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent unexpected message: " + MsgList[nextInd].msgType.DeclaredName(), TestResult.Failed));
                                        }
                                    }
                                    else
                                    {
                                        if (MsgList[nextInd].msgType == MsgType.Reject || MsgList[nextInd].msgType == MsgType.NC)
                                        {
                                            testObj.UpdateTestResult(TestResult.Passed);
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.Accept)
                                        {
                                            testObj.UpdateTestResult(TestResult.Failed);
                                            testObj.UpdateTestDesc("DUT accepted data role swap message");
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.SoftReset || MsgList[nextInd].msgType == MsgType.HardReset)
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent" + MsgList[nextInd].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Aborted));
                                        }
                                        else
                                        {
                                            // Same cap on counted Wait answers as in the supported
                                            // branch.
                                            if (iCount >= 90)
                                            {
                                                testObj.UpdateTestResult(TestResult.Failed);
                                                testObj.UpdateTestDesc("DUT failed to send Reject/Accept message");
                                                break;
                                            }
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent unexpected message: " + MsgList[nextInd].msgType.DeclaredName(), TestResult.Failed));
                                        }
                                    }
                                }
                                else
                                {
                                    // The GoodCrc was the last captured message, so no answer
                                    // exists to judge.
                                    testObj.UpdateTestResult(TestResult.Failed);
                                    testObj.UpdateTestDesc("DUT does not respond for data role swap message");
                                }
                            }
                            else
                            {
                                // Neither a repeated request nor a GoodCrc came right after the
                                // DR_Swap.
                                if (MsgList[nextInd].msgType == MsgType.SoftReset || MsgList[nextInd].msgType == MsgType.HardReset)
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent" + MsgList[nextInd].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Aborted));
                                }
                                else
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent unexpected message: " + MsgList[nextInd].msgType.DeclaredName(), TestResult.Failed));
                                }
                            }
                        }
                        else
                        {
                            // The request was the last captured message.
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("No GoodCRC message received from DUT");
                        }
                    }
                }

                // These checks run after the scan even when the loop already recorded verdicts: no
                // tester DR_Swap at all aborts, and no answer after GoodCrc fails.
                if (!isTesterMsg)
                {
                    testObj.UpdateTestResult(TestResult.Aborted);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                }
                else if (!isAckNAckReceived)
                {
                    testObj.UpdateTestResult(TestResult.Failed);
                    testObj.UpdateTestDesc("DUT failed to send Reject/Accept message");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Destructive_Testing, "ComplianceTest : Validate_DR_swap() -> ", ex);
            }
        }
        /// <summary>
        /// Checks the unit's answer to each tester-sent VCONN_Swap and returns the last PS_RDY
        /// found after an Accept, or null. After GoodCrc, a supporting unit must answer Accept,
        /// then GoodCrc, then PS_RDY. A non-supporting unit passes with Reject or NC and fails with
        /// Accept. A Wait answer records no verdict. ValidateTester_PsRdy only changes how a
        /// missing PS_RDY is reported: Aborted blaming the tester instead of Failed blaming the
        /// unit.
        /// </summary>
        public PDMessage Validate_VCONN_swap(PDTestResult testObj, List<PDMessage> MsgList, bool bVconnSupport, ControllerConfigEnum modeTester, bool ValidateTester_PsRdy = false)
        {

            PDMessage uutPSRdyMessage = null;
            try
            {
                // There is no return here; with an empty list the loop is skipped, and the check
                // after it also reports Aborted.
                if (MsgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Aborted);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                }
                bool isTesterMsg = false;
                bool isUUTMsg = false;

                for (int i = 0; i < MsgList.Count; i++)
                {
                    if (MsgList[i].msgType == MsgType.VCONN_Swap && MsgList[i].IsTesterMsg)
                    {
                        isTesterMsg = true;
                        //Start checking the next message
                        int nextInd = i + 1;

                        if (nextInd < MsgList.Count)
                        {
                            // A repeated request is skipped with continue, which also skips the i
                            // = nextInd jump at the bottom, so the next request is judged from its
                            // own position.
                            if (MsgList[nextInd].msgType == MsgType.VCONN_Swap)
                                continue;
                            else if (MsgList[nextInd].msgType == MsgType.GoodCrc)
                            {
                                nextInd++;
                                if (nextInd < MsgList.Count)
                                {
                                    if (MsgList[nextInd].msgType == MsgType.Wait)
                                    {
                                        // A Wait answer records nothing; the scan resumes after
                                        // it, and a retried request is judged then.
                                        isUUTMsg = true;
                                    }
                                    else if (bVconnSupport)
                                    {
                                        #region 'UUT supports VCONN Swap
                                        if (MsgList[nextInd].msgType == MsgType.Accept)
                                        {
                                            nextInd++;
                                            if (nextInd < MsgList.Count)
                                            {
                                                if (MsgList[nextInd].msgType == MsgType.GoodCrc)
                                                {
                                                    nextInd++;
                                                    if (nextInd < MsgList.Count)
                                                    {
                                                        if (MsgList[nextInd].msgType == MsgType.PS_RDY)
                                                        {
                                                            // Kept for the caller. A later request that reaches
                                                            // this point overwrites it; one that fails leaves it
                                                            // as it is.
                                                            uutPSRdyMessage = MsgList[nextInd];
                                                            testObj.UpdateTestResult(TestResult.Passed);
                                                        }
                                                        else
                                                        {
                                                            // The flag only decides who is blamed for the
                                                            // missing PS_RDY. The same choice is made below when
                                                            // the capture ends right after the GoodCrc.
                                                            if (ValidateTester_PsRdy)
                                                            {
                                                                testObj.UpdateTestResult(TestResult.Aborted);
                                                                testObj.UpdateTestDesc("Tester did not send PS_RDY message");
                                                                
                                                            }
                                                            else
                                                            {
                                                                testObj.UpdateTestResult(TestResult.Failed);
                                                                testObj.UpdateTestDesc("DUT did not send PS_RDY message");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (ValidateTester_PsRdy)
                                                        {
                                                            testObj.UpdateTestResult(TestResult.Aborted);
                                                            testObj.UpdateTestDesc("Tester did not send PS_RDY message");
                                                        }
                                                        else
                                                        {
                                                            testObj.UpdateTestResult(TestResult.Failed);
                                                            testObj.UpdateTestDesc("DUT did not send PS_RDY message");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Accept was not followed by a GoodCrc. This is
                                                    // treated as a capture problem, so the result is
                                                    // Aborted rather than Failed.
                                                    testObj.UpdateTestResult(TestResult.Aborted);
                                                    testObj.UpdateTestDesc("GoodCrc message was not seen from the tester. Verify protocol log and confirm the failure");
                                                }
                                            }
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.Aborted);
                                                testObj.UpdateTestDesc("GoodCrc message was not seen from the tester");
                                            }
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.Reject || MsgList[nextInd].msgType == MsgType.NC)
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT " + MsgList[nextInd].msgType.DeclaredName() + " VCONN swap message", TestResult.Failed));
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.SoftReset || MsgList[nextInd].msgType == MsgType.HardReset)
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent" + MsgList[nextInd].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Aborted));
                                        }
                                        else
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent unexpected message: " + MsgList[nextInd].msgType.DeclaredName(), TestResult.Failed));
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        if (MsgList[nextInd].msgType == MsgType.Reject || MsgList[nextInd].msgType == MsgType.NC)
                                        {
                                            testObj.UpdateTestResult(TestResult.Passed);
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.Accept)
                                        {
                                            testObj.UpdateTestResult(TestResult.Failed);
                                            testObj.UpdateTestDesc("DUT accepted VCONN swap message");
                                        }
                                        else if (MsgList[nextInd].msgType == MsgType.SoftReset || MsgList[nextInd].msgType == MsgType.HardReset)
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent" + MsgList[nextInd].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Aborted));
                                        }
                                        else
                                        {
                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent unexpected message: " + MsgList[nextInd].msgType.DeclaredName(), TestResult.Failed));
                                        }
                                    }
                                }
                                else
                                {
                                    // The GoodCrc was the last captured message, so no answer
                                    // exists to judge.
                                    testObj.UpdateTestResult(TestResult.Failed);
                                    testObj.UpdateTestDesc("DUT does not respond for data role swap message");
                                }
                            }
                            else
                            {

                                if (MsgList[nextInd].msgType == MsgType.SoftReset || MsgList[nextInd].msgType == MsgType.HardReset)
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent" + MsgList[nextInd].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Aborted));
                                }
                                else
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[nextInd], "DUT sent unexpected message: " + MsgList[nextInd].msgType.DeclaredName(), TestResult.Failed));
                                }
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("DUT does not respond for data role swap message");
                        }
                        // Moves past the last message examined; with the loop's increment,
                        // scanning resumes just after it. Example: VCONN_Swap, GoodCrc, Accept,
                        // GoodCrc, PS_RDY at positions 0 to 4 ends with nextInd 4, so the loop
                        // exits at 5.
                        i = nextInd;
                    }
                }

                if (!isTesterMsg)
                {
                    testObj.UpdateTestResult(TestResult.Aborted);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Destructive_Testing, "ComplianceTest : Validate_VCONN_swap() -> ", ex);
            }
            return uutPSRdyMessage;
        }

        /// <summary>
        /// Tells whether a Detach lies between the message whose ActualGlobalIndex equals startInd
        /// and the next tester-sent VCONN_Swap at or after it. Position 0 doubles as not found, so
        /// a start message at the first position also yields false. If no later tester VCONN_Swap
        /// exists, the result is false. Example: start at position 10, tester VCONN_Swap at 15 and
        /// Detach at 12 gives true; a Detach at 16 would not count.
        /// </summary>
        public bool VerifyDetachBetweenVconnSwap(int startInd, List<PDMessage> msglist)
        {
            bool isDetachMsgSent = false;

            int index = 0;
            for (int i = 0; i < msglist.Count; i++)
            {
                if (msglist[i].ActualGlobalIndex == startInd)
                {
                    index = i;
                    break;
                }
            }

            if (index == 0)
                return false;

            int endIndex = 0;

            // The search starts at the start message itself, so if that message is a tester
            // VCONN_Swap, the range below is empty and the result is false.
            for (int j = index; j < msglist.Count; j++)
            {
                if (msglist[j].msgType == MsgType.VCONN_Swap && msglist[j].IsTesterMsg)
                {
                    endIndex = j;
                    break;
                }
            }

            if (endIndex > 0)
            {
                // The end index is exclusive, so the VCONN_Swap itself is never checked; later
                // hits after the first do not change the result.
                for (int k = index; k < endIndex; k++)
                {
                    if (msglist[k].msgType == MsgType.Detach)
                    {
                        isDetachMsgSent = true;
                    }
                }

            }
            return isDetachMsgSent;
        }
    }
}
