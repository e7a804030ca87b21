/*
 * Builds a display tree of test results from a PDTestResult and its nested steps. Each node takes
 * a name, a result and capture markers. It then adds children in order: a leaf for the
 * description, one node per secondary test, then one node per sub-test built by recursion.
 * Secondary tests use the PDSecTest constructor. Leaves use the five-argument constructor, which
 * sets no Id and no Children.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Web;

namespace C2BrowserApp.Models
{
    public class TestResultsModel
    {
        public string CaptureFileName;
        public List<TestResultsModel> Children;
        public string DisplayString;
        public string Id;
        public int ProtocolMarker;
        public TestResult Result;
        public double SignalStartMarker;
        public double SignalStopMarker;

        /// <summary>
        /// Defaults to a skipped result with empty text and an empty child list; the signal markers
        /// and ProtocolMarker stay zero.
        /// </summary>
        public TestResultsModel()
        {
            DisplayString = "";
            Id = "";
            Result = TestResult.SKIP;
            Children = new List<TestResultsModel>();
            CaptureFileName = "";
        }

        public TestResultsModel(string testStepId, TestCaseHelper.PDTestResult testStep, string captureFile = "")
        {
            // This child counter is shared: secondary tests and then sub-tests draw from it in
            // turn. For example, with two secondary tests and one sub-test under Id "3", the child
            // ids are 3.0, 3.1 and 3.2.
            int i = 0;
            Id = testStepId;
            // Uses TestName when it has text, otherwise TestDesc, falling back to an empty string
            // when TestDesc is null.
            if (!string.IsNullOrEmpty(testStep.TestName))
                DisplayString = testStep.TestName ?? "";
            else if (string.IsNullOrEmpty(testStep.TestName))
                DisplayString = testStep.TestDesc ?? "";
            else if (!string.IsNullOrEmpty(testStep.TestName) && string.IsNullOrEmpty(testStep.TestDesc))
                DisplayString = testStep.TestName ?? "";
            else
                return;
            CaptureFileName = captureFile;
            Result = testStep.TestResult;
            SignalStartMarker = testStep.dStartCapTime;
            SignalStopMarker = testStep.dStopCapTime;
            ProtocolMarker = testStep.ProtCaptureIndex;
            Children = new List<TestResultsModel>();
            // The description becomes the first child and reuses this node's result and markers,
            // so a step with both a name and a description shows the description one level down.
            if (!string.IsNullOrEmpty(testStep.TestDesc))
                Children.Add(new TestResultsModel(testStep.TestDesc, Result, SignalStartMarker, SignalStopMarker, ProtocolMarker));
            if (testStep.SecTestList?.Count > 0)
            {
                foreach (TestCaseHelper.PDSecTest secTestStep in testStep.SecTestList)
                    Children.Add(new TestResultsModel(string.Format("{0}.{1}", Id, i++), secTestStep));
            }
            if (testStep.TestList?.Count > 0)
            {
                foreach (TestCaseHelper.PDTestResult subTestStep in testStep.TestList)
                    Children.Add(new TestResultsModel(string.Format("{0}.{1}", Id, i++), subTestStep, captureFile));
            }
        }

        public TestResultsModel(string testStepId, TestCaseHelper.PDSecTest secTestStep)
        {
            Id = testStepId;
            // With neither a name nor a description the constructor returns early, leaving only Id
            // set and Children null.
            if (!string.IsNullOrEmpty(secTestStep.TestName))
                DisplayString = secTestStep.TestName;
            else if (!string.IsNullOrEmpty(secTestStep.TestDesc))
                DisplayString = secTestStep.TestDesc;
            else
                return;
            Result = secTestStep.GetTestResult();
            SignalStartMarker = secTestStep.StartTime;
            SignalStopMarker = secTestStep.StopTime;
            ProtocolMarker = secTestStep.ProtCaptureIndex;
            Children = new List<TestResultsModel>();
            if (!string.IsNullOrEmpty(secTestStep.TestDesc))
                Children.Add(new TestResultsModel(secTestStep.TestDesc, Result, SignalStartMarker, SignalStopMarker, ProtocolMarker));
        }

        public TestResultsModel(string testname, TestResult result, double signalStartMarker, double signalStopMarker, int protocolMarker)
        {
            // An empty or null name leaves DisplayString null.
            if (!string.IsNullOrEmpty(testname))
                DisplayString = testname ?? "";
            Result = result;
            SignalStartMarker = signalStartMarker;
            SignalStopMarker = signalStopMarker;
            ProtocolMarker = protocolMarker;
        }
    }
}
