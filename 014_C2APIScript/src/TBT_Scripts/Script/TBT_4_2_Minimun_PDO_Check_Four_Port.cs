/*
 * Runs a minimum-PDO check across two controllers with two ports each, and returns one result
 * object that gets a pass entry for each port request that goes through. RunTest initializes both
 * controllers and starts capture on each. MinPDOCheckALLPort then walks three rounds of four port
 * validations and stops at the first port that fails. For each port, ValidatePdoEachPort attaches
 * the port, validates its advertised PDOs, sends a fixed request through ConfigandExecuteRequest
 * and detaches. RunTest then reads ADC data, stops capture, saves packet CSV and HTML files and
 * sniffer traces for each controller, and moves the report files. The shared controller object's
 * current index decides which controller each call acts on, so the order of the SetControllerIndex
 * calls matters.
 */
using AppFrameWork;
using C2APIScript.Helpers;
using C2APIScript.ViewModel;
using SelvaDex;
using IxneRio;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule;

namespace C2APIScript.TBT_Scripts.Script
{
    /// <summary>
    /// Holds one run's state: RunTest creates FourPort_Validation_Data, and MinPDOCheckALLPort
    /// writes its port results into it, so the helper methods assume RunTest has set it first.
    /// </summary>
    internal class TBT_4_2_Minimun_PDO_Check_Four_Port : TBTBase
    {
        /// <summary>
        /// Destination for the MOI report: RunTest hands it to SetMOIReportPath and later reads it
        /// back through GetMOIReportPath as the target when report files are moved.
        /// </summary>
        private string finalReportPath;
        /// <summary>
        /// Null until RunTest reaches its creation. RunTest returns its TestResultObject, and the
        /// catch in RunTest uses the null case to return a fresh result instead.
        /// </summary>
        internal Port_Validation_Data FourPort_Validation_Data = null;

        //DUT Default load for Port-X
        private int defaultLoad = 500;

