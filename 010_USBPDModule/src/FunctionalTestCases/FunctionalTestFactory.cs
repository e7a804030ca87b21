/*
 * Runs the selected functional compliance tests against the tester. For each selected entry in
 * ModuleHelper.TestCaseList that falls inside START_FTS..STOP_FTS, it finds a class in the
 * executing assembly whose name matches the enum's declared name. It builds that class with the
 * shared tester configuration and a single shared FunctionalHelper, then configures it, validates
 * it and stops the streamer. Before the loop ExecuteTestCase sets message filters on two ports,
 * records the first and last selected CV tool tests, and sets role-swap flags on the helper from
 * VIF cable and device data. After the loop, whether it ended normally, by a stop request or
 * through the catch, the tester is returned to its default configuration. An offline path
 * validates one fixed test case and builds a report, and a separate async method returns text
 * fetched over HTTP.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using AppFrameWork;
using System.Linq;
using SelvaDex;
using System.Reflection;
using System.Windows.Forms;
using System.Net.Http;
using System.Threading.Tasks;
using TestCaseHelper;
using CalibLibrary;
using AppType = AppFrameWork.AppType;
namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// The FunctionalHelper built in the constructor is handed to every test instance this class
    /// creates, so values set on it before the loop (CV tool bounds, role-swap flags) are visible
    /// to every test in a run.
    /// </summary>
    class FunctionalTestFactory
    {
        #region Variables

        /// <summary>
        /// Gives access to the tester, the streamer service, the status control and debug logging
        /// for all tests.
        /// </summary>
        PD_TesterCommCfg m_ObjCommonConfi;
        /// <summary>
        /// Created once per factory and shared by every test case instance, so its fields persist
        /// from one test to the next.
        /// </summary>
        FunctionalHelper m_ObjFunHelper;
        #endregion Variables

        #region Constructor
        public FunctionalTestFactory(PD_TesterCommCfg objCommonConfi)
        {
            m_ObjCommonConfi = objCommonConfi;
            m_ObjFunHelper = new FunctionalHelper(m_ObjCommonConfi);
        }
        #endregion Constructor


        /// <summary>
        /// Called with true before the test loop and with false at the end of ExecuteTestCase.
        /// </summary>
        public void StatusFormInitialization(bool bIsStart)
        {
            if (bIsStart)
            {
            }
            else
            {
            }
        }
        /// <summary>
        /// Runs the selected tests in list order. Each test goes through these steps: unmask packet
        /// errors, reset LSADC CC-line data, build the test by reflection, decide data-line
        /// validation, Configure, optionally validate the high-speed line, start the status timer
        /// and read packets, Validate, stop the streamer, then write a debug log entry.
        /// </summary>
        public void ExecuteTestCase()
        {
            try
            {
                // Communication is enabled and the default controller configuration applied first,
                // so each run starts from a known tester state. The same two calls are repeated
                // after the try/catch.
                m_ObjCommonConfi.objTester.IsTesterCommEn = true;
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DefaultConfig);

                // The same category list is applied to both ports, and ExecuteTestCaseOffline
                // builds an identical one.
                List<MsgCatagory> eMsgCatagory = new List<MsgCatagory>() {
            MsgCatagory.USB_PD_STACK_MSG,
            MsgCatagory.PRL_MSG,
            MsgCatagory.PE_MSG,
            MsgCatagory.PHY_MSG,
            MsgCatagory.CONTROLLER_MSG,
            MsgCatagory.INVALID_PD_PACKETS,
            MsgCatagory.CONTROL_MSG,
          MsgCatagory.CONTROLLER_TESTMSG
            };

                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(eMsgCatagory, CommunicationPORT.Port_1);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(eMsgCatagory, CommunicationPORT.Port_A);

                StatusFormInitialization(true);


                Assembly m_executingAssembly = Assembly.GetExecutingAssembly();
                // Must run before the loop, because it sets CVToolFirst and CVToolLast on the
                // shared helper that the tests receive.
                UpdateCVToolSelectedTC();
                // The helper's fields are passed by ref so the method can set them. It only ever
                // sets them to true, so a true value left on this helper from an earlier run stays
                // set.
                PCandCPDUTTypeHandling(ref m_ObjFunHelper.Is4_9AfterRoleSwap, ref m_ObjFunHelper.Is4_10AfterRoleSwap);

                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    var testObj = ModuleHelper.TestCaseList[i];
                    // Entries outside the inclusive START_FTS..STOP_FTS range are skipped without
                    // any logging, even when selected.
                    if (testObj.TestCaseEnum < ComplianceTestEnum.START_FTS || testObj.TestCaseEnum > ComplianceTestEnum.STOP_FTS)
                    {
                        continue;
                    }

                    // The stop flag is checked before each test, so a stop request takes effect
                    // between tests, not in the middle of one. Leaving the loop still runs the filter
                    // reset at the end of the try block and the cleanup after the try/catch.
                    if (FWAppObj.FWHost.StopRunSequence)
                    {
                        break;
                    }

                    if (testObj.IsSelected)
                    {

                        // Per-test setup: packet error masking is disabled and LSADC CC-line data
                        // reset before each test, so one test's leftovers do not reach the next.
                        m_ObjCommonConfi.objTester.MaskPacketErrors(MaskPacketError.DisableMaskError);
                        m_ObjCommonConfi.m_StrmSrv.ResetLSADC_CCLine_Data();

                        // In the console app only, VBUS measurement routing and the
                        // channel-index-3 flag are reset before each test, and once more after the
                        // loop.
                        if (FWAppObj.FWHost.ApplicationType == AppType.CONSOLE_APP)
                        {
                            m_ObjCommonConfi.objTester.Switch_VbusVoltage_Bet_LSADC0_LSADC_2(false);
                            FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = false;
                        }
                        // Set before each test and cleared only after the loop or in the catch.
                        FWAppObj.FWHost.RTDataManager.bAddFunctionalAssertionPacket = true;


                        // The name match ignores case, so any casing of the declared enum name
                        // finds the class. If no type matches, nothing runs, but the test is still
                        // logged further down.
                        Type testCaseType = m_executingAssembly.GetTypes()
                            .FirstOrDefault(t => t.Name.ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());

                        if (testCaseType != null)
                        {
                            // Result updates for this test are given GUI priority.
                            testObj.TestResultObject.SetTestResultUpdatePriority(TestValidationPriority.GUI_PRIORITY);

                            // Activator passes exactly these three arguments, so the matched class
                            // needs a constructor accepting (TestCaseDetails, PD_TesterCommCfg,
                            // FunctionalHelper).
                            var testCaseObj = (TestCase)Activator.CreateInstance(testCaseType, testObj, m_ObjCommonConfi, m_ObjFunHelper);
                            // Asks the shared helper whether data-line validation applies to this
                            // test enum.
                            bool bContinue = (testCaseObj as FunctionalTests).ObjFuncHelper.CheckDataValidationApplicability(testObj.TestCaseEnum);
                            // Data-line checks stay on only if both the helper and the test allow
                            // them, and in that case port B is enabled too. For example, if
                            // bContinue is true but the test's bEnDataLinesValidation is false,
                            // all three flags become false.
                            if (!bContinue || !(testCaseObj as FunctionalTests).bEnDataLinesValidation)
                            {
                                (testCaseObj as FunctionalTests).bEnDataLinesValidation = false;
                                (testCaseObj as FunctionalTests).bEnDataLineCease_Validation = false;
                                (testCaseObj as FunctionalTests).bEnPortB = false;
                            }
                            else
                                (testCaseObj as FunctionalTests).bEnPortB = true;

                            // Validation runs only when Configure returns true. On false the test
                            // is skipped but still logged below.
                            bool bIsConfigured = testCaseObj.Configure();

                            if (bIsConfigured)
                            {

                                // The high-speed data line is validated before the main
                                // validation, and only while data-line checks remain enabled.
                                if (bContinue && (testCaseObj as FunctionalTests).bEnDataLinesValidation)
                                {
                                    if ((testCaseObj as FunctionalTests).bEnDataLinesValidation)
                                        (testCaseObj as FunctionalTests).ValidateHighSpeedLine(true, true, false);
                                }

                                (testCaseObj as FunctionalTests).ObjFuncHelper.StartTestExecutionStatusChkTimer(1000, 120d);
                                (testCaseObj as FunctionalTests).Read_All_Packets_Bef_Validation(120);

                                m_ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Start of test validation");

                                // Validate is followed by the streamer prerequisite step and then
                                // StopStreamer, in that order.
                                testCaseObj.Validate();
                                (testCaseObj as FunctionalTests).StopStreamer_Prerequisite();
                                testCaseObj.StopStreamer();
                            }
                        }

                        // Logged for every selected in-range test, including ones whose class was
                        // not found or whose Configure returned false.
                        m_ObjCommonConfi.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, DateTime.Now.ToLongTimeString(), testObj);

                    }
                    else
                    {
                        // Reached for every in-range entry that is not selected. The message goes
                        // to the log only.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_ONLY, "FunctionalTestFactory :: ExecuteTestCase :: Unable to find test script which goes by the name " + testObj.TestCaseEnum.DeclaredName());
                    }

                }
                // Passing null clears the filter on each port. This is reached only when the loop
                // finishes without an exception.
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.Port_1);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.Port_A);
                FWAppObj.FWHost.RTDataManager.bAddFunctionalAssertionPacket = false;
            }
            catch (Exception e)
            {
                // After an exception, the remaining tests in the list are not run, and the filters
                // set above are not cleared.
                LogExceptionIntoDebugLogger(e);
                FWAppObj.FWHost.RTDataManager.bAddFunctionalAssertionPacket = false;
            }
            // This cleanup runs after normal completion, after a stop request and after a caught
            // exception. It ends functional execution on the tester, re-enables communication,
            // restores the default configuration, resets console VBUS routing, and finally calls
            // StatusFormInitialization(false).
            m_ObjCommonConfi.objTester.End_FunctionalTest_Execution();
            m_ObjCommonConfi.objTester.IsTesterCommEn = true;
            m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DefaultConfig);
            if (FWAppObj.FWHost.ApplicationType == AppType.CONSOLE_APP)
            {
                m_ObjCommonConfi.objTester.Switch_VbusVoltage_Bet_LSADC0_LSADC_2(false);
                FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = false;
            }
            StatusFormInitialization(false);
        }

        /// <summary>
        /// Handles the PC and CPD UT roles for various FR/DRP testcases e.g 4.8.9, 4.8.10, 4.8.12, 4.8.13, 4.8.14, 5.3.1...
        /// </summary>
        private static void PCandCPDUTTypeHandling(ref bool bIs4_9_Required, ref bool bIs4_10_Required)
        {
            // Missing VIF values default to passive or Unknown, so an absent element never counts
            // as active.
            try
            {
                // Partner cable mode, present cable mode and device type are all read from the
                // port 1 VIF component model.
                Status? sStatusCPD = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Current_Partner_CableMode) ?? Status.passive;
                Status? sStatusPC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Present_Cable_Mode) ?? Status.passive;
                USBPDDeviceType? sDevType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Device_Type) ?? USBPDDeviceType.Unknown;

                // Checks for any selected test in the inclusive FR-swap enum range. For example,
                // DUT sink with UT source, present cable mode active and one FR-swap test selected
                // gives bIs4_9_Required = true.
                List<TestCaseHelper.TestCaseDetails> tempTestCaseList = ModuleHelper.TestCaseList.FindAll(x => x.IsSelected && x.TestCaseEnum >= ComplianceTestEnum.NUI_SOURCE_FR_SWAP_EXISTING_CONTRACT_INITIATOR && x.TestCaseEnum <= ComplianceTestEnum.NUI_SINK_FR_SWAP_EXISTING_CONTRACT_RESPONDER);
                if (tempTestCaseList.Count > 0)
                {
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DUT_is_Sink_UT_is_Source_or_Rp && (sStatusCPD == Status.active || sStatusPC == Status.active || sDevType == USBPDDeviceType.PD3_CBL || sDevType == USBPDDeviceType.PD3_DrpPort))
                    {
                        bIs4_9_Required = true;
                    }
                }

                // Same pattern for the DRP request range. Here the DUT must be source with UT
                // sink, and the qualifying device types are PD3_CBL or PD2_DRD instead of
                // PD3_DrpPort.
                tempTestCaseList = ModuleHelper.TestCaseList.FindAll(x => x.IsSelected && x.TestCaseEnum >= ComplianceTestEnum.NUI_SINK_DRP_REQUEST_OPR_AND_SNK_INITIATOR && x.TestCaseEnum <= ComplianceTestEnum.NUI_SOURCE_DRP_REQUEST_SNK_AND_OPR_RESPONDER);
                if (tempTestCaseList.Count > 0)
                {
                    if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DUT_is_Source_UT_is_Sink_or_Rd && (sStatusCPD == Status.active || sStatusPC == Status.active || sDevType == USBPDDeviceType.PD3_CBL || sDevType == USBPDDeviceType.PD2_DRD))
                    {
                        bIs4_10_Required = true;
                    }
                }


            }
            catch (Exception e)
            {
                // If an exception occurs, any flag already set above stays true.
                LogExceptionIntoDebugLogger(e);
            }
        }

        #region Common Method
        /// <summary>
        /// This method is called when an exception occur
        /// </summary>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            // Writes the exception's ToString, which includes its own stack, and also
            // Environment.StackTrace, which is the stack at this logging call rather than at the
            // throw.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BOTH, string.Format("###FUNCTIONAL Exception### {0} Error: {1} {0} at: {2} {0}  ###  ###", Environment.NewLine, objException, Environment.StackTrace), DebLogIdentifier.TTH_THREAD);
        }

        #endregion Common Method

        /// <summary>
        /// Returns the body of a GET response, or an empty string when an HttpRequestException
        /// occurs, which is printed to the console. Other exception types, such as
        /// TaskCanceledException on a timeout, propagate to the caller.
        /// </summary>
        public async Task<string> Main()
        {
            string strEnumDetails = "";
            using (var client = new HttpClient())
            {

                try
                {
                    var response = await client.GetAsync("http://192.168.1.166:5899/usb");
                    // A non-success status throws HttpRequestException, which the catch handles,
                    // so strEnumDetails stays empty.
                    response.EnsureSuccessStatusCode();
                    strEnumDetails = await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine("\nException Caught!");
                    Console.WriteLine("Message :{0} ", e.Message);
                }
                client.Dispose();


            }
            return strEnumDetails;
        }

        /// <summary>
        /// Collects the selected CV tool tests in a fixed check order: GoodCRC before/after, cable
        /// agnostic SRC Rp, then back-to-back Rp-Rp. The first and last collected become
        /// CVToolFirst and CVToolLast. With only the last two selected, First is
        /// CABLE_AGNOSTIC_SRC_RP and Last is BACK_TO_BACK_RP_RP. With one selected, both hold the
        /// same value, and with none the helper is left unchanged.
        /// </summary>
        public void UpdateCVToolSelectedTC()
        {
            try
            {
                List<ComplianceTestEnum> objCVToolList = new List<ComplianceTestEnum>();
                TestCaseDetails tempobj = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == ComplianceTestEnum.CV_TOOL_CONNECTED_BEFORE_AFTER_GOOD_CRC && x.IsSelected);
                if (tempobj != null) { objCVToolList.Add(tempobj.TestCaseEnum); }
                tempobj = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == ComplianceTestEnum.CV_TOOL_CABLE_AGNOSTIC_SRC_RP && x.IsSelected);
                if (tempobj != null) { objCVToolList.Add(tempobj.TestCaseEnum); }
                tempobj = ModuleHelper.TestCaseList.Find(x => x.TestCaseEnum == ComplianceTestEnum.CV_TOOL_CABLE_AGNOSTIC_BACK_TO_BACK_RP_RP && x.IsSelected);
                if (tempobj != null) { objCVToolList.Add(tempobj.TestCaseEnum); }
                if (objCVToolList.Count > 0)
                {
                    m_ObjFunHelper.CVToolFirst = objCVToolList.First();
                    m_ObjFunHelper.CVToolLast = objCVToolList.Last();
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Runs one hardcoded test case and calls only Validate on it, with no Configure or
        /// streamer stop, then generates an offline-trace report. Unlike ExecuteTestCase, the
        /// type-name match here is case-sensitive, and the message filters set here are not cleared
        /// afterwards.
        /// </summary>
        public void ExecuteTestCaseOffline()
        {
            try
            {
                List<MsgCatagory> eMsgCatagory = new List<MsgCatagory>() {
            MsgCatagory.USB_PD_STACK_MSG,
            MsgCatagory.PRL_MSG,
            MsgCatagory.PE_MSG,
            MsgCatagory.PHY_MSG,
            MsgCatagory.CONTROLLER_MSG,
            MsgCatagory.INVALID_PD_PACKETS,
            MsgCatagory.CONTROL_MSG,
          MsgCatagory.CONTROLLER_TESTMSG
            };

                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(eMsgCatagory, CommunicationPORT.Port_1);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(eMsgCatagory, CommunicationPORT.Port_A);

                ComplianceTestEnum complianceEnum = ComplianceTestEnum.STATIC_ROLE_ASSIGN_SRC_BEFORE_BAD_CRC_RESPONDER;

                // The details object is built directly instead of taken from TestCaseList, and the
                // description falls back to an empty string when none is found.
                TestCaseDetails objTestCaseObj = new TestCaseDetails(complianceEnum, AppFrameWork.EnumHelper.GetEnumDescription(complianceEnum) ?? "", TestGroup.NUI_PD3_PRL_SOURCE_INITIATOR, new SupportedDevice(true, true, true), "1");
                Assembly m_executingAssembly = Assembly.GetExecutingAssembly();
                Type testCaseType = m_executingAssembly.GetTypes()
                    .FirstOrDefault(t => t.Name == objTestCaseObj.TestCaseEnum.DeclaredName());
                if (testCaseType != null)
                {
                    var testCaseObj = (TestCase)Activator.CreateInstance(testCaseType, objTestCaseObj, this.m_ObjCommonConfi, m_ObjFunHelper);
                    testCaseObj.Validate();
                    ModuleHelper.GenerateReportForOfflineTrace(testCaseObj.ObjTestCaseDetails, "");
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
                FWAppObj.FWHost.RTDataManager.bAddFunctionalAssertionPacket = false;
            }
            finally
            {

            }
        }
    }
}
