/*
 * Checks captured USB PD traffic on port A for Get_Sink_Cap requests sent by the device under test
 * and records protocol errors against them. InitTestRes builds the result objects and error
 * elements. Validate walks each supported PD mode's range of atomic message sequences and hands
 * every Get_Sink_Cap sequence it finds on SOP to Step1Validation. UpdateCommonTestDesc turns the
 * collected message indices into pass, fail or warning results, and AddTesttoMain attaches them to
 * the shared results. The error elements are fields shared across these calls, so InitTestRes has
 * to run first; until then they are null, and the other methods throw into their own catch blocks,
 * which only log. Step2Validation, GetSnkCapAMSStatus and IsDUTInit judge the tester's reply to a
 * Get_Sink_Cap against the tester's power role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using TestCaseHelper;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// test procedure class
    /// </summary>
    class COMMON_PROC_PD_3_UUT_Sent_Get_Sink_Cap : CommonProcedure
    {

        #region Public_Consvariable

        /// <summary>
        /// Assertion for the DUT-side checks; it passes only when every element in ErrLst1 is
        /// empty.
        /// </summary>
        PDTestResult Assertion_1 = null;

        /// <summary>
        /// Each error element collects offending message indices and descriptions; BefBU also gets
        /// an entry at index 0 whenever a PD mode has no usable sequence range.
        /// </summary>
        PD_Error_Element BefBU = null;
        PD_Error_Element InNonInterruptible = null;
        PD_Error_Element PDPortTypeValidation = null;
        /// <summary>
        /// Filled by the Source_with_DRPS branch of Step2Validation; entries here and in TstrSnk
        /// only lower ValidationResult to a warning and never fail Assertion_1.
        /// </summary>
        PD_Error_Element TstrSrcDRP = null;
        PD_Error_Element TstrSnk = null;
        /// <summary>
        /// Holds the three DUT-side elements that decide Assertion_1 and are handed to
        /// ObjErrResults_EleLst.
        /// </summary>
        List<PD_Error_Element> ErrLst1 = null;
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        #endregion Public_Consvariable

        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Constructor of COMMON_PROC_PD_3_UUT_Sent_Get_Sink_Cap
        /// </summary>
        public COMMON_PROC_PD_3_UUT_Sent_Get_Sink_Cap(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
            // The list is created once here, so every call to InitTestRes appends another three
            // elements to it.
            ErrLst1 = new List<PD_Error_Element>();
        }

        /// <summary>
        /// Creates the result objects and error elements for this check; Validate,
        /// UpdateCommonTestDesc and AddTesttoMain all read these fields, so this runs before them.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                this.ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CP3_UUT_SENT_GET_SINK_CAP);
                this.ValidationResult = new PDTestResult(CommonValTypeEn.CP3_UUT_SENT_GET_SINK_CAP.DeclaredName(), "");
                Assertion_1 = new PDTestResult("Validate Get sink cap message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.3#1";
                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.BeforePowerContractError);
                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.NonInterruptibleAMSError);
                PDPortTypeValidation = new PD_Error_Element("Initiated by Consumer Only");
                PDPortTypeValidation.UpdateDescriptionID(CommonProcedure_PD_Error.PD_PortValidation_Error);
                TstrSrcDRP = new PD_Error_Element("Tester is source with Dual Role Power");
                TstrSrcDRP.UpdateDescriptionID(CommonProcedure_PD_Error.TstrSrcDRP_Error);
                TstrSnk = new PD_Error_Element("Tester is sink");
                TstrSnk.UpdateDescriptionID(CommonProcedure_PD_Error.TstrSnk_Error);

                // TstrSrcDRP and TstrSnk are left out of this list, so tester-response problems
                // never affect Assertion_1.
                ErrLst1.Add(BefBU);
                ErrLst1.Add(InNonInterruptible);
                ErrLst1.Add(PDPortTypeValidation);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                bool message = false;
                // message is set when a Get_Sink_Cap is present in the capture; it also becomes
                // UpdateTestRes, and when it is false no result is changed here.
                m_ObjValHelper.IsSpecificMsgFound(ref message, MsgType.Get_Sink_Cap, false, VDM_CMD.Unknow, VDM_CMD_Type.Unknown, MsgTypeSec.AnyDataMsg);//to check if particular message is found in port

                UpdateTestRes = message;

                if (message)
                {

                    // The port type from the loaded VIF model decides the consumer-only check in
                    // Step1Validation; null means the VIF model gave no value for it.
                    USBPDDeviceType? devType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_PORT_TYPE);

                    // Cable DUTs pass outright and no sequence is examined.
                    if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_FLEX)
                    {
                        ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        ValidationResult.UpdateTestDesc("DUT type is cable", -1, true);
                    }
                    else if (ModuleHelper.IsVIFLoaded == false || devType == null)
                    {
                        // Without VIF data the port type can't be judged, so the result is a
                        // warning and the sequence walk is skipped.
                        ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                        ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc, -1, false);
                    }
                    else
                    {
                        // Each entry is one supported PD mode; its position i selects the sequence
                        // range returned by GetAMSStSpInd.
                        List<KeyValuePair<int, PDModeDetails>> lstDict = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                        // All sequences captured on port A; the per-mode start and stop indices
                        // point into this list.
                        List<AMS_validation.AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                        int stAMSIndex = -1;
                        int spAMSIndex = -1;

                        for (int i = 0; i < lstDict.Count; i++)
                        {
                            // The lookup doesn't depend on i, so a single skip-all PSTATE_ERR
                            // entry for this check skips every PD mode.
                            ComValIgnMod objIgnore = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == this.ComValType && x.ConditionID == SkipCondition.PSTATE_ERR && x.SkipAll == true);
                            if (objIgnore != null)//skip the capability for skip all condition
                                continue;
                            // Sets stAMSIndex and spAMSIndex to the inclusive range of sequences
                            // that belongs to mode i.
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, amsList);

                            // A negative start or stop index means this mode has no usable range,
                            // so an error is logged at message index 0 and the mode is skipped.
                            if (stAMSIndex < 0 || spAMSIndex < 0)
                            {

                                this.BefBU.AddMessageInd(0);
                                this.BefBU.AddErrorDescription("Message sequence is missing");
                                continue;
                            }

                            for (int j = stAMSIndex; j <= spAMSIndex; j++)
                            {
                                //Get the next DUT initiated AMS sequence starting from stAMSIndex
                                AMS_validation.AtomicMessageSequence Get_SNK_CapAMS_DUT = null;
                                // Searches from j up to spAMSIndex for the next Get_Sink_Cap
                                // sequence on SOP; a null result means none remain in this mode's
                                // range.
                                Get_SNK_CapAMS_DUT = m_ObjValHelper.GetDesiredAMS(new AMS_validation.GetDesiredAMS_Param(j, spAMSIndex, AMS_validation.AMSName.Get_Sink_Cap, SOP_TYPE.SOP, false, false, false));
                                if (Get_SNK_CapAMS_DUT == null)
                                {
                                    break;
                                }
                                // A match in the ignore list skips this sequence without running
                                // the checks.
                                if (ModuleExtension.GetMatchingElement(m_ObjValHelper.IgnoreList, -1, true, CommonValTypeEn.CP3_UUT_SENT_GET_SINK_CAP, false, PDOEnum.NONE, false, AMS_validation.AMSName.Get_Sink_Cap, MsgType.Source_Capabilities, MsgType.Source_Capabilities) != null)//match the ignore list to skip the test based on element
                                    continue;
                                //overriding the current index to jump to the next AMS sequence which is next to the last AMS found
                                j = Get_SNK_CapAMS_DUT.AmsIndex;

                                // Since j was set to the found AmsIndex, say 7, the loop's
                                // increment resumes the search at 8, so a found sequence is not
                                // checked twice.
                                Step1Validation(devType, amsList, i, Get_SNK_CapAMS_DUT, stAMSIndex, lstDict[i].Value);

                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This function will validate the tester response to the Get sink cap message
        /// based on the tester power role.
        /// </summary>
        private void Step2Validation(AMS_validation.AtomicMessageSequence Get_SNK_CapAMS_DUT, List<AMS_validation.AtomicMessageSequence> amsLst, PDModeDetails modeDetails)
        {
            try
            {
                // The PD mode's configured tester role is used first; only when it is NA does the
                // role derived from the sequence itself take over.
                TesterPowerRole tstrPwrRole = modeDetails.TstPwrRle;

                TesterPowerRole tstrRefPwrRole = m_ObjValHelper.DecidePowerRole(Get_SNK_CapAMS_DUT);
                if (tstrRefPwrRole != TesterPowerRole.NA && tstrPwrRole == TesterPowerRole.NA)
                {
                    tstrPwrRole = tstrRefPwrRole;
                }

                // The checks below run only when GetSnkCapAMSStatus returns false; on true this
                // method records nothing.
                bool snkCapStatus = GetSnkCapAMSStatus(Get_SNK_CapAMS_DUT);

                if (snkCapStatus == false)
                {
                    // Element 1 is the tester's reply; with one element or fewer there is no reply
                    // to read, and the else branch reports the missing response instead.
                    if (Get_SNK_CapAMS_DUT.ExpAMS.AmsElement.Count > 1)
                    {
                        int objInd = Get_SNK_CapAMS_DUT.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage objMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(objInd);
                        if (objMsg == null)// this will rise if get sink cap does not have expected amount of messages
                        {
                            // The missing reply is reported only if IsDUTInit finds no following
                            // sequence that starts within the response time.
                            bool UpdErr = true;
                            UpdErr = IsDUTInit(Get_SNK_CapAMS_DUT, amsLst, UpdErr);
                            if (UpdErr == true)
                            {
                                TstrSnk.AddMessageInd(Get_SNK_CapAMS_DUT.GlobalStIndex);
                                TstrSnk.AddErrorDescription("Tester failed to respond for Get Sink Cap");
                            }
                            return;
                        }

                        // A sink tester has to answer with Sink_Capabilities or Not_Supported;
                        // anything else is logged against the reply's global index.
                        if (tstrPwrRole == TesterPowerRole.SINK)
                        {
                            if (objMsg.msgType != MsgType.Sink_Capabilities && objMsg.msgType != MsgType.Not_Supported)
                            {
                                this.TstrSnk.AddMessageInd(objMsg.ActualGlobalIndex);
                                this.TstrSnk.AddErrorDescription(String.Format("Tester responded with {0} for {1} message when Tester power role is set to {2}", objMsg.msgType.DeclaredName(), MsgType.Get_Sink_Cap.DeclaredName(), tstrPwrRole.DeclaredName()));
                            }
                        }
                        else if (tstrPwrRole == TesterPowerRole.Source_with_DRPS)
                        {
                            // A source tester with dual-role power has to answer with
                            // Source_Capabilities; its PDO fields are then compared with the fixed
                            // expected values below, and mismatches go to TstrSrcDRP.
                            if (objMsg.msgType != MsgType.Source_Capabilities)
                            {
                                this.TstrSnk.AddMessageInd(objMsg.ActualGlobalIndex);
                                this.TstrSnk.AddErrorDescription(String.Format("Tester responded with {0} for {1} message when Tester power role is set to {2}", objMsg.msgType.DeclaredName(), MsgType.Get_Sink_Cap.DeclaredName(), tstrPwrRole.DeclaredName()));
                            }
                            else
                            {
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.DUAL_ROLE_PWR, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.DUAL_ROLE_DTA, 1, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.UNCONSTRAINED_CAP, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.USB_COMS_CAP, 1, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.Peak_Current_StSrc, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.Peak_Current_EqlSpt, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.Peak_Current_ValSpt, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.Max_OP_Current, 5, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSrcDRP, PDOEnum.Voltage, 0.1, objMsg, 1, "", "");

                            }
                        }
                        else if (tstrPwrRole == TesterPowerRole.Source || tstrPwrRole == TesterPowerRole.Sink_with_DRPS)
                        {
                            // Source and Sink_with_DRPS testers also have to send
                            // Source_Capabilities; both record into TstrSnk and differ only in the
                            // expected dual-role data value, 1 for Sink_with_DRPS and 0 for
                            // Source.
                            if (objMsg.msgType != MsgType.Source_Capabilities)
                            {
                                this.TstrSnk.AddMessageInd(objMsg.ActualGlobalIndex);
                                this.TstrSnk.AddErrorDescription(String.Format("Tester responded with {0} for {1} message when Tester power role is set to {2}", objMsg.msgType.DeclaredName(), MsgType.Get_Sink_Cap.DeclaredName(), tstrPwrRole.DeclaredName()));
                            }
                            else
                            {
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.DUAL_ROLE_PWR, 0, objMsg, 1, "", "");
                                int dualRoleData = 0;
                                if (tstrPwrRole == TesterPowerRole.Sink_with_DRPS)
                                    dualRoleData = 1;
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.DUAL_ROLE_DTA, dualRoleData, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.UNCONSTRAINED_CAP, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.USB_COMS_CAP, 1, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.Peak_Current_StSrc, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.Peak_Current_EqlSpt, 0, objMsg, 1, "", "");

                                // The unchunked capability is checked only when the PD mode that
                                // contains the reply's global index runs at PD 3.0.
                                PD_Spec_Revision mapPDModeElmRev = ModuleExtension.GetSpecRevForIndexPDM(m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList(), objMsg.ActualGlobalIndex) ;
                                if (mapPDModeElmRev == PD_Spec_Revision.PD_3_0)
                                {
                                    m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.UnChunkCap, 0, objMsg, 1, "", "");
                                }

                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.Peak_Current_ValSpt, 0, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.Max_OP_Current, 5, objMsg, 1, "", "");
                                m_ObjValHelper.CheckPDOElement(TstrSnk, PDOEnum.Voltage, 0.1, objMsg, 1, "", "");

                            }
                        }
                        else
                        {
                            // Reached for NA or any other role value not handled above.
                            if (objMsg != null)
                                this.TstrSnk.AddMessageInd(objMsg.ActualGlobalIndex);
                            else
                                this.TstrSnk.AddMessageInd(0);
                            this.TstrSnk.AddErrorDescription("Tester power role is not set");
                        }
                    }
                    else
                    {
                        // With no reply element, the missing response is reported in the same way
                        // unless IsDUTInit clears it.
                        bool UpdErr = true;                        
                        UpdErr = IsDUTInit(Get_SNK_CapAMS_DUT, amsLst, UpdErr);
                        if (UpdErr == true)
                        {
                            TstrSnk.AddMessageInd(Get_SNK_CapAMS_DUT.GlobalStIndex);
                            TstrSnk.AddErrorDescription("Tester failed to respond for Get Sink Cap");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns false when the sequence never happened (status NONE) or when an exception is
        /// logged; otherwise returns the result of ValidateAMSSeqBeforeDetach, which receives false
        /// as its starting value.
        /// </summary>
        private bool GetSnkCapAMSStatus(AMS_validation.AtomicMessageSequence Get_SNK_CapAMS_DUT)
        {
            bool snkCapStatus = false;
            try
            {
                List<PDMessage> totalmsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                if (Get_SNK_CapAMS_DUT.AMSCompletionStatus == AMS_validation.AMSStatus.NONE)
                {
                    //If the specified AMS didnt happen.i.e Give_Sink_Cap AMS didnt happen
                    snkCapStatus = false;
                }
                else if (Get_SNK_CapAMS_DUT != null && Get_SNK_CapAMS_DUT.AMSCompletionStatus != AMS_validation.AMSStatus.NONE)
                {
                    snkCapStatus = m_ObjValHelper.ValidateAMSSeqBeforeDetach(Get_SNK_CapAMS_DUT, snkCapStatus, totalmsgList);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return snkCapStatus;
        }

        /// <summary>
        /// Decides whether a missing tester reply is still reported: it returns false when the next
        /// sequence that isn't Other_Messages starts within the PD 3 sender response limit after
        /// the Get_Sink_Cap ends, and otherwise returns UpdErr unchanged, including after a logged
        /// exception.
        /// </summary>
        private bool IsDUTInit(AMS_validation.AtomicMessageSequence Get_SNK_CapAMS_DUT, List<AMS_validation.AtomicMessageSequence> amsLst, bool UpdErr)
        {
            //Tester failed to repond for Get Sink Cap

            try
            {
                // Find returns the first sequence in list order with a higher AmsIndex, taken as
                // the one that follows this Get_Sink_Cap; null leaves UpdErr as passed.
                AMS_validation.AtomicMessageSequence objNextAMS = amsLst.Find(x => x.AmsIndex > Get_SNK_CapAMS_DUT.AmsIndex);

                if (objNextAMS != null)
                {
                    if (objNextAMS.m_AMSName != AMS_validation.AMSName.Other_Messages)
                    {
                        PDMessage objNxtAMSMsg = null;
                        // Both messages are read by their obtained index directly from the full
                        // message list of port A.
                        int nxtMsgInd = objNextAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        objNxtAMSMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[nxtMsgInd];

                        int getSinkMsgInd = Get_SNK_CapAMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage getSnkCapMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[getSinkMsgInd];

                        // For example, a Get_Sink_Cap that ends at 2.000 s and a next sequence
                        // that starts at 2.010 s give tDiff 0.010 s; the error is cleared only if
                        // the gap is positive and within tSenderResponse_Max_Sec_PD3.
                        double tDiff = objNxtAMSMsg.dStartTime - getSnkCapMsg.dStopTime;

                        if (tDiff > 0 && tDiff <= PDSpecLimits.tSenderResponse_Max_Sec_PD3)
                        {
                            UpdErr = false;
                        }
                    }
                    
                 
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return UpdErr;
        }

        /// <summary>
        /// This function will do the BeforePowerContract and Non interruptible AMS check.
        /// </summary>
        private void Step1Validation(USBPDDeviceType? devType, List<AMS_validation.AtomicMessageSequence> amsList, int i, AMS_validation.AtomicMessageSequence Get_SNK_CapAMS_DUT, int stAMSIndex,PDModeDetails det)
        {
            // BeforePDCandInterruptibleCheck writes its findings for PD mode i into BefBU and
            // InNonInterruptible.
            try
            {
                //Check for before power contract and Non-interrupt AMS
                m_ObjValHelper.BeforePDCandInterruptibleCheck(amsList, i, Get_SNK_CapAMS_DUT, this.BefBU, this.InNonInterruptible, stAMSIndex, det);


                //PD port type validation
                if (devType == USBPDDeviceType.Consumer_Only)
                {
                    // Under this check a Get_Sink_Cap from a consumer-only port counts as a
                    // failure; each such request's packet index is recorded.
                    this.PDPortTypeValidation.AddMessageInd(Get_SNK_CapAMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);

                }
            
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Turns the indices collected by Validate into results; the DUT-side elements decide
        /// Assertion_1 and the tester-side elements decide ValidationResult.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Assertion_1 fails if any of BefBU, InNonInterruptible or PDPortTypeValidation
                // holds at least one message index.
                PD_Error_Element ValErr = ErrLst1.Find(x => x.MsgInd.Count > 0);

                if (ValErr == null)
                {
                    this.Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                else
                {
                    this.Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }


                // Each mapping carries the element's packet indices and error descriptions into
                // the given result.
                MapPDPacketandErrorDescToTestResult(this.Assertion_1, this.BefBU);
                MapPDPacketandErrorDescToTestResult(this.Assertion_1, this.InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(this.Assertion_1, this.PDPortTypeValidation);

                // Tester-side findings only set ValidationResult to Warning and leave Assertion_1
                // unchanged.
                if (this.TstrSrcDRP.MsgInd.Count > 0 || this.TstrSnk.MsgInd.Count > 0)
                {
                    this.ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                }

                MapPDPacketandErrorDescToTestResult(this.ValidationResult, this.TstrSrcDRP);
                MapPDPacketandErrorDescToTestResult(this.ValidationResult, this.TstrSnk);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Registers ErrLst1 with ObjErrResults_EleLst and adds Assertion_1 as a child test of
        /// ValidationResult.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrLst1);
                ValidationResult.AddTest(Assertion_1);
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