        /// <summary>
        /// Only stores the inputs; RunTest reads the dictionary by position, not by key, when it
        /// picks controller addresses.
        /// </summary>
        internal TBT_4_2_Minimun_PDO_Check_Four_Port(Dictionary<int, string> ipAdds, string reportPath) {
            IpAddressCollec = ipAdds;
            finalReportPath = reportPath;
        }
        /// <summary>
        /// Returns FourPort_Validation_Data's TestResultObject. If the controllers fail to
        /// initialize, that object comes back without any port results.
        /// </summary>
        internal override PDTestResult RunTest() {
			try {
                #region Variables

                //Test Mode enum string
                string complianceTestStr = ComplianceTestEnum.TBT_4_2_Minimum_PDO_Check_Four_Port.DeclaredName();

                // Test Case Easy Id
                string testCaseEasyId = "TBT_4_2";

                // Controller Object
                BrivatraC2Controller objController = new BrivatraC2Controller(true);

                // Config Helper Object               
                TBT_Config_Helper tbtConfigHelper = new TBT_Config_Helper(objController);

                //Validation Helper Object
                TBT_Validation_Helper tbtValidationHelper = new TBT_Validation_Helper(objController);

                List<Iteration_Data> iterationsToBeTested = new List<Iteration_Data>();

                FourPort_Validation_Data = new Port_Validation_Data();

                // Registers this test's enum, name, group, device flags and easy id in the
                // validation data; the TestDetails created here supply the result object and the
                // details saved at the end.
                FourPort_Validation_Data.UpdateTestDetails(ComplianceTestEnum.TBT_4_2_Minimum_PDO_Check_Four_Port, complianceTestStr, TestCaseHelper.TestGroup.TBT, new SupportedDevice(false, true, false, false, false, true), testCaseEasyId);
                FourPort_Validation_Data.TestDetails.MoiEnumValue = PDAppMode.TBT_4_2_Minimum_PDO_Check_Four_Port_COMP;
                FourPort_Validation_Data.TestDetails.IsSelected = true;
                tbtValidationHelper.ComplianceTestEnum = complianceTestStr;

                //Base Test result object for Min PDO Check of overall compliance tests with 4 ports
                PDTestResult baseTestResult = new PDTestResult(complianceTestStr);

                // The Ctrl2 names are written from messages read while controller two is the
                // current index, and the Ctrl1 names from controller one. For example, the first
                // name is complianceTestStr followed by "Ctrl1_Port1_Capture".
                string Ctrl1_P1_HtmlFile = complianceTestStr + "Ctrl1_Port1_Capture";
                string Ctrl1_P2_HtmlFile = complianceTestStr + "Ctrl1_Port2_Capture";
                string Ctrl2_P1_HtmlFile = complianceTestStr + "Ctrl2_Port1_Capture";
                string Ctrl2_P2_HtmlFile = complianceTestStr + "Ctrl2_Port2_Capture";
                #endregion

                // Test mode is switched on before any controller is selected or initialized.
                objController.ApiHelper.SetTestMode(true);

                #region Controller Initialization
                objController.SetControllerIndex(ControllerOneIndex);

                // Both addresses share one default, so with a null collection or a single entry
                // both controllers are initialized at the same address.
                string controller1_ip_address = "192.168.255.1";
                string controller2_ip_address = "192.168.255.1";
                // ElementAt picks entries by enumeration position, so ControllerOneIndex and
                // ControllerTwoIndex act as positions in the dictionary and its keys are not
                // consulted.
                if (IpAddressCollec != null && IpAddressCollec.Count > 1) {
                    controller1_ip_address = IpAddressCollec.ElementAt(ControllerOneIndex).Value;
                    controller2_ip_address = IpAddressCollec.ElementAt(ControllerTwoIndex).Value;
                }

                //Initialize controller, first parameter is IP address, Second parameter is identity to unique a controller
                var controller1State = objController.Initialize(controller1_ip_address, ControllerOneIndex, true);                
                Console.WriteLine(string.Format("Controller-1 staus {0}",controller1State));

                objController.SetControllerIndex(ControllerTwoIndex);
                var controller2State = objController.Initialize(controller2_ip_address, ControllerTwoIndex, false);                
                Console.WriteLine(string.Format("Controller-2 staus {0}", controller2State));
                // Clears the console right after printing, so the two status lines don't stay on
                // screen.
                Console.Clear();
                #endregion

                // The test runs only when both Initialize calls return 0. Any other pair skips to
                // the failure message, and the result object is returned with no port entries.
                if (controller1State == 0 && controller2State == 0)
                {
                    // Each resistance update comes right after its controller is selected, so each
                    // call works on the matching controller.
                    objController.SetControllerIndex(ControllerOneIndex);
                    ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    objController.SetControllerIndex(ControllerTwoIndex);
                    ModuleHelper.UpdateTBTResistanceValueIntoModel();
                    #region Report Folder
                    //Create Report Folder
                    objController.CreateReportFolder();

                    //Gets Report folder path
                    string reportPath = objController.GetReportFolderPath();

                    //Sets MOI html file report path
                    objController.SetMOIReportPath(finalReportPath);
                    #endregion

                    //Get ADC channels
                    List<MeasurementChannel> activeChannels = tbtConfigHelper.GetADCChannels();
                    // The current index is still controller two from initialization, so this mode
                    // and the first capture apply to controller two.
                    objController.SetControllerMode(ControllerMode.OneControllerMultiplePort, ControllerPort.Port1);//default 
                    // Sets a global flag on the framework host before either capture starts.
                    AppFrameWork.FWAppObj.FWHost.IsMultiControllerMode = true;
                    objController.StartCapture(activeChannels, 100, doForceReset: false, waitForEvent: false, sniffCapture: false, usbDegree: 1,usbMux: ControllerPort.Port1,controlADCRead:false);                    

                    //First controller is in streaming timer, Because the controller-2 will get minimum 7 sec and controller 1 will get 5 sec
                    objController.CCLineStreamingTimerReset(ControllerTwoIndex); 


                    // Switches to controller one and repeats the same mode and capture, so both
                    // controllers record while the ports are exercised.
                    objController.SetControllerIndex(ControllerOneIndex);
                    objController.SetControllerMode(ControllerMode.OneControllerMultiplePort, ControllerPort.Port1);

                    objController.StartCapture(activeChannels, 100, doForceReset: false, waitForEvent: false, sniffCapture: false, usbDegree: 1, usbMux: ControllerPort.Port1,controlADCRead:false);
                    objController.EnableDisable_TimeStampAssertion(true);

                    // Runs every port validation while both captures are live. Results collect in
                    // baseTestResult, which is then added to the validation data's result object.
                    MinPDOCheckALLPort(objController, tbtConfigHelper, tbtValidationHelper, baseTestResult);

                    //Control the ADC Read
                    objController.StartReadingStreamerData(ControllerOneIndex);
                    // Waits after streamer reading starts for controller one, before either ADC
                    // window opens.
                    objController.WaitFor(8000);
                    objController.SetControllerIndex(ControllerOneIndex);
                    // ADC window for controller one: open it, wait a fixed 5100, then poll every
                    // 500 until CheckDecodingStatus returns true. The loop has no cap, so it ends
                    // only when decoding reports done.
                    objController.Control_ADC_Read(true);                      
                    objController.WaitFor(5100);

                    while (!objController.CheckDecodingStatus())
                    {
                        objController.WaitFor(500);
                    }
                    objController.Control_ADC_Read(false);
                    // Resets controller one's RT ADC state here; the reset for controller two
                    // comes at the end of the run.
                    objController.Reset_RT_ADC();


                    // The same ADC window for controller two, opened after controller one's has
                    // closed.
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.Control_ADC_Read(true);
                    objController.WaitFor(5100);
                    while (!objController.CheckDecodingStatus())
                    {
                        objController.WaitFor(500);
                    }
                    objController.Control_ADC_Read(false);


                    //This is to Stop the capture and get the details
                    objController.StopCapture(waitTimeMilliSec:5000);

                    // Read while controller two is current, so these lists feed the Ctrl2 files;
                    // both reads clear the read cache.
                    List<PDMessage> port1PDPackets = objController.GetMessages(ControllerPort.Port1, clearReadMsgCache:true);
                    List<PDMessage> port2PDPackets = objController.GetMessages(ControllerPort.Port2, clearReadMsgCache: true);

                    objController.SetControllerIndex(ControllerOneIndex);
                    // These two reads on controller one leave the cache in place. Their results are
                    // never saved, and the Ctrl1 reads below use the positional true.
                    List<PDMessage> port1PDPackets_Ctrl1 = objController.GetMessages(ControllerPort.Port1, clearReadMsgCache: false);
                    List<PDMessage> port1PDPackets_Ctrl2 = objController.GetMessages(ControllerPort.Port1, clearReadMsgCache: false);
                    //Msg streaming operation are done, Now we can reset the cache
                    objController.SaveTestPDPacketInCSV(port1PDPackets, Ctrl2_P1_HtmlFile, true);
                    // Each port's packets are written twice under one base name, once as CSV and
                    // once as four-port HTML.
                    objController.SaveHTMLForPDPacketsForFourPort(port1PDPackets, reportPath, Ctrl2_P1_HtmlFile, testCaseEasyId,false);
                    objController.SaveTestPDPacketInCSV(port2PDPackets, Ctrl2_P2_HtmlFile, true);
                    objController.SaveHTMLForPDPacketsForFourPort(port2PDPackets, reportPath, Ctrl2_P2_HtmlFile, testCaseEasyId,false);

                    objController.SetControllerIndex(ControllerOneIndex);

                    // Read after switching back to controller one, so these lists feed the Ctrl1
                    // files.
                    List<PDMessage> port1PDPackets_Result = objController.GetMessages(ControllerPort.Port1,true);
                    List<PDMessage> port2PDPackets_Result = objController.GetMessages(ControllerPort.Port2,true);
                    objController.SaveTestPDPacketInCSV(port1PDPackets_Result, Ctrl1_P1_HtmlFile, true);
                    objController.SaveHTMLForPDPacketsForFourPort(port1PDPackets_Result, reportPath, Ctrl1_P1_HtmlFile, testCaseEasyId, false);
                    objController.SaveTestPDPacketInCSV(port2PDPackets_Result, Ctrl1_P2_HtmlFile, true);
                    objController.SaveHTMLForPDPacketsForFourPort(port2PDPackets_Result, reportPath, Ctrl1_P2_HtmlFile, testCaseEasyId, false);

                    #region Result
                    // Must come after MinPDOCheckALLPort, whose finally block added baseTestResult
                    // into this result object.
                    tbtValidationHelper.AddTestResult(FourPort_Validation_Data.TestDetails.TestResultObject);

                    //This is to save the html file
                    objController.SaveTestSummary_InHTML(reportPath, complianceTestStr, testCaseEasyId, true);

                    // Sniffer log save for controller one: turn the sniffer off, turn file buffer
                    // update on, wait, write the log, and save the details and a trace named like
                    // "TBT_4_2_Trace_1". Then turn the sniffer back on and clear its data.
                    objController.Control_Sniffer(false);
                    objController.ControlFileBufferUpdate(true);

                    //Wait for sniffer login and log getting updation
                    objController.WaitFor(5400);
                    objController.WriteData_ToFile();//update file with log

                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile(string.Format("{0}_Trace_{1}", testCaseEasyId, "1"));

                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();



                    // The same sequence for controller two, with the trace named
                    // "TBT_4_2_Trace_2"; the same test details object is saved a second time.
                    objController.SetControllerIndex(ControllerTwoIndex);
                    objController.Control_Sniffer(false);
                    objController.ControlFileBufferUpdate(true);
                    //Wait for sniffer login and log getting updation
                    objController.WaitFor(5400);
                    objController.WriteData_ToFile();//update file with Sniffer log

                    objController.SaveTestDetails(FourPort_Validation_Data.TestDetails);
                    objController.SaveTraceFile(string.Format("{0}_Trace_{1}", testCaseEasyId, "2"));

                    
                    objController.Control_Sniffer(true);
                    objController.WaitFor(500);
                    objController.Reset_SnifferData();

                    // Both resets run while controller two is the current index.
                    objController.Reset_BoardCalibData();// Rest RT Calib data from BOARD CALIB OBJECT
                    objController.Reset_RT_ADC(); //Reset RT value and its ADC count from model

                    // Moves files from the report folder created earlier to the MOI path, which
                    // holds the reportPath given to the constructor.
                    objController.MoveReportFiles(reportPath, objController.GetMOIReportPath());

                    // Progress 8 ends the scale that MinPDOCheckALLPort moves through 0, 2, 5 and
                    // 7.
                    tbtValidationHelper.UpdateProgressStatus(8);
                    Console.Write("--->Detach");
                    Console.WriteLine("{0} execution end", complianceTestStr);
                    objController.WaitFor(500);
                    #endregion
                }
                else
                {
                    //Send Message
                    Console.WriteLine("Controller connection failed");
                }
            }
            catch (Exception errObj)
            {
                // Any exception in the run is logged and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RunTest" + errObj);
                // A null here means the failure came before the validation data existed, so a new
                // result named by the enum's ToString is returned. Otherwise control falls through
                // and the partly filled result object is returned.
                if (FourPort_Validation_Data == null)
                {
                    return new PDTestResult(ComplianceTestEnum.TBT_4_2_Minimum_PDO_Check_Four_Port.ToString());
                }
            }
            return FourPort_Validation_Data.TestDetails.TestResultObject;
        }
        
