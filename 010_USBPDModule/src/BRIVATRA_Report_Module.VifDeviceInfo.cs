/*
 * Builds the content of a USB Power Delivery test report for one port. It makes a table of
 * per-test results for a selected packet, and lists of PD_ReportDataRowInfo rows that put a value
 * from the loaded VIF model next to the matching value from the capabilities model held by
 * ModuleHelper. The *_NewFromList methods walk component 0 of GetVIFNewModel_P1 and
 * GetDeviceCaps_P1: source PDOs, sink PDOs, SVIDs, static port elements and non-component
 * elements. UpdateDeviceinfo and UpdatePowerCapSrc instead walk fixed ranges of PDVendorInfoFields
 * and the list-based PDO and SVID data of VIFInfo_VIF_Port1 and VIFInfo_GetCaps_Port1.
 * ModuleHelper.IsVIFLoaded and IsGetCapsDone are read at call time and decide which models the
 * source, sink, SVID and static-element builders read. Each method except
 * CompareElemets_VIF_GetCaps catches its exceptions, logs them through HostRef and keeps what it
 * had built, so a failure shows up as a shorter or empty result rather than an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.IO;

using AppFrameWork;
using SelvaDex;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        #region Report General

        /// <summary>
        /// Builds a report table for row iRowIndex of the "TestResultPkts" results table, with one
        /// report line per test recorded in that row and strSelPktDesc shown in the heading.
        /// Returns null when the results table is missing, when iRowIndex is not below its row
        /// count, or when an exception is thrown before the table is created.
        /// </summary>
        public ReportTable GetSelectedPacketTestInfo(int iRowIndex, string strSelPktDesc)
        {
            // detTable stays null until the row index passes the bounds check, so null is the
            // result that means no data.
            ReportTable detTable = null;
            try
            {
                IResultsTable resTable = HostRef.ResultsKeeper.GetTable("TestResultPkts");
                if (resTable != null)
                {
                    // The row count is cast to int before the bounds check, and only an index
                    // below it leads to a table.
                    int totalRows = (int)resTable.GetTotalRows();
                    // Serial numbers start at 1 and grow by one per test group, independent of
                    // where the group sits in the row.
                    int iSerial = 1;
                    if (iRowIndex < totalRows)
                    {
                        detTable = new ReportTable();

                        // The heading has two lines: a fixed title, then the packet description
                        // after the line break.
                        string strHeader = "Selected Packet Test Result\n";
                        strHeader = strHeader + "Selected Packet: " + strSelPktDesc;
                        detTable.TableHeader = strHeader;
                        detTable.TableHeadingRequired = true;

                        // Seven columns are declared, and their numeric arguments add up to 5 + 25
                        // + 10 + 15 × 4 = 100.
                        detTable.AddHeader("Sl No", 5);
                        detTable.AddHeader("Test Name", 25);
                        detTable.AddHeader("Test Result", 10);
                        detTable.AddHeader("Test Limit", 15);
                        detTable.AddHeader("Average Value", 15);
                        detTable.AddHeader("Minimum Value", 15);
                        detTable.AddHeader("Maximum Value", 15);

                        // Cell 0 of the row is skipped. The remaining cells are read as groups of
                        // seven: test index, pass/fail text, limit, average, minimum, maximum and
                        // count.
                        ArrayList rowValues = resTable.GetTableRow(iRowIndex);
                        if (rowValues != null)
                        {
                            // Each pass consumes one group. The six i++ steps inside move to its
                            // last cell, and the loop's own i++ moves to the start of the next
                            // group. For a row of 15 cells, groups start at cells 1 and 8, which
                            // gives two report lines. If the cells after cell 0 are not a multiple
                            // of seven, the read past the end throws, the catch logs it, and the
                            // table is returned with the lines added so far.
                            for (int i = 1; i < rowValues.Count; i++)
                            {
                                List<string> fields = new List<string>();

                                int iTestIndex = 0;
                                // A cell that does not parse as an int leaves iTestIndex at 0, so
                                // the test name for index 0 is looked up.
                                int.TryParse(rowValues[i].ToString(), out iTestIndex);

                                i++;
                                string strPF = rowValues[i].ToString();
                                i++;
                                string strLimit = rowValues[i].ToString();
                                i++;
                                string strAvg = rowValues[i].ToString();
                                i++;
                                string strMin = rowValues[i].ToString();
                                i++;
                                string strMax = rowValues[i].ToString();
                                i++;
                                string strCount = rowValues[i].ToString();


                                // The cells follow the column order set above: the serial number,
                                // the test name taken from the index, then the five text values as
                                // read from the row.
                                fields.Add(iSerial.ToString());
                                fields.Add(ModuleHelper.GetTestNameFromIndex(iTestIndex));
                                fields.Add(strPF);
                                fields.Add(strLimit);
                                fields.Add(strAvg);
                                fields.Add(strMin);
                                fields.Add(strMax);

                                detTable.AddTableRow(fields);

                                iSerial++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. detTable may then be null or hold only
                // the lines added before the failure.
                HostRef.WriteToDebugLogger(DebugModeType.Error, "USB-PD : BRIVATRA_Report_Module : GetSelectedPacketTestInfo() -> ", ex);
            }

            return detTable;
        }
        #endregion



        #region VIF File

        /// <summary>
        /// Builds one row per decoded source PDO field, named "&lt;field&gt; #n", where n is the
        /// 1-based position of the PDO in its collection, with the VIF value and the capabilities
        /// value side by side. Field names come from the VIF model when it yields any; otherwise
        /// they come from the capabilities model. Names present only in the model that was not
        /// chosen get no row.
        /// </summary>
        private List<PD_ReportDataRowInfo> SourcePDO_UpdateDeviceinfo_NewFromList()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();
            List<string> lStrParamVIfile = new List<string>();
            List<string> lStrParamProdCap = new List<string>();
            List<string> lStrParamVIfile1 = new List<string>();
            List<string> lStrParamProdCap1 = new List<string>();


            // These dictionaries are keyed by the "<field> #n" name. Add throws on a repeated
            // name, for example the same field appearing twice in one PDO. That ends in the catch
            // with no rows built, because rows are only added in the final loop.
            Dictionary<string, string> DLStrParamVIfile = new Dictionary<string, string>();
            Dictionary<string, string> DLStrParamProdCap = new Dictionary<string, string>();
            // iloop counts PDOs and supplies n. It is reset before each model so both use the same
            // numbering, which lets names match across the two dictionaries when both models list
            // their PDOs in the same order.
            int iloop = 0;
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    // The name list is recreated here, so it stays empty when the VIF model is not
                    // loaded or has no decoded field.
                    lStrParamVIfile1 = new List<string>();
                    iloop = 0;
                    // Only component 0 is read. A field with a null DecodedValue is left out of
                    // both the name list and the dictionary, and is only logged.
                    foreach (var lPdo in ModuleHelper.GetVIFNewModel_P1.VifComponents[0].SourcePDOs.Values)
                    {
                        for (int j = 0; j < lPdo.VifFieldList.Count; j++)
                        {
                            if (lPdo.VifFieldList[j].DecodedValue != null)
                            {
                                string str = lPdo.VifFieldList[j].DecodedValue.ToString();
                                lStrParamVIfile.Add(str);
                                // For a field of the third PDO, the key is the field's declared
                                // name followed by " #3".
                                string strName = lPdo.VifFieldList[j].Enum.DeclaredName() + " #" + (iloop + 1).ToString();
                                lStrParamVIfile1.Add(strName);
                                DLStrParamVIfile.Add(strName, str);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourcePDO_UpdateDeviceinfo_NewFromList" + " ::  VIF" + " -->> " + lPdo.VifFieldList[j].Enum.DeclaredName() + "-->> null", DebLogIdentifier.Framework);
                            }
                        }
                        iloop++;
                    }
                }
                // The same walk runs over the capabilities model, filling its own name list and
                // dictionary with the same key format.
                if (ModuleHelper.IsGetCapsDone)
                {
                    lStrParamProdCap1 = new List<string>();
                    iloop = 0;
                    foreach (var lPdo in ModuleHelper.GetDeviceCaps_P1.VifComponents[0].SourcePDOs.Values)
                    {
                        for (int j = 0; j < lPdo.VifFieldList.Count; j++)
                        {
                            if (lPdo.VifFieldList[j].DecodedValue != null)
                            {
                                string str = lPdo.VifFieldList[j].DecodedValue.ToString();
                                lStrParamProdCap.Add(str);
                                string strName = lPdo.VifFieldList[j].Enum.DeclaredName() + " #" + (iloop + 1).ToString();
                                lStrParamProdCap1.Add(strName);
                                DLStrParamProdCap.Add(strName, str);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourcePDO_UpdateDeviceinfo_NewFromList" + " :: DUT" + "-->> " + lPdo.VifFieldList[j].Enum.DeclaredName() + "-->> null", DebLogIdentifier.Framework);
                            }
                        }
                        iloop++;
                    }
                }
                // Example: the VIF model gives 4 names and the capabilities model gives 6. The 4
                // VIF names become rows and the 2 extra capabilities names are dropped. If the VIF
                // model gives none, the 6 capabilities names are used and every VIF cell is
                // missing.
                List<string> selVifElementList = new List<string>();
                if (lStrParamVIfile1.Count > 0)
                    selVifElementList = lStrParamVIfile1;
                else
                    selVifElementList = lStrParamProdCap1;

                for (int i = 0; i < selVifElementList.Count; i++)
                {
                    var selve = selVifElementList[i];
                    string listParamVIfile = "";
                    // TryGetValue sets the out value to null when the name is absent, overwriting
                    // the "" it started with. A missing side therefore reaches the row as null,
                    // not as an empty string.
                    DLStrParamVIfile.TryGetValue(selve, out listParamVIfile);
                    string listParamProdCap = "";
                    DLStrParamProdCap.TryGetValue(selve, out listParamProdCap);

                    // Rows keep the order of the chosen name list: PDO order first, then field
                    // order within each PDO.
                    lStrModule.Add(new PD_ReportDataRowInfo(selve, listParamVIfile, listParamProdCap));
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : SourcePDO_UpdateDeviceinfo_NewFromList", ex);
            }
            // Because rows are only added in the loop above, an exception before that loop returns
            // an empty list.
            return lStrModule;
        }

        /// <summary>
        /// Works like the source builder but over SinkPDOs of component 0 in both models. Naming,
        /// numbering, the choice of name list and null handling follow the same rules.
        /// </summary>
        private List<PD_ReportDataRowInfo> SinkPDO_UpdateDeviceinfo_NewFromList()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();
            List<string> lStrParamVIfile = new List<string>();
            List<string> lStrParamProdCap = new List<string>();
            List<string> lStrParamVIfile1 = new List<string>();
            List<string> lStrParamProdCap1 = new List<string>();


            Dictionary<string, string> DLStrParamVIfile = new Dictionary<string, string>();
            Dictionary<string, string> DLStrParamProdCap = new Dictionary<string, string>();
            int iloop = 0;
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    lStrParamVIfile1 = new List<string>();
                    iloop = 0;
                    // Here n counts sink PDOs from 1 in each model, so keys line up only when both
                    // models list their sink PDOs in the same order.
                    foreach (var lPdo in ModuleHelper.GetVIFNewModel_P1.VifComponents[0].SinkPDOs.Values)
                    {
                        for (int j = 0; j < lPdo.VifFieldList.Count; j++)
                        {
                            if (lPdo.VifFieldList[j].DecodedValue != null)
                            {
                                string str = lPdo.VifFieldList[j].DecodedValue.ToString();
                                lStrParamVIfile.Add(str);
                                string strName = lPdo.VifFieldList[j].Enum.DeclaredName() + " #" + (iloop + 1).ToString();
                                lStrParamVIfile1.Add(strName);
                                DLStrParamVIfile.Add(strName, str);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkPDO_UpdateDeviceinfo_NewFromList" + " ::  VIF" + " -->> " + lPdo.VifFieldList[j].Enum.DeclaredName() + "-->> null", DebLogIdentifier.Framework);
                            }
                        }
                        iloop++;
                    }
                }
                if (ModuleHelper.IsGetCapsDone)
                {
                    lStrParamProdCap1 = new List<string>();
                    iloop = 0;
                    foreach (var lPdo in ModuleHelper.GetDeviceCaps_P1.VifComponents[0].SinkPDOs.Values)
                    {
                        for (int j = 0; j < lPdo.VifFieldList.Count; j++)
                        {
                            if (lPdo.VifFieldList[j].DecodedValue != null)
                            {
                                string str = lPdo.VifFieldList[j].DecodedValue.ToString();
                                lStrParamProdCap.Add(str);
                                string strName = lPdo.VifFieldList[j].Enum.DeclaredName() + " #" + (iloop + 1).ToString();
                                lStrParamProdCap1.Add(strName);
                                DLStrParamProdCap.Add(strName, str);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkPDO_UpdateDeviceinfo_NewFromList" + " :: DUT" + "-->> " + lPdo.VifFieldList[j].Enum.DeclaredName() + "-->> null", DebLogIdentifier.Framework);
                            }
                        }
                        iloop++;
                    }
                }
                // The VIF name list wins whenever it has any entry, exactly as in the source
                // builder.
                List<string> selVifElementList = new List<string>();
                if (lStrParamVIfile1.Count > 0)
                    selVifElementList = lStrParamVIfile1;
                else
                    selVifElementList = lStrParamProdCap1;

                for (int i = 0; i < selVifElementList.Count; i++)
                {
                    var selve = selVifElementList[i];
                    string listParamVIfile = "";
                    // An absent name leaves null in the row, not "".
                    DLStrParamVIfile.TryGetValue(selve, out listParamVIfile);
                    string listParamProdCap = "";
                    DLStrParamProdCap.TryGetValue(selve, out listParamProdCap);

                    lStrModule.Add(new PD_ReportDataRowInfo(selve, listParamVIfile, listParamProdCap));
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : SourcePDO_UpdateDeviceinfo_NewFromList", ex);
            }
            return lStrModule;
        }

        /// <summary>
        /// Lists every field of every SVID in component 0 of the VIF model, one row each, labelled
        /// only by the field's declared name. The capabilities column is always "", and the list
        /// stays empty unless IsVIFLoaded is set.
        /// </summary>
        private List<PD_ReportDataRowInfo> SIVD_PDO_UpdateDeviceinfo_NewFromList()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    foreach (var lSvid in ModuleHelper.GetVIFNewModel_P1.VifComponents[0].SVIDs.Values)
                    {
                        for (int j = 0; j < lSvid.VifFieldList.Count; j++)
                        {
                            // The value falls back in order: DecodedValue, then SpecValue, then
                            // "". Each field therefore yields exactly one row even when both
                            // values are null.
                            if (lSvid.VifFieldList[j].DecodedValue != null)
                            {
                                // The label carries no SVID number, so fields of different SVIDs
                                // that share a declared name give rows with the same label, told
                                // apart only by their order.
                                lStrModule.Add(new PD_ReportDataRowInfo(lSvid.VifFieldList[j].Enum.DeclaredName(), lSvid.VifFieldList[j].DecodedValue.ToString(), ""));
                            }
                            else if (lSvid.VifFieldList[j].SpecValue != null)
                            {
                                lStrModule.Add(new PD_ReportDataRowInfo(lSvid.VifFieldList[j].Enum.DeclaredName(), lSvid.VifFieldList[j].SpecValue.ToString(), ""));
                            }
                            else
                            {
                                lStrModule.Add(new PD_ReportDataRowInfo(lSvid.VifFieldList[j].Enum.DeclaredName(), "", ""));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : SVIDs_UpdateDeviceinfo_NewFromList", ex);
            }
            return lStrModule;
        }

        /// <summary>
        /// Lists the VIF's non-component elements with an empty device column. A null DecodedValue
        /// gives a blank VIF value for that element.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdateDeviceinfo_NewFromList()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();
            try
            {
                // GetVIFNewModel_P1 is read here without checking IsVIFLoaded. Any exception while
                // reading it lands in the catch, which returns the rows built so far.
                for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements.Count; i++)
                {
                    string strParamName = ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements[i].Enum.DeclaredName();
                    string strVIFValue = ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements[i].DecodedValue != null ? ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements[i].DecodedValue.ToString() : "";
                    lStrModule.Add(new PD_ReportDataRowInfo(strParamName, strVIFValue, ""));
                }

            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : UpdateDeviceinfo_NewFromList", ex);
            }
            return lStrModule;
        }
        /// <summary>
        /// Appends one row per element of ElementList to the caller's listPDCap, taking the VIF
        /// value from DecodedValue and leaving the capabilities column empty. Nothing is returned,
        /// so the caller's list is the result. Rows added before an exception stay in listPDCap.
        /// </summary>
        public void ValiateVIF_GetCapsElement(List<VIFElementType> ElementList, List<PD_ReportDataRowInfo> listPDCap)
        {
            string DecodedVIFValueString = "";
            try
            {


                for (int i = 0; i < ElementList.Count; i++)
                {

                    string strParamName = ElementList[i].Enum.DeclaredName();
                    // DecodedVIFValueString is set to "" for a null value, so the previous
                    // element's text is not carried into this row.
                    if (ElementList[i].DecodedValue != null)
                    {
                        DecodedVIFValueString = ElementList[i].DecodedValue.ToString();
                    }
                    else
                    {
                        DecodedVIFValueString = "";
                    }
                    listPDCap.Add(new PD_ReportDataRowInfo(strParamName, DecodedVIFValueString, ""));

                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : ValiateVIF_GetCapsElement", ex);
            }

        }

        /// <summary>
        /// Finds the static port element of component 0 in the capabilities model whose declared
        /// name equals Elem's, and returns its DecodedValue, or "" when no name matches. Matching
        /// is by name, not position, so the two models may list these elements in different orders.
        /// There is no exception handling here; when called from
        /// UpdateDeviceinfo_NewFromList_StaticElement, a failure lands in that method's catch.
        /// </summary>
        public string CompareElemets_VIF_GetCaps(VIFElementType Elem)
        {
            string ElemEnum = Elem.Enum.DeclaredName();
            string getcapsElementval = "";
            for (int j = 0; j < ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements.Count; j++)
            {
                // The first match wins, so a repeated name later in the list is never reached.
                if (ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[j].Enum.DeclaredName() == ElemEnum)
                {
                    getcapsElementval = ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[j].DecodedValue;
                    return getcapsElementval;
                }
            }
            return getcapsElementval;
        }

        /// <summary>
        /// Builds rows for the static port elements of component 0. It picks one of three exclusive
        /// cases from the two flags, and returns an empty list when neither flag is set.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdateDeviceinfo_NewFromList_StaticElement()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();
            string DecodedVIFValueString = "";
            try
            {
                // When both models are present, names and order come from the VIF list and each
                // capabilities value is found by name. Capabilities elements with no VIF
                // counterpart get no row. Example: VIF lists A, B and capabilities lists B, C; the
                // rows are A with capabilities "" and B with both values.
                if (ModuleHelper.IsGetCapsDone && ModuleHelper.IsVIFLoaded)
                {
                    string getcapsElementval = "";
                    for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements.Count; i++)
                    {
                        string strParamName = ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i].Enum.DeclaredName();
                        if (ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i].DecodedValue != null)
                        {
                            DecodedVIFValueString = ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i].DecodedValue.ToString();
                        }
                        else
                        {
                            DecodedVIFValueString = "";
                        }
                        // The lookup runs once per VIF element and scans the whole capabilities
                        // list, so the work grows with the product of the two list sizes.
                        getcapsElementval = CompareElemets_VIF_GetCaps(ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i]);
                        lStrModule.Add(new PD_ReportDataRowInfo(strParamName, DecodedVIFValueString, getcapsElementval));
                    }
                }
                // When only the VIF model is present, the capabilities column is "".
                if (ModuleHelper.IsVIFLoaded && !ModuleHelper.IsGetCapsDone)
                {
                    for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements.Count; i++)
                    {
                        string strParamName = ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i].Enum.DeclaredName();
                        if (ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i].DecodedValue != null)
                        {
                            DecodedVIFValueString = ModuleHelper.GetVIFNewModel_P1.VifComponents[0].StaticPortElements[i].DecodedValue.ToString();
                        }
                        else
                        {
                            DecodedVIFValueString = "";
                        }
                        lStrModule.Add(new PD_ReportDataRowInfo(strParamName, DecodedVIFValueString, ""));
                    }

                }
                // When only the capabilities model is present, names and order come from the
                // capabilities list and the VIF column is "".
                if (ModuleHelper.IsGetCapsDone && !ModuleHelper.IsVIFLoaded)
                {
                    string strParamVIfile = "";
                    for (int i = 0; i < ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements.Count; i++)
                    {
                        string strParamName = ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[i].Enum.DeclaredName();
                        if (ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[i].DecodedValue != null)
                        {
                            strParamVIfile = ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[i].DecodedValue.ToString();
                        }
                        else
                        {
                            strParamVIfile = "";
                        }
                        lStrModule.Add(new PD_ReportDataRowInfo(strParamName, "", strParamVIfile));
                    }
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : UpdateDeviceinfo_NewFromList", ex);
            }
            return lStrModule;
        }

        #endregion

        #region USB PD VIF Method
        /// <summary>
        /// Builds the general device rows from the list-based VIF data: one row per
        /// PDVendorInfoFields value from 1 to 78, then SVID rows when either side declares SVIDs.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdateDeviceinfo()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();

            try
            {
                // With start 0 and end 79, the loop covers enum values 1 through 78. Each row
                // holds VIFSpecValueDesc from the VIF object and from the capabilities object for
                // the same field, labelled with the enum's declared name.
                int start = 0; int end = 79;
                for (int i = start + 1; i < end; i++)
                {
                    VIFElement elem = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement((PDVendorInfoFields)i);
                    VIFElement elemProdCaps = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement((PDVendorInfoFields)i);
                    lStrModule.Add(new PD_ReportDataRowInfo(((PDVendorInfoFields)i).DeclaredName(), elem.VIFSpecValueDesc, elemProdCaps.VIFSpecValueDesc));
                }
                //SVID SOP
                int nSVIDElements_VIF = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.NUM_SVIDS_MAX).VIFSpecValue;
                // NUM_SVIDS_MAX is read from both sides, and SVID rows are built if either value
                // is above zero.
                int nSVIDElements_ProdCaps = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement(PDVendorInfoFields.NUM_SVIDS_MAX).VIFSpecValue;
                if (nSVIDElements_VIF > 0 || nSVIDElements_ProdCaps > 0)
                {
                    // The bound is the VIF object's SVIDList count, and the same index i is read
                    // from the capabilities object's SVIDList. Each SVID gets four rows: SVID
                    // value, mode minimum, mode maximum and the fixed-mode flag. Labels such as
                    // "SVID1SOP" are built from i+1 with no space.
                    for (int i = 0; i < ModuleHelper.VIFInfo_VIF_Port1.SVIDList.Count; i++)
                    {
                        // The four rows are created before the null checks, so they are added even
                        // when both sides' entries are null. A null entry leaves that side's cells
                        // as the one-argument constructor set them.
                        PD_ReportDataRowInfo strSVIDSOP = new PD_ReportDataRowInfo("SVID" + (i + 1).ToString() + "SOP");
                        PD_ReportDataRowInfo strModeMin = new PD_ReportDataRowInfo("SVID" + (i + 1).ToString() + "Modes Min");
                        PD_ReportDataRowInfo strModeMax = new PD_ReportDataRowInfo("SVID" + (i + 1).ToString() + "Modes Max");
                        PD_ReportDataRowInfo strMode = new PD_ReportDataRowInfo("SVID" + (i + 1).ToString() + "Modes Fixed");
                        int numVIF_Mode = 0;
                        int numPCap_Mode = 0;
                        if (ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i] != null)
                        {
                            numVIF_Mode = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i].ModeList.Count;
                            // The SVID value is shown as uppercase hex with no prefix; for
                            // example, 4660 becomes "1234".
                            strSVIDSOP.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i].SVIDValue.ToString("X");
                            strModeMin.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i].iModeMin.ToString();
                            strModeMax.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i].iModeMax.ToString();
                            strMode.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i].IsModeFixed.DeclaredName();
                        }
                        if (ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i] != null)
                        {
                            numPCap_Mode = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i].ModeList.Count;
                            strSVIDSOP.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i].SVIDValue.ToString("X");
                            strModeMin.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i].iModeMin.ToString();
                            strModeMax.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i].iModeMax.ToString();
                            strMode.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i].IsModeFixed.DeclaredName();
                        }
                        // Output order per SVID is the four summary rows, then that SVID's mode
                        // rows, then the next SVID.
                        lStrModule.Add(strSVIDSOP);
                        lStrModule.Add(strModeMin);
                        lStrModule.Add(strModeMax);
                        lStrModule.Add(strMode);
                        int min = 0;
                        min = numVIF_Mode > numPCap_Mode ? numVIF_Mode : numPCap_Mode;
                        // The loop runs to the larger of the two mode counts. For example, 3 VIF
                        // modes and 1 capabilities mode give 3 rows, and the last two have only
                        // the VIF cell set.
                        for (int j = 0; j < min; j++)
                        {
                            PD_ReportDataRowInfo strMODE = new PD_ReportDataRowInfo("SVID" + (i + 1).ToString() + "Mode1 Enter Mode");
                            // The j checks against each side's own mode count keep the shorter
                            // side from being indexed past the end of its ModeList.
                            if (ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i] != null && j < numVIF_Mode)
                                strMODE.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.SVIDList[i].ModeList[j].IsEnterEnabled.DeclaredName();
                            if (ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i] != null && j < numPCap_Mode)
                                strMODE.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.SVIDList[i].ModeList[j].IsEnterEnabled.DeclaredName();
                            lStrModule.Add(strMODE);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : UpdateDeviceInfo", ex);
            }
            return lStrModule;
        }

        /// <summary>
        /// Builds the source power capability rows: PDVendorInfoFields values 81 to 87, then a
        /// group of rows for each source PDO, whose shape depends on the supply type.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdatePowerCapSrc()
        {
            List<PD_ReportDataRowInfo> lStrModule = new List<PD_ReportDataRowInfo>();

            try
            {
                // With start 80 and end 88, the loop covers enum values 81 through 87.
                int start = 80;
                int end = 88;
                for (int i = start + 1; i < end; i++)
                {
                    VIFElement elem = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement((PDVendorInfoFields)i);
                    VIFElement elemProdCaps = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement((PDVendorInfoFields)i);
                    lStrModule.Add(new PD_ReportDataRowInfo(((PDVendorInfoFields)i).DeclaredName(), elem.VIFSpecValueDesc, elemProdCaps.VIFSpecValueDesc));
                }
                // The bound is the VIF ListSourcePDO count, and the same index reads the
                // capabilities ListSourcePDO.
                for (int i = 0; i < ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count; i++)
                {
                    PD_ReportDataRowInfo SupplyType = new PD_ReportDataRowInfo("Supply Type #" + (i + 1).ToString());
                    // The supply type cell holds the declared name of Supply_Type. A null PDO
                    // leaves that side's cell as constructed.
                    if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i] != null)
                        SupplyType.strParamVIfile = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].Supply_Type.DeclaredName();
                    if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i] != null)
                        SupplyType.strParamProdCap = ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].Supply_Type.DeclaredName();
                    lStrModule.Add(SupplyType);
                    // Supply types are compared as declared-name strings, and either side can
                    // select the layout. FIXED is tested first, so a VIF FIXED with a capabilities
                    // BATTERY gets the fixed layout: peak current, voltage and maximum current.
                    if (SupplyType.strParamVIfile == PowerSupplyType.FIXED.DeclaredName() || SupplyType.strParamProdCap == PowerSupplyType.FIXED.DeclaredName())
                    {
                        PD_ReportDataRowInfo PeakCurrent = new PD_ReportDataRowInfo("Peak Current #" + (i + 1).ToString());
                        PD_ReportDataRowInfo Voltage = new PD_ReportDataRowInfo("Voltage #" + (i + 1).ToString());
                        PD_ReportDataRowInfo MaxCurrent = new PD_ReportDataRowInfo("Max Current #" + (i + 1).ToString());
                        if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i] != null)
                        {
                            // Each cell is the raw SpecValue in hex with "0x", followed by
                            // DecValue formatted with "#.##" and a unit in parentheses. SpecValue
                            // 100 with DecValue 5 gives "0x64(5V)", and DecValue 1.234 shows as
                            // "1.23". A DecValue of 0 prints nothing between the parentheses,
                            // because "#" drops a zero integer part.
                            PeakCurrent.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].PeakCurrent.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].PeakCurrent.DecValue.ToString("#.##") + "A)";
                            Voltage.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].Voltage.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].Voltage.DecValue.ToString("#.##") + "V)";
                            MaxCurrent.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxCurrent.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxCurrent.DecValue.ToString("#.##") + "A)";
                        }
                        if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i] != null)
                        {
                            PeakCurrent.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].PeakCurrent.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].PeakCurrent.DecValue.ToString("#.##") + "A)";
                            Voltage.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].Voltage.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].Voltage.DecValue.ToString("#.##") + "V)";
                            MaxCurrent.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxCurrent.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxCurrent.DecValue.ToString("#.##") + "A)";
                        }
                        // Within a fixed group, the row order is peak current, voltage, then
                        // maximum current, all after the supply type row.
                        lStrModule.Add(PeakCurrent);
                        lStrModule.Add(Voltage);
                        lStrModule.Add(MaxCurrent);
                    }
                    else
                    {
                        // Non-fixed PDOs always get minimum and maximum voltage rows. This
                        // includes PDOs where neither side matches a known type, for example when
                        // both entries are null.
                        PD_ReportDataRowInfo MinVol = new PD_ReportDataRowInfo("Min Voltage #" + (i + 1).ToString());
                        PD_ReportDataRowInfo MaxVol = new PD_ReportDataRowInfo("Max Voltage #" + (i + 1).ToString());
                        if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i] != null)
                        {
                            MinVol.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MinVoltage.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MinVoltage.DecValue.ToString("#.##") + "V)";
                            MaxVol.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxVoltage.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxVoltage.DecValue.ToString("#.##") + "V)";
                        }
                        if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i] != null)
                        {
                            MinVol.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MinVoltage.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MinVoltage.DecValue.ToString("#.##") + "V)";
                            MaxVol.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxVoltage.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxVoltage.DecValue.ToString("#.##") + "V)";
                        }
                        lStrModule.Add(MinVol);
                        lStrModule.Add(MaxVol);
                        // After the voltage rows, BATTERY adds a maximum power row in watts and
                        // VARIABLE adds a maximum current row in amperes. BATTERY is tested first
                        // when the two sides disagree. If neither matches, the group ends with the
                        // voltage rows.
                        if (SupplyType.strParamVIfile == PowerSupplyType.BATTERY.DeclaredName() || SupplyType.strParamProdCap == PowerSupplyType.BATTERY.DeclaredName())
                        {
                            PD_ReportDataRowInfo MaxPower = new PD_ReportDataRowInfo("Max Power #" + (i + 1).ToString());
                            if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i] != null)
                                MaxPower.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxPower.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxPower.DecValue.ToString("#.##") + "W)";
                            if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i] != null)
                                MaxPower.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxPower.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxPower.DecValue.ToString("#.##") + "W)";
                            lStrModule.Add(MaxPower);
                        }
                        else if (SupplyType.strParamVIfile == PowerSupplyType.VARIABLE.DeclaredName() || SupplyType.strParamProdCap == PowerSupplyType.VARIABLE.DeclaredName())
                        {
                            PD_ReportDataRowInfo MaxCurret = new PD_ReportDataRowInfo("Max Current #" + (i + 1).ToString());
                            if (ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i] != null)
                                MaxCurret.strParamVIfile = string.Format("0x{0:X}", ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxCurrent.SpecValue) + "(" + ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[i].MaxCurrent.DecValue.ToString("#.##") + "A)";
                            if (ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i] != null)
                                MaxCurret.strParamProdCap = string.Format("0x{0:X}", ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxCurrent.SpecValue) + "(" + ModuleHelper.VIFInfo_GetCaps_Port1.ListSourcePDO[i].MaxCurrent.DecValue.ToString("#.##") + "A)";
                            lStrModule.Add(MaxCurret);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : UpdatePower Sink Capabilities", ex);
            }
            return lStrModule;
        }


        #endregion

    }
}
