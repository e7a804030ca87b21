/*
 * Answers the client's polling for test results. The stored test lists, grouped by app mode, are
 * turned into a two-level tree of header and child result models and bundled with host state and
 * the shared result summary. Live runs read ModuleHelper.AllMoiTestList, while offline trace
 * analysis reads the C2 engine's OfflineTraceRes after waiting for it to fill. The GetCaps and
 * configure-controller views each wrap a single stored test object. Every tree build passes pass,
 * fail, skip and abort counts to ModuleHelper.TestResultSummary, so the summary returned alongside
 * comes from the same pass over the data.
 */
using AppFrameWork;
using BeltaRexC2;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule;
using C2BrowserApp.Models;
using C2BrowserApp.Helpers;
using PelvoTec;
using Microsoft.AspNetCore.Cors;

namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class ResultsController : ControllerBase
    {
        [HttpGet("GetTestResults")]
        public TestExecutionPollModel GetTestResults()
        {
            List<TestResultsModel> testResults = new List<TestResultsModel>();
            testResults = CreateTestResultsTree(ModuleHelper.AllMoiTestList);
            TestExecutionPollModel testExecutionPollModel = new TestExecutionPollModel();
            testExecutionPollModel.TestResults = testResults;
            testExecutionPollModel.AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
            testExecutionPollModel.Summary = ModuleHelper.TestResultSummary;
            // The shared summary object is modified and returned directly, so every poll sets the
            // export port on the same instance.
            testExecutionPollModel.Summary.UpdateExPortNumber(ModuleHelper.ActiveExport);
            return testExecutionPollModel;
        }

        [HttpPut("PutClearTestResults")]
        public void PutClearTestResults()
        {
            // Empties the whole mode-to-tests dictionary, so the next GetTestResults returns no
            // headers until the lists are filled again.
            ModuleHelper.AllMoiTestList.Clear();
        }

        [HttpGet("GetCapsResults")]
        public TestExecutionPollModel GetCapsResults()
        {
            List<TestResultsModel> testResults = new List<TestResultsModel>();
            testResults = CreateTestResult_GetCaps(true);
            // GetCaps status comes from HostStateGetCaps, while the configure-controller view
            // below reports the general HostState.
            return new TestExecutionPollModel
            {
                TestResults = testResults,
                AppStatus = new StatusModel(FWAppObj.FWHost.HostStateGetCaps, FWAppObj.FWHost.EthernetConnectionStatus)
            };
        }
        [HttpGet("GetConfigureControllerResults")]
        public TestExecutionPollModel GetConfigureControllerResults()
        {
            List<TestResultsModel> testResults = new List<TestResultsModel>();
            testResults = CreateTestResult_GetCaps(false);
            return new TestExecutionPollModel
            {
                TestResults = testResults,
                AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus)
            };
        }
        /// <summary>
        /// Headers with a null list or no selected tests are left out, and unselected tests never
        /// appear or count.
        /// </summary>
        public List<TestResultsModel> CreateTestResultsTree(Dictionary<PDAppMode, List<TestCaseDetails>> moiList)
        {
            int passCount = 0;
            int failCount = 0;
            int skipCount = 0;
            int abortCount = 0;
            List<TestResultsModel> testResults = new List<TestResultsModel>();

            foreach (PDAppMode header in moiList.Keys)
            {
                // Each header starts at NotExecuted and takes the result of any child with a lower
                // enum value, so it ends up showing the lowest-valued result among its children.
                TestResultsModel HeaderResult = new TestResultsModel
                {
                    DisplayString = EnumHelper.GetEnumDescription(header),
                    Id = header.ToString(),
                    Result = TestResult.NotExecuted,
                    Children = new List<TestResultsModel>()
                };
                List<TestCaseDetails> tests = moiList[header];
                if (tests != null)
                {
                    for (int i = 0; i < tests.Count; i++)
                    {
                        if (tests[i].IsSelected)
                        {
                            TestResultsModel testResult = new TestResultsModel(tests[i].TestId, tests[i].TestResultObject, tests[i].BRIVATRAPlotTraceLoc);
                            // While executing, the test matching PresentExecuTestEnum is shown as
                            // InProgress whatever its stored result, which also keeps it out of
                            // every count below.
                            if (FWAppObj.FWHost.HostState == HostState.Executing)
                            {
                                //PresentExecuTest == TestCaseEnum - LastTestCase
                                if (ModuleHelper.PresentExecuTestEnum == tests[i].TestCaseEnum)
                                {
                                    //Make Last test case status in progress
                                    testResult.Result = TestResult.InProgress;
                                }
                            }
                            if ((int)tests[i].TestCaseEnum == 660 || (int)tests[i].TestCaseEnum == 661)
                            {
                                //Resistance tests need not be considered in Passed, Failed, not supported, not executed list
                            }
                            else
                            {
                                // Warning counts as a fail, NotSupported and InProgress count
                                // nowhere, and every other remaining result is an abort. For
                                // children Pass, Warning, NotExecuted and InProgress, the pass,
                                // fail, skip and abort counts are 1, 1, 1 and 0.
                                if (testResult.Result == TestResult.Fail || testResult.Result == TestResult.Warning)
                                    failCount++;
                                else if (testResult.Result == TestResult.Pass)
                                    passCount++;
                                else if (testResult.Result == TestResult.NotExecuted)
                                    skipCount++;
                                else if (testResult.Result != TestResult.NotSupported && testResult.Result != TestResult.InProgress)
                                    abortCount++;
                            }
                            if (HeaderResult.Result > testResult.Result)
                                HeaderResult.Result = testResult.Result;
                            HeaderResult.Children.Add(testResult);
                        }
                    }

                    if (HeaderResult.Children.Count > 0)
                        testResults.Add(HeaderResult);
                }
            }
            // Counts are handed over on every call, including offline builds and empty
            // dictionaries, where all four are zero.
            ModuleHelper.TestResultSummary.AddTestResultsCount(passCount,failCount,skipCount,abortCount);
            return testResults;
        }

        /// <summary>
        /// Returns at most one item: the stored GetCaps test when isGetCaps is true, otherwise the
        /// DPAux test, and an empty list when that object is null.
        /// </summary>
        private List<TestResultsModel> CreateTestResult_GetCaps(bool isGetCaps = false)
        {
            List<TestResultsModel> testResults = new List<TestResultsModel>();
            try
            {
                TestCaseDetails testObj = null;
                //GetCaps DPAUX testResult
                if (isGetCaps)
                    testObj = ModuleHelper.TestResult_Getcaps;
                else
                    testObj = ModuleHelper.TestResultDPAux;

                if (testObj != null)
                {
                    TestResultsModel testResult = new TestResultsModel(testObj.TestId, testObj.TestResultObject, testObj.BRIVATRAPlotTraceLoc);
                    // In these single-test views, an InProgress state is reported as NotExecuted.
                    if (testResult.Result == TestResult.InProgress)
                        testResult.Result = TestResult.NotExecuted;
                    testResults.Add(testResult);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and an empty or partial list is returned instead of an error
                // response.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Break, ex.ToString(), DebLogIdentifier.Data);
            }
            return testResults;
        }

        [HttpGet("GetTestResultOffline")]
        public TestExecutionPollModel GetTestResultOffline()
        {
            var testResults = new List<TestResultsModel>();
            var numOfChecksInLoop = 10;
            var loopCounter = 0;
            // Polls up to ten times, calling WaitFor(5000) each time, until offline results
            // appear. After the last try it builds from whatever is present, which may give an
            // empty tree.
            while ((ControllerHelper.C2Engine.OfflineTraceRes.Count == 0) && (loopCounter < numOfChecksInLoop))
            {
                ControllerHelper.C2Engine.objtesterComm.WaitFor(5000);
                loopCounter++;
            }
            testResults = CreateTestResultsTree(ControllerHelper.C2Engine.OfflineTraceRes);
            TestExecutionPollModel testExecutionPollModel = new TestExecutionPollModel();
            testExecutionPollModel.TestResults = testResults;
            testExecutionPollModel.AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
            testExecutionPollModel.Summary = ModuleHelper.TestResultSummary;
            testExecutionPollModel.Summary.UpdateExPortNumber(ModuleHelper.ActiveExport);
            return testExecutionPollModel;
        }
    }
}
