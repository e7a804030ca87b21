/*
 * Builds the run's HTML report from the results held in ModuleHelper and the app host, saves it,
 * and copies it into the current report folder. GenerateHTML_Summary_Selected_TestCases runs the
 * whole path. A ReportHtml writer collects, in order: the title and header, an overall summary row
 * from AddOverAllTestSummary, one summary row per MOI, and detailed tables for groups with
 * selected cases. After those come optional eye-diagram images, PDO transitions, and the DUT,
 * test, controller, capability and max-power tables from InformationTables. Content is appended in
 * call order, so moving a call moves its section in the page. Exceptions in the main method and in
 * InformationTables are logged and swallowed, which can leave a partial report or none.
 */
#region STANDARD NAMESPACES

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Xml.Serialization;
using System.Windows.Forms.VisualStyles;

#endregion //STANDARD NAMESPACES ENDS

#region PROJECT SPECIFIC NAMESPACES

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.Rendering;
using AppFrameWork;
using TestCaseHelper;
using PelvoTec;
using Wpf = System.Windows;


using System.Management;
using Microsoft.AspNetCore.Http.Features;
using DPAuxDecoder;
using System.Drawing.Imaging;
using Newtonsoft.Json;

#endregion //PROJECT SPECIFIC NAMESPACES ENDS

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Writes the whole HTML report for the current run into HTMLPath. Only test cases flagged
        /// IsSelected reach the detailed sections, while the summary tables use the counts from
        /// Getsummary_Details_for_all_MOI. Nothing is returned; the resulting path is left in
        /// ModuleHelper.CurrentReportFilePath.
        /// </summary>
        public void GenerateHTML_Summary_Selected_TestCases(string HTMLPath)

        {
            // Holds only the date, in yyyy_MM_dd form. It goes into the file name, so a run with
            // RunCount 3 produces a name ending in _Run_3_yyyy_MM_dd.html, and two runs with the
            // same count on the same day share a name. The same string is later passed to
            // InformationTables as its timeStamp.
            var ReportTime = DateTime.Now.ToString("yyyy_MM_dd");
            try
            {
                //this part for HTML report

                string reportfilepath = HTMLPath + "\\Contoso_USB_PD_Report_Run_" + ModuleHelper.RunCount.ToString() + "_" + ReportTime + ".html";

                ReportHtml objHtmlWriter = new ReportHtml(reportfilepath);

                // Stored in shared state before any content is built. The copy step at the end
                // reads the report path back from here.
                ModuleHelper.CurrentReportFilePath = reportfilepath;

                // Opening with append set to false truncates any earlier report with the same
                // name. This writer holds the file open until it is closed just before
                // CreateHtmlDoc writes to the same path.
                StreamWriter objFile = new StreamWriter(reportfilepath, false, Encoding.GetEncoding("windows-1250"));

                objHtmlWriter.AddTitleWithBrivatraLogo(GetRunReportTitle());

                TestRunCompletedInfo objOverallSummary = new TestRunCompletedInfo();
                // Fills objOverallSummary.MOIs, which the overall summary, the per-MOI rows and
                // the eye-diagram loop all read.
                Getsummary_Details_for_all_MOI(objOverallSummary);
                PDAppMode appmode = FWAppObj.FWHost.AppdModePD;

                bool Noiseboardrev = ModuleHelper.NoiseBoardRevCheckReport();
                // When the noise board revision check reports a problem, its message is placed as
                // a red heading above the information header.
                if (Noiseboardrev) objHtmlWriter.AddHeading(ModuleHelper.NoiseBoardRevCheck(), false, Color.Red);

                UpdateInformationHeaderMOI_HTML(appmode, objHtmlWriter);
                AddOverAllTestSummary(objHtmlWriter, objOverallSummary);

                List<HtmlColumn> TableRawsColumnsTestSummary = new List<HtmlColumn>();

                HtmlColumn objHtmlColumn = null;
                HtmlTable objHtmlTableTestSummary;
                // Produces the per-MOI summary table together with its column list and column
                // object. The loop below adds its rows to this table.
                TestSummary_HTML_Table(out TableRawsColumnsTestSummary, out objHtmlColumn, out objHtmlTableTestSummary);

                //loop for all the MOIs executed 
                for (int i = 0; i < objOverallSummary.MOIs.Count; i++)
                {
                    // Each MOI gets a new list, so the cells of one row do not carry over into the
                    // next.
                    TableRawsColumnsTestSummary = new List<HtmlColumn>();

                    // The MOI's enum description becomes both the visible link text and the anchor
                    // name built below.
                    string MOIName = EnumHelper.GetEnumDescription(objOverallSummary.MOIs[i].Moi);

                    //added href link 
                    string final_MOIName = "<a style=\"text-decoration: none; color:inherit; \" href= #" + MOIName.Replace(" ", "_") + " >" + MOIName + " </a>";
                    // The rate stays 0 unless PassCount is positive. When pass and fail are both
                    // zero, the division in Calculate_PassRate would otherwise give NaN.
                    Int32 Passrate = 0;
                    if (objOverallSummary.MOIs[i].PassCount > 0)
                    {
                        Passrate = Calculate_PassRate(objOverallSummary.MOIs[i].PassCount, objOverallSummary.MOIs[i].FailCount);
                    }

                    // Eleven cells are added in a fixed order: name, TotalTestCaseCount,
                    // PassCount, FailCount, pass rate, IncCount, NACount, WarningCount, NSCount,
                    // AbortedCount, NotExecutedCount. The order must line up with the columns of
                    // the table built by TestSummary_HTML_Table.
                    objHtmlColumn = new HtmlColumn(final_MOIName, iTab45Col2, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].TotalTestCaseCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].PassCount.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].FailCount.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(Passrate.ToString() + "%", iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].IncCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].NACount.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].WarningCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].NSCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].AbortedCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(objOverallSummary.MOIs[i].NotExecutedCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
                    TableRawsColumnsTestSummary.Add(objHtmlColumn);

                    // The false flag adds a data row; the PDO table further down passes true for
                    // its label row.
                    objHtmlTableTestSummary.AddTableRow(TableRawsColumnsTestSummary, false);
                }

                // The table is added to the writer only after every MOI row exists, so it appears
                // as one block after the overall summary.
                objHtmlWriter.AddTable(objHtmlTableTestSummary);

                //Adding detailed test results
                foreach (KeyValuePair<PDAppMode, List<TestCaseDetails>> mydict in ModuleHelper.AllMoiTestList)
                {
                    List<TestCaseDetails> OrgList = new List<TestCaseDetails>();

                    // Looking up the key currently being iterated returns the same list as
                    // mydict.Value.
                    ModuleHelper.AllMoiTestList.TryGetValue(mydict.Key, out OrgList);

                    // Groups rejected by IsMOI_Selected get no results table and no detailed
                    // section.
                    if (IsMOI_Selected(OrgList))
                    {
                        #region Create Selcted Test Case List
                        List<TestCaseDetails> Selectedlist_TestCase = new List<TestCaseDetails>();
                        // Keeps only the cases flagged IsSelected, in their original order. Both
                        // the results table and the detailed section use this filtered list.
                        for (int i = 0; i < OrgList.Count; i++)
                        {
                            if (OrgList[i].IsSelected)
                                Selectedlist_TestCase.Add(OrgList[i]);
                        }
                        #endregion // End of Create Selcted Test Case List

                        // The group's results table is added first, and its detailed section
                        // follows it.
                        HtmlTable objHtmlTableTestMoiResult = GetMOITestResults(mydict.Key, Selectedlist_TestCase);

                        objHtmlWriter.AddTable(objHtmlTableTestMoiResult);

                        // The trace links of each group point into that group's own folder,
                        // named from mydict.Key, as the run writes it.
                        string ResultsSectionHeading = ModuleHelper.MOI_SubString(mydict.Key);

                        DetailedTestResult(mydict.Key, reportfilepath, objHtmlWriter, Selectedlist_TestCase, true, ResultsSectionHeading);
                    }
                }

                //For All Controllers ED
                if (m_SelectEyeDiagram)
                {
                    // The heading starts with this text and is changed to the BMC title when a
                    // PDMode_Suspend entry is reached.
                    string EDHeading = "TEST.PD.PHY.ALL.2 - Eye diagram";
                    foreach (var item in objOverallSummary.MOIs)
                    {
                        // Only PDMode_Suspend and USBPDMode_DR entries can produce an eye-diagram
                        // image; every other mode is skipped.
                        if (item.Moi == PDAppMode.PDMode_Suspend || item.Moi == PDAppMode.USBPDMode_DR)
                        {
                            if (item.Moi == PDAppMode.PDMode_Suspend)
                            {
                                EDHeading = "BMC Eye Diagram";
                            }
                            string SnapPath = ModuleHelper.ED_SelPkt_Filename_FULL_PDM;
                            // USBPDMode_DR uses the PDM snapshot file, and PDMode_Suspend switches
                            // to the other snapshot file.
                            if (item.Moi == PDAppMode.PDMode_Suspend) SnapPath = ModuleHelper.ED_SelPkt_Filename_FULL;

                            // A missing snapshot file is skipped without any message.
                            if (File.Exists(SnapPath))
                            {
                                // The image is converted into a Base64 string held in the shared
                                // _base64String field, and AddImage receives that string rather
                                // than a file path.
                                _base64String = ImageToBase64(SnapPath); //Added to get Base64string Image
                                objHtmlWriter.AddImage(EDHeading, _base64String); //modified base64string Image
                            }
                        }
                    }
                }

                // Placeholder objects; the PDO section and InformationTables both overwrite them.
                HtmlTable objHtmlTableCapErrors = new HtmlTable("", 100, 0, 0, 2, "");
                List<HtmlColumn> TableRawsColumnsCapErrors = new List<HtmlColumn>();
                HtmlColumn objHtmlColumn_Capserrors = new HtmlColumn("", 100, 0, false, HorizontalAlign.Left, new Color(), 0);


                #region Add to PDO Transition HTML Results

                // A null collection and an empty collection both leave out the PDO Transitions
                // table.
                if (ModuleHelper.PDOTransCollec != null)
                {
                    if (ModuleHelper.PDOTransCollec.Count > 0)
                    {
                        objHtmlTableCapErrors = new HtmlTable("PDO Transitions", 0, 1, 0, 2, "");
                        TableRawsColumnsCapErrors = new List<HtmlColumn>();
                        objHtmlColumn_Capserrors = new HtmlColumn("PDO Transitions", 100, 0, false, HorizontalAlign.Left, new Color(), 0);
                        TableRawsColumnsCapErrors.Add(objHtmlColumn_Capserrors);

                        objHtmlColumn_Capserrors = new HtmlColumn("Voltage Info", 100, 0, false, HorizontalAlign.Left, new Color(), 0);
                        TableRawsColumnsCapErrors.Add(objHtmlColumn_Capserrors);

                        objHtmlColumn_Capserrors = new HtmlColumn("Status", 100, 0, false, HorizontalAlign.Left, new Color(), 0);
                        TableRawsColumnsCapErrors.Add(objHtmlColumn_Capserrors);

                        // The label row is passed with true, which sets it apart from the data
                        // rows added below with false.
                        objHtmlTableCapErrors.AddTableRow(TableRawsColumnsCapErrors, true);

                        // Each transition becomes one row of three cells: PDOInfo, VoltageInfo and
                        // the status name.
                        for (int i = 0; i < ModuleHelper.PDOTransCollec.Count; i++)
                        {
                            TableRawsColumnsCapErrors = new List<HtmlColumn>();
                            objHtmlColumn_Capserrors = new HtmlColumn(ModuleHelper.PDOTransCollec[i].PDOInfo, 100, 0, false, HorizontalAlign.Left, new Color(), 0);
                            TableRawsColumnsCapErrors.Add(objHtmlColumn_Capserrors);

                            objHtmlColumn_Capserrors = new HtmlColumn(ModuleHelper.PDOTransCollec[i].VoltageInfo, 100, 0, false, HorizontalAlign.Left, new Color(), 0);
                            TableRawsColumnsCapErrors.Add(objHtmlColumn_Capserrors);

                            objHtmlColumn_Capserrors = new HtmlColumn(Convert.ToString(ModuleHelper.PDOTransCollec[i].Status.DeclaredName()), 100, 0, false, HorizontalAlign.Left, new Color(), 0);
                            TableRawsColumnsCapErrors.Add(objHtmlColumn_Capserrors);

                            objHtmlTableCapErrors.AddTableRow(TableRawsColumnsCapErrors, false);
                        }
                        objHtmlWriter.AddTable(objHtmlTableCapErrors);
                    }
                }


                #endregion //PDO Transition HTML Results




                // Passes PDAppMode.ShowAllControls rather than the host's app mode. All five flags
                // are set to true, so this is one of the calls that asks for the DUT Max Power
                // table, whose flag defaults to false.
                InformationTables(ReportTime, PDAppMode.ShowAllControls, objHtmlWriter, out objHtmlTableCapErrors, out TableRawsColumnsCapErrors, out objHtmlColumn_Capserrors
                    , true, true, true, true, true);

                // The signature is added after every table, so it ends the page.
                SignReportHTML(objHtmlWriter);

                // Closing releases the file handle that was opened at the start, before
                // CreateHtmlDoc writes the collected content to the same path.
                objFile.Close();

                // The report file is only written here; everything earlier was collected in
                // objHtmlWriter.
                objHtmlWriter.CreateHtmlDoc(reportfilepath);

                // The folder clear runs just before the copy. File.Copy without an overwrite
                // argument throws if a file with that name already exists in the destination.
                ModuleHelper.HTMLReportClear_CurrentReportFolder();

                // Copies the finished report into CurrentReportFolder under the same file name.
                File.Copy(ModuleHelper.CurrentReportFilePath, Path.Combine(ModuleHelper.CurrentReportFolder, Path.GetFileName(reportfilepath)));
            }
            catch (Exception err)
            {
                // Any failure above is logged through DebugModeHelper and swallowed, so a run can
                // end with a partial report or no copy at all.
                DebugModeHelper("GenerateHTML_Report_TestCase -->> " + err.ToString());
            }
        }

        /// <summary>
        /// Adds a one-row table of totals. With bIsMOISpecfic false, the counts are summed across
        /// every MOI; with it true, they are taken from the entry whose Moi equals the host's
        /// current app mode.
        /// </summary>
        private static void AddOverAllTestSummary(ReportHtml objHtmlWriter, TestRunCompletedInfo objOverallSummary, bool bIsMOISpecfic = false)
        {
            List<HtmlColumn> TableColumnsTestSummary = new List<HtmlColumn>();
            HtmlColumn objHtmlColumn = null;
            // Read every time, but used only in the MOI-specific branch.
            PDAppMode MOI = FWAppObj.FWHost.AppdModePD;

            HtmlTable objHtmlTableOverallTestSummary;

            int TotalTestCaseCount = 0; int PassCount = 0; int Passrate = 0; int FailCount = 0; int IncCount = 0; int NACount = 0;
            int WarningCount = 0; int NSCount = 0; int AbortedCount = 0; int NotExecCount = 0;
            int SelectedCount = 0;

            TestSummary_Overall_HTML_Table(out TableColumnsTestSummary, out objHtmlColumn, out objHtmlTableOverallTestSummary);

            if (bIsMOISpecfic)
            {
                // Find returns the first entry matching the current mode. The assignments that
                // follow read that entry's counts directly.
                var MOIDisplay = objOverallSummary.MOIs.Find(x => x.Moi == MOI);
                SelectedCount = MOIDisplay.SelectedCount;
                TotalTestCaseCount = MOIDisplay.TotalTestCaseCount;
                PassCount = MOIDisplay.PassCount;
                FailCount = MOIDisplay.FailCount;
                IncCount = MOIDisplay.IncCount;
                NACount = MOIDisplay.NACount;
                WarningCount = MOIDisplay.WarningCount;
                NSCount = MOIDisplay.NSCount;
                AbortedCount = MOIDisplay.AbortedCount;
                NotExecCount = MOIDisplay.NotExecutedCount;
            }
            else
            {
                // Sums every count across the MOIs. For example, two MOIs with PassCount 4 and 6
                // and FailCount 1 and 3 give PassCount 10 and FailCount 4.
                for (int i = 0; i < objOverallSummary.MOIs.Count; i++)
                {
                    TotalTestCaseCount = TotalTestCaseCount + objOverallSummary.MOIs[i].TotalTestCaseCount;
                    SelectedCount = SelectedCount + objOverallSummary.MOIs[i].SelectedCount;
                    PassCount = PassCount + objOverallSummary.MOIs[i].PassCount;
                    FailCount = FailCount + objOverallSummary.MOIs[i].FailCount;
                    IncCount = IncCount + objOverallSummary.MOIs[i].IncCount;
                    NACount = NACount + objOverallSummary.MOIs[i].NACount;
                    WarningCount = WarningCount + objOverallSummary.MOIs[i].WarningCount;
                    NSCount = NSCount + objOverallSummary.MOIs[i].NSCount;
                    AbortedCount = AbortedCount + objOverallSummary.MOIs[i].AbortedCount;
                    NotExecCount = NotExecCount + objOverallSummary.MOIs[i].NotExecutedCount;
                }
            }

            Passrate = 0;

            // As in the per-MOI rows, a PassCount of zero leaves the rate at 0 and skips the
            // division.
            if (PassCount > 0)
            {
                Passrate = Calculate_PassRate(PassCount, FailCount);
            }

            // Eleven cells as well, but SelectedCount sits in the second place, and there is no
            // name cell.
            TableColumnsTestSummary = new List<HtmlColumn>();
            objHtmlColumn = new HtmlColumn(TotalTestCaseCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(SelectedCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(PassCount.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(FailCount.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(Passrate.ToString() + "%", iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(IncCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(NACount.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(WarningCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(NSCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(AbortedCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlColumn = new HtmlColumn(NotExecCount.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, new Color(), 0);
            TableColumnsTestSummary.Add(objHtmlColumn);

            objHtmlTableOverallTestSummary.AddTableRow(TableColumnsTestSummary, false);

            objHtmlWriter.AddTable(objHtmlTableOverallTestSummary);
        }

        /// <summary>
        /// Returns passes as a whole percent of passes plus fails; the other outcome counts are not
        /// part of the total. The work is done in double so integer division does not produce 0.
        /// For example, 7 passes and 3 fails give 0.7 and a result of 70.
        /// </summary>
        private static Int32 Calculate_PassRate(int passCount, int failcount)
        {
            Int32 Passrate;

            double passes = passCount;
            double fails = failcount;
            double total = passes + fails;
            var calc = passes / total;
            // The cast truncates rather than rounds, so 2 passes and 1 fail give 66.67, returned
            // as 66.
            Passrate = (int)(100 * calc);

            return Passrate;
        }

        /// <summary>
        /// Appends the information tables selected by the flags to objHtmlWriter, in the order DUT
        /// info, test info, controller and instrument info, capability tables, and max power. The
        /// out parameters return the last table objects that were built.
        /// </summary>
        private void InformationTables(string timeStamp, PDAppMode appmode, ReportHtml objHtmlWriter
            , out HtmlTable objHtmlTable, out List<HtmlColumn> listHtmlColumn, out HtmlColumn objHtmlColumn,
            bool Update_DUTInfoTabel = true, bool Update_TestInfoTabel = true, bool Update_ControlInfoTabel = true, bool Update_DUTCapInfoTabel = true, bool DUTMaxPowerUpdate = false)
        {
            #region //store property declarations

            // The host's property bag is the data source handed to each table helper.
            PropertyBag objPropertyBag = FWAppObj.FWHost.PropertyBag;

            #endregion  //store property declarations

            //Update Information table at the end of Executed testcase
            objHtmlTable = new HtmlTable("", 100, 0, 0, 2, ""); ;
            // The out parameters get placeholder values before the try block. The compiler
            // requires them to be assigned on every path, including the one where an exception is
            // caught.
            objHtmlColumn = new HtmlColumn("", 100, 0, false, HorizontalAlign.Left, new Color(), 0);
            listHtmlColumn = new List<HtmlColumn>();

            try
            {
                if (Update_DUTInfoTabel)
                {
                    // When the DUT table is requested, these objects are created here and reused
                    // by every helper call below. When it is not requested, the helpers receive
                    // the placeholders instead.
                    objHtmlTable = new HtmlTable("DUT Information", 0, 1, 0, 2, "");
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn("Manufacturer", 300, 0, false, HorizontalAlign.Left, new Color(), 0);

                    // The table, list and column are passed by value, so the helpers cannot change
                    // which objects the caller's out variables refer to; only DUTMaxPower takes
                    // them by ref.
                    HTMLFile_DUTInfo_Table(objPropertyBag, objHtmlWriter, objHtmlTable, listHtmlColumn, objHtmlColumn);
                }

                if (Update_TestInfoTabel)
                {
                    HTMLFile_TestInfo_Table(objPropertyBag, objHtmlWriter, objHtmlTable, listHtmlColumn, objHtmlColumn, timeStamp);
                }

                if (Update_ControlInfoTabel)
                {
                    // This helper also receives appmode, which the main report sets to
                    // ShowAllControls.
                    HTMLFile_Controller_Instrument_Table(objPropertyBag, appmode, objHtmlWriter, objHtmlTable,
                        listHtmlColumn, objHtmlColumn, timeStamp);
                }

                if (Update_DUTCapInfoTabel)
                {
                    // The capability tables are added only after a VIF has been loaded or the
                    // capabilities have been read. Otherwise this section adds nothing, even when
                    // its flag is set.
                    if (ModuleHelper.IsVIFLoaded || ModuleHelper.IsGetCapsDone)
                    {
                        List<PD_ReportDataRowInfo> DeviceInfo = UpdateDeviceinfo_NewFromList();
                        HTMLFile_ProductCaps_Table_FromList(objPropertyBag, objHtmlWriter, objHtmlTable, listHtmlColumn, objHtmlColumn, DeviceInfo);

                        // Source, sink and SIVD rows are built as separate lists and rendered
                        // together by one helper.
                        List<PD_ReportDataRowInfo> RDO_PDO_SourceDevInfo = SourcePDO_UpdateDeviceinfo_NewFromList();
                        List<PD_ReportDataRowInfo> RDO_PDO_SinkDevInfo = SinkPDO_UpdateDeviceinfo_NewFromList();
                        List<PD_ReportDataRowInfo> RDO_PDO_SIVDInfo = SIVD_PDO_UpdateDeviceinfo_NewFromList();
                        HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps(objPropertyBag,
                            objHtmlWriter, objHtmlTable, listHtmlColumn, objHtmlColumn, RDO_PDO_SourceDevInfo
                            , RDO_PDO_SinkDevInfo, RDO_PDO_SIVDInfo);
                    }
                }

                // When hardware reading is disabled, the max-power table is left out regardless of
                // DUTMaxPowerUpdate.
                if (FWAppObj.FWHost.AppReadmode != AppRegReadMode.HARDWARE_DISABLE)
                {
                    if (DUTMaxPowerUpdate)
                        DUTMaxPower(objHtmlWriter, ref objHtmlTable, ref listHtmlColumn, ref objHtmlColumn);
                }
            }
            catch (Exception err)
            {
                // The exception is logged and swallowed; any tables already added to the writer
                // stay in the report.
                DebugModeHelper("GenerateHTML_Report_TestCase -->> " + err.ToString());
            }
        }

        //added for DUT Max Power
        private static void DUTMaxPower(ReportHtml objHtmlWriter, ref HtmlTable objHtmlTable, ref List<HtmlColumn> listHtmlColumn, ref HtmlColumn objHtmlColumn)
        {
            // Adds a single-row table holding the maximum power the DUT offered. The parameters
            // are ref, so after the call the caller's variables refer to this new table, list and
            // column.
            try
            {
                objHtmlTable = new HtmlTable("DUT Max Power", 0, 1, 0, 2, "");
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Power", 300, 0, false, HorizontalAlign.Left, new Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);

                string DUTMaxPower = "";
                // A value of zero is shown as NA rather than 0.
                if (ModuleHelper.DUTMAxPowerOffered != 0)
                    DUTMaxPower = ModuleHelper.DUTMAxPowerOffered.ToString();
                else
                    DUTMaxPower = "NA";

                objHtmlColumn = new HtmlColumn(DUTMaxPower, 300, 0, false, HorizontalAlign.Left, new Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The Power label and its value go into the same row, so the table has one data
                // row with two cells and no separate label row.
                objHtmlTable.AddTableRow(listHtmlColumn, false);

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception error)
            {
                // Failures here go to the host's debug logger at Error level and are swallowed, so
                // the rest of the report still gets generated.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DUTMaxPower ==>> " + error.ToString());
            }
        }

    }
}
