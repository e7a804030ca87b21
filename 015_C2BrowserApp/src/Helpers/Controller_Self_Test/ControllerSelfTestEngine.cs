/*
 * Runs the controller self-test. It creates a time-stamped report folder under the temp report
 * directory and switches the application into self-test mode. Then, for each enum value between
 * the self-test start and stop markers, it finds a class in this assembly with the same name,
 * creates it as a TestCase, and runs it inside a tester service session. Results go into an HTML
 * report, the debug logs are copied beside it, and each case comes back as a numbered summary row.
 * State passes through static ModuleHelper fields (the report folder, the port roles, the
 * unexpected-behaviour flag), so the report path must be set before the tests run.
 */
using AppFrameWork;
using C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases;
using C2BrowserApp.Models;
using static C2BrowserApp.Helpers.ControllerHelper;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule;

namespace C2BrowserApp.Helpers.Controller_Self_Test
{
    public class ControllerSelfTestEngine
    {
        /// <summary>
        /// Built from GetTesterCommCfgObject(true) and handed to every test case's constructor. It
        /// is also used to start and stop service sessions and to wait.
        /// </summary>
        public PD_TesterCommCfg objtesterComm = null;

        /// <summary>
        /// Logs exceptions for every method here and returns the tester to its initial state after
        /// each case.
        /// </summary>
        public ControllerSelfTestHelper objSelfTstHlper = null;

