using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerApp.TestCase
{
    /// <summary>
    /// Interaction logic for Battery.xaml
    /// </summary>
    public partial class Battery : UserControl
    {
        MainWindow mParent;
        ControllerPort mPort = ControllerPort.Port1;

        public Battery(ControllerPort Port, MainWindow Parent)
        {
            InitializeComponent();
            ShowOnlyTimeChangeCycle();
            mParent = Parent;
            mPort = Port;
        }

        /// <summary>
        /// Show only time to change cycle
        /// </summary>
        public void ShowOnlyTimeChangeCycle()
        {
            // Checking this radio button fires rdoThresholdTime_Checked, which shows the time grid
            // and hides the current box; the current option is then hidden so that time mode is
            // the only one the user can pick.
            rdoThresholdTime.IsChecked = true;
            rdoThresholdCurrent.Visibility = Visibility.Hidden;
            // Thickness is a struct, so it is changed on a copy and then assigned back.
            Thickness tmargin =  rdoThresholdTime.Margin;
            tmargin.Top = 10;
            rdoThresholdTime.Margin = tmargin;
        }
        #region 1) Run
        /// <summary>
        /// Test Run class with other thread
        /// </summary>
        public void TestBattery()
        {
            // Meant to run on a worker thread: it blocks with Sleep for the whole run and reaches
            // UI elements only through the dispatcher. At the end it always queues a detach of the
            // port, whether the run finished, failed the caps check or threw.
            try
            {
                ControllerPort port = mPort;
                int CycleCount = 0;
                double Threshold = 0;
                bool StopByCurrent = false;
                int ChargeFirst = 1;
                ListBox lst = null;
                Label lblStatus = null;

                int SourceCaps = 1;
                int ChargeCycles = 0;
                int DischargeCycles = 0;
                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    if (port == ControllerPort.Port1)
                    {
                        mParent.Sink1.GetDutPDO(port);
                        lst = mParent.Sink1.lstRequestPDO;
                        lblStatus = mParent.lblStatus1;
                    }
                    else
                    {
                        mParent.Sink2.GetDutPDO(port);
                        lst = mParent.Sink2.lstRequestPDO;
                        lblStatus = mParent.lblStatus2;
                    }
                    CycleCount = (int)sldCycleCount.Value;
                    // Threshold means amperes in current mode and total seconds in time mode.
                    // Example: 1 h 2 m 3 s gives 3600 + 120 + 3 = 3723.
                    Threshold = (rdoThresholdCurrent.IsChecked == true) ? sldCycleCurrent.Value : sldCycleHour.Value * 3600 + sldCycleMinute.Value * 60 + sldCycleSecond.Value;
                    StopByCurrent = rdoThresholdCurrent.IsChecked.Value;
                    ChargeFirst = (rdoChargeFirst.IsChecked == true) ? 1 : 0;
                }), null);
                // The dispatcher callback above runs asynchronously; this fixed wait is what gives
                // it time to fill lst, CycleCount, Threshold and the other locals before they are
                // read. If the UI thread has not run it yet, lst is still null and the resulting
                // exception lands in the catch, which detaches the port.
                System.Threading.Thread.Sleep(7000);
                SourceCaps = lst.Items.Count;
                if (ChargeFirst == 1)
                {
                    if (SourceCaps == 0)
                    {
                        MessageBox.Show("Can't Get PD source caps", "Unable To Get PD Source Caps", MessageBoxButton.OK, MessageBoxImage.Error);
                        if (port == ControllerPort.Port1)
                        {
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.Detach1(true, "", -1)), null);
                            return;
                        }
                        else
                        {
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.Detach2(true, "", -1)), null);
                            return;
                        }
                    }
                }
                // Takes the last entry of the requested PDO list; index 3 is passed as the sink
                // voltage string and index 4 is converted to a double current for every drain
                // phase. When discharge runs first the empty-caps check above is skipped, so an
                // empty list reaches this call with an index of -1.
                string[] PPSValue = mParent.GetListValueRequest(lst, lst.Items.Count - 1);
                for (int i = 1; i <= CycleCount; i++)
                {
                    mParent.ShowStatus(port, "Run Step " + i.ToString() + "/" + CycleCount.ToString());
                    // The lambda captures the loop variable i, and BeginInvoke may run after i has
                    // moved on, so the label can show a later step number than the one that queued
                    // it; the ShowStatus call above gets the value directly.
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => lblStatus.Content = "Run Step " + i.ToString() + "/" + CycleCount.ToString()), null);
                    // ChargeFirst is 1 or 0 so it can be compared with i % 2. With charge first,
                    // odd steps charge and even steps drain; with discharge first, odd steps
                    // drain. Example: CycleCount 3, charge first gives charge, drain, charge, so
                    // ChargeCycles is 2 and DischargeCycles is 1.
                    if (i % 2 == ChargeFirst)
                    {
                        TestBattery_Charge(port, StopByCurrent, Threshold);
                        ChargeCycles++;
                    }
                    // This is the exact negation of the test above, so each step runs exactly one
                    // phase and the two counters always add up to CycleCount.
                    if (i % 2 != ChargeFirst)
                    {
                        TestBattery_Drain(port, StopByCurrent, Threshold, PPSValue[3], Convert.ToDouble(PPSValue[4]), SourceCaps);
                        DischargeCycles++;
                    }
                }
                string sThreshold = "";
                string sCycle = "";
                if (StopByCurrent)
                {
                    sThreshold = Threshold.ToString() + "A";
                }
                else
                {
                    // Only Hours, Minutes and Seconds are printed, which is enough because the
                    // sliders cap the total at 23:59:59.
                    TimeSpan t = TimeSpan.FromSeconds(Threshold);
                    sThreshold = t.Hours.ToString() + "h " + t.Minutes.ToString() + "m " + t.Seconds.ToString() + "s";
                }
                if (ChargeFirst == 1)
                {
                    sCycle = "Charge First";
                }
                else
                {
                    sCycle = "Discharge First";
                }
                rptBatteryCyclerTestData criData = new rptBatteryCyclerTestData()
                {
                    Threshold = sThreshold,
                    StartingCycle = sCycle,
                    ChargeCycles = ChargeCycles,
                    DischargeCycles = DischargeCycles
                };
                // The summary is only added after all steps have run; an exception anywhere above
                // skips it and goes to the detach in the catch.
                if (port == ControllerPort.Port1)
                {
                    mParent.Report1.BatteryData.Add(criData);
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.Detach1(true, "", -1)), null);
                }
                else
                {
                    mParent.Report2.BatteryData.Add(criData);
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.Detach2(true, "", -1)), null);
                }
            }
            catch (Exception)
            {
                // Uses the field mPort because the local port is declared inside the try and is
                // out of scope here.
                if (mPort == ControllerPort.Port1)
                {
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.Detach1(true, "", -1)), null);
                }
                else
                {
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.Detach2(true, "", -1)), null);
                }
            }
        }
        /// <summary>
        /// Test Run class in single thread
        /// </summary>
        /// <returns></returns>
        public bool TestBatterySequencer()
        {
            try
            {
                ControllerPort port = mPort;
                int CycleCount = 0;
                double Threshold = 0;
                bool StopByCurrent = false;
                int ChargeFirst = 1;
                ListBox lst = null;
                Label lblStatus = null;

                int SourceCaps = 1;
                int ChargeCycles = 0;
                int DischargeCycles = 0;
                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    if (port == ControllerPort.Port1)
                    {
                        mParent.Sink1.GetDutPDO(port);
                        lst = mParent.Sink1.lstRequestPDO;
                        lblStatus = mParent.lblStatus1;
                    }
                    else
                    {
                        mParent.Sink2.GetDutPDO(port);
                        lst = mParent.Sink2.lstRequestPDO;
                        lblStatus = mParent.lblStatus2;
                    }
                    CycleCount = (int)sldCycleCount.Value;
                    Threshold = (rdoThresholdCurrent.IsChecked == true) ? sldCycleCurrent.Value : sldCycleHour.Value * 3600 + sldCycleMinute.Value * 60 + sldCycleSecond.Value;
                    StopByCurrent = rdoThresholdCurrent.IsChecked.Value;
                    ChargeFirst = (rdoChargeFirst.IsChecked == true) ? 1 : 0;
                }), null);
                // Same fixed wait as in TestBattery, for the asynchronous UI read above.
                System.Threading.Thread.Sleep(7000);
                SourceCaps = lst.Items.Count;
                if (ChargeFirst == 1)
                {
                    if (SourceCaps == 0)
                    {
                        MessageBox.Show("Can't Get PD source caps", "Unable To Get PD Source Caps", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                string[] PPSValue = mParent.GetListValueRequest(lst, lst.Items.Count - 1);
                for (int i = 1; i <= CycleCount; i++)
                {
                    mParent.ShowStatus(port, "Run Step " + i.ToString() + "/" + CycleCount.ToString());
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => lblStatus.Content = "Run Step " + i.ToString() + "/" + CycleCount.ToString()), null);
                    if (i % 2 == ChargeFirst)
                    {
                        TestBattery_Charge(port, StopByCurrent, Threshold);
                        ChargeCycles++;
                    }
                    if (i % 2 != ChargeFirst)
                    {
                        TestBattery_Drain(port, StopByCurrent, Threshold, PPSValue[3], Convert.ToDouble(PPSValue[4]), SourceCaps);
                        DischargeCycles++;
                    }
                }
                string sThreshold = "";
                string sCycle = "";
                if (StopByCurrent)
                {
                    sThreshold = Threshold.ToString() + "A";
                }
                else
                {
                    TimeSpan t = TimeSpan.FromSeconds(Threshold);
                    sThreshold = t.Hours.ToString() + "h " + t.Minutes.ToString() + "m " + t.Seconds.ToString() + "s";
                }
                if (ChargeFirst == 1)
                {
                    sCycle = "Charge First";
                }
                else
                {
                    sCycle = "Discharge First";
                }
                rptBatteryCyclerTestData criData = new rptBatteryCyclerTestData()
                {
                    Threshold = sThreshold,
                    StartingCycle = sCycle,
                    ChargeCycles = ChargeCycles,
                    DischargeCycles = DischargeCycles
                };
                if (port == ControllerPort.Port1)
                {
                    mParent.Report1.BatteryData.Add(criData);
                }
                else
                {
                    mParent.Report2.BatteryData.Add(criData);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Battery Test Charge
        /// </summary>
        /// <param name="port"></param>
        /// <param name="StopByCurrent"></param>
        /// <param name="Threshold"></param>
        private void TestBattery_Charge(ControllerPort port, bool StopByCurrent, double Threshold)
        {
            // Turns the port into a source with a fixed-supply capability list, then waits until
            // the measured current drops to the threshold or the time runs out, and detaches at
            // the end. Any exception is swallowed, so the caller still counts the step as a charge
            // cycle.
            try
            {
                MeasurementChannel Ch1 = MeasurementChannel.Vbus;
                // check cc polarity
                if (port == ControllerPort.Port1)
                {
                    mParent.ShowStatus(ControllerPort.Port1, "Charge...");
                    Ch1 = MeasurementChannel.Vbus;
                }
                else
                {
                    mParent.ShowStatus(ControllerPort.Port2, "Charge...");
                    Ch1 = MeasurementChannel.Vbus2;
                }
                // The call uses the field mPort rather than the port parameter; it is expected to
                // fill the PortNSinkCapability list that is read below.
                mParent.C2.GetDutSinkCapability(mPort);
                // set default setting
                SourceCapability scCap = new SourceCapability(false);
                List<Dictionary<double, double>> SupportVoltage = null;
                if (port == ControllerPort.Port1)
                {
                    SupportVoltage = mParent.Port1SinkCapability;
                }
                else
                {
                    SupportVoltage = mParent.Port2SinkCapability;
                }
                // With no sink capability known, a default list is sent: 5, 9, 15 and 20 V at 3 A,
                // plus 20 V at 5 A. The only difference between the EPR and non-EPR lists is the
                // last argument.
                if (SupportVoltage == null)
                {
                    if (mParent.bC2EPRMode)
                    {
                        scCap.AddFixedSupply(
                            (uint)(5.0 * 1000.0 / 50.0), // 5V, A1 = 100
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            true); // bAdvertiseUnconstratint = true for source
                        scCap.AddFixedSupply(
                            (uint)(9.0 * 1000.0 / 50.0), // 9V, A1 = 180
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            true); // bAdvertiseUnconstratint = true for source
                        scCap.AddFixedSupply(
                            (uint)(15.0 * 1000.0 / 50.0), // 15V, A1 = 300
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            true); // bAdvertiseUnconstratint = true for source
                        scCap.AddFixedSupply(
                            (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            true); // bAdvertiseUnconstratint = true for source
                        scCap.AddFixedSupply(
                            (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                            (uint)(5.0 * 1000.0 / 10.0), // Imax 5A, A5 = 500
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            true); // bAdvertiseUnconstratint = true for source
                    }
                    else
                    {
                        scCap.AddFixedSupply(
                            (uint)(5.0 * 1000.0 / 50.0), // 5V, A1 = 100
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(9.0 * 1000.0 / 50.0), // 9V, A1 = 180
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(15.0 * 1000.0 / 50.0), // 15V, A1 = 300
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                            (uint)(5.0 * 1000.0 / 10.0), // Imax 5A, A5 = 500
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                    }
                }
                else
                {
                    // An empty but non-null capability list falls back to the same default list as
                    // the null case.
                    if (SupportVoltage.Count > 0)
                    {
                        foreach (Dictionary<double, double> item in SupportVoltage)
                        {
                            foreach (KeyValuePair<double, double> item2 in item)
                            {
                                // Converts to the same units as the defaults: voltage in 50 mV
                                // steps and current in 10 mA steps. Example: 9 V, 2 A gives A1 =
                                // 180 and A5 = 200. Convert.ToUInt32 rounds, and a negative result
                                // would throw.
                                uint A1 = Convert.ToUInt32(item2.Key * 1000.0 / 50.0);
                                uint A5 = Convert.ToUInt32((item2.Value * 1000.0 / 10.0));
                                if (mParent.bC2EPRMode)
                                {
                                    scCap.AddFixedSupply(A1, A5,
                                        false, false, false, false, false, false, PeakCurrentCapability.NoOverload, true);
                                }
                                else
                                {
                                    scCap.AddFixedSupply(A1, A5,
                                        false, false, false, false, false, false, PeakCurrentCapability.NoOverload, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (mParent.bC2EPRMode)
                        {
                            scCap.AddFixedSupply(
                            (uint)(5.0 * 1000.0 / 50.0), // 5V, A1 = 100
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                        true); // bAdvertiseUnconstratint = true for source
                            scCap.AddFixedSupply(
                                (uint)(9.0 * 1000.0 / 50.0), // 9V, A1 = 180
                                (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                                false, // DRP, A29
                                false, // Unchunked extended messages supported, A26
                                false, // USB Suspend Supported, A25
                                false, // USB Communications Capable, A24
                                false, // Capability Mismatch, A21
                                false, // Give Back, A28
                                PeakCurrentCapability.NoOverload,
                                true); // bAdvertiseUnconstratint = true for source
                            scCap.AddFixedSupply(
                                (uint)(15.0 * 1000.0 / 50.0), // 15V, A1 = 300
                                (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                                false, // DRP, A29
                                false, // Unchunked extended messages supported, A26
                                false, // USB Suspend Supported, A25
                                false, // USB Communications Capable, A24
                                false, // Capability Mismatch, A21
                                false, // Give Back, A28
                                PeakCurrentCapability.NoOverload,
                                true); // bAdvertiseUnconstratint = true for source
                            scCap.AddFixedSupply(
                                (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                                (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                                false, // DRP, A29
                                false, // Unchunked extended messages supported, A26
                                false, // USB Suspend Supported, A25
                                false, // USB Communications Capable, A24
                                false, // Capability Mismatch, A21
                                false, // Give Back, A28
                                PeakCurrentCapability.NoOverload,
                                true); // bAdvertiseUnconstratint = true for source
                            scCap.AddFixedSupply(
                                (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                                (uint)(5.0 * 1000.0 / 10.0), // Imax 5A, A5 = 500
                                false, // DRP, A29
                                false, // Unchunked extended messages supported, A26
                                false, // USB Suspend Supported, A25
                                false, // USB Communications Capable, A24
                                false, // Capability Mismatch, A21
                                false, // Give Back, A28
                                PeakCurrentCapability.NoOverload,
                                true); // bAdvertiseUnconstratint = true for source
                        }
                        else 
                        { 
                        scCap.AddFixedSupply(
                            (uint)(5.0 * 1000.0 / 50.0), // 5V, A1 = 100
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(9.0 * 1000.0 / 50.0), // 9V, A1 = 180
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(15.0 * 1000.0 / 50.0), // 15V, A1 = 300
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                            (uint)(3.0 * 1000.0 / 10.0), // Imax 3A, A5 = 300
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        scCap.AddFixedSupply(
                            (uint)(20.0 * 1000.0 / 50.0), // 20V, A1 = 400
                            (uint)(5.0 * 1000.0 / 10.0), // Imax 5A, A5 = 500
                            false, // DRP, A29
                            false, // Unchunked extended messages supported, A26
                            false, // USB Suspend Supported, A25
                            false, // USB Communications Capable, A24
                            false, // Capability Mismatch, A21
                            false, // Give Back, A28
                            PeakCurrentCapability.NoOverload,
                            false); // bAdvertiseUnconstratint
                        }
                    }
                }

                if (port == ControllerPort.Port1)
                    mParent.Source1.PortAsSource(scCap);
                else
                    mParent.Source2.PortAsSource(scCap);
                // Gives the new source contract time to settle before the first reading. Otherwise
                // an early low reading could end the phase at once.
                System.Threading.Thread.Sleep(2000);
                // Starts above any slider threshold, whose maximum is 5, so current mode always
                // takes at least one reading before it can stop.
                double cur = 5;
                int Count = 0;
                if (StopByCurrent)
                {
                    // This loop has no attach check and no timeout; if the measured current never
                    // drops to the threshold, it never ends.
                    while (cur > Threshold)
                    {
                        System.Threading.Thread.Sleep(1000);
                        cur = mParent.C2.GetPresentMeasurementValue(Ch1);
                    }
                }
                else
                {
                    // Counts whole seconds, so a fractional threshold rounds up. The loop also
                    // ends early once the port reports it is no longer attached.
                    while (Count < Threshold)
                    {
                        System.Threading.Thread.Sleep(1000);
                        Count++;
                        if (!mParent.IsAttach1 && port == ControllerPort.Port1)
                        {
                            break;
                        }
                        if (!mParent.IsAttach2 && port == ControllerPort.Port2)
                        {
                            break;
                        }
                    }
                }
                // Detaching here ends the phase; the next step sets up a fresh contract from
                // scratch.
                mParent.C2.Detach(port);

            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Battery Test Drain
        /// </summary>
        /// <param name="port"></param>
        /// <param name="StopByCurrent"></param>
        /// <param name="Threshold"></param>
        /// <param name="PPSVoltage"></param>
        /// <param name="cur"></param>
        /// <param name="ObjPosition"></param>
        private void TestBattery_Drain(ControllerPort port, bool StopByCurrent, double Threshold, string PPSVoltage, double cur, int ObjPosition)
        {
            // Makes the port a sink that requests the given PDO and current, mirrors that current
            // on the main window's load slider, then waits for either the threshold or the time,
            // and finally zeroes the slider and detaches. Exceptions are swallowed in the same way
            // as in the charge phase.
            try
            {
                Slider sld;
                MeasurementChannel Ch1;
                if (port == ControllerPort.Port1)
                {
                    mParent.ShowStatus(ControllerPort.Port1, "Drain...");
                    Ch1 = MeasurementChannel.Vbus;
                    sld = mParent.sldSetVbusCurrent1;
                }
                else
                {
                    mParent.ShowStatus(ControllerPort.Port2, "Drain...");
                    Ch1 = MeasurementChannel.Vbus2;
                    sld = mParent.sldSetVbusCurrent2;
                }
                if (port == ControllerPort.Port1)
                    mParent.Sink1.PortAsSink(PPSVoltage, cur, ObjPosition, false, ManualSink.SinkRunType.Standard);
                else
                    mParent.Sink2.PortAsSink(PPSVoltage, cur, ObjPosition, false, ManualSink.SinkRunType.Standard);
                System.Threading.Thread.Sleep(2000);
                // Sets the main window's VBUS current slider to the requested current, which is
                // expected to apply the drain load. It is reset to 0 below before the detach.
                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => sld.Value = cur), null);
                int Count = 0;
                if (StopByCurrent)
                {
                    // The loop variable cur is the requested current, so it starts at that value.
                    // If the requested current is already at or below the threshold, the phase
                    // ends without any measurement.
                    while (cur > Threshold)
                    {
                        System.Threading.Thread.Sleep(1000);
                        cur = mParent.C2.GetPresentMeasurementValue(Ch1);
                    }
                }
                else
                {
                    while (Count < Threshold)
                    {
                        System.Threading.Thread.Sleep(1000);
                        Count++;
                        if (!mParent.IsAttach1 && port == ControllerPort.Port1)
                        {
                            break;
                        }
                        if (!mParent.IsAttach2 && port == ControllerPort.Port2)
                        {
                            break;
                        }
                    }
                }
                // Clears the load before detaching, so the next charge phase does not start with a
                // drain current still set.
                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => sld.Value = 0), null);
                mParent.C2.Detach(port);

            }
            catch
            { }
        }
        #endregion
        #region 3) Event
        private void rdoThresholdCurrent_Checked(object sender, RoutedEventArgs e)
        {
            // The trailing spaces push the unit "A" over toward where the current box sits in this
            // row.
            lblThreshold.Content = "1) Cycle change                                            A";
            // The null checks are needed because Checked can fire while InitializeComponent is
            // still building the tree, before these later-named elements exist.
            if (txtCycleCurrent != null)
                txtCycleCurrent.Visibility = Visibility.Visible;
            if (grdCycleTime != null)
                grdCycleTime.Visibility = Visibility.Hidden;
        }

        private void rdoThresholdTime_Checked(object sender, RoutedEventArgs e)
        {
            lblThreshold.Content = "1) Cycle change";
            txtCycleCurrent.Visibility = Visibility.Hidden;
            grdCycleTime.Visibility = Visibility.Visible;
        }
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        #endregion
        #region 4) Public
        /// <summary>
        /// Load settings from config
        /// </summary>
        /// <param name="bCycleChangeIsCurrent"></param>
        /// <param name="bCycleCountChargeFirst"></param>
        /// <param name="CycleHours"></param>
        /// <param name="CycleMinutes"></param>
        /// <param name="CycleSeconds"></param>
        /// <param name="CycleCount"></param>
        /// <param name="CycleCurrent"></param>
        public void SetTestCriteriaValues(bool bCycleChangeIsCurrent, bool bCycleCountChargeFirst, int CycleHours, int CycleMinutes, int CycleSeconds, int CycleCount, double CycleCurrent)
        {
            // Both radio buttons are set explicitly. Setting bCycleChangeIsCurrent can still
            // select current mode even though its radio button is hidden.
            if (bCycleChangeIsCurrent)
            {
                rdoThresholdCurrent.IsChecked = true;
                rdoThresholdTime.IsChecked = false;
            }
            else
            {
                rdoThresholdCurrent.IsChecked = false;
                rdoThresholdTime.IsChecked = true;
            }
            if (bCycleCountChargeFirst)
            {
                rdoChargeFirst.IsChecked = true;
                rdoDrainFirst.IsChecked = false;
            }
            else
            {
                rdoChargeFirst.IsChecked = false;
                rdoDrainFirst.IsChecked = true;
            }
            // Slider values outside Minimum or Maximum are coerced into range, for example a
            // CycleCount of 0 becomes 1, and snapping rounds them to the tick step.
            sldCycleCount.Value = CycleCount;
            sldCycleCurrent.Value = CycleCurrent;
            sldCycleHour.Value = CycleHours;
            sldCycleMinute.Value = CycleMinutes;
            sldCycleSecond.Value = CycleSeconds;
        }
        #endregion


    }
}
