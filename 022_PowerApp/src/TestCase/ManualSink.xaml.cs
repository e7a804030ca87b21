/*
 * Drives one tester port as a USB PD sink from a user control. GetDutPDO clears lstRequestPDO and
 * the parent's message lists, then reattaches the port in sink mode. PortAsSink requests an entry
 * of that list by its 1-based position. A PPS request also stores its voltage, current and
 * position in the retained fields, and a System.Timers.Timer re-sends it on each tick while
 * bShouldAutoRequestPPSTimer is set; a fixed request clears those fields and stops the timer.
 * RepickSourceCapPDOSelection replays the last choice after the list changes, matching on the text
 * after the colon. With QC negotiation selected, list selection and the 200 mV buttons send QC
 * voltage changes instead.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Net.Http;
using BeltaRex;
using SelvaDex;
using NorveVo;
using System.Windows.Media.Animation;
using PowerApp.MainSettings;
using System.Windows.Threading;
using System.Timers;

namespace PowerApp.TestCase
{
    public partial class ManualSink : UserControl
    {
        /// <summary>
        /// Owning window; every controller call goes through its C2 member, and it holds the EPR
        /// and negotiation settings read here.
        /// </summary>
        MainWindow mParent;

        /// <summary>
        /// Port this control drives; set by the constructor and used by GetDutPDO and
        /// RepickSourceCapPDOSelection.
        /// </summary>
        ControllerPort mPort = ControllerPort.Port1;
        /// <summary>
        /// Last selection made through a PortAsSink call with bExternal false;
        /// RepickSourceCapPDOSelection replays it. SelectedPDOForSink holds the description text
        /// after the colon, e.g. "5V 1.5A", and an empty value means there is nothing to replay.
        /// </summary>
        string SelectedPPSVoltage = "";
        double SelectedRequestCurrent = 0;
        string SelectedPDOForSink = "";

        public enum SinkRunType
        {
            Standard,
            PPS,
            BS
        }

        private List<string> PDOList = new List<string> { };
        /// <summary>
        /// When false, PortAsSink does not start the timer, and any tick that still fires sends
        /// nothing.
        /// </summary>
        public bool bShouldAutoRequestPPSTimer = true;

        /// <summary>
        /// No synchronizing object is set, so Elapsed is raised on a thread-pool thread; the
        /// handler reads fields and calls C2 without going through the dispatcher.
        /// </summary>
        private System.Timers.Timer AutoRequestPPSTimer = new System.Timers.Timer();
        /// <summary>
        /// Request replayed by the timer; an empty voltage, zero current or zero position stops the
        /// replay.
        /// </summary>
        private string RetainedPPSVoltageForAutoRequest = "";
        private double RetainedRequestCurrentForAutoRequest = 0;
        private int RetainedObjPosition = 0; 

        public ManualSink(ControllerPort Port, MainWindow Parent)
        {
            this.InitializeComponent();
            mPort = Port;
            this.mParent = Parent;
            this.AutoRequestPPSTimer.Elapsed += AutoRequestPPSTimer_Elapsed;
            // Interval in milliseconds from the global settings; SetAutoRequestPPSTimer can change
            // it later.
            this.AutoRequestPPSTimer.Interval = MainSettings.MainSettings.AutoRequestPPSDurationInterval;
        }

        private void AutoRequestPPSTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Sends only when a complete PPS request is retained and auto-request is still wanted;
            // otherwise the tick does nothing.
            if (RetainedPPSVoltageForAutoRequest != "" && RetainedRequestCurrentForAutoRequest != 0 && RetainedObjPosition != 0 && bShouldAutoRequestPPSTimer)
            {
                if (mParent.bC2EPRMode)
                {
                    RequestMessage eprRequest = new RequestMessage(true);
                    // EPR mode sends an AVS object: current in 50 mA steps and voltage in 25 mV
                    // steps, truncated by the uint cast, so 3 A and 15 V give 60 and 600. The
                    // object position is offset by 7.
                    eprRequest.AddAVSRequestDataObj((uint)(RetainedRequestCurrentForAutoRequest * 1000.0 / 50.0), (uint)(Convert.ToDouble(RetainedPPSVoltageForAutoRequest) * 1000.0 / 25.0), (uint)(RetainedObjPosition + 7), false, true, false, true, true);
                    eprRequest.UpdateHeader(2, 2, false);
                    mParent.C2.Set_EPR_Request_Configuration(eprRequest, 0, mPort);
                    // The EPR path ends here and skips the waits below.
                    return;
                }
                RequestMessage request = new RequestMessage(false);
                // SPR mode sends a programmable request: voltage in 20 mV steps, so 9 V gives 450,
                // and current in 50 mA steps.
                request.AddProgramRequestDataObj((uint)(RetainedRequestCurrentForAutoRequest * 1000.0 / 50.0), (uint)(Convert.ToDouble(RetainedPPSVoltageForAutoRequest) * 1000.0 / 20.0), (uint)RetainedObjPosition, true, false, false, true, true);
                // Waits 5 s before the send and 200 ms after it, the same timing PortAsSink uses
                // for its first PPS request.
                Thread.Sleep(5000);
                mParent.C2.SendPdoRequestMessage(request, mPort);
                Thread.Sleep(200);
            }

        }

        /// <summary>
        /// Only stops the ticks; the retained values are kept.
        /// </summary>
        public void StopAutoPPSRequestTimer() 
        {
            AutoRequestPPSTimer.Stop();
        }

        /// <summary>
        /// Switches the port to sink mode and requests the PDO at 1-based ObjPosition. A non-empty
        /// PPSVoltage selects a PPS request (AVS in EPR mode) that is configured before Attach,
        /// retained and optionally re-sent by the timer. An empty PPSVoltage selects a fixed
        /// request sent after Attach. The calling thread is blocked about 2 s, plus 5 s on the SPR
        /// PPS path. With bExternal true, the choice is neither recorded nor shown in the list.
        /// </summary>
        public void PortAsSink(string PPSVoltage, double RequestCurrent, int ObjPosition, bool bExternal = false, SinkRunType sinkRunType = SinkRunType.Standard)
        {
            // Any running resend is stopped first, so no tick sends the old request during
            // renegotiation.
            AutoRequestPPSTimer.Stop();
            AutoRequestPPSTimer.Enabled = false;

            ControllerPort port = mPort;
            this.Dispatcher.BeginInvoke((ThreadStart)(() => { if (this.Name == "Sink2") port = ControllerPort.Port2; } ));
            mParent.C2.SetControllerMode(ControllerMode.modeSink, port);
            // Gives the controller a second in sink mode before the request is built.
            Thread.Sleep(1000);
            
            RequestMessage request = null;
            if (mParent.bC2EPRMode)
            {
                mParent.C2.SetTesterUnChkExdMsgSupport(0, false, true);
                // The boolean passed to RequestMessage follows bC2EPRMode, and the EPR branches
                // below rely on that.
                request = new RequestMessage(true);
            }
            else
            {
                request = new RequestMessage(false);
            }

            // The PPS branch runs before Attach, while the fixed branch below runs after it.
            if (PPSVoltage != "")
            {
                if (!mParent.bC2EPRMode)
                {
                    request.AddProgramRequestDataObj((uint)(RequestCurrent * 1000.0 / 50.0), (uint)(Convert.ToDouble(PPSVoltage) * 1000.0 / 20.0), (uint)ObjPosition, true, false, false, true, true);
                    Thread.Sleep(5000);
                    mParent.C2.SendPdoRequestMessage(request, port);
                    Thread.Sleep(200);
                }
                else
                {
                    // Same AVS encoding as the timer handler, including the position offset of 7.
                    request.AddAVSRequestDataObj((uint)(RequestCurrent * 1000.0 / 50.0), (uint)(Convert.ToDouble(PPSVoltage) * 1000.0 / 25.0), (uint)(ObjPosition + 7), false, true, false, true, true);
                    request.UpdateHeader(2, 2, false);
                    mParent.C2.Set_EPR_Request_Configuration(request, 0, port);
                }

                // Retained so the timer replays exactly this request.
                RetainedRequestCurrentForAutoRequest = RequestCurrent;
                RetainedPPSVoltageForAutoRequest = PPSVoltage;
                RetainedObjPosition = ObjPosition;

                if (bShouldAutoRequestPPSTimer)
                {
                    AutoRequestPPSTimer.Start();
                    AutoRequestPPSTimer.Enabled = true;
                }
            }

            mParent.C2.Attach(port);
            // Lets the attach proceed before a fixed request is sent.
            Thread.Sleep(900);
            if (PPSVoltage == "")
            {
                if (!mParent.bC2EPRMode)
                {
                    // Fixed request: operating and maximum current are both RequestCurrent in 10
                    // mA steps, so 1.5 A gives 150 for each.
                    request.AddFixedVariableRequestDataObj((uint)(RequestCurrent * 1000.0 / 10.0), (uint)(RequestCurrent * 1000.0 / 10.0), (uint)ObjPosition, false, false, false, false, false);
                    mParent.C2.SendPdoRequestMessage(request, port);
                }
                else
                {
                    request.AddFixedVariableRequestDataObj((uint)(RequestCurrent * 1000.0 / 10.0), (uint)(RequestCurrent * 1000.0 / 10.0), (uint)(ObjPosition + 7), false, false, false, false, false,true);
                    mParent.C2.Set_EPR_Request_Configuration(request, 0, port);
                }
                Thread.Sleep(200);

                // A fixed request ends any PPS replay, so the retained values are cleared and the
                // timer stopped.
                RetainedRequestCurrentForAutoRequest = 0;
                RetainedPPSVoltageForAutoRequest = "";
                RetainedObjPosition = 0;

                AutoRequestPPSTimer.Stop();
                AutoRequestPPSTimer.Enabled = false;
            }

            if (!bExternal)
            {
                SelectedPPSVoltage = PPSVoltage;
                SelectedRequestCurrent = RequestCurrent;

                // ObjPosition is 1-based, so entry ObjPosition - 1 is read; for "PDO#1 Fixed: 5V
                // 1.5A" the stored value is "5V 1.5A".
                string pdoDescription = (lstRequestPDO.Items[ObjPosition - 1] as listBoxItem).Description;
                SelectedPDOForSink = pdoDescription.Split(':')[1].Trim();

                // Invoke waits for the UI thread, so the selection is set when the method returns.
                this.Dispatcher.Invoke(() => { lstRequestPDO.SelectedIndex = ObjPosition - 1; });
            }
        }

        /// <summary>
        /// Interval in milliseconds.
        /// </summary>
        public void SetAutoRequestPPSTimer(double dInterval) 
        {
            AutoRequestPPSTimer.Interval = dInterval;
        }

        /// <summary>
        /// Loads the values the timer replays without starting it; a tick sends only when all three
        /// are set.
        /// </summary>
        public void SetAutoRequestPPSValues(string PPSVoltage, double RequestCurrent, int ObjPosition)
        {
            RetainedRequestCurrentForAutoRequest = RequestCurrent;
            RetainedPPSVoltageForAutoRequest = PPSVoltage;
            RetainedObjPosition = ObjPosition;
        }

        /// <summary>
        /// Resets the port and reattaches it in sink mode. Streaming starts, the port detaches and
        /// the cable port is set. The PDO and message lists are then cleared on the UI thread and
        /// the port's IsGetPDO flag is raised. Finally EPR is configured and the port attached.
        /// Errors are logged and shown in a message box, not thrown.
        /// </summary>
        public void GetDutPDO(ControllerPort port)
        {
            try
            {
                mParent.StartStream();
                mParent.C2.Detach(port);                
                // Short pause after Detach before the cable and mode are changed.
                Thread.Sleep(200);

                if (port == ControllerPort.Port1)
                {
                    mParent.SetCablePort1();
                }
                else
                {
                    mParent.SetCablePort2();
                }


                // BeginInvoke queues the clearing without waiting, so it can run after the
                // controller calls below.
                this.Dispatcher.BeginInvoke((ThreadStart)(() => { 
                    lstRequestPDO.Items.Clear(); 
                    if (port == ControllerPort.Port1)
                    {
                        mParent.lstFullMessage1.Items.Clear();
                        mParent.Port1PDMessageList.ClearAllPDList();

                        this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                        {
                            mParent.Emulator.lstFullMessageEmulator.Items.Clear();
                        }));

                        mParent.IsGetPDO1 = true;
                    }
                    else
                    {
                        mParent.lstFullMessage2.Items.Clear();
                        mParent.Port2PDMessageList.ClearAllPDList();
                        mParent.IsGetPDO2 = true;
                    }
                }));

                mParent.C2.SetControllerMode(ControllerMode.modeSink, port);

                // In EPR mode the port enters EPR and stays in it; otherwise EPR is switched off
                // only when bC2EPRModel is set.
                if (mParent.bC2EPRMode)
                {
                    mParent.C2.SetEPRMode(true, port);
                    mParent.C2.SetEPRActionConfiguration(EPRConfig.configEnterAndKeepEPRMode, port);
                }
                else
                {
                    if (mParent.bC2EPRModel)
                    {
                        mParent.C2.SetEPRMode(false, port);
                    }
                }                

                mParent.C2.Attach(port);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("PortAsSink.xaml.cs", "GetDutPDO(ControllerPort port)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Getting DUT PDO", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void btnGetDutPDO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // PD negotiation reads DUT PDOs on this control's port; any other choice makes the
                // tester a Quick Charge sink.
                if (mParent.rdoNegotiationPD.IsChecked == true) GetDutPDO(mPort);
                else mParent.C2.SetTesterAsQuickChargeSink(true, true);
            }
            catch(Exception ex)
            {
                Logger.WriteLog("PortAsSink.xaml.cs", "btnGetDutPDO_Click(object sender, RoutedEventArgs e)", ex.Message);
                MessageBox.Show(ex.Message, "Unexpected Error When Getting DUT PDO", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        private void btnQCIncrement200mV_Click(object sender, RoutedEventArgs e)
        {
            mParent.C2.SetQCVoltageIncrementRequest_200mV();
        }

        private void btnQCDecrement200mV_Click(object sender, RoutedEventArgs e)
        {
            mParent.C2.SetQCVoltageDecrementRequest_200mV();
        }

        private void LstRequestPDO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only in QC mode: the first three entries map to 5, 9 and 12 V, and other indices do
            // nothing.
            if (mParent.rdoNegotiationQC.IsChecked == true)
            {
                switch (lstRequestPDO.SelectedIndex)
                {
                    case 0:
                        mParent.C2.SetQCVoltageChangeRequest(5);
                        break;
                    case 1:
                        mParent.C2.SetQCVoltageChangeRequest(9);
                        break;
                    case 2:
                        mParent.C2.SetQCVoltageChangeRequest(12);
                        break;
                }
            }
        }

        /// <summary>
        /// Re-requests the last recorded choice after the PDO list changes. If an entry's text
        /// after the colon equals SelectedPDOForSink, that entry is requested at its new position
        /// with the stored voltage and current. Otherwise the first non-PPS entry's current is
        /// requested as a fixed request. Either way, it sends only while the port's attach button
        /// reads "Stop Port N", its mode combo is at index 1 and an entry is selected. Nothing
        /// happens when no choice was recorded.
        /// </summary>
        public void RepickSourceCapPDOSelection()
        {
            List<string> descriptions = new List<string>();

            foreach (listBoxItem itemChecked in lstRequestPDO.Items)
            {
                descriptions.Add(itemChecked.Description.ToString());
            }

            HashSet<string> checker = new HashSet<string>(descriptions);
            if (SelectedPDOForSink != "")
            {
                int index = 1;
                bool bFound = false;

                for (int i = 0; i < descriptions.Count; i++)
                {
                    string pdoDescription = (lstRequestPDO.Items[i] as listBoxItem).Description;
                    // Same key as in PortAsSink, so "PDO#2 Fixed: 9V 3A" matches "9V 3A" wherever
                    // that entry now sits.
                    string pdoValue = pdoDescription.Split(':')[1].Trim();
                    if (pdoValue == SelectedPDOForSink)
                    {
                        index = i + 1;
                        bFound = true;
                        break;
                    }
                }

                if (bFound)
                {
                    if (mPort == ControllerPort.Port1)
                    {
                        if (lstRequestPDO.SelectedIndex != -1 && mParent.btnAttach1.Content.ToString() == "Stop Port 1" && mParent.cboPort1.SelectedIndex == 1)
                        {
                            PortAsSink(SelectedPPSVoltage, SelectedRequestCurrent, index, false);
                        }
                    }
                    else
                    {
                        if (lstRequestPDO.SelectedIndex != -1 && mParent.btnAttach2.Content.ToString() == "Stop Port 2" && mParent.cboPort2.SelectedIndex == 1)
                        {
                            PortAsSink(SelectedPPSVoltage, SelectedRequestCurrent, index, false);
                        }
                    }
                }
                else
                {
                    string[] Capability = null;
                    int first5vIndex = 1;
                    for (int i = 0; i < descriptions.Count; i++)
                    {
                        string pdoDescription = (lstRequestPDO.Items[i] as listBoxItem).Description;
                        string[] tempCapability = GetListValue(pdoDescription);
                        // Token 1 is the type label with its colon, so "PPS:" entries are passed
                        // over.
                        if (tempCapability[1] != "PPS:")
                        {
                            Capability = tempCapability;
                            first5vIndex = i + 1;
                            break;
                        }
                    }

                    if (Capability != null)
                    {
                        if (mPort == ControllerPort.Port1)
                        {                        
                            if (lstRequestPDO.SelectedIndex != -1 && mParent.btnAttach1.Content.ToString() == "Stop Port 1" && mParent.cboPort1.SelectedIndex == 1)
                            {
                                // An empty voltage sends PortAsSink down the fixed path; token 4
                                // is the current, 1.5 for "5V 1.5A".
                                PortAsSink("", Convert.ToDouble(Capability[4]), first5vIndex, false);
                            }
                        }
                        else
                        {
                            if (lstRequestPDO.SelectedIndex != -1 && mParent.btnAttach2.Content.ToString() == "Stop Port 2" && mParent.cboPort2.SelectedIndex == 1)
                            {
                                PortAsSink("", Convert.ToDouble(Capability[4]), first5vIndex, false);
                            }
                        }
                    }
                }
            }
        }

        private void btnSavePDO_Click(object sender, RoutedEventArgs e)
        {
            mParent.Source1.SavePDO(lstRequestPDO, "");
        }

        /// <summary>
        /// Splits a PDO description on spaces into five tokens: index, type label, fixed or minimum
        /// voltage, maximum voltage and current. The appended space makes sure a fifth, empty token
        /// exists to receive the current. "PDO#1 Fixed: 5V 1.5A" gives 1, Fixed:, 5, empty, 1.5,
        /// and "PDO#3 PPS: (3.3~11)V 3A" gives 3, PPS:, 3.3, 11, 3.
        /// </summary>
        public string[] GetListValue(string strData)
        {
            strData = strData + " ";
            string[] SplistItem;
            SplistItem = strData.Split(' ');
            // The current moves to slot 4 before slot 3 is overwritten with the maximum voltage.
            SplistItem[4] = SplistItem[3].Replace("A", "");
            if (SplistItem[1] == "PPS:")
            {
                string[] SplistItem2;
                SplistItem2 = SplistItem[2].Split('~');
                SplistItem[2] = SplistItem2[0].Replace("(", "");
                SplistItem[3] = SplistItem2[1].Replace(")V", "");
                SplistItem[0] = SplistItem[0].Replace("PDO#", "");
            }
            else
            {
                SplistItem[2] = SplistItem[2].Replace("V", "");
                SplistItem[3] = "";
                SplistItem[0] = SplistItem[0].Replace("PDO#", "");
            }
            return SplistItem;
        }

        private void txtboxAutoStopTest_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            // Handled true discards the typed text, so any input containing a non-digit is
            // dropped.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
