/*
 * Runs a four-port power test through two capture controllers, using one shared controller object
 * whose active index selects controller one (ports A and B) or controller two (ports C and D).
 * RunTest connects both controllers and starts sniffer capture on each. It then runs the sequence
 * in which controller one's port A is the main port, reads back the captured PD messages,
 * validates the collected iteration data and writes CSV, HTML, trace and summary reports. Each
 * main-port sequence checks that the main port offers enough power, then, for each tested source
 * capability, negotiates the main port and chains requests across the other three ports. It marks
 * a timestamp and holds the loads only when every request in the chain succeeds. Every request is
 * undone in reverse order with a fixed reset model, and each tested capability appends one
 * Iteration_Data to the list that RunTest validates.
 */
using AppFrameWork;
using C2APIScript.Helpers;
using C2APIScript.Model;
using C2APIScript.ViewModel;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule;
using IxneRio;

namespace C2APIScript.TBT_Scripts.Script
{
    /// <summary>
    /// Members used here but not declared in this class, such as IpAddressCollec,
    /// ControllerOneIndex, ControllerTwoIndex and IsTesterCapability, are inherited. RunTest is the
    /// override that drives the whole test. The four MainPort methods share one shape: main port
    /// first, then a chain over the other three ports, each step gated on the previous request's
    /// result.
    /// </summary>
    internal class TBT_4_3_Power_Check_UUT_Sleep_Mode : TBTBase
    {
        /// <summary>
        /// Passed to SetMOIReportPath at the start of a connected run. At the end, the reports
        /// written under the controller's own report folder are handed to MoveReportFiles with the
        /// path read back through GetMOIReportPath.
        /// </summary>
        private string finalReportPath;
        /// <summary>
        /// Milliseconds that each sequence waits after inserting its assertion timestamp, while all
        /// four ports hold their negotiated loads. It is set once by the constructor and is the
        /// only per-run timing the caller controls.
        /// </summary>
        private int eloadDuration;
        /// <summary>
        /// Null until RunTest creates it. The main-port sequences read its TestResultObject for the
        /// minimum-power check and failure marking, so they depend on RunTest having set it first.
        /// RunTest also returns that result object.
        /// </summary>
        internal Port_Validation_Data FourPort_Validation_Data = null;
        /// <summary>
        /// Used only as the 1000 ms settle delay passed to WaitFor after attaching a port, sending
        /// an EPR_Mode message, or selecting the next port in a chain.
        /// </summary>
        private int defaultLoad = 1000;

        /// <summary>
        /// Stores the IP map in the inherited IpAddressCollec and keeps the report path and load
        /// duration for RunTest. No hardware is touched until RunTest runs.
        /// </summary>
        internal TBT_4_3_Power_Check_UUT_Sleep_Mode(Dictionary<int, string> ipAdds, string reportPath, int loadDuration)
        {
            IpAddressCollec = ipAdds;
            finalReportPath = reportPath;
            eloadDuration = loadDuration;
        }

