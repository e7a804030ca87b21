/*
 * Gates and scores a test of a DRP port whose VIF sets neither TYPE_C_IMPLEMENTS_TRY_SNK nor
 * TYPE_C_IMPLEMENTS_TRY_SRC. Configure must succeed first: it calls the base configuration and
 * returns true only when the state machine is DRP and both elements read No; otherwise it marks
 * the result not available or skipped. Validate builds an ordered list of expected captured events
 * and passes it to VerifyTestCase. Each event is an EOP transition between tester states, or an
 * OFF or CTX event, with a timing window and optional voltage checks. Indices saved while building
 * the list let two later checks read the matched messages: an Rd voltage average and a termination
 * check.
 */
using System;
using System.Collections.Generic;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_5_3_DRP_Connect_Source_Test : FunctionalTests
    {
        /// <summary>
        /// Sets inherited flags and the sub-sampling ratio before Configure and Validate run; no
        /// capture or VIF work happens here.
        /// </summary>
        public TD_4_5_3_DRP_Connect_Source_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
                : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }
        /// <summary>
        /// Returns true only for a DRP port whose two VIF elements are both readable and No; each
        /// other path returns false, and apart from a failed element read, each of those leaves a
        /// result on TestResultObject.
        /// </summary>
        public override bool Configure()
        {
            bool status = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.DRP)
                {
                    // try_srcResult holds the TRY_SNK element and try_snkResult holds the TRY_SRC
                    // element; the descriptions below follow the element, not the variable name.
                    SelvaDex.Status? try_srcResult = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SNK);
                    // Each raw value is checked with the test result object by
                    // TryGetVIFElementStatus_New, and both checks must pass before the values are
                    // compared.
                    bool try_srcRes = ModuleHelper.TryGetVIFElementStatus_New(try_srcResult, ObjTestCaseDetails.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SNK, true);
                    SelvaDex.Status? try_snkResult = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SRC);
                    bool try_snkRes = ModuleHelper.TryGetVIFElementStatus_New(try_snkResult, ObjTestCaseDetails.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SRC, true);
                    if(try_srcRes&&try_snkRes)
                    {
                        // Any value other than an explicit No, including null, falls to the else
                        // branch.
                        if (try_srcResult == SelvaDex.Status.No && try_snkResult == SelvaDex.Status.No)
                        {
                            base.Configure();
                        }
                        else
                        {
                            status = false;
                            // Without a loaded VIF, the result is not available with the stored
                            // VIF error text. With a loaded VIF, it is skipped, with one
                            // description added per element that is not No, so both may appear.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NA_NotAvailable_Test_not_available);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Skipped_Test_invalid);
                                if (try_srcResult != SelvaDex.Status.No)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to NO");
                                if (try_snkResult != SelvaDex.Status.No)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to NO");
                            }                            
                        }
                    }
                    else
                        status = false;
                }
                else
                {
                    // Non-DRP ports are skipped as invalid without reading either VIF element.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Skipped_Test_invalid);
                    if (ModuleHelper.DUT_Type_C_State_Machine != SelvaDex.Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    status = false;
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so it reaches the caller rather than
                // becoming a false return.
                status = false;
                throw;
            }
            return status;
        }
        public override TestCaseHelper.PDTestResult Validate()
        {
            // The order of Add calls fixes each entry's position, and the indices saved below rely
            // on it; inserting or removing an entry before a saved index changes what the later
            // checks read.
            List<ValidationParameters> lstValParam = new List<ValidationParameters>();
            ProtocolParameters proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                            SelvaDex.MsgTypeSec.CC1,
                                                            SelvaDex.MsgTypeSec.DATA_BIT_07,
                                                            -1, -1, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            List<VoltageParameters> lstVoltageList = new List<VoltageParameters>();
            // Step-1 is the same CC1 to DATA_BIT_07 EOP entry in both branches; it carries a
            // CC-line voltage check only when IsPut_C is No, and otherwise lstVoltageList stays
            // empty.
            if (IsPut_C == SelvaDex.Status.No)
            {
                TestCaseHelper.PDSecTest SinkPwrTransSafeZoneTest = new TestCaseHelper.PDSecTest("Step - 4A(i): PUT_R, Rd in Non-active line", "",
                                                    AppFrameWork.TestResult.NONE);
                // The CC check window ends at the maximum DRP source duty cycle times tDRP_Max,
                // divided by 1000, as every nonzero time given to VoltageParameters in this file
                // is; with 0.7 and 75 this is 0.0525.
                double avgStart = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max / 1000;
                AppFrameWork.LSADC_Channel ActiveCCLine = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                VoltageParameters decoupleCond = new VoltageParameters(ActiveCCLine, SinkPwrTransSafeZoneTest,
                                                         0, avgStart, 0, 0.15);
                if (IsPut_C == SelvaDex.Status.No)
                {
                    lstVoltageList.Add(decoupleCond);
                }
                lstValParam.Add(new ValidationParameters(proParam, lstVoltageList, true, "Step-1", 1, ""));
            }
            else
            {
                lstValParam.Add(new ValidationParameters(proParam, lstVoltageList, true, "Step-1", 1, ""));
            }

            // The OFF entry's window runs from 0 to dcSRC_DRP_Max × tDRP_Max, unscaled here,
            // unlike the voltage windows.
            proParam = new ProtocolParameters(SelvaDex.MsgType.OFF,
                                                              SelvaDex.MsgTypeSec.NOT_APPLICABLE,
                                          SelvaDex.MsgTypeSec.NOT_APPLICABLE,
                                          0, PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max, true, SelvaDex.MsgTypeSec.SECTION_3);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), false, "Step-4", 3));
            // Saved right after Add, so it points at the OFF entry, whose matched message starts
            // the Rd average.
            int offStateIndex = lstValParam.Count - 1;

            // Step-7 must fall within 3 of tDRP_Max on either side; with tDRP_Max 75, that is 72
            // to 78.
            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_07,
                                          SelvaDex.MsgTypeSec.CC1,
                                          PDSpecLimits.tDRP_Max - 3,
                                          PDSpecLimits.tDRP_Max + 3);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-7", 5, ""));
            // lastEOPIndex marks Step-7, whose matched message ends the Rd average.
            int lastEOPIndex = lstValParam.Count - 1;
            proParam = new ProtocolParameters(SelvaDex.MsgType.CTX,
                                                              SelvaDex.MsgTypeSec.NOT_APPLICABLE,
                                          SelvaDex.MsgTypeSec.NOT_APPLICABLE,
                                          0, 100.0, true, SelvaDex.MsgTypeSec.SECTION_3);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), false, "Step-8", 6, ""));

            // Step-10 uses the fixed window 747 to 753 instead of a spec limit.
            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.CC1,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_07, 747, 753);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-10", 8, ""));

            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_07,
                                          SelvaDex.MsgTypeSec.DATA_BIT_08, -1, -1, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            // When IsPut_C is No, Step-12 is added through the overload that takes a single
            // VoltageParameters, with false in place of true. Its active-CC check spans
            // tCCDebounce_Max/1000 to (tCCDebounce_Max + tVCONNON_Max)/1000, with 0 and 0.2 as
            // limits.
            if (IsPut_C == SelvaDex.Status.No)
            {
                TestCaseHelper.PDSecTest SnkTransSafeZoneTest = new TestCaseHelper.PDSecTest("Step - 14D: PUT does not supply Vconn", "",
                                                    AppFrameWork.TestResult.NONE);
                double avgStart = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVCONNON_Max) / 1000;
                AppFrameWork.LSADC_Channel ActiveCCLine = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                VoltageParameters decoupleCond = new VoltageParameters(ActiveCCLine, SnkTransSafeZoneTest,
                                                         PDSpecLimits.tCCDebounce_Max / 1000, avgStart, 0, 0.2);
                lstValParam.Add(new ValidationParameters(proParam, decoupleCond, false, "Step - 12", 9, ""));
            }
            else
                lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step - 12", 9, ""));

            // Step-13 starts at tCCDebounce_Max and ends tVBUSON_Max later; with 200 and 275, the
            // window is 200 to 475.
            double low = PDSpecLimits.tCCDebounce_Max;
            double high = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;
            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_08,
                                          SelvaDex.MsgTypeSec.DATA_BIT_09, low, high);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-13", 10, ""));

            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_09,
                                          SelvaDex.MsgTypeSec.CC1, -1, -1, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-15", 11, ""));
            // lastEopIndex is a separate variable from lastEOPIndex; it marks Step-15, the last
            // EOP, which is paired with the final OFF entry for the termination check.
            int lastEopIndex = lstValParam.Count - 1;

            proParam = new ProtocolParameters(SelvaDex.MsgType.OFF,
                                                              SelvaDex.MsgTypeSec.NOT_APPLICABLE,
                                          SelvaDex.MsgTypeSec.NOT_APPLICABLE, 0, PDSpecLimits.tVBUSOFF_Max);
            List<VoltageParameters> lstVolParamOff = new List<VoltageParameters>();
            TestCaseHelper.PDSecTest SnkGetPwrOffTest = new TestCaseHelper.PDSecTest("Step - 16B: PUT stops sinking current over vbus", "",
                                                AppFrameWork.TestResult.NONE);
            // VBUS is checked from 0 to tVBUSOFF_Max/1000, with 0 and 0.2 in the limit positions,
            // alongside the OFF entry's own 0 to tVBUSOFF_Max window.
            VoltageParameters vbusStopSrc = new VoltageParameters(AppFrameWork.LSADC_Channel.VBUS, SnkGetPwrOffTest,
                                                     0, PDSpecLimits.tVBUSOFF_Max / 1000, 0, 0.2);
            lstVolParamOff.Add(vbusStopSrc);
            lstValParam.Add(new ValidationParameters(proParam, lstVolParamOff, false, "Step-16", 14));
            int offIndex = lstValParam.Count - 1;
            // The checks below read validatedMsg and objTestResult from the saved entries, so they
            // follow this call.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam, false);


            /// Validation

            TestCaseHelper.PDSecTest Secondry_PutActAsHostTest = new TestCaseHelper.PDSecTest("Step - 6: PUT should present Rd", "",
                                                AppFrameWork.TestResult.NONE);
            // Both the OFF and Step-7 messages are needed. The average starts at the OFF message
            // start and lasts until the Step-7 message stops; for example, a start of 2.000 and a
            // stop of 2.090 give 0.090.
            if (lstValParam[offStateIndex].validatedMsg != null && lstValParam[lastEOPIndex].validatedMsg != null)
            {
                SelvaDex.PDMessage endmsg = lstValParam[offStateIndex].validatedMsg;
                SelvaDex.PDMessage desntmsg = lstValParam[lastEOPIndex].validatedMsg;
                AppFrameWork.LSADC_Channel vconn_line = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
                VoltageParameters src_snkVoltAvg = new VoltageParameters(vconn_line, Secondry_PutActAsHostTest, 0, 0,
                                                              PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, true);
                ObjFuncHelper.ValidateAverageValue(src_snkVoltAvg, endmsg.dStartTime, desntmsg.dStopTime - endmsg.dStartTime);
            }
            else
            {
                // If either message is missing, the Rd check is marked not available and no
                // average is taken.
                Secondry_PutActAsHostTest.UpdateTestResult(AppFrameWork.TestResult.NA_NotAvailable_Test_not_available);
                Secondry_PutActAsHostTest.UpdateTestDesc("Incomplete capture, please re-run the test case");
            }
            // In both branches, the Rd result is attached to the OFF entry's result, so it is
            // reported under that step.
            lstValParam[offStateIndex].objTestResult.AddSecTest(Secondry_PutActAsHostTest, true);

            // The termination check pairs the Step-15 EOP with the final OFF entry over 0 to
            // tVBUSOFF_Max.
            ObjFuncHelper.ValidateTermination_In_Disabled(lstValParam[lastEopIndex], lstValParam[offIndex], false,
                                                         0, PDSpecLimits.tVBUSOFF_Max, ObjTestCaseDetails.TestId);
            // Folds every entry's result, including the attached secondary tests, into the test
            // case result that is returned.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValParam);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
