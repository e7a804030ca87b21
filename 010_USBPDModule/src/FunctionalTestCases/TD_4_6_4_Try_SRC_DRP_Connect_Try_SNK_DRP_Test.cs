/*
 * Checks a dual-role port under test that implements Try.SRC against a tester that runs a DRP
 * Try.SNK flow. Configure lets the test run only for DRP devices whose VIF sets
 * TYPE_C_IMPLEMENTS_TRY_SRC to YES, and marks others NA or incomplete. Validate lists the tester's
 * expected path from Unattached.SRC through AttachWait.SRC and Try.SNK to Attached.SNK, then
 * Disabled and a detach. The list also carries a 5 V VBUS check on attach and a 0 V check after
 * detach. It goes to VerifyTestCase, after which termination in Disabled is checked on the matched
 * Step 10 and Step 11 entries and the results are rolled up.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;


namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_6_4_Try_SRC_DRP_Connect_Try_SNK_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// Turns on data-line and data-line-cease validation, marks the host as not KGD and data
        /// enumeration as not automated, and sets the sampling ratio from an argument of 10.
        /// </summary>
        public TD_4_6_4_Try_SRC_DRP_Connect_Try_SNK_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;

            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(10);
        }

        /// <summary>
        /// Configure the NI.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRetValue = true;
            try
            {
                // Only a DRP state machine goes further; any other type ends in NA with the reason
                // set below.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.TYPE_C_STATE_MACHINE_DRP)
                {
                    // Reads the port's Try.SRC element from the VIF model as a nullable Status.
                    Status? eImplementsTrySrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    // An invalid element makes Configure return false; the result object is handed
                    // to TryGetVIFElementStatus_New for that case.
                    bool bIsElementValid = ModuleHelper.TryGetVIFElementStatus_New(eImplementsTrySrc, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC, true);
                    if (bIsElementValid)
                    {
                        if (eImplementsTrySrc == Status.YES)
                        {
                            // Here the base configuration's result becomes the return value.
                            bRetValue = base.Configure();
                        }
                        else
                        {
                            // Try.SRC not set to YES: TST_INCOMPLETE with the VIF error text if no
                            // VIF is loaded, otherwise NA.
                            bRetValue = false;
                            /* Update test result */
                            if (ModuleHelper.IsVIFLoaded == false)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TST_INCOMPLETE);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                                if (eImplementsTrySrc != Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to YES");
                            }
                        }
                    }
                    else
                        bRetValue = false;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.TYPE_C_STATE_MACHINE_DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bRetValue = false;
                }
            }
            catch (Exception)
            {
                bRetValue = false;
                throw;
            }
            return bRetValue;
        }



        /// <summary>
        /// Validate.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // The list lives inside the try, so an exception skips the roll-up and the result
            // object is returned as it stood.
            try
            {
                List<ValidationParameters> lstValParam = new List<ValidationParameters>();

                /* -

                Step - 1
                TST enters the UnattSRC state 1st time

                - */
                ProtocolParameters tstrUnattacWaitSRC = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_DISABLED, MsgTypeSec.FSM_UNATTACHED_SRC, -1, -1, false);
                // Each entry carries a step index, 1 to 8 in order, besides its display step
                // number.
                lstValParam.Add(new ValidationParameters(tstrUnattacWaitSRC, new List<VoltageParameters>(), true, "Step - 1", 1));

                /* - 
              
                Step - 2
                Validate the if there is a resistive pull down after toggling and pull ups are removed

                - */
                double dExpTimeInterval_Sec = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max + 5;
                // Steps 3 and 4 expect Unattached.SRC to AttachWait.SRC within 0 to dcSRC_DRP_Max
                // * tDRP_Max + 5.
                ProtocolParameters tstrDRPChange_CC = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_UNATTACHED_SRC, MsgTypeSec.FSM_ATTACHWAIT_SRC, 0, dExpTimeInterval_Sec, false);
                lstValParam.Add(new ValidationParameters(tstrDRPChange_CC, new List<VoltageParameters>(), true, "Step - 3,4", 2));

                /* 
              Step - 6
              Validate's DRP' transition to Try.SNK


               */
                ProtocolParameters tstrTryAttacWaitSNK = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_ATTACHWAIT_SRC, MsgTypeSec.FSM_TRY_SNK, -1, -1, false);
                // Step 6 expects the tester to move from AttachWait.SRC to Try.SNK.
                lstValParam.Add(new ValidationParameters(tstrTryAttacWaitSNK, new List<VoltageParameters>(), true, "Step - 6", 3));

                /*
             Step - 7 : Validate if the  PUT enters try attachwaitSnK
             */
                ProtocolParameters tstrTryAttachWaitSNKState = new ProtocolParameters(MsgType.IDEN_SOP, MsgTypeSec.NONE_VAL, MsgTypeSec.NONE_VAL, PDSpecLimits.tPDDebounce_Min, PDSpecLimits.tPDDebounce_Max + 10, false);
                // Step 7 expects an IDEN_SOP event, not flagged as the tester's, between
                // tPDDebounce_Min and tPDDebounce_Max + 10.
                lstValParam.Add(new ValidationParameters(tstrTryAttachWaitSNKState, new List<VoltageParameters>(), false, "Step - 7", 4));

                /*
                Step - 8 : check if pUT sources power
                 */
                double dExpTimevBUS_ON_Max = PDSpecLimits.tVBUSON_Max + PDSpecLimits.tDRPTry_Max;

                // Step 8 expects Try.SNK to Attached.SNK between tDRPTry_Max and tDRPTry_Max +
                // tVBUSON_Max.
                ProtocolParameters tstrTrySRCMsg = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_TRY_SNK, MsgTypeSec.FSM_ATTACHED_SNK, PDSpecLimits.tDRPTry_Max, dExpTimevBUS_ON_Max, false);

                PDSecTest objtestAVg_Vplus5_Res = new PDSecTest("Step - 8A: PUT source Vbus within tVbusON", "", TestResult.NOT_STARTED);

                // VBUS_SENS must average within vSafe5V over tVBUSON_Max/1000 from offset 0, with
                // the rising-edge flag set; Step 8A holds the outcome.
                VoltageParameters objtestAverageVplus5_VoltParam = new VoltageParameters(LSADC_Channel.LSADC_VBUS_SENS, objtestAVg_Vplus5_Res,
                                                                    0,
                                                                    (PDSpecLimits.tVBUSON_Max / 1000),
                                                                    PDSpecLimits.vSafe5V_Min,
                                                                    PDSpecLimits.vSafe5V_Max,
                                                                    true, Functional_Volt_Validation.AVG);

                // Uses the single-VoltageParameters constructor, so m_VoltParam holds the check
                // and m_LstVoltParam stays null.
                lstValParam.Add(new ValidationParameters(tstrTrySRCMsg, objtestAverageVplus5_VoltParam, true, "Step - 8,9", 5));

                int tstrTryAttachWaitSNKStateIndex = 0;
                // Validate_PDC_Tester returns a PDTestResult for the PDC_SOURCE role, which is
                // added as the result-only Step 9B.
                PDTestResult objProp = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.PDC_SOURCE, ref tstrTryAttachWaitSNKStateIndex);
                lstValParam.Add(new ValidationParameters(objProp,"Step - 9B" , 6));

                /*
                Step - 10 : Check TRY.SRC transistions back to UnattachWait.SRC
                 */
                ProtocolParameters TryUnattacWaitSRCMsg = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_ATTACHED_SNK, MsgTypeSec.FSM_DISABLED, -1, -1, false);
                lstValParam.Add(new ValidationParameters(TryUnattacWaitSRCMsg, new List<VoltageParameters>(), true, "Step - 10", 7));
                // Index of the Attached.SNK to Disabled entry, the first input to
                // ValidateTermination_In_Disabled.
                int iTryUnattacWaitSRCMsg = lstValParam.Count - 1;

                /*
                Step - 11 : Is simple command of caputuring detaching
                 */
                ProtocolParameters tstrdetachedChk = new ProtocolParameters(MsgType.DETACHED, MsgTypeSec.NONE_VAL, MsgTypeSec.NONE_VAL, 0, PDSpecLimits.tDetach_ms, false);
                PDSecTest objtestAVg_VBus0Volts_Res = new PDSecTest("Step - 11A: PUT stops source Vbus within tVbusOFF", "", TestResult.NOT_STARTED);

                // After detach, VBUS_SENS must average within vSafe0V over tVBUSOFF_Max/1000 with
                // the rising-edge flag cleared; the DETACHED event itself is expected between 0
                // and tDetach_ms.
                VoltageParameters objtestAVg_VBus0Volts_VoltParam = new VoltageParameters(LSADC_Channel.LSADC_VBUS_SENS, objtestAVg_VBus0Volts_Res,
                                                               0,
                                                               PDSpecLimits.tVBUSOFF_Max / 1000,
                                                               PDSpecLimits.vSafe0V_Min,
                                                               PDSpecLimits.vSafe0V_Max,
                                                               false, Functional_Volt_Validation.AVG);

                lstValParam.Add(new ValidationParameters(tstrdetachedChk, objtestAVg_VBus0Volts_VoltParam, false, "Step - 11", 8));
                // Index of the detach entry, the second input to the termination check.
                int iTryDetachedMsg = lstValParam.Count - 1;

                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam);

                // Runs after VerifyTestCase so both entries carry their matched messages; 0 and
                // tDetach_ms are passed as timing arguments, along with the test id.
                ObjFuncHelper.ValidateTermination_In_Disabled(lstValParam[iTryUnattacWaitSRCMsg], lstValParam[iTryDetachedMsg], false, 0, PDSpecLimits.tDetach_ms, ObjTestCaseDetails.TestId);

                // Rolls every entry into the test case result; this is skipped if anything above
                // throws.
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValParam, true);
            }
            catch (Exception Ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(Ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }

}
