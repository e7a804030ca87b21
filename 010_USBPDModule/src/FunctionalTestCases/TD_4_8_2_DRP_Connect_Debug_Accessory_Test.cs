/*
 * Checks a dual-role port under test against a debug-accessory attach. Configure lets the run go
 * ahead only for a Dual_Role DUT that is not PUT_C, and otherwise marks the shared result not
 * applicable or incomplete. Validate finds the attachment event in the capture and scans the
 * selected CC line in 5 ms windows for the first voltage in the Rd range. That time is the anchor
 * for the Vbus checks, whose expected level depends on the VIF field Type_C_Is_Debug_Target_SRC.
 * Every step is queued as ValidationParameters and handed to ObjFuncHelper.VerifyTestCase in a
 * single call, which writes TestResultObject.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using System.Windows.Forms;
using SelvaDex;
using USB_PDModule;
using USB_PDModule.FunctionalTestCases;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_8_2_DRP_Connect_Debug_Accessory_Test : FunctionalTests
    {
        /// <summary>
        /// The ratio is set in the constructor so that it is already in place before Configure and
        /// the capture run.
        /// </summary>
        public TD_4_8_2_DRP_Connect_Debug_Accessory_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            //This test case needs its own sub ratio
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500);

        }

        #region Override Functions


        /// <summary>
        /// Runs the base setup and returns true only for a Dual_Role DUT that is not PUT_C; any
        /// other combination returns false without starting a capture. An unloaded VIF gives
        /// INCOMPLETE. With a loaded VIF, both reasons can be appended to the description before
        /// the result becomes NOT_APPLICABLE. Exceptions set retVal false and are rethrown to the
        /// caller.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.Dual_Role && IsPut_C == Status.No)
                    base.Configure();
                else
                {
                    retVal = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded");
                    }
                    else
                    {
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.Dual_Role)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machin is not set to DRP");
                        }
                        if (IsPut_C == Status.Yes)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PUT is not PUT_R");
                        }

                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
                throw;
            }

            return retVal;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            List<ValidationParameters> lstValParam = new List<ValidationParameters>();

            ProtocolParameters attachProtParam = new ProtocolParameters(MsgType.MSG_ATTACHMENT_EVENT, MsgTypeSec.NOT_SET2, MsgTypeSec.NOT_SET2, -1, -1, false);
            PDMessage msg = ObjFuncHelper.Get_Assertion_Message(0, MsgType.MSG_ATTACHMENT_EVENT, MsgTypeSec.NOT_SET2, MsgTypeSec.NOT_SET2, MsgTypeSec.NOT_SET2);
            // -1 means no Rd-range voltage was found; the Vbus branch below tests for this value
            // before using it as a time.
            double dstTime_Vbus_Folded = -1;
            PDTestResult rpTest_Step2 = new PDTestResult("PUT transitions to Unattached.SRC", "");

            // Without an attachment event, step 2 is INCOMPLETE, and steps 3 and 4 also end
            // INCOMPLETE because the anchor keeps its -1 value.
            if (msg != null)
            {
                // Number of 5 ms windows that cover tDRP_Max minus the dcSRC_DRP_Min share of it.
                // For example, tDRP_Max 100 and dcSRC_DRP_Min 0.3 give (100 - 30) / 5 = 14
                // windows, scanning 70 ms after the attach event; the int cast drops any
                // remainder.
                int iLoopCnt = (int)((PDSpecLimits.tDRP_Max - (PDSpecLimits.dcSRC_DRP_Min * PDSpecLimits.tDRP_Max)) / 5);
                double dStTime = msg.dStartTime;
                double vRpMax = 0;
                bool bTimeOut = true;

                AppFrameWork.LSADC_Channel ch = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);

                for (int iCount = 0; iCount < iLoopCnt; iCount++)
                {
                    // Averages the line over a 0.005 s window starting at dStTime; dStTime then
                    // advances by the same 0.005, so the windows are back to back and never
                    // overlap.
                    vRpMax = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ch, dStTime, 0.005);
                    // The first window whose average lies between vRd_Default_Min and vRd_3A5V_Max
                    // ends the scan. Its start time becomes both the step 2 capture time and the
                    // anchor for the Vbus checks.
                    if (vRpMax >= PDSpecLimits.vRd_Default_Min && vRpMax <= PDSpecLimits.vRd_3A5V_Max)
                    {
                        dstTime_Vbus_Folded = dStTime;
                        rpTest_Step2.UpdateTestResult(TestResult.PASS);
                        rpTest_Step2.dStartCapTime = dStTime;
                        bTimeOut = false;
                        break;
                    }
                    dStTime += 0.005;

                }
                // bTimeOut stays true when every window missed the range, which includes the case
                // where iLoopCnt is zero or negative and the loop never runs.
                if (bTimeOut)
                {
                    rpTest_Step2.UpdateTestResult(TestResult.FAIL);
                    rpTest_Step2.UpdateTestDesc("DUT did not provide Vbus and Rp");
                }
            }
            else
            {
                rpTest_Step2.UpdateTestResult(TestResult.INCOMPLETE);
                rpTest_Step2.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
            }
            lstValParam.Add(new ValidationParameters(rpTest_Step2, "Step - 2:", 2));

            if (dstTime_Vbus_Folded != -1)
            {
                // msg is non-null here because the anchor is only set inside the msg != null
                // branch; the voltage checks are tied to attachProtParam, so their start is given
                // as an offset from that message.
                double st_Start = dstTime_Vbus_Folded - msg.dStartTime;
                Status? debugTargetSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Is_Debug_Target_SRC);
                // When this returns false, no entry for step 1, 3 or 4 is queued at all.
                if (ModuleHelper.TryGetVIFElementStatus_New(debugTargetSrc, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Type_C_Is_Debug_Target_SRC))
                {
                    if (debugTargetSrc == Status.Yes)
                    {
                        PDSecTest vBusTest_Step1 = new PDSecTest("Step - 3: PUT should source Vbus", "");
                        // Spec limits are divided by 1000, so the check starts tCCDebounce_Max
                        // after the anchor and lasts tVBUSON_Max, in seconds, validated with MAX
                        // against the vSafe5V range.
                        st_Start = st_Start + PDSpecLimits.tCCDebounce_Max / 1000;
                        double dDuration_Sec = PDSpecLimits.tVBUSON_Max / 1000;
                        VoltageParameters voltageParam = new VoltageParameters(LSADC_Channel.VBUS1, vBusTest_Step1, st_Start, dDuration_Sec, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, false, Functional_Volt_Validation.MAX, false);
                        lstValParam.Add(new ValidationParameters(attachProtParam, voltageParam, true, "Step - 1", 1));
                    }
                    else if (debugTargetSrc == Status.No)
                    {
                        PDSecTest vBusTest_Step1 = new PDSecTest("Step - 4: PUT should not source Vbus", "");
                        // For a non-source debug target, the average over a fixed 1 s window after
                        // the same debounce offset must stay within vSafe0V.
                        double dDuration_Sec = 1;
                        st_Start = st_Start + PDSpecLimits.tCCDebounce_Max / 1000;
                        VoltageParameters voltageParam = new VoltageParameters(LSADC_Channel.VBUS1, vBusTest_Step1, st_Start, dDuration_Sec, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG, false);
                        lstValParam.Add(new ValidationParameters(attachProtParam, voltageParam, true, "Step - 1", 1));
                    }
                    else
                    {
                        // A VIF value other than Yes or No still queues step 1 without voltage
                        // checks, so the attach message is verified, and reports steps 3 and 4 as
                        // INCOMPLETE.
                        PDTestResult rpTest = new PDTestResult(TestValidationPriority.MUST_HAVE_VIF_VALIDATION);
                        rpTest.TestName = "Vbus validation based on Type_C_Is_Debug_Target_SRC field";
                        rpTest.UpdateTestResult(TestResult.INCOMPLETE);
                        rpTest.UpdateTestDesc("VIF field Type_C_Is_Debug_Target_SRC is not updated properly");
                        lstValParam.Add(new ValidationParameters(attachProtParam, new List<VoltageParameters>(), true, "Step - 1", 1));
                        lstValParam.Add(new ValidationParameters(rpTest, "Step - 3 and 4", 2));

                    }
                }
            }
            else
            {
                // Same shape as the unresolved-VIF case: step 1 keeps its protocol check with an
                // empty voltage list, and steps 3 and 4 get the helper's standard incomplete text.
                PDTestResult vBusTest_Step1 = new PDTestResult("Vbus validation based on Type_C_Is_Debug_Target_SRC", "");
                vBusTest_Step1.UpdateTestResult(TestResult.INCOMPLETE);
                vBusTest_Step1.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                lstValParam.Add(new ValidationParameters(vBusTest_Step1, "Step - 3 and 4", 2));
                lstValParam.Add(new ValidationParameters(attachProtParam, new List<VoltageParameters>(), true, "Step - 1", 1));
            }
            ////===========================================
            ////Step - 5
            ////===========================================
            ProtocolParameters src_cap_Msg_Test_Step5 = new ProtocolParameters(MsgType.MSG_CONTROL_MSG, MsgTypeSec.GET_PPS_STATUS, MsgTypeSec.GOODCRC, -1, -1, false);
            // Step 5 only requires this protocol pair in the capture; no voltage checks are
            // attached.
            lstValParam.Add(new ValidationParameters(src_cap_Msg_Test_Step5, new List<VoltageParameters>(), true, "Step - 5", 3));

            // All queued steps are evaluated in one call and merged into the result object that
            // Configure may already have marked.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam);
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion Override Functions
    }
}
