/*
 * Checks that the unit under test answers Get_Source_Cap with Source_Capabilities, and then sends
 * a Hard Reset while the tester's Request is held back, with its timing checked against the spec
 * revision. For the non-firmware path, Configure queues three messages in order: a control entry
 * set up for not sending a Request, the Get_Source_Cap, and a second control entry set up with an
 * assertion timestamp. For each PD mode, Validate records the mode's revision in specRev. It then
 * checks the Source_Capabilities response, and only after a pass times the Hard Reset. Both checks
 * add entries to the helper's shared IgnoreList.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using static AppFrameWork.TestResult;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_2_Get_Source_Cap_No_Request: USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// This holds Version_3 until Validate overwrites it with each mode's revision.
        /// ValidateHardReset reads it for the timer limits, so it always reflects the current
        /// iteration.
        /// </summary>
        PD_Spec_Revision specRev;
        public TEST_PD_PROT_SRC_2_Get_Source_Cap_No_Request(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
                base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PDMode2;
            // IsFWImple comes from the host and chooses between the firmware path and building
            // messages in Configure and Validate.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            this.specRev = PD_Spec_Revision.Version_3;
        }
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetValue = false;
            try
            {
                // Tester communication is turned off while the after-PDC group is rebuilt, and
                // turned back on once all three entries are queued.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;


                FwMsgGrp objPDMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                // This is the first control entry; it has no TxTimer, and RxExpTimer is set to
                // 2000.
                FwMsgCfg objRetimerControl1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // AddRange below copies m_databuffer_PDC as it stands after this call, so this
                // call must stay before the copy.
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.Request, VDM_CMD.ENTER_MODE, hasVDM: true);
                objRetimerControl1.RxExpTimer = 2000;
                objRetimerControl1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objPDMsgGrp.msgList.Add(objRetimerControl1);

                // The Get_Source_Cap is added between the two control entries; msgList order is
                // the order of these Add calls.
                FwMsgCfg objCPassupstream = m_ObjConfHelp.ConfigurePDMessages(MsgType.Get_Source_Cap, 1, 0);
                objPDMsgGrp.msgList.Add(objCPassupstream);

                FwMsgCfg objRetimerControl2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The second control entry sets TxTimer 2000, where the first set RxExpTimer 2000.
                objRetimerControl2.TxTimer = 2000;
                // The same shared m_databuffer_PDC is copied again after this call, so this entry
                // carries the buffer as this call leaves it.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                objRetimerControl2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objPDMsgGrp.msgList.Add(objRetimerControl2);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // True is returned only if all three entries were queued without an exception.
                bRetValue = true;
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return bRetValue;
        }

        public override bool PreConfigure()
        {
            bool bRetValue = false;
            try
            {
                // Only delegates to the base class; an exception is logged and reported as false.
                bRetValue = base.PreConfigure();
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return bRetValue;
        }
        public override bool Configure()
        {
            bool bRetValue = false;
            try
            {
                // In the firmware path the return of base.Configure is ignored, so the method
                // reports true unless something throws.
                if (this.IsFWImple)
                {
                    bRetValue = true;
                    base.Configure();
                }
                else
                {
                    // The message group must exist before base.Configure runs, so a failed build
                    // skips configuration and returns false.
                    if (this.ConstructAfterPDCMessageGroup())
                    {
                        bRetValue = base.Configure();
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return bRetValue;
        }
        public override PDTestResult Validate()
        {
            PDTestResult testResult = new PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                base.Validate();
                // When the helper reports this condition, the result is returned as the helper
                // left it and no per-mode checks run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testResult))
                {
                    //we are not able to test this case because we have not received source cap from UUT in iterations
                    return testResult;
                }
                // Only the firmware path adds per-mode sub-results; the other branch returns
                // testResult with none.
                if (this.IsFWImple)
                {
                    #region Changes for Firmware Configuration
                    this.ValidationChanges_FirmwareConfig(testResult);
                    #endregion
                }
                else
                {

                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return testResult;
        }
        #region Changes for Firmware Configuration
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            // The description is set before the loop, so it is present even if an exception ends
            // the loop early.
            testResult.UpdateTestDesc("Validate Get_Source_Cap No Request");
            try
            {
                int SendPacketIstIndex = 0, SendPacketSpIndex = 0, CurrentPacketIstIndex = -1, CurrentPacketSpIndex = -1;
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictPDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> lstTotalMessages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The dictionary is indexed with i, so keys must run 0..Count-1. A missing key
                // throws, and the catch below logs it and skips the remaining modes.
                for (int i = 0; i < dictPDModeDetails.Count; i++)
                {
                    // specRev is updated here, before validation, so the Hard Reset timing of this
                    // iteration uses this mode's revision.
                    specRev = dictPDModeDetails[i].rev;
                    PDTestResult valOneTestResult = new PDTestResult("", "");
                    // These calls give the iteration's AMS window and message window, and
                    // CurrentIterationDetails carries both into the checks.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out CurrentPacketIstIndex, out CurrentPacketSpIndex, lstAMS);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out SendPacketIstIndex, out SendPacketSpIndex, lstTotalMessages);

                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(lstTotalMessages, SendPacketIstIndex, SendPacketSpIndex,
                                                                                                    lstAMS, CurrentPacketIstIndex, CurrentPacketSpIndex);
                    valOneTestResult.TestName = dictPDModeDetails[i].TestConditionName;
                    ValidateGetSourceCapNoRequest(objCurrentIterationDetail, valOneTestResult);
                    // Each mode's sub-result is added whatever the checks found.
                    testResult.AddTest(valOneTestResult);
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
        /// <summary>
        /// Finds the Source_Cap AMS for check ID 1 and then an accepted SOP Get_Source_Cap AMS in
        /// this iteration's AMS window. #1 checks the response and #2 the Hard Reset. If the
        /// Source_Cap AMS is not found, neither sub-result is added.
        /// </summary>
        private void ValidateGetSourceCapNoRequest(CurrentIterationDetails objCurrentIterationDetail, PDTestResult testCaseResult)
        {
            try
            {
                int iStAmsList = objCurrentIterationDetail.iStAmsList;
                int iSPAmsList = objCurrentIterationDetail.iSPAmsList;

                PDTestResult valOneTestResult = new PDTestResult("Source_Cap message check", "TEST.PD.PROT.SRC.2#1");
                PDTestResult valTwoTestResult = new PDTestResult("Hard_Reset message check", "TEST.PD.PROT.SRC.2#2");
                int CH_ID_OF_ATMSEQ = 1;
                int outIndOfDesrdChId = 0, outIndOfSpList = 0;
                AtomicMessageSequence objDesiredAMSforcheck = this.m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, CH_ID_OF_ATMSEQ,
                                                                objCurrentIterationDetail, out outIndOfDesrdChId, out outIndOfSpList, AMSName.Source_Cap);
                if (objDesiredAMSforcheck != null)
                {
                    GetDesiredAMS_Param objGetAmsParam = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.Get_Source_Cap, SOP_TYPE.SOP, false, false);
                    AtomicMessageSequence objDesiredAMS2forcheck = m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, skipNodeData: true, sttype: AMSStatus_Secondary.AMS_Accept);
                    if (objDesiredAMS2forcheck != null)
                    {
                        // This ignore entry is keyed by the Get_Source_Cap AMS index and marks the
                        // tester's Request as not to be checked for transmission. It is added
                        // before the response is read, so it stays in IgnoreList whatever the
                        // outcome.
                        ComValIgnMod objCVC = new ComValIgnMod(objDesiredAMS2forcheck.AmsIndex, true, CommonValTypeEn.NotToCheckIfTesterMsgTransmit, false, null,
                                                                false, AMSName.Source_Cap, MsgType.Request, VDM_CMD.ENTER_MODE, VDM_CMD_Type.REQ);
                        this.m_ObjPD2Helper.IgnoreList.Add(objCVC);

                        // Element 1 of the Get_Source_Cap AMS is the response slot. Its obtained
                        // index is looked up in the port A total message list, and the AMS needs
                        // at least two elements.
                        int SpCapListIndex = objDesiredAMS2forcheck.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage objMessageRecvd = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(SpCapListIndex);   //Intiator = UUT
                        if (objMessageRecvd != null)
                        {
                            valOneTestResult.MapPacketDetails(objMessageRecvd);
                            
                            // A pass needs both the Source_Capabilities type and a message not
                            // sent by the tester.
                            if (objMessageRecvd.msgType == MsgType.Source_Capabilities && !objMessageRecvd.IsTesterMsg)
                            {
                                valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} successfully respond to {MsgType.Get_Source_Cap.DeclaredName()} message.Protocol index #{objMessageRecvd.ActualGlobalIndex}");
                                valOneTestResult.UpdateTestResult(Pass);

                                // The Hard Reset check runs only after a passing response;
                                // otherwise valTwoTestResult is added with no outcome set here.
                                ValidateHardReset(valTwoTestResult, objMessageRecvd, objCurrentIterationDetail);
                            }
                            else
                            {
                                valOneTestResult.UpdateTestResult(Fail);
                                valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond incorrect message to {MsgType.Get_Source_Cap.DeclaredName()} message.");
                            }
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(Fail);
                            valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to {MsgType.Get_Source_Cap.DeclaredName()} message.");
                        }
                        // Both sub-results are added in every outcome of the response check, even
                        // when #2 was never evaluated.
                        testCaseResult.AddTest(valOneTestResult);
                        testCaseResult.AddTest(valTwoTestResult);
                    }
                    else
                    {
                        // For a UFP or DRP tester role, a missing Get_Source_Cap AMS is handed to
                        // ValidateRpPackets with the mode at key 1, which may be null. Other roles
                        // mark the whole test Blocked.
                        if ((objBringUp.PowerRole == TesterPowerRole.UFP || objBringUp.PowerRole == TesterPowerRole.DRP))
                        {
                            PDModeDetails objPDModeDetailsPD2 = null;
                            m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out objPDModeDetailsPD2);
                            m_ObjPD2Helper.ValidateRpPackets(objPDModeDetailsPD2, testCaseResult);
                        }
                        else
                        {
                            testCaseResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} initiated message is missing");
                            testCaseResult.UpdateTestResult(Blocked);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
        /// <summary>
        /// Looks for an accepted Error_Recovery AMS of SOP type HardReset in the iteration's AMS
        /// window. A missing AMS, a null message or a wrong message fails #2. A tester-sent Hard
        /// Reset also fails it.
        /// </summary>
        private void ValidateHardReset(PDTestResult valTwoTestResult, PDMessage respOfCurPDMsg, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                GetDesiredAMS_Param objGetAmsParam = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Error_Recovery,SOP_TYPE.HardReset, false, false);
                AtomicMessageSequence objDesiredAMS = this.m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, false, 0, skipNodeData: true, sttype: AMSStatus_Secondary.AMS_Accept);
                if (objDesiredAMS != null)
                {
                    // Element 0 of the Error_Recovery AMS is where the Hard Reset sits, read
                    // through its first obtained message index.
                    int curIndOfMsgRespHard = objDesiredAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    PDMessage RecHardReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(curIndOfMsgRespHard);
                    if (RecHardReset != null && RecHardReset.msgType == MsgType.HardReset && !RecHardReset.IsTesterMsg)
                    {
                        /*************Validation Update****************************/
                        ComValIgnMod objCVC = new ComValIgnMod(curIndOfMsgRespHard, false, CommonValTypeEn.NotToCheckIfLastMsgIndFailure, false, null,
                                                                false, AMSName.Source_Cap, MsgType.HardReset, VDM_CMD.ENTER_MODE, VDM_CMD_Type.REQ); //Update the Ignore list with Hard Reset Message index
                        // The Hard Reset index is added to the shared IgnoreList so a failure on
                        // that last message index is not reported elsewhere.
                        this.m_ObjPD2Helper.IgnoreList.Add(objCVC);
                        double curtiming = 0;
                        // The timing reference is the stop time of the tester's GoodCRC for the
                        // Source_Capabilities when one is found. Otherwise it is the
                        // Source_Capabilities stop time itself.
                        PDMessage objRespMsg = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList, MsgType.Source_Capabilities,
                                                respOfCurPDMsg.ActualGlobalIndex, false, out int outCurInd, out bool msgNotRecd);
                        if (objRespMsg != null && objRespMsg.msgType == MsgType.GoodCRC && objRespMsg.IsTesterMsg)
                            curtiming = objRespMsg.dStopTime;
                        else
                            curtiming = respOfCurPDMsg.dStopTime;

                        //------------Validate the Timing
                        double hardRstStTime6s = RecHardReset.dStartTime;
                        // The delay is the Hard Reset start minus the reference, scaled by
                        // PDSpecLimits.Thousand. For example, with that constant at 1000, a
                        // reference of 1.000 and a start of 1.030 give 30. The value is checked
                        // against the limits for specRev.
                        double curRespS = ((hardRstStTime6s - curtiming) * (PDSpecLimits.Thousand));
                        m_ObjPD2Helper.TimerValidationOfHardResetMessage(valTwoTestResult, RecHardReset, curRespS, this.specRev);
                    }
                    else
                    {
                        // This branch covers a null message, a message that is not HardReset, and
                        // a tester-sent message alike.
                        valTwoTestResult.UpdateTestResult(Fail);
                        valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message instead of {AMSName.Error_Recovery.DeclaredName()}.");
                    }
                }
                else
                {
                    valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not sent {AMSName.Error_Recovery.DeclaredName()} AMS.");
                    valTwoTestResult.UpdateTestResult(Fail);
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
        #endregion
    }
}
