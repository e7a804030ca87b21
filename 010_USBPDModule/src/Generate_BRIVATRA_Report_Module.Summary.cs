using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Fills objSummary with one entry per MOI of ModuleHelper.AllMoiTestList, counting its tests
        /// by selection and result. With bExecutedOnly, MOIs with no executed test are left out.
        /// </summary>
        private void Getsummary_Details_for_all_MOI(TestRunCompletedInfo objSummary, bool bExecutedOnly = false)
        {
            try
            {
                objSummary.MOIs.Clear();
                foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> moi in ModuleHelper.AllMoiTestList)
                {
                    if (moi.Value == null || (bExecutedOnly && !ModuleHelper.IsMOI_Executed(moi.Value)))
                        continue;

                    MOITestSummary objMoi = new MOITestSummary() { Moi = moi.Key };
                    foreach (TestCaseDetails test in moi.Value)
                    {
                        objMoi.TotalTestCaseCount++;
                        if (!test.IsSelected)
                        {
                            objMoi.NSCount++;
                            continue;
                        }
                        objMoi.SelectedCount++;
                        TestResult result = test.TestResultObject == null ? TestResult.NOT_EXECUTED : test.TestResultObject.TestResult;
                        if (!test.IsExecuted)
                            result = TestResult.NOT_EXECUTED;
                        switch (result)
                        {
                            case TestResult.PASS: objMoi.PassCount++; break;
                            case TestResult.FAIL: objMoi.FailCount++; break;
                            case TestResult.INCOMPLETE: objMoi.IncCount++; break;
                            case TestResult.NA: objMoi.NACount++; break;
                            case TestResult.WARNING: objMoi.WarningCount++; break;
                            case TestResult.ABORTED: objMoi.AbortedCount++; break;
                            case TestResult.NOT_EXECUTED: objMoi.NotExecutedCount++; break;
                        }
                    }
                    objMoi.othersCount = objMoi.SelectedCount - objMoi.PassCount - objMoi.FailCount - objMoi.IncCount;
                    objSummary.MOIs.Add(objMoi);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : Getsummary_Details_for_all_MOI() - ", ex);
            }
        }
    }
}
