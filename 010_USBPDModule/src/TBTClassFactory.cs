/*
 * Runs a group of TBT power tests on a PD tester. The constructor sets message and VDM revisions
 * on one or two communication ports and records whether the cable is tethered. ExecuteTBTtests
 * checks the application type and the self-calibration status, then calls ExecuteTBTtestCases,
 * which walks the selected test cases in two passes: the load and power tests first, then the
 * short-protection tests. The static PD_Controller.CommPORT is shared by every method, switched to
 * Part_2 for second-port work and set back to Part_1 afterwards. Each test starts a streaming
 * service on a list of LSADC channels, runs per-port helpers into PDTestResult objects and then
 * stops the service.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System.Windows.Forms;
using TestCaseHelper;
using System.Linq;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Newtonsoft.Json;
using PortCount = AppFrameWork.PortCount;
using DebugModeType = AppFrameWork.DebugModeType;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Computed once, when the instance is created, as the ModuleHelper setting times 1000 (a
        /// setting of 3 gives 3000), so later changes to TBT_EloadDuration do not reach an existing
        /// instance.
        /// </summary>
        public int eLoadDuration = ModuleHelper.TBT_EloadDuration * 1000;
        public int defaulteLoadDuration = 100;
        /// <summary>
        /// Second-generation tester handle, copied from objComm.objTesterGen2 in the constructor.
        /// </summary>
        private BeltaRex.C2Gen2.PD_Controller_C2Gen2 c2EprObjTester;
        BeltaRex.FwMsgGrp FwMsgGroup;
        /// <summary>
        /// Communication configuration that owns the tester objects and the streaming service; it
        /// stays null if the constructor fails before assigning it.
        /// </summary>
        PD_TesterCommCfg objComm = null;
        /// <summary>
        /// Main tester controller, taken from objComm.objTester; its calls go to whichever port
        /// PD_Controller.CommPORT currently names.
        /// </summary>
        PD_Controller objtester = null;
        /// <summary>
        /// Supplies the connection images per port count and clears the TBT measurement data
        /// between tests.
        /// </summary>
        MultiPortHelper m_multiPortHelper = null;
        private int m_iPortAVconnEloadIndex = 2;
        private int m_iPortBVconnEloadIndex = 4;

        private int iPortAInd = 1;
        private int iPortBInd = 2;
        private int iMovFilter = 200;
        /// <summary>
        /// Set by the constructor from TestCable_P1; when true, TBT_5_4_Current_Limit_VCONN marks
        /// its test NotApplicable instead of running it.
        /// </summary>
        private bool IstetherdDUT = false;
        /// <summary>
        /// Reset to 1 before each dispatched test in ExecuteTBTtestCases.
        /// </summary>
        int slNo = 1;
        string measuredSrc = "C2";
        double vconnVoltage = 5.0;
        bool isDMMWrite = false;

        public TBTClassFactory(USBPDDeviceType devtype, PD_TesterCommCfg objcm)
        {
            try
            {
                objComm = objcm;
                objtester = objComm.objTester;
                c2EprObjTester = objComm.objTesterGen2;
                m_multiPortHelper = new MultiPortHelper(devtype, objcm);
                // Revisions are first set on the port CommPORT currently names; the block below
                // repeats them for the second port.
                objtester.SetTesterMsgRevNum(1, true);
                objtester.SetVDMRevNum(1, true);

                // For Dual and any larger PortCount value, CommPORT is switched to Part_2 for the
                // same two calls and then restored. Skipping the restore would send every later
                // tester call to the second port.
                if (ModuleHelper.TbtPortNo >= PortCount.Dual)
                {
                    PD_Controller.CommPORT = BeltaRex.CommunicationPORT.Part_2;
                    objtester.SetTesterMsgRevNum(1, true);
                    objtester.SetVDMRevNum(1, true);
                    PD_Controller.CommPORT = BeltaRex.CommunicationPORT.Part_1;
                }
                // Called after CommPORT is back at Part_1.
                objtester.Configure_GoodCRC_SpecRev(1);
                // Any other cable type clears the flag, so the value always reflects the current
                // P1 cable selection.
                if (ModuleHelper.TestCable_P1 == TestCable.USB_C_Tethered_Type) IstetherdDUT = true;
                else IstetherdDUT = false;
            }
            catch (Exception ex)
            {
                // Logged and swallowed; callers get no signal that construction failed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTClassFactory-> TBTClassFactory()" + ex, DebLogIdentifier.None);
            }

        }

        public void ExecuteTBTtests()
        {
            try
            {
                // The Eload firmware version string is split on '/' into two numbers; for example
                // "2/5" gives version 2 and subversion 5. Without a '/' both stay 0, and TryParse
                // also leaves 0 for text that does not parse.
                double version = 0;
                double subversion = 0;
                string[] fwversplit = ModuleHelper.EloadFWVersion.Split('/');
                if (fwversplit.Length > 1)
                {
                    double.TryParse(fwversplit[0], out version);
                    double.TryParse(fwversplit[1], out subversion);
                }

                // In the Web application type the user is shown a message and the method returns
                // without running any test.
                if (FWAppObj.FWHost.ApplicationType == AppType.Web)
                {
                    FWAppObj.FWHost.ShowMessage("Kindly use upgraded Tester, contact Contoso support (" + FWAppObj.FWHost.SupportEmailID + ") for further details.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.OK, 15, false, false, null, null, null);
                    return;
                }

                // The resistance values are pushed into the model before the self-calibration
                // check; test cases run only when that check returns true.
                ModuleHelper.UpdateTBTResistanceValueIntoModel();
                if (ModuleHelper.CheckTBTSelfCalibrationStatus())
                {
                    ExecuteTBTtestCases();
                }
            }
            catch (Exception ex)
            {
                // Errors from any step, including the test run, are logged here and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTClassFactory-> ExecuteTBTtests()" + ex, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Counts selected test cases whose enum is one of five load and current-limit tests,
        /// adding one for each match. For example, a list with 5_1 and 5_3 selected and 2_4
        /// selected gives 2, because 2_4 is not one of the five. An empty list gives 0.
        /// </summary>
        public int GetCountOfSelectedTestCases()
        {
            int TestCount = 0;
            for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
            {
                TestCaseDetails testCase = ModuleHelper.TestCaseList[i];
                if (testCase.IsSelected)
                {
                    if (testCase.TestCaseEnum == ComplianceTestEnum.TBT_5_1_Power_Capacity_Host_Test)
                        TestCount = TestCount + 1;
                    else if (testCase.TestCaseEnum == ComplianceTestEnum.TBT_5_2_Power_Capacity_Host_And_Device_Test)
                        TestCount = TestCount + 1;
                    else if (testCase.TestCaseEnum == ComplianceTestEnum.TBT_2_8_Power_Capacity_Host_And_Device_Test)
                        TestCount = TestCount + 1;
                    else if (testCase.TestCaseEnum == ComplianceTestEnum.TBT_5_3_Current_Limit_On_VBUS_LOAD_CDP)
                        TestCount = TestCount + 1;
                    else if (testCase.TestCaseEnum == ComplianceTestEnum.TBT_5_4_Current_Limit_On_VCONN_LOAD_CDP)
                        TestCount = TestCount + 1;
                }
            }
            // Unselected entries and the other TBT test types never change the count.
            return TestCount;
        }

        public void ExecuteTBTtestCases()
        {
            try
            {
                // Sink capabilities are set on the port CommPORT currently names before any test
                // runs.
                objtester.SetSinkCapabilities(3, 5.0, 5.0, 12.0, 5.0, 20.0, 5.0);
                // The sub-sample ratio is taken from ModuleHelper.SetSamplingRatio and stored on
                // objComm for the LSADC streaming used by the tests.
                objComm.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, false, 100);
                // The IR drop API is turned off only in StandAlone mode, but the finally block
                // turns it back on for every application type.
                if (FWAppObj.FWHost.ApplicationType == AppType.StandAlone)
                {
                    objComm.m_StrmSrv.IsEnableIRDropAPI = false;
                }

                // Only an exact Dual count repeats the sink capabilities on Part_2; Triple does
                // not, unlike the constructor's >= check.
                if (ModuleHelper.TbtPortNo == PortCount.Dual)
                {
                    PD_Controller.CommPORT = CommunicationPORT.Part_2;
                    objtester.SetSinkCapabilities(3, 5.0, 5.0, 12.0, 5.0, 20.0, 5.0);
                    PD_Controller.CommPORT = CommunicationPORT.Part_1;
                }
                // Cleared before the first test and again after each dispatched test, so one
                // test's measurements never carry into the next.
                m_multiPortHelper.ClearTBTMeasurmentData();

                // FindAll takes a snapshot of the selected entries, so the loops work on a fixed
                // list. With no selection nothing runs, but the finally block still restores the
                // IR drop flag.
                var selectedTestcases = ModuleHelper.TestCaseList.FindAll(x => x.IsSelected == true);
                if (selectedTestcases.Count > 0)
                {
                    for (int i = 0; i < selectedTestcases.Count; i++)
                    {
                        TestCaseDetails testcase = selectedTestcases[i];
                        if (testcase.IsSelected)
                        {
                            // A user stop is checked before each test; returning here still runs
                            // the finally block.
                            if (objComm.IsuserStopped())
                                return;

                            slNo = 1;
                            // Test types not listed here, including 5_1 and the two
                            // short-protection tests, do nothing in this first pass.
                            switch (testcase.TestCaseEnum)
                            {
                                case ComplianceTestEnum.TBT_5_2_Power_Capacity_Host_And_Device_Test:
                                case ComplianceTestEnum.TBT_2_8_Power_Capacity_Host_And_Device_Test:
                                    // Each test is bracketed by DebugLogging calls, true at the
                                    // start and false at the end, with the current time and the
                                    // test case.
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_5_2_Power_Capacity_Host_And_Device_Execution(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    // With three ports, the hardware is reconnected after this
                                    // test, as it is after 4_2 and 4_3.
                                    if (ModuleHelper.TbtPortNo == PortCount.Triple)
                                    {
                                        ReconnectHardware();
                                    }
                                    break;
                                case ComplianceTestEnum.TBT_5_3_Current_Limit_On_VBUS_LOAD_CDP:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_5_3_Current_Limit_VBUS(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_5_4_Current_Limit_On_VCONN_LOAD_CDP:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_5_4_Current_Limit_VCONN(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_5_5_Thunderbolt_Initial_plug_in_Event_Inrush_Current_Test:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_5_5_Thunderbolt_Initial_plug_Event_Inrush(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_5_8_Power_Consumption_for_Bus_Powered_Devices:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_5_8_Power_Consumption_for_Bus_Powered_Devices(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_2_9_TBT_Load_Test_and_Steady_State_Power_Draw_Host_with_Non_TBT_Device:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_2_9_Power_Capacity_Host_with_Non_TBT_Execution(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_2_10_Host_Charging_Power_consumption_Test:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_2_10_Host_Charging_Power_consumption_Test(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_2_15_Load_Consistency_Test:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_2_15_Load_Consistency_Test(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    break;
                                case ComplianceTestEnum.TBT_4_2_Minimum_PDO_Check:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_4_2_Minimun_PDO_Check(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    if (ModuleHelper.TbtPortNo == PortCount.Triple)
                                    {
                                        ReconnectHardware();
                                    }
                                    break;
                                case ComplianceTestEnum.TBT_4_3_Power_Check_in_UUT_Sleep_Mode:
                                    objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                    TBT_4_3_Power_Check_UUT_Sleep_Mode(testcase);
                                    objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                                    if (ModuleHelper.TbtPortNo == PortCount.Triple)
                                    {
                                        ReconnectHardware();
                                    }
                                    break;
                            }
                            // Clears the measurement data even for entries that matched no case.
                            m_multiPortHelper.ClearTBTMeasurmentData();
                        }
                    }

                    // Second pass, so the VBUS and VCONN short-protection tests always run after
                    // every load test, whatever their order in the list.
                    for (int i = 0; i < selectedTestcases.Count; i++)
                    {
                        TestCaseDetails testcase = selectedTestcases[i];
                        if (testcase.IsSelected)
                        {
                            if (objComm.IsuserStopped())
                                return;

                            if (testcase.TestCaseEnum == ComplianceTestEnum.TBT_2_4_Short_Protection_VBUS_C2_defaultPDO)
                            {
                                objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                TBT_2_4_Short_Protection_VBUS(testcase);
                                objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                            }
                            if (testcase.TestCaseEnum == ComplianceTestEnum.TBT_2_6_Short_Protection_VCONN_C2_defaultPDO_Special_Type)
                            {
                                objComm.DebugLogging(testcase.DisplayName, true, DateTime.Now.ToLongTimeString(), testcase);
                                TBT_2_6_Short_Protection_VCONN(testcase);
                                objComm.DebugLogging(testcase.DisplayName, false, DateTime.Now.ToLongTimeString(), testcase);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> ExecuteTBTtestCases()" + ex, DebLogIdentifier.None);
            }
            finally
            {
                // Restores the IR drop API after normal completion, a user stop or an exception.
                objComm.m_StrmSrv.IsEnableIRDropAPI = true;
            }

        }

        /// <summary>
        /// Measures the VBUS current limit on port 1, and also on port 2 when two or more ports are
        /// configured, adding one child result per port to the test's result object. The test runs
        /// only if the user answers Yes to the connection prompt.
        /// </summary>
        public bool TBT_5_3_Current_Limit_VBUS(TestCaseDetails testObj)
        {
            bool status = false;

            try
            {
                bool result = true;
                // The controller is set to DP_dongle and then SPL_5A, followed by the sink
                // capabilities, before the user is prompted.
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DP_dongle);
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SPL_5A);
                SetSinkCapConfiguration();
                string imgName = string.Empty;
                // A three-port setup uses the two-port connection image.
                if (ModuleHelper.TbtPortNo == PortCount.Triple)
                {
                    imgName = m_multiPortHelper.GetTBTPortImage(PortCount.Dual);
                }
                else
                {
                    imgName = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                }
                // The prompt's default response is No, so only an explicit Yes starts the
                // measurement.
                var reply = FWAppObj.FWHost.ShowMessage(string.Format("Please connect {0} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", OriginType.Orign1.DeclaredName()), imgName, ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, AppFrameWork.ResponseButton.No, 400, 0, "", false, null, false, null, null, null);
                if (reply.ResponseButton == AppFrameWork.ResponseButton.Yes)
                {
                    // The child result is named after the test enum with a port suffix and given
                    // index 0; the second port uses index 1.
                    PDTestResult testObjtestRes = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_Port_1", 0);

                    List<LSADC_Channel> channelList = null;
                    // A single port streams only Orign1 current and voltage; more ports add the
                    // Orign2 voltage and current channels.
                    if (ModuleHelper.TbtPortNo == PortCount.Single)
                        channelList = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Orign1_Current, LSADC_Channel.Vbus_Orign1_Voltage, };
                    else
                        channelList = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Orign1_Current, LSADC_Channel.Vbus_Orign1_Voltage,
                                                                   LSADC_Channel.Vbus_Orign2_Voltage, LSADC_Channel.Vbus_Orign2_Current,};
                    objComm.Start_Service(testObj.DisplayName, channelList, false, false, true);
                    // Waits 1000 ms after starting the stream before any measurement.
                    objComm.WaitFor(1000);
                    // The VBUS drop interrupt is enabled around both port measurements and
                    // disabled at the end of the block.
                    objtester.SptVbusDropInterupt(true);
                    // The helper fills the result through ref, using port number 1; port 2 passes
                    // 2.
                    Current_Limit_VBUS_New(ref testObjtestRes, 1);
                    testObj.TestResultObject.AddTest(testObjtestRes);
                    if (ModuleHelper.TbtPortNo >= PortCount.Dual)
                    {
                        PDTestResult testObjtestRes2 = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_Port_2", 1);
                        Current_Limit_VBUS_New(ref testObjtestRes2, 2);
                        testObj.TestResultObject.AddTest(testObjtestRes2);
                        // CommPORT is set back to Part_1 after the second-port measurement.
                        PD_Controller.CommPORT = CommunicationPORT.Part_1;
                    }
                    objtester.SptVbusDropInterupt(false);
                    objComm.Stop_Service(testObj.DisplayName, true,testObj);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "User clicked Cancel in the UUT selection");
                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_3_Current_Limit_VBUS()" + ex, DebLogIdentifier.None);
            }
            // Runs after both the normal path and the exception path, so later calls always target
            // Part_1.
            PD_Controller.CommPORT = CommunicationPORT.Part_1;
            return status;
        }

        /// <summary>
        /// Runs the VBUS short-protection test with the short board attached, after a prompt. A
        /// single port writes straight into the test's result object. With more ports, each port
        /// gets a PortA or PortB child result that is added to the test and also passed to
        /// UpdateTestResult.
        /// </summary>
        public bool TBT_2_4_Short_Protection_VBUS(TestCaseDetails testObj)
        {
            bool result = false;
            try
            {
                // The connection image depends on the port count: the single-port image for
                // Single, the two-port image for Dual and above.
                string image = "TBT_Singleport_Short.PNG";
                if (ModuleHelper.TbtPortNo >= PortCount.Dual)
                    image = "TBT_Twoport_Short.PNG";
                var reply = FWAppObj.FWHost.ShowMessage("Please connect Contoso-USB-PD-SHT Board to C2 controller. Click OK to proceed or Click cancel to skip this test case.", image, ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, AppFrameWork.ResponseButton.No, 400, 0, "", false, null, false, null, null, null);
                // Only a No response skips; the test is marked Skip with a description, and the
                // finally block still resets the short configuration.
                if (reply.ResponseButton == AppFrameWork.ResponseButton.No)
                {
                    testObj.TestResultObject.UpdateTestDesc("Contoso-USB-PD-SHT test fixture was not connected.", -1);
                    testObj.TestResultObject.UpdateTestResult(TestResult.Skip);
                    return false;
                }
                // Same controller and sink setup as the current-limit tests, applied after the
                // prompt.
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DP_dongle);
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SPL_5A);
                SetSinkCapConfiguration();
                List<LSADC_Channel> channelList = null;
                if (ModuleHelper.TbtPortNo == PortCount.Single)
                    channelList = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Orign1_Current, LSADC_Channel.Vbus_Orign1_Voltage, };
                else
                    channelList = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Orign1_Current, LSADC_Channel.Vbus_Orign1_Voltage,
                                                                   LSADC_Channel.Vbus_Orign2_Voltage, LSADC_Channel.Vbus_Orign2_Current,};
                objComm.Start_Service(testObj.DisplayName, channelList, false, false, true);
                objComm.WaitFor(1000);
                // A single port reuses the test's own result object; multi-port runs build one
                // child result per port.
                if (ModuleHelper.TbtPortNo == PortCount.Single)
                {
                    Short_Protection_VBUS_New(testObj.TestResultObject, 1);
                }
                else
                {
                    // Unlike the current-limit test, CommPORT is set explicitly before each port's
                    // helper call: Part_1 for port 1 and Part_2 for port 2.
                    PD_Controller.CommPORT = CommunicationPORT.Part_1;
                    PDTestResult testObjtestResDup = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_PortA", "");
                    Short_Protection_VBUS_New(testObjtestResDup, 1);
                    testObj.TestResultObject.AddTest(testObjtestResDup);
                    // The child result is passed to the parent after each port, so the parent sees
                    // port A's result and then port B's.
                    testObj.TestResultObject.UpdateTestResult(testObjtestResDup.TestResult);
                    PD_Controller.CommPORT = CommunicationPORT.Part_2;
                    testObjtestResDup = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_PortB", "");
                    Short_Protection_VBUS_New(testObjtestResDup, 2);
                    testObj.TestResultObject.AddTest(testObjtestResDup);
                    testObj.TestResultObject.UpdateTestResult(testObjtestResDup.TestResult);
                    PD_Controller.CommPORT = CommunicationPORT.Part_1;
                }
                objComm.Stop_Service(testObj.DisplayName, true,testObj);
            }
            catch (Exception ex)
            {
                // On an exception the short configuration is disabled here, and the finally block
                // then applies its two calls as well.
                objtester.SetTBTShortConfiguration(TBT_Configuration.SHort_Dis);
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_2_4_Short_Protection_VBUS()" + ex, DebLogIdentifier.None);
            }
            finally
            {
                // After every path, the NonTBT_En configuration is applied first and SHort_Dis
                // second.
                objtester.SetTBTShortConfiguration(TBT_Configuration.NonTBT_En);
                objtester.SetTBTShortConfiguration(TBT_Configuration.SHort_Dis);
            }

            return result;

        }

        /// <summary>
        /// Measures the VCONN current limit per port, first with normal CC communication and then
        /// with CC2 communication, adding a child result for each run. Tethered devices are marked
        /// NotApplicable without prompting.
        /// </summary>
        public bool TBT_5_4_Current_Limit_VCONN(TestCaseDetails testObj)
        {
            bool status = false;

            try
            {
                if (IstetherdDUT == false)
                {
                    bool result = true;
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DP_dongle);
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SPL_5A);
                    SetSinkCapConfiguration();
                    string imgName = string.Empty;
                    if (ModuleHelper.TbtPortNo == PortCount.Triple)
                    {
                        imgName = m_multiPortHelper.GetTBTPortImage(PortCount.Dual);
                    }
                    else
                    {
                        imgName = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                    }
                    var reply = FWAppObj.FWHost.ShowMessage(string.Format("Please connect {0} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", OriginType.Orign1.DeclaredName()), imgName, ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, AppFrameWork.ResponseButton.No, 400, 0, "", false, null, false, null, null, null);
                    if (reply.ResponseButton == AppFrameWork.ResponseButton.Yes)
                    {
                        List<LSADC_Channel> channelList = null;
                        // Streams resistor-set, before-PPS, after-PPS and Iload channels for
                        // Orign1, plus the matching Orign2 channels when there is more than one
                        // port.
                        if (ModuleHelper.TbtPortNo == PortCount.Single)
                            channelList = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Orign1_Resistor_Set, LSADC_Channel.Orign1_Before_PPS, LSADC_Channel.Orign1_After_PPS, LSADC_Channel.Vbus_Orign1_Iload };
                        else
                            channelList = new List<LSADC_Channel>() { LSADC_Channel.Vbus_Orign1_Resistor_Set, LSADC_Channel.Orign1_Before_PPS, LSADC_Channel.Orign1_After_PPS, LSADC_Channel.Vbus_Orign1_Iload,
                                                                      LSADC_Channel.Orign2_Before_PPS, LSADC_Channel.Vbus_Orign2_Resistor_Set, LSADC_Channel.Vbus_Orign2_Iload, LSADC_Channel.Orign2_After_PPS};

                        objComm.Start_Service(testObj.DisplayName, channelList, false, false, true);
                        objComm.WaitFor(1000);
                        // In StandAlone mode the Eload is configured with false and null, followed
                        // by a 100 ms wait, before the first measurement.
                        if (FWAppObj.FWHost.ApplicationType == AppType.StandAlone)
                        {
                            objtester.ConfigEload(false, null);
                            objComm.WaitFor(100);
                        }

                        PDTestResult testObjtestRes = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_Port_1", 0);
                        // The third argument selects the CC2 pass: false here, then true after
                        // CCIncrease is applied.
                        Current_Limit_VCONN_New(ref testObjtestRes, 1, false);
                        testObj.TestResultObject.AddTest(testObjtestRes);

                        objtester.SetControllerConfiguration(ControllerConfigEnum.CCIncrease);

                        PDTestResult testObjtestResCC2 = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_Port_1_CC2_Communication", 0);
                        Current_Limit_VCONN_New(ref testObjtestResCC2, 1, true);
                        testObj.TestResultObject.AddTest(testObjtestResCC2);

                        // The controller is returned to TBTDefault and EnableRa_CC1 cleared before
                        // any second-port work.
                        objtester.SetControllerConfiguration(ControllerConfigEnum.TBTDefault);
                        objComm.EnableRa_CC1 = false;

                        // Port 2 runs both passes, with index 1 and port number 2, and only the
                        // boolean argument differs between them.
                        if (ModuleHelper.TbtPortNo >= PortCount.Dual)
                        {
                            PDTestResult testObjtestRes2 = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_Port_2", 1);
                            Current_Limit_VCONN_New(ref testObjtestRes2, 2,false);
                            testObj.TestResultObject.AddTest(testObjtestRes2);

                            PDTestResult testObjtestResCC = new PDTestResult($"{testObj.TestCaseEnum.DeclaredName()}_Port_2_CC2_Communication", 1);
                            Current_Limit_VCONN_New(ref testObjtestResCC, 2,true);
                            testObj.TestResultObject.AddTest(testObjtestResCC);

                            PD_Controller.CommPORT = CommunicationPORT.Part_1;
                        }
                        objComm.Stop_Service(testObj.DisplayName, true, testObj);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "User clicked Cancel in the UUT selection");
                    }
                }
                else
                {
                    // The tethered branch sets the result and description and starts no service.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("VCONN test cases are not applicable to Tethered Devices", -1);
                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_4_Current_Limit_VCONN()" + ex, DebLogIdentifier.None);
            }

            // TBTDefault and EnableRa_CC1 = false are applied on every path, including tethered
            // devices, a cancelled prompt and exceptions.
            objtester.SetControllerConfiguration(ControllerConfigEnum.TBTDefault);
            objComm.EnableRa_CC1 = false;

            return status;
        }
    }
}
