/*
 * Runs a four-port power capacity test on two controllers. Ports One and Two belong to the first
 * controller and ports Three and Four to the second. RunTest connects both controllers and starts
 * capture, then calls MainPort_C1_P1 twice, once with the normal orientation and once flipped.
 * Each pass walks the main port's PDOs: it requests a contract and ramps the e-load on the main
 * port, then on the other three ports in a chain that stops at the first failed request. Every
 * port step adds an entry to a shared Iteration_Data list, which RunTest then validates against
 * captured messages and ADC reads before writing CSV, HTML and trace reports. Each helper call
 * acts on whichever controller index and active port the previous call left selected in
 * objController and tbtConfigHelper.
 */
using System;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using C2APIScript.Helpers;
using C2APIScript.Model;
using C2APIScript.ViewModel;
using SelvaDex;
using IxneRio;
using NorveVo;
using TestCaseHelper;
using static AppFrameWork.FWAppObj;

namespace C2APIScript.TBT_Scripts.Script
{
    /// <summary>
    /// Holds the state that RunTest and its helpers share for one run: the validation data that
    /// gathers results, the report path and two wait values. ControllerOneIndex,
    /// ControllerTwoIndex, VbusVolt, VbusCurr, IsTesterCapability and IpAddressCollec come from
    /// TBTBase and are used here as they are.
    /// </summary>
    class TBT_2_12_Power_Capacity_Device_Four_Port : TBTBase
    {
        /// <summary>
        /// Created anew at the start of each RunTest. The MainPort methods write min and max PDO
        /// results into its TestDetails.TestResultObject, and RunTest returns that same object. It
        /// must therefore be assigned before any helper runs.
        /// </summary>
        public Port_Validation_Data FourPort_Validation_Data = null;
        /// <summary>
        /// Passed to SetMOIReportPath during setup. At the end, the files gathered in the
        /// controller's report folder are moved to the path read back through GetMOIReportPath.
        /// </summary>
        string finalReportPath;
        /// <summary>
        /// Passed to WaitFor at the start of the run, after each attach and before each port's PDO
        /// list is read. In this class it is used only as a wait value and never as a load setting.
        /// </summary>
        private int defaultLoad = 500;
        /// <summary>
        /// Passed to WaitFor only after a full chain succeeds on all four ports and its assertion
        /// timestamp is inserted, so it sets how long the complete load is held for each PDO.
        /// </summary>
        private int eloadDuration;

