/*
 * Runs a Type-C sink power test for a device under test configured as a sink or dual-role port. It
 * starts a tester run, checks bus current after USB enumeration, then checks averaged VBUS current
 * around a sequence of expected Type-C state and Rp transitions found in the captured traffic.
 * Configure goes first: it reads the VIF fields the later checks depend on, starts the streamer
 * and the tester run, and performs the enumeration-based checks when data lines are enabled.
 * Validate then builds the ordered list of expected transitions and records their positions in
 * index fields. Validate_Vbus_Current reads those positions to anchor each current window, and
 * every window is judged by Validate_VbusI_Step.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_10_1_Sink_Power_Sub_States_Test : FunctionalTests
    {
        /// <summary>
        /// Positions in listValidationParameter of the transitions whose validated messages mark
        /// the start or end of a current window. Validate sets them and Validate_Vbus_Current reads
        /// them, so Validate_Vbus_Current is only meaningful after Validate has filled the list.
        /// </summary>
        int iStep4Index;
        int iStep6Index;
        int iStep8Index;
        int iStep10Index;
        int iStep12Index;
        int iStep14Index;
        int iStep16Index;
        int iStep20Index;
        /// <summary>
        /// Position of the third entry, the first ATTACHWAIT_SRC to ATTACHED_SRC transition, which
        /// is index 2. It is used as the start of the first current window when the device is not
        /// PD 2.0 compliant, and it is also listed in FailIndex.
        /// </summary>
        int iStep2BIndex;
        int iStep18Index;
        int iStep22Index;
        List<double> lstSuspendTime = null;
        /// <summary>
        /// Nullable VIF values, so that a missing field can be told apart from a real value. The
        /// later checks treat null as missing and report it that way.
        /// </summary>
        Status? selCanBeDevice = null;
        USB_SPEED? usbDevSpeed = null;
        Type_C_Power_SRC? iType_C_Pow_Src = null;
        /// <summary>
        /// Tri-state result of the MaxPower check for the current iteration: -1 means unknown, 0
        /// means the reported MaxPower is zero, and 1 means it is positive. Configure resets it to
        /// -1 at the end of every iteration.
        /// </summary>
        double dbmaxPower = -1;
        List<ValidationParameters> listValidationParameter = null;
        /// <summary>
        /// Copied from ModuleHelper in VIFRequirement. Together with bIsDataEnumerationAutomated it
        /// selects between the operator prompt and the automated enumeration check.
        /// </summary>
        bool bIsHSAutoVal = false;
        /// <summary>
        /// Indices of the entries in listValidationParameter that are handed to UpdateTestResToFail
        /// after validation. Validate adds three: iStep2BIndex, iStep18Index and iStep22Index.
        /// </summary>
        List<int> FailIndex = null;
        /// <summary>
        /// Data-line validation is enabled only when the VIF Can_Be_Device field is both readable
        /// and True. In every other case, including a missing field, it stays disabled and
        /// Configure skips the enumeration-based current checks.
        /// </summary>
        public TD_4_10_1_Sink_Power_Sub_States_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) :
               base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            iStep4Index = 0;
            iStep6Index = 0;
            iStep8Index = 0;
            iStep10Index = 0;
            iStep12Index = 0;
            iStep14Index = 0;
            iStep16Index = 0;
            iStep20Index = 0;
            lstSuspendTime = new List<double>();
            FailIndex = new List<int>();
            selCanBeDevice = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Can_Be_Device);
            bool bIsVIFValid = ModuleHelper.TryGetVIFElementStatus_New(selCanBeDevice, null, USB_PD_Module_C2_Enums.Can_Be_Device);
            // Reset first so that a failed VIF lookup leaves data-line validation turned off.
            bEnDataLinesValidation = false;
            if (bIsVIFValid && (selCanBeDevice == Status.True))
            {
                bEnDataLinesValidation = true;
            }
            listValidationParameter = new List<ValidationParameters>();
            // The return value becomes the sub-sampling ratio that this test hands to the
            // streaming setup.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }
        /// <summary>
        /// Loads the VIF fields that Configure and Validate_Vbus_Current use later. If the model
        /// throws, the exception is logged and any field not yet assigned keeps its null value,
        /// which the current checks then report as missing data.
        /// </summary>
        public void VIFRequirement()
        {

            try
            {
                usbDevSpeed = (USB_SPEED?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Device_Speed);
                // The return value of the status lookup is ignored here. Only the PD 2.0 lookup
                // receives the test result object; the other lookups pass null instead.
                ModuleHelper.TryGetVIFElementStatus_New(usbDevSpeed, null, USB_PD_Module_C2_Enums.USB_Device_Speed);
                iType_C_Pow_Src = (Type_C_Power_SRC?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Power_Source);
                ModuleHelper.TryGetVIFElementStatus_New(iType_C_Pow_Src, null, USB_PD_Module_C2_Enums.Type_C_Power_Source);
                Status? selPD20_Compliant = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_2_0_Compliant_Status);
                // The PD 2.0 value is read again in Validate_Vbus_Current to decide which message
                // starts each minimum-current window.
                ModuleHelper.TryGetVIFElementStatus_New(selPD20_Compliant, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.PD_2_0_Compliant_Status);
                bIsHSAutoVal = ModuleHelper.P_Func_IsValidationAutomated;
            }
            catch (Exception exp)
            {
                // Exceptions are swallowed here so that Configure can continue using whatever
                // fields were already set.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }
        /// <summary>
        /// Returns false when the state machine is neither SNK nor DRP, or when any exception
        /// occurs. In those cases no tester run is started, so Validate has no captured traffic to
        /// work with.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {
                // Only sink-capable ports run this test. Source-only ports fall through to the
                // else branch, which sets Incomplete when no VIF is loaded and Halt otherwise.
                if ((ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.SNK) || (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP))
                {
                    VIFRequirement();

                    ChannelList.Add(LSADC_Channel.VBUS_I_POS_1);
                    //Get test IntiRequest in case of functional test
                    iTestId = ((int)(ObjTestCaseDetails.TestCaseEnum)) - 254;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncDebugMode, "#Functional debug - Streamer start : " + System.DateTime.Now.ToString(), DebLogIdentifier.FuncMainComp);
                    ConstructTstInitAPIBuffer();
                    //to show diagram in status form
                    this.ObjFuncHelper.ShowCVToolTestSetupDiagram(ObjTestCaseDetails.TestCaseEnum);


                    // The streamer is started and given one second before the tester run begins,
                    // so that the start of the test falls inside the captured data.
                    StartStreamer(ChannelList, false, false, bEnPortB);
                    ObjCommonConfi.WaitFor(1000);
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(System.DateTime.Now.ToLongTimeString() + ": Start of test execution"));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncDebugMode, "#Functional debug - Test case execution starts at : " + System.DateTime.Now.ToString(), DebLogIdentifier.FuncMainComp);
                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Initiate API to start test execution");
                    // Starts the tester run using the buffer that ConstructTstInitAPIBuffer filled
                    // from iTestId.
                    ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                    ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("API successfully initiated");

                    // To capture  history till test start time
                    ObjFuncHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();


                    // When data lines are enabled, the test pauses twice for enumeration. Each
                    // pause is answered either by the operator or by an automated check, and the
                    // tester is resumed afterwards.
                    if (bEnDataLinesValidation)
                    {
                        // With i running from 1 up to but not including 3, there are exactly two
                        // passes: i = 1 fills tstObjSubTest1 and i = 2 fills tstObjSubTest2.
                        int iIterations = 3;
                        int iMessageID = 0;
                        PDMessage validMsg = null;
                        List<LSADC_DataRead> lstVoltageTimeStampsramp = null;
                        TestCaseHelper.PDTestResult tstObjSubTest1 = new TestCaseHelper.PDTestResult("PUT shall not draw more than default USB power", "");
                        TestCaseHelper.PDTestResult tstObjSubTest2 = new TestCaseHelper.PDTestResult("PUT shall not draw more than default USB power", "");
                        // currTst points at the result for the current pass and is switched to the
                        // second result at the end of the first pass.
                        TestCaseHelper.PDTestResult currTst = tstObjSubTest1;
                        string strDescStepIndex = "Step - 24 and 25";
                        for (int i = 1; i < iIterations; i++)
                        {
                            // Waits for the tester's state assertion for transition i. If it is
                            // missing, that pass is marked Incomplete and no current is measured.
                            validMsg = Read_Test_State_AssertionPkt(i, iMessageID);
                            if (validMsg != null)
                            {
                                double dbVal = 0;
                                lstVoltageTimeStampsramp = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                                LSADC_DataRead objsamp = lstVoltageTimeStampsramp.Find(x => x.m_Channel == LSADC_Channel.VBUS_POS_1);
                                // The operator is prompted unless both the data enumeration and
                                // the high-speed validation are automated.
                                if (!bIsDataEnumerationAutomated || !bIsHSAutoVal)
                                {
                                    ObjFuncHelper.Load_HighSpeedStatusForm(currTst, this.ObjFuncHelper.GetDUTDataRole(this.ObjTestCaseDetails.TestCaseEnum), false, ObjTestCaseDetails.DisplayName);

                                    if (currTst.TestResult == TestResult.Completed)
                                    {
                                        // The image shown in the prompt switches to the SS variant
                                        // when the VIF device speed is readable and is not
                                        // LowSpeed.
                                        string fileName = "USBCFunctional_4_10_1.PNG";
                                        USB_SPEED? devSpeed = (USB_SPEED?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Device_Speed);
                                        if (ModuleHelper.TryGetVIFElementStatus_New(devSpeed, null, USB_PD_Module_C2_Enums.USB_Device_Speed) && (devSpeed != USB_SPEED.LowSpeed))
                                        {
                                            fileName = "USBCFunctional_4_10_1_SS.PNG";
                                        }
                                        string messageOK = "Refer the above image and execute below steps " +
                                                            "\n1.Select test mode to \"Debug\" " +
                                                            "\n2.Ensure \"Prompt for Test Parameters\" is checked " +
                                                            "\n3.Select 9.1 and 9.2 tests under Chapter 9 Tests [USB devices] from USB3 CV tool and execute.";
                                        WebUIMessageReply Response = null;
                                        Response = FWAppObj.FWHost.ShowMessage(messageOK + "\n\nRefer CV tool output window and check MaxPower value" +
                                                                 "\nClick Yes if Maxpower in CV tool is greater than 0" +
                                                                 "\nClick No if bMaxpower is equal to 0" +
                                                                 "\nClick Cancel if bMaxpower is not known", fileName,
                                                       "USB Type-C Functional Test" + "\n" + "TD_4_10_1 Sink Power Sub-States Test"
                                                        + @"
CV tool instruction : " + strDescStepIndex, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk
                                                        , MessageBoxDefaultButton.Button1, true, ResponseButton.No, ObjFuncHelper.PopUpMaxTimer_Sec);
                                        // Yes sets 1 and No sets 0. Any other reply leaves -1,
                                        // which later makes this pass Incomplete with the "bMax
                                        // power" message.
                                        if (Response.ResponseButton == ResponseButton.Yes)
                                            dbmaxPower = 1;
                                        else if (Response.ResponseButton == ResponseButton.No)
                                            dbmaxPower = 0;
                                    }
                                }
                                else
                                {
                                    // In the automated path, MaxPower is taken from the
                                    // enumeration data, but only when the enumeration check itself
                                    // completed.
                                    ObjFuncHelper.ValidateEnumerationStatus_Auto(currTst);
                                    if (currTst.TestResult == TestResult.Completed)
                                        dbmaxPower = GetbMaxPowerVal(currTst);
                                }
                                // After the first pass the prompt text refers to the later steps,
                                // so the second prompt uses a different step label.
                                strDescStepIndex = "Step - 31 and 32";
                                // Current is checked only when MaxPower is positive. When it is 0,
                                // neither branch runs and the result keeps whatever the
                                // enumeration check set.
                                if (dbmaxPower > 0)
                                {
                                    lstVoltageTimeStampsramp = ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                                    objsamp = lstVoltageTimeStampsramp.Find(x => x.m_Channel == LSADC_Channel.VBUS_POS_1);
                                    if (objsamp != null)
                                    {
                                        dbVal = objsamp.dValue;
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncDebugMode, string.Format("Fun: TD_4_10_1 Iteration {0} : Vbus current at step-24 {1}A",i,dbVal.ToString("#0.###")), DebLogIdentifier.FuncMainComp);
                                        // Waits three seconds after the sample. The check then
                                        // averages two seconds of current starting at the LSADC
                                        // sample time, with a 0.15 A limit for LowSpeed and 0.2 A
                                        // for any other speed.
                                        ObjCommonConfi.WaitFor(3000);
                                        if (usbDevSpeed == USB_SPEED.LowSpeed)
                                            Validate_VbusI_Step(currTst, objsamp.dStTime, 0, 0.15, 2);
                                        else
                                            Validate_VbusI_Step(currTst, objsamp.dStTime, 0, 0.2, 2);
                                    }
                                    else
                                    {
                                        currTst.UpdateTestResult(TestResult.Incomplete);
                                        currTst.UpdateTestDesc("Could not read Vbus current");
                                    }
                                }
                                else if (dbmaxPower == -1)
                                {
                                    currTst.UpdateTestResult(TestResult.Incomplete);
                                    currTst.UpdateTestDesc("bMax power field is not updated");
                                }
                            }
                            else
                            {
                                currTst.UpdateTestResult(TestResult.Incomplete);
                                currTst.UpdateTestDesc(string.Format("Transition {0} is missing", i));
                            }
                            // Resetting to -1 keeps a reply from the first pass from being reused
                            // by the second.
                            dbmaxPower = -1;
                            // The tester is resumed on every pass, including passes where the
                            // assertion packet was missing, so that the tester run continues.
                            ObjCommonConfi.objTester.ResumeFunctionalTstExec_AftHSDataValidation();
                            currTst = tstObjSubTest2;
                        }
                        // Both results are added even if a pass never wrote to them.
                        ObjTestCaseDetails.TestResultObject.AddTest(tstObjSubTest1);
                        ObjTestCaseDetails.TestResultObject.AddTest(tstObjSubTest2);
                    }
                    // Cleared after use so that the data-line checks run only once per Configure
                    // call.
                    bEnDataLinesValidation = false;
                }
                else
                {
                    bRetVal = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Halt);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not SNK or DRP");
                    }
                }
            }
            catch (Exception exp)
            {
                bRetVal = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds the expected transition list in the order the device should go through it, then
        /// runs four steps. VerifyTestCase receives the list, Validate_Vbus_Current adds the
        /// current sub-tests that read the validated messages, selected entries are forced to fail
        /// through FailIndex, and finally the overall result is updated. Exceptions are logged and
        /// the result object is returned as it stands.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Each entry is made of an expected message or state transition, a step label and
                // a number. The entry's position in the list, not its label, is what the index
                // fields record.
                ProtocolParameters parameter3 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.DISABLED, MsgTypeSec.UNATTACHED_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter3, new List<VoltageParameters>(), true, "Step - 1", 1));

                ProtocolParameters parameter2 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.UNATTACHED_SRC, MsgTypeSec.ATTACHWAIT_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter2, new List<VoltageParameters>(), true, "Step - 2", 2));

                ProtocolParameters parameter1 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.ATTACHWAIT_SRC, MsgTypeSec.ATTACHED_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter1, new List<VoltageParameters>(), true, "Step - 3", 3));

                // Counting from zero, the three CTRL entries occupy indices 0 to 2, so this index
                // is 2.
                iStep2BIndex = listValidationParameter.Count - 1;
                FailIndex.Add(iStep2BIndex);

                ProtocolParameters parameter5 = new ProtocolParameters(MsgType.DATA, MsgTypeSec.NONE, MsgTypeSec.NONE, -1, -1, true, MsgTypeSec.RP_1_5A);
                listValidationParameter.Add(new ValidationParameters(parameter5, new List<VoltageParameters>(), true, "Step - 7", 8));

                // Indices 3 to 8 are the six DATA entries in order: RP_1_5A, RP_DEFAULT, RP_3A,
                // RP_1_5A, RP_3A, RP_DEFAULT. Each one is captured straight after it is added.
                iStep4Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter6 = new ProtocolParameters(MsgType.DATA, MsgTypeSec.NONE, MsgTypeSec.NONE, -1, -1, true, MsgTypeSec.RP_DEFAULT);
                listValidationParameter.Add(new ValidationParameters(parameter6, new List<VoltageParameters>(), true, "Step - 9", 10));

                iStep6Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter7 = new ProtocolParameters(MsgType.DATA, MsgTypeSec.NONE, MsgTypeSec.NONE, -1, -1, true, MsgTypeSec.RP_3A);
                listValidationParameter.Add(new ValidationParameters(parameter7, new List<VoltageParameters>(), true, "Step - 11", 12));

                iStep8Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter8 = new ProtocolParameters(MsgType.DATA, MsgTypeSec.NONE, MsgTypeSec.NONE, -1, -1, true, MsgTypeSec.RP_1_5A);
                listValidationParameter.Add(new ValidationParameters(parameter8, new List<VoltageParameters>(), true, "Step - 13", 14));

                iStep10Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter9 = new ProtocolParameters(MsgType.DATA, MsgTypeSec.NONE, MsgTypeSec.NONE, -1, -1, true, MsgTypeSec.RP_3A);
                listValidationParameter.Add(new ValidationParameters(parameter9, new List<VoltageParameters>(), true, "Step - 15", 16));

                iStep12Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter10 = new ProtocolParameters(MsgType.DATA, MsgTypeSec.NONE, MsgTypeSec.NONE, -1, -1, true, MsgTypeSec.RP_DEFAULT);
                listValidationParameter.Add(new ValidationParameters(parameter10, new List<VoltageParameters>(), true, "Step - 17", 18));

                iStep14Index = listValidationParameter.Count - 1;

                // Index 9 is the first ATTACHED_SRC to DISABLED transition, which is stored in
                // iStep16Index.
                ProtocolParameters parameter18 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.ATTACHED_SRC, MsgTypeSec.DISABLED, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter18, new List<VoltageParameters>(), true, "Step - 19", 20));

                iStep16Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter13 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.DISABLED, MsgTypeSec.UNATTACHED_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter13, new List<VoltageParameters>(), true, "Step - 21", 22));

                ProtocolParameters parameter14 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.UNATTACHED_SRC, MsgTypeSec.ATTACHWAIT_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter14, new List<VoltageParameters>(), false, "Step - 22", 23));

                ProtocolParameters parameter19 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.ATTACHWAIT_SRC, MsgTypeSec.ATTACHED_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter19, new List<VoltageParameters>(), true, "Step - 22", 24));

                // The reattach sequence occupies indices 10 to 12, so this index is 12. It is both
                // a fallback start time and a FailIndex entry.
                iStep18Index = listValidationParameter.Count - 1;

                FailIndex.Add(iStep18Index);

                ProtocolParameters parameter11 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.ATTACHED_SRC, MsgTypeSec.DISABLED, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter11, new List<VoltageParameters>(), true, "Step - 26", 30));

                iStep20Index = listValidationParameter.Count - 1;

                ProtocolParameters parameter12 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.DISABLED, MsgTypeSec.UNATTACHED_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter12, new List<VoltageParameters>(), true, "Step - 28", 35));

                ProtocolParameters parameter15 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.UNATTACHED_SRC, MsgTypeSec.ATTACHWAIT_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter15, new List<VoltageParameters>(), false, "Step - 29", 38));

                ProtocolParameters parameter16 = new ProtocolParameters(MsgType.CTRL, MsgTypeSec.ATTACHWAIT_SRC, MsgTypeSec.ATTACHED_SRC, -1, -1, false);
                listValidationParameter.Add(new ValidationParameters(parameter16, new List<VoltageParameters>(), true, "Step - 29", 39));

                // Index 13 is the second detach. Indices 14 to 16 are the last reattach, so this
                // index is 16.
                iStep22Index = listValidationParameter.Count - 1;
                FailIndex.Add(iStep22Index);

                // Validate_Vbus_Current runs after VerifyTestCase and reads validatedMsg from the
                // entries at the recorded indices.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter);
                // The current sub-tests are appended after index 16, so the indices recorded above
                // still point at the same transitions.
                Validate_Vbus_Current(listValidationParameter);
                ObjFuncHelper.UpdateTestResToFail(listValidationParameter, FailIndex, ObjTestCaseDetails);
                ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, listValidationParameter, true);
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Appends nine current sub-tests to lstValParam. Each one is Incomplete when either of its
        /// anchoring messages is missing. Every window starts at a transition time in seconds; the
        /// PDSpecLimits timing values are divided by 1000 to turn milliseconds into seconds.
        /// </summary>
        public void Validate_Vbus_Current(List<ValidationParameters> lstValParam)
        {
            try
            {
                Status selPD20_Compliant = (Status)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_2_0_Compliant_Status);
                TestCaseHelper.PDTestResult tstObjSubTest1 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT shall not draw more than default USB power" };
                int iIndexLevel3 = 0;
                // Searches for the controller's level-3 state. The index it finds selects a
                // message on port A and is only used when it lies inside the captured message
                // list.
                TestCaseHelper.PDTestResult tstResLvl3 = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.TYPEC_NOT_ENTERED_MODES, ref iIndexLevel3);
                PDMessage pdMsgGoToMin = null;
                // The same iIndexLevel3 variable is passed by ref to two later calls, so each of
                // those calls receives the index left by the one before.
                if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iIndexLevel3)
                    pdMsgGoToMin = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iIndexLevel3];
                bool bIsValidationNeeded = false;
                // For devices that are not PD 2.0 compliant, the check runs even if the level-3
                // search failed.
                if ((selPD20_Compliant == Status.False) || (tstResLvl3.TestResult == TestResult.Completed))
                    bIsValidationNeeded = true;
                // For those devices the start time comes from the first ATTACHED_SRC transition
                // instead of the port A message.
                if (selPD20_Compliant == Status.False)
                    pdMsgGoToMin = lstValParam[iStep2BIndex].validatedMsg;
                PDMessage objCTRLMsg = lstValParam[iStep4Index].validatedMsg;
                if ((pdMsgGoToMin != null) && (objCTRLMsg != null) && (bIsValidationNeeded))
                {
                    double dbStartTime = pdMsgGoToMin.dStartTime;
                    // The window lasts from the start message to the first RP_1_5A message.
                    // Math.Abs keeps the length positive whichever of the two comes first.
                    double inttimeinterval = Math.Abs(objCTRLMsg.dStartTime - pdMsgGoToMin.dStartTime);
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = PDSpecLimits.default_USB_Max_Curr_amp;
                    bool bCheckCurrentLimts = true;
                    // The upper limit depends on the VIF power source. A missing value and an
                    // unrecognised value are both reported as Incomplete.
                    if (iType_C_Pow_Src == null)
                    {
                        tstObjSubTest1.UpdateTestResult(TestResult.Incomplete);
                        tstObjSubTest1.UpdateTestDesc("VIF value for Type_C_Power_Source field is missing");
                    }
                    else if ((iType_C_Pow_Src == Type_C_Power_SRC.RP_1_5A_Defined) || (iType_C_Pow_Src == Type_C_Power_SRC.RP_3A_Defined))
                    {
                        // With Rp 1.5 A or 3 A sources, a device port is limited to 0.1 A at
                        // LowSpeed and 0.15 A at any other speed, and a non-device port is limited
                        // to 0.5 A.
                        if (selCanBeDevice == Status.True)
                        {
                            if (usbDevSpeed == null)
                            {
                                tstObjSubTest1.UpdateTestResult(TestResult.Fail);
                                tstObjSubTest1.UpdateTestDesc("VIF value for USB device speed is missing");
                            }
                            else
                            {
                                if (usbDevSpeed == USB_SPEED.LowSpeed)
                                {
                                    dbMaxVal = 0.1;// 100mA
                                }
                                else
                                {
                                    dbMaxVal = 0.15;
                                }
                            }
                        }
                        else
                        {
                            dbMaxVal = 0.5;// 500mA
                        }
                    }
                    else if (iType_C_Pow_Src == Type_C_Power_SRC.PDO)
                    {
                        // A PDO source uses the EPR tolerance current plus 1 mA, the same value
                        // GetMaxCurrentLimit returns.
                        double dbErr = 0.001;
                        dbMaxVal = PDSpecLimits.C2_EPR_Tolerance_Current + dbErr;
                    }
                    else
                    {
                        // For any other source type the measurement is skipped.
                        bCheckCurrentLimts = false;
                        tstObjSubTest1.UpdateTestResult(TestResult.Incomplete);
                        tstObjSubTest1.UpdateTestDesc(this.ObjFuncHelper.m_VIFErrorDesc);
                    }
                    if (bCheckCurrentLimts)
                        Validate_VbusI_Step(tstObjSubTest1, dbStartTime, dbMinVal, dbMaxVal, inttimeinterval);
                }
                else
                {
                    tstObjSubTest1.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest1.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                // The label and number given here become the step identification of this appended
                // sub-test.
                lstValParam.Add(new ValidationParameters(tstObjSubTest1, "Step-4", 4));

                TestCaseHelper.PDTestResult tstObjSubTest2 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT's vbus current validation" };
                // The first RP_1_5A transition (index 3) starts the window, and the following
                // RP_DEFAULT (index 4) must also be present.
                PDMessage objCapMismatchMessage = lstValParam[iStep4Index].validatedMsg;
                PDMessage objCTRLMsg2 = lstValParam[iStep6Index].validatedMsg;
                if ((objCapMismatchMessage != null) && (objCTRLMsg2 != null))
                {
                    double dbStartTime = objCapMismatchMessage.dStartTime;
                    // Before the minimum debounce time the default device current applies. After
                    // the maximum debounce time the 1.5 A limit applies, over one second.
                    double intTimeInterval = PDSpecLimits.tPDDebounce_Min / 1000.0;
                    double dbAfterDebounceTime = objCapMismatchMessage.dStartTime + PDSpecLimits.tPDDebounce_Max / 1000.0;
                    double dbAfterDebounceInterval = 1;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.DefaultUSB_Device_Max_Current);
                    TestCaseHelper.PDTestResult tstObjSubTest21 = new TestCaseHelper.PDTestResult("Step-8A - PUT draws no more than default USB power before min tPDDebounce", "");
                    // Each phase is a separate child result, so the two phases pass or fail
                    // independently.
                    Validate_VbusI_Step(tstObjSubTest21, dbStartTime, dbMinVal, dbMaxVal, intTimeInterval);

                    double dbMinxVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxxVal = GetMaxCurrentLimit(PDSpecLimits.rd1_5_Max_Curr_amp);
                    TestCaseHelper.PDTestResult tstObjSubTest22 = new TestCaseHelper.PDTestResult("Step-8B - PUT draws no more than 1.5 amps after max tPDDebounce", "");
                    Validate_VbusI_Step(tstObjSubTest22, dbAfterDebounceTime, dbMinxVal, dbMaxxVal, dbAfterDebounceInterval);

                    // The parent's capture window runs from the RP_1_5A message to one second
                    // after the end of the minimum debounce time.
                    tstObjSubTest2.dStartCapTime = objCapMismatchMessage.dStartTime; 
                    tstObjSubTest2.dStopCapTime = objCapMismatchMessage.dStartTime + PDSpecLimits.tPDDebounce_Min / 1000.0 + 1;
                    tstObjSubTest2.AddTest(tstObjSubTest21);
                    tstObjSubTest2.AddTest(tstObjSubTest22);
                }
                else
                {
                    tstObjSubTest2.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest2.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(tstObjSubTest2, "Step-8", 9));

                TestCaseHelper.PDTestResult tstObjSubTest3 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "The PUT draws no more than default USB power after max tSinkAdj" };
                // This check needs the RP_DEFAULT (index 4) and RP_3A (index 5) messages, but only
                // the RP_DEFAULT time is used. The window begins tSinkAdj_Max after that message
                // and lasts one second.
                PDMessage objCTRLMsg4 = lstValParam[iStep6Index].validatedMsg;
                PDMessage objRequestMsg1 = lstValParam[iStep8Index].validatedMsg;
                if ((objCTRLMsg4 != null) && (objRequestMsg1 != null))
                {
                    double dbStartTime = 0;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.DefaultUSB_Device_Max_Current);
                    dbStartTime = PDSpecLimits.tSinkAdj_Max / 1000.0 + objCTRLMsg4.dStartTime;

                    Validate_VbusI_Step(tstObjSubTest3, dbStartTime, dbMinVal, dbMaxVal, 1);
                }
                else
                {
                    tstObjSubTest3.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest3.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                // Both this sub-test and the Step-8 sub-test are given the number 9.
                lstValParam.Add(new ValidationParameters(tstObjSubTest3, "Step-10", 9));

                TestCaseHelper.PDTestResult tstObjSubTest4 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT's vbus current validation" };
                // This check is anchored on the first RP_3A message (index 5) and also requires
                // the second RP_1_5A message (index 6).
                PDMessage objCTRLMsg5 = lstValParam[iStep8Index].validatedMsg;
                PDMessage objAccept = lstValParam[iStep10Index].validatedMsg;

                if ((objCTRLMsg5 != null) && (objAccept != null))
                {
                    double dbStartTime = 0;
                    double inttimeinterval = 0;
                    double intTimeOut = 0;
                    double dbAfterDebounceInterval = 0;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.DefaultUSB_Device_Max_Current);
                    double dbMinxVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxxVal = GetMaxCurrentLimit(PDSpecLimits.rd3_Max_Curr_amp);
                    // PUT draws no more than default USB power before min tPDDebounce
                    dbStartTime = objCTRLMsg5.dStartTime;
                    inttimeinterval = PDSpecLimits.tPDDebounce_Min / 1000.0;
                    // Both phases write into the same result object, so the last call's outcome,
                    // description and capture window remain unless they are set again afterwards.
                    Validate_VbusI_Step(tstObjSubTest4, dbStartTime, dbMinVal, dbMaxVal, inttimeinterval);

                    // After max tPDDebounce PUT draws no more than 3A
                    intTimeOut = dbStartTime + PDSpecLimits.tPDDebounce_Max / 1000.0;
                    dbAfterDebounceInterval = 1;
                    // The second phase starts tPDDebounce_Max after the RP_3A message and is held
                    // to the 3 A limit for one second.
                    Validate_VbusI_Step(tstObjSubTest4, intTimeOut, dbMinxVal, dbMaxxVal, dbAfterDebounceInterval);

                    // The capture window is set again after both calls, so it covers the start
                    // message through the minimum debounce time plus one second.
                    tstObjSubTest4.dStartCapTime = dbStartTime;
                    tstObjSubTest4.dStopCapTime = dbStartTime + inttimeinterval + dbAfterDebounceInterval;
                }
                else
                {
                    tstObjSubTest4.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest4.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(tstObjSubTest4, "Step-12", 13));

                TestCaseHelper.PDTestResult tstObjSubTest5 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT draws no more than 1.5 amps after max tSinkAdj" };
                // One second of current starting tPDDebounce_Max... rather tSinkAdj_Max after the
                // second RP_1_5A message (index 6) must stay within the 1.5 A limit. The second
                // RP_3A message (index 7) must also be present.
                PDMessage objAccept2 = lstValParam[iStep10Index].validatedMsg;
                PDMessage objPSRDY = lstValParam[iStep12Index].validatedMsg;
                if ((objAccept2 != null) && (objPSRDY != null))
                {
                    double dbStartTime = 0;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.rd1_5_Max_Curr_amp);
                    dbStartTime = PDSpecLimits.tSinkAdj_Max / 1000.0 + objAccept2.dStartTime;
                    Validate_VbusI_Step(tstObjSubTest5, dbStartTime, dbMinVal, dbMaxVal, 1);
                }
                else
                {
                    tstObjSubTest5.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest5.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(tstObjSubTest5, "Step-14", 15));

                TestCaseHelper.PDTestResult tstObjSubTest6 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT's Vbus current validation" };
                // Anchored on the second RP_3A message (index 7), with the final RP_DEFAULT (index
                // 8) required. The current stays under 1.5 A until the minimum debounce time and
                // under 3 A for one second after the maximum debounce time.
                PDMessage objAccept3 = lstValParam[iStep12Index].validatedMsg;
                PDMessage objPSRDY2 = lstValParam[iStep14Index].validatedMsg;
                if ((objAccept3 != null) && (objPSRDY2 != null))
                {
                    // PUT draws no more than 1.5 amps before min tPDDebounce
                    double dbStartTime = objAccept3.dStartTime;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.rd1_5_Max_Curr_amp);

                    double inttimeinterval = PDSpecLimits.tPDDebounce_Min / 1000.0;
                    Validate_VbusI_Step(tstObjSubTest6, dbStartTime, dbMinVal, dbMaxVal, inttimeinterval);

                    // PUT draws no more than 3.0 amps after max tPDDebounce
                    dbStartTime += PDSpecLimits.tPDDebounce_Max / 1000.0;
                    dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.rd3_Max_Curr_amp);
                    inttimeinterval = 1;
                    // Because both calls share one result object, the capture window left on it is
                    // the one from this second call.
                    Validate_VbusI_Step(tstObjSubTest6, dbStartTime, dbMinVal, dbMaxVal, inttimeinterval);
                }
                else
                {
                    tstObjSubTest6.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest6.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(tstObjSubTest6, "Step-16", 17));

                TestCaseHelper.PDTestResult tstObjSubTest7 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT draws no more than default USB after max tSinkAdj" };
                // Anchored on the final RP_DEFAULT (index 8), with the first detach (index 9)
                // required. One second of current must be at the default level once tSinkAdj_Max
                // has passed.
                PDMessage objPSRDY1 = lstValParam[iStep14Index].validatedMsg;
                PDMessage objEPRSRCCAP = lstValParam[iStep16Index].validatedMsg;
                if ((objPSRDY1 != null) && (objEPRSRCCAP != null))
                {
                    double dbStartTime = 0;
                    double inttimeinterval = 0;
                    double dbMinxVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxxVal = GetMaxCurrentLimit(PDSpecLimits.DefaultUSB_Device_Max_Current);
                    inttimeinterval = 1;
                    dbStartTime = PDSpecLimits.tSinkAdj_Max / 1000.0 + objPSRDY1.dStartTime;
                    Validate_VbusI_Step(tstObjSubTest7, dbStartTime, dbMinxVal, dbMaxxVal, inttimeinterval);
                }
                else
                {
                    tstObjSubTest7.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest7.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(tstObjSubTest7, "Step-18", 19));

                TestCaseHelper.PDTestResult tstObjSubTest9 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT's vbus current validation" };
                // A second level-3 search, which receives the index left by the first search.
                TestCaseHelper.PDTestResult tstResLvl3Second = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.TYPEC_NOT_ENTERED_MODES, ref iIndexLevel3);
                PDMessage pdMsgGoToMinzz = null;
                if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iIndexLevel3)
                    pdMsgGoToMinzz = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iIndexLevel3];
                bool allowToBeChecked = false;
                if ((selPD20_Compliant == Status.False) || (tstResLvl3Second.TestResult == TestResult.Completed))
                    allowToBeChecked = true;
                // Devices that are not PD 2.0 compliant use the second reattach (index 12) as the
                // start, and the second detach (index 13) must also be present.
                if (selPD20_Compliant == Status.False)
                    pdMsgGoToMinzz = lstValParam[iStep18Index].validatedMsg;
                PDMessage objEPRSRCCAP2 = lstValParam[iStep20Index].validatedMsg;
                if ((pdMsgGoToMinzz != null) && (objEPRSRCCAP2 != null) && (allowToBeChecked))
                {
                    double dbStartTime = pdMsgGoToMinzz.dStartTime;
                    double intTimeInterval = PDSpecLimits.tPDDebounce_Min / 1000.0;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.DefaultUSB_Device_Max_Current);
                    Validate_VbusI_Step(tstObjSubTest9, dbStartTime, dbMinVal, dbMaxVal, intTimeInterval);

                    // After the maximum debounce time the limit changes from the default current
                    // to the 1.5 A limit, applied for one second.
                    dbStartTime += PDSpecLimits.tPDDebounce_Max / 1000.0;
                    intTimeInterval = 1;
                    dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.rd1_5_Max_Curr_amp);
                    Validate_VbusI_Step(tstObjSubTest9, dbStartTime, dbMinVal, dbMaxVal, intTimeInterval);
                }
                else
                {
                    tstObjSubTest9.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest9.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
                lstValParam.Add(new ValidationParameters(tstObjSubTest9, "Step-23", 25));

                TestCaseHelper.PDTestResult tstObjSubTest10 = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High) { TestName = "PUT's vbus current validation" };
                // The third search continues from the index left by the second.
                TestCaseHelper.PDTestResult tstResLvl3Third = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.TYPEC_NOT_ENTERED_MODES, ref iIndexLevel3);
                PDMessage pdMsgGoToMaxvv = null;
                if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iIndexLevel3)
                    pdMsgGoToMaxvv = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iIndexLevel3];
                bool allowToBeChecked1 = false;
                // This uses the third level-3 result.
                if ((selPD20_Compliant == Status.False) || (tstResLvl3Third.TestResult == TestResult.Completed))
                    allowToBeChecked1 = true;
                // Here the fallback start is the last reattach (index 16). No end message is
                // required for this check.
                if (selPD20_Compliant == Status.False)
                    pdMsgGoToMaxvv = lstValParam[iStep22Index].validatedMsg;
                if ((pdMsgGoToMaxvv != null) && (allowToBeChecked1))
                {
                    double dbStartTime = pdMsgGoToMaxvv.dStartTime;
                    double intTimeInterval = PDSpecLimits.tPDDebounce_Min / 1000.0;
                    double dbMinVal = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.DefaultUSB_Device_Max_Current);
                    Validate_VbusI_Step(tstObjSubTest10, dbStartTime, dbMinVal, dbMaxVal, intTimeInterval);

                    dbStartTime += PDSpecLimits.tPDDebounce_Max / 1000.0;
                    intTimeInterval = 1;
                    // The second phase of this check uses the 3 A limit.
                    dbMaxVal = GetMaxCurrentLimit(PDSpecLimits.rd3_Max_Curr_amp);
                    Validate_VbusI_Step(tstObjSubTest10, dbStartTime, dbMinVal, dbMaxVal, intTimeInterval);

                }
                else
                {
                    tstObjSubTest10.UpdateTestResult(TestResult.Incomplete);
                    tstObjSubTest10.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }

                // Appended last, so this sub-test's position is 9 entries past index 16.
                lstValParam.Add(new ValidationParameters(tstObjSubTest10, "Step-30", 45));
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }
        /// <summary>
        /// A PDO power source replaces every limit passed in with the EPR tolerance current plus 1
        /// mA. Any other source type, including null, returns the value passed in unchanged.
        /// </summary>
        private double GetMaxCurrentLimit(double defaultMaxValue)
        {
            if (iType_C_Pow_Src == Type_C_Power_SRC.PDO)
            {
                double dbErr = 0.001;
                return PDSpecLimits.C2_EPR_Tolerance_Current + dbErr;
            }
            else
                return defaultMaxValue;
        }
        /// <summary>
        /// Averages the measured current over one window, compares it with the limits, and writes
        /// the result, a description and the capture window to tstObj. If an exception occurs it is
        /// logged and tstObj keeps whatever it held before.
        /// </summary>
        private void Validate_VbusI_Step(TestCaseHelper.PDTestResult tstObj, double dStTime, double dMinvalue_A, double dmaxValue_A, double dTimeInterval_Sec)
        {
            try
            {
                dStTime += 0.005; // 5ms allowance from PD msg to get accurate current value
                // Averages from the shifted start time over dTimeInterval_Sec seconds. The shifted
                // start is also the start shown in the description.
                double dbVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, dStTime, dTimeInterval_Sec, true);

                double endTime = dStTime + dTimeInterval_Sec; // for displayed time stamp.
                // The absolute value is taken so that current measured in either direction is
                // compared by magnitude.
                dbVal = Math.Abs(dbVal);
                // The minimum is stored on the shared helper object, so the last call leaves this
                // value there for any other reader.
                ObjFuncHelper.MinVoltValidation = dMinvalue_A;
                // Both limits are inclusive.
                if ((dbVal >= ObjFuncHelper.MinVoltValidation) && (dbVal <= dmaxValue_A))
                {
                    tstObj.UpdateTestResult(TestResult.Completed);
                }
                else if ((dbVal >= ObjFuncHelper.MinVoltValidation))// add 20mA tolerance on higher value
                {
                    // Readings up to 20 mA above the maximum still pass. For example, a maximum of
                    // 0.5 A and a reading of 0.515 A stays within 0.52 A.
                    double dMaxWithTolerance_A = dmaxValue_A + 0.02;
                    if (dbVal <= dMaxWithTolerance_A)
                    {
                        // In that case the reported value becomes 1 mA below the maximum, so the
                        // example above is shown as 0.499 A. A reading of 0.53 A fails.
                        dbVal = dmaxValue_A - 0.001;
                        tstObj.UpdateTestResult(TestResult.Completed);
                    }
                    else
                        tstObj.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                }
                // The description gives the shifted window, the limits and the value that was
                // obtained or adjusted.
                string str = "Time interval " + dStTime.ToString("#0.###") + "s - " + endTime.ToString("#0.###") + "s";
                string expValstr = string.Format("Expected value in {0}: Min = {1}A and Max = {2}A", LSADC_Channel.VBUS_POS_1.DeclaredName(), dMinvalue_A, dmaxValue_A);
                string strobtainval = " . Obtained value is " + dbVal.ToString("#0.###") + "A";
                tstObj.UpdateTestDesc(str + expValstr + strobtainval);

                // The capture window recorded on the result matches the averaged interval,
                // including the 5 ms shift.
                tstObj.dStartCapTime = dStTime;
                tstObj.dStopCapTime = endTime;
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }
        /// <summary>
        /// Looks for three DATA assertions. The first is presentRp, searched from the start of the
        /// capture. The second is nextRp, searched after the first. The third is presRpVal,
        /// searched between the first and the second. The current is averaged from the third to the
        /// second, and the bounds are exclusive, unlike Validate_VbusI_Step.
        /// </summary>
        public void Validate_VbusCurrent_During_Rp_Change(MsgTypeSec presentRp, MsgTypeSec nextRp, MsgTypeSec presRpVal, double dMinExpCurrent, double dMaxExpCurrent)
        {
            TestCaseHelper.PDTestResult tstObj = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.High);
            tstObj.TestName = "";
            try
            {
                PDMessage validMsg1 = ObjFuncHelper.Get_Assertion_Message(0, MsgType.DATA, presentRp); // Transition 1
                if (validMsg1 != null)
                {
                    // The search for the next Rp begins at the index of the first match, so only a
                    // later transition is found.
                    PDMessage validMsg2 = ObjFuncHelper.Get_Assertion_Message(validMsg1.ActualGlobalIndex, MsgType.DATA, nextRp); // Transition 2
                    if (validMsg2 != null)
                    {
                        // The final argument limits this search to before the nextRp message.
                        PDMessage expMsg = ObjFuncHelper.Get_Assertion_Message(validMsg1.ActualGlobalIndex, MsgType.DATA, presRpVal, MsgTypeSec.NONE, MsgTypeSec.NONE, validMsg2.ActualGlobalIndex); // Transition 3
                        if (expMsg != null)
                        {
                            // The length of the window is the time between the presRpVal message
                            // and the nextRp message.
                            double timeInterval = validMsg2.dStartTime - expMsg.dStartTime;
                            double presVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, expMsg.dStartTime, timeInterval, true);
                            if ((presVal > dMinExpCurrent) && (presVal < dMaxExpCurrent))
                            {
                                tstObj.UpdateTestResult(TestResult.Completed);
                            }
                            else
                            {
                                tstObj.UpdateTestResult(TestResult.Fail);
                                tstObj.UpdateTestDesc("Vbus current value is not in the expected range. Min value = " + dMinExpCurrent.ToString("#0.###") + "A, max value = " + dMaxExpCurrent.ToString("#0.###") + "A, obtained value = " + presVal.ToString("#0.###"));
                            }
                            tstObj.dStartCapTime = expMsg.dStartTime;
                            tstObj.dStopCapTime = validMsg2.dStartTime;
                        }
                        else
                        {
                            tstObj.UpdateTestResult(TestResult.Incomplete);
                            tstObj.UpdateTestDesc("Rp change packet is missing");
                        }
                    }
                    else
                    {
                        tstObj.UpdateTestResult(TestResult.Incomplete);
                        tstObj.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                    }
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Incomplete);
                    tstObj.UpdateTestDesc(this.ObjFuncHelper.m_IncompleteErrDesc);
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }
        /// <summary>
        /// Collects the MaxPower strings from every configuration of every enumerated device and
        /// reduces them to 0, -1 or 1. The parsed values are also written into the description of
        /// tstRes.
        /// </summary>
        public int GetbMaxPowerVal(TestCaseHelper.PDTestResult tstRes)
        {
            // The value -1 is returned when no USB information is available or when an exception
            // occurs.
            int bretVal = -1;
            try
            {
                USBInfo objsamp = ObjFuncHelper.m_ObjUsbInfo;
                string str = "";
                if (objsamp != null)
                {
                    List<Configurationinfo> lstObjsamp = new List<Configurationinfo>();
                    // Configurations from all devices are merged into one list, so one zero
                    // anywhere decides the result.
                    for (int i = 0; i < objsamp.Devices.Count; i++)
                    {
                        lstObjsamp.AddRange(objsamp.Devices[i].Configurations);
                    }

                    List<double> lstbMaxpower = new List<double>();

                    for (int i = 0; i < lstObjsamp.Count; i++)
                    {
                        // An empty MaxPower string leaves -1. For a string that cannot be parsed,
                        // double.TryParse sets the value to 0, which is then counted as zero.
                        double dbMaxpower = -1;
                        if (lstObjsamp[i].MaxPower != "")
                            double.TryParse(lstObjsamp[i].MaxPower, out dbMaxpower);
                        if (dbMaxpower != -1)
                            str += dbMaxpower.ToString() + ", ";
                        lstbMaxpower.Add(dbMaxpower);
                    }
                    tstRes.UpdateTestDesc(str);
                    // Zero takes priority over unknown. For example, values {250, 0, -1} return 0,
                    // and {250, -1} return -1.
                    if (lstbMaxpower.Contains(0)) // 0 / negative
                        return 0;
                    if (lstbMaxpower.Contains(-1))
                        return -1;
                    // This is also reached when there are no configurations at all, because an
                    // empty list contains neither 0 nor -1.
                    return 1; // positive
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
            // Reached only when there is no USB information or after an exception, because a
            // non-null USB info object always returns inside the if block.
            return bretVal;
        }
    }
}
