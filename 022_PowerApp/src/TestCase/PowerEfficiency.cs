/*
 * Runs a mains-side power efficiency test on one controller port and writes the results into the
 * main window's report for that port. A TestPowerEfficiency overload picks the port's controls,
 * refreshes the DUT PDO list and calls PowerEfficiencyTestLoop for each usable entry. The loop
 * reads input power from the Instek instrument and output voltage and current from mParent.C2,
 * first at no load and then at 25, 50, 75 and 100% of the entry's current, and adds a report row
 * for each step plus an average row. Each loop hands back a per-entry summary, which
 * GetAverageOfAverageEfficiencyDatas folds into one closing row, and an efficiency series that
 * DrawPowerEfficiencyLineGraph and DrawPEGraphsToHTML turn into Plotly script text appended to the
 * report. The test blocks with Thread.Sleep and reaches UI controls through mParent.Dispatcher, so
 * it expects to run on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SelvaDex;
using Flir.Atlas.Image;
using System.Windows.Controls.Primitives;

namespace PowerApp.TestCase
{
    /// <summary>
    /// Keeps no test state between calls. Controls, instruments and report collections are read
    /// from mParent at the time of each call, and the two ports are told apart only by the
    /// ControllerPort argument.
    /// </summary>
    public class PowerEfficiency
    {
        /// <summary>
        /// Owning window. It supplies the sink panels (Sink1/Sink2), status labels, current
        /// sliders, message lists, the C2 controller used for output measurement and detach, and
        /// Report1/Report2, which receive the rows and the plot script.
        /// </summary>
        MainWindow mParent = null;
        /// <summary>
        /// Only stores the window; nothing is measured or drawn until TestPowerEfficiency is
        /// called.
        /// </summary>
        public PowerEfficiency(MainWindow Parent)
        {
            mParent = Parent;
        }
        /// <summary>
        /// Builds the summary chart as JavaScript text. Each plot becomes a var traceN, with the
        /// fixed x points 0, 25, 50, 75, 100 and the plot's Values as y. These are followed by a
        /// data array naming every trace, a layout and a Plotly.newPlot call on
        /// mainSummaryGraphDiv. Values needs five entries to line up with the x points;
        /// PowerEfficiencyTestLoop supplies NaN for 0% followed by four loaded efficiencies.
        /// </summary>
        private void DrawPowerEfficiencyLineGraph(ControllerPort port, List<SimpleLineGraphResultModel> ListOfPlots)
        {
            // Any exception ends the method with nothing appended and skips DrawPEGraphsToHTML.
            // This includes the one Remove(-1) raises when ListOfPlots is empty or a plot has no
            // values.
            try
            {
                //Power Efficiency Line Graph
                string output = "";
                List<string> traces = new List<string>();
                for (int i = 0; i < ListOfPlots.Count; i++)
                {
                    string stringYToGraph = "";
                    for (int j = 0; j < ListOfPlots[i].Values.Length; j++)
                    {
                        // NaN is written as the bare JavaScript literal, so Plotly leaves a gap at
                        // that x point. Other values use the invariant culture, so the decimal
                        // separator is always a dot and never clashes with the commas between
                        // array items. For example, {NaN, 80.12, 85.5, 86, 86.3} becomes
                        // NaN,80.12,85.5,86,86.3.
                        if (double.IsNaN(ListOfPlots[i].Values[j]))
                            stringYToGraph += "NaN,";
                        else
                            stringYToGraph += ListOfPlots[i].Values[j].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                    }
                    // Drops the trailing comma left by the loop above.
                    stringYToGraph = stringYToGraph.Remove(stringYToGraph.Length - 1);
                    // The trace is named after the plot title, which is placed between single
                    // quotes as it stands.
                    output += "var trace" + i + " = {x: [0, 25, 50, 75, 100],y: [" + stringYToGraph + "], type: 'lines', name: '" + ListOfPlots[i].Title + "'};";
                    traces.Add("trace" + i);
                }
                string trace = "";
                foreach (string j in traces)
                {
                    trace += j + ",";
                }
                // Removes the final comma, so the list reads e.g. trace0,trace1,trace2.
                trace = trace.Remove(trace.Length - 1);
                output += "var data = [" + trace + "];";
                output += "var layout = {title: 'Power Efficiency Summary',xaxis:{title:'Max Current Load'},yaxis:{title:'Power Efficiency'}}; ";
                output += "Plotly.newPlot('mainSummaryGraphDiv', data, layout, {responsive: true});";

                // The script is appended with +=, so text already in EfficiencyPlot is kept and
                // this chart follows it. Any port other than PORT1 writes to Report2.
                if (port == ControllerPort.PORT1)
                    mParent.Report1.EfficiencyPlot += output;
                else
                    mParent.Report2.EfficiencyPlot += output;

                // Runs inside the same try block, so a failure while grouping titles is swallowed
                // here as well.
                DrawPEGraphsToHTML(port, ListOfPlots);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Draws one chart per PDO. Plots are grouped by a key made of the third and fourth
        /// space-separated words of their titles; PowerEfficiencyTestLoop builds each title as the
        /// two-word VAC text followed by the PDO details. For example, '115V 60Hz 5V 3A' and '230V
        /// 50Hz 5V 3A' both give the key 5V3A and share one chart, with one line per AC setting. A
        /// title with fewer than four words throws IndexOutOfRangeException, which the calling
        /// method catches.
        /// </summary>
        private void DrawPEGraphsToHTML(ControllerPort port, List<SimpleLineGraphResultModel> ListOfPlots)
        {
            var PEplotList = ListOfPlots;
            string output = "";
            List<string> traces = new List<string>();

            foreach (var results in PEplotList)
            {
                string[] mResults;
                mResults = results.Title.Split(' ');
                string trimmedTitle = mResults[2] + mResults[3];
                traces.Add(trimmedTitle);
            }

            // Distinct keeps the first occurrence of each key in order, so the charts follow the
            // order in which PDOs were first tested.
            List<string> NoDuplicateTitles = traces.Distinct().ToList();

            List<SimpleLineGraphResultModel> GraphIndividualList = new List<SimpleLineGraphResultModel>();
            //Loop for number of different titles

            int reportInt = 0;
            foreach (var differentTitles in NoDuplicateTitles)
            {
                // The same list serves every key, so it is emptied before that key's plots are
                // collected.
                GraphIndividualList.Clear();
                foreach (var results in PEplotList)
                {
                    string[] mResults;
                    mResults = results.Title.Split(' ');
                    string trimmedTitle = mResults[2] + mResults[3];

                    // Exact, case-sensitive match on the two concatenated words.
                    if (trimmedTitle == differentTitles)
                    {
                        GraphIndividualList.Add(results);
                    }
                }

                //Power Efficiency Line Graph

                List<string> traces_individual = new List<string>();
                // Trace numbering restarts at 0 for each chart; JavaScript var allows the same
                // names to be declared again further on in the appended script.
                for (int i = 0; i < GraphIndividualList.Count; i++)
                {
                    string stringYToGraph = "";
                    for (int j = 0; j < GraphIndividualList[i].Values.Length; j++)
                    {
                        if (double.IsNaN(GraphIndividualList[i].Values[j]))
                            stringYToGraph += "NaN,";
                        else
                            stringYToGraph += GraphIndividualList[i].Values[j].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                    }
                    stringYToGraph = stringYToGraph.Remove(stringYToGraph.Length - 1);
                    output += "var trace" + i + " = {x: [0, 25, 50, 75, 100],y: [" + stringYToGraph + "], type: 'lines', name: '" + GraphIndividualList[i].Title + "'};";
                    traces_individual.Add("trace" + i);
                }
                string trace = "";
                foreach (string j in traces_individual)
                {
                    trace += j + ",";
                }
                trace = trace.Remove(trace.Length - 1);
                output += "var data = [" + trace + "];";
                // showlegend is set, so even a chart with a single line names its AC setting.
                output += "var layout = {title: 'Power Efficiency for " + differentTitles + "',showlegend: true,xaxis:{title:'Max Current Load'},yaxis:{title:'Power Efficiency'}}; ";
                // Only the first nine keys get a newPlot call, targeting minireport0 through
                // minireport8. From the tenth key onward the traces and layout are still emitted
                // but nothing is drawn.
                if (reportInt <= 8)
                {
                    output += "Plotly.newPlot('minireport" + reportInt + "', data, layout, {responsive: true});";
                }
                reportInt++;

                // Appends to the same EfficiencyPlot text that DrawPowerEfficiencyLineGraph wrote,
                // once per key.
                if (port == ControllerPort.PORT1)
                    mParent.Report1.EfficiencyPlot += output;
                else
                    mParent.Report2.EfficiencyPlot += output;
            }

        }

        /// <summary>
        /// Runs the test for every AC setting selected on the APE7100. For each setting it programs
        /// voltage and frequency, refreshes the port's PDO list, and calls PowerEfficiencyTestLoop
        /// for each listed entry. Afterwards it replays the collected messages, adds one summary
        /// row built from the per-entry averages, draws the charts and queues the port's detach.
        /// Any exception is logged and shown, and the same detach follows.
        /// </summary>
        public void TestPowerEfficiency(ControllerPort port, ExternalEquipment.APE7100.InstekAPE7100Runtime InstekPSU)
        {
            try
            {
                List<string> msgList = new List<string>();
                List<SimpleLineGraphResultModel> ListOfPlots = new List<SimpleLineGraphResultModel>();
                // Dispatcher.Invoke runs the query on the UI thread and blocks until it returns.
                // With an empty list nothing is measured, but the summary row is still added with
                // its default zero values.
                List<ExternalEquipment.APE7100.InstekAPE7100Runtime.VACSettings> ListOfVAC = mParent.Dispatcher.Invoke(() => InstekPSU.GetSelectedVACSettings());

                // One average row per entry that finished all load steps, gathered across every AC
                // setting.
                List<rptEfficiencyData> ListOfMRD = new List<rptEfficiencyData>();
                rptEfficiencyData ROUND6_MRD;

                foreach (ExternalEquipment.APE7100.InstekAPE7100Runtime.VACSettings VAC in ListOfVAC)
                {
                    double InstekVoltage = VAC.Voltage;
                    double InstekFrequency = VAC.Frequency;

                    // Each instrument setting is followed by a one-second pause before the next
                    // command.
                    InstekPSU.SetPSUVoltage(InstekVoltage);
                    Thread.Sleep(1000);
                    InstekPSU.SetPSUFrequencyHz(InstekFrequency);
                    Thread.Sleep(1000);
                    // input variables
                    ListBox lst = mParent.Sink1.lstRequestPDO;
                    // Port 1 controls are the defaults and only PORT2 switches them below. Any
                    // other port value therefore runs against port 1's list, slider, label and
                    // measurement channels.
                    Label lblStatus = mParent.lblStatus1;
                    Slider sld = mParent.sldSetVbusCurrent1;
                    MeasurementChannel ch_v = MeasurementChannel.V_CH1;
                    MeasurementChannel ch_c = MeasurementChannel.C_CH1;
                    PowerEfficiencyMiscPlots MiscPlot = mParent.Report1.EfficiencyMiscPlot;

                    if (port == ControllerPort.PORT2)
                    {
                        lst = mParent.Sink2.lstRequestPDO;
                        lblStatus = mParent.lblStatus2;
                        sld = mParent.sldSetVbusCurrent2;
                        ch_v = MeasurementChannel.V_CH2;
                        ch_c = MeasurementChannel.C_CH2;
                        MiscPlot = mParent.Report2.EfficiencyMiscPlot;
                    }
                    // Asks the port's sink panel for the DUT's PDOs on the UI thread, then waits
                    // five seconds before lst is read. This refresh is repeated for every AC
                    // setting.
                    mParent.Dispatcher.Invoke(new Action(() => { if (port == ControllerPort.PORT1) mParent.Sink1.GetDutPDO(ControllerPort.PORT1); else mParent.Sink2.GetDutPDO(ControllerPort.PORT2); }));
                    Thread.Sleep(5000);

                    // Text such as '115V 60Hz', formatted in the current culture. It fills every
                    // row's VAC column and starts every plot title, and DrawPEGraphsToHTML relies
                    // on it being exactly two words.
                    string VACString = InstekVoltage.ToString() + "V " + InstekFrequency.ToString() + "Hz";
                    // calculation variables
                    double v = 0, c = 0, Efficiency = 0, InputPower = 0;
                    // These strings and the doubles above are passed by value, so
                    // PowerEfficiencyTestLoop works on its own copies and these keep their initial
                    // values here.
                    string DoE = "", DoEmargin = "", CoC = "", CoCmargin = "";
                    // i runs from 1 to the item count. PowerEfficiencyTestLoop indexes the list
                    // with i - 1, shows i in its 'Run Step i/count' status and passes i to
                    // PortAsSink.
                    for (int i = 1; i <= lst.Items.Count; i++)
                    {
                        // Entries whose description contains '~' are skipped. An item that is not
                        // a listBoxItem makes this line throw, and the test ends through the catch
                        // below.
                        if ((lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString().Contains("~"))
                            continue;

                        rptEfficiencyData ROUND5_MRD;
                        // The output is null when the loop stopped on a bad input power reading;
                        // such entries add no average row.
                        PowerEfficiencyTestLoop(InputPower, Efficiency, v, c, DoE, DoEmargin, CoC, CoCmargin, InstekPSU, port, lst, i, ch_v, ch_c, VACString, InstekVoltage, InstekFrequency, ref msgList, ref ListOfPlots, lblStatus, sld, MiscPlot, out ROUND5_MRD);
                        if (ROUND5_MRD != null)
                            ListOfMRD.Add(ROUND5_MRD);
                    }
                }
                // ToArray takes a snapshot of the messages. BeginInvoke queues each addition on
                // the UI thread without waiting, and each lambda captures its own msg.
                foreach (string msg in msgList.ToArray())
                {
                    if (port == ControllerPort.PORT1)
                        mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.lstFullMessage1.Items.Add(msg)));//update listview
                    else
                        mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.lstFullMessage2.Items.Add(msg)));//update listview
                }

                // Built after every setting and entry, so the summary row lands after all per-step
                // rows in the report.
                ROUND6_MRD = GetAverageOfAverageEfficiencyDatas(ListOfMRD);
                if (port == ControllerPort.PORT1)
                    mParent.Report1.EfficiencyData.Add(ROUND6_MRD);
                else
                    mParent.Report2.EfficiencyData.Add(ROUND6_MRD);

                //Generate Power Efficiency Line Graph
                DrawPowerEfficiencyLineGraph(port, ListOfPlots);

                // The detach is queued rather than awaited, so this method can return before the
                // UI thread has detached the port.
                if (port == ControllerPort.PORT1)
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach1(true, "", -1)));
                else
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach2(true, "", -1)));
            }
            catch (Exception ex)
            {
                // Logs the message, shows it to the user, then queues the same detach as the
                // success path. Rows and plot text added before the failure stay in the report.
                Logger.WriteLog("PowerEfficiency.cs", "TestPowerEfficiency(ControllerPort port, InstekAPE7100Runtime InstekPSU)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Running Power Efficiency", MessageBoxButton.OK, MessageBoxImage.Hand);
                if (port == ControllerPort.PORT1)
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach1(true, "", -1)));
                else
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach2(true, "", -1)));
            }
        }

        /// <summary>
        /// Same flow as the APE7100 overload, but for a single AC setting. Voltage and frequency
        /// are read from the GPM8213's CurrentVAC and used only for labels and status text; this
        /// method sends no settings to the instrument.
        /// </summary>
        public void TestPowerEfficiency(ControllerPort port, ExternalEquipment.GPM8213.InstekGPM8213Runtime InstekPSU)
        {
            try
            {
                List<string> msgList = new List<string>();
                List<SimpleLineGraphResultModel> ListOfPlots = new List<SimpleLineGraphResultModel>();
                
                ExternalEquipment.GPM8213.InstekGPM8213Runtime.SingleVACSetting VAC = InstekPSU.CurrentVAC;

                double InstekVoltage = VAC.Voltage;
                double InstekFrequency = VAC.Frequency;
                // Two one-second pauses before the port's controls are selected.
                Thread.Sleep(1000);
                Thread.Sleep(1000);
                // input variables
                ListBox lst = mParent.Sink1.lstRequestPDO;
                Label lblStatus = mParent.lblStatus1;
                Slider sld = mParent.sldSetVbusCurrent1;
                MeasurementChannel ch_v = MeasurementChannel.V_CH1;
                MeasurementChannel ch_c = MeasurementChannel.C_CH1;
                PowerEfficiencyMiscPlots MiscPlot = mParent.Report1.EfficiencyMiscPlot;

                if (port == ControllerPort.PORT2)
                {
                    lst = mParent.Sink2.lstRequestPDO;
                    lblStatus = mParent.lblStatus2;
                    sld = mParent.sldSetVbusCurrent2;
                    ch_v = MeasurementChannel.V_CH2;
                    ch_c = MeasurementChannel.C_CH2;
                    MiscPlot = mParent.Report2.EfficiencyMiscPlot;
                }
                // As in the other overload, the PDO list is refreshed on the UI thread and given
                // five seconds before lst is read.
                mParent.Dispatcher.Invoke(new Action(() => { if (port == ControllerPort.PORT1) mParent.Sink1.GetDutPDO(ControllerPort.PORT1); else mParent.Sink2.GetDutPDO(ControllerPort.PORT2); }));
                Thread.Sleep(5000);

                string VACString = InstekVoltage.ToString() + "V " + InstekFrequency.ToString() + "Hz";
                // calculation variables
                double v = 0, c = 0, Efficiency = 0, InputPower = 0;
                // Passed by value into every loop call, as in the APE7100 overload.
                string DoE = "", DoEmargin = "", CoC = "", CoCmargin = "";
                // One average row per entry that finished all load steps.
                List<rptEfficiencyData> ListOfMRD = new List<rptEfficiencyData>();
                rptEfficiencyData ROUND6_MRD;

                // The 1-based index matches the loop's use of i - 1; entries whose description
                // contains '~' are skipped.
                for (int i = 1; i <= lst.Items.Count; i++)
                {
                    if ((lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString().Contains("~"))
                        continue;

                    rptEfficiencyData ROUND5_MRD;
                    // The GPM8213 runtime arrives as PowerAppEquipmentBase; the loop picks the
                    // matching power reading by exact runtime type.
                    PowerEfficiencyTestLoop(InputPower, Efficiency, v, c, DoE, DoEmargin, CoC, CoCmargin, InstekPSU, port, lst, i, ch_v, ch_c, VACString, InstekVoltage, InstekFrequency, ref msgList, ref ListOfPlots, lblStatus, sld, MiscPlot, out ROUND5_MRD);
                    if (ROUND5_MRD != null)
                        ListOfMRD.Add(ROUND5_MRD);
                }

                // Messages gathered from every entry are queued back into the port's message list.
                foreach (string msg in msgList.ToArray())
                {
                    if (port == ControllerPort.PORT1)
                        mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.lstFullMessage1.Items.Add(msg)));//update listview
                    else
                        mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.lstFullMessage2.Items.Add(msg)));//update listview
                }

                // Builds the summary from the averages, then draws the charts and queues the
                // detach, in the same order as the other overload.
                ROUND6_MRD = GetAverageOfAverageEfficiencyDatas(ListOfMRD);
                if (port == ControllerPort.PORT1)
                    mParent.Report1.EfficiencyData.Add(ROUND6_MRD);
                else
                    mParent.Report2.EfficiencyData.Add(ROUND6_MRD);

                //Generate Power Efficiency Line Graph
                DrawPowerEfficiencyLineGraph(port, ListOfPlots);

                if (port == ControllerPort.PORT1)
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach1(true, "", -1)));
                else
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach2(true, "", -1)));
            }
            catch (Exception ex)
            {
                // A failure here is logged and shown. Unlike the APE7100 overload, the port is
                // not detached.
                Logger.WriteLog("PowerEfficiency.cs", "TestPowerEfficiency(ControllerPort port, InstekGPM8213Runtime InstekPSU)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Running Power Efficiency", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Measures one PDO entry (list index i - 1) at no load and then at 25, 50, 75 and 100% of
        /// its current. It adds a report row for each step plus an average row, then detaches the
        /// port. The leading numeric and string parameters are overwritten before use. OptionalPPS
        /// and OptionalMaxCurrent, when not empty, replace the requested voltage and the listed
        /// current. On a bad input power reading it detaches and returns with averageEfficiencyData
        /// null. Otherwise that output is the average row carrying the no-load input power, and a
        /// five-value efficiency series goes to ElleZaValues and MiscPlot.
        /// </summary>
        private void PowerEfficiencyTestLoop(double InputPower, double Efficiency, double v, double c, string DoE, string DoEmargin, string CoC, string CoCmargin, ExternalEquipment.PowerAppEquipmentBase InstekPSU, ControllerPort port, ListBox lst, int i, MeasurementChannel ch_v, MeasurementChannel ch_c, string VACString, double InstekVoltage, double InstekFrequency, ref List<string> msgList, ref List<SimpleLineGraphResultModel> ElleZaValues, Label lblStatus, Slider sld, PowerEfficiencyMiscPlots MiscPlot, out rptEfficiencyData averageEfficiencyData, string OptionalPPS = "", string OptionalMaxCurrent = "")
        {
            rptEfficiencyData ResultData;
            double cur;
            string[] pdo = mParent.GetListValueRequest(lst, i - 1);
            if (OptionalMaxCurrent == "")
                cur = Convert.ToDouble(pdo[4]);
            else
                cur = Convert.ToDouble(OptionalMaxCurrent);
            // Running sums over the four loaded steps, divided by 4 for the average row.
            double PowerLoading25 = 0, Input25 = 0, Efficiency25 = 0;
            double DoEPercentage25 = 0, DoEPercentageMargin25 = 0;
            double CoCPercentage25 = 0, CoCPercentageMargin25 = 0;
            // Pairs of (load fraction, input power), starting with 0 for no load, handed to
            // MiscPlot at the end.
            List<PowerEfficiencyMiscStruct> Points = new List<PowerEfficiencyMiscStruct>();



            // No-load input power is read before PortAsSink requests this entry. Up to 10 readings
            // are taken with 2.5 s after each, so this can take 25 s, and any reading of zero or
            // more is accepted. The type test is exact: for any other device type InputPower stays
            // 0 and passes at once.
            InputPower = 0;
            var retriesInputPower = false;
            var retriesCount = 0;
            while (!retriesInputPower && retriesCount < 10)
            {
                if (InstekPSU.GetType() == typeof(PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime)) InputPower = (InstekPSU as PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime).GetPSUPowerReading();
                else if (InstekPSU.GetType() == typeof(PowerApp.ExternalEquipment.GPM8213.InstekGPM8213Runtime)) InputPower = (InstekPSU as PowerApp.ExternalEquipment.GPM8213.InstekGPM8213Runtime).GetPSUPowerReading();
                Thread.Sleep(2500);
                if (InputPower >= 0) retriesInputPower = true;
                retriesCount++;
            }

            // If the reading is still negative after the retries, the user is told, the controller
            // port is detached, the UI detach is queued, and no row is added for this entry.
            if (InputPower < 0)
            {
                MessageBox.Show("Measured input power is negative. Please ensure that Instek is connected properly to the PD", "Negative Input Power Detected", MessageBoxButton.OK, MessageBoxImage.Hand);
                mParent.C2.Detach(port);
                Thread.Sleep(1000);
                if (port == ControllerPort.PORT1)
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach1(true, "", -1)));
                else
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach2(true, "", -1)));
                averageEfficiencyData = null;
                return;
            }

            Points.Add(new PowerEfficiencyMiscStruct(0, InputPower));

            // Output voltage and current come from C2 on the port's channels, also before the
            // request is made. The 0% row does not report the efficiency computed from them.
            v = mParent.C2.GetPresentMeasurementValue(ch_v);
            c = mParent.C2.GetPresentMeasurementValue(ch_c);
            Efficiency = ((v * c) / InputPower);

            // A power range that matches no threshold below leaves these empty.
            DoE = "";
            DoEmargin = "";
            CoC = "";
            CoCmargin = "";

            //For 0% load
            double voltage = v;
            // Current for the no-load limits comes from the description. The segment after the
            // first ':' is split on spaces, and its second word, with 'A' removed, is the current;
            // for '...: 9V 3A' this gives 3. OptionalMaxCurrent overrides it.
            string curStr = "";
            string[] segments = (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString().Split(':');
            string[] segmentDetails = segments[1].Trim().Split(' ');
            if (OptionalMaxCurrent == "")
                curStr = segmentDetails[1].Replace("A", "").Trim();
            else
                curStr = OptionalMaxCurrent;

            #region 0 LOAD DOE
            // No-load limits are absolute watts chosen by maximumPower, the measured voltage times
            // the rated current. DoE is 0.1 W up to 49 W, 0.21 W up to 250 W and 0.5 W above. CoC
            // is 0.075 W from 0.3 W to 49 W, 0.15 W up to 250 W, and NA above. The margin is
            // (limit - measured) / limit. For example, 5 V at 3 A gives 15 W, and with 0.05 W
            // measured the result is DoE 0.1W, margin 50%, and CoC 0.075W, margin 33.3%.
            if (voltage <= 5)
            {
                double maximumPower = v * double.Parse(curStr);
                double powerMeasured = v * c;
                if (maximumPower <= 1)//<=1W
                {
                    double DoETemp = 0.1;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 1 && maximumPower <= 49)//>1W and <=49W
                {
                    double DoETemp = 0.1;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 49 && maximumPower <= 250)//>49W and <=250W
                {
                    double DoETemp = 0.21;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 250)//>250W
                {
                    double DoETemp = 0.5;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }

                // Below 0.3 W no CoC branch matches, so CoC and CoCmargin stay empty.
                if (0.3 <= maximumPower && maximumPower <= 1)//>=0.3W and <=1W
                {
                    double CoCTemp = 0.075;
                    CoC = CoCTemp + "W";
                    CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (1 < maximumPower && maximumPower <= 49)//>1W and <=49W
                {
                    double CoCTemp = 0.075;
                    CoC = CoCTemp + "W";
                    CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (49 < maximumPower && maximumPower <= 250)//>49W and <=250W
                {
                    double CoCTemp = 0.15;
                    CoC = CoCTemp + "W";
                    CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 250)//>250W
                {
                    CoC = "NA";
                    CoCmargin = "NA";
                }
            }
            else
            {
                // Above 5 V the no-load thresholds are the same as in the branch above.
                double maximumPower = v * double.Parse(curStr);
                double powerMeasured = v * c;
                if (maximumPower <= 1)//<=1W
                {
                    double DoETemp = 0.1;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 1 && maximumPower <= 49)//>1W and <=49W
                {
                    double DoETemp = 0.1;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 49 && maximumPower <= 250)//>49W and <=250W
                {
                    double DoETemp = 0.21;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 250)//>250W
                {
                    double DoETemp = 0.5;
                    DoE = DoETemp + "W";
                    DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }

                if (0.3 <= maximumPower && maximumPower <= 1)//>=0.3W and <=1W
                {
                    double CoCTemp = 0.075;
                    CoC = CoCTemp + "W";
                    CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (1 < maximumPower && maximumPower <= 49)//>1W and <=49W
                {
                    double CoCTemp = 0.075;
                    CoC = CoCTemp + "W";
                    CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (49 < maximumPower && maximumPower <= 250)//>49W and <=250W
                {
                    double CoCTemp = 0.15;
                    CoC = CoCTemp + "W";
                    CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                }
                if (maximumPower > 250)//>250W
                {
                    CoC = "NA";
                    CoCmargin = "NA";
                }
            }
            #endregion

            // With OptionalPPS the description gets a suffix such as ' (9V)'.
            string PDOLine;
            if (OptionalPPS == "")
                PDOLine = (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString();
            else
                PDOLine = (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString() + " (" + OptionalPPS + "V)";

            // The 0% row: Power_Out and Efficiency are NA, and Power_In is the no-load reading to
            // two decimals.
            ResultData = new rptEfficiencyData { PDO = PDOLine, VAC = VACString, Loading = "0%", Power_Out = "NA", Power_In = InputPower.ToString("0.##"), Efficiency = "NA", DoE_VI_Limit = DoE, DoE_Margin = DoEmargin, CoC_Tier2_Limit = CoC, CoC_Margin = CoCmargin };

            // Kept for averageEfficiencyData, whose Power_In is the no-load reading rather than
            // the loaded average.
            string noLoadPowerIn = ResultData.Power_In;
            // Invoke waits for the UI thread. So the 0% row is already in the report, and
            // PortAsSink has been called with the voltage, cur and step number, before the
            // one-second pause that follows.
            mParent.Dispatcher.Invoke(new Action(() =>
            {
                if (port == ControllerPort.PORT1)
                {
                    mParent.Report1.EfficiencyData.Add(ResultData);
                    if (OptionalPPS == "")
                        mParent.Sink1.PortAsSink(pdo[3], cur, i, false, ManualSink.SinkRunType.Standard);
                    else
                        mParent.Sink1.PortAsSink(OptionalPPS, cur, i, false, ManualSink.SinkRunType.Standard);
                }
                else
                {
                    mParent.Report2.EfficiencyData.Add(ResultData);
                    if (OptionalPPS == "")
                        mParent.Sink2.PortAsSink(pdo[3], cur, i, false, ManualSink.SinkRunType.Standard);
                    else
                        mParent.Sink2.PortAsSink(OptionalPPS, cur, i, false, ManualSink.SinkRunType.Standard);
                }
            }));
            Thread.Sleep(1000);
            // Status text such as 'VAC: 115V 60Hz. Run Step 2/5, Request ...' goes to ShowStatus
            // and to the port's label. The step total counts skipped '~' entries too, and the
            // label update is queued without waiting.
            if (port == ControllerPort.PORT1)
            {
                mParent.ShowStatus(ControllerPort.PORT1, "VAC: " + InstekVoltage + "V " + InstekFrequency + "Hz. Run Step " + i + "/" + lst.Items.Count + ", Request " + (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString());
                mParent.Dispatcher.BeginInvoke(new ThreadStart(() => { lblStatus.Content = "VAC: " + InstekVoltage + "V " + InstekFrequency + "Hz. Run Step " + i + "/" + lst.Items.Count + ", Request " + (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString(); }));
            }
            else
            {
                mParent.ShowStatus(ControllerPort.PORT2, "VAC: " + InstekVoltage + "V " + InstekFrequency + "Hz. Run Step " + i + "/" + lst.Items.Count + ", Request " + (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString());
                mParent.Dispatcher.BeginInvoke(new ThreadStart(() => { mParent.lblStatus2.Content = "VAC: " + InstekVoltage + "V " + InstekFrequency + "Hz. Run Step " + i + "/" + lst.Items.Count + ", Request " + (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString(); }));
            }


            // The same description is parsed again; the fields below give the current used for the
            // loaded limits.
            segments = (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString().Split(':');
            segmentDetails = segments[1].Trim().Split(' ');

            // initializing
            string voltStr = "";
            string curStr2 = "";
            if (segmentDetails[0].Contains("~"))
            {
                string[] volts = segmentDetails[0].Split('~');
                voltStr = volts[1].Replace(")V", "").Trim();
            }
            else
            {
                voltStr = segmentDetails[0].Replace("V", "").Trim();
            }
            // curStr2 follows the same rule as curStr: the second word after ':' with 'A' removed,
            // or OptionalMaxCurrent.
            if (OptionalMaxCurrent == "")
                curStr2 = segmentDetails[1].Replace("A", "").Trim();
            else
                curStr2 = OptionalMaxCurrent;
            //--------- graph plotting
            List<double> mloadpercentage = new List<double>() { 0.25, 0.5, 0.75, 1 };
            List<double> mefficiency = new List<double>();

            // The 0% point has no efficiency, so it is NaN. Together with the four loaded values
            // the series has five entries, matching x points 0, 25, 50, 75 and 100.
            mefficiency.Add(double.NaN);

            // Each load is a fraction of cur; with 3 A the slider is set to 0.75, 1.5, 2.25 and 3.
            foreach (double load in mloadpercentage)
            {
                // The slider update is queued on the UI thread, and the two-second sleep lets it
                // apply before input power is read. Each lambda captures that iteration's load.
                mParent.Dispatcher.BeginInvoke(new ThreadStart(() => sld.Value = load * cur));
                Thread.Sleep(2000);

                // Retries up to 10 times at 2.5 s each and requires a strictly positive reading.
                // InputPower starts at 20, so for a device that is neither APE7100 nor GPM8213
                // that value is used.
                InputPower = 20;
                var retriesInputPower2 = false;
                var retriesCount2 = 0;
                while (!retriesInputPower2 && retriesCount2 < 10)
                {
                    if (InstekPSU.GetType() == typeof(PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime)) InputPower = (InstekPSU as PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime).GetPSUPowerReading();
                    else if (InstekPSU.GetType() == typeof(PowerApp.ExternalEquipment.GPM8213.InstekGPM8213Runtime)) InputPower = (InstekPSU as PowerApp.ExternalEquipment.GPM8213.InstekGPM8213Runtime).GetPSUPowerReading();
                    Thread.Sleep(2500);
                    if (InputPower > 0) retriesInputPower2 = true;
                    retriesCount2++;
                }

                // Abort at a loaded step: rows already added for lower loads stay in the report,
                // no average row is made, and averageEfficiencyData is null.
                if (InputPower <= 0)
                {
                    MessageBox.Show("Measured input power is zero. Please ensure that Instek is connected properly to the PD", "Negative Input Power Detected", MessageBoxButton.OK, MessageBoxImage.Hand);
                    mParent.C2.Detach(port);
                    Thread.Sleep(1000);
                    if (port == ControllerPort.PORT1)
                        mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach1(true, "", -1)));
                    else
                        mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach2(true, "", -1)));
                    averageEfficiencyData = null;
                    return;
                }


                // The point is recorded before the output side is measured.
                Points.Add(new PowerEfficiencyMiscStruct(load, InputPower));

                v = mParent.C2.GetPresentMeasurementValue(ch_v);
                c = mParent.C2.GetPresentMeasurementValue(ch_c);
                // Efficiency is output power over input power as a fraction. For example, 5.0 V at
                // 3.0 A is 15 W, and with 18 W in this gives 0.8333.
                Efficiency = ((v * c) / InputPower);

                // reset 
                DoE = "";
                DoEmargin = "";
                CoC = "";
                CoCmargin = "";

                if (load != 0)
                {
                    voltage = v;
                    #region DoE
                    // Loaded limits are efficiency percentages chosen by pout, the measured
                    // voltage times the rated current, so every load step falls in the same band.
                    // Math.Log is the natural log. Margins are efficiency minus limit, in
                    // percentage points. For 5.0 V at 3 A, pout is 15 W, DoE is (0.0834 ln 15 -
                    // 0.0014 x 15 + 0.609) x 100 = 81.39% and CoC is 81.84%. With efficiency
                    // 0.8333 the margins are 1.9% and 1.5%.
                    if (voltage <= 5)
                    {
                        double Iout = double.Parse(curStr2);
                        double pout = v * Iout;
                        if (pout <= 1)//<=1W
                        {
                            double DoETemp = (0.517 * pout + 0.087) * 100;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 1 && pout <= 49)//>1W and <=49W
                        {
                            double DoETemp = (0.0834 * Math.Log(pout) - 0.0014 * pout + 0.609) * 100;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 49 && pout <= 250)//>49W and <=250W
                        {
                            double DoETemp = 87;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 250)//>250W
                        {
                            double DoETemp = 87.5;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }

                        // As at no load, a pout below 0.3 W leaves CoC empty, and above 250 W it
                        // is NA.
                        if (0.3 <= pout && pout <= 1)//>=0.3W and <=1W
                        {
                            double CoCTemp = (0.517 * pout + 0.091) * 100;
                            CoC = Math.Round(CoCTemp, 2) + "%";
                            CoCmargin = ((Efficiency) - CoCTemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (1 < pout && pout <= 49)//>1W and <=49W
                        {
                            double CoCTemp = (0.0834 * Math.Log(pout) - 0.0011 * pout + 0.609) * 100;
                            CoC = Math.Round(CoCTemp, 2) + "%";
                            CoCmargin = ((Efficiency) - CoCTemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (49 < pout && pout <= 250)//>49W and <=250W
                        {
                            double CoCTemp = 88;
                            CoC = Math.Round(CoCTemp, 2) + "%";
                            CoCmargin = ((Efficiency) - CoCTemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 250)//>250W
                        {
                            CoC = "NA";
                            CoCmargin = "NA";
                        }
                    }
                    else
                    {
                        // Above 5 V different curves and fixed values apply. For example, 20 V at
                        // 3 A gives pout 60 W, so DoE is 88% and CoC 89%; an efficiency of 0.9
                        // then gives margins of 2% and 1%.
                        double Iout = double.Parse(curStr2);
                        double pout = v * Iout;
                        if (pout <= 1)//<=1W
                        {
                            double DoETemp = (0.5 * pout + 0.16) * 100;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 1 && pout <= 49)//>1W and <=49W
                        {

                            double DoETemp = (0.071 * Math.Log(pout) - 0.0014 * pout + 0.67) * 100;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 49 && pout <= 250)//>49W and <=250W
                        {
                            double DoETemp = 88;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 250)//>250W
                        {
                            double DoETemp = 87.5;
                            DoE = Math.Round(DoETemp, 2) + "%";
                            DoEmargin = ((Efficiency) - DoETemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }

                        if (0.3 <= pout && pout <= 1)//>=0.3W and <=1W
                        {
                            double CoCTemp = (0.5 * pout + 0.169) * 100;
                            CoC = Math.Round(CoCTemp, 2) + "%";
                            CoCmargin = ((Efficiency) - CoCTemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (1 < pout && pout <= 49)//>1W and <=49W
                        {
                            double CoCTemp = (0.071 * Math.Log(pout) - 0.00115 * pout + 0.67) * 100;
                            CoC = Math.Round(CoCTemp, 2) + "%";
                            CoCmargin = ((Efficiency) - CoCTemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (49 < pout && pout <= 250)//>49W and <=250W
                        {
                            double CoCTemp = 89;
                            CoC = Math.Round(CoCTemp, 2) + "%";
                            CoCmargin = ((Efficiency) - CoCTemp / 100).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (pout > 250)//>250W
                        {
                            CoC = "NA";
                            CoCmargin = "NA";
                        }
                    }
                    #endregion
                }
                else
                {
                    #region 0% DoE
                    voltage = v;
                    if (voltage <= 5)
                    {
                        double maximumPower = v * double.Parse(curStr2);
                        double powerMeasured = v * c;
                        if (maximumPower <= 1)//<=1W
                        {
                            double DoETemp = 0.1;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 1 && maximumPower <= 49)//>1W and <=49W
                        {
                            double DoETemp = 0.1;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 49 && maximumPower <= 250)//>49W and <=250W
                        {
                            double DoETemp = 0.21;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 250)//>250W
                        {
                            double DoETemp = 0.5;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }

                        if (0.3 <= maximumPower && maximumPower <= 1)//>=0.3W and <=1W
                        {
                            double CoCTemp = 0.075;
                            CoC = CoCTemp + "W";
                            CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (1 < maximumPower && maximumPower <= 49)//>1W and <=49W
                        {
                            double CoCTemp = 0.075;
                            CoC = CoCTemp + "W";
                            CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (49 < maximumPower && maximumPower <= 250)//>49W and <=250W
                        {
                            double CoCTemp = 0.15;
                            CoC = CoCTemp + "W";
                            CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 250)//>250W
                        {
                            CoC = "NA";
                            CoCmargin = "NA";
                        }
                    }
                    else
                    {

                        double maximumPower = v * double.Parse(curStr2);
                        double powerMeasured = v * c;
                        if (maximumPower <= 1)//<=1W
                        {
                            double DoETemp = 0.1;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 1 && maximumPower <= 49)//>1W and <=49W
                        {
                            double DoETemp = 0.1;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 49 && maximumPower <= 250)//>49W and <=250W
                        {
                            double DoETemp = 0.21;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 250)//>250W
                        {
                            double DoETemp = 0.5;
                            DoE = DoETemp + "W";
                            DoEmargin = ((DoETemp - powerMeasured) / DoETemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }

                        if (0.3 <= maximumPower && maximumPower <= 1)//>=0.3W and <=1W
                        {
                            double CoCTemp = 0.075;
                            CoC = CoCTemp + "W";
                            CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (1 < maximumPower && maximumPower <= 49)//>1W and <=49W
                        {
                            double CoCTemp = 0.075;
                            CoC = CoCTemp + "W";
                            CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (49 < maximumPower && maximumPower <= 250)//>49W and <=250W
                        {
                            double CoCTemp = 0.15;
                            CoC = CoCTemp + "W";
                            CoCmargin = ((CoCTemp - powerMeasured) / CoCTemp).ToString("0.#%");//get percentage margin and convert into percentage sign
                        }
                        if (maximumPower > 250)//>250W
                        {
                            CoC = "NA";
                            CoCmargin = "NA";
                        }
                    }
                    #endregion
                }

                // Adds this step to the sums by dropping the last character of each string and
                // parsing the rest, so '81.39%' adds 81.39 and '1.9%' adds 1.9. An empty or NA
                // value adds 0 but still counts as one of the four steps in the average.
                if (load != 0)
                {
                    PowerLoading25 += (v * c);
                    Efficiency25 += Efficiency;
                    double DoEPercent25 = 0;
                    if (!string.IsNullOrEmpty(DoE) && !DoE.Equals("NA"))
                        DoEPercent25 = double.Parse(DoE.Remove(DoE.Length - 1).Trim());
                    DoEPercentage25 += DoEPercent25;
                    double DoEPercentMargin25 = 0;
                    if (!string.IsNullOrEmpty(DoEmargin) && !DoEmargin.Equals("NA"))
                        DoEPercentMargin25 = double.Parse(DoEmargin.Remove(DoEmargin.Length - 1).Trim());
                    DoEPercentageMargin25 += DoEPercentMargin25;

                    double CoCPercent25 = 0;
                    if (!string.IsNullOrEmpty(CoC) && !CoC.Equals("NA"))
                        CoCPercent25 = double.Parse(CoC.Remove(CoC.Length - 1).Trim());
                    CoCPercentage25 += CoCPercent25;
                    double CoCPercentMargin25 = 0;
                    if (!string.IsNullOrEmpty(CoCmargin) && !CoCmargin.Equals("NA"))
                        CoCPercentMargin25 = double.Parse(CoCmargin.Remove(CoCmargin.Length - 1).Trim());
                    CoCPercentageMargin25 += CoCPercentMargin25;
                }
                // Input power is added on every pass of the load loop.
                Input25 += InputPower;
                // One row per load step, for example Loading '25%' and Efficiency '83.3%', with
                // powers to two decimals.
                ResultData = new rptEfficiencyData { PDO = PDOLine, VAC = VACString, Loading = load.ToString("0%"), Power_Out = load == 0 ? "NA" : (v * c).ToString("0.##"), Power_In = InputPower.ToString("0.##"), Efficiency = load == 0 ? "NA" : Efficiency.ToString("0.#%"), DoE_VI_Limit = DoE, DoE_Margin = DoEmargin, CoC_Tier2_Limit = CoC, CoC_Margin = CoCmargin };
                if (port == ControllerPort.PORT1)
                    mParent.Report1.EfficiencyData.Add(ResultData);
                else
                    mParent.Report2.EfficiencyData.Add(ResultData);

                // Loaded steps add to the plot series as a percentage rounded to two places, so
                // 0.83333 becomes 83.33.
                if (load != 0)
                {
                    // to plot graph using Plotly
                    mefficiency.Add(Math.Round((Efficiency * 100), 2));
                }
            }

            string pdoDescription = (lst.Items.GetItemAt(i - 1) as listBoxItem).Description.ToString();
            // Every sum is divided by 4, the number of loaded steps. For example, efficiencies
            // 0.80, 0.84, 0.86 and 0.85 average 0.8375, shown as '83.8%'.
            double avgPowerOut = PowerLoading25 / 4;
            double avgInput = Input25 / 4;
            double avgEfficiency = Efficiency25 / 4;
            double avgDoEPercent = DoEPercentage25 / 4;
            double avgDoEPercentMargin = DoEPercentageMargin25 / 4;
            double avgCoCPercent = CoCPercentage25 / 4;
            double avgCoCPercentMargin = CoCPercentageMargin25 / 4;

            // Average row for the report. The limit and margin columns are averages of percentage
            // values, written with one decimal and a '%' sign.
            ResultData = new rptEfficiencyData
            {
                PDO = pdoDescription,
                VAC = VACString,
                Loading = "Average Values :",
                Power_Out = avgPowerOut.ToString("0.##"),
                Power_In = avgInput.ToString("0.##"),
                Efficiency = avgEfficiency.ToString("0.#%"),
                DoE_VI_Limit = avgDoEPercent.ToString("0.#") + "%",
                DoE_Margin = avgDoEPercentMargin.ToString("0.#") + "%",
                CoC_Tier2_Limit = avgCoCPercent.ToString("0.#") + "%",
                CoC_Margin = avgCoCPercentMargin.ToString("0.#") + "%"
            };
            // Copy returned to the caller for the overall summary. It matches the report row
            // except for Power_In, which is the no-load reading saved earlier, so
            // GetAverageOfAverageEfficiencyDatas averages standby input power.
            averageEfficiencyData = new rptEfficiencyData
            {
                PDO = ResultData.PDO,
                VAC = ResultData.VAC,
                Loading = ResultData.Loading,
                Power_Out = ResultData.Power_Out,
                Power_In = noLoadPowerIn,
                Efficiency = ResultData.Efficiency,
                DoE_VI_Limit = ResultData.DoE_VI_Limit,
                DoE_Margin = ResultData.DoE_Margin,
                CoC_Tier2_Limit = ResultData.CoC_Tier2_Limit,
                CoC_Margin = ResultData.CoC_Margin
            };
            if (port == ControllerPort.PORT1)
                mParent.Report1.EfficiencyData.Add(ResultData);
            else
                mParent.Report2.EfficiencyData.Add(ResultData);

            // The controller port is detached after the 100% step.
            mParent.C2.Detach(port);

            // Copies every entry of the port's message list into msgList and clears the list on
            // the UI thread. Each entry's messages are collected here, and the caller adds them
            // back once all entries are done.
            if (port == ControllerPort.PORT1)
            {
                for (int mi = 0; mi < mParent.lstFullMessage1.Items.Count; mi++)
                {
                    msgList.Add(mParent.lstFullMessage1.Items.GetItemAt(mi).ToString());
                }
                mParent.Dispatcher.Invoke(new Action(() => mParent.lstFullMessage1.Items.Clear()));//update listview
            }
            else
            {
                for (int mi = 0; mi < mParent.lstFullMessage2.Items.Count; mi++)
                {
                    msgList.Add(mParent.lstFullMessage2.Items.GetItemAt(mi).ToString());
                }
                mParent.Dispatcher.Invoke(new Action(() => mParent.lstFullMessage2.Items.Clear()));//update listview
            }
            Thread.Sleep(1000);
            // The title is the VAC text plus the description after ':', e.g. '115V 60Hz 5V 3A',
            // and DrawPEGraphsToHTML groups charts by its third and fourth words. Values holds NaN
            // followed by the four loaded percentages.
            SimpleLineGraphResultModel sModel = new SimpleLineGraphResultModel();
            sModel.Title = VACString + " " + segments[1].Trim();
            sModel.Values = mefficiency.ToArray();
            ElleZaValues.Add(sModel);
            // The same title keys the (load, input power) points in MiscPlot.
            MiscPlot.AddPoints(sModel.Title, Points);
        }

        /// <summary>
        /// Builds one summary row in which the columns pair a label with a value. VAC gets the mean
        /// Power_In, Power_Out the mean DoE_VI_Limit with '%', and Efficiency the mean efficiency
        /// with '%'. DoE_Margin gets the mean limit minus the mean efficiency, and CoC_Margin 100
        /// minus the mean efficiency. For example, rows at 83.8% and 88.2% efficiency with limits
        /// 81.4% and 88% give limit 84.7%, efficiency 86%, delta -1.3 and energy wasted 14.
        /// </summary>
        public rptEfficiencyData GetAverageOfAverageEfficiencyDatas(List<rptEfficiencyData> efficiencyDataList)
        {
            // The defaults keep the labels with zero values, which is the result for an empty
            // list.
            rptEfficiencyData averageEfficiencyRow = new rptEfficiencyData { PDO = "Standby Power Watts:", VAC = "0", Loading = "Average Efficiency Limit:", Power_Out = "0", Power_In = "Average Efficiency Percentage:", Efficiency = "0%", DoE_VI_Limit = "Efficiency Limit Delta:", DoE_Margin = "0", CoC_Tier2_Limit = "Energy Wasted Percentage:", CoC_Margin = "0%" };

            double sumPower_In = 0;
            double sumPower_Efficiency = 0;
            double sumPower_DoE_VI_Limit = 0;
            double sumPower_CoC_Margin = 0;

            // Each field is parsed after '%' is removed, and Power_In must be a plain number. Any
            // text double.Parse cannot read throws to the caller.
            foreach (rptEfficiencyData EfficiencyRow in efficiencyDataList)
            {
                sumPower_In += double.Parse(EfficiencyRow.Power_In);
                sumPower_Efficiency += double.Parse(EfficiencyRow.Efficiency.ToString().Replace("%", "").Trim());
                sumPower_DoE_VI_Limit += double.Parse(EfficiencyRow.DoE_VI_Limit.ToString().Replace("%", "").Trim());
                sumPower_CoC_Margin += double.Parse(EfficiencyRow.CoC_Margin.ToString().Replace("%", "").Trim());
            }
            // The averages are written only when there is at least one row, so there is no
            // division by zero.
            if (efficiencyDataList.Count > 0)
            {
                averageEfficiencyRow.VAC = (sumPower_In / efficiencyDataList.Count).ToString();
                averageEfficiencyRow.Power_Out = (sumPower_DoE_VI_Limit / efficiencyDataList.Count).ToString() + "%";
                averageEfficiencyRow.Efficiency = (sumPower_Efficiency / efficiencyDataList.Count).ToString() + "%";
                averageEfficiencyRow.DoE_Margin = ((sumPower_DoE_VI_Limit / efficiencyDataList.Count) - (sumPower_Efficiency / efficiencyDataList.Count)).ToString("0.#");
                averageEfficiencyRow.CoC_Margin = (100 - (sumPower_Efficiency / efficiencyDataList.Count)).ToString();
            }
            return averageEfficiencyRow;
        }
    }
}
