/*
 * Runs a PD2 sink protocol test in which the tester asks the unit under test (UUT) to swap power
 * roles, then grades the traffic captured on port A. On the non-firmware path, Configure programs
 * a one-time tester message group that runs after the PD contract. On the firmware path, Validate
 * grades each supported PD mode by following one chain: tester PR_Swap, UUT reply checked against
 * VIF fields, tester PS_RDY, UUT GoodCRC, and UUT PS_RDY with VBUS and timing checks. The chain
 * continues with UUT Source_Capabilities, the tester Get_Source_Cap exchange and UUT HardReset
 * timing. The fields hold per-mode state that is reset or set before each mode is graded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK_13_PR_Swap_Request_SenderResponseTimer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Start index of this mode's range in the port A AMS list, filled by GetAMSStSpInd; reset
        /// to -1 at the start of each mode's validation.
        /// </summary>
        private int stAMSIndex;
        /// <summary>
        /// Stop index paired with stAMSIndex, filled by the same GetAMSStSpInd call and reset the
        /// same way.
        /// </summary>
        private int spAMSIndex;
        /// <summary>
        /// Counts the WAIT replies the UUT gave to PR_Swap in the current mode; once it exceeds
        /// PDSpecLimits.nCtsWaitCount, check #1 fails and the retry loop ends.
        /// </summary>
        private int waitRespCnt;
        /// <summary>
        /// Revision of the mode being graded, set by ValidationChanges_FirmwareConfig before each
        /// mode and passed to the HardReset timer check at the end of the chain.
        /// </summary>
        private PD_Spec_Revision specRev;
        /// <summary>
        /// Fixed to PD2 by the constructor.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        
        /// <summary>
        /// IsFWImple is read once from the host here, and it selects the path in both Configure and
        /// Validate for the life of this instance.
        /// </summary>
        public TEST_PD_PROT_SNK_13_PR_Swap_Request_SenderResponseTimer_Timeout(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #region Override Methods
        /// <summary>
        /// On the firmware path the result is set to true before base.Configure runs, so its return
        /// value is not used and an exception from it still leaves true. On the other path the
        /// result is whatever base.Configure returns, and an exception thrown before that
        /// assignment yields false after being logged.
        /// </summary>
        public override bool Configure()
        {
            bool isSuccess = false;
            try
            {
                // The firmware path skips building the tester message group and request entirely.
                if (IsFWImple)
                {
                    isSuccess = true;
                    base.Configure();
                }
                else
                {
                    // Marks the configuration as dual-role power before the request and message
                    // group are built.
                    m_ObjConfHelp.m_iDualRolePower = 1;
                    // Builds a Request holding one fixed/variable request data object from the
                    // arguments as passed, and stores it in ReqMsg for the configuration.
                    RequestMessage reqMsg = new RequestMessage(false);
                    reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, true, false, false);
                    m_ObjConfHelp.ReqMsg = reqMsg;

                    // Must run before base.Configure so MessageGroup_AfterPDC is already assigned
                    // when the base configuration is applied.
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation tstrFieldsForValidation = new TesterFields_Validation(0, 1, 0);//PD_CapablePortTwo, PD_CurrentConfigAsSNK, PD_CurrentPortTwoRole
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(tstrFieldsForValidation);

                    isSuccess = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Builds the tester's one-time message list for after the PD contract. Each entry is made
        /// the same way: a m_objPDCtrl builder call fills m_databuffer_PDC, then the buffer is
        /// copied into a fresh FwMsgCfg. The builder call must therefore come before the AddRange
        /// that reads it. In list order, the entries are VCONN_Swap, PS_RDY handling, the PR_Swap
        /// request, two packet-suppression settings, a header update and an assertion timestamp
        /// entry.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp msgGrpAfterPDC = new FwMsgGrp();
            msgGrpAfterPDC.cfgType = FwMsgCfgType.ONE_TIME;

            // Cleared while the builders run and set back to true just before returning, so every
            // builder call in this method runs with it false.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            //send a VCONN Swap request - to ensure that UUT is in VCONN Source
            FwMsgCfg msgCfg_One = new FwMsgCfg(false, true, SOP_TYPE.SOP);
            msgCfg_One.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_OFF);
            msgCfg_One.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            msgCfg_One = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            // Configures PS_RDY handling with count and message ignoring enabled and a 450 ms
            // ignore time, then copies it into the second entry.
            m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY, ignore_count: true, ignore_message: true, ignore_timeMs: 450);
            msgCfg_One.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            msgCfg_One = new FwMsgCfg(false, true, SOP_TYPE.SOP);
            // This is the tester PR_Swap request whose AMS Validate later locates as check #1.
            m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_SEND_REQ);
            msgCfg_One.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            //No UUT GoodCRC packet
            msgCfg_One = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            // Enables packet suppression through ConfigNotToSendPkt for the message type and VDM
            // command given; the filled buffer becomes this entry's payload.
            m_ObjConfHelp.m_objPDCtrl.ConfigNotToSendPkt(true, MsgType.VENDOR_DEF_MSG, VDM_CMD.Exit_Mode);
            msgCfg_One.TxTimer = 1200;
            msgCfg_One.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            //send goodCRC for any UUT Assertions (HardReset)
            msgCfg_One = new FwMsgCfg(false, true, SOP_TYPE.SOP);
            // Sets the suppression count to 1 for the same message type and command as the entry
            // before.
            m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.VENDOR_DEF_MSG, VDM_CMD.Exit_Mode);
            msgCfg_One.TxTimer = 1;
            msgCfg_One.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            //update message id to 2 -apply for next iteration 
            msgCfg_One = new FwMsgCfg(false, false, SOP_TYPE.SOP, false);
            // This entry copies nothing from m_databuffer_PDC. Its content comes only from
            // UpdateHeader with message ID 2, and unlike the other entries its constructor gets a
            // fourth argument of false.
            msgCfg_One.UpdateHeader(MsgType.GET_SOURCE_CAP, 2, 0, false);
            msgCfg_One.TxTimer = 1;
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            msgCfg_One = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            msgCfg_One.TxTimer = 3000;

            // Fills the buffer with the assertion timestamp setting, using the arguments as
            // passed; it becomes the final entry of the group.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1,1);

            msgCfg_One.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msgGrpAfterPDC.msgList.Add(msgCfg_One);

            // Assigning the finished group to the config helper is what brings it into the
            // configuration; this method returns true unconditionally.
            m_ObjConfHelp.MessageGroup_AfterPDC = msgGrpAfterPDC;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        /// <summary>
        /// Both paths run the base checks, but only the firmware path adds per-mode results. If
        /// Check_PC_CP_Assertion reports true, the result is returned right after base validation
        /// with no per-mode grading.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult returnResult = new PDTestResult("Validate PR_Swap - Request SenderResponseTimer Timeout", "");

            // PreVal runs before base.Validate so the step conditions are already registered when
            // the base checks run.
            if (IsFWImple)
                PreVal();

            //basic validation
            base.Validate();

            // A true return ends Validate here, leaving returnResult as that check filled it.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(returnResult))
            {
                return returnResult;
            }

            try
            {
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(returnResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return returnResult;
        }

        #endregion

        #region Firmware config

        /// <summary>
        /// Grades each PD mode in turn, adding one child result per mode to the parent. The loop
        /// reads dictPDMode[i] for i from 0 to Count-1, so the keys must be 0, 1, 2 and so on. A
        /// missing key throws, is logged, and stops the remaining modes. specRev is set before
        /// ValidatePR_SwapFWCfg because the HardReset check at the end of the chain reads it.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                Dictionary<int, PDModeDetails> dictPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < dictPDMode.Count; i++)
                {
                    // The placeholder name is replaced by the mode's TestConditionName two lines
                    // below.
                    var testResult = new PDTestResult("PD2 and PD3 Mode", "");
                    specRev = dictPDMode[i].rev;
                    testResult.TestName = dictPDMode[i].TestConditionName;
                    ValidatePR_SwapFWCfg(testResult, i);
                    baseTestResult.AddTest(testResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Registers step IDs "1,2" in the step metadata under every mode key of DictPDModeIndex;
        /// an exception is logged and stops further registration.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var stepPair in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(stepPair.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Adds one check result to the parent. A check still NotTested takes the result of the
        /// last entry already in baseTestResult.TestList; for example, if that entry is Fail, a
        /// NotTested check is added as Fail. A null base or a null check adds nothing.
        /// </summary>
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.NotTested)
                    {
                        baseTestResult.AddTest(valTestResult);
                    }
                    else if (valTestResult != null)
                    {
                        // With an empty TestList the index here is -1; the exception is logged by
                        // the catch below and nothing is added.
                        valTestResult.TestResult = baseTestResult.TestList[baseTestResult.TestList.Count - 1].TestResult;
                        baseTestResult.AddTest(valTestResult);
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddTestResult()" + ex);
            }
        }

        /// <summary>
        /// Grades the mode at index i. It resets the per-mode fields, narrows the port A message
        /// and AMS lists to this mode's range, and finds the first Power_Role_Swap AMS for check ID
        /// 1. It then loops because each WAIT reply is followed by another PR_Swap attempt. Checks
        /// #1 and #2 are added at the end of this method; checks #3 to #6 are added by the nested
        /// methods only when the chain reaches them.
        /// </summary>
        private void ValidatePR_SwapFWCfg(PDTestResult baseTestResult, int i)
        {
            waitRespCnt = 0;
            bool isRepeat = true;
            stAMSIndex = -1;
            spAMSIndex = -1;


            // All six results are created up front, named after the test's check IDs, so the
            // nested methods can fill them.
            var resCheckOne = new PDTestResult("PR_Swap response check", "TEST.PD.PROT.SNK.13#1");
            var valTwoTestResult = new PDTestResult("UUT PS_RDY check", "TEST.PD.PROT.SNK.13#2");
            var valThreeTestResult = new PDTestResult("tPSSourceOn timer check", "TEST.PD.PROT.SNK.13#3");
            var valFourTestResult = new PDTestResult("tSwapSourceStart timer check", "TEST.PD.PROT.SNK.13#4");
            var valFiveTestResult = new PDTestResult("SourceCap message check", "TEST.PD.PROT.SNK.13#5");
            var valSixTestResult = new PDTestResult("HardReset message check", "TEST.PD.PROT.SNK.13#6");
            ValidateMsgSeq msgSeq =null ;

            // totalmsgList holds every captured message on port A and lstAMS the AMS list; the two
            // Get...StSpInd calls give this mode's index bounds in each.
            List<PDMessage> totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, lstAMS);
            int startAssert, endAssert;
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out startAssert, out endAssert, totalmsgList);
            // Bundles both lists and both ranges; every later message search in this mode goes
            // through its msgList.
            CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalmsgList, startAssert, endAssert, lstAMS, stAMSIndex, spAMSIndex);

            int counter = 0;
            int msgId = 1;
            #region Find initial AMS
            int loopStart = 0;
            int loopEnd = 0;
            // Search parameters reused by every later GetDesiredAMS call in the loop, always for
            // Power_Role_Swap within this mode's AMS range.
            GetDesiredAMS_Param getAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Power_Role_Swap);

            var amsFound = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, msgId, objCurrentIterationDetail, out loopStart,
                                 out loopEnd, AMSName.Power_Role_Swap);
            #endregion
            // The loop runs while a retry is wanted, the WAIT count is within the limit, and
            // counter is below nCtsWaitCount + 5. For example, with an nCtsWaitCount of 3 there
            // are at most 8 passes, and a fourth WAIT makes waitRespCnt 4, which fails check #1
            // and breaks out.
            while (isRepeat && waitRespCnt <= PDSpecLimits.nCtsWaitCount && counter < PDSpecLimits.nCtsWaitCount + 5)
            {
                if (counter != 0 && isRepeat)
                {
                    // On every pass after the first, the AMS is looked up again with the current
                    // WAIT count as an argument. This replaces whatever was found before,
                    // including the result of the lookup in the else branch below.
                    amsFound = m_ObjPD2Helper.GetDesiredAMS(getAMSParam, true, waitRespCnt, AMSStatus.Completed, false, true, AMSStatus_Secondary.None);
                }
                if (amsFound != null)
                {
                    if (amsFound.m_AMSName == AMSName.Power_Role_Swap && amsFound.BIsTesterInit == true)
                    {
                        #region 1)tester PR_Swap message check
                        // ObtainedPDMsgIndex of the AMS's first element indexes the total message
                        // list, so the message is fetched from there rather than from the mode's
                        // msgList.
                        int index = amsFound.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var pdTesterPrSwapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                        // A missing message here is recorded on the mode's parent result as a
                        // Warning rather than on check #1.
                        if (pdTesterPrSwapMessage != null)
                        {
                            if (pdTesterPrSwapMessage.msgType == MsgType.PR_SWAP && pdTesterPrSwapMessage.IsTesterMsg == true)
                            {
                                msgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, true, 0, SOP_TYPE.SOP, msgid: 0,msgIndSec:MsgTypeSec.SourceToSink_Swap);
                                int addInfo;
                                // Searches the mode's message list, starting after the tester
                                // PR_Swap, for the UUT reply. The reply type selects a branch
                                // below: Accept, Reject or Not_Supported, Wait, or anything else.
                                var pdUUTSourceCapResMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList,
                                          pdTesterPrSwapMessage.ActualGlobalIndex + 1, msgSeq, out addInfo, true, true, false);
                                if (pdUUTSourceCapResMessage != null)
                                {
                                    if (pdUUTSourceCapResMessage.msgType == MsgType.ACCEPT && pdUUTSourceCapResMessage.IsTesterMsg == false)
                                    {
                                        // Accept ends the retry loop. Check #1 passes only if both
                                        // VIF fields are present and Accepts_PR_Swap_As_Snk is
                                        // ENABLED; a missing field fails it, and the description
                                        // names which field is missing.
                                        isRepeat = false;
                                        //get from VIF
                                        USBPDDeviceType? hostPortType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_REV2_X_PD_PORT_TYPE);
                                        Status? currentState = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK);

                                        if (hostPortType != null && currentState != null)
                                        {
                                            if (currentState.Value == Status.ENABLED)
                                            {
                                                resCheckOne.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                resCheckOne.UpdateTestResult(TestResult.Fail);
                                            }

                                            // The description records the reply, the tested
                                            // message and both VIF values, so a Fail can be traced
                                            // to the VIF setting.
                                            resCheckOne.UpdateTestDesc(string.Format("UUT respond {0} to {1} message." +
                                                                                     "The VIF field {2} is {3}",
                                                pdUUTSourceCapResMessage.msgType.DeclaredName(), pdTesterPrSwapMessage.msgType.DeclaredName(), USB_PD_Module_C2_Enums.USBPD_REV2_X_PD_PORT_TYPE.DeclaredName(), hostPortType?.DeclaredName()));
                                            resCheckOne.UpdateTestDesc(string.Format("The VIF field {0} is {1}", USB_PD_Module_C2_Enums.USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK.DeclaredName(), currentState?.DeclaredName()));
                                        }
                                        else
                                        {
                                            resCheckOne.UpdateTestResult(TestResult.Fail);
                                            resCheckOne.UpdateTestDesc(string.Format("UUT respond {0} to {1} message",
                                                    pdUUTSourceCapResMessage.msgType.DeclaredName(), pdTesterPrSwapMessage.msgType.DeclaredName()));
                                            if (hostPortType == null)
                                            {
                                                resCheckOne.UpdateTestDesc(string.Format("{0} field is missing in VIF",USB_PD_Module_C2_Enums.USBPD_REV2_X_PD_PORT_TYPE.DeclaredName()));
                                            }
                                            else
                                            {
                                                resCheckOne.UpdateTestDesc(string.Format("The VIF field {0} is {1}", USB_PD_Module_C2_Enums.USBPD_REV2_X_PD_PORT_TYPE.DeclaredName(), hostPortType?.DeclaredName()));
                                            }
                                            if (currentState == null)
                                            {
                                                resCheckOne.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK.DeclaredName()));
                                            }
                                            else
                                            {
                                                resCheckOne.UpdateTestDesc(string.Format("The VIF field {0} is {1}", USB_PD_Module_C2_Enums.USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK.DeclaredName(), currentState?.DeclaredName()));
                                            }
                                        }
                                        //2)tester PS_RDY for UUT Accept.
                                        msgSeq = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, msgid: 0, msgIndSec: MsgTypeSec.SourceToSink_Swap);
                                        // The tester's PS_RDY is searched for after the UUT
                                        // Accept; when it is absent, check #2 gets a Warning
                                        // rather than a Fail.
                                        var pdTesterSourceCapResMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList,
                                          pdUUTSourceCapResMessage.ActualGlobalIndex + 1, msgSeq, out addInfo, true, true, false);
                                        if (pdTesterSourceCapResMessage != null)
                                        {
                                            if (pdTesterSourceCapResMessage.msgType == MsgType.PS_RDY && pdTesterSourceCapResMessage.IsTesterMsg == true)
                                            {
                                                int id;
                                                bool isPresent;
                                                // Called with true here, where the acknowledged
                                                // PS_RDY is the tester's, and with false later for
                                                // UUT messages. Only a GoodCRC sent by the UUT leads
                                                // on to the UUT PS_RDY checks.
                                                var GoodCRCmsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.PS_RDY, pdTesterSourceCapResMessage.ActualGlobalIndex, true, out id, out isPresent);
                                                if (GoodCRCmsg != null)
                                                {
                                                    if (GoodCRCmsg.msgType == MsgType.GOODCRC && GoodCRCmsg.IsTesterMsg == false)
                                                    {
                                                        ValidateUUTPS_RDYMessageFwCfg(objCurrentIterationDetail, valTwoTestResult,
                                                            valThreeTestResult, valFourTestResult, valFiveTestResult, valSixTestResult, GoodCRCmsg, baseTestResult);
                                                    }
                                                    else
                                                    {
                                                        valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to send GoodCRC to {0} message", pdTesterSourceCapResMessage.msgType.DeclaredName()));
                                                        valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to send GoodCRC to {0} message", pdTesterSourceCapResMessage.msgType.DeclaredName()));
                                                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                valTwoTestResult.UpdateTestDesc(string.Format("Tester failed to respond {0} message", pdUUTSourceCapResMessage.msgType.DeclaredName()));
                                                valTwoTestResult.UpdateTestResult(TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            valTwoTestResult.UpdateTestDesc(string.Format("Tester failed to respond {0} message", pdUUTSourceCapResMessage.msgType.DeclaredName()));
                                            valTwoTestResult.UpdateTestResult(TestResult.Warning);
                                        }
                                        // isRepeat is already false, so the loop ends after this
                                        // pass either way; this break only skips the counter
                                        // increment when the VIF port type is not one of the three
                                        // dual-role values.
                                        if (hostPortType != USBPDDeviceType.CONSUMER_PROVIDER && hostPortType != USBPDDeviceType.DRP && hostPortType != USBPDDeviceType.PROVIDER_CONSUMER)
                                        {
                                            break;
                                        }
                                    }
                                    else if ((pdUUTSourceCapResMessage.msgType == MsgType.REJECT || pdUUTSourceCapResMessage.msgType == MsgType.NOT_SUPPORTED) &&
                                         pdUUTSourceCapResMessage.IsTesterMsg == false)
                                    {
                                        // A refusal also ends the loop, and checks #2 to #6 are
                                        // not reached on this path.
                                        isRepeat = false;
                                        //get from VIF
                                        USBPDDeviceType? hostPortType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_REV2_X_PD_PORT_TYPE);

                                        if (hostPortType != null)
                                        {
                                            resCheckOne.UpdateTestDesc(string.Format("The VIF field PD_Port_Type is set to {0}", hostPortType?.DeclaredName()));
                                            // A CONSUMER_ONLY port passes the refusal outright.
                                            // Any other port type passes only when
                                            // Accepts_PR_Swap_As_Snk is present and not ENABLED,
                                            // and a missing field fails.
                                            if (hostPortType != USBPDDeviceType.CONSUMER_ONLY)
                                            {
                                                Status? currentState = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK);
                                                if (currentState != null)
                                                {
                                                    if (currentState.Value == Status.ENABLED)
                                                    {
                                                        resCheckOne.UpdateTestResult(TestResult.Fail);//should accept
                                                    }
                                                    else
                                                    {
                                                        resCheckOne.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    resCheckOne.UpdateTestDesc(string.Format("The VIF field Accepts_PR_Swap_As_Snk is set to {0}", currentState.Value.DeclaredName()));
                                                }
                                                else
                                                {
                                                    resCheckOne.UpdateTestResult(TestResult.Fail);
                                                    resCheckOne.UpdateTestDesc(string.Format("{0} field is missing in VIF",
                                                                              USB_PD_Module_C2_Enums.USBPD_REV2_X_ACCEPTS_PR_SWAP_AS_SNK.DeclaredName()));
                                                }
                                            }
                                            else
                                            {
                                                resCheckOne.UpdateTestResult(TestResult.Pass);
                                                resCheckOne.UpdateTestDesc("UUT respond " + pdUUTSourceCapResMessage.msgType.DeclaredName() + " to PR_Swap message.");
                                            }
                                        }
                                        else
                                        {
                                            resCheckOne.UpdateTestResult(TestResult.Fail);
                                            resCheckOne.UpdateTestDesc(string.Format("{0} field is missing in VIF",
                                                                      USB_PD_Module_C2_Enums.USBPD_REV2_X_PD_PORT_TYPE.DeclaredName()));
                                        }
                                        break;
                                    }
                                    else if (pdUUTSourceCapResMessage.msgType == MsgType.WAIT && pdUUTSourceCapResMessage.IsTesterMsg == false)
                                    {
                                        // WAIT keeps the loop going and counts toward the limit.
                                        isRepeat = true;

                                        waitRespCnt++;
                                        resCheckOne.UpdateTestDesc(string.Format( "UUT respond {0} to PR_Swap message",pdUUTSourceCapResMessage.msgType.DeclaredName()));
                                        // While the count is within the limit, check #1 is marked
                                        // Pass, and the reply found on the next pass updates it
                                        // again.
                                        if (waitRespCnt > PDSpecLimits.nCtsWaitCount)
                                        {
                                            resCheckOne.UpdateTestResult(TestResult.Fail);
                                            resCheckOne.UpdateTestDesc(string.Format("Tester sent PR_Swap more than {0} times", PDSpecLimits.nCtsWaitCount));
                                            break;
                                        }
                                        else
                                            resCheckOne.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        // Any other UUT reply type fails check #1 and stops
                                        // retrying.
                                        isRepeat = false;
                                        resCheckOne.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message", pdUUTSourceCapResMessage.msgType.DeclaredName()));
                                        resCheckOne.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    isRepeat = false;
                                    resCheckOne.UpdateTestDesc("UUT not respond to PR_Swap message.");
                                    resCheckOne.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                isRepeat = false;
                                resCheckOne.UpdateTestDesc("Tester respond " + pdTesterPrSwapMessage.msgType.DeclaredName() + " message.Please check Tester");
                                resCheckOne.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            isRepeat = false;
                            baseTestResult.UpdateTestDesc("Tester message is missing");
                            baseTestResult.UpdateTestResult(TestResult.Warning);
                        }
                        #endregion
                    }
                    else
                    {
                        // An AMS that is not a tester-initiated Power_Role_Swap triggers a new
                        // lookup; the next pass looks up again before using amsFound.
                        amsFound = m_ObjPD2Helper.GetDesiredAMS(getAMSParam, true, waitRespCnt, AMSStatus.Completed, false, true, AMSStatus_Secondary.None);
                    }
                }
                else
                {
                    // Having no AMS at all ends the loop. When the tester acted as Source or DRP,
                    // ValidateRpPackets grades using the mode details stored under key 1, which
                    // stay null if that key is absent. Otherwise a Warning notes that the tester
                    // never sent PR_Swap.
                    if ((objBringUp.PowerRole == TesterPowerRole.Source) || (objBringUp.PowerRole == TesterPowerRole.DRP))
                    {
                        PDModeDetails dictPDModeDetails = null;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out dictPDModeDetails);

                        m_ObjPD2Helper.ValidateRpPackets(dictPDModeDetails, baseTestResult);
                    }
                    else
                    {
                        baseTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0} PD Message", MsgType.PR_SWAP.DeclaredName()));
                        baseTestResult.UpdateTestResult(TestResult.Warning);
                    }
                    break;
                }
                counter++;
            }
            // Lets checks #1 and #2 that were never graded take the last recorded result;
            // SortAssertion then receives the full list, after checks #3 to #6 were added by the
            // nested methods.
            AddTestResult(baseTestResult, resCheckOne);
            AddTestResult(baseTestResult, valTwoTestResult);
            objCurrentIterationDetail.SortAssertion(baseTestResult.TestList);
        }

        private void ValidateUUTPS_RDYMessageFwCfg(CurrentIterationDetails objCurrentIterationDetail,
            PDTestResult valTwoTestResult, PDTestResult valThreeTestResult, PDTestResult valFourTestResult,
            PDTestResult valFiveTestResult, PDTestResult valSixTestResult, PDMessage uutGoodCRCPdMsg, PDTestResult baseTestResult)
        {
            // Searches the mode's messages for a UUT PS_RDY, starting at the global index of the
            // UUT GoodCRC.
            ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, msgid: 0, msgIndSec:MsgTypeSec.SourceToSink_Swap);
            PDMessage expectedPDMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(
                objCurrentIterationDetail.msgList, msgSeq, SOP_TYPE.SOP, null, uutGoodCRCPdMsg.ActualGlobalIndex);
            if (expectedPDMsg != null)
            {
                if (expectedPDMsg.msgType == MsgType.PS_RDY && expectedPDMsg.IsTesterMsg == false)
                {
                    //1)validate tester GoodCRC to UUT
                    double dStopTime = uutGoodCRCPdMsg.dStopTime;
                    double dStartTime = expectedPDMsg.dStartTime;
                    double dDuration = dStartTime - dStopTime;

                    #region UUT Vsafe5V_ check
                    double dMinAverage = 0, dMaxAverage = 0;
                    // Searches the real-time data after the GoodCRC stop time for vSafe5V_Min,
                    // with the other arguments as passed. It returns -1 when no tick is found;
                    // dVBus_up_time then stays 0 and the average below starts at time 0.
                    long ticksTook = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, dStopTime, 0.5, PDSpecLimits.vSafe5V_Min);
                    double dVBus_up_time = 0;
                    if (ticksTook != -1)
                    {
                        dVBus_up_time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticksTook);
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("ValidateUUTPS_RDYMessageFwCfg: dVBus_up_time:{0}", dVBus_up_time));

                    // Averages over a 0.005 window starting at dVBus_up_time; the min and max
                    // outputs are not used after this call.
                    double fMeanVal10mA = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, dVBus_up_time, 0.005, out dMinAverage, out dMaxAverage);
                    // The mean is rounded down before grading, and both values are logged so the
                    // raw reading can be compared with the graded one.
                    double dRndDwnVal_10mA = m_ObjPD2Helper.RoundDown_Custom(fMeanVal10mA, 3, 10);
                    
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format(
                      "[PROT.SNK.13#2] UUT sent {0} message protocol index {1}.After round down value is (dRndDwnVal_10mA){2}V and before round down value is (present voltage) {3}V",
                      expectedPDMsg.msgType.DeclaredName(), expectedPDMsg.ActualGlobalIndex, dRndDwnVal_10mA, fMeanVal10mA));
                    // Check #2 passes when the rounded value lies in the inclusive range
                    // vSafe5V_Min to vSafe5V_Max, so a value exactly at either bound passes.
                    valTwoTestResult.UpdateTestResult(dRndDwnVal_10mA <= PDSpecLimits.vSafe5V_Max && dRndDwnVal_10mA >= PDSpecLimits.vSafe5V_Min ? TestResult.Pass : TestResult.Fail);
                    valTwoTestResult.UpdateTestDesc(string.Format("UUT sent {0} message at protocol index {1}. ", expectedPDMsg.msgType.DeclaredName(), expectedPDMsg.ActualGlobalIndex) +
                                          string.Format("Measured voltage: {0:#0.######} V; Expected range: {1} V to {2} V.", dRndDwnVal_10mA, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max));
                    #endregion
                    
                    #region UUT PS_RDY timeout check
                    // The comparison is strict: an interval of 0.385 passes and 0.390 fails. Check
                    // #3 is added to the parent here, before checks #4 to #6.
                    var timeLim = 0.39;
                    double intervalTime = dDuration;
                    if (intervalTime < timeLim)
                    {
                        valThreeTestResult.UpdateTestDesc("UUT respond PS_RDY within tPSSourceOn_Min(390ms) time." +
                            "The present interval is " + intervalTime.ToString("#0.######") + "s");
                        valThreeTestResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        valThreeTestResult.UpdateTestDesc("UUT respond PS_RDY not within tPSSourceOn_Min(390ms) time.The present interval is " + intervalTime.ToString("#0.######") + "s");
                        valThreeTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    baseTestResult.AddTest(valThreeTestResult);
                    #endregion

                    //find tester response - Expected GoodCRC
                    int id;
                    bool isPresent;
                    // Called with false because this PS_RDY came from the UUT; a tester GoodCRC
                    // found here leads on to the Source_Capabilities checks.
                    var testerGoodCRCPdMsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.PS_RDY,
                        expectedPDMsg.ActualGlobalIndex, false, out id, out isPresent);

                    if (testerGoodCRCPdMsg != null)
                    {
                        ValidateTesterGetSourceCapMessageFwCfg(objCurrentIterationDetail, valFourTestResult,
                                valFiveTestResult, valSixTestResult, testerGoodCRCPdMsg, baseTestResult);
                    }
                    else
                    {
                        // On this path check #4 gets a Warning, but checks #4 to #6 are not added
                        // to the parent, because only ValidateTesterGetSourceCapMessageFwCfg adds
                        // them.
                        valFourTestResult.UpdateTestDesc("Tester failed to send GoodCRC to PS_RDY message");
                        valFourTestResult.UpdateTestResult(TestResult.Warning);
                    }
                }
                else
                {
                    valTwoTestResult.UpdateTestDesc("UUT failed to respond PS_RDY message");
                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            else
            {
                valTwoTestResult.UpdateTestDesc("UUT failed to respond PS_RDY message");
                valTwoTestResult.UpdateTestResult(TestResult.Fail);
            }
        }

        #region ValidateTesterGetSourceCapMessageFwCfg()
        /// <summary>
        /// Grades checks #4 to #6 from the tester GoodCRC onward: the delay before the UUT's first
        /// Source_Capabilities, the UUT reply to the tester's Get_Source_Cap, and the UUT HardReset
        /// timing. All three results are added to the parent at the end, on every path, whether
        /// graded or not.
        /// </summary>
        private void ValidateTesterGetSourceCapMessageFwCfg(CurrentIterationDetails objCurrentIterationDetail, PDTestResult valFourTestResult, 
            PDTestResult valFiveTestResult, PDTestResult valSixTestResult,
            PDMessage testerGoodCRCPdMsg, PDTestResult baseTestResult)
        {
            ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.SOURCE_CAP, false, 0, SOP_TYPE.SOP, msgid: 0, msgIndSec: MsgTypeSec.SourceToSink_Swap);
            // Searches for a UUT Source_Capabilities, starting at the tester GoodCRC's global
            // index.
            PDMessage uutGetSrcCapMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetail.msgList, msgSeq, SOP_TYPE.SOP, null, testerGoodCRCPdMsg.ActualGlobalIndex);
            if (uutGetSrcCapMsg != null)
            {
                if (uutGetSrcCapMsg.msgType == MsgType.SOURCE_CAP && uutGetSrcCapMsg.IsTesterMsg == false)
                {
                    //1)UUT initiate SourceCap message
                    double dStopTime = testerGoodCRCPdMsg.dStopTime;
                    double dStartTime = uutGetSrcCapMsg.dStartTime;
                    double dDuration = dStartTime - dStopTime;

                    #region timeout check
                    // For example, a GoodCRC ending at 1.000 and a Source_Capabilities starting at
                    // 1.025 give 0.025, which passes, while 0.019 fails. The bound is inclusive,
                    // so exactly 0.02 passes.
                    if (dDuration >= 0.02)
                    {
                        valFourTestResult.UpdateTestDesc(string.Format("UUT sent {0} message after tSwapSourceStart(20ms).Obtained time interval {1}s", uutGetSrcCapMsg.msgType.DeclaredName(), dDuration.ToString("#0.######")));
                        valFourTestResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        valFourTestResult.UpdateTestDesc(string.Format("UUT sent {0} message before tSwapSourceStart(20ms).Obtained time interval {1}s", uutGetSrcCapMsg.msgType.DeclaredName(), dDuration.ToString("#0.######")));
                        valFourTestResult.UpdateTestResult(TestResult.Fail);
                    }

                    #endregion

                    #region check UUT-SourceCap
                    int msgId = 5;
                    int loopStart = 0;
                    int loopEnd = 0;
                    // Finds the Get_Source_Cap AMS for check ID 5 in this mode's range. A missing
                    // AMS, a missing message or a non-tester message each give check #5 a Warning.
                    var amsFound = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, msgId, objCurrentIterationDetail, out loopStart,
                                        out loopEnd, AMSName.Get_Source_Cap);

                    if (amsFound != null)
                    {
                        //2)Tester initiate Get_Source_Cap
                        int index = amsFound.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var pdTesterAcceptMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                        if (pdTesterAcceptMessage != null)
                        {
                            if (pdTesterAcceptMessage.msgType == MsgType.GET_SOURCE_CAP && pdTesterAcceptMessage.IsTesterMsg == true)
                            {
                                msgSeq = new ValidateMsgSeq(MsgType.GET_SOURCE_CAP, true, 0, SOP_TYPE.SOP, msgid: 0,msgIndSec: MsgTypeSec.SourceToSink_Swap);

                                int respInfo;
                                // This search uses the objHelper variant of
                                // GetPDMsgResponseFromList rather than the m_ObjPD2Helper one used
                                // elsewhere, starting right after the tester Get_Source_Cap.
                                var pdUUTSourceCapResMessage = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList,
                                          pdTesterAcceptMessage.ActualGlobalIndex + 1, msgSeq, out respInfo, true, true);
                                if (pdUUTSourceCapResMessage != null)
                                {
                                    if (pdUUTSourceCapResMessage.msgType == MsgType.SOURCE_CAP && pdUUTSourceCapResMessage.IsTesterMsg == false)
                                    {
                                        valFiveTestResult.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        valFiveTestResult.UpdateTestResult(TestResult.Fail);
                                    }
                                    valFiveTestResult.UpdateTestDesc(string.Format("UUT respond {0} message to {1} message", pdUUTSourceCapResMessage.msgType.DeclaredName(), pdTesterAcceptMessage.msgType.DeclaredName()));

                                    msgSeq = new ValidateMsgSeq(MsgType.SOURCE_CAP, false, 0, SOP_TYPE.SOP, msgid: 0, msgIndSec:MsgTypeSec.SourceToSink_Swap);
                                    
                                    int hardResetInfo;
                                    // Searches from the entry after the UUT Source_Capabilities
                                    // for the next UUT message, which must be a HardReset for
                                    // check #6 to be timed.
                                    PDMessage uutHardResetPdMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(
                                        objCurrentIterationDetail.msgList, pdUUTSourceCapResMessage.ActualGlobalIndex + 1, msgSeq, out hardResetInfo, false, true, false);
                                    if (uutHardResetPdMsg != null)
                                    {
                                        if (uutHardResetPdMsg.msgType == MsgType.HARDRESET && uutHardResetPdMsg.IsTesterMsg == false)
                                        {
                                            // Adds an ignore entry under CommonValA for the
                                            // HardReset's global index to the helper's IgnoreList.
                                            ComValIgnMod ComValIgnMod = new ComValIgnMod(uutHardResetPdMsg.ActualGlobalIndex, true, CommonValTypeEn.CommonValA);
                                            m_ObjPD2Helper.IgnoreList.Add(ComValIgnMod);

                                            int addInfo;
                                            bool isPresent;
                                            var pdTesterGoodCRCMessage = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList,
                                              MsgType.SOURCE_CAP, pdUUTSourceCapResMessage.ActualGlobalIndex, false, out addInfo, out isPresent);

                                            // The GoodCRC is looked up for the UUT
                                            // Source_Capabilities, and the HardReset timing is
                                            // measured from it; when it is missing or not from the
                                            // tester, check #6 gets a Warning.
                                            if (pdTesterGoodCRCMessage != null)
                                            {
                                                if (pdTesterGoodCRCMessage.msgType == MsgType.GOODCRC && pdTesterGoodCRCMessage.IsTesterMsg == true)
                                                {
                                                    // The gap runs from the end of the tester GoodCRC to
                                                    // the start of the UUT HardReset and is scaled by
                                                    // PDSpecLimits.Thousand.
                                                    // TimerValidationOfHardResetMessage then grades it
                                                    // using the current mode's specRev.
                                                    double diff = (uutHardResetPdMsg.dStartTime - pdTesterGoodCRCMessage.dStopTime) * PDSpecLimits.Thousand;

                                                    m_ObjPD2Helper.TimerValidationOfHardResetMessage(valSixTestResult, uutHardResetPdMsg, diff, specRev);
                                                }
                                                else
                                                {
                                                    valSixTestResult.UpdateTestDesc("Tester failed to send GoodCRC to SourceCap message");
                                                    valSixTestResult.UpdateTestResult(TestResult.Warning);
                                                }
                                            }
                                            else
                                            {
                                                valSixTestResult.UpdateTestDesc("Tester failed to send GoodCRC to SourceCap message");
                                                valSixTestResult.UpdateTestResult(TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            valSixTestResult.UpdateTestDesc("UUT failed to send HardReset");
                                            valSixTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        valSixTestResult.UpdateTestDesc("UUT failed to send HardReset");
                                        valSixTestResult.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    valFiveTestResult.UpdateTestDesc(string.Format("UUT failed to respond {0} message", pdTesterAcceptMessage.msgType.DeclaredName()));
                                    valFiveTestResult.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                valFiveTestResult.UpdateTestDesc("Tester failed to initiate Get_SourceCap message");
                                valFiveTestResult.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        else
                        {
                            valFiveTestResult.UpdateTestDesc("Tester failed to initiate Get_SourceCap message");
                            valFiveTestResult.UpdateTestResult(TestResult.Warning);
                        }
                    }
                    else
                    {
                        valFiveTestResult.UpdateTestDesc("Tester failed to initiate Get_SourceCap message");
                        valFiveTestResult.UpdateTestResult(TestResult.Warning);
                    }
                    #endregion
                }
                else
                {
                    valFourTestResult.UpdateTestDesc(string.Format("UUT initiated {0} message", uutGetSrcCapMsg.msgType.DeclaredName()));
                    valFourTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            else
            {
                valFourTestResult.UpdateTestDesc("UUT failed to initiate SourceCap message");
                valFourTestResult.UpdateTestResult(TestResult.Fail);
            }
            // Added in this order on every path through this method, after check #3, which the
            // caller has already added.
            baseTestResult.AddTest(valFourTestResult);
            baseTestResult.AddTest(valFiveTestResult);
            baseTestResult.AddTest(valSixTestResult);
        }
        #endregion 

        #endregion


    }
}
