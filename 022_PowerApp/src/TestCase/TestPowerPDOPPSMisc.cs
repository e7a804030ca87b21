using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PowerApp.ExternalEquipment.FivePortSwitch;
using SelvaDex;

namespace PowerApp.TestCase
{
    /// <summary>      
    /// This is the model to store the title and values of a simple line graph.      
    /// </summary>      
    public class SimpleLineGraphResultModel
    {
        /// <summary>
        /// Title of the Graph
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Values to be used as data for the graph
        /// </summary>
        public double[] Values { get; set; }
    }

    /// <summary>      
    /// This is a struct for PowerEfficiencyMiscPlots to populate the X and Y axis with two data points.      
    /// </summary>
    public class PowerEfficiencyMiscStruct
    {
        /// <summary>      
        /// The PercentagePower.      
        /// </summary>
        public double PercentagePower;
        /// <summary>      
        /// The KilowattPerHour.      
        /// </summary>
        public double KilowattPerHour;
        /// <summary>      
        /// set the relevant parameters at the same time.      
        /// </summary>      
        /// <param name="a">percentage input</param>      
        /// <param name="b">Kwatt per hour input</param>      
        public PowerEfficiencyMiscStruct(double a, double b)
        {
            // Scales the inputs for plotting: a = 0.25 becomes 25 (percent), and b = 1500 becomes
            // 1.5 (thousandths of the input).
            PercentagePower = (a * 100);
            KilowattPerHour = (b / 1000);
        }
    }


