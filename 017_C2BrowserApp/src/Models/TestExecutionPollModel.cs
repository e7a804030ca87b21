/*
 * Bundles a status snapshot, a result list and a summary for one poll. The status is read from
 * FWAppObj.FWHost when the object is constructed and is not refreshed later.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Web;

namespace C2BrowserApp.Models
{
    public class TestExecutionPollModel
    {
        public StatusModel AppStatus;
        public List<TestResultsModel> TestResults;
        public TestResultSummaryModel Summary;

        public TestExecutionPollModel()
        {
            TestResults = new List<TestResultsModel>();
            AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
            Summary = new TestResultSummaryModel();
        }
    }
}
