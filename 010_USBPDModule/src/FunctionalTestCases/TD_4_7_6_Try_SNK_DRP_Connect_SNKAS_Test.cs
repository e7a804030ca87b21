/*
 * Checks a captured Type-C trace from a DRP device that claims Try.SNK support, walking through an
 * expected sequence of state-machine transitions, control messages and PD contract checks.
 * Configure decides whether the case can run at all, based on the state machine type and one VIF
 * field. Validate chains searches through the port A message list, with each search starting from
 * the index where the previous one matched, and collects one result object per step in a shared
 * list. Timing checks compare the start times of matched messages. ValStp_9_11 stores a message
 * and a list position in fields that the final Step-19A check reads, so it must run before that
 * check; the collected list is then applied to the test case result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using VIFModuleNamespace_USB_PD_C2;
using static VIFModuleNamespace_USB_PD_C2.VIFModuleNamespace_USB_PD;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Receives the case details, the common tester configuration and the functional helper through
    /// its constructor and passes them to FunctionalTests; Configure gates the run and Validate
    /// grades the trace.
    /// </summary>
    internal class TD_4_7_6_Try_SNK_DRP_Connect_SNKAS_Test : FunctionalTests
    {
        private int InternalTestId;

        /// <summary>
        /// Holds step results in the order they were judged, each with a step label and a
        /// TestValIndex. It is created once in the constructor, filled by Validate and ValStp_9_11,
        /// and handed to VerifyTestCase and UpdateTestResult.
        /// </summary>
        private List<ValidationParameters> listValidationParameters = null;

        /// <summary>
        /// Message where the accessory device discovery state moves to Try.SNK. It is set only when
        /// IS_VCONN_POWERED_ACCESSORY is No and that transition passes, and it is the lower bound
        /// of the Step-19A SOP search.
        /// </summary>
        private PDMessage msgStep_18A = null;
        
        /// <summary>
        /// Message where Try.SNK moves to Attached.SNK, set by ValStp_9_11. It is the upper bound
        /// of the Step-19A SOP search and the end point of its timing, and it stays null when that
        /// transition did not pass.
        /// </summary>
        private PDMessage msgStep19Pkt = null;

        /// <summary>
        /// Position in listValidationParameters of the result that the Step-19A timing check writes
        /// to; -1 means ValStp_9_11 never reached the line that sets it.
        /// </summary>
        private int iLstStep19Ele = -1;

        public TD_4_7_6_Try_SNK_DRP_Connect_SNKAS_Test(TestCaseDetails objTestCaseDetails,
                                        PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // These base-class flags enable data-line and data-line-cease validation and turn off
            // KGD host handling and automated data enumeration for this case.
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            listValidationParameters = new List<ValidationParameters>();
            // Stores the ratio that ModuleHelper returns for these fixed arguments in the
            // base-class field.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        /// <summary>
        /// Returns true only when the state machine is DRP and TYPE_C_IMPLEMENTS_TRY_SNK reads Yes,
        /// and only then does base configuration run. Each refusal path writes its own verdict and
        /// description to the test result before returning false.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                // A non-DRP state machine makes the case not applicable, so the verdict is Skip
                // rather than Fail and the VIF is not read.
                if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Skip);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP", -1, false);
                    bRetVal = false;
                    return bRetVal;
                }
                // The VIF element is a nullable Status, so Yes, No and an unset value are all
                // possible here.
                Status? implementsTrySnkStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(
                       USB_PD_Module_C2_Enums.CNTRL_TYPE_C_IMPLEMENTS_TRY_SNK);
                // When the helper rejects the element it has already been given the test result
                // object to report into, so this path only returns false.
                if (!ModuleHelper.TryGetVIFElementStatus_New(implementsTrySnkStatus,
                       ObjTestCaseDetails.TestResultObject,
                       USB_PD_Module_C2_Enums.CNTRL_TYPE_C_IMPLEMENTS_TRY_SNK, true))
                {
                    bRetVal = false;
                    return bRetVal;
                }
                // A null status also lands here, since a null Status? never equals Status.Yes.
                if(implementsTrySnkStatus != Status.Yes)
                {
                    bRetVal = false;
                    // No VIF loaded means the answer is unknown, so the case is Invalid with the
                    // helper's VIF error text. A loaded VIF that says anything other than Yes
                    // means Try.SNK is not claimed, so the case is skipped.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Invalid);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Skip);
                        if (implementsTrySnkStatus != Status.Yes)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES", -1, false);
                    }
                    return bRetVal;
                }
                // Runs only after both gates have passed.
                base.Configure();
            }
            catch (Exception)
            {
                bRetVal = false;
                // Rethrows so the caller sees the original exception; the flag is never returned
                // on this path.
                throw;
            }
            return bRetVal;
        }


        /// <summary>
        /// Each Validate_Test_Step call takes iPrevInd as its search start and returns the index it
        /// ends on, so the steps must stay in this order: moving one shifts where every later
        /// search begins. Exceptions are logged and swallowed, and the result object is returned as
        /// it stands, so a throw before the final UpdateTestResult leaves the collected steps
        /// unapplied.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // Starting at zero makes the first search cover the trace from its beginning.
                int iPrevInd = 0;

                #region Step-1
                PDTestResult tstObj_1 = new PDTestResult("FSM transition from disabled to unattahced.SNK");
                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_1, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Disabled, MsgTypeSec.Type_C_Unattached_SNK);
                PDMessage msgStep1Pkt = null;
                // Reading the packet only on Pass keeps msgStep1Pkt null when the step did not
                // match, and the time-difference check below relies on that.
                if (tstObj_1.TestResult == TestResult.Pass)
                {
                    msgStep1Pkt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iPrevInd];
                }
                listValidationParameters.Add(new ValidationParameters(tstObj_1, "Step-1", TestValIndex.id_1));
                #endregion Step-1
                #region Step-2,3,4

                PDTestResult tstObj_234 = new PDTestResult("FSM transition from unattahced.SNK to AttachWait.SNK");

                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_234, true, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Unattached_SNK, MsgTypeSec.Type_C_AttachWait_SNK);
                PDMessage msgStep234Pkt = null;
                if (tstObj_234.TestResult == TestResult.Pass)
                {
                    msgStep234Pkt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iPrevInd];
                }
                listValidationParameters.Add(new ValidationParameters(tstObj_234, "Step-[2-4]", TestValIndex.id_1));

                #region Validate time diff- Step-[2-4] pkt and Step-1 pkt

                // Upper bound for the gap from the Step-1 packet to the AttachWait.SNK packet: 5
                // plus the maximum DRP duty cycle times the maximum tDRP. For example, a duty
                // cycle of 0.7 and a tDRP of 100 give a window of 0 to 75.
                double dcCC_RpDuration_OE_Min = 5 +
                                PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;

                // Both packets exist only when both steps passed, so the gap is checked only then.
                if (tstObj_1.TestResult == TestResult.Pass && tstObj_234.TestResult == TestResult.Pass)
                {
                    ObjFuncHelper.ValidateTimeDiff(tstObj_234, msgStep1Pkt, msgStep234Pkt,
                        0, dcCC_RpDuration_OE_Min);
                }
                #endregion Validate time diff- Step-[2-4] pkt and Step-1 pkt
                #endregion  Step-2,3,4

                #region Step5

                PDTestResult tstObj_5 = new PDTestResult("FSM transition from AttachWait.SNK to Unattached.SNK");

                // Both outcomes are searched from the same start index: the expected return to
                // Unattached.SNK and the wrong move on to Attached.SNK.
                PDMessage msgStep234Ast = ObjFuncHelper.Get_Assertion_Message(iPrevInd, MsgType.UnChunkedExtenedMessage,
                    MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_AttachWait_SNK, MsgTypeSec.Type_C_Unattached_SNK);
                PDMessage msgStep5Ast = ObjFuncHelper.Get_Assertion_Message(iPrevInd, MsgType.UnChunkedExtenedMessage,
                    MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_AttachWait_SNK, MsgTypeSec.Type_C_Attached_SNK);
                // The expected transition wins when both are present. The search start then moves
                // to that message and the step passes, with ProtCaptureIndex offset by the
                // helper's iProtCaptureIndex.
                if (msgStep234Ast != null)
                {
                    iPrevInd = msgStep234Ast.ActualGlobalIndex;
                    tstObj_5.ProtCaptureIndex = iPrevInd + ObjFuncHelper.iProtCaptureIndex;
                    tstObj_5.UpdateTestResult(TestResult.Pass);

                    if (tstObj_234.TestResult == TestResult.Pass)
                    {
                        // The dwell in AttachWait.SNK, measured from the Steps 2-4 packet, must
                        // lie between tCCDebounce_Min and tCCDebounce_Max plus 100.
                        ObjFuncHelper.ValidateTimeDiff(tstObj_5, msgStep234Pkt, msgStep234Ast,
                            PDSpecLimits.tCCDebounce_Min, PDSpecLimits.tCCDebounce_Max + 100);
                    }

                }
                else if (msgStep5Ast != null)
                {
                    // Reaching Attached.SNK instead of Unattached.SNK fails the step at that
                    // message.
                    iPrevInd = msgStep5Ast.ActualGlobalIndex;
                    tstObj_5.ProtCaptureIndex = iPrevInd + ObjFuncHelper.iProtCaptureIndex;
                    tstObj_5.UpdateTestResult(TestResult.Fail);
                    tstObj_5.UpdateTestDesc("PUT failed to remove Rp and assert Rd");
                }
                else
                {
                    // When neither transition is found the step cannot be judged, so it is Invalid
                    // and iPrevInd stays where Steps 2-4 ended.
                    tstObj_5.UpdateTestResult(TestResult.Invalid);
                    tstObj_5.UpdateTestDesc("Unexpected sequence");
                }

                listValidationParameters.Add(new ValidationParameters(tstObj_5, "Step-5", TestValIndex.id_1));

                #endregion Step5

                #region Step6

                PDTestResult tstObj_6 = new PDTestResult("FSM transition from unattahced.SNK to Unattached.Accessory");
                // Searches from the Step-5 message, or from the Steps 2-4 end when Step 5 was
                // Invalid, for Unattached.SNK to Unattached.Accessory.
                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_6, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Unattached_SNK, MsgTypeSec.Type_C_UnattachedAccessory);
                PDMessage msgStep6Pkt = null;
                if (tstObj_6.TestResult == TestResult.Pass)
                    msgStep6Pkt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iPrevInd];

                #region Validate time diff- Step-6 pkt and Step-5 pkt

                // Gated only on Step 5, because msgStep234Ast is the start point of this gap.
                if (tstObj_5.TestResult == TestResult.Pass)
                {
                    // Minimum tDRP times the minimum DRP duty cycle; it is passed as the lower
                    // bound of the window, with 150 as the upper bound.
                    double dcCC_RpDuration_OE_Max =
                    PDSpecLimits.tDRP_Min * PDSpecLimits.dcSRC_DRP_Min;

                    ObjFuncHelper.ValidateTimeDiff(tstObj_6, msgStep234Ast, msgStep6Pkt,
                       dcCC_RpDuration_OE_Max, 150, false);

                }
                #endregion Validate time diff- Step-6 pkt and Step-5 pkt
                listValidationParameters.Add(new ValidationParameters(tstObj_6, "Step-7", TestValIndex.id_1));

                #endregion Step6

                #region Step7

                PDTestResult tstObj_7 = new PDTestResult("FSM transition from Unattached.Accessory to unattahced.SNK ");

                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_7, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_UnattachedAccessory, MsgTypeSec.Type_C_Unattached_SNK);

                listValidationParameters.Add(new ValidationParameters(tstObj_7, "Step-7A", TestValIndex.id_1));

                #endregion Step7

                #region Step9A

                PDTestResult tstObj_9 = new PDTestResult("PUT attaches Rp after CVS transitions to Unattached.SNK");

                // These three control message kinds are passed to the search as a list, together
                // with the Try.SNK type.
                List<MsgTypeSec> lstMsgTypeSec = new List<MsgTypeSec>();
                lstMsgTypeSec.Add(MsgTypeSec.Data_Swap);
                lstMsgTypeSec.Add(MsgTypeSec.Vconn_Swap);
                lstMsgTypeSec.Add(MsgTypeSec.Power_Swap);
                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_9, true, iPrevInd, MsgType.Control, lstMsgTypeSec, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK);

                listValidationParameters.Add(new ValidationParameters(tstObj_9, "Step-9", TestValIndex.id_1));

                #endregion Step9A

                #region Step10

                #region Step10-A 

                PDTestResult tstObj_10_A = new PDTestResult("FSM transition from unattahced.SNK to attachwait.SNK");

                // Second attach: the trace must again show Unattached.SNK to AttachWait.SNK, this
                // time followed by Attached.SNK.
                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_10_A, true, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Unattached_SNK, MsgTypeSec.Type_C_AttachWait_SNK);

                #endregion Step10-A 

                #region Step10

                PDTestResult tstObj_10 = new PDTestResult("FSM transition from attachwait.SNK to attached.SNK");

                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_10, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_AttachWait_SNK, MsgTypeSec.Type_C_Attached_SNK);

                #endregion Step10

                #region Step10-B 

                int iPCCtype = 0;
                // Checks the PD contract through the tester controller configured as SNK_HOST;
                // iPCCtype is passed by reference. The result is renamed so that the report shows
                // it as the contract check.
                PDTestResult tstObj_10P1 = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.SNK_HOST, ref iPCCtype);
                tstObj_10P1.TestName = "PD contract validation";

                #endregion Step10-B 

                #endregion Step10

                #region Step11

                PDTestResult tstObj_11 = new PDTestResult("FSM transition from attached.SNK to disabled");

                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_11, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Attached_SNK, MsgTypeSec.Type_C_Disabled);
                // Keeps the index of the Disabled transition, because the Step-12 search
                // overwrites iPrevInd and the Rp/Rd check needs this message.
                int iStep11Ind = iPrevInd;
                #endregion Step11

                #region Step12

                PDTestResult tstObj_12 = new PDTestResult("PUT's transition to Unattached.SNK");

                // Ctrl_DRP messages are searched with Try.SNK given for all three secondary types.
                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_12, true, iPrevInd, MsgType.Ctrl_DRP, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK,
                    MsgTypeSec.Type_C_Try_SNK);
                #endregion Step12

                #region validate Step11-step12 behaviour

                //Step-12 RP->OV, Rd->HB
                if (tstObj_11.TestResult == TestResult.Pass)
                {
                    // The disabled-state Rp/Rd check reads the Step-11 message and writes its
                    // outcome into the Step-12 result, so it runs only when that message was
                    // matched.
                    PDMessage msg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iStep11Ind];

                    #region validate Rp/Rd

                    ObjFuncHelper.ValidateRp_Rd_DisabledState(msg, 2, false, tstObj_12);
                    #endregion validate Rp/Rd
                }

                #endregion validate Step11-step12 behaviour

                // Steps 10 to 12 are added after the Rp/Rd check, in the report order 10A, 10,
                // 10B, 11, 12.
                listValidationParameters.Add(new ValidationParameters(tstObj_10_A, "Step-10", TestValIndex.id_1));
                listValidationParameters.Add(new ValidationParameters(tstObj_10, "Step-10", TestValIndex.id_1));
                listValidationParameters.Add(new ValidationParameters(tstObj_10P1, "Step-10B", TestValIndex.id_1));

                listValidationParameters.Add(new ValidationParameters(tstObj_11, "Step-11", TestValIndex.id_1));

                listValidationParameters.Add(new ValidationParameters(tstObj_12, "Step-12", TestValIndex.id_1));

                #region Step-14
                // Everything below, including the final result update, runs only when IsPut_C is
                // No. Otherwise only the steps collected so far are applied to the test result
                // object.
                if (IsPut_C == Status.No)
                {
                    // The Ra step runs only when Ra is enabled in ModuleHelper; when it is off,
                    // the later searches start from where Step 12 ended.
                    if (ModuleHelper.Enable_Ra)
                    {
                        PDTestResult tstObj_14_1 = new PDTestResult("Ra assertion in one cc");
                        iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_14_1, false, iPrevInd, MsgType.Ctrl_Ra, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK);
                        listValidationParameters.Add(new ValidationParameters(tstObj_14_1, "Step-14", TestValIndex.id_1));
                    }
                    #endregion Step-14

                    #region Step15
                    #region Step-15A
                    PDTestResult tstObj_15_A = new PDTestResult("FSM transition from disabled to unattahced.SNK");
                    // Second cycle: Disabled to Unattached.SNK again, reported under the Step-1
                    // label.
                    iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_15_A, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Disabled, MsgTypeSec.Type_C_Unattached_SNK);
                    listValidationParameters.Add(new ValidationParameters(tstObj_15_A, "Step-1", TestValIndex.id_1));
                    #endregion Step-15A

                    #region Step16
                    PDTestResult tstObj_16 = new PDTestResult("FSM transition from unattahced.SNK to AttachWait.SNK");

                    iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_16, true, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                    MsgTypeSec.Type_C_Unattached_SNK, MsgTypeSec.Type_C_AttachWait_SNK);
                    listValidationParameters.Add(new ValidationParameters(tstObj_16, "Step-[2-4]", TestValIndex.id_1));

                    #region Step-17

                    PDTestResult tstObj_17 = new PDTestResult("FSM transition from AttachWait.SNK to Unattached.SNK");

                    // Same two-outcome lookup as Step 5, starting from the AttachWait.SNK entry
                    // found in Step 16, but without a timing check.
                    PDMessage msgStep17Ast = ObjFuncHelper.Get_Assertion_Message(iPrevInd, MsgType.UnChunkedExtenedMessage,
                        MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_AttachWait_SNK,
                        MsgTypeSec.Type_C_Unattached_SNK);

                    PDMessage msgStep18Ast = ObjFuncHelper.Get_Assertion_Message(iPrevInd, MsgType.UnChunkedExtenedMessage,
                            MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_AttachWait_SNK,
                            MsgTypeSec.Type_C_Attached_SNK);

                    // Unattached.SNK is preferred when both transitions exist, and iPrevInd is
                    // left unchanged when neither does.
                    if (msgStep17Ast != null)
                    {
                        iPrevInd = msgStep17Ast.ActualGlobalIndex;
                        tstObj_17.ProtCaptureIndex = iPrevInd + ObjFuncHelper.iProtCaptureIndex;

                        tstObj_17.UpdateTestResult(TestResult.Pass);
                    }
                    else if (msgStep18Ast != null)
                    {
                        iPrevInd = msgStep18Ast.ActualGlobalIndex;
                        tstObj_17.ProtCaptureIndex = iPrevInd + ObjFuncHelper.iProtCaptureIndex;
                        tstObj_17.UpdateTestResult(TestResult.Fail);
                        tstObj_17.UpdateTestDesc("PUT failed to remove Rp and assert Rd");
                    }
                    else
                    {
                        tstObj_17.UpdateTestResult(TestResult.Invalid);
                        tstObj_17.UpdateTestDesc("Unexpected sequence");
                    }

                    listValidationParameters.Add(new ValidationParameters(tstObj_17, "Step-6", TestValIndex.id_1));
                    #endregion Step-17

                    #region Step-18
                    #region Step-18A?
                    PDTestResult tstObj_18 = new PDTestResult("FSM transition to Powered.Accessory");
                    // Three chained searches write into the same result object: Unattached.SNK to
                    // Unattached.Accessory, then to Powered.Accessory, then to its device
                    // discovery state. Each search starts where the previous one ended.
                    iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Unattached_SNK, MsgTypeSec.Type_C_UnattachedAccessory);
                    iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_UnattachedAccessory, MsgTypeSec.Type_C_PoweredAccessory);
                    iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_PoweredAccessory, MsgTypeSec.Type_C_PoweredAccessory_DeviceDiscovery);
                    listValidationParameters.Add(new ValidationParameters(tstObj_18, "Step-15", TestValIndex.id_1));
                    #endregion Step-18A?

                    #region Step-18B

                    PDTestResult tstObj_18B = new PDTestResult("Vconn powered accessory validation");
                    #region initial check
                    // The accessory flag chooses which exit from device discovery is expected. The
                    // helper reports a read problem into tstObj_18B itself, and no search runs in
                    // that case.
                    Status? vconnPoweredAccessoryStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(
                        USB_PD_Module_C2_Enums.CNTRL_TYPE_C_IS_VCONN_POWERED_ACCESSORY);
                    if (ModuleHelper.TryGetVIFElementStatus_New(vconnPoweredAccessoryStatus,
                        tstObj_18B,
                        USB_PD_Module_C2_Enums.CNTRL_TYPE_C_IS_VCONN_POWERED_ACCESSORY, true))
                    {
                        if (vconnPoweredAccessoryStatus == Status.Yes)
                        {
                            // Flag Yes: discovery must move to Disabled and then back to
                            // Unattached.SNK.
                            iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18B, false,
                                iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_PoweredAccessory_DeviceDiscovery, MsgTypeSec.Type_C_Disabled);
                            iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18B, false,
                                iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Disabled, MsgTypeSec.Type_C_Unattached_SNK);
                        }
                        else if (vconnPoweredAccessoryStatus == Status.No)
                        {
                            // Flag No: discovery must move to Try.SNK. On Pass that message is
                            // kept in a field for Step-19A, and then an SOP control message is
                            // searched for after it.
                            iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18B, false,
                                iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_PoweredAccessory_DeviceDiscovery, MsgTypeSec.Type_C_TrySNK);
                            if (tstObj_18B.TestResult == TestResult.Pass)
                                msgStep_18A = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iPrevInd];
                            iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_18B, true,
                                iPrevInd, MsgType.Ctrl_SOP, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK);
                        }
                        else
                        {
                            // Any value other than Yes or No, including null, leaves the step
                            // Invalid.
                            tstObj_18B.UpdateTestResult(TestResult.Invalid);
                            tstObj_18B.UpdateTestDesc("Type_C_Is_Vconn_Powered_Accessory is not updated properly");
                        }
                    }
                    #endregion initial check
                    listValidationParameters.Add(new ValidationParameters(tstObj_18B, "Step-[16-17]", TestValIndex.id_1));
                    #endregion Step-18B
                    #endregion Step-18

                    #region Val Step-9 & Step-11
                    // ValStp_9_11 overwrites its own copy of this null argument, so nothing comes
                    // back through it, and iPrevInd is passed by value. The call must come before
                    // Step-19A because it sets msgStep19Pkt and iLstStep19Ele.
                    PDTestResult dummyTstObj = null;
                    ValStp_9_11(iPrevInd, dummyTstObj);
                    #endregion Val Step-9 & Step-11

                    #region UpdateTestResult
                    // Verifies the list collected so far, before Step-19A is appended;
                    // UpdateTestResult later receives the whole list, including Step-19A.
                    ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameters, false);
                    #endregion UpdateTestResult
                    #endregion validate Step-15
                    #endregion Step15

                    #region Step-19 => Step 11 in this case

                    #region Step-19A 
                    PDTestResult tstObj_19A = new PDTestResult("PUT's transition to TryWait.SRC");
                    // Both end points and flag No are required; with the flag Yes or unset, no
                    // Step-19A result is added at all.
                    if (msgStep_18A != null && msgStep19Pkt != null && vconnPoweredAccessoryStatus == Status.No)
                    {
                        // List.Find returns the first Ctrl_SOP in list order whose start lies
                        // strictly between the Try.SNK entry and the Try.SNK to Attached.SNK
                        // message.
                        PDMessage msgStep19A = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.dStartTime > msgStep_18A.dStartTime &&
                                                    x.dStartTime < msgStep19Pkt.dStartTime && x.msgType == MsgType.Ctrl_SOP);

                        if (msgStep19A != null)
                        {
                            double dTmp_StepAStart = msgStep19A.dStartTime;
                            double dTmp_StepBStart = msgStep19Pkt.dStartTime;

                            tstObj_19A.UpdateTestResult(TestResult.Pass);

                            #region min time validation from Step 9 pkT onwards

                            // The gap from the Try.SNK entry to that SOP is scaled by 1000 before
                            // being compared with 150.
                            double dcTimeDiff = msgStep19A.dStartTime - msgStep_18A.dStartTime;
                            dcTimeDiff *= 1000;
                            // If the SOP came less than 150 after the Try.SNK entry, the start of
                            // the measured interval is pushed forward to exactly 150 after it. For
                            // example, a gap of 0.1 scales to 100, leaving 50, so the start moves
                            // by 0.05 to the entry time plus 0.15.
                            if (dcTimeDiff < 150)
                            {
                                double dcRemainingTime = 150 - dcTimeDiff;
                                dTmp_StepAStart += dcRemainingTime / 1000;
                            }

                            #endregion  min time validation from Step 9 pkT onwards 


                            // The interval from the adjusted start to the Attached.SNK packet, in
                            // start-time units, is checked against tTryCCDebounce_Min up to
                            // tTryCCDebounce_Max plus tVBUSON_Max.
                            dcTimeDiff = dTmp_StepBStart - dTmp_StepAStart;
                            // The verdict goes to the stored list entry, which is the Try.SNK to
                            // Attached.SNK result when ValStp_9_11 added it, and not to
                            // tstObj_19A. When iLstStep19Ele is still -1 or past the end of the
                            // list, the timing check is skipped.
                            if (listValidationParameters.Count > iLstStep19Ele && iLstStep19Ele != -1)  // handling if the step is not present in the list
                                ObjFuncHelper.ValidateTimeDiff(listValidationParameters[iLstStep19Ele].objTestResult, PDSpecLimits.tTryCCDebounce_Min,
                                PDSpecLimits.tTryCCDebounce_Max +
                                PDSpecLimits.tVBUSON_Max, dcTimeDiff, true,
                                "PUT's transition to Attached.SRC is not in valid range");
                        }
                        else
                        {
                            // No SOP between the two packets means the transition to TryWait.SRC
                            // was not seen.
                            tstObj_19A.UpdateTestResult(TestResult.Fail);
                            tstObj_19A.UpdateTestDesc("PUT's transition to TryWait.SRC fails");
                        }
                        listValidationParameters.Add(new ValidationParameters(tstObj_19A, "Step-18B", TestValIndex.id_3));
                    }

                    else if (vconnPoweredAccessoryStatus == Status.No) // Added in response to 23864
                    {
                        // Here one end point is missing. A missing Attached.SNK packet is a
                        // failure, while a missing Try.SNK entry leaves the sequence incomplete,
                        // so the step is Invalid.
                        if (msgStep19Pkt == null)
                        {
                            tstObj_19A.UpdateTestResult(TestResult.Fail);
                            tstObj_19A.UpdateTestDesc("PUT's transition to TryWait.SRC fails");
                        }
                        else
                        {
                            tstObj_19A.UpdateTestResult(TestResult.Invalid);
                            tstObj_19A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                        listValidationParameters.Add(new ValidationParameters(tstObj_19A, "Step-18B", TestValIndex.id_3));
                    }
                    #endregion Step-19A 
                    #endregion Step-19 => Step 11 in this case

                    // Passes every collected result, Step-19A included, to UpdateTestResult for
                    // the test case result object.
                    ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, listValidationParameters, true);
                }
                else
                {
                    // Without the second cycle, only the steps up to Step 12 are passed on.
                    ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, listValidationParameters, true);
                }
            }
            catch (Exception exp)
            {
                // The exception is logged and not rethrown; whatever the result object holds at
                // that point is returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Judges the end of the second attach cycle: the move into Attached.SNK, the PD contract,
        /// the Disabled transition, and the following Ctrl_DRP step with its Rp/Rd check, adding
        /// each result to the shared list. It also stores msgStep19Pkt and iLstStep19Ele for
        /// Validate's Step-19A check. Both parameters are local copies, and exceptions are logged
        /// and swallowed, so any results already added stay in the list.
        /// </summary>
        private void ValStp_9_11(int iPrevInd, PDTestResult tstObj_9B)
        {
            try
            {
                #region Step-16 - Ra test

                #region Step-16A
                // Reads the accessory flag again, this time reporting a read problem to the test
                // case result object; the Step-16A result is then not added.
                Status? vconnAccessoryStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(
USB_PD_Module_C2_Enums.CNTRL_TYPE_C_IS_VCONN_POWERED_ACCESSORY);
                if (ModuleHelper.TryGetVIFElementStatus_New(vconnAccessoryStatus,
ObjTestCaseDetails.TestResultObject,
USB_PD_Module_C2_Enums.CNTRL_TYPE_C_IS_VCONN_POWERED_ACCESSORY, true))
                {
                    #region update Step-16 A
                    tstObj_9B = null;
                    // Flag Yes expects the AttachWait.SNK to Attached.SNK path.
                    if (vconnAccessoryStatus == Status.Yes)
                    {
                        tstObj_9B = new PDTestResult("FSM transition from attachwait.SNK to attached.SNK");
                        iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_9B, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                                MsgTypeSec.Type_C_AttachWait_SNK, MsgTypeSec.Type_C_Attached_SNK);
                    }
                    else
                    {
                        // Keeps the start index so that the fallback lookup below starts from the
                        // same point as the main search.
                        int iPrevInd1 = iPrevInd;
                        tstObj_9B = new PDTestResult("FSM transition from Try.SNK to attached.SNK");
                        iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_9B, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                                MsgTypeSec.Type_C_TrySNK, MsgTypeSec.Type_C_Attached_SNK);
                        // On Pass, the Attached.SNK message is recorded as the end of the Step-19A
                        // interval.
                        if (tstObj_9B.TestResult == TestResult.Pass)
                            msgStep19Pkt = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iPrevInd];
                        else if (tstObj_9B.TestResult == TestResult.Invalid)
                        {
                            // An Invalid search becomes a Fail when the trace shows Try.SNK moving
                            // to Wait_SNK instead, which is reported as the device providing Rd.
                            PDMessage msgStep18 = ObjFuncHelper.Get_Assertion_Message(iPrevInd1, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                                                   MsgTypeSec.Type_C_TrySNK, MsgTypeSec.Type_C_Wait_SNK);
                            if (msgStep18 != null)
                            {
                                tstObj_9B.TestResult = TestResult.Fail;
                                tstObj_9B.TestDesc = "DUT provides Rd";
                            }
                        }
                    }
                    #endregion update Step-16 A
                    listValidationParameters.Add(new ValidationParameters(tstObj_9B, "Step-9", TestValIndex.id_4));
                }
                #endregion Step-16A

                #region Step9
                int iStep9Ind;
                int iPCCtype = 0;
                // Contract check through the SNK_HOST tester configuration, as in Step 10-B; this
                // result keeps its default name.
                PDTestResult tstObj_9P1 = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.SNK_HOST, ref iPCCtype);
                #endregion Step9

                #region Step-16B
                PDTestResult tstObj_16 = new PDTestResult("FSM transition from attached.SNK to disabled");

                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_16, false, iPrevInd, MsgType.UnChunkedExtenedMessage, MsgTypeSec.Type_C_Try_SNK,
                                MsgTypeSec.Type_C_Attached_SNK, MsgTypeSec.Type_C_Disabled);
                #endregion Step-16B

                #region Step-17
                // Saves the index of the Disabled transition before the Ctrl_DRP search overwrites
                // iPrevInd.
                iStep9Ind = iPrevInd;
                PDTestResult tstObj_17 = new PDTestResult("PUT's transition to Unattached.SNK");

                iPrevInd = ObjFuncHelper.Validate_Test_Step(tstObj_17, true, iPrevInd, MsgType.Ctrl_DRP, MsgTypeSec.Type_C_Try_SNK, MsgTypeSec.Type_C_Try_SNK,
                    MsgTypeSec.Type_C_Try_SNK);
                #endregion Step-17

                #region validate Step-16 and step -17 behaviour
                //Step-17 RP->OV, Rd->HB
                if (tstObj_16.TestResult == TestResult.Pass)
                {
                    PDMessage msg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iStep9Ind];

                    #region validate Rp/Rd

                    // The Rp/Rd disabled-state check reads the Disabled message and records its
                    // outcome in the Ctrl_DRP step's result.
                    ObjFuncHelper.ValidateRp_Rd_DisabledState(msg, 2, false, tstObj_17);
                    #endregion validate Rp/Rd
                }

                #endregion validate Step-16 and step - 17 behaviour
                // Index of the last entry before the contract result is added: the Step-16A result
                // when it was added, otherwise whatever Validate added last.
                iLstStep19Ele = listValidationParameters.Count - 1;     // handling if the step is not present in the list
                listValidationParameters.Add(new ValidationParameters(tstObj_9P1, "Step-9", TestValIndex.id_5));

                listValidationParameters.Add(new ValidationParameters(tstObj_16, "Step-10", TestValIndex.id_6));

                listValidationParameters.Add(new ValidationParameters(tstObj_17, "Step-11", TestValIndex.id_7));
                #endregion validate Step- 09
            }
            catch (Exception exp)
            {
                // If the exception is thrown before iLstStep19Ele is set, it stays -1 and Step-19A
                // skips its timing check.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }
    }
}
