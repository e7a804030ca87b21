/*
 * Builds a CSV summary of the current test run in the given folder and then signs it. The public
 * method writes the parts in a fixed order: an optional noise-board revision line, the information
 * header, and overall totals from OverallTestSummaryCSV. After those come per-MOI counts, the MOIs
 * that apply to the selected certification, detailed results for each executed MOI, results for
 * applicable MOIs with nothing executed, and the DUT maximum power. Detailed rows come from
 * GetPrimaryTestResults, which walks nested primary tests and hands secondary tests to
 * GetSecondaryTestResults. Most inputs are read from ModuleHelper static members and the framework
 * host.
 */
using Brivatra.Report.SignLib.Context;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using USB_PDModule;
using Brivatra.Report.SignLib;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Any exception while writing is caught and logged, so callers never see a failure; at
        /// most they get a partial or missing file.
        /// </summary>
        public void GenerateCSV_Summary_Exeuted_TestCases(string folderLocation)
        {
            try
            {
                string strDateTime = DateTime.Now.ToString("yyyy_MM_dd");

                // The name holds only the run count and the day, for example
                // folder\Summary_Run_3_yyyy_MM_dd.csv, so a second summary for the same run on the
                // same day replaces the first.
                string strPath = folderLocation + "\\Summary_Run_" + ModuleHelper.RunCount.ToString() + "_" + strDateTime + ".csv";
                // The second argument, false, truncates an existing file instead of appending to
                // it. The file is written in the windows-1250 code page.
                using (StreamWriter outputFile = new StreamWriter(strPath, false, System.Text.Encoding.GetEncoding("windows-1250")))
                {
                    outputFile.WriteLine("");
                    outputFile.WriteLine("");

                    // The noise-board revision line and its two blank lines are written only when
                    // this check returns true.
                    bool IsNBRev = ModuleHelper.NoiseBoardRevCheckReport();
                    if (IsNBRev)
                    {
                        outputFile.WriteLine(ModuleHelper.NoiseBoardRevCheck());
                        outputFile.WriteLine("");
                        outputFile.WriteLine("");
                    }

                    var AppPDModeActual = FWAppObj.FWHost.AppdModePD;
                    updateInformationHeaderMOI_CSV(AppPDModeActual, outputFile);
                    TestRunCompletedInfo objOverallSummary = new TestRunCompletedInfo();

                    // This must fill objOverallSummary before the next call and the per-MOI loop,
                    // because both read its MOIs list.
                    Getsummary_Details_for_all_MOI(objOverallSummary, true);
                    OverallTestSummaryCSV(outputFile, objOverallSummary);


                    outputFile.WriteLine("Test Summary - All MOI");
                    outputFile.WriteLine("");
                    for (int mecIndex = 0; mecIndex < objOverallSummary.MOIs.Count; mecIndex++)
                    {
                        string strMOIName = objOverallSummary.MOIs[mecIndex].Moi.DeclaredName();
                        outputFile.WriteLine(strMOIName + "- Test Summary");
                        outputFile.WriteLine("");
                        outputFile.WriteLine("PASS,FAIL,INCOMPLETE,NOT_SELECTED,OTHERS");
                        // The trailing comma leaves an empty sixth cell. NA and warning counts
                        // appear only in the overall totals, not per MOI.
                        outputFile.WriteLine(objOverallSummary.MOIs[mecIndex].PassCount + "," + objOverallSummary.MOIs[mecIndex].FailCount + "," + objOverallSummary.MOIs[mecIndex].IncCount + "," + objOverallSummary.MOIs[mecIndex].NSCount + "," + objOverallSummary.MOIs[mecIndex].othersCount + ",");


                    }
                    outputFile.WriteLine("");
                    outputFile.WriteLine("");
                    outputFile.WriteLine("Selected Certification - " + ModuleHelper.CurrentCertification.DeclaredName());
                    outputFile.WriteLine("");
                    outputFile.WriteLine("SI.NoApplicable MOI");
                    // SINo goes up only when a row is written, so numbering stays unbroken around
                    // skipped entries. For example, [A, NonCertification, B] gives rows 1,A and
                    // 2,B.
                    int SINo = 1;
                    for (int k = 0; k < ModuleHelper.ApplicableMOI_CurrentCerification.Count; k++)
                    {
                        var enumDescription = EnumHelper.GetEnumDescription(ModuleHelper.ApplicableMOI_CurrentCerification[k]);
                        // Entries are filtered by comparing description strings, not enum values.
                        // Any entry whose description matches NonCertification's is left out.
                        if (enumDescription != EnumHelper.GetEnumDescription(PDAppMode.NonCertification))
                        {
                            outputFile.WriteLine(SINo.ToString() + "," + EnumHelper.GetEnumDescription(ModuleHelper.ApplicableMOI_CurrentCerification[k]));
                            SINo++;
                        }

                    }

                    List<PDAppMode> NonSelectedMOIAppMode = new List<PDAppMode>();
                    List<TestCaseDetails> objTestCases = new List<TestCaseDetails>();
                    //Writing the Executed MOI Results

                    foreach (var item in ModuleHelper.AllMoiExecutedTestList.Keys)
                    {
                        // Sections appear in the dictionary's enumeration order, and each one gets
                        // its own header and column row.
                        objTestCases = ModuleHelper.AllMoiExecutedTestList[item];
                        if (objTestCases.Count > 0)
                        {
                            outputFile.WriteLine("");
                            outputFile.WriteLine("");
                            outputFile.WriteLine("Detailed Compliance Test Result: " + item.DeclaredName());
                            outputFile.WriteLine("");
                            outputFile.WriteLine("");
                            outputFile.WriteLine("Sl No, Test Name, Test Result");
                            for (int j = 0; j < objTestCases.Count; j++)
                            {
                                TestCaseDetails objTemp = objTestCases[j];

                                var testresult = GetPrimaryTestResults(objTemp.TestResultObject);
                                foreach (var resultRow in testresult)
                                {
                                    outputFile.WriteLine(resultRow);
                                }

                            }

                        }
                        else
                        {
                            // An MOI with no executed tests is remembered for the section below
                            // only if it applies to the current certification. Any other empty MOI
                            // is left out of the report.
                            if (ModuleHelper.ApplicableMOI_CurrentCerification.Contains(item))
                            {
                                NonSelectedMOIAppMode.Add(item);

                            }

                        }

                    }

                    for (int i = 0; i < NonSelectedMOIAppMode.Count; i++)
                    {
                        List<TestCaseDetails> objTestCases1 = new List<TestCaseDetails>();
                        // For these MOIs the full test list from AllMoiTestList is reported
                        // instead of the executed list.
                        bool Found = ModuleHelper.AllMoiTestList.TryGetValue(NonSelectedMOIAppMode[i], out objTestCases1);
                        // A section is written only when the full list has at least one test.
                        if (objTestCases1.Count > 0)
                        {
                            outputFile.WriteLine("Not Selected MOI in Current Certification: " + NonSelectedMOIAppMode[i].DeclaredName());
                            outputFile.WriteLine("");
                            outputFile.WriteLine("");
                            outputFile.WriteLine("Sl No, Test Name, Test Result");
                            for (int j = 0; j < objTestCases1.Count; j++)
                            {
                                TestCaseDetails objTemp = objTestCases1[j];

                                var testresult = GetPrimaryTestResults(objTemp.TestResultObject);
                                foreach (var resultRow in testresult)
                                {
                                    outputFile.WriteLine(resultRow);
                                }
                            }

                        }

                    }


                    outputFile.WriteLine("");
                    outputFile.WriteLine("DUT MAX Power");
                    // A value of zero is written as NA rather than as a number.
                    if (ModuleHelper.DUTMAxPowerOffered == 0)
                        outputFile.WriteLine("Power,NA");
                    else
                        outputFile.WriteLine("Power," + ModuleHelper.DUTMAxPowerOffered.ToString());

                    outputFile.Close();

                }
                //Sign Report
                if (File.Exists(strPath) == true)
                {
                    // Signing runs after the using block has released the file. Its own try means
                    // a signing failure is logged and the CSV is still kept.
                    try
                    {
                        ReportSignParam signParam = new ReportSignParam(strPath, FileType.TXT_FILE);
                        reportSigner.SignReport(signParam);
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateCSV_Summary_Exeuted_TestCases() -> ", ex);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception thrown during writing jumps here, past the signing step, so a
                // partly written file stays unsigned.
                DebugModeHelper("GenerateSummary_CSV_Report() -->>" + ex?.ToString());
            }
        }

        /// <summary>
        /// Adds up the per-MOI counters in objOverallSummary and writes one totals row under an
        /// eight-column header. Columns are Total, PASS, FAIL, pass rate, INCOMPLETE, NA, WARNING
        /// and NOT_SELECTED.
        /// </summary>
        private static void OverallTestSummaryCSV(StreamWriter sw, TestRunCompletedInfo objOverallSummary)
        {
            try
            {
                sw.WriteLine("Test Summary - Overall");
                sw.WriteLine("");

                int TotalCount = 0;
                int PassCount = 0;
                int FailCount = 0;
                int IncompleteCount = 0;
                int NACount = 0;
                int WarningCount = 0;
                int NotSelectedCount = 0;

                for (int mecIndex = 0; mecIndex < objOverallSummary.MOIs.Count; mecIndex++)
                {
                    TotalCount = TotalCount + objOverallSummary.MOIs[mecIndex].TotalTestCaseCount;
                    PassCount = PassCount + objOverallSummary.MOIs[mecIndex].PassCount;
                    FailCount = FailCount + objOverallSummary.MOIs[mecIndex].FailCount;
                    IncompleteCount = IncompleteCount + objOverallSummary.MOIs[mecIndex].IncCount;
                    NACount = NACount + objOverallSummary.MOIs[mecIndex].NACount;
                    WarningCount = WarningCount + objOverallSummary.MOIs[mecIndex].WarningCount;
                    NotSelectedCount = NotSelectedCount + objOverallSummary.MOIs[mecIndex].NSCount;

                }


                // The rate stays 0 when nothing passed, and then Calculate_PassRate is not called.
                // For example, 0 passes with 5 fails gives 0%.
                int PassRate = 0;
                if (PassCount > 0)
                {
                    PassRate = Calculate_PassRate(PassCount, FailCount);
                }
                sw.WriteLine(" Total,PASS,FAIL,PASS Rate(%),INCOMPLETE,NA,WARNING,NOT_SELECTED");

                // The percent sign is appended to the pass-rate cell, so that cell reads as text
                // such as 80%.
                sw.WriteLine(TotalCount + "," + PassCount + "," + FailCount + "," + PassRate + "%," + IncompleteCount + "," + NACount + "," + WarningCount + "," + NotSelectedCount);
                sw.WriteLine("");
            }
            catch (Exception ex)
            {
                // The error is only logged, so GenerateCSV_Summary_Exeuted_TestCases carries on
                // writing the rest of the file.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "OverallTestSummaryCSV ==>>" + ex?.ToString());
            }
        }



        /// <summary>
        /// Each test gives two rows: a summary row of the current m_TestResultSlNo, name and
        /// result, then a description row. The leading comma puts the description in the second
        /// column. Child primary tests follow depth-first, then secondary tests. A test with one
        /// plain child and one secondary test gives six rows.
        /// </summary>
        private List<string> GetPrimaryTestResults(PDTestResult testResult)
        {
            List<string> TestResultArray = new List<string>();          

            TestResultArray.Add(this.m_TestResultSlNo.ToString() + "," + testResult.TestName + "," + testResult.TestResult.DeclaredName());
            TestResultArray.Add("," + testResult.TestDesc);

            for (int i = 0; i < testResult.TestList.Count; i++)
            {
                // The recursion keeps the rows of each child primary test together and directly
                // below its parent.
                TestResultArray.AddRange(GetPrimaryTestResults(testResult.TestList[i]));
            }

            for (int i = 0; i < testResult.SecTestList.Count; i++)
            {
                TestResultArray.AddRange(GetSecondaryTestResults(testResult.SecTestList[i]));
            }

            return TestResultArray;
        }

        /// <summary>
        /// Each secondary test gives a details row and a description row from its own methods. Its
        /// nested TestList is then expanded the same way, depth-first.
        /// </summary>
        private List<string> GetSecondaryTestResults(PDSecTest secTestResults)
        {
            List<string> TestResultArray = new List<string>();

            TestResultArray.Add(secTestResults.GetTestDetails());
            TestResultArray.Add("," + secTestResults.GetTestDesc());

            for (int i = 0; i < secTestResults.TestList.Count; i++)
            {
                TestResultArray.AddRange(GetSecondaryTestResults(secTestResults.TestList[i]));
            }
            return TestResultArray;
        }

        /// <summary>
        /// Writes one row per test case, numbered from 1 through i + 1, with test ID, display name
        /// and result name. For example, three cases are numbered 1, 2, 3.
        /// </summary>
        private static void WrireTestResultSummary(StreamWriter sw, List<TestCaseDetails> testCaseLst)
        {
            try
            {
                sw.WriteLine("Sl No,  Test ID, Test Name, Test Result");

                for (int i = 0; i < testCaseLst.Count; i++)
                {
                    TestCaseDetails objTemp = testCaseLst[i];
                    string strResult = ((i + 1).ToString() + "," + objTemp.TestId + "," + objTemp.DisplayName + "," + objTemp.TestResultObject.TestResult.DeclaredName());
                    sw.WriteLine(strResult);
                }
            }
            catch (Exception ex)
            {
                // An exception while writing stops the rows but is only logged, so the rows
                // already written stay in the stream.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : WrireTestResultSummary() - ", ex);
            }

        }
    }
}
