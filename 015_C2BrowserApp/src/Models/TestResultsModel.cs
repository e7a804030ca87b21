/*
 * Turns PD test results into a tree of nodes for polling clients. The main constructor copies a
 * test's name, result, markers and capture file, then adds a description leaf, a node per
 * secondary test and a recursive node per child test, with child ids built from the parent's id.
 * Leaf and secondary nodes set fewer fields, so the rest keep their default values.
 */
namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using TestCaseHelper;

    /// <summary>
    /// This model is generated for polling test case execution results
    /// </summary>
    public class TestResultsModel
    {
        /// <summary>
        /// Gives an empty node with Result NotSet and a non-null, empty Children list; the markers
        /// stay 0.
        /// </summary>
        public TestResultsModel()
        {
            DisplayString = "";
            Id = "";
            Result = TestResult.NotSet;
            Children = new List<TestResultsModel>();
            CaptureFileName = "";
        }
        public string CaptureFileName;
        /*******  PD  ********/
        public TestResultsModel(string testStepId, PDTestResult testStep, String captureFile = "")
        {
            // One counter spans both the secondary and the child loops, so with Id "3", two
            // secondary tests and one child test the ids are "3.0", "3.1" and "3.2".
            int childId = 0;
            Id = testStepId;
            // Uses TestName when it has text, otherwise TestDesc, or empty if that is null;
            // testStep itself must not be null.
            if (!string.IsNullOrEmpty(testStep.TestName))
                DisplayString = testStep.TestName ?? "";
            else if (string.IsNullOrEmpty(testStep.TestName))
                DisplayString = testStep.TestDesc ?? "";
            else if (string.IsNullOrEmpty(testStep.TestDesc))
                DisplayString = testStep.TestName ?? "";
            else
                return;
            CaptureFileName = captureFile;
            Result = testStep.TestResult;
            SignalStartMarker = testStep.dStartCapTime;
            SignalStopMarker = testStep.dStopCapTime;
            ProtocolMarker = testStep.ProtCaptureIndex;
            Children = new List<TestResultsModel>();

            // The description leaf comes first and gets no Id, Children or CaptureFileName, so
            // those stay null on it.
            if (!string.IsNullOrEmpty(testStep.TestDesc))
                Children.Add(new TestResultsModel(testStep.TestDesc, Result, SignalStartMarker, SignalStopMarker, ProtocolMarker));

            if (testStep.SecTestList?.Count > 0)
            {
                foreach (var secondary in testStep.SecTestList)
                    Children.Add(new TestResultsModel($"{Id}.{childId++}", secondary));
            }

            if (testStep.TestList?.Count > 0)
            {
                foreach (var childTest in testStep.TestList)
                {
                    string strCapture = captureFile;
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.IECConformance)
                    {


                        TestCaseDetails curr_iecTest = null;
                        // Keeps the first IEC test case whose display name or test id equals the
                        // child's TestName; if none matches, or its trace location is empty, the
                        // child inherits the parent's capture file.
                        foreach (TestCaseDetails test_det in USB_PDModule.ModuleHelper.TestCaseList_IEC)
                        {
                            if (test_det != null && (test_det.DisplayName == childTest.TestName || test_det.TestId == childTest.TestName))
                            {
                                curr_iecTest = test_det;
                                break;
                            }                      
                        }

                        if (curr_iecTest != null && !string.IsNullOrEmpty(curr_iecTest.BRIVATRAPlotTraceLoc))
                        {
                            strCapture = curr_iecTest.BRIVATRAPlotTraceLoc;
                        }
                    }
                    // The recursion builds the whole subtree, and child ids continue from the
                    // counter after any secondary nodes.
                    Children.Add(new TestResultsModel($"{Id}.{childId++}", childTest, strCapture));
                }
                
            }
        }

        public TestResultsModel(string testStepId, PDSecTest secTestStep)
        {
            Id = testStepId;
            // If both name and description are empty the node keeps only its Id; Result, markers
            // and Children stay at their defaults, so Children is null.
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
                Children.Add(new TestResultsModel(secTestStep.TestDesc,Result, SignalStartMarker, SignalStopMarker,  ProtocolMarker));
        }

        public TestResultsModel(string testname,TestResult result,double signalStartMarker, double signalStopMarker, int protocolMarker)
        {
            // With an empty name DisplayString stays null; Id, Children and CaptureFileName are
            // never set, so this node is a leaf whose Children is null.
            if (!string.IsNullOrEmpty(testname))
                DisplayString = testname ?? "";
            Result = result;
            SignalStartMarker = signalStartMarker;
            SignalStopMarker = signalStopMarker;
            ProtocolMarker = protocolMarker;
        }
        /// <summary>
        /// DisplayString
        /// </summary>
        public string DisplayString;

        /// <summary>
        /// Id
        /// </summary>
        public string Id;

        /// <summary>
        /// ProtocolMarker
        /// </summary>
        public int ProtocolMarker;

        /// <summary>
        /// Result
        /// </summary>
        public TestResult Result;

        /// <summary>
        /// SignalStartMarker
        /// </summary>
        public double SignalStartMarker;

        /// <summary>
        /// SignalStopMarker
        /// </summary>
        public double SignalStopMarker;

        public List<TestResultsModel> Children;
    }

#pragma warning restore CS1591
}
