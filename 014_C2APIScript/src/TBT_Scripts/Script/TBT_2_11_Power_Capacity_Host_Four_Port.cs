/*
 * Runs a four-port USB Power Delivery power-capacity test on two controllers, with PORT1 and PORT2
 * on the first and PORT3 and PORT4 on the second, and turns the captured traffic and measurements
 * into a report. RunTest connects both controllers and starts capture on each. It then runs the
 * port-load sequence twice, first unflipped and then with isCCLineFlip set, and afterwards
 * collects messages, validates, and saves CSV, HTML and trace files. A load sequence negotiates a
 * contract on one main port for each advertised PDO, chains a request on the other three ports,
 * and holds all four under load for eloadDuration. Each negotiated port becomes a
 * Port_Execution_Model inside one Iteration_Data, and the shared fourPortIterDatas list carries
 * them to the validation helper, while the controller index and the active port are shared
 * selections that every step sets before it acts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using C2APIScript.Helpers;
using C2APIScript.Model;
using C2APIScript.ViewModel;
using SelvaDex;
using IxneRio;
using TestCaseHelper;
using USB_PDModule;

namespace C2APIScript.TBT_Scripts.Script
{
    /// <summary>
    /// Test case built on TBTBase, which supplies the controller indexes, IpAddressCollec,
    /// VbusVolt, VbusCurr and IsTesterCapability used below; one instance drives one run and keeps
    /// its outcome in FourPort_Validation_Data.
    /// </summary>
    class TBT_2_11_Power_Capacity_Host_Four_Port : TBTBase
    {
        /// <summary>
        /// Destination passed to SetMOIReportPath; files first written into the controller's own
        /// report folder are moved to that path at the end of a run in which both controllers
        /// initialized.
        /// </summary>
        string finalReportPath;
        /// <summary>
        /// Wait value used after every attach and before a port's capabilities are read, in the
        /// same unit as the other WaitFor arguments; it sets no load itself.
        /// </summary>
        private int defaultLoad = 500;
        /// <summary>
        /// How long all four ports are held under load once a full chain of requests succeeds; it
        /// comes from the caller and goes unchanged to WaitFor.
        /// </summary>
        private int eloadDuration;
        /// <summary>
        /// Holds the test details and the result object that every PDO validation writes into;
        /// RunTest creates it, so it is null until a run starts, and RunTest returns its result
        /// object.
        /// </summary>
        internal Port_Validation_Data FourPort_Validation_Data = null;
        /// <summary>
        /// Only stores the inputs; no hardware is touched until RunTest is called.
        /// </summary>
        internal TBT_2_11_Power_Capacity_Host_Four_Port(Dictionary<int, string> ipAdds, string reportPath, int loadDuration)
        {
            IpAddressCollec = ipAdds;
            finalReportPath = reportPath;
            eloadDuration = loadDuration;
        }

        /// <summary>
        /// Connects both controllers, runs the unflipped and flipped load passes on controller one
        /// PORT1, then reads ADC data, validates and writes all reports; the returned object is the
        /// one inside FourPort_Validation_Data, whatever path the run took.
        /// </summary>
        internal override TestCaseHelper.PDTestResult RunTest()
        {
            try
            {
                // Every capture and report name below is derived from this declared name, so the
                // four capture names differ only by their Ctrl and Port suffix.
                string testCaseName = TestCaseHelper.ComplianceTestEnum.TBT_2_11_Hos_Four_Power_Cap.DeclaredName();
                string testCaseId = "TBT_2_11";
                // One controller object serves both controllers; SetControllerIndex switches which
                // one the following calls address, so the order of index changes throughout this
                // class decides which hardware each call reaches.
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                TBT_Config_Helper tbtConfigHelper = new TBT_Config_Helper(objController);
                TBT_Validation_Helper tbtValidationHelper = new TBT_Validation_Helper(objController);
                List<Iteration_Data> fourPortIterDatas = new List<Iteration_Data>();
                FourPort_Validation_Data = new Port_Validation_Data();
                // Registers the case with its enum, name, group, device flags and id; the MOI mode
                // and IsSelected flag set next complete the details that SaveTestDetails writes
                // out later.
                FourPort_Validation_Data.UpdateTestDetails(TestCaseHelper.ComplianceTestEnum.TBT_2_11_Hos_Four_Power_Cap, testCaseName, TestGroup.COMPLIANCE_Type_C_Port_Power_Capability, new SupportedDevice(false, true, false, false, false, true), testCaseId);
                FourPort_Validation_Data.TestDetails.MoiEnumValue = PDAppMode.USBPDMOI_TbtHost_Four_PowerCapacity;
                FourPort_Validation_Data.TestDetails.IsSelected = true;
                // The validation helper is given the display name of the case for the results it
                // records.
                tbtValidationHelper.ComplianceTestEnum = testCaseName;
                TestCaseHelper.PDTestResult result = new TestCaseHelper.PDTestResult(testCaseName, "");
                // The Ctrl1 names are later used for controller one's messages and the Ctrl2 names
                // for controller two's, one name per port.
                string mainCCLinePort1Capture = testCaseName + "Ctrl1_Port1_Capture";
                string mainCCLinePort2Capture = testCaseName + "Ctrl1_Port2_Capture";
                string nonMainCCLinePort1Capture = testCaseName + "Ctrl2_Port1_Capture";
                string nonMainCCLinePort2Capture = testCaseName + "Ctrl2_Port2_Capture";
                // Test mode is switched on and controller one is selected before anything is
                // initialized.
                objController.ApiHelper.SetTestMode(true);
                objController.SetControllerIndex(ControllerOneIndex);
                string controller1Add = "192.168.255.1";
                string controller2Add = "192.168.255.1";
                // The default addresses are kept unless the map holds at least two entries;
                // ElementAt picks entries by their position in enumeration rather than by key, so
                // ControllerOneIndex and ControllerTwoIndex act as positions here.
                if (null != IpAddressCollec && IpAddressCollec.Count > 1)
                {
                    controller1Add = IpAddressCollec.ElementAt(ControllerOneIndex).Value;
                    controller2Add = IpAddressCollec.ElementAt(ControllerTwoIndex).Value;
                }
                // Each controller is initialized with its own index selected first, and the third
                // argument is true only for controller one; the run proceeds only when both calls
                // return 0.
                int controller1Status = objController.Initialize(controller1Add, ControllerOneIndex, true);
                Console.WriteLine(String.Format("Controller-1 staus {0}", controller1Status));
                objController.SetControllerIndex(ControllerTwoIndex);
                int controller2Status = objController.Initialize(controller2Add, ControllerTwoIndex, false);
                Console.WriteLine(String.Format("Controller-2 staus {0}", controller2Status));
                // Clearing the console removes the two status lines just written.
                Console.Clear();

                // Any nonzero status skips every measurement and report step, and the method falls
                // through to return the result object without data from this run.
                if (controller1Status == 0 && controller2Status == 0)
                {
                    // The resistance value is loaded twice, once with each controller selected
                    // just before the call.
                    objController.SetControllerIndex(ControllerOneIndex);
                    USB_PDModule.ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    objController.SetControllerIndex(ControllerTwoIndex);
                    USB_PDModule.ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    // All capture and summary files of this run go into this folder first and are
                    // moved to the MOI path during cleanup.
                    objController.CreateReportFolder();
                    string reportFolderPath = objController.GetReportFolderPath();
                    objController.SetMOIReportPath(finalReportPath);
                    // The same ADC channel list starts capture on both controllers.
                    List<MeasurementChannel> channelList = tbtConfigHelper.GetADCChannels();
                    // Controller two is still selected from its initialization, so it enters SNK
                    // mode on PORT1 and starts capturing first; controller one then does the same
                    // with identical arguments, a 100 timer duration and load select 1.
                    objController.SetControllerMode(ControllerMode.SNK, ControllerPort.PORT1);
                    // The host is switched into multi-controller mode between setting controller
                    // two's mode and starting its capture, before either controller captures.
                    FWAppObj.FWHost.IsMultiControllerMode = true;
                    objController.StartCapture(channels: channelList, timerDurationMs: 100, onlyDecode: false, isSoP: false, isStreamOnly: false, loadSelect: 1, port: ControllerPort.PORT1, isADCReset: false);
                    // The streaming timer reset names controller two explicitly and falls between
                    // the two StartCapture calls, before the index moves to controller one.
                    objController.CCLineStreamingTimerReset(ControllerTwoIndex);
                    objController.SetControllerIndex(ControllerOneIndex);
                    objController.SetControllerMode(ControllerMode.SNK, ControllerPort.PORT1);
                    objController.StartCapture(channels: channelList, timerDurationMs: 100, onlyDecode: false, isSoP: false, isStreamOnly: false, loadSelect: 1, port: ControllerPort.PORT1, isADCReset: false);
                    // Enables the timestamp assertions that the load passes add through
                    // InsertAssertionMessageListTimestamp and that Update_TS_Assertion checks
                    // after capture.
                    objController.EnableDisable_TimeStampAssertion(true);

                    // The flag starts false for the first pass; inside the load pass it selects
                    // the Ra setting, the EPR mode, the VCONN loading on the CV channels and
                    // whether only one PDO is tested.
                    bool isCCLineFlip = false;
                    tbtValidationHelper.UpdateProgressStatus(CommonTestConstants.TEST_STATUS_0_PER);

                    #region MainPort_C1_P1......................................................................

                    // The first pass appends one Iteration_Data per tested PDO to
                    // fourPortIterDatas and detaches all four ports before it returns.
                    MainPort_C1_P1(objController, tbtConfigHelper, tbtValidationHelper, fourPortIterDatas, isCCLineFlip);
                    #endregion

                    tbtValidationHelper.UpdateProgressStatus(4);

                    #region MainPort_C1_P1_LineFlip...................................................
                    // For the flipped pass, controller one PORT1 is set up with the flipped Ra and
                    // attached, then the same sequence runs with isCCLineFlip true; that pass
                    // stops after its first tested PDO and appends to the same list.
                    isCCLineFlip = true;
                    objController.SetControllerIndex(ControllerOneIndex);
                    tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                    tbtConfigHelper.SetRa(isCCLineFlip);
                    objController.Attach(tbtConfigHelper.ActivePort);
                    objController.WaitFor(defaultLoad);
                    MainPort_C1_P1(objController, tbtConfigHelper, tbtValidationHelper, fourPortIterDatas, isCCLineFlip);
                    #endregion

                    tbtValidationHelper.UpdateProgressStatus(7);

                    // Streamer data is read on controller one, followed by an 8000 wait before the
                    // ADC readouts begin.
                    objController.StartReadingStreamerData(ControllerOneIndex);
                    objController.WaitFor(8000);

                    objController.SetControllerIndex(ControllerOneIndex);
                    // ADC readout runs one controller at a time: enable, wait 5100, poll
                    // CheckDecodingStatus with a 500 wait between polls, then disable. The loop
                    // ends only when CheckDecodingStatus returns true.
                    objController.Control_ADC_Read(ADCState: true);
                    objController.WaitFor(5100);
                    while (true)
                    {
                        if (objController.CheckDecodingStatus()) { break; }
                        else objController.WaitFor(500);
                    }

                    objController.Control_ADC_Read(ADCState: false);
                    // The RT ADC reset runs after controller one's readout and before the switch
                    // to controller two; controller two's reset comes in the cleanup further down.
                    objController.Reset_RT_ADC();
    
                    // Controller two follows the same enable, wait, poll and disable steps as
                    // controller one.
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.Control_ADC_Read(ADCState: true);
                    objController.WaitFor(5100);
                    while (true)
                    {
                        if (objController.CheckDecodingStatus()) { break; }
                        else objController.WaitFor(500);
                    }

                    objController.Control_ADC_Read(ADCState: false);

                    // Capture stops only after both controllers have finished decoding, while
                    // controller two is still selected.
                    objController.StopCapture(5000);

                    // Controller two is still selected, so these two lists hold controller two's
                    // PORT1 and PORT2 traffic and are later saved under the Ctrl2 names; both
                    // reads use isCleanup true.
                    List<PDMessage> pdMessages1 = objController.GetMessages(ControllerPort.PORT1, isCleanup: true);

                    List<PDMessage> pdMessages_controller_2 = objController.GetMessages(ControllerPort.PORT2, isCleanup: true);

                    objController.SetControllerIndex(ControllerOneIndex);

                    // With controller one selected, PORT1 is read with isCleanup false, and that
                    // list feeds the timestamp assertion; the isCleanup true read of the same port
                    // comes further down, after validation, and supplies the saved Ctrl1 capture.
                    List<PDMessage> pdMessages2 = objController.GetMessages(ControllerPort.PORT1, isCleanup: false);
                    List<PDMessage> pdMessages3 = objController.GetMessages(ControllerPort.PORT1, isCleanup: false);

                    // Validation runs in a fixed order on the list built by the load passes:
                    // timestamp assertions from the messages, then measurements, then hardware
                    // drop, and finally ValidateTheMeasurement, which writes verdicts into
                    // FourPort_Validation_Data.
                    tbtValidationHelper.Update_TS_Assertion(fourPortIterDatas, pdMessages2);
                    tbtValidationHelper.UpdateTheMeasurement(fourPortIterDatas);
                    tbtValidationHelper.AddHardwareDrop(fourPortIterDatas);
                    tbtValidationHelper.ValidateTheMeasurement(fourPortIterDatas, FourPort_Validation_Data, true);
                    // Each capture is saved twice into reportFolderPath, first as CSV and then as
                    // four-port HTML under the same capture name.
                    objController.SaveTestPDPacketInCSV(pdMessages1, nonMainCCLinePort1Capture);
                    objController.SaveHTMLForPDPacketsForFourPort(pdMessages1, reportFolderPath, nonMainCCLinePort1Capture, testCaseId, false);
                    objController.SaveTestPDPacketInCSV(pdMessages_controller_2, nonMainCCLinePort2Capture);
                    objController.SaveHTMLForPDPacketsForFourPort(pdMessages_controller_2, reportFolderPath, nonMainCCLinePort2Capture, testCaseId, false);

                    objController.SetControllerIndex(ControllerOneIndex);
                    // Controller one's PORT1 and PORT2 traffic is read with cleanup and saved
                    // under the Ctrl1 names, after the controller-two captures have been written.
                    List<PDMessage> pdMessages4 = objController.GetMessages(ControllerPort.PORT1, isCleanup: true);
                    List<PDMessage> pdMessages_controller_2_2 = objController.GetMessages(ControllerPort.PORT2, isCleanup: true);
                    objController.SaveTestPDPacketInCSV(pdMessages4, mainCCLinePort1Capture);
                    objController.SaveHTMLForPDPacketsForFourPort(pdMessages4, reportFolderPath, mainCCLinePort1Capture, testCaseId, false);
                    objController.SaveTestPDPacketInCSV(pdMessages_controller_2_2, mainCCLinePort2Capture);
                    objController.SaveHTMLForPDPacketsForFourPort(pdMessages_controller_2_2, reportFolderPath, mainCCLinePort2Capture, testCaseId, false);
                    // The result object is handed to the helper before the HTML summary is built,
                    // so the summary can include this case's result.
                    tbtValidationHelper.AddTestResult(FourPort_Validation_Data.TestDetails.TestResultObject);
                    objController.SaveTestSummary_InHTML(reportFolderPath, testCaseName, testCaseId); // Generate Summary
                    // Trace save for controller one: stop the sniffer, update the file buffer,
                    // wait 5400, write data, save details and the _Trace_1 file, then restart the
                    // sniffer and clear its data after a 500 wait.
                    objController.Control_Sniffer(CaptureState: false);
                    objController.ControlFileBufferUpdate();
                    objController.WaitFor(5400);
                    objController.WriteData_ToFile();
                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile(testCaseId + "_Trace_1");
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();

                    // Controller two repeats the same trace sequence with its own selection and
                    // produces the _Trace_2 file.
                    objController.SetControllerIndex(ControllerTwoIndex);
                    // Added for Trace capture
                    objController.Control_Sniffer(CaptureState: false);
                    objController.ControlFileBufferUpdate();
                    objController.WaitFor(5400);
                    objController.WriteData_ToFile();
                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile(testCaseId + "_Trace_2");
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();

                    // Calibration and RT ADC resets run with controller two still selected, and
                    // the report files are then moved from the controller folder to the MOI report
                    // path read back from the controller.
                    objController.Reset_BoardCalibData();
                    objController.Reset_RT_ADC();
                    objController.MoveReportFiles(reportFolderPath, objController.GetMOIReportPath());
                    // The progress value 8 and the end-of-execution lines are reached only on the
                    // path where both controllers initialized.
                    tbtValidationHelper.UpdateProgressStatus(8);
                    Console.Write("--->Detach");
                    Console.WriteLine(testCaseName + " execution end");
                    objController.WaitFor(500);
                }
                else
                {
                    // Only a console line is written; no capture, validation or report takes place
                    // on this path.
                    Console.WriteLine("Controller connection failed");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the run is shown through the debug logger when the host exists
                // and is otherwise dropped; this handler does not stop capture or detach ports.
                if (null != FWAppObj.FWHost)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBox, ex.ToString());
                }
            }
            // Returned on every path, including after a caught exception, so the caller always
            // gets the result object the validation data holds at that moment.
            return FourPort_Validation_Data.TestDetails.TestResultObject;
        }

        /// <summary>
        /// Runs one load pass with controller one PORT1 as the main port. For each fixed-supply PDO
        /// it requests that PDO on PORT1, then the first advertised PDO, or the base fallback, on
        /// PORT2, PORT3 and PORT4 in turn, each step only after the previous request succeeded.
        /// When all four succeed it inserts a timestamp and holds the load, then resets every
        /// requested port in reverse order.
        /// </summary>
        private void MainPort_C1_P1(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip)
        {
            try
            {
                // The main port and its Ra setting are selected from the flip flag before any EPR
                // or request setup.
                objController.SetControllerIndex(ControllerOneIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                tbtConfigHelper.SetRa(isCCLineFlip);

                // EPR mode follows the flip flag, and the max-current request is sent before the
                // port is attached, so both are in place when the port attaches below.
                objController.SetEPRPDMMode(isCCLineFlip);
                objController.SendRequestMsgwithMaxCurrent();
                // With ModuleHelper.Enable_Ra set, PORT1 is configured as Dual_Resistance_RD
                // before it attaches.
                if (ModuleHelper.Enable_Ra)
                {
                    objController.SetControllerConfiguration(ControllerConfigEnum.Dual_Resistance_RD, ControllerPort.PORT1);
                }

                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                List<PsTestSelection> pdoCollecC1P1;
                PDMessage pdMessage;
                // First capability read after attach; its count bounds the loop and decides the
                // EPR exit, and the out message records which message type the PDOs came from for
                // the comparison inside the loop.
                pdoCollecC1P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out pdMessage);
                // The boolean goes with the list slot: true with the list second for PORT1 and
                // PORT3, false with the list third for PORT2 and PORT4. The same pairing holds for
                // every MaxPDO, MinPDO and GetVconnPower call in this class and matches the C1/C2
                // versus C4/C8 load channels.
                ModuleHelper.Validate_Thunderbolt_MaxPDO(true, pdoCollecC1P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                // Using Vconn 5V/0.5A 
                VCONNLoading vcon5v500mA_Loading = VCONNLoading.VCONN_3A;
                // The non-flipped pass keeps VCONN_3A; the flipped pass switches to
                // VCONN_500mA_5V. This value is used only on the CV channels (C2 or C8), while the
                // CC channels always get VCONN_Off.
                if (isCCLineFlip)
                {
                    vcon5v500mA_Loading = VCONNLoading.VCONN_500mA_5V;
                }
                // With a null first list the null-conditional Count makes the comparison false, so
                // no PDO is tested; otherwise the loop runs at most once per entry of the first
                // read and can end earlier through a break.
                for (int pdoData = 0; pdoData < pdoCollecC1P1?.Count; pdoData++)
                {
                    // The other three ports are attached only in the first iteration, each with
                    // the flip Ra setting and a settle wait, and controller two is selected for
                    // PORT3 and PORT4. Later iterations find them still attached until the detach
                    // after the loop.
                    if (pdoData == 0)
                    {
                        tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                        tbtConfigHelper.SetRa(isCCLineFlip);
                        objController.Attach(tbtConfigHelper.ActivePort);
                        objController.WaitFor(defaultLoad);

                        objController.SetControllerIndex(ControllerTwoIndex);

                        tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                        tbtConfigHelper.SetRa(isCCLineFlip);
                        objController.Attach(tbtConfigHelper.ActivePort);
                        objController.WaitFor(defaultLoad);

                        tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                        tbtConfigHelper.SetRa(isCCLineFlip);
                        objController.Attach(tbtConfigHelper.ActivePort);
                        objController.WaitFor(defaultLoad);

                        // Control returns to controller one PORT1 with a 10000 wait after all four
                        // ports are attached, before that port's capabilities are read again.
                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                        objController.WaitFor(10000);
                    }
                    List<PsTestSelection> pdoCollecC1P1_Second;
                    PDMessage pdMessage_Second;
                    // Capabilities are read again on every iteration, and this fresh list, not the
                    // first one, supplies the entry tested at the current index.
                    pdoCollecC1P1_Second = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability, out pdMessage_Second);
                    // Eloadtest for C1.P1 EPR mode source cap based on EPR request messgae.
                    if (pdMessage.msgType == MsgType.EPR_SrcCaps && pdMessage_Second?.msgType != pdMessage.msgType)
                    {
                        // Taken when the first read was EPR_SrcCaps and the re-read is not,
                        // including a null re-read message, because a null-conditional type never
                        // equals EPR_SrcCaps. Example: the first read gives ten EPR entries and
                        // the re-read six plain ones, so index 7 still comes from the first list.
                        pdoCollecC1P1_Second = pdoCollecC1P1;
                        pdMessage_Second = pdMessage;
                    }

                    // The voltage is printed only when the index exists in the chosen list.
                    if (pdoData < pdoCollecC1P1_Second?.Count)
                    {
                        Console.WriteLine(String.Format("EPRSrc/SrcCap pdoData{0} is {1}", pdoData, pdoCollecC1P1_Second[pdoData].Voltage));
                    }
                    // Only fixed-supply entries at an existing index are tested; any other supply
                    // type, or an index past the chosen list, ends the whole loop through the else
                    // branch. Example: for Fixed, Fixed, a non-fixed entry, then Fixed, indexes 0
                    // and 1 are tested and the loop ends at 2.
                    if (pdoData < pdoCollecC1P1_Second?.Count && pdoCollecC1P1_Second[pdoData].supplytype == PowerSupplyType.FixedSupply)
                    {
                        // A zero or negative voltage skips this index with no requests, no resets
                        // and no Iteration_Data added.
                        if (pdoCollecC1P1_Second[pdoData].Voltage <= 0)
                        {
                            continue;
                        }

                        Tbt_Config_Model sourceCapModel = null;
                        bool result = false;
                        // One Iteration_Data per tested PDO collects an execution entry for every
                        // port the chain reaches.
                        Iteration_Data controllerIterDatas = new Iteration_Data();
                        if (null != pdMessage_Second && pdMessage_Second.msgType == MsgType.EPR_SrcCaps)
                        {
                            // The model takes PsIndex + 1 as its first argument and pdoData + 1 as
                            // its fifth; for the third entry with PsIndex 2 both come out as 3.
                            // The message type decides which request API is used below.
                            sourceCapModel = new Tbt_Config_Model(pdoCollecC1P1_Second[pdoData].PsIndex + 1, pdoCollecC1P1_Second[pdoData].Voltage, pdoCollecC1P1_Second[pdoData].Current,
                                tbtConfigHelper.GetVconnPower(true, isCCLineFlip), pdoData + 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                        }
                        else
                        {
                            sourceCapModel = new Tbt_Config_Model(pdoCollecC1P1_Second[pdoData].PsIndex + 1, pdoCollecC1P1_Second[pdoData].Voltage, pdoCollecC1P1_Second[pdoData].Current,
                                tbtConfigHelper.GetVconnPower(true, isCCLineFlip), pdoData + 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                        }
                        // Main-port loads: C1 draws the negotiated VBUSCurrent in constant-current
                        // mode with VCONN off, and C2 runs in constant-voltage mode on the VCONN
                        // value with the pass's VCONN loading; both receive 100 as their last
                        // argument.
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                        // isMainPort is true only for the first port of each iteration, and the
                        // entry is composed before the request, so it is recorded even when the
                        // request fails.
                        ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas, true);
                        if (null != pdMessage_Second && pdMessage_Second.msgType == MsgType.EPR_SrcCaps)
                        {
                            // The EPR path passes the raw PsIndex, without the + 1, along with the
                            // EPR message; otherwise the plain request API is used. Either result
                            // gates the rest of the chain.
                            result = tbtConfigHelper.Config_And_Execute_EPRRequest_Api(sourceCapModel, pdMessage_Second, pdoCollecC1P1_Second[pdoData].PsIndex);
                        }
                        else
                        {
                            result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        }
                        if (result)
                        {
                            // PORT2 sits on controller one, so no index change is needed; after
                            // the settle wait its list is read and checked as a minimum-PDO port.
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> pdoCollecC1P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, pdoCollecC1P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                            if (pdoCollecC1P2?.Count > 0)
                            {
                                // The first advertised entry is always requested on secondary
                                // ports, with 1 as the fifth argument whatever PDO the main port
                                // is on.
                                sourceCapModel = new Tbt_Config_Model(pdoCollecC1P2[0].PsIndex + 1, pdoCollecC1P2[0].Voltage, pdoCollecC1P2[0].Current,
                                tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }
                            else
                            {
                                // With a null or empty list, the base-class VbusVolt and VbusCurr
                                // are requested at index 1 instead, so the chain can still
                                // continue.
                                sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }

                            // The entry is composed with the current controller selected, then the
                            // PORT2 request decides whether the chain moves on to controller two.
                            ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                            result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                            if (result)
                            {
                                // Controller two is selected before PORT3 is used, and its tester
                                // description goes to the validation.
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> pdoCollecC2P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                ModuleHelper.Validate_Thunderbolt_MinPDO(true, pdoCollecC2P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                if (pdoCollecC2P1?.Count > 0)
                                {
                                    sourceCapModel = new Tbt_Config_Model(pdoCollecC2P1[0].PsIndex + 1, pdoCollecC2P1[0].Voltage, pdoCollecC2P1[0].Current, 
                                    tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }
                                else
                                {
                                    sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }

                                ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                if (result)
                                {
                                    // PORT4 is the last link and stays on controller two.
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> pdoCollecC2P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, pdoCollecC2P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                    if (pdoCollecC2P2?.Count > 0)
                                    {
                                        sourceCapModel = new Tbt_Config_Model(pdoCollecC2P2[0].PsIndex + 1, pdoCollecC2P2[0].Voltage, pdoCollecC2P2[0].Current, 
                                        tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }
                                    else
                                    {
                                        sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }

                                    ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                    result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                    if (result)
                                    {
                                        // All four ports are under load: the timestamp goes on
                                        // controller one PORT1 with pdoData + 1 and tag 1 for this
                                        // sequence (the other sequences use 2, 3 and 4), then the
                                        // load is held. Example: pdoData 0 inserts (PORT1, 1, 1).
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoData + 1, 1);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // Unwinding: every port whose request was issued, successful
                                    // or not, gets the reset request, in reverse order PORT4,
                                    // PORT3, PORT2, PORT1, with its controller selected first;
                                    // reset results are ignored.
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                                    // The reset model holds index 0, 5 and 3 in the voltage and
                                    // current slots, 1.5 in the VCONN slot, and isSrcPrime false,
                                    // unlike the test requests, which all use isSrcPrime true.
                                    sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                }
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                                sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                            }
                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                            sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        }
                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                        sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        // The iteration is appended after PORT1's reset even when the chain
                        // stopped early; if PORT3's request failed, it holds entries for PORT1,
                        // PORT2 and PORT3.
                        fourPortIterDatas.Add(controllerIterDatas);
                        // The flipped pass ends after the first fixed-supply PDO that was actually
                        // requested; an entry skipped by the voltage check does not count, since
                        // continue bypasses this line.
                        if (isCCLineFlip) { break; }
                    }
                    else { break; }
                }
                // EPR exit is sent only on the non-flipped pass and only when the first list had
                // at least eight entries, before the ports are detached.
                if (pdoCollecC1P1.Count >= 8 && !isCCLineFlip)
                {
                    tbtConfigHelper.SendEPRExit();
                }
                // All four ports are detached on every path, so the next pass starts from detached
                // ports. An exception detaches them in the catch below.
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORT1);
                objController.Detach(ControllerPort.PORT2);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORT3);
                objController.Detach(ControllerPort.PORT4);
            }
            catch (Exception ex)
            {
                // Reflection puts this method's name in front of the exception text, so the log
                // shows which load pass failed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBox, MethodBase.GetCurrentMethod().Name + ex);
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORT1);
                objController.Detach(ControllerPort.PORT2);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORT3);
                objController.Detach(ControllerPort.PORT4);
            }
        }

        /// <summary>
        /// Same chained-load pattern with controller one PORT2 as the main port: PORT2, then PORT1,
        /// PORT3 and PORT4, with timestamp tag 2. Every entry is tested whatever its supply type,
        /// with no EPR handling, and only the main port is attached up front.
        /// </summary>
        private void MainPort_C1_P2(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip)
        {
            try
            {
                objController.SetControllerIndex(ControllerOneIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                // The main port is set as the communication port before it attaches; the three
                // sequences not starting on PORT1 do this.
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isCCLineFlip);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                List<PsTestSelection> pdoCollecC1P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                // The max-PDO check uses the false flag with the list in the third slot, as PORT2
                // is one of the PORT2/PORT4 pair.
                ModuleHelper.Validate_Thunderbolt_MaxPDO(false, null, pdoCollecC1P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                // Using Vconn 5V/0.5A 
                VCONNLoading vcon5v500mA_Loading = VCONNLoading.VCONN_3A;
                if (isCCLineFlip)
                {
                    vcon5v500mA_Loading = VCONNLoading.VCONN_500mA_5V;
                }
                // The first read bounds the loop, but each iteration reads again, and a shorter
                // re-read ends the loop through the else branch.
                for (int pdoData = 0; pdoData < pdoCollecC1P2.Count; pdoData++)
                {
                    List<PsTestSelection> pdoCollecController1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                    if (pdoData < pdoCollecController1.Count)
                    {
                        Iteration_Data controllerIterDatas = new Iteration_Data();
                        // The main-port model uses PsIndex + 1 and pdoData + 1 from the re-read
                        // list, and GetVconnPower false for PORT2.
                        Tbt_Config_Model sourceCapModel = new Tbt_Config_Model(pdoCollecController1[pdoData].PsIndex + 1, pdoCollecController1[pdoData].Voltage,
                            pdoCollecController1[pdoData].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), pdoData + 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                        ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas, true);
                        bool result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        if (result)
                        {
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                            {
                                // Secondary ports attach only in the first iteration, right before
                                // their first read, and stay attached for later iterations until
                                // the final detach.
                                if (pdoData == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                            }
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> pdoCollecC1P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            ModuleHelper.Validate_Thunderbolt_MinPDO(true, pdoCollecC1P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                            
                            // First entry or base fallback on PORT1, loaded through C1 and C2 like
                            // every PORT1/PORT3 request.
                            if (pdoCollecC1P1?.Count > 0)
                            {
                                sourceCapModel = new Tbt_Config_Model(pdoCollecC1P1[0].PsIndex + 1, pdoCollecC1P1[0].Voltage, pdoCollecC1P1[0].Current, 
                                    tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }
                            else
                            {
                                sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }

                            ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                            result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                            
                            if (result)
                            {
                                // Controller two is selected before PORT3 is used, so the attach
                                // and read reach the second controller.
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                                if (pdoData == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> pdoCollecC2P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                ModuleHelper.Validate_Thunderbolt_MinPDO(true, pdoCollecC2P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                if (pdoCollecC2P1?.Count > 0)
                                {
                                    sourceCapModel = new Tbt_Config_Model(pdoCollecC2P1[0].PsIndex + 1, pdoCollecC2P1[0].Voltage, pdoCollecC2P1[0].Current, 
                                        tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }
                                else
                                {
                                    sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }

                                ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                                    if (pdoData == 0)
                                    {
                                        tbtConfigHelper.SetRa(isCCLineFlip);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> pdoCollecC2P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, pdoCollecC2P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                                    if (pdoCollecC2P2?.Count > 0)
                                    {
                                        sourceCapModel = new Tbt_Config_Model(pdoCollecC2P2[0].PsIndex + 1, pdoCollecC2P2[0].Voltage, pdoCollecC2P2[0].Current, 
                                            tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }
                                    else
                                    {
                                        sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }

                                    ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                    result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                    
                                    if (result)
                                    {
                                        // The timestamp is placed on controller one PORT1 with tag
                                        // 2, even though PORT2 is the main port in this sequence.
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoData + 1, 2);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // Resets run in reverse order PORT4, PORT3, PORT1, then PORT2
                                    // after the if, each with its controller selected.
                                    objController.SetControllerIndex(ControllerTwoIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                                    sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                }
                                objController.SetControllerIndex(ControllerTwoIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                                sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                            }
                            objController.SetControllerIndex(ControllerOneIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                            sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        }

                        objController.SetControllerIndex(ControllerOneIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                        sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        // The iteration is appended after the main-port reset, and the flipped
                        // pass stops after its first one.
                        fourPortIterDatas.Add(controllerIterDatas);
                        if (isCCLineFlip) { break; }
                    }
                    else { break; }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORT1);
                objController.Detach(ControllerPort.PORT2);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORT3);
                objController.Detach(ControllerPort.PORT4);
            }
            catch (Exception ex)
            {
                // An exception here is only logged; this handler does not detach the ports.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBox, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Same chained-load pattern with controller two PORT3 as the main port: PORT3, then PORT4,
        /// PORT1 and PORT2, with timestamp tag 3. Controller two is selected for the first two
        /// ports and controller one for the last two.
        /// </summary>
        private void MainPort_C2_P1(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip)
        {
            try
            {
                objController.SetControllerIndex(ControllerTwoIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                // PORT3 becomes the communication port with controller two selected, before it
                // attaches.
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isCCLineFlip);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                List<PsTestSelection> pdoCollecC2P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                ModuleHelper.Validate_Thunderbolt_MaxPDO(true, pdoCollecC2P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                // Using Vconn 5V/0.5A 
                VCONNLoading vcon5v500mA_Loading = VCONNLoading.VCONN_3A;
                if (isCCLineFlip)
                {
                    vcon5v500mA_Loading = VCONNLoading.VCONN_500mA_5V;
                }
                // The first read bounds the loop; a shorter re-read ends it early.
                for (int pdoData = 0; pdoData < pdoCollecC2P1.Count; pdoData++)
                {
                    List<PsTestSelection> pdoCollecController2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                    if (pdoData < pdoCollecController2.Count)
                    {
                        Iteration_Data controllerIterDatas = new Iteration_Data();
                        Tbt_Config_Model sourceCapModel = new Tbt_Config_Model(pdoCollecController2[pdoData].PsIndex + 1, pdoCollecController2[pdoData].Voltage, 
                            pdoCollecController2[pdoData].Current, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), pdoData + 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                        ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas, true);
                        bool result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        if (result)
                        {
                            // PORT4 shares controller two with the main port, so no index change
                            // comes before it.
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                            if (pdoData == 0)
                            {
                                tbtConfigHelper.SetRa(isCCLineFlip);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> pdoCollecC2P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, pdoCollecC2P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                            if (pdoCollecC2P2?.Count > 0)
                            {
                                sourceCapModel = new Tbt_Config_Model(pdoCollecC2P2[0].PsIndex + 1, pdoCollecC2P2[0].Voltage, pdoCollecC2P2[0].Current, 
                                    tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }
                            else
                            {
                                sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }

                            ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                            result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);

                            if (result)
                            {
                                // The switch to controller one comes before PORT1's attach and
                                // read, and its tester description is used there.
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                if (pdoData == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> pdoCollecC1P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                ModuleHelper.Validate_Thunderbolt_MinPDO(true, pdoCollecC1P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                if (pdoCollecC1P1?.Count > 0)
                                {
                                    sourceCapModel = new Tbt_Config_Model(pdoCollecC1P1[0].PsIndex + 1, pdoCollecC1P1[0].Voltage, pdoCollecC1P1[0].Current, 
                                        tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }
                                else
                                {
                                    sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }

                                ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                                    if (pdoData == 0)
                                    {
                                        tbtConfigHelper.SetRa(isCCLineFlip);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> pdoCollecC1P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, pdoCollecC1P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                    if (pdoCollecC1P2?.Count > 0)
                                    {
                                        sourceCapModel = new Tbt_Config_Model(pdoCollecC1P2[0].PsIndex + 1, pdoCollecC1P2[0].Voltage, pdoCollecC1P2[0].Current, 
                                            tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }
                                    else
                                    {
                                        sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }

                                    ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                    result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                    if (result)
                                    {
                                        // Controller one is still selected from the PORT1 step, so
                                        // this timestamp lands on controller one PORT1 like the
                                        // other sequences, with tag 3.
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoData + 1, 3);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // Resets run PORT2 and PORT1 on controller one, then PORT4 and
                                    // PORT3 on controller two, reversing the chain.
                                    objController.SetControllerIndex(ControllerOneIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                                    sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                            }
                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                            sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        }

                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                        sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        fourPortIterDatas.Add(controllerIterDatas);
                        if (isCCLineFlip) { break; }
                    }
                    else { break; }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORT1);
                objController.Detach(ControllerPort.PORT2);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORT3);
                objController.Detach(ControllerPort.PORT4);
            }
            catch (Exception ex)
            {
                // An exception is logged with this method's name; the ports are left as they were.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBox, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Same chained-load pattern with controller two PORT4 as the main port: PORT4, then PORT3,
        /// PORT1 and PORT2, with timestamp tag 4. PORT4 pairs with the false flag, C4/C8 loads and
        /// GetVconnPower false.
        /// </summary>
        private void MainPort_C2_P2(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, List<Iteration_Data> fourPortIterDatas, bool isCCLineFlip)
        {
            try
            {
                objController.SetControllerIndex(ControllerTwoIndex);
                tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                // PORT4 becomes the communication port with controller two selected, before it
                // attaches.
                objController.SetCommPort(tbtConfigHelper.ActivePort);
                tbtConfigHelper.SetRa(isCCLineFlip);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                List<PsTestSelection> pdoCollecC2P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                ModuleHelper.Validate_Thunderbolt_MaxPDO(false, null, pdoCollecC2P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                // Using Vconn 5V/0.5A 
                VCONNLoading vcon5v500mA_Loading = VCONNLoading.VCONN_3A;
                if (isCCLineFlip)
                {
                    vcon5v500mA_Loading = VCONNLoading.VCONN_500mA_5V;
                }
                // The first read bounds the loop; a shorter re-read ends it through the else
                // branch.
                for (int pdoData = 0; pdoData < pdoCollecC2P2.Count; pdoData++)
                {
                    List<PsTestSelection> pdoCollecController2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                    if (pdoData < pdoCollecController2.Count)
                    {
                        Iteration_Data controllerIterDatas = new Iteration_Data();
                        Tbt_Config_Model sourceCapModel = new Tbt_Config_Model(pdoCollecController2[pdoData].PsIndex + 1, pdoCollecController2[pdoData].Voltage, 
                            pdoCollecController2[pdoData].Current, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), pdoData + 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                        ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas, true);
                        bool result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        if (result)
                        {
                            // PORT3 stays on controller two and attaches only in the first
                            // iteration.
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                            if (pdoData == 0)
                            {
                                tbtConfigHelper.SetRa(isCCLineFlip);
                                objController.Attach(tbtConfigHelper.ActivePort);
                            }
                            objController.WaitFor(defaultLoad);
                            List<PsTestSelection> pdoCollecC2P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                            ModuleHelper.Validate_Thunderbolt_MinPDO(true, pdoCollecC2P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerTwoIndex));
                            if (pdoCollecC2P1?.Count > 0)
                            {
                                sourceCapModel = new Tbt_Config_Model(pdoCollecC2P1[0].PsIndex + 1, pdoCollecC2P1[0].Voltage, pdoCollecC2P1[0].Current, 
                                    tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }
                            else
                            {
                                sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                            }

                            ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                            result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);

                            if (result)
                            {
                                // The switch to controller one comes before PORT1 and PORT2 are
                                // used, and stays in effect through the timestamp.
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                if (pdoData == 0)
                                {
                                    tbtConfigHelper.SetRa(isCCLineFlip);
                                    objController.Attach(tbtConfigHelper.ActivePort);
                                }
                                objController.WaitFor(defaultLoad);
                                List<PsTestSelection> pdoCollecC1P1 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                ModuleHelper.Validate_Thunderbolt_MinPDO(true, pdoCollecC1P1, null, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                if (pdoCollecC1P1?.Count > 0)
                                {
                                    sourceCapModel = new Tbt_Config_Model(pdoCollecC1P1[0].PsIndex + 1, pdoCollecC1P1[0].Voltage, pdoCollecC1P1[0].Current, 
                                        tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }
                                else
                                {
                                    sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(true, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C1, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                    sourceCapModel.Add_E_LoadConfig(C2EloadInd.C2, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                }

                                ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                if (result)
                                {
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                                    if (pdoData == 0)
                                    {
                                        tbtConfigHelper.SetRa(isCCLineFlip);
                                        objController.Attach(tbtConfigHelper.ActivePort);
                                    }
                                    objController.WaitFor(defaultLoad);
                                    List<PsTestSelection> pdoCollecC1P2 = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                                    ModuleHelper.Validate_Thunderbolt_MinPDO(false, null, pdoCollecC1P2, FourPort_Validation_Data.TestDetails.TestResultObject, tbtValidationHelper.GetTesterDesc(ControllerOneIndex));
                                    if (pdoCollecC1P2?.Count > 0)
                                    {
                                        sourceCapModel = new Tbt_Config_Model(pdoCollecC1P2[0].PsIndex + 1, pdoCollecC1P2[0].Voltage, pdoCollecC1P2[0].Current, 
                                            tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }
                                    else
                                    {
                                        sourceCapModel = new Tbt_Config_Model(1, VbusVolt, VbusCurr, tbtConfigHelper.GetVconnPower(false, isCCLineFlip), 1, isFixed: false, isSrcPrime: true, isCCLineFlip: isCCLineFlip);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C4, EloadMode.CC, sourceCapModel.VBUSCurrent, VCONNLoading.VCONN_Off, 100);
                                        sourceCapModel.Add_E_LoadConfig(C2EloadInd.C8, EloadMode.CV, sourceCapModel.VCONNCurOrPwr, vcon5v500mA_Loading, 100);
                                    }

                                    ComposePortExeData(tbtConfigHelper.ActivePort, sourceCapModel, tbtValidationHelper, controllerIterDatas);
                                    result = tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                    if (result)
                                    {
                                        objController.SetControllerIndex(ControllerOneIndex);
                                        tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                        // The timestamp goes on controller one PORT1 with tag 4,
                                        // then the full four-port load is held for eloadDuration.
                                        objController.InsertAssertionMessageListTimestamp(tbtConfigHelper.ActivePort, pdoData + 1, 4);
                                        objController.WaitFor(eloadDuration);
                                    }
                                    // Resets run PORT2 and PORT1 on controller one, then PORT3 and
                                    // PORT4 on controller two.
                                    objController.SetControllerIndex(ControllerOneIndex);
                                    tbtConfigHelper.SetActivePort(ControllerPort.PORT2);
                                    sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                    tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                                }
                                objController.SetControllerIndex(ControllerOneIndex);
                                tbtConfigHelper.SetActivePort(ControllerPort.PORT1);
                                sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                                tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                            }
                            objController.SetControllerIndex(ControllerTwoIndex);
                            tbtConfigHelper.SetActivePort(ControllerPort.PORT3);
                            sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                            tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        }

                        objController.SetControllerIndex(ControllerTwoIndex);
                        tbtConfigHelper.SetActivePort(ControllerPort.PORT4);
                        sourceCapModel = new Tbt_Config_Model(0, 5, 3, 1.5, 1, isFixed: false, isSrcPrime: false, isCCLineFlip: isCCLineFlip);
                        tbtConfigHelper.Config_And_Execute_Request_Api(sourceCapModel);
                        // The iteration is appended after PORT4's reset, and the flipped pass
                        // stops after the first one.
                        fourPortIterDatas.Add(controllerIterDatas);
                        if (isCCLineFlip) { break; }
                    }
                    else { break; }
                }
                objController.SetControllerIndex(ControllerOneIndex);
                objController.Detach(ControllerPort.PORT1);
                objController.Detach(ControllerPort.PORT2);
                objController.SetControllerIndex(ControllerTwoIndex);
                objController.Detach(ControllerPort.PORT3);
                objController.Detach(ControllerPort.PORT4);
            }
            catch (Exception ex)
            {
                // An exception is logged with this method's name; no detach follows in this
                // handler.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBox, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Builds one execution entry from the model and appends it to the iteration. The
        /// controller index is read from FWAppObj.FWHost.Controller_Index at call time and cast to
        /// byte, so callers must select the port's controller first; a PORT3 entry composed while
        /// controller two is selected records controller two's index.
        /// </summary>
        private void ComposePortExeData(ControllerPort activePort, Tbt_Config_Model configModel, TBT_Validation_Helper tbtValidationHelper, Iteration_Data iterationData, bool isMainPort = false)
        {
            Port_Execution_Model executionModel = tbtValidationHelper.Compose_Port_Execution_Data((byte)FWAppObj.FWHost.Controller_Index, activePort, configModel.PdoIndex, configModel.VBUSVolt,
                configModel.VBUSCurrent, configModel.VCONNCurOrPwr, isMainPort, configModel.IsCClineFlip);
            iterationData.PortExecutionDatas.Add(executionModel);
        }
    }
}
