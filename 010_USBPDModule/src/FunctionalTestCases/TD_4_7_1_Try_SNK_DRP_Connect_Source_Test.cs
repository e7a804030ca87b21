/*
 * Runs one functional test for a dual-role port that declares Try.SNK support. Configure gates the
 * run on the DUT state machine and on the Try.SNK VIF entry. Validate builds step checks over
 * captured PD messages and one CC-line Rd voltage, and VerifyTestCase evaluates them. Validate
 * then appends two results computed directly by tester and VDM helper calls, and merges everything
 * into TestResultObject.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_7_1_Try_SNK_DRP_Connect_Source_Test : FunctionalTests
    {
        /// <summary>
        /// Sets fields read by the base class: both data-line checks on, bIsKGDHost set,
        /// enumeration not automated, and the sampling ratio from SetSamplingRatio with 500 and
        /// false.
        /// </summary>
        public TD_4_7_1_Try_SNK_DRP_Connect_Source_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
        }

        /// <summary>
        /// Returns true only for a DRP DUT whose Try.SNK VIF entry reads YES, after running
        /// base.Configure. A failed VIF lookup returns false at once, and other cases return false
        /// with a NotExecuted or NA reason recorded. A null status also fails the YES comparison
        /// and takes the else branch.
        /// </summary>
        public override bool Configure()
        {
            bool bIsConfigureSucess = true;

            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.DRP)
                {
                    Status? objTrySnkStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ENA_TYPE_C_TRY_SNK);
                    if (ModuleHelper.TryGetVIFElementStatus_New(objTrySnkStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.ENA_TYPE_C_TRY_SNK) == false)
                        return false;

                    if (objTrySnkStatus == Status.YES)
                    {
                        base.Configure();
                    }
                    else
                    {
                        bIsConfigureSucess = false;
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                            if (objTrySnkStatus != Status.YES)
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES");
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

        public override PDTestResult Validate()
        {
            List<ValidationParameters> lstValidationParams = new List<ValidationParameters>();

            #region Step 1, 2, 3
            // Last Message verification
            ProtocolParameters objProtocol_Q1 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_GOODCRC, MsgTypeSec.PD_CTRL_MSG_GET_SOURCE_CAP);
            lstValidationParams.Add(new ValidationParameters(objProtocol_Q1, new List<VoltageParameters>(), true, "Step-1", 1));

            // Step-3 is added only when IsPut_C is NO and ModuleHelper.Enable_Ra is set, so the
            // list holds one more entry in that case. No later code reads entries by index, so
            // this optional entry shifts nothing.
            if (IsPut_C == Status.NO && ModuleHelper.Enable_Ra)
            {
                ProtocolParameters objProtocol_Q2 = new ProtocolParameters(MsgType.PD_MSG_DATA, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, 4, 8);
                lstValidationParams.Add(new ValidationParameters(objProtocol_Q2, new List<VoltageParameters>(), true, "Step-3", 2));
            }
            #endregion

            #region Start Step 4

            // This window is tDRP_Max times dcSRC_DRP_Max, without the extra 5 used by the
            // Try.SNK-disabled DRP test.
            double dReceivePeriod = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;

            ProtocolParameters objProtocol_Q4 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_GET_SOURCE_CAP, MsgTypeSec.PD_CTRL_MSG_GET_SNK_CAP, 0, dReceivePeriod);

            List<VoltageParameters> lstElecParam_Q2 = new List<VoltageParameters>();

            PDSecTest objSecTestP1 = new PDSecTest("Step-4C: Rd asserted for " + "tCCDebounce", "", TestResult.Pass);

            LSADC_Channel objConfigUsed = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
            // Rd range check on the CC line picked by GetVconn_or_ActiveCC_Line, for
            // tCCDebounce_Min / 1000. It omits the trailing true argument that the other test
            // passes.
            VoltageParameters objElecParamP1 = new VoltageParameters(objConfigUsed, objSecTestP1, 0, PDSpecLimits.tCCDebounce_Min / 1000d, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max);

            lstElecParam_Q2.Add(objElecParamP1);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q4, lstElecParam_Q2, false, "Step-4A", 3));
            #endregion

            #region Step 5

            ProtocolParameters objProtocol_Q3 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_GET_SNK_CAP, MsgTypeSec.PD_CTRL_MSG_DR_SWAP);

            lstValidationParams.Add(new ValidationParameters(objProtocol_Q3, new List<VoltageParameters>(), true, "Step-5", 4));

            #endregion

            #region Step 6, 7, 8
            // The last two protocol entries pass -1 for both timing arguments and carry step
            // numbers 15 and 16 under the labels Step-9 and Step-10.
            ProtocolParameters objProtocol_Q5 = new ProtocolParameters(MsgType.PD_MSG_CONTROL, MsgTypeSec.PD_CTRL_MSG_DR_SWAP, MsgTypeSec.PD_CTRL_MSG_GOODCRC, -1, -1);
            lstValidationParams.Add(new ValidationParameters(objProtocol_Q5, new List<VoltageParameters>(), true, "Step-9", 15));

            ProtocolParameters objProtocol_Q6 = new ProtocolParameters(MsgType.PD_MSG_DATA, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, MsgTypeSec.PD_DATA_MSG_SOURCE_CAPABILITIES, -1, -1);
            lstValidationParams.Add(new ValidationParameters(objProtocol_Q6, new List<VoltageParameters>(), false, "Step-10", 16));
            #endregion

            // Only the protocol entries built so far are evaluated here. The tester and VDM
            // results are appended afterwards, so they reach the verdict only through
            // UpdateTestResult.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValidationParams);

            /*
                        SOP port data and protocol Message Verification
                        */
            int iPD_LineIndex = 0;
            // Queries the tester's GET_CONFIG_SETTINGS with a port index that starts at 0 and is
            // passed by reference.
            PDTestResult baPDTestResult_Q1 = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.GET_CONFIG_SETTINGS, ref iPD_LineIndex);
            lstValidationParams.Add(new ValidationParameters(baPDTestResult_Q1, "Step - 6B", 9));
            #region Step 7 VDM Validatiosn
            // Validate_VDM_DiscoverID is called with 0, and its single result covers both steps 7
            // and 8.
            PDTestResult VDM_TestResult = ObjFuncHelper.Validate_VDM_DiscoverID(0);
            lstValidationParams.Add(new ValidationParameters(VDM_TestResult, "Step - 7 and 8", 10));
            #endregion

            // Merges every entry into the shared TestResultObject, which Validate returns.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValidationParams);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