        /// <summary>
        /// Validate all the ports for minimum PDO
        /// </summary>
        /// <param name="objController"></param>
        /// <param name="tbtConfigHelper"></param>
        /// <param name="tbtValidationHelper"></param>
        /// <param name="baseTestResult"></param>
        private void MinPDOCheckALLPort(BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, PDTestResult baseTestResult) {
            // Makes twelve calls in three rounds, each round covering controller one port 1,
            // controller one port 2, controller two port 1 and controller two port 2. The calls
            // are nested, so the first false return skips every later call.
            try {
                // Progress starts at 0 here and is raised to 2, 5 and 7 as the rounds finish.
                tbtValidationHelper.UpdateProgressStatus(CommonTestConstants.TEST_STATUS_0_PER); //Total 8
                bool isSuccess;


                //Test Mode will execute only if both the ports are TBT supported or TBT capable port
                // Started with Controller-1 Port-1
                double maxOPCurr = 1.5;  //Normal 
                // Round one runs controller one at 1.5 on port 1 and 3.0 on port 2, then
                // controller two on both ports with isHighPODReq true. For those two calls,
                // ValidatePdoEachPort replaces the 3.0 passed in with the last PDO's current.
                isSuccess = ValidatePdoEachPort(ControllerPort.Port1, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerOneIndex, isHighPODReq: false,isPortA:true);
                if (isSuccess) {
                    //next Port-2 validation details
                    maxOPCurr = 3.0;  //This is used to modify last PDO entry
                    isSuccess = ValidatePdoEachPort(ControllerPort.Port2, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerOneIndex, isHighPODReq: false);
                    if (isSuccess) {
                        //Controller -2
                        objController.SetControllerIndex(ControllerTwoIndex);                        
                        maxOPCurr = 3.0; //Default high capability for dual charge test
                        //Controller Index for port-1 upto configuring the request
                        isSuccess = ValidatePdoEachPort(ControllerPort.Port1, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerTwoIndex, isHighPODReq: true,isPortA:true);
                        if (isSuccess) {
                            //next Port-2 validation details
                            maxOPCurr = 3.0;

                            isSuccess = ValidatePdoEachPort(ControllerPort.Port2, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerTwoIndex, isHighPODReq: true);
                            if (isSuccess) {
                                // Progress 2 marks the end of round one.
                                tbtValidationHelper.UpdateProgressStatus(2);
                                //End of Dual load

                                //Controller -1
                                objController.SetControllerIndex(ControllerOneIndex);                               
                                maxOPCurr = 1.5;  //5V @1.5A
                                // Round two runs controller one at 1.5 on both ports. Controller
                                // two port 1 gets 3.0, with isHighPODReq false and isPortA true
                                // passed positionally, and its port 2 uses the last PDO.
                                isSuccess = ValidatePdoEachPort(ControllerPort.Port1, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerOneIndex, isHighPODReq: false, isPortA: true);
                                //next Port-2 validation details
                                if (isSuccess) {
                                    maxOPCurr = 1.5;  //Normal
                                    isSuccess = ValidatePdoEachPort(ControllerPort.Port2, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerOneIndex, isHighPODReq: false);
                                    if (isSuccess) {
                                        objController.SetControllerIndex(ControllerTwoIndex);                                        
                                        maxOPCurr = 3.0;  //5V @3A
                                        isSuccess = ValidatePdoEachPort(ControllerPort.Port1, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerTwoIndex, false, true);
                                        if (isSuccess) {
                                            maxOPCurr = 3.0;
                                            //next Port-2 validation details
                                            isSuccess = ValidatePdoEachPort(ControllerPort.Port2, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerTwoIndex, isHighPODReq: true);
                                            if (isSuccess) {
                                                // Progress 5 marks the end of round two.
                                                tbtValidationHelper.UpdateProgressStatus(5);
                                                //End of Dual load

                                                // Validating PDO for single device connection, source 3rd and 4th case
                                                objController.SetControllerIndex(ControllerOneIndex);
                                                maxOPCurr = 1.5;
                                                // Round three runs three ports at 1.5 and controller
                                                // two port 2 at 3.0. Here isHighPODReq is false
                                                // throughout, so the 3.0 is sent as given.
                                                isSuccess = ValidatePdoEachPort(ControllerPort.Port1, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerOneIndex, isHighPODReq: false,isPortA:true);
                                                if (isSuccess) {
                                                    maxOPCurr = 1.5;
                                                    //next Port-2 validation details
                                                    isSuccess = ValidatePdoEachPort(ControllerPort.Port2, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerOneIndex, isHighPODReq: false);
                                                    if (isSuccess) {
                                                        objController.SetControllerIndex(ControllerTwoIndex);
                                                        maxOPCurr = 1.5;
                                                        isSuccess = ValidatePdoEachPort(ControllerPort.Port1, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerTwoIndex, isHighPODReq: false,isPortA:true);
                                                        if (isSuccess) {
                                                            maxOPCurr = 3.0;
                                                            //next Port-2 validation details
                                                            isSuccess = ValidatePdoEachPort(ControllerPort.Port2, objController, tbtConfigHelper, tbtValidationHelper, baseTestResult, maxOPCurr, ControllerTwoIndex, isHighPODReq: false);
                                                            // Progress 7 is set once the last call returns,
                                                            // whether it passed or not.
                                                            tbtValidationHelper.UpdateProgressStatus(7);

                                                        }
                                                    }
                                                }
                                            }
                                        }


                                    }

                                }

                            }

                        }
                    }
                }/*fail case added in lower level*/


            }
            catch (Exception errObj) {//Provide controlled exit                
                // Exceptions are logged and swallowed; the calls after the one that threw are
                // skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MinPDOCheckALLPort" + errObj);
            } finally {

                // Runs on success, failure and exception, so whatever entries were gathered are
                // attached to the run's result object. This needs FourPort_Validation_Data to be
                // set before the method is called.
                FourPort_Validation_Data.TestDetails.TestResultObject.AddTest(baseTestResult);
            }
        }
        /// <summary>
        /// Method to Validate PDO in each ports
        /// - This is used to configure and executes fixed PDO request
        /// - If MaxPOD request then - Validate the PDO message (Including Dual and single device connection) for each Tester
        /// - If not then skip
        /// </summary>
        /// <param name="ActivePort"></param>
        /// <param name="objController"></param>
        /// <param name="tbtValidationHelper"></param>
        /// <returns></returns>
        private bool ValidatePdoEachPort(ControllerPort ActivePort, BrivatraC2Controller objController, TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper, PDTestResult baseTestResult, double maxOPCurr, byte ControllerIndex,bool isHighPODReq = false,bool isPortA = false) {
            // Stays false if anything throws before the validation result is stored.
            bool returnRes = false;
            try
            {
                // The config helper keeps the active port; attach, detach and the request all read
                // it back from there.
                tbtConfigHelper.SetActivePort(ActivePort);
                objController.Attach(tbtConfigHelper.ActivePort);
                objController.WaitFor(defaultLoad);
                //Wait for PSRdy and validate it  //True for MaxPDO
                List<PsTestSelection> psTestSelections = tbtValidationHelper.GetPDOCollec(tbtConfigHelper.ActivePort, IsTesterCapability);
                returnRes = ModuleHelper.Validate_Thunderbolt_MaxPDO(isPortA, psTestSelections, psTestSelections, baseTestResult, tbtValidationHelper.GetTesterDesc(ControllerIndex));
                // Only a passing validation leads to a request. On failure no request is sent, and
                // the false returned stops the caller's sequence.
                if (returnRes) {//if PDO supported then send noragmal request
                    uint requestedPDOPosition = 0;
                    // A high request uses the list's last entry: its Current replaces maxOPCurr
                    // and its PsIndex becomes the position. Otherwise the position stays 0 and the
                    // caller's current is used. With an empty list, Last() throws, the catch logs
                    // it, and the true from validation is still returned.
                    if (isHighPODReq) {
                        var pDOTosend = psTestSelections.Last();
                        maxOPCurr = pDOTosend.Current;
                        requestedPDOPosition = (uint)pDOTosend.PsIndex;
                    }
                    ConfigandExecuteRequest(tbtConfigHelper, tbtValidationHelper, baseTestResult, ControllerIndex, maxOPCurr, requestedPDOPosition);
                }//no else
            }
            catch (Exception errObj) {//Provide controlled exit                
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidatePdoALLPort" + errObj);
            } finally {
                // Detach sits in finally, so the port is released even after an exception, before
                // the caller attaches the next port.
                objController.Detach(tbtConfigHelper.ActivePort);
            }
            // ConfigandExecuteRequest catches its own request errors, so they do not change this
            // value.
            return returnRes;
        }
        /// <summary>
        /// Sends a fixed request and, if nothing throws, adds a pass entry to baseTestResult.
        /// ControllerIndex is used only to look up the tester description.
        /// </summary>
        private void ConfigandExecuteRequest(TBT_Config_Helper tbtConfigHelper, TBT_Validation_Helper tbtValidationHelper,PDTestResult baseTestResult,byte ControllerIndex,double maxOPCurr, uint objPosition) {
            try {
                // The multiply is done before the cast, so 1.5 gives 150 and 3.0 gives 300. The
                // same value is passed for both current arguments. The position sent is
                // objPosition + 1, so the default of 0 asks for position 1.
                tbtConfigHelper.ConfigureAndSendFixedRequestMsg(tbtConfigHelper.ActivePort, ((uint)(maxOPCurr * 100)), ((uint)(maxOPCurr * 100)), objPosition + 1, false, false, false, false, false, false);
                //SUCCESS TEST STEP ADDED TO REPORT
                PDTestResult testResult4 = new PDTestResult(string.Format("{0} PORT:{1}", tbtValidationHelper.GetTesterDesc(ControllerIndex), tbtConfigHelper.ActivePort.DeclaredName()));
                testResult4.UpdateTestResult(TestResult.Pass);
                // The description text is fixed and does not vary with maxOPCurr.
                testResult4.UpdateTestDesc(string.Format("{0} PORT:{1} Supports minimum PDO 5V@3A", tbtValidationHelper.GetTesterDesc(ControllerIndex), tbtConfigHelper.ActivePort.DeclaredName()));
                baseTestResult.AddTest(testResult4);
            }
            catch (Exception errObj) {
                // When the send or the result building throws, no entry is added and the caller is
                // not told.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ConfigandExecuteRequest" + errObj);
            }
        }
    }
}
