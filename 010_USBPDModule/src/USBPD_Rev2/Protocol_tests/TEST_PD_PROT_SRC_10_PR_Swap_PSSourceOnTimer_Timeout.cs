/*
 * Checks a USB PD source UUT's handling of a tester-initiated PR_Swap, where PS_RDY is the message
 * type passed to the controller's not-to-send configuration calls. It judges the UUT's reply, the
 * UUT's own PS_RDY, and the Hard_Reset or Soft_Reset that follows. When IsFWImple is false,
 * Configure first builds the after-PDC firmware message group: its entries carry, in order, the
 * buffers from the two PS_RDY suppression calls, the PR_Swap and an assertion timestamp. The
 * per-mode checks in Validate run only when IsFWImple is true. ValidationChanges_FirmwareConfig
 * makes one result per supported PD mode, and ValidatePR_SwapNew walks that mode's slice of the
 * captured Port A AMS and message lists. Each timing check measures from a tester GoodCRC's stop
 * time to the start time of the next UUT message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;

using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Overrides PreConfigure, Configure and Validate of USBPD_2_TestCase to add the PR_Swap setup
    /// and the three result entries for TEST.PD.PROT.SRC.10#1 to #3, with
    /// Type_C_Err_Recv_Validation supplying the recovery timing verdict for #3.
    /// </summary>
    internal class TEST_PD_PROT_SRC_10_PR_Swap_PSSourceOnTimer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the PD mode this test declares; the constructor sets it to PD3 even though the
        /// result titles built in Validate read "PD2 and PD3 Mode".
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC_10_PR_Swap_PSSourceOnTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // IsFWImple is copied once here from the host's PDMCurrentTestFWImpl, so a later
            // change to that host setting does not reach this instance. It selects between the
            // firmware and message-group paths in Configure and gates the per-mode checks in
            // Validate.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Appends four FwMsgCfg entries to MessageGroup_AfterPDC in a fixed order.
        /// m_databuffer_PDC is read right after each helper call on m_objPDCtrl, so each entry
        /// carries whatever that call left in the buffer. Every helper call must therefore stay
        /// directly before its own AddRange, or an entry would carry the previous call's bytes.
        /// Returns true only if every step ran without an exception.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bResult = false;
            try
            {
                // Tester communication is switched off while the entries are built, and switched
                // back on at the end of the try block once all four have been added.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                var fwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                // First entry: carries the buffer produced by ConfigNotToSendPkt for
                // Control_Msg_PS_RDY and is sent with a TxTimer of 10.
                var fwMsgCfg = new BeltaRex.FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.ConfigNotToSendPkt(true, MsgType.Control_Msg_PS_RDY, VDM_CMD.NONE, false);
                fwMsgCfg.TxTimer = 10U;
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg);
                // Second entry: carries the buffer from CfgCnt_Not_To_Send_Packet with a count of
                // 1 for the same PS_RDY type, again with a TxTimer of 10.
                var fwMsgCfg2 = new BeltaRex.FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.Control_Msg_PS_RDY, VDM_CMD.NONE, false);
                fwMsgCfg2.TxTimer = 10U;
                fwMsgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg2);
                // Third entry: carries the buffer from SendPRSwap for a source-to-sink swap. This
                // entry and the fourth pass false as the second FwMsgCfg argument, where the first
                // two pass true.
                var fwMsgCfg3 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                fwMsgCfg3.TxTimer = 10U;
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(BeltaRex.PR_SWAP_ENUM.SRC_TO_SNK_PR_SWAP, false, false);
                fwMsgCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg3);
                // Last entry: uses a TxTimer of 2000 rather than 10 and carries the buffer from
                // InsertAssertionMessageListTimestamp(1, 1); msgList keeps the four entries in the
                // order they were added.
                var fwMsgCfg4 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                fwMsgCfg4.TxTimer = 2000U;
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                fwMsgCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg4);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // bResult becomes true only after all four entries were added. An exception from
                // any step leaves it false, and entries already added stay in msgList.
                bResult = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Runs the base pre-configuration and keeps its result, then sets the streamer's
        /// SubSamplingRatio from ModuleHelper.SetSamplingRatio(50U, false, 100U). If that second
        /// step throws, the base result already stored in bResult is still what gets returned.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bResult = false;
            try
            {
                bResult = base.PreConfigure();
                m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50U, false, 100U);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// On the firmware path the result is true whatever base.Configure returns. On the other
        /// path the message group must build successfully before base.Configure runs, and
        /// base.Configure's result is returned. A failed build skips base.Configure entirely and
        /// returns false.
        /// </summary>
        public override bool Configure()
        {
            bool bResult = false;
            try
            {
                if (IsFWImple)
                {
                    bResult = true;
                    base.Configure();
                }
                else if (ConstructAfterPDCMessageGroup())
                {
                    bResult = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// base.Validate() runs on both paths, but its return value is discarded. Only the firmware
        /// path adds per-mode sub-results, so on the other path the returned result carries no
        /// sub-tests from this class. An exception is logged, and whatever was already added is
        /// returned.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            var pdtestResult = new TestCaseHelper.PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                base.Validate();
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(pdtestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdtestResult;
        }

        /// <summary>
        /// Builds one child result per entry of DictPDModeIndex, in the order ToList enumerates it.
        /// The list position i, not the dictionary key, is passed as the iteration index that
        /// ValidatePR_SwapNew uses to find that mode's AMS and message ranges. An exception stops
        /// the remaining modes but keeps children already added to testResult.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult testResult)
        {
            try
            {
                var list = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    // Each mode gets a fresh result named by its TestConditionName, which
                    // ValidatePR_SwapNew fills before it is attached to the parent.
                    var pdtestResult = new TestCaseHelper.PDTestResult("PD2 and PD3 Mode", "");
                    pdtestResult.TestName = list[i].Value.TestConditionName;
                    ValidatePR_SwapNew(pdtestResult, i, list[i].Value.rev);
                    testResult.AddTest(pdtestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Evaluates one PD mode. It finds the tester-initiated PR_Swap AMS in this mode's slice of
        /// Port A data and records the UUT reply under #1, the Accept path's PS_RDY voltage and
        /// timing under #2, and the follow-up recovery under #3, then attaches all three to
        /// revTestResult. AmsElement[0], [1] and [2] are read as the PR_Swap, the reply and the UUT
        /// PS_RDY; GoodCRCInd on elements 1 and 2 is read as the tester GoodCRCs for the reply and
        /// the PS_RDY.
        /// </summary>
        private void ValidatePR_SwapNew(TestCaseHelper.PDTestResult revTestResult, int i, PD_Spec_Revision specRev)
        {
            try
            {
                var amslist_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int stAms;
                int spAms;
                // stAms/spAms and stMs/spMs bound iteration i within the AMS list and the message
                // list. Every lookup below goes through these bounds or through currItrDetails
                // built from them.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAms, out spAms, amslist_PortA, false);
                int stMs;
                int spMs;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stMs, out spMs, totalmsgList, false);
                var currItrDetails = new CurrentIterationDetails(totalmsgList, stMs, spMs, amslist_PortA, stAms, spAms);
                // The three check results are created up front and attached after the loop in
                // every case that does not throw, even when a path never updates them.
                var pdtestResult = new TestCaseHelper.PDTestResult("PR_Swap response check", "TEST.PD.PROT.SRC.10#1");
                var pdtestResult2 = new TestCaseHelper.PDTestResult("PS_RDY message check", "TEST.PD.PROT.SRC.10#2");
                var pdtestResult3 = new TestCaseHelper.PDTestResult("Hard_Reset message check", "TEST.PD.PROT.SRC.10#3");
                // waitCount counts UUT Wait replies and is also passed to GetDesiredAMS on
                // re-fetch. passCount counts completed passes. keepSearching is cleared by the
                // Accept, Reject, Not_Supported and other-reply branches, and set true again by
                // Wait.
                int waitCount = 0;
                var keepSearching = true;
                int passCount = 0;
                var id = new GetDesiredAMS_Param(stAms, spAms, AMSName.PR_Swap, SOP_TYPE.SOP, false, false, false);
                // This loop retries after each Wait response, accepting up to nCtsWaitCount Waits.
                // passCount caps the total passes at nCtsWaitCount + 5, so an AMS that never resolves
                // cannot loop forever.
                while (keepSearching && waitCount <= PDSpecLimits.nCtsWaitCount && passCount < PDSpecLimits.nCtsWaitCount + 5)
                {
                    // indx stays 1 on every pass, so the check-ID lookup always targets the same
                    // check entry.
                    var indx = 1;
                    var checkMsgIndex = 0;
                    var nextCheckIdIndex = 0;
                    var id2 = new GetDesiredAMS_Param(stAms, spAms, AMSName.PR_Swap, SOP_TYPE.SOP, false, false, false);
                    // The first pass locates the PR_Swap AMS through the check-ID lookup. After a
                    // Wait (waitCount > 0) or an AMS that was not a tester PR_Swap (passCount > 0), the next
                    // PR_Swap occurrence is fetched by count instead.
                    var atomicMessageSequence = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, indx, currItrDetails, out checkMsgIndex, out nextCheckIdIndex, AMSName.Get_PS_RDY_PR_Swap);
                    // passCount is at least 1 from the second pass on, so the re-fetch replaces
                    // the check-ID result on every pass after the first.
                    if (keepSearching && (waitCount != 0 || passCount != 0))
                    {
                        atomicMessageSequence = m_ObjPD2Helper.GetDesiredAMS(id2, true, waitCount, AMSStatus.Invalid, false, true, AMSStatus_Secondary.NotSpecified);
                    }
                    // BIsTesterInit is nullable; GetValueOrDefault turns a missing value into
                    // false, which sends such an AMS to the non-PR_Swap branch further down.
                    if (atomicMessageSequence != null && atomicMessageSequence.m_AMSName == AMSName.PR_Swap && atomicMessageSequence.BIsTesterInit.GetValueOrDefault())
                    {
                        // Element 0 is read as the PR_Swap itself. A null message from
                        // GetMessageFromTotallist falls to the provider-role branch below rather
                        // than to a #1 verdict.
                        int prSwapMsgIndex = atomicMessageSequence.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var prSwapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(prSwapMsgIndex);
                        if (prSwapMsg != null)
                        {
                            // Both the message type and the tester origin must match; a UUT packet
                            // or another type in this slot gives Display for #1 instead.
                            if (prSwapMsg.msgType == MsgType.Control_Msg_PR_Swap && prSwapMsg.IsTesterMsg)
                            {
                                // The AMS containing the PR_Swap is looked up by the message's
                                // global index and registered in IgnoreList with
                                // ControlMsgResponse before any reply is examined. Each pass that
                                // reaches here adds a new entry, so a swap answered with Wait
                                // twice and then Accept adds three entries.
                                var amsformsg = LibExtension.GetAMSForMsg(currItrDetails.amsList, prSwapMsg.ActualGlobalIndex, false);
                                var comVal = new ComValIgnMod(amsformsg.AmsIndex, true, CommonValTypeEn.ControlMsgResponse, false, null, false, AMSName.PR_Swap, MsgType.NONE, VDM_CMD.NONE, VDM_CMD_Type.NONE);
                                m_ObjPD2Helper.IgnoreList.Add(comVal);
                                // Element 1 is read as the UUT's reply. Every typed branch below
                                // also requires IsTesterMsg to be false, so a tester packet in
                                // this slot falls to the final catch-all Fail.
                                int replyMsgIndex = atomicMessageSequence.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                var replyMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(replyMsgIndex);
                                if (replyMsg != null)
                                {
                                    if (replyMsg.msgType == MsgType.Control_Msg_Accept && !replyMsg.IsTesterMsg)
                                    {
                                        // PD_Port_Type from the VIF decides whether Accept is
                                        // allowed. CONSUMER_PROVIDER, PROVIDER_CONSUMER and DRP
                                        // pass, while any other value fails and stops the search.
                                        // A missing field also fails and stops the search.
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDPORTTYPE);
                                        if (portType.HasValue)
                                        {
                                            if (portType == USBPDDeviceType.CONSUMER_PROVIDER ||
                                                portType == USBPDDeviceType.PROVIDER_CONSUMER ||
                                                portType == USBPDDeviceType.DRP)
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} message to PR_Swap message.The VIF field PD_Port_Type is set to {1} at protocol index {2}.", replyMsg.msgType.DeclaredName(), portType?.DeclaredName(), replyMsg.ActualGlobalIndex), -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            }
                                            else
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} message to PR_Swap message.The VIF field PD_Port_Type is set to {1} at protocol index {2}.", replyMsg.msgType.DeclaredName(), portType?.DeclaredName(), replyMsg.ActualGlobalIndex), -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                keepSearching = false;
                                            }
                                        }
                                        else
                                        {
                                            // The object-array overload of string.Format is used
                                            // here because four values are inserted: reply type,
                                            // PR_Swap type, the VIF field name and the reply's
                                            // global index.
                                            pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message.{2} field is missing in VIF at protocol index{3}", new object[]
                                            {
                                                replyMsg.msgType.DeclaredName(),
                                                prSwapMsg.msgType.DeclaredName(),
                                                USB_PD_Module_C2_Enums.PDPORTTYPE.DeclaredName(),
                                                replyMsg.ActualGlobalIndex
                                            }), -1, false);
                                            pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            keepSearching = false;
                                        }
                                        // The power-transition checks run only when Accept was
                                        // valid for the port type. Either way the loop ends after
                                        // this, because keepSearching is cleared at the end of the block.
                                        if (keepSearching)
                                        {
                                            // Element 1's GoodCRCInd is read as the tester's
                                            // GoodCRC for the Accept; its stop time is where the
                                            // PS_RDY delay below starts. A missing or non-tester
                                            // GoodCRC is reported on #2 as Display rather than
                                            // Fail.
                                            int replyGoodCrcIndex = atomicMessageSequence.ExpAMS.AmsElement[1].GoodCRCInd;
                                            var replyGoodCrc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(replyGoodCrcIndex);
                                            if (replyGoodCrc != null)
                                            {
                                                if (replyGoodCrc.msgType == MsgType.GoodCRC && replyGoodCrc.IsTesterMsg)
                                                {
                                                    // Element 2 is read as the UUT's PS_RDY after
                                                    // Accept. A null message there fails #2 with "not
                                                    // sent", and a message of another type or from the
                                                    // tester fails #2 with "incorrect message".
                                                    int psRdyMsgIndex = atomicMessageSequence.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                    var psRdyMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(psRdyMsgIndex);
                                                    if (psRdyMsg != null)
                                                    {
                                                        if (psRdyMsg.msgType == MsgType.Control_Msg_PS_RDY && !psRdyMsg.IsTesterMsg)
                                                        {
                                                            // The delay, in seconds, runs from the Accept
                                                            // GoodCRC's stop to the PS_RDY's start. For example,
                                                            // a GoodCRC ending at 2.100 and a PS_RDY starting at
                                                            // 2.550 give 0.450.
                                                            double dStopTime = replyGoodCrc.dStopTime;
                                                            double srcPSRdyStart = psRdyMsg.dStartTime;
                                                            double psRdyDelay = srcPSRdyStart - dStopTime;
                                                            // VBUS voltage is sampled from the real-time data at
                                                            // the instant PS_RDY starts. A value exactly at
                                                            // vSafe0V_Max passes, because only a greater value
                                                            // fails.
                                                            double valueAtTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime(VIChannel.Voltage, srcPSRdyStart);
                                                            pdtestResult2.UpdateTestDesc(string.Format("{0} message recieved at {1} V", MsgType.Control_Msg_PS_RDY.DeclaredName(), valueAtTime.ToString("#0.####")), -1, false);
                                                            if (valueAtTime > PDSpecLimits.vSafe0V_Max)
                                                            {
                                                                pdtestResult2.UpdateTestDesc(string.Format("{0} sent {1} message to PR_Swap response after VBUS voltage is not with in vSafe0V(0V-0.8V) at protocol index {2}.", OriginType.Device.DeclaredName(), MsgType.Control_Msg_PS_RDY.DeclaredName(), psRdyMsg.ActualGlobalIndex), -1, false);
                                                                pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                            }
                                                            else
                                                            {
                                                                pdtestResult2.UpdateTestDesc(string.Format("{0} sent {1} message to PR_Swap response after VBUS voltage is with in vSafe0V(0V-0.8V) at protocol index {2}.", OriginType.Device.DeclaredName(), MsgType.Control_Msg_PS_RDY.DeclaredName(), psRdyMsg.ActualGlobalIndex), -1, false);
                                                                pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                            }
                                                            // 0.685 s is the 35 ms + 650 ms sum named in the
                                                            // messages, and the test is strict, so exactly 0.685
                                                            // fails while the 0.450 example passes. In the text,
                                                            // "start time" prints the GoodCRC stop and "stop
                                                            // time" prints the PS_RDY start, the two ends of the
                                                            // measured interval. The voltage and timing verdicts
                                                            // both go to pdtestResult2, one after the other.
                                                            if (psRdyDelay < 0.685)
                                                            {
                                                                pdtestResult2.UpdateTestDesc(string.Format("UUT sent PS_RDY within tSrcTransition_Max(35ms) + tSrcSwapStdby_Max(650ms) time.The time interval is {0}s, start time {1}s, stop time {2}s at protocol index {3}.", new object[]
                                                                {
                                                                    psRdyDelay.ToString("#0.####"),
                                                                    dStopTime.ToString("#0.####"),
                                                                    srcPSRdyStart.ToString("#0.####"),
                                                                    psRdyMsg.ActualGlobalIndex
                                                                }), -1, false);
                                                                pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                            }
                                                            else
                                                            {
                                                                pdtestResult2.UpdateTestDesc(string.Format("UUT sent PS_RDY not within tSrcTransition_Max(35ms) + tSrcSwapStdby_Max(650ms) time.The time interval is {0}s, start time {1}s, stop time {2}s at protocol index {3}.", new object[]
                                                                {
                                                                    psRdyDelay.ToString("#0.####"),
                                                                    dStopTime.ToString("#0.####"),
                                                                    srcPSRdyStart.ToString("#0.####"),
                                                                    psRdyMsg.ActualGlobalIndex
                                                                }), -1, false);
                                                                pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                            }
                                                            // Element 2's GoodCRCInd is read as the tester's
                                                            // GoodCRC for the UUT PS_RDY; its stop time is the
                                                            // reference point for the recovery timing in
                                                            // Type_C_Err_Recv_Validation.
                                                            int psRdyGoodCrcIndex = atomicMessageSequence.ExpAMS.AmsElement[2].GoodCRCInd;
                                                            var psRdyGoodCrc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(psRdyGoodCrcIndex);
                                                            if (psRdyGoodCrc != null)
                                                            {
                                                                if (psRdyGoodCrc.msgType == MsgType.GoodCRC && psRdyGoodCrc.IsTesterMsg)
                                                                {
                                                                    // The message after the UUT's PS_RDY is searched in
                                                                    // up to three steps, each tried only when the
                                                                    // previous one returned null. First a PS_RDY on SOP
                                                                    // from the next global index. Then a Hard_Reset with
                                                                    // SOP_SECOND_ORD. Then a Soft_Reset with
                                                                    // SOP_DEBUG_DOUBLE_PRIME, with both later lookups
                                                                    // given the PS_RDY's own index.
                                                                    var valMsgSeq = new ValidateMsgSeq(MsgType.Control_Msg_PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.TS_PRL_HC_SEND_PACKET_ONLY);
                                                                    int responseIndex;
                                                                    var afterPsRdyMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(currItrDetails.msgList, psRdyMsg.ActualGlobalIndex + 1, valMsgSeq, out responseIndex, true, true, false);
                                                                    if (afterPsRdyMsg == null)
                                                                    {
                                                                        valMsgSeq = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP_SECOND_ORD, 0, MsgTypeSec.TS_PRL_HC_SEND_PACKET_ONLY);
                                                                        afterPsRdyMsg = m_ObjPD2Helper.GetPDMsgFromList(currItrDetails.msgList, valMsgSeq, psRdyMsg.ActualGlobalIndex, false, 0);
                                                                        if (afterPsRdyMsg == null)
                                                                        {
                                                                            valMsgSeq = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP_DEBUG_DOUBLE_PRIME, 0, MsgTypeSec.TS_PRL_HC_SEND_PACKET_ONLY);
                                                                            afterPsRdyMsg = m_ObjPD2Helper.GetPDMsgFromList(currItrDetails.msgList, valMsgSeq, psRdyMsg.ActualGlobalIndex, true, 0);
                                                                        }
                                                                    }
                                                                    if (afterPsRdyMsg != null)
                                                                    {
                                                                        // A tester PS_RDY after the UUT's PS_RDY is reported
                                                                        // on #3 as Display, and no recovery timing is
                                                                        // checked.
                                                                        if (afterPsRdyMsg.msgType == MsgType.Control_Msg_PS_RDY && afterPsRdyMsg.IsTesterMsg)
                                                                        {
                                                                            pdtestResult3.UpdateTestDesc(string.Format("Tester initiated {0} message at protocol index {1}.", afterPsRdyMsg.msgType.DeclaredName(), afterPsRdyMsg.ActualGlobalIndex), -1, false);
                                                                            pdtestResult3.UpdateTestResult(AppFrameWork.TestResult.Display);
                                                                        }
                                                                        else if (afterPsRdyMsg.msgType == MsgType.Hard_Reset && !afterPsRdyMsg.IsTesterMsg)
                                                                        {
                                                                            // A UUT Hard_Reset is timed against tPSSourceOn from
                                                                            // the stop of the tester GoodCRC that acknowledged
                                                                            // the UUT PS_RDY.
                                                                            Type_C_Err_Recv_Validation(pdtestResult3, afterPsRdyMsg, psRdyGoodCrc);
                                                                        }
                                                                        else
                                                                        {
                                                                            // Any other found message triggers one more search
                                                                            // through objHelper.Get_PDMessage for a Soft_Reset.
                                                                            // Only a UUT Soft_Reset is timed; anything else, or
                                                                            // nothing, fails #3.
                                                                            valMsgSeq = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP_DEBUG_DOUBLE_PRIME, 0, MsgTypeSec.TS_PRL_HC_SEND_PACKET_ONLY);
                                                                            afterPsRdyMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(currItrDetails.msgList, valMsgSeq, SOP_TYPE.SOP, null, psRdyMsg.ActualGlobalIndex);
                                                                            if (afterPsRdyMsg != null)
                                                                            {
                                                                                if (afterPsRdyMsg.msgType == MsgType.Soft_Reset && !afterPsRdyMsg.IsTesterMsg)
                                                                                {
                                                                                    Type_C_Err_Recv_Validation(pdtestResult3, afterPsRdyMsg, psRdyGoodCrc);
                                                                                }
                                                                                else
                                                                                {
                                                                                    pdtestResult3.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery", -1, false);
                                                                                    pdtestResult3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                pdtestResult3.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery", -1, false);
                                                                                pdtestResult3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Reached when all three searches after PS_RDY
                                                                        // returned null, which fails #3 with the same text
                                                                        // as the other no-recovery paths.
                                                                        pdtestResult3.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery", -1, false);
                                                                        pdtestResult3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // This Display outcome and the next cover a
                                                                    // non-tester or missing GoodCRC for the UUT PS_RDY;
                                                                    // in both cases #3 is left unset.
                                                                    pdtestResult2.UpdateTestDesc("Tester packet is missing", -1, false);
                                                                    pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Display);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                pdtestResult2.UpdateTestDesc("Tester packet is missing", -1, false);
                                                                pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Display);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            pdtestResult2.UpdateTestDesc("UUT sent incorrect message after received Accept.", -1, false);
                                                            pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        pdtestResult2.UpdateTestDesc("UUT not sent PS_RDY message after received Accept.", -1, false);
                                                        pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    pdtestResult2.UpdateTestDesc("Tester packet is missing", -1, false);
                                                    pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Display);
                                                }
                                            }
                                            else
                                            {
                                                pdtestResult2.UpdateTestDesc("Tester packet is missing", -1, false);
                                                pdtestResult2.UpdateTestResult(AppFrameWork.TestResult.Display);
                                            }
                                            keepSearching = false;
                                        }
                                    }
                                    else if (replyMsg.msgType == MsgType.Control_Msg_Reject && !replyMsg.IsTesterMsg)
                                    {
                                        // Reject ends the search. A PROVIDER PD_Port_Type passes.
                                        // Any other value, including a missing field, defers to
                                        // the VIF field read as CANPWRSNK_AN_PRSWP, where YES
                                        // passes, NO fails and a missing value fails.
                                        keepSearching = false;
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDPORTTYPE);
                                        if (portType == USBPDDeviceType.PROVIDER)
                                        {
                                            pdtestResult.UpdateTestDesc(string.Format("UUT respond Reject to PR_Swap message.The VIF field PD_Port_Type is set to Provider Only at protocol index {0}.", replyMsg.ActualGlobalIndex), -1, false);
                                            pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }
                                        else
                                        {
                                            Status? swapStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CANPWRSNK_AN_PRSWP);
                                            if (swapStatus == Status.YES)
                                            {
                                                pdtestResult.UpdateTestDesc(
                                                    string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} value is {2} at protocol index {3}.",
                                                                    replyMsg.msgType.DeclaredName(),
                                                                    USB_PD_Module_C2_Enums.CANPWRSNK_AN_PRSWP.DeclaredName(),
                                                                    swapStatus.Value.DeclaredName(),
                                                                    replyMsg.ActualGlobalIndex
                                                                 ),
                                                                 -1
                                                                 , false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            }
                                            else if (swapStatus == Status.NO)
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} value is {2} at protocol index {3}.",
                                                                                            replyMsg.msgType.DeclaredName(),
                                                                                            USB_PD_Module_C2_Enums.CANPWRSNK_AN_PRSWP.DeclaredName(),
                                                                                            swapStatus.Value.DeclaredName(),
                                                                                            replyMsg.ActualGlobalIndex)
                                                                    , -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                            else
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} is missing at protocol index {2}.", replyMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.PDPORTTYPE.DeclaredName(), replyMsg.ActualGlobalIndex), -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                        }
                                    }
                                    else if (replyMsg.msgType == MsgType.Control_Msg_Wait && !replyMsg.IsTesterMsg)
                                    {
                                        // Wait keeps the loop going for another pass with
                                        // waitCount raised. Up to nCtsWaitCount Waits each record
                                        // Pass, and the next one records Fail. For example, with
                                        // nCtsWaitCount of 2, the third Wait makes waitCount 3 and
                                        // fails, and 3 <= 2 is false, so no further pass runs.
                                        keepSearching = true;
                                        waitCount++;
                                        pdtestResult.UpdateTestDesc("UUT respond Wait to PR_Swap message.", -1, false);
                                        if (waitCount > PDSpecLimits.nCtsWaitCount)
                                        {
                                            pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        }
                                        else
                                        {
                                            pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }
                                    }
                                    else if (replyMsg.msgType == MsgType.Not_Supported && !replyMsg.IsTesterMsg)
                                    {
                                        // Not_Supported ends the search and follows the Reject
                                        // logic. In addition, a Rev1_0 mode records a further
                                        // Fail: in the PROVIDER branch after the Pass, and in the
                                        // other branch after whichever VIF verdict was set.
                                        keepSearching = false;
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDPORTTYPE);
                                        if (portType == USBPDDeviceType.PROVIDER)
                                        {
                                            pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} value is Provider Only at protocol index {2}.", replyMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.PDPORTTYPE.DeclaredName(), replyMsg.ActualGlobalIndex), -1, false);
                                            pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            if (specRev == PD_Spec_Revision.Rev1_0)
                                            {
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            Status? swapStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CANPWRSNK_AN_PRSWP);
                                            if (swapStatus == Status.YES)
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} value is {2} at protocol index {3}.",
                                                                                            replyMsg.msgType.DeclaredName(),
                                                                                            USB_PD_Module_C2_Enums.CANPWRSNK_AN_PRSWP.DeclaredName(),
                                                                                            swapStatus.Value.DeclaredName(),
                                                                                            replyMsg.ActualGlobalIndex
                                                                                            ),
                                                             -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            }
                                            else if (swapStatus == Status.NO)
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} value is {2} at protocol index {3}.",
                                                                                            replyMsg.msgType.DeclaredName(),
                                                                                            USB_PD_Module_C2_Enums.CANPWRSNK_AN_PRSWP.DeclaredName(),
                                                                                            swapStatus.Value.DeclaredName(),
                                                                                            replyMsg.ActualGlobalIndex)
                                                                , -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                            else
                                            {
                                                pdtestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.The VIF field {1} is missing at protocol index {2}.", replyMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.PDPORTTYPE.DeclaredName(), replyMsg.ActualGlobalIndex), -1, false);
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                            if (specRev == PD_Spec_Revision.Rev1_0)
                                            {
                                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other reply type, or an expected type sent by the
                                        // tester, fails #1 and ends the search.
                                        keepSearching = false;
                                        pdtestResult.UpdateTestDesc("UUT respond " + replyMsg.msgType.DeclaredName() + " to PR_Swap message.", -1, false);
                                        pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // No reply found fails #1 but leaves keepSearching true, so
                                    // the loop keeps re-fetching until passCount reaches
                                    // nCtsWaitCount + 5.
                                    pdtestResult.UpdateTestDesc("UUT not respond to PR_Swap message.", -1, false);
                                    pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                }
                            }
                            else
                            {
                                // A non-tester or non-PR_Swap message in element 0 gives Display
                                // for #1 and also leaves the loop running.
                                pdtestResult.UpdateTestDesc("Tester packet is missing", -1, false);
                                pdtestResult.UpdateTestResult(AppFrameWork.TestResult.Display);
                            }
                        }
                        else if (objBringUp.PowerRole == TesterPowerRole.PROVIDER || objBringUp.PowerRole == TesterPowerRole.PROVIDER42)
                        {
                            PDModeDetails obj_4ResDetails = null;
                            m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out obj_4ResDetails);
                            m_ObjPD2Helper.ValidateRpPackets(obj_4ResDetails, revTestResult);
                        }
                        else
                        {
                            revTestResult.UpdateTestDesc("Tester packet is missing", -1, false);
                            revTestResult.UpdateTestResult(AppFrameWork.TestResult.Display);
                        }
                    }
                    else if (atomicMessageSequence != null)
                    {
                        // The AMS found is not a tester PR_Swap, so the next PR_Swap AMS is
                        // fetched. The loop continues while keepSearching stays true.
                        atomicMessageSequence = m_ObjPD2Helper.GetDesiredAMS(id, true, waitCount, AMSStatus.Invalid, false, true, AMSStatus_Secondary.NotSpecified);
                    }
                    else
                    {
                        // No AMS at all fails the mode's own result and leaves the loop at once
                        // with break, skipping the passCount increment.
                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        revTestResult.UpdateTestDesc("Kindly check Check ID and confirm the failure", -1, false);
                        break;
                    }
                    // Counted at the end of every pass that did not break. Once it is nonzero, the
                    // next pass re-fetches through GetDesiredAMS.
                    passCount++;
                }
                // Attached in the order #1, #2, #3, whether or not each was updated inside the
                // loop.
                m_ObjPD2Helper.AddTestResult(revTestResult, pdtestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, pdtestResult2);
                m_ObjPD2Helper.AddTestResult(revTestResult, pdtestResult3);
                // Finds the next assertion message from iStMsgList in this mode's message list and
                // moves iStMsgList to it. If none is found, iStMsgList keeps its value.
                var nextAssertionMessage = LibExtension.GetNextAssertionMessage(currItrDetails.msgList, currItrDetails.iStMsgList, MsgTypeSec.NotSupported, -1, -1);
                if (nextAssertionMessage != null)
                {
                    currItrDetails.iStMsgList = nextAssertionMessage.ActualGlobalIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Times a recovery message against the tPSSourceOn window. The interval, in seconds, runs
        /// from the stop of the tester GoodCRC for the UUT PS_RDY to the start of the Hard_Reset or
        /// Soft_Reset. A value strictly inside the limits passes and returns, below Min fails as
        /// early, and above Max fails as late. A value exactly equal to either limit matches none
        /// of the three tests and leaves testResult unchanged.
        /// </summary>
        private void Type_C_Err_Recv_Validation(TestCaseHelper.PDTestResult testResult, PDMessage errRecPdMsg, PDMessage goodCRCPdMsg)
        {
            double dStopTime = goodCRCPdMsg.dStopTime;
            double recoveryStart = errRecPdMsg.dStartTime;
            double recoveryTime = recoveryStart - dStopTime;
            // With the 390 ms and 480 ms limits named in the text, an interval of 0.420 passes
            // here, while 0.350 falls through to the early-failure branch below.
            if (recoveryTime < PDSpecLimits.tPSSourceOn_Max && recoveryTime > PDSpecLimits.tPSSourceOn_Min)
            {
                testResult.UpdateTestDesc(string.Format("UUT sent Type-C Error Recovery within tPSSourceOn[390ms -480ms].The time interval is {0}s at protocol index {1}", recoveryTime.ToString("#0.####"), errRecPdMsg.ActualGlobalIndex), -1, false);
                testResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                return;
            }
            // Only reached when the window test failed, so this and the next test split the
            // remaining values by side.
            if (recoveryTime < PDSpecLimits.tPSSourceOn_Min)
            {
                testResult.UpdateTestDesc(string.Format("UUT sent Type-C Error Recovery before tPSSourceOn_Min(390ms).The time interval is {0}s at protocol index {1}", recoveryTime.ToString("#0.####"), errRecPdMsg.ActualGlobalIndex), -1, false);
                testResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                return;
            }
            if (recoveryTime > PDSpecLimits.tPSSourceOn_Max)
            {
                testResult.UpdateTestDesc(string.Format("UUT sent Type-C Error Recovery after tPSSourceOn_Max(480ms).The time interval is {0}s at protocol index  {1}", recoveryTime.ToString("#0.####"), errRecPdMsg.ActualGlobalIndex), -1, false);
                testResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
            }
        }
    }
}
