/*
 * Runs IV-curve and over-current sweeps on a USB-PD tester port and records the results in that
 * port's report. The public entry points pick a port and call TestIvCurve or TestIVCurveSequencer.
 * Each looks for a connected InstekAPE7100 PSU bound to that port and, if one is found, repeats
 * the sweep for each selected AC voltage and frequency. RealIVCurveFunction does the per-PDO work:
 * it attaches, negotiates, ramps the e-load current, reads the peak, detaches and adds report
 * rows. Dialogs, UI reads and plots go through the dispatcher, and the rest blocks with
 * Thread.Sleep, so a full run takes many seconds.
 */
using SelvaDex;
using PowerApp.ExternalEquipment.APE7100;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using static PowerApp.ExternalEquipment.APE7100.InstekAPE7100Runtime;

namespace PowerApp.TestCase
{
    /// <summary>
    /// Interaction logic for IVCurve.xaml
    /// </summary>
    public partial class IVCurve : UserControl
    {
        /// <summary>
        /// Owning window; it supplies every instrument, sink panel, report and PDO list box used
        /// below, so it must be set before any test method runs.
        /// </summary>
        private MainWindow mParent = null;
        /// <summary>
        /// Keeps the window reference, because every test method reaches the hardware and reports
        /// only through it.
        /// </summary>
        public IVCurve(MainWindow Parent)
        {
            InitializeComponent();
            mParent = Parent;
        }

        /// <summary>
        /// Port 1 entry point: forwards every argument unchanged to TestIvCurve with
        /// ControllerPort.PORT1.
        /// </summary>
        public void TestIVCurve1(IVCurvePoints pts, double fastStep, double slowStep, double delay, string ocpTrigger, List<int> lst = null, bool has5PortSwitch = false, Object objSwitchRuntime = null)
        {
            TestIvCurve(ControllerPort.PORT1, pts, fastStep, slowStep, delay, ocpTrigger, lst, has5PortSwitch, objSwitchRuntime);
        }

        /// <summary>
        /// Port 2 counterpart of TestIVCurve1, forwarding to TestIvCurve with ControllerPort.PORT2.
        /// </summary>
        public void TestIVCurve2(IVCurvePoints pts, double fastStep, double slowStep, double delay, string ocpTrigger, List<int> lst = null, bool has5PortSwitch = false, Object objSwitchRuntime = null)
        {
            TestIvCurve(ControllerPort.PORT2, pts, fastStep, slowStep, delay, ocpTrigger, lst, has5PortSwitch, objSwitchRuntime);
        }

        /// <summary>
        /// Sequencer variant: same PSU and VAC handling as TestIvCurve but with no switch paths and
        /// no final detach. It names the plot with OptionalID appended, so repeated runs get
        /// separate plots. If a PSU is found but no VAC setting is selected, no sweep runs and no
        /// warning is shown.
        /// </summary>
        public void TestIVCurveSequencer(ControllerPort port, IVCurvePoints pts, double fastStep, double slowStep, double delay, string ocpTrigger, string OptionalID)
        {
            ExternalEquipment.APE7100.InstekAPE7100Runtime InstekPSU = null;
            ExternalEquipment.PowerAppEquipmentBase.CurrentTestPort currentTestPort;

            // Maps the controller port to the equipment port enum used to match the PSU and turns
            // on that sink's auto PPS request timer.
            if (port == ControllerPort.PORT1)
            {
                currentTestPort = ExternalEquipment.PowerAppEquipmentBase.CurrentTestPort.PortOne;
                mParent.Sink1.bShouldAutoRequestPPSTimer = true;
            }
            else
            {
                currentTestPort = ExternalEquipment.PowerAppEquipmentBase.CurrentTestPort.PortTwo;
                mParent.Sink2.bShouldAutoRequestPPSTimer = true;
            }

            // Takes the first InstekAPE7100Runtime that reports connected and is bound to this
            // port. If there is none, InstekPSU stays null and the sweep runs once with no VAC
            // label.
            for (int i = 0; i < mParent.ListOfEquipmentsConnected.Count; i++)
            {
                if ((mParent.ListOfEquipmentsConnected[i].GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime)) && (mParent.ListOfEquipmentsConnected[i].GetEquipmentConnectionStatus() == true) && (mParent.ListOfEquipmentsConnected[i].CurrentPort == currentTestPort))
                {
                    InstekPSU = (ExternalEquipment.APE7100.InstekAPE7100Runtime)mParent.ListOfEquipmentsConnected[i];
                    break;
                }
            }


