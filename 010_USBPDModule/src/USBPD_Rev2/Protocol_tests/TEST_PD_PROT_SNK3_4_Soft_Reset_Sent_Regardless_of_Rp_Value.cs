/*
 * After the power contract, the tester applies two controller configurations and then sends a
 * GetSinkCap. Validation looks for the DUT's reply and a Soft_Reset and times the gap between
 * them. On the firmware path Configure runs only the base setup; otherwise it first builds that
 * message group and the tester field settings. ValidationChanges_FirmwareConfig registers message
 * types to ignore and walks each supported PD mode. For each mode it finds the power-negotiated
 * ILO_UPTO_OTH_RCV_CHK sequence and passes its first message index to ValidateGetSinkCapResponse,
 * which records the outcome on the result it is given.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK3_4_Soft_Reset_Sent_Regardless_of_Rp_Value : USBPD_2_TestCase
    {
        #region Initializer

        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Fixes the mode at USB PD 2.0 and reads the firmware flag once; Configure and Validate
        /// both branch on the stored IsFWImple.
        /// </summary>
        public TEST_PD_PROT_SNK3_4_Soft_Reset_Sent_Regardless_of_Rp_Value(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USB_PD_20;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion Initializer


        /// <summary>
        /// Starts execution of the test case
        /// </summary>
        public override bool Configure()
        {
            // status starts false, so an exception is logged and false is returned. On the
            // firmware path status is set true and base.Configure's result is not used.
            bool status = false;
            try
            {
                if (IsFWImple)
                {
                    status = true;
                    base.Configure();
                }
                else
                {
                    // The group and the tester fields are set before base.Configure, whose result
                    // becomes this method's result.
                    ConstructAfterPDCMessageGroup();
                    
                    TesterFields_Validation objTesterValidation = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterValidation);
                    status = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp mgrp = new FwMsgGrp();
            // The group type is left at the enum default rather than PDMessageToSendFixed, which
            // the Alert tests use.
            mgrp.cfgType = default(FwMsgCfgType);
            // Tester communication is switched off while the group is assembled and switched back
            // on once the group is stored.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            #region //Reset PD
            FwMsgCfg resetTestermsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Each of the three messages uses a TxTimer of 5.
            resetTestermsg.TxTimer = 5;

            // AddRange takes m_databuffer_PDC as it stands right after SetControllerConfiguration,
            // so the order of these two calls matters for what each message carries. The group
            // holds RESET_ASRC_RP_30 first, then UPDATE_RLC, then the GetSinkCap message.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.RESET_ASRC_RP_30);
            resetTestermsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mgrp.msgList.Add(resetTestermsg);

            resetTestermsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            resetTestermsg.TxTimer = 5;

            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.UPDATE_RLC);
            resetTestermsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mgrp.msgList.Add(resetTestermsg);

            FwMsgCfg PlugInsertionmsg = new FwMsgCfg(true, false, SOP_TYPE.SOP, false);
            PlugInsertionmsg.TxTimer = 5;
            // The last message sets only a GetSinkCap header and adds no payload.
            PlugInsertionmsg.UpdateHeader(MsgType.GetSinkCap, 2, 0, false);
            mgrp.msgList.Add(PlugInsertionmsg);
            #endregion //Reset PD

            m_ObjConfHelp.MessageGroup_AfterPDC = mgrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            return true;
        }

        /// <summary>
        /// Validates the Testcase and records the Test Results
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // base.Validate's return value is dropped. A true result from Check_PC_CP_Assertion
            // returns the named result at once, and only the firmware path adds per-mode results.
            base.Validate();
            TestCaseHelper.PDTestResult Result = new TestCaseHelper.PDTestResult("Soft_Reset Sent Regardless of Rp Value", "");

            if (m_ObjPD2Helper.Check_PC_CP_Assertion(Result))
                return Result;

            try
            {
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(Result);
                else
                {
                                      
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;
        }

        /// <summary>
        /// Support for testing when FW Impl enabled
        /// </summary>
        /// <param name="testResult"></param>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult testResult)
        {
            try
            {
                List<AtomicMessageSequence> objAMSlistCBltFail = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                // TC_Result is made once, so each mode's timing result gathers in it. Its TestName
                // ends as the last mode's condition name, and it is added to testResult once after
                // the loop.
                TestCaseHelper.PDTestResult TC_Result = new TestCaseHelper.PDTestResult("", "");

                int stInd = 0, spInd = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.REVISION_3_0;

                // Three ignore entries are registered on the helper before any per-mode search: a
                // NACKed Discover_Mode VDM for ILO_UPTO_OTH_RCV_CHK_SP, the same for
                // ILO_UPTO_OTH_RCV_CHK, and a general NACK entry. They are added again on each
                // call to this method.
                ComValIgnMod comIgnoreMsgType = new ComValIgnMod( -1, true, CommonValTypeEn.MSG_TYP, false, null, false, AMSName.ILO_UPTO_OTH_RCV_CHK_SP, MsgType.VDM, VDM_CMD.Discover_Mode, VDM_CMD_Type.NACK);
                m_ObjPD2Helper.IgnoreList.Add(comIgnoreMsgType);
                comIgnoreMsgType = new ComValIgnMod(-1, true, CommonValTypeEn.MSG_TYP, false, null, false, AMSName.ILO_UPTO_OTH_RCV_CHK, MsgType.VDM, VDM_CMD.Discover_Mode, VDM_CMD_Type.NACK);
                m_ObjPD2Helper.IgnoreList.Add(comIgnoreMsgType);
                comIgnoreMsgType = new ComValIgnMod(true, true, CommonValTypeEn.NACK);
                m_ObjPD2Helper.IgnoreList.Add(comIgnoreMsgType);
                for (int pdIndex = 0; pdIndex < lstPDModes.Count; pdIndex++)
                {
                    stInd = -1;
                    rev = lstPDModes[pdIndex].Value.rev;
                    spInd = -1;

                    //Get start and stop index of PDMode
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdIndex, out stInd, out spInd, objAMSlistCBltFail, false);

                    List<PDMessage> objAssertMesglst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int istAsblVal = 0, ispAsblVal = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdIndex, out istAsblVal, out ispAsblVal, objAssertMesglst, false);

                    // All later searches for this mode read their lists and index ranges from this
                    // object.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(objAssertMesglst, istAsblVal, ispAsblVal, objAMSlistCBltFail, stInd, spInd);
                    TC_Result.TestName = lstPDModes[pdIndex].Value.TestConditionName;

                #region//Soft_Reset validation in Sink mode
                    // A new timing result is made for each mode, labelled with check ID SNK3.4#1.
                    TestCaseHelper.PDTestResult softResetRunResult = new TestCaseHelper.PDTestResult("Soft_Reset timing check", "[TEST.PD.PROT.SNK3.4#1]");

                    int chkCnt = 1;

                    int Index = 0;
                    int totalFnd;
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.FindAMSForCheckID(
                                                                        testResult, chkCnt,
                                                                        objCurrentIterationDetail,
                                                                        out Index, out totalFnd, AMSName.GOTO_MIN_REQ_IND_PASSIVE);



                    // A timing result is added only when both GOTO_MIN_REQ_IND_PASSIVE and the
                    // power-negotiated ILO_UPTO_OTH_RCV_CHK sequence are found. A mode missing
                    // either adds nothing and records no Fail.
                    if (objAMS != null)
                    {
                        GetDesiredAMS_Param getAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList,
                                                                                  objCurrentIterationDetail.iSPAmsList, AMSName.ILO_UPTO_OTH_RCV_CHK);

                        AtomicMessageSequence desiredAMS = m_ObjPD2Helper.GetDesiredAMS(getAMSParam, true, 0, AMSStatus.CheckID, false, true, AMSStatus_Secondary.Power_NEGOTIATED);

                        if (desiredAMS != null)
                        {
                            // The sequence's first message index is where the GetSinkCap search
                            // begins.
                            int amsStartInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            ValidateGetSinkCapResponse(objCurrentIterationDetail.msgList, amsStartInd, softResetRunResult);
                            TC_Result.AddTest(softResetRunResult);
                        }
                    }
                    else
                    {
                    }
                    #endregion //Soft_Reset validation in Sink mode

                }

                testResult.AddTest(TC_Result);
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Mutates and returns res. The checks run as a chain: the tester's GetSinkCap at or after
        /// stInd, a reply found from the next message on, then a Soft_Reset, and finally the gap
        /// between the Soft_Reset's stop time and the reply's start time. Each missing message
        /// records a Fail, and an exception is logged and res returned as it stood.
        /// </summary>
        public TestCaseHelper.PDTestResult ValidateGetSinkCapResponse(List<PDMessage> msglist, int stInd, TestCaseHelper.PDTestResult res)
        {
            try
            {
                ValidateMsgSeq validateSEq = new ValidateMsgSeq(MsgType.GetSinkCap, true, 0, SOP_TYPE.SOP, stInd);
                PDMessage PdTestMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(msglist, validateSEq, SOP_TYPE.SOP, null, stInd);

                if (PdTestMsg != null)
                {
                    PDMessage SourceCap;

                    int Sparam;

                    // The reply search starts one message after the GetSinkCap's global index.
                    SourceCap = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, PdTestMsg.ActualGlobalIndex + 1, validateSEq, out Sparam, true, true, true);

                    if (SourceCap != null)
                    {
                        int preSoftStartIndex = PdTestMsg.ActualGlobalIndex;
                        // This Soft_Reset sequence is anchored at the GetSinkCap index, but the
                        // search itself is given the reply's index as its start.
                        ValidateMsgSeq validateCntxt = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, preSoftStartIndex);

                        PDMessage objSoftResetCheck = m_ObjPD2Helper.objHelper.Get_PDMessage(msglist, validateCntxt, SOP_TYPE.SOP,null, SourceCap.ActualGlobalIndex);
                        if (objSoftResetCheck != null && objSoftResetCheck.msgType == MsgType.Soft_Reset)
                        {
                            // The limit is 0.161 in the units of dStartTime and dStopTime,
                            // measured from the end of the Soft_Reset to the start of the
                            // response. Only gaps above it go into the first branch; a gap of
                            // 0.161 or less is marked as passed with no description.
                            if (SourceCap.dStartTime - objSoftResetCheck.dStopTime > 0.161)
                            {
                                // Example: with a Soft_Reset ending at 2.100 and the reply
                                // starting at 2.300, the gap is 0.200, which is over the limit, so
                                // this Fail is recorded. A reply starting at 2.250 gives a gap of
                                // 0.150 and takes the Pass branch.
                                res.UpdateTestResult(TestResult.Fail);
                                res.UpdateTestDesc(string.Format("Measured (tReceive max + tSoftReset) value between SinkCap and Softreset message is not in limit")
                                    , -1, false);
                            }
                            else
                            {
                                res.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            }
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Fail);
                            // The reported index is the reply's, which is where the Soft_Reset
                            // search began.
                            res.UpdateTestDesc(string.Format("DUT failed to send Softreset at protocol index {0}"
                                , SourceCap.ActualGlobalIndex), -1, false);
                        }
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Fail);
                        res.UpdateTestDesc(string.Format("DUT failed to send SinkCapabilities at protocol index {0}"
                            , PdTestMsg.ActualGlobalIndex), -1, false);
                    }
                }
                else
                {
                    // When no GetSinkCap is found in the mode's messages, the check fails and the
                    // description carries no index.
                    res.UpdateTestResult(TestResult.Fail);
                    res.UpdateTestDesc(string.Format("Tester failed to send GetSinkCapability message"), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return res;
        }        
    }
}