        /// <summary>
        /// Only stores its arguments; no controller is touched until RunTest runs. ipAdds is later
        /// read by enumeration position rather than by key, so its entry order decides which
        /// address goes to which controller.
        /// </summary>
        public TBT_2_12_Power_Capacity_Device_Four_Port(System.Collections.Generic.Dictionary<int, string> ipAdds, string reportPath, int loadDuration)
        {
            this.IpAddressCollec = ipAdds;
            this.finalReportPath = reportPath;
            this.eloadDuration = loadDuration;
        }
        /// <summary>
        /// Drives the whole test and returns FourPort_Validation_Data.TestDetails.TestResultObject.
        /// If either controller fails to initialize, nothing after setup runs and the object is
        /// returned as first prepared. If an exception is thrown, it is written to the console and
        /// the same object is returned with whatever results were recorded before the failure.
        /// </summary>
        internal override PDTestResult RunTest()
        {
            try
            {
                // The declared name of the test enum serves as the execution name. It tags the
                // result object, the validation helper's results, the capture labels and the
                // summary report, so all of them match.
                string execName = ComplianceTestEnum.TBT_2_12.DeclaredName();
                string tbtVersion = "TBT_2_12";
                // A single controller object serves both hardware units. SetControllerIndex
                // chooses which unit the later calls act on, so every block below sets the index
                // it needs before acting.
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                TBT_Config_Helper tbtConfigHelper = new TBT_Config_Helper(objController);
                TBT_Validation_Helper tbtValidationHelper = new TBT_Validation_Helper(objController);
                // Shared by both MainPort_C1_P1 passes; each completed PDO iteration adds one
                // entry. After the run it holds the normal-orientation iterations followed by at
                // most one flipped iteration, and every validation step later reads this list.
                System.Collections.Generic.List<Iteration_Data> fourPortIterDatas = new System.Collections.Generic.List<Iteration_Data>();
                FourPort_Validation_Data = new Port_Validation_Data();
                // Registers the test identity, group and version on the validation data. It is
                // marked as selected and given the sink MOI mode before any controller work
                // starts.
                FourPort_Validation_Data.UpdateTestDetails(ComplianceTestEnum.TBT_2_12, execName, TestGroup.Thunderbolt, new SupportedDevice(false, true, false, false, false, true), tbtVersion);
                FourPort_Validation_Data.TestDetails.MoiEnumValue = PDAppMode.PDSNK;
                FourPort_Validation_Data.TestDetails.IsSelected = true;
                tbtValidationHelper.ComplianceTestEnum = execName;
                PDTestResult finalTestResult = new PDTestResult(execName);
                // These four labels name the CSV and HTML packet files written after validation.
                // Each label combines the execution name with a controller and port tag.
                string firstCtrlFirstPort = $"{execName}Ctrl1_Port1_Capture";
                string firstCtrlSecPort = $"{execName}Ctrl1_Port2_Capture";
                string secCtrlFirstPort = $"{execName}Ctrl2_Port1_Capture";
                string secCtrlSecPort = $"{execName}Ctrl2_Port2_Capture";
                objController.WaitFor(defaultLoad);
                #region Setup the connection and get final active port details
                // Test mode is switched on before the controllers are set up, and controller one
                // is selected for its Initialize call.
                objController.ApiHelper.SetTestMode(true);
                objController.SetControllerIndex(ControllerOneIndex);
                // The same fallback address is used for both controllers when IpAddressCollec is
                // null or has fewer than two entries. With it, both Initialize calls receive the
                // same address.
                var firstCtrlSerialNo = "192.168.255.1";
                var secCtrlSerialNo = "192.168.255.1";
                // ElementAt picks entries by enumeration position, using ControllerOneIndex and
                // ControllerTwoIndex as positions rather than as dictionary keys. The Count check
                // requires at least two entries before either is read.
                if (IpAddressCollec != null && IpAddressCollec.Count > 1)
                {
                    firstCtrlSerialNo = IpAddressCollec.ElementAt(ControllerOneIndex).Value;
                    secCtrlSerialNo = IpAddressCollec.ElementAt(ControllerTwoIndex).Value;
                }
                // Each Initialize call gets the controller's own index, and the last flag is true
                // only for the first controller. The rest of the test runs only when both calls
                // return 0; any other status on either one goes to the failure message.
                var setupStatusFirst = objController.Initialize(firstCtrlSerialNo, ControllerOneIndex, true);
                Console.WriteLine($"Controller-1 staus {setupStatusFirst}");
                objController.SetControllerIndex(ControllerTwoIndex);
                var setupStatusSec = objController.Initialize(secCtrlSerialNo, ControllerTwoIndex, false);
                Console.WriteLine($"Controller-2 staus {setupStatusSec}");
                Console.Clear();
                // Both statuses must be exactly 0. At this point controller two is still selected
                // from its Initialize call.
                if (setupStatusFirst == 0 && setupStatusSec == 0)
                {
                    objController.SetControllerIndex(ControllerOneIndex);
                    // The resistance values are loaded into the model once per controller, so the
                    // index is switched before each call. This leaves controller two selected when
                    // setup ends.
                    USB_PDModule.ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    objController.SetControllerIndex(ControllerTwoIndex);
                    USB_PDModule.ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    #endregion Setup the connection

                    #region Create Folder and Move report to test folder
                    // The report folder is created first and its path is kept for every report
                    // written below. The final report path is registered now so that the move at
                    // the end can read it back.
                    objController.CreateReportFolder();
                    string reportFolderPath = objController.GetReportFolderPath();
                    objController.SetMOIReportPath(finalReportPath);
                    #endregion

                    #region CC Line A Orientation measurement
                    // One ADC channel list is read once and used for both capture starts, so the
                    // two controllers capture the same channels.
                    var listofChnls = tbtConfigHelper.GetADCChannels();

                    // Controller two is still selected here, so this mode change and the first
                    // StartCapture apply to controller two. Its CC-line streaming timer is reset
                    // before controller one is selected and given the same mode and capture start.
                    // IsMultiControllerMode is set on the host between the mode change and the
                    // first capture start.
                    objController.SetControllerMode(SelvaDex.ControllerMode.SNK, SelvaDex.ControllerPort.One);
                    AppFrameWork.FWAppObj.FWHost.IsMultiControllerMode = true;
                    objController.StartCapture(listofChnls, 100, false, false, false, 1, SelvaDex.ControllerPort.One, false);
                    objController.CCLineStreamingTimerReset(ControllerTwoIndex);
                    objController.SetControllerIndex(ControllerOneIndex);
                    objController.SetControllerMode(SelvaDex.ControllerMode.SNK, SelvaDex.ControllerPort.One);
                    objController.StartCapture(listofChnls, 100, false, false, false, 1, SelvaDex.ControllerPort.One, false);
                    // Timestamp assertion is enabled on controller one before the main-port
                    // passes. During those passes, each fully loaded chain inserts an assertion
                    // timestamp on that controller.
                    objController.EnableDisable_TimeStampAssertion(true);
                    bool isCClineFlip = false;
                    Console.WriteLine("Attach");
                    // Progress moves through 0, 4, 7 and finally 8 as the normal pass, the flipped
                    // pass, the ADC reads and the report move complete.
                    tbtValidationHelper.UpdateProgressStatus(CommonTestConstants.TEST_STATUS_0_PER);
                    // First pass with the normal orientation. It walks every usable fixed PDO of
                    // port One and ends with all four ports detached.
                    MainPort_C1_P1(objController, tbtConfigHelper, tbtValidationHelper, fourPortIterDatas, isCClineFlip);
                    tbtValidationHelper.UpdateProgressStatus(4);
                    isCClineFlip = true;
                    // Second pass with the flipped orientation. Inside MainPort_C1_P1 the flip
                    // flag breaks the loop after the first stored iteration, so this pass adds at
                    // most one entry to the list.
                    MainPort_C1_P1(objController, tbtConfigHelper, tbtValidationHelper, fourPortIterDatas, isCClineFlip);
                    tbtValidationHelper.UpdateProgressStatus(7);
                    // Streamer reading on controller one starts only after both passes have
                    // finished and detached every port. A long wait follows before the ADC reads.
                    objController.StartReadingStreamerData(ControllerOneIndex);
                    objController.WaitFor(8000);
                    // measure and validate
                    objController.SetControllerIndex(ControllerOneIndex);
                    // The controllers' ADC reads run one after the other: enable, wait, poll
                    // CheckDecodingStatus every 500 until it returns true, then disable. The loop
                    // exits only when decoding reports done.
                    objController.Control_ADC_Read(true);
                    objController.WaitFor(5100);
                    while (!objController.CheckDecodingStatus())
                    {
                        objController.WaitFor(500);
                    }
                    objController.Control_ADC_Read(false);
                    // Controller one's real-time ADC state is reset before controller two is
                    // selected for its own read, so the two reads never overlap.
                    objController.Reset_RT_ADC();
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.Control_ADC_Read(true);
                    objController.WaitFor(5100);
                    while (!objController.CheckDecodingStatus())
                    {
                        objController.WaitFor(500);
                    }
                    objController.Control_ADC_Read(false);
                    #endregion CC Line A Orientation measurement

                    #region Message Capture Start
                    // StopCapture runs while controller two is still selected, so the first two
                    // GetMessages calls read controller two's ports One and Two. The index then
                    // moves to controller one for the next two reads.
                    objController.StopCapture(5000);
                    var firstCt1P1Msgs = objController.GetMessages(SelvaDex.ControllerPort.One, true);
                    var firstCt1P2Msgs = objController.GetMessages(SelvaDex.ControllerPort.Two, true);
                    objController.SetControllerIndex(ControllerOneIndex);
                    var secCt1P1Msgs = objController.GetMessages(SelvaDex.ControllerPort.One, true);
                    var secCt1P2Msgs = objController.GetMessages(SelvaDex.ControllerPort.One, true);
                    // Measuremment Validation
                    tbtValidationHelper.Update_TS_Assertion(fourPortIterDatas, secCt1P1Msgs);
                    // Runs after the timestamp update on the same iteration list. The timestamp
                    // update receives controller one's port One messages, because every full chain
                    // inserts its assertion timestamp on that port. Measurements are then filled
                    // in and the hardware drop is added, and ValidateTheMeasurement writes its
                    // verdicts into FourPort_Validation_Data. The four calls run in this order
                    // over one list.
                    tbtValidationHelper.UpdateTheMeasurement(fourPortIterDatas);
                    tbtValidationHelper.AddHardwareDrop(fourPortIterDatas);
                    tbtValidationHelper.ValidateTheMeasurement(fourPortIterDatas, FourPort_Validation_Data, true);
                    #endregion Message Capture End

                    #region Save the information on Report
                    // The two message lists read from controller two are written first, each as a
                    // CSV file and an HTML page under one of the capture labels. Controller one is
                    // then selected, its two port lists are read again and written in the same
                    // way.
                    objController.SaveTestPDPacketInCSV(firstCt1P1Msgs, secCtrlFirstPort, true);
                    objController.SaveHTMLForPDPacketsForFourPort(firstCt1P1Msgs, reportFolderPath, secCtrlFirstPort, tbtVersion);
                    objController.SaveTestPDPacketInCSV(firstCt1P2Msgs, secCtrlSecPort, true);
                    objController.SaveHTMLForPDPacketsForFourPort(firstCt1P2Msgs, reportFolderPath, secCtrlSecPort, tbtVersion);
                    objController.SetControllerIndex(ControllerOneIndex);
                    var getCt2P1Pkts = objController.GetMessages(SelvaDex.ControllerPort.One, true);
                    var getCt2P2Pkts = objController.GetMessages(SelvaDex.ControllerPort.Two, true);
                    objController.SaveTestPDPacketInCSV(getCt2P1Pkts, firstCtrlFirstPort, true);
                    objController.SaveHTMLForPDPacketsForFourPort(getCt2P1Pkts, reportFolderPath, firstCtrlFirstPort, tbtVersion);
                    objController.SaveTestPDPacketInCSV(getCt2P2Pkts, firstCtrlSecPort, true);
                    objController.SaveHTMLForPDPacketsForFourPort(getCt2P2Pkts, reportFolderPath, firstCtrlSecPort, tbtVersion);
                    // The result object is handed to the validation helper only after all four
                    // packet reports are written, and the HTML summary is saved last.
                    tbtValidationHelper.AddTestResult(FourPort_Validation_Data.TestDetails.TestResultObject);
                    objController.SaveTestSummary_InHTML(reportFolderPath, execName, tbtVersion, true);
                    #endregion Message Capture End

                    #region StreamerData Capture
                    // Streamer data is flushed for each controller in turn, starting with
                    // controller one because it is still selected. The sniffer is turned off, the
                    // file buffer update is switched on, then after a wait the data is written,
                    // and the test details and a trace file are saved. The sniffer is then turned
                    // back on and its data reset.
                    objController.Control_Sniffer(false);
                    objController.ControlFileBufferUpdate(true);
                    objController.WaitFor(5400);
                    objController.WriteData_ToFile();
                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile($"{tbtVersion}_Trace_1");
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();
                    // For Controller 2
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.Control_Sniffer(false);
                    objController.ControlFileBufferUpdate(true);
                    objController.WaitFor(5400);
                    objController.WriteData_ToFile();
                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile($"{tbtVersion}_Trace_2");
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();
                    #endregion StreamerData Capture

                    #region Board Calib Reset
                    // The calibration and real-time ADC resets run while controller two is still
                    // selected. Each controller's link is then disposed with its own index
                    // selected first.
                    objController.Reset_BoardCalibData();
                    objController.Reset_RT_ADC();
                    objController.SetControllerIndex(ControllerOneIndex);
                    objController.DisposeBRIVATRAControllerLink(ControllerOneIndex);
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.DisposeBRIVATRAControllerLink(ControllerTwoIndex);
                    #endregion

                    #region Move the report to test folder
                    // Moves everything gathered in the report folder created during setup to the
                    // path set through SetMOIReportPath, then sets progress to its last stage.
                    objController.MoveReportFiles(reportFolderPath, objController.GetMOIReportPath());
                    tbtValidationHelper.UpdateProgressStatus(8);
                    #endregion
                    Console.Write($"--->Detach");
                    Console.WriteLine($"{execName} execution end");
                    objController.WaitFor(500);
                }
                else
                {
                    // Reached when either Initialize call returned a nonzero status. No capture,
                    // measurement or report runs, and the result object is returned as first
                    // prepared.
                    Console.WriteLine($"Controller connection failed");
                }
            }
            catch (Exception err)
            {
                // Any exception ends the run early at the point where it was thrown. The method
                // still returns the result object, holding whatever was recorded up to that point.
                Console.WriteLine(err);
            }
            return FourPort_Validation_Data.TestDetails.TestResultObject;
        }

