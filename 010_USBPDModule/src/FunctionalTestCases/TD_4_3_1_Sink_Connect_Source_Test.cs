/*
 * Checks that a device under test acting as a Type-C sink attaches to a tester acting as source,
 * and scores each step of the sequence from captured messages. Configure runs the test only when
 * both accessory VIF fields are ST_NO and the sink state machine is selected. It then gets an
 * operator confirmation of the board setup, or an automatic YES outside the GUI, before calling
 * the base Configure. Validate hands off to ValidateWithRegression, which builds an ordered
 * listValidationParameter and runs VerifyTestCase over it. It then appends the results of the
 * Step10, VBUS-voltage, Step16, optional Step 17 and Step18 checks before the final result update.
 * The index fields record where certain entries sit, because the later checks read those entries'
 * validatedMsg only after VerifyTestCase has processed the list.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using FtEnum = System.Enum;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_3_1_Sink_Connect_Source_Test : FunctionalTests
    {
        /// <summary>
        /// Index of the Step-9 entry (CVS programs VBUS to 3.7V); Step10Validation uses its message
        /// as the window start and the VBUS voltage check also reads it.
        /// </summary>
        int iVbus3_7 = 0;
        /// <summary>
        /// Index of the Step-11 entry; its message start time closes the Step-10 window.
        /// </summary>
        int iTesterRemovesRp = 0;
        /// <summary>
        /// Index of the Step-19 entry, whose message ValidateStep18 reads.
        /// </summary>
        int iRdDetDis = 0;
        /// <summary>
        /// Index of the Step-18 test point entry; ValidateStep18 fails when this entry has no
        /// matched message.
        /// </summary>
        int iTstPt4 = 0;
        /// <summary>
        /// Index of the Step-14 entry, used by Step16Validation when no ASSERT_RD follows its test
        /// point.
        /// </summary>
        int iStep14Index = 0;
        /// <summary>
        /// Ordered per-step checks and results, created in the constructor and appended to by
        /// ValidateWithRegression and each step helper.
        /// </summary>
        List<ValidationParameters> listValidationParameter = null;

        /// <summary>
        /// Sets base-class validation flags and a static tester power role of source, which is
        /// shared state that other code reading FunctionalHelper.m_TesterPowerRole will see. GUI
        /// runs also set the channel-3 VBUS flag and add CH_18 to the channels.
        /// </summary>
        public TD_4_3_1_Sink_Connect_Source_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            FunctionalHelper.m_TesterPowerRole = SelvaDex.ControllerConfigEnum.CM_PORT_CONFIG_SRC;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = true;
            this.listValidationParameter = new List<ValidationParameters>();

            if (FWAppObj.FWHost.ApplicationType == AppType.GUI)
            {
                FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = true;
                this.ChannelList.Add(AppFrameWork.LSADC_Channel.CH_18);
            }
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50);
        }

        public override bool Configure()
        {
            bool res = true;
            try
            {
                // Both are nullable; a null result compares unequal to ST_NO, so a missing VIF
                // element sends the run to the mismatch branch.
                Status? uVConn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Supports_Audio_Accessory);
                Status? uCAA = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Is_VCONN_Powered_Accessory);

                if (uVConn == Status.ST_NO && uCAA == Status.ST_NO && ModuleHelper.DUT_Type_C_State_Machine == SelvaDex.Type_C_State_Machine.SNK)
                {
                    WebUIMessageReply objWebUIMessageReply = null;
                    if (FWAppObj.FWHost.ApplicationType == AppType.GUI)
                    {
                        objWebUIMessageReply = FWAppObj.FWHost.ShowMessage("Please ensure DUT is connected to C2 controller as per the setup diagram and click YES\n" +
                            "Click NO if TL-C2-Functional-BRD board is not available", this.ObjFuncHelper.GetRegressionSetupDiagram() ?? "",
                            $"USB Type - C Functional - {ObjTestCaseDetails.DisplayName}", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        // Non-GUI runs have no operator, so a YES reply is built here and the run
                        // proceeds as if confirmed.
                        objWebUIMessageReply = new WebUIMessageReply();
                        objWebUIMessageReply.ResponseButton = ResponseButton.YES;
                    }
                    // A NO reply marks the test Fail and returns before the base Configure is
                    // called.
                    if (objWebUIMessageReply.ResponseButton == ResponseButton.NO)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case requires VBUS-EXT board");
                        return false;
                    }
                    // Only a YES reply prints calibration data and runs the base Configure; any
                    // other button leaves res false.
                    if (objWebUIMessageReply.ResponseButton == ResponseButton.YES)
                    {
                        this.ObjFuncHelper.PrintCalibrationData();
                        res = base.Configure();
                    }
                    else
                        res = false;
                }
                else
                {
                    res = false;
                    // An unloaded VIF reports the helper's VIF error as Fail. Otherwise
                    // UpdateTestDesc is called once for each condition that failed, and the result
                    // becomes VIF_Mismatch.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(this.ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        if (uVConn != Status.ST_NO)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to NO");
                        if (uCAA != Status.ST_NO)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_IS_VCONN_POWERED_ACCESSORY is not set to NO");
                        if (ModuleHelper.DUT_Type_C_State_Machine != SelvaDex.Type_C_State_Machine.SNK)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not set to sink");
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.VIF_Mismatch);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception makes Configure return false after logging the method name and
                // exception.
                res = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Block, string.Format("{0} : {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return res;
        }

        /// <summary>
        /// Returns whatever ValidateWithRegression returns; on an exception it logs and falls back
        /// to the same TestResultObject.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                return this.ValidateWithRegression();
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Block, "Functional test cases -> TD_4_2_4_Source_Connect_Try_SRC_DRP_Test -> Validate()");
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        public PDTestResult ValidateWithRegression()
        {
            try
            {
                // Step 1 starts as Regression and becomes Pass only when an assertion message of
                // type TESTER_APPLIES_RE_D exists. The first such message also maps port-two
                // details and ends the loop.
                PDTestResult objPutRpResult = new PDTestResult(TestValidationPriority.None) { TestName = "PUT should not apply Rp" };
                objPutRpResult.UpdateTestResult(TestResult.Regression);

                for (int i = 0; i < this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    var item = this.ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i];

                    if (item.msgType == MsgType.TESTER_APPLIES_RE_D)
                    {
                        objPutRpResult.UpdateTestResult(TestResult.Pass);
                        objPutRpResult.UpdateTestDesc("PUT applied Rp");
                        ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(item, objPutRpResult);
                        break;
                    }
                }
                this.listValidationParameter.Add(new ValidationParameters(objPutRpResult, "Step - 1", 1));
                // Step 2 times the move from DISABLED to ATTACHED_SNK, with no voltage checks
                // attached.
                ProtocolParameters uminTimePUTUTTR = new ProtocolParameters(MsgType.TIMER_DATA, MsgTypeSec.DISABLED, MsgTypeSec.ATTACHED_SNK);
                this.listValidationParameter.Add(new ValidationParameters(uminTimePUTUTTR, new List<VoltageParameters>(), true, "Step - 2", 2));

                ProtocolParameters attachedSNKtoAttachWait = new ProtocolParameters(MsgType.TIMER_DATA, MsgTypeSec.ATTACHED_SNK, MsgTypeSec.ATTACHWAIT_SNK);
                this.listValidationParameter.Add(new ValidationParameters(attachedSNKtoAttachWait, new List<VoltageParameters>(), true, "Step - 4", 5));

                // The upper limit of the Step-5 window is the sum of two spec maxima, so with
                // limits of 200 and 275 the window runs from tCCDebounce_Min up to 475 in the same
                // unit.
                double VbusOffTimeMax = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;
                ProtocolParameters uTimePUTUATTM = new ProtocolParameters
               (MsgType.TIMER_DATA, MsgTypeSec.ATTACHWAIT_SNK, MsgTypeSec.UNATTACHED_SNK, PDSpecLimits.tCCDebounce_Min, VbusOffTimeMax);
                this.listValidationParameter.Add(new ValidationParameters(uTimePUTUATTM, new List<VoltageParameters>(), true, "Step - 5", 6));

                int count = 0;
                // count is passed by reference, but its value is not read afterwards in this
                // method.
                PDTestResult pdackHdrMatch = this.ObjFuncHelper.Validate_PDC_Tester(SelvaDex.ControllerConfigEnum.CM_PORT_CONFIG_SRC, ref count);
                this.listValidationParameter.Add(new ValidationParameters(pdackHdrMatch, "Step - 6B", 7));

                PDTestResult uDiscID = this.ObjFuncHelper.Validate_VDM_DiscoverID(0);
                this.listValidationParameter.Add(new ValidationParameters(uDiscID, "Step - 7 and 8", 8));

                // Matches the first TEST_POINT message whose secondary condition is
                // CVS_PROGRAMS_VBUS_3_7V. The index is taken as Count - 1 right after Add, so it
                // stays right as long as no entry before it is removed.
                ProtocolParameters attachedSNK_to_AttachWait = new ProtocolParameters(MsgType.TEST_POINT, MsgTypeSec.DONT_CARE, MsgTypeSec.DONT_CARE, isFirstMsgPerCondition: true, secCond1: MsgTypeSec.CVS_PROGRAMS_VBUS_3_7V);
                listValidationParameter.Add(new ValidationParameters(attachedSNK_to_AttachWait, new List<VoltageParameters>(), true, "Step - 9", 10, "CVS programs Vbus source to meet 3.7V"));
                iVbus3_7 = listValidationParameter.Count - 1;

                ProtocolParameters attachedSNK_to_AssertRd = new ProtocolParameters(MsgType.TEST_POINT, MsgTypeSec.DONT_CARE, MsgTypeSec.DONT_CARE,
                    isFirstMsgPerCondition: true, secCond1: MsgTypeSec.JIG_REMOVES_VCC_ASSERTS_RD);
                listValidationParameter.Add(new ValidationParameters(attachedSNK_to_AssertRd, new List<VoltageParameters>(), true, "Step - 11", 12, "CVS removes Rps"));
                iTesterRemovesRp = listValidationParameter.Count - 1;

                ProtocolParameters attachwaitSNKToAttachedSNK = new ProtocolParameters(MsgType.TIMER_DATA, MsgTypeSec.DISABLED, MsgTypeSec.ATTACHED_SNK);
                this.listValidationParameter.Add(new ValidationParameters(attachwaitSNKToAttachedSNK, new List<VoltageParameters>(), true, "Step - 14", 14));
                iStep14Index = listValidationParameter.Count - 1;

                ProtocolParameters uTstPt4 = new ProtocolParameters(MsgType.TEST_POINT, MsgTypeSec.DONT_CARE, MsgTypeSec.DONT_CARE, isFirstMsgPerCondition: true,
                    secCond1: MsgTypeSec.CVS_PROGRAMS_OUT_RANGE_VBUS);
                this.listValidationParameter.Add(new ValidationParameters(uTstPt4, new List<VoltageParameters>(), true, "Step - 18", 18));
                iTstPt4 = listValidationParameter.Count - 1;

                ProtocolParameters umaxtimeCVSVBUSOff = null;
                // Step 19 allows the ATTACHED_SNK to ATTACHWAIT_SNK timer anywhere from 0 up to
                // tVBUSOFF_Max, and carries its own error text for a failure.
                umaxtimeCVSVBUSOff = new ProtocolParameters(MsgType.TIMER_DATA, MsgTypeSec.ATTACHED_SNK, MsgTypeSec.ATTACHWAIT_SNK, 0, PDSpecLimits.tVBUSOFF_Max);
                umaxtimeCVSVBUSOff.ErrorDescription = "PUT fails to enter Unattached.SNK state";
                this.listValidationParameter.Add(new ValidationParameters(umaxtimeCVSVBUSOff, new List<VoltageParameters>(), false, "Step - 19", 20, "PUT Transition to Unattached_SNK"));
                iRdDetDis = listValidationParameter.Count - 1;


                // Runs the verification over every entry added so far; the entries appended below
                // are finished results and are not part of this call.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, false, 0, 0);
                // Must follow VerifyTestCase, because it reads validatedMsg of the Step-9 and
                // Step-11 entries.
                Step10Validation();

                // Checks VBUS voltage from the Step-9 message across the whole port A message
                // list, and appends the outcome as an unlabelled entry numbered 13.
                PDTestResult sRes = ObjFuncHelper.ValidateVbusVoltageDuringRegression(this.listValidationParameter[iVbus3_7].validatedMsg,
                    this.listValidationParameter[iVbus3_7].objTestResult, this.ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count, 0);
                this.listValidationParameter.Add(new ValidationParameters(sRes, "", 13));

                Step16Validation();

                // Step 17 is added only when the helper reports the next-VBUS-800mV steps apply
                // over the full message range.
                bool res = this.ObjFuncHelper.Check_Nxt_VBUS_800mV_Applicable_Steps(0, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count);

                if (res)
                {
                    PDTestResult pdTsRsl = new PDTestResult("Step - 17: CVS removes the VBUS source", "");
                    // The limit is divided by 1000.0 before it is passed, so a limit of 650
                    // becomes 0.65.
                    ObjFuncHelper.ValidateTesterVBUSSource(0, ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count, PDSpecLimits.tVBUSOFF_Max / 1000.0, pdTsRsl, false);
                    listValidationParameter.Add(new ValidationParameters(pdTsRsl, "", 17));
                }

                // Always appends a Step-18 entry, even when its checks throw.
                ValidateStep18();

                // Aggregates every entry in the list into ObjTestResults.
                ObjFuncHelper.UpdateTestResult(this.ObjTestResults, this.listValidationParameter, true);

            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Block, "Functional test cases -> TD_4_2_4_Source_Connect_Try_SRC_DRP_Test -> Validate()");
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Adds a Step-16 entry only when a CHK_TIM_CCDEBOUNCE test point exists; without it the
        /// step has no entry at all. The CC line is sampled from the first ASSERT_RD after that
        /// point, or from the Step-14 packet. Its average, minimum and maximum must each lie
        /// between vRd_Default_Min and vRd_3A5V_Max.
        /// </summary>
        private void Step16Validation()
        {
            try
            {
                bool bReject = false;
                PDMessage assertion_PT_3 = this.ObjFuncHelper.Get_Assertion_Message(0, MsgType.TEST_POINT, MsgTypeSec.CHK_TIM_CCDEBOUNCE, MsgTypeSec.DONT_CARE, MsgTypeSec.DONT_CARE);
                if (assertion_PT_3 == null)
                {
                    bReject = true;
                }
                if (!bReject)
                {
                    PDTestResult objTempResult = new PDTestResult("PUT remains in Attachwait.SNK for 500ms", "");
                    // Find returns the earliest match in list order whose ActualGlobalIndex is
                    // greater than the test point's.
                    PDMessage pktToValidateStep16 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.ActualGlobalIndex > assertion_PT_3.ActualGlobalIndex && x.msgType == MsgType.ASSERT_RD);
                    if (pktToValidateStep16 == null)
                    {
                        pktToValidateStep16 = this.listValidationParameter[this.iStep14Index].validatedMsg; //use step 14 packet if no AssertRd follows the test point
                    }
                    if (pktToValidateStep16 != null)
                    {
                        double dCCMin = 0;
                        double dCCMax = 0;
                        // The same 0.5 duration is used for sampling and is passed to each level
                        // check.
                        double dAvgDuation = 0.5;
                        double dactStartTIme = pktToValidateStep16.dStartTime;
                        // Averages the VCONN or active CC channel chosen by the helper from the
                        // packet start over dAvgDuation, returning the min and max through the out
                        // parameters.
                        double dCCLineAvg = FWAppObj.FWHost.RTDataManager.
                            GetAverageValue((int)ObjFuncHelper.GetVconn_or_ActiveCC_Line(),
                            pktToValidateStep16.dStartTime, dAvgDuation, out dCCMin, out dCCMax,true);
                        ObjFuncHelper.ValidateSignalLevel(PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, dCCLineAvg, objTempResult,
                            dactStartTIme, dAvgDuation, false, true, "Average CC line voltage level", true);
                        ObjFuncHelper.ValidateSignalLevel(PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, dCCMin, objTempResult,
                            dactStartTIme, dAvgDuation, false, true, "Minimum CC line voltage level", true);
                        ObjFuncHelper.ValidateSignalLevel(PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, dCCMax, objTempResult, dactStartTIme,
                            dAvgDuation, false, true, "Maximum CC line voltage level", true);
                    }
                    else
                    {
                        // Reached only when neither an ASSERT_RD nor a Step-14 message was found.
                        objTempResult.UpdateTestResult(TestResult.Fail);
                        objTempResult.UpdateTestDesc("CVS failed to apply Rp");
                    }
                    this.listValidationParameter.Add(new ValidationParameters(objTempResult, "Step - 16", 17));
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Needs both the Step-9 and the Step-11 messages to define a time window; if either is
        /// missing, Step 10 fails. An entry is added in every case where no exception occurs.
        /// </summary>
        public void Step10Validation()
        {
            try
            {
                PDTestResult objRes = new PDTestResult("CVS verifies PUT remains in Attached.SNK", "");

                if (this.listValidationParameter[this.iVbus3_7].validatedMsg != null && this.listValidationParameter[this.iTesterRemovesRp].validatedMsg != null)
                {
                    var dStartMessage = this.listValidationParameter[this.iVbus3_7].validatedMsg.dStartTime;
                    var dStopMessage = this.listValidationParameter[this.iTesterRemovesRp].validatedMsg.dStartTime;

                    this.GetTestRes(objRes, dStartMessage, dStopMessage);
                }
                else
                {
                    objRes.UpdateTestResult(TestResult.Fail);
                    objRes.UpdateTestDesc("Tester's Vbus drop to 3.7 is not captured");
                }

                this.listValidationParameter.Add(new ValidationParameters(objRes, "Step - 10", 11));
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Collects TIMER_DATA messages whose present state is DISABLED and whose start time lies
        /// in the inclusive window. For example, with a window of 1.0 to 2.5, a DISABLED message at
        /// 1.8 gives Pass, with its state named in the description. No such message gives
        /// Regression.
        /// </summary>
        private void GetTestRes(PDTestResult resStep10, double dStartMessage, double dStopMessage)
        {
            List<PDMessage> pktFilterList = null;
            try
            {
                pktFilterList = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime >= dStartMessage && x.dStartTime <= dStopMessage
                        && x.msgType == MsgType.TIMER_DATA && x.fsmState_Present == MsgTypeSec.DISABLED);
            }
            catch (Exception) { }
            finally
            {
                // An exception inside FindAll leaves the list null; it is replaced with an empty
                // one, so that case ends as Regression.
                pktFilterList = pktFilterList ?? new List<PDMessage>();
                if (pktFilterList.Count == 0)
                {
                    resStep10.UpdateTestResult(TestResult.Regression);

                }
                else
                {
                    resStep10.UpdateTestResult(TestResult.Pass);
                    resStep10.UpdateTestDesc($"DUT didn't maintain its CC line termination. Tester transition to {pktFilterList[0].fsmState_Present.DeclaredName()}");
                }
            }
        }


        /// <summary>
        /// Step 18 needs the Step-18 test point message. It then looks for the last message in the
        /// whole capture whose present state is DISABLED, not only those after the test point.
        /// Finding one gives Regression with the packet mapped, and none gives Fail.
        /// </summary>
        private void ValidateStep18()
        {
            PDTestResult objTempRes = new PDTestResult("Tester's transition to disabled state", "");
            try
            {
                if (this.listValidationParameter[this.iTstPt4].validatedMsg != null)
                {
                    PDMessage step19Start = this.listValidationParameter[this.iTstPt4].validatedMsg;
                    // When Step 19 matched nothing, the last captured message is used instead.
                    PDMessage step20End = this.listValidationParameter[this.iRdDetDis].validatedMsg ?? this.ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Last();
                    PDMessage pdcLastDisabledState = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.fsmState_Present == MsgTypeSec.DISABLED);
                    if (pdcLastDisabledState == null)
                    {
                        objTempRes.UpdateTestResult(TestResult.Fail);
                        objTempRes.UpdateTestDesc("Tester's transition to Disabled is missing");
                    }
                    else
                    {
                        objTempRes.UpdateTestResult(TestResult.Regression);
                        // Maps port-two details for the DISABLED packet with no result object, and
                        // passes the returned message to MapPacketDetails alongside it.
                        PDMessage Vcc_State = ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(pdcLastDisabledState, null);
                        objTempRes.MapPacketDetails(pdcLastDisabledState, null, Vcc_State);
                    }
                }
                else
                {
                    objTempRes.UpdateTestResult(TestResult.Fail);
                    objTempRes.UpdateTestDesc("Tester should drop Vbus");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // A result still NotExecuted here means an exception came before any update, so it
                // becomes Fail with the helper's incomplete-capture text, or an empty string.
                if (objTempRes.TestResult == TestResult.NotExecuted)
                {
                    objTempRes.UpdateTestResult(TestResult.Fail);
                    objTempRes.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc ?? "");
                }
                this.listValidationParameter.Add(new ValidationParameters(objTempRes, "Step - 18", 18));
            }
        }
    }
}
