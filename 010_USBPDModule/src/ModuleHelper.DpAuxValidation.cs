/*
 * Validates a captured DisplayPort AUX trace for DP Alternate Mode and builds a tree of test
 * results from it. ValidateDPAUXCapture splits the packets into windows at each DP alternate-mode
 * VDM command and hands each window to ValidateIteration. ValidateIteration validates the window's
 * PD message sequences, then walks its DPCD transactions and groups them into link-training
 * sequences. UpdandStNewSeq attaches each finished sequence under the window's result. The methods
 * share the fields SeqIndex (start of the current sequence) and PhaseInd, which are reset at the
 * start of each capture and each window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppFrameWork;
using DPAuxDecoder;
using DPAuxDecoder.Models;
using SelvaDex;
using SelvaDex.DPEnum;
using static SelvaDex.DPEnum.Enums;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule.DP_AUX_Decode;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Returns null when pkts is null; otherwise one test case with a child result per
        /// validated window, labelled "Flip: n". Exceptions are logged and swallowed, so a partly
        /// filled result is still returned and still goes through the VDM completeness check.
        /// </summary>
        public static TestCaseDetails ValidateDPAUXCapture(List<PDMessage> pkts)
        {

            TestCaseDetails caseDetails = new TestCaseDetails(ComplianceTestEnum.DP_AlternateMode_Display, "DP Aux Test Result", TestGroup.PortToPort, null, "AUX Decode");
            caseDetails.MoiEnumValue = PDAppMode.None;
            caseDetails.IsSelected = true;

            // Running count of DPCD transactions, threaded through every ValidateIteration call so
            // the final log line reports the total for the whole capture.
            int TotalNumofTransaction = 0;
            int i = 0;
            int iFliptimes = 0;             //We cannot remove Flip points mapping since its result is dependent on it.

            // UpdandStNewSeq uses SeqIndex as the start index of the current sequence; it is
            // cleared here so a previous capture cannot carry into this one.
            SeqIndex = 0;
            try
            {
                int Count = 0;
                if (pkts != null)
                {
                    List<PDMessage> MsgLst = FindAssertPkts(pkts);
                    // FindAssertPkts returns null if its search throws; an empty list sends the
                    // capture down the single-window path instead.
                    MsgLst = MsgLst ?? new List<PDMessage>();

                    PDTestResult ResultOrientation = new PDTestResult(string.Format("Flip: {0}", iFliptimes), "");

                    // With no VDM command packets, the whole capture is validated as one window,
                    // labelled Flip: 0.
                    if (MsgLst.Count == 0)
                    {
                        TotalNumofTransaction = ValidateIteration(pkts, TotalNumofTransaction, ResultOrientation);
                        caseDetails.TestResultObject.AddTest(ResultOrientation);
                    }
                    else
                    {
                        // Each VDM command opens a window that ends at the next command, or at the
                        // last packet for the final one. Example: commands at start times 10 and
                        // 50 with the last packet at 90 give windows (10, 50) and (50, 90). Both
                        // bounds are exclusive, so the command packets and the final packet fall
                        // outside every window.
                        for (Count = 0; Count < MsgLst.Count; Count++)
                        {
                            ResultOrientation = new PDTestResult(string.Format("Flip: {0}", iFliptimes), "");
                            PDMessage SpMsg = pkts.Last();
                            if ((Count + 1) < MsgLst.Count)
                            {
                                SpMsg = MsgLst[Count + 1];
                            }

                            List<PDMessage> k = pkts.FindAll(x => x.dStartTime > MsgLst[Count].dStartTime && x.dStartTime < SpMsg.dStartTime);

                            // An empty window adds no result and does not advance iFliptimes, so
                            // flip labels count only windows that held packets.
                            if (k != null && k.Count > 0)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly,
                                   string.Format("DP AUX iteration:{0} St Ind:{1} Sp Ind:{2}", iFliptimes, k[0].ActualGlobalIndex, SpMsg.ActualGlobalIndex));
                                TotalNumofTransaction = ValidateIteration(k, TotalNumofTransaction, ResultOrientation);
                                caseDetails.TestResultObject.AddTest(ResultOrientation);
                                iFliptimes++;
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly,
                                 string.Format("DP AUX iteration:{0}", iFliptimes));
                            }


                        }
                    }

                }
                else
                {
                    // Null input yields null rather than an empty result; the finally block still
                    // logs before the method returns.
                    caseDetails = null;
                    return caseDetails;
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }

            finally
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, string.Format("Total no of transaction: {0} , NAK or no response cases: {1}", TotalNumofTransaction, i));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, "Sp of DP AUX validation");
            }

            // Checked once, after all windows, so a missing VDM sequence fails the whole case even
            // when every sequence below it passed.
            if (!AUXValHelper.IsVDMComplete())
            {
                caseDetails.TestResultObject.UpdateTestResult(TestResult.FAILED);
                caseDetails.TestResultObject.UpdateTestDesc("DP source failed to initiate expected VDM sequences for DP Alternate Mode");
            }

            return caseDetails;
        }

        /// <summary>
        /// Selects DP alternate-mode packets whose secondary type equals the VDM command value;
        /// both sides are cast to int so the two enums compare by number. Returns null if the
        /// search throws.
        /// </summary>
        private static List<PDMessage> FindAssertPkts(List<PDMessage> pkts)
        {
            List<PDMessage> assertPkts = null;
            try
            {
                assertPkts = pkts.FindAll(x => x.msgType == MsgType.DP_ALT_MODE && (int)x.msgTypeSec == (int)VDMCommandTypeSOP.VDMCommand);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
            return assertPkts;
        }
        /// <summary>
        /// Validate DP Aux capture.
        /// </summary>
        private static int ValidateIteration(List<PDMessage> pkts, int TotalNumofTransaction, PDTestResult AuxResOrientation)
        {
            // Checks one window and returns TotalNumofTransaction plus the DPCD transactions
            // counted here. It validates the window's PD sequences first. Then, if any AUX message
            // is present, it walks every packet in order, splitting DPCD traffic into sequences
            // whenever training falls back to an earlier phase, and closes the last open sequence
            // after the walk.
            try
            {

                // The helper is reset before this window's PD sequences are validated.
                AUXValHelper.ResetState();
                AMSGenerator Gen = new AMSGenerator();
                Gen.objStateMachine.ValidatePacketInitiator = false;
                List<AtomicMessageSequence> msgSequences = Gen.GenerateAMSList(pkts);
                // Validates the window's PD sequences over the fixed range 0 to 1000; the result
                // is added under the flip only when one is returned.
                PDTestResult PDStateRes = AUXValHelper.ValidateAltModePDSeq(0, 1000, msgSequences, pkts);
                if (PDStateRes != null)
                    AuxResOrientation.AddTest(PDStateRes);

                // Without any AUX message the walk is skipped and the count is returned unchanged.
                var cmdPkt = pkts.Find(x => x.m_MsgCategory == MsgCatagory.AuxMsg);

                if (cmdPkt != null)
                {
                    AUXState State = new AUXState();
                    Dictionary<int, List<AUXPhase>> dic = new Dictionary<int, List<AUXPhase>>();
                    List<AUXPhase> lstPhase = new List<AUXPhase>();

                    // PhaseInd and SeqIndex restart for each window.
                    PhaseInd = PhaseIndex.Invalid;
                    SeqIndex = 0;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, string.Format("St of DP Aux validation"));
                    // These objects hold the current sequence's results. UpdandStNewSeq receives
                    // them by ref, attaches them, and replaces them with fresh ones when a new
                    // sequence begins.
                    int SeqCnt = 1;
                    PDTestResult SeqRes = new PDTestResult(string.Format("Sequence#{0}:", SeqCnt), "");
                    PDTestResult ResReadCaps = new PDTestResult("Read Capabilities", "");
                    PDTestResult ResCR = new PDTestResult("Phase1: TPS1-Clock Recovery", "");
                    PDTestResult ResEQSL = new PDTestResult("Channel EQ/ Symbol Lock/ Interlane Align Done", "");
                    PDTestResult ResPostLT = new PDTestResult("Post LT Adj Req", "");
                    PDTestResult NAKResp = new PDTestResult("NAK Response", "");
                    PDTestResult ResVoltageSwing = new PDTestResult("Voltage Swing", "");
                    string unansweredRequests = "";
                    string nonDpcdPackets = "";

                    for (int i = 0; i < pkts.Count; i++)
                    {
                        DateTime startTime = DateTime.Now;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, string.Format("DP Pkt decode {0} - {1}",
                            i, DateTime.Now.ToString()));

                        PDMessage pkt = pkts[i];

                        // Only non-I2C AUX messages are examined; other categories and
                        // I2C-over-AUX traffic pass through untouched.
                        if (pkts[i].m_MsgCategory == MsgCatagory.AuxMsg)
                        {
                            if (pkts[i].AuxMsgTy != AUXMessageType.I2C)
                            {
                                int j = i;
                                // For a native read request, the decoded payload is taken from the
                                // following packet instead of the request itself. If a read
                                // request is the last packet, pkts[j] throws, and the catch
                                // returns the count reached so far.
                                if (pkts[i].AuxCmd == AuxCommandType.AUXNativeReadRequest)
                                    j = i + 1;

                                var payLd = pkts[j].AUXPldInfo as DPCDPayload;
                                PDMessage pdmsg2 = null;
                                if (payLd != null)
                                {
                                    // Every DPCD request counts as one transaction, whether or not
                                    // it is later answered.
                                    TotalNumofTransaction = TotalNumofTransaction + 1;

                                    pdmsg2 = GetMsgResp(pkts, i);

                                    // A request with no response found is recorded by its global
                                    // index and skipped, so it takes no part in phase tracking.
                                    if (pdmsg2 == null)
                                    {
                                        unansweredRequests += string.Format("{0}", pkts[i].ActualGlobalIndex);
                                        continue;
                                    }

                                    // Any response other than a native write reply marks the NAK
                                    // result failed at this packet's index and skips the packet.
                                    // Only the latest such index is kept, since start and stop are
                                    // overwritten each time.
                                    if (pdmsg2.AuxCmd != AuxCommandType.AUXNativeWriteReply)
                                    {
                                        NAKResp.TestResult = TestResult.FAILED;
                                        NAKResp.dStartAssertionCapTime = pkts[i].ActualGlobalIndex;
                                        NAKResp.dStopAssertionCapTime = pkts[i].ActualGlobalIndex;
                                        continue;
                                    }

                                    bool IsNewSequence = false;

                                    // The phase returned here drives sequence splitting and
                                    // link-training status; the TPS value is only used to relabel
                                    // the Phase2 result.
                                    PhaseIndex PhInd = payLd.GetAUXPhaseDetails(out bool IsPstTrng, out TPSIndex TPS);

                                    if (PhInd == PhaseIndex.Phase2)
                                        ResEQSL.TestName = string.Format("Phase2: {0}-Channel EQ/ Symbol Lock/ Interlane Align Done", TPS);

                                    // When IsPstTrng is set, TP_SETP_CONFIG and TP_SETP_REQ are
                                    // recorded in State and logged as a passed "Try" child of
                                    // ResVoltageSwing. Entering a different link-training phase
                                    // starts a fresh ResVoltageSwing, so tries are grouped per
                                    // phase.
                                    if (IsPstTrng)
                                    {
                                        if (IsLinkTrainingPhase(PhInd))
                                        {
                                            if (PrevPhInd != PhInd)
                                            {
                                                ResVoltageSwing = new PDTestResult("Voltage Swing", "");
                                            }
                                        }
                                        var field = DPCDSubFields.TP_SETP_CONFIG;
                                        State.AddSubField(field, AUXValHelper.GetShortDesc(field, payLd), payLd.GetSubEle(field).Value);

                                        field = DPCDSubFields.TP_SETP_REQ;
                                        State.AddSubField(field, AUXValHelper.GetShortDesc(field, payLd), payLd.GetSubEle(field).Value);


                                        PDTestResult ResTemp = new PDTestResult("Try: " + AUXValHelper.GetShortDesc(DPCDSubFields.TP_SETP_CONFIG, payLd) +
                                            " , " + AUXValHelper.GetShortDesc(DPCDSubFields.TP_SETP_REQ, payLd) + "", "");
                                        ResTemp.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, pkt.ActualGlobalIndex));

                                        ResTemp.TestResult = TestResult.PASSED;
                                        ResVoltageSwing.AddTest(ResTemp);
                                    }

                                    // The previous phase must be read before it is overwritten at
                                    // the end of this block. The order is IsNewSeq, then
                                    // UpdandStNewSeq, then read-cap and state updates, then
                                    // UpdateLTStatus with the old phase, then the update of
                                    // PrevPhInd.
                                    IsNewSequence = IsNewSeq(PrevPhInd, IsNewSequence, PhInd);

                                    if (IsNewSequence)
                                    {
                                        // Closes the sequence that ended before this packet and
                                        // opens the next one at loop index i. This packet's read
                                        // capabilities are then counted in the new sequence.
                                        UpdandStNewSeq(false, AuxResOrientation, State, ref SeqCnt, ref SeqRes, ref ResReadCaps
                                                       , ref ResCR, ref ResEQSL, ref ResPostLT, ref NAKResp, i, msgSequences, pkts);
                                    }

                                    UpdateReadCapDetails(pkts, ResReadCaps, i, payLd);

                                    // Lane status and general DPCD fields are captured only from
                                    // NormalData payloads; UpdandStNewSeq later reads three of
                                    // these fields for the sequence title.
                                    if (PhInd == PhaseIndex.NormalData)
                                        UpdateGeneralDetailsToAUXState(State, payLd);

                                    // Link-training status is judged from the phase of the
                                    // previous DPCD packet, with this packet's global index as the
                                    // reference point.
                                    if (IsLinkTrainingPhase(PrevPhInd))
                                    {
                                        UpdateLTStatus(State, ResCR, ResEQSL, ResPostLT, PrevPhInd, pkts[i].ActualGlobalIndex, ResVoltageSwing);
                                    }

                                    PrevPhInd = PhInd;
                                }
                                else if ((pkts[j].AUXPldInfo as EDIDPayload) == null)
                                {
                                    // Payloads that are neither DPCD nor EDID are noted by loop
                                    // index, not by global index.
                                    nonDpcdPackets += string.Format("{0} ", i);
                                }
                                DateTime endTime = DateTime.Now;
                                TimeSpan timeDiff = endTime - startTime;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, 
                                    string.Format("Entire packet decode: {0}", timeDiff.Ticks));
                            }
                        }
                    }
                    // Closes the last open sequence with IsUpdateOnly set, so its results are
                    // added without creating a fresh sequence. PrevPhInd reads PhaseInd, which is
                    // reset at the start of each flip.
                    if (PrevPhInd != default(PhaseIndex))
                        UpdandStNewSeq(true, AuxResOrientation, State, ref SeqCnt, ref SeqRes, ref ResReadCaps, ref ResCR,
                                               ref ResEQSL, ref ResPostLT, ref NAKResp, pkts.Count - 1, msgSequences, pkts);

                    return TotalNumofTransaction;
                }
                else
                {
                    return TotalNumofTransaction;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
            // Reached only after an exception; returns the count accumulated before it was thrown.
            return TotalNumofTransaction;
        }
        /// <summary>
        /// Records lane status for all four lanes and seven DPCD sub-fields of a NormalData payload
        /// into State. An exception on one field stops the remaining fields from being recorded.
        /// </summary>
        private static void UpdateGeneralDetailsToAUXState(AUXState State, DPCDPayload PayLd)
        {
            try
            {
                AUXValHelper.UpdateLaneStatus(State, PayLd, LaneIndex.Lane0);

                AUXValHelper.UpdateLaneStatus(State, PayLd, LaneIndex.Lane1);

                AUXValHelper.UpdateLaneStatus(State, PayLd, LaneIndex.Lane2);

                AUXValHelper.UpdateLaneStatus(State, PayLd, LaneIndex.Lane3);


                // The ADJ_REQL01, ADJ_REQL23 and DPCD_005 entries stored here are the ones
                // UpdandStNewSeq appends to the sequence name.
                DPCDSubFields field = DPCDSubFields.ADJ_REQL01;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);

                field = DPCDSubFields.ADJ_REQL23;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);

                field = DPCDSubFields.DPCD_200;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);

                field = DPCDSubFields.DPCD_201;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);

                field = DPCDSubFields.DPCD_E0;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);

                field = DPCDSubFields.DPCD_005;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);

                field = DPCDSubFields.TP_SETP_STS;
                State.AddSubField(field, AUXValHelper.GetShortDesc(field, PayLd), PayLd.GetSubEle(field).Value);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
        }
        /// <param name="MainTstResObj">Orientation/Flip object- Parent for all These</param>
        /// <param name="ResCR">TPS-1 Aka Clock Recovery.</param>
        /// <param name="ResEQSL">Channel EQ/Symbol Lock/Interlane</param>
        private static void UpdandStNewSeq(bool IsUpdateOnly, PDTestResult MainTstResObj, AUXState State, ref int SeqCnt, ref PDTestResult SeqRes, ref PDTestResult ResReadCaps, ref PDTestResult ResCR,
                                           ref PDTestResult ResEQSL, ref PDTestResult ResPostLT, ref PDTestResult NAKResp, int CurrIndex, List<AtomicMessageSequence> msgSequences, List<PDMessage> Pkts)
        {
            // Attaches the current sequence's results to MainTstResObj. Unless IsUpdateOnly is
            // set, it then replaces every ref result object with a fresh one and moves SeqIndex to
            // CurrIndex, so the next sequence starts where this one ended. Example: a sequence
            // opened at index 40 and closed at 95 is described as "Protocol: #40 - 95", and the
            // next one begins at 95.
            try
            {
                PDTestResult AMSRes = null;

                // The AMS result covers the packets from SeqIndex to CurrIndex; AMSRes stays null
                // when msgSequences is null.
                if (msgSequences != null)
                {
                    AMSRes = AUXValHelper.ValidateAltModePDSeq(SeqIndex, CurrIndex, msgSequences, Pkts);
                }

                AUXStElement DPRevinfo;
                State.DPCDSubFldVal.TryGetValue(DPCDSubFields.ADJ_REQL23, out DPRevinfo);

                AUXStElement LnCnt;
                State.DPCDSubFldVal.TryGetValue(DPCDSubFields.ADJ_REQL01, out LnCnt);

                AUXStElement PstLTSup;
                State.DPCDSubFldVal.TryGetValue(DPCDSubFields.DPCD_005, out PstLTSup);

                // Each State entry that exists adds its description to the sequence name;
                // TryGetValue keeps missing fields from throwing.
                if (DPRevinfo != null)
                    SeqRes.TestName += " " + State.DPCDSubFldVal[DPCDSubFields.ADJ_REQL23].Desc;
                if (LnCnt != null)
                    SeqRes.TestName += " " + State.DPCDSubFldVal[DPCDSubFields.ADJ_REQL01].Desc;
                if (PstLTSup != null)
                    SeqRes.TestName += " Post LT Supported: " + State.DPCDSubFldVal[DPCDSubFields.DPCD_005].Desc;

                // Read capabilities, clock recovery and EQ/symbol-lock results are always
                // attached, even if no packet updated them. Each one's capture index is its start
                // index cast to int.
                ResReadCaps.UpdateTestDesc(string.Format("Protocol: #{0} - {1}", ResReadCaps.dStartAssertionCapTime, ResReadCaps.dStopAssertionCapTime));
                ResReadCaps.ProtCaptureIndex = (int)ResReadCaps.dStartAssertionCapTime;
                SeqRes.AddTest(ResReadCaps);


                ResCR.UpdateTestDesc(string.Format("Protocol: #{0} - {1}", ResCR.dStartAssertionCapTime, ResCR.dStopAssertionCapTime));
                ResCR.ProtCaptureIndex = (int)ResCR.dStartAssertionCapTime;
                SeqRes.AddTest(ResCR);


                ResEQSL.UpdateTestDesc(string.Format("Protocol: #{0} - {1}", ResEQSL.dStartAssertionCapTime, ResEQSL.dStopAssertionCapTime));
                ResEQSL.ProtCaptureIndex = (int)ResEQSL.dStartAssertionCapTime;
                SeqRes.AddTest(ResEQSL);


                // Post LT and NAK results are attached only when their result is not NOT_PROCESSED
                // or NotDecided, respectively.
                if (ResPostLT.TestResult != TestResult.NOT_PROCESSED)
                {

                    ResPostLT.UpdateTestDesc(string.Format("Protocol: #{0} - {1}", ResPostLT.dStartAssertionCapTime, ResPostLT.dStopAssertionCapTime));
                    ResPostLT.ProtCaptureIndex = (int)ResPostLT.dStartAssertionCapTime;
                    SeqRes.AddTest(ResPostLT);

                }
                if (NAKResp.TestResult != TestResult.NotDecided)
                    SeqRes.AddTest(NAKResp);
                SeqRes.ProtCaptureIndex = SeqIndex;
                SeqRes.UpdateTestDesc(string.Format("Protocol: #{0} - {1}", SeqIndex, CurrIndex));

                // Addd it to main result obj.
                SeqRes.AddTest(AMSRes);
                MainTstResObj.AddTest(SeqRes);

                // With IsUpdateOnly, used for the final sequence, nothing is reset, so the
                // caller's objects keep their contents.
                if (!IsUpdateOnly)
                {
                    SeqCnt++;
                    SeqIndex = CurrIndex;
                    SeqRes = new PDTestResult(string.Format("Sequence#{0}", SeqCnt), "");
                    ResReadCaps = new PDTestResult("Read Capabilities", "");
                    ResCR = new PDTestResult("Phase1: TPS1 - Clock Recovery", "");
                    ResEQSL = new PDTestResult("Channel EQ/ Symbol Lock/ Interlane Align Done", "");
                    ResPostLT = new PDTestResult("Post LT Adj Req", "");
                    NAKResp = new PDTestResult("NAK Response", "");
                    // PhaseInd returns to Invalid, the same value ValidateIteration sets before
                    // its walk.
                    PhaseInd = PhaseIndex.Invalid;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }

        }
        /// <summary>
        /// For a native read request, widens the read-capabilities range and appends the short
        /// descriptions of six capability fields to its description. Example: read requests at
        /// global indices 120 and 135 set start to 120 and stop to 135, and a third at 150 moves
        /// stop to 150. A start of 0 counts as unset, so after a request at index 0 the next
        /// request overwrites start.
        /// </summary>
        private static void UpdateReadCapDetails(List<PDMessage> pkts, PDTestResult ResReadCaps, int i, DPCDPayload PayLd)
        {
            try
            {
                if (pkts[i].AuxCmd == AuxCommandType.AUXNativeReadRequest)
                {
                    // Get Capabilities.
                    if (ResReadCaps.dStartAssertionCapTime == 0)
                        ResReadCaps.dStartAssertionCapTime = pkts[i].ActualGlobalIndex;
                    else
                        ResReadCaps.dStopAssertionCapTime = pkts[i].ActualGlobalIndex;

                    ResReadCaps.TestResult = TestResult.PASSED;

                    DateTime stime = DateTime.Now;
                    List<DPCDSubFields> loadCaps = new List<DPCDSubFields>();

                    // Descriptions are appended in the order these fields are added.
                    loadCaps.Add(DPCDSubFields.DPCD_DPCD_REV);
                    loadCaps.Add(DPCDSubFields.DPCD_LinkRate);
                    loadCaps.Add(DPCDSubFields.DPCD_LaneCount);
                    loadCaps.Add(DPCDSubFields.DPCD_004);
                    loadCaps.Add(DPCDSubFields.DPCD_003);
                    loadCaps.Add(DPCDSubFields.PreEmp_Req_Levels);

                    DateTime etime = DateTime.Now;
                    TimeSpan diff = etime - stime;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, string.Format("elements add: {0}", diff.Ticks));

                    string stemp = "";
                    for (int x = 0; x < loadCaps.Count; x++)
                    {
                        stemp = AUXValHelper.GetShortDesc(loadCaps[x], PayLd);
                        if (!string.IsNullOrEmpty(stemp))
                        {
                            // The substring check stops descriptions already present, such as
                            // those from an earlier read request in this sequence, from being
                            // repeated.
                            if (!ResReadCaps.TestDesc.Contains(stemp))
                                ResReadCaps.TestDesc = ResReadCaps.TestDesc + stemp + " ;";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
        }
        /// <summary>
        /// Returns true only when the previous phase is not Invalid, the two phases differ, the
        /// current phase is one of Phase1 to Phase4, and its numeric enum value is lower than the
        /// previous one. Example: a previous value of 3 and a current value of 1 start a new
        /// sequence, while 1 followed by 3 does not. In other cases the IsNewSequence argument
        /// comes back unchanged, and the caller passes false.
        /// </summary>
        private static bool IsNewSeq(PhaseIndex PrevPhaseInd, bool IsNewSequence, PhaseIndex CurrPhIndex)
        {
            try
            {
                if (PrevPhaseInd == CurrPhIndex || PrevPhaseInd == PhaseIndex.Invalid)
                {
                    IsNewSequence = false;
                }
                else
                {
                    if (CurrPhIndex == PhaseIndex.Phase2 || CurrPhIndex == PhaseIndex.Phase3 || CurrPhIndex == PhaseIndex.Phase4
                        || CurrPhIndex == PhaseIndex.Phase1)
                    {
                        if ((int)CurrPhIndex < (int)PrevPhaseInd)
                            IsNewSequence = true;

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileOnly, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
            return IsNewSequence;
        }
    }
}
