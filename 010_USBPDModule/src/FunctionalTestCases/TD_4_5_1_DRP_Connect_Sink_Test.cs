/*
 * Runs a DRP-to-sink connection test over one or more cable conditions, in two phases. In the live
 * phase, Configure drives USB data-line checks while the tester runs. In the later phase, Validate
 * checks the recorded PD message captures and LSADC voltage traces. The constructor chooses one
 * receptacle condition when IsPut_C is Success and three cable conditions otherwise, pairing each
 * with a marker spec in msgTypes and a result object. Configure continues only for a DRP port
 * whose VIF reads Failed for both TRY_SRC and TRY_SNK, and then calls IterateForCableCondition,
 * which adds data-line results to those same per-condition result objects. Validate finds each
 * condition's capture window by its start marker and the next condition's marker, and passes it to
 * ValidateIteration; that method builds an ordered step list, verifies it, adds VCONN and
 * detach-timing checks, and merges everything into the condition's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule;
using SelvaDex;
using System.Windows.Forms;
using AppFrameWork;
using TestCaseHelper;
using PelvoTec;
using Flir.Atlas.Image;
using System.Drawing.Imaging;
using Flir.Atlas.Image.Palettes;
using CalibLibrary;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Inherits IsPut_C, IsPut_V, the data-line flags and the helper objects from FunctionalTests;
    /// the fields below are shared by Configure, IterateForCableCondition, Validate and
    /// ValidateIteration.
    /// </summary>
    class TD_4_5_1_DRP_Connect_Sink_Test : FunctionalTests
    {
        /// <summary>
        /// Result for the first cable condition; also the starting result in both loops whenever
        /// IsPut_C is not Success.
        /// </summary>
        PDTestResult tstResItr1 = null;
        PDTestResult tstResItr2 = null;
        PDTestResult tstResItr3 = null;
        /// <summary>
        /// Result for the single receptacle condition; created only when IsPut_C is Success, so it
        /// stays null on the three-condition path and is only read on the Success path.
        /// </summary>
        PDTestResult tstResItr4 = null;
        /// <summary>
        /// Loop count for Validate and IterateForCableCondition; it must not exceed msgTypes.Count.
        /// The default 3 matches the three specs added in the constructor's else branch.
        /// </summary>
        int totalConditions = 3;
        /// <summary>
        /// Marker spec per condition, in loop order: entry i selects the message that opens
        /// condition i, and Validate uses entry i+1 to find where condition i ends.
        /// </summary>
        List<MsgTypeSec> msgTypes = new List<MsgTypeSec>();
        /// <summary>
        /// Position in ValidateIteration's list of the Step 11 entry; read back after verification
        /// so that step's result can be replaced with the measured detach timing.
        /// </summary>
        int iRd_RdDetectDisabledIndex = 0;
        /// <summary>
        /// Position of the Step 10 entry (the PSReady to Source_cap transition); its message start
        /// time is the reference point for the detach timing measurement.
        /// </summary>
        int iAtt_To_Disabled = 0;

        public TD_4_5_1_DRP_Connect_Sink_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // The stored result decides whether IterateForCableCondition runs the USB data-line
            // burst checks; Configure clears the flag once the live iterations are done.
            this.bEnDataLinesValidation = ObjFuncHelper.EnableDisableDataValidation(true, true);
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
            this.bIsKGDHost = false;
            bIsDataEnumerationAutomated = false;

            tstResItr1 = new PDTestResult("USB PD 2.0 5A Active cable", "");
            tstResItr2 = new PDTestResult("USB PD 3.0 5A Active cable", "");
            tstResItr3 = new PDTestResult("USB4 re-driver cable", "");
            // Replaces the ratio assigned a few lines above, so this call's return value is the
            // one left in the field.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false);
            // The data-validation query runs again here; when it returns true bTestCaseSpecificIp
            // is set to 1, otherwise the field keeps its inherited value.
            if (ObjFuncHelper.EnableDisableDataValidation(true, true))
                this.bTestCaseSpecificIp = 1;
            // A Success status selects a single receptacle condition with CableA markers; any
            // other status, including NotIdentified, selects the three cable conditions.
            if (IsPut_C == Status.Success)
            {
                totalConditions = 1;
                msgTypes.Add(MsgTypeSec.CableA);
                tstResItr4 = new PDTestResult("SNK receptacle connector", "");
            }
            else
            {
                msgTypes.Add(MsgTypeSec.V5A);
                msgTypes.Add(MsgTypeSec.V5A_v3);
                msgTypes.Add(MsgTypeSec.CableTBT);
            }


        }

        /// <summary>
        /// Returns true only when the DUT runs the DRP state machine and both the TRY_SRC and
        /// TRY_SNK VIF elements load and read Failed. Only in that case does base configuration run
        /// and the live data-line iterations execute. Every rejection path records a warning or an
        /// error on the test result and returns false.
        /// </summary>
        public override bool Configure()
        {
            bool blnRes = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    Status? stsTypeCImplementsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                        GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    // Reports whether the TRY_SRC element could be obtained, with the test result
                    // object passed in alongside it; a false result makes Configure return false
                    // with no further checks.
                    bool bsTypeCImplementsSrcLoaded = ModuleHelper.TryGetVIFElementStatus_New
                        (stsTypeCImplementsSrc, this.ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);

                    Status? olbTypeCImplementsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                        GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);
                    bool bolTypeCImplementsSnkLoaded = ModuleHelper.TryGetVIFElementStatus_New
                       (olbTypeCImplementsSnk, this.ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SNK);

                    if (bsTypeCImplementsSrcLoaded && bolTypeCImplementsSnkLoaded)
                    {
                        // Failed is how these elements read as NO (see the warning texts below),
                        // and this test needs both of them to be NO.
                        if (stsTypeCImplementsSrc == Status.Failed &&
                            olbTypeCImplementsSnk == Status.Failed)
                        {
                            // Runs before IterateForCableCondition while the data-line flags are
                            // still set, so the live iterations see them.
                            base.Configure();

                            IterateForCableCondition();
                        }
                        else
                        {
                            blnRes = false;

                            // Without a loaded VIF, the mismatch is reported as an Error with the
                            // VIF error text; with a loaded VIF, it becomes a Warning plus a
                            // description.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Error);
                                this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                            }
                            else
                            {
                                this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Warning);
                                if (stsTypeCImplementsSrc != Status.Failed)
                                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc
                                        ("TYPE_C_IMPLEMENTS_TRY_SNK is not set to NO");

                                if (olbTypeCImplementsSnk != Status.Failed)
                                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc
                                        ("TYPE_C_IMPLEMENTS_TRY_SRC is not set to NO");
                            }
                        }
                    }
                    else
                        blnRes = false;
                }
                else
                {
                    // A port that is not DRP gets a Warning rather than an Error, and the test is
                    // not configured.
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Warning);
                    if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc
                            ("Type_C_State_Machine is not DRP");

                    blnRes = false;
                }
            }
            catch (Exception)
            {
                blnRes = false;
                // The exception is rethrown, so the flag reset after the try block does not run on
                // this path.
                throw;
            }
            // Clears both data-line flags whatever blnRes is, so once Configure returns normally
            // neither the burst check nor the cease check is flagged as enabled.
            this.bEnDataLinesValidation = false;
            this.bEnDataLineCease_Validation = false;
            return blnRes;
        }

        /// <summary>
        /// Splits the capture into one window per condition and validates each one. The window for
        /// condition i runs from its own marker to the next condition's marker; it is open-ended
        /// (-1) for the last condition or when the next marker is missing. Exceptions are logged,
        /// and the accumulated result object is returned either way.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {

                int iStartGlobalIndex = -1;
                int iEndGlobalIndex = -1;

                // Starts with the first cable result, or the receptacle result when IsPut_C is
                // Success. The rotation at the end of the loop matches the one in
                // IterateForCableCondition, so both phases write to the same object for each
                // condition.
                PDTestResult tstResItr = tstResItr1;
                if (IsPut_C == Status.Success)
                {
                    tstResItr = tstResItr4;
                }

                for (int iIter = 0; iIter < totalConditions; iIter++)
                {
                    MsgTypeSec msgSpec = msgTypes[iIter];

                    //Find the Message for test state

                    if (iStartGlobalIndex == -1)
                        iStartGlobalIndex = 0;

                    // The search begins at the previous condition's marker rather than at zero, so
                    // markers are matched in capture order; a missed marker leaves the start where
                    // it was. Example: markers at 40, 300 and 610 give the windows 40–300, 300–610
                    // and 610 to the open end.
                    PDMessage objPdMsg_s12_Start = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.PDTestInSrc3_CCDebounece3_inSnkStart1, msgSpec, MsgTypeSec.NA, MsgTypeSec.NA);
                    if (objPdMsg_s12_Start != null)
                    {
                        iStartGlobalIndex = objPdMsg_s12_Start.ActualGlobalIndex;

                        // The last condition has no following marker, so its end stays -1.
                        if (iIter < totalConditions - 1)
                        {
                            MsgTypeSec msgSpec2 = msgTypes[iIter + 1];

                            // Searches from this condition's own marker for the next condition's
                            // marker, which closes the window.
                            PDMessage objPdMsg_s12_Start_2 = ObjFuncHelper.Get_Assertion_Message(iStartGlobalIndex, MsgType.PDTestInSrc3_CCDebounece3_inSnkStart1, msgSpec2, MsgTypeSec.NA, MsgTypeSec.NA);
                            if (objPdMsg_s12_Start_2 != null)
                                iEndGlobalIndex = objPdMsg_s12_Start_2.ActualGlobalIndex;
                            else
                                iEndGlobalIndex = -1;
                        }
                        else
                            iEndGlobalIndex = -1;

                        ValidateIteration(tstResItr, iStartGlobalIndex, iEndGlobalIndex);
                    }
                    else
                    {
                        // Renames the current result with a one-based condition number, unlike the
                        // zero-based iteration numbers used in IterateForCableCondition.
                        tstResItr.TestName = "condition " + (iIter + 1).ToString();
                        tstResItr.UpdateTestResult(TestResult.Error);
                        tstResItr.UpdateTestDesc("Captures for this condition is missing");
                    }

                    // The single receptacle condition ends the loop after the first pass, leaving
                    // tstResItr on tstResItr4.
                    if (IsPut_C == Status.Success)
                    {
                        break;
                    }

                    // Moves to the next condition's result object: pass 0 hands over to the second
                    // cable result and pass 1 to the third.
                    if (iIter == 0)
                    {
                        tstResItr = tstResItr2;
                    }
                    else if (iIter == 1)
                    {
                        tstResItr = tstResItr3;
                    }

                }

                // Adds only the results that belong to the configured set, so the null tstResItr4
                // is never added on the three-condition path.
                if (IsPut_C == Status.Success)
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
        /// Builds an ordered list of validation steps for one condition window and runs them
        /// through VerifyTestCase. It then adds checks that read the matched messages (VCONN
        /// behaviour and Rp/Rd detach timing) and merges the whole list into testObj. The index and
        /// FindLast lookups near the end depend on the list order built here.
        /// </summary>
        public void ValidateIteration(PDTestResult testObj, int iStartGlobalIndex, int iEndGlobalIndex)
        {
            try
            {
                List<ValidationParameters> inValidationParam = new List<ValidationParameters>();

                #region Step 1 - Validation - VBUS precondition
                // Step 3 expects a tester state message whose previous state is Source_cap and
                // present state is SinkWaitCap; the argument order is the same as in the
                // m_FSMPrevious/m_FSMPresent lookup further down.
                ProtocolParameters inProParam_Step2 = new ProtocolParameters(
                            MsgType.PDTestOutCC1Status6_CCDebounce1_outSnkStart4, MsgTypeSec.Source_cap, MsgTypeSec.SinkWaitCap, -1, -1, false, MsgTypeSec.NA);
                inValidationParam.Add(new ValidationParameters(inProParam_Step2, new List<VoltageParameters>(), true, "Step - 3"));


                #endregion

                // Steps 5D to 5H are added only when IsPut_C is exactly Failed; both Success and
                // NotIdentified skip them.
                if (IsPut_C == Status.Failed)
                {
                    ProtocolParameters inProParam_Step5D = new ProtocolParameters(
                            MsgType.Source_capabilities, MsgTypeSec.NA, MsgTypeSec.NA, -1, -1, false);
                    inValidationParam.Add(new ValidationParameters(inProParam_Step5D, new List<VoltageParameters>(), false, "Step - 5D"));

                    // Step 5E expects the state to move from SinkWaitCap back to Source_cap.
                    ProtocolParameters inProParam_Step5E = new ProtocolParameters(
                            MsgType.PDTestOutCC1Status6_CCDebounce1_outSnkStart4, MsgTypeSec.SinkWaitCap, MsgTypeSec.Source_cap, -1, -1, false);
                    inValidationParam.Add(new ValidationParameters(inProParam_Step5E, new List<VoltageParameters>(), true, "Step - 5E"));


                    ProtocolParameters inProParam_Step5F = new ProtocolParameters(
                        MsgType.Accept, MsgTypeSec.NA, MsgTypeSec.NA
                        , -1, -1, true, MsgTypeSec.PDTestInNoGoodCRC);
                    inValidationParam.Add(new ValidationParameters(inProParam_Step5F, new List<VoltageParameters>(), false, "Step - 5F"));

                    ProtocolParameters inProParam_PS_RDY = new ProtocolParameters
                        (MsgType.PDTestOutCC1Status6_CCDebounce1_outSnkStart4, MsgTypeSec.Source_cap, MsgTypeSec.SinkWaitCap
                        , 748, 752, false);
                    inValidationParam.Add(new ValidationParameters(inProParam_PS_RDY, new List<VoltageParameters>(), true, "Step - 5H"));

                }
                // The Step 6 time limit is the maximum DRP source duty cycle times the maximum DRP
                // period, which is the longest share of one toggle period spent as Source.
                ProtocolParameters inProParam_Step6 = new ProtocolParameters(
                            MsgType.Source_capabilities, MsgTypeSec.NA, MsgTypeSec.NA
                            , -1, PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max, false);

                PDSecTest tst_S6B = new PDSecTest("Step - 6B: PUT supplies VBUS", "");
                // Step 6B requires channel 0 VBUS to average within vSafe5V from time 0 up to
                // tCCDebounce_Max plus tVBUSON_Max, each divided by 1000 in the same way as the
                // other timing limits here.
                VoltageParameters inVoltageParam_Step8 = new VoltageParameters(
                    TestAssemblyModule.ControllerLSADCChannel.CHNL_0_VBUS
                    , tst_S6B, 0, (PDSpecLimits.tCCDebounce_Max / 1000) + PDSpecLimits.tVBUSON_Max / 1000, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max
                    , true, Functional_Volt_Validation.AVG, false);

                int outPortType = 0;
                // The tester configuration check runs now and joins the list as a finished step.
                // It is placed before Step 6, so list positions do not follow the step labels.
                PDTestResult objControllerConfig = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.None, ref outPortType);
                
                //******************************************************
                //Step 8 - Validation - Request
                //******************************************************
                inValidationParam.Add(new ValidationParameters(objControllerConfig, "Step - 8A(ii)", 7));

                #region Step - 6
                List<VoltageParameters> objList = new List<VoltageParameters>();
                objList.Add(inVoltageParam_Step8);

                // Step 6 is the last Source_capabilities entry in the list, and it is the entry
                // the FindLast lookup below uses for the start of the VCONN window.
                inValidationParam.Add(new ValidationParameters(inProParam_Step6, objList, false, "Step-6"));
                #endregion

                int iStepRxVconnRemovalIndex = inValidationParam.Count - 1;

                // Line used for both the VCONN removal check and the no-VCONN check below.
                LSADC_Channel VConnPath = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                LSADC_Channel ActiveCCPath = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true);

                // Step 10 expects the port to leave PSReady for Source_cap; the FindLast lookup
                // for the end of the VCONN window searches for this same previous/present pair.
                ProtocolParameters inProParam_Step9_1C_Accepted_Atta = new ProtocolParameters(
                               MsgType.PDTestOutCC1Status6_CCDebounce1_outSnkStart4, MsgTypeSec.PSReady, MsgTypeSec.Source_cap
                            , -1, -1, false);
                inValidationParam.Add(new ValidationParameters(inProParam_Step9_1C_Accepted_Atta, new List<VoltageParameters>(),
                    true, "Step - 10", 19));

                // Taken right after Step 10 is added, so it holds that entry's position.
                iAtt_To_Disabled = inValidationParam.Count - 1;

                // Step 11 expects an Accept between 0 and tDetach_ms. Its voltage list objList_2
                // is filled below, after the object is built: first the VCONN check if there is
                // one, then the VBUS check.
                ProtocolParameters inProParam_PSTrans = new ProtocolParameters
                    (MsgType.Accept, MsgTypeSec.NA, MsgTypeSec.NA
                    , 0, PDSpecLimits.tDetach_ms);

                List<VoltageParameters> objList_2 = new List<VoltageParameters>();
                ValidationParameters inVoltageParam_Step10_Cud =
                    new ValidationParameters(inProParam_PSTrans,
                        objList_2, false, "Step - 11", 20);
                // Only a port that sources VCONN gets a VCONN removal check; NotIdentified records
                // an error subtest on Step 11 instead, and Failed adds nothing here.
                if (IsPut_V == Status.Success)
                {
                    PDSecTest tst_S9B_VCONN = new PDSecTest("Step - 12B: PUT_V removes vconn", "");
                    VoltageParameters inVoltageParam_Step9_VCONN = null;
                    // The removal limit is scaled by 1000 like the other limits; VCONN must
                    // average between 0 and VConn_Min_V within it.
                    double dV_Conn_RemovalTime = PDSpecLimits.tVCONNOFF_Max / 1000;
                    inVoltageParam_Step9_VCONN = new VoltageParameters(
                        VConnPath, tst_S9B_VCONN, 0, dV_Conn_RemovalTime, 0, PDSpecLimits.VConn_Min_V
                        , false, Functional_Volt_Validation.AVG, false);
                    objList_2.Add(inVoltageParam_Step9_VCONN);
                }
                else if (IsPut_V == Status.NotIdentified)
                {
                    PDSecTest tst_S9B_VCONN = new PDSecTest("Step - 12B: PUT_V removes Vconn", "");
                    tst_S9B_VCONN.UpdateTestResult(TestResult.Error);
                    tst_S9B_VCONN.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    inVoltageParam_Step10_Cud.objTestResult.AddSecTest(tst_S9B_VCONN, true);
                }

                PDSecTest tst_S9C = new PDSecTest("Step - 12C: PUT removes Vbus", "");
                double dV_Bus_RemovalTime = PDSpecLimits.tVBUSOFF_Max / 1000;

                // Step 12C requires VBUS to average within vSafe0V by tVBUSOFF_Max/1000; it is
                // always the last voltage entry of Step 11.
                VoltageParameters inVoltageParam_Step10_9C = new VoltageParameters(
                    TestAssemblyModule.ControllerLSADCChannel.CHNL_0_VBUS, tst_S9C
                    , 0, dV_Bus_RemovalTime, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max
                    , false, Functional_Volt_Validation.AVG, false);
                objList_2.Add(inVoltageParam_Step10_9C);

                inValidationParam.Add(inVoltageParam_Step10_Cud);

                // Taken right after Step 11 is added, so it holds that entry's position.
                iRd_RdDetectDisabledIndex = inValidationParam.Count - 1;

                PDTestResult tstResult_DUTNotSourceVConn = new PDTestResult
                    ("PUT does not source Vconn", "");
                // A port that does not source VCONN gets an extra check that VCONN stays below
                // VConn_Min_V across the whole condition window.
                if (IsPut_V == Status.Failed)
                {
                    {
                        if (!(iStartGlobalIndex == -1))
                        {
                            // An open-ended window is closed at the last captured message; this
                            // replaced value is also what VerifyTestCase receives below.
                            if (iEndGlobalIndex == -1)
                                iEndGlobalIndex = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1;

                            // Both indexes must fall inside the captured list before they are used
                            // as indexers; otherwise the step is marked incomplete.
                            if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > Math.Max(iStartGlobalIndex, iEndGlobalIndex))
                            {
                                PDMessage PdMsgStart = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iStartGlobalIndex];
                                PDMessage PdMsgEnd = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iEndGlobalIndex];

                                LSADC_Channel path = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);

                                PDSecTest tst_VConnValidation = new PDSecTest("Vconn validation", "");
                                VoltageParameters inVoltageParam_UUT_Sends_CapVCONN = new VoltageParameters
                                    (path, tst_VConnValidation, 0, PDSpecLimits.VConn_Min_V, Functional_Volt_Validation.MAX, 0);

                                // Averages from the start message's start time over a span equal
                                // to the end message's start minus the start message's stop.
                                // Example: a start message at 1.20–1.25 and an end message at 3.25
                                // give a span of 2.00 that begins at 1.20.
                                ObjFuncHelper.ValidateAverageValue
                                    (inVoltageParam_UUT_Sends_CapVCONN, PdMsgStart.dStartTime
                                    , ((PdMsgEnd.dStartTime) - PdMsgStart.dStopTime));

                                tstResult_DUTNotSourceVConn.AddSecTest(tst_VConnValidation, true);
                            }
                            else
                            {
                                tstResult_DUTNotSourceVConn.UpdateTestResult(TestResult.Error);
                                tstResult_DUTNotSourceVConn.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                            }
                        }
                        else
                        {
                            tstResult_DUTNotSourceVConn.UpdateTestResult(TestResult.Error);
                            tstResult_DUTNotSourceVConn.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    // Added under the label Step-2 whether the check ran or was marked incomplete.
                    inValidationParam.Add(new ValidationParameters(tstResult_DUTNotSourceVConn, "Step-2", 0));
                }
                else if (IsPut_V == Status.NotIdentified)
                {
                    tstResult_DUTNotSourceVConn.UpdateTestResult(TestResult.Error);
                    tstResult_DUTNotSourceVConn.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    inValidationParam.Add(new ValidationParameters(tstResult_DUTNotSourceVConn, "Step-2", 0));
                }

                //******************************************************
                //Validation
                //******************************************************
                ObjFuncHelper.VerifyTestCase(testObj, inValidationParam, false, iStartGlobalIndex, iEndGlobalIndex);

                #region Specific Validations

                // The checks from here on read validatedMsg from list entries after VerifyTestCase
                // has run, and they reach testObj only through the final UpdateTestResult call.
                bool blnMaxPDOValidateRes = false;
                PDMessage objMaxPDOCaptureMsg = null;
                // The PDO max-current outcome, together with PD support, decides whether the Step
                // 8B VCONN check applies.
                ObjFuncHelper.CheckPDOMaxCurrent(out blnMaxPDOValidateRes, out objMaxPDOCaptureMsg);

                if (IsPut_C == Status.Failed)
                {
                    // Step 6 and Step 10 are always in the list on this path, so both FindLast
                    // calls return entries. Their messages bound the VCONN window from Step 6's
                    // start time to Step 10's stop time.
                    ValidationParameters iPSRdyValidation = inValidationParam.FindLast
                         (y => y.m_ProtocolParam != null && y.m_ProtocolParam.m_msgType == MsgType.Source_capabilities);
                    ValidationParameters iSinkPDOEvaluationValidation
                        = inValidationParam.FindLast(y => y.m_ProtocolParam != null && y.m_ProtocolParam.m_msgType == MsgType.PDTestOutCC1Status6_CCDebounce1_outSnkStart4
                        && y.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.PSReady && y.m_ProtocolParam.m_FSMPresent == MsgTypeSec.Source_cap);

                    PDTestResult objVconnRemovalValidation = null;

                    // Without both messages there is no VCONN window, and a single incomplete Step
                    // 8B error is recorded instead.
                    if (iPSRdyValidation.validatedMsg != null && iSinkPDOEvaluationValidation.validatedMsg != null)
                    {
                        bool bValidationDone = false;
                        if (blnMaxPDOValidateRes && ObjFuncHelper.bIsUUT_SupportsPD)
                        {
                            objVconnRemovalValidation = ObjFuncHelper.Validate_Vconn(
                        iPSRdyValidation.validatedMsg.dStartTime
                        ,
                        iSinkPDOEvaluationValidation.validatedMsg.dStopTime, true);
                            // The prefix keeps the step label visible in the reported test name.
                            objVconnRemovalValidation.TestName = "Step: 8B " + objVconnRemovalValidation.TestName;
                            inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "", 15));
                            bValidationDone = true;
                        }

                        // The remaining VCONN rules apply only when Step 8B did not run.
                        if (!bValidationDone)
                        {
                            // When a proprietary cable is declared, the VCONN and active-CC
                            // conductor fields decide which step applies; otherwise, only a
                            // VCONN-sourcing port is checked, as Step 10A.
                            if ((Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement
                                (USB_PD_Module_C2_Enums.PROPRIETARY_CABLE_IMPLEMENTED)
                                == Status.Success)
                            {
                                {
                                    // A VIF value that cannot be read is treated as NotIdentified.
                                    Status VConnPathSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                        GetStaticPortElement(USB_PD_Module_C2_Enums.VConnLine_2_Conductor_CM_S) ?? Status.NotIdentified;

                                    Status ActiveCCSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                        GetStaticPortElement(USB_PD_Module_C2_Enums.ActiveCCLine_2_Conductor_CM_S) ?? Status.NotIdentified;
                                    // Any unknown conductor field, or an unknown VCONN-sourcing
                                    // status, is reported as a VIF error rather than being
                                    // skipped.
                                    if ((VConnPathSupport == Status.NotIdentified
                                        || ActiveCCSupport == Status.NotIdentified) || IsPut_V == Status.NotIdentified)
                                    {
                                        if (objVconnRemovalValidation == null)
                                            objVconnRemovalValidation = new PDTestResult
                                                ("Step: 8B, 9A and 10A PUT's Vconn validation", "");

                                        objVconnRemovalValidation.UpdateTestResult(TestResult.Error);
                                        objVconnRemovalValidation.UpdateTestDesc("Step - 9: VIF field missing");

                                        inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "", 16));
                                    }
                                    else if (VConnPathSupport == Status.Success && ActiveCCSupport == Status.Success)
                                    {
                                        // The cable type decides Step 9A: a missing type is an
                                        // error, USB 2.0 skips the check, and any other type runs
                                        // it.
                                        USB_SPEED eCableType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement
                                            (USB_PD_Module_C2_Enums.TYPE_C_CABLE_TYPE) ?? USB_SPEED.NA;
                                        if (eCableType == USB_SPEED.NA)
                                        {
                                            if (objVconnRemovalValidation == null)
                                                objVconnRemovalValidation = new PDTestResult
                                                    ("Step: 9A PUT's Vconn validation", "");
                                            objVconnRemovalValidation.UpdateTestResult(TestResult.Error);
                                            objVconnRemovalValidation.UpdateTestDesc("Step - 9A: VIF field missing");

                                            inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "", 16));
                                        }
                                        else if (eCableType != USB_SPEED.USB_2_0)
                                        {
                                            objVconnRemovalValidation
                                                = ObjFuncHelper.Validate_Vconn(iPSRdyValidation.validatedMsg.dStartTime
                                                  , iSinkPDOEvaluationValidation.validatedMsg.dStopTime, true);

                                            inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "Step-9A", 16));

                                            bValidationDone = true;
                                        }
                                    }
                                    else
                                    {
                                        // Mixed conductor support, where neither field is unknown
                                        // but they are not both Success, falls back to the Step
                                        // 10A rule.
                                        if (IsPut_V == Status.Success)
                                        {
                                            objVconnRemovalValidation
                                                = ObjFuncHelper.Validate_Vconn(iPSRdyValidation.validatedMsg.dStartTime
                                                  , iSinkPDOEvaluationValidation.validatedMsg.dStopTime, true);

                                            inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "Step-10A", 17));
                                        }
                                    }
                                }

                            }
                            else
                            {
                                if (IsPut_V == Status.Success)
                                {
                                    objVconnRemovalValidation
                                        = ObjFuncHelper.Validate_Vconn(iPSRdyValidation.validatedMsg.dStartTime
                                          , iSinkPDOEvaluationValidation.validatedMsg.dStopTime, true);

                                    inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "Step-10A", 17));
                                }
                            }
                        }
                    }
                    else
                    {
                        objVconnRemovalValidation = new PDTestResult
                            ("Step: 8B,9 and 10 PUT's Vconn validation", "");

                        objVconnRemovalValidation.UpdateTestResult(TestResult.Error);
                        objVconnRemovalValidation.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);

                        inValidationParam.Add(new ValidationParameters(objVconnRemovalValidation, "Step-8B", 15));
                    }

                    // The positions recorded while the list was built pick out the Step 10 and
                    // Step 11 entries for the detach timing.
                    ValidationParameters attDeabValidationDisabled =
                        inValidationParam[iAtt_To_Disabled];
                    ValidationParameters rdRdDetectMaintainedDisabled =
                        inValidationParam[iRd_RdDetectDisabledIndex];

                    if (attDeabValidationDisabled.validatedMsg != null
                            && rdRdDetectMaintainedDisabled.validatedMsg != null)
                    {
                        // The gap between the Step 10 and Step 11 message start times, converted
                        // to ms by the multiplication below, is passed as the search span for the
                        // LSADC lookup.
                        double trdDetectStateDuration
                          = rdRdDetectMaintainedDisabled.validatedMsg.dStartTime - attDeabValidationDisabled.validatedMsg.dStartTime;
                        bool blnLookoutForCC = false;
                        trdDetectStateDuration *= 1000;
                        
                        // A return of -1 is treated as no result; blnLookoutForCC switches to
                        // log-only handling.
                        double dLookoutTimer = ObjFuncHelper.validateRp_Rd_Detect_Disabled_TimeDiff_LSADC(attDeabValidationDisabled.validatedMsg.dStartTime, trdDetectStateDuration, false, out blnLookoutForCC);
                        double dValidationDiff = -1;

                        if (!blnLookoutForCC)
                        {
                            if (dLookoutTimer != -1)
                            {
                                dValidationDiff = dLookoutTimer - attDeabValidationDisabled.validatedMsg.dStartTime;
                                dValidationDiff *= 1000;

                                // Only a difference between 0 and tDetach_ms replaces the Step 11
                                // result with Passed; outside that range the verified result
                                // stays. Example: Step 10 at 5.1000 and an LSADC event at 5.1123
                                // give 12.3 ms, which passes if tDetach_ms is at least that.
                                if (dValidationDiff <= PDSpecLimits.tDetach_ms
                                        && dValidationDiff >= 0)
                                {
                                    rdRdDetectMaintainedDisabled.objTestResult.TestResult = TestResult.Passed;
                                    rdRdDetectMaintainedDisabled.objTestResult.TestDesc = "Obtained time difference " + dValidationDiff.ToString("#0.###") + "ms";
                                }
                            }
                        }
                        else
                        {
                            // In lookout mode the difference is only written to the debug log, and
                            // no result changes.
                            dValidationDiff = dLookoutTimer - attDeabValidationDisabled.validatedMsg.dStartTime;
                            dValidationDiff *= 1000;

                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "#LS time difference " + this.ObjTestCaseDetails.TestId + ": " + dValidationDiff.ToString("#0.###") + "ms", DebLogIdentifier.None);
                        }
                    }
                }
                #endregion

                // Merges every entry into testObj, including those added after VerifyTestCase.
                ObjFuncHelper.UpdateTestResult(testObj, inValidationParam, true);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs during Configure. For each condition it waits for the tester's start marker; if
        /// data-line validation is enabled, it then drives the USB data-communication check and,
        /// when flagged, the cease check, adding those results to the condition's result object.
        /// Each marker search starts at the previous condition's marker.
        /// </summary>
        private void IterateForCableCondition()
        {
            // Search start for the next condition's marker; it only moves when a marker is found.
            int iLastStepEndMsgIndex = 0;
            int iStepCountLastgoodCrc = 0;

            PDTestResult tstResItr = tstResItr1;
            if (IsPut_C == Status.Success)
            {
                tstResItr = tstResItr4;
            }

            for (int iIter = 0; iIter < totalConditions; iIter++)
            {
                MsgTypeSec msgSpec = msgTypes[iIter];

                // Waits for this condition's marker, starting from the last position found.
                PDMessage inPDMessage_Step7_RdyDetectEnabled
                = Read_Test_State_AssertionPkt(iTestId, iLastStepEndMsgIndex, false, msgSpec, MsgType.PDTestInSrc3_CCDebounece3_inSnkStart1, 120);

                // Test names use the zero-based iteration number.
                PDTestResult tstResHSBurstDataLines = new PDTestResult();
                tstResHSBurstDataLines.TestName = "USB 2.0/3.1 data communication validation. Iteration - " + iIter.ToString();
                PDTestResult tstResFSModeCease = new PDTestResult();
                tstResFSModeCease.TestName = "USB 2.0/3.1 data communication cease. Iteration - " + iIter.ToString();

                if (inPDMessage_Step7_RdyDetectEnabled != null)
                {
                    iLastStepEndMsgIndex = inPDMessage_Step7_RdyDetectEnabled.ActualGlobalIndex;

                    if (bEnDataLinesValidation)
                    {
                        // A further AttDebDisabled marker after the condition marker starts the
                        // data-line burst check.
                        PDMessage inPDMessage_Step_VconnNotOnAtt = Read_Test_State_AssertionPkt
                            (iTestId, inPDMessage_Step7_RdyDetectEnabled.ActualGlobalIndex, false, MsgTypeSec.AttDebDisabled
                            , MsgType.PDTestInSrc3_CCDebounece3_inSnkStart1, 120);

                        if (inPDMessage_Step_VconnNotOnAtt != null)
                        {
                            iStepCountLastgoodCrc = inPDMessage_Step_VconnNotOnAtt.ActualGlobalIndex;
                            // Runs the high-speed data check into tstResHSBurstDataLines using the
                            // DUT data role for this test case, then tells the tester to resume.
                            ObjFuncHelper.Load_HighSpeedStatusForm(tstResHSBurstDataLines, ObjFuncHelper.GetDUTDataRole
                            (this.ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);

                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();

                            // The cease check is attempted only when the inherited cease flag is
                            // set; Configure clears that flag only after this method returns.
                            if (this.bEnDataLineCease_Validation)
                            {
                                // The search begins one past the burst marker, so it looks for a
                                // later AttDebDisabled packet rather than the one already
                                // consumed.
                                PDMessage inPDMessage_Step9
                                = Read_Test_State_AssertionPkt(iTestId, iStepCountLastgoodCrc + 1, true, MsgTypeSec.AttDebDisabled, MsgType.PDTestInSrc3_CCDebounece3_inSnkStart1, 120);

                                if (inPDMessage_Step9 != null)
                                {
                                    // A failed burst check fails the cease check without running
                                    // it.
                                    if (tstResHSBurstDataLines.TestResult == TestResult.Failed)
                                    {
                                        tstResFSModeCease.UpdateTestResult(TestResult.Failed);
                                        tstResFSModeCease.UpdateTestDesc("Enumeration cease fails");
                                    }
                                    else
                                    {
                                        ObjFuncHelper.Load_HighSpeedStatusForm
                                   (tstResFSModeCease, ObjFuncHelper.GetDUTDataRole(this.ObjTestCaseDetails.TestCaseEnum)
                                   , this.bEnDataLineCease_Validation, ObjTestCaseDetails.DisplayName);
                                    }

                                    // Resume is sent with true after the cease phase, whether the
                                    // form ran or was skipped.
                                    ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                }
                                else
                                {
                                    tstResFSModeCease.UpdateTestResult(TestResult.Error);
                                    tstResFSModeCease.UpdateTestDesc
                                    ("Tester message is missing to data communication cease status. Iteration - " + iIter.ToString());
                                }

                                // The cease result is added before the burst result for the same
                                // iteration.
                                tstResItr.AddTest(tstResFSModeCease);
                            }
                        }
                        else
                        {
                            tstResHSBurstDataLines.UpdateTestResult(TestResult.Error);
                            tstResHSBurstDataLines.UpdateTestDesc
                                ("Tester message is missing to start USB 2.0/3.1 data communication validation. Iteration - " + iIter.ToString());
                        }


                        tstResItr.AddTest(tstResHSBurstDataLines);
                    }
                }
                else
                {
                    // A missing condition marker sets the whole condition result to Error, and the
                    // data-line checks for that condition are skipped.
                    tstResItr.UpdateTestResult(TestResult.Error);
                    tstResItr.UpdateTestDesc(string.Format("Iteration {0} is missing", iIter));
                }

                // The single receptacle condition ends after the first pass.
                if (IsPut_C == Status.Success)
                {
                    return;
                }

                // Uses the same result rotation as Validate, so each condition's data-line results
                // land on the object that Validate fills later.
                if (iIter == 0)
                {
                    tstResItr = tstResItr2;
                }
                else if (iIter == 1)
                {
                    tstResItr = tstResItr3;
                }

            }




        }

    }
}
