/*
 * Builds a landscape PDF summary of a test run and copies run artifacts into a report folder.
 * GeneratePDF_Summary_Exeuted_TestCases writes a header, a table of the MOIs for the current
 * certification and a table of per-MOI counts. It then walks ModuleHelper.AllMoiExecutedTestList
 * to add, for each MOI with executed tests, a result table or a call to FunctionalTestPdf, plus
 * extra tables or images for some MOIs. After listing applicable MOIs that have no executed tests,
 * it saves the PDF and signs it. DataInMainFolder and CopyAllToDirectory copy logs, device data,
 * VIF files and eye cross-point files. Shared state comes from the static ModuleHelper and
 * FWAppObj.FWHost, and every method sends exceptions to DebugModeHelper instead of rethrowing.
 */
using AppFrameWork;
using Flir.Atlas.Image;
using NorveVo;
using SelvaDex;
using MigraDocCore.DocumentObjectModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using BeltaRex;
using TestCaseHelper;
using Microsoft.Win32;
using System.Reflection.Emit;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Builds the whole summary report in one pass, and the order of the writer calls below is
        /// the order of the sections in the PDF. Any exception stops the build at that point and
        /// goes only to the debug log, so the PDF is then never saved or signed.
        /// </summary>
        public void GeneratePDF_Summary_Exeuted_TestCases(string folderLocation)
        {
            try
            {
                // Only the day goes into the file name, so a second summary with the same RunCount
                // on the same day gets the same name as the first.
                string dateTime = System.DateTime.Now.ToString("yyyy_MM_dd");
                // With RunCount 3 the name is folderLocation + "\Summary_Run_3_" + the yyyy_MM_dd
                // date + ".pdf".
                string filename = (folderLocation + "\\Summary_Run_" + ModuleHelper.RunCount+"_"+dateTime + ".pdf");

                // Landscape gives room for the wide tables below, such as the two-port power table
                // with 17 columns.
                ReportModule_PDF objPdfWriter = new ReportModule_PDF(FWAppObj.FWHost, Orientation.Landscape);

                HeaderInfo objHeaderInfo1 = new HeaderInfo(GetRunReportTitle(true), true);
                // The file name is appended straight to TempFilePath, so that path must already
                // end with a directory separator.
                objHeaderInfo1.ImagePathLeft = FWAppObj.FWHost.TempFilePath + "BRIVATRA_Logo.png";
                objHeaderInfo1.ImagePathRight = "";
                objHeaderInfo1.FooterText = "This report is generated using " + ModuleHelper.AppName + " ( Version: " + FWAppObj.FWHost.AppVersion + ")";
                // Date and time come from two separate reads of DateTime.Now.
                objHeaderInfo1.Date = System.DateTime.Now.ToLongDateString() + " : " + System.DateTime.Now.ToLongTimeString();
                objPdfWriter.AddHeaderInfo(objHeaderInfo1);

                TestRunCompletedInfo _testRunCompletedInfo = new TestRunCompletedInfo();
                // The same _testRunCompletedInfo object is passed here and its MOIs list is read
                // later for the overall counts table.
                this.Getsummary_Details_for_all_MOI(_testRunCompletedInfo, true);
                objPdfWriter.AddEmptyLine();
                
                // The noise board revision line is added as a subtitle only when this check
                // returns true.
                bool retVal = ModuleHelper.NoiseBoardRevCheckReport();
                if (retVal)
                {
                    objPdfWriter.Add_SubTitle(ModuleHelper.NoiseBoardRevCheck());
                    objPdfWriter.AddEmptyLine();
                }

                PDAppMode dutMode = FWAppObj.FWHost.AppdModePD;

                // The information section depends on the application mode of the device under test
                // read just above.
                UpdateInformationHeaderMOI_Pdf(objPdfWriter, dutMode);
                
                
                // First table: one row for each MOI that applies to the selected certification.
                ReportTable tbl7 = new ReportTable();
                tbl7.TableHeader = "Selected Certification - " + ModuleHelper.CurrentCertification.DeclaredName();
                
                tbl7.TableHeadingRequired = true;
                tbl7.AddHeader("Sl No", 10);
                tbl7.AddHeader("Applicable MOI", 60);

                // The serial number is kept apart from i so that skipped NONE entries leave no
                // gap. For [A, NONE, B] the rows are 1 A and 2 B.
                int certMoiCounter = 1;

                for (int i = 0; i < ModuleHelper.ApplicableMOI_CurrentCerification.Count; i++)
                {
                    string moi = EnumHelper.GetEnumDescription(ModuleHelper.ApplicableMOI_CurrentCerification[i]);

                    // Entries are compared by their description text, so any mode whose
                    // description matches that of NONE is skipped too.
                    if (moi != EnumHelper.GetEnumDescription(PDAppMode.NONE))
                    {
                        List<string> row = new List<string>();
                        row.Add(certMoiCounter.ToString());
                        row.Add(moi);
                        tbl7.AddTableRow(row);

                        certMoiCounter++;
                    }

                }

                objPdfWriter.AddReportTable(tbl7, false);
                objPdfWriter.AddEmptyLine();


                objPdfWriter.Add_SubTitle("Test Summary - Overall ");
                objPdfWriter.AddEmptyLine();

                objPdfWriter.AddEmptyLine();
                // The same variable now holds a new table for the overall counts. The earlier
                // table has already been passed to the writer.
                tbl7 = new ReportTable();
                tbl7.TableHeadingRequired = true;
                tbl7.AddHeader("MOI Name",35);
                tbl7.AddHeader("Total",18);
                tbl7.AddHeader("PASS",6);
                tbl7.AddHeader("FAIL",6);
                tbl7.AddHeader("INCOMPLETE", 13);
                tbl7.AddHeader("NOT_SELECTED", 16);
                tbl7.AddHeader("OTHERS",8);
                // One row per entry of _testRunCompletedInfo.MOIs, in list order, showing the
                // counts taken from that object.
                for (int i = 0; i < _testRunCompletedInfo.MOIs.Count; i++)
                {
                    List<string> row71 = new List<string>();
                    row71.Add(_testRunCompletedInfo.MOIs[i].Moi.DeclaredName());
                    row71.Add(_testRunCompletedInfo.MOIs[i].TotalTestCaseCount.ToString());
                    row71.Add(_testRunCompletedInfo.MOIs[i].PassCount.ToString());
                    row71.Add(_testRunCompletedInfo.MOIs[i].FailCount.ToString());
                    row71.Add(_testRunCompletedInfo.MOIs[i].IncCount.ToString());
                    row71.Add(_testRunCompletedInfo.MOIs[i].NSCount.ToString());
                    row71.Add(_testRunCompletedInfo.MOIs[i].othersCount.ToString());
                    tbl7.AddTableRow(row71);

                }
                objPdfWriter.AddReportTable(tbl7,false);

                // Collects applicable MOIs that have no executed tests. They are reported after
                // all executed sections.
                List<PDAppMode> moiNotExecuted = new List<PDAppMode>();
                // This initial list is replaced by the dictionary value on each pass of the loop
                // below.
                List<TestCaseDetails> tcList = new List<TestCaseDetails>();
                // Sections appear in the order in which the dictionary returns its keys.
                foreach (PDAppMode moi in ModuleHelper.AllMoiExecutedTestList.Keys)
                {
                    tcList = ModuleHelper.AllMoiExecutedTestList[moi];
                    // Only MOIs with at least one executed test get result sections. Empty ones go
                    // to the not-executed check in the else branch.
                    if (tcList.Count > 0)  //Executed 
                    {
                        PDAppMode moitype1 = moi;
                        // USB Type-C gets an extra mapping table before its normal result table.
                        if (moitype1 == PDAppMode.TITLE_USBTYPEC)
                        {

                            ReportTable tbl = new ReportTable();
                            tbl.TableHeader = "USB-IF High Level Mapping Summary:";
                            tbl.TableHeadingRequired = true;
                            tbl.AddHeader("Sl No", 4);
                            tbl.AddHeader("Test Category", 20);
                            tbl.AddHeader("Test Group Description", iTab6Col1);     // iTab6Col1 = 50
                            tbl.AddHeader("Test Result", 26);

                            int count = 0;
                            int max = 0;
                            // For WOC devices each executed test is listed as it is. TestId fills
                            // the Test Category column and DisplayName fills the description
                            // column.
                            if(ModuleHelper.DUTType == USBPDDeviceType.WOC)
                            {
                                int serialNo = 1;
                                for (int j = 0; j < tcList.Count; j++)
                                {
                                    List<string> tcList32 = new List<string>();
                                    tcList32.Add(serialNo.ToString());
                                    tcList32.Add(tcList[j].TestId);
                                    tcList32.Add(tcList[j].DisplayName);
                                    tcList32.Add(tcList[j].TestResultObject.TestResult.DeclaredName());
                                    tbl.AddTableRow(tcList32);

                                    ++serialNo;
                                }
                            }
                            else
                            {
                                // The first four entries of ComplTestGrpList are left out. k
                                // starts at 4 and the loop runs max - 4 times, so it covers
                                // indices 4 to max - 1. With 10 groups it runs 6 times for k =
                                // 4..9. With fewer than 4 groups remainingCount is negative and no
                                // group rows are added.
                                count = 4;
                                max = ModuleHelper.ComplTestGrpList.Count;

                                int serialNo = 1;
                                int k = count;

                                int remainingCount = max - count;
                                for (int j = 0; j < remainingCount; j++)
                                {
                                    List<string> tcList32 = new List<string>();
                                    string id = serialNo.ToString();
                                    string name = ModuleHelper.ComplTestGrpList[k].TestgrpDisplayName;
                                    string desc = ModuleHelper.ComplTestGrpList[k].TestNameDesc;
                                    string result = "";

                                    // First pass: a group is marked SKIPPED as soon as any of its
                                    // tests shares a TestCaseEnum with an executed test. The break
                                    // leaves only the inner loop, but the result stays SKIPPED.
                                    if (ModuleHelper.ComplTestGrpList[k].TestList.Count != 0)
                                    {
                                        for (int i = 0; i < ModuleHelper.ComplTestGrpList[k].TestList.Count; i++)
                                        {
                                            for (int j1 = 0; j1 < tcList.Count; j1++)
                                            {
                                                if (ModuleHelper.ComplTestGrpList[k].TestList[i].TestCaseEnum == tcList[j1].TestCaseEnum)
                                                {
                                                    result = TestResult.SKIPPED.DeclaredName();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Second pass, only for groups that had a match. A matching
                                    // executed test whose result is PASS, FAIL or INC replaces
                                    // SKIPPED. A FAIL ends the search; otherwise the last
                                    // such test in the group's TestList order decides the shown
                                    // result. If all matching tests have other results, the group
                                    // stays SKIPPED.
                                    if (result != "")
                                    {
                                        // Example: for a group whose TestList is [t1, t2, t3] with
                                        // results PASS, FAIL, PASS, the result becomes PASS after
                                        // t1 and FAIL after t2, and then the loop stops. With
                                        // results INC, PASS and an unmatched t3, the result ends
                                        // as PASS.
                                        for (int i = 0; i < ModuleHelper.ComplTestGrpList[k].TestList.Count && result != TestResult.FAIL.DeclaredName(); i++)
                                        {
                                            for (int j1 = 0; j1 < tcList.Count; j1++)
                                            {
                                                if (ModuleHelper.ComplTestGrpList[k].TestList[i].TestCaseEnum == tcList[j1].TestCaseEnum)
                                                {
                                                    if (tcList[j1].TestResultObject.TestResult == TestResult.PASS || tcList[j1].TestResultObject.TestResult == TestResult.FAIL || tcList[j1].TestResultObject.TestResult == TestResult.INC)
                                                    {
                                                        result = tcList[j1].TestResultObject.TestResult.DeclaredName();
                                                        // The break leaves only the inner loop. For each
                                                        // group test, the first matching executed entry with
                                                        // PASS, FAIL or INC is used, and later entries in
                                                        // tcList with the same TestCaseEnum are not looked
                                                        // at for that test.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Only groups with a result get a row. serialNo
                                    // advances only then, so it stays continuous while k moves
                                    // through every group.
                                    if (result != "")
                                    {
                                        tcList32.Add(id);
                                        tcList32.Add(name);
                                        tcList32.Add(desc);
                                        tcList32.Add(result);

                                        tbl.AddTableRow(tcList32);
                                        serialNo++;
                                    }

                                    k++;
                                }
                            }

                            // The mapping table always starts on a new page.
                            objPdfWriter.StartNewPage();
                            objPdfWriter.AddReportTable(tbl, false);
                        }
                        // Every MOI except TB3_TITLE gets this nested result table, including USB
                        // Type-C after its mapping table. TB3_TITLE goes to FunctionalTestPdf
                        // instead.
                        if (tcList.Count > 0 && moitype1 != PDAppMode.TB3_TITLE)
                        {
                            tbl7 = new ReportTable();
                            tbl7.TableHeader = moitype1.DeclaredName() + " Result";
                            tbl7.TableHeadingRequired = true;
                            tbl7.AddHeader("Sl No", 5);
                            tbl7.AddHeader("Test ID", 20);
                            tbl7.AddHeader("Test Name", 60);
                            tbl7.AddHeader("Test Result", 15);
                            // i numbers only the top-level test rows. The nested rows below leave
                            // Sl No and Test ID empty.
                            int i = 1;
                            for (int j = 0; j < tcList.Count; j++)
                            {
                                TestCaseDetails tcObj = tcList[j];
                                List<string> row72 = new List<string>();
                                row72.Add(i.ToString());
                                row72.Add(tcObj.TestId);
                                row72.Add(tcObj.DisplayName);
                                row72.Add(tcObj.TestResultObject.TestResult.DeclaredName());
                                tbl7.AddTableRow(row72);

                                // Flattens the result tree depth first, each entry followed by its
                                // children, down to seven levels: k, m, n, n1, y1, y2 and y7.
                                // Children of the seventh level are not shown. From the second
                                // level down the indent is a single tab, so the text does not step
                                // in further at deeper levels.
                                for (int k = 0; k < tcObj.TestResultObject.TestList.Count; k++)
                                {
                                    // With TestName "VBUS check" and TestDesc "5.02 V" the cell
                                    // reads "VBUS check", a newline, and then ">> 5.02 V". The
                                    // second and third levels write ">>" without the space that
                                    // the other levels add.
                                    string parName = tcObj.TestResultObject.TestList[k].TestName + "\n";
                                    if (tcObj.TestResultObject.TestList[k].TestDesc != "")
                                    {
                                        parName = parName + ">> " + tcObj.TestResultObject.TestList[k].TestDesc;

                                    }
                                    List<string> row73 = new List<string>();
                                    row73.Add("");
                                    row73.Add("");
                                    row73.Add(parName);
                                    row73.Add(tcObj.TestResultObject.TestList[k].TestResult.DeclaredName());
                                    tbl7.AddTableRow(row73);

                                    List<PDTestResult> parList2 = tcObj.TestResultObject.TestList[k].TestList;
                                    for (int m = 0; m < parList2.Count; m++)
                                    {
                                        parName = "\t" + parList2[m].TestName + "\n";
                                        if (parList2[m].TestDesc != "")
                                        {
                                            parName = parName + "\t" + ">>" + parList2[m].TestDesc;
                                        }
                                        row73 = new List<string>();
                                        row73.Add("");
                                        row73.Add("");
                                        row73.Add(parName);
                                        row73.Add(parList2[m].TestResult.DeclaredName());
                                        tbl7.AddTableRow(row73);

                                        List<PDTestResult> parList3 = parList2[m].TestList;
                                        for (int n = 0; n < parList3.Count; n++)
                                        {
                                            parName = "\t" + parList3[n].TestName + "\n";
                                            if (parList3[n].TestDesc != "")
                                            {
                                                parName = parName + "\t" + ">>" + parList3[n].TestDesc;
                                            }
                                            row73 = new List<string>();
                                            row73.Add("");
                                            row73.Add("");
                                            row73.Add(parName);
                                            row73.Add(parList3[n].TestResult.DeclaredName());
                                            tbl7.AddTableRow(row73);

                                            List<PDTestResult> parList4 = parList3[n].TestList;
                                            for (int n1 = 0; n1 < parList4.Count; n1++)
                                            {
                                                parName = "\t" + parList4[n1].TestName + "\n";
                                                if (parList4[n1].TestDesc != "")
                                                {
                                                    parName = parName + "\t" + ">> " + parList4[n1].TestDesc;
                                                }
                                                row73 = new List<string>();
                                                row73.Add("");
                                                row73.Add("");
                                                row73.Add(parName);
                                                row73.Add(parList4[n1].TestResult.DeclaredName());
                                                tbl7.AddTableRow(row73);

                                                List<PDTestResult> parList5 = parList4[n1].TestList;
                                                for (int y1 = 0; y1 < parList5.Count; y1++)
                                                {
                                                    parName = "\t" + parList5[y1].TestName + "\n";
                                                    if (parList5[y1].TestDesc != "")
                                                    {
                                                        parName = parName + "\t" + ">> " + parList5[y1].TestDesc;
                                                    }
                                                    row73 = new List<string>();
                                                    row73.Add("");
                                                    row73.Add("");
                                                    row73.Add(parName);
                                                    row73.Add(parList5[y1].TestResult.DeclaredName());
                                                    tbl7.AddTableRow(row73);


                                                    List<PDTestResult> parList6 = parList5[y1].TestList;
                                                    for (int y2 = 0; y2 < parList6.Count; y2++)
                                                    {
                                                        parName = "\t" + parList6[y2].TestName + "\n";
                                                        if (parList6[y2].TestDesc != "")
                                                        {
                                                            parName = parName + "\t" + ">> " + parList6[y2].TestDesc;
                                                        }
                                                        row73 = new List<string>();
                                                        row73.Add("");
                                                        row73.Add("");
                                                        row73.Add(parName);
                                                        row73.Add(parList6[y2].TestResult.DeclaredName());
                                                        tbl7.AddTableRow(row73);


                                                        List<PDTestResult> parList7 = parList6[y2].TestList;
                                                        for (int y7 = 0; y7 < parList7.Count; y7++)
                                                        {
                                                            parName = "\t" + parList7[y7].TestName + "\n";
                                                            if (parList7[y7].TestDesc != "")
                                                            {
                                                                parName = parName + "\t" + ">> " + parList7[y7].TestDesc;
                                                            }
                                                            row73 = new List<string>();
                                                            row73.Add("");
                                                            row73.Add("");
                                                            row73.Add(parName);
                                                            row73.Add(parList7[y7].TestResult.DeclaredName());
                                                            tbl7.AddTableRow(row73);

                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The test's own description follows all of its nested rows,
                                // prefixed with " --- " in the Test Name column.
                                if (tcObj.TestResultObject.TestDesc != "")
                                {
                                    List<string> row74 = new List<string>();
                                    row74.Add("");
                                    row74.Add("");
                                    row74.Add(" --- "+tcObj.TestResultObject.TestDesc );
                                    row74.Add("");
                                    tbl7.AddTableRow(row74);
                                }

                                i++;
                            }


                            // After the table a page break follows, so the next MOI section starts
                            // on a fresh page.
                            objPdfWriter.AddReportTable(tbl7, false);
                            objPdfWriter.StartNewPage();
                        }
                        else if(tcList.Count > 0)
                        {
                            // TB3_TITLE results get the functional layout. FunctionalTestPdf adds
                            // its own page break at the end.
                            FunctionalTestPdf(tcList, ref objPdfWriter);
                        }
                    
                        // The eye diagram image is added after the tables of the USB Type-C or
                        // Monitor MOI. It needs the eye diagram flag, one of those MOIs in
                        // SelectedMOI, and an existing file. When both MOIs have executed tests,
                        // the same file is added once for each.
                        if (m_SelectEyeDiagram && (moitype1 == PDAppMode.TITLE_USBTYPEC || moitype1 == PDAppMode.TITLE_MONITOR))
                        {
                            if (ModuleHelper.SelectedMOI.Contains(PDAppMode.TITLE_USBTYPEC) || ModuleHelper.SelectedMOI.Contains(PDAppMode.TITLE_MONITOR))
                            {
                                if (System.IO.File.Exists(ModuleHelper.ED_SelPkt_Filename_FULL))
                                {
                                    // The bitmap is opened only to read its pixel size for the
                                    // image entry. It is disposed once the entry has been added.
                                    Bitmap b = new Bitmap(ModuleHelper.ED_SelPkt_Filename_FULL);
                                    ReportImage img = new ReportImage();
                                    img.AutoSize = false;
                                    img.ImgWidth = b.Width;
                                    img.ImgHeight = b.Height;
                                    img.ImagePath = ModuleHelper.ED_SelPkt_Filename_FULL;
                                    img.ImageTitle = "BMC Eye Diagram";
                                    img.ImageDescription = "";
                                    objPdfWriter.AddSavedImages(img);

                                    b.Dispose();
                                }
                            }

                        }

                        // The power capacity table is built only for the PWR_CAPACITY MOI and only
                        // when port A data exist.
                        if (moitype1 == PDAppMode.PWR_CAPACITY && ModuleHelper.objportAdatalst != null)
                        {
                            ReportTable tbl2 = new ReportTable();
                            tbl2.TableHeader = "Power Capacity Test Info:";
                            // Nine columns at width 10 give 90, and with a second port there are
                            // 17 columns, so the width drops to 6 to give 102, close to the
                            // one-port total.
                            int width = 10;
                            if (((int)ModuleHelper.TbtPortNo) >= 2)
                            {
                                width = 6;
                            }
                            tbl2.TableHeadingRequired = true;
                            tbl2.AddHeader("Measure", width);
                            tbl2.AddHeader("PDO(V) Port(A)", width);
                            tbl2.AddHeader("Load (I)", width);
                            tbl2.AddHeader("VBUS (V)", width);
                            tbl2.AddHeader("VBUS (I)", width);
                            tbl2.AddHeader("Power (W)", width);
                            tbl2.AddHeader("Result", width);
                            tbl2.AddHeader("Spec Min(V)", width);
                            tbl2.AddHeader("Spec Max(V)", width);
                            // Port B columns are added only when the port number is 2 or more and
                            // port B data exist. The row code below uses the same test, so headers
                            // and cells stay in step.
                            if (((int)ModuleHelper.TbtPortNo) >= 2 && ModuleHelper.objportBdatalst != null)
                            {
                                tbl2.AddHeader("PDO(V) Port(B)", width);
                                tbl2.AddHeader("Load (I)", width);
                                tbl2.AddHeader("VBUS (V)", width);
                                tbl2.AddHeader("VBUS (I)", width);
                                tbl2.AddHeader("Power (W)", width);
                                tbl2.AddHeader("Result", width);
                                tbl2.AddHeader("Spec Min(V)", width);
                                tbl2.AddHeader("Spec Max(V)", width);
                            }

                            List<string> tblRow = new List<string>();
                            // The same value is passed to every GetDecimalWithoutRounding call in
                            // this table.
                            int back = 6;
                            // Each data entry gives two rows, VBUS and then Vconn, so the table
                            // has 2 × objportAdatalst.Count rows. Port B is read with the same
                            // index, so its list needs at least as many entries as port A's.
                            // Otherwise the index throws, the outer catch runs and no PDF is
                            // saved.
                            for (int i = 0; i < ModuleHelper.objportAdatalst.Count; i++)
                            {
                                tblRow = new List<string>();
                                tblRow.Add("VBUS");
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dVBUS_volt.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dLoad.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(back));
                                // The power column is measured voltage times measured current. For
                                // example, 5 V × 3 A shows 15 W.
                                tblRow.Add((ModuleHelper.objportAdatalst[i].dMeasure_Vbus_V * ModuleHelper.objportAdatalst[i].dMeasure_VBUS_crnt).GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].resultVBUSvolt.DeclaredName());
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(back));

                                if (((int)ModuleHelper.TbtPortNo) >= 2 && ModuleHelper.objportBdatalst != null)
                                {
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dVBUS_volt.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dLoad.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dMeasure_Vbus_V.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dMeasure_VBUS_crnt.GetDecimalWithoutRounding(back));
                                    tblRow.Add((ModuleHelper.objportBdatalst[i].dMeasure_Vbus_V * ModuleHelper.objportBdatalst[i].dMeasure_VBUS_crnt).GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].resultVBUSvolt.DeclaredName());
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVBUSmin.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVBUSmax.GetDecimalWithoutRounding(back));
                                }

                                tbl2.AddTableRow(tblRow);
                                tblRow = new List<string>();
                                tblRow.Add("Vconn");
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dVVCONN_volt.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dVConn_Crnt.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(back));
                                // Vconn power is formed in the same way, from the measured Vconn
                                // voltage and current.
                                tblRow.Add((ModuleHelper.objportAdatalst[i].dMeasure_VCONN_Volt * ModuleHelper.objportAdatalst[i].dMeasure_VCONN_crnt).GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].resultVCONNvolt.DeclaredName());
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(back));
                                tblRow.Add(ModuleHelper.objportAdatalst[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(back));

                                if (((int)ModuleHelper.TbtPortNo) >= 2 && ModuleHelper.objportBdatalst != null)
                                {
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dVVCONN_volt.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dVConn_Crnt.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dMeasure_VCONN_Volt.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dMeasure_VCONN_crnt.GetDecimalWithoutRounding(back));
                                    tblRow.Add((ModuleHelper.objportBdatalst[i].dMeasure_VCONN_Volt * ModuleHelper.objportBdatalst[i].dMeasure_VCONN_crnt).GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].resultVCONNvolt.DeclaredName());
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVCONNmin.GetDecimalWithoutRounding(back));
                                    tblRow.Add(ModuleHelper.objportBdatalst[i].dSpecLimitVCONNmax.GetDecimalWithoutRounding(back));
                                }
                                tbl2.AddTableRow(tblRow);
                            }
                            objPdfWriter.AddReportTable(tbl2, false);
                        }

                    }
                    else
                    {
                        // An MOI with no executed tests is reported later only if it applies to
                        // the current certification.
                        if (ModuleHelper.ApplicableMOI_CurrentCerification.Contains(moi))
                        {
                            moiNotExecuted.Add(moi);
                        }

                    }

                }
                // Each applicable MOI that was not executed gets a table built from the full test
                // list rather than from the executed tests.
                for (int i1 = 0; i1 < moiNotExecuted.Count; i1++)
                {

                    List<TestCaseDetails> tcList4 = new List<TestCaseDetails>();

                    // The out argument always overwrites the list created above, so the count
                    // check reads whatever TryGetValue writes back.
                    ModuleHelper.AllMoiTestList.TryGetValue(moiNotExecuted[i1], out tcList4);
                    if (tcList4.Count > 0)
                    {
                        ReportTable tbl4 = new ReportTable();
                        tbl4.TableHeader = "Not Selected MOI - " + moiNotExecuted[i1].DeclaredName();
                        tbl4.TableHeadingRequired = true;
                        tbl4.AddHeader("Sl No", 5);
                        tbl4.AddHeader("Test ID", 20);
                        tbl4.AddHeader("Test Name", 60);
                        tbl4.AddHeader("Test Result", 15);

                        for (int j = 0; j < tcList4.Count; j++)
                        {
                            List<string> rowDat3 = new List<string>();
                            // Serial numbers here come straight from the loop index, so the first
                            // test is 1.
                            rowDat3.Add((j + 1).ToString());
                            rowDat3.Add(tcList4[j].TestId);
                            rowDat3.Add(tcList4[j].DisplayName);
                            rowDat3.Add(tcList4[j].TestResultObject.TestResult.DeclaredName());
                            tbl4.AddTableRow(rowDat3);

                        }
                        objPdfWriter.AddReportTable(tbl4, false);
                    }

                }


                // A saved PDF is signed; a failed save leaves no trace apart from any exception
                // it throws.
                if (objPdfWriter.SaveReportToFile(filename))
                {
                    // Signing runs only on the file name that was just saved successfully.
                    reportSigner.SignReport(new Brivatra.Report.SignLib.ReportSignParam(filename, Brivatra.Report.SignLib.FileType.PDF));
                }

            }
            catch (Exception ex)
            {
                // The logged text is labelled "Generate_Summary_PDF()", so log searches for errors
                // from this method must use that label.
                DebugModeHelper("Generate_Summary_PDF() -->>" + ex.ToString());
            }


        }

        /// <summary>
        /// Writes the functional layout for one MOI. A summary table of every test comes first,
        /// then a detail table for each test that has secondary results, and a page break at the
        /// end. It returns false only when an exception was caught, and then the writer may hold a
        /// partly written section.
        /// </summary>
        public bool FunctionalTestPdf(List<TestCaseDetails> testCaseList, ref ReportModule_PDF objPdfWriter)
        {
            bool retVal = true;

            try
            {
                ReportTable tbl5 = new ReportTable();
                tbl5.TableHeader = "Functional Tests Result Summary:";
                tbl5.TableHeadingRequired = true;
                tbl5.AddHeader("Sl No", 6);
                tbl5.AddHeader("Test ID", 8);

                tbl5.AddHeader("Test Name", 32);
                tbl5.AddHeader("Result", 12);
                tbl5.AddHeader("Details", 42);

                for (int j = 0; j < testCaseList.Count; j++)
                {
                    TestCaseDetails tfObj = testCaseList[j];

                    List<string> dataList = new List<string>();
                    dataList.Add((j + 1).ToString());
                    // The Details column below calls ToString on TestDesc, so a null description
                    // throws. The catch then logs it and the method returns false.
                    dataList.Add(tfObj.TestId.ToString());
                    dataList.Add(tfObj.DisplayName);
                    dataList.Add(tfObj.TestResultObject.TestResult.DeclaredName());
                    dataList.Add(tfObj.TestResultObject.TestDesc.ToString());
                    tbl5.AddTableRow(dataList);
                }
                objPdfWriter.AddReportTable(tbl5, false);
                objPdfWriter.AddEmptyLine();

                // Makes sure the detail heading is written once and only when at least one test
                // has secondary results.
                bool subSecPresent = false;
                for (int j = 0; j < testCaseList.Count; j++)
                {
                    TestCaseDetails tfObj = testCaseList[j];
                    // For a test shown as "Link Test" with result PASS, the table header reads
                    // "Link Test - PASS".
                    string subsecTitle = tfObj.DisplayName.ToString() + " - " + tfObj.TestResultObject.TestResult.DeclaredName();

                    // Tests without secondary results get no detail table. Their single summary
                    // row is all the report shows for them.
                    if (tfObj.TestResultObject.SecTestList.Count > 0)
                    {
                        if(subSecPresent == false)
                        {
                            objPdfWriter.Add_SubTitle("Functional Tests Result Detail");
                            objPdfWriter.AddEmptyLine();

                            subSecPresent = true;
                        }
                        

                        tbl5 = new ReportTable();
                        tbl5.TableHeader = subsecTitle;
                        tbl5.TableHeadingRequired = true;
                        tbl5.AddHeader("Sl No", 6);
                        tbl5.AddHeader("Test Name", 30);
                        tbl5.AddHeader("Test Result", 12);
                        tbl5.AddHeader("Details", 40);
                        for (int k = 0; k < tfObj.TestResultObject.SecTestList.Count; k++)
                        {
                            List<string> dataList = new List<string>();
                            dataList.Add((k + 1).ToString());
                            dataList.Add(tfObj.TestResultObject.SecTestList[k].TestName.ToString());
                            // Secondary entries get their result from GetTestResult() rather than
                            // from a TestResult property.
                            dataList.Add(tfObj.TestResultObject.SecTestList[k].GetTestResult().DeclaredName());
                            dataList.Add(tfObj.TestResultObject.SecTestList[k].TestDesc.ToString());
                            tbl5.AddTableRow(dataList);
                        }
                        objPdfWriter.AddReportTable(tbl5, false);
                        objPdfWriter.AddEmptyLine();
                    }

                }

                // The caller adds no page break on this path, so this one is what separates the
                // functional section from the next MOI.
                objPdfWriter.StartNewPage();

            }
            catch (Exception ex)
            {
                DebugModeHelper("USB-PD : BRIVATRA_Report_Module : FunctionalTestPdf() -> " + ex.ToString());
                retVal = false;
            }

            return retVal;
        }


        /// <summary>
        /// Copies run artifacts into folderlocation. Each flag turns on one step, while the device
        /// data file is always copied. An exception in any step skips all the steps after it, and
        /// the error goes to the debug log only.
        /// </summary>
        public void DataInMainFolder(string folderlocation, bool DebugLogger = true, bool Timestamp = true, bool DetailedLogger = true, bool VIFLoaded = true)
        {
            try
            {
                // One timestamp is shared by all the copies, so the files from one call carry the
                // same suffix.
                string dateTime = ModuleHelper.GetCurrentDateAndTime();
           
                if (DebugLogger)
                {
                    //1---DEbug Logger
                    FWAppObj.FWHost.WaitForDebugLogWriteCompletion();
                    // The wait is called before the log file is read, so any write it waits for is
                    // included in the copy.
                    string srcLogfile = ModuleHelper.DirDebugFilePath;
                    string destLogfile = folderlocation + "\\DebugLogger_" + dateTime + ".log";
                    if (File.Exists(srcLogfile))
                    {
                        // The debug log is copied with the copyFile helper, while the other steps
                        // call File.Copy directly.
                        copyFile(srcLogfile, destLogfile);
                    }


                }
                
                if(Timestamp)
                {
                    //2---Time stamp
                    string TempReportFolder = ModuleHelper.TempReportFolder;
                    // The file name is appended to TempReportFolder, so that folder path must end
                    // with a separator.
                    string logfile = TempReportFolder + "AppData\\DebugLogger_TimeStamp.txt";
                    string destLogfile = folderlocation + "\\DebugLogger_TimeStamp_" + dateTime + ".txt";
                    if (File.Exists(logfile))
                    {
                        // File.Copy without the overwrite argument throws if the destination
                        // exists. A clash with an existing file therefore ends the method here.
                        File.Copy(logfile, destLogfile);
                    }
                }

                if(DetailedLogger)
                {
                    //3--Detailed Logger  
                    string TempReportFolder = ModuleHelper.TempReportFolder;
                    // The detailed log is read from the same AppData subfolder as the timestamp
                    // log and gets the same timestamp suffix.
                    string logfile = TempReportFolder + "AppData\\DebugLogger_DetailLogger.txt";
                    string destLogfile = folderlocation + "\\DebugLogger_DetailLogger_" + dateTime + ".txt";
                    if (File.Exists(logfile))
                    {
                        File.Copy(logfile, destLogfile);

                    }
                }

                // The source is the FRAM file name with ".deb" appended. The destination name has
                // no timestamp, so if the folder already holds SyaData.deb, File.Copy throws and
                // the VIF step is skipped.
                string dutinfo = FWAppObj.FWHost.SysFRAMFileName + ".deb";
                string destFile = folderlocation + "\\SyaData.deb";
                if (File.Exists(dutinfo))
                {
                    File.Copy(dutinfo, destFile);
                   
                }

                // The VIF folder is copied only when the caller asks for it and a VIF is actually
                // loaded.
                if(VIFLoaded)
                {
                    if (ModuleHelper.IsVIFLoaded)
                    {
                        string folderLocation = folderlocation + "\\VIF";
                        // The destination subfolder is created first, so the copy below has a
                        // place to write into.
                        if (!Directory.Exists(folderLocation))
                        {
                            Directory.CreateDirectory(folderLocation);
                        }
                        // AppDataFolder must end with a separator for this path to point at its
                        // VIF subfolder.
                        string srcPath = FWAppObj.FWHost.AppDataFolder + "VIF";
                        if (Directory.Exists(srcPath))
                        {
                            USB_PD_Engine.DirectoryCopy(srcPath, folderLocation, true);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A caught exception is only logged. The caller gets no sign that some copies were
                // skipped.
                DebugModeHelper("DataInMainFolder -- >> " + ex.ToString());
            }
        
        }

        /// <summary>
        /// Moves one eye cross-point file into a subfolder of pd2Dir by copying it and then
        /// deleting the source. The index crossPointIndex must be valid for Eye_All_CrossPoints.
        /// </summary>
        public void CopyAllToDirectory(int crossPointIndex, string getEyeCrossPtName, string eyeFolderName, string pd2Dir)
        {
            // If copyFile throws, control jumps to the catch before File.Delete, so the source
            // file is kept and nothing is removed.
            try
            {
                string eyeDiagramAllPoints = pd2Dir + "\\" + eyeFolderName;
                // CreateDirectory also succeeds when the folder already exists, so repeated calls
                // with the same eyeFolderName write into one shared subfolder.
                Directory.CreateDirectory(eyeDiagramAllPoints);

                if(Directory.Exists(eyeDiagramAllPoints))
                {
                    copyFile(ModuleHelper.Eye_All_CrossPoints[crossPointIndex], eyeDiagramAllPoints + "\\" + getEyeCrossPtName);
                    // The source is deleted only after the copy returns, which makes the whole
                    // operation a move.
                    File.Delete(ModuleHelper.Eye_All_CrossPoints[crossPointIndex]);
                     
                }
            }
            catch(Exception ex)
            {
                // Errors from this method are logged under the "DataInMainFolder" label, not under
                // this method's own name.
                DebugModeHelper("DataInMainFolder -- >> " + ex.ToString());
            }
        }
    }
}
