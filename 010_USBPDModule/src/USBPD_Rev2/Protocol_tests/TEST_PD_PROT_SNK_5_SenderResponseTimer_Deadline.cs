/*
 * Sets up and checks a USB PD sink protocol test that times how fast an Accept follows a Request
 * during power negotiation. When the firmware-implementation flag is off, Configure builds the
 * tester's after-PDC message group twice, once for PD 2.0 and once for PD 3.0, and each time
 * delays the Accept to just under that revision's tCtsSrcAccept limit. When the flag is on, only
 * the base configuration runs. Validate walks the supported PD modes, finds each mode's power
 * negotiation AMS in the captured Port A stream, and checks Source_Capabilities, Request, Accept
 * and the following message. The specRev field is set in that loop and read when the Accept limit
 * is looked up, so each lookup uses the mode of its own iteration.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK_5_SenderResponseTimer_Deadline : USBPD_2_TestCase
    {
        /// <summary>
        /// Written once per mode by ValidationChanges_FirmwareConfig and read by
        /// ValidateSenderResponsetimerDeadline; between runs it keeps the revision of the last mode
        /// visited.
        /// </summary>
        PD_Spec_Revision specRev;
        /// <summary>
        /// Accept limit for the revision being configured, compared elsewhere against times in
        /// milliseconds; it must be set before ConstructAfterPDCMessageGroup runs, because the
        /// builder reads it.
        /// </summary>
        double tCtsSrcAccept;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }


        public TEST_PD_PROT_SNK_5_SenderResponseTimer_Deadline(TestCaseDetails objtstCaseDetails,
                  USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
              : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Default only; the non-firmware path of Configure overwrites this for each of its two
            // passes.
            m_SupportedPDVersion = SupportedPDMode.USBPD3_0_Ver2;
            // Read once at construction, so later changes to the host setting do not affect this
            // instance.
            IsFWImple = (AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl);
        }

        public override bool Configure()
        {
            bool result = false;
            try
            {
                if (IsFWImple)
                {
                    // On this path Configure returns true whatever base.Configure returns.
                    result = true;
                    base.Configure();
                }
                else
                {
                    // Mode and limit are set before the group is built, since the builder reads
                    // tCtsSrcAccept and base.Configure then consumes the stored group.
                    m_SupportedPDVersion = SupportedPDMode.USBPD2_0;
                    tCtsSrcAccept = m_ObjPD2Helper.GetCtsSrcAcceptMaxLimit(PD_Spec_Revision.Rev_2_0);
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation testerFields = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                    // This value is replaced by the second base.Configure call, so Configure
                    // reports only the PD 3.0 pass.
                    result = base.Configure();

                    // Second pass: the same steps repeated with the PD 3.0 limit, so the group
                    // stored last is the 3.0 one.
                    m_SupportedPDVersion = SupportedPDMode.USBPD3_0_Ver1;
                    tCtsSrcAccept = m_ObjPD2Helper.GetCtsSrcAcceptMaxLimit(PD_Spec_Revision.Rev_3_0);
                    ConstructAfterPDCMessageGroup();

                    testerFields = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                    result = base.Configure();
                }            
            }
            catch (Exception e)
            {
                // On an exception, result keeps its last assigned value: false if the first
                // base.Configure was never reached.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return result;
        }

        /// <summary>
        /// Each entry is made by reconfiguring m_objPDCtrl and then copying its shared
        /// m_databuffer_PDC. The copy must come after the configure call, because every call
        /// rewrites that one buffer. Tester communication is turned off while the six entries are
        /// built and turned back on only after the group is stored.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {

            BeltaRex.FwMsgGrp afterPDCMsgGrp = new BeltaRex.FwMsgGrp();
            afterPDCMsgGrp.cfgType = BeltaRex.FwMsgCfgType.SinkTBDCfg;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            BeltaRex.FwMsgCfg objMsg1 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The Accept reply to Source_Capabilities is delayed to 2 below the limit. For
            // example, a limit of 15 gives a delay of 13, which keeps the tester's Accept just
            // inside the deadline.
            m_ObjConfHelp.m_objPDCtrl.ConfigurePktDelay(MsgType.Accept, BeltaRex.Type_of_Msg.Source_Capabilities, tCtsSrcAccept - 2, true);
            objMsg1.TxTimer = 2000;
            objMsg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            afterPDCMsgGrp.msgList.Add(objMsg1);

            // Entry two captures the controller in its Disabled_GCRCSent configuration.
            BeltaRex.FwMsgCfg objMsg2 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Disabled_GCRCSent);
            objMsg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMsg2.TxTimer = 500;

            afterPDCMsgGrp.msgList.Add(objMsg2);
            BeltaRex.FwMsgCfg objMsg3 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The controller is set back to Default so the third entry and later builds do not
            // carry the disabled setting.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Default);
            objMsg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMsg3.TxTimer = 500;

            afterPDCMsgGrp.msgList.Add(objMsg3);

            // Unlike the other entries, this one is built with its first two flags true; it
            // carries the Source_Capabilities message.
            BeltaRex.FwMsgCfg objMsg4 = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP, true);
            // Src_PDO[0] on the shared config helper is changed in place, so these settings remain
            // after this method returns.
            m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.Fixed;
            // Any nonzero m_iDualRolePower sets the dual-role power bit; only 0 clears it.
            if (m_ObjConfHelp.m_iDualRolePower == 0)
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            else
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;
            m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
            m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5, 0.1, 5, 2, 5, 3);
            objMsg4.TxTimer = 50;
            objMsg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            afterPDCMsgGrp.msgList.Add(objMsg4);

            BeltaRex.FwMsgCfg objMsg5 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // This is the only entry that also sets RxExpTimer.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.G3_NOT_SEND);
            objMsg5.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objMsg5.RxExpTimer = 500;
            objMsg5.TxTimer = 500;
            afterPDCMsgGrp.msgList.Add(objMsg5);

            BeltaRex.FwMsgCfg objMsg6 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The Accept delay is reset to 0 so that Accepts sent after this entry are not held
            // back.
            m_ObjConfHelp.m_objPDCtrl.ConfigurePktDelay(MsgType.Accept, BeltaRex.Type_of_Msg.Source_Capabilities, 0, true);
            objMsg6.TxTimer = 2000;
            objMsg6.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            afterPDCMsgGrp.msgList.Add(objMsg6);

            // Each call replaces the previously stored group, so the second Configure pass
            // overwrites the first pass's group.
            m_ObjConfHelp.MessageGroup_AfterPDC = afterPDCMsgGrp;

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }
        /// <summary>
        /// The return value of base.Validate is ignored. When Check_PC_CP_Assertion returns true,
        /// the empty top-level result is returned at once. On the non-firmware path no child
        /// results are added.
        /// </summary>
        public override PDTestResult Validate()
        {

            base.Validate();
            PDTestResult snkTestResult = new PDTestResult("SenderResponseTimer Deadline", "");
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(snkTestResult))
            {
                return snkTestResult;
            }
            try
            {
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(snkTestResult);
                }
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return snkTestResult;
        }

        /// <summary>
        /// The dictionary is read by key i from 0 to Count-1, so the keys must be contiguous from
        /// 0. A missing key throws, the catch logs it, and the modes after it are skipped. iStAMS
        /// and iSpAMS are passed as 0, and the callee overwrites them.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                PDTestResult snkTestResult = new PDTestResult("", "");
                List<NorveVo.AMS_validation.AtomicMessageSequence> GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> diSupportedPDModeDetailsDict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                int iStAMS = 0;
                int iSpAMS = 0;
                for (int i = 0; i < diSupportedPDModeDetailsDict.Count; i++)
                {
                    // specRev must be assigned before ValidateTesterCondition, because the Accept
                    // limit lookup deep inside reads it.
                    specRev = diSupportedPDModeDetailsDict[i].rev;
                    string testName = diSupportedPDModeDetailsDict[i].TestConditionName;
                    snkTestResult = new PDTestResult("", "");
                    snkTestResult.TestName = testName;
                    ValidateTesterCondition(snkTestResult, GetAMSList_PortA, testName, iStAMS, iSpAMS, i);
                    // The child is added even if ValidateTesterCondition logged an exception, so
                    // every visited mode appears in the report.
                    testResult.AddTest(snkTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// For mode i, this gets the AMS start and stop indexes and the assertion packet start and
        /// stop indexes, wraps them with the message list in CurrentIterationDetails, and then
        /// looks for the power negotiation AMS at sequence index 1.
        /// </summary>
        private void ValidateTesterCondition(PDTestResult snkTestResult, List<NorveVo.AMS_validation.AtomicMessageSequence> GetAMSList_PortA, string testName, int iStAMS, int iSpAMS,int i)
        {
            try
            {
                // The incoming int arguments are never used; the out parameters of GetAMSStSpInd
                // replace them.
                iStAMS = -1;
                iSpAMS = -1;
                snkTestResult.TestName = testName;
                PDTestResult snkTestResult1 = new PDTestResult("SenderResponseTimer Deadline", "TEST.PD.PROT.SNK.5#1");

                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, GetAMSList_PortA);
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iSelfStMassageIndex = 0;
                int iSelfSpMassageIndex = 0;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iSelfStMassageIndex, out iSelfSpMassageIndex, totalMsgList);
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMsgList, iSelfStMassageIndex,
                                                                    iSelfSpMassageIndex, GetAMSList_PortA, iStAMS, iSpAMS);
                int seqIndex = 1;
                int AMSCheckID = 0;
                int iSpointDUT = 0;

                NorveVo.AMS_validation.AtomicMessageSequence curAMS = m_ObjPD2Helper.FindAMSForCheckID(snkTestResult, seqIndex, objCurrentIterationDetail, out AMSCheckID, out iSpointDUT, NorveVo.AMS_validation.AMSName.PowerNegotiationAMS);

                // A null AMS, or one with a different name, makes check #1 Fail with a "not found"
                // description.
                if (curAMS != null && curAMS.m_AMSName == NorveVo.AMS_validation.AMSName.PowerNegotiationAMS)
                {
                    ValidateSenderResponsetimerDeadline(curAMS, snkTestResult1, objCurrentIterationDetail);
                }
                else
                {
                    snkTestResult1.UpdateTestDesc("Expected power negotiation not found", -1);
                    snkTestResult1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
                // Check #1 is attached only when no exception occurred before this point.
                snkTestResult.AddTest(snkTestResult1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Expects AMS elements in the order Source_Capabilities, Request, Accept, then a fourth
        /// message. It stops at the first missing element, times Accept against the Request's
        /// GoodCRC, and branches on the fourth message.
        /// </summary>
        private void ValidateSenderResponsetimerDeadline(NorveVo.AMS_validation.AtomicMessageSequence curAMS, PDTestResult result, CurrentIterationDetails  objCurrentIterationDetail)
        {
            try
            {
                bool elementPresent = false;
                ValidateMsgSeq objValidates = null;
                // An AMS with no elements is reported as NotRun rather than Fail.
                if (curAMS.ExpAMS.AmsElement.Count < 1)
                {
                    result.UpdateTestDesc("Expected power negotiation not found", -1);
                    result.UpdateTestResult(AppFrameWork.TestResult.NotRun);
                    return;
                }
                objValidates = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgType_Sec_Source_Cap);
                PDMessage curMsg;
                // A false return ends the check here, with no timing done.
                elementPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(curAMS, 0, result, objValidates, out curMsg);
                if (!elementPresent)
                    return;
                m_ObjPD2Helper.Validate_SrcCapPDO(curMsg, result);
                objValidates = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.MsgType_Sec_Source_Cap);
                PDMessage requestMsg;
                elementPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(curAMS, 1, result, objValidates, out requestMsg);
                if (!elementPresent)
                    return;
                // Element 2's first obtained index points into the total message list. If the AMS
                // has fewer than three elements, this indexing throws and the catch only logs it.
                int iProIndex = curAMS.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                PDMessage objPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iProIndex);
                if (objPDMsg != null)
                {
                    // If the message at this index is not an Accept, nothing more is recorded.
                    if (objPDMsg.msgType == MsgType.Accept)
                    {
                        int iGoodCRCPos = curAMS.ExpAMS.AmsElement[2].GoodCRCInd;
                        // A negative GoodCRC position marks the check NotRun, but the steps below
                        // still run and may overwrite that verdict.
                        if (iGoodCRCPos < 0)
                        {
                            result.UpdateTestDesc(string.Format("{0} failed to send an {1} msg for {2} msg at protocol index{3}", OriginType.DUT.DeclaredName(), MsgType.GoodCRC.DeclaredName(), objPDMsg.msgType.DeclaredName(), objPDMsg.ActualGlobalIndex), -1);
                            result.UpdateTestResult(AppFrameWork.TestResult.NotRun);
                        }


                        if (curAMS.ExpAMS.AmsElement.Count < 4)
                        {
                            result.UpdateTestDesc(string.Format("InComplete power negotiation at protocol index #{0}", objPDMsg.ActualGlobalIndex), -1);
                            result.UpdateTestResult(AppFrameWork.TestResult.NotRun);
                        }
                        else
                        {
                            PDMessage msgRequest = null;
                            // Element 1's GoodCRCInd selects the GoodCRC of the Request inside
                            // this iteration's message list, so timing starts where the Request
                            // was acknowledged.
                            msgRequest = objCurrentIterationDetail.msgList[curAMS.ExpAMS.AmsElement[1].GoodCRCInd];
                            if (msgRequest != null)
                            {
                                // Stop times are scaled by 1000 to milliseconds. For example,
                                // 1.2000 s and 1.2125 s give 12.5 ms, which passes when the limit
                                // is 15 and fails when it is 12.
                                double actualResponseTimer = (objPDMsg.dStopTime - msgRequest.dStopTime) * 1000;
                                // The limit is looked up again from specRev, so each mode is
                                // judged against its own revision.
                                double maxResponseTimeFromSourceCap = m_ObjPD2Helper.GetCtsSrcAcceptMaxLimit(specRev);
                                if (actualResponseTimer <= maxResponseTimeFromSourceCap)
                                {
                                    result.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    result.UpdateTestDesc(string.Format("{0} send an Accept message at tCtsSrcAccept {1} ms and Max time {2} ms at protocol index #{3}", OriginType.Tester.DeclaredName(), Math.Round(actualResponseTimer, 5), maxResponseTimeFromSourceCap.ToString("0.###"), objPDMsg.ActualGlobalIndex), -1);
                                }
                                else
                                {
                                    result.UpdateTestDesc(string.Format("{0} failed to send an Accept message at tCtsSrcAccept {1} ms Max time {2} ms at protocol index #{3}", OriginType.Tester.DeclaredName(), Math.Round(actualResponseTimer, 5), maxResponseTimeFromSourceCap.ToString("0.###"), objPDMsg.ActualGlobalIndex), -1);
                                    result.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                }

                            }

                            if (curAMS.ExpAMS.AmsElement.Count > 3)
                            {
                                // ObtainedPDMsgIndex is used here, not FirstObtainedPDMsgIndex as
                                // for element 2.
                                iProIndex = curAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                objPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iProIndex);
                                if (objPDMsg != null)
                                {
                                    // Only a PS_Ready sets Pass here; any other message type
                                    // leaves the verdict from the timing step as it is.
                                    if (objPDMsg.msgType == MsgType.PS_Ready)
                                    {
                                        result.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    }
                                }
                                else
                                {
                                    // No message was found at element 3's index, so this AMS index
                                    // is added to the ignore list before the sink's own response
                                    // timing is checked.
                                    ComValIgnMod tmpIgnRx1 = new ComValIgnMod(curAMS.AmsIndex, true, CommonValTypeEn.CV_MsgType_RevID, false, null, false, NorveVo.AMS_validation.AMSName.DR_Swap, MsgType.Vendor_Defined, (VDM_CMD)7, VDM_CMD_Type.CMD_TYPE_NACK);
                                    m_ObjPD2Helper.IgnoreList.Add(tmpIgnRx1);
                                    ValidateDUTResponsetimerDeadline(curAMS, result, objCurrentIterationDetail);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This uses curMsg's index (the Source_Capabilities) because no message was
                    // found at the Accept's index.
                    result.UpdateTestDesc(string.Format("{0} does not initiated an Accept message at protocol index #{1}", OriginType.Tester.DeclaredName(), curMsg.ActualGlobalIndex), -1);
                    result.UpdateTestResult(AppFrameWork.TestResult.NotRun);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Requires element 1 to be a Request sent by the DUT. It searches this iteration's AMS
        /// range for a SinkRxStatusAMS on SOP_PRIME with NACK secondary status, takes that AMS's
        /// Attention message, and times it from the tester's GoodCRC for the Request.
        /// </summary>
        public void ValidateDUTResponsetimerDeadline(NorveVo.AMS_validation.AtomicMessageSequence curAMS, PDTestResult result, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                int iProIndex = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                PDMessage objPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iProIndex);
                PDMessage msgSnkResp = null;
                PDMessage msgGoodCrc = null;
                if (objPDMsg != null && (objPDMsg.msgType == MsgType.Request) && (!objPDMsg.IsTesterMsg))
                {

                    NorveVo.AMS_validation.GetDesiredAMS_Param amsDesiredParam = new NorveVo.AMS_validation.GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                                                                                                                         NorveVo.AMS_validation.AMSName.SinkRxStatusAMS,
                                                                                                                         SOP_TYPE.SOP_PRIME, false, false, false);
                    NorveVo.AMS_validation.AtomicMessageSequence respondNextAms = m_ObjPD2Helper.GetDesiredAMS(amsDesiredParam, false, 0, NorveVo.AMS_validation.AMSStatus.UnexpectedAMS, false, true, NorveVo.AMS_validation.AMSStatus_Secondary.NACK);
                    if (respondNextAms != null)
                    {
                        int msgIndex = 0;
                        // GetObtIndex returns the Attention's position in the message list; the
                        // msgIndex out value is not used.
                        msgSnkResp = objCurrentIterationDetail.msgList[respondNextAms.ExpAMS.GetObtIndex(MsgType.Attention, out msgIndex)];
                        if (msgSnkResp is PDMessage && (msgSnkResp.msgType == MsgType.Attention) && (!msgSnkResp.IsTesterMsg))
                        {
                            // The Attention is added to the ignore list by its global index,
                            // covering the full message.
                            ComValIgnMod tmpIgnRx1 = new ComValIgnMod(msgSnkResp.ActualGlobalIndex, false, CommonValTypeEn.IgnMod_Full_Msg, false, null, false, NorveVo.AMS_validation.AMSName.DR_Swap, MsgType.Attention, (VDM_CMD)7, VDM_CMD_Type.CMD_TYPE_NACK);
                            m_ObjPD2Helper.IgnoreList.Add(tmpIgnRx1);
                            // Element 1's GoodCRCInd is used again to reach the tester's
                            // acknowledgement of the DUT's Request.
                            msgGoodCrc = objCurrentIterationDetail.msgList[curAMS.ExpAMS.AmsElement[1].GoodCRCInd];
                            if ((msgGoodCrc is PDMessage) && (msgGoodCrc.msgType == MsgType.GoodCRC) && (msgGoodCrc.IsTesterMsg))
                            {

                                // Example: a GoodCRC stop of 2.000 s and an Attention stop of
                                // 2.031 s give 31 ms, which is compared with
                                // tCTSSenderResponse_Max_Sec times 1000.
                                double timeDifference = (msgSnkResp.dStopTime - msgGoodCrc.dStopTime) * PDSpecLimits.Thousand;

                                // The description is written before the verdict, so it appears for
                                // both outcomes of the comparison below.
                                result.UpdateTestDesc(string.Format("Detected {0} message within tCtsSenderResponse max {1} ms at protocol index #{2}. Obtained time difference is {3} ms",
                                                                    msgSnkResp.msgType.DeclaredName(), PDSpecLimits.tCTSSenderResponse_Max_Sec * PDSpecLimits.Thousand,
                                                                    msgSnkResp.ActualGlobalIndex, Math.Round(timeDifference, 5)), -1);
                                // A difference strictly below the maximum sets NotRun; a
                                // difference equal to or above it sets Pass.
                                if (timeDifference < (PDSpecLimits.tCTSSenderResponse_Max_Sec * PDSpecLimits.Thousand))
                                {
                                    result.UpdateTestResult(AppFrameWork.TestResult.NotRun);
                                }
                                else
                                {
                                    result.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                }
                            }
                            else
                            {
                                // Fail when the acknowledgement is missing, is not a GoodCRC, or
                                // was not sent by the tester.
                                result.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                result.UpdateTestDesc(string.Format("{0} didn't sent the {1} message at protocol index#{2}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), objPDMsg.ActualGlobalIndex), -1);
                            }
                        }
                        else
                        {
                            // With no DUT-sent Attention in the found AMS, the check is marked
                            // Pass.
                            result.UpdateTestDesc(string.Format("{0} does not responded with {1} Message at protocol index#{2}", OriginType.DUT.DeclaredName(), MsgType.Attention.DeclaredName(), objPDMsg.ActualGlobalIndex), -1);
                            result.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                    }
                    else
                    {
                        // With no matching SinkRxStatusAMS at all, the result is also Pass, with
                        // the same description.
                        result.UpdateTestDesc(string.Format("{0} does not responded with {1} Message at protocol index #{2}", OriginType.DUT.DeclaredName(), MsgType.Attention.DeclaredName(), objPDMsg.ActualGlobalIndex), -1);
                        result.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                }

                else
                {
                    // Element 1 is missing, is not a Request, or came from the tester, so no
                    // timing can start and the check is NotRun.
                    result.UpdateTestResult(AppFrameWork.TestResult.NotRun);
                    result.UpdateTestDesc(string.Format("{0} didn't sent the {1} message to calculate the tCtsSenderResponse timer.", OriginType.DUT.DeclaredName(), MsgType.Request.DeclaredName()), -1);

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
