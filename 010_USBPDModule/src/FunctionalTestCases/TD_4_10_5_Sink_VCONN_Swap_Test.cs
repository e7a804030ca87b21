/*
 * Checks a captured USB PD trace for a sink-side VCONN swap test run under three cable conditions.
 * Configure decides from VIF fields whether the test runs at all. Validate then walks the
 * conditions in order, each anchored on a control message followed by PS_RDY, and checks it
 * against a list of protocol and voltage steps. The next condition's anchor bounds the current
 * one's search window. The position m_PDCSt_Index is carried from step to step and from condition
 * to condition. Each condition writes into its own PDTestResult, and all three are attached to the
 * test case result at the end.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using DevComponents.DotNetBar.SuperGrid;
using DevComponents.DotNetBar.SuperGrid.Style;
using System.Windows;
using USB_PDModule;
using USB_PDModule.FunctionalTestCases;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// The base FunctionalTests supplies ObjFuncHelper, ObjCommonConfi and ObjTestCaseDetails,
    /// which every method here works through.
    /// </summary>
    class TD_4_10_5_Sink_VCONN_Swap_Test : FunctionalTests
    {
        /// <summary>
        /// Holds one result per condition, named in the constructor by cable type; Validate fills
        /// them in this order and attaches all three at the end.
        /// </summary>
        PDTestResult tstResItr1 = null;
        PDTestResult tstResItr2 = null;
        PDTestResult tstResItr3 = null;

        /// <summary>
        /// Must equal the number of entries in msgTypes, because Validate reads msgTypes[counter]
        /// and msgTypes[counter + 1].
        /// </summary>
        int totalConditions = 3;
        List<MsgTypeSec> msgTypes = new List<MsgTypeSec>();

        public TD_4_10_5_Sink_VCONN_Swap_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The description strings are left empty; Validate appends the findings later.
            tstResItr1 = new PDTestResult("USB PD Passive Cable", "");
            tstResItr2 = new PDTestResult("USB PD 3.0 5A Active cable", "");
            tstResItr3 = new PDTestResult("USB4 re-driver cable", "");

            this.uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);

            // Order matters: condition i is anchored on msgTypes[i], and the entry after it marks
            // where condition i's window ends.
            msgTypes.Add(MsgTypeSec.VCS);
            msgTypes.Add(MsgTypeSec.GET_VCONN_SRC_CAP);
            msgTypes.Add(MsgTypeSec.VCONN_SWAP);
        }

        /// <summary>
        /// Returns true only when PD support is YES, VCONN_SWAP_TO_ON_SUPPORTED can be read and is
        /// YES, and the Type-C state machine is SNK or DRP; base.Configure runs only in that case.
        /// Every other path returns false and records WARNING or FAIL, except the unreadable-field
        /// path, which sets no result here.
        /// </summary>
        public override bool Configure()
        {
            bool IsAutomationEnabled = true;

            try
            {
                // A DUT without PD support gets a WARNING and returns before any other VIF field
                // is read.
                if (ObjFuncHelper.DUT_PDSupport_Status != Status.YES)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.WARNING);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"VIF field USB_PD_Support is set to {ObjFuncHelper.DUT_PDSupport_Status?.DeclaredName()}. This test is not applicable", -1, false);
                    IsAutomationEnabled = false;
                    return IsAutomationEnabled;
                }

                Status? objVConnSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_SWAP_TO_ON_SUPPORTED);
                // When the helper cannot resolve the field, automation is turned off and no
                // further result is written in this method.
                bool ret = ModuleHelper.TryGetVIFElementStatus_New(objVConnSupport, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.VCONN_SWAP_TO_ON_SUPPORTED);
                if (ret)
                {
                    if ((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP) && objVConnSupport == Status.YES)
                    {
                        base.Configure();
                    }
                    else
                    {
                        IsAutomationEnabled = false;

                        // An unloaded VIF takes precedence: the result is FAIL with the helper's
                        // VIF error text, and the mismatch messages below are not written.
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1, false);
                        }
                        else
                        {
                            // Both mismatch messages can be appended for the same DUT, and the
                            // result becomes WARNING either way.
                            if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SNK && ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to SNK or DRP", -1, false);

                            if (objVConnSupport != Status.YES)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VCONN_SWAP_TO_ON_SUPPORTED is not set to YES", -1, false);

                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.WARNING);
                        }
                    }
                }
                else
                    IsAutomationEnabled = false;
            }
            catch (Exception)
            {
                // The exception is rethrown, so the caller gets the exception rather than a return
                // value.
                IsAutomationEnabled = false;
                throw;
            }
            return IsAutomationEnabled;
        }

        /// <summary>
        /// Iterates the three conditions, builds a list of ValidationParameters per condition and
        /// folds it into that condition's result. Exceptions are only logged, so the returned
        /// object holds whatever was attached before the failure.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // The start index is -1 only before the first search. After that it keeps the last
                // anchor found, so a missing anchor leaves the search starting from the previous
                // condition's anchor.
                int m_iProfileStIndex = -1;
                int m_iProfileEnIndex = -1;
                // Passed by ref to Validate_PDC_Tester and assigned from Validate_VConn_Swap_Seq,
                // so it moves forward through the trace. It is never reset between conditions.
                int m_PDCSt_Index = 0;
                // Points at the result object of the current condition; it is switched at the
                // bottom of the loop.
                PDTestResult objFirstVconn = tstResItr1;
                for (int counter = 0; counter < totalConditions; counter++)
                {
                    MsgTypeSec curMsgType = msgTypes[counter];


                    if (m_iProfileStIndex == -1)
                        m_iProfileStIndex = 0;

                    // Searches from the start index for a control message of the current anchor
                    // type that is followed by PS_RDY.
                    PDMessage msgPDC = ObjFuncHelper.Get_Assertion_Message(m_iProfileStIndex, MsgType.CTRL_MSG, curMsgType,
                    MsgTypeSec.PS_RDY, MsgTypeSec.PS_RDY);

                    if (msgPDC != null)
                    {
                        m_iProfileStIndex = msgPDC.ActualGlobalIndex;

                        // The window ends at the next condition's anchor, searched from this
                        // anchor. For example, a VCS anchor at 120 and a GET_VCONN_SRC_CAP anchor
                        // at 480 give the window 120–480. The end is -1 for the last condition or
                        // when the next anchor is not found.
                        if (counter < totalConditions - 1)
                        {
                            MsgTypeSec curMsgType_next = msgTypes[counter + 1];
                            PDMessage msgPDC_next = ObjFuncHelper.Get_Assertion_Message(m_iProfileStIndex, MsgType.CTRL_MSG, curMsgType_next,
                            MsgTypeSec.PS_RDY, MsgTypeSec.PS_RDY);
                            if (msgPDC_next != null)
                                m_iProfileEnIndex = msgPDC_next.ActualGlobalIndex;
                            else
                                m_iProfileEnIndex = -1;
                        }
                        else
                            m_iProfileEnIndex = -1;


                        List<ValidationParameters> vListParameters = new List<ValidationParameters>();

                        // Despite the variable name, this reads VCONN_ON_SRC_SUPPORT. Its value
                        // chooses between the step 9 branch (YES) and the step 10 branch (NO); any
                        // other value adds neither.
                        Status? objVCONN_SWAP_TO_ON_SUPPORTED = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_ON_SRC_SUPPORT);
                        // A missing speed becomes NA, which fails every speed test below, so the
                        // USB-speed-dependent steps are skipped.
                        USB_SPEED m_UPDUsbSpeed = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UPD_DEVICE_USB_SPEED) ?? USB_SPEED.NA;

                        #region steps 1-5:

                        // Steps 1, 3 and 4 chain the VDM discovery messages, each expected after
                        // the previous one and with PS_RDY passed as the final argument; there is
                        // no entry labelled Step 2.
                        ProtocolParameters protocolParameter1 = new ProtocolParameters(MsgType.DATA_MSG, MsgTypeSec.VDM, MsgTypeSec.UPD_Discovery_ID, -1, -1, false, MsgTypeSec.PS_RDY);
                        vListParameters.Add(new ValidationParameters(protocolParameter1, new List<VoltageParameters>(), true, "Step - 1", 1, ""));

                        ProtocolParameters protocolParameter2 = new ProtocolParameters(MsgType.DATA_MSG, MsgTypeSec.UPD_Discovery_ID, MsgTypeSec.UPD_Mode_UFP_pins, -1, -1, false, MsgTypeSec.PS_RDY);
                        vListParameters.Add(new ValidationParameters(protocolParameter2, new List<VoltageParameters>(), true, "Step - 3", 3, ""));

                        ProtocolParameters protocolParameter3 = new ProtocolParameters(MsgType.DATA_MSG, MsgTypeSec.UPD_Mode_UFP_pins, MsgTypeSec.UPD_Mode_enter_resp, -1, -1, false, MsgTypeSec.PS_RDY);
                        vListParameters.Add(new ValidationParameters(protocolParameter3, new List<VoltageParameters>(), true, "Step - 4", 4, ""));

                        // Checks the tester controller in SINK role and advances m_PDCSt_Index
                        // past what it consumed; the returned result is recorded as step 5.
                        PDTestResult objResult = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.SINK, ref m_PDCSt_Index);
                        vListParameters.Add(new ValidationParameters(objResult, "Step - 5", 5, ""));

                        // Step 10a is added only for the non-VCS conditions, when
                        // VCONN_ON_SRC_SUPPORT is NO and the speed is USB20, USB31, USB32 or USB4.
                        if (curMsgType != MsgTypeSec.VCS && objVCONN_SWAP_TO_ON_SUPPORTED == Status.NO && (m_UPDUsbSpeed == USB_SPEED.USB20 || m_UPDUsbSpeed == USB_SPEED.USB31 || m_UPDUsbSpeed == USB_SPEED.USB32 || m_UPDUsbSpeed == USB_SPEED.USB4))
                        {
                            ProtocolParameters protocolParameter4 = new ProtocolParameters(MsgType.DATA_MSG, MsgTypeSec.UPD_Mode_enter_resp, MsgTypeSec.UPD_Status_Response, -1, -1, false, MsgTypeSec.PS_RDY);
                            vListParameters.Add(new ValidationParameters(protocolParameter4, new List<VoltageParameters>(), true, "Step - 10a", 9, ""));
                        }
                        #endregion


                        // Runs the protocol steps collected so far inside the window from the
                        // anchor to the next anchor.
                        ObjFuncHelper.VerifyTestCase(objFirstVconn, vListParameters, false, m_iProfileStIndex, m_iProfileEnIndex);


                        #region steps 6-7
                        PDTestResult objVconn = new PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                        objVconn.TestName = "PUT should start sourcing VConn before it sends a PS_RDY";

                        // Checks the VCONN-on swap sequence from the current position; the index
                        // it returns is the VCONN-on point used by every later step.
                        m_PDCSt_Index = ObjFuncHelper.Validate_VConn_Swap_Seq(ref objVconn, m_PDCSt_Index, false, true);
                        vListParameters.Add(new ValidationParameters(objVconn, "Step-6 and 7", 5, ""));
                        #endregion

                        // Keeps a copy of the VCONN-on index, because m_PDCSt_Index is reassigned
                        // in step 9a/9b. The PS_RDY search, step 9c, the VDM search and the detach
                        // check all start from this copy.
                        int iVconnEn_Index = m_PDCSt_Index;
                        List<PDMessage> lstMessages = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                        ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.PD_MSG, false, 0, SOP_TYPE.NA, 0, MsgTypeSec.PS_RDY);
                        // Finds the first PS_RDY at or after the VCONN-on index. A null result
                        // skips the two-second wait checks below.
                        PDMessage objPS_RDYMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(lstMessages, objValidateMsgSeq, iVconnEn_Index);

                        PDTestResult objVconnOff = new PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                        objVconnOff.TestName = "PUT stops sourcing VConn within tVConnOFF";

                        if (objVCONN_SWAP_TO_ON_SUPPORTED == Status.YES)
                        {

                            #region step 9a & 9b
                            // The second swap sequence is run with VCONN expected off. Its
                            // returned index is used both for the detach check and to locate
                            // msgvdm.
                            m_PDCSt_Index = ObjFuncHelper.Validate_VConn_Swap_Seq(ref objVconnOff, m_PDCSt_Index, true, true, true);

                            // May change objVconn to FAIL. That object was already added to the
                            // list as step 6/7, so the change appears in the final result.
                            DetachBetweenConsecutiveVconnSwap(m_PDCSt_Index, objVconnOff, iVconnEn_Index, objVconn);

                            vListParameters.Add(new ValidationParameters(objVconnOff, "Step-9a and b", 7, ""));
                            #endregion

                            if ((msgTypes[counter] != MsgTypeSec.VCS) && ((m_UPDUsbSpeed == USB_SPEED.USB20 || m_UPDUsbSpeed == USB_SPEED.USB31 || m_UPDUsbSpeed == USB_SPEED.USB32 || m_UPDUsbSpeed == USB_SPEED.USB4)))
                            {
                                #region step 9c
                                PDTestResult objResult_2 = new PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                                objResult_2.TestName = $"PUT sources Vconn until after the CVS transmits {MsgType.PD_MSG.DeclaredName()}";

                                // The returned index is discarded here, so m_PDCSt_Index still
                                // points at the end of step 9a/9b when msgvdm is read.
                                ObjFuncHelper.Validate_VConn_Swap_Seq(ref objResult_2, iVconnEn_Index, true, true, true, true);
                                vListParameters.Add(new ValidationParameters(objResult_2, "Step-9c", 8, ""));

                                // Indexes the list by position using m_PDCSt_Index. An
                                // out-of-range value throws; the outer catch logs it, and the
                                // remaining conditions and the AddTest calls are skipped.
                                PDMessage msgvdm = lstMessages[m_PDCSt_Index];

                                if (objPS_RDYMsg != null && msgvdm != null)
                                {
                                    PDTestResult objResult_3 = new PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                                    objResult_3.TestName = "PUT wait for 2 sec";

                                    // Measures the gap from the end of PS_RDY to this message. For
                                    // example, a stop time of 3.0 and a start of 5.0 give 2.0,
                                    // which is at least 1.9, so NOT_APPLICABLE; a start of 4.2
                                    // gives 1.2, so PASS.
                                    double d = msgvdm.dStartTime - objPS_RDYMsg.dStopTime;

                                    if (d >= 1.9)
                                    {
                                        objResult_3.UpdateTestResult(TestResult.NOT_APPLICABLE);
                                        objResult_3.UpdateTestDesc($"PUT supports USB 3.2 data: CVS waits 2s. measured from protocol index {objPS_RDYMsg.ActualGlobalIndex}", -1, false);
                                    }
                                    else
                                    {
                                        objResult_3.UpdateTestResult(TestResult.PASS);
                                        objResult_3.UpdateTestDesc($"PUT supports USB 3.2 data: CVS waits not wait for 2s. measured from protocol index {objPS_RDYMsg.ActualGlobalIndex}", -1, false);
                                    }


                                    vListParameters.Add(new ValidationParameters(objResult_3, "Step-8", 6, ""));
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            if (objVCONN_SWAP_TO_ON_SUPPORTED == Status.NO)
                            {
                                if ((msgTypes[counter] != MsgTypeSec.VCS) && (m_UPDUsbSpeed == USB_SPEED.USB20 || m_UPDUsbSpeed == USB_SPEED.USB31 || m_UPDUsbSpeed == USB_SPEED.USB32 || m_UPDUsbSpeed == USB_SPEED.USB4))
                                {
                                    #region step 9c
                                    PDTestResult objResult_2 = new PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                                    objResult_2.TestName = $"PUT sourced Vconn until after CVS transitions to Disabled";


                                    // The helper picks whether VCONN or the active CC line is
                                    // measured.
                                    var ActiveCCorVConn = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                                    ValidateMsgSeq objValidateSequence = new ValidateMsgSeq(MsgType.DATA_MSG, true, 0, SOP_TYPE.VDM, 0, MsgTypeSec.VDM);
                                    // Finds the first VDM data message at or after the VCONN-on
                                    // index; the message that follows it is treated as the
                                    // transition to Disabled.
                                    PDMessage UfpPins = ObjCommonConfi.objHelper.GetPDMsgFromList(lstMessages, objValidateSequence, iVconnEn_Index);

                                    // The message right after the VDM is taken. It is null when no
                                    // VDM is found or the VDM is the last captured message, and
                                    // the list bound is checked first.
                                    PDMessage msgDisabled = (UfpPins != null && UfpPins.ActualGlobalIndex + 1 < lstMessages.Count) ? lstMessages[UfpPins.ActualGlobalIndex + 1] : null;

                                    if (UfpPins != null)
                                    {
                                        // Step 10b checks the average voltage on that line, from
                                        // the VDM start over a tVCONNOFF_Max/1000 window, against
                                        // the range 0 to VConn_Min_V.
                                        ObjFuncHelper.ValidateLSADCVoltage(ref objVconnOff, ActiveCCorVConn, UfpPins.dStartTime, PDSpecLimits.tVCONNOFF_Max / 1000, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG, true);
                                        vListParameters.Add(new ValidationParameters(objVconnOff, "Stpe-10b", 10, ""));

                                        if (msgDisabled != null)
                                        {
                                            // The gap from the VDM stop to the next message start
                                            // sets the window for step 10c. Over that window, from
                                            // the VDM start, the voltage must stay between
                                            // VConn_Min_V and VConn_Max_V.
                                            double d_disable = msgDisabled.dStartTime - UfpPins.dStopTime;
                                            ObjFuncHelper.ValidateLSADCVoltage(ref objResult_2, ActiveCCorVConn, UfpPins.dStartTime, d_disable, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG, true);
                                            vListParameters.Add(new ValidationParameters(objResult_2, "Stpe-10c", 11, ""));
                                        }
                                        else
                                        {
                                            objResult_2.UpdateTestResult(TestResult.FAIL);
                                            objResult_2.UpdateTestDesc("CVS transitions didn't go to detach state", -1, false);
                                            vListParameters.Add(new ValidationParameters(objResult_2, "Stpe-10c", 11, ""));
                                        }

                                        if (objPS_RDYMsg != null)
                                        {
                                            PDTestResult objResult_3 = new PDTestResult(TestCaseHelper.TestValidationPriority.HIGH);
                                            objResult_3.TestName = "PUT wait for 2 sec";

                                            // The same 1.9 threshold as in step 9 is used, but
                                            // measured from PS_RDY to the VDM start.
                                            double d = UfpPins.dStartTime - objPS_RDYMsg.dStopTime;

                                            if (d >= 1.9)
                                            {
                                                objResult_3.UpdateTestResult(TestResult.NOT_APPLICABLE);
                                                objResult_3.UpdateTestDesc($"PUT supports USB 3.2 data: CVS waits 2s. measured from protocol index {objPS_RDYMsg.ActualGlobalIndex}", -1, false);
                                            }
                                            else
                                            {
                                                objResult_3.UpdateTestResult(TestResult.PASS);
                                                objResult_3.UpdateTestDesc($"PUT supports USB 3.2 data: CVS waits not wait for 2s. measured from protocol index {objPS_RDYMsg.ActualGlobalIndex}", -1, false);
                                            }


                                            vListParameters.Add(new ValidationParameters(objResult_3, "Step-8", 6, ""));
                                        }

                                    }
                                    else
                                    {
                                        // Without a VDM, only step 10b is recorded as FAIL; step
                                        // 10c and the wait check are not added for this condition.
                                        objVconnOff.UpdateTestResult(TestResult.FAIL);
                                        objVconnOff.UpdateTestDesc("CVS transitions didn't go to Disable state", -1, false);
                                        vListParameters.Add(new ValidationParameters(objVconnOff, "Stpe-10b", 10, ""));
                                    }



                                    #endregion
                                }
                                else
                                {
                                    // VCS conditions and unsupported or unknown speeds record step
                                    // 10 as NOT_APPLICABLE, naming the anchor type.
                                    objVconnOff.UpdateTestResult(TestResult.NOT_APPLICABLE);
                                    objVconnOff.UpdateTestDesc("PUT not supports USB 3.2 data for conditions " + msgTypes[counter].DeclaredName(), -1, false);
                                    vListParameters.Add(new ValidationParameters(objVconnOff, "Stpe-10", 10, ""));
                                }
                            }
                        }

                        // Folds every entry gathered for this condition into its result, including
                        // those added after VerifyTestCase ran.
                        ObjFuncHelper.UpdateTestResult(objFirstVconn, vListParameters, true);
                    }
                    else
                    {
                        // With no anchor, the condition gets a FAIL under a numbered name, and the
                        // start index keeps its previous value.
                        objFirstVconn.TestName = "condition " + (counter + 1);
                        objFirstVconn.UpdateTestResult(TestResult.FAIL);
                        objFirstVconn.UpdateTestDesc("Captures for this condition is missing", -1, false);

                    }

                    // After the first condition the second result is used; after the second and
                    // third, the third. The last reassignment has no further use.
                    if (counter == 0)
                        objFirstVconn = tstResItr2;
                    else
                        objFirstVconn = tstResItr3;


                }



                // All three results are attached, including failed ones, in condition order.
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr1);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr2);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr3);

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so a failure midway returns the case result
                // without the three condition results.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Acts only when the VCONN-on check applied and the VCONN-off check came out
        /// NOT_APPLICABLE. It then fails the on result if any message between the two swaps shows
        /// the present state RA_Detach, Disabled or ErrorRecovery.
        /// </summary>
        private void DetachBetweenConsecutiveVconnSwap(int iPDCStIndex, PDTestResult objVConnOff, int iFirstVconnIndex, PDTestResult objVConnON)
        {
            try
            {
                if (objVConnON.TestResult != TestResult.NOT_APPLICABLE && objVConnOff.TestResult == TestResult.NOT_APPLICABLE)
                {
                    PDMessage msgFrstVconn = null;

                    // Messages are matched by MsgInd here, whereas Validate reads lstMessages by
                    // list position.
                    msgFrstVconn = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.MsgInd == iFirstVconnIndex);

                    PDMessage msgSecondVconn = null;

                    msgSecondVconn = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.MsgInd == iPDCStIndex);

                    if (msgSecondVconn != null && msgFrstVconn != null)
                    {
                        // Comparing start times strictly excludes the two swap messages
                        // themselves. The first matching message is enough to fail the result.
                        PDMessage msgRAAttach = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (x.fsmState_Present == MsgTypeSec.RA_Detach || x.fsmState_Present == MsgTypeSec.Disabled || x.fsmState_Present == MsgTypeSec.ErrorRecovery) && (x.dStartTime > msgFrstVconn.dStartTime && x.dStartTime < msgSecondVconn.dStartTime));

                        if (msgRAAttach != null)
                        {
                            // Sets the fields directly, which replaces the earlier description
                            // instead of appending to it.
                            objVConnON.TestResult = TestResult.FAIL;
                            objVConnON.TestDesc = "Unexpected detach between first and second Vconn swap";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and leave both results unchanged, so Validate continues with
                // the next step.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
