/*
 * Runs an automated cable stress test on one port from a worker thread. It reads the cycle count,
 * cycle duration, test action and C2 role from this control's widgets. It then repeats attach,
 * hold, PD-readiness check and detach, and in flip tests it swaps the emulated CC line between
 * cycles. Widget access goes through Dispatcher Invoke or BeginInvoke because the test body runs
 * off the GUI thread. mPort picks which of the parent's port-1 or port-2 controls, state lists and
 * reports are used. CurrentCCLine is shared by ResetCable, which sets it to CC2, and FlipCycle,
 * which toggles it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using NorveVo;
using SelvaDex;
using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;

namespace PowerApp.TestCase
{
    /// <summary>
    /// Interaction logic for AttachDetachFlipCycle.xaml
    /// </summary>
    public partial class AttachDetachFlipCycle : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Owning window that supplies the C2 controller, the per-port UI controls, the PD state
        /// lists and the reports this test drives.
        /// </summary>
        private MainWindow mParent;
        /// <summary>
        /// Port under test; every port-specific branch below compares against USB_PORT_1 and treats
        /// any other value as port 2.
        /// </summary>
        private ControllerPort mPort = ControllerPort.USB_PORT_1;
        /// <summary>
        /// CC line the emulated cable is currently on; it starts at CC2, ResetCable resets it to
        /// CC2, and FlipCycle toggles it after each flip-test detach.
        /// </summary>
        private EmulateCableOn CurrentCCLine = EmulateCableOn.CC2;
        //---------------------------
        // Initialization / Deconstruction
        //---------------------------

        public AttachDetachFlipCycle(ControllerPort port, MainWindow parent)
        {
            InitializeComponent();
            // The fields are set only after InitializeComponent, so any handler raised while the
            // XAML loads still sees mParent as null.
            mParent = parent;
            mPort = port;

        }

        //=======================================================
        // Flip the CC line that the Dut is using when attached
        //=======================================================
        private void FlipCycle()
        {
            // Toggle: CC1 moves to CC2, any other value moves to CC1. The rating passed to
            // SetCable_Emarked is 3 when the port's 3A radio button is checked, otherwise 5.
            if (CurrentCCLine == EmulateCableOn.CC1)
            {
                // The radio button must be read on the GUI thread, so the check and the cable call
                // both run inside a synchronous Invoke.
                this.Dispatcher.Invoke(() =>   // this changes  the GUI Thread
                {
                    if ((mPort == ControllerPort.USB_PORT_1 ? mParent.rdoPort1BRIVATRACable3A.IsChecked : mParent.rdoPort2BRIVATRACable3A.IsChecked) == true)
                        mParent.SetCable_Emarked(mPort, 3, EmulateCableOn.CC2);
                    else
                        mParent.SetCable_Emarked(mPort, 5, EmulateCableOn.CC2);
                });
                // Set only after Invoke returns, so the next call toggles from the line that was
                // just applied.
                CurrentCCLine = EmulateCableOn.CC2;
            }
            else
            {
                this.Dispatcher.Invoke(() =>   // this changes  the GUI Thread
                {
                    if ((mPort == ControllerPort.USB_PORT_1 ? mParent.rdoPort1BRIVATRACable3A.IsChecked : mParent.rdoPort2BRIVATRACable3A.IsChecked) == true)
                        mParent.SetCable_Emarked(mPort, 3, EmulateCableOn.CC1);
                    else
                        mParent.SetCable_Emarked(mPort, 5, EmulateCableOn.CC1);
                });
                CurrentCCLine = EmulateCableOn.CC1;
            }
        }

        //=======================================================
        // send AttachCycle
        //=======================================================
        private void AttachCycle()
        {
            // AttachCycle and DetachCycle forward straight to the parent's C2 controller for this
            // port.
            mParent.C2.Attach(mPort);
        }
        //=======================================================
        // send DetachCycle
        //=======================================================
        private void DetachCycle()
        {
            mParent.C2.Detach(mPort);

        }
        //=======================================================
        // Reset Cable
        //=======================================================
        private bool ResetCable(bool bFlip)
        {
            // A flip test needs the port's SPL cable radio button to be checked; if it is not, the
            // method returns false without touching the cable, so the caller can abort. Non-flip
            // tests skip this check.
            if (bFlip)
            {
                bool bSPLCable = false;
                // bSPLCable is written inside a synchronous Invoke, so it holds the radio state
                // once Invoke returns.
                this.Dispatcher.Invoke(() =>   // this changes  the GUI Thread
                {
                    if (mPort == ControllerPort.USB_PORT_1)
                        if (mParent.rdoPort1BRIVATRACable.IsChecked == true)
                            bSPLCable = true;
                        else
                            bSPLCable = false;
                    else
                        if (mParent.rdoPort2BRIVATRACable.IsChecked == true)
                        bSPLCable = true;
                    else
                        bSPLCable = false;

                });

                if (!bSPLCable)
                {
                    return false;
                }

            }

            // This is queued with BeginInvoke, so the cable setup runs later on the GUI thread,
            // not before the lines below.
            if (mPort == ControllerPort.USB_PORT_1)
                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.SetCablePort1()));
            else
                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.SetCablePort2()));

            // Every run starts from CC2, so the first FlipCycle moves to CC1. The port is also
            // detached, so the first cycle begins from a detached state.
            CurrentCCLine = EmulateCableOn.CC2;
            mParent.C2.Detach(mPort);
            return true;
        }
        //----------------------------------------------
        // Test the Selected C2 Ap mode
        //----------------------------------------------
        public void TestAttachDetachFlip()
        {

            // A thread abort raised by stopping the port ends the test quietly. Any other
            // exception is shown, written to the report and stops the port.
            try
            {
                System.Windows.Controls.ListBox lst = null;
                System.Windows.Controls.Label lblStatus = null; 
                List<PDMessageManagement.PDLatestState> pdList = null;

                // 1-based position of the PDO requested in sink mode; 0 means no source
                // capabilities were found.
                int SrcPos = 1;
                int CycleCount = 0;
                double CycleDuration = 0;
                int chosenIndex = 0;
                bool bFlipTest = false;
                bool bC2AsSource = true;
                string C2Type = "";
                string TestType = "";
                // Stays PASS unless a cycle fails the PD readiness check.
                string resStr = "PASS";

                this.Dispatcher.Invoke(() =>   // this changes  the GUI Thread
                {
                    // int.Parse of the slider text needs a whole number, so 10 gives 10 cycles; a
                    // fractional value would throw into the general catch.
                    CycleCount = int.Parse(sldSetCycleCount.Value.ToString());

                    CycleDuration = sldEachCycleDuration.Value;

                    // Action combo index 0 means plain attach/detach; any other index means a flip
                    // test.
                    if (cboxTestAction.SelectedIndex == 0)
                    {
                        bFlipTest = false;
                        TestType = "Attach/Detach";
                    }
                    else
                    {
                        bFlipTest = true;
                        TestType = "Flip";
                    }

                    // Index 0 makes the C2 the source; any other index makes it the sink.
                    if (cboxTestSetC2As.SelectedIndex == 0)
                    {
                        bC2AsSource = true;
                        C2Type = "Source";
                    }
                    else
                    {
                        bC2AsSource = false;
                        C2Type = "Sink";
                    }
                });

                //
                // Get source selected
                //
                if (!bC2AsSource)
                {
                    // Sink branch: the device's source PDOs are read into the port's request list.
                    // This queued block sets lst, lblStatus, pdList and chosenIndex on the GUI
                    // thread.
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                    {
                        if (mPort == ControllerPort.USB_PORT_1)
                        {
                            mParent.Sink1.GetDutPDO(mPort);
                            lst = mParent.Sink1.lstRequestPDO;
                            lblStatus = mParent.lblStatus1;
                            pdList = mParent.Port1PDStateList;
                        }
                        else
                        {
                            mParent.Sink2.GetDutPDO(mPort);
                            lst = mParent.Sink2.lstRequestPDO;
                            lblStatus = mParent.lblStatus2;
                            pdList = mParent.Port2PDStateList;
                        }

                        if (lst.Items.Count > 0)
                        {
                            // chosenIndex is 1-based. With no valid selection it falls back to 1,
                            // a selection at index 2 gives 3, and an empty list gives 0.
                            if (lst.SelectedIndex < 0 || lst.SelectedIndex + 1 > lst.Items.Count)
                                chosenIndex = 1;
                            else
                                chosenIndex = lst.SelectedIndex + 1;
                        }
                        else
                            chosenIndex = 0;


                    }));

                    // The worker waits 4.5 s, giving the queued block time to run and fill the
                    // list before chosenIndex and lst are read.
                    System.Threading.Thread.Sleep(4500);

                    SrcPos = chosenIndex;
                    // With no PDOs the user is told, the port stop is queued and the method
                    // returns without adding a report row.
                    if (SrcPos == 0)
                    {
                        System.Windows.MessageBox.Show("Can't Get PD source caps", "Unable To Get PD Source Caps", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);

                        if (mPort == ControllerPort.USB_PORT_1)
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort1()));
                        else
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort2()));
                        return;
                    }

                    // Converts back to the 0-based list index. Fields 3 and 4 of the returned
                    // array become RunSink's voltage text and current.
                    string[] rqDO = mParent.GetListValueRequest(lst, chosenIndex - 1);


                    // A flip test without the required cable setting is aborted before any cycling
                    // starts.
                    bool bSet = ResetCable(bFlipTest);
                    if (!bSet)
                    {
                        System.Windows.MessageBox.Show("You will need to set the software to use the Kestrel SPL cable in the Connect page before attempting a Flip test", "Incorrect Cable Setting", System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        if (mPort == ControllerPort.USB_PORT_1)
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort1()));
                        else
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort2()));
                        return;
                    }

                    System.Threading.Thread.Sleep(2500);

                    // Each cycle attaches, requests the chosen PDO as sink and holds for
                    // CycleDuration seconds. It then checks PD readiness, detaches and waits 1 s;
                    // in a flip test it also moves to the other CC line.
                    for (double i = 0; i < CycleCount; i++)
                    {
                        AttachCycle();
                        RunSink(mPort, rqDO[3], System.Convert.ToDouble(rqDO[4]), SrcPos);

                        // Seconds are converted to milliseconds through text: 2.5 s gives "2500",
                        // which is 2500 ms. 0.0015 s gives "1.5", which int.Parse rejects.
                        int ms = int.Parse((CycleDuration * 1000).ToString());
                        System.Threading.Thread.Sleep(ms);   // ms

                        // A failure ends the loop with the device still attached. The message uses
                        // the 0-based counter, so a failure on the first cycle reads "cycle 0".
                        if (!PDMessageManagement.IsDevicePDConnectionReady(pdList))
                        {
                            resStr = "Device attach failure at cycle " + i.ToString();
                            break;
                        }
                        if (bFlipTest)
                        {
                            DetachCycle();
                            System.Threading.Thread.Sleep(1000);
                            FlipCycle();

                        }
                        else
                        {
                            DetachCycle();

                            System.Threading.Thread.Sleep(1000);
                        }

                    }

                }
                else
                {

                    // Source branch: only the port's PD state list is needed, and it is fetched on
                    // the GUI thread by a queued block.
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                    {
                        if (mPort == ControllerPort.USB_PORT_1)
                        {
                            pdList = mParent.Port1PDStateList;
                        }
                        else
                        {
                            pdList = mParent.Port2PDStateList;
                        }


                    }));

                    bool bSet = ResetCable(bFlipTest);
                    if (!bSet)
                    {
                        System.Windows.MessageBox.Show("You will need to set the software to use the Kestrel SPL cable in the Connect page before attempting a Flip test", "Incorrect Cable Setting", System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        if (mPort == ControllerPort.USB_PORT_1)
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort1()));
                        else
                            mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort2()));
                        return;
                    }

                    System.Threading.Thread.Sleep(2500);

                    for (double i = 0; i < CycleCount; i++)
                    {
                        // There is no separate AttachCycle call here; RunSource configures the
                        // port as a source on every iteration.
                        RunSource(mPort);
                        int ms = int.Parse((CycleDuration * 1000).ToString());
                        System.Threading.Thread.Sleep(ms);   // ms

                        if (!PDMessageManagement.IsDevicePDConnectionReady(pdList))
                        {
                            resStr = "Device attach failure at cycle " + i.ToString();
                            break;
                        }
                        if (bFlipTest)
                        {
                            DetachCycle();
                            System.Threading.Thread.Sleep(1000);
                            FlipCycle();

                        }
                        else
                        {
                            DetachCycle();

                            System.Threading.Thread.Sleep(1000);
                        }
                    }

                }
                //
                // Add to Report
                //
                if (mPort == ControllerPort.USB_PORT_1)
                {
                    // The report row records the chosen settings and the result; the port's stop
                    // and cable reset are queued after it.
                    mParent.Report1.ADFData.Add(new rptAttachDetachFlipData { C2_Type = C2Type, Test_Type = TestType, Cycle_Count = CycleCount.ToString(),
                        Cycle_Duration = CycleDuration.ToString(), Result = resStr });
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort1()));
                }
                else
                {
                    mParent.Report2.ADFData.Add(new rptAttachDetachFlipData { C2_Type = C2Type, Test_Type = TestType, Cycle_Count = CycleCount.ToString(), 
                        Cycle_Duration = CycleDuration.ToString(), Result = resStr });
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort2()));
                }

                // Queues the cable restore for the port after the test ends.
                if (mPort == ControllerPort.USB_PORT_1)
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.SetCablePort1()));
                else
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.SetCablePort2()));



            }
            catch (ThreadAbortException)
            {
                // Stop Port aborts this thread, and the stop resets the port itself.
            }
            catch (Exception ex)
            {
                // Other failures, such as a parse error on a slider value or the request fields,
                // produce a report row that holds only the message. The port is then stopped and
                // its cable reset.
                MessageBox.Show(ex.Message, "Error Running Attach/Detach/Flip Test", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                if (mPort == ControllerPort.USB_PORT_1)
                {
                    mParent.Report1.ADFData.Add(new rptAttachDetachFlipData { Result = ex.Message });
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort1()));
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.SetCablePort1()));
                }
                else
                {
                    mParent.Report2.ADFData.Add(new rptAttachDetachFlipData { Result = ex.Message });
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.StopTestPort2()));
                    mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => mParent.SetCablePort2()));
                }
            }
        }


        //==============================================
        // Run Source
        //==============================================
        private void RunSource(ControllerPort port)
        {
            // Sets the port's status text and source-test flag, builds a SourceCapability from the
            // port's PDO list and starts the port as a source, then blocks for 2 s. All exceptions
            // are swallowed, so a failure here shows up only through the caller's readiness check.
            try
            {
                MeasurementChannel mc;

                if (port == ControllerPort.USB_PORT_1)
                {
                    mParent.ShowStatus(ControllerPort.USB_PORT_1, "Running normal source mode");

                    mc = MeasurementChannel.VBUS_PORT_1;
                    mParent.sourceTest1 = true;
                }
                else
                {
                    mParent.ShowStatus(ControllerPort.USB_PORT_2, "Running normal source mode");

                    mc = MeasurementChannel.VBUS_PORT_2;
                    mParent.sourceTest2 = true;
                }

                //
                // Make sure all DO are in the List
                //
                if (port == ControllerPort.USB_PORT_1)
                {
                    SourceCapability sourceCap = mParent.SetListToPDO(mParent.Source1.lstSourcePDO);
                    mParent.Source1.PortAsSource(sourceCap);
                }
                else
                {
                    SourceCapability sourceCap = mParent.SetListToPDO(mParent.Source2.lstSourcePDO);
                    mParent.Source2.PortAsSource(sourceCap);
                }

                System.Threading.Thread.Sleep(2000);

            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts the port as a sink requesting the PDO at ObjPosition with voltage text PPSVoltage
        /// and current cur, waits 2 s, then sets the port's VBUS current slider. Errors are shown
        /// in a message box and are not rethrown, so the caller's loop goes on.
        /// </summary>
        private void RunSink(ControllerPort port, string PPSVoltage, double cur, int ObjPosition)
        {

            try
            {
                System.Windows.Controls.Slider sld;
                MeasurementChannel mc;
                if (port == ControllerPort.USB_PORT_1)
                {
                    mParent.ShowStatus(ControllerPort.USB_PORT_1, "Running normal sink mode");
                    mc = MeasurementChannel.VBUS_PORT_1;
                    sld = mParent.sldSetVbusCurrent1;
                }
                else
                {
                    mParent.ShowStatus(ControllerPort.USB_PORT_2, "Running normal sink mode");
                    mc = MeasurementChannel.VBUS_PORT_2;
                    sld = mParent.sldSetVbusCurrent2;
                }

                if (port == ControllerPort.USB_PORT_1)
                    mParent.Sink1.PortAsSink(PPSVoltage, cur, ObjPosition, false, ManualSink.SinkRunType.Standard);
                else
                    mParent.Sink2.PortAsSink(PPSVoltage, cur, ObjPosition, false, ManualSink.SinkRunType.Standard);


                System.Threading.Thread.Sleep(2000);

                mParent.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    // Setting 0 first makes the second assignment a real change even when the
                    // slider already held cur, so ValueChanged is raised again; this holds for any
                    // cur other than 0.
                    sld.Value = 0;
                    sld.Value = cur;

                }));


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Running Sink", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        //==============================================
        // TextBox_PreviewTextInput
        //==============================================
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            TextBox tb = sender as System.Windows.Controls.TextBox;
            // Typed text that contains any non-digit is marked handled and dropped, so "5" passes
            // while "5." or "-" is blocked.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        //==============================================
        // OnKeyDownHandler
        //==============================================
        private void OnKeyDownHandler(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return moves keyboard focus to the previous element, taking focus off the
                // current box.
                this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
            }

        }

        //==============================================
        // cboxTestSetC2As_SelectionChanged
        //==============================================
        private void cboxTestSetC2As_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // mParent is still null if this fires while InitializeComponent runs, so selection
            // changes at that point are ignored.
            if (mParent != null)
            {
                // Port 1 passes 0 and port 2 passes 1.
                if (mPort == ControllerPort.USB_PORT_1)
                    mParent.SetSinkSourceUIForAttachDetachFlipCycle(0);
                else
                    mParent.SetSinkSourceUIForAttachDetachFlipCycle(1);
            }

        }

    }

}
