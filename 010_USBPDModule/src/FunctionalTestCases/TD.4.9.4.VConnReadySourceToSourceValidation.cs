/*
 * Validates a captured USB Power Delivery session in which the port under test, acting as source,
 * goes through three cable conditions. It checks the port's hard-reset and cable-reset sequence,
 * its VCONN swaps and the VCONN and VBUS voltages around them. Configure screens the VIF settings
 * and marks the test not applicable or incomplete before anything runs. Validate walks the
 * condition markers queued in msgTypes, bounds each condition's slice of the capture between its
 * marker and the next, builds an ordered list of ValidationParameters for the protocol steps, and
 * adds swap and voltage checks whose search index is passed by ref from one check to the next. The
 * step-list positions kept in iStepAttwaitIndex and iStepAttIndex are shared with the VCONN timing
 * checks, and the three per-condition results are attached to the test result object even if an
 * exception stops the loop.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace USB_PDModule.FunctionalTestCases
{
    internal class TD_4_9_4_Source_VCONN_Swap_Test : FunctionalTests
    {
        /// <summary>
        /// Position of Step 3 (hard-reset signal to cable reset) in the step list: 1 when Step 2 is
        /// skipped, 2 when it is added. VconnValidation and PUTvconnValidation read the validated
        /// message at this position, so it must be set before they are called.
        /// </summary>
        int iStepAttwaitIndex = 0;
        /// <summary>
        /// Position of Step 4 (cable reset to CBL_RST_SRC_ON), always one after iStepAttwaitIndex,
        /// so 2 or 3. Validate reads its validated message to get the starting index for the swap
        /// checks.
        /// </summary>
        int iStepAttIndex = 0;
        /// <summary>
        /// One result per cable condition, filled in loop order: msgTypes[0] reports into
        /// tstResItr1, msgTypes[1] into tstResItr2 and msgTypes[2] into tstResItr3.
        /// </summary>
        TestCaseHelper.PDTestResult tstResItr1 = null;
        TestCaseHelper.PDTestResult tstResItr2 = null;
        TestCaseHelper.PDTestResult tstResItr3 = null;

        /// <summary>
        /// Number of conditions the loops visit. It must not exceed msgTypes.Count, which the
        /// constructor sets to three, or msgTypes[iCnt] throws.
        /// </summary>
        int totalConditions = 3;
        /// <summary>
        /// State-info markers that open each condition in the capture. Their order also drives
        /// GetCurrentIterationPdMessage, which ends a condition just before the first marker of the
        /// following one.
        /// </summary>
        List<MsgTypeSec> msgTypes = new List<MsgTypeSec>();

        public TD_4_9_4_Source_VCONN_Swap_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            :
            base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(100, false, 100);
            // These names are what the report shows. Which marker feeds each result is set only by
            // the order of the msgTypes entries below.
            tstResItr1 = new TestCaseHelper.PDTestResult("USB PD Passive Cable", "");
            tstResItr2 = new TestCaseHelper.PDTestResult("USB PD 3.0 5A Active cable", "");
            tstResItr3 = new TestCaseHelper.PDTestResult("USB4 re-driver cable", "");

            // queue the iterations in the below order
            msgTypes.Add(MsgTypeSec.PD_CABLE_PASSIVE_CABLE);
            msgTypes.Add(MsgTypeSec.PD_PERMISSION);
            msgTypes.Add(MsgTypeSec.PD_CABLE_USB4);
        }

        /// <summary>
        /// Returns true only when the VIF settings make the test applicable. Each early exit first
        /// records NOT_TESTED or INCOMPLETE with a reason, and exceptions are rethrown after bflag
        /// is cleared.
        /// </summary>
        public override bool Configure()
        {
            bool bflag = true;
            try
            {
                // A port without PD support is out of scope. If the status is null, DeclaredName
                // is skipped by ?. and the message shows an empty value.
                if (ObjFuncHelper.DUT_PDSupport_Status != Status.ENABLED)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"VIF field USB_PD_Support is set to {ObjFuncHelper.DUT_PDSupport_Status?.DeclaredName()}. This test is not applicable", -1);
                    bflag = false;
                    return bflag;
                }
                USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Port_Type);
                // Only source-capable ports go on. A null port type is not SINK and falls through
                // to the later checks.
                if (portType == USBPDDeviceType.SINK)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"VIF field PD_Port_Type is set to {portType?.DeclaredName()}. This test is not applicable", -1);
                    bflag = false;
                    return bflag;
                }
                // A DRP whose Type-C state machine is DFP_TO_UFP must accept a VCONN swap in at
                // least one direction. If the VIF holds no state machine value, .Value throws
                // InvalidOperationException, which the catch rethrows.
                if (portType == USBPDDeviceType.DRP)
                {
                    Type_C_State_Machine? stateMachine = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TypeC_StateMachine);
                    if (stateMachine.Value == Type_C_State_Machine.DFP_TO_UFP)
                    {
                        Status? swapToOn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_VCONN_Swap_To_On);
                        Status? swapToOff = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_VCONN_Swap_To_Off);
                        // Either direction is enough. Both missing or null ends the test as not
                        // applicable.
                        if (swapToOn == Status.ENABLED || swapToOff == Status.ENABLED)
                        {
                            bflag = true;
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"VIF field PD_Port_Type is set to {portType?.DeclaredName()}. This test is not applicable", -1);
                            bflag = false;
                            return bflag;
                        }
                    }
                }
                // Final gate: VCONN swap to off must be supported and the PUT must be a PUT_V.
                // When TryGetVIFElementStatus_New rejects the field, bflag is cleared here without
                // a result update of its own.
                Status? iOptVConnStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_Swap_To_Off_Supported);
                if (ModuleHelper.TryGetVIFElementStatus_New(iOptVConnStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.VCONN_Swap_To_Off_Supported, true))
                {
                    if (iOptVConnStatus == Status.ENABLED && IsPut_V == Status.ENABLED)
                    {
                        // Only this path keeps bflag true and runs the base configuration.
                        base.Configure();
                    }
                    else
                    {
                        bflag = false;
                        // A VIF that is not loaded is reported as INCOMPLETE with the helper's
                        // error text, not as NOT_TESTED.
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        }
                        else
                        {
                            // Both checks can apply. When they do, both reasons are recorded one
                            // after the other on the same result.
                            if (IsPut_V == Status.DISABLED)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PUT is not PUT_V");
                            }
                            if (iOptVConnStatus != Status.ENABLED)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_TESTED);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field VCONN_SWAP_TO_OFF_SUPPORTED is not set to YES");
                            }
                        }
                    }
                }
                else
                {
                    bflag = false;
                }

            }
            catch (Exception)
            {
                // bflag is cleared and the same exception goes back to the caller, with its stack
                // trace kept by throw.
                bflag = false;
                throw;
            }
            return bflag;
        }

        /// <summary>
        /// Validates each condition inside its own slice of the capture and returns the shared
        /// result object with all three per-condition results attached, whether or not an exception
        /// ended the loop.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                #region "Condition parameters"
                // condition parameters
                int iConStatMessageIdx = -1;
                // End of the current condition's slice: the next condition's marker index, or -1
                // when there is none. VerifyTestCase receives it as the upper bound.
                int iNxtConStatMessageIdx = -1;
                // Search start for the swap checks. Each ValidateVconnSwap call advances it by
                // ref.
                int iCableCondition = 0;
                // Points at the result of the condition being validated and is moved on at the
                // bottom of each pass.
                TestCaseHelper.PDTestResult tstResItr = tstResItr1;
                for (int iCnt = 0; iCnt < totalConditions; iCnt++)
                {
                    MsgTypeSec msgType = msgTypes[iCnt];
                    // Only the first pass starts at 0. Later passes search from the previous
                    // condition's marker, and a missing condition leaves the start where it was.
                    if (iConStatMessageIdx == -1)
                        iConStatMessageIdx = 0;// Get initial index

                    // Looks up the state-info marker for this condition, searching from
                    // iConStatMessageIdx.
                    PDMessage objMsg = ObjFuncHelper.Get_Assertion_Message(iConStatMessageIdx, MsgType.STATEINFO,
                        msgType, MsgTypeSec.CTRL_STATE_INIT, MsgTypeSec.CTRL_STATE_INIT);

                    if (objMsg != null)
                    {
                        iConStatMessageIdx = objMsg.ActualGlobalIndex;
                        // get cable type condition next
                        if (iCnt < totalConditions - 1)
                        {
                            // For the first two conditions, the following marker is searched from
                            // this one. For example, a passive marker at 120 and a PD_PERMISSION
                            // marker at 480 pass 120 and 480 as the first slice's bounds.
                            MsgTypeSec nextMsgType = msgTypes[iCnt + 1];
                            PDMessage nextObjMsg = ObjFuncHelper.Get_Assertion_Message(iConStatMessageIdx, MsgType.STATEINFO,
                                nextMsgType, MsgTypeSec.CTRL_STATE_INIT, MsgTypeSec.CTRL_STATE_INIT);

                            if (nextObjMsg != null)
                                iNxtConStatMessageIdx = nextObjMsg.ActualGlobalIndex;
                            else
                                iNxtConStatMessageIdx = -1;
                        }
                        else
                            iNxtConStatMessageIdx = -1;
                        #endregion

                // Step1
                List<ValidationParameters> lstValParam = new List<ValidationParameters>();
                // Steps 1, 3, 4 and 9d(ii) chain FSM states: each step's second state is the next
                // step's first, running from HARDRESET_INIT through HARDRESET_SIGNAL, CABLE_RESET
                // and CBL_RST_SRC_ON back to HARDRESET_INIT.
                ProtocolParameters protStep1 =
                    new ProtocolParameters(MsgType.HARDRESET, MsgTypeSec.HARDRESET_INIT, MsgTypeSec.HARDRESET_SIGNAL);
                // The last argument is the report order. Step 4 uses 5, leaving 4 for the Step-3B
                // entry that PUTvconnValidation appends later.
                lstValParam.Add(new ValidationParameters(protStep1, new List<VoltageParameters>(), true, "Step - 1", 1));

                // Step 2
                if (IsPut_C == Status.DISABLED && ModuleHelper.Enable_Ra)
                {
                    ProtocolParameters protStep2 =
                        new ProtocolParameters(MsgType.VCONN_STATE, MsgTypeSec.CTRL_STATE_INIT, MsgTypeSec.CTRL_STATE_INIT);
                    lstValParam.Add(new ValidationParameters(protStep2, new List<VoltageParameters>(), true, "Step - 2", 2));
                }
                // Step 3
                ProtocolParameters protStep3 =
                    new ProtocolParameters(MsgType.HARDRESET, MsgTypeSec.HARDRESET_SIGNAL, MsgTypeSec.CABLE_RESET);
                lstValParam.Add(new ValidationParameters(protStep3, new List<VoltageParameters>(), true, "Step - 3", 3));
                // Recorded right after the add, so the value reflects whether Step 2 was included.
                iStepAttwaitIndex = lstValParam.Count - 1;
                // Step 4
                ProtocolParameters protStep4 =
                    new ProtocolParameters(MsgType.HARDRESET, MsgTypeSec.CABLE_RESET, MsgTypeSec.CBL_RST_SRC_ON);
                lstValParam.Add(new ValidationParameters(protStep4, new List<VoltageParameters>(), true, "Step - 4", 5));
                iStepAttIndex = lstValParam.Count - 1;

                // Step - 9d(ii)
                Status? port = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CBL_ModuleDevice_Port_Type);
                USB_SPEED uSB4_SETTING = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB4_SETTING) ?? USB_SPEED.NA;
                if (msgTypes[iCnt] != MsgTypeSec.PD_CABLE_PASSIVE_CABLE && port == Status.ENABLED &&
                   (uSB4_SETTING == USB_SPEED.USB4_GEN1
                   || uSB4_SETTING == USB_SPEED.USB4_GEN2
                   || uSB4_SETTING == USB_SPEED.USB4_GEN3
                   || uSB4_SETTING == USB_SPEED.USB4_GEN4))
                {
                    var step9dii =
                        new ProtocolParameters(MsgType.HARDRESET, MsgTypeSec.CBL_RST_SRC_ON, MsgTypeSec.HARDRESET_INIT);
                    lstValParam.Add(new ValidationParameters(step9dii, new List<VoltageParameters>(), true, "Step - 9d(ii)", 10));
                }
                // Validate the above protocol sequence
                ObjFuncHelper.VerifyTestCase(tstResItr, lstValParam, false, iConStatMessageIdx, iNxtConStatMessageIdx);

                // This is the index of the Step 4 result (cable reset to source on). The swap
                // checks below search from it. If Step 4 found no message, validatedMsg is null
                // and the exception is caught below, so the remaining conditions are not
                // validated.
                iCableCondition = lstValParam[iStepAttIndex].validatedMsg.ActualGlobalIndex;

                // tVConnOFF check: ValidateVconnSwap runs with the VCONN-off flag, so its window
                // ends at the next PR_PUTSRC marker and the PS_RDY is followed by a low-voltage
                // check.
                TestCaseHelper.PDTestResult objTestResult6 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);
                objTestResult6.TestName = "PUT should stop sourcing VConn within tVConnOFF";
                // Non-passive USB4 conditions also get objTestResult7, a check that VCONN holds
                // across the swap. Unlike Step 9d(ii), it does not require the port type. It
                // starts from a copy of iCableCondition, so both swap checks begin at the Step 4
                // message, and only the tVConnOFF check advances iCableCondition.
                if (msgTypes[iCnt] != MsgTypeSec.PD_CABLE_PASSIVE_CABLE &&
                   (uSB4_SETTING == USB_SPEED.USB4_GEN1
                  || uSB4_SETTING == USB_SPEED.USB4_GEN2
                  || uSB4_SETTING == USB_SPEED.USB4_GEN3
                  || uSB4_SETTING == USB_SPEED.USB4_GEN4))
                {
                    int iPrevInd6 = iCableCondition;
                    TestCaseHelper.PDTestResult objTestResult7 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);
                    objTestResult7.TestName = string.Format("PUT sources Vconn until after the CVS transmits {0}", MsgType.PS_RDY.DeclaredName());
                    // With isUSBDataVconn set, the voltage must stay in the VConn range from the
                    // VCONN_Swap start to the PS_RDY. The VCONN-off flag also ends the window at
                    // PR_PUTSRC.
                    ValidateVconnSwap(objTestResult7, ref iPrevInd6, msgTypes[iCnt], true, true, true, true);
                    lstValParam.Add(new ValidationParameters(objTestResult7, "Step-5,6 and 8", 7));
                    ValidateVconnSwap(objTestResult6, ref iCableCondition, msgTypes[iCnt], true, true, true);
                    lstValParam.Add(new ValidationParameters(objTestResult6, "Step-8", 8));
                }
                else
                {
                    // Other conditions get only the tVConnOFF check, reported under the combined
                    // Step-5,6 and 8 label with order 7.
                    ValidateVconnSwap(objTestResult6, ref iCableCondition, msgTypes[iCnt], true, true, true);
                    lstValParam.Add(new ValidationParameters(objTestResult6, "Step-5,6 and 8", 7));
                }

                // When the cable module port type is enabled, a second swap is searched from where
                // the previous swap check stopped, since iCableCondition was advanced by ref.
                if (port == Status.ENABLED)
                {
                    TestCaseHelper.PDTestResult objTestResult9 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);
                    objTestResult9.TestName = "PUT starts sourcing VConn within tVConnOFF";
                    // bIsPeerRespExp is false and the VCONN-off flag is clear, so the window ends
                    // at the end of this condition and PS_RDY must follow Accept within
                    // tVCONNSourceOn.
                    ValidateVconnSwap(objTestResult9, ref iCableCondition, msgTypes[iCnt], false, true);
                    lstValParam.Add(new ValidationParameters(objTestResult9, "Step-9a,b and c", 9));
                    if (msgTypes[iCnt] != MsgTypeSec.PD_CABLE_PASSIVE_CABLE &&
                       (uSB4_SETTING == USB_SPEED.USB4_GEN1
                       || uSB4_SETTING == USB_SPEED.USB4_GEN2
                       || uSB4_SETTING == USB_SPEED.USB4_GEN3
                       || uSB4_SETTING == USB_SPEED.USB4_GEN4))
                    {
                        TestCaseHelper.PDTestResult objTestResult8 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);

                        // Measures VCONN across the first HARDRESET_INIT entry found from
                        // iCableCondition and the entry right after it in TotalmsgList.
                        objTestResult8.TestName = "PUT sourced Vconn until after CVS transitions to Disabled";
                        List<PDMessage> TotalmsgList = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                        LSADC_Channel ch = ObjFuncHelper.GetVconn_or_ActiveCC_Line();
                        ValidateMsgSeq objValidateMsgSeqTypeCReq = new ValidateMsgSeq(MsgType.HARDRESET, true, 0, SOP_TYPE.NA,
                             0, MsgTypeSec.HARDRESET_INIT);
                        PDMessage msgVConnSwap0 = ObjCommonConfi.objHelper.GetPDMsgFromList(TotalmsgList, objValidateMsgSeqTypeCReq, iCableCondition, false);
                        PDMessage msgVConnSwap1 = null;
                        // ActualGlobalIndex is used as a position in TotalmsgList. The bound check
                        // keeps the +1 inside the list, and a match on the last entry leaves
                        // msgVConnSwap1 null and the result INCOMPLETE.
                        if (msgVConnSwap0 != null && msgVConnSwap0.ActualGlobalIndex + 1 < TotalmsgList.Count)
                            msgVConnSwap1 = TotalmsgList[msgVConnSwap0.ActualGlobalIndex + 1];

                        if (msgVConnSwap0 != null && msgVConnSwap1 != null)
                        {
                            // The window starts at the HARDRESET_INIT start and lasts as long as
                            // the gap between its stop and the next entry's start. For example, a
                            // stop at 2.000 and a next start at 2.150 average over 0.150 from the
                            // message start.
                            double duration = msgVConnSwap1.dStartTime - msgVConnSwap0.dStopTime;
                            ObjFuncHelper.ValidateLSADCVoltage(ref objTestResult8, ch, msgVConnSwap0.dStartTime, duration, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG, true);
                            lstValParam.Add(new ValidationParameters(objTestResult8, "Stpe-9D(iii)", 11));
                        }
                        else
                        {
                            objTestResult8.UpdateTestResult(TestResult.INCOMPLETE);
                            objTestResult8.UpdateTestDesc("CVS transitions didn't go to Disable state");
                            lstValParam.Add(new ValidationParameters(objTestResult8, "Stpe-9D(iii)", 11));
                        }

                    }
                }

                // Appends the Step-3B VBUS-to-VCONN timing check. It reads the Step 3 entry
                // through iStepAttwaitIndex, so it must run after the step list is built.
                PUTvconnValidation(lstValParam);
                // Rolls the whole step list into this condition's result.
                ObjFuncHelper.UpdateTestResult(tstResItr, lstValParam, true);
                    }
                    else
                    {
                        // A missing marker leaves the search start unchanged, so the next
                        // condition is looked for from the same point.
                        tstResItr.TestName = "condition " + (iCnt + 1).ToString();
                        tstResItr.UpdateTestResult(TestResult.INCOMPLETE);
                        tstResItr.UpdateTestDesc("Captures for this condition is missing");
                    }
                    // After condition 0 the next result is tstResItr2; after any later condition
                    // it is tstResItr3.
                    if (iCnt == 0)
                    {
                        tstResItr = tstResItr2;
                    }
                    else
                    {
                        tstResItr = tstResItr3;
                    }

                }

                // Conditions that were not reached keep the state they had from the constructor.
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr1);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr2);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr3);

            }
            catch (Exception ex)
            {
                // An exception in one condition ends the loop. The three results are attached
                // anyway, with the remaining conditions left as they were.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr1);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr2);
                ObjTestCaseDetails.TestResultObject.AddTest(tstResItr3);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Checks VCONN over the span from the Step 3 message start to the Step 4 message stop
        /// through Validate_Vconn, and appends the outcome as Step-3B with order 4. The count check
        /// guards both field positions, and a null message at either position gives INCOMPLETE.
        /// </summary>
        public void VconnValidation(List<ValidationParameters> valParam)
        {
            TestCaseHelper.PDTestResult objTestResult12 = new TestCaseHelper.PDTestResult("PUT sources Vconn within tVconnON", "");
            try
            {
                if (valParam != null)
                {
                    if (valParam.Count > iStepAttIndex && valParam.Count > iStepAttwaitIndex)
                    {
                        PDMessage msgHadReset = valParam[iStepAttwaitIndex].validatedMsg;
                        PDMessage msgCblRstOn = valParam[iStepAttIndex].validatedMsg;
                        if (msgHadReset != null && msgCblRstOn != null)
                        {
                            // The result returned by Validate_Vconn replaces the placeholder
                            // created above.
                            objTestResult12 = ObjFuncHelper.Validate_Vconn(msgHadReset.dStartTime, msgCblRstOn.dStopTime, true);
                        }
                        else
                        {
                            objTestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                            objTestResult12.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc + " - Index");
                        }
                    }
                    else
                    {
                        objTestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                        objTestResult12.UpdateTestDesc("FSM state transition packet is missing");
                    }
                }
                else
                {
                    objTestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                    objTestResult12.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the result is still appended below with whatever it
                // holds.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            valParam.Add(new ValidationParameters(objTestResult12, "Step-3B", 4));
        }

        /// <summary>
        /// Checks that VCONN comes up within tVconnOn after VBUS reaches vSafe5V following the Step
        /// 3 hard reset. The VBUS crossing is searched from the Step 3 message start over
        /// tCCDebounce_Max divided by 1000. VCONN is then sampled once on the active CC channel at
        /// the crossing time plus tVconnOn.
        /// </summary>
        public void PUTvconnValidation(List<ValidationParameters> valParam)
        {
            TestCaseHelper.PDTestResult objTestResult12 = new TestCaseHelper.PDTestResult("PUT sources Vconn within tVconnON", "");
            try
            {
                if (valParam != null)
                {
                    if (valParam.Count > iStepAttIndex && valParam.Count > iStepAttwaitIndex)
                    {
                        PDMessage msgHadReset = valParam[iStepAttwaitIndex].validatedMsg;
                        if (msgHadReset != null)
                        {
                            // A tick count of 0 or less is treated as VBUS not reaching
                            // vSafe5V_Min and fails the check.
                            long lClockTicks = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)ChannelInteger.CHL_VBUS, msgHadReset.dStartTime, PDSpecLimits.tCCDebounce_Max / 1000, PDSpecLimits.vSafe5V_Min, true);
                            if (lClockTicks > 0)
                            {
                                double vbusTimePoint = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lClockTicks);
                                long lClockTicksVconn = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTicksForTime(vbusTimePoint + PDSpecLimits.tVconnOn);
                                double dPeakVconn = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)ChannelInteger.CHL_ACTIVE_CC, lClockTicksVconn, true);
                                // Allows a 0.1 V margin below VConn_Min_V. With a minimum of 3.0
                                // V, for example, a sample of 2.95 passes and 2.85 fails.
                                double dMinVconnVoltage = PDSpecLimits.VConn_Min_V - 0.1;
                                if (dPeakVconn < dMinVconnVoltage)
                                {
                                    objTestResult12.UpdateTestResult(TestResult.FAIL);
                                    objTestResult12.UpdateTestDesc("PUT Vconn is not within tVconnOn ");
                                }
                                else
                                {
                                    objTestResult12.UpdateTestResult(TestResult.PASS);
                                    objTestResult12.UpdateTestDesc("PUT Vconn is within tVconnOn");
                                }
                            }
                            else
                            {
                                objTestResult12.UpdateTestResult(TestResult.FAIL);
                                objTestResult12.UpdateTestDesc("PUT Vbus voltage is not in vSafe 5V range");
                            }
                        }
                        else
                        {
                            objTestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                            objTestResult12.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc + " - Index");
                        }
                    }
                    else
                    {
                        objTestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                        objTestResult12.UpdateTestDesc("FSM state transition packet is missing");
                    }
                }
                else
                {
                    objTestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                    objTestResult12.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // Appended whatever the outcome. Order 4 places it between Step 3 (3) and Step 4 (5).
            valParam.Add(new ValidationParameters(objTestResult12, "Step-3B", 4));
        }

        /// <summary>
        /// Finds an SOP VCONN_Swap request from iPrevInd onward and judges the PUT's response,
        /// retrying past Not_Supported answers until an Accept arrives or the search passes the
        /// window end. iPrevInd is advanced by ref to where the check stopped, so the caller's next
        /// check continues after it. bIsVConnOFF picks the window end, and all three flags pick the
        /// voltage check run by VconnSwapPsRdyValidation.
        /// </summary>
        public void ValidateVconnSwap(TestCaseHelper.PDTestResult objTestResult, ref int iPrevInd, MsgTypeSec testConditionType, bool bIsPeerRespExp
            , bool bValidateTimingParam = false, bool bIsVConnOFF = false, bool isUSBDataVconn = false)
        {
            try
            {
                // Only an explicit DISABLED skips the check. A null VCONN_Swap_To_On_Supported
                // value goes on.
                Status? iOptVConnStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_Swap_To_On_Supported);

                if (iOptVConnStatus == Status.DISABLED)
                {
                    objTestResult.UpdateTestResult(TestResult.NOT_TESTED);
                    objTestResult.UpdateTestDesc("PUT does not support PD");
                    return;
                }

                List<PDMessage> TotalmsgList = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq objValidateMsgSeqTypeCReq = new ValidateMsgSeq(MsgType.VCONN_SWAP, true, 0, SOP_TYPE.SOP,
                     0, MsgTypeSec.CTRL_STATE_INIT);
                int iOuterIndex = 0;
                bool bVConnSuccessStatus = false;
                double dMsgTransmitStartTime = -1;
                //1. validate the expected couter response in 10s with retry of 10 times
                PDMessage msgVConnSwap = ObjCommonConfi.objHelper.GetPDMsgFromList(TotalmsgList, objValidateMsgSeqTypeCReq, iPrevInd, false);
                if (msgVConnSwap == null)
                {
                    objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                    objTestResult.UpdateTestDesc($"{OriginType.PETitioner.DeclaredName()} failed to initiate {MsgType.VCONN_SWAP.DeclaredName()}");
                    return;
                }
                PDMessage testpacketInit = null;
                // Window end: for a swap to on, the end of the current condition; for a swap to
                // off, the first PR_PUTSRC assertion after this request. If neither is found, the
                // last captured message is used.
                if (!bIsVConnOFF)
                {
                    testpacketInit = GetCurrentIterationPdMessage(testConditionType);

                }
                else
                {
                    testpacketInit = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Find(x => x.msgTypeSec == MsgTypeSec.PR_PUTSRC && x.ActualGlobalIndex > msgVConnSwap.ActualGlobalIndex);
                }

                if (testpacketInit == null)
                {
                    testpacketInit = TotalmsgList.Last();
                }

                // Stops after an Accept, once iOuterIndex passes 10, or when the search reaches
                // the window end. Because iOuterIndex starts at 0, up to 11 Not_Supported answers
                // are taken (the first attempt plus ten retries) before giving up.
                while ((iOuterIndex <= 10)
                    && (bVConnSuccessStatus == false)
                    && (iPrevInd < testpacketInit.ActualGlobalIndex))
                {
                    msgVConnSwap = ObjCommonConfi.objHelper.GetPDMsgFromList(TotalmsgList, objValidateMsgSeqTypeCReq, iPrevInd, false);

                    if (msgVConnSwap == null)
                    {
                        objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        objTestResult.UpdateTestDesc($"{OriginType.PETitioner.DeclaredName()} failed to initiate {MsgType.VCONN_SWAP.DeclaredName()}");
                        return;
                    }
                    else if (dMsgTransmitStartTime == -1)
                        dMsgTransmitStartTime = msgVConnSwap.dStopTime;
                    iPrevInd = msgVConnSwap.ActualGlobalIndex;
                    objTestResult.MapPacketDetails(msgVConnSwap, null);

                    int iNextInd;
                    // The response search starts at the entry after the request's MsgInd.
                    PDMessage msgVConnSwapResp = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(TotalmsgList
                    , msgVConnSwap.MsgInd + 1, objValidateMsgSeqTypeCReq, out iNextInd, true, true);

                    if (msgVConnSwapResp != null)
                    {
                        iPrevInd = msgVConnSwapResp.ActualGlobalIndex;
                        // On Not_Supported, the code looks for the last FSM move from
                        // CBL_RST_SRC_ON to HARDRESET_SIGNAL between this request and the window
                        // end. If one exists, the counters reset and the search resumes from that
                        // assertion; otherwise one retry is counted and the search continues after
                        // the response.
                        if (msgVConnSwapResp.msgType == MsgType.NOT_SUPPORTED)
                        {
                            // retry
                            PDMessage errorState = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.FindLast(x => x.fsmState_Present == MsgTypeSec.HARDRESET_SIGNAL && x.fsmState_Previous == MsgTypeSec.CBL_RST_SRC_ON
                               && x.ActualGlobalIndex > msgVConnSwap.ActualGlobalIndex && x.ActualGlobalIndex < testpacketInit.ActualGlobalIndex);
                            if (errorState != null)
                            {
                                iOuterIndex = 0;
                                dMsgTransmitStartTime = -1;
                                iPrevInd = errorState.ActualGlobalIndex;
                            }
                            else
                                iOuterIndex++;

                        }
                        else if (msgVConnSwapResp.msgType == MsgType.ACCEPT)
                        {
                            bVConnSuccessStatus = true;
                            //validate if Accept response is received within 10s
                            double responseIn10S = msgVConnSwapResp.dStartTime - dMsgTransmitStartTime;
                            double VconnSwitchTime = 10;
                            if (responseIn10S > VconnSwitchTime)
                            {
                                objTestResult.UpdateTestResult(TestResult.FAIL);
                                objTestResult.UpdateTestDesc($"PUT failed to send {MsgType.ACCEPT.DeclaredName()} " +
                                   $"within {VconnSwitchTime}s at protocol index {msgVConnSwapResp.ActualGlobalIndex}");
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.PASS);
                            }

                            PDMessage testPacket = msgVConnSwapResp;

                            // Searches the entry after Accept for PS_RDY. bIsPeerRespExp is passed
                            // only to this search.
                            objValidateMsgSeqTypeCReq = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, 0,
                                MsgTypeSec.CTRL_STATE_INIT);
                            PDMessage msgReq = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(TotalmsgList, msgVConnSwapResp.MsgInd + 1,
                                objValidateMsgSeqTypeCReq, out iNextInd, bIsPeerRespExp, true);

                            if (msgReq != null && msgReq.msgType == MsgType.PS_RDY)
                            {
                                // iPrevInd becomes the PS_RDY's MsgInd, as returned by
                                // VconnSwapPsRdyValidation.
                                iPrevInd = VconnSwapPsRdyValidation(objTestResult, bValidateTimingParam,
                                    bIsVConnOFF, isUSBDataVconn, msgVConnSwap, testPacket, msgReq);
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                                objTestResult.UpdateTestDesc($"{OriginType.PETitioner.DeclaredName()} {MsgType.PS_RDY.DeclaredName()} not found for VConn swap");
                            }
                        }
                        else
                        {
                            // Any other reply ends the loop as FAIL. The summary below then adds
                            // its own FAIL text, since no Accept was seen.
                            objTestResult.UpdateTestResult(TestResult.FAIL);
                            objTestResult.UpdateTestDesc($"PUT responded with unexpected {msgVConnSwapResp.msgType.DeclaredName()} for VConn swap");
                            break;
                        }

                    }
                    else
                    {
                        objTestResult.UpdateTestResult(TestResult.FAIL);
                        objTestResult.UpdateTestDesc($"PUT didn't respond for VConn swap attempt {iOuterIndex + 1}");
                        break;
                    }
                }

                // Runs only when no Accept was seen: the retry text when the counter reached 10,
                // otherwise a generic FAIL, which also covers the window running out first.
                if (!bVConnSuccessStatus && iOuterIndex >= 10)
                {
                    objTestResult.UpdateTestResult(TestResult.FAIL);
                    objTestResult.UpdateTestDesc($"PUT didn't respond with {MsgType.ACCEPT.DeclaredName()} for VConn swap after 10 retries");
                }
                else if (!bVConnSuccessStatus)
                {
                    objTestResult.UpdateTestResult(TestResult.FAIL);
                    objTestResult.UpdateTestDesc($"PUT didn't respond with {MsgType.ACCEPT.DeclaredName()} for VConn swap");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. The result keeps whatever was recorded before.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the VCONN check tied to the PS_RDY that closes a swap, chosen by the flags, and
        /// copies the helper's result and text into objTestResult. It returns the PS_RDY's MsgInd
        /// even when the check throws.
        /// </summary>
        private int VconnSwapPsRdyValidation(TestCaseHelper.PDTestResult objTestResult, bool bValidateTimingParam,
            bool bIsVConnOFF, bool isUSBDataVconn, PDMessage msgVConnSwap, PDMessage acceptPdmsgReq, PDMessage msgReq)
        {
            int tempMsgInd = msgReq.MsgInd;
            try
            {
                LSADC_Channel ch = ObjFuncHelper.GetVconn_or_ActiveCC_Line();
                TestCaseHelper.PDTestResult tstResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);
                tstResult.TestName = "";
                // isUSBDataVconn takes priority over the timing flags: VCONN must stay in range
                // from the request start for the gap between the request stop and the PS_RDY
                // start.
                if (!isUSBDataVconn)
                {
                    // Swap to off: over tVCONNOFF_Max divided by 1000 from the PS_RDY start, the
                    // average must lie between 0 and VConn_Min_V, so VCONN must have dropped below
                    // its minimum.
                    if (bValidateTimingParam && bIsVConnOFF)
                    {
                        ObjFuncHelper.ValidateLSADCVoltage(ref tstResult, ch, msgReq.dStartTime, (double)PDSpecLimits.tVCONNOFF_Max / 1000, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG, true);
                        objTestResult.UpdateTestResult(tstResult.TestResult);
                        objTestResult.UpdateTestDesc(tstResult.TestDesc);
                    }
                    else if (bValidateTimingParam && !bIsVConnOFF)
                    {
                        // The Accept-to-PS_RDY gap is compared with tVCONNSourceOn converted from
                        // ms to seconds. With a 50 ms limit, for example, a 0.04 gap goes on to
                        // the voltage check and a 0.06 gap fails without it.
                        double iPrevAcceptInTime = msgReq.dStartTime - acceptPdmsgReq.dStartTime;
                        if (iPrevAcceptInTime > PDSpecLimits.tVCONNSourceOn / 1000d)
                        {
                            objTestResult.UpdateTestResult(TestResult.FAIL);
                            objTestResult.UpdateTestDesc($"PUT failed to send {MsgType.PS_RDY.DeclaredName()} " +
                                $"within {PDSpecLimits.tVCONNSourceOn}ms at protocol index {msgReq.ActualGlobalIndex}");
                        }
                        else
                        {
                            ObjFuncHelper.ValidateLSADCVoltage(ref tstResult, ch, acceptPdmsgReq.dStartTime, iPrevAcceptInTime, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG, true);
                            objTestResult.UpdateTestResult(tstResult.TestResult);
                            objTestResult.UpdateTestDesc(tstResult.TestDesc);
                        }
                    }
                    else
                        objTestResult.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    double duration = msgReq.dStartTime - msgVConnSwap.dStopTime;
                    ObjFuncHelper.ValidateLSADCVoltage(ref tstResult, ch, msgVConnSwap.dStartTime, duration, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG, true);
                    objTestResult.UpdateTestResult(tstResult.TestResult);
                    objTestResult.UpdateTestDesc(tstResult.TestDesc);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return tempMsgInd;
        }

        /// <summary>
        /// Returns the message that ends the given condition's slice of TotalmsgList, found through
        /// msgTypeSec markers in that list. Passive ends just before the first PD_PERMISSION
        /// marker, PD_PERMISSION ends just before the first PD_CABLE_USB4 marker, and PD_CABLE_USB4
        /// runs to the last message. Any other condition, or a missing marker, falls back to the
        /// last message.
        /// </summary>
        public PDMessage GetCurrentIterationPdMessage(MsgTypeSec testConditionType)
        {
            PDMessage testpacketInit = null;
            List<PDMessage> sublist = new List<PDMessage>();
            try
            {
                // capture cable condition type
                // get containing pd message types
                List<PDMessage> TotalmsgList = ObjCommonConfi?.m_StrmSrv?.ObjCClinestreamer_PortA?.TotalmsgList;
                PDMessage cableCondition = null;
                switch (testConditionType)
                {
                    case MsgTypeSec.PD_CABLE_PASSIVE_CABLE:
                        cableCondition = TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.PD_PERMISSION);
                        if (cableCondition != null)
                        {
                            // For example, with the first PD_PERMISSION marker at index 400, the
                            // result is the last entry whose index is below 400.
                            sublist = TotalmsgList.FindAll(x => x.ActualGlobalIndex < cableCondition.ActualGlobalIndex);
                        }
                        break;

                    case MsgTypeSec.PD_PERMISSION:
                        cableCondition = TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.PD_CABLE_USB4);
                        if (cableCondition != null)
                        {
                            sublist = TotalmsgList.FindAll(x => x.ActualGlobalIndex < cableCondition.ActualGlobalIndex);
                        }
                        break;

                    case MsgTypeSec.PD_CABLE_USB4:
                        cableCondition = TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.PD_CABLE_USB4);
                        if (cableCondition != null)
                        {
                            // The sublist holds everything after the marker, so its last entry is
                            // the last captured message, the same as the fallback.
                            sublist = TotalmsgList.FindAll(x => x.ActualGlobalIndex > cableCondition.ActualGlobalIndex);
                        }
                        break;
                }
                // choose last packet
                if (sublist != null && sublist.Count > 0)
                    testpacketInit = sublist.Last();
                else
                {
                    testpacketInit = TotalmsgList.Last();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and null is returned. ValidateVconnSwap replaces a null
                // result with the last captured message.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return testpacketInit;
        }

        /// <summary>
        /// Checks USB 2.0/3.1 data communication for each condition, driven by tester state
        /// assertions, and adds the results to that condition's result. After finding the
        /// condition's assertion, if data-line checks are enabled, it waits for a CTRL_SRCON
        /// assertion, runs the high-speed status form and resumes the tester. If cease checks are
        /// also enabled, it does the same for a second CTRL_SRCON.
        /// </summary>
        private void IterateForCableCondition()
        {
            int iCableCondition = 0;
            int iVdmIdxPtr = 0;
            TestCaseHelper.PDTestResult tstResItr = tstResItr1;
            for (int iCableType = 0; iCableType < totalConditions; iCableType++)
            {
                MsgTypeSec cblConnIntrRstTx = msgTypes[iCableType];
                // Searches from iVdmIdxPtr, which moves to each found assertion so the conditions
                // are read in order.
                PDMessage objMsg = Read_Test_State_AssertionPkt(iTestId, iVdmIdxPtr, false, cblConnIntrRstTx, MsgType.STATEINFO, 120);
                TestCaseHelper.PDTestResult objTestResult2 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);
                // Iteration numbers in these names start at 0, while the condition names in
                // Validate start at 1.
                objTestResult2.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + iCableType.ToString();
                TestCaseHelper.PDTestResult ValidateCease = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.MEDIUM);
                ValidateCease.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + iCableType.ToString();
                if (objMsg != null)
                {
                    iVdmIdxPtr = objMsg.ActualGlobalIndex;
                    if (bEnDataLinesValidation)
                    {
                        PDMessage objCease232ReadAssertionResp = Read_Test_State_AssertionPkt(iTestId, objMsg.ActualGlobalIndex, false,
                            MsgTypeSec.CTRL_SRCON, MsgType.STATEINFO, 120);
                        if (objCease232ReadAssertionResp != null)
                        {
                            iCableCondition = objCease232ReadAssertionResp.ActualGlobalIndex;
                            ObjFuncHelper.Load_HighSpeedStatusForm(objTestResult2, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);
                            // The tester is resumed after each form: with false after the data
                            // check and with true after the cease check.
                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);
                            if (bEnDataLineCease_Validation)
                            {
                                // Searched from just past the first CTRL_SRCON assertion, so the
                                // same assertion is not found again.
                                PDMessage objCease232ReadAssertionResp1 = Read_Test_State_AssertionPkt(iTestId, iCableCondition + 1, true, MsgTypeSec.CTRL_SRCON, MsgType.STATEINFO, 120);
                                if (objCease232ReadAssertionResp1 != null)
                                {
                                    // A failed data check makes the cease check fail without
                                    // running the form again.
                                    if (objTestResult2.TestResult == TestResult.FAIL)
                                    {
                                        ValidateCease.UpdateTestResult(TestResult.FAIL);
                                        ValidateCease.UpdateTestDesc("Enumeration cease fails");
                                    }
                                    else
                                    {
                                        ObjFuncHelper.Load_HighSpeedStatusForm(ValidateCease, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                    }
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                }
                                else
                                {
                                    ValidateCease.UpdateTestResult(TestResult.INCOMPLETE);
                                    ValidateCease.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + iCableType.ToString());
                                }
                                tstResItr.AddTest(ValidateCease);
                            }
                        }
                        else
                        {
                            objTestResult2.UpdateTestResult(TestResult.INCOMPLETE);
                            objTestResult2.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iCableType.ToString());
                        }
                        tstResItr.AddTest(objTestResult2);
                    }
                }
                else
                {
                    // A missing assertion marks the whole condition INCOMPLETE and leaves
                    // iVdmIdxPtr unchanged for the next condition.
                    tstResItr.UpdateTestResult(TestResult.INCOMPLETE);
                    tstResItr.UpdateTestDesc(string.Format("Iteration {0} is missing", iCableType));
                }
                if (iCableType == 0)
                {
                    tstResItr = tstResItr2;
                }
                else if (iCableType == 1)
                {
                    tstResItr = tstResItr3;
                }
            }
        }
    }
}
