/*
 * Holds a compliance test identifier with its start and stop times, stored as the strings given.
 */
using SelvaDex;
using AppFrameWork;

namespace TestCaseHelper
{
    public class TestTimeDetails
    {
        ComplianceTestEnum TestName;
        string startTime = "";
        string StopTime = "";

        public TestTimeDetails(ComplianceTestEnum testName, string startTime, string stopTime)
        {

            TestName = testName;
            this.startTime = startTime;
            StopTime = stopTime;
        }
    }
}
