/*
 * Checks how a sink answers when, after the PD contract, the tester sends PR_Swap and then holds
 * back PS_RDY. Without firmware implementation, Configure builds a received-message group that
 * sets the tester's GoodCRC and PR_Swap behaviour, adds a NO_PS_RDY_MSG_ASSERTION timestamp, and
 * registers an expected Provider-to-Consumer role change. Validate runs the base checks and
 * returns early on a PC/CP assertion. In firmware mode it then walks every supported PD mode. For
 * each mode, ValidatePR_SwapFWCfg finds the tester's PR_Swap, grades the UUT's reply against VIF
 * fields, and times the UUT's Type-C Error Recovery against the tPSSourceOff limits; AddTestResult
 * attaches both verdicts.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TestCaseHelper;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Configure and Validate both branch on IsFWImple, and the constructor reads it only once. The
    /// firmware path does its grading in Validate, while the other path prepares tester traffic in
    /// Configure and relies on base.Validate.
    /// </summary>
    class TEST_PD_PROT_SNK_12_PR_Swap_PSSourceOffTimer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Sets the supported PD mode.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Passes the helpers to the base class, then fixes the PD mode and reads the firmware flag
        /// that selects the configuration and validation path.
        /// </summary>
        public TEST_PD_PROT_SNK_12_PR_Swap_PSSourceOffTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Pins this test to PD_3_0_PRL_20, whatever value the base constructor left in the
            // property.
            m_SupportedPDVersion = SupportedPDMode.PD_3_0_PRL_20;

            // IsFWImple is a copy of the host setting at construction time, so later changes on
            // the host do not reach this instance.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Builds the message group sent after the PD contract: PR_Swap without a following PS_RDY.
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // The group keeps its entries in the order they are added: GoodCRC config, PS_RDY
            // suppression, PR_Swap, then the no-PS_RDY assertion.
            FwMsgGrp AfterMsgGrp = new FwMsgGrp();          

            AfterMsgGrp.cfgType = FwMsgCfgType.RXMESSAGE;

            // Tester communication stays off while the PDCtrl calls below fill m_databuffer_PDC.
            // It is switched back on only after the finished group is published.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            // Each PDCtrl call writes m_databuffer_PDC, and the AddRange after it copies the
            // buffer as it is at that moment. Every FwMsgCfg must therefore be filled right after
            // its own call and before the next one.
            FwMsgCfg RXReady = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.GoodCRC);
            // This first entry gets TxTimer 500 and RxExpTimer 0.
            RXReady.TxTimer = 500;
            RXReady.RxExpTimer = 0;
            RXReady.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            AfterMsgGrp.msgList.Add(RXReady);

            FwMsgCfg GoodCRC = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            // Called with a count of 5 and MsgType.PS_RDY; the buffer it leaves is copied into the
            // entry named GoodCRC.
            m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(5, MsgType.PS_RDY, VDM_CMD.VDM_CMD_FR_MORE_CAP_RESP_REQ_1, false);

            // This entry waits 2000 on both the transmit and the receive-expectation timer, longer
            // than the first entry.
            GoodCRC.TxTimer =  2000;
            GoodCRC.RxExpTimer = 2000;
            GoodCRC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            AfterMsgGrp.msgList.Add(GoodCRC);

            FwMsgCfg PRSwap = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Fills the buffer for PR_Swap with ACCEPT_PR_SWAP. This entry sets no timers, unlike
            // the others.
            m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.ACCEPT_PR_SWAP, false, false);
            PRSwap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            AfterMsgGrp.msgList.Add(PRSwap);

            FwMsgCfg NoPS_RDY = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The final entry's TxTimer of 5000 is the longest in the group, and the no-PS_RDY
            // assertion hangs on it.
            NoPS_RDY.TxTimer = 5000;
            // The assertion ID is narrowed to a byte before it is passed, with 1 as the second
            // argument.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp((byte)AssertionMessageID.NO_PS_RDY_MSG_ASSERTION, 1);
            NoPS_RDY.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            AfterMsgGrp.msgList.Add(NoPS_RDY);

            // Configure calls base.Configure only after this method, so the base configuration
            // sees this group.
            m_ObjConfHelp.MessageGroup_AfterPDC = AfterMsgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            // Always returns true. Configure ignores the value.
            return true;

        }
       
        /// <summary>
        /// Mandatory.
        /// Add all configurations here including any firmware configuration
        /// that needs to be pushed. This API will be invoked by TestManager.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Stays false if an exception is thrown before a branch sets it, and that false is
            // what the caller receives.
            bool iRetVal = false;
            try
            {
                // Firmware path: iRetVal is set to true before base.Configure, so the base result
                // is discarded and no after-PDC group is built.
                if (IsFWImple)
                {
                    iRetVal = true;
                    base.Configure();
                }
                else
                {
                    // The dual-role value must be set before the message group and base.Configure
                    // run, because both come after it.
                    m_ObjConfHelp.m_iDualRolePower = 1; //For Provider to Become Consumer
                    // Must run before base.Configure so MessageGroup_AfterPDC is already filled
                    // when the base configuration is pushed.
                    ConstructAfterPDCMessageGroup();
                    // Tells bring-up validation to expect the tester to go from Provider to
                    // Consumer. The third argument is 0.
                    TesterFields_Validation objFields = new TesterFields_Validation(ExpectedPowerRole.PMode_Provider,
                        ExpectedPowerRole.PMode_Consumer,0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objFields);
                    // Without firmware implementation, the result of Configure is whatever
                    // base.Configure returns.
                    iRetVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, and the method returns the current iRetVal.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return iRetVal;
        }

        /// <summary>
        /// Validates based on received byte stream and protocol index during execute phase of test.
        /// This API will be invoked by TestManager.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // The top-level result; the per-mode results from ValidationChanges_FirmwareConfig are
            // nested under it.
            PDTestResult AMSTestResult = new PDTestResult(
                "Validate PR_Swap – PSSourceOff Timer Timeout", "");

            try
            {
                // In firmware mode, step conditions are registered before base.Validate and the
                // per-mode checks run.
                if (IsFWImple) PreVal();

                base.Validate();
                // A PC/CP assertion hit ends validation with the result as Check_PC_CP_Assertion
                // left it, and the per-mode checks are skipped.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(AMSTestResult))
                {
                    return AMSTestResult;
                }

                // Without firmware implementation, only base.Validate and the assertion check
                // grade the run.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(AMSTestResult);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged, and the partly filled result is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return AMSTestResult;
        }

        public void PreVal()
        {
            try
            {
                // Adds one step condition per supported-mode key. The value "1,2" matches the two
                // check IDs used in ValidatePR_SwapFWCfg (#1 and #2).
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The loop reads Dict[i] for i from 0 to Count-1, so the keys must run from 0 with
                // no gaps. With keys {1,2}, Dict[0] throws KeyNotFoundException on the first pass;
                // the catch logs it and no mode is graded.
                Dictionary<int, PDModeDetails> Dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                PDTestResult testResult = new PDTestResult("", "");

                for (int i = 0; i < Dict.Count; i++)
                {
                    // Each mode gets a fresh result named after that mode's TestConditionName, so
                    // verdicts from one mode never mix with another.
                    testResult = new PDTestResult("", "");
                    testResult.TestName = Dict[i].TestConditionName;
                    // startInd is reset to 0 for every mode before it is passed by reference.
                    int startInd = 0;
                    ValidatePR_SwapFWCfg(testResult, i, ref startInd);

                    // Attaches the mode's result under the overall result. If the mode's verdict
                    // is still Unknown, it takes the result of the last entry already attached.
                    AddTestResult(baseTestResult, testResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        private void ValidatePR_SwapFWCfg(PDTestResult revTestResult, int i, ref int startInd)
        {
            try
            {
                // Two sub-results: #1 grades the UUT's reply to PR_Swap, and #2 grades the Type-C
                // Error Recovery timing. Both are attached after the loop.
                PDTestResult revvTestResult = new PDTestResult("PR_Swap response check", "TEST.PD.PROT.SNK.12#1");
                PDTestResult typeCTestResult = new PDTestResult("USB Type-C Error Recovery check", "TEST.PD.PROT.SNK.12#2");

                // Loop state: waitCount counts Wait replies, flag stays true until a reply settles
                // the outcome, and attempt counts passes.
                int waitCount = 0;
                bool flag = true;
                int attempt = 0;
                List<AtomicMessageSequence> list_AMSVar = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> list_MSG = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //finding AMS startindex and endindex.
                int AMS_Si = -1, AMS_Ei = -1;
                // Gets the AMS index range for mode i, so later searches stay inside this mode's
                // traffic.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out AMS_Si,
                    out AMS_Ei, list_AMSVar, false);

                int AMSP_Si, AMSP_Ei;
                // Gets the message index range for this mode's assertion packets in the full
                // message list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out AMSP_Si,
                    out AMSP_Ei, list_MSG, false);

                // Bundles both message ranges and both AMS ranges, so the later searches look only
                // at mode i.
                CurrentIterationDetails DataSource = new CurrentIterationDetails(list_MSG, AMSP_Si,
                    AMSP_Ei, list_AMSVar, AMS_Si, AMS_Ei);

                int BU = ExpectedPowerRole.PMode_Consumer;
                int amsStrtInd, amsEndInd;
                // The first pass uses an Error_Recovery AMS looked up for the Consumer role. If
                // none is found, the loop breaks at once through the null branch.
                AtomicMessageSequence sampleAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, BU,
                    DataSource, out amsStrtInd, out amsEndInd, AMSName.Error_Recovery);

                // Search parameters for an SOP PR_Swap AMS inside this mode's AMS range. From the
                // second pass on, they are reused with the current waitCount.
                var ExpAMS_PR_SWAP = new GetDesiredAMS_Param(DataSource.iStAmsList,
                DataSource.iSPAmsList, AMSName.PR_Swap, SOP_TYPE.SOP, false, false, false);

                // At most 15 passes. The loop also stops once waitCount passes 10, or when a
                // settling reply sets flag to false.
                while (flag && (waitCount <= 10) && attempt < 15)
                {
                    // From the second pass on, the AMS is searched again as a PR_Swap, using the
                    // current waitCount.
                    if (attempt != 0 && flag)
                    {
                        sampleAMS = m_ObjPD2Helper.GetDesiredAMS(ExpAMS_PR_SWAP, true, waitCount);
                    }
                    if (sampleAMS != null)
                    {
                        // Only a PR_Swap AMS started by the tester is graded. Any other AMS goes
                        // to the else branch, which looks up the PR_Swap AMS instead.
                        if (sampleAMS.m_AMSName == AMSName.PR_Swap && sampleAMS.BIsTesterInit.GetValueOrDefault())
                        {
                            // AMS element 0 holds the index of the PR_Swap message, and element 1
                            // holds the index of the reply.
                            int ex = sampleAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage PR_SWAP_PDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ex);
                            if (PR_SWAP_PDMsg != null)
                            {
                                if (PR_SWAP_PDMsg.msgType == MsgType.Pr_Swap && PR_SWAP_PDMsg.IsTesterMsg)
                                {
                                    int ux = sampleAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    // The reply is read from TotalmsgList by direct index. An
                                    // index out of range throws; the catch at the end logs it, and
                                    // neither sub-result is attached.
                                    PDMessage PR_SWAP_PDMsg_Response = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ux];
                                    if (PR_SWAP_PDMsg_Response != null)
                                    {
                                        if (PR_SWAP_PDMsg_Response.msgType == MsgType.Accept && !PR_SWAP_PDMsg_Response.IsTesterMsg)
                                        {
                                            // A UUT Accept settles the exchange and ends the loop
                                            // after this pass.
                                            flag = false;
                                            //Adding ignore command for the pd message GoodCRC
                                            AtomicMessageSequence NextAMSInProgress = LibExtension.GetAMSForMsg(m_ObjPD2Helper.DataStrmService.GetAMSList_PortA, PR_SWAP_PDMsg.ActualGlobalIndex);
                                            if (NextAMSInProgress != null)
                                            {
                                                // Adds an ignore entry so the alternate-message
                                                // check skips GoodCRC inside this PR_Swap AMS.
                                                ComValIgnMod AMSType = new ComValIgnMod(NextAMSInProgress.AmsIndex, true, CommonValTypeEn.CheckAlternateMessageValidation, false, null, false, AMSName.PR_Swap, MsgType.GoodCRC);
                                                m_ObjPD2Helper.IgnoreList.Add(AMSType);
                                            }
                                            // Accepting passes only if VIF sets
                                            // Accept_PR_Swap_As_Snk to OK. Any other status, or a
                                            // missing field, fails check #1.
                                            if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Accept_PR_Swap_As_Snk) is Status BIsValid)
                                            {
                                                if (BIsValid == Status.OK)
                                                    revvTestResult.UpdateTestResult(TestResult.Pass);
                                                else revvTestResult.UpdateTestResult(TestResult.Fail);
                                                revvTestResult.UpdateTestDesc($"UUT respond Accept to PR_Swap message." +
                                                    $"The VIF field Accept_PR_Swap_As_Snk is set to " +
                                                    $"{BIsValid.DeclaredName()}");
                                            }
                                            else
                                            {
                                                revvTestResult.UpdateTestResult(TestResult.Fail);
                                                revvTestResult.UpdateTestDesc($"UUT respond " +
                                                    $"{PR_SWAP_PDMsg_Response.msgType.DeclaredName()} to {PR_SWAP_PDMsg.msgType.DeclaredName()} message." +
                                                    $"{USB_PD_Module_C2_Enums.Accept_PR_Swap_As_Snk.DeclaredName()} " +
                                                    $"field is missing in VIF");
                                            }
                                            // Alternate message validation to take of  PSS_Rdy•Hard_Reset•Hard_Reset	
                                            int AltAMSStart = 0;
                                            bool AltAMS_ValStatus = false;
                                            // Looks up the GoodCRC response to the UUT's Accept.
                                            // The message it returns is the time reference for the
                                            // tPSSourceOff check.
                                            PDMessage hReset = PDStateMachine.VerifyGoodCRCresponse(DataSource.msgList, MsgType.Accept, PR_SWAP_PDMsg_Response.ActualGlobalIndex,
                                             false, out AltAMSStart, out AltAMS_ValStatus);
                                            // Without that reference message, nothing can be
                                            // timed, so check #2 is marked Incomplete.
                                            if (hReset != null)
                                            {
                                                ValidateMsgSeq ValAltMSGList = null;
                                                // Takes the first message after the Accept to decide
                                                // which case of check #2 applies.
                                                PDMessage nextMsg = LibExtension.GetNextPDMessage(DataSource.msgList, PR_SWAP_PDMsg_Response.ActualGlobalIndex + 1);
                                                if (nextMsg != null)
                                                {
                                                    // A tester PS_RDY here means PS_RDY was not held
                                                    // back, so check #2 cannot be graded and is marked
                                                    // Incomplete.
                                                    if (nextMsg.msgType == MsgType.PS_RDY && nextMsg.IsTesterMsg)
                                                    {
                                                        typeCTestResult.UpdateTestDesc($"Tester initiated " +
                                                        $"{nextMsg.msgType.DeclaredName()} message at protocol index {nextMsg.ActualGlobalIndex}.");
                                                        typeCTestResult.UpdateTestResult(TestResult.Incomplete);
                                                    }
                                                    else if (nextMsg.msgType == MsgType.Type_C_Error_Recovery && !nextMsg.IsTesterMsg)
                                                    {
                                                        // The UUT's Error Recovery is expected here, so it
                                                        // is added to the ignore list for the
                                                        // unexpected-message check before its timing is
                                                        // graded.
                                                        ComValIgnMod typeCERRComValIgnMod = new ComValIgnMod(nextMsg.ActualGlobalIndex, false,
                                                       CommonValTypeEn.CheckUnexpectedMessageValidation, false, null, false, AMSName.Error_Recovery, MsgType.Type_C_Error_Recovery);
                                                        m_ObjPD2Helper.IgnoreList.Add(typeCERRComValIgnMod);
                                                        Type_C_Err_Recv_Validation(typeCTestResult, nextMsg, hReset);
                                                    }
                                                    else
                                                    {
                                                        //checking if UUT sent Hard_Reset but do not have type c error recovery
                                                        ValAltMSGList = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.Hard_Reset_ID, 0, MsgTypeSec.PD_Reset);
                                                        nextMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(DataSource.msgList, ValAltMSGList, SOP_TYPE.SOP, null, PR_SWAP_PDMsg_Response.ActualGlobalIndex);
                                                        if (nextMsg != null)
                                                        {
                                                            if (nextMsg.msgType == MsgType.Hard_Reset && !nextMsg.IsTesterMsg)
                                                            {
                                                                // After a UUT Hard_Reset, it looks for the
                                                                // Type_C_Error_Recovery assertion following the
                                                                // Accept. That message's start time is what gets
                                                                // timed.
                                                                PDMessage ValRef = m_ObjPD2Helper.objHelper.GetAssertionMessage(DataSource.msgList, PR_SWAP_PDMsg_Response.ActualGlobalIndex, MsgType.Control, MsgTypeSec.PD_Reset, MsgTypeSec.Hard_Reset, MsgTypeSec.Type_C_Error_Recovery);
                                                                if (ValRef != null)
                                                                {
                                                                    Type_C_Err_Recv_Validation(typeCTestResult, ValRef, hReset);
                                                                }
                                                                else
                                                                {
                                                                    // A UUT Hard_Reset without a matching error-recovery
                                                                    // assertion fails check #2.
                                                                    typeCTestResult.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery");
                                                                    typeCTestResult.UpdateTestResult(TestResult.Fail);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The Hard_Reset found was not from the UUT, so
                                                                // check #2 fails.
                                                                typeCTestResult.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery");
                                                                typeCTestResult.UpdateTestResult(TestResult.Fail);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No Hard_Reset after the Accept, so check #2 fails.
                                                            typeCTestResult.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery");
                                                            typeCTestResult.UpdateTestResult(TestResult.Fail);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    //checking if UUT sent Hard_Reset but do not have type c error recovery
                                                    ValAltMSGList = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.Hard_Reset_ID, 0, MsgTypeSec.PD_Reset);
                                                    // Same Hard_Reset and error-recovery search as
                                                    // above, used when no message follows the Accept at
                                                    // all.
                                                    nextMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(DataSource.msgList, ValAltMSGList, SOP_TYPE.SOP, null, PR_SWAP_PDMsg_Response.ActualGlobalIndex);
                                                    if (nextMsg != null)
                                                    {
                                                        if (nextMsg.msgType == MsgType.Hard_Reset && !nextMsg.IsTesterMsg)
                                                        {
                                                            PDMessage ValRef = m_ObjPD2Helper.objHelper.GetAssertionMessage(DataSource.msgList, PR_SWAP_PDMsg_Response.ActualGlobalIndex, MsgType.Control, MsgTypeSec.PD_Reset, MsgTypeSec.Hard_Reset, MsgTypeSec.Type_C_Error_Recovery);
                                                            if (ValRef != null)
                                                            {
                                                                Type_C_Err_Recv_Validation(typeCTestResult, ValRef, hReset);
                                                            }
                                                            else
                                                            {
                                                                // A UUT Hard_Reset without a matching error-recovery
                                                                // assertion fails check #2.
                                                                typeCTestResult.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery");
                                                                typeCTestResult.UpdateTestResult(TestResult.Fail);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The Hard_Reset found was not from the UUT, so
                                                            // check #2 fails.
                                                            typeCTestResult.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery");
                                                            typeCTestResult.UpdateTestResult(TestResult.Fail);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No Hard_Reset after the Accept, so check #2 fails.
                                                        typeCTestResult.UpdateTestDesc("UUT failed to send Hard_Reset and no Error Recovery");
                                                        typeCTestResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The GoodCRC reference was not found after the
                                                // Accept, so check #2 is marked Incomplete.
                                                typeCTestResult.UpdateTestDesc("Tester message is missing");
                                                typeCTestResult.UpdateTestResult(TestResult.Incomplete);
                                            }
                                        }
                                        else if ((PR_SWAP_PDMsg_Response.msgType == MsgType.Reject ||
                                            PR_SWAP_PDMsg_Response.msgType == MsgType.Not_Supported) && !PR_SWAP_PDMsg_Response.IsTesterMsg)
                                        {
                                            // Reject or Not_Supported also settles the exchange.
                                            // Check #2 is never set on this path, so AddTestResult
                                            // later gives it check #1's result.
                                            flag = false;
                                            revvTestResult.UpdateTestDesc($"UUT respond " +
                                                $"{PR_SWAP_PDMsg_Response.msgType.DeclaredName()}" +
                                                $" to {PR_SWAP_PDMsg.msgType.DeclaredName()} message at protocol index" +
                                                PR_SWAP_PDMsg_Response.ActualGlobalIndex);
                                            // A UFP port passes on a refusal. Any other port type
                                            // passes only when VIF does not set
                                            // Accept_PR_Swap_As_Snk to OK.
                                            if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PDPort_Type) is USBPDDeviceType BIsValid)
                                            {
                                                revvTestResult.UpdateTestDesc($"The VIF field PD_Port_Type is set to {BIsValid.DeclaredName()}");
                                                switch (BIsValid)
                                                {
                                                    case USBPDDeviceType.UFP:
                                                        revvTestResult.UpdateTestResult(TestResult.Pass);
                                                        revvTestResult.UpdateTestDesc($"UUT respond " +
                                                            $"{PR_SWAP_PDMsg_Response.msgType.DeclaredName()}" +
                                                            $" to PR_Swap message.");
                                                        break;
                                                    default:
                                                        // Example: a DRP port whose VIF says
                                                        // Accept_PR_Swap_As_Snk = OK, but which rejected,
                                                        // fails. The same port with any other status passes.
                                                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Accept_PR_Swap_As_Snk) is Status IsValid)
                                                        {
                                                            if (IsValid == Status.OK)
                                                                revvTestResult.UpdateTestResult(TestResult.Fail);
                                                            else revvTestResult.UpdateTestResult(TestResult.Pass);

                                                            revvTestResult.UpdateTestDesc($"The VIF field Accepts_PR_Swap_As_Snk is set to {IsValid.DeclaredName()}");
                                                        }
                                                        else
                                                        {
                                                            revvTestResult.UpdateTestResult(TestResult.Fail);
                                                            revvTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.Accept_PR_Swap_As_Snk.DeclaredName()} field is missing in VIF");
                                                        }
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Without PD_Port_Type in VIF, the refusal cannot be
                                                // judged, so check #1 fails.
                                                revvTestResult.UpdateTestResult(TestResult.Fail);
                                                revvTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.PDPort_Type.DeclaredName()} field is missing in VIF");
                                            }
                                        }
                                        else if (PR_SWAP_PDMsg_Response.msgType == MsgType.Wait &&
                                            !PR_SWAP_PDMsg_Response.IsTesterMsg)
                                        {
                                            // Wait keeps the loop going and adds one to waitCount,
                                            // which the next AMS search receives.
                                            flag = true;
                                            waitCount++;
                                            revvTestResult.UpdateTestDesc($"UUT respond Wait to PR_Swap message.");
                                            // Too many Waits fail check #1 and leave the loop.
                                            // Otherwise the pass is provisional and the next pass
                                            // may overwrite it. If nCtsWaitCount is 10 or more,
                                            // the waitCount bound of the loop ends the search
                                            // first, leaving the last Pass.
                                            if (waitCount > PDSpecLimits.nCtsWaitCount)
                                            {
                                                revvTestResult.UpdateTestDesc($"Tester sent PR_Swap more than " +
                                                $"{PDSpecLimits.nCtsWaitCount} times");
                                                revvTestResult.UpdateTestResult(TestResult.Fail);
                                                break;
                                            }
                                            else
                                                revvTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            // Any other reply from the UUT fails check #1 and ends
                                            // the loop.
                                            flag = false;
                                            revvTestResult.UpdateTestResult(TestResult.Fail);
                                            revvTestResult.UpdateTestDesc($"UUT respond " +
                                                $"{PR_SWAP_PDMsg_Response.msgType.DeclaredName()}" +
                                                $" to PR_Swap message.");
                                        }
                                    }
                                    else
                                    {
                                        // No reply message was found, so check #1 fails and the
                                        // loop ends.
                                        flag = false;
                                        revvTestResult.UpdateTestDesc("UUT not respond to PR_Swap message.");
                                        revvTestResult.UpdateTestResult(TestResult.Fail);
                                    }

                                }
                                else
                                {
                                    // flag stays true here, so this Incomplete can be replaced on
                                    // a later pass, up to the attempt limit.
                                    revvTestResult.UpdateTestDesc("Tester packet is missing");
                                    revvTestResult.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                // A missing PR_Swap message ends the loop and marks the caller's
                                // per-mode result as Incomplete, not sub-check #1.
                                flag = false;
                                revTestResult.UpdateTestDesc("Tester message is missing");
                                revTestResult.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            // Replaces a non-PR_Swap AMS with a PR_Swap search. From the second
                            // pass on, the search is repeated at the top of the loop.
                            sampleAMS = m_ObjPD2Helper.GetDesiredAMS(ExpAMS_PR_SWAP, true, waitCount);
                        }
                    }
                    else
                    {
                        //Check for Tester Init.  
                        if (objBringUp.PowerRole == TesterPowerRole.Provider ||
                                    objBringUp.PowerRole == TesterPowerRole.DRP)
                        {
                            PDModeDetails pDModeDetails = null;
                            // Uses the mode details stored under key 1, whatever mode i is. If key
                            // 1 is absent, TryGetValue leaves pDModeDetails null.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out pDModeDetails);
                            m_ObjPD2Helper.ValidateRpPackets(pDModeDetails, revTestResult);
                        }
                        else
                        {
                            // With any other tester role, the missing PR_Swap is reported as
                            // Incomplete on the caller's result.
                            revTestResult.UpdateTestDesc($"Tester failed to initiate {MsgType.Pr_Swap.DeclaredName()} PD Message");
                            revTestResult.UpdateTestResult(TestResult.Incomplete);
                        }

                        // A missing AMS always ends the loop. On the first pass, this happens
                        // before any PR_Swap search.
                        break;
                    }

                    // Counts this pass toward the limit of 15, whether or not it found a usable
                    // AMS.
                    attempt++;
                }

                // Sub-results are attached in order, #1 then #2. A check #2 still Unknown
                // therefore inherits the result of check #1, the entry just attached.
                AddTestResult(revTestResult, revvTestResult);
                AddTestResult(revTestResult, typeCTestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        private void Type_C_Err_Recv_Validation(PDTestResult testResult, PDMessage errRecPdMsg, PDMessage goodCRCPdMsg)
        {
            // The timing runs from the end of the reference message to the start of the
            // error-recovery message.
            double GoodCRCStopTime = goodCRCPdMsg.dStopTime;
            double ErrRecStartTime = errRecPdMsg.dStartTime;
            // Math.Abs makes the check ignore which message comes first in the timestamps.
            double interval = Math.Abs(ErrRecStartTime - GoodCRCStopTime);

            // Both limits are strict. An interval exactly equal to either limit matches no branch,
            // so testResult keeps whatever it had, and a fresh Unknown then takes the previous
            // entry's result in AddTestResult.
            if (interval < PDSpecLimits.tPSSourceOff_Max && interval > PDSpecLimits.tPSSourceOff_Min)
            {
                testResult.UpdateTestDesc($"UUT sent Type-C Error Recovery within tPSSourceOff" +
                    $"[750ms -920ms]." +
                    $"The time interval is {interval.ToString("#0.####")}s.");
                testResult.UpdateTestResult(TestResult.Pass);
            }
            else if (interval < PDSpecLimits.tPSSourceOff_Min)
            {
                // Shorter than tPSSourceOff_Min fails check #2.
                testResult.UpdateTestDesc($"UUT sent Type-C Error Recovery before " +
                    $"tPSSourceOff_Min(750ms).The time interval is {interval.ToString("#0.####")}s." );
                testResult.UpdateTestResult(TestResult.Fail);
            }
            else if (interval > PDSpecLimits.tPSSourceOff_Max)
            {
                // Longer than tPSSourceOff_Max fails check #2.
                testResult.UpdateTestDesc($"UUT sent Type-C Error Recovery after " +
                    $"tPSSourceOff_Max(920ms)." +
                    $"The time interval is {interval.ToString("#0.####")}s");
                testResult.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Nests valTestResult under revTestResult. A null on either side adds nothing.
        /// </summary>
        private void AddTestResult(PDTestResult revTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (revTestResult != null)
                {
                    // A child with a settled result is added as it is.
                    if (valTestResult != null && valTestResult.TestResult != TestResult.Unknown)
                    {
                        revTestResult.AddTest(valTestResult);
                    }
                    else if (valTestResult != null)
                    {
                        // An Unknown child copies the result of the last entry already in
                        // revTestResult.TestList. This needs at least one entry there. With an
                        // empty list the index is -1, the exception is logged, and the child is
                        // not added.
                        valTestResult.TestResult = revTestResult.TestList[revTestResult.TestList.Count - 1].TestResult;
                        revTestResult.AddTest(valTestResult);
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
