/*
 * Checks captured USB PD traffic for test validation: it searches the port A message and atomic
 * message sequence (AMS) lists and writes what it finds into PDTestResult objects or a
 * ReturnStatus. The search helpers find marker group commands, FSM detach transitions, the Nth AMS
 * matching a name, initiator, completion status, SOP type and secondary status, and the Request →
 * Accept → PS_RDY exchange with its GoodCRCs. The timing helpers convert between seconds and
 * real-time clock ticks and query channel averages and threshold crossings through the framework's
 * RTDataManager. When IsOffLineValidation is set they return 0.0 or -1 without querying. Most
 * methods catch exceptions and log them instead of throwing, so callers get the value held at that
 * point.
 */
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Linq;
using System.Reflection;
using static SelvaDex.USB_PD_Module_C2_Enums;
using Status = SelvaDex.Status;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Function to find index of next group command index
        /// </summary>
        /// <param name="checkID"></param>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="actMsgIndCheckID"></param>
        /// <returns></returns>
        public int FindPDMessageIndexForNextCheckID(int checkID, CurrentIterationDetails objCurrentIterationDetails, int actMsgIndCheckID)
        {
            // Starts at -1, and that value is returned only if an exception is thrown. Otherwise
            // the result is either the global index of a FastSWVConnStop group command or the
            // window end iSpMsgList.
            int grupCheckID = -1;
            try
            {
                //Below code finds altered message to vconn stop in order to validate special fast role swap when cc1 connected
                List<PDMessage> fswVconnMsgLst = objCurrentIterationDetails.msgList.FindAll(x => ((x.ActualGlobalIndex >= objCurrentIterationDetails.iStMsgList) && (x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList)));

                // Takes the first FastSWVConnStop group command, in list order, whose global index
                // is strictly greater than actMsgIndCheckID and which lies inside the window
                // [iStMsgList, iSpMsgList]. Example: with window 10..50, actMsgIndCheckID 20 and
                // markers at 15 and 35, the result is 35. With no marker after 20, the result is
                // 50.
                PDMessage alteredMsg = fswVconnMsgLst.Find(x => ((x.ActualGlobalIndex > actMsgIndCheckID) && (x.msgType == MsgType.GroupCommand) && (x.msgTypeSec == MsgTypeSec.FastSWVConnStop)));

                if (alteredMsg != null)
                {
                    if (alteredMsg.ActualGlobalIndex >= 0)
                    {
                        grupCheckID = alteredMsg.ActualGlobalIndex;
                    }
                    else
                    {
                        // A found marker with a negative global index is treated like a missing
                        // one, and the search ends at the window stop index.
                        grupCheckID = objCurrentIterationDetails.iSpMsgList;
                    }
                }
                else
                {
                    // With no marker, the rest of the current iteration window is used as the
                    // group range. The debug log notes that none was found.
                    grupCheckID = objCurrentIterationDetails.iSpMsgList;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " - grupcheckID is null");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return grupCheckID;
        }

        public bool CheckCurrentStateTransition(CurrentIterationDetails currentRevisionDetail, AtomicMessageSequence PwrNegtSeq, params TestCaseHelper.PDTestResult[] PdTestResultData)
        {
            // The detach transition index from CheckDetach is not needed here. This local only
            // satisfies the ref parameter and is discarded.
            int index = 0;

            //Check Detach
            return CheckDetach(currentRevisionDetail, PwrNegtSeq, ref index, PdTestResultData);
        }

        /// <summary>
        /// Validate Cable/Device Detach. If detached, return true. 
        /// </summary>
        /// <param name="currentRevisionDetail">Cuurent revision details containing the captured messages</param>
        /// <param name="PwrNegtSeq">struct containing the current power negotiatin sequence details</param>
        /// <param name="PdTestResultData">Test reuslt to be updated</param>
        /// <returns></returns>
        public bool CheckDetach(CurrentIterationDetails currentRevisionDetail, AtomicMessageSequence PwrNegtSeq, ref int fsmTransitionIndex, params TestCaseHelper.PDTestResult[] PdTestResultData)
        {
            // Stays false when no deciding FSM transition is found, when either argument is null,
            // or when the scan throws before a decision. Examples of a throw are a start index
            // past msgList or a null msgList.
            bool isUutDetach = false;

            try
            {
                if (currentRevisionDetail != null && PwrNegtSeq != null)
                {
                    // GlobalStIndex and iSpMsgList are used directly as positions in msgList, with
                    // the stop index excluded. The value reported through fsmTransitionIndex is
                    // the message's own ActualGlobalIndex. The first deciding transition ends the
                    // scan.
                    for (int idx = PwrNegtSeq.GlobalStIndex; idx < currentRevisionDetail.iSpMsgList; idx++)
                    {
                        //Check for Hard Reset message from AttachedTrySink state 
                        if ((currentRevisionDetail.msgList[idx].fsmState_Previous == MsgTypeSec.UnAttachedStatePresent && currentRevisionDetail.msgList[idx].fsmState_Present == MsgTypeSec.UnAttachedState) ||
                            currentRevisionDetail.msgList[idx].fsmState_Previous == MsgTypeSec.AttachedStatePresent && currentRevisionDetail.msgList[idx].fsmState_Present == MsgTypeSec.HardRstStatePresent)
                        {
                            // fsmTransitionIndex is written only when a detach is found. In every
                            // other case it keeps the caller's value.
                            fsmTransitionIndex = currentRevisionDetail.msgList[idx].ActualGlobalIndex;
                            isUutDetach = true;
                            break;
                        }
                        //Check for stopping Toggling from UnAttachedSource/Sink state 
                        else if ((currentRevisionDetail.msgList[idx].fsmState_Previous == MsgTypeSec.UnAttachedStatePresent && currentRevisionDetail.msgList[idx].fsmState_Present == MsgTypeSec.StopTogglingState) ||
                            currentRevisionDetail.msgList[idx].fsmState_Previous == MsgTypeSec.AttachedStatePresent && currentRevisionDetail.msgList[idx].fsmState_Present == MsgTypeSec.StopTogglingState)
                        {
                            // An end of toggling from either the unattached or the attached state
                            // settles the check as "not detached", even if a detach-like
                            // transition occurs later in the range.
                            isUutDetach = false;
                            break;
                        }
                    }
                    // Runs only when both inputs are non-null. An exception inside the loop skips
                    // this call, so the results are left untouched in that case.
                    UpdateUutDetachTestResult(isUutDetach, PdTestResultData);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return isUutDetach;
        }

        public void UpdateUutDetachTestResult(bool isUutDetach, params TestCaseHelper.PDTestResult[] PdTestResultData)
        {
            try
            {
                if (PdTestResultData != null)
                {
                    for (int i = 0; i < PdTestResultData.Length; i++)
                    {
                        // Each result entry becomes Fail when a detach was seen and Incomplete
                        // otherwise, so this helper never records a Pass. A null array is ignored.
                        // A null entry throws, the exception is logged, and later entries are left
                        // unchanged.
                        if (isUutDetach == true)
                        {
                            PdTestResultData[i].UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            PdTestResultData[i].UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        public AtomicMessageSequence GetDesiredAMS(GetDesiredAMS_Param param, bool bIsTesterInit = true, 
                                                    int iOccurance = 0, AMSStatus amsStatus = AMSStatus.SUCCESS1, 
                                                    bool IsAMSStatusComplete = true, bool bCheckAMSInitiator = true,
                                                    AMSStatus_Secondary amsStatus_Sec = AMSStatus_Secondary.NotInitiated)
        {
            // The result stays null when the index range is invalid or no sequence matches.
            // Callers must null-check it.
            AtomicMessageSequence msgRet = null;
            int iCurrentOcc = 0;

            try
            {

                // Both AMS indices must fall in [0, Count-1] of the port A AMS list. Otherwise
                // nothing is searched and null is returned.
                if (param.iStAMSInd < m_StrmServ.GetAMSList_PortA.Count && param.iSpAMSIndex < m_StrmServ.GetAMSList_PortA.Count && param.iStAMSInd > -1 && param.iSpAMSIndex > -1)
                {
                    bool IsAMSFound = false;

                    // The stop index is inclusive. iCurrentOcc is shared by the top-level and
                    // child checks, so occurrences are counted across both in search order.
                    // Example: for iOccurance 1, a match in a child of AMS 3 followed by a
                    // top-level match at AMS 5 returns AMS 5.
                    for (int i = param.iStAMSInd; i <= param.iSpAMSIndex; i++)
                    {
                        AtomicMessageSequence amsSeq = m_StrmServ.GetAMSList_PortA[i];

                        //Validate Top level AMS
                        GetMatchingAMS(param, ref bIsTesterInit, iOccurance, ref amsStatus, IsAMSStatusComplete, bCheckAMSInitiator,
                                        amsStatus_Sec, ref msgRet, ref iCurrentOcc, ref IsAMSFound, i, amsSeq);

                        if (IsAMSFound == false)
                        {

                            //Validate Child AMS
                            for (int j = 0; j < amsSeq.ChildAMSLst.Count; j++)
                            {
                                if (IsAMSFound == false)
                                {
                                    AtomicMessageSequence msgPD = amsSeq.ChildAMSLst[j];

                                    //Validate Top level AMS
                                    GetMatchingAMS(param, ref bIsTesterInit, iOccurance, ref amsStatus, IsAMSStatusComplete, bCheckAMSInitiator,
                                                    amsStatus_Sec, ref msgRet, ref iCurrentOcc, ref IsAMSFound, j, msgPD);
                                }
                                else
                                {
                                    IsAMSFound = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A top-level match ends the search at once, with msgRet set by
                            // GetMatchingAMS.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return msgRet;
        }

        /// <summary>
        /// Same search with the secondary status named sttype. With skipNodeData the child
        /// sequences of each AMS are not searched, only the top-level ones.
        /// </summary>
        public AtomicMessageSequence GetDesiredAMS(GetDesiredAMS_Param param, bool bIsTesterInit, int iOccurance, bool skipNodeData,
                                                    AMSStatus_Secondary sttype, AMSStatus amsStatus = AMSStatus.SUCCESS1)
        {
            // Without skipNodeData this delegates to the full search, with the initiator and
            // completion-status checks both enabled.
            if (!skipNodeData)
                return GetDesiredAMS(param, bIsTesterInit, iOccurance, amsStatus, true, true, sttype);
            AtomicMessageSequence msgRet = null;
            int iCurrentOcc = 0;
            bool IsAMSFound = false;
            try
            {
                if (param.iStAMSInd < m_StrmServ.GetAMSList_PortA.Count && param.iSpAMSIndex < m_StrmServ.GetAMSList_PortA.Count && param.iStAMSInd > -1 && param.iSpAMSIndex > -1)
                {
                    // The loop condition ends the scan after the first found match. Child
                    // sequences are never checked on this path.
                    for (int i = param.iStAMSInd; i <= param.iSpAMSIndex && !IsAMSFound; i++)
                    {
                        GetMatchingAMS(param, ref bIsTesterInit, iOccurance, ref amsStatus, true, true,
                                        sttype, ref msgRet, ref iCurrentOcc, ref IsAMSFound, i, m_StrmServ.GetAMSList_PortA[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return msgRet;
        }

        private void GetMatchingAMS(GetDesiredAMS_Param param, ref bool bIsTesterInit, int iOccurance, ref AMSStatus amsStatus, 
                                        bool IsAMSStatusComplete, bool bCheckAMSInitiator, AMSStatus_Secondary amsStatus_Sec,
                                        ref AtomicMessageSequence msgRet, ref int iCurrentOcc, ref bool IsAMSFound, int i, AtomicMessageSequence amsSeq)
        {
            // A sequence matches when four things hold: its name equals reqAMS, its initiator
            // equals bIsTesterInit, its completion status equals amsStatus, and its SOP type is in
            // param.SopTy. The bool-to-nullable comparison means a sequence with a null
            // BIsTesterInit never matches.
            try
            {
                //Check for everything apart from Order
                AMSInitandStatusChk(ref bIsTesterInit, ref amsStatus, IsAMSStatusComplete, bCheckAMSInitiator, amsSeq, param);

                //Verify AMS and SOP are matching
                if (amsSeq.m_AMSName == param.reqAMS && bIsTesterInit == amsSeq.BIsTesterInit && amsSeq.AMSCompletionStatus == amsStatus &&
                                          param.SopTy.Contains(amsSeq.SopType))
                {
                    //Verify Occurance matches
                    if (iOccurance == iCurrentOcc)
                    {
                        //Verify requested AMS order in the current sequence
                        if (amsStatus_Sec != AMSStatus_Secondary.NotInitiated)
                        {
                            //Primary and Secondary AMS State and Order Verified 
                            if (amsStatus_Sec == amsSeq.SecAMSStat)
                            {
                                // When a secondary status is requested, a primary match at the
                                // right occurrence that has a different SecAMSStat is skipped
                                // without advancing iCurrentOcc. The next primary match is then
                                // tested at the same occurrence.
                                msgRet = amsSeq;
                                IsAMSFound = true;
                            }
                        }
                        else
                        {
                            //Only primary order is verified
                            msgRet = amsSeq;
                            // The caller reads IsAMSFound to stop searching. This method never
                            // resets it to false.
                            IsAMSFound = true;
                        }
                    }
                    else
                    {
                        // Occurrences are zero-based. Example: with iOccurance 2, the first two
                        // primary matches raise iCurrentOcc to 1 and then 2, and the third is
                        // returned.
                        iCurrentOcc++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// This method checks whether Tester is Provider and UUT is Consumer.
        /// Under these conditons, Tester/Provider will initiate PR-Swap during PDC transition. The below method validates this condition.
        /// </summary>
        /// <param name="bIsTesterInit"></param>
        /// <param name="amsStatus"></param>
        /// <param name="IsAMSStatusComplete"></param>
        /// <param name="amsSeq"></param>
        /// <param name="desParam"></param>
        private void AMSInitandStatusChk(ref bool bIsTesterInit, ref AMSStatus amsStatus, bool IsAMSStatusComplete,
                                         bool bCheckAMSInitiator, AtomicMessageSequence amsSeq, GetDesiredAMS_Param desParam)
        {
            // Rewrites the caller's expected values so that GetMatchingAMS's equality tests pass
            // for any field whose check is switched off.
            try
            {
                if (bCheckAMSInitiator == false)
                {
                    // With the initiator check off, a sequence whose initiator is null leaves
                    // bIsTesterInit at its previous value. That sequence still cannot match,
                    // because bool-to-null equality is false.
                    if (amsSeq.BIsTesterInit != null)
                    {
                        bIsTesterInit = (bool)amsSeq.BIsTesterInit;
                    }
                }
                if (IsAMSStatusComplete == false)
                {
                    // With the completion check off, the expected status becomes this sequence's
                    // own status, so completion no longer filters the search.
                    amsStatus = amsSeq.AMSCompletionStatus;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        public void SetDUTInitialRole_TestCase(Port_Power_Role pow, PD_PORT_Type data)
        {
        }

        public double GetAverageValue(int channelNumber, long startClockTick, long timeInterval)
        {
            // Returns 0.0 in offline validation or on an exception. Callers cannot tell either
            // case from a real zero average.
            double valueMean = 0.0;
            try
            {
                if (IsOffLineValidation == false)
                {
                    // The start and interval are in clock ticks. Use GetTicksForTime to convert
                    // seconds before calling.
                    valueMean = FWAppObj.FWHost.RTDataManager.GetAverageValue(channelNumber, startClockTick, timeInterval, true);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return valueMean;
        }

        public long GetTicksForTime(double timeInSeconds)
        {
            // Returns 0 on an exception. A zero interval passed on from here makes a tick search
            // span nothing.
            long noOfTicks = 0L;
            try
            {
                noOfTicks = FWAppObj.FWHost.RTDataManager.GetTicksForTime(timeInSeconds);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return noOfTicks;
        }

        public double GetTimeForTicks(long ticks)
        {
            // Returns 0.0 seconds when the conversion throws.
            double noOfSeconds = 0.0;
            try
            {
                noOfSeconds = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return noOfSeconds;
        }

        /// <summary>
        /// New API added for finding a clock tick value in reverse
        /// </summary>
        /// <param name="channelNumber">The Channel Number</param>
        /// <param name="startTime">The start time to search clock tick for given value in seconds</param>
        /// <param name="timeIntervalInSeconds">Time Interval in seconds</param>
        /// <param name="thresholdValue">The threshold value to search for</param>
        /// <param name="isRisingEdge">Rising Edge Flag</param>
        /// <returns></returns>
        public long GetClockTickForValue_InReverse(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge = true)
        {
            try
            {
                // Both the start time and the interval are converted from seconds to ticks before
                // the tick-based overload runs. A conversion failure yields 0 ticks rather than an
                // exception, so -1 here comes only from the tick overload.
                long startClockTick = GetTicksForTime(startTime);
                long timeInterval = GetTicksForTime(timeIntervalInSeconds);
                return GetClockTickForValue_InReverse(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return -1;
        }

        /// <summary>
        /// New API added for finding a clock tick value in reverse
        /// </summary>
        /// <param name="channelNumber">The Channel Number</param>
        /// <param name="startClockTick">The Start Clock Tick</param>
        /// <param name="timeInterval">Time Interval in clock ticks</param>
        /// <param name="thresholdValue">The threshold value to search for</param>
        /// <param name="isRisingEdge">Rising Edge Flag</param>
        /// <returns></returns>
        public long GetClockTickForValue_InReverse(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {
            // -1 means not found, offline validation, or a logged exception. The meaning of other
            // values comes from RTDataManager.
            long reqClockTick = -1;
            try
            {
                if (IsOffLineValidation == false)
                {
                    reqClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return reqClockTick;
        }

        /// <summary>
        /// Find the Time differnce between 2 Consecutive AMSs
        /// Ex: Time difference between SRCPS_Rdy_SPR_PPS_PRSwapStr_Pkt and SNK_PS_RDY_SPR_PPS_PRSwapCmp_Pkt
        /// </summary>
        /// <param name="ams_1">Ams_1</param>
        /// <param name="ams_2">Ams_2</param>
        /// <returns>Time Difference between the two AMS</returns>
        public double GetConsecutiveAMSTimeDiff(AtomicMessageSequence ams_1, AtomicMessageSequence ams_2)
        {
            double timeDiff = 0.0;
            try
            {
                // A gap is computed only when both sequences completed with SUCCESS1. In every
                // other case, and when an exception is thrown, 0.0 is returned, which looks the
                // same as back-to-back sequences.
                if (ams_1.AMSCompletionStatus == AMSStatus.SUCCESS1 && ams_2.AMSCompletionStatus == AMSStatus.SUCCESS1)
                {
                    // The difference uses the start time of the first message of the second sequence
                    // minus the stop time of the last message of the first sequence. A positive
                    // result means the second sequence began after the first one ended.
                    int ind1 = ams_1.ExpAMS.AmsElement[ams_1.ExpAMS.AmsElement.Count - 1].ObtainedPDMsgIndex;
                    // ObtainedPDMsgIndex is used as a position in the port A TotalmsgList.
                    // Example: the last message of ams_1 stops at 1.250 and the first message of
                    // ams_2 starts at 1.262, so the gap is 0.012 in the same time unit.
                    PDMessage msg1 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ind1];

                    int ind2 = ams_2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msg2 = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ind2];

                    timeDiff = msg2.dStartTime - msg1.dStopTime;
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return timeDiff;
        }

        public long GetClockTickForValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            // There is no try block here. Conversion errors are already absorbed by
            // GetTicksForTime, but the tick overload below can throw.
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);
            return GetClockTickForValue(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);
        }


        public long GetClockTickForValue(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {
            long reqClockTick = -1;
            // Unlike the reverse search, this overload has no exception handling. Any
            // RTDataManager failure reaches the caller. Offline validation returns -1.
            if (IsOffLineValidation == false)
            {
                reqClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);
            }
            return reqClockTick;
        }

        /// <summary>
        /// Update the PDo Indexes for the different configured modes/power options
        /// </summary>
        public void UpdatePDMsgIndexDetails(ConfiguredPacketDetails packetDet)
        {
            try
            {
                if (packetDet != null)
                {
                    if (packetDet.SuppMode == SupportedPDMode.PCDPDPS)
                    {
                    }
                    else if (packetDet.SuppMode == SupportedPDMode.PCD || packetDet.SuppMode == SupportedPDMode.PCDPD)
                    {
                        // Only PCD and PCDPD modes get their index details refreshed. A null
                        // packetDet and all other modes leave the dictionary as it is.
                        UpdateMessageIndSWCfg(packetDet);
                    }
                    else
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        private void UpdateMessageIndSWCfg(ConfiguredPacketDetails packetDet)
        {
            try
            {
                PDMessage grpInd;
                int FirstPCAmsInd;
                PDMessage testPsIdx;
                int testPsIdxLst;
                // Iterates a snapshot of the mode dictionary while the PDModeDetails objects
                // reached through the same keys are updated.
                var updateList = packetDet.DictPDModeIndex.ToList();
                foreach (KeyValuePair<int, PDModeDetails> obj in updateList)
                {
                    var key = obj.Key;
                    var GrpMsgInd = obj.Value.GrpMsgInd;
                    var After_PDC_St_GrpMsgInd = obj.Value.After_PDC_St_GrpMsgInd;
                    // Each mode has two group command markers: its configuration start and its
                    // after-PDC start. Each is resolved to an assertion message and to the AMS
                    // that holds the first PD message after it.
                    GetGrpCmdAssertionIndex_AMSIndex(GrpMsgInd, out grpInd, out FirstPCAmsInd);
                    GetGrpCmdAssertionIndex_AMSIndex(After_PDC_St_GrpMsgInd, out testPsIdx, out testPsIdxLst);
                    // The global start indices are overwritten only when an assertion marker was
                    // found. A missing marker keeps the previous value.
                    if (grpInd != null)
                        packetDet.DictPDModeIndex[key].GlobalStInd_CfgAsserMsg = grpInd.ActualGlobalIndex;
                    if (testPsIdx != null)
                        packetDet.DictPDModeIndex[key].After_PDC_GlobalStInd_CfgAsserMsg = testPsIdx.ActualGlobalIndex;
                    // The AMS positions are always overwritten, and are set to -1 when the marker
                    // or a following PD message is missing.
                    packetDet.DictPDModeIndex[key].FirstAMSInd_CurrentMode = FirstPCAmsInd;
                    packetDet.DictPDModeIndex[key].GrpMsgInd = GrpMsgInd;
                    packetDet.DictPDModeIndex[key].After_PDC_FirstAMSInd_CurrentMode = testPsIdxLst;
                    packetDet.DictPDModeIndex[key].After_PDC_St_GrpMsgInd = After_PDC_St_GrpMsgInd;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        private void GetGrpCmdAssertionIndex_AMSIndex(int iCfgMsgInd, out PDMessage msgAssertionCfg_St, out int currAms)
        {
            // Finds the first configuration-assert group command whose group command index equals
            // iCfgMsgInd. If none exists, the out message is null and the AMS index is -1.
            msgAssertionCfg_St = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (x.msgType == MsgType.GroupCommand &&
                                                                    x.msgTypeSec == MsgTypeSec.CfgGroupCmdAssert &&
                                                                    x.iGrpCmdInd == iCfgMsgInd));
            int currAmsInd = -1;
            if (msgAssertionCfg_St != null)
            {
                int iAssertionIndex = msgAssertionCfg_St.ActualGlobalIndex;

                // Skips InitiateGoodCRC and InitiateHardRst entries, so the AMS is anchored on the
                // first real PD message after the assertion.
                PDMessage msgFirstPD = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (x.m_MsgCategory == MsgCatagory.PDMsg &&
                                                                                                 x.ActualGlobalIndex > iAssertionIndex &&
                                                                                                 x.msgType != MsgType.InitiateGoodCRC &&
                                                                                                 x.msgType != MsgType.InitiateHardRst));

                if (msgFirstPD != null)
                {
                    // Returns the position in m_AMSSeqLst of the first sequence whose global range
                    // contains that message. Example: an assertion at 120 with the first PD
                    // message at 123, inside a sequence spanning 121..130 at position 4, gives 4.
                    currAmsInd = m_StrmServ.ObjCClinestreamer_PortA.objpdDecode.m_AMSSeqLst.FindIndex(x => ((x.GlobalStIndex <= msgFirstPD.ActualGlobalIndex) && (x.GlobalSpIndex >= msgFirstPD.ActualGlobalIndex)));
                    currAms = currAmsInd;
                }
                else
                {
                    currAms = currAmsInd;
                }
            }
            else
            {
                currAms = currAmsInd;
            }
        }

        public void GetInitRespMsg_BatteryCases(TesterPowerRole tstrPwrRole, int testConditionIndex,
                                                out MsgType InitMsg, out MsgType RespMsg)
        {
            // Get_Sink_Cap/Sink_Cap is the default pair. It is kept for bring-up procedure 5 with
            // a SourceSink tester, for a Sink tester facing a non-DRP device, and when the mode
            // key is missing.
            InitMsg = MsgType.GetSinkCap;
            RespMsg = MsgType.SinkCap;
            try
            {
                // An unknown testConditionIndex throws KeyNotFoundException. It is logged, and the
                // default pair is returned.
                var PDMode = m_SupportedPDModes_Details.DictPDModeIndex[testConditionIndex];
                if ((PDMode.BuProc == BringUpProcedure.BUPROC5_GET_SINK_CAP_AND_SRC_CAP) && (tstrPwrRole == TesterPowerRole.SourceSink))
                {
                    //skip no reset after debug mode attach
                }
                else if ((tstrPwrRole == TesterPowerRole.SourceSink) || (tstrPwrRole == TesterPowerRole.Source) ||
                         (tstrPwrRole == TesterPowerRole.Sink && ModuleHelper.DUTType == USBPDDeviceType.DRP))
                {
                    // A Source or SourceSink tester, or a Sink tester facing a DRP device, queries
                    // source capabilities instead.
                    InitMsg = MsgType.GetSrcCap; RespMsg = MsgType.SourceCap;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        public void ValidateUUTRespMsg(MsgType InitMsg, MsgType RespMsg, TestCaseHelper.PDTestResult valOneTestResult, PDMessage respPDMsg)
        {
            try
            {
                // Compares the UUT's reply with what its device type and port configuration allow.
                // A null respPDMsg throws before any result is written, so the result keeps its
                // previous state.
                switch (InitMsg)
                {
                    case MsgType.GetSrcCap:
                        // A PCD-type UUT passes only when it answers Get_Source_Cap with
                        // Not_Supported.
                        if (ModuleHelper.DUTType == USBPDDeviceType.PCD)
                        {
                            valOneTestResult.UpdateTestResult((respPDMsg.msgType == MsgType.NotSuportMsg) ? TestResult.Pass : TestResult.Fail);   
                            valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message and {3} type is {4} at protocol index {5}.",
                                                                            OriginType.UUT.DeclaredName(), respPDMsg.msgType.DeclaredName(), InitMsg.DeclaredName(), OriginType.UUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), respPDMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            
                            // The port's static VIF status decides the reply that is accepted. A
                            // null status falls to the default case and fails.
                            Status? connStat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USBPD_PORT);
                            switch (connStat)
                            {
                                case Status.Off:
                                    // With the port status Off, either Source_Capabilities or
                                    // Not_Supported passes.
                                    valOneTestResult.UpdateTestResult((respPDMsg.msgType == MsgType.SourceCap || respPDMsg.msgType == MsgType.NotSuportMsg) ? TestResult.Pass : TestResult.Fail);
                                    break;
                                case Status.On:
                                    // With the port status On, only the expected response message
                                    // passes.
                                    valOneTestResult.UpdateTestResult((respPDMsg.msgType == RespMsg) ? TestResult.Pass : TestResult.Fail);
                                    break;
                                default:
                                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                                    break;
                            }
                            valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message and [{3} type = {4}],[{5} = {6}] at protocol index {7}.",
                                                                            OriginType.UUT.DeclaredName(), respPDMsg.msgType.DeclaredName(), InitMsg.DeclaredName(), OriginType.UUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), USBPD_PORT.DeclaredName(), connStat?.DeclaredName(), respPDMsg.ActualGlobalIndex));
                        }

                        break;
                    case MsgType.GetSinkCap:
                        // A VSA-type UUT must reply Not_Supported to Get_Sink_Cap. Every other
                        // type must send RespMsg.
                        if (ModuleHelper.DUTType == USBPDDeviceType.VSA)
                        {
                            valOneTestResult.UpdateTestResult((respPDMsg.msgType == MsgType.NotSuportMsg) ? TestResult.Pass : TestResult.Fail);
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult((respPDMsg.msgType == RespMsg) ? TestResult.Pass : TestResult.Fail);
                        }
                        valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message and {3} type is {4} at protocol index {5}.",
                                                                        OriginType.UUT.DeclaredName(), respPDMsg.msgType.DeclaredName(), InitMsg.DeclaredName(), OriginType.UUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), respPDMsg.ActualGlobalIndex));
                        break;
                    default:
                        // Any other request type is marked Incomplete rather than Fail, because
                        // the tester, not the UUT, sent something unexpected.
                        valOneTestResult.UpdateTestResult(TestResult.Incomplete);
                        valOneTestResult.UpdateTestDesc(string.Format("{0} sent unexpected message and kindly check the capture and confirm failure.", OriginType.Tester.DeclaredName()));
                        break;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        public void validationUUTResponse(TestCaseHelper.PDTestResult objCheck1, TestCaseHelper.PDTestResult objCheck2, PDMessage accmsg, PDMessage psrdymsg)
        {
            try
            {

                var msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // A missing Accept fails both checks. The description is written only on
                // objCheck1.
                if (accmsg == null)
                {
                    objCheck1.UpdateTestResult(TestResult.Fail);
                    objCheck2.UpdateTestResult(TestResult.Fail);
                    objCheck1.UpdateTestDesc("UUT failed to send Accept message");
                }

                else
                if (psrdymsg != null)
                {
                    // The timer check runs only when PS_RDY is present. An Accept with no PS_RDY
                    // leaves both results unchanged.
                    ValidatetSrcTransReqTimer(objCheck2, msgList, accmsg, psrdymsg);//Checking Ques1
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Iterate through Msg List and find out and return the index number for the messages
        /// REQ -> ACC -> PSRDY
        /// Search of ACC and PSRDY starts from the next PDO index after REQ when the function call was made
        /// </summary>
        /// <param name="MsgList">OUT:Request Message</param>
        /// <param name="PDOInd">IN:PDO Index</param>
        /// <param name="Crnt">IN:Current Value</param>
        /// <param name="voltage">IN: Voltage value</param>
        /// <param name="Reqmsg">OUT:Request Message</param>
        /// <param name="Accmsg">OUT:Accept Message</param>
        /// <param name="PSRdymsg">OUT:PS_Rdy Message</param>
        /// <returns></returns>
        public TestCaseHelper.ReturnStatus GetRequestPacket(List<PDMessage> MsgList,
            int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg,
            int iOccurance, int iStInd = 0)
        {
            // Starts as not found. The out messages start as fresh objects rather than null, so a
            // failed search hands back empty PDMessage instances.
            TestCaseHelper.ReturnStatus rs = new TestCaseHelper.ReturnStatus(false);
            Reqmsg = new PDMessage();
            Acceptmsg = new PDMessage();
            PSRdymsg = new PDMessage();
            try
            {
                bool bAccGcFnd = false;
                bool bPsRdyGcFnd = false, bReqGcFnd = false, bGdCRCfnd = false, bTesterGdCRCfnd = false;
                bool bReqPdoFnd = false;

                int rqstOcc = 0;
                // A negative start index is clamped to 0. Only PD-category entries are examined,
                // so group commands and other markers between packets are skipped.
                if (iStInd < 0)
                    iStInd = 0;
                for (int k = iStInd; k < MsgList.Count; k++)
                {
                    // Decoded Multi sequence data in single status                    
                    if (MsgList[k].m_MsgCategory == MsgCatagory.PDMsg)
                    {
                        PDMessage respMsg = MsgList[k];
                        if (respMsg.msgType == MsgType.SoftReset)
                        {
                            // A Soft_Reset clears every step flag, so the exchange search starts
                            // over from the next request. The occurrence counter is not reset.
                            bAccGcFnd = false;
                            bPsRdyGcFnd = false;
                            bReqGcFnd = false;
                            bGdCRCfnd = false;
                            bTesterGdCRCfnd = false;
                            bReqPdoFnd = false;
                        }
                        if (bReqPdoFnd == false && (respMsg.msgType == MsgType.SrcReq && respMsg.IsTesterMsg == true))
                        {
                            // A tester request in the last position cannot be followed by its
                            // responses, so the search ends.
                            if (((k + 1) >= MsgList.Count))
                            {
                                break;
                            }
                            var nextMsg = MsgList[k + 1];
                            // For a run of consecutive tester requests, such as retries, only the
                            // last one is considered.
                            if ((nextMsg.msgType == MsgType.SrcReq && nextMsg.IsTesterMsg == true))
                            {
                                continue;
                            }

                            //Check request submsgs for index and voltage and update message
                            PDOElement ReqDO = null;
                            PDOElement vValue = null;
                            PDOElement crntProgRqst = null;
                            SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(respMsg.PdoList, PDOEnum.ObjectPosF, out ReqDO);
                            SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(respMsg.PdoList, PDOEnum.OpVoltage, out vValue);
                            SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(respMsg.PdoList, PDOEnum.OpCurrent, out crntProgRqst);
                            // Requests are selected by their object position alone.
                            if (ReqDO.DecValue == PDOInd)
                            {
                                // Matching requests are counted from zero. Example: with
                                // iOccurance 1, the first request for this PDO is skipped and the
                                // second one is used.
                                if (rqstOcc < iOccurance)
                                {
                                    rqstOcc++;
                                    continue;
                                }
                                else
                                {
                                    Reqmsg = respMsg;
                                    bReqPdoFnd = true;
                                    // iPrevmsgInd records the request's position in MsgList, not
                                    // its global index.
                                    rs.iPrevmsgInd = k;
                                    if (voltage != 0)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER, "Message index:" + iStInd);
                                    }
                                    continue;
                                }
                            }
                        }
                        // After the request, the expected order is: GoodCRC, UUT Accept, tester
                        // GoodCRC, UUT PS_RDY, tester GoodCRC. Any other PD message at a step ends
                        // the search.
                        if (bReqPdoFnd == true && bGdCRCfnd == false)
                        {
                            // Operator precedence makes any GoodCRC acceptable here, while
                            // GoodCRCMismatch counts only when it comes from the UUT. A repeated
                            // tester request is stepped over.
                            if (respMsg.msgType == MsgType.GoodCRC || respMsg.msgType == MsgType.GoodCRCMismatch && !respMsg.IsTesterMsg)
                            {
                                bGdCRCfnd = true;
                                continue;
                            }
                            else if (respMsg.msgType == MsgType.SrcReq && respMsg.IsTesterMsg)
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (bReqPdoFnd == true && bAccGcFnd == false)
                        {
                            // The first message after the request's GoodCRC must be the UUT's
                            // Accept.
                            if (respMsg.msgType == MsgType.PSAccept && (respMsg.IsTesterMsg == false))
                            {
                                Acceptmsg = respMsg;
                                bAccGcFnd = true;
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (bReqPdoFnd == true && bTesterGdCRCfnd == false)
                        {
                            // A repeated UUT Accept is stepped over while the tester's GoodCRC for
                            // it is awaited.
                            if ((respMsg.msgType == MsgType.GoodCRC && respMsg.IsTesterMsg))
                            {
                                bTesterGdCRCfnd = true;
                                continue;
                            }
                            else if ((respMsg.msgType == MsgType.PSAccept && (respMsg.IsTesterMsg == false)))
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (bReqPdoFnd == true && bPsRdyGcFnd == false)
                        {
                            // After the tester acknowledges the Accept, the next message must be
                            // the UUT's PS_RDY.
                            if ((respMsg.msgType == MsgType.PSRdy && (respMsg.IsTesterMsg == false)))
                            {
                                PSRdymsg = respMsg;
                                bPsRdyGcFnd = true;
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (bReqPdoFnd == true && bReqGcFnd == false)
                        {
                            // The tester's GoodCRC for PS_RDY completes the exchange and ends the
                            // search. A repeated PS_RDY before it is stepped over.
                            if ((respMsg.msgType == MsgType.GoodCRC && respMsg.IsTesterMsg == true))
                            {
                                bReqGcFnd = true;
                                break;
                            }
                            else if ((respMsg.msgType == MsgType.PSRdy && (respMsg.IsTesterMsg == false)))
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (bReqPdoFnd == true && bGdCRCfnd == true)
                        {
                            if (respMsg.msgType == MsgType.SrcReq)
                            {
                                break;
                            }
                            else if (respMsg.msgType == MsgType.PSAccept || respMsg.msgType == MsgType.PSRdy || respMsg.msgType == MsgType.GoodCRC)
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

                // The step order means bTesterGdCRCfnd implies an Accept was seen, and bReqGcFnd
                // implies PS_RDY was seen. So these three flags are enough to tell a full
                // exchange.
                if (!(bReqGcFnd && bTesterGdCRCfnd && bGdCRCfnd))
                {
                    // No GoodCRC after a request also covers a request that was never found. That
                    // case is Incomplete, as a tester-side problem.
                    if (!bGdCRCfnd)
                    {
                        rs.PDCtestRes = TestResult.Incomplete;
                        rs.Status = false;
                        rs.UpdateError(string.Format("Tester failed to send the {0} message at the packet# index {1}.",
                            MsgType.SrcReq.DeclaredName(),
                            ((Reqmsg != null) ? Reqmsg.ActualGlobalIndex : -1)));
                    }
                    else if (!bTesterGdCRCfnd)
                    {
                        // The request was acknowledged, but the Accept or the tester's GoodCRC for
                        // it is missing. This is counted as a UUT failure.
                        rs.PDCtestRes = TestResult.Fail;
                        rs.Status = false;
                        rs.UpdateError(string.Format("UUT failed to send the {0} message at the packet# index {1}",
                            MsgType.PSAccept.DeclaredName(),
                            ((Reqmsg != null) ? Reqmsg.ActualGlobalIndex : -1)));
                    }
                    else
                    {
                        // Accept was acknowledged, but PS_RDY or its tester GoodCRC is missing.
                        // This is counted as a UUT failure.
                        rs.PDCtestRes = TestResult.Fail;
                        rs.Status = false;
                        rs.UpdateError(string.Format("UUT failed to send the {0} message at the packet# index {1}",
                            MsgType.PSRdy.DeclaredName(),
                            ((Acceptmsg != null) ? Acceptmsg.ActualGlobalIndex : -1)));
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER, "Messages count:" + MsgList.Count);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER, "Start Msg Index:" + iStInd);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER, string.Format("bReqGcFnd {0} bAccGcFnd {1}  bPsRdyGcFnd {2}", bGdCRCfnd, bTesterGdCRCfnd, bReqGcFnd));
                }
                else if (Acceptmsg == null || PSRdymsg == null)
                {
                    rs.PDCtestRes = TestResult.Incomplete;
                    rs.Status = false;
                    rs.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    // Pass is set only when all steps were found in order after the selected
                    // request.
                    rs.PDCtestRes = TestResult.Pass;
                    rs.Status = true;
                }
            }
            catch (Exception ex)
            {

                // On an exception only Status and the error text are set. PDCtestRes keeps the
                // value given by the ReturnStatus constructor.
                rs.Status = false;
                rs.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER, "PD2_CTS_Factory_C1-> GetRequestSequenceMsgs()" + ex);
            }
            return rs;
        }
    }
}
