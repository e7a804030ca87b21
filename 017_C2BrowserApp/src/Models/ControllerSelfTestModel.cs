/*
 * Keeps a self-test case's id, name and result as private strings, all taken from the constructor
 * arguments.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class ControllerSelfTestModel
    {
        private string TestCaseID = "";
        private string TestCaseName = "";
        private string TestResult = null;

        public ControllerSelfTestModel(string testCaseID, string testCaseName, string testResult)
        {
            TestCaseID = testCaseID;
            TestCaseName = testCaseName;
            TestResult = testResult;
        }
    }
}
