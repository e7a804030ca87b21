/*
 * Exposes debug-mode HTTP PUT/GET endpoints that drive shared host and engine singletons: offline
 * analysis of capture files, signed-report verification, FRAM read/write, test-case metadata
 * export, LSADC captures, firmware updates and IR-drop calculations. Most actions first set global
 * host state (such as FWAppObj.FWHost.AppdModePD), because the libraries they call next are run
 * with that state in place. Offline analysis splits on the capture file's extension into a JSON
 * path and an older path. Failures inside try blocks are only written to the debug logger, so most
 * void endpoints return success to the caller even when the work failed.
 */
using AppFrameWork;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using SelvaDex;
using Brivatra.Report.SignLib.Concrete;
using Brivatra.Report.SignLib.Context;
using Brivatra.Report.SignLib.FileVerificationModel;
using Brivatra.Report.SignLib.Interface;
using BeltaRex;
using BeltaRex.SysData.C2SysData;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule;
using UnitTestModel = USB_PDModule.USBPD_Rev2.UnitTest.UnitTestModel;
using UnitTesting = USB_PDModule.USBPD_Rev2.UnitTest.UnitTesting;
using ValidationOffline = USB_PDModule.TestValidationOffline;


namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// Endpoints are routed under api/DebugMode; each request gets a new controller instance, so
    /// any state kept between calls lives in the static host, engine and helper objects rather than
    /// in this class.
    /// </summary>
    [ApiController]
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    public class DebugModeController : ControllerBase
    {
        #region HttpPutMethods

        #region [Offline Analysis]
        /// <summary>
        ///    This Http Method is to used for exporting the decoded packets in json format. 
        ///    Export the packet in json format.
        /// </summary>
        /// <param name="portStatus"></param>
        /// <returns></returns>
        [HttpPut("PutExportPacket")]
        public void PutExportPacket(DebugModeModel portStatus)
        {
            // A null model means the body could not be bound; the user only sees a host message
            // and the response is still an empty success.
            if (portStatus != null)
            {
                // The export always decodes in PD2 mode, whatever mode the request model carries,
                // because the mode is set on the host before decoding starts.
                FWAppObj.FWHost.AppdModePD = PDAppMode.PD2;
                OfflineValidationExportPDMsgToJSONFile(portStatus);
            }
            else
                FWAppObj.FWHost.ShowMessage("User input is not available");
        }


        /// <summary>
        /// Signature Verify button is selected from report tab, Signed Verify form is opened and user input Signed Report path is 
        /// collected and given to library to verify the input information is signed or not.
        /// </summary>
        /// <param name="reportSignModel"></param>
        /// <returns></returns>
        [HttpPut("PutSignVertifyFolderLocation")]
        public IActionResult PutSignVertifyFolderLocation(ReportSignModel reportSignModel)
        {
            // An empty path is rejected with 400 and a host message; a null path is not equal to
            // the empty string, so it passes this check and reaches the verifier.
            if (reportSignModel != null && reportSignModel.signVerifyReportpath != "")
            {
                // The HMAC strategy is injected into the verifier, and the VerifierResult it
                // returns is sent back as the 200 response body.
                ISignatureStrategy strategy = new HMACSignatureStrategy();
                HMACVerifier hmac = new HMACVerifier(strategy);
                VerifierResult verifierResult = hmac.VerifySignatureReports(reportSignModel.signVerifyReportpath);
                return Ok(verifierResult);
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("User input is not available");
                return BadRequest("User input is not available.");
            }
        }


        /// <summary>
        /// This method is used to call OfflineValidation method which gets the user input and analyse the respective file and 
        /// builds the report file.                   
        /// </summary>
        /// <param name="portStatus"></param>
        /// <returns></returns>
        [HttpPut("PutUserData")]
        public void PutUserData(DebugModeModel portStatus)
        {
            if (portStatus != null)
            {
                // The requested mode is placed on the host before either analysis path runs, so
                // both paths work in the mode the user chose.
                FWAppObj.FWHost.AppdModePD = portStatus.PDAppMode;
                // Path.GetExtension returns null for a null path, so ToUpper would throw here
                // before either path runs; the extension keeps its leading dot, for example
                // ".JSON".
                string extension = Path.GetExtension(portStatus.CaptureLocation).ToUpper();

                // Contains instead of equality means any extension that includes JSON, such as
                // ".JSON" or ".JSONL", goes to the new path and every other one, such as ".TXT",
                // goes to the old engine.
                if (extension.Contains("JSON"))
                {
                    OfflineValidationNewImplementation(portStatus);

                }
                else
                {
                    OfflineValidateOldImplementation(portStatus);
                }
            }
            else
                FWAppObj.FWHost.ShowMessage("User input is not available");
        }


        /// <summary>
        ///                 This method is useful to take the capture location and decode the trace to a json file.                   
        /// </summary>
        /// <param name="UserData"></param>
        /// <returns></returns>
        private void OfflineValidationExportPDMsgToJSONFile(DebugModeModel UserData)
        {
            try
            {
                // The decoder writes its output itself; the returned UnitTesting object is kept
                // only in a local variable.
                var objDebugMode = OfflineJSONTraceFile(UserData);

            }
            catch (Exception ex)
            {
                // The whole exception is logged at Debug level, while the other offline helpers
                // log only the method name at Error level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }


        /// <summary>
        ///                 This method is useful to take the capture location and isoldrep (bool value ) information for the analysis.                   
        /// </summary>
        /// <param name="UserData"></param>
        /// <returns></returns>
        private void OfflineValidationNewImplementation(DebugModeModel UserData)
        {
            try
            {
                UnitTesting objUnitTest = new UnitTesting();
                // The capture JSON is parsed into a UnitTestModel first, and that model is handed
                // to the new execution engine together with the same path.
                UnitTestModel unitTestmodel = objUnitTest.ReadJSONFile(UserData.CaptureLocation);
                ValidationOffline objOfflineValidation = new ValidationOffline();
                // A null capture path is replaced with an empty string; the engine call is made
                // only if ReadJSONFile did not throw, because any exception skips straight to the
                // catch.
                objOfflineValidation.OfflineExecutionEngine_New(UserData.CaptureLocation ?? "", UserData.IsOldRep, unitTestmodel);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}");
            }
        }


        /// <summary>
        /// Creates a fresh UnitTesting object, decodes the trace at the capture path to JSON and
        /// returns that object; it has no exception handling, so its caller catches and logs any
        /// failure.
        /// </summary>
        private static UnitTesting OfflineJSONTraceFile(DebugModeModel UserData)
        {
            UnitTesting objUnitTest = new UnitTesting();
            objUnitTest.DecodeTraceToJSON(UserData.CaptureLocation);
            return objUnitTest;
        }


        private void OfflineValidateOldImplementation(DebugModeModel UserData)
        {
            try
            {

                ValidationOffline objOfflineValidation = new ValidationOffline();
                // The old engine also receives the shared C2Engine and the requested PD mode,
                // which the JSON path does not pass.
                objOfflineValidation.OfflineExecutionEngine(UserData.CaptureLocation ?? "", UserData.IsOldRep, ControllerHelper.C2Engine, UserData.PDAppMode);
            }
            catch (Exception e)
            {
                // Only the method name is logged, so the exception details are not kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}");
            }
        }

        #endregion [Offline Analysis]



        /// <summary>
        /// Method to call Library method to read the FRAM data and call the helper method to allocate it  
        /// to the respective class properties.
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutFramReadData")]
        public void PutFramReadData()
        {
            // A new FRAMReadWrite is created on each call and the read result is not returned, so
            // this endpoint only triggers the library read.
            FRAMReadWrite objFramReadwrite = new FRAMReadWrite();
            objFramReadwrite.FRAMRead();
        }


        [HttpPut("PutFramWriteData")]
        public void PutFramWriteData(FRAMModel Model)
        {
            FRAMReadWrite objFramReadwrite = new FRAMReadWrite();
            // There is no try/catch here, so a null model or a write failure escapes to the
            // ASP.NET pipeline instead of reaching the debug log.
            objFramReadwrite.FRAMWrite(Model.data);
        }


        [HttpPut("PUTFRAMDeserialize")]
        public void PUTFRAMDeserialize(FRAMModel Model)
        {
            try
            {
                SystemUpdateHelper objSystemUpdate = new SystemUpdateHelper();
                // The FRAM payload is deserialized into system data by the helper; any failure is
                // logged by method name only.
                objSystemUpdate.DeserializeSystemFRAMData(Model.data);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}");
            }
        }


        /// <summary>
        /// This method is useful for testcase metadata.                   
        /// </summary>
        /// <returns></returns>
        [HttpGet("GenerateTestcaseMetadata")]
        public void GenerateTestCaseMetaData()
        {
            // Collects the protocol tests for every mode in the range, then writes them all as one
            // JSON file.
            Dictionary<PDAppMode, List<TestCaseDetails>> _TestSocks = Get_All_C2Tests_ForTestMetadata();
            BuildJsonFile(_TestSocks);
        }


        /// <summary>
        /// Returns one list of protocol tests per PD mode, walking the enum's integer values from
        /// PD2 up to, but not including, C2_Type_C_VCCCable.
        /// </summary>
        public static Dictionary<PDAppMode, List<TestCaseDetails>> Get_All_C2Tests_ForTestMetadata()
        {
            Dictionary<PDAppMode, List<TestCaseDetails>> _TestSocks = new Dictionary<PDAppMode, List<TestCaseDetails>>();
            int IntRevStart = Convert.ToInt32(PDAppMode.PD2);
            int IntRevEnd = Convert.ToInt32(PDAppMode.C2_Type_C_VCCCable);
            // The license is checked once, before any mode's tests are fetched.
            ModuleHelper.ValidateLicense();
            for (int i = IntRevStart; i < IntRevEnd; i++)
            {
                // Each GetProtocolTests call runs with the mode set here; when the loop ends, the
                // host is left in the last mode of the range, not in the mode it had before.
                FWAppObj.FWHost.AppdModePD = (PDAppMode)i;
                List<TestCaseDetails> List = ModuleHelper.GetProtocolTests();
                // Each list is copied, so later changes to the list ModuleHelper returned do not
                // affect the dictionary; keys come from distinct loop values, so Add never hits a
                // duplicate.
                _TestSocks.Add(FWAppObj.FWHost.AppdModePD, new List<TestCaseDetails>(List));
            }
            return _TestSocks;
        }


        private void BuildJsonFile(Dictionary<PDAppMode, List<TestCaseDetails>> p_TestData)
        {


            try
            {
                // Flattens every mode's list into one sequence and drops the mode key, so a test
                // that appears under several modes produces several identical entries.
                var queryPro = from TestCaseDetails test
                            in p_TestData.SelectMany(pair => pair.Value)
                               select test;

                var testcaseDetails = queryPro.ToList();
                ArrayList Render_Array = new ArrayList();


                for (int i = 0; i < testcaseDetails.Count; i++)
                {
                    // Each entry keeps only the display name, the declared MOI name and the
                    // supported-device flags.
                    Test_Auto_Data Data = new Test_Auto_Data
                    {
                        Test_Name = testcaseDetails[i].DisplayName,
                        MOI_Name = testcaseDetails[i].MoiEnumValue.DeclaredName(),
                        IsCable = testcaseDetails[i].m_SupportedDevices.IsCable,
                        IsProv = testcaseDetails[i].m_SupportedDevices.IsProv,
                        IsCons = testcaseDetails[i].m_SupportedDevices.IsCons,
                        IsPC = testcaseDetails[i].m_SupportedDevices.IsPC,
                        IsCP = testcaseDetails[i].m_SupportedDevices.IsCP,
                        IsDRP = testcaseDetails[i].m_SupportedDevices.IsDRP,
                        IsAltModeUFP = testcaseDetails[i].m_SupportedDevices.IsAltModeUFP,
                        IsAltModeDFP = testcaseDetails[i].m_SupportedDevices.IsAltModeDFP,
                        IsType_C_SRC = testcaseDetails[i].m_SupportedDevices.IsType_C_SRC,
                        IsType_C_SNK = testcaseDetails[i].m_SupportedDevices.IsType_C_SNK,
                        IsType_C_DRP = testcaseDetails[i].m_SupportedDevices.IsType_C_DRP
                    };
                    Render_Array.Add(Data);
                }
                // The ArrayList is serialized as a plain JSON array of these objects.
                string Render_Json = JsonConvert.SerializeObject(Render_Array);


                //Write the json to file
                string strReportPath = FWAppObj.FWHost.DirTempreport + "\\TestData.json";
                // StreamWriter with only a path overwrites any existing TestData.json, so the file
                // holds only the latest export.
                using (StreamWriter sw = new StreamWriter(strReportPath))
                {
                    sw.WriteLine(Render_Json);
                }


            }
            catch (Exception e)
            {
                // A failure anywhere, including a missing DirTempreport folder, is only logged,
                // and the GET still returns success.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "JSON File Serialize Issue -->>" + e);
            }
        }


        /// <summary>
        /// Start and stop LSADC log capture for 25 seconds
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutLSADCTesting")]
        public void PutLSADCTesting()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.Information);
            // The host is put in WAIT state for the whole blocking capture; this method does not
            // set it back afterwards.
            FWAppObj.FWHost.HostState = HostState.WAIT;

            // Replaces the date and time separators in the current culture's timestamp with
            // underscores so it can be part of a capture name; the same string is used to start
            // and to stop the service, so the two names match.
            string strTimeStamp = DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');
            List<LSADC_Channel> listChannel = new List<LSADC_Channel>();
            ConfigChannelsModel objConfigChannels = new ConfigChannelsModel();
            objConfigChannels.ISCheckedVbus = true;
            objConfigChannels.IsCheckedCc1 = true;
            objConfigChannels.IsCheckedCc2 = true;
            // The port is forced to Type_C just before the branch, so the Legacy channel set is
            // not used here.
            PD_Controller.CommPORT = CommunicationPORT.Type_C;
            if (objConfigChannels != null)
            {
                if (PD_Controller.CommPORT == CommunicationPORT.Legacy)
                {
                    if (objConfigChannels.ISCheckedVbus)
                        listChannel.Add(LSADC_Channel.VBUS_ADC_ch);

                    if (objConfigChannels.IsCheckedCc1)
                        listChannel.Add(LSADC_Channel.CC1_isense_I);
                    if (objConfigChannels.IsCheckedCc2)
                        listChannel.Add(LSADC_Channel.CC2_isense_I);
                }

                else
                {
                    // On the Type_C port the three checkboxes map to CC1_iload, CC1_isense_R and
                    // CC1_isense_L, in that order.
                    if (objConfigChannels.ISCheckedVbus)
                        listChannel.Add(LSADC_Channel.CC1_iload);
                    if (objConfigChannels.IsCheckedCc1)
                        listChannel.Add(LSADC_Channel.CC1_isense_R);
                    if (objConfigChannels.IsCheckedCc2)
                        listChannel.Add(LSADC_Channel.CC1_isense_L);
                }


            }



            // The sniffer is initialized before the service starts, and the list built above is
            // passed into Start_Service.
            ModuleHelper.GRLplot.ObjSniffer.Initialize();
            ControllerHelper.C2Engine.objtesterComm.Start_Service("LSADC Integration_" + strTimeStamp, listChannel,
                false, false, true);
            ControllerHelper.C2Engine.objtesterComm.objTester.InsertAssertionMessageListTimestamp(1, 1);
            // WaitFor(25000) keeps the request thread busy for the whole capture window; the log
            // that follows calls it the 25 second delay.
            ControllerHelper.C2Engine.objtesterComm.WaitFor(25000);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "25Sec delay ended");
            // Stops the capture under the same name it was started with.
            ControllerHelper.C2Engine.objtesterComm.Stop_Service("LSADC Integration_" + strTimeStamp, true, null, false);


            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.Information);
        }







        /// <summary>
        /// Method to process the user selected systemupdate like ppsFW update, ELoadFw update and Baseboard update.
        /// </summary>
        /// <param name="systemUpdates"></param>
        /// <returns></returns>
        [HttpPut("PutSystemUpdate")]
        public void UpdateSelected_SystemUpdate(SystemUpdate systemUpdates)
        {
            try
            {
                SystemUpdateHelper systemUpdateHelper = new SystemUpdateHelper();
                // Shows a marquee progress message before any update begins; the same call with an
                // empty KeyWordMessage is made when the updates finish or fail.
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, responseButton: ResponseButton.OK, progressBarType: ProgressBarType.MARQUEE, KeyWordMessage: "System firmware update is in progress. Please wait for few minutes");
                // Each flag is checked on its own, so any mix of updates can run; they always run
                // in the order PPS, ELoad, baseboard.
                if (systemUpdates.updatePPSFW)
                {
                    systemUpdateHelper.UpdatePPSFW(true);
                }
                if (systemUpdates.updateELoadFW)
                {
                    systemUpdateHelper.UpdateEloadFW(true);
                }
                if (systemUpdates.updateBBFW)
                {
                    systemUpdateHelper.UpdateBaseBoardFW(true, true);
                }
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, responseButton: ResponseButton.OK, progressBarType: ProgressBarType.MARQUEE, KeyWordMessage: "");
            }
            catch (Exception exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {exception}");
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, responseButton: ResponseButton.OK, progressBarType: ProgressBarType.MARQUEE, KeyWordMessage: "");
                FWAppObj.FWHost.ShowMessage("System firmware update failed. Please check the debug log for details.");
            }
        }





        /// <summary>
        /// Method to write the IR drop ADC values for VBUS, CC1 and CC2 to FRAM.
        /// </summary>
        /// <returns></returns>
        [HttpPut("putUpdateFRAMData")]
        public void PutUpdateFRAMData()
        {
            try
            {
                // Fixed test values are written: 0 for VBUS and the same value for CC1 and CC2,
                // for the Type_C Ra EMCA cable on the left connector under the label "TBT_New".
                int vbusADCValue = 0;
                int cc1ADCValue = 29139; //hard code 21k
                int cc2ADCValue = 29139;
                ControllerHelper.C2Engine.objInitIRDrop.IRDropUpdate.UpdateIrDropValues(CableType.Type_C_USB_Ra_EMCA, IrDropCableLocation.LeftConnector, "TBT_New", vbusADCValue, cc1ADCValue, cc2ADCValue);
                // These lines are logged at Error level, which other methods here use for
                // failures, even though they record a successful write.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"VBUS ADC: {vbusADCValue}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"CC1 ADC: {cc1ADCValue}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"CC2 ADC: {cc2ADCValue}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"FRAM ADC Write completed");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, ex.ToString());
            }

        }



        /// <summary>
        /// Method to start IrDrop measurements.
        /// </summary>
        /// <returns></returns>
        [HttpPut("putStartIrDrop")]
        public void putStartIrDrop()
        {
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, ex.ToString());
            }

        }


        /// <summary>
        /// Required resitance in power path can be calculated using putFindFRAM method.
        /// </summary>
        /// <returns></returns>
        [HttpPut("putFindFRAM")]
        public void putFindFRAM()
        {
            try
            {

                // Starts from a fixed ADC count of 100 and converts it to an impedance, then
                // converts that impedance back to an ADC count.
                double vbusADCValue = 100;

                double average_Impedance = 250;
                EloadChannel vbusChannel = EloadChannel.Channel_1;
                VCONNLoading cableVCONN = VCONNLoading.VCONN_Without_load;
                // Platfrom Specific Values
                LSADC_Channel vConnADCChannel = LSADC_Channel.CC1_vload_I;
                LSADC_Channel cCADCChannel = LSADC_Channel.UNKNOWN;
                // VCONN on channel 1 measures CC1 current and reads the CC2 ADC, channel 2 is the
                // mirror image, and any other setting keeps CC1_vload_I with an UNKNOWN CC
                // channel.
                if (cableVCONN == VCONNLoading.VCONN_Channel_1)
                {
                    vConnADCChannel = LSADC_Channel.CC1_isense_I;
                    cCADCChannel = LSADC_Channel.CC2_ADC_ch;
                }
                else if (cableVCONN == VCONNLoading.VCONN_Channel_2)
                {
                    vConnADCChannel = LSADC_Channel.CC2_isense_I;
                    cCADCChannel = LSADC_Channel.CC1_ADC_ch;
                }


                double iSlope = 0;
                double vSlope = 0;
                // iSlope and vSlope start at 0 and are filled in by the engine through ref
                // parameters.
                ControllerHelper.C2Engine.objInitIRDrop.Calculate_VSlope_ISlope(vbusChannel, ref iSlope, ref vSlope, vConnADCChannel, cCADCChannel);
                if (FWAppObj.FWHost.ApplicationType == AppType.Type_C)
                {
                    // Type_C scales by 2^16 = 65536 and other application types by 2^12 = 4096;
                    // with iSlope 1 and vSlope 1, 100 * 1000 / 65536 gives about 1.526.
                    average_Impedance = vbusADCValue * (iSlope * 1000) / (vSlope * Math.Pow(2, 16));
                }
                else
                {
                    average_Impedance = vbusADCValue * (iSlope * 1000) / (vSlope * Math.Pow(2, 12));
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Channel: {vConnADCChannel.DeclaredName()}, iSlope: {iSlope}, vSlope: {vSlope}, Average impedance: {average_Impedance}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"FRAM ADC value for impedance {average_Impedance}mOhm: {vbusADCValue}");

                if (FWAppObj.FWHost.ApplicationType == AppType.Type_C)
                {
                    // This is the exact inverse of the formula above, so vbusADCValue comes back
                    // as about 100; with double arithmetic a zero slope gives infinity or NaN
                    // here, not an exception.
                    vbusADCValue = average_Impedance * vSlope / (iSlope * 1000) * Math.Pow(2, 16);
                }
                else
                {
                    vbusADCValue = average_Impedance * vSlope / (iSlope * 1000) * Math.Pow(2, 12);
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Channel: {vConnADCChannel.DeclaredName()}, iSlope: {iSlope}, vSlope: {vSlope}, Average impedance: {average_Impedance}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"FRAM ADC value for impedance {average_Impedance}mOhm: {vbusADCValue}");


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, ex.ToString());
            }
        }

        /// <summary>
        ///  Decodedpacket file and pdPacket file both need to be generated. This must be enabled before channel connection.
        /// </summary>
        /// <param name="request"></param>
        [HttpPut ("EnableJsonPacketFile")]
        public void EnableJsonPacketFile([FromBody] JsonExportRequest request)
        {
            try
            {
                // A null body leaves the current export setting unchanged; a non-null body sets
                // the static flag for the whole application.
                if (request != null)
                {
                    ModuleHelper.IsJsonExportEnabled = request.isjsonExport; 
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, ex.ToString());
            }
        }
        #endregion


        /// <summary>
        /// Request body for EnableJsonPacketFile; the lowercase property name is the key the JSON
        /// body must use.
        /// </summary>
        public class JsonExportRequest
        {
            public bool isjsonExport { get; set; }
        }
    }
}
