/*
 * Builds the HTML test reports for the USB PD module: one summary file per MOI, one file per noise
 * group of a single test case, and a Thunderbolt power capacity section added to an existing
 * report writer. The two file generators follow the same order: open the target file, add the logo
 * title and mode-specific red warnings, add the results table and detailed results, append the
 * information tables, sign the accumulated HTML buffer, then close the stream and pass the path to
 * CreateHtmlDoc. Shared state comes from the static ModuleHelper (test lists, port data lists, DMM
 * flags, file-location dictionary) and from the NoiseTestGrpMsgIndex and reportSigner members. The
 * generators and detailed-result helpers log exceptions through DebugModeHelper instead of
 * rethrowing; the Thunderbolt table and signing helpers let them propagate.
 */
using AppFrameWork;
using SelvaDex;
using Brivatra.Report.SignLib;
using Brivatra.Report.SignLib.Context;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Windows.Media.Media3D;
using TestCaseHelper;
using CalibLibrary;
using System.ComponentModel;


namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// This function will add the thunderbolt table in the report
        /// </summary>
        private void AddTbtMeasurmentTableToReport(ReportHtml objHtmlWriter, ref HtmlTable objHtmlTable, ref List<HtmlColumn> listHtmlColumn, ref HtmlColumn objHtmlColumn)
        {
            // Selected cases come from the global ModuleHelper.TestCaseList, not from the
            // measurement MOI list read below, so any selected case with a matching enum value
            // counts.
            List<TestCaseDetails> ListSelectedCases = new List<TestCaseDetails>();

            for (int TestCase = 0; TestCase < ModuleHelper.TestCaseList.Count; TestCase++)
            {
                if (ModuleHelper.TestCaseList[TestCase].IsSelected)
                    ListSelectedCases.Add(ModuleHelper.TestCaseList[TestCase]);
            }

            {
                List<TestCaseDetails> MOI_TestList = new List<TestCaseDetails>();
                // TryGetValue overwrites the out argument, so on a missing key MOI_TestList
                // becomes null and the empty list created above is discarded.
                ModuleHelper.AllMoiTestList.TryGetValue(PDAppMode.Measurement, out MOI_TestList);

                bool IsThunderbolt = IsMOI_Selected(MOI_TestList);


                // Find returns the first selected case that matches, or null. Below, only whether
                // each of the three results is null matters.
                TestCaseDetails objLTtestCaseDetails = ListSelectedCases.Find(x => (int)x.TestCaseEnum == 462 || (int)x.TestCaseEnum == 464);
                TestCaseDetails objMTtestCaseDetails = ListSelectedCases.Find(x => (int)x.TestCaseEnum == 465);
                TestCaseDetails objUnknowntestCaseDetails = ListSelectedCases.Find(x => (int)x.TestCaseEnum == 472);

                // The section is written only when the Thunderbolt MOI is selected, the port A
                // list exists, and at least one of the three cases is selected. Otherwise the
                // method adds nothing and the ref arguments keep their incoming values.
                if (IsThunderbolt && ModuleHelper.objportAdatalst != null && !(objLTtestCaseDetails == null && objMTtestCaseDetails == null && objUnknowntestCaseDetails == null))
                {           
                    // The main table is built only when port A has data. The CC-line flip table
                    // further down is checked on its own, so either table can appear without the
                    // other.
                    if (ModuleHelper.objportAdatalst.Count > 0)
                    {

                        objHtmlTable = new HtmlTable("Thunderbolt Power Capacity Test", 0, 1, 0, (int)HtmlTable.HTML_Border.NoBorder, "");
                        listHtmlColumn = new List<HtmlColumn>();

                        int SpecIndex = 10;
                        if (ModuleHelper.TbtPortNo >= PDActivePort.PORT_BOTH)  // Port No check, if both the port check
                            SpecIndex = 6;

                        // Each header cell is 300 wide and left aligned. The port A block always
                        // adds ten columns, from Measure through Meas.Source.
                        objHtmlColumn = new HtmlColumn("Measure", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("PDO(V) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Load (I) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("VBUS or VCONN (V) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("VBUS or VCONN (I) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Power (W) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Result Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Spec Min(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Spec Max(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Meas.Source", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        // When either DMM flag is set, the two DMM columns come directly after the
                        // port A block and before any port B columns.
                        if ((ModuleHelper.IsDmmEnable) || (ModuleHelper.IsDMMManualMeasurement))
                        {
                            objHtmlColumn = new HtmlColumn("DMM VBUS/VCONN", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Diff VBUS/VCONN", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                        }

                        // The >= comparison treats PORT_BOTH and any higher enum value as a
                        // two-port run. The port B block adds nine columns and has no Measure
                        // column.
                        if (ModuleHelper.TbtPortNo >= PDActivePort.PORT_BOTH && ModuleHelper.objportBdatalst != null)   // Port No check, if both the port check
                        {
                            objHtmlColumn = new HtmlColumn("PDO(V) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Load (I) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("VBUS or VCONN (V) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("VBUS or VCONN (I) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Power (W) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Result Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Spec Min(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Spec Max(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Meas.Source", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);
                        }
                        // This condition does not check objportBdatalst, so these two columns
                        // appear whenever DMM is on and both ports are configured, even without
                        // port B data. Example: both ports, DMM on and port B data give 10+2+9+2 =
                        // 23 columns. One port with DMM off gives 10.
                        if ((ModuleHelper.IsDmmEnable || (ModuleHelper.IsDMMManualMeasurement)) && ModuleHelper.TbtPortNo >= PDActivePort.PORT_BOTH)
                        {
                            objHtmlColumn = new HtmlColumn("DMM VBUS/VCONN(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Diff VBUS/VCONN(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                        }

                        // The header row is added before updatedTbtTable fills in data, so it is
                        // the first row of the table.
                        objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                        // Both port lists are passed as they are; the port B list may be null in a
                        // single-port run.
                        updatedTbtTable(objHtmlTable, ref listHtmlColumn, ref objHtmlColumn,
                            ModuleHelper.objportAdatalst, ModuleHelper.objportBdatalst);

                        // The table is handed to the writer only after its rows are complete.
                        objHtmlWriter.AddTable(objHtmlTable);
                    }
                    
                    // The CC-line flip table uses the same layout and column rules as the table
                    // above. Its data comes from the flip lists, and its VBUS/VCONN headers carry
                    // a CC1 label.
                    if (ModuleHelper.objportAdatalst_CClineFlip.Count > 0)
                    {
                        objHtmlTable = new HtmlTable("Thunderbolt Power Capacity Test CCline Flip", 0, 1, 0, (int)HtmlTable.HTML_Border.NoBorder, "");
                        listHtmlColumn = new List<HtmlColumn>();

                        int SpecIndex = 10;
                        if (ModuleHelper.TbtPortNo >= PDActivePort.PORT_BOTH)  // Port No check, if both the port check
                            SpecIndex = 6;

                        objHtmlColumn = new HtmlColumn("Measure", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("PDO(V) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Load (I) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("VBUS or VCONN(CC1) (V) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("VBUS or VCONN(CC1) (I) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Power (W) Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Result Port(A)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Spec Min(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Spec Max(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn("Meas.Source", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        if ((ModuleHelper.IsDmmEnable) || (ModuleHelper.IsDMMManualMeasurement))
                        {
                            objHtmlColumn = new HtmlColumn("DMM VBUS/VCONN", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Diff VBUS/VCONN", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                        }

                        // Unlike the block above, this one tests the flip list for port B, so port
                        // B columns here depend on flip data existing.
                        if (ModuleHelper.TbtPortNo >= PDActivePort.PORT_BOTH && ModuleHelper.objportBdatalst_CClineFlip != null)   // Port No check, if both the port check
                        {
                            objHtmlColumn = new HtmlColumn("PDO(V) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Load (I) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("VBUS or VCONN(CC1) (V) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("VBUS or VCONN(CC1) (I) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Power (W) Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Result Port(B)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Spec Min(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Spec Max(V)", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Meas.Source", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);
                        }

                        // The port B DMM headers in this table lack the "(V)" suffix that the main
                        // table uses.
                        if ((ModuleHelper.IsDmmEnable || (ModuleHelper.IsDMMManualMeasurement)) && ModuleHelper.TbtPortNo >= PDActivePort.PORT_BOTH)
                        {
                            objHtmlColumn = new HtmlColumn("DMM VBUS/VCONN", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlColumn = new HtmlColumn("Diff VBUS/VCONN", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            listHtmlColumn.Add(objHtmlColumn);

                        }

                        objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                        // The flip lists go to the same updatedTbtTable routine as the main table,
                        // so both tables share the row-building logic.
                        updatedTbtTable(objHtmlTable, ref listHtmlColumn, ref objHtmlColumn,
                            ModuleHelper.objportAdatalst_CClineFlip, ModuleHelper.objportBdatalst_CClineFlip);

                        objHtmlWriter.AddTable(objHtmlTable);
                    }
                }
            }
            

           
        }

        

        #region Sign report
        /// <summary>
        /// Signs the report by passing the writer's accumulated HTML to reportSigner as an
        /// HTML-type sign parameter.
        /// </summary>
        private void SignReportHTML(ReportHtml objHtmlWriter)
        {
            // StringWriter.GetStringBuilder returns the live buffer behind the writer, not a copy.
            // Callers therefore invoke this only after the last content has been added.
            var stringBuilder = objHtmlWriter._stringWriter.GetStringBuilder();
            var signParam = new ReportSignParam(stringBuilder, FileType.HTML);
            reportSigner.SignReport(signParam);
        }
        #endregion

        /// <summary>
        /// Only PDO mode gets the extra red InfoDescSpt heading; every other mode adds nothing
        /// here.
        /// </summary>
        private static void UpdateInformationHeaderMOI_HTML(PDAppMode MOI, ReportHtml objHtmlWriter)
        {
            if (MOI == PDAppMode.PDO)
            {
                objHtmlWriter.AddHeading(ModuleHelper.InfoDescSpt, false, Color.Red);


            }
        }

        /// <summary>
        /// Chooses the compliance-style detailed section or the plain header plus tree view, based
        /// on a host property. Errors are logged, not rethrown, so the rest of the report is still
        /// produced.
        /// </summary>
        private void DetailedTestResult(PDAppMode MOI, string fileNameHtml, ReportHtml objHtmlWriter,
          List<TestCaseDetails> ListTestCaseDetails, bool isHyperlink = true, string RelativePath_CurrentFolder = "")
        {
            try
            {
                // The property value is unboxed to bool. A missing or non-bool value throws into
                // the catch below, and then no detailed section is written.
                if ((bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsComplainceTestReport))
                    GetDetailedComplianceTestResult(MOI, ListTestCaseDetails, fileNameHtml, objHtmlWriter, isHyperlink, RelativePath_CurrentFolder);
                else
                {
                    // The header table must be added before the tree view, because
                    // TestResultsTreeView writes straight into the writer's _stringWriter rather
                    // than through AddTable.
                    DetailedTestResultHeader(objHtmlWriter);
                    TestResultsTreeView(ListTestCaseDetails, objHtmlWriter._stringWriter, isHyperlink, RelativePath_CurrentFolder);
                }
            }
            catch (Exception e)
            {
                DebugModeHelper("GenerateHTML_Report_TestCase -->> " + e.ToString());
            }
        }

        /// <summary>
        /// Adds a titled table with a two-cell header row (Test Status, Test Description) ahead of
        /// the detailed results.
        /// </summary>
        private void DetailedTestResultHeader(ReportHtml objHtmlWriter)
        {
            try
            {
                string Title;
                string InfoString;


                // The title is the description of the host's current PD app mode, not of the MOI
                // passed to the caller.
                Title = EnumHelper.GetEnumDescription(FWAppObj.FWHost.AppdModePD);
                HtmlTable Headertable = new HtmlTable(Title + " - Detailed Test Result", 80, 0, 0, (int)HtmlTable.HTML_Border.NoBorder, "");

                // The header id is the title with spaces replaced by underscores, so a title
                // "Power Delivery" gives the id "Power_Delivery".
                Headertable.TableHeader_Id = Title;
                Headertable.TableHeader_Id = Headertable.TableHeader_Id.Replace(' ', '_');

                InfoString = ModuleHelper.InfoString;
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                var objHtmlColumn = new HtmlColumn(InfoString, iTab6Col1, 0, false,
                  HorizontalAlign.Left, Color.Empty, 0);

                List<HtmlColumn> listHtmlColumn2 = new List<HtmlColumn>();
                // The status column is 80 wide and the description column is 800 wide, and these
                // two cells form the only row added here.
                objHtmlColumn = new HtmlColumn("Test Status", 80, 0, false,
                    HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn2.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Test Description", 800, 0, false,
                    HorizontalAlign.Left, Color.Empty, 0);
                listHtmlColumn2.Add(objHtmlColumn);


                Headertable.AddTableRow(listHtmlColumn2, true, -1, "null",
                  -1, "null", -1, false);
                objHtmlWriter.AddTable(Headertable);
            }
            catch (Exception e)
            {
                DebugModeHelper("GenerateHTML_Report_EachNosieGrp -->> " + e.ToString());
            }
        }

        /// <summary>
        /// Splits port A's CC-line message stream into noise groups using NoiseTestGrpMsgIndex,
        /// where Item1 is a group's last message index and Item2 its group label. Each group gets
        /// its own report file.
        /// </summary>
        public void GenerateHTML_Report_EachNosieGrp(string HTMLPath, PDAppMode MOI, TestCaseDetails objTestCaseDetails,
            DataStreamService objStrmServ)
        {
            try
            {

                List<PDMessage> objPdMsgList = new List<PDMessage>();

                int startindex = 0;
                // A null or empty index list produces no group files.
                if (NoiseTestGrpMsgIndex != null)
                {
                    if (NoiseTestGrpMsgIndex.Count > 0)
                    {
                        for (int index = 0; index < NoiseTestGrpMsgIndex.Count; index++)
                        {
                            objPdMsgList = new List<PDMessage>();

                            // The full message list is rebuilt from port A's CC-line streamer on
                            // every iteration.
                            List<PDMessage> TotalPDMessageList = GetMsgListForPDMessage(objStrmServ.ObjCClinestreamer_PortA.TotalmsgList);
                            // A group whose end index lies past the last message is skipped, and
                            // startindex is not advanced for it.
                            if (TotalPDMessageList.Count - 1 < NoiseTestGrpMsgIndex[index].Item1)
                                continue;

                            // The copy is inclusive of both ends. Example: end indices 4 then 9
                            // give messages 0..4 (five) and then 4..9 (six). An end index below
                            // startindex yields an empty group.
                            for (int i = startindex; i <= NoiseTestGrpMsgIndex[index].Item1; i++)
                            {
                                objPdMsgList.Add(TotalPDMessageList[i]);
                            }
                            // Item2 becomes part of the output file name and of the section label
                            // in the group report.
                            GenerateHTML_Report_NoiseGrup(HTMLPath, MOI, objTestCaseDetails, objPdMsgList, NoiseTestGrpMsgIndex[index].Item2);
                            // The next group starts at this group's end index, so a boundary
                            // message appears in both adjacent groups.
                            startindex = NoiseTestGrpMsgIndex[index].Item1;
                        }
                    }
                }


            }
            catch (Exception e)
            {
                DebugModeHelper("GenerateHTML_Report_EachNosieGrp -->> " + e.ToString());
            }
        }

        /// <summary>
        /// Writes one report file for a single test case that holds only the given noise-group
        /// messages, named after the test id and group label.
        /// </summary>
        public void GenerateHTML_Report_NoiseGrup(string HTMLPath, PDAppMode MOI, TestCaseDetails objTestCaseDetails, List<PDMessage> PDMsgLst, string NosieGrupNum)
        {
            try
            {
                // The year_month_day string is passed on to InformationTables.
                var DateFolder = DateTime.Now.ToString("yyyy_MM_dd");

                // A TestId of T1 and a group label of 2 give T1_2.html under HTMLPath.
                var fileNameHtml = HTMLPath + @"\"
                                   + objTestCaseDetails.TestId
                                   + "_" + NosieGrupNum + ".html";

                ReportHtml objHtmlWriter = new ReportHtml(fileNameHtml);
               

                // The dictionary key is the test case name, not the group. Only the first group
                // file of a test is recorded, and later groups of that test take the logging
                // branch.
                if (ModuleHelper.HTML_Location_SelectedTestCases.ContainsKey(objTestCaseDetails.TestCaseEnum.DeclaredName()))
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        "Ciritical Exception -->> Generate_BRIVATRA_Report_Module -->> Duplication in dictionary ");
                else
                    ModuleHelper.HTML_Location_SelectedTestCases.Add(objTestCaseDetails.TestCaseEnum.DeclaredName(), fileNameHtml);

                // Opening with append false creates or truncates the file right away, using the
                // windows-1250 encoding.
                StreamWriter objWriter = new StreamWriter(fileNameHtml, false, Encoding.GetEncoding("windows-1250"));

                objHtmlWriter.AddTitleWithBrivatraLogo(ModuleHelper.GetReportTitle(MOI));

              
                // The noise board warning appears only for PDPR mode when the check returns a
                // non-empty string; the check is called once for the test and once for the text.
                if (ModuleHelper.NoiseBoardRevCheck() != "" && MOI == PDAppMode.PDPR)
                {
                    objHtmlWriter.AddHeading(ModuleHelper.NoiseBoardRevCheck(), false, Color.Red);
                }

                List<TestCaseDetails> ListSelectedCases = new List<TestCaseDetails>();

                // A one-item list limits the results table and the detailed section to this test
                // case.
                ListSelectedCases.Add(objTestCaseDetails);
                HtmlTable TestTable = GetMOITestResults(MOI, ListSelectedCases);
                objHtmlWriter.AddTable(TestTable);

                // Hyperlinks are turned off in the detailed results of group files.
                DetailedTestResult(MOI, fileNameHtml, objHtmlWriter, ListSelectedCases, false);

                

               

                // This adds the group's PD messages under a section labelled "Noise_Grup_"
                // followed by the group label.
                Generate_NoiseGrup_HTML(PDMsgLst, objHtmlWriter, objTestCaseDetails, fileNameHtml, false, "Noise_Grup_" + NosieGrupNum);



                HtmlTable objHtmlTable = new HtmlTable("", 100, 0, 0, (int)HtmlTable.HTML_Border.NoBorder);

                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                var objHtmlColumn = new HtmlColumn("", 100, 0, false,
                    HorizontalAlign.Left, Color.Empty, 0);

                // InformationTables assigns all three out arguments, so the table and column
                // objects created just above are replaced.
                InformationTables(DateFolder, MOI, objHtmlWriter, out objHtmlTable, out listHtmlColumn, out objHtmlColumn,
                    true, true, true, false, false);

                // Signing comes after every section has been added, so the signed buffer holds the
                // whole report body.
                SignReportHTML(objHtmlWriter);
                // The stream handle is closed before CreateHtmlDoc is given the same path.
                objWriter.Close();

                objHtmlWriter.CreateHtmlDoc(fileNameHtml);

            }
            catch (Exception e)
            {
                DebugModeHelper("GenerateHTML_Report_NoiseGrup -->> " + e.ToString());
            }
        }

        /// <summary>
        /// Writes the summary report for one MOI, named after the MOI, with overall totals, that
        /// MOI's selected tests, and linked detailed results.
        /// </summary>
        public void GenerateHTML_File_MOI_TestSummary(string HTMLPath, PDAppMode MOI)
        {
            try
            {
                var DateFolder = DateTime.Now.ToString("yyyy_MM_dd");

                // The file name depends only on the MOI, so a later run for the same MOI into the
                // same folder overwrites it.
                var fileNameHtml = HTMLPath + @"\" + MOI.DeclaredName()  + ".html";

                ReportHtml objHtmlWriter = new ReportHtml(fileNameHtml);
                StreamWriter objWriter = new StreamWriter(fileNameHtml, false, Encoding.GetEncoding("windows-1250"));


                objHtmlWriter.AddTitleWithBrivatraLogo(ModuleHelper.GetReportTitle(MOI));         
           
                
                

                if (ModuleHelper.NoiseBoardRevCheck() != "" && MOI == PDAppMode.PDPR)
                {
                    objHtmlWriter.AddHeading(ModuleHelper.NoiseBoardRevCheck(), false, Color.Red);
                }

                // Adds the PDO-only heading after the optional noise board warning and before the
                // test tables.
                UpdateInformationHeaderMOI_HTML(MOI, objHtmlWriter);
                List<TestCaseDetails> MOI_TestList = new List<TestCaseDetails>();
                // If the MOI has no entry, the out list becomes null. The Count access below then
                // throws into the catch, and the report is left unfinished.
                ModuleHelper.AllMoiTestList.TryGetValue(MOI, out MOI_TestList);

                List<TestCaseDetails> ListSelectedCases = new List<TestCaseDetails>();

                // Only cases marked IsSelected in this MOI's own list go into the results and
                // detailed sections.
                for (int TestCase = 0; TestCase < MOI_TestList.Count; TestCase++)
                {
                    if (MOI_TestList[TestCase].IsSelected)
                    {
                        ListSelectedCases.Add(MOI_TestList[TestCase]);
                    }
                }

                TestRunCompletedInfo TotalTestsInfo = new TestRunCompletedInfo();
                // Totals are gathered across all MOIs and added as the overall summary before the
                // MOI-specific results table.
                Getsummary_Details_for_all_MOI(TotalTestsInfo);
                AddOverAllTestSummary(objHtmlWriter, TotalTestsInfo, true);

                HtmlTable TestTable = GetMOITestResults(MOI, ListSelectedCases);
                objHtmlWriter.AddTable(TestTable);

                // Hyperlinks are turned on here, unlike in the noise-group files.
                DetailedTestResult(MOI, fileNameHtml, objHtmlWriter, ListSelectedCases, true);



                HtmlTable objHtmlTable = new HtmlTable("", 100, 0, 0, (int)HtmlTable.HTML_Border.NoBorder);

                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                var objHtmlColumn = new HtmlColumn("", 100, 0, false,
                    HorizontalAlign.Left, Color.Empty, 0);

                // As in the group report, the out arguments replace the placeholder objects
                // created just above.
                InformationTables(DateFolder, MOI, objHtmlWriter, out objHtmlTable, out listHtmlColumn, out objHtmlColumn,
                    true, true, true, false, false);

                // Signing, closing and CreateHtmlDoc run in the same order as in the noise-group
                // report.
                SignReportHTML(objHtmlWriter);
                objWriter.Close();

                objHtmlWriter.CreateHtmlDoc(fileNameHtml);
            }
            catch (Exception e)
            {
                DebugModeHelper("GenerateHTML_Report_TestCase -->> " + e.ToString());
            }
        }
    }
}
