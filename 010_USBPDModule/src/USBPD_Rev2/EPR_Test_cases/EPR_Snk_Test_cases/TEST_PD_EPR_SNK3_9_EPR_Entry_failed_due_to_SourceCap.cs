/*
 * Runs an EPR sink test in which EPR mode entry fails because of the source capabilities, then
 * checks that the sink responds with a Hard Reset. Configuration follows the same path as the
 * other sink tests: a VIF EPR-support gate, operator confirmation of the voltage transitions, the
 * modified EPR bring-up, and an after-PDC message group with this test's id. For each supported PD
 * mode, Validate checks the steps in order: the EPR mode request (#1), the entry flow (#2), and
 * then the source capability and hard-reset checks (#3 and #4). Once a step fails, every later
 * step for that mode is marked NotExecuted, and all four results go under that mode's parent
 * result.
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
    class TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap : USBPD_2_TestCase  //TEST.PD.EPR.SNK3.9_SNK_EPREntryFailedDueToSrcCap
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
           : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3; //will decide pass the test case depends on PD rev support               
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
                // Only a passing VIF EPR-support check lets the base preconditions run; otherwise
                // the method returns false.
                bool bStatus = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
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
                // Answering No fails the test and tells the operator to rerun it and click Yes; no
                // message group is built on that path.
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, strPossVoltTransition) == true)
                {
                    bRetVal = true;
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.EpwStandardModified_EPRMode;

                    // The flag is set only for the duration of configuration, and the finally
                    // block clears it even if building the group throws.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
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
                // SetPDMMode must run before the buffer copy on the next lines, because the
                // transmit entry takes its header and payload from the PDC data buffer that the
                // mode change prepares.
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, bIsEPRSupport);     // Avoid outgoing GoodCRC from FW
                TxMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);   //32 bits
                TxMsgCfg.TxTimer = 50;
                TxMsgCfg.RxExpTimer = 50;
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(TxMsgCfg);//Mgs 5
                // The snk_EPR_EntryFailed_SrcCap id is mapped for this test case and registered,
                // together with the captive-cable setting, in the PHY-test init command of the
                // group.
                int IntTestId = m_ObjPD2Helper.SetTestId((int)TestId.snk_EPR_EntryFailed_SrcCap, ObjTestCaseDetails.TestCaseEnum);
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
            PDTestResult PDTestResult_TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap = new PDTestResult("TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap", "");
            m_ObjPD2Helper.Updatechunkdetails();
            base.Validate();
            try
            {
                // Device-initiated Discover Identity VDM commands are excluded from AMS-check
                // failures in common validation.
                ComValIgnMod VDMCaptiveIgnMod = new ComValIgnMod(-1, true, CommonValTypeEn.VDM_Commands_AMSCheck_failure,
                false, null, false, AMSName.VDM_Commands, MsgType.VDM, VDM_CMD.Discover_Identity, VDM_CMD_Type.INITIATOR);
                m_ObjPD2Helper.IgnoreList.Add(VDMCaptiveIgnMod);
               
                PDTestResult PDTestCase_TEST_PD_EPR_SNK_TS5_successful_EPR_Entry_with_without_DPRM = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.Sprw_Srcchk), "");
                PDTestResult EPR_Mode_enter_TestCase = null;//TEST.PD.EPR.SNK3.9 #1
                PDTestResult UUT_Sends_EPR_Log = null;//TEST.PD.EPR.SNK3.9 #2
                PDTestResult UUT_EPR_Source_Cap_Message = null;//TEST.PD.EPR.SNK3.9 #3
                PDTestResult UUT_Sends_Hardreset_Msg = null;//TEST.PD.EPR.SNK3.9 #4

                /****************Get AMSList from FWMessagegroup****************/
                List<AtomicMessageSequence> objAMSLst = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // One loop pass per supported PD mode; the first pass fills the parent result
                // prepared above, and each later pass creates a new one.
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
                        PDTestCase = PDTestCase_TEST_PD_EPR_SNK_TS5_successful_EPR_Entry_with_without_DPRM;
                    else
                        PDTestCase = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.Sprw_Srcchk), "");

                    EPR_Mode_enter_TestCase = new PDTestResult("EPR mode capable", "TEST.PD.EPR.SNK3.9#1");
                    UUT_Sends_EPR_Log = new PDTestResult("UUT initiates EPR_Mode enter", "TEST.PD.EPR.SNK3.9#2");
                    UUT_EPR_Source_Cap_Message = new PDTestResult("Sourcecheck", "TEST.PD.EPR.SNK3.9#3");
                    UUT_Sends_Hardreset_Msg = new PDTestResult("UUT sends Hardreset", "TEST.PD.EPR.SNK3.9#4");


                    // Both indices are reset before being filled so that a previous mode's range
                    // is never reused.
                    iSpAMS = -1;
                    iStAMS = -1;

                    _ClosePDSpec = lPDModes[i].Value.rev;

                    // Gives the AMS range for mode i; both the entry flow search and the source
                    // capability check below stay inside it.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iSpAMS, out iStAMS, objAMSLst);

                    #region EPR_Mode_Request
                    int iSpAssertionPacket = 0;
                    int iStAssertionPacket = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iSpAssertionPacket, out iStAssertionPacket, objPDMsgLst);

                    // Bundles this mode's packet range and AMS range for the mode-request check,
                    // which works from these slices rather than the whole capture.
                    CurrentIterationDetails currentIteration = new CurrentIterationDetails(objPDMsgLst, iSpAssertionPacket, iStAssertionPacket, objAMSLst, iSpAMS, iStAMS);

                   // Result #1 decides whether the rest runs: a failed EPR mode request marks #2,
                   // #3 and #4 NotExecuted.
                   bool cond = objEPRSnkHelper.EPR_Mode_Request(EPR_Mode_enter_TestCase, currentIteration, false);
                    if (cond == false)
                    {
                        UUT_Sends_EPR_Log.UpdateTestResult(TestResult.NotExecuted);
                        UUT_EPR_Source_Cap_Message.UpdateTestResult(TestResult.NotExecuted);
                        UUT_Sends_Hardreset_Msg.UpdateTestResult(TestResult.NotExecuted);
                    }
                    else
                    {

                        // Searches this mode's AMS range for the EPR entry flow on SOP, without
                        // the hard-reset assertion or collision handling.
                        GetDesiredAMS_Param getDesiredAMS_Param = new GetDesiredAMS_Param(iSpAMS, iStAMS, AMSName.EPR_Mode_Ent_Source_Msg_Send_Flow, SOP_TYPE.SOP, _IsEPRAssertHardReset: false, CheckCollisionAMS: false);

                        AtomicMessageSequence objEPRAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS_Param, false, 0, AMSStatus.Incomplete, false, true, AMSStatus_Secondary.Unexpected_Msg);
                        // Writes result #2, and its return value decides whether the source
                        // capability and hard-reset checks run.
                        bool bRetVal = objEPRSnkHelper.EPR_Mode_Enter(UUT_Sends_EPR_Log, objEPRAMS, iSpAMS, iStAMS, PDCount);
                        if (bRetVal == true)
                        {
                            // Results #3 and #4 are both filled by this one helper call, which
                            // works on the same AMS range and entry flow.
                            objEPRSnkHelper.SourceCap_HardReset_Validation(iSpAMS, iStAMS, UUT_EPR_Source_Cap_Message, UUT_Sends_Hardreset_Msg, objEPRAMS, true, false);
                            
                        }
                        else
                        {
                            UUT_EPR_Source_Cap_Message.UpdateTestResult(TestResult.NotExecuted);
                            UUT_Sends_Hardreset_Msg.UpdateTestResult(TestResult.NotExecuted);
                        }
                       

                    }

                    #endregion

                    // Every step result is attached to this mode's parent, whether it was
                    // evaluated or marked NotExecuted.
                    PDTestCase.AddTest(EPR_Mode_enter_TestCase);
                    PDTestCase.AddTest(UUT_Sends_EPR_Log);
                    PDTestCase.AddTest(UUT_EPR_Source_Cap_Message);
                    PDTestCase.AddTest(UUT_Sends_Hardreset_Msg);



                    PDTestResult_TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap.AddTest(PDTestCase);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            // Returned even if an exception stopped the loop, holding the parent results of the
            // modes finished before it.
            return PDTestResult_TEST_PD_EPR_SNK3_9_EPR_Entry_failed_due_to_SourceCap;
        }

    }
}
