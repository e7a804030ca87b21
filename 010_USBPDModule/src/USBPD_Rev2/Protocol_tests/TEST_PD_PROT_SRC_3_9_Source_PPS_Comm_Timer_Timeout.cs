/*
 * Tests that a PD3 source offering a PPS APDO sends a Hard Reset once the tester stops refreshing
 * its PPS Request, and that the gap from the last Request to that Hard Reset falls within the PPS
 * timeout limits. PreConfigure lets the run go ahead only when the device's Source Caps hold a PPS
 * APDO. Configure then either uses the base firmware flow or builds a programmable Request and the
 * after-contract firmware message group. Validate runs the base checks and, on the firmware path,
 * walks every PD mode iteration, records a Request check and a timeout check, and attaches them as
 * child results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_3_9_Source_PPS_Comm_Timer_Timeout : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC_3_9_Source_PPS_Comm_Timer_Timeout(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Fixes the test to PD3 mode. IsFWImple is read once here from the host and selects
            // the firmware branch in both Configure and Validate.
            m_SupportedPDVersion = SupportedPDMode.PDMode_3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        {
            bool bResult = true;
            try
            {
                // On the firmware path only the base configuration runs. The Request and message
                // group below are built only on the other path.
                if (IsFWImple)
                {
                    bResult = true;
                    base.Configure();
                }
                else
                {
                    RequestMessage reqMsg = new RequestMessage(false);
                    // A programmable Request against the APDO index held by the shared
                    // configuration helper. It is stored on that helper before base.Configure
                    // runs.
                    reqMsg.AddProgramRequestDataObj(20, 200, (uint)m_ObjConfHelp.APDOIndex, false, true);

                    m_ObjConfHelp.ReqMsg = reqMsg;

                    TesterFields_Validation objTesterVal = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterVal);
                    // The after-contract message group is filled before base.Configure. That call
                    // runs last, and its result becomes this method's result.
                    ConstructAfterPDCMessageGroup();
                    bResult = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a configuration failure instead of being
                // propagated.
                bResult = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        public override bool PreConfigure()
        {
            bool bResult = false;
            PowerProfile ProgSrcProfile = null;

            try
            {
                // we are looking for PPS APDO
                ProgSrcProfile = m_ObjPD2Helper.srcPowProf_DUT.Find(x => x.supplyType == PowerSupplyType.Programmable && x.PrgPwrSupplyType == ProgrammablePowerSupplyType.PPS);
                // Only a Programmable supply whose programmable type is PPS qualifies, and Find
                // returns the first such profile.
                if (ProgSrcProfile == null)
                {
                    bResult = false;
                    // An empty Source Caps list means the capture failed, so the result is
                    // Incomplete and a re-run is asked for. Caps that simply lack PPS make the
                    // test Skip. Both cases return false.
                    if ((m_ObjPD2Helper.srcPowProf_DUT.Count) <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} failed to capture {1} Source Caps, re-run the test", OriginType.Tester.DeclaredName(), OriginType.Device.DeclaredName()));
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Skip);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} does not support PPS APDO in Source Caps", OriginType.Device.DeclaredName()));
                    }
                }
                else
                {
                    // Only this branch returns true. An exception leaves bResult false.
                    bResult = true;
                    base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Measures the gap from the stop time of the start packet to the start time of the stop
        /// packet and grades it against an inclusive millisecond window, writing the result and
        /// description into tstObj. Packet times are in seconds and are scaled by 1000. For
        /// example, a Request ending at 2.400 s and a Hard Reset starting at 15.900 s give 13500
        /// ms, which passes only if min &lt;= 13500 &lt;= max. A null packet on either side gives
        /// Incomplete.
        /// </summary>
        public bool ValidateHardReset(PDTestResult tstObj, PDMessage msgStPkt, PDMessage msgSpPkt, double dExpTimeMin_ms, double dExpTimeMax_ms, string strDesc)
        {
            bool bResult = false;
            try
            {
                if (msgStPkt != null && msgSpPkt != null)
                {
                    double dTimeDiff = msgSpPkt.dStartTime - msgStPkt.dStopTime;
                    dTimeDiff *= 1000;

                    String strAddDesc = " Obtained time difference is " + dTimeDiff.ToString("#0.###") + "ms, Expected time limit " + dExpTimeMin_ms.ToString("#0.###") + "ms to " + dExpTimeMax_ms.ToString("#0.###") + "ms";
                    // The description always carries the measured gap and both limits, whether the
                    // check passes or fails.
                    tstObj.UpdateTestDesc(strDesc + " " + strAddDesc);
                    if (dTimeDiff >= dExpTimeMin_ms && dTimeDiff <= dExpTimeMax_ms)
                        tstObj.UpdateTestResult(TestResult.Pass);
                    else
                        tstObj.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Incomplete);
                    tstObj.UpdateTestDesc("Tester failed to capture");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bResult;
        }

        public override PDTestResult Validate()
        {
            PDTestResult pdResult = new PDTestResult("PD3 Mode", "");
            try
            {
                // On the firmware path both packet wait limits are set to 300, and PreVal
                // registers the step IDs before base.Validate runs.
                if (IsFWImple)
                {
                    m_ObjConfHelp.MaxPktWaitTimeOut = 300;
                    m_ObjConfHelp.PacketReadWaitTimer_Sec = 300;
                    PreVal();
                }
                base.Validate();


                // If Check_PC_CP_Assertion returns true, pdResult is returned at once and no
                // per-iteration checks are added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(pdResult))
                {
                    return pdResult;
                }

                // Per-iteration checks run only on the firmware path. Otherwise pdResult is
                // returned with no child results from this class.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(pdResult);
                }
                return pdResult;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdResult;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult ObjPD3_Tst)
        {
            try
            {
                // The loop reads this dictionary by key i, for i from 0 to Count-1. Each iteration
                // gets its own child result, named after its test condition.
                Dictionary<int, PDModeDetails> AvailablePDs = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Running Test case for each RDO selected
                for (int i = 0; i < AvailablePDs.Count; i++)
                {
                    // this is child of ObjPD3_Tst
                    PDTestResult rev3Src = new PDTestResult("PD3 Mode", "");
                    rev3Src.TestName = AvailablePDs[i].TestConditionName;

                    #region Variable Defined
                    List<AtomicMessageSequence> Stamsinfo = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    #endregion

                    int StAms_ind = -1, SpAms_ind = -1;
                    // Start and stop indices bound iteration i inside the port A AMS list and the
                    // full message list. They are bundled with those lists so later lookups can be
                    // limited to this iteration.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out StAms_ind, out SpAms_ind, Stamsinfo, false);
                    int Stmsg_ind, Spmsg_ind;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out Stmsg_ind, out Spmsg_ind, TotalmsgList, false);

                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(TotalmsgList, Stmsg_ind, Spmsg_ind, Stamsinfo, StAms_ind, SpAms_ind);

                    ValidateSrcPPSCommTimerTimeoutFwCfg(rev3Src, objCurentIterationDetail, i);
                    ObjPD3_Tst.AddTest(rev3Src);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidateSrcPPSCommTimerTimeoutFwCfg(PDTestResult rev3Src, CurrentIterationDetails objCurentIterationDetail, int i)
        {
            try
            {
                // Check #1 covers the tester's three PPS Requests and check #2 covers the Hard
                // Reset timing. Both are attached to rev3Src only when the revision is REV_30.
                PDTestResult objTestCase1 = new PDTestResult("Request Check", "TEST.PD.PROT.SRC3.9#1");
                PDTestResult objTestCase2 = new PDTestResult("Time out Check", "TEST.PD.PROT.SRC3.9#2");
                //To find the PD Revision
                var iterationValues = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                PD_Spec_Revision rev = PD_Spec_Revision.PD_NULL;
                // The revision comes from the i-th entry in the mode dictionary's enumeration
                // order.
                rev = iterationValues[i].Value.rev;
                ComValIgnMod objcomVal_timoffset = new ComValIgnMod(CommonValTypeEn.TimeOffset);
                m_ObjPD2Helper.IgnoreList.Add(objcomVal_timoffset); // We will get the time offset ok or not message in each iteration if previous one has missed tog bit match. Hence adding this to ignore list
                // Only PD 3.0 iterations are graded. Any other revision marks the iteration
                // Incomplete without sub-results.
                if (rev == PD_Spec_Revision.REV_30)
                {

                    GetDesiredAMS_Param paramAMS = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                       AMSName.TestDataMessage, SOP_TYPE.SOP, false, false, false);
                    int Tessterpacketnum = 2; int firstobtivedmsgindex = 0; int secondobtivedmsgindex = 0;
                    // Looks for the TestDataMessage sequence with a tester packet count of 2. A
                    // null result makes #1 Fail and #2 Skip, and the Hard Reset search is not
                    // done.
                    AtomicMessageSequence objAMSVal = m_ObjPD2Helper.FindAMSForCheckID(rev3Src, Tessterpacketnum, objCurentIterationDetail, out firstobtivedmsgindex, out secondobtivedmsgindex, AMSName.TestDataMessage);
                    if (objAMSVal != null)
                    {
                        ValidateTPPSRequest_As1(objTestCase1, objCurentIterationDetail);

                        paramAMS = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                        AMSName.HardReset, SOP_TYPE.Hard_Reset);
                        // The Hard Reset is searched for as its own AMS within this iteration's
                        // bounds. If none is found, #2 fails with the device named as not
                        // resetting.
                        objAMSVal = m_ObjPD2Helper.GetDesiredAMS(paramAMS);
                        if (objAMSVal != null)
                        {
                            // Find the Hard Reset sent by the DUT and the last Request sent before it
                            int LastObtindex = objAMSVal.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                            // The first element's obtained index points at the Hard Reset in the
                            // message list, and that message is the stop packet for the timing
                            // check.
                            PDMessage stopmsg = objCurentIterationDetail.msgList[LastObtindex];
                            // Ignore the VDM Attention check from the Hard Reset index
                            ComValIgnMod objcomVal1 = new ComValIgnMod(LastObtindex, false, CommonValTypeEn.IgnoreByIndex, false, null, false, AMSName.Attention,
                            MsgType.VDM, VDM_CMD.Attention, VDM_CMD_Type.Initiator);
                            m_ObjPD2Helper.IgnoreList.Add(objcomVal1);

                            PDMessage AETT_RequestMsg = null;
                            // Walks backward from just before the Hard Reset to the nearest
                            // Request. For example, with the Hard Reset at index 10 it tests 9, 8
                            // and so on down to 0, stopping at the first Request, which is the
                            // latest one before the reset.
                            for (int indLoop = LastObtindex; indLoop > 0; indLoop--)
                            {
                                if (objCurentIterationDetail.msgList[indLoop - 1].msgType == MsgType.Request)
                                {
                                    AETT_RequestMsg = objCurentIterationDetail.msgList[indLoop - 1];
                                    break;
                                }
                            }

                            if (AETT_RequestMsg == null)
                            {
                                objTestCase2.UpdateTestDesc("Tester failed to send request message");
                                objTestCase2.UpdateTestResult(TestResult.Incomplete);
                            }
                            // The spec limits are multiplied by 1000 to match the milliseconds
                            // used by ValidateHardReset. When AETT_RequestMsg is null,
                            // ValidateHardReset also sees a null packet, sets Incomplete again and
                            // writes its own description.
                            ValidateHardReset(objTestCase2, AETT_RequestMsg, stopmsg, PDSpecLimits.tPPSTimeoutMin * 1000, PDSpecLimits.tPPSTimeoutMax * 1000, "DUT initiated HardReset message");

                        }
                        else
                        {
                            objTestCase2.UpdateTestDesc("UUT failed to send HardReset");
                            objTestCase2.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        objTestCase1.UpdateTestDesc("Tester cannot send the Request message");
                        objTestCase1.UpdateTestResult(TestResult.Fail);
                        objTestCase2.UpdateTestResult(TestResult.Skip);
                    }

                    rev3Src.AddTest(objTestCase1);
                    rev3Src.AddTest(objTestCase2);
                }
                else
                {
                    rev3Src.UpdateTestDesc("Invalid PD Spec Revision");
                    rev3Src.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        public void PreVal()
        {
            try
            {
                // Registers step IDs 1 and 2 for every PD mode key, matching the check IDs
                // SRC3.9#1 and #2 that each iteration records.
                foreach (var s in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(s.Key, new PDMStepID("1,2"));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bResult = true;
            try
            {
                // Disabling C2 Communication
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Entries are appended to the helper's after-contract group in the order written
                // below.
                FwMsgGrp object_AfterPDC = m_ObjConfHelp.MessageGroup_AfterPDC;

                List<PowerProfile> prgSrcCap = m_ObjPD2Helper.srcPowProf_DUT;

                int PDOIndex = 0;
                bool bsupportedPPS = false;
                // Picks the first Programmable profile with Voltage at least 4.0 and Current at
                // least 1.0 and keeps its Index. If none qualifies, PDOIndex stays 0 and only the
                // trailing VBUS, assertion and restore entries are added.
                for (int i = 0; i < prgSrcCap.Count; i++)
                {
                    if (prgSrcCap[i].supplyType == PowerSupplyType.Programmable)
                    {
                        if (prgSrcCap[i].Voltage >= 4.0 && prgSrcCap[i].Current >= 1.0)
                        {
                            bsupportedPPS = true;
                            PDOIndex = prgSrcCap[i].Index;
                            break;
                        }
                    }
                }

                FwMsgCfg fwCfg_1 = new FwMsgCfg();
                // Each block follows one pattern: a control call fills m_databuffer_PDC, then
                // AddRange copies that buffer's current contents into a new FwMsgCfg. The copy
                // must come right after its own call, because the next call refills the same
                // shared buffer.
                if (bsupportedPPS)
                {
                    // Configuring Request response for Tester
                    fwCfg_1 = new FwMsgCfg();
                    m_ObjConfHelp.m_objPDCtrl.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.Continue);
                    fwCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwCfg_1.TxTimer = 300;
                    fwCfg_1.RxExpTimer = 300;
                    object_AfterPDC.msgList.Add(fwCfg_1);

                    // Don't Respond Get_PPS_Status_Message
                    fwCfg_1 = new FwMsgCfg();
                    m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.Get_PPS_Status, VDM_CMD.Attention);
                    fwCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    object_AfterPDC.msgList.Add(fwCfg_1);

                    // Send the PPS request message 3 times
                    fwCfg_1 = new FwMsgCfg();
                    // Three identical PPS Requests for PDOIndex, with arguments 4 and 1 and both
                    // timers at 9000. Validation expects exactly three started TestDataMessage
                    // sequences and measures the Hard Reset gap from the latest Request.
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.C2_Policy_Set_DPM_Settings_Request_PPS, (uint)PDOIndex, 4, 1, false, false);
                    fwCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwCfg_1.TxTimer = 9000;
                    fwCfg_1.RxExpTimer = 9000;
                    object_AfterPDC.msgList.Add(fwCfg_1);

                    fwCfg_1 = new FwMsgCfg();
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.C2_Policy_Set_DPM_Settings_Request_PPS, (uint)PDOIndex, 4, 1, false, false);
                    fwCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwCfg_1.TxTimer = 9000;
                    fwCfg_1.RxExpTimer = 9000;
                    object_AfterPDC.msgList.Add(fwCfg_1);

                    fwCfg_1 = new FwMsgCfg();
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.C2_Policy_Set_DPM_Settings_Request_PPS, (uint)PDOIndex, 4, 1, false, false);
                    fwCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwCfg_1.TxTimer = 9000;
                    fwCfg_1.RxExpTimer = 9000;
                    object_AfterPDC.msgList.Add(fwCfg_1);

                }

                FwMsgCfg fwCfg = new FwMsgCfg();
                // Default f/w message deep back
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.C2_Policy_Set_DPM_Settings_VBUS_Toggle_Tester, 1, 0.1, 0.1, false);
                fwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwCfg.TxTimer = 500;
                fwCfg.RxExpTimer = 500;
                object_AfterPDC.msgList.Add(fwCfg);

                fwCfg = new FwMsgCfg();
                // Default f/w message deep back Assertion message
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(custompacketnumber: 1, currentiteration: 1);
                fwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwCfg.TxTimer = 15000;
                fwCfg.RxExpTimer = 15000;
                object_AfterPDC.msgList.Add(fwCfg);

                fwCfg_1 = new FwMsgCfg();
                // Restoring the above message back
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.Get_PPS_Status, VDM_CMD.Attention);
                fwCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                object_AfterPDC.msgList.Add(fwCfg_1);

                // Restoring the Request response to default
                fwCfg = new FwMsgCfg();
                // Request handling returns from Continue to Default, closing the override set at
                // the start of the group.
                m_ObjConfHelp.m_objPDCtrl.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.Default);
                fwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwCfg.TxTimer = 500;
                fwCfg.RxExpTimer = 500;
                object_AfterPDC.msgList.Add(fwCfg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Always returns true. An exception is logged, not reported through the return value.
            return bResult;
        }

        private void ValidateTPPSRequest_As1(PDTestResult objTestCase1, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                int iRequestVVal = 3;
                // Exactly three started TestDataMessage sequences are required, one per configured
                // PPS Request. Any other count fails #1 without looking at their contents.
                List<AtomicMessageSequence> ListofAMS = objCurrentIterationDetail.amsList.FindAll(x => x.m_AMSName == AMSName.TestDataMessage && x.BIsAMSstarted == true);
                if (ListofAMS != null && ListofAMS.Count == iRequestVVal)
                {
                    for (int iRequestCount = 0; iRequestCount < ListofAMS.Count; iRequestCount++)
                    {
                        //Check for Request message in each iterations
                        // To get the obtain index
                        int ind = -1;
                        // GetObtIndex gives the message-list index of the Request in each
                        // sequence. A negative index means none was captured, and that case falls
                        // to the failure branch.
                        int ExpAMSMsgIndex = ListofAMS[iRequestCount].ExpAMS.GetObtIndex(MsgType.Request, out ind);
                        PDMessage rqstmsg = ExpAMSMsgIndex >= 0 ? objCurrentIterationDetail.msgList[ExpAMSMsgIndex] : null;
                        // A captured message must be a Request sent by the tester before its
                        // voltage is checked. Each of the three writes into the same objTestCase1.
                        if (rqstmsg != null && rqstmsg.msgType == MsgType.Request && rqstmsg.IsTesterMsg)
                        {
                            m_ObjPD2Helper.ValidateRequestMsgVoltage(objTestCase1, rqstmsg, objCurrentIterationDetail);
                        }
                        else
                        {
                            objTestCase1.UpdateTestResult(TestResult.Fail);
                            objTestCase1.UpdateTestDesc(string.Format("{0} failed to sent the {1} message.", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                        }
                    }
                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.Fail);
                    objTestCase1.UpdateTestDesc(string.Format("{0} failed to sent the {1} message for 3 times.", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
