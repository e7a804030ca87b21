/*
 * Runs a compliance test on a device that should act as a Source, with a shorter chain of markers
 * than the Try.SRC case. Configure uses the same gate: it configures only when the Type-C state
 * machine is Source, and otherwise marks the result INDETERMINATE or NOT_APPLICABLE depending on
 * whether a VIF is loaded. Validate builds ordered ValidationParameters entries, some with
 * embedded Vbus checks, adds the tester validation result, and passes everything to
 * VerifyTestCase. It has no try/catch, so exceptions from the helpers reach the caller.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_2_5_Source_Connect_Try_SNK_DRP_Test : FunctionalTests
    {

        public TD_4_2_5_Source_Connect_Try_SNK_DRP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The tester role is a field reached through the type name, so this assignment affects
            // every later reader until it is reassigned.
            FunctionalHelper.m_TesterPowerRole = SelvaDex.ControllerConfigEnum.Source;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        public override bool Configure()
        {
            bool retValue = true;
            try
            {
                SelvaDex.Type_C_State_Machine sourceTypecState = ModuleHelper.DUT_Type_C_State_Machine;
                if (sourceTypecState == SelvaDex.Type_C_State_Machine.Source)
                {

                    base.Configure();

                }
                else
                {
                    // retValue is false whenever the device is not a Source, whether or not a VIF
                    // is loaded. Only the recorded result and description differ between the two
                    // cases.
                    retValue = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INDETERMINATE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source");
                    }
                }
            }
            catch (Exception)
            {
                retValue = false;
                throw;
            }
            return retValue;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            List<ValidationParameters> listValidationParameter = new List<ValidationParameters>();

            #region VALIDATE MESSAGES
            ProtocolParameters seenSrcRdParam = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.HardReset, SelvaDex.MsgTypeSec.PowerSupplyReset);
            listValidationParameter.Add(new ValidationParameters(seenSrcRdParam, new List<VoltageParameters>(), true, "Step - 1", 1));

            // The Step 2 window is given fixed bounds of 1 and 2.
            ProtocolParameters snkRdyParam = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.PowerSupplyReset, SelvaDex.MsgTypeSec.Standard_SNK_RDY_Signal, 1, 2);
            listValidationParameter.Add(new ValidationParameters(snkRdyParam, new List<VoltageParameters>(), true, "Step - 2", 2));

            // The Step 3 window is centred on dcSRC_DRP_Min × tDRP_Min and widened by 2 on each
            // side. For example, a product of 50 gives bounds of 48 to 52.
            double drpTry_Min = (PDSpecLimits.dcSRC_DRP_Min * PDSpecLimits.tDRP_Min);
            ProtocolParameters hardResetParam = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.Standard_SNK_RDY_Signal, SelvaDex.MsgTypeSec.PowerSupplyReset, drpTry_Min - 2, drpTry_Min + 2);
            listValidationParameter.Add(new ValidationParameters(hardResetParam, new List<VoltageParameters>(), true, "Step - 3", 3));


            // Step 4 matches a Data_Role_Swapped message, and it uses Standard_HardReset_Signal as
            // both its start and end marker.
            ProtocolParameters tryStateParam = new ProtocolParameters(SelvaDex.MsgType.Data_Role_Swapped, SelvaDex.MsgTypeSec.Standard_HardReset_Signal, SelvaDex.MsgTypeSec.Standard_HardReset_Signal);
            List<VoltageParameters> voltageParameters = new List<VoltageParameters>();
            TestCaseHelper.PDSecTest debounceSecTest = new TestCaseHelper.PDSecTest("Step - 5A: PUT's Vbus Range validation", "", TestResult.NOT_EXECUTED);
            // The time is scaled with PDSpecLimits.Thousand, so the Vbus window is given in the
            // same units as the other VoltageParameters durations.
            var debounceTime = (PDSpecLimits.tVBUSON_Max + PDSpecLimits.tCCDebounce_Max) / PDSpecLimits.Thousand;

            // Vbus is averaged from offset 0 over debounceTime and must lie within vSafe5V. The
            // outcome is reported as the "Step - 5A" secondary test.
            VoltageParameters evaluateVbusParam = new VoltageParameters(LSADC_Channel.Vbus, debounceSecTest, 0, debounceTime,
                                PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG);
            voltageParameters.Add(evaluateVbusParam);
            // This entry passes false where the other entries pass true.
            listValidationParameter.Add(new ValidationParameters(tryStateParam, voltageParameters, false, "Step - 4", 4));

            int errorCode = 0;
            // The tester validation runs with the Source role, and its result becomes the "Step -
            // 5B" entry.
            TestCaseHelper.PDTestResult tstValidation = ObjFuncHelper.Validate_PDC_Tester(SelvaDex.ControllerConfigEnum.Source, ref errorCode);
            listValidationParameter.Add(new ValidationParameters(tstValidation, "Step - 5B", 5));

            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, true);
            #endregion
            // The result object that VerifyTestCase filled is returned as it stands.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
