/*
 * Validates every EPR Source Capabilities message sent by the device under test in the port A
 * capture against the loaded VIF data, and records failures per numbered assertion. Validate reads
 * the VIF fields once and gates on them. It then walks the message list, remembering the latest
 * Discover Identity ACK, and runs the assertion helpers on each device-sent EPR source
 * capabilities message that closes its AMS element. Each helper appends message indices and
 * descriptions to its own error element. UpdateCommonTestDesc later turns those into pass/fail
 * results, and AddTesttoMain attaches them to ValidationResult. InitTestRes must run before all of
 * this, because every other method dereferences the fields it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;
using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2.common_check.CommonCheckPD3_0
{
    /// <summary>
    /// The class shares state between calls: the numbered result and error fields are filled by
    /// InitTestRes, grown by Validate and its helpers, and read by UpdateCommonTestDesc and
    /// AddTesttoMain, so one instance serves one validation pass.
    /// </summary>
    internal class Common_Check_PD3_3_Check_EPR_Source_Capabilities_Message : CommonCheck
    {
        #region Common_Check_PD3_3_USB_PDTester_EPR_Source_Capabilities_Message
        #region Common Check Elements

        /// <summary>
        /// Created in InitTestRes with the EPR_Mode check type, and receives the whole error
        /// element list in AddTesttoMain.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst
        {
            get;
            set;
        }
        /// <summary>
        /// The overall result for this check; warnings for missing AMS data, missing VIF fields and
        /// caught exceptions are written here rather than to the numbered assertions.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// One result per numbered assertion; each is paired with the error element of the same
        /// number, and UpdateResult decides its pass/fail from that element.
        /// </summary>
        PDTestResult assert_1_TestResult = null;
        PDTestResult assert_2_TestResult = null;
        PDTestResult assert_3_TestResult = null;
        PDTestResult assert_4_TestResult = null;
        PDTestResult assert_5_TestResult = null;
        PDTestResult assert_6_TestResult = null;
        PDTestResult assert_7_TestResult = null;
        PDTestResult assert_8_TestResult = null;
        PDTestResult assert_9_TestResult = null;
        PDTestResult assert_10_TestResult = null;
        

        /// <summary>
        /// Error elements that collect failing message indices and descriptions; there is no
        /// element numbered 7, so assertion 7 has nothing feeding it.
        /// </summary>
        PD_Error_Element Err_1 = null;
        PD_Error_Element Err_2 = null;
        PD_Error_Element Err_3 = null;
        PD_Error_Element Err_4 = null;
        PD_Error_Element Err_5 = null;
        PD_Error_Element Err_6 = null;
        PD_Error_Element Err_8 = null;
        PD_Error_Element Err_9 = null;
        PD_Error_Element Err_10 = null;

        /// <summary>
        /// Holds the nine error elements in numeric order so AddTesttoMain can hand them over in
        /// one call.
        /// </summary>
        List<PD_Error_Element> ErrLst = null;
        
        #endregion
        /// <summary>
        /// Only the error list is made here; every result and error element stays null until
        /// InitTestRes runs.
        /// </summary>
        public Common_Check_PD3_3_Check_EPR_Source_Capabilities_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
            // Created once per instance, so each InitTestRes call appends another nine elements to
            // the same list.
            ErrLst = new List<PD_Error_Element>();
        }
        /// <summary>
        /// Builds the numbered assertion results, tags each with its assertion ID, creates the
        /// matching error elements with their description IDs, and registers those elements in
        /// ErrLst.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // Errors from this check are grouped under the EPR_Mode type, while the overall
                // result is named after EPR_Source_Capabilities.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.EPR_Mode);
                ValidationResult = new PDTestResult(CommonValTypeEn.EPR_Source_Capabilities.DeclaredName(), "");

                // The assertion 1 title embeds the declared name of the EPR_Supported_as_Src VIF
                // field.
                assert_1_TestResult = new PDTestResult(string.Format("VIF field {0} check",
                    USB_PD_Module_C2_Enums.EPR_Supported_as_Src.DeclaredName()), "");
                assert_1_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#1";

                assert_2_TestResult = new PDTestResult("First Fixed PDO consistency check", "");
                assert_2_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#2";

                assert_3_TestResult = new PDTestResult("Fixed PDO check", "");
                assert_3_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#3";

                assert_4_TestResult = new PDTestResult("Programmable Power Supply APDO check", "");
                assert_4_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#4";

                assert_5_TestResult = new PDTestResult("EPR PDOs power rules check", "");
                assert_5_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#5";

                assert_6_TestResult = new PDTestResult("EPR PDOs consistency check", "");
                assert_6_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#6";

                // Number 7 is skipped here; assert_7_TestResult keeps its null initial value.
                assert_8_TestResult = new PDTestResult("Extended field check", "");
                assert_8_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#8";

                assert_9_TestResult = new PDTestResult("Data size extended header check", "");
                assert_9_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#9";

                assert_10_TestResult = new PDTestResult("SPR PDO check", "");
                assert_10_TestResult.TestAssertionDesc = "COMMON.CHECK.PD3.3#10";

                // Each error element gets a label and a description ID; elements 8, 9 and 10 share
                // the same description ID.
                Err_1 = new PD_Error_Element("EPR_Support_as_Src");
                Err_1.UpdateDescriptionID(CommonCheck_PD_Error.EPR_Mode_Operational_Mode_Not_set);

                Err_2 = new PD_Error_Element("First Fixed PDO");
                Err_2.UpdateDescriptionID(CommonCheck_PD_Error.Missmatch_in_Source_PD_Capabilities);

                Err_3 = new PD_Error_Element("Fixed PDO");
                Err_3.UpdateDescriptionID(CommonCheck_PD_Error.Missmatch_in_Source_PD_Capabilities);

                Err_4 = new PD_Error_Element("APDO");
                Err_4.UpdateDescriptionID(CommonCheck_PD_Error.EPR_APDO_Power_Profile);

                Err_5 = new PD_Error_Element("EPR power rules");
                Err_5.UpdateDescriptionID(CommonCheck_PD_Error.EPR_Power_Rule_Violated);

                Err_6 = new PD_Error_Element("EPR PDOs consistency");
                Err_6.UpdateDescriptionID(CommonCheck_PD_Error.EPR_PDO_To_PDO_Inconsistency);

                Err_8 = new PD_Error_Element("Extended field");
                Err_8.UpdateDescriptionID(CommonCheck_PD_Error.PD_Mode_Incompatible_With_Data_Size);

                Err_9 = new PD_Error_Element("Data size extended header");
                Err_9.UpdateDescriptionID(CommonCheck_PD_Error.PD_Mode_Incompatible_With_Data_Size);

                Err_10 = new PD_Error_Element("SPR PDO");
                Err_10.UpdateDescriptionID(CommonCheck_PD_Error.PD_Mode_Incompatible_With_Data_Size);

                // The order of these adds is the order the elements reach ObjErrResults_EleLst.
                ErrLst.Add(Err_1);
                ErrLst.Add(Err_2);
                ErrLst.Add(Err_3);
                ErrLst.Add(Err_4);
                ErrLst.Add(Err_5);
                ErrLst.Add(Err_6);
                ErrLst.Add(Err_8);
                ErrLst.Add(Err_9);
                ErrLst.Add(Err_10);
            }
            catch (Exception ex)
            {
                // If ValidationResult itself was not yet created when the exception was thrown,
                // this line throws as well.
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// The optional parameters are accepted for the override but not read here.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false,int StInd=0, int SpInd=0)
        {
            try
            {
                // A matching ignore entry with SkipAll set suppresses the whole check, leaving
                // every error element empty so all assertions later pass.
                ComValIgnMod ignoreMod = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == this.ComValType && x.SkipAll);
                if (ignoreMod == null)
                {
                    // Without at least one device-sent EPR source capabilities message in the
                    // capture, nothing else runs and the assertions stay empty.
                    bool IsSRCapAvailable = Is_EPRSrcCapFound();
                    if (IsSRCapAvailable == true)
                    {  
                        // All VIF values are read once here and passed down, so the helpers
                        // compare every message against the same snapshot.
                        ConnectorType? ConType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Type);
                        Type_C_State_Machine? eleStateMachine = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DUT_Current_Type_C_State_Machine);
                        Dictionary<int, VIFComplexType> vIFSrcPdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();
                        VIFElementClass numSrcPDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Size_of_Src_Cap_Msg);
                        Status? usbSusCleared = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Suspend_May_Be_Cleared);
                        Status? unconsPow = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Unconstrained_Power);
                        Status? usbCommCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Communication_Capable);
                        Status? unchunkedExtSup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Unchunked_Ext_Msg_Supported);
                        VIFElementClass pdp_Source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Source_PD_Power_Supply);
                        Status? eprModeStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_as_Src);
                        Status? drDFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DR_SWAP_DFP);
                        Status? drUFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DR_SWAP_UFP);
                        Status? captiveCab = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Captive);
                        Status? hasInvariantPdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Has_Invariant_PDOs);
                        // The returned flag decides whether assertions 6 and 9 run and is passed
                        // into the first-PDO and per-PDO consistency checks.
                        bool isHasInvariant = ModuleHelper.TryGetVIFElementStatus_New(hasInvariantPdos, ValidationResult, USB_PD_Module_C2_Enums.Has_Invariant_PDOs, true);

                        // Returns false for e-marker or captive cable plug DUTs, for an unloaded
                        // VIF, or when any required field is null; the message loop only runs when
                        // it returns true.
                        bool vifReqSatus = CheckVIFRequirements(ConType, eleStateMachine, numSrcPDOs, usbSusCleared, unconsPow, usbCommCap, unchunkedExtSup, pdp_Source, eprModeStatus, captiveCab);

                        if (vifReqSatus)
                        {
                            // Runs once per validation, not per message, since it only looks at
                            // the VIF value.
                            Assert_1_Validation(eprModeStatus);

                            Dictionary<int, PDModeDetails> dictPdModes = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex;

                            // The loop below also indexes TotalmsgList directly, so this list and
                            // the indexed one are the same capture.
                            List<PDMessage> objPDmsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                            PDMessage msgVDM_SOP1_DUT = null;
                            bool bIsFirstSourceCap_DUT = true;
                            // A plain index loop; i advances at the bottom for every message
                            // regardless of category.
                            int i = 0;
                            while (i < objPDmsg.Count)
                            {
                                PDMessage curPdMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                                if (curPdMsg.m_MsgCategory == MsgCatagory.DataMessage)
                                {
                                    // Any data-message Discover Identity ACK replaces the stored
                                    // one, so each capabilities message is checked against the
                                    // latest ACK that came before it, or null if none did.
                                    if ((curPdMsg.msgType == MsgType.VendorDefinedMessage) && (curPdMsg.vdmCmd == VDM_CMD.Discover_Identity) && (curPdMsg.vdmCmdType == VDM_CMD_Type.ACK))
                                    {
                                        msgVDM_SOP1_DUT = curPdMsg;
                                    }
                                    else if ((curPdMsg.msgType == MsgType.EPR_Source_Cap_Msg) && (!curPdMsg.IsTesterMsg))
                                    {
                                        // Counted before the AMS lookup, so messages that end in a
                                        // warning are included in the total logged by the finally
                                        // block.
                                        TotalPacketsValidated++;
                                        //Get AMS Info
                                        AtomicMessageSequence ams = m_ObjConfigHelper.StrmServ.GetAMSList_PortA.GetAMSForMsg(curPdMsg.ActualGlobalIndex);
                                        if (ams != null)
                                        {
                                            int obtAMSInd = 0;
                                            // The helper fills obtAMSInd through the out
                                            // parameter; -1 means this message type has no element
                                            // in the expected AMS.
                                            ams.ExpAMS.GetObtIndex(curPdMsg.msgType, out obtAMSInd);
                                            if (obtAMSInd != -1)
                                            {
                                                AMSElement ele = ams.ExpAMS.AmsElement[obtAMSInd];
                                                // The element records which captured message
                                                // satisfied it; ConsiderTheLastChunkMessage may swap
                                                // that for the last chunk described by the element.
                                                PDMessage msgChkDUT = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ele.ObtainedPDMsgIndex];
                                                m_ObjValHelper.ConsiderTheLastChunkMessage(ams.ExpAMS.AmsElement[obtAMSInd].ChunkDetails, ref msgChkDUT);
                                                // Only the message that the AMS element resolves to
                                                // is validated, so in a chunked transfer the earlier
                                                // chunks are passed over and the assertions run once
                                                // per complete message.
                                                if (curPdMsg.ActualGlobalIndex == msgChkDUT.ActualGlobalIndex)
                                                {
                                                    // An empty PDO list skips all assertions and records
                                                    // one assertion 2 error with the count.
                                                    if (curPdMsg.PdoList.Count > 0)
                                                    {
                                                        Assert_2_Validation(vIFSrcPdos, numSrcPDOs, usbSusCleared, unconsPow, usbCommCap, unchunkedExtSup, eprModeStatus, drDFP, drUFP, captiveCab, msgVDM_SOP1_DUT, bIsFirstSourceCap_DUT, curPdMsg, isHasInvariant);
                                                        Assert_3_4_Validation(curPdMsg);
                                                        Assert_5_Validation(curPdMsg, msgVDM_SOP1_DUT, captiveCab);
                                                        // Power profile list without dummy PDOs; it is used
                                                        // only by assertion 6.
                                                        List<PsTestSelection> dutPowerProfile = ModuleHelper.GetAllPowerProfileWithoutDummyPDO(curPdMsg);
                                                        // Assertion 6 compares EPR PDOs against the VIF
                                                        // source PDO list, so it only runs when the
                                                        // invariant flag is true.
                                                        if (isHasInvariant)
                                                        {
                                                            Assert_6_Validation(vIFSrcPdos, dutPowerProfile, curPdMsg, msgVDM_SOP1_DUT);
                                                        }

                                                        // A fresh source capability check object is built
                                                        // for every message, so its ValidationResult
                                                        // reflects only this message.
                                                        Common_Check_PD_7_Source_Capability_Message common_Check_Capability = new Common_Check_PD_7_Source_Capability_Message(m_ObjConfigHelper, m_ObjValHelper);
                                                        // Compares against the raw VIF status rather than
                                                        // isHasInvariant, so this branch and assertion 6 can
                                                        // both run or both be skipped depending on what the
                                                        // VIF holds.
                                                        if (hasInvariantPdos == Status.Unsupported)
                                                        {
                                                            common_Check_Capability.ValidateEachPDOConsistency(captiveCab, vIFSrcPdos, curPdMsg, msgVDM_SOP1_DUT, ams, isHasInvariant);
                                                            if (common_Check_Capability.ValidationResult != null)
                                                            {
                                                                if (common_Check_Capability.ValidationResult.TestResult == TestResult.Fail)
                                                                {
                                                                    // A failure of the delegated per-PDO consistency
                                                                    // check is recorded under assertion 10 together with
                                                                    // its description.
                                                                    Err_10.AddMessageInd(curPdMsg.ActualGlobalIndex);
                                                                    Err_10.AddErrorDescription(common_Check_Capability.ValidationResult.TestDesc ?? "");
                                                                }
                                                            }
                                                        }

                                                        //Validation for PD3.3#8
                                                        m_ObjValHelper.CheckPDOElement(Err_8, PDOEnum.Extended, 1,
                                                            curPdMsg, 0);
                                                        //Validation for PD3.3#9
                                                        Assert_9_validation(curPdMsg, isHasInvariant, vIFSrcPdos);

                                                        //Validation for PD3.3#10
                                                        Assert_10_validation(curPdMsg);
                                                    }
                                                    else
                                                    {
                                                        // The empty-list case is reported under assertion 2
                                                        // with the PDO count, which is zero here.
                                                        Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                                                        Err_2.AddErrorDescription(string.Format("Mismatch in {0} PDO list {1}", MsgType.EPR_Source_Cap_Msg.DeclaredName(), curPdMsg.PdoList.Count));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The message belongs to an AMS whose expected
                                                // sequence lacks an EPR source capabilities element;
                                                // it is reported as a warning and not validated.
                                                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                                                ValidationResult.UpdateTestDesc(
                                                   String.Format("{0}: EPR source cap element is missing for #{1}", this.TestCase.DeclaredName(), curPdMsg.ActualGlobalIndex),
                                                   -1, false);
                                            }
                                        }
                                        else
                                        {
                                            // No AMS could be found for the message's global
                                            // index, so it is reported as a warning and not
                                            // validated.
                                            ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                                            ValidationResult.UpdateTestDesc(
                                               String.Format("{0}: AMS is missing for #{1}", this.TestCase.DeclaredName(), curPdMsg.ActualGlobalIndex),
                                               -1, false);
                                        }
                                    }
                                }
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole message loop, so later messages are not validated;
                // it is logged and the overall result becomes a warning.
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Logged even after an exception, showing how many device messages were reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, String.Format("Validated: {0} packets", TotalPacketsValidated), DebLogIdentifier.Default);
            }
        }
        #region Validation
        /// <summary>
        /// Checks the first Fixed PDO (PdoList entry 1) against the VIF values and the header's
        /// Spec Revision. Most mismatches go to Err_2 and some go to Err_3. A list with fewer than
        /// two entries is reported once and nothing else is checked.
        /// </summary>
        private void Assert_2_Validation(Dictionary<int, VIFComplexType> vIFSrcPdos, VIFElementClass numSrcPDOs,
            Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup,
            Status? eprModeStatus, Status? dR_DFP, Status? dR_UFP, Status? captiveCab, PDMessage msgVDM_SOP1_DUT, bool bIsFirstSourceCap_DUT,
            PDMessage curPdMsg, bool isHasInvariant)
        {
            PDOElement pdoTypeSrcFP = new PDOElement();
            PDOElement fixSupply = new PDOElement();
            PDOElement usbSuspendSupported = new PDOElement();
            PDOElement unconsPwr = new PDOElement();
            PDOElement usbCommCap1 = new PDOElement();
            PDOElement drSwp = new PDOElement();
            PDOElement unchExtMsg = new PDOElement();
            PDOElement peakCur2 = new PDOElement();
            PDOElement eprCapable = new PDOElement();
            PDOElement maxPDP = new PDOElement();
            PDOElement maxCurrentEle = new PDOElement();
            PDOElement maxVoltage = new PDOElement();

            double peakCurrent = 0;

            // Entry 0 of PdoList carries the Extended and Data_Size fields used by assertions 8
            // and 9, so the first PDO sits at entry 1.
            int curPdoInd = 1;
            // Two entries are needed because entry 1 is read; Validate's Count > 0 guard alone
            // would allow an index error here.
            if (curPdMsg.PdoList.Count >= 2)
            {
                pdoTypeSrcFP = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.TypeSupplyPDO);
                fixSupply = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.Fixed_Supply);
                usbSuspendSupported = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.USB_Suspend_Supported);
                unconsPwr = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.UnConstrained_Power);
                usbCommCap1 = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.USB_Communications_capable);
                unchExtMsg = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.UnChunked_Extended_Messages_Supported);
                drSwp = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.Dual_Role_data);
                peakCur2 = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.Reserved_EPR_Mode_Capable);
                eprCapable = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.EPR_Mode_Capable);
                maxPDP = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.Peak_current);
                maxCurrentEle = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.Maximum_Current);
                maxVoltage = curPdMsg.PdoList[curPdoInd].GetPDOElement(PDOEnum.Voltage);

                // peakCurrent is the decoded value of the element the code reads with
                // PDOEnum.Peak_current, which is stored in maxPDP; it is compared with the VIF
                // peak current further down.
                peakCurrent = maxPDP.DecValue;

                //Validation for PD3.3#2
                if ((pdoTypeSrcFP.PdoType != PDOEnum.TypeSupplyPDO) || (pdoTypeSrcFP.ParamValue != 0))
                {
                    // A wrong element type also counts as a failure, so a PDO that cannot be
                    // parsed as a supply type is reported.
                    Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    Err_2.AddErrorDescription(string.Format("{0} field is not proper", PDOEnum.TypeSupplyPDO.DeclaredName()));
                }

                // The Fixed_Supply bit is checked only for the three port types listed; for every
                // other port type this switch does nothing.
                int expFixedSupply = 0;
                USBPDDeviceType pdPortType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Port_Type);
                switch (pdPortType)
                {
                    case USBPDDeviceType.DUT_MICRO:
                    case USBPDDeviceType.EMARKER_WITH_CABLE_PLUG_SOP1:
                    case USBPDDeviceType.EMARKER_WITH_VPD_SOP1:
                        Status? dualRoleInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Dual_Role_Power);
                        Status? dualRoleSwapInfo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Src);
                        Status? dualRoleSwapInfo1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk);
                        Status? data_RoleSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Data_Role);

                        // Any of the four VIF power- or data-role values being null produces a
                        // warning and skips the Fixed_Supply check; when they are present their
                        // values are not read, and the bit is simply expected to be 1.
                        if (dualRoleInfo == null || dualRoleSwapInfo == null || dualRoleSwapInfo1 == null || data_RoleSwap == null)
                        {
                            ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                            ValidationResult.UpdateTestDesc("VIF values for PR_Swap fields is missing", -1, false);
                        }
                        else
                        {
                            expFixedSupply = 1;
                            if (fixSupply.PdoType != PDOEnum.Fixed_Supply || fixSupply.ParamValue != expFixedSupply)
                            {
                                Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                                Err_2.AddErrorDescription(string.Format("Mismatch in {0} Exp:{1} and obtained:{2}",
                                    PDOEnum.Fixed_Supply.DeclaredName(), expFixedSupply, fixSupply.ParamValue));
                            }
                        }
                        break;
                }

                //Validation for PD3.3#3
                if (usbSuspendSupported.ParamValue == 0)
                {
                    // A suspend bit of 0 is reported only when the VIF says
                    // USB_Suspend_May_Be_Cleared is Unsupported or the element is of the wrong
                    // type; a bit of 1 is never reported here.
                    if ((usbSusCleared == Status.Unsupported) || (usbSuspendSupported.PdoType != PDOEnum.USB_Suspend_Supported))
                    {
                        Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        Err_3.AddErrorDescription(string.Format("{0} shall be set to 1b if VIF field USB_Suspend_May_Be_Cleared = NO ", PDOEnum.USB_Suspend_Supported.DeclaredName()));
                    }
                }

                // The Unconstrained Power bit must match the VIF: Supported needs 1 and
                // Unsupported needs 0. Any other VIF value only enforces the element type.
                if (((unconsPow == Status.Supported) && (unconsPwr.ParamValue == 0)) ||
                    ((unconsPow == Status.Unsupported) && (unconsPwr.ParamValue == 1)) ||
                    (unconsPwr.PdoType != PDOEnum.UnConstrained_Power))
                {
                    Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    Err_2.AddErrorDescription("Mismatch in Unconstrained Power Field");
                }

                // Same mapping as above for USB Communications Capable: Supported needs 1 and
                // Unsupported needs 0.
                if (((usbCommCap == Status.Unsupported) && (usbCommCap1.ParamValue == 1)) ||
                    (usbCommCap1.PdoType != PDOEnum.USB_Communications_capable) ||
                    ((usbCommCap == Status.Supported) && (usbCommCap1.ParamValue == 0)))
                {
                    Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    Err_2.AddErrorDescription("Mismatch in USB_Communications_Capable");
                }

                // A wrongly typed Dual-Role Data element goes to Err_3, while a wrong value goes
                // to Err_2.
                if (drSwp.PdoType != PDOEnum.Dual_Role_data)
                {
                    Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    Err_3.AddErrorDescription("Mismatch in Data_Role_Swap");
                }
                else
                {
                    // Both VIF data-role swap values must be present to judge the bit; if either
                    // is null, a warning is recorded instead of an error.
                    if (dR_DFP == null || dR_UFP == null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                        ValidationResult.UpdateTestDesc("VIF value for DR_Swap fields are not updated properly", -1, false);
                    }
                    else
                    {
                        // The bit must be 1 if either swap direction is Supported; when both are
                        // unsupported, the bit is not checked.
                        if ((dR_DFP == Status.Supported) || (dR_UFP == Status.Supported))
                        {
                            if (drSwp.ParamValue != 1)
                            {
                                Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                                Err_2.AddErrorDescription("Mismatch in Data_Role_Swap");
                            }
                        }
                    }
                }

                //Validation for PD3.3#5
                int dtsQueryStrIndex = 1;
                // The expected Unchunked Extended Messages bit is 1 by default and 0 only when the
                // VIF field is Unsupported; CheckVIFRequirements has already ruled out null.
                if (unchunkedExtSup == Status.Unsupported)
                    dtsQueryStrIndex = 0;

                // The Spec Revision decoded from the message header decides which bit rules apply
                // below.
                PDOElement unchnkMsgMode = UsbPDHelper.GetHeaderDetails(curPdMsg.Header, curPdMsg.sopType, curPdMsg.msgType).GetPDOElement(PDOEnum.Spec_Revision);
                string tempErrDesc = "";
                // Only a decoded revision value of 2 checks the Unchunked bit; UpdateError records
                // the mismatch under Err_2.
                if ((int)unchnkMsgMode.DecValue == 2)
                {
                    if ((unchExtMsg.ParamValue != dtsQueryStrIndex) || (unchExtMsg.PdoType != PDOEnum.UnChunked_Extended_Messages_Supported))
                    {
                        tempErrDesc = "Mismatch in Unchunked Extended Messages Supported";
                        UpdateError(curPdMsg, tempErrDesc);
                    }
                }

                // Both branches require the reserved field to be 0. Only the revision 2 branch
                // also compares the EPR Mode Capable bit with the VIF value.
                if ((int)unchnkMsgMode.DecValue == 2)
                {
                    if (peakCur2.ParamValue != 0 || peakCur2.PdoType != PDOEnum.Reserved_EPR_Mode_Capable)
                    {
                        Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        Err_2.AddErrorDescription("Reserved bits are not set to 0");
                    }

                    // The bit is compared with the numeric value of the VIF Status enum; a null
                    // VIF status always fails.
                    if (!(eprModeStatus.HasValue && eprCapable.ParamValue == (uint)eprModeStatus.Value) || eprCapable.PdoType != PDOEnum.EPR_Mode_Capable)
                    {
                        tempErrDesc = "[Bit:23] Mismatch in EPR Mode Capable and VIF field EPR_Supported_as_Src value in PD3 mode";
                        UpdateError(curPdMsg, tempErrDesc);
                    }
                }
                else
                {
                    if (peakCur2.ParamValue != 0 || peakCur2.PdoType != PDOEnum.Reserved_EPR_Mode_Capable)
                    {
                        Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        Err_2.AddErrorDescription("Reserved bits are not set to 0");
                    }
                }

                // is3ACapOnly is passed to CheckMaxCurrent; that method returns it unchanged, and
                // the return value is not used here.
                bool is3ACapOnly = false;
                // The VIF source PDO with key 1 is taken as the counterpart of the first PDO; a
                // missing key leaves maxCurr null.
                vIFSrcPdos.TryGetValue(1, out VIFComplexType maxCurr);

                if (maxCurr != null)
                {
                    // PeakCurrentCapability is cast to int and compared with the decoded packet
                    // value below.
                    PeakCurrentCapability? maxCurrEle = maxCurr.GetVifElement(USB_PD_Module_C2_Enums.Peak_Current);
                    VIFElementClass maxOutVoltPerCur = maxCurr.GetVifElement(USB_PD_Module_C2_Enums.Max_Output_Current);

                    // A missing VIF peak current or a wrongly typed packet element both produce
                    // the same "missing" error.
                    if (maxCurrEle.HasValue && maxPDP.PdoType == PDOEnum.Peak_current)
                    {
                        if ((int)maxCurrEle.Value != peakCurrent)
                        {
                            Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            Err_2.AddErrorDescription("Mismatch in peak current");
                        }
                    }
                    else
                    {
                        Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        Err_2.AddErrorDescription("VIF value for Source PDO 1 Peak current is missing");
                    }

                    // The Maximum Current comparison needs both the VIF value and a correctly
                    // typed packet element; otherwise a missing-value error is recorded.
                    if (maxOutVoltPerCur != null && maxCurrentEle.PdoType == PDOEnum.Maximum_Current)
                    {
                        CheckMaxCurrent(maxCurrentEle, curPdMsg, msgVDM_SOP1_DUT, is3ACapOnly, maxOutVoltPerCur, Err_2, captiveCab, isHasInvariant);
                    }
                    else
                    {
                        Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        Err_2.AddErrorDescription(string.Format("VIF value for Source PDO 1 {0} is missing", PDOEnum.Maximum_Current.DeclaredName()));
                    }
                }
                else
                {
                    // With no VIF source PDO 1, neither peak nor maximum current is checked, but
                    // the voltage check below still runs.
                    Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    Err_2.AddErrorDescription("VIF value for Source PDO is missing");
                }

                // The decoded first-PDO voltage must equal exactly 5; any other value, including 0
                // from an absent element, is an error.
                double voltageInMilliVolt = maxVoltage.DecValue;
                if (voltageInMilliVolt != 5)
                {
                    Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    Err_2.AddErrorDescription("Voltage is not set to 5");
                }
            }
            else
            {
                // Reported when the list has fewer than two entries; none of the field checks
                // above run.
                Err_2.AddMessageInd(curPdMsg.ActualGlobalIndex);
                Err_2.AddErrorDescription(string.Format("{0} PDO list count: {1}", MsgType.EPR_Source_Cap_Msg.DeclaredName(), curPdMsg.PdoList.Count));
            }
        }

        /// <summary>
        /// Checks every PDO after the first (entries 2 onward) by its Type Supply description.
        /// Fixed PDOs must have all flag and reserved bits at 0 (Err_3). Programmable Power Supply
        /// APDOs must have their reserved bits at 0 (Err_4). Other supply types are not checked
        /// here.
        /// </summary>
        private void Assert_3_4_Validation(PDMessage curPdMsg)
        {
            PDOElement pdoTypeSrcFP = new PDOElement();
            PDOElement fixSupply = new PDOElement();
            PDOElement usbSuspendSupported = new PDOElement();
            PDOElement unconsPwr = new PDOElement();
            PDOElement usbCommCap1 = new PDOElement();
            PDOElement drSwp = new PDOElement();
            PDOElement unchExtMsg = new PDOElement();
            PDOElement peakCur2 = new PDOElement();
            PDOElement eprCapable = new PDOElement();

            // Entry 0 is not a PDO and entry 1 is the first Fixed PDO handled by assertion 2, so
            // the scan starts at 2; lists of two entries or fewer do nothing.
            int curPdoInd = 2;
            for (int j = curPdoInd; j < curPdMsg.PdoList.Count; j++)
            {
                pdoTypeSrcFP = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.TypeSupplyPDO);

                // Entries whose lookup does not return a Type Supply element are skipped entirely.
                if (pdoTypeSrcFP.PdoType == PDOEnum.TypeSupplyPDO)
                {
                    // The supply type is matched on the element's description string against the
                    // declared name of the enum value.
                    if (pdoTypeSrcFP.Desc == PowerSupplyType.Fixed_Supply_PDO.DeclaredName())
                    {
                        fixSupply = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Fixed_Supply);
                        usbSuspendSupported = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.USB_Suspend_Supported);
                        unconsPwr = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.UnConstrained_Power);
                        usbCommCap1 = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.USB_Communications_capable);
                        unchExtMsg = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.UnChunked_Extended_Messages_Supported);
                        drSwp = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Dual_Role_data);
                        eprCapable = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.EPR_Mode_Capable);
                        peakCur2 = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Reserved_EPR_Mode_Capable);

                        // Each non-zero bit adds its own description and message index, so one PDO
                        // can add several entries to Err_3.
                        if (peakCur2.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}", 
                                PDOEnum.Reserved_EPR_Mode_Capable.DeclaredName(), peakCur2.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (eprCapable.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.EPR_Mode_Capable.DeclaredName(), eprCapable.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (unchExtMsg.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.UnChunked_Extended_Messages_Supported.DeclaredName(), unchExtMsg.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (drSwp.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.Dual_Role_data.DeclaredName(), drSwp.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (usbCommCap1.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.USB_Communications_capable.DeclaredName(), usbCommCap1.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (unconsPwr.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.UnConstrained_Power.DeclaredName(), unconsPwr.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (usbSuspendSupported.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.USB_Suspend_Supported.DeclaredName(), usbSuspendSupported.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }

                        if (fixSupply.ParamValue != 0)
                        {
                            Err_3.AddErrorDescription(string.Format("{0} value is {1}",
                                PDOEnum.Fixed_Supply.DeclaredName(), fixSupply.ParamValue));
                            Err_3.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }
                    }
                    else if (pdoTypeSrcFP.Desc == PowerSupplyType.Programmable_Power_Supply_APDO.DeclaredName())
                    {
                        // The APDO subtype comes from the decoded Supply field cast to the enum;
                        // only the Programmable_Power_Supply subtype is checked.
                        ProgrammablePowerSupplyType ppsSupplyType =
                            (ProgrammablePowerSupplyType)((int)curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Supply).DecValue);

                        if (ppsSupplyType == ProgrammablePowerSupplyType.Programmable_Power_Supply)
                        {
                            // The reserved bit positions are selected by the range strings passed
                            // to GetPDOElement: bit 7, bit 16 and bits 26:25.
                            var genericData1 = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Reserved_EPR_Mode_Capable, "[7]");
                            var genericData2 = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Reserved_EPR_Mode_Capable, "[16]");
                            var genericData3 = curPdMsg.PdoList[j].GetPDOElement(PDOEnum.Reserved_EPR_Mode_Capable, "[26:25]");

                            if (genericData1.ParamValue != 0)
                            {
                                Err_4.AddErrorDescription(string.Format("{0} value is {1}", 
                                    PDOEnum.Reserved_EPR_Mode_Capable.DeclaredName(), genericData1.ParamValue));
                                Err_4.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            }

                            if (genericData2.ParamValue != 0)
                            {
                                Err_4.AddErrorDescription(string.Format("{0} value is {1}", 
                                    PDOEnum.Reserved_EPR_Mode_Capable.DeclaredName(), genericData2.ParamValue));
                                Err_4.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            }

                            if (genericData3.ParamValue != 0)
                            {
                                Err_4.AddErrorDescription(string.Format("{0} value is {1}", 
                                    PDOEnum.Reserved_EPR_Mode_Capable.DeclaredName(), genericData3.ParamValue));
                                Err_4.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assert_1_Validation
        /// </summary>
        /// <param name="eprModeStatus"></param>
        private void Assert_1_Validation(Status? eprModeStatus)
        {
            // The only input is the VIF value; CheckVIFRequirements has already rejected null, so
            // .Value below is reached only with a status.
            try
            {
                if (eprModeStatus == Status.Supported)
                {

                }
                else
                {
                    // A non-Supported status adds a description naming the field and its status.
                    Err_1.AddErrorDescription(string.Format("{0} VIF field is {1}",
                        USB_PD_Module_C2_Enums.EPR_Supported_as_Src.DeclaredName(), eprModeStatus.Value.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Applies the SPR and EPR power rules to the whole message and then checks the EPR part
        /// (entries 8 onward). EPR fixed voltages must be in the allowed set, only Fixed or
        /// Programmable APDO types may appear, and there must be exactly one APDO. It also checks
        /// the unused SPR positions and the order of both the SPR and EPR profiles. Every failure
        /// goes to Err_5.
        /// </summary>
        private void Assert_5_Validation(PDMessage curPdMsg, PDMessage vdmPdMsg, Status? captiveCab)
        {
            bool checkPowerRule = false;
            bool is3ACapOnly = true;

            PDTestResult eprPowerRuleResult = new PDTestResult(TestValidationPriority.Pass);

            // For a non-captive cable the power rule check depends on the stored Discover Identity
            // ACK: it runs only when IsCableEmarked reports not 3 A only. Any other captive status
            // always enables the check.
            if (captiveCab == Status.Unsupported)
            {
                // IsCableEmarked does not use the flag passed in; it returns true unless an ACK
                // reports a value of 2 in its fifth entry.
                is3ACapOnly = IsCableEmarked(vdmPdMsg, checkPowerRule);
                if (is3ACapOnly)
                {
                    checkPowerRule = false;
                }
                else
                {
                    checkPowerRule = true;
                }
            }
            else
            {
                checkPowerRule = true;
            }

            // The helper fills eprPowerRuleResult; its description is always appended to Err_5,
            // even when empty, but a message index is added only on Fail.
            m_ObjValHelper.SPRandEPRPowerRules(eprPowerRuleResult, curPdMsg, checkPowerRule, ComplianceTestEnum.COMMON_CHECK_PD3_3, true);

            Err_5.AddErrorDescription(eprPowerRuleResult.TestDesc ?? "");
            if (eprPowerRuleResult.TestResult == TestResult.Fail)
                Err_5.AddMessageInd(curPdMsg.ActualGlobalIndex);

            //Assert 5
            Double[] OptionalVoltages = new Double[] { 28.0, 36.0, 48.0 };

            PDOElement vFix = new PDOElement();
            PDOElement pdoSupply = new PDOElement();
            int AVSCount = 0;

            // Entries 1 to 7 are the SPR positions, so the EPR PDOs start at entry 8; with eight
            // or fewer entries this loop does nothing, and the APDO count stays 0.
            int Index = 8;
            for (int i = Index; i < curPdMsg.PdoList.Count; i++)
            {
                vFix = curPdMsg.PdoList[i].GetPDOElement(PDOEnum.Voltage);
                pdoSupply = curPdMsg.PdoList[i].GetPDOElement(PDOEnum.TypeSupplyPDO);

                //Check 1st Expectation
                if (vFix.PdoType == PDOEnum.Voltage)
                {
                    // Only entries whose lookup returns a Voltage element are checked; a value
                    // such as 28 passes, while 40 is reported.
                    Double fValue = vFix.DecValue;

                    if (!OptionalVoltages.Contains(fValue))
                    {
                        Err_5.AddErrorDescription(
                            string.Format("UUT supporting optional voltages. Obtained volt : {0}V", fValue));
                        Err_5.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    }
                }

                //Check 2nd Expectation
                if (pdoSupply.PdoType == PDOEnum.TypeSupplyPDO)
                {
                    // Any EPR entry that is neither a Fixed PDO nor a Programmable APDO is
                    // reported, once per entry.
                    if (pdoSupply.Desc != PowerSupplyType.Fixed_Supply_PDO.DeclaredName() &&
                              pdoSupply.Desc != PowerSupplyType.Programmable_Power_Supply_APDO.DeclaredName())
                    {
                        Err_5.AddErrorDescription(
                            string.Format("UUT supporting other {0}", PDOEnum.TypeSupplyPDO.DeclaredName()));
                        Err_5.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    }

                    //Check 3rd Expectation
                    if (pdoSupply.Desc == PowerSupplyType.Programmable_Power_Supply_APDO.DeclaredName())
                    {
                        // APDOs among the EPR entries are counted; zero or two and more both fail
                        // the check below.
                        AVSCount++;
                    }
                }
            }

            // The count must be exactly 1; for example, a message with two EPR APDOs gets one
            // "Check EPR AVS PDO" error.
            if (AVSCount != 1)
            {
                Err_5.AddErrorDescription("Check EPR AVS PDO");
                Err_5.AddMessageInd(curPdMsg.ActualGlobalIndex);
            }

            // Real and dummy SPR profiles are fetched separately so the padding of unused SPR
            // positions can be counted.
            List<PsTestSelection> dutPowerProfile = ModuleHelper.GetSPRPowerProfile(curPdMsg);
            List<PsTestSelection> dutDummyPowerProfile = ModuleHelper.GetDummySPRPowerProfile(curPdMsg);

            // Validating unused SPR PDO - Start
            if (curPdMsg.PdoList.Count > 7)
            {
                // With seven SPR positions, every position not used by a real SPR PDO must hold a
                // dummy; for example, 4 real SPR PDOs need exactly 3 dummies.
                int fixedAndAPDOCount = 7;
                if (dutPowerProfile.Count < fixedAndAPDOCount)
                {
                    int expectedUnUsedSRPCount = fixedAndAPDOCount - dutPowerProfile.Count;
                    if (dutDummyPowerProfile.Count != expectedUnUsedSRPCount)
                    {
                        Err_5.AddErrorDescription
                            (string.Format("Unused SPR PDOs. Expected : {0}, Obtained : {1}",
                            expectedUnUsedSRPCount, dutDummyPowerProfile.Count));
                        Err_5.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    }
                }
            }
            // Validating unused SPR PDO - End

            //Source fixed PDP
            bool sprPowerRuleresult = ModuleHelper.IsPowerProfileInOrder(dutPowerProfile);

            // The EPR profile is checked for order independently of the SPR profile; either being
            // out of order gives one combined error.
            List<PsTestSelection> dutEPRPowerProfile = ModuleHelper.GetEPRPowerProfile(curPdMsg);
            //source EPR chunked Power profile
            bool eprPowerRuleresult = ModuleHelper.IsPowerProfileInOrder(dutEPRPowerProfile);

            if (!sprPowerRuleresult || !(eprPowerRuleresult))
            {
                Err_5.AddErrorDescription("PDOs not in correct order");
                Err_5.AddMessageInd(curPdMsg.ActualGlobalIndex);
            }
        }
        /// <summary>
        /// For every real power profile above 22 V, compares the supply type and key values with
        /// the VIF source PDO at the same list position. Fixed supplies are compared on voltage,
        /// peak current and maximum current; APDOs on maximum and minimum voltage. Mismatches go to
        /// Err_6.
        /// </summary>
        private void Assert_6_Validation(
            Dictionary<int, VIFComplexType> vifSrcPdos, List<PsTestSelection> supplyPwrProfiles, PDMessage pdMsg, PDMessage vdmPdMsg)
        {
            try
            {
                // With no VIF source PDO dictionary the whole assertion is skipped silently.
                if (vifSrcPdos != null)
                {

                    for (int i = 0; i < supplyPwrProfiles.Count; i++)
                    {
                        // Only EPR-range profiles are checked; anything at 22 V or below is left
                        // to the SPR checks.
                        if (supplyPwrProfiles[i].Voltage > 22)
                        {
                            PowerSupplyType supplyType = (supplyPwrProfiles[i].supplytype);
                            // The PdoList position passed to CheckPDOElement is one above the
                            // profile's PsIndex.
                            int index = supplyPwrProfiles[i].PsIndex + 1;
                            // The VIF entry is taken by enumeration position i, not by key, so
                            // profile i is paired with the i-th dictionary entry; if there are
                            // fewer VIF entries than profiles, the exception is logged and the
                            // remaining profiles are skipped.
                            VIFComplexType vifData = vifSrcPdos.ElementAt(i).Value;
                            PowerSupplyType? supplyTypeInfo = vifData.GetVifElement(USB_PD_Module_C2_Enums.Type);
                            // A null VIF type never equals the packet type, so it is reported as a
                            // mismatch with an empty VIF name.
                            if (supplyTypeInfo != supplyType)
                            {
                                Err_6.AddErrorDescription(string.Format("Mismatch in Supply Type. PD Message: {0} and VIF: {1}",
                                    supplyType.DeclaredName(), supplyTypeInfo?.DeclaredName()));
                                Err_6.AddMessageInd(pdMsg.ActualGlobalIndex);
                            }
                            else if (supplyType == PowerSupplyType.Fixed_Supply_PDO)
                            {
                                // CheckPDOElement compares the named element at the given PdoList
                                // position with the VIF value and records any mismatch in Err_6.
                                VIFElementClass fixVIFSupply = vifData.GetVifElement(USB_PD_Module_C2_Enums.Fixed_Voltage);

                                m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.Voltage, fixVIFSupply.DecodedVal,
                                pdMsg, index);

                                PeakCurrentCapability peakCur = vifData.GetVifElement(USB_PD_Module_C2_Enums.Peak_Current);

                                // The VIF peak current enum is passed as its integer value.
                                m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.Peak_current, (int)peakCur,
                                pdMsg, index);

                                VIFElementClass maxCurrInfo = vifData.GetVifElement(USB_PD_Module_C2_Enums.Max_Output_Current);

                                // Maximum current needs the cable-aware comparison in
                                // CheckEPRVIFConsistency instead of a plain equality check.
                                CheckEPRVIFConsistency(supplyPwrProfiles[i].Current, supplyPwrProfiles[i].supplytype, pdMsg, vdmPdMsg, maxCurrInfo, Err_6);
                            }
                            else if (supplyType == PowerSupplyType.Programmable_Power_Supply_APDO)
                            {
                                // For APDOs only the voltage range is compared; current is not
                                // checked in this branch.
                                VIFElementClass maxVIFSup = vifData.GetVifElement(USB_PD_Module_C2_Enums.Max_Output_Voltage);
                                m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.Maximum_Voltage, maxVIFSup.DecodedVal,
                                pdMsg, index);

                                VIFElementClass minVIFSup = vifData.GetVifElement(USB_PD_Module_C2_Enums.Min_Output_Voltage);
                                m_ObjValHelper.CheckPDOElement(Err_6, PDOEnum.Minimum_Voltage, minVIFSup.DecodedVal,
                                    pdMsg, index);
                            }
                            else
                            {
                                // Reached only when the packet and VIF agree on a supply type
                                // other than Fixed or Programmable APDO.
                                Err_6.AddMessageInd(pdMsg.ActualGlobalIndex);
                                Err_6.AddErrorDescription(string.Format("Incorrect Supply Type: {0}", supplyType.DeclaredName()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the overall result is not changed, and profiles
                // after the failing one are not checked.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Runs only when the invariant flag is true. Compares the Data_Size field in entry 0 with
        /// 4 bytes times 7 plus the number of VIF source PDOs beyond the size of the Source
        /// Capabilities message.
        /// </summary>
        private void Assert_9_validation(PDMessage curPdMsg, bool isHasInvariant, Dictionary<int, VIFComplexType> srcPDOLst)
        {
            try
            {
                if (isHasInvariant)
                {
                    // Dummy PDOs are removed first, so only real VIF PDOs count toward the
                    // expected size.
                    srcPDOLst = m_ObjValHelper.RemoveDummyPDOFromVIFData(srcPDOLst);
                    // Data_Size is read from entry 0 of PdoList, the entry that holds the header
                    // fields rather than a PDO.
                    PDOElement dataSize = curPdMsg.PdoList[0].GetPDOElement(PDOEnum.Data_Size);
                    VIFElementClass numsSrcPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Size_of_Src_Cap_Msg);
                    // Example: 10 real VIF source PDOs with a specified message size of 7 give 3
                    // extra objects.
                    uint size = ((uint)srcPDOLst.Count - numsSrcPDO.SpecVal);
                    uint baseObjCount = 7;
                    // Continuing the example, (7 + 3) × 4 = 40 bytes is expected in Data_Size.
                    uint obtVal = (baseObjCount + size) * 4;
                    if (dataSize.ParamValue != obtVal)
                    {
                        Err_9.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        Err_9.AddErrorDescription(string.Format("Obtained Data size :{0} ,Expected Data size : {1} ", dataSize.ParamValue, obtVal));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
           
        }
        /// <summary>
        /// Checks the SPR part of the message against SPR ceilings. A 20 V Fixed PDO, a
        /// Programmable Power Supply APDO reaching at least 20 V, a variable PDO, and an SPR
        /// adjustable voltage supply that reports a 20 V current must each carry exactly 5 A. A
        /// battery PDO may not exceed 100 W. Failures go to Err_10.
        /// </summary>
        private void Assert_10_validation(PDMessage curPdMsg)
        {
            try
            {
                List<PsTestSelection> SPRPPSPowerList = ModuleHelper.GetSPRPowerProfile(curPdMsg);
                if (SPRPPSPowerList.Count > 0)
                {
                    // These are the expected 5 A current and the 100 W battery ceiling; currents
                    // are compared for exact equality, and power as an upper bound.
                    double SPR20VCurrent = 5;
                    double SPRPPSPower = 100;
                    // Find returns only the first match, so a second PDO of the same kind is never
                    // checked.
                    PsTestSelection apdo20V = SPRPPSPowerList.Find(x => ((x.supplytype == PowerSupplyType.Fixed_Supply_PDO) && (x.Voltage == 20)));
                    if (apdo20V != null)
                    {
                        if (apdo20V.Current != SPR20VCurrent)
                        {
                            Err_10.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            Err_10.AddErrorDescription(string.Format("SPR 20V Fixed: Expected Max Current:{0}A ,Obtained Max Current:{1}A ", SPR20VCurrent, apdo20V.Current));
                        }
                    }
                    // Matches the first Programmable Power Supply APDO whose voltage reaches 20 V
                    // or more.
                    PsTestSelection spr20AVS = SPRPPSPowerList.Find(x => ((x.supplytype == PowerSupplyType.Programmable_Power_Supply_APDO) && (x.ppsSupplytype == ProgrammablePowerSupplyType.Programmable_Power_Supply) && (x.Voltage >= 20)));
                    if (spr20AVS != null)
                    {
                        if (spr20AVS.Current != SPR20VCurrent)
                        {
                            Err_10.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            Err_10.AddErrorDescription(string.Format("SPR 20V {0}: Expected Max Current:{1}A ,Obtained Max Current:{2}A "
                                , ProgrammablePowerSupplyType.Programmable_Power_Supply.DeclaredName(), SPR20VCurrent, spr20AVS.Current));
                        }
                    }
                    // Only an SPR adjustable voltage supply with a non-zero 20 V current value is
                    // checked, and that value is compared instead of Current.
                    PsTestSelection Prog20v = SPRPPSPowerList.Find(x => ((x.supplytype == PowerSupplyType.Programmable_Power_Supply_APDO) && (x.ppsSupplytype == ProgrammablePowerSupplyType.SPR_Adjustable_Voltage_Supply) && (x.Max_Current_20V != 0)));
                    if (Prog20v != null)
                    {
                        if (Prog20v.Max_Current_20V != SPR20VCurrent)
                        {
                            Err_10.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            Err_10.AddErrorDescription(string.Format("SPR 20V {0}: Expected Max Current:{1}A ,Obtained Max Current:{2}A "
                                , ProgrammablePowerSupplyType.SPR_Adjustable_Voltage_Supply.DeclaredName(), SPR20VCurrent, Prog20v.Max_Current_20V));
                        }
                    }
                    // Any variable PDO found is held to 5 A, whatever its voltage.
                    PsTestSelection variableSupply = SPRPPSPowerList.Find(x => x.supplytype == PowerSupplyType.Variable_Supply_PDO);
                    if (variableSupply != null)
                    {
                        if (variableSupply.Current != SPR20VCurrent)
                        {
                            Err_10.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            Err_10.AddErrorDescription(string.Format("SPR {0} PDO: Expected Max Current:{1}A ,Obtained Max Current:{2}A "
                                , PowerSupplyType.Variable_Supply_PDO.DeclaredName(), SPR20VCurrent, variableSupply.Current));
                        }
                    }
                    // Battery PDOs are judged on power, not current; for example, 100 W passes and
                    // 101 W is reported.
                    PsTestSelection sprPPS = SPRPPSPowerList.Find(x => x.supplytype == PowerSupplyType.Battery_Supply_PDO);
                    if (sprPPS != null)
                    {
                        // Any exception in this method is swallowed without a log, leaving Err_10
                        // with whatever was added before it.
                        if (sprPPS.MaxPower_watt > SPRPPSPower)
                        {
                            Err_10.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            Err_10.AddErrorDescription(string.Format("SPR {0} PDO: Expected Power:{1}W ,Obtained Power:{2}W "
                                , PowerSupplyType.Battery_Supply_PDO.DeclaredName(), SPRPPSPower, sprPPS.MaxPower_watt));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
        /// <summary>
        /// CheckMaxCurrent
        /// </summary>
        /// <param name="pktMaxCurr"></param>
        /// <param name="eprPdMsg"></param>
        /// <param name="vdmSop1PdMsg"></param>
        /// <param name="is3ACapOnly"></param>
        /// <param name="vifMaxCurr"></param>
        /// <param name="errElement"></param>
        /// <param name="captiveCab"></param>
        /// <param name="isHasInvariant"></param>
        /// <returns></returns>
        private bool CheckMaxCurrent(PDOElement pktMaxCurr, PDMessage eprPdMsg, PDMessage vdmSop1PdMsg, bool is3ACapOnly,
            VIFElementClass vifMaxCurr, PD_Error_Element errElement, Status? captiveCab, bool isHasInvariant)
        {
            // Compares the packet's Maximum Current with the VIF value only when a Discover
            // Identity ACK was seen. Source-role messages are always compared; other roles are
            // compared only when the invariant flag is true. The is3ACapOnly argument is returned
            // as passed.
            try
            {
                // Without a stored ACK nothing is compared and only a debug line is written.
                if (vdmSop1PdMsg != null)
                {
                    // Messages in the Source power role get an exact comparison; for other roles
                    // the comparison depends on the invariant flag.
                    if (eprPdMsg.msgPwrRole == Port_Power_Role.Source)
                    {
                        if (vifMaxCurr.DecodedVal != pktMaxCurr.DecValue)
                        {
                            errElement.AddMessageInd(eprPdMsg.ActualGlobalIndex);
                            errElement.AddErrorDescription(string.Format("Bit{0}{1}: Expected Val: {2} , Obtained Val:{3}",
                                pktMaxCurr.BitIndexRange, pktMaxCurr.PdoType.DeclaredName(), vifMaxCurr.DecodedVal, pktMaxCurr.DecValue));
                        }
                    }
                    else if (isHasInvariant)
                    {
                        // For a non-Source role with the invariant flag false, no comparison is
                        // made.
                        if (vifMaxCurr.DecodedVal != pktMaxCurr.DecValue)
                        {
                            errElement.AddMessageInd(eprPdMsg.ActualGlobalIndex);
                            errElement.AddErrorDescription(string.Format("Bit{0}{1}: Expected Val: {2} , Obtained Val:{3}",
                                pktMaxCurr.BitIndexRange, pktMaxCurr.PdoType.DeclaredName(), vifMaxCurr.DecodedVal, pktMaxCurr.DecValue));
                        }
                    }
                }
                else
                {
                    // This debug line is the only trace when no ACK was captured before the
                    // message; no error is recorded.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "DUT failed to initiate VDM SOP' message", DebLogIdentifier.Default);
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Returns the input flag untouched; nothing in this method changes it.
            return is3ACapOnly;
        }

        /// <summary>
        /// Compares one EPR Fixed PDO's maximum current with the VIF value. When the VIF claims
        /// more than 3 A and the cable is judged 3 A only, 3 A is expected instead. When no ACK was
        /// seen, nothing is compared.
        /// </summary>
        private void CheckEPRVIFConsistency(double pktMaxCurr, PowerSupplyType supplyType, PDMessage eprPdMsg,
            PDMessage vdmSop1PdMsg, VIFElementClass vifMaxCurr, PD_Error_Element errElement)
        {
            try
            {
                bool is3ACapOnly = false;
                // 3 A is the threshold for asking the cable and the expected value when the cable
                // limits the current.
                decimal maxCurrExpVal = 3.0M;
                // No stored ACK means the cable cannot be judged, so the whole comparison is
                // skipped.
                if (vdmSop1PdMsg != null)
                {
                    //Check to find if only 3 A supported	
                    if (vifMaxCurr.DecodedVal > (double)maxCurrExpVal)
                    {
                        // The cable is only checked when the VIF asks for more than 3 A; otherwise
                        // is3ACapOnly stays false.
                        is3ACapOnly = IsCableEmarked(vdmSop1PdMsg, is3ACapOnly);
                    }

                    // Example: VIF 5 A with an ACK reporting a value of 2 gives is3ACapOnly false,
                    // so the packet must show 5; VIF 2.5 A always expects 2.5.
                    if ((vifMaxCurr.DecodedVal <= (double)maxCurrExpVal) || (is3ACapOnly == false))
                    {
                        if (vifMaxCurr.DecodedVal != pktMaxCurr)
                        {
                            errElement.AddMessageInd(eprPdMsg.ActualGlobalIndex);
                            errElement.AddErrorDescription(string.Format("{0}: Expected Val: {1} , Obtained Val:{2}",
                                supplyType.DeclaredName(), vifMaxCurr.DecodedVal, pktMaxCurr));
                        }
                    }
                    else
                    {
                        // Example: VIF 5 A with an ACK that does not report a value of 2 gives
                        // is3ACapOnly true, so the packet must show exactly 3.0.
                        if (pktMaxCurr != (double)maxCurrExpVal)
                        {
                            errElement.AddMessageInd(eprPdMsg.ActualGlobalIndex);
                            errElement.AddErrorDescription(string.Format("{0}: Expected val: {1} , Obtained val:{2}",
                                supplyType.DeclaredName(), maxCurrExpVal, pktMaxCurr));
                        }
                    }
                }
                else
                {
                    // Same debug message as in CheckMaxCurrent; no error element is touched.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, "DUT failed to initiate VDM SOP' message", DebLogIdentifier.Default);
                }
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns true on the first capture message that matches and false when none matches or
        /// the search throws.
        /// </summary>
        private bool Is_EPRSrcCapFound()
        {
            bool retValue = false;
            PDMessage testMsgSrcCap;
            try
            {
                // The search needs a device-sent EPR source capabilities message, sent in either
                // power role. Finding one also sets UpdateTestRes.
                testMsgSrcCap = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.
                Find(x => x.IsTesterMsg == false && x.msgType == MsgType.EPR_Source_Cap_Msg);

                // A null result leaves both retValue and UpdateTestRes unchanged.
                if (testMsgSrcCap != null)
                {
                    retValue = true;
                    UpdateTestRes = true;
                }
            }
            catch (Exception ex)
            {
                // On an exception the method returns false, so Validate skips all assertions.
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retValue;
        }
        /// <summary>
        /// Decides whether the VIF allows the message checks to run. E-marker and captive cable
        /// plug DUTs are excluded without any result change. A missing VIF or any null required
        /// field sets the overall result to Fail with a description.
        /// </summary>
        private bool CheckVIFRequirements(
            ConnectorType? ConType, Type_C_State_Machine? eleStateMachine, VIFElementClass numSrcPDOs,
            Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup,
            VIFElementClass pdp_Source, Status? eprModeStatus, Status? captiveCab)
        {
            bool isPass = true;
            try
            {
                // These DUT types return false without updating ValidationResult, so the check
                // produces no findings for them.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DUT_EMARKER || ModuleHelper.DUTType_P1 == USBPDDeviceType.CAPTIVE_CABLE_PLUG_SOP1)
                {
                    isPass = false;
                }
                else
                {
                    // An unloaded VIF is a hard Fail, since every assertion compares against VIF
                    // values.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Fail);
                        ValidationResult.UpdateTestDesc("VIF file is not loaded", -1, false);
                        isPass = false;
                    }
                    else
                    {
                        // The connector and state machine values go only to this helper, which may
                        // update ValidationResult; they are not part of the null check below.
                        m_ObjValHelper.CheckPortSrcPowerType(ConType, eleStateMachine, ValidationResult);

                        // Any one null among these eight fields fails the requirements; the
                        // connector, state machine and data-role values are not part of this gate.
                        if (numSrcPDOs == null || usbSusCleared == null || unconsPow == null || usbCommCap == null
                            || unchunkedExtSup == null || pdp_Source == null || eprModeStatus == null || captiveCab == null)
                        {
                            // Names of every missing field are gathered so a single description
                            // lists them all, each followed by a comma.
                            StringBuilder missingVals = new StringBuilder();

                            if (numSrcPDOs == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Size_of_Src_Cap_Msg.DeclaredName()));

                            if (usbSusCleared == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.USB_Suspend_May_Be_Cleared.DeclaredName()));

                            if (unconsPow == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Unconstrained_Power.DeclaredName()));

                            if (usbCommCap == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.USB_Communication_Capable.DeclaredName()));

                            if (unchunkedExtSup == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Unchunked_Ext_Msg_Supported.DeclaredName()));

                            if (pdp_Source == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Source_PD_Power_Supply.DeclaredName()));

                            if (eprModeStatus == null)
                                missingVals.Append(string.Format("{0},", USB_PD_Module_C2_Enums.EPR_Supported_as_Src.DeclaredName()));

                            if (captiveCab == null)
                                missingVals.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Captive.DeclaredName()));

                            // Two description lines are added: a heading with the test case name,
                            // then the list of missing field names.
                            ValidationResult.UpdateTestDesc(
                                string.Format("{0}:VIF value for few fields is missing,", this.TestCase.DeclaredName()), -1, false);
                            ValidationResult.UpdateTestDesc(missingVals.ToString(), -1, false);

                            ValidationResult.UpdateTestResult(TestResult.Fail);
                            // Returning false stops Validate before Assert_1 and the message loop.
                            isPass = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves isPass at the value it had when the exception was thrown,
                // which is true if none of the failing branches was reached.
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // True means all required VIF data is present and the DUT type is eligible.
            return isPass;
        }
   
        
       
        /// <summary>
        /// Check for whether its 3 amps only or not
        /// </summary>
        /// <param name="msgVDM_SOP1_DUT"></param>
        /// <param name="is3ACapOnly"></param>
        /// <returns></returns>
        private bool IsCableEmarked(PDMessage msgVDM_SOP1_DUT, bool is3ACapOnly)
        {
            // Setting default to 3A only
            is3ACapOnly = true;


            // With no stored ACK, or an ACK that does not report a value of 2, the cable is
            // treated as 3 A only.
            if (msgVDM_SOP1_DUT != null)
            {
                //Check if the VDMMessage is ACK type
                if (msgVDM_SOP1_DUT.vdmCmdType == VDM_CMD_Type.ACK)
                {
                    // Reads the Maximum_VBUS_Current element from the fifth entry of the Discover
                    // Identity ACK; an ACK with fewer entries makes this index throw, and the
                    // exception propagates to the caller's catch.
                    PDOElement data1 = msgVDM_SOP1_DUT.PdoList[4].GetPDOElement(PDOEnum.Maximum_VBUS_Current);
                    // Only a field value of 2 clears the 3 A only result; every other value keeps
                    // it true.
                    if (data1.ParamValue == 2)
                    {
                        is3ACapOnly = false;
                    }
                }
            }

           // The caller's flag is never read; the result depends only on the ACK.
           return is3ACapOnly;
        }

        /// <summary>
        /// Sets each numbered assertion to pass or fail, then attaches the packet indices and
        /// descriptions from its error element; this must follow Validate to reflect its findings.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            // Assertion 7 has no error element, so it is left out of both passes.
            UpdateResult(Err_1, assert_1_TestResult);
            UpdateResult(Err_2, assert_2_TestResult);
            UpdateResult(Err_3, assert_3_TestResult);
            UpdateResult(Err_4, assert_4_TestResult);
            UpdateResult(Err_5, assert_5_TestResult);
            UpdateResult(Err_6, assert_6_TestResult);
            UpdateResult(Err_8, assert_8_TestResult);
            UpdateResult(Err_9, assert_9_TestResult);
            UpdateResult(Err_10, assert_10_TestResult);

            // Mapping runs after every result is set, so the descriptions are attached to results
            // that already carry their final pass/fail.
            MapPDPacketandErrorDescToTestResult(assert_1_TestResult, Err_1);
            MapPDPacketandErrorDescToTestResult(assert_2_TestResult, Err_2);
            MapPDPacketandErrorDescToTestResult(assert_3_TestResult, Err_3);
            MapPDPacketandErrorDescToTestResult(assert_4_TestResult, Err_4);
            MapPDPacketandErrorDescToTestResult(assert_5_TestResult, Err_5);
            MapPDPacketandErrorDescToTestResult(assert_6_TestResult, Err_6);
            MapPDPacketandErrorDescToTestResult(assert_8_TestResult, Err_8);
            MapPDPacketandErrorDescToTestResult(assert_9_TestResult, Err_9);
            MapPDPacketandErrorDescToTestResult(assert_10_TestResult, Err_10);
        }

        /// <summary>
        /// Failure depends only on collected message indices; descriptions added without an index
        /// do not make the assertion fail.
        /// </summary>
        private void UpdateResult(PD_Error_Element errEle, PDTestResult testResult)
        {
            // Any index, even one added by several checks for the same message, is enough to fail;
            // zero indices means Pass.
            if (errEle.MsgInd.Count > 0)
            {
                testResult.UpdateTestResult(TestResult.Fail);
            }
            else
            {
                testResult.UpdateTestResult(TestResult.Pass);
            }
        }
        /// <summary>
        /// Update the error and calling error
        /// </summary>
        /// <param name="msgDUTSrcCap"></param>
        /// <param name="ErrDesc"></param>
        private void UpdateError(PDMessage msgDUTSrcCap, string ErrDesc)
        {
            // Used by assertion 2 for the Unchunked and EPR Mode Capable mismatches; both end up
            // in Err_2.
            try
            {
                // The message's global index is recorded first so the failure can be traced back
                // to its packet.
                Err_2.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                Err_2.AddErrorDescription(ErrDesc);
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Add the Source msg for source validation
        /// </summary>
        public override void AddTesttoMain()
        {
            // Hands the error elements to the element list and attaches all ten numbered results
            // to the overall result in numeric order.
            try
            {
                // Passes the whole ErrLst, so elements added by repeated InitTestRes calls are all
                // handed over.
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);
                // Results are added in numeric order, including number 7, which InitTestRes never
                // creates.
                ValidationResult.AddTest(assert_1_TestResult);
                ValidationResult.AddTest(assert_2_TestResult);
                ValidationResult.AddTest(assert_3_TestResult);
                ValidationResult.AddTest(assert_4_TestResult);
                ValidationResult.AddTest(assert_5_TestResult);
                ValidationResult.AddTest(assert_6_TestResult);
                ValidationResult.AddTest(assert_7_TestResult);
                ValidationResult.AddTest(assert_8_TestResult);
                ValidationResult.AddTest(assert_9_TestResult);
                ValidationResult.AddTest(assert_10_TestResult);
            }
            catch (Exception ex)
            {
                ValidationResult.UpdateTestResult(TestResult.MessageWarning);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }


}
