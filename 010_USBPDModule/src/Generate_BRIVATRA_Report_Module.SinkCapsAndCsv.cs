/*
 * Turns capability data from a loaded vendor information file and from a device's reported
 * capabilities into report rows, then writes those rows and test results into HTML tables and CSV
 * files. SinkPDO_UpdateDeviceinfo_NewFromList pairs vendor-file and device values per sink PDO
 * field. SIVD_PDO_UpdateDeviceinfo_NewFromList flattens SVID fields through IterateVIFField. Each
 * CSV writer opens one file and writes an optional noise-board line, then the header from
 * updateInformationHeaderMOI_CSV, then its sections in a fixed order; the run summary also uses
 * the capability row lists built here. Exceptions are caught and logged inside each method, so
 * callers mostly get a partial list or a partial file rather than an exception.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// Collects the Sink PDO details from VIFNewModelPort
        /// </summary>
        /// <returns>List<PD_ReportDataRowInfo></returns>
        private List<PD_ReportDataRowInfo> SinkPDO_UpdateDeviceinfo_NewFromList()
        {
            // Builds one row per sink PDO field. The name column is the field name plus a 1-based
            // PDO ordinal, the second column is the vendor-file value and the third is the value
            // read back from the device. Both models are fetched here, before the try, so an
            // exception from either fetch reaches the caller instead of being logged.
            List<PD_ReportDataRowInfo> _DeviceinfoList = new List<PD_ReportDataRowInfo>();
            List<string> _listDescVI = new List<string>();
            List<string> _listDescDut = new List<string>();
            List<string> _listNameVI = new List<string>();
            List<string> _listNameDut = new List<string>();
            Dictionary<string, string> _dicVIInfo = new Dictionary<string, string>();
            Dictionary<string, string> _dicDutInfo = new Dictionary<string, string>();
            // The dictionary values are walked in their enumeration order, and only that order
            // decides the " #n" suffix; the integer keys are never read.
            Dictionary<int, VIFComplexType> _vifnewmodel_SinkCaps = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SinkPDOs;
            Dictionary<int, VIFComplexType> _DUT_GetCaps = ModuleHelper.GetDeviceCaps_P1.GetVIFComponentModel_CTS(false).SinkPDOs;
            // Counts PDOs, not fields. It is reset before each of the two passes so that the same
            // PDO position gets the same suffix on both sides, which is what lets the final loop
            // pair VI and DUT values by name.
            int pdocount = 0;
            try
            {
                List<string> _listWork;
                // Fetches the VIF Info
                if (ModuleHelper.IsVIFLoaded)
                {
                    _listNameVI = new List<string>();
                    pdocount = 0;
                    if (_vifnewmodel_SinkCaps != null)
                    {
                        // Each VIFComplexType here is one PDO. A field with a null DecodedValue is
                        // only logged, so it produces no entry on that side, but its PDO still
                        // advances the counter.
                        foreach (VIFComplexType _vifProperties in _vifnewmodel_SinkCaps.Values)
                        {
                            for (int k = 0; k < _vifProperties.VifFieldList.Count; k++)
                            {
                                if (_vifProperties.VifFieldList[k].DecodedValue != null)
                                {
                                    string value = _vifProperties.VifFieldList[k].DecodedValue.ToString();
                                    value = AddUnitToDesc(_vifProperties.VifFieldList[k].DecodedValue.ToString(), _vifProperties.VifFieldList[k].Units);
                                    _listDescVI.Add(value);
                                    // Example: the fields of the second PDO get names such as
                                    // "<field> #2", so the same field name in several PDOs stays
                                    // distinct as a dictionary key.
                                    string _enumvalue = _vifProperties.VifFieldList[k].Enum.DeclaredName() + " #" + (pdocount + 1).ToString();
                                    _listNameVI.Add(_enumvalue);
                                    // Dictionary.Add throws on a repeated key, so a PDO listing
                                    // the same field twice jumps to the catch. Rows are only built
                                    // in the final loop, so the method then returns an empty list.
                                    _dicVIInfo.Add(_enumvalue, value);
                                }
                                else
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRAInfo, "SinkPDO_UpdateDeviceinfo_NewFromList ::  VIF -->> " + _vifProperties.VifFieldList[k].Enum.DeclaredName() + "-->> null", DebLogIdentifier.BRIVATRAFramework);
                            }
                            pdocount++;
                        }
                    }
                }
                // The device side is read only after GetCaps has completed; otherwise its
                // dictionary stays empty and every row gets a missing device value.
                if (ModuleHelper.IsGetCapsDone)
                {
                    _listNameDut = new List<string>();
                    pdocount = 0;
                    if (_DUT_GetCaps != null)
                    {
                        foreach (VIFComplexType _vifProperties in _DUT_GetCaps.Values)
                        {
                            for (int k = 0; k < _vifProperties.VifFieldList.Count; k++)
                            {
                                if (_vifProperties.VifFieldList[k].DecodedValue != null)
                                {
                                    string value = _vifProperties.VifFieldList[k].DecodedValue.ToString();
                                    value = AddUnitToDesc(_vifProperties.VifFieldList[k].DecodedValue.ToString(), _vifProperties.VifFieldList[k].Units);
                                    _listDescDut.Add(value);
                                    string _enumvalue = _vifProperties.VifFieldList[k].Enum.DeclaredName() + " #" + (pdocount + 1).ToString();
                                    _listNameDut.Add(_enumvalue);
                                    _dicDutInfo.Add(_enumvalue, value);
                                }
                                else
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRAInfo, "SinkPDO_UpdateDeviceinfo_NewFromList :: DUT-->> " + _vifProperties.VifFieldList[k].Enum.DeclaredName() + "-->> null", DebLogIdentifier.BRIVATRAFramework);
                            }
                            pdocount++;
                        }
                    }
                }
                _listWork = new List<string>();
                // Row order and membership follow the VI names whenever the vendor file produced
                // any; only when it produced none do the device names drive the rows. With both
                // present, a name found only on the device side gets no row.
                if (_listNameVI.Count > 0)
                    _listWork = _listNameVI;
                else
                    _listWork = _listNameDut;

                for (int i = 0; i < _listWork.Count; i++)
                {
                    string _name = _listWork[i];
                    string _valueVI = "";
                    // TryGetValue sets the out value to null when the key is missing, so the ""
                    // start value does not survive, and a side without a matching entry passes
                    // null into the row.
                    _dicVIInfo.TryGetValue(_name, out _valueVI); // VI value
                    string _valueDut = "";
                    _dicDutInfo.TryGetValue(_name, out _valueDut); // DUT value
                    _DeviceinfoList.Add(new PD_ReportDataRowInfo(_name, _valueVI, _valueDut));
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up here, and the returned list holds only the rows added
                // before it.
                DebugModeHelper("BRIVATRA_Report_Module : SourcePDO_UpdateDeviceinfo_NewFromList " + ex);
            }
            return _DeviceinfoList;
        }

        /// <summary>
        /// Collects the SVID details from VIFNewModelPorts
        /// </summary>
        /// <returns>List<PD_ReportDataRowInfo></returns>
        private List<PD_ReportDataRowInfo> SIVD_PDO_UpdateDeviceinfo_NewFromList()
        {
            // Produces name/value rows with an empty third column. Only the vendor file is read
            // here, so the list stays empty when no VIF is loaded.
            List<PD_ReportDataRowInfo> _listPDCap = new List<PD_ReportDataRowInfo>();
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    // Only the first component's SVIDs are read, and an empty VifComponents throws
                    // into the catch, returning an empty list. For each SVID its own fields come
                    // first, then the fields of every entry inside each subfield list, in list
                    // order.
                    foreach (VIFComplexType _vifProperties in ModuleHelper.GetVIFNewModel_P1.VifComponents[0].SVIDs.Values)
                    {
                        IterateVIFField(_listPDCap, _vifProperties);
                        for (int count = 0; count < _vifProperties.VifSubFieldList.Count; count++)
                        {
                            // VifSubFieldCount bounds the inner loop. Each inner entry is passed
                            // to IterateVIFField as a complex type of its own, so its fields
                            // become rows in the same way as top-level fields.
                            for (int subfieldcount = 0; subfieldcount < _vifProperties.VifSubFieldList[count].VifSubFieldCount(); subfieldcount++)
                                IterateVIFField(_listPDCap, _vifProperties.VifSubFieldList[count].VifSubFieldList[subfieldcount]);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                DebugModeHelper("BRIVATRA_Report_Module : SVIDs_UpdateDeviceinfo_NewFromList" + ex);
            }
            return _listPDCap;
        }

        /// <summary>
        /// Iterates through all fields of a VIF complex type
        /// </summary>
        /// <param name="listPDCap"></param>
        /// <param name="_vifProperties"></param>
        private void IterateVIFField(List<PD_ReportDataRowInfo> listPDCap, VIFComplexType _vifProperties)
        {
            // Adds exactly one row per field, so the row count equals VifFieldList.Count. The
            // value comes from DecodedValue when present, otherwise from SpecValue, otherwise it
            // is an empty string; the first two pass through AddUnitToDesc with the field's units.
            for (int j = 0; j < _vifProperties.VifFieldList.Count; j++)
            {
                if (_vifProperties.VifFieldList[j].DecodedValue != null)
                {
                    listPDCap.Add(new PD_ReportDataRowInfo(_vifProperties.VifFieldList[j].Enum.DeclaredName(), AddUnitToDesc(_vifProperties.VifFieldList[j].DecodedValue.ToString(), _vifProperties.VifFieldList[j].Units), ""));
                }
                else if (_vifProperties.VifFieldList[j].SpecValue != null)
                {
                    listPDCap.Add(new PD_ReportDataRowInfo(_vifProperties.VifFieldList[j].Enum.DeclaredName(), AddUnitToDesc(_vifProperties.VifFieldList[j].SpecValue.ToString(), _vifProperties.VifFieldList[j].Units), ""));
                }
                else
                {
                    listPDCap.Add(new PD_ReportDataRowInfo(_vifProperties.VifFieldList[j].Enum.DeclaredName(), "", ""));
                }
            }
        }

        /// <summary>
        /// Generates the properties in the HTML report ,For GET CAPABILITIES
        /// </summary>
        /// <param name="objPropBag"></param>
        /// <param name="objHtmlWriter"></param>
        /// <param name="objHtmlTable"></param>
        /// <param name="listHtmlColumn"></param>
        /// <param name="objHtmlColumn"></param>
        /// <param name="SourceCapList"></param>
        /// <param name="SinkCapsList"></param>
        /// <param name="SVIdsList"></param>
        public void HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps(AppFrameWork.PropertyBag objPropBag, AppFrameWork.ReportHtml objHtmlWriter, AppFrameWork.HtmlTable objHtmlTable, List<AppFrameWork.HtmlColumn> listHtmlColumn, AppFrameWork.HtmlColumn objHtmlColumn, List<PD_ReportDataRowInfo> SourceCapList, List<PD_ReportDataRowInfo> SinkCapsList, List<PD_ReportDataRowInfo> SVIdsList)
        {
            // The cast unboxes the stored property value outside the try, so a failure here
            // reaches the caller. The lambda captures the flag, and it decides for all three
            // tables whether the GetCapabilities column exists.
            bool IsComplianceMode = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsBrivatraComplianceMode);

            //This is a lambda syntax to add the headers and props to the HTML file for Source, Sink and SVId tables
            Action<string, List<PD_ReportDataRowInfo>> FillAttributesInTable = (tableName, dataList) =>
            {
                // An empty list writes no table at all, not even a header row.
                if (dataList.Count > 0)
                {
                    // The lambda reassigns the objHtmlTable, listHtmlColumn and objHtmlColumn
                    // parameters before reading them, so the values the caller passes in are never
                    // used. Because the parameters are passed by value, the caller's own variables
                    // keep their references.
                    objHtmlTable = new HtmlTable(tableName);
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn("Parameter", 300);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn("VendorInfoFile", 350);
                    listHtmlColumn.Add(objHtmlColumn);
                    // The header and every data row test the same flag for the third column. This
                    // keeps each table at two or three cells per row throughout; changing one test
                    // without the other would give rows a different cell count than the header.
                    if (!IsComplianceMode)
                    {
                        objHtmlColumn = new HtmlColumn("GetCapabilities", 200);
                        listHtmlColumn.Add(objHtmlColumn);
                    }

                    // The true argument marks this as the header row; the data rows below pass
                    // false.
                    objHtmlTable.AddTableRow(listHtmlColumn, true);

                    foreach (var Data in dataList)
                    {
                        listHtmlColumn = new List<HtmlColumn>();
                        objHtmlColumn = new HtmlColumn(Data.strParamName, 300);
                        listHtmlColumn.Add(objHtmlColumn);
                        objHtmlColumn = new HtmlColumn(Data.strParamVIfile, 350);
                        listHtmlColumn.Add(objHtmlColumn);

                        if (!IsComplianceMode)
                        {
                            objHtmlColumn = new HtmlColumn(Data.strParamProdCap, 200);
                            listHtmlColumn.Add(objHtmlColumn);
                        }

                        objHtmlTable.AddTableRow(listHtmlColumn, false);
                    }

                    objHtmlWriter.AddTable(objHtmlTable);
                }
            };

            //Actual writing of data to HTML using Action in try catch block
            try
            {
                // The three calls run in this order inside one try, so an exception in one table
                // stops the later tables. Tables already handed to the writer stay there.
                FillAttributesInTable("Source Capabilities", SourceCapList);
                FillAttributesInTable("Sink Capabilities", SinkCapsList);
                FillAttributesInTable("SVIdsList", SVIdsList);
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRAInfo, "BRIVATRA_Report_Module -->> HTMLFile_ProductCaps_Table_FromList_Source_SinkCaps() -->> " + ex, DebLogIdentifier.BRIVATRAFramework);
            }
        }

        /// <summary>
        /// Generates a CSV file for a single test case
        /// </summary>
        /// <param name="folderLocation"></param>
        /// <param name="selectedMOI"></param>
        private void GenerateCSV_Report_TestCase(string folderLocation, PDAppMode selectedMOI, TestCaseHelper.TestCaseDetails objTestCaseDetails, BeltaRex.DataStreamService objDataStrmService)
        {
            // Writes one CSV file per test case, named by TestId inside folderLocation. An
            // existing file with that name is overwritten, since append is false.
            string dateTime = System.DateTime.Now.ToString("yyyy_MM_dd");
            try
            {
                // Example: folder Reports and TestId 5 give Reports\5.csv.
                string fileName = folderLocation + "\\" + objTestCaseDetails.TestId + ".csv";
                // The using block disposes the writer even when a step inside throws, so lines
                // written before a failure are flushed to the file.
                using (var sw = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1250")))
                {
                    // Header
                    USBPDDeviceType _DUTType = ModuleHelper.DUTType;
                    List<TestCaseHelper.TestCaseDetails> TestCaseList = new List<TestCaseHelper.TestCaseDetails>();

                    // NoiseBoardRevCheck is called twice, once to test for an empty result and
                    // once to write it. The line appears only for the Noise MOI, and only when
                    // that result is non-empty.
                    if (ModuleHelper.NoiseBoardRevCheck() != "" && selectedMOI == PDAppMode.Noise)
                    {
                        sw.WriteLine(ModuleHelper.NoiseBoardRevCheck());
                    }

                    // The MOI header can add zero, one or two description blocks before the result
                    // table.
                    updateInformationHeaderMOI_CSV(selectedMOI, sw);
                    sw.WriteLine("");
                    sw.WriteLine("");
                    sw.WriteLine("");

                    sw.WriteLine("Sl No, Test Name, Test Result");

                    // Writes a single data row under the three-column header: TestId, DisplayName
                    // and the declared name of the result enum. A comma inside DisplayName would
                    // split it across two cells.
                    string _line = objTestCaseDetails.TestId + "," + objTestCaseDetails.DisplayName + "," + objTestCaseDetails.TestResultObject.TestResult.DeclaredName();
                    sw.WriteLine(_line);

                    sw.WriteLine("");
                    sw.WriteLine("");
                    // The BIST section follows two blank lines and writes nothing when no matching
                    // messages are found.
                    WriteBISTMessageFile(objDataStrmService, sw);

                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                DebugModeHelper("Noise_TestCase_CSV_File() -->> " + ex);
            }
        }

        /// <summary>
        /// Write a file with BIST message details
        /// </summary>
        /// <param name="objDataStrmService"></param>
        /// <param name="sw"></param>
        private void WriteBISTMessageFile(BeltaRex.DataStreamService objDataStrmService, System.IO.StreamWriter sw)
        {
            // Writes one CSV line for each BIST_CARRIER_Mode message in port A's filtered message
            // list, with the time until its GoodCRC response when one is found.
            try
            {
                var FilterGoodCRC = GetMsgListForPDMessage(objDataStrmService.ObjCClinestreamer_PortA.TotalmsgList);
                // The column header is written only when the filtered list has entries, so an
                // empty list leaves no trace in the file.
                if (FilterGoodCRC.Count > 0)
                {
                    sw.WriteLine("Msg_Index, Msg_Name, Time_Diff, GCRC Status");
                    int iCount = FilterGoodCRC.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        //For BIST_CARRIER_MODE 
                        if (FilterGoodCRC[i].msgType == MsgType.BIST_CARRIER_Mode)
                        {
                            int outIndex = -1;
                            bool outVal = false;
                            // outVal selects which row form is written. outIndex is used as a
                            // position in the same filtered list, and only when outVal is true.
                            objRev3Hlper.VerifyGoodCRCresponse(FilterGoodCRC, MsgType.BIST_CARRIER_Mode, i, true, out outIndex, out outVal, true);
                            if (outVal)
                            {
                                string _col1 = FilterGoodCRC[i].ActualGlobalIndex.ToString();
                                string _col2 = FilterGoodCRC[i].msgType.DeclaredName();
                                // Time_Diff is the response's stop time minus the BIST message's
                                // start time. Example: start 1.25 and stop 1.75 give "0.5". The
                                // conversion uses the current culture, so the decimal separator
                                // follows the system settings.
                                string _col3 = Convert.ToString(FilterGoodCRC[outIndex].dStopTime - FilterGoodCRC[i].dStartTime);
                                string _col4 = "Y";
                                string _cmplLine = _col1 + "," + _col2 + "," + _col3 + "," + _col4;
                                sw.WriteLine(_cmplLine);
                            }
                            else
                            {
                                string _col1 = FilterGoodCRC[i].ActualGlobalIndex.ToString();
                                string _col2 = FilterGoodCRC[i].msgType.DeclaredName();
                                // When no response is found, the message still gets a row with a
                                // fixed 0.0 and N. Unless an exception stops the loop, each
                                // BIST_CARRIER_Mode message yields exactly one line.
                                string _col3 = "0.0";
                                string _col4 = "N";
                                string _cmplLine = _col1 + "," + _col2 + "," + _col3 + "," + _col4;
                                sw.WriteLine(_cmplLine);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here. The writer stays open, and the caller keeps writing
                // after this section.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRAException, ex.ToString(), DebLogIdentifier.BRIVATRAFramework);
            }
        }

        /// <summary>
        /// Generates MOI related CSV file, for Comapliance MOIs
        /// </summary>
        /// <param name="folderLocation"></param>
        /// <param name="selectedMOI"></param>
        public void GenerateCSV_File_MOI_TestSummary(string folderLocation, PDAppMode selectedMOI)
        {
            // Writes the summary CSV for one MOI, named after the MOI's declared name, so a later
            // export for the same MOI replaces the earlier file.
            string dateTime = System.DateTime.Now.ToString("yyyy_MM_dd");
            try
            {
                string fileName = folderLocation + "\\" + selectedMOI.DeclaredName() + ".csv";
                using (var sw = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1250")))
                {
                    // Header
                    USBPDDeviceType _DUTType = ModuleHelper.DUTType;
                    List<TestCaseHelper.TestCaseDetails> TestCaseList = new List<TestCaseHelper.TestCaseDetails>();

                    // Unlike the per-test file, the noise line here is followed by two blank lines
                    // before the MOI header.
                    if (ModuleHelper.NoiseBoardRevCheck() != "" && selectedMOI == PDAppMode.Noise)
                    {
                        sw.WriteLine(ModuleHelper.NoiseBoardRevCheck());
                        sw.WriteLine("");
                        sw.WriteLine("");
                    }
                    updateInformationHeaderMOI_CSV(selectedMOI, sw);

                    // Test Data
                    foreach (PDAppMode mode in ModuleHelper.AllMoiTestList.Keys)
                    {
                        PDAppMode enumValue = mode;
                        // Only the key equal to selectedMOI is processed, so the loop over all
                        // keys acts as a lookup. When the MOI is not in AllMoiTestList, the file
                        // holds only the header lines.
                        if (enumValue == selectedMOI)
                        {
                            List<TestCaseHelper.TestCaseDetails> _SelectedList = new List<TestCaseHelper.TestCaseDetails>();
                            TestCaseList = ModuleHelper.AllMoiTestList[enumValue];
                            // If no test is selected, check for the next MOI
                            if (!IsMOI_Selected(TestCaseList))
                            {
                                // With no test selected in this MOI, continue skips the summary
                                // and the file keeps only its header.
                                continue;
                            }

                            // Keeps the selected tests in list order, and that is the order the
                            // summary writer receives them in.
                            for (int i = 0; i < TestCaseList.Count; i++)
                            {
                                if (TestCaseList[i].IsSelected)
                                    _SelectedList.Add(TestCaseList[i]);
                            }

                            sw.WriteLine("");
                            sw.WriteLine("");
                            sw.WriteLine("");
                            sw.WriteLine("");
                            sw.WriteLine("Test_Result_Summary");
                            sw.WriteLine("");
                            sw.WriteLine("");
                            sw.WriteLine(enumValue.DeclaredName() + " Result Summary:");
                            sw.WriteLine("");
                            sw.WriteLine("");
                            WrireTestResultSummary(sw, _SelectedList);
                        }
                    }
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                DebugModeHelper("GenerateCSV_MOI_Summary_SelectedTestCases() -->> " + ex);
            }
        }

        /// <summary>
        /// Writes the header blocks shared by all CSV outputs. The two checks are independent:
        /// SafetyAlt adds the InfoDescSpt block and the IEC certification adds the InfoDescIEC
        /// block. A file can get neither, either or both, in that order, each followed by two blank
        /// lines.
        /// </summary>
        private static void updateInformationHeaderMOI_CSV(PDAppMode selectedMOI, System.IO.StreamWriter sw)
        {
            if (selectedMOI == PDAppMode.SafetyAlt)
            {
                sw.WriteLine(ModuleHelper.InfoDescSpt);
                sw.WriteLine("");
                sw.WriteLine("");
            }

            if (ModuleHelper.CurrentCertification == MoiCertification.DIRECTIVE_IEC)
            {
                sw.WriteLine(ModuleHelper.InfoDescIEC);
                sw.WriteLine("");
                sw.WriteLine("");
            }
        }

        /// <summary>
        /// Generates CSV report for all available report data in the Report page of the AL
        /// </summary>
        /// <param name="folderLocation"></param>
        public void GenerateCSV_Summary_Selected_TestCases(string folderLocation)
        {
            // Writes the run-wide CSV in this order: header, overall and per-MOI counts, DUT, test
            // and instrument information, product and power capabilities, DUT max power, then for
            // each MOI a result summary and detailed rows for its selected tests.
            string dateTime = System.DateTime.Now.ToString("yyyy_MM_dd");
            try
            {
                // These three fields are cleaned in place, so the instance keeps the cleaned text
                // after this call. The DUT information lines below read the ModuleHelper values,
                // not these fields.
                StrManufactureTxt = ModuleHelper.RemoveSpecialCharacters(StrManufactureTxt);
                StrModalNoTxt = ModuleHelper.RemoveSpecialCharacters(StrModalNoTxt);
                StrSerialNoTxt = ModuleHelper.RemoveSpecialCharacters(StrSerialNoTxt);

                // The name combines RunCount with the date in yyyy_MM_dd form, so two exports with
                // the same run count on the same day overwrite each other. Example: run 3 gives
                // BRIVATRA_USB_PD_Report_Run_3_ followed by the date and .csv.
                string fileName = folderLocation + "\\BRIVATRA_USB_PD_Report_Run_" + ModuleHelper.RunCount + "_" + dateTime + ".csv";

                using (var sw = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1250")))
                {
                    PropertyBag objPropBag = FWAppObj.FWHost.PropertyBag;

                    sw.WriteLine("");
                    sw.WriteLine("");

                    // Noise card calibration, For IBT and BIU
                    bool showNoiseBoardRev = ModuleHelper.NoiseBoardRevCheckReport();
                    if (showNoiseBoardRev)
                    {
                        sw.WriteLine(ModuleHelper.NoiseBoardRevCheck());
                        sw.WriteLine("");
                        sw.WriteLine("");
                    }
                    // Header
                    PDAppMode _MOI = FWAppObj.FWHost.AppdModePD;

                    updateInformationHeaderMOI_CSV(_MOI, sw);

                    // The summary object starts empty and is handed to
                    // Getsummary_Details_for_all_MOI before the overall section and the per-MOI
                    // loop below read from it.
                    TestRunCompletedInfo objTestRunCompInfo =  new TestRunCompletedInfo();
                    Getsummary_Details_for_all_MOI(objTestRunCompInfo, false); //get summary data

                    // Overall Test Result summary
                    OverallTestSummaryCSV(sw, objTestRunCompInfo);

                    //Populate MOI-based Summary
                    sw.WriteLine("Test Summary - All MOI");
                    sw.WriteLine(""); // empty line after table

                    for (int i = 0; i < objTestRunCompInfo.MOIs.Count; i++)
                    {
                        string _moi = objTestRunCompInfo.MOIs[i].Moi.DeclaredName();
                        sw.WriteLine(_moi + "- Test Summary");
                        sw.WriteLine("");
                        sw.WriteLine("PASS,FAIL,INCOMPLETE,NOT_SELECTED,OTHERS");
                        // Writes the five counts in the column order of the header above, with a
                        // trailing comma that adds an empty sixth cell. Example: counts 4, 1, 0, 2
                        // and 0 give "4,1,0,2,0,".
                        sw.WriteLine(objTestRunCompInfo.MOIs[i].PassCount.ToString() + "," + objTestRunCompInfo.MOIs[i].FailCount.ToString() + "," + objTestRunCompInfo.MOIs[i].IncCount.ToString() + "," + objTestRunCompInfo.MOIs[i].NSCount.ToString() + "," + objTestRunCompInfo.MOIs[i].othersCount.ToString() + ",");
                    }

                    // The TenPortCheckbox row reads False when FivePortEnabled is false and True
                    // when it is true.
                    if (!FWAppObj.FWHost.FivePortEnabled)
                        sw.WriteLine(CommonReportEnums.TenPortCheckbox.DeclaredName() + ", False");
                    else
                        sw.WriteLine(CommonReportEnums.TenPortCheckbox.DeclaredName() + ", True");

                    sw.WriteLine("");
                    sw.WriteLine("");

                    //DUT Information
                    sw.WriteLine("DUT Information");
                    sw.WriteLine("Manufacturer: ," + ModuleHelper.Manufacturer);
                    sw.WriteLine("Model Number: ," + ModuleHelper.ModelNumber);
                    sw.WriteLine("Serial Number: ," + ModuleHelper.RG_SerialNumber);

                    sw.WriteLine("");

                    // Test Information
                    sw.WriteLine("Test Information");
                    sw.WriteLine("Test Lab: ," + ModuleHelper.TestLab);
                    sw.WriteLine(CommonReportEnums.TestEngineer.DeclaredName() + ", " + ModuleHelper.TestEngineer);
                    sw.WriteLine("Remarks: ," + ModuleHelper.Remarks);
                    sw.WriteLine(CommonReportEnums.ReportFileDate.DeclaredName() + "," + dateTime);

                    sw.WriteLine("");

                    sw.WriteLine("Controller and Instrument Information");
                    // Writes one param,value line per stored tester entry, in list order.
                    for (int i = 0; i < ModuleHelper._TesterInfoStore.Count; i++)
                    {
                        string param = ModuleHelper._TesterInfoStore[i].param;
                        string value = ModuleHelper._TesterInfoStore[i].value;
                        bool mis = ModuleHelper._TesterInfoStore[i].isMismatch;
                        sw.WriteLine(param + "," + value);
                    }

                    // Each MOI info entry opens a section headed by the enum description of its
                    // key, followed by one key,value line per inner entry in the inner
                    // collection's enumeration order.
                    foreach (var item in ModuleHelper.MOIsInfoStore)
                    {
                        sw.WriteLine("");
                        sw.WriteLine(EnumHelper.GetEnumDescription(item.Key) + " Information");
                        foreach (var innerItem in item.Value)
                        {
                            sw.WriteLine(innerItem.Key.ToString() + "," + innerItem.Value.ToString());
                        }
                    }

                    sw.WriteLine("");
                    sw.WriteLine("");
                    sw.WriteLine("Product Capabilities:");

                    // Rows from both product-capability builders go under one heading with no
                    // subheadings. Each row holds the name, the vendor-file value and the device
                    // value.
                    List<PD_ReportDataRowInfo> _Dev_Info_PDList = UpdateDeviceinfo_NewFromList();
                    if (_Dev_Info_PDList != null)
                    {
                        for (int i = 0; i < _Dev_Info_PDList.Count; i++)
                        {
                            sw.WriteLine(_Dev_Info_PDList[i].strParamName + "," + _Dev_Info_PDList[i].strParamVIfile + "," + _Dev_Info_PDList[i].strParamProdCap);
                        }
                    }

                    List<PD_ReportDataRowInfo> UpdateDeviceinfo_NewList = UpdateDeviceinfo_NewFromList_StaticElement();
                    if (UpdateDeviceinfo_NewList != null)
                    {
                        for (int i = 0; i < UpdateDeviceinfo_NewList.Count; i++)
                        {
                            sw.WriteLine(UpdateDeviceinfo_NewList[i].strParamName + "," + UpdateDeviceinfo_NewList[i].strParamVIfile + "," + UpdateDeviceinfo_NewList[i].strParamProdCap);
                        }
                    }
                    sw.WriteLine("");

                    sw.WriteLine("Power Capabilities :");
                    // Each capability group gets a blank line and a heading only when its list is
                    // non-empty. Source, sink and SVID rows are written in that order.
                    List<PD_ReportDataRowInfo> _SPD_Dev_Info_PDList = SourcePDO_UpdateDeviceinfo_NewFromList();
                    if (_SPD_Dev_Info_PDList != null)
                    {
                        if (_SPD_Dev_Info_PDList.Count > 0)
                        {
                            sw.WriteLine("");
                            sw.WriteLine("Source Capabilities");
                            for (int i = 0; i < _SPD_Dev_Info_PDList.Count; i++)
                            {
                                sw.WriteLine(_SPD_Dev_Info_PDList[i].strParamName + "," + _SPD_Dev_Info_PDList[i].strParamVIfile + "," + _SPD_Dev_Info_PDList[i].strParamProdCap);
                            }
                        }
                    }

                    // A null value in a row, such as a missing side from the sink lookup,
                    // concatenates as an empty cell.
                    List<PD_ReportDataRowInfo> _PD_Dev_Info_PDList = SinkPDO_UpdateDeviceinfo_NewFromList();
                    if (_PD_Dev_Info_PDList != null)
                    {
                        if (_PD_Dev_Info_PDList.Count > 0)
                        {
                            sw.WriteLine("");
                            sw.WriteLine("Sink Capabilities");
                            for (int i = 0; i < _PD_Dev_Info_PDList.Count; i++)
                            {
                                sw.WriteLine(_PD_Dev_Info_PDList[i].strParamName + "," + _PD_Dev_Info_PDList[i].strParamVIfile + "," + _PD_Dev_Info_PDList[i].strParamProdCap);
                            }
                        }
                    }

                    // SVID rows carry an empty third cell because they are built from the vendor
                    // file only.
                    List<PD_ReportDataRowInfo> SIVD_PD_Dev_InfoList = SIVD_PDO_UpdateDeviceinfo_NewFromList();
                    if (SIVD_PD_Dev_InfoList != null)
                    {
                        if (SIVD_PD_Dev_InfoList.Count > 0)
                        {
                            sw.WriteLine("");
                            sw.WriteLine("SVID");
                            for (int i = 0; i < SIVD_PD_Dev_InfoList.Count; i++)
                            {
                                sw.WriteLine(SIVD_PD_Dev_InfoList[i].strParamName + "," + SIVD_PD_Dev_InfoList[i].strParamVIfile + "," + SIVD_PD_Dev_InfoList[i].strParamProdCap);
                            }
                        }
                    }
                    sw.WriteLine("");

                    // DUT MAX Power
                    sw.WriteLine("DUT MAX Power");
                    // A value of zero is written as NA rather than 0.
                    if (ModuleHelper.DUTMAxPowerOffered == 0)
                        sw.WriteLine("Power," + "NA");
                    else
                        sw.WriteLine("Power," + ModuleHelper.DUTMAxPowerOffered.ToString());

                    // Test Data
                    USBPDDeviceType _DUTType = ModuleHelper.DUTType;
                    List<TestCaseHelper.TestCaseDetails> TestCaseList = new List<TestCaseHelper.TestCaseDetails>();
                    // Unlike the single-MOI export, this writes sections for every MOI that has at
                    // least one selected test, in the key order of AllMoiTestList.
                    foreach (PDAppMode mode in ModuleHelper.AllMoiTestList.Keys)
                    {
                        List<TestCaseHelper.TestCaseDetails> _SelectedList = new List<TestCaseHelper.TestCaseDetails>();
                        TestCaseList = ModuleHelper.AllMoiTestList[mode];
                        // If no test is selected, check for the next MOI
                        if (!IsMOI_Selected(TestCaseList))
                        {
                            continue;
                        }
                        PDAppMode enumValue = mode;

                        for (int i = 0; i < TestCaseList.Count; i++)
                        {
                            if (TestCaseList[i].IsSelected)
                                _SelectedList.Add(TestCaseList[i]);
                        }

                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("Test_Result_Summary");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine(enumValue.DeclaredName() + " Result Summary:");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        WrireTestResultSummary(sw, _SelectedList);
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("Detailed Compliance Test Result:");
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("Sl No, Test Name, Test Result");

                        // Each selected test can add several lines, taken in order from
                        // GetPrimaryTestResults, under the three-column header written above.
                        for (int i = 0; i < _SelectedList.Count; i++)
                        {
                            TestCaseHelper.TestCaseDetails _Details = _SelectedList[i];
                            List<string> _PrimaryList = GetPrimaryTestResults(_Details.TestResultObject);
                            foreach (string _Primary in _PrimaryList)
                            {
                                sw.WriteLine(_Primary);
                            }
                        }
                    }
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the file at the point reached. The using block still closes
                // the writer, so the lines written before the failure stay in the file.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BRIVATRAInfo, "BRIVATRA_Report_Module : GenerateCSV_Report() - " , ex);
            }
        }
    }
}