            if (InstekPSU != null)
            {
                // The selected VAC settings are read on the window's dispatcher thread and the
                // result is passed back to this thread.
                List<VACSettings> list = this.mParent.Dispatcher.Invoke(() => {
                    return InstekPSU.GetSelectedVACSettings();
                });
                if (list.Count > 0)
                {
                    foreach (var VAC in list)
                    {

                        double dblVAC = VAC.Voltage;
                        double dblVACFreq = VAC.Frequency;

                        // Each setting is applied in turn with a 1 s pause after voltage and after
                        // frequency, before the sweep starts at that input.
                        InstekPSU.SetPSUVoltage(dblVAC);
                        Thread.Sleep(1000);
                        InstekPSU.SetPSUFrequencyHz(dblVACFreq);
                        Thread.Sleep(1000);

                        // Prefix put in front of the status text and stored in each report row,
                        // e.g. 230 V at 50 Hz gives "VAC: 230V 50Hz. ".
                        string VACReport = "VAC: " + dblVAC.ToString() + "V " + dblVACFreq.ToString() + "Hz. ";
                        RealIVCurveFunction(port, VACReport, pts, fastStep, slowStep, delay, ocpTrigger);
                       
                    }

                }
            }
            else
            {
                // No matching PSU: one sweep at whatever AC input is present, with an empty VAC
                // label.
                RealIVCurveFunction(port, string.Empty, pts, fastStep, slowStep, delay, ocpTrigger);
            }


