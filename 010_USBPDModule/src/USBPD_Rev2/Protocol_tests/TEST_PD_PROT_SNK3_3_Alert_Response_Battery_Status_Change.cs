/*
 * Checks how a sink answers an extended Alert from the tester, using a payload word different from
 * the one in the source-input-change test. On the non-firmware path, Configure builds the Alert
 * group and runs the base setup twice. The first run uses one set of tester fields. The second
 * runs after the first source PDO is marked unchunked and, for a sink DUT, a Request message is
 * stored, and it uses a second set. Validation walks the supported PD modes as that test does, but
 * gives each mode its own result, which ValidateAlertResponse fills by grading the Alert, its
 * GoodCRC and the reply.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK3_3_Alert_Response_Battery_Status_Change : USBPD_2_TestCase
    {
        #region Initializer

        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Fixes the mode at USB PD 2.0 and reads the firmware flag once; Configure and Validate
        /// both branch on the stored IsFWImple.
        /// </summary>
        public TEST_PD_PROT_SNK3_3_Alert_Response_Battery_Status_Change(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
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
            // On the firmware path status is set true and base.Configure's result is ignored. On
            // the other path status ends as the result of the last base.Configure that ran before
            // any exception.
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
                    ConstructAfterPDCMessageGroup();

                    TesterFields_Validation objTesterValidation = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterValidation);
                    // This first base setup runs with the tester fields set just above. Its result
                    // is kept in status in case a later step throws.
                    status = base.Configure();
                    bool isUnchnkedExtnSupported = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();

                    // The first source PDO is marked unchunked in every run of this path. An empty
                    // Src_PDO list would throw here, leaving status at the value from the first
                    // base setup.
                    m_ObjConfHelp.Src_PDO[0].Isunchunked =true;

                    // A Request message with one fixed/variable data object is built and stored as
                    // ReqMsg only when the DUT is a sink.
                    if (ModuleHelper.DUTType == USBPDDeviceType.SINK)
                    {
                        RequestMessage ReqMsg = new RequestMessage(false);
                        ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, false, false, false, false, false);
                        m_ObjConfHelp.ReqMsg = ReqMsg;
                    }

                    // The second tester field set differs from the first only in its third
                    // argument. It is applied before the second base.Configure, whose return value
                    // becomes the method's result. The PDO and Request changes above are made
                    // between the two setups.
                    objTesterValidation = new TesterFields_Validation(0, 0, 1);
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
        /// Builds the after-contract group: one SOP extended Alert with a one-word payload and
        /// RxExpTimer 200, in a PDMessageToSendFixed group. The group replaces
        /// MessageGroup_AfterPDC, tester communication is switched on, and true is returned.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp mgrp = new FwMsgGrp();
            mgrp.cfgType = FwMsgCfgType.PDMessageToSendFixed;

            FwMsgCfg msg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
            msg.RxExpTimer = 200;
            msg.UpdateHeader(MsgType.Ext_Alert, 2, 1, false);
            msg.UpdatePayload(new List<uint>() { 0x02000000 });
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
            // base.Validate's return value is dropped. If Check_PC_CP_Assertion returns true, the
            // named result comes back at once, and only the firmware path adds per-mode results.
            base.Validate();
            TestCaseHelper.PDTestResult Result = new TestCaseHelper.PDTestResult("Alert Response Battery Status Change", "");           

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
                // the port A messages are narrowed to the mode's start and stop indices.
                // GOTO_MIN_REQ_IND_PASSIVE must be found first, and SAMEV_SNK_REQ with
                // Power_NEGOTIATED second.
                List<AtomicMessageSequence> objAMSlistCBltFail = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                TestCaseHelper.PDTestResult TC_Result = new TestCaseHelper.PDTestResult("", "");

                int stInd = 0, spInd = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.REVISION_3_0;
                for (int pdIndex = 0; pdIndex < lstPDModes.Count; pdIndex++)
                {
                    stInd = -1;
                    rev = lstPDModes[pdIndex].Value.rev;
                    spInd = -1;
                    // A fresh TC_Result per mode, added at the end of each pass, keeps each mode's
                    // outcome apart. A mode where the first search finds nothing is still added,
                    // holding only its TestName.
                    TC_Result = new TestCaseHelper.PDTestResult("", "");

                    //Get start and stop index of PDMode
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdIndex, out stInd, out spInd, objAMSlistCBltFail, false);

                    List<PDMessage> objAssertMesglst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int istAsblVal = 0, ispAsblVal = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdIndex, out istAsblVal, out ispAsblVal, objAssertMesglst, false);

                    // All later searches for this mode take their lists and index ranges from this
                    // object.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(objAssertMesglst, istAsblVal, ispAsblVal, objAMSlistCBltFail, stInd, spInd);
                    TC_Result.TestName = lstPDModes[pdIndex].Value.TestConditionName;

                    int chkCnt = 1;
                    int Index = 0, totalFnd=0;
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.FindAMSForCheckID(
                                                                    testResult, chkCnt, 
                                                                    objCurrentIterationDetail, 
                                                                    out Index, out totalFnd, AMSName.GOTO_MIN_REQ_IND_PASSIVE);

                    if (objAMS != null)
                    {
                        GetDesiredAMS_Param getAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList,
                                                                                  objCurrentIterationDetail.iSPAmsList, AMSName.SAMEV_SNK_REQ);

                        AtomicMessageSequence desiredAMS = m_ObjPD2Helper.GetDesiredAMS(getAMSParam, true, 0, AMSStatus.CheckID, false, true, AMSStatus_Secondary.Power_NEGOTIATED);

                        TestCaseHelper.PDTestResult AlertResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.ESSENTIAL);
                        if (desiredAMS != null)
                        {
                            // The negotiated sequence's first message index is where the Alert
                            // search begins. pdIndex becomes runCnt, which picks the result name.
                            int amsStartInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            AlertResult = ValidateAlertResponse(objCurrentIterationDetail, amsStartInd, pdIndex);
                            TC_Result.AddTest(AlertResult);

                        }
                        else
                        {
                            // A missing negotiated sequence is recorded as a Fail whose
                            // description asks for a rerun.
                            TC_Result.UpdateTestResult(TestResult.Fail);
                            TC_Result.UpdateTestDesc("Could not find expected message. Please rerun the test case", -1, false);
                        }
                    }
                    else
                    {
                    }

                    testResult.AddTest(TC_Result);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades one mode step by step: the tester's Alert at or after stInd, then a GoodCRC for
        /// it, then a reply from the DUT. runCnt 0 or 1 selects the name and check ID; any other
        /// value keeps the unnamed ESSENTIAL result. An exception is logged and the result is
        /// returned as it stood.
        /// </summary>
        private TestCaseHelper.PDTestResult ValidateAlertResponse(CurrentIterationDetails objCurrentIterationDetail, int stInd, int runCnt)
        {

            TestCaseHelper.PDTestResult TestResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.ESSENTIAL);
            if (runCnt == 0)
                TestResult = new TestCaseHelper.PDTestResult("Alert Response Battery Status Change - Unchunked Extended Support 0", "[TEST.PD.PROT.SNK3.3#1]");
            else if (runCnt == 1)
                TestResult = new TestCaseHelper.PDTestResult("Alert Response Battery Status Change - Unchunked Extended Support 1", "[TEST.PD.PROT.SNK3.3#1]");

            try
            {

                ValidateMsgSeq validateSEq = new ValidateMsgSeq(MsgType.Ext_Alert, true, 0, SOP_TYPE.SOP, stInd);
                PDMessage PdAlertMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetail.msgList, 
                                        validateSEq, SOP_TYPE.SOP, null, stInd);
                // The Alert must exist, come from the tester and be Ext_Alert; otherwise the Fail
                // below is recorded.
                if (PdAlertMsg != null && PdAlertMsg.IsTesterMsg && PdAlertMsg.msgType == MsgType.Ext_Alert)
                {
                    int crcMsgIndex;
                    bool crcFlag;
                    // The GoodCRC found after the Alert's global index is also the reference
                    // passed to the response-time checks.
                    PDMessage goodCRCRes = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, PdAlertMsg.msgType, PdAlertMsg.ActualGlobalIndex, true, out crcMsgIndex, out crcFlag, false);
                    if (goodCRCRes != null && goodCRCRes.msgType == MsgType.GoodCrc)
                    {
                        int respIndex;
                        // As in the source input change test, the search here starts from
                        // ActualGlobalIndex + 1, the same index used for the GoodCRC check.
                        PDMessage GetSrcCapMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(
                                                                objCurrentIterationDetail.msgList, PdAlertMsg.ActualGlobalIndex + 1, validateSEq, out respIndex, true, true);

                        // A missing reply, or one sent by the tester, gives NA rather than Fail.
                        if (GetSrcCapMsg != null && !GetSrcCapMsg.IsTesterMsg)
                        {
                            // A Get_Sink_Cap reply goes to the response-time check with the flag
                            // true. Source_Capabilities is checked together with the Alert against
                            // the VIF PPS APDO data. Any other DUT message gets the response-time
                            // check with the flag false.
                            if (GetSrcCapMsg.msgType == MsgType.Get_Sink_Cap)
                            {
                                m_ObjPD2Helper.ValidateSenderResponseTime(TestResult, goodCRCRes, GetSrcCapMsg, objCurrentIterationDetail, true);
                            }
                            else if (GetSrcCapMsg.msgType == MsgType.Source_Capabilities)
                            {
                                m_ObjPD2Helper.ValidateAlertRespAndVIFSnkPPSAPDO(TestResult, PdAlertMsg, GetSrcCapMsg, false);
                            }
                            else
                            {
                                m_ObjPD2Helper.ValidateSenderResponseTime(TestResult, goodCRCRes, GetSrcCapMsg, objCurrentIterationDetail, false);
                            }


                        }
                        else
                        {
                            TestResult.UpdateTestResult(AppFrameWork.TestResult.NA);
                            TestResult.UpdateTestDesc(string.Format("UUT not responded to {0} message", PdAlertMsg.msgType.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        TestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        TestResult.UpdateTestDesc(string.Format("Tester failed to initiate Alert message"), -1, false);
                    }
                }
                else
                {
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    TestResult.UpdateTestDesc(string.Format("Tester failed to initiate Alert message"), -1, false);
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
