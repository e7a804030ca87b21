/*
 * Runs a Type-C functional test for a DRP device whose VIF reports Try.SNK support, in two phases.
 * Configure first works live with the tester over nine iterations: it waits for each iteration's
 * start assertion packet, then a data-state packet, then runs high-speed data validation and an
 * optional data-cease check, resuming the tester after each one. Validate must run after the
 * capture exists. It finds the same nine iteration start packets, uses each next start packet as
 * the end of the window, and hands each window to Validate_Iteration. Validate_Iteration checks
 * the ordered sequence of state transitions and their timing inside that window. The two data-line
 * flags from the constructor are shared with Configure, which clears them after its loop.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using static USB_PDModule.Functional_Volt_Validation;
using ValidationParams = System.Collections.Generic.List<USB_PDModule.FunctionalTestCases.ValidationParameters>;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_6_2_Try_SRC_DRP_Connect_DRP_Test : FunctionalTests
    {
        public TD_4_6_2_Try_SRC_DRP_Connect_DRP_Test(TestCaseDetails objTestCaseDetails,
            PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Both flags gate the data-line loop in Configure and are cleared after that loop, so
            // a second Configure call on the same object skips all live data validation.
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false, 100);
        }

        public override bool Configure()
        {
            bool bRetValue = true;
            try
            {
                // Only a DRP state machine proceeds. Any other setting marks the whole test
                // Not_Applicable and returns false without touching the tester.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    Status? vifTrySnkStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    // If the VIF element cannot be read, Configure returns false here without
                    // writing a result of its own. Recording is left to the helper, which receives
                    // the result object.
                    if (ModuleHelper.TryGetVIFElementStatus_New(vifTrySnkStatus,
                        ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK, true))
                    {
                        if (vifTrySnkStatus == Status.YES)
                        {
                            // This offset is passed to the data-state packet reads. The
                            // iteration-start reads pass 0 in the same position.
                            int iTestCaseOffset = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                            // base.Configure is called only after the VIF checks pass, and its
                            // return value is ignored.
                            base.Configure();
                            int iProtValidationStartIndex = 0;
                            int iDataValCeaseStGlobalIndex = 0;
                            if (bEnDataLinesValidation)
                            {
                                // Each of the nine iterations creates two result entries, and both
                                // are added at the end of the pass whatever happens. A full run
                                // therefore adds eighteen sub-results.
                                for (int i = 0; i < 9; i++)
                                {
                                    // Enum arithmetic relies on the iteration members being
                                    // consecutive. For example, i = 0 gives Start_Iteration_1 and
                                    // i = 8 gives the member eight places after it.
                                    MsgTypeSec DataCondition = MsgTypeSec.Start_Iteration_1 + i;
                                    // The search starts at the previous iteration's start packet,
                                    // because the index is carried across passes. When an
                                    // iteration's packet is missing, the index stays put and the
                                    // next iteration searches from the same place.
                                    PDMessage actualPDMsgStop = 
                                        Read_Test_State_AssertionPkt(0, iDataValCeaseStGlobalIndex, false, DataCondition, MsgType.TYPTEST_STATE, 120);
                                    PDTestResult objTestResult_DataValidation = new PDTestResult(TestValidationPriority.Description_NotRequired) { TestName = "USB 2.0/3.1 data communication validation. Iteration - " + i };
                                    PDTestResult objTestResult_CeaseValidation = new PDTestResult(TestValidationPriority.Description_NotRequired) { TestName = "USB 2.0/3.1 data communication cease. Iteration - " + i };

                                    if (actualPDMsgStop != null)
                                    {
                                        iDataValCeaseStGlobalIndex = actualPDMsgStop.ActualGlobalIndex;

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, "#Functional debug - Start of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString() + ".Iteration - " + i, DebLogIdentifier.Info);

                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet. Iteration - " + i);
                                        // The data-state packet is searched from the iteration
                                        // start packet, so a packet from an earlier iteration
                                        // cannot satisfy it.
                                        PDMessage actualPDMsgStart = 
                                            Read_Test_State_AssertionPkt(
                                                iTestCaseOffset, actualPDMsgStop.ActualGlobalIndex, false, 
                                                (MsgTypeSec)MsgSec.EnableDataValidation, 
                                                MsgType.TYPTEST_DATA_STATE, 120);

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): " + DateTime.Now.ToString() + ". Iteration - " + i, DebLogIdentifier.Info);

                                        if (actualPDMsgStart != null)
                                        {
                                            // These two status reads, each followed by a 100 wait,
                                            // only feed the debug log. Their values are not used
                                            // elsewhere.
                                            for (int j = 0; j < 2; j++)
                                            {
                                                int iTestExecStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                                ObjCommonConfi.WaitFor(100);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, "#Functional debug - Data validation assertion packet received Test execution status"
                                                    + iTestExecStatus + ": " + DateTime.Now.ToString() + ". Iteration - " + i, DebLogIdentifier.Info);
                                            }
                                            // This index is kept so the cease search below can
                                            // begin one past this packet and not match the same
                                            // data-state message again.
                                            iProtValidationStartIndex = actualPDMsgStart.ActualGlobalIndex;
                                            // The form writes its outcome into
                                            // objTestResult_DataValidation, which the cease branch
                                            // then inspects.
                                            ObjFuncHelper.Load_HighSpeedStatusForm(objTestResult_DataValidation,
                                                        ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);

                                            // The false argument resumes the tester after data
                                            // validation. The call after the cease check passes
                                            // true instead.
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);

                                            if (bEnDataLineCease_Validation)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, "#Functional debug - Start of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString() + ". Iteration - " + i, DebLogIdentifier.Info);

                                                // Wait for message from tester to start cease assertion packet 
                                                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet. Iteration - " + i);
                                                PDMessage lclTestStateMsg = Read_Test_State_AssertionPkt
                                                    (iTestCaseOffset,
                                                    iProtValidationStartIndex + 1, true,
                                                    (MsgTypeSec)MsgSec.EnableDataValidation, MsgType.TYPTEST_DATA_STATE, 120);

                                                if (lclTestStateMsg != null)
                                                {

                                                    // A failed data validation marks cease as failed
                                                    // without showing the cease form. The tester is
                                                    // still resumed below, so the sequence keeps moving.
                                                    if (objTestResult_DataValidation.TestResult == TestResult.Fail)
                                                    {
                                                        objTestResult_CeaseValidation.UpdateTestResult(TestResult.Fail);
                                                        objTestResult_CeaseValidation.UpdateTestDesc("Enumeration cease fails");
                                                    }
                                                    else
                                                    {
                                                        ObjFuncHelper.Load_HighSpeedStatusForm(objTestResult_CeaseValidation, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                                    }
                                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                                }
                                                else
                                                {
                                                    // When the cease packet is missing, only the cease
                                                    // result becomes Incomplete and the tester is not
                                                    // resumed from this branch.
                                                    objTestResult_CeaseValidation.UpdateTestResult(TestResult.Incomplete);
                                                    objTestResult_CeaseValidation.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + i);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A missing data-state packet skips both the form and
                                            // the cease check. The cease result is still added
                                            // later with its initial state.
                                            objTestResult_DataValidation.UpdateTestResult(TestResult.Incomplete);
                                            objTestResult_DataValidation.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + i);
                                        }
                                        // This ten-second pause runs after every iteration whose
                                        // start packet was found, whether or not the data-state
                                        // packet arrived.
                                        ObjCommonConfi.WaitFor(10 * 1000);

                                        // This loop body runs once: a single logged status read
                                        // after the pause.
                                        for (int j = 0; j < 1; j++)
                                        {
                                            int iTestExecStatus = ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                                            ObjCommonConfi.WaitFor(100);
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, "#Functional debug - After Data validation Test execution status"
                                                + iTestExecStatus + ": " + DateTime.Now.ToString() + ". Iteration - " + i, DebLogIdentifier.Info);
                                        }

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, "#Functional debug - Stop of check for assertion message (data lines validation - cease): " + DateTime.Now.ToString() + ". Iteration - " + i, DebLogIdentifier.Info);
                                    }
                                    else
                                    {
                                        // With no iteration start packet, nothing is sent to the
                                        // tester, both results are Incomplete, and no pause is
                                        // made.
                                        objTestResult_DataValidation.UpdateTestResult(TestResult.Incomplete);
                                        objTestResult_DataValidation.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication validation. Iteration - " + i);
                                        objTestResult_CeaseValidation.UpdateTestResult(TestResult.Incomplete);
                                        objTestResult_CeaseValidation.UpdateTestDesc("Iteration is missing to start USB 2.0/3.1 data communication cease status. Iteration - " + i);
                                    }
                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult_DataValidation);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult_CeaseValidation);
                                }
                                bEnDataLinesValidation = false;
                                bEnDataLineCease_Validation = false;
                            }
                            // The capture index is recorded even when the data-line loop was
                            // skipped because the flags were already cleared.
                            ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                        }
                        else
                        {
                            bRetValue = false;
                            // A VIF that is not loaded gives Incomplete with the helper's VIF
                            // error text. A loaded VIF without Try.SNK = YES gives Not_Applicable.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Not_Applicable);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES");
                            }
                        }
                    }
                    else
                        bRetValue = false;
                }
                else
                {
                    // Test is not applicable for the user selection and test will not be executed
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Not_Applicable);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bRetValue = false;
                }
            }
            catch (System.Exception)
            {
                bRetValue = false;
                // Rethrowing sends the exception on to the caller, so the false value is never
                // returned on this path.
                throw;
            }
            return bRetValue;
        }

        public override PDTestResult Validate()
        {
            try
            {
                // -1 marks "not yet set". The start index becomes 0 only on the first pass, and
                // afterwards it tracks the last found start packet.
                int iStartglobalIndex = -1;
                int iEndGlobalIndex = -1;

                for (int i = 0; i < 9; i++)
                {
                    MsgTypeSec DataCondition = MsgTypeSec.Start_Iteration_1 + i;

                    if (iStartglobalIndex == -1)
                        iStartglobalIndex = 0;

                    // Each search starts from the previous iteration's start packet, so iterations
                    // are matched in capture order.
                    PDMessage actualPDMsgStop = ObjFuncHelper.Get_Assertion_Message(iStartglobalIndex, MsgType.TYPTEST_STATE, DataCondition, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED);

                    if (actualPDMsgStop != null)
                    {
                        iStartglobalIndex = actualPDMsgStop.ActualGlobalIndex;
                        // Get end global index 
                        if (i != 8)          // 8 indicates last data condition
                        {
                            // The next iteration's start packet closes this window. For example,
                            // if iteration 3 starts at 1200 and iteration 4 at 1850, steps are
                            // looked for only between 1200 and 1850.
                            DataCondition = MsgTypeSec.Start_Iteration_1 + i + 1;     // Get next Test data condition assertion
                            PDMessage lclActualPDMsgStop = ObjFuncHelper.Get_Assertion_Message(iStartglobalIndex, MsgType.TYPTEST_STATE, DataCondition, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED);
                            if (lclActualPDMsgStop != null)
                                iEndGlobalIndex = lclActualPDMsgStop.ActualGlobalIndex;
                            else
                                iEndGlobalIndex = -1;       // In case next Test data condition is missing, set iEndGlobalIndex as -1 (last index)
                        }
                        else
                            iEndGlobalIndex = -1;       // 8 indicates last data condition, set iEndGlobalIndex as -1 (last index)
                        // Results from the window checks go to ObjTestResults and TestResultObject
                        // inside Validate_Iteration. Validate itself adds results only for missing
                        // iterations.
                        Validate_Iteration(i, iStartglobalIndex, iEndGlobalIndex);
                    }
                    else
                    {
                        // The report name is one-based, so i = 0 is reported as "Data condition
                        // 1".
                        PDTestResult objTestResult = new PDTestResult(TestValidationPriority.Description_NotRequired) { TestName = "Data condition " + (i + 1) };
                        objTestResult.UpdateTestResult(TestResult.Incomplete);
                        objTestResult.UpdateTestDesc("Captures for this data condition is missing");
                        ObjTestCaseDetails.TestResultObject.AddTest(objTestResult);
                    }
                }
            }
            catch (Exception Ex)
            {
                // An exception is logged and swallowed. Whatever sub-results were added before it
                // are returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(Ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Checks one iteration's window in order, with each step searched from where the previous
        /// one was found. The order is Unattached.SRC, Unattached.SNK, the VBUS-on sequence through
        /// Step 6, then TryWait.SNK and the DRP transition timed from the Step 6 message.
        /// </summary>
        private void Validate_Iteration(int iItrCount, int iStartGlobalIndex, int iLastGlobalIndex)
        {
            try
            {
                int iTempStartGloabalIndex = iStartGlobalIndex;

                #region Step-3: Verify CVS to transition to Unattached state as SRC after exceeding tDRP timer
                PDTestResult objTestResult_Unattached_SRC_1 = new PDTestResult("Step-3: CVS transition to Unattached.SRC", "");
                // Validate_Test_Step records Step 3 and returns the index at which the next search
                // begins.
                iTempStartGloabalIndex = ObjFuncHelper.Validate_Test_Step(objTestResult_Unattached_SRC_1, false, iTempStartGloabalIndex, MsgType.TYPETRANS, MsgTypeSec.UNDEFINED, MsgTypeSec.POST_UNATTACH, MsgTypeSec.UNATT_SRC, iLastGlobalIndex);
                #endregion
                #region Step-4: Verify CVS to transition to Unattached state as SINK after exceeding tDRP timer
                PDTestResult objTestResult_Unattached_SRC_2 = new PDTestResult("Step-4: CVS transition to Unattached.SNK", "");
                PDMessage actualPDMsg;
                // The Unattached.SNK transition is first looked for from Unattached.SRC. Only if
                // that fails is it looked for from the STARTING state.
                actualPDMsg = ObjFuncHelper.Get_Assertion_Message(iTempStartGloabalIndex, MsgType.TYPETRANS, MsgTypeSec.UNDEFINED, MsgTypeSec.UNATT_SRC, MsgTypeSec.UNATT_SNK, iLastGlobalIndex);
                if (actualPDMsg == null)
                    actualPDMsg = ObjFuncHelper.Get_Assertion_Message(iTempStartGloabalIndex, MsgType.TYPETRANS, MsgTypeSec.UNDEFINED, MsgTypeSec.STARTING, MsgTypeSec.UNATT_SNK, iLastGlobalIndex);
                if (actualPDMsg != null)
                {
                    // The cursor advances only on a match. If the message is missing, Step 4A is
                    // searched from the Step 3 position.
                    iTempStartGloabalIndex = actualPDMsg.ActualGlobalIndex;
                    ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(actualPDMsg, objTestResult_Unattached_SRC_2);
                    // A found transition is reported as Information, not Pass. It only anchors the
                    // steps that follow.
                    objTestResult_Unattached_SRC_2.UpdateTestResult(TestResult.Information);
                }
                else
                {
                    objTestResult_Unattached_SRC_2.UpdateTestResult(TestResult.Incomplete);
                    objTestResult_Unattached_SRC_2.UpdateTestDesc("CVS tansition to Unattached.SNK is missing");
                }
                ObjTestResults.AddTest(objTestResult_Unattached_SRC_1);
                ObjTestResults.AddTest(objTestResult_Unattached_SRC_2);
                #endregion

                #region Step-4A to Step-6 Validation and Timing Requirements
                // The list holds Step 4A, 4B and 6 in that order, and VerifyTestCase checks them
                // one after another. The Step 7 and 8 entries appended later fall after them.
                ValidationParams objValParamsLst = new ValidationParams()
                {
                    new ValidationParameters(new ProtocolParameters(MsgType.TYPETRANS, MsgTypeSec.UNATT_SNK, MsgTypeSec.UNATT_CHK_VBUS, -1, -1), new List<VoltageParameters>(), true, "Step - 4A"),
                };
                // Step 4B must follow 4A by at least tCCDebounce_Max and at most tCCDebounce_Max
                // plus tVBUSON_Max. The VBUS1 voltage check applies the vSafe5V window over 0 to
                // tVBUSON_Max/1000, the same divide-by-1000 scaling used for the Rp/Rd checks
                // below.
                double prevcapmsgminTime = PDSpecLimits.tCCDebounce_Max;
                double prevcapmsgmaxTime = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;
                PDSecTest objProtValperConfig = new PDSecTest("Step-5A: PUT sources vbus within tVbusON", "", TestResult.Not_Executed);
                VoltageParameters objPDVoltageVal = new VoltageParameters(LSADC_Channel.VBUS1, objProtValperConfig, 0, PDSpecLimits.tVBUSON_Max / 1000, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max);
                objValParamsLst.Add(new ValidationParameters(new ProtocolParameters(MsgType.TYPETRANS, MsgTypeSec.UNATT_CHK_VBUS, MsgTypeSec.UNATT_VBUS_ON, prevcapmsgminTime, prevcapmsgmaxTime), objPDVoltageVal, true, "Step - 4B"));
                objValParamsLst.Add(new ValidationParameters(new ProtocolParameters(MsgType.TYPETRANS, MsgTypeSec.UNATT_VBUS_ON, MsgTypeSec.POST_UNATTACH, -1, -1), new List<VoltageParameters>(), true, "Step - 6"));
                // This index points at the Step 6 entry. It stays valid after the later appends
                // because they go to the end of the list.
                int iLstIndex = objValParamsLst.Count - 1;

                // For the last iteration, the -1 from Validate is replaced by 0 here.
                // VerifyTestCase and every search below therefore receive 0 rather than -1.
                iLastGlobalIndex = iLastGlobalIndex == -1 ? 0 : iLastGlobalIndex;
                ObjFuncHelper.VerifyTestCase(ObjTestResults, objValParamsLst, false, iTempStartGloabalIndex, iLastGlobalIndex);
                #endregion

                #region CVS sends tDRP within tDDebounce Min
                PDTestResult objTestResultSec3 = new PDTestResult("CVS verifies that PUT transitions to TryWait.SNK before tVBUSOFF", "");
                PDTestResult objTestResultSec4 = new PDTestResult("CVS verifies that PUT transitions to Unattached.SRC", "");
                // TryWait and DRP checks run only if VerifyTestCase matched Step 6, because they
                // are timed from that message.
                if (objValParamsLst[iLstIndex].validatedMsg != null)
                {
                    actualPDMsg = ObjFuncHelper.Get_Assertion_Message(objValParamsLst[iLstIndex].validatedMsg.ActualGlobalIndex,
                        MsgType.TYPETRANS_TRYWAIT, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED, iLastGlobalIndex);
                    if (actualPDMsg != null)
                    {
                        // TryWait.SNK must appear between 0 and tVBUSOFF_Max after the Step 6
                        // message. The Rp/Rd-disabled check covers the same span from that
                        // message.
                        ObjFuncHelper.ValidateTimeDiff(objTestResultSec3, objValParamsLst[iLstIndex].validatedMsg, actualPDMsg, 0, PDSpecLimits.tVBUSOFF_Max);
                        ObjFuncHelper.ValidateRp_Rd_DisabledState(objValParamsLst[iLstIndex].validatedMsg, PDSpecLimits.tVBUSOFF_Max / 1000, false, objTestResultSec3, -1);

                        int iActStGlbIndex = actualPDMsg.ActualGlobalIndex;
                        PDMessage drpTransMsg = ObjFuncHelper.Get_Assertion_Message(iActStGlbIndex,
                            MsgType.TYPETRANS_DRP, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED, iLastGlobalIndex);

                        if (drpTransMsg != null)
                        {
                            // The allowed gap is the debounce plus the source share of the DRP
                            // period. With hypothetical values of a 10 debounce and 0.3 of a 50
                            // period, the lower bound is 10 + 15 = 25.
                            ObjFuncHelper.ValidateTimeDiff(objTestResultSec4, actualPDMsg, drpTransMsg, PDSpecLimits.tPDDebounce_Min + PDSpecLimits.dcSRC_DRP_Min * PDSpecLimits.tDRP_Min, PDSpecLimits.tPDDebounce_Max + PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max);
                        }
                        else
                        {
                            objTestResultSec4.UpdateTestResult(TestResult.Incomplete);
                            objTestResultSec4.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                        // This Rp/Rd check runs even when the DRP message is missing. It is timed
                        // from the Step 6 message, not from TryWait, and starts at the minimum
                        // debounce offset.
                        ObjFuncHelper.ValidateRp_Rd_DisabledState(objValParamsLst[iLstIndex].validatedMsg,
                            PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max / 1000, true, objTestResultSec4, PDSpecLimits.tPDDebounce_Min / 1000);
                    }
                    else
                    {
                        // When TryWait is missing, only Step 7 is marked Incomplete. Step 8 keeps
                        // whatever state it was created with.
                        objTestResultSec3.UpdateTestResult(TestResult.Incomplete);
                        objTestResultSec3.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                }
                else
                {
                    objTestResultSec3.UpdateTestResult(TestResult.Incomplete);
                    objTestResultSec3.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }

                // Appending Steps 7 and 8 lets one UpdateTestResult call report them together with
                // Steps 4A, 4B and 6 into the test's result object.
                objValParamsLst.Add(new ValidationParameters(objTestResultSec3, "Step-7"));
                objValParamsLst.Add(new ValidationParameters(objTestResultSec4, "Step - 8"));
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, objValParamsLst);
                #endregion

            }
            catch (Exception Ex)
            {
                // An exception here is logged and swallowed, so Validate continues with the next
                // iteration.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(Ex);
            }
        }
    }
}