        /// <summary>
        /// Runs the same four-port chain as MainPort_C1_P1 with port Four on controller two as the
        /// main port, in the order Four, Three, One, Two. It makes no EPR request and applies no
        /// supply-type filter, and its assertion timestamp carries 4 as the last argument. The loop
        /// bound comes from the first PDO read, but each iteration reads the list again and stops
        /// once the index passes the new count.
        /// </summary>
        private void MainPort_C2_P2(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, System.Collections.Generic.List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip = false)
        {
            try
            {
                objController.SetControllerIndex(ControllerTwoIndex);
                // SetCommPort is pointed at the main port only; the later ports in the chain are
                // reached through SetActivePort alone.
                tbtConfigHelper.SetActivePort(ControllerPort.Four);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isCCLineFlip);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                // Max PDO Validation
                var p2tsStStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                // The main port's list gets max-PDO validation once, before the loop. Ports Two
                // and Four pass false with the list as the third argument, while ports One and
                // Three pass true with it as the second.
                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MaxPDO(false, null, p2tsStStc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                // Max PDO End

                for (int pdoSetIndex = 0; pdoSetIndex < p2tsStStc.Count; pdoSetIndex++)
                {
                    // The list is read again on every iteration. If the fresh list is shorter than
                    // the loop index, the loop breaks instead of reading past its end.
                    var p2pdoCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                    if (pdoSetIndex < p2pdoCollec.Count)
                    {
                        var iterationData = new Iteration_Data();
                        // The main port uses the PDO at the loop index: PsIndex + 1 becomes the
                        // first model value and pdoSetIndex + 1 the recorded PDO index, so a third
                        // entry with PsIndex 2 gives 3 and 3. Throughout the class, GetVconnPower
                        // takes false for ports Two and Four and true for ports One and Three.
                        var configModel = new Tbt_Config_Model(p2pdoCollec[pdoSetIndex].PsIndex + 1, p2pdoCollec[pdoSetIndex].Voltage, p2pdoCollec[pdoSetIndex].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), pdoSetIndex + 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                        var result = tbtConfigHelper.Execute_Request_Api(configModel);
                        // The load ramp is applied and the port entry recorded whatever the
                        // request returned. The result decides only whether the chain goes on to
                        // the next port.
                        Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                        // isMainPort true marks this as the iteration's first entry; the following
                        // ports keep the default false.
                        ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData, true);
                        // Validate the Public PDO Capabilites and execute the request
                        if (result)
                        {
                            // The chain moves to port Three, still on controller two. On the first
                            // iteration it is given its orientation and attached; in later
                            // iterations it is still attached from that first one.
                            tbtConfigHelper.SetActivePort(ControllerPort.Three);
                            if (pdoSetIndex == 0)
                            {
                                tbtConfigHelper.SetRa(isCCLineFlip);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }
                            objController.WaitFor(defaultLoad);
                            var p1tsPRStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            // After the main port, each port gets min-PDO validation and requests
                            // its first PDO, always with PDO index 1. When that list is null or
                            // empty, the model falls back to PS index 1 with VbusVolt and VbusCurr
                            // from the base class.
                            USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(true, p1tsPRStc, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                            if (p1tsPRStc?.Count > 0)
                            {
                                configModel = new Tbt_Config_Model(p1tsPRStc[0].PsIndex + 1, p1tsPRStc[0].Voltage, p1tsPRStc[0].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            else
                            {
                                configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            result = tbtConfigHelper.Execute_Request_Api(configModel);
                            Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                            ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                            if (result)
                            {
                                // Port One belongs to controller one, so the index is switched
                                // before the port is selected. Port Two then follows on the same
                                // controller without another switch.
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.One);
                                if (pdoSetIndex == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                                objController.WaitFor(defaultLoad);
                                var p1tsStStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                // The tester description follows the controller that owns the
                                // port: ControllerOneIndex for ports One and Two, and
                                // ControllerTwoIndex for ports Three and Four.
                                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(true, p1tsStStc, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                if (p1tsStStc?.Count > 0)
                                {
                                    configModel = new Tbt_Config_Model(p1tsStStc[0].PsIndex + 1, p1tsStStc[0].Voltage, p1tsStStc[0].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                else
                                {
                                    configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                result = tbtConfigHelper.Execute_Request_Api(configModel);
                                Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                                ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                // Validate the Public PDO Capabilites and execute the request
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.Two);
                                    if (pdoSetIndex == 0)
                                    {
                                        tbtConfigHelper.SetRa(isCCLineFlip);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    var p2tsStStt = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, p2tsStStt, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                    if (p2tsStStt?.Count > 0)
                                    {
                                        configModel = new Tbt_Config_Model(p2tsStStt[0].PsIndex + 1, p2tsStStt[0].Voltage, p2tsStStt[0].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    else
                                    {
                                        configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    result = tbtConfigHelper.Execute_Request_Api(configModel);
                                    Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                    if (result)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.One);
                                        // Reached only when all four requests succeeded. The
                                        // timestamp is inserted on controller one's port One with
                                        // the iteration number pdoSetIndex + 1 and 4 as the last
                                        // argument, then the full load is held for eloadDuration.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoSetIndex + 1, 4);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // The unwind resets the ports in the reverse order of the
                                    // chain and selects each port's controller first, because the
                                    // nested path may have left the other controller active. A
                                    // port is reset exactly when its request was attempted,
                                    // whatever that request returned.
                                    objController.SetControllerIndex(ControllerOneIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.Two);
                                    // Every reset uses the same model of literal values through
                                    // Config_And_Execute_Request_Api, and its result is not
                                    // checked.
                                    configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.One);
                                configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                            }
                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.Three);
                            configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        }
                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.Four);
                        configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        // Add the Iteration to Collection
                        fourPortIterDatas.Add(iterationData);
                        // The iteration is stored after all resets and holds one entry per port
                        // whose request was attempted; a chain that fails at its second port holds
                        // two entries. With the flipped orientation, the loop stops after this
                        // first stored iteration.
                        if (isCCLineFlip)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A fresh list that has become shorter than the index ends the loop for
                        // good.
                        break;
                    }
                }
                // All four ports are detached on the normal path, each pair with its own
                // controller selected. The catch below only logs.
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.One);
                objController.Detach(ControllerPort.Two);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.Three);
                objController.Detach(ControllerPort.Four);
            }
            catch (Exception ex)
            {
                // Logs the method name joined with the exception text at error level.
                FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Runs the four-port chain with port Three on controller two as the main port, in the
        /// order Three, Four, One, Two, and inserts its assertion timestamp with 3 as the last
        /// argument. Like MainPort_C2_P2, it attaches the later ports only on the first iteration,
        /// makes no EPR request and breaks when the fresh PDO list becomes shorter than the index.
        /// </summary>
        private void MainPort_C2_P1(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, System.Collections.Generic.List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip = false)
        {
            try
            {
                objController.SetControllerIndex(ControllerTwoIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.Three);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isCCLineFlip);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                // Max PDO Validation
                var p2tsStStt = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                // Port Three passes true with its list as the second argument, as port One does.
                // The list's count at this point fixes the loop bound.
                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MaxPDO(true, p2tsStStt, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                // Max PDO End

                for (int pdoSetIndex = 0; pdoSetIndex < p2tsStStt.Count; pdoSetIndex++)
                {
                    var p2pdoCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                    if (pdoSetIndex < p2pdoCollec.Count)
                    {
                        var iterationData = new Iteration_Data();
                        // The main port's model takes the PDO at the loop index and GetVconnPower
                        // with true, because port Three is grouped with port One. The load ramp
                        // that follows uses the P1 helper for the same reason.
                        var configModel = new Tbt_Config_Model(p2pdoCollec[pdoSetIndex].PsIndex + 1, p2pdoCollec[pdoSetIndex].Voltage, p2pdoCollec[pdoSetIndex].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), pdoSetIndex + 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                        var result = tbtConfigHelper.Execute_Request_Api(configModel);
                        Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                        ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData, true);
                        // Validate the Public PDO Capabilites and execute the request
                        if (result)
                        {
                            // Port Four shares controller two with the main port, so no index
                            // switch precedes it. It uses the P2 ramp and GetVconnPower with
                            // false.
                            tbtConfigHelper.SetActivePort(ControllerPort.Four);
                            if (pdoSetIndex == 0)
                            {
                                tbtConfigHelper.SetRa(isCCLineFlip);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }
                            objController.WaitFor(defaultLoad);
                            var p1tsGTStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, p1tsGTStc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                            if (p1tsGTStc?.Count > 0)
                            {
                                configModel = new Tbt_Config_Model(p1tsGTStc[0].PsIndex + 1, p1tsGTStc[0].Voltage, p1tsGTStc[0].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            else
                            {
                                configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            result = tbtConfigHelper.Execute_Request_Api(configModel);
                            Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                            ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                            if (result)
                            {
                                // The chain crosses to controller one for port One; that
                                // controller stays selected for port Two and for the timestamp
                                // that follows.
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.One);
                                if (pdoSetIndex == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                                objController.WaitFor(defaultLoad);
                                var p1tsPRStt = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(true, p1tsPRStt, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                if (p1tsPRStt?.Count > 0)
                                {
                                    configModel = new Tbt_Config_Model(p1tsPRStt[0].PsIndex + 1, p1tsPRStt[0].Voltage, p1tsPRStt[0].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                else
                                {
                                    configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                result = tbtConfigHelper.Execute_Request_Api(configModel);
                                Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                                ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                // Validate the Public PDO Capabilites and execute the request
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.Two);
                                    if (pdoSetIndex == 0)
                                    {
                                        tbtConfigHelper.SetRa(isCCLineFlip);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    var p2tsStStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, p2tsStStc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                    if (p2tsStStc?.Count > 0)
                                    {
                                        configModel = new Tbt_Config_Model(p2tsStStc[0].PsIndex + 1, p2tsStStc[0].Voltage, p2tsStStc[0].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    else
                                    {
                                        configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    result = tbtConfigHelper.Execute_Request_Api(configModel);
                                    Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                    if (result)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.One);
                                        // 3 identifies this chain in the assertion timestamp,
                                        // which is always placed on controller one's port One
                                        // whichever port is main.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoSetIndex + 1, 3);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // The resets run in the order Two, One, Four, Three, each
                                    // behind its own controller selection.
                                    objController.SetControllerIndex(ControllerOneIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.Two);
                                    configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.One);
                                configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                            }
                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.Four);
                            configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        }
                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.Three);
                        configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        // Add the Iteration to Collection
                        fourPortIterDatas.Add(iterationData);
                        // Only the first iteration is kept when the orientation is flipped.
                        // Otherwise the loop goes on while the fresh PDO list still covers the
                        // index.
                        if (isCCLineFlip)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.One);
                objController.Detach(ControllerPort.Two);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.Three);
                objController.Detach(ControllerPort.Four);
            }
            catch (Exception ex)
            {
                FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Runs the four-port chain with port Two on controller one as the main port, in the order
        /// Two, One, Three, Four, and inserts its assertion timestamp with 2 as the last argument.
        /// Its attach, re-read and break rules match the other non-EPR variants.
        /// </summary>
        private void MainPort_C1_P2(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, System.Collections.Generic.List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip = false)
        {
            try
            {
                objController.SetControllerIndex(ControllerOneIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.Two);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isCCLineFlip);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                // Max PDO Validation
                var p1tsStPRc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                // Port Two passes false with its list as the third argument, matching port Four,
                // and the tester description comes from controller one.
                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MaxPDO(false, null, p1tsStPRc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                // Max PDO End

                for (int pdoSetIndex = 0; pdoSetIndex < p1tsStPRc.Count; pdoSetIndex++)
                {
                    var p1pdoCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                    if (pdoSetIndex < p1pdoCollec.Count)
                    {
                        var iterationData = new Iteration_Data();
                        // The main port's model uses GetVconnPower with false and, after the
                        // request, the P2 ramp, as every port Two or Four step in this class does.
                        var configModel = new Tbt_Config_Model(p1pdoCollec[pdoSetIndex].PsIndex + 1, p1pdoCollec[pdoSetIndex].Voltage, p1pdoCollec[pdoSetIndex].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), pdoSetIndex + 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                        var result = tbtConfigHelper.Execute_Request_Api(configModel);
                        Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                        ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData, true);
                        // Validate the Public PDO Capabilites and execute the request
                        if (result)
                        {
                            // Port One shares controller one with the main port, so it needs no
                            // index switch. On the first iteration only, it is given its
                            // orientation and attached.
                            tbtConfigHelper.SetActivePort(ControllerPort.One);
                            if (pdoSetIndex == 0)
                            {
                                tbtConfigHelper.SetRa(isCCLineFlip);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }
                            objController.WaitFor(defaultLoad);
                            var p1tsStStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(true, p1tsStStc, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                            if (p1tsStStc?.Count > 0)
                            {
                                configModel = new Tbt_Config_Model(p1tsStStc[0].PsIndex + 1, p1tsStStc[0].Voltage, p1tsStStc[0].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            else
                            {
                                configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            result = tbtConfigHelper.Execute_Request_Api(configModel);
                            Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                            ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                            if (result)
                            {
                                // The chain crosses to controller two for port Three, then stays
                                // on it for port Four.
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.Three);
                                if (pdoSetIndex == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                                objController.WaitFor(defaultLoad);
                                var p2tsStStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(true, p2tsStStc, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                if (p2tsStStc?.Count > 0)
                                {
                                    configModel = new Tbt_Config_Model(p2tsStStc[0].PsIndex + 1, p2tsStStc[0].Voltage, p2tsStStc[0].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                else
                                {
                                    configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                result = tbtConfigHelper.Execute_Request_Api(configModel);
                                Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                                ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                // Validate the Public PDO Capabilites and execute the request
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.Four);
                                    if (pdoSetIndex == 0)
                                    {
                                        tbtConfigHelper.SetRa(isCCLineFlip);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    var p1tsGTStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, p1tsGTStc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                    if (p1tsGTStc?.Count > 0)
                                    {
                                        configModel = new Tbt_Config_Model(p1tsGTStc[0].PsIndex + 1, p1tsGTStc[0].Voltage, p1tsGTStc[0].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    else
                                    {
                                        configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    result = tbtConfigHelper.Execute_Request_Api(configModel);
                                    Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                    if (result)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.One);
                                        // 2 identifies this chain in the timestamp inserted on
                                        // controller one's port One before the full load is held.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoSetIndex + 1, 2);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // The resets run in the order Four, Three, One, Two, and each
                                    // selects its port's controller before setting the active
                                    // port.
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.Four);
                                    configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                                }
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.Three);
                                configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                            }
                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.One);
                            configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        }
                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.Two);
                        configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        // Add the Iteration to Collection
                        fourPortIterDatas.Add(iterationData);
                        if (isCCLineFlip)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.One);
                objController.Detach(ControllerPort.Two);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.Three);
                objController.Detach(ControllerPort.Four);
            }
            catch (Exception ex)
            {
                FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// CCline A will behave in the CC line measurement, Direct port alone will behave other otherwise.
        /// </summary>
        private void MainPort_C1_P1(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, System.Collections.Generic.List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip = false)
        {
            // Main-port pass for port One on controller one, called twice by RunTest. It sets the
            // orientation and EPR PD mode, walks the fixed PDOs of the first list, and handles
            // DMEri3 lists through EPRRequest. After the normal pass it sends an EPR exit when the
            // list is long, and it detaches all four ports on both the normal and the exception
            // path.
            try
            {
                objController.SetControllerIndex(ControllerOneIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.One);
                // defining Orientation
                tbtConfigHelper.SetRa(isCCLineFlip);
                // The orientation flag also sets the EPR PD mode, and the max-current request
                // message is sent before the port is attached.
                objController.SetEPRPDMMode(isCCLineFlip);
                objController.SendRequestMsgwithMaxCurrent();
                // When the module's Enable_Ra flag is set, controller one's port One is given
                // ControllerConfiguration3 before the attach.
                if (USB_PDModule.ModuleHelper.Enable_Ra)
                {
                    objController.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.ControllerConfiguration3, SelvaDex.ControllerPort.One);
                }
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                // Max PDO Validation
                var p1tsPRStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out var tcsdmEri3);
                // The out value from the first read records which message kind delivered the list.
                // It is kept as tcsdmEri3 and compared on every iteration, and the list's count
                // sets the loop bound.
                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MaxPDO(true, p1tsPRStc, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                // Max PDO End
                for (int pdoSetIndex = 0; pdoSetIndex < p1tsPRStc?.Count; pdoSetIndex++)
                {
                    // The loop condition compares with p1tsPRStc?.Count, so a null list makes it
                    // false and no iteration runs. On the first iteration only, ports Two, Three
                    // and Four are oriented and attached in order, each followed by a wait.
                    // Controller one's port One is then selected again and a longer wait follows.
                    if (pdoSetIndex == 0)
                    {
                        tbtConfigHelper.SetActivePort(ControllerPort.Two);
                        // defining Orientation
                        tbtConfigHelper.SetRa(isCCLineFlip);
                        objController.Attach(tbtConfigHelper.ActivePort);
                        objController.WaitFor(defaultLoad);
                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.Three);
                        // defining Orientation
                        tbtConfigHelper.SetRa(isCCLineFlip);
                        objController.Attach(tbtConfigHelper.ActivePort);
                        objController.WaitFor(defaultLoad);
                        tbtConfigHelper.SetActivePort(ControllerPort.Four);
                        // defining Orientation
                        tbtConfigHelper.SetRa(isCCLineFlip);
                        objController.Attach(tbtConfigHelper.ActivePort);
                        objController.WaitFor(defaultLoad);
                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.One);
                        objController.WaitFor(10000);
                    }
                    // Port One's list is read again on each iteration. When the first read came as
                    // DMEri3 and the fresh one did not, the first list and its message replace the
                    // fresh ones, so the iteration keeps walking the DMEri3 list.
                    var p1tsStStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out var tsStStc);
                    if (tcsdmEri3.msgType == MsgType.DMEri3 && tsStStc?.msgType != tcsdmEri3.msgType)
                    {
                        p1tsStStc = p1tsPRStc;
                        tsStStc = tcsdmEri3;
                    }

                    // Only fixed-supply entries inside the list are tested. The first non-fixed
                    // entry, or an index past the list, ends the whole loop, while a fixed entry
                    // with zero or negative voltage is skipped and the loop goes on. For entries
                    // fixed, fixed, non-fixed, fixed, two iterations run.
                    if (pdoSetIndex < p1tsStStc?.Count && p1tsStStc[pdoSetIndex].supplytype == PowerSupplyType.FIX)
                    {
                        System.Console.WriteLine($"EPRSrc/SrcCap pdoData{pdoSetIndex} is {p1tsStStc[pdoSetIndex].Voltage}");
                        if (p1tsStStc[pdoSetIndex].Voltage <= 0)
                            continue;
                        Tbt_Config_Model configModel = null;
                        bool result = false;
                        var iterationData = new Iteration_Data();
                        // When the message is DMEri3, the request goes through EPRRequest with
                        // that message and the raw PsIndex; otherwise Execute_Request_Api takes
                        // the model. The model is built the same way in both branches, so the load
                        // ramp and the recorded entry match.
                        if (tsStStc != null && tsStStc.msgType == MsgType.DMEri3)
                        {
                            configModel = new Tbt_Config_Model(p1tsStStc[pdoSetIndex].PsIndex + 1, p1tsStStc[pdoSetIndex].Voltage, p1tsStStc[pdoSetIndex].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), pdoSetIndex + 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            result = tbtConfigHelper.EPRRequest(tsStStc, p1tsStStc[pdoSetIndex].PsIndex);
                        }
                        else
                        {
                            configModel = new Tbt_Config_Model(p1tsStStc[pdoSetIndex].PsIndex + 1, p1tsStStc[pdoSetIndex].Voltage, p1tsStStc[pdoSetIndex].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), pdoSetIndex + 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            result = tbtConfigHelper.Execute_Request_Api(configModel);
                        }
                        // The ramp and the main-port entry are recorded even if the request
                        // failed; the result only decides whether the chain goes on to port Two.
                        Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                        ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData, isMainPort: true);
                        // Validate the Public PDO Capabilites and execute the request
                        if (result)
                        {
                            // Port Two shares controller one and was attached on the first
                            // iteration, so only the wait comes before its PDO read here.
                            tbtConfigHelper.SetActivePort(ControllerPort.Two);
                            objController.WaitFor(defaultLoad);
                            var p2tsGTStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, p2tsGTStc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                            if (p2tsGTStc?.Count > 0)
                            {
                                configModel = new Tbt_Config_Model(p2tsGTStc[0].PsIndex + 1, p2tsGTStc[0].Voltage, p2tsGTStc[0].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            else
                            {
                                configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                            }
                            result = tbtConfigHelper.Execute_Request_Api(configModel);
                            Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                            ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                            if (result)
                            {
                                // Port Three belongs to controller two, so the index is switched
                                // before it; port Four then follows on the same controller.
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.Three);
                                objController.WaitFor(defaultLoad);
                                var p3tsPRStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(true, p3tsPRStc, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                if (p3tsPRStc?.Count > 0)
                                {
                                    configModel = new Tbt_Config_Model(p3tsPRStc[0].PsIndex + 1, p3tsPRStc[0].Voltage, p3tsPRStc[0].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                else
                                {
                                    configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                }
                                result = tbtConfigHelper.Execute_Request_Api(configModel);
                                Device_eLoadStepIncrement_P1(tbtConfigHelper, configModel);
                                ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.Four);
                                    objController.WaitFor(defaultLoad);
                                    var p4tsRStc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    USB_PDModule.ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, p4tsRStc, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                    if (p4tsRStc?.Count > 0)
                                    {
                                        configModel = new Tbt_Config_Model(p4tsRStc[0].PsIndex + 1, p4tsRStc[0].Voltage, p4tsRStc[0].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    else
                                    {
                                        configModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, EnableMultiPort: false, IsCClineFlip: isCCLineFlip);
                                    }
                                    result = tbtConfigHelper.Execute_Request_Api(configModel);
                                    Device_eLoadStepIncrement_P2(tbtConfigHelper, configModel);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, configModel, tbtValidationHelper, iterationData);
                                    if (result)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.One);
                                        // Reached only when all four requests succeeded. The
                                        // timestamp goes to controller one's port One with the
                                        // iteration number and 1 identifying this chain, then the
                                        // full load is held for eloadDuration.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoSetIndex + 1, 1);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // The unwind resets Four, Three, Two and One, in reverse chain
                                    // order, with each port's controller selected first. A port is
                                    // reset only if its request was attempted.
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.Four);
                                    configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                                }
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.Three);
                                configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                            }
                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.Two);
                            configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        }
                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.One);
                        configModel = new Tbt_Config_Model(0, 5.0, 3.0, 1.5, 1, false, false, isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(configModel);
                        // Add the Iteration to Collection
                        fourPortIterDatas.Add(iterationData);
                        // The iteration is stored after the resets and holds one entry per
                        // attempted port. In the flipped pass, the loop ends after this first
                        // stored iteration.
                        if (isCCLineFlip)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // The EPR exit is sent only after the normal pass and only when port One's first
                // list had at least eight entries; the flipped pass never sends it.
                if (p1tsPRStc != null && p1tsPRStc.Count >= 8 && !isCCLineFlip)
                {
                    tbtConfigHelper.SendEPRExit();
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.One);
                objController.Detach(ControllerPort.Two);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.Three);
                objController.Detach(ControllerPort.Four);
            }
            catch (Exception ex)
            {
                // After logging, the same four detaches as on the normal exit run, so RunTest's
                // next step follows a detach whichever way this pass ended.
                FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.One);
                objController.Detach(ControllerPort.Two);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.Three);
                objController.Detach(ControllerPort.Four);
            }
        }

        /// <summary>
        /// Ramps the loads used by ports One and Three. Eload1 sinks 25, 50, 75 and then 100
        /// percent of the model's VBUSCurrent while Eload2 stays enabled with VCONNCurOrPwr at
        /// every step. With a VBUSCurrent of 3.0, the steps are 0.75, 1.5, 2.25 and 3.0. Errors are
        /// logged and swallowed, so the caller goes on with whatever steps were applied.
        /// </summary>
        private void Device_eLoadStepIncrement_P1(TBT_Config_Helper tbtConfigHelper, Tbt_Config_Model tbtConfigModel)
        {
            try
            {
                // The VCONN loading follows the model's orientation, CC2R when flipped and R
                // otherwise. Eload1's entries always use the reset loading value.
                VCONNLoading vconnLoading = VCONNLoading.VCONNLoadingR;
                if (tbtConfigModel.IsCClineFlip)
                {
                    vconnLoading = VCONNLoading.VCONNLoadingCC2R;
                }
                // 25 % Sink
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload1, EloadMode.Sink, tbtConfigModel.VBUSCurrent * 0.25, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload2, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
                // Clearing between steps means each Config_Eload_Api call sees only its own two
                // entries. The last step is not cleared, so the model keeps the full-load pair
                // afterwards.
                tbtConfigModel.E_Load_Config.Clear();
                // 50% Sink
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload1, EloadMode.Sink, tbtConfigModel.VBUSCurrent * 0.50, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload2, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
                tbtConfigModel.E_Load_Config.Clear();
                // 75% Sink
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload1, EloadMode.Sink, tbtConfigModel.VBUSCurrent * 0.75, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload2, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
                tbtConfigModel.E_Load_Config.Clear();
                // 100% Sink
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload1, EloadMode.Sink, tbtConfigModel.VBUSCurrent, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload2, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Same four-step ramp for ports Two and Four, using Eload4 for the VBUS sink and Eload8
        /// for VCONN. The orientation choice and the clearing between steps are the same as in the
        /// P1 ramp.
        /// </summary>
        private void Device_eLoadStepIncrement_P2(TBT_Config_Helper tbtConfigHelper, Tbt_Config_Model tbtConfigModel)
        {
            try
            {
                VCONNLoading vconnLoading = VCONNLoading.VCONNLoadingR;
                if (tbtConfigModel.IsCClineFlip)
                {
                    vconnLoading = VCONNLoading.VCONNLoadingCC2R;
                }
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload4, EloadMode.Sink, tbtConfigModel.VBUSCurrent * 0.25, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload8, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
                // Without this clear, the next Config_Eload_Api call would also carry the previous
                // step's two entries.
                tbtConfigModel.E_Load_Config.Clear();
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload4, EloadMode.Sink, tbtConfigModel.VBUSCurrent * 0.50, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload8, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
                tbtConfigModel.E_Load_Config.Clear();
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload4, EloadMode.Sink, tbtConfigModel.VBUSCurrent * 0.75, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload8, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
                tbtConfigModel.E_Load_Config.Clear();
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload4, EloadMode.Sink, tbtConfigModel.VBUSCurrent, VCONNLoading.VCONNLoadingReset, 100);
                tbtConfigModel.Add_E_LoadConfig(C2EloadInd.Eload8, EloadMode.Enable, tbtConfigModel.VCONNCurOrPwr, vconnLoading, 100);
                tbtConfigHelper.Config_Eload_Api(tbtConfigModel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Builds one port record from the model's PDO index, VBUS voltage and current, VCONN value
        /// and orientation, then appends it to the iteration. The controller index is read from the
        /// host at call time, so the port's controller must already be selected; every call site in
        /// this class selects it before the port's request.
        /// </summary>
        private void ComposePortExeData(SelvaDex.ControllerPort activePort, Tbt_Config_Model configModel, TBT_Validation_Helper tbtValidationHelper, Iteration_Data iterationData, bool isMainPort = false)
        {
            var port_Execution_data = tbtValidationHelper.Compose_Port_Execution_Data(FWAppObj.FWHost.Controller_Index, activePort, configModel.PdoIndex, configModel.VBUSVolt, configModel.VBUSCurrent, configModel.VCONNCurOrPwr, isMainPort: isMainPort, isCClineFlip: configModel.IsCClineFlip);
            iterationData.PortExecutionDatas.Add(port_Execution_data);
        }
    }
}
