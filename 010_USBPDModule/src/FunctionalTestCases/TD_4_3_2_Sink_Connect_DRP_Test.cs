/*
 * Checks a sink-only port for a connect sequence where the port under test must never supply VBUS
 * or VConn. The constructor turns on data-line checks. Configure runs the base setup only when the
 * state machine is sink and both accessory VIF fields read NO; otherwise it marks the result not
 * applicable or in error. Validate builds an ordered list of expected message pairs, inserts the
 * PDC tester check, and ends with VBUS and VConn voltage limits. It hands the list to
 * VerifyTestCase against the shared TestResultObject, which is what Validate returns.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;


namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_3_2_Sink_Connect_DRP_Test : FunctionalTests
    {


        public TD_4_3_2_Sink_Connect_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : 
            base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // These flags are set in the constructor on every run, before Configure decides
            // whether the test applies at all.
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = true;
            // The sub-sampling ratio comes from the module helper, so the capture resolution
            // follows whatever SetSamplingRatio derives from these arguments.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }


        public override bool Configure()
        {
            // Starts true and is cleared on every refusing path; only the branch through
            // base.Configure can leave a true value, and there it carries the base result.
            bool bRetStatus = true;

            try
            {
                // A non-sink state machine skips both VIF reads and drops straight to the
                // NOT_APPLICABLE branch at the bottom.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.sink)
                {

                    Status? cc1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                    // The helper receives the result object and the field id, so a failed lookup
                    // can be reported against this test; its boolean only gates whether the two
                    // statuses are compared.
                    var cc1Value = ModuleHelper.TryGetVIFElementStatus_New(cc1,
                        ObjTestCaseDetails.TestResultObject,
                        USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);

                    Status? cc2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IS_VCONN_POWERED_ACCESSORY);
                    var cc2Value = ModuleHelper.TryGetVIFElementStatus_New(cc2,
                        ObjTestCaseDetails.TestResultObject,
                        USB_PD_Module_C2_Enums.TYPE_C_IS_VCONN_POWERED_ACCESSORY);


                    // If either lookup reports failure, Configure returns false without writing a
                    // result or description here.
                    if (cc1Value && cc2Value)
                    {
                        // Both fields must be exactly NO; a null status compares unequal to
                        // Status.no, so a missing field also lands in the else branch.
                        if (cc1 == Status.no && cc2 == Status.no)
                        {
                            bRetStatus = base.Configure();
                        }
                        else
                        {
                            bRetStatus = false;

                            // An unloaded VIF is reported as ERROR with the helper's stored VIF
                            // error text, not as NOT_APPLICABLE.
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                // Each offending field appends its own description, so when both
                                // are wrong the result carries two messages.
                                if (cc1 != Status.no)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to NO");

                                if (cc2 != Status.no)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_VCONN_POWERED_ACCESSORY is not set to NO");

                                if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.sink)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to sink");

                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                            }
                        }
                    }
                    else
                        bRetStatus = false;
                }
                else
                {
                    bRetStatus = false;

                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);

                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.sink)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to sink");
                }


            }
            catch (Exception ex)
            {
                // The exception is rethrown, so the caller sees it and the return below is never
                // reached on this path.
                bRetStatus = false;
                throw;
            }

            return bRetStatus;

        }


        public override PDTestResult Validate()
        {

            // The index variables below point into this list, so the order in which entries are
            // added fixes which entries they name.
            List<ValidationParameters> lstAllTestPortions = new List<ValidationParameters>();
            int iSkippedCount = 0;
            int iStaticAt5VEndIndex = 0;
            int vSafe5VEndIndex = 0;


            #region Step -1  ID

            // Step 1 expects Discover_Identity followed by Source_Capabilities, with -1 in the two
            // numeric slots that the Request-to-PS_RDY step fills with spec limits.
            ProtocolParameters PPMsgDiscoverID = new ProtocolParameters(
                    MsgType.SOP_,
                    MsgTypeSec.Discover_Identity,
                    MsgTypeSec.Source_Capabilities,
                    -1,
                    -1,
                    false,
                    MsgTypeSec.None);

            // The last argument is the step number shown for the entry; there is no Step 4 entry,
            // so numbering jumps from 3 to 5.
            ValidationParameters VPMsgDiscoverID = new ValidationParameters(
                PPMsgDiscoverID,
                new List<VoltageParameters>(),
                true,
                "Step - 1",
                1);

            lstAllTestPortions.Add(VPMsgDiscoverID);

            #endregion
            #region Step -2 Accept the specified defined profile by the test procedure

            ProtocolParameters PPMSG1 = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Source_Capabilities,
                MsgTypeSec.Accept,
                -1,
                -1,
                false,
                MsgTypeSec.None);


            ValidationParameters VPMSG1 = new ValidationParameters(
                PPMSG1,
                new List<VoltageParameters>(),
                true,
                "Step -2",
                2);

            lstAllTestPortions.Add(VPMSG1);

            #endregion
            #region Step -3
            // This is the only entry with fixed literal bounds, 28 and 32, instead of -1 or
            // PDSpecLimits values.
            ProtocolParameters PPPSRDYG3 = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Accept,
                MsgTypeSec.Source_Capabilities,
                28,
                32,
                false,
                MsgTypeSec.None);

            ValidationParameters VPPSRDYG3 = new ValidationParameters(
                PPPSRDYG3,
                new List<VoltageParameters>(),
                true,
                "Step -3",
                3);

            lstAllTestPortions.Add(VPPSRDYG3);

            #endregion
            #region Step -5


            ProtocolParameters PPMSG1Step5 = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Source_Capabilities,
                MsgTypeSec.Request,
                -1,
                -1,
                false,
                MsgTypeSec.None);

            ValidationParameters VPMSG1Step5 = new ValidationParameters(
                PPMSG1Step5,
                new List<VoltageParameters>(),
                true,
                "Step -5",
                5);


            lstAllTestPortions.Add(VPMSG1Step5);


            // The upper bound is the sum of two maxima, for example 200 plus 275 giving 475, while
            // tCCDebounce_Min becomes the lower bound.
            double dMaxDPChangeTime = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;

            ProtocolParameters PPMSG2Step5 = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Request,
                MsgTypeSec.PS_RDY,
                PDSpecLimits.tCCDebounce_Min,
                dMaxDPChangeTime,
                false,
                MsgTypeSec.None);


            ValidationParameters VPMSG2Step5 = new ValidationParameters(
                PPMSG2Step5,
                new List<VoltageParameters>(),
                true,
                "Step -5",
                6);


            lstAllTestPortions.Add(VPMSG2Step5);

            // Five entries exist at this point, so this records index 4, the Request-to-PS_RDY
            // entry.
            iStaticAt5VEndIndex = lstAllTestPortions.Count - 1;


            // The PDC tester check for the rdo220 configuration runs here, between the message
            // steps, and its result becomes a ready-made entry numbered 7; iSkippedCount is passed
            // by reference for the helper to update.
            var RetStatus = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.rdo220, ref iSkippedCount);

            lstAllTestPortions.Add(new ValidationParameters(RetStatus,
                "Step - 6",
                7));


            

            ProtocolParameters PPMSG2Step6 = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.PS_RDY,
                MsgTypeSec.Discover_Identity,
                -1,
                -1,
                false,
                MsgTypeSec.None);

            // The final step attaches two voltage checks to the PS_RDY-to-Discover_Identity pair.
            List<VoltageParameters> MsgVolValidationStep6 = new List<VoltageParameters>();

            var secTest1 = new PDSecTest("Step - 8B: PUT should not source vbus", "", TestResult.Passed);
            // VBUS must average between vSafe0V_Min and vSafe0V_Max; tVBUSOFF_Max is divided by
            // 1000, so this constructor takes that duration in a unit 1000 times larger than the
            // raw limit.
            VoltageParameters Volt1Step6 = new VoltageParameters(LSADC_Channel.VBUS, secTest1, 0.35, PDSpecLimits.tVBUSOFF_Max / 1000, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max,
                                                                                                                    false, Functional_Volt_Validation.AVG);

            MsgVolValidationStep6.Add(Volt1Step6);

            var secTest2 = new PDSecTest("Step - 8C: PUT should not source vconn", "", TestResult.Passed);
            // The line to watch is chosen at run time by the helper, so the VConn check follows
            // whichever line it returns.
            var vConnActiveCC = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
            // The average on that line must stay between 0 and VConn_Min_V.
            VoltageParameters Volt2Step6 = new VoltageParameters(vConnActiveCC, secTest2, 0, PDSpecLimits.tVBUSOFF_Max / 1000, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG);

            MsgVolValidationStep6.Add(Volt2Step6);

            ValidationParameters VPSMgG6 = new ValidationParameters(
                PPMSG2Step6,
                MsgVolValidationStep6,
                true,
                "Step -7",
                8);


            lstAllTestPortions.Add(VPSMgG6);

            // Seven entries now exist, so this index is 6, the voltage-checked final entry.
            vSafe5VEndIndex = lstAllTestPortions.Count - 1;
            #endregion

            // All entries are verified in one call against the shared result object; this file
            // passes true here and does no further result update afterwards.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstAllTestPortions, true, 0, 0);



            return ObjTestCaseDetails.TestResultObject;
        }


    }
}
