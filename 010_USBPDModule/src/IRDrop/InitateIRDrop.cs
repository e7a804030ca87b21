/*
 * Calibrates the resistance of a cable joined between two tester ports: an electronic load draws a
 * stepped current, the voltages at both cable ends are read, and their difference per ampere gives
 * an impedance that is scaled into integer values for IRDropUpdate. Initiate runs the whole job.
 * VerifyCableConnection checks both CC lines, then a VBUS sweep runs and, for the listed cable
 * types, a CC1 sweep and a CC2 sweep follow, each through Start or Start_C2_EPR depending on the
 * application type. Every sweep writes CSV rows to OutputFile, so InitializeStreamWrite must open
 * it before Initiate and CloseStream closes it afterwards. Progress text piles up in UpdateStatus,
 * and the static StopProcess flag lets other code abort a running sweep. UpdateManualResistance
 * skips measuring and turns typed-in resistances into the same kind of integer values.
 */
using AppFrameWork;
using BeltaRex;
using BeltaRex.SysData;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork.WebAppModels;
using USB_PDModule.IRDrop;
using System.IO;

namespace USB_PDModule.IRDrop
{
    /// <summary>
    /// Keeps each sweep's readings and results in instance fields that Start, Start_C2_EPR and the
    /// helpers all read and overwrite, so two sweeps run on one instance share the same fields;
    /// only StopProcess and DataChanged are static and shared across every instance.
    /// </summary>
    public class InitateIRDrop
    {
        /// <summary>
        /// Holds the readings from the most recent ReadLSADCregisters call; each sweep step,
        /// VerifyCableConnection and BeforeLoadReadData replace the whole list.
        /// </summary>
        List<LSADC_DataRead> mLSADC_DataRead;
        /// <summary>
        /// One row per current step of the current sweep cycle; it is recreated at the start of
        /// each cycle and later walked to write the CSV table and to run the range checks.
        /// </summary>
        List<VoltageAndCurrentValuesDB> mFinalValuesObjList;
        /// <summary>
        /// Formatted text of the latest CC2 reading on port A, rounded to at most four decimals by
        /// the "0.####" format; the other eleven string properties work the same way for their line
        /// and port.
        /// </summary>
        public string CC2VoltageValuePA { get; private set; }
        public string CC2CurrentValuePA { get; private set; }
        public string CC2CurrentValuePB { get; private set; }
        public string CC2VoltageValuePB { get; private set; }
        public string CC1VoltageValuePA { get; private set; }
        public string CC1CurrentValuePA { get; private set; }
        public string CC1CurrentValuePB { get; private set; }
        public string CC1VoltageValuePB { get; private set; }
        public string VBUSVoltageValuePA { get; private set; }
        public string VBUSCurrentValuePA { get; private set; }
        public string VBUSCurrentValuePB { get; private set; }
        public string VBUSVoltageValuePB { get; private set; }
        /// <summary>
        /// Static, so setting it from any thread or instance affects whichever sweep is running:
        /// the sweep loop checks it once per current step, resets both ports, stops capture, clears
        /// it and returns false. A sweep that finishes normally leaves it set to true, and the next
        /// Start or Start_C2_EPR clears it on entry.
        /// </summary>
        public static bool StopProcess { get; set; }

        /// <summary>
        /// Integer result of the VBUS sweep passed to IRDropUpdate by Initiate; it is only
        /// overwritten when the computed value is above 50, otherwise it keeps its earlier value (0
        /// on a new instance).
        /// </summary>
        public int IRDropVBUSValue { get; private set; }
        /// <summary>
        /// Integer result of the CC1 sweep (EndEloadChannel with VCONN1); unlike the VBUS value it
        /// is stored whatever its size.
        /// </summary>
        public int IRDropCC1Value { get; private set; }
        public int IRDropCC2Value { get; private set; }

        /// <summary>
        /// Receives the final values through UpdateIrDropValues and UpdateVBUSSenseValues, both
        /// from Initiate and from UpdateManualResistance.
        /// </summary>
        public BeltaRex.SysData.IRDropUpdate IRDropUpdate;

        /// <summary>
        /// Static event raised by OnDataChanged with the instance as sender.
        /// </summary>
        public static event EventHandler DataChanged;
        string mUpdateStatus;
        /// <summary>
        /// Acts as a running log instead of a plain property: each assignment appends a newline and
        /// the new text to what is already there. Assigning "" therefore adds an empty line, and
        /// the only way to clear the text is to write the mUpdateStatus field directly, as Initiate
        /// does.
        /// </summary>
        public string UpdateStatus
        {
            get { return mUpdateStatus; }
            set { mUpdateStatus = mUpdateStatus + "\n" + value; }
        }

        /// <summary>
        /// Twenty-slot buffer for one table row: index 0 is the set voltage, 1 the load current, 5
        /// to 8 the port currents and voltages, 9 the voltage difference and 10 the impedance; the
        /// other slots stay 0. It is allocated once per cycle and refilled at every step.
        /// </summary>
        double[] mFinalValue;
        /// <summary>
        /// Sends every hardware command (modes, relays, load settings, capture, ADC reads, waits)
        /// to the two testers; created once in the constructor from the communication settings.
        /// </summary>
        private readonly IRDropHelper controller;
        /// <summary>
        /// Average VBUS impedance of the last VBUS sweep, truncated to int: milliohms in Start and
        /// ADC-count ratio units in Start_C2_EPR.
        /// </summary>
        public int VbusImpedence;

        /// <summary>
        /// Latest scaled readings from the current step. They are fields, not locals, so a value
        /// that is missing from a read keeps the number from the previous step or sweep.
        /// </summary>
        double portAVoltage = 0;
        double portBCurrent = 0;
        double portACurrent = 0;
        double portBVoltage = 0;
        /// <summary>
        /// Average of the nonzero-current impedances in Start, multiplied by 1000 (ohms to
        /// milliohms).
        /// </summary>
        double averageImp = 0;
        double pa_pb_Voltage = 0;
        /// <summary>
        /// Impedance of the latest step; it is only recalculated when port B current is nonzero, so
        /// a zero reading repeats the previous step's value.
        /// </summary>
        double impDiff = 0;

        //ADC values
        double portA_Voltage_ADC = 0;
        /// <summary>
        /// Start_C2_EPR's counterparts of the fields above, calculated from raw ADC counts instead
        /// of scaled values.
        /// </summary>
        double portB_Current_ADC = 0;
        double portA_Current_ADC = 0;
        double portB_Voltage_ADC = 0;
        double averageImp_ADC = 0;
        double pa_pb_Voltage_ADC = 0;
        double imp_ADC_Diff = 0;

        /// <summary>
        /// Raw ADC counts from uiRawVal for the latest step, cast to int; Start_C2_EPR builds its
        /// impedance from these.
        /// </summary>
        int rawPortAVoltageCount = 0;
        int rawPortACurrentCount = 0;
        int rawPortBCurrentCount = 0;
        int rawPortBVoltageCount = 0;

        /// <summary>
        /// Truncated integer result of the latest sweep before it is copied into the VBUS, CC1 or
        /// CC2 property.
        /// </summary>
        int mIRDropValue = 0;

        /// <summary>
        /// Fixed 5 written into column 0 of every table row, whatever vbusVoltage the sweep
        /// actually used.
        /// </summary>
        int SETVOLTAGE = 5;

        /// <summary>
        /// CSV writer for the sweep tables; null until InitializeStreamWrite succeeds, and both
        /// sweep methods call WriteLine on it right away.
        /// </summary>
        StreamWriter OutputFile = null;
        /// <summary>
        /// Directory for the CSV file. The constructor fills it from the host's CableCompensation
        /// setting, and InitializeStreamWrite replaces it with its FilePath argument.
        /// </summary>
        public string LogFilePath = "";
        public string LogFileName = "";
        public string LogCopyFileName = "";

        /// <summary>
        /// Builds the hardware helper from the given tester settings and starts with empty log
        /// names and a zero VBUS impedance; no log file is opened here.
        /// </summary>
        public InitateIRDrop(PD_TesterCommCfg objtesterComm)
        {
            this.mLSADC_DataRead = new List<LSADC_DataRead>();
            controller = new IRDropHelper(objtesterComm);
            this.IRDropUpdate = new BeltaRex.SysData.IRDropUpdate();
            LogFilePath = FWAppObj.FWHost.CableCompensation;
            LogFileName = "";
            LogCopyFileName = "";
            VbusImpedence = 0; 
        }