            // Queued to the UI thread without waiting: stores the final plot in the port's report
            // and sets the auto PPS request flag again.
            Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (port == ControllerPort.PORT1)
                {
                    mParent.Report1.IvPlot = pts.GetFinalGraphResultPlot("IvCurve2_" + OptionalID);
                    mParent.Sink1.bShouldAutoRequestPPSTimer = true;
                }
                else
                {
                    mParent.Report2.IvPlot = pts.GetFinalGraphResultPlot("IvCurve2_" + OptionalID);
                    mParent.Sink2.bShouldAutoRequestPPSTimer = true;
                }
            }));
        }

        /// <summary>
        /// Main test flow with optional five-port switch paths. For each VAC setting (or once with
        /// no PSU), it runs one full RealIVCurveFunction sweep per path in lst. A null or empty lst
        /// means a single pass, marked as path 1. At the end it posts the plot, a detach and the
        /// timer flag to the UI thread.
        /// </summary>
        private void TestIvCurve(ControllerPort port, IVCurvePoints IvCurve, double FastStep, double SlowStep, double OCPDelay, string ocPTrigger, List<int> lst = null, bool has5PortSwitch = false, Object objSwitchRuntime = null)
        {
            ExternalEquipment.APE7100.InstekAPE7100Runtime InstekPSU = null;
            ExternalEquipment.PowerAppEquipmentBase.CurrentTestPort currentTestPort;

            if (port == ControllerPort.PORT1)
            {
                currentTestPort = ExternalEquipment.PowerAppEquipmentBase.CurrentTestPort.PortOne;
                mParent.Sink1.bShouldAutoRequestPPSTimer = true;
            }
            else
            {
                currentTestPort = ExternalEquipment.PowerAppEquipmentBase.CurrentTestPort.PortTwo;
                mParent.Sink2.bShouldAutoRequestPPSTimer = true;
            }

            for (int i = 0; i < mParent.ListOfEquipmentsConnected.Count; i++)
            {
                if ((mParent.ListOfEquipmentsConnected[i].GetType() == typeof(ExternalEquipment.APE7100.InstekAPE7100Runtime)) && (mParent.ListOfEquipmentsConnected[i].GetEquipmentConnectionStatus() == true) && (mParent.ListOfEquipmentsConnected[i].CurrentPort == currentTestPort))
                {
                    InstekPSU = (ExternalEquipment.APE7100.InstekAPE7100Runtime)mParent.ListOfEquipmentsConnected[i];
                    break;
                }
            }


            if (InstekPSU != null)
            {
                List<VACSettings> list = this.mParent.Dispatcher.Invoke(() => {
                    return InstekPSU.GetSelectedVACSettings();
                });
                // An empty VAC selection with a PSU present runs nothing and only shows the
                // warning below; the plot and detach at the end still run.
                if (list.Count > 0)
                {
                    foreach (var VAC in list)
                    {

                        double dblVAC = VAC.Voltage;
                        double dblVACFreq = VAC.Frequency;

                        InstekPSU.SetPSUVoltage(dblVAC);
                        Thread.Sleep(1000);
                        InstekPSU.SetPSUFrequencyHz(dblVACFreq);
                        Thread.Sleep(1000);

                        string VACReport = "VAC: " + dblVAC.ToString() + "V " + dblVACFreq.ToString() + "Hz. ";

                        ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime FivePortSwitchInstance = null;

                        // lstTmp refers to the caller's list itself when lst is given, so the
                        // default entry added below for an empty list goes into that list.
                        List<int> lstTmp = new List<int>();
                        if (lst != null)
                        {
                            lstTmp = lst;
                        }
                        if (objSwitchRuntime != null)
                        {
                            FivePortSwitchInstance = (ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime)objSwitchRuntime;
                        }
                        // Ensures at least one pass. The value 1 is only handed to ChangePath when
                        // a switch is in use.
                        if (lstTmp.Count == 0)
                        {
                            lstTmp.Add(1);
                        }

                        // With a PSU, the path is changed right before the sweep with no settle
                        // delay, unlike the branch without a PSU, which waits 3 s.
                        foreach (int tmp in lstTmp)
                        {
                            if (has5PortSwitch == true)
                            {
                                if (FivePortSwitchInstance != null)
                                {
                                    FivePortSwitchInstance.ChangePath(tmp);                                    
                                }
                            }
                            RealIVCurveFunction(port, VACReport, IvCurve, FastStep, SlowStep, OCPDelay, ocPTrigger);
                        }
                    }
                }
                else
                {
                    // Shown once, not per path, and no sweep runs.
                    MessageBox.Show("You are attempting to run IV Curve with PSU connected. However, you need to select at least one VAC setting to proceed", " VAC Setting Required", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime FivePortSwitchInstance = null;

                List<int> lstTmp = new List<int>();
                if (lst != null)
                {
                    lstTmp = lst;
                }
                if (objSwitchRuntime != null)
                {
                    FivePortSwitchInstance = (ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime)objSwitchRuntime;
                }
                if (lstTmp.Count == 0)
                {
                    lstTmp.Add(1);
                }

           

                // Loop without a PSU: each path gets a switch change, a 3 s settle, then a sweep.
                foreach (int tmp in lstTmp)
                {
                    if (has5PortSwitch == true)
                    {
                        if (FivePortSwitchInstance != null)
                        {
                            FivePortSwitchInstance.ChangePath(tmp);
                            // Settle time after switching the path, before the sweep starts
                            // negotiating.
                            Thread.Sleep(3000);

                        }
                    }
                    RealIVCurveFunction(port, string.Empty, IvCurve, FastStep, SlowStep, OCPDelay, ocPTrigger);

                    //Inc 398 - Clear request history after one power negotiation is done 
                    if(lstTmp.Count > 1)
                    {
                        // When more than one path is swept, the port's requested-PDO list is
                        // cleared on the sink panel's thread after each sweep, so each path starts
                        // with an empty history.
                        if (port == ControllerPort.PORT1)
                        {
                            mParent.Sink1.Dispatcher.BeginInvoke(new ThreadStart(() => { mParent.Sink1.lstRequestPDO.Items.Clear(); }));
                        }
                        else
                        {
                            mParent.Sink2.Dispatcher.BeginInvoke(new ThreadStart(() => { mParent.Sink2.lstRequestPDO.Items.Clear(); }));
                        }
                    }
                }
            }

            // After all passes: plot named "IvCurve", port detach via the window, and the PPS
            // timer flag turned on again. All of it is queued for the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (port == ControllerPort.PORT1)
                {
                    mParent.Report1.IvPlot = IvCurve.GetFinalGraphResultPlot("IvCurve");
                    mParent.Detach1(true);
                    mParent.Sink1.bShouldAutoRequestPPSTimer = true;
                }
                else
                {
                    mParent.Report2.IvPlot = IvCurve.GetFinalGraphResultPlot("IvCurve");
                    mParent.Detach2(true);
                    mParent.Sink2.bShouldAutoRequestPPSTimer = true;
                }
            }));
        }

        /// <summary>
        /// Sweeps every checked PDO in the port's list box. It negotiates that PDO, then steps the
        /// e-load up: coarse steps to a start point, then fine steps to 5.5. It keeps the peak
        /// reading as OCP and writes one report row per PDO plus a closing "Surge Protection" row.
        /// A non-numeric start current only triggers a detach and skips everything else.
        /// </summary>
        private void RealIVCurveFunction(ControllerPort port, string VAC = "", IVCurvePoints IvCurve = null, double FastStep = 0.5, double SlowStep = 0.025, double OCPDelay = 0.1, string OCPTrigger = "")
        {
            // Picks the port's two measurement channels. The peak search reads chVBUS; the wait
            // after each PDO polls chCC.
            MeasurementChannel chVBUS = (port == ControllerPort.PORT1) ? MeasurementChannel.VBUS_1 : MeasurementChannel.VBUS_2;
            MeasurementChannel chCC = (port == ControllerPort.PORT1) ? MeasurementChannel.CC_1 : MeasurementChannel.CC_2;

            // Asks the sink for the DUT's PDOs when the list box is empty, then waits 4 s for the
            // list to fill.
            if (mParent.GetListBox(port).Items.Count == 0)
            {
                if (port == ControllerPort.PORT1)
                {
                    mParent.Sink1.GetDutPDO(port);
                }
                else
                {
                    mParent.Sink2.GetDutPDO(port);
                }
            }
            Thread.Sleep(4000);
            double NmaxI = 0;

            // Sets NmaxI to the smallest current among checked PDOs, taken from the fourth
            // space-separated token with "A" removed. For example, checked 3A and 2.25A entries
            // give 2.25. It is only the default answer in the start-current prompt.
            if (mParent.GetListBox(port).Items.Count > 0)
            {
                List<double> List_Ip = new List<double>();
                for (int i = 0; i < mParent.GetListBox(port).Items.Count; i++)
                {
                    listBoxItem ipItem = (listBoxItem)mParent.GetListBox(port).Items.GetItemAt(i);
                    if (ipItem.isChecked)
                    {
                        string[] Arr = ipItem.Description.Split(' ');
                        string Ip_A = Arr[3].Replace("A", "");
                        double Ip = System.Convert.ToDouble(Ip_A);
                        List_Ip.Add(Ip);
                    }
                }
                if (List_Ip.Count > 0)
                {
                    NmaxI = List_Ip[0];
                }
                for (int i = 0; i < List_Ip.Count; i++)
                {
                    if (List_Ip[i] < NmaxI)
                        NmaxI = List_Ip[i];
                }
            }

            double StartOCP = 0;
         

            string OCP_Trip_Point = "";
            // With no trigger value from the caller, the user is asked for the start current in a
            // modal input box prefilled with NmaxI.
            if (OCPTrigger == "")
            {
                OCP_Trip_Point = Microsoft.VisualBasic.Interaction.InputBox("Port " + ((port == ControllerPort.PORT1) ? "1" : "2") + ": At what current do you want to start searching for OCP trigger? (incremental current load step will reduce starting at this current)", "OCP", NmaxI.ToString(), -1, -1);
            }else
            {
                OCP_Trip_Point = OCPTrigger;
            }

            // Cancelling or entering text that is not a number only queues a detach. No report
            // rows are written and the source-cap flags are left as they were.
            if (!Microsoft.VisualBasic.Information.IsNumeric(OCP_Trip_Point))
            {
                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    if (port == ControllerPort.PORT1)
                    {
                        mParent.Detach1(true);
                    }
                    else
                    {
                        mParent.Detach2(true);
                    }

                }));                
            }
            else
            {
                // A start current of 0 means each PDO starts from 90% of its own current instead;
                // see ProgMax below.
                StartOCP = Convert.ToDouble(OCP_Trip_Point);                

                // Source-capability updates for this port are turned off during the sweep and
                // turned on again after the surge row is added.
                if (port == ControllerPort.PORT1)
                {
                    mParent.blnUpdateSourceCap_Port1 = false;
                }
                else
                {
                    mParent.blnUpdateSourceCap_Port2 = false;
                }

                double MiddleSum_OCP = 0;
                double MiddleSum = 0;

                int nIndex = 0;
                // i is 1-based because it feeds the status text "Run Step i/count" and
                // IvCurve.SetNewPDO. Unchecked items are skipped but still count toward i.
                for (int i = 1; i <= mParent.GetListBox(port).Items.Count; i++)
                {
                    listBoxItem ipItem = (listBoxItem)mParent.GetListBox(port).Items.GetItemAt(i - 1);
                    if (ipItem.isChecked)
                    {

                        mParent.ShowStatus(port, VAC + "Run Step " + i.ToString() + "/" + mParent.GetListBox(port).Items.Count.ToString() + ", " + ((listBoxItem)(mParent.GetListBox(port).Items.GetItemAt(i - 1))).Description);

                        // The radio button is read synchronously on the UI thread, since this
                        // method runs off it.
                        bool CheckQC = false;
                        Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                        {
                            CheckQC = mParent.rdoNegotiationQC.IsChecked.Value;

                        }));

                        // Quick Charge sink mode is set for every item after the first list
                        // position, whether or not the first item was checked.
                        if (CheckQC == true && i > 1)
                            mParent.C2.SetTesterAsQuickChargeSink(true);

                        // Points are recorded into the curve only between here and the reset after
                        // the ramp, tagged with PDO number i.
                        IvCurve.bRecordPoints = true;

                        IvCurve.SetNewPDO(i);
                        string PDO = ((listBoxItem)(mParent.GetListBox(port).Items.GetItemAt(i - 1))).Description;
                        // text[0] is the PDO number, text[3] the PPS maximum voltage (empty for
                        // fixed PDOs) and text[4] the current. These values set up the sink
                        // request below.
                        string[] text = GetListValue(PDO);
                        double Voltage_2 = 0.1;

                        double MaxI = System.Convert.ToDouble(text[4]);

                        if (port == ControllerPort.PORT1)
                        {
                            mParent.C2.Attach(ControllerPort.PORT1);
                            Thread.Sleep(1000);

                            mParent.Sink1.PortAsSink(text[3], MaxI, System.Convert.ToInt32(text[0]), false);
                        }
                        else
                        {
                            mParent.C2.Attach(ControllerPort.PORT2);
                            Thread.Sleep(1000);
                            mParent.Sink2.PortAsSink(text[3], MaxI, System.Convert.ToInt32(text[0]), false);
                        }
                        // Start of the fine phase: the caller's start current, or 90% of the PDO
                        // current when it is 0. For example, MaxI 3 gives 2.7.
                        double ProgMax = (StartOCP == 0) ? (MaxI * 0.9) : StartOCP;


                        List<double> Step = new List<double>();
                        Step.Add(FastStep);
                        Step.Add(SlowStep);

                        double I = 0;
                        double OCP = 0;
                        double maxMeasuredCC = mParent.GetPresentMeasurementValue(chCC);
                        double CC = 0;
                        // Two passes. FastStep runs from 0.1 up to below ProgMax, then SlowStep
                        // runs from ProgMax up to below 5.5. With MaxI 3 and steps 0.5/0.025, the
                        // currents are 0.1, 0.6 … 2.6, then 2.7, 2.725 … 5.475.
                        foreach (var _step in Step)
                        {
                            for (double d = Voltage_2; d < ProgMax; d += _step)
                            {
                                mParent.SetEloadCurrent(port, d);
                                Thread.Sleep(mParent.PlotRecordSpeed);
                                I = mParent.GetPresentMeasurementValue(chVBUS);

                                // A reading below 0.05 means the output has dropped. This ends the
                                // current pass only, so the fine pass still starts at ProgMax.
                                if (I < 0.05)
                                {
                                    break; // Prevent OCP
                                }

                                // OCP is the highest chVBUS reading seen in either pass of this
                                // PDO.
                                if (OCP < I)
                                    OCP = I;

                                CC = mParent.GetPresentMeasurementValue(chCC);
                                if (CC > maxMeasuredCC)
                                    maxMeasuredCC = CC;
                            }
                            // Moves the range for the second pass. After that pass these values
                            // are no longer read.
                            Voltage_2 = ProgMax;
                            ProgMax = 5.5;
                        }

                        IvCurve.bRecordPoints = false;

                        mParent.SetEloadCurrent(port, 0);

                        rptIvData rptData = new rptIvData();
                        rptData.PDO = ((listBoxItem)(mParent.GetListBox(port).Items.GetItemAt(i - 1))).Description;
                        rptData.VAC = VAC;
                        rptData.OCP = OCP.ToString("0.##");
                        // Peak as a share of the rated current. For example, OCP 3.21 with MaxI 3
                        // gives "3.21" and "107%".
                        rptData.Percentage = (OCP / MaxI).ToString("0.#%");
 
                        if (port == ControllerPort.PORT1)
                        {
                            mParent.Report1.IvData.Add(rptData);
                        }
                        else
                        {
                            mParent.Report2.IvData.Add(rptData);
                        }


                        DateTime OCPWaitTime = DateTime.Now;
                        int OCPWaitTime_mSec = 0;
                        int nOCPDelayCap = (int)(OCPDelay * 1000);
                        // Waits OCPDelay seconds, then polls chCC every 100 ms until it reaches
                        // 4.5. After 31 polls, about 3.1 s, it gives up and moves on.
                        Thread.Sleep(nOCPDelayCap);

                        while (mParent.GetPresentMeasurementValue(chCC) < 4.5)
                        {
                            Thread.Sleep(100);
                            ++OCPWaitTime_mSec;
                            if (OCPWaitTime_mSec > 30)
                            {
                                break; // Maximum wait time so break out before endless loop                               
                            }
                        }

                        bool blOCP;
                        bool blPercent;
                        double dblOCP;
                        double dblPercent;
                        if (port == ControllerPort.PORT1)
                        {
                            // The row added just above is removed again. It is re-added only when
                            // both OCP and percentage are non-zero, so a PDO with no measured
                            // current leaves no row.
                            if (mParent.Report1.IvData.Count > 0)
                            {
                                mParent.Report1.IvData.RemoveAt(mParent.Report1.IvData.Count - 1);
                            }
                            if (rptData.Percentage != "0%" && rptData.OCP != "0")
                            {
                                blOCP = Double.TryParse(rptData.OCP, out dblOCP);
                                blPercent = Double.TryParse(rptData.Percentage.Replace("%", "").Trim(), out dblPercent);

                                if (blOCP == true)
                                {
                                    MiddleSum_OCP = MiddleSum_OCP + dblOCP;
                                }

                                if (blPercent == true)
                                {
                                    // Collects the excess over 100% for the surge average. For
                                    // example, "107%" parses to 107 and adds 7.
                                    MiddleSum = MiddleSum + (dblPercent - 100);
                                }

                                nIndex = nIndex + 1;

                                mParent.Report1.IvData.Add(rptData);
                            }
                        }
                        else
                        {
                            if (mParent.Report2.IvData.Count > 0)
                            {
                                mParent.Report2.IvData.RemoveAt(mParent.Report2.IvData.Count - 1);
                            }
                            if (rptData.Percentage != "0%" && rptData.OCP != "0")
                            {
                                blOCP = Double.TryParse(rptData.OCP, out dblOCP);
                                blPercent = Double.TryParse(rptData.Percentage.Replace("%", "").Trim(), out dblPercent);

                                if (blOCP == true)
                                {
                                    MiddleSum_OCP = MiddleSum_OCP + dblOCP;
                                }

                                if (blPercent == true)
                                {
                                    MiddleSum = MiddleSum + (dblPercent - 100);
                                }

                                nIndex = nIndex + 1;


                                mParent.Report2.IvData.Add(rptData);
                            }
                        }

                        // Each PDO ends with a detach and a 1 s pause, so the next PDO is
                        // negotiated from a fresh attach.
                        if (port == ControllerPort.PORT1)
                        {
                            mParent.C2.Detach(ControllerPort.PORT1);
                            Thread.Sleep(1000);

                        }
                        else
                        {
                            mParent.C2.Detach(ControllerPort.PORT2);
                            Thread.Sleep(1000);
                        }
                    }
                }

                // Final detach after the loop, followed by a short settle.
                if (port == ControllerPort.PORT1)
                {
                    mParent.C2.Detach(ControllerPort.PORT1);
                }
                else
                {
                    mParent.C2.Detach(ControllerPort.PORT2);
                }

                Thread.Sleep(400);

                // nIndex counts the PDOs whose rows were kept. Forcing it to 1 makes the average 0
                // when none were kept.
                if (nIndex == 0)
                {
                    nIndex = 1;//If Index = 0, It is means "Divided by zero"
                }

                rptIvData rptDataSurge = new rptIvData();

                rptDataSurge.PDO = "Surge Protection";
                rptDataSurge.VAC = "-";
                rptDataSurge.OCP = "-";
                // Average excess over 100% across kept PDOs. For example, 107% and 110% give (7 +
                // 10) / 2 = 8.5, reported as "8.5%".
                rptDataSurge.Percentage = (MiddleSum / nIndex).ToString() + "%";

                if (port == ControllerPort.PORT1)
                {
                    mParent.Report1.IvData.Add(rptDataSurge);
                    mParent.blnUpdateSourceCap_Port1 = true;

                }
                else
                {
                    mParent.Report2.IvData.Add(rptDataSurge);
                    mParent.blnUpdateSourceCap_Port2 = true;
                }
            }
        }

        /// <summary>
        /// Splits a PDO description on spaces and rewrites fields in place. "PDO#4 PPS: (3.3~21)V
        /// 3A" gives ["4", "PPS:", "3.3", "21", "3"]. A non-PPS entry such as "PDO#1 X 5V 3A" gives
        /// ["1", "X", "5", "", "3"].
        /// </summary>
        public string[] GetListValue(string strData)
        {
            // The trailing space adds an empty fifth element, so text[4] exists for a four-token
            // description and can hold the current.
            strData = strData + " ";
            string[] text = strData.Split(' ');
            text[4] = text[3].Replace("A", "");
            // PPS entries carry a voltage range in parentheses. It is split on '~' into minimum
            // (text[2]) and maximum (text[3]).
            if (text[1] == "PPS:")
            {
                string[] text1_1 = text[2].Split('~');
                text[2] = text1_1[0].Replace("(", "");
                text[3] = text1_1[1].Replace(")V", "");
                text[0] = text[0].Replace("PDO#", "");
            }
            else
            {
                // Fixed entries keep only the voltage number. text[3] is set to empty, which
                // PortAsSink receives as the voltage argument.
                text[2] = text[2].Replace("V", "");
                text[3] = "";
                text[0] = text[0].Replace("PDO#", "");
            }
            return text;
        }

        /// <summary>
        /// Enter moves keyboard focus to the next control, as Tab would.
        /// </summary>
        private void OnKeyDownHandler(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
