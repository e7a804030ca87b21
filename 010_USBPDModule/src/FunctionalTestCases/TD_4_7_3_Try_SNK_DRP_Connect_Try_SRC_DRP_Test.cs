/*
 * Checks a dual-role port under test that implements Try.SNK. Configure runs the shared setup only
 * when the DUT state machine is DRP and the VIF marks TYPE_C_IMPLEMENTS_TRY_SNK as supported;
 * otherwise it records Bypass or Incomplete and returns false. Validate then walks the Port A
 * captured message list with one index cursor, which the Validate_Test_Step calls and matched
 * assertion messages move forward, so the steps must run in this order. Each check fills a
 * PDTestResult that is collected with a step label and number, and VerifyTestCase combines them
 * into the result object returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using BeltaRex;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_7_3_Try_SNK_DRP_Connect_Try_SRC_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// Sets the base-class flags before any configuration: data-line and data-line-cease
        /// validation on, bIsKGDHost on and data enumeration not automated; the sub-sampling ratio
        /// comes from ModuleHelper.SetSamplingRatio.
        /// </summary>
        public TD_4_7_3_Try_SNK_DRP_Connect_Try_SRC_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {      
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        public override bool Configure()
        {

            bool result = true;
            try
            {
                // Only a DRP state machine can run this test; any other type falls to the Bypass
                // branch at the end.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    Status? objTrySNKStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    // A false result here leaves result false and sets no status in this method.
                    bool bIsVIFElementValid = ModuleHelper.TryGetVIFElementStatus_New(objTrySNKStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK, true);
                    if (bIsVIFElementValid)
                    {
                        if (objTrySNKStatus == Status.Supported)
                        {
                            // base.Configure runs only on this path, and its return value is not
                            // used, so result stays true.
                            base.Configure();
                        }
                        else
                        {
                            result = false;
                            // Without a loaded VIF the test is reported Incomplete with the
                            // helper's VIF error text; a loaded VIF that does not declare Try.SNK
                            // support gives Bypass instead.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Bypass);
                                if (objTrySNKStatus != Status.Supported)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES");
                            }
                        }
                    }
                    else
                        result = false;

                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Bypass);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
                // The exception is rethrown, so the false assignment never reaches a caller.
                throw;
            }
            return result;
        }

        public override PDTestResult Validate()
        {
            try
            {
                List<ValidationParameters> objValParams1 = new List<ValidationParameters>();
                // Cursor into Port A's TotalmsgList; each Validate_Test_Step call starts at it and
                // returns the new position, which the later steps and message reads depend on.
                int iActualGlobalIndex = 0;

                //disabled to  Unattached.SNK
                PDTestResult TestResult_4 = new PDTestResult("FSM transition from disabled to unattahced.SNK", "");
                iActualGlobalIndex = ObjFuncHelper.Validate_Test_Step(TestResult_4, false, iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.DBG_SNK, MsgTypeSec.DRP_SNK);
                objValParams1.Add(new ValidationParameters(TestResult_4, "Step-1", 1));

                PDMessage objPrevMessage = null;
                // The message at the cursor after step 1 marks the start of the window measured in
                // Step-3A; the Count guard leaves it null when the capture ended there.
                if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iActualGlobalIndex)
                    objPrevMessage = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iActualGlobalIndex];

                PDTestResult TestResult_5 = new PDTestResult("FSM transition from unattahced.SNK to AttachWait.SNK", "");
                iActualGlobalIndex = ObjFuncHelper.Validate_Test_Step(TestResult_5, true, iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.DRP_SNK, MsgTypeSec.ATTACH_WAIT_SNK);
                objValParams1.Add(new ValidationParameters(TestResult_5, "Step-4", 2));

                PDMessage objDRPExit = null;
                // objDRPExit and objPUTDangle below read the same index after the AttachWait.SNK
                // step, so both hold the same message: the start point for the Rp-removal timing
                // and the end of the Step-3A window.
                if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iActualGlobalIndex)
                    objDRPExit = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iActualGlobalIndex];

                

                PDTestResult TestResult_A = new PDTestResult("PUT presents Rp within tDRP – dcSRC.DRP x tDRP", "");
                PDMessage objPUTDangle = null;
                if (iActualGlobalIndex < ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    objPUTDangle = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iActualGlobalIndex];

                //set Max of tDRP is as 100 ms + 5ms delay to accommodate unavoidable capture delays
                if (objPrevMessage != null && objPUTDangle != null)
                {
                    // Upper bound is tDRP_Max minus the dcSRC_DRP_Min share of it, plus a 5 ms
                    // margin, with 0 as lower bound; e.g. if tDRP_Max were 100 and dcSRC_DRP_Min
                    // 0.3, the bound would be 100 − 30 + 5 = 75.
                    double diff = PDSpecLimits.tDRP_Max - (PDSpecLimits.dcSRC_DRP_Min * PDSpecLimits.tDRP_Max) + 5;
                    ObjFuncHelper.ValidateTimeDiff(TestResult_A, objPrevMessage, objPUTDangle, 0, diff);

                }
                else
                {
                    // A missing endpoint means the capture did not reach this point, so the step
                    // is Incomplete rather than failed.
                    TestResult_A.UpdateTestResult(TestResult.Incomplete);
                    TestResult_A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                objValParams1.Add(new ValidationParameters(TestResult_A, "Step-3A", 3));

                //AttachWait.SNK to unattached.SRC
                PDTestResult TestResult_6 = new PDTestResult("FSM transition from AttachWait.SNK to Unattached.SRC", "");
                // All three lookups start at the same cursor and look for a different exit from
                // AttachWait.SNK; the if chain below checks them in fixed priority, so a move to
                // DRP_SRC wins even if one of the others was also found.
                PDMessage objAssertionRemoveRp = ObjFuncHelper.Get_Assertion_Message(iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.ATTACH_WAIT_SNK, MsgTypeSec.DRP_SRC);
                PDMessage objAssertionRemoveRd = ObjFuncHelper.Get_Assertion_Message(iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.ATTACH_WAIT_SNK, MsgTypeSec.ATTACHED_SNK);
                PDMessage objAssertionAttachedSNK = ObjFuncHelper.Get_Assertion_Message(iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.ATTACH_WAIT_SNK, MsgTypeSec.DRP_SNK);

                if (objAssertionRemoveRp != null)
                {
                    TestResult_6.UpdateTestResult(TestResult.Pass);
                    double TimeDiffObserved = 0;
                    PDTestResult TestResult_7A = new PDTestResult("PUT keeps Rp attached in for tCCDebounce", "");
                    PDTestResult TestResult_8 = new PDTestResult("PUT transitions to Try.SNK within tCCDebounce max + tDRPTransition", "");

                    // When objDRPExit is null the cursor is not moved, so the Unattached.SRC step
                    // searches from where the AttachWait.SNK step left it.
                    if (objDRPExit != null)
                    {
                        // Time from the AttachWait.SNK entry message to the Rp-removal assertion;
                        // both results share the max tCCDebounce_Max + tDRPTransition_Max, with
                        // Step-6 allowing 0 as the lower bound and Step-5 requiring at least
                        // tCCDebounce_Min.
                        TimeDiffObserved = objAssertionRemoveRp.dStartTime - objDRPExit.dStartTime;
                       
                        double diff1 = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tDRPTransition_Max);
                        ObjFuncHelper.ValidateTimeDiff(TestResult_8, 0, diff1, TimeDiffObserved);
                        ObjFuncHelper.ValidateTimeDiff(TestResult_7A, PDSpecLimits.tCCDebounce_Min, diff1, TimeDiffObserved);

                        // The cursor moves to the assertion so later steps search after it;
                        // ProtCaptureIndex stores that index with the helper's iProtCaptureIndex
                        // offset added.
                        iActualGlobalIndex = objAssertionRemoveRp.ActualGlobalIndex;
                        TestResult_8.ProtCaptureIndex = iActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;
                        TestResult_7A.ProtCaptureIndex = iActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;
                    }
                    else
                    {
                        //if objDRPExit is null, then the entire RP removal time cant be validated
                        TestResult_8.UpdateTestResult(TestResult.Incomplete);
                        TestResult_8.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        TestResult_7A.UpdateTestResult(TestResult.Incomplete);
                        TestResult_7A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }

                    // Steps 5 and 6 are reported only when the Rp-removal assertion was found; on
                    // the other branches they are absent from the list.
                    objValParams1.Add(new ValidationParameters(TestResult_7A, "Step-5", 5));
                    objValParams1.Add(new ValidationParameters(TestResult_8, "Step-6", 6));
                }
                else if (objAssertionRemoveRd != null)
                {
                    // An AttachWait.SNK to ATTACHED_SNK assertion is reported as an Error, and the
                    // cursor still moves to that message so the later steps continue after it.
                    iActualGlobalIndex = objAssertionRemoveRd.ActualGlobalIndex;
                    TestResult_6.ProtCaptureIndex = iActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;
                    TestResult_6.UpdateTestResult(TestResult.Error);
                    TestResult_6.UpdateTestDesc("PUT failed to remove Rp and assert Rd");
                }
                else if (objAssertionAttachedSNK != null)
                {
                    iActualGlobalIndex = objAssertionAttachedSNK.ActualGlobalIndex;
                    TestResult_6.ProtCaptureIndex = iActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;
                    TestResult_6.UpdateTestResult(TestResult.Error);
                    TestResult_6.UpdateTestDesc("No assertion from PUT");
                }
                else
                {
                    // No exit from AttachWait.SNK was captured, so the step is Incomplete and the
                    // cursor is not moved.
                    TestResult_6.UpdateTestResult(TestResult.Incomplete);
                    TestResult_6.UpdateTestDesc("Incomplete capture. Rerun the test case");
                }
                objValParams1.Add(new ValidationParameters(TestResult_6, "Step-6", 4));

                //PUT TCPM Transition

                //Unattached.SRC to AttachWait.SRC

                PDTestResult TestResult_B = new PDTestResult("FSM transition from unattached.SRC to attachWait.SRC", "");
                // Searches from the cursor for the DRP_SRC to ATTACH_WAIT_SRC transition and
                // returns the advanced position.
                iActualGlobalIndex = ObjFuncHelper.Validate_Test_Step(TestResult_B, true, iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.DRP_SRC, MsgTypeSec.ATTACH_WAIT_SRC);
                objValParams1.Add(new ValidationParameters(TestResult_B, "Step-7", 7));

                //Attachwait to attacehd

                PDTestResult TestResult_C = new PDTestResult("FSM transition from attachWait.SRC to attached.SRC", "");
                iActualGlobalIndex = ObjFuncHelper.Validate_Test_Step(TestResult_C, false, iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.ATTACH_WAIT_SRC, MsgTypeSec.ATTACHED_SRC);
                objValParams1.Add(new ValidationParameters(TestResult_C, "Step-8", 8));
                //attached to disabled
                int iRP_SRC_DFP_Count = 0;
                // Checks the tester against the TYPEC_DRP_SRC_ATTACHED controller configuration;
                // this neither reads nor moves the cursor, and the count passed by ref is not read
                // afterwards.
                PDTestResult TestResult_I = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.TYPEC_DRP_SRC_ATTACHED, ref iRP_SRC_DFP_Count);

                objValParams1.Add(new ValidationParameters(TestResult_I, "Step-9B", 9));

                PDTestResult TestResult_D = new PDTestResult("FSM transition from attached.SRC to disabled", "");
                iActualGlobalIndex = ObjFuncHelper.Validate_Test_Step(TestResult_D, false, iActualGlobalIndex, MsgType.CTRL, MsgTypeSec.SNK, MsgTypeSec.ATTACHED_SRC, MsgTypeSec.DBG_SNK);
                objValParams1.Add(new ValidationParameters(TestResult_D, "Step-10", 10));

                PDMessage objDisabledEntry = null;
                // The disabled-entry message is taken from the returned cursor only on a Pass; on
                // any other outcome it stays null and the timing check below is skipped.
                if (TestResult_D.TestResult == TestResult.Pass)
                    objDisabledEntry = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iActualGlobalIndex];

                PDTestResult TestResult_E = new PDTestResult("PUT's transition to Unattached.SNK", "");
                // Searches after the disabled entry for a VBUS-type message; on a Pass that
                // message becomes objVBUSDisableExit.
                iActualGlobalIndex = ObjFuncHelper.Validate_Test_Step(TestResult_E, true, iActualGlobalIndex, MsgType.VBUS, MsgTypeSec.SNK, MsgTypeSec.SNK, MsgTypeSec.SNK);
                objValParams1.Add(new ValidationParameters(TestResult_E, "Step-11", 11));

                PDMessage objVBUSDisableExit = null;
                if (TestResult_E.TestResult == TestResult.Pass)
                    objVBUSDisableExit = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iActualGlobalIndex];


                // The timing check runs only when both messages exist and writes into
                // TestResult_E, the same object already added as Step-11; the gap from disabled
                // entry to the VBUS message must lie between 0 and tVBUSOFF_Max.
                if (objDisabledEntry != null && objVBUSDisableExit != null)
                    ObjFuncHelper.ValidateTimeDiff(TestResult_E, objDisabledEntry, objVBUSDisableExit, 0, PDSpecLimits.tVBUSOFF_Max);

                // Called even when objDisabledEntry is null; the limit passed is tVBUSOFF_Max
                // divided by 1000, and its outcome goes to TestResult_E.
                ObjFuncHelper.ValidateRp_Rd_DisabledState(objDisabledEntry, PDSpecLimits.tVBUSOFF_Max / 1000, false, TestResult_E);

                // Combines every collected step into the test case result object.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, objValParams1);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so the caller always gets the result object
                // in whatever state it had reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
