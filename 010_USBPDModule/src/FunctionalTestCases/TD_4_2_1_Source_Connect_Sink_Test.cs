/*
 * Checks a port under test acting as a USB PD source while sinks and cables are attached, with one
 * capture window for each cable condition. The constructor picks the condition markers and creates
 * one result object per condition: a single receptacle-sink marker when IsPut_C is enabled,
 * otherwise three cable markers. Configure runs the live pass, IterateForCableCondition, which
 * waits for each marker and drives the USB data-link checks. Validate later finds the same markers
 * in the captured stream, cuts it into windows and passes each window to ValidateIteration.
 * ValidateIteration builds an ordered list of expected events, lets the helper match them, and
 * then works out the Vconn, Rp, VBUS range and toggle checks from the matched timestamps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using CalibLibrary;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Validate and IterateForCableCondition rotate through the result objects in the same way.
    /// Condition 0 writes into tstResItr1, condition 1 into tstResItr2 and condition 2 into
    /// tstResItr3. With IsPut_C enabled, only tstResItr4 is used.
    /// </summary>
    class TD_4_2_1_Source_Connect_Sink_Test : FunctionalTests
    {
        /// <summary>
        /// Results for the three cable conditions. The constructor creates them, and both passes
        /// write into them in condition order.
        /// </summary>
        PDTestResult tstResItr1 = null;
        PDTestResult tstResItr2 = null;
        PDTestResult tstResItr3 = null;
        /// <summary>
        /// Result for the single receptacle-sink condition. It stays null unless IsPut_C is
        /// enabled, and only that mode reads or reports it.
        /// </summary>
        PDTestResult tstResItr4 = null;
        /// <summary>
        /// Number of conditions to walk. The constructor keeps it equal to msgTypes.Count (3 by
        /// default, 1 when IsPut_C is enabled), because both loops index msgTypes up to this bound.
        /// </summary>
        int totalConditions = 3;

        /// <summary>
        /// Marker sub-types that open each condition's capture window, in the order the conditions
        /// are expected to appear in the stream.
        /// </summary>
        List<MsgTypeSec> msgTypes = new List<MsgTypeSec>();

        public TD_4_2_1_Source_Connect_Sink_Test(
            TestCaseHelper.TestCaseDetails objTestCaseDetails,
            PD_TesterCommCfg objCommonConfi,
            FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The data-line and cease checks are switched on together from the same helper result.
            // IterateForCableCondition reads both flags, and Configure clears both when it is
            // done.
            bEnDataLinesValidation = ObjFuncHelper.EnableDisableDataValidation(true, true);

            bEnDataLineCease_Validation = bEnDataLinesValidation;

            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
            tstResItr1 = new PDTestResult("USB PD 2.0 5A Active cable", string.Empty);
            tstResItr2 = new PDTestResult("USB PD 3.0 5A Active cable", string.Empty);
            tstResItr3 = new PDTestResult("USB4 re-driver cable", string.Empty);

            // uiSubSamplingRatio keeps whatever this second call returns.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false);

            // The helper is called again here, and only its result decides whether
            // bTestCaseSpecificIp is set to 1.
            if (ObjFuncHelper.EnableDisableDataValidation(true, true))
                bTestCaseSpecificIp = 1;

            if (IsPut_C == Status.Enabled)
            {
                // Only one condition is walked in this mode. The loops in Validate and
                // IterateForCableCondition also break after their first pass.
                totalConditions = 1;

                msgTypes.Add(MsgTypeSec.C_UNATTSNK);
                tstResItr4 = new PDTestResult("SNK receptacle connector", string.Empty);
            }
            else
            {
                // The order matters because Validate uses each next marker as the end of the
                // previous window. E1 is bounded by E2, E2 by the cable-plug marker, and the
                // cable-plug window stays open to the end of the capture.
                msgTypes.Add(MsgTypeSec.E1_SNKONLY);
                msgTypes.Add(MsgTypeSec.E2_SNKFLIPONLY);
                msgTypes.Add(MsgTypeSec.E_CBLTSTPLUG);
            }
        }

        /// <summary>
        /// Returns true only when the DUT state machine is in SRC_UNATTACHED at the start. Only
        /// then do the base configuration and the live per-condition pass run.
        /// </summary>
        public override bool Configure()
        {
            bool bConfigOK = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SRC_UNATTACHED)
                {
                    base.Configure();

                    IterateForCableCondition();
                }
                else
                {
                    // In the wrong start state, a missing VIF is reported as Incomplete with the
                    // VIF error text. Otherwise the run is Aborted, with the expected and obtained
                    // state names in the description.
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        bConfigOK = false;
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        bConfigOK = false;

                        var tstState = ModuleHelper.DUT_Type_C_State_Machine;
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine Expected state: " +
                            Type_C_State_Machine.SRC_UNATTACHED.DeclaredName() + ". Obtained state: " + tstState.DeclaredName());
                    }
                }
            }
            catch (Exception)
            {
                // The flag is cleared before rethrowing, but the exception leaves the method, so
                // no value is returned on this path.
                bConfigOK = false;
                throw;
            }

            // Every path that does not throw reaches this point, so the data-line checks are off
            // after Configure whether or not the live pass ran.
            bEnDataLinesValidation = false;
            bEnDataLineCease_Validation = false;

            return bConfigOK;
        }

        /// <summary>
        /// Always returns ObjTestCaseDetails.TestResultObject. An exception is logged, and it skips
        /// attaching the per-condition results that follow it.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                int iStartGlobalIndex = -1;
                int iEndGlobalIndex = -1;
                PDTestResult tRes = tstResItr1;

                if (IsPut_C == Status.Enabled)
                {
                    tRes = tstResItr4;
                }

                // Window example: markers at global indices 10, 200 and 450 give the windows 10 to
                // 200, 200 to 450, and 450 to -1. An end of -1 means the window is open at the
                // end.
                for (int iterCnt = 0; iterCnt < totalConditions; iterCnt++)
                {
                    var msgTypeE = msgTypes[iterCnt];

                    // The first search starts at 0. Later searches start at the previous marker,
                    // so when a marker is missing, the next search reuses the last position that
                    // was found.
                    if (iStartGlobalIndex == -1)
                        iStartGlobalIndex = 0;

                    PDMessage assertMsg = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.TESTING, msgTypeE, MsgTypeSec.NONE, MsgTypeSec.NONE);
                    if (assertMsg != null)
                    {
                        iStartGlobalIndex = assertMsg.ActualGlobalIndex;
                        // The end marker is searched for from the current start. If it is missing,
                        // the window is left open (-1) rather than failing the condition.
                        if (iterCnt < totalConditions - 1)
                        {
                            var msgTypeEnd = msgTypes[iterCnt + 1];

                            var endMsg = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.TESTING, msgTypeEnd, MsgTypeSec.NONE, MsgTypeSec.NONE);
                            if (endMsg != null)
                                iEndGlobalIndex = endMsg.ActualGlobalIndex;
                            else
                                iEndGlobalIndex = -1;
                        }
                        else
                            iEndGlobalIndex = -1;

                        ValidateIteration(tRes, iStartGlobalIndex, iEndGlobalIndex);
                    }
                    else
                    {
                        // A missing marker renames the result to a one-based condition number and
                        // marks it Incomplete, without running any step checks.
                        tRes.TestName = "condition " + (iterCnt + 1);
                        tRes.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        tRes.UpdateTestDesc("Captures for this condition is missing");
                    }

                    // Receptacle-sink mode has only one condition, so the loop stops before
                    // rotating result objects.
                    if (IsPut_C == Status.Enabled)
                    {
                        break;
                    }
                    // Moves on to the next condition's result object. This matches the rotation in
                    // IterateForCableCondition, so both passes write into the same object.
                    if (iterCnt == 0)
                    {
                        tRes = tstResItr2;
                    }
                    else if (iterCnt == 1)
                    {
                        tRes = tstResItr3;
                    }
                }

                // Only the result objects for the active mode are attached; tstResItr4 is null in
                // cable mode.
                if (IsPut_C == Status.Enabled)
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
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Checks one capture window, where iEndGlobalIndex of -1 means the window is open-ended.
        /// The list is built in a fixed order because later code finds entries by stored position
        /// and by message type. The final UpdateTestResult runs even when a step throws, so a
        /// partly built list is still reported.
        /// </summary>
        public void ValidateIteration(PDTestResult testObj, int iStartGlobalIndex, int iEndGlobalIndex)
        {
            var validationList = new List<ValidationParameters>();
            try
            {
                PDTestResult tstRes;

                //Validate put is configured in SNK. if rD is asserted. 
                tstRes = new PDTestResult(TestCaseHelper.TestValidationPriority.StepInfo);
                tstRes.TestName = "PUT should not apply Rd";
                tstRes.UpdateTestResult(AppFrameWork.TestResult.Pass);

                // Scans the whole assertion list, not just this window. Each REPLY_ACK fails the
                // step and records its port details, so several hits all update the same result.
                for (int i = 0; i < ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    if (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.REPLY_ACK)
                    {
                        tstRes.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        tstRes.UpdateTestDesc("DUT assertes Rd");

                        ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i],
                                            tstRes);
                    }
                }
                validationList.Add(new ValidationParameters(tstRes, "Step - 2: PUT should not apply Rd throughout the test",
                    0));

                ProtocolParameters protParamCond = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.SRC_CAPS, MsgTypeSec.RXCONFIG_WAIT_PORT_PARTNER_REENTRY);
                validationList.Add(new ValidationParameters(protParamCond, new List<VoltageParameters>(), true, "Step - 4",
                    2));

                // In cable mode these are set to the list positions of Step 5D and Step 5G;
                // otherwise they stay 0.
                int iStart_CC_Sep_Removal = 0, iEnd_CC_Sep_Removal = 0;
                if (IsPut_C == Status.Disabled)
                {
                    // Step 5A is added only when Enable_Ra is set, and its HARD_RESET entry is
                    // what the Rp check later looks up. Every list position after this point
                    // shifts by one depending on this choice.
                    if (ModuleHelper.Enable_Ra)
                    {
                        ProtocolParameters protParamAttachedSRC = new ProtocolParameters(MsgType.HARD_RESET, MsgTypeSec.NONE, MsgTypeSec.NONE);
                        validationList.Add(new ValidationParameters(protParamAttachedSRC, new List<VoltageParameters>(),
                            true, "Step - 5A", 3));
                    }

                    ProtocolParameters protParamAttachedSRCVbus = new ProtocolParameters(MsgType.ENTER_ERRORSTATE_RECOVERY, MsgTypeSec.NONE, MsgTypeSec.NONE,
                        -1, -1, true, MsgTypeSec.SRC_UNATTACHED);
                    protParamAttachedSRCVbus.ErrorDescription = "PUT transition to Unattached.SRC fails";
                    validationList.Add(new ValidationParameters(protParamAttachedSRCVbus, new List<VoltageParameters>(),
                        false, "Step - 5B", 4));

                    ProtocolParameters protParamCondSnk = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.RXCONFIG_WAIT_PORT_PARTNER_REENTRY, MsgTypeSec.SRC_CAPS,
                        78, 85);
                    validationList.Add(new ValidationParameters(protParamCondSnk, new List<VoltageParameters>(), true, "Step - 5D",
                        5));

                    iStart_CC_Sep_Removal = validationList.Count - 1;

                    ProtocolParameters protParamAttachedSRCVbusEnd = new ProtocolParameters(MsgType.EXIT_ERRORSTATE_RECOVERY, MsgTypeSec.NONE, MsgTypeSec.NONE,
                        -1, -1, true, MsgTypeSec.SRC_UNATTACHED);
                    validationList.Add(new ValidationParameters(protParamAttachedSRCVbusEnd, new List<VoltageParameters>(),
                        false, "Step - 5E", 6));

                    ProtocolParameters protParamCondSnkEnd = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.SRC_CAPS,
                        MsgTypeSec.RXCONFIG_WAIT_PORT_PARTNER_REENTRY, 748, 752);
                    validationList.Add(new ValidationParameters(protParamCondSnkEnd, new List<VoltageParameters>(), true, "Step - 5G",
                        7));

                    iEnd_CC_Sep_Removal = validationList.Count - 1;
                }

                ProtocolParameters protParamVBUS_OFF = new ProtocolParameters(MsgType.VBUS_OFF, MsgTypeSec.NONE, MsgTypeSec.NONE);
                validationList.Add(new ValidationParameters(protParamVBUS_OFF, new List<VoltageParameters>(),
                    false, "Step - 6A", 8));
                // The position is stored rather than fixed because Step 5A and the cable-mode
                // steps may or may not come before it.
                int iStep_Vbus_Off_Index = validationList.Count - 1;

                List<VoltageParameters> lstVoltPara = new List<VoltageParameters>();
                //Step - 12: Validation of Vbus Range
                ProtocolParameters protParamDetached = new ProtocolParameters(MsgType.CONTROL_MSG, MsgTypeSec.SNK__READY,
                    MsgTypeSec.SRC_CAPS);
                PDSecTest secIdentifyVbusOff = new PDSecTest("Step - 12A: PUT's Vbus Range validation", "",
                    AppFrameWork.TestResult.NotApplicable);
                // The duration argument here is tVBUSOFF_Max divided by 1000. The same variable is
                // later reused as the length of the window between VBUS off and Step 11.
                double dMinVoltageVbusOff = PDSpecLimits.tVBUSOFF_Max / 1000.0;
                VoltageParameters paramVbusOff = new VoltageParameters(LSADC_Channel.VBUS, secIdentifyVbusOff,
                    0, dMinVoltageVbusOff, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max,
                    false, Functional_Volt_Validation.AVG, false);

                lstVoltPara.Add(paramVbusOff);
                // Step 11 expects a SNK__READY to SRC_CAPS transition. Its matched message later
                // marks the end of the VBUS range window, ends the Vconn window and starts the
                // toggle check in ValidateStep12.
                validationList.Add(new ValidationParameters(protParamDetached, new List<VoltageParameters>(), true, "Step - 11", 50));
                int iStep12_Index = validationList.Count - 1;

                int iTimeStamp = 0;
                // Tester controller check for Configuration1. Its result goes into the list as an
                // already finished step, the same way as the Rd check.
                PDTestResult tstCR504 = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Configuration1, ref iTimeStamp);
                validationList.Add(new ValidationParameters(tstCR504, "Step - 8A(ii)",
                    9));

                // The checks below read each entry's validatedMsg after this call, so they depend
                // on it having matched this window. Moving them above this call would leave those
                // fields unmatched.
                ObjFuncHelper.VerifyTestCase(testObj, validationList,
                false, iStartGlobalIndex, iEndGlobalIndex);

                #region Validate Removal of Rp and Rd

                bool bDecPDO = false;
                PDMessage pdoRecord = null;
                // bDecPDO from the PDO current check, together with PD support, decides whether
                // Vconn is checked directly as Step 8B.
                ObjFuncHelper.CheckPDOMaxCurrent(out bDecPDO, out pdoRecord);

                if (IsPut_C == Status.Disabled)
                {
                    // Both entries are needed for the Vconn timing: the window runs from the
                    // VBUS_OFF start to the stop of the Step 11 match.
                    ValidationParameters objVR = validationList.FindLast(y => y.m_ProtocolParam != null &&
                    y.m_ProtocolParam.m_msgType == MsgType.VBUS_OFF);

                    ValidationParameters objPWR = validationList.FindLast(y => y.m_ProtocolParam != null &&
                    y.m_ProtocolParam.m_msgType == MsgType.CONTROL_MSG &&
                    y.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.SNK__READY &&
                    y.m_ProtocolParam.m_FSMPresent == MsgTypeSec.SRC_CAPS);

                    PDTestResult tVconn = null;
                    // If either end of the window is unmatched, the Vconn step is reported as
                    // Incomplete under Step-8B.
                    if (objVR.validatedMsg != null && objPWR.validatedMsg != null)
                    {
                        bool bVconnSup = false;
                        if (bDecPDO == true && ObjFuncHelper.bIsUUT_SupportsPD == true)
                        {
                            tVconn = ObjFuncHelper.Validate_Vconn(objVR.validatedMsg.dStartTime, objPWR.validatedMsg.dStopTime, true);
                            tVconn.TestName = "Step: 8B " + tVconn.TestName;
                            validationList.Add(new ValidationParameters(tVconn, string.Empty,
                            15));
                            bVconnSup = true;
                        }

                        // Fallback when the PDO and PD route did not apply, so the VIF decides.
                        // Null VIF values are read as Unknown, and an Unknown for HR, FR or
                        // IsPut_V gives an Incomplete result with the VIF error text.
                        if (bVconnSup == false)
                        {
                            if ((Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                                 ((USB_PD_Module_C2_Enums)Misc.IsCCInterfaceEnabled) == Status.Enabled)
                            {

                                Status sHR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                                    ((USB_PD_Module_C2_Enums)Generic.HRPresence) ?? Status.Unknown;
                                Status sFR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                                    ((USB_PD_Module_C2_Enums)Header.FRPresence) ?? Status.Unknown;

                                if (sHR == Status.Unknown || sFR == Status.Unknown || IsPut_V == Status.Unknown)
                                {
                                    if (tVconn == null)
                                        tVconn = new PDTestResult("Step: 8B, 9A and 10A PUT's Vconn validation", string.Empty);
                                    tVconn.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                    tVconn.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);

                                    validationList.Add(new ValidationParameters(tVconn, string.Empty,
                                        16));
                                }
                                else if (sHR == Status.Enabled && sFR == Status.Enabled)
                                {
                                    // A null speed counts as Disabled and gives Incomplete.
                                    // USB_SPEED.None adds no Vconn step at all. Any other speed
                                    // checks Vconn as Step-9A.
                                    USB_SPEED eSpeedMode = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).
                                    GetStaticPortElement((USB_PD_Module_C2_Enums)USB_Speed.CurrentNegotiatedLinkSpeed) ?? USB_SPEED.Disabled;
                                    if (eSpeedMode == USB_SPEED.Disabled)
                                    {
                                        if (tVconn == null)
                                            tVconn = new PDTestResult("Step: 8B, 9A and 10A PUT's Vconn validation", string.Empty);
                                        tVconn.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                        tVconn.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);

                                        validationList.Add(new ValidationParameters(tVconn, string.Empty,
                                            16));
                                    }
                                    else if (eSpeedMode != USB_SPEED.None)
                                    {
                                        tVconn = ObjFuncHelper.Validate_Vconn(objVR.validatedMsg.dStartTime, objPWR.validatedMsg.dStopTime, true);
                                        validationList.Add(new ValidationParameters(tVconn, "Step-9A",
                                            16));
                                        bVconnSup = true;
                                    }
                                }
                                else if (IsPut_V == Status.Enabled)
                                {
                                    tVconn = ObjFuncHelper.Validate_Vconn(objVR.validatedMsg.dStartTime, objPWR.validatedMsg.dStopTime, true);
                                    validationList.Add(new ValidationParameters(tVconn, "Step-10A",
                                    17));
                                }
                            }
                            else
                            {
                                // The CC interface is not enabled in the VIF, so IsPut_V alone
                                // decides whether Step-10A is checked.
                                if (IsPut_V == Status.Enabled)
                                {
                                    tVconn = ObjFuncHelper.Validate_Vconn(objVR.validatedMsg.dStartTime, objPWR.validatedMsg.dStopTime, true);
                                    validationList.Add(new ValidationParameters(tVconn, "Step-10A",
                                    17));
                                }
                            }
                        }
                    }
                    else
                    {
                        tVconn = new PDTestResult("Step: 8B and 9 PUT's Vconn validation", string.Empty);
                        tVconn.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        tVconn.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        validationList.Add(new ValidationParameters(tVconn, "Step-8B",
                            15));
                    }

                    // Find returns the first HARD_RESET entry, which exists only when Step 5A was
                    // added.
                    ValidationParameters objRd = validationList.Find(y => y.m_ProtocolParam != null && y.m_ProtocolParam.m_msgType == MsgType.HARD_RESET);
                    var tstRp = new PDTestResult(TestCaseHelper.TestValidationPriority.StepInfo);
                    tstRp.TestName = "Step - 3C: PUT should assert Rp on CC2";

                    if (objRd != null)
                    {
                        if (objRd.validatedMsg != null)
                        {
                            // The averaging window is 80.0 / 1e3 = 0.08 s, starting at the matched
                            // hard reset start.
                            var cs_arsing_time = 80.0 / 1e3;
                            double averageValue = 0, maxValue = 0;

                            var activeCC = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);

                            FWAppObj.FWHost.RTDataManager.GetAverageValue((int)activeCC,
                            objRd.validatedMsg.dStartTime, cs_arsing_time, out averageValue, out maxValue);

                            // An average above 0.1 on the active CC line passes; 0.1 or less fails
                            // with the Rp description.
                            if (averageValue > 0.1)
                                tstRp.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            else
                            {
                                tstRp.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                tstRp.UpdateTestDesc("PUT fails to assert Rp");
                            }
                        }
                        else
                        {
                            tstRp.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            tstRp.UpdateTestDesc("Incomplete capture, please re-run the test case.");
                        }
                    }
                    else
                    {
                        tstRp.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        tstRp.UpdateTestDesc("Incomplete capture, please re-run the test case.");
                    }
                    // Step 3C is reported only when the hard-reset marker of Step 5A is in the list.
                    if (objRd != null)
                        validationList.Add(new ValidationParameters(tstRp, string.Empty, 1));
                    PDSecTest secIdentifyVbusRange = new PDSecTest("PUT's Vbus range during attached.SRC", "",
                                                    AppFrameWork.TestResult.NotApplicable);

                    // Both the VBUS off match and the Step 11 match are needed to bound the
                    // window; otherwise the sub-test is Incomplete.
                    if (validationList[iStep_Vbus_Off_Index].validatedMsg != null && validationList[iStep12_Index].validatedMsg != null)
                    {
                        var objEnd = validationList[iStep_Vbus_Off_Index].validatedMsg;
                        var objStart = validationList[iStep12_Index].validatedMsg;

                        // The window runs from VBUS off to Step 11. For example, starts at 2.000 s
                        // and 2.500 s give 0.5 s in which to look for vSafe5V_Min.
                        dMinVoltageVbusOff = objStart.dStartTime - objEnd.dStartTime;
                        var iStepPoint = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS,
                            objEnd.dStartTime, dMinVoltageVbusOff, PDSpecLimits.vSafe5V_Min);
                        var dtEndTimeVbusOff = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iStepPoint);

                        // The average starts at the later of the VBUS-off start and the time
                        // returned for vSafe5V_Min. Example: VBUS off at 2.000 s, a returned time
                        // of 2.120 s and Step 11 at 2.500 s give an average over 0.380 s.
                        double dValStepStartTime = objEnd.dStartTime;
                        if (dtEndTimeVbusOff > dValStepStartTime)
                            dValStepStartTime = dtEndTimeVbusOff;

                        double dCompleteValueTime = objStart.dStartTime;

                        double dValDur = dCompleteValueTime - dValStepStartTime;
                        paramVbusOff = new VoltageParameters(LSADC_Channel.VBUS,
                                                secIdentifyVbusRange, 0, dValDur, PDSpecLimits.vSafe5V_Min,
                                                PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG, false);
                        ObjFuncHelper.ValidateAverageValue(paramVbusOff, dValStepStartTime, dValDur,
                            false, false);
                    }
                    else
                    {
                        secIdentifyVbusRange.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        secIdentifyVbusRange.UpdateTestDesc("Incomplete capture, rerun the test case");
                    }
                    // The VBUS range result is attached under the VBUS_OFF step's result rather
                    // than as a step of its own.
                    validationList[iStep_Vbus_Off_Index].objTestResult.AddSecTest(secIdentifyVbusRange);

                    var tstRes13A = new PDTestResult("PUT does not source Vconn", string.Empty);

                    // Step 3 is added only when IsPut_V is Disabled or Unknown; with IsPut_V
                    // Enabled, no Step 3 entry is added.
                    if (IsPut_V == Status.Disabled)
                    {
                        if (iStartGlobalIndex != -1)
                        {
                            // An open window is closed at the last message in TotalmsgList. The
                            // same numbers then serve as positions in that list, and the count
                            // check below guards them.
                            if (iEndGlobalIndex == -1)
                                iEndGlobalIndex = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1;

                            if ((ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > Math.Max(iStartGlobalIndex, iEndGlobalIndex)))
                            {
                                var globalTotalMsgList = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                                // The first SELECT_CAP to SNK__READY control message strictly
                                // inside the window starts the Vconn measurement. The measurement
                                // runs from that message's stop until the start of the message at
                                // the window end.
                                var objRemovalPkt = globalTotalMsgList.Find(x => x.ActualGlobalIndex > iStartGlobalIndex &&
                                                x.ActualGlobalIndex < iEndGlobalIndex &&
                                                x.msgType == MsgType.CONTROL_MSG &&
                                                x.fsmState_Present == MsgTypeSec.SNK__READY &&
                                                x.fsmState_Previous == MsgTypeSec.SELECT_CAP);

                                PDMessage pdmEnder = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iStartGlobalIndex];
                                PDMessage pdmValidate = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iEndGlobalIndex];

                                var channelNum = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                                var secIdentifyVconn = new PDSecTest("Vconn validation", string.Empty, AppFrameWork.TestResult.NotApplicable);

                                // Checks the Vconn or active CC line in MAX mode against
                                // VConn_Min_V.
                                var paramVconn = new VoltageParameters(channelNum,
                                            secIdentifyVconn, 0, PDSpecLimits.VConn_Min_V, Functional_Volt_Validation.MAX, 0);

                                // Without the SNK__READY message the measurement has no start
                                // point, so Step 3 is Incomplete.
                                if (objRemovalPkt != null)
                                {
                                    ObjFuncHelper.ValidateAverageValue(paramVconn, objRemovalPkt.dStartTime,
                                        pdmValidate.dStartTime - objRemovalPkt.dStopTime, false);

                                    tstRes13A.AddSecTest(secIdentifyVconn);
                                }
                                else
                                {
                                    tstRes13A.UpdateTestResult(TestResult.Incomplete);
                                    tstRes13A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                                }
                            }
                            else
                            {
                                tstRes13A.UpdateTestResult(TestResult.Incomplete);
                                tstRes13A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                            }
                        }
                        else
                        {
                            tstRes13A.UpdateTestResult(TestResult.Incomplete);
                            tstRes13A.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                        validationList.Add(
                        new ValidationParameters(tstRes13A, "Step - 3", 1));

                    }
                    else if (IsPut_V == Status.Unknown)
                    {
                        tstRes13A.UpdateTestResult(TestResult.Incomplete);
                        tstRes13A.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                        validationList.Add(
                        new ValidationParameters(tstRes13A, "Step - 3", 1));
                    }

                    // The toggle check starts 20 ms after the Step 11 match, covers 1 s, and
                    // writes into Step 11's result.
                    if (validationList[iStep12_Index].validatedMsg != null)
                    {
                        ValidateStep12(validationList[iStep12_Index].validatedMsg.dStartTime + 20.0 / 1000, 1,
                            validationList[iStep12_Index].objTestResult);
                    }
                }

                #endregion

            }
            catch (Exception ex)
            {
                // The exception is only logged, so the UpdateTestResult below still reports the
                // list built so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Functional test cases -> TD_4_2_1_Source_Connect_Sink_Test -> Validate() " + ex.ToString());
            }

            ObjFuncHelper.UpdateTestResult(testObj, validationList, true);
        }

        /// <summary>
        /// Live pass run from Configure. For each condition it waits for the marker. If data-line
        /// validation is on, it then waits for the PS_RDY events that bracket the USB data-link
        /// checks and resumes the tester after each check. Step results are added to the current
        /// condition's result object.
        /// </summary>
        private void IterateForCableCondition()
        {
            int iStartGlobalIndex = 0;
            int iEndGlobalIndex = 0;
            PDTestResult tRes = tstResItr1;
            if (IsPut_C == Status.Enabled)
            {
                tRes = tstResItr4;
            }
            for (int iterCnt = 0; iterCnt < totalConditions; iterCnt++)
            {
                var msgTypeE = msgTypes[iterCnt];

                // Each marker search starts at the previous marker's global index (0 at first), so
                // the conditions are read in order.
                var actualSnkCapMsg = Read_Test_State_AssertionPkt(iTestId, iEndGlobalIndex, false, msgTypeE, MsgType.TESTING, 120);

                PDTestResult tstResStepValidRes = new PDTestResult(TestValidationPriority.StepInfo);
                // Step names use the zero-based iteration number, while Validate labels missing
                // conditions with one-based numbers.
                tstResStepValidRes.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + iterCnt;
                
                PDTestResult tstResStepCeaseRes = new PDTestResult(TestValidationPriority.StepInfo);
                tstResStepCeaseRes.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + iterCnt;
                if (actualSnkCapMsg != null)
                {
                    iEndGlobalIndex = actualSnkCapMsg.ActualGlobalIndex;

                    if (bEnDataLinesValidation == true)
                    {
                        var psRdyPut = Read_Test_State_AssertionPkt(iTestId, actualSnkCapMsg.ActualGlobalIndex,
                                                false, MsgTypeSec.PS_RDY, MsgType.TESTING, 120);
                        // The PS_RDY after the marker starts the data-link check, after which the
                        // tester is resumed with false.
                        if (psRdyPut != null)
                        {
                            //Read DUT message event. then proceed to HS data validation
                            iStartGlobalIndex = psRdyPut.ActualGlobalIndex;

                            //USB 2.0/3.1 data communication validation
                            ObjFuncHelper.Load_HighSpeedStatusForm(tstResStepValidRes,
                                    ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum),
                                    false, ObjTestCaseDetails.DisplayName);

                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(false);

                            if (bEnDataLineCease_Validation == true)
                            {
                                // The cease check waits for the next PS_RDY, starting one past the
                                // first. Unlike the other reads, this read passes true as its
                                // third argument.
                                var endMsg = Read_Test_State_AssertionPkt(iTestId, iStartGlobalIndex + 1,
                                                        true, MsgTypeSec.PS_RDY, MsgType.TESTING, 120);
                                if (endMsg != null)
                                {
                                    // If the data-link validation already failed, cease is failed
                                    // without loading the status form.
                                    if (tstResStepValidRes.TestResult == AppFrameWork.TestResult.Fail)
                                    {
                                        tstResStepCeaseRes.UpdateTestResult(TestResult.Fail);
                                        tstResStepCeaseRes.UpdateTestDesc("Enumeration cease fails");
                                    }
                                    else
                                    {
                                        ObjFuncHelper.Load_HighSpeedStatusForm(tstResStepCeaseRes,
                                                ObjFuncHelper.GetDUTDataRole(ObjTestCaseDetails.TestCaseEnum),
                                                bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                    }
                                    // The tester is resumed with true only when the cease marker
                                    // arrived; on a missing marker it is not resumed here.
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                }
                                else
                                {
                                    tstResStepCeaseRes.UpdateTestResult(TestResult.Incomplete);
                                    tstResStepCeaseRes.UpdateTestDesc("Tester message is missing to data communication cease status. Iteration - " + iterCnt);
                                }

                                // The cease result is added before the validation result, and only
                                // when cease checking is on.
                                tRes.AddTest(tstResStepCeaseRes);
                            }
                        }
                        else
                        {
                            tstResStepValidRes.UpdateTestResult(TestResult.Incomplete);
                            tstResStepValidRes.UpdateTestDesc("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iterCnt);
                        }
                        tRes.AddTest(tstResStepValidRes);
                    }
                }
                else
                {
                    // A missing marker marks the whole condition Incomplete. iEndGlobalIndex is
                    // unchanged, so the next condition searches from the same point.
                    tRes.UpdateTestResult(TestResult.Incomplete);
                    tRes.UpdateTestDesc(String.Format("Iteration {0} is missing", iterCnt));
                }

                // Receptacle-sink mode has a single condition, so the loop ends before rotating
                // result objects, as in Validate.
                if (IsPut_C == Status.Enabled)
                {
                    break;
                }
                if (iterCnt == 0)
                {
                    tRes = tstResItr2;
                }
                else if (iterCnt == 1)
                {
                    tRes = tstResItr3;
                }
            }
        }
        /// <summary>
        /// Checks for CC toggling after Step 11. It averages the active CC line over 1 s from
        /// dStarttime and counts edges only when that average is at or below vRd_Default_Min.
        /// timeIntervalSec sets only the length of the edge search; the averaging window is fixed
        /// at 1.
        /// </summary>
        public void ValidateStep12(double dStarttime, double timeIntervalSec, PDTestResult testRes)
        {
            try
            {
                var activeCC = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);

                double initialValue = 0.0, maxValue = 0.0;
                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)activeCC,
                        dStarttime, (1), out initialValue, out maxValue);

                if (initialValue <= PDSpecLimits.vRd_Default_Min)
                {
                    // The edge threshold is the midpoint between the average and the maximum, with
                    // 10% of their span as hysteresis. Example: an average of 0.1 and a maximum of
                    // 0.9 give a threshold of 0.5 and a hysteresis of 0.08, so edges are counted.
                    // A maximum of 0.25 gives 0.015, which is no more than 0.02, so the check
                    // passes without an edge search.
                    double dLogOneLevel = initialValue + ((maxValue - initialValue) / 2);
                    double escapeOffset = Math.Abs(maxValue - initialValue) * 0.1;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, String.Format("{0}", escapeOffset));
                    if (escapeOffset > 0.02)
                    {
                        var edgeList = FWAppObj.FWHost.RTDataManager.GetEdgeList((int)activeCC,
                        dStarttime, timeIntervalSec,
                        new Edge(dLogOneLevel, absHysterisys: escapeOffset, EdgeType.Both));

                        if (edgeList != null)
                        {
                            string sharedTPValList = string.Empty;
                            for (int i = 0; i < edgeList.EdgeList.Count; i++)
                            {
                                sharedTPValList = sharedTPValList + edgeList.EdgeList[i].ToString() + " ";
                            }
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, sharedTPValList.ToString());
                            // Four or more edges of either kind within the interval count as
                            // toggling and fail; fewer edges pass.
                            if (edgeList.EdgeList.Count >= 4)
                            {
                                testRes.UpdateTestResult(TestResult.Fail);
                                testRes.UpdateTestDesc("Observed DUT Toggle. Please check signal level at " + dStarttime.ToString("#0.###") + "S and time interval 1 second");
                            }
                            else
                            {
                                testRes.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        else
                        {
                            // A null edge list is reported as Incomplete rather than Pass.
                            testRes.UpdateTestResult(TestResult.Incomplete);
                            testRes.UpdateTestDesc("Couldn't capture DRP toggle");
                        }
                    }
                    else
                    {
                        testRes.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // An average above vRd_Default_Min passes without any edge search.
                    testRes.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and leave testRes in whatever state it reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
