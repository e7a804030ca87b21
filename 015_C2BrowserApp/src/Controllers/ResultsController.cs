/*
 * Answers the UI's result polls by turning stored test case details into a tree of
 * TestResultsModel nodes, with one root per PDAppMode and one child per selected test. Live
 * results come from ModuleHelper.AllMoiTestList and offline ones from
 * ControllerHelper.C2Engine.OfflineTraceRes. Both go through CreateTestResultsTree, which also
 * tallies result categories into ModuleHelper.TestResultSummary before that summary is attached to
 * the response. GetCaps and DP Aux runs each hold a single stored result, which
 * CreateTestResult_GetCaps shapes instead. Every response carries the host state and Ethernet
 * status alongside the results.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using SelvaDex;
using IxneRio;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using TestCaseHelper;
using USB_PDModule;
using TestCase_USBPD_C2_Enum = TestCaseHelper.ComplianceTestEnum;

namespace C2BrowserApp.Controllers
{
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class ResultsController : ControllerBase
    {
        #region C type controller

        [HttpGetAttribute("GetTestResults")]
        public TestExecutionPollModel GetTestResults()
        {
            List<TestResultsModel> TestResultsModel = new List<TestResultsModel>();

            // The tree is built before Summary is read, so the counts this pass hands to
            // AddTestResultsCount are already recorded when the summary is attached below.
            TestResultsModel = CreateTestResultsTree(USB_PDModule.ModuleHelper.AllMoiTestList);

            TestExecutionPollModel TestExecutionPollModel = new TestExecutionPollModel();
            TestExecutionPollModel.TestResults = TestResultsModel;
            TestExecutionPollModel.AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);

            TestExecutionPollModel.Summary = USB_PDModule.ModuleHelper.TestResultSummary;
            // UpdateExPortNumber is called on the module's TestResultSummary, which is then
            // returned with the response.
            TestExecutionPollModel.Summary.UpdateExPortNumber(USB_PDModule.ModuleHelper.ActiveExport);

            return TestExecutionPollModel;
        }

        [HttpPut("PutClearTestResults")]
        public void PutClearTestResults()
        {
            // Empties the mode-to-tests dictionary, so the next GetTestResults returns no roots
            // and passes all-zero counts.
            USB_PDModule.ModuleHelper.AllMoiTestList.Clear();
        }

        [HttpGetAttribute("GetCapsResults")]
        public TestExecutionPollModel GetCapsResults()
        {
            List<TestResultsModel> TestResultsModel = new List<TestResultsModel>();

            // Passing true selects the stored GetCaps result and also sets
            // FWAppObj.FWHost.AppdModePD to GetCaps. The status here uses HostStateGetCaps instead
            // of HostState.
            TestResultsModel = CreateTestResult_GetCaps(true);

            return new TestExecutionPollModel { TestResults = TestResultsModel, AppStatus = new StatusModel(FWAppObj.FWHost.HostStateGetCaps, FWAppObj.FWHost.EthernetConnectionStatus) };
        }

        [HttpGetAttribute("GetConfigureControllerResults")]
        public TestExecutionPollModel GetConfigureControllerResults()
        {
            List<TestResultsModel> TestResultsModel = new List<TestResultsModel>();

            // The default false selects ModuleHelper.TestResultDPAux as the single result
            // returned.
            TestResultsModel = CreateTestResult_GetCaps();

            return new TestExecutionPollModel { TestResults = TestResultsModel, AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus) };
        }

        /// <summary>
        /// Walks every mode in the dictionary and keeps only tests whose IsSelected is set; a mode
        /// with a null list or no selected tests gets no root. Each root starts at Not_Run and
        /// takes the lowest TestResult enum value among its children. Counts cover only the four
        /// groups passed to AddTestResultsCount, so results outside them, such as Not_Run, are not
        /// counted.
        /// </summary>
        private List<TestResultsModel> CreateTestResultsTree(Dictionary<PDAppMode, List<TestCaseDetails>> moiList)
        {
            int passCount = 0, failCount = 0, importantCount = 0, informationalCount = 0;
            List<TestResultsModel> tResults = new List<TestResultsModel>();

            foreach (PDAppMode moiMode in moiList.Keys)
            {
                TestResultsModel moiDisplayRoot = new TestResultsModel()
                {
                    DisplayString = EnumHelper.GetEnumDescription(moiMode),
                    Id = moiMode.DeclaredName(),
                    Result = TestResult.Not_Run,
                    Children = new List<TestResultsModel>()
                };

                List<TestCaseDetails> moiTestList = moiList[moiMode];
                if (moiTestList != null)
                {
                    for (int i = 0; i < moiTestList.Count; i++)
                    {
                        if (moiTestList[i].IsSelected)
                        {
                            TestResultsModel trModelChild = new TestResultsModel(
                                moiTestList[i].TestId, moiTestList[i].TestResultObject, moiTestList[i].BRIVATRAPlotTraceLoc);

                            // While the host is aborting, the child for the test currently
                            // executing (PresentExecuTestEnum) is shown as Aborted, whatever its
                            // stored result.
                            if (FWAppObj.FWHost.HostState == HostState.AbortingTest)
                            {
                                if (ModuleHelper.PresentExecuTestEnum == moiTestList[i].TestCaseEnum)
                                {
                                    trModelChild.Result = TestResult.Aborted;
                                }
                            }

                            // The two cable margin tests are counted from their stored
                            // TestResultObject result, so the Aborted override above never changes
                            // their tally. Every other test is counted from the displayed child
                            // result, where an override counts as informational.
                            if (
                                moiTestList[i].TestCaseEnum == TestCase_USBPD_C2_Enum.Cable_ElecMarker_SOP_MarginResult_Pass ||
                                moiTestList[i].TestCaseEnum == TestCase_USBPD_C2_Enum.Cable_ElecMarker_SOPPrim_MarginResult_Pass
                                )
                            {
                                if (moiTestList[i].TestResultObject.TestResult == TestResult.Pass_Warning || moiTestList[i].TestResultObject.TestResult == TestResult.Pass_Critical) importantCount++;
                                else if (moiTestList[i].TestResultObject.TestResult == TestResult.Pass) passCount++;
                                else if (moiTestList[i].TestResultObject.TestResult == TestResult.Fail) failCount++;
                                else if (moiTestList[i].TestResultObject.TestResult == TestResult.ONLINE_DOCUMENTATION || moiTestList[i].TestResultObject.TestResult == TestResult.Aborted) informationalCount++;
                            }
                            else
                            {
                                if (trModelChild.Result == TestResult.Pass_Warning || trModelChild.Result == TestResult.Pass_Critical) importantCount++;
                                else if (trModelChild.Result == TestResult.Pass) passCount++;
                                else if (trModelChild.Result == TestResult.Fail) failCount++;
                                else if (trModelChild.Result == TestResult.ONLINE_DOCUMENTATION || trModelChild.Result == TestResult.Aborted) informationalCount++;
                            }

                            // The smaller enum value wins, so which child result a root shows
                            // depends on the declaration order of TestResult.
                            if (moiDisplayRoot.Result > trModelChild.Result) moiDisplayRoot.Result = trModelChild.Result;

                            moiDisplayRoot.Children.Add(trModelChild);
                        }
                    }
                    if (moiDisplayRoot.Children.Count > 0) tResults.Add(moiDisplayRoot);
                }
            }
            // This line is reached even when the dictionary is empty, in which case all four
            // counts are zero.
            USB_PDModule.ModuleHelper.TestResultSummary.AddTestResultsCount(importantCount, passCount, informationalCount, failCount);
            return tResults;
        }

        /// <summary>
        /// Returns an empty list when the chosen case is null. Exceptions are logged and whatever
        /// was built so far is returned.
        /// </summary>
        private List<TestResultsModel> CreateTestResult_GetCaps(bool isGetCaps = false)
        {
            List<TestResultsModel> tResults = new List<TestResultsModel>();
            try
            {
                TestCaseDetails tCase = null;
                if (isGetCaps)
                {
                    tCase = USB_PDModule.ModuleHelper.TestResult_Getcaps;
                    FWAppObj.FWHost.AppdModePD = PDAppMode.GetCaps;
                }
                else
                    tCase = USB_PDModule.ModuleHelper.TestResultDPAux;

                if (tCase != null)
                {
                    TestResultsModel trModelChild = new TestResultsModel(tCase.TestId, tCase.TestResultObject, tCase.BRIVATRAPlotTraceLoc);
                    // For these single runs, an ONLINE_DOCUMENTATION result is reported as
                    // Aborted.
                    if (trModelChild.Result == TestResult.ONLINE_DOCUMENTATION)
                        trModelChild.Result = TestResult.Aborted;
                    tResults.Add(trModelChild);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, ex.ToString());
            }
            return tResults;
        }

        [HttpGetAttribute("GetTestResultOffline")]
        public TestExecutionPollModel GetTestResultOffline()
        {
            List<TestResultsModel> TestResultsModel = new List<TestResultsModel>();
            // Waits until the offline engine has produced at least one entry, calling
            // WaitFor(5000) at most ten times. If the results are still empty after that, the
            // method carries on and returns an empty tree.
            int retryCount = 10;
            int retryCounter = 0;
            while (ControllerHelper.C2Engine.OfflineTraceRes.Count == 0 && retryCounter < retryCount)
            {
                ControllerHelper.C2Engine.objtesterComm.WaitFor(5000);
                retryCounter++;
            }

            // A GetCaps entry in the offline results switches to the single GetCaps view. That
            // view reads ModuleHelper.TestResult_Getcaps rather than the offline dictionary and
            // also sets AppdModePD to GetCaps.
            if (ControllerHelper.C2Engine.OfflineTraceRes.ContainsKey(PDAppMode.GetCaps))
            {
                TestResultsModel = CreateTestResult_GetCaps(true);
            }
            else
            {
                // Otherwise the offline dictionary is shaped exactly like live results, including
                // the summary tally.
                TestResultsModel = CreateTestResultsTree(ControllerHelper.C2Engine.OfflineTraceRes);
            }
            TestExecutionPollModel TestExecutionPollModel = new TestExecutionPollModel();
            TestExecutionPollModel.TestResults = TestResultsModel;
            TestExecutionPollModel.AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);

            TestExecutionPollModel.Summary = USB_PDModule.ModuleHelper.TestResultSummary;
            TestExecutionPollModel.Summary.UpdateExPortNumber(USB_PDModule.ModuleHelper.ActiveExport);

            return TestExecutionPollModel;
        }

        #endregion
    }
}
