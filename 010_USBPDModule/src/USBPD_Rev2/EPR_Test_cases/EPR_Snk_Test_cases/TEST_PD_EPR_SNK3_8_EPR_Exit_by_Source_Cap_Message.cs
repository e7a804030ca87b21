/*
 * Checks a sink-role EPR run that enters EPR mode, exchanges keep-alives, and ends with a new
 * EPR_Source_Capabilities followed by a Hard Reset from the UUT. Setup matches the EPR sink flow:
 * a VIF gate, a user prompt, and an after-PDC group carrying the PD-mode command and test id 30.
 * Validate first tells common validation to ignore incomplete UUT-initiated Full_EPRMode
 * sequences. For each supported PD mode it then checks the capability bit and verifies entry
 * through the shared sink helper. It then checks the UUT's KeepAlive timing and hands the hard
 * reset check to HardResetAfterSourceCap. A failed capability or entry check cancels every later
 * result.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// Once an EPR_Source_Cap message is seen, the normal PD3.1 hard reset reintialisation is followed
    /// Test steps:
    /// 1. If EPR Capable - Make UUT emit EPR_Mode (Enter), EPR_Mode (Enter Succeeded). UUT behaves as SNK
    /// 2. Give UUT a new EPR_Source_Cap and cause its power to be removed
    /// 3. Check that a power reset follows
    /// </summary> 
    class TEST_PD_EPR_SNK3_8_EPR_Exit_by_Source_Cap_Message : USBPD_2_TestCase
    {
        /// <summary>
        /// Supported PD version for the test case
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_EPR_SNK3_8_EPR_Exit_by_Source_Cap_Message(global::TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.EPR;
            // Copied once at construction from the host's current firmware-implementation flag.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// This functions used to do the preconfiguration
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Stays false unless the VIF EPR check passes and base.PreConfigure returns true.
            bool bRet = false;
            try
            {
                bool epr = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, false);
                if (epr)
                {
                    bRet = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }
        /// <summary>
        /// This function is used to do the configuration part for the test case
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRet = false;
            try
            {
                string strMsg = objEPRSnkHelper.PossibleVoltageTransitions();
                // Declining the prompt fails the test case with a rerun hint and returns false
                // without configuring.
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, strMsg))
                {
                    this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.EPR;
                    // Kept true only during group construction and base.Configure; the finally
                    // block clears it on every path.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    m_ObjPD2Helper.TestConditionCount = 1;
                    // Built before base.Configure so the group is already filled when the base
                    // runs.
                    bool bGroupBuilt = ConstructAfterPDCMessageGroup();
                    // Success needs both steps; base.Configure is still called when the group
                    // build failed.
                    bRet = base.Configure() && bGroupBuilt;
                }
                else
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    //Update the Test Case in Grid & Report
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return bRet;
        }
        /// <summary>
        /// Here should we construct the after pdm test case seq
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRet = false;
            try
            {
                // Tester communication is turned off before the PD-mode command payload is
                // assembled.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                FwMsgCfg objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//First FW Command comes only when Configure() is got called

                bool bEnableEPRTestFlag = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                // Must run before the AddRange below, since m_databuffer_PDC is copied as it
                // stands after this call.
                this.m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, bEnableEPRTestFlag);
                objFwMsgCfg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgCfg.TxTimer = 50;
                objFwMsgCfg.RxExpTimer = 50;
                this.m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(objFwMsgCfg);

                // The fixed id 30 is combined with the test case enum by SetTestId before it is
                // queued with the captive-cable flag.
                int testId = m_ObjPD2Helper.SetTestId(30, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testId, m_ObjPD2Helper.IscaptiveCable.Value, true);
                // Reached only if every step above completed without an exception.
                bRet = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns true only when the group was built; Configure uses the result.
            return bRet;
        }

        /// <summary>
        /// check for "message received" event and compare the received data from UUT
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // The top-level result takes the declaring class name through reflection.
            TestCaseHelper.PDTestResult objCalling = new TestCaseHelper.PDTestResult(MethodBase.GetCurrentMethod().DeclaringType.Name, "");
            // These two calls sit outside the try, so an exception from them is not logged here
            // and reaches the caller.
            m_ObjPD2Helper.Updatechunkdetails(false);
            base.Validate();
            try
            {
                // Sometimes, we get soft reset during multiple entry mode - PD-68-494
                ComValIgnMod objSoftReset = new ComValIgnMod(-1, true, CommonValTypeEn.Both, false, null, false, AMSName.MuliAMS_MultimodeTest, MsgType.PD, VDM_CMD.ALL_PDMPkts, VDM_CMD_Type.ALL_PDMPkts);
                // The -1 index with the multimode AMS name makes this ignore entry apply across
                // the capture rather than to one message.
                m_ObjPD2Helper.IgnoreList.Add(objSoftReset);

                TestCaseHelper.PDTestResult objtestCase_Check1 = new TestCaseHelper.PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.PPS), "");//UUT features
                TestCaseHelper.PDTestResult objtestCase_Check2 = null;//Bit set for UUT in PPS
                TestCaseHelper.PDTestResult objtestCase_Check3 = null;//Enter EPR Mode
                TestCaseHelper.PDTestResult objtestCase_Check4 = null;// Keep alive messages
                TestCaseHelper.PDTestResult objtestCase_Check5 = null;// Hard reset

                //Read all the messages
                List<AtomicMessageSequence> AmsSeqStates = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> PDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> NewAssertedMsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Every incomplete Full_EPRMode sequence started by the UUT is added to IgnoreList
                // by its AmsIndex, so common validation does not report it.
                for (int i = 0; i < AmsSeqStates.Count; i++)
                {
                    if (AmsSeqStates[i].m_AMSName == AMSName.Full_EPRMode
                        && AmsSeqStates[i].BIsTesterInit == false
                        && AmsSeqStates[i].AMSCompletionStatus != AMSStatus.complete)
                    {
                        ComValIgnMod objAMSname = new ComValIgnMod(AmsSeqStates[i].AmsIndex, true, CommonValTypeEn.AMSName, false, null, false, AMSName.MultiAMS_ucs_Validation, MsgType.PD, VDM_CMD.ALL_PDMPkts, VDM_CMD_Type.ALL_PDMPkts);
                        m_ObjPD2Helper.IgnoreList.Add(objAMSname);
                    }
                }

                // Captured once as the upper bound the entry helper uses for valid message
                // indices.
                int TotalMsgLstCt = NewAssertedMsgLst.Count;
                int iStAMS = 0; int iSpAMS = 0; PD_Spec_Revision SpecRev = PD_Spec_Revision.REV_3_0;
                for (int i = 0; i < PDModes.Count; i++)
                {
                    // New sub-results for each mode; only the first mode's set is attached below.
                    objtestCase_Check2 = new TestCaseHelper.PDTestResult("EPR mode capable", "TEST.PD.EPR.SNK3.8#1"); //BitSet
                    objtestCase_Check3 = new TestCaseHelper.PDTestResult("UUT initiates EPR_Mode enter", "TEST.PD.EPR.SNK3.8#2");
                    objtestCase_Check4 = new TestCaseHelper.PDTestResult("Keep Alive message check", "TEST.PD.EPR.SNK3.8#3");
                    objtestCase_Check5 = new TestCaseHelper.PDTestResult("UUT sends Hardreset", "TEST.PD.EPR.SNK3.8#4");

                    iStAMS = -1; iSpAMS = -1; SpecRev = PDModes[i].Value.rev;
                    // Both window indices start at -1 and are filled for mode i from the AMS list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, AmsSeqStates);
                    int iAssertStInd_Pkt = 0, iAssertSpInd_Pkt = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iAssertStInd_Pkt, out iAssertSpInd_Pkt, NewAssertedMsgLst);
                    CurrentIterationDetails objIteratData = new CurrentIterationDetails(NewAssertedMsgLst, iAssertStInd_Pkt, iAssertSpInd_Pkt, AmsSeqStates, iStAMS, iSpAMS);
                    // BitSet 
                    bool bEPRCap = objEPRSnkHelper.EPR_Mode_Request(objtestCase_Check2, objIteratData);
                    // Without the capability bit, all three later checks are cancelled.
                    if (!bEPRCap)
                    {
                        objtestCase_Check3.UpdateTestResult(TestResult.Cancelled);
                        objtestCase_Check4.UpdateTestResult(TestResult.Cancelled);
                        objtestCase_Check5.UpdateTestResult(TestResult.Cancelled);
                    }
                    if (bEPRCap) // EPR_Mode (Entry) -> EPR_Mode (Ack)
                    {
                        // The EPR_Mode AMS is looked up here and passed to the helper, which
                        // decides whether entry succeeded.
                        GetDesiredAMS_Param objAMSParams_EPRMode = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Devonly_EPR_Mode, SOP_TYPE.SOP, false, false, false);
                        AtomicMessageSequence objAMS_EPRMode = m_ObjPD2Helper.GetDesiredAMS(objAMSParams_EPRMode);
                        // EPR Mode Enter
                        bool bEPRModeEntered = objEPRSnkHelper.EPR_Mode_Enter(objtestCase_Check3, objAMS_EPRMode, iStAMS, iSpAMS, TotalMsgLstCt);
                        // CheckEPRSourceCap - Keep Alive.
                        if (bEPRModeEntered)
                        {
                            // Validates the EPR source-capabilities sequence under the EPR_Mode
                            // AMS; the returned AMS is kept as a fallback reference for the
                            // keep-alive step.
                            AtomicMessageSequence objAMS_EPR_SourceCap_Keepalive = m_ObjPD2Helper.EPRSourceCapValidation(objtestCase_Check4, objAMS_EPRMode, true);
                            // To differentiate the Tester initiated AMS from Complete AMS list as Child AMS
                            GetDesiredAMS_Param objAMSParams = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.MultiAMS_KeepAlive, SOP_TYPE.SOP, false, false, false);
                            // Searched in the full AMS list within the mode window, separate from
                            // the EPR_Mode children.
                            AtomicMessageSequence objAMS_KeepAlive = m_ObjPD2Helper.GetDesiredAMS(objAMSParams);
                            if (objAMS_KeepAlive != null)
                            {
                                int expAMS_KeepAlive = objAMS_KeepAlive.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                // A negative index means the sequence was matched without a
                                // captured message, which fails the keep-alive check.
                                if (expAMS_KeepAlive < 0)
                                {
                                    objtestCase_Check4.UpdateTestResult(TestResult.Failed);
                                    objtestCase_Check4.UpdateTestDesc(string.Format("Couldn't capture DUT's {0} - Keep Alive sequence", AMSName.MultiAMS_KeepAlive.DeclaredName()));
                                }
                                else
                                {
                                    PDMessage pdMessage_KeepAlive = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAMS_KeepAlive];
                                    // Only a message whose secondary type is KeepAlive is timed;
                                    // anything else marks the check NotDone.
                                    if (pdMessage_KeepAlive != null && pdMessage_KeepAlive.msgTypeSec == MsgTypeSec.KeepAlive)
                                    {
                                        // Takes the AMS just before the keep-alive one and keeps
                                        // it only if it starts later than the sequence returned by
                                        // EPRSourceCapValidation; otherwise that returned sequence
                                        // is used.
                                        AtomicMessageSequence objAMS_EPRSourceCap = m_ObjConfHelp.StrmServ.GetAMSList_PortA[objAMS_KeepAlive.AmsIndex - 1];
                                        objAMS_EPRSourceCap = objAMS_EPRSourceCap != null && objAMS_EPRSourceCap.GlobalStIndex > objAMS_EPR_SourceCap_Keepalive.GlobalStIndex ? objAMS_EPRSourceCap : objAMS_EPR_SourceCap_Keepalive;
                                        // Timing is checked against the full captured list,
                                        // starting from the keep-alive message.
                                        m_ObjPD2Helper.TimeDiffCheck_EPR_KeepAlive(objtestCase_Check4, pdMessage_KeepAlive, NewAssertedMsgLst);
                                    }
                                    else
                                    {
                                        objtestCase_Check4.UpdateTestResult(TestResult.NotDone);
                                        objtestCase_Check4.UpdateTestDesc("UUT not initiated Keep Alive sequence");
                                    }
                                }
                            }
                            else
                            {
                                // No keep-alive AMS in the window is reported as NotDone, not
                                // Failed.
                                objtestCase_Check4.UpdateTestResult(TestResult.NotDone);
                                objtestCase_Check4.UpdateTestDesc("UUT not initiated Keep Alive sequence");
                            }
                            // HardReset exit
                            objEPRSnkHelper.HardResetAfterSourceCap(iSpAMS, objtestCase_Check5, iAssertStInd_Pkt, iAssertSpInd_Pkt);
                        }
                        else
                        {
                            // A failed entry leaves nothing to measure, so both later checks are
                            // cancelled.
                            objtestCase_Check4.UpdateTestResult(TestResult.Cancelled);
                            objtestCase_Check5.UpdateTestResult(TestResult.Cancelled);
                        }
                    }
                    // Only the first mode's sub-results are attached, and the parent is added to
                    // objCalling here; with no supported modes, objCalling is returned with no
                    // children.
                    if (i < 1)
                    {
                        objtestCase_Check1.AddTest(objtestCase_Check2);
                        objtestCase_Check1.AddTest(objtestCase_Check3);
                        objtestCase_Check1.AddTest(objtestCase_Check4);
                        objtestCase_Check1.AddTest(objtestCase_Check5);
                        //Add All sub tests to the top test item of the test
                        objCalling.AddTest(objtestCase_Check1);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // After a caught exception, objCalling still holds any results attached before the
            // failure.
            return objCalling;
        }
    }

}
