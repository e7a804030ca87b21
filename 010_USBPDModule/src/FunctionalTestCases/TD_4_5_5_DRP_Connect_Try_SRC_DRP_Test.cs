/*
 * Gates and scores a DRP test that runs only when the VIF sets TYPE_C_IMPLEMENTS_TRY_SNK and
 * TYPE_C_IMPLEMENTS_TRY_SRC both to No. Validate builds an ordered list of expected EOP
 * transitions through tester states CC1, CC2, DATA_BIT_00, DATA_BIT_08, DATA_BIT_09 and back to
 * CC1. The list also holds a result from Validate_PDC_Tester and a closing OFF event, and is
 * matched by VerifyTestCase. Saved list indices then drive a VBUS average between the Step-3 and
 * Step-4 messages against the vSafe5V limits. A termination check runs on the last EOP and OFF
 * entries before all results are rolled up.
 */
using System;
using System.Collections.Generic;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_5_5_DRP_Connect_Try_SRC_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// Sets the same inherited flags as TD_4_5_3; only the first SetSamplingRatio argument, 50,
        /// differs.
        /// </summary>
        public TD_4_5_5_DRP_Connect_Try_SRC_DRP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
                : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false, 100);
        }
        /// <summary>
        /// Returns true only for a DRP port whose two VIF elements are readable and both No. A
        /// failed element read returns false without adding a result here; the other false paths
        /// record not available or skipped.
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
                    bool try_srcRes = ModuleHelper.TryGetVIFElementStatus_New(try_srcResult, ObjTestCaseDetails.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SNK, true);
                    SelvaDex.Status? try_snkResult = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SRC);
                    bool try_snkRes = ModuleHelper.TryGetVIFElementStatus_New(try_snkResult, ObjTestCaseDetails.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.CONFIG_TYPE_C_IMPLEMENTS_TRY_SRC, true);
                    if (try_srcRes&&try_snkRes)
                    {
                        // A null value or any value other than No takes the else branch.
                        if (try_srcResult == SelvaDex.Status.No && try_snkResult == SelvaDex.Status.No)
                        {
                            base.Configure();
                        }
                        else
                        {
                            status = false;
                            // A missing VIF gives not available with the VIF error text. A loaded
                            // VIF gives skipped, with one description per element that is not No.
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
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Skipped_Test_invalid);
                    if (ModuleHelper.DUT_Type_C_State_Machine != SelvaDex.Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    status = false;
                }
            }
            catch (Exception)
            {
                status = false;
                // Rethrown unchanged, so exceptions reach the caller instead of becoming a false
                // return.
                throw;
            }
            return status;
        }
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Entry positions follow the order of Add calls, and every index saved below depends
            // on that order.
            List<ValidationParameters> lstValParam = new List<ValidationParameters>();
            ProtocolParameters proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.CC1,
                                                              SelvaDex.MsgTypeSec.CC2,
                                                              -1, -1, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            // Like the other untimed EOP entries here, Step-1 (CC1 to CC2) passes bounds of -1
            // with the flag false.
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-1", 1, ""));

            // The Step-3 upper bound is tDRP_Max minus the truncated product of the minimum duty
            // cycle and tDRP_Max, plus 5. With 75 and 0.3, that is 75 − 22 + 5 = 58.
            int slop = PDSpecLimits.tDRP_Max - (int)((PDSpecLimits.dcSRC_DRP_Min) * PDSpecLimits.tDRP_Max) + 5;
            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.CC2,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_00,
                                                              0, slop, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step - 3", 5, ""));
            // IndexOfSrcEOP marks Step-3, whose message start opens the VBUS average.
            int IndexOfSrcEOP = lstValParam.Count - 1;

            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_00,
                                          SelvaDex.MsgTypeSec.DATA_BIT_08, -1, -1, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);

            AppFrameWork.LSADC_Channel vconn_line = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
            var slopForGoodCRCResponce = 20;
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step - 4 ", 6, ""));
            // IndexOfSntEOP marks Step-4, whose message start closes the VBUS average.
            int IndexOfSntEOP = lstValParam.Count - 1;


            // Step-6 spans tPDDebounce_Min to five times tPDDebounce_Max; with 10 and 20, that is
            // 10 to 100.
            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_08,
                                          SelvaDex.MsgTypeSec.DATA_BIT_09,
                                               PDSpecLimits.tPDDebounce_Min,
                                               PDSpecLimits.tPDDebounce_Max * 5, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-6", 7, ""));

            int snkSinkRequestIndex = 0;
            // Validate_PDC_Tester runs before VerifyTestCase, and its result is added as Step-7B
            // through the overload that takes a PDTestResult instead of ProtocolParameters.
            TestCaseHelper.PDTestResult dcLevel = ObjFuncHelper.Validate_PDC_Tester(SelvaDex.ControllerConfigEnum.TYPE_C_AUTH_PD_CONTROLLER, ref snkSinkRequestIndex);
            lstValParam.Add(new ValidationParameters(dcLevel, "Step - 7B", 8, ""));

            proParam = new ProtocolParameters(SelvaDex.MsgType.EOP,
                                                              SelvaDex.MsgTypeSec.DATA_BIT_09,
                                          SelvaDex.MsgTypeSec.CC1, -1, -1, false, SelvaDex.MsgTypeSec.NOT_APPLICABLE);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), true, "Step-8", 9, ""));
            // indexOfEOP marks Step-8, the last EOP, which is paired with the OFF entry saved next
            // for the termination check.
            int indexOfEOP = lstValParam.Count - 1;

            proParam = new ProtocolParameters(SelvaDex.MsgType.OFF,
                                                             SelvaDex.MsgTypeSec.NOT_APPLICABLE,
                                          SelvaDex.MsgTypeSec.NOT_APPLICABLE, 0,
                                               PDSpecLimits.tVBUSOFF_Max);
            lstValParam.Add(new ValidationParameters(proParam, new List<VoltageParameters>(), false, "Step - 9", 10));
            int offIndex = lstValParam.Count - 1;

            // The VBUS check below reads validatedMsg and objTestResult from saved entries, so it
            // follows this call.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam, false);

            TestCaseHelper.PDSecTest srcShouldSouceVbusTest = new TestCaseHelper.PDSecTest("Step - 2C: PUT should source vbus", "",
                                                AppFrameWork.TestResult.NONE);
            // Both the Step-3 and Step-4 messages are needed; if either is missing, the check is
            // marked not available with the incomplete-capture text.
            if (lstValParam[IndexOfSrcEOP].validatedMsg != null && lstValParam[IndexOfSntEOP].validatedMsg != null)
            {

                SelvaDex.PDMessage endmsg = lstValParam[IndexOfSrcEOP].validatedMsg;
                SelvaDex.PDMessage desntmsg = lstValParam[IndexOfSntEOP].validatedMsg;
                // The first duration runs from the Step-3 start to the Step-4 start, and it also
                // bounds the search for VBUS reaching vSafe5V_Min.
                double avgDur = desntmsg.dStartTime - endmsg.dStartTime;
                VoltageParameters snksrcCableAvg = new VoltageParameters(AppFrameWork.LSADC_Channel.VBUS, srcShouldSouceVbusTest,
                                                         avgDur, 0, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true);

                // Finds the first tick after the step-3 message at which VBUS reaches vSafe5V
                // minimum, so the average skips the rise time.
                long clkStart = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)AppFrameWork.LSADC_Channel.VBUS, endmsg.dStartTime, avgDur, PDSpecLimits.vSafe5V_Min, true);
                double srcSnkAvgStartTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkStart);
                double avgEndTime = desntmsg.dStartTime;
                // A returned time of 0 or less falls back to the Step-3 start. For example, with
                // Step-3 at 1.00, Step-4 at 1.30 and VBUS reaching the minimum at 1.05, the
                // average covers 1.05 to 1.30, a duration of 0.25; with the fallback, it covers
                // 1.00 to 1.30.
                if (srcSnkAvgStartTime <= 0)
                    srcSnkAvgStartTime = endmsg.dStartTime;
                avgDur = avgEndTime - srcSnkAvgStartTime;
                ObjFuncHelper.ValidateAverageValue(snksrcCableAvg, srcSnkAvgStartTime, avgDur);
            }
            else
            {
                srcShouldSouceVbusTest.UpdateTestResult(AppFrameWork.TestResult.NA_NotAvailable_Test_not_available);
                srcShouldSouceVbusTest.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
            }
            // In both branches, the VBUS result is attached to the Step-3 entry's result.
            lstValParam[IndexOfSrcEOP].objTestResult.AddSecTest(srcShouldSouceVbusTest, true);

            // The termination check pairs the Step-8 EOP with the Step-9 OFF entry over 0 to
            // tVBUSOFF_Max.
            ObjFuncHelper.ValidateTermination_In_Disabled(lstValParam[indexOfEOP], lstValParam[offIndex], false, 0, PDSpecLimits.tVBUSOFF_Max, ObjTestCaseDetails.TestId);


            // Folds every entry's result, including the attached VBUS check, into the returned
            // test case result.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValParam);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
