/*
 * Builds the HTML tables of a USB PD report: product capability tables, a power or cable
 * capability table, a per-MOI test summary, an AMS summary, per-MOI result tables and the rows of
 * a packet table. Each builder creates a fresh HtmlTable and adds a header row, where the second
 * AddTableRow argument is true. It then adds one data row per item, where that argument is false,
 * and passes the table to the ReportHtml writer with AddTable as the last step. Data comes either
 * from the lists passed in or from shared ModuleHelper state: VIF port info, DUT type,
 * AllMoiTestList and AMSSequence. The incoming table, column list and column parameters are
 * overwritten before use, so they serve only as scratch variables. Each method catches exceptions,
 * writes them to the framework debug logger and returns normally.
 */
namespace USB_PDModule
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms.VisualStyles;
    using AppFrameWork;
    using SelvaDex;
    //Delclare all the APIs required for our Report Module
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Fill source/sink Prdocut cap table
        /// </summary>
        /// <param name="objPropBag"></param>
        /// <param name="objHtmlWriter"></param>
        /// <param name="objHtmlTable"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="SourceCapList"></param>
        /// <param name="SinkCapsList"></param>
        /// <param name="SVIdsList"></param>
        public void HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps(PropertyBag objPropBag,
                                                                   ReportHtml objHtmlWriter,
                                                                   HtmlTable objHtmlTable,
                                                                   List<HtmlColumn> listHtmlColumn,
                                                                   HtmlColumn objHtmlColumn,
                                                                   List<PD_ReportDataRowInfo> SourceCapList,
                                                                   List<PD_ReportDataRowInfo> SinkCapsList,
                                                                   List<PD_ReportDataRowInfo> SVIdsList)
        {
            // Up to three tables are added, in the order source, sink, SVIDs, and each only when
            // its list has at least one entry; with all three lists empty the writer receives
            // nothing. A null list throws on Count, which the catch below logs, and any table
            // added before that stays in the report.
            try
            {
                //Construct Source Table
                //============================================
                if (SourceCapList.Count > 0)
                {
                    //Create table and define no of Headers
                    objHtmlTable = new HtmlTable("Source Capabilities", 0, 1, 0, 2, "");

                    //Prepare Header
                    listHtmlColumn = new List<HtmlColumn>();
                    // Header cells are 300, 200 and 200 wide, and the data rows below use the same
                    // widths so the columns line up.
                    objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left,
                     System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn("VendorInfoFile", 200, 0, false, HorizontalAlign.Left,
                     System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn("GetCapabilities", 200, 0, false, HorizontalAlign.Left,
                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    // The true argument marks this as the header row; the data rows below pass
                    // false with otherwise identical arguments.
                    objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                    // Each entry becomes one three-cell row in list order: parameter name, value
                    // from the vendor info file, and value from the capabilities.
                    foreach (var itemSrcCap in SourceCapList)
                    {
                        // A new list per row keeps each row's three cells separate from the cells
                        // of the row added before it.
                        listHtmlColumn = new List<HtmlColumn>();
                        objHtmlColumn = new HtmlColumn(itemSrcCap.strParamName, 300, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(itemSrcCap.strParamVIfile, 200, 0, false, HorizontalAlign.Left,
                                                        System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(itemSrcCap.strParamProdCap, 200, 0, false, HorizontalAlign.Left,
                                                        System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                    }

                    // Added only after every row is built, so an exception inside the loop leaves
                    // this table out of the report.
                    objHtmlWriter.AddTable(objHtmlTable);
                }
                //============================================
                //Construct Sink Table
                //============================================
                if (SinkCapsList.Count > 0)
                {
                    //Create table and define no of Headers
                    objHtmlTable = new HtmlTable("Sink Capabilities", 0, 1, 0, 2, "");
                    //Prepare Header
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn("VendorInfoFile", 200, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn("GetCapabilities", 200, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                    // Same three-cell row layout as the source table, filled from the sink
                    // entries.
                    foreach (var itemSnkCap in SinkCapsList)
                    {
                        listHtmlColumn = new List<HtmlColumn>();
                        objHtmlColumn = new HtmlColumn(itemSnkCap.strParamName, 300, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(itemSnkCap.strParamVIfile, 200, 0, false, HorizontalAlign.Left,
                                                        System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(itemSnkCap.strParamProdCap, 200, 0, false, HorizontalAlign.Left,
                                                        System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                    }
                    objHtmlWriter.AddTable(objHtmlTable);
                }
                //============================================
                //Construct SVIdsList Table
                //============================================
                if (SVIdsList.Count > 0 )
                {
                    //Create table and define no of Headers
                    objHtmlTable = new HtmlTable("SVIdsList ", 0, 1, 0, 2, "");
                    //Prepare Header
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn("VendorInfoFile", 200, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn("GetCapabilities", 200, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                    // Same layout again for the SVID entries; the table title keeps its trailing
                    // space as written.
                    foreach (var itemSVIds in SVIdsList)
                    {
                        listHtmlColumn = new List<HtmlColumn>();
                        objHtmlColumn = new HtmlColumn(itemSVIds.strParamName, 300, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(itemSVIds.strParamVIfile, 200, 0, false, HorizontalAlign.Left,
                                                        System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(itemSVIds.strParamProdCap, 200, 0, false, HorizontalAlign.Left,
                                                        System.Drawing.Color.Empty, 0);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                    }
                    objHtmlWriter.AddTable(objHtmlTable);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception text with the method name and returns; the caller is not told
                // that a table was skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps() -->> " + ex);
            }
        }

        /// <summary>
        /// This function is used for printing the upadted Source Capabilities and Sink capabilities on report
        /// </summary>
        /// <param name="objPropBag"></param>
        /// <param name="objHtmlWriter"></param>
        /// <param name="objHtmlTable"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="deviceupdatelist"></param>
        public void HTMLFile_Power_Caps_Table(PropertyBag objPropBag,
                                              ReportHtml objHtmlWriter,
                                              HtmlTable objHtmlTable,
                                              List<HtmlColumn> listHtmlColumn,
                                              HtmlColumn objHtmlColumn,
                                              List<PD_ReportDataRowInfo> deviceupdatelist)
        {
            // Picks the device type, titles the table by it, fills the row list from the matching
            // Update helper and adds one table. Unlike the product caps method, the table is added
            // even when no rows are produced.
            try
            {
                // The port type comes from the VIF of port 1. A non-negative value is cast
                // straight to USBPDDeviceType, while a negative value such as -1 falls back to the
                // DUT type held by ModuleHelper.
                int vifPortType = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(
                PDVendorInfoFields.PD_PORT_TYPE).VIFSpecValue;
                // This starting value is replaced by one of the two branches below in every case.
                USBPDDeviceType DUTTypeinternal = USBPDDeviceType.CableType_C;
                if (vifPortType >= 0)
                    DUTTypeinternal = (USBPDDeviceType)vifPortType;
                else
                    DUTTypeinternal = ModuleHelper.DUTType;
                // Only the title differs between the branches: a cable gets the cable title, and
                // every other type gets the power capabilities title.
                if (DUTTypeinternal != USBPDDeviceType.CableType_C)
                {
                    objHtmlTable = new HtmlTable("Power Capabilities", 0, 1, 0, 2, "");

                    //Prepare Header
                    listHtmlColumn = new List<HtmlColumn>();
                }
                else
                {
                    objHtmlTable = new HtmlTable("Cable Type-C Info", 0, 1, 0, 2, "");

                    //Prepare Header
                    listHtmlColumn = new List<HtmlColumn>();
                }
              
                objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("VendorInfoFile", 200, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("GetCapabilities", 200, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The header row is added before the type-specific rows are gathered, so it is
                // present even if a helper below throws, although the table then never reaches the
                // writer.
                objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                // Clears the caller's list first. For DFP and UFP the parameter is then rebound to
                // the list the helper returns, so the printed rows come from that list and the
                // caller's list stays empty. For cables and the remaining types, rows are appended
                // to the caller's list.
                deviceupdatelist.Clear();

                // DFP prints only source rows, UFP only sink rows, a cable only cable info, and
                // any other type prints both source and sink rows.
                if (DUTTypeinternal == USBPDDeviceType.DFP)
                {
                    deviceupdatelist = UpdatePowerCapSrc();
                }
                else if (DUTTypeinternal == USBPDDeviceType.UFP)
                {
                    deviceupdatelist = UpdatePowerCapSnk();
                }
                else if (DUTTypeinternal == USBPDDeviceType.CableType_C)
                {
                    // AddRange appends the cable rows to the list that was just cleared.
                    deviceupdatelist.AddRange(UpdateCableinfo());
                }
                else
                {
                    // Source rows come first and sink rows follow, in the same single table.
                    deviceupdatelist.AddRange(UpdatePowerCapSrc());
                    deviceupdatelist.AddRange(UpdatePowerCapSnk());
                }
                foreach (var item_vcap in deviceupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();
                    // Data cells here are 100 wide, while the header cells above are 300 and 200.
                    objHtmlColumn = new HtmlColumn(item_vcap.strParamName, 100, 0, false,
                    HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(item_vcap.strParamVIfile, 100, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(item_vcap.strParamProdCap, 100, 0, false, HorizontalAlign.Left,
                                                    System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                // Added even when the row list is empty, which gives a table with only its header.
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> HTMLFile_Power_Caps_Table() -->> " + ex);
            }
        }

        /// <summary>
        /// Create and print test suumary on the report
        /// </summary>
        /// <param name="objHtmlWriter"></param>
        /// <param name="objHtmlTable"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="MOIName"></param>
        /// <param name="IsPAcketHTML"></param>
        public void HTMLFile_TestSummary(ReportHtml objHtmlWriter,
                                                      HtmlTable objHtmlTable,
                                                      HtmlColumn objHtmlColumn, PDAppMode MOIName = PDAppMode.PDMODULE_DEVICE_VALIDATION, bool IsPAcketHTML = false)
        {
            // Builds one table with a row per key of ModuleHelper.AllMoiTestList, in the
            // dictionary's enumeration order, showing pass, fail, NE and NA counts. In
            // packet-report mode only the row for MOIName is kept.
            try
            {
                // iTab6Col1 is a class-level value, passed in the position where the capability
                // tables pass 0.
                objHtmlTable = new HtmlTable("Test Summary", iTab6Col1, 1, 0, 2, "");

                //Prepare Header
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                // Five 80-wide header columns; every data row below fills them in the same order.
                objHtmlColumn = new HtmlColumn("MOI", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("PASS Count", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("FAIL Count", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("NE Count", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("NA Count", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);
                foreach (PDAppMode item_MOI in ModuleHelper.AllMoiTestList.Keys)
                {
                    // When IsPAcketHTML is true and MOIName is not among the keys, the loop adds
                    // no rows and the table keeps only its header.
                    if (IsPAcketHTML)
                    {
                        if (item_MOI != MOIName)
                            continue;
                    }
                    List<TestCaseHelper.TestCaseDetails> alltestslist = ModuleHelper.AllMoiTestList[item_MOI];
                    // Counts for one MOI come from DeterminPassFailCount_All_MOI, given that MOI
                    // and its test list; each count is printed through ToString.
                    ResultsData rsltData = DeterminPassFailCount_All_MOI(item_MOI, alltestslist);
                    listHtmlColumn = new List<HtmlColumn>();
                    // The MOI cell shows the enum's description text rather than its identifier.
                    objHtmlColumn = new HtmlColumn(EnumHelper.GetEnumDescription(item_MOI).ToString(), 80, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(rsltData.pass.ToString(), 80, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(rsltData.fail.ToString(), 80, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(rsltData.Ne.ToString(), 80, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(rsltData.Na.ToString(), 80, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                // The table is added even when no MOI rows were written.
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> HTMLFile_TestSummary() -->> " + ex);
            }
        }

        /// <summary>
        /// Builds an AMS Summary table with one row per entry of ModuleHelper.AMSSequence, in list
        /// order, showing name, start index, stop index, status and child count. An empty sequence
        /// still adds a header-only table to the report.
        /// </summary>
        public void HTMLFile_AMS_Sequence_Summary(ReportHtml objHtmlWriter,
                                                      HtmlTable objHtmlTable,
                                                      HtmlColumn objHtmlColumn)
        {
            try
            {
                //Create table and define no of Headers
                objHtmlTable = new HtmlTable("AMS Summary", iTab6Col1, 1, 0, 2, "");

                //Prepare Header
                List<HtmlColumn> listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("AMS Name", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("AMS Start", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("AMS Stop", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("AMS Status", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Child AMS Count", 80, 0, false, HorizontalAlign.Left,
                                                System.Drawing.Color.Empty, 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                // Read once into a local, so every iteration works from the same list reference.
                List<NorveVo.AMS_validation.AMSDetailsHTMLView> amsSeq = ModuleHelper.AMSSequence;
                for (int i = 0; i < amsSeq.Count; i++)
                {
                    listHtmlColumn = new List<HtmlColumn>();
                    // Name and status are rendered through DeclaredName, while the two indices and
                    // the child count go through ToString.
                    objHtmlColumn = new HtmlColumn(amsSeq[i].AMSName.DeclaredName(), 100, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    // Header cells are 80 wide, while these data cells are 100.
                    objHtmlColumn = new HtmlColumn(amsSeq[i].AMSStartIndex.ToString(), 100, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSeq[i].AMSStopIndex.ToString(), 100, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSeq[i].AMSStatus.DeclaredName(), 100, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(amsSeq[i].ChildAMSCout.ToString(), 100, 0, false,
                     HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> HTMLFile_AMS_Sequence_Summary -->>" + ex);
            }
        }

        /// <summary>
        /// Adds one results table per MOI, built entirely by GetMOITestResults from that MOI's test
        /// list, in the key order of ModuleHelper.AllMoiTestList. With IsPAcketHTML set, only the
        /// table for MOIName is added.
        /// </summary>
        public void HTMLFile_Result_Summary(ReportHtml objHtmlWriter,
                                                      HtmlTable objHtmlTable,
                                                      HtmlColumn objHtmlColumn, PDAppMode MOIName = PDAppMode.PDMODULE_DEVICE_VALIDATION, bool IsPAcketHTML = false)
        {
            try
            {
                foreach (PDAppMode item_MOI in ModuleHelper.AllMoiTestList.Keys)
                {
                    if (IsPAcketHTML)
                    {
                        if (item_MOI != MOIName)
                            continue;
                    }
                    List<TestCaseHelper.TestCaseDetails> alltestslist = ModuleHelper.AllMoiTestList[item_MOI];
                    HtmlTable htmlTable = GetMOITestResults(item_MOI, alltestslist);
                    // Each table goes to the writer as soon as it is built, so if a later MOI
                    // throws, the tables for earlier MOIs stay in the report.
                    objHtmlWriter.AddTable(htmlTable);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> HTMLFile_Result_Summary() -->> " + ex);
            }
        }

        /// <summary>
        /// For each MOI, or only MOIName when IsPAcketHTML is true, passes its test list, a packet
        /// file name and the writer to GetDetailedComplianceTestResult.
        /// </summary>
        public void HTMLFile_Detailed_Test_Result_Summary(ReportHtml objHtmlWriter, string folderLocation, PDAppMode MOIName = PDAppMode.PDMODULE_DEVICE_VALIDATION, bool IsPAcketHTML = false)
        {
            try
            {
                foreach (PDAppMode item_MOI in ModuleHelper.AllMoiTestList.Keys)
                {
                    if (IsPAcketHTML)
                    {
                        if (item_MOI != MOIName)
                            continue;
                    }
                    List<TestCaseHelper.TestCaseDetails> alltestslist = ModuleHelper.AllMoiTestList[item_MOI];
                    // The name differs between MOIs only through the keyword, and the class-level
                    // currentTimeStamp is shared by all of them. For example, keyword "K" and
                    // timestamp "T" give ".\K_Packet_ListT.html", a path relative to the working
                    // directory.
                    string keyword = GetKeywordForMOIName(item_MOI);
                    string strFilePackets = ".\\" + keyword + "_Packet_List" + currentTimeStamp + ".html";
                    GetDetailedComplianceTestResult(item_MOI, alltestslist, strFilePackets, objHtmlWriter);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> HTMLFile_Detailed_Test_Result_Summary() -->> " + ex);
            }
        }



        /// <summary>
        /// Create packets table
        /// </summary>
        /// <param name="list"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="rowno"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="objHtmlTable"></param>
        public void IteratePacketList(ArrayList list, List<HtmlColumn> listHtmlColumn,
                                      ref int rowno, HtmlColumn objHtmlColumn, HtmlTable objHtmlTable)
        {
            // Turns one packet record, an ArrayList of fields, into a row of the packet table.
            // Records with more than 12 entries become a numbered eleven-cell row and advance
            // rowno. Records with 2 to 12 entries become a single-cell row with a link, and
            // records with 0 or 1 entries add nothing. rowno is passed by ref, so numbering
            // continues across calls on the same table.
            try
            {
                string absValStr;
                int intVal;
                double dblRefStart = 0, dblrefStop = 0;
                /*find if range*/
                if (list.Count > 17)
                {
                    // TryParse leaves the value at 0 when the text does not parse; entries 16 and
                    // 17 are read only when the record has at least 18 entries.
                    double.TryParse(list[16].ToString(), out dblRefStart);
                    double.TryParse(list[17].ToString(), out dblrefStop);
                }
                // Nulls are replaced with "NA" in the caller's ArrayList itself, so the later
                // ToString calls never meet a null and the caller sees the replaced values
                // afterward.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null)
                    {
                        list[i] = "NA"; //Default value
                    }
                }
                // More than 12 entries guarantees that entries 0 through 12 exist, which covers
                // the highest entry read in this branch, entry 11.
                if (list.Count > 12)
                {
                    listHtmlColumn = new List<HtmlColumn>();
                    // The first cell is the running row number, written before it is incremented
                    // below.
                    objHtmlColumn = new HtmlColumn(rowno.ToString(), iTab6Col4, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    //6.3.2020 Added to covert ROle time to milliseconds
                    string timeval = list[6].ToString();
                    // Each "S" is turned into a space, the text is trimmed and then split on the
                    // dot into a whole part and a fraction. For example, "12.3456789S" gives the
                    // parts "12" and "3456789".
                    string[] parts = list[6].ToString().Replace("S", " ").Trim().Split('.');
                    string Temp = "";
                    // "000.##" pads each group to at least three digits, so 9 prints as "009"; the
                    // groups are integers, so the decimal part of the format never shows.
                    string strFormat = "000.##";
                    // If there is no dot, the fraction is not numeric, or the fraction is not 7 or
                    // 8 digits long, timeval keeps the raw text, including any trailing "S".
                    if (parts.Length >= 2)
                    {
                        absValStr = parts[0];
                        intVal = 0;
                        int absTimerLen = parts[1].Length;
                        if (int.TryParse(parts[1], out intVal))
                        {
                            if (absTimerLen == 7)
                            {
                                timeval = absValStr + "."
                                   + (intVal / 10000).ToString(strFormat) + "." +
                                   (intVal % 10000 / 10).ToString(strFormat) +
                                          "." +
                                          (intVal % 10000 % 10).ToString(strFormat);
                            }
                            else if (absTimerLen == 8)
                            {
                                timeval = absValStr + "."
                                   + (intVal / 100000).ToString(strFormat) + "." +
                                   (intVal % 100000 / 100).ToString(strFormat) +
                                          "." +
                                          (intVal % 100000 % 100).ToString(strFormat);
                            }

                        }

                    }

                    objHtmlColumn = new HtmlColumn(timeval, 200, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0); ;

                    listHtmlColumn.Add(objHtmlColumn);

                    //6.3.2020 Added to covert IACT role time to milliseconds
                    string timevalIACT = list[7].ToString();
                    // Entry 7 goes through the same conversion as entry 6 above; a change to one
                    // should be mirrored in the other so the two time columns stay consistent.
                    string[] partsIACT = list[7].ToString().Replace("S", " ").Trim().Split('.');

                    Temp = "";
                    strFormat = "000.##";
                    if (partsIACT.Length >= 2)
                    {
                        absValStr = partsIACT[0];
                        intVal = 0;
                        int absTimerLen = partsIACT[1].Length;
                        if (int.TryParse(partsIACT[1], out intVal))
                        {
                            if (absTimerLen == 7)
                            {
                                timevalIACT = absValStr + "."
                                   + (intVal / 10000).ToString(strFormat) + "." +
                                   (intVal % 10000 / 10).ToString(strFormat) +
                                          "." +
                                          (intVal % 10000 % 10).ToString(strFormat);
                            }
                            else if (absTimerLen == 8)
                            {
                                timevalIACT = absValStr + "."
                                   + (intVal / 100000).ToString(strFormat) + "." +
                                   (intVal % 100000 / 100).ToString(strFormat) +
                                          "." +
                                          (intVal % 100000 % 100).ToString(strFormat);
                            }

                        }

                    }

                    objHtmlColumn = new HtmlColumn(timevalIACT, 200, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0); ;

                    listHtmlColumn.Add(objHtmlColumn);

                    // The remaining cells follow the fixed order of entries 8, 4, 1, 2, 3, 5, 10
                    // and 11; entries 0, 9 and 12 onward do not appear in the row.
                    objHtmlColumn = new HtmlColumn(list[8].ToString(), iTab6Col4, 0, false,
    HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(list[4].ToString(), 150, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(list[1].ToString(), 120, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(list[2].ToString(), 150, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(list[3].ToString(), iTab6Col4, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(list[5].ToString(), 350, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(list[10].ToString(), 150, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn(list[11].ToString(), 350, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    // Where header rows pass -1 and "null" in the fifth and sixth positions, this
                    // row passes 1 and "Packet" plus its number, for example "Packet7".
                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", 1, "Packet" + rowno.ToString(), -1, false);
                    // Incremented only for full rows, so short link rows do not use up a number.
                    rowno = rowno + 1;
                }
                else if (list.Count > 1)
                {
                    // A short record is rendered as one cell: entry 4, a dash, entry 5, then a
                    // "(Back)" anchor. For example, entries "A" and "B" give "A - B" followed by
                    // an anchor named A that links to mFileName plus "#PKTA".
                    listHtmlColumn = new List<HtmlColumn>();
                    string strr = "";
                    string nameValue = "";
                    // With 4 or fewer entries, both strr and nameValue stay empty and the cell
                    // holds only the anchor; with exactly 5 entries the text ends after the dash.
                    if (list.Count > 4)
                    {
                        strr = list[4]?.ToString() + " - ";
                        nameValue = list[4].ToString();

                    }
                    if (list.Count > 5)
                        strr += list[5].ToString();
                    // The href joins the class-level mFileName, "#PKT" and the same value that is
                    // used as the anchor's name.
                    strr = strr + " <a style=\"FONT-SIZE: 10pt;FONT-WEIGHT: bold; \"  name= " + nameValue + " href=" + mFileName + "#PKT" + nameValue + ">(Back) </a> ";
                    objHtmlColumn = new HtmlColumn(strr, 100, 0, false,
                        HorizontalAlign.Left, System.Drawing.Color.Empty, 0);
                    listHtmlColumn.Add(objHtmlColumn);
                    // Passes 10 and true in the last two positions, where the numbered rows pass
                    // -1 and false.
                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", 10, true);
                }
            }
            catch (Exception ex)
            {
                // Errors, including a failing ToString on an entry, are logged here. If the error
                // occurs before AddTableRow, the row is skipped and rowno is left unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BRIVATRA_Report_Module -->> IteratePacketList -->> " + ex);
            }
        }

    }
}
