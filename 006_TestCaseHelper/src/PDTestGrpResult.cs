/*
 * Holds one test group's result and the TestCaseDetails under it. The constructor derives a
 * display name from the group's declared name. Each AddTest folds the child's result into the
 * group result before storing the child, so the group result reflects every child added so far.
 */
using AppFrameWork;
using SelvaDex;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TestCaseHelper
{
    public class PDTestGrpResult
    {
        #region Public Variables

        public string
        Testgrpname = "";
        public string
        TestgrpDisplayName = "";
        public string
        TestNameDesc = "";
        public string
        TestIndexStr = "";
        public int
        TestIndex = 0;
        public TestResult
        TestResult = TestResult.NotDecided;
        public List<TestCaseDetails>
        TestList = new List<TestCaseDetails>();

        public TestGroup
        TestgrpEnum = TestGroup.NONE;

        public bool
        IsSelected = false;
        public bool
        IsSupported = false;

        public PDTestGrpResult(TestGroup grpname, string description)
        {
            this.Testgrpname = grpname.DeclaredName();

            // The declared name must be at least nine characters, or Remove and Substring throw.
            // Eight characters are dropped, and a ninth as well when it is an underscore, so
            // "ABCDEFGH_Rest" becomes "Rest".
            string str = this.Testgrpname.Remove(0, 8); //Skip the group prefix and return the Rest of the string

            string firstchar = str.Substring(0, 1);

            if (firstchar == "_")
            {
                str = this.Testgrpname.Remove(0, 9);

            }

            this.TestgrpDisplayName = str;
            this.TestNameDesc = description;
        }

        public void AddTest(TestCaseDetails subTest)
        {
            UpdateTestResult(subTest.TestResultObject.TestResult);

            TestList.Add(subTest);

        }

        public void UpdateTestResult(TestResult testRes)
        {

            // Fail is final here and no later result replaces it. Pass yields only to Fail,
            // NotChecked takes only Fail or Pass, and any other current value takes whatever comes
            // next.
            if (this.TestResult == TestResult.Fail)
            {
            }
            else if (this.TestResult == TestResult.Pass)
            {
                if (testRes == TestResult.Fail)
                {
                    TestResult = testRes;
                }
            }
            else if (TestResult == TestResult.NotChecked)
            {
                if (testRes == TestResult.Fail || testRes == TestResult.Pass)
                {
                    TestResult = testRes;
                }
            }
            else
            {
                TestResult = testRes;
            }
        }



        #endregion Localvariables
    }
}
