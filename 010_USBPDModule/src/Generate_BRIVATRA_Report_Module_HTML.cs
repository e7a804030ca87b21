/*
 * Builds the HTML tables of a USB PD compliance report and hands them to a ReportHtml writer.
 * GetMOITestResults makes the summary table for one mode, tagging each row with "PKT" plus the
 * test ID. GetDetailedComplianceTestResult reuses that same value as the anchor name of each
 * detailed heading and links each heading to the test's own page at TestId\TestId.html.
 * Generate_NoiseGrup_HTML writes a packet list table for one test, and GetAmsSeq tabulates the AMS
 * sequence held in ModuleHelper. Each method catches and logs its own exceptions, so a failure
 * leaves a partial or missing table rather than stopping the report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms.VisualStyles;
using System.Text.RegularExpressions;
using System.Runtime.ExceptionServices;
using System.Windows.Documents;
using System.Windows.Forms;
using Flir.Atlas.Image;
using NorveVo.AMS_validation;
using TestCaseHelper;
using AppFrameWork;
using Brivatra.Report.SignLib;
using SelvaDex;
using NorveVo;
using SelvaDex.ReportHelpers;
using Newtonsoft.Json;
namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        #region WriteResultInHTML

        /// <summary>
        /// Adds a space after the each char in a string
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="reqSpace"></param>
        /// <returns>string with a space after each char </returns>
        private string AddSpace(string strData, int reqSpace = 0)
        {
            // A null strData throws a NullReferenceException here, before any HTML is built.
            var dataString = strData;
            var dataSpace = dataString.Length;

            // Trim strips both ends, so trailing whitespace is counted too and is re-emitted as
            // leading &nbsp. For example, "  ab " has length 5 and trims to "ab" (length 2), so 3
            // &nbsp runs are produced.
            var dataStringWithoutSpace = strData.Trim();
            var noOfChar = dataStringWithoutSpace.Length;
            
            //calculation below to add only initial spaces in case of widespread info
            var extractSpace = dataSpace - noOfChar;
            var spaceString = "";
            for (int i = 0; i < extractSpace; i++)
                spaceString += "&nbsp";
            // reqSpace adds extra indentation on top of the original whitespace. With the default
            // of 0, "  ab " becomes "&nbsp&nbsp&nbspab", and with reqSpace 2 it gets five runs.
            for (int i = 0; i < reqSpace; i++)
                spaceString += "&nbsp";
            // The text itself is appended without its outer whitespace, so the indentation
            // survives HTML whitespace collapsing only through the &nbsp run.
            spaceString += dataStringWithoutSpace;
            
            // A string that is all whitespace comes back as only &nbsp runs, one per character,
            // with no text.
            return spaceString;
        }
        /// <summary>
        /// To get individual MOI test result
        /// </summary>
        /// <param name="MOIName"></param>
        /// <param name="testCaselst"></param>
        /// <param name="Desc"></param>
        /// <returns></returns>
        private HtmlTable GetMOITestResults(PDAppMode MOIName, List<TestCaseDetails> testCaselst, string Desc = "",
           bool offlineCase = false)
        {
            // The table title is the mode's summary string followed by the optional description,
            // so an empty Desc leaves the plain summary title.
            var tbl1 = new HtmlTable(ModuleHelper.ResultSummaryString(MOIName) + Desc);
            var infolabel = ModuleHelper.InfoString;

            var tableRow = new List<HtmlColumn>();
            var tableCol = new HtmlColumn(infolabel, iTab6Col1);
            if (MOIName == PDAppMode.FWD_Functional)
            {
                // For the functional mode the list is handed to the sorter before rows are
                // numbered, so the serial numbers follow whatever order the list is left in.
                ModuleHelper.SortFunctionalTestName(testCaselst);
            }
            try
            {
                tableRow = new List<HtmlColumn>();
                tableCol = new HtmlColumn("Sl No", iTab6Col1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Test ID", 200);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Test Name", iTab6Col3);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Test Result", iTab6Col4);
                tableRow.Add(tableCol);
                // The true flag marks this row as the header row. Every later row passes false.
                tbl1.AddTableRow(tableRow, true);

                for (int i = 0; i < testCaselst.Count; i++)
                {
                    var objTestCaseDetails = testCaselst[i];
                    tableRow = new List<HtmlColumn>();
                    // Serial numbers are 1-based, taken from the loop position rather than from
                    // the test itself.
                    tableCol = new HtmlColumn((i + 1).ToString(), 20);
                    tableRow.Add(tableCol);
                    tableCol = new HtmlColumn(objTestCaseDetails.TestId, 30);
                    tableRow.Add(tableCol);
                    // Offline results show the name stored in the result object, while live runs
                    // show the test's display name.
                    if (offlineCase)
                        tableCol = new HtmlColumn(objTestCaseDetails.TestResultObject.TestName, 35);
                    else
                        tableCol = new HtmlColumn(objTestCaseDetails.DisplayName, 35);
                    tableRow.Add(tableCol);

                    // The result column shows the declared name of the TestResult enum value, left
                    // aligned.
                    tableCol = new HtmlColumn(Convert.ToString(objTestCaseDetails.TestResultObject.TestResult.DeclaredName()), 30, 0,
                                              true, HorizontalAlign.Left);
                    tableRow.Add(tableCol);
                    // The "PKT" + TestId tag is the same string GetDetailedComplianceTestResult
                    // sets as Linkdatavalue and writes as the anchor name of that test's detailed
                    // heading.
                    tbl1.AddTableRow(tableRow, false, 3, "PKT" + objTestCaseDetails.TestId);
                }
            }
            catch (Exception ex)
            {
                // If any row fails, the rows added so far stay in the table and it is still
                // returned below.
                DebugModeHelper("GetMOITestResults -->> " + ex);
            }
            return tbl1;
        }

        private void GetDetailedComplianceTestResult(PDAppMode MOIName, List<TestCaseDetails> testCaselst,
                                                     string FileNameHtmlPacketList, ReportHtml objHtmlWriter,
                                                     bool IsHyperLinkNeed = true, string RelativePath_MOI = "")
        {
            // tbl is reused for each image table and then for the detailed result table, so it
            // holds whichever table was built last.
            HtmlTable tbl = null;
            var detailReportList = new List<HtmlDetailResult>();
            // Heading number that counts tests across the list, starting at 1 for the first test.
            int hLevel2 = 0;

            try
            {
                foreach (var test in testCaselst)
                {
                    // These prefix fields and the image list are reset before each test, so only
                    // values set while this test is processed are seen afterwards.
                    _mIPrimTestPrefix = 20;
                    _mISecTestPrefix = 10;
                    m_listImages = new List<ReportPictureData>();
                    // The first returned line becomes the test's heading, and every later line
                    // becomes an indented sub-row under it.
                    var detailOut = GetPrimaryTestResultsHtml(test.TestResultObject, test.TestId, MOIName);
                    var indentLineList = new List<HtmlLineDetail>();
                    var i = 0;
                    hLevel2 = hLevel2 + 1;
                    var objhtmlTitleAndLinkDetail = new HtmlTitleAndLink();
                    foreach (var hdt in detailOut)
                    {
                        if (i == 0)
                        {
                            // A heading such as "VBUS check: Pass" splits into "VBUS check" and "
                            // Pass", giving the title "1.   VBUS check" and the result "Pass". Any
                            // text after a second colon is dropped.
                            var pass = Regex.Split(hdt.LineDetail, ":");
                            if (pass.Length >= 2)
                            {
                                objhtmlTitleAndLinkDetail.HeadDetailData = hLevel2 + ".   " + pass[0];
                                objhtmlTitleAndLinkDetail.HeadResultData = pass[1].Trim();
                            }
                            else
                            {
                                // With no colon, the whole line becomes the title and
                                // HeadResultData is left unset.
                                objhtmlTitleAndLinkDetail.HeadDetailData = hLevel2 + ".   " + hdt.LineDetail;
                            }

                            objhtmlTitleAndLinkDetail.TestResultDetails = hdt.TestResultDetails;
                            // Linkdatavalue matches the "PKT" + TestId tag given to the summary
                            // rows by GetMOITestResults.
                            objhtmlTitleAndLinkDetail.Linkdatavalue = "PKT" + test.TestId;
                            objhtmlTitleAndLinkDetail.Linktargetvalue = test.TestId;
                        }
                        else
                        {
                            indentLineList.Add(hdt);
                        }
                        i = i + 1;
                    }

                    // The waveform location is copied only when it is non-empty. The FWD_AMS
                    // branch later reads it to embed the waveform images.
                    if (test.TestResultObject.WaveformImgLoc == "")
                        detailReportList.Add(new HtmlDetailResult(objhtmlTitleAndLinkDetail, indentLineList));
                    else
                    {
                        var hdr = new HtmlDetailResult(objhtmlTitleAndLinkDetail, indentLineList);
                        hdr.WaveformLoc = test.TestResultObject.WaveformImgLoc;
                        detailReportList.Add(hdr);
                    }
                    
                    // Image tables are added to the writer as each test is processed, so they come
                    // before the detailed table, which is added after the loop.
                    for (var j = 0; j < m_listImages.Count; j++)
                    {
                        // Null entries and paths that don't exist on disk are skipped without
                        // error.
                        if (File.Exists(m_listImages[j]?.Location))
                        {
                            tbl = GetHtmlTableForImageFile(m_listImages[j].Location, m_listImages[j].Title);
                            // An image table with no rows is not written.
                            if (tbl.TableData.Count > 0)
                                objHtmlWriter.AddTable(tbl);
                            
                        }
                    }
                }
                // Every mode except FWD_AMS gets one combined table. FWD_AMS gets one table per
                // test in the else branch.
                if (MOIName != PDAppMode.FWD_AMS)
                {
                    var moiName = EnumHelper.GetEnumDescription(MOIName);
                    if (MOIName == PDAppMode.LogoCertCheck)
                    {
                        // Logo certification adds the CBLPC certification description in brackets
                        // to the mode name.
                        moiName = $"{moiName}({EnumHelper.GetEnumDescription(MoiCertification.CBLPC)})";
                    }
                    tbl = new HtmlTable(moiName + " - Detailed Test Result", 80);
                    tbl.TableHeader_Id = moiName;
                    // Spaces become underscores in the header ID, so "Power Test" becomes
                    // "Power_Test".
                    tbl.TableHeader_Id = tbl.TableHeader_Id.Replace(' ', '_');
                    var infoLabel = ModuleHelper.InfoString;
                    var tableRow = new List<HtmlColumn>();
                    var tableCol = new HtmlColumn(infoLabel, iTab6Col1);
                    //Row 1 formation 
                    var headerRow = new List<HtmlColumn>();
                    tableCol = new HtmlColumn("Test Status", 80);
                    headerRow.Add(tableCol);

                    tableCol = new HtmlColumn("Test Description", 800);
                    headerRow.Add(tableCol);

                    tbl.AddTableRow(headerRow, true);
                    // Indx walks testCaselst in step with detailReportList. This holds because
                    // exactly one detail entry was added per test, in the same order.
                    var Indx = 0;
                    var telement = "";
                    foreach (var dr in detailReportList)
                    {
                        telement = "";
                        var columnData = "";
                        tableRow = new List<HtmlColumn>();
                        var trimmedString = AddSpace(dr.ObjhtmlTitleAndLinkDetail.HeadDetailData);

                        // Results that are NotAvailable get the bare heading text, with no styling
                        // and no link.
                        if (dr.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.NotAvailable)/*Since this is Detail Result Compliance and not overall result, no need to check for "No data availble for test case"*/
                        {
                            ModuleHelper.HTML_Location_SelectedTestCases.TryGetValue(testCaselst[Indx].TestCaseEnum.DeclaredName(), out var runTimeCaseReport);
                            // The three AMS check cases never get a protocol-trace link, even when
                            // IsHyperLinkNeed is true.
                            if (IsHyperLinkNeed && (testCaselst[Indx].TestCaseEnum != ComplianceTestEnum.AMSCheck) &&
                                            (testCaselst[Indx].TestCaseEnum != ComplianceTestEnum.ActiveAMSCheck) &&
                                            ((int)testCaselst[Indx].TestCaseEnum != (int)ComplianceTestEnum.AMS_Valid_DataPresent)
                            )
                            {
                                
                                // The link target folder is RelativePath_MOI\TestId. With an empty
                                // RelativePath_MOI it is just TestId.
                                telement = Path.Combine(RelativePath_MOI, testCaselst[Indx].TestId);

                                if (MOIName == PDAppMode.QC_Start)
                                {
                                    // QC_Start ignores RelativePath_MOI and always links to
                                    // TestId\TestId.html relative to this page.
                                    telement = testCaselst[Indx].TestId;
                                }

                                // Example: TestId "T1" with RelativePath_MOI "MOI" gives
                                // "MOI\T1\T1.html". The fragment appended below is the test case
                                // enum's declared name.
                                var cmd = telement + "\\" +  testCaselst[Indx].TestId + ".html";
                                if ((testCaselst[Indx].TestCaseEnum == ComplianceTestEnum.VCONNPwrTestStd) || (testCaselst[Indx].TestCaseEnum == ComplianceTestEnum.VCONNPwrTestStdEx) || (MOIName == PDAppMode.LogoCertCheck)) /* Since these are only one line test - no need to show "Click to view protocol trace" hyperlink*/
                                {
                                    // These cases keep the named anchor so the summary row can
                                    // still point here, but they have no href and no "Click to
                                    // View Protocol Trace" text.
                                    columnData = " <d style=\"FONT-SIZE: 10pt\">" + trimmedString + "  </d> <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + dr.ObjhtmlTitleAndLinkDetail.Linkdatavalue + "></a> ";
                                }
                                else
                                    columnData = " <d style=\"FONT-SIZE: 10pt\">" + trimmedString + "  </d> <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + dr.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=" + cmd + "#" + testCaselst[Indx].TestCaseEnum.DeclaredName() + ">(Click to View Protocol Trace) </a> ";

                            }
                            else /*If it is AMS_Valid_DataPresent do not give hyperlink for Action required command table*/
                            {
                                columnData = " <d style=\"FONT-SIZE: 10pt\">" + trimmedString + "  </d>";
                            }
                        }
                        else
                        {
                            columnData = trimmedString;
                        }

                        // AddColorToResult formats the status column from the result value.
                        tableCol = new HtmlColumn(AddColorToResult(dr.ObjhtmlTitleAndLinkDetail.TestResultDetails), 80);
                        tableRow.Add(tableCol);

                        tableCol = new HtmlColumn(columnData, 800);
                        tableRow.Add(tableCol);
                        // The eighth argument is true only for heading rows. Sub-rows below use
                        // the default AddTableRow call.
                        tbl.AddTableRow(tableRow, false, -1, "null", -1, "null", -1, true);
                        if (dr.ListHtmlLineDetail.Count > 0)
                        {
                            foreach (HtmlLineDetail ele in dr.ListHtmlLineDetail)
                            {
                                // The sub-row status is right aligned in a narrow column, which
                                // sets it apart from the heading row.
                                HorizontalAlign align = HorizontalAlign.Right;
                                tableRow = new List<HtmlColumn>();
                                tableCol = new HtmlColumn(AddColorToResult(ele.TestResultDetails), 20, 0, false, align);
                                tableRow.Add(tableCol);
                                //TBH: It is not mandatory that any sub block will have a packet details, or packet details will hyperlink (if generated at PD3.0)
                                //This check is required to generate hyperlink commands only if the subblocks have hyperlink
                                var linkData = ele.LineDetail;
                                // LinkDataValue is compared with the literal text "null", not a
                                // null reference. Only other values add a link to the matching
                                // #Packet anchor.
                                if (ele.LinkDataValue != "null")
                                {
                                    linkData = ele.LineDetail + " #<a  href=#Packet" + ele.LinkDataValue + "> " + ele.LinkDisplayString + " </a>";
                                }
                                // NoOfSpaces is passed so each sub-line keeps its indentation
                                // level.
                                tableCol = new HtmlColumn(linkData, 800, ele.NoOfSpaces);
                                tableRow.Add(tableCol);
                                tbl.AddTableRow(tableRow);
                            }
                        }
                        Indx++;
                    }
                    
                    // The combined table is written only after all rows are built, so an exception
                    // partway through means it is not added at all.
                    objHtmlWriter.AddTable(tbl);
                }
                else if (MOIName == PDAppMode.FWD_AMS)
                {
                    int Indx = 0;
                    string telement = "";
                    foreach (var dr in detailReportList)
                    {
                        telement = "";
                        var tableRow = new List<HtmlColumn>();
                       
                        // Each AMS test gets its own table, titled with the numbered heading.
                        tbl = new HtmlTable(dr.ObjhtmlTitleAndLinkDetail.HeadDetailData, 100);

                        string columnData = "";
                        tableRow = new List<HtmlColumn>();
                        var trimmedFormattedString = AddSpace(dr.ObjhtmlTitleAndLinkDetail.HeadDetailData); 
                        if (dr.ObjhtmlTitleAndLinkDetail.TestResultDetails != TestResult.NotAvailable)
                        {
                            if (IsHyperLinkNeed)
                            {
                                telement = Path.Combine(RelativePath_MOI, testCaselst[Indx].TestId);
                                string cmd = telement + "\\" +  testCaselst[Indx].TestId + ".html";

                                // The href is prefixed with ../, so it resolves one directory
                                // above this page. Unlike the other branch, there is no AMS-case
                                // exclusion here.
                                columnData = " <d style=\"FONT-SIZE: 10pt\">" + trimmedFormattedString + "  </d> <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + dr.ObjhtmlTitleAndLinkDetail.Linkdatavalue + " href=../" + cmd + "#" + testCaselst[Indx].TestCaseEnum.DeclaredName() + ">(Click to View Protocol Trace) </a> ";
                            }
                            else
                                columnData = trimmedFormattedString;
                        }
                        else
                        {
                            // For NotAvailable results, the Linkdatavalue text ("PKT" + TestId) is
                            // appended straight after the heading.
                            columnData = trimmedFormattedString+ dr.ObjhtmlTitleAndLinkDetail.Linkdatavalue;
                        }
                        var tableCol = new HtmlColumn(AddColorToResult(dr.ObjhtmlTitleAndLinkDetail.TestResultDetails), 80);
                        tableRow.Add(tableCol);
                        tableCol = new HtmlColumn(columnData, 800);
                        tableRow.Add(tableCol);

                        tbl.AddTableRow(tableRow, false, -1, "null", -1, "null", -1, true);
                        if (dr.ListHtmlLineDetail.Count > 0)
                        {
                            foreach (HtmlLineDetail ele in dr.ListHtmlLineDetail)
                            {
                              
                                HorizontalAlign align = HorizontalAlign.Right;
                                
                                tableRow = new List<HtmlColumn>();
                                tableCol = new HtmlColumn(AddColorToResult(ele.TestResultDetails), 20, 0, false, align);
                                tableRow.Add(tableCol);
                                //TBH: It is not mandatory that any sub block will have a packet details, or packet details will hyperlink (if generated at PD3.0)
                                //This check is required to generate hyperlink commands only if the subblocks have hyperlink
                                var linkData = ele.LineDetail;
                                if (ele.LinkDataValue != "null")
                                {
                                    linkData = ele.LineDetail + " #<a  href=#Packet" + ele.LinkDataValue + "> " + ele.LinkDisplayString + " </a>";
                                }

                                // The fourth argument is false here, as it is for the status
                                // column of each sub-row.
                                tableCol = new HtmlColumn(linkData, 800, ele.NoOfSpaces, false);

                                tableRow.Add(tableCol);
                                tbl.AddTableRow(tableRow);
                            }
                        }
                        Indx++;
                        // This test's table is written before its waveform images, so each test's
                        // images follow it directly.
                        objHtmlWriter.AddTable(tbl);
                        // Waveforms are embedded only when ModuleHelper.IsQCCapsave is set.
                        // Otherwise WaveformLoc is ignored.
                        if (ModuleHelper.IsQCCapsave)
                        {
                            if (dr.WaveformLoc != "" && dr.WaveformLoc != null)
                            {
                                // WaveformLoc can hold several paths separated by newlines. Empty
                                // pieces, such as the one after a trailing newline, are skipped.
                                string[] waveFormlst = dr.WaveformLoc.Split('\n');
                                for (int j = 0; j < waveFormlst.Length; j++)
                                {
                                    if (waveFormlst[j] != "")
                                    {
                                        tableRow = new List<HtmlColumn>();
                                        tbl = new HtmlTable("", 100);
                                        // The shared _base64String field is overwritten for each
                                        // image and used both as the column text and as ImageLink.
                                        _base64String = ImageToBase64(waveFormlst[j]);
                                        tableCol = new HtmlColumn(_base64String, 1000);
                                        tableCol.ImageLink = _base64String;
                                        tableRow.Add(tableCol);
                                        tbl.AddTableRow(tableRow);
                                        
                                        // Each image goes in its own untitled single-row table, so
                                        // this check always passes once the row is added.
                                        if (tbl.TableData.Count > 0)
                                            objHtmlWriter.AddTable(tbl);
                                    }
                                }
                                    
                            }
                        }
                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                DebugModeHelper("GetDetailedComplianceTestResult -->>" + ex);
            }
        }

        private void Generate_NoiseGrup_HTML(List<PDMessage> pdMsgLst, ReportHtml objHtmlWriter,
                                             TestCaseDetails objTestCaseDetails, string fileNameHtml,
                                             bool IsHyperLinkNeed = true, string NoiseGrupDetail = "")
        {
            var tableList = new List<HtmlTable>();
            var tableRow = new List<HtmlColumn>();
            // This table has 12 columns. The time columns and later columns pass an extra width or
            // format argument to HtmlColumn.
            var tableCol = new HtmlColumn("Packet List", 100);
            var tbl1 = new HtmlTable("Packet List", 100);
            
            try
            {
                tableRow = new List<HtmlColumn>();
                tableCol = new HtmlColumn("Index", iTab6Col4);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Start time(s.ms.μs.ns)", 200, 3);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Stop time(s.ms.μs.ns)", 200, 3);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Message Origin", iTab6Col4);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Message", iTableCol5, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Secondary Message", iTableCol5, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("SOP", 120, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Port Type", iTableCol5, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Msg ID", 100, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("PDO", iTab45Col2, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Header(MSB to LSB)", iTableCol5, 1);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Payload(LSB to MSB)", iTab45Col2, 1);
                tableRow.Add(tableCol);
                tbl1.AddTableRow(tableRow, true);

                var testRow = new List<HtmlColumn>();
                string TId=objTestCaseDetails.TestId;
                string TName= objTestCaseDetails.TestCaseEnum.DeclaredName();
                string LinkData="";
                if (IsHyperLinkNeed)
                    LinkData=" <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + TId + " href=" + fileNameHtml + "#PKT" + TId + ">(Back) </a> ";
                else
                    LinkData=TId;

                // The row under the header shows the test case enum name and an empty second cell.
                var testCol = new HtmlColumn(TName, 100);
                testRow.Add(testCol);
                testCol = new HtmlColumn("", 100);
                testRow.Add(testCol);
                    
                // This row uses the seventh argument 10 and the heading flag true, as the detailed
                // headings do.
                tbl1.AddTableRow(testRow,false,-1,"null",-1,"null",10,true);

                // With an empty message list the table holds only the header and test-name rows.
                if (pdMsgLst.Count > 0)
                {
                    // The NoiseGrupDetail text is placed as a single-cell row before the packets.
                    var objhtmlTitleAndLinkDetail = new HtmlColumn(NoiseGrupDetail, 100);
                    var listhtmlTitleAndLinkDetail = new List<HtmlColumn>();
                    listhtmlTitleAndLinkDetail.Add(objhtmlTitleAndLinkDetail);
                    tbl1.AddTableRow(listhtmlTitleAndLinkDetail, false, -1, "null", -1, "null", 10);
                    // IteratePacketList appends the packet rows to tbl1, reusing the row and
                    // column variables passed by ref.
                    IteratePacketList(pdMsgLst, ref tableRow, ref tableCol, tbl1);
                }

            }
            catch (Exception ex)
            {
                DebugModeHelper("Generate_NoiseGrup_HTML -->>" + ex);
            }
            // The table is added outside the try, so it is written even if building it failed
            // partway.
            objHtmlWriter.AddTable(tbl1);
        }

        private void GetAmsSeq(ReportHtml objHtmlWriter)
        {
            // The header ID "AMS_SUMMARY" lets other parts of the page link to this table.
            HtmlTable tbl = new HtmlTable("AMS Summary", iTab6Col1, 1);
            tbl.TableHeader_Id = "AMS_SUMMARY";
            var tableRow = new List<HtmlColumn>();
            try
            {
                HtmlColumn tableCol = new HtmlColumn("AMS Index", 80);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("AMS Name", 80);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("AMS Start", 80);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("AMS Stop", 80);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("AMS Status", 80);
                tableRow.Add(tableCol);
                tableCol = new HtmlColumn("Child AMS Count", 80);
                tableRow.Add(tableCol);
                tbl.AddTableRow(tableRow, true);

                // The AMS sequence comes from ModuleHelper rather than from a parameter, so it
                // shows whatever sequence was last stored there.
                var amsDetailsList = ModuleHelper.AMSSequence_ForEachTestCase;
                for (int i = 0; i <amsDetailsList.Count; i++)
                {
                    tableRow = new List<HtmlColumn>();
                    tableCol = new HtmlColumn(amsDetailsList[i].AMSIndex.ToString(), 100);
                    tableRow.Add(tableCol);
                    tableCol = new HtmlColumn(amsDetailsList[i].AMSName.DeclaredName(), 100);
                    tableRow.Add(tableCol);
                    tableCol = new HtmlColumn(amsDetailsList[i].AMSStartIndex.ToString(), 100);
                    tableRow.Add(tableCol);
                    tableCol = new HtmlColumn(amsDetailsList[i].AMSStopIndex.ToString(), 100);
                    tableRow.Add(tableCol);
                    tableCol = new HtmlColumn(amsDetailsList[i].AMSStatus.DeclaredName(), 100);
                    tableRow.Add(tableCol);

                    // Each row shows the AMS index, name, start and stop indexes, status and
                    // ChildAMSCout, one row per entry in stored order.
                    tableCol = new HtmlColumn(amsDetailsList[i].ChildAMSCout.ToString(), 100);
                    tableRow.Add(tableCol);
                    tbl.AddTableRow(tableRow, false);
                }

                // Here the table is added inside the try, so on an exception no AMS summary is
                // written.
                objHtmlWriter.AddTable(tbl);
            }
            catch (Exception ex)
            {
                // Errors here go straight to the framework debug logger at DEV level, not through
                // DebugModeHelper.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEV, "GetAmsSeq -->>" + ex);
            }
        }
        #endregion WriteResultInHTML
    }
}
