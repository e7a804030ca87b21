/*
 * Validates captured USB PD traffic for factory test cases and builds tester configuration
 * packets, writing verdicts into PDTestResult objects. The validators walk a PDMessage list that
 * is either passed in or read from objTstrComm.m_StrmSrv. They find messages through
 * objHelperclass lookups and keep moving a running index forward, so each search starts after the
 * last message found. Both configuration builders clear objTester.IsTesterCommEn, call an
 * objTester configuration method and then copy objTester.m_databuffer_PDC into a new FwMsgCfg, so
 * the configuration call must come before the copy. Every method catches its own exceptions and
 * only logs them, so a throw midway leaves whatever verdict was already written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;
using TestCaseHelper;


namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region E-Marker PD3 Factory

        //PD3Factory Apis

        #region PDStates TestCases

        /// <summary>
        /// Performs validations of hard reset usage case.
        /// </summary>
        /// <param name="testObj">PDTestResult to update test result.</param>
        /// <param name="msglst">List of PD message to validate.</param>
        /// <param name="IstesterREQ">Flag to indicate whether the tester sent the request</param>
        public bool verifyhardResetusage(PDTestResult testObj, List<PDMessage> msglst, bool IstesterREQ)
        {
            bool blnRes = false;
            try
            {

                // Step one looks for the request, with the caller's flag passed into its criteria
                // unchanged. Each later lookup is given SOP and the previous step's criteria
                // object, so the chain request, Soft_Reset, Hard_Reset, Source_Capabilities is
                // searched one step at a time.
                ValidateMsgSeq valhardreset = new ValidateMsgSeq(MsgType.RQST_MSG, IstesterREQ);
                PDMessage dutH = objHelperclass.Get_PDMessage(msglst, valhardreset);

                if (dutH != null)
                {
                    ValidateMsgSeq valSoftReset = new ValidateMsgSeq(MsgType.SOFT_RESET, false);
                    PDMessage softreset = objHelperclass.Get_PDMessage(msglst, valSoftReset, SOP_TYPE.SOP, valhardreset);
                    if (softreset != null)
                    {
                        ValidateMsgSeq valHreset = new ValidateMsgSeq(MsgType.HARD_RESET, false);

                        PDMessage hardreset = objHelperclass.Get_PDMessage(msglst, valHreset, SOP_TYPE.SOP, valSoftReset);

                        if (hardreset != null)
                        {
                            // The flag is inverted here, so the Source_Capabilities criteria name
                            // the opposite side from the request criteria.
                            ValidateMsgSeq valGoodResponse = new ValidateMsgSeq(MsgType.SRC_CAP, !IstesterREQ);

                            PDMessage goodcrc = objHelperclass.Get_PDMessage(msglst, valGoodResponse, SOP_TYPE.SOP, valHreset);

                            if (goodcrc != null)
                            {
                                // Reaching this call means the whole reset chain was found, and
                                // the final verdict is left to the GoodCRC check on
                                // Source_Capabilities.
                                objHelperclass.VerifyGoodCRCresponse(testObj, msglst, MsgType.SRC_CAP, SOP_TYPE.SOP, 1, true);
                            }
                            else
                            {
                                // A missing Source_Capabilities is a setup problem (LAB_FAIL) when
                                // the request flag was false and a device failure (FAIL) when it
                                // was true.
                                if (!IstesterREQ)
                                    testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                else
                                    testObj.UpdateTestResult(TestResult.FAIL);

                                testObj.UpdateTestDesc("Could not find expected message, verify setup and re-run.");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to initiate Hardreset message.");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT failed to initiate Softreset message.");
                    }
                }
                else
                {
                    // Without the initial request nothing after it can be judged, so this is
                    // recorded as a setup problem rather than a device failure.
                    testObj.UpdateTestResult(TestResult.LAB_FAIL);
                    testObj.UpdateTestDesc("Could not find expected message, verify setup and re-run.");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the result object keeps whatever verdict was
                // written before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine->verifyhardResetusage() " + ex);
            }
            return blnRes;
        }
        #endregion

        #region PD3 Factory Specifics
        /// <summary>
        /// Get the tester message packet for Type C v1.2 configuration.
        /// </summary>
        /// <param name="bIsCC1">Flas to select particular CC</param>
        /// <param name="bIsPullUp">Configure to configure pull-up or pull-down termination.</param>
        /// <param name="typecResistorval">To select the required spec terminations.</param>
        /// <param name="iTxTime">Specifies the timer value for transmitting message.</param>
        /// <returns>A Tester message with the transmitting configuration.</returns>
        private FwMsgCfg GetTypeC_Cfg_Commands(bool bIsCC1, bool bIsPullUp, TypeCPinTerminations typecResistorval, uint iTxTime = 700u)
        {
            // Tester communication is turned off before the buffer is built, and nothing in this
            // method turns it back on.
            objTester.IsTesterCommEn = false;
            // The message is created before the try block, so even if configuration throws, a
            // non-null FwMsgCfg is returned, possibly without the resistor command bytes.
            FwMsgCfg msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            try
            {
                msg.TxTimer = iTxTime;
                // The payload copy on the next line takes m_databuffer_PDC as it stands after this
                // call, so this call has to come first for its output to be picked up.
                objTester.Config_CC_Line_Resistor(bIsCC1, bIsPullUp, typecResistorval);
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine -> GetTypeC_E1_Cfg_Commands() " + ex);
            }

            return msg;
        }
        #endregion

        #region PDO Power Scan Test Case Specific
        /// <summary>
        /// Gets the request message of every corresponding PDO.
        /// </summary>
        /// <param name="iStartInd">Specifies the starting messagelist index.</param>
        /// <param name="pdoDet">Contains Power supply type, PSIndex of corresponding PDO</param>
        /// <param name="valMsgDet">Validation parameters for PDMessage</param>
        /// <returns>The request message packet</returns>
        private PDMessage Get_Request_Packet(int iStartInd, PsTestSelection pdoDet, ValidateMsgSeq valMsgDet)
        {
            PDMessage reqMsg = null;
            try
            {
                // The search runs over the stream's CC-line list rather than a list passed in, and
                // callers use the returned MsgInd to index their own list.
                List<PDMessage> msglist = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Only a start index past the end is rejected; a start equal to Count passes and
                // is handed to the helper lookup as it is.
                if (iStartInd > msglist.Count) return reqMsg;
                bool bmatchFound = false;

                // Loops until it finds a request whose first PDO object position matches the
                // wanted PDO, a request with no PDOs, or no further request. Each mismatch
                // restarts the search just after that request.
                do
                {
                    reqMsg = objHelperclass.GetPDMsgFromList(msglist, valMsgDet, iStartInd);
                    if (reqMsg != null)
                    {
                        if (reqMsg.PdoList.Count >= 1)
                        {
                            PDOElement reqpdoDetails = reqMsg.PdoList[0].GetPDOElement(PDOEnum.ObjPosition);
                            // Object positions count from 1 while PsIndex counts from 0. For
                            // PsIndex 1 the wanted position is 2, and a request at MsgInd 10
                            // carrying position 1 moves the search to index 11.
                            if (reqpdoDetails.ParamValue == (pdoDet.PsIndex + 1)) bmatchFound = true;
                            else iStartInd = reqMsg.MsgInd + 1; //Get the Next message
                        }
                        else //No pdoo details in the message. So its ok to proceed.
                            bmatchFound = true;
                    }
                    else
                    {
                        // No further request exists, so the loop ends and null is returned.
                        bmatchFound = true;
                    }
                } while (bmatchFound == false);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine->Get_Request_Packet() " + ex);
            }
            return reqMsg;
        }

        /// <summary>
        /// Validates the PDO transition.
        /// </summary>
        /// <param name="testObj">Object of PDTest result specifices the test result.</param>
        /// <param name="iGoodCRCInd">Specifies the GoodCRCind of corresponding message.</param>
        /// <param name="msgList">List of captured PD messages</param>
        /// <param name="onlyPDOs">List of PsTest selection, contains Voltage, Current, PsType and Psindex</param>
        /// <param name="iPrevInd">Index of previous message of request </param>
        private void Validate_PDO_Transition(PDTestResult testObj, int iGoodCRCInd, List<PDMessage> msgList, List<PsTestSelection> onlyPDOs, int iPrevInd)
        {
            try
            {
                ValidateMsgSeq valMsgDet = null;
                PDMessage reqPdoMsg = null, respMsg = null;
                // iPrevInd carries forward between PDOs. After each step it holds the index of the
                // last message found, so the next PDO's request is searched after the previous
                // PDO's exchange.
                for (int istr = 0; istr < onlyPDOs.Count; istr++)//To check request for all pdos
                {
                    // The sub-result title numbers PDOs from 1 (PsIndex + 1).
                    PDTestResult subTestObj = new PDTestResult(string.Format("Tester request message with PDO - {0}", (onlyPDOs[istr].PsIndex + 1)));
                    valMsgDet = new ValidateMsgSeq(MsgType.RQST_MSG, true);
                    // The criteria are rebuilt as RQST_MSG on each pass because the Accept branch
                    // below replaces them.
                    reqPdoMsg = Get_Request_Packet(iPrevInd, onlyPDOs[istr], valMsgDet);

                    if (reqPdoMsg != null)
                    {
                        testObj.MapPacketDetails(reqPdoMsg);
                        // MsgInd is relative to the current list, so adding GetProtCaptureIndex
                        // gives the position within the overall protocol capture.
                        subTestObj.ProtCaptureIndex = objTstrComm.GetProtCaptureIndex() + reqPdoMsg.MsgInd;
                        iPrevInd = reqPdoMsg.MsgInd;

                        // The request comes from the stream's CC-line list, but its response is
                        // searched in msgList from MsgInd + 1, so both lists need the same
                        // indexing. iGoodCRCInd is overwritten here and its incoming value is
                        // never read.
                        respMsg = objHelperclass.GetPDMsgResponseFromList(msgList, reqPdoMsg.MsgInd + 1, valMsgDet, out iGoodCRCInd);
                        if (respMsg != null)
                        {
                            testObj.MapPacketDetails(respMsg);
                            iPrevInd = respMsg.MsgInd;

                            if (respMsg.msgType == MsgType.ACCEPT)
                            {
                                // The Accept becomes the anchor for the next lookup, which passes
                                // false as its last argument and expects PS_RDY.
                                reqPdoMsg = respMsg;
                                // the control comes here in case DUT returned the "Accept" message
                                valMsgDet = new ValidateMsgSeq(MsgType.ACCEPT, false);
                                respMsg = objHelperclass.GetPDMsgResponseFromList(msgList, reqPdoMsg.MsgInd + 1, valMsgDet, out iGoodCRCInd, false);

                                if (respMsg != null)
                                {
                                    testObj.MapPacketDetails(respMsg);
                                    iPrevInd = respMsg.MsgInd;


                                    if (respMsg.msgType == MsgType.PS_RDY) //Response received from DUT for accepted Request Message
                                    {
                                        double dStartTime = 0;
                                        double dStopTime = 0;
                                        double dTimeInMS = 0;
                                        double dAvgMax = 0.0, dAvg = 0.0, dPklevel = 0.0;
                                        double dMinMargin = 0.0, dMaxMargin = 0.0;
                                        // The VBUS averaging window spans the PS_RDY message
                                        // itself, from its start time to its stop time.
                                        dStartTime = respMsg.dStartTime;
                                        dStopTime = respMsg.dStopTime;
                                        dTimeInMS = dStopTime - dStartTime;
                                        // Asks for ADC data up to the window end plus 1 to be read
                                        // before the average is taken.
                                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dStopTime + 1);
                                        // Only the average is judged; the peak and max-average
                                        // outputs are not used below.
                                        dAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dStartTime, dTimeInMS, out dPklevel, out dAvgMax, true);

                                        // A PDO of exactly 5.0 V is checked first and gets the
                                        // fixed 4.75 V to 5.5 V window, whatever its supply type.
                                        if (onlyPDOs[istr].Voltage == 5.0)//fixed 5V
                                        {
                                            dMinMargin = 4.75;
                                            dMaxMargin = 5.5;
                                        }
                                        else
                                        {
                                            // For PPS the lower bound starts from MinVoltage and
                                            // the upper bound from Voltage, each widened by 5% of
                                            // Voltage. MinVoltage 3.3 and Voltage 11 give 2.75 V
                                            // to 11.55 V.
                                            if (onlyPDOs[istr].supplytype == PowerSupplyType.PPS)
                                            {
                                                dMinMargin = onlyPDOs[istr].MinVoltage - onlyPDOs[istr].Voltage * 0.05;
                                                dMaxMargin = onlyPDOs[istr].Voltage + onlyPDOs[istr].Voltage * 0.05;
                                            }
                                            else
                                            {
                                                // Other supplies get plus or minus 5% around
                                                // Voltage, so a 9 V PDO gives 8.55 V to 9.45 V.
                                                dMinMargin = onlyPDOs[istr].Voltage - onlyPDOs[istr].Voltage * 0.05;
                                                dMaxMargin = onlyPDOs[istr].Voltage + onlyPDOs[istr].Voltage * 0.05;
                                            }

                                        }

                                        string strFailureMsg = String.Format("Vbus range is not proper: {0}. Expected Range is : {1}V to {2}V", dAvg.ToString("#.###"),
                                                                            dMinMargin.ToString("#.###"), dMaxMargin.ToString("#.###")) + " .Checkc vbus voltage from "
                                                                            + ModuleHelper.FormatTime(dStartTime, Units.SEC) + " to " + ModuleHelper.FormatTime(dStopTime, Units.SEC);

                                        // Both bounds are inclusive.
                                        if (dAvg >= dMinMargin && dAvg <= dMaxMargin) subTestObj.UpdateTestResult(TestResult.PASS);
                                        else if (dAvg <= 0.0)
                                        {
                                            // An average of zero or below is treated as no VBUS
                                            // samples captured for the window, so it is reported
                                            // as a setup problem rather than out of range.
                                            subTestObj.UpdateTestResult(TestResult.LAB_FAIL);
                                            subTestObj.UpdateTestDesc("Voltage value is not captured for the particular time stamp. Please rerun the test case.");
                                        }
                                        else
                                        {
                                            subTestObj.UpdateTestResult(TestResult.FAIL);
                                            subTestObj.UpdateTestDesc(strFailureMsg);
                                        }
                                    }
                                    else if ((respMsg.msgType == MsgType.HARD_RESET) || (respMsg.msgType == MsgType.SOFT_RESET))
                                        continue; // a reset leaves this PDO out of the results
                                    else
                                    {
                                        subTestObj.UpdateTestResult(TestResult.FAIL);
                                        subTestObj.UpdateTestDesc("DUT sent " + respMsg.msgType.DeclaredName() + " instead of PS_Rdy");
                                    }
                                }
                                else
                                {
                                    subTestObj.UpdateTestResult(TestResult.FAIL);
                                    subTestObj.UpdateTestDesc("No response from DUT after Accept");
                                }
                            }
                            else if ((respMsg.msgType == MsgType.HARD_RESET) || (respMsg.msgType == MsgType.SOFT_RESET))
                                continue; // a reset leaves this PDO out of the results
                            else
                            {
                                subTestObj.UpdateTestResult(TestResult.FAIL);
                                subTestObj.UpdateTestDesc("DUT sent " + respMsg.msgType.DeclaredName() + " for Request");
                            }
                        }
                        else
                        {
                            subTestObj.UpdateTestResult(TestResult.FAIL);
                            subTestObj.UpdateTestDesc("DUT failed to respond for Request");
                        }
                    }
                    else //Failed to send Request
                    {

                        // No matching tester request was found for this PDO, and iPrevInd is left
                        // unchanged, so the next PDO searches from the same point.
                        subTestObj.UpdateTestResult(TestResult.LAB_FAIL);
                        subTestObj.UpdateTestDesc("Tester failed to send request with PDO: " + istr + ".");
                    }

                    // Every PDO that did not hit a reset's continue adds exactly one sub-result.
                    testObj.AddTest(subTestObj);
                }
            }
            catch (Exception ex)
            {
                // An exception here ends the loop, so later PDOs get no sub-result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine->ExecuteSourcetests() " + ex);
            }
        }
        #endregion

        #region Electrical

        /// <summary>
        /// Gets the tester request command that is sent to DUT.
        /// </summary>
        /// <param name="iPktIndex">Index of captured data packet in the CC line.</param>
        /// <returns>data packet</returns>
        private PDMessage Get_Group_Cmd_Pkt(int iPktIndex)
        {
            PDMessage clPktDet = null;
            PDMessage Pkt = null; // For storing Packet
            int iInd = -1;

            try
            {
                // GetAssertionMsgs is read again on each pass, both for Count and for the element.
                for (int iCurInd = 0; iCurInd < objTstrComm.m_StrmSrv.GetAssertionMsgs.Count; iCurInd++)
                {
                    Pkt = objTstrComm.m_StrmSrv.GetAssertionMsgs[iCurInd];
                    // iInd starts at -1, so the first GROUP_CMD becomes 0, and iPktIndex 1 returns
                    // the second GROUP_CMD in the list.
                    if (Pkt.msgType == MsgType.GROUP_CMD)
                        iInd++;
                    // The comparison runs on every message, not only on GROUP_CMD ones, so with
                    // iPktIndex -1 the first message is returned if it is not a GROUP_CMD. When
                    // there are fewer GROUP_CMD messages than asked for, the loop ends and null is
                    // returned.
                    if (iInd == iPktIndex) return objTstrComm.m_StrmSrv.GetAssertionMsgs[iCurInd];
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine->Get_Group_Cmd_Pkt() " + ex);
            }
            return clPktDet;
        }
        #endregion

        #region Framing
        /// <summary>
        /// Validates the framing test. Tester is assumed to use a set of different SOP command for each packets
        /// </summary>
        /// <param name="testObj">Results object for framing test cases</param>
        /// <param name="msglist">List of messages captured for framing test</param>
        public void ValidateSOP_Framing_Test(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {
                // Pass iMsgCnt requires the tester's (iMsgCnt+1)-th counted attention to be
                // answered by GoodCRC. The whole list is rescanned from the start on every pass.
                for (int iMsgCnt = 0; iMsgCnt < 210; iMsgCnt++)
                {
                    int iCurrInd = iMsgCnt;
                    bool bIsReceived = false;
                    bool bGoodCRCReceived = false;
                    int iActRespInd = 0;

                    for (int iInd = 0; iInd < msglist.Count; iInd++)
                    {
                        // Only tester-sent ExSa_VDM_Attn messages are considered, and one at the
                        // very end of the list has no following message and is never checked.
                        if ((msglist[iInd].msgType == MsgType.ExSa_VDM_Attn) && (msglist[iInd].IsTesterMsg == true))
                        {
                            // This flag only records that a tester attention was seen at all, and
                            // it drives the LAB_FAIL check below.
                            bGoodCRCReceived = true;
                            if ((iInd + 1) < msglist.Count)
                            {
                                // An attention followed directly by another ExSa_VDM_Attn, from
                                // either side, is skipped without advancing the counter, so in a
                                // run of attentions only the last one counts.
                                if (msglist[iInd + 1].msgType == MsgType.ExSa_VDM_Attn)
                                    continue;

                                // A reset right after any counted tester attention fails the whole
                                // test at once, even one before the attention this pass is looking
                                // for.
                                if (msglist[iInd + 1].msgType == MsgType.SOFT_RESET || msglist[iInd + 1].msgType == MsgType.HARD_RESET
                                    || msglist[iInd + 1].msgType == MsgType.CABLE_RESET)
                                {
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("UUT sent  unexpected message(" + msglist[iInd + 1].msgType.DeclaredName() + " ). Please verify the protocol capture and confirm failure");
                                    return;
                                }

                                // Skips the first iCurrInd counted attentions. For iCurrInd 2, the
                                // first two move the counter from 0 to 2 and the third is checked.
                                // Once the counter reaches iCurrInd, an attention not followed by
                                // GoodCRC does not stop the scan, and the next one is checked in
                                // its place.
                                if (iActRespInd < iCurrInd)
                                {
                                    iActRespInd++;
                                    continue;
                                }

                                if (msglist[iInd + 1].msgType == MsgType.GoodCRC)
                                {
                                    bIsReceived = true;
                                    break;
                                }
                            }
                        }
                    }
                    // No tester attention at all means the capture does not hold the expected
                    // traffic.
                    if (bGoodCRCReceived == false)
                    {
                        testObj.UpdateTestResult(TestResult.LAB_FAIL);
                        testObj.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.");
                        return;
                    }

                    // The description counts attentions from 1, so a miss on pass 0 is reported as
                    // (1).
                    if (bIsReceived == false)
                    {
                        string str = "DUT";


                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc(str + " failed to respond GoodCRC for (" + (iCurrInd + 1) + ") " + MsgType.ExSa_VDM_Attn.DeclaredName() + " message");
                        return;

                    }

                    // PASS is written again after each successful pass, while a failing pass
                    // returns before reaching this line and writes its own verdict.
                    testObj.UpdateTestResult(TestResult.PASS);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine->ValidateSOP_Framing_Test() " + ex);
            }

        }

        #endregion

        #region Commands
        /// <summary>
        /// Gets the tester message packet for Non PD like configuration such as Type C v1.2, Type C v1.5, High VCONN, USB SUSPEND and VBUS detach.
        /// </summary>
        /// <param name="cntlConfigEnum">Configuration required.</param>
        /// <param name="uiTxTimer">Specifies the time in MS.</param>
        private FwMsgCfg Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum cntlConfigEnum, uint uiTxTimer = 500u)
        {
            // Like GetTypeC_Cfg_Commands, this disables tester communication and copies
            // objTester.m_databuffer_PDC after the configuration call, so that call must come
            // first.
            objTester.IsTesterCommEn = false;
            FwMsgCfg msg = null;
            try
            {
                // Here the message is created inside the try, so a throw from the constructor
                // returns null. A throw from SetControllerConfiguration returns the message with
                // neither TxTimer set nor the buffer appended.
                msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetControllerConfiguration(cntlConfigEnum);
                msg.TxTimer = uiTxTimer;
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD3_CTS_Factory-> ConfigureDetach()" + ex);
            }

            return msg;
        }

        /// <summary>
        /// Verifies PR swap
        /// </summary>
        public PDMessage Validate_PR_Swap_Sequence(PDTestResult testObj, out bool bProceedTstCase)
        {
            PDMessage respMsg = null;
            bProceedTstCase = false;
            try
            {
                ValidateMsgSeq valMsgDet = null;
                PDMessage reqMsg = null;
                List<PDMessage> msglist = objTstrComm.m_StrmSrv.GetCCLineMsg;

                // Sends PR_SWAP and waits for the message count to change before searching the
                // capture.
                objTester.SendCommand(new PDCommandParameter(MsgType.PR_SWAP));
                objTstrComm.VerifyChangeInMsgCount(1, 50, 4);

                valMsgDet = new ValidateMsgSeq(MsgType.PR_SWAP, true);
                // The tester's PR_SWAP is searched from m_iCurrentMsgListIndex, so that field must
                // point at or before where this exchange begins.
                reqMsg = objHelperclass.GetPDMsgFromList(msglist, valMsgDet, m_iCurrentMsgListIndex);
                if (reqMsg == null)
                {
                    testObj.UpdateTestDesc("Tester failed to send PR_Swap");
                    testObj.UpdateTestResult(TestResult.LAB_FAIL);
                    bProceedTstCase = false;
                }
                else
                {
                    testObj.MapPacketDetails(reqMsg);

                    int goodCRCind = 0;

                    // Lookups in this method are given criteria for the message just found, and
                    // the returned message is checked as the one that follows it.
                    PDMessage result = objHelperclass.GetPDMsgResponseFromList(msglist, reqMsg.MsgInd + 1, valMsgDet, out goodCRCind);
                    if (result != null)
                    {
                        testObj.MapPacketDetails(result);

                        // Accept is the only outcome that sets bProceedTstCase true and returns a
                        // message. Every other path returns null unless the Wait handling below
                        // later finds an Accept.
                        if (result.msgType == MsgType.ACCEPT)
                        {
                            bProceedTstCase = true;
                            respMsg = result;
                        }
                        else if (result.msgType == MsgType.SW_NOT_SUPPORTED || result.msgType == MsgType.REJ_CMD)
                        {
                            // Reject and Not_Supported both mean the DUT does not support the
                            // swap, which is recorded as NOT_SUPPORTED rather than FAIL.
                            testObj.UpdateTestResult(TestResult.NOT_SUPPORTED);
                            testObj.UpdateTestDesc("DUT doesnot support PR_Swap");
                        }
                        else if (result.msgType == MsgType.WAIT_REQ)
                        {
                            int Retrycnt = 0;
                            // A Wait starts a state machine in ST_3, which reads what follows the
                            // Wait. A retried PR_SWAP leads to ST_2, which judges the DUT's
                            // answer, and a VCONN_SWAP leads to ST_4, which judges its reply. From
                            // there ST_5 looks for PS_RDY after an accepted VCONN_SWAP, and ST_1
                            // waits for the next PR_SWAP attempt.
                            PR_SWAP_VALIDATION nextstates = PR_SWAP_VALIDATION.ST_3;

                            ValidateMsgSeq retryEval = new ValidateMsgSeq(MsgType.WAIT_REQ);
                            PDMessage nextMsg = null;
                            PDMessage candidatenext = null;
                            bool bPRswaporVConn = false;
                            bool bRespFromTester = false;
                            // A state that finds a message sets iInd to its MsgInd - 1, so the
                            // loop increment lands on that message, while a state that finds
                            // nothing keeps its state and moves one position on. If the list runs
                            // out before ST_Exit, the final return runs with respMsg as it stands.
                            for (int iInd = result.MsgInd; iInd < msglist.Count; iInd++)
                            {
                                switch (nextstates)
                                {
                                    case PR_SWAP_VALIDATION.ST_1:

                                        // Retrycnt is never reset, so it counts every ST_1 pass in
                                        // this call, including passes made after re-entering ST_1.
                                        Retrycnt++;

                                        // After a completed VCONN_SWAP the lookup anchors on
                                        // PS_RDY from the side recorded in ST_5, with the last
                                        // argument inverted. After a rejected VCONN_SWAP it
                                        // anchors on Reject.
                                        if (bPRswaporVConn)
                                        {
                                            retryEval = new ValidateMsgSeq(MsgType.PS_RDY, bRespFromTester);
                                            nextMsg = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind, !bRespFromTester);
                                        }
                                        else
                                        {
                                            retryEval = new ValidateMsgSeq(MsgType.REJ_CMD);
                                            nextMsg = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind);
                                        }


                                        if (nextMsg == null)
                                        {
                                            // Four ST_1 passes without a match end the sequence as
                                            // FAIL, while fewer leave the state at ST_1 so the
                                            // next position is tried.
                                            if (Retrycnt > 3)
                                            {
                                                testObj.UpdateTestResult(TestResult.FAIL);
                                                testObj.UpdateTestDesc("Retry count exceeds the limit");
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else
                                        {
                                            // The message mapped here is the one at the current
                                            // position, not nextMsg.
                                            testObj.MapPacketDetails(msglist[iInd]);
                                            if (nextMsg.msgType == MsgType.PR_SWAP)
                                            {
                                                // Any message found other than PR_SWAP ends the
                                                // sequence as a tester setup problem.
                                                iInd = nextMsg.MsgInd - 1;
                                                nextstates = PR_SWAP_VALIDATION.ST_2;
                                            }
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                                testObj.UpdateTestDesc("Tester failed to initialize PR_Swap");
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        break;

                                    case PR_SWAP_VALIDATION.ST_2:
                                        // Judges the DUT's answer to a retried PR_SWAP sent by the
                                        // tester.
                                        retryEval = new ValidateMsgSeq(MsgType.PR_SWAP, true);
                                        candidatenext = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind);

                                        if (candidatenext != null)
                                        {
                                            testObj.MapPacketDetails(candidatenext);
                                            iInd = candidatenext.MsgInd - 1;
                                            // Reject, Not_Supported, Accept and Wait each leave
                                            // this state, while any other reply keeps ST_2 with
                                            // the scan moved to that message.
                                            if (candidatenext.msgType == MsgType.REJ_CMD || candidatenext.msgType == MsgType.SW_NOT_SUPPORTED)
                                            {
                                                testObj.UpdateTestResult(TestResult.NOT_SUPPORTED);
                                                testObj.UpdateTestDesc("DUT doesnot support PR_Swap");
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                            else if (candidatenext.msgType == MsgType.ACCEPT)
                                            {
                                                bProceedTstCase = true;
                                                respMsg = candidatenext;
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                            else if (candidatenext.msgType == MsgType.WAIT_REQ)
                                                nextstates = PR_SWAP_VALIDATION.ST_3;
                                        }
                                        else
                                        {
                                            // No reply at all to the retried PR_SWAP is a DUT
                                            // failure.
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT failed to respond for PR_Swap");
                                            nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        break;

                                    case PR_SWAP_VALIDATION.ST_3:
                                        // Makes two lookups anchored on Wait, the first with the
                                        // default last argument and the second passing false. The
                                        // first result wins when both are found.
                                        retryEval = new ValidateMsgSeq(MsgType.WAIT_REQ);
                                        nextMsg = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind);

                                        candidatenext = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind, false);
                                        if (nextMsg != null)
                                        {
                                            testObj.MapPacketDetails(nextMsg);
                                            iInd = nextMsg.MsgInd - 1;
                                            if (nextMsg.msgType == MsgType.PR_SWAP)
                                                nextstates = PR_SWAP_VALIDATION.ST_2;
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                                testObj.UpdateTestDesc("Unexpected response");
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else if (candidatenext != null)
                                        {
                                            testObj.MapPacketDetails(candidatenext);
                                            iInd = candidatenext.MsgInd - 1;
                                            // Only VCONN_SWAP is accepted from the second lookup.
                                            // If neither lookup finds anything, the state stays
                                            // ST_3 and the scan moves on one position.
                                            if (candidatenext.msgType == MsgType.VCONN_SWAP)
                                                nextstates = PR_SWAP_VALIDATION.ST_4;
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                                testObj.UpdateTestDesc("Unexpected response");
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        break;

                                    case PR_SWAP_VALIDATION.ST_4:
                                        // The VCONN_SWAP reply picks the path: Reject returns to
                                        // ST_1 to wait for the next PR_SWAP, and Accept moves to
                                        // ST_5 to wait for PS_RDY.
                                        retryEval = new ValidateMsgSeq(MsgType.VCONN_SWAP);
                                        nextMsg = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind);

                                        if (nextMsg != null)
                                        {
                                            testObj.MapPacketDetails(nextMsg);
                                            iInd = nextMsg.MsgInd - 1;
                                            if (nextMsg.msgType == MsgType.REJ_CMD)
                                            {
                                                nextstates = PR_SWAP_VALIDATION.ST_1;
                                                bPRswaporVConn = false;
                                            }
                                            else if (nextMsg.msgType == MsgType.ACCEPT)
                                                nextstates = PR_SWAP_VALIDATION.ST_5;
                                            else
                                            {
                                                testObj.UpdateTestDesc("Unexpected response for Vconn swap");
                                                testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else //Tester didn't respond
                                        {
                                            testObj.UpdateTestDesc("Tester failed to respond for VConn swap");
                                            testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                            nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        break;

                                    case PR_SWAP_VALIDATION.ST_5:
                                        // Both lookups use the same Accept criteria, once with the
                                        // default last argument and once with false. When both
                                        // find a message, the second one is used.
                                        retryEval = new ValidateMsgSeq(MsgType.ACCEPT, true);
                                        candidatenext = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind);

                                        retryEval = new ValidateMsgSeq(MsgType.ACCEPT, true);
                                        nextMsg = objHelperclass.GetPDMsgResponseFromList(msglist, iInd + 1, retryEval, out goodCRCind, false);

                                        if ((candidatenext != null) || (nextMsg != null))
                                        {
                                            PDMessage pkt = candidatenext;
                                            if (nextMsg != null)
                                                pkt = nextMsg;

                                            testObj.MapPacketDetails(pkt);
                                            iInd = pkt.MsgInd - 1;

                                            // Records which side sent PS_RDY, so ST_1 anchors its
                                            // next lookup on a PS_RDY from that same side.
                                            if (pkt.msgType == MsgType.PS_RDY)
                                            {
                                                bPRswaporVConn = true;
                                                nextstates = PR_SWAP_VALIDATION.ST_1;
                                                bRespFromTester = pkt.IsTesterMsg;
                                            }
                                            else
                                            {
                                                testObj.UpdateTestDesc("Unexpected response for Vconn swap");
                                                testObj.UpdateTestResult(TestResult.LAB_FAIL);
                                                nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else
                                        {
                                            testObj.UpdateTestDesc("DUT failed to send PS_RDY for Vconn swap");
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            nextstates = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        break;
                                    // ST_Exit is only seen on the loop pass after a state sets it.
                                    // If that happens at the last position, the loop ends and the
                                    // final return gives the same respMsg.
                                    case PR_SWAP_VALIDATION.ST_Exit:
                                        return respMsg;
                                }
                            }


                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("Unexpected response for PR_Swap");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT failed to respond for PR_Swap");
                    }
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicTestEngine->TD_PD_CP_E1_PSSourceOffTimer_Deadline() " + ex);
            }
            return respMsg;
        }

        /// <summary>
        /// Waits for at least iExpPktCnt new CC-line messages. It makes an initial wait of
        /// iInitTimeoutSecs, then checks once per polling delay for up to iEstTimeSecs + 1 delays,
        /// returning true as soon as the count is reached and false otherwise.
        /// </summary>
        public bool VerifyChgInMsgCnt(int iInitTimeoutSecs, int iExpPktCnt, int iEstTimeSecs)
        {
            bool bMsgSts = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CCLine Read Started :" + DateTime.Now.ToString());
                // The baseline is taken before the initial wait, so messages that arrive during it
                // count toward the target. An iExpPktCnt of zero or less returns true on the first
                // check.
                int iMsgCntPrev = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                int iExitCnt = 0;
                int iTimeDelay = 1000;
                // Seconds are scaled by the same 1000 used as the per-poll delay.
                objTstrComm.WaitFor(iInitTimeoutSecs * iTimeDelay);

                do
                {
                    if (objTstrComm.m_StrmSrv.GetCCLineMsg.Count >= (iMsgCntPrev + iExpPktCnt))
                    {
                        bMsgSts = true;
                        break;
                    }
                    objTstrComm.WaitFor(iTimeDelay);
                    iExitCnt++;
                    // The count is checked before each delay, so iEstTimeSecs 4 gives five checks
                    // and five delays, and messages that arrive during the last delay are never
                    // checked.
                    if (iExitCnt > iEstTimeSecs)
                    {
                        break;
                    }
                }
                while (true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicEngine-> VerifyChgInMsgCnt()" + ex);
            }
            return bMsgSts;
        }
        #endregion
    }
    #endregion
}
