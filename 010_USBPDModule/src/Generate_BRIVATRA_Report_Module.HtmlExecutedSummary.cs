/*
 * Builds the HTML reports for a test run: a per-run summary page and an AMS sequence page, plus
 * helpers that flatten nested test results into indented report lines and embed images as Base64.
 * Each report method names its file from ModuleHelper.RunCount and today's date. It opens that
 * path with a StreamWriter, fills a ReportHtml with a title, tables and a signature, closes the
 * writer and then calls CreateHtmlDoc on the same path. The summary page reads shared state from
 * ModuleHelper (AllMoiTestList, ApplicableMOI_CurrentCerification, CurrentCertification) and
 * places executed MOI tables before applicable but unexecuted ones. GetPrimaryTestResultsHtml and
 * GetSecondaryTestResultsHtml recurse through the result tree, pass each description through
 * TocheckLineIndex for packet links and line breaks, and append report pictures to the shared
 * m_listImages list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using AppFrameWork;
using USB_PDModule.Properties;
using TestCaseHelper;
using SelvaDex.ReportHelpers;
using System.Net.Sockets;
using NorveVo.AMS_validation;
using SelvaDex;
using System.Drawing.Imaging;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Writes the run summary page in this order: header and warnings, an all-MOI count table
        /// whose names link to per-MOI tables, a result table per executed MOI, then tables for
        /// applicable MOIs that were not run, the information tables, the applicable-MOI list and
        /// the signature. Any exception is caught and logged through DebugModeHelper, so the caller
        /// never sees a failure.
        /// </summary>
        public void GenerateHTML_Summary_Exeuted_TestCases(string HTMLPath)
        {
            try
            {
                #region Report Header Description
                string today = DateTime.Now.ToString("yyyy_MM_dd");
                // The run count and date stamp form the name, e.g. RunCount 3 gives
                // Summary_Run_3_<yyyy_MM_dd>.html inside HTMLPath. A second call on the same day
                // with the same count overwrites that file, because the writer below opens it with
                // append set to false.
                string strHtmlFileName = HTMLPath + @"\" + "Summary_Run_" + ModuleHelper.RunCount.ToString() + "_" + today + ".html";
                // Creating html File 
                ReportHtml myhtmlfile = new ReportHtml(strHtmlFileName);
                // Opening the writer with append false creates or truncates the file at once. It
                // is closed just before CreateHtmlDoc is given the same path, so this method holds
                // no open handle on the file when the document is produced.
                StreamWriter sw = new StreamWriter(strHtmlFileName, false, System.Text.Encoding.GetEncoding("windows-1250"));
                #endregion

                myhtmlfile.AddTitleWithBrivatraLogo(GetRunReportTitle(true));
                TestRunCompletedInfo summary = new TestRunCompletedInfo(); //Get summary information of all selected MOI in current certification
                // summary is filled here, before AddOverAllTestSummary and the per-MOI loop below
                // read its counts.
                Getsummary_Details_for_all_MOI(summary, true);
               

                PDAppMode appMode = FWAppObj.FWHost.AppdModePD;

                // When the noise board revision check reports a problem, its message is added as a
                // red heading ahead of the information header, so it appears near the top of the
                // page.
                bool boolErrorCheck = ModuleHelper.NoiseBoardRevCheckReport();
                if (boolErrorCheck)
                {                    
                    myhtmlfile.AddHeading(ModuleHelper.NoiseBoardRevCheck(), false, Color.Red);
                }



                UpdateInformationHeaderMOI_HTML(appMode, myhtmlfile);


                AddOverAllTestSummary(myhtmlfile, summary, false);
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                HtmlColumn objHtmlColumn = null;
                HtmlTable objHTMLTable;
                // The out parameters hand back a table that already holds the eleven-column header
                // row. The list and column created just above are replaced by this call.
                TestSummary_HTML_Table(out listHtmlColumn, out objHtmlColumn, out objHTMLTable);

                // One data row is added per entry in summary.MOIs, in that list's order. Each row
                // must add its cells in the header's order from TestSummary_HTML_Table: name,
                // Total, PASS, FAIL, PASS Rate, INCOMPLETE, NA, WARNING, NOT_SELECTED (NSCount),
                // ABORTED, NOT_EXECUTED.
                for (int i = 0; i < summary.MOIs.Count; i++)
                {
                    listHtmlColumn = new List<HtmlColumn>(); ;
                    string mrsHtmlId = ModuleHelper.ResultSummaryString(summary.MOIs[i].Moi);
                    string str = ("<a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + summary.MOIs[i].Moi.DeclaredName() + " href=../Summary_Run_" + ModuleHelper.RunCount.ToString() + "_" + today + ".html#" + mrsHtmlId + ">" + summary.MOIs[i].Moi.DeclaredName() + " </a> ");
                    string moiDescription = EnumHelper.GetEnumDescription(summary.MOIs[i].Moi);
                    // The anchor target is the MOI description with spaces turned into underscores
                    // plus a fixed suffix, e.g. a description "Src Caps" links to
                    // #Src_Caps-_Result_Summary_-_Selected_MOI_in_current_certification. Per-MOI
                    // tables get their ids from the same space-to-underscore replacement at
                    // TableHeader_Id below, so the two must stay in step for the link to land.
                    string moiLink = ("<a style=\"text-decoration: none; color:inherit; \" href= #" + moiDescription.Replace(" ", "_") + "-_Result_Summary_-_Selected_MOI_in_current_certification>" + moiDescription + " </a>");
                    // The pass rate stays 0 unless there is at least one pass, so
                    // Calculate_PassRate is only called with PassCount above zero. An MOI with 0
                    // passes and 5 fails shows 0%.
                    int passRate = 0;
                    if (summary.MOIs[i].PassCount > 0)
                    {

                        passRate = Calculate_PassRate(summary.MOIs[i].PassCount, summary.MOIs[i].FailCount);
                    }

                    objHtmlColumn = new HtmlColumn((moiLink), iTab45Col2, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].TotalTestCaseCount.ToString()), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].PassCount.ToString()), iTab6Col1, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].FailCount.ToString()), iTab6Col1, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((passRate.ToString() + "%"), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].IncCount.ToString()), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].NACount.ToString()), iTab6Col1, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].WarningCount.ToString()), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].NSCount.ToString()), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);


                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].AbortedCount.ToString()), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);


                    objHtmlColumn = new HtmlColumn((summary.MOIs[i].NotExecutedCount.ToString()), iTab6Col4, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);

                    // Data rows pass false where header rows pass true. The remaining arguments
                    // are the same as in every other AddTableRow call in this file.
                    objHTMLTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                myhtmlfile.AddTable(objHTMLTable);

                List<PDAppMode> appModeList;
                appModeList = new List<PDAppMode>();
                // This first pass goes over every MOI in AllMoiTestList. Executed MOIs get their
                // result table now, while applicable but unexecuted ones are queued in
                // appModeList, so their tables come after all executed ones.
                foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> moiTestResults in ModuleHelper.AllMoiTestList)
                {
                    List<TestCaseDetails> selModeData = new List<TestCaseDetails>();
                    // The key comes from the dictionary being enumerated, so the lookup finds it.
                    // The list allocated just above is replaced by the out value.
                    ModuleHelper.AllMoiTestList.TryGetValue(moiTestResults.Key, out selModeData);

                    if (ModuleHelper.IsMOI_Executed(selModeData)) // MOI is selected and executed
                    {
                        List<TestCaseDetails> selTestData = new List<TestCaseDetails>();
                        for (int i = 0; i < selModeData.Count; i++)
                        {
                            // A test case is shown when it ran, ended with a script error, or was
                            // selected. Selected cases that did not run therefore still appear in
                            // the MOI table.
                            if ((selModeData[i].IsExecuted)
                                || (selModeData[i].TestExecutionStatus == TestRunningStatus.SCRIPT_ERROR)
                                || (selModeData[i].IsSelected))
                                selTestData.Add(selModeData[i]);
                        }

                        HtmlTable moiTestTable = GetMOITestResults(moiTestResults.Key, selTestData, " - Selected MOI in current certification");
                        // Spaces in the header become underscores to form the anchor id that the
                        // MOI links in the summary table point to.
                        moiTestTable.TableHeader_Id = moiTestTable.TableHeader.Replace(" ", "_");
                        myhtmlfile.AddTable(moiTestTable);

                    }
                    else
                    {
                        // Unexecuted MOIs that are not in the current certification's applicable
                        // list are left out of the report entirely.
                        if (ModuleHelper.ApplicableMOI_CurrentCerification.Contains(moiTestResults.Key) == true)
                        {
                            appModeList.Add(moiTestResults.Key);
                        }
                    }




                }
                // appModeList holds only keys taken from AllMoiTestList in the loop above. An MOI
                // whose test list is empty gets no table.
                for (int i = 0; i < appModeList.Count; i++)
                {
                    List<TestCaseDetails> otherModeData = new List<TestCaseDetails>();

                    ModuleHelper.AllMoiTestList.TryGetValue(appModeList[i], out otherModeData);

                    if (otherModeData.Count > 0)
                    {
                        // Unlike the executed MOIs, the whole test list is passed here without
                        // filtering, and the header uses a different suffix.
                        HtmlTable moiTestTable = GetMOITestResults(appModeList[i], otherModeData, " - Not selected MOI in current certification");
                        myhtmlfile.AddTable(moiTestTable);
                    }
                }

                HtmlTable objHTMLTableI = new HtmlTable("", 100, 0, 0, 2, "");
                List<HtmlColumn> li3 = new List<HtmlColumn>();
                
               HtmlColumn oc3 = new HtmlColumn("", 100, 0, false, HorizontalAlign.Left);
                // InformationTables fills the page's information section. The table, list and
                // column are out parameters, so the objects created just above are replaced by the
                // call.
                InformationTables(today, PDAppMode.TestRunCompleted, myhtmlfile, out objHTMLTableI, out li3, out oc3,
                    true, true, true);

                // applicable mois in current cerification
                HtmlTable objHTMLTableJ = new HtmlTable("Selected Certification - " + ModuleHelper.CurrentCertification.DeclaredName(), 100, 0, 0, 2, "");
                // The certification table starts with a header row of SI.No and Applicable MOI.
                // Data rows follow, each with a serial number and the MOI's enum description.
                List<HtmlColumn> li4 = new List<HtmlColumn>();
                HtmlColumn oc4 = new HtmlColumn("SI.No", 10, 0, false, HorizontalAlign.Left);
                li4.Add(oc4);
                oc4 = new HtmlColumn("Applicable MOI", iTab6Col1, 0, false, HorizontalAlign.Left);
                li4.Add(oc4);
                objHTMLTableJ.AddTableRow(li4, true, -1, "null", -1, "null", -1, false);
                int serialNo = 1;
                for (int i = 0; i < ModuleHelper.ApplicableMOI_CurrentCerification.Count; i++)
                {
                    string dtrerresults = (EnumHelper.GetEnumDescription(ModuleHelper.ApplicableMOI_CurrentCerification[i]));

                    // SPRWATCH is left out of the applicable MOI list by comparing enum
                    // descriptions. serialNo advances only for rows that are written,
                    // so numbering stays continuous from 1.
                    if (dtrerresults != (EnumHelper.GetEnumDescription(PDAppMode.SPRWATCH)))
                    {
                        li4 = new List<HtmlColumn>();
                        oc4 = new HtmlColumn(serialNo.ToString(), 10, 0, false, HorizontalAlign.Left);
                        li4.Add(oc4);
                        oc4 = new HtmlColumn(dtrerresults, iTab6Col1, 0, false, HorizontalAlign.Left);
                        li4.Add(oc4);
                        objHTMLTableJ.AddTableRow(li4, false, -1, "null", -1, "null", -1, false);
                        serialNo = serialNo + 1;
                    }
                }
                myhtmlfile.AddTable(objHTMLTableJ);
                
                // The signature is added after every table, so it ends the page.
                SignReportHTML(myhtmlfile);

                sw.Close();
                myhtmlfile.CreateHtmlDoc(strHtmlFileName);
            }
            catch (Exception e)
            {
                // The exception text is appended to the message for DebugModeHelper, and nothing
                // is rethrown.
                var message = string.Concat("GenerateHTML_Overall_Summary -- >>", e);
                DebugModeHelper(message);
            }
        }

        /// <summary>
        /// Builds a header-only table titled "Test Summary - Overall" with eleven columns, led by
        /// Total and Selected rather than an MOI name. Any rows added to it later must follow this
        /// column order.
        /// </summary>
        private static void TestSummary_Overall_HTML_Table(out List<HtmlColumn> listHtmlColumn, out HtmlColumn objHtmlColumn, out HtmlTable objHTMLTable)
        {
            objHTMLTable = new HtmlTable("Test Summary - Overall", 0, 0, 0, 2, "");
            listHtmlColumn = new List<HtmlColumn>();

            objHtmlColumn = new HtmlColumn("Total", iTab6Col4, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("Selected", iTab6Col4, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("PASS ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("FAIL ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("PASS Rate(%)", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("INCOMPLETE ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("NA ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("WARNING", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("NOT_SELECTED", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("ABORTED", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("NOT_EXECUTED", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);
            
            objHTMLTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);
        }

        /// <summary>
        /// Builds the header row for the per-MOI summary table. The data rows in
        /// GenerateHTML_Summary_Exeuted_TestCases add eleven cells in this same order, so a column
        /// added or moved here must be matched there.
        /// </summary>
        private static void TestSummary_HTML_Table(out List<HtmlColumn> listHtmlColumn, out HtmlColumn objHtmlColumn, out HtmlTable objHTMLTable)
        {
            objHTMLTable = new HtmlTable("Test Summary - All MOI", 0, 0, 0, 2, "");
            listHtmlColumn = new List<HtmlColumn>();
            objHtmlColumn = new HtmlColumn("MOI Name", iTab45Col2, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("Total", iTab6Col4, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("PASS ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("FAIL ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("PASS Rate(%)", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("INCOMPLETE ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("NA", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("WARNING ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("NOT_SELECTED ", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("ABORTED", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn("NOT_EXECUTED", iTab6Col1, 0, false, HorizontalAlign.Left);
            listHtmlColumn.Add(objHtmlColumn);

            objHTMLTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);
        }

        #region AMS Seq Report
        /// <summary>
        /// Writes AMS_Run_&lt;RunCount&gt;_&lt;yyyy_MM_dd&gt;.html in HTMLPath. It holds one table
        /// listing ModuleHelper.AMSSequence, with a six-column header row and one row per entry in
        /// list order, followed by the signature. Errors are logged as DebugModeType.errors through
        /// the host's debug logger and are not rethrown.
        /// </summary>
        public void HTMLFile_AMS_Sequence_Summary(string HTMLPath)
        {

            try
            {
                #region Report Header Description

                string today = System.DateTime.Now.ToString("yyyy_MM_dd");
                string strHtmlFileName = HTMLPath + @"\" + "AMS_Run_" + ModuleHelper.RunCount.ToString() + "_" + today + ".html";
                // Creating html File 
                ReportHtml myhtmlfile = new ReportHtml(strHtmlFileName);
                // As in the summary report, the writer creates or truncates the file and is closed
                // before CreateHtmlDoc is called with the same path.
                StreamWriter sw = new StreamWriter(strHtmlFileName, false, System.Text.Encoding.GetEncoding("windows-1250"));
                #endregion

                myhtmlfile.AddTitleWithBrivatraLogo(ModuleHelper.GetReportTitle(PDAppMode.AMS));
                HtmlTable objHTMLTable = new HtmlTable("AMS Summary", iTab6Col1, 1, 0, 2, "");
                List<HtmlColumn> li = new List<HtmlColumn>();
                HtmlColumn oc = new HtmlColumn("AMS Index", 80, 0, false, HorizontalAlign.Left);
                li.Add(oc);
                oc = new HtmlColumn("AMS Name", 80, 0, false, HorizontalAlign.Left);
                li.Add(oc);
                oc = new HtmlColumn("AMS Start", 80, 0, false, HorizontalAlign.Left);
                li.Add(oc);
                oc = new HtmlColumn("AMS Stop", 80, 0, false, HorizontalAlign.Left);
                li.Add(oc);                
                oc = new HtmlColumn("AMS Status", 80, 0, false, HorizontalAlign.Left);
                li.Add(oc);
                oc = new HtmlColumn("Child AMS Count", 80, 0, false, HorizontalAlign.Left);
                li.Add(oc);
                
                objHTMLTable.AddTableRow(li, true, -1, "null", -1, "null", -1, false);
                // Each entry supplies index, name, start, stop, status and child count, in the
                // header's column order. Name and status are rendered with DeclaredName and the
                // numbers with ToString.
                List<AMSDetailsHTMLView> Stepdata = ModuleHelper.AMSSequence;
                for (int i = 0; i < Stepdata.Count; i++)
                {
                    li = new List<HtmlColumn>();
                    oc = new HtmlColumn(Stepdata[i].AMSIndex.ToString(), 100, 0, false, HorizontalAlign.Left);
                    li.Add(oc);
                    oc = new HtmlColumn(Stepdata[i].AMSName.DeclaredName(), 100, 0, false, HorizontalAlign.Left);
                    li.Add(oc);
                    oc = new HtmlColumn(Stepdata[i].AMSStartIndex.ToString(), 100, 0, false, HorizontalAlign.Left);
                    li.Add(oc);
                    oc = new HtmlColumn(Stepdata[i].AMSStopIndex.ToString(), 100, 0, false, HorizontalAlign.Left);
                    li.Add(oc);
                    oc = new HtmlColumn(Stepdata[i].AMSStatus.DeclaredName(), 100, 0, false, HorizontalAlign.Left);
                    li.Add(oc);
                    oc = new HtmlColumn(Stepdata[i].ChildAMSCout.ToString(), 100, 0, false, HorizontalAlign.Left);
                    li.Add(oc);
                    
                    objHTMLTable.AddTableRow(li, false, -1, "null", -1, "null", -1, false);
                }
                myhtmlfile.AddTable(objHTMLTable);
                SignReportHTML(myhtmlfile);
                sw.Close();
                myhtmlfile.CreateHtmlDoc(strHtmlFileName);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.errors, "BRIVATRA_Report_Module -->> HTMLFile_AMS_Sequence_Summary -->>" + e);
            }

        }
        #endregion

        /// <summary>
        /// Flattens one primary test result and everything beneath it into report lines, depth
        /// first: its name line, its description line, every nested primary test, then its
        /// secondary tests. Report pictures from each visited result are appended to the shared
        /// m_listImages, so repeated calls keep adding to it. TestID and MOIName are passed down
        /// unchanged to the nested calls.
        /// </summary>
        private List<HtmlLineDetail> GetPrimaryTestResultsHtml(PDTestResult testResult, string TestID = "", PDAppMode MOIName = PDAppMode.TestRunCompleted)
        {
            List<HtmlLineDetail> lineDetailList = new List<HtmlLineDetail>();

            #region Test Name
            string finalLine = "";

            // An empty name leaves finalLine empty, and then no name line is added. A name such as
            // VBUS gives "VBUS: ".
            if (testResult.TestName.ToString() != "")
                finalLine += testResult.TestName.ToString()+": ";
            // When both a name and an assertion description exist, the name line is indented 25;
            // with a name only, it keeps the constructor's spacing. Either way the line carries
            // this test's own verdict.
            if (finalLine != "" && testResult.TestAssertionDesc != "")
            {
                HtmlLineDetail data = new HtmlLineDetail("null", 0, TestResult.BOLDNot_Executed, "null", "null");
                data.TestResultDetails = testResult.TestResult;
                data.LineDetail = finalLine;
                data.NoOfSpaces = 25;
                lineDetailList.Add(data);
            }
            else
            if (finalLine != "")
            {
                HtmlLineDetail data = new HtmlLineDetail("null", 0, TestResult.BOLDNot_Executed, "null", "null");
                data.TestResultDetails = testResult.TestResult;
                data.LineDetail = finalLine;
                lineDetailList.Add(data);
            }
            #endregion

            #region LineDetails
            // The description line is indented 35 when an assertion description exists, and
            // _mIPrimTestPrefix otherwise. It is marked SimpleLogic rather than given a verdict,
            // and TocheckLineIndex supplies the text and any packet link.
            if (testResult.TestDesc != "")
            {
                if (testResult.TestAssertionDesc != "")
                {
                    HtmlLineDetail data = TocheckLineIndex(testResult.TestDesc, testResult.ProtCaptureIndex,MOIName);
                    data.NoOfSpaces = 35;
                    data.TestResultDetails = TestResult.SimpleLogic;
                    lineDetailList.Add(data);
                }
                else
                {
                    HtmlLineDetail data = TocheckLineIndex(testResult.TestDesc, testResult.ProtCaptureIndex, MOIName);
                    data.NoOfSpaces = _mIPrimTestPrefix;
                    data.TestResultDetails = TestResult.SimpleLogic;
                    lineDetailList.Add(data);
                }
            }
            #endregion

            // Get All ReportPic which are avilabale in the current test case results.
            m_listImages.AddRange(testResult.ReportPicCollec);

            // Nested primary results recurse with the same TestID and MOIName. Their lines follow
            // this test's own lines, so a parent always comes before its children.
            foreach (PDTestResult primaryTestResults in testResult.TestList)
            {
                List<HtmlLineDetail> lineDetails = GetPrimaryTestResultsHtml(primaryTestResults, TestID, MOIName);
                foreach (HtmlLineDetail line in lineDetails)
                {
                    lineDetailList.Add(line);
                }
            }

            // Secondary results are handled after all nested primaries, so their lines come last
            // for this test.
            foreach (PDSecTest secondTestResults in testResult.SecTestList)
            {
                List<HtmlLineDetail> lineDetails = GetSecondaryTestResultsHtml(secondTestResults,MOIName);
                foreach (HtmlLineDetail line in lineDetails)
                {
                    lineDetailList.Add(line);
                }
            }
            return lineDetailList;
        }

        /// <summary>
        /// Turns one description into a report line. For AMS, every newline becomes &lt;br /&gt;
        /// and any '#' stays as text. For other MOIs, a '#' marks a packet reference: only the text
        /// before the first '#' is kept and a link is attached; without a '#', newlines become
        /// &lt;br /&gt;. The returned object keeps constructor defaults for spacing and result,
        /// which the callers then set.
        /// </summary>
        private static HtmlLineDetail TocheckLineIndex(string lineDetail, int pktIndex, PDAppMode MOIName)
        {
            HtmlLineDetail data = new HtmlLineDetail("null", 0, TestResult.BOLDNot_Executed, "null", "null"); 

            // Splitting on '#' yields a single element when there is none, so s.Length >= 2 means
            // at least one '#' is present.
            string[] s = System.Text.RegularExpressions.Regex.Split(lineDetail, "#");
            if (MOIName == PDAppMode.AMS)
            {
                if (lineDetail.Contains("\n"))
                {
                    String[] sTOEscapeEndLine = lineDetail.Split('\n');
                    lineDetail = "";
                    for (int ikj = 0; ikj < sTOEscapeEndLine.Length; ikj++)
                    {
                        // Each segment, the last one included, gets <br /> appended, so "a\nb"
                        // becomes "a<br />b<br />".
                        lineDetail += (sTOEscapeEndLine[ikj] + ("<br />"));
                    }
                }

                data.LineDetail = lineDetail;
            }
            else
            {
                if (s.Length >= 2) // With Packets
                {

                    data.LineDetail = s[0];
                    // The displayed number is one-based and the link value zero-based:
                    // ProtCaptureIndex 4 shows #5 and links to Packet4. Text after the first '#'
                    // is dropped, and newlines in the kept text are not converted.
                    data.LinkDisplayString = "#" + (pktIndex + 1).ToString();
                    data.LinkDataValue = "Packet" + pktIndex.ToString();
                }
                else // Without Packet
                {
                    if (lineDetail.Contains("\n"))
                    {
                        String[] sTOEscapeEndLine = lineDetail.Split('\n');
                        lineDetail = "";
                        for (int ikj = 0; ikj < sTOEscapeEndLine.Length; ikj++)
                        {
                            lineDetail += (sTOEscapeEndLine[ikj] + ("<br />"));
                        }
                    }
                    data.LineDetail = lineDetail;
                }
            }
            return data;

        }

        /// <summary>
        /// Flattens a secondary test and its nested secondary tests. The name line is indented
        /// _mIPrimTestPrefix + _mISecTestPrefix and the description line one more _mISecTestPrefix.
        /// These offsets do not grow with depth, so nested secondaries line up with their parent.
        /// </summary>
        List<HtmlLineDetail> GetSecondaryTestResultsHtml(PDSecTest secTestResults,PDAppMode MOIName)
        {
            List<HtmlLineDetail> lineDetailList = new List<HtmlLineDetail>();

            #region Test Name
            string finalLine = "";
            if (secTestResults.TestName != "")
                finalLine += secTestResults.TestName+": ";
            // Only a non-empty name produces a name line, and that line carries GetTestResult() as
            // its verdict.
            if (finalLine != "")
            {
                HtmlLineDetail data = new HtmlLineDetail("null", 0, TestResult.BOLDNot_Executed, "null", "null");
                data.LineDetail = finalLine;
                data.TestResultDetails = secTestResults.GetTestResult();
                data.NoOfSpaces = _mIPrimTestPrefix + _mISecTestPrefix;
                lineDetailList.Add(data);
            }
            #endregion

            #region LineDetails
            if (secTestResults.GetTestDesc() != "")
            {
                HtmlLineDetail data = TocheckLineIndex(secTestResults.GetTestDesc(), secTestResults.ProtCaptureIndex, MOIName);
                data.NoOfSpaces = _mIPrimTestPrefix + _mISecTestPrefix + _mISecTestPrefix;
                data.TestResultDetails = TestResult.SimpleLogic;
                lineDetailList.Add(data);
            }
            #endregion

            foreach (PDSecTest innerTestResults in secTestResults.TestList)
            {
                List<HtmlLineDetail> lineDetails = GetSecondaryTestResultsHtml(innerTestResults,MOIName);
                foreach (HtmlLineDetail line in lineDetails)
                {
                    lineDetailList.Add(line);
                }
            }
            return lineDetailList;
        }

        /// <summary>
        /// Loads the image at path and re-encodes it in its own stored format into memory. It
        /// returns the bytes as Base64 and also leaves that string in _base64String. The using
        /// blocks dispose both the image and the stream. Any failure, such as a missing file or an
        /// unreadable image, is logged and yields an empty string.
        /// </summary>
        string ImageToBase64(string path)
        {
            try
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        image.Save(m, image.RawFormat);
                        byte[] imageBytes = m.ToArray();

                        // Convert byte[] to Base64 String
                         _base64String = Convert.ToBase64String(imageBytes);
                        return _base64String;
                    }
                }
            }
            catch (Exception e)
            {
                var message = string.Concat("ImageToBase64 -->>", e);
                DebugModeHelper(message);
                return "";
            }
        }

        /// <summary>
        /// Returns a table with one row and one column that holds the image as Base64, both as the
        /// column text and as ImageLink. The header is set only when a title is given. Because
        /// ImageToBase64 catches its own errors, a bad path gives an empty column rather than an
        /// exception. The catch here covers building the table, and the table is returned either
        /// way.
        /// </summary>
        private HtmlTable GetHtmlTableForImageFile(string strImgLoc, string strTile ="")
        {
            HtmlTable objHTMLTable = new HtmlTable("", 100, 0, 0, 2, "");
            if (strTile != "")
                objHTMLTable.TableHeader = strTile;
            try
            {
                List<HtmlColumn> li = new List<HtmlColumn>();
                _base64String = ImageToBase64(strImgLoc);
                HtmlColumn oc = new HtmlColumn(_base64String, 1000, 0, false, HorizontalAlign.Left);
                oc.ImageLink = _base64String;
                li.Add(oc);
                objHTMLTable.AddTableRow(li, false, -1, "null", -1, "null", -1, false);               
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), string.Format("BRIVATRA_Report_Module -> GetHtmlTableForImageFile() {0}", e));
            }
            return objHTMLTable;
        }

        /// <summary>
        /// Maps a verdict to a colour and its DeclaredName(), e.g. Fail gives red text and Pass
        /// green. Values not listed get an empty label in DarkSlateGray. The result is the markup
        /// from GetScriptForColor.
        /// </summary>
        private string AddColorToResult(TestResult resultdetail)
        {
            Color result = Color.DarkSlateGray;
            string sresult = string.Empty;
            switch (resultdetail)
            {
                case TestResult.PassData:
                    result = System.Drawing.Color.Black;
                    sresult = resultdetail.DeclaredName();
                    break;
                case TestResult.Pass:
                    result = System.Drawing.Color.Green;
                    sresult = resultdetail.DeclaredName();
                    break;
                case TestResult.Fail:
                    result = System.Drawing.Color.Red;
                    sresult = resultdetail.DeclaredName();
                    break;
                case TestResult.Impact:
                    result = System.Drawing.Color.Blue;
                    sresult = resultdetail.DeclaredName();
                    break;
                case TestResult.Info:
                    result = System.Drawing.Color.DarkBlue;
                    sresult = resultdetail.DeclaredName();
                    break;
                case TestResult.BOLDNot_Executed:
                    result = System.Drawing.Color.DarkGoldenrod;
                    sresult = resultdetail.DeclaredName();
                    break;
                default:
                    result = System.Drawing.Color.DarkSlateGray; ;
                    sresult = "";
                    break;
            }
            return GetScriptForColor(result, sresult);
        }

        /// <summary>
        /// Wraps the text in a &lt;d&gt; element whose inline style sets the colour by Color.Name,
        /// at 10pt bold, with two trailing spaces inside the tag.
        /// </summary>
        string GetScriptForColor(Color FontColor, string linedata)
        {
            return " <d style=\"Color:" + FontColor.Name + ";FONT-SIZE: 10pt;FONT-WEIGHT: bold;\">" + linedata + "  </d>";
        }
    }
}
