/*
 * Builds report rows and a PDF section from two parallel sources of port data,
 * ModuleHelper.VIFInfo_VIF_Port1 and ModuleHelper.VIFInfo_GetCaps_Port1. Each PD_ReportDataRowInfo
 * pairs a value from the first source (strParamVIfile) with the matching value from the second
 * (strParamProdCap). Several row builders walk both sources by the same enum index or list index.
 * The two copy methods pad the shared PDO, SVID and mode lists with nulls so that an index valid
 * in one list is also valid in the other. Every method catches its own exceptions and logs them
 * through HostRef, so a failure yields partial output rather than a thrown error.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using Newtonsoft.Json;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {

        #region PDP calculator


        /// <summary>
        /// Builds the sink power rows: first a block of enum-indexed fields, then, for each sink
        /// PDO, a Supply Type row followed by rows chosen by that type. A Fixed PDO yields three
        /// rows (Supply Type, Voltage, OP Current), Battery and Variable yield four (Supply Type,
        /// Min, Max and one operating row), and any other type yields three (Supply Type, Min,
        /// Max). Rows keep their insertion order.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdatePowerCapSnk()
        {
            List<PD_ReportDataRowInfo> reportlist = new List<PD_ReportDataRowInfo>();
            try
            {
                int idx = iTab6Col4;
                int iMax = iTab6Col4 + 7;
                // Each index is cast to PDVendorInfoFields, so the rows cover the six fields
                // numbered iTab6Col4+1 through iTab6Col4+6, with iTab6Col4 itself skipped. For
                // example, if iTab6Col4 were 40, fields 41 to 46 would be reported.
                for (int idx1 = idx + 1; idx1 < iMax; idx1++)
                {
                    // The same field is looked up in both sources, and the VIFSpecValueDesc of
                    // each becomes the row's two value columns.
                    VIFElement v = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement((PDVendorInfoFields)idx1);
                    VIFElement c = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement((PDVendorInfoFields)idx1);
                    reportlist.Add(new PD_ReportDataRowInfo(((PDVendorInfoFields)idx1).DeclaredName(), v.VIFSpecValueDesc,
                                                            c.VIFSpecValueDesc));
                }

                // The count comes from the VIF list alone, yet j also indexes the GetCaps list.
                // Both lists must therefore have the same length, which copyPowerinfo ensures by
                // padding the shorter one with nulls. A null entry only leaves its column unset.
                for (int j = 0; j < ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO.Count; j++)
                {
                    PD_ReportDataRowInfo prData1 = new PD_ReportDataRowInfo("Supply Type #" + (j + 1).ToString());
                    if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j] != null)
                        prData1.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].Supply_Type.DeclaredName();
                    if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j] != null)
                        prData1.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].Supply_Type.DeclaredName();
                    reportlist.Add(prData1);
                    // The types are compared by declared-name string. If either side is Fixed,
                    // this branch runs for both sides, so a side naming another type still gets
                    // Voltage and OpCurrent values read from its own PDO.
                    if (prData1.strParamVIfile == PowerSupplyType.Fixed.DeclaredName() ||
                        prData1.strParamProdCap == PowerSupplyType.Fixed.DeclaredName())
                    {
                        PD_ReportDataRowInfo prData2 = new PD_ReportDataRowInfo("Voltage #" + (j + 1).ToString());
                        PD_ReportDataRowInfo prData3 = new PD_ReportDataRowInfo("OP Current #" + (j + 1).ToString());
                        if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j] != null)
                        {
                            // Each value is shown as SpecValue in hex followed by DecValue with up
                            // to two decimals. For example, SpecValue 100 with DecValue 5 gives
                            // "0x64(5V)", and DecValue 3.25 gives "(3.25V)". Under the "#.##"
                            // pattern a DecValue of 0 prints as an empty string, giving "0x0(V)".
                            prData2.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].Voltage.SpecValue) +
                                                             "(" +
                                                             ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].Voltage.DecValue.ToString("#.##") +
                                                             "V)";
                            prData3.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].OpCurrent.SpecValue) +
                                                             "(" +
                                                             ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].OpCurrent.DecValue.ToString("#.##") +
                                                             "A)";
                        }
                        if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j] != null)
                        {
                            prData2.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].Voltage.SpecValue) + "(" +
                                                             ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].Voltage.DecValue.ToString("#.##") +
                                                             "V)";
                            prData3.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].OpCurrent.SpecValue) + "(" +
                                                             ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].OpCurrent.DecValue.ToString("#.##") +
                                                             "A)";
                        }

                        reportlist.Add(prData2);
                        reportlist.Add(prData3);
                    }
                    else
                    {
                        // This branch also runs when neither side is Fixed because both entries
                        // are null; the min/max rows are then added without values set here, and
                        // no operating row follows unless a side names Battery or Variable.
                        PD_ReportDataRowInfo prData4 = new PD_ReportDataRowInfo("Min Voltage #" + (j + 1).ToString());
                        PD_ReportDataRowInfo prData5 = new PD_ReportDataRowInfo("Max Voltage #" + (j + 1).ToString());
                        if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j] != null)
                        {
                            prData4.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].MinVoltage.SpecValue) + "(" +
                                                             ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].MinVoltage.DecValue.ToString("#.##") +
                                                             "V)";
                            prData5.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].MaxVoltage.SpecValue) + "(" +
                                                             ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].MaxVoltage.DecValue.ToString("#.##") +
                                                             "V)";
                        }

                        if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j] != null)
                        {
                            prData4.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].MinVoltage.SpecValue) + "(" +
                                                             ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].MinVoltage.DecValue.ToString("#.##") +
                                                             "V)";
                            prData5.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].MaxVoltage.SpecValue) + "(" +
                                                             ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].MaxVoltage.DecValue.ToString("#.##") +
                                                             "V)";
                        }

                        reportlist.Add(prData4);
                        reportlist.Add(prData5);
                        // This check is made again after the min/max rows are added. Battery adds
                        // an Op Power row and Variable adds an Op Current row. If the two sides
                        // name different non-Fixed types, Battery is tested first and wins.
                        if (prData1.strParamVIfile == PowerSupplyType.Battery.DeclaredName() ||
                            prData1.strParamProdCap == PowerSupplyType.Battery.DeclaredName())
                        {
                            // Battery PDOs get an operating power row in watts, built with the
                            // same hex-plus-decimal format as the rows above.
                            PD_ReportDataRowInfo prData2 = new PD_ReportDataRowInfo("Op Power #" + (j + 1).ToString());
                            if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j] != null)
                            {
                                prData2.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].OpPower.SpecValue) + "(" +
                                                                 ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].OpPower.DecValue.ToString("#.##") +
                                                                 "W)";

                            }

                            if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j] != null)
                            {
                                prData2.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].OpPower.SpecValue) + "(" +
                                                                 ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].OpPower.DecValue.ToString("#.##") +
                                                                 "W)";
                            }

                            reportlist.Add(prData2);
                        }
                        else if (prData1.strParamVIfile == PowerSupplyType.Variable.DeclaredName() ||
                                 prData1.strParamProdCap == PowerSupplyType.Variable.DeclaredName())
                        {
                            // This row takes the same "Op Current #n" label as the Fixed branch,
                            // so the label alone does not show which type produced it.
                            PD_ReportDataRowInfo prData2 = new PD_ReportDataRowInfo("Op Current #" + (j + 1).ToString());
                            if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j] != null)
                            {
                                prData2.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].OpCurrent.SpecValue) + "(" +
                                                                 ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO[j].OpCurrent.DecValue.ToString("#.##") +
                                                                 "A)";

                            }
                            if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j] != null)
                            {
                                prData2.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].OpCurrent.SpecValue) + "(" +
                                                                 ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO[j].OpCurrent.DecValue.ToString("#.##") +
                                                                 "A)";
                            }
                            reportlist.Add(prData2);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged rather than rethrown, so the caller receives whatever
                // rows were added before the failure.
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module:UpdatePower Sink Capablilities", ex);
            }
            return reportlist;

        }
        #endregion



        #region AMA



        private List<PD_ReportDataRowInfo> UpdateAMAinfo()
        {
            List<PD_ReportDataRowInfo> reportlist = new List<PD_ReportDataRowInfo>();
            try
            {

            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module : UpdateAMAinfo() : ", ex);
            }
            return reportlist;
        }
        #endregion

        #region Cable

        /// <summary>
        /// Builds the cable rows, reading each field from both sources in the same two-column form
        /// as the first block of the sink rows.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdateCableinfo()
        {
            List<PD_ReportDataRowInfo> reportlist = new List<PD_ReportDataRowInfo>();
            try
            {
                // The Cable range is hard-coded as fields 49 to 60 (CABLE_HW_VERS to
                // MAX_VBUS_VOLTAGE_VDM_V2), which is twelve rows. It relies on the numeric layout
                // of PDVendorInfoFields, the same way the sink rows above do.
                int idx = 48;
                int iMax = idx + 13;
                // The upper bound is exclusive, so the 13 in iMax must stay one more than the row
                // count if the range changes.
                for (int idx1 = idx + 1; idx1 < iMax; idx1++)
                {
                    VIFElement v = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement((PDVendorInfoFields)idx1);
                    VIFElement c = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement((PDVendorInfoFields)idx1);
                    reportlist.Add(new PD_ReportDataRowInfo(((PDVendorInfoFields)idx1).DeclaredName(), v.VIFSpecValueDesc,
                                                            c.VIFSpecValueDesc));
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module : UpdateCableinfo() : ", ex);
            }
            return reportlist;

        }
        #endregion

        #region Type-C      
        /// <summary>
        /// Builds the Type-C rows by the same per-field lookup in both sources.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdateType_Cinfo()
        {
            List<PD_ReportDataRowInfo> reportlist = new List<PD_ReportDataRowInfo>();
            try
            {
                // Fields 110 to 125, between VIF_TYPE_C_START and VIF_TYPE_C_STOP: the Type-C
                // fields.
                int idx = 109;
                // With the exclusive bound, idx+17 stops after field 125, giving sixteen rows.
                int iMax = idx + 17;
                for (int idx1 = idx + 1; idx1 < iMax; idx1++)
                {
                    VIFElement v = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement((PDVendorInfoFields)idx1);
                    VIFElement c = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement((PDVendorInfoFields)idx1);
                    reportlist.Add(new PD_ReportDataRowInfo(((PDVendorInfoFields)idx1).DeclaredName(), v.VIFSpecValueDesc,
                                                            c.VIFSpecValueDesc));
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module : UpdateType_Cinfo() : ", ex);
            }

            return reportlist;
        }
        #endregion

        #region Methods

        #region Copy List Dataset

        /// <summary>
        /// Makes the SVID lists of both sources equal in length, then makes the ModeList at each
        /// SVID index equal in length, padding the shorter side with nulls. The changes are made in
        /// place on the shared ModuleHelper objects and persist after the call.
        /// </summary>
        private void copyDeviceinfo()
        {
            try
            {
                // Example: three VIF SVIDs against five GetCaps SVIDs gives iDiff 2, so two nulls
                // are appended to the VIF list. When the counts are already equal, neither branch
                // runs.
                if (ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Count < ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList.Count)
                {
                    int iDiff = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList.Count - ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Count;
                    for (int i = 0; i < iDiff; i++)
                    {
                        ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Add(null);
                    }
                }
                else if (ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Count > ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList.Count)
                {
                    int iDiff = ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Count - ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList.Count;
                    for (int i = 0; i < iDiff; i++)
                    {
                        ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList.Add(null);
                    }
                }

                // After the padding above, both SVID lists have this count, so indexing the
                // GetCaps list with itr1 stays in range.
                for (int itr1 = 0; itr1 < ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Count; itr1++)
                {
                    int iCount1 = 0;
                    int iCount2 = 0;
                    // A null SVID entry, including one just added as padding, counts as zero
                    // modes.
                    if (ModuleHelper.VIFInfo_VIF_Port1.SVIDList[itr1] != null)
                        iCount1 = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[itr1].ModeList.Count;
                    if (ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[itr1] != null)
                        iCount2 = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[itr1].ModeList.Count;

                    if (iCount1 < iCount2)
                    {
                        for (int i = 0; i < (iCount2 - iCount1); i++)
                        {
                            // If the shorter side's SVID entry is null, it has no ModeList to
                            // extend, so the loop runs but adds nothing, and the mode counts at
                            // that index stay unequal.
                            if (ModuleHelper.VIFInfo_VIF_Port1.SVIDList[itr1] != null)
                                ModuleHelper.VIFInfo_VIF_Port1.SVIDList[itr1].ModeList.Add(null);
                        }
                    }
                    else if (iCount1 > iCount2)
                    {
                        for (int i = 0; i < (iCount1 - iCount2); i++)
                        {
                            if (ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[itr1] != null)
                                ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[itr1].ModeList.Add(null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module : copyDeviceinfo() - ", ex);
            }

        }

        /// <summary>
        /// Pads the sink PDO lists and, separately, the source PDO lists of both sources with nulls
        /// until each pair has equal length. Calling it again changes nothing, because the counts
        /// already match. UpdatePowerCapSnk depends on the sink pair being equal.
        /// </summary>
        private void copyPowerinfo()
        {
            try
            {
                if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO.Count < ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO.Count)
                {
                    int iDiff = ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO.Count - ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO.Count;
                    for (int i = 0; i < iDiff; i++)
                    {
                        ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO.Add(null);
                    }
                }
                else if (ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO.Count > ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO.Count)
                {
                    int iDiff = ModuleHelper.VIFInfo_VIF_Port1.ListSinkPDO.Count - ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO.Count;
                    for (int i = 0; i < iDiff; i++)
                    {
                        ModuleHelper.VIFInfo_GetCaps_Port1.ListSinkPDO.Add(null);
                    }
                }

                // The source lists are matched independently of the sink lists, so the sink and
                // source counts may still differ from each other.
                if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count < ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO.Count)
                {
                    int iDiff = ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO.Count - ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count;
                    for (int i = 0; i < iDiff; i++)
                    {
                        ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Add(null);
                    }
                }
                else if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count > ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO.Count)
                {
                    int iDiff = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count - ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO.Count;
                    for (int i = 0; i < iDiff; i++)
                    {
                        ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO.Add(null);
                    }
                }
            }
            catch (Exception ex)
            {

                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module : copyPowerinfo() - ", ex);
            }
        }
        #endregion

        /// <summary>
        /// Writes a summary table with one row per test case, then a detail table for each case
        /// that has secondary tests, and finally starts a new page. Returns true on success and
        /// false if any step throws.
        /// </summary>
        public bool FunctionalTestPdf(List<TestCaseDetails> testCaseList, ref ReportModule_PDF objPdfWriter)
        {
            bool bRetVal = true;
            try
            {
                ReportTable objDataTable = new ReportTable();
                objDataTable.TableHeader = "Functional Tests Result Summary:";
                objDataTable.TableHeadingRequired = true;
                // The column widths 6, 8, 32, 12 and 42 sum to 100.
                objDataTable.AddHeader("Sl No", 6);
                objDataTable.AddHeader("Test ID", 8);
                objDataTable.AddHeader("Test Name", 32);
                objDataTable.AddHeader("Result", 12);
                objDataTable.AddHeader("Details", 42);

                // Sl No is numbered from 1 in list order, independent of TestId.
                for (int i = 0; i < testCaseList.Count; i++)
                {
                    TestCaseDetails testCaseObj = testCaseList[i];
                    List<String> aRowData = new List<String>();
                    aRowData.Add((i + 1).ToString());
                    aRowData.Add(testCaseObj.TestId.ToString());
                    aRowData.Add(testCaseObj.DisplayName);
                    aRowData.Add(testCaseObj.TestResultObject.TestResult.DeclaredName());
                    aRowData.Add(testCaseObj.TestResultObject.TestDesc.ToString());
                    objDataTable.AddTableRow(aRowData);
                }
                objPdfWriter.AddReportTable(objDataTable, false);
                objPdfWriter.AddEmptyLine();

                // This flag makes the detail subtitle appear once, just before the first detail
                // table. If no case has secondary tests, the subtitle is never written.
                bool bSubTitleReq = false;
               
                for (int i = 0; i < testCaseList.Count; i++)
                {
                    TestCaseDetails testCaseObj = testCaseList[i];
                    // This string becomes the detail table's header, for example a test named
                    // Attach with a passing result gives "Attach - " followed by that result's
                    // declared name.
                    string sDesc = testCaseObj.DisplayName.ToString() + " - " + testCaseObj.TestResultObject.TestResult.DeclaredName();
                    // A case without secondary tests gets a row in the summary but no detail
                    // table.
                    if (testCaseObj.TestResultObject.SecTestList.Count > 0)
                    {
                        if (!bSubTitleReq)
                        {
                            objPdfWriter.Add_SubTitle("Functional Tests Result Detail");
                            objPdfWriter.AddEmptyLine();
                            bSubTitleReq = true;
                        }

                        objDataTable = new ReportTable();
                        objDataTable.TableHeader = sDesc;
                        objDataTable.TableHeadingRequired = true;
                        // The detail column widths 6, 30, 12 and 40 sum to 88.
                        objDataTable.AddHeader("Sl No", 6);
                        objDataTable.AddHeader("Test Name", 30);
                        objDataTable.AddHeader("Test Result", 12);
                        objDataTable.AddHeader("Details", 40);
                        for (int j = 0; j < testCaseObj.TestResultObject.SecTestList.Count; j++)
                        {
                            List<String> aRowData = new List<String>();
                            aRowData.Add((j + 1).ToString());
                            aRowData.Add(testCaseObj.TestResultObject.SecTestList[j].TestName.ToString());
                            // Secondary results come from GetTestResult(), whereas the summary
                            // reads the TestResult property of the case's own result object.
                            aRowData.Add(testCaseObj.TestResultObject.SecTestList[j].GetTestResult().DeclaredName());
                            aRowData.Add(testCaseObj.TestResultObject.SecTestList[j].TestDesc.ToString());
                            objDataTable.AddTableRow(aRowData);
                        }
                        objPdfWriter.AddReportTable(objDataTable, false);
                        objPdfWriter.AddEmptyLine();
                    }
                }

                // The new page is started only when every table was written without an exception.
                objPdfWriter.StartNewPage();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : BRIVATRA_Report_Module : FunctionalTestPdf() -> ", ex);
                // Anything already added to objPdfWriter before the exception stays in it, so the
                // PDF can hold a partial section when this returns false.
                bRetVal = false;
            }
            return bRetVal;
        }

        #endregion


    }
}
