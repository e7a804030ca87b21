/*
 * Builds HTML test reports, either by turning port measurement lists into table rows or by writing
 * whole report files for the controller self-test and offline-capture summary modes.
 * updatedTbtTable adds two rows for each port A entry: a Vbus row and then a Vconn row. Each row
 * holds port A cells, optional DMM cells, and port B cells when a second port is configured. Both
 * report generators follow one order: open the file path, add the title, add the results table and
 * detailed results, call SignReportHTML, close the writer, then call CreateHtmlDoc. Both store the
 * chosen path in ModuleHelper.CurrentReportFilePath, and ModuleHelper flags decide which extra
 * columns or headings appear.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.IO;
using Brivatra.Core.FilesManager;
using AppFrameWork;

using Brivatra.Report.SignLib;
using Microsoft.AspNetCore.Http.Features;
using System.Net.NetworkInformation;
using use = AppFrameWork.Extension;



namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Each index i of portAudpate yields a Vbus row and then a Vconn row, so 3 entries produce
        /// 6 rows. Port B entries past portAudpate.Count are ignored. If portAudpate is empty, no
        /// rows are added and the ref arguments stay as the caller passed them. Otherwise they end
        /// up referring to the last Vconn row's list and last cell. Cell order within a row is:
        /// port A values, port A DMM, port B values, port B DMM.
        /// </summary>
        private void updatedTbtTable(HtmlTable objHtmlTable, ref List<HtmlColumn> listHtmlColumn, ref HtmlColumn objHtmlColumn, List<TBT.TbtMeasurementsUpdate> portAudpate, List<TBT.TbtMeasurementsUpdate> portBUpdate)
        {
            // Digit count passed to GetDecimalWithoutRounding for every numeric cell in both rows,
            // so changing it here changes the whole table at once.
            int iRoundedDecimal = 6;
            for (int i = 0; i < portAudpate.Count; i++)
            {
                // A fresh list per row keeps each row's cells apart from the list already handed
                // to AddTableRow for the previous row.
                listHtmlColumn = new List<HtmlColumn>();
                // Literal label cell that marks the VBUS row of the pair. The Vconn row repeats
                // this layout with its own label, so both rows keep the same cell positions.
                objHtmlColumn = new HtmlColumn("Vbus", 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dVBUS_volt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dLoad.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].VBus_PowerCalulation.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The result field is shown through DeclaredName rather than as a formatted
                // number.
                objHtmlColumn = new HtmlColumn(portAudpate[i].resultVBUSvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                // MeasuredSource is placed in the cell as it stands, with no formatting.
                objHtmlColumn = new HtmlColumn(portAudpate[i].MeasuredSource, 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);

                // Port A DMM cells appear when either DMM flag is set. The Vconn row uses the same
                // test, so both rows of a pair gain or lose these two cells together.
                if(ModuleHelper.IsDmmEnable || ModuleHelper.IsDMMManualMeasurement)
                {
                    objHtmlColumn = new HtmlColumn(portAudpate[i].DMM_VBUS_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(portAudpate[i].Diff_VBUS_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }

                // Port B cells need both a port setting of TwoPort or higher and a non-null list.
                // The inner count check then keeps index i in range. If port A has 3 entries and
                // port B has 2, the third pair of rows carries only port A cells and is shorter
                // than the others.
                if (ModuleHelper.TbtPortNo >= TBT.TbtPortNum.TwoPort && null != portBUpdate )
                {
                    
                    // Count - 1 >= i is the same as i < Count, so port B is read only where it has
                    // an entry at i.
                    if (portBUpdate.Count - 1 >= i)
                    {
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dVBUS_volt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dLoad.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].VBus_PowerCalulation.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn(portBUpdate[i].resultVBUSvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].MeasuredSource, 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                }
                
                // Port B DMM cells come after all port B base cells. This block repeats every
                // guard from the port B block because it stands apart from that block and still
                // indexes portBUpdate[i].
                if((ModuleHelper.IsDmmEnable || ModuleHelper.IsDMMManualMeasurement) && (ModuleHelper.TbtPortNo >= TBT.TbtPortNum.TwoPort ) && null != portBUpdate && portBUpdate.Count - 1 >= i)
                {
                    objHtmlColumn = new HtmlColumn(portBUpdate[i].DMM_VBUS_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(portBUpdate[i].Diff_VBUS_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }

                /******************* Vbus Portion Table ******************/

                objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null",-1);
                // The Vbus row is committed above. A new list is needed so that the Vconn row for
                // the same index does not add to it.
                listHtmlColumn = new List<HtmlColumn>();
                /******************* VConn portion Table *****************/

                objHtmlColumn = new HtmlColumn("Vconn", 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The Vconn row mirrors the Vbus layout cell for cell, using the VCONN voltage,
                // current, measured values, power, result and spec limits.
                objHtmlColumn = new HtmlColumn(portAudpate[i].dVVCONN_volt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dVConn_Crnt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].VCONN_PowerCalulation.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = new HtmlColumn(portAudpate[i].resultVCONNvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(portAudpate[i].MeasuredSource, 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                listHtmlColumn.Add(objHtmlColumn);

                // Same DMM test as in the Vbus row, so port A DMM cells are present in both rows
                // or in neither.
                if (ModuleHelper.IsDmmEnable || ModuleHelper.IsDMMManualMeasurement)
                {
                    objHtmlColumn = new HtmlColumn(portAudpate[i].DMM_VCONN_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(portAudpate[i].Diff_VCONN_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }

                // Same port B guard as in the Vbus row. A short port B list again leaves this row
                // without port B cells at index i.
                if (ModuleHelper.TbtPortNo >= TBT.TbtPortNum.TwoPort && null != portBUpdate )
                {
                    if (portBUpdate.Count - 1 >= i)
                    {

                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dVVCONN_volt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dVConn_Crnt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].VCONN_PowerCalulation.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);

                        objHtmlColumn = new HtmlColumn(portBUpdate[i].resultVCONNvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(portBUpdate[i].MeasuredSource, 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                }

                // Port B VCONN DMM cells need all four conditions: a DMM flag, a port setting of
                // two or more, a non-null list and an entry at i.
                if((ModuleHelper.IsDmmEnable || ModuleHelper.IsDMMManualMeasurement) && (ModuleHelper.TbtPortNo >= TBT.TbtPortNum.TwoPort) && null != portBUpdate && portBUpdate.Count - 1 >= i)
                {
                    objHtmlColumn = new HtmlColumn(portBUpdate[i].DMM_VCONN_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(portBUpdate[i].Diff_VCONN_Voltage.GetDecimalWithoutRounding(iRoundedDecimal), 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }

                // Commits the Vconn row, which closes the pair for index i.
                objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1);
                /******************* VConn portion Table *****************/
            }
        }

        /// <summary>
        /// Generates the HTML_ IEC_ Controller self test.
        /// </summary>
        /// <param name="HTMLPath">The HTML path.</param>
        /// <param name="lsTestCases">The ls test cases.</param>
        public void GenerateHTML_IEC_ControllerSelfTest(string HTMLPath, List<TestCaseHelper.TestCaseDetails> lsTestCases)
        {
            // Any exception inside is logged at _0Info level and then swallowed. The caller gets
            // no exception and no return value that reports failure.
            try
            {
                // One fixed mode is used for the summary table, the detailed results and the
                // information table.
                PDAppMode MOIName = PDAppMode.IEC_Controller_SelfTest;
                string SavFilePath;
                // The local variable named DateTime hides the System.DateTime type, which is why
                // the type is written out in full on this line. The format yyyy_MM_dd gives
                // day-level precision.
                string DateTime = System.DateTime.Now.ToString("yyyy_MM_dd");
                // The file name carries only the date, with no run count. Two self-test runs on
                // the same day therefore target the same path, and the StreamWriter opened below
                // with append set to false truncates the earlier file.
                SavFilePath = HTMLPath + @"\BRIVATRA_USB_PD_Report_Run_" + DateTime + ".html";
                ReportHtml ReportFile = new ReportHtml(SavFilePath);
                // The path is stored on ModuleHelper so that other code can find the report that
                // was written most recently.
                ModuleHelper.CurrentReportFilePath = SavFilePath;
                // Opens the file with the windows-1250 code page and truncates any existing
                // content. The handle stays open until the Close call below.
                StreamWriter sw = new StreamWriter(SavFilePath, false, Encoding.GetEncoding("windows-1250"));
                // A null header name falls back to an empty string, so the title call always
                // receives a string.
                ReportFile.AddTitleWithBrivatraLogo(FWAppObj.FWHost.TestReportHeaderName ?? string.Empty);
                // The summary table is added before DetailedTestResult so that it appears above
                // the per-test details in the report.
                HtmlTable objHtmlTable = GetMOITestResults(MOIName, lsTestCases);
                ReportFile.AddTable(objHtmlTable);
                DetailedTestResult(MOIName, SavFilePath, ReportFile, lsTestCases, true);

                // These three values exist only to fill the out parameters. InformationTables must
                // assign all three, so the initial values are replaced.
                HtmlTable InfoTable = new HtmlTable(string.Empty, 100, 0, 0, 2);
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                HtmlColumn objHtmlColumn = new HtmlColumn(string.Empty, 100, 0, false, HorizontalAlign.Left, default(Color), 0);
                // Adds the information section after the detailed results, using the same date
                // string that went into the file name.
                InformationTables(DateTime, MOIName, ReportFile, out InfoTable, out listHtmlColumn, out objHtmlColumn, false, true, true, false, false);

                // Called after all content is added and before the document is written, so it runs
                // on the finished report content.
                SignReportHTML(ReportFile);
                // Closing the writer first releases its handle on SavFilePath before CreateHtmlDoc
                // writes to the same path, since an open write handle could conflict with that
                // write.
                sw.Close();
                ReportFile.CreateHtmlDoc(SavFilePath);
            }
            catch (System.Exception ExSs)
            {
                // Logs the method name and the full exception text. Execution then returns
                // normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._0Info, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ExSs));
            }
        }

        /// <summary>
        /// Generates the HTML_ summary_ offline capture.
        /// </summary>
        /// <param name="HTMLPath">The HTML path.</param>
        /// <param name="lsTestCases">The ls test cases.</param>
        /// <param name="MOIName">Name of the moi.</param>
        public void GenerateHTML_Summary_OfflineCapture(string HTMLPath, List<TestCaseHelper.TestCaseDetails> lsTestCases, PDAppMode MOIName = PDAppMode.USB_PowerDelivery_Module)
        {
            // When no mode is given, MOIName defaults to USB_PowerDelivery_Module. The date is
            // computed outside the try block, before any file work.
            string DateTime = System.DateTime.Now.ToString("yyyy_MM_dd");
            try
            {
                string SavFilePath;
                // Unlike the self-test report, the name includes ModuleHelper.RunCount. A RunCount
                // of 3 gives "..._Run_3_" followed by the date, so separate runs on one day get
                // separate files.
                SavFilePath = HTMLPath + @"\BRIVATRA_USB_PD_Report_Run_" + ModuleHelper.RunCount.ToString() + "_" + DateTime + ".html";
                ReportHtml ReportFile = new ReportHtml(SavFilePath);
                ModuleHelper.CurrentReportFilePath = SavFilePath;
                // Creates or truncates the report file in the windows-1250 code page, as in the
                // self-test report.
                StreamWriter sw = new StreamWriter(SavFilePath, false, Encoding.GetEncoding("windows-1250"));
                ReportFile.AddTitleWithBrivatraLogo(FWAppObj.FWHost.TestReportHeaderName ?? string.Empty);

                TestRunCompletedInfo objReport = new TestRunCompletedInfo();
                // Getsummary_Details_for_all_MOI is called with the new TestRunCompletedInfo
                // instance.
                Getsummary_Details_for_all_MOI(objReport);

                // When the noise board revision check reports true, a red heading from
                // NoiseBoardRevCheck is placed right after the title and ahead of every results
                // table.
                bool IsNoiseBDREV = ModuleHelper.NoiseBoardRevCheckReport();
                if (IsNoiseBDREV == true)
                {
                    ReportFile.AddHeading(ModuleHelper.NoiseBoardRevCheck(), false,Color.Red);
                }

                // Builds the summary table for the requested mode, with an empty string and true
                // passed as the extra arguments.
                HtmlTable objHtmlTable = GetMOITestResults(MOIName, lsTestCases, "", true);
                ReportFile.AddTable(objHtmlTable);
                DetailedTestResult(MOIName, SavFilePath, ReportFile, lsTestCases,true);
                // As in the self-test report, signing comes after all content and before the file
                // is written.
                SignReportHTML(ReportFile);
                sw.Close();
                ReportFile.CreateHtmlDoc(SavFilePath);
            }
            catch (System.Exception ex)
            {
                // Same log-and-swallow handling as the self-test report, but at _1InfoMin level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._1InfoMin, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }
    }
}
