/*
 * Carries two text fields and a TestResult status as one report entry.
 */
using AppFrameWork;

namespace SelvaDex.ReportHelpers
{
    public class PDOTransition
    {
        public string PDOInfo { get; set; }
        public string VoltageInfo { get; set; }
        public TestResult Status { get; set; }
    }
}
