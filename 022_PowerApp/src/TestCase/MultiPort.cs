/*
 * Measures how two sink ports share a source by walking every pair of fixed PDOs. TestMultiPort
 * reads each port's PDO list and adds a placeholder 5 V 1.5 A entry where a list is empty. For
 * each fixed port 1 PDO it measures port 1 alone and then with each fixed port 2 PDO; afterwards
 * it measures each fixed port 2 PDO alone. Readings go into 8×8 arrays whose row 0 and column 0
 * hold single-port results. Each step adds a row to Report1.MultiData, with loading given as power
 * relative to the single-port power. UI changes go through the dispatcher.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.Http;
using BeltaRex;
using SelvaDex;
using NorveVo;
using System.Windows.Media.Animation;
using PowerApp.MainSettings;
using System.Windows.Threading;
using System.Timers;
#pragma warning disable CS0168

namespace PowerApp.TestCase
{
    public class MultiPort
    {
        /// <summary>
        /// Main window supplying the controller, both sink controls, the report and status display.
        /// </summary>
        MainWindow mParent = null;
        public MultiPort(MainWindow Parent) {
            mParent = Parent;
        }
        /// <summary>
        /// Any exception ends the run with the same Detach1 call on the UI thread that ends a
        /// normal run.
        /// </summary>
        public void TestMultiPort()
        {
            try
            {
                mParent.IsAttach2 = true;
                mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.chrt2.ClearGraph(true)));
                double Cur1 = 0, Cur2 = 0;
                string[] Capability = null;
                bool bsw = false, bsw2 = false;
                
                // Invoke runs each PDO read on the UI thread and waits for it to return.
                mParent.Dispatcher.Invoke(() => { mParent.Sink1.GetDutPDO(ControllerPort.Port1); });
                mParent.Dispatcher.Invoke(() => { mParent.Sink2.GetDutPDO(ControllerPort.Port2); });
                // With no PDOs read, a hidden placeholder entry lets the loops run once, and bsw
                // makes the VBUS current slider follow the requested current.
                if (mParent.Sink1.lstRequestPDO.Items.Count == 0)
                {
                    bsw = true;
                    mParent.Dispatcher.BeginInvoke((ThreadStart)(() => { mParent.Sink1.lstRequestPDO.Items.Add(new listBoxItem { Description = "PDO#1 Fixed: 5V 1.5A", isChecked = true, isVisible = Visibility.Hidden }); }));
                }
                if (mParent.Sink2.lstRequestPDO.Items.Count == 0)
                {
                    bsw2 = true;
                    mParent.Dispatcher.BeginInvoke((ThreadStart)(() => { mParent.Sink2.lstRequestPDO.Items.Add(new listBoxItem { Description = "PDO#1 Fixed: 5V 1.5A", isChecked = true, isVisible = Visibility.Hidden }); }));
                }
                // Gives the queued placeholder additions time to run before the counts are read.
                Thread.Sleep(200);
                double[,] v1, a1, v2, a2;
                // Index [i, j] holds readings with port 1 at PDO i and port 2 at PDO j; j = 0 is
                // port 1 alone and i = 0 is port 2 alone. PDO indices start at 1, so indices 1 to
                // 7 are usable per port.
                v1 = new double[8, 8]; a1 = new double[8, 8]; v2 = new double[8, 8]; a2 = new double[8, 8];
                double PRate1 = 0;
                for (int Cur1Index = 1; Cur1Index <= mParent.Sink1.lstRequestPDO.Items.Count; Cur1Index++)
                {
                    Capability = mParent.GetListValueRequest(mParent.Sink1.lstRequestPDO, Cur1Index - 1);
                    // Only fixed PDOs are exercised. Capability[3] is passed as the PPS voltage,
                    // and PortAsSink takes its fixed path only when it is empty.
                    if (Capability[1] == "Fixed:")
                    {
                        Cur1 = Convert.ToDouble(Capability[4]);
                        mParent.Sink1.PortAsSink(Capability[3], Cur1, Cur1Index);
                        mParent.PullCurrent1 = Cur1;
                        if (bsw) mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.sldSetVbusCurrent1.Value = Cur1));
                        Thread.Sleep(1500);
                        {
                            // A failure to show status text is ignored so the measurement
                            // continues.
                            try
                            {
                                mParent.ShowStatus(ControllerPort.Port1, "Run Step " + (Cur1Index).ToString() + "/" + mParent.Sink1.lstRequestPDO.Items.Count.ToString() + ", Request " + (mParent.Sink1.lstRequestPDO.Items.GetItemAt(Cur1Index - 1) as listBoxItem).Description);
                            }
                            catch (Exception t)
                            {
                            }
                        }
                        Thread.Sleep(1500);

                        // Port 1 alone sets the reference power PRate1, e.g. 5 V × 3 A = 15 W,
                        // reported as "100% (15W)".
                        v1[Cur1Index, 0] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port1Voltage); a1[Cur1Index, 0] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port1Current); PRate1 = v1[Cur1Index, 0] * a1[Cur1Index, 0];
                        mParent.Report1.MultiData.Add(new rptMultiData { Port1_PDO = (mParent.Sink1.lstRequestPDO.Items.GetItemAt(Cur1Index - 1) as listBoxItem).Description.ToString(), Port2_PDO = "", Port1_Voltage = v1[Cur1Index, 0].ToString("0.##"), Port1_Current = a1[Cur1Index, 0].ToString("0.##"), Port1_Loading="100% (" + PRate1.ToString("0.#") + "W)", Port2_Voltage = "", Port2_Current = "", Port2_Loading = "" });
                        for (int Cur2Index = 1; Cur2Index <= mParent.Sink2.lstRequestPDO.Items.Count; Cur2Index++)
                        {
                            Capability = mParent.GetListValueRequest(mParent.Sink2.lstRequestPDO, Cur2Index - 1);
                            if (Capability[1] == "Fixed:")
                            {
                                Cur2 = Convert.ToDouble(Capability[4]); 
                                mParent.Sink2.PortAsSink(Capability[3], Cur2, Cur2Index);
                                mParent.PullCurrent2 = Cur2;
                                if (bsw2) mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.sldSetVbusCurrent2.Value = Cur2));

                                // Pair steps are numbered row by row: with N1 = 2 and N2 = 3 port
                                // PDOs, Cur1Index 2 and Cur2Index 1 give step 4 of (2 + 1) × 3 =
                                // 9.
                                mParent.ShowStatus(ControllerPort.Port2, "Run Step " + ((Cur2Index) + (mParent.Sink2.lstRequestPDO.Items.Count * (Cur1Index - 1))).ToString() + "/" + (((mParent.Sink1.lstRequestPDO.Items.Count + 1) * mParent.Sink2.lstRequestPDO.Items.Count)).ToString() + ", Request " + (mParent.Sink2.lstRequestPDO.Items.GetItemAt(Cur2Index - 1) as listBoxItem).Description);
                                Thread.Sleep(3000);

                                v1[Cur1Index, Cur2Index] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port1Voltage);
                                a1[Cur1Index, Cur2Index] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port1Current);
                                v2[Cur1Index, Cur2Index] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port2Voltage);
                                a2[Cur1Index, Cur2Index] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port2Current);
                                // Port 1 loading is its combined power over PRate1; 12 W against
                                // 15 W prints "80%".
                                mParent.Report1.MultiData.Add(new rptMultiData { Port1_PDO = (mParent.Sink1.lstRequestPDO.Items.GetItemAt(Cur1Index - 1) as listBoxItem).Description.ToString(), Port2_PDO = (mParent.Sink2.lstRequestPDO.Items.GetItemAt(Cur2Index - 1) as listBoxItem).Description.ToString(), Port1_Voltage = v1[Cur1Index, Cur2Index].ToString("0.##"), Port1_Current = a1[Cur1Index, Cur2Index].ToString("0.##"), Port1_Loading=(v1[Cur1Index, Cur2Index] * a1[Cur1Index, Cur2Index] / PRate1).ToString("0.##%"), Port2_Voltage = v2[Cur1Index, Cur2Index].ToString("0.##"), Port2_Current = a2[Cur1Index, Cur2Index].ToString("0.##"), Port2_Loading = "" });
                                // Each pair ends with port 2 detached and its load zeroed before
                                // the next port 2 PDO.
                                mParent.C2.Detach(ControllerPort.Port2);
                                mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.sldSetVbusCurrent2.Value = 0));
                                mParent.PullCurrent2 = 0;
                                Thread.Sleep(1000);
                            }
                        }
                        // Port 1 is released only after every port 2 PDO has run against it.
                        mParent.C2.Detach(ControllerPort.Port1);
                        mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.sldSetVbusCurrent1.Value = 0));
                        mParent.PullCurrent1 = 0;
                        Thread.Sleep(1000);
                    }
                }

                mParent.ShowStatus(ControllerPort.Port1, "Standby");
                // Second phase: port 2 alone, with port 1 left detached.
                for (int Cur2Index = 1; Cur2Index <= mParent.Sink2.lstRequestPDO.Items.Count; Cur2Index++)
                {
                    Capability = mParent.GetListValueRequest(mParent.Sink2.lstRequestPDO, Cur2Index - 1);
                    if (Capability[1] == "Fixed:")
                    {
                        Cur2 = Convert.ToDouble(Capability[4]);
                        mParent.Sink2.PortAsSink(Capability[3], Cur2, Cur2Index);
                        mParent.PullCurrent2 = Cur2;
                        if (bsw2) mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.sldSetVbusCurrent2.Value = Cur2));

                        // These steps follow the N1 × N2 pair steps; with N1 = 2 and N2 = 3, entry
                        // 3 is step 9 of 9.
                        mParent.ShowStatus(ControllerPort.Port2, "Run Step " + (Cur2Index + (mParent.Sink1.lstRequestPDO.Items.Count * mParent.Sink2.lstRequestPDO.Items.Count)).ToString() + "/" + (((mParent.Sink1.lstRequestPDO.Items.Count + 1) * mParent.Sink2.lstRequestPDO.Items.Count)).ToString() + ", Request " + (mParent.Sink2.lstRequestPDO.Items.GetItemAt(Cur2Index - 1) as listBoxItem).Description);
                        Thread.Sleep(3000);

                        v2[0, Cur2Index] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port2Voltage);
                        a2[0, Cur2Index] = mParent.C2.GetPresentMeasurementValue(MeasurementChannel.Port2Current);
                        // PRate1 now holds port 2's solo power, the reference for Port2_Loading
                        // below.
                        PRate1 = v2[0, Cur2Index] * a2[0, Cur2Index];
                        mParent.Report1.MultiData.Add(new rptMultiData { Port1_PDO = "", Port2_PDO = (mParent.Sink2.lstRequestPDO.Items.GetItemAt(Cur2Index - 1) as listBoxItem).Description.ToString(), Port1_Voltage = "", Port1_Current = "", Port1_Loading = "", Port2_Voltage = v2[0, Cur2Index].ToString("0.##"), Port2_Current = a2[0, Cur2Index].ToString("0.##"), Port2_Loading="100% (" + PRate1.ToString("0.#") + "W)" });
                        mParent.C2.Detach(ControllerPort.Port2);
                        mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.sldSetVbusCurrent2.Value = 0));
                        mParent.PullCurrent2 = 0;
                        Thread.Sleep(1000);
                        // No new measurements here: rows reuse the phase one pair readings, now
                        // with port 2 loading relative to port 2 alone.
                        for (int Cur1Index = 1; Cur1Index <= mParent.Sink1.lstRequestPDO.Items.Count; Cur1Index++)
                        {
                            Capability = mParent.GetListValueRequest(mParent.Sink1.lstRequestPDO, Cur1Index - 1);
                            if (Capability[1] == "Fixed:")
                            {
                                mParent.Report1.MultiData.Add(new rptMultiData { Port1_PDO = (mParent.Sink1.lstRequestPDO.Items.GetItemAt(Cur1Index - 1) as listBoxItem).Description.ToString(), Port2_PDO = (mParent.Sink2.lstRequestPDO.Items.GetItemAt(Cur2Index - 1) as listBoxItem).Description.ToString(), Port1_Voltage = v1[Cur1Index, Cur2Index].ToString("0.##"), Port1_Current = a1[Cur1Index, Cur2Index].ToString("0.##"), Port1_Loading = "", Port2_Voltage = v2[Cur1Index, Cur2Index].ToString("0.##"), Port2_Current = a2[Cur1Index, Cur2Index].ToString("0.##"), Port2_Loading = (v2[Cur1Index, Cur2Index] * a2[Cur1Index, Cur2Index] / PRate1).ToString("0.##%") });
                            }
                        }
                    }
                }
                // Detach1 runs on the UI thread to end the run.
                mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.Detach1(true)));
            }
            catch (Exception ep)
            {
                mParent.Dispatcher.BeginInvoke((ThreadStart)(() => mParent.Detach1(true)));
            }
        }
    }
}
