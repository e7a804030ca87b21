/*
 * Turns a captured packet-information table into HTML report tables and writes HTML report files
 * for each test mode. GetHTMLPacketListForMOIBase walks the rows and uses test-name rows to choose
 * which of twelve per-mode table fields receives the rows that follow. The MOI_ flag fields,
 * cleared by Reset_MOI, steer that choice, and they keep their value from one row to the next.
 * CreateSeperateHTMLFile then calls HelpertoCreateHTMLFiles for each selected mode; that method
 * names the file through GetKeywordForMOIName, writes the summary sections and appends the mode's
 * table, so the tables must be filled first. GetHTMLPacketList instead builds one combined table,
 * regrouping packet timestamps and turning short rows into marker rows with back-links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using System.Security.Cryptography;
using System.Linq;
using System.Windows.Forms.VisualStyles;
using NorveVo;
using TestCaseHelper;
using PelvoTec;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Clears all twelve MOI_ destination flags. Each range match in
        /// GetHTMLPacketListForMOIBase calls this before setting its own flag, so after a match
        /// exactly one flag is true and rows are routed to one table only.
        /// </summary>
        public void Reset_MOI()
        {
            MOI_PD3 = false;
            MOI_QC4 = false;
            MOI_SPT = false;
            MOI_PD2 = false;
            MOI_TBT = false;
            MOI_DET = false;
            MOI_FUN = false;
            MOI_DP = false;
            MOI_QC3 = false;
            MOI_MFi = false;
            MOI_PD_Merged = false;
            MOI_BC_1_2 = false;

        }
        /// <summary>
        /// Sorts the rows of packetInfoTable into the twelve per-mode HtmlTable fields. It returns
        /// those fields in a fixed order (PD2, PD3, QC4, QC3, SPT, FUN, DP, DET, TBT, PD_Merged,
        /// BC_1_2, MFI), or null if anything throws. Rows 0 to packetInfoTableRowCount - 1 are
        /// read. A null packetInfoTable skips every row, so each table holds just its header row.
        /// The tables are fields, so each call appends to whatever they already hold.
        /// </summary>
        public List<HtmlTable> GetHTMLPacketListForMOIBase(int packetInfoTableRowCount, IResultsTable packetInfoTable)
        {
            List<HtmlTable> htmlTableList = new List<HtmlTable>();

            List<HtmlColumn> htmlColumnList = new List<HtmlColumn>();
            // htmlCol is reassigned for every header cell below, and its last value is passed to
            // IteratePacketList for each row along with htmlColumnList.
            HtmlColumn htmlCol = new HtmlColumn("Packet List", 100, 0, false, HorizontalAlign.Left, Color.Empty, 0);

            try
            {
                // The header defines eleven columns, and this one list becomes the header row of
                // all twelve tables, so a change here changes every per-mode report.
                htmlColumnList = new List<HtmlColumn>();
                // Append Header Column
                htmlCol = new HtmlColumn("Index", iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Start time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Stop time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Message Origin", iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Message", 150, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("SOP", 120, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Port Type", 150, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Msg ID", 100, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("PDO", 350, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Header(MSB to LSB)", 150, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Payload(LSB to MSB)", 350, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);


                // Every table receives the same header row with the flag set to true, as the
                // single table in GetHTMLPacketList does. A second call to this method adds
                // another header below the rows already present.
                PD3_HTMLTable.AddTableRow(htmlColumnList, true);
                PD2_HTMLTable.AddTableRow(htmlColumnList, true);
                QC4_HTMLTable.AddTableRow(htmlColumnList, true);
                QC3_HTMLTable.AddTableRow(htmlColumnList, true);
                DET_HTMLTable.AddTableRow(htmlColumnList, true);
                SPT_HTMLTable.AddTableRow(htmlColumnList, true);
                FUN_HTMLTable.AddTableRow(htmlColumnList, true);
                DP_HTMLTable.AddTableRow(htmlColumnList, true);
                TBT_HTMLTable.AddTableRow(htmlColumnList, true);
                PD_Merged_HTML_Table.AddTableRow(htmlColumnList, true);
                BC_1_2_HTML_Table.AddTableRow(htmlColumnList, true);
                MFI_HTML_Table.AddTableRow(htmlColumnList, true);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceInfo, "BRIVATRA_Report_Module -->> GetHTMLPacketListForMOIBase -->> Check -1 ", DebLogIdentifier.cDebLogB);
                // packetListIndex starts at 1 and is passed by ref to IteratePacketList. The
                // numbering therefore continues across rows, whichever table they land in, instead
                // of restarting for each table.
                for (int t = 0, packetListIndex = 1; t < packetInfoTableRowCount; t++)
                {
                    if (null != packetInfoTable)
                    {
                        ArrayList tempList;

                        tempList = packetInfoTable.GetTableRow(t);

                        // comMessagestatus is reset to UnknownEnum for each row. A row whose text
                        // is not parsed leaves the MOI flags as they were, and because the flags
                        // are fields they also carry over from a previous call.
                        ComplianceTestEnum comMessagestatus = ComplianceTestEnum.UnknownEnum;
                        String VerifyMessagingstatus = "";

                        // Only rows with six or seven cells are checked for a test name, which is
                        // read from cell 5. Rows of any other length, including the
                        // more-than-twelve-cell rows that GetHTMLPacketList treats as packets,
                        // never change the destination table.
                        if (tempList.Count >= 6 && tempList.Count <= 7)
                            VerifyMessagingstatus = tempList[5].ToString();

                        try
                        {
                            // Text of five characters or fewer, or text containing "->" or "<-",
                            // is not treated as a test name. If the description lookup throws, the
                            // empty catch keeps UnknownEnum for the row.
                            if (VerifyMessagingstatus != "" && VerifyMessagingstatus.Length > 5)
                            {
                                if (!VerifyMessagingstatus.Contains("->") && !VerifyMessagingstatus.Contains("<-"))
                                {
                                    comMessagestatus = EnumHelper.GetEnumFromDescription<ComplianceTestEnum>(VerifyMessagingstatus, false);

                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Each block tests a range of ComplianceTestEnum values and relies on the
                        // enum's declared order. The blocks are independent ifs, so if two ranges
                        // overlapped, the later block would win because it calls Reset_MOI again.
                        // For example, a value between PD_BuiltIn_Test_PD3_MODE and the USB4 Enter
                        // message sets MOI_PD3 and clears the rest. That row and every later row
                        // then go to PD3_HTMLTable until another test name falls in a different
                        // range.
                        if ((comMessagestatus >= ComplianceTestEnum.PD_BuiltIn_Test && comMessagestatus <= ComplianceTestEnum.EE_Test_Debug_Accessory_Support_DAS_Test_Mode))
                        {
                            Reset_MOI();
                            MOI_PD2 = true;
                        }
                        if (comMessagestatus >= ComplianceTestEnum.PD_BuiltIn_Test_PD3_MODE && comMessagestatus <= ComplianceTestEnum.PD3_5_4_2_USB4_Mode_Message_USB4_Enter_USB4_Message)
                        {
                            Reset_MOI();
                            MOI_PD3 = true;
                        }

                        if (comMessagestatus >= ComplianceTestEnum.eRAW_DATA_CAPTURE && comMessagestatus <= ComplianceTestEnum.eRAW_DATA_CAPTURE_EXIT_FROM_QC4)
                        {
                            Reset_MOI();
                            MOI_QC4 = true;
                        }


                        if (comMessagestatus >= ComplianceTestEnum.TBT3_Device_Discovery && comMessagestatus <= ComplianceTestEnum.TBT3_3_5_Advanced_Mode_Cable_Response)
                        {
                            Reset_MOI();
                            MOI_TBT = true;// TBT3_Device_Discovery
                        }
                        if (comMessagestatus >= ComplianceTestEnum.QC3_2_verify_told_most_5V_current && comMessagestatus <= ComplianceTestEnum.QC3_CLASS_B_Cable_QC3_CLASS_B_Cable_DC4_2)
                        {
                            Reset_MOI();
                            MOI_QC3 = true;// QC3_2_verify_told_most_5V_current
                        }
                        if (comMessagestatus >= ComplianceTestEnum.eSPT_BUILT_IN_TEST && comMessagestatus <= ComplianceTestEnum.eSPT_10_2_Validate_No_Significant_Change_In_NFC_Message_VBUS_Voltages_For_New_SVIDs)
                        {
                            Reset_MOI();
                            MOI_SPT = true;
                        }

                        if (comMessagestatus >= ComplianceTestEnum.eFUN_PD_Messages_2_0 && comMessagestatus <= ComplianceTestEnum.USB_PD3_FUNC_Cap_Mismatch_7_0)
                        {
                            Reset_MOI();
                            MOI_FUN = true;
                        }
                        if (comMessagestatus >= ComplianceTestEnum.eDET_attach_detach_for_every_2mS && (int)comMessagestatus <= (int)ComplianceTestEnum.eDET_TD_60V_DET_038)
                        {

                            Reset_MOI();
                            MOI_DET = true;
                        }
                        if ((comMessagestatus >= ComplianceTestEnum.DP_BUILT_IN_TEST && (int)comMessagestatus <= (int)ComplianceTestEnum.DP_DisplayPort_Debug_Accessory_Mode_5_1_2))
                        {
                            Reset_MOI();
                            MOI_DP = true;
                        }
                        if ((comMessagestatus >= ComplianceTestEnum.eMERGED_PD_BuiltIn_Test && (int)comMessagestatus <= (int)ComplianceTestEnum.VRCHECK_PPSPDO_Cable_discovery_DFP))
                        {
                            Reset_MOI();
                            MOI_PD_Merged = true;
                        }
                        if ((int)comMessagestatus >= (int)ComplianceTestEnum.Apple_built_in_test && (int)comMessagestatus <= (int)ComplianceTestEnum.randomDeviceNum_A1725)
                        {
                            Reset_MOI();
                            MOI_MFi = true;
                        }
                        if (((int)comMessagestatus >= (int)ComplianceTestEnum.BC_115 && (int)comMessagestatus <= (int)ComplianceTestEnum.BC_11B))
                        {
                            Reset_MOI();
                            MOI_BC_1_2 = true;
                        }

                        // After the range checks, the current row goes to every table whose flag
                        // is set; after a match that is one table. The test-name row that just
                        // switched the flags is routed as well. If no flag is set, as happens
                        // before the first recognised test name when nothing carried over, the row
                        // is dropped and packetListIndex is not advanced.
                        if (MOI_PD3) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, PD3_HTMLTable);
                        if (MOI_QC4) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, QC4_HTMLTable);
                        if (MOI_QC3) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, QC3_HTMLTable);
                        if (MOI_SPT) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, SPT_HTMLTable);
                        if (MOI_FUN) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, FUN_HTMLTable);
                        if (MOI_DET) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, DET_HTMLTable);
                        if (MOI_PD2) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, PD2_HTMLTable);
                        if (MOI_DP) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, DP_HTMLTable);
                        if (MOI_TBT) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, TBT_HTMLTable);
                        if (MOI_PD_Merged) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, PD_Merged_HTML_Table);
                        if (MOI_BC_1_2) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, BC_1_2_HTML_Table);
                        if (MOI_MFi) IteratePacketList(tempList, htmlColumnList, ref packetListIndex, htmlCol, MFI_HTML_Table);


                    }
                }


                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceInfo, "BRIVATRA_Report_Module -->> GetHTMLPacketListForMOIBase -->> Check -2 ", DebLogIdentifier.cDebLogB);

                // The returned list follows its own fixed order, which differs from the order in
                // which the header rows were added above.
                htmlTableList.Add(PD2_HTMLTable);
                htmlTableList.Add(PD3_HTMLTable);
                htmlTableList.Add(QC4_HTMLTable);
                htmlTableList.Add(QC3_HTMLTable);
                htmlTableList.Add(SPT_HTMLTable);
                htmlTableList.Add(FUN_HTMLTable);
                htmlTableList.Add(DP_HTMLTable);
                htmlTableList.Add(DET_HTMLTable);
                htmlTableList.Add(TBT_HTMLTable);
                htmlTableList.Add(PD_Merged_HTML_Table);
                htmlTableList.Add(BC_1_2_HTML_Table);
                htmlTableList.Add(MFI_HTML_Table);

            }
            catch (Exception eeHTML)
            {
                // The error is logged and null is returned. Rows already appended to the table
                // fields before the failure stay in them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRACompilerMessage, "BRIVATRA_Report_Module -->> GetHTMLPacketListForMOIBase -->>" + eeHTML, DebLogIdentifier.cDebLogB);
                return null;
            }
            return htmlTableList;
        }


        /// <summary>
        /// Maps a PDAppMode to the prefix used in report file names, and returns the empty string
        /// for any mode not listed. eQC3Mode maps to "QC_Legacy". eMFiMode maps to "Custom OEM",
        /// whose space is carried into the file name.
        /// </summary>
        public string GetKeywordForMOIName(PDAppMode MOIName)
        {
            string keyWordName = "";

            try
            {

                // The checks are independent equality tests, so at most one of them matches and no
                // else chain is needed.
                if (MOIName == PDAppMode.ePD2Mode) keyWordName = "PD2";
                if (MOIName == PDAppMode.ePD3Mode) keyWordName = "PD3";
                if (MOIName == PDAppMode.eSPTMode) keyWordName = "SPT";
                if (MOIName == PDAppMode.eDPMode) keyWordName = "DP";
                if (MOIName == PDAppMode.eDetachMode) keyWordName = "DET";
                if (MOIName == PDAppMode.eFunctionalmode) keyWordName = "FUNC";
                if (MOIName == PDAppMode.eTBTmode) keyWordName = "TBT";
                if (MOIName == PDAppMode.eQC4Mode) keyWordName = "QC4";
                if (MOIName == PDAppMode.eQC3Mode) keyWordName = "QC_Legacy";
                if (MOIName == PDAppMode.eMFiMode) keyWordName = "Custom OEM";
                if (MOIName == PDAppMode.eBC_1_2Mode) keyWordName = "BC_1_2";
                if (MOIName == PDAppMode.eMergedPDmode) keyWordName = "PD_Merged";
            }

            catch (Exception eeHTML)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRACompilerMessage, "BRIVATRA_Report_Module -->> GetKeywordForMOIName -->>" + eeHTML, DebLogIdentifier.cDebLogB);
            }
            return keyWordName; ;
        }


        /// <summary>
        /// Writes one HTML report for MOIName into folderLocation and copies it to
        /// ModuleHelper.CurrentReportFolder. For merged PD mode it also writes and copies an AMS
        /// sequence file. TableName is appended after all summary sections, so it should already
        /// hold that mode's rows. Any exception is logged and ends the method, so a failure in an
        /// earlier step skips the copy and the AMS file.
        /// </summary>
        public void HelpertoCreateHTMLFiles(PDAppMode MOIName, string folderLocation, string currentTimeStamp, HtmlTable TableName)
        {
            string fileKeyWord = "";

            string strHtmlFileName;

            try
            {
                fileKeyWord = GetKeywordForMOIName(MOIName);
                // No separator is placed before the timestamp. For example, ePD3Mode with
                // currentTimeStamp "T1" gives "PD3_Packet_ListT1.html", and an unmapped mode gives
                // "_Packet_ListT1.html".
                strHtmlFileName = fileKeyWord + "_Packet_List" + currentTimeStamp + ".html";
                ReportHtml htmlSummaryDoc1 = new ReportHtml(strHtmlFileName);

                string strHtmlFileName2 = folderLocation + "\\" + strHtmlFileName;

                // Opening with append set to false creates the file or empties an existing one.
                // Nothing is written through this writer, and it is closed before CreateHtmlDoc
                // writes the document to the same path.
                StreamWriter htmlFileStreamWriter = new StreamWriter(strHtmlFileName2, false, Encoding.GetEncoding("windows-1250"));

                // The ?? "" turns a null header name into an empty title rather than passing null
                // on.
                htmlSummaryDoc1.AddTitleWithBrivatraLogo(FWAppObj.FWHost.TestReportHeaderName ?? "");

                PropertyBag reportDataPropertyBag = HostRef.PropertyBag;

                // One summary table, one column list and one column are created here and handed to
                // each section helper in turn, so the helpers share these objects. The order of
                // the calls below sets the order of the sections in the file.
                HtmlTable htmlTableSummary = new HtmlTable("DUT Information", 0, 1, 0, 2, "");
                List<HtmlColumn> htmlColumnList = new List<HtmlColumn>();
                HtmlColumn htmlCol = new HtmlColumn("Manufacturer", 300, 0, false, HorizontalAlign.Left, Color.Empty, 0);

                HTMLFile_DUTInfo_Table(reportDataPropertyBag, htmlSummaryDoc1, htmlTableSummary, htmlColumnList, htmlCol);
                HTMLFile_TestInfo_Table(reportDataPropertyBag, htmlSummaryDoc1, htmlTableSummary, htmlColumnList, htmlCol, currentTimeStamp);
                HTMLFile_Controller_Instrument_Table(reportDataPropertyBag, htmlSummaryDoc1, htmlTableSummary, htmlColumnList, htmlCol, currentTimeStamp);

                // The capability sections are skipped only when no VIF is loaded and capabilities
                // have not been read either. If either is true, both the combined capability
                // section and the separate source, sink and SIVD PDO section are written.
                if ((!ModuleHelper.IsVIFLoaded) && (false == ModuleHelper.IsGetCapsDone))
                {
                }

                else
                {

                    List<PD_ReportDataRowInfo> sourceSinkPDOList = UpdateDeviceinfo_NewFromList();
                    HTMLFile_ProductCaps_Table_FromList(reportDataPropertyBag, htmlSummaryDoc1, htmlTableSummary, htmlColumnList, htmlCol, sourceSinkPDOList);

                    //New Proper PDO printing
                    List<PD_ReportDataRowInfo> sourcePDOList = SourcePDO_UpdateDeviceinfo_NewFromList();
                    List<PD_ReportDataRowInfo> sinkPDOList = SinkPDO_UpdateDeviceinfo_NewFromList();
                    List<PD_ReportDataRowInfo> SIVDPDOList = SIVD_PDO_UpdateDeviceinfo_NewFromList();
                    HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps(reportDataPropertyBag, htmlSummaryDoc1, htmlTableSummary, htmlColumnList, htmlCol,
                                                                        sourcePDOList, sinkPDOList, SIVDPDOList);
                }


                // The test summary, result summary and detailed results follow the capability
                // sections, and each receives MOIName. The detailed results helper also gets
                // folderLocation.
                HTMLFile_TestSummary(htmlSummaryDoc1, htmlTableSummary, htmlCol, MOIName, true);
                HTMLFile_Result_Summary(htmlSummaryDoc1, htmlTableSummary, htmlCol, MOIName, true);
                HTMLFile_Detailed_Test_Result_Summary(htmlSummaryDoc1, folderLocation, MOIName, true);


                // The mode's packet table is added last, after every summary section.
                htmlSummaryDoc1.AddTable(TableName);

                // The empty writer is closed here, before CreateHtmlDoc opens the same path.
                htmlFileStreamWriter.Close();

                htmlSummaryDoc1.CreateHtmlDoc(strHtmlFileName2);

                string strtFullFilePath = ModuleHelper.CurrentReportFolder + "\\" + strHtmlFileName;

                // File.Copy without an overwrite flag throws when the target already exists. That
                // exception lands in the catch below, so in merged mode the AMS file is then not
                // written.
                File.Copy(strHtmlFileName2, strtFullFilePath);


                // Only merged PD mode gets this second file, built the same way as the first:
                // create or empty, add the title, add the AMS sequence summary, write, then copy.
                // Its name puts "_AMS_" before the timestamp, for example "PD_Merged_AMS_T1.html".
                if (MOIName == PDAppMode.eMergedPDmode)
                {
                    strHtmlFileName = fileKeyWord + "_AMS_" + currentTimeStamp + ".html";
                    ReportHtml htmlSummaryDoc_AMS = new ReportHtml(strHtmlFileName);

                    strHtmlFileName2 = folderLocation + "\\" + strHtmlFileName;

                    htmlFileStreamWriter = new StreamWriter(strHtmlFileName2, false, Encoding.GetEncoding("windows-1250"));

                    htmlSummaryDoc_AMS.AddTitleWithBrivatraLogo(FWAppObj.FWHost.TestReportHeaderName ?? "");

                    // htmlTableSummary and htmlCol are reused from the sections of the main
                    // document.
                    HTMLFile_AMS_Sequence_Summary(htmlSummaryDoc_AMS, htmlTableSummary, htmlCol);

                    htmlFileStreamWriter.Close();

                    htmlSummaryDoc_AMS.CreateHtmlDoc(strHtmlFileName2);

                    strtFullFilePath = ModuleHelper.CurrentReportFolder + "\\" + strHtmlFileName;

                    File.Copy(strHtmlFileName2, strtFullFilePath);

                }
            }
            catch (Exception expCHelper)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRACompilerMessage, "BRIVATRA_Report_Module -->> HelpertoCreateHTMLFiles -->>" + expCHelper, DebLogIdentifier.cDebLogB);
            }

        }



        /// <summary>
        /// Writes one report file per selected mode by calling HelpertoCreateHTMLFiles with the
        /// matching table field. The fields must already be filled, as GetHTMLPacketListForMOIBase
        /// fills them. All files share currentTimeStamp and are told apart by their mode keyword.
        /// </summary>
        public void CreateSeperateHTMLFile(List<HtmlTable> ObjListHTMLTable, string folderLocation, string currentTimeStamp)
        {
            try
            {
                // An empty selection stands for every mode. The shared ModuleHelper.SelectedMOI
                // list is filled with all keys of AllMoiTestList and stays filled after this call
                // returns.
                if (ModuleHelper.SelectedMOI.Count == 0)
                {
                    ModuleHelper.SelectedMOI.Clear();
                    foreach (PDAppMode key in ModuleHelper.AllMoiTestList.Keys)
                    {
                        ModuleHelper.SelectedMOI.Add(key);
                    }
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceInfo, "BRIVATRA_Report_Module -->> CreateSeperateHTMLFile -->> Check -1 ", DebLogIdentifier.cDebLogB);
                // Each mode is checked on its own in a fixed order. HelpertoCreateHTMLFiles
                // catches its own exceptions, so one failing mode does not stop the later ones. A
                // selected mode whose table received no rows still gets a file.
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.ePD2Mode)) HelpertoCreateHTMLFiles(PDAppMode.ePD2Mode, folderLocation, currentTimeStamp, PD2_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.ePD3Mode)) HelpertoCreateHTMLFiles(PDAppMode.ePD3Mode, folderLocation, currentTimeStamp, PD3_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eQC4Mode)) HelpertoCreateHTMLFiles(PDAppMode.eQC4Mode, folderLocation, currentTimeStamp, QC4_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eQC3Mode)) HelpertoCreateHTMLFiles(PDAppMode.eQC3Mode, folderLocation, currentTimeStamp, QC3_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eSPTMode)) HelpertoCreateHTMLFiles(PDAppMode.eSPTMode, folderLocation, currentTimeStamp, SPT_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eDetachMode)) HelpertoCreateHTMLFiles(PDAppMode.eDetachMode, folderLocation, currentTimeStamp, DET_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eFunctionalmode)) HelpertoCreateHTMLFiles(PDAppMode.eFunctionalmode, folderLocation, currentTimeStamp, FUN_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eDPMode)) HelpertoCreateHTMLFiles(PDAppMode.eDPMode, folderLocation, currentTimeStamp, DP_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eTBTmode)) HelpertoCreateHTMLFiles(PDAppMode.eTBTmode, folderLocation, currentTimeStamp, TBT_HTMLTable);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eMFiMode)) HelpertoCreateHTMLFiles(PDAppMode.eMFiMode, folderLocation, currentTimeStamp, MFI_HTML_Table);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eBC_1_2Mode)) HelpertoCreateHTMLFiles(PDAppMode.eBC_1_2Mode, folderLocation, currentTimeStamp, BC_1_2_HTML_Table);
                if (ModuleHelper.SelectedMOI.Contains(PDAppMode.eMergedPDmode)) HelpertoCreateHTMLFiles(PDAppMode.eMergedPDmode, folderLocation, currentTimeStamp, PD_Merged_HTML_Table);
            }
            catch (Exception expCHelper)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRACompilerMessage, "BRIVATRA_Report_Module -->> CreateSeperateHTMLFile -->>" + expCHelper, DebLogIdentifier.cDebLogB);
            }


        }

        /// <summary>
        /// Builds one table holding every row of packetInfoTable. Rows with more than twelve cells
        /// become numbered packet rows, rows with two to twelve cells become one-cell marker rows,
        /// and shorter rows are skipped. On an exception the error is logged and null is returned.
        /// </summary>
        public HtmlTable GetHTMLPacketList(int packetInfoTableRowCount, IResultsTable packetInfoTable)
        {
            List<HtmlColumn> htmlColumnList = new List<HtmlColumn>();
            HtmlTable htmlTablePacketList = new HtmlTable("HTML Packet List", 100, 0, 0, 2, "");
            HtmlColumn htmlCol = new HtmlColumn("Packet List", 100, 0, false, HorizontalAlign.Left, Color.Empty, 0);
            try
            {
                // This replaces the placeholder table created above, so the returned table is
                // titled "Packet List".
                htmlTablePacketList = new HtmlTable("Packet List", 0, 0, 0, 2, "");

                htmlColumnList = new List<HtmlColumn>();
                // Append Header Column
                htmlCol = new HtmlColumn("Index", iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Start time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Stop time(s.ms.μs.ns)", 200, 3, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Message Origin", iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Message", 150, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("SOP", 120, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Port Type", 150, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Msg ID", 100, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("PDO", 350, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Header(MSB to LSB)", 150, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);
                htmlCol = new HtmlColumn("Payload(LSB to MSB)", 350, 1, false, HorizontalAlign.Left, Color.Empty, 0);
                htmlColumnList.Add(htmlCol);


                // The header has the same eleven columns as the per-mode tables and is added with
                // the flag set to true.
                htmlTablePacketList.AddTableRow(htmlColumnList, true);

                for (int t = 0, packetListIndex = 1; t < packetInfoTableRowCount; t++)
                {
                    if (null != packetInfoTable)
                    {
                        ArrayList packetListDataRow = packetInfoTable.GetTableRow(t);

                        // Null cells are replaced with "NA" in the row list itself before any
                        // ToString call, so the cell reads below do not meet a null.
                        for (int d = 0; d < packetListDataRow.Count; d++)
                        {
                            if (null == packetListDataRow[d])
                            {
                                packetListDataRow[d] = "NA";
                            }
                        }
                        // Packet row cells map to columns as follows: 6 start time, 7 stop time, 8
                        // origin, 4 message, 1 SOP, 2 port type, 3 Msg ID, 5 PDO, 10 header and 11
                        // payload. Cells 0 and 9, and any cell past 11, are not shown.
                        if (packetListDataRow.Count > 12)
                        {
                            htmlColumnList = new List<HtmlColumn>();
                            htmlCol = new HtmlColumn(packetListIndex.ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            string tStartTime = packetListDataRow[6].ToString();
                            // Each uppercase S becomes a space, the text is trimmed and then split
                            // on '.'. The part after the first dot is regrouped into ms.μs.ns
                            // fields when it has seven or eight digits. Any other length, a
                            // missing dot, or a part that fails int parsing keeps the raw cell
                            // text.
                            string[] startTimeSplit = packetListDataRow[6].ToString().Replace("S", " ").Trim().Split('.');

                            // "000.##" pads each field to three digits. The fields come from
                            // integer division, so the "##" part never prints anything.
                            string format = "000.##";
                            if (!(startTimeSplit.Length < 2))
                            {
                                string intPart = startTimeSplit[0];
                                int decPart = 0;
                                int decLength = startTimeSplit[1].Length;

                                if (int.TryParse(startTimeSplit[1], out decPart))
                                {
                                    if (decLength == 7)
                                    {
                                        tStartTime = intPart + "." + (decPart / 10000).ToString(format) + "." + ((decPart % 10000) / 10).ToString(format) + "." + ((decPart % 10000) % 10).ToString(format);
                                    }
                                    else if (decLength == 8)
                                    {
                                        tStartTime = intPart + "." + (decPart / 100000).ToString(format) + "." + ((decPart % 100000) / 100).ToString(format) + "." + ((decPart % 100000) % 100).ToString(format);
                                    }
                                }
                            }
                            htmlCol = new HtmlColumn(tStartTime, 200, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            // The stop time in cell 7 goes through the same steps, reusing
                            // tStartTime and startTimeSplit.
                            tStartTime = packetListDataRow[7].ToString();
                            startTimeSplit = packetListDataRow[7].ToString().Replace("S", " ").Trim().Split('.');

                            format = "000.##";
                            if (!(startTimeSplit.Length < 2))
                            {
                                string intPart = startTimeSplit[0];
                                int decPart = 0;
                                int decLength = startTimeSplit[1].Length;

                                if (int.TryParse(startTimeSplit[1], out decPart))
                                {
                                    if (decLength == 7)
                                    {
                                        tStartTime = intPart + "." + (decPart / 10000).ToString(format) + "." + ((decPart % 10000) / 10).ToString(format) + "." + ((decPart % 10000) % 10).ToString(format);
                                    }
                                    else if (decLength == 8)
                                    {
                                        tStartTime = intPart + "." + (decPart / 100000).ToString(format) + "." + ((decPart % 100000) / 100).ToString(format) + "." + ((decPart % 100000) % 100).ToString(format);
                                    }
                                }
                            }
                            htmlCol = new HtmlColumn(tStartTime, 200, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[8].ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[4].ToString(), 150, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[1].ToString(), 120, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[2].ToString(), 150, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[3].ToString(), iTab6Col4, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[5].ToString(), 350, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[10].ToString(), 150, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            htmlCol = new HtmlColumn(packetListDataRow[11].ToString(), 350, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            // The row is passed the text "Packet" plus its index, such as
                            // "Packet7". packetListIndex rises only here, so the Index column
                            // counts packet rows, not all rows.
                            htmlTablePacketList.AddTableRow(htmlColumnList, false, -1, "null", 1, "Packet" + packetListIndex.ToString());
                            packetListIndex++;

                        }
                        else if (packetListDataRow.Count > 1)
                        {
                            htmlColumnList = new List<HtmlColumn>();
                            string DisplayText_for_Back = "";
                            string BackNameString = "";
                            // Cell 4 supplies both the visible text and the anchor name, and cell
                            // 5 is appended after " - ". With two to four cells both stay empty,
                            // so the row shows only the (Back) link with an empty name.
                            if (packetListDataRow.Count > 4)
                            {
                                DisplayText_for_Back = packetListDataRow[4]?.ToString() + " - ";
                                BackNameString = packetListDataRow[4].ToString();
                            }
                            if (packetListDataRow.Count > 5)
                                DisplayText_for_Back += packetListDataRow[5].ToString();
                            // Example: cell 4 "12" and cell 5 "Test" give "12 - Test", followed by
                            // an anchor named 12 whose href is mFileName + "#PKT12".
                            DisplayText_for_Back = DisplayText_for_Back
                                                        + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"" +
                                                        "  name= " + BackNameString + " href=" + mFileName + "#PKT" +
                                                        BackNameString + ">(Back) </a> ";

                            htmlCol = new HtmlColumn(DisplayText_for_Back, 100, 0, false, HorizontalAlign.Left, Color.Empty, 0);
                            htmlColumnList.Add(htmlCol);
                            // A marker row is a single 100-wide cell, added with different
                            // trailing arguments from packet rows and with no packet number.
                            htmlTablePacketList.AddTableRow(htmlColumnList, false, -1, "null", -1, "null", 10, true);
                        }

                    }

                }
            }
            catch (Exception expCHelper)
            {
                HostRef.WriteToDebugLogger(DebugModeType.BRIVATRACompilerMessage, "BRIVATRA_Report_Module : GetHTMLPacketList() - ", expCHelper);
                return null;
            }

            return htmlTablePacketList;
        }


    }

}
