using System;
using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using BeltaRex;
using Brivatra.Report.SignLib.Concrete;
using Brivatra.Report.SignLib.Context;
using Brivatra.Report.SignLib.Interface;
using SelvaDex;
using SelvaDex.ReportHelpers;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        const int iTab123Col2 = 500;
        const int iTab45Col2 = 200;
        const int iTab6Col1 = 50;
        const int iTab6Col3 = 400;
        const int iTab6Col4 = 101;
        const int iTableCol5 = 100;

        public string StrManufactureTxt = "X";
        public string StrModalNoTxt = "X";
        public string StrSerialNoTxt = "X";
        public bool m_SelectEyeDiagram = false;

        int m_TestResultSlNo = 1;
        int _mIPrimTestPrefix = 1;
        int _mISecTestPrefix = 1;
        private string _base64String;
        AppFrameWork.IResultsTable propTable = null;
        List<ReportPictureData> m_listImages = new List<ReportPictureData>();

        /// <summary>Last message index and group number of each noise group of the running test.</summary>
        public List<Tuple<int, string>> NoiseTestGrpMsgIndex = null;

        /// <summary>PD messages of port A and port B of the most recent packet list.</summary>
        List<PDMessage> TotalMessageList_A = new List<PDMessage>();
        List<PDMessage> TotalMessageList_B = new List<PDMessage>();

        private Rev3Helper objRev3Hlper = new Rev3Helper();

        /// <summary>Signer for the generated reports.</summary>
        private HMACSignIn reportSigner = null;

        public Generate_BRIVATRA_Report_Module()
        {
            ISignatureStrategy concreteStrategy = new HMACSignatureStrategy();
            reportSigner = new HMACSignIn(concreteStrategy);
        }

        private void DebugModeHelper(string str)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Generate_BRIVATRA_Report_Module : " + str);
        }

        /// <summary>True when at least one test of the list is selected; a null list is not selected.</summary>
        public bool IsMOI_Selected(List<TestCaseDetails> testCaseList)
        {
            if (testCaseList == null)
                return false;
            return testCaseList.Exists(x => x.IsSelected);
        }

        /// <summary>Copies a file, replacing the target. Errors are logged.</summary>
        public void copyFile(string srcFile, string destFile)
        {
            try
            {
                File.Copy(srcFile, destFile, true);
            }
            catch (Exception ex)
            {
                DebugModeHelper("copyFile() -->> " + ex);
            }
        }

        /// <summary>The PD messages of a streamer message list (other categories left out).</summary>
        private List<PDMessage> GetMsgListForPDMessage(List<PDMessage> msgList)
        {
            if (msgList == null)
                return new List<PDMessage>();
            return msgList.FindAll(x => x != null && x.m_MsgCategory == MsgCatagory.PDMessage);
        }

        /// <summary>Report title for the selected MOIs, or with bExecutedOnly for the MOIs that ran.</summary>
        private string GetRunReportTitle(bool bExecutedOnly = false)
        {
            List<PDAppMode> mois = new List<PDAppMode>();
            foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> moi in ModuleHelper.AllMoiTestList)
            {
                if (bExecutedOnly ? ModuleHelper.IsMOI_Executed(moi.Value) : IsMOI_Selected(moi.Value))
                    mois.Add(moi.Key);
            }
            return ModuleHelper.GetReportTitle(mois);
        }

        /// <summary>
        /// Writes the HTML report of one test case to HTMLPath\TestId.html and records its location
        /// in ModuleHelper.HTML_Location_SelectedTestCases.
        /// </summary>
        public void GenerateHTML_Report_TestCase(string HTMLPath, PDAppMode MOI, TestCaseDetails objTestCaseDetails, DataStreamService objStrmServ)
        {
            try
            {
                var DateFolder = DateTime.Now.ToString("yyyy_MM_dd");
                var fileNameHtml = HTMLPath + @"\" + objTestCaseDetails.TestId + ".html";
                ReportHtml objHtmlWriter = new ReportHtml(fileNameHtml);
                ModuleHelper.HTML_Location_SelectedTestCases[objTestCaseDetails.TestCaseEnum.DeclaredName()] = fileNameHtml;

                objHtmlWriter.AddTitleWithBrivatraLogo(ModuleHelper.GetReportTitle(MOI));
                UpdateInformationHeaderMOI_HTML(MOI, objHtmlWriter);
                List<TestCaseDetails> ListSelectedCases = new List<TestCaseDetails>() { objTestCaseDetails };
                objHtmlWriter.AddTable(GetMOITestResults(MOI, ListSelectedCases));
                DetailedTestResult(MOI, fileNameHtml, objHtmlWriter, ListSelectedCases, false);
                if (objStrmServ != null)
                    GetHTML_packetList(objHtmlWriter, objStrmServ, objTestCaseDetails, fileNameHtml, false);
                InformationTables(DateFolder, MOI, objHtmlWriter, out HtmlTable objHtmlTable, out List<HtmlColumn> listHtmlColumn, out HtmlColumn objHtmlColumn,
                    true, true, true, false, false);
                SignReportHTML(objHtmlWriter);
                File.WriteAllText(fileNameHtml, "");   // CreateHtmlDoc writes only to a file that exists
                objHtmlWriter.CreateHtmlDoc(fileNameHtml);
            }
            catch (Exception e)
            {
                DebugModeHelper("GenerateHTML_Report_TestCase -->> " + e.ToString());
            }
        }

        /// <summary>
        /// Saves the data of one finished test case in folderLocation: its HTML and CSV reports,
        /// the HTML of each noise group, and the packet exports.
        /// </summary>
        public void Create_Data_ForEachTestCase(string folderLocation, PDAppMode MOI, TestCaseDetails objTestCaseDetails, DataStreamService objStrmServ)
        {
            try
            {
                Directory.CreateDirectory(folderLocation);
                GenerateHTML_Report_TestCase(folderLocation, MOI, objTestCaseDetails, objStrmServ);
                GenerateCSV_Report_TestCase(folderLocation, MOI, objTestCaseDetails, objStrmServ);
                if (NoiseTestGrpMsgIndex != null && NoiseTestGrpMsgIndex.Count > 0 && objStrmServ != null)
                    GenerateHTML_Report_EachNosieGrp(folderLocation, MOI, objTestCaseDetails, objStrmServ);
                SavePacketExportFiles(folderLocation, objTestCaseDetails.TestId, objTestCaseDetails.TestCaseEnum);
            }
            catch (Exception e)
            {
                DebugModeHelper("Create_Data_ForEachTestCase -->> " + e.ToString());
            }
        }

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
