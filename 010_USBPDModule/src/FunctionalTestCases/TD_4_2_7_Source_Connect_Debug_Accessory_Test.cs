/*
 * Runs a source-role connection check against a debug accessory. The constructor sets the tester's
 * power role and sampling ratio, and Configure requires the DUT's Type-C state machine to be
 * Source and the captive-cable flag to be No. Validate waits, matches two protocol messages, and
 * then anchors CC and VBUS voltage windows at the second message's start time. Unlike a list-based
 * report, each voltage result is added straight to the shared test result object. The expected
 * VBUS level follows the VIF's debug-target-source field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using SelvaDex;

using TestCaseHelper;
using USB_PDModule;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_2_7_Source_Connect_Debug_Accessory_Test : FunctionalTests
    {
        public TD_4_2_7_Source_Connect_Debug_Accessory_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            :base(objTestCaseDetails,objCommonConfi,objFunHelper)
        {
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.Source;
            // The computed ratio is kept in the inherited uiSubSamplingRatio field for later use.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        /// <summary>
        /// Test Configure
        /// </summary>
        public override bool Configure()
        {
            bool result = true;
            try
            {

                Type_C_State_Machine DUTTypeCState = ModuleHelper.DUT_Type_C_State_Machine;

                if (DUTTypeCState == Type_C_State_Machine.Source && IsPut_C == Status.No)
                {
                    // The base class's own result decides whether configuration succeeds.
                    result = base.Configure();
                }
                else
                {
                    result = false;

                    // When no VIF is loaded, the result is OTHER with the helper's VIF error text,
                    // and the state and cable checks are skipped.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.OTHER);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, false);
                    }
                    else
                    {
                        // Both descriptions can be added, and the result is set to
                        // PRECONDITIONFAIL only after them.
                        if (DUTTypeCState != Type_C_State_Machine.Source)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source");

                        }
                        if (IsPut_C == Status.Yes)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PUT is not PUT_R");
                        }
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.PRECONDITIONFAIL);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
                throw;
            }

            return result;
        }
        /// <summary>
        /// This method will verify the
        /// 1.Validation of protocol Message
        /// 2.Validation of voltage.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Pauses for 3 * 1000 in WaitFor's units before any recorded message is verified.
            ObjCommonConfi.WaitFor(3 * 1000);
            //List of the validation parameters for the protocol validation.
            List<ValidationParameters> lstValidationData = new List<ValidationParameters>();

            ProtocolParameters prtParams = new ProtocolParameters(MsgType.DataRoleSwap, MsgTypeSec.Any, MsgTypeSec.Any);
            ValidationParameters valParams = new ValidationParameters(prtParams, new List<VoltageParameters>(), true, "Step - 1", 1);
            lstValidationData.Add(valParams);

            // Second expectation, with two secondary message types; its matched message supplies
            // the time anchor for every voltage step below.
            prtParams = new ProtocolParameters(MsgType.DFP_To_UFP, MsgTypeSec.VConnSwap, MsgTypeSec.PRSwapAccept);
            valParams = new ValidationParameters(prtParams, new List<VoltageParameters>(), true, "Step - 2", 2);
            lstValidationData.Add(valParams);

            //Run verification for recorded PD messages and recorded voltages.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationData, true);

            // Index 1 is the second expectation. If it was not matched, no voltage step is added,
            // and the result reflects only the protocol verification.
            int index = 1;
            if (lstValidationData[index].validatedMsg != null)
            {
                PDMessage pdMsg = lstValidationData[index].validatedMsg;
                string stepName = "Step - 2: DUT should assert Rp in CC1";
                PDTestResult objPDTestResult = new PDTestResult(TestValidationPriority.High);
                objPDTestResult.TestName = stepName;
                // The argument true asks the helper for one CC channel, and the argument false
                // further down asks for the other.
                LSADC_Channel eLSADCChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
                // The window opens at the message start and is tCCDebounce_Min divided by 1000
                // long; the voltage must stay between 0.2 and 2.04.
                ObjFuncHelper.ValidateLSADCVoltage(ref objPDTestResult, eLSADCChannel, pdMsg.dStartTime, PDSpecLimits.tCCDebounce_Min/1000, 0.2, 2.04);
                ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResult);

                // When the captive-cable flag is No, the second CC line gets the same window and
                // bounds, so both lines must show the same level.
                if (IsPut_C == Status.No)
                {
                    stepName = "Step - 2: DUT should assert Rp in CC2";
                    PDTestResult objPDTestResult1 = new PDTestResult(TestValidationPriority.High);
                    objPDTestResult1.TestName = stepName;
                    LSADC_Channel eLSADCChannel1 = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                    ObjFuncHelper.ValidateLSADCVoltage(ref objPDTestResult1, eLSADCChannel1, pdMsg.dStartTime, PDSpecLimits.tCCDebounce_Min/1000, 0.2, 2.04);
                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResult1);
                }

                Nullable<Status> VIFValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Is_Debug_Target_SRC);
                // If the helper rejects the VIF value, neither VBUS step is added; any failure
                // details from that check go to the shared result object passed in.
                if (ModuleHelper.TryGetVIFElementStatus_New(VIFValue, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Type_C_Is_Debug_Target_SRC, true))
                {

                    if (VIFValue == Status.Yes)
                    {
                        stepName = "Step - 3: DUT should source Vbus";
                        PDTestResult objPDTestResult2 = new PDTestResult(TestValidationPriority.High);
                        objPDTestResult2.TestName = stepName;
                        // The VBUS window opens tCCDebounce_Max divided by 1000 after the message
                        // start and lasts 0.5. For example, a start of 3.0 and a quotient of 0.2
                        // check from 3.2 to 3.7 against the vSafe5V range.
                        ObjFuncHelper.ValidateLSADCVoltage(ref objPDTestResult2, LSADC_Channel.VBUS, pdMsg.dStartTime + (PDSpecLimits.tCCDebounce_Max / 1000), 0.5, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max);
                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResult2);
                    }
                    else
                    {
                        // Any accepted value other than Yes lands here, and the same window is
                        // checked against the vSafe0V range instead.
                        stepName = "Step - 4: DUT should not source Vbus";
                        PDTestResult objPDTestResult2 = new PDTestResult(TestValidationPriority.High);
                        objPDTestResult2.TestName = stepName;
                        ObjFuncHelper.ValidateLSADCVoltage(ref objPDTestResult2, LSADC_Channel.VBUS, pdMsg.dStartTime + (PDSpecLimits.tCCDebounce_Max / 1000), 0.5, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
                        ObjTestCaseDetails.TestResultObject.AddTest(objPDTestResult2);
                    }
                }
            }

            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