        /// <summary>
        /// Runs the full calibration. First it checks the cable, then runs a VBUS sweep from the
        /// start-end load. For the six listed cable types it then runs CC1 and CC2 sweeps from the
        /// end load; other types skip them. Finally it hands the three results to IRDropUpdate. It
        /// returns false as soon as any sweep returns false, and also when the check fails. An
        /// exception is only logged, and the result stays false unless it was already set. strerror
        /// collects range warnings from the sweeps.
        /// </summary>
        public bool Initiate(CableType cableType, out string strerror, IrDropCableLocation irDropCableLocation = IrDropCableLocation.CableEndNearToPortA, string cableName = "")
        {
            // The two local values below become the sweeps' first argument, maxCurrent: the VBUS
            // sweep steps the load up to 5 and each CC sweep up to 1.
            bool res = false;
            int VCONNActive = 5; //Set it to ON with 5V
            int VCONNBypass = 1; //Set it to Bypass

            // Clears the status log directly, because assigning through UpdateStatus would only
            // append.
            mUpdateStatus = "";
            strerror = "";
            try
            {
                // A failed check skips all sweeps and leaves the tester settings from
                // VerifyCableConnection in place; the finally block still runs.
                if (VerifyCableConnection())
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                    {
                        if (!Start_C2_EPR(VCONNActive, ref strerror, 5, null, 1, VCONNLoading.VBUS, EloadChannel.StartEloadChannel, false, cableName)) //Active Cable
                            return res;

                    }
                    else
                    {
                        if (!Start(VCONNActive, ref strerror, 5, null, 1, VCONNLoading.VBUS, EloadChannel.StartEloadChannel, false, cableName)) //Active Cable
                            return res;
                    }

                    // Cable types not listed here fall through with no CC sweep, and
                    // IRDropCC1Value and IRDropCC2Value keep whatever they held before.
                    switch (cableType)
                    {
                        case CableType.ActiveTypeC:
                        case CableType.ActiveCoaxial:
                        case CableType.ACTIVETBT4:
                        case CableType.PassiveCoaxial:
                        case CableType.ACTIVETBT5:
                        case CableType.PassiveTypeC:
                            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                            {
                                if (!Start_C2_EPR(VCONNBypass, ref strerror, 5, null, 1, VCONNLoading.VCONN1, EloadChannel.EndEloadChannel, false, cableName))
                                    return res;
                                if (!Start_C2_EPR(VCONNBypass, ref strerror, 5, null, 1, VCONNLoading.VCONN2, EloadChannel.EndEloadChannel, false, cableName))
                                    return res;
                            }
                            else
                            {
                                if (!Start(VCONNBypass, ref strerror, 5, null, 1, VCONNLoading.VCONN1, EloadChannel.EndEloadChannel, false, cableName))
                                    return res;
                                if (!Start(VCONNBypass, ref strerror, 5, null, 1, VCONNLoading.VCONN2, EloadChannel.EndEloadChannel, false, cableName))
                                    return res;
                            }
                            break;
                    }
                    // The result of Initiate is the result of this update; the three values are
                    // the ones the sweeps just stored on this instance.
                    res = IRDropUpdate.UpdateIrDropValues(cableType, irDropCableLocation, cableName, IRDropVBUSValue, IRDropCC1Value, IRDropCC2Value);

                    if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                    {
                        // For C2 the VBUS sense values are set to a fixed 10 for both arguments,
                        // not to a measured value.
                        int port = 10;
                        IRDropUpdate.UpdateVBUSSenseValues(port,port);
                    }
                }
                else
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "InitateIRDrop : Initiate() -> ", ex);
            }
            finally
            {
                // Runs on every exit path, including early returns after a failed sweep. It turns
                // off the PDM mode that VerifyCableConnection turned on for C2 and points
                // PD_Controller back at COM11.
                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    controller.SetPDMMode(false,false);
                }
                PD_Controller.CommPORT = CommunicationPORT.COM11;
            }
            return res;
        }

        #region Normal USBPD
        /// <summary>
        /// Performs one sweep for one line (VBUS, CC1 or CC2) with physical values. It resets both
        /// ports, routes the line, starts capture, then steps the load current from 0 to
        /// maxCurrent. At each step it reads both ends, takes |VA - VB| / current, and averages the
        /// nonzero steps into milliohms. It then scales the average by the channel slopes into the
        /// stored integer, writes the CSV block and turns the loads off. It returns false only when
        /// StopProcess aborts it. eloadChannel picks the step size: 0.5 for StartEloadChannel, 0.25
        /// for EndEloadChannel.
        /// </summary>
        public bool Start(double maxCurrent, ref string error, double vbusVoltage = 5, List<MeasurementChannel> channels = null, int numberOfCycle = 1, VCONNLoading vCONNLoading = VCONNLoading.VBUS, EloadChannel eloadChannel = EloadChannel.StartEloadChannel, bool isIRdropEnabled = false, string strcablename = "")
        {
            StopProcess = false;
            double delay = 0.5;
            double End_Cable_Delay = 0.25;
            // Any channels list passed in is replaced here by a new empty one, so the default set
            // below for the chosen line is always used.
            channels = new List<MeasurementChannel>();

            UpdateStatus = "IR drop porecess started - \nFile loc: " + Path.Combine(this.LogFilePath, "IRDrop.csv");

            // Needs InitializeStreamWrite to have run first; with OutputFile still null this line
            // throws and the exception goes to the caller.
            OutputFile.WriteLine(eloadChannel.DeclaredName());

            //Rest port A
            Reset(ControllerPort.CommPort1);
            UpdateStatus = "Rest port A";

            //Rest port B
            Reset(ControllerPort.CommPort2);
            UpdateStatus = "Rest port B";

            //Config VBUS_IRDrop
            if (channels.Count == 0 || channels == null)
            {
                UpdateStatus = "Configuring VCONN Default channels";
                if (vCONNLoading == VCONNLoading.VCONN2)
                {     
                    //CC2 Channels  
                    channels.Add(MeasurementChannel.CC2_Current_PortA);
                    channels.Add(MeasurementChannel.CC2_Voltage_PortA);
                    channels.Add(MeasurementChannel.CC2_Current_PortB);
                    channels.Add(MeasurementChannel.CC2_Voltage_PortB);
                }
                else if (vCONNLoading == VCONNLoading.VCONN1)
                {
                    //CC1 Channels 
                    channels.Add(MeasurementChannel.CC1_Current_PortA);
                    channels.Add(MeasurementChannel.CC1_Voltage_PortA);
                    channels.Add(MeasurementChannel.CC1_Current_PortB);
                    channels.Add(MeasurementChannel.CC1_Voltage_PortB);
                }
                else
                {
                    //VBUS Channels
                    channels.Add(MeasurementChannel.VBUS_Current_PortA);
                    channels.Add(MeasurementChannel.VBUS_Voltage_PortA);
                    channels.Add(MeasurementChannel.VBUS_Current_PortB);
                    channels.Add(MeasurementChannel.VBUS_Voltage_PortB);
                }
            }

            List<LSADC_Channel> LSADC_ChannelList = new List<LSADC_Channel>();
            // Converts each measurement channel to an ADC channel through its integer value, so
            // the two enums must share numbering for these reads to match.
            foreach (MeasurementChannel item in channels)
            {
                int channel = (int)item;
                LSADC_ChannelList.Add((LSADC_Channel)channel);
            }

            // End-load sweeps route VCONN first. VCONNLoading.VBUS combined with EndEloadChannel
            // gets no routing here, while a VBUS sweep only switches the controller modes.
            if (eloadChannel != EloadChannel.StartEloadChannel)
            {
                UpdateStatus = "Configuring VCONN";
                if (vCONNLoading == VCONNLoading.VCONN2)
                    Config_CC2_IRDrop();
                else if (vCONNLoading == VCONNLoading.VCONN1)
                    Config_CC1_IRDrop();

                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.Yes, 400, 8, "Configuring Vconn. Please wait for few minutes");
            }
            else
            {
                UpdateStatus = "Configuring VBUS";
                Config_VBUS_IRDrop();
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.Yes, 400, 8, "Configuring Vbus. Please wait for few minutes");
            }

            // Capture runs at the 1000 setting for the whole sweep and is only stopped on abort or
            // after the CSV is written.
            controller.StartCapture(channels, 1000, isIRdropEnabled, vCONNLoading.DeclaredName());
            UpdateStatus = "Streamer started";

            //Set VBUS Voltage
            if (eloadChannel == EloadChannel.StartEloadChannel)
            {
                controller.SetTesterVBUSVoltage((int)C2EloadInd.GlobalDeviceData, vbusVoltage, 5, ControllerPort.CommPort1);
            }

            // On C2 the CC sweeps first set VCONN load limits on tester 1, wait a second, then set
            // the same limits on tester 2.
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    controller.SetEloadVCONNLimit(2500, 6000, 1200, true, true, true, Error_Clear.disconnect, ControllerPort.CommPort1);
                    controller.Wait(1000);
                    controller.SetEloadVCONNLimit(2500, 6000, 1200, true, true, true, Error_Clear.disconnect, ControllerPort.CommPort2);
                }
            }

            // Debug lines are collected here during the sweep and only written to the CSV and
            // debug log after all cycles, so an abort discards them.
            List<string> exportLogs = new List<string>();
            exportLogs.Add("");
            exportLogs.Add("");
            exportLogs.Add("");
            exportLogs.Add("");
            exportLogs.Add("Debug Data");
            exportLogs.Add("");
            exportLogs.Add("");

            // Each cycle starts a new row list, buffer and impedance list, so only the last
            // cycle's rows and average remain when the loop ends.
            for (int j = 0; j < numberOfCycle; j++)
            {
                List<double> averageImpedenceList = new List<double>();
                mFinalValuesObjList = new List<VoltageAndCurrentValuesDB>();
                mFinalValue = new double[20];
                // Example with maxCurrent 5 and step 0.5: the loop runs at 0, 0.5, … 5.0, which is
                // 11 steps. With maxCurrent 1 and step 0.25 it runs at 0, 0.25, 0.5, 0.75 and 1.0.
                // If eloadChannel matched neither step branch the current would never rise.
                for (double presentCurrent = 0; presentCurrent <= maxCurrent;)
                {
                    exportLogs.Add(string.Format("presentCurrent: {0}", presentCurrent));
                    exportLogs.Add("");
                    exportLogs.Add("");
                    // Checked before each load change, so an abort takes effect at the next step.
                    // It resets both ports and stops capture but writes nothing more to the CSV.
                    if (StopProcess)
                    {
                        UpdateStatus = "Stopping the process please wait";
                        //reset
                        Reset(ControllerPort.CommPort1);
                        Reset(ControllerPort.CommPort2);

                        controller.StopCapture();
                        UpdateStatus = "Precess force stopped";
                        StopProcess = false;
                        return false;
                    }
                    //Config Eload
                    UpdateStatus = "Configuring eLoad";
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                    {
                        // C2 loads take a list of configurations: channel one of the load for the
                        // start end and channel two for the end load, in e_LoadRes mode at the
                        // present current. A value matching neither leaves a null entry in the
                        // list.
                        List<EloadConfig> eloadConfigs = new List<EloadConfig>();
                        EloadConfig config = null;
                        if (eloadChannel == EloadChannel.StartEloadChannel)
                        {
                            //skip IR Temp cut off flag false
                            config = new EloadConfig(C2EloadInd.EloadChannelOne, EloadMode.e_LoadRes, presentCurrent, false, 100, true, vCONNLoading, false);
                        }
                        else if (eloadChannel == EloadChannel.EndEloadChannel)
                        {
                            config = new EloadConfig(C2EloadInd.EloadChannelTwo, EloadMode.e_LoadRes, presentCurrent, false, 100, true, vCONNLoading, false);
                        }

                        eloadConfigs.Add(config);
                        controller.ConfigureEload(true, eloadConfigs, tester: ControllerPort.CommPort2);
                    }
                    else
                    {
                        controller.ConfigureEload(presentCurrent, eloadChannel, SwitchState.On, vCONNLoading, tester: ControllerPort.CommPort2);
                    }

                    // Waits for three seconds after changing the load before reading, and one more
                    // second after the read.
                    controller.Wait(3000);

                    //Read LSADC
                    UpdateStatus = "Reading LSADC Data";
                    mLSADC_DataRead = controller.ReadLSADCregisters(LSADC_ChannelList);
                    controller.Wait(1000);

                    exportLogs.Add(string.Format("vCONNLoading {0}", vCONNLoading.DeclaredName()));
                    exportLogs.Add("");
                    exportLogs.Add("");
                    // Only the readings for the line being swept are copied into the shared
                    // fields. Currents are stored as absolute values and voltages as read, and
                    // each one is logged both to UpdateStatus and to the debug list with its raw
                    // count.
                    if (vCONNLoading == VCONNLoading.VCONN1)
                    {
                        foreach (LSADC_DataRead routine in mLSADC_DataRead)
                        {
                            if (routine.m_Channel == LSADC_Channel.CC1_Current_PortA)
                            {
                                CC1CurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC1 current dValue port A : " + CC1CurrentValuePA;

                                UpdateStatus = "CC1 current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1CurrentValuePA}, {rawPortACurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC1_Voltage_PortA)
                            {
                                CC1VoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC1 voltage dValue port A : " + CC1VoltageValuePA;
                                UpdateStatus = "CC1 voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1VoltageValuePA}, {rawPortAVoltageCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC1_Current_PortB)
                            {
                                CC1CurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC1 current dValue port B : " + CC1CurrentValuePB;
                                UpdateStatus = "CC1 current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1CurrentValuePB}, {rawPortBCurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC1_Voltage_PortB)
                            {
                                CC1VoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC1 voltage dValue port B : " + CC1VoltageValuePB;
                                UpdateStatus = "CC1 voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1VoltageValuePB}, {rawPortBVoltageCount}");
                            }
                        }
                    }
                    else if (vCONNLoading == VCONNLoading.VCONN2)
                    {
                        foreach (LSADC_DataRead routine in mLSADC_DataRead)
                        {
                            if (routine.m_Channel == LSADC_Channel.CC2_Current_PortA)
                            {
                                CC2CurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC2 current dValue port A : " + CC2CurrentValuePA;
                                UpdateStatus = "CC2 current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2CurrentValuePA}, {rawPortACurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC2_Voltage_PortA)
                            {
                                CC2VoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC2 voltage dValue port A : " + CC2VoltageValuePA;
                                UpdateStatus = "CC2 voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2VoltageValuePA}, {rawPortAVoltageCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC2_Current_PortB)
                            {
                                CC2CurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC2 current dValue port B : " + CC2CurrentValuePB;
                                UpdateStatus = "CC2 current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2CurrentValuePB}, {rawPortBCurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC2_Voltage_PortB)
                            {
                                CC2VoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC2 voltage dValue port B : " + CC2VoltageValuePB;
                                UpdateStatus = "CC2 voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2VoltageValuePB}, {rawPortBVoltageCount}");
                            }
                        }
                    }
                    else
                    {
                        foreach (LSADC_DataRead routine in mLSADC_DataRead)
                        {
                            if (routine.m_Channel == LSADC_Channel.VBUS_Current_PortA)
                            {
                                VBUSCurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "VBUS current dValue port A : " + VBUSCurrentValuePA;
                                UpdateStatus = "VBUS current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSCurrentValuePA}, {rawPortACurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.VBUS_Voltage_PortA)
                            {
                                VBUSVoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "VBUS voltage dValue port A : " + VBUSVoltageValuePA;
                                UpdateStatus = "VBUS voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSVoltageValuePA}, {rawPortAVoltageCount}");

                            }
                            if (routine.m_Channel == LSADC_Channel.VBUS_Current_PortB)
                            {
                                VBUSCurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "VBUS current dValue port B : " + VBUSCurrentValuePB;
                                UpdateStatus = "VBUS current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSCurrentValuePB}, {rawPortBCurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.VBUS_Voltage_PortB)
                            {
                                VBUSVoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "VBUS voltage dValue port B : " + VBUSVoltageValuePB;
                                UpdateStatus = "VBUS voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSVoltageValuePB}, {rawPortBVoltageCount}");
                            }
                        }
                    }

                    //Calculation
                    UpdateStatus = "";
                    // Example: port A at 5.00 V, port B at 4.90 V and a set current of 2.0 give
                    // 0.10 / 2.0 = 0.05 Ω. The divisor is the set current, not a measured one, and
                    // the port B current only decides whether to recalculate.
                    pa_pb_Voltage = Math.Abs(portAVoltage - portBVoltage);
                    if (portBCurrent != 0)
                        impDiff = Math.Abs(pa_pb_Voltage / presentCurrent);

                    // The zero-current step is left out of the average, because its quotient would
                    // divide by zero.
                    if (presentCurrent != 0)
                        averageImpedenceList.Add(impDiff);

                    mFinalValue[0] = SETVOLTAGE;
                    mFinalValue[1] = presentCurrent;
                    mFinalValue[5] = portACurrent;
                    mFinalValue[6] = portBCurrent;
                    mFinalValue[7] = portAVoltage;
                    mFinalValue[8] = portBVoltage;
                    mFinalValue[9] = pa_pb_Voltage;
                    mFinalValue[10] = impDiff;

                    // The row is built from the shared buffer, which is refilled at the next step.
                    mFinalValuesObjList.Add(new VoltageAndCurrentValuesDB(mFinalValue));
                    if (eloadChannel == EloadChannel.StartEloadChannel)
                        presentCurrent += delay;
                    if (eloadChannel == EloadChannel.EndEloadChannel)
                        presentCurrent += End_Cable_Delay;

                }

                double impedanceWithouStart = 0;
                foreach (double value in averageImpedenceList)
                    impedanceWithouStart += value;

                // Turns the mean from ohms into milliohms: steps of 0.05, 0.06 and 0.04 Ω average
                // to 0.05 and give 50. If no step had nonzero current the list is empty and this
                // is 0/0, which is NaN.
                averageImp = (impedanceWithouStart / averageImpedenceList.Count)*1000;

                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    VbusImpedence = (int)averageImp;
                }

                double currentSlop = 0;
                double voltageSlop = 0;

                // The slopes always come from the port A channels of the swept line, with VBUS as
                // the default.
                LSADC_Channel channelVoltage = LSADC_Channel.VBUS_Voltage_PortA;
                LSADC_Channel channelCurrent = LSADC_Channel.VBUS_Current_PortA;
                if (vCONNLoading == VCONNLoading.VCONN1)
                {
                    channelVoltage = LSADC_Channel.CC1_Voltage_PortA;
                    channelCurrent = LSADC_Channel.CC1_Current_PortA;
                }
                else if (vCONNLoading == VCONNLoading.VCONN2)
                {
                    channelVoltage = LSADC_Channel.CC2_Voltage_PortA;
                    channelCurrent = LSADC_Channel.CC2_Current_PortA;
                }

                Calculate_VSlope_ISlope(eloadChannel, ref currentSlop, ref voltageSlop, channelVoltage, channelCurrent);

                double IrDropVal = 0;
                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    // Example with equal voltage and current slopes and averageImp 50: C2 gives 50
                    // / 1000 × 65536 = 3276.8, stored as 3276; the other path uses 4096 and gives
                    // 204.8, stored as 204. The cast to int truncates toward zero.
                    IrDropVal = Math.Abs((averageImp * voltageSlop) / (currentSlop * 1000) * Math.Pow(2, 16));
                }
                else
                {
                    IrDropVal = Math.Abs(((averageImp * voltageSlop) / (currentSlop * 1000))* Math.Pow(2, 12));
                }
                mIRDropValue = (int)(IrDropVal);

                // A VBUS result of 50 or less is thrown away, so the earlier value stays in place.
                // CC results are stored whatever their size, and a mismatched load and line pair
                // is only logged.
                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    if (mIRDropValue > 50)
                    IRDropVBUSValue = mIRDropValue;
                }
                else if(eloadChannel == EloadChannel.EndEloadChannel)
                {
                    if (vCONNLoading == VCONNLoading.VCONN1)
                        IRDropCC1Value = mIRDropValue;
                    else if(vCONNLoading == VCONNLoading.VCONN2)
                        IRDropCC2Value = mIRDropValue;
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Error: Cable IR drop error value 0");
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Error: Cable IR drop error value 2");
                }

                // The CSV block for a sweep is a header with the slopes, cable name, average and
                // integer value, then one row per step. The debug list follows after all cycles.
                OutputFile.WriteLine("Voltage slop :" + voltageSlop.ToString());
                OutputFile.WriteLine("Current slop :" + currentSlop.ToString());
                OutputFile.WriteLine("IR Drop Calibration");
                OutputFile.WriteLine("Cable Name:," + strcablename);
                OutputFile.WriteLine("Avg Impedence : ," + averageImp.ToString());
                OutputFile.WriteLine("FRAM Value : ," + mIRDropValue.ToString());
                OutputFile.WriteLine("Voltage,Current,Port A Current,Port B Current, Port A Voltage,Port B Voltage,PortA - PortB, Imp Diff");

                UpdateStatus = "--------------------------------";
                UpdateStatus = "Voltage slop :" + voltageSlop.ToString();
                UpdateStatus = "Current slop :" + currentSlop.ToString();
                UpdateStatus = "IR Drop Calibration";
                UpdateStatus = "Cable Name: " + strcablename;
                UpdateStatus = "Avg Impedence : " + averageImp.ToString();
                UpdateStatus = "FRAM Value : " + mIRDropValue.ToString();
                UpdateStatus = "--------------------------------";


                // Range checks per row. The mean of the two port voltages must be above 2.0 V. The
                // mean port current may differ from the set current by at most 0.30 A, or by 30 %
                // of the set current below 2 A. Rows at zero current are not checked. Example: set
                // 1.0 A with a mean of 0.6 A gives a delta of 0.4, which is above 0.3, so the row
                // is flagged.
                string tempMessage = "";
                foreach (VoltageAndCurrentValuesDB valuesDB in mFinalValuesObjList)
                {
                    double minExpectedVoltage = 2.0;
                    double avgVoltage = (valuesDB.IRDropVoltagePA + valuesDB.IRDropVoltagePB) / 2;

                    double expectedCurrentDelta = 0.30;

                    double avgCurrent = (valuesDB.IRDropCurrentPA + valuesDB.IRDropCurrentPB) / 2;
                    double currentDelta = Math.Abs(valuesDB.Current - avgCurrent);
                    if (valuesDB.Current < 2.0)
                    {
                        expectedCurrentDelta = valuesDB.Current * 0.30;
                    }

                    string msg = "";
                    if (valuesDB.Current != 0)
                    {
                        if (avgVoltage <= minExpectedVoltage)
                            msg += "Voltage is not in the expected range";

                        if (currentDelta > expectedCurrentDelta)
                            msg += "Current is not in the expected range";
                    }

                    tempMessage += msg;

                    OutputFile.WriteLine($"{valuesDB.Voltage}," +
                        $"{valuesDB.Current}," +
                        $"{valuesDB.IRDropCurrentPA}," +
                        $"{valuesDB.IRDropCurrentPB}," +
                        $"{valuesDB.IRDropVoltagePA}," +
                        $"{valuesDB.IRDropVoltagePB}," +
                        $"{valuesDB.IRDropVoltagePAPB}," +
                        $"{valuesDB.ImpedanceDifference}," + msg);
                }

                // A flagged row only adds a warning to error; the sweep still stores its result
                // and returns true.
                if (!string.IsNullOrEmpty(tempMessage))
                {
                    error += "Obtained values are not in expected range";
                }
            }

            // Writes each collected line to the CSV and to the debug log; a failed write is logged
            // by method name and the teardown still goes ahead.
            try
            {
                if (exportLogs.Count > 0)
                {
                    for (int i = 0; i < exportLogs.Count; i++)
                    {
                        OutputFile.WriteLine(exportLogs[i]);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exportLogs[i]);
                    }
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name);
            }

            //For Stopping the Streamer
            controller.StopCapture(5000, vCONNLoading.DeclaredName());
            UpdateStatus = "Streaming stopped";

            // C2 teardown first writes a zero-current configuration to the global or load register
            // and disables the load on both testers. Then the channel-level block below zeroes and
            // disables the load on tester 2 again. Other application types reset tester 1 here and
            // tester 2 below.
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                List<EloadConfig> eloadConfigFlags = new List<EloadConfig>();
                EloadConfig config= null;
                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    //skip IR Temp cut off flag false
                    config = new EloadConfig(C2EloadInd.GlobalRegister, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                else if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    config = new EloadConfig(C2EloadInd.EloadRegister, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                eloadConfigFlags.Add(config);
                controller.ConfigureEload(true, eloadConfigFlags, tester: ControllerPort.CommPort2);
                controller.ConfigureEload(false, null, tester: ControllerPort.CommPort2);

                controller.ConfigureEload(true, eloadConfigFlags, tester: ControllerPort.CommPort1);
                controller.ConfigureEload(false, null, tester: ControllerPort.CommPort1);
            }
            else
            {
                Reset(ControllerPort.CommPort1);
            }

            UpdateStatus = "Rest port A";
            //reset
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                List<EloadConfig> eloadConfigFlags = new List<EloadConfig>();
                EloadConfig config = null;
                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    //skip IR Temp cut off flag false
                    config = new EloadConfig(C2EloadInd.EloadChannelOne, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                else if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    config = new EloadConfig(C2EloadInd.EloadChannelTwo, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                eloadConfigFlags.Add(config);
                controller.ConfigureEload(true, eloadConfigFlags, tester: ControllerPort.CommPort2);
                controller.ConfigureEload(false, null, tester: ControllerPort.CommPort2);
            }
            else
            {
                Reset(ControllerPort.CommPort2);
            }

            UpdateStatus = "Rest port B";
            // Set on normal completion, so an abort request made between sweeps is cleared by the
            // next sweep's first line.
            StopProcess = true;
            return true;
        }

        /// <summary>
        /// Fills iSlop and vSlop from ModuleHelper for the given load end and channels. An
        /// exception is logged and leaves both values as the caller passed them, which are 0 in
        /// every call shown here.
        /// </summary>
        public void Calculate_VSlope_ISlope(EloadChannel eloadChannel, ref double iSlop, ref double vSlop, LSADC_Channel lSADC_ChannelVoltage, LSADC_Channel lSADC_ChannelCurrent)
        {
            try
            {
                ModuleHelper.FindChannelSlope(eloadChannel, ref iSlop, ref vSlop, lSADC_ChannelVoltage, lSADC_ChannelCurrent);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Calculate_VSlope_ISlope " + ex.ToString());
            }
        }

        /// <summary>
        /// Checks that a cable joins the testers. It drives 5 V on VBUS and VCONN1 from tester 1
        /// and reads the CC1 and CC2 voltages on port B. Every reading must lie strictly between
        /// 4.5 and 5.5 V, so 4.5 or 5.5 exactly fails. One bad reading makes the result false, but
        /// all readings are still logged. Afterwards VBUS goes to 0, VCONN is grounded and capture
        /// stops. An exception returns false and skips that cleanup.
        /// </summary>
        public bool VerifyCableConnection()
        {
            bool status = true;
            try
            {
                //Start VBUS
                string methodname = MethodBase.GetCurrentMethod().Name;
                List<LSADC_Channel> LSADC_ChannelList = new List<LSADC_Channel>() { LSADC_Channel.CC1_Voltage_PortB, LSADC_Channel.CC2_Voltage_PortB };

                UpdateStatus = "Verifying cable connection";

                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    // On C2 this turns PDM mode on; Initiate turns it off again in its finally
                    // block.
                    controller.SetPDMMode(true,true);
                }

                controller.SetControllerMode(0, ControllerPort.CommPort1);
                controller.SetControllerConfiguration(ControllerConfigEnum.GLOBAL_RELAY_OFF, ControllerPort.CommPort1);
                controller.SetControllerConfiguration(ControllerConfigEnum.VCONN_OFF, ControllerPort.CommPort1);
                controller.SetControllerConfiguration(ControllerConfigEnum.VCONN1_SENSE_ON, ControllerPort.CommPort1);
                // Converts the ADC channels to measurement channels by casting, the reverse of the
                // cast in the sweeps.
                controller.StartCapture(new List<MeasurementChannel>() { (MeasurementChannel)LSADC_ChannelList[0], (MeasurementChannel)LSADC_ChannelList[1] }, 1000, false);
                controller.SetTesterVBUSVoltage((int)C2EloadInd.GlobalDeviceData, 5, 5, ControllerPort.CommPort1);
                controller.Wait(1000);
                
                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    controller.SetVconnSenseSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort1);
                    controller.SetVconnPowerSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort1);

                    controller.SetVconnSenseSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort2);
                    controller.SetVconnPowerSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort2);
                }
                
                // VCONN is raised only after capture and VBUS are running, with one second for it
                // to settle before the read.
                controller.SetVconnVoltage(5, ControllerPort.CommPort1, true);
                controller.Wait(1000);
                mLSADC_DataRead = controller.ReadLSADCregisters(LSADC_ChannelList);
                controller.Wait(1000);

                foreach (LSADC_DataRead routine in mLSADC_DataRead)
                {
                    double highMarginVoltage = 5.5; //5.5 Volt
                    double lowMarginVoltage = 4.5; //4.5 Volt
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("{0} - {1} : {2}", methodname, routine.m_Channel.DeclaredName(), routine.dValue));
                    // If the read returns no entries the loop does not run and the check passes.
                    if (!((routine.dValue > lowMarginVoltage) && (routine.dValue < highMarginVoltage)))
                    {
                        status = false;
                    }
                }

                controller.SetTesterVBUSVoltage((int)C2EloadInd.GlobalDeviceData, 0, 5, ControllerPort.CommPort1);
                controller.Wait(100);
                controller.SetControllerConfiguration(ControllerConfigEnum.VCONN_GND, ControllerPort.CommPort1);
                controller.StopCapture();
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VerifyCableConnection -> " + ex.ToString());
            }
            return status;
        }

        /// <summary>
        /// Raises DataChanged with an empty argument only when a handler is attached.
        /// </summary>
        private void OnDataChanged()
        {
            EventHandler handler = DataChanged;
            if (handler != null)
            {
                DataChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Puts one tester back to a neutral state: load off, VCONN grounded, controller in global
        /// mode. It always returns true. On C2 the load is simply disabled; otherwise both load
        /// ends are switched off with a 5.00 setting on the VBUS line.
        /// </summary>
        private bool Reset(ControllerPort port = ControllerPort.CommPort1)
        {
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                controller.ConfigureEload(false, null, tester: port);
            }
            else
            {
                //Turn off, to latch VCONN to 5 Volt on the eload
                controller.ConfigureEload(5.00, EloadChannel.StartEloadChannel, SwitchState.Off, VCONNLoading.VBUS, tester: port);
                controller.ConfigureEload(5.00, EloadChannel.EndEloadChannel, SwitchState.Off, VCONNLoading.VBUS, tester: port);
            }

            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN_GND, port);
            controller.SetControllerMode(ControllerMode.GlobalMode, port);
            return true;
        }

        /// <summary>
        /// Routes CC1 for an end-load sweep. It detaches both testers, puts tester 1 in local mode
        /// with the global relay open, CC1 sense on and VCONN off, and on C2 switches the VCONN1
        /// sense and power paths on both testers. It then sets 5 V VCONN on tester 1 and puts
        /// tester 2 in global mode with CC1 sense. The steps follow this order so the relays are
        /// set before VCONN is applied.
        /// </summary>
        private void Config_CC1_IRDrop()
        {
            controller.Detach(ControllerPort.CommPort1);
            controller.Detach(ControllerPort.CommPort2);
            controller.Detach(ControllerPort.CommPort2);

            //SetControllerMode at Indiviudal Test at Local Tester : 0 Switching Controller : SP8T and U19 SW Control
            controller.SetControllerMode(ControllerMode.LocalMode, ControllerPort.CommPort1);
            //SetControllerConfiguration GLOBAL_RELAY_OFF at Tester 1
            //this code will open VB
            controller.SetControllerConfiguration(ControllerConfigEnum.GLOBAL_RELAY_OFF, ControllerPort.CommPort1);
            //SetControllerConfiguration VCONN1_SENSE_ON at Tester 1 
            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN1_SENSE_ON, ControllerPort.CommPort1);
            //SetControllerConfiguration VCONN_OFF at Tester 1
            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN_OFF, ControllerPort.CommPort1);

            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                //Enable VCONN Sense Switch on both testers
                controller.SetVconnSenseSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort1);
                controller.SetVconnPowerSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort1);

                controller.SetVconnSenseSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort2);
                controller.SetVconnPowerSwitch((int)VCONNLoading.VCONN1, ControllerPort.CommPort2);
            }

            //Set VCONN to 5 Volt
            controller.SetVconnVoltage(5, ControllerPort.CommPort1, true);

            //SetControllerMode at Indiviudal Test at Local Tester : 0 Switching Controller : SP8T and U19 SW Control
            controller.SetControllerMode(ControllerMode.GlobalMode, ControllerPort.CommPort2);
            //SetControllerConfiguration GLOBAL_RELAY_OFF at Tester 2
            controller.SetControllerConfiguration(ControllerConfigEnum.GLOBAL_RELAY_OFF, ControllerPort.CommPort2);
            //SetControllerConfiguration VCONN1_SENSE_ON at Tester 2 
            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN1_SENSE_ON, ControllerPort.CommPort2);
        }

        /// <summary>
        /// Same routing as Config_CC1_IRDrop but for CC2, with each tester detached once.
        /// </summary>
        private void Config_CC2_IRDrop()
        {
            controller.Detach(ControllerPort.CommPort1);
            controller.Detach(ControllerPort.CommPort2);

            //SetControllerMode at Indiviudal Test at Local Tester : 0 Switching Controller : SP8T and U19 SW Control
            controller.SetControllerMode(ControllerMode.LocalMode, ControllerPort.CommPort1);
            //SetControllerConfiguration GLOBAL_RELAY_OFF at Tester 1
            //this code will open VB
            controller.SetControllerConfiguration(ControllerConfigEnum.GLOBAL_RELAY_OFF, ControllerPort.CommPort1);
            //SetControllerConfiguration VCONN2_SENSE_ON at Tester 1 
            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN2_SENSE_ON, ControllerPort.CommPort1);
            //SetControllerConfiguration VCONN_OFF at Tester 1
            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN_OFF, ControllerPort.CommPort1);

            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                //Enable VCONN Sense Switch on both testers
                controller.SetVconnSenseSwitch((int)VCONNLoading.VCONN2, ControllerPort.CommPort1);
                controller.SetVconnPowerSwitch((int)VCONNLoading.VCONN2, ControllerPort.CommPort1);

                controller.SetVconnSenseSwitch((int)VCONNLoading.VCONN2, ControllerPort.CommPort2);
                controller.SetVconnPowerSwitch((int)VCONNLoading.VCONN2, ControllerPort.CommPort2);
            }

            //Set VCONN to 5 Volt
            controller.SetVconnVoltage(5, ControllerPort.CommPort1, true);

            //SetControllerMode at Indiviudal Test at Local Tester : 0 Switching Controller : SP8T and U19 SW Control
            controller.SetControllerMode(ControllerMode.GlobalMode, ControllerPort.CommPort2);
            //SetControllerConfiguration GLOBAL_RELAY_OFF at Tester 2
            controller.SetControllerConfiguration(ControllerConfigEnum.GLOBAL_RELAY_OFF, ControllerPort.CommPort2);
            //SetControllerConfiguration VCONN2_SENSE_ON at Tester 2 
            controller.SetControllerConfiguration(ControllerConfigEnum.VCONN2_SENSE_ON, ControllerPort.CommPort2);
        }

        /// <summary>
        /// A VBUS sweep only needs tester 1 in local mode and tester 2 in global mode; the supply
        /// voltage is set later in the sweep.
        /// </summary>
        private void Config_VBUS_IRDrop()
        {
            controller.SetControllerMode(ControllerMode.LocalMode, ControllerPort.CommPort1);
            controller.SetControllerMode(ControllerMode.GlobalMode, ControllerPort.CommPort2);

        }

        /// <summary>
        /// Takes one reading with no load change. The readings for the selected line go into the
        /// same shared fields as a sweep step, but nothing goes to the CSV. An exception is logged,
        /// and the stop message is appended whether or not the read succeeded.
        /// </summary>
        private void BeforeLoadReadData(VCONNLoading vCONNLoading, List<LSADC_Channel> cfgChannelList)
        {
            try
            {
                UpdateStatus = "Before Load Reading LSADC Data : Start";
                mLSADC_DataRead = controller.ReadLSADCregisters(cfgChannelList);
                controller.Wait(1000);

                if (vCONNLoading == VCONNLoading.VCONN1)
                {
                    foreach (LSADC_DataRead routine in mLSADC_DataRead)
                    {
                        if (routine.m_Channel == LSADC_Channel.CC1_Current_PortA)
                        {
                            CC1CurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                            UpdateStatus = "CC1 current dValue port A : " + CC1CurrentValuePA;
                            UpdateStatus = "CC1 current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.CC1_Voltage_PortA)
                        {
                            CC1VoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                            UpdateStatus = "CC1 voltage dValue port A : " + CC1VoltageValuePA;
                            UpdateStatus = "CC1 voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.CC1_Current_PortB)
                        {
                            CC1CurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                            UpdateStatus = "CC1 current dValue port B : " + CC1CurrentValuePB;
                            UpdateStatus = "CC1 current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.CC1_Voltage_PortB)
                        {
                            CC1VoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                            UpdateStatus = "CC1 voltage dValue port B : " + CC1VoltageValuePB;
                            UpdateStatus = "CC1 voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                    }
                }
                else if (vCONNLoading == VCONNLoading.VCONN2)
                {
                    foreach (LSADC_DataRead routine in mLSADC_DataRead)
                    {
                        if (routine.m_Channel == LSADC_Channel.CC2_Current_PortA)
                        {
                            CC2CurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                            UpdateStatus = "CC2 current dValue port A : " + CC2CurrentValuePA;
                            UpdateStatus = "CC2 current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.CC2_Voltage_PortA)
                        {
                            CC2VoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                            UpdateStatus = "CC2 voltage dValue port A : " + CC2VoltageValuePA;
                            UpdateStatus = "CC2 voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.CC2_Current_PortB)
                        {
                            CC2CurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                            UpdateStatus = "CC2 current dValue port B : " + CC2CurrentValuePB;
                            UpdateStatus = "CC2 current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.CC2_Voltage_PortB)
                        {
                            CC2VoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                            UpdateStatus = "CC2 voltage dValue port B : " + CC2VoltageValuePB;
                            UpdateStatus = "CC2 voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                    }
                }
                else
                {
                    foreach (LSADC_DataRead routine in mLSADC_DataRead)
                    {
                        if (routine.m_Channel == LSADC_Channel.VBUS_Current_PortA)
                        {
                            VBUSCurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                            UpdateStatus = "VBUS current dValue port A : " + VBUSCurrentValuePA;
                            UpdateStatus = "VBUS current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.VBUS_Voltage_PortA)
                        {
                            VBUSVoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                            UpdateStatus = "VBUS voltage dValue port A : " + VBUSVoltageValuePA;
                            UpdateStatus = "VBUS voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.VBUS_Current_PortB)
                        {
                            VBUSCurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                            UpdateStatus = "VBUS current dValue port B : " + VBUSCurrentValuePB;
                            UpdateStatus = "VBUS current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                        if (routine.m_Channel == LSADC_Channel.VBUS_Voltage_PortB)
                        {
                            VBUSVoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                            UpdateStatus = "VBUS voltage dValue port B : " + VBUSVoltageValuePB;
                            UpdateStatus = "VBUS voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                            UpdateStatus = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                UpdateStatus = "Before Load Reading LSADC Data : Stop";
            }
        }

        /// <summary>
        /// Opens the CSV writer the sweeps need. It sets the log names to FileName plus ".csv" and
        /// "Copy.csv", points LogFilePath at FilePath and creates the directory if it is missing. A
        /// failure, for example when the file is open in another program, is logged, a message asks
        /// the user to close the file, and the result is false. The writer is not reset to null on
        /// failure, so a writer from an earlier successful call would remain.
        /// </summary>
        public bool InitializeStreamWrite(string FileName, string FilePath = @"C:\TestLab\USBPD-C2-Calibration\IRDrop\C2_Browser\")
        {
            bool status = true;
            try
            {
                LogFileName = FileName + ".csv";
                LogFilePath = FilePath;
                LogCopyFileName = FileName + "Copy.csv";

                if (!Directory.Exists(LogFilePath))
                    Directory.CreateDirectory(LogFilePath);

                OutputFile = new System.IO.StreamWriter(Path.Combine(this.LogFilePath, LogFileName));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Initiate IR Drop " + ex.ToString());
                FWAppObj.FWHost.ShowMessage("IR drop Calibartion Failed. Please close the IR Drop trace file and retry", "IR Drop Calibration Status", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Closes the writer if one was opened; the field keeps the closed writer, so
        /// InitializeStreamWrite must run again before another sweep writes to it.
        /// </summary>
        public void CloseStream()
        {
            try
            {
                if (OutputFile != null)
                    OutputFile.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Close IR Drop stream " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the IR Drop values to the debug log
        /// </summary>
        /// <returns>Always True</returns>
        public bool SaveIRValuesToLog()
        {
            // Only the CA application type logs anything here; other types return true without
            // writing.
            if (FWAppObj.FWHost.ApplicationType == AppType.CA)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Port A VBUS Resistance: {0}", PD_Helper.BoardCaliData.CableIRDropCalibration.Cable1_VBUS_IR_Drop_Resistance));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Port A CC2 Resistance: {0}", PD_Helper.BoardCaliData.CableIRDropCalibration.Cable1_PA_CC2_IR_Drop_Resistance));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Port A CC1 Resistance: {0}", PD_Helper.BoardCaliData.CableIRDropCalibration.Cable1_PA_CC1_IR_Drop_Resistance));

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Port B VBUS Resistance: {0}", PD_Helper.BoardCaliData.CableIRDropCalibration.Cable2_PB_VBUS_IR_Drop_Resistance));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Port B CC2 Resistance: {0}", PD_Helper.BoardCaliData.CableIRDropCalibration.Cable2_PB_CC2_IR_Drop_Resistance));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Port B CC1 Resistance: {0}", PD_Helper.BoardCaliData.CableIRDropCalibration.Cable2_PB_CC1_IR_Drop_Resistance));

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "IRDropVBUSValue" + IRDropVBUSValue.ToString());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "IRDropCC1Value" + IRDropCC1Value.ToString());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "IRDropCC2Value" + IRDropCC2Value.ToString());
            }
            return true;
        }

        /// <summary>
        /// Converts three resistances typed in milliohms into integer values with the same slope
        /// formula the sweeps use and stores them without measuring. The cable type number in the
        /// model is replaced with the resolved type, and the near or far location is chosen from
        /// that type. Only the VBUS sense update decides success, in which case a restart prompt is
        /// shown and "Success" returned. Otherwise, or on an exception, the result is an empty
        /// string.
        /// </summary>
        public string UpdateManualResistance(IRDropCalibrationModel calibrationModel)
        {
            string status = string.Empty;
            try
            {
                SelvaDex.SharedIRDropHelper sharedIRDropHelper = new SelvaDex.SharedIRDropHelper();

                // These two slope values are shared by all three conversions, each of which
                // overwrites them before use.
                double isLop = 0;
                double vsLop = 0;

                int IrDropVal_VBUS = FindResistanceFRAMADCValue(EloadChannel.StartEloadChannel, calibrationModel.VBUSResistance, ref isLop, ref vsLop, LSADC_Channel.VBUS_Voltage_PortA, LSADC_Channel.VBUS_Current_PortA);
                int IrDropVal_CC1 = FindResistanceFRAMADCValue(EloadChannel.EndEloadChannel, calibrationModel.CC1Resistance, ref isLop, ref vsLop, LSADC_Channel.CC1_Voltage_PortA, LSADC_Channel.CC1_Current_PortA);
                int IrDropVal_CC2 = FindResistanceFRAMADCValue(EloadChannel.EndEloadChannel, calibrationModel.CC2Resistance, ref isLop, ref vsLop, LSADC_Channel.CC2_Voltage_PortA, LSADC_Channel.CC2_Current_PortA);

                //Calculate Type A or Type B or Type c
                CableType cableType = sharedIRDropHelper.GetCableTypeFromTestCableValue(calibrationModel.cableType);
                calibrationModel.cableType = (int)cableType;

                //Decide Near or far
                int location = sharedIRDropHelper.DecideIR_Drop_Location(cableType);

                bool updateStatus = this.IRDropUpdate.UpdateIrDropValues(cableType, (IrDropCableLocation)location, calibrationModel.cableName, IrDropVal_VBUS, IrDropVal_CC1, IrDropVal_CC2);

                // The VBUS value is passed for both sense arguments, and this result replaces the
                // one from UpdateIrDropValues.
                updateStatus = this.IRDropUpdate.UpdateVBUSSenseValues(IrDropVal_VBUS, IrDropVal_VBUS);
                if (updateStatus)
                {
                    FWAppObj.FWHost.ShowMessage(string.Format("Manual Resistance values are updated.\n Please restart the {0} if you are done with resistance update", FWAppObj.FWHost.ApplicationType.DeclaredName()), null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    status = "Success";
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return status;
        }

        /// <summary>
        /// Turns a resistance in milliohms into the stored integer. It multiplies by the voltage
        /// slope, divides by the current slope times 1000, and scales by 2^16 for C2 or 2^12
        /// otherwise. The result is made positive and then truncated. Example with equal slopes:
        /// 100 mΩ gives 0.1 × 65536 = 6553.6, stored as 6553, on C2, or 409.6, stored as 409,
        /// otherwise. An exception returns 0.
        /// </summary>
        public int FindResistanceFRAMADCValue(EloadChannel eloadChannel, double resistanceInMilliOhm, ref double iSlop, ref double vSlop, LSADC_Channel lSADC_ChannelVoltage, LSADC_Channel lSADC_ChannelCurrent)
        {
            int IrDropVal = 0;
            try
            {
                Calculate_VSlope_ISlope(eloadChannel, ref iSlop, ref vSlop, lSADC_ChannelVoltage, lSADC_ChannelCurrent);
                double IrDropVal_triple = 0;
                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    IrDropVal_triple = (resistanceInMilliOhm * vSlop) / (iSlop * 1000) * Math.Pow(2, 16);
                }
                else
                {
                    IrDropVal_triple = (resistanceInMilliOhm * vSlop) / ((iSlop) * 1000) * Math.Pow(2, 12);
                }
                IrDropVal_triple = Math.Abs(IrDropVal_triple);
                IrDropVal = (int)IrDropVal_triple;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return IrDropVal;
        }
        #endregion
        /// <summary>
        /// C2 variant of Start that works on raw ADC counts. After capture starts it reads an
        /// initial current offset. Each step's impedance is the port A to B voltage count
        /// difference divided by the offset minus the port A current count. On C2 the average is
        /// scaled by 2^16 alone; the slopes are fetched and logged but only the other application
        /// type uses them. CC sweeps step by 0.10 instead of 0.25, while table rows, range checks,
        /// CSV output, abort handling and teardown match Start.
        /// </summary>
        public bool Start_C2_EPR(double maxCurrent, ref string error, double vbusVoltage = 5, List<MeasurementChannel> channels = null, int numberOfCycle = 1, VCONNLoading vCONNLoading = VCONNLoading.VBUS, EloadChannel eloadChannel = EloadChannel.StartEloadChannel, bool isIRdropEnabled = false, string strcablename = "")
        {
            StopProcess = false;
            double delay = 0.5;
            double End_Cable_Delay = 0.10;
            double slopCorrection = 0;

            // Port A current channel of the swept line, used to read the zero-load offset; it
            // follows the same line choice as the default channel set below.
            LSADC_Channel LSADC_ChannelSlopCorrection = LSADC_Channel.VBUS_Current_PortA;


            channels = new List<MeasurementChannel>();
            UpdateStatus = "IR drop process started - \nFile loc: " + Path.Combine(this.LogFilePath, "IRDrop.csv");

            OutputFile.WriteLine(eloadChannel.DeclaredName());

            //Rest port A
            Reset(ControllerPort.CommPort1);
            UpdateStatus = "Rest port A";

            //Rest port B
            Reset(ControllerPort.CommPort2);
            UpdateStatus = "Rest port B";

            //Config VBUS_IRDrop
            if (channels.Count == 0 || channels == null)
            {
                UpdateStatus = "Configuring VCONN Default channels";
                if (vCONNLoading == VCONNLoading.VCONN2)
                {
                    //CC2 Channels  
                    channels.Add(MeasurementChannel.CC2_Current_PortA);
                    channels.Add(MeasurementChannel.CC2_Voltage_PortA);
                    channels.Add(MeasurementChannel.CC2_Current_PortB);
                    channels.Add(MeasurementChannel.CC2_Voltage_PortB);
                    LSADC_ChannelSlopCorrection = LSADC_Channel.CC2_Current_PortA;
                }
                else if (vCONNLoading == VCONNLoading.VCONN1)
                {
                    //CC1 Channels 
                    channels.Add(MeasurementChannel.CC1_Current_PortA);
                    channels.Add(MeasurementChannel.CC1_Voltage_PortA);
                    channels.Add(MeasurementChannel.CC1_Current_PortB);
                    channels.Add(MeasurementChannel.CC1_Voltage_PortB);
                    LSADC_ChannelSlopCorrection = LSADC_Channel.CC1_Current_PortA;
                }
                else
                {
                    //VBUS Channels
                    channels.Add(MeasurementChannel.VBUS_Current_PortA);
                    channels.Add(MeasurementChannel.VBUS_Voltage_PortA);
                    channels.Add(MeasurementChannel.VBUS_Current_PortB);
                    channels.Add(MeasurementChannel.VBUS_Voltage_PortB);
                    LSADC_ChannelSlopCorrection = LSADC_Channel.VBUS_Current_PortA;
                }
            }

            List<LSADC_Channel> LSADC_ChannelList = new List<LSADC_Channel>();
            foreach (MeasurementChannel item in channels)
            {
                int channel = (int)item;
                LSADC_ChannelList.Add((LSADC_Channel)channel);
            }

            if (eloadChannel != EloadChannel.StartEloadChannel)
            {
                UpdateStatus = "Configuring VCONN";
                if (vCONNLoading == VCONNLoading.VCONN2)
                    Config_CC2_IRDrop();
                else if (vCONNLoading == VCONNLoading.VCONN1)
                    Config_CC1_IRDrop();

                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.Yes, 400, 8, "Configuring Vconn. Please wait for few minutes");
            }
            else
            {
                UpdateStatus = "Configuring VBUS";
                Config_VBUS_IRDrop();
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.Yes, 400, 8, "Configuring Vbus. Please wait for few minutes");
            }


            controller.StartCapture(channels, 1000, isIRdropEnabled, vCONNLoading.DeclaredName());
            UpdateStatus = "Streamer started";

            // Read after capture starts but before VBUS and the load are applied, so it samples
            // the port A current with no load drawn.
            slopCorrection = ModuleHelper.FindCurrentInitialOffset(LSADC_ChannelSlopCorrection);

            //Set VBUS Voltage
            if (eloadChannel == EloadChannel.StartEloadChannel)
            {
                controller.SetTesterVBUSVoltage((int)C2EloadInd.GlobalDeviceData, vbusVoltage, 5, ControllerPort.CommPort1);
            }

            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    controller.SetEloadVCONNLimit(2500, 6000, 1200, true, true, true, Error_Clear.disconnect, ControllerPort.CommPort1);
                    controller.Wait(1000);
                    controller.SetEloadVCONNLimit(2500, 6000, 1200, true, true, true, Error_Clear.disconnect, ControllerPort.CommPort2);
                }
            }

            List<string> exportLogs = new List<string>();
            exportLogs.Add("");
            exportLogs.Add("");
            exportLogs.Add("");
            exportLogs.Add("");
            exportLogs.Add("Debug Data");
            exportLogs.Add("");
            exportLogs.Add("");

            for (int j = 0; j < numberOfCycle; j++)
            {
                List<double> averageImpedenceList = new List<double>();
                mFinalValuesObjList = new List<VoltageAndCurrentValuesDB>();
                mFinalValue = new double[20];
                // With maxCurrent 1 and a step of 0.10, repeatedly adding 0.1 in floating point
                // ends near 0.9999999999999999, which still passes the <= test. That gives 11
                // steps from 0 up to about 1.0.
                for (double presentCurrent = 0; presentCurrent <= maxCurrent;)
                {
                    exportLogs.Add(string.Format("presentCurrent: {0}", presentCurrent));
                    exportLogs.Add("");
                    exportLogs.Add("");
                    if (StopProcess)
                    {
                        UpdateStatus = "Stopping the process please wait";
                        //reset
                        Reset(ControllerPort.CommPort1);
                        Reset(ControllerPort.CommPort2);

                        controller.StopCapture();
                        UpdateStatus = "Precess force stopped";
                        StopProcess = false;
                        return false;
                    }
                    //Config Eload
                    UpdateStatus = "Configuring eLoad";
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                    {
                        List<EloadConfig> eloadConfigs = new List<EloadConfig>();
                        EloadConfig config = null;
                        if (eloadChannel == EloadChannel.StartEloadChannel)
                        {
                            //skip IR Temp cut off flag false
                            config = new EloadConfig(C2EloadInd.EloadChannelOne, EloadMode.e_LoadRes, presentCurrent, false, 100, true, vCONNLoading, false);
                        }
                        else if (eloadChannel == EloadChannel.EndEloadChannel)
                        {
                            config = new EloadConfig(C2EloadInd.EloadChannelTwo, EloadMode.e_LoadRes, presentCurrent, false, 100, true, vCONNLoading, false);
                        }

                        eloadConfigs.Add(config);
                        controller.ConfigureEload(true, eloadConfigs, tester: ControllerPort.CommPort2);
                    }
                    else
                    {
                        controller.ConfigureEload(presentCurrent, eloadChannel, SwitchState.On, vCONNLoading, tester: ControllerPort.CommPort2);
                    }

                    controller.Wait(3000);

                    //Read LSADC
                    UpdateStatus = "Reading LSADC Data";
                    mLSADC_DataRead = controller.ReadLSADCregisters(LSADC_ChannelList);
                    controller.Wait(1000);

                    exportLogs.Add(string.Format("vCONNLoading {0}", vCONNLoading.DeclaredName()));
                    exportLogs.Add("");
                    exportLogs.Add("");
                    if (vCONNLoading == VCONNLoading.VCONN1)
                    {
                        foreach (LSADC_DataRead routine in mLSADC_DataRead)
                        {
                            if (routine.m_Channel == LSADC_Channel.CC1_Current_PortA)
                            {
                                CC1CurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC1 current dValue port A : " + CC1CurrentValuePA;

                                UpdateStatus = "CC1 current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1CurrentValuePA}, {rawPortACurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC1_Voltage_PortA)
                            {
                                CC1VoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC1 voltage dValue port A : " + CC1VoltageValuePA;
                                UpdateStatus = "CC1 voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1VoltageValuePA}, {rawPortAVoltageCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC1_Current_PortB)
                            {
                                CC1CurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC1 current dValue port B : " + CC1CurrentValuePB;
                                UpdateStatus = "CC1 current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1CurrentValuePB}, {rawPortBCurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC1_Voltage_PortB)
                            {
                                CC1VoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC1 voltage dValue port B : " + CC1VoltageValuePB;
                                UpdateStatus = "CC1 voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC1VoltageValuePB}, {rawPortBVoltageCount}");
                            }
                        }
                    }
                    else if (vCONNLoading == VCONNLoading.VCONN2)
                    {
                        foreach (LSADC_DataRead routine in mLSADC_DataRead)
                        {
                            if (routine.m_Channel == LSADC_Channel.CC2_Current_PortA)
                            {
                                CC2CurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC2 current dValue port A : " + CC2CurrentValuePA;
                                UpdateStatus = "CC2 current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2CurrentValuePA}, {rawPortACurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC2_Voltage_PortA)
                            {
                                CC2VoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC2 voltage dValue port A : " + CC2VoltageValuePA;
                                UpdateStatus = "CC2 voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2VoltageValuePA}, {rawPortAVoltageCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC2_Current_PortB)
                            {
                                CC2CurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "CC2 current dValue port B : " + CC2CurrentValuePB;
                                UpdateStatus = "CC2 current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2CurrentValuePB}, {rawPortBCurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.CC2_Voltage_PortB)
                            {
                                CC2VoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "CC2 voltage dValue port B : " + CC2VoltageValuePB;
                                UpdateStatus = "CC2 voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {CC2VoltageValuePB}, {rawPortBVoltageCount}");
                            }
                        }
                    }
                    else
                    {
                        foreach (LSADC_DataRead routine in mLSADC_DataRead)
                        {
                            if (routine.m_Channel == LSADC_Channel.VBUS_Current_PortA)
                            {
                                VBUSCurrentValuePA = (portACurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "VBUS current dValue port A : " + VBUSCurrentValuePA;
                                UpdateStatus = "VBUS current Count  port A : " + (rawPortACurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSCurrentValuePA}, {rawPortACurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.VBUS_Voltage_PortA)
                            {
                                VBUSVoltageValuePA = (portAVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "VBUS voltage dValue port A : " + VBUSVoltageValuePA;
                                UpdateStatus = "VBUS voltage Count  port A : " + (rawPortAVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSVoltageValuePA}, {rawPortAVoltageCount}");

                            }
                            if (routine.m_Channel == LSADC_Channel.VBUS_Current_PortB)
                            {
                                VBUSCurrentValuePB = (portBCurrent = Math.Abs(routine.dValue)).ToString("0.####");
                                UpdateStatus = "VBUS current dValue port B : " + VBUSCurrentValuePB;
                                UpdateStatus = "VBUS current Count  port B : " + (rawPortBCurrentCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSCurrentValuePB}, {rawPortBCurrentCount}");
                            }
                            if (routine.m_Channel == LSADC_Channel.VBUS_Voltage_PortB)
                            {
                                VBUSVoltageValuePB = (portBVoltage = routine.dValue).ToString("0.####");
                                UpdateStatus = "VBUS voltage dValue port B : " + VBUSVoltageValuePB;
                                UpdateStatus = "VBUS voltage Count  port B : " + (rawPortBVoltageCount = (int)routine.uiRawVal).ToString("0.####");
                                UpdateStatus = "";
                                exportLogs.Add($"{routine.m_Channel.DeclaredName()}, {VBUSVoltageValuePB}, {rawPortBVoltageCount}");
                            }
                        }
                    }

                    //Calculation
                    UpdateStatus = "";
                    // Example: voltage counts of 30000 at port A and 29800 at port B differ by
                    // 200. With an offset of 2000 and a port A current count of 1000 the impedance
                    // is 200 / 1000 = 0.2. An offset equal to the current count makes the divisor
                    // zero.
                    pa_pb_Voltage_ADC = Math.Abs(rawPortAVoltageCount - rawPortBVoltageCount);
                    if (portBCurrent != 0)
                        imp_ADC_Diff = Math.Abs(pa_pb_Voltage_ADC / (slopCorrection - rawPortACurrentCount));

                    if (presentCurrent != 0)
                        averageImpedenceList.Add(imp_ADC_Diff);

                    mFinalValue[0] = SETVOLTAGE;
                    mFinalValue[1] = presentCurrent;
                    mFinalValue[5] = portACurrent;
                    mFinalValue[6] = portBCurrent;
                    mFinalValue[7] = portAVoltage;
                    mFinalValue[8] = portBVoltage;
                    // Columns 9 and 10 hold count-based values here, while 5 to 8 still hold
                    // scaled readings, so the CSV table mixes both units for this method.
                    mFinalValue[9] = pa_pb_Voltage_ADC;
                    mFinalValue[10] = imp_ADC_Diff;
                    mFinalValuesObjList.Add(new VoltageAndCurrentValuesDB(mFinalValue));
                    if (eloadChannel == EloadChannel.StartEloadChannel)
                        presentCurrent += delay;
                    if (eloadChannel == EloadChannel.EndEloadChannel)
                        presentCurrent += End_Cable_Delay;

                }

                double impedanceWithouStart = 0;
                foreach (double value in averageImpedenceList)
                    impedanceWithouStart += value;

                // No conversion to milliohms here, unlike Start: averageImp_ADC stays a ratio of
                // counts, and VbusImpedence below truncates that ratio.
                averageImp_ADC = impedanceWithouStart / averageImpedenceList.Count;

                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    VbusImpedence = (int)averageImp_ADC;
                }

                double currentSlop = 0;
                double voltageSlop = 0;

                LSADC_Channel channelVoltage = LSADC_Channel.VBUS_Voltage_PortA;
                LSADC_Channel channelCurrent = LSADC_Channel.VBUS_Current_PortA;
                if (vCONNLoading == VCONNLoading.VCONN1)
                {
                    channelVoltage = LSADC_Channel.CC1_Voltage_PortA;
                    channelCurrent = LSADC_Channel.CC1_Current_PortA;
                }
                else if (vCONNLoading == VCONNLoading.VCONN2)
                {
                    channelVoltage = LSADC_Channel.CC2_Voltage_PortA;
                    channelCurrent = LSADC_Channel.CC2_Current_PortA;
                }

                Calculate_VSlope_ISlope(eloadChannel, ref currentSlop, ref voltageSlop, channelVoltage, channelCurrent);

                double IrDropVal = 0;
                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    // Example: an average of 0.2 gives 0.2 × 65536 = 13107.2, stored as 13107; the
                    // same 50 threshold then applies to the VBUS value.
                    IrDropVal = Math.Abs(averageImp_ADC * Math.Pow(2, 16));
                }
                else
                {
                    // For other application types the slope scaling from Start is applied to the
                    // count ratio with 2^12.
                    IrDropVal = Math.Abs((averageImp_ADC * voltageSlop) / (currentSlop * 1000) * Math.Pow(2, 12));
                }
                mIRDropValue = (int)(IrDropVal);

                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    if (mIRDropValue > 50)
                        IRDropVBUSValue = mIRDropValue;
                }
                else if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    if (vCONNLoading == VCONNLoading.VCONN1)
                        IRDropCC1Value = mIRDropValue;
                    else if (vCONNLoading == VCONNLoading.VCONN2)
                        IRDropCC2Value = mIRDropValue;
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Error: Cable IR drop error value 0");
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Error: Cable IR drop error value 2");
                }

                OutputFile.WriteLine("Voltage slop :" + voltageSlop.ToString());
                OutputFile.WriteLine("Current slop :" + currentSlop.ToString());
                OutputFile.WriteLine("IR Drop Calibration");
                OutputFile.WriteLine("Cable Name:," + strcablename);
                // Logs the count-based average under the same "Avg Impedence" label that Start
                // uses for milliohms.
                OutputFile.WriteLine("Avg Impedence : ," + averageImp_ADC.ToString());
                OutputFile.WriteLine("FRAM Value : ," + mIRDropValue.ToString());
                OutputFile.WriteLine("Voltage,Current,Port A Current,Port B Current, Port A Voltage,Port B Voltage,PortA - PortB, Imp Diff");

                UpdateStatus = "--------------------------------";
                UpdateStatus = "Voltage slop :" + voltageSlop.ToString();
                UpdateStatus = "Current slop :" + currentSlop.ToString();
                UpdateStatus = "IR Drop Calibration";
                UpdateStatus = "Cable Name: " + strcablename;
                UpdateStatus = "Avg Impedence : " + averageImp_ADC.ToString();
                UpdateStatus = "FRAM Value : " + mIRDropValue.ToString();
                UpdateStatus = "--------------------------------";


                string tempMessage = "";
                // Uses the same thresholds as Start: a mean voltage above 2.0 V, and a current
                // delta of at most 0.30 A or 30 % of the set current below 2 A.
                foreach (VoltageAndCurrentValuesDB valuesDB in mFinalValuesObjList)
                {
                    double minExpectedVoltage = 2.0;
                    double avgVoltage = (valuesDB.IRDropVoltagePA + valuesDB.IRDropVoltagePB) / 2;

                    double expectedCurrentDelta = 0.30;

                    double avgCurrent = (valuesDB.IRDropCurrentPA + valuesDB.IRDropCurrentPB) / 2;
                    double currentDelta = Math.Abs(valuesDB.Current - avgCurrent);
                    if (valuesDB.Current < 2.0)
                    {
                        expectedCurrentDelta = valuesDB.Current * 0.30;
                    }

                    string msg = "";
                    if (valuesDB.Current != 0)
                    {
                        if (avgVoltage <= minExpectedVoltage)
                            msg += "Voltage is not in the expected range";

                        if (currentDelta > expectedCurrentDelta)
                            msg += "Current is not in the expected range";
                    }

                    tempMessage += msg;

                    OutputFile.WriteLine($"{valuesDB.Voltage}," +
                        $"{valuesDB.Current}," +
                        $"{valuesDB.IRDropCurrentPA}," +
                        $"{valuesDB.IRDropCurrentPB}," +
                        $"{valuesDB.IRDropVoltagePA}," +
                        $"{valuesDB.IRDropVoltagePB}," +
                        $"{valuesDB.IRDropVoltagePAPB}," +
                        $"{valuesDB.ImpedanceDifference}," + msg);
                }

                if (!string.IsNullOrEmpty(tempMessage))
                {
                    error += "Obtained values are not in expected range";
                }
            }

            try
            {
                if (exportLogs.Count > 0)
                {
                    for (int i = 0; i < exportLogs.Count; i++)
                    {
                        OutputFile.WriteLine(exportLogs[i]);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exportLogs[i]);
                    }
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name);
            }

            //For Stopping the Streamer
            controller.StopCapture(5000, vCONNLoading.DeclaredName());
            UpdateStatus = "Streaming stopped";

            // Same teardown order as Start: register-level zeroing and disable on both testers for
            // C2, then the channel-level zeroing on tester 2.
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                List<EloadConfig> eloadConfigFlags = new List<EloadConfig>();
                EloadConfig config = null;
                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    //skip IR Temp cut off flag false
                    config = new EloadConfig(C2EloadInd.GlobalRegister, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                else if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    config = new EloadConfig(C2EloadInd.EloadRegister, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                eloadConfigFlags.Add(config);
                controller.ConfigureEload(true, eloadConfigFlags, tester: ControllerPort.CommPort2);
                controller.ConfigureEload(false, null, tester: ControllerPort.CommPort2);

                controller.ConfigureEload(true, eloadConfigFlags, tester: ControllerPort.CommPort1);
                controller.ConfigureEload(false, null, tester: ControllerPort.CommPort1);
            }
            else
            {
                Reset(ControllerPort.CommPort1);
            }

            UpdateStatus = "Rest port A";
            //reset
            if (FWAppObj.FWHost.ApplicationType == AppType.C2)
            {
                List<EloadConfig> eloadConfigFlags = new List<EloadConfig>();
                EloadConfig config = null;
                if (eloadChannel == EloadChannel.StartEloadChannel)
                {
                    //skip IR Temp cut off flag false
                    config = new EloadConfig(C2EloadInd.EloadChannelOne, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                else if (eloadChannel == EloadChannel.EndEloadChannel)
                {
                    config = new EloadConfig(C2EloadInd.EloadChannelTwo, EloadMode.e_LoadRes, 0.00, false, 100, true, vCONNLoading, false);
                }
                eloadConfigFlags.Add(config);
                controller.ConfigureEload(true, eloadConfigFlags, tester: ControllerPort.CommPort2);
                controller.ConfigureEload(false, null, tester: ControllerPort.CommPort2);
            }
            else
            {
                Reset(ControllerPort.CommPort2);
            }

            UpdateStatus = "Rest port B";
            // Leaves StopProcess set, as Start does, until the next sweep clears it on entry.
            StopProcess = true;
            return true;
        }
    }
}
