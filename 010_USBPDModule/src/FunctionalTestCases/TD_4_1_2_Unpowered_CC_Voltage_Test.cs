/*
 * Runs the unpowered CC voltage check. Configure first decides applicability from the port's VIF
 * model values. It may then repeat the PUT.C attach sequence, removes external power (by the power
 * board or by an operator prompt) and brings the link up through the base class. Validate then
 * builds three protocol stages, each pairing a control message with CC voltage windows, and passes
 * them to VerifyTestCase. Configure must run before Validate, because it fills type_C_Pow_Src and
 * may change activeCCLine, and Validate reads both. When the test does not apply, the outcome is
 * written into the test result object rather than thrown.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_1_2_Unpowered_CC_Voltage_Test : FunctionalTests
    {
        /// <summary>
        /// Filled by CheckApplicability and null until Configure runs. If Validate runs first, null
        /// never equals Both, so the default vOPEN limits are used.
        /// </summary>
        Type_C_Power_SRC? type_C_Pow_Src = null;

        /// <summary>
        /// The line whose voltage is checked first. It is CC1 unless the PUT.C setup asks the
        /// helper for the VCONN or active CC line.
        /// </summary>
        AppFrameWork.LSADC_Channel activeCCLine = AppFrameWork.LSADC_Channel.ADC_CC1;
        public TD_4_1_2_Unpowered_CC_Voltage_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Here it scales the settle wait after link bring-up: 4 × 1000 × 3 gives
            // WaitFor(12000).
            bTestCaseSpecificIp = 4;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);

            activeCCLine = AppFrameWork.LSADC_Channel.ADC_CC1;
        }
        /// <summary>
        /// Returns the applicability result only, because the value of base.Configure is not used.
        /// An exception is logged and bRetVal is returned as it stood at that point.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                bRetVal = CheckApplicability(ObjTestCaseDetails.TestResultObject);
                if (bRetVal == true)
                {
                    // On the FR swap power board, the external power connector is switched off
                    // before any attach steps and again after bring-up.
                    if (ModuleHelper.P_Func_IsFrSwapPowerBoard == true)
                    {
                        ObjCommonConfi.objTester.ControlExternalPowerConnector(false);
                    }
                    //Repeated the step what we do in case of teting TD_4_1_1_Powered_CC_Detection_Test to make connection proper
                    //while Lot of testing on PUT.C
                    if (IsPut_C == Status.Yes)
                    {
                        // Steps the tester through detach, source role, a DFP setting chosen by
                        // device type, an Ra connection and back to source, with waits between
                        // configurations, before reading which CC line is active.
                        ObjCommonConfi.objTester.IsTesterCommEn = true;
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.UnAttach_Both);
                        ObjCommonConfi.WaitFor(100);
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Am_SRC);
                        ObjCommonConfi.WaitFor(100);
                        if (ModuleHelper.DUTType == USBPDDeviceType.Hub || ModuleHelper.DUTType == USBPDDeviceType.Host)
                            ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Dev_DFP_Enable);
                        else
                            ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Dev_DFP_DisAbl);
                        ObjCommonConfi.WaitFor(100);
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Connect_vRa);
                        ObjCommonConfi.WaitFor(4000);
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Am_SRC);
                        activeCCLine = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
                    }
                    iTestId = 59;

                    //Link Bring Up.
                    if (ModuleHelper.P_Func_IsFrSwapPowerBoard == true)
                    {
                        base.Configure();
                        // Waits 12000 for the link to settle, then switches external power off
                        // again and waits another 2000 before validation.
                        ObjCommonConfi.WaitFor((bTestCaseSpecificIp * 1000) * 3);
                        ObjCommonConfi.objTester.ControlExternalPowerConnector(false);
                        ObjCommonConfi.WaitFor(2000);
                    }
                    else
                    {
                        //Step 2.
                        AppFrameWork.FWAppObj.FWHost.ShowMessage(@"Step-2: Unplug external power from the UUT", "USB Type-C Functional" + "\n" + "TD_4_1_2 Unpowered CC Voltage Test",
                            MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, AppFrameWork.ResponseButton.Left,
                            15);

                        //Link Bring Up.
                        base.Configure();
                        // Same 12000 settle wait as the power-board branch, but here power removal
                        // depends on the operator prompt shown before bring-up.
                        ObjCommonConfi.WaitFor((bTestCaseSpecificIp * 1000) * 3);
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Each ValidationParameters entry pairs a control message with voltage windows for one or
        /// both CC lines. The message's secondary type is SoftReset, PingCV or PingCV_3A. The
        /// entries are labelled Steps 2, 4 and 6, and their failures are recorded as Warning for
        /// Steps 3, 5 and 7.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            //Test Parameters.
            List<ValidationParameters> lstTestParam = new List<ValidationParameters>();
            try
            {
                // Each VoltageParameters receives the pair 0.0 to 2.0 followed by the vOPEN
                // min/max pair. The upper bound is 5.5 unless the 2-port agnostic case replaces
                // it.
                double XP_VRa_r = 2.0D;
                double XP_VOpen_Default_Max = 5.5D;
                AppFrameWork.LSADC_Channel firstCCLine = activeCCLine;
                AppFrameWork.LSADC_Channel secondCCLine = AppFrameWork.LSADC_Channel.ADC_CC2;
                // The second line is always the opposite of the first, so an active CC2 makes CC1
                // the second line checked.
                if (firstCCLine == AppFrameWork.LSADC_Channel.ADC_CC2) secondCCLine = AppFrameWork.LSADC_Channel.ADC_CC1;

                string strMsg = "CC voltage should be in vOPEN range";
                ProtocolParameters objProtocol = new ProtocolParameters(MsgType.Control, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.SoftReset);
                double XP_VOpen_Min = PDSpecLimits.vRd_Default_Threshold;
                double XP_VOpen_Max = XP_VOpen_Default_Max;
                // Only a Location_Agnostic_2_Port DUT whose power source is Both uses the vRd
                // Min/Max window and the Rd message text. Every other case uses a window from the
                // threshold up to 5.5.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_2_Port &&
                    type_C_Pow_Src == Type_C_Power_SRC.Both)
                {
                    XP_VOpen_Min = PDSpecLimits.vRd_Default_Min;
                    XP_VOpen_Max = PDSpecLimits.vRd_Default_Max;
                    strMsg = @"PUT appplies Rd and does not toggle";
                }

                List<VoltageParameters> lstVoltageParam = new List<VoltageParameters>();
                TestCaseHelper.PDSecTest objSecFailure = new TestCaseHelper.PDSecTest("Step-3: " + strMsg, "", AppFrameWork.TestResult.Warning);
                VoltageParameters objVolParam = new VoltageParameters(firstCCLine, objSecFailure, 0.0D, XP_VRa_r,
                        XP_VOpen_Min, XP_VOpen_Max, true, Functional_Volt_Validation.AVG, false);
                lstVoltageParam.Add(objVolParam);
                // Both CC lines get identical windows only when IsPut_C is No. Otherwise only the
                // first (active) line is checked.
                if (IsPut_C == Status.No)
                {
                    TestCaseHelper.PDSecTest objSecFailureY = new TestCaseHelper.PDSecTest("Step-3: " + strMsg, "", AppFrameWork.TestResult.Warning);
                    VoltageParameters objVolParamY = new VoltageParameters(secondCCLine, objSecFailureY, 0.0D, XP_VRa_r,
                        XP_VOpen_Min, XP_VOpen_Max, true, Functional_Volt_Validation.AVG, false);
                    lstVoltageParam.Add(objVolParamY);
                }
                lstTestParam.Add(new ValidationParameters(objProtocol, lstVoltageParam, true, "Step - 2"));

                // The lower bound rises with each stage: the default, then the 1.5 A, then the 3 A
                // Rd threshold, matching the message used for that stage.
                XP_VOpen_Min = PDSpecLimits.vRd_1_5A5V_Threshold;
                XP_VOpen_Max = XP_VOpen_Default_Max;
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_2_Port &&
                    type_C_Pow_Src == Type_C_Power_SRC.Both)
                {
                    XP_VOpen_Min = PDSpecLimits.vRd_1_5A5V_Min;
                    XP_VOpen_Max = PDSpecLimits.vRd_1_5A5V_Max;
                }

                objProtocol = new ProtocolParameters(MsgType.Control, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.PingCV);
                objSecFailure = new TestCaseHelper.PDSecTest("Step-5: " + strMsg, "", AppFrameWork.TestResult.Warning);
                objVolParam = new VoltageParameters(firstCCLine, objSecFailure, 0.0D, XP_VRa_r,
                       XP_VOpen_Min, XP_VOpen_Max, true, Functional_Volt_Validation.AVG, false);
                // A fresh list for each stage keeps the earlier ValidationParameters from sharing
                // the later voltage entries.
                lstVoltageParam = new List<VoltageParameters>();
                lstVoltageParam.Add(objVolParam);
                if (IsPut_C == Status.No)
                {
                    TestCaseHelper.PDSecTest objSecFailureY = new TestCaseHelper.PDSecTest("Step-5: " + strMsg, "", AppFrameWork.TestResult.Warning);
                    VoltageParameters objVolParamY = new VoltageParameters(secondCCLine, objSecFailureY, 0.0D, XP_VRa_r,
                       XP_VOpen_Min, XP_VOpen_Max, true, Functional_Volt_Validation.AVG, false);
                    lstVoltageParam.Add(objVolParamY);
                }
                lstTestParam.Add(new ValidationParameters(objProtocol, lstVoltageParam, true, "Step - 4"));

                XP_VOpen_Min = PDSpecLimits.vRd_3A5V_Threshold;
                XP_VOpen_Max = XP_VOpen_Default_Max;
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_2_Port &&
                    type_C_Pow_Src == Type_C_Power_SRC.Both)
                {
                    XP_VOpen_Min = PDSpecLimits.vRd_3A5V_Min;
                    XP_VOpen_Max = PDSpecLimits.vRd_3A5V_Max;
                }

                objProtocol = new ProtocolParameters(MsgType.Control, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.PingCV_3A);
                objSecFailure = new TestCaseHelper.PDSecTest("Step-7: " + strMsg, "", AppFrameWork.TestResult.Warning);
                objVolParam = new VoltageParameters(firstCCLine, objSecFailure, 0.0D, XP_VRa_r,
                       XP_VOpen_Min, XP_VOpen_Max, true, Functional_Volt_Validation.AVG, false);
                lstVoltageParam = new List<VoltageParameters>();
                lstVoltageParam.Add(objVolParam);
                if (IsPut_C == Status.No)
                {
                    TestCaseHelper.PDSecTest objSecFailureY = new TestCaseHelper.PDSecTest("Step-7: " + strMsg, "", AppFrameWork.TestResult.Warning);
                    VoltageParameters objVolParamY = new VoltageParameters(secondCCLine, objSecFailureY, 0.0D, XP_VRa_r,
                       XP_VOpen_Min, XP_VOpen_Max, true, Functional_Volt_Validation.AVG, false);
                    lstVoltageParam.Add(objVolParamY);
                }
                lstTestParam.Add(new ValidationParameters(objProtocol, lstVoltageParam, true, "Step - 6"));

                //Perform Validation.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstTestParam, true);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // The same result object passed to VerifyTestCase is returned, also after an
            // exception.
            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Returns true only when the DUT's Type-C model allows this test. When it does not, it
        /// records Incomplete or Fail with a reason in tstObj.
        /// </summary>
        bool CheckApplicability(TestCaseHelper.PDTestResult tstObj)
        {
            bool bRetVal = false;
            try
            {
                type_C_Pow_Src = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                    GetUUTPortElementValue<Type_C_Power_SRC?>(USB_PD_Module_C2_Enums.Type_C_Power_SRC);
                // A missing VIF value becomes Unknown, so the checks below treat it as an unfilled
                // field.
                if (type_C_Pow_Src == null) type_C_Pow_Src = Type_C_Power_SRC.Unknown;
                // Non-agnostic models pass without reading the battery or power-source values.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Non_Agnostic_Model)
                {
                    bRetVal = true;
                }
                else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_Model ||
                    ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_2_Port)
                {
                    Status? type_C_Battery_Pow = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                    GetUUTPortElementValue<Status?>(USB_PD_Module_C2_Enums.Type_C_Is_Battery_Powered);
                    // Battery No passes, Yes marks Incomplete, and any other value, including a
                    // missing one, marks Fail.
                    if (type_C_Battery_Pow == null) type_C_Battery_Pow = Status.Unknown;
                    if (type_C_Battery_Pow == Status.No) bRetVal = true;
                    else if (type_C_Battery_Pow == Status.Yes)
                    {
                        tstObj.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        tstObj.UpdateTestDesc("PORT_BATTERY_POWERED is set to YES");
                    }
                    else
                    {
                        tstObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        tstObj.UpdateTestDesc("PORT_BATTERY_POWERED is not updated poperly");
                    }
                    // For the single-port agnostic model, a passing battery check is tested again.
                    // Only Unpowered keeps true, any other known source gives Incomplete, and
                    // Unknown gives Fail.
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_Model && bRetVal == true)
                    {
                        bRetVal = false;
                        if (type_C_Pow_Src == Type_C_Power_SRC.Unpowered)
                        {
                            bRetVal = true;
                        }
                        else if (type_C_Pow_Src != Type_C_Power_SRC.Unknown)
                        {
                            tstObj.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            tstObj.UpdateTestDesc(string.Format("TYPE_C_POWER_SOURCE is not externally powered. Value - {0}", type_C_Pow_Src?.DeclaredName()));
                        }
                        else
                        {
                            tstObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            tstObj.UpdateTestDesc(@"TYPE_C_POWER_SOURCE is not updated poperly");
                        }
                    }
                    // For the 2-port model, Sink overrides an earlier pass with Incomplete. Other
                    // sources, including Unknown, keep the battery result.
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Location_Agnostic_2_Port)
                    {
                        if (type_C_Pow_Src == Type_C_Power_SRC.Sink)
                        {
                            bRetVal = false;
                            tstObj.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            tstObj.UpdateTestDesc(string.Format("TYPE_C_POWER_SOURCE is set to UFP powered. Value - {0}", type_C_Pow_Src?.DeclaredName()));
                        }
                    }
                }
                else
                {
                    // Any other state machine value, including an unset one, is recorded as Fail.
                    tstObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    tstObj.UpdateTestDesc(@"Type_C_State_Machine is not updated poperly");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
    }
}
