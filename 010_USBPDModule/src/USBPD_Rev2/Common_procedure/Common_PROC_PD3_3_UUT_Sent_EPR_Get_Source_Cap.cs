/*
 * Checks a captured USB PD trace for an EPR Get Source Capabilities exchange started by the DUT,
 * and grades it against three assertions. InitTestRes builds the assertion results and the error
 * elements, and groups them into one list per assertion. Validate walks the atomic message
 * sequences of each supported PD mode and adds offending message indices to those elements.
 * Step2bValidation, AcceptValidation and PS_RdyValidation check the DUT's Request, Accept and
 * EPR_PS_Ready. UpdateCommonTestDesc turns each list into Pass or Fail, and AddTesttoMain attaches
 * the lists and assertions to the shared result objects. Every step after InitTestRes uses the
 * fields that InitTestRes creates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NorveVo.AMS_validation;
using NorveVo;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Error elements work as accumulators. UpdateCommonTestDesc counts an element as failed once
    /// any message index has been added to it, whatever its description says.
    /// </summary>
    public class Common_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap : CommonProcedure
    {
        /// <summary>
        /// Per-assertion verdicts. UpdateCommonTestDesc sets each one from whether any element in
        /// the matching ErrAsrt list has a message index.
        /// </summary>
        private PDTestResult Assertion_1 = null; private PDTestResult Assertion_2 = null;
        private PDTestResult Assertion_3 = null;
        /// <summary>
        /// Assertion 1 flags. BeforePDCandInterruptibleCheck fills the first two, and Validate also
        /// gives BefBU index 0 when a PD mode has no sequence range.
        /// </summary>
        private PD_Error_Element BefBU = null; private PD_Error_Element InNonInterruptible = null;
        /// <summary>
        /// Flagged when the VIF declares the port Source only but the DUT still sent the EPR Get
        /// Source Capabilities.
        /// </summary>
        private PD_Error_Element PDPortTypeValidation = null;
        /// <summary>
        /// Flagged when EPR Supported As Sink is NO. Validate also treats a missing VIF value as
        /// NO.
        /// </summary>
        private PD_Error_Element EPRSupportedAsSnkValidation = null;
        /// <summary>
        /// Assertion 2 flags for the tester's reply. TstrSRCSNKDRP covers Sink and Source_Sink
        /// testers as well as Source testers; TstrSnkOnly is only grouped and reported here.
        /// </summary>
        private PD_Error_Element TstrSRCSNKDRP = null; private PD_Error_Element TstrSnkOnly = null;
        /// <summary>
        /// Flagged when the DUT sends no Request in step 2b, or when the sequence runs on past the
        /// tester's reply while an EPR contract is already active.
        /// </summary>
        private PD_Error_Element DUTResp = null;
        /// <summary>
        /// Filled by AcceptValidation and PS_RdyValidation. Both belong to assertion 2, so a
        /// missing Accept or EPR_PS_Ready fails that assertion.
        /// </summary>
        private PD_Error_Element Err_noAcc = null; private PD_Error_Element Err_noPS_RDY = null;
        /// <summary>
        /// Assertion 3 flags from Step2bValidation. Err_PDP marks a requested power above the VIF
        /// power setting, and Err_PDO marks a requested voltage that no VIF sink PDO carries.
        /// </summary>
        private PD_Error_Element Err_PDO = null, Err_PDP = null;
        /// <summary>
        /// One list per assertion. The position of a list, not the element names, decides which
        /// assertion an element can fail.
        /// </summary>
        private System.Collections.Generic.List<PD_Error_Element> ErrAsrt1 = null;
        private System.Collections.Generic.List<PD_Error_Element> ErrAsrt2 = null;
        private System.Collections.Generic.List<PD_Error_Element> ErrAsrt3 = null;
        /// <summary>
        /// The lists are created only once, here. InitTestRes appends to them without clearing, so
        /// a second call adds a second set of elements.
        /// </summary>
        public Common_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ErrAsrt1 = new List<PD_Error_Element>();
            ErrAsrt2 = new List<PD_Error_Element>();
            ErrAsrt3 = new List<PD_Error_Element>();
        }
        public override void InitTestRes()
        {
            try
            {
                // ValidationResult is the top-level result. AddTesttoMain nests the three
                // assertions under it, and PS_RdyValidation also writes its timer check into it.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap.DeclaredName(), "");
                #region Assertion_1
                Assertion_1 = new PDTestResult("Validate EPR Get Source Capabilities message initiated by DUT");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD3.3#1";

                // Created with an empty name; its text comes only from the description ID.
                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.BefBU);

                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.InNonInterruptible);

                // Validate adds the DUT message's index here when the VIF port type is SourceOnly.
                PDPortTypeValidation = new PD_Error_Element("Initiated by Source only DUT");
                PDPortTypeValidation.UpdateDescriptionID(CommonProcedure_PD_Error.PDPortType);

                // Validate adds an index here and then stops scanning that PD mode, so assertion 2
                // and 3 checks never run for that mode.
                EPRSupportedAsSnkValidation = new PD_Error_Element("VIF field EPR Supported As Sink is set to NO");
                EPRSupportedAsSnkValidation.UpdateDescriptionID(CommonProcedure_PD_Error.EPRSupportedAsSnkValidation);

                ErrAsrt1.Add(BefBU);
                ErrAsrt1.Add(InNonInterruptible);
                ErrAsrt1.Add(PDPortTypeValidation);
                ErrAsrt1.Add(EPRSupportedAsSnkValidation);
                #endregion
                #region Assertion_2
                Assertion_2 = new PDTestResult("DUT's EPR Request message validation");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD3.3#2";

                // Validate adds an index here when the tester answers with something other than
                // Not_Supported, or Reject for a Source tester. It also adds one when the EPR
                // source caps chunk does not hold 12 PDOs.
                TstrSRCSNKDRP = new PD_Error_Element("Tester Resp-SRC only or Resp - SNK with Dual Role Power");
                TstrSRCSNKDRP.UpdateDescriptionID(CommonProcedure_PD_Error.TstrSRCSNKDRP);

                TstrSnkOnly = new PD_Error_Element("Tester Resp-SNK only");
                TstrSnkOnly.UpdateDescriptionID(CommonProcedure_PD_Error.TstrSnkOnly);

                // Step2bValidation adds the sequence start when no Request is found. Validate adds
                // the chunk index when an active EPR contract is followed by more than two
                // elements.
                DUTResp = new PD_Error_Element("DUT should respond with Request");
                DUTResp.UpdateDescriptionID(CommonProcedure_PD_Error.Step2b);

                ErrAsrt2.Add(TstrSRCSNKDRP);
                ErrAsrt2.Add(TstrSnkOnly);
                ErrAsrt2.Add(DUTResp);

                // AcceptValidation adds the sequence start when the Accept is missing, or when the
                // reply has any other type except an expected Reject.
                Err_noAcc = new PD_Error_Element("DUT didn't initiate Accept");
                Err_noAcc.UpdateDescriptionID(CommonProcedure_PD_Error.NoAccept);

                // PS_RdyValidation adds an index when EPR_PS_Ready is missing or the tSrcTransReq
                // timer check fails.
                Err_noPS_RDY = new PD_Error_Element("DUT didn't initiate PS_RDY");
                Err_noPS_RDY.UpdateDescriptionID(CommonProcedure_PD_Error.NoPSRDY);

                ErrAsrt2.Add(Err_noAcc);
                ErrAsrt2.Add(Err_noPS_RDY);
                #endregion

                #region Assertion_3
                // Checked only through Step2bValidation, which runs only for a DUT with no active
                // EPR contract and a tester chunk of exactly 12 PDOs.
                Assertion_3 = new PDTestResult("Requested Voltage and PDP");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD3.3#3";
                Err_PDP = new PD_Error_Element("Request PDP");
                Err_PDP.UpdateDescriptionID(CommonProcedure_PD_Error.Request_PDP);
                Err_PDO = new PD_Error_Element("Requested PDO");
                Err_PDO.UpdateDescriptionID(CommonProcedure_PD_Error.Request_PDP);
                // Both elements share ErrAsrt3, so either flag alone fails assertion 3.
                ErrAsrt3.Add(Err_PDP);
                ErrAsrt3.Add(Err_PDO);
                #endregion

            }
            catch (Exception ex)
            {
                // If setup fails part-way, the remaining fields stay null. The later methods that
                // use them only log the resulting exceptions.
                LogExceptionIntoDebugLogger(ex);
            }


        }
        #region Properties
        /// <summary>
        /// Both properties are assigned in InitTestRes and are null before it runs.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }
        #endregion
        /// <summary>
        /// Records findings into the error elements only. UpdateCommonTestDesc later derives the
        /// assertion verdicts from them.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                bool ams_found = false;

                // Everything below is gated on a sent Discover_Identity ACK VDM. UpdateTestRes
                // mirrors that flag, so without such a message nothing is scanned or flagged.
                m_ObjValHelper.IsSpecificMsgFound(ref ams_found, MsgType.VendorDefined, false, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, MsgTypeSec.Sent);
                UpdateTestRes = ams_found;
                if (ams_found)
                {
                    USBPDDeviceType? VIF_PDType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PDPortType);
                    Status? VIF_EPRSupportedAsSink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.C2PDCAP_EPR_Supported_as_Sink);
                    // A missing EPR Supported As Sink value is treated as NO. Any EPR Get Source
                    // Capabilities found is then flagged and ends the scan of its mode.
                    if (VIF_EPRSupportedAsSink == null) VIF_EPRSupportedAsSink = Status.NO;
                    // Without a loaded VIF or a port type, the whole procedure is Invalid and
                    // returns early; the finally block still logs the packet count.
                    if (!ModuleHelper.IsVIFLoaded || VIF_PDType == null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Invalid);
                        ValidationResult.UpdateTestDesc(m_VIF_Missing_Error_Desc, -1);
                        return;
                    }
                    List<KeyValuePair<int, PDModeDetails>> kv_PDModeDetails = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                    List<AtomicMessageSequence> AMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    // Only checked for null here. Step2bValidation fetches the sink PDOs again for
                    // the voltage match.
                    Dictionary<int, VIFComplexType> dicsink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                    if (dicsink != null)
                    {

                        int StInd = -1;
                        int SpInd = -1;


                        for (int PDModeCnt = 0; PDModeCnt < kv_PDModeDetails.Count; PDModeCnt++)
                        {
                            PDModeDetails tsElement = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex[PDModeCnt];
                            // Gives an inclusive AMS index range for this PD mode, with -1 when no
                            // range exists. A -1 sends the mode to the BefBU branch below.
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(PDModeCnt, out StInd, out SpInd, AMSLst);
                            if (StInd >= 0 && SpInd >= 0)
                            {
                                AtomicMessageSequence eprSinkReqAMS = null;
                                // The scan includes SpInd. AmsCnt can jump forward inside the
                                // body, and each break ends only this mode's scan.
                                for (int AmsCnt = StInd; AmsCnt <= SpInd; AmsCnt++)            // find EPR_Source_Cap msg from UUT
                                {
                                    AtomicMessageSequence currentAMS = m_ObjConfigHelper.StrmServ.GetAMSList_PortA[AmsCnt];
                                    // Keeps the latest discharge sequence seen before a
                                    // Get_Source_Capabilities_EPR sequence. Its first message is
                                    // then used as the Source_Capabilities to inspect.
                                    if (currentAMS.m_AMSName == AMSName.EPR_NegotiationAMS_Port_Discharge)
                                        eprSinkReqAMS = currentAMS;
                                    else if (currentAMS.m_AMSName == AMSName.Get_Source_Capabilities_EPR)
                                    {
                                        #region __Step2


                                        // Searches from the current index up to SpInd for an SOP
                                        // Get_Source_Capabilities_EPR sequence. If none is found,
                                        // the rest of this mode is skipped.
                                        AtomicMessageSequence eprGetSrcCapAms = m_ObjValHelper.GetDesiredAMS(new GetDesiredAMS_Param(AmsCnt, SpInd, AMSName.Get_Source_Capabilities_EPR, SOP_TYPE.SOP, false, false, false));
                                        if (eprGetSrcCapAms == null) break;

                                        // Counts each sequence examined; the total is written to
                                        // the debug log in finally.
                                        TotalPacketsValidated++;
                                        // Flags BefBU or InNonInterruptible as needed and replaces
                                        // AmsCnt with the helper's return value. The loop's
                                        // increment then moves on from that index.
                                        AmsCnt = m_ObjValHelper.BeforePDCandInterruptibleCheck(AMSLst, PDModeCnt, eprGetSrcCapAms, BefBU, InNonInterruptible, StInd, kv_PDModeDetails[PDModeCnt].Value);

                                        // Element 0 of the sequence is the DUT's message, so its
                                        // obtained index is the one reported.
                                        if (VIF_PDType == USBPDDeviceType.SourceOnly)
                                            PDPortTypeValidation.AddMessageInd(eprGetSrcCapAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                        if (VIF_EPRSupportedAsSink == Status.NO)
                                        {
                                            EPRSupportedAsSnkValidation.AddMessageInd(eprGetSrcCapAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                            break;
                                        }

                                        uint DUT_NotSupport1 = 0;
                                        PDMessage PktEPRSrcCap = null;

                                        // The Source_Capabilities to inspect comes from the first
                                        // message of the preceding discharge sequence when that
                                        // sequence has elements.
                                        if (eprSinkReqAMS != null && eprSinkReqAMS.ExpAMS != null && eprSinkReqAMS.ExpAMS.AmsElement.Count > 0)
                                        {
                                            int obtMsgInd = eprSinkReqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                            PktEPRSrcCap = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtMsgInd);
                                        }
                                        else
                                        {
                                            // Fallback: List.Find returns the earliest
                                            // Source_Capabilities in the whole trace that comes
                                            // before this sequence, not the one nearest to it.
                                            PktEPRSrcCap = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.Source_Capabilities && x.ActualGlobalIndex < eprGetSrcCapAms.GlobalStIndex);
                                        }

                                        // When no Source_Capabilities packet is found,
                                        // DUT_NotSupport1 stays 0, so a Sink or Source_Sink tester
                                        // takes the first branch below.
                                        if (PktEPRSrcCap != null && PktEPRSrcCap.msgType == MsgType.Source_Capabilities)
                                        {
                                            // Reads the PDType field of the first PDO entry. The
                                            // value 0 or 1 picks the Sink branch; any other value
                                            // matches neither Sink branch.
                                            DUT_NotSupport1 = PktEPRSrcCap.PdoList[0].GetPDOElement(PDOEnum.PDType, "").ParamValue;
                                        }

                                        TesterPowerRole TstrRle = tsElement.TstPwrRle;
                                        // Element 1 is the tester's reply. A sequence with only
                                        // the DUT's message makes assertion 2 Invalid.
                                        if (eprGetSrcCapAms.ExpAMS.AmsElement.Count > 1)
                                        {

                                            // Gets chunk 1 of the tester's EPR source caps
                                            // response from the total message list.
                                            PDMessage PktTstSrcSnk_Chnk1 = m_ObjValHelper.Get_EPR_SrcCap_Chunk_PDMessage(eprGetSrcCapAms, 1, m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList);

                                            if (PktTstSrcSnk_Chnk1 != null)
                                            {
                                                int index_PDO_NotSupport1 = 0;
                                                // Case with PDType 0: the tester is expected to
                                                // answer Not_Supported.
                                                if ((TstrRle == TesterPowerRole.Sink || TstrRle == TesterPowerRole.Source_Sink) && DUT_NotSupport1 == 0)
                                                {
                                                    m_ObjValHelper.CheckPDOElement(Assertion_2, PDOEnum.PDType, index_PDO_NotSupport1, PktEPRSrcCap, 0, true);
                                                    // The verdict of CheckPDOElement is read back from
                                                    // Assertion_2 itself. The reply is only inspected
                                                    // when that check passed.
                                                    if (Assertion_2.TestResult == TestResult.Pass)
                                                    {
                                                        int obtMsgInd = eprGetSrcCapAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                        PDMessage Pkt = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtMsgInd);
                                                        // Any reply type other than Not_Supported is flagged
                                                        // at its global index.
                                                        if (Pkt.msgType != MsgType.Not_Supported)
                                                            TstrSRCSNKDRP.AddMessageInd(Pkt.ActualGlobalIndex);
                                                    }
                                                }
                                                else if ((TstrRle == TesterPowerRole.Sink || TstrRle == TesterPowerRole.Source_Sink) && DUT_NotSupport1 == 1)
                                                {
                                                    index_PDO_NotSupport1 = 1;  // NotSupported use EOD
                                                    m_ObjValHelper.CheckPDOElement(Assertion_2, PDOEnum.PDType, index_PDO_NotSupport1, PktEPRSrcCap, 0, true);
                                                    // The chunk must hold exactly 12 PDO entries. For
                                                    // example, a count of 7 is flagged with "Error in
                                                    // PDO count 7", and the role checks below are
                                                    // skipped.
                                                    if (PktTstSrcSnk_Chnk1.PdoList.Count != 12)
                                                    {
                                                        TstrSRCSNKDRP.AddMessageInd(PktTstSrcSnk_Chnk1.ActualGlobalIndex);
                                                        TstrSRCSNKDRP.AddErrorDescription(string.Format("Error in PDO count {0}", PktTstSrcSnk_Chnk1.PdoList.Count));
                                                    }
                                                    else
                                                    {
                                                        // Looks up the DUT's power roles as of its first
                                                        // message in this sequence, including the EPR
                                                        // contract status.
                                                        m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(eprGetSrcCapAms.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex, out PowerDataRoles dutRole);
                                                        if (dutRole != null)
                                                        {
                                                            // With no active EPR contract, the DUT's follow-up
                                                            // Request is validated with Reject allowed. The
                                                            // break then ends this mode's scan.
                                                            if (dutRole.EPRContractStatus == EPR_Contract_Status.Not_Active)
                                                            {
                                                                Step2bValidation(eprGetSrcCapAms, true);
                                                                break;
                                                            }
                                                            else
                                                            {
                                                                // With an active contract, a third element means the
                                                                // exchange went on, and it is flagged at the chunk's
                                                                // index.
                                                                if (eprGetSrcCapAms.ExpAMS.AmsElement.Count > 2)
                                                                    DUTResp.AddMessageInd(PktTstSrcSnk_Chnk1.ActualGlobalIndex);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (TstrRle == TesterPowerRole.Source)
                                                {
                                                    // Source tester: a reply of Not_Supported or Reject
                                                    // passes, and any other type is flagged.
                                                    int obtMsgInd = eprGetSrcCapAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                    PDMessage Pkt = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtMsgInd);
                                                    if (Pkt.msgType != MsgType.Not_Supported && Pkt.msgType != MsgType.Reject)
                                                    {
                                                        TstrSRCSNKDRP.AddMessageInd(Pkt.ActualGlobalIndex);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Chunk 1 could not be found, so assertion 2 is
                                                // Invalid instead of flagged.
                                                Assertion_2.UpdateTestResult(TestResult.Invalid);
                                                Assertion_2.UpdateTestDesc(string.Format("{0} failed to respond EPR_Get_Source_Cap", OriginType.Tester.DeclaredName()), -1);
                                            }
                                        }
                                        else
                                        {
                                            Assertion_2.UpdateTestResult(TestResult.Invalid);
                                            Assertion_2.UpdateTestDesc(string.Format("{0} failed to respond EPR_Get_Source_Cap", OriginType.Tester.DeclaredName()), -1);

                                        }
                                        #endregion
                                    }
                                }
                            }
                            else
                            {
                                // Index 0 stands in for a message position because no sequence
                                // range exists for this mode.
                                BefBU.AddMessageInd(0);
                                BefBU.AddErrorDescription("Message sequence is missing");
                            }
                        }
                    }
                    else
                    {
                        // Without VIF sink PDOs, the whole procedure is Invalid and no mode is
                        // scanned.
                        ValidationResult.UpdateTestResult(TestResult.Invalid);
                        ValidationResult.UpdateTestDesc("VIF field Sink PDO is missing", -1, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs after early returns and logged exceptions too, so the count reflects how
                // far scanning got.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("Validated: {0} packets", TotalPacketsValidated), 0);
            }
        }


        /// <summary>
        /// PD3.3.2 Step2b
        /// </summary>
        /// <param name="currentAmsSeq"></param>
        /// <param name="IsRejExp"></param>
        private void Step2bValidation(AtomicMessageSequence currentAmsSeq, bool IsRejExp = false)
        {
            // Finds the DUT's Request within this sequence; the extra out value is ignored.
            int indToValidate = currentAmsSeq.ExpAMS.GetObtIndex(MsgType.Request, out int _n1, false);
            PDMessage pktReq = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indToValidate);
            if (pktReq != null)
            {
                // check pdo
                var vifSinkList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                // Entry 1 of the Request's PDO list supplies the object position, voltage and
                // current used below.
                PDOElement reqObjPos = pktReq.PdoList[1].GetPDOElement(PDOEnum.ObjectPosition, "");
                // The object position decides the supply type, which selects the voltage and
                // current fields to compare.
                PowerSupplyType reqPDOType = UsbPDHelper.GetSupplyType(reqObjPos.ParamValue);
                // Starts as true, so supply types other than SPR PPS and EPR AVS skip the voltage
                // check and cannot set Err_PDO.
                bool voltageMatch = true;
                if (reqPDOType == PowerSupplyType.SPR_Programmable_Power_Supply)
                {
                    PDOElement pdoVolt = pktReq.PdoList[1].GetPDOElement(PDOEnum.Output_Voltage_with_resolution, "");
                    // Needs exact equality with the decoded value of at least one VIF sink PDO.
                    // Entries that lack the field give null and never match.
                    voltageMatch = vifSinkList.Any(vifComplexType => vifComplexType.Value.GetVifElement(USB_PD_Module_C2_Enums.Volt_EPRSPRPPS_Output_Voltage)?.DecodedVal == pdoVolt.DecValue);
                }
                else if (reqPDOType == PowerSupplyType.EPR_Adjustable_Power_Source)
                {
                    PDOElement pdoMaxvolt = pktReq.PdoList[1].GetPDOElement(PDOEnum.Maximum_Voltage_with_resolution, "");
                    voltageMatch = vifSinkList.Any(vifComplexType => vifComplexType.Value.GetVifElement(USB_PD_Module_C2_Enums.Volt_EPRDisDRPEPR_Maximum_Voltage)?.DecodedVal == pdoMaxvolt.DecValue);
                }

                // PPS uses the output voltage and operating current; every other type uses the
                // maximum voltage and the NPS operating current fields.
                PDOEnum enumvolt = reqPDOType == PowerSupplyType.SPR_Programmable_Power_Supply ? PDOEnum.Output_Voltage_with_resolution : PDOEnum.Maximum_Voltage_with_resolution;
                PDOElement reqVolt = pktReq.PdoList[1].GetPDOElement(enumvolt, "");
                PDOEnum enumCurr = reqPDOType == PowerSupplyType.SPR_Programmable_Power_Supply ? PDOEnum.Operating_Current_with_resolution : PDOEnum.Operating_Current_NPS_with_resolution;
                PDOElement reqCurr = pktReq.PdoList[1].GetPDOElement(enumCurr, "");
                // For PPS, power is voltage times current, for example 20 × 5 = 100. For other
                // types, the decoded current value is used as the power directly.
                double reqPDP = reqPDOType == PowerSupplyType.SPR_Programmable_Power_Supply ? reqVolt.DecValue * reqCurr.DecValue : reqCurr.DecValue;
                // When the VIF power setting is missing, a fallback element built from zeros is
                // compared instead.
                VIFElementClass currentPDP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Power_Setting_C1_C2) ?? new VIFElementClass(0, 0);
                // Strictly greater: a request equal to the VIF power setting passes.
                if (reqPDP > currentPDP.DecodedVal)
                {
                    Err_PDP.AddMessageInd(pktReq.ActualGlobalIndex); Err_PDP.AddErrorDescription($"Requseted PDP is higher than {USB_PD_Module_C2_Enums.Power_Setting_C1_C2.DeclaredName()}");
                }

                if (!voltageMatch)
                { Err_PDO.AddMessageInd(pktReq.ActualGlobalIndex); Err_PDO.AddErrorDescription($"Requested Voltage is not part of VIF PDO"); }

                // Validates the Accept with Reject allowed when IsRejExp is set. The returned
                // packet's type decides whether EPR_PS_Ready is checked.
                PDMessage DUT_Accept = AcceptValidation(currentAmsSeq, IsRejExp);
                // EPR_PS_Ready is skipped only when a Reject was both expected and received. A
                // missing Accept still goes on to the EPR_PS_Ready check.
                if (!(IsRejExp && DUT_Accept != null && DUT_Accept.msgType == MsgType.Reject))
                    PS_RdyValidation(currentAmsSeq, IsRejExp, DUT_Accept);
            }
            else
            {
                // No Request was found, so the flag points at the start of the sequence.
                DUTResp.AddMessageInd(currentAmsSeq.GlobalStIndex);
                DUTResp.AddErrorDescription(string.Format("{0} failed to respond with {1}", OriginType.UUT.DeclaredName(),
                    MsgType.Request.DeclaredName()));
            }
        }

        /// <summary>
        /// EPR Accept Validation
        /// </summary>
        /// <param name="powerNegotiation"></param>
        /// <param name="IsRejExp"></param>
        /// <returns>Accept Packet</returns>
        private PDMessage AcceptValidation(AtomicMessageSequence powerNegotiation, bool IsRejExp = false)
        {
            PDMessage DUT_Rsp_PktforAcc = null;
            try
            {
                // Finds the Accept's obtained index inside the sequence. The packet fetched there
                // may turn out to be a different type.
                int indToValidate = powerNegotiation.ExpAMS.GetObtIndex(MsgType.Accept, out int _n1, false);
                DUT_Rsp_PktforAcc = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indToValidate);
                // A missing reply is flagged at the sequence start without an extra description.
                if (DUT_Rsp_PktforAcc == null)
                { Err_noAcc.AddMessageInd(powerNegotiation.GlobalStIndex); }
                else
                {
                    if (DUT_Rsp_PktforAcc.msgType != MsgType.Accept)
                    {
                        // An expected Reject is accepted silently; every other type is flagged
                        // with its name.
                        if (DUT_Rsp_PktforAcc.msgType == MsgType.Reject && IsRejExp)
                        {
                        }
                        else
                        {
                            Err_noAcc.AddMessageInd(powerNegotiation.GlobalStIndex);
                            Err_noAcc.AddErrorDescription($"DUT responds with {DUT_Rsp_PktforAcc.msgType.DeclaredName()}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            // Returns the fetched packet, whatever its type, or null. Step2bValidation relies on
            // its type to decide on EPR_PS_Ready.
            return DUT_Rsp_PktforAcc;
        }
        /// <summary>
        /// EPR_PS_Ready Validation.
        /// </summary>
        /// <param name="powerNegotiation"></param>
        /// <param name="IsRejExp"></param>
        /// <param name="DUT_Accept"></param>
        private void PS_RdyValidation(AtomicMessageSequence powerNegotiation, bool IsRejExp = false, PDMessage DUT_Accept = null)
        {
            try
            {
                PDMessage DUT_PS_Rdy = null;

                // Finds EPR_PS_Ready inside the sequence in the same way as the Accept lookup.
                int indToValidate = powerNegotiation.ExpAMS.GetObtIndex(MsgType.EPR_PS_Ready, out int _n1, false);

                DUT_PS_Rdy = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indToValidate);
                if (DUT_PS_Rdy == null)
                {
                    // Missing EPR_PS_Ready is flagged at the index of the sequence's second
                    // element.
                    Err_noPS_RDY.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);
                }
                else
                {
                    // The timer is checked only when both the Accept and EPR_PS_Ready packets
                    // exist; without an Accept nothing is flagged here.
                    if (DUT_Accept != null && DUT_PS_Rdy != null)
                    {
                        // Writes the tSrcTransReq timer result into the top-level
                        // ValidationResult, not into an assertion.
                        m_ObjValHelper.ValidatetSrcTransReqTimer(ValidationResult, m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, DUT_Accept, DUT_PS_Rdy);
                        // Reads the state of the top-level result after the timer check. Any
                        // non-Pass state there leads to the flag below.
                        if (ValidationResult.TestResult != TestResult.Pass)
                        {
                            // The flag points at the fourth element of the sequence, and the
                            // description carries the AMS index.
                            Err_noPS_RDY.AddMessageInd(powerNegotiation.ExpAMS.AmsElement[3].ObtainedPDMsgIndex);
                            Err_noPS_RDY.AddErrorDescription($"EPR's mode tSrcTransReqMax timer fails. AMS Ind: {powerNegotiation.AmsIndex}");

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            // based on the error in the list, the individual assertion result was updated
            try
            {
                #region Assertion_1
                // The first element with any message index decides the outcome; none at all means
                // Pass.
                var validationAssertion_1 = ErrAsrt1.Find(x => x.MsgInd.Count > 0);

                if (validationAssertion_1 == null)
                {
                    Assertion_1.UpdateTestResult((TestResult.Pass));

                }
                else
                {
                    Assertion_1.UpdateTestResult((TestResult.Fail));

                }
                // Copies the flagged packets and error descriptions of ErrAsrt1 onto Assertion_1.
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrAsrt1);
                #endregion
                #region 2
                var validationAssertion_2 = ErrAsrt2.Find(x => x.MsgInd.Count > 0);
                if (validationAssertion_2 == null)
                {
                    // Decided only from ErrAsrt2. UpdateTestResult is called here even if Validate
                    // already set Assertion_2 to Invalid or fed it through CheckPDOElement.
                    Assertion_2.UpdateTestResult((TestResult.Pass));
                }
                else
                {
                    Assertion_2.UpdateTestResult((TestResult.Fail));
                }
                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrAsrt2);
                #endregion
                #region 3
                // Err_PDP and Err_PDO are only filled in Step2bValidation, so assertion 3 passes
                // whenever step 2b never ran.
                var validationAssertion_3 = ErrAsrt3.Find(x => x.MsgInd.Count > 0);
                if (validationAssertion_3 == null)
                {
                    Assertion_3.UpdateTestResult((TestResult.Pass));
                }
                else
                {
                    Assertion_3.UpdateTestResult((TestResult.Fail));
                }
                MapPDPacketandErrorDescToTestResult(Assertion_3, ErrAsrt3);
                #endregion

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }

        public override void AddTesttoMain()
        {
            try
            {
                // Hands all three error lists to the element list created in InitTestRes.
                ObjErrResults_EleLst.AddCommChkElement(ErrAsrt1);
                ObjErrResults_EleLst.AddCommChkElement(ErrAsrt2);
                ObjErrResults_EleLst.AddCommChkElement(ErrAsrt3);

                // Nests the assertions under the top-level result in assertion order; they are
                // null if InitTestRes failed before creating them.
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }
    }
}
