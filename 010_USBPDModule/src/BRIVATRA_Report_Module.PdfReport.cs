/*
 * Builds a landscape PDF test report from host result tables and static ModuleHelper state, writes
 * it to folderLocation, and returns false only when an exception is caught and logged. A single
 * method drives the whole flow. It cleans three text fields, writes a header, a title and the DUT
 * and test details, then adds optional sections chosen by the m_Select* flags and ModuleHelper
 * values: an environment table, a selected-packet table, and a table comparing vendor info file
 * values with captured capabilities. It then walks ModuleHelper.AllMoiTestList mode by mode,
 * adding a compliance group summary, nested result tables or FunctionalTestPdf output, an eye
 * diagram, power capacity data and saved screenshots, before saving the document. All inputs are
 * read as they stand at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using MigraDocCore.DocumentObjectModel;
using TestCaseHelper;
using System.Drawing;
using System.Collections;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// timeStamp is printed only as the Date row under Test Information; the file name uses the
        /// currentTimeStamp field instead. Any exception in the body is caught at the end,
        /// including a failed table lookup, cast, image load or list index. Callers therefore get
        /// false instead of an exception, and the save step is skipped when the exception comes
        /// before it.
        /// </summary>
        public bool GeneratePDF_Report(string timeStamp, string folderLocation)
        {
            // Starts true and is cleared only by the catch block, so the outcome of
            // SaveReportToFile never feeds into it.
            bool result = true;
            try
            {
                // Running sum of the row counts of the selected result tables, added up in the
                // counting blocks further down.
                int iTotalCount = 0;
                // Fills the propTable field before the environment section reads its rows; if the
                // lookup yields null while m_SelectProperty is set, GetTotalRows throws and the
                // method returns false.
                propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                // The three text fields are overwritten with their cleaned values, so the change
                // persists on this object after the call; the DUT section reads ModuleHelper
                // values and the property bag, not these fields.
                StrManufactureTxt = ModuleHelper.RemoveSpecialCharacters(StrManufactureTxt);
                StrModalNoTxt = ModuleHelper.RemoveSpecialCharacters(StrModalNoTxt);
                StrSerialNoTxt = ModuleHelper.RemoveSpecialCharacters(StrSerialNoTxt);


                // Joins folderLocation, a Windows path separator, a fixed prefix and the
                // currentTimeStamp field; for example, folder "Out" and stamp "T1" give
                // Out\BRIVATRA_USB_PD_Report_T1.pdf.
                string strFileName = folderLocation + "\\BRIVATRA_USB_PD_Report_" + currentTimeStamp + ".pdf";

                // The full output path is kept in mFileName, where it stays set even if a later
                // step throws.
                mFileName = strFileName;

                // Ensures a Report folder exists under the application data folder; the report
                // itself goes to folderLocation, which this step does not create.
                if (!Directory.Exists(HostRef.AppDataFolder + "Report\\"))
                {
                    Directory.CreateDirectory(HostRef.AppDataFolder + "Report\\");
                }

                // Create a new ReportModule_PDF object
                ReportModule_PDF pdf = new ReportModule_PDF(HostRef, MigraDocCore.DocumentObjectModel.Orientation.Landscape);

                /////////////////////////////////////////////////////////////////////////////////////////////////////
                //*****************************   Add header !
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                HeaderInfo header = new HeaderInfo(ModuleHelper.AppName, true);
                // The left header image is a logo file read from the host's temp folder path; the
                // right image path is left empty.
                header.ImagePathLeft = HostRef.TempFilePath + "BRIVATRA_Logo.png";
                header.ImagePathRight = "";
                header.FooterText = "This report is generated using " + ModuleHelper.AppName + " ( Version: " + HostRef.AppVersion + ")";
                // The header date is the local date and time at generation, separate from the
                // timeStamp argument printed later in the Date row.
                header.Date = System.DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
                pdf.AddHeaderInfo(header);

                // This format is used only for the large title: 17 point, bold, single underline,
                // centered; the later subtitles use the default style.
                ParagraphFormat paraFormat = new ParagraphFormat();
                paraFormat.Font.Underline = Underline.Single;
                paraFormat.Font.Bold = true;
                paraFormat.Font.Size = 17;
                paraFormat.Alignment = ParagraphAlignment.Center;
                //add data
                pdf.AddEmptyLine();
                pdf.AddEmptyLine();
                // The application name becomes the centered title, with two empty lines above and
                // two below.
                pdf.Add_SubTitle(ModuleHelper.AppName, paraFormat);
                pdf.AddEmptyLine();
                pdf.AddEmptyLine();


                // *********************************  Add Environmental Details **********************
                PropertyBag Infos;

                // The host property bag supplies the serial number here and the VI file values
                // read in the environment section.
                Infos = HostRef.PropertyBag;

                pdf.Add_SubTitle("DUT Information");
                pdf.Add_ParameterValuePair("Manufacturer", ModuleHelper.Manufacturer.ToString());
                pdf.Add_ParameterValuePair("Model", ModuleHelper.ModelNumber.ToString());
                // Unlike manufacturer and model, which come from ModuleHelper, the serial number
                // is looked up in the property bag by its declared name.
                pdf.Add_ParameterValuePair("Serial No.", Infos.GetValue(PropertyItem.SerialNumber.DeclaredName()));
                pdf.AddEmptyLine();

                pdf.Add_SubTitle("Test Information");
                pdf.Add_ParameterValuePair("Test Lab", ModuleHelper.TestLab.ToString());
                // The operator row label is the enum's declared name rather than a literal string.
                pdf.Add_ParameterValuePair(CommonReportEnums.OperatorName.DeclaredName(), ModuleHelper.TestEngineer.ToString());
                pdf.Add_ParameterValuePair("Remarks", ModuleHelper.Remarks.ToString());
                pdf.Add_ParameterValuePair("Date", timeStamp);
                pdf.AddEmptyLine();
                pdf.AddEmptyLine();

                //***************************** Test envrnment Details *********************

                if (m_SelectProperty)
                {
                    // Rows of the property table are fetched one by one by index; a row that comes
                    // back null is skipped.
                    long propRowCount = propTable.GetTotalRows();
                    ArrayList propList = new ArrayList();
                    ReportTable report2 = new ReportTable();
                    
                    report2.TableHeader = "Environment Information";
                    report2.TableHeadingRequired = true;
                    report2.AddHeader("Parameter", 30);
                    report2.AddHeader("Value", 70);

                    bool isVIfileLOaded = false;
                    bool.TryParse(Infos.GetValue(PropertyItem.IsVIfileLoaded.DeclaredName()), out isVIfileLOaded);
                    string strVIFirst5LinesJSON = Infos.GetValue(PropertyItem.VIFirst5LinesJSON.DeclaredName());

                    List<string> listRow = new List<string>();

                    listRow = new List<string>();
                    // For each non-null row, column 1 becomes the Parameter cell and column 2 the
                    // Value cell; column 0 is not shown.
                    for (int i=0;i< propRowCount; i++)
                    {                        
                        propList = propTable.GetTableRow(i);

                        if (propList != null)
                        {
                            listRow = new List<string>();
                            listRow.Add(propList[1].ToString());
                            listRow.Add(propList[2].ToString());

                            // The row whose parameter is exactly "VIF info" gets a third cell "1",
                            // one more cell than the two declared headers; how ReportTable renders
                            // that extra cell is up to that class.
                            if (propList[1].ToString() == "VIF info")
                                listRow.Add("1");

                            report2.AddTableRow(listRow);                            
                        }
                    }
                    // The environment table is followed by a page break, so the next section
                    // starts on a fresh page.
                    pdf.AddReportTable(report2, true);
                    pdf.StartNewPage();
                }

                // Any of these lookups may return null; the counts below stay zero for a table
                // that is null or not selected.
                IResultsTable TestResultsTable = HostRef.ResultsKeeper.GetTable(this.m_TestResultTable);
                IResultsTable PacketsListTable = HostRef.ResultsKeeper.GetTable(this.m_PacketListTable);

                IResultsTable EyeDiagramTable = HostRef.ResultsKeeper.GetTable(this.m_EyeDiagramFilesTable);
                // The saved-images table comes through FWAppObj.FWHost and is cast to
                // ResultsTable; a table of another type makes the cast throw, which lands in the
                // catch block.
                ResultsTable SavedImagesTable = (ResultsTable)FWAppObj.FWHost.ResultsKeeper.GetTable(this.m_TableScreen);

                // iImagesCnt later bounds the screenshot loop, so a missing or unselected image
                // table simply adds no images.
                int iPacketCount = 0, iTestResultCnt = 0, iEyeDiagramCnt = 0, iImagesCnt = 0;
                string strSelectedPktResultinfo = "";

                if (this.m_SelectPacketList)
                {
                    if (PacketsListTable != null)
                    {
                        // GetTotalRows returns a long, which is cast down to int here.
                        iPacketCount = (int)PacketsListTable.GetTotalRows();
                        iTotalCount += iPacketCount;
                    }
                }

                if (this.m_SelectTestResults)
                {
                    if (TestResultsTable != null)
                    {
                        iTestResultCnt = (int)TestResultsTable.GetTotalRows();
                        iTotalCount += iTestResultCnt;
                    }
                }
                if (this.m_SelectEyeDiagram)
                {
                    if (EyeDiagramTable != null)
                    {
                        iEyeDiagramCnt = (int)EyeDiagramTable.GetTotalRows();
                        iTotalCount += iEyeDiagramCnt;
                    }
                }
                if (this.m_SelectSaveedImages)
                {
                    if (SavedImagesTable != null)
                    {
                        iImagesCnt = (int)SavedImagesTable.GetTotalRows();
                        iTotalCount += iImagesCnt;
                    }
                }

                //**********************************   Test Result Columns *************************
                if (TestResultsTable != null && this.m_SelectTestResults)
                {
                        // With a packet selected, its test info goes on its own page, built by
                        // GetSelectedPacketTestInfo from m_iSelectedPktIndex and the still-empty
                        // strSelectedPktResultinfo; a null table from that call is skipped.
                        if (m_IsPacketSelected)
                        {
                            pdf.StartNewPage();
                            ReportTable RT = GetSelectedPacketTestInfo(m_iSelectedPktIndex, strSelectedPktResultinfo);
                            if (RT != null)
                            {
                                pdf.AddReportTable(RT, false);
                            }
                        }
                        // This page break happens whenever test results are selected and present,
                        // even when no packet is selected.
                        pdf.StartNewPage();
                }

                //*********************************  VI file and Capabilities Added in Report ***********************

                if (ModuleHelper.IsVIFLoaded || ModuleHelper.IsGetCapsDone)
                {
                    // Compares each parameter as given by the vendor info file with the value from
                    // Get Capabilities; the section appears when either source is available.
                    ReportTable TabDevCaps = new ReportTable();
                    TabDevCaps.TableHeader = "Device Info Capabilities";
                    TabDevCaps.TableHeadingRequired = true;
                    // The first column width comes from the iTab6Col1 field, which also sets the
                    // description column of the compliance summary.
                    TabDevCaps.AddHeader("Parameter", iTab6Col1);
                    TabDevCaps.AddHeader("Vendor Info File", 25);
                    TabDevCaps.AddHeader("Get Capabilities", 25);
                    List<PD_ReportDataRowInfo> prd_BothDevCap = new List<PD_ReportDataRowInfo>();

                    // Rows are gathered in a fixed order (static elements, then source PDOs, sink
                    // PDOs and SIVD PDOs) and keep that order within each part of the table.
                    prd_BothDevCap.AddRange(UpdateDeviceinfo_NewFromList_StaticElement());
                    prd_BothDevCap.AddRange(SourcePDO_UpdateDeviceinfo_NewFromList());
                    prd_BothDevCap.AddRange(SinkPDO_UpdateDeviceinfo_NewFromList());
                    prd_BothDevCap.AddRange(SIVD_PDO_UpdateDeviceinfo_NewFromList());

                    List<List<string>> ErrorList = new List<List<string>>();

                    // Each row is compared after normalising both values; matching rows go
                    // straight into the table, while mismatches are held back in ErrorList.
                    for (int i = 0; i < prd_BothDevCap.Count; i++)
                    {
                        List<string> TempList4 = new List<string>();
                        TempList4.Add(prd_BothDevCap[i].strParamName);
                        TempList4.Add(prd_BothDevCap[i].strParamVIfile);
                        TempList4.Add(prd_BothDevCap[i].strParamProdCap);

                        string errorFlag = "0";
                        // Both values are lowercased first, so a hex prefix written in either case
                        // shows up as "0x" in the checks that follow.
                        string strVIfile = prd_BothDevCap[i].strParamVIfile.ToLower();
                        string strProdCap = prd_BothDevCap[i].strParamProdCap.ToLower();

                        // A hex value has every "0x" removed, is cut at the first '(', trimmed,
                        // and stripped of leading zeros. For example, "0x0064 (100)" becomes "0064
                        // (100)", then "0064 ", then "0064", and finally "64". Other values only
                        // lose leading zeros, so "05" becomes "5" while a suffix in parentheses or
                        // trailing spaces stays.
                        if (strVIfile.Contains("0x") || strVIfile.Contains("0X"))
                        {
                            strVIfile = strVIfile.Replace("0x", "");

                            if (strVIfile.Contains("("))
                            {
                                int idx = strVIfile.IndexOf('(');
                                strVIfile = strVIfile.Remove(idx);
                            }
                            strVIfile = strVIfile.Trim();

                            // An all-zero value such as "0x0000" ends up as an empty string, so it
                            // matches a plain "0" on the other side, which also trims to empty.
                            strVIfile = strVIfile.TrimStart('0');
                        }
                        else
                            strVIfile = strVIfile.TrimStart('0');

                        // The capabilities value goes through the same steps, so "0x64" from this
                        // side also yields "64" and matches the vendor file example.
                        if (strProdCap.Contains("0x"))
                        {
                            strProdCap = strProdCap.Replace("0x", "");
                            if (strProdCap.Contains("("))
                            {
                                int idx = strProdCap.IndexOf('(');
                                strProdCap = strProdCap.Remove(idx);
                            }
                            strProdCap = strProdCap.Trim();

                            strProdCap = strProdCap.TrimStart('0');
                        }
                        else
                            strProdCap = strProdCap.TrimStart('0');

                        // A row counts as consistent when either raw cell is "none" in any letter
                        // case, empty, or "-", or when the two normalised strings are equal; the
                        // first checks use the raw cells in TempList4, not the normalised values.
                        if (TempList4[2].ToUpper() == "NONE" ||
                            TempList4[2] == "" || TempList4[2] == "-" || TempList4[1].ToUpper() == "NONE" ||
                            TempList4[1] == "" || TempList4[1] == "-" || strVIfile == strProdCap)
                        {
                            TabDevCaps.AddTableRow(TempList4);
                            // The "0" flag is appended after the row has already been passed to
                            // the table.
                            TempList4.Add(errorFlag);
                            continue;
                        }
                        else
                        {
                            // Mismatched rows carry flag "1" and are collected, so they print
                            // after all consistent rows instead of in their original position.
                            errorFlag = "1";
                            TempList4.Add(errorFlag);
                            ErrorList.Add(TempList4);
                        }
                    }

                    // When at least one mismatch exists, a blank row and a caption row, four cells
                    // each, separate the consistent rows from the mismatches, which keep their
                    // relative order.
                    if (ErrorList.Count > 0)
                    {
                        List<string> blankRow = new List<string> { "", "", "", "" };
                        List<string> captionRow = new List<string> { "Filtered mismatches", "", "", "" };

                        TabDevCaps.AddTableRow(blankRow);
                        TabDevCaps.AddTableRow(captionRow);

                        for (int i = 0; i < ErrorList.Count; i++)
                        {
                            TabDevCaps.AddTableRow(ErrorList[i]);
                        }
                    }

                    pdf.AddReportTable(TabDevCaps, true);

                }

                //******************************  USB-IF high level mapping summary and test results per mode ***********/

                List<TestCaseDetails> objTestCase = new List<TestCaseDetails>();
                // The DUT type decides which of the two ways of building the compliance summary is
                // used.
                SelvaDex.USBPDDeviceType appType = ModuleHelper.DUTType;

                // Each mode key is handled in turn, and everything up to the end of this loop runs
                // once per mode, including the saved screenshots.
                foreach (PDAppMode key in ModuleHelper.AllMoiTestList.Keys)
                {
                    // The mode's test case list drives every section built in this iteration.
                    objTestCase = ModuleHelper.AllMoiTestList[key];

                    PDAppMode pDAppMode = key;

                    // Only the Compliance mode gets the USB-IF summary table.
                    if (true && pDAppMode == PDAppMode.Compliance)
                    {
                        ReportTable TabGroupResult = new ReportTable();
                        TabGroupResult.TableHeader = "USB-IF High Level Mapping Summary:";
                        TabGroupResult.TableHeadingRequired = true;
                        TabGroupResult.AddHeader("Sl No", 4);
                        TabGroupResult.AddHeader("Test Category", 20);
                        TabGroupResult.AddHeader("Test Group Description", iTab6Col1);
                        TabGroupResult.AddHeader("Test Result", 26);

                        int reckon1 = 0;
                        int reckon2 = 0;

                        // For a PP_HOST DUT the summary simply lists every test case of the mode
                        // in order, with a running serial number and the case's own result.
                        if (appType == USBPDDeviceType.PP_HOST)
                        {
                            int keeper5 = 1;
                            for (int i = 0; i < objTestCase.Count; i++)
                            {
                                List<string> RowList = new List<string>();
                                RowList.Add(keeper5.ToString());
                                RowList.Add(objTestCase[i].TestId);
                                RowList.Add(objTestCase[i].DisplayName);
                                RowList.Add(objTestCase[i].TestResultObject.TestResult.DeclaredName());
                                TabGroupResult.AddTableRow(RowList);
                                keeper5++;
                            }
                        }
                        else
                        {
                            // Other DUT types walk the compliance test groups from index 4 to the
                            // last, so groups 0 to 3 are never listed. With 10 groups, k2 runs 0
                            // to 5 while k runs 4 to 9. With 4 or fewer groups the loop body never
                            // runs.
                            reckon1 = 4;
                            reckon2 = ModuleHelper.ComplTestGrpList.Count;
                            // The serial number grows only when a row is actually added, so
                            // numbering has no gaps for groups that are left out.
                            int keeper6 = 1;
                            for (int k = reckon1, k2 = 0; k2 < reckon2 - reckon1; k2++)
                            {
                                List<string> keeper9 = new List<string>();
                                string Js1 = keeper6.ToString();
                                string Js2 = ModuleHelper.ComplTestGrpList[k].TestgrpDisplayName;
                                string Js3 = ModuleHelper.ComplTestGrpList[k].TestNameDesc;

                                // Determine Test Result Status

                                string Js4 = "";
                                // First pass: the group is marked NotExecuted if any of its tests
                                // appears among this mode's test cases; a group with no such test
                                // keeps an empty status.
                                if (ModuleHelper.ComplTestGrpList[k].TestList.Count != 0)
                                {
                                    for (int testlistcnt = 0; testlistcnt < ModuleHelper.ComplTestGrpList[k].TestList.Count; testlistcnt++)
                                    {
                                        ///////*****************      Check are there any executed TestCases of the group      ***************//////////

                                        if (objTestCase.Count != 0)
                                        {
                                            for (int TestCaselistcnt_SKIP = 0; TestCaselistcnt_SKIP < objTestCase.Count; TestCaselistcnt_SKIP++)
                                            {
                                                if (ModuleHelper.ComplTestGrpList[k].TestList[testlistcnt].TestCaseEnum == objTestCase[TestCaselistcnt_SKIP].TestCaseEnum)
                                                {
                                                    Js4 = TestResult.NotExecuted.DeclaredName();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (Js4 != "")
                                {

                                    // Second pass: runs only for groups found in the first pass.
                                    // The inner break stops at the first matching executed test,
                                    // but the outer loop carries on over the group's tests. So the
                                    // last group test whose result is Pass, Warning, Debug or Fail
                                    // sets the status. Any other result leaves the value that was
                                    // already there.
                                    for (int testlistcnt = 0; testlistcnt < ModuleHelper.ComplTestGrpList[k].TestList.Count; testlistcnt++)
                                    {

                                        ///////*****************      Check the results of the group's TestCases      ***************//////////

                                        if (objTestCase.Count != 0)
                                        {
                                            for (int TestCaselistcnt_FAIL = 0; TestCaselistcnt_FAIL < objTestCase.Count; TestCaselistcnt_FAIL++)
                                            {
                                                if (ModuleHelper.ComplTestGrpList[k].TestList[testlistcnt].TestCaseEnum == objTestCase[TestCaselistcnt_FAIL].TestCaseEnum)
                                                {
                                                    if ((objTestCase[TestCaselistcnt_FAIL].TestResultObject.TestResult == TestResult.Pass ||
                                                        objTestCase[TestCaselistcnt_FAIL].TestResultObject.TestResult == TestResult.Warning) ||
                                                        objTestCase[TestCaselistcnt_FAIL].TestResultObject.TestResult == TestResult.Debug ||
                                                        objTestCase[TestCaselistcnt_FAIL].TestResultObject.TestResult == TestResult.Fail)
                                                    {
                                                        Js4 = objTestCase[TestCaselistcnt_FAIL].TestResultObject.TestResult.DeclaredName();
                                                        break;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }

                                // Only groups that passed the first check get a row. For example,
                                // a group with tests A (Fail) and B (Pass), both executed, is
                                // listed as Pass, while a group whose tests are all absent from
                                // this mode is left out.
                                if (Js4 != "")
                                {
                                    keeper9.Add(Js1);
                                    keeper9.Add(Js2);
                                    keeper9.Add(Js3);
                                    keeper9.Add(Js4);
                                    TabGroupResult.AddTableRow(keeper9);
                                    keeper6++;
                                }

                                // k is advanced here rather than in the for header, which keeps it
                                // exactly four ahead of k2.
                                k++;
                            }
                        }

                        // The summary starts on a new page of its own.
                        pdf.StartNewPage();
                        pdf.AddReportTable(TabGroupResult, false);
                    }

                    // Every mode except Functional gets a detailed table when it has test cases,
                    // so Compliance gets both the summary and this table; Functional cases go to
                    // FunctionalTestPdf instead.
                    if (objTestCase.Count > 0 && pDAppMode != PDAppMode.Functional)
                    {
                        ReportTable TabGroupResult = new ReportTable();
                        TabGroupResult.TableHeader = pDAppMode.DeclaredName() + " Result";
                        TabGroupResult.TableHeadingRequired = true;
                        TabGroupResult.AddHeader("Sl No", 5);
                        TabGroupResult.AddHeader("Test ID", 20);
                        TabGroupResult.AddHeader("Test Name", 60);
                        TabGroupResult.AddHeader("Test Result", 15);

                        // The serial number counts top-level test cases only; child rows leave the
                        // first two cells empty.
                        int inttestresult1 = 1;
                        for (int i = 0; i < objTestCase.Count; i++)
                        {
                            TestCaseDetails testCase = objTestCase[i];
                            List<string> RowList = new List<string>();
                            RowList.Add(inttestresult1.ToString());
                            RowList.Add(testCase.TestId);
                            RowList.Add(testCase.DisplayName);
                            RowList.Add(testCase.TestResultObject.TestResult.DeclaredName());

                            TabGroupResult.AddTableRow(RowList);
                            // Results are printed up to six levels below each test case. Each
                            // row's third cell holds the name, a line break and, when the
                            // description is non-empty, the description after ">>"; each row has
                            // four cells to line up with the four headers.
                            for (int TestIndex = 0; TestIndex < testCase.TestResultObject.TestList.Count; TestIndex++)
                            {
                                string strTestCasename = testCase.TestResultObject.TestList[TestIndex].TestName + "\n";

                                if (testCase.TestResultObject.TestList[TestIndex].TestDesc != "")
                                {
                                    strTestCasename = strTestCasename + ">> " + testCase.TestResultObject.TestList[TestIndex].TestDesc;
                                }
                                List<string> TempList = new List<string>();
                                TempList.Add("");
                                TempList.Add("");
                                TempList.Add(strTestCasename);
                                TempList.Add(testCase.TestResultObject.TestList[TestIndex].TestResult.DeclaredName());
                                TabGroupResult.AddTableRow(TempList);

                                //Child Level 1    
                                List<PDTestResult> ChildLayer1 = testCase.TestResultObject.TestList[TestIndex].TestList;
                                // Child rows at every depth get a single leading tab rather than
                                // one per level. Levels one and two write "\t>>" with no space
                                // before the description, while levels three to six add a space.
                                for (int ChildLayer1Index = 0; ChildLayer1Index < ChildLayer1.Count; ChildLayer1Index++)
                                {
                                    strTestCasename = "\t" + ChildLayer1[ChildLayer1Index].TestName + "\n";

                                    if (ChildLayer1[ChildLayer1Index].TestDesc != "")
                                    {
                                        strTestCasename = strTestCasename + "\t>>" + ChildLayer1[ChildLayer1Index].TestDesc;
                                    }
                                    TempList = new List<string>();
                                    TempList.Add("");
                                    TempList.Add("");
                                    TempList.Add(strTestCasename);
                                    TempList.Add(ChildLayer1[ChildLayer1Index].TestResult.DeclaredName());
                                    TabGroupResult.AddTableRow(TempList);

                                    //Child Level 2    
                                    List<PDTestResult> ChildLayer2 = ChildLayer1[ChildLayer1Index].TestList;
                                    for (int ChildLayer2Index1 = 0; ChildLayer2Index1 < ChildLayer2.Count; ChildLayer2Index1++)
                                    {
                                        strTestCasename = "\t" + ChildLayer2[ChildLayer2Index1].TestName + "\n";

                                        if (ChildLayer2[ChildLayer2Index1].TestDesc != "")
                                        {
                                            strTestCasename = strTestCasename + "\t>>" + ChildLayer2[ChildLayer2Index1].TestDesc;
                                        }
                                        TempList = new List<string>();
                                        TempList.Add("");
                                        TempList.Add("");
                                        TempList.Add(strTestCasename);
                                        TempList.Add(ChildLayer2[ChildLayer2Index1].TestResult.DeclaredName());
                                        TabGroupResult.AddTableRow(TempList);

                                        //Child Level 3    

                                        List<PDTestResult> ChildLayer3 = ChildLayer2[ChildLayer2Index1].TestList;
                                        for (int ChildLayer3Index = 0; ChildLayer3Index < ChildLayer3.Count; ChildLayer3Index++)
                                        {
                                            strTestCasename = "\t" + ChildLayer3[ChildLayer3Index].TestName + "\n";

                                            if (ChildLayer3[ChildLayer3Index].TestDesc != "")
                                            {
                                                strTestCasename = strTestCasename + "\t>> " + ChildLayer3[ChildLayer3Index].TestDesc;
                                            }
                                            TempList = new List<string>();
                                            TempList.Add("");
                                            TempList.Add("");
                                            TempList.Add(strTestCasename);
                                            TempList.Add(ChildLayer3[ChildLayer3Index].TestResult.DeclaredName());
                                            TabGroupResult.AddTableRow(TempList);


                                            //Child Level 4    
                                            List<PDTestResult> ChildLayer4 = ChildLayer3[ChildLayer3Index].TestList;
                                            for (int ChildLayer4Index = 0; ChildLayer4Index < ChildLayer4.Count; ChildLayer4Index++)
                                            {
                                                strTestCasename = "\t" + ChildLayer4[ChildLayer4Index].TestName + "\n";

                                                if (ChildLayer4[ChildLayer4Index].TestDesc != "")
                                                {
                                                    strTestCasename = strTestCasename + "\t>> " + ChildLayer4[ChildLayer4Index].TestDesc;
                                                }
                                                TempList = new List<string>();
                                                TempList.Add("");
                                                TempList.Add("");
                                                TempList.Add(strTestCasename);
                                                TempList.Add(ChildLayer4[ChildLayer4Index].TestResult.DeclaredName());
                                                TabGroupResult.AddTableRow(TempList);

                                                //Child Level 5    
                                                List<PDTestResult> ChildLayer5 = ChildLayer4[ChildLayer4Index].TestList;
                                                for (int ChildLayer5Index = 0; ChildLayer5Index < ChildLayer5.Count; ChildLayer5Index++)
                                                {
                                                    strTestCasename = "\t" + ChildLayer5[ChildLayer5Index].TestName + "\n";

                                                    if (ChildLayer5[ChildLayer5Index].TestDesc != "")
                                                    {
                                                        strTestCasename = strTestCasename + "\t>> " + ChildLayer5[ChildLayer5Index].TestDesc;
                                                    }
                                                    TempList = new List<string>();
                                                    TempList.Add("");
                                                    TempList.Add("");
                                                    TempList.Add(strTestCasename);
                                                    TempList.Add(ChildLayer5[ChildLayer5Index].TestResult.DeclaredName());
                                                    TabGroupResult.AddTableRow(TempList);

                                                    //Child Level 6    
                                                    List<PDTestResult> ChildLayer6 = ChildLayer5[ChildLayer5Index].TestList;
                                                    // Entries below the sixth child level are not
                                                    // printed.
                                                    for (int ChildLayer6Index = 0; ChildLayer6Index < ChildLayer6.Count; ChildLayer6Index++)
                                                    {
                                                        strTestCasename = "\t" + ChildLayer6[ChildLayer6Index].TestName + "\n";

                                                        if (ChildLayer6[ChildLayer6Index].TestDesc != "")
                                                        {
                                                            strTestCasename = strTestCasename + "\t>> " + ChildLayer6[ChildLayer6Index].TestDesc;
                                                        }
                                                        TempList = new List<string>();
                                                        TempList.Add("");
                                                        TempList.Add("");
                                                        TempList.Add(strTestCasename);
                                                        TempList.Add(ChildLayer6[ChildLayer6Index].TestResult.DeclaredName());
                                                        TabGroupResult.AddTableRow(TempList);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // After its subtree, a test case with a non-empty description gets one
                            // more row holding " --- " and that text, with an empty result cell.
                            if (testCase.TestResultObject.TestDesc != "")
                            {
                                List<string> TempList = new List<string>();
                                TempList.Add("");
                                TempList.Add("");
                                TempList.Add(" --- " + testCase.TestResultObject.TestDesc);
                                TempList.Add("");
                                TabGroupResult.AddTableRow(TempList);
                            }
                            inttestresult1++;
                        }
                        // Each detailed mode table is followed by a page break.
                        pdf.AddReportTable(TabGroupResult, false);
                        pdf.StartNewPage();
                    }
                    else
                    {
                        if (objTestCase.Count > 0)
                        {
                            // The document is passed by ref, so any reassignment inside
                            // FunctionalTestPdf carries over to the sections added after it.
                            FunctionalTestPdf(objTestCase, ref pdf);
                        }
                    }

                    //***************************  ED logic  ******************************

                    if (m_SelectEyeDiagram && pDAppMode == PDAppMode.Compliance)
                    {
                        // The eye diagram is added only while handling the Compliance mode and
                        // only for a selected packet whose image file exists; a missing file is
                        // skipped without a message.
                        if (m_IsPacketSelected)
                        {
                            if (File.Exists(ModuleHelper.ED_SelPkt_Filename_FULL))
                            {
                                // The bitmap is opened only to read its pixel size; the report
                                // image gets the file path, and the bitmap is disposed after the
                                // image has been added.
                                Bitmap bitmap = new Bitmap(ModuleHelper.ED_SelPkt_Filename_FULL);

                                ReportImage image2 = new ReportImage();
                                {
                                    image2.AutoSize = false;
                                    image2.ImgWidth = bitmap.Width;
                                    image2.ImgHeight = bitmap.Height;

                                    image2.ImagePath = ModuleHelper.ED_SelPkt_Filename_FULL;
                                    image2.ImageTitle = "BMC Eye Diagram";
                                    image2.ImageDescription = "";
                                }
                                pdf.AddSavedImages(image2);

                                bitmap.Dispose();
                            }
                        }
                    }
                    //********************************** Power Capacity Test Info: *************************
                    if (pDAppMode == PDAppMode.PowerCapacity && ModuleHelper.objportAdatalst != null)
                    {
                        // Each entry of the port A list gives two rows, VBUS and Vconn, with the
                        // port B values placed to the right on the same rows.
                        ReportTable PowerCapPortATable = new ReportTable();
                        PowerCapPortATable.TableHeader = "Power Capacity Test Info:";
                        // Columns get narrower for port number PORT_2 or higher, where port B can
                        // add eight headers. Nine base headers at width 10 total 90, while DMM
                        // plus port B makes 21 headers at width 6, totalling 126.
                        int TabColWidth = 10;
                        if (ModuleHelper.TbtPortNo >= USBCTBTPortNumber.PORT_2)
                            TabColWidth = 6;
                        PowerCapPortATable.TableHeadingRequired = true;
                        PowerCapPortATable.AddHeader("Measure", TabColWidth);
                        PowerCapPortATable.AddHeader("PDO(V) Port(A)", TabColWidth);
                        PowerCapPortATable.AddHeader("Load (I)", TabColWidth);
                        PowerCapPortATable.AddHeader("VBUS (V)", TabColWidth);
                        PowerCapPortATable.AddHeader("VBUS (I)", TabColWidth);
                        PowerCapPortATable.AddHeader("Power (W)", TabColWidth);
                        PowerCapPortATable.AddHeader("Result", TabColWidth);
                        PowerCapPortATable.AddHeader("Spec Min(V)", TabColWidth);
                        PowerCapPortATable.AddHeader("Spec Max(V)", TabColWidth);
                        // The four DMM columns appear only when the DMM is enabled, and the same
                        // flag controls the cells added to each row, so header and cell counts
                        // stay in step.
                        if (ModuleHelper.IsDmmEnable)
                        {
                            PowerCapPortATable.AddHeader("DMM VBUS (V)", TabColWidth);
                            PowerCapPortATable.AddHeader("DMM VCONN (V)", TabColWidth);
                            PowerCapPortATable.AddHeader("Dif. VBUS (V)", TabColWidth);
                            PowerCapPortATable.AddHeader("Dif. VCONN (V)", TabColWidth);
                        }
                        // Port B columns need both a port number of PORT_2 or higher and a
                        // non-null port B list; the row-building code checks the same pair of
                        // conditions.
                        if (ModuleHelper.TbtPortNo >= USBCTBTPortNumber.PORT_2 && ModuleHelper.objportBdatalst != null)
                        {
                            PowerCapPortATable.AddHeader("PDO(V) Port(B)", TabColWidth);
                            PowerCapPortATable.AddHeader("Load (I)", TabColWidth);
                            PowerCapPortATable.AddHeader("VBUS (V)", TabColWidth);
                            PowerCapPortATable.AddHeader("VBUS (I)", TabColWidth);
                            PowerCapPortATable.AddHeader("Power (W)", TabColWidth);
                            PowerCapPortATable.AddHeader("Result", TabColWidth);
                            PowerCapPortATable.AddHeader("Spec Min(V)", TabColWidth);
                            PowerCapPortATable.AddHeader("Spec Max(V)", TabColWidth);
                        }

                        List<string> TempList = new List<string>();
                        // Numeric cells are formatted with Extension.GetDecimalWithoutRounding
                        // using 6 as the digit count, while the DMM voltages use plain ToString.
                        int iDigitCount = 6;
                        for (int kl = 0; kl < ModuleHelper.objportAdatalst.Count; kl++)
                        {
                            TempList = new List<string>();
                            TempList.Add("VBUS");
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dVBUS_volt, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dLoad, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dMeasure_Vbus_V, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dMeasure_VBUS_crnt, iDigitCount));
                            // The power cell is measured voltage times measured current; for
                            // example, 5 V at 3 A gives 15.
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dMeasure_Vbus_V * ModuleHelper.objportAdatalst[kl].dMeasure_VBUS_crnt, iDigitCount));
                            TempList.Add(ModuleHelper.objportAdatalst[kl].resultVBUSvolt.DeclaredName());
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dSpecLimitVBUSmin, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dSpecLimitVBUSmax, iDigitCount));
                            if (ModuleHelper.IsDmmEnable)
                            {
                                // On the VBUS row only the DMM VBUS and VBUS difference cells are
                                // filled and the VCONN ones stay empty; the Vconn row does the
                                // reverse.
                                TempList.Add(ModuleHelper.objportAdatalst[kl].DMM_VBUS_Voltage.ToString());
                                TempList.Add("");
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].Diff_VBUS_Voltage, iDigitCount));
                                TempList.Add("");
                            }
                            if (ModuleHelper.TbtPortNo >= USBCTBTPortNumber.PORT_2 && ModuleHelper.objportBdatalst != null)
                            {
                                // Port B is read at the same index kl as port A, so its list needs
                                // at least as many entries; a shorter list makes the indexing
                                // throw, and the method returns false.
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dVBUS_volt, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dLoad, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dMeasure_Vbus_V, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dMeasure_VBUS_crnt, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dMeasure_Vbus_V * ModuleHelper.objportBdatalst[kl].dMeasure_VBUS_crnt, iDigitCount));
                                TempList.Add(ModuleHelper.objportBdatalst[kl].resultVBUSvolt.DeclaredName());
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dSpecLimitVBUSmin, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dSpecLimitVBUSmax, iDigitCount));
                            }
                            PowerCapPortATable.AddTableRow(TempList);

                            TempList = new List<string>();
                            TempList.Add("Vconn");
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dVVCONN_volt, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dVConn_Crnt, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dMeasure_VCONN_Volt, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dMeasure_VCONN_crnt, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dMeasure_VCONN_Volt * ModuleHelper.objportAdatalst[kl].dMeasure_VCONN_crnt, iDigitCount));
                            TempList.Add(ModuleHelper.objportAdatalst[kl].resultVCONNvolt.DeclaredName());
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dSpecLimitVCONNmin, iDigitCount));
                            TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].dSpecLimitVCONNmax, iDigitCount));
                            if (ModuleHelper.IsDmmEnable)
                            {
                                TempList.Add("");
                                TempList.Add(ModuleHelper.objportAdatalst[kl].DMM_VCONN_Voltage.ToString());
                                TempList.Add("");
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportAdatalst[kl].Diff_VCONN_Voltage, iDigitCount));
                            }
                            if (ModuleHelper.TbtPortNo >= USBCTBTPortNumber.PORT_2 && ModuleHelper.objportBdatalst != null)
                            {
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dVVCONN_volt, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dVConn_Crnt, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dMeasure_VCONN_Volt, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dMeasure_VCONN_crnt, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dMeasure_VCONN_Volt * ModuleHelper.objportBdatalst[kl].dMeasure_VCONN_crnt, iDigitCount));
                                TempList.Add(ModuleHelper.objportBdatalst[kl].resultVCONNvolt.DeclaredName());
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dSpecLimitVCONNmin, iDigitCount));
                                TempList.Add(Extension.GetDecimalWithoutRounding(ModuleHelper.objportBdatalst[kl].dSpecLimitVCONNmax, iDigitCount));
                            }
                            PowerCapPortATable.AddTableRow(TempList);
                        }

                        pdf.AddReportTable(PowerCapPortATable, false);
                    }

                    ///**************   Add Sve Screen shot in Report. ***************//
                    ///Only timestamp, Remark and Images are available in Save screen section currently. 
                    /// Hence report will be updated accordingly.

                    if (m_SelectSaveedImages)
                    {
                        // Runs for every mode, so each screenshot is added once per mode key. In
                        // each row, column 1 is the title, column 2 the remarks and column 3 the
                        // image path.
                        for (int j = 0; j < iImagesCnt; j++)
                        {
                            ArrayList items = SavedImagesTable.GetTableRow(j);
                            // The file is loaded only for its size; a missing or unreadable image
                            // throws and ends the whole report with false.
                            Bitmap bmp = new Bitmap(items[3].ToString());
                            ReportImage image1 = new ReportImage();
                            {

                                image1.AutoSize = false;

                                // Height and width are capped separately at 350 and 600, so the
                                // aspect ratio can change: 800 by 300 becomes 600 by 300, and 1200
                                // by 700 becomes 600 by 350.
                                image1.ImgHeight = bmp.Height;
                                if (image1.ImgHeight > 350)
                                    image1.ImgHeight = 350;

                                image1.ImgWidth = bmp.Width;
                                if (image1.ImgWidth > 600)
                                    image1.ImgWidth = 600;

                                image1.ImagePath = items[3].ToString();
                                image1.ImageTitle = "Title: " + items[1].ToString();
                                image1.ImageDescription = "Remarks: " + items[2].ToString();
                            }
                            // The bitmap is disposed before the image is added; the report image
                            // holds only the file path.
                            bmp.Dispose();

                            //name, Remarks, dateTime, Image
                            pdf.AddSavedImages(image1);
                        }
                    }
                }

                //Save the new report generated                

                if (pdf.SaveReportToFile(strFileName))
                {
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name as context. Nothing is rolled back,
                // so fields changed earlier, such as the cleaned text fields, propTable and
                // mFileName, keep their new values.
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GeneratePDF_Report() - ", ex);
                result = false;
            }
            // True means no exception reached the catch block; it says nothing about what
            // SaveReportToFile returned.
            return result;
        }


    }
}
