/*
 * Builds the HTML test report for a USB Power Delivery test run and writes it to a time-stamped
 * file in the given folder. Helper methods add the fixed information tables first, then the
 * capability tables, summaries and images, and this method builds the certification mapping, PDO
 * transition and Thunderbolt power tables itself. The locals tblDutInfo, lst1 and clm1 are passed
 * to the helpers and reassigned for each table built here. After the report folder is cleared, an
 * optional separate packet list file is written, the HTML document is rendered and a copy goes
 * into ModuleHelper.CurrentReportFolder. Any exception is logged and not rethrown.
 */
using System;
using System.Security.Policy;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using AppFrameWork;
using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using TestCaseHelper;
using NorveVo;
using SelvaDex;
using System.IO.Compression;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Fields;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using System.Windows;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel.IO;
using System.Windows.Forms.VisualStyles;
using System.Management;
using System.Security.Cryptography;
namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        #region Methods

        /// <summary>
        /// This method implements to genarate "Report with the specified parameters"
        /// </summary>
        /// <param name="timeStamp">Time Stamp</param>
        /// <param name="folderLocation">Folder Location</param>
        /// <remarks>Generate Report</remarks>
        public void GenerateHTML_Report(string timeStamp, string folderLocation)
        {
            // Declared outside the try block so the close after the catch can still reach it; it
            // stays null when the HTML report is not selected.
            StreamWriter rw = null;
            try
            {
                // Sums the packet list and test result row counts, for example 120 packet rows
                // plus 30 result rows gives 150. Each part is added only when its table is
                // selected and found.
                int totalHTMLPacRowCount = 0;

                // The whole report is gated on this flag: when it is false, no file is created,
                // nothing is cleared or copied, and the method returns without logging.
                if (m_SelectHTML)
                {
                    // The cleaned manufacturer, model and serial strings replace the stored
                    // properties, so any later reader of these properties sees the cleaned values
                    // too.
                    StrManufactureTxt = ModuleHelper.RemoveSpecialCharacters(StrManufactureTxt);
                    StrModalNoTxt = ModuleHelper.RemoveSpecialCharacters(StrModalNoTxt);
                    StrSerialNoTxt = ModuleHelper.RemoveSpecialCharacters(StrSerialNoTxt);
                    // A fresh time stamp is taken here instead of using the timeStamp argument. It
                    // names both this HTML file and the separate packet list file, so the two
                    // share one suffix, while timeStamp is only passed to the test info and
                    // controller tables.
                    currentTimeStamp = ModuleHelper.GetCurrentDateAndTime();
                    string sHTMLFilename = folderLocation + "\\Contoso_USB_PD_Report_" + currentTimeStamp + ".html";
                    ReportHtml TestReport = new ReportHtml(sHTMLFilename);
                    // This shared path is the source of the File.Copy at the end, so it must hold
                    // the same file that CreateHtmlDoc writes.
                    ModuleHelper.CurrentReportFilePath = sHTMLFilename;
                    // Same file name as the full path, held relative to the current directory with
                    // a leading ".\".
                    mFileName = @".\Contoso_USB_PD_Report_" + currentTimeStamp + ".html";
                    // Opens the report path with append set to false, so an existing file of that
                    // name is truncated. The writer holds the file until it is closed just before
                    // CreateHtmlDoc writes to the same path.
                    rw = new StreamWriter(sHTMLFilename, false, System.Text.Encoding.GetEncoding("windows-1250"));
                    // Falls back to an empty header when the host has no header name set.
                    TestReport.AddTitleWithBrivatraLogo(FWAppObj.FWHost.TestReportHeaderName != null ? FWAppObj.FWHost.TestReportHeaderName : "");
                    PropertyBag pb = HostRef.PropertyBag;

                    // This first table, its column list and a Manufacturer column are handed to
                    // the three information helpers below, which all receive the same objects
                    // together with the host property bag.
                    HtmlTable tblDutInfo = new HtmlTable("DUT Information", 0, 1, 0, 2, "");
                    List<HtmlColumn> lst1 = new List<HtmlColumn>();
                    HtmlColumn clm1 = new HtmlColumn("Manufacturer", 300, 0, false, HorizontalAlign.Left, default, 0);
                    // DUT information, test information and controller or instrument tables are
                    // added in this order. The last two also receive the caller's timeStamp.
                    HTMLFile_DUTInfo_Table(pb, TestReport, tblDutInfo, lst1, clm1);
                    HTMLFile_TestInfo_Table(pb, TestReport, tblDutInfo, lst1, clm1, timeStamp);
                    HTMLFile_Controller_Instrument_Table(pb, TestReport, tblDutInfo, lst1, clm1, timeStamp);

                    // Both tables are looked up by name and either may be null. In that case the
                    // null checks below leave its row count at zero.
                    var TestResultsTable = HostRef.ResultsKeeper.GetTable(m_TestResultTable);
                    var PacketListTable = HostRef.ResultsKeeper.GetTable(m_PacketListTable);

                    int PacketListRowCount = 0;
                    if (m_SelectPacketList)
                    {
                        if (PacketListTable != null)
                        {
                            // GetTotalRows yields a long (see TestResultRowCount below). It is
                            // cast to int here for the packet list count.
                            PacketListRowCount = (int)PacketListTable.GetTotalRows();
                            totalHTMLPacRowCount = totalHTMLPacRowCount + PacketListRowCount;
                        }
                    }

                    long TestResultRowCount = 0;
                    if (m_SelectTestResults)
                    {
                        if (TestResultsTable != null)
                        {
                            TestResultRowCount = TestResultsTable.GetTotalRows();
                            totalHTMLPacRowCount = totalHTMLPacRowCount + (int)TestResultRowCount;
                        }
                    }

                    // Capability tables need device data, which is present only after a VIF file
                    // was loaded or capabilities were read from the device. The product capability
                    // list is rendered first, then the source, sink and SIVD lists are passed
                    // together to a second helper.
                    if (ModuleHelper.IsVIFLoaded || ModuleHelper.IsGetCapsDone)
                    {
                        List<PD_ReportDataRowInfo> PD_RprtDataRow_new = UpdateDeviceinfo_NewFromList();
                        HTMLFile_ProductCaps_Table_FromList(pb, TestReport, tblDutInfo, lst1, clm1, PD_RprtDataRow_new);
                        List<PD_ReportDataRowInfo> PD_Result_List = SourcePDO_UpdateDeviceinfo_NewFromList();
                        List<PD_ReportDataRowInfo> PD_DefFeatures_List = SinkPDO_UpdateDeviceinfo_NewFromList();
                        List<PD_ReportDataRowInfo> PD_VDMIdentity_List = SIVD_PDO_UpdateDeviceinfo_NewFromList();
                        HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps(pb, TestReport, tblDutInfo, lst1, clm1, PD_Result_List, PD_DefFeatures_List, PD_VDMIdentity_List);
                    }
                    // Only the selected test cases are copied, in their original order. This list
                    // feeds the mapping summary and the Thunderbolt test lookups further down.
                    List<TestCaseHelper.TestCaseDetails> TestCaseList = new List<TestCaseHelper.TestCaseDetails>();
                    // The TBT comparison below reads this local, which nothing in this method
                    // changes, so with Source the group-based branch is the one taken.
                    SelvaDex.USBPDDeviceType DUTType = SelvaDex.USBPDDeviceType.Source;


                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        if (ModuleHelper.TestCaseList[i].IsSelected)
                            TestCaseList.Add(ModuleHelper.TestCaseList[i]);
                    }

                    // The mapping summary is built only in USB-IF certification mode. Its header
                    // row has four columns: serial number, category, group description and result.
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.USBIF_Certification)
                    {
                        tblDutInfo = new HtmlTable("USB-IF High Level Mapping Summary", 0, 1, 0, 2, "");
                        lst1 = new List<HtmlColumn>();


                        clm1 = new HtmlColumn("Sl No", iTab6Col1, 0, false, HorizontalAlign.Left, default, 0);
                        lst1.Add(clm1);

                        clm1 = new HtmlColumn("Test Category", 200, 0, false, HorizontalAlign.Left, default, 0);
                        lst1.Add(clm1);

                        clm1 = new HtmlColumn("Test Group Description", iTab6Col3, 0, false, HorizontalAlign.Left, default, 0);
                        lst1.Add(clm1);

                        clm1 = new HtmlColumn("Test Result", iTab6Col4, 0, false, HorizontalAlign.Left, default, 0);
                        lst1.Add(clm1);

                        // The second argument is true for header rows and false for every data row
                        // added in this method.
                        tblDutInfo.AddTableRow(lst1, true, -1, "null", -1, "null", -1, false);



                        if (DUTType == SelvaDex.USBPDDeviceType.TBT)
                        {
                            // Numbers the rows from 1. Each selected test case gives one row with
                            // its test id, display name and the declared name of its result.
                            int slno = 1;
                            foreach (var testCases in TestCaseList)
                            {
                                lst1 = new List<HtmlColumn>();
                                clm1 = new HtmlColumn(slno.ToString(), iTab6Col1, 0, false, HorizontalAlign.Left, default, 0);
                                lst1.Add(clm1);

                                clm1 = new HtmlColumn(testCases.TestId, 200, 0, false, HorizontalAlign.Left, default, 0);
                                lst1.Add(clm1);

                                clm1 = new HtmlColumn(testCases.DisplayName, iTab6Col3, 0, false, HorizontalAlign.Left, default, 0);
                                lst1.Add(clm1);

                                clm1 = new HtmlColumn(testCases.TestResultObject.TestResult.DeclaredName(), iTab6Col4, 0, false, HorizontalAlign.Left, default, 0);
                                lst1.Add(clm1);

                                tblDutInfo.AddTableRow(lst1, false, -1, "null", -1, "null", -1, false);
                                slno++;
                            }
                        }
                        else
                        {
                            // Groups before index 4 of ComplTestGrpList are left out. With 10
                            // groups, cmdrem is 6 and j runs from 4 to 9; with 4 or fewer groups,
                            // cmdrem is at most 0 and no data rows are added.
                            int iregFaPos = 4;
                            int cmdleng = ModuleHelper.ComplTestGrpList.Count;
                            int cmdrem = cmdleng - iregFaPos;

                            // i is the category number shown in the first column. It only advances
                            // when a row is written, so numbering stays contiguous: if of groups
                            // 4, 5 and 6 only 4 and 6 have selected tests, they are shown as 1 and
                            // 2.
                            for (int i = 1, j = iregFaPos; j - iregFaPos < cmdrem; j++)
                            {
                                string TestCategory = i.ToString();
                                string TestGrpDispName = ModuleHelper.ComplTestGrpList[j].TestgrpDisplayName;
                                string TestGrpDispDesc = ModuleHelper.ComplTestGrpList[j].TestNameDesc;
                                string FinalTestResult = "";

                                // First pass: if any test of the group is among the selected test
                                // cases, the result starts as the NotDone name. If none is
                                // selected it stays empty and the group gets no row.
                                if (ModuleHelper.ComplTestGrpList[j].TestList.Count != 0)
                                {
                                    foreach (var tst in ModuleHelper.ComplTestGrpList[j].TestList)
                                    {
                                        foreach (var extTst in TestCaseList)
                                        {
                                            if (tst.TestCaseEnum == extTst.TestCaseEnum)
                                            {
                                                FinalTestResult = TestResult.NotDone.DeclaredName();
                                                break;
                                            }
                                        }
                                    }
                                }
                                

                                // Second pass: a matching selected test whose result is Pass, Fail
                                // or ForcedPass replaces the value. Any other result leaves it as
                                // it is. The break leaves only the inner loop, so later tests of
                                // the group can overwrite it. With group tests A passed and B
                                // failed the row shows Fail; with A failed and B passed it shows
                                // Pass.
                                if (FinalTestResult != "")
                                {
                                    for (int k = 0; k < ModuleHelper.ComplTestGrpList[j].TestList.Count; k++)
                                    {
                                        for (int l = 0; l < TestCaseList.Count; l++)
                                        {
                                            if (ModuleHelper.ComplTestGrpList[j].TestList[k].TestCaseEnum == TestCaseList[l].TestCaseEnum)
                                            {
                                                if (TestCaseList[l].TestResultObject.TestResult == TestResult.Pass || TestCaseList[l].TestResultObject.TestResult == TestResult.Fail || TestCaseList[l].TestResultObject.TestResult == TestResult.ForcedPass)
                                                {
                                                    FinalTestResult = TestCaseList[l].TestResultObject.TestResult.DeclaredName();
                                                    break;
                                                }

                                            }
                                        }
                                    }
                                }
                                // Rows are written only for groups with at least one selected
                                // test, with all four column widths fixed at 100.
                                if (FinalTestResult != "")
                                {
                                    lst1 = new List<HtmlColumn>();
                                    clm1 = new HtmlColumn(TestCategory, 100, 0, false, HorizontalAlign.Left, default, 0);
                                    lst1.Add(clm1);

                                    clm1 = new HtmlColumn(TestGrpDispName, 100, 0, false, HorizontalAlign.Left, default, 0);
                                    lst1.Add(clm1);

                                    clm1 = new HtmlColumn(TestGrpDispDesc, 100, 0, false, HorizontalAlign.Left, default, 0);
                                    lst1.Add(clm1);

                                    clm1 = new HtmlColumn(FinalTestResult, 100, 0, false, HorizontalAlign.Left, default, 0);
                                    lst1.Add(clm1);

                                    tblDutInfo.AddTableRow(lst1, false, -1, "null", -1, "null", -1, false);
                                    // Advancing the category number only here keeps it tied to
                                    // written rows, not to the group index j.
                                    i = i + 1;
                                }
                            }
                        }
                    }

                    // All three summary helpers get PDAppMode.SafetyTest and false whatever the
                    // current application mode. The first two receive tblDutInfo and clm1 as left
                    // by the blocks above. The mapping table is not added with AddTable in this
                    // method; it only reaches these helpers.
                    HTMLFile_TestSummary(TestReport, tblDutInfo, clm1, PDAppMode.SafetyTest, false);
                    HTMLFile_Result_Summary(TestReport, tblDutInfo, clm1, PDAppMode.SafetyTest, false);
                    HTMLFile_Detailed_Test_Result_Summary(TestReport, folderLocation, PDAppMode.SafetyTest, false);

                    // The eye diagram is embedded only when it is selected and its image file
                    // exists. A missing file is skipped without any message.
                    if (m_SelectEyeDiagram)
                    {
                        if (File.Exists(ModuleHelper.ED_SelPkt_Filename_FULL))
                        {
                            // The image is inlined as base64 under the title "BMC Eye Diagram",
                            // and the _base64String field keeps the last encoded image.
                            _base64String = ImageToBase64(ModuleHelper.ED_SelPkt_Filename_FULL);
                            TestReport.AddImage("BMC Eye Diagram", _base64String);
                        }
                    }

                    // The transitions table is added only when the collection exists and has at
                    // least one entry, with one row per transition in collection order.
                    if (ModuleHelper.PDOTransCollec != null)
                    {
                        if (ModuleHelper.PDOTransCollec.Count > 0)
                        {
                            tblDutInfo = new HtmlTable("PDO Transitions", 0, 1, 0, 2, "");
                            lst1 = new List<HtmlColumn>();

                            clm1 = new HtmlColumn("PDO Transitions", 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);

                            clm1 = new HtmlColumn("Voltage Info", 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);

                            clm1 = new HtmlColumn("Status", 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);

                            tblDutInfo.AddTableRow(lst1, true, -1, "null", -1, "null", -1, false);
                            for (int i = 0; i < ModuleHelper.PDOTransCollec.Count; i++)
                            {
                                lst1 = new List<HtmlColumn>();

                                clm1 = new HtmlColumn(ModuleHelper.PDOTransCollec[i].PDOInfo, 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);

                                clm1 = new HtmlColumn(ModuleHelper.PDOTransCollec[i].VoltageInfo, 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);

                                // The status enum is shown by its declared name.
                                clm1 = new HtmlColumn(Convert.ToString(ModuleHelper.PDOTransCollec[i].Status.DeclaredName()), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);

                                tblDutInfo.AddTableRow(lst1, false, -1, "null", -1, "null", -1, false);
                            }
                            TestReport.AddTable(tblDutInfo);
                        }
                    }

                    // Find returns null when that test case was not selected. The Thunderbolt
                    // table needs at least one of the two, plus TBT3 mode and port A data.
                    TestCaseDetails tcWithoutCablePlug = TestCaseList.Find(x => x.TestCaseEnum == ModuleEnums.TestCaseList.CHIPIDandFWRevisionWithoutCablePlug);
                    TestCaseDetails tcWithCablePlug = TestCaseList.Find(x => x.TestCaseEnum == ModuleEnums.TestCaseList.AlternateModeChipInfoTest);
                    // Every numeric cell in the Thunderbolt table is cut to six decimals by
                    // GetDecimalWithoutRounding.
                    int nDatePrec = 6;

                    if ((FWAppObj.FWHost.AppdModePD == PDAppMode.TBT3) &&
                       (ModuleHelper.objportAdatalst != null) &&
                        ((tcWithoutCablePlug != null) || (tcWithCablePlug != null)))
                    {
                        tblDutInfo = new HtmlTable("Thunderbolt Power Capacity Test", 0, 1, 0, 2, "");
                        lst1 = new List<HtmlColumn>();

                        int nColLen = 10;
                        // Port selection uses enum order: any port value at or above
                        // PortB_ComplianceReceptacleOff counts as having a port B.
                        if (ModuleHelper.TbtPortNo >= TbtPort.PortB_ComplianceReceptacleOff)
                            nColLen = 6;

                        clm1 = new HtmlColumn("Measure", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("PDO(V) Port(A)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("Load (I) Port(A)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("VBUS or VCONN (V) Port(A)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("VBUS or VCONN (I) Port(A)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("Power (W) Port(A)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("Result Port(A)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("Spec Min(V)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        clm1 = new HtmlColumn("Spec Max(V)", 300, 0, false, HorizontalAlign.Left);
                        lst1.Add(clm1);
                        // The header gets the two DMM columns only when the DMM is enabled. Each
                        // data row checks the same flag, so header and rows keep the same column
                        // count.
                        if (ModuleHelper.IsDmmEnable)
                        {
                            clm1 = new HtmlColumn("DMM VBUS/VCONN", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("Diff VBUS/VCONN", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                        }
                        // Eight port B columns are appended under the same condition that each
                        // data row checks again. With the DMM and port B both present the table
                        // has 9 + 2 + 8 = 19 columns.
                        if ((ModuleHelper.TbtPortNo >= TbtPort.PortB_ComplianceReceptacleOff) && (ModuleHelper.objportBdatalst != null))
                        {
                            clm1 = new HtmlColumn("PDO(V) Port(B)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("Load (I) Port(B)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("VBUS or VCONN (V) Port(B)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("VBUS or VCONN (I) Port(B)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("Power (W) Port(B)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("Result Port(B)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("Spec Min(V)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn("Spec Max(V)", 300, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                        }
                        tblDutInfo.AddTableRow(lst1, true, -1, "null", -1, "null", -1, false);

                        // Each port A entry gives two rows, one for Vbus and one for Vconn. Port B
                        // entries are read with the same index i, so the port B list needs at
                        // least as many entries as port A. If it has fewer, the
                        // IndexOutOfRangeException is caught below and logged.
                        for (int i = 0; i < ModuleHelper.objportAdatalst.Count; i++)
                        {
                            lst1 = new List<HtmlColumn>();
                            // The first cell of each row labels whether it holds Vbus or Vconn
                            // values.
                            clm1 = new HtmlColumn("Vbus", 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dVBUS_volt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dLoad.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            // Power is measured voltage times measured current, for example 20 V
                            // times 3 A gives 60 W, cut to six decimals.
                            clm1 = new HtmlColumn((ModuleHelper.objportAdatalst[i].dMeasure_Vbus_V * ModuleHelper.objportAdatalst[i].dMeasure_VBUS_crnt).GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].resultVBUSvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);

                            if (ModuleHelper.IsDmmEnable)
                            {
                                // The DMM reading uses ToString, unlike the other cells, so it is
                                // not cut to six decimals.
                                clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].DMM_VBUS_Voltage.ToString(), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].Diff_VBUS_Voltage.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                            }

                            // Port B cells follow in the same order as the port A cells, with
                            // their own power product and spec limits.
                            if ((ModuleHelper.TbtPortNo >= TbtPort.PortB_ComplianceReceptacleOff) && (ModuleHelper.objportBdatalst != null))
                            {
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dVBUS_volt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dLoad.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn((ModuleHelper.objportBdatalst[i].dMeasure_Vbus_V * ModuleHelper.objportBdatalst[i].dMeasure_VBUS_crnt).GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].resultVBUSvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                            }
                            tblDutInfo.AddTableRow(lst1, false, -1, "null", -1, "null", -1, false);

                            // The Vconn row mirrors the Vbus row. The VCONN current set point
                            // fills the "Load (I)" column, and power is measured VCONN voltage
                            // times current.
                            lst1 = new List<HtmlColumn>();
                            clm1 = new HtmlColumn("Vconn", 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dVVCONN_volt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dVConn_Crnt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn((ModuleHelper.objportAdatalst[i].dMeasure_VCONN_Volt * ModuleHelper.objportAdatalst[i].dMeasure_VCONN_crnt).GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].resultVCONNvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);
                            clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                            lst1.Add(clm1);

                            if (ModuleHelper.IsDmmEnable)
                            {
                                clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].DMM_VCONN_Voltage.ToString(), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportAdatalst[i].Diff_VCONN_Voltage.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                            }

                            if ((ModuleHelper.TbtPortNo >= TbtPort.PortB_ComplianceReceptacleOff) && (ModuleHelper.objportBdatalst != null))
                            {
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dVVCONN_volt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dVConn_Crnt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn((ModuleHelper.objportBdatalst[i].dMeasure_VCONN_Volt * ModuleHelper.objportBdatalst[i].dMeasure_VCONN_crnt).GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].resultVCONNvolt.DeclaredName(), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                                clm1 = new HtmlColumn(ModuleHelper.objportBdatalst[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(nDatePrec), 100, 0, false, HorizontalAlign.Left);
                                lst1.Add(clm1);
                            }

                            // Each Vconn row is added directly after its Vbus row, so the table
                            // alternates Vbus and Vconn for every entry.
                            tblDutInfo.AddTableRow(lst1, false, -1, "null", -1, "null", -1, false);
                        }
                        TestReport.AddTable(tblDutInfo);
                    }

                    // The separate packet list file is only produced when the packet list is
                    // selected; the HTML file and the copy always are. The report folder is
                    // cleared before the packet list file and the copy are written into it.
                    HTMLReportClear_CurrentReportFolder();
                    if (m_SelectPacketList)
                    {
                        // Uses the row count taken earlier, which is zero when the packet list
                        // table was not found. The separate file shares currentTimeStamp with the
                        // main report.
                        List<HtmlTable> tblPacketList = GetHTMLPacketListForMOIBase(PacketListRowCount, PacketListTable);
                        CreateSeperateHTMLFile(tblPacketList, folderLocation, currentTimeStamp);
                    }
                    rw.Close();

                    // CreateHtmlDoc writes the collected tables and images to the report path only
                    // after the writer has released the file.
                    TestReport.CreateHtmlDoc(sHTMLFilename);
                    // File.Copy without an overwrite flag throws IOException if a file of that
                    // name already exists in the target folder. That exception is caught below,
                    // after the main file has been written.
                    File.Copy(ModuleHelper.CurrentReportFilePath, Path.Combine(ModuleHelper.CurrentReportFolder, Path.GetFileName(sHTMLFilename)));

                }
            }
            catch (Exception ex)
            {
                // Any failure from the steps above is logged as an error with the method name and
                // not rethrown. The caller gets no sign of it, and the report may be partly
                // written or missing.
                HostRef.WriteToDebugLogger(DebugModeType.Error,
                                           "BRIVATRA_Report_Module : GenerateHTML_Report() - ",
                                           ex);
            }

            // The writer is closed here as well, outside the try block, so the file is released
            // even when building the report fails partway through.
            rw?.Close();
        }

        #endregion


    }

}
