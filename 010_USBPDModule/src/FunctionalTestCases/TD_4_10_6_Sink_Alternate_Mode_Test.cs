/*
 * Runs one USB PD functional test case against a captured message log and turns what it finds into
 * a list of numbered validation entries. The constructor and Configure use VIF values to decide
 * whether the case applies. Validate waits, takes port A's TotalmsgList and adds entries in step
 * order: GoodCRC state transitions, a Discover Identity/SVIDs check, a VDM Enter/Exit Mode check
 * and a timed disable check. It then hands the whole list to VerifyTestCase. The helper methods
 * share a search cursor through ref parameters, so Validate_DiscoverID_SVID must run before
 * Validate_VDM_Messages, and the step 27 search starts where those searches left off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Test case built on FunctionalTests; it overrides Configure and Validate and keeps every
    /// check that Validate needs as a method of its own.
    /// </summary>
    class TD_4_10_6_Sink_Alternate_Mode_Test : FunctionalTests
    {

        /// <summary>
        /// Passes the three shared objects to the base class, then sets two inherited fields: the
        /// sampling ratio, and the data-lines flag when the VIF allows it.
        /// </summary>
        public TD_4_10_6_Sink_Alternate_Mode_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            
                // uiSubSamplingRatio is not declared in this class, so this writes the inherited
                // field through the module helper.
                this.uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);

                // Only Sink_Only and Dual_Role state machines can turn on data-line validation;
                // any other state machine leaves bEnDataLinesValidation at its inherited value.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Sink_Only ||
                    ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Dual_Role)
                {
                    // Connector_Present is read as a nullable Status, so a missing element reaches
                    // the check below as null.
                    Status? is_connector_present = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Connector_Present);

                    // The port data capability is looked at only when TryGetVIFElementStatus_New
                    // accepts the Connector_Present value.
                    if (ModuleHelper.TryGetVIFElementStatus_New(is_connector_present, null, USB_PD_Module_C2_Enums.Connector_Present))
                    {
                        USB_SPEED? usbpd_data_cap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_Port_Data_Capability);

                        // Either condition is enough. A capability of USB_2_0 sets the flag even
                        // if a connector is present, and a Connector_Present of No sets it for any
                        // capability, provided the capability element itself is accepted.
                        if (ModuleHelper.TryGetVIFElementStatus_New(usbpd_data_cap, null, USB_PD_Module_C2_Enums.USB_PD_Port_Data_Capability)
                            && (usbpd_data_cap == USB_SPEED.USB_2_0 || is_connector_present == Status.No))
                        {
                            // Nothing in this class resets the flag to false, so once set it stays
                            // set for the life of the object.
                            bEnDataLinesValidation = true;
                        }
                    }

                }
            
        }

        /// <summary>
        /// Decides whether the case can run and records NotExecuted or NotApplicable on the shared
        /// result object when it cannot. A false return comes from the Src_Only exit, the
        /// not-applicable path or an exception.
        /// </summary>
        public override bool Configure()
        {
            bool bConfigPassed = true;

            try
            {
                // Without a loaded VIF none of the VIF lookups below can be made, so the case is
                // marked NotExecuted with the helper's VIF error text.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(this.ObjFuncHelper.m_VIFErrorDesc);
                }
                else
                {
                    // A source-only port type is rejected before IsTestApplicable runs, and the
                    // method returns at once.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Src_Only)
                    {
                        this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF PD_Port_Type is set to {0}. This test is not applicable.", ModuleHelper.DUTType.DeclaredName()));
                        this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        return false;
                    }

                    // IsTestApplicable also reads VIF elements. Its own try/catch turns a lookup
                    // failure into false, so an error there shows up as NotApplicable and not as
                    // an exception here.
                    bool bIsTestApplicable = IsTestApplicable();

                    if (bIsTestApplicable)
                    {
                        // The base class setup runs only on the applicable path.
                        base.Configure();
                    }
                    else
                    {
                        bConfigPassed = false;

                        // A missing DR_Swap_To_UFP_Supported element becomes Dont_Care, so
                        // DeclaredName always has a value for the message below.
                        Status ds_to_ufp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DR_Swap_To_UFP_Supported) ?? Status.Dont_Care;

                        // DUT_PDSupport_Status is nullable. The ?. makes a null value an empty
                        // argument, and string.Format prints an empty argument as an empty string.
                        this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF Type_C_State_Machine is set to {0},DR_Swap_To_UFP_Supported is set to {1}, and USB_PD_Support is set to {2}. This test is not applicable.", 
                            ModuleHelper.DUT_Type_C_State_Machine.DeclaredName(), ds_to_ufp.DeclaredName(), ObjFuncHelper.DUT_PDSupport_Status?.DeclaredName()));
                        this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during configuration is logged and reported as a failed
                // configuration.
                bConfigPassed = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return bConfigPassed;
        }

        /// <summary>
        /// Returns true in two cases: any state machine except Source_Only with PD support Yes, or
        /// Source_Only with PD support Yes and DR_Swap_To_UFP_Supported Yes. For example,
        /// Source_Only with PD support Yes and DR swap No returns false. A PD support value other
        /// than Yes always returns false.
        /// </summary>
        private bool IsTestApplicable()
        {
            bool bTestApplicable = false;

            try
            {
                // This first check covers Sink_Only, Dual_Role and any other non-source state
                // machine, and needs no DR swap lookup.
                if(ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.Source_Only && ObjFuncHelper.DUT_PDSupport_Status == Status.Yes)
                {
                    return true;
                }

                // Reached only when the first check failed. A missing element maps to Dont_Care,
                // which never equals Yes, so a missing value makes a Source_Only port not
                // applicable.
                Status ds_to_ufp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DR_Swap_To_UFP_Supported) ?? Status.Dont_Care;

                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Source_Only && ObjFuncHelper.DUT_PDSupport_Status == Status.Yes && ds_to_ufp == Status.Yes)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves bTestApplicable false, so a failed lookup reads as not
                // applicable.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            // bTestApplicable is never set to true; both true results come from the early returns
            // above.
            return bTestApplicable;
        }

        /// <summary>
        /// Builds validationParamList in step order and hands it to VerifyTestCase. Some steps are
        /// added even when earlier ones fail, and steps 9 through 27 depend on isProceedTest.
        /// Exceptions are logged and whatever result is already on TestResultObject is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // The capture list is read only after this wait returns.
                this.ObjCommonConfi.WaitFor(30000);

                List<ValidationParameters> validationParamList = new List<ValidationParameters>();


                // The same list reference is searched by the LINQ queries below and passed to
                // Validate_DiscoverID_SVID.
                List<PDMessage> totalmsgList = this.ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;

                // With no Request in the capture, firstRequestMsg is null, responseMsgs becomes
                // empty and both state lookups below give null.
                PDMessage firstRequestMsg = totalmsgList.FirstOrDefault(x => x.msgType == MsgType.Request);

                // Keeps only GoodCRC messages at or before the first Request. For example, if the
                // first Request has ActualGlobalIndex 40, GoodCRCs at 12 and 38 are kept and one
                // at 41 is dropped.
                List<PDMessage> responseMsgs = firstRequestMsg != null ? totalmsgList.FindAll(x => x.msgType == MsgType.Good_CRC && (x.ActualGlobalIndex <= firstRequestMsg.ActualGlobalIndex)) : new List<PDMessage>();

                // responseMsgs is never null here, so this is in effect responseMsgs.Count > 0.
                bool isValidResponseMsg = responseMsgs != null ? responseMsgs.Count > 0 : false;

                // First GoodCRC that left PE_UFP_VDM_Get_Identity for either the Get_Identity_ACK
                // state or the DRS UFP-to-DFP accept state.
                PDMessage responseMsgToDisAlertMsgOrEnterUSBTransitionMsg = isValidResponseMsg
                    ? responseMsgs.FirstOrDefault(x => (x.fsmState_Present == MsgTypeSec.PE_UFP_VDM_Get_Identity_ACK || x.fsmState_Present == MsgTypeSec.PE_DRS_UFP_DFP_Accept_Response_SoP) && x.fsmState_Previous == MsgTypeSec.PE_UFP_VDM_Get_Identity)
                    : null;

                // First GoodCRC that moved from Evaluate_DiscoverSVIDs or Evaluate_DiscoverID into
                // Evaluate_DiscoverModes or Get_Mode_Capabilities.
                PDMessage responseMsgToEnterAMMsgOrDiscoverModes = isValidResponseMsg
                                ? responseMsgs.FirstOrDefault(x => (x.fsmState_Previous == MsgTypeSec.PE_UFP_VDM_Evaluate_DiscoverSVIDs || x.fsmState_Previous == MsgTypeSec.PE_UFP_VDM_Evaluate_DiscoverID) &&
                                (x.fsmState_Present == MsgTypeSec.PE_UFP_VDM_Evaluate_DiscoverModes || x.fsmState_Present == MsgTypeSec.PE_UFP_VDM_Get_Mode_Capabilities))
                                : null;

                // A missing transition marks the whole case Fail here, but Validate does not
                // return. Steps 3 onward are still built and VerifyTestCase still runs on the
                // shorter list.
                if (responseMsgToDisAlertMsgOrEnterUSBTransitionMsg == null || responseMsgToEnterAMMsgOrDiscoverModes == null)
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("Alternate mode test failed. Could not find {0} messages in the log.Check the capture and confirm failure.",MsgType.Good_CRC.DeclaredName()));
                }
                else
                {
                    // The expected transition for step 1 is copied from the message found, with
                    // the same -1, -1, false and DfltValue arguments used by every protocol step
                    // in this method.
                    ProtocolParameters ctsDrSwap_AcceptProtocolParameters = new ProtocolParameters(responseMsgToDisAlertMsgOrEnterUSBTransitionMsg.msgType,
                       responseMsgToDisAlertMsgOrEnterUSBTransitionMsg.fsmState_Previous,
                       responseMsgToDisAlertMsgOrEnterUSBTransitionMsg.fsmState_Present,
                       -1, -1, false, MsgTypeSec.DfltValue);

                    // Each protocol-only step gets an empty voltage list. The label and number
                    // passed last identify the step in the consolidated result.
                    validationParamList.Add(new ValidationParameters(ctsDrSwap_AcceptProtocolParameters, new List<VoltageParameters>(), true, "Step - 1", 1));

                    ProtocolParameters ctsEnterUSBProtocolParameters = new ProtocolParameters(responseMsgToEnterAMMsgOrDiscoverModes.msgType,
                       responseMsgToEnterAMMsgOrDiscoverModes.fsmState_Previous,
                       responseMsgToEnterAMMsgOrDiscoverModes.fsmState_Present,
                       -1, -1, false, MsgTypeSec.DfltValue);

                    // Step 2 reuses the Discover Modes transition found above in the same way.
                    validationParamList.Add(new ValidationParameters(ctsEnterUSBProtocolParameters, new List<VoltageParameters>(), true, "Step - 2", 2));

                }

                // Passed by ref to the PDC tester check; its value is not read again in this
                // method.
                int iLastValidGlobalIndex_Step3 = 0;

                // The PDC tester result for the UFPAlt connected state is added as a complete
                // PDTestResult, not as protocol parameters.
                PDTestResult objTestPdc = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.UFPAlt_Connected_State_Specific, ref iLastValidGlobalIndex_Step3);

                validationParamList.Add(new ValidationParameters(objTestPdc, "Step - 2", 3));

                //Steps 4-10, Validation of Discovery of Modes
                int iLastValidGlobalIndex = 0;
                // supportsStructuredVDMs is passed by ref below, but Validate_DiscoverID_SVID does
                // not assign it.
                bool isProceedTest = false, supportsStructuredVDMs = false; ;
                // Low priority result that Validate_DiscoverID_SVID fills in with a name, result
                // and description.
                PDTestResult pdTestDiscId = new PDTestResult(TestValidationPriority.Low);

                // The call resets isProceedTest to false, may set it to true, and leaves
                // iLastValidGlobalIndex at the ActualGlobalIndex of the last message it matched.
                Validate_DiscoverID_SVID(pdTestDiscId, ref iLastValidGlobalIndex, ref isProceedTest, totalmsgList, ref supportsStructuredVDMs);

                validationParamList.Add(new ValidationParameters(pdTestDiscId, "Step - 3", 4));

                // Step 7 expects a GoodCRC moving from Get_Mode_Capabilities to Get_Identity and
                // is added whatever the Discover ID outcome was.
                ProtocolParameters ctsEnterUSBProtocolParametersStep7 = new ProtocolParameters(MsgType.Good_CRC, MsgTypeSec.PE_UFP_VDM_Get_Mode_Capabilities, MsgTypeSec.PE_UFP_VDM_Get_Identity,
                   -1, -1, false, MsgTypeSec.DfltValue);

                validationParamList.Add(new ValidationParameters(ctsEnterUSBProtocolParametersStep7, new List<VoltageParameters>(), true, "Step - 7", 7));

                // isProceedTest becomes true only after a Discover ID ACK with
                // Model_Opera_Supported equal to 1. A later Discover SVIDs check can turn it back
                // to false. When it is false, steps 9, 10, 13, 20 and 27 are left out of the list
                // entirely.
                if (isProceedTest)
                {

                    // Step 9 expects the GoodCRC from Get_Identity to Get_Identity_ACK.
                    ProtocolParameters ctsEnterUSBProtocolParametersStep9 = new ProtocolParameters(MsgType.Good_CRC, MsgTypeSec.PE_UFP_VDM_Get_Identity, MsgTypeSec.PE_UFP_VDM_Get_Identity_ACK,
                           -1, -1, false, MsgTypeSec.DfltValue);

                    validationParamList.Add(new ValidationParameters(ctsEnterUSBProtocolParametersStep9, new List<VoltageParameters>(), true, "Step - 9", 9));

                    // Step 10 expects the GoodCRC from Get_Identity_ACK to Evaluate_DiscoverSVIDs
                    // and is the only step here with a voltage check attached.
                    ProtocolParameters ctsEnterUSBProtocolParametersStep10 = new ProtocolParameters(MsgType.Good_CRC, MsgTypeSec.PE_UFP_VDM_Get_Identity_ACK, MsgTypeSec.PE_UFP_VDM_Evaluate_DiscoverSVIDs,
                           -1, -1, false, MsgTypeSec.DfltValue);

                    List<VoltageParameters> step10voltageCheck = new List<VoltageParameters>();

                    // The PDSecTest starts as Incomplete, and the voltage check attached to it
                    // supplies the final result.
                    PDSecTest step10 = new PDSecTest("Step - 10, PUT in Unattached.SNK state for tCCDebounce", "", TestResult.Incomplete);

                    // Selects the line to sample from the helper, with true as its only argument.
                    AppFrameWork.LSADC_Channel testSigToStartStop = this.ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);

                    // Samples the line from 0 up to tCCDebounce_Max / 1000. The division undoes
                    // the ×1000 that step 27 applies to start-time differences, so both windows
                    // use start-time units. The 1000D keeps the division in floating point. The
                    // reading must lie between vRd_Default_Min and vRd_3A5V_Max.
                    VoltageParameters vp2 = new VoltageParameters(testSigToStartStop, step10, 0, PDSpecLimits.tCCDebounce_Max / 1000D, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max);

                    step10voltageCheck.Add(vp2);

                    validationParamList.Add(new ValidationParameters(ctsEnterUSBProtocolParametersStep10, step10voltageCheck, true, "Step - 10", 10));

                    // Step 13 expects the GoodCRC from Evaluate_DiscoverSVIDs to
                    // Get_Mode_Capabilities.
                    ProtocolParameters ctsEnterUSBProtocolParametersStep13 = new ProtocolParameters(MsgType.Good_CRC, MsgTypeSec.PE_UFP_VDM_Evaluate_DiscoverSVIDs, MsgTypeSec.PE_UFP_VDM_Get_Mode_Capabilities,
                          -1, -1, false, MsgTypeSec.DfltValue);
                    validationParamList.Add(new ValidationParameters(ctsEnterUSBProtocolParametersStep13, new List<VoltageParameters>(), true, "Step - 13", 13));

                    //Steps 17-25, Validation of the Enter Alternate Mode

                    PDTestResult pdTestSVID = Validate_VDM_Messages(ref iLastValidGlobalIndex);

                    // Validate_VDM_Messages has already advanced iLastValidGlobalIndex, and step
                    // 27 starts its search no earlier than that position.
                    validationParamList.Add(new ValidationParameters(pdTestSVID, "Step - [20 to 25]", 20));

                    //Step 27: PUT's transition to disable
                    PDTestResult vconnDisablePdTest = new PDTestResult(TestValidationPriority.Low) { TestName = "PUT's transition to disable" };

                    // Out flag filled by the assertion search; this method does not read it
                    // afterwards.
                    bool sopDprimeFoundStep27 = false;

                    // The assertion marker is searched across the whole capture, from index 0 to
                    // the last message, not from the VDM cursor.
                    PDMessage assertionmsg = ObjFuncHelper.Get_AssertionMsg_InParticularIndex(0, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1, ref sopDprimeFoundStep27, MsgTypeSec.Get_Alt_Mode, MsgType.Data_Pin_Assignment, MsgTypeSec.DfltValue, MsgTypeSec.DfltValue);

                    if (assertionmsg == null)
                    {
                        // Without the marker the whole case is marked NotExecuted.
                        // vconnDisablePdTest gets no result of its own but is still added as step
                        // 27.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test case start assertion is missing");
                    }
                    else
                    {

                        // The search starts at the later of iLastValidGlobalIndex and the assertion's
                        // own index, so the GoodCRC transition is looked for after both the VDM
                        // sequence and the assertion marker.
                        PDMessage assertionmsg2 = ObjFuncHelper.Get_Assertion_Message(Math.Max(iLastValidGlobalIndex, assertionmsg.ActualGlobalIndex), MsgType.Good_CRC, MsgTypeSec.DfltValue, MsgTypeSec.PE_UFP_VDM_Get_Mode_Capabilities, MsgTypeSec.PE_UFP_VDM_Get_Identity);

                        if (assertionmsg2 != null)
                        {
                            // The cursor moves to the GoodCRC, so the PS_RDY or Accept search
                            // below starts from it.
                            iLastValidGlobalIndex = assertionmsg2.ActualGlobalIndex;

                            // The state machine is read again through the functional helper and
                            // cast from VIFSpecValue, not taken from ModuleHelper.
                            Type_C_State_Machine type_C_State_Machine = (Type_C_State_Machine)ObjFuncHelper.GetType_C_State_Machine().VIFSpecValue;

                            bool isSinkCheck = true;

                            MsgType check_disable_msgType = MsgType.PS_RDY;

                            // A Sink_Only port is expected to send Accept, and the Rp/Rd check
                            // runs with isSinkCheck false. Every other state machine expects
                            // PS_RDY with isSinkCheck true.
                            if (type_C_State_Machine == Type_C_State_Machine.Sink_Only)
                            {
                                check_disable_msgType = MsgType.Accept;
                                isSinkCheck = false;
                            }

                            // The expected message is searched from the GoodCRC position onward,
                            // with every secondary state left at DfltValue.
                            PDMessage accetmsg = ObjFuncHelper.Get_Assertion_Message(iLastValidGlobalIndex, check_disable_msgType, MsgTypeSec.DfltValue, MsgTypeSec.DfltValue, MsgTypeSec.DfltValue);

                            if (accetmsg != null)
                            {
                                // The start-time difference is scaled by 1000 before it is
                                // compared with tVBUSOFF_Max. For example, start times 1.2000 and
                                // 1.2150 give 15.
                                double timediff = (accetmsg.dStartTime - assertionmsg2.dStartTime) * 1000.0D;

                                // Indexes are shown offset by iProtCaptureIndex, so they line up
                                // with the numbering of the protocol capture.
                                vconnDisablePdTest.UpdateTestDesc(string.Format("Message index : {0} , {1}", assertionmsg2.ActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex, accetmsg.ActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex));

                                // A difference from 0 up to and including tVBUSOFF_Max passes; 0
                                // itself passes here.
                                if (timediff >= 0 && timediff <= PDSpecLimits.tVBUSOFF_Max)
                                {
                                    vconnDisablePdTest.UpdateTestResult(TestResult.Pass);
                                }
                                else if (timediff < 0)
                                {
                                    // A negative difference, where the message started before the
                                    // GoodCRC, is also a pass. With the branch above, only a
                                    // difference above tVBUSOFF_Max fails.
                                    vconnDisablePdTest.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    // The failure text prints the limit and the measured value
                                    // with up to three decimals.
                                    vconnDisablePdTest.UpdateTestResult(TestResult.Fail);
                                    vconnDisablePdTest.UpdateTestDesc("PUT's transition to disable didn't met the expected time limit. Min = 0ms, Max = " + PDSpecLimits.tVBUSOFF_Max.ToString("#0.###") + "ms. Obtained time difference is " + timediff.ToString("#0.###"));
                                }
                            }
                            else
                            {
                                vconnDisablePdTest.UpdateTestResult(TestResult.Fail);
                                vconnDisablePdTest.UpdateTestDesc("PUT transition to disable state fails");
                            }

                            // Runs whether or not the PS_RDY or Accept message was found. It uses
                            // the same tVBUSOFF_Max window, divided by 1000 into start-time units,
                            // and writes into vconnDisablePdTest.
                            ObjFuncHelper.ValidateRp_Rd_DisabledState(assertionmsg2, PDSpecLimits.tVBUSOFF_Max / 1000D, isSinkCheck, vconnDisablePdTest);
                        }
                        else
                        {
                            // Without the GoodCRC transition, step 27 is NotExecuted and no timing
                            // or Rp/Rd check is made.
                            vconnDisablePdTest.UpdateTestResult(TestResult.NotExecuted);
                            vconnDisablePdTest.UpdateTestDesc("CVS transition to disable state fails");
                        }
                    }

                    validationParamList.Add(new ValidationParameters(vconnDisablePdTest, "Step - 27", 27));
                }

                // Merges every collected entry into TestResultObject. If an exception occurs
                // earlier in Validate, this call is skipped and the result keeps only what was
                // already written to it.
                this.ObjFuncHelper.VerifyTestCase(this.ObjTestCaseDetails.TestResultObject, validationParamList, true, 0, 0);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the caller gets the result object in whatever
                // state it reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return this.ObjTestCaseDetails.TestResultObject;
        }

        //Step 3-10
        public PDTestResult Validate_DiscoverID_SVID(PDTestResult testObj, ref int iLastValidGlobalIndex, ref bool isProceedTest, List<PDMessage> msgList, ref bool supportsStructuredVDMs)
        {
            // Checks steps 3 to 10: Discover Identity first, then Discover SVIDs if the identity
            // ACK allows it. iNextValidGlobalIndex is a list position taken from MsgInd. It is
            // both the start of each search and the index into msgList that the finally block
            // turns into an ActualGlobalIndex.
            isProceedTest = false;
            int iNextValidGlobalIndex = 0;

            try
            {
                testObj.TestName = "VDM Validation";

                //step4
                ValidateMsgSeq discoverID = null;

                PDMessage discoverIDMessage = null, discoverIDResMsg = null;

                bool bDiscSVID = false;

                // Describes a Discover_ID initiator VDM on SOP, carried in a Data_Vendor_Defined
                // message.
                discoverID = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0, MsgType.Data_Vendor_Defined);
               
                // The search starts at position 0, so the first matching Discover Identity in the
                // capture is used.
                discoverIDMessage = this.ObjCommonConfi.objHelper.Get_VDM_Message(msgList, discoverID, SOP_TYPE.SOP, null, iNextValidGlobalIndex);
                
                if (discoverIDMessage != null)
                {
                    int iLastValidGlobalIndexVDMSeqStep5 = 0;

                    iNextValidGlobalIndex = discoverIDMessage.MsgInd;

                    // The response is searched from one past the request, so the request itself
                    // cannot be taken as its own response.
                    discoverIDResMsg = this.ObjCommonConfi.objHelper.GetPDMsgResponseFromList(msgList, iNextValidGlobalIndex + 1, discoverID, out iLastValidGlobalIndexVDMSeqStep5,true,true);

                    // Taking the larger of the two positions keeps the cursor from moving
                    // backwards if the helper reports an earlier last index.
                    iNextValidGlobalIndex = Math.Max(discoverIDMessage.MsgInd, iLastValidGlobalIndexVDMSeqStep5);

                    // This call decides bDiscSVID and can set isProceedTest. Both stay false when
                    // no Discover Identity request was found, and then the method ends with only
                    // the finally block run.
                    DiscoverIDRespCheck(testObj, discoverIDResMsg, msgList, ref isProceedTest, ref bDiscSVID);

                }

                // bDiscSVID is true only after an ACK whose Model_Opera_Supported field is 1.
                if (bDiscSVID)
                {
                    //Discover SVID
                    discoverID = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0, MsgType.Data_Vendor_Defined);

                    // The SVID request is searched from the position reached by the Discover
                    // Identity exchange, not from the start of the list.
                    discoverIDMessage = this.ObjCommonConfi.objHelper.Get_VDM_Message(msgList, discoverID, SOP_TYPE.SOP, null, iNextValidGlobalIndex);

                    if (discoverIDMessage != null)
                    {
                        int ilastindxstep8 = 0;
                        iNextValidGlobalIndex = discoverIDMessage.MsgInd;
                        discoverIDResMsg = this.ObjCommonConfi.objHelper.GetPDMsgResponseFromList(msgList, iNextValidGlobalIndex + 1, discoverID, out ilastindxstep8, true,true);

                        iNextValidGlobalIndex = Math.Max(iNextValidGlobalIndex, ilastindxstep8);

                        if (discoverIDResMsg != null)
                        {
                            // The cursor moves to the response, so iLastValidGlobalIndex later
                            // points at the SVID ACK.
                            iNextValidGlobalIndex = discoverIDResMsg.MsgInd;

                            if (discoverIDResMsg.vdmCmd == VDM_CMD.Discover_SVIDs && discoverIDResMsg.vdmCmdType == VDM_CMD_Type.RespACK)
                            {

                                List<uint> svidList = GetSVIDList(discoverIDResMsg);

                                if (svidList != null && svidList.Count > 0)
                                {
                                    // Pass is set first, then DiscoverSVIDRespCheck may overwrite
                                    // it with Fail. Its return value replaces the isProceedTest
                                    // that was set during the Discover Identity check.
                                    testObj.UpdateTestResult(TestResult.Pass);

                                    isProceedTest = DiscoverSVIDRespCheck(testObj, discoverIDResMsg, msgList);
                                }
                                else
                                {
                                    // An ACK with no non-zero SVIDs fails and stops the later
                                    // steps.
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("PUT failed respond with SVID list");
                                    isProceedTest = false;
                                }
                            }
                            else
                            {
                                // A response that is not a Discover SVIDs ACK fails but leaves
                                // isProceedTest as the Discover Identity check set it.
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc(string.Format("PUT failed to send Responder_ACK for {0}", VDM_CMD.Discover_SVIDs.DeclaredName()));
                            }
                        }
                        else
                        {
                            // A missing SVID response is recorded as Pass, and isProceedTest keeps
                            // its earlier value.
                            testObj.UpdateTestResult(TestResult.Pass);
                            testObj.UpdateTestDesc(string.Format("No response for {0}", VDM_CMD.Discover_SVIDs.DeclaredName()));
                        }
                    }
                    else
                    {
                        // A missing tester request is NotExecuted, and isProceedTest keeps its
                        // earlier value.
                        testObj.UpdateTestResult(TestResult.NotExecuted);
                        testObj.UpdateTestDesc(string.Format("Tester failed to send {0}", VDM_CMD.Discover_SVIDs.DeclaredName()));
                    }

                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs even after an exception. If no request was found, the cursor is still 0, so
                // msgList[0] is used. On an empty list the indexer throws
                // ArgumentOutOfRangeException from here to the caller.
                iLastValidGlobalIndex = msgList[iNextValidGlobalIndex].ActualGlobalIndex;
            }

            return testObj;
        }

        //Steps: 17-25
        public PDTestResult Validate_VDM_Messages(ref int iLastValidGlobalIndex)
        {
            // Checks steps 17 to 25 by following Discover Identity, Discover SVIDs, Enter Mode and
            // Exit Mode from the given index. It returns Pass only when Model_Opera_Supported is
            // 0, or when Exit Mode is ACKed. Each stage runs only if the previous one succeeded,
            // and the cursor follows the last message matched.
            PDTestResult tempTestObj = new PDTestResult(TestValidationPriority.Low);

            try
            {
                tempTestObj.TestName = "VDM Validation";

                ValidateMsgSeq vdmMsgSeq = null;
                PDMessage vdmReqMsg = null, vdmResMsg = null;

                //step17-20: Validating Discover ID
                List<PDMessage> msgList = this.ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;

                // The value from the previous method is used directly as the starting search
                // position.
                int iNextValidGlobalIndex = iLastValidGlobalIndex;

                bool bEnterMode = false;

                vdmMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0, MsgType.Data_Vendor_Defined);
                vdmReqMsg = ObjCommonConfi.objHelper.Get_VDM_Message(msgList, vdmMsgSeq, SOP_TYPE.SOP, null, iNextValidGlobalIndex);

                if (vdmReqMsg != null)
                {
                    int iLastValidGlobalIndexVDMSeq = 0;

                    iNextValidGlobalIndex = vdmReqMsg.MsgInd;

                    // responder acknowledge validation
                    vdmResMsg = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(msgList, iNextValidGlobalIndex + 1, vdmMsgSeq, out iLastValidGlobalIndexVDMSeq, true, true);

                    // Taking the larger of the two positions keeps the cursor from moving back
                    // before the request.
                    iNextValidGlobalIndex = Math.Max(vdmReqMsg.MsgInd, iLastValidGlobalIndexVDMSeq);

                    if (vdmResMsg != null)
                    {
                        iNextValidGlobalIndex = vdmResMsg.MsgInd;

                        //response parser
                        if (vdmResMsg.vdmCmd == VDM_CMD.Discover_ID && vdmResMsg.vdmCmdType == VDM_CMD_Type.RespACK)
                        {
                            PDOElement model_oper_field = null;
                            // The Model_Opera_Supported field is looked up in the ACK payload;
                            // checkValidField is false when the element is absent.
                            bool checkValidField = SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(vdmResMsg.PdoList, PDOEnum.Model_Opera_Supported, out model_oper_field);

                            // Only a field present with value 0 passes here. A missing field or
                            // any non-zero value goes on to mode entry.
                            if (checkValidField && model_oper_field != null && model_oper_field.DecValue == 0)
                            {
                                tempTestObj.UpdateTestResult(TestResult.Pass);
                                tempTestObj.UpdateTestDesc(string.Format("Model Operation Supported field set to {0}", Status.No.DeclaredName()));

                            }
                            else
                            {
                                bEnterMode = true;
                            }
                        }
                        else
                        {
                            tempTestObj.UpdateTestResult(TestResult.Fail);
                            tempTestObj.UpdateTestDesc("PUT failed to send Responder_ACK for discover id");
                        }
                    }
                    else
                    {
                        // A missing Discover Identity response is NotApplicable, not Fail, and no
                        // later stage runs.
                        tempTestObj.UpdateTestResult(TestResult.NotApplicable);
                        tempTestObj.UpdateTestDesc("No response for Discover ID");
                    }
                }
                else
                {
                    tempTestObj.UpdateTestResult(TestResult.NotExecuted);
                    tempTestObj.UpdateTestDesc("Tester failed to send Discover ID");
                }

                //21-24 Bringing tester and controller to Modal Operation / Alternate Mode
                bool bSvid= false;

                if (bEnterMode)
                {
                    vdmMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0, MsgType.Data_Vendor_Defined);
                    vdmReqMsg = ObjCommonConfi.objHelper.Get_VDM_Message(msgList, vdmMsgSeq, SOP_TYPE.SOP, null, iNextValidGlobalIndex);

                    if (vdmReqMsg != null)
                    {
                        int iLastValidGlobalIndexVDMSeq1 = 0;

                        iNextValidGlobalIndex = vdmReqMsg.MsgInd;

                        vdmResMsg = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(msgList, iNextValidGlobalIndex + 1, vdmMsgSeq, out iLastValidGlobalIndexVDMSeq1, true, true);

                        iNextValidGlobalIndex = Math.Max(iNextValidGlobalIndex, iLastValidGlobalIndexVDMSeq1);

                        if (vdmResMsg != null)
                        {
                            iNextValidGlobalIndex = vdmResMsg.MsgInd;
                            // Only a Discover SVIDs ACK allows the Enter Mode stage.
                            if (vdmResMsg.vdmCmd == VDM_CMD.Discover_SVIDs && vdmResMsg.vdmCmdType == VDM_CMD_Type.RespACK)
                            {
                                bSvid = true;
                            }
                            else
                            {
                                tempTestObj.UpdateTestResult(TestResult.Fail);
                                tempTestObj.UpdateTestDesc("PUT failed to send Responder_ACK for discover SVID");
                            }
                        }
                        else
                        {
                            tempTestObj.UpdateTestResult(TestResult.NotApplicable);
                            tempTestObj.UpdateTestDesc("No response for Discover SVID");
                        }
                    }
                    else
                    {
                        tempTestObj.UpdateTestResult(TestResult.NotExecuted);
                        tempTestObj.UpdateTestDesc("Tester failed to send Discover SVID");
                    }
                }

                if (bSvid)
                {
                    // The false flag makes this a search for the RespACK message itself, so its
                    // payload can be read for SVIDs.
                    vdmMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.RespACK, false, 0, SOP_TYPE.SOP, 0, MsgType.Data_Vendor_Defined);

                    PDMessage vdmResMsgSVIDAck = ObjCommonConfi.objHelper.Get_VDM_Message(msgList, vdmMsgSeq, SOP_TYPE.SOP, null, iNextValidGlobalIndex);

                    List<uint> svidList = new List<uint>();

                    if (vdmResMsgSVIDAck != null)
                        svidList = GetSVIDList(vdmResMsgSVIDAck);

                    // If the ACK is not found again or has no non-zero SVIDs, the single value
                    // 0xFF00 is added so the loop below still runs once.
                    if (svidList.Count == 0)
                        svidList.Add(0xFF00);


                    // Math.Min(1, ...) caps the loop at one pass. The list always has at least one
                    // entry here, so exactly one Enter Mode exchange is checked.
                    for (int i = 0; i < Math.Min(1, svidList.Count); i++)
                    {
                        // With one attempt, break and continue below both just end the exchange.
                        int atempts = 1;

                        for (int cnt = 0; cnt < atempts; cnt++)
                        {
                            int iLastValidGlobalIndexVDMSeq1 = 0;

                            // Unlike the other sequences, this one gets the current cursor as its
                            // fourth argument. The same object is later passed to the response
                            // search.
                            vdmMsgSeq = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, iNextValidGlobalIndex, MsgType.Data_Vendor_Defined);
                            vdmReqMsg = ObjCommonConfi.objHelper.Get_VDM_Message(msgList, vdmMsgSeq, SOP_TYPE.SOP, null, iNextValidGlobalIndex);

                            if (vdmReqMsg != null)
                            {
                                iNextValidGlobalIndex = vdmReqMsg.MsgInd;

                                vdmResMsg = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(msgList, iNextValidGlobalIndex + 1, vdmMsgSeq, out iLastValidGlobalIndexVDMSeq1, true, true);

                                if (vdmResMsg != null)
                                {
                                    iNextValidGlobalIndex = vdmResMsg.MsgInd;

                                    // Both ACK and NAK count as answers to Enter Mode, but only
                                    // ACK goes on to Exit Mode. A NAK leaves the result unset, so
                                    // the check after the loop turns it into Fail.
                                    if (vdmResMsg.vdmCmd == VDM_CMD.Enter_Mode && (vdmResMsg.vdmCmdType == VDM_CMD_Type.RespACK || vdmResMsg.vdmCmdType == VDM_CMD_Type.RespNAK))
                                    {
                                        if (vdmResMsg.vdmCmdType == VDM_CMD_Type.RespACK)
                                        {
                                            // The Exit Mode request is described with
                                            // Data_Display_Port_Status as its message type, not
                                            // Data_Vendor_Defined.
                                            vdmMsgSeq = new ValidateMsgSeq(VDM_CMD.Exit_Mode, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0,
                                                MsgType.Data_Display_Port_Status);

                                            // The search starts one past the Enter Mode response.
                                            PDMessage vdmReqMsgExitMode1 = ObjCommonConfi.objHelper.GetPDMsgFromList(msgList,
                                                vdmMsgSeq, iNextValidGlobalIndex + 1, false);

                                            if (vdmReqMsgExitMode1 == null)
                                            {
                                                tempTestObj.UpdateTestResult(TestResult.NotExecuted);
                                                tempTestObj.UpdateTestDesc("Tester is expected initiate exit mode command for active mode");
                                            }
                                            else if (vdmReqMsgExitMode1.vdmCmd == VDM_CMD.Exit_Mode && vdmReqMsgExitMode1.vdmCmdType == VDM_CMD_Type.Initiator)
                                            {
                                                ValidateMsgSeq vdmMsgSeqExitMode1 = new ValidateMsgSeq(VDM_CMD.Exit_Mode, VDM_CMD_Type.Initiator, true, 0,
                                                    SOP_TYPE.SOP, 0, MsgType.Data_Display_Port_Status);

                                                // The Exit Mode response is searched from one past
                                                // its request. Its indexes do not feed back into
                                                // iNextValidGlobalIndex.
                                                PDMessage vdmResMsgExitMode1 = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(msgList,
                                                    vdmReqMsgExitMode1.MsgInd + 1, vdmMsgSeqExitMode1, out iLastValidGlobalIndexVDMSeq1, true, true);

                                                if (vdmResMsgExitMode1 != null)
                                                {
                                                    if (vdmResMsgExitMode1.vdmCmd == VDM_CMD.Exit_Mode && vdmResMsgExitMode1.vdmCmdType == VDM_CMD_Type.RespACK)
                                                    {
                                                        tempTestObj.UpdateTestResult(TestResult.Pass);

                                                        // This early return skips the final assignment. The
                                                        // cursor still points at the Enter Mode response,
                                                        // because the Exit Mode positions were never copied
                                                        // into it.
                                                        iLastValidGlobalIndex = msgList[iNextValidGlobalIndex].ActualGlobalIndex;

                                                        return tempTestObj;
                                                    }

                                                    // Any Exit Mode response other than ACK fails and
                                                    // names the message type received.
                                                    tempTestObj.UpdateTestResult(TestResult.Fail);
                                                    tempTestObj.UpdateTestDesc("PUT responded with " + ObjFuncHelper.GetMessageType(vdmResMsgExitMode1) + " for exit mode");
                                                }
                                                else
                                                {
                                                    tempTestObj.UpdateTestResult(TestResult.Fail);
                                                    tempTestObj.UpdateTestDesc("PUT did not responded for exit mode");
                                                }
                                            }
                                            else
                                            {
                                                tempTestObj.UpdateTestResult(TestResult.NotExecuted);
                                                tempTestObj.UpdateTestDesc("Tester initiates " + ObjFuncHelper.GetMessageType(vdmReqMsgExitMode1) + " after enter mode");
                                            }

                                        }

                                    }
                                    else
                                    {
                                        // Any other command or type in the Enter Mode response
                                        // ends the single attempt without a result, so the check
                                        // below records Fail.
                                        continue;
                                    }
                                }
                                else
                                {
                                    tempTestObj.UpdateTestResult(TestResult.Fail);
                                    tempTestObj.UpdateTestDesc("DUT failed to respond for Enter mode");
                                    break;
                                }
                            }
                            else
                            {
                                tempTestObj.UpdateTestResult(TestResult.NotExecuted);
                                tempTestObj.UpdateTestDesc("Tester failed to send Enter mode");
                                break;
                            }
                        }
                    }
                    // Every path through the loop that did not return Pass ends here as Fail. For
                    // example, "Tester failed to send Enter mode" starts as NotExecuted and is
                    // overwritten to Fail, with a second description line added.
                    if (tempTestObj.TestResult != TestResult.Pass)
                    {
                        tempTestObj.UpdateTestResult(TestResult.Fail);
                        tempTestObj.UpdateTestDesc("PUT failed to respond with ACK for atleast one alternate mode");
                    }
                }

                // On an exception this line is skipped and iLastValidGlobalIndex keeps the
                // caller's value.
                iLastValidGlobalIndex = msgList[iNextValidGlobalIndex].ActualGlobalIndex;
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return tempTestObj;

        }

        /// <summary>
        /// Collects SVIDs from a VDM's payload.
        /// </summary>
        public List<uint> GetSVIDList(PDMessage pdMsg)
        {
            // Skips PdoList[0] and collects every non-zero ParamValue from the elements of the
            // later entries, in order. For example, entries 1 and 2 with values [5, 0] and [7, 9]
            // give [5, 7, 9]. A null message or one with no entries gives an empty list, and an
            // exception returns whatever was collected so far.
            List<uint> iSvidList = new List<uint>();

            try
            {
                if (pdMsg != null)
                {
                    if (pdMsg.PdoList.Count > 0)
                    {
                        for (int i = 1; i < pdMsg.PdoList.Count; i++)
                        {
                            for (int j = 0; j < pdMsg.PdoList[i].ElementList.Count; j++)
                            {
                                uint ParamValue = pdMsg.PdoList[i].ElementList[j].ParamValue;

                                if (ParamValue != 0)
                                {
                                    iSvidList.Add(ParamValue);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->GetSVIDList() " + ex);
                return iSvidList;
            }

            return iSvidList;
        }

        private bool DiscoverIDRespCheck(PDTestResult objDiscoverID, PDMessage respMsg, List<PDMessage> msgList, ref bool isProceedTest, ref bool bDiscSVID)
        {
            // Checks a Discover Identity response against three VIF elements and records the
            // outcome in objDiscoverID. It sets bDiscSVID and isProceedTest only through
            // ValidateDiscoverID_VDM_CommandResponse.
            bool isSuccess = true;

            string VDMcmd = VDM_CMD.Discover_ID.DeclaredName();


            try
            {
                Status? is_discov_ufp_val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported);
                Status? is_attempts_discov_val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Is_Atempts_Discov_Id_UFP_Supported);
                Status? is_discov_dfp_val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Is_Discov_Id_DFP_Supported);


                bool isVIFvalid = false;

                // Only Dont_Care is rejected here. A missing element is null, which is not
                // Dont_Care, so it falls through to the checks below.
                if(is_discov_ufp_val == Status.Dont_Care || is_discov_dfp_val == Status.Dont_Care || is_attempts_discov_val == Status.Dont_Care)
                {
                    objDiscoverID.UpdateTestResult(TestResult.Fail);
                    objDiscoverID.UpdateTestDesc(string.Format("Check the VIF field [{0},{1} and {2} ] in VIF and re-run the test case, if required", USB_PD_Module_C2_Enums.Is_Discov_Id_DFP_Supported.DeclaredName(),
                        USB_PD_Module_C2_Enums.Is_Atempts_Discov_Id_UFP_Supported.DeclaredName(), USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported.DeclaredName()));

                }
                else
                {
                    // isVIFvalid is true when at least one of the three elements is Yes, and false
                    // when none is.
                    if((is_attempts_discov_val == Status.Yes || is_discov_dfp_val == Status.Yes) || is_discov_ufp_val == Status.Yes)
                    {
                        isVIFvalid = true;
                    }         
                    else
                    {
                        isVIFvalid = false;
                    }

                    // A null response fails, and the message lists the three VIF values.
                    if (respMsg == null)
                    {
                        objDiscoverID.UpdateTestResult(TestResult.Fail);
                        objDiscoverID.UpdateTestDesc(string.Format("{0} ignored the response message for {1}. ", OriginType.Responder.DeclaredName(), VDMcmd) +
                            "VIF field value are : " + string.Format("{0} = {1}, ", USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported.DeclaredName(), is_discov_ufp_val?.DeclaredName()) +
                            string.Format("{0} = {1}, ", USB_PD_Module_C2_Enums.Is_Atempts_Discov_Id_UFP_Supported.DeclaredName(), is_attempts_discov_val?.DeclaredName()) +
                            string.Format("{0} = {1}.", USB_PD_Module_C2_Enums.Is_Discov_Id_DFP_Supported.DeclaredName(), is_discov_dfp_val?.DeclaredName()));

                        isSuccess = false;
                    }
                    else
                    {
                        switch (respMsg.msgType)
                        {
                            // Not_Supported passes only when none of the three elements is Yes.
                            // For example, with all three set to No it passes; with DFP set to Yes
                            // it fails.
                            case MsgType.Not_Supported:
                                if (!isVIFvalid)
                                {
                                    objDiscoverID.UpdateTestResult(TestResult.Pass);
                                    objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} for {2} at protocol index {3}", OriginType.Responder.DeclaredName(), MsgType.Not_Supported.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));
                                }
                                else
                                {
                                    objDiscoverID.UpdateTestResult(TestResult.Fail);
                                    objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} the response message for {2} at protocol index {3}. ", OriginType.Responder.DeclaredName(), MsgType.Not_Supported.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex) +
                                       "VIF field value are : " + string.Format("{0} = {1}, ", USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported.DeclaredName(), is_discov_ufp_val?.DeclaredName()) +
                                       string.Format("{0} = {1}, ", USB_PD_Module_C2_Enums.Is_Atempts_Discov_Id_UFP_Supported.DeclaredName(), is_attempts_discov_val?.DeclaredName()) +
                                       string.Format("{0} = {1}.", USB_PD_Module_C2_Enums.Is_Discov_Id_DFP_Supported.DeclaredName(), is_discov_dfp_val?.DeclaredName()));

                                    isSuccess = false;
                                }
                                break;

                            case MsgType.Data_Vendor_Defined:
                                // isVIFvalid goes into the parameter called
                                // supportsStructuredVDMs, and the two flags are passed through by
                                // ref.
                                isSuccess = ValidateDiscoverID_VDM_CommandResponse(objDiscoverID, respMsg, msgList, isVIFvalid, is_discov_ufp_val, is_attempts_discov_val, is_discov_dfp_val, VDMcmd, ref isProceedTest, ref bDiscSVID);
                                break;

                            default:
                                // Any other message type is reported as a failure with its name
                                // and protocol index.
                                objDiscoverID.UpdateTestResult(TestResult.Fail);
                                objDiscoverID.UpdateTestDesc(string.Format("{0} responded with {1} for the Tester initiated {2} at protocol index {3}", OriginType.Responder.DeclaredName(), respMsg.msgType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " -->>" + ex);
            }

            return isSuccess;
        }
        private bool ValidateDiscoverID_VDM_CommandResponse(PDTestResult objDiscoverID, PDMessage respMsg, List<PDMessage> msgList, bool supportsStructuredVDMs
            , Status? is_discov_ufp_val, Status? is_attempts_discov_val, Status? is_discov_dfp_val, string VDMcmd, ref bool isProceedTest, ref bool bDiscSVID)
        {
            // Checks the VDM response to Discover Identity by its command type. Only an ACK can
            // set bDiscSVID and isProceedTest.
            bool isSuccess = true;
            try
            {
                switch (respMsg.vdmCmdType)
                {
                    case VDM_CMD_Type.RespNAK:
                        // NAK passes only when Is_Discov_Id_UFP_Supported is No and at least one
                        // of the three elements is Yes. For example, UFP No with DFP Yes passes,
                        // and all three No fails.
                        if (is_discov_ufp_val == Status.No && supportsStructuredVDMs)
                        {
                            objDiscoverID.UpdateTestResult(TestResult.Pass);
                            objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} for{2} at protocol index {3}.", OriginType.Responder.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            objDiscoverID.UpdateTestResult(TestResult.Fail);
                            objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} the response message for {2} at protocol index {3} and ", OriginType.Responder.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex) +
                             "VIF field value are : " + string.Format("{0} = {1}, ", USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported.DeclaredName(), is_discov_ufp_val?.DeclaredName()) +
                             string.Format("{0} = {1}, ", USB_PD_Module_C2_Enums.Is_Atempts_Discov_Id_UFP_Supported.DeclaredName(), is_attempts_discov_val?.DeclaredName()) +
                             string.Format("{0} = {1}.", USB_PD_Module_C2_Enums.Is_Discov_Id_DFP_Supported.DeclaredName(), is_discov_dfp_val?.DeclaredName()));

                            isSuccess = false;
                        }
                        break;

                    case VDM_CMD_Type.Busy:
                        bool isResend = true;

                        // CheckBusy_Count returns false when Busy kept coming back through the
                        // retry limit, which this branch reports as Fail.
                        isResend = CheckBusy_Count(objDiscoverID, respMsg, msgList);

                        if (!isResend)
                        {
                            objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} {2} {3} for {4} at protocol index {5} and Tester has resent Discover Identity Command for {6} times.",
                                OriginType.Responder.DeclaredName(), respMsg.msgType.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex, PDSpecLimits.nBusyCount));

                            objDiscoverID.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} {2} {3} for {4} at protocol index {5}.",
                                OriginType.Responder.DeclaredName(), respMsg.msgType.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));

                            objDiscoverID.UpdateTestResult(TestResult.Pass);
                        }

                        break;

                    case VDM_CMD_Type.RespACK:
                        // An ACK fails when the VIF says UFP Discover Identity is not supported.
                        if (is_discov_ufp_val == Status.No)
                        {
                            objDiscoverID.UpdateTestResult(TestResult.Fail);
                            objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} for {2} at the protocol index  {3}", OriginType.Responder.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex) +
                                string.Format(" but {0} :", USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported.DeclaredName()) + is_discov_ufp_val?.DeclaredName());
                            isSuccess = false;
                        }
                        else
                        {
                            objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} for {2} and {3} : {4} at protocol index {5}.", OriginType.Responder.DeclaredName(),
                                respMsg.vdmCmdType.DeclaredName(), VDMcmd, USB_PD_Module_C2_Enums.Is_Discov_Id_UFP_Supported.DeclaredName(), is_discov_ufp_val?.DeclaredName(), respMsg.ActualGlobalIndex));

                            PDOElement model_oper_field = null;
                            // Model_Opera_Supported is read from the ACK payload; only a present
                            // field equal to 1 starts the SVID stage.
                            bool checkValidField = SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(respMsg.PdoList, PDOEnum.Model_Opera_Supported, out model_oper_field);

                            if (checkValidField && model_oper_field != null && model_oper_field.DecValue == 1)
                            {
                                Status? dcsModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DCS_Model);
                                Status? SOP_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Is_Discov_ID_Resp_ACK_Not_Sent_SOPPrime);

                                // Pass needs both DCS_Model and
                                // Is_Discov_ID_Resp_ACK_Not_Sent_SOPPrime to be Yes. Any other
                                // value, including null, fails.
                                TestResult result = dcsModel == Status.Yes && SOP_Status == Status.Yes ? TestResult.Pass : TestResult.Fail;

                                objDiscoverID.UpdateTestResult(result);
                                objDiscoverID.UpdateTestDesc(string.Format("[{0}]{1} field set to {2}", result.DeclaredName(), USB_PD_Module_C2_Enums.DCS_Model.DeclaredName(), dcsModel?.DeclaredName()));
                                objDiscoverID.UpdateTestDesc(string.Format("[{0}]{1} field set to {2}", result.DeclaredName(), USB_PD_Module_C2_Enums.Is_Discov_ID_Resp_ACK_Not_Sent_SOPPrime.DeclaredName(), SOP_Status?.DeclaredName()));

                                // Both flags are set even when the result above is Fail, so
                                // Discover SVIDs and the later steps still run.
                                bDiscSVID = true;
                                isProceedTest = true;
                            }
                            else
                            {
                                // An ACK without modal operation passes but leaves both flags
                                // false, so Validate leaves out steps 9 to 27.
                                objDiscoverID.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        break;

                    default:
                        objDiscoverID.UpdateTestResult(TestResult.Fail);
                        objDiscoverID.UpdateTestDesc(string.Format("{0} sent {1} for {2} at protocol index {3}.", OriginType.Responder.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));
                        isSuccess = false;
                        break;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " -->>" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Checks the Discover SVIDs response against DCS_Model. A missing or Dont_Care value fails
        /// before the response is looked at.
        /// </summary>
        private bool DiscoverSVIDRespCheck(PDTestResult objSVIDCheck, PDMessage respMsg, List<PDMessage> msgList)
        {
            bool isSuccess = true;

            string VDMcmd = string.Format("{0}", VDM_CMD.Discover_SVIDs.DeclaredName());

            try
            {
                // The type pattern matches only a non-null Status, so a missing DCS_Model element
                // takes the else branch.
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DCS_Model) is Status modalOprSupported)
                {
                    if (modalOprSupported == Status.Dont_Care)
                    {
                        objSVIDCheck.UpdateTestDesc("Check the " + string.Format("{0}", USB_PD_Module_C2_Enums.DCS_Model.DeclaredName()) + " in VIF");

                        objSVIDCheck.UpdateTestResult(TestResult.Fail);

                        isSuccess = false;

                        return isSuccess;
                    }
                    else
                    {

                        if (respMsg == null)
                        {
                            // Not reached from Validate_DiscoverID_SVID, which calls this only
                            // with a non-null response, but it handles a null response as Fail.
                            objSVIDCheck.UpdateTestDesc(string.Format("{0} ignored the response message for {1}", OriginType.Responder.DeclaredName(), VDMcmd));

                            objSVIDCheck.UpdateTestResult(TestResult.Fail);

                            isSuccess = false;
                        }
                        else
                        {
                            switch (respMsg.msgType)
                            {
                                case MsgType.Not_Supported:

                                    // Not_Supported always fails for Discover SVIDs, whatever
                                    // DCS_Model says.
                                    objSVIDCheck.UpdateTestResult(TestResult.Fail);
                                    objSVIDCheck.UpdateTestDesc(string.Format("{0} sent {1} for {2} at protocol index {3}", OriginType.Responder.DeclaredName(), MsgType.Not_Supported.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));

                                    isSuccess = false;
                                    break;

                                case MsgType.Data_Vendor_Defined:
                                    // modalOprSupported is known to be Yes or No here, never
                                    // Dont_Care.
                                    isSuccess = ValidateSVID_VDM_CommandResponse(objSVIDCheck, respMsg, msgList, modalOprSupported, VDMcmd);
                                    break;

                                default:
                                    objSVIDCheck.UpdateTestResult(TestResult.Fail);
                                    objSVIDCheck.UpdateTestDesc(string.Format("Unexpected message type {0} received for {1} at protocol index {2}.", respMsg.msgType.DeclaredName(), VDMcmd, respMsg.ActualGlobalIndex));

                                    isSuccess = false;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    objSVIDCheck.UpdateTestDesc("Check the " + string.Format("{0}", USB_PD_Module_C2_Enums.DCS_Model.DeclaredName()) + " in VIF");

                    objSVIDCheck.UpdateTestResult(TestResult.Fail);

                    isSuccess = false;

                    return isSuccess;
                }

                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DiscoverSVIDRespCheck -->>" + ex);
            }

            return isSuccess;

        }

        /// <summary>
        /// Checks the Discover SVIDs VDM response by command type against DCS_Model.
        /// </summary>
        private bool ValidateSVID_VDM_CommandResponse(PDTestResult objSVIDCheck, PDMessage respMsg, List<PDMessage> msgList, Status modalOprSupported, string VDMCMD)
        {
            bool isSuccess = true;
            try
            {
                switch (respMsg.vdmCmdType)
                {

                    case VDM_CMD_Type.RespNAK:
                        objSVIDCheck.UpdateTestDesc(string.Format("{0} sent {1} {2} {3} for {4} and {5} in VIF is {6} at protocol index {7}.", OriginType.Responder.DeclaredName(),
                                    respMsg.msgType.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMCMD, USB_PD_Module_C2_Enums.DCS_Model.DeclaredName(), modalOprSupported.DeclaredName(), respMsg.ActualGlobalIndex));

                        // NAK passes only when DCS_Model is No.
                        isSuccess = modalOprSupported == Status.No;
                        
                        objSVIDCheck.UpdateTestResult(isSuccess ? TestResult.Pass : TestResult.Fail);
                        break;

                    case VDM_CMD_Type.Busy:
                        bool isResend = true;

                        // The busy check replays Discover_ID request sequences even though this
                        // branch handles a Discover SVIDs response.
                        isResend = CheckBusy_Count(objSVIDCheck, respMsg, msgList);

                        if (isResend)
                        {
                            objSVIDCheck.UpdateTestResult(TestResult.Pass);
                            objSVIDCheck.UpdateTestDesc(string.Format("{0} sent {1} for {2} at protocol index {3}.", OriginType.Responder.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMCMD, respMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            objSVIDCheck.UpdateTestDesc(string.Format("{0} sent {1} {2} {3} for {4} at protocol index {5} and Tester has resent Discover Identity Command for {6} times.",
                                OriginType.Responder.DeclaredName(), respMsg.msgType.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMCMD, respMsg.ActualGlobalIndex, PDSpecLimits.nBusyCount));

                            objSVIDCheck.UpdateTestResult(TestResult.Fail);
                        }
                        break;

                    case VDM_CMD_Type.RespACK:
                        objSVIDCheck.UpdateTestDesc(string.Format("{0} sent {1} for {2} and {3} in VIF is {4} at protocol index {5}.", OriginType.Responder.DeclaredName(),
                                respMsg.vdmCmdType.DeclaredName(), VDMCMD, USB_PD_Module_C2_Enums.DCS_Model.DeclaredName(), modalOprSupported.DeclaredName(), respMsg.ActualGlobalIndex));

                        // ACK passes only when DCS_Model is Yes, the reverse of the NAK rule
                        // above.
                        isSuccess = modalOprSupported == Status.Yes;

                        objSVIDCheck.UpdateTestResult(isSuccess ? TestResult.Pass : TestResult.Fail);
                        break;

                    default:
                        // Any other command type fails and names it.
                        objSVIDCheck.UpdateTestResult(TestResult.Fail);
                        objSVIDCheck.UpdateTestDesc(string.Format("{0} sent {1} for {2} at protocol index {3}.", OriginType.Responder.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), VDMCMD, respMsg.ActualGlobalIndex));
                        
                        isSuccess = false;
                        break;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " -->>" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Counts how many times the request and this response repeat in order. It returns false
        /// once the count reaches nBusyCount, and true if the series stops sooner or an exception
        /// is caught.
        /// </summary>
        private bool CheckBusy_Count(PDTestResult objTest, PDMessage vdmResMsg, List<PDMessage> msgList)
        {
            bool retValue = true;
            int indx = 0;

            try
            {
                // Checks occurrences 0 through nBusyCount inclusive. Each pass pairs a Discover_ID
                // initiator with a response of the same command and type as vdmResMsg, and the
                // loop stops at the first occurrence that does not validate.
                for (indx = 0; indx <= PDSpecLimits.nBusyCount; indx++)
                {
                    ValidateMsgSeq dsReq1 = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.Initiator, true, indx, SOP_TYPE.SOP, 0, MsgType.Data_Display_Port_Status);
                    ValidateMsgSeq dsResp1 = new ValidateMsgSeq(vdmResMsg.vdmCmd, vdmResMsg.vdmCmdType, false, indx, SOP_TYPE.SOP, 0, MsgType.Data_Display_Port_Status);

                    bool res = this.ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(objTest, msgList, dsReq1, dsResp1);

                    if (!res)
                    {
                        break;
                    }
                }

                // indx is the first occurrence that failed, or nBusyCount + 1 if none did. If
                // nBusyCount were 3, a failure at 1 gives true, while a failure at 3 or no failure
                // at all gives false.
                if (indx > PDSpecLimits.nBusyCount - 1)
                {
                    retValue = false;
                }
                else
                {
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
               // An exception leaves retValue true, so the caller treats it as a series that
               // stopped in time.
               FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return retValue;
        }

    }
}
