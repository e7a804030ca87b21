/*
 * Runs a USB PD functional test in which a dual-role device under test, acting as sink, accepts a
 * power role swap. Configure lets the test proceed only when the device is DRP and its VIF sets
 * ACCEPTS_PR_SWAP_AS_SNK to YES. Otherwise it records NOT_APPLICABLE or NOT_SUPPORTED. Validate
 * builds one list of ValidationParameters and runs VerifyTestCase over it. It then reads the
 * message matched for the Soft_Reset/Accept entry to time the detach and the VCONN checks, appends
 * those results, and passes the whole list to UpdateTestResult.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    internal class TD_4_10_4_Sink_PR_Swap_Test : FunctionalTests
    {

        public TD_4_10_4_Sink_PR_Swap_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false);
        }

        #region Configure and Validate methods

        public override bool Configure()
        {
            bool processedOk = true;

            try
            {
                // Read once here so that both the gate below and the NOT_SUPPORTED descriptions
                // use the same VIF value.
                Status stsAcceptsPRSwapAsSNK = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ACCEPTS_PR_SWAP_AS_SNK);
                // Both conditions must hold. Only then does the base configuration run and its
                // result get ANDed into processedOk.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP && stsAcceptsPRSwapAsSNK == Status.YES)
                {
                    processedOk &= base.Configure();
                }
                else
                {
                    processedOk = false;
                    // Without a loaded VIF, the case is reported as NOT_APPLICABLE with the
                    // helper's VIF error text. With a VIF loaded, it is NOT_SUPPORTED, and a
                    // description is written for each condition that failed, so both are written
                    // when both fail.
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to DRP");
                        if (stsAcceptsPRSwapAsSNK != Status.YES)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("ACCEPTS_PR_SWAP_AS_SNK is not set to YES");
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_SUPPORTED);
                    }
                }
            }
            catch (Exception e)
            {
                processedOk = false;
                // The exception is rethrown, so the caller sees the failure instead of a false
                // return value.
                throw;
            }

            return processedOk;
        }

        public override PDTestResult Validate()
        {
            List<ValidationParameters> lstFinalValidate = new List<ValidationParameters>();
          

            // The first three entries each pair two control message types with a step label and a
            // number. All of them pass the same -1, -1 and false arguments and an empty voltage
            // list.
            ProtocolParameters prtclPRSr = new ProtocolParameters(MsgType.Control_Message, MsgTypeSec.Accept, MsgTypeSec.PR_Swap, -1, -1, false);
            lstFinalValidate.Add(new ValidationParameters(prtclPRSr, new List<VoltageParameters>(), true, "Step - 1", 1));

            ProtocolParameters prtclPS_RDY1 = new ProtocolParameters(MsgType.Control_Message, MsgTypeSec.PR_Swap, MsgTypeSec.PS_RDY, -1, -1, false);
            lstFinalValidate.Add(new ValidationParameters(prtclPS_RDY1, new List<VoltageParameters>(), true, "Step - 3", 3));

            ProtocolParameters prtclPS_RDY2 = new ProtocolParameters(MsgType.Control_Message, MsgTypeSec.PS_RDY, MsgTypeSec.Source_Capabilities, -1, -1, false);
            lstFinalValidate.Add(new ValidationParameters(prtclPS_RDY2, new List<VoltageParameters>(), true, "Step - 4", 4));

            int pdcTesterStFromGlbIndex = 0;
            // The start index is passed by reference from 0.
            PDTestResult pdcStTesterOutput = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.SPR_SINK, ref pdcTesterStFromGlbIndex);
            lstFinalValidate.Add(new ValidationParameters(pdcStTesterOutput, "Step - 6", 5));

            int fromIndex = 0;
            PDTestResult prSw    = new PDTestResult(TestValidationPriority.Mandatory);
            prSw.TestName        = "PR_Swap validation";
            // The returned message anchors both the data-role search below and the start of the
            // VCONN window later. A null result disables both.
            PDMessage prSwResult = ObjFuncHelper.Validate_PR_Swap_Sequence(prSw, true, true, ref fromIndex);
            // The helper's iProtCaptureIndex is added onto the capture index already held by prSw.
            prSw.ProtCaptureIndex += ObjFuncHelper.iProtCaptureIndex;
            lstFinalValidate.Add(new ValidationParameters(prSw, "Step - 7", 6));


            //  Validate data role - should not change
            PDTestResult perDataRoleTest = new PDTestResult(TestValidationPriority.Mandatory);
            perDataRoleTest.TestName = "DUT should maintain its data role";
            if (prSwResult != null)
            {
                List<PDMessage> lstPDMsg = ObjFuncHelper.CheckDataRole(PD_PORT_Type.DUT_UFP, prSwResult.ActualGlobalIndex);

                // Any message returned by CheckDataRole counts as a mismatch, and only the first
                // one's global index is reported.
                if (lstPDMsg.Count > 0) //Means there is a data role mismatch
                {
                    perDataRoleTest.UpdateTestResult(TestResult.FAILED);
                    perDataRoleTest.UpdateTestDesc("Mismatch in data role of DUT packets. " + UsbPDHelper.PacketDesc + lstPDMsg[0].ActualGlobalIndex);
                }
                else perDataRoleTest.UpdateTestResult(TestResult.PASSED);

            }
            else
            {
                // A freshly built result is only switched to NOT_APPLICABLE while it still reads
                // TEST_INCOMPLETE.
                if (perDataRoleTest.TestResult == TestResult.TEST_INCOMPLETE)
                {
                        perDataRoleTest.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        perDataRoleTest.UpdateTestDesc("Incomplete capture, could not validate data role of DUT packets");
                    }
            }

            lstFinalValidate.Add(new ValidationParameters(perDataRoleTest, "Step - 9C", 16));


            ProtocolParameters prtclAcceptPR_Ctrl = new ProtocolParameters(MsgType.Control_Message, MsgTypeSec.Soft_Reset, MsgTypeSec.Accept, -1, -1, false);
            lstFinalValidate.Add(new ValidationParameters(prtclAcceptPR_Ctrl, new List<VoltageParameters>(), true, "Step - 11", 17));

            // This is taken right after the seventh entry (Steps 1, 3, 4, 6, 7, 9C, 11) is added,
            // so it is 6. Later entries are only appended, so the index keeps pointing at the
            // Soft_Reset/Accept entry.
            int contractIndex = lstFinalValidate.Count - 1; // The accept message will be at last index of lstFinalValidate

            PDSecTest voltStepOutTest = new PDSecTest("Step - 12C: PUT stops sourcing vbus within tVbusOFF", "", TestResult.TEST_INCOMPLETE);
            // tVBUSOFF_Max is divided by 1000 before being passed in. The measured CC_ADC level is
            // averaged and checked against the vSafe0V range.
            VoltageParameters voltSrCapIn5V = new VoltageParameters(LSADC_Channel.CC_ADC, voltStepOutTest, PDSpecLimits.tVBUSOFF_Max / 1000, 0.100, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG);
            // The state machine picks the entry type: Assert for DFP, De_Assert for UFP or DRP,
            // and a NOT_APPLICABLE result for anything else. Because Configure only proceeds for
            // DRP, the De_Assert branch is the one used after a successful Configure.
            if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP)
            {
                ProtocolParameters prtclAsst     = new ProtocolParameters(MsgType.Assert, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, false);
                ValidationParameters valAssert12 = new ValidationParameters(prtclAsst, voltSrCapIn5V, true, "Step - 12A", 10);
                lstFinalValidate.Add(valAssert12);
            }
            else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
            {
                ProtocolParameters prtclDeAsst     = new ProtocolParameters(MsgType.De_Assert, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, false);
                ValidationParameters valDeassert12 = new ValidationParameters(prtclDeAsst, voltSrCapIn5V, false, "Step - 12B", 20);
                lstFinalValidate.Add(valDeassert12);
            }
            else
            {
                PDTestResult unattachedSnkTest = new PDTestResult(TestValidationPriority.Mandatory);
                unattachedSnkTest.TestName = "PUT's transition to Unattached.SNK";
                unattachedSnkTest.UpdateTestResult(TestResult.NOT_APPLICABLE);
                unattachedSnkTest.UpdateTestDesc("Type_C_State machine is not proper");
                lstFinalValidate.Add(new ValidationParameters(unattachedSnkTest, "Step - 12", 8));
            }

            // Entries added after this call are not seen by VerifyTestCase. validatedMsg of the
            // contract entry is read only after this call has processed the list.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstFinalValidate, false);


            PDTestResult tVbusOffTest = new PDTestResult("PUT transition to unattached within tDetach", "");
            if (lstFinalValidate[contractIndex].validatedMsg != null)
            {
                PDMessage pdMsgAccept = lstFinalValidate[contractIndex].validatedMsg;
                int nextAcceptIndex = pdMsgAccept.ActualGlobalIndex;
                // Both searches start from the Accept message's global index.
                PDMessage pdMsgAssert = ObjFuncHelper.Get_Assertion_Message(nextAcceptIndex, MsgType.Assert, MsgTypeSec.NA, MsgTypeSec.NA);
                PDMessage pdMsgDeassert = ObjFuncHelper.Get_Assertion_Message(nextAcceptIndex, MsgType.De_Assert, MsgTypeSec.NA, MsgTypeSec.NA);
                bool isPDMsgAssert = false;
                // double.MaxValue marks "nothing found". The earlier of Assert and De_Assert wins.
                // For example, Assert at 3.2 ms and De_Assert at 1.5 ms give 1.5 ms with
                // isPDMsgAssert false.
                double timeDiffMs = double.MaxValue;
                if (GetTimeDiff(pdMsgAccept, pdMsgAssert) != -1)
                {
                    timeDiffMs = GetTimeDiff(pdMsgAccept, pdMsgAssert);
                    isPDMsgAssert = true;
                }

                double tempTimeDiffPRswap = GetTimeDiff(pdMsgAccept, pdMsgDeassert);
                if (tempTimeDiffPRswap != -1 && tempTimeDiffPRswap < timeDiffMs)
                {
                    timeDiffMs = tempTimeDiffPRswap;
                    isPDMsgAssert = false;
                }

                // Still at the sentinel means neither an Assert nor a De_Assert was timed.
                if (timeDiffMs == double.MaxValue)
                {
                    tVbusOffTest.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    tVbusOffTest.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                else
                {
                    string timeDesc = "";
                    // A slightly negative difference, above -2 ms, is taken as its absolute value
                    // and tagged. For example, -0.4 becomes 0.4 with "Abs value".
                    if (timeDiffMs < 0 && timeDiffMs > -2)
                    {
                        timeDiffMs = Math.Abs(timeDiffMs);
                        timeDesc = "Abs value";
                    }

                    // The millisecond difference is passed divided by 1000, with bounds 0 and
                    // tDetach_ms.
                    ObjFuncHelper.ValidateTimeDiff(tVbusOffTest, 0, PDSpecLimits.tDetach_ms, timeDiffMs / 1000, true, timeDesc);

                    //Rp Rd Disable time and difference from Tdetach start
                    bool isLSADC = false;
                    // The returned time is on the same clock as dStartTime, since it is subtracted
                    // from it below. On the non-LSADC path, -1 means no time was found.
                    double stTime = ObjFuncHelper.validateRp_Rd_Detect_Disabled_TimeDiff_LSADC(pdMsgAccept.dStartTime, timeDiffMs, isPDMsgAssert, out isLSADC);
                    double stTimediff = -1;
                    if (isLSADC == false)
                    {
                        if (stTime != -1)
                        {
                            // A start-time difference times 1000 gives milliseconds. For example,
                            // 2.0105 - 2.0100 gives 0.5 ms. Only a value within 0..tDetach_ms
                            // overrides the earlier result with PASSED; otherwise the
                            // ValidateTimeDiff result stays.
                            stTimediff = stTime - pdMsgAccept.dStartTime;
                            stTimediff *= 1000;
                            if (stTimediff <= PDSpecLimits.tDetach_ms && stTimediff >= 0)
                            {
                                tVbusOffTest.TestResult = TestResult.PASSED;
                                tVbusOffTest.TestDesc = "Obtained time difference " + stTimediff.ToString("#0.###") + "ms";
                            }
                        }
                    }
                    else
                    {
                        // On the LSADC path the difference is only logged, and the result from
                        // ValidateTimeDiff is left as it is.
                        stTimediff = stTime - pdMsgAccept.dStartTime;
                        stTimediff *= 1000;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "#LS time difference " + ObjTestCaseDetails.TestId + ": " + stTimediff.ToString("#0.###") + "ms");
                    }
                }
            }
            else
            {
                tVbusOffTest.UpdateTestResult(TestResult.NOT_APPLICABLE);
                tVbusOffTest.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
            }
            // Appended after VerifyTestCase, so only the final UpdateTestResult takes it into
            // account.
            lstFinalValidate.Add(new ValidationParameters(tVbusOffTest, "Step-12", 18));

            // The VCONN check runs only when IsPut_C is NO. It needs both the PR_Swap sequence
            // message and the matched Accept message to bound its window.
            if (IsPut_C == Status.NO)
            {
                PDTestResult tVconOffTest = new PDTestResult("PUT_R should not souce vconn", "");
                if (prSwResult != null && lstFinalValidate[contractIndex].validatedMsg != null)
                {
                    double startTime  = prSwResult.dStartTime;
                    double endTime    = lstFinalValidate[contractIndex].validatedMsg.dStartTime;
                    // The helper's returned result replaces the local object, so it is renamed
                    // afterwards.
                    tVconOffTest      = ObjFuncHelper.Validate_Vconn(startTime, endTime,false);
                    tVconOffTest.TestName = "PUT_R does not source VCONN";
                }
                else
                {
                    tVconOffTest.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    tVconOffTest.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstFinalValidate.Add(new ValidationParameters(tVconOffTest, "Step-9B", 6));

            }
            // This aggregates every entry, including the detach and VCONN results added after
            // VerifyTestCase.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstFinalValidate, true);




            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Returns (msgSp - msgSt) start times times 1000, so 1.0000 and 1.0025 give 2.5. It
        /// returns -1 when either message is null or an exception is logged.
        /// </summary>
        public double GetTimeDiff(PDMessage msgSt, PDMessage msgSp)
        {
            double timeDiffMs = -1;
            try
            {
                if (msgSt != null && msgSp != null)
                {
                    timeDiffMs = (msgSp.dStartTime - msgSt.dStartTime) * 1000;
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }

            return timeDiffMs;
        }

        #endregion
    }
}
