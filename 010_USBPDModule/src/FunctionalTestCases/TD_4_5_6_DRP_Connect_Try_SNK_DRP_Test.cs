/*
 * Runs one functional test for a dual-role port whose declared capabilities turn off both Try.SNK
 * and Try.SRC. The constructor sets flags that the base class reads. Configure gates the run on
 * the DUT state machine and on two VIF entries. Validate builds an ordered list of step checks
 * over captured PD traffic and CC/VBUS voltages, and VerifyTestCase evaluates that list first.
 * Validate then fills in the Step-5 timing result from the messages matched by Steps 3A and 4,
 * runs a termination check across Steps 7 and 8, and merges everything into the shared
 * TestResultObject.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_5_6_DRP_Connect_Try_SNK_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// Only sets fields read by the base class: both data-line checks on, bIsKGDHost cleared,
        /// enumeration not automated, and the sampling ratio taken from
        /// ModuleHelper.SetSamplingRatio with 50 and false.
        /// </summary>
        public TD_4_5_6_DRP_Connect_Try_SNK_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false);
        }

        /// <summary>
        /// Returns true only when the DUT is DRP, both VIF lookups succeed and both Try.SNK and
        /// Try.SRC read NO; base.Configure runs in that case. Every other path returns false and
        /// leaves a reason in TestResultObject, and any exception is rethrown to the caller.
        /// </summary>
        public override bool Configure()
        {
            bool bIsConfigureSucess = true;

            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.DRP)
                {
                    Status? objTrySnkStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ENA_TYPE_C_TRY_SNK);
                    // The lookup result is kept rather than returning at once, so both VIF entries
                    // are read before the combined check below decides.
                    bool bIsTrySnkValid = ModuleHelper.TryGetVIFElementStatus_New(objTrySnkStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.ENA_TYPE_C_TRY_SNK);

                    Status? objTrySrcStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ENA_TYPE_C_TRY_SRC);
                    bool bIsTrySrcValid = ModuleHelper.TryGetVIFElementStatus_New(objTrySrcStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.ENA_TYPE_C_TRY_SRC);

                    // If either entry cannot be read, Configure returns false without running base
                    // configuration; TryGetVIFElementStatus_New receives the result object for the
                    // failed lookup.
                    if ((bIsTrySnkValid & bIsTrySrcValid) == false)
                        return false;

                    if (objTrySnkStatus == Status.NO &&
                        objTrySrcStatus == Status.NO)
                    {
                        base.Configure();
                    }
                    else
                    {
                        // A flag set to YES and a null flag both land here, because a null Status?
                        // does not equal Status.NO. A missing VIF gives NotExecuted with the
                        // helper's VIF error text. A loaded VIF gives NA, and both descriptions
                        // are added when neither flag is NO.
                        bIsConfigureSucess = false;
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                            if (objTrySnkStatus != Status.NO)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to NO");
                            if (objTrySrcStatus != Status.NO)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to NO");
                        }
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    if (ModuleHelper.DUT_Type_C_State_Machine != SelvaDex.Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bIsConfigureSucess = false;
                }

            }
            catch (Exception)
            {
                bIsConfigureSucess = false;
                throw;
            }

            return bIsConfigureSucess;
        }

        /// <summary>
        /// Builds the step checks, lets VerifyTestCase evaluate them, then patches Step-5 and
        /// merges the results. Each index variable is captured as Count - 1 right after its Add, so
        /// it refers to that exact entry.
        /// </summary>
        public override PDTestResult Validate()
        {
            #region Validation of Test Steps
            List<ValidationParameters> lstValidationParams = new List<ValidationParameters>();
            // Messages verification
            ProtocolParameters objProtocol_Q1 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_GOODCRC, MsgTypeSec.PD_CTRL_MSG_GET_SOURCE_CAP);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q1, new List<VoltageParameters>(), true, "Step-1", 1));

            // Upper bound of the Get_Source_Cap to Get_Sink_Cap window: tDRP_Max times
            // dcSRC_DRP_Max, plus a fixed 5.
            double dReceivePeriod = PDSpecLimits.tDRP_Max * PDSpecLimits.dcSRC_DRP_Max + 5;
            ProtocolParameters objProtocol_Q2 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_GET_SOURCE_CAP, MsgTypeSec.PD_CTRL_MSG_GET_SNK_CAP, 0, dReceivePeriod);

            PDSecTest objSecTest_Q2 = new PDSecTest("Step - 3C: Applies Rd for tccDebounce", "", TestResult.Pass);
            // PUT:Rd asserted for tCCDebounce

            List<VoltageParameters> lstElecParam_Q2 = new List<VoltageParameters>();

            LSADC_Channel RdCC_line = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
            // The CC line comes from GetVconn_or_ActiveCC_Line, so the Rd range check follows
            // whichever line the helper selects. The time limit is tCCDebounce_Min scaled by
            // 1/1000, as is every time passed to VoltageParameters in this method.
            VoltageParameters objElecParam1_Q2 = new VoltageParameters(RdCC_line, objSecTest_Q2, 0, PDSpecLimits.tCCDebounce_Min / 1000d, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, true);

            lstElecParam_Q2.Add(objElecParam1_Q2);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q2, lstElecParam_Q2, false, "Step-3A", 3));

            // Points at the Step-3A entry; its matched message is where the Step-5 VBUS search
            // starts later.
            int iAcceptMsgIndex = lstValidationParams.Count - 1;

            ProtocolParameters objProtocol_Q3 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_GET_SNK_CAP, MsgTypeSec.PD_CTRL_MSG_PS_RDY);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q3, new List<VoltageParameters>(), true, "Step-4", 4));

            // Points at the Step-4 entry that ends on PS_RDY; its matched message anchors the
            // Step-5 PS_RDY assertion lookup.
            int iPSRDYMsgIndex = lstValidationParams.Count - 1;

            //Start Validation - 5
            int iReceivePeriodTxn = PDSpecLimits.tPDDebounce_Max + PDSpecLimits.tDRPTransition_Max;
            
            // The timing arguments are tPDDebounce_Min and iReceivePeriodTxn, which is
            // tPDDebounce_Max plus tDRPTransition_Max.
            ProtocolParameters objProtocol_Q4 = new ProtocolParameters(MsgType.PD_MSG_VBUS, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, PDSpecLimits.tPDDebounce_Min, iReceivePeriodTxn);

            PDSecTest objSecTest_Q4 = new PDSecTest("Step-6A: PUT source Vbus within tVbusON", "", TestResult.Pass);

            List<VoltageParameters> lstElecParam1_Q4 = new List<VoltageParameters>();
            // VBUS must lie in the vSafe5V range within (tCCDebounce_Max + tVBUSON_Max) / 1000
            // plus 0.05.
            VoltageParameters objElecParam1_Q4 = new VoltageParameters(LSADC_Channel.LSADC_VBUS, objSecTest_Q4, 0, (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max) / 1000d + 0.05, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true);

            lstElecParam1_Q4.Add(objElecParam1_Q4);

            //Results will be updated later.
            lstValidationParams.Add(new ValidationParameters(objProtocol_Q4, lstElecParam1_Q4, false, "Step-5", 5));

            // VerifyTestCase may leave the Step-5 result NotExecuted; this index lets the code
            // after it set that result from message timing.
            int iElectricalParamsIndex = lstValidationParams.Count - 1;

            //Start Validation - 6
            int iCurPortIndex = 0;
            // Runs the tester's GET_STATS query now, while the list is being built, and stores its
            // finished result as Step-6. iCurPortIndex starts at 0 and is passed by reference.
            PDTestResult objPDTestResult = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.GET_STATS, ref iCurPortIndex);
            lstValidationParams.Add(new ValidationParameters(objPDTestResult, "Step-6", 6));
            
            //Verification of validation parameters for Step-7
            ProtocolParameters objProtocol_Q5 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_PING, MsgTypeSec.PD_CTRL_MSG_GOODCRC);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q5, new List<VoltageParameters>(), true, "Step-7", 7));

            // Points at the Step-7 entry, which becomes the first entry handed to the termination
            // check.
            int iPSRDYMsgIndex_Step7 = lstValidationParams.Count - 1;

            //Verification of validation parameters for Step-8
            ProtocolParameters objProtocol_Q6 = new ProtocolParameters(MsgType.PD_MSG_DATA, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, -1, PDSpecLimits.tDetach_ms);

            List<VoltageParameters> lstElecParam1_Q6 = new List<VoltageParameters>();

            PDSecTest objSecTest_Q6 = new PDSecTest("Step - 8A: PUT stops sourcing Vbus within tVbusOFF", "", TestResult.Pass);

            // VBUS must fall into the vSafe0V range within tVBUSOFF_Max / 1000. The Step-8
            // protocol window above uses -1 and tDetach_ms as its timing arguments.
            VoltageParameters objElecParam_Q6 = new VoltageParameters(LSADC_Channel.LSADC_VBUS, objSecTest_Q6, 0, PDSpecLimits.tVBUSOFF_Max / 1000d, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);

            lstElecParam1_Q6.Add(objElecParam_Q6);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q6, lstElecParam1_Q6, false, "Step-8", 8));

            // Points at the Step-8 entry, which becomes the second entry handed to the termination
            // check.
            int iGotoMinMsgIndex_Step9 = lstValidationParams.Count - 1;

            // After this call, the code below reads each entry's objTestResult and validatedMsg.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationParams);

            //Results will be updated for step 5 based on step-4 results
            if (lstValidationParams[iElectricalParamsIndex].objTestResult.TestResult == TestResult.NotExecuted)
            {
                // Step-5 is timed only when every anchor exists: the Step-4 matched message, a
                // PS_RDY assertion after it, the Step-3A matched message and a VBUS
                // Source_Capabilities event. If any of them is null, Step-5 keeps its NotExecuted
                // result.
                if (lstValidationParams[iPSRDYMsgIndex].validatedMsg != null)
                {
                    int iPSRDYMsgIndex_Global = lstValidationParams[iPSRDYMsgIndex].validatedMsg.ActualGlobalIndex;
                    // Searches from the Step-4 message's global index for the PS_RDY assertion;
                    // its start time is the later end of the measured interval.
                    PDMessage objPDMessage_Step5_1 = ObjFuncHelper.Get_Assertion_Message(iPSRDYMsgIndex_Global, MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_CTRL_MSG_PS_RDY, MsgTypeSec.PD_CTRL_MSG_GET_STATUS);
                    if (objPDMessage_Step5_1 != null)
                    {
                        PDMessage objAcceptMsg = lstValidationParams[iAcceptMsgIndex].validatedMsg;
                        if (objAcceptMsg != null)
                        {
                            // Searches from the Step-3A message's global index for the VBUS
                            // Source_Capabilities event, with the PS_RDY assertion's global index
                            // as the last argument. The event's start time is the earlier end of
                            // the interval.
                            PDMessage objPDMessage_Step5_2 = ObjFuncHelper.Get_Assertion_Message(objAcceptMsg.ActualGlobalIndex, MsgType.PD_MSG_VBUS, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, objPDMessage_Step5_1.ActualGlobalIndex);

                            if (objPDMessage_Step5_2 != null)
                            {
                                // Attaches the VBUS event's port details to the Step-5 result
                                // before any verdict is written.
                                ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(objPDMessage_Step5_2, lstValidationParams[iElectricalParamsIndex].objTestResult);

                                double dTimediff = objPDMessage_Step5_1.dStartTime - objPDMessage_Step5_2.dStartTime;
                                // Scaling by 1000 brings the start-time difference to milliseconds
                                // to match the limit below; for example, starts of 1.250 and 1.200
                                // give 50.
                                dTimediff *= 1000;
                                // The limit is tTryCCDebounce_Min plus tDRPTry_Max, in
                                // milliseconds.
                                if (dTimediff > (PDSpecLimits.tTryCCDebounce_Min + PDSpecLimits.tDRPTry_Max))
                                {
                                    // Only the over-limit case is written here. At or under the
                                    // limit, Step-5 keeps whatever result it has after the port
                                    // mapping.
                                    lstValidationParams[iElectricalParamsIndex].objTestResult.TestResult = TestResult.Fail;
                                    lstValidationParams[iElectricalParamsIndex].objTestResult.TestDesc = "";
                                    lstValidationParams[iElectricalParamsIndex].objTestResult.TestDesc = "PUT's transition to attached.SRC fails";
                                }
                            }
                        }
                    }
                }
            }

            // Runs after Step-5 is settled and before the merge. It uses the Step-7 and Step-8
            // entries with false, 0, tDetach_ms and the test id.
            ObjFuncHelper.ValidateTermination_In_Disabled(lstValidationParams[iPSRDYMsgIndex_Step7], lstValidationParams[iGotoMinMsgIndex_Step9], false, 0, PDSpecLimits.tDetach_ms, ObjTestCaseDetails.TestId);

            // Merges every entry, including the patched Step-5, into the shared TestResultObject,
            // which is also the return value.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValidationParams);
            #endregion
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
