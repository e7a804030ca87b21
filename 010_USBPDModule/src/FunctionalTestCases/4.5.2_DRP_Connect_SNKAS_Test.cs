/*
 * Runs a USB Type-C dual-role connect test with the tester acting as an attached sink, in two
 * steps. Configure decides whether the test applies, using the port's state-machine type and two
 * VIF capability values. Validate builds one ordered list of expected PUT state transitions,
 * messages and voltage checks, and hands it to FunctionalHelper for verification.
 * Step_13_17_Validation appends the later sink-side steps to that same list and returns, through
 * its out parameters, the positions of what it added. Each index saved right after an Add is the
 * only way the post-checks find their entry, so inserting or reordering entries shifts them. The
 * flow splits on IsPut_C: a YES port is verified and returned early, while a NO port gets a second
 * connect round plus timing and termination post-checks.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.FunctionalTestCases;

namespace USB_PDModule.FunctionalTestCases
{
    // 4.5.2	DRP_Connect_SNKAS_Test
    internal class TD_4_5_2_DRP_Connect_SNKAS_Test : FunctionalTests
    {
        /// <summary>
        /// Assigns the power role through the FunctionalHelper type, not the instance, so the value
        /// is shared by every user of that member and not only by this test.
        /// </summary>
        public TD_4_5_2_DRP_Connect_SNKAS_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.ATTACHED_SNK;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50);
        }

        // Section 7.1.11.1 @table 342, Source and Sink Try > tDRPTry
        public override bool Configure()
        {
            bool bConfigure = true;
            try
            {
                // The test applies only to a DRP state machine whose VIF reports both
                // TYPE_C_IMPLEMENTS_TRY_SNK and TYPE_C_IMPLEMENTS_TRY_SRC as NO. Every other case
                // returns false.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    Nullable<Status> TYPE_C_IMPLEMENTS_TRY_SNK_Enable_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    bool bTrySnkStatusValid = ModuleHelper.TryGetVIFElementStatus_New(TYPE_C_IMPLEMENTS_TRY_SNK_Enable_Status, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    Nullable<Status> TYPE_C_IMPLEMENTS_TRY_SRC_Enable_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    bool bTrySrcStatusValid = ModuleHelper.TryGetVIFElementStatus_New(TYPE_C_IMPLEMENTS_TRY_SRC_Enable_Status, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);

                    // Both VIF reads have already run, so a failed read of either one returns
                    // false. This method sets no result or description for that case; the result
                    // object is only passed to TryGetVIFElementStatus_New.
                    if (bTrySnkStatusValid & bTrySrcStatusValid)
                    {
                        if (TYPE_C_IMPLEMENTS_TRY_SNK_Enable_Status == Status.NO && TYPE_C_IMPLEMENTS_TRY_SRC_Enable_Status == Status.NO)
                        {
                            base.Configure();
                        }
                        else
                        {
                            bConfigure = false;
                            // An unloaded VIF is reported as FAIL with the helper's VIF error
                            // text. A loaded VIF that claims Try.SNK or Try.SRC makes the test
                            // NOT_APPLICABLE instead.
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                                // Each element that is not NO gets its own UpdateTestDesc call, so
                                // both reasons are passed on when both are set.
                                if (TYPE_C_IMPLEMENTS_TRY_SNK_Enable_Status != Status.NO)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to NO");
                                if (TYPE_C_IMPLEMENTS_TRY_SRC_Enable_Status != Status.NO)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to NO");
                            }
                        }
                    }
                    else
                    {
                        bConfigure = false;
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bConfigure = false;
                }
            }
            catch (Exception)
            {
                bConfigure = false;
                // The exception is rethrown, so the false set just above never reaches a caller.
                throw;
            }
            return bConfigure;
        }

        /// <summary>
        /// Builds the expected sequence in capture order. Each entry's end state is the next
        /// entry's start state (for example Connected, then SinkTxOK, then SinkAccept), so a new
        /// step must start from the state the previous one ends in.
        /// </summary>
        public override PDTestResult Validate()
        {
            List<ValidationParameters> vlsvPktParam = new List<ValidationParameters>();
            List<VoltageParameters> vltParam = new List<VoltageParameters>();

            ProtocolParameters vsaP1PktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_Idle, MsgTypeSec.PutState_Connected);
            vlsvPktParam.Add(new ValidationParameters(vsaP1PktParam, new List<VoltageParameters>(), true, "Step -1 "));
            ProtocolParameters vsaP1PktParam1 = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_Connected, MsgTypeSec.PutState_SinkTxOK);
            vlsvPktParam.Add(new ValidationParameters(vsaP1PktParam1, new List<VoltageParameters>(), true, "Step - 1"));

            // Points at the Connected to SinkTxOK entry. With two entries added it is 1, and the
            // legacy timing check later reads its matched message.
            int vsaSrcCapIndex = vlsvPktParam.Count - 1;
            int vsaSnkCapIndex = -1;

            if (IsPut_C == Status.NO)
            {
                // A legacy port is expected to switch to Attached.SRC and source VCONN, bounded by
                // dcSRC_DRP_Max * tDRP_Max. Unlike the sink transitions around it, this entry
                // passes false as its third argument.
                ProtocolParameters vsaP2PktParam = new ProtocolParameters(MsgType.Attached_SRC, MsgTypeSec.None, MsgTypeSec.None, -1, (PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max), true, MsgTypeSec.PutState_VCONNSource);
                vlsvPktParam.Add(new ValidationParameters(vsaP2PktParam, new List<VoltageParameters>(), false, "Step - 3"));
            }
            else
            {
                ProtocolParameters vsaP2PktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_SinkTxOK, MsgTypeSec.PutState_SinkAccept, -1, (PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max));
                vlsvPktParam.Add(new ValidationParameters(vsaP2PktParam, new List<VoltageParameters>(), true, "Step - 3"));
                // Only PUT-C records this index, 2 here. It stays -1 for legacy ports.
                vsaSnkCapIndex = vlsvPktParam.Count - 1;
            }

            int iStep11CcDebounceIndex = -1;
            int iStep12CcDebounceIndex = -1;
            bool vStatus = true;
            if (IsPut_C == Status.YES)
            {
                // Appends steps 13 to 16. A false return means the helper has already run
                // verification on the partial list because the port implements Try.SNK, so the
                // stored result is returned as it stands.
                vStatus = Step_13_17_Validation(
                                            vlsvPktParam,
                                            out iStep11CcDebounceIndex,
                                            out iStep12CcDebounceIndex
                                           );
                if (vStatus == false)
                    return ObjTestCaseDetails.TestResultObject;
            }
            int snkCapIndex = -1;
            if (IsPut_C == Status.NO)
            {
                ProtocolParameters vsaP3PktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_SinkTxOK, MsgTypeSec.PutState_Connected);
                vlsvPktParam.Add(new ValidationParameters(vsaP3PktParam, new List<VoltageParameters>(), true, "Step - 5"));
                // Records the Step 5 entry, 3 in the legacy list. It is the second message of the
                // DRP timing check.
                snkCapIndex = vlsvPktParam.Count - 1;

                TestCaseHelper.PDSecTest vbusOnEvent = new TestCaseHelper.PDSecTest("Step - 7A: PUT supplies vbus within tVbusON", "", TestResult.REQUIRED);
                // The tester's load output must sit within vSafe5V within tCCDebounce_Max +
                // tVBUSON_Max. Here the limits are divided by 1000.0, while protocol windows use
                // them undivided, so voltage windows take a different time unit.
                VoltageParameters vbusOnVltParam = new VoltageParameters(LSADC_Channel.PDU_CLoad_Output, vbusOnEvent, 0, PDSpecLimits.tCCDebounce_Max / 1000.0 + PDSpecLimits.tVBUSON_Max / 1000.0,
                    PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG);
                ProtocolParameters srcCapPktParam = new ProtocolParameters(MsgType.Source_Capabilities, MsgTypeSec.None, MsgTypeSec.None, 0, PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max);
                vlsvPktParam.Add(new ValidationParameters(srcCapPktParam, vbusOnVltParam, false, "Step - 6"));
                ProtocolParameters vsaP4PktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_Connected, MsgTypeSec.PutState_SourceReady);
                vlsvPktParam.Add(new ValidationParameters(vsaP4PktParam, new List<VoltageParameters>(), true, "Step - 6"));
            }

            MsgTypeSec putStateFrom;
            // Picks the state the previous entry ended in: SinkTryWait after Step 15 for PUT-C,
            // SourceReady after Step 6 for legacy.
            if (IsPut_C == Status.YES)
            {
                putStateFrom = MsgTypeSec.PutState_SinkTryWait;
            }
            else
            {
                putStateFrom = MsgTypeSec.PutState_SourceReady;
            }

            // The move to PowerSwapWait must fall between tCCDebounce_Min and tCCDebounce_Max +
            // tVBUSON_Max after the preceding event.
            ProtocolParameters snkDRPStepSep_PktParam = new ProtocolParameters(MsgType.Attached_SNK, putStateFrom, MsgTypeSec.PutState_PowerSwapWait,
                PDSpecLimits.tCCDebounce_Min, (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max));
            vlsvPktParam.Add(new ValidationParameters(snkDRPStepSep_PktParam, new List<VoltageParameters>(), true, "Step - 7"));

            ProtocolParameters vsaP5PktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_PowerSwapWait, MsgTypeSec.PutState_Idle);
            vlsvPktParam.Add(new ValidationParameters(vsaP5PktParam, new List<VoltageParameters>(), true, "Step - 8"));

            // Index 7 in both flows, since both have seven entries before this one. It is paired
            // with the detach entry in the termination post-check.
            int iStep8Status = vlsvPktParam.Count - 1;

            ProtocolParameters snkDRPStepTen_PktParam = new ProtocolParameters(MsgType.Detach, MsgTypeSec.None, MsgTypeSec.None,
                0, PDSpecLimits.tDetach_ms);
            vltParam = new List<VoltageParameters>();
            VoltageParameters snkDRpVolatParam = null; // For TD verifying PUT transition to Unattached.SNK within tDetach
            double stepTime = 0;
            TestCaseHelper.PDSecTest snkDRPevents = new TestCaseHelper.PDSecTest("PUT transition to Unattached.SNK within tDetach ", "", TestResult.REQUIRED);
            stepTime = PDSpecLimits.tVBUSOFF_Max / 1000.0;
            // After detach, the tester's load output must be within vSafe0V by tVBUSOFF_Max.
            snkDRpVolatParam = new VoltageParameters(LSADC_Channel.PDU_CLoad_Output, snkDRPevents, 0, stepTime, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG);
            vltParam.Add(snkDRpVolatParam);
            LSADC_Channel putMuxVal = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
            snkDRPevents = new TestCaseHelper.PDSecTest("PUT transition to Unattached.SNK within tDetach ", "", TestResult.REQUIRED);
            stepTime = PDSpecLimits.tVCONNOFF_Max / 1000.0;
            // The active CC or VCONN line chosen by GetVconn_or_ActiveCC_Line must fall below
            // vRd_Default_Min by tVCONNOFF_Max, judged by the minimum sample (MIN) rather than the
            // average.
            VoltageParameters putDrpParam = new VoltageParameters(putMuxVal, snkDRPevents, 0, stepTime, 0, PDSpecLimits.vRd_Default_Min, false, Functional_Volt_Validation.MIN);
            vltParam.Add(putDrpParam);
            vlsvPktParam.Add(new ValidationParameters(snkDRPStepTen_PktParam, vltParam, false, "Step - 9"));
            // Records the detach entry, index 8 in both flows.
            int iStep9StatusIndex = vlsvPktParam.Count - 1;

            int iLegacyStep8StatusIndex = -1;
            int iLegacyStep7StatusIndex = -1;

            if (IsPut_C == Status.YES)
            {
                // The test does not continue if validation fails.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, vlsvPktParam, true);
                // The PUT-C path ends here, so the post-checks below run only for legacy ports.
                return ObjTestCaseDetails.TestResultObject;
            }
            else
            {
                // A second connect round starts after the detach. It repeats Idle to Connected to
                // SinkTxOK, then expects Rd to be detected, which leads into the Step 13 checks.
                ProtocolParameters vsaP1PktParamSt = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_Idle, MsgTypeSec.PutState_Connected);
                vlsvPktParam.Add(new ValidationParameters(vsaP1PktParamSt, new List<VoltageParameters>(), true, "Step - 1"));

                ProtocolParameters vsaP3PktParamSt = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_Connected, MsgTypeSec.PutState_SinkTxOK);
                vlsvPktParam.Add(new ValidationParameters(vsaP3PktParamSt, new List<VoltageParameters>(), true, "Step - 1"));

                ProtocolParameters vsaRdPktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_SinkTxOK, MsgTypeSec.PutState_SinkAccept, -1, (PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max));
                vlsvPktParam.Add(new ValidationParameters(vsaRdPktParam, new List<VoltageParameters>(), false, "Step - 2", -1, "Rd Detected"));

                // Tracing the legacy list, the second round fills indices 9 to 11 and Step 13 is
                // 12. When Try.SNK is NO, the helper adds 13 to 16 and returns 15 (PowerSwapWait
                // to Idle) and 16 (Detach) through these out parameters.
                bool bLegacyStatus = Step_13_17_Validation(vlsvPktParam, out iLegacyStep7StatusIndex, out iLegacyStep8StatusIndex);
                if (bLegacyStatus == false)
                    return ObjTestCaseDetails.TestResultObject;

                // The test does not continue if validation fails.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, vlsvPktParam, false);

                if (IsPut_C == Status.NO)
                {
                    // Reads the messages matched during verification. Either one can be null when
                    // its step was not found, and the timing check is then skipped.
                    PDMessage getSinkCapMessage = vlsvPktParam[vsaSrcCapIndex].validatedMsg;
                    PDMessage putSrcCapMessage = vlsvPktParam[snkCapIndex].validatedMsg;
                    if ((getSinkCapMessage != null) && (putSrcCapMessage != null))
                    {
                        double minTimeDiff = PDSpecLimits.dcSRC_DRP_Min * PDSpecLimits.tDRP_Min;
                        double maxTimeDiff = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;
                        double actTimeDifference = -1;

                        // Checks the time between the two matched messages against the DRP period
                        // bounds dcSRC_DRP * tDRP, widened by 2 on each side. The result is
                        // written into the Step 5 entry's result object.
                        actTimeDifference = ObjFuncHelper.ValidateTimeDiff(vlsvPktParam[snkCapIndex].objTestResult, getSinkCapMessage, putSrcCapMessage, minTimeDiff - 2, maxTimeDiff + 2, false, "");
                        if (actTimeDifference == -1)
                        {
                            // When ValidateTimeDiff returns -1, the existing description is
                            // cleared and replaced with the fixed expected-range text.
                            vlsvPktParam[snkCapIndex].objTestResult.TestDesc = "";
                            vlsvPktParam[snkCapIndex].objTestResult.UpdateTestDesc("Obtained time " + actTimeDifference.ToString("#0.###") + "ms. Expected range 15 - 70ms");
                        }
                    }
                }

                // Checks termination between the first-round PowerSwapWait to Idle entry (index 7)
                // and its detach entry (index 8), within 0 to tDetach_ms.
                ObjFuncHelper.ValidateTermination_In_Disabled(vlsvPktParam[iStep8Status], vlsvPktParam[iStep9StatusIndex], false, 0, PDSpecLimits.tDetach_ms, ObjTestCaseDetails.TestId);

                // Runs only when the helper added its second-round pair, which needs a valid VIF
                // read with TYPE_C_PORT_IMPLEMENTS_TRY_SNK not YES.
                if (iLegacyStep8StatusIndex != -1 && iLegacyStep7StatusIndex != -1)
                {
                    ObjFuncHelper.ValidateTermination_In_Disabled(vlsvPktParam[iLegacyStep7StatusIndex], vlsvPktParam[iLegacyStep8StatusIndex], false, 0, PDSpecLimits.tDetach_ms, ObjTestCaseDetails.TestId);
                }

                // vsaSnkCapIndex is set only on the PUT-C path, so in this branch it stays -1 and
                // the guard skips the block. When it does run, a FAIL at the Rd step is lowered to
                // WARNING with a fixed description.
                if (vlsvPktParam.Count > vsaSnkCapIndex && vsaSnkCapIndex != -1)
                {
                    if (vlsvPktParam[vsaSnkCapIndex].objTestResult.TestResult == TestResult.FAIL)
                    {
                        vlsvPktParam[vsaSnkCapIndex].objTestResult.TestResult = TestResult.WARNING;
                        vlsvPktParam[vsaSnkCapIndex].objTestResult.TestDesc = "PUT fails to provide Rd";
                    }
                }
                // Combines all per-step results into the test's result object.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, vlsvPktParam, true);
                return ObjTestCaseDetails.TestResultObject;
            } // Legacy PUT validation.
        }

        /// <summary>
        /// Appends steps 13 to 16, and for legacy ports a second PowerSwapWait and Detach pair, to
        /// the caller's list. Both out indices start at -1 and are set only when that pair is
        /// added. It returns false only when the port implements Try.SNK.
        /// </summary>
        public bool Step_13_17_Validation(List<ValidationParameters> valParam, out int iStep16ValParamIndex_St, out int istep16Sp)
        {
            iStep16ValParamIndex_St = -1;
            istep16Sp = -1;
            bool ret = true;
            try
            {
                // Step - 13
                ProtocolParameters monitorSNK = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_SinkAccept,
                    MsgTypeSec.PutState_Unattached, PDSpecLimits.tCCDebounce_Max, PDSpecLimits.tCCDebounce_Max + 50);
                // Step 13 expects SinkAccept to Unattached between tCCDebounce_Max and
                // tCCDebounce_Max + 50. It follows an entry that ends in SinkAccept in both flows.
                valParam.Add(new ValidationParameters(monitorSNK, new List<VoltageParameters>(), true, "Step - 13"));

                // Reads TYPE_C_PORT_IMPLEMENTS_TRY_SNK, a different VIF element from the
                // TYPE_C_IMPLEMENTS_TRY_SNK checked in Configure.
                Nullable<Status> PUT_Port_ImpTrySNK_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_PORT_IMPLEMENTS_TRY_SNK);

                // If the read fails, only Step 13 has been added and the method still returns
                // true.
                if (ModuleHelper.TryGetVIFElementStatus_New(PUT_Port_ImpTrySNK_Status, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_PORT_IMPLEMENTS_TRY_SNK))
                {
                    if (PUT_Port_ImpTrySNK_Status.GetValueOrDefault() == Status.YES)
                    {
                        // Verifies the list as built so far, then returns false, so the caller
                        // stops adding steps and returns the result already written.
                        ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, valParam, true);
                        return false;
                    }

                    // Step - 15
                    ProtocolParameters monitorSNK1 = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_Unattached,
                        MsgTypeSec.PutState_SinkTryWait);
                    // Expects Unattached to SinkTryWait. The caller's PUT-C Step 7 starts from
                    // SinkTryWait for this reason.
                    valParam.Add(new ValidationParameters(monitorSNK1, new List<VoltageParameters>(), true, "Step - 15"));

                    // Step - 16
                    ProtocolParameters monitorSrcTryRd_Sink = new ProtocolParameters(MsgType.None, MsgTypeSec.None, MsgTypeSec.None,
                        0, (PDSpecLimits.tPDDebounce_Max + PDSpecLimits.tDRPTransition_Max + PDSpecLimits.tDRPTry_Max));
                    // Passes MsgType.None with a window of 0 to tPDDebounce_Max +
                    // tDRPTransition_Max + tDRPTry_Max, and false as its third argument.
                    valParam.Add(new ValidationParameters(monitorSrcTryRd_Sink, new List<VoltageParameters>(), false, "Step - 16"));

                    // The caller takes this branch for legacy ports only. PUT-C ports get their
                    // PowerSwapWait and Detach entries from Validate instead.
                    if (IsPut_C == Status.NO)
                    {
                        ProtocolParameters snkDRPStepTen_PktParam = new ProtocolParameters(MsgType.Attached_SNK, MsgTypeSec.PutState_PowerSwapWait, MsgTypeSec.PutState_Idle);
                        valParam.Add(new ValidationParameters(snkDRPStepTen_PktParam, new List<VoltageParameters>(), true, "Step - 7"));

                        // This index becomes the caller's iLegacyStep7StatusIndex.
                        iStep16ValParamIndex_St = valParam.Count - 1;

                        ProtocolParameters snkDRPStepTen_Param6 = new ProtocolParameters(MsgType.Detach, MsgTypeSec.None, MsgTypeSec.None, 0, PDSpecLimits.tDetach_ms);
                        List<VoltageParameters> vltParam = new List<VoltageParameters>();
                        VoltageParameters snkDRpVolatParam = null; // For TD verifying PUT transition to Unattached.SNK within tDetach
                        TestCaseHelper.PDSecTest snkDRPevents = new TestCaseHelper.PDSecTest("PUT transition to Unattached.SNK within tDetach ", "", TestResult.REQUIRED);
                        double stepTime = PDSpecLimits.tVBUSOFF_Max / 1000.0;
                        snkDRpVolatParam = new VoltageParameters(LSADC_Channel.PDU_CLoad_Output, snkDRPevents, 0, stepTime,
                            PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG);
                        vltParam.Add(snkDRpVolatParam);

                        LSADC_Channel putMuxVal = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
                        stepTime = PDSpecLimits.tVCONNOFF_Max / 1000.0;
                        // Both voltage checks of this detach entry share one PDSecTest object. The
                        // CC-line check passes true here, where the same check in Validate passes
                        // false.
                        VoltageParameters putDrpParam = new VoltageParameters(putMuxVal, snkDRPevents, 0, stepTime, 0,
                            PDSpecLimits.vRd_Default_Min, true, Functional_Volt_Validation.MIN);
                        vltParam.Add(putDrpParam);
                        valParam.Add(new ValidationParameters(snkDRPStepTen_Param6, vltParam, false, "Step - 8"));

                        // This index becomes the caller's iLegacyStep8StatusIndex.
                        istep16Sp = valParam.Count - 1;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged and swallowed, so the method still returns true and the
                // caller goes on with whatever entries were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "4.5.2 -> Step_13_17_Validation -> " + Ex.ToString());
            }
            return ret;
        }
    }
}
