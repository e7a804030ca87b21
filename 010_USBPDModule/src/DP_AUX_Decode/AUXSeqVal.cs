/*
 * Checks USB PD alternate-mode VDM exchanges taken from a capture, and builds per-lane status
 * details from DPCD payload sub-fields. ValidateAltModePDSeq keeps only the SOP sequences in a
 * global index range and maps each one to a VDM stage. It splits the stages into runs, starting a
 * new run whenever a stage compares lower than the one before it. AddToMainTest then rolls each
 * finished run into a "VDM Sequence" child of the returned result. The stage flags build up across
 * calls until ResetState clears them, and IsVDMComplete reads them. UpdateLaneStatus uses
 * GetShortDesc to pair each lane sub-field value with its short text.
 */
using DPAuxDecoder.Models;
using SelvaDex;
using DPEnum = SelvaDex.DPEnum;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;

namespace USB_PDModule.DP_AUX_Decode
{
    /// <summary>
    /// PD sequence validation
    /// </summary>
    class AUXSeqVal
    {
        /// <summary>
        /// Decoder helper that turns a DPCD sub-element into its short description; only
        /// GetShortDesc uses it.
        /// </summary>
        private DPAuxDecoder.Decoder.AUXPayloadHelper PldHelper = null;
        /// <summary>
        /// Stage flags set by ValidateAltModePDSeq when a matching sequence is seen. Only the
        /// constructor and ResetState clear them, so they accumulate over every validation call in
        /// between.
        /// </summary>
        private Boolean DiscId = false;
        private Boolean DiscSVID = false;
        private Boolean DiscMode = false;
        private Boolean EntMode = false;

        /// <summary>
        /// DpCfg is set by DpCfgRxToSnkRx_SOP sequences and DpStat by ReqRxToSinkTxMsg_SOP
        /// sequences; both count toward IsVDMComplete.
        /// </summary>
        private Boolean DpCfg = false;
        private Boolean DpStat = false;
        private Boolean Atten = false;


