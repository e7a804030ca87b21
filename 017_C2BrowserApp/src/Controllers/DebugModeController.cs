/*
 * Exposes debug-only HTTP PUT and GET endpoints that drive offline trace validation, FRAM access,
 * test-metadata export, an LSADC capture, firmware updates and IR-drop calculations. Almost every
 * action works through shared static host objects (FWHost, C2Engine, PD_Controller) rather than
 * the request, so calls change global application state such as AppdModePD, HostState and
 * CommPORT. Most bodies are wrapped in try/catch blocks that only write to the debug logger, so
 * callers get no error response. The offline paths choose between a JSON-based engine and an older
 * engine based on the capture file's extension.
 */
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using SelvaDex;
using BeltaRex;
using BeltaRex.SysData;
using BeltaRex.PDLogger;
using Newtonsoft.Json;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2.UnitTest;
using static AppFrameWork.FWAppObj;
using static C2BrowserApp.Helpers.ControllerHelper;
namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class DebugModeController : ControllerBase
    {
        #region DebugModeALL
        /// <summary>
        /// Switches the host into UserData mode before decoding the capture at CaptureLocation into
        /// JSON; a null body only produces a host message and changes no mode.
        /// </summary>
        [HttpPut("PutExportPacket")]
        public void PutExportPacket(DebugModeModel portStatus)
        {
            DebugModeModel objBRIVATRAData = portStatus;
            if (objBRIVATRAData != null)
            {
                FWHost.AppdModePD = PDAppMode.UserData;
                OfflineValidationExportPDMsgToJSONFile(objBRIVATRAData);
            }
            else
            {
                FWHost.ShowMessage("User input is not available");
            }
        }

        [HttpPut("PutUserData")]
        public void PutUserData(DebugModeModel portStatus)
        {
            DebugModeModel objBRIVATRAData = portStatus;
            if (objBRIVATRAData != null)
            {
                FWHost.AppdModePD = PDAppMode.UserData;
                // The extension is upper-cased so ".json" and ".Json" both become ".JSON" and take
                // the new JSON path; every other extension goes to the older engine.
                string strExtension = Path.GetExtension(objBRIVATRAData.CaptureLocation).ToUpper();
                if (strExtension.Contains("JSON"))
                    OfflineValidationNewImplementation(objBRIVATRAData);
                else
                    OfflineValidateOldImplementation(objBRIVATRAData);
            }
            else
            {
                FWHost.ShowMessage("User input is not available");
            }
        }

        /// <summary>
        /// Wraps the trace-to-JSON decode so any exception is logged with the method name and full
        /// exception text instead of reaching the HTTP pipeline.
        /// </summary>
        private void OfflineValidationExportPDMsgToJSONFile(DebugModeModel UserData)
        {
            try
            {
                UnitTesting OBJUTILSJSON = OfflineJSONTraceFile(UserData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, $@"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }

        /// <summary>
        /// Reads the JSON capture into a UnitTestModel first, then hands both the path and that
        /// model to OfflineExecutionEngine_New; a null path is replaced with an empty string for
        /// the engine call.
        /// </summary>
        private void OfflineValidationNewImplementation(DebugModeModel UserData)
        {
            try
            {
                UnitTesting OBJUTILSJSON = new UnitTesting();
                UnitTestModel ModelTestData = OBJUTILSJSON.ReadJSONFile(UserData.CaptureLocation);
                TestValidationOffline objOffline_Test = new TestValidationOffline();
                objOffline_Test.OfflineExecutionEngine_New(UserData.CaptureLocation ?? "", UserData.IsOldRep, ModelTestData);
            }
            catch (Exception ex)
            {
                // Only the method name is logged at WARNING level, so the exception details are
                // not recorded here.
                FWHost.WriteToDebugLogger(DebugModeType.WARNING, MethodBase.GetCurrentMethod().Name.ToString() ?? "");
            }
        }

        /// <summary>
        /// Static helper with no error handling of its own; exceptions from DecodeTraceToJSON
        /// propagate to the caller's catch.
        /// </summary>
        private static UnitTesting OfflineJSONTraceFile(DebugModeModel UserData)
        {
            UnitTesting OBJUTILSJSON = new UnitTesting();
            OBJUTILSJSON.DecodeTraceToJSON(UserData.CaptureLocation);
            return OBJUTILSJSON;
        }

        /// <summary>
        /// Older offline path: the engine takes only the path (null becomes empty) and the IsOldRep
        /// flag, with no pre-parsed model.
        /// </summary>
        private void OfflineValidateOldImplementation(DebugModeModel UserData)
        {
            try
            {
                TestValidationOffline objOffline_test = new TestValidationOffline();
                objOffline_test.OfflineExecutionEngine(UserData.CaptureLocation ?? "", UserData.IsOldRep);
            }
            catch (Exception ex)
            {
                FWHost.WriteToDebugLogger(DebugModeType.WARNING, MethodBase.GetCurrentMethod().Name.ToString() ?? "");
            }
        }
        #endregion


        #region Application Watchdog reset 
        [HttpPut("PutFramReadData")]
        public void PutFramReadData()
        {
            // A new FRAMReadWrite instance is created per request; nothing is returned to the
            // caller and no exception is caught here.
            C2SysData.FRAMReadWrite frmInfoModelindex = new C2SysData.FRAMReadWrite();
            frmInfoModelindex.FRAMRead();
        }

        [HttpPut("PutFramWriteData")]
        public void PutFramWriteData(FRAMModel Model)
        {

            C2SysData.FRAMReadWrite frmInfoModelindex = new C2SysData.FRAMReadWrite();
            frmInfoModelindex.FRAMWrite(Model.data);

        }


        [HttpPut("PUTFRAMDeserialize")]
        public void PUTFRAMDeserialize(FRAMModel Model)
        {
            try
            {
                SystemUpdateHelper objSys = new SystemUpdateHelper();
                // Model.data is passed straight to the deserializer; failures are logged only by
                // method name.
                objSys.DeserializeSystemFRAMData(Model.data);
            }
            catch (Exception ex)
            {
                FWHost.WriteToDebugLogger(DebugModeType.WARNING, MethodBase.GetCurrentMethod().Name.ToString() ?? "");
            }
        }
        #endregion

        #region TestCase automation Metadata

        [HttpGet("GenerateTestcaseMetadata")]
        public void GenerateTestCaseMetaData()
        {
            // Gathers the protocol tests per application mode and then writes them all to
            // TestData.json; the endpoint returns nothing.
            Dictionary<PDAppMode, List<TestCaseDetails>> TestDetails = Get_All_C2Tests_ForTestMetadata();
            BuildJsonFile(TestDetails);
        }
        public static Dictionary<PDAppMode, List<TestCaseDetails>> Get_All_C2Tests_ForTestMetadata()
        {
            Dictionary<PDAppMode, List<TestCaseDetails>> dicMultipleMOIsTests = new Dictionary<PDAppMode, List<TestCaseDetails>>();

            // Visits every mode from UserData up to, but not including,
            // ExportPDMessageToJsonFormat. Each pass sets the shared FWHost.AppdModePD before
            // calling GetProtocolTests, and the host is left in the last mode visited.
            for (int IntPDMode = (int)PDAppMode.UserData; IntPDMode < (int)PDAppMode.ExportPDMessageToJsonFormat; IntPDMode++)
            {
                FWHost.AppdModePD = (PDAppMode)IntPDMode;
                List<TestCaseDetails> lstAutomatedTestDetails;
                lstAutomatedTestDetails = ModuleHelper.GetProtocolTests();
                // Each mode is a distinct key, so Add cannot hit a duplicate; a new list copy is
                // stored rather than the list returned by GetProtocolTests.
                dicMultipleMOIsTests.Add(FWHost.AppdModePD, new List<TestCaseDetails>(lstAutomatedTestDetails));

            }
            return dicMultipleMOIsTests;
        }
        public void BuildJsonFile(Dictionary<PDAppMode, List<TestCaseDetails>> p_TestData)
        {
            try
            {
                // Flattens all modes into one list, so a test returned under several modes appears
                // once per mode in the output.
                List<TestCaseDetails> lstTest = p_TestData.SelectMany(d => d.Value).ToList();

                ArrayList objTestDataModel = new ArrayList();

                // Copies the display name, the MOI enum name and each supported-device flag into a
                // flat Test_Auto_Data record so the JSON holds only plain values.
                for (int intRowCount = 0; intRowCount < lstTest.Count; intRowCount++)
                {
                    Test_Auto_Data TestData = new Test_Auto_Data();

                    TestData.Test_Name = lstTest[intRowCount].DisplayName;
                    TestData.MOI_Name = lstTest[intRowCount].MoiEnumValue.ToString();

                    TestData.IsCable = lstTest[intRowCount].m_SupportedDevices.IsCable;
                    TestData.IsProv = lstTest[intRowCount].m_SupportedDevices.IsProv;
                    TestData.IsCons = lstTest[intRowCount].m_SupportedDevices.IsCons;
                    TestData.IsPC = lstTest[intRowCount].m_SupportedDevices.IsPC;
                    TestData.IsCP = lstTest[intRowCount].m_SupportedDevices.IsCP;
                    TestData.IsDRP = lstTest[intRowCount].m_SupportedDevices.IsDRP;
                    TestData.IsAltModeUFP = lstTest[intRowCount].m_SupportedDevices.IsAltModeUFP;
                    TestData.IsAltModeDFP = lstTest[intRowCount].m_SupportedDevices.IsAltModeDFP;
                    TestData.IsType_C_SRC = lstTest[intRowCount].m_SupportedDevices.IsType_C_SRC;
                    TestData.IsType_C_SNK = lstTest[intRowCount].m_SupportedDevices.IsType_C_SNK;
                    TestData.IsType_C_DRP = lstTest[intRowCount].m_SupportedDevices.IsType_C_DRP;

                    objTestDataModel.Add(TestData);

                }
                string strFileName = JsonConvert.SerializeObject(objTestDataModel);

                // The file always goes to the temp report folder under a fixed name, and
                // StreamWriter overwrites any earlier TestData.json.
                string strFullPath = FWAppObj.FWHost.DirTempreport + "\\" + "TestData.json";
                using (StreamWriter writer = new StreamWriter(strFullPath))
                {
                    // The whole serialized array is written as one line followed by a newline.
                    writer.WriteLine(strFileName);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, "JSON File Serialize Issue -->>" + ex);
            }
        }
        #endregion

        #region LSADC Clibration Data

        [HttpPut("PutLSADCTesting")]
        public void PutLSADCTesting()
        {
            FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.IDENTIFIER7);
            // Marks the host as Testing for the duration of the capture.
            FWAppObj.FWHost.HostState = HostState.Testing;
            string strTimeStamp;

            // DateTime.Now.ToString() is culture-formatted, so dashes, colons, spaces and slashes
            // are all replaced with underscores to make a name usable in the service and file
            // name.
            strTimeStamp = DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');
            List<LSADC_Channel> lstLoggingChannels = new List<LSADC_Channel >();

            // All three channels are switched on in code, so VBUS, CC1 and CC2 are always
            // requested.
            ConfigChannelsModel ObjModel = new ConfigChannelsModel();
            ObjModel.ISCheckedVbus = true;
            ObjModel.IsCheckedCc1 = true;
            ObjModel.IsCheckedCc2 = true;
            
            // CommPORT is set to AARDVARK just before the check below, so the TBT_* channel branch
            // is the one that runs.
            PD_Controller.CommPORT = CommunicationPORT.AARDVARK;

            if (ObjModel != null)
            {
                if (PD_Controller.CommPORT == CommunicationPORT.ARM_60K_MINI)
                {
                    if (ObjModel.ISCheckedVbus)
                    {
                        lstLoggingChannels.Add(LSADC_Channel.VBUSC2);
                    }
                    if (ObjModel.IsCheckedCc1)
                    {
                        lstLoggingChannels.Add(LSADC_Channel.CC1C2);
                    }
                    if (ObjModel.IsCheckedCc2)
                    {
                        lstLoggingChannels.Add(LSADC_Channel.CC2C2);
                    }
                }
                else
                {
                    if (ObjModel.ISCheckedVbus)
                    {
                        lstLoggingChannels.Add(LSADC_Channel.TBT_CAB_VBUS);
                    }
                    if (ObjModel.IsCheckedCc1)
                    {
                        lstLoggingChannels.Add(LSADC_Channel.TBT_DUT_CC1);
                    }
                    if (ObjModel.IsCheckedCc2)
                    {
                        lstLoggingChannels.Add(LSADC_Channel.TBT_DUT_CC2);
                    }
                }
            }
            // The plot is shown before the service starts, with a null first argument and an empty
            // string.
            ModuleHelper.GRLplot.ShowPlot(null, "", true);
            // The service name built here is reused verbatim in Stop_Service, so both calls refer
            // to the same capture.
            C2Engine.objtesterComm.Start_Service("LSADC Integration_" + strTimeStamp, lstLoggingChannels, false, false, true);

             C2Engine.objtesterComm.objTester.InsertAssertionMessageListTimestamp();

            // Blocks the request thread for 25000 ms (25 seconds) while the channels are logged;
            // the HTTP call does not return until the capture has stopped.
            C2Engine.objtesterComm.WaitFor(25000);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "25Sec delay ended");
            C2Engine.objtesterComm.Stop_Service("LSADC Integration_" + strTimeStamp);

            FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.IDENTIFIER7);
        }
      
        #endregion
        #region IR Drop
        /// <summary>
        /// Shows a progress message, then runs only the flagged updates in a fixed order: PPS, then
        /// ELoad, then base board.
        /// </summary>
        [HttpPut("PutSystemUpdate")]
        public void UpdateSelected_SystemUpdate(SystemUpdate systemUpdates)
        {
            try
            {
                SystemUpdateHelper objSystemUpdateHelper = new SystemUpdateHelper();
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.None, 400, 9, "System firmware update is in progress. Please wait for few minutes");
                if (systemUpdates.updatePPSFW)
                {
                    objSystemUpdateHelper.UpdatePPSFW(true);
                }
                if (systemUpdates.updateELoadFW)
                {
                    objSystemUpdateHelper.UpdateEloadFW(true);
                }
                if (systemUpdates.updateBBFW)
                {
                    objSystemUpdateHelper.UpdateBaseBoardFW(true, true);
                }
                // Issued only when every selected update finishes; if one throws, the catch logs
                // it and this later message call is skipped.
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.None, 400, 9, "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $@"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }

        /// <summary>
        /// putUpdateFRAMData
        /// </summary>
        [HttpPut("putUpdateFRAMData")]
        public void PutUpdateFRAMData()
        {
            try
            {
                // Fixed ADC values: 0 for VBUS and 29139 for both CC lines. They are written for a
                // fixed cable type and the DUT cable location under the name "TBT_New", then
                // echoed to the log.
                int cableImpedanceInVBUSADC = 0;
                int cableResistanceInCC1ADC = 29139;
                int cableResistanceInCC2ADC = 29139;

                C2Engine.objInitIRDrop.IRDropUpdate.UpdateIrDropValues(CableType.C10GBPS_5_4A_25V_PD3P0_HUB_PD, IrDropCableLocation.DUT_CABLE, "TBT_New", cableImpedanceInVBUSADC, cableResistanceInCC1ADC, cableResistanceInCC2ADC);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"VBUS ADC: {cableImpedanceInVBUSADC}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"CC1 ADC: {cableResistanceInCC1ADC}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"CC2 ADC: {cableResistanceInCC2ADC}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, "FRAM ADC Write completed");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, ex.ToString());
            }
        }

        /// <summary>
        /// putStartIrDrop
        /// </summary>
        [HttpPut("putStartIrDrop")]
        public void putStartIrDrop()
        {

            try
            {
                bool capturestatus = false;
                // True from UpdateResistanceValueInPropertyFile selects the success message; false
                // selects the error message. Exceptions are only logged.
                capturestatus = C2Engine.UpdateResistanceValueInPropertyFile();
                if (capturestatus == true)
                {
                    FWAppObj.FWHost.ShowMessage("Successfully Resistance value updated in Property files", "File Update");
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Failure in  Resistance value updated in Property files", "File Update", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, ex.ToString());
            }
        }

        [HttpPut("putFindFRAM")]
        public void putFindFRAM()
        {
            try
            {
                // The starting impedance is overwritten below; cableResistance 250 is the value
                // the impedance is derived from.
                double impedance = 100.0;
                double cableResistance = 250;

                EloadChannel eloadChnl = EloadChannel.ELOAD1;
                VCONNLoading vconnLoading = VCONNLoading.NO_LOADING;

                 LSADC_Channel lsadcChl_1 = LSADC_Channel.TBT_DUT_CC2;
                 LSADC_Channel lsadcChl_0 = LSADC_Channel.TBT_DUT_CC1;

                // vconnLoading is fixed at NO_LOADING, so neither branch runs and the pair passed
                // on stays TBT_DUT_CC2 and TBT_DUT_CC1.
                if (vconnLoading == VCONNLoading.CC1_VCONN_LOADING)
                {
                    lsadcChl_1 = LSADC_Channel.TBT_DUT_CC2;
                    lsadcChl_0 = LSADC_Channel.TBT_DUT_VCONN_CC1;
                }
                else if (vconnLoading == VCONNLoading.CC2_VCONN_LOADING)
                {
                    lsadcChl_1 = LSADC_Channel.TBT_DUT_CC1;
                    lsadcChl_0 = LSADC_Channel.TBT_DUT_VCONN_CC2;
                }



                double iSlope = 0.0, vSlope = 0.0;
                // Fills iSlope and vSlope from the ELOAD1 channel and the chosen LSADC pair; both
                // start at 0.0 and are required by the out parameters.
                C2Engine.objInitIRDrop.Calculate_VSlope_ISlope(eloadChnl, out iSlope, out vSlope, lsadcChl_1, lsadcChl_0);

                // Thunderbolt divides by 2^16 and other types by 2^12. For example, with iSlope 2
                // and vSlope 1 on Thunderbolt, 250 × 2000 / 65536 ≈ 7.63. A vSlope of 0 gives
                // Infinity or NaN instead of an exception, because the arithmetic is done on
                // doubles.
                if (FWAppObj.FWHost.ApplicationType == AppType.Thunderbolt)
                {
                    //for tbt impedance measure is decided on the basis of
                    //uAslope A/65536/SmpSEC
                    impedance = (cableResistance * (iSlope * 1000)) / (vSlope * Math.Pow(2, 16));
                }
                else
                {
                    //for DP impedance measure is decided on the basis of
                    //uAslope A/4096/SmpSEC
                    impedance = (cableResistance * (iSlope * 1000)) / (vSlope * Math.Pow(2, 12));
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"Channel: {lsadcChl_1.ToString()}, iSlope: {iSlope}, vSlope: {vSlope}, Average impedance: {impedance}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"FRAM ADC value for impedance {impedance}mOhm: {cableResistance}");

                // Inverts the formula above with the same power of two, turning the computed
                // impedance back into an ADC value for the log lines that follow.
                if (FWAppObj.FWHost.ApplicationType == AppType.Thunderbolt)
                {
                    cableResistance = impedance * vSlope / (iSlope * 1000) * Math.Pow(2, 16);
                }
                else
                {
                    cableResistance = impedance * vSlope / (iSlope * 1000) * Math.Pow(2, 12);
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"Channel: {lsadcChl_1.ToString()}, iSlope: {iSlope}, vSlope: {vSlope}, Average impedance: {impedance}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, $"FRAM ADC value for impedance {impedance}mOhm: {cableResistance}");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, ex.ToString());
            }
        }
        #endregion
    }
}
