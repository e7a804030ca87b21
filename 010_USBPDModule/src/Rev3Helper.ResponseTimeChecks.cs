/*
 * Measures the gap between a start and a stop message in a captured USB PD message list, or checks
 * that a QC vendor message gets the expected reply, and records the outcome and a description on
 * the given PDTestResult. The response-time checks share one pattern. A forward scan picks the
 * start by type, sender and occurrence, and a second scan picks the stop after it. The gap comes
 * from sample indices on C2 hardware or from timestamps otherwise, and it is compared with
 * millisecond limits converted to seconds. They differ in how the stop occurrence is counted,
 * whether the scan is bounded, and whether QC command fields drive the matching. The sequence
 * check writes the matched positions back into the ValidateMsgSeq objects passed in, and every
 * method catches exceptions, logs them to the debug logger and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule;
using SelvaDex;
using Brivatra.Report.SignLib;
using AppFrameWork;
using BeltaRex;

namespace USB_PDModule
{
    public partial class Rev3Helper
    {
        /// <summary>
        /// Finds the start and stop messages for a response-time check and records PASS, FAIL or
        /// INCOMPLETE on testObj. Limits are in milliseconds and a negative limit disables that
        /// bound. The stop search ignores the stop occurrence index and takes the first match after
        /// the start message. Returns true only on PASS.
        /// </summary>
        public bool ValidateResponseTime_Msgpck_PD3_Debug(PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms, bool isStartmsgGoodCRC = false, int stIndex = 0)
        {
            bool isValid = false;
            try
            {
                PDMessage startMsg = null;
                PDMessage stopMsg = null;
                bool startFound = false;
                int startOccurrence = 0;
                // If no start message is found, stopSearchIndex stays at stIndex. The stop loop
                // still runs, but its startFound test rejects every element, so the outcome is
                // INCOMPLETE.
                int stopSearchIndex = stIndex;
                // A null descriptor is never dereferenced here; it leads straight to the
                // INCOMPLETE branch with the plain "Incomplete" text.
                if (stmsgIndex != null && spmsgIndex != null)
                {
                    for (int index = stIndex; index < msglst.Count; index++)
                    {
                        // A candidate start must match both the message type and whether the
                        // tester sent it; other fields such as the SOP type are not checked in
                        // this method.
                        if (msglst[index].msgType != stmsgIndex.MsgTyp || msglst[index].IsTesterMsg != stmsgIndex.IstesterMsg)
                            continue;
                        // When the next message has the same type, this one is skipped. Only the
                        // last of a run of repeats is used, and only that last one counts as an
                        // occurrence. For example, types [X, X, GoodCRC] with X as the start type
                        // pick index 1. The neighbour's sender is not compared.
                        if (index + 1 < msglst.Count && msglst[index + 1].msgType == stmsgIndex.MsgTyp)
                            continue;
                        // iOccurnInd is zero-based: with iOccurnInd = 2 the first two qualifying
                        // starts are counted and passed over, and the third is taken.
                        if (startOccurrence < stmsgIndex.iOccurnInd)
                        {
                            startOccurrence++;
                            continue;
                        }
                        startMsg = msglst[index];
                        // With isStartmsgGoodCRC set, the GoodCRC right after the start becomes
                        // the reference, so the interval runs from the end of that GoodCRC. If no
                        // GoodCRC follows, the start message itself is kept.
                        if (isStartmsgGoodCRC && index + 1 < msglst.Count && msglst[index + 1].msgType == MsgType.GoodCRC)
                            startMsg = msglst[index + 1];
                        // stopSearchIndex points just past the start message even when the GoodCRC
                        // was chosen, so that GoodCRC's slot is still scanned by the stop loop.
                        stopSearchIndex = index + 1;
                        startFound = true;
                        break;
                    }
                    // This loop starts just after the start message, so a stop message captured
                    // earlier than the start is not matched.
                    for (int index = stopSearchIndex; index < msglst.Count; index++)
                    {
                        // Unlike the start scan, repeated stop messages are not collapsed, so the
                        // first message of a run is the one taken.
                        if (startFound && msglst[index].msgType == spmsgIndex.MsgTyp && msglst[index].IsTesterMsg == spmsgIndex.IstesterMsg)
                        {
                            stopMsg = msglst[index];
                            break;
                        }
                    }
                    // A missing start or a stop search that found nothing after the start gives
                    // INCOMPLETE rather than FAIL.
                    if (startMsg != null && stopMsg != null)
                    {
                        double responseTime = 0;
                        // On C2 hardware the interval is a sample count times the stop message's
                        // sample interval. Other hardware uses the stored timestamps, from the
                        // end of the start message to the beginning of the stop message. The result
                        // is in seconds, which is why the limits are divided by 1000.
                        if (PD_Controller.HWVer == HardwareSelect.C2)
                            responseTime = (stopMsg.dStartIndex - startMsg.dStopIndex) * stopMsg.dSampleInt;
                        else
                            responseTime = stopMsg.dStartTime - startMsg.dStopTime;
                        bool isFail = false;
                        // A limit is active only when it is zero or more. Example: maxTime_ms = 15
                        // and minTime_ms = -1 with a measured 0.018 s gives 0.018 > 0.015, a FAIL,
                        // and only the "<=" description branch below applies.
                        if (maxTime_ms >= 0 && responseTime > maxTime_ms / 1000)
                            isFail = true;
                        if (minTime_ms >= 0 && responseTime < minTime_ms / 1000)
                            isFail = true;
                        if (isFail)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            // The text names whichever bounds are active. At least one is, because
                            // with both limits negative isFail can never be set.
                            if (minTime_ms >= 0 && maxTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + "]", -1, false);
                            else if (minTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "]", -1, false);
                            else if (maxTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + "]", -1, false);
                        }
                        else
                        {
                            isValid = true;
                            testObj.UpdateTestResult(TestResult.PASS);
                            // The PASS text shows the magnitude in milliseconds rounded to three
                            // places, e.g. 0.0123456 s becomes 12.346ms. A negative interval that
                            // passed because no minimum was set therefore prints as positive.
                            double actualTime = Math.Abs(responseTime * 1000);
                            testObj.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message. ", spmsgIndex.MsgTyp.DeclaredName(), stmsgIndex.MsgTyp.DeclaredName()) + string.Format("Actual time interval is: {0}ms", Math.Round(actualTime, 3)), -1, false);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.UpdateTestDesc("Could not capture signal, please re-run again", -1, false);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Incomplete", -1, false);
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                // The catch only logs; it records no result on testObj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper -> ValidateResponseTime() " + ex.ToString(), DebLogIdentifier.General);
            }
            return isValid;
        }

        /// <summary>
        /// Uses the same start selection and timing as ValidateResponseTime_Msgpck_PD3_Debug, with
        /// three differences. The stop message is chosen by its own occurrence index with run
        /// collapsing. minTime_ms defaults to 0, so negative intervals fail unless a negative
        /// minimum is passed. onlyStartMsginDesc changes the PASS text. Returns true only on PASS.
        /// </summary>
        public bool ValidateResponseTime_Msgpck(TestCaseHelper.PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms = 0, bool isStartmsgGoodCRC = false, int stIndex = 0, bool onlyStartMsginDesc = false)
        {
            bool isValid = false;
            try
            {
                PDMessage startMsg = null;
                PDMessage stopMsg = null;
                bool startFound = false;
                int startOccurrence = 0;
                // stopOccurrence counts qualifying stop messages from stIndex onward, including
                // those that lie before the start message.
                int stopOccurrence = 0;
                int stopSearchIndex = stIndex;
                if (stmsgIndex != null && spmsgIndex != null)
                {
                    for (int index = stIndex; index < msglst.Count; index++)
                    {
                        if (msglst[index].msgType != stmsgIndex.MsgTyp || msglst[index].IsTesterMsg != stmsgIndex.IstesterMsg)
                            continue;
                        if (index + 1 < msglst.Count && msglst[index + 1].msgType == stmsgIndex.MsgTyp)
                            continue;
                        if (startOccurrence < stmsgIndex.iOccurnInd)
                        {
                            startOccurrence++;
                            continue;
                        }
                        startMsg = msglst[index];
                        if (isStartmsgGoodCRC && index + 1 < msglst.Count && msglst[index + 1].msgType == MsgType.GoodCRC)
                            startMsg = msglst[index + 1];
                        stopSearchIndex = index + 1;
                        startFound = true;
                        break;
                    }
                    // The stop occurrence is counted from stIndex, like the start occurrence, but
                    // a stop message captured before the start message is never taken.
                    for (int index = stIndex; index < msglst.Count; index++)
                    {
                        // Filtering on startFound keeps the loop from picking a stop when no start
                        // exists; the loop still runs to the end of the list.
                        if (!startFound || msglst[index].msgType != spmsgIndex.MsgTyp || msglst[index].IsTesterMsg != spmsgIndex.IstesterMsg)
                            continue;
                        // Runs of identical stop types collapse to their last element, the same
                        // way as for the start.
                        if (index + 1 < msglst.Count && msglst[index + 1].msgType == spmsgIndex.MsgTyp)
                            continue;
                        if (stopOccurrence < spmsgIndex.iOccurnInd)
                        {
                            stopOccurrence++;
                            continue;
                        }
                        // This check comes after the occurrence counter, so early stops still use
                        // up occurrences. Example: stop candidates at 2 and 8, start at 5. With
                        // iOccurnInd = 1, index 2 is counted and index 8 is taken. With iOccurnInd
                        // = 0, index 2 is rejected here, and index 8 is then taken because the
                        // counter is already satisfied.
                        if (index < stopSearchIndex)
                            continue;
                        stopMsg = msglst[index];
                        break;
                    }
                    if (startMsg != null && stopMsg != null)
                    {
                        double responseTime = 0;
                        if (PD_Controller.HWVer == HardwareSelect.C2)
                            responseTime = (stopMsg.dStartIndex - startMsg.dStopIndex) * stopMsg.dSampleInt;
                        else
                            responseTime = stopMsg.dStartTime - startMsg.dStopTime;
                        bool isFail = false;
                        if (maxTime_ms >= 0 && responseTime > maxTime_ms / 1000)
                            isFail = true;
                        if (minTime_ms >= 0 && responseTime < minTime_ms / 1000)
                            isFail = true;
                        if (isFail)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            if (minTime_ms >= 0 && maxTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + "]", -1, false);
                            else if (minTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "]", -1, false);
                            else if (maxTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + "]", -1, false);
                        }
                        else
                        {
                            isValid = true;
                            testObj.UpdateTestResult(TestResult.PASS);
                            double actualTime = Math.Abs(responseTime * 1000);
                            // With onlyStartMsginDesc set, the PASS text names the stop message
                            // type and its ActualGlobalIndex instead of the interval; the result
                            // and return value are unchanged.
                            if (!onlyStartMsginDesc)
                                testObj.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message. Actual time interval is: {2}ms", spmsgIndex.MsgTyp.DeclaredName(), stmsgIndex.MsgTyp.DeclaredName(), Math.Round(actualTime, 3)), -1, false);
                            else
                                testObj.UpdateTestDesc(string.Format("DUT sent {0} message at protocol index {1}", spmsgIndex.MsgTyp.DeclaredName(), stopMsg.ActualGlobalIndex), -1, false);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.UpdateTestDesc("Could not capture signal, please re-run again", -1, false);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Incomplete", -1, false);
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper -> ValidateResponseTime() " + ex.ToString(), DebLogIdentifier.General);
            }
            return isValid;
        }

        /// <summary>
        /// Same as ValidateResponseTime_Msgpck, except that both scans and the neighbour tests stop
        /// before spIndex, which limits the search to the window [stIndex, spIndex). minTime_ms has
        /// no default here.
        /// </summary>
        public bool ValidateResponseTime_Msgpck_PDM(TestCaseHelper.PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms, bool isStartmsgGoodCRC = false, int stIndex = 0, bool onlyStartMsginDesc = false, int spIndex = 0)
        {
            bool isValid = false;
            try
            {
                PDMessage startMsg = null;
                PDMessage stopMsg = null;
                bool startFound = false;
                int startOccurrence = 0;
                int stopOccurrence = 0;
                int stopSearchIndex = stIndex;
                if (stmsgIndex != null && spmsgIndex != null)
                {
                    // spIndex = 0 means no upper bound. A value above msglst.Count makes the
                    // indexer throw, which the catch logs and turns into a false return without
                    // recording a result.
                    if (spIndex == 0)
                        spIndex = msglst.Count;
                    for (int index = stIndex; index < spIndex; index++)
                    {
                        if (msglst[index].msgType != stmsgIndex.MsgTyp || msglst[index].IsTesterMsg != stmsgIndex.IstesterMsg)
                            continue;
                        // The neighbour test uses the window end, so a start at spIndex - 1 is not
                        // collapsed with a same-type message outside the window. Likewise, the
                        // GoodCRC substitution below needs the GoodCRC inside the window.
                        if (index + 1 < spIndex && msglst[index + 1].msgType == stmsgIndex.MsgTyp)
                            continue;
                        if (startOccurrence < stmsgIndex.iOccurnInd)
                        {
                            startOccurrence++;
                            continue;
                        }
                        startMsg = msglst[index];
                        if (isStartmsgGoodCRC && index + 1 < spIndex && msglst[index + 1].msgType == MsgType.GoodCRC)
                            startMsg = msglst[index + 1];
                        stopSearchIndex = index + 1;
                        startFound = true;
                        break;
                    }
                    // Example: with stIndex = 10 and spIndex = 40, a stop at index 45 is never
                    // seen, and the result is INCOMPLETE even though the capture holds it.
                    for (int index = stIndex; index < spIndex; index++)
                    {
                        if (!startFound || msglst[index].msgType != spmsgIndex.MsgTyp || msglst[index].IsTesterMsg != spmsgIndex.IstesterMsg)
                            continue;
                        if (index + 1 < spIndex && msglst[index + 1].msgType == spmsgIndex.MsgTyp)
                            continue;
                        if (stopOccurrence < spmsgIndex.iOccurnInd)
                        {
                            stopOccurrence++;
                            continue;
                        }
                        if (index < stopSearchIndex)
                            continue;
                        stopMsg = msglst[index];
                        break;
                    }
                    if (startMsg != null && stopMsg != null)
                    {
                        double responseTime = 0;
                        if (PD_Controller.HWVer == HardwareSelect.C2)
                            responseTime = (stopMsg.dStartIndex - startMsg.dStopIndex) * stopMsg.dSampleInt;
                        else
                            responseTime = stopMsg.dStartTime - startMsg.dStopTime;
                        bool isFail = false;
                        if (maxTime_ms >= 0 && responseTime > maxTime_ms / 1000)
                            isFail = true;
                        if (minTime_ms >= 0 && responseTime < minTime_ms / 1000)
                            isFail = true;
                        if (isFail)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            if (minTime_ms >= 0 && maxTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + "]", -1, false);
                            else if (minTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "]", -1, false);
                            else if (maxTime_ms >= 0)
                                testObj.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(responseTime, Units.ms) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + "]", -1, false);
                        }
                        else
                        {
                            isValid = true;
                            testObj.UpdateTestResult(TestResult.PASS);
                            double actualTime = Math.Abs(responseTime * 1000);
                            if (!onlyStartMsginDesc)
                                testObj.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message. Actual time interval is: {2}ms", spmsgIndex.MsgTyp.DeclaredName(), stmsgIndex.MsgTyp.DeclaredName(), Math.Round(actualTime, 3)), -1, false);
                            else
                                testObj.UpdateTestDesc(string.Format("DUT sent {0} message at protocol index {1}", spmsgIndex.MsgTyp.DeclaredName(), stopMsg.ActualGlobalIndex), -1, false);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.UpdateTestDesc("Could not capture signal, please re-run again", -1, false);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Incomplete", -1, false);
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper -> ValidateResponseTime() " + ex.ToString(), DebLogIdentifier.General);
            }
            return isValid;
        }

        /// <summary>
        /// Looks for an initiating message and grades the message that follows its GoodCRC,
        /// recording PASS, FAIL, WARNING, NA or INCOMPLETE. It writes the found position back into
        /// initMsg and the reply position into respMsg.iPktIndex. The return value is true for the
        /// exact expected reply and for a NACK accepted under IOPValidation. Every other outcome
        /// returns false, including a PASS on Not_Supported or on no response.
        /// </summary>
        public bool ValidateQCmsg_VDMmsgSeq(TestCaseHelper.PDTestResult testObj, List<PDMessage> msglst,ValidateMsgSeq initMsg, ValidateMsgSeq respMsg, bool IsVDMmsg, bool IsNoResponsePASS = false, bool IsNack_NotsuppAccept = false, bool IsNAK_NA = false, bool IOPValidation = false)
        {
            bool isValid = false;
            try
            {
                bool initMsgFound = false;
                bool responseFound = false;
                bool resetFound = false;
                int respIndex = 0;
                int occurrence = 0;
                // Scanning begins at the caller's iPktIndex, so entries before it are never
                // inspected.
                for (int msgIndex = initMsg.iPktIndex; msgIndex < msglst.Count; msgIndex++)
                {
                    // initMsg.IsVDMmsg_Validating is compared with the IsVDMmsg argument on every
                    // element; if they differ, nothing matches and the result is INCOMPLETE. Type,
                    // sender and SOP type must all match as well.
                    if (initMsg.IsVDMmsg_Validating != IsVDMmsg || msglst[msgIndex].msgType != initMsg.MsgTyp || msglst[msgIndex].IsTesterMsg != initMsg.IstesterMsg || msglst[msgIndex].sopType != initMsg.soptype)
                        continue;
                    // For VDM checks, the QC command and its QC command type must also equal the
                    // expected ones.
                    if (IsVDMmsg && (msglst[msgIndex].vdmCmdType_QC != initMsg.VdmResp_QC || !(msglst[msgIndex].vdmCmd_QC == initMsg.VdmInt_QC)))
                        continue;
                    // The occurrence is zero-based as in the response-time methods, but runs are
                    // not collapsed before counting here.
                    if (occurrence < initMsg.iOccurnInd)
                    {
                        occurrence++;
                        continue;
                    }
                    initMsgFound = true;
                    // These writes change the caller's initMsg and the matched list element's
                    // MsgInd. They are overwritten if the scan continues and matches another
                    // initiator.
                    initMsg.ExpMsg = msglst[msgIndex];
                    initMsg.ExpMsg.MsgInd = msgIndex;
                    initMsg.iPktIndex = msgIndex;
                    respIndex = msgIndex + 1;
                    if (respIndex < msglst.Count)
                    {
                        // If the next message repeats the same QC command or message type, the
                        // match is treated as a repeat and the scan moves on. The occurrence count
                        // is already met, so the next qualifying initiator is taken.
                        if (initMsg.IsVDMmsg_Validating == IsVDMmsg && (msglst[respIndex].vdmCmd_QC == initMsg.VdmInt_QC || msglst[respIndex].msgType == initMsg.MsgTyp) && msglst[msgIndex].IsTesterMsg == initMsg.IstesterMsg)
                            continue;
                        // A GoodCRC directly after the initiator means it was acknowledged; the
                        // reply is then expected in the element after the GoodCRC.
                        if (msglst[respIndex].msgType == MsgType.GoodCRC)
                        {
                            respIndex++;
                            if (respIndex < msglst.Count)
                            {
                                // A Ping in the reply slot is stepped over by moving msgIndex onto
                                // it. The loop then resumes after the Ping and looks for another
                                // initiator.
                                if (msglst[respIndex].msgType == MsgType.Ping)
                                {
                                    msgIndex = respIndex;
                                }
                                else
                                {
                                    testObj.MapPacketDetails(msglst[respIndex], testObj, null, false, "");
                                    // A Soft, Hard or Cable Reset as the reply ends the method at
                                    // once with FAIL and false, skipping the summary checks after
                                    // the loop.
                                    if (msglst[respIndex].msgType == MsgType.Soft_Reset || msglst[respIndex].msgType == MsgType.Hard_Reset || msglst[respIndex].msgType == MsgType.Cable_Reset)
                                    {
                                        resetFound = true;
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc("DUT sent  unexpected message(" + initMsg.Get_MsgName(msglst[respIndex].msgType.DeclaredName()) + " ). Please verify the protocol capture and confirm failure", -1, false);
                                        return false;
                                    }
                                    // The exact reply must have the same QC command as the
                                    // initiator, plus the expected QC command type, sender and SOP
                                    // type.
                                    if (msglst[respIndex].vdmCmd_QC == initMsg.VdmInt_QC && msglst[respIndex].vdmCmdType_QC == respMsg.VdmResp_QC && msglst[respIndex].IsTesterMsg == respMsg.IstesterMsg && msglst[respIndex].sopType == respMsg.soptype)
                                    {
                                        responseFound = true;
                                        respMsg.iPktIndex = respIndex;
                                        testObj.UpdateTestResult(TestResult.PASS);
                                        isValid = true;
                                        break;
                                    }
                                    // Under IOPValidation, a NACK for the same command counts as
                                    // an answer. It records FAIL when the configured DUT type is
                                    // QC5 and WARNING otherwise, and the method returns true in
                                    // both cases.
                                    if (IOPValidation && msglst[respIndex].vdmCmd_QC == initMsg.VdmInt_QC && msglst[respIndex].vdmCmdType_QC == VDM_CMD_Type_QC.NACK && msglst[respIndex].IsTesterMsg == respMsg.IstesterMsg && msglst[respIndex].sopType == respMsg.soptype)
                                    {
                                        responseFound = true;
                                        respMsg.iPktIndex = respIndex;
                                        if (ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC5)
                                        {
                                            testObj.UpdateTestDesc("DUT repond with NACK for the " + initMsg.VdmInt_QC.DeclaredName() + ", for QC5 DUT ACK is expected", -1, false);
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestDesc("DUT repond with NACK for the " + initMsg.VdmInt_QC.DeclaredName(), -1, false);
                                            testObj.UpdateTestResult(TestResult.WARNING);
                                        }
                                        isValid = true;
                                        break;
                                    }
                                    // Any other message from the expected responder ends the
                                    // search. IsNack_NotsuppAccept with IsNAK_NA gives NA, and
                                    // IsNack_NotsuppAccept alone gives FAIL. Without that flag,
                                    // Not_Supported gives PASS and anything else gives FAIL.
                                    // isValid stays false in all these cases. A message from the
                                    // other side leaves responseFound unset, and the scan
                                    // continues.
                                    if (msglst[respIndex].IsTesterMsg == respMsg.IstesterMsg)
                                    {
                                        responseFound = true;
                                        if (IsNack_NotsuppAccept)
                                        {
                                            if (IsNAK_NA)
                                            {
                                                testObj.UpdateTestResult(TestResult.NA);
                                                if (msglst[respIndex].msgType == MsgType.Not_Supported)
                                                    testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[respIndex].msgType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[respIndex].vdmCmd.DeclaredName()), -1, false);
                                                else
                                                    testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[respIndex].vdmCmdType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[respIndex].vdmCmd.DeclaredName()), -1, false);
                                            }
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.FAIL);
                                                if (msglst[respIndex].msgType == MsgType.Not_Supported)
                                                    testObj.UpdateTestDesc("UUT sent " + initMsg.Get_MsgName(msglst[respIndex].msgType.DeclaredName()) + " message in Response to VDM: " + initMsg.Get_MsgName(msglst[respIndex].vdmCmd.DeclaredName()), -1, false);
                                                else
                                                    testObj.UpdateTestDesc("DUT did not sent ACK VDM response message", -1, false);
                                            }
                                        }
                                        else if (msglst[respIndex].msgType == MsgType.Not_Supported)
                                        {
                                            testObj.UpdateTestResult(TestResult.PASS);
                                            testObj.UpdateTestDesc("DUT sent " + initMsg.Get_MsgName(msglst[respIndex].msgType.DeclaredName()) + " message.", -1, false);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT did not sent ACK VDM response message", -1, false);
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Here the initiator and its GoodCRC are the last two messages, so
                                // this is handled as no response: PASS only when IsNoResponsePASS
                                // is set.
                                responseFound = true;
                                if (!IsNoResponsePASS)
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                else
                                    testObj.UpdateTestResult(TestResult.PASS);
                                string sender = "DUT";
                                // If the DUT sent the initiator, the missing reply is the
                                // tester's. Unless no response counts as a pass, the results are
                                // reset, INCOMPLETE is recorded, and the text names the Tester.
                                if (!initMsg.IstesterMsg && !IsNoResponsePASS)
                                {
                                    sender = "Tester";
                                    testObj.ResetTestResults();
                                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                                }
                                // The text names the expected VDM command when initMsg validates a
                                // VDM, and otherwise the expected message type.
                                if (initMsg.IsVDMmsg_Validating)
                                    testObj.UpdateTestDesc(sender + " does not responded with " + initMsg.Get_MsgName(respMsg.VdmInt.DeclaredName()) + " message", -1, false);
                                else
                                    testObj.UpdateTestDesc(sender + " does not responded with " + initMsg.Get_MsgName(respMsg.MsgTyp.DeclaredName()) + " message", -1, false);
                            }
                        }
                        else
                        {
                            // Without a GoodCRC after the initiator, the next message is reported
                            // as a reset or as unexpected and FAIL is recorded. The scan does not
                            // break here and may match a later initiator.
                            testObj.MapPacketDetails(msglst[respIndex], testObj, null, false, "");
                            if (msglst[respIndex].msgType == MsgType.Soft_Reset || msglst[respIndex].msgType == MsgType.Hard_Reset)
                            {
                                resetFound = true;
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc(initMsg.Get_MsgName(msglst[respIndex].msgType.DeclaredName()) + " message sent. Verify the capture and confirm the failure. Re-run the test if required", -1, false);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT sent unexpected message: " + initMsg.Get_MsgName(msglst[respIndex].msgType.DeclaredName()), -1, false);
                            }
                        }
                    }
                    else
                    {
                        // The initiator is the final captured message, so no acknowledgement could
                        // follow it.
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("No GoodCRC message received from DUT", -1, false);
                    }
                }
                // This summary also runs after the no-GoodCRC and unexpected-message branches,
                // because they set neither responseFound nor resetFound. Any branch that set
                // responseFound skips it.
                if (initMsgFound && !responseFound && !resetFound)
                {
                    if (!IsNoResponsePASS)
                        testObj.UpdateTestResult(TestResult.FAIL);
                    else
                        testObj.UpdateTestResult(TestResult.PASS);
                    string sender = "DUT";
                    if (!initMsg.IstesterMsg && !IsNoResponsePASS)
                    {
                        sender = "Tester";
                        testObj.ResetTestResults();
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    if (initMsg.IsVDMmsg_Validating)
                        testObj.UpdateTestDesc(sender + " does not responded with " + initMsg.Get_MsgName(respMsg.VdmInt.DeclaredName()) + " message", -1, false);
                    else
                        testObj.UpdateTestDesc(sender + " does not responded with " + initMsg.Get_MsgName(respMsg.MsgTyp.DeclaredName()) + " message", -1, false);
                }
                else if (!initMsgFound)
                {
                    // The initiator never appeared in the scanned range, so the result is
                    // INCOMPLETE rather than FAIL.
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Could not find the expected message, please verify test setup and Re-run the test if required.", -1, false);
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper -> ValidateVDMmsgSeq() " + ex.ToString(), DebLogIdentifier.General);
            }
            return isValid;
        }

        /// <summary>
        /// Response-time check for QC VDM messages, matched by QC command fields instead of message
        /// type. It always scans the whole list from index 0 and ignores iPktIndex. Both limits
        /// always apply: minTime_ms defaults to 0, and a negative maxTime_ms fails every
        /// non-negative interval. PASS writes no description.
        /// </summary>
        public bool ValidateResponseTime_VDMmsg_QC(TestCaseHelper.PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms = 0)
        {
            bool isValid = false;
            try
            {
                PDMessage startMsg = null;
                PDMessage stopMsg = null;
                bool startFound = false;
                int startOccurrence = 0;
                int startIndex = 0;
                // startIndex is declared outside the loop so the stop scan can begin where the
                // start was found. Without a match it ends at msglst.Count, and the stop loop does
                // nothing.
                for (startIndex = 0; startIndex < msglst.Count; startIndex++)
                {
                    // A start needs the expected QC command and sender. Its QC command type must
                    // equal VdmResp_QC or have the raw value 255.
                    if (msglst[startIndex].vdmCmd_QC != stmsgIndex.VdmInt_QC || (msglst[startIndex].vdmCmdType_QC != stmsgIndex.VdmResp_QC && (int)msglst[startIndex].vdmCmdType_QC != 255) || msglst[startIndex].IsTesterMsg != stmsgIndex.IstesterMsg)
                        continue;
                    // Run collapsing here compares the neighbour's message type with
                    // stmsgIndex.MsgTyp, not its QC command.
                    if (startIndex + 1 < msglst.Count && msglst[startIndex + 1].msgType == stmsgIndex.MsgTyp)
                        continue;
                    if (startOccurrence < stmsgIndex.iOccurnInd)
                    {
                        startOccurrence++;
                        continue;
                    }
                    startMsg = msglst[startIndex];
                    startFound = true;
                    break;
                }
                // The stop scan includes the start message's own index. A stop is matched by QC
                // command and sender, with either the expected command type or NACK, and no
                // occurrence count is kept.
                for (int index = startIndex; index < msglst.Count; index++)
                {
                    if (!startFound || msglst[index].vdmCmd_QC != spmsgIndex.VdmInt_QC || (msglst[index].vdmCmdType_QC != spmsgIndex.VdmResp_QC && msglst[index].vdmCmdType_QC != VDM_CMD_Type_QC.NACK) || msglst[index].IsTesterMsg != spmsgIndex.IstesterMsg)
                        continue;
                    if (index + 1 < msglst.Count && msglst[index + 1].msgType == spmsgIndex.MsgTyp)
                        continue;
                    stopMsg = msglst[index];
                    break;
                }
                if (startMsg != null && stopMsg != null)
                {
                    double responseTime = 0;
                    if (PD_Controller.HWVer == HardwareSelect.C2)
                        responseTime = (stopMsg.dStartIndex - startMsg.dStopIndex) * stopMsg.dSampleInt;
                    else
                        responseTime = stopMsg.dStartTime - startMsg.dStopTime;
                    // The raw timestamps are passed to MapPacketDetails even on C2 hardware, where
                    // the interval itself comes from sample indices.
                    testObj.MapPacketDetails(stopMsg.dStartTime, startMsg.dStopTime, testObj);
                    // Example: with limits of 0 and 30 ms and a measured 0.031 s, 0.031 > 0.030
                    // gives FAIL with both bounds in the text.
                    if (responseTime > maxTime_ms / 1000 || responseTime < minTime_ms / 1000)
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("FAIL: DUT response (Time:" + ModuleHelper.FormatTime(responseTime, Units.ms) + ") Spec Limit Time interval is:(Min-Max) (" + ModuleHelper.FormatTime(minTime_ms / 1000, Units.ms) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000, Units.ms) + ")", -1, false);
                    }
                    else
                    {
                        isValid = true;
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Could not able to capture signal, please re-run again", -1, false);
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Rev3Helper -> ValidateResponseTime() " + ex.ToString(), DebLogIdentifier.General);
            }
            return isValid;
        }
    }
}
