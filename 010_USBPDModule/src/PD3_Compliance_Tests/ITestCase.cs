using TestCaseHelper;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;
using DevComponents.DotNetBar;


namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// THis class describes a test case - interface
    /// </summary>
    public interface ITestCase
    {
        /// <summary>
        /// Write-only, because a test case only receives its communication settings.
        /// </summary>
        PD_TesterCommCfg ObjComm { set; }
        TestCaseDetails testCase { get; set; }
        bool ExecuteTestcase();
        bool ValidateTest();
    }
}
