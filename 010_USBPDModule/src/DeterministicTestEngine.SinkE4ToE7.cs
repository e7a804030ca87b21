/*
 * Runs four USB PD sink checks, E4 to E7, against the device under test, and each follows the same
 * path: simulate a PD contract through objTstrComm, record how many CC-line messages exist as a
 * baseline, optionally load a tester message group, then search the captured list for an expected
 * exchange and record Pass, Fail or Warning on testObj.TestResultObject. E4 checks fields of the
 * DUT's Request against the tester's Source Cap list. E5 looks at what follows the tester's
 * Accept, and E6 uses Config_SNK3_E6 to stop the tester sending Accept so that a DUT Hard Reset is
 * timed. E7 uses Config_SNK3_E7 to delay the tester's PS_RDY and then expects the DUT to
 * acknowledge it. Both Config methods hold objTester.IsTesterCommEn false while building and set
 * it true before transmitting, and every test calls Stop_Service after its try/catch and returns
 * false.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Records Fail for a zero or out-of-range object position, for a requested current above
        /// the selected PDO's maximum current, and for Capability Mismatch rule breaks. No branch
        /// here sets Pass, so a run with no violation leaves TestResultObject's result as it was
        /// before this method.
        /// </summary>
        public bool TD_PD_SNK_E4_Request_Fields_Checks(TestCaseDetails testObj)
        {
            // Nothing below sets this to true, so every path, including the catch, returns false.
            bool bDefaultPortConfig = false;
            string testdesc = testObj.TestResultObject.TestName;
            try
            {
                // Empty ADC channel list passed to both SimulatePDContract calls; nothing is added
                // to it here.
                List<AppFrameWork.LSADC_Channel> ADC = new List<AppFrameWork.LSADC_Channel>();
                //simulate PDC
                int initialDelay = 2;
                // List reference taken before the contract is simulated; the slice and both
                // lookups below start at TotalMsgsBeforeTest, so GetRange needs at least that many
                // entries in it by then.
                List<PDMessage> TotalMsgs_LastCount = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // This call and the one that closes the contract differ only in the true/false
                // argument before iEstTestTimeSecs.
                ReturnStatus objReturn = objTstrComm.SimulatePDContract(ControllerConfigEnum.CFG_ID__CONN_T_TO_D, m_RpValue, null, new Configure_PDC(MsgType.NONE), testdesc, false, ADC,
                    true, iEstTestTimeSecs: initialDelay);
                if (objReturn.Status)
                {
                    // Baseline index: messages at or after this position belong to this test, not
                    // to earlier traffic.
                    int TotalMsgsBeforeTest = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    //after connection is successful, close the contract
                    objTstrComm.SimulatePDContract(ControllerConfigEnum.CFG_ID__CONN_T_TO_D, m_RpValue, null, new Configure_PDC(MsgType.NONE), testdesc, false, ADC,
                       false, iEstTestTimeSecs: initialDelay);
                    // Called after the close with the baseline plus 10 and a variation count of 1;
                    // the slice below is taken only once this returns.
                    objTstrComm.VerifyChangeInMsgCount(TxType.TX_BY_DUT, TotalMsgsBeforeTest + 10, variationcount: 1);

                    //Redefine msg start point
                    int count = objTstrComm.m_StrmSrv.GetCCLineMsg.Count - TotalMsgsBeforeTest;
                    // Slices the messages added since the baseline: with 40 messages before and 55
                    // now, count is 15 and the range covers indexes 40 to 54.
                    List<PDMessage> LMsg = TotalMsgs_LastCount.GetRange(TotalMsgsBeforeTest, count);

                    //check Source Cap followed by Request
                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.SOURCE_CAP, true);
                    ValidateMsgSeq objValMsgSeqGoodCRC = new ValidateMsgSeq(MsgType.REQUEST, false);

                    // Field checks run only when the helper accepts the Source Cap then Request
                    // sequence in the slice; there is no else branch, so a rejected sequence
                    // records nothing more here.
                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, LMsg, objValMsgSeq, objValMsgSeqGoodCRC, false, false, false, false))
                    {
                        // Looked up with the Request key and the Source Cap key as companion, from
                        // the baseline on; its PdoList is read below for Request fields such as
                        // object position, currents and flags.
                        PDMessage objSrcCapPdMsg = objHelperclass.Get_PDMessage(TotalMsgs_LastCount, objValMsgSeqGoodCRC, SOP_TYPE.SOP, objValMsgSeq, TotalMsgsBeforeTest);
                        // Looked up with the Source Cap key alone; its PdoList is indexed below by
                        // the Request's object position, so it supplies the advertised PDOs.
                        PDMessage objGoodCrc = objHelperclass.Get_PDMessage(TotalMsgs_LastCount, objValMsgSeq, SOP_TYPE.SOP, null, TotalMsgsBeforeTest);

                        if (objSrcCapPdMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objSrcCapPdMsg, testObj.TestResultObject);
                            // Header check is given the payload object count from PdoList.Count
                            // together with the Source role and Port1.
                            objHelperclass.Validate_MsgHeader_Rev2_Deterministic(testObj.TestResultObject, objSrcCapPdMsg, objSrcCapPdMsg.PdoList.Count, 0, Port_Power_Role.Source, PD_PORT_Type.Port1, true, false);
                        }
                        else
                        {
                            // With no Request-key message, a missing Source Cap as well points at
                            // the tester and gives Warning; a Source Cap with no Request gives
                            // Fail.
                            if (objGoodCrc == null)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate source cap message, please re-run the test case");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate request message");
                            }
                        }

                        //Check DUT Request response
                        PDOElement objPdoElement = null;

                        // Object position as the Request carries it, counted from 1; zero is
                        // caught here and again by the else branch of the next block, so both
                        // descriptions are appended for the same fault.
                        UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.ObjPositionDUTreq, out objPdoElement);

                        if (objPdoElement.ParamValue == 0)
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Dut's Object position is invalid");
                        }
                        //validate operating current element
                        PDOElement objPdoElement2 = null;
                        // Operating current from the Request, compared with the selected PDO's
                        // maximum current below and read again later for the mismatch rules.
                        UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.RequestCurrentDUT, out objPdoElement2);

                        int PDO_index = 0;
                        PDOElement objPdoElement_MinCurr = null;
                        PDOElement objPdoElement_SelectedPdo_Curr = null;

                        if (objPdoElement.ParamValue != 0)
                        {
                            // Position counts from 1: with 4 advertised PDOs, position 4 maps to
                            // index 3 and position 5 is a mismatch. On a mismatch PDO_index stays
                            // 0, so the current comparison still runs against the first PDO after
                            // Fail is recorded.
                            if (objGoodCrc.PdoList.Count < objPdoElement.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Mismatch in object position and obtained PDO's");

                            }
                            else
                                PDO_index = (int)objPdoElement.ParamValue - 1;

                            objPdoElement_SelectedPdo_Curr = objGoodCrc.PdoList[PDO_index].GetPDOElement(PDOEnum.MaximumOperatingCurrentDUT);

                            // Only strictly greater fails: a request of 300 against an advertised
                            // maximum of 300 passes, while 301 fails.
                            if (objPdoElement2.ParamValue > objPdoElement_SelectedPdo_Curr.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT requested higher current than tester advertise PDO's");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Object position should not be 0");
                        }

                        //check capability mismatch bit
                        PDOElement objPdoElement_DisCapFlag = null;
                        // Capability Mismatch flag from the Request; its value picks which of the
                        // two rule sets below applies.
                        UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.CapabilityMismatchFlag, out objPdoElement_DisCapFlag);

                        UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.RequestCurrentDUT, out objPdoElement2);
                        // Reassigns objPdoElement_SelectedPdo_Curr, so from here on it holds the
                        // Request's own maximum operating current rather than the advertised PDO
                        // value compared above.
                        UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.MaximumOperatingCurrentDUT, out objPdoElement_SelectedPdo_Curr); //maximum operating
                        // Minimum operating current, used only in the branch where the mismatch
                        // flag is set.
                        UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.MinimumOperatingCurrentDUT, out objPdoElement_MinCurr); //minimum operating

                        // Flag clear: the Request's maximum must not be below its operating
                        // current and, when GiveBack is clear, must not exceed the advertised
                        // PDO's maximum current. Flag set: only the minimum-against-operating rule
                        // applies.
                        if (objPdoElement_DisCapFlag.ParamValue == 0)
                        {
                            // Example: a maximum of 200 with an operating current of 250 fails;
                            // equal values pass.
                            if (objPdoElement_SelectedPdo_Curr.ParamValue < objPdoElement2.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Protocol Error: Dut Requested higher Current than Max operating current");
                            }

                            PDOElement objPdoElement_Not_sat = null;
                            // GiveBack flag from the Request; the comparison with the advertised
                            // maximum runs only when it is 0.
                            UsbPDHelper.TryGetPayloadMsgElement(objSrcCapPdMsg.PdoList, PDOEnum.GiveBackFlag, out objPdoElement_Not_sat);

                            // Same bound as before, counted from 1: position 3 needs at least 3
                            // advertised PDOs or the mismatch Fail below is recorded.
                            if (objGoodCrc.PdoList.Count >= objPdoElement.ParamValue)
                            {
                                PDOElement objPdoElement_CouldNot_Not_satify = objGoodCrc.PdoList[(int)objPdoElement.ParamValue - 1].GetPDOElement(PDOEnum.MaximumOperatingCurrentDUT);

                                if (objPdoElement_Not_sat.ParamValue == 0)
                                {
                                    // Example: the Request's maximum of 350 against an advertised
                                    // PDO maximum of 300 fails, and 300 against 300 passes.
                                    if (objPdoElement_SelectedPdo_Curr.ParamValue > objPdoElement_CouldNot_Not_satify.ParamValue)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("Protocol Error: Dut's Max operating current is greater than tester advertise PDO's");
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Mismatch in object position and obtained PDO's");
                            }
                        }
                        else
                        {
                            // Equality also fails: a minimum of 100 with an operating current of
                            // 100 fails, a minimum of 99 passes.
                            if (objPdoElement_MinCurr.ParamValue >= objPdoElement2.ParamValue)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Protocol Error: Minimum operating current is greater than or equal to operating current");
                            }
                        }
                    }
                }
                else
                {
                    // Contract simulation failed, so its own result and error text are recorded
                    // and no message checks run.
                    testObj.TestResultObject.UpdateTestResult(objReturn.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturn.GetError());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object keeps whatever was recorded before
                // the throw.
                bDefaultPortConfig = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SNK_E4_Request_Fields_Checks() " + ex);
            }
            // Runs after the try/catch on both the normal and the logged-exception path, so the
            // service stops even when a check throws.
            objTstrComm.Stop_Service(testdesc, true, testObj, false);
            return bDefaultPortConfig;
        }

        /// <summary>
        /// Pass when a GoodCRC answering the tester's Accept is found. Fail when the DUT's Request
        /// is missing, or when no GoodCRC is found but a DUT Hard Reset follows the Accept. Warning
        /// when the Accept or any later message cannot be found.
        /// </summary>
        public bool TD_PD_SNK_E5_SenderResponseTimer_Deadline_Accept(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bDefaultPortConfig = false;
            try
            {
                List<PDMessage> LMsg;

                // Reference taken before SimulatePDContract and searched after the configuration
                // step; unlike the other tests, the lookups here receive no baseline index, and
                // TotalMsgsBeforeTest is not used by them.
                LMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                List<AppFrameWork.LSADC_Channel> ADC = new List<AppFrameWork.LSADC_Channel>();
                //simulate PDC
                int initialDelay = iPDCDelay;
                TestCaseHelper.ReturnStatus objReturn = objTstrComm.SimulatePDContract(ControllerConfigEnum.CFG_ID__CONN_T_TO_D, m_RpValue, null, new Configure_PDC(MsgType.NONE), testObj.DisplayName, false, ADC,
                    true, iEstTestTimeSecs: initialDelay);
                if (objReturn.Status)
                {
                    int TotalMsgsBeforeTest = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    // Runs after the baseline count and before the lookups, so the searches see
                    // the messages captured while it runs.
                    Config_SNK3_E5();

                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.REQUEST, false, 1);
                    ValidateMsgSeq objValMsgSeqGoodCRC = new ValidateMsgSeq(MsgType.ACCEPT, true, 1);

                    // DUT Request found with the false-side key; without it the test fails with a
                    // DUT-side description.
                    PDMessage objStartPdMsg = objHelperclass.Get_PDMessage(LMsg, objValMsgSeq);
                    PDMessage objGoodCrc2 = objHelperclass.Get_PDMessage(LMsg, objValMsgSeqGoodCRC);

                    if (objStartPdMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objStartPdMsg, testObj.TestResultObject);

                        if (objGoodCrc2 != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objGoodCrc2, testObj.TestResultObject);

                            // Searches for a GoodCRC answering the Accept, given the Accept's type
                            // and whether the tester sent it; null means none was found and the
                            // Hard Reset search follows.
                            PDMessage objrequirdpdmsg = objHelperclass.VerifyGoodCRCresponse(testObj.TestResultObject, LMsg, objGoodCrc2.msgType, SOP_TYPE.SOP, 0, objGoodCrc2.IsTesterMsg, true, 0);

                            if (objrequirdpdmsg == null)
                            {
                                objValMsgSeq = new ValidateMsgSeq(MsgType.ACCEPT, true);
                                objValMsgSeqGoodCRC = new ValidateMsgSeq(MsgType.HARD_RESET, false);

                                // Hard Reset from the DUT searched with the tester's Accept as its
                                // initiating message.
                                PDMessage objrequirdpdmsg2 = objHelperclass.Get_PDMessage(LMsg, objValMsgSeqGoodCRC, testerinitmsg: objValMsgSeq);
                                if (objrequirdpdmsg2 != null)
                                {
                                    // Gap from the end of the Accept to the start of the Hard
                                    // Reset, formatted in milliseconds: an Accept ending at 1.2000
                                    // and a Hard Reset starting at 1.2270 gives 0.027, shown as 27
                                    // ms.
                                    double time = objrequirdpdmsg2.dStartTime - objGoodCrc2.dStopTime;

                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT initiate Hardreset [" + ModuleHelper.FormatTime(time, AppFrameWork.Units.mSec) + "] after Accept message");

                                }
                                else
                                {
                                    // Neither a GoodCRC nor a Hard Reset after the Accept is
                                    // treated as a capture problem, not as a DUT fault.
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                    testObj.TestResultObject.UpdateTestDesc("Could not captured messages, verify setup and re-run.");
                                }
                            }
                            else
                            {
                                // GoodCRC found for the Accept: its packet is mapped and the test
                                // passes.
                                testObj.TestResultObject.MapPacketDetails(objrequirdpdmsg, testObj.TestResultObject);
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("Could not captured messages, verify setup and re-run.");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate Request message, verify setup and re-run.");
                    }

                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(objReturn.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturn.GetError());
                }
            }
            catch (Exception ex)
            {
                bDefaultPortConfig = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SNK_E5_SenderResponseTimer_Deadline_Accept() " + ex);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return bDefaultPortConfig;
        }

        /// <summary>
        /// Builds and transmits a TX-only group that suppresses the tester's Accept
        /// packet, then a count-of-3 form of the same suppression, followed by a disable/enable of
        /// device communication of 500 each.
        /// </summary>
        public FwMsgGrp Config_SNK3_E6()
        {
            // Held false while the group is assembled and set true before ConfigGroupMsgs; both
            // the normal and the exception path leave it true on return.
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwmsggrp = new FwMsgGrp();
            fwmsggrp.cfgType = FwMsgCfgType.TX_Only;
            try
            {
                //config [Do not send msg]
                FwMsgCfg objKeyvalCfg = new FwMsgCfg();
                // Fills objTester.m_databuffer_PDC, which the next line copies; the buffer is
                // reused, so each AddRange must follow directly after the call that filled it.
                objTester.ConfigNotToSendPkt(true, MsgType.ACCEPT, VDM_CMD.ATALIENTA);

                objKeyvalCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwmsggrp.msgList.Add(objKeyvalCfg);

                FwMsgCfg objKeyvalCfg_Msg = new FwMsgCfg();
                // Overwrites the same buffer with the count-of-3 form before it is copied into the
                // second entry.
                objTester.CfgCnt_Not_To_Send_Packet(3, MsgType.ACCEPT, VDM_CMD.ATALIENTA);
                objKeyvalCfg_Msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwmsggrp.msgList.Add(objKeyvalCfg_Msg);

                //to stop PD communication interrupt on dut
                fwmsggrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CFG_ID__DISABLE_DUT_COMM, 500));
                fwmsggrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CFG_ID__ENABLE_DUT_COMM, 500));
                objTester.IsTesterCommEn = true;
                // Order matters: the group is loaded into the server first, CFG_ID__TRANSMIT_MSG
                // then starts it, and the wait covers the group's total Tx/Rx time.
                objTester.ConfigGroupMsgs(fwmsggrp, FwMsgGroupCategory.FwMsgGrpOnly_server);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_ID__TRANSMIT_MSG);
                objTstrComm.WaitFor(fwmsggrp.GetTotalTime_TxRx());
                // Checks DUT-side message counts with a target of 250 and a variation of 1, then
                // waits 4000 more before the Accept suppression is lifted.
                objTstrComm.VerifyChangeInMsgCount(TxType.TX_BY_DUT, 250, variationcount: 1);
                objTstrComm.WaitFor(4000);
                // Turns suppression off with MsgType.NONE; if an exception skips this line, the E6
                // test turns it off again after its catch.
                objTester.ConfigNotToSendPkt(false, MsgType.NONE, VDM_CMD.ATALIENTA);
            }
            catch (System.Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_E6() " + ex);
            }
            objTester.IsTesterCommEn = true;
            // The E6 test discards this return value; only the tester state changes made here
            // matter to it.
            return fwmsggrp;
        }

        /// <summary>
        /// E6.SNK1 - SenderResponseTimer - Timeout - [Accept]
        /// </summary>
        public bool TD_PD_SNK_E6_SenderResponseTimer_Timeout_Accept(TestCaseHelper.TestCaseDetails testObj)
        {
            // Fail covers a wrong or missing DUT Request, a missing Hard Reset, a message other
            // than Hard Reset, or a Hard Reset outside the timing window. Warning covers a missing
            // tester Source Cap or a missing GoodCRC for the Request.
            string testdesc = testObj.DisplayName;

            PDMessage firstmsg = null;
            PDMessage secondmsg = null;
            ValidateMsgSeq valMsgSeqKey = null;
            bool bDefaultPortConfig = false;
            try
            {
                //simulate PDC
                int initialDelay = iPDCDelay;
                int FoundIndex = 0;
                bool bIsTestMsgBal = false;
                List<AppFrameWork.LSADC_Channel> ADC = new List<AppFrameWork.LSADC_Channel>();
                TestCaseHelper.ReturnStatus objReturn = objTstrComm.SimulatePDContract(ControllerConfigEnum.CFG_ID__CONN_T_TO_D, m_RpValue, null, new Configure_PDC(MsgType.NONE), testdesc, false, ADC,
                    true, iEstTestTimeSecs: initialDelay);
                if (objReturn.Status)
                {
                    // Baseline index; the Source Cap search starts here so traffic from the
                    // contract setup is skipped.
                    int TotalMsgsBeforeTest = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    // Suppresses the tester's Accept, so after the DUT's Request no Accept arrives
                    // and the DUT is expected to time out and send Hard Reset.
                    Config_SNK3_E6();
                    List<PDMessage> LMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    valMsgSeqKey = new ValidateMsgSeq(MsgType.SOURCE_CAP, true);

                    // Tester Source Cap searched at or after the baseline.
                    firstmsg = objHelperclass.GetPDMsgFromList(LMsg, valMsgSeqKey, TotalMsgsBeforeTest, false);

                    if (firstmsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(firstmsg, testObj.TestResultObject);
                        // Finds the message answering the Source Cap, starting one past its index;
                        // a GoodCRC is expected in the exchange.
                        secondmsg = objHelperclass.GetPDMsgResponseFromList(LMsg, firstmsg.MsgInd + 1, valMsgSeqKey, out FoundIndex
                            , bIsGodCRCExp: true);
                        if (secondmsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(secondmsg, testObj.TestResultObject);
                            if (secondmsg.msgType == MsgType.REQUEST)
                            {
                                // GoodCRC for the DUT's Request; the timeout is measured from its
                                // end, so a missing one gives a tester-side Warning, not a DUT
                                // Fail.
                                PDMessage objgoodCrc = objHelperclass.VerifyGoodCRCresponse(LMsg, secondmsg.msgType, secondmsg.MsgInd, secondmsg.IsTesterMsg, out FoundIndex, out bIsTestMsgBal, true);
                                if (objgoodCrc != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(objgoodCrc, testObj.TestResultObject);
                                    valMsgSeqKey = new ValidateMsgSeq(MsgType.REQUEST, false);
                                    firstmsg = secondmsg;
                                    // Finds what follows the Request; with Accept suppressed, the
                                    // expected answer is the DUT's Hard Reset.
                                    secondmsg = objHelperclass.GetPDMsgResponseFromList(LMsg, firstmsg.MsgInd + 1, valMsgSeqKey, out FoundIndex, false, true);
                                    if (secondmsg != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(secondmsg, testObj.TestResultObject);
                                        if (secondmsg.msgType == MsgType.HARD_RESET)
                                        {
                                            // Inclusive window from 24.0e-3 to 30.0e-3 between the
                                            // GoodCRC's end and the Hard Reset's start: a gap of
                                            // 0.0265 passes, 0.0305 fails, and so does 0.0235.
                                            double time = secondmsg.dStartTime - objgoodCrc.dStopTime;
                                            if ((time >= 24.0e-3) && (time <= 30.0e-3))
                                            {
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc("DUT failed to respond Hard_Reset within the given limit");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT sent " + secondmsg.msgType.DeclaredName() + " instead of Hard_Reset");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to respond with hardreset");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                    testObj.TestResultObject.UpdateTestDesc("Tester Failed to send Good CRC for Request message");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + secondmsg.msgType.DeclaredName() + " instead of Source Cap message");

                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT sent failed to response for Source Cap");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Source Cap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(objReturn.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturn.GetError());
                }
            }
            catch (Exception ex)
            {
                // Stops any group transmission still running from Config_SNK3_E6 when the test
                // throws.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_ID__STOP_TRANSMIT_MSG);
                bDefaultPortConfig = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SNK_E6_SenderResponseTimer_Timeout_Accept() " + ex);
            }
            // Runs on both paths and turns off the Accept suppression that Config_SNK3_E6 enabled,
            // even if that method did not reach its own reset.
            objTester.ConfigNotToSendPkt(false, MsgType.ACCEPT, VDM_CMD.ATALIENTA);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return bDefaultPortConfig;
        }

        /// <summary>
        /// Builds and sends a TX-only group that makes the tester hold back its PS_RDY by 45, in
        /// whatever unit ConfigurePktDelay takes, followed by a disable and enable of DUT
        /// communication of 500 each; it then waits out the group and removes the delay. If an
        /// exception occurs, the returned group is replaced by an empty one and IsTesterCommEn is
        /// set true again.
        /// </summary>
        public FwMsgGrp Config_SNK3_E7()
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwmsggrp = new FwMsgGrp();
            try
            {
                fwmsggrp.cfgType = FwMsgCfgType.TX_Only;
                // Fills m_databuffer_PDC, copied into the group's first entry; the delay stays
                // armed until the reset after the wait or until the test's own cleanup.
                objTester.ConfigurePktDelay(MsgType.PS_RDY, Type_of_Msg.Valid, 45);
                FwMsgCfg objKeyvalCfg = new FwMsgCfg();
                objKeyvalCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwmsggrp.msgList.Add(objKeyvalCfg);

                //to stop PD communication interrupt on dut
                fwmsggrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CFG_ID__DISABLE_DUT_COMM, 500));
                fwmsggrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CFG_ID__ENABLE_DUT_COMM, 500));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fwmsggrp, FwMsgGroupCategory.FwMsgGrpOnly_server);
                // Transmission starts only after the group is loaded, and the wait below covers
                // its total Tx/Rx time.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_ID__TRANSMIT_MSG);
                objTstrComm.WaitFor(fwmsggrp.GetTotalTime_TxRx());
                // Same count check as in Config_SNK3_E6: DUT-side target 250 with a variation of
                // 1, followed by a further 4000 wait.
                objTstrComm.VerifyChangeInMsgCount(TxType.TX_BY_DUT, 250, variationcount: 1);

                objTstrComm.WaitFor(4000);
                // Clears the delay with a final argument of false; the E7 test repeats the reset
                // with true after its catch.
                objTester.ConfigurePktDelay(MsgType.PS_RDY, Type_of_Msg.Valid, 0, false);

            }
            catch (System.Exception ex)
            {
                objTester.IsTesterCommEn = true;
                fwmsggrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_E7() " + ex);
            }
            objTester.IsTesterCommEn = true;
            return fwmsggrp;
        }
        /// <summary>
        /// Walks Source Cap, Request, Accept and the delayed PS_RDY, and passes only if a GoodCRC
        /// answers the PS_RDY. Missing or wrong tester messages give Warning; a missing or wrong
        /// DUT Request, or no GoodCRC for PS_RDY, gives Fail.
        /// </summary>
        public bool TD_PD_SNK_E7_PSTransitionTimer_Deadline(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bDefaultPortConfig = false;
            try
            {
                string testdesc = testObj.DisplayName;
                PDMessage firstmsg = null;
                PDMessage secondmsg = null;
                ValidateMsgSeq valMsgSeqKey = null;
                int initialDelay = iPDCDelay;
                int FoundIndex = 0;
                bool bIsTestMsgBal = false;
                List<AppFrameWork.LSADC_Channel> ADC = new List<AppFrameWork.LSADC_Channel>();
                TestCaseHelper.ReturnStatus objReturn = objTstrComm.SimulatePDContract(ControllerConfigEnum.CFG_ID__CONN_T_TO_D, m_RpValue, null, new Configure_PDC(MsgType.NONE), testdesc, false, ADC,
                    true, iEstTestTimeSecs: initialDelay);
                if (objReturn.Status)
                {
                    // Baseline index; the Source Cap search starts here so messages from contract
                    // setup are skipped.
                    int TotalMsgsBeforeTest = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    // Arms the PS_RDY delay and runs the group before the captured list is read.
                    Config_SNK3_E7();

                    List<PDMessage> LMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    valMsgSeqKey = new ValidateMsgSeq(MsgType.SOURCE_CAP, true);

                    firstmsg = objHelperclass.GetPDMsgFromList(LMsg, valMsgSeqKey, TotalMsgsBeforeTest, false);

                    if (firstmsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(firstmsg, testObj.TestResultObject);
                        // Each step searches from one past the previous message's index, so the
                        // exchange must appear in order: Source Cap, Request, Accept, PS_RDY.
                        secondmsg = objHelperclass.GetPDMsgResponseFromList(LMsg, firstmsg.MsgInd + 1, valMsgSeqKey, out FoundIndex, true, true);
                        if (secondmsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(secondmsg, testObj.TestResultObject);
                            if (secondmsg.msgType == MsgType.REQUEST)
                            {
                                valMsgSeqKey = new ValidateMsgSeq(MsgType.REQUEST, false);
                                firstmsg = secondmsg;
                                secondmsg = objHelperclass.GetPDMsgResponseFromList(LMsg, firstmsg.MsgInd + 1, valMsgSeqKey, out FoundIndex, true, true);
                                if (secondmsg != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(secondmsg, testObj.TestResultObject);
                                    if (secondmsg.msgType == MsgType.ACCEPT)
                                    {
                                        valMsgSeqKey = new ValidateMsgSeq(MsgType.ACCEPT, true);
                                        firstmsg = secondmsg;
                                        // Unlike the two earlier steps, this search passes false
                                        // in the fourth argument.
                                        secondmsg = objHelperclass.GetPDMsgResponseFromList(LMsg, firstmsg.MsgInd + 1, valMsgSeqKey, out FoundIndex, false, true);
                                        if (secondmsg != null)
                                        {
                                            testObj.TestResultObject.MapPacketDetails(secondmsg, testObj.TestResultObject);
                                            if (secondmsg.msgType == MsgType.PS_RDY)
                                            {
                                                // GoodCRC for the tester's PS_RDY, which is the DUT
                                                // acknowledging it despite the delay; finding it is
                                                // the only Pass case.
                                                PDMessage objgoodCrc = objHelperclass.VerifyGoodCRCresponse(LMsg, secondmsg.msgType, secondmsg.MsgInd, secondmsg.IsTesterMsg, out FoundIndex, out bIsTestMsgBal, true);
                                                if (objgoodCrc != null)
                                                {
                                                    testObj.TestResultObject.MapPacketDetails(objgoodCrc, testObj.TestResultObject);
                                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                }
                                                else
                                                {
                                                    valMsgSeqKey = new ValidateMsgSeq(MsgType.HARD_RESET, false);
                                                    // Searches for a Hard Reset from the PS_RDY's own
                                                    // index rather than one past it; both outcomes of
                                                    // this search are Fail, differing only in the
                                                    // description and in whether a packet is mapped.
                                                    PDMessage objHardRes = objHelperclass.GetPDMsgResponseFromList(LMsg, secondmsg.MsgInd, valMsgSeqKey, out FoundIndex, true, true);
                                                    if (objHardRes == null)
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                        testObj.TestResultObject.UpdateTestDesc("Tester failed to respond");
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.MapPacketDetails(objHardRes, testObj.TestResultObject);
                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                        testObj.TestResultObject.UpdateTestDesc("Tester sent  Hard Reset");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestDesc("Tester sent " + secondmsg.msgType.DeclaredName() + " instead of PS_RDY");
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestDesc("Tester failed to send PS_Ready");
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("Tester sent " + secondmsg.msgType.DeclaredName() + " instead of Accept");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send Accept message");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + secondmsg.msgType.DeclaredName() + " instead of Request");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Source cap");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Source cap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(objReturn.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturn.GetError());
                }

            }
            catch (Exception ex)
            {
                bDefaultPortConfig = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SNK_E7_PSTransitionTimer_Deadline() " + ex);
            }
            // Clears the PS_RDY delay on both paths, with a final argument of true unlike the
            // reset inside Config_SNK3_E7.
            objTester.ConfigurePktDelay(MsgType.PS_RDY, Type_of_Msg.Valid, 0, true);
            // Stops the service after the delay reset, on both the normal and the logged-exception
            // path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return bDefaultPortConfig;
        }
    }
}
