/*
 * Builds self-contained HTML reports that embed the Plotly library inline and render tables and
 * charts from whatever a caller has set on ReportGenerator's properties. Save asks for a file
 * name, then writes a full report with instrument, test item, result, PD message and
 * vendor-defined-message sections, and opens it. SaveTempData writes a reduced page with only the
 * result table and charts, under a name the caller passes. Each chart is emitted in two places: an
 * empty div with a fixed id in the body, then a script fragment that must define data and layout
 * before the matching Plotly.newPlot call targets that id. IVCurvePoints collects voltage/current
 * samples per PDO through SetNewPDO and then TraceService_TraceUpdated, and renders them as one
 * such fragment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualBasic;
using System.Diagnostics;

namespace PowerApp
{
    /// <summary>
    /// Holds report content as settable properties that Save and SaveTempData read. Strings are
    /// concatenated into the HTML as given, so any markup they contain is rendered as markup.
    /// </summary>
    public class ReportGenerator
    {
        //Static Information
        public string DUT_Manufacturer { get; set; } = "";
        public string DUT_ModelNumberPosition { get; set; } = "";
        public string DUT_SerialNumber { get; set; } = "";

        public string Test_Lab { get; set; } = "";
        public string Test_Engineer { get; set; } = "";
        public string Test_Remarks { get; set; } = "";
        public string Test_DateTime { get; set; } = "";

        public string Instrument_SerialNo { get; set; } = "";
        public string Instrument_Software { get; set; } = "";
        public string Instrument_Firmware { get; set; } = "";
        public string Instrument_AppVersion { get; set; } = "";
        public string Instrument_DeviceType { get; set; } = "";

        public string TestItem { get; set; } = "";
        public List<string> TestSummary { get; set; } = new List<string>();

        //Dynamic Information
        public string[] ResultTitle { get; set; } = {"Measured Item", "Computed Value","Result"};
        /// <summary>
        /// Each array is one table row, and its cells are emitted in array order. Rows are not
        /// checked against the three ResultTitle columns.
        /// </summary>
        public List<string[]> ResultData { get; set; }=new List<string[]>();
        public List<string> PlotTitle { get; set; } = new List<string>();
        /// <summary>
        /// Paired by index with PlotTitle: entry i is a script fragment that defines data and
        /// layout for the div whose id is PlotTitle[i]. Save reads PlotData[i] for every PlotTitle
        /// index, so this list needs at least as many entries.
        /// </summary>
        public List<string> PlotData { get; set; } = new List<string>();
        /// <summary>
        /// Rows for the PD Message table. Each cell is checked against the tab-prefixed names that
        /// are highlighted in red.
        /// </summary>
        public List<string[]> PdMessage { get; set; }=new List<string[]>();
        public List<string[]> VDM { get; set; } = new List<string[]>();
        /// <summary>
        /// A script fragment that defines data and layout. An empty string means no main summary
        /// chart.
        /// </summary>
        public string MainSummaryPEGraphPlot { get; set; }="";
        /// <summary>
        /// When null, no IV curve div or script is emitted.
        /// </summary>
        public IVCurvePoints IVCurveGraph { get; set; }

        /// <summary>
        /// One script fragment per mini chart. The list index becomes part of the div id.
        /// </summary>
        public List<string> MiniReports { get; set; }=new List<string>();
        public string PEMiscGraph { get; set; }= "";

        public void Save()
        {
            // Reports go into a Report folder under the application's startup path, which is
            // created on first use.
            string Directory=Application.StartupPath+ @"\Report\";
            if (!System.IO.Directory.Exists(Directory))
                System.IO.Directory.CreateDirectory(Directory);

            // InputBox returns an empty string when the user cancels or leaves the field blank,
            // which ends the save before any file is read or written. Otherwise the name is used
            // as typed, with .html appended.
            string strFileName= Interaction.InputBox($"Please Input file name\nThe file will be saved to the {Directory} directory.", "Save", "");
            if (strFileName == "") return;

            //Instrumentation
            string strInst= "<h1 style='Color: Maroon'> Instrument Information</h1>";
            strInst += "<table  style='border-collapse:collapse; table-layout:fixed;' border='1' bordercolor=Brown cellspacing='0' cellpadding='2'>";
            strInst += "<tr><td align = 'Left' valign = 'top' width = '300' ><b> BRIVATRA-USB-PD-C2 Serial No.</b></td>";
            strInst += "<td align = 'Left' valign = 'top' width = '500'><b>" + Instrument_SerialNo + "</b></td></tr>";

            strInst += "<tr><td align = 'Left' valign = 'top' width = '300' ><b> BRIVATRA-USB-PD-C2 Firmware Version</b></td>";
            strInst += "<td align = 'Left' valign = 'top' width = '500' ><b>" + Instrument_Firmware + "</b></td></tr>";
            strInst += "<tr><td align = 'Left' valign = 'top' width = '300'><b> BRIVATRA-USB-PD-C2 API Version</b></td>";
            strInst += "<td align = 'Left' valign = 'top' width = '500' ><b>" + Instrument_Software + "</b></td></tr>";
            strInst += "<tr><td align = 'Left' valign = 'top' width = '300' ><b> BRIVATRA Power Test App Version</b></td>";
            strInst += "<td align = 'Left' valign = 'top' width = '500' ><b>" + Instrument_AppVersion + "</b></td></tr></table>";

            //Test item
            string strTestItem= "<h1 style='Color: Maroon'>Test Item</h1><p><b>" + TestItem + "</b></p>";

            //Test result
            string strTestResult= "<h1 style='Color: Maroon'>Test Result</h1>";
            strTestResult += "<table style='border-collapse:collapse; table-layout:fixed;' border='1' bordercolor=Brown cellspacing='0' cellpadding='2'><tr>";
            //title
            for (int i = 0; i < ResultTitle.Length; i++)
            {
                strTestResult += "<th>" + ResultTitle[i] + "</th>";
            }
            strTestResult += "</tr>";
            //data
            foreach (string[] aryData in ResultData)
            {
                strTestResult += "<tr>";
                foreach(string strData in aryData)
                {
                    strTestResult += "<td>" + strData+"</td>";
                }
                strTestResult += "</tr>";
            }
            strTestResult += "</table>";
            //Plot Title
            string strPlotTitle = "";
            for(int i = 0; i < PlotTitle.Count; i++)
            {
                // Chart divs come before the script at the end of the page, which fills them. Each
                // id here must equal the one passed to Plotly.newPlot below.
                strPlotTitle += "<div id = \""+ PlotTitle[i] + "\" ></div>";
            }

            if (IVCurveGraph != null)
            {
                strPlotTitle += "<div id = \"IVCurveGraph\" ></div>";
            }

            if(MainSummaryPEGraphPlot.Length>0)
            {
                strPlotTitle += "<div id = \"mainSummaryGraphDiv\" ></div>";
            }

            if (MiniReports.Count > 0)
            {
                for (int i = 0; i < MiniReports.Count; i++)
                {
                    // Mini report i gets id minireport{i}, e.g. minireport0 and minireport1,
                    // matching the index used in the script loop.
                    strPlotTitle += "<div id = \"minireport"+ i.ToString() +"\" ></div>";
                }
            }

            if (PEMiscGraph.Length > 0)
            {
                strPlotTitle += "<div id = \"powerConsumption\" ></div>";
            }

            //PD Message

            string strMsg = "";
            if (PdMessage.Count > 0)
            {
                strMsg = "<h1 style='Color: Maroon'>PD Message</h1>";
                strMsg += "<table style='border-collapse:collapse; table-layout:fixed;' border='1' bordercolor=Brown cellspacing='0' cellpadding='2'>";
                strMsg += "<tr><th>Power Role</th><th>Message Type</th><th>Description</th></tr>";
                foreach (string[] str in PdMessage)
                {
                    strMsg += "<tr>";
                    foreach (string s in str)
                    {
                        switch (s)
                        {
                            // Whole cells are compared, including the leading tab, so only a cell
                            // that is exactly a tab followed by Hard_Reset or Reject is drawn in
                            // red.
                            case "\tHard_Reset":
                            case "\tReject":
                                strMsg += "<td><font color='red'>" + s + "</font></td>";
                                break;
                            default:
                                strMsg += "<td>" + s + "</td>";
                                break;
                        }

                    }
                    strMsg += "</tr>";
                }
                strMsg += "</table>";
            }

            // VDM
            if (VDM.Count > 0)
            {
                // This is appended to strMsg, so the VDM table follows the PD table and still
                // appears when PdMessage is empty.
                strMsg += "<h1 style='Color: Maroon'>Vendor Defined Messaging</h1>";
                strMsg += "<table style='border-collapse:collapse; table-layout:fixed;' border='1' bordercolor=Brown cellspacing='0' cellpadding='2'>";
                strMsg += "<tr><th>Key</th><th>Value</th></tr>";
                foreach (string[] str in VDM)
                {
                    strMsg += "<tr>";
                    foreach (string s in str)
                    {
                        strMsg += "<td>" + s + "</td>";
                    }
                    strMsg += "</tr>";
                }
                strMsg += "</table>";
            }

            //Script
            string strScript = "<script>";
            for (int i = 0; i < PlotTitle.Count; i++)
            {
                // Every fragment is followed by its own newPlot call, so it has to declare data
                // and layout itself. A fragment that leaves one out is drawn with the previous
                // chart's variable.
                strScript += PlotData[i];
                strScript += " Plotly.newPlot('"+ PlotTitle[i] + "', data, layout, {responsive: true});";
            }

            if (IVCurveGraph != null)
            {
                // GetFinalGraphResultPlot already ends with its own newPlot call, so none is
                // appended here.
                strScript += IVCurveGraph.GetFinalGraphResultPlot("IVCurveGraph");
             }

            if (MainSummaryPEGraphPlot.Length > 0)
            {
                strScript += MainSummaryPEGraphPlot;
                strScript += " Plotly.newPlot('mainSummaryGraphDiv', data, layout, {responsive: true});";
            }

            if (MiniReports.Count > 0)
            {
                for (int i = 0; i < MiniReports.Count; i++)
                {
                    strScript += MiniReports[i];
                    strScript += " Plotly.newPlot('minireport" + i.ToString() + "', data, layout, {responsive: true});";
                }
            }

            if (PEMiscGraph.Length > 0)
            {
                strScript += PEMiscGraph;
                strScript += " Plotly.newPlot('powerConsumption', data, layout, {responsive: true});";
            }

            strScript += "</script>";

            string strTail = "</body>";

            // Both dependency files are read from the Dependencies folder under the startup path.
            // A missing file throws before the report is written.
            string strHead = File.ReadAllText(Application.StartupPath + @"\Dependencies\ReportHead.html");
            string strPlotLyLibrary = @File.ReadAllText(Application.StartupPath + @"\Dependencies\plotly-latest.min.js");
            // The whole Plotly library is inlined, so the report can draw its charts without
            // loading the library from elsewhere. The head template follows the library.
            strHead = "<html><head><!--Plotly.js--><script>" + strPlotLyLibrary + "</script>" + strHead;

            // WriteAllText replaces an existing report that has the same name.
            File.WriteAllText(Directory+ strFileName +".html", strHead +
                    strInst + strTestItem + strTestResult+ strPlotTitle + strMsg + 
                        strScript+strTail + "</html>");

            // Hands the written file's path to Process.Start so the report is opened after saving.
            Process.Start(Directory + strFileName +".html");
        }
        /// <summary>
        /// Save Data to a HTML page in a temp file
        /// </summary>
        /// <param name="strFileName"></param>
        public void SaveTempData(string strFileName)
        {
            // Unlike Save, this asks nothing, writes no instrument, test item, PD message or
            // PlotTitle charts, and does not open the file.
            string Directory = Application.StartupPath + @"\Report\";
            if (!System.IO.Directory.Exists(Directory))
                System.IO.Directory.CreateDirectory(Directory);

            string strBody = "";
            string strPlotLyLibrary = @File.ReadAllText(Application.StartupPath + @"\Dependencies\plotly-latest.min.js");
            // The page has no html element. The head carries the inline Plotly script, and the
            // body opens right after it.
            strBody += "<head><!--Plotly.js--><script>" + strPlotLyLibrary + "</script></head><body width = \"50%\">";

            // The result table is written only when there are data rows, so titles alone never
            // produce an empty table.
            if (ResultData.Count > 0)
            {
                strBody += "<div>";
                strBody += "<table style='border-collapse:collapse; table-layout:fixed; font-size:12px; font-family: Verdana, Arial, Helvetica, sans-serif;' border='1' bordercolor=#CCCCCC cellspacing='0' cellpadding='2'><tr>";
                    for (int i = 0; i < ResultTitle.Length; i++)
                    {
                        strBody += "<th>" + ResultTitle[i] + "</th>";
                    }
                    strBody += "</tr>";
                    //data
                    foreach (string[] aryData in ResultData)
                    {
                        strBody += "<tr>";
                        foreach (string strData in aryData)
                        {
                            strBody += "<td>" + strData + "</td>";
                        }
                        strBody += "</tr>";
                    }
                    strBody += "</table>";
                strBody += "</div>";
            }

            if (IVCurveGraph != null)
            {
                strBody += "<div id = \"IVCurveGraph\" ></div>";
            }

            // Here the main summary fragment is checked for null before its length is read.
            if (MainSummaryPEGraphPlot!=null)
            {
                if (MainSummaryPEGraphPlot.Length > 0)
                {
                    strBody += "<div id = \"mainSummaryGraphDiv\" ></div>";
                }
            }

            if (MiniReports.Count > 0)
            {
                for (int i = 0; i < MiniReports.Count; i++)
                {
                    strBody += "<div id = \"minireport" + i.ToString() + "\" ></div>";
                }
            }

            if (PEMiscGraph.Length > 0)
            {
                strBody += "<div id = \"powerConsumption\" ></div>";
            }

            //Script
            strBody += "<script>";
            
           if (IVCurveGraph != null)
            {
                strBody += IVCurveGraph.GetFinalGraphResultPlot("IVCurveGraph");
            }

            if (MainSummaryPEGraphPlot != null)
            {
                if (MainSummaryPEGraphPlot.Length > 0)
                {
                    strBody += MainSummaryPEGraphPlot;
                    strBody += " Plotly.newPlot('mainSummaryGraphDiv', data, layout, {responsive: true});";
                }
            }

            if (MiniReports.Count > 0)
            {
                for (int i = 0; i < MiniReports.Count; i++)
                {
                    strBody += MiniReports[i];
                    strBody += " Plotly.newPlot('minireport" + i.ToString() + "', data, layout, {responsive: true});";
                }
            }

            if (PEMiscGraph.Length > 0)
            {
                strBody += PEMiscGraph;
                strBody += " Plotly.newPlot('powerConsumption', data, layout, {responsive: true});";
            }

            strBody += "</script>";
            strBody += "</body>";

            // Replaces any existing file of that name, so repeated calls with one name keep only
            // the latest data.
            File.WriteAllText(Directory + strFileName + ".html", strBody);

        }

    }

    /// <summary>
    /// Groups IV samples into one series per PDO. New samples always go to the series created last.
    /// </summary>
    public class IVCurvePoints
    {
        public class MeasureModel
        {
            /// <summary>
            /// Position holds the current, which becomes the x value. Tick is never set in this
            /// class.
            /// </summary>
            public DateTime DateTime { get; set; }
            public double Position { get; set; }
            public double ValueVoltage { get; set; }
            /// <summary>
            /// time in tick
            /// </summary>
            public long Tick { get; set; }
        }



        class IVSinglePlot
        {
            public string PDO;
            public List<MeasureModel> Values;
            public IVSinglePlot(string PDOName)
            {
                this.PDO = PDOName;
                this.Values = new List<MeasureModel>();
            }
        }

        /// <summary>
        /// Ordered by SetNewPDO calls. Only the last entry receives incoming samples.
        /// </summary>
        List<IVSinglePlot> ListOfPlots;

        /// <summary>
        /// When false, incoming samples are dropped and the series stay unchanged.
        /// </summary>
        public bool bRecordPoints = true;

        

        public IVCurvePoints()
        {
            
            this.ListOfPlots = new List<IVSinglePlot>();
        }

        /// <summary>
        /// Starts a new series named e.g. "PDO #3" for PDO 3. Calling it twice with the same number
        /// makes two series with the same legend name.
        /// </summary>
        public void SetNewPDO(int PDO)
        {
            IVSinglePlot sPlot = new IVSinglePlot("PDO #"+ PDO.ToString());
            
            this.ListOfPlots.Add(sPlot);
        }



        public void TraceService_TraceUpdated(double Voltage,double Current)
        {
            // Samples with a current below 0.1 are ignored: 0.09 is dropped, while 0.1 is kept.
            if (Current < 0.1)
                return;
            // Until SetNewPDO has been called there is no series, so samples are dropped.
            if (this.ListOfPlots.Count > 0 && this.bRecordPoints)
            {
                // Values are rounded to two decimals when stored, e.g. a current of 1.234 is
                // stored as 1.23.
                this.ListOfPlots[ListOfPlots.Count - 1].Values.Add(new IVCurvePoints.MeasureModel
                {
                    DateTime= DateTime.Now,
                    Position = Math.Round(Current, 2),
                    ValueVoltage = Math.Round(Voltage, 2)
                });
            }
        }

        public void ClearValues()
        {
            // Removes the series themselves, not just their samples, so SetNewPDO must be called
            // again before any new sample is recorded.
            this.ListOfPlots.Clear();
        }


        /// <summary>
        /// Returns a script that declares trace0..traceN, data and layout and calls Plotly.newPlot
        /// on DivName. It returns an empty string when no series exist.
        /// </summary>
        public string GetFinalGraphResultPlot(string DivName)
        {
            string plotString = "";
            List<string> traceIDs = new List<string>();
            for (int i = 0; i < this.ListOfPlots.Count; i++)
            {
                var VALUES = this.ListOfPlots[i].Values;
                List<double> positions = new List<double>();
                List<double> volts = new List<double>();
                for (int k = 0; k < VALUES.Count; k++)
                {
                    positions.Add(VALUES[k].Position);
                    volts.Add(VALUES[k].ValueVoltage);
                }

                string strposition = "";
                string strVolts = "";
                foreach (var iPos in positions)
                {
                    // The invariant culture keeps the decimal separator a dot, so values can't be
                    // split by a comma-decimal locale inside the JS array. For example, 1.0 prints
                    // as 1 and 4.98 prints as 4.98.
                    strposition += Math.Round(iPos, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                }
                foreach (var iVolts in volts)
                {
                    strVolts += Math.Round(iVolts, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                }
                if (positions.Count > 0)
                {
                    // Drops the trailing comma. A series with no samples still yields a trace,
                    // with empty x and y arrays.
                    strposition = strposition.Remove(strposition.Length - 1);
                }
                if (volts.Count > 0)
                {
                    strVolts = strVolts.Remove(strVolts.Length - 1);
                }
                // For example, series 0 named PDO #1 with samples (current 0.5, voltage 5) and (1,
                // 4.98) yields var trace0 = {x: [0.5,1],y: [5,4.98], type: 'lines', name: 'PDO
                // #1'};
                plotString += "var trace" + i.ToString() + " = {x: [" + strposition + "],y: [" + strVolts + "], type: 'lines', name: '" + this.ListOfPlots[i].PDO + "'};";
                traceIDs.Add("trace" + i.ToString());
            }

            string strID = "";
            foreach(string id in traceIDs)
            {
                strID += id+ ",";
            }

            // The comma left after the last id is allowed in a JavaScript array literal.
            plotString += "var data = [" + strID + "];";
            plotString += "var layout = {title: 'IV Curve',showlegend: true,xaxis:{title:'Current'},yaxis:{title:'Voltage'}}; ";
            plotString += " Plotly.newPlot('" + DivName + "', data, layout, {responsive: true});";
            // With no series, the partly built script is discarded so the caller appends nothing.
            // ReportGenerator still writes the empty host div.
            if (strID == "")
            {
                plotString = "";
            }
            return plotString;
        }
    }

}