        public ControllerSelfTestEngine()
        {

            objtesterComm = PD_TesterCommCfg.GetTesterCommCfgObject(true);
            objSelfTstHlper = new ControllerSelfTestHelper();

        }
        /// <summary>
        /// To execute the Controller Self Test
        /// </summary>
        /// <returns></returns>
        public List<ControllerSelfTestModel> ControllerSelfTestCaseExecution()
        {
            // Whatever rows were added before an exception are still returned. If the failure
            // comes early, the list is empty.
            List<ControllerSelfTestModel> lsTestResult = new List<ControllerSelfTestModel>();
            try
            {
                #region -> Controller Self Test

                #region ->Update Folder

                string mainFolder = Path.Combine(FWAppObj.FWHost.DirTempreport, "ControllerSelfTest");
                // The format yields year_month_day_hour_minute_second_hundredths. The day uses
                // "d", so it has no leading zero.
                string subMainFolder = DateTime.Now.ToString("yyyy_MM_d_HH_mm_ss_ff");

                string moiFolder = Path.Combine(mainFolder, subMainFolder);

                // The port roles are set before the report path and the tests. The test cases then
                // switch PD_Controller.CommPORT themselves for each step.
                ModuleHelper.ActualCommunicationPORT = CommunicationPORT.PowerPort;
                ModuleHelper.IdealCommunicationPORT = CommunicationPORT.DataPort;
                // Only the pass with i == 0 updates the report path and runs the tests.
                for (int i = 0; i < 2; i++)
                {

                    if (i == 0)
                    {
                        // This must come before the tests, because ControllerSelfTesting writes
                        // its HTML report into ModuleHelper.Current_MOIFolder, which is set here.
                        ControllerSelfTest_UpdateReportPath(moiFolder);
                        ControllerSelfTesting(lsTestResult);
                    }
                }
                

                #endregion
                #endregion

            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return lsTestResult;
        }
        /// <summary>
        /// To execute the self test cases
        /// </summary>
        /// <param name="lsTestResult"></param>
        private void ControllerSelfTesting(List<ControllerSelfTestModel> lsTestResult)
        {
            // The cases run first. The port details and bring-up follow, and then the HTML report
            // is generated from the finished case list.
            List<TestCaseDetails> lsTestCases = Execute_Controller_SelfTest();
            //Updated Default ConfigEnum
            C2Engine.UpdateStaticVariable_Port_Details();
            C2Engine.Bringup_BeoforeCurrentExecution();
            objtesterComm.objReport.GenerateHTML_IEC_ControllerSelfTest(ModuleHelper.Current_MOIFolder, lsTestCases);
            ControllerSelfTestModel objTestResult = null;
            for (int i = 0; i < lsTestCases.Count; i++)
            {
                // Serial numbers start at 1, so the third case gets "3". Each row holds the serial
                // number, the declared name of the test enum and the declared name of its result.
                objTestResult = new ControllerSelfTestModel((i + 1).ToString(), lsTestCases[i].TestCaseEnum.DeclaredName(),
                    lsTestCases[i].TestResultObject.TestResult.DeclaredName());
                lsTestResult.Add(objTestResult);
            }
        }
        /// <summary>
        /// Controller Self_Test 
        /// </summary>
        /// Hard Rest
        /// Soft Rest
        /// MOI Change
        /// Attach / Detach Sink and Source
        /// Invalid Message Detection
        public List<TestCaseDetails> Execute_Controller_SelfTest()
        {

            // The flag is cleared at the start so that a state left over from an earlier run does
            // not affect this one. It is only reset here, so once it becomes true during this
            // loop, every later case is marked Fail without Configure or Validate being called.
            ModuleHelper.IECUnExpectedBehaviour = false;
            List<TestCaseDetails> lsTestResult = new List<TestCaseDetails>();
            try
            {
                TestCaseDetails testObj = null;
                // The self-test group between its start and end markers (the upper bound is
                // exclusive); the values between the two markers must be contiguous.
                for (int i = (int)ComplianceTestEnum.START_Controller_SelfTest + 1; i < (int)ComplianceTestEnum.STOP_Controller_SelfTest; i++)
                {
                    ComplianceTestEnum testName = (ComplianceTestEnum)i;
                    string Description = EnumHelper.GetEnumDescription(testName);
                    // Every case is marked as supported for all six device flags.
                    SupportedDevice supportedDevice = new SupportedDevice(true, true, true, true, true, true);
                    testObj = new TestCaseDetails(testName, Description, TestGroup.IEC_ControllerSelfTest, supportedDevice,
                       testName.DeclaredName(), false);
                    testObj.IsSelected = true;
                    objtesterComm.DebugLogging(testObj.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), testObj);
                    Assembly thisAssem = Assembly.GetExecutingAssembly();
                    // The class is found by matching its simple name to the enum value's declared
                    // name; for example, IEC_Self_Test_PDC_Check maps to the class of that name.
                    // If no type matches, First throws InvalidOperationException. The catch below
                    // logs it, which ends the loop and skips the log copy.
                    Type t1 = thisAssem.GetTypes().First(t => t.Name == testObj.TestCaseEnum.DeclaredName());

                    if (t1 != null)
                    {
                        // The matched class must have a constructor taking (TestCaseDetails,
                        // PD_TesterCommCfg), as IEC_Self_Test_PDC_Check does.
                        TestCase test = (TestCase)Activator.CreateInstance(t1, testObj, objtesterComm);

                        List<LSADC_Channel> lsChannels = new List<LSADC_Channel>();
                        // These ADC channels are the ones passed to Start_Service for this case's
                        // session.
                        lsChannels = new List<LSADC_Channel>()
                                {
                                    LSADC_Channel.Current_C1,
                                    LSADC_Channel.Current_C2,
                                    LSADC_Channel.Voltage_CC1,
                                    LSADC_Channel.Voltage_CC2,
                                    LSADC_Channel.Voltage_Dp,
                                    LSADC_Channel.Voltage_Dn,
                                    LSADC_Channel.VBUS_Sense_VM,
                                    LSADC_Channel.VBUS_Sense_VP,
                                    LSADC_Channel.VBUS_Power_SW,
                                    LSADC_Channel.VBUS_Measure,
                                    LSADC_Channel.TESTER_TMP_IS,
                                    LSADC_Channel.TESTER_TMP_RDT
                                };

                        FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.AUTO, 400, 11, testObj.DisplayName + " is in progress");

                        // The service session wraps the whole case. It is stopped only after the
                        // error clear and the reset to initial state below.
                        objtesterComm.Start_Service(testObj.DisplayName, lsChannels, false, false, true);
                        objtesterComm.objTester.EnableDisable_TimeStampAssertionPacket(true);
                        if (ModuleHelper.IECUnExpectedBehaviour)
                        {
                            test.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                            test.ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unexpected behaviour observed, Check the previous test case and confirm the failure");

                        }
                        else
                        {
                            test.Configure();
                            test.Validate();
                        }

                        // After each case, both ports have their error buffers cleared and the
                        // tester is returned to its initial state. This happens before the service
                        // stops, so every case starts from the same condition.
                        ErrorClear();
                        objSelfTstHlper.IntialState(objtesterComm);

                        objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
                        objtesterComm.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, DateTime.Now.ToLongTimeString(), testObj);

                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "ComplianceTest : ExecuteQCtests() -> ");
                    }
                    lsTestResult.Add(testObj);
                }
                // Runs once, after all cases have finished. An exception in the loop skips it.
                CopyDataToCurrentSelfTestPath();

            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            // This message is shown whether or not the run threw.
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.AUTO, 400, 11, "Controller Self Test in progress. Please wait for few minutes");
            return lsTestResult;
        }
        /// <summary>
        /// To copy the data
        /// </summary>
        private void CopyDataToCurrentSelfTestPath()
        {
            try
            {
                string DirDebugFilePath = ModuleHelper.DirDebugFilePath;
                string moiPath = ModuleHelper.Current_MOIFolder + "\\DebugLogger.log";
                // File.Copy is called without overwrite, so it throws IOException if the
                // destination already exists. The catch logs it, and the second copy is then
                // skipped.
                if (File.Exists(DirDebugFilePath))
                {
                    File.Copy(DirDebugFilePath, moiPath);
                }

                // TempReportFolder is joined by plain concatenation, so it has to end with a path
                // separator.
                DirDebugFilePath = ModuleHelper.TempReportFolder + @"AppData\DebugLogger_DetailLogger.txt";
                 moiPath = ModuleHelper.Current_MOIFolder + "\\DebugLogger_DetailLogger.txt";
                if (File.Exists(DirDebugFilePath))
                {
                    File.Copy(DirDebugFilePath, moiPath);
                }
            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// To Clear the Error BUffer befor proceeding
        /// </summary>
        private void ErrorClear()
        {
            //Check1-------------------------------------------------
            PD_Controller.CommPORT = CommunicationPORT.DataPort;
            objtesterComm.WaitFor(1000);
            objtesterComm.objTester.Default_Eload_Error_Clear();
            objtesterComm.WaitFor(1000);

            PD_Controller.CommPORT = CommunicationPORT.PowerPort;
            objtesterComm.WaitFor(1000);
            objtesterComm.objTester.Default_Eload_Error_Clear();
            objtesterComm.WaitFor(1000);
        }
        /// <summary>
        /// To update the report 
        /// </summary>
        private void ControllerSelfTest_UpdateReportPath(string MainFolder)
        {
            try
            {
                // The self-test mode is set both on the host and on the tester config, before the
                // signal file is deleted and the backup is taken.
                FWAppObj.FWHost.AppdModePD = PDAppMode.CONTROLLER_SELF_TEST;
                objtesterComm.pdappActiveCTS = PDAppMode.CONTROLLER_SELF_TEST;

                ModuleHelper.DeleteAppSignalFile(true);
                ModuleHelper.BackUpFolder(true);
                //To Update the global variable moiFolder
                ModuleHelper.Current_MOIFolder = Path.Combine(MainFolder, PDAppMode.CONTROLLER_SELF_TEST.DeclaredName());
                if (!Directory.Exists(ModuleHelper.Current_MOIFolder))
                {
                    Directory.CreateDirectory(ModuleHelper.Current_MOIFolder);
                }



            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
        }
    }
}
