/*
 * Holds one test's result and description, which start as Failed and empty until set.
 */
using C2APIScript.Model;
using AppFrameWork;
using SelvaDex;


namespace C2APIScript.Service
{
    internal class TBTTestData
    {
        public TestResult TestResult;
        public string TestDesc;

        public TBTTestData()
        {
            // A result that is never assigned stays Failed.
            TestResult = TestResult.Failed;
            TestDesc = string.Empty;
        }
    }
}
