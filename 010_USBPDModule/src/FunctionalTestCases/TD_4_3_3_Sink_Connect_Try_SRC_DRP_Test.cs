/*
 * Runs the same sink connect sequence as the plain sink test but adds a VConn check between two
 * validated entries when IsPut_C is NO. Configure accepts only a sink state machine whose two
 * accessory VIF fields are NO; otherwise it marks the result not applicable or in error. Validate
 * builds an ordered list of message-pair entries, the PDC tester result and a final
 * voltage-checked entry, then calls VerifyTestCase. Afterwards it reads the validated messages of
 * two remembered entries to time the extra VConn check. It then calls UpdateTestResult and returns
 * the shared TestResultObject, logging any exception instead of throwing it.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;


namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_3_3_Sink_Connect_Try_SRC_DRP_Test : FunctionalTests
    {

        public TD_4_3_3_Sink_Connect_Try_SRC_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : 
            base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Data-line validation is switched on in the constructor for every run, whether or not
            // Configure later accepts the test.
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = true;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }


        public override bool Configure()
        {
            // This is cleared on every refusing path; the accepting path leaves it true.
            bool bRetStatus = true;

            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.sink)
                {

                    // Both lookups pass the result object and field id to the helper so that a
                    // failed read can be reported against this test.
                    Status? cc1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                    var audioAccess_TryVeirifyFromVIF = ModuleHelper.TryGetVIFElementStatus_New(cc1,
                                                                                                ObjTestCaseDetails.TestResultObject,
                                                                                                USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);

                    Status? cc2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IS_VCONN_POWERED_ACCESSORY);
                    var IsVCOnn_Powered_TryVeirifyFromVIF = ModuleHelper.TryGetVIFElementStatus_New(cc2,
                                                                                                ObjTestCaseDetails.TestResultObject,
                                                                                                USB_PD_Module_C2_Enums.TYPE_C_IS_VCONN_POWERED_ACCESSORY);


                    // When either read fails, false is returned without setting a result here.
                    if (audioAccess_TryVeirifyFromVIF && IsVCOnn_Powered_TryVeirifyFromVIF)
                    {
                        // A null status is not equal to Status.no, so a missing field is refused
                        // like a YES.
                        if (cc1 == Status.no && cc2 == Status.no && ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.sink)
                        {
                            // On this branch bRetStatus stays true regardless of what
                            // base.Configure returns.
                            base.Configure();
                        }
                        else
                        {
                            bRetStatus = false;

                            // An unloaded VIF gives ERROR with the helper's stored error text, not
                            // NOT_APPLICABLE.
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                // Each field that is not NO appends its own description, so both
                                // problems can appear together.
                                if (cc1 != Status.no)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to NO");

                                if (cc2 != Status.no)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_VCONN_POWERED_ACCESSORY is not set to NO");


                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                            }
                        }
                    }
                    else
                        bRetStatus =false;
                    
                }
                else
                {
                    // A non-sink state machine is refused before any VIF field is read.
                    bRetStatus = false;

                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);

                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.sink)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to sink");
                }


            }
            catch (Exception ex)
            {
                // The exception propagates to the caller, so this return value is never observed
                // on that path.
                bRetStatus = false;
                throw;
            }

            return bRetStatus;

        }


        public override PDTestResult Validate()
        {
            // Any exception in the validation body is logged, and the result object is still
            // returned in whatever state it reached.
            try
            {


                // These two indices name list positions that are read after verification to bound
                // the extra VConn check.
                List<ValidationParameters> lstAllTestPortions = new List<ValidationParameters>();
                int iStaticAt5VEndIndex = 0;
                int vSafe5VEndIndex = 0;



                #region Step -1  VDM Discover ID

                // Step 1 pairs Discover_Identity with the following Source_Capabilities, with -1
                // in both numeric slots.
                ProtocolParameters PPMsgDiscoverID = new ProtocolParameters(
                        MsgType.SOP_,
                        MsgTypeSec.Discover_Identity,
                        MsgTypeSec.Source_Capabilities,
                        -1,
                        -1,
                        false,
                        MsgTypeSec.None);

                ValidationParameters VPMsgDiscoverID = new ValidationParameters(
                    PPMsgDiscoverID,
                    new List<VoltageParameters>(),
                    true,
                    "Step - 1",
                    1);

                lstAllTestPortions.Add(VPMsgDiscoverID);

                #endregion
                #region Step -2 Accept the specified defined profile by the test procedure

                // Step 2 pairs Source_Capabilities with the Accept that follows it.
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
                    "Step - 2",
                    2);

                lstAllTestPortions.Add(VPMSG1);

                #endregion
                #region Step -3
                // This entry alone uses literal bounds, 28 and 32, in place of -1 or spec limits.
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
                    "Step - 3",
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
                    "Step - 5",
                    5);


                lstAllTestPortions.Add(VPMSG1Step5);


                // The upper bound adds tCCDebounce_Max and tVBUSON_Max, for example 200 plus 275
                // gives 475, and tCCDebounce_Min is the lower bound.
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
                    "Step - 5",
                    6);


                lstAllTestPortions.Add(VPMSG2Step5);

                // Five entries have been added, so this is index 4, the Request-to-PS_RDY entry
                // that later supplies the start time of the VConn window.
                iStaticAt5VEndIndex = lstAllTestPortions.Count - 1;

                int iSkippedCount = 0;
                // The rdo220 tester check runs here and its result is inserted as a prebuilt entry
                // between the message steps.
                var RetStatus = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.rdo220, ref iSkippedCount);

                lstAllTestPortions.Add(new ValidationParameters(RetStatus,
                    "Step - 6",
                    7));

                // The final pair is PS_RDY followed by Discover_Identity, and it carries the
                // voltage limits built below.
                ProtocolParameters PPMSG2Step6 = new ProtocolParameters(
                    MsgType.SOP_,
                    MsgTypeSec.PS_RDY,
                    MsgTypeSec.Discover_Identity,
                    -1,
                    -1,
                    false,
                    MsgTypeSec.None);

                List<VoltageParameters> MsgVolValidationStep6 = new List<VoltageParameters>();

                var secTest1 = new PDSecTest("Step - 8B: PUT should not source vbus", "", TestResult.Passed);
                // Average VBUS must lie between vSafe0V_Min and vSafe0V_Max over a duration of
                // tVBUSOFF_Max divided by 1000.
                VoltageParameters Volt1Step6 = new VoltageParameters(LSADC_Channel.VBUS, secTest1, 0.35, PDSpecLimits.tVBUSOFF_Max / 1000, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max,
                                                                                                                        false, Functional_Volt_Validation.AVG);

                MsgVolValidationStep6.Add(Volt1Step6);

                var secTest2 = new PDSecTest("Step - 8C: PUT should not source vconn", "", TestResult.Passed);
                // The watched line is chosen by the helper at run time.
                var vConnActiveCC = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                // The VConn-or-CC line must average between 0 and VConn_Min_V over the same
                // duration.
                VoltageParameters Volt2Step6 = new VoltageParameters(vConnActiveCC, secTest2, 0, PDSpecLimits.tVBUSOFF_Max / 1000, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG);

                MsgVolValidationStep6.Add(Volt2Step6);

                ValidationParameters VPSMgG6 = new ValidationParameters(
                    PPMSG2Step6,
                    MsgVolValidationStep6,
                    true,
                    "Step - 7",
                    7);



                lstAllTestPortions.Add(VPSMgG6);

                // Seven entries now exist, so this is index 6; the pair of indices is 4 and 6.
                vSafe5VEndIndex = lstAllTestPortions.Count - 1;


                // False is passed here, and UpdateTestResult is called at the end after the extra
                // secondary check has been attached.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstAllTestPortions, false, 0, 0);



                // The extra VConn check applies only when IsPut_C is NO; otherwise no secondary
                // check is added.
                if (IsPut_C == Status.no)
                {

                    var VPHardReset = new PDSecTest("Step - 6D: PUT_R should not apply Vconn", "", TestResult.Passed);

                    // The validated messages are read only after VerifyTestCase has run; if either
                    // is null, the check cannot be timed and is reported as an incomplete capture.
                    if (lstAllTestPortions[iStaticAt5VEndIndex].validatedMsg != null && lstAllTestPortions[vSafe5VEndIndex].validatedMsg != null)
                    {
                        // The window length is the gap between the two start times; for example,
                        // starts at 1.2 and 1.9 give a duration of 0.7.
                        double dur = lstAllTestPortions[vSafe5VEndIndex].validatedMsg.dStartTime - lstAllTestPortions[iStaticAt5VEndIndex].validatedMsg.dStartTime;

                        var vConnAfter5V = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);

                        // The line must stay between 0 and VConn_Min_V for the whole gap between
                        // the two entries.
                        VoltageParameters Volt3Step6 = new VoltageParameters(vConnAfter5V, VPHardReset, 0, dur, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG);

                        // The measurement is anchored at the start time of entry 4, so it covers
                        // the span from that message to the start of entry 6.
                        ObjFuncHelper.ValidateLSADCVoltage(Volt3Step6, false, lstAllTestPortions[iStaticAt5VEndIndex].validatedMsg.dStartTime);

                    }
                    else
                    {
                        // ERROR is set on the secondary check rather than on the main result, so
                        // the rerun hint appears under that check.
                        VPHardReset.UpdateTestResult(TestResult.ERROR);
                        VPHardReset.UpdateTestDesc("Incomplete capture, please rerun the test case");
                    }

                    // The check is attached to entry 4 in both outcomes, so an incomplete capture
                    // still shows up in the report.
                    lstAllTestPortions[iStaticAt5VEndIndex].objTestResult.AddSecTest(VPHardReset);
                }

                #endregion

                // The overall result is recomputed from all entries, including the secondary check
                // that was just attached.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstAllTestPortions);
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the caller receives the result object in
                // whatever state it reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return ObjTestCaseDetails.TestResultObject;
        }


    }
}
