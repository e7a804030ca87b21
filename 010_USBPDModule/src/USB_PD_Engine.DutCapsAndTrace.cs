/*
 * Reads a connected device's capabilities and loads saved traces for offline review, as part of
 * the engine class. Get_DUT_Capabilities runs a fixed sequence. It flags the host and
 * PD_Controller as being in a capabilities read, starts the streamer on the chosen port, reads the
 * capabilities, then stops the streamer and stores the result in ModuleHelper for later reports
 * and tab use. LoadSignalCaptureFile rebuilds OfflineTraceRes from a saved trace. It reloads the
 * plot, decodes any per-port raw bin files into the packet table, then restores a saved result
 * file or derives a DP AUX result from the decoded messages. The signal and CC-line getters read
 * from the sniffer data store and RTDataManager, so they only return data once a capture or trace
 * load has filled them.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AppFrameWork;
using PelvoTec.DataPoints;
using AppFrameWork.C2MoiConfigurations;
using AppFrameWork.RealTimeDataModule;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.FunctionalTestCases;
using USB_PDModule.QC3Plus;
using USB_PDModule.QCTestCases;
using USB_PDModule.SourcePowerTests;
using USB_PDModule.USBPD_Rev2;

#endregion

namespace USB_PDModule
{
    public partial class USB_PD_Engine //PDM engine class
    {
        #region common function that can call anywhere within USB-PD

        //Function to clear test result
        private static void ClearTesrResult(bool ClearIsSelected)
        {
            // Walks every MOI key in AllMoiTestList and adds it to SelectedMOI if it is absent, so
            // SelectedMOI holds all of these keys after the call whatever ClearIsSelected is.
            foreach (PDAppMode selectedMoi in ModuleHelper.AllMoiTestList.Keys)
            {
                if (!ModuleHelper.SelectedMOI.Contains(selectedMoi)) ModuleHelper.SelectedMOI.Add(selectedMoi);

                var selecteTestList = ModuleHelper.AllMoiTestList[selectedMoi];
                for (var i = 0; i < selecteTestList.Count; i++)
                    if (ClearIsSelected)
                    {
                        // With ClearIsSelected true, only tests marked IsSelected have their
                        // results reset and TestList emptied; unselected tests keep theirs.
                        if (selecteTestList[i].IsSelected)
                        {
                            selecteTestList[i].TestResultObject.ResetTestResults();
                            selecteTestList[i].TestResultObject.TestList.Clear();
                        }
                    }
                    else
                    {
                        // With ClearIsSelected false, every test of the MOI is reset and its
                        // TestList emptied.
                        selecteTestList[i].TestResultObject.ResetTestResults();
                        selecteTestList[i].TestResultObject.TestList.Clear();
                    }
            }
        }

        #endregion common function that can call anywhere within USB-PD

        #region DUT Capabilities

        /// <summary>
        ///     Initialize Get cap port
        /// </summary>
        public void Get_DUT_Capabilities(int iPort)
        {
            try
            {
                // The host stays in the capability state for the whole read and is set back to
                // normal use only at the end of the try block; if any step throws, the catch logs
                // it and HostStateGetCaps is left at HOST_GET_CAPABILITY.
                FWAppObj.FWHost.HostStateGetCaps = HostState.HOST_GET_CAPABILITY;
                // Old signal files are removed and the folder is backed up before a new capture,
                // and the previous Get_Capabilities result is reset before this run fills a new
                // one.
                ModuleHelper.DeleteAppSignalFile(true);
                ModuleHelper.BackUpFolder(true);
                ModuleHelper.TestResult_Getcaps.Reset();

                // IsGetCap stays raised during the read and is cleared in the finally block,
                // including when a step throws.
                PD_Controller.IsGetCap = true;

                // This fresh test case carries the run's result; StopStreamerServiceForGet_Caps
                // later publishes it as TestResult_Getcaps.
                var testcase = new TestCaseDetails(ComplianceTestEnum.GetCapabilities,
                    EnumHelper.GetEnumDescription(ComplianceTestEnum.GetCapabilities), TestGroup.USB_C_2_0__2_12,
                    new SupportedDevice());
                objtesterComm.objTester.GetApplicationStatus();
                // The streamer must be running before capabilities are read, and stopping it saves
                // the capture, publishes the result and sets IsGetCapsDone, so these three calls
                // keep this order.
                StartStreamerServiceForGet_Caps(iPort, testcase);
                ReadCapsFrmDUT(iPort, testcase);
                StopStreamerServiceForGet_Caps(iPort, testcase);

                FWAppObj.FWHost.HostStateGetCaps = HostState.HOST_NORMALUSECASE; 
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            finally
            {
                PD_Controller.IsGetCap = false;
            }
        }

        /// <summary>
        ///     Get Cap streamer start
        /// </summary>
        /// <param name="portSelected"></param>
        /// <param name="testObj"></param>
        private void StartStreamerServiceForGet_Caps(int portSelected, TestCaseDetails testObj)
        {
            // Writes the start marker in the debug log; the matching end marker is written in
            // StopStreamerServiceForGet_Caps.
            objtesterComm.DebugLogging("Get_Capabilities", true, DateTime.Now.ToLongTimeString(), testObj);
            try
            {
                // A closed Ethernet port only produces a message to the user; the method still
                // goes on to start the service.
                if (!PD_Controller.EthernetCommunication.IsPortOpen)
                    FWAppObj.FWHost.ShowMessage(
                        "Could not establish connection with C2 controller. Please check the connection and retry",
                        ModuleHelper.AppName);
                if (objtesterComm == null)
                    objtesterComm = PD_TesterCommCfg.GetTesterCommCfgObject();
                // Port 2 is treated as port B and routes controller traffic over PD_MSG; any other
                // number, including 0 or 1, is treated as port A over CONFIG.
                var isPortA = true;
                if (portSelected == 2)
                {
                    isPortA = false;
                    PD_Controller.CommPORT = CommunicationPORT.PD_MSG;
                }
                else
                {
                    PD_Controller.CommPORT = CommunicationPORT.CONFIG;
                }

                // Re-initialises the sniffer before each capture.
                ModuleHelper.GRLplot.ObjSniffer.Initialize();
                // Port B streams the single ADC channel CH_12 and port A streams CH_03, CH_5 and
                // CH_4; the last argument is true only for port B.
                if (portSelected == 2)
                    objtesterComm.Start_Service("Get_Capabilities", new List<LSADC_Channel> {LSADC_Channel.CH_12}, false,
                        false, !isPortA);
                else
                    objtesterComm.Start_Service("Get_Capabilities",
                        new List<LSADC_Channel> {LSADC_Channel.CH_03, LSADC_Channel.CH_5, LSADC_Channel.CH_4}, false,
                        false,
                        !isPortA);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VSTAR, "pnlProductCapability: StartStreamerServiceForGet_Caps() -> ", ex);
            }
        }

        /// <summary>
        ///     Get Cap stream stop and start to read caps from DUT
        /// </summary>
        /// <param name="portSelected"></param>
        /// <param name="objtestCaseDetail"></param>
        public void ReadCapsFrmDUT(int portSelected, TestCaseDetails objtestCaseDetail)
        {
            try
            {
                // A new DUTCapabilityInfo is set up for this port and fills objtestCaseDetail. The
                // data folder is named from the port number, so port 2 gives Port2.
                var dutCapInfo = new DUTCapabilityInfo();
                dutCapInfo.InitCapabilities(portSelected);
        var strFolderName = "Port" + portSelected.ToString();

        dutCapInfo.ReadCapabilitiesFromUUT(objtesterComm, portSelected, objtestCaseDetail, strFolderName);
                // Turns PDM mode off on the tester once the read ends without an exception.
                objtesterComm.objTester.SetPDMMode(false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VSTAR,
                    "pnlProductCapability: ReadCapsFrmDUT() -> ", ex);
            }

            // This check runs after the try block, so it also applies when reading threw. A result
            // still at Incomplete becomes Fail with a retry hint; any other result is kept.
            if (objtestCaseDetail.TestResultObject.TestResult == TestResult.Incomplete)
            {
                objtestCaseDetail.TestResultObject.UpdateTestResult(TestResult.Fail);
                objtestCaseDetail.TestResultObject.UpdateTestDesc(
                    "Incomplete capture. Please retry get capabilities");
            }
        }

        /// <summary>
        ///     Get Cap streamer stop
        /// </summary>
        /// <param name="iPort"></param>
        private void StopStreamerServiceForGet_Caps(int iPort, TestCaseDetails objtestCaseDetail)
        {
            try
            {
                // Tags the case as Get_Capabilities before Stop_Service so that the stop and
                // report steps file it under that MOI.
                objtestCaseDetail.MoiEnumValue = PDAppMode.Get_Capabilities;
                // Builds the report folder path under the temp report directory from
                // Get_Capabilities_ and the current time, year first down to seconds; only the
                // path is computed here.
                var folderName = Path.Combine(FWAppObj.FWHost.DirTempreport,
                    "Get_Capabilities_" + DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss"));
                objtesterComm.Stop_Service("Get_Capabilities", true, objtestCaseDetail);
                // Publishes the finished case as TestResult_Getcaps and marks it selected so it is
                // treated as a chosen result.
                ModuleHelper.TestResult_Getcaps = objtestCaseDetail;
                objtestCaseDetail.IsSelected = true;
                // Current_MOIFolder must be set before DataInMainFolder, which copies data using
                // it.
                ModuleHelper.Current_MOIFolder = folderName;
                ModuleHelper.IsGetCapsDone = true;
                // Refreshes the port details and the stored tester information once the capture is
                // complete.
                UpdateStaticVariable_Port_Details();
                ModuleHelper._TesterInfoStore = _GetTesterInformation(0);
                objtesterComm.DebugLogging("Get_Capabilities", false, DateTime.Now.ToLongTimeString(), objtestCaseDetail);

                objtesterComm.objReport.DataInMainFolder(ModuleHelper.Current_MOIFolder, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VSTAR, "pnlProductcaps : StopStreamerServiceForGet_Caps() -> ", ex);
            }
        }

        /// <summary>
        ///     save gbin file and generate report
        /// </summary>
        /// <param name="iPort"></param>
        public void Generate_GetCaps_ConfigController_Report(int iPort, TestCaseDetails objtestCaseDetail
            , string CaptureFolder, string CaptureFileName)
        { 
            try
            {
                // CreateDirectory leaves an existing folder as it is, so repeated saves into the
                // same capture folder are allowed.
                Directory.CreateDirectory(CaptureFolder);
                if (Directory.Exists(CaptureFolder))
                {
                    var filePath = Path.Combine(CaptureFolder + "\\" + CaptureFileName + ".csv");

                    // Port 2 writes the port B CC-line messages and any other port writes port
                    // A's, to CaptureFileName.csv inside CaptureFolder.
                    if (iPort == 2)
                    {
                        ModuleHelper.AddPktsintoFile(filePath, objtesterComm.m_StrmSrv.GetCCLineMsg_PortB);
                    }
                    else
                    {
                        ModuleHelper.AddPktsintoFile(filePath, objtesterComm.m_StrmSrv.GetCCLineMsg);
                    }

                    var reportPath = CaptureFolder;
                    // The HTML report goes into the same folder under the Get_Capabilities_C2 mode
                    // and is built from the streamer's data.
                    objtesterComm.objReport.GenerateHTML_Report_TestCase(reportPath, PDAppMode.Get_Capabilities_C2
                        , objtestCaseDetail, objtesterComm.m_StrmSrv);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VSTAR,
                        CaptureFolder + " is not created");
                }
            }
            catch (Exception ex)
            {
                // Logs the method name directly followed by the exception text, with no separator.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VSTAR, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        #endregion DUT Capabilities


        #region Trace

        /// <summary>
        /// Returns true in every case, including when loading throws; failures only reach the debug
        /// log.
        /// </summary>
        public bool LoadSignalCaptureFile(string strFilepath)
        {
            // strFilepath: Bin file location Ex: USBPDDP:2023_02_02-12_49
            // Load signal data
            try
            {
                // Resets the plot index and replaces OfflineTraceRes so results from an earlier
                // trace do not mix with this one.
                PDmessageDecodeEngine.ResetPlotIndex();
                OfflineTraceRes = new Dictionary<PDAppMode, List<TestCaseDetails>>();
                ModuleHelper.GRLplot.ReloadSavedTrace(strFilepath);
                var testres = (TestCaseDetails) null;
                // After the trace is reloaded, the per-port raw files and the result file are
                // looked for in SignalFiles\Temp under AppDataFolder; each missing file is
                // skipped.
                var tempFolder = AppFrameWork.FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
                string StrPortA_NGBIN = Path.Combine(tempFolder, "P1RawData.bin");
                // P1RawData.bin is decoded as port 1 and P2RawData.bin as port 2. Their messages
                // go into the packet table, and the returned lists are not kept.
                if (File.Exists(StrPortA_NGBIN))
                    Load_GBIN_dataIntoPktListTable(StrPortA_NGBIN, 1);

                string StrPortB_NGBIN = Path.Combine(tempFolder,"P2RawData.bin");
                if (File.Exists(StrPortB_NGBIN))
                    Load_GBIN_dataIntoPktListTable(StrPortB_NGBIN, 2);

                // Reads the saved result file first. UpdateOfflineTestRes then either files it
                // into OfflineTraceRes or, if none was found, tries to build a DP AUX or CTS
                // result from the decoded messages.
                testres = DeserializeOfflineRes(testres, tempFolder, strFilepath);

                testres = UpdateOfflineTestRes(testres);
                var InbuildOffline = false;

                //If loading the raw data(GBIN, csv or bin file) then do the below operation - ValidateTestcasesOffline
                if (InbuildOffline)
                {
                    //If loading data file then do the data load
                    testres = UpdateOfflineDebugData();
                    ValidateTestCasesOffline(tempFolder, testres);
                    if (InbuildOffline)
                    {
                        DPAUXCSVWriter();
                        EyeDebug(strFilepath);
                    }
                }
                else
                {
                    if (InbuildOffline)
                    {
                        UpdateOfflineDebugData();
                        TestValidationOffline obj = new TestValidationOffline();
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
            return true;
        }

        private void EyeDebug(string strFilepath)
        {
            try
            {
                bool debug = false;

                if (debug)
                {
                    // Decodes the trace as a port C message list and passes it, with the mid
                    // crossing point and PDM device type, to the TX eye BIST check.
                    var _protoDecodeP1 = new PDProtocolDecode(SelvaDex.PD_PORT_Type.Port_C, true);
                    _protoDecodeP1.Init_Msg(strFilepath, false, false, EyeCrossPoint.UNKNOWN);
                    BistTestModule objBist = new BistTestModule(_protoDecodeP1, strFilepath);
                    ReturnStatus retStat = new ReturnStatus(false);
                    TestCaseHelper.PDTestResult TestResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.EqualsTestCaseResult);
                    objBist.ExecuteBIST_Test_TX_EYE(SelvaDex.USBPDDeviceType.PDM, SelvaDex.SOP_TYPE.SOP, DUTPowerRole.DUT_Power_Neutral, EyeCrossPoint.CrossPt_Mid, TestResult, "", _protoDecodeP1.MsgList, true, "", true, 0);
                }

            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
        }

        /// <summary>
        /// Writes every AUX_DP message decoded on port A to a new CSV under the DPAux folder of
        /// AppDataFolder, one row per message.
        /// </summary>
        private void DPAUXCSVWriter()
        {
            try
            {
                var reportpath = FWAppObj.FWHost.AppDataFolder + "DPAux";

                if (!Directory.Exists(reportpath))
                {
                    //If No any such directory then creates the new one
                    Directory.CreateDirectory(reportpath);
                }
                // The file name comes from the current time through ToFolderPath, with colons
                // replaced by underscores because Windows file names cannot contain them.
                var FileName = $"{reportpath}\\DPAux_{Extension.ToFolderPath(DateTime.Now.ToString()).Replace(':', '_')}.csv";
                using (StreamWriter writer = new StreamWriter(FileName))
                {

                    writer.WriteLine("Global Index,Req resp,Msg Type, Secondary,Header, Header details, Payload details,Manchester Decoded Data");
                    var data = objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList;
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i].m_MsgCategory == SelvaDex.MsgCatagory.AUX_DP)
                        {
                            var txtRow = data[i];
                            var manchester = txtRow.ErrorTypeDesc.Replace("0x", " 0x") ?? "";
                            var headerDet = "";
                            var payloadDet = "";

                            // Each PDO element becomes one quoted text fragment ending in a
                            // newline. DP_BS_MOUT_PIN_ASSIGN elements go to payloadDet and all
                            // others go to headerDet.
                            for (int pdoIndex = 0; pdoIndex < txtRow.PdoList.Count; pdoIndex++)
                            {
                                for (int elemIndex = 0; elemIndex < txtRow.PdoList[pdoIndex].ElementList.Count; elemIndex++)
                                {
                                    var curElem = txtRow.PdoList[pdoIndex].ElementList[elemIndex];

                                    if (curElem.PdoType == PDOEnum.DP_BS_MOUT_PIN_ASSIGN)
                                        payloadDet +=
                                $"\"{curElem.PdoType.DeclaredName()} : {curElem.ParamValue} : {curElem.Desc} : {curElem.BitIndexRange}\n\"";
                                    else
                                        headerDet +=
                                $"\"{curElem.PdoType.DeclaredName()} : {curElem.ParamValue} : {curElem.Desc} : {curElem.BitIndexRange}\n\"";
                                }
                            }
                            // The header is written in upper-case hex after 0x, so a header of 26
                            // appears as 0x1A.
                            writer.WriteLine($"{txtRow.ActualGlobalIndex},{txtRow.DPAuxPacketDirection},{txtRow.msgType.DeclaredName()},{txtRow.msgTypeSec.DeclaredName()},0x{txtRow.Header.ToString("X")},{payloadDet},{headerDet},{manchester}");
                        }
                    }
                    writer.Close();
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
        }
        /// <summary>
        /// Validate the loaded CClineStreamerMessage
        /// </summary>
        private void ValidateTestCasesOffline(string folderName, TestCaseDetails tstDetails)
        {
            // Runs each protocol family's offline checks in turn on the decoded trace. Most of
            // them share objtesterComm and therefore read the same streamer data. Because all
            // checks are in one try block, an exception in any of them skips every check after it.
            try
            {
                // Builds the AMS list from port A's full message list.
                var amsobj = new AMSGenerator();
                var amsList = amsobj.GenerateAMSList(
                    objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList);
                var little = new USB_2_0_Engine();
                var FileNmae = Path.Combine(folderName + "\\" + FWAppObj.FWHost.PDMMetaFileName);
                ConfiguredPacketDetails CapturedPktDets = null;

                // The meta file is optional. When it is missing, CapturedPktDets stays null and is
                // passed as null to ExecuteTestCasesOffline.
                if (File.Exists(FileNmae))
                {
                    CapturedPktDets = (ConfiguredPacketDetails)
                        JSONSerializer.DeserializeData(FileNmae, typeof(ConfiguredPacketDetails));
                }
                little.ExecuteTestCasesOffline(CapturedPktDets, tstDetails, false);
                var qc4EngineObj = new QC4_0_Factory(objtesterComm);
                qc4EngineObj.ExecuteOfflineData_QC4();

                var qclegacyEngine = new QC_Legacy_Factory(USBPDDeviceType.QC4_Plus, objtesterComm);
                qclegacyEngine.ExecuteOfflineCapture();
                var qc2_Obj = new DPAltModeFactory(objtesterComm);
                qc2_Obj.Offline_Debug_DP();

                //To validate the PD3 test cases
                var pd3_PPS_obj = new PD3_PPS_Factory(objtesterComm);
                pd3_PPS_obj.ExecuteTestCaseOffline();

                //To validate the PD2 test cases
                var pd2Obj = new PD2_CTS_Factory_C2(objtesterComm);
                pd2Obj.ExecuteOfflineData_PD2();
                //To validate the PD3 test cases
                var pd3Obj = new PD3_CTS_Factory(objtesterComm);
                pd3Obj.ExecuteOfflineData_PD3();
                //To validate the QC3p test cases
                var qc3pObj = new QC3Plus_Factory(objtesterComm);
                qc3pObj.ExecuteOfflineData_QC3Plus();

                // To validate the Functional  test cases
                var qc3obj = new FunctionalTestFactory(objtesterComm);
                qc3obj.ExecuteTestCaseOffline();

                //To validate the Determinstic  test cases
                var Deterministic = new DeterministicTestEngine(USBPDDeviceType.QC4_Plus, objtesterComm);

                // The deterministic checks get a new, empty TestCaseDetails rather than
                // tstDetails.
                TestCaseDetails objDetails = new TestCaseDetails();

                Deterministic.TD_PD_VDMD_E4_Applicability(objDetails);
                Deterministic.TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink(objDetails);
                // To validate the TBT app test cases
                var tbtObj = new TBTClassFactory(USBPDDeviceType.QC4_Plus, objtesterComm);
                tbtObj.ExecuteOfflineTBTTests();
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
        }

        /// <summary>
        /// Points port A's decoder at the sniffer's decode engine and hands the raw ADC and
        /// calibration data to RTDataManager. The method returns null in every case.
        /// </summary>
        private TestCaseDetails UpdateOfflineDebugData()
        {
            TestCaseDetails testres = null;
            try
            {
                // Creates the tester communication object on first use, so this method can run
                // before any capture has been made.
                if (objtesterComm == null)
                {
                    objtesterComm = PD_TesterCommCfg.GetTesterCommCfgObject();
                }

                objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine;
                FWAppObj.FWHost.RTDataManager.SetPacketAndSignalData(ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.LSADCRawData,
                    ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.CalibrationData);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
            return testres;
        }

        /// <summary>
        /// Extracts TestCaseDetails if TestCaseDetails Bin file is present
        /// </summary>
        /// <param name="testres"></param>
        /// <param name="folderName"></param>
        /// <param name="traceFileName"></param>
        /// <returns></returns>
        public static TestCaseDetails DeserializeOfflineRes(TestCaseDetails testres, string folderName, string traceFileName)
        {
            try
            {
                // When testresult.deb exists in folderName, it is read as JSON into a
                // TestCaseDetails and tagged with the trace path. Otherwise, or if reading throws,
                // the passed-in testres is returned unchanged.
                if (File.Exists(folderName + "\\testresult.deb"))
                {
                    testres =
                        (TestCaseDetails)JSONSerializer.DeserializeData(folderName + "\\testresult.deb",
                        typeof(TestCaseDetails));

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test res file is available");
                    testres.BRIVATRAPlotTraceLoc = traceFileName;
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test res file is not available");
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
            return testres;
        }

        /// <summary>
        /// Generate TestCaseDetails
        /// </summary>
        /// <param name="testres"></param>
        /// <returns></returns>
        private TestCaseDetails UpdateOfflineTestRes(TestCaseDetails testres)
        {
            try
            {
                // Handles three cases: a saved result that is not DP AUX is filed as is; a saved
                // DP AUX result is rebuilt from the decoded messages; and with no saved result,
                // one is derived from the decoded messages when possible.
                if (testres != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test res file is not null");
                    if (testres.TestCaseEnum != ComplianceTestEnum.DP_Verify_DPAUX_Block)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Not DP AUX");
                        // OfflineTraceRes is emptied at the start of each load and each path here
                        // adds at most one key, so Add never meets a duplicate key within one
                        // load.
                        OfflineTraceRes.Add(testres.MoiEnumValue, new List<TestCaseDetails> {testres});
                        // A restored Get_Capabilities result also replaces TestResult_Getcaps, so
                        // capability data shown afterwards comes from the loaded trace.
                        if (testres.MoiEnumValue == PDAppMode.Get_Capabilities)
                        {
                            ModuleHelper.TestResult_Getcaps = testres;
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "DP AUX");
                        // For DP AUX, the saved result is replaced by one validated from port A's
                        // decoded messages; a null validation result is not stored.
                        objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine;
                        testres =
                            ModuleHelper.ValidateDPAUXCapture(
                            objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList);
                        if (testres != null)
                            OfflineTraceRes.Add(testres.MoiEnumValue, new List<TestCaseDetails> {testres});
                   }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Test res file is null");
                    // The decoder must be attached before its message list is read. With no
                    // messages, or with an appMode other than the two DP modes, testres stays null
                    // and nothing is stored.
                    objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode = ModuleHelper.GRLplot.ObjSniffer.CClinePktRead.DecodeEngine;

                    if (objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList != null && objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList.Count > 0)
                    {
                        if (ModuleHelper.appMode == ComplianceTestEnum.DP_Verify_DPAUX_Block)
                            testres =
                           ModuleHelper.ValidateDPAUXCapture(
                               objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList);
                        else if (ModuleHelper.appMode == ComplianceTestEnum.DP_CTS_Mode)
                            testres = ModuleHelper.UpdateCTSModeCapture(ModuleHelper.TestResultDPAux);
                    }


                    if (testres != null)
                        OfflineTraceRes.Add(testres.MoiEnumValue, new List<TestCaseDetails> { testres });
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + " - " + exp.ToString());
            }
            return testres;
        }

        public bool SaveCaptureFile(string strDir, string strflename)
        {
            objtesterComm.m_StrmSrv.Update_CCRawData();   // writes the messages not yet in the packet files the trace takes, as a stop does
            // Saves the trace through GRLplot into strDir under strflename and returns true in
            // every case.
            ModuleHelper.GRLplot.SaveTrace(strDir, strflename);
            return true;
        }

        public double GetSignalStopTime()
        {
            // Gives the end time of the signal held in the sniffer's data store;
            // GetSignalStartTime below gives its start.
            return ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.GetSignalEndTime();
        }

        public double GetSignalStartTime()
        {
            return ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.GetSignalStartTime();
        }

        public List<int> GetSignalChannelNumbers()
        {
            // With no sniffer, an empty list is returned instead of channel numbers.
            if (ModuleHelper.GRLplot.ObjSniffer != null)
                return ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.GetChannelData;
            else
            {
                return new List<int>();
            }
        }

        /// <summary>
        ///     Get signal plot data from loaded trace file (GBin)
        /// </summary>
        /// <param name="channelNumber"></param>
        /// <param name="dStartTimeInSecs"></param>
        /// <param name="dStopTimeInSecs"></param>
        /// <param name="iNumOfSamples"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetSignalPlotDetails(int channelNumber, double dStartTimeInSecs, double dStopTimeInSecs,
            int iNumOfSamples)
        {
            try
            {
                // In online mode, the channel's current display points are returned and the time
                // window and sample count are not used. Otherwise, points are taken from the
                // loaded trace between the two times, limited to iNumOfSamples. Any exception
                // yields null.
                return FWAppObj.FWHost.HostState == HostState.HOST_ONLINE_MODE ? ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.GetDisplayPoints(channelNumber) : ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.GetDisplayPointsOffline(channelNumber, dStartTimeInSecs, dStopTimeInSecs, iNumOfSamples, true);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        ///     Get CCLine data from loaded trace file (GBin/CSV)
        /// </summary>
        /// <param name="dStopTimeInSecs"></param>
        /// <param name="cclinePackets"></param>
        /// <param name="msgStartIndex"></param>
        public void GetCCLinePacketDetails(double dStopTimeInSecs, int msgStartIndex,
            out List<CClinePktData> cclinePackets)
        {
            // Copies packets from msgStartIndex to the end of the store. For a store of 10 packets
            // and msgStartIndex 7, packets 7, 8 and 9 are returned; an index at or past the count
            // gives an empty list.
            cclinePackets = new List<CClinePktData>();
            var storeCclinePackets = FWAppObj.FWHost.RTDataManager.CCLinePktStore;
            if (storeCclinePackets != null)
            {
                for (var i = msgStartIndex; i < storeCclinePackets.Count; i++)
                {
                    cclinePackets.Add(storeCclinePackets[i]);
                }
            }
        }

        /// <summary>
        ///     Get CCLine data from loaded trace file (GBin/CSV)
        /// </summary>
        /// <param name="cclinePackets"></param>
        public void GetCCLinePacketDetails_All(out List<CClinePktData> cclinePackets)
        {
            cclinePackets = new List<CClinePktData>();
            var storeCclinePackets = FWAppObj.FWHost.RTDataManager.CCLinePktStore;
            if (storeCclinePackets != null)
            {
                // Hands back the store's own list rather than a copy, so changes the caller makes
                // to it change the store.
                cclinePackets = storeCclinePackets;
            }
        }

        //To Load data file (Ngbin) into PktListTable
        private List<PDMessage> Load_GBIN_dataIntoPktListTable(string saveLocation, int portInd = 0)
        {
            List<PDMessage> messageList = null;
            try
            {
                // The streamer object is tied to this port and file. The raw bytes must be read
                // before DecodeCClineData can decode them.
                var configStrm = new CClineStreamerData(portInd)
                {
                    m_strCClineFilenamePD = saveLocation
                };
                configStrm.ReadRawBytesFromFile();
                configStrm.DecodeCClineData();

                // The returned list holds the assertion messages first and then the ordinary
                // messages; it stays null if reading or decoding throws.
                messageList = new List<PDMessage>();
                messageList.AddRange(configStrm.objpdDecode.m_AssertionMsgs);
                messageList.AddRange(configStrm.objpdDecode.m_MsgList);

                // Adds the full decoded message list to the packet table under an empty name.
                ModuleHelper.AddPktListIntoTable_Msg("", configStrm.TotalmsgList);
            }
            catch (Exception exp)
            {
                m_Host.WriteToDebugLogger(DebugModeType.VSTAR, "USB_PD_Engine : Load_GBIN_dataIntoPktListTable() : ", exp);
            }
            return messageList;
        }
        #endregion Trace

        #region common function to update static varaibles of MOI

        /// <summary>
        ///     Called on Tab switch autmatically
        /// </summary>
        public void UpdateStaticVaribale_Only_Selected(PDAppMode AppMode)
        {
            try
            {
                // Each mode maps to its own config loader through independent checks.
                // QCL_Legacy_Verification and QC3p_Emulate share one loader, and a mode not listed
                // does nothing.
                if (AppMode == PDAppMode.Get_CommC2)
                    Commu_Engine();
                if (AppMode == PDAppMode.QC40_CTS)
                    QC4_Config();
                if (AppMode == PDAppMode.BC_1_2_CTS)
                    BC_1_Config();
                if (AppMode == PDAppMode.PDM)
                    PDM_Config();
                if (AppMode == PDAppMode.Func)
                    Func_Config();
                if (AppMode == PDAppMode.Source_Power)
                    SPT_Config();
                if (AppMode == PDAppMode.DP_Alt_Mode)
                    DP_Config();
                if (AppMode == PDAppMode.Det)
                    Det_Config();

                if (AppMode == PDAppMode.PD3_PPS_CTS)
                    PD3_Config();
                if (AppMode == PDAppMode.QCL_Legacy_Verification || AppMode == PDAppMode.QC3p_Emulate)
                    QCL_QC3Plus_Config();
                if (AppMode == PDAppMode.TBT_20_Reu)
                    TBT_Config();

                if (AppMode == PDAppMode.CB_Reu)
                    CB_Config();

                if (AppMode == PDAppMode.MFI_Charger)
                    MFI_Config();

                if (AppMode == PDAppMode.USBPD_Functionality)
                    USBPDFunc_Config();
            }
            catch (Exception ec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VSTAR,
                    "UpdateStaticVaribale_Only_Selected -->> " + ec);
            }
        }

        //Update MFI Config
        private static void MFI_Config()
        {
            // If the property bag holds a value of another type, the cast throws. This method has
            // no catch of its own, so the exception reaches the catch in
            // UpdateStaticVaribale_Only_Selected.
            MfiChargerConfiguration testCaseParam =
                (MfiChargerConfiguration) FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.MFI_Charger_PropertyBag );
            // Copies the captive Lightning plug flag and the chosen e-load channel into
            // ModuleHelper for the MFI tests to read.
            ModuleHelper.MFi_Lightning_Plug = testCaseParam.isCaptiveLightningPlugChecked;
            ModuleHelper.EloadChannelPos = testCaseParam.SelectedEloadChannel;
        }

        //Update CB Config
        private static void CB_Config()
        {
            // Copies the FLIR and FR swap connection flags from the CB property bag into
            // ModuleHelper; a value of another type makes the cast throw.
            CBConfiguration testCaseParam =
                (CBConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(
                    PropertyItem.CB_Reu_PropertyBag);
            ModuleHelper.CB_Is_FLIR_Connected = testCaseParam.Is_FLIRConnected;
            ModuleHelper.CB_Is_FRSwap_Connected = testCaseParam.Is_FRSwapConnected;
           
        }

        #endregion common function to update static varaibles of MOI
    }
}
