/*
 * Checks how a sink answers an extended Alert that the tester sends once the power contract is in
 * place. Configure runs only the base setup when the firmware-implemented flag is set; otherwise
 * it first builds the Alert message group and the tester field settings. Validate stops early when
 * the base assertion check reports true. On the firmware path, ValidationChanges_FirmwareConfig
 * walks each supported PD mode, narrows the port A capture to that mode, finds the
 * negotiated-power sequence and passes its first message index to ValidateAlertResponse. That
 * method grades the Alert, its GoodCRC and the sink's reply, in that order.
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
    class TEST_PD_PROT_SNK3_2_Alert_Response_Source_Input_Change : USBPD_2_TestCase
    {
        #region Initializer

        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Fixes the mode at USB PD 2.0 and reads the firmware-implementation flag once, here.
        /// Configure and Validate both branch on the stored IsFWImple, so one run takes the same
        /// path in both.
        /// </summary>
        public TEST_PD_PROT_SNK3_2_Alert_Response_Source_Input_Change(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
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
            // status starts false, so an exception thrown anywhere in the try is logged and false
            // is returned. On the firmware path status is set true before base.Configure runs, and
            // that call's own return value is not used.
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
                    // The Alert group and the tester validation fields are set before
                    // base.Configure is called, so they are already in place when the base setup
                    // runs; the value base.Configure returns becomes this method's result.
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

        /// <summary>
        /// Builds the group the tester sends after the PD contract: a single SOP extended Alert
        /// with a one-word payload and RxExpTimer set to 200, in a group of type
        /// PDMessageToSendFixed. The group replaces MessageGroup_AfterPDC, tester communication is
        /// switched on, and the method returns true in every case.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp mgrp = new FwMsgGrp();
            mgrp.cfgType = FwMsgCfgType.PDMessageToSendFixed;

            FwMsgCfg msg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
            msg.RxExpTimer = 200;
            msg.UpdateHeader(MsgType.Ext_Alert, 2, 1, false);
            msg.UpdatePayload(new List<uint>() { 0x20000000 });
            mgrp.msgList.Add(msg);

            m_ObjConfHelp.MessageGroup_AfterPDC = mgrp;

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            return true;
        }


        /// <summary>
        /// Validates the Testcase and records the Test Results
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // base.Validate runs first and its return value is dropped; a new named result
            // collects this test's outcome. When Check_PC_CP_Assertion returns true, that result
            // goes back at once and no per-mode check runs.
            base.Validate();
            TestCaseHelper.PDTestResult Result = new TestCaseHelper.PDTestResult("Alert Response Source Input Change", "");             
                       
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
                // Each entry of DictPDModeIndex is checked in list order. Both the AMS list and
                // the raw message list are narrowed to the mode's start and stop indices. Then two
                // sequences are needed: GOTO_MIN_REQ_IND_PASSIVE first, and after it SAMEV_SNK_REQ
                // with power negotiated. A mode where the first search finds nothing adds no
                // result; a mode where only the second is missing records a Fail with a
                // description.
                List<AtomicMessageSequence> objAMSlistCBltFail = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                // TC_Result is made once, outside the loop, so the outcomes of every mode gather
                // in it. Its TestName ends as the last mode's condition name, and it is added to
                // testResult a single time after the loop.
                TestCaseHelper.PDTestResult TC_Result = new TestCaseHelper.PDTestResult("", "");

                int stInd = 0, spInd = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.REVISION_3_0;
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

                    // CurrentIterationDetails carries both lists and both index pairs, and every
                    // later search for this mode reads its range from it.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(objAssertMesglst, istAsblVal, ispAsblVal, objAMSlistCBltFail, stInd, spInd);
                    TC_Result.TestName = lstPDModes[pdIndex].Value.TestConditionName;

                    int chkCnt = 1;
                    int Idx = 0, totalFnd=0;
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.FindAMSForCheckID(
                                                                    testResult, chkCnt, 
                                                                    objCurrentIterationDetail, 
                                                                    out Idx, out totalFnd, 
                                                                    AMSName.GOTO_MIN_REQ_IND_PASSIVE);

                    if (objAMS != null)
                    {
                        GetDesiredAMS_Param getAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList,
                                                                                  objCurrentIterationDetail.iSPAmsList, AMSName.SAMEV_SNK_REQ);

                        AtomicMessageSequence desiredAMS = m_ObjPD2Helper.GetDesiredAMS(getAMSParam, true, 0, AMSStatus.CheckID, false, true, AMSStatus_Secondary.Power_NEGOTIATED);

                        TestCaseHelper.PDTestResult AlertResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.ESSENTIAL);
                        if (desiredAMS != null)
                        {
                            // The first element's ObtainedPDMsgIndex is the message index where
                            // the negotiated sequence begins, and the Alert search starts there.
                            // pdIndex is passed as runCnt, so the first mode is graded under the
                            // name ending 0 and the second under the name ending 1.
                            int amsStartInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            AlertResult = ValidateAlertResponse(objCurrentIterationDetail, amsStartInd, pdIndex);
                            TC_Result.AddTest(AlertResult);
                        }
                        else
                        {
                            TC_Result.UpdateTestResult(TestResult.Fail);
                            TC_Result.UpdateTestDesc("Could not find expected message sequence", -1, false);
                        }
                    }
                    else
                    {
                    }
                }
                testResult.AddTest(TC_Result);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades one mode as a chain in which each step needs the one before: the tester's Alert
        /// at or after stInd, then a GoodCRC for it, then a reply not sent by the tester. runCnt 0
        /// and 1 pick the result name and check ID; any other value, say 2, keeps the unnamed
        /// ESSENTIAL result created first. Exceptions are logged and the result is returned as it
        /// stood.
        /// </summary>
        private TestCaseHelper.PDTestResult ValidateAlertResponse(CurrentIterationDetails objCurrentIterationDetail, int stInd, int runCnt)
        {
            TestCaseHelper.PDTestResult TestResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.ESSENTIAL);
            if (runCnt == 0)
                TestResult = new TestCaseHelper.PDTestResult("Alert Response Source Input Change - Unchunked Extended Support 0", "[TEST.PD.PROT.SNK3.2#1]");
            else if (runCnt == 1)
                TestResult = new TestCaseHelper.PDTestResult("Alert Response Source Input Change - Unchunked Extended Support 1", "[TEST.PD.PROT.SNK3.2#1]");

            try
            {
                ValidateMsgSeq validateSEq = new ValidateMsgSeq(MsgType.Ext_Alert, true, 0, SOP_TYPE.SOP, stInd);
                PDMessage PdAlertMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetail.msgList,
                                        validateSEq, SOP_TYPE.SOP, null, stInd);

                // The message must exist, be Ext_Alert and come from the tester. An Alert sent by
                // the DUT, or no message found at all, leads to the Fail branch below.
                if (PdAlertMsg != null && PdAlertMsg.msgType == MsgType.Ext_Alert && PdAlertMsg.IsTesterMsg)
                {
                    int crcMsgIndex;
                    bool crcFlag;
                    // VerifyGoodCRCresponse is given the Alert's type and global index. The
                    // GoodCRC it returns is also the reference message for the response-time
                    // checks below.
                    PDMessage goodCRCRes = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, PdAlertMsg.msgType, PdAlertMsg.ActualGlobalIndex, true, out crcMsgIndex, out crcFlag, false);
                    if (goodCRCRes != null && goodCRCRes.msgType == MsgType.GoodCrc)
                    {
                        int respIndex;
                        PDMessage GetSrcCapMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, PdAlertMsg.ActualGlobalIndex + 1, validateSEq, out respIndex, true, true, false);

                        // The reply is searched from one message after the Alert. A missing reply,
                        // or one sent by the tester, yields NA rather than Fail.
                        if (GetSrcCapMsg != null && !GetSrcCapMsg.IsTesterMsg)
                        {
                            //Verify VBUS in PPS APDO
                            if (GetSrcCapMsg.msgType == MsgType.Source_Capabilities)
                            {
                                // A Source_Capabilities reply is checked together with the Alert
                                // against the VIF PPS APDO data. Ctrl_not_supported goes to the
                                // response-time check with its flag true, and any other DUT
                                // message goes to the same check with the flag false.
                                m_ObjPD2Helper.ValidateAlertRespAndVIFSnkPPSAPDO(TestResult, PdAlertMsg, GetSrcCapMsg, false);
                            }
                            else if (GetSrcCapMsg.msgType == MsgType.Ctrl_not_supported)
                            {
                                m_ObjPD2Helper.ValidateSenderResponseTime(TestResult, goodCRCRes, GetSrcCapMsg, objCurrentIterationDetail, true);
                            }
                            else
                            {
                                m_ObjPD2Helper.ValidateSenderResponseTime(TestResult, goodCRCRes, GetSrcCapMsg, objCurrentIterationDetail, false);
                            }

                        }
                        else
                        {
                            TestResult.UpdateTestResult(AppFrameWork.TestResult.NA);
                            TestResult.UpdateTestDesc(string.Format("{0} not responded to {1} message", OriginType.Sink.DeclaredName(), PdAlertMsg.msgType.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        TestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        TestResult.UpdateTestDesc(string.Format("{0} failed to initiate Alert message", OriginType.Source.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    TestResult.UpdateTestDesc(string.Format("{0} failed to initiate Alert message", OriginType.Source.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return TestResult;
        }       
    }
}
