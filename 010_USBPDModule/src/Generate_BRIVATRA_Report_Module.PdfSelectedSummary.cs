/*
 * Builds and signs a landscape PDF report of the selected USB PD test cases for the current run
 * and writes it into the given folder. One method walks a fixed order: the header and title, DUT
 * and test information, environment and per-mode information tables, an optional capability
 * comparison table, and then one section for each test mode that has selected tests. All content
 * comes from shared static state on ModuleHelper and from the host's property bag, so earlier
 * setup and test steps must fill these before the method is called. Every section is appended to a
 * single ReportModule_PDF writer, which is saved only at the end. Signing follows only a
 * successful save, and any exception is logged and ends the report.
 */
#define TITLE_NAME_NEW_
#define FRAMEWORK_DATA_
using AppFrameWork;
using Brivatra.Report.SignLib;
using NorveVo;
using SelvaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Linq;
using TestCaseHelper;
using System.IO;
using CalibLibrary;
using System.Text.RegularExpressions;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Generate PDF.
        /// </summary>
        /// <param name="folderLocation"></param>
        public void GeneratePDF_Summary_Selected_TestCases(string folderLocation)
        {
            // Any exception thrown below goes to the catch at the end and is logged there. Saving
            // is the last step, so a failure before it writes no report.
            try
            {
                // The same yyyy_MM_dd string is used in the file name and as the Date value in the
                // Test Information block. Underscores keep path-illegal characters such as '/' out
                // of the name.
                string date = DateTime.Now.ToString("yyyy_MM_dd");

                // Refreshes the shared propTable field with the results keeper's table named
                // PropertyListAfterTestRun.
                propTable = FWAppObj.FWHost.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                // The manufacturer, model and serial fields are cleaned of special characters in
                // place, so these shared fields hold the cleaned text from now on.
                StrManufactureTxt = ModuleHelper.RemoveSpecialCharacters(StrManufactureTxt);
                StrModalNoTxt = ModuleHelper.RemoveSpecialCharacters(StrModalNoTxt);
                StrSerialNoTxt = ModuleHelper.RemoveSpecialCharacters(StrSerialNoTxt);

                // Example: folderLocation D:\Out with RunCount 3 gives
                // D:\Out\BRIVATRA_USB_PD_Report_Run_3_<yyyy_MM_dd>.pdf. A backslash is always
                // inserted, so folderLocation is expected without a trailing one. The same run
                // count on the same day gives the same name.
                var saveFilePath = folderLocation + @"\BRIVATRA_USB_PD_Report_Run_" + ModuleHelper.RunCount.ToString() + "_" + date + ".pdf";

                // One writer collects every section in the order it is added, and nothing reaches
                // disk until SaveReportToFile at the end. Landscape orientation gives the wide
                // result and power tables room.
                ReportModule_PDF objPdfWriter = new ReportModule_PDF(FWAppObj.FWHost, MigraDocCore.DocumentObjectModel.Orientation.Landscape);

                // The title is computed once and used twice: in the page header and as the large
                // centred heading below.
                string StrHeaderTitle = GetRunReportTitle(false);

                HeaderInfo objHeaderInfo = new HeaderInfo(StrHeaderTitle, true);
                // The left header image is read as BRIVATRA_Logo.png from the host's temp folder.
                // The right image is left empty.
                objHeaderInfo.ImagePathLeft = FWAppObj.FWHost.TempFilePath + "BRIVATRA_Logo.png";
                objHeaderInfo.ImagePathRight = "";
                // The footer names the application and the host's version in parentheses.
                objHeaderInfo.FooterText = "This report is generated using " + ModuleHelper.AppName + " ( Version: " + FWAppObj.FWHost.AppVersion + ")";
                // The header shows the long date and time of generation, while the Date row
                // further down uses the compact yyyy_MM_dd form.
                objHeaderInfo.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
                objPdfWriter.AddHeaderInfo(objHeaderInfo);

                // This format is used only for the title heading: 17 pt, bold, single underline,
                // centred. Later subtitles are added without a format argument.
                MigraDocCore.DocumentObjectModel.ParagraphFormat paraf = new MigraDocCore.DocumentObjectModel.ParagraphFormat();
                paraf.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
                paraf.Font.Bold = true;
                paraf.Font.Size = 17;
                paraf.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
                // The empty lines before and after the heading are only vertical spacing.
                objPdfWriter.AddEmptyLine();
                objPdfWriter.AddEmptyLine();
                objPdfWriter.Add_SubTitle(StrHeaderTitle, paraf);
                objPdfWriter.AddEmptyLine();

                objPdfWriter.AddEmptyLine();

                // The noise board revision text is printed only when the check returns true.
                bool bNoiseBoardStatus = ModuleHelper.NoiseBoardRevCheckReport();
                if (bNoiseBoardStatus)
                {
                    objPdfWriter.Add_SubTitle(ModuleHelper.NoiseBoardRevCheck());
                }

                // Only PDMOISPEED adds an extra description block at this point. Other modes add
                // nothing, as UpdateInformationHeaderMOI_Pdf below shows.
                PDAppMode currMOI = FWAppObj.FWHost.AppdModePD;
                UpdateInformationHeaderMOI_Pdf(objPdfWriter, currMOI);

                // The bag supplies the report inputs, the serial number and the VIF and DUT
                // properties read below.
                PropertyBag objPropertyBag = FWAppObj.FWHost.PropertyBag;

                /**************************************************************************************************************************************************************/

                // As in the HTML report: the browser's report inputs (PostUpdateReportInputs) when given, else the engine's values.
                Func<PropertyItem, string, string> reportInput = (item, engineValue) =>
                    string.IsNullOrEmpty(objPropertyBag.GetValue(item.DeclaredName())) ? engineValue : objPropertyBag.GetValue(item.DeclaredName());
                // Manufacturer and model go through reportInput, but the serial number is read
                // straight from the property bag with no engine fallback. An empty bag value
                // therefore prints an empty cell.
                objPdfWriter.Add_SubTitle("DUT Information");
                objPdfWriter.Add_ParameterValuePair("Manufacturer", reportInput(PropertyItem.ReportInputManufacturer, ModuleHelper.Manufacturer));
                objPdfWriter.Add_ParameterValuePair("Model", reportInput(PropertyItem.ReportInputModelNumber, ModuleHelper.ModelNumber));
                objPdfWriter.Add_ParameterValuePair("Serial No.", objPropertyBag.GetValue(PropertyItem.SerialNumber.DeclaredName()));
                objPdfWriter.AddEmptyLine();

                objPdfWriter.Add_SubTitle("Test Information");
                objPdfWriter.Add_ParameterValuePair("Test Lab", reportInput(PropertyItem.ReportInputTestLab, ModuleHelper.TestLab));
                // The engineer label comes from the enum's declared name, not from a literal
                // string.
                objPdfWriter.Add_ParameterValuePair(CommonReportEnums.TestEngineer.DeclaredName(), reportInput(PropertyItem.ReportInputTestEngineer, ModuleHelper.TestEngineer));
                objPdfWriter.Add_ParameterValuePair("Remarks", reportInput(PropertyItem.ReportInputRemarks, ModuleHelper.Remarks));
                // Date is the yyyy_MM_dd string computed at the start, so it matches the date in
                // the file name.
                objPdfWriter.Add_ParameterValuePair("Date", date);
                objPdfWriter.AddEmptyLine();
                objPdfWriter.AddEmptyLine();

                /**************************************************************************************************************************************************************/

                List<TestCaseDetails> MOI_RunList;

                bool bSelection = true;

                ArrayList arrlst = new ArrayList();

                //add tester info capability data
                ReportTable objReporttable = new ReportTable();
                // Environment table: one Parameter/Value row for each entry in _TesterInfoStore,
                // in store order, with widths 30 and 70. The entry's isMismatch flag does not
                // change how its row is shown.
                objReporttable.TableHeader = "Environment Information";//Tab-2
                objReporttable.TableHeadingRequired = true;
                objReporttable.AddHeader("Parameter", 30);
                objReporttable.AddHeader("Value", 70);

                bool isVifLoaded = false;
                bool.TryParse(objPropertyBag.GetValue(PropertyItem.IsVIFLoaded.DeclaredName()), out isVifLoaded);
                string dutInfo = objPropertyBag.GetValue(PropertyItem.DUT_Information.DeclaredName());
                var RowData = new List<string>();

                for (int index = 0; index < ModuleHelper._TesterInfoStore.Count; index++)
                {
                    string param = ModuleHelper._TesterInfoStore[index].param;
                    string value = ModuleHelper._TesterInfoStore[index].value;
                    bool flag = ModuleHelper._TesterInfoStore[index].isMismatch;
                    RowData = new List<string>();
                    RowData.Add(param);
                    RowData.Add(value);
                    objReporttable.AddTableRow(RowData);
                }
                objPdfWriter.AddReportTable(objReporttable, true);

                // add Moi information
                objReporttable = new ReportTable();
                // Each mode in MOIsInfoStore gets its own table, titled with the key's enum
                // description plus " Information". Every key/value pair of that mode becomes one
                // Parameter/Value row, in enumeration order.
                foreach (var item in ModuleHelper.MOIsInfoStore)
                {
                    objReporttable = new ReportTable();
                    objReporttable.TableHeader = EnumHelper.GetEnumDescription(item.Key) + " Information";//Tab-2
                    objReporttable.TableHeadingRequired = true;
                    objReporttable.AddHeader("Parameter", 30);
                    objReporttable.AddHeader("Value", 70);

                    foreach (var element in item.Value)
                    {
                        RowData = new List<string>();
                        RowData.Add(element.Key);
                        RowData.Add(element.Value);
                        objReporttable.AddTableRow(RowData);
                    }
                    objPdfWriter.AddReportTable(objReporttable, true);
                }

                    
                // The capability comparison and the mode results start on a new page after the
                // information tables.
                objPdfWriter.StartNewPage();

                // The comparison table is built when a vendor info file is loaded or capabilities
                // were read from the device. With neither, the whole table is left out.
                if (ModuleHelper.IsVIFLoaded || ModuleHelper.IsGetCapsDone)
                {
                    ReportTable objreppartableVendorInfo = new ReportTable();
                    objreppartableVendorInfo.TableHeader = "Device Info Capabilities";
                    objreppartableVendorInfo.TableHeadingRequired = true;
                    // Three columns: the parameter name, the value from the vendor info file and
                    // the value from Get Capabilities, with widths iTab6Col1, 25 and 25.
                    objreppartableVendorInfo.AddHeader("Parameter", iTab6Col1);
                    objreppartableVendorInfo.AddHeader("Vendor Info File", 25);
                    objreppartableVendorInfo.AddHeader("Get Capabilities", 25);

                    List<PD_ReportDataRowInfo> Vendorcapslst = new List<PD_ReportDataRowInfo>();
                    // Rows come in a fixed order: static elements, source PDOs, sink PDOs, then
                    // SIVD PDOs. The table keeps that order, except that mismatches are moved to
                    // the end.
                    Vendorcapslst.AddRange(UpdateDeviceinfo_NewFromList_StaticElement());
                    Vendorcapslst.AddRange(SourcePDO_UpdateDeviceinfo_NewFromList());
                    Vendorcapslst.AddRange(SinkPDO_UpdateDeviceinfo_NewFromList());
                    Vendorcapslst.AddRange(SIVD_PDO_UpdateDeviceinfo_NewFromList());

                    var MmLst = new List<List<string>>();

                    for (int i = 0; i < Vendorcapslst.Count; i++)
                    {
                        List<string> rowList = new List<string>();
                        rowList.Add(Vendorcapslst[i].strParamName);
                        rowList.Add(Vendorcapslst[i].strParamVIfile);
                        rowList.Add(Vendorcapslst[i].strParamProdCap);

                        //venodorInfoStatusCheck
                        string Err_present = "0";
                        // Both sides are normalised before the comparison, so hex notation, a note
                        // in parentheses and leading zeros do not count as differences. Example:
                        // '0x0005 (5V)' lowercases to '0x0005 (5v)', becomes '0005 (5v)' once '0x'
                        // is removed, is cut at '(' to '0005 ', trimmed to '0005', and stripped of
                        // leading zeros to '5'.
                        string vifValue = Vendorcapslst[i].strParamVIfile.ToLower();
                        string productCapValue = Vendorcapslst[i].strParamProdCap.ToLower();
                        if (vifValue.Contains("0x") || vifValue.Contains("0X"))
                        {
                            vifValue = vifValue.Replace("0x", "");

                            if (vifValue.Contains("("))
                            {
                                int point = vifValue.IndexOf('(');
                                vifValue = vifValue.Remove(point);
                            }
                            vifValue = vifValue.Trim();
                            // An all-zero hex value such as '0x0000' strips to an empty string,
                            // and so does a plain '0', so the two compare equal.
                            vifValue = vifValue.TrimStart(new char[] { '0' });
                        }
                        else
                            vifValue = vifValue.TrimStart(new char[] { '0' });
                        
                        //for 2nd string 
                        if (productCapValue.Contains("0x")) 
                        {
                            // The Get Capabilities value goes through the same steps as the vendor
                            // file value, so '0x5' and '0x0005 (5V)' both end as '5'.
                            productCapValue = productCapValue.Replace("0x", "");
                            if (productCapValue.Contains("("))
                            {
                                int point = productCapValue.IndexOf('(');
                                productCapValue = productCapValue.Remove(point);
                            }
                            productCapValue = productCapValue.Trim();
                            productCapValue = productCapValue.TrimStart(new char[] { '0' });
                        }
                        else
                            productCapValue = productCapValue.TrimStart(new char[] { '0' });
                        
                        // When either side is empty, '-' or 'none' in any letter case, no
                        // comparison is made and the row is shown in place. These checks look at
                        // the original cell text (rowList), not at the normalised values.
                        if (((rowList[2].ToUpper() == "NONE") || (rowList[2] == "") || (rowList[2] == "-")) || ((rowList[1].ToUpper() == "NONE") || (rowList[1] == "") || (rowList[1] == "-")))
                        {
                            objreppartableVendorInfo.AddTableRow(rowList);
                            rowList.Add(Err_present);
                        }
                        else if (vifValue == productCapValue)
                        {
                            // Equal normalised values keep the row in its original position,
                            // marked '0'.
                            objreppartableVendorInfo.AddTableRow(rowList);
                            rowList.Add(Err_present);
                        }
                        else
                        {
                            // A row whose values differ is held back in MmLst instead of being
                            // added now, so all such rows can be grouped at the bottom of the
                            // table.
                            Err_present = "1";
                            rowList.Add(Err_present);
                            MmLst.Add(rowList);
                        }
                    }
                    // When at least one mismatch exists, a blank row and a 'Filtered mismatches'
                    // label row come first, then the held rows in their original order. Without
                    // mismatches the table ends with the last matched row.
                    if (MmLst.Count > 0)
                    {
                        List<string> emptyLineRow = new List<string>() { "", "", "", "" };
                        List<string> Filter = new List<string>() { "Filtered mismatches", "", "", "" };
                        objreppartableVendorInfo.AddTableRow(emptyLineRow);
                        objreppartableVendorInfo.AddTableRow(Filter);
                        for (int i = 0; i < MmLst.Count; i++)
                        {
                            objreppartableVendorInfo.AddTableRow(MmLst[i]);
                        }
                    }

                    // The finished comparison table is added once, after all rows and the filtered
                    // section are in place.
                    objPdfWriter.AddReportTable(objreppartableVendorInfo, true);
                }
                 

                
                /**************************************************************************************************************************************************************/

                MOI_RunList = new List<TestCaseDetails>();
                // One pass per test mode in AllMoiTestList, in the dictionary's key order.
                // MOI_RunList is rebound to each mode's full test list.
                foreach (var key in ModuleHelper.AllMoiTestList.Keys)
                {
                    MOI_RunList = ModuleHelper.AllMoiTestList[key];

                    // A mode for which IsMOI_Selected returns false produces no section at all,
                    // not even an empty table.
                    if (IsMOI_Selected(MOI_RunList))
                    {
                        //gather all the selected Test 
                        List<TestCaseDetails> Selected_MOI_RunList = new List<TestCaseDetails>();
                        // Keeps only the tests flagged IsSelected, in list order. The rest of this
                        // section reads only this filtered list.
                        for (int ii = 0; ii < MOI_RunList.Count; ii++)
                        {
                            if (MOI_RunList[ii].IsSelected)
                                Selected_MOI_RunList.Add(MOI_RunList[ii]);

                        }

                        PDAppMode currPDMode = key;

                        // The mapping summary table is built only for PDMOIPD2, and it comes
                        // before that mode's detailed results.
                        if (currPDMode == PDAppMode.PDMOIPD2)    // PD3.0
                        {
                            ReportTable objrepPCSumtable = new ReportTable();
                            objrepPCSumtable.TableHeader = "USB-IF High Level Mapping Summary:";
                            objrepPCSumtable.TableHeadingRequired = true;
                            objrepPCSumtable.AddHeader("Sl No", 4);
                            objrepPCSumtable.AddHeader("Test Category", 20);
                            objrepPCSumtable.AddHeader("Test Group Description", iTab6Col1);
                            objrepPCSumtable.AddHeader("Test Result", 26);

                            int iS_CableRes = 0;
                            int iE_CableRes = 0;

                            // For a cable DUT, each selected test becomes one summary row with a
                            // running serial number, its test ID, its display name and its own
                            // result.
                            if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                            {
                                int slno = 1;
                                for (int j = 0; j < Selected_MOI_RunList.Count; j++)
                                {
                                    var RowdataLst = new List<string>();
                                    RowdataLst.Add(slno.ToString());
                                    RowdataLst.Add(Selected_MOI_RunList[j].TestId);
                                    RowdataLst.Add(Selected_MOI_RunList[j].DisplayName);
                                    RowdataLst.Add(Selected_MOI_RunList[j].TestResultObject.TestResult.DeclaredName());
                                    objrepPCSumtable.AddTableRow(RowdataLst);
                                    slno++;
                                }
                            }
                            else
                            {
                                iS_CableRes = 4;   // Test Group PD8 after PD4 have to SKIP for Port-Partner validation
                                // For other DUT types the rows come from ComplTestGrpList, from
                                // index 4 to its end. Example: with 10 groups, extra is 6 and
                                // groupIndex visits 4 through 9. With 4 or fewer groups, extra is
                                // zero or negative, the loop does not run and the table has only
                                // headers.
                                iE_CableRes = ModuleHelper.ComplTestGrpList.Count;
                                int slno = 1;
                                // groupIndex walks the group list in step with j, so j counts rows and groupIndex
                                // is the group index.
                                int groupIndex = iS_CableRes;
                                int extra = iE_CableRes - iS_CableRes;
                                for (int j = 0; j < extra; j++)
                                {
                                    var RowdataLst = new List<string>();
                                    var srno = slno.ToString();
                                    string Testcategory = ModuleHelper.ComplTestGrpList[groupIndex].TestgrpDisplayName;
                                    string TestgrpDesc = ModuleHelper.ComplTestGrpList[groupIndex].TestNameDesc;
                                    string strTestResult = "";
                                    // First pass: a group whose test list contains any selected
                                    // test, matched by TestCaseEnum, is marked NotRun. A group
                                    // with no selected test keeps an empty result.
                                    if (ModuleHelper.ComplTestGrpList[groupIndex].TestList.Count != 0)
                                    {
                                        for (int k = 0; k < ModuleHelper.ComplTestGrpList[groupIndex].TestList.Count; k++)
                                        {
                                            for (int notrun = 0; notrun < Selected_MOI_RunList.Count; notrun++)
                                            {
                                                if (ModuleHelper.ComplTestGrpList[groupIndex].TestList[k].TestCaseEnum == Selected_MOI_RunList[notrun].TestCaseEnum)
                                                {
                                                    strTestResult = TestResult.NotRun.DeclaredName();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Second pass, only for marked groups: a matching selected
                                    // test whose result is NA, NS or Paused replaces NotRun. The
                                    // break ends only the inner search, so the last group entry
                                    // with such a result wins. Example: group tests A (NA) and B
                                    // (Paused) give Paused. Any other result leaves NotRun in the
                                    // column.
                                    if (strTestResult != "")
                                    {
                                        for (int k = 0; k < ModuleHelper.ComplTestGrpList[groupIndex].TestList.Count; k++)
                                        {
                                            for (int result = 0; result < Selected_MOI_RunList.Count; result++)
                                            {
                                                if (ModuleHelper.ComplTestGrpList[groupIndex].TestList[k].TestCaseEnum == Selected_MOI_RunList[result].TestCaseEnum)
                                                {
                                                    if ((Selected_MOI_RunList[result].TestResultObject.TestResult == TestResult.NA || Selected_MOI_RunList[result].TestResultObject.TestResult == TestResult.NS) || Selected_MOI_RunList[result].TestResultObject.TestResult == TestResult.Paused)
                                                    {
                                                        strTestResult = Selected_MOI_RunList[result].TestResultObject.TestResult.DeclaredName();
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Only groups with a result get a row. The serial number
                                    // therefore counts shown rows, while groupIndex advances for
                                    // every group.
                                    if (strTestResult != "")
                                    {
                                        RowdataLst.Add(srno);
                                        RowdataLst.Add(Testcategory);
                                        RowdataLst.Add(TestgrpDesc);
                                        RowdataLst.Add(strTestResult);
                                        objrepPCSumtable.AddTableRow(RowdataLst);
                                        slno++;
                                    }
                                    groupIndex++;
                                }
                            }

                            // The summary table starts a page of its own.
                            objPdfWriter.StartNewPage();
                            objPdfWriter.AddReportTable(objrepPCSumtable, false);
                        } //End PD3.0


                        // The detailed results table is built for every mode except
                        // PDMOIFUNCTIONAL, which goes to FunctionalTestPdf in the else branch
                        // instead.
                        if (Selected_MOI_RunList.Count > 0 && currPDMode != PDAppMode.PDMOIFUNCTIONAL)
                        {
                            objPdfWriter.AddEmptyLine();
                            ReportTable rObjPDMOITable = new ReportTable();
                            // The title is the mode's declared name plus " Result", with column
                            // widths 5, 20, 60 and 15.
                            rObjPDMOITable.TableHeader = currPDMode.DeclaredName() + " Result";
                            rObjPDMOITable.TableHeadingRequired = true;
                            rObjPDMOITable.AddHeader("Sl No", 5);
                            rObjPDMOITable.AddHeader("Test ID", 20);
                            rObjPDMOITable.AddHeader("Test Name", 60);
                            rObjPDMOITable.AddHeader("Test Result", 15);

                            var slno = 1;
                            // Each selected test adds a numbered top row, followed by its result
                            // tree, whose rows have blank Sl No and Test ID cells.
                            for (int i = 0; i < Selected_MOI_RunList.Count; i++)
                            {
                                TestCaseDetails tObject = Selected_MOI_RunList[i];
                                var RowData1 = new List<string>();
                                RowData1.Add(slno.ToString());
                                RowData1.Add(tObject.TestId);
                                RowData1.Add(tObject.DisplayName);
                                RowData1.Add(tObject.TestResultObject.TestResult.DeclaredName());
                                rObjPDMOITable.AddTableRow(RowData1);

                                // Fixed nested loops walk the result tree to seven levels below
                                // the test, and children of the seventh level are not printed.
                                // Each row's name cell is the item name, a newline and, when the
                                // description is not empty, the description after '>>'.
                                for (int j = 0; j < tObject.TestResultObject.TestList.Count; j++)
                                {
                                    string displaystring = tObject.TestResultObject.TestList[j].TestName + "\n";
                                    if (tObject.TestResultObject.TestList[j].TestDesc != "")
                                    {
                                        displaystring += ">> " + tObject.TestResultObject.TestList[j].TestDesc;
                                    }
                                    RowData1 = new List<string>();
                                    RowData1.Add("");
                                    RowData1.Add("");
                                    RowData1.Add(displaystring);
                                    RowData1.Add(tObject.TestResultObject.TestList[j].TestResult.DeclaredName());
                                    rObjPDMOITable.AddTableRow(RowData1);

                                    var teslist = tObject.TestResultObject.TestList[j].TestList;
                                    for (int k = 0; k < teslist.Count; k++)
                                    {
                                        // From the second level on, every row gets exactly one
                                        // leading tab whatever its depth. Deeper levels are told
                                        // apart only by their position under the parent row.
                                        displaystring = "\t" + teslist[k].TestName + "\n";
                                        if (teslist[k].TestDesc != "")
                                        {
                                            displaystring += "\t>>" + teslist[k].TestDesc;
                                        }

                                        RowData1 = new List<string>();
                                        RowData1.Add("");
                                        RowData1.Add("");
                                        RowData1.Add(displaystring);
                                        RowData1.Add(teslist[k].TestResult.DeclaredName());
                                        rObjPDMOITable.AddTableRow(RowData1);

                                        var teslist1 = teslist[k].TestList;
                                        for (int l = 0; l < teslist1.Count; l++)
                                        {
                                            displaystring = "\t" + teslist1[l].TestName + "\n";
                                            if (teslist1[l].TestDesc != "")
                                            {
                                                displaystring += "\t>>" + teslist1[l].TestDesc;
                                            }
                                            RowData1 = new List<string>();
                                            RowData1.Add("");
                                            RowData1.Add("");
                                            RowData1.Add(displaystring);
                                            RowData1.Add(teslist1[l].TestResult.DeclaredName());
                                            rObjPDMOITable.AddTableRow(RowData1);

                                            var teslist2 = teslist1[l].TestList;
                                            for (int m = 0; m < teslist2.Count; m++)
                                            {
                                                displaystring = "\t" + teslist2[m].TestName + "\n";
                                                if (teslist2[m].TestDesc != "")
                                                {
                                                    displaystring += "\t>> " + teslist2[m].TestDesc;
                                                }

                                                RowData1 = new List<string>();
                                                RowData1.Add("");
                                                RowData1.Add("");
                                                RowData1.Add(displaystring);
                                                RowData1.Add(teslist2[m].TestResult.DeclaredName());
                                                rObjPDMOITable.AddTableRow(RowData1);

                                                var teslist3 = teslist2[m].TestList;
                                                for (int n = 0; n < teslist3.Count; n++)
                                                {
                                                    displaystring = "\t" + teslist3[n].TestName + "\n";
                                                    if (teslist3[n].TestDesc != "")
                                                    {
                                                        displaystring += "\t>> " + teslist3[n].TestDesc;
                                                    }
                                                    RowData1 = new List<string>();
                                                    RowData1.Add("");
                                                    RowData1.Add("");
                                                    RowData1.Add(displaystring);
                                                    RowData1.Add(teslist3[n].TestResult.DeclaredName());
                                                    rObjPDMOITable.AddTableRow(RowData1);

                                                    var teslist4 = teslist3[n].TestList;
                                                    for (int p = 0; p < teslist4.Count; p++)
                                                    {
                                                        displaystring = "\t" + teslist4[p].TestName + "\n";
                                                        if (teslist4[p].TestDesc != "")
                                                        {
                                                            displaystring += "\t>> " + teslist4[p].TestDesc;
                                                        }
                                                        RowData1 = new List<string>();
                                                        RowData1.Add("");
                                                        RowData1.Add("");
                                                        RowData1.Add(displaystring);
                                                        RowData1.Add(teslist4[p].TestResult.DeclaredName());
                                                        rObjPDMOITable.AddTableRow(RowData1);

                                                        var teslist5 = teslist4[p].TestList;
                                                        for (int q = 0; q < teslist5.Count; q++)
                                                        {
                                                            displaystring = "\t" + teslist5[q].TestName + "\n";
                                                            if (teslist5[q].TestDesc != "")
                                                            {
                                                                displaystring += "\t>> " + teslist5[q].TestDesc;
                                                            }
                                                            RowData1 = new List<string>();
                                                            RowData1.Add("");
                                                            RowData1.Add("");
                                                            RowData1.Add(displaystring);
                                                            RowData1.Add(teslist5[q].TestResult.DeclaredName());
                                                            rObjPDMOITable.AddTableRow(RowData1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // A non-empty test-level description becomes one extra row after
                                // the whole tree, with the prefix ' --- ' and an empty result
                                // cell.
                                if (tObject.TestResultObject.TestDesc != "")
                                {
                                    RowData1 = new List<string>();
                                    RowData1.Add("");
                                    RowData1.Add("");
                                    RowData1.Add(" --- " + tObject.TestResultObject.TestDesc);
                                    RowData1.Add("");
                                    rObjPDMOITable.AddTableRow(RowData1);
                                }

                                // The serial number counts tests only, not the tree rows beneath
                                // them.
                                slno++;
                            } //end of for
                            objPdfWriter.AddReportTable(rObjPDMOITable, false);
                            // A page break follows each mode's result table, so the next mode or
                            // section starts on a fresh page.
                            objPdfWriter.StartNewPage();
                        } //end
                        else
                        {
                            if (Selected_MOI_RunList.Count > 0)
                            {
                                // Functional mode goes through FunctionalTestPdf, which receives
                                // the writer by ref and adds its own content. Nothing is added
                                // when no test is selected.
                                FunctionalTestPdf(Selected_MOI_RunList, ref objPdfWriter);
                            }
                        }

                        #region Eye Digaram Image
                        // Only the two PD modes have an eye diagram image.
                        bool is_Known_MOI = (currPDMode == PDAppMode.PDMOIPD2 || currPDMode == PDAppMode.PDMOIPD1);

                        // The eye diagram is added only when m_SelectEyeDiagram is set, the
                        // current mode is PDMOIPD2 or PDMOIPD1, and SelectedMOI contains one of
                        // those two modes.
                        if ((m_SelectEyeDiagram) && (is_Known_MOI))  
                        {
                            if ((ModuleHelper.SelectedMOI.Contains(PDAppMode.PDMOIPD2) || ModuleHelper.SelectedMOI.Contains(PDAppMode.PDMOIPD1)))
                            {
                                // Write the selected Images in PDF
                                string imgPath = ModuleHelper.ED_SelPkt_Filename_FULL;
                                // PD1 uses the _PDM image file and PD2 the default one. If the
                                // chosen file does not exist, the image is skipped without a
                                // message.
                                if (currPDMode == PDAppMode.PDMOIPD1)
                                {
                                   imgPath = ModuleHelper.ED_SelPkt_Filename_FULL_PDM;
                                }

                                if ((File.Exists(imgPath)))
                                {
                                    // The bitmap is loaded only to read its pixel width and height
                                    // for the report image. It is disposed once the image entry is
                                    // added.
                                    Bitmap objimg = new Bitmap(imgPath);

                                    ReportImage rmiM1 = new ReportImage();
                                    rmiM1.AutoSize = false; 
                                    rmiM1.ImgWidth = objimg.Width;
                                    rmiM1.ImgHeight = objimg.Height;
                                    rmiM1.ImagePath = imgPath;
                                    rmiM1.ImageTitle = "BMC Eye Diagram";
                                    rmiM1.ImageDescription = "";
                                    objPdfWriter.AddSavedImages(rmiM1);


                                    objimg.Dispose();
                                }

                            }
                        }
                        #endregion Eye Digaram Image

                        #region PowerCapacity
                        // The power capacity table is added only for PDMOIHWCOM, and only when
                        // port A measurements exist.
                        if (currPDMode == PDAppMode.PDMOIHWCOM && ModuleHelper.objportAdatalst != null)
                        {
                            ReportTable rObjPDMOITable = new ReportTable();
                            rObjPDMOITable.TableHeader = "Power Capacity Test Info:";
                            int iWidth = 10;
                            // With two or more ports every column is narrowed from 10 to 6,
                            // because port B adds eight more columns. Example: one port without
                            // DMM gives 9 columns of 10, and two ports with DMM give 21 columns of
                            // 6.
                            if (ModuleHelper.TbtPortNo >= TypeCSourceType.TWOporttest)
                                iWidth = 6;
                            rObjPDMOITable.TableHeadingRequired = true;
                            rObjPDMOITable.AddHeader("Measure",iWidth);
                            rObjPDMOITable.AddHeader("PDO(V) Port(A)", iWidth);
                            rObjPDMOITable.AddHeader("Load (I)",iWidth);
                            rObjPDMOITable.AddHeader("VBUS (V)",iWidth);
                            rObjPDMOITable.AddHeader("VBUS (I)", iWidth);
                            rObjPDMOITable.AddHeader("Power (W)",iWidth);
                            rObjPDMOITable.AddHeader("Result",iWidth);
                            rObjPDMOITable.AddHeader("Spec Min(V)",iWidth);
                            rObjPDMOITable.AddHeader("Spec Max(V)",iWidth);

                            //For DMM DVR.
                            if(ModuleHelper.IsDmmEnable)
                            {
                                // An enabled DMM adds four columns: its VBUS and VCONN readings
                                // and the differences for each.
                                rObjPDMOITable.AddHeader("DMM VBUS (V)", iWidth);
                                rObjPDMOITable.AddHeader("DMM VCONN (V)", iWidth);
                                rObjPDMOITable.AddHeader("Dif. VBUS (V)", iWidth);
                                rObjPDMOITable.AddHeader("Dif. VCONN (V)", iWidth);
                            }
                            
                            // Port B columns appear when the port type is at least TWOporttest and
                            // port B data exist. The same condition guards the port B cells added
                            // to each row below, so headers and cells stay in step.
                            if (ModuleHelper.TbtPortNo >= TypeCSourceType.TWOporttest&&ModuleHelper.objportBdatalst!=null)
                            {
                                rObjPDMOITable.AddHeader("PDO(V) Port(B)", iWidth);
                                rObjPDMOITable.AddHeader("Load (I)", iWidth);
                                rObjPDMOITable.AddHeader("VBUS (V)", iWidth);
                                rObjPDMOITable.AddHeader("VBUS (I)", iWidth);
                                rObjPDMOITable.AddHeader("Power (W)", iWidth);
                                rObjPDMOITable.AddHeader("Result", iWidth);
                                rObjPDMOITable.AddHeader("Spec Min(V)", iWidth);
                                rObjPDMOITable.AddHeader("Spec Max(V)", iWidth);
                            }

                            RowData = new List<string>();
                            // Every computed number in this table is written with six decimals
                            // through GetDecimalWithoutRounding.
                            int iDeci = 6;
                            // Each port A entry gives two rows, VBUS then Vconn. Port B values are
                            // read at the same index i, so the two lists are expected to line up
                            // entry for entry.
                            for (int i = 0; i < ModuleHelper.objportAdatalst.Count; i++)
                            {
                                RowData = new List<string>();
                                RowData.Add("VBUS");
                                RowData.Add(ModuleHelper.objportAdatalst[i].dVBUS_volt.GetDecimalWithoutRounding(iDeci)); // Not rounded off
                                RowData.Add(ModuleHelper.objportAdatalst[i].dLoad.GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(iDeci));
                                // Power is measured voltage times measured current. Example: 20 V
                                // at 3 A gives 60 W.
                                RowData.Add((ModuleHelper.objportAdatalst[i].dMeasure_Vbus_V * ModuleHelper.objportAdatalst[i].dMeasure_VBUS_crnt).GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].resultVBUSvolt.DeclaredName());
                                RowData.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(iDeci));

                                //DMM DVR.
                                if(ModuleHelper.IsDmmEnable)
                                {
                                    // On the VBUS row only the VBUS DMM cells are filled and the
                                    // VCONN ones are left blank; the Vconn row does the opposite.
                                    // Both rows thus keep the same cell count. The raw DMM reading
                                    // uses ToString, not the six-decimal helper.
                                    RowData.Add(ModuleHelper.objportAdatalst[i].DMM_VBUS_Voltage.ToString());
                                    RowData.Add("");
                                    RowData.Add(ModuleHelper.objportAdatalst[i].Diff_VBUS_Voltage.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add("");
                                }

                                if (ModuleHelper.TbtPortNo >= TypeCSourceType.TWOporttest && ModuleHelper.objportBdatalst != null)
                                {
                                    
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dVBUS_volt.GetDecimalWithoutRounding(iDeci)); // Not rounded off
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dLoad.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add((ModuleHelper.objportBdatalst[i].dMeasure_Vbus_V * ModuleHelper.objportBdatalst[i].dMeasure_VBUS_crnt).GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].resultVBUSvolt.DeclaredName());
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(iDeci));
                                }
                                rObjPDMOITable.AddTableRow(RowData);


                                RowData = new List<string>();
                                // The Vconn row mirrors the VBUS row column for column, using the
                                // VCONN set values, measurements, result and spec limits.
                                RowData.Add("Vconn");
                                RowData.Add(ModuleHelper.objportAdatalst[i].dVVCONN_volt.GetDecimalWithoutRounding(iDeci));// Not rounded off
                                RowData.Add(ModuleHelper.objportAdatalst[i].dVConn_Crnt.GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(iDeci));
                                RowData.Add((ModuleHelper.objportAdatalst[i].dMeasure_VCONN_Volt * ModuleHelper.objportAdatalst[i].dMeasure_VCONN_crnt).GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].resultVCONNvolt.DeclaredName());
                                RowData.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(iDeci));
                                RowData.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(iDeci));

                                //DMM DVR.
                                if (ModuleHelper.IsDmmEnable)
                                {
                                    RowData.Add("");
                                    RowData.Add(ModuleHelper.objportAdatalst[i].DMM_VCONN_Voltage.ToString());
                                    RowData.Add("");
                                    RowData.Add(ModuleHelper.objportAdatalst[i].Diff_VCONN_Voltage.GetDecimalWithoutRounding(iDeci));
                                }

                                if (ModuleHelper.TbtPortNo >= TypeCSourceType.TWOporttest && ModuleHelper.objportBdatalst != null)
                                {
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dVVCONN_volt.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dVConn_Crnt.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add((ModuleHelper.objportBdatalst[i].dMeasure_VCONN_Volt * ModuleHelper.objportBdatalst[i].dMeasure_VCONN_crnt).GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].resultVCONNvolt.DeclaredName());
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(iDeci));
                                    RowData.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(iDeci));
                                }

                                rObjPDMOITable.AddTableRow(RowData);
                            }
                            // The power table has no page break after it. Anything added for the
                            // next mode follows on the same page.
                            objPdfWriter.AddReportTable(rObjPDMOITable, false);

                        }

                        #endregion PowerCapacity
                    }

                } //for
                //------------------------------------------------------


                if (objPdfWriter.SaveReportToFile(saveFilePath))
                {
                    // Signing runs only when SaveReportToFile reports success. The signer gets the
                    // same path and the PDF file type.
                    reportSigner.SignReport(new ReportSignParam(saveFilePath, Brivatra.Report.SignLib.FileType.PDF));
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the 'Generate_PDF -->> ' prefix and the full
                // exception text. Nothing is rethrown, so callers cannot tell from the call that
                // the report failed.
                DebugModeHelper("Generate_PDF -->> " + ex.ToString());
            }
        }

        /// <summary>
        /// Adds the speed mode's InfoDescSpt text as a subtitle, followed by an empty line, when
        /// the given mode is PDMOISPEED. For any other mode it writes nothing.
        /// </summary>
        private static void UpdateInformationHeaderMOI_Pdf(ReportModule_PDF objPdfWriter, PDAppMode MOI)
        {
            if (MOI == PDAppMode.PDMOISPEED)
            {
                objPdfWriter.Add_SubTitle(ModuleHelper.InfoDescSpt);
                objPdfWriter.AddEmptyLine();
            }
        }
    }
}
