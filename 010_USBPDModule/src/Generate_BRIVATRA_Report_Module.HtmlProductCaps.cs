/*
 * Builds the HTML report tables for a USB PD test run and adds each finished table to a ReportHtml
 * writer. Tester and controller details, the run's execution time and the per-mode information
 * tables come from shared static state on ModuleHelper. The USB PD functionality table is filled
 * from ModuleHelper settings. The product capabilities table puts vendor-info-file values and
 * GetCapabilities values side by side, and the source PDO rows are built the same way. Row lists
 * come from private builder methods that return PD_ReportDataRowInfo entries, and the table
 * methods then turn those entries into rows. Every method catches its own exceptions and writes
 * them to the debug logger, so a failure leaves a table out or cut short instead of stopping the
 * report.
 */
using AppFrameWork;
using PelvoTec;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using TestCaseHelper;
using TestCaseEnums = TestCaseHelper.ComplianceTestEnum;



namespace USB_PDModule
{
    public partial class Generate_BRIVATRA_Report_Module
    {
        /// <summary>
        /// The table, column list and column arguments are reassigned before they are read, so the
        /// values passed in are ignored, and the caller's own variables are left unchanged because
        /// they are passed by value.
        /// </summary>
        public void HTMLFile_Controller_Instrument_Table(PropertyBag objPropBag, PDAppMode moi, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, string timeStamp)
        {
            try
            {
                // Only the table title depends on moi. The rows below always come from the
                // tester-info stores.
                if (moi == PDAppMode.Tster_Information)
                {
                    objHtmlTable = new HtmlTable("Tester Information", 0, 1, 0, 2, "");
                }
                else
                {
                    objHtmlTable = new HtmlTable("Controller and Instrument Information", 0, 1, 0, 2, "");
                }
               
                listHtmlColumn = new List<HtmlColumn>();

                // The header has a Parameter cell 300 wide and a Value cell iTab123Col2 wide. When
                // TbtPortNo is TypeA_TypeB_TypeC a second Value column is added, and the data and
                // execution-time rows add a matching third cell under the same condition.
                objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);
                if (ModuleHelper.TbtPortNo == PortCount.TypeA_TypeB_TypeC)
                {
                    objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }
                objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);
                // One row per _TesterInfoStore entry. The null-conditional Trim leaves a null
                // param as null instead of throwing.
                for (int i = 0; i < ModuleHelper._TesterInfoStore.Count; i++)
                {
                    string param = ModuleHelper._TesterInfoStore[i].param?.Trim();
                    string Value = ModuleHelper._TesterInfoStore[i].value;
                    bool isMismatch = ModuleHelper._TesterInfoStore[i].isMismatch;
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn(param, 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    // A flagged value is wrapped in an inline red-styled element. The value is
                    // concatenated into the markup as it is, with no escaping.
                    if (isMismatch)
                    {
                        Value = " <d style=\"Color:Red\"> " + Value + " </d>";
                    }
                    objHtmlColumn = new HtmlColumn(Value, iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    // The comparison on a null _TesterInfoStoreCtrl_1 gives false, so no third
                    // cell is added. The same happens when that store has no entry at index i, and
                    // in either case the row has one cell fewer than the header.
                    if (ModuleHelper.TbtPortNo == PortCount.TypeA_TypeB_TypeC && ModuleHelper._TesterInfoStoreCtrl_1?.Count > i)
                    {
                        Value = ModuleHelper._TesterInfoStoreCtrl_1[i].value;
                        isMismatch = ModuleHelper._TesterInfoStoreCtrl_1[i].isMismatch;
                        if (isMismatch)
                        {
                            Value = " <d style=\"Color:Red\"> " + Value + " </d>";
                        }
                        objHtmlColumn = new HtmlColumn(Value, iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }
                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }

                // The stop time is set here as a side effect of building the report. The elapsed
                // value below is measured from dTestStartExeTime to this moment.
                ModuleHelper.dTestStopExeTime = System.DateTime.Now;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "StopTime Exec :" + System.DateTime.Now.ToString(), DebLogIdentifier.Main);
                // Both times become minutes since midnight, and seconds and dates are dropped. For
                // a start at 10:50 and a stop at 11:15, the values are 650 and 675, and Math.Abs
                // gives 25.
                int ctrlConnInMin = ((ModuleHelper.dTestStartExeTime.Hour * 60) + ModuleHelper.dTestStartExeTime.Minute);
                int testEndTimeInMin = ((ModuleHelper.dTestStopExeTime.Hour * 60) + ModuleHelper.dTestStopExeTime.Minute);
                int executionTimeInMin = Math.Abs(ctrlConnInMin - testEndTimeInMin);
                listHtmlColumn = new List<HtmlColumn>();
                //side
                objHtmlColumn = new HtmlColumn("Execution Time(In Minutes)", 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);
                //for side1
                objHtmlColumn = new HtmlColumn(executionTimeInMin.ToString(), iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);

                // The elapsed minutes are repeated in the third column so this row has as many
                // cells as the three-column header.
                if (ModuleHelper.TbtPortNo == PortCount.TypeA_TypeB_TypeC)
                {
                    objHtmlColumn = new HtmlColumn(executionTimeInMin.ToString(), iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }

                objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);

                // The tester table is added before any mode tables, so it always comes first in
                // the report.
                objHtmlWriter.AddTable(objHtmlTable);

                // Each entry in MOIsInfoStore maps a mode to its parameter/value pairs. The
                // tester-information entry is skipped because the table above already shows that
                // data.
                foreach (KeyValuePair<PDAppMode, Dictionary<string, string>> infoMode in ModuleHelper.MOIsInfoStore)
                {
                    if (infoMode.Key == PDAppMode.Tster_Information)
                    {
                        //no need of Tester Infor again.
                        continue;
                    }
                    else if (ModuleHelper.MOIsInfoStore.Keys.Contains(moi) || moi == PDAppMode.ALL)
                    {
                        // For a specific moi only its own entry gets a table, while ALL gives a
                        // table for every entry except tester information.
                        if (infoMode.Key == moi || moi == PDAppMode.ALL)
                        {
                            objHtmlTable = new HtmlTable(EnumHelper.GetEnumDescription(infoMode.Key) + " Information", 0, 1, 0, 2, "");
                            listHtmlColumn = new List<HtmlColumn>();

                            objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                            listHtmlColumn.Add(objHtmlColumn);
                            objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                            listHtmlColumn.Add(objHtmlColumn);

                            objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);
                            // The header row is built first, but the table is only added to the
                            // writer when the mode has at least one pair, so an empty mode leaves
                            // no table.
                            if ((infoMode.Value.Count > 0))
                            {
                                foreach (var x in infoMode.Value)
                                {
                                    listHtmlColumn = new List<HtmlColumn>();
                                    objHtmlColumn = new HtmlColumn(x.Key, 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                                    listHtmlColumn.Add(objHtmlColumn);
                                    string par = x.Value;
                                    // A value that contains the InfoDescSpt marker is shown in
                                    // red.
                                    if (x.Value.Contains(ModuleHelper.InfoDescSpt))
                                    {
                                        par = "<d style=\"Color:Red\"> " + x.Value + " </d>";
                                    }
                                    objHtmlColumn = new HtmlColumn(par.ToString(), iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                                    listHtmlColumn.Add(objHtmlColumn);

                                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                                }
                                objHtmlWriter.AddTable(objHtmlTable);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BRIVATRA_Report_Module -->> " + "HTMLFile_Controller_Instrument_Table() -->> " + ex);
            }
        }
    

        /// <summary>
        /// Only the USB PD functionality test case produces this table. A null test case or any
        /// other case returns without adding anything.
        /// </summary>
        public void HTMLFile_USBPDFunc_Info_Table(TestCaseDetails objTestCaseDetails, ReportHtml objHtmlWriter)
        {
            try
            {
                if (objTestCaseDetails is null)
                {
                    return;
                }
                if (objTestCaseDetails.TestCaseEnum == TestCaseEnums.USBPD_Functionality)
                { 
                    // The title uses the description of the tester-information mode, while the
                    // rows come from the usbPDFun_* settings on ModuleHelper.
                    HtmlTable objHtmlTable = new HtmlTable(EnumHelper.GetEnumDescription(PDAppMode.Tster_Information) + " Information", 0, 1, 0, 2, "");
                    List<HtmlColumn> lisOfHtmlColumn = new List<HtmlColumn>();

                    HtmlColumn objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    lisOfHtmlColumn.Add(objHtmlColumn);
                    objHtmlColumn = new HtmlColumn("Value", iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    lisOfHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(lisOfHtmlColumn, true, -1, "null", -1, "null", -1, false);

                    // Each setting becomes one Parameter/Value row in the order listed. The
                    // charger type uses its declared name, and the other settings use ToString.
                    AddUSBPDFuncInfoRow(objHtmlTable, "Charging Type", ModuleHelper.usbPDFun_ChargingType.ToString());
                    AddUSBPDFuncInfoRow(objHtmlTable, "Test Charger Type", ModuleHelper.usbPDFun_testChargerType.DeclaredName());
                    AddUSBPDFuncInfoRow(objHtmlTable, "Time Duration", ModuleHelper.usbPDFun_TimeDuration.ToString());
                    AddUSBPDFuncInfoRow(objHtmlTable, "CurrentThreshold", ModuleHelper.usbPDFun_CurntThreshold.ToString());
                    AddUSBPDFuncInfoRow(objHtmlTable, "SoC limit", ModuleHelper.usbPDFun_socLimit.ToString());
                    AddUSBPDFuncInfoRow(objHtmlTable, "Temperature limit", ModuleHelper.usbPDFun_tempLimit.ToString());
                    objHtmlWriter.AddTable(objHtmlTable);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BRIVATRA_Report_Module -->> " + "HTMLFile_USBPDFunc_Info_Table() -->> " + ex);
            }
        }
        /// <summary>
        /// Adds one non-header row with the same widths as the two-column header it sits under: 300
        /// for the name and iTab123Col2 for the value.
        /// </summary>
        void AddUSBPDFuncInfoRow(HtmlTable objHtmlTable, string param, string value)
        {
            List<HtmlColumn> lisOfHtmlColumn = new List<HtmlColumn>();
            lisOfHtmlColumn.Add(new HtmlColumn(param, 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0));
            lisOfHtmlColumn.Add(new HtmlColumn(value, iTab123Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0));
            objHtmlTable.AddTableRow(lisOfHtmlColumn, false, -1, "null", -1, "null", -1, false);
        }

        /// <summary>
        /// Gives one row per non-component VIF element: the element's declared enum name, its
        /// decoded value, and an empty capabilities cell. A null DecodedValue throws on ToString,
        /// and the catch then returns the rows gathered before that element.
        /// </summary>
        private List<PD_ReportDataRowInfo> UpdateDeviceinfo_NewFromList()
        {
            List<PD_ReportDataRowInfo> _deviceupdatelist = new List<PD_ReportDataRowInfo>();
            try
            {
                for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements.Count; i++)
                {
                    string enumVal = ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements[i].Enum.DeclaredName();
                    string decVal = ModuleHelper.GetVIFNewModel_P1.NonComponentVIFElements[i].DecodedValue.ToString();
                    _deviceupdatelist.Add(new PD_ReportDataRowInfo(enumVal, decVal, ""));
                }


            }
            catch (Exception ex)
            {
                DebugModeHelper("BRIVATRA_Report_Module : UpdateDeviceinfo_NewFromList" + ex);
            }

            return _deviceupdatelist;

        }


        /// <summary>
        /// Looks linearly through the static port elements of component 0 of the device-caps model
        /// and returns the decoded value of the first element whose enum declared name equals that
        /// of Elem. The match is made on the name string, and "" is returned when nothing matches
        /// or the list is empty.
        /// </summary>
        public string CompareElemets_VIF_GetCaps(VIFElementType Elem)
        {
            string strUserVIFile = Elem.Enum.DeclaredName();

            string strPGetCaps = "";
            for (int i = 0; i < ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements.Count; i++)
            {
                if (ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[i].Enum.DeclaredName() == strUserVIFile)
                {
                    strPGetCaps = ModuleHelper.GetDeviceCaps_P1.VifComponents[0].StaticPortElements[i].DecodedValue;
                    return strPGetCaps;
                }

            }
            return strPGetCaps;


        }

        //this UpdateDeviceinfo_StaticElement will Update SPR and EPR  information in HTML Report

        private List<PD_ReportDataRowInfo> UpdateDeviceinfo_NewFromList_StaticElement()

        {
            List<PD_ReportDataRowInfo> _deviceupdatelist = new List<PD_ReportDataRowInfo>();
            // sDecVal is declared outside the loops, but every branch sets it again for each
            // element, so no value carries over between rows.
            string sDecVal = "";

            try
            {
                // The port index comes from the VIF model. The caps-only branch below also uses it
                // to index the device-caps model's components.
                int iPortIndex = ModuleHelper.GetVIFNewModel_P1.GetPortIndex;
                //test with get caps done
                if (ModuleHelper.IsGetCapsDone && ModuleHelper.IsVIFLoaded)
                {
                    string strPGetCaps = "";
                    for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements.Count; i++)
                    {

                        string sEnumVal = ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].Enum.DeclaredName();
                        // The VIF value falls back from DecodedValue to SpecValue and then to "",
                        // so a missing value gives an empty cell instead of an exception.
                        if (ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].DecodedValue != null)
                        {
                            sDecVal = ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].DecodedValue.ToString();
                        }
                        else if (ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].SpecValue != null)
                        {
                            sDecVal = ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].SpecValue.ToString();
                        }
                        else
                        {
                            sDecVal = "";
                        }

                        //source cap value
                        strPGetCaps = CompareElemets_VIF_GetCaps(ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i]);
                        _deviceupdatelist.Add(new PD_ReportDataRowInfo(sEnumVal, sDecVal, strPGetCaps));

                    }

                }
                //test with no get caps done
                if (ModuleHelper.IsVIFLoaded && !ModuleHelper.IsGetCapsDone)
                {
                    // With no capabilities read, each row keeps the VIF value and leaves the
                    // GetCapabilities cell empty.
                    for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements.Count; i++)
                    {
                        string sEnumVal = ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].Enum.DeclaredName();
                        if (ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].DecodedValue != null)
                        {
                            sDecVal = ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].DecodedValue.ToString();
                        }
                        else if (ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].SpecValue != null)
                        {
                            sDecVal = ModuleHelper.GetVIFNewModel_P1.VifComponents[iPortIndex].StaticPortElements[i].SpecValue.ToString();
                        }
                        else
                        {
                            sDecVal = "";
                        }

                        _deviceupdatelist.Add(new PD_ReportDataRowInfo(sEnumVal, sDecVal, ""));
                    }

                }
                //test with get caps done and no VIF loaded
                if (ModuleHelper.IsGetCapsDone && !ModuleHelper.IsVIFLoaded)
                {
                    string strPGetCaps = "";
                    for (int i = 0; i < ModuleHelper.GetDeviceCaps_P1.VifComponents[iPortIndex].StaticPortElements.Count; i++)
                    {
                        string sEnumVal = ModuleHelper.GetDeviceCaps_P1.VifComponents[iPortIndex].StaticPortElements[i].Enum.DeclaredName();
                        if (ModuleHelper.GetDeviceCaps_P1.VifComponents[iPortIndex].StaticPortElements[i].DecodedValue != null)
                        {
                            strPGetCaps = ModuleHelper.GetDeviceCaps_P1.VifComponents[iPortIndex].StaticPortElements[i].DecodedValue.ToString();
                        }
                        else if (ModuleHelper.GetDeviceCaps_P1.VifComponents[iPortIndex].StaticPortElements[i].SpecValue != null)
                        {
                            strPGetCaps = ModuleHelper.GetDeviceCaps_P1.VifComponents[iPortIndex].StaticPortElements[i].SpecValue.ToString();
                        }
                        else
                        {
                            strPGetCaps = "";
                        }

                        _deviceupdatelist.Add(new PD_ReportDataRowInfo(sEnumVal, "", strPGetCaps));

                    }
                }

            }

            catch (Exception ex)
            {
                // Any exception, such as a port index outside VifComponents, is logged, and the
                // rows added before it are returned.
                DebugModeHelper("BRIVATRA_Report_Module : UpdateDeviceinfo_NewFromList" + ex);
            }

            return _deviceupdatelist;

        }

        /// <summary>
        /// Writes the rows of deviceupdatelist first and then the static-element rows from
        /// UpdateDeviceinfo_NewFromList_StaticElement, all in one table that is added to the writer
        /// once at the end. Reassigning deviceupdatelist only changes the local copy of the
        /// reference.
        /// </summary>
        public void HTMLFile_ProductCaps_Table_FromList(PropertyBag objPropBag, ReportHtml objHtmlWriter, HtmlTable objHtmlTable, List<HtmlColumn> listHtmlColumn, HtmlColumn objHtmlColumn, List<PD_ReportDataRowInfo> deviceupdatelist)
        {
            try
            {
                // The GetCap_Disable flag is read from the host's property bag, not from
                // objPropBag. It controls the third column in the header and in every row, so the
                // cell counts stay equal.
                bool isGetCapsDisabled = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.GetCap_Disable); 

                objHtmlTable = new HtmlTable("Product Capabilities ", 0, 1, 0, 2, "");

                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Parameter", 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);
                // The vendor-info-file column width is iTab45Col2, unlike the iTab123Col2 used by
                // the information tables.
                objHtmlColumn = new HtmlColumn("VendorInfoFile", iTab45Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                listHtmlColumn.Add(objHtmlColumn);

                if (!isGetCapsDisabled)
                {
                    objHtmlColumn = new HtmlColumn("GetCapabilities", 200, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);
                }
                objHtmlTable.AddTableRow(listHtmlColumn, true, -1, "null", -1, "null", -1, false);

                foreach (var x in deviceupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();

                    objHtmlColumn = new HtmlColumn(x.strParamName, 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(x.strParamVIfile, iTab45Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    if (!isGetCapsDisabled)
                    {
                        objHtmlColumn = new HtmlColumn(x.strParamProdCap, 200, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }

                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                //Update SPR and  EPR value in HTML Report
                deviceupdatelist = UpdateDeviceinfo_NewFromList_StaticElement();
                foreach (var x in deviceupdatelist)
                {
                    listHtmlColumn = new List<HtmlColumn>();

                    objHtmlColumn = new HtmlColumn(x.strParamName, 300, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    objHtmlColumn = new HtmlColumn(x.strParamVIfile, iTab45Col2, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                    listHtmlColumn.Add(objHtmlColumn);

                    if (!isGetCapsDisabled)
                    {
                        objHtmlColumn = new HtmlColumn(x.strParamProdCap, 200, 0, false, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, new System.Drawing.Color(), 0);
                        listHtmlColumn.Add(objHtmlColumn);
                    }

                    objHtmlTable.AddTableRow(listHtmlColumn, false, -1, "null", -1, "null", -1, false);
                }
                objHtmlWriter.AddTable(objHtmlTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BRIVATRA_Report_Module -->> " + "HTMLFile_ProductCaps_Table_FromList() -->> " + ex);
            }
        }

        // appends the unit name to a non-empty decoded value, except for mA and degree celsius
        private string AddUnitToDesc(string desc, MeasurementUnit units)
        {
            // Only an exact empty string is left as it is. Every other value, other than mA or
            // degree_celsius, gets a space and the unit's declared name added, so "20" becomes "20
            // " followed by that name.
            string decstr = desc;
            try
            {
                if (desc == "")
                {
                    //skip
                }
                else
                {
                    if (units == MeasurementUnit.mA || units == MeasurementUnit.degree_celsius)
                    {
                        //skip
                    }
                    else
                    {
                        decstr = desc + " " + units.DeclaredName();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "BRIVATRA_Report_Module -->> " + "AddUnitToDesc() -->> " + ex);
            }

            return decstr;
        }
        // this below method collects source pdo information for the html report -used in source pdo testcase

        private List<PD_ReportDataRowInfo> SourcePDO_UpdateDeviceinfo_NewFromList()
        {
            // Both PDO models are read before the try block, so an exception while getting them is
            // not caught here and reaches the caller.
            List<PD_ReportDataRowInfo> _deviceupdatelist = new List<PD_ReportDataRowInfo>();

            List<string> sVIFDecStr = new List<string>();
            List<string> sUSBCVDecStr = new List<string>();

            List<string> sParamVIFStr = new List<string>();
            List<string> sParamUSBCVStr = new List<string>();
            // The two dictionaries map a row name such as "EnumName #2" to the value string with
            // its unit. The same name in both dictionaries is what lines up a VIF value with a
            // GetCapabilities value in one row.
            Dictionary<string, string> dicParamVIFDecVal = new Dictionary<string, string>();
            Dictionary<string, string> dicParamUSBCVDecVal = new Dictionary<string, string>();

            Dictionary<int, VIFComplexType> sourcePDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;
            Dictionary<int, VIFComplexType> sourcePDOsGp = ModuleHelper.GetDeviceCaps_P1.GetVIFComponentModel_CTS(false).SourcePDOs;

            // The PDO counter goes up once per PDO, even when all its fields are null, so the
            // numbering follows the position in dictionary enumeration order starting at 1.
            int iSourcePDOIndex = 0;
            try
            {


                /* VIF Decode set of Elements */
                if (ModuleHelper.IsVIFLoaded)
                {
                    sParamVIFStr = new List<string>();
                    iSourcePDOIndex = 0;
                    if (sourcePDOs != null)
                    {
                        foreach (var item in sourcePDOs.Values)
                        {
                            for (int j = 0; j < item.VifFieldList.Count; j++)
                            {
                                // A field with a null decoded value is only logged. Its name is
                                // left out of the dictionary, so its VIF cell will be empty or
                                // missing in the rows.
                                if (item.VifFieldList[j].DecodedValue != null)
                                {
                                    string descstr = item.VifFieldList[j].DecodedValue.ToString();
                                    descstr = AddUnitToDesc(descstr, item.VifFieldList[j].Units);
                                    sVIFDecStr.Add(descstr);
                                    string paramName = item.VifFieldList[j].Enum.DeclaredName() + " #" + (iSourcePDOIndex + 1).ToString();
                                    sParamVIFStr.Add(paramName);
                                    // Dictionary.Add throws if a name repeats within one source.
                                    // Rows are only built after both sources are collected, so
                                    // that exception leads the catch to return an empty list.
                                    dicParamVIFDecVal.Add(paramName, descstr);

                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "SourcePDO_UpdateDeviceinfo_NewFromList ::  VIF -->> " + item.VifFieldList[j].Enum.DeclaredName() + "-->> null");
                                }
                            }
                            iSourcePDOIndex++;
                        }
                    }
                }

                /*USBCV Decode set of Elements*/
                if (ModuleHelper.IsGetCapsDone)
                {
                    sParamUSBCVStr = new List<string>();
                    iSourcePDOIndex = 0;
                    if (sourcePDOsGp != null)
                    {
                        foreach (var item in sourcePDOsGp.Values)
                        {
                            for (int j = 0; j < item.VifFieldList.Count; j++)
                            {
                                // The capabilities model is collected the same way, with its own
                                // counter reset to zero, so PDO #1 here is compared with PDO #1
                                // from the VIF.
                                if (item.VifFieldList[j].DecodedValue != null)
                                {
                                    string descstr = item.VifFieldList[j].DecodedValue.ToString();
                                    descstr = AddUnitToDesc(descstr, item.VifFieldList[j].Units);
                                    sUSBCVDecStr.Add(descstr);
                                    string paramName = item.VifFieldList[j].Enum.DeclaredName() + " #" + (iSourcePDOIndex + 1).ToString();
                                    sParamUSBCVStr.Add(paramName);
                                    dicParamUSBCVDecVal.Add(paramName, descstr);
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "SourcePDO_UpdateDeviceinfo_NewFromList :: DUT-->> " + item.VifFieldList[j].Enum.DeclaredName() + "-->> null");
                                }
                            }
                            iSourcePDOIndex++;
                        }
                    }
                }

                List<string> ParamList = new List<string>();
                // Preference should be given to VIF, because donot need PD GetCap for VIF.
                
                if (sParamVIFStr.Count > 0) ParamList = sParamVIFStr;
                else ParamList = sParamUSBCVStr;


                for (int i = 0; i < ParamList.Count; i++)
                {
                    string Param = ParamList[i];
                   
                    string vifDec = "";
                    // TryGetValue sets the out value to null when the name is missing. For
                    // example, with three VIF PDOs and two capability PDOs, the rows for #3 get a
                    // null GetCapabilities cell, not "".
                    dicParamVIFDecVal.TryGetValue(Param, out vifDec);
                    

                    string usbcvDec = "";
                    dicParamUSBCVDecVal.TryGetValue(Param, out usbcvDec);
                   

                    // Each row holds the name, the VIF value and the capabilities value, in the
                    // field order that HTMLFile_ProductCaps_Table_FromList reads.
                    _deviceupdatelist.Add(new PD_ReportDataRowInfo(Param, vifDec, usbcvDec));
                }
            }
            catch (Exception ex)
            {
                DebugModeHelper("BRIVATRA_Report_Module : SourcePDO_UpdateDeviceinfo_NewFromList" + ex);
            }

            return _deviceupdatelist;
        }

    }

}