    /// <summary>      
    /// This is a class to plot a two-axis graphs that capture power consumption for each AC/DC settings.      
    /// </summary>
    public class PowerEfficiencyMiscPlots
    {
        /// <summary>      
        /// Captures all the different AC and DC settings string.      
        /// </summary>
        private List<string> ACSetting;
        /// <summary>      
        /// Captures data for each AC and DC settings which consists of percentage power and kwh power consumption.      
        /// </summary>
        private List<List<PowerEfficiencyMiscStruct>> PlotPowerConsumption;
        /// <summary>
        /// Constructor
        /// </summary>
        public PowerEfficiencyMiscPlots()
        {
            ACSetting = new List<string>();
            PlotPowerConsumption = new List<List<PowerEfficiencyMiscStruct>>();
        }
        /// <summary>      
        /// Function to clear all data points inside the structure.      
        /// </summary>
        public void ClearPoints()
        {
            ACSetting.Clear();
            PlotPowerConsumption.Clear();
        }
        /// <summary>      
        /// Function to add data point into the structure.      
        /// </summary>
        /// <param name="setting">Input the ACSetting string</param>      
        /// <param name="value">Power Consumption records for each load data</param>      
        public void AddPoints(string setting, List<PowerEfficiencyMiscStruct> value)
        {
            ACSetting.Add(setting);
            PlotPowerConsumption.Add(value);
        }
        /// <summary>      
        /// Generates the graph plot from all the data points.      
        /// </summary>
        /// <returns>The Javascript Graph Plotting code</returns>
        public string GetGraphPlotString()
        {
            string plotString = "";
            try
            {
                List<string> varLine = new List<string>();
                for (int i = 0; i < PlotPowerConsumption.Count; i++)
                {
                    string xvals = "";
                    string yvals = "";
                    foreach (PowerEfficiencyMiscStruct percConsump in PlotPowerConsumption[i])
                    {
                        // Uses the invariant number format, so the decimal separator is always a
                        // dot inside the JavaScript array.
                        xvals += (percConsump.PercentagePower.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
                        yvals += (percConsump.KilowattPerHour.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
                    }
                    if (xvals.Length > 0) { xvals = xvals.Remove(xvals.Length - 1); }
                    if (yvals.Length > 0) { yvals = yvals.Remove(yvals.Length - 1); }

                    // Each series is a JavaScript variable t0, t1, ... and the setting name is
                    // inserted inside single quotes unescaped, so a quote in a setting name breaks
                    // the script. ACSetting and PlotPowerConsumption are indexed together, which
                    // holds because AddPoints always adds to both.
                    plotString += ("var t" + i.ToString() + " = {x: [" + xvals + "],y: [" + yvals + "], type: 'lines', name: '" + ACSetting[i] + "'};");
                    varLine.Add("t" + i.ToString());
                }

                string lineString = "";
                foreach (string lineVar in varLine)
                {
                    lineString += (lineVar + ",");
                }
                // Leaves a trailing comma inside the array, which JavaScript accepts.
                plotString += ("var data = [" + lineString + "];");

                //title of the graph
                plotString += "var layout = {title: 'Power Consumption',showlegend: true,xaxis:{title:'Load Percentage (%)'},yaxis:{title:'KWH'}}; ";
                //Location of the graph
                plotString += "Plotly.newPlot('powerConsumption', data, layout, {responsive: true});";

                // With no series at all the script is discarded, so callers get an empty string
                // instead of an empty chart.
                if (lineString == "") { plotString = ""; }
            }
            catch (Exception)
            {
                // Any failure while building also yields an empty string rather than a partial
                // script.
                plotString = "";
            }
            return plotString;
        }
    }



    /// <summary>
    /// This testcase only test sink cap 1 to 20.
    /// </summary>
    public class SinkCap
    {
        #region Variables
        //The combinations dictionary.
        private Dictionary<int, List<int>> Combinations;
        //The parent window.
        private MainWindow mParent = null;
        #endregion

        public SinkCap(MainWindow Parent)
        {
            mParent = Parent;
            PopulateCombinationDictionary();
        }

        #region Public Method
        /// <summary>
        /// TestSinkCap executation function to test sink cap, default to port 1.
        /// </summary>
        public void TestSinkCap1(List<int> lst = null, bool has5PortSwitch = false, object objSwitchRuntime = null)
        {
            TestSinkCap(ControllerPort.PORT1,lst, has5PortSwitch, objSwitchRuntime);
        }

        /// <summary>
        /// TestSinkCap executation function to test sink cap, port 2.
        /// </summary>
        public void TestSinkCap2(List<int> lst = null, bool has5PortSwitch = false, object objSwitchRuntime = null)
        {
            TestSinkCap(ControllerPort.PORT2,lst, has5PortSwitch, objSwitchRuntime);
        }
        #endregion

        #region Private Method
        ///<summary>Populate the Combinations when needed for 9Volt, 15Volt, 20Volt, we need to accumulate the power request.</summary>
        private void PopulateCombinationDictionary()
        {
            Combinations = new Dictionary<int, List<int>>();
            // Key is the requested voltage, value is the set of voltages offered in that order
            // after 5 V. For example, 17 V offers 5, 9, 12, 15 and 17 V, provided 9, 12 and 15 V
            // were checked earlier in the list.
            Combinations.Add(10, new List<int> { 9, 10 });
            Combinations.Add(11, new List<int> { 9, 11 });
            Combinations.Add(12, new List<int> { 9, 12 });

            Combinations.Add(13, new List<int> { 9, 12, 13 });
            Combinations.Add(14, new List<int> { 9, 12, 14 });
            Combinations.Add(15, new List<int> { 9, 12, 15 });

            Combinations.Add(16, new List<int> { 9, 12, 15, 16 });
            Combinations.Add(17, new List<int> { 9, 12, 15, 17 });
            Combinations.Add(18, new List<int> { 9, 12, 15, 18 });
            Combinations.Add(19, new List<int> { 9, 12, 15, 19 });
            Combinations.Add(20, new List<int> { 9, 12, 15, 20 });
        }

        ///<summary>Add the corresponding SRC CAP object.</summary>
        private void AddSourceCap(ref NorveVo.SourceCapability srcCap, System.Windows.Controls.ListBox lstbox,int Volt)
        {
            //Default having at least 5V.
            if (mParent.bC2EPRMode)
            {
                // The first entry is always the 5 V supply (100 in 50 mV units = 5 V), added
                // before any requested voltage, so every capability list sent starts with it.
                srcCap.AddFixedSupply((100), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, true);
            }
            else
            {
                srcCap.AddFixedSupply((100), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, false);
            }

            List<int> WorkingVoltage = new List<int>();
            //Go through all the supply volatages to see how many are selected.
            for (int i = 0; i < lstbox.Items.Count; i++)
            {
                listBoxItem li = lstbox.Items.GetItemAt(i) as listBoxItem;
                if (li.isChecked)
                {
                    //3V-33V
                    string[] substring = li.Description.Split(' ');
                    // Expects each Description to have at least three space-separated words with
                    // the voltage, such as "20V", as the third; a shorter description or a
                    // non-numeric third word throws, and the exception ends the whole test run.
                    int Value = int.Parse(substring[2].Replace("V", ""));
                    WorkingVoltage.Add(Value);

                    //Stop accumulate.
                    if (Value == Volt)
                        break;
                }
            }

            if (Combinations.ContainsKey(Volt))
            {
                // All listed voltages must have been collected; if any one is missing, only the
                // requested voltage is offered after 5 V instead of the stepped set.
                bool isComplete = true;
                //Check to see if all combinations exist.
                foreach (int checkVolt in Combinations[Volt])
                {
                    if (!WorkingVoltage.Contains(checkVolt))
                    {
                        isComplete = false;
                        break;
                    }
                }

                if (isComplete)
                {
                    //Add all the combination.
                    foreach (int checkVolt in Combinations[Volt])
                    {
                        if (mParent.bC2EPRMode)
                        {
                            // Fixed supply voltage is passed in 50 mV units: 9 V gives 9 * 1000 /
                            // 50 = 180, 20 V gives 400. The 300 passed alongside is the same for
                            // every entry.
                            srcCap.AddFixedSupply((uint)(checkVolt * 1000 / 50), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, true);
                        }
                        else
                        {
                            srcCap.AddFixedSupply((uint)(checkVolt * 1000 / 50), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, false);
                        }
                    }
                }
                else
                {
                    //If some combination does not exist, default to just add the voltage request.
                    if (mParent.bC2EPRMode)
                    {
                        srcCap.AddFixedSupply((uint)(Volt * 1000 / 50), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, true);
                    }
                    else
                    {
                        srcCap.AddFixedSupply((uint)(Volt * 1000 / 50), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, false);
                    }
                }
            }
            else
            {
                //If combination does not matter, default to just add the voltage request.
                if (mParent.bC2EPRMode)
                {
                    srcCap.AddFixedSupply((uint)(Volt * 1000 / 50), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, true);
                }
                else
                {
                    srcCap.AddFixedSupply((uint)(Volt * 1000 / 50), 300, false, false, false, false, false, false, PeakCurrentCapability.Off, false);
                }
            }
        }

        ///<summary>The Sink Function to test sink cap.</summary>
        private void TestSinkCap(ControllerPort port, List<int> lst = null, bool has5PortSwitch = false, object objSwitchRuntime = null)
        {
            try
            {
                int intDelay = 9000;
                // The delay is read from the text box on the UI thread without waiting for it, so
                // the value in effect depends on whether that dispatch has run before intDelay is
                // first used; if parsing fails, the 9000 ms default remains.
                mParent.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    try
                    {
                        if (port == ControllerPort.PORT1)
                        {
                            // The text box holds seconds; 1.5 becomes 1500 ms.
                            double intMain = double.Parse(mParent.txtSetDelay1.Text.ToString()) * 1000;

                            intDelay = System.Convert.ToInt32(intMain);
                        }
                        else
                        {
                            double intMain = double.Parse(mParent.txtSetDelay2.Text.ToString()) * 1000;
                            intDelay = System.Convert.ToInt32(intMain);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }));
                
             
                //Detach.
                mParent.C2.Detach(port);

                //Default to port 1.
                MeasurementChannel mVoltageChannel = MeasurementChannel.SINK_1_VOLTAGE;
                MeasurementChannel mAmpChannel = MeasurementChannel.SINK_1_CURRENT;
                System.Windows.Controls.Label lblStatus = mParent.lblStatus1;
                System.Windows.Controls.ListBox lstbox = mParent.Source1.lstSourcePDO;

                // Port 1 channels, label and list are the defaults; only port 2 swaps them.
                if (port == ControllerPort.PORT2)
                {
                    mVoltageChannel = MeasurementChannel.SINK_2_VOLTAGE;
                    mAmpChannel = MeasurementChannel.SINK_2_CURRENT;
                    lblStatus = mParent.lblStatus2;
                    lstbox = mParent.Source2.lstSourcePDO;
                }

                //Always create a new one everytime when it runs.
                NorveVo.SourceCapability curSrcCap = new NorveVo.SourceCapability(false);
                //Find out how many voltage was checked: we need to know how many times to do the sink cap.
                int TotalSink = 0;
                int curSink = 1;
                // TotalSink counts checked voltages once, but curSink keeps increasing across
                // every switch path, so with several paths the step number shown goes past the
                // total.
                foreach (listBoxItem li in lstbox.Items)
                {
                    if (li.isChecked)
                    {
                        TotalSink++;
                    }
                }

                if (TotalSink > 0)
                {
                    //What combination of DUT does to test ?
                    FivePortSwitchRuntime objRunTime = null;
                    List<int> path = new List<int>();
                    if(lst != null)
                    {
                        path = lst;
                    }
                    if(objSwitchRuntime != null)
                    {
                        objRunTime = (FivePortSwitchRuntime)objSwitchRuntime;
                    }
                    
                    // With no paths supplied, the voltages are tested once, on path 1.
                    if (path.Count == 0)
                        path.Add(1);
                    foreach (int i in path)
                    {
                        
                        //Important Step 1 Start Over
                        mParent.C2.Detach(port);
                        //Detach auto turn to sink back.
                        if (has5PortSwitch)
                        {
                            if (objRunTime != null)
                            {
                                objRunTime.ChangePath(i);
                            }
                        }
                        //Loop everything that is "Checked".
                        for (int sinkDevice = 0; sinkDevice < lstbox.Items.Count; sinkDevice++)
                        {
                            listBoxItem li = lstbox.Items.GetItemAt(sinkDevice) as listBoxItem;
                            if (li.isChecked)
                            {
                                #region Voltage and Current
                                string[] substring = li.Description.Split(' ');
                                int Volt = int.Parse(substring[2].Replace("V", ""));
                                string amp = "V 3A";
                                if (Volt == 20) amp = "V 5A";
                                mParent.ShowStatus(port, "Run Step " + curSink.ToString() + "/" + TotalSink.ToString() + ", Test Request " + Volt.ToString() + amp);
                                // This label text uses the list index and a fixed total of 16,
                                // unlike the status line above, which uses the running step count.
                                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => lblStatus.Content = "Run Step " + (sinkDevice + 1).ToString() + "/16, Test Request " + Volt.ToString() + amp));
                                //Always clear the object.
                                curSrcCap.ClearDataObjects();
                                //Refresh data value for that voltage.
                                AddSourceCap(ref curSrcCap, lstbox, Volt);
                                //Set it to port.
                                if (port == ControllerPort.PORT1)
                                    mParent.Source1.PortAsSource(curSrcCap);
                                else
                                    mParent.Source2.PortAsSource(curSrcCap);

                                //Wait for completion.
                                System.Threading.Thread.Sleep(intDelay);

                                //Record the data.
                                rptSinkData data = new rptSinkData()
                                {
                                    SinkCap = Volt.ToString() + "V",
                                    Voltage = mParent.C2.GetPresentMeasurementValue(mVoltageChannel).ToString("0.##"),
                                    Current = mParent.C2.GetPresentMeasurementValue(mAmpChannel).ToString("0.##"),
                                    Power = (mParent.C2.GetPresentMeasurementValue(mVoltageChannel) * mParent.C2.GetPresentMeasurementValue(mAmpChannel)).ToString("0.##")
                                };

                                //Store it to report.
                                if (port == ControllerPort.PORT1)
                                {
                                    mParent.Report1.SinkData.Add(data);
                                }
                                else
                                    mParent.Report2.SinkData.Add(data);

                                //Detach the PD 
                                mParent.C2.Detach(port);


                                curSink++;
                                // Pause after detaching so the next request starts from a settled
                                // port.
                                System.Threading.Thread.Sleep(2000);
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog("SinkCap.cs", "TestSinkCap()", e.Message);
            }
            finally
            {
                // Runs even after an error, so the port is always handed back to the UI detach
                // handling.
                if (port == ControllerPort.PORT1)
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach1(true, "", -1)));
                else
                    mParent.Dispatcher.BeginInvoke(new ThreadStart(() => mParent.Detach2(true, "", -1)));
            }
        }
        #endregion
    }
}

namespace PowerApp.SequencerModules
{
    /// <summary>
    /// This is the model to store parameters settings for Update PPS.
    /// </summary>
    [Serializable]
    public class UpdatePDOPPS
    {
        /// <summary>
        /// Get or set the PDOChoice for the device.
        /// </summary>
        public int PDOChoice { get; set; }

        /// <summary>
        /// Get or set the PPSVoltage for the device.
        /// </summary>
        public string PPSVoltage { get; set; }

        /// <summary>
        /// Get or set the TimeDuration for the device.
        /// </summary>
        public int TimeDuration { get; set; }

        /// <summary>
        /// Get or set the PreferredVbusCurrent for the device.
        /// </summary>
        public double PreferredVbusCurrent { get; set; }
    }
}
