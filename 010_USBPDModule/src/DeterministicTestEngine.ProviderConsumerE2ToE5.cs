/*
 * Runs three PR_Swap deterministic test cases against a DUT and builds two firmware message
 * groups. Each test method first sets the tester's swap roles and PS_RDY behaviour through
 * objTester. It then brings up a contract with objTstrComm.SimulatePDContract, has the tester send
 * PR_Swap, and walks the captured CC-line list (m_StrmSrv.GetCCLineMsg) with objHelperclass
 * lookups, judging message order and timestamps. Verdicts and description text go into
 * testObj.TestResultObject, and the returned bool is false on every path. The shared field
 * m_iCurrentMsgListIndex sets where lookups start: E3 and E4 reset it to zero and advance it as
 * messages are found, while E2 reads it as left. Every test ends with objTstrComm.Stop_Service
 * after undoing tester settings it changed.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using System.Threading;
using BeltaRex;
using NorveVo;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Deterministic test cases
        #region E2
        /// <summary>
        /// Checks PS_RDY timing and VBUS after a PR_Swap. If no matching PR_Swap is already
        /// captured, the tester sends one. The method then waits for the response through
        /// Validate_PR_Swap_Wait_Response, checks its GoodCRC and expects PS_RDY as the next
        /// matching message. For a Pass, PS_RDY must start less than 0.750 s after the reference
        /// point, and the VBUS1 average taken during the PS_RDY message must lie above vSafe0V_Min
        /// and at or below vSafe0V_Max.
        /// </summary>
        public bool TD_PD_PC_E2_PS_RDY_Sent_Timely(TestCaseDetails testObj)
        {
            // Only ever assigned false, so callers must read the verdict from
            // testObj.TestResultObject rather than from this return value.
            bool functionReturnStatus = false;
            try
            {
                // Making Tester a Sink
                bool bFailure = false;
                // These role requests are made before SimulatePDContract, so they are already set
                // when the contract is simulated.
                objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_TO_SRC, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_TO_DFP);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_DO_NOT_SEND);

                // iPDCDelay is passed to SimulatePDContract as the contract time, together with
                // the fixed argument list that the E3 and E4 tests also use.
                int iUSBPDContractTime = iPDCDelay;
                List<LSADC_Channel> tempVBus;
                // VBUS1 must stay in this capture list, because the vSafe0V check later averages
                // that channel over the PS_RDY window.
                tempVBus = new List<LSADC_Channel>() { LSADC_Channel.VBUS1 , LSADC_Channel.CC1 , LSADC_Channel.CC2 };

                // The sub-sample value is applied before the contract starts and is set back to
                // 1000 after the try/catch, so a caught exception still restores it.
                objTstrComm.LSADC_FPGA_SUB_SAMPLE = LSADC_FPGA_SUB_SAMPLE;
                ReturnStatus rs = objTstrComm.SimulatePDContract(ControllerConfigEnum.C1Tester_C2DUTNew, m_RpValue, null, 
                    new Configure_PDC(SelvaDex.MsgType.OBJECT_REQUEST_NEW), testObj.DisplayName, false, tempVBus, 
                    true, iUSBPDContractTime, 10, false, false, true, false, false, true, true);
                // When the contract fails, the else branch copies rs.PDCtestRes and the error text
                // into the result, and no PR_Swap traffic is attempted.
                if (rs.Status)
                {
                    // Every later lookup searches this captured list by message index, so indexes
                    // taken from one message (MsgInd + 1) point into the same list.
                    List<PDMessage> lstPdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    bool isRespRls = false;
                    //TB29: Send PR_Swap
                    ValidateMsgSeq valMsgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                    // The first lookup uses the false flag and starts at m_iCurrentMsgListIndex.
                    // The tester sends its own PR_Swap only when this lookup finds nothing.
                    PDMessage eMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, m_iCurrentMsgListIndex);
                    if (eMsg == null)
                    {
                        objTester.SendCommand(new PDCommandParameter(MsgType.PR_SWAP, 0, VDM_CMD.RESERVED_FOR_FUTURE_USE, 0));
                        // Called between sending PR_Swap and searching for it, so the search reads
                        // the list only after this count check returns.
                        objTstrComm.VerifyChangeInMsgCount(3, 40, 3);

                        // The true-flag variant is what the failure text below treats as the
                        // tester's own PR_Swap.
                        valMsgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, true, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                        eMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, m_iCurrentMsgListIndex);
                        if (eMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(eMsg, testObj.TestResultObject);
                            // isRespRls set true means the tester's PR_Swap was found. It later
                            // chooses the PS_RDY timing origin and flips the flag in the ACCEPT
                            // lookup. If a PR_Swap was already present at the first lookup, it
                            // stays false.
                            isRespRls = true;
                        }
                        else
                        {
                            //TB29: Not Received
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate PR_Swap");
                        }
                    }

                    //TB30: Wait for DUT Response
                    bool isReqCommandHdrEnablerd = false; 
                    PDMessage responseMsg = null;
                    ValidateMsgSeq valResponseMsgSeq = null;
                    int iMsgIndex = 0;

                    // The helper receives isRespRls by ref and sets isReqCommandHdrEnablerd. That
                    // flag gates the whole response check, and rspPdMsg is the message the helper
                    // hands back.
                    PDMessage rspPdMsg = Validate_PR_Swap_Wait_Response(0, testObj, ref isRespRls, ref isReqCommandHdrEnablerd);
                    if (isReqCommandHdrEnablerd)
                    {
                        if (rspPdMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(rspPdMsg, testObj.TestResultObject);
                            // Validate GOODCRC Response
                            PDMessage gcMsgForAccept = objHelperclass.VerifyGoodCRCresponse(lstPdMsg, MsgType.ACCEPT, rspPdMsg.MsgInd,
                                rspPdMsg.IsTesterMsg, out iMsgIndex, out bFailure);
                            // The GoodCRC lookup is keyed on the response's index and its
                            // IsTesterMsg flag. A missing GoodCRC is logged as a tester failure
                            // (Fail), not a DUT warning.
                            if (gcMsgForAccept != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(gcMsgForAccept, testObj.TestResultObject);
                                // Validate ACCEPT/REJECT Response
                                valResponseMsgSeq = new ValidateMsgSeq(MsgType.ACCEPT, !isRespRls, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                                // Keeps the PR_Swap response before rspPdMsg is reused for the
                                // next message. It supplies the search start (MsgInd + 1) and,
                                // when isRespRls is set, the timing origin.
                                PDMessage RequestMsg = rspPdMsg;
                                // The search begins just after the response and uses the inverse
                                // of isRespRls, both as the sequence flag and as the last
                                // argument.
                                rspPdMsg = objHelperclass.GetPDMsgResponseFromList(lstPdMsg, RequestMsg.MsgInd + 1, valResponseMsgSeq, out iMsgIndex, !isRespRls);

                                if (rspPdMsg != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(rspPdMsg, testObj.TestResultObject);
                                    // Any message other than PS_RDY at this point gives a Warning,
                                    // "Invalid response".
                                    if (rspPdMsg.msgType == MsgType.PS_RDY)
                                    {
                                        double dAccpetToPSrdy = 0;
                                        // The interval runs from the response's stop time when the
                                        // tester sent PR_Swap, otherwise from the GoodCRC's stop
                                        // time.
                                        if (isRespRls)
                                            dAccpetToPSrdy = rspPdMsg.dStartTime - RequestMsg.dStopTime;
                                        else
                                            dAccpetToPSrdy = rspPdMsg.dStartTime - gcMsgForAccept.dStopTime;
                                        // Seconds. Example: GoodCRC stop 10.100 s and PS_RDY start
                                        // 10.520 s give 0.420, which is under 0.750, so the VBUS
                                        // check runs.
                                        if ((dAccpetToPSrdy) < 0.750)
                                        {
                                            // Validate vSafe0V during PS_Ready
                                            double dvbus2 = 0 ,StartTime = 0 , TimeInterval = 0;
                                            double dMaxVal = 0, dMinVal = 0;
                                            StartTime = rspPdMsg.dStartTime;
                                            TimeInterval = rspPdMsg.dStopTime - rspPdMsg.dStartTime;
                                            // Averages VBUS1 over exactly the PS_RDY message's
                                            // duration and also returns the minimum and maximum
                                            // seen in that window.
                                            dvbus2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS1, StartTime, TimeInterval, out dMinVal,out dMaxVal);
                                            String strLog = "VBus is " ;
                                            // An average of exactly zero is read as an incomplete
                                            // capture and fails the test instead of being judged
                                            // against vSafe0V.
                                            if (dvbus2 == 0)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc("Vbus capture is incomplete. Please rerun the test case");
                                            }           
                                            else if (dvbus2 > PDSpecLimits.vSafe0V_Min && dvbus2 <= PDSpecLimits.vSafe0V_Max)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                // Inserting "not " makes the later text read "VBus
                                                // is not turned off"; this is the only branch that
                                                // gives a Warning here.
                                                strLog += "not ";
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                            }
                                            // The detailed min/max/avg text is added only when the
                                            // result is Warning, so a Pass or a capture Fail
                                            // carries no voltage figures.
                                            if (testObj.TestResultObject.TestResult == TestResult.Warning)
                                            {
                                                // Example: an interval of 0.000912 s becomes 0.912
                                                // ms and is printed with up to three decimals, as in
                                                // "time interval: 0.912ms".
                                                TimeInterval = TimeInterval * 1000; // Converting seconds to milli seconds
                                                String strCap = "Start time: " + StartTime.ToString("#0.###") + "s , time interval: " + TimeInterval.ToString("#0.###") + "ms\n";
                                                strLog += "turned off. Minimum value " + dMinVal.ToString("#0.###") + "V ,Max Value = " + dMaxVal.ToString("#0.###") + "V ," +
                                                "Avg value = " + dvbus2.ToString("#0.###") + "V";
                                                testObj.TestResultObject.UpdateTestDesc(strCap + strLog);
                                            }
                                            // Any outcome that is neither Fail nor Warning is
                                            // written as Pass.
                                            if (testObj.TestResultObject.TestResult != TestResult.Fail && testObj.TestResultObject.TestResult != TestResult.Warning)
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            // PS_RDY was seen but started 0.750 s or later after
                                            // the reference, so no VBUS measurement is made.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                            testObj.TestResultObject.UpdateTestDesc("PS_Ready is not received within 750ms");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("Invalid response by DUT for PR_Swap's accept");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Ready");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send goodCRC for Accept");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("No response for PR_Swap");
                        }
                    }
                    else if(testObj.TestResultObject.TestResult != TestResult.NoResponse)//TB31: Tester Response msgAccept Not Received
                    {
                        // Reached when the wait helper did not set its flag. A NoResponse result
                        // already recorded is left untouched instead of being overwritten with
                        // Fail.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("No response for PR_Swap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(rs.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rs.GetError());
                }
            }
            catch (Exception exp)
            {
                // Exceptions are only logged; the cleanup after the catch still runs.
                functionReturnStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_PC_E2_PS_RDY_Sent_Timely() " + exp,
                    DebLogIdentifier.DiagnosticDebug);
            }
            // Runs on every exit from this method, after the try/catch, and puts the sub-sample
            // setting back to 1000 after the service stops.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTstrComm.LSADC_FPGA_SUB_SAMPLE = 1000;
            return functionReturnStatus;
        }
        #endregion E2

        #region E3
        /// <summary>
        /// Checks that the tester's PS_RDY is delayed by the configured amount after the DUT's
        /// PS_RDY, during a PR_Swap in which the tester starts as source. The gap between the two
        /// PS_RDY messages must measure 380–390 ms, and the tester's PS_RDY must then get a
        /// GoodCRC.
        /// </summary>
        public bool TD_PD_PC_E3_PSSourceOnTimer_Deadline(TestCaseHelper.TestCaseDetails testObj)
        {
            bool functionReturnStatus = false;
            try
            {
                // Lookups in this test start from the beginning of the new capture, not from
                // whatever an earlier test left.
                m_iCurrentMsgListIndex = 0;
                int iMsgIndex = 0;
                bool isResponseFailure = false;
                PDMessage RequestMsg = null, ResponseMsg = null;
                ValidateMsgSeq valMsgSeq = null;

                // Copied once so that both the contract call and the report use the same display
                // name.
                string ReportName = testObj.DisplayName;
                //Tester a source and DFP
                objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_TO_SINK, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_TO_DFP);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_DO_NOT_SEND);

                int iUSBPDContractTime = iPDCDelay;
                List<LSADC_Channel> tempVBus = new List<LSADC_Channel>();

                // The 388 passed here falls inside the 380–390 ms window checked below. Changing
                // it means changing that window too.
                objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_HRST_Rcv, true, true, 388, true, true);

                // An empty channel list is passed, so unlike E2 no ADC channel is requested and no
                // VBUS check follows.
                ReturnStatus rsCaptureRe = objTstrComm.SimulatePDContract(ControllerConfigEnum.C1Tester_C2DUTNew, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.OBJECT_REQUEST_NEW), ReportName, false, tempVBus, true, iUSBPDContractTime, 10, false, false, true, false, false, true, true);
                if (!rsCaptureRe.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(rsCaptureRe.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rsCaptureRe.GetError());
                    // The early return repeats the end-of-method restore (PS_RDY delay back to 50,
                    // then Stop_Service), but it does not set IsTesterCommEn, which the normal
                    // exit does.
                    objTester.Configure_PS_Ready_Delay(PS_RDY_Type.PS_RDY_Sent_1_HRST_Rcv, 50, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                List<PDMessage> lstPdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                bool isPRSwapRls = false;
                valMsgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                PDMessage eMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, m_iCurrentMsgListIndex);
                // bPDMsgType is fixed true, so the tester sends PR_Swap on every run, and the
                // result of the lookup above is replaced.
                bool bPDMsgType = true;
                if (bPDMsgType)
                {
                    objTester.SendCommand(new PDCommandParameter(MsgType.PR_SWAP, 0, VDM_CMD.RESERVED_FOR_FUTURE_USE, 0));
                    // A 100 ms pause before the count check and the lookup for the tester's
                    // PR_Swap.
                    Thread.Sleep(100);
                    objTstrComm.VerifyChangeInMsgCount(2, 40, 2);

                    valMsgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, true, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                    eMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, m_iCurrentMsgListIndex);
                    if (eMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(eMsg, testObj.TestResultObject);
                        isPRSwapRls = true;
                        // Moving the start index to the tester's PR_Swap keeps later searches from
                        // matching earlier traffic.
                        m_iCurrentMsgListIndex = eMsg.MsgInd;
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send PR_Swap");
                    }
                }
                bool isRespRls = false;
                // The third argument says whether the tester sent PR_Swap; the helper's flag comes
                // back in isRespRls, which gates the checks below.
                PDMessage rspPdMsg = Validate_PR_Swap_Wait_Response(0, testObj, ref isPRSwapRls, ref isRespRls);
                if (isRespRls)
                {
                    // The flag is the inverse of isPRSwapRls, the same pairing E2 uses for its
                    // ACCEPT lookup.
                    valMsgSeq = new ValidateMsgSeq(MsgType.ACCEPT, !isPRSwapRls, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                    PDMessage RequestMsg_AFTER_REJECT = rspPdMsg; 
                    rspPdMsg = objHelperclass.GetPDMsgResponseFromList(lstPdMsg, RequestMsg_AFTER_REJECT.MsgInd + 1, valMsgSeq, out iMsgIndex, !isPRSwapRls);

                    if (rspPdMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(rspPdMsg, testObj.TestResultObject);
                        m_iCurrentMsgListIndex = rspPdMsg.MsgInd;
                        // This first PS_RDY is treated as the DUT's, per the failure text below.
                        if (rspPdMsg.msgType == MsgType.PS_RDY)
                        {
                            // The stop time of the DUT's PS_RDY is the start of the measured
                            // delay.
                            double dRstopTm = rspPdMsg.dStopTime;
                            valMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                            RequestMsg = rspPdMsg;
                            // Searches after the DUT's PS_RDY for another PS_RDY, with the false
                            // flag and true as the last argument. The failure texts call this one
                            // the tester's.
                            rspPdMsg = objHelperclass.GetPDMsgResponseFromList(lstPdMsg, RequestMsg.MsgInd + 1, valMsgSeq, out iMsgIndex, true);
                            if (rspPdMsg != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(rspPdMsg, testObj.TestResultObject);
                                if (rspPdMsg.msgType == MsgType.PS_RDY)
                                {
                                    double dRstartTm = rspPdMsg.dStartTime;

                                    // Converted to milliseconds. Example: stop 5.1000 s and start
                                    // 5.4875 s give 387.5 ms, which is inside 380–390, so the
                                    // GoodCRC check follows.
                                    double dRange = (dRstartTm - dRstopTm) * 1000;
                                    if (dRange >= 380 && dRange <= 390)
                                    {
                                        // The GoodCRC is looked up with true as the tester flag
                                        // for the tester's PS_RDY; a missing one is reported as a
                                        // DUT failure (Warning).
                                        PDMessage gcMsgForAccept = objHelperclass.VerifyGoodCRCresponse(lstPdMsg, MsgType.PS_RDY, rspPdMsg.MsgInd,
                                    true, out iMsgIndex, out isResponseFailure);
                                        if (gcMsgForAccept != null)
                                        {
                                            testObj.TestResultObject.MapPacketDetails(gcMsgForAccept, testObj.TestResultObject);
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send GoodCRC");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("Configured time delay is not proper. Obtained valus is " +
                                             dRange.ToString("#0.###") + "ms. Expected 380-390ms");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send PS_Ready");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to respond for PS_Ready");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Ready after PR_swap accept");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to respond, after PR_Swap Accept");
                    }
                }
                else
                {
                    // As in E2, a NoResponse result set earlier is kept. Otherwise a missing
                    // Accept becomes Warning here.
                    if (testObj.TestResultObject.TestResult != TestResult.NoResponse)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("No Accept for PR_Swap");
                    }
                }
            }
            catch (Exception exp)
            {
                functionReturnStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_PC_E3_PSSourceOnTimer_Deadline() " + exp,
                    DebLogIdentifier.DiagnosticDebug);
            }
            // Re-enables tester communication and restores the PS_RDY delay to 50 before stopping
            // the service, undoing the setup from the start of the test.
            objTester.IsTesterCommEn = true;
            objTester.Configure_PS_Ready_Delay(PS_RDY_Type.PS_RDY_Sent_1_HRST_Rcv, 50, false);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return functionReturnStatus;
        }
        #endregion E3

        #region E4
        /// <summary>
        /// Builds a one-entry firmware message group from objTester's PDC data buffer after
        /// configuring the PS_RDY_Sent_1_Accept_PR_Swap_No_HRST type. On an exception it returns
        /// whatever group was created, which is null if the constructor itself threw.
        /// </summary>
        private FwMsgGrp Config_E4_test()
        {
            FwMsgGrp fwmsgGrp = null;
            try
            {
                fwmsgGrp = new FwMsgGrp();
                // IsTesterCommEn is cleared only while the buffer is built, and it is set true
                // again on the success, exception and exit paths.
                objTester.IsTesterCommEn = false;
                FwMsgCfg lMsgHdrPld1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE, true);
                objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_Accept_PR_Swap_No_HRST, false, false, 0);
                // The buffer is read right after Config_PS_RDY, so the group holds the buffer as
                // that call left it.
                lMsgHdrPld1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwmsgGrp.msgList.Add(lMsgHdrPld1);
                objTester.IsTesterCommEn = true;
            }
            catch (Exception exp)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_E4_test()" + exp, DebLogIdentifier.DiagnosticDebug);
            }
            objTester.IsTesterCommEn = true;
            return fwmsgGrp;
        }

        /// <summary>
        /// Checks the DUT's reaction when the tester, as source, does not follow up after the
        /// PR_Swap Accept and PS_RDY exchange. It expects a Hard Reset 0.390–0.480 s after the
        /// GoodCRC that ends that exchange. A Soft Reset, either before the Hard Reset or instead
        /// of it, is accepted as recovery (Pass with a note).
        /// </summary>
        public bool TD_PD_PC_E4_PSSourceOnTimer_Timeout(TestCaseHelper.TestCaseDetails testObj)
        {
            bool functionReturnStatus = false;
            // Reset again inside the try, so both points start lookups at the head of the capture.
            m_iCurrentMsgListIndex = 0;

            PDMessage RequestMsg = null, ResponseMsg = null;
            ValidateMsgSeq valMsgSeq = null;

            int iMsgIndex = 0;
            bool isResponseFailure = false;
            try
            {
                m_iCurrentMsgListIndex = 0;
                //Tester a source and DFP
                objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_TO_SINK, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_TO_DFP);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_DO_NOT_SEND);
                // Sets the HRST_Rcv PS_RDY type before the contract. Both exit paths switch it
                // back to the No_HRST type and then to HRST_Rcv with true.
                objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_HRST_Rcv, false, false, 0, false);

                int iUSBPDContractTime = iPDCDelay;
                List<LSADC_Channel> tempVBus = new List<LSADC_Channel>();

                ReturnStatus rs = objTstrComm.SimulatePDContract(ControllerConfigEnum.C1Tester_C2DUTNew, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.OBJECT_REQUEST_NEW), testObj.DisplayName, false, tempVBus, true, iUSBPDContractTime, 10, false, false, true, false, false, true, true);
                if (!rs.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(rs.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rs.GetError());
                    // On contract failure it performs the same No_HRST, 500 ms wait, HRST_Rcv
                    // restore as the normal exit, then stops the service and returns false.
                    objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_Accept_PR_Swap_No_HRST, true, false, 0);
                    objTstrComm.WaitFor(500);
                    objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_HRST_Rcv, true, false, 0);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                #region wait for PRSwap Request
                bool isPRSwapRls = false;
                List<PDMessage> lstPdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                valMsgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                PDMessage eMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, m_iCurrentMsgListIndex);
                bool bPDMsgType = true;
                if (bPDMsgType)
                {
                    // 500 ms before and 700 ms after sending PR_Swap, then two packet-suppression
                    // settings for OBJECT_REQUEST_NEW are applied before the count check.
                    Thread.Sleep(500);
                    objTester.SendCommand(new PDCommandParameter(MsgType.PR_SWAP, 0, VDM_CMD.RESERVED_FOR_FUTURE_USE, 0));
                    Thread.Sleep(700);
                    objTester.ConfigNotToSendPkt(true, SelvaDex.MsgType.OBJECT_REQUEST_NEW, VDM_CMD.RESERVED_FOR_FUTURE_USE, true);
                    objTester.CfgCnt_Not_To_Send_Packet(0, SelvaDex.MsgType.OBJECT_REQUEST_NEW, VDM_CMD.RESERVED_FOR_FUTURE_USE, true);
                    // Only after this check does the code search for the tester's PR_Swap and move
                    // m_iCurrentMsgListIndex to it.
                    objTstrComm.VerifyChangeInMsgCount(2, 50, 1);

                    valMsgSeq = new ValidateMsgSeq(MsgType.PR_SWAP, true, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                    eMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, m_iCurrentMsgListIndex);
                    if (eMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(eMsg, testObj.TestResultObject);
                        isPRSwapRls = true;
                        m_iCurrentMsgListIndex = eMsg.MsgInd;
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("Tester Failed to send PR_Swap");
                    }
                }
                #endregion wait for PRSwap Request
                #region Wait for Accept RESPONSE
                bool isRespRls = false;
                PDMessage rspPdMsg = Validate_PR_Swap_Wait_Response(0, testObj, ref isPRSwapRls, ref isRespRls);
                if (isRespRls)
                {
                    // Built here but used only for the ResponseMsg lookup after the ACCEPT's
                    // GoodCRC is confirmed.
                    valMsgSeq = new ValidateMsgSeq(MsgType.ACCEPT, !isPRSwapRls, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                    RequestMsg = rspPdMsg;

                    // The GoodCRC is checked against the response message returned by the wait
                    // helper, keyed on its index and IsTesterMsg flag.
                    PDMessage msgGoodCRC = objHelperclass.VerifyGoodCRCresponse(lstPdMsg, MsgType.ACCEPT, RequestMsg.MsgInd,
                     RequestMsg.IsTesterMsg, out iMsgIndex, out isResponseFailure);
                    if (msgGoodCRC != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(msgGoodCRC, testObj.TestResultObject);

                        // Unlike E2 and E3, the last argument here is fixed false, while the
                        // sequence flag still follows !isPRSwapRls.
                        ResponseMsg = objHelperclass.GetPDMsgResponseFromList(lstPdMsg, RequestMsg.MsgInd + 1, valMsgSeq, out iMsgIndex, false);

                        if (ResponseMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(ResponseMsg, testObj.TestResultObject);


                            // The GoodCRC is looked up for whatever type ResponseMsg has. Its
                            // failure text names PS_Ready, the message this step expects.
                            msgGoodCRC = objHelperclass.VerifyGoodCRCresponse(lstPdMsg, ResponseMsg.msgType, ResponseMsg.MsgInd,
                                    ResponseMsg.IsTesterMsg, out iMsgIndex, out isResponseFailure);

                            if (msgGoodCRC != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(msgGoodCRC, testObj.TestResultObject);


                                // The Hard Reset search starts at the GoodCRC's index, so only
                                // resets after that exchange count.
                                valMsgSeq = new ValidateMsgSeq(MsgType.HARDRST, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                                ResponseMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, msgGoodCRC.MsgInd);
                                if (ResponseMsg != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(ResponseMsg, testObj.TestResultObject);

                                    // Collects messages strictly between the GoodCRC's end and the
                                    // Hard Reset's end. FindAll runs at once, so the later
                                    // reassignment of ResponseMsg does not change this list.
                                    List<PDMessage> lstHrstMsg = objTstrComm.m_StrmSrv.GetCCLineMsg.FindAll(x => x.dStartTime > msgGoodCRC.dStopTime && x.dStopTime < ResponseMsg.dStopTime);
                                    valMsgSeq = new ValidateMsgSeq(MsgType.SOFTRST, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                                    // Index 0 is correct here because the search runs over the
                                    // filtered window, not over the full capture.
                                    PDMessage SoftResetResponse = objHelperclass.GetPDMsgFromList(lstHrstMsg, valMsgSeq, 0);

                                    if (SoftResetResponse == null)
                                    {
                                        // Seconds from the GoodCRC's end to the Hard Reset's
                                        // start. Example: stop 2.000 s and start 2.430 s give
                                        // 0.430, inside 0.390–0.480, so Pass.
                                        double dResTime = ResponseMsg.dStartTime - msgGoodCRC.dStopTime;
                                        if (dResTime >= 0.390 && dResTime <= 0.480)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                            // The bound is written as 390–480 in milliseconds,
                                            // matching the seconds test above.
                                            testObj.TestResultObject.UpdateTestDesc("DUT sent HardReset at " + ModuleHelper.FormatTime(dResTime, Units.MilliSecond).ToString() + "ms. Expected Range is 390 - 480");
                                        }

                                    }
                                    else
                                    {
                                        // A Soft Reset inside the window counts as recovery and
                                        // passes, even though a Hard Reset also followed.
                                        testObj.TestResultObject.MapPacketDetails(SoftResetResponse, testObj.TestResultObject);
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard reset, but recovered after PR_Swap");
                                    }
                                }
                                else
                                {
                                    // No Hard Reset received; check whether the DUT recovered with a Soft Reset
                                    valMsgSeq = new ValidateMsgSeq(MsgType.SOFTRST, false, 0, 0, (int)ObjectRequestSec.ENTERED_USB_DATA_TYPE);
                                    // No Hard Reset at all: a Soft Reset anywhere after the
                                    // GoodCRC still passes with the recovery note; none gives a
                                    // Warning.
                                    ResponseMsg = objHelperclass.GetPDMsgFromList(lstPdMsg, valMsgSeq, msgGoodCRC.MsgInd);
                                    if (ResponseMsg != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(ResponseMsg, testObj.TestResultObject);
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hard reset, but recovered after PR_Swap");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to recover");
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for PS_Ready");
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Ready");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for Accept");
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // A NoResponse result recorded earlier is preserved; any other missing
                    // response becomes Fail.
                    if (testObj.TestResultObject.TestResult != TestResult.NoResponse)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("No response for PR_Swap");
                    }
                }
                #endregion Wait for Accept.
            }
            catch (Exception exp)
            {
                functionReturnStatus = false;
                // On an exception the No_HRST type is set here and then again in the restore
                // below.
                objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_Accept_PR_Swap_No_HRST, true, false, 0);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                      "DeterministicTestEngine->TD_PD_PC_E4_PSSourceOnTimer_Timeout() " + exp,
                      DebLogIdentifier.DiagnosticDebug);
            }
            // The restore order is a 500 ms wait, the No_HRST type, 500 ms, the HRST_Rcv type, 500
            // ms, then stopping the service, the same sequence as the contract-failure path.
            objTstrComm.WaitFor(500);
            objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_Accept_PR_Swap_No_HRST, true, false, 0);
            objTstrComm.WaitFor(500);
            objTester.Config_PS_RDY(PS_RDY_Type.PS_RDY_Sent_1_HRST_Rcv, true, false, 0);
            objTstrComm.WaitFor(500);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return functionReturnStatus;
        }
        #endregion E4

        #region E5

        /// <summary>
        /// Builds a one-entry firmware message group from objTester's PDC buffer after queuing a
        /// Soft Reset command. The Soft Reset response delay of 15 is configured with false around
        /// the send and set again with true afterwards.
        /// </summary>
        private FwMsgGrp Config_E5_test()
        {

            FwMsgGrp fwmsgGrp = null;
            try
            {

                fwmsgGrp = new FwMsgGrp();
                // As in Config_E4_test, IsTesterCommEn is cleared during the build and set true
                // again on every exit.
                objTester.IsTesterCommEn = false;
                FwMsgCfg lMsgHdrPld1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE, true);
                // The delay setting (false, 15) is applied before SendCommand, so the buffer
                // copied afterwards reflects the send made under it.
                objTester.ConfigureResponseDelay(MsgType.SOFTRST, VDM_CMD.RESERVED_FOR_FUTURE_USE, VDM_CMD_Type.REQ_TYPE, false, 15);
                objTester.SendCommand(new PDCommandParameter(MsgType.SOFTRST, 0, VDM_CMD.RESERVED_FOR_FUTURE_USE, 0));
                lMsgHdrPld1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwmsgGrp.msgList.Add(lMsgHdrPld1);
                objTester.IsTesterCommEn = true;
                // This second delay call comes after the copy. An exception earlier in the try
                // skips it, leaving the false setting in place.
                objTester.ConfigureResponseDelay(MsgType.SOFTRST, VDM_CMD.RESERVED_FOR_FUTURE_USE, VDM_CMD_Type.REQ_TYPE, true, 15);

            }
            catch (Exception exp)
            {
                objTester.IsTesterCommEn = true;
                // This log line uses the "ComplianceFactoryRev3->" prefix, not the
                // "DeterministicTestEngine->" prefix that the test methods use.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_E5_test()" + exp, DebLogIdentifier.DiagnosticDebug);
            }
            objTester.IsTesterCommEn = true;
            return fwmsgGrp;
        }



        #endregion E5

        #endregion Deterministic test cases




    }
}
