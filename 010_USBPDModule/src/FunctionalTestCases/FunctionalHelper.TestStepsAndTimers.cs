/*
 * Helpers for the partial FunctionalHelper class that turn captured USB PD traffic, LSADC samples
 * and operator answers into PDTestResult verdicts. Step validators look up an expected message in
 * the capture, map its packet details and return its global index so the next step can search
 * onward from there. Timing validators compare millisecond differences with a range. The Vconn and
 * termination checks average or scan an analog channel around chosen messages. The PR_Swap helper
 * walks request and response pairs. The dialog helpers run the tester ping thread around an
 * operator Yes/No prompt. Every method logs and swallows exceptions, so callers only see default
 * or partly updated results.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using AppFrameWork;
using NorveVo.AMS_validation;
using System.Windows.Forms;
using System.Windows;
using MessageBox = System.Windows.Forms.MessageBox;

namespace USB_PDModule.FunctionalTestCases
{
    internal partial class FunctionalHelper
    {
        /// <summary>
        /// Function to validate test step with more than one message
        /// </summary>
        /// <param name="testObj">Functonal object</param>
        /// <param name="bIsFail">Is PUT's failure or Tester failure</param>
        /// <param name="iValStartInd">Validation start in captured data</param>
        /// <param name="expMsgType">Expected message type</param>
        /// <param name="expSecType">Expected message secondary type</param>
        /// <param name="fsmStatePrev">Expected previous fsm state</param>
        /// <param name="fsmStatePres">Expected presenet fsm state</param>
        /// <param name="iEndGlbInd">Validation End</param>
        /// <returns>Validated test step-last index in captured data</returns>
        public int Validate_Test_Step(
            PDTestResult testObj, bool bIsFail, int iValStartInd,
            MsgType expMsgType,
            MsgTypeSec expSecType = MsgTypeSec.None,
            MsgTypeSec fsmStatePrev = MsgTypeSec.None,
            MsgTypeSec fsmStatePres = MsgTypeSec.None,
            int iEndGlbInd = -1
            )
        {
            // Defaults to the caller's start index, so on a miss or an exception the caller
            // resumes searching from the same place.
            int iRetIndStart = iValStartInd;
            try
            {
                // The optional end bound iEndGlbInd is passed on unchanged; the search itself,
                // including how None secondary types and FSM states are treated, is done by
                // Get_Assertion_Message.
                PDMessage LocValidMsg = Get_Assertion_Message(iValStartInd, expMsgType, expSecType, fsmStatePrev, fsmStatePres, iEndGlbInd);
                if (LocValidMsg != null)
                {
                    // The matched message's global index becomes the return value, which lets
                    // chained steps continue from this message rather than from the original
                    // start.
                    iRetIndStart = LocValidMsg.ActualGlobalIndex;
                    // The protocol capture index is offset by the shared iProtCaptureIndex field;
                    // for example, a match at global index 120 with an offset of 1000 is stored as
                    // 1120.
                    testObj.ProtCaptureIndex = iRetIndStart + iProtCaptureIndex;
                    // The port-two clone returned here is passed as the third argument of
                    // MapPacketDetails, so the result carries both the matched message and its
                    // mapped copy.
                    PDMessage CloneObj = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(LocValidMsg);
                    testObj.MapPacketDetails(LocValidMsg, null, CloneObj);
                    testObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    // bIsFail decides where a missing message is blamed: true marks the step Fail
                    // against the PUT, false marks it InComplete as a tester-side transition
                    // problem.
                    if (bIsFail)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("PUT's transition fails");
                    }
                    else
                    {
                        //CAUTION:Not completed to pass purposely leaves NOT COMPLTED result to sent corruption earlier
                        testObj.UpdateTestResult(TestResult.InComplete);
                        testObj.UpdateTestDesc("Tester transition fails");
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // Returns the matched message's global index, or the unchanged start index when
            // nothing matched or an exception was logged.
            return iRetIndStart;
        }

        /// <summary>
        /// Overload that accepts a list of allowed secondary types, defaulting to null; the result
        /// handling, index return and blame rules are the same as in the single-type version.
        /// </summary>
        public int Validate_Test_Step(
            PDTestResult testObj, bool bIsFail, int iValStartInd,
            MsgType expMsgType,
            List<MsgTypeSec> expSecType=null,
            MsgTypeSec fsmStatePrev = MsgTypeSec.None,
            MsgTypeSec fsmStatePres = MsgTypeSec.None,
            int iEndGlbInd = -1
           )
        {
            int iRetIndStart = iValStartInd;
            try
            {
                // The list of secondary types goes to the list overload of Get_Assertion_Message;
                // whatever that overload does with a null list decides the outcome.
                PDMessage LocValidMsg = Get_Assertion_Message(iValStartInd, expMsgType, expSecType, fsmStatePrev, fsmStatePres, iEndGlbInd);              
                if (LocValidMsg != null)
                {
                    iRetIndStart = LocValidMsg.ActualGlobalIndex;
                    testObj.ProtCaptureIndex = iRetIndStart + iProtCaptureIndex;
                    PDMessage CloneObj = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(LocValidMsg);
                    testObj.MapPacketDetails(LocValidMsg, null, CloneObj);
                    testObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    if (bIsFail)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("PUT's transition fails");
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.InComplete);
                        testObj.UpdateTestDesc("Tester transition fails");
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return iRetIndStart;
        }

        /// <summary>
        /// Decides from the VIF static port elements whether the current DUT state machine role
        /// makes this data validation applicable. Roles other than DRP, UFP and DFP, and any
        /// exception, give false.
        /// </summary>
        public bool CheckDataValidationApplicability(ComplianceTestEnum tstEnum)
        {
            bool bRetVal = false;
            try
            {
                // Both VIF flags are read before branching, so either lookup failing lands in the
                // catch block and the method returns false.
                Status PowerDeliveryStateSource = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Support_PD);
                Status PowerSourceRoleSource = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Support_PD_Power_As_Source);

                // A DRP passes if either flag is BStatus_1. For example, PD support BStatus_1 with
                // source role not set still gives true.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    if (PowerDeliveryStateSource == Status.BStatus_1 || PowerSourceRoleSource == Status.BStatus_1)
                        bRetVal = true;
                    else bRetVal = false;
                }
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP)
                {
                    // A UFP depends only on the PD-power-as-source flag.
                    if (PowerSourceRoleSource == Status.BStatus_1)
                        bRetVal = true;
                }
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP)
                {
                    // A DFP depends only on the PD support flag.
                    if (PowerDeliveryStateSource == Status.BStatus_1)
                        bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Measures the average Vconn voltage over a window chosen from Port A messages inside
        /// [dStartTime, dStopTime]. The result is Pass, Fail or InComplete against the Vconn
        /// limits, or against 0 V to the Vconn minimum when bProvideVconn is false.
        /// </summary>
        public PDTestResult Validate_Vconn(double dStartTime,double dStopTime,bool bProvideVconn = true)
        {
            PDTestResult returnval = new PDTestResult(TestValidationPriority.Normal);
            returnval.TestName = "PUT's Vconn validation";
            try
            {
                List<PDMessage> LocPDMsgList = new List<PDMessage>();
                // Only messages that both start and stop inside the window are kept. A message
                // straddling either edge is ignored.
                LocPDMsgList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime >= dStartTime && x.dStopTime <= dStopTime);

                // Pattern for a Discover SVIDs request sent as initiator on SOP'. When present,
                // its packet time span sets the averaging window.
                ValidateMsgSeq MsgValPatt1 = new ValidateMsgSeq(VDM_CMD.Discover_SVIDS, VDM_CMD_Type.Initiator, false, 0, SOP_TYPE.SOP_PRIME);

                PDMessage IsDiscoverSvid = m_ObjCommonConfi.objHelper.GetPDMsgFromList(LocPDMsgList, MsgValPatt1);

                ValidateMsgSeq objCorruptMessge = new ValidateMsgSeq(MsgType.Corruption);
                PDMessage IsCorrupt = m_ObjCommonConfi.objHelper.GetPDMsgFromList(LocPDMsgList, objCorruptMessge);

                double dVconnLevel_V = 0;
                double dDuration_Sec = 0;
                // Selects the Vconn LSADC channel; the same channel is used by every averaging
                // branch below.
                AppFrameWork.LSADC_Channel VConnChannel = GetVconn_or_ActiveCC_Line(false,false);
                // Window priority: the Discover SVIDs packet first, then any corrupted packet, and
                // finally the whole requested window.
                if (IsDiscoverSvid != null)
                {
                    dDuration_Sec = IsDiscoverSvid.dStopTime - IsDiscoverSvid.dStartTime;
                    dVconnLevel_V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)VConnChannel, IsDiscoverSvid.dStartTime, dDuration_Sec);
                    returnval.dStartCapTime = IsDiscoverSvid.dStartTime; returnval.dStopCapTime = IsDiscoverSvid.dStopTime;
                }
                else if (IsCorrupt != null)
                {
                    // A corrupted packet is used in the same way, averaging only over its own
                    // start-to-stop span.
                    dDuration_Sec = IsCorrupt.dStopTime - IsCorrupt.dStartTime;
                    dVconnLevel_V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)VConnChannel, IsCorrupt.dStartTime, dDuration_Sec);
                    returnval.dStartCapTime = IsCorrupt.dStartTime; returnval.dStopCapTime = IsCorrupt.dStopTime;
                }
                else
                {
                    // Starts with the full window length, which is only kept if no Vconn rise is
                    // found.
                    dDuration_Sec = dStopTime - dStartTime;
                    // When no Discover SVIDs message or corruption is captured, the Vconn line is
                    // scanned for the first tick above the Vconn minimum.
                    long iticks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)VConnChannel, dStartTime, dDuration_Sec, PDSpecLimits.VConn_Min_V, true);
                    double iStartTime = 0;
                    // When the channel crosses the Vconn minimum, averaging starts at that
                    // crossing and lasts 200 ms. For example, a crossing at 1.250 s gives a window
                    // of 1.250 s to 1.450 s.
                    if (iticks > 0)
                    {
                        iStartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iticks);
                        dDuration_Sec = 0.200;
                    }
                    else
                    {
                        // No crossing found, so the whole requested window is averaged.
                        iStartTime = dStartTime;
                        dDuration_Sec = dStopTime - dStartTime;
                    }
                    returnval.dStartCapTime = iStartTime; returnval.dStopCapTime = iStartTime + dDuration_Sec;
                    dVconnLevel_V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)VConnChannel, iStartTime, dDuration_Sec);
                }

                // Default range 0 V up to the Vconn minimum expects Vconn to be absent;
                // bProvideVconn switches it to the specification minimum and maximum.
                double dMin_V = 0, dMax_V = PDSpecLimits.VConn_Min_V;

                if (bProvideVconn)
                {
                    dMin_V = PDSpecLimits.VConn_Min_V;
                    dMax_V = PDSpecLimits.VConn_Max_V;
                }
                // An average of exactly zero is taken as no usable samples, so the step is
                // InComplete and no range check runs.
                if (dVconnLevel_V == 0)
                {
                    returnval.UpdateTestResult(TestResult.InComplete);
                    returnval.UpdateTestDesc("Vconn range validation is incomplete. Please re-run the test case");
                }
                else
                {
                    // A negative average is clamped to 0 V. With bProvideVconn false, that value
                    // then falls inside the 0 V lower limit and passes.
                    if (dVconnLevel_V<0)
                      dVconnLevel_V = 0;

                  
                        string strVconnVal = "Expected voltage: " + dMin_V.ToString("#0.###") + "V - " + dMax_V.ToString("#0.###") + "V. Obtained voltage: " + dVconnLevel_V.ToString("#0.###") + "V";
                        string strVoltBinaryString="Start time: " + returnval.dStartCapTime.ToString("#0.###") + "S and stop time: " + returnval.dStopCapTime.ToString("#0.###") + "S";
                        // The lower limit is also stored in the shared MinVoltValidation field,
                        // and the range check compares against that field.
                        MinVoltValidation = dMin_V;
                        if (dVconnLevel_V >= MinVoltValidation && dVconnLevel_V <= dMax_V)
                            returnval.UpdateTestResult(TestResult.Pass);
                        else
                        {
                            returnval.UpdateTestResult(TestResult.Fail);
                            returnval.UpdateTestDesc("Obtained voltage is not in expected range");
                        }
                        // The expected and obtained voltages and the capture window are appended
                        // after the verdict, whether it passed or failed.
                        returnval.UpdateTestDesc(string.Format("{0}", strVconnVal));
                        returnval.UpdateTestDesc(string.Format("{0}", strVoltBinaryString));
                    
               }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return returnval;
        }

        /// <summary>
        /// Sets bIsUUT_SupportsPD to true when the VIF VDM support element is BStatus_1. The flag
        /// is never cleared here, so an earlier true value stays.
        /// </summary>
        public void Update_VIF_Fields()
        {
            try
            {
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VDM_Support) == Status.BStatus_1)
                    bIsUUT_SupportsPD = true;

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks a time given in seconds against a range in milliseconds and records the verdict
        /// on tstObj. For example, 0.0125 s becomes 12.5 ms, which passes a 10 ms to 15 ms range.
        /// </summary>
        public void ValidateTimeDiff(PDTestResult tstObj, double dMinTime_ms, double dMaxTime_ms, double dObtTime_Sec, bool bUpdateFail = true, string strErrDesc = "")
        {
            try
            {
                // Converts to milliseconds in place, so the conversion and the comparisons below
                // all use ms.
                dObtTime_Sec *= 1000;
                if (dObtTime_Sec >= dMinTime_ms && dObtTime_Sec <= dMaxTime_ms)
                {
                    string strInfo = "Min= " + dMinTime_ms.ToString("#0.###") + "ms - Max = " + dMaxTime_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms";
                    tstObj.UpdateTestDesc(strInfo);
                    tstObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    string strInfo = "";
                    // A caller-supplied error text is written before the range text, so the
                    // description reads cause first, then the numbers.
                    if (strErrDesc != "")
                        tstObj.UpdateTestDesc(strErrDesc);
                    strInfo += " Should be obtained between " + dMinTime_ms.ToString("#0.###") + "ms - " + dMaxTime_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms";
                    tstObj.UpdateTestDesc(strInfo);
                    // bUpdateFail picks between Fail and InComplete for an out-of-range time; the
                    // description is written in either case.
                    if (bUpdateFail)
                        tstObj.UpdateTestResult(TestResult.Fail);
                    else
                        tstObj.UpdateTestResult(TestResult.InComplete);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Measures from the start of msgStPkt to the end of msgSpPkt in milliseconds, checks it
        /// against the range and returns it. The return is -1 when either packet is null or an
        /// exception occurs before the difference is set.
        /// </summary>
        public double ValidateTimeDiff(PDTestResult tstObj, PDMessage msgStPkt, PDMessage msgSpPkt,
            double dExpTimeMin_ms, double dExpTimeMax_ms, bool bUpdateFail = true, string strErrDesc = "")
        {
            double dTimeDiff_ms = -1;
            try
            {
                if (msgStPkt != null && msgSpPkt != null)
                {
                    // The interval runs from the start packet's start time to the stop packet's
                    // stop time, so it includes the whole duration of the stop packet.
                    double dObtTimeDiff_ms = msgSpPkt.dStopTime - msgStPkt.dStartTime;
                    dObtTimeDiff_ms *= 1000;
                    dTimeDiff_ms = dObtTimeDiff_ms;
                    // Both range limits are inclusive; a difference equal to either limit passes.
                    if (dObtTimeDiff_ms >= dExpTimeMin_ms && dObtTimeDiff_ms <= dExpTimeMax_ms)
                    {
                        string strInfo = "Min= " + dExpTimeMin_ms.ToString("#0.###") + "ms - Max = " + dExpTimeMax_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTimeDiff_ms.ToString("#0.###") + "ms";
                        tstObj.UpdateTestDesc(strInfo);
                        tstObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        string strInfo = "";
                        if (strErrDesc != "")
                            tstObj.UpdateTestDesc(strErrDesc);
                        strInfo += " Should be obtained between " + dExpTimeMin_ms.ToString("#0.###") + "ms - " + dExpTimeMax_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTimeDiff_ms.ToString("#0.###") + "ms";
                        tstObj.UpdateTestDesc(strInfo);
                        if (bUpdateFail)
                            tstObj.UpdateTestResult(TestResult.Fail);
                        else
                            tstObj.UpdateTestResult(TestResult.InComplete);
                    }

                    // Packet details are mapped from the start packet, not the stop packet.
                    PDMessage CloneObj = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msgStPkt, tstObj);
                    CloneObj = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msgStPkt);
                    tstObj.MapPacketDetails(msgStPkt, null, CloneObj);
                }
                else
                {
                    // A missing packet gives InComplete with the shared m_IncompleteErrDesc text,
                    // and -1 is returned.
                    tstObj.UpdateTestResult(TestResult.InComplete);
                    tstObj.UpdateTestDesc(m_IncompleteErrDesc);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return dTimeDiff_ms;
        }

        public void Validate_tDRPTransition_Timer()
        {
            try
            {
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks Send_Wait requests and their responses in the CC line messages, starting at
        /// iPrevInd. It sets bIsAcceptFound on Accept and returns the last request not answered by
        /// Wait, or a response other than Wait or Accept.
        /// </summary>
        public PDMessage Validate_PR_Swap_Wait_Response(int iPrevInd, PDTestResult testObj,
            ref bool IsTesterPR_swap, ref bool bIsAcceptFound)
        {
            PDMessage LocValidMsg = null; PDMessage LocValidMsgResp = null;
            PDMessage FinalWaitMsg = null;
            try
            {
                int iUnPriorityCounter = 0;
                int iWaitCount = 0;
                int iIndex = iPrevInd;

                List<PDMessage> CC2PDMsgList = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                var TotalmsgList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                List<AtomicMessageSequence> lstAms = GenerateAMS.GenerateAMSList(TotalmsgList);

                var IsPrswap = lstAms.FindAll(x => x.m_AMSName == AMSName.PR_Swap && x.BIsTesterInit == true && x.AMSCompletionStatus == AMSStatus.Passed);
                
                // Loop ends on an Accept, on the fifth Accept or Wait response, or by returning on
                // a missing message, Reject, Not_Supported or any other response type.
                while (true)
                {
                    ValidateMsgSeq MsgVal = new ValidateMsgSeq(MsgType.Send_Wait, IsTesterPR_swap);
                    // Finds the next Send_Wait message from iIndex. The IsTesterPR_swap flag is
                    // part of the pattern, so it decides which side's request is matched.
                    LocValidMsg = m_ObjCommonConfi.objHelper.GetPDMsgFromList(CC2PDMsgList,MsgVal,iIndex);
                    if (LocValidMsg != null)
                    {
                        // Remembered as the candidate result before its response is known.
                        FinalWaitMsg = LocValidMsg;
                        int iPrevIndx = 0;
                        // The response search starts just after the request, at MsgInd + 1.
                        LocValidMsgResp = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(CC2PDMsgList, LocValidMsg.MsgInd + 1,MsgVal,out iPrevIndx);
                        if (LocValidMsgResp != null)
                        {
                            // The next request search continues from the response, so a request is
                            // not matched twice.
                            iIndex = LocValidMsgResp.MsgInd;
                            if (LocValidMsgResp.msgType == MsgType.Accept)
                            {
                                bIsAcceptFound = true;
                            }
                            else if (LocValidMsgResp.msgType == MsgType.Wait)
                            {
                                iUnPriorityCounter += 1;
                                iIndex = LocValidMsgResp.MsgInd;
                                // The fifth Wait response marks the test Tester_Incapable. The
                                // same pass also reaches iWaitCount 5 and breaks, so five Waits in
                                // a row end with a null return.
                                if (iUnPriorityCounter > 4)
                                {
                                    testObj.UpdateTestResult(TestResult.Tester_Incapable);
                                    testObj.UpdateTestDesc("UUT responded Wait message for PRSwap");
                                }
                                // A request answered by Wait is dropped as a candidate, so
                                // FinalWaitMsg only holds a request that was not deferred.
                                FinalWaitMsg = null;
                            }
                            else if (LocValidMsgResp.msgType == MsgType.Reject || LocValidMsgResp.msgType == MsgType.Not_Supported)
                            {
                                // On Reject or Not_Supported, the current request is returned
                                // because it is still held in FinalWaitMsg.
                                return FinalWaitMsg;
                            }
                            else return LocValidMsgResp;
                            // Counted only for Accept and Wait responses, since every other
                            // response type has already returned.
                            iWaitCount += 1;
                            if (iWaitCount == 5 || bIsAcceptFound == true)
                                break;
                        }
                        else return LocValidMsgResp;
                    }
                    else return FinalWaitMsg;
                }
            }
            catch (Exception ex)
            {
                // Errors go straight to the DTE exception log; the method then returns whatever
                // request was last held.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Validate_PR_Swap_PC_Region() " + ex, DebLogIdentifier.DTE_ExceptionLog);
            }
            return FinalWaitMsg;
       
        }
        /// <summary>
        /// Scans an LSADC line for the first crossing of the Rd default minimum after
        /// dDisabledStTime and returns that crossing's absolute time. bAssertion_LSADCMatches is
        /// set when the delay is within 20 percent of the expected difference. The return is -1
        /// when no crossing is found.
        /// </summary>
        public double validateRp_Rd_Detect_Disabled_TimeDiff_LSADC(double dDisabledStTime, double dAssertionTimeDifference_ms, bool bIsRp, out bool bAssertion_LSADCMatches)
        {
           
            double dObtTimeDiff=-1;
            bAssertion_LSADCMatches = false;

            try
            {
                // The first argument true, unlike the Vconn checks, selects a different channel
                // from GetVconn_or_ActiveCC_Line for this scan.
                AppFrameWork.LSADC_Channel VConnChannel = GetVconn_or_ActiveCC_Line(true, false);

                // The scan length is 1.5 times the expected difference; for example, 10 gives 15.
                double dDurationTime = dAssertionTimeDifference_ms + ((dAssertionTimeDifference_ms / 2));
                double dLSADCLimit =  PDSpecLimits.vRd_Default_Min;
                bool bIsGreaterThan = false;
                double dLSADCEqualTime_sec = 0;
                double dObtTimeDiff_ms = 0;
             double dErrLimit_ms = 0;

                // For Rp the scan looks for the level rising above the limit; otherwise it looks
                // for a value below it.
                if (bIsRp)
                    bIsGreaterThan = true;
                //Load the ticks value and assert with the respective assertion time difference
                long iTicks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)VConnChannel, dDisabledStTime, dDurationTime, dLSADCLimit,bIsGreaterThan);
                
                // A tick count of zero means no crossing was found, and the -1 return is kept.
                if (iTicks != 0)
                {

                    dLSADCEqualTime_sec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iTicks);
                    dObtTimeDiff = dLSADCEqualTime_sec - dDisabledStTime;
                    dObtTimeDiff_ms = dObtTimeDiff * 1000;
                    // Tolerance is 20 percent either side; for an expected 10 ms, delays from 8 ms
                    // to 12 ms set the match flag.
                    dErrLimit_ms = dAssertionTimeDifference_ms * 20 / 100;
                    if (dObtTimeDiff_ms >= dAssertionTimeDifference_ms - dErrLimit_ms && dObtTimeDiff_ms <= dAssertionTimeDifference_ms + dErrLimit_ms)
                    {
                        bAssertion_LSADCMatches = true;
                        // Both branches return the absolute crossing time, not the difference;
                        // only the out flag tells the two apart.
                        dObtTimeDiff = dLSADCEqualTime_sec;

                    }
                    else
                    {
                        dObtTimeDiff = dLSADCEqualTime_sec;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
           return dObtTimeDiff;
        }

        /// <summary>
        /// Compares the LSADC crossing after the start message with the message-to-message delay.
        /// When they do not agree, the Stop result can still be set to Pass if the LSADC delay
        /// alone lies in [dMinTime_ms, dMaxTime_ms].
        /// </summary>
        public void ValidateTermination_In_Disabled(ValidationParameters valParam_Start, ValidationParameters valParam_Stop, bool bIsRp, double dMinTime_ms, double dMaxTime_ms, string strTestId)
        {
            try
            {
                if (valParam_Start.validatedMsg != null && valParam_Stop.validatedMsg != null)
                {
                    // The expected delay is measured between the start times of the two validated
                    // messages and then converted to milliseconds.
                    double dObtTimeDiff_ms = valParam_Stop.validatedMsg.dStartTime - valParam_Start.validatedMsg.dStartTime;
                    dObtTimeDiff_ms *= 1000;
                    bool bassertMatch = false;
                    double dLsadcstarttime = validateRp_Rd_Detect_Disabled_TimeDiff_LSADC(valParam_Start.validatedMsg.dStartTime, dObtTimeDiff_ms, bIsRp, out bassertMatch);
                    double bDiffttime = -1;
                    // Only the mismatch path can change the stop result; this method never sets it
                    // to Fail.
                    if (!bassertMatch)
                    {
                        if (dLsadcstarttime != -1)
                        {
                            bDiffttime = dLsadcstarttime - valParam_Start.validatedMsg.dStartTime;
                            bDiffttime *= 1000;
                            if (bDiffttime >= dMinTime_ms && bDiffttime <= dMaxTime_ms)
                            {
                                // Also requires a non-negative delay, so a crossing before the
                                // start message never passes even if dMinTime_ms is negative.
                                if (bDiffttime >= 0)
                                {
                                    valParam_Stop.objTestResult.TestResult = TestResult.Pass;
                                    valParam_Stop.objTestResult.TestDesc = "-Obtained time difference  " + bDiffttime.ToString("#0.###") + "ms";
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the LSADC timing matches the message timing, the delay is only
                        // written to the debug log for strTestId, and the stop result is left
                        // unchanged.
                        bDiffttime = dLsadcstarttime - valParam_Start.validatedMsg.dStartTime;
                        bDiffttime *= 1000;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "#LS time difference " + strTestId + ": " + bDiffttime.ToString("#0.###") + "ms");
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Asks the operator to confirm enumeration, or enumeration cease, on the golden device or
        /// the host DUT. Yes records Pass, No records Fail, and any other reply leaves tstObj
        /// unchanged.
        /// </summary>
        public void Load_HighSpeedStatusForm(PDTestResult tstObj, bool bIsHostDUT, bool bIsEnumCeased = false, string testname = "")
        {
            try
            {
                // The tester ping status thread runs for the whole time the dialog is open and is
                // stopped after the reply is handled.
                StartTesterPingStatus_Thread();

                string hostinfo = "Golden Device using Contoso USB Viewer application or USB Preferences";
                string messageshowncaption = "Verify enumeration status in " + hostinfo + "\nClick Yes if the enumeration is success, else Click No";
                string InfoImagename = "FunctionalEnumStatusCheck.png";

                if (bIsEnumCeased)
                {
                    messageshowncaption = "Verify enumeration cease status in " + hostinfo + "\nClick Yes if the enumeration is ceased, else Click No";
                    InfoImagename = "FunctionalEnumCeaseCheck.png" ;

                }

                // A host DUT rebuilds the caption after hostinfo changes, because the earlier
                // caption already copied the golden-device text.
                if (bIsHostDUT)
                {
                    hostinfo = "DUT using Device Manager or in Golden Device using USB Preferences";
                    InfoImagename = "FunctionalHostEnumCheck.PNG" ;
                    messageshowncaption = "Verify enumeration status in " + hostinfo + "\nClick Yes if the enumeration is success, else Click No";
                    if (bIsEnumCeased)
                    {
                        messageshowncaption = "Verify enumeration cease status in " + hostinfo + "\nClick Yes if the enumeration is ceased, else Click No";
                        InfoImagename = "FunctionalHostEnumCeaseCheck.PNG";
                    }

                } 
                   string strturn01 = "USB-C Functional Test\n" + testname + "\nEnumeration status";
              
                // Yes/No prompt with an image; the last three arguments pass Button2 and the
                // PopUpMaxTimer_Sec field to the host dialog.
                WebUIMessageReply messageValue = FWAppObj.FWHost.ShowMessage(
                   messageshowncaption, InfoImagename, strturn01, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                          true, ResponseButton.Button2, PopUpMaxTimer_Sec);

                if (messageValue.ResponseButton == ResponseButton.Button1)
                {
                    tstObj.UpdateTestResult(TestResult.Pass);
                }
                else if (messageValue.ResponseButton == ResponseButton.Button2)
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    // The failure text depends on bIsEnumCeased, so the wording matches the
                    // question that was asked.
                    tstObj.UpdateTestDesc(bIsEnumCeased ? "Enumeration not ceased" : "Enumeration failed");
                }
                else { }

                StopTesterPingStatus_Thread();
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Gives the operator CV tool steps for putting the data line into suspend and records Pass
        /// on Yes or Fail on No. High speed uses the USB 2 instruction text and image.
        /// </summary>
        public void Load_CVToolInteractionForm(PDTestResult tstObj,USB_SPEED devSpeed)
        {
            try
            {
                StartTesterPingStatus_Thread();

                string messageshowncaption = "Step-1 Open CV tool(USB 3 Gen X CV) in Golden device\nStep-2 Suspend Golden device to U3 state(Ref Figure-2)\nStep-3 Click run button in CV tool(Ref Figure -2) and execute\n\nClick Yes in C2 application dialog box. Click No in case of any error in CV tool";
                string InfoImagename = "CVToolInteraction_Instruction.png";
                if (devSpeed == USB_SPEED.High)
                {
                    messageshowncaption = "Step-1 Open CV tool(USB 3 Gen X CV) in Golden device\nStep-2 Under Current Measurement Test[USB 2 Devices], Select Suspend current and Enumerate Device To Unconfigured State Tests\nStep-3 Click run button in CV tool and Suspend the data link\n\nClick Yes in this dialog box. Click No in case of any error in CV tool";
                    InfoImagename = "USBCFunctionalCV_ToolInteraction_4_10_3_USB2.PNG";
                }
                
                // The dialog title uses tstObj.TestName, so the test name must be set before this
                // is called.
                string strturn01 = "USB-C Functional Test\n" + tstObj.TestName + "\nStep-6 & 7 : Operator Instruction";
                // The same Yes/No dialog as the enumeration prompt, but with a fixed 400 as the
                // timer argument instead of PopUpMaxTimer_Sec.
                WebUIMessageReply messageValue = FWAppObj.FWHost.ShowMessage(
                   messageshowncaption, InfoImagename, strturn01, MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                          true, ResponseButton.Button2, 400);

                if (messageValue.ResponseButton == ResponseButton.Button1)
                {
                    tstObj.UpdateTestResult(TestResult.Pass);
                }
                else if (messageValue.ResponseButton == ResponseButton.Button2)
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    tstObj.UpdateTestDesc("Data line is not in the suspend state");
                }
                else { }

                StopTesterPingStatus_Thread();
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
