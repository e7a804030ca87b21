/*
 * Builds the detailed-results part of an HTML compliance report from a list of test cases.
 * GetDetailedComplianceTestResult goes through each test case. GetPrimaryTestResultsHtml and
 * GetSecondaryTestResultsHtml flatten its nested result tree into indented lines. The first line
 * becomes a title that links into the protocol-trace file, and the lines are written as one
 * combined table or, in quality-check mode, as one table per test case with optional waveform
 * images. The helpers share instance state: the indentation widths _mIPrimTestPrefix and
 * _mISecTestPrefix and the image list m_listImages must be reset before each call to
 * GetPrimaryTestResultsHtml, which reads them and fills the list. Every image conversion
 * overwrites _base64String. DeterminPassFailCount_All_MOI tallies outcomes, GetMOITestResults
 * builds the summary table whose row anchors match the detailed titles, and AddColorToResult and
 * AddSpace format cell text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Text.RegularExpressions;
using System.IO;

using TestCaseHelper;

using AppFrameWork;
using SelvaDex;
using SelvaDex.ReportHelpers;
using System.Linq;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        #region DetailCompliance

        /// <summary>
        /// Image tables for every test case are written to objHtmlWriter inside the first loop, so
        /// in either mode they come before the detailed tables added afterwards.
        /// FileNameHtmlPacketList is the page that the "Click to View Protocol Trace" links point
        /// into.
        /// </summary>
        private void GetDetailedComplianceTestResult(AppFrameWork.PDAppMode MOIName, List<TestCaseDetails> testCaselst, string FileNameHtmlPacketList, AppFrameWork.ReportHtml objHtmlWriter)
        {
            AppFrameWork.HtmlTable objHtmlTable = null;
            List<AppFrameWork.HtmlDetailResult> ListDetailedCompliance = new List<AppFrameWork.HtmlDetailResult>();


            // One-based serial number put in front of each title; it is incremented before use, so
            // the first test case reads "1.   ...".
            int iSlNo = 0;

            foreach (TestCaseDetails testcaseDetail in testCaselst)
            {
                // These widths must be reset before GetPrimaryTestResultsHtml runs because both
                // flattening methods read them to set NoOfSpaces. Primary descriptions get 5,
                // secondary names 5+10=15, and secondary descriptions 5+10+10=25.
                _mIPrimTestPrefix = 5;//Intitalize 5 space for primary testcase identation
                _mISecTestPrefix = 10;//Intitalize 10 space for Sec testcase identation

                // GetPrimaryTestResultsHtml appends the report pictures of this test and all its
                // nested primary results to this list. The list is then read by the image loop
                // further down, so it must not be null when that call runs.
                m_listImages = new List<ReportPictureData>();//innitalize list of images in PDTestResults every tets case iteration.

                // The first returned line is the "name: " line when TestName is non-empty.
                // Otherwise the first line is whatever comes next, and that line is used as the
                // title instead.
                List<AppFrameWork.HtmlLineDetail> ListHtmlLineDetail = GetPrimaryTestResultsHtml(testcaseDetail.TestResultObject, testcaseDetail.TestId);

                List<AppFrameWork.HtmlLineDetail> ListHtmllinedetail = new List<AppFrameWork.HtmlLineDetail>();
                int ctr = 0;
                iSlNo += 1;
                AppFrameWork.HtmlTitleAndLink objhtmlTitleAndLinkDetail = new AppFrameWork.HtmlTitleAndLink();

                foreach (AppFrameWork.HtmlLineDetail objhtmlLindetail in ListHtmlLineDetail)
                {

                    // Only the first line becomes the title; every later line is kept as a body
                    // row under it.
                    if (ctr == 0)
                    {
                        // The name line ends with ": ", so "VBUS Check: " splits into "VBUS Check"
                        // and " ", giving HeadDetailData "1.   VBUS Check" and an empty
                        // HeadResultData. If the name itself contains a colon, only the text
                        // before the first colon reaches the title. A line with no colon is used
                        // whole.
                        string[] Aarray = System.Text.RegularExpressions.Regex.Split(objhtmlLindetail.LineDetail, ":");
                        if (Aarray.Length >= 2)
                        {
                            objhtmlTitleAndLinkDetail.HeadDetailData = iSlNo.ToString() + ".   " + Aarray[0];
                            objhtmlTitleAndLinkDetail.HeadResultData = Aarray[1].Trim();
                        }
                        else
                        {
                            objhtmlTitleAndLinkDetail.HeadDetailData = iSlNo.ToString() + ".   " + objhtmlLindetail.LineDetail;
                        }
                        objhtmlTitleAndLinkDetail.TestResultDetails = objhtmlLindetail.TestResultDetails;
                        // "PKT" + TestId is the same string GetMOITestResults passes for each
                        // summary row. Here it becomes the anchor name on the detailed title,
                        // while TestId alone is the fragment used in the trace-file link.
                        objhtmlTitleAndLinkDetail.Linkdatavalue = "PKT" + testcaseDetail.TestId;
                        objhtmlTitleAndLinkDetail.Linktargetvalue = testcaseDetail.TestId;
                    }
                    else
                    {
                        ListHtmllinedetail.Add(objhtmlLindetail);
                    }
                    ctr = ctr + 1;
                }//merging complete

                // Only a non-empty waveform location is copied onto the result; the quality-check
                // branch reads it back to embed images.
                if (testcaseDetail.TestResultObject.WaveformImgLoc == "")
                    ListDetailedCompliance.Add(new AppFrameWork.HtmlDetailResult(objhtmlTitleAndLinkDetail, ListHtmllinedetail));
                else
                {
                    AppFrameWork.HtmlDetailResult objhtmldtlres = new AppFrameWork.HtmlDetailResult(objhtmlTitleAndLinkDetail, ListHtmllinedetail);
                    objhtmldtlres.WaveformLoc = testcaseDetail.TestResultObject.WaveformImgLoc;
                    ListDetailedCompliance.Add(objhtmldtlres);
                }

                // A null entry yields a null path, and File.Exists returns false for null, so such
                // entries and missing files are skipped silently.
                for (int i = 0; i < m_listImages.Count; i++)
                {
                    if (File.Exists(m_listImages[i]?.Location))
                    {
                        objHtmlTable = GetHtmlTableForImageFile(m_listImages[i].Location, m_listImages[i].Title);
                        if (objHtmlTable.TableData.Count > 0) 
                            objHtmlWriter.AddTable(objHtmlTable);
                    }
                }
            }
            // Any mode other than quality check writes every test case into a single table with a
            // two-column header.
            if (MOIName != PDAppMode.ForQualityCheck)
            {

                objHtmlTable = new AppFrameWork.HtmlTable(EnumHelper.GetEnumDescription(MOIName) + " - Detailed Test Result", 80, 0, 0, 2, "");
                List<AppFrameWork.HtmlColumn> lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();
                AppFrameWork.HtmlColumn objHtmlColumn = new AppFrameWork.HtmlColumn("Test Status", 80, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                lstHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new AppFrameWork.HtmlColumn("Test Description", 800, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                lstHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(lstHtmlColumn, true);

                foreach (HtmlDetailResult ListHtmldlResult in ListDetailedCompliance)
                {
                    string currentRow = "";
                    lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();

                    // AddSpace turns the surrounding whitespace of the title into "&nbsp" entities
                    // placed before the trimmed text.
                    string linenodetail = AddSpace(ListHtmldlResult.ObjhtmlTitleAndLinkDetail.HeadDetailData);
                    // Only non-Info titles get the named anchor and the trace link. For an Info
                    // title currentRow stays empty, so its description cell is blank.
                    if (ListHtmldlResult.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.Info)
                    {
                        // The anchor's name= value lets the summary table jump to this row, and
                        // its href opens the packet-list file at the fragment for this test id.
                        currentRow = linenodetail + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + ListHtmldlResult.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=" + FileNameHtmlPacketList + "#" + ListHtmldlResult.ObjhtmlTitleAndLinkDetail.Linktargetvalue + ">(Click to View Protocol Trace) </a> ";
                    }

                    objHtmlColumn = new AppFrameWork.HtmlColumn(AddColorToResult(ListHtmldlResult.ObjhtmlTitleAndLinkDetail.TestResultDetails), 80, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new AppFrameWork.HtmlColumn(currentRow, 800, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);

                    objHtmlTable.AddTableRow(lstHtmlColumn, false, -1, "null", -1, "null", -1, true);

                    if (ListHtmldlResult.ListHtmlLineDetail.Count > 0)
                    {
                        foreach (AppFrameWork.HtmlLineDetail objHtmlLineDetail in ListHtmldlResult.ListHtmlLineDetail)
                        {
                            // The status cell of body rows is right-aligned and 20 wide, unlike
                            // the left-aligned 80-wide status cell of the title row.
                            HorizontalAlign horalign = HorizontalAlign.Right;
                            lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();

                            objHtmlColumn = new AppFrameWork.HtmlColumn(AddColorToResult(objHtmlLineDetail.TestResultDetails), 20, 0, false, horalign, default(Color), 0);
                            lstHtmlColumn.Add(objHtmlColumn);

                            string strDataToShow = objHtmlLineDetail.LineDetail;
                            // "null" is the sentinel the HtmlLineDetail constructor is given; only
                            // TocheckLineIndex replaces it, when a description contains '#'. The
                            // link text is then "#" followed by the one-based packet number.
                            if (objHtmlLineDetail.LinkDataValue != "null")
                            {
                                strDataToShow = objHtmlLineDetail.LineDetail + " #<a  href=#Packet" + objHtmlLineDetail.LinkDataValue + "> " + objHtmlLineDetail.LinkDisplayString + " </a>";
                            }
                            // NoOfSpaces carries the indentation chosen by the flattening methods:
                            // 5, 15 or 25.
                            objHtmlColumn = new AppFrameWork.HtmlColumn(strDataToShow, 800, objHtmlLineDetail.NoOfSpaces, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                            lstHtmlColumn.Add(objHtmlColumn);

                            objHtmlTable.AddTableRow(lstHtmlColumn, false, -1, "null", -1, "null", -1, false);
                        }
                    }

                }
                objHtmlWriter.AddTable(objHtmlTable);
            }
            else if (MOIName == PDAppMode.ForQualityCheck)
            {

                // Quality-check mode gives each test case its own table titled with its numbered
                // header, followed by that case's waveform images.
                foreach (HtmlDetailResult ListHtmldlResult in ListDetailedCompliance)
                {
                    List<AppFrameWork.HtmlColumn> lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();
                    objHtmlTable = new AppFrameWork.HtmlTable(ListHtmldlResult.ObjhtmlTitleAndLinkDetail.HeadDetailData, 100, 0, 0, 2, "");

                    string currentRow = "";
                    lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();
                    string linenodetail = AddSpace(ListHtmldlResult.ObjhtmlTitleAndLinkDetail.HeadDetailData);
                    if (ListHtmldlResult.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.Info)
                    {
                        currentRow = linenodetail + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + ListHtmldlResult.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=" + FileNameHtmlPacketList + "#" + ListHtmldlResult.ObjhtmlTitleAndLinkDetail.Linktargetvalue + ">(Click to View Protocol Trace) </a> ";
                    }
                    else
                    {
                        // Unlike the combined table, an Info title here is not left blank: the
                        // anchor id is appended as plain text with no separator. For example, test
                        // id "T1" gives "1.   NamePKTT1".
                        currentRow = linenodetail + ListHtmldlResult.ObjhtmlTitleAndLinkDetail.Linkdatavalue;
                    }
                    AppFrameWork.HtmlColumn objHtmlColumn = new AppFrameWork.HtmlColumn(AddColorToResult(ListHtmldlResult.ObjhtmlTitleAndLinkDetail.TestResultDetails), 80, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new AppFrameWork.HtmlColumn(currentRow, 800, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(lstHtmlColumn, false, -1, "null", -1, "null", -1, true);

                    if (ListHtmldlResult.ListHtmlLineDetail.Count > 0)
                    {
                        foreach (AppFrameWork.HtmlLineDetail objHtmlLineDetail in ListHtmldlResult.ListHtmlLineDetail)
                        {
                            HorizontalAlign horalign = HorizontalAlign.Right;
                            lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();

                            objHtmlColumn = new AppFrameWork.HtmlColumn(AddColorToResult(objHtmlLineDetail.TestResultDetails), 20, 0, false, horalign, default(Color), 0);
                            lstHtmlColumn.Add(objHtmlColumn);

                            string strDataToShow = objHtmlLineDetail.LineDetail;
                            if (objHtmlLineDetail.LinkDataValue != "null")
                            {
                                strDataToShow = objHtmlLineDetail.LineDetail + " #<a  href=#Packet" + objHtmlLineDetail.LinkDataValue + "> " + objHtmlLineDetail.LinkDisplayString + " </a>";
                            }
                            objHtmlColumn = new AppFrameWork.HtmlColumn(strDataToShow, 800, objHtmlLineDetail.NoOfSpaces, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                            lstHtmlColumn.Add(objHtmlColumn);

                            objHtmlTable.AddTableRow(lstHtmlColumn, false, -1, "null", -1, "null", -1, false);
                        }
                    }
                    // The table is added before its waveforms so each test's images follow its own
                    // table.
                    objHtmlWriter.AddTable(objHtmlTable);

                   

                    // Waveforms are embedded only when the ModuleHelper.IsQCCapsave flag is set.
                    if (ModuleHelper.IsQCCapsave)
                    {
                        if (ListHtmldlResult.WaveformLoc != "" && ListHtmldlResult.WaveformLoc != null)
                        {
                            //To add waveforms below detailed result.
                            string[] strValues;
                            // WaveformLoc may hold several image paths separated by '\n'. Blank
                            // segments, such as one produced by a trailing newline, are skipped.
                            // Each remaining path gets its own one-cell table.
                            strValues = ListHtmldlResult.WaveformLoc.Split('\n');
                            for (int i = 0; i < strValues.Length; i++)
                            {
                                if (strValues[i] != "")
                                {
                                    lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();
                                    objHtmlTable = new AppFrameWork.HtmlTable("", 100, 0, 0, 2, "");
                                    // If the image cannot be read, ImageToBase64 logs the error
                                    // and returns "", and the row is still built with that empty
                                    // string.
                                    _base64String = ImageToBase64(strValues[i]);
                                    objHtmlColumn = new AppFrameWork.HtmlColumn(_base64String, 1000, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                                    objHtmlColumn.ImageLink = _base64String;
                                    lstHtmlColumn.Add(objHtmlColumn);
                                    objHtmlTable.AddTableRow(lstHtmlColumn, false, -1, "null", -1, "null", -1, false);
                                    if (objHtmlTable.TableData.Count > 0)
                                    objHtmlWriter.AddTable(objHtmlTable);
                                }
                            }
                        }
                    }
                }
            }//For Quality Check

        }//Get Detailed Compliance Result

        /// <summary>
        /// Pass and Done count as pass, and Fail and Warn count as fail. Info increments other and
        /// Manual increments info. Any other result, such as E, is counted nowhere. For example,
        /// [Pass, Warn, Done, Manual] gives ResultsData(2, 1, 0, 1). Any exception, such as a null
        /// list or a null TestResultObject, makes the method return null, so callers must check the
        /// result.
        /// </summary>
        public ResultsData DeterminPassFailCount_All_MOI(AppFrameWork.PDAppMode MOIName, List<TestCaseDetails> testCaselst)
        {
            List<int> passfailcount = new List<int>();
            ResultsData objResultPassFailCount = null;
            int pass = 0;
            int fail = 0;
            int other = 0;
            int info = 0;
            try
            {
                for (int i = 0; i < testCaselst.Count; i++)
                {
                    TestResult testresult = testCaselst[i].TestResultObject.TestResult;
                    if (testresult == TestResult.Pass || testresult == TestResult.Done)
                        pass = pass + 1;
                    else if (testresult == TestResult.Fail || testresult == TestResult.Warn)
                        fail = fail + 1;
                    else if (testresult == TestResult.Info)
                        other = other + 1;
                    else if (testresult == TestResult.Manual)
                        info = info + 1;
                }
                objResultPassFailCount = new ResultsData(pass, fail, other, info);
            }
            catch (Exception)
            {
                objResultPassFailCount = null;
            }
            return objResultPassFailCount;
        }//Pass_Fail_Count_All_MOI

        /// <summary>
        /// Builds the per-mode summary table: a header row, then one row per test case. Any
        /// exception stops adding rows, and the table built so far is returned without logging.
        /// </summary>
        private AppFrameWork.HtmlTable GetMOITestResults(AppFrameWork.PDAppMode MOIName, List<TestCaseDetails> testCaselst)
        {
            //0 Table construction
            AppFrameWork.HtmlTable objHtmlTable = new AppFrameWork.HtmlTable(EnumHelper.GetEnumDescription(MOIName) + " - Test Result Summary", 0, 0, 0, 2, "");
            try
            {
                //1 Produce the Table Header of the Test Case Regrission Results
                //1.1 Column : Slno
                //1.2 Column : Test ID
                //1.3 Column : Test Name
                //1.4 Column : Test Result
                List<AppFrameWork.HtmlColumn> lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();
                AppFrameWork.HtmlColumn objHtmlColumn = new AppFrameWork.HtmlColumn("Sl No", iTab6Col1, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                lstHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new AppFrameWork.HtmlColumn("Test ID", 200, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                lstHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new AppFrameWork.HtmlColumn("Test Name", iTab6Col3, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                lstHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new AppFrameWork.HtmlColumn("Test Result", iTab6Col4, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                lstHtmlColumn.Add(objHtmlColumn);

                //2 Add the header columns to the table as the firstRow
                objHtmlTable.AddTableRow(lstHtmlColumn, true);

                //4 Add the details-to the table
                for (int i = 0; i < testCaselst.Count; i++)
                {
                    TestCaseDetails testcaseDetail = testCaselst[i];
                    //4.1 Produce the "0 & 1" columns of Generic.start
                    lstHtmlColumn = new List<AppFrameWork.HtmlColumn>();
                    // Serial numbers start at 1 and follow list order, matching the numbering of
                    // the detailed titles.
                    objHtmlColumn = new AppFrameWork.HtmlColumn((i + 1).ToString(), 20, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new AppFrameWork.HtmlColumn(testcaseDetail.TestId, 30, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);
                    //4.1 Produce the "0 & 1" columns of Generic.end

                    //4.2 Produce the "2" column of Regression Result Test Case start
                    objHtmlColumn = new AppFrameWork.HtmlColumn(testcaseDetail.DisplayName, 35, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new AppFrameWork.HtmlColumn(testcaseDetail.TestResultObject.TestResult.DeclaredName(), 30, 0, true, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                    lstHtmlColumn.Add(objHtmlColumn);

                    // "PKT" + TestId is the same value set as Linkdatavalue on the detailed title,
                    // which ties each summary row to its detailed entry.
                    objHtmlTable.AddTableRow(lstHtmlColumn, false, 3, "PKT" + testcaseDetail.TestId, -1, "null", -1, false);
                    //4.2 Produce the "2" column of Regression Result Test Case end
                }
            }
            catch (Exception)
            {
            }
            return objHtmlTable;
        }//GetTestCaseRegResultHtml

        //returns the trimmed string with its leading spaces and reqSpace extra spaces written as "&nbsp"
        private string AddSpace(string strData, int reqSpace = 0)
        {
            // Trim removes whitespace at both ends, so trailing whitespace is counted too and
            // moves to the front. For example, "  abc " (length 6) trims to "abc" (length 3),
            // giving "&nbsp&nbsp&nbspabc". A null argument throws.
            string strOut = strData;
            int ini_Len = strOut.Length;

            string strTrim = strData.Trim();
            int len = strTrim.Length;

            int tot_Spaces = ini_Len - len;
            string strTemp = "";
            for (int i = 0; i < tot_Spaces; i++)
                strTemp += "&nbsp";
            for (int i = 0; i < reqSpace; i++)
                strTemp += "&nbsp";

            strTemp += strTrim;
            return strTemp;

        }//AddSpace

        /// <summary>
        ///  Fetch the Htmllines from the test return results.
        /// </summary>
        /// <param name="testResult"></param>
        /// <returns>Returns the needed html lines with respect to the test result</returns>
        private List<AppFrameWork.HtmlLineDetail> GetPrimaryTestResultsHtml(PDTestResult testResult, string TestID = "")
        {

            List<AppFrameWork.HtmlLineDetail> listHtmlLineDetail = new List<AppFrameWork.HtmlLineDetail>();

            string lineData = "";

            // The name line carries this node's own test result and ends with ": ", which the
            // caller later splits on to separate the title.
            if (testResult.TestName.ToString() != "")
                lineData = lineData + testResult.TestName.ToString() + ": ";
            if (lineData != "")
            {
                // The constructor fills in the "null" link sentinels that the table code checks
                // before it adds a packet link.
                AppFrameWork.HtmlLineDetail objhtmllindetails = new AppFrameWork.HtmlLineDetail("null", 0, TestResult.Info, "null", "null");

                objhtmllindetails.TestResultDetails = testResult.TestResult;
                objhtmllindetails.LineDetail = lineData;
                listHtmlLineDetail.Add(objhtmllindetails);
            }

            // Description lines are given TestResult.E, which AddColorToResult maps to an empty
            // label, so they show no status text.
            if (testResult.TestDesc != "")
            {
                AppFrameWork.HtmlLineDetail objhtmllindetails = TocheckLineIndex(testResult.TestDesc, testResult.ProtCaptureIndex);                                
                objhtmllindetails.NoOfSpaces = _mIPrimTestPrefix;
                objhtmllindetails.TestResultDetails = TestResult.E;
                listHtmlLineDetail.Add(objhtmllindetails);
            }
            // Pictures are collected only from primary nodes. Because this runs at each level of
            // the recursion, the list gathers the images of the whole primary subtree.
            m_listImages.AddRange(testResult.ReportPicCollec);
            // The output is depth-first: this node's name, its description, then all nested
            // primary results, then its secondary results. Nested primary results keep the same
            // indentation at every depth.
            foreach (PDTestResult nTestResult in testResult.TestList)
            {
                List<AppFrameWork.HtmlLineDetail> ListPrimaryTestRes = GetPrimaryTestResultsHtml(nTestResult, TestID);
                foreach (AppFrameWork.HtmlLineDetail objhtmlline in ListPrimaryTestRes)
                {
                    listHtmlLineDetail.Add(objhtmlline);
                }
            }

            foreach (PDSecTest secondTestResults in testResult.SecTestList)
            {
                List<AppFrameWork.HtmlLineDetail> ListSecondaryTestRes = GetSecondaryTestResultsHtml(secondTestResults);
                foreach (AppFrameWork.HtmlLineDetail objhtmlline in ListSecondaryTestRes)
                {
                    listHtmlLineDetail.Add(objhtmlline);
                }
            }
            return listHtmlLineDetail;
        }//GetPrimaryTestResultsHtml

        /// <summary>
        /// A description containing '#' keeps only the text before the first '#' and gets a packet
        /// link. For example, "CRC error # see" with pktIndex 4 gives LineDetail "CRC error ",
        /// LinkDisplayString "#5" and LinkDataValue "Packet4". Otherwise each newline-separated
        /// segment is followed by "&lt;br /&gt;", so "a\nb" becomes "a&lt;br /&gt;b&lt;br /&gt;".
        /// </summary>
        private static AppFrameWork.HtmlLineDetail TocheckLineIndex(string lineDetail, int pktIndex)
        {
            AppFrameWork.HtmlLineDetail objhtmllindetails = new AppFrameWork.HtmlLineDetail("null", 0, TestResult.Info, "null", "null");

            string[] Aarray = System.Text.RegularExpressions.Regex.Split(lineDetail, "#");
            if (Aarray.Length >= 2)
            {
                objhtmllindetails.LineDetail = Aarray[0];
                objhtmllindetails.LinkDisplayString = "#" + (pktIndex + 1).ToString();
                objhtmllindetails.LinkDataValue = "Packet" + pktIndex.ToString();
            }
            else
            {
                if (lineDetail.Contains("\n"))
                {
                    var split = lineDetail.Split('\n');
                    lineDetail = "";
                    for (int i = 0; i < split.Length; i++)
                    {
                        lineDetail = lineDetail + split[i] + "<br />";
                    }                        
                }
                objhtmllindetails.LineDetail = lineDetail;
            }
            return objhtmllindetails;
        }

        /// <summary>
        /// Each secondary node yields its name line at 15 spaces and its description at 25 spaces.
        /// It then recurses into its own TestList, and nested secondary tests reuse the same
        /// indentation rather than going deeper.
        /// </summary>
        private List<AppFrameWork.HtmlLineDetail> GetSecondaryTestResultsHtml(PDSecTest secTestResults)
        {
            List<AppFrameWork.HtmlLineDetail> listHtmlLineDetail = new List<AppFrameWork.HtmlLineDetail>();

            string lineData = "";

            if (secTestResults.TestName != "")
                lineData = lineData + secTestResults.TestName + ": ";
            if (lineData != "")
            {
                AppFrameWork.HtmlLineDetail objhtmllindetails = new AppFrameWork.HtmlLineDetail("null", 0, TestResult.Info, "null", "null");
                objhtmllindetails.LineDetail = lineData;
                // Secondary name lines take their result from GetTestResult(), while their
                // description lines are set to E, so they carry no label.
                objhtmllindetails.TestResultDetails = secTestResults.GetTestResult();
                objhtmllindetails.NoOfSpaces = _mIPrimTestPrefix + _mISecTestPrefix;
                listHtmlLineDetail.Add(objhtmllindetails);
            }

            if (secTestResults.GetTestDesc() != "")
            {
                AppFrameWork.HtmlLineDetail objhtmllindetails = TocheckLineIndex(secTestResults.GetTestDesc(), secTestResults.ProtCaptureIndex);
                
                objhtmllindetails.NoOfSpaces = _mIPrimTestPrefix + _mISecTestPrefix + _mISecTestPrefix;
                objhtmllindetails.TestResultDetails = TestResult.E;
                listHtmlLineDetail.Add(objhtmllindetails);
            }
            foreach (PDSecTest secondTestResults in secTestResults.TestList)
            {
                List<AppFrameWork.HtmlLineDetail> ListSecondaryTestRes = GetSecondaryTestResultsHtml(secondTestResults);
                foreach (AppFrameWork.HtmlLineDetail objhtmlline in ListSecondaryTestRes)
                {
                    listHtmlLineDetail.Add(objhtmlline);
                }
            }
            return listHtmlLineDetail;
        }

        //Added color attributes for text
        private string AddColorToResult(AppFrameWork.TestResult resultdetail)
        {
            // Pass and Manual are shown in green, Fail and Done in red, Warn in dark blue, and
            // Info in dark goldenrod. Any other value, including E, gives an empty label in dark
            // slate gray. The label is wrapped in a bold 10pt element whose color is the color's
            // Name, such as "Green".
            Color FontColor;
            string stringvalue;
            if (resultdetail == TestResult.Pass || resultdetail == TestResult.Manual)
            {
                FontColor = Color.Green;
                stringvalue = resultdetail.DeclaredName();
            }
            else if (resultdetail == TestResult.Fail || resultdetail == TestResult.Done)
            {
                FontColor = Color.Red;
                stringvalue = resultdetail.DeclaredName();
            }
            else if (resultdetail == TestResult.Warn)
            {
                FontColor = Color.DarkBlue;
                stringvalue = resultdetail.DeclaredName();
            }

            else if (resultdetail == TestResult.Info) {
                FontColor = Color.DarkGoldenrod;
                stringvalue = resultdetail.DeclaredName();
            }
            else
            {
                FontColor = Color.DarkSlateGray;
                stringvalue = "";
            }
            return " <d style=\"Color:" + FontColor.Name + ";FONT-SIZE: 10pt;FONT-WEIGHT: bold;\">" + stringvalue + "  </d>";
        }

        /// <summary>
        /// Converting Image path to Byte array.
        /// </summary>
        /// <param name="path"> Image saved location</param>
        /// <returns>Converted Base64String as string</returns>
        private string ImageToBase64(string path)
        {
            // The image is saved again in its own RawFormat and returned as Base64, and the result
            // is also stored in _base64String. The using blocks dispose the Image, which releases
            // the file opened by Image.FromFile. Any load or save failure is logged and "" is
            // returned.
            try
            {
                using (Image image = Image.FromFile(path))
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
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Info, "BRIVATRA_Report_Module : ImageToBase64() - ", ex);
                return "";
            }
            
        }

        /// <summary>
        /// GetHtmlTableForImageFile : Report Table Data Update for Image Only.
        /// </summary>
        /// <param name="strImgLoc"></param>
        /// <param name="strTile">Optional : Title for the image</param>
        /// <returns></returns>
        private HtmlTable GetHtmlTableForImageFile(String strImgLoc, String strTile = "")
        {
            // Always produces a single-row table whose one 1000-wide cell holds the Base64 image,
            // both as its text and as its ImageLink. The header is set only when a title is given.
            AppFrameWork.HtmlTable objHtmlTable = new AppFrameWork.HtmlTable("" , 100, 0, 0, 2, "");
            if(strTile != "")
                objHtmlTable.TableHeader = strTile;
            try
            {
                List<HtmlColumn> lstHtmlcolumn = new List<HtmlColumn>();
                // ImageToBase64 already catches its own errors and returns "", so an unreadable
                // image still adds a row with an empty image. The catch below only sees failures
                // in building the row.
                _base64String = ImageToBase64(strImgLoc);
                HtmlColumn objHtmlColumn = new AppFrameWork.HtmlColumn(_base64String, 1000, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, default(Color), 0);
                objHtmlColumn.ImageLink = _base64String;
                lstHtmlcolumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(lstHtmlcolumn, false, -1, "null", -1, "null", -1, false);
            }
            catch (Exception exp) {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("BRIVATRA_Report_Module -> GetHtmlTableForImageFile() {0}", exp), 0);
            }
            return objHtmlTable;
        }

        #endregion

    }//BRIVATRA_Report_Module
}//USB_PDModule
