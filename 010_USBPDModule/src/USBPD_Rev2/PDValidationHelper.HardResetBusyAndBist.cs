/*
 * Checks captured USB PD traffic held by the stream service. It polls the CC-line message list for
 * an expected count and finds GoodCRC and data packets relative to a given message. It also counts
 * VDM Busy retries across a span of atomic message sequences (AMS), checks timing gaps and field
 * values of Request and Manufacturer Info messages, and measures peak-to-peak voltage on the raw
 * CC waveform after a BIST message. The methods read shared state from m_StrmServ or
 * DataStrmService: the CC-line message list, the port A AMS list and the total message list. They
 * report outcomes by calling UpdateTestResult and UpdateTestDesc on the PDTestResult they are
 * given. An AMS points at its messages through the ObtainedPDMsgIndex of its expected elements,
 * and that value is used directly as an index into TotalmsgList or the supplied list. Most methods
 * catch and log exceptions, so callers then receive the method's starting value, such as null,
 * false, 0 or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System.Windows.Forms;
using TestCaseHelper;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {   
        #region Functions
        /// <summary>
        /// Sleeps for iInitTimeoutSecs plus iEstTimeSecs seconds, then polls the CC-line message
        /// list once per second until it holds at least iExpPktCnt messages. It returns true as
        /// soon as that count is reached. Example: 2, 4, 3 gives a 5 s wait and then at most 4
        /// checks with a 1 s wait after each, because the loop exits once pollCount reaches 4.
        /// </summary>
        public bool VerifyChangeInMsgCount(int iInitTimeoutSecs, int iExpPktCnt, int iEstTimeSecs)//Send
        {
            // This stays zero until after the loop, so the threshold checked below is simply
            // iExpPktCnt messages in the whole list.
            int iInitialGoodcrcCnt = 0;
            bool bResult = false;
            try
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Min, "CCLine Read Started :" + DateTime.Now.ToString());
                int iInitialMsgCnt = iInitialGoodcrcCnt;
                int pollCount = 0;
                int mili = 1000;
                // Both waits finish before the first check, so a list that is already full still
                // costs the full initial delay.
                WaitFor(iInitTimeoutSecs * mili);    //Wait for Current initiator response
                WaitFor(iEstTimeSecs * mili);        //Wait for PPS and Tester response
                while (true)
                {
                    if (m_StrmServ.GetCCLineMsg.Count >= (iInitialGoodcrcCnt + iExpPktCnt))
                    {
                        bResult = true;
                        break;
                    }

                    //Adding additional delay for PPS test 
                    WaitFor(1000);

                    // pollCount is compared with iEstTimeSecs only after a check fails, so there
                    // are iEstTimeSecs + 1 checks in total.
                    pollCount++;
                    if (pollCount > iEstTimeSecs)
                        break;
                }
                iInitialGoodcrcCnt = m_StrmServ.GetCCLineMsg.Count;
            }
            catch (Exception e)
            {
                // A failure while reading the list is reported as false, the same as a timeout.
                bResult = false;
                LogExceptionIntoDebugLogger(e);
            }
            return bResult;
        }
        //Gets the Goodcrc response for a particular index
        public PDMessage GetGoodCRC_AfterTstrInit(PDMessage InitMsg, PDMessage respMsg, PDTestResult objtestCase, double dMaxTime_s, bool ValidateTiming = false)
        {
            // Returns the first GoodCRC that the tester did not send, found at or after InitMsg's
            // position in the CC-line list. With ValidateTiming set, it also checks the gap
            // between that GoodCRC and respMsg.
            PDMessage goodcrc = null;
            try
            {
                // Stays 0 when InitMsg's global index is not in the CC-line list, so the GoodCRC
                // search then starts at the beginning of the list.
                int iStCCLine = 0;
                //Find the start index 
                for (int i = 0; i < m_StrmServ.GetCCLineMsg.Count; i++)
                {
                    if (m_StrmServ.GetCCLineMsg[i].ActualGlobalIndex == InitMsg.ActualGlobalIndex)
                    {
                        iStCCLine = i;
                        break;
                    }
                }
                //Find the message for goodcrc
                for (int i = iStCCLine; i < m_StrmServ.GetCCLineMsg.Count; i++)
                {
                    // The search begins at InitMsg's own position, and IsTesterMsg == false limits
                    // it to frames from the other side.
                    if (m_StrmServ.GetCCLineMsg[i].msgType == MsgType.GOOD_CRC && m_StrmServ.GetCCLineMsg[i].IsTesterMsg == false)
                    {
                        goodcrc = m_StrmServ.GetCCLineMsg[i];
                        break;
                    }
                }

                if (ValidateTiming)
                {
                    if (goodcrc == null)
                    {
                        // Only the timing path treats a missing GoodCRC as a failure. Without
                        // ValidateTiming, null is returned and nothing is written to the result.
                        objtestCase.UpdateTestDesc("Check the GoodCRC response of the DUT and confirm the failure, Tester message index :" + InitMsg.ActualGlobalIndex.ToString());
                        objtestCase.UpdateTestResult(TestResult.Fail);
                        return goodcrc;
                    }

                    // The absolute value makes the gap independent of which message comes first.
                    // The limits are passed as 0.025 and dMaxTime_s * 1000, both on the
                    // millisecond scale named in the inline notes.
                    double time = Math.Abs(respMsg.dStartTime - goodcrc.dStopTime);
                    ValidateTimeDiff(objtestCase, 0.025 /*tInterFrameGap min 25us*/, dMaxTime_s * 1000 /* convert to ms*/, time, true, "Response message is not sent after tInterFrameGap min but before tVDMReceiverResponse max", true);
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }

            return goodcrc;

        }
        /// <summary>
        /// Counts the successful AMSs named Busy_for_AMS in the half-open range [iStAMS, iSpAMS)
        /// whose response message is a VDM Busy. The count is returned, and the test is marked
        /// failed once it reaches PDSpecLimits.nBusyCount.
        /// </summary>
        public int BUSY_VDMCmdTypeRetry(PDTestResult objtestCase, int iStAMS, int iSpAMS, AMSName Busy_for_AMS)
        {
            int nCount = 0;
            try
            {
                for (int ams = iStAMS; ams < iSpAMS; ams++)
                {
                    // Both conditions must hold, so failed or differently named AMSs in the range
                    // are skipped without being counted.
                    if (m_StrmServ.GetAMSList_PortA[ams].AMSCompletionStatus == AMSStatus.Successfull && m_StrmServ.GetAMSList_PortA[ams].m_AMSName == Busy_for_AMS)
                    {
                        // AmsElement[1] is taken as the response. An AMS with fewer than two
                        // expected elements throws here, and the count gathered so far is then
                        // returned after the exception is logged.
                        int iStInd = m_StrmServ.GetAMSList_PortA[ams].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage pdMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iStInd];
                        if (pdMsg.vdmCmdType == VDM_CMD_Type.VDM_BUSY)
                        {
                            nCount++;
                        }
                    }
                }
                // The count is returned whether or not it reached the limit, so callers can still
                // log it.
                if (nCount >= PDSpecLimits.nBusyCount)
                {
                    objtestCase.UpdateTestResult(TestResult.Fail);
                    objtestCase.UpdateTestDesc(string.Format("{0} didn't responded to {1} {2} command . Retry count is {3}", OriginType.Initiator.DeclaredName(), OriginType.Tester.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName(), nCount));
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);

            }
            return nCount;
        }
        /// <summary>
        /// Measures the gap from the end of msgStPkt to the start of msgSpPkt in milliseconds and
        /// writes it into the test description together with the expected window.
        /// </summary>
        public bool ValidateHardReset(PDTestResult tstObj, PDMessage msgStPkt, PDMessage msgSpPkt, double dExpTimeMin_ms, double dExpTimeMax_ms, string strDesc)
        {
            bool bResult = false;
            try
            {
                if (msgStPkt != null && msgSpPkt != null)
                {
                    // Start minus stop, so the value is negative if msgSpPkt begins before
                    // msgStPkt ends. Example: stop 1.2000 and start 1.2035 give 0.0035, which
                    // becomes 3.5 ms below.
                    double dTime = msgSpPkt.dStartTime - msgStPkt.dStopTime;
                    dTime = dTime * 1000;//Convert to ms

                    // "#0.###" prints at most three decimals, for example 3.5 or 0.125.
                    string str = " Obtained time difference is " + dTime.ToString("#0.###") + "ms, Expected time limit " + dExpTimeMin_ms.ToString("#0.###") + "ms to " + dExpTimeMax_ms.ToString("#0.###") + "ms";
                    tstObj.UpdateTestDesc(strDesc + " " + str);

                    if (dTime >= dExpTimeMin_ms && dTime <= dExpTimeMax_ms)
                        tstObj.UpdateTestResult(TestResult.Fail);
                    else
                        tstObj.UpdateTestResult(TestResult.Incomplete);
                }
                else
                {
                    // If either packet is missing, no timing is computed and the shared
                    // incomplete-capture text is used instead.
                    tstObj.UpdateTestResult(TestResult.Incomplete);
                    tstObj.UpdateTestDesc(PDValidationHelper.m_IncompleteErrDesc);
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }

            return bResult;
        }

        /// <summary>
        /// Method to get the index of dat msg associated with command message
        /// </summary>
        public PDMessage GetIndexOfGrpCmdPacket(List<PDMessage> pdMsgCollec, PDMessage curPdMsg, bool isPrev = false)
        {
            // Uses curPdMsg.ActualGlobalIndex directly as a list position, so pdMsgCollec must be
            // ordered so that position equals global index. Returns null when nothing matches or
            // the list is empty.
            PDMessage dataPkt = null;
            try
            {
                if (pdMsgCollec.Count > 0 && curPdMsg != null)
                {
                    // In backward mode the nearest earlier URL command group is skipped and the
                    // one before it is used. Example: URL commands at 10 and 20 with the current
                    // message at 25 select index 10.
                    if (isPrev)
                    {
                        int sIndex = curPdMsg.ActualGlobalIndex;
                        int cmdPktInd = -1;
                        int count = 0;
                        //Find the index of prev Url command message.
                        for (int i = sIndex - 1; i >= 0; i--)
                        {
                            PDMessage curpdMsg1 = pdMsgCollec[i];
                            if (curpdMsg1.msgTypeSec == MsgTypeSec.GRP_URL_CMD)
                            {
                                // count is 0 at the first match and only becomes 1 after it, so
                                // the nearest URL command is never chosen.
                                if (count == 1)
                                {
                                    cmdPktInd = curpdMsg1.ActualGlobalIndex;
                                    break;
                                }
                                count++;
                            }
                        }

                        // From the chosen command up to, but not including, the current message,
                        // the first data-specific packet is taken. URL command, URL response and
                        // unknown types are left out even when they belong to the data group.
                        if (cmdPktInd > -1) //Check if a URL Cmd packet is found or not.
                        {
                            //Going forward from the Url command Msg, find the first packet of data type (other than common command & response messages)
                            for (int i = cmdPktInd; i < sIndex; i++)
                            {
                                PDMessage curpdMsg1 = pdMsgCollec[i];
                                if (curpdMsg1.msgTypeSec == MsgTypeSec.GRP_DATA_SPECIFIC &&
                                    (curpdMsg1.msgType != MsgType.URL_CMD && curpdMsg1.msgType != MsgType.URL_RESPONSE &&
                                    curpdMsg1.msgType != MsgType.UNKNOWN_MSG))
                                {
                                    dataPkt = curpdMsg1;
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {
                        int sIndex = curPdMsg.ActualGlobalIndex;
                        int cmdPktInd = -1;
                        // The forward search includes the current message itself, so if curPdMsg
                        // is a URL command it is used as the anchor.
                        for (int i = sIndex; i < pdMsgCollec.Count; i++)
                        {
                            PDMessage curpdMsg1 = pdMsgCollec[i];
                            if (curpdMsg1.msgTypeSec == MsgTypeSec.GRP_URL_CMD)
                            {

                                cmdPktInd = curpdMsg1.ActualGlobalIndex;
                                break;
                            }
                        }

                        if (cmdPktInd > -1) //Check if a URL Cmd packet is found or not.
                        {
                            //Going forward from the Url command Msg, find the first packet of data type (other than common command & response messages)
                            for (int i = cmdPktInd; i < pdMsgCollec.Count; i++)
                            {
                                PDMessage curpdMsg1 = pdMsgCollec[i];
                                if (curpdMsg1.msgTypeSec == MsgTypeSec.GRP_DATA_SPECIFIC &&
                                    (curpdMsg1.msgType != MsgType.URL_CMD && curpdMsg1.msgType != MsgType.URL_RESPONSE &&
                                    curpdMsg1.msgType != MsgType.UNKNOWN_MSG))
                                {
                                    dataPkt = curpdMsg1;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return dataPkt;
        }
        /// <summary>
        /// Returns the global index of the first command-group message at or after the AMS's first
        /// message, or -1 if there is none or curAMS is null. With isFWImplementation set, an HTTP
        /// service command or response group counts as a match; otherwise only a URL command group
        /// does.
        /// </summary>
        public int GetIndexOfGrpCmdPacket(List<PDMessage> pdMsgCollec, AtomicMessageSequence curAMS, bool isFWImplementation)
        {
            int cmdPktInd = -1;
            //Check if there is any Packet in Req, which is an URL CMD           
            if (curAMS != null)
            {
                // There is no try/catch here, so a missing element or an index past the list end
                // throws to the caller.
                int index = curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                for (int i = index; i < pdMsgCollec.Count; i++)
                {
                    PDMessage curpdMsg1 = pdMsgCollec[i];
                    if (isFWImplementation)
                    {
                        if (curpdMsg1.msgTypeSec == MsgTypeSec.GRP_HTTP_SERVICE_CMD ||
                            curpdMsg1.msgTypeSec == MsgTypeSec.GRP_HTTP_SERVICE_RESP)
                        {
                            cmdPktInd = curpdMsg1.ActualGlobalIndex;
                            break;
                        }
                    }
                    else
                    {
                        if (curpdMsg1.msgTypeSec == MsgTypeSec.GRP_URL_CMD)
                        {
                            cmdPktInd = curpdMsg1.ActualGlobalIndex;
                            break;
                        }
                    }

                }
            }

            return cmdPktInd;
        }
        /// <summary>
        /// Finds a C_Port_Cap AMS on SOP within [iStAMS, iSpAMS) through GetDesiredAMS. It then
        /// checks that the AMS's first message is a Request whose first PDO carries
        /// UpstreamPortRequestType 1. Each mismatch or absence marks the test Incomplete instead of
        /// failed.
        /// </summary>
        public void ValidateReqMsgFields(PDTestResult testResult, int iStAMS, int iSpAMS, List<PDMessage> msgList)
        {
            try
            {
                GetDesiredAMS_Param amsParamObj = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.C_Port_Cap, SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence ams = GetDesiredAMS(amsParamObj, true, 0, AMSStatus.Successfull, false, true, AMSStatus_Secondary.Asynchronous);
                if (ams != null)
                {
                    int index = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage pdMsg = msgList[index];
                    if (pdMsg != null && pdMsg.msgType == MsgType.REQUEST)
                    {
                        // Only PdoList[0] is checked. A Request with no PDOs throws, and the
                        // exception is only logged.
                        PDOElement curPdo = pdMsg.PdoList[0].GetPDOElement(PDOEnum.UpstreamPortRequestType);
                        if (curPdo.ParamValue != 1)
                        {
                            testResult.UpdateTestResult(TestResult.Incomplete);
                            testResult.UpdateTestDesc(string.Format("Mismatch in {0} Expected: {1} and obtained: {2}", curPdo.PdoType.DeclaredName(), 1, curPdo.ParamValue));
                        }
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.Incomplete);
                        testResult.UpdateTestDesc(string.Format("Tester initiated {0} instead of {1}", pdMsg.msgType.DeclaredName(), MsgType.REQUEST.DeclaredName()));
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Incomplete);
                    testResult.UpdateTestDesc(string.Format("No {0} found after PDC", MsgType.REQUEST.DeclaredName()));
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Min, "ValidateReqMsgFields -->>" + e);
            }
        }
        /// <summary>
        /// Derives a reference time by searching back from the message start with
        /// GetClockTickForValue_InReverse and converting that tick to seconds. It then checks that
        /// the message start minus this time lies between 0 and tFirstSourceCap_Max on the
        /// millisecond scale.
        /// </summary>
        public void ValidatetFirstSourceCapTimer(PDMessage pdMsg, PDTestResult testCaseResult)
        {
            long dVBUsTime = GetClockTickForValue_InReverse(3, pdMsg.dStartTime, 1, 4.5, false);
            double tStartTime = GetTimeForTicks(dVBUsTime);
            double tFirstTime = pdMsg.dStartTime - tStartTime;

            // The obtained time is rounded to 4 decimals for the description only.
            // ValidateTimeDiff receives the unrounded value.
            testCaseResult.UpdateTestDesc("start time: " + pdMsg.dStartTime + " VBusUp time: " + tStartTime + "s Obt time:" + Math.Round(tFirstTime, 4) + "s ");
            ValidateTimeDiff(testCaseResult, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, tFirstTime, true);

        }
        /// <summary>
        /// Takes the first expected message of the AMS and searches TotalmsgList from the next
        /// global index onward for a message that matches the Discover Identity VDM criteria in
        /// valObj. Returns null if there is no match or an exception occurs.
        /// </summary>
        public PDMessage CheckRespMessageForAMS(AtomicMessageSequence amsCurrent)
        {
            PDMessage vdmBusy = null;
            try
            {

                int idx = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage msgExp = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[idx];
                // The criteria are the Discover Identity command with VDM_Req type on SOP and a
                // Vendor Defined message type. The other arguments are passed through to the
                // validation object as shown.
                ValidateMsgSeq valObj = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.VDM_Req, true, 0, SOP_TYPE.SOP, 0, MsgType.VENDOR_DEFINED);
                int i = 0;
                //Check for the vdmBusy
                vdmBusy = objHelper.GetPDMsgResponseFromList(m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList, msgExp.ActualGlobalIndex + 1, valObj, out i, true, true);
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Min, "CheckRespMessageForAMS -->>" + err);
            }
            return vdmBusy;
        }
        /// <summary>
        /// Expects a Manufacturer Info reply to carry a VID of 0xFFFF and a PID of 0 in its second
        /// PDO. Each match records NA, and each mismatch or missing field records Fail with the
        /// obtained value in hexadecimal.
        /// </summary>
        public void Validate_VID_ManufactureRsp(PDTestResult ObjAddCheck, PDMessage resMsg)
        {
            try
            {
                ObjAddCheck.MapPacketDetails(resMsg, null, null, false);

                // Any other message type gets only the packet mapping above, and no result is
                // written.
                if (resMsg.msgType == MsgType.MANFINFO)
                {
                    // Fewer than two PDOs means PdoList[1] does not exist, so neither field is
                    // read.
                    if (resMsg.PdoList.Count < 2)
                    {
                        ObjAddCheck.UpdateTestDesc("Invalida data inside Manufacture Info");
                        ObjAddCheck.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        PDOElement val = resMsg.PdoList[1].GetPDOElement(PDOEnum.VID_DataField);
                        if (val != null)
                        {
                            if (val.DecValue == 0xFFFF)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.NA);
                            }
                            else
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                ObjAddCheck.UpdateTestDesc("VID Field Exp:0xFFFF but Obt:" + val.ParamValue.ToString("X"));
                            }
                        }
                        else
                        {
                            ObjAddCheck.UpdateTestDesc("Check the VID value in Manufacture Info Response");
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                        }

                        // The PID check runs even after the VID check has failed, so both outcomes
                        // are written in turn.
                        val = resMsg.PdoList[1].GetPDOElement(PDOEnum.PIDSourceManufactureInfo);
                        if (val != null)
                        {
                            if (val.DecValue == 0)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.NA);
                            }
                            else
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                ObjAddCheck.UpdateTestDesc(val.PdoType.DeclaredName() + " Exp:0x0000 but Obt:" + val.ParamValue.ToString("X"));
                            }
                        }
                        else
                        {
                            ObjAddCheck.UpdateTestDesc("Check the PID value in Manufacture Info Response");
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Min, "Validate_VID_ManufactureRsp -->>" + e);
            }
        }
        /// <summary>
        /// Walks the AMSs that follow amsCurrent up to iSpAMS, counting consecutive VDM_BUSY
        /// sequences, and returns the last response message it looked up. busyCount receives the
        /// count, and a non-Busy AMS that appears before 10 retries marks the test failed.
        /// </summary>
        public PDMessage BusySeqCheck(PDTestResult objtestResult, int iSpAMS, AtomicMessageSequence amsCurrent, ref int busyCount)
        {
            List<AtomicMessageSequence> amslist = DataStrmService.GetAMSList_PortA;
            int retryCount = 0;
            PDMessage retPdMsg = null;
            try
            {
                // The walk starts just after amsCurrent, so amsCurrent itself is never counted.
                int amsInd = amsCurrent.AmsIndex + 1;
                while (amsInd < iSpAMS)
                {
                    AtomicMessageSequence curams = DataStrmService.GetAMSList_PortA[amsInd];
                    if (curams.m_AMSName == AMSName.VDM_BUSY)
                    {
                        //counter for the vdmBusy
                        retryCount++;
                        // A Busy AMS with only one expected element has no response to inspect, so
                        // the walk stops there.
                        if (curams.ExpAMS.AmsElement.Count > 1)
                        {
                            //Check for the VDMCmdType in the second MsgCollc and obtain the same  
                            int index = curams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            retPdMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[index];
                            // A non-busy response ends the walk only when the retry limit has
                            // already been reached. Otherwise the walk moves on to the next AMS.
                            if (retPdMsg.vdmCmdType != VDM_CMD_Type.VDM_BUSY)
                            {
                                if (retryCount >= PDSpecLimits.nBusyCount)
                                    break;
                            }
                        }
                        else
                            break;
                    }
                    else
                    {
                        // Example: amsCurrent at 5, iSpAMS 9, AMSs 6 and 7 both VDM_BUSY with busy
                        // responses, and AMS 8 of another kind. retryCount is 2 when AMS 8 is
                        // reached, which is below 10, so the test fails and busyCount becomes 2.
                        if (retryCount < 10)
                        {
                            objtestResult.UpdateTestDesc(string.Format("Unexpected sequence between the VDM Busy AMS sequence, Check the AMS list between {0} to {1} index", amsCurrent.AmsIndex, iSpAMS));
                            objtestResult.UpdateTestResult(TestResult.Fail);
                        }
                        break;
                    }
                    amsInd++;
                }
                // This is skipped when an exception occurs, so busyCount then keeps the caller's
                // value.
                busyCount = retryCount;
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return retPdMsg;
        }
        #region Added for B8_V10_MM Section

        /// <summary>
        /// Returns the messages with the given SOP type from iStartIndexOfBist up to and including
        /// iEndIndex, stopping at the list end. Example: start 3 and end 5 check indices 3, 4 and
        /// 5.
        /// </summary>
        public List<PDMessage> GetSoptypeMsgsFwCfg(List<PDMessage> msgLst, SOP_TYPE sopTyp, int iStartIndexOfBist = 0, int iEndIndex = 0)
        {
            List<PDMessage> filteredMsgs = new List<PDMessage>();

            // An end index of 0 means the whole list. The loop bound Count keeps it inside the
            // list.
            if (iEndIndex == 0)
                iEndIndex = msgLst.Count;

            // A start index of 0 returns an empty list. This is also what FindBISTStartIndex
            // returns when it finds nothing, so that case yields no messages.
            if (iStartIndexOfBist > 0)
            {

                for (; iStartIndexOfBist <= iEndIndex && iStartIndexOfBist < msgLst.Count; iStartIndexOfBist++)
                {
                    if (msgLst[iStartIndexOfBist].sopType == sopTyp)
                    {
                        filteredMsgs.Add(msgLst[iStartIndexOfBist]);
                    }
                }
            }

            return filteredMsgs;
        }

        /// <summary>
        /// Returns the message index of the first expected element of a successful
        /// Svid_discovery_mode AMS found within the AMS span for mode i. Returns 0 when the span,
        /// the AMS or the index is missing.
        /// </summary>
        public int FindBISTStartIndex(List<AtomicMessageSequence> AMSList, int i)
        {
            int bistStartIndex = 0;
            try
            {
                int AMStSp = -1;
                int AMSspInd = -1;

                // Fills the start and stop AMS indices for mode i. Either one left at -1 skips the
                // search.
                m_SupportedPDModes_Details.GetAMSStSpInd(i, out AMStSp, out AMSspInd, AMSList);

                if (AMStSp > -1 && AMSspInd > -1)
                {
                    SOP_TYPE textAnimationcolorSop = SOP_TYPE.SOP;

                    // Dongle/hub devices are searched on SOP_First instead of SOP.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Dongle_Hub)
                    {
                        textAnimationcolorSop = SOP_TYPE.SOP_First;
                    }

                    GetDesiredAMS_Param amsParamObj = new GetDesiredAMS_Param(AMStSp, AMSspInd, AMSName.Svid_discovery_mode,
                                                                              textAnimationcolorSop, false, false, false);
                    AtomicMessageSequence ams = GetDesiredAMS(amsParamObj, true, 0, AMSStatus.Successfull, false, true, AMSStatus_Secondary.Asynchronous);
                    if (ams != null)
                    {
                        if (ams.ExpAMS != null && ams.ExpAMS.AmsElement != null && ams.ExpAMS.AmsElement.Count > 0)
                        {
                            int iIndex = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // A negative message index is ignored, so the result stays 0.
                            if (iIndex > -1)
                            {
                                bistStartIndex = iIndex;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }

            return bistStartIndex;
        }

        /// <summary>
        /// Locates a BIST message on sopType and measures the peak-to-peak CC voltage in a window
        /// after it. A 0.9 to 1.5 V swing records NA. Otherwise the window is retried from the
        /// packet's temporary stop index, and Fail is recorded if that swing is also out of range.
        /// </summary>
        public void ValidateBusIdle(PDTestResult testObj, PDProtocolDecode protDec, SOP_TYPE sopType, NoiseValidationParam validationParam, bool isHSADCImage = false, int index = 0)
        {
            try
            {
                if (protDec.MsgList.Count > 0)
                {
                    bool isBistfound = false;
                    int bistStopInd = -1;
                    int i = 0;

                    // The loop goes on after each BIST, so the last BIST, or the BIST that
                    // immediately follows it, becomes the measured packet.
                    for (i = 0; i < protDec.MsgList.Count; i++)
                    {
                        if (protDec.MsgList[i].msgType == MsgType.BIST && protDec.MsgList[i].sopType == sopType)
                        {
                            bistStopInd = i;
                            isBistfound = true;
                            if (protDec.MsgList.Count > i + 1)
                            {
                                // A GoodCRC right after a BIST ends the method with no waveform
                                // measurement. NA is written only when validationParam.GCExp
                                // expects that GoodCRC.
                                if (protDec.MsgList[i + 1].msgType == MsgType.GOOD_CRC)
                                {
                                    if (validationParam.GCExp)
                                    {
                                        testObj.UpdateTestResult(TestResult.NA);
                                        testObj.UpdateTestDesc(string.Format("{0} respond {1} to {2}", OriginType.Initiator.DeclaredName(), MsgType.GOOD_CRC.DeclaredName(), MsgType.GET_SOURCE_CAP_EXTENDED.DeclaredName()));
                                    }
                                    return;
                                }
                                else if (protDec.MsgList[i + 1].msgType == MsgType.BIST && protDec.MsgList[i + 1].sopType == sopType)
                                {
                                    // Two back-to-back BIST messages are treated as one, and the
                                    // measurement uses the second.
                                    bistStopInd = i + 1;
                                }
                                else
                                {
                                    //no GC
                                }
                            }
                            else
                            {
                                // A BIST at the very end of the list stops the scan, since there
                                // is no following message to inspect.
                                break;
                            }
                        }
                    }

                    // Without any matching BIST there is nothing to measure, so the capture is
                    // reported Incomplete.
                    if (bistStopInd < 0)
                    {
                        testObj.UpdateTestResult(TestResult.Incomplete);
                        testObj.UpdateTestDesc(string.Format("{0} initiated {1} PD message is not captured. Re-run the test", OriginType.Tester.DeclaredName(), MsgType.GET_SOURCE_CAP_EXTENDED.DeclaredName()));
                        return;
                    }

                    int iEndIndex = bistStopInd + 1;

                    if (iEndIndex <= protDec.MsgList.Count)
                    {

                        BRIVATRAWfm objSignal = (BRIVATRAWfm)protDec.m_CCLine.Signal;
                        // The waveform is read before any sample is accessed, and the same signal
                        // object is reused for both windows and for the optional image.
                        objSignal.ReadWaveform();

                        PDMessage valPkt = protDec.MsgList[bistStopInd];

                        double minVolt, maxVolt;

                        // The measurement window starts from the packet's stop sample index,
                        // offset by validationParam as computed in GetPktPeakValue.
                        GetPktPeakValue(validationParam, objSignal, valPkt.dStopIndex, out minVolt, out maxVolt);

                        double VppPkt = Math.Abs(maxVolt - minVolt);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Cruise, String.Format("BUS Idle test: Pk to Pk: {0} , Min: {1} and Max: {2}", VppPkt, minVolt, maxVolt));


                        // The range is inclusive. Example: min -0.2 and max 0.9 give a Vpp of 1.1,
                        // which records NA.
                        if (VppPkt >= 0.9 && VppPkt <= 1.5)
                        {
                            testObj.UpdateTestResult(TestResult.NA);
                            testObj.UpdateTestDesc(string.Format("{0} respond {1} to {2}", OriginType.Initiator.DeclaredName(), MsgType.GOOD_CRC.DeclaredName(), MsgType.GET_SOURCE_CAP_EXTENDED.DeclaredName()));
                        }
                        else
                        {
                            //Check for the temp stop ind;
                            if (isBistfound)
                            {
                                // The second window is anchored at dTempstopInd instead of
                                // dStopIndex, and only this second result can record Fail.
                                GetPktPeakValue(validationParam, objSignal, valPkt.dTempstopInd, out minVolt, out maxVolt);
                                VppPkt = Math.Abs(maxVolt - minVolt);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Cruise, String.Format("BUS Idle test: Pk to Pk: {0} , Min: {1} and Max: {2}", VppPkt, minVolt, maxVolt));
                                if (VppPkt >= 0.9 && VppPkt <= 1.5)
                                {
                                    testObj.UpdateTestResult(TestResult.NA);
                                    testObj.UpdateTestDesc(string.Format("{0} respond {1} to {2}", OriginType.Initiator.DeclaredName(), MsgType.GOOD_CRC.DeclaredName(), MsgType.GET_SOURCE_CAP_EXTENDED.DeclaredName()));
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc(string.Format("{0} failed to respond {1}. Please verify the signal capture and confirm the test failure", OriginType.Initiator.DeclaredName(), MsgType.GOOD_CRC.DeclaredName()));
                                }
                            }
                        }

                        // The image covers the packet's own start and stop span, not the measured
                        // window.
                        if (isHSADCImage)
                        {
                            GenerateAndAddHSADCImageToReport(testObj, objSignal.ChunkData, valPkt.dStartIndex, valPkt.dStopIndex, valPkt.dStartTime, valPkt.dStopTime, index);
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc(string.Format("Could not capture the PD message, Re-run the test."));
                    return;
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Min, MethodBase.GetCurrentMethod().Name + e);
            }
        }

        /// <summary>
        /// Scans waveform samples from bistStopIndex plus a GCStTime offset for TimeInterval, both
        /// in microseconds, and returns the smallest and largest sample values. Example: GCStTime
        /// 10, TimeInterval 50 and SampleRate 1e-8 give an offset of 1000 and a length of 5000, so
        /// the window covers stop index + 1000 to stop index + 6000.
        /// </summary>
        private void GetPktPeakValue(NoiseValidationParam validationParam, BRIVATRAWfm objSignal, double bistStopIndex, out double minVolt, out double maxVolt)
        {
            minVolt = 0.0;
            maxVolt = 0.0;
            try
            {
                long iStartInd = 0;
                long iStopInd = 0;
                double dStStartInd = bistStopIndex;
                // The offset stays fractional here and is truncated only after being added to the
                // stop index.
                double dTimeOffsetInTicks = (validationParam.GCStTime * 1e-6) * (1 / objSignal.SampleRate);
                long iExpTimDurationInTicks = (long)((validationParam.TimeInterval * 1e-6) * (1 / objSignal.SampleRate));


                iStartInd = (long)(dStStartInd + dTimeOffsetInTicks);
                iStopInd = iStartInd + iExpTimDurationInTicks;

                // The end is capped at RecordLength, so a window running past the capture is cut
                // short. The start is not capped.
                if (iStopInd > objSignal.RecordLength)
                {
                    iStopInd = objSignal.RecordLength;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Cruise, String.Format("Record length is less than exp end duration: {0}", iStopInd));
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Cruise, String.Format("Rec Length: {0}", objSignal.RecordLength));

                // Both values start at the first sample. If the window is empty because the start
                // is at or past the end, min and max are equal and the caller sees a swing of 0.
                minVolt = objSignal.GetSafeData(iStartInd);
                maxVolt = minVolt;
                for (long i = iStartInd; i < iStopInd; i++)
                {
                    double dmin = objSignal.GetSafeData(i);
                    if (dmin < minVolt)
                    {
                        minVolt = dmin;
                    }
                    if (dmin > maxVolt)
                    {
                        maxVolt = dmin;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the out values keep whatever had been set before it, which is
                // 0.0 if nothing had been set.
                LogExceptionIntoDebugLogger(ex);
            }

        }
        #endregion
        #endregion
    }
}
