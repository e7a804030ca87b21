/*
 * Defines three sequencer steps that drive a port of the main window either as an emulated sink or
 * as a source, each marshalling its UI and controller calls onto the window's dispatcher. The sink
 * emulator works in stages that share state through its fields. BeginAction prepares the port and
 * asks for the attached device's source capabilities, and GetDUTSourceData polls until they arrive
 * and parses the fixed supplies into SourcePDOList. StartRunSink attaches the port and matches
 * that list against SinkPDOs into EligiblePDOs, which the switch and update methods then request
 * from. StopAction sets the stop flag that ends polling and detaches the port. The two source
 * steps build capabilities from a file or an emulated device table and start a 3-second timer.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using PowerApp.SequencerModules;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
using USB_PDModule;
using Microsoft.Win32;
using System.Threading;

namespace PowerApp.SequencerModules
{
    #region SequenceObject for Port1/Port2 as Sink
    /// <summary>
    /// Runs the chosen port as an emulated sink; a chosenPort of 0 selects port 1, and any other
    /// value selects port 2.
    /// </summary>
    [Serializable]
    public class SequenceObjectPortAsSinkEmulator : SequenceObject
    {
        /// <summary>
        /// One-based index into EligiblePDOs; valid values run from 1 to EligiblePDOs.Count.
        /// </summary>
        public int PDOChoice;
        public int TimeoutDuration;
        /// <summary>
        /// Upper bound on the load current; SendReqMsg uses it only when it is not above the
        /// selected PDO's current.
        /// </summary>
        public double PreferredVBUSCurrent;
        public string DeviceName;
       
        

        /// <summary>
        /// Fields marked XmlIgnore hold runtime data and are left out of XML serialization. Public
        /// fields without the mark, such as PDOChoice and updatePDOPPSList, are written.
        /// </summary>
        [XmlIgnore]
        public List<PowerApp.EmulatorModules.HTML_TableValues> AcceptedPDOs;
        [XmlIgnore]
        public List<PsTestSelection> SinkPDOs;
        [XmlIgnore]
        public SinkCapability SinkCaps;
        [XmlIgnore]
        public VendorDefinedMessage VDM;

        /// <summary>
        /// Starts true and is cleared by BeginAction; StopAction sets it again, which ends the
        /// polling loop in GetDUTSourceData.
        /// </summary>
        [XmlIgnore]
        public bool bTestStopConditionReached = true;
        /// <summary>
        /// Filled by StartRunSink, so the switch and update methods rely on that call having run
        /// first. CanUpdatePDOPPS returns false while it is still null.
        /// </summary>
        [XmlIgnore]
        private List<PsTestSelection> EligiblePDOs; // To get a filtered PDO list to match the dut caps.

        /// <summary>
        /// Fixed-supply PDOs parsed from the attached device's source capabilities; BeginAction
        /// resets it to null and GetDUTSourceData sets it.
        /// </summary>
        [XmlIgnore]
        public List<PsTestSelection> SourcePDOList;

        //Additional Update PDO
        public List<UpdatePDOPPS> updatePDOPPSList;

        public override void BeginAction()
        {       
            // Data from a previous run and the stop flag are cleared before port setup, so a stale
            // list cannot be reused.
            SourcePDOList = null;

            this.bTestStopConditionReached = false;

            // Port setup runs synchronously on the window's dispatcher thread. The sink step
            // passes 1 to the tab switch, where the source steps pass 0.
            if (chosenPort == 0)
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.SequencerChangeTabBasedOnTestPort1(1);
                    main.SequencerBeginPort1Setup();
                    main.GetDutSourceCapabilityPort1();
                }));
            }
            else
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.SequencerChangeTabBasedOnTestPort2(1);
                    main.SequencerBeginPort2Setup();
                    main.GetDutSourceCapabilityPort2();
                }));
            }
        }

        /// <summary>
        /// Blocks the calling thread while it waits for the device's capabilities.
        /// </summary>
        public void GetDUTSourceData(ControllerPort port)
        {
            PDMessage AttachedSrcCaps = null;
            if (port == ControllerPort.PORT_1)
            {
                AttachedSrcCaps = main.DutCaps_SourcePort1();
                // Polls once a second until capabilities arrive. The loop also exits once
                // StopAction sets the stop flag, and the check after the loops then returns,
                // leaving SourcePDOList null as BeginAction set it.
                while (AttachedSrcCaps == null)
                {
                    if (bTestStopConditionReached)
                        break;

                    AttachedSrcCaps = main.DutCaps_SourcePort1();
                    Thread.Sleep(1000);
                }
            }
            else
            {
                AttachedSrcCaps = main.DutCaps_SourcePort2();
                while (AttachedSrcCaps == null)
                {
                    if (bTestStopConditionReached)
                        break;

                    AttachedSrcCaps = main.DutCaps_SourcePort2();
                    Thread.Sleep(1000);
                }
            }

            if (bTestStopConditionReached)
                return; // User already pressed stop, just return;      

            //Use this helper to extract PDO from the message                                                  
            Rev3Helper reportHelper = new Rev3Helper();
            List<PsTestSelection> srcPdoList = reportHelper.GetPDOList_SrcPkt(new List<PDMessage> { AttachedSrcCaps });

            srcPdoList = new List<PsTestSelection>();
            // MsgDesc is split on ';' into one text entry per PDO. The loop stops before the last
            // split element and skips entries containing "PPS". PsIndex comes from the entry's
            // position, so a skipped PPS entry leaves a gap in the numbering.
            string[] PdoTable = AttachedSrcCaps.MsgDesc.Split(';');
                        
            PdoTable[0] = " " + PdoTable[0];
            for (int i = 0; i < PdoTable.GetUpperBound(0); i++)
            {
                if (PdoTable[i].IndexOf("PPS") >= 0)
                    continue;

                PsTestSelection ps = new PsTestSelection(i + 1, true);
                ps.PsIndex = i + 1;
                // An entry such as "FS: 9V 3A" becomes "9V 3A" after trimming and removing the
                // prefix, then splits into "9V" and "3A", giving Voltage 9 and Current 3. Text
                // that does not fit this shape makes double.Parse throw.
                string[] list = PdoTable[i].Trim().Replace("FS: ","").Split(' ');

                ps.Voltage = double.Parse(list[0].Replace("V", ""));
                ps.Current = double.Parse(list[1].Replace("A", ""));
                ps.supplytype = PowerSupplyType.FixedSupply;

                // Add to the list of DUT PDOs.
                srcPdoList.Add(ps);
            }

            SourcePDOList = srcPdoList;
        }

        public void StartRunSink()
        {
            // Needs SourcePDOList from GetDUTSourceData and SinkPDOs set beforehand, because
            // FinalPDOs iterates over both.
            if(chosenPort == 0)
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.IsAttach1 = true;
                    main.C2.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT_1);
                    // The half-second pauses space out the mode change, sink capability, attach
                    // and response setup. They run inside the dispatcher call, so the UI thread
                    // waits about 1.5 s.
                    System.Threading.Thread.Sleep(500);
                    main.C2.SetSinkCapability(SinkCaps, ControllerPort.PORT_1); // Getting the last instance of sink caps output from UI for port 1
                    System.Threading.Thread.Sleep(500);
                    main.C2.Attach(ControllerPort.PORT_1);
                    System.Threading.Thread.Sleep(500);
                    main.C2.SetVendorDefinedMessageResponse(VDM_CMD.ATTENTION, VDM, SOP_TYPE.SOP, ControllerPort.PORT_1);
                }));

                // Now this function will take the PDO source list and override with the DUT caps. May 2022
                List<PsTestSelection> SourcePdos = FinalPDOs(SourcePDOList, SinkPDOs);

                // Saving the Source PDO as an intermediate to modify the Sink PDO.
                EligiblePDOs = SourcePdos;
            }
            else
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.IsAttach2 = true;
                    main.C2.SetControllerMode(ControllerMode.SINK, ControllerPort.PORT_2);
                    System.Threading.Thread.Sleep(500);
                    main.C2.SetSinkCapability(SinkCaps, ControllerPort.PORT_2); // Getting the last instance of sink caps output from UI for port 2
                    System.Threading.Thread.Sleep(500);
                    main.C2.Attach(ControllerPort.PORT_2);
                    System.Threading.Thread.Sleep(500);
                    main.C2.SetVendorDefinedMessageResponse(VDM_CMD.ATTENTION, VDM, SOP_TYPE.SOP, ControllerPort.PORT_2);
                }));

                // Now this function will take the PDO source list and override with the DUT caps. May 2022
                List<PsTestSelection> SourcePdos = FinalPDOs(SourcePDOList, SinkPDOs);

                // Saving the Source PDO as an intermediate to modify the Sink PDO.
                EligiblePDOs = SourcePdos;
            }
        }

        /// <summary>
        /// The default of -1 means no override, and PreferredVBUSCurrent is used; any other value
        /// replaces it. The chosen current applies only if it does not exceed the PDO's current.
        /// For example, a 3 A PDO with 2 A preferred sets 2 A, and with 5 A preferred it sets 3 A.
        /// </summary>
        public void SendReqMsg(PsTestSelection ps, ControllerPort port, double UpdatePDOPPSVBusCurrent = -1)
        {
            double current = ps.Current;

            if (UpdatePDOPPSVBusCurrent == -1)
            {
                if (PreferredVBUSCurrent <= ps.Current)
                {
                    current = PreferredVBUSCurrent;
                }
            }
            else
            {
                if (UpdatePDOPPSVBusCurrent <= ps.Current)
                {
                    current = UpdatePDOPPSVBusCurrent;
                }
            }

            if (port == ControllerPort.PORT_1)
            {
                // PortAsSink gets the PDO's full current and index, while the electronic load is
                // set to the clamped current.
                main.Sink1.PortAsSink("", ps.Current, ps.PsIndex, false, PowerApp.TestCase.ManualSink.SinkRunType.Standard);
                main.SetEloadCurrent(ControllerPort.PORT_1, current);
            }
            else
            {
                main.Sink2.PortAsSink("", ps.Current, ps.PsIndex, false, PowerApp.TestCase.ManualSink.SinkRunType.Standard);
                main.SetEloadCurrent(ControllerPort.PORT_2, current);
            }
        }

        /// <summary>
        /// With three eligible PDOs, only choices 1, 2 or 3 return true.
        /// </summary>
        public bool CanSwitchPDO()
        {
            // PDOChoice is one-based, so a choice equal to Count selects the last PDO.
            if (PDOChoice > EligiblePDOs.Count || PDOChoice <= 0 || EligiblePDOs.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An in-range PDOChoice requests that entry. Any other value, including zero or a negative
        /// number, falls back to the last eligible PDO.
        /// </summary>
        public void SwitchToEligiblePDO()
        {
            if (PDOChoice <= EligiblePDOs.Count && PDOChoice > 0)
            {
                PsTestSelection ps = EligiblePDOs[PDOChoice - 1];

                if (chosenPort == 0)
                {
                    SendReqMsg(ps, ControllerPort.PORT_1); // June 2022, preferred VBUS current guard.
                }
                else 
                {
                    SendReqMsg(ps, ControllerPort.PORT_2);
                }
            }
            else
            {   // If UI is entered a value which is unavailable HIGHER than the available PDOs, 
                // it will entered the top one of the max current follows by actual source limit.
                PsTestSelection ps = EligiblePDOs[EligiblePDOs.Count - 1];

                if (chosenPort == 0)
                {
                    SendReqMsg(ps, ControllerPort.PORT_1); // June 2022,  PreferredVBUSCurrent VBUS cannot exceed the max current of the source
                }
                else
                {
                    SendReqMsg(ps, ControllerPort.PORT_2);
                }
            }
        }

        /// <summary>
        /// Matches each entry of the second list against the fixed supplies of the first list. The
        /// result is ordered by the second list, and an entry that falls inside several windows is
        /// added once per match. Each match takes its voltage and supply type from the second list,
        /// PsIndex from the first list, and the smaller of the two currents.
        /// </summary>
        private List<PsTestSelection> FinalPDOs(List<PsTestSelection> srcPdoList, List<PsTestSelection> srcCapsList_DUT)
        {
            
            List<PsTestSelection> srcPdoList_Final = new List<PsTestSelection>();

            for (int j = 0; j < srcCapsList_DUT.Count; j++)
            {
                for (int i = 0; i < srcPdoList.Count; i++)
                {
                    // The window is ±5% and strict at both ends; for a 9 V entry it runs from 8.55
                    // V to 9.45 V, so 9 V matches and 9.45 V does not.
                    double min = srcPdoList[i].Voltage - (srcPdoList[i].Voltage * 0.05);
                    double max = srcPdoList[i].Voltage + (srcPdoList[i].Voltage * 0.05);

                    if (srcPdoList[i].supplytype == PowerSupplyType.FixedSupply
                        && (min < srcCapsList_DUT[j].Voltage && srcCapsList_DUT[j].Voltage < max))
                    {
                        PsTestSelection tempSelectPDO = new PsTestSelection(i, true);
                        tempSelectPDO.PsIndex = srcPdoList[i].PsIndex;
                        tempSelectPDO.supplytype = srcCapsList_DUT[j].supplytype;
                        tempSelectPDO.Voltage = srcCapsList_DUT[j].Voltage;
                        tempSelectPDO.Current = srcCapsList_DUT[j].Current;
                        
                        // that mean source current > dut current = update it
                        if (tempSelectPDO.Current > srcPdoList[i].Current)
                        {
                            // For example, a 5 A entry matched against a 3 A supply ends up with 3
                            // A.
                            tempSelectPDO.Current = srcPdoList[i].Current;
                        }

                        srcPdoList_Final.Add(tempSelectPDO);
                    }
                }
            }

            return srcPdoList_Final;
        }

        /// <summary>
        /// Evaluated on the dispatcher thread; returns false when EligiblePDOs is null or empty, or
        /// when the update's one-based PDOChoice falls outside 1 to Count.
        /// </summary>
        public bool CanUpdatePDOPPS(UpdatePDOPPS updateSequence)
        {
            return main.Dispatcher.Invoke<bool>((() =>
            {
                if (EligiblePDOs == null)
                {
                    return false;
                }
                else if (EligiblePDOs.Count == 0)
                {
                    return false;
                }
                else if(updateSequence.PDOChoice <= 0 || updateSequence.PDOChoice > EligiblePDOs.Count)
                {
                    return false;
                }

                return true;
            }));
        }

        /// <summary>
        /// Does no range check of its own, so it depends on CanUpdatePDOPPS having returned true
        /// for the same update. The update's PreferredVbusCurrent replaces the step's default in
        /// SendReqMsg.
        /// </summary>
        public void UpdatePDOPPS(UpdatePDOPPS updateSequence)
        {
            main.Dispatcher.Invoke((() =>
            {
                if (chosenPort == 0)
                {
                    PsTestSelection ps = EligiblePDOs[updateSequence.PDOChoice - 1];
                    SendReqMsg(ps, ControllerPort.PORT_1, updateSequence.PreferredVbusCurrent); // June 2022, preferred VBUS current guard.
                }
                else
                {
                    PsTestSelection ps = EligiblePDOs[updateSequence.PDOChoice - 1];
                    SendReqMsg(ps, ControllerPort.PORT_2, updateSequence.PreferredVbusCurrent);
                }
            }));
        }

        public override void StopAction()
        {
            // The flag is set before the detach, so a running GetDUTSourceData poll exits at its
            // next check.
            this.bTestStopConditionReached = true;

            if (chosenPort == 0)
            {
                main.Dispatcher.Invoke((() => 
                    main.Detach1(bStopSequence: true, reportID: this.ReportID.ToString(), nInputType: 1))); // Using test stop for final checking, so pass true to result checking as required.
            }
            else
            {
                main.Dispatcher.Invoke((() => 
                    main.Detach2(bStopSequence: true, reportID: this.ReportID.ToString(), nInputType: 1))); // Using test stop for final checking, so pass true to result checking as required.
            }
        }

        /// <summary>
        /// PDOs are numbered by their position in AcceptedPDOs. Entries of other supply types print
        /// nothing but still advance the number, so the numbers match the device table.
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            int n = 1;
            string pdoTable = "";
            foreach (PowerApp.EmulatorModules.HTML_TableValues pdo in AcceptedPDOs)
            {
                if(pdo.PowerSupplyType == PowerSupplyType.FixedSupply)
                    pdoTable += "PDO#" + n.ToString() + ": " + pdo.Voltage.ToString() + "V " + pdo.Current.ToString() + "A\n";

                if (pdo.PowerSupplyType == PowerSupplyType.PPS)
                    pdoTable += "PDO#" + n.ToString() + ": (" + pdo.MinVoltage.ToString() + " ~ " + pdo.MaxVoltage.ToString() + ")V " + pdo.Current.ToString() + "A\n";
                
                n++;
            }

            string AdditionalUpdatePDO = "";
            // An empty update list adds nothing to the description.
            if (this.updatePDOPPSList.Count > 0)
            {
                AdditionalUpdatePDO = "Additional Update PDO/PPS sequence: \n";

                for (int i = 0; i < this.updatePDOPPSList.Count; i++)
                {
                    AdditionalUpdatePDO += (i+1) + ") Update to "
                        + "PDO#" + this.updatePDOPPSList[i].PDOChoice + " for " 
                        + this.updatePDOPPSList[i].TimeDuration + " min(s) at " 
                        + this.updatePDOPPSList[i].PreferredVbusCurrent + "A";
                }
            }

            string descStr = "Emulated Device Selected : " + DeviceName + "\n"
                            + "PD Source Caps: \n" + pdoTable
                            + "PDO Choice : " + this.PDOChoice + "\n"
                            + "Timeout Duration (mins) : " + this.TimeoutDuration + "\n"
                            + "Preferred VBUS Current (A) : " + this.PreferredVBUSCurrent + "\n"
                            + AdditionalUpdatePDO;

            return descStr;
        }

        public override bool Validate()
        {
            // ErrorMsg is reset first, so an earlier failure message is not carried over; the only
            // check is that the emulated device has at least one PDO.
            ErrorMsg = "";

            if(AcceptedPDOs.Count == 0)
            {
                ErrorMsg += "Emulated Device does not have any source caps";
                return false;
            }

            return true;
        }
    }
    #endregion

    #region SequenceObject for Port1/Port2 as Source v
    /// <summary>
    /// Runs the chosen port as a source, using PDOs loaded from the file at DUTFileLocation.
    /// </summary>
    [Serializable]
    public class SequenceObjectPortAsSource : SequenceObject
    {
        public string DUTFileLocation;
        public int TimeoutDuration;

        public override void BeginAction()
        {
            // The PDOs are loaded from the file into the port's list, converted with SetListToPDO
            // and applied. The port's source-test timer is then started at 3 s.
            if (chosenPort == 0)
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.SequencerChangeTabBasedOnTestPort1(0);
                    main.SequencerBeginPort1Setup();
                    main.sourceTest1 = true;
                    main.Source1.LoadPDO(main.Source1.lstSourcePDO, this.DUTFileLocation);
                    SourceCapability srcCaps = main.SetListToPDO(main.Source1.lstSourcePDO);
                    main.Source1.PortAsSource(srcCaps);

                    main.mtimerSourceTest1.Interval = 3000; // 3 sec
                    main.mtimerSourceTest1.Start();
                    main.ShowStatus(ControllerPort.PORT_1, "Run Step 1/1, Port 1 as Source...");
                }));
            }
            else
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.SequencerChangeTabBasedOnTestPort2(0);
                    main.SequencerBeginPort2Setup();
                    main.sourceTest2 = true;
                    main.Source2.LoadPDO(main.Source2.lstSourcePDO, this.DUTFileLocation);
                    SourceCapability srcCaps = main.SetListToPDO(main.Source2.lstSourcePDO);
                    main.Source2.PortAsSource(srcCaps);

                    main.mtimerSourceTest2.Interval = 3000; // 3 sec
                    main.mtimerSourceTest2.Start();
                    main.ShowStatus(ControllerPort.PORT_2, "Run Step 1/1, Port 2 as Source...");
                }));
            }
        }

        public override void StopAction()
        {
            // Both source steps detach with nInputType 0, where the sink step passes 1.
            if (chosenPort == 0)
            {
                main.Dispatcher.Invoke((() =>
                    main.Detach1(bStopSequence: true, reportID: this.ReportID.ToString(), nInputType: 0)));
            }
            else
            {
                main.Dispatcher.Invoke((() =>
                    main.Detach2(bStopSequence: true, reportID: this.ReportID.ToString(), nInputType: 0)));
            }
        }

        public override string GetSequenceObjectDetails()
        {
            string descStr = "Dut File Location : \n" + this.DUTFileLocation + "\n"
                            + "Timeout Duration (mins): " + this.TimeoutDuration + "\n";

            return descStr;
        }

        public override bool Validate()
        {
            ErrorMsg = "";

            // Only checks that the file exists; its contents are not read until BeginAction.
            if (!File.Exists(DUTFileLocation))
            {
                ErrorMsg += "DUT File does not exist";
                return false;
            }

            return true;
        }
    }
    #endregion

    #region SequenceObject for Port1/Port2 as Source v
    /// <summary>
    /// Runs the chosen port as a source that advertises an emulated device's PDO table.
    /// </summary>
    [Serializable]
    public class SequenceObjectPortAsSourceEmulator : SequenceObject
    {
        public string DeviceName;
        
        [XmlIgnore]
        public List<PowerApp.EmulatorModules.HTML_TableValues> AcceptedPDOs;
        [XmlIgnore]
        public SinkCapability SinkCaps;
        [XmlIgnore]
        public VendorDefinedMessage VDM;

        public int TimeoutDuration;
        
        public override void BeginAction()
        {
            if (chosenPort == 0)
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.SequencerChangeTabBasedOnTestPort1(0);
                    main.SequencerBeginPort1Setup();
                    main.sourceTest1 = true;

                    // The port's list is cleared before AcceptedPDOs is loaded, so only the
                    // emulated table is shown.
                    main.Source1.lstSourcePDO.Items.Clear();
                    main.Source1.LoadPDO(main.Source1.lstSourcePDO, this.AcceptedPDOs);
                    SourceCapability srcCaps = new SourceCapability(false);

                    // Values are converted to USB PD units: fixed voltage in 50 mV steps and
                    // current in 10 mA steps, so 9 V 3 A becomes 180 and 300. PPS maximum and
                    // minimum voltage use 100 mV steps and current 50 mA steps, so 5 to 11 V at 3
                    // A gives 110, 50 and 60. The cast truncates before the integer division.
                    foreach (PowerApp.EmulatorModules.HTML_TableValues pdo in AcceptedPDOs)
                    {
                        if (pdo.PowerSupplyType == PowerSupplyType.FixedSupply)
                        {
                            // The two calls differ only in the last argument, which follows
                            // main.bC2EPRMode.
                            if( main.bC2EPRMode)
                            {
                                srcCaps.AddFixedSupply((uint)(pdo.Voltage * 1000) / 50, (uint)(pdo.Current * 1000) / 10, false, false, false, false, false, false, PeakCurrentCapability.Nominal, true);
                            } else
                            {
                                srcCaps.AddFixedSupply((uint)(pdo.Voltage * 1000) / 50, (uint)(pdo.Current * 1000) / 10, false, false, false, false, false, false, PeakCurrentCapability.Nominal, false);
                            }
                        }
                            

                        if (pdo.PowerSupplyType == PowerSupplyType.PPS)
                            srcCaps.AddPpsApdo((uint)(pdo.MaxVoltage * 1000) / 100, (uint)(pdo.MinVoltage * 1000) / 100, (uint)(pdo.Current * 1000) / 50); 
                    }

                    main.Source1.PortAsSource(srcCaps);
                    main.mtimerSourceTest1.Interval = 3000; // 3 sec
                    main.mtimerSourceTest1.Start();
                    main.ShowStatus(ControllerPort.PORT_1, "Run Step 1/1, Port 1 as Source (Emulator)...");
                }));
            }
            else
            {
                main.Dispatcher.Invoke((() =>
                {
                    main.SequencerChangeTabBasedOnTestPort2(0);
                    main.SequencerBeginPort2Setup();
                    main.sourceTest2 = true;

                    main.Source2.lstSourcePDO.Items.Clear();
                    main.Source2.LoadPDO(main.Source2.lstSourcePDO, this.AcceptedPDOs);
                    SourceCapability srcCaps = new SourceCapability(false);

                    foreach (PowerApp.EmulatorModules.HTML_TableValues pdo in AcceptedPDOs)
                    {
                        if (pdo.PowerSupplyType == PowerSupplyType.FixedSupply)
                        {
                            if (main.bC2EPRMode)
                            {
                                srcCaps.AddFixedSupply((uint)(pdo.Voltage * 1000) / 50, (uint)(pdo.Current * 1000) / 10, false, false, false, false, false, false, PeakCurrentCapability.Nominal, true);
                            } else
                            {
                                srcCaps.AddFixedSupply((uint)(pdo.Voltage * 1000) / 50, (uint)(pdo.Current * 1000) / 10, false, false, false, false, false, false, PeakCurrentCapability.Nominal, false);
                            }
                        }
                            

                        if (pdo.PowerSupplyType == PowerSupplyType.PPS)
                            srcCaps.AddPpsApdo((uint)(pdo.MaxVoltage * 1000) / 100, (uint)(pdo.MinVoltage * 1000) / 100, (uint)(pdo.Current * 1000) / 50);
                    }

                    // Applies the capabilities built above to port 2, then starts its 3-second
                    // source-test timer.
                    main.Source2.PortAsSource(srcCaps);
                    main.mtimerSourceTest2.Interval = 3000; // 3 sec
                    main.mtimerSourceTest2.Start();
                    main.ShowStatus(ControllerPort.PORT_2, "Run Step 1/1, Port 2 as Source (Emulator)...");
                }));
            }
        }

        public override void StopAction()
        {
            if (chosenPort == 0)
            {
                main.Dispatcher.Invoke((() =>
                    main.Detach1(bStopSequence: true, reportID: this.ReportID.ToString(), nInputType: 0)));
            }
            else
            {
                main.Dispatcher.Invoke((() =>
                    main.Detach2(bStopSequence: true, reportID: this.ReportID.ToString(), nInputType: 0)));
            }
        }

        /// <summary>
        /// Unlike the sink step's description, each line here also shows the PDO's OCP value.
        /// </summary>
        public override string GetSequenceObjectDetails()
        {
            int n = 1;
            string pdoTable = "";
            foreach (PowerApp.EmulatorModules.HTML_TableValues pdo in AcceptedPDOs)
            {
                if (pdo.PowerSupplyType == PowerSupplyType.FixedSupply)
                    pdoTable += "PDO#" + n.ToString() + ": " + pdo.Voltage.ToString() + "V " + pdo.Current.ToString() + "A : OCP " + pdo.OCP.ToString() + "A\n";

                if (pdo.PowerSupplyType == PowerSupplyType.PPS)
                    pdoTable += "PDO#" + n.ToString() + ": (" + pdo.MinVoltage.ToString() + " ~ " + pdo.MaxVoltage.ToString() + ")V " + pdo.Current.ToString() + "A : OCP " + pdo.OCP.ToString() + "A\n";

                n++;
            }

            string descStr = "Emulated Device Selected : " + DeviceName + "\n"
                            + "PD Source Caps: \n" + pdoTable
                            + "Timeout Duration (mins): " + this.TimeoutDuration + "\n";

            return descStr;
        }

        public override bool Validate()
        {
            ErrorMsg = "";

            // An empty PDO table fails validation with the same message the sink step uses.
            if (AcceptedPDOs.Count == 0)
            {
                ErrorMsg += "Emulated Device does not have any source caps";
                return false;
            }

            return true;
        }
    }
    #endregion
}
