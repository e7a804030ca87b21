/*
 * Runs a Type-C Try.SRC test for a DRP port under test. It covers three cable conditions, or a
 * single sink-receptacle condition when IsPut_C is YES. Configure checks that the state machine is
 * DRP toggle and that the VIF Try_SRC flag is set. It then runs IterateForCableCondition, which
 * waits for tester assertion packets and runs optional high-speed data checks for each condition.
 * Validate finds each condition's assertion in the capture, bounds it by the next condition's
 * assertion, and hands that window to ValidateIteration, which verifies an ordered list of state
 * transitions and VBUS/VCONN checks. Per-condition PDTestResult fields collect results from both
 * phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using Newtonsoft.Json;
namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_6_5_Try_SRC_DRP_Connect_Sink_Test : FunctionalTests
    {
        /// <summary>
        /// One result object per condition, used in order for conditions 0, 1 and 2. tstResItr4 is
        /// created only when IsPut_C is YES, and it then replaces all three.
        /// </summary>
        PDTestResult tstResItr1 = null, tstResItr2 = null, tstResItr3 = null, tstResItr4 = null;
        /// <summary>
        /// Must equal the number of entries in msgTypes, because both loops index msgTypes[i] up to
        /// this count. The constructor sets it to 1 when IsPut_C is YES and leaves it at 3
        /// otherwise.
        /// </summary>
        int totalConditions = 3;
        /// <summary>
        /// Entry i is the secondary VDM assertion type that marks the start of condition i in the
        /// tester stream and in the capture.
        /// </summary>
        List<MsgTypeSec> msgTypes = new List<MsgTypeSec>();
        public TD_4_6_5_Try_SRC_DRP_Connect_Sink_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
            // The cease check follows the same flag, so the cease step can only run when data-line
            // validation is enabled.
            bEnDataLinesValidation = ObjFuncHelper.EnableDisableDataValidation(true);
            bEnDataLineCease_Validation = bEnDataLinesValidation;
            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            tstResItr1 = new PDTestResult("USB PD 2.0 5A Active cable", "");
            tstResItr2 = new PDTestResult("USB PD 3.0 5A Active cable", "");
            tstResItr3 = new PDTestResult("USB4 re-driver cable", "");
            // Assigns uiSubSamplingRatio again, so this value with 50 replaces the one obtained
            // from the call with 500.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false);
            // bTestCaseSpecificIp is set to 1 only when this second
            // EnableDisableDataValidation(true) call returns true.
            if (ObjFuncHelper.EnableDisableDataValidation(true))
                bTestCaseSpecificIp = 1;
            // A PUT_C sink receptacle is exercised once with its own accept message. Otherwise the
            // three entries are paired, by position, with the PD 2.0 active, PD 3.0 active and
            // USB4 re-driver results created above.
            if (IsPut_C == Status.YES)
            {
                totalConditions = 1;
                msgTypes.Add(MsgTypeSec.SNK_RECEPTACLE_MSG_ACCEPT);
                tstResItr4 = new PDTestResult("SNK receptacle connector", "");
            }
            else
            {
                msgTypes.Add(MsgTypeSec.SOP_MSG_ACCEPT);
                msgTypes.Add(MsgTypeSec.SOP_DOUBLE_PRIME_MSG_ACCEPT);
                msgTypes.Add(MsgTypeSec.MSG_ACCEPT);
            }
        }

        /// <summary>
        /// Returns true only when the state machine is DRP toggle and Try_SRC reads YES from the
        /// VIF. Only then does it call base.Configure and run the live cable iterations. Every
        /// other path sets an ERROR or SKIP result and returns false.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP_Toggle)
                {
                    //Reads "Type_C_Implements_Try_SRC" and checks if the parameter is set to YES
                    Status? Type_C_Implements_Try_SRC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                                            GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Implements_Try_SRC);
                    // When the VIF lookup fails, the test is not run and false is returned.
                    bool isSucceed = ModuleHelper.TryGetVIFElementStatus_New(Type_C_Implements_Try_SRC, ObjTestCaseDetails.TestResultObject,
                        USB_PD_Module_C2_Enums.Type_C_Implements_Try_SRC, true);
                    if (isSucceed)
                    {
                        if (Type_C_Implements_Try_SRC == Status.YES)
                        {
                            base.Configure();
                            IterateForCableCondition();
                        }
                        else
                        {
                            retVal = false;
                            // A non-YES Try_SRC value is reported as ERROR when no VIF is loaded,
                            // and as SKIP when the VIF is loaded but the feature is not declared.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.SKIP);
                                if (Type_C_Implements_Try_SRC != Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to YES");
                            }
                        }
                    }
                    else
                        retVal = false;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.SKIP);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP_Toggle)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    retVal = false;
                }

            }
            catch (Exception)
            {
                // The exception is rethrown, so the caller sees it and the flag resets below are
                // not reached.
                retVal = false;
                throw;
            }
            // Reached on every non-throwing return. By then IterateForCableCondition has already
            // read both flags for this run.
            bEnDataLinesValidation = false;
            bEnDataLineCease_Validation = false;
            return retVal;
        }

        /// <summary>
        /// Walks the conditions in order while the test runs. It blocks on the tester's start
        /// assertion for each condition. When data-line validation is on, it also waits for
        /// AMA_Ready, shows the high-speed status form and resumes the tester. Each outcome is
        /// added to the current condition's result object.
        /// </summary>
        private void IterateForCableCondition()
        {

            int iLine = 0;
            // Each condition's start search begins at the previous condition's assertion index. If
            // an assertion is missing, this value is not advanced, so the next search starts from
            // the same place.
            int iLine_previous_end = 0;
            PDTestResult tstResItr = tstResItr1;
            if (IsPut_C == Status.YES)
            {
                tstResItr = tstResItr4;
            }
            for (int i = 0; i < totalConditions; i++)
            {
                MsgTypeSec CableType = msgTypes[i];
                PDMessage pdMsg1 = Read_Test_State_AssertionPkt(iTestId, iLine_previous_end, false,//start
                    CableType, MsgType.VDM_MSG, 120);

                // Fresh enumeration and cease results are made on every pass. The pass number i is
                // included in their names to tell the iterations apart.
                PDTestResult tstResEnum = new PDTestResult() { TestName = "USB 2.0/3.1 data communication validation. Iteration - " + i };
                PDTestResult testResCease = new PDTestResult() { TestName = "USB 2.0/3.1 data communication cease. Iteration - " + i };
                if (pdMsg1 != null)
                {
                    iLine_previous_end = pdMsg1.ActualGlobalIndex;

                    if (bEnDataLinesValidation)
                    {
                        PDMessage pdMsg2 = Read_Test_State_AssertionPkt(iTestId, pdMsg1.ActualGlobalIndex, false,//start
                                                                                MsgTypeSec.AMA_Ready, MsgType.VDM_MSG, 120);
                        if (pdMsg2 != null)
                        {
                            iLine = pdMsg2.ActualGlobalIndex;
                            ObjFuncHelper.Load_HighSpeedStatusForm(tstResEnum, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum),
                                false, ObjTestCaseDetails.DisplayName);
                            // Passing false resumes the tester after the enumeration check.
                            // Passing true, further down, resumes it after the cease check.
                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);

                            if (bEnDataLineCease_Validation)
                            {
                                // The cease search starts one past the AMA_Ready just found, so it
                                // waits for a later AMA_Ready. The true argument differs from the
                                // earlier waits.
                                PDMessage pdMsg3 = Read_Test_State_AssertionPkt(iTestId, iLine + 1, true,//start
                                                                                     MsgTypeSec.AMA_Ready, MsgType.VDM_MSG, 120);
                                if (pdMsg3 != null)
                                {
                                    // If enumeration already failed, cease is marked FAIL without
                                    // showing the form.
                                    if (tstResEnum.TestResult == TestResult.FAIL)
                                    {
                                        testResCease.UpdateTestResult(TestResult.FAIL);
                                        testResCease.UpdateTestDesc("Enumeration cease fails");
                                    }
                                    else
                                    {
                                        ObjFuncHelper.Load_HighSpeedStatusForm(testResCease, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum),
                                            bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                    }
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                }
                                else
                                {
                                    testResCease.UpdateTestResult(TestResult.ERROR);
                                    testResCease.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + i);
                                }
                                // The cease result is added only when cease validation is enabled.
                                // The enumeration result below is added whenever data-line
                                // validation is on, including when it holds an ERROR.
                                tstResItr.AddTest(testResCease);
                            }
                        }
                        else
                        {
                            tstResEnum.UpdateTestResult(TestResult.ERROR);
                            tstResEnum.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + i);
                        }
                        tstResItr.AddTest(tstResEnum);
                    }
                }
                else
                {
                    // A missing start assertion marks the whole condition's result as ERROR, not
                    // just one sub-test.
                    tstResItr.UpdateTestResult(TestResult.ERROR);
                    tstResItr.UpdateTestDesc(string.Format("Iteration {0} is missing", i));
                }
                // Stops after the first pass, since PUT_C has only one condition and one message
                // type.
                if (IsPut_C == Status.YES)//PUT can talk to only active cables or re-drivers.
                {
                    break;
                }
                // Moves to the next condition's result object: after pass 0 to tstResItr2, after
                // pass 1 to tstResItr3.
                if (i == 0)
                {
                    tstResItr = tstResItr2;
                }
                else if (i == 1)
                {
                    tstResItr = tstResItr3;
                }
            }
        }

        /// <summary>
        /// Splits the capture into one window per condition and validates each window. It then
        /// attaches the per-condition results to the test-case result. Exceptions are logged, and
        /// whatever results exist are still returned.
        /// </summary>
        public override PDTestResult Validate()
        {

            try
            {
                int iStartGlobalIndex = -1;
                int iEndGlobalIndex = -1;
                PDTestResult tstResItr = tstResItr1;
                if (IsPut_C == Status.YES)
                {
                    tstResItr = tstResItr4;
                }
                for (int i = 0; i < totalConditions; i++)
                {
                    MsgTypeSec CableType = msgTypes[i];
                    // Only true on the first pass, because later passes only ever assign a found
                    // message index.
                    if (iStartGlobalIndex == -1)
                        iStartGlobalIndex = 0;
                    PDMessage pdMsg1 = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.VDM_MSG, CableType);

                    if (pdMsg1 != null)
                    {
                        iStartGlobalIndex = pdMsg1.ActualGlobalIndex;
                        // A window ends at the next condition's assertion, or is open (-1) for the
                        // last condition or when that assertion is not found. For example,
                        // assertions at 100, 400 and 900 give windows (100,400), (400,900) and
                        // (900,-1).
                        if (i < totalConditions - 1)
                        {
                            MsgTypeSec nextCableType = msgTypes[i + 1];
                            PDMessage pdMsg2 = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.VDM_MSG, nextCableType);
                            if (pdMsg2 != null)
                                iEndGlobalIndex = pdMsg2.ActualGlobalIndex;
                            else
                                iEndGlobalIndex = -1;
                        }
                        else
                        {
                            iEndGlobalIndex = -1;
                        }

                        // Adds this window's sub-results into the result object for the current
                        // condition.
                        ValidateIteration(tstResItr, iStartGlobalIndex, iEndGlobalIndex);
                    }
                    else
                    {
                        // Renames the result to "condition N", with N counted from 1, replacing
                        // the cable name given in the constructor.
                        tstResItr.TestName = "condition " + (i + 1);
                        tstResItr.UpdateTestResult(TestResult.ERROR);
                        tstResItr.UpdateTestDesc("Captures for this condition is missing");
                    }
                    if (IsPut_C == Status.YES)//PUT can talk to only active cables or re-drivers.
                    {
                        break;
                    }
                    if (i == 0)
                    {
                        tstResItr = tstResItr2;
                    }
                    else if (i == 1)
                    {
                        tstResItr = tstResItr3;
                    }
                }

                // Only the result objects that belong to the mode just run are attached.
                if (IsPut_C == Status.YES)
                {
                    ObjTestCaseDetails.TestResultObject.AddTest(tstResItr4);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.AddTest(tstResItr1);
                    ObjTestCaseDetails.TestResultObject.AddTest(tstResItr2);
                    ObjTestCaseDetails.TestResultObject.AddTest(tstResItr3);
                }
            }
            catch (Exception Ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(Ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Checks one condition window. It builds an ordered list of expected FSM transitions with
        /// VBUS checks and runs VerifyTestCase on that list. It then uses the matched messages for
        /// VCONN timing checks and appends those outcomes. Finally it runs the termination check
        /// and writes every entry into testObj.
        /// </summary>
        public void ValidateIteration(PDTestResult testObj, int iStartGlobalIndex, int iEndGlobalIndex)
        {

            try
            {
                List<ValidationParameters> arrayOfValidations = new List<ValidationParameters>();

                // Step 3
                ProtocolParameters protocolObj = new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.ERROR_RECOVERY, MsgTypeSec.PE_SRC_UNATTACHED);
                // Step 3 is the first entry for both modes, so it always sits at index 0.
                arrayOfValidations.Add(new ValidationParameters(protocolObj, new List<VoltageParameters>(), true, "Step - 3", 1)); //Pass the primary message contents

                ProtocolParameters ProtocolParamObj;

                TestCaseHelper.PDSecTest testObject;
                List<VoltageParameters> lstVoltageParameters;
                VoltageParameters voltageParamObj;

                // Steps 5B to 5G are listed only for non-PUT_C ports. The numeric bounds on 5D and
                // 5G are passed through exactly as written.
                if (IsPut_C == Status.NO) //Typec is invalid for PUT only test case
                {
                    // Step -5B
                    protocolObj = new ProtocolParameters(MsgType.HARD_RESET, MsgTypeSec.Invalid_FSM_State_Index, MsgTypeSec.Invalid_FSM_State_Index, -1, -1, true, MsgTypeSec.PE_SRC_HARD_RESET);
                    arrayOfValidations.Add(new ValidationParameters(protocolObj, new List<VoltageParameters>(), false, "Step - 5B", 2));  //Pass the primary message contents

                    // Step -5D
                    protocolObj = new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.PE_SRC_UNATTACHED, MsgTypeSec.ERROR_RECOVERY, 75, 85);
                    arrayOfValidations.Add(new ValidationParameters(protocolObj, new List<VoltageParameters>(), true, "Step - 5D", 3)); //Pass the primary message contents

                    // Step -5E
                    protocolObj = new ProtocolParameters(MsgType.OTHERS, MsgTypeSec.Invalid_FSM_State_Index, MsgTypeSec.Invalid_FSM_State_Index, -1, -1, true, MsgTypeSec.PE_SRC_HARD_RESET);
                    arrayOfValidations.Add(new ValidationParameters(protocolObj, new List<VoltageParameters>(), false, "Step - 5E", 4));

                    // Step - 5G
                    protocolObj = new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.ERROR_RECOVERY, MsgTypeSec.PE_SRC_UNATTACHED, 748, 752); // No need to pass any more parameters for this. Only the current state parameters are to be passed
                    arrayOfValidations.Add(new ValidationParameters(protocolObj, new List<VoltageParameters>(), true, "Step - 5G", 5));

                }

                // Step - 6 A <= t DRP
                ValidationParameters ProtocolObject_Vbus5V = null;
                // Step 6A expects Unattached to AttachWait within tDRP_Max. It also expects VBUS
                // averaging inside vSafe5V over tCCDebounce_Max plus tVBUSON_Max, divided by 1000.
                ProtocolParamObj = new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.PE_SRC_UNATTACHED, MsgTypeSec.PE_SRC_ATTACH_WAIT, -1, PDSpecLimits.tDRP_Max);
                lstVoltageParameters = new List<VoltageParameters>();
                testObject = new PDSecTest("PUT's transition to Attached.SRC",
                            "", TestResult.NOT_RUN);
                voltageParamObj = new VoltageParameters(LSADC_Channel.VBUS, testObject, 0, (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max) / 1000,
                    PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG);
                lstVoltageParameters.Add(voltageParamObj);

                // Kept in a variable because its matched message start time later opens the VCONN
                // measurement window.
                ProtocolObject_Vbus5V = new ValidationParameters(ProtocolParamObj, lstVoltageParameters, true, "Step - 6A", 6);
                arrayOfValidations.Add(ProtocolObject_Vbus5V);

                ProtocolParamObj = new ProtocolParameters(MsgType.CTRL_MSG, MsgTypeSec.PE_SRC_READY, MsgTypeSec.ERROR_RECOVERY, -1, -1, false, MsgTypeSec.Invalid_FSM_State_Index);
                arrayOfValidations.Add(new ValidationParameters(ProtocolParamObj, new List<VoltageParameters>(), true, "Step - 11", 10));

                // Records the index of the Step 11 entry just added. It stays valid because later
                // entries are only appended. Non-PUT_C gives Step 3 at 0, 5B to 5G at 1 to 4, 6A
                // at 5 and Step 11 at 6. PUT_C gives Step 11 at 2.
                int iVBUS_OFF_Position = arrayOfValidations.Count - 1;



                //Vbus OFF
                ProtocolParamObj = new ProtocolParameters(MsgType.OTHERS, MsgTypeSec.Invalid_FSM_State_Index, MsgTypeSec.Invalid_FSM_State_Index, 0, PDSpecLimits.tDetach_ms,
                    false, MsgTypeSec.Invalid_FSM_State_Index);
                testObject = new PDSecTest("Step-12A: PUT removes vbus within tVbusOFF", "", TestResult.NOT_RUN);
                // Step 12 expects VBUS to be within vSafe0V after tVBUSOFF_Max divided by 1000,
                // with the protocol window bounded from 0 to tDetach_ms.
                voltageParamObj = new VoltageParameters(LSADC_Channel.VBUS, testObject, PDSpecLimits.tVBUSOFF_Max / 1000, 0, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max, false, Functional_Volt_Validation.AVG);
                arrayOfValidations.Add(new ValidationParameters(ProtocolParamObj, voltageParamObj, false, "Step - 12", 11));
                // The Step 12 index: 7 for non-PUT_C, 3 for PUT_C. It is paired with the Step 11
                // index for the termination check.
                int iLastPos = arrayOfValidations.Count - 1;
                // Only the entries added so far are matched against the capture. Results appended
                // after this call are not matched; they are only written out by UpdateTestResult
                // at the end.
                ObjFuncHelper.VerifyTestCase(testObj, arrayOfValidations, false, iStartGlobalIndex, iEndGlobalIndex);

                bool bIsAveragesMissing = false;

                // Matches the Step 6A entry, the only one with this FSM pair. After verification,
                // its validatedMsg shows whether the attach transition was found.
                ValidationParameters validationAttach = arrayOfValidations.FindLast(x => x.m_ProtocolParam != null &&
                    x.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.PE_SRC_UNATTACHED &&
                    x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.PE_SRC_ATTACH_WAIT
                    );

                // Matches the Step 11 entry. Its matched stop time closes the VCONN window that
                // starts at Step 6A.
                ValidationParameters validationPwrReady = arrayOfValidations.FindLast(x => x.m_ProtocolParam != null &&
                    x.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.PE_SRC_READY &&
                    x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.ERROR_RECOVERY
                    );

                PDTestResult tstVconnPutC = new PDTestResult("Step-7B(i) : PUT_R supplies vconn within tVconnON", "");
                PDTestResult tstVconnPutV = new PDTestResult("Step-9: PUT_R supplies vconn within tVconnON", "");

                // Without both matched messages there is no VCONN window, so both VCONN results
                // are set to ERROR.
                if (validationAttach.validatedMsg == null || validationPwrReady.validatedMsg == null)
                {
                    tstVconnPutC.UpdateTestResult(TestResult.ERROR);
                    tstVconnPutC.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    tstVconnPutV.UpdateTestResult(TestResult.ERROR);
                    tstVconnPutV.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                else
                {
                    Status? VIF_RequestInvalidPDOIndex = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                                GetStaticPortElement(USB_PD_Module_C2_Enums.RequestInvalidPDOIndex);
                    bool isSucceed = ModuleHelper.TryGetVIFElementStatus_New(VIF_RequestInvalidPDOIndex, ObjTestCaseDetails.TestResultObject,
                        USB_PD_Module_C2_Enums.RequestInvalidPDOIndex, true);
                    int iPortIndex = 0;
                    // Runs on every pass through this branch. Its result is added as Step 8A(ii)
                    // only when RequestInvalidPDOIndex reads YES.
                    PDTestResult tstMismatchRes = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.PortA, ref iPortIndex);
                    if (isSucceed)
                    {
                        if(VIF_RequestInvalidPDOIndex == Status.YES)
                        {
                            arrayOfValidations.Add(new ValidationParameters(tstMismatchRes, "Step - 8A(ii)", 7));

                            if (IsPut_C == Status.NO)
                            {
                                bool bIsMaxCurrentRequestedGreaterthan3 = false;
                                PDMessage maxCurrentMsg = null;
                                // When the requested-current flag is set, VCONN is validated from
                                // the Step 6A start to the Step 11 stop and nested under the
                                // 8A(ii) result. The flag set here also stops the Step 9 check
                                // from repeating that validation.
                                ObjFuncHelper.CheckPDOMaxCurrent(out bIsMaxCurrentRequestedGreaterthan3, out maxCurrentMsg);

                                if (bIsMaxCurrentRequestedGreaterthan3)
                                {
                                    PDTestResult tstVConnVal = ObjFuncHelper.Validate_Vconn
                                        (ProtocolObject_Vbus5V.validatedMsg.dStartTime, validationPwrReady.validatedMsg.dStopTime);
                                    tstVconnPutC.UpdateTestResult(tstVConnVal.TestResult);
                                    tstVconnPutC.UpdateTestDesc(tstVConnVal.TestDesc);
                                    bIsAveragesMissing = true;
                                    tstMismatchRes.AddTest(tstVconnPutC);
                                }
                                else
                                {
                                    // Without a maximum-current message the Step 7B result is
                                    // ERROR. It still counts as covered, so Step 9 is skipped.
                                    if (maxCurrentMsg == null)
                                    {
                                        tstVconnPutC.UpdateTestResult(TestResult.ERROR);
                                        tstVconnPutC.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                                        bIsAveragesMissing = true;
                                        tstMismatchRes.AddTest(tstVconnPutC);
                                    }
                                    else
                                        bIsAveragesMissing = false;
                                }
                            }
                        }
                    }

                    // For PUT_V the Vconn check is done unless it was already covered by the max current check
                    if (IsPut_V == Status.YES && (!bIsAveragesMissing))
                    {
                        if (IsPut_C == Status.NO)
                        {
                            PDTestResult tstVConnVal = ObjFuncHelper.Validate_Vconn
                                (ProtocolObject_Vbus5V.validatedMsg.dStartTime, validationPwrReady.validatedMsg.dStopTime);
                            tstVconnPutV.UpdateTestResult(tstVConnVal.TestResult);
                            tstVconnPutV.UpdateTestDesc(tstVConnVal.TestDesc);
                            // Step 9 is nested under 8A(ii) when that result was added. Otherwise
                            // it is appended as its own Step 9 entry.
                            if (isSucceed && VIF_RequestInvalidPDOIndex == Status.YES)
                                tstMismatchRes.AddTest(tstVconnPutV);
                            else
                                arrayOfValidations.Add(new ValidationParameters(tstVconnPutV, "Step - 9", 7));
                        }
                    }
                }

                // When the port does not supply VCONN, VCONN is measured across the whole
                // condition window and checked against VConn_Min_V in MAX mode. The result is
                // recorded as Step 2.
                if (IsPut_V == Status.NO)
                {
                    PDTestResult tstVConnRec = new PDTestResult(
                        "PUT does not source Vconn", "");
                    if (iStartGlobalIndex != -1)
                    {
                        // An open window runs to the last captured port A message. Count minus 1
                        // always passes the bounds check below.
                        if(iEndGlobalIndex == -1)
                            iEndGlobalIndex = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1;

                        // Both indexes must lie inside the captured list. For example, a Count of
                        // 500 with a window of (120,499) passes, while (120,500) gives ERROR.
                        if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > Math.Max(iStartGlobalIndex, iEndGlobalIndex))
                        {
                            var msg1 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iStartGlobalIndex];
                            var msg2 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iEndGlobalIndex];

                            LSADC_Channel volt_chnl = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false, false);
                            PDSecTest tstVconn = new PDSecTest("Vconn validation", "", TestResult.NOT_RUN);
                            VoltageParameters vconn = new VoltageParameters(volt_chnl, tstVconn, 0, PDSpecLimits.VConn_Min_V, Functional_Volt_Validation.MAX, 0);
                            // The measurement starts at the first message's start time. Its length
                            // is the second message's start time minus the first message's stop
                            // time.
                            ObjFuncHelper.ValidateAverageValue(vconn, msg1.dStartTime, msg2.dStartTime - msg1.dStopTime, false);

                            tstVConnRec.AddSecTest(tstVconn, true);
                        }
                        else
                        {
                            tstVConnRec.UpdateTestResult(TestResult.ERROR);
                            tstVConnRec.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        tstVConnRec.UpdateTestResult(TestResult.ERROR);
                        tstVConnRec.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                    //Step2 - Check if PUT_R is sourcing Vconn
                    arrayOfValidations.Add(new ValidationParameters(tstVConnRec, "Step-2", 0));
                }
                // Uses the Step 11 and Step 12 entries recorded by index to check termination
                // between them, over 0 to tDetach_ms.
                ObjFuncHelper.ValidateTermination_In_Disabled(arrayOfValidations[iVBUS_OFF_Position], arrayOfValidations[iLastPos], false, 0, PDSpecLimits.tDetach_ms, ObjTestCaseDetails.TestId);
                // Writes every entry, including the result-only entries appended after
                // VerifyTestCase, into testObj.
                ObjFuncHelper.UpdateTestResult(testObj, arrayOfValidations, true);

            }
            catch (Exception Ex)
            {
                // An exception is logged and not rethrown, so testObj keeps only the results
                // written before the failure.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(Ex);
            }
        }

    }
}
