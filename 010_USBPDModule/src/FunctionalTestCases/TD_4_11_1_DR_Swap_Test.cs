/*
 * Runs a USB Power Delivery data-role swap (DR_Swap) functional test against a device under test
 * whose capabilities come from a loaded VIF. The constructor reads five VIF port fields once and
 * maps any missing field to NotApplicable. Configure turns the DUT's Type-C state machine and
 * those fields into two path flags, bIs1_9 and bIs10_15. When data-line validation is enabled, it
 * then reads tester assertion packets in sequence to drive the high-speed data and data-cease
 * checks. Validate uses the same flags to build an ordered list of expected messages, DR swap
 * checks and Vconn voltage checks, verifies that list against the capture and returns the test
 * result object; since only Configure sets the flags, Configure has to run before Validate.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// A dual-role DUT can have both path flags set, and then the 1_9 branch runs before the 10_15
    /// branch in both Configure and Validate. The two branches share one packet start index in
    /// Configure and one DR swap search position in Validate, so the second branch continues where
    /// the first stopped.
    /// </summary>
    class TD_4_11_1_DR_Swap_Test : FunctionalTests
    {
        /// <summary>
        /// Selects the branch that checks the PUT transition to Attached.SNK and adds the entries
        /// labelled Step-2 to Step-11 in Validate. It starts false and only Configure sets it.
        /// </summary>
        bool bIs1_9 = false;
        /// <summary>
        /// Selects the branch that checks the PUT transition to Attached.SRC and adds the entries
        /// labelled Step-12 to Step-18 in Validate. It starts false and only Configure sets it.
        /// </summary>
        bool bIs10_15 = false;
        /// <summary>
        /// The five VIF values below are nullable, but the constructor passes each through
        /// GetNoneStatus. After construction they are therefore never null, and a missing VIF field
        /// reads as NotApplicable.
        /// </summary>
        Status? canBeHost = null;
        Status? canBeDevice = null;
        Status? drSwapDFP = null;
        Status? drSwapUFP = null;
        /// <summary>
        /// Gates the whole test. Expected enables the path logic, NotAsExpected reports that PD
        /// support is not YES, and any other value is treated as a VIF field that was not filled
        /// in.
        /// </summary>
        Status? pdSupport = null;

        /// <summary>
        /// The VIF fields are read here, once per test object, so a VIF changed after construction
        /// does not affect this instance. Only Type_C_Port_On_Hub is read later, inside Validate.
        /// </summary>
        public TD_4_11_1_DR_Swap_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi,
            FunctionalHelper objFunHelper) :
             base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Both data-line checks start enabled. Configure clears bEnDataLinesValidation at the
            // end of its try block, whichever path it took.
            bEnDataLineCease_Validation = true;
            bEnDataLinesValidation = true;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
            canBeHost = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EN_USB_Data_Host_CBL);
            // Mapping null to NotApplicable lets every later check tell a missing field
            // (NotApplicable) apart from a field set to NO (NotAsExpected). The same mapping
            // follows each read below.
            canBeHost = GetNoneStatus(canBeHost);
            canBeDevice = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EN_USB_Data_Device_CBL);
            canBeDevice = GetNoneStatus(canBeDevice);
            drSwapDFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EN_DR_Swap_DFP);
            drSwapDFP = GetNoneStatus(drSwapDFP);
            drSwapUFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EN_DR_Swap_UFP);
            drSwapUFP = GetNoneStatus(drSwapUFP);
            pdSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EN_PD_support);
            pdSupport = GetNoneStatus(pdSupport);
        }

        /// <summary>
        /// Returns false, leaving a result and description on the test result object, when the VIF
        /// is not loaded, when PD support is not Expected, or when neither path applies. Otherwise
        /// it runs the base configuration and the optional data-line packet reads, and returns
        /// true. Exceptions are rethrown to the caller.
        /// </summary>
        public override bool Configure()
        {
            bool retValue = true;
            // Every halt-state read below reports into this one object, and every cease read
            // reports into hsDataStoppedResult. The test therefore adds at most one entry of each
            // kind, however many reads run.
            TestCaseHelper.PDTestResult highSpeedResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None)
            {
                TestName = "USB 2.0/3.1 data communication validation"
            };
            /*For Data line Cease Validation*/
            TestCaseHelper.PDTestResult hsDataStoppedResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None)
            {
                TestName = "USB 2.0/3.1 data communication cease",
            };
            // The flag reset and the AddTest calls at the end of this block run on every path that
            // does not throw, including the VIF-not-loaded and not-applicable exits.
            try
            {
               
                // With no VIF loaded, the flags stay false and no packets are read. Configure
                // returns false with a Blocking result carrying the helper's VIF error text.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Blocking);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    retValue = false;
                }
                else
                {
                    // Path selection uses the DUT's Type-C state machine together with the DR swap
                    // support fields. A UFP or DRD DUT that supports DR swap as UFP takes the
                    // 10_15 path, and a DFP or DRD DUT that supports it as DFP takes the 1_9 path.
                    if (pdSupport == Status.Expected)
                    {
                        if ((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP
                            || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRD)
                            && drSwapUFP == Status.Expected)
                        {
                            bIs10_15 = true;
                        }

                        if ((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP
                            || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRD)
                            && drSwapDFP == Status.Expected)
                        {
                            bIs1_9 = true;
                        }
                        // For a plain UFP or DFP DUT that can act as both USB host and USB device,
                        // the matching path is enabled even if its DR swap field was not Expected.
                        if (canBeHost == Status.Expected && canBeDevice == Status.Expected)
                        {
                            if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP)
                                bIs10_15 = true;
                            else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP)
                                bIs1_9 = true;
                        }
                        // This DRD override narrows the result to a single path when the DUT has
                        // only one data role. For example, DRD with both DR swap fields Expected,
                        // canBeHost Expected and canBeDevice NotAsExpected first sets both flags,
                        // then ends with bIs1_9 true and bIs10_15 false.
                        if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRD)
                        {
                            if (canBeHost == Status.Expected && canBeDevice == Status.NotAsExpected)
                            {
                                bIs1_9 = true;
                                bIs10_15 = false;
                            }
                            else if (canBeHost == Status.NotAsExpected && canBeDevice == Status.Expected)
                            {
                                bIs10_15 = true;
                                bIs1_9 = false;
                            }
                        }
                    }
                    else
                    {
                        // NO in the VIF is a test outcome (NotAsExpected), while a missing field
                        // blocks the test. In both cases the flags are left untouched, so the
                        // neither-path check below also runs and updates the result object again.
                        if (pdSupport == Status.NotAsExpected)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotAsExpected);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD support is not set to YES");
                            retValue = false;
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Blocking);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field PD support is not updated properly");
                            retValue = false;
                        }

                    }
                    // This check is reached after the pdSupport else-branch as well, because the
                    // flags are only set inside the Expected branch.
                    if (!bIs1_9 && !bIs10_15)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotAsExpected);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF fields are not as expected");
                        retValue = false;
                    }
                    else
                    {
                        // The test case enum value is offset by 254 to get the index passed to
                        // every assertion-packet read. For example, an enum value of 300 gives
                        // index 46.
                        int index = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                        // The base configuration runs only when at least one path applies, after
                        // the flags are final, and before any packet is read.
                        base.Configure();
                        /*For Data line validation*/
                        if (bEnDataLinesValidation)
                        {
                            // Recomputed with the same formula, so it holds the same value as
                            // above.
                            index = (int)ObjTestCaseDetails.TestCaseEnum - 254;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Streamer start : " + DateTime.Now.ToString());
                            // Stores the current protocol capture index on the helper before the
                            // first assertion packet is read.
                            ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
                            // Each successful read below moves this past the packet it found, so
                            // the next read cannot match the same packet. The two reads in the
                            // drSwapDFP block are the only ones that leave it unchanged.
                            int startPktIndex = 0;
                            // The first read of each branch depends on the DUT's data role before
                            // the swap. A host-capable DUT is read for a halt-state packet, which
                            // starts the high-speed data form; otherwise a cease packet is read,
                            // which starts the data-cease form.
                            if (bIs1_9)
                            {
                                if (canBeHost == Status.Expected)
                                {
                                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet");
                                    // The third argument is false for halt-state reads and true
                                    // for cease reads. Every read in this method uses an SOP
                                    // message of type EN_B8_B8_SOP and a final argument of 120.
                                    SelvaDex.PDMessage msgReceived_Halt = Read_Test_State_AssertionPkt(index, startPktIndex, false,
                                            MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP, 120);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): "
                                        + DateTime.Now.ToString());
                                    if (msgReceived_Halt != null)
                                    {
                                        // If the halt packet's ActualGlobalIndex is 40, the next
                                        // read starts at packet 41.
                                        startPktIndex = msgReceived_Halt.ActualGlobalIndex + 1;
                                        ObjFuncHelper.Load_HighSpeedStatusForm(highSpeedResult, true, false, ObjTestCaseDetails.DisplayName);
                                        // Tester execution resumes only after the high-speed
                                        // status form has been loaded for this packet.
                                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();
                                    }
                                    else
                                    {
                                        // A missing packet leaves startPktIndex where it was, so
                                        // the next read searches from the same position. The step
                                        // number in the description shows which read failed.
                                        highSpeedResult.UpdateTestResult(TestResult.Blocking);
                                        highSpeedResult.UpdateTestDesc("Step-7D(i): Tester message is missing to start USB 2.0/3.1 data communication validation");
                                    }
                                }
                                else
                                {
                                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet");
                                    SelvaDex.PDMessage msgReceived_Cease = Read_Test_State_AssertionPkt(index, startPktIndex,
                                            true, MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP,
                                            120);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Stop of check for assertion message (data lines validation - To cease state): "
                                        + DateTime.Now.ToString());
                                    if (msgReceived_Cease != null)
                                    {
                                        startPktIndex = msgReceived_Cease.ActualGlobalIndex + 1;
                                        ObjFuncHelper.Load_HighSpeedStatusForm(hsDataStoppedResult, true, true, ObjTestCaseDetails.DisplayName);
                                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                    }
                                    else
                                    {
                                        hsDataStoppedResult.UpdateTestResult(TestResult.Blocking);
                                        hsDataStoppedResult.UpdateTestDesc("Step-7E(i): Tester message is missing for data communication cease status");
                                    }
                                }
                                // After the DR swap the DUT is checked in its other data role. A
                                // device-capable DUT gets the halt-state read and the others get
                                // the cease read. Both reuse the sub-results from the first read.
                                if (drSwapUFP == Status.Expected)
                                {
                                    if (canBeDevice == Status.Expected)
                                    {
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet");
                                        SelvaDex.PDMessage msgReceived_Halt = Read_Test_State_AssertionPkt(index, startPktIndex,
                                                false, MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP,
                                                120);
                                        if (msgReceived_Halt != null)
                                        {
                                            startPktIndex = msgReceived_Halt.ActualGlobalIndex + 1;
                                            ObjFuncHelper.Load_HighSpeedStatusForm(highSpeedResult, true, false, ObjTestCaseDetails.DisplayName);
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();
                                        }
                                        else
                                        {
                                            highSpeedResult.UpdateTestResult(TestResult.Blocking);
                                            highSpeedResult.UpdateTestDesc("Step-8b(ii): Tester message is missing to start USB 2.0/3.1 data communication validation");
                                        }
                                    }
                                    else
                                    {
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet");
                                        SelvaDex.PDMessage msgReceived_Cease = Read_Test_State_AssertionPkt(index, startPktIndex,
                                            true, MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP,
                                            120);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Stop of check for assertion message (data lines validation - To cease state): "
                                            + DateTime.Now.ToString());
                                        if (msgReceived_Cease != null)
                                        {
                                            startPktIndex = msgReceived_Cease.ActualGlobalIndex + 1;
                                            ObjFuncHelper.Load_HighSpeedStatusForm(hsDataStoppedResult, true, true, ObjTestCaseDetails.DisplayName);
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                        }
                                        else
                                        {
                                            hsDataStoppedResult.UpdateTestResult(TestResult.Blocking);
                                            hsDataStoppedResult.UpdateTestDesc("Step-8b(iii): Tester message is missing for data communication cease status");
                                        }
                                    }
                                }

                            }
                            // This branch can follow the 1_9 branch in the same call, and then it
                            // starts from the packet index that the 1_9 reads left behind.
                            if (bIs10_15)
                            {
                                // Mirrors the 1_9 branch with the roles reversed: device
                                // capability selects the halt read here, and host capability
                                // selects it in the drSwapDFP block below.
                                if (canBeDevice == Status.Expected)
                                {
                                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt state assertion packet");
                                    SelvaDex.PDMessage msgReceived_Halt = Read_Test_State_AssertionPkt(index, startPktIndex,
                                            false, MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP,
                                            120);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Stop of check for assertion message (data lines validation - To halt state): "
                                        + DateTime.Now.ToString());
                                    if (msgReceived_Halt != null)
                                    {
                                        startPktIndex = msgReceived_Halt.ActualGlobalIndex + 1;
                                        ObjFuncHelper.Load_HighSpeedStatusForm(highSpeedResult, true, false, ObjTestCaseDetails.DisplayName);
                                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();
                                    }
                                    else
                                    {
                                        highSpeedResult.UpdateTestResult(TestResult.Blocking);
                                        highSpeedResult.UpdateTestDesc("Step-15D(i): Tester message is missing to start USB 2.0/3.1 data communication validation");
                                    }
                                }
                                else
                                {
                                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet");
                                    SelvaDex.PDMessage msgReceived_Cease = Read_Test_State_AssertionPkt(index, startPktIndex,
                                            true, MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP,
                                            120);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Stop of check for assertion message (data lines validation - To cease state): "
                                        + DateTime.Now.ToString());
                                    if (msgReceived_Cease != null)
                                    {
                                        startPktIndex = msgReceived_Cease.ActualGlobalIndex + 1;
                                        ObjFuncHelper.Load_HighSpeedStatusForm(hsDataStoppedResult, true, true, ObjTestCaseDetails.DisplayName);
                                        ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                    }
                                    else
                                    {
                                        hsDataStoppedResult.UpdateTestResult(TestResult.Blocking);
                                        hsDataStoppedResult.UpdateTestDesc("Step-15E(i): Tester message is missing for data communication cease status");
                                    }
                                }
                                // These two reads also start from startPktIndex, and they do
                                // not advance it.
                                if (drSwapDFP == Status.Expected)
                                {
                                    if (canBeHost == Status.Expected)
                                    {
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read halt indication assertion packet");
                                        SelvaDex.PDMessage msgReceived_Halt = Read_Test_State_AssertionPkt(index, startPktIndex, false,
                                            MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP, 120);
                                        if (msgReceived_Halt != null)
                                        {
                                            ObjFuncHelper.Load_HighSpeedStatusForm(highSpeedResult, true, false, ObjTestCaseDetails.DisplayName);
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();
                                        }
                                        else
                                        {
                                            highSpeedResult.UpdateTestResult(TestResult.Blocking);
                                            highSpeedResult.UpdateTestDesc("Step-16b(ii): Tester message is missing to start USB 2.0/3.1 data communication validation");
                                        }
                                    }
                                    else
                                    {
                                        ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Read cease indication assertion packet");
                                        SelvaDex.PDMessage msgReceived_Cease = Read_Test_State_AssertionPkt(index, startPktIndex,
                                            true, MsgTypeSec.EN_SOP, MsgType.EN_B8_B8_SOP,
                                            120);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Stop of check for assertion message (data lines validation - To cease state): "
                                            + DateTime.Now.ToString());
                                        if (msgReceived_Cease != null)
                                        {
                                            ObjFuncHelper.Load_HighSpeedStatusForm(hsDataStoppedResult, true, true, ObjTestCaseDetails.DisplayName);
                                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation(true);
                                        }
                                        else
                                        {
                                            hsDataStoppedResult.UpdateTestResult(TestResult.Blocking);
                                            hsDataStoppedResult.UpdateTestDesc("Step-16b(iii): Tester message is missing for data communication cease status");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                /*For Data line Cease Validation*/
                bEnDataLinesValidation = false;
                //NotApplicable
                if (highSpeedResult.TestResult != TestResult.NotApplicable)
                    ObjTestCaseDetails.TestResultObject.AddTest(highSpeedResult);
                // A sub-result is added only when its TestResult is not NotApplicable. Because
                // every halt read shares highSpeedResult and every cease read shares
                // hsDataStoppedResult, the report gets at most one entry of each kind, added after
                // all reads have finished.
                if (hsDataStoppedResult.TestResult != TestResult.NotApplicable)
                    ObjTestCaseDetails.TestResultObject.AddTest(hsDataStoppedResult);
            }
            catch (Exception)
            {
                // The exception is rethrown with its original stack trace, so the caller handles
                // it and the value set here is never returned.
                retValue = false;
                throw;
            }
            return retValue;
        }
        /// <summary>
        /// Performing Test Case functional verification.
        /// Perform DR swap validation.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Each ValidationParameters entry has a step label and a number, and the numbers rise
            // with the steps. The Vconn entries added after VerifyTestCase (7 and 15) fall between
            // the others when the list is re-arranged at the end.
            List<ValidationParameters> expValues = new List<ValidationParameters>();
            try
            {
                // Despite its name, this holds the list index of the last 10_15 message entry and
                // is used as an index below. It stays 0 when the 10_15 path is not taken.
                int eMarkFailCnt = 0;
                // Without a VIF, the expected list stays empty and the result is set to Blocking,
                // but the final UpdateTestResult call still runs.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Blocking);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                }
                else
                {
                    // Read here rather than in the constructor, and mapped the same way, so a
                    // missing field becomes NotApplicable.
                    Status? isPortOnHub = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EN_Type_C_Port_On_Hub);
                    isPortOnHub = GetNoneStatus(isPortOnHub);
                    // The value returned by each Validate_DR_Swap call is fed into the next one,
                    // chaining the DR swap searches across both paths.
                    int itr_MsgRcvdBeforeDrSwap = 0;
                    // Index of the DR_Swap-then-SNK_Cap entry whose validated message ends the
                    // PUT_R Vconn window. It is set only on the 1_9 path.
                    int CaptureIdx_Vconn_PUT_R = 0;
                    SelvaDex.PDMessage msgReceivedBeforeDrSwap_PUT_R = null;
                    SelvaDex.PDMessage msgReceivedSnkRdy_2ndDrSwap = null;
                    if (bIs1_9)
                    {
                        // Each ProtocolParameters names a message type, the primary message and
                        // the message expected next. This one expects SNK_Cap followed by GoodCRC.
                        ProtocolParameters msg_SNK_Cap = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_SNK_Cap, MsgTypeSec.EN_GoodCRC);
                        expValues.Add(new ValidationParameters(msg_SNK_Cap, new List<VoltageParameters>(), true, "Step-2", 3));
                        ProtocolParameters msg_Goodcrc = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_GoodCRC, MsgTypeSec.EN_PS_RDY);
                        List<VoltageParameters> vParam = new List<VoltageParameters>();
                        TestCaseHelper.PDSecTest attachPut = new TestCaseHelper.PDSecTest("PUT transition to Attached.SNK");

                        // The limits are divided by 1000.0, giving seconds when they are stored in
                        // milliseconds. For example, limits of 200 and 200 give 0.4.
                        double stop_Vconn_time = (PDSpecLimits.tDRPTry_Max + PDSpecLimits.tCCDebounce_Max) / 1000.0;
                        LSADC_Channel vConnChlFrPutR = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
                        // The Attached.SNK sub-test checks the selected Vconn or active CC line
                        // against the window from vRd_Default_Min to vRd_3A5V_Max.
                        VoltageParameters voltageParam = new VoltageParameters(vConnChlFrPutR, attachPut,
                                                stop_Vconn_time, 0, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max);
                        vParam.Add(voltageParam);
                        expValues.Add(new ValidationParameters(msg_Goodcrc, vParam, true, "Step-5", 4));
                        // PS_RDY must be followed by DR_Swap, with timing bounded by
                        // tCCDebounce_Min below and tCCDebounce_Max plus tVBUSON_Max above. For
                        // example, with limits 100, 200 and 275, the window runs from 100 to 475.
                        ProtocolParameters msg_Inital_Src_PdRdy = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_PS_RDY, MsgTypeSec.EN_DR_Swap, PDSpecLimits.tCCDebounce_Min, (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max));
                        expValues.Add(new ValidationParameters(msg_Inital_Src_PdRdy, new List<VoltageParameters>(), true, "Step-6", 5));
                        // Always true when the flags came from Configure, which sets them only
                        // when pdSupport is Expected.
                        if (pdSupport == Status.Expected)
                        {
                            TestCaseHelper.PDTestResult drSwapAccept_1st = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None);
                            drSwapAccept_1st.TestName = "DR swap validation";
                            // Fills drSwapAccept_1st and, through the ref argument, the message
                            // that the later PUT_R Vconn check uses as its start time.
                            itr_MsgRcvdBeforeDrSwap = ObjFuncHelper.Validate_DR_Swap(drSwapAccept_1st, itr_MsgRcvdBeforeDrSwap, ref msgReceivedBeforeDrSwap_PUT_R, out _);
                            expValues.Add(new ValidationParameters(drSwapAccept_1st, "Step-8", 6));
                            SelvaDex.PDMessage msgReceivedSourceCap_PUT_R = null;
                            if (drSwapUFP == Status.Expected)
                            {
                                TestCaseHelper.PDTestResult drSwapAccept_Hub_1st = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None);
                                drSwapAccept_Hub_1st.TestName = "DR swap validation";
                                // On a hub port the hub DR swap result is marked Passed before
                                // validation, and a missing hub field marks it Blocking. When the
                                // field is NO, the result is left for Validate_DR_Swap alone to
                                // fill.
                                if (isPortOnHub != Status.NotAsExpected)
                                {
                                    if (isPortOnHub == Status.Expected)
                                    { drSwapAccept_Hub_1st.UpdateTestResult(TestResult.Passed); drSwapAccept_Hub_1st.UpdateTestDesc("Type_C_Port_On_Hub set to YES"); }
                                    else
                                    { drSwapAccept_Hub_1st.UpdateTestResult(TestResult.Blocking); drSwapAccept_Hub_1st.UpdateTestDesc("Type_C_Port_On_Hub field value is not updated"); }
                                }
                                itr_MsgRcvdBeforeDrSwap = ObjFuncHelper.Validate_DR_Swap(drSwapAccept_Hub_1st, itr_MsgRcvdBeforeDrSwap, ref msgReceivedSourceCap_PUT_R, out _);
                                expValues.Add(new ValidationParameters(drSwapAccept_Hub_1st, "Step-10", 8));
                            }
                        }
                        // Passing -1, -1 and false drops the timing limits used by the PS_RDY
                        // entry above. This entry's validated message later marks the end of the
                        // PUT_R Vconn window.
                        ProtocolParameters msg_SourcePdRdy = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_DR_Swap, MsgTypeSec.EN_SNK_Cap, -1, -1, false);
                        expValues.Add(new ValidationParameters(msg_SourcePdRdy, new List<VoltageParameters>(), true, "Step-11", 9));
                        // Captures the index of the entry just added, before any later Add changes
                        // Count.
                        CaptureIdx_Vconn_PUT_R = expValues.Count - 1;
                    }
                    int itrForMsgRcvdSnkCap_1stDrSwap = 0;
                    SelvaDex.PDMessage msgReceivedSourceCap_PUT_V = null;
                    if (bIs10_15)
                    {
                        ///Procedure only for Device. 
                        ProtocolParameters msg_Inital_Src_Cap = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_SNK_Cap, MsgTypeSec.EN_Accept);
                        expValues.Add(new ValidationParameters(msg_Inital_Src_Cap, new List<VoltageParameters>(), true, "Step-12", 10));
                        // An EN_Command_B15 Misc/Misc entry carries the Attached.SRC Vconn voltage
                        // check for Step-12.
                        ProtocolParameters msg_Goodcrc = new ProtocolParameters(MsgType.EN_Command_B15, MsgTypeSec.EN_Misc, MsgTypeSec.EN_Misc);
                        List<VoltageParameters> vParam = new List<VoltageParameters>();
                        TestCaseHelper.PDSecTest attachPut = new TestCaseHelper.PDSecTest("PUT transition to Attached.SRC");
                        // This uses tDRP_Max instead of tCCDebounce_Max. For example, 200 and 100
                        // give 0.3.
                        double stop_Vconn_time = (PDSpecLimits.tDRPTry_Max + PDSpecLimits.tDRP_Max) / 1000.0;    //Do the Vconn validation with this time
                        LSADC_Channel vConnChlFrPutR = ObjFuncHelper.GetVconn_or_ActiveCC_Line(true, false);
                        VoltageParameters voltageParam = new VoltageParameters(vConnChlFrPutR, attachPut,
                                                0, stop_Vconn_time, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max);
                        vParam.Add(voltageParam);
                        expValues.Add(new ValidationParameters(msg_Goodcrc, vParam, true, "Step-12", 11));
                        ProtocolParameters msg_GoodCrc = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_Accept, MsgTypeSec.EN_SRC_Cap);
                        expValues.Add(new ValidationParameters(msg_GoodCrc, new List<VoltageParameters>(), true, "Step-13", 12));
                        ProtocolParameters msg_Inital_Snk_Cap = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_SRC_Cap, MsgTypeSec.EN_Request);
                        expValues.Add(new ValidationParameters(msg_Inital_Snk_Cap, new List<VoltageParameters>(), true, "Step-13", 13));
                        // Index of the SRC_Cap-then-Request entry. Its validated message sets the
                        // old Vconn sample time and the start of the capture window in the PUT_V
                        // check.
                        itrForMsgRcvdSnkCap_1stDrSwap = expValues.Count - 1;
                        if (pdSupport == Status.Expected)
                        {
                            TestCaseHelper.PDTestResult drSwapAccept_1st = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None);
                            drSwapAccept_1st.TestName = "DR swap validation";
                            // The ref argument receives the message that the PUT_V check samples
                            // 30 ms after. The out argument receives the Source_Capabilities
                            // message whose Vconn level must stay above VConn_Min_V.
                            itr_MsgRcvdBeforeDrSwap = ObjFuncHelper.Validate_DR_Swap(drSwapAccept_1st, itr_MsgRcvdBeforeDrSwap, ref msgReceivedSnkRdy_2ndDrSwap, out msgReceivedSourceCap_PUT_V);
                            expValues.Add(new ValidationParameters(drSwapAccept_1st, "Step-14", 14));

                            SelvaDex.PDMessage msgReceivedSourceCap_PUT_R = null;
                            if (drSwapDFP == Status.Expected)
                            {

                                TestCaseHelper.PDTestResult drSwapAccept_Hub_1st = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None);
                                drSwapAccept_Hub_1st.TestName = "DR swap validation";
                                if (isPortOnHub != Status.NotAsExpected)
                                {
                                    if (isPortOnHub == Status.Expected)
                                    { drSwapAccept_Hub_1st.UpdateTestResult(TestResult.Passed); drSwapAccept_Hub_1st.UpdateTestDesc("Type_C_Port_On_Hub set to YES"); }
                                    else
                                    { drSwapAccept_Hub_1st.UpdateTestResult(TestResult.Blocking); drSwapAccept_Hub_1st.UpdateTestDesc("Type_C_Port_On_Hub field value is not updated"); }
                                }
                                // When both paths run, this search continues from the position
                                // left by every earlier DR swap search.
                                itr_MsgRcvdBeforeDrSwap = ObjFuncHelper.Validate_DR_Swap(drSwapAccept_Hub_1st, itr_MsgRcvdBeforeDrSwap, ref msgReceivedSourceCap_PUT_R, out _);
                                expValues.Add(new ValidationParameters(drSwapAccept_Hub_1st, "Step-18", 16));
                            }
                        }
                        ProtocolParameters msg_Src_Initial_Ready = new ProtocolParameters(MsgType.EN_Data_B4_B0_SRGN, MsgTypeSec.EN_Request, MsgTypeSec.EN_SNK_Cap, -1, -1, false);
                        // The closing Request-then-SNK_Cap entry, with no timing limits. Its index
                        // is kept in eMarkFailCnt.
                        expValues.Add(new ValidationParameters(msg_Src_Initial_Ready, new List<VoltageParameters>(), true, "", 20)); //Last valid  message
                        eMarkFailCnt = expValues.Count - 1;
                    }
                    // Matches the expected list against the capture. The Vconn entries appended
                    // after this call bring their own results and are not part of the matching.
                    ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, expValues, false);
                    if (bIs1_9 && pdSupport == Status.Expected)
                    {
                        // The PUT_R check runs only when the inherited IsPut_C value is
                        // NotAsExpected.
                        if (IsPut_C == Status.NotAsExpected)
                        {
                            TestCaseHelper.PDTestResult vconnValResult = new TestCaseHelper.PDTestResult("PUT_R should not source vconn", "");
                            // Both ends of the window must have been captured. Otherwise the
                            // result is Blocking and asks for a rerun, because no Vconn window can
                            // be formed.
                            if (msgReceivedBeforeDrSwap_PUT_R != null && expValues[CaptureIdx_Vconn_PUT_R].validatedMsg != null)
                            {
                                double startTime = msgReceivedBeforeDrSwap_PUT_R.dStartTime;        //Make sure PUT_R should not source vconn before enters to attached.SNK state
                                double stopTime = expValues[CaptureIdx_Vconn_PUT_R].validatedMsg.dStartTime;
                                // The window runs from the message found during the first DR swap
                                // search to the validated DR_Swap-then-SNK_Cap message. The
                                // returned result replaces the one created above.
                                vconnValResult = ObjFuncHelper.Validate_Vconn(startTime, stopTime, false);
                            }
                            else
                            {
                                vconnValResult.UpdateTestResult(TestResult.Blocking);
                                vconnValResult.UpdateTestDesc("Incomplete capture, please rerun the test case");
                            }
                            expValues.Add(new ValidationParameters(vconnValResult, "Step-7", 7));
                        }
                    }
                    if (bIs10_15 && pdSupport == Status.Expected)
                    {
                        /*At end of DR swap, VConn has to be maintain by PUT_V*/
                        if (IsPut_V == Status.Expected)
                        {
                            TestCaseHelper.PDTestResult vconnValResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.None)
                            {
                                TestName = "PUT_V continues to source Vconn"
                            };
                            // The check needs the message after the second DR swap, the closing
                            // entry's validated message and the Source_Capabilities message. If
                            // any of them is missing, the result is Blocking.
                            if (msgReceivedSnkRdy_2ndDrSwap != null && expValues[eMarkFailCnt].validatedMsg != null && msgReceivedSourceCap_PUT_V != null)
                            {
                                // Seconds, so the new Vconn sample is taken 30 ms after the
                                // message found by the second DR swap search.
                                double WaitForVConn = 0.03;
                                LSADC_Channel vConnChlFrPut = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false, false);
                                //PUT_V should maintain atleast till this time
                                var iNewValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)vConnChlFrPut, msgReceivedSnkRdy_2ndDrSwap.dStartTime + WaitForVConn);
                                var IOldValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)vConnChlFrPut, expValues[itrForMsgRcvdSnkCap_1stDrSwap].validatedMsg.dStartTime);
                                // This is the absolute difference between the two samples. For
                                // example, 4.9 V and 5.1 V give 0.2 V, which is within the 0.3 V
                                // tolerance.
                                double vConnDiff = Math.Max(iNewValue, IOldValue) - Math.Min(iNewValue, IOldValue);
                                // A single sample at the Source_Capabilities message start,
                                // compared against VConn_Min_V below.
                                double IvariationCheck = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)vConnChlFrPut, msgReceivedSourceCap_PUT_V.dStartTime);
                                double testTol = 300e-3;
                                // Passes only when the voltage moved by no more than 300 mV and the
                                // sample at the Source_Capabilities message is above VConn_Min_V.
                                // Any other outcome is a Warning, not a failure.
                                if (vConnDiff > testTol || IvariationCheck <= PDSpecLimits.VConn_Min_V)
                                {
                                    vconnValResult.UpdateTestResult(TestResult.Warning);
                                    vconnValResult.UpdateTestDesc("VConn voltage varies during DR_Swap");
                                }
                                else vconnValResult.UpdateTestResult(TestResult.Passed);
                                // The reported capture window spans from the SRC_Cap-then-Request
                                // message to 30 ms after the message found by the second DR swap
                                // search, matching the two samples compared above.
                                vconnValResult.dStartCapTime = expValues[itrForMsgRcvdSnkCap_1stDrSwap].validatedMsg.dStartTime;
                                vconnValResult.dStopCapTime = msgReceivedSnkRdy_2ndDrSwap.dStartTime + WaitForVConn;
                            }
                            else
                            {
                                vconnValResult.UpdateTestResult(TestResult.Blocking);
                                vconnValResult.UpdateTestDesc("Incomplete capture, please rerun the test case");
                            }

                            expValues.Add(new ValidationParameters(vconnValResult, "Step-15", 15));
                        }
                    }
                }
            }
            catch (Exception eVal)
            {
                // The exception is logged and not rethrown, so the entries added so far are still
                // ordered and written into the result object below.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(eVal);
            }
            /*Re-Arrange the order of result*/
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, expValues, true);
            // The returned object is the test case's shared result object, which UpdateTestResult
            // has just updated from expValues.
            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// The out parameters have the same names as the bIs1_9 and bIs10_15 fields and hide them
        /// inside this method. Calling it returns the flags to the caller and leaves the fields
        /// unchanged.
        /// </summary>
        public void ApplicabilityChecks(out bool bIs1_9, out bool bIs10_15)
        {
            bIs10_15 = false;
            bIs1_9 = false;
            try
            {
                // Unlike Configure, a pdSupport of NotAsExpected also enables a path here, as long
                // as the state machine matches.
                if ((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP
                    || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRD)
                    && (drSwapUFP == Status.Expected || pdSupport == Status.NotAsExpected))
                {
                    bIs10_15 = true;
                }

                if ((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP
                    || ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRD)
                    && (drSwapDFP == Status.Expected || pdSupport == Status.NotAsExpected))
                {
                    bIs1_9 = true;
                }
                if (canBeHost == Status.Expected && canBeDevice == Status.Expected)
                {
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.UFP)
                        bIs10_15 = true;
                    else if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DFP)
                        bIs1_9 = true;
                }
                // A DRD DUT that is both host and device capable gets both flags, and a
                // single-role DRD DUT gets its matching flag. Earlier flags are never cleared
                // here, unlike in Configure.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRD)
                {
                    if (canBeHost == Status.Expected && canBeDevice == Status.NotAsExpected)
                    {
                        bIs1_9 = true;
                    }
                    else if (canBeHost == Status.NotAsExpected && canBeDevice == Status.Expected)
                    {
                        bIs10_15 = true;
                    }
                    else if (canBeHost == Status.Expected && canBeDevice == Status.Expected)
                    {
                        bIs1_9 = true;
                        bIs10_15 = true;
                    }
                }
                else
                {
                    // Any DUT that is not DRD gets a NotAsExpected "not applicable" result, even
                    // when the checks above set one of the flags.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotAsExpected);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test is not applicable");
                }
            }
            catch (Exception eVal)
            {
                // The exception is logged and swallowed, so the caller gets whatever flags were
                // set before it.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(eVal);
            }
        }
        /// <summary>
        /// Returns the value unchanged unless it is null, in which case it returns NotApplicable.
        /// The constructor and Validate use it on every VIF field they read.
        /// </summary>
        private static Status? GetNoneStatus(Status? canBeHost)
        {
            if (canBeHost == null)
                canBeHost = Status.NotApplicable;
            return canBeHost;
        }
    }
}
