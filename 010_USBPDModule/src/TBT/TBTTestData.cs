/*
 * Holds one test's outcome and description, starting as Untested with an empty description.
 */
using System.Windows.Forms;
using AppFrameWork;
using Brivatra.Core.FilesManager;
using System.Windows;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule.TBT
{
    class TBTTestData
    {
        public TestResult TestResult;
        public string TestDesc;
        public TBTTestData()
        {
            TestResult = TestResult.Untested;
            TestDesc = string.Empty;
        }
    }
}
