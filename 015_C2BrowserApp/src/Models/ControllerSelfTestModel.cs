namespace C2BrowserApp.Models
{
/// <summary>
    /// Controller Self Test Model
    /// </summary>
    public class ControllerSelfTestModel
    {
        /// <summary>
        /// These values live in private fields, are set only through the constructor, and no public
        /// member exposes them.
        /// </summary>
        private string TestCaseID = "";
        private string TestCaseName = "";
        private string TestResult = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSelfTestModel"/> class.
        /// </summary>
        /// <param name="testCaseID">Test Case ID</param>
        /// <param name="testCaseName">Test Case Name</param>
        /// <param name="testResult">Test Result</param>
        public ControllerSelfTestModel(string testCaseID, string testCaseName, string testResult)
        {
            TestCaseID = testCaseID;
            TestCaseName = testCaseName;
            TestResult = testResult;
        }
    }

}
