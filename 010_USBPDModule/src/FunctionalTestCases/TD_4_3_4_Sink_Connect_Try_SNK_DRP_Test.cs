/*
 * Checks a Type-C sink device under test against a Try.SNK connection scenario. Configure accepts
 * the run only when the configured state machine is Sink and the VIF marks the device as
 * supporting neither audio accessories nor VCONN-powered accessories; otherwise it records Fail or
 * ErrorInTest on the result object that both methods share. Validate builds an ordered list of
 * message-to-message timing steps, some carrying voltage checks, and hands the whole list to
 * ObjFuncHelper.VerifyTestCase. Afterwards it reads the matched messages stored at two remembered
 * list positions to run one more VCONN check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// TD 4.3.4 SINK as SNK DRP: G3.T1, G6.T1
    /// </summary>
    class TD_4_3_4_Sink_Connect_Try_SNK_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// The flags below are inherited fields. They are set in the constructor, so every instance
        /// has them whether or not Configure accepts the run.
        /// </summary>
        public TD_4_3_4_Sink_Connect_Try_SNK_DRP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = true;
            // The sampling ratio is computed once per instance by ModuleHelper.SetSamplingRatio
            // and kept in the inherited field.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        /// <summary>
        /// TD 4.3.4.1.1 DUT Connect and Try.SNK Sink Path (SNK DRP)
        /// TD 4.3.4.1.2 DUT Connect and Try.SNK Try State
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Starts as true and stays true when base.Configure() runs, because that call's return
            // value is not used; every rejection path below sets it to false.
            bool bConfigResult = true;

            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Sink)
                {
                    // The nullable Status is read first and then passed, with its element name and
                    // the result object, to TryGetVIFElementStatus_New, whose boolean gates the
                    // checks below.
                    Status? AudioAccessory = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                    bool bAudioAccessorySet = ModuleHelper.TryGetVIFElementStatus_New(AudioAccessory, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY, true);

                    Status? VconnCapability = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IS_VCONN_POWERED_ACCESSORY);
                    bool bVconnPowerSet = ModuleHelper.TryGetVIFElementStatus_New(VconnCapability, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IS_VCONN_POWERED_ACCESSORY, true);

                    // If either lookup returns false, the run is rejected here without this method
                    // adding a description.
                    if (bAudioAccessorySet && bVconnPowerSet)
                    {
                        // Only the pair No/No is accepted. For example, Yes for audio accessory
                        // with No for VCONN-powered adds one description below, while Yes/Yes adds
                        // two.
                        if (AudioAccessory == Status.No && VconnCapability == Status.No)
                        {
                            base.Configure();
                        }
                        else
                        {
                            bConfigResult = false;
                            // A missing VIF is reported as ErrorInTest with the helper's stored
                            // VIF error text, not as a Fail of the device.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ErrorInTest);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }

                            else
                            {
                                if (AudioAccessory != Status.No)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to NO");
                                if (VconnCapability != Status.No)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_VCONN_POWERED_ACCESSORY is not set to NO");

                                // Fail is set after the descriptions, so every mismatching field
                                // is listed in one result.
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                        }
                    }
                    else
                        bConfigResult = false;
                }
                else
                {
                    // Any state machine other than Sink rejects the run as Fail.
                    bConfigResult = false;
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.Sink)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to sink");
                }
            }

            catch (Exception)
            {
                // The exception is rethrown unchanged, so the caller sees it and no value is
                // returned.
                bConfigResult = false;
                throw;
            }

            return bConfigResult;
        }



        /// <summary>
        /// TD 4.3.4.1.1 DUT Connect and Try.SNK Sink Path (SNK DRP)
        /// TD 4.3.4.1.2 DUT Connect and Try.SNK Try State
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Steps are appended in order, and VerifyTestCase receives them in that order. The
                // two indices below record list positions, not step numbers.
                List<ValidationParameters> listValidationParams = new List<ValidationParameters>();
                int iValidationStep_VCONNCheck = 0;
                int iValidationStep_WIndexCheck = 0;

                #region Step 1 : Attach Dut as DRP to SRC port
                // Each ProtocolParameters pairs a starting SOP message with the following one and
                // a min/max window. Steps 1 and 5 pass -1 for both bounds, as does the later
                // DR_Swap to GoodCRC entry.
                ProtocolParameters ProtocolParams1 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.GoodCRC, MsgTypeSec.Get_Source_Cap, -1, -1, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams1, new List<VoltageParameters>(), true, "Step - 1", 1));
                #endregion

                #region Step 2 : DUT sends GoodCRC Within tReceive
                // Step 2 expects Accept to follow Get_Source_Cap within 4 to 6, and Step 3 expects
                // Get_Source_Cap to follow Accept within 28 to 32, in whatever unit VerifyTestCase
                // applies to these bounds.
                ProtocolParameters ProtocolParams2 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.Get_Source_Cap, MsgTypeSec.Accept, 4, 6, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams2, new List<VoltageParameters>(), true, "Step - 2", 2));
                #endregion

                #region Step 3 : DUT sends Request within tSenderResponse of receiving SRC CAp
                ProtocolParameters ProtocolParams3 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.Accept, MsgTypeSec.Get_Source_Cap, 28, 32, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams3, new List<VoltageParameters>(), true, "Step - 3", 3));
                #endregion

                #region Step 5 : DUT remains unattached for tCCDebounce
                ProtocolParameters ProtocolParams5 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.Get_Source_Cap, MsgTypeSec.Get_Sink_Cap, -1, -1, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams5, new List<VoltageParameters>(), true, "Step - 5", 5));
                #endregion

                #region Step 6 : DRP detects SNK.Rd and moves to Attached.SNK
                // The window is the spec maximum with 2 on either side, so if tCCDebounce_Max were
                // T the accepted gap would be T-2 to T+2.
                ProtocolParameters ProtocolParams6 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.Get_Sink_Cap, MsgTypeSec.PS_RDY, PDSpecLimits.tCCDebounce_Max - 2, PDSpecLimits.tCCDebounce_Max + 2, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams6, new List<VoltageParameters>(), true, "Step - 6", 6));
                #endregion

                #region Step 7 : DUT detects vSafe5V within tSafe5V
                // The expected gap from PS_RDY to Get_Status is the sum of tDRPTry_Max and
                // tTryCCDebounce_Max. For example, maxima of A and B give a window of A+B-2 to
                // A+B+2.
                double dExpectedTime = PDSpecLimits.tDRPTry_Max + PDSpecLimits.tTryCCDebounce_Max;
                ProtocolParameters ProtocolParams7 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.PS_RDY, MsgTypeSec.Get_Status, dExpectedTime - 2, dExpectedTime + 2, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams7, new List<VoltageParameters>(), true, "Step - 7", 7));
                #endregion

                #region Step 8 : DUT detects vconn applies on Rd
                // dExpectedTime is reused; here only tTryCCDebounce_Max sets the Get_Status to
                // DR_Swap window.
                dExpectedTime = PDSpecLimits.tTryCCDebounce_Max;
                ProtocolParameters ProtocolParams8 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.Get_Status, MsgTypeSec.DR_Swap, dExpectedTime - 2, dExpectedTime + 2, false, MsgTypeSec.Rd);
                listValidationParams.Add(new ValidationParameters(ProtocolParams8, new List<VoltageParameters>(), true, "Step - 8", 8));
                #endregion

                // Seven entries have been added by now (Steps 1, 2, 3, 5, 6, 7, 8), so this
                // records index 6. That is the Get_Status to DR_Swap step, whose matched message
                // later marks where the VCONN interval of Step 9D begins.
                iValidationStep_VCONNCheck = listValidationParams.Count - 1;

                //LSADC_1.1 --> VConn; LSADC_1 --> Active CC
                LSADC_Channel LSADC_Vconn = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false, false); // Validating for Vconn here

                #region Step 11B : Verify TYPEC PORT doesn't source Vbus for tVBUS_OFF
                TestCaseHelper.PDSecTest SecTestResult11B = new TestCaseHelper.PDSecTest("Step - 11B: PUT should not source vbus", "");
                List<VoltageParameters> listVoltageParams11B = new List<VoltageParameters>();
                // VBUS on the sink-side channel must stay between vSafe0V_Min and vSafe0V_Max.
                // tVBUSOFF_Max is divided by 1000.0, giving a floating-point duration in a unit a
                // thousand times larger, and 0.35 is passed as given.
                VoltageParameters ObjVoltage11B = new VoltageParameters(LSADC_Channel.DUT_AS_SINK_VBUS_Voltage, SecTestResult11B, 0.35, PDSpecLimits.tVBUSOFF_Max / 1000.0, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
                listVoltageParams11B.Add(ObjVoltage11B);
                #endregion Step 11B

                #region 11C : Verify TYPEC PORT doesn't source Vconn for tVBUS_OFF - PRE MERGE Change
                TestCaseHelper.PDSecTest SecTestResult11C = new TestCaseHelper.PDSecTest("Step - 11C: PUT should not source vconn", "");
                // VCONN uses the channel picked above and must stay between 0 and VConn_Min_V for
                // the same duration, with 0 in the slot where the VBUS check passes 0.35.
                VoltageParameters ObjVoltage11C = new VoltageParameters(LSADC_Vconn, SecTestResult11C, 0, PDSpecLimits.tVBUSOFF_Max / 1000.0, 0, PDSpecLimits.VConn_Min_V);
                listVoltageParams11B.Add(ObjVoltage11C);
                #endregion Step 11C

                #region Step 8 : Verify Vconn
                // Validate Vconn voltages : DUT has to always receive the proper vconn
                ProtocolParameters ProtocolParams8_1 = new ProtocolParameters(MsgType.SOP0, MsgTypeSec.DR_Swap, MsgTypeSec.GoodCRC, -1, -1, false, MsgTypeSec.Rd);
                // Both voltage checks ride on the DR_Swap to GoodCRC entry, which is labelled
                // "Step - 8" and given step number 7.
                listValidationParams.Add(new ValidationParameters(ProtocolParams8_1, listVoltageParams11B, true, "Step - 8", 7));
                #endregion

                // This is index 7, the last entry; its matched message marks where the Step 9D
                // interval ends.
                iValidationStep_WIndexCheck = listValidationParams.Count - 1;
                // The Step 9D check below reads validatedMsg from entries of this list, so it
                // comes after this call.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParams);

                #region Step 9D : Verify CC1 and CC2 should detrect Vconn while entering unattachWait.SNK
                // Step 9D runs only when IsPut_C is No.
                if (IsPut_C == Status.No)
                {
                    TestCaseHelper.PDSecTest SecTestResult9D = new TestCaseHelper.PDSecTest("Step - 9D: PUT_R should not apply Vconn", "");
                    // A null matched message on either entry means the interval cannot be
                    // measured, so the sub-test reports ErrorInTest rather than a pass or fail.
                    if (listValidationParams[iValidationStep_VCONNCheck].validatedMsg != null && listValidationParams[iValidationStep_WIndexCheck].validatedMsg != null)
                    {
                        // The duration is the end step's start time minus the start step's start
                        // time. For example, starts at 12.40 and 12.65 give 0.25 in the units of
                        // dStartTime.
                        double dVConnOnTime = listValidationParams[iValidationStep_WIndexCheck].validatedMsg.dStartTime - listValidationParams[iValidationStep_VCONNCheck].validatedMsg.dStartTime;
                        // Validate Vconn voltages : DUT has to always receive the proper vconn
                        VoltageParameters ObjVoltagestep9D = new VoltageParameters(LSADC_Vconn, SecTestResult9D, 0, dVConnOnTime, 0, PDSpecLimits.VConn_Min_V);
                        // The check begins at the start step's time, so it spans the gap between
                        // the two matched messages, with VCONN required to stay within 0 to
                        // VConn_Min_V.
                        ObjFuncHelper.ValidateLSADCVoltage(ObjVoltagestep9D, false, listValidationParams[iValidationStep_VCONNCheck].validatedMsg.dStartTime);
                    }

                    else
                    {
                        SecTestResult9D.UpdateTestResult(TestResult.ErrorInTest);
                        SecTestResult9D.UpdateTestDesc("Incomplete capture, please rerun the test case");
                    }

                    // The Step 9D result is attached, with updToPrimary set, to the result entry
                    // at the same index as the VCONN start step.
                    ObjTestCaseDetails.TestResultObject.TestList[iValidationStep_VCONNCheck].AddSecTest(SecTestResult9D, updToPrimary: true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the result object is still returned
                // with whatever was recorded before the failure.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
