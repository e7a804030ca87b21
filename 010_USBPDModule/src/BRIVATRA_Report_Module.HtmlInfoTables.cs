/*
 * Builds the fixed sections of an HTML test report: it clears the report folder, then fills
 * label/value tables for device identity, test details, controller and instrument properties with
 * run time, and product capabilities. Each table method builds its rows as lists of HtmlColumn
 * cells and adds each row with AddTableRow. It then hands the finished table to the shared
 * ReportHtml writer with AddTable. Identity and test fields come from a PropertyBag, and a
 * ModuleHelper value is used instead when the bag entry is null or empty. A failure in a table
 * method is logged to the framework debug logger, and that table is then not added to the writer.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {

        /// <summary>
        /// Removes the top-level files from the report folder, or creates the folder when it is
        /// absent, so a new report starts without files from an earlier run. Subfolders and their
        /// contents are left in place. Any exception, for example from a file still open elsewhere,
        /// stops the deletion at that file and is swallowed with no log entry, so the remaining
        /// files stay.
        /// </summary>
        public void HTMLReportClear_CurrentReportFolder()
        {
            try
            {
                if (Directory.Exists(ModuleHelper.CurrentReportFolder))
                {
                    DirectoryInfo directory = new DirectoryInfo(ModuleHelper.CurrentReportFolder);
                    foreach (FileInfo file in directory.GetFiles())
                        file.Delete();
                }
                else
                {
                    // On either branch the folder exists after this call, unless creating it
                    // throws.
                    Directory.CreateDirectory(ModuleHelper.CurrentReportFolder);
                }

            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Fills a table the caller supplies with three label/value rows for manufacturer, model
        /// number and serial number, then adds it to the writer. Unlike the other table methods it
        /// does not create its own table, and the first row's label cell is the caller's
        /// objHtmlColumn. The caller must therefore create both the table and that label column
        /// before calling.
        /// </summary>
        public void HTMLFile_DUTInfo_Table(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn)
        {
            try
            {
                // The caller's label column goes in first, so the caller's own list object ends up
                // holding the first row; later rows use fresh lists.
                listHtmlColumn.Add(objHtmlColumn);
                // A non-empty bag value wins; a null or empty entry falls back to the ModuleHelper
                // default. For example, a bag Manufacturer of "" puts ModuleHelper.Manufacturer in
                // the cell. A value made only of spaces counts as present and is shown as it is.
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.Manufacturer.DeclaredName())) ?
                  new HtmlColumn(objPropBag.GetValue(PropertyItem.Manufacturer.DeclaredName()), iTab123Col2)
                  : new HtmlColumn(ModuleHelper.Manufacturer, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);


                objHtmlTable.AddTableRow(listHtmlColumn);

                // A fresh list for each row keeps its cells apart from the list already handed to
                // AddTableRow.
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Model Number", 300);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ModelNumber.DeclaredName())) ?
                  new HtmlColumn(objPropBag.GetValue(PropertyItem.ModelNumber.DeclaredName()), iTab123Col2)
                  : new HtmlColumn(ModuleHelper.ModelNumber, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);


                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Serial Number", 300);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.SerialNumber.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.SerialNumber.DeclaredName()), iTab123Col2)
                    : new HtmlColumn(ModuleHelper.RG_SerialNumber, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);


                objHtmlTable.AddTableRow(listHtmlColumn);

                // The table reaches the writer only after all three rows are built; an exception
                // earlier skips this step and is logged by the catch below.
                objHtmlWriter.AddTable(objHtmlTable);
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_DUTInfo_Table() -->> " + ex, DebLogIdentifier.None);
            }


        }

        /// <summary>
        /// Builds a new "Test Information" table with rows for test lab, tester, remarks and test
        /// time. The table, list and column arguments are overwritten before use, so the caller's
        /// objects are left untouched. Only the property bag, the writer and timeStamp affect the
        /// output.
        /// </summary>
        public void HTMLFile_TestInfo_Table(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, string timeStamp)
        {

            try
            {
             
                objHtmlTable = new HtmlTable("Test Information", 0, 1, 0, 2, "");

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Test Lab", 300);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ReportInputTestLab.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ReportInputTestLab.DeclaredName()), iTab123Col2)
                    : new HtmlColumn(ModuleHelper.TestLab, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);


                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn(CommonReportEnums.Tester.DeclaredName(), 300);
                listHtmlColumn.Add(objHtmlColumn);
                // The tester row reads the bag's test-engineer entry. When that entry is present,
                // its cell gets 300 as the second argument; the ModuleHelper.TestEngineer fallback
                // gets iTab123Col2.
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ReportInputTestEngineer.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ReportInputTestEngineer.DeclaredName()), 300)
                   : new HtmlColumn(ModuleHelper.TestEngineer, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);


                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Remarks", 300);
                listHtmlColumn.Add(objHtmlColumn);
             
                objHtmlColumn = !string.IsNullOrEmpty(objPropBag.GetValue(PropertyItem.ReportInputRemarks.DeclaredName())) ?
                    new HtmlColumn(objPropBag.GetValue(PropertyItem.ReportInputRemarks.DeclaredName()), iTab123Col2)
                    : new HtmlColumn(ModuleHelper.Remarks, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);
            

                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn(CommonReportEnums.TestTime.DeclaredName(), 300);
                listHtmlColumn.Add(objHtmlColumn);
                // timeStamp is written as given, with no formatting or empty check here.
                objHtmlColumn = new HtmlColumn(timeStamp, iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlTable.AddTableRow(listHtmlColumn);
                
                objHtmlWriter.AddTable(objHtmlTable);
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_TestInfo_Table() -->> " + ex, DebLogIdentifier.None);
            }

        }

        /// <summary>
        /// Builds the "Controller and Instrument Information" table from the results-keeper table
        /// named "PropertyListAfterTestRun", one report row per stored row, then appends an
        /// execution-time row. As a side effect it stamps ModuleHelper.dTestStopExeTime with the
        /// current time. The reported duration therefore runs from the recorded start time up to
        /// the moment this method runs. The incoming table, list and column arguments are replaced,
        /// and timeStamp is not read.
        /// </summary>
        public void HTMLFile_Controller_Instrument_Table(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, string timeStamp)
        {
            try
            {
                objHtmlTable = new HtmlTable("Controller and Instrument Information", 0, 1, 0, 2, "");

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Parameter", 300);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Value", iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);

                objHtmlTable.AddTableRow(listHtmlColumn, true);

                // The result is stored in the class field propTable, so it stays set after this
                // method returns.
                propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                long m_totalRows = 0;

                // When the table is missing, the row count stays 0 and the loop is skipped, so
                // only the title row and the execution-time row are written.
                if (propTable != null)
                    m_totalRows = propTable.GetTotalRows();
                for (int iCounter = 0; iCounter < m_totalRows; iCounter++)
                {
                    if (propTable != null)
                    {
                        // Each stored row is read by position: index 1 is the parameter label and
                        // index 2 is its value; index 0 is not shown.
                        ArrayList row = propTable.GetTableRow(iCounter);
                        if (row != null)
                        {
                            listHtmlColumn = new List<HtmlColumn>();
                            // If a row has fewer than two entries, objHtmlColumn is not replaced.
                            // The column object from the previous step is then added again as the
                            // label: the last value cell, or the "Value" title cell on the first
                            // row.
                            if (row.Count > 1)
                                objHtmlColumn = new HtmlColumn(row[1].ToString(), 300);

                            listHtmlColumn.Add(objHtmlColumn);

                            // A row with exactly two entries gets a label cell only.
                            if (row.Count > 2)
                            {
                                // The match on "VIF info" is exact, case included. That value is
                                // drawn in red and left-aligned through the longer HtmlColumn
                                // constructor; every other value uses the plain two-argument form.
                                if (row[1].ToString() == "VIF info")
                                    objHtmlColumn = new HtmlColumn(row[2].ToString(), iTab123Col2, 0, true, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, System.Drawing.Color.Red);
                                else
                                    objHtmlColumn = new HtmlColumn(row[2].ToString(), iTab123Col2);
                                listHtmlColumn.Add(objHtmlColumn);
                            }

                            objHtmlTable.AddTableRow(listHtmlColumn);
                        }

                    }
                }

                ModuleHelper.dTestStopExeTime = DateTime.Now;
                // The stop time is logged at DebugModeType.Error, the same level used for the
                // failures in this file.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "StopTime Exec :" + DateTime.Now.ToString(), DebLogIdentifier.None);
                // Example: a start of 10:00:00 and a stop of 10:02:50 give a TotalMinutes of 2.83,
                // which the int cast below truncates to 2. A run shorter than a minute shows 0.
                TimeSpan testExeTime = ModuleHelper.dTestStopExeTime - ModuleHelper.dTestStartExeTime;

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Execution Time(In Minutes)", 300);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(((int)testExeTime.TotalMinutes).ToString(), iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);
                objHtmlWriter.AddTable(objHtmlTable);


            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_Controller_Instrument_Table() -->> " + ex, DebLogIdentifier.None);
            }


        }


        /// <summary>
        /// Builds the "Product Capabilities" table with three columns: the parameter name, the
        /// value from the vendor info file and the value from GetCapabilities. Rows from
        /// deviceupdatelist come first, then the rows returned by UpdateType_Cinfo, each in list
        /// order. A null deviceupdatelist throws inside the loop, so the error is logged and the
        /// table is never added to the writer.
        /// </summary>
        public void HTMLFile_ProductCaps_Table(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, List<PD_ReportDataRowInfo> deviceupdatelist)
        {

            try
            {
              
                objHtmlTable = new HtmlTable("Product Capabilities", 0, 1, 0, 2, "");
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Parameter", 300);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("VendorInfoFile", 200);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("GetCapabilities", 200);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn, true);

                // ADDING TABLE UPDATES
                List<PD_ReportDataRowInfo> Ctableupdatelist = UpdateType_Cinfo();

                // The second list is fetched before any device row is added. If UpdateType_Cinfo
                // throws, no rows are written and the table is dropped.
                foreach (PD_ReportDataRowInfo row in deviceupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();

                    objHtmlColumn = new HtmlColumn(row.strParamName, 300);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamVIfile, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamProdCap, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlTable.AddTableRow(listHtmlColumn);
                }

                // The UpdateType_Cinfo rows follow the device rows in the same three-cell layout.
                foreach (PD_ReportDataRowInfo row in Ctableupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();

                    objHtmlColumn = new HtmlColumn(row.strParamName, 300);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamVIfile, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamProdCap, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlTable.AddTableRow(listHtmlColumn);
                }

                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_ProductCaps_Table() -->> " + ex, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// NEW HTMLFile_ProductCaps_Table that records products and other data(3 col) based on static data table
        /// </summary>
        public void HTMLFile_ProductCaps_Table_FromList(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, List<PD_ReportDataRowInfo> deviceupdatelist)
        {
            // Same layout as HTMLFile_ProductCaps_Table, but the second block of rows comes from
            // UpdateDeviceinfo_NewFromList_StaticElement, and the title carries a trailing space.
            // Here the device rows are built before the second list is fetched, so a failure in
            // that call still drops the whole table.
            try
            {
                // build the actual page

                // create table and headers for the Product Capabilities Table
                objHtmlTable = new HtmlTable("Product Capabilities ", 0, 1, 0, 2, "");
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Parameter", 300);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("VendorInfoFile", 200);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("GetCapabilities", 200);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn, true);

                // populate attached device table
                foreach (PD_ReportDataRowInfo row in deviceupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();

                    objHtmlColumn = new HtmlColumn(row.strParamName, 300);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamVIfile, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamProdCap, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlTable.AddTableRow(listHtmlColumn);
                }

                // Reassigning the parameter changes only the local reference; the caller's list is
                // neither replaced nor modified.
                deviceupdatelist = UpdateDeviceinfo_NewFromList_StaticElement();

                foreach (PD_ReportDataRowInfo row in deviceupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();

                    objHtmlColumn = new HtmlColumn(row.strParamName, 300);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamVIfile, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(row.strParamProdCap, 200);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlTable.AddTableRow(listHtmlColumn);
                }

                // A null list from either source throws inside its loop and skips this call, so
                // the table is added only when both lists were read in full.
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module -->> HTMLFile_ProductCaps_Table_FromList() -->> " + ex, DebLogIdentifier.None);
            }
        }

    }

}
