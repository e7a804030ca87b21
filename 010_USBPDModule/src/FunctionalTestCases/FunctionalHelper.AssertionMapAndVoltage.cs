/*
 * Maps expected USB PD protocol assertions onto packets captured on port A, checks the timing
 * between neighbouring matched packets, and checks LSADC voltage and current readings taken around
 * them, then gathers the per-step results into a PDTestResult. MapAssertionPackets_Tester must run
 * first, because it stores a validatedMsg on each tester assertion. MapAssertionPackets_DUT then
 * searches for each DUT assertion only between those tester packets, which it finds through
 * GetTesterPacket. ValidateTimeDiff and Validate_VoltageParameters read the start times of the
 * validatedMsg packets, and ValidateLSADCVoltage hands the window it computes to
 * ValidateAverageValue. Packets come from the stream server held in m_ObjCommonConfi, and each
 * method logs exceptions from its body instead of throwing.
 */
namespace USB_PDModule.FunctionalTestCases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Flir.Atlas.Image;    

    using AppFrameWork;

    using BeltaRex;


    using SelvaDex;

    using TestCaseHelper;

    using System.Data;
    
    internal partial class FunctionalHelper
    {
        /// <summary>
        /// Matches each tester-side assertion (bIsTstrMsg set, with protocol parameters, not a
        /// SRC_TRANS type) to the first port A packet whose message type and present and previous
        /// FSM states equal the expected ones. The search runs forward from iPrevInd up to
        /// iGlobalSpIndex. Matches must appear in list order, because after a hit the next search
        /// starts one past that packet's global index. An assertion with no hit gets Warning or
        /// ReRunRequired, depending on the expected transition and a CC voltage check.
        /// </summary>
        public void MapAssertionPackets_Tester(List<ValidationParameters> lstAssertionPktStr, int iPrevInd = 0, int iGlobalSpIndex = 0)
        {
            try
            {
                List<int> lstMatchingPktID = new List<int>();
                // iCurrInd is the search cursor shared by all assertions and moves only on a
                // match, so an assertion that is not found leaves the next one searching from the
                // same place. Example: iPrevInd 5 and a first match at global index 9 make the
                // second assertion scan from 10.
                int iCurrInd = iPrevInd;
                PDMessage valMsg = null;

                // Zero and -1 both mean no upper bound was given, so the whole captured port A
                // list is searched.
                if (iGlobalSpIndex == 0 || iGlobalSpIndex == -1)
                    iGlobalSpIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                for (int iIndex = 0; iIndex < lstAssertionPktStr.Count; iIndex++)
                {
                    ValidationParameters objValParam = lstAssertionPktStr[iIndex];

                    // DUT entries, entries without protocol parameters and SRC_TRANS entries are
                    // left untouched here; MapAssertionPackets_DUT handles the DUT entries.
                    if (objValParam.bIsTstrMsg && objValParam.m_ProtocolParam != null &&  !(objValParam.m_ProtocolParam.m_msgType == MsgType.USBPDPROT_SRC_TRANS))
                    {
                        ProtocolParameters objProtParam = objValParam.m_ProtocolParam;

                        for (int i = iCurrInd; i < iGlobalSpIndex; i++)
                        {
                            valMsg = m_ObjCommonConfi.m_StrmSrv.GetNextPacket(i, CommunicationPORT.PortA);

                            if (valMsg != null)
                            {
                                if (valMsg.msgType == objProtParam.m_msgType &&
                                    valMsg.fsmState_Present == objProtParam.m_FSMPresent &&
                                    valMsg.fsmState_Previous == objProtParam.m_FSMPrevious)
                                {
                                    // When secondary validation is requested, a packet that
                                    // matches type and states but not the secondary type is
                                    // skipped, and the scan goes on to the next packet instead of
                                    // failing.
                                    if(objProtParam.m_bValidateSec)
                                    {
                                        if (!(objProtParam.m_SecMsgType == valMsg.msgTypeSec))
                                        {
                                            continue;
                                        }
                                    }

                                    lstMatchingPktID.Add(valMsg.ActualGlobalIndex);
                                    lstAssertionPktStr[iIndex].validatedMsg = valMsg;
                                    // Moving the cursor past the matched packet keeps the next
                                    // tester assertion from matching the same packet or an earlier
                                    // one.
                                    iCurrInd = lstMatchingPktID.Last() + 1;

                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Passed);
                                    // The matched port A packet is passed to the common config to
                                    // obtain the related port-two packet, and both go into the
                                    // result's packet details.
                                    PDMessage tstrValMsg = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(valMsg);
                                    lstAssertionPktStr[iIndex].objTestResult.MapPacketDetails(valMsg, null, tstrValMsg);

                                    break;
                                }
                            }
                            else
                            {
                                // A null packet ends the scan for this assertion. The two SRC_CHNG
                                // transitions (SRC_READY to SRC_TRANS_FOR_DEF, and TS_SRC_CHK_4 to
                                // TS_SRC_CHK_1) are only given a Warning instead of the voltage
                                // check.
                                if ((objProtParam.m_msgType == MsgType.USBPDPROT_SRC_CHNG &&
                                    objProtParam.m_FSMPrevious == MsgTypeSec.SRC_READY &&
                                    objProtParam.m_FSMPresent == MsgTypeSec.SRC_TRANS_FOR_DEF)
                                    || (objProtParam.m_msgType == MsgType.USBPDPROT_SRC_CHNG &&
                                    objProtParam.m_FSMPrevious == MsgTypeSec.TS_SRC_CHK_4 &&
                                    objProtParam.m_FSMPresent == MsgTypeSec.TS_SRC_CHK_1))
                                {
                                    // if FSm state are Src get from read to transition for default skip the Accept message check
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Warning);
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc("PUT failed to assert Rp or Rd");
                                }
                                else
                                {
                                    double dMeasuredVBus = 0;
                                    // ValidateRpChangeVoltage gets the cursor position. When it
                                    // returns true, a rerun is requested; otherwise the VBus value
                                    // it wrote back through the ref argument is reported with a
                                    // Warning.
                                    bool bVBusStatus = ValidateRpChangeVoltage(iCurrInd, ref dMeasuredVBus);
                                    if (bVBusStatus)
                                    {
                                        lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.ReRunRequired);

                                        String sErrDesc = lstAssertionPktStr[iIndex].m_ProtocolParam.ErrorDescription;

                                        // An empty ErrorDescription falls back to the generic
                                        // missing-packet text; a configured description replaces
                                        // it.
                                        if (sErrDesc == "")
                                            lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc("Tester packet is missing");
                                        else
                                            lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc(sErrDesc);
                                    }
                                    else
                                    {
                                        lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Warning);
                                        lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc(string.Format("UUT failed to give proper CC voltage.Measured voltage:{0}", dMeasuredVBus));
                                    }
                                }

                                // This break stops scanning after the first null packet, whatever
                                // result was set above.
                                break;
                            }
                        }

                        // Still Incomplete here covers assertions the scan did not resolve, e.g.
                        // the scan reached iGlobalSpIndex without a match, or the range was empty
                        // because the cursor was already at or past it. The same transition and
                        // voltage rules as the null-packet branch then decide the outcome.
                        if (lstAssertionPktStr[iIndex].objTestResult.TestResult == TestResult.Incomplete)
                        {
                            if ((objProtParam.m_msgType == MsgType.USBPDPROT_SRC_CHNG &&
                                objProtParam.m_FSMPrevious == MsgTypeSec.SRC_READY &&
                                objProtParam.m_FSMPresent == MsgTypeSec.SRC_TRANS_FOR_DEF)
                                || (objProtParam.m_msgType == MsgType.USBPDPROT_SRC_CHNG &&
                                objProtParam.m_FSMPrevious == MsgTypeSec.TS_SRC_CHK_4 &&
                                objProtParam.m_FSMPresent == MsgTypeSec.TS_SRC_CHK_1))
                            {
                                // if FSm state are Src get from read to transition for default skip the Accept message check
                                lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Warning);
                                lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc("PUT failed to assert Rp/Rd");
                            }
                            else
                            {
                                double dMeasuredVBus = 0;
                                bool bVBusStatus = ValidateRpChangeVoltage(iCurrInd, ref dMeasuredVBus);
                                if (bVBusStatus)
                                {
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.ReRunRequired);
                                    String sErrDesc = lstAssertionPktStr[iIndex].m_ProtocolParam.ErrorDescription;

                                    if (sErrDesc == "")
                                        lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc("Tester packet is missing");
                                    else
                                        lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc(sErrDesc);
                                }
                                else
                                {
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Warning);
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc(string.Format("UUT failed to give proper CC voltage.Measured voltage:{0}", dMeasuredVBus));
                                }
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; entries not yet reached keep whatever
                // result they already had.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Matches each DUT-side assertion (bIsTstrMsg not set) to a port A packet lying between
        /// the packets already matched for the nearest tester assertions before and after it in the
        /// list. The window starts at the earlier tester packet itself and ends just before the
        /// later one. The matching rules on type, FSM states and secondary type are the same as in
        /// the tester pass.
        /// </summary>
        public void MapAssertionPackets_DUT(List<ValidationParameters> lstAssertionPktStr, int iPrevInd = 0, int iGlobalSpIndex = 0)
        {
            try
            {                
                int lastStreamMsg = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                PDMessage tmpLocaVal = null;

                // Counting the DUT assertions up front lets the loop recognise the last one, which
                // is the only one allowed to have no matched tester packet after it.
                int iTotalValidations = lstAssertionPktStr.Where(x => !x.bIsTstrMsg && x.m_ProtocolParam != null && !(x.m_ProtocolParam.m_msgType == MsgType.USBPDPROT_SRC_TRANS)).Count();

                for (int iCurrInd = iPrevInd, iValidation = 0, iIndex = 0; iIndex < lstAssertionPktStr.Count; iIndex++)
                {
                    ValidationParameters objValParam = lstAssertionPktStr[iIndex];

                    if (!objValParam.bIsTstrMsg && objValParam.m_ProtocolParam != null && !(objValParam.m_ProtocolParam.m_msgType == MsgType.USBPDPROT_SRC_TRANS))
                    {
                        iValidation++;

                        // Both lookups walk the list away from iIndex and skip tester entries that
                        // were never matched. Each returns -1 when it runs off either end.
                        int iTesterMsgInd = GetTesterPacket(iIndex, false, lstAssertionPktStr);
                        int iTesterMsgIndNt = GetTesterPacket(iIndex, true, lstAssertionPktStr);

                        // && binds tighter than ||, so the window is built when both neighbours
                        // exist, or when only the earlier one exists and this is the last DUT
                        // assertion. Example: for [T0, D1, T2, D3] with T0 matched at 4 and T2 at
                        // 12, D1 scans 4 to 11, and D3, being the last DUT entry, scans from 12 to
                        // the end.
                        if (iTesterMsgInd > -1 && iTesterMsgIndNt > -1 || (iTesterMsgInd > -1 && iTotalValidations == iValidation))
                        {
                            if (iTesterMsgIndNt == -1)
                            {
                                // For the last DUT assertion the window is closed by
                                // iGlobalSpIndex when it is positive, otherwise by the total
                                // captured count, so 0 and -1 both mean the whole capture.
                                if (iGlobalSpIndex > 0)
                                    iTesterMsgIndNt = iGlobalSpIndex;
                                else
                                    iTesterMsgIndNt = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                            }

                            ProtocolParameters objProtParam = objValParam.m_ProtocolParam;

                            for (int i = iTesterMsgInd; i < iTesterMsgIndNt; i++)
                            {
                                tmpLocaVal = m_ObjCommonConfi.m_StrmSrv.GetNextPacket(i, CommunicationPORT.PortA);

                                if (tmpLocaVal != null)
                                {
                                    if (tmpLocaVal.msgType == objProtParam.m_msgType &&
                                        tmpLocaVal.fsmState_Present == objProtParam.m_FSMPresent &&
                                        tmpLocaVal.fsmState_Previous == objProtParam.m_FSMPrevious)
                                    {
                                        // A secondary-type mismatch skips this packet and keeps
                                        // scanning the window.
                                        if(objProtParam.m_bValidateSec)
                                        {
                                            if (!(objProtParam.m_SecMsgType == tmpLocaVal.msgTypeSec))
                                            {
                                                continue;
                                            }
                                        }

                                        lstAssertionPktStr[iIndex].validatedMsg = tmpLocaVal;
                                        lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Passed);
                                        PDMessage tstrValMsg = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(tmpLocaVal);
                                        lstAssertionPktStr[iIndex].objTestResult.MapPacketDetails(tmpLocaVal, null, tstrValMsg);
                                        break;
                                    }
                                }
                            }

                            // An assertion left unmatched inside a window whose bounding tester
                            // packets were both found is reported as a Warning rather than a
                            // rerun.
                            if (objValParam.objTestResult.TestResult == TestResult.Incomplete)
                            {
                                lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.Warning);
                                string sErrDesc = lstAssertionPktStr[iIndex].m_ProtocolParam.ErrorDescription;

                                if (sErrDesc == "")
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc("PUT transition fails");
                                else
                                    lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc(sErrDesc);
                            }
                        }
                        else
                        {                            
                            // Without a bounding tester packet no window can be built, so the
                            // capture is treated as incomplete and a rerun is requested.
                            lstAssertionPktStr[iIndex].objTestResult.UpdateTestResult(TestResult.ReRunRequired);
                            lstAssertionPktStr[iIndex].objTestResult.UpdateTestDesc("Incomplete capture, please rerun the test case. Tester packet is missing");

                        }
                        iCurrInd++;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Steps from iSeqIndex one position at a time, forward when IsNext is true and backward
        /// otherwise, and returns the global packet index of the first tester entry that has a
        /// validated message. The start index itself is never checked, and DUT entries and
        /// unmatched tester entries are stepped over. Example: going backward from index 3 checks
        /// entries 2, 1 and 0, then index -1 returns -1.
        /// </summary>
        public int GetTesterPacket(int iSeqIndex, bool IsNext, List<ValidationParameters> lstAssertionPktStr)
        {
            try
            {
                while (true)
                {
                    if (IsNext)
                        iSeqIndex = iSeqIndex + 1;
                    else
                        iSeqIndex = iSeqIndex - 1;


                    // Leaving the list bounds is the only exit besides a hit, so the loop ends
                    // after at most Count + 1 steps.
                    if (iSeqIndex >= 0 && iSeqIndex < lstAssertionPktStr.Count)
                    {
                        if (lstAssertionPktStr[iSeqIndex].bIsTstrMsg)
                        {
                            if (lstAssertionPktStr[iSeqIndex].validatedMsg != null)
                            {
                                return lstAssertionPktStr[iSeqIndex].validatedMsg.ActualGlobalIndex;
                            }
                        }                        
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);                
            }

            return -1;
        }

        /// <summary>
        /// Checks the time gap between each pair of neighbouring entries that both have a matched
        /// packet, using the later entry's m_dTime_Min_ms and m_dTime_max_ms, and sets the later
        /// entry's result. Each entry's limits therefore describe its delay after the entry before
        /// it. Pairs with an unmatched side are skipped.
        /// </summary>
        private void ValidateTimeDiff(List<ValidationParameters> lstAssertionPktStr)
        {
            try
            {               
                for (int iIndex = 0; iIndex < lstAssertionPktStr.Count - 1; iIndex++)
                {
                    ValidationParameters objValParam = lstAssertionPktStr[iIndex];
                    ValidationParameters objValParamNext = lstAssertionPktStr[iIndex + 1];

                    if (objValParam.validatedMsg != null && objValParamNext.validatedMsg != null)
                    {
                        // The first entry has no predecessor to be timed against, so a matched
                        // first entry simply passes.
                        if (iIndex == 0)
                        {
                            objValParam.objTestResult.UpdateTestResult(TestResult.Passed);
                        }

                        // Start times are in seconds, so the difference is scaled to milliseconds.
                        // Example: 1.250 s and 1.262 s give 12 ms, which passes for limits of 10
                        // to 15 ms.
                        double dTimeDiff = (objValParamNext.validatedMsg.dStartTime - objValParam.validatedMsg.dStartTime) * 1000;

                        // A limit of -1 on either side turns the timing check off, and the later
                        // entry passes.
                        if(objValParamNext.m_ProtocolParam.m_dTime_Min_ms != -1 && objValParamNext.m_ProtocolParam.m_dTime_max_ms != -1)
                        {
                            if (dTimeDiff >= objValParamNext.m_ProtocolParam.m_dTime_Min_ms && dTimeDiff <= objValParamNext.m_ProtocolParam.m_dTime_max_ms)
                            {
                                String sErrMsg = "Min= "+ objValParamNext.m_ProtocolParam.m_dTime_Min_ms.ToString("#0.###") + "ms - Max = " + objValParamNext.m_ProtocolParam.m_dTime_max_ms.ToString("#0.###") + "ms. Obtained time difference is " + dTimeDiff.ToString("#0.###") + "ms";
                                objValParamNext.objTestResult.UpdateTestDesc(sErrMsg);

                                objValParamNext.objTestResult.UpdateTestResult(TestResult.Passed);
                            }
                            else if(dTimeDiff<0)
                            {
                                // A negative gap means the later entry's packet started first. It
                                // is reported as an absolute value and passes without being
                                // compared with the range.
                                dTimeDiff = Math.Abs(dTimeDiff);
                                String sErrMsg = "Min= " + objValParamNext.m_ProtocolParam.m_dTime_Min_ms.ToString("#0.###") + "ms - Max = " + objValParamNext.m_ProtocolParam.m_dTime_max_ms.ToString("#0.###") + "ms. Obtained time difference(abs) is " + dTimeDiff.ToString("#0.###") + "ms";
                                objValParamNext.objTestResult.UpdateTestDesc(sErrMsg);

                                objValParamNext.objTestResult.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                string sErrMsg = "";
                                sErrMsg += " Should be obtained between " + objValParamNext.m_ProtocolParam.m_dTime_Min_ms.ToString("#0.###") + "ms - " + objValParamNext.m_ProtocolParam.m_dTime_max_ms.ToString("#0.###") + "ms. Obtained time difference is " + dTimeDiff.ToString("#0.###") + "ms";
                                
                                // Outside the range, a tester packet asks for a rerun, except for
                                // the two SRC_CHNG transitions, which get only a Warning, as DUT
                                // packets do.
                                if (objValParamNext.validatedMsg.IsTesterMsg)
                                {
                                    if((objValParamNext.validatedMsg.msgType == MsgType.USBPDPROT_SRC_CHNG && objValParamNext.validatedMsg.fsmState_Previous == MsgTypeSec.SRC_READY && objValParamNext.validatedMsg.fsmState_Present == MsgTypeSec.SRC_TRANS_FOR_DEF) || (objValParamNext.validatedMsg.msgType == MsgType.USBPDPROT_SRC_CHNG && objValParamNext.validatedMsg.fsmState_Previous == MsgTypeSec.TS_SRC_CHK_4 && objValParamNext.validatedMsg.fsmState_Present == MsgTypeSec.TS_SRC_CHK_1))
                                    {
                                        // if FSm state are Src get from read to transition for default skip the Accept message check
                                        objValParamNext.objTestResult.UpdateTestResult(TestResult.Warning);
                                    }
                                    else
                                        objValParamNext.objTestResult.UpdateTestResult(TestResult.ReRunRequired);
                                }
                                else
                                    objValParamNext.objTestResult.UpdateTestResult(TestResult.Warning);

                                objValParamNext.objTestResult.UpdateTestDesc(sErrMsg);
                            }
                        }
                        else
                        {
                            objValParamNext.objTestResult.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {
                        // When the pair cannot be timed, a matched first entry still gets its
                        // Passed result; later entries keep what the mapping step gave them.
                        if (iIndex == 0 && objValParam.validatedMsg != null)
                            objValParam.objTestResult.UpdateTestResult(TestResult.Passed);

                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// For each entry, checks its LSADC voltage or current readings relative to the packet
        /// start time and attaches each evaluated check to the entry's result as a secondary test.
        /// A list in m_LstVoltParam is used in place of the single m_VoltParam when both are set.
        /// </summary>
        private void Validate_VoltageParameters(List<ValidationParameters> lstAssertionPktStr)
        {
            try
            {
                for (int iIndex = 0; iIndex < lstAssertionPktStr.Count; iIndex++)
                {
                    ValidationParameters objValParam = lstAssertionPktStr[iIndex];

                    if (lstAssertionPktStr[iIndex].m_LstVoltParam != null)
                    {
                        for (int iVoltParam = 0; iVoltParam < objValParam.m_LstVoltParam.Count; iVoltParam++)
                        {
                            VoltageParameters objVolParam = objValParam.m_LstVoltParam[iVoltParam];
                            double dStTime = 0;

                            // The start time depends only on the entry, so every parameter in the
                            // list gets the same start time or the same missing-start outcome.
                            // Example: a disconnect-request entry with no matched packet but a
                            // dStartCapTime of 3.5 validates all its parameters from 3.5 s.
                            bool bVoltFlag = GetVoltageValidationStatus(objValParam, out dStTime);
                            if (bVoltFlag)
                            {
                                // This rerun result stays on the voltage parameter; only evaluated
                                // checks are attached to the entry's result through AddSecTest.
                                objVolParam.objSecTstRes.UpdateTestResult(TestResult.ReRunRequired);
                                objVolParam.objSecTstRes.UpdateTestDesc("Incomplete capture to validate " + objVolParam.lsadcChannel.DeclaredName() + ". Could not get the start time. Please rerun the test case");
                            }
                            else
                            {
                                ValidateLSADCVoltage(objVolParam, objVolParam.bIsTesterVoltValidation, dStTime);
                                lstAssertionPktStr[iIndex].objTestResult.AddSecTest(objVolParam.objSecTstRes, true);
                            }
                        }
                    }
                    else if (lstAssertionPktStr[iIndex].m_VoltParam != null)
                    {
                        VoltageParameters objVolParam = lstAssertionPktStr[iIndex].m_VoltParam;

                        // The single parameter has no fallback start time: without a matched
                        // packet a rerun is requested.
                        if (objValParam.validatedMsg == null)
                        {
                            objVolParam.objSecTstRes.UpdateTestResult(TestResult.ReRunRequired);
                            objVolParam.objSecTstRes.UpdateTestDesc("Incomplete capture to validate " + objVolParam.lsadcChannel.DeclaredName() + ". Could not get the start time. Please rerun the test case");
                        }
                        else
                        {
                            ValidateLSADCVoltage(objVolParam, objVolParam.bIsTesterVoltValidation, objValParam.validatedMsg.dStartTime);
                            lstAssertionPktStr[iIndex].objTestResult.AddSecTest(objVolParam.objSecTstRes, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns true when no start time can be found, and otherwise puts the start time in
        /// dStTime. A matched packet supplies its own start time. An unmatched SRC or SINK
        /// disconnect request falls back to the capture start time when that is positive, and any
        /// other unmatched entry returns true.
        /// </summary>
        private static bool GetVoltageValidationStatus(ValidationParameters currValParam, out double dStTime)
        {
            bool bVoltFlag = false;

            dStTime = 0;
            try
            {
                if (currValParam.validatedMsg == null)
                {
                    if (currValParam.m_ProtocolParam.m_msgType == MsgType.USBPDPROT_REQ_SRC_DISC ||
                        currValParam.m_ProtocolParam.m_msgType == MsgType.USBPDPROT_REQ_SINK_DISC)
                    {
                        if (currValParam.objTestResult.dStartCapTime > 0)
                        {
                            dStTime = currValParam.objTestResult.dStartCapTime;
                        }
                        else
                        {
                            bVoltFlag = true;
                        }
                    }
                    else
                        bVoltFlag = true;
                }
                else
                {
                    dStTime = currValParam.validatedMsg.dStartTime;
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return bVoltFlag;
        }

        /// <summary>
        /// Finds when the channel crosses its reference level near the packet, then averages from
        /// that moment to the end of the configured window. The window runs from dPktStTime plus
        /// dStartTime_Offset_Sec for dTimeInterval_Sec seconds.
        /// </summary>
        public void ValidateLSADCVoltage(VoltageParameters objVoltParam, bool IsTester, double dPktStTime)
        {
            try
            {
                bool bRisingEdge = objVoltParam.bIsRisingEdge;

                // Called with the window start before the edge search reads samples;
                // ValidateAverageValue makes the same call with its window end.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dPktStTime + objVoltParam.dStartTime_Offset_Sec);

                double dValidationStartTime = objVoltParam.dStartTime_Offset_Sec + dPktStTime;
                double dValidationEndTime = dPktStTime + objVoltParam.dTimeInterval_Sec + objVoltParam.dStartTime_Offset_Sec;

                // The edge is searched for the length of the start offset from the window start,
                // or over the full interval when the offset is zero.
                double dValidationTimeInterval = objVoltParam.dStartTime_Offset_Sec;

                if (dValidationTimeInterval == 0)
                    dValidationTimeInterval = objVoltParam.dTimeInterval_Sec;

                // A rising edge is detected against the minimum level, and a falling edge against
                // the maximum.
                double dRefValue = objVoltParam.dMaxVolt;
                if (bRisingEdge)
                    dRefValue = objVoltParam.dMinVolt;

                long clockTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)objVoltParam.lsadcChannel, dValidationStartTime, dValidationTimeInterval, dRefValue, bRisingEdge);
                double time = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);

                //Time calculation
                double dCalcInterval = 0;
                // A non-positive time is taken as no crossing found, and averaging then begins at
                // the packet start time rather than at the offset window start.
                if (time <= 0)
                {
                    time = dPktStTime;
                }

                // calculate the actual validation time, (Start time offset - Validation state time)
                dCalcInterval = dValidationEndTime - time;

                // Taking the absolute value keeps the interval positive when the crossing lies
                // after the window end. Example: a packet at 2.0 s, an offset of 0.1 s and an
                // interval of 0.5 s give a 2.1 to 2.6 s window; a crossing at 2.15 s averages 2.15
                // to 2.6 s, and no crossing averages 2.0 to 2.6 s.
                if (dCalcInterval < 0)
                    dCalcInterval = Math.Abs(dCalcInterval);

                ValidateAverageValue(objVoltParam, time, dCalcInterval, IsTester);
            }
            catch (Exception ex)
            {
                // The exception goes to the debug logger, prefixed with the method name, instead
                // of the factory logger the other methods use.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Production);
            }
        }

        /// <summary>
        /// Averages an LSADC channel from dStartTime to dStartTime plus dTimeInterval and picks the
        /// average, minimum or maximum reading according to funVoltValidationParam. The pass or
        /// failure, with the range and reading, is recorded in the parameter's secondary result. On
        /// failure, bIsTesterVltValidation chooses between a rerun and a Warning.
        /// </summary>
        public void ValidateAverageValue(VoltageParameters vltParam, double dStartTime, double dTimeInterval, bool bIsTesterVltValidation = false, bool bGetStartTime = false)
        {
            try
            {
                AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dStartTime + dTimeInterval);

                // With bGetStartTime, the start moves to the first rising crossing of dMinVolt
                // while the end stays fixed. Example: a start of 1.0 s, an interval of 0.5 s and a
                // crossing at 1.2 s give a start of 1.2 s and an interval of 0.3 s.
                if (bGetStartTime)
                {
                    long clockTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)vltParam.lsadcChannel, dStartTime, dTimeInterval, vltParam.dMinVolt, true);
                    double time = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTick);

                    if (time > 0)
                    {
                        dTimeInterval -= (time - dStartTime);
                        dStartTime = time;
                    }
                }

                string sUnit = "V";
                // Channels in this list measure current, so their text says current and amperes;
                // any other channel is reported as voltage in volts.
                List<LSADC_Channel> lstCurrLines = new List<LSADC_Channel>();

                lstCurrLines.Add(LSADC_Channel.I_VBus_AC_Hi_RMS);
                lstCurrLines.Add(LSADC_Channel.I_VBus_AC_Lo_RMS);
                lstCurrLines.Add(LSADC_Channel.I_VBus_DC);
                lstCurrLines.Add(LSADC_Channel.I_VBus_IN_Avg);
                lstCurrLines.Add(LSADC_Channel.I_VBus_AC_Lo_RMS);
                lstCurrLines.Add(LSADC_Channel.I_VBus_DC_Peak);

                String sChannel = "voltage";
                if (lstCurrLines.Contains(vltParam.lsadcChannel))
                {
                    sChannel = "current";
                    sUnit = "A";
                }

                String sDesc = "Validation time range : " + dStartTime.ToString("#0.###") + "sec to " + (dStartTime + dTimeInterval).ToString("#0.###") + "sec";
                String sValType = "Expected " + sChannel + " in " + vltParam.lsadcChannel.DeclaredName() + ": Min = " + vltParam.dMinVolt.ToString("#0.###") + sUnit + " and Max = " + vltParam.dMaxVolt.ToString("#0.###") + sUnit;
                double dMinValMinVolt = 0;
                double dMinValMaxVolt = 0;
                // The out values carry the window's minimum and maximum readings alongside the
                // returned average.
                double dAvg = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vltParam.lsadcChannel, dStartTime, dTimeInterval, out dMinValMinVolt, out dMinValMaxVolt);
                double dVltValForMinMax = dAvg;

                if (vltParam.funVoltValidationParam == Functional_Volt_Validation.MIN)
                    dVltValForMinMax = dMinValMinVolt;
                else if (vltParam.funVoltValidationParam == Functional_Volt_Validation.MAX)
                    dVltValForMinMax = dMinValMaxVolt;

                // A NaN reading is treated as 0, so it fails any positive minimum.
                if (double.IsNaN(dVltValForMinMax))
                    dVltValForMinMax = 0;


                // The sign is dropped before the comparison, so a reading of -4.9 counts as 4.9.
                if (dVltValForMinMax < 0)
                    dVltValForMinMax = Math.Abs(dVltValForMinMax);

                // MinVoltValidation is a field of the class, so this overwrites the value for any
                // other code that reads it.
                MinVoltValidation = vltParam.dMinVolt;

                // MaxOffset widens only the upper limit. Example: with a min of 4.75 V, a max of
                // 5.25 V and an offset of 0.1 V, a reading of 5.3 V passes and is reported as 5.25
                // V.
                if ((dVltValForMinMax >= MinVoltValidation) && (dVltValForMinMax <= (vltParam.dMaxVolt + vltParam.MaxOffset)))
                {
                    vltParam.objSecTstRes.UpdateTestResult(TestResult.Passed);

                    if (dVltValForMinMax > vltParam.dMaxVolt && dVltValForMinMax <= (vltParam.dMaxVolt + vltParam.MaxOffset))
                        dVltValForMinMax = vltParam.dMaxVolt;
                }
                else
                {
                    // A failed tester-side reading asks for a rerun; a failed DUT reading gives a
                    // Warning.
                    if (bIsTesterVltValidation)
                        vltParam.objSecTstRes.UpdateTestResult(TestResult.ReRunRequired);
                    else
                        vltParam.objSecTstRes.UpdateTestResult(TestResult.Warning);
                }

                sValType += " .Obtained "+ sChannel + " = " + dVltValForMinMax.ToString("#0.###") + sUnit;

                vltParam.objSecTstRes.UpdateTestDesc(sDesc);
                vltParam.objSecTstRes.UpdateTestDesc(sValType);

                // The window stored on the result is the one after any bGetStartTime shift.
                vltParam.objSecTstRes.StartTime = dStartTime;
                vltParam.objSecTstRes.StopTime = dStartTime + dTimeInterval;
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Sorts the entries by test step index and adds each entry's result to testObj under
        /// HighToLow priority, logging the capture index of entries that have one. When
        /// bUpdateTestResult is false, nothing is added to testObj.
        /// </summary>
        public void UpdateTestResult(PDTestResult testObj, List<ValidationParameters> lstAssertionPktStr, bool bUpdateTestResult = true)
        {
            try
            {
                // OrderBy builds a new list, so the caller's list keeps its original order.
                lstAssertionPktStr = lstAssertionPktStr.OrderBy(o => o.m_TstStepInd).ToList();

                if (bUpdateTestResult)
                {
                    testObj.SetTestResultUpdatePriority(TestValidationPriority.HighToLow);
                    for (int iIndex = 0; iIndex < lstAssertionPktStr.Count; iIndex++)
                    {
                        testObj.AddTest(lstAssertionPktStr[iIndex].objTestResult);

                        // A capture index of zero or less is not logged.
                        if (lstAssertionPktStr[iIndex].objTestResult.ProtCaptureIndex > 0)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, lstAssertionPktStr[iIndex].objTestResult.TestName + string.Format(" : Message Index : {0}", lstAssertionPktStr[iIndex].objTestResult.ProtCaptureIndex), DebLogIdentifier.Production);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Feeds the result of every sub-test in testObj.TestList back into testObj itself, so the
        /// parent's result is rebuilt from its children through PDTestResult.UpdateTestResult.
        /// </summary>
        public void UpdateTst(PDTestResult testObj)
        {
            try
            {
                for (int iIndex = 0; iIndex < testObj.TestList.Count; iIndex++)
                {
                    testObj.UpdateTestResult(testObj.TestList[iIndex].TestResult);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the PD contract on port A when the VIF marks PD support as applicable, and
        /// returns a LowToHigh result named "Validate PD contract". iLastPktInd is updated first by
        /// UpdateTestCaseStartIndexStatus and then by the overload's return value, so the caller
        /// continues from the index left here.
        /// </summary>
        public PDTestResult Validate_PDC_Tester(ControllerConfigEnum tstrPowerRole, ref int iLastPktInd)
        {
            PDTestResult iResult = new PDTestResult(TestValidationPriority.LowToHigh);

            iResult.TestName = "Validate PD contract";
            try
            {
                Status? statusSupp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_MODULE_ADI_USB_PD_PS_SUPP);

                // When this returns false, the result is returned as TryGetVIFElementStatus_New
                // left it, with no further checks.
                bool PdSuppFlag = ModuleHelper.TryGetVIFElementStatus_New(statusSupp, iResult, USB_PD_Module_C2_Enums.PD_MODULE_ADI_USB_PD_PS_SUPP);

                if (PdSuppFlag)
                {
                    iLastPktInd = UpdateTestCaseStartIndexStatus(null, iLastPktInd);

                    if (statusSupp == Status.Applicable)
                    {
                        iLastPktInd = Validate_PDC_Tester(iResult, m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, tstrPowerRole, iLastPktInd, m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count);
                        PDMessage pdSrcMsg = null;

                        // The packet at the returned index is mapped only when the index is below
                        // the CC line message count; otherwise null is mapped.
                        if (iLastPktInd < m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count)
                            pdSrcMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iLastPktInd];

                        iResult.MapPacketDetails(pdSrcMsg);
                    }
                    else
                    {
                        iResult.UpdateTestResult(TestResult.Failed);
                        iResult.UpdateTestDesc("PUT doesnt support PD");
                    }
                    
                    // A result still Incomplete after these checks becomes a rerun with the shared
                    // incomplete-capture description.
                    if (iResult.TestResult == TestResult.Incomplete)
                    {
                        iResult.UpdateTestResult(TestResult.ReRunRequired);
                        iResult.UpdateTestDesc(m_IncompleteErrDesc);
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return iResult;
        }
    }
}
