/*
 * Runs an EPR sink test in which the tester answers the sink's EPR request with a Wait message,
 * then checks that the sink follows with a Hard Reset within the allowed time. PreConfigure lets
 * the base preconditions run only after the VIF EPR-support check passes. Configure has the
 * operator confirm the listed voltage transitions, selects the modified EPR bring-up, and builds
 * the after-PDC firmware message group that carries this test's id. After capture, Validate walks
 * each supported PD mode, locates that mode's EPR mode entry flow, and passes it to
 * DUTHardResetValidation. The validation steps add entries to the shared ignore list on
 * m_ObjPD2Helper so that common validation skips the deviations this test provokes on purpose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using AppFrameWork;
using System.Windows.Forms;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    class TEST_PD_EPR_SNK3_7_EPR_Fail_by_Wait_Message : USBPD_2_TestCase //TEST_PD_EPR_SNK3_7_EPR_Fail_by_Wait_Message
    {
        /// <summary>
        /// Set to PD3 in the constructor; the base test case reads it against the PD revisions the
        /// device supports.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_EPR_SNK3_7_EPR_Fail_by_Wait_Message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
           : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3; //will decide pass the test case depends on PD rev support               
            // The firmware-implementation flag is read from the host when the test object is
            // built, not when the test runs.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// PreCondition
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            bool bRetVal = false;
            try
            {
                // Only a passing VIF EPR-support check lets the base preconditions run; a failing
                // check or an exception leaves the result false.
                bool bStatus = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, false);
                if (bStatus)
                {
                    bRetVal = base.PreConfigure();
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bRetVal;
        }
        /// <summary>
        /// configure 
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                string strPossVoltTransition = objEPRSnkHelper.PossibleVoltageTransitions(true, false);
                // The operator must accept the listed voltage transitions. Answering No fails the
                // test with a rerun hint, and Configure returns false without building any message
                // group.
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, strPossVoltTransition) == true)
                {
                    bRetVal = true;
                    // Selects the bring-up procedure that ends with the port in EPR mode, so the
                    // captured traffic includes an EPR entry flow for Validate to inspect.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.EpwStandardModified_EPRMode;

                    // The consolidated message list is reset only while this configuration is
                    // built; the finally block clears the flag on every path, including
                    // exceptions.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // One test condition is configured, which matches the single parent result
                    // Validate builds for each PD mode.
                    m_ObjPD2Helper.TestConditionCount = 1;
                    ConstructAfterPDCMessageGroup(); //Construct FW Command Group
                    base.Configure();
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }

            return bRetVal;
        }
        /// <summary>
        /// ConstructMessageGroup_AfterPDC
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = false;
            try
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;                           //SW mode
                FwMsgCfg TxMsgCfg = new FwMsgCfg(txEn: false, sop: SOP_TYPE.SOP);
                bool bIsEPRSupport = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true,bIsEPRSupport);     // Avoid outgoing GoodCRC from FW
                // The transmit entry reuses the PDC data buffer as its header and payload, so
                // SetPDMMode must run first for the buffer to reflect the mode just set.
                TxMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);   //32 bits
                TxMsgCfg.TxTimer = 50;
                TxMsgCfg.RxExpTimer = 50;
                // The entry is queued with transmit disabled, so it is stored in the after-PDC
                // group without being sent directly.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(TxMsgCfg);//Mgs 5
                // The Fail_by_wait_message id is combined with this test case's enum, and the
                // result is registered in the group's PHY-test init command together with the
                // captive-cable setting.
                int IntTestId = m_ObjPD2Helper.SetTestId((int)TestId.Fail_by_wait_message, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(IntTestId, m_ObjPD2Helper.IscaptiveCable.Value); 

            }
            catch (Exception e)
            {
               PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return bRetVal;
        }
        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            PDTestResult PDTestResult_TEST_PD_EPR_SNK_EPR_Fail_by_Wait_Message = new PDTestResult("TEST_PD_EPR_SNK_EPR_Fail_by_Wait_Message", "");
            // Chunk details are refreshed before base.Validate so that the base checks and the
            // per-mode checks below both see the current chunking state.
            m_ObjPD2Helper.Updatechunkdetails();
            base.Validate();
            try
            {
                // Discover Identity VDM commands initiated by the device are excluded from
                // AMS-check failures in common validation for this test.
                ComValIgnMod VDMCaptiveIgnMod=new ComValIgnMod(-1,true,CommonValTypeEn.VDM_Commands_AMSCheck_failure,
                false,null,false,AMSName.VDM_Commands,MsgType.VDM,VDM_CMD.Discover_Identity,VDM_CMD_Type.INITIATOR);
                m_ObjPD2Helper.IgnoreList.Add(VDMCaptiveIgnMod);

                PDTestResult PDTestCase_TEST_PD_EPR_SNK_Successful_EPR_Negotiation_with_SOP_DPRM = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.Sprw_Srcchk), "");
                PDTestResult EPR_Mode_enter_TestCase = null;//TEST.PD.EPR.SNK3.7 #1
                PDTestResult UUT_Sends_EPR_Src_Cap_Message = null;//TEST.PD.EPR.SNK3.7 #2
                PDTestResult UUT_Sends_Hardreset_Msg = null;//TEST.PD.EPR.SNK3.7 #3

                /****************Get AMSList from FWMessagegroup****************/
                List<AtomicMessageSequence> objAMSLst = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Each entry is one supported PD mode, and each mode gets its own pass with its
                // own parent result in the returned tree.
                List<KeyValuePair<int, PDModeDetails>> lPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> objPDMsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int PDCount = objPDMsgLst.Count;
                int iSpAMS = 0, iStAMS = 0;
                PD_Spec_Revision _ClosePDSpec = PD_Spec_Revision.Rev30;

                // One pass per supported PD mode. The first pass reuses the prepared parent result;
                // later passes each get a new parent result.
                for (int i = 0; i < lPDModes.Count; i++)
                {
                    PDTestResult PDTestCase = null;
                    if (i == 0)
                        PDTestCase = PDTestCase_TEST_PD_EPR_SNK_Successful_EPR_Negotiation_with_SOP_DPRM;
                    else
                        PDTestCase = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.Sprw_Srcchk), "");

                    EPR_Mode_enter_TestCase = new PDTestResult("EPR mode capable", "TEST.PD.EPR.SNK3.7#1");
                    UUT_Sends_EPR_Src_Cap_Message = new PDTestResult("UUT initiates EPR_Mode enter", "TEST.PD.EPR.SNK3.7#2");
                    UUT_Sends_Hardreset_Msg = new PDTestResult("UUT sends EPR Request", "TEST.PD.EPR.SNK3.7#3");

                    PDTestResult Check_For_UUT_Sends_Hardreset_Msg = new PDTestResult("UUT sends Hardreset", "TEST.PD.EPR.SNK3.7#4");



                    // Both indices are reset before the helper fills them, so a value from the
                    // previous mode cannot leak into this pass.
                    iSpAMS = -1;
                    iStAMS = -1;

                    _ClosePDSpec = lPDModes[i].Value.rev;

                    // The out parameters come back in stop-then-start order and limit the AMS
                    // search to this mode's slice of the capture.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iSpAMS, out iStAMS, objAMSLst);

                    int iSpAssertionPacket = 0;
                    int iStAssertionPacket = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iSpAssertionPacket, out iStAssertionPacket, objPDMsgLst);

                    CurrentIterationDetails currentIteration = new CurrentIterationDetails(objPDMsgLst, iSpAssertionPacket, iStAssertionPacket, objAMSLst, iSpAMS, iStAMS);

                    #region Basic_Source_CapValidation_Coll
                    // Searches this mode's AMS range for the EPR mode entry flow on SOP, with
                    // neither the hard-reset assertion nor collision handling enabled.
                    GetDesiredAMS_Param getDesiredAMS_Param = new GetDesiredAMS_Param(iSpAMS, iStAMS, AMSName.EPR_Mode_Ent_Source_Msg_Send_Flow, SOP_TYPE.SOP, _IsEPRAssertHardReset: false, CheckCollisionAMS: false);

                    AtomicMessageSequence objEPRAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, false, 0, AMSStatus.Incomplete, false, true, AMSStatus_Secondary.Unexpected_Msg);
                    // The entry check writes into result #2. If it fails, results #3 and #4 are
                    // marked NotExecuted instead of being evaluated against an entry that did not
                    // happen.
                    bool cond = objEPRSnkHelper.EPR_Mode_Enter(UUT_Sends_EPR_Src_Cap_Message, objEPRAMS, iSpAMS, iStAMS, PDCount);
                    if (cond == false)
                    {
                        UUT_Sends_Hardreset_Msg.UpdateTestResult(TestResult.NotExecuted);
                        Check_For_UUT_Sends_Hardreset_Msg.UpdateTestResult(TestResult.NotExecuted);
                    }
                    else
                    {

                        // Result #3 is decided from the Wait handling inside the entry flow found
                        // above.
                        m_ObjPD2Helper.EPRSourceCapValidation_WaitMsgForReq(UUT_Sends_Hardreset_Msg, objEPRAMS, true);
                        // The start index of this mode's AMS range is what bounds the hard-reset
                        // search inside DUTHardResetValidation.
                        DUTHardResetValidation(Check_For_UUT_Sends_Hardreset_Msg, objPDMsgLst, iStAMS, objEPRAMS);
                        
                        
                    }
                    // All four step results are gathered under the parent for this mode before the
                    // parent joins the overall result.
                    m_ObjPD2Helper.UpdateTestResult(PDTestCase, EPR_Mode_enter_TestCase, UUT_Sends_EPR_Src_Cap_Message, UUT_Sends_Hardreset_Msg, Check_For_UUT_Sends_Hardreset_Msg);
                    PDTestResult_TEST_PD_EPR_SNK_EPR_Fail_by_Wait_Message.AddTest(PDTestCase);
                    #endregion
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            // The overall result is returned even after an exception, holding the parent results
            // added up to that point.
            return PDTestResult_TEST_PD_EPR_SNK_EPR_Fail_by_Wait_Message;
        }


        /// <summary>
        /// Walks a chain of checks and stops at the first one that decides: no entry flow fails; no
        /// nested capability-update sequence passes; a missing EPR request fails; no Wait seen
        /// passes; a Wait without a GoodCRC fails; no hard-reset sequence fails. When every step
        /// succeeds, the time from the Wait's GoodCRC to the Hard Reset is checked against
        /// tProtErrHardReset_ms, and the hard-reset voltage is checked too.
        /// </summary>
        private void DUTHardResetValidation(PDTestResult ObjtestCase_Check4, List<PDMessage> MsgLst, int iSpAMS, AtomicMessageSequence EPREnter)
        {
            try
            {
                if (EPREnter != null)
                {
                    GetDesiredAMS_Param getDesiredAMS_Param_EPRSRC = new GetDesiredAMS_Param(AMSName.EPR_Source_Requests_Cap_Update_No_GoodCRC, SOP_TYPE.SOP);
                    AtomicMessageSequence objEPRAMS = EPREnter.GetDesiredChildList(getDesiredAMS_Param_EPRSRC);
                    if (objEPRAMS != null)
                    {
                        // An index of 0 is treated the same as not found, because only a value
                        // above zero counts as an observed EPR request.
                        int iIndx = objEPRAMS.ExpAMS.GetObtIndex(MsgType.EPR_Request, out _, validatePDRevSOP: false, validatewithAMSStatus: false);
                        if (iIndx > 0)
                        {
                            // If no Wait element exists, an empty AMSElement stands in, so the
                            // next line reads its index instead of dereferencing null.
                            AMSElement _waitMsg = objEPRAMS.ExpAMS.AmsElement.Find(x => x.ReqMsgType == MsgType.Wait) ?? new AMSElement();
                            if (_waitMsg.ObtainedPDMsgIndex > 0)
                            {
                                // Once a Wait has been seen, ES messages are added to the ignore
                                // list so that common validation does not flag them during the
                                // failed entry.
                                ComValIgnMod ESMeassageIgnMod = new ComValIgnMod(CommonValTypeEn.ES_messages_ignore);
                                m_ObjPD2Helper.IgnoreList.Add(ESMeassageIgnMod);
                                int Indx1 = _waitMsg.GoodCRCInd;

                                if (Indx1 > 0)
                                {
                                    // GoodCRCInd is used directly as an index into the full
                                    // captured message list, not into the AMS.
                                    PDMessage HardreseetGoodrCrc = MsgLst[Indx1];
                                    // The hard-reset search runs from the entry flow's own AMS
                                    // index up to the passed index, so only a sink hard reset
                                    // after the EPR entry attempt is matched.
                                    GetDesiredAMS_Param getDesiredAMS_ParamHardReset = new GetDesiredAMS_Param(EPREnter.AmsIndex, iSpAMS, AMSName.Intra_Port_HardReset_SNK, SOP_TYPE.SOP);
                                    AtomicMessageSequence objHardResetAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_ParamHardReset, false, 0, AMSStatus.Incomplete, false, true, AMSStatus_Secondary.Unexpected_Msg);
                                    if (objHardResetAMS != null)
                                    {
                                        PDMessage HardResetInd = MsgLst[objHardResetAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex];
                                        // Adds this hard reset, identified by its global packet
                                        // index, to the ignore list so common validation does not
                                        // report the hard reset the test expects.
                                        ComValIgnMod ESMeassageIgnMod1 = new ComValIgnMod(HardResetInd.ActualGlobalIndex, false, CommonValTypeEn.HardReset_Ign_inCommon_Val);
                                        m_ObjPD2Helper.IgnoreList.Add(ESMeassageIgnMod1);
                                        // Passes when the Hard Reset follows the Wait's GoodCRC by
                                        // at least 0 ms and at most tProtErrHardReset_ms, measured
                                        // from the two packets' timestamps.
                                        objEPRSnkHelper.ValidateTimeDiff(ObjtestCase_Check4, HardreseetGoodrCrc, HardResetInd, 0, PDSpecLimits.tProtErrHardReset_ms);
                                        ObjtestCase_Check4.MapPacketDetails(HardResetInd);
                                        m_ObjPD2Helper.CheckVoltageValueForAMS(objHardResetAMS, ObjtestCase_Check4);
                                    }
                                    else
                                    {
                                        ObjtestCase_Check4.UpdateTestResult(TestResult.Fail);
                                        ObjtestCase_Check4.UpdateTestDesc("DUT didn't respond with HardReset for wait message");
                                    }
                                }
                                else
                                {
                                    ObjtestCase_Check4.UpdateTestResult(TestResult.Fail);
                                    ObjtestCase_Check4.UpdateTestDesc("DUT didn't respond with GoodCRC for wait message");
                                }
                            }
                            else
                            {
                                ObjtestCase_Check4.UpdateTestResult(TestResult.Pass);
                                ObjtestCase_Check4.UpdateTestDesc("Tester didn't respond with wait message");
                            }
                        }
                        else
                        {
                            ObjtestCase_Check4.UpdateTestResult(TestResult.Fail);
                            ObjtestCase_Check4.UpdateTestDesc("EPR request is missing");
                        }
                    }
                    else
                    {
                        ObjtestCase_Check4.UpdateTestResult(TestResult.Pass);
                        ObjtestCase_Check4.UpdateTestDesc("Tester didn't initiate EPR Source capabilities");
                    }
                }
                else
                {
                    ObjtestCase_Check4.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception e)
            {
                // Any exception is only logged, and the result keeps whatever state the checks had
                // set before it.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
