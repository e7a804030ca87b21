/*
 * Runs a Try.SNK dual-role power-swap test against a device, once per cable condition (three cable
 * cases) or, when IsPut_C is enabled, once for a receptacle case. The constructor picks the
 * conditions and the power-role swap message that marks each one. Configure checks that the device
 * is DRP and that the VIF element for Try.SNK is enabled, then IterateForCableCondition steps the
 * tester through each condition and can run USB data-line checks. Validate later finds each
 * condition's swap message in the captured traffic, limits the search to the window before the
 * next condition's swap, and passes that window to ValidateIteration. ValidateIteration builds an
 * ordered list of protocol and voltage expectations, verifies it, and adds Vconn and timing
 * checks. The fields msgTypes, totalConditions and the tstResItr results are shared by all these
 * passes and must stay aligned by index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using Flir.Atlas.Live;
using Flir.Atlas.Image;
using TestCaseHelper;
using System.Drawing.Imaging;
using DevComponents.DotNetBar;
using System.Management;
using USB_PDModule;
using USB_PDModule.FunctionalTestCases;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// A test case with two phases: Configure drives the tester through the conditions, and
    /// Validate grades the captured messages for each condition.
    /// </summary>
    class TD_4_7_5_Try_SNK_DRP_Connect_Sink_Test : FunctionalTests
    {
        int InternalTestId;
        /// <summary>
        /// These hold one result per condition: the first three for the cable cases and the fourth
        /// for the receptacle case. A result is written during Configure and graded again during
        /// Validate.
        /// </summary>
        PDTestResult tstResItr1 = null;
        PDTestResult tstResItr2 = null;
        PDTestResult tstResItr3 = null;
        PDTestResult tstResItr4 = null;
        /// <summary>
        /// The number of loop passes in both Configure and Validate. It must never exceed
        /// msgTypes.Count, because both loops index msgTypes[itr].
        /// </summary>
        int totalConditions = 3;
        /// <summary>
        /// The swap message that marks each condition, in the order the conditions run. Validate
        /// also reads the entry at itr + 1 to find where the current condition's window ends.
        /// </summary>
        List<MsgTypeSec> msgTypes = new List<MsgTypeSec>();

        public TD_4_7_5_Try_SNK_DRP_Connect_Sink_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Sets the sampling ratio for the capture. The arguments are passed to the helper as
            // given.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false,100);
            // The cease check copies the data-line setting, so both start out enabled or disabled
            // together.
            bEnDataLinesValidation = ObjFuncHelper.EnableDisableDataValidation(true);
            bEnDataLineCease_Validation = bEnDataLinesValidation;
            bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;
            tstResItr1 = new PDTestResult("USB PD 2.0 5A Active cable", "");
            tstResItr2 = new PDTestResult("USB PD 3.0 5A Active cable", "");
            tstResItr3 = new PDTestResult("USB4 re-driver cable", "");
            // When data validation is enabled, the test also reports the data-communication start
            // input.
            if (ObjFuncHelper.EnableDisableDataValidation(true))
                bTestCaseSpecificIp = (int)Global_TestCaseSpecificIp.Data_Comm_Start;

            // In the receptacle case only one condition runs, marked by PR_Swap_Rcpt. The three
            // cable results are created but never added in Validate.
            if (IsPut_C == Status.Enable)
            {
                totalConditions = 1;
                msgTypes.Add(MsgTypeSec.PR_Swap_Rcpt);
                tstResItr4 = new PDTestResult("SNK receptacle connector", "");
            }
            else
            {
                // Cable conditions run in this order. Validate assigns condition 0 to tstResItr1,
                // condition 1 to tstResItr2 and condition 2 to tstResItr3.
                msgTypes.Add(MsgTypeSec.PR_Swap_C_Act_A);
                msgTypes.Add(MsgTypeSec.PR_Swap_C_5Ab);
                msgTypes.Add(MsgTypeSec.PR_Swap_C_5A);
            }
        }

        /// <summary>
        /// Configure this instance.
        /// </summary>
        /// <returns>The configure.</returns>
        public override bool Configure()
        {
            bool bRetVal = bRetVal = true;
            try
            {
                // The test applies only to a DRP state machine. Any other type is marked NA and
                // Configure returns false.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    Status? status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Implements_Try_SNK);
                    // If the Try_SNK element can't be read, Configure returns false and sets no
                    // result here. The VIF helper receives the result object and may record the
                    // reason itself.
                    if (ModuleHelper.TryGetVIFElementStatus_New(status, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Type_C_Implements_Try_SNK))
                    {
                        if (status == Status.Enable)
                        {
                            // The base configuration must run before the iteration loop, because
                            // the loop reads tester packets using iTestId.
                            base.Configure();
                            IterateForCableCondition();
                        }
                        else
                        {
                            bRetVal = false;

                            // A VIF that isn't loaded is reported as NotExecuted with the VIF
                            // error text. A VIF that is loaded but has Try_SNK disabled is
                            // reported as NA.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotExecuted);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                                if (status != Status.Enable)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SNK is not set to YES");
                            }
                        }
                    }
                    else
                        bRetVal = false;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bRetVal = false;
                }
            }
            catch (Exception)
            {
                // The flag is cleared, but the exception is rethrown, so the flag resets after the
                // try block do not run on this path.
                bRetVal = false;
                throw;
            }

            // These flags are always turned off once Configure finishes normally, so nothing read
            // after Configure sees the data-line checks as enabled.
            bEnDataLinesValidation = false;
            bEnDataLineCease_Validation = false;
            return bRetVal;
        }

        /// <summary>
        /// Validate this instance.
        /// </summary>
        /// <returns>The validate.</returns>
        public override PDTestResult Validate()
        {
            try
            {
                int iStartGlobalIndex = -1, iEndGlobalIndex = -1;
                // The result object follows the loop index: it starts at the first cable result,
                // or at the receptacle result when IsPut_C is enabled.
                PDTestResult tstResItr = tstResItr1;
                if (IsPut_C == Status.Enable)
                {
                    tstResItr = tstResItr4;
                }

                // Each pass searches forward from where the previous condition's swap was found,
                // so conditions must appear in the capture in the same order as msgTypes.
                for (int itr = 0; itr < totalConditions; itr++)
                {
                    MsgTypeSec swapMsg = msgTypes[itr];
                    // Makes sure the first search starts at message 0. Later passes keep the index
                    // of the previous match.
                    if (iStartGlobalIndex == -1) iStartGlobalIndex = 0;

                    // Looks for the PwrRole message with this condition's swap subtype, starting
                    // at iStartGlobalIndex. A null result means the condition is missing from the
                    // capture.
                    PDMessage lastSwap = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.PwrRole, swapMsg, MsgTypeSec.ND, MsgTypeSec.ND);
                    if (lastSwap != null)
                    {
                        iStartGlobalIndex = lastSwap.ActualGlobalIndex;
                        // The window for every condition except the last ends at the next
                        // condition's swap. For example, condition 0 ends where PR_Swap_C_5Ab is
                        // found. The last condition, or a next swap that isn't found, gets -1,
                        // which means the window runs to the end.
                        if (itr < (totalConditions - 1))
                        {
                            MsgTypeSec nextSwapMsg = msgTypes[itr + 1];
                            PDMessage tmpSwap = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.PwrRole, nextSwapMsg, MsgTypeSec.ND, MsgTypeSec.ND);
                            if (tmpSwap != null)
                                iEndGlobalIndex = tmpSwap.ActualGlobalIndex;
                            else
                                iEndGlobalIndex = -1;
                        }
                        else
                            iEndGlobalIndex = -1;

                        // Grades the messages between the two indices and writes the results into
                        // this condition's result object.
                        ValidateIteration(tstResItr, iStartGlobalIndex, iEndGlobalIndex);
                    }
                    else
                    {
                        // The result is renamed to "condition N", counting from 1, so the report
                        // shows which condition had no capture.
                        tstResItr.TestName = "condition " + (itr + 1);
                        tstResItr.UpdateTestResult(TestResult.NotExecuted); tstResItr.UpdateTestDesc("Captures for this condition is missing");
                    }

                    // The receptacle case has a single condition, so it stops after the first
                    // pass.
                    if (IsPut_C == Status.Enable)
                    {
                        break;
                    }

                    // Moves to the result object for the next condition: after pass 0 it uses
                    // tstResItr2, and after pass 1 it uses tstResItr3.
                    if (itr == 0) tstResItr = tstResItr2;
                    else if (itr == 1) tstResItr = tstResItr3;
                }

                // Only the results that match the chosen mode are added to the overall result. The
                // receptacle result is added alone, and the three cable results are added
                // together.
                if (IsPut_C == Status.Enable)
                {
                    ObjTestCaseDetails.TestResultObject.AddTest(tstResItr4);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.AddTest(tstResItr1); ObjTestCaseDetails.TestResultObject.AddTest(tstResItr2); ObjTestCaseDetails.TestResultObject.AddTest(tstResItr3);
                }
            }
            catch (Exception e)
            {
                // An exception is logged, not rethrown. Results added before the exception stay in
                // the returned object.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        private void IterateForCableCondition()
        {
            // iStartGlobalIndex carries the index of the previous swap, so each later read starts
            // from there. iMsgEndtime holds the index of the data-reset packet for the cease read.
            int iMsgEndtime = 0, iStartGlobalIndex = 0;
            PDTestResult tstResItr = tstResItr1;
            if (IsPut_C == Status.Enable)
            {
                tstResItr = tstResItr4;
            }

            for (int itr = 0; itr < totalConditions; itr++)
            {
                MsgTypeSec swapMsg = msgTypes[itr];
                // Reads the tester's assertion packet for this condition's swap message in
                // automation mode. A null packet marks the condition as missing.
                PDMessage lastSwap = Read_Test_State_AssertionPkt(iTestId, iStartGlobalIndex, false, swapMsg, MsgType.PwrRole, (int)TargetCommands.Test_Case_AutomationMode);
                // New sub-results are made for each condition, and the iteration number is added
                // to their names to tell them apart.
                PDTestResult hsDataTest = new PDTestResult(TestValidationPriority.Normal);
                hsDataTest.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + itr;

                PDTestResult hsDataCease = new PDTestResult(TestValidationPriority.Normal);
                hsDataCease.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + itr;

                if (lastSwap != null)
                {
                    iStartGlobalIndex = lastSwap.ActualGlobalIndex;
                    // Data-line checks run only while the flag from the constructor is still set.
                    // Configure clears it only after this loop returns.
                    if (bEnDataLinesValidation)
                    {
                        // The Transmit_DATA_RESET packet that follows the swap signals the start
                        // of data communication validation.
                        PDMessage hsDataMsg = Read_Test_State_AssertionPkt(iTestId, lastSwap.ActualGlobalIndex, false, MsgTypeSec.Transmit_DATA_RESET, MsgType.PwrRole, (int)TargetCommands.Test_Case_AutomationMode);
                        if (hsDataMsg != null)
                        {
                            // The next read, for the cease packet, starts one message after this
                            // index.
                            iMsgEndtime = hsDataMsg.ActualGlobalIndex;
                            // Shows the high-speed status form, which fills hsDataTest. The tester
                            // resumes only after this call returns.
                            ObjFuncHelper.Load_HighSpeedStatusForm(hsDataTest, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);
                            // Lets the tester continue the functional test after the data
                            // validation step.
                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();

                            if (bEnDataLineCease_Validation)
                            {
                                // This read starts after the start packet and passes true, unlike
                                // the other reads, so it finds a later data-reset packet.
                                PDMessage hsCeaseDataMsg = Read_Test_State_AssertionPkt(iTestId, iMsgEndtime + 1, true, MsgTypeSec.Transmit_DATA_RESET, MsgType.PwrRole, (int)TargetCommands.Test_Case_AutomationMode);
                                if (hsCeaseDataMsg != null)
                                {
                                    // If data communication already failed, the cease check is
                                    // marked failed directly and the form is not shown a second
                                    // time.
                                    if (hsDataTest.TestResult == TestResult.Fail)
                                    {
                                        hsDataCease.UpdateTestResult(TestResult.Fail);
                                        hsDataCease.UpdateTestDesc("Enumeration cease fails");
                                    }
                                    else
                                    {
                                        ObjFuncHelper.Load_HighSpeedStatusForm(hsDataCease, ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum), bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                    }

                                    // The tester is resumed after the cease step, whether that
                                    // step was graded through the form or failed directly.
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                }
                                else
                                {
                                    // A missing cease packet means the cease could not be checked:
                                    // the result is NotExecuted, not Fail.
                                    hsDataCease.UpdateTestResult(TestResult.NotExecuted);
                                    hsDataCease.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + itr);
                                }

                                // The cease result is attached only when cease validation is
                                // enabled. The data result is attached separately below.
                                tstResItr.AddTest(hsDataCease);
                            }
                        }
                        else
                        {
                            hsDataTest.UpdateTestResult(TestResult.NotExecuted);
                            hsDataTest.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + itr);
                        }

                        // The data result is attached whether it passed, failed or could not run.
                        tstResItr.AddTest(hsDataTest);
                    }
                }
                else
                {
                    // A missing swap marks the whole result for that condition as NotExecuted. It
                    // can be overwritten when Validate grades the condition again.
                    tstResItr.UpdateTestResult(TestResult.NotExecuted); tstResItr.UpdateTestDesc(string.Format("Iteration {0} is missing", itr));
                }

                // The receptacle case has a single condition, so it stops after one pass.
                if (IsPut_C == Status.Enable)
                {
                    break;
                }

                // Same result rotation as in Validate, so each condition's data results land in
                // the object that Validate grades later.
                if (itr == 0) tstResItr = tstResItr2;
                else if (itr == 1) tstResItr = tstResItr3;
            }
        }

        /// <summary>
        /// Grades one condition in the range from iStartGlobalIndex to iEndGlobalIndex, where -1
        /// means to the end. The steps are listed in protocol order and passed to VerifyTestCase.
        /// Results that depend on matched messages are then changed: step 7B, the Vconn checks and
        /// the Rd timing. Finally everything is written into testObj.
        /// </summary>
        public void ValidateIteration(PDTestResult testObj, int iStartGlobalIndex, int iEndGlobalIndex)
        {
            // The order of entries in this list is the order in which messages must be matched.
            // Later code uses saved indices into it, so adding an entry before those indices
            // shifts them.
            List<ValidationParameters> objMsgSeqParamsList = new List<ValidationParameters>();

            try
            {
                // Step 3: a PS_RDY followed by a PR_Swap, with no time limit (-1, -1).
                ProtocolParameters objStep3 = new ProtocolParameters(
                    MsgType.CommonControl, //Sending Message Type
                    MsgTypeSec.PSRDY, //Sending Message Sub Type
                    MsgTypeSec.PR_Swap, //Receiving Message Type
                    -1, -1,
                    false);

                // The last argument of each ValidationParameters is passed through as given.
                objMsgSeqParamsList.Add(new ValidationParameters(objStep3, new List<VoltageParameters>(), true, "Step-3", 1));

                // The PR_Swap to Accept window is the product of dcSRC_DRP_Max and tDRP_Max, and
                // it starts at 0.
                double dTotalTime = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;
                ProtocolParameters objStep5_6 = new ProtocolParameters(
                    MsgType.CommonControl,  //Sending Message Type
                    MsgTypeSec.PR_Swap, //Sending Message Sub Type
                    MsgTypeSec.Accept,   //Receiving Message Type
                    0, dTotalTime,
                    false);

                TestCaseHelper.PDSecTest objTest = new TestCaseHelper.PDSecTest("Step - 7A: PUT should assert Rp for tCCDebounce", "");
                // The limit is divided by 1000 because the voltage windows here are in seconds.
                // For example, a limit of 100 gives a window of 0.1 s.
                double dRpEndTime = PDSpecLimits.tCCDebounce_Min / 1000;
                // Steps 5 and 6 check that the active CC line stays between vRd_Default_Min and
                // vRd_3A5V_Max on average, from 0 up to the tCCDebounce_Min window after the
                // match.
                LSADC_Channel channel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);
                VoltageParameters objVoltParamsVconn = new VoltageParameters(channel
                    , objTest                                                   // Test result test
                    , 0                                                         // Minimum time in sec after start time
                    , dRpEndTime                                                // Maximum time in sec after start time
                    , PDSpecLimits.vRd_Default_Min
                    , PDSpecLimits.vRd_3A5V_Max
                    , true                                                      // Status whether to perform Validation on matched or unmatched message
                    , Functional_Volt_Validation.AVG                            //Validation Type
                    , false                                                     // Matched sop type
                );
                objMsgSeqParamsList.Add(new ValidationParameters(objStep5_6, objVoltParamsVconn,true, "Step-5,6", 2));

                ProtocolParameters objStep7 = new ProtocolParameters(
                    MsgType.CommonControl, //Sending Message Type
                    MsgTypeSec.Accept, //Sending Message Sub Type
                    MsgTypeSec.PR_Swap, //Receiving Message Type
                    -1, -1, 
                    false);

                // Step 7B: an Accept followed by a PR_Swap. The later Rd check and timing check
                // use this entry's position.
                objMsgSeqParamsList.Add(new ValidationParameters(objStep7, new List<VoltageParameters>(), true, "Step-7B", 3));
                // Saves this entry's position before more entries are added. The step 7B result
                // and the timing check below use it.
                int iPd30Step9VbusCheckIdx = objMsgSeqParamsList.Count - 1;

                ProtocolParameters objStep7C = new ProtocolParameters(
                    MsgType.CommonControl, //Sending Message Type
                    MsgTypeSec.PR_Swap, //Sending Message Sub Type
                    MsgTypeSec.Accept, //Receiving Message Type
                    -1, -1,
                    false);

                objTest = new TestCaseHelper.PDSecTest("Step - 8A: PUT source vbus within tVbusON", "");
                // VBUS is checked starting at tCCDebounce_Max plus tVBUSON_Max, both converted to
                // seconds. For example, 0.2 s plus 0.275 s gives a start of 0.475 s. The end
                // argument is 0.
                double dVbusStartTime = PDSpecLimits.tCCDebounce_Max / 1000;
                double dVbusOnTime = PDSpecLimits.tVBUSON_Max / 1000;
                dVbusStartTime += dVbusOnTime;
                VoltageParameters objVoltParams = new VoltageParameters(LSADC_Channel.VBUS,
                    objTest,
                    dVbusStartTime,
                    0,
                    PDSpecLimits.vSafe5V_Min,
                    PDSpecLimits.vSafe5V_Max, 
                    true,
                    Functional_Volt_Validation.AVG,
                    false
                );

                // Step 7C checks that VBUS is in the vSafe5V range on average after it turns on.
                objMsgSeqParamsList.Add(new ValidationParameters(objStep7C, objVoltParams, true, "Step-7C", 3));
                // The step 7C match gives the start time for the later Vconn check and the end
                // point of the Rd timing check.
                int iStep7CIdx = objMsgSeqParamsList.Count - 1;

                ProtocolParameters objStep8_9 = new ProtocolParameters(
                    MsgType.CommonControl, //Sending Message Type
                    MsgTypeSec.Accept, //Sending Message Sub Type
                    MsgTypeSec.Transmit_GoodCRC, //ReceivingMessageType
                    -1, -1,
                    false);

                List<VoltageParameters> objStep8VoltParams = new List<VoltageParameters>();
                // This step's voltage list starts empty. It gets a Vconn check only in the PUT_R
                // branch below.
                ValidationParameters objStep8Params = new ValidationParameters(objStep8_9, objStep8VoltParams, true, "Step-8", 6);

                int iValidateRetVal = 0;
                // The tester controller configuration is checked with NoFailOnNoResponse, and the
                // result is added as its own step.
                PDTestResult objConfigTestResult = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.NoFailOnNoResponse, ref iValidateRetVal);
                objMsgSeqParamsList.Add(new ValidationParameters(objConfigTestResult, "Step - 8D(i)(2)",
                    4));

                // CheckPDOMaxCurrent reports whether the last Source_Capabilities message has an
                // 18W PDO. That decides whether Vconn is checked within step 5.
                bool bIsPdo18W = false;
                PDMessage lastSrcCap = null;
                ObjFuncHelper.CheckPDOMaxCurrent(out bIsPdo18W, out lastSrcCap);

                // Reads the PUT_R element. If it can't be read, step 8 is left out of the list
                // entirely.
                Status? putRStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Is_PUT_R);
                bool bIsPutRValid = ModuleHelper.TryGetVIFElementStatus_New(putRStatus, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Type_C_Is_PUT_R);
                bool bVconnCheckedInStep5 = false;
                if (bIsPutRValid)
                {
                    // If IsPut_V can't be read, step 8 is still matched, but its Vconn sub-test is
                    // NotExecuted with the VIF error text.
                    if (IsPut_V == Status.NA)
                    {
                        TestCaseHelper.PDSecTest objPutRTest = new TestCaseHelper.PDSecTest("PUT_R should supply vconn", "");
                        objPutRTest.UpdateTestResult(TestResult.NotExecuted);
                        objPutRTest.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        objStep8Params.objTestResult.AddSecTest(objPutRTest);
                        objMsgSeqParamsList.Add(objStep8Params);
                    }
                    else
                    {
                        // Vconn is checked here only for a non-receptacle PUT_R with PUT_R enabled
                        // that either has an 18W PDO or is PUT_V. Otherwise step 8 runs without a
                        // voltage check.
                        if (((bIsPdo18W && IsPut_C == Status.Disable) || (IsPut_V == Status.Enable && IsPut_C == Status.Disable)) && putRStatus == Status.Enable)
                        {
                            // The flag stops the separate PUT_V Vconn check below from running, so
                            // Vconn isn't checked twice.
                            bVconnCheckedInStep5 = true;
                            //Step-5D(ii) - DUT PUT_R supply Vconn
                            TestCaseHelper.PDSecTest objTest3 = new TestCaseHelper.PDSecTest("Step-5D(ii) - PUT_R should supply vconn", "");
                            // Vconn must be between VConn_Min_V and VConn_Max_V on average, from
                            // tCCDebounce_Max to tVCONNON_Max after the match.
                            LSADC_Channel channel3 = ObjFuncHelper.GetVconn_or_ActiveCC_Line();
                            VoltageParameters objVoltParamsVconn3 = new VoltageParameters(channel3
                                , objTest3                                                  // Test result test
                                , PDSpecLimits.tCCDebounce_Max / 1000                       // Minimum time in sec after start time
                                , PDSpecLimits.tVCONNON_Max / 1000                          // Maximum time in sec after start time
                                , PDSpecLimits.VConn_Min_V
                                , PDSpecLimits.VConn_Max_V
                                , true                                                      // Status whether to perform Validation on matched or unmatched message
                                , Functional_Volt_Validation.AVG                            //Validation Type
                                , false                                                     // Matched sop type
                            );
                            objStep8VoltParams.Add(objVoltParamsVconn3);
                            // The step is renamed to Step-5, and TestResultConstruction is called
                            // after the rename and before the step is added.
                            objStep8Params.m_StrTestStepNum = "Step-5";
                            objStep8Params.TestResultConstruction();
                            objMsgSeqParamsList.Add(objStep8Params);
                        }
                        else
                            objMsgSeqParamsList.Add(objStep8Params);
                    }
                }

                // Step 9: a GoodCRC followed by a PS_RDY, with no time limit.
                ProtocolParameters objStep9 = new ProtocolParameters(
                    MsgType.CommonControl, //Sending Message Type
                    MsgTypeSec.Transmit_GoodCRC, //Sending Message Sub Type
                    MsgTypeSec.PSRDY, //Receiving Message Type
                    -1, -1,
                    false);

                objMsgSeqParamsList.Add(new ValidationParameters(objStep9, new List<VoltageParameters>(), true, "Step-9", 8));

                // Step 10 is limited to the window from 0 to tVBUSOFF_Max. Its third
                // ValidationParameters argument is false, unlike the other protocol steps.
                ProtocolParameters objStep10 = new ProtocolParameters(
                    MsgType.CntrlMsg, //Sending Message Type
                    MsgTypeSec.ND, //Sending Message Sub Type
                    MsgTypeSec.ND, //Receiving Message Type
                    0, PDSpecLimits.tVBUSOFF_Max,
                    false);
                                
                objMsgSeqParamsList.Add(new ValidationParameters(objStep10, new List<VoltageParameters>(), false, "Step-10", 9));
                
                // Matches the listed steps against the messages in the window and fills each
                // entry's result and validatedMsg. The checks below read those values.
                ObjFuncHelper.VerifyTestCase(testObj, objMsgSeqParamsList, false, iStartGlobalIndex, iEndGlobalIndex);


                // If step 7B was not found, the Accept/PR_Swap sequence is missing. This is
                // reported as a failure to remove Rp and provide Rd, not as NotExecuted.
                if (objMsgSeqParamsList[iPd30Step9VbusCheckIdx].objTestResult.TestResult == TestResult.NotExecuted)
                {
                    objMsgSeqParamsList[iPd30Step9VbusCheckIdx].objTestResult.UpdateTestResult(TestResult.Fail);
                    objMsgSeqParamsList[iPd30Step9VbusCheckIdx].objTestResult.TestDesc = "";
                    objMsgSeqParamsList[iPd30Step9VbusCheckIdx].objTestResult.UpdateTestDesc("PUT fails to remove Rp and provide Rd");
                }

                //Additional procedure to check the Vconn supply from DUT
                TestCaseHelper.PDTestResult objSec1 = new TestCaseHelper.PDTestResult("PUT is a PUT_V and not Vconn_tested", "");
                // Runs only for PUT_V devices that are not receptacles and whose Vconn wasn't
                // already checked in step 5.
                if (IsPut_V == Status.Enable && IsPut_C == Status.Disable && !bVconnCheckedInStep5)
                {
                    // The Vconn window is anchored to the start of the matched step 7C message.
                    // Without that match the check is NotExecuted with the incomplete-capture
                    // text.
                    PDMessage objVoltParam = objMsgSeqParamsList[iStep7CIdx].validatedMsg;
                    if (objVoltParam != null)
                    {
                        // The end argument adds tCCDebounce_Max, tVBUSON_Max and tVCONNON_Max, all
                        // converted to seconds.
                        double startTime = PDSpecLimits.tCCDebounce_Max / 1000 + PDSpecLimits.tVBUSON_Max / 1000;
                        double timeout = PDSpecLimits.tVCONNON_Max / 1000;
                        TestCaseHelper.PDSecTest objTest1 = new TestCaseHelper.PDSecTest("Vconn validation", "");
                        LSADC_Channel channel1 = ObjFuncHelper.GetVconn_or_ActiveCC_Line();
                        VoltageParameters objVoltParamsVconn1 = new VoltageParameters(channel1
                            , objTest1                                              // Test result test
                            , PDSpecLimits.VConn_Min_V                                     // Minimum allowed
                            , PDSpecLimits.VConn_Max_V                                     // Maximum allowed
                            , Functional_Volt_Validation.AVG                        // Validation Type
                            );
                        ObjFuncHelper.ValidateAverageValue(
                            objVoltParamsVconn1,
                            objVoltParam.dStartTime,
                            startTime + timeout, 
                            false,                                                  //Status whether to perform Validation on matched or unmatched message
                            true);
                        objSec1.AddSecTest(objTest1);
                    }
                    else
                    {
                        objSec1.UpdateTestResult(TestResult.NotExecuted);
                        objSec1.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }

                    objMsgSeqParamsList.Add(new ValidationParameters(objSec1, "Step-5G", 7));
                }
                TestCaseHelper.PDTestResult objSec2 = new TestCaseHelper.PDTestResult("PUT does not source Vconn", "");
                // A device that isn't PUT_V must not source Vconn. Its maximum on the Vconn line
                // must stay below VConn_Min_V.
                if (IsPut_V == Status.Disable)
                {
                    if (iStartGlobalIndex != -1)
                    {
                        // An open-ended window (-1) is closed at the last captured message. For
                        // example, with 120 messages it uses index 119.
                        if (iEndGlobalIndex == -1)
                            iEndGlobalIndex = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1;

                        // Both indices are checked against the message count before they are used,
                        // so the list is never read past its end.
                        if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > Math.Max(iStartGlobalIndex, iEndGlobalIndex))
                        {
                            PDMessage objStartPDMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iStartGlobalIndex];
                            PDMessage objEndPDMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iEndGlobalIndex];

                            LSADC_Channel channel2 = ObjFuncHelper.GetVconn_or_ActiveCC_Line();
                            TestCaseHelper.PDSecTest objTest2 = new TestCaseHelper.PDSecTest("Vconn validation", "");
                            VoltageParameters objVoltParamsVconn2 = new VoltageParameters(channel2
                                , objTest2                                              // Test result test
                                , 0                                                     // Minimum allowed
                                , PDSpecLimits.VConn_Min_V                              // Maximum allowed
                                , Functional_Volt_Validation.MAX                        // Validation Type - Maximum
                            );
                            // The window starts at the first message's start time. The value
                            // passed next is the end message's start time minus the first
                            // message's stop time.
                            ObjFuncHelper.ValidateAverageValue(objVoltParamsVconn2,
                                objStartPDMsg.dStartTime,
                                (objEndPDMsg.dStartTime - objStartPDMsg.dStopTime), 
                                false,                                                  //Status whether to perform Validation on matched or unmatched message
                                false);
                            objSec2.AddSecTest(objTest2);
                        }
                        else
                        {
                            objSec2.UpdateTestResult(TestResult.NotExecuted);
                            objSec2.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        objSec2.UpdateTestResult(TestResult.NotExecuted);
                        objSec2.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }

                    objMsgSeqParamsList.Add(new ValidationParameters(objSec2, "Step-1", 0));
                }
                else if (IsPut_V == Status.NA)
                {
                    objSec2.UpdateTestResult(TestResult.NotExecuted);
                    objSec2.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    objMsgSeqParamsList.Add(new ValidationParameters(objSec2, "Step-1", 0));
                }

                // Checks that Rd was held long enough between step 7B and step 7C. This runs only
                // if both steps were matched.
                if ((objMsgSeqParamsList[iPd30Step9VbusCheckIdx].validatedMsg != null) &&
                    (objMsgSeqParamsList[iStep7CIdx].validatedMsg != null))
                {
                    // The difference is in seconds and is then converted to milliseconds. For
                    // example, 0.150 s becomes 150 ms, which fails if tPDDebounce_Min plus
                    // tDRPTry_Min is above 150.
                    double tRespberation = objMsgSeqParamsList[iStep7CIdx].validatedMsg.dStartTime - objMsgSeqParamsList[iPd30Step9VbusCheckIdx].validatedMsg.dStartTime;
                    double dExpecteddiff = (PDSpecLimits.tPDDebounce_Min + PDSpecLimits.tDRPTry_Min);
                    tRespberation *= 1000;
                    if (tRespberation < dExpecteddiff)
                    {
                        // This failure overwrites the step 7B result, even if step 7B passed its
                        // own match.
                        objMsgSeqParamsList[iPd30Step9VbusCheckIdx].objTestResult.UpdateTestResult(TestResult.Fail);
                        objMsgSeqParamsList[iPd30Step9VbusCheckIdx].objTestResult.UpdateTestDesc("PUT should presend Rd for tDRPTry+tPDDebounce. Obtained time difference " + tRespberation.ToString("#0.###") + "ms");
                    }
                }

                // Writes every step result into testObj. This includes the Vconn checks added
                // after VerifyTestCase and any results it changed.
                ObjFuncHelper.UpdateTestResult(testObj, objMsgSeqParamsList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LogMode, "Functional test cases -> TD_4_2_1_Source_Connect_Sink_Test -> Validate() " + ex.ToString(), AppFrameWork.DebLogIdentifier.DTS);
            }
        }
    }
}
