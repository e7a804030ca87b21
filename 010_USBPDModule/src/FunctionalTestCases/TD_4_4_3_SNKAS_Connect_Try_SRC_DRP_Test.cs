/*
 * Runs a functional test in which the device under test acts as a sink and the tester takes the
 * sink (SNK) power role. Configure lets the test go ahead only when the VIF marks
 * TYPE_C_SUPPORTS_AUDIO_ACCESSORY and TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY as active and the
 * DUT Type-C state machine is SNK. Otherwise it records Error or Fail with reasons and returns
 * false. Validate builds an ordered list of expected protocol steps and adds the tester-side
 * validation result. VerifyTestCase then judges that list into the shared TestResultObject, which
 * Validate returns.
 */
namespace USB_PDModule.FunctionalTestCases
{
    using System;
    using System.Collections.Generic;
    using SelvaDex;
    using TestCaseHelper;
    using AppFrameWork;
    
    class TD_4_4_3_SNKAS_Connect_Try_SRC_DRP_Test : FunctionalTests
    {
        public TD_4_4_3_SNKAS_Connect_Try_SRC_DRP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails,
                                              PD_TesterCommCfg objCommonConfi,
                                              FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The tester is set to SNK here, and Validate later calls Validate_PDC_Tester with the
            // same SNK role.
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.SNK;
            // The ratio comes from ModuleHelper.SetSamplingRatio for the value 500 and is kept in
            // uiSubSamplingRatio.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500);
        }

        /// <summary>
        /// configures the test case settings
        /// </summary>
        /// <returns>returns true if configuration is success else returns false</returns>
        public override bool Configure()
        {
            bool bStatus = true;

            try
            {
                // All three conditions must hold; if any one fails, the else branch checks them
                // again one by one to report which failed.
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) == Status.ACTIVE && ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) == Status.ACTIVE && ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK)
                {
                    // Both data-line flags are set before base.Configure() runs. Its return value
                    // is ignored, so bStatus stays true on this path.
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;
                    base.Configure();
                }
                else
                {
                    bStatus = false;
                    // A VIF that is not loaded is reported as Error, and the individual capability
                    // checks are skipped.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded");
                    }
                    else
                    {
                        // Each unmet condition calls UpdateTestDesc on its own, so one run can
                        // report up to three reasons before the result is set to Fail.
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.SNK)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machine is not set to SNK");
                        }
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY) != Status.ACTIVE)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to YES");
                        }
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY) != Status.ACTIVE)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY is not set to YES");
                        }
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch(Exception)
            {
                // The exception is rethrown, so the caller gets the exception rather than a false
                // return.
                bStatus = false;
                throw;
            }

            return bStatus;
        }

        /// <summary>
        /// Validate Test sequence and DUT responses
        /// </summary>
        /// <returns>Returns test result with reslut updated</returns>
        public override PDTestResult Validate()
        {
            // Each entry pairs a ProtocolParameters with a step label and an index. The labels run
            // Step-1 to Step-5 and then Step-9 and Step-10, while the indices run 1 to 7.
            List<ValidationParameters> SequenceValidationparams = new List<ValidationParameters>();

            ProtocolParameters expected = new ProtocolParameters(MsgType.PRLReset, MsgTypeSec.PDMsg, MsgTypeSec.PDMsg);
            SequenceValidationparams.Add(new ValidationParameters(expected, new List<VoltageParameters>(), true, "Step-1", 1));

            ProtocolParameters expected1 = new ProtocolParameters(MsgType.AMSInitiated, MsgTypeSec.SrcCap, MsgTypeSec.GoodCRC);
            SequenceValidationparams.Add(new ValidationParameters(expected1, new List<VoltageParameters>(), true, "Step-2", 2));

            // Unlike steps 1 and 2, this step and the ones built with extra arguments pass two
            // numbers and false after the two message types.
            ProtocolParameters expected2 = new ProtocolParameters(MsgType.AMSInitiated, MsgTypeSec.GoodCRC, MsgTypeSec.SrcCap_Cable, 4, 6, false);
            SequenceValidationparams.Add(new ValidationParameters(expected2, new List<VoltageParameters>(), true, "Step-3", 3));

            ProtocolParameters expected3 = new ProtocolParameters(MsgType.AMSInitiated, MsgTypeSec.SrcCap_Cable, MsgTypeSec.DiscoveryIdentity, 0, 72, false);
            SequenceValidationparams.Add(new ValidationParameters(expected3, new List<VoltageParameters>(), true, "Step-4", 4));

            // Here those numeric positions take PDSpecLimits values: tCCDebounce_Min, and the sum
            // tCCDebounce_Max + tAMETimeout_ms.
            ProtocolParameters expected4 = new ProtocolParameters(MsgType.AMSInitiated, MsgTypeSec.DiscoveryIdentity, MsgTypeSec.GoodCRC, PDSpecLimits.tCCDebounce_Min, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tAMETimeout_ms, false);
            SequenceValidationparams.Add(new ValidationParameters(expected4, new List<VoltageParameters>(), true, "Step-5", 5));

            ProtocolParameters expected5 = new ProtocolParameters(MsgType.AMSInitiated, MsgTypeSec.GoodCRC, MsgTypeSec.DiscoverIdentityNAK);
            SequenceValidationparams.Add(new ValidationParameters(expected5, new List<VoltageParameters>(), true, "Step-9", 6));

            // Same pattern as step 5, but tVBUSON_Max is added to tCCDebounce_Max instead of
            // tAMETimeout_ms.
            ProtocolParameters expected6 = new ProtocolParameters(MsgType.AMSInitiated, MsgTypeSec.DiscoverIdentityNAK, MsgTypeSec.DiscoverSVIDs, PDSpecLimits.tCCDebounce_Min, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max, false);
            SequenceValidationparams.Add(new ValidationParameters(expected6, new List<VoltageParameters>(), true, "Step-10", 7));

            // retries is passed by ref to Validate_PDC_Tester, and its value is not read
            // afterwards.
            int retries = 0;
            PDTestResult tempReturn = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.SNK, ref retries);
            // The tester-side result is added as a ready PDTestResult with index 9 instead of as
            // expected protocol parameters.
            SequenceValidationparams.Add(new ValidationParameters(tempReturn, "Step - 6A(ii)", 9, ""));

            // VerifyTestCase writes its verdict into TestResultObject, the same object returned on
            // the next line.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, SequenceValidationparams, true, 0, 0);

            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
