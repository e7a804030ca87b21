using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Summary of a completed run: the result counts of each MOI, for the report summaries.
    /// </summary>
    public class TestRunCompletedInfo
    {
        public List<MOISummary> MOIs { get; set; } = new List<MOISummary>();

        public class MOISummary
        {
            public PDAppMode Moi { get; set; }
            public int TotalTestCaseCount { get; set; }
            public int PassCount { get; set; }
            public int FailCount { get; set; }
            public int IncCount { get; set; }
            public int NSCount { get; set; }
            public int othersCount { get; set; }
        }
    }
}