        /// <summary>
        /// Returns FourPort_Validation_Data's TestResultObject, both after a completed run and
        /// after the catch has logged an exception. When the controllers fail to connect, the
        /// object holds whatever UpdateTestDetails and the minimum-power check left in it; in that
        /// case only UpdateTestDetails has run.
        /// </summary>
        internal override PDTestResult RunTest()
        {
            try
            {
                // testCase is the declared name of the enum value and prefixes the four capture
                // names below. For example, a name N yields N + "Ctrl1_Port1_Capture" for
                // controller one's port A. ucId prefixes the trace files and is passed to every
                // HTML report.
                string testCase = ComplianceTestEnum.TBT_410.DeclaredName();
                string ucId = "TBT_4_3";

                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                TBT_Config_Helper tbtConfigHelper = new TBT_Config_Helper(objController);
                TBT_Validation_Helper tbtValidationHelper = new TBT_Validation_Helper(objController);
                List<Iteration_Data> FourPort_Iteration_Datas = new List<Iteration_Data>();
                FourPort_Validation_Data = new Port_Validation_Data();
                // Registers the test identity, group and supported-device flags on the validation
                // data. The same object is later passed to ValidateTheMeasurement and
                // SaveTestDetails, and its result object is what this method returns.
                FourPort_Validation_Data.UpdateTestDetails(ComplianceTestEnum.TBT_410, testCase, TestGroup.TBT4, new SupportedDevice(false, true, false, false, false, true), ucId);
                FourPort_Validation_Data.TestDetails.MoiEnumValue = PDAppMode.TBTAutomation;
                FourPort_Validation_Data.TestDetails.IsSelected = true;
                // The validation helper carries the test name as a string in its
                // ComplianceTestEnum property, matching the prefix of the capture names.
                tbtValidationHelper.ComplianceTestEnum = testCase;

                PDTestResult testResult = new PDTestResult(testCase, "");
                string p1c1 = testCase + "Ctrl1_Port1_Capture";
                string p2c1 = testCase + "Ctrl1_Port2_Capture";
                string p1c2 = testCase + "Ctrl2_Port1_Capture";
                string p2c2 = testCase + "Ctrl2_Port2_Capture";

                objController.ApiHelper.SetTestMode(true);
                objController.SetControllerIndex(ControllerOneIndex);
                // Fallback controller IPs, kept when the map is null or has fewer than two
                // entries.
                string c1Ip = "192.168.100.144";
                string c2Ip = "192.168.100.74";
                // ElementAt picks entries by position in the dictionary's enumeration order, not
                // by key, so ControllerOneIndex and ControllerTwoIndex act as positions here. A
                // map with exactly one entry is ignored, and both fallbacks are kept.
                if (IpAddressCollec != null && IpAddressCollec.Count > 1)
                {
                    c1Ip = IpAddressCollec.ElementAt(ControllerOneIndex).Value;
                    c2Ip = IpAddressCollec.ElementAt(ControllerTwoIndex).Value;
                }
                // Both controllers share one BrivatraC2Controller object, and calls act on whichever
                // index was set last. Every block below sets the index before it touches a port.
                int c1Status = objController.Initialize(c1Ip, ControllerOneIndex, true);
                Console.WriteLine($"Controller-1 staus {c1Status}");
                // Each Initialize call comes after selecting its own index. The third argument is
                // true only for controller one. Index two stays selected after this, which the
                // capture setup below depends on.
                objController.SetControllerIndex(ControllerTwoIndex);
                int c2Status = objController.Initialize(c2Ip, ControllerTwoIndex, false);
                Console.WriteLine($"Controller-2 staus {c2Status}");
                Console.Clear();

                // Both Initialize calls must return 0 for the test to run. Any other status from
                // either controller skips straight to the failure message and the return.
                if (c1Status == 0 && c2Status == 0)
                {
                    objController.SetControllerIndex(ControllerOneIndex);
                    // Resistance values are loaded into the model once per controller, each time
                    // after selecting that controller's index.
                    ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    objController.SetControllerIndex(ControllerTwoIndex);
                    ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    // The report folder is created before any capture. reportPath is where every
                    // CSV, HTML and summary file below is written before MoveReportFiles is called
                    // at the end.
                    objController.CreateReportFolder();
                    string reportPath = objController.GetReportFolderPath();
                    objController.SetMOIReportPath(finalReportPath);
                    List<MeasurementChannel> adcCollec = tbtConfigHelper.GetADCChannels();
                    // Controller two is still selected from its Initialize call, so its sniffer
                    // mode and capture start first. The same two calls are repeated for controller
                    // one after the index switch, with the same ADC channel list and arguments.
                    objController.SetControllerMode(ControllerMode.Sniffer, ControllerPort.PORTA);
                    // The host is flagged as multi-controller before the first capture starts, and
                    // the flag stays set for the rest of the run.
                    FWAppObj.FWHost.IsMultiControllerMode = true;
                    objController.StartCapture(adcCollec, 100, false, false, false, 1, ControllerPort.PORTA, false);

                    // Controller two's CC-line streaming timer is reset after its capture starts
                    // and before controller one's capture is set up.
                    objController.CCLineStreamingTimerReset(ControllerTwoIndex);  
                    objController.SetControllerIndex(ControllerOneIndex);
                    objController.SetControllerMode(ControllerMode.Sniffer, ControllerPort.PORTA);
                    objController.StartCapture(adcCollec, 100, false, false, false, 1, ControllerPort.PORTA, false);
                    // Timestamp assertion is enabled while controller one is selected. That
                    // matches every sequence, which inserts its assertion timestamps on controller
                    // one's port A.
                    objController.EnableDisable_TimeStampAssertion(true);
                    tbtValidationHelper.UpdateProgressStatus(CommonTestConstants.TEST_STATUS_0_PER);
                    // Only the sequence with controller one's port A as main port runs here. It
                    // fills FourPort_Iteration_Datas with one entry per tested capability and
                    // marks the result object when the power check fails or an exception occurs.
                    MainPort_C1_P1(objController, tbtConfigHelper, tbtValidationHelper, FourPort_Iteration_Datas);
                    tbtValidationHelper.UpdateProgressStatus(CommonTestConstants.TEST_STATUS_1_PER);
                    tbtValidationHelper.UpdateProgressStatus(7);

                    // Controller one's streamer data is read after the sequence, with an 8 s wait
                    // before ADC reading begins.
                    objController.StartReadingStreamerData(ControllerOneIndex);
                    objController.WaitFor(8000);
                    objController.SetControllerIndex(ControllerOneIndex);
                    // ADC reading runs once per controller: enable, wait 5.1 s, then poll
                    // CheckDecodingStatus every 500 ms until it returns true, then disable.
                    // Controller one's real-time ADC is reset before switching to controller two.
                    objController.Control_ADC_Read(true);
                    objController.WaitFor(5100);
                    while (!objController.CheckDecodingStatus()) objController.WaitFor(500);
                    objController.Control_ADC_Read(false);
                    objController.Reset_RT_ADC();

                    // The same enable, wait, poll and disable cycle runs for controller two. Its
                    // index then stays selected through StopCapture and the next two message
                    // reads.
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.Control_ADC_Read(true);
                    objController.WaitFor(5100);
                    while (!objController.CheckDecodingStatus()) objController.WaitFor(500);
                    objController.Control_ADC_Read(false);
                    objController.StopCapture(); // 5 sec delay is happening when stop capture is called

                    // Controller two's ports are read while its index is still selected. Every
                    // GetMessages call in this method passes true as the second argument.
                    List<PDMessage> pd1c2 = objController.GetMessages(ControllerPort.PORTA, true);  // controller 2 - check for c2 messages
                    List<PDMessage> pd2c2 = objController.GetMessages(ControllerPort.PORTB, true);  // controller 2 - check for c2 messages

                    objController.SetControllerIndex(ControllerOneIndex);
                    List<PDMessage> pd1 = objController.GetMessages(ControllerPort.PORTA, true);  // controller 1
                    List<PDMessage> pd2 = objController.GetMessages(ControllerPort.PORTA, true);  // controller 1
                    // Timestamp assertions are matched against controller one's port A messages.
                    // Then measurements, hardware drops and validation run in that order on the
                    // same iteration list, and validation writes its outcome into
                    // FourPort_Validation_Data.
                    tbtValidationHelper.Update_TS_Assertion(FourPort_Iteration_Datas, pd1);
                    tbtValidationHelper.UpdateTheMeasurement(FourPort_Iteration_Datas);
                    tbtValidationHelper.AddHardwareDrop(FourPort_Iteration_Datas);
                    tbtValidationHelper.ValidateTheMeasurement(FourPort_Iteration_Datas, FourPort_Validation_Data);
                    // Each capture is saved twice, as CSV under its capture name and as an HTML
                    // packet report in reportPath. Controller two's ports are saved before
                    // controller one's.
                    objController.SaveTestPDPacketInCSV(pd1c2, p1c2);
                    objController.SaveHTMLForPDPacketsForFourPort(pd1c2, reportPath, p1c2, ucId);
                    objController.SaveTestPDPacketInCSV(pd2c2, p2c2);
                    objController.SaveHTMLForPDPacketsForFourPort(pd2c2, reportPath, p2c2, ucId);
                    objController.SetControllerIndex(ControllerOneIndex);
                    // Controller one's ports A and B are read again here to feed their own CSV and
                    // HTML files.
                    List<PDMessage> pd1Cap = objController.GetMessages(ControllerPort.PORTA, true);
                    List<PDMessage> pd2Cap = objController.GetMessages(ControllerPort.PORTB, true);
                    objController.SaveTestPDPacketInCSV(pd1Cap, p1c1);
                    objController.SaveHTMLForPDPacketsForFourPort(pd1Cap, reportPath, p1c1, ucId);
                    objController.SaveTestPDPacketInCSV(pd2Cap, p2c1);
                    objController.SaveHTMLForPDPacketsForFourPort(pd2Cap, reportPath, p2c1, ucId);

                    // The result object is registered with the helper only after
                    // ValidateTheMeasurement has updated it, and the HTML summary is written right
                    // after.
                    tbtValidationHelper.AddTestResult(FourPort_Validation_Data.TestDetails.TestResultObject);
                    objController.SaveTestSummary_InHTML(reportPath, testCase, ucId);
                    // save trace and csv
                    objController.Control_Sniffer(false);
                    // Trace dump for controller one, which is still selected: sniffer off, buffer
                    // update on, a 5.4 s wait, write to file, save test details, and save the
                    // trace named ucId + "_Trace_1". The sniffer is then turned back on and its
                    // data reset.
                    objController.ControlFileBufferUpdate(true);
                    objController.WaitFor(5400);  // 5.4 delay to ensure all the data gets logged to the buffer
                    objController.WriteData_ToFile();
                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile(ucId + "_Trace_1");
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();

                    //Controller 2
                    objController.SetControllerIndex(ControllerTwoIndex);
                    // The same trace dump for controller two, whose trace gets the "_Trace_2"
                    // suffix. The test details saved here are the same object saved for controller
                    // one.
                    objController.Control_Sniffer(false);
                    objController.ControlFileBufferUpdate(true);
                    objController.WaitFor(5400);  // 5.4 delay to ensure all the data gets logged to the buffer  
                    objController.WriteData_ToFile();
                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile(ucId + "_Trace_2");
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();

                    // Calibration and real-time ADC data are reset with controller two still
                    // selected. The report files then move from the controller's folder to the
                    // path set from finalReportPath at the start.
                    objController.Reset_BoardCalibData();
                    objController.Reset_RT_ADC();
                    objController.MoveReportFiles(reportPath, objController.GetMOIReportPath());
                    // Progress moves to its final step only on a connected run that reached this
                    // point without throwing.
                    tbtValidationHelper.UpdateProgressStatus(8);
                    Console.Write("--->Detach");
                    Console.WriteLine(testCase + " execution end");
                    objController.WaitFor(500);
                }
                else
                {
                    // No capture, sequence or report runs in this branch. The returned result
                    // keeps its state from UpdateTestDetails.
                    Console.WriteLine("Controller connection failed");
                }
            }
            catch (Exception ex)
            {
                // Any exception in setup, capture or reporting is logged with the method name and
                // not rethrown. Steps after the throw do not run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            // The result object is read from the field, so it reflects whatever the sequence,
            // validation and AddTestResult did to it before the return or the throw.
            return FourPort_Validation_Data.TestDetails.TestResultObject;
        }

        /// <summary>
        /// Runs the sequence with controller one's port A as main port and returns whether its
        /// capabilities passed the minimum-power check. Port A is negotiated and B, C and D are
        /// attached once. Then, for each capability index, only EPR variable-supply entries are
        /// tested: A requests that entry, B requests its first capability, and C and D request
        /// their last, each step only if the previous request returned true.
        /// </summary>
        private bool MainPort_C1_P1(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas)
        {
            bool minPwrMetFlag = false;
            try
            {
                bool isRa = false;
                // Passed as the expected-events argument of every tested model in this method. The
                // reset models use their own constant instead.
                double totalExpectdBUEvents = 0.1;

                objController.SetControllerIndex(ControllerOneIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                // Ra stays off for every port in this method. SetEPRPDMMode gets the same false
                // flag, and the max-current request message is issued before port A attaches.
                tbtConfigHelper.SetRa(isRa);
                objController.SetEPRPDMMode(isRa);
                objController.SendRequestMsgwithMaxCurrent();

                // With ModuleHelper's Ra switch on, port A gets the RA cable configuration before
                // it attaches. The local isRa is not changed by this.
                if (ModuleHelper.Enable_Ra)
                {
                    objController.SetControllerConfiguration(ControllerConfigEnum.TestProceduralConfigCableRA01, ControllerPort.PORTA);
                }
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                // This first read only decides whether to enter EPR mode. An EPR message with
                // fewer than 5 entries triggers an EPR_Mode message and a settle wait. For
                // example, an EPR message with 4 entries sends it, while 5 or more entries, or no
                // EPR message, skip it.
                List<PsTestSelection> srcPdoCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out PDMessage eprPdoMsg);
                if (eprPdoMsg != null && srcPdoCollec.Count < 5)
                {
                    objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                    objController.WaitFor(defaultLoad);
                }
                VCONNLoading load = VCONNLoading.WithPD225BFLoad;
                // This second read sets the loop count and is the list checked for minimum power.
                // eprSrcMsg is kept so that later reads can be compared against its type.
                List<PsTestSelection> testSelectCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out PDMessage eprSrcMsg);
                // ModuleHelper's MinPDOPwr runs in first-port mode on this list and writes any
                // failure into FourPort_Validation_Data's result object, using controller one's
                // tester description.
                minPwrMetFlag = ModuleHelper.MinPDOPwr(true, testSelectCollec, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                // If the check fails, no other port is attached, no iteration data is added, and
                // control drops straight to the detach block.
                if (minPwrMetFlag)
                {

                    // testSelectCollec?.Count yields null for a null list, and the comparison is
                    // then false, so a null list runs no passes.
                    for (var i = 0; i < testSelectCollec?.Count; i++)
                    {
                        // The first pass attaches B on controller one and C and D on controller
                        // two, each with Ra cleared. It then returns to controller one port A and
                        // waits 10 s before the first capability read. Later passes do not attach
                        // these ports again.
                        if (i == 0)
                        {
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                            tbtConfigHelper.SetRa(isRa);
                            objController.Attach(tbtConfigHelper.ActivePort);
                            objController.WaitFor(defaultLoad);

                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                            tbtConfigHelper.SetRa(isRa);
                            objController.Attach(tbtConfigHelper.ActivePort);
                            objController.WaitFor(defaultLoad);

                            tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                            tbtConfigHelper.SetRa(isRa);
                            objController.Attach(tbtConfigHelper.ActivePort);
                            objController.WaitFor(defaultLoad);

                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                            objController.WaitFor(10000);
                        }

                        // Capabilities are read again on every pass from the active port, which is
                        // controller one's port A at this point in each pass.
                        List<PsTestSelection> pdoCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out PDMessage eprSrcMsg2);
                        // If the re-read reply type differs from the first read and the first read
                        // was EPR_Src_Cap, the first EPR list and message are reused, so the index
                        // i keeps pointing into the EPR capability list it was counted against.
                        // A read that returns no capabilities leaves its message and list null.
                        if (eprSrcMsg?.msgType == MsgType.EPR_Src_Cap && eprSrcMsg2?.msgType != eprSrcMsg.msgType)
                        {
                            pdoCollec = testSelectCollec;
                            eprSrcMsg2 = eprSrcMsg;
                        }

                        // Only EPR variable-supply entries get tested, and the bounds check is
                        // needed because pdoCollec can be null or shorter than testSelectCollec,
                        // which sets the loop count. Other supply types are skipped and add no iteration
                        // data.
                        if (i < pdoCollec?.Count && pdoCollec[i].supplytype == PowerSupplyType.EPR_Variable_Supply)
                        {
                            Console.WriteLine($"EPRSrc/SrcCap pdoData{i} is {pdoCollec[i].Voltage}");
                            // A non-positive voltage skips the entry before any Iteration_Data
                            // exists, so that index adds nothing to fourPortIterDatas.
                            if (pdoCollec[i].Voltage <= 0) continue;
                            
                            Tbt_Config_Model model = null;
                            bool isCClineFilp = false;
                            // One Iteration_Data collects the execution record of each port that
                            // gets a request in this pass: the main port first, then B, C and D as
                            // far as the chain gets.
                            Iteration_Data itrData = new Iteration_Data();
                            if (eprSrcMsg2?.msgType == MsgType.EPR_Src_Cap)
                            {
                                // The model takes PsIndex + 1 in both index positions, so a
                                // PsIndex of 2 is passed as 3. Voltage and current come straight
                                // from the entry.
                                model = new Tbt_Config_Model(pdoCollec[i].PsIndex + 1, pdoCollec[i].Voltage, pdoCollec[i].Current, totalExpectdBUEvents, pdoCollec[i].PsIndex + 1, false, true);
                            }
                            else
                            {
                                model = new Tbt_Config_Model(pdoCollec[i].PsIndex + 1, pdoCollec[i].Voltage, pdoCollec[i].Current, totalExpectdBUEvents, pdoCollec[i].PsIndex + 1, false, true);
                            }

                            // On either controller, the first port (A or C) drives E_Load_1 in
                            // VBUS mode and E_Load_2 in VCONN mode, while the second port (B or D)
                            // uses E_Load_3 and E_Load_4; all four sequences follow this. The VBUS
                            // load gets no VCONN loading, and the VCONN load gets the loading
                            // chosen above.
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                            // The main port's record is composed with isMainPort true before its
                            // request is sent. Every other port in the chain takes the default
                            // false.
                            ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData, true);

                            // An EPR_Src_Cap message routes the request through the EPR API,
                            // together with that message and the unshifted PsIndex. Otherwise the
                            // standard request API is used. The returned bool gates whether the
                            // chain moves on to the next port.
                            if (eprSrcMsg2?.msgType == MsgType.EPR_Src_Cap)
                            {
                                isCClineFilp = tbtConfigHelper.Config_And_Execute_EPRRequest_Api(model, eprSrcMsg2, pdoCollec[i].PsIndex);
                            }
                            else
                            {
                                isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            }

                            if (isCClineFilp)
                            {
                                // Port B is on controller one, so the index stays as it is. It
                                // enters EPR mode and requests its first capability.
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                                objController.WaitFor(defaultLoad);
                                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> contrTwoEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                // First() throws when the list is empty or null. That exception
                                // reaches the catch below, which fails the result and detaches
                                // every port.
                                var contrTwoCapSelect = contrTwoEPRSrc.First();
                                model = new Tbt_Config_Model(contrTwoCapSelect.PsIndex + 1, contrTwoCapSelect.Voltage, contrTwoCapSelect.Current, totalExpectdBUEvents, contrTwoCapSelect.PsIndex + 1, false, true);
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                if (isCClineFilp)
                                {
                                    // Port C is on controller two, so the index switches before
                                    // the port is selected. Port C then requests its last
                                    // capability.
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                                    objController.WaitFor(defaultLoad);
                                    objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                    objController.WaitFor(defaultLoad);

                                    List<PsTestSelection> contrTwoSrc2Cap = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    // Last() throws on an empty or null list, just as First() does
                                    // above, and leads to the same catch.
                                    contrTwoCapSelect = contrTwoSrc2Cap.Last();
                                    model = new Tbt_Config_Model(contrTwoCapSelect.PsIndex + 1, contrTwoCapSelect.Voltage, contrTwoCapSelect.Current, totalExpectdBUEvents, contrTwoCapSelect.PsIndex + 1, false, true);
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                    isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                    if (isCClineFilp)
                                    {
                                        // Port D stays on controller two, also takes its last
                                        // capability, and uses E_Load_3 and E_Load_4.
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                                        objController.WaitFor(defaultLoad);
                                        objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                        objController.WaitFor(defaultLoad);
                                        List<PsTestSelection> contrTwoCap2EPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                        contrTwoCapSelect = contrTwoCap2EPRSrc.Last();
                                        model = new Tbt_Config_Model(contrTwoCapSelect.PsIndex + 1, contrTwoCapSelect.Voltage, contrTwoCapSelect.Current, totalExpectdBUEvents, contrTwoCapSelect.PsIndex + 1, false, true);
                                        model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                                        model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                        ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                        isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                        if (isCClineFilp)
                                        {
                                            // main port is c1p1
                                            objController.SetControllerIndex(ControllerOneIndex);
                                            tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                            // The timestamp is inserted only when all four
                                            // requests return true. It uses i + 1 as the 1-based
                                            // pass number (i = 0 gives 1) and 1 as this sequence's
                                            // tag; the other sequences pass 2, 3 and 4. The
                                            // eloadDuration wait keeps all four loads applied.
                                            objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, i + 1, 1);
                                            objController.WaitFor(eloadDuration);
                                        }

                                        // Undo runs innermost first. D is reset right after its
                                        // own request, whatever that request returned, and then C,
                                        // B and finally A follow, so every port that received a
                                        // request in this pass gets the fixed reset model.
                                        objController.SetControllerIndex(ControllerTwoIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                                        // The reset model's constants sit in the same argument
                                        // positions where tested models pass the PDO position,
                                        // voltage, current and expected events. The eighth
                                        // argument passes isRa, which the main-port reset at the
                                        // end of the pass leaves out.
                                        model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                        tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                    }
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                                    model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                                model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            }
                            
                            // Port A is reset on every tested pass, even when its own request
                            // returned false. Only after that reset is the pass's Iteration_Data
                            // appended.
                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                            model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false);
                            tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            fourPortIterDatas.Add(itrData);

                        }
                    }
                }
                // All four ports are detached on every path that reaches here, including when the
                // minimum-power check fails. An exception detaches them in the catch below.
                objController.SetControllerIndex(ControllerOneIndex);
                // Ports are detached by controller: A and B under index one, then C and D under
                // index two, which leaves controller two selected on return.
                objController.Detach(ControllerPort.PORTA);
                objController.Detach(ControllerPort.PORTB);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORTC);
                objController.Detach(ControllerPort.PORTD);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
                // On an exception, the result is also marked FAIL before the same four detaches.
                // minPwrMetFlag keeps whatever the check set, so this method can return true after
                // a failed pass.
                FourPort_Validation_Data.TestDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORTA);
                objController.Detach(ControllerPort.PORTB);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORTC);
                objController.Detach(ControllerPort.PORTD);
            }
            return minPwrMetFlag;
        }
        /// <summary>
        /// Returns true as soon as any non-null entry in the selected list offers at least 3 W of
        /// OpPower_Watt; isPortA picks p1SrcPdos, otherwise p2SrcPdos is used. For example, [2.5 W,
        /// 15 W] stops at the second entry and returns true. [2.5 W] instead marks the result FAIL
        /// and writes a description that names the 3 W minimum and is prefixed by desc.
        /// </summary>
        private bool MinPDOPwr(bool isPortA, List<PsTestSelection> p1SrcPdos, List<PsTestSelection> p2SrcPdos, PDTestResult testResult, string desc = "")
        {
            bool isValid = false;
            try
            {
                double minPwr = 3;
                if (isPortA)
                {
                    if (p1SrcPdos != null && p1SrcPdos.Count > 0)
                    {
                        for (int i = 0; i < p1SrcPdos.Count; i++)
                        {
                            PsTestSelection pdo = p1SrcPdos[i];
                            // A null entry is passed over instead of failing the check, and the
                            // scan continues with the next entry.
                            if (pdo != null && pdo.OpPower_Watt >= minPwr)
                            {
                                isValid = true;
                                break;
                            }
                        }
                        if(!isValid)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Port1.DeclaredName()} failed to support minimum power {minPwr}W");
                        }
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc($"{desc} Port 1: {OriginType.Port1.DeclaredName()} failed to support minimum power {minPwr}W");
                    }
                }
                else
                {
                    // Only null is tested in this branch. An empty list reaches the same failure
                    // because the loop finds nothing and isValid stays false.
                    if (p2SrcPdos != null)
                    {
                        for (int i = 0; i < p2SrcPdos.Count; i++)
                        {
                            PsTestSelection pdo = p2SrcPdos[i];
                            if (pdo != null && pdo.OpPower_Watt >= minPwr)
                            {
                                isValid = true;
                                break;
                            }
                        }
                        if(!isValid)
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Port1.DeclaredName()} failed to support minimum power {minPwr}W");
                        }
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc($"{desc} Port 2: {OriginType.Port1.DeclaredName()} failed to support minimum power {minPwr}W");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            // On an exception, the failure is logged and the flag is returned as it stood, without
            // touching the result object.
            return isValid;
        }

        /// <summary>
        /// Runs the sequence with controller one's port B as main port. B attaches first and enters
        /// EPR mode, and after ModuleHelper's check in second-port mode every entry of its list is
        /// tested, with no supply-type or voltage filter. The chain goes B, A, C, D, with A, C and
        /// D each requesting their last capability. Each pass appends one Iteration_Data, even when
        /// B's own request returns false.
        /// </summary>
        private bool MainPort_C1_P2(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas)
        {
            bool minPwrMetFlag = false;
            try
            {
                bool isRa = false;
                double totalExpectdBUEvents = 0.1;

                objController.SetControllerIndex(ControllerOneIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isRa);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);

                // EPR mode is entered unconditionally before the list is read, and the list is
                // read only once, before the loop.
                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                VCONNLoading load = VCONNLoading.WithPD225BFLoad;
                List<PsTestSelection> testSelectCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                minPwrMetFlag = ModuleHelper.MinPDOPwr(false, null, testSelectCollec, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                if (minPwrMetFlag)
                {
                    for (var i = 0; i < testSelectCollec?.Count; i++)
                    {
                        Iteration_Data itrData = new Iteration_Data();

                        // Each model is built straight from testSelectCollec[i]. Port B's record
                        // is composed as the main port before its request.
                        Tbt_Config_Model model = new Tbt_Config_Model(testSelectCollec[i].PsIndex + 1, testSelectCollec[i].Voltage, testSelectCollec[i].Current, totalExpectdBUEvents, testSelectCollec[i].PsIndex + 1, false, true);
                        model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                        model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                        ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData, true);
                        bool isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                        if (isCClineFilp)
                        {
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                            // Each secondary port is attached only when i is 0. A port that the
                            // chain does not reach on the first pass is therefore not attached by
                            // this method.
                            if (i == 0)
                            {
                                tbtConfigHelper.SetRa(isRa);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }

                            objController.WaitFor(defaultLoad);
                            objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> contrOneEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            // Last() throws on an empty or null list. The exception goes to the
                            // catch below, which only logs it.
                            var lastCap = contrOneEPRSrc.Last();

                            model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                            ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                            isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            if (isCClineFilp)
                            {
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                                if (i == 0)
                                {
                                    tbtConfigHelper.SetRa(isRa);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }

                                objController.WaitFor(defaultLoad);
                                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> contrTwoEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                lastCap = contrTwoEPRSrc.Last();

                                model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);  // no load
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                if (isCClineFilp)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                                    if (i == 0)
                                    {
                                        tbtConfigHelper.SetRa(isRa);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> contrTwoCap2EPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    lastCap = contrTwoCap2EPRSrc.Last();

                                    model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);  // no load
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                    isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                    if (isCClineFilp)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                        // This sequence's timestamp is tagged 2 and placed on
                                        // controller one's port A, with i + 1 as the pass number.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, i + 1, 2);
                                        objController.WaitFor(eloadDuration);
                                    }

                                    // The resets unwind D, C, A and finally B. Each port that
                                    // received a request in this pass is reset, with the index
                                    // switched to that port's controller.
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                                    model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                }
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                                model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            }
                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                            model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                            tbtConfigHelper.Config_And_Execute_Request_Api(model);

                        }
                        // Port B is reset on every pass, whether or not its request returned true,
                        // and then the pass's Iteration_Data is appended.
                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                        model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false);
                        tbtConfigHelper.Config_And_Execute_Request_Api(model);
                        fourPortIterDatas.Add(itrData);
                    }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORTA);
                objController.Detach(ControllerPort.PORTB);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORTC);
                objController.Detach(ControllerPort.PORTD);
            }
            catch (Exception ex)
            {
                // This catch only logs. It does not mark the result FAIL or detach the ports, so a
                // throw inside the loop skips the detach block above.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return minPwrMetFlag;
        }

        /// <summary>
        /// Runs the sequence with controller two's port C as main port. The chain goes C, then D on
        /// controller two, then A and B on controller one, each secondary port requesting its last
        /// capability. The timestamp is tagged 3 and still placed on controller one's port A. Like
        /// the port B sequence, it tests every entry, reads the list once, and attaches the
        /// secondary ports only on the first pass.
        /// </summary>
        private bool MainPort_C2_P1(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas)
        {
            bool minPwrMetFlag = false;
            try
            {
                bool isRa = false;
                double totalExpectdBUEvents = 0.1;

                objController.SetControllerIndex(ControllerTwoIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isRa);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);

                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                VCONNLoading load = VCONNLoading.WithPD225BFLoad;
                List<PsTestSelection> testSelectCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                // The check runs in first-port mode on controller two's port C list, with the
                // tester description taken for controller one's index.
                minPwrMetFlag = ModuleHelper.MinPDOPwr(true, testSelectCollec, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                if (minPwrMetFlag)
                {
                    for (var i = 0; i < testSelectCollec?.Count; i++)
                    {
                        Iteration_Data itrData = new Iteration_Data();
                        Tbt_Config_Model model = new Tbt_Config_Model(testSelectCollec[i].PsIndex + 1, testSelectCollec[i].Voltage, testSelectCollec[i].Current, totalExpectdBUEvents, testSelectCollec[i].PsIndex + 1, false, true);
                        model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                        model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                        ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData, true);
                        bool isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                        if (isCClineFilp)
                        {
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                            if (i == 0)
                            {
                                tbtConfigHelper.SetRa(isRa);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }

                            objController.WaitFor(defaultLoad);
                            objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> contrOneEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            var lastCap = contrOneEPRSrc.Last();

                            model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                            ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                            isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            if (isCClineFilp)
                            {
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                if (i == 0)
                                {
                                    tbtConfigHelper.SetRa(isRa);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }

                                objController.WaitFor(defaultLoad);
                                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> contrTwoEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                lastCap = contrTwoEPRSrc.Last();

                                model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);  // no load
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                if (isCClineFilp)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                                    if (i == 0)
                                    {
                                        tbtConfigHelper.SetRa(isRa);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> contrTwoCap2EPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    lastCap = contrTwoCap2EPRSrc.Last();

                                    model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);  // no load
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                    isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                    if (isCClineFilp)
                                    {
                                        // Index one is already selected from the port A step, so
                                        // the timestamp lands on controller one's port A without
                                        // another switch.
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, i + 1, 3);
                                        objController.WaitFor(eloadDuration);
                                    }

                                    // The resets unwind B, A, D and finally C, switching index
                                    // whenever the next port belongs to the other controller.
                                    objController.SetControllerIndex(ControllerOneIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                                    model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            }
                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                            model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                            tbtConfigHelper.Config_And_Execute_Request_Api(model);

                        }
                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                        model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false);
                        tbtConfigHelper.Config_And_Execute_Request_Api(model);
                        fourPortIterDatas.Add(itrData);
                    }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORTA);
                objController.Detach(ControllerPort.PORTB);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORTC);
                objController.Detach(ControllerPort.PORTD);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return minPwrMetFlag;
        }

        /// <summary>
        /// Runs the sequence with controller two's port D as main port. The chain goes D, then C on
        /// controller two, then A and B on controller one, and the timestamp is tagged 4 on
        /// controller one's port A. Entry handling, first-pass attachment and unwinding follow the
        /// port C sequence with C and D swapped, and the check runs in second-port mode.
        /// </summary>
        private bool MainPort_C2_P2(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas)
        {
            bool minPwrMetFlag = false;
            try
            {
                bool isRa = false;
                double totalExpectdBUEvents = 0.1;

                objController.SetControllerIndex(ControllerTwoIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isRa);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);

                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                VCONNLoading load = VCONNLoading.WithPD225BFLoad;
                List<PsTestSelection> testSelectCollec = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                minPwrMetFlag = ModuleHelper.MinPDOPwr(false, null, testSelectCollec, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                if (minPwrMetFlag)
                {
                    for (var i = 0; i < testSelectCollec?.Count; i++)
                    {
                        Iteration_Data itrData = new Iteration_Data();
                        Tbt_Config_Model model = new Tbt_Config_Model(testSelectCollec[i].PsIndex + 1, testSelectCollec[i].Voltage, testSelectCollec[i].Current, totalExpectdBUEvents, testSelectCollec[i].PsIndex + 1, false, true);
                        model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                        model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                        ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData, true);
                        bool isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                        if (isCClineFilp)
                        {
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                            if (i == 0)
                            {
                                tbtConfigHelper.SetRa(isRa);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }

                            objController.WaitFor(defaultLoad);
                            objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> contrOneEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            var lastCap = contrOneEPRSrc.Last();

                            model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);
                            model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                            ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                            isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            if (isCClineFilp)
                            {
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                if (i == 0)
                                {
                                    tbtConfigHelper.SetRa(isRa);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }

                                objController.WaitFor(defaultLoad);
                                objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> contrTwoEPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                lastCap = contrTwoEPRSrc.Last();

                                model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_1, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);  // no load
                                model.Add_E_LoadConfig(C2EloadInd.E_Load_2, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                if (isCClineFilp)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                                    if (i == 0)
                                    {
                                        tbtConfigHelper.SetRa(isRa);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    objController.SendControlMessage(MsgType.EPR_Mode, tbtConfigHelper.ActivePort);
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> contrTwoCap2EPRSrc = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    lastCap = contrTwoCap2EPRSrc.Last();

                                    model = new Tbt_Config_Model(lastCap.PsIndex + 1, lastCap.Voltage, lastCap.Current, totalExpectdBUEvents, lastCap.PsIndex + 1, false, true);
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_3, EloadMode.VBUS_Mode, model.VBUSCurrent, VCONNLoading.NoLoad, 100);  // no load
                                    model.Add_E_LoadConfig(C2EloadInd.E_Load_4, EloadMode.VCONN_Mode, model.VCONNCurOrPwr, load, 100);
                                    ComposePortExeData(tbtConfigHelper.ActivePort, model, tbtValidationHelper, itrData);
                                    isCClineFilp = tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                    if (isCClineFilp)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                        // Index one is selected again before the timestamp,
                                        // although the port B step already left it selected.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, i + 1, 4);
                                        objController.WaitFor(eloadDuration);
                                    }

                                    // The resets unwind B, A, C and finally D, mirroring the chain
                                    // in reverse.
                                    objController.SetControllerIndex(ControllerOneIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORTB);
                                    model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(model);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORTA);
                                model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                                tbtConfigHelper.Config_And_Execute_Request_Api(model);
                            }
                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORTC);
                            model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false, isRa);
                            tbtConfigHelper.Config_And_Execute_Request_Api(model);

                        }
                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORTD);
                        model = new Tbt_Config_Model(0, 5, 3, 1.5, 1, false, false);
                        tbtConfigHelper.Config_And_Execute_Request_Api(model);
                        fourPortIterDatas.Add(itrData);
                    }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORTA);
                objController.Detach(ControllerPort.PORTB);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORTC);
                objController.Detach(ControllerPort.PORTD);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return minPwrMetFlag;
        }

        /// <summary>
        /// Builds one Port_Execution_Model from the model's PDO index, VBUS voltage and current,
        /// VCONN value and IsCClineFlip flag, plus the given port and isMainPort flag, and appends
        /// it to the pass's Iteration_Data.
        /// </summary>
        private void ComposePortExeData(ControllerPort activePort, Tbt_Config_Model configModel, TBT_Validation_Helper tbtValidationHelper, Iteration_Data iterationData, bool isMainPort = false)
        {
            // The controller index is read from the host's Controller_Index at call time rather
            // than passed in, so the record carries whatever index the host reports when this
            // runs.
            Port_Execution_Model portExeData = tbtValidationHelper.Compose_Port_Execution_Data(FWAppObj.FWHost.Controller_Index, activePort
                , configModel.PdoIndex, configModel.VBUSVolt, configModel.VBUSCurrent, configModel.VCONNCurOrPwr, isMainPort, configModel.IsCClineFlip);
            iterationData.PortExecutionDatas.Add(portExeData);
        }
    }
}
