/*
 * Checks how a dual-role port under test behaves when a Vconn-powered accessory is attached.
 * Configure lets the run go ahead only for a DRP state machine with IsPut_C not connected, and
 * otherwise records why it stopped. Validate builds an ordered list of expected entries, each
 * naming a pair of states or a voltage window, and has the helper match them against captured
 * traffic. It then derives timing results from the start times of the matched messages. Indexes
 * saved while the list is built tell the later code which entries to read, and all entries,
 * including ones appended after matching, go to the helper for the final result.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using USB_PDModule.FunctionalTestCases;
using static USB_PDModule.Functional_Volt_Validation;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_8_3_DRP_Connect_Vconn_Accessory_Test : FunctionalTests
    {
        private int InternalTestId;
        /// <summary>
        /// Passes the test details, common configuration and helper to the base class, then sets
        /// this test's subsampling ratio with fixed arguments.
        /// </summary>
        public TD_4_8_3_DRP_Connect_Vconn_Accessory_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false, 100);
        }

        /// <summary>
        /// Returns true only when the DUT state machine is DRP and IsPut_C is NotConnected; any
        /// other combination returns false and writes a result and description to the test result
        /// object.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP && IsPut_C == Status.NotConnected)
                {
                    base.Configure();
                    // Pauses for a fixed interval after base configuration before reporting
                    // success.
                    ObjCommonConfi.WaitFor(70000);
                }
                else
                {
                    bRetVal = false;
                    // The VIF check runs only on the failure path, so with no VIF loaded the
                    // result is FailStop and neither the role reason nor the PUT reason is
                    // recorded.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FailStop);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded");
                    }
                    else
                    {
                        // Both descriptions are added when both conditions fail, and the result is
                        // then Abort rather than FailStop.
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machin is not set to DRP");
                        }
                        if (IsPut_C == Status.Connected)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PUT is not PUT_R");
                        }
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Abort);
                    }
                }
            }
            catch (Exception)
            {
                bRetVal = false;
                // Rethrown to the caller, so no return value is produced on this path.
                throw;
            }
            return bRetVal;
        }

        /// <summary>
        /// Any exception is logged and swallowed, and the test result object is returned in every
        /// case, holding whatever was written before the failure.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                List<ValidationParameters> lstValidationParams = new List<ValidationParameters>();
                // Step 1 expects a move from Reject to Wait; -1 for both limits is passed where
                // later entries pass a time bound.
                ProtocolParameters objProtocolDetails = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.Reject,
                   MsgTypeSec.Wait, -1, -1, false);
                lstValidationParams.Add(new ValidationParameters(objProtocolDetails, new List<VoltageParameters>(),
                    true, "Step - 1", 3));
                // Equals tDRP_Max multiplied by (1 - dcSRC_DRP_Min); for example, a limit of 100
                // with a duty of 0.5 gives 50, which Step 2 uses as its upper time bound.
                double d50ms = (PDSpecLimits.tDRP_Max) - (PDSpecLimits.dcSRC_DRP_Min * PDSpecLimits.tDRP_Max);
                objProtocolDetails = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.Wait, MsgTypeSec.Attach_Accessory, 0, d50ms,
                    false);
                lstValidationParams.Add(new ValidationParameters(objProtocolDetails, new List<VoltageParameters>(),
                    true, "Step - 2", 4));

                // Index of the Step 2 entry (Wait to Attach_Accessory); its matched message start
                // time is the reference point for the tCCDebounce, Vbus and Vconn checks below.
                int nValIndex = lstValidationParams.Count - 1;

                Status? IsEmarkEnabled = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Emarker_Present);
                // Stays 0 when Step 3A(ii) is not added, in which case it points at the Step 1
                // entry.
                int nAddnlVal = 0;
                if (ModuleHelper.TryGetVIFElementStatus_New(IsEmarkEnabled, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Emarker_Present))
                {
                    if (IsEmarkEnabled == Status.Connected)
                    {
                        // Step 3A(ii) is added only when the VIF reports an e-marker present, and
                        // expects a DATA message with all other fields ignored.
                        objProtocolDetails = new ProtocolParameters(MsgType.DATA, MsgTypeSec.IGN,
                               MsgTypeSec.IGN, -1, -1, false, MsgTypeSec.IGN);
                        lstValidationParams.Add(new ValidationParameters(objProtocolDetails, new List<VoltageParameters>(),
                            true, "Step - 3A(ii)", 6));
                        nAddnlVal = lstValidationParams.Count - 1;
                    }
                }

                objProtocolDetails = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.Attach_Accessory,
                   MsgTypeSec.Vconn_Swap, -1, -1, false);
                lstValidationParams.Add(new ValidationParameters(objProtocolDetails, new List<VoltageParameters>(),
                    true, "Step - 4", 7));

                // Index of the Step 4 entry (Attach_Accessory to Vconn_Swap), used as the end of
                // the search windows below.
                int nValIndex2 = lstValidationParams.Count - 1;

                objProtocolDetails = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.Vconn_Swap,
                   MsgTypeSec.Reject, -1, -1, false);
                lstValidationParams.Add(new ValidationParameters(objProtocolDetails, new List<VoltageParameters>(),
                    true, "Step - 5", 12));
                objProtocolDetails = new ProtocolParameters(MsgType.IGN, MsgTypeSec.IGN,
                   MsgTypeSec.IGN, -1, -1, false);
                // The line returned here is the one checked for Vconn dropping in Step 5A.
                var som = ObjFuncHelper.GetVconn_or_ActiveCC_Line();

                var lstOlt = new List<VoltageParameters>();

                PDSecTest objVconnTest = new PDSecTest("Step - 5A: PUT stops sourcing Vconn");
                // The time bounds are divided by 1000 because the spec limits are in milliseconds
                // while message times are in seconds; Vconn must stay between 0 and VConn_Min_V
                // within tVCONNOFF_Max.
                VoltageParameters objVconnStop = new VoltageParameters(som, objVconnTest, 0, (PDSpecLimits.tVCONNOFF_Max / 1000),
                     0, PDSpecLimits.VConn_Min_V, false, AVG, false);

                lstOlt.Add(objVconnStop);

                PDSecTest objVbusTest = new PDSecTest("Step - 5B: PUT stops sourcing Vbus");
                // Vbus must fall inside the vSafe0V range within tVBUSOFF_Max.
                VoltageParameters objVConnOff = new VoltageParameters(LSADC_Channel.Vbus_DAC_FB, objVbusTest, 0, (PDSpecLimits.tVBUSOFF_Max / 1000), PDSpecLimits.vSafe0V_Min,
                    PDSpecLimits.vSafe0V_Max, false, AVG, false);
                lstOlt.Add(objVConnOff);

                lstValidationParams.Add(new ValidationParameters(objProtocolDetails, lstOlt,
                    false, "Step - 6", 13));

                // Matches every entry against captured traffic; the validatedMsg fields read below
                // are only used after this call, and a null one means that step was not found.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationParams, false);
                if (IsEmarkEnabled == Status.Connected)
                {
                    double dStartTime = 0;
                    PDTestResult objTestResultTCCDebounce = new PDTestResult("PUT transitions to Try.SNK within tCCDebounce");
                    // Both Step 2 and Step 4 must have matched, because the search runs from the
                    // Step 2 start time across the gap up to the Step 4 start time.
                    if (lstValidationParams[nValIndex].validatedMsg != null && lstValidationParams[nValIndex2].validatedMsg != null)
                    {
                        var pdMsg4 = lstValidationParams[nValIndex].validatedMsg;
                        var pdMsg5 = lstValidationParams[nValIndex2].validatedMsg;
                        double dTimeRange = pdMsg5.dStartTime - pdMsg4.dStartTime;
                        var m_ActCCLine = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
                        // Looks for a clock tick on the active CC line inside that window with the
                        // argument 0.2; a returned tick of 0 is treated as not found.
                        var nTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)m_ActCCLine, pdMsg4.dStartTime, dTimeRange, 0.2);
                        if (nTick != 0)
                        {
                            dStartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(nTick);
                            // Converted to milliseconds; for example, a Step 2 message at 1.200 s
                            // and a tick at 1.310 s give 110 ms, which passes only if below
                            // tCCDebounce_Max.
                            double dDebounce = ((dStartTime - pdMsg4.dStartTime) * 1000);
                            string strStartTime = "Start time : " + pdMsg4.dStartTime.ToString("#0.###") + "S";
                            objTestResultTCCDebounce.UpdateTestDesc(strStartTime);
                            var passFailStatus = dDebounce < PDSpecLimits.tCCDebounce_Max ? TestResult.Pass : TestResult.Fail;
                            objTestResultTCCDebounce.UpdateTestResult(passFailStatus);
                            string strdebounceTime = string.Format("Should be less than {0}ms. Obtained time {1}ms", PDSpecLimits.tCCDebounce_Max, dDebounce.ToString("#0.####"));
                            objTestResultTCCDebounce.UpdateTestDesc(strdebounceTime);
                        }
                        else
                        {
                            objTestResultTCCDebounce.UpdateTestResult(TestResult.FailStop);
                            objTestResultTCCDebounce.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        objTestResultTCCDebounce.UpdateTestResult(TestResult.FailStop);
                        objTestResultTCCDebounce.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }

                    // Appended after matching as Step 3A(i), so the helper receives it as a
                    // finished result.
                    lstValidationParams.Add(new ValidationParameters(objTestResultTCCDebounce, "Step - 3A(i)", 5));

                    if (lstValidationParams[nAddnlVal].validatedMsg != null)
                    {
                        var IgnMsg = lstValidationParams[nAddnlVal].validatedMsg;
                        // Measured from dStartTime, which holds the tick time found above or 0
                        // when no tick was found, to the Step 3A(ii) message, in milliseconds.
                        double dTimeAftrSnk = ((IgnMsg.dStartTime - dStartTime) * 1000);
                        string strStartTimeTry = "Start time: " + dStartTime.ToString("#0.###") + "S";
                        lstValidationParams[nAddnlVal].objTestResult.UpdateTestDesc(strStartTimeTry);
                        // Passes when the gap is under tTryCCDebounce_Max plus tDRPTry_Max; for
                        // example, with limits of 20 and 75 ms, a gap of 90 ms passes.
                        if (dTimeAftrSnk < PDSpecLimits.tTryCCDebounce_Max + PDSpecLimits.tDRPTry_Max)
                            lstValidationParams[nAddnlVal].objTestResult.UpdateTestResult(TestResult.Pass);
                        else
                        {
                            lstValidationParams[nAddnlVal].objTestResult.UpdateTestResult(TestResult.Fail);
                        }
                        string strdebounceTime = string.Format("Should be less than {0}ms. Obtained time {1}ms", PDSpecLimits.tTryCCDebounce_Max + PDSpecLimits.tDRPTry_Max, dTimeAftrSnk.ToString("#0.####"));
                        lstValidationParams[nAddnlVal].objTestResult.UpdateTestDesc(strdebounceTime);
                    }
                }
                // Both values are in seconds and are reused by the Vbus check and then by the
                // Vconn check.
                double offSet = 0, timeToValidate = 0;
                if (IsEmarkEnabled == Status.Connected)
                {
                    PDTestResult objTestResultVbus = new PDTestResult("PUT sources Vbus within tTryCCDebounce + tVbusON");
                    var valParam4 = lstValidationParams[nAddnlVal];
                    if (valParam4.validatedMsg != null)
                    {
                        // With an e-marker, the Vbus window starts tTryCCDebounce_Min after the
                        // Step 3A(ii) message; for example, a message at 2.000 s with a 10 ms
                        // minimum starts the window at 2.010 s.
                        offSet = valParam4.validatedMsg.dStartTime + PDSpecLimits.tTryCCDebounce_Min / 1000;
                        timeToValidate = (PDSpecLimits.tTryCCDebounce_Min + PDSpecLimits.tVBUSON_Max) / 1000;
                        /// Calling functional helper method to validate whether Vbus is sourced within tTryCCDebounce + tVbusON after end of
                        /// Vbus transition State.
                        var objTestVbus = new PDSecTest("Vbus validation");
                        var voltageVbus = new VoltageParameters(LSADC_Channel.Vbus_DAC_FB, objTestVbus,
                            PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, AVG);
                        // Averages Vbus over the window and checks the average against the vSafe5V
                        // range, writing into objTestVbus.
                        ObjFuncHelper.ValidateAverageValue(voltageVbus, offSet, timeToValidate, false);
                        objTestResultVbus.AddSecTest(objTestVbus);
                    }
                    else
                    {
                        objTestResultVbus.UpdateTestResult(TestResult.FailStop);
                        objTestResultVbus.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                    lstValidationParams.Add(new ValidationParameters(objTestResultVbus, "Step - 4A", 8));
                }
                else
                {
                    PDTestResult objTestResultVbus = new PDTestResult("PUT sources vbus within tCCDebounce + tVbusON");
                    // Without an e-marker, the window instead starts tCCDebounce_Max after the
                    // Step 2 message and lasts tCCDebounce_Max plus tVBUSON_Max.
                    var valParam4 = lstValidationParams[nValIndex];
                    if (valParam4.validatedMsg != null)
                    {
                        offSet = valParam4.validatedMsg.dStartTime + PDSpecLimits.tCCDebounce_Max / 1000;
                        timeToValidate = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max) / 1000;
                        /// Calling functional helper method to validate whether Vbus is sourced within tCCDebounce + tVbusON after end of
                        /// Vbus transition State.
                        var objTestVbus = new PDSecTest("Vbus validation");
                        var voltageVbus = new VoltageParameters(LSADC_Channel.Vbus_DAC_FB, objTestVbus,
                            PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, AVG);
                        ObjFuncHelper.ValidateAverageValue(voltageVbus, offSet, timeToValidate, false);
                        objTestResultVbus.AddSecTest(objTestVbus);
                    }
                    else
                    {
                        objTestResultVbus.UpdateTestResult(TestResult.FailStop);
                        objTestResultVbus.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                    lstValidationParams.Add(new ValidationParameters(objTestResultVbus, "Step - 4B", 9));
                }
                int nValIndex4D = 0;
                // Returns a finished result for the tester check in source mode, appended as Step
                // 4D(i).
                var objTestResultPDC = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.SrcMode, ref nValIndex4D
                    );
                lstValidationParams.Add(new ValidationParameters(objTestResultPDC, "Step - 4D(i)", 10));

                PDTestResult objTestResultVconn = new PDTestResult("PUT sources Vconn within tVconnON");
                // Connected runs the Vconn check, NotApplicable records a VIF error, and any other
                // IsPut_V value adds no Step 4E entry.
                if (IsPut_V == Status.Connected)
                {
                    var valParam_4E = lstValidationParams[nValIndex];
                    var valParam_4 = lstValidationParams[nValIndex2];
                    if (valParam_4E.validatedMsg != null && valParam_4.validatedMsg != null)
                    {
                        var pdMsgList = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                        // Takes the last message on the port A stream that lies between the Step 2
                        // and Step 4 start times and whose state moved from Wait to
                        // Attach_Accessory; its start time anchors the Vconn window.
                        var foundPDMsg = pdMsgList.FindLast(x => ((x.dStartTime >= valParam_4E.validatedMsg.dStartTime) &&
                        (x.dStartTime <= valParam_4.validatedMsg.dStartTime) &&
                        (x.fsmState_Present == MsgTypeSec.Attach_Accessory) &&
                        (x.fsmState_Previous == MsgTypeSec.Wait)));
                        /// Calling functional helper method to Whether Vconn is sourced within tVconnON after end of
                        /// Vconn transition State.
                        PDSecTest objTestVconn = new PDSecTest("Vconn validation");
                        if (foundPDMsg != null)
                        {
                            offSet = foundPDMsg.dStartTime;
                            // The window covers tCCDebounce_Max, tVCONNON_Max and tVBUSON_Max
                            // added together, then converted from milliseconds to seconds.
                            timeToValidate = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVCONNON_Max + PDSpecLimits.tVBUSON_Max) / 1000;
                            var voltageVconn = new VoltageParameters(ObjFuncHelper.GetVconn_or_ActiveCC_Line(), objTestVconn,
                                PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, AVG);
                            ObjFuncHelper.ValidateAverageValue(voltageVconn, offSet, timeToValidate, false);
                            objTestResultVconn.AddSecTest(objTestVconn);
                        }
                        else
                        {
                            objTestResultVconn.UpdateTestResult(TestResult.FailStop);
                            objTestResultVconn.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        objTestResultVconn.UpdateTestResult(TestResult.FailStop);
                        objTestResultVconn.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                    lstValidationParams.Add(new ValidationParameters(objTestResultVconn, "Step - 4E", 11));
                }
                else if (IsPut_V == Status.NotApplicable)
                {
                    objTestResultVconn.UpdateTestResult(TestResult.FailStop);
                    objTestResultVconn.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    lstValidationParams.Add(new ValidationParameters(objTestResultVconn, "Step - 4E", 11));
                }
                // Passes every entry, both matched steps and appended results, so the helper can
                // update the overall result.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValidationParams);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