        /// <summary>
        /// Constructor
        /// </summary>
        public AUXSeqVal()
        {
            this.PldHelper = new DPAuxDecoder.Decoder.AUXPayloadHelper();
            this.DiscId = false;
            this.DiscSVID = false;
            this.DiscMode = false;
            this.EntMode = false;
            this.DpCfg = false;
            this.DpStat = false;
            this.Atten = false;
        }
        /// <summary>
        /// Get short desc
        /// </summary>
        /// <param name="subFld"></param>
        /// <param name="pld"></param>
        /// <param name="subEle"></param>
        /// <returns></returns>
        public string GetShortDesc(DPEnum.Enums.DPCDSubFields subFld = DPEnum.Enums.DPCDSubFields.None, DPCDPayload pld = null, DPCDPldSubEle subEle = null)
        {
            string desc = "";

            try
            {
                // An explicit subEle takes priority. Otherwise the Request_Type element of subFld
                // is looked up in pld. If neither yields an element, the method returns the empty
                // string.
                DPCDPldSubEle e = subEle;
                if (e == null)
                {
                    if (pld != null)
                    {
                        e = pld.GetSubEle(subFld, DPEnum.Enums.DPCDFieldName.Request_Type);
                    }
                }

                if (e != null)
                {
                    desc = this.PldHelper.GetShortDesc(e);
                }


            }
            catch (Exception ex)
            {
                // Any exception is logged with the method name, and the empty description is still
                // returned.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                    string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return desc;
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="State"></param>
        /// <param name="PayLd"></param>
        /// <param name="LaneInd"></param>
        public void UpdateLaneStatus(AUXState State, DPCDPayload PayLd, DPEnum.Enums.LaneIndex LaneInd)
        {
            // Any LaneIndex other than Lane0 to Lane3 leaves all three sub-fields as None.
            DPEnum.Enums.DPCDSubFields s1 = DPEnum.Enums.DPCDSubFields.None;
            DPEnum.Enums.DPCDSubFields s2 = DPEnum.Enums.DPCDSubFields.None;
            DPEnum.Enums.DPCDSubFields s3 = DPEnum.Enums.DPCDSubFields.None;

            if (LaneInd == DPEnum.Enums.LaneIndex.Lane0)
            {
                // Lane0 and Lane2 read the shared Link_status_Lane_0_1 and Link_status_Lane_2_3
                // fields, while Lane1 and Lane3 read their own fields.
                s1 = DPEnum.Enums.DPCDSubFields.Adjust_Request_Lane_0;
                s2 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_0_1;
                s3 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_0_1_Symbol;
            }
            else if (LaneInd == DPEnum.Enums.LaneIndex.Lane1)
            {
                s1 = DPEnum.Enums.DPCDSubFields.Adjust_Request_Lane_1;
                s2 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_1;
                s3 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_1_Symbol;
            }
            else if (LaneInd == DPEnum.Enums.LaneIndex.Lane2)
            {
                s1 = DPEnum.Enums.DPCDSubFields.Adjust_Request_Lane_2;
                s2 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_2_3;
                s3 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_2_3_Symbol;
            }
            else if (LaneInd == DPEnum.Enums.LaneIndex.Lane3)
            {
                s1 = DPEnum.Enums.DPCDSubFields.Adjust_Request_Lane_3;
                s2 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_3;
                s3 = DPEnum.Enums.DPCDSubFields.Link_status_Lane_3_Symbol;
            }

            // The three descriptions and values come from s1, s2 and s3 respectively.
            var msg = GetShortDesc(s1, PayLd);
            // PayLd must be non-null and must hold each sub-field. e.Value is read without a
            // check, and this method has no catch to absorb a failure.
            var e = PayLd.GetSubEle(s1, DPEnum.Enums.DPCDFieldName.Request_Type);
            AUXStElement aux_Lane = new AUXStElement(e.Value, msg);

            var msg1 = GetShortDesc(s2, PayLd);
            var e1 = PayLd.GetSubEle(s2, DPEnum.Enums.DPCDFieldName.Request_Type);
            AUXStElement aux_Lane_01 = new AUXStElement(e1.Value, msg1);

            var msg2 = GetShortDesc(s3, PayLd);
            var e2 = PayLd.GetSubEle(s3, DPEnum.Enums.DPCDFieldName.Request_Type);
            AUXStElement aux_Lane_02 = new AUXStElement(e2.Value, msg2);
            // An existing entry for the lane is replaced and a new lane is added, so each lane
            // keeps one LaneDetail.
            if (State.LaneDet.ContainsKey(LaneInd) == true)
            {
                State.UpdateLaneDetail(LaneInd, new LaneDetail(aux_Lane, aux_Lane_01, aux_Lane_02));
            }
            else
            {
                State.AddLaneDetail(LaneInd, new LaneDetail(aux_Lane, aux_Lane_01, aux_Lane_02));
            }

        }



        /// <summary>
        /// Validate 
        /// </summary>
        /// <param name="StGlbInd"></param>
        /// <param name="SpGlbInd"></param>
        /// <param name="amsList"></param>
        /// <param name="msgLst"></param>
        /// <returns></returns>
        public PDTestResult ValidateAltModePDSeq(int StGlbInd, int SpGlbInd,
            List<AtomicMessageSequence> amsList, List<PDMessage> msgLst)
        {
            // MainTest is returned in every case. If an exception is thrown, it holds whatever
            // runs were added before the throw.
            PDTestResult MainTest = new PDTestResult("PD alternate mode transaction", "");

            try
            {


                // A missing sequence list or message list yields NotValid with "Capture is
                // missing" rather than Failed.
                if ((amsList != null) && (msgLst != null))
                {
                    amsList = amsList ?? new List<AtomicMessageSequence>();
                    //Filter

                    List<AtomicMessageSequence> NewamsList = amsList.FindAll(x =>
                        (x.GlobalStIndex >= StGlbInd) && (x.GlobalStIndex <= SpGlbInd));

                    // At this point NewamsList holds only sequences whose GlobalStIndex falls in
                    // the inclusive range. For example, a range of 10..20 keeps indices 10 and 20.
                    // LastSeqInd remembers the previous stage so that a restart of the exchange
                    // can be detected.
                    DPEnum.Enums.VDMSeqSt LastSeqInd = DPEnum.Enums.VDMSeqSt.None;
                    DPEnum.Enums.VDMSeqSt LocalSt = DPEnum.Enums.VDMSeqSt.None;


                    // An empty filtered list marks the whole transaction Failed and adds no
                    // description.
                    if (NewamsList.Count > 0)
                    {
                        // These nine results belong to the run currently being collected. They are
                        // handed to MainTest and replaced whenever a new run starts.
                        PDTestResult SeqRes = new PDTestResult("VDM Sequence", "");
                        PDTestResult IDTestRes = new PDTestResult("Discover Id", "");
                        PDTestResult SVIDTestRes = new PDTestResult("Discover SVID", "");
                        PDTestResult ModeTestRes = new PDTestResult("Discover Mode", "");
                        PDTestResult EntModeTestRes = new PDTestResult("Enter Mode", "");

                        PDTestResult ExtModeTestRes = new PDTestResult("Exit Mode", "");

                        PDTestResult AttentionTestRes = new PDTestResult("Attention", "");

                        PDTestResult DpCfgTestRes = new PDTestResult("DP Configuration", "");
                        PDTestResult DpStatusTestRes = new PDTestResult("DP Status", "");

                        for (int i = 0; i < NewamsList.Count; i++)
                        {
                            PDTestResult CurrTestObj = null;
                            AtomicMessageSequence ams = NewamsList[i];

                            // Sequences on SOP' or SOP'' are ignored; only plain SOP traffic is
                            // checked.
                            if (ams.SopType != SOP_TYPE.SOP)
                            {
                                continue;
                            }
                            LocalSt = DPEnum.Enums.VDMSeqSt.None;
                            // Attention, DP configuration and DP status sequences all map to the
                            // Attention stage. They therefore take the payload path below rather
                            // than the ACK check.
                            switch (ams.m_AMSName)
                            {
                                case NorveVo.AMS_validation.AMSName.Discover_Id_SOP:
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Discover_ID;
                                    CurrTestObj = IDTestRes;
                                    DiscId = true;
                                    break;
                                case NorveVo.AMS_validation.AMSName.Discover_SVIDs_SOP:
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Discover_SVID;
                                    CurrTestObj = SVIDTestRes;
                                    DiscSVID = true;
                                    break;
                                case NorveVo.AMS_validation.AMSName.Discover_Modes_SOP:
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Discover_Mode;
                                    DiscMode = true;
                                    CurrTestObj = ModeTestRes;
                                    break;
                                case NorveVo.AMS_validation.AMSName.Enter_Mode_SOP:
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Enter_Mode;
                                    CurrTestObj = EntModeTestRes;
                                    EntMode = true;

                                    break;
                                case NorveVo.AMS_validation.AMSName.Exit_Mode_SOP:
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Exit_Mode;
                                    CurrTestObj = ExtModeTestRes;
                                    break;
                                case NorveVo.AMS_validation.AMSName.Attenion_VDM:
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Attention;
                                    CurrTestObj = AttentionTestRes;
                                    Atten = true;
                                    break;
                                case NorveVo.AMS_validation.AMSName.DpCfgRxToSnkRx_SOP:
                                    CurrTestObj = DpCfgTestRes;
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Attention;
                                    DpCfg = true;
                                    break;
                                case NorveVo.AMS_validation.AMSName.ReqRxToSinkTxMsg_SOP:
                                    CurrTestObj = DpStatusTestRes;
                                    LocalSt = DPEnum.Enums.VDMSeqSt.Attention;
                                    DpStat = true;
                                    break;
                                default:
                                    break;
                            }
                            // Sequence names that are not listed leave the stage at None and are
                            // skipped without affecting run detection.
                            if (LocalSt == DPEnum.Enums.VDMSeqSt.None)
                            {
                                continue;
                            }

                            // The restart test relies on the declared order of VDMSeqSt. A stage
                            // comparing below the previous one flushes the current run, for
                            // example a Discover_ID after an Enter_Mode if Discover_ID is declared
                            // first. Equal stages do not restart, so repeated messages of one
                            // stage update the same result object.
                            bool IsAdd = false;
                            if (LastSeqInd != DPEnum.Enums.VDMSeqSt.None)
                            {
                                if (LocalSt < LastSeqInd)
                                {
                                    IsAdd = true;
                                }
                            }
                            LastSeqInd = LocalSt;
                            if (IsAdd == true)
                            {
                                AddToMainTest(MainTest,
                                    SeqRes, IDTestRes, SVIDTestRes, ModeTestRes, EntModeTestRes, ExtModeTestRes, AttentionTestRes,
                                    DpCfgTestRes, DpStatusTestRes);
                                // The earlier objects now belong to MainTest, so fresh ones are
                                // needed to keep the next run's outcomes separate.
                                SeqRes = new PDTestResult("VDM Sequence", "");
                                IDTestRes = new PDTestResult("Discover Id", "");
                                SVIDTestRes = new PDTestResult("Discover SVID", "");
                                ModeTestRes = new PDTestResult("Discover Mode", "");
                                EntModeTestRes = new PDTestResult("Enter Mode", "");

                                DpCfgTestRes = new PDTestResult("DP Configuration", "");
                                DpStatusTestRes = new PDTestResult("DP Status", "");

                                ExtModeTestRes = new PDTestResult("Exit Mode", "");
                                AttentionTestRes = new PDTestResult("Attention", "");
                            }

                            // For Attention-stage sequences, the first element's captured message
                            // is checked. AmsElement[0] must exist, and its index must lie inside
                            // msgLst, or the outer catch ends the loop.
                            if (LocalSt == DPEnum.Enums.VDMSeqSt.Attention)
                            {
                                //Get PD Object
                                // Check Payload

                                int ind = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                var RxPdData = msgLst[ind];
                                if (RxPdData != null)
                                {
                                    // VerifyPayloadFields only records an outcome for
                                    // DISCOVER_MODES, ENTER_MODE and DP_CONFIGURE. For other
                                    // commands this result keeps its earlier outcome.
                                    VerifyPayloadFields(CurrTestObj, RxPdData);
                                    CurrTestObj.UpdateTestDesc(string.Format(@"{0}{1}", UsbPDHelper.PacketDesc, ind));
                                }
                            }
                            else
                            {
                                // Element 1 is taken as the responder's reply. Any reply type
                                // other than ACK is recorded as Failed, with the reply type and
                                // command named in the description.
                                if (ams.ExpAMS.AmsElement[1].VdmCMDTy == VDM_CMD_Type.ACK)
                                {
                                    int ind1 = 1;
                                    // For a DP_STATUS_UPDATE reply, the payload of element 0 is
                                    // verified instead of the reply's own payload.
                                    if (ams.ExpAMS.AmsElement[1].VdmCMD == VDM_CMD.DP_STATUS_UPDATE)
                                    {
                                        ind1 = 0;
                                    }
                                    int ind = ams.ExpAMS.AmsElement[ind1].ObtainedPDMsgIndex;
                                    var RxRespData = msgLst[ind];

                                    VerifyPayloadFields(CurrTestObj, RxRespData);

                                    // UpdateTestResult(Passed) follows the VerifyPayloadFields
                                    // call, so it is the last outcome written for an ACKed
                                    // sequence.
                                    CurrTestObj.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    CurrTestObj.UpdateTestResult(TestResult.Failed);
                                    CurrTestObj.UpdateTestDesc(string.Format(@"Device responds with {0} for {1}",
                                         ams.ExpAMS.AmsElement[1].VdmCMDTy.DeclaredName(), ams.ExpAMS.AmsElement[1].VdmCMD.DeclaredName()));
                                }

                                // The packet reference always points at element 1's message, even
                                // when element 0's payload was the one verified.
                                CurrTestObj.UpdateTestDesc(string.Format(@"{0}{1}", UsbPDHelper.PacketDesc,
                                    ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex));
                            }
                        }
                        // The last run is flushed only if at least one of its stage results was
                        // executed. This keeps an empty trailing run from adding a "VDM Sequence"
                        // made entirely of failed missing-stage entries.
                        if ((IDTestRes.TestResult != TestResult.NotExecuted) ||
                            (SVIDTestRes.TestResult != TestResult.NotExecuted) ||
                              (ModeTestRes.TestResult != TestResult.NotExecuted) ||
                                (EntModeTestRes.TestResult != TestResult.NotExecuted) ||
                                 (ExtModeTestRes.TestResult != TestResult.NotExecuted) ||
                                   (AttentionTestRes.TestResult != TestResult.NotExecuted) ||
                                   (DpCfgTestRes.TestResult != TestResult.NotExecuted) ||
                                    (DpStatusTestRes.TestResult != TestResult.NotExecuted))
                        {
                            AddToMainTest(MainTest,
                                    SeqRes, IDTestRes, SVIDTestRes, ModeTestRes, EntModeTestRes, ExtModeTestRes, AttentionTestRes,
                                     DpCfgTestRes, DpStatusTestRes);
                        }

                    }
                    else
                    {
                        MainTest.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    MainTest.UpdateTestResult(TestResult.NotValid);
                    MainTest.UpdateTestDesc("Capture is missing");
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                    string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return MainTest;
        }





        /// <summary>
        /// Children are attached to SeqRes in a fixed order: Discover Id, SVID, Mode, Enter Mode,
        /// then DP Configuration, DP Status, Attention and Exit Mode. The first four are mandatory;
        /// a missing one is turned into a failure and still attached. The last four are attached
        /// only if executed.
        /// </summary>
        void AddToMainTest(PDTestResult TestObj, PDTestResult SeqRes,
            PDTestResult IDTestRes, PDTestResult SVIDTestRes, PDTestResult ModeTestRes,
            PDTestResult EntModeTestRes, PDTestResult ExtModeTestRes, PDTestResult AttentionTestRes,
            PDTestResult DpCfgTestRes, PDTestResult DpStatusTestRes)
        {
            var s = "Discover Id";
            var p = IDTestRes;

            IsNotExecuted(s, p);

            UpdateRes(SeqRes, IDTestRes);
            s = "Discover SVID";
            p = SVIDTestRes;
            IsNotExecuted(s, p);
            UpdateRes(SeqRes, SVIDTestRes);
            s = "Discover Mode";
            p = ModeTestRes;
            IsNotExecuted(s, p);
            UpdateRes(SeqRes, ModeTestRes);
            s = "Enter Mode";
            p = EntModeTestRes;
            IsNotExecuted(s, p);
            UpdateRes(SeqRes, EntModeTestRes);

            UpdateRes(SeqRes, DpCfgTestRes);
            UpdateRes(SeqRes, DpStatusTestRes);
            UpdateRes(SeqRes, AttentionTestRes);
            UpdateRes(SeqRes, ExtModeTestRes);


            // SeqRes joins the main result only once its own TestResult has moved away from
            // NotExecuted.
            if (SeqRes.TestResult != TestResult.NotExecuted)
                TestObj.AddTest(SeqRes);
        }

        /// <summary>
        /// Writes the TestResult property directly instead of calling UpdateTestResult, marking a
        /// stage that never occurred as Failed. It also adds a "DP source failed to initiate"
        /// description.
        /// </summary>
        private static void IsNotExecuted(string Desc, PDTestResult Temp)
        {
            if (Temp.TestResult == TestResult.NotExecuted)
            {
                Temp.TestResult = TestResult.Failed;
                Temp.UpdateTestDesc("DP source failed to initiate "+Desc+" message");
            }
        }

        /// <summary>
        /// Used for every stage result, not just Discover Id. Results that were never executed are
        /// left out of the sequence.
        /// </summary>
        void UpdateRes(PDTestResult SeqRes, PDTestResult IDTestRes)
        {
            if (IDTestRes.TestResult != TestResult.NotExecuted)
                SeqRes.AddTest(IDTestRes);
        }

        /// <summary>
        /// Reset State
        /// </summary>
        public void ResetState()
        {
            // This is the only way to clear the stage flags between captures, because
            // ValidateAltModePDSeq never clears them.
            this.DiscId = false;
            this.DiscSVID = false;
            this.DiscMode = false;
            this.EntMode = false;

            this.DpCfg = false;
            this.DpStat = false;
            this.Atten = false;
        }

        /// <summary>
        /// Is VDM complete
        /// </summary>
        /// <returns></returns>
        public Boolean IsVDMComplete()
        {

            // Returns true only when all seven stages have been seen since construction or the
            // last ResetState. Exit Mode does not take part.
            return (this.DiscId && this.DiscSVID && this.DiscMode && this.EntMode && this.DpCfg && this.DpStat && this.Atten);
        }

        #region Payload
        /// <summary>
        /// A message counts as Passed when its PdoList has at least one entry, and as Failed when
        /// it is empty. A null message or result, or any other command, leaves res unchanged.
        /// </summary>
        private void VerifyPayloadFields(PDTestResult res, PDMessage msg)
        {
            try
            {
                if (msg != null && res != null)
                {
                    PDOEnum CurrEn = PDOEnum.None;
                    PDOElement PdoEle = null;
                    int i = 1;
                    if (msg.vdmCmd == VDM_CMD.DISCOVER_MODES || msg.vdmCmd == VDM_CMD.ENTER_MODE)
                    {
                        if (msg.PdoList.Count > 0)
                        {
                            res.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {

                            res.UpdateTestResult(TestResult.Failed);
                            res.UpdateTestDesc("Payload is missing");
                        }
                    }
                    else if (msg.vdmCmd == VDM_CMD.DP_CONFIGURE)
                    {
                        if (msg.PdoList.Count > 0)
                        {
                            res.UpdateTestResult(TestResult.Passed);

                        }
                        else
                        {

                            res.UpdateTestResult(TestResult.Failed);
                            res.UpdateTestDesc("DP_Configure message payload is missing");
                        }
                    }
                    else
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                 string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }


        /// <summary>
        /// Passes when DecValue is one of 1, 2, 4, 8, 16 or 32, that is, exactly one of the six
        /// lowest bits set. For example, 4 passes while 6, 0 or 64 fails. If the element's PdoType
        /// differs from CurrEn, the result is Failed with a "missing" description.
        /// </summary>
        private static void PinAssignment(PDTestResult res, PDOEnum CurrEn, PDOElement PdoEle)
        {
            try
            {
                if (PdoEle.PdoType == CurrEn)
                {
                    if (((PdoEle.DecValue == 1) || (PdoEle.DecValue == 2)
    || (PdoEle.DecValue == 4) || (PdoEle.DecValue == 8) || (PdoEle.DecValue == 16)
    || (PdoEle.DecValue == 32)))
                    {
                        res.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Failed);
                    }
                    res.UpdateTestDesc(string.Format(@"{0} is set to {1} {2}", CurrEn.DeclaredName(), PdoEle.DecValue, PdoEle.Desc));
                }
                else
                {
                    res.UpdateTestResult(TestResult.Failed);
                    res.UpdateTestDesc(string.Format(@"{0} is missing", CurrEn.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                 string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        /// <summary>
        /// With IsGreater, a value above reqValue fails and anything else leaves the outcome
        /// untouched. Otherwise IsEquals picks an equality or inequality check. For example, with
        /// reqValue 3 and IsEquals true, 3 passes and 2 fails; with IsEquals false, the result is
        /// reversed.
        /// </summary>
        private void PayloadHelper(PDOElement pdoEle, PDTestResult res, PDOEnum pdoEn, double reqValue, bool IsEquals, bool IsGreater = false)
        {
            try
            {
                if (pdoEle.PdoType == pdoEn)
                {
                    if (IsGreater == true)
                    {
                        if (pdoEle.DecValue > reqValue
                            )
                        {
                            res.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else if ((pdoEle.DecValue == reqValue & IsEquals == true)
                    || (pdoEle.DecValue != reqValue && IsEquals == false))
                    {
                        res.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Failed);
                    }



                    // The element's own description is always appended, with "" when it has none.
                    res.UpdateTestDesc(pdoEle.Desc ?? ""
                        );


                }
                else
                {

                    // A PdoType mismatch only adds a "missing" description and does not change the
                    // outcome.
                    res.UpdateTestDesc(string.Format(@"{0} is missing", pdoEn.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                 string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

        }
        #endregion
    }
}
