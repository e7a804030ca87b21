/*
 * Runs a Type-C functional test in which a dual-role PUT that implements Try.SRC is attached to a
 * controller also acting as a Try.SRC DRP, then checks its protocol traffic, VBUS and CC levels.
 * Configure gates the run on the DUT state machine and the VIF Try.SRC element, and asks the
 * operator to confirm the board setup. Validate builds an ordered list of expected message
 * windows, hands it to VerifyTestCase, and then reads the matched messages back through stored
 * list indices for the timing and voltage checks. Those checks append more results to the same
 * shared list before everything is reported.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_6_3_Try_SRC_DRP_Connect_Try_SRC_DRP_Test : FunctionalTests
    {
        /// <summary>
        /// Index into listValidationParameter of the Step 10 HR_RST1 entry (5 after Validate's
        /// first nine entries). Step11and16_Validation and the Step 9 / VBUS checks in Validate
        /// read it.
        /// </summary>
        int iStep8Index = 0;
        /// <summary>
        /// Index of the Step 12 HR_RST2 entry (6). It is the end marker for the VDM search in
        /// Step11and16_Validation.
        /// </summary>
        int iStep10Index = 0;
        /// <summary>
        /// Index of the Step 15 GOOD_CRC entry (8). Its matched message is the start time for the
        /// AttachWait.SRC checks.
        /// </summary>
        int iStep15INdex = 0;
        /// <summary>
        /// Shared list of step expectations and results. It is filled in order by Validate and its
        /// helpers, so the stored indices depend on that order.
        /// </summary>
        List<ValidationParameters> listValidationParameter = null;

        /// <summary>
        /// Enables data-line and data-line-cease validation, runs as a KGD host with manual data
        /// enumeration, and sets the subsampling ratio. On the WinForms host it also flags channel
        /// index 3 for VBUS control and adds ADC input 18 to the captured channels.
        /// </summary>
        public TD_4_6_3_Try_SRC_DRP_Connect_Try_SRC_DRP_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            this.bEnDataLinesValidation = true;
            this.bEnDataLineCease_Validation = true;
            this.bIsKGDHost = true;
            this.bIsDataEnumerationAutomated = false;
            listValidationParameter = new List<ValidationParameters>();
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false, 100);

            if (FWAppObj.FWHost.ApplicationType == AppType.Winforms)
            {
                FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = true;
                ChannelList.Add(LSADC_Channel.INPUT_18);
            }
        }
        public override bool Configure()
        {
            bool bConfigure = true;

            try
            {

                                                                                              // Only a DRP state machine can run this test. Other
                                                                                              // DUTs are marked SKIP in the else branch below.
                                                                                              if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    // Reads the VIF static port element that says whether the port implements
                    // Try.SRC. A null status is handled by TryGetVIFElementStatus_New, which
                    // returns false and leaves bConfigure false.
                    Status? TypeCImplementsTrySRC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Implements_Try_SRC);
                    if (ModuleHelper.TryGetVIFElementStatus_New(TypeCImplementsTrySRC, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Type_C_Implements_Try_SRC, true))
                    {
                        if (TypeCImplementsTrySRC == Status.ENABLED)
                        {

                            // On WinForms the operator confirms the C2 wiring, and answering No
                            // means the functional board is missing. The web host gets no prompt
                            // and is treated as Yes.
                            DialogResult dResult;
                            WebUIMessageReply dialogResult = null;
                            if (FWAppObj.FWHost.ApplicationType == AppType.Winforms)
                                dialogResult = FWAppObj.FWHost.ShowMessage("Please ensure DUT is connected to C2 controller as per the setup diagram and click YES\n" +
                                                              "Click NO if BRIVATRA-C2-Functional-BRD board is not available", ObjFuncHelper.GetRegressionSetupDiagram() ?? "", "USB Type - C Functional - " + ObjTestCaseDetails.DisplayName,
                                                              MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.No);
                            else
                                dialogResult = new WebUIMessageReply() { ResponseButton = ResponseButton.Yes };

                            dResult = dialogResult.ResponseButton == ResponseButton.No ? DialogResult.No : DialogResult.Yes;

                            // A No answer ends configuration with NORESULT instead of SKIP,
                            // because the DUT qualifies but the bench does not.
                            if (dResult == DialogResult.No)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NORESULT);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case requires VBUS-EXT board", -1, false);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case requires VBUS-EXT board", -1, false);

                                return false;
                            }
                            // base.Configure() runs only after every gate has passed. bConfigure
                            // is still true here.
                            base.Configure();

                        }
                        else
                        {
                            // Try.SRC is not ENABLED. An unloaded VIF gives NORESULT with the VIF
                            // error text, and a loaded VIF gives SKIP.
                            bConfigure = false;
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NORESULT);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1, false);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.SKIP);
                                if (TypeCImplementsTrySRC != Status.ENABLED)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to YES");
                            }
                        }
                    }
                    else
                        bConfigure = false;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.SKIP);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP");
                    bConfigure = false;
                }
            }
            catch (Exception)
            {
                bConfigure = false;
                // Exceptions are rethrown after clearing the flag, so the caller sees the failure
                // instead of a false return.
                throw;
            }

            return bConfigure;
        }

        public override PDTestResult Validate()
        {           
            try
            {
                                                                                                                                            
                // Step 1 expects a Soft Reset followed by an Accept, with no timing bounds (-1,
                // -1). Each entry also carries a step label and a sequence number.
                ProtocolParameters objPrtclPrmtrs_Step1 = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.SOFT_RESET, MsgTypeSec.ACCEPT, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step1, new List<VoltageParameters>(), true, "Step - 1", 1));

                // The upper bound for the Accept-to-PS_RDY gap is the maximum DRP duty cycle times
                // the maximum tDRP. For example, 0.7 × 100 gives 70.
                double dls = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max
;
                ProtocolParameters objPrtclPrmtrs_Step4 = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.ACCEPT, MsgTypeSec.PS_RDY, 0, dls, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step4, new List<VoltageParameters>(), true, "Step - 3,4", 2));

                // Count - 1 captures the index of the entry just added, here 1 for the Step 3,4
                // entry. Validate_Step_5 uses it as the start of the VBUS window.
                int iStep5Index = listValidationParameter.Count - 1;

                ProtocolParameters objPrtclPrmtrs_Step6b = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.PS_RDY, MsgTypeSec.TRY_CC, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step6b, new List<VoltageParameters>(), true, "Step - 6", 4));

                // Index 2, the Step 6 PS_RDY-to-TRY_CC entry, whose message stop time closes the
                // Step 5 VBUS window.
                int iStep7Index = listValidationParameter.Count - 1;

                double dils = 72;
                // Step 8 expects TRY_CC followed by a Hard Reset, no sooner than the maximum
                // tTryCCDebounce and no later than 72.
                ProtocolParameters objPrtclPrmtrs_Step8a = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.TRY_CC, MsgTypeSec.HARD_RESET, PDSpecLimits.tTryCCDebounce_Max, dils , false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step8a, new List<VoltageParameters>(), true, "Step - 8", 6));

                int iStep9index = 0;
                // Step 9A is a ready-made result from checking the tester in its TRY_SRC
                // configuration, not a message window.
                PDTestResult tstResStp9A = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.TRY_SRC, ref iStep9index);
                listValidationParameter.Add(new ValidationParameters(tstResStp9A, "Step - 9A", 7));

                ProtocolParameters objPrtclPrmtrs_Step10 = new ProtocolParameters(MsgType.HARD_RESET, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.HR_RST1);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step10, new List<VoltageParameters>(), true, "Step - 10", 10, "CVS programs Vbus source to meet 3.7V"));

                // The name says Step 8, but this is the index of the Step 10 HR_RST1 entry, 5.
                iStep8Index = listValidationParameter.Count - 1;
                ProtocolParameters objPrtclPrmtrs_Step12 = new ProtocolParameters(MsgType.HARD_RESET, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, true, MsgTypeSec.HR_RST2);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step12, new List<VoltageParameters>(), true, "Step - 12", 13, "CVS removes Rps"));

                iStep10Index = listValidationParameter.Count - 1;

                ProtocolParameters objPrtclPrmtrs_Step14 = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.SOFT_RESET, MsgTypeSec.ACCEPT, -1, -1, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step14, new List<VoltageParameters>(), true, "Step - 14", 15));

                ProtocolParameters objPrtclPrmtrs_Step15 = new ProtocolParameters(MsgType.GOOD_CRC, MsgTypeSec.NA, MsgTypeSec.NA, 0, PDSpecLimits.tDRP_Max, false, MsgTypeSec.NA);
                listValidationParameter.Add(new ValidationParameters(objPrtclPrmtrs_Step15, new List<VoltageParameters>(), true, "Step - 15", 16));
                iStep15INdex = listValidationParameter.Count - 1;
                
                // Matches every entry against the captured traffic. The code after this reads each
                // entry's validatedMsg and objTestResult, so it has to run after this call.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, false);

                // A Step 10 result still at NORESULT after matching is turned into a FAIL, because
                // a missing HR_RST1 window is reported as the PUT not reaching TryWait.SNK.
                PDTestResult tstResStp9 = listValidationParameter[iStep8Index].objTestResult;

                if (tstResStp9.TestResult == TestResult.NORESULT)
                {
                    tstResStp9.TestResult = TestResult.FAIL;
                    tstResStp9.TestDesc = "PUT's transition to TryWait.SNK fails";                                                                                                         //Step - 9 issue
                }

                // Step 5 is recorded as a secondary test on the Step 3,4 entry, which
                // Validate_Step_5 returns. It starts as INFORMATION and stays so if only the Step
                // 6 message is missing.
                PDSecTest tstStep4 = new PDSecTest("Step-5: PUT's transition to Attached.SRC after tCCDebounce", "", TestResult.INFORMATION);
                ValidationParameters objVldtnPrmtrs_Step5 = Validate_Step_5(iStep5Index, iStep7Index, tstStep4);
                objVldtnPrmtrs_Step5.objTestResult.AddSecTest(tstStep4);

                // Both helpers append their results to the shared list after the matched entries,
                // so they must run after VerifyTestCase.
                Step11and16_Validation();
                Step_18_19_Validation();

                // Steps 16 and 17 run only when an HR_RST3 hard reset assertion exists and the 800
                // mV VBUS check over the whole message list succeeds. Otherwise isMsgFound ends
                // false and both are left out.
                PDMessage msgAssrtn = ObjFuncHelper.Get_Assertion_Message(0, MsgType.HARD_RESET, MsgTypeSec.HR_RST3, MsgTypeSec.NA, MsgTypeSec.NA);
                bool isMsgFound = true;

                if (msgAssrtn != null)
                {
                    isMsgFound = ObjFuncHelper.Check_Nxt_VBUS_800mV_Applicable_Steps(0, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count);
                    if (isMsgFound)
                    {
                        PDTestResult tstResStp17 = new PDTestResult("Step - 17: CVS removes the VBUS source", "");

                        // tVBUSOFF_Max is divided by 1000 to convert it to seconds, the unit of
                        // the message times.
                        ObjFuncHelper.ValidateTesterVBUSSource(0, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count, (PDSpecLimits.tVBUSOFF_Max / 1000.0)
                                                           , tstResStp17, true);

                        listValidationParameter.Add(new ValidationParameters(tstResStp17, "", 18));
                    }
                }
                else
                    isMsgFound = false;

                if (isMsgFound)
                {

                    PDTestResult tstResStp19 = new PDTestResult("PUT remains in Attachwait.SRC for 500ms", "");
                    // The Step 15 GOOD_CRC message marks entry into AttachWait.SRC. Every window
                    // below is measured from its start time.
                    PDMessage msgObserved = listValidationParameter[iStep15INdex].validatedMsg;
                    if (msgObserved != null)
                    {
                        PDSecTest tstVbus = new PDSecTest("Vbus voltage measurement", "", TestResult.INFORMATION);

                        // VBUS on ADC input 3 must stay at or below 3.8 V, averaged over the 0.5 s
                        // after that start.
                        VoltageParameters vParam3_8V = new VoltageParameters(LSADC_Channel.INPUT_3, tstVbus, 0, 3.8, Functional_Volt_Validation.MAX);
                        ObjFuncHelper.ValidateAverageValue(vParam3_8V, msgObserved.dStartTime, 0.5);
                        tstResStp19.AddSecTest(tstVbus);

                        bool bAttachPacketFnd = false;
                        // Finds the first VBUS_OFF message in the capture. It closes the window in
                        // which extra GOOD_CRC packets would show that the PUT left
                        // AttachWait.SRC.
                        PDMessage msgTesterVbusDrop = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.VBUS_OFF);

                        bAttachPacketFnd = IsAttachPacketFound(tstResStp19, msgObserved, bAttachPacketFnd, msgTesterVbusDrop);
                        if (bAttachPacketFnd == true)
                        {
                            tstResStp19.UpdateTestResult(TestResult.FAIL);
                            tstResStp19.UpdateTestDesc("DUT should retain in AttachWait.SRC state", -1, false);
                        }

                        double dMinVol = 0, dMaxVol = 0;
                        // CC or VCONN levels are sampled over 0.5 s starting one maximum tDRP
                        // after the GOOD_CRC, and must stay within the Rd range. For example, a
                        // start of 2.000 s and a tDRP of 100 ms gives a window from 2.100 s to
                        // 2.600 s.
                        double dAvgVol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ObjFuncHelper.GetVconn_or_ActiveCC_Line(true), msgObserved.dStartTime + (PDSpecLimits.tDRP_Max / 1000.0), 0.5, out dMinVol, out dMaxVol, true);

                        // Average, minimum and maximum are each checked against the same Rd
                        // limits, so a single spike out of range fails the step even when the
                        // average passes.
                        ObjFuncHelper.ValidateSignalLevel(PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, dAvgVol, tstResStp19, msgObserved.dStartTime + (PDSpecLimits.tDRP_Max / 1000.0), 0.5, false, true, "Average voltage level");
                        ObjFuncHelper.ValidateSignalLevel(PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, dMinVol, tstResStp19, msgObserved.dStartTime + (PDSpecLimits.tDRP_Max / 1000.0), 0.5, false, true, "Minimum voltage level");
                        ObjFuncHelper.ValidateSignalLevel(PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, dMaxVol, tstResStp19, msgObserved.dStartTime + (PDSpecLimits.tDRP_Max / 1000.0), 0.5, false, true, "Maximum voltage level");
                    }
                    else
                    {
                        // With no Step 15 message there is no reference time, so the step is
                        // NORESULT instead of FAIL.
                        tstResStp19.UpdateTestResult(TestResult.NORESULT);
                        tstResStp19.UpdateTestDesc("PUT's transition to AttachWait.SRC is missing");
                    }

                    listValidationParameter.Add(new ValidationParameters(tstResStp19, "Step-16", 17));
                }

                // VBUS during the regression is checked against the Step 10 entry's message and
                // result, with the full message count as the search limit.
                PDTestResult tstResStp11 = ObjFuncHelper.ValidateVbusVoltageDuringRegression(listValidationParameter[iStep8Index].validatedMsg, listValidationParameter[iStep8Index].objTestResult,
                                            ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count);
                listValidationParameter.Add(new ValidationParameters(tstResStp11, "", 11));

                // Entries were appended out of step order. Each carries its own sequence number
                // when the whole list is reported into ObjTestResults.
                ObjFuncHelper.UpdateTestResult(ObjTestResults, listValidationParameter, true);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so whatever results are already recorded are still
                // returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // The controller goes back to its default state without a power cycle whether
            // validation succeeded or threw.
            ObjCommonConfi.objTester.Reset_Controller_DefaultState_WithoutPowerCycle();

            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Returns true when more than one GOOD_CRC lies after msgStp13's start time and no later
        /// than 3 ms before the VBUS_OFF message. For example, a start of 2.000 s and VBUS_OFF at
        /// 2.600 s gives the window (2.000, 2.597]. The incoming bAttachPacketFnd is returned
        /// unchanged when no such packets are found.
        /// </summary>
        private bool IsAttachPacketFound(PDTestResult tstResStp14, PDMessage msgStp13, bool bAttachPacketFnd, PDMessage msgTesterVbusDrop)
        {
            try
            {

                if (msgTesterVbusDrop != null)
                {
                    var msgAttachWait = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime > msgStp13.dStartTime && x.dStartTime <= (msgTesterVbusDrop.dStartTime - 0.003) && x.msgType == MsgType.GOOD_CRC);
                    if (msgAttachWait?.Count > 1)
                        bAttachPacketFnd = true;
                }
                else
                {
                    // Without a VBUS_OFF message the window has no end, so the result is NORESULT
                    // with the incomplete-capture text.
                    tstResStp14.UpdateTestResult(TestResult.NORESULT);
                    tstResStp14.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1, false);
                }

            }
            catch (Exception ex)
            {
                // A thrown search is logged and the incoming flag is returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bAttachPacketFnd;
        }

        private void Step_18_19_Validation()
        {
            // Looks for a hard reset VBUS_OFF assertion from the start of the capture, then checks
            // the PUT's own VBUS sourcing up to the last message index. The result is added as
            // Step 19 with sequence 20.
            PDTestResult tstResStp17 = new PDTestResult("PUT source Vbus before tVbusON", "");
            PDMessage resMsgStp18 = ObjFuncHelper.Get_Assertion_Message(0, MsgType.HARD_RESET, MsgTypeSec.VBUS_OFF, MsgTypeSec.NA, MsgTypeSec.NA);
            ObjFuncHelper.DUTVbusValidationReg(resMsgStp18, tstResStp17, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1);

            listValidationParameter.Add(new ValidationParameters(tstResStp17, "Step - 19", 20));
        }

        /// <summary>
        /// Measures VBUS on ADC input 3 from the start of the Step 3,4 message to the stop of the
        /// Step 6 message. Step 5 passes if the samples reach vSafe5V_Min within that span. For
        /// example, a start of 1.000 s and a stop of 1.250 s gives a 0.250 s window.
        /// </summary>
        private ValidationParameters Validate_Step_5(int iStep3Index, int iStep5Index, PDSecTest tstStep4)
        {
            double dVbusVolMinKick = 0.0;

            ValidationParameters objVldtnPrmtrs_Step2 = listValidationParameter[iStep3Index];
            ValidationParameters objVldtnPrmtrs_Step3 = listValidationParameter[iStep5Index];

            if (objVldtnPrmtrs_Step2.validatedMsg != null && objVldtnPrmtrs_Step3.validatedMsg != null)
            {
                // The window length is Step 6 stop minus Step 3,4 start, counted from the Step 3,4
                // start time.
                dVbusVolMinKick = objVldtnPrmtrs_Step3.validatedMsg.dStopTime - objVldtnPrmtrs_Step2.validatedMsg.dStartTime;
                long iCount = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.INPUT_3, objVldtnPrmtrs_Step2.validatedMsg.dStartTime, dVbusVolMinKick, PDSpecLimits.vSafe5V_Min);

                // The tick count at which the threshold is met is converted to a time. Zero means
                // the level was never reached, and that is reported as a failure to source VBUS.
                double dActualTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iCount);

                double dOutMax = 0, dOutMin = 0;
                double dActualValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.INPUT_3, objVldtnPrmtrs_Step2.validatedMsg.dStartTime, dVbusVolMinKick, out dOutMax, out dOutMin);

                if (dActualTime != 0)
                {
                    tstStep4.StartTime = dActualTime;
                    tstStep4.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    tstStep4.UpdateTestResult(TestResult.FAIL);
                    tstStep4.UpdateTestDesc("PUT failed to source vbus");
                }
            }
            else if (objVldtnPrmtrs_Step2.validatedMsg == null)
            {
                tstStep4.UpdateTestResult(TestResult.NORESULT);
                tstStep4.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
            }

            // Always returns the Step 3,4 entry, so the caller attaches the Step 5 secondary test
            // to it.
            return objVldtnPrmtrs_Step2;
        }

        /// <summary>
        /// Despite the name, only a Step 11 result is appended (sequence 12). It passes when no VDM
        /// message appears between the Step 10 and Step 12 hard reset messages.
        /// </summary>
        public void Step11and16_Validation()
        {
            PDTestResult tstResStp11 = null;
            PDTestResult tstResStp16 = null;
            try
            {
                tstResStp11 = new PDTestResult("PUT remains in Attached.SNK", "");
                tstResStp16 = new PDTestResult("PUT remains in Attachwait.SRC for 500ms", "");
                PDMessage objPDMsg = listValidationParameter[iStep8Index].validatedMsg;
                PDMessage objPDMsg8 = listValidationParameter[iStep10Index].validatedMsg;

                if (objPDMsg != null && objPDMsg8 != null)
                {
                    // The capture window and protocol index point the report at the Step 10
                    // message.
                    tstResStp11.dStartCapTime = objPDMsg.dStartTime;
                    tstResStp11.dStopCapTime = objPDMsg.dStopTime;

                    tstResStp11.ProtCaptureIndex = objPDMsg.ActualGlobalIndex + ObjFuncHelper.iProtCaptureIndex;

                    // The VDM search runs between the global indices of the two hard reset
                    // messages. Any VDM found there means the PUT did not keep its CC termination.
                    PDMessage msgAssrtnStp13 = ObjFuncHelper.Get_Assertion_Message(objPDMsg.ActualGlobalIndex
                   , MsgType.VDM_MSG, MsgTypeSec.NA, MsgTypeSec.NA, MsgTypeSec.NA, objPDMsg8.ActualGlobalIndex);

                    if (msgAssrtnStp13 == null)
                        tstResStp11.UpdateTestResult(TestResult.PASS);                  // No VDM packet found in b/w
                    else
                    {
                        tstResStp11.UpdateTestResult(TestResult.FAIL);
                        tstResStp11.UpdateTestDesc("PUT doesnot maintain its CC termination", -1, false);
                    }
                }

                // If either hard reset message is missing, the step cannot be judged and becomes
                // NORESULT.
                if (objPDMsg == null || objPDMsg8 == null)
                {
                    tstResStp11.UpdateTestResult(TestResult.NORESULT);
                    tstResStp11.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc, -1, false);
                }

                listValidationParameter.Add(new ValidationParameters(tstResStp11, "Step-11", 12));
            }
            catch (Exception ex)
            {
                // A thrown exception is logged and no Step 11 entry is appended.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
