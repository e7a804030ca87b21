/*
 * Defines the steps a sequencer can run, as XML-serializable objects that drive the main window
 * through its dispatcher. The base class holds the window reference, the port choice (0 means the
 * first port and any other value the second), a report ID and an error message. Subclasses
 * override BeginAction to switch tabs and prepare the port, StopAction to detach with the report
 * ID, Validate to check readiness, and GetSequenceObjectDetails to build a text summary. Test
 * steps also expose Start methods that run the tester and set TestOver once that call returns, so
 * the expected order is BeginAction, the matching Start method, then StopAction. The sink step
 * also selects a PDO and applies later PDO/PPS updates, reading the current and the PPS flag from
 * the space-separated description of list items.
 */
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PowerApp.SequencerModules
{
    /// <summary>
    /// XmlSerializer can only write and read a derived type through a SequenceObject reference if
    /// that type is listed in an XmlInclude here, so each new subclass must be added to this list.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectPortAsSource))]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectPortAsSourceEmulator))]

    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectPortAsSink))]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectPortAsSinkEmulator))]

    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectIVCurve))]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectBatteryCycler))]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectPDSinkCapabilities))]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectCableEMarker))]
    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectFivePortSwitch))]


    [System.Xml.Serialization.XmlInclude(typeof(SequenceObjectPause))]
    public class SequenceObject
    {
        /// <summary>
        /// Not serialized, so it is null after deserialization until the window assigns it again;
        /// every override dereferences it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MainWindow main;
        /// <summary>
        /// 0 routes every call to the first port (Sink1, Battery1, IvCurve1, eUSBPortA, Detach1);
        /// any other value routes to the second port.
        /// </summary>
        public int chosenPort;
        /// <summary>
        /// Passed as a string to Detach1/Detach2 and to the IV curve tester.
        /// </summary>
        public int ReportID;
        /// <summary>
        /// Not serialized; Validate overrides reset it to empty and set it only when they return
        /// false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ErrorMsg;
        public string SequenceObjectTitle { get; set; }

        public virtual void BeginAction()
        { 
        }
        public virtual void StopAction()
        {
        }
        /// <summary>
        /// The base returns false without setting ErrorMsg, so a subclass that does not override
        /// Validate is always reported as not ready.
        /// </summary>
        public virtual bool Validate()
        { 
            return false;
        }
        /// <summary>
        /// The base summary is just the full name of the runtime type.
        /// </summary>
        public virtual string GetSequenceObjectDetails()
        {
            return this.GetType().ToString();
        }
    }

    /// <summary>
    /// Battery charge/discharge cycling step; tab index 5 is used both to open the battery tab and
    /// to detach from it.
    /// </summary>
    [Serializable]
    public class SequenceObjectBatteryCycler : SequenceObject
    {
        /// <summary>
        /// Chooses which threshold the summary shows (current or time); every cycle setting is
        /// passed to the battery tester regardless.
        /// </summary>
        public bool bCycleChangeIsCurrent;
        public bool bCycleCountChargeFirst;
        public int CycleHours;
        public int CycleMinutes;
        public int CycleSeconds;
        public int CycleCount;
        public double CycleCurrent;
        /// <summary>
        /// Not serialized, so it is false after loading; BeginAction clears it and the Start
        /// methods set it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool TestOver;
        /// <summary>
        /// Dispatcher.Invoke runs the lambda on the UI thread and blocks until it finishes, so the
        /// tab, the port setup and the test criteria are all in place when BeginAction returns.
        /// </summary>
        public override void BeginAction()
        {
            TestOver = false;
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort1(5);
                    main.SequencerBeginPort1Setup();
                    main.Battery1.SetTestCriteriaValues(bCycleChangeIsCurrent, bCycleCountChargeFirst, CycleHours, CycleMinutes, CycleSeconds, CycleCount, CycleCurrent);
                }));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort2(5);
                    main.SequencerBeginPort2Setup();
                    main.Battery2.SetTestCriteriaValues(bCycleChangeIsCurrent, bCycleCountChargeFirst, CycleHours, CycleMinutes, CycleSeconds, CycleCount, CycleCurrent);
                }));
            }
        }
        /// <summary>
        /// Runs the battery test on the calling thread, not through the dispatcher; TestOver
        /// becomes true only after TestBatterySequencer returns, and stays false if it throws.
        /// </summary>
        public void StartBatteryTestPort1()
        {
            main.Battery1.TestBatterySequencer();
            TestOver = true;
        }
        public void StartBatteryTestPort2()
        {
            main.Battery2.TestBatterySequencer();
            TestOver = true;
        }
        /// <summary>
        /// Detaches the same port and tab (5) that BeginAction opened, passing true and the report
        /// ID.
        /// </summary>
        public override void StopAction()
        {
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach1(true, ReportID.ToString(), 5)));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach2(true, ReportID.ToString(), 5)));
            }
        }
        /// <summary>
        /// For example, time mode with 1h 30m 0s, charge first and 3 cycles gives "Cycle Change :
        /// Time\nTime Threshold : 1h 30m 0s \nBattery Test Sequence : Charge First\nCycles Amount :
        /// 3\n".
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            string _sDetail = "";
            if (bCycleChangeIsCurrent) { 
            _sDetail = _sDetail + "Cycle Change : Current" + "\n" +
                "Current Threshold : " + CycleCurrent.ToString() + "\n";
            }
            else
            {
                _sDetail = _sDetail + "Cycle Change : Time" + "\n" +
                "Time Threshold : " + CycleHours.ToString() + "h " + CycleMinutes.ToString() + "m " + CycleSeconds.ToString() + "s " + "\n";
            }

            if (bCycleCountChargeFirst)
            {
                _sDetail = _sDetail + "Battery Test Sequence : Charge First" + "\n" +
                "Cycles Amount : " + CycleCount.ToString() + "\n";

            }
            else
            {
                _sDetail = _sDetail + "Battery Test Sequence : Drain First" + "\n" +
                "Cycles Amount : " + CycleCount.ToString() + "\n";
            }

            
            return _sDetail;
        }
        /// <summary>
        /// No settings are checked; it always clears ErrorMsg and returns true.
        /// </summary>
        public override bool Validate()
        {
            ErrorMsg = "";
            return true;
        }


    }
    /// <summary>
    /// Cable e-marker step; it acts only when chosenPort is 0.
    /// </summary>
    [Serializable]
    public class SequenceObjectCableEMarker : SequenceObject
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool TestOver;
        /// <summary>
        /// For port 0 it opens tab 8 on the first port and moves the second port to tab 1 before
        /// setup; for any other port only TestOver is reset.
        /// </summary>
        public override void BeginAction()
        {
            TestOver = false;
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort1(8);
                    main.SequencerChangeTabBasedOnTestPort2(1);
                    main.SequencerBeginPort1Setup();
                }));
            }
        }
        /// <summary>
        /// Does not check chosenPort; it always runs the shared cable tester and then sets
        /// TestOver.
        /// </summary>
        public void StartCableEMarkerTest()
        {
            main.cable.TestCableSequencer();
            TestOver = true;
        }
        /// <summary>
        /// Detaches tab 8 only for port 0; for any other port it does nothing.
        /// </summary>
        public override void StopAction()
        {
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach1(true, ReportID.ToString(), 8)));
            }
        }
        /// <summary>
        /// The summary is a fixed note and shows no settings.
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            return "NOTE: You cannot run sequence on this port if Port 2 is running due to conflict";
        }
        public override bool Validate()
        {
            ErrorMsg = "";
            return true;
        }
    }

    /// <summary>
    /// Step that sets the path of an external five-port switch; it has no test phase and keeps the
    /// base no-op StopAction.
    /// </summary>
    [Serializable]
    public class SequenceObjectFivePortSwitch : SequenceObject
    {
        /// <summary>
        /// Not serialized, so it must be set again after loading; the summary reads Equipment.ID
        /// directly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public PowerApp.ExternalEquipment.FivePortSwitch.FivePortSwitchRuntime Equipment;
        public int SwitchPort;
        /// <summary>
        /// Switches the path only when the equipment reports itself connected at that moment;
        /// otherwise the step silently does nothing.
        /// </summary>
        public override void BeginAction()
        {
            main.Dispatcher.Invoke(new Action(() => {
                if (Equipment.GetEquipmentConnectionStatus())
                {
                    Equipment.SwitchPath(SwitchPort);
                }
            }));
        }
        
        
        public override string GetSequenceObjectDetails()
        {
            return "Five Port Switch Equipment ID : " + Equipment.ID.ToString() + "\n" + "Port Selection : " + SwitchPort.ToString() + "\n";
        }
        /// <summary>
        /// First checks that the equipment is in the connected-tools list, then searches that list
        /// for the same instance, the object casts forcing a reference comparison. It returns true
        /// only if that instance reports a live connection; otherwise ErrorMsg says whether the
        /// switch was missing from the list or present but not connected.
        /// </summary>
        public override bool Validate()
        {
            ErrorMsg = "";
            if (main.ListOfEquipmentsConnected.Contains(Equipment))
            {
                foreach(var equip in main.ListOfEquipmentsConnected)
                {
                    if ((object)equip == (object)Equipment)
                    {
                        if (equip.GetEquipmentConnectionStatus())
                        {
                            return true;
                        }
                    }
                }
                ErrorMsg = "Switch Equipment is not connected in the 3rd party tools list";
                return false;
            }
            else
            {
                ErrorMsg = "Switch Equipment is not found in the 3rd party tools list";
                return false;
            }
            
        }
    }

    /// <summary>
    /// IV curve step on tab 2; the first argument to SequencerSetIVCurveGUI is the port index, 0 or
    /// 1.
    /// </summary>
    [Serializable]
    public class SequenceObjectIVCurve : SequenceObject
    {
        /// <summary>
        /// Kept as text: BeginAction parses it with double.Parse in the current culture, which
        /// throws FormatException on non-numeric text, while the tester receives the raw string.
        /// </summary>
        public string OCPTrigger;
        public double FastStep, SlowStep, Delay;
        [System.Xml.Serialization.XmlIgnore]
        public bool TestOver;
        public override void BeginAction()
        {
            TestOver = false;
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort1(2);
                    main.SequencerBeginPort1Setup();
                    main.SequencerSetIVCurveGUI(0, FastStep, SlowStep, Delay, double.Parse(OCPTrigger));
                }));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort2(2);
                    main.SequencerBeginPort2Setup();
                    main.SequencerSetIVCurveGUI(1, FastStep, SlowStep, Delay, double.Parse(OCPTrigger));
                }));
            }
        }
        /// <summary>
        /// Uses the port argument rather than chosenPort, so the caller chooses which sink fetches
        /// the DUT PDOs.
        /// </summary>
        public void GetDutPDO(int port)
        {
            if(port == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.Sink1.GetDutPDO(ControllerPort.eUSBPortA);
                }));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.Sink2.GetDutPDO(ControllerPort.eUSBPortB);
                }));
            }
        }
        /// <summary>
        /// Runs on the calling thread with the first port's stored curve points and sets TestOver
        /// after the tester returns.
        /// </summary>
        public void StartIVCurveTestPort1()
        {
            main.IvCurve1.TestIVCurveSequencer(ControllerPort.eUSBPortA,main.ivCurvePointsPort1, FastStep, SlowStep, Delay,OCPTrigger,ReportID.ToString());
            TestOver = true;
        }
        /// <summary>
        /// Same as the first-port variant, but with the second port's points and eUSBPortB.
        /// </summary>
        public void StartIVCurveTestPort2()
        {
            main.IvCurve2.TestIVCurveSequencer(ControllerPort.eUSBPortB, main.ivCurvePointsPort2, FastStep, SlowStep, Delay,OCPTrigger,ReportID.ToString());
            TestOver = true;
        }


        /// <summary>
        /// For example, OCP "3", steps 0.1 and 0.01 and delay 0.5 produce four labelled lines in
        /// that order.
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            string _sDetail = "Starting OCP : " + OCPTrigger + "\n" +
                "IV Curve Fast Step : " + FastStep.ToString() + "\n" +
                "IV Curve Slow Step : " + SlowStep.ToString() + "\n" +
                "IV Curve Delay : " + Delay.ToString() + "\n";

           
            return _sDetail;
        }
        public override bool Validate()
        {
            ErrorMsg = "";
            return true;
        }
        /// <summary>
        /// Detaches tab 2 on the chosen port with the report ID.
        /// </summary>
        public override void StopAction()
        {
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach1(true, ReportID.ToString(), 2)));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach2(true, ReportID.ToString(), 2)));
            }
        }
    }
    /// <summary>
    /// PD sink capabilities step on tab 4.
    /// </summary>
    [Serializable]
    public class SequenceObjectPDSinkCapabilities : SequenceObject
    {
        /// <summary>
        /// Items carry an isChecked flag; the full list goes to the GUI, while the summary lists
        /// only the checked items and throws if the list is null.
        /// </summary>
        public List<listBoxItem> selectedPDSinkCaps;
        public double Delay;
        [System.Xml.Serialization.XmlIgnore]
        public bool TestOver;
        public override void BeginAction()
        {
            TestOver = false;
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort1(4);
                    main.SequencerBeginPort1Setup();
                    // Index 0 selects the first port's sink capability GUI; the second branch
                    // passes 1.
                    main.SequencerSetPDSinkCapGUI(0, selectedPDSinkCaps, Delay);
                }));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() =>
                {
                    main.SequencerChangeTabBasedOnTestPort2(4);
                    main.SequencerBeginPort2Setup();
                    main.SequencerSetPDSinkCapGUI(1, selectedPDSinkCaps, Delay);
                }));
            }
        }
        public override void StopAction()
        {
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach1(true, ReportID.ToString(), 4)));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach2(true, ReportID.ToString(), 4)));
            }
        }

        /// <summary>
        /// Delay is formatted with at most two decimals, for example 2.5 gives "2.5", 3 gives "3"
        /// and 1.234 gives "1.23".
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            string _sDetail = "Delay: " + Delay.ToString("0.##") + " seconds " +
                            "\nSelected PD Sink Caps: \n";

            foreach(var sinkcap in selectedPDSinkCaps)
            {
                if (sinkcap.isChecked)
                {
                    _sDetail = _sDetail + sinkcap.Description + "\n";
                }
            }

            return _sDetail;
        }

        /// <summary>
        /// Calls TestSinkCap1 with null, false, null on the shared sinkcap object, then marks the
        /// test over.
        /// </summary>
        public void StartPDSinkCapabilitiesTestPort1()
        {
            main.sinkcap.TestSinkCap1(null, false, null);
            TestOver = true;
        }

        /// <summary>
        /// Same as the first-port variant but calls TestSinkCap2.
        /// </summary>
        public void StartPDSinkCapabilitiesTestPort2()
        {
            main.sinkcap.TestSinkCap2(null, false, null);
            TestOver = true;
        }

        /// <summary>
        /// Always valid; ErrorMsg is cleared.
        /// </summary>
        public override bool Validate()
        {
            ErrorMsg = "";
            return true;
        }
    }
    /// <summary>
    /// Step that makes a port act as a sink: it picks a PDO from the sink's request list, then may
    /// switch to other PDOs or PPS voltages through UpdatePDOPPS.
    /// </summary>
    [Serializable]
    public class SequenceObjectPortAsSink : SequenceObject
    {
        /// <summary>
        /// 1-based position in the sink's request list; it must be at least 1 for RunSink to select
        /// an item.
        /// </summary>
        public int PDOChoice;
        public string PPS;
        /// <summary>
        /// Only shown in the summary within this class.
        /// </summary>
        public int TimeoutDuration;
        public double PreferredVBUSCurrent;
        /// <summary>
        /// Later updates to apply; the summary reads Count, so this must not be null.
        /// </summary>
        public List<UpdatePDOPPS> updatePDOPPSList;
        /// <summary>
        /// Private, so XmlSerializer skips it. It is -1 after BeginAction until RunSink stores the
        /// list index it chose, and CanUpdatePDOPPS refuses every update while it is -1.
        /// </summary>
        private int _SinkPDOListIndexSelected;
        public override void BeginAction()
        {
            _SinkPDOListIndexSelected = -1;
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort1(1);
                    main.SequencerBeginPort1Setup();
                }));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => {
                    main.SequencerChangeTabBasedOnTestPort2(1);
                    main.SequencerBeginPort2Setup();
                }));
            }
        }

        /// <summary>
        /// Reads the list box on the UI thread through Invoke&lt;bool&gt; and returns true when the
        /// chosen sink has at least one PDO to request.
        /// </summary>
        public bool CheckIfThereIsPDO()
        {
            return main.Dispatcher.Invoke(new Func<bool>(() => {
                if(this.chosenPort == 0)
                {
                    if (main.Sink1.lstRequestPDO.Items.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (main.Sink2.lstRequestPDO.Items.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }));
        }
        /// <summary>
        /// Asks the chosen port's sink to fetch the DUT's PDOs on the UI thread; it returns
        /// nothing, and CheckIfThereIsPDO reports whether the list has items.
        /// </summary>
        public void AttemptToGetDUTPDO()
        {
            main.Dispatcher.Invoke(new Action(() => {
                if (this.chosenPort == 0)
                {
                 
                       main.Sink1.GetDutPDO(ControllerPort.eUSBPortA);
                    
                }
                else
                {
                
                       main.Sink2.GetDutPDO(ControllerPort.eUSBPortB);
                    
                }
            }));
        }
        /// <summary>
        /// Selects the PDO, starts the sink with the current read from that PDO and then sets the
        /// preferred VBUS current slider, all inside one UI-thread call per port.
        /// </summary>
        public void RunSink()
        {
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => {
                    // PDOChoice is 1-based. When the list holds fewer PDOs than requested, the
                    // first PDO is chosen instead, and the number of the selected PDO is passed on
                    // to PortAsSink below.
                    if (main.Sink1.lstRequestPDO.Items.Count < PDOChoice)
                    {
                        main.Sink1.lstRequestPDO.SelectedIndex = 0;
                    }
                    else
                    {
                        main.Sink1.lstRequestPDO.SelectedIndex = PDOChoice - 1;
                    }
                    _SinkPDOListIndexSelected = main.Sink1.lstRequestPDO.SelectedIndex;

                    // The selected item must be a listBoxItem whose Description has at least four
                    // space-separated words. The fourth word, with "A" removed, is the current, so
                    // "3.00A" there gives 3.0, parsed in the current culture.
                    listBoxItem litem = main.Sink1.lstRequestPDO.SelectedItem as listBoxItem;
                    string[] param = litem.Description.Split(' ');
                    double currentValue = Convert.ToDouble(param[3].Replace("A", ""));

                    // For example, PDOChoice 2 with four items selects index 1 and passes PDO
                    // number 2.
                    main.Sink1.PortAsSink(this.PPS, currentValue, _SinkPDOListIndexSelected + 1, true, PowerApp.TestCase.ManualSink.SinkRunType.Standard);
                    main.sldSetVbusCurrent1.Value = PreferredVBUSCurrent;
                }));
            }
            else
            {
                // Same selection and start sequence as the first port, using Sink2 and its slider.
                main.Dispatcher.Invoke(new Action(() => {
                    if (main.Sink2.lstRequestPDO.Items.Count < PDOChoice)
                    {
                        main.Sink2.lstRequestPDO.SelectedIndex = 0;
                    }
                    else
                    {
                        main.Sink2.lstRequestPDO.SelectedIndex = PDOChoice - 1;
                    }
                    _SinkPDOListIndexSelected = main.Sink2.lstRequestPDO.SelectedIndex;

                    listBoxItem litem = main.Sink2.lstRequestPDO.SelectedItem as listBoxItem;
                    string[] param = litem.Description.Split(' ');
                    double currentValue = Convert.ToDouble(param[3].Replace("A", ""));

                    main.Sink2.PortAsSink(this.PPS, currentValue, _SinkPDOListIndexSelected + 1, true, PowerApp.TestCase.ManualSink.SinkRunType.Standard);
                    main.sldSetVbusCurrent2.Value = PreferredVBUSCurrent;
                }));
            }
        
        }

        /// <summary>
        /// Allows an update only after RunSink has chosen a PDO, and only when the new PDO number
        /// is within 1..Count and is the same kind as that PDO. A PDO counts as PPS when "PPS"
        /// appears in the second word of its description. It also sets the list selection back to
        /// the PDO RunSink chose.
        /// </summary>
        public bool CanUpdatePDOPPS(UpdatePDOPPS updateSequence)
        {
            return main.Dispatcher.Invoke(new Func<bool>(() =>
            {
                // Comparisons always use the PDO chosen by RunSink; UpdatePDOPPS does not change
                // this index.
                if (_SinkPDOListIndexSelected == -1)
                {
                   return false;
                }

                bool bWasPPS = false;
                if (this.chosenPort == 0)
                {
                    main.Sink1.lstRequestPDO.SelectedIndex = _SinkPDOListIndexSelected;
                    listBoxItem litem = main.Sink1.lstRequestPDO.SelectedItem as listBoxItem;
                    string[] param = litem.Description.Split(' ');
                    if (param[1].IndexOf("PPS") >= 0)
                    {
                        bWasPPS = true;
                    }

                    // Example: with RunSink on PPS PDO 4 of 5, PDOChoice 5 (PPS) gives true,
                    // PDOChoice 2 (fixed) gives false, and 0 or 6 gives false.
                    if(updateSequence.PDOChoice > main.Sink1.lstRequestPDO.Items.Count || updateSequence.PDOChoice <= 0)
                    {
                        return false;
                    }

                    litem = main.Sink1.lstRequestPDO.Items[updateSequence.PDOChoice - 1] as listBoxItem;
                    param = litem.Description.Split(' ');

                    if (bWasPPS == true)
                    {
                        if (param[1].IndexOf("PPS") >= 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (param[1].IndexOf("PPS") == -1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Mirrors the first-port check on Sink2's list.
                    main.Sink2.lstRequestPDO.SelectedIndex = _SinkPDOListIndexSelected;
                    listBoxItem litem = main.Sink2.lstRequestPDO.SelectedItem as listBoxItem;
                    string[] param = litem.Description.Split(' ');
                    if (param[1].IndexOf("PPS") >= 0)
                    {
                        bWasPPS = true;
                    }

                    if (updateSequence.PDOChoice > main.Sink2.lstRequestPDO.Items.Count || updateSequence.PDOChoice <= 0)
                    {
                        return false;
                    }

                    litem = main.Sink2.lstRequestPDO.Items[updateSequence.PDOChoice - 1] as listBoxItem;
                    param = litem.Description.Split(' ');

                    if (bWasPPS == true)
                    {
                        if (param[1].IndexOf("PPS") >= 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (param[1].IndexOf("PPS") == -1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

        }));
        }

        /// <summary>
        /// Does no range check of its own; it expects CanUpdatePDOPPS to have returned true for the
        /// same update, since an out-of-range PDOChoice leaves SelectedItem null.
        /// </summary>
        public void UpdatePDOPPS(UpdatePDOPPS updateSequence)
        {
            main.Dispatcher.Invoke(new Action(() => {
                if (this.chosenPort == 0)
                {
                    main.Sink1.lstRequestPDO.SelectedIndex = updateSequence.PDOChoice - 1;
                    listBoxItem litem = main.Sink1.lstRequestPDO.SelectedItem as listBoxItem;
                    string[] param = litem.Description.Split(' ');
                    double currentValue = Convert.ToDouble(param[3].Replace("A", ""));

                    // A PPS PDO is reprogrammed with a direct request message; a fixed PDO goes
                    // through PortAsSink again with an empty PPS string.
                    if (param[1].IndexOf("PPS") >= 0)
                    {
                        RequestMessage request = new RequestMessage(false);
                        // The current is sent in 50 mA units and the voltage in 20 mV units,
                        // truncated by the uint cast; for example 3.0 A gives 60 and a PPSVoltage
                        // of "5.5" gives 275.
                        request.AddProgramRequestDataObj((uint)((currentValue * 1000) / 50), (uint)((Convert.ToDouble(updateSequence.PPSVoltage) * 1000) / 20), (uint)updateSequence.PDOChoice, false, false, false, false, false);
                        main.C2.SendPdoRequestMessage(request, ControllerPort.eUSBPortA);

                        // After sending the request, the new voltage, current and PDO number are
                        // stored in the sink's auto-request values, then the preferred current
                        // slider is set.
                        main.Sink1.SetAutoRequestPPSValues(updateSequence.PPSVoltage, currentValue, updateSequence.PDOChoice);
                        main.sldSetVbusCurrent1.Value = updateSequence.PreferredVbusCurrent;
                    }
                    else
                    {
                        main.Sink1.PortAsSink("", currentValue, updateSequence.PDOChoice, true, PowerApp.TestCase.ManualSink.SinkRunType.Standard);
                        main.sldSetVbusCurrent1.Value = updateSequence.PreferredVbusCurrent;
                    }
                }
                else
                {
                    // Second-port copy of the same logic, sending the request on eUSBPortB.
                    main.Sink2.lstRequestPDO.SelectedIndex = updateSequence.PDOChoice - 1;
                    listBoxItem litem = main.Sink2.lstRequestPDO.SelectedItem as listBoxItem;
                    string[] param = litem.Description.Split(' ');
                    double currentValue = Convert.ToDouble(param[3].Replace("A", ""));
                    if (param[1].IndexOf("PPS") >= 0)
                    {
                        RequestMessage request = new RequestMessage(false);
                        request.AddProgramRequestDataObj((uint)((currentValue * 1000) / 50), (uint)((Convert.ToDouble(updateSequence.PPSVoltage) * 1000) / 20), (uint)updateSequence.PDOChoice, false, false, false, false, false);
                        main.C2.SendPdoRequestMessage(request, ControllerPort.eUSBPortB);

                        main.Sink2.SetAutoRequestPPSValues(updateSequence.PPSVoltage, currentValue, updateSequence.PDOChoice);
                        main.sldSetVbusCurrent2.Value = updateSequence.PreferredVbusCurrent;
                    }
                    else
                    {
                        main.Sink2.PortAsSink("", currentValue, updateSequence.PDOChoice, true, PowerApp.TestCase.ManualSink.SinkRunType.Standard);
                        main.sldSetVbusCurrent2.Value = updateSequence.PreferredVbusCurrent;
                    }
                }
            }));

        }
        /// <summary>
        /// Detaches tab 1 on the chosen port with the report ID.
        /// </summary>
        public override void StopAction()
        {
            if (this.chosenPort == 0)
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach1(true, ReportID.ToString(), 1)));
            }
            else
            {
                main.Dispatcher.Invoke(new Action(() => main.Detach2(true, ReportID.ToString(), 1)));
            }
        }
        /// <summary>
        /// The update lines are built first, then the main settings are put in front of them. For
        /// example, PDOChoice 2, PPS "9", timeout 10, current 1.5 and one update {3, 5 min, 2 A,
        /// "9"} give "PDO Choice : 2\nPPS value : 9\nTimeout Duration (mins) : 10\nPreferred VBUS
        /// Current (A) : 1.5\nAdditional Update PDO/PPS sequence: \n1) Update to PDO#3 for 5 min(s)
        /// at 2A. PPS V: 9\n".
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            string _sDetail = "";
            if (this.updatePDOPPSList.Count > 0)
            {
                _sDetail = "Additional Update PDO/PPS sequence: \n";
                for (int ctr = 0; ctr < this.updatePDOPPSList.Count; ctr++)
                {
                    _sDetail = _sDetail + (ctr + 1).ToString() + ") Update to PDO#" +
                        this.updatePDOPPSList[ctr].PDOChoice.ToString() +
                        " for " + this.updatePDOPPSList[ctr].TimeDuration.ToString() + " min(s) at " + this.updatePDOPPSList[ctr].PreferredVbusCurrent.ToString() + "A. PPS V: " +
                        this.updatePDOPPSList[ctr].PPSVoltage + "\n";
                }
            }
            _sDetail = "PDO Choice : " + PDOChoice.ToString() + "\n" +
                "PPS value : " + this.PPS + "\n" +
                "Timeout Duration (mins) : " + TimeoutDuration.ToString() + "\n" +
                "Preferred VBUS Current (A) : " + PreferredVBUSCurrent.ToString() + "\n" + _sDetail;
            return _sDetail;
        }
        /// <summary>
        /// No settings are checked here; it always clears ErrorMsg and returns true.
        /// </summary>
        public override bool Validate()
        {
            ErrorMsg = "";
            return true;
        }
    }
}
