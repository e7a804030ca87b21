/*
 * Carries one report line: its text, its count of leading spaces, its test result, and an optional
 * link's display text and target value.
 */
namespace AppFrameWork
{
    public class HtmlLineDetail
    {
        /// <summary>
        /// Omitted string arguments become the four-letter text "null", not a null reference, and
        /// an omitted result becomes NOT_EXECUTED.
        /// </summary>
        public HtmlLineDetail(string lineDetail = "null", int noOfSpaces = 0, TestResult testResultDetails = TestResult.NOT_EXECUTED, string linkDisplayString = "null", string linkDataValue = "null")
        {
            LineDetail = lineDetail;
            NoOfSpaces = noOfSpaces;
            TestResultDetails = testResultDetails;
            LinkDataValue = linkDataValue;
            LinkDisplayString = linkDisplayString;
        }
        public int NoOfSpaces { get; set; } //Number of empty spaces before printing 
        public string LinkDisplayString { get; set; } // Display name for the link
        public TestResult TestResultDetails { get; set; }
        public string LinkDataValue { get; set; } // relative file path/forward value
        public string LineDetail { get; set; }
        /// <summary>
        /// The constructor never sets this, so it stays null until assigned.
        /// </summary>
        public string ImageLoc { get; set; }

    }
}
