namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    using AppFrameWork;
    using System.Collections.Generic;

    /// <summary>
    /// This model is generated for polling test case execution results with Desktop Application
    /// </summary>
    public class TestExecutionPollModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestExecutionPollModel"/> class.
        /// </summary>
        public TestExecutionPollModel()
        {
            TestResults = new List<TestResultsModel>();
            // Reads FWAppObj.FWHost at construction, so the status is a snapshot taken when the
            // poll result was created.
            AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
            Summary = new TestResultSummaryModel();
        }
        public StatusModel AppStatus;

        /// <summary>
        /// TestResults
        /// </summary>
        public List<TestResultsModel> TestResults;

        /// <summary>
        /// Summary
        /// </summary>
        public TestResultSummaryModel Summary;
    }

#pragma warning restore CS1591
}
