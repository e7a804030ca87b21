/*
 * Validates a USB PD capture with the tester acting as Source. The constructor fixes the tester's
 * power role and sampling ratio. Configure prepares the bench only when the DUT's Type-C state
 * machine is DeviceSM. Validate builds an ordered list of expected protocol steps and passes them
 * to VerifyTestCase. It then uses the Hard Reset matched in step 4 to check average VBUS up to the
 * next Source_Capabilities, and merges every step into the test result object that it returns.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Test case Name: TD_4_2_3_Source_Connect_DRP_Test
    /// Reference Doc: USB_CV_10121_TD_4_2_3_Source_Connect_DRP_2019_04_23
    /// </summary>
    class TD_4_2_3_Source_Connect_DRP_Test : FunctionalTests
    {
        public TD_4_2_3_Source_Connect_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, 
            FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The tester role is set at construction, so it is already Source before Configure or
            // Validate run.
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.Source;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
        }
        /// <summary>
        /// Configure the test bench equipment to set up initial condition required for the test to run 
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool ret = true;
            try
            {
                
                Type_C_State_Machine objType_C_Role = ModuleHelper.DUT_Type_C_State_Machine;

                // Any other state machine leaves the bench unconfigured and returns false with a
                // result already recorded.
                if (objType_C_Role == Type_C_State_Machine.DeviceSM)
                {
                    base.Configure();
                }
                else
                {
                    ret = false;
                    // A missing VIF aborts the test, while a loaded VIF with the wrong state
                    // machine marks it NotApplicable.
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1, false);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source", -1, false);
                    }
                    
                }
            }
            catch (Exception)
            {               
                ret = false;
                throw;
            }
            return ret;
        }

        public override PDTestResult Validate()
        {
            List<ValidationParameters> lstParameters = new List<ValidationParameters>();

            //Get Request Message
            ProtocolParameters arrValProtocolPacket = new ProtocolParameters(
                                                            MsgType.Data,
                                                            MsgTypeSec.Source_Capabilities,
                                                            MsgTypeSec.Request,
                                                            -1, -1, false);
            // Step 1 expects a Request following Source_Capabilities, with -1 in both timing
            // arguments where later steps pass numeric bounds.
            lstParameters.Add(new ValidationParameters(arrValProtocolPacket, new List<VoltageParameters>(), true, "Step - 1", (int)SelvaDex.TestSteps.STEP1));

            //Get Accept Message
            ProtocolParameters accpetValProtocolPacket = new ProtocolParameters(
                                                            MsgType.Data,
                                                            MsgTypeSec.Request,
                                                            MsgTypeSec.Accept,
                                                            1, 2, false);
            // Step 2 expects an Accept after the Request, with bounds 1 and 2.
            lstParameters.Add(new ValidationParameters(accpetValProtocolPacket, new List<VoltageParameters>(), true, "Step - 2", (int)SelvaDex.TestSteps.STEP2));

            //Get Request after Accept
            double minDrpTime = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Min;
            // The Request after Accept must fall within 2 of dcSRC_DRP_Max times tDRP_Min. For
            // example, a product of 50 gives a window of 48 to 52.
            ProtocolParameters sourceRdyValProtocolPacket = new ProtocolParameters(
                                                            MsgType.Data,
                                                            MsgTypeSec.Accept,
                                                            MsgTypeSec.Request,
                                                            minDrpTime - 2,
                                                            minDrpTime + 2, false);
            lstParameters.Add(new ValidationParameters(sourceRdyValProtocolPacket, new List<VoltageParameters>(), true, "Step - 3", (int)SelvaDex.TestSteps.STEP3));

            ProtocolParameters hardReset1 = new ProtocolParameters(
                                                            MsgType.Hardreset,
                                                            MsgTypeSec.MsgSecNotFound,
                                                            MsgTypeSec.MsgSecNotFound);
            // Step 4 matches a Hard Reset with no secondary message types and passes false where
            // steps 1 to 3 pass true.
            lstParameters.Add(new ValidationParameters(hardReset1, new List<VoltageParameters>(), false, "Step - 4", (int)SelvaDex.TestSteps.STEP4));


            // Read right after step 4 is added, this index points at the Hard Reset entry (3
            // here). Steps 5B and 5A are appended later, so the index must be taken before them.
            int iSrcIndex = lstParameters.Count - 1;
            int iFirstPEMessageIndex = 0;

            //Validating PE Messages
            //Scenario - 1
            PDTestResult objSubTest = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Source, ref iFirstPEMessageIndex);
            // Validate_PDC_Tester returns a finished sub-result for the PE messages, which is
            // added as Step 5B without its own protocol parameters.
            lstParameters.Add(new ValidationParameters(objSubTest, "Step - 5B", (int)TestSteps.STEP5B));


            #region     validation Process
            // The VBUS check below depends on this call filling validatedMsg on the Hard Reset
            // entry.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject,
                            lstParameters, false);


            // This result collects the VBUS check and is added later as Step 5A.
            PDTestResult tempStep = new PDTestResult("PUT's Vbus range during attached.SRC", "");

            //Verify the VBUS from begining of hardreset detection
            if (lstParameters[iSrcIndex].validatedMsg != null)
            {
                PDMessage hardReset = lstParameters[iSrcIndex].validatedMsg;

                PDMessage hardResetAssertion = null;

                // find the next source capabilities message
                hardResetAssertion = ObjFuncHelper.Get_Assertion_Message(hardReset.ActualGlobalIndex, MsgType.Data, MsgTypeSec.MsgSecNotFound,
                    MsgTypeSec.GoodCRC, MsgTypeSec.Source_Capabilities);

                // A null result means no Source_Capabilities followed the Hard Reset in the
                // capture, so the step is aborted.
                if (hardResetAssertion != null)
                {
                    // find the timing between hard reset
                    double timingHardreset = hardResetAssertion.dStartTime - hardReset.dStartTime;

                    // find the time VBUS reaches Vsafe5V min
                    long transitionTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.VBUS2,
                        hardReset.dStartTime, timingHardreset, PDSpecLimits.vSafe5V_Min, true);

                    // The tick where VBUS2 first reaches vSafe5V_Min, searched from the Hard Reset
                    // over the gap to Source_Capabilities, is converted here to capture time.
                    double vsafe5VMinTransitionTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(transitionTick);
                    double startTimeForValidation = hardReset.dStartTime;
                    // The window starts at whichever is later, the Hard Reset or the vSafe5V_Min
                    // crossing. For example, a Hard Reset at 100 with a crossing at 350 starts the
                    // window at 350. A crossing at 80 would leave the start at 100.
                    if (vsafe5VMinTransitionTime > startTimeForValidation)
                        startTimeForValidation = vsafe5VMinTransitionTime;
                    // The window ends where Source_Capabilities starts. Continuing the example, a
                    // message at 400 gives a duration of 50.
                    double zeroVoltStartTime = hardResetAssertion.dStartTime;

                    double validationDuration = zeroVoltStartTime - startTimeForValidation;

                    PDSecTest objSecsub = new PDSecTest("Vbus validation", "",
                                    TestResult.Pass);
                    // The check uses offset 0 and the computed duration, with a pass range of
                    // vSafe5V_Min to vSafe5V_Max. objSecsub starts as Pass and is updated by
                    // ValidateAverageValue.
                    VoltageParameters lstVoltParemeters = new VoltageParameters(LSADC_Channel.VBUS2,
                                            objSecsub,
                                            0, validationDuration,
                                            PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true);
                    // The average VBUS2 value over the window is compared against the range, and
                    // the outcome is written into objSecsub.
                    ObjFuncHelper.ValidateAverageValue(lstVoltParemeters, startTimeForValidation,
                                        validationDuration, false, false);

                    tempStep.AddSecTest(objSecsub, true);

                }
                else
                {
                    tempStep.UpdateTestResult(TestResult.Aborted);
                    tempStep.UpdateTestDesc("Incomplete capture, rerun the test case");
                }
            }
            else
            {                
                // Without a matched Hard Reset there is no anchor for the window, so this branch
                // aborts with the same message as a missing Source_Capabilities.
                tempStep.UpdateTestResult(TestResult.Aborted);
                tempStep.UpdateTestDesc("Incomplete capture, rerun the test case");
            }           

            // Step 5A is appended after 5B, so the list order does not follow the step numbers.
            lstParameters.Add(new ValidationParameters(tempStep, "Step - 5A", (int)TestSteps.STEP5A));
            #endregion

            // All steps, including the VBUS step, are merged into the result object that Validate
            // returns.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstParameters, true);
            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
