/*
 * Runs the selected IEC compliance tests whose ids fall in one enum range, one at a time, through
 * a shared USB 2.0 engine. For each test, the helper supplies the sub-test and common-check lists,
 * which are written into shared ModuleHelper state before the engine runs. The helper then folds
 * the outcome into the parent test's result. The current report folder is pointed at a per-test
 * subfolder for each run and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.IEC_Tests.TestCases
{
    class IEC_Engine
    {
        private IEC_Helper objIECHelper = null;
        private USB_2_0_Engine objUsb2_0Engine = null;
        PD_TesterCommCfg pD_TesterCommCfg = null;
        public IEC_Engine(PD_TesterCommCfg objtesterComm)
        {
            pD_TesterCommCfg = objtesterComm;
            objIECHelper = new IEC_Helper(pD_TesterCommCfg, objUsb2_0Engine);
            objUsb2_0Engine = new USB_2_0_Engine();
        }

        public bool ExecuteIECTestCases()
        {
            bool flag = true;
            // Saved so each test's subfolder is built from the same base, and so the finally block
            // can restore it.
            string folder = ModuleHelper.Current_MOIFolder;
            try
            {
                // The walk below runs only if this finds at least one selected test whose id lies
                // within the two bounds, inclusive.
                TestCaseHelper.TestCaseDetails testObjSample = ModuleHelper.TestCaseList.Find(x => ((x.IsSelected == true) && ((int)x.TestCaseEnum >= (int)TestCaseHelper.ComplianceTestEnum.IEC_TSI_EUT_035) && ((int)x.TestCaseEnum <= (int)TestCaseHelper.ComplianceTestEnum.IEC_TSI_EUT_045)));
                if (testObjSample != null)
                {
                    // Walks the whole list in order, filtering again by range and selection, so
                    // tests run in list order.
                    for (int indx = 0; indx < ModuleHelper.TestCaseList.Count; indx++)
                    {
                        testObjSample = ModuleHelper.TestCaseList[indx];
                        if ((int)testObjSample.TestCaseEnum >= (int)TestCaseHelper.ComplianceTestEnum.IEC_TSI_EUT_035 && (int)testObjSample.TestCaseEnum <= (int)TestCaseHelper.ComplianceTestEnum.IEC_TSI_EUT_045)
                        {
                            if (testObjSample.IsSelected)
                            {
                                // A null result means the helper found no applicable sub-tests for
                                // this id; that case is marked failed below.
                                var objCases = objIECHelper.DecideTestCases(testObjSample.TestCaseEnum);
                                if (objCases != null)
                                {
                                    // Shared per-test state is reset here so common-check data and
                                    // IEC results from the previous test do not carry over.
                                    USB_2_0_Engine.ObjCCEngine.ComChkProcData = new Dictionary<CommonValTypeEn, CommonValidation>();
                                    ModuleHelper.CommonCheckTestResult_IEC = new List<TestCaseHelper.TestCaseDetails>();
                                    ModuleHelper.TestCaseList_IEC = new List<TestCaseHelper.TestCaseDetails>();
                                    ModuleHelper.CommonVal_IEC = new List<CommonValTypeEn>();
                                    ModuleHelper.TestCaseList_IEC = objCases.ObjTestCases;
                                    ModuleHelper.CommonVal_IEC = objCases.ObjCCCases;
                                    // Built from the saved base rather than the current value, so
                                    // folders do not nest; a base X and test IEC_TSI_EUT_035 give
                                    // X joined with that test's declared name.
                                    ModuleHelper.Current_MOIFolder = Path.Combine(folder, testObjSample.TestCaseEnum.DeclaredName());
                                    IEC_TestCaseExecution(testObjSample);
                                    // Runs after execution, because it reads the results that the
                                    // execution step left behind.
                                    objIECHelper.UpdateMainTestResult(testObjSample);
                                }
                                else
                                {
                                    testObjSample.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObjSample.TestResultObject.UpdateTestDesc("Check the applicable test cases and confirm the failure");
                                }
                            }
                        }
                    }
  }
            }
            catch (Exception ex)
            {
                // An exception here ends the loop, so later selected tests in the range are not
                // run; it is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"ExecuteIECTestCases {ex}");
            }
            finally
            {
                // Runs on both normal and exceptional exit, so callers always see the original
                // folder again.
                ModuleHelper.Current_MOIFolder = folder;
            }
            return flag;
        }

        #region IEC_Testcases
        /// <summary>
        /// This method is used to execute IEC Testcases
        /// </summary>
        /// <param name="testObjSample"></param>
        private void IEC_TestCaseExecution(TestCaseHelper.TestCaseDetails testObjSample)
        {
            try
            {
                #region CommonVariableInitialization
                // ToLongDateString gives the date without the time of day, so the logged start and
                // stop values show only the date.
                ModuleHelper.TestCaseStartTime = DateTime.Now.ToLongDateString();
                // Recorded as the current test before the engine run.
                ModuleHelper.PresentExecuTestEnum = testObjSample.TestCaseEnum;
                #endregion

                // Runs the sub-tests placed in ModuleHelper.TestCaseList_IEC by the caller, in IEC
                // mode, writing to the tester's report object.
                objUsb2_0Engine.ExecuteTestCases(pD_TesterCommCfg.objReport, PDAppMode.IEC);
                testObjSample.TestExecutionStatus = TestRunningStatus.COMPLETED;
                /// to validate CC
                objIECHelper.Validate_CC_Check(testObjSample);
                // Set only after CC validation returns, so a throw in validation leaves IsExecuted
                // unchanged while the status still says COMPLETED.
                testObjSample.IsExecuted = true;

                ModuleHelper.TestCaseStopTime = DateTime.Now.ToLongDateString();
                string info = $"{testObjSample.DisplayName}" + "  -- StartTime :  " + ModuleHelper.TestCaseStartTime + ", StopTime : " + ModuleHelper.TestCaseStopTime;
                FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.FRAMEWORK, info);
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so the caller still goes on to
                // UpdateMainTestResult for this test.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"IEC_TestCaseExecution -  " +$"{ex}");
            }
        }
        #endregion
    }
}
